// Stand-in for the game's plain data classes (Assembly-CSharp): items, looks, character files, stats, dialogs, shop tables.
using System;
using UnityEngine;

[Serializable]
public class ItemData
{
    public string _itemName = "";
    public int _quantity = 1;
    public int _maxQuantity = 1;
}

[Serializable]
public class ColorAdjustShader_Profile
{
    public float _hue;
    public float _saturation = 1f;
    public float _brightness;
    public float _contrast = 1f;
}

[Serializable]
public struct PlayerAppearanceStruct
{
    public string _raceName;
    public int _setEar, _setEye, _setHairStyle, _setMouth, _setTexture, _setMisc, _setTail;
    public bool _displayBoobs, _isLeftHanded, _hairIsBodyColor;
    public float _boobWeight, _bottomWeight, _bellyWeight, _armWeight, _torsoWeight, _muzzleWeight, _headWidth, _heightWeight, _widthWeight, _voicePitch;
    public float _hairStyleHue, _hairStyleSaturation, _hairStyleContrast, _hairStyleBrightness;
    public float _bodyColorHue, _bodyColorSaturation, _bodyColorContrast, _bodyColorBrightness;
    public float _miscHue, _miscSaturation, _miscContrast, _miscBrightness;
}

[Serializable]
public class PlayerAppearance_Profile
{
    public string _setRaceTag = "Imp";
    public int _setEar, _setEye, _setHairStyle, _setMouth, _setTexture, _setMisc, _setTail, _helmDyeIndex;
    public bool _displayBoobs, _isLeftHanded, _hairIsBodyColor;
    public float _boobWeight, _bottomWeight, _bellyWeight, _armWeight, _torsoWeight, _muzzleWeight, _headWidth;
    public float _heightWeight = 1f, _widthWeight = 1f, _voicePitch = 1f;
    public ColorAdjustShader_Profile _setSkinColorProfile = new(), _hairColorProfile = new(), _miscColorProfile = new();
}

[Serializable]
public struct ItemVanityStruct
{
    public string _helmTag, _chestTag, _leggingTag, _capeTag, _ringTag, _weaponTag, _altWeaponTag, _shieldTag;
}

/// <summary>One save slot: the character's name, looks, vanity gear and items.</summary>
[Serializable]
public class CharacterFile
{
    public bool _isEmptySlot = true;
    public string _nickName = "";
    public PlayerAppearance_Profile _appearanceProfile = new();
    public ItemVanityStruct _vanityStruct;
}

[Serializable]
public struct StatStruct
{
    public int _experience, _maxHealth, _maxMana, _maxStamina, _attackPower, _magicPower, _dexPower, _defense;
    public int _elementalPower, _firePower, _waterPower, _naturePower, _earthPower, _holyPower, _shadowPower;
    public float _criticalRate, _evasion, _resist;
}

public struct ClientSide_DamageStruct
{
    public int _setDamage;
    public DamageWeight _damageWeight;
    public DamageForceType _setForceType;
    public Vector3 _hitPoint, _setDirection;
}

public struct EquipSyncStruct
{
    public string _helmTag, _chestTag, _leggingTag, _capeTag, _ringTag, _weaponTag, _shieldTag;
}

[Serializable]
public class ConditionSlot
{
    public ScriptableCondition _scriptableCondition;
    public float _chance, _conditionPower, _bonusDuration;
}

[Serializable]
public class EquipCondition_Activation
{
    public ConditionSlot _equipConditionSlot;
}

[Serializable]
public class ItemCost
{
    public ScriptableTradeItem _scriptTradeItem;
    public int _setQuantity;
}

[Serializable] public class SkillBonus { }
[Serializable] public class WeaponTypeBonus { }

[Serializable]
public class SkinTextureGroup
{
    public string _textureGroupTag;
    public Texture _headTexture, _bodyTexture, _legTexture, _earTexture, _hairTexture, _tailTexture;
}

[Serializable]
public class EyeTextureGroup
{
    public Texture _center, _closed, _pissed, _hurt, _left, _right, _up, _down;
}

[Serializable]
public class MouthTextureGroup
{
    public Texture _closed, _open;
}

[Serializable]
public class RaceDisplayParams
{
    public Vector2 _heightRange = new(0.85f, 1.1f), _widthRange = new(0.85f, 1.15f);
}

[Serializable]
public class RaceArmorRender
{
    public ScriptablePlayerRace _scriptableRace;
    public string _raceNameTag;
    public Mesh _raceArmorMesh;
    public Vector3 _meshPosition, _meshRotation, _meshScale = Vector3.one;
}

[Serializable]
public class DialogSelection
{
    public string _selectionCaption;
    public Sprite _selectionIcon;
    public int _setDialogIndex;
}

[Serializable]
public class Dialog
{
    public string _dialogKey;
    public string _dialogInput;
    public string[] _altInputs = Array.Empty<string>();
    public DialogUIPrompt _dialogUI;
    public Sprite facepic;
    public DialogSelection[] _dialogSelections = Array.Empty<DialogSelection>();
}

[Serializable]
public class DialogBranch
{
    public string _dialogIndexTag;
    public Dialog[] dialogs = Array.Empty<Dialog>();
}

[Serializable]
public class ShopkeepItem
{
    public ScriptableItem _scriptItem;
    public string _itemNameTag;
}

[Serializable]
public class ShopkeepItemTable
{
    public string _shopkeepTableTag;
    public int _levelRequirement;
    public ShopkeepItem[] _shopkeepItems = Array.Empty<ShopkeepItem>();
}
