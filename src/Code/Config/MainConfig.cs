/*
 * Declares the mod's main BepInEx settings as a Unity component and prepares them at startup. Each
 * instance field binds one entry in the shared ConfigManager._mainCfg file when the component is
 * constructed, with a section, key, default and, for some entries, an allowed range. Awake then
 * assigns the static _current, which starts as null. It also raises several unranged numbers to
 * fixed minimums and derives the sound streaming threshold from the reset length. Finally it hands
 * the zoom key strings to Controls and seeds HB's hotkey and update-message flags.
 */
using BepInEx.Configuration;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Config;

/// <summary>
/// Because this is a MonoBehaviour, its field initializers run when Unity creates the component.
/// Every Bind call below therefore happens at that moment, in declaration order.
/// ConfigManager._mainCfg must already be assigned by then, or the first initializer throws a
/// NullReferenceException.
/// </summary>
internal sealed class MainConfig : MonoBehaviour
{
    /// <summary>
    /// The AcceptableValueRange makes BepInEx clamp an out-of-range value into -1..4 when it is
    /// loaded or set, so a stored 7 reads back as 4. Ranged entries like this one need no manual
    /// floor in Awake.
    /// </summary>
    internal readonly ConfigEntry<int> _logLevel = ConfigManager._mainCfg.Bind("General", "LogLevel", 3, new ConfigDescription("Homebrewery's log output level:\r\n-1 cancels all logs.\r\n0 shows everything - the higher levels exclude the previous levels.\r\n1 for Debug level logs (Not printed in console by default BIE settings).\r\n2 for Messages.\r\n3 for Cautions.\r\n4 for Warnings.", new AcceptableValueRange<int>(-1, 4)));
    /// <summary>
    /// An enum-typed entry with a CmdLogsIn default. The Bind overload that takes a plain string
    /// description attaches no acceptable-value list.
    /// </summary>
    internal readonly ConfigEntry<CmdLogsIn> _logCommands = ConfigManager._mainCfg.Bind("General", "Chat Command Output", CmdLogsIn.ChatBox, "This setting lets you customise where HB will output to when using chat commands, you can have it output to the chatbox, the logic message feed (bottom left corner of the screen) and the Bepin console.");
    /// <summary>
    /// Held as an int limited to 0 or 1 by its range rather than as a Unity FilterMode value, so a
    /// stored 2 is clamped to 1.
    /// </summary>
    internal readonly ConfigEntry<int> _filterMode = ConfigManager._mainCfg.Bind("Texture Creation", "FilterMode", 0, new ConfigDescription("This config value caches what the Texture Filtering setting was set to last time it was changed so that HB doesn't need to wait for the settings to load.\r\n0 stands for Point filtering, which the game labels as 'Nearest (Crunchy).'\r\n1 stands for Bilinear, which the game labels as 'Bilnear (Smooth)', but IMO they should call it 'Blurry as fuck'.", new AcceptableValueRange<int>(0, 1)));
    internal readonly ConfigEntry<bool> _blinkPatch = ConfigManager._mainCfg.Bind("Misc", "BlinkPatch", true, "Set this to false if you for some reason don't want the blinking improvement this mod implements (Using the closed eyes texture when the blink 'squish' animation plays).");
    /// <summary>
    /// A float entry ranged 1..99, so a stored 0 reads back as 1 and 150 as 99.
    /// </summary>
    internal readonly ConfigEntry<float> _blinkPercent = ConfigManager._mainCfg.Bind("Misc", "BlinkPercent", 30f, new ConfigDescription("This integer lets you customise the point in the eye squish blendshape that the eyes will invoke the closed eyes state.\r\nIt is 30 by default (previously 87) because that seemed alright to me, but it seems to be very FPS dependant and hasn't worked for everyone.\r\nSet it to a lower number to increase the range. Setting it any higher would be redundant if it already works for you.", new AcceptableValueRange<float>(1f, 99f)));
    internal readonly ConfigEntry<bool> _hotkeysOn = ConfigManager._mainCfg.Bind("Controls", "HotkeysOn", true, "Controls whether the mod's hotkeys are on by default.");
    internal readonly ConfigEntry<bool> _backfillSkin = ConfigManager._mainCfg.Bind("Misc", "BackfillSkin", true, "Set this to false if you want the mod to NOT backfill missing SkinTextureGroup fields using vanilla textures. This means they will be transparent when absent!");
    internal readonly ConfigEntry<int> _bumpscosity = ConfigManager._mainCfg.Bind("General", "Bumpscosity", 1, "Adjusts the Bumpscosity.");
    /// <summary>
    /// Unlike the other entry fields, this one is not readonly, so the field can be pointed at a
    /// different entry after construction. Awake applies no floor to it, so values of 0 or below
    /// stay as stored.
    /// </summary>
    internal ConfigEntry<int> _easterEggChance = ConfigManager._mainCfg.Bind("Misc", "EasterEggChance", 20, "HB uses this value for the max of Math.Random(minInclusive, maxExclusive) for easter eggs. The default value should represent 1 in 20 odds. Setting it to 1 will effectively mean 100%, 0 or below will make HB consider it as 0%.");
    internal readonly ConfigEntry<bool> _spreadVanillaParts = ConfigManager._mainCfg.Bind("General", "SpreadVanillaParts", true, "This controls whether the mod copies and distributes every race's vanilla parts (eyes, mouths, skins) to the other races.");
    /// <summary>
    /// Compared against HB.UpdateCount in Awake. Nothing in this class writes it, so Awake leaves
    /// the stored number unchanged.
    /// </summary>
    internal readonly ConfigEntry<int> _updateMessage = ConfigManager._mainCfg.Bind("Misc", "UpdateMessage", 0, "A number the mod checks to simply determine if the mod has updated since the last time it loaded.\r\nLets me put a little update message up to say what has changed in the current version.");
    /// <summary>
    /// When true, Awake never sets HB._shownUpdateMessage, whatever _updateMessage holds.
    /// </summary>
    internal readonly ConfigEntry<bool> _alwaysShowUpdateMsg = ConfigManager._mainCfg.Bind("Misc", "AlwaysShowUpdateMessage", false, "Set this to true to prevent the UpdateMessage number from changing, so it will always show the message.");
    internal readonly ConfigEntry<bool> _bypassFoodCapacity = ConfigManager._mainCfg.Bind("Consumables", "BypassFoodCapacity", false, "Set this to true to never be prevented from eating custom food consumables due to the food capacity stat.");
    /// <summary>
    /// No range is attached, so the minimum of 2 is applied by hand in Awake. A stored 0.5 becomes
    /// 2 there.
    /// </summary>
    internal readonly ConfigEntry<float> _foodCapacity = ConfigManager._mainCfg.Bind("Consumables", "FoodCapacity", 5f, "Change this to raise or lower your food capacity, minimum value is 2 (because otherwise you'd barely be able to eat anything at all!).");
    /// <summary>
    /// Also unranged. Awake raises anything under 1 to 1, so a stored 0 or a negative number
    /// becomes 1.
    /// </summary>
    internal readonly ConfigEntry<float> _foodDigestRate = ConfigManager._mainCfg.Bind("Consumables", "FoodDigestRate", 40f, "Change this to speed up or slow down the rate at which your food level lowers back to 0. Default value represents -1 per 40 seconds, roughly one in-game hour, minimum value is 1.");
    internal readonly ConfigEntry<bool> _fatlyss = ConfigManager._mainCfg.Bind("Consumables", "Fatlyss Mode", false, "...");
    internal readonly ConfigEntry<bool> _resizeEffectsGetSaved = ConfigManager._mainCfg.Bind("Consumables", "ResizeEffectsGetSaved", false, "When set to true, all effects that alter the character's proportions, either from using an item or using the chat commands 'fx' and 'scale', will also update the values in the character's save file. This makes them permanent!");
    internal readonly ConfigEntry<bool> _canDieInSanctuary = ConfigManager._mainCfg.Bind("General", "CanDieInSanctuary", true, "If True, your ZoneType is set to 'Field' rather than 'Safe' in any zone that would normally be 'Safe', meaning you can die there!\n I don't know why I called it '...Sanctuary' instead of '...Sanctum'");
    /// <summary>
    /// An unranged int, so BepInEx keeps any whole number here, including negatives.
    /// </summary>
    internal readonly ConfigEntry<int> _condenseSmallMods = ConfigManager._mainCfg.Bind("HB Shop", "CondenseSmallMods", 0, "If a content pack has less than or equal item count than the number set here, it will have its ModShop removed and the items will be relocated to a new small mods ModShop.");
    /// <summary>
    /// The 0.25..2 range makes BepInEx raise a stored 0.1 to 0.25 and lower 5 to 2.
    /// </summary>
    internal readonly ConfigEntry<float> _shopInputDelay = ConfigManager._mainCfg.Bind("HB Shop", "ShopInputDelay", 0.25f, new ConfigDescription("Holding WASD in the mod shop will cycle through the mods and pages, this value is used as an interval so it can't change every single frame.", new AcceptableValueRange<float>(0.25f, 2f)));
    internal readonly ConfigEntry<bool> _noShop = ConfigManager._mainCfg.Bind("HB Shop", "NoShop", false, "If True, HB will not instantiate the custom item shop component, meaning no dialogue option on Skrit.");
    /// <summary>
    /// This multiplier and the seven that follow share the range 0..2, so a stored 3 is clamped to
    /// 2 and a negative value to 0.
    /// </summary>
    internal readonly ConfigEntry<float> _hitSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "HitSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom hitsounds at. The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _swingSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "SwingSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom swing sounds at. The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _drawSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "DrawSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom draw sounds at. The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _stowSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "StowSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom stow sounds at. The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _idleWeaponSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "IdleWeaponSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom weapon idle looped sounds at. The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _chargingSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "ChargingSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom weapon charging looped sounds at (as in when holding the input to prepare a charge attack). The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _chargeAttackSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "ChargeAttackSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom weapon charge attack sounds at - when starting (_startChargeSound) or ending (_chargeAttackSound). The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<float> _consumableSoundVolume = ConfigManager._mainCfg.Bind("Sounds", "ConsumableSoundVolume Adjust", 1f, new ConfigDescription("Use this setting to adjust the volume the game plays custom consumable sounds at. The volume the item requests is multiplied by this value to determine the volume used when the sound is played.", new AcceptableValueRange<float>(0f, 2f)));
    /// <summary>
    /// Unranged. Awake raises negatives to 0 and reads this value once to compute
    /// _streamIfLargerThan from it.
    /// </summary>
    internal readonly ConfigEntry<float> _customSFXResetPoint = ConfigManager._mainCfg.Bind("Sounds", "CustomSFXResetPoint", 4f, "This is the length in seconds that a custom sound effect can be before the AudioSource gets stopped before a new sound is played, to prevent annoying overlapping.");
    internal readonly ConfigEntry<bool> _noEquipStats = ConfigManager._mainCfg.Bind("General", "NoEquipStats", false, "Set this to true before launching the game to have HB give all custom equipment the default stats (All zeroes).");
    internal readonly ConfigEntry<bool> _noWeaponStats = ConfigManager._mainCfg.Bind("General", "NoWeaponStats", false, "Set this to true before launching the game to have HB give all custom weapons the default weapon stats and prevent them from having condition effects attached too.");
    /// <summary>
    /// A plain bool switch; the CameraDX entries below are all bound regardless of its value.
    /// </summary>
    internal readonly ConfigEntry<bool> _cameraDX = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - On/Off", false, "Set this to true to enable the other camera related properties.");
    internal readonly ConfigEntry<bool> _cameraDX_AlwaysShowPlayer = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Always Show Player", false, "Set this to true to make the player never hide when the camera is very close to them.");
    internal readonly ConfigEntry<bool> _cameraDX_CameraOrbitsHead = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Camera Orbits Head", false, "Set this to true to make the camera orbit the head bone instead of the Player object itself.");
    /// <summary>
    /// Neither zoom bound is ranged or compared with the other in this class, so a minimum above
    /// the maximum is stored as given.
    /// </summary>
    internal readonly ConfigEntry<float> _cameraDX_MinZoom = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Min Zoom", 0.6f, "Use this setting to adjust the minimum distance that the camera can be zoomed in or pushed towards you when hitting terrain.");
    internal readonly ConfigEntry<float> _cameraDX_MaxZoom = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Max Zoom", 60f, "Use this setting to adjust the maximum distance that the camera can be zoomed out to.");
    internal readonly ConfigEntry<bool> _cameraDX_IgnoreCollision = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Ignore Collision", false, "Set this to true to make the camera not be pushed towards you when it would normally collide with something.");
    internal readonly ConfigEntry<float> _cameraDX_ZoomStep = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Zoom Step", 35.5f, "Use this setting to adjust the amount the camera zooms per individual input, like per scroll of the scrollwheel.");
    internal readonly ConfigEntry<float> _cameraDX_ZoomSpeed = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Zoom Speed", 65.5f, "Use this setting to adjust the rate the camera zooms when holding an input, like the Dpad controls.");
    internal readonly ConfigEntry<bool> _cameraDX_ExtraKeys = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - ExtraKeys", false, "Set this to true to enable extra keybinds for camera zooming, by default PageUp and PageDown.");
    /// <summary>
    /// Interpolating KeyCode.PageUp yields its enum name, so the default text is the name string
    /// rather than a number. Awake passes this entry to Controls.TrySetKeyCode with PageUp as the
    /// fallback.
    /// </summary>
    internal readonly ConfigEntry<string> _cameraDX_ExtraKeys_ZoomIn = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - ExtraKeys ZoomIn", $"{KeyCode.PageUp}", $"Extra keybind for zooming in. HB will try to parse this string (or number) into a UnityEngine KeyCode, it is case sensitive!");
    /// <summary>
    /// Same pattern as the zoom-in key, with PageDown as both the default text and the fallback
    /// Awake passes.
    /// </summary>
    internal readonly ConfigEntry<string> _cameraDX_ExtraKeys_ZoomOut = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - ExtraKeys ZoomOut", $"{KeyCode.PageDown}", $"Extra keybind for zooming out. HB will try to parse this string (or number) into a UnityEngine KeyCode, it is case sensitive!");
    internal readonly ConfigEntry<bool> _cameraDX_ExtraKeys_StepMode = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - ExtraKeys StepMode", false, "Set this to true to make the extra keybinds for camera zooming work like the scrollwheel input does rather than how the controller Dpad input does.");
    internal readonly ConfigEntry<bool> _cameraDX_OverrideFarClipPlane = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Override FarClipPlane", false, "Set this to true to make HB override the Camera Render Distance setting, which configures the distance to the Far Clip Plane on the camera.");
    /// <summary>
    /// Awake raises values below 10 to 10, so a stored 0 becomes 10.
    /// </summary>
    internal readonly ConfigEntry<float> _cameraDX_OverrideFarClipPlane_Value = ConfigManager._mainCfg.Bind("CameraDX", "CameraDX - Override FarClipPlane Value", 10000f, "This setting is used for overriding the Far Clip Plane distance, if OverrideFarClipPlane is on.");
    /// <summary>
    /// These four slider ends carry no range and are not adjusted in Awake, so any float, including
    /// a left end above the right end, is kept as stored.
    /// </summary>
    internal readonly ConfigEntry<float> _camera_VerticalMin = ConfigManager._mainCfg.Bind("Camera (Vanilla)", "Camera - Vertical Offset Min", -0.1f, "Use this setting to override the left end of the Settings Menu's Vertical camera position slider, which makes the camera move downwards into the ground.");
    internal readonly ConfigEntry<float> _camera_VerticalMax = ConfigManager._mainCfg.Bind("Camera (Vanilla)", "Camera - Vertical Offset Max", 0.15f, "Use this setting to override the right end of the Settings Menu's Vertical camera position slider, which makes the camera move upwards into the air.");
    internal readonly ConfigEntry<float> _camera_HorizontalLeft = ConfigManager._mainCfg.Bind("Camera (Vanilla)", "Camera - Horizontal Offset Left", -0.25f, "Use this setting to override the left end of the Settings Menu's Horizontal camera position slider, which makes the camera move over your left shoulder.");
    internal readonly ConfigEntry<float> _camera_HorrizontalRight = ConfigManager._mainCfg.Bind("Camera (Vanilla)", "Camera - Horizontal Offset Right", 0.25f, "Use this setting to override the right end of the Settings Menu's Horizontal camera position slider, which makes the camera move over your right shoulder.");
    /// <summary>
    /// Awake raises values below 1 to 1, so 0 or a negative speed becomes 1.
    /// </summary>
    internal readonly ConfigEntry<float> _freecam_Speed = ConfigManager._mainCfg.Bind("FreeCam", "FreeCam Speed", 40f, "Use this setting to configure the movement speed of the FreeCam, which by default is the speed players move at.");
    internal readonly ConfigEntry<bool> _slashShortcut = ConfigManager._mainCfg.Bind("Chat", "SlashShortcut", true, "If true, forward slash will open the chat with a slash already added.");
    /// <summary>
    /// This entry and the next are separate bools with no check tying them together here, so either
    /// can be true without the other.
    /// </summary>
    internal readonly ConfigEntry<bool> _sliderRangeOverride = ConfigManager._mainCfg.Bind("Sliders", "SliderRangeOverride", false, "If true, HB will override the character customisation proportions sliders with the values from the YourLimits cfg files. You will want to set ClampPlayerProportions to true as well unless you use another mod that deals with proportions uncapping, or else the vanilla limits will still be enforced!");
    internal readonly ConfigEntry<bool> _clampPlayerProportions = ConfigManager._mainCfg.Bind("Sliders", "ClampPlayerProportions", false, "If true, HB will override the vanilla player proportions limits using the values from the OthersLimits cfg files, if false it will leave it to the game itself or other mods. The default values in the YourLimits and OtherLimits Cfg files are quite a bit larger than the vanilla limits and should be reasonably adequately 'uncapped' for most people, if you have another mod that delimits the proportions entirely you will want to set this to false so HB doesn't fight with it!");
    internal readonly ConfigEntry<bool> _noFog = ConfigManager._mainCfg.Bind("Misc", "NoFog", false, "If true, RenderSettings.fog will be forcibly turned off.");
    internal readonly ConfigEntry<bool> _noLoadScreenEffectsInCall = ConfigManager._mainCfg.Bind("Misc", "NoLoadScreenEffectsInCall", false, "If true, the loading screen particle effects will stay switched off during /hb call usage.");
    internal readonly ConfigEntry<bool> _rescueFromVoid = ConfigManager._mainCfg.Bind("Misc", "RescueFromVoid", true, "If you somehow end up falling infinitely (like if the map deloaded), and you fall past a certain threshold, Homebrewery will force teleport you back to Sanctum or Sanctum Courtyard. This setting allows you to turn that off, for whatever reason.");
    internal readonly ConfigEntry<bool> _disableNPCKnockback = ConfigManager._mainCfg.Bind("NPCs", "Disable NPC Knockback", false, "If true, NPC bounceback hitboxes will be disabled, allowing you to stand on top of them.");
    internal readonly ConfigEntry<bool> _disableNPCCollision = ConfigManager._mainCfg.Bind("NPCs", "Disable NPC Collision", false, "If true, NPC collision hitboxes will be disabled, allowing you to walk through them. This doesn't turn off the hitbox that bounces you away when you jump at them.");
    /// <summary>
    /// Awake raises negative distances to 0 and leaves any positive value alone.
    /// </summary>
    internal readonly ConfigEntry<float> _nametagDistance = ConfigManager._mainCfg.Bind("Misc", "NametagDistance", 20.5f, "Use this setting to configure the distance that nametags will display within, if there's line of sight to them.");
    internal readonly ConfigEntry<bool> _disableVanitySparkle = ConfigManager._mainCfg.Bind("Misc", "Disable Vanity Sparkle", false, "If true, any instance of the vanity sparkle effect playing will be prevented, there's a few things that cause the effect to happen other than just a player changing their appearance, but that's the most common one.");
    internal readonly ConfigEntry<float> _bellyJiggleThreshold = ConfigManager._mainCfg.Bind("Jiggle", "BellyJiggleThreshold", 35f, "In vanilla, the belly's jiggle bones are disabled when the size is below this value. HB will override that behaviour using this setting's value.");
    internal readonly ConfigEntry<float> _buttJiggleThreshold = ConfigManager._mainCfg.Bind("Jiggle", "ButtJiggleThreshold", 35f, "In vanilla, the butt's jiggle bones are disabled when the size is below this value. HB will override that behaviour using this setting's value.");
    /// <summary>
    /// The only jiggle threshold that defaults to -100. None of the three thresholds is ranged or
    /// adjusted in this class.
    /// </summary>
    internal readonly ConfigEntry<float> _boobsJiggleThreshold = ConfigManager._mainCfg.Bind("Jiggle", "BoobsJiggleThreshold", -100f, "In vanilla, the boobs are always able to jiggle as long as the chestpiece you have equipped doesn't disable it, so you can use this setting to mimic how the game handles the belly and butt jiggle bones. This does not override that chestpiece property.");
    internal readonly ConfigEntry<bool> _lowHealthConstantHurtEyes = ConfigManager._mainCfg.Bind("Misc", "Constant Hurt Eyes at Low HP", false, "If true, characters will display the hurt eyes constantly when at low health, rather than toggling at half the rate of the flash.");
    internal readonly ConfigEntry<bool> _fixSpeechBubbleToHead = ConfigManager._mainCfg.Bind("Misc", "Fix Speech Bubble to Head", true, "If true, the speech bubble that indicates that someone has their chatbox active will be repositioned so that it will stay above the head even when the Player is smaller/larger than the default size range.");
    internal readonly ConfigEntry<bool> _overrideShadowScale = ConfigManager._mainCfg.Bind("Misc", "Override Character Shadow Scale", true, "If true, the shadow underneath characters will resize automatically to match the scale of the character.");
    /// <summary>
    /// Ranged 0..2 by BepInEx, so a stored 2.5 is clamped to 2.
    /// </summary>
    internal readonly ConfigEntry<float> _shadowScaleMult = ConfigManager._mainCfg.Bind("Misc", "Scale multiplier for Character Shadows", 1f, new ConfigDescription("The scale of character shadows is multiplied by this value, so 1 means 100% of the character's scale values.", new AcceptableValueRange<float>(0f, 2f)));
    internal readonly ConfigEntry<bool> _ignoreAtlyssGLTF = ConfigManager._mainCfg.Bind("Testing/Debug", "Ignore AtlyssGLTF", false, "If true, Homebrewery will act as if AtlyssGLTF is not available even if it is installed.");
    /// <summary>
    /// Defaults to true, unlike the other Testing/Debug bool, which defaults to false.
    /// </summary>
    internal readonly ConfigEntry<bool> _noFileSystemWatcher = ConfigManager._mainCfg.Bind("Testing/Debug", "No FileSystemWatcher", true, "If true, Homebrewery will not instantiate any FileSystemWatchers. This class carries the automatic file reloading code, so without them it won't be functional. WARNING: We are pretty certain this causes a memory leak on Linux systems!");

    /// <summary>
    /// Static handle to the component. It starts as null and Awake assigns it, so a second
    /// MainConfig running Awake would replace the first.
    /// </summary>
    internal static MainConfig _current = null;
    /// <summary>
    /// The initial value 12000 * 4 = 48000 equals what Awake computes for the default reset point
    /// of 4. A setting left at its default therefore gives the same threshold before and after
    /// Awake.
    /// </summary>
    internal static long _streamIfLargerThan = 12000L * 4;
    
    /// <summary>
    /// Unity calls Awake after the field initializers have bound every entry, so each Value read
    /// here already sees the value loaded from the file or the default.
    /// </summary>
    void Awake()
    {
        // Assigned first because the threshold calculation below reads the reset point through
        // _current rather than through this.
        _current = this;


        //doing a couple miscellaneous startup things related to config stuff now
        _foodCapacity.Value = Mathf.Max(_foodCapacity.Value, 2);
        // Together with the food capacity line above, each Mathf.Max here promotes its int literal
        // to float. Writing the result back to Value stores the raised number in the entry, so
        // later readers see 1 rather than, for example, 0.2.
        _foodDigestRate.Value = Mathf.Max(_foodDigestRate.Value, 1);
        // A stored 3 becomes 10 here, while 10000 is left unchanged.
        _cameraDX_OverrideFarClipPlane_Value.Value = Mathf.Max(_cameraDX_OverrideFarClipPlane_Value.Value, 10);
        _freecam_Speed.Value = Mathf.Max(_freecam_Speed.Value, 1);
        // Runs before the threshold line so that a negative reset point cannot produce a negative
        // threshold. A stored -2 becomes 0, which makes the threshold 0.
        _customSFXResetPoint.Value = Mathf.Max(_customSFXResetPoint.Value, 0);
        // The long cast truncates the product. A reset point of 4 gives 48000, 2.5 gives 30000,
        // and 0.00005 gives 0.6, which becomes 0.
        _streamIfLargerThan = (long)(12000 * _current._customSFXResetPoint.Value);
        // Raises a negative nametag distance to 0.
        _nametagDistance.Value = Mathf.Max(_nametagDistance.Value, 0);

        // Each call gets the string entry, a fallback key matching that entry's default, and a ref
        // to a static key field in Controls. The ref lets the call write a key straight into
        // Controls._zoomIn or Controls._zoomOut.
        Controls.TrySetKeyCode(_cameraDX_ExtraKeys_ZoomIn, KeyCode.PageUp, ref Controls._zoomIn);
        Controls.TrySetKeyCode(_cameraDX_ExtraKeys_ZoomOut, KeyCode.PageDown, ref Controls._zoomOut);

        // Copies the configured bool into HB's static flag. Being a value copy, later changes to
        // HB._hotkeysOn do not flow back into the entry through this line.
        HB._hotkeysOn = _hotkeysOn.Value;
        // Example: with a stored 5 and HB.UpdateCount 5, or a stored 6 against 5, the flag is set
        // and the message counts as already shown. A stored 4 leaves the flag as it was. With
        // AlwaysShowUpdateMessage true, the flag is never set here, whatever the numbers.
        if (_updateMessage.Value >= HB.UpdateCount && !_alwaysShowUpdateMsg.Value)
        {
            HB._shownUpdateMessage = true;
        }

    }
}
