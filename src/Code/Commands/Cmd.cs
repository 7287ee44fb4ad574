/*
 * Implements the "hb" chat command family. One provider is registered with a set of subcommands
 * and aliases, and each handler receives the caller plus the words after the subcommand. Handlers
 * parse their arguments with the shared invariant-culture Float helper and case-insensitive string
 * matches, then change game state or config entries through static managers. They report results
 * through Message or Error, which send text to whichever outputs the _logCommands flags select. A
 * few static fields carry state between calls: the last contact and branch index for repeating a
 * call, and the last item shown. Many handlers fall back to a default when an optional number is
 * missing or can't be parsed, instead of failing.
 */
using AtlyssCommandLib.API;
using BepInEx.Configuration;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using Mirror;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Web = System.Web.HttpUtility;

namespace Homebrewery.Code.Commands;

internal static class Cmd
{
    /// <summary>
    /// Number format used for every float argument. It accepts an optional leading sign and a
    /// decimal point, but not thousands separators, exponents or surrounding whitespace. Combined
    /// with the invariant culture in Float, "-1.5" parses, while "1,5", "1e3" and " 2" all fail.
    /// </summary>
    private const NumberStyles FLOAT = NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign;
    /// <summary>
    /// Passed to Time and Weather when they are registered. Both handlers also check caller.isHost
    /// themselves and refuse clients with an error.
    /// </summary>
    private static readonly CommandOptions _hostOnly = new CommandOptions(ChatCommandType.HostOnly);

    /// <summary>
    /// Case-insensitive map from eye-state words to eye conditions, used by Look. Several spellings
    /// and one-letter shortcuts share a condition: "o", "open" and "centre" all give EyesCenter. A
    /// word missing from the map is not an error, because Look falls back to EyesCenter.
    /// </summary>
    private static readonly Dictionary<string, CondType> _lookEyeConditions = new Dictionary<string, CondType>(StringComparer.OrdinalIgnoreCase){
        {"CENTER", CondType.EyesCenter },
        {"CENTRE", CondType.EyesCenter },
        {"OPEN", CondType.EyesCenter },
        {"OPENED", CondType.EyesCenter },
        {"O", CondType.EyesCenter },
        {"SHUT", CondType.EyesClosed },
        {"CLOSED", CondType.EyesClosed },
        {"C", CondType.EyesClosed },
        {"LEFT", CondType.EyesLeft },
        {"RIGHT", CondType.EyesRight },
        {"UP", CondType.EyesUp },
        {"DOWN", CondType.EyesDown },
        {"L", CondType.EyesLeft },
        {"R", CondType.EyesRight },
        {"U", CondType.EyesUp },
        {"D", CondType.EyesDown },
        {"PISSED", CondType.EyesPissed },
        {"ANGRY", CondType.EyesPissed },
        {"MAD", CondType.EyesPissed },
        {"P", CondType.EyesPissed },
        {"HURT", CondType.EyesHurt },
        {"OOF", CondType.EyesHurt },
        {"DAMAGE", CondType.EyesHurt },
        {"DAMAGED", CondType.EyesHurt },
        {"H", CondType.EyesHurt }
    };
    /// <summary>
    /// Contact name and branch index of the last successful call, which a bare "/hb call" replays.
    /// Both start empty, and while _lastCall is empty a bare call goes to Phone._current.Call(0)
    /// instead. _lastCallIndex is kept as text so it can be fed back through the normal argument
    /// path.
    /// </summary>
    private static string _lastCall = string.Empty;
    private static string _lastCallIndex = string.Empty;

    /// <summary>
    /// Item from the last successful "/hb show &lt;name&gt;". A bare "/hb show" repeats its emote,
    /// or reports an error while this is still null.
    /// </summary>
    private static ScriptableItem _lastShown = null;

    /// <summary>
    /// Case-insensitive body-part aliases for the jiggle command. Its first argument must be one of
    /// these keys or "reload".
    /// </summary>
    private static readonly Dictionary<string, Jiggle> _jigglePartAlias = new Dictionary<string, Jiggle>(StringComparer.OrdinalIgnoreCase)
    {
        {"Ass", Jiggle.Ass },
        {"Butt", Jiggle.Ass },
        {"Belly", Jiggle.Belly },
        {"Tummy", Jiggle.Belly },
        {"Boob", Jiggle.Boob },
        {"Boobs", Jiggle.Boob },
        {"Tits", Jiggle.Boob },
        {"Breasts", Jiggle.Boob },
        {"Ear", Jiggle.Ear },
        {"Ears", Jiggle.Ear },
        {"Tail", Jiggle.Tail }
    };
    /// <summary>
    /// Case-insensitive property aliases for the jiggle command's second argument. This map is
    /// separate from the eye aliases, so "D" means Damping here and does not clash with "D" meaning
    /// down for Look.
    /// </summary>
    private static readonly Dictionary<string, BoneProp> _jigglePropAlias = new Dictionary<string, BoneProp>(StringComparer.OrdinalIgnoreCase)
    {
        {"Stiffness", BoneProp.Stiffness },
        {"Stiff", BoneProp.Stiffness },
        {"S", BoneProp.Stiffness },
        {"Elasticity", BoneProp.Elasticity },
        {"Elast", BoneProp.Elasticity },
        {"E", BoneProp.Elasticity },
        {"Dampening", BoneProp.Damping },
        {"Damping", BoneProp.Damping },
        {"Dampen", BoneProp.Damping },
        {"Damp", BoneProp.Damping },
        {"D", BoneProp.Damping },
        {"Inertia", BoneProp.Inert },
        {"Inert", BoneProp.Inert },
        {"In", BoneProp.Inert },
        {"I", BoneProp.Inert }
    };

    /// <summary>
    /// Creates the provider and binds every subcommand name and alias to its handler. Each alias is
    /// registered against the command object returned by RegisterCommand, so "/hb effect" and "/hb
    /// fx" reach the same Effects handler.
    /// </summary>
    internal static void RegisterCommands()
    {
        // Every usage string below starts with "/hb", the name given to this provider.
        var bepin = new CommandProvider("hb", "Homebrewery Commands");

        Utils.RegisterProvider(bepin);

        // fx takes an effect name plus up to four optional values; Effects shows the defaults used
        // when those values are missing or can't be parsed.
        var fx = bepin.RegisterCommand("fx", "Applies consumable effects", "/hb fx {effect, string} [duration, float : 1] [power, float: 1] [interval, float: (1/60)] [delayed, true/false: false]", Effects);
        bepin.RegisterAlias(new string[] { "effect", "effects" }, fx);

        var slider = bepin.RegisterCommand("scale", "Adjust character scales", "/hb scale {slider, string} [endpoint, float] [duration, float: 1]", Scale);
        bepin.RegisterAlias("slider", slider);

        var look = bepin.RegisterCommand("look", "Mess with eye state", "/hb look [Eye State, string] [duration, float: 2]", Look);
        bepin.RegisterAlias("eyes", look);

        bepin.RegisterCommand("mouth", "Mess with mouth state", "/hb mouth [duration, float: 2]", Mouth);

        // The camera subcommand is handled outside this class by CameraDX_Cmd.Cam; only its
        // registration is here.
        var camera = bepin.RegisterCommand("cam", "CameraDX controls", "/hb cam [subcommand, string] [value1, float] [value2, float]\nUse `/hb wiki commands` for subcommands!", CameraDX_Cmd.Cam);
        bepin.RegisterAlias("camera", camera);

        bepin.RegisterCommand("food", "Food level controls", "/hb food [subcommand, string or value, float]", Food);

        bepin.RegisterCommand("blink", "Controls config values for BlinkPatch", "/hb blink [subcommand, string or value, float]", Blink);

        // Registered without a usage string; Unstuck ignores any arguments it gets.
        var nudge = bepin.RegisterCommand("unstuck", "Nudges you slightly to get unstuck", Unstuck);
        bepin.RegisterAlias("nudge", nudge);

        var call = bepin.RegisterCommand("call", "Interact with NPCs remotely!", "/hb call [contact, string] [index, integer]", Call);
        bepin.RegisterAlias(new string[] { "phone", "skype" }, call);

        bepin.RegisterCommand("wiki", "Opens Homebrewery Wiki pages", "/hb wiki [keyword, string]\r\n" +
            "Valid keywords: commands, cmd\r\n" +
            "effects, effect, fx\r\n" +
            "guide\r\n" +
            "item, items\r\n" +
            "armor, armour, gear, clothes, clothing\r\n" +
            "cape, capes\r\n" +
            "consumables, consumable, food\r\n" +
            "dye, dyes\r\n" +
            "weapon, weapons\r\n" +
            "Anything else will be URLEncoded and searched in the github repo", Wiki);

        bepin.RegisterCommand("xyz", "Displays your current XYZ coordinates", Xyz);

        bepin.RegisterCommand("mylimits", "Edit the values in your proportions limits cfg files in-game.", "/hb mylimits {race, string} {slider, string} [subcommand, string or min, float] [min or max, float] [max, float]", MyLimits);

        bepin.RegisterCommand("testdye", "Use this to alter the values of TEST Dye instead of the hotkeys. Without any subcommands, this will just print the current values.", 
            "/hb testdye [subcommand, string or value1, float] [value2, float] [value3, float] [value4, float]", TestDyeCmd);

        bepin.RegisterCommand("log", "Controls logging of Homebrewery commands to the HB log file", "/hb log [subcommand, string or value, int]", LogCFG);

        // The usage text says "/hb fc", which works because "fc" is registered as an alias on the
        // next line.
        var freecam = bepin.RegisterCommand("freecam", "Toggles Freecam mode on/off", "/hb fc [subcommand, string] [value, float]", Freecam);
        bepin.RegisterAlias("fc", freecam);

        bepin.RegisterCommand("show", "Lets you use the emote that shows off an item", Show);

        bepin.RegisterCommand("fog", "Toggles fog on or off.", Fog);

        bepin.RegisterCommand("jiggle", "Lets you customise the DynamicBone properties responsible for the jiggle physics", "/hb jiggle [part, string] [property, string] [value, float]", JiggleSettings);

        var tailmode = bepin.RegisterCommand("tail", "Allows you to force the tail to stay up or down independant from whatever a Cape wants to do. States: 'cape', 'up', 'down'.", "/hb tail [state, string]", CapeTailMode);
        bepin.RegisterAlias(new string[] { "tailmode", "capetailmode" }, tailmode);

        bepin.RegisterCommand("reload", "Reload all files that were changed (maybe). Use it with the subcommand 'force' to skip the check and reload everything - might break stuff!", Reload);

        bepin.RegisterCommand("shadow", "Toggle character shadow scale overriding and customise a multiplier value it uses. Use without a value to toggle it.", "/hb shadow {scale mult, float}", Shadow);

        // Time and Weather are the only commands registered with the _hostOnly options.
        bepin.RegisterCommand("time", "Lets you mess with the day/night cycle, it can only be used as a server host or in singleplayer", "/hb time [subcommand, string or float]", Time, _hostOnly);

        bepin.RegisterCommand("weather", "Lets you toggle the weather, it can only be used as a server host or in singleplayer", "/hb weather [subcommand, string]", Weather, _hostOnly);
    }

    /// <summary>
    /// CondMan and CharMan read _local again on every access, so each handler uses whatever
    /// instance exists at the moment it runs.
    /// </summary>
    private static CondEffectManager CondMan => CondEffectManager._local;

    private static CharDisplayManager CharMan => CharDisplayManager._local;

    /// <summary>
    /// Sends command feedback to every output whose flag is set in the _logCommands config value:
    /// the caller's chat, a game logic message for the main player, and HB.Log with a "Cmd: "
    /// prefix. Each flag is checked on its own, so one message can appear in all three places, or
    /// nowhere if no flag is set.
    /// </summary>
    internal static void Message(Caller caller, string text)
    {
        if (MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.ChatBox))
            Utils.NotifyCaller(caller, text);
        if (MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.LogicMessage))
            Player._mainPlayer._chatBehaviour.Init_GameLogicMessage(text);
        if (MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.BepinConsole))
            HB.Log("Cmd: " + text);
    }

    /// <summary>
    /// Same routing as Message, with three differences: the chat feedback is red, the logic message
    /// is wrapped in a red color tag, and HB.Log gets 3 as its second argument.
    /// </summary>
    internal static void Error(Caller caller, string text)
    {
        if (MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.ChatBox))
            Utils.NotifyCaller(caller, text, Color.red);
        if (MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.LogicMessage))
            Player._mainPlayer._chatBehaviour.Init_GameLogicMessage("<color=red>" + text + "</color>");
        if (MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.BepinConsole))
            HB.Log("Cmd: " + text, 3);
    }

    /// <summary>
    /// Shared parser for every numeric argument in this class. It uses the FLOAT style and the
    /// invariant culture, so "0.5" reads the same on any system locale. When parsing fails, f is 0.
    /// </summary>
    internal static bool Float(string input, out float f) =>
        float.TryParse(input, FLOAT, CultureInfo.InvariantCulture, out f);

    /// <summary>
    /// Looks up the effect name in Lookup._condTypes, then reads duration, power, interval and
    /// delay by position. Each optional value quietly keeps its default when it is missing or can't
    /// be parsed, so "/hb fx name 5 x" runs for 5 seconds at power 1 with the 1/60 interval.
    /// </summary>
    private static bool Effects(Caller caller, string[] input)
    {
        if (input.Length == 0)
        {
            Error(caller, "No Effect specified!");
            return true;
        }

        if (!Lookup._condTypes.TryGetValue(input[0], out CondType effect))
        {
            Error(caller, "Invalid Effect Name: " + input[0]);
            return true;
        }

        // Defaults are 1 second, power 1 and an interval of 1/60 (about 0.0167). Each position is
        // parsed on its own, so a later argument is still used when an earlier one fails.
        float dur = input.Length > 1 && Float(input[1], out float d) ? d : 1f;
        float pow = input.Length > 2 && Float(input[2], out float p) ? p : 1f;
        float intv = input.Length > 3 && Float(input[3], out float i) ? i : (1f / 60f);
        // Delay is true only when the fifth word parses as boolean true ("true" in any letter
        // case). Anything else, including a word that can't be parsed, leaves it false.
        bool delay = input.Length > 4 && bool.TryParse(input[4], out bool n) && n;

        CondMan.CreateEffect(effect, dur, pow, intv, delay);
        Message(caller, $"Applying {effect} for {dur}s at {pow} power!");
        return true;
    }

    /// <summary>
    /// Does one of two things. "save" and "reset" copy appearance values between the live model and
    /// the saved profile. Any other word picks one slider and its current value, then either
    /// reports the value or animates it toward an endpoint. An animation needs both the current
    /// value and the endpoint to pass CharMan.ScaleLimitsCheck. In multiplayer the change goes
    /// through CT.ScaleCmdOut; in solo mode a per-tick effect is created locally.
    /// </summary>
    private static bool Scale(Caller caller, string[] input)
    {
        if (input.Length == 0)
        {
            Error(caller, "No Slider specified!");
            return true;
        }

        CondType slider;
        float value;
        // Multiplier applied to the solo-mode rate. It stays 1 except for the size, height, width
        // and depth sliders, which set it to 2000.
        float wtf = 1f;
        PlayerVisual v = Player._mainPlayer._pVisual;

        switch(input[0])
        {
            // Copies eleven live values from the race model and the sound component into the
            // loaded character profile. It then writes the profile and sends the appearance struct
            // through the Cmd_ network call.
            case var save when save.Equals("save", StringComparison.OrdinalIgnoreCase):
                ProfileDataManager._current._characterFile._appearanceProfile._displayBoobs = v._playerRaceModel._displayBoobs;
                ProfileDataManager._current._characterFile._appearanceProfile._bottomWeight = v._playerRaceModel._bottomWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._boobWeight = v._playerRaceModel._boobWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._torsoWeight = v._playerRaceModel._torsoWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._bellyWeight = v._playerRaceModel._bellyWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._armWeight = v._playerRaceModel._armWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._muzzleWeight = v._playerRaceModel._muzzleWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._voicePitch = v._pSound._voicePitch;
                ProfileDataManager._current._characterFile._appearanceProfile._headWidth = v._playerRaceModel._headWidth;
                ProfileDataManager._current._characterFile._appearanceProfile._heightWeight = v._playerRaceModel._heightWeight;
                ProfileDataManager._current._characterFile._appearanceProfile._widthWeight = v._playerRaceModel._widthWeight;

                ProfileDataManager._current.Save_ProfileData();

                v.Cmd_SendNew_PlayerAppearanceStruct(v._playerAppearanceStruct);

                Message(caller, "Saved current values to your save file!");
                return true;

            // The reverse of "save". Profile values are written back into both the race model and
            // the appearance struct, so the local display and the struct sent over the network
            // match. SuperRefreshAllSlots then redraws the character.
            case var reset when reset.Equals("reset", StringComparison.OrdinalIgnoreCase):
                v._playerRaceModel._displayBoobs = ProfileDataManager._current._characterFile._appearanceProfile._displayBoobs;
                v._playerRaceModel._bottomWeight = ProfileDataManager._current._characterFile._appearanceProfile._bottomWeight;
                v._playerRaceModel._boobWeight = ProfileDataManager._current._characterFile._appearanceProfile._boobWeight;
                v._playerRaceModel._torsoWeight = ProfileDataManager._current._characterFile._appearanceProfile._torsoWeight;
                v._playerRaceModel._bellyWeight = ProfileDataManager._current._characterFile._appearanceProfile._bellyWeight;
                v._playerRaceModel._armWeight = ProfileDataManager._current._characterFile._appearanceProfile._armWeight;
                v._playerRaceModel._muzzleWeight = ProfileDataManager._current._characterFile._appearanceProfile._muzzleWeight;
                v._pSound._voicePitch = ProfileDataManager._current._characterFile._appearanceProfile._voicePitch;
                v._playerRaceModel._headWidth = ProfileDataManager._current._characterFile._appearanceProfile._headWidth;
                v._playerRaceModel._heightWeight = ProfileDataManager._current._characterFile._appearanceProfile._heightWeight;
                v._playerRaceModel._widthWeight = ProfileDataManager._current._characterFile._appearanceProfile._widthWeight;

                v._playerAppearanceStruct._displayBoobs = ProfileDataManager._current._characterFile._appearanceProfile._displayBoobs;
                v._playerAppearanceStruct._bottomWeight = ProfileDataManager._current._characterFile._appearanceProfile._bottomWeight;
                v._playerAppearanceStruct._boobWeight = ProfileDataManager._current._characterFile._appearanceProfile._boobWeight;
                v._playerAppearanceStruct._torsoWeight = ProfileDataManager._current._characterFile._appearanceProfile._torsoWeight;
                v._playerAppearanceStruct._bellyWeight = ProfileDataManager._current._characterFile._appearanceProfile._bellyWeight;
                v._playerAppearanceStruct._armWeight = ProfileDataManager._current._characterFile._appearanceProfile._armWeight;
                v._playerAppearanceStruct._muzzleWeight = ProfileDataManager._current._characterFile._appearanceProfile._muzzleWeight;
                v._playerAppearanceStruct._voicePitch = ProfileDataManager._current._characterFile._appearanceProfile._voicePitch;
                v._playerAppearanceStruct._headWidth = ProfileDataManager._current._characterFile._appearanceProfile._headWidth;
                v._playerAppearanceStruct._heightWeight = ProfileDataManager._current._characterFile._appearanceProfile._heightWeight;
                v._playerAppearanceStruct._widthWeight = ProfileDataManager._current._characterFile._appearanceProfile._widthWeight;

                v.Cmd_SendNew_PlayerAppearanceStruct(v._playerAppearanceStruct);

                CharMan.SuperRefreshAllSlots();
                Message(caller, "Reloaded values from your save file!");
                return true;

            case var butt when butt.Equals("butt", StringComparison.OrdinalIgnoreCase) || butt.Equals("ass", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Butt;
                value = v._playerRaceModel._bottomWeight;
                break;

            case var boobs when boobs.Equals("boobs", StringComparison.OrdinalIgnoreCase) || boobs.Equals("tits", StringComparison.OrdinalIgnoreCase):
                // The boobs and torso sliders exclude each other. Boobs is accepted only while
                // _displayBoobs is on, and torso only while it is off; each error points the user
                // to the other name.
                if (!v._playerRaceModel._displayBoobs)
                {
                    Error(caller, "The boobs aren't toggled on! Did you mean: 'torso'/'chest'?");
                    return true;
                }
                slider = CondType.Boobs;
                value = v._playerRaceModel._boobWeight;
                break;

            case var torso when torso.Equals("torso", StringComparison.OrdinalIgnoreCase) || torso.Equals("chest", StringComparison.OrdinalIgnoreCase):
                if (v._playerRaceModel._displayBoobs)
                {
                    Error(caller, "The boobs are toggled on! Did you mean: 'boobs'/'tits'?");
                    return true;
                }
                slider = CondType.Torso;
                value = v._playerRaceModel._torsoWeight;
                break;

            case var belly when belly.Equals("belly", StringComparison.OrdinalIgnoreCase) || belly.Equals("tummy", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Belly;
                value = v._playerRaceModel._bellyWeight;
                break;

            case var arms when arms.Equals("arms", StringComparison.OrdinalIgnoreCase) || arms.Equals("biceps", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Arms;
                value = v._playerRaceModel._armWeight;
                break;

            case var muzzle when muzzle.Equals("muzzle", StringComparison.OrdinalIgnoreCase) || muzzle.Equals("face", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Muzzle;
                value = v._playerRaceModel._muzzleWeight;
                break;

            // The voice value is read from CondMan._player's sound component rather than from v.
            case var voice when voice.Equals("voice", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Voice;
                value = CondMan._player._pSound._voicePitch;
                break;
            
            case var head when head.Equals("head", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Head;
                value = v._playerRaceModel._headWidth;
                break;
                
            // Size, height, width and depth read their current value from the appearance struct
            // instead of the race model; depth comes from CharMan.GetDepth and size reuses the
            // height value. These four use the 2000 multiplier in the solo rate below.
            case var size when size.Equals("size", StringComparison.OrdinalIgnoreCase):
                slider = CondType.HeightWidthDepth;
                value = v._playerAppearanceStruct._heightWeight;
                wtf = 2000f;
                break;
                
            case var height when height.Equals("height", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Height;
                value = v._playerAppearanceStruct._heightWeight;
                wtf = 2000f;
                break;

            case var width when width.Equals("width", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Width;
                value = v._playerAppearanceStruct._widthWeight;
                wtf = 2000f;
                break;

            case var depth when depth.Equals("depth", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Depth;
                value = CharMan.GetDepth();
                wtf = 2000f;
                break;
                
            default:
                Error(caller, "Unrecognised slider name!");
                return true;
        }
        // With only a slider name, the command reports the current value to two decimals and
        // changes nothing.
        if(input.Length == 1)
        {
            Message(caller, $"Value for {input[0]} is {value:N2}");
            return true;
        }
        float endpoint;
        // A missing or unparsable endpoint is an error here, unlike the optional numbers elsewhere
        // that fall back to defaults.
        if (input.Length > 1 && Float(input[1], out float e))
        {
            endpoint = e;
        }
        else
        {
            Error(caller, "Couldn't parse endpoint value!");
            return true;
        }

        // A true result from ScaleLimitsCheck means out of range. The current value is checked
        // first, so a character already past a limit can't be animated at all, not even back
        // toward the allowed range.
        if (CharMan.ScaleLimitsCheck(slider, value))
        {
            Error(caller, "Current value for " + input[0] + " is already outside of scales limits!");
            return true;
        }

        if (CharMan.ScaleLimitsCheck(slider, endpoint))
        {
            Error(caller, "Endpoint value is outside of " + input[0] + " scales limits!");
            return true;
        }

        // Duration defaults to 1 and has a floor of 1 second, so "0.2" becomes 1 and the rate
        // below is never divided by less than 1.
        float dur = input.Length > 2 && Float(input[2], out float d) ? Mathf.Max(1f, d) : 1f;
        Message(caller, $"{input[0]} scaling from {value:N2} to {endpoint} over {dur}s");

        // In solo mode the rate is the change per 1/60-second tick: (endpoint - value) / dur / 60
        // * wtf. For butt going from 0.2 to 0.8 over 2 s, that is 0.6 / 2 / 60 = 0.005 per tick,
        // which adds up to 0.6 over 2 s at 60 ticks per second. For height going from 0.5 to 1.0
        // over 1 s, it is 0.5 / 1 / 60 * 2000 ≈ 16.67 per tick.
        if (!AtlyssNetworkManager._current._soloMode) CT.ScaleCmdOut(slider, endpoint, dur);
        else CondMan.GetEffect(slider, dur, (endpoint - value) / dur / 60f * wtf, 0.01666666666f, false);

        return true;
    }

    /// <summary>
    /// With no state given, it still resets the eyes to centre for 2 seconds, reports the error and
    /// returns false. An unknown state word quietly becomes EyesCenter. Duration defaults to 2
    /// seconds when it is missing or can't be parsed.
    /// </summary>
    private static bool Look(Caller caller, string[] input)
    {
        if (input.Length == 0)
        {
            Error(caller, "No State specified!");
            CondMan.CreateEffect(CondType.EyesCenter, 2f);
            return false;
        }

        CondType look = _lookEyeConditions.TryGetValue(input[0], out CondType l) ? l : CondType.EyesCenter;

        float dur = input.Length > 1 && Float(input[1], out float d) ? d : 2f;
        CondMan.CreateEffect(look, dur);
        Message(caller, $"Setting eyes to {look}!");
        return true;
    }

    /// <summary>
    /// Takes only an optional duration and opens the mouth for that long. The duration defaults to
    /// 2 seconds, and an unparsable value also gives 2.
    /// </summary>
    private static bool Mouth(Caller caller, string[] input)
    {
        float dur = input.Length > 0 && Float(input[0], out float d) ? d : 2f;
        CondMan.CreateEffect(CondType.MouthOpen, dur);
        Message(caller, "Opening mouth!");
        return true;
    }

    /// <summary>
    /// With no arguments it reports the food level. Otherwise the first word is a config toggle
    /// ("bypass", "fatlyss"), a config setting ("rate", "cap"), or a number added to the current
    /// level.
    /// </summary>
    private static bool Food(Caller caller, string[] input)
    {
        if (input.Length == 0)
        {
            Message(caller, $"Food level is currently: {HB._foodLevel}");
            return true;
        }
        switch (input[0])
        {
            case var bypass when bypass.Equals("bypass", StringComparison.OrdinalIgnoreCase):
                MainConfig._current._bypassFoodCapacity.Value = !MainConfig._current._bypassFoodCapacity.Value;
                Message(caller, $"BypassFoodCapacity is now {MainConfig._current._bypassFoodCapacity.Value}");
                return true;

            case var rate when rate.Equals("rate", StringComparison.OrdinalIgnoreCase):
                // Sets the digest rate with a floor of 1, so "rate 0.5" stores 1. With no value,
                // or one that can't be parsed, the rate resets to the entry's DefaultValue, or to
                // 40 if that default is not a float.
                ConfigEntry<float> dtr = MainConfig._current._foodDigestRate;
                dtr.Value = input.Length > 1 && Float(input[1], out float dte) ? Mathf.Max(dte, 1f) : 
                    MainConfig._current._foodDigestRate.DefaultValue is float v ? v : 40f;
                Message(caller, $"FoodDigestRate is now {MainConfig._current._foodDigestRate.Value}");
                return true;

            case var cap when cap.Equals("cap", StringComparison.OrdinalIgnoreCase):
                // Same pattern for capacity, with a floor of 2 and a fallback of 5; "cap 1" stores
                // 2.
                ConfigEntry<float> fcp = MainConfig._current._foodCapacity;
                fcp.Value = input.Length > 1 && Float(input[1], out float cape) ? Mathf.Max(cape, 2f) : 
                    MainConfig._current._foodCapacity.DefaultValue is float fv ? fv : 5f;
                Message(caller, $"FoodCapacity is now {MainConfig._current._foodCapacity.Value}");
                return true;

            // Any word that parses as a number lands here before the "fatlyss" case, because case
            // guards are tried in order. The number is added to the level, not assigned, and the
            // result is clamped to 0..capacity. At level 4 with capacity 5, "3" gives 5 and "-10"
            // gives 0.
            case var some when Float(some, out float val):
                HB._foodLevel = Mathf.Clamp(HB._foodLevel + val, 0f, MainConfig._current._foodCapacity.Value);
                Message(caller, $"Food level is now: {HB._foodLevel}");
                return true;
            
            case var fat when fat.Equals("fatlyss", StringComparison.OrdinalIgnoreCase):
                MainConfig._current._fatlyss.Value = !MainConfig._current._fatlyss.Value;
                Message(caller, $"Fatlyss Mode is now " + (MainConfig._current._fatlyss.Value ? "On" : "Off") + "!");
                return true;

            default:
                Error(caller, "Argument not recognised!");
                return false;
        }
    }

    /// <summary>
    /// A bare command toggles BlinkPatch, and "on" or "off" set it directly. "reset" puts
    /// BlinkPercent back to 30. A number sets BlinkPercent clamped to 1..99, so "0" stores 1 and
    /// "150" stores 99. Unrecognised words report an error, but the method still returns true.
    /// </summary>
    private static bool Blink(Caller caller, string[] input)
    {
        if (input.Length == 0)
        {
            MainConfig._current._blinkPatch.Value = !MainConfig._current._blinkPatch.Value;
            Message(caller, MainConfig._current._blinkPatch.Value ? "BlinkPatch is now on" : "BlinkPatch is now off");
            return true;
        }
        switch (input[0])
        {
            case var on when on.Equals("on", StringComparison.OrdinalIgnoreCase):
                MainConfig._current._blinkPatch.Value = true;
                Message(caller, "BlinkPatch is now on");
                break;

            case var off when off.Equals("off", StringComparison.OrdinalIgnoreCase):
                MainConfig._current._blinkPatch.Value = false;
                Message(caller, "BlinkPatch is now off");
                break;

            case var reset when reset.Equals("reset", StringComparison.OrdinalIgnoreCase):
                MainConfig._current._blinkPercent.Value = 30f;
                Message(caller, "BlinkPercent set to default (30)");
                break;

            case var some when Float(some, out float val):
                MainConfig._current._blinkPercent.Value = Mathf.Clamp(val, 1f, 99f);
                Message(caller, $"BlinkPercent is now {MainConfig._current._blinkPercent.Value}");
                break;

            default:
                Error(caller, "Argument not recognised!");
                break;
        }
        return true;
    }

    /// <summary>
    /// Ignores its arguments and calls HB.Nudge(true).
    /// </summary>
    private static bool Unstuck(Caller caller, string[] c)
    {
        HB.Nudge(true);
        Message(caller, "Nudged you slightly.");
        return true;
    }

    /// <summary>
    /// Starts dialog with an NPC found in the scene by object name, or places one of the special
    /// calls handled by Phone or CallWorldPortal. The chosen contact and branch index are
    /// remembered, so a bare "/hb call" repeats them. The NPC path needs a NetNPC with a dialog
    /// trigger and dialog data. It ends any open dialog first, then either jumps to a chosen branch
    /// or starts the trigger's normal dialog.
    /// </summary>
    private static bool Call(Caller caller, string[] args)
    {
        if (args.Length == 0)
        {
            if (_lastCall.Length == 0)
            {
                Message(caller, "Called HB Phone");
                Phone._current.Call(0);
                return true;
            }
            // Replays the stored contact and index through the same path as typed input, so the
            // movement-lock check and the range check below still apply.
            args = new string[] { _lastCall, _lastCallIndex };
        }

        // Every call, including the special HB, Based and portal ones, is refused while the
        // player's movement is locked.
        if (Player._mainPlayer._pMove._movementLockType != MovementLockType.None)
        {
            ErrorPromptTextManager.current.Init_ErrorPrompt("Can't make a call right now!");
            return true;
        }

        // Only the first letter is upper-cased. The default object name is therefore "_npc_" plus
        // the word as typed with a capital first letter, so "guard" looks for "_npc_Guard". The
        // named cases below override npcname for contacts whose object names differ.
        char[] ac = args[0].ToCharArray();
        ac[0] = char.ToUpperInvariant(ac[0]);
        string name = new string(ac);
        string npcname = "_npc_" + name;
        switch (name)
        {
            // The special cases return at once and set only _lastCall. _lastCallIndex keeps
            // whatever an earlier NPC call stored.
            case var HB when HB.Equals("HB", StringComparison.OrdinalIgnoreCase):
                _lastCall = "HB";
                Phone._current.Call(-1);
                return true;

            case var Based when Based.Equals("Based", StringComparison.OrdinalIgnoreCase):
                _lastCall = "Based";
                Phone._current.Call(1);
                return true;

            case var portal when portal.Equals("Portal", StringComparison.OrdinalIgnoreCase)
                              || portal.Equals("WorldPortal", StringComparison.OrdinalIgnoreCase)
                              || portal.Equals("World Portal", StringComparison.OrdinalIgnoreCase):
                _lastCall = "portal";
                CallWorldPortal(caller);
                return true;

            // Cases that end in break fall through to the scene search below with their fixed
            // object name. Torta and Vanity also fix the display name used in messages and stored
            // in _lastCall.
            case var torta when torta.Equals("Torta", StringComparison.OrdinalIgnoreCase) || torta.Equals("Fisher", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_fisher";
                name = "Torta";
                break;

            case var mirror when mirror.Equals("Vanity", StringComparison.OrdinalIgnoreCase)
                               || mirror.Equals("Mirror", StringComparison.OrdinalIgnoreCase)
                               || mirror.Equals("VanityMirror", StringComparison.OrdinalIgnoreCase)
                               || mirror.Equals("Vanity Mirror", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_vanityMirror";
                name = "Vanity";
                break;

            case var frankie when frankie.Equals("Frankie", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_sallyWorker_frankie_01";
                break;

            case var craig when craig.Equals("Craig", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_sallyWorker_craig";
                break;

            case var trip when trip.Equals("Trip", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_dyeMerchant";
                break;
            
            case var statue when statue.Equals("Mad Statue", StringComparison.OrdinalIgnoreCase) || statue.Equals("MadStatue", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_madStatue";
                break;
            
            case var ammagon when ammagon.Equals("Ammagon", StringComparison.OrdinalIgnoreCase) || ammagon.Equals("Porky", StringComparison.OrdinalIgnoreCase):
                npcname = "_npc_ammagon";
                break;
        }
        // Names that match no case use the capitalised default object name. A missing object,
        // component, trigger or dialog data all give the same "Contact unavailable!" error and
        // leave the stored last call unchanged.
        GameObject npc = GameObject.Find(npcname);
        if (npc == null || !npc.TryGetComponent(out NetNPC net) || net._dialogTrigger == null || net._dialogTrigger._scriptDialogData == null)
        {
            Error(caller, "Contact unavailable!");
            return true;
        }

        // Any open dialog is ended before the new one starts.
        if (DialogManager._current._isDialogEnabled)
        {
            DialogManager._current.End_Dialog();
        }

        int skip = 0;

        // The branch index is the last argument, parsed as an integer; a failed parse leaves skip
        // at 0. A positive index at or beyond the branch count is reported and reset to 0. With 3
        // branches, "/hb call trip 5" starts branch 0 and "/hb call trip 2" starts branch 2. This
        // check runs only while the trigger has no _localDialogBranch.
        if (net._dialogTrigger._localDialogBranch == null && args.Length > 1 && int.TryParse(args[args.Length - 1], out skip) && skip > 0
         && net._dialogTrigger._scriptDialogData._dialogBranches != null && skip >= net._dialogTrigger._scriptDialogData._dialogBranches.Length)
        {
            Error(caller, "Index was out of range, using #0!");
            skip = 0;
        }

        // Stored only after the NPC was found, so a failed call does not replace the contact that
        // a bare "/hb call" repeats.
        _lastCall = name;
        _lastCallIndex = $"{skip}";
        
        // Jumping to a branch sets the manager's dialog data, starts that branch directly with the
        // trigger and marks the trigger active. Index 0 uses the trigger's own BeginDialog
        // instead.
        if (skip != 0 && net._dialogTrigger._scriptDialogData._dialogBranches != null)
        {
            Message(caller, $"Called {name} (Skipped to branch #{skip})");
            DialogManager._current._scriptableDialog = net._dialogTrigger._scriptDialogData;
            DialogManager._current.Start_Dialog(net._dialogTrigger._scriptDialogData._dialogBranches[skip], net._dialogTrigger);
            net._dialogTrigger._triggerActive = true;
        }
        else
        {
            Message(caller, "Called " + name);
            net._dialogTrigger.BeginDialog(net._dialogTrigger._scriptDialogData);
        }

        // Runs after both the branch path and the normal path; CallWorldPortal makes the same call
        // after its dialog starts.
        Phone.CheckCall();

        return true;
    }

    /// <summary>
    /// Finds the world portal object and requires a DialogTrigger with dialog data on it. It then
    /// starts that dialog and runs Phone.CheckCall, as the NPC path does.
    /// </summary>
    private static void CallWorldPortal(Caller caller)
    {
        GameObject portalObj = GameObject.Find("_entity_worldPortal");
        if (portalObj == null || !portalObj.TryGetComponent(out DialogTrigger trigger) || trigger._scriptDialogData == null)
        {
            Error(caller, "World Portal unavailable!");
            return;
        }
        Message(caller, "Called World Portal");
        trigger.BeginDialog(trigger._scriptDialogData);
        Phone.CheckCall();
    }

    /// <summary>
    /// Opens a wiki page in the system browser through Application.OpenURL. A bare command opens
    /// the user manual, and known keywords map to fixed pages under the wiki base. Anything else is
    /// URL-encoded and sent to the repository's wiki search, so spaces and symbols in the word are
    /// escaped in the query.
    /// </summary>
    private static bool Wiki(Caller caller, string[] input)
    {
        const string bh = "https://github.com/Galrenex-232/Homebrewery/wiki/";
        string url;
        if (input.Length == 0)
        {
            Message(caller, "Opening Homebrewery Wiki Homepage!");
            url = "https://github.com/Galrenex-232/Homebrewery/wiki/Homebrewery-User-Manual";
            Application.OpenURL(url);
            return true;
        }
        // Only input[0] is used; any further words are ignored, including for the search.
        switch (input[0])
        {
            case var commands when commands.Equals("commands", StringComparison.OrdinalIgnoreCase) || commands.Equals("cmd", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening Chat Commands page!");
                url = $"{bh}Chat-Commands";
                break;

            case var effects when effects.Equals("effects", StringComparison.OrdinalIgnoreCase)
                               || effects.Equals("effect", StringComparison.OrdinalIgnoreCase)
                               || effects.Equals("fx", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening Consumable Effects List page!");
                url = $"{bh}Consumable-Effects-List";
                break;

            case var guide when guide.Equals("guide", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening How to make Anything page!");
                url = $"{bh}How-to-make-Anything";
                break;

            case var item when item.Equals("item", StringComparison.OrdinalIgnoreCase) || item.Equals("items", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening All-Items Properties page!");
                url = $"{bh}Properties-that-all-items-can-have";
                break;

            case var armor when armor.Equals("armor", StringComparison.OrdinalIgnoreCase)
                             || armor.Equals("armour", StringComparison.OrdinalIgnoreCase)
                             || armor.Equals("gear", StringComparison.OrdinalIgnoreCase)
                             || armor.Equals("clothes", StringComparison.OrdinalIgnoreCase)
                             || armor.Equals("clothing", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening All-Armor Properties page!");
                url = $"{bh}Properties-that-all-armor-can-have";
                break;

            case var cape when cape.Equals("cape", StringComparison.OrdinalIgnoreCase) || cape.Equals("capes", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening Only-Capes Properties page!");
                url = $"{bh}Properties-that-only-Capes-have";
                break;

            case var consumable when consumable.Equals("consumable", StringComparison.OrdinalIgnoreCase)
                                  || consumable.Equals("consumables", StringComparison.OrdinalIgnoreCase)
                                  || consumable.Equals("food", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening Only-Consumables Properties page!");
                url = $"{bh}Properties-that-only-Consumables-have";
                break;

            case var dye when dye.Equals("dye", StringComparison.OrdinalIgnoreCase) || dye.Equals("dyes", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening Only-Dyes Properties page!");
                url = $"{bh}Properties-that-only-Dyes-have";
                break;

            case var weapon when weapon.Equals("weapon", StringComparison.OrdinalIgnoreCase) || weapon.Equals("weapons", StringComparison.OrdinalIgnoreCase):
                Message(caller, "Opening Only-Weapons Properties page!");
                url = $"{bh}Properties-that-only-Weapons-have";
                break;

            default:
                Message(caller, "Searching wiki for your args!");
                url = $"https://github.com/search?q=repo%3AGalrenex-232%2FHomebrewery+{Web.UrlEncode(input[0])}&type=wikis";
                break;
        }
        Application.OpenURL(url);
        return true;
    }

    /// <summary>
    /// Prints the main player's world position, with each axis on its own line.
    /// </summary>
    private static bool Xyz(Caller caller, string[] c)
    {
        Message(caller, $"Your position is:\nX: {Player._mainPlayer.transform.position.x},\nY: {Player._mainPlayer.transform.position.y},\nZ: {Player._mainPlayer.transform.position.z}");
        return true;
    }

    /// <summary>
    /// Reads or edits the per-race limits for one slider. Two words read the range. A third word on
    /// its own is rejected. "min" or "max" followed by a value sets one end, and two numbers set
    /// min then max. After any change, CT.LimitsPacketOut() runs and the new range is printed. The
    /// race word "me" picks CharMan._race, so the edit applies to the current character's race.
    /// </summary>
    private static bool MyLimits(Caller caller, string[] inputs)
    {
        if(inputs.Length < 2)
        {
            Error(caller, inputs.Length == 0 ? "No Race specified!" : "No Slider specified!");
            return false;
        }
        RaceType race;
        switch(inputs[0])
        {
            case var byrdle when byrdle.Equals("byrdle", StringComparison.OrdinalIgnoreCase) || byrdle.Equals("bird", StringComparison.OrdinalIgnoreCase):
                race = RaceType.Byrdle;
                break;
            
            case var chang when chang.Equals("chang", StringComparison.OrdinalIgnoreCase) || chang.Equals("rat", StringComparison.OrdinalIgnoreCase):
                race = RaceType.Chang;
                break;
            
            case var imp when imp.Equals("imp", StringComparison.OrdinalIgnoreCase) || imp.Equals("goblin", StringComparison.OrdinalIgnoreCase) || imp.Equals("gob", StringComparison.OrdinalIgnoreCase):
                race = RaceType.Imp;
                break;
            
            case var kubold when kubold.Equals("kubold", StringComparison.OrdinalIgnoreCase) || kubold.Equals("kobold", StringComparison.OrdinalIgnoreCase):
                race = RaceType.Kubold;
                break;
            
            case var poon when poon.Equals("poon", StringComparison.OrdinalIgnoreCase) || poon.Equals("pon", StringComparison.OrdinalIgnoreCase):
                race = RaceType.Poon;
                break;

            case var me when me.Equals("me", StringComparison.OrdinalIgnoreCase):
                race = CharMan._race;
                break;

            default:
                Error(caller, "Unrecognised race name!");
                return true;
        }
        // Accepts the same slider names as Scale except "size". It also skips Scale's boobs/torso
        // check against _displayBoobs, so limits can be edited for either slider whatever the
        // toggle is.
        CondType slider;
        switch(inputs[1])
        {
            case var butt when butt.Equals("butt", StringComparison.OrdinalIgnoreCase) || butt.Equals("ass", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Butt;
                break;

            case var boobs when boobs.Equals("boobs", StringComparison.OrdinalIgnoreCase) || boobs.Equals("tits", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Boobs;
                break;

            case var torso when torso.Equals("torso", StringComparison.OrdinalIgnoreCase) || torso.Equals("chest", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Torso;
                break;

            case var belly when belly.Equals("belly", StringComparison.OrdinalIgnoreCase) || belly.Equals("tummy", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Belly;
                break;

            case var arms when arms.Equals("arms", StringComparison.OrdinalIgnoreCase) || arms.Equals("biceps", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Arms;
                break;

            case var muzzle when muzzle.Equals("muzzle", StringComparison.OrdinalIgnoreCase) || muzzle.Equals("face", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Muzzle;
                break;

            case var voice when voice.Equals("voice", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Voice;
                break;

            case var head when head.Equals("head", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Head;
                break;
                
            case var height when height.Equals("height", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Height;
                break;

            case var width when width.Equals("width", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Width;
                break;

            case var depth when depth.Equals("depth", StringComparison.OrdinalIgnoreCase):
                slider = CondType.Depth;
                break;

            default:
                Error(caller, "Unrecognised slider name!");
                return true;
        }
        if(inputs.Length == 2)
        {
            Message(caller, $"Your {race} range for {slider} is {CharMan.ReadYourLimits(slider, race)}");
            return true;
        }
        // "/hb mylimits me butt min" stops here with "No value given!", because every subcommand
        // needs a value after it.
        if(inputs.Length == 3)
        {
            Error(caller, "No value given!");
            return true;
        }
        switch(inputs[2])
        {
            case var min when min.Equals("min", StringComparison.OrdinalIgnoreCase):
                if(inputs.Length > 3 && Float(inputs[3], out float m)) CharMan.SetYourLimits(slider, m, true, race);
                else 
                {
                    Error(caller, "Couldn't parse value!");
                    return true;
                }
                break;

            case var max when max.Equals("max", StringComparison.OrdinalIgnoreCase):
                if(inputs.Length > 3 && Float(inputs[3], out float x)) CharMan.SetYourLimits(slider, x, false, race);
                else 
                {
                    Error(caller, "Couldn't parse value!");
                    return true;
                }
                break;

            // A number as the third word is the minimum and needs a fourth number as the maximum;
            // "0.1 0.9" sets min 0.1, then max 0.9. If the second number can't be parsed, the
            // command errors before either limit is written.
            case var val when Float(val, out float v):
                if(inputs.Length > 3 && Float(inputs[3], out float bval)) 
                {
                    CharMan.SetYourLimits(slider, v, true, race);
                    CharMan.SetYourLimits(slider, bval, false, race);
                }
                else 
                {
                    Error(caller, "Couldn't parse value!");
                    return true;
                }
                break;

            default:
                Error(caller, "Unrecognised subcommand! / Couldn't parse min value!");
                return true;
        }
        // Reached only after a successful change; every error path above returns first.
        CT.LimitsPacketOut();

        Message(caller, $"Your {race} range for {slider} is now {CharMan.ReadYourLimits(slider, race)}");

        return true;
    }

    /// <summary>
    /// Shows, spawns or edits the TEST dye. A property name picks one value to set directly or to
    /// step. A leading number sets hue, and optionally saturation, brightness and contrast, in that
    /// order. Every change ends by refreshing all slots and recolouring the eyes and mouth so the
    /// new values show at once.
    /// </summary>
    private static bool TestDyeCmd(Caller caller, string[] input)
    {
        if(input.Length == 0)
        {
            Message(caller, $"TEST Dye is currently Hue:{TestDye.Props._hue:N2}, Sat:{TestDye.Props._saturation:N2}, Bri:{TestDye.Props._brightness:N2}, Con:{TestDye.Props._contrast:N2}");
            return true;
        }

        DyeProp changer;
        switch(input[0])
        {
            // Spawns one TEST dye as a local item object at the main player's position through
            // GameManager; no dye values change.
            case var spawn when spawn.Equals("give", StringComparison.OrdinalIgnoreCase)
                             || spawn.Equals("spawn", StringComparison.OrdinalIgnoreCase)
                             || spawn.Equals("drop", StringComparison.OrdinalIgnoreCase):
                GameManager._current.Client_SpawnLocalItemObject(new ItemData() { _itemName = TestDye.Item._itemName, _quantity = 1 }, NetworkClient.localPlayer, Player._mainPlayer.transform.position, 0, Player._mainPlayer.transform, true);
                Message(caller, "Spawned a TEST Dye!");
                return true;

            case var hue when hue.Equals("hue", StringComparison.OrdinalIgnoreCase):
                changer = DyeProp.Hue;
                break;

            case var sat when sat.Equals("sat", StringComparison.OrdinalIgnoreCase) || sat.Equals("saturation", StringComparison.OrdinalIgnoreCase):
                changer = DyeProp.Saturation;
                break;

            case var bri when bri.Equals("bri", StringComparison.OrdinalIgnoreCase) || bri.Equals("brightness", StringComparison.OrdinalIgnoreCase):
                changer = DyeProp.Brightness;
                break;

            case var con when con.Equals("con", StringComparison.OrdinalIgnoreCase) || con.Equals("contrast", StringComparison.OrdinalIgnoreCase):
                changer = DyeProp.Contrast;
                break;

            // Number-first form. Hue is clamped to -360..360, saturation to 0..2, brightness to
            // -1..1 and contrast to 0..2, and a later value that is missing or can't be parsed
            // keeps the current one. "/hb testdye 400 x 0.5" stores hue 360, keeps saturation and
            // sets brightness to 0.5.
            case var val when Float(val, out float f):
                    TestDye.Hue = Mathf.Clamp(f, -360f, 360f);
                    TestDye.Saturation = input.Length > 1 && Float(input[1], out float s) ? Mathf.Clamp(s, 0f, 2f) : TestDye.Saturation;
                    TestDye.Brightness = input.Length > 2 && Float(input[2], out float b) ? Mathf.Clamp(b, -1f, 1f) : TestDye.Brightness;
                    TestDye.Contrast = input.Length > 3 && Float(input[3], out float c) ? Mathf.Clamp(c, 0f, 2f) : TestDye.Contrast;
                    Message(caller, $"TEST Dye is currently Hue:{TestDye.Hue:N2}, Sat:{TestDye.Saturation:N2}, Bri:{TestDye.Brightness:N2}, Con:{TestDye.Contrast:N2}");
                    CharMan.SuperRefreshAllSlots();
                    CharMan.RecolourEyes();
                    CharMan.RecolourMouth();
                    return true;

            default:
                Error(caller, "Argument not recognised!");
                return false;
        }
        // Two words set the property directly to the number. Three words with "+" or "-" pass the
        // number to SetRepeat, and "-" forces it negative with -Abs: "hue - 5" and "hue - -5" both
        // give -5, while "hue + -5" passes -5 unchanged. Any other shape changes nothing but still
        // prints the value and refreshes.
        if(input.Length == 2 && Float(input[1], out float f0))
        {
            TestDye.SetDirectly(changer, f0); 
        }
        else if(input.Length == 3 && Float(input[2], out f0))
        {
            if(input[1].Equals("+", StringComparison.OrdinalIgnoreCase)) TestDye.SetRepeat(changer, f0);
            else if(input[1].Equals("-", StringComparison.OrdinalIgnoreCase)) TestDye.SetRepeat(changer, - Mathf.Abs(f0));
        }

        Message(caller, $"TEST Dye {changer} is now: {TestDye.GetValue(changer):N2}");
        CharMan.SuperRefreshAllSlots();
        CharMan.RecolourEyes();
        CharMan.RecolourMouth();

        return true;
    }

    /// <summary>
    /// A bare command prints the log level, "cmd" toggles the console flag in _logCommands, and a
    /// number sets the log level.
    /// </summary>
    private static bool LogCFG(Caller caller, string[] input)
    {
        if(input.Length == 0)
        {
            Message(caller, LogLevel());
            return true;
        }
        switch(input[0])
        {
            case var cmd when cmd.Equals("cmd", StringComparison.OrdinalIgnoreCase):
                if(!MainConfig._current._logCommands.Value.HasFlag(CmdLogsIn.BepinConsole))
                {
                    MainConfig._current._logCommands.Value |= CmdLogsIn.BepinConsole;
                    Message(caller, "LogCommands in console is now on!");
                }
                else
                {
                    // Once the flag is cleared, Message no longer reaches its HB.Log branch, so
                    // the notice is also passed to HB.Log directly.
                    MainConfig._current._logCommands.Value &= ~CmdLogsIn.BepinConsole;
                    Message(caller, "LogCommands in console is now off!");
                    HB.Log("LogCommands in console is now off!");
                }
                return true;

            // The number is rounded and clamped to -1..4, so "2.6" stores 3 and "9" stores 4.
            case var val when Float(val, out float f):
                MainConfig._current._logLevel.Value = Math.Clamp(Mathf.RoundToInt(f), -1, 4);

                Message(caller, LogLevel());
                return true;

            default:
                Error(caller, "Argument not recognised!");
                return true;
        }
    }

    /// <summary>
    /// Text for each log level from -1 to 4. Any other stored value gives an empty string, which
    /// LogCFG then prints as an empty message.
    /// </summary>
    private static string LogLevel() => MainConfig._current._logLevel.Value switch
    {
        -1 => "LogLevel: -1 (No logging)",
        0 => "LogLevel: 0 (Everything)",
        1 => "LogLevel: 1 (Debug, Messages, Cautions, Errors)",
        2 => "LogLevel: 2 (Messages, Cautions, Errors)",
        3 => "LogLevel: 3 (Cautions, Errors)",
        4 => "LogLevel: 4 (Only Errors)",
        _ => string.Empty,
    };

    /// <summary>
    /// Reports an error and returns true when freecam can't be toggled: either the CameraDX config
    /// is off, or freecam is off and the player's movement is locked. The movement-lock check only
    /// applies when turning freecam on.
    /// </summary>
    private static bool FreecamRefused(Caller caller)
    {
        if (!MainConfig._current._cameraDX.Value)
        {
            Error(caller, "Freecam requires CameraDX to be on! (Use '/hb cam')");
            return true;
        }

        if (CameraDX._current._freecam == false && CondMan._player._pMove._movementLockType != MovementLockType.None)
        {
            Error(caller, "Couldn't switch on Freecam!");
            return true;
        }

        return false;
    }

    /// <summary>
    /// A bare command toggles freecam. "lock" handles the movement lock, "axis" switches between
    /// world and camera movement axes, and "speed" shows or sets the speed. Any other word returns
    /// false with no message.
    /// </summary>
    private static bool Freecam(Caller caller, string[] input)
    {
        if (input.Length == 0)
        {
            if (FreecamRefused(caller))
            {
                return true;
            }

            // Turning freecam on sets _freecamLock to true along with _freecam; turning it off
            // goes through FreecamOff.
            if (CameraDX._current._freecam == false)
            {
                CameraDX._current._freecam = true;
                CameraDX._current._freecamLock = true;
            }
            else
            {
                CameraDX._current.FreecamOff();
            }
            Message(caller, "Freecam switched " + (CameraDX._current._freecam ? "on" : "off") + "!");
            return true;
        }

        if(input[0].Equals("lock", StringComparison.OrdinalIgnoreCase))
        {
            // "lock" with freecam off turns it on with _freecamLock false, the reverse of the
            // plain toggle, which sets it true. It is refused where the plain toggle refuses.
            if (CameraDX._current._freecam == false)
            {
                if (FreecamRefused(caller))
                {
                    return true;
                }
                CameraDX._current._freecam = true;
                CameraDX._current._freecamLock = false;
                Message(caller, "Freecam switched on into Locked Mode!");
                return true;
            }
            else
            {
                // With freecam on, "lock" flips _freecamLock. Clearing it also releases an Action
                // movement lock on the player, but leaves other lock types in place.
                if (CameraDX._current._freecamLock == true)
                {
                    CameraDX._current._freecamLock = false;
                    if (CondMan._player._pMove._movementLockType == MovementLockType.Action)
                        CondMan._player._pMove._movementLockType = MovementLockType.None;
                }
                else
                {
                    CameraDX._current._freecamLock = true;
                }
            }
            Message(caller, "Freecam Movement lock switched " + (CameraDX._current._freecamLock ? "on" : "off") + "!");
            return true;
        }

        if(input[0].Equals("axis", StringComparison.OrdinalIgnoreCase))
        {
            CameraDX._current._freecamAxis = !CameraDX._current._freecamAxis;
            Message(caller, "Freecam move axis switched to " + (CameraDX._current._freecamAxis ? "world" : "camera") + "!");
            return true;
        }

        if(input[0].Equals("speed", StringComparison.OrdinalIgnoreCase))
        {
            // The speed has a floor of 1. With no value, or one that can't be parsed, the current
            // speed is only shown.
            if(input.Length > 1 && Float(input[1], out float f))
            {
                MainConfig._current._freecam_Speed.Value = Mathf.Max(f, 1f);
            }
            Message(caller, $"Freecam move speed is {MainConfig._current._freecam_Speed.Value:N2}!");
            return true;
        }

        return false;
    }

    /// <summary>
    /// With a name, finds an item by exact cache key or by name prefix, remembers it and plays the
    /// show-item emote for it. With no name, it repeats the emote for the remembered item. An item
    /// with a negative ID first goes through ItemFolder.LookupForAssetLoadAndAssign before the
    /// emote is sent.
    /// </summary>
    private static bool Show(Caller caller, string[] input)
    {
        if(input.Length == 0)
        {
            if(_lastShown != null)
            {
                CondMan._player._pVisual.Cmd_ShowItemEmote(_lastShown._itemName);
            }
            else
            {
                Error(caller, "No item to show!");
            }
            return true;
        }
        // An unmatched name leaves _lastShown as it was, so a later bare show still repeats the
        // previous item.
        if (!ItemMatcher(input[0], out ScriptableItem? ei) || ei == null)
        {
            Error(caller, "No matching item found!");
        }
        else
        {
            _lastShown = ei;
            if (_lastShown.IsIDNegative(out int id))
            {
                ItemFolder.LookupForAssetLoadAndAssign(id);
            }
            CondMan._player._pVisual.Cmd_ShowItemEmote(_lastShown._itemName);
        }
        return true;
    }

    /// <summary>
    /// Tries an exact key lookup in GameManager's item cache first, and falls back to the prefix
    /// search only on a miss.
    /// </summary>
    internal static bool ItemMatcher(string name, [NotNullWhen(true)] out ScriptableItem? firstmatch)
    {
        //If exact match found in cache:
        return GameManager._current._cachedScriptableItems.TryGetValue(name, out firstmatch) || PartialNameItemMatcher(name, out firstmatch);
    }

    /// <summary>
    /// Collects every cached item whose _itemName starts with the input, ignoring case, and returns
    /// the first one in the cache's enumeration order. With no candidates it returns false and a
    /// null item. With more than one, it still succeeds and passes a notice to HB.Log that names
    /// the chosen object's name.
    /// </summary>
    private static bool PartialNameItemMatcher(string name, [NotNullWhen(true)] out ScriptableItem? firstmatch)
    {
        //If no exact match, but there's some items that whose Name begins with input:
        var lookCandidates = GameManager._current._cachedScriptableItems.Values.Where(i => i._itemName.StartsWith(name, StringComparison.OrdinalIgnoreCase)).ToArray();
        if (lookCandidates.Length == 0)
        {
            HB.Log($"No partial matches found for '{name}'!", 3);
            firstmatch = null;
            return false;
        }
        if (lookCandidates.Length > 1)
        {
            HB.Log($"More than one partial match found for '{name}', consider making it more specific. Using the first match: '{lookCandidates[0].name}'", 3);
        }
        firstmatch = lookCandidates[0];
        return true;
    }

    /// <summary>
    /// Flips the NoFog config entry and reports the new state.
    /// </summary>
    private static bool Fog(Caller caller, string[] c)
    {
        MainConfig._current._noFog.Value = !MainConfig._current._noFog.Value;
        Message(caller, "NoFog is now " + (MainConfig._current._noFog.Value ? "on" : "off") + "!");
        return true;
    }

    /// <summary>
    /// Host-only day/night control. "stop" and "go" (and their synonyms) stop or resume the clock
    /// by setting _dayNightCycleInterval to 0 or 40. Four presets set a fixed hour, an "am"/"pm"
    /// suffix sets a 12-hour time, and a bare number is read as a 24-hour clock. Each time setting
    /// writes the clock half, the displayed hour and the day/night state together.
    /// </summary>
    private static bool Time(Caller caller, string[] input)
    {
        if(!caller.isHost)
        {
            Error(caller, "Cannot use this command as a client!");
            return false;
        }
        if(input.Length == 0)
        {
            Error(caller, "No argument given!");
            return false;
        }
        switch(input[0])
        {
            case var stop when stop.Equals("stop", StringComparison.OrdinalIgnoreCase) 
                            || stop.Equals("freeze", StringComparison.OrdinalIgnoreCase)
                            || stop.Equals("pause", StringComparison.OrdinalIgnoreCase):
                GameWorldManager._current._dayNightCycleInterval = 0f;
                Message(caller, HB.EasterEggChance(1) ? "ZA WARUDO! Toki yo tomare!" : "Time has stopped!");
                break;

            case var go when go.Equals("go", StringComparison.OrdinalIgnoreCase)
                          || go.Equals("resume", StringComparison.OrdinalIgnoreCase)
                          || go.Equals("start", StringComparison.OrdinalIgnoreCase):
                GameWorldManager._current._dayNightCycleInterval = 40f;
                Message(caller, HB.EasterEggChance(1) ? "...Soshite toki wa ugokidasu." : "Time has resumed!");
                break;

            case var morning when morning.Equals("morning", StringComparison.OrdinalIgnoreCase):
                GameWorldManager._current._clockSetting = ClockSetting._AM;
                GameWorldManager._current._timeDisplay = 6;
                GameWorldManager._current._worldTime = WorldTime._DAY;
                Message(caller, "Time set to Sunrise (6am)!");
                break;

            case var day when day.Equals("day", StringComparison.OrdinalIgnoreCase):
                GameWorldManager._current._clockSetting = ClockSetting._PM;
                GameWorldManager._current._timeDisplay = 12;
                GameWorldManager._current._worldTime = WorldTime._DAY;
                Message(caller, "Time set to Midday (12pm)!");
                break;

            case var evening when evening.Equals("evening", StringComparison.OrdinalIgnoreCase):
                GameWorldManager._current._clockSetting = ClockSetting._PM;
                GameWorldManager._current._timeDisplay = 8;
                GameWorldManager._current._worldTime = WorldTime._NIGHT;
                Message(caller, "Time set to Sunset (8pm)!");
                break;

            case var night when night.Equals("night", StringComparison.OrdinalIgnoreCase):
                GameWorldManager._current._clockSetting = ClockSetting._AM;
                GameWorldManager._current._timeDisplay = 0;
                GameWorldManager._current._worldTime = WorldTime._NIGHT;
                Message(caller, "Time set to Midnight (0am/12am)!");
                break;

            // The suffix cases sit after the word presets and before the bare-number case. The
            // last two letters are cut off with a range, and the rest is rounded and clamped to
            // 1..12. Morning hours 6 to 11 count as day, so "7am" is day while "12am" and "3am"
            // are night.
            case var timeam when timeam.EndsWith("am", StringComparison.OrdinalIgnoreCase):
                if (Float(timeam[0..^2], out float am))
                {
                    GameWorldManager._current._clockSetting = ClockSetting._AM;
                    int h = Math.Clamp(Mathf.RoundToInt(am), 1, 12);
                    GameWorldManager._current._timeDisplay = h;
                    GameWorldManager._current._worldTime = h >= 6 && h != 12 ? WorldTime._DAY : WorldTime._NIGHT;
                    Message(caller, $"Time set to {GameWorldManager._current._timeDisplay}am!");
                }
                else
                {
                    Error(caller, "Argument not recognised!");
                }
                break;

            // Evening hours 8 to 11 count as night, and 12 does not: "9pm" is night, while "12pm"
            // and "5pm" are day.
            case var timepm when timepm.EndsWith("pm", StringComparison.OrdinalIgnoreCase):
                if (Float(timepm[0..^2], out float pm))
                {
                    GameWorldManager._current._clockSetting = ClockSetting._PM;
                    int h = Math.Clamp(Mathf.RoundToInt(pm), 1, 12);
                    GameWorldManager._current._timeDisplay = h;
                    GameWorldManager._current._worldTime = h >= 8 && h != 12 ? WorldTime._NIGHT : WorldTime._DAY;
                    Message(caller, $"Time set to {GameWorldManager._current._timeDisplay}pm!");
                }
                else
                {
                    Error(caller, "Argument not recognised!");
                }
                break;

            // A bare number is rounded and clamped to 1..24, so 0 becomes 1am. Hours 12 to 23 are
            // PM, and any hour above 12 has 12 taken off. So 13 gives 1pm (day), 20 gives 8pm
            // (night), 12 gives 12pm (day) and 24 gives 12am (night).
            case var some when Float(some, out float time):
                int hour = Math.Clamp(Mathf.RoundToInt(time), 1, 24);
                GameWorldManager._current._clockSetting = hour > 11 && hour < 24 ? ClockSetting._PM : ClockSetting._AM;
                if(hour > 12) hour -= 12;
                GameWorldManager._current._timeDisplay = hour;
                string rad = string.Empty;
                if (GameWorldManager._current._clockSetting == ClockSetting._AM)
                {
                    rad = "am";
                    GameWorldManager._current._worldTime = hour >= 6 && hour != 12 ? WorldTime._DAY : WorldTime._NIGHT;
                }
                else if(GameWorldManager._current._clockSetting == ClockSetting._PM)
                {
                    rad = "pm";
                    GameWorldManager._current._worldTime = hour >= 8 && hour != 12 ? WorldTime._NIGHT : WorldTime._DAY;
                }
                Message(caller, $"Time set to {GameWorldManager._current._timeDisplay}{rad}!");
                break;

            default:
                Error(caller, "Argument not recognised!");
                return true;
        }

        return true;
    }

    /// <summary>
    /// A bare command toggles custom jiggle, then either pushes the config to all particles or
    /// resets them. "reload" re-reads the jiggle config file and reapplies it the same way. Any
    /// other first word must name a body part and may be followed by a property and a value. One
    /// word prints all four properties, two words print one, and three words set one.
    /// </summary>
    private static bool JiggleSettings(Caller caller, string[] input)
    {
        if(input.Length == 0)
        {
            JigglerCfg._jiggleOn.Value = !JigglerCfg._jiggleOn.Value;
            Message(caller, "Custom Jiggle is now " + (JigglerCfg._jiggleOn.Value ? "on" : "off") + "!");
            if (JigglerCfg._jiggleOn.Value) JigglerPlayer.UpdateAllParticles();
            else JigglerPlayer.ResetParticles();
            return true;
        }
        if(input[0].Equals("reload", StringComparison.OrdinalIgnoreCase))
        {
            ConfigManager._jiggleCfg.Reload();
            if (JigglerCfg._jiggleOn.Value) JigglerPlayer.UpdateAllParticles();
            else JigglerPlayer.ResetParticles();
            Message(caller, "Reloaded JiggleSettings.cfg file!");
            return true;
        }

        if(!_jigglePartAlias.TryGetValue(input[0], out Jiggle part))
        {
            Error(caller, "Unrecognised body part name!");
            return true;
        }
        if(input.Length == 1)
        {
            // All four entries must be found to print the summary; if any lookup fails, a single
            // error is shown instead.
            if( JigglerCfg.TryGetEntry(part, BoneProp.Stiffness, out ConfigEntry<float> stiff)
             && JigglerCfg.TryGetEntry(part, BoneProp.Elasticity, out ConfigEntry<float> elast)
             && JigglerCfg.TryGetEntry(part, BoneProp.Damping, out ConfigEntry<float> damp)
             && JigglerCfg.TryGetEntry(part, BoneProp.Inert, out ConfigEntry<float> inert))
            {
                Message(caller, $"{input[0]}: Stiff: {stiff.Value:N2}, Elast: {elast.Value:N2}, Dampe: {damp.Value:N2}, Inert: {inert.Value:N2}");
            }
            else
            {
                Error(caller, "Failed to get a ConfigEntry!");
            }
            return true;
        }
        if(!_jigglePropAlias.TryGetValue(input[1], out BoneProp prop))
        {
            Error(caller, "Unrecognised property name!");
            return true;
        }
        if(input.Length == 2)
        {
            if(JigglerCfg.TryGetEntry(part, prop, out ConfigEntry<float> value))
            {
                Message(caller, $"{input[0]}: {input[1]}: {value.Value:N2}");
            }
            else
            {
                Error(caller, "Failed to get the ConfigEntry!");
            }
            return true;
        }
        // The value is clamped to 0..1, so "1.5" stores 1, and only the chosen part's particles
        // are updated. Words after the third are ignored.
        if(Float(input[2], out float f))
        {
            if(JigglerCfg.TryGetEntry(part, prop, out ConfigEntry<float> value))
            {
                float old = value.Value;
                value.Value = Math.Clamp(f, 0f, 1f);
                Message(caller, $"{input[0]}: {input[1]}: {old:N2} => {value.Value:N2}");
                JigglerPlayer.UpdateParticles(part);
            }
            else
            {
                Error(caller, "Failed to get the ConfigEntry!");
            }
        }
        else
        {
            Error(caller, "Couldn't parse value!");
        }
        return true;
    }

    /// <summary>
    /// Host-only weather control for the main player's current map. Maps without a weather particle
    /// system, or with zero chance of weather, are refused. A bare command toggles weather and
    /// reports the cycle as stopped whenever the interval buffer is negative.
    /// </summary>
    private static bool Weather(Caller caller, string[] input)
    {
        if(!caller.isHost)
        {
            Error(caller, "Cannot use this command as a client!");
            return false;
        }
        MapInstance map = Player._mainPlayer._playerMapInstance;
        if (!map._mapVisuals._weatherParticleSystem || map._mapVisuals._chanceForWeather == 0)
        {
            Error(caller, "This map does not have Weather!");
            return true;
        }

        if(input.Length == 0)
        {
            // The new state is the inverse of _isWeatherEnabled, written through the Network_
            // setter. The buffer is not touched, so a cycle stopped by "on" or "off" stays
            // stopped.
            map.Network_isWeatherEnabled = !map._isWeatherEnabled;
            Message(caller, $"Toggled Weather {(map.Network_isWeatherEnabled ? "On" : "Off")} (Cycle {(map._currentWeatherIntervalBuffer < 0f ? "stopped" : "running")})");
            return true;
        }
        switch(input[0])
        {
            case var on when on.Equals("on", StringComparison.OrdinalIgnoreCase):
                // "on" and "off" also set the interval buffer to a large negative value, which the
                // bare toggle reports as a stopped cycle; "reset" sets it back to 0.
                map.Network_isWeatherEnabled = true;
                map._currentWeatherIntervalBuffer = -600000f;
                Message(caller, "Weather forced on (Cycle stopped)");
                break;

            case var off when off.Equals("off", StringComparison.OrdinalIgnoreCase):
                map.Network_isWeatherEnabled = false;
                map._currentWeatherIntervalBuffer = -600000f;
                Message(caller, "Weather forced off (Cycle stopped)");
                break;

            case var reset when reset.Equals("reset", StringComparison.OrdinalIgnoreCase):
                map._currentWeatherIntervalBuffer = 0f;
                Message(caller, "Weather cycle resumed");
                break;

            default:
                Error(caller, "Argument not recognised!");
                return true;
        }
        return true;
    }

    /// <summary>
    /// Shows or sets CharMan's tail mode from "cape", "up" or "down", then prints the mode CharMan
    /// reports after the change.
    /// </summary>
    private static bool CapeTailMode(Caller caller, string[] input)
    {
        if(input.Length == 0)
        {
            Message(caller, $"TailMode is currently: {CharMan.GetTailMode()}");
            return true;
        }
        switch(input[0])
        {
            case var cape when cape.Equals("cape", StringComparison.OrdinalIgnoreCase):
                CharMan.SetTailMode(TailMode.Cape);
                break;

            case var up when up.Equals("up", StringComparison.OrdinalIgnoreCase):
                CharMan.SetTailMode(TailMode.Up);
                break;

            case var down when down.Equals("down", StringComparison.OrdinalIgnoreCase):
                CharMan.SetTailMode(TailMode.Down);
                break;

            default:
                Error(caller, "Argument not recognised!");
                return false;
        }
        Message(caller, $"TailMode set to: {CharMan.GetTailMode()}");
        return true;
    }

    /// <summary>
    /// Calls Reload on every content pack in ContentLoader's folder map. It passes force only when
    /// the first word is "force" in any letter case; any other word behaves like no word.
    /// </summary>
    private static bool Reload(Caller caller, string[] input)
    {
        bool force = input.Length > 0 && input[0].Equals("force", StringComparison.OrdinalIgnoreCase);
        foreach (ContentPack pack in ContentLoader._current._modFolders.Values)
            pack.Reload(force);
        Message(caller, force ? "Reloading all files!" : "Reloading changed files!");
        return true;
    }

    /// <summary>
    /// A bare command toggles the shadow scale override. With a value, it sets only the multiplier,
    /// clamped to 0..2, and a value that can't be parsed stores 1. The override toggle is not
    /// changed, so the multiplier is stored even while the override is off.
    /// </summary>
    private static bool Shadow(Caller caller, string[] input)
    {
        if(input.Length == 0)
        {
            MainConfig._current._overrideShadowScale.Value = !MainConfig._current._overrideShadowScale.Value;
            Message(caller, "Override Character Shadow Scale is now " + (MainConfig._current._overrideShadowScale.Value ? "on" : "off") + "!");
            return true;
        }
        if(Float(input[0], out float f)) f = Mathf.Clamp(f, 0f, 2f);
        else f = 1f;
        MainConfig._current._shadowScaleMult.Value = f;
        Message(caller, $"Character Shadow Scale multiplier is now {f}");
        return true;
    }
}
