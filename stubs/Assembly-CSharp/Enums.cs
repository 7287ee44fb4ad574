// Stand-in for the game's enums (Assembly-CSharp); two spellings of one game member share one value.
public enum GameCondition { LOBBY, IN_GAME }
public enum MainMenuCondition
{
    Inactive, PlayerManagement,
    CharacterSelect, Active_Main_CharSelect = CharacterSelect,
    CharacterCreation, CreateCharacter = CharacterCreation, characterSelect = CharacterCreation,
    TRYON
}
/// <summary>Named menu states read through a cast.</summary>
public static class MainMenuConditions
{
    public const MainMenuCondition _onAllPlayerCharacterScreen = MainMenuCondition.PlayerManagement;
}
public enum EyeCondition
{
    OPEN, Neutral = OPEN, Blink, Up, Down, Left, Lookleft = Left, Right, Lookright = Right,
    Angry, angry = Angry, Hurt, hurt = Hurt, Happy, happy = Happy, EyesClosedHappy = Happy, Sad, sad = Sad,
    SURPRISED, shocked = SURPRISED, Lookaway, Stunned, Tired, Sleepy = Tired, Dead, sparkle, seduce,
    Peeved, Squint, Focused, LeftClosed, RightClosed
}
public enum MouthCondition { Closed, Neutral = Closed, Open, talk = Open, Sad }
public enum MovementLockType { None, Free = None, Action, ForTime }
public enum ZoneType { Field, Safe, _safeZone = Safe }
public enum ZoneDifficulty { Zone0_D }
public enum ShopTab { Gear, GEAR = Gear, Consumables, Cons = Consumables, Trade, Book = Trade, Dyes, Money }
public enum ItemType { Gear, GEAR = Gear, Equipment = Gear, Consumable, Consumables = Consumable, Trade, PlotItem = Trade }
public enum ItemRarity { Common, Rare, Exotic, Legendary, Cosmetic }
public enum ItemEquipType { Armor, Body, Primary }
public enum SortTag { HELM, CloakA, ChestA, Leggings, Rings, Shield, EquipableWeapon, Spark }
public enum DialogUIPrompt { _prompt, _selection, _teleporter, _storage, _commnet, Shop }
public enum ConditionType { Bleed, Cold, Hot, Poison }
public enum WeaponSheatheCondition { Sheathed, Unsheathed }
public enum VersusFlag { Out, In }
public enum GamepadAxis { RightTrigger }
public enum GamepadButton { LeftTrigger, RightTrigger, DPadUp, DPadDown }
public enum LatencyCheck { None, Check }
public enum EquipCellTab { Equipment, Vanity }
public enum ClockSetting { _AM, _PM }
public enum WorldTime { _DAY, _NIGHT }
public enum DamageWeight { Base }
public enum DamageForceType { None }
public enum ShopKeeperType { Simple }
public enum EquipSfx { None, Equip }
