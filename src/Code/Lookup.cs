/*
 * Maps case-insensitive text names, many with several aliases, to RaceType and CondType values, so
 * that typed or configured words can be turned into enum members. Both tables are built once when
 * the class is first used and are only read afterwards.
 */
using Homebrewery.Code.Enums;
using System.Collections.Generic;

namespace Homebrewery.Code;

/// <summary>
/// Holds only static tables and no methods, so callers read the dictionaries directly.
/// </summary>
internal static class Lookup
{
    /// <summary>
    /// Keys compare with OrdinalIgnoreCase, so 'imp', 'Imp' and 'IMP' all find RaceType.Imp. The
    /// indexer throws KeyNotFoundException on an unknown name, so TryGetValue is the way to test
    /// user input.
    /// </summary>
    internal static readonly Dictionary<string, RaceType> _raceTypes = new(System.StringComparer.OrdinalIgnoreCase)
    {
        { "BYRDLE", RaceType.Byrdle },
        { "CHANG", RaceType.Chang },
        { "IMP", RaceType.Imp },
        { "KUBOLD", RaceType.Kubold },
        { "POON", RaceType.Poon },
        { "HB_ALLRACES", RaceType.HB_ALLRACES }
    };

    /// <summary>
    /// Several keys may point to one value, as HURT, GASH and BLEED all give CondType.Gash, and
    /// REMOVEALL, CLEARALL and CLEAR all give RemoveAll. Because of this, turning a CondType back
    /// into a name is not one-to-one. Each key must still be unique ignoring case: the collection
    /// initializer calls Add, and a repeated key throws during type initialization, which leaves
    /// the whole class unusable. Similar keys stay distinct, such as SIT and SIT2, while SIZE is an
    /// alias of HEIGHTWIDTHDEPTH.
    /// </summary>
    internal static readonly Dictionary<string, CondType> _condTypes = new(System.StringComparer.OrdinalIgnoreCase)
    {
        { "DAMAGE", CondType.Damage },

        { "HURT", CondType.Gash },
        { "GASH", CondType.Gash },
        { "BLEED", CondType.Gash },

        { "COLD", CondType.Cold },

        { "SPICY", CondType.Spicy },
        { "BURN", CondType.Spicy },

        { "GRAVITY", CondType.Gravity },
        { "SPEED", CondType.Speed },
        { "HYPER", CondType.Speed },
        { "JUMP", CondType.Jump },
        { "SUPERJUMP", CondType.Jump },
        { "INVISIBLE", CondType.Invisible },
        { "INVIS", CondType.Invisible },
        { "HIDE", CondType.Invisible },
        { "SIT", CondType.Sit },
        { "SITDOWN", CondType.Sit },
        { "SIT2", CondType.Sit2 },

        { "DANCE", CondType.Dance },
        { "BUSTAMOVE", CondType.Dance },
        { "POINT", CondType.Point },
        { "PONDER", CondType.Ponder },
        { "THINK", CondType.Think },
        { "TAUNT", CondType.Taunt },
        { "NOD", CondType.Nod },
        { "SHRUG", CondType.Shrug },
        { "CLAP", CondType.Clap },

        { "DRUNK", CondType.Drunk },
        { "SOBER", CondType.Sober },

        { "RAINBOWHAIR", CondType.RainbowHair },
        { "RAINBOWFUR", CondType.RainbowFur },
        { "RAINBOWMISC", CondType.RainbowMisc },

        { "HAIRWASH", CondType.HairWash },

        { "CHESTBINDED", CondType.ChestBinded },

        { "BOOBSON", CondType.BoobsOn },
        { "BOOBSOFF", CondType.BoobsOff },
        { "BOOBS", CondType.Boobs },
        { "TITS", CondType.Boobs },
        { "MEGAMILK", CondType.Boobs },

        { "BUTT", CondType.Butt },
        { "ASS", CondType.Butt },
        { "CAKEDUP", CondType.Butt },

        { "BELLY", CondType.Belly },
        { "TUMMY", CondType.Belly },
        { "MUFFINTOP", CondType.Belly },

        { "HEIGHT", CondType.Height },
        { "ELONGATE", CondType.Height },
        { "WIDTH", CondType.Width },
        { "WIDELOAD", CondType.Width },
        { "HEIGHTWIDTH", CondType.HeightWidth },

        { "WIDTHDEPTH", CondType.WidthDepth },
        { "GIRTH", CondType.WidthDepth },

        { "HEIGHTDEPTH", CondType.HeightDepth },
        { "DEPTH", CondType.Depth },

        { "HEIGHTWIDTHDEPTH", CondType.HeightWidthDepth },
        { "SIZE", CondType.HeightWidthDepth },

        { "ARMS", CondType.Arms },
        { "TORSO", CondType.Torso },

        { "MUZZLE", CondType.Muzzle },
        { "VOICEPITCH", CondType.Voice },

        { "KNOCKBACK", CondType.Knockback },

        { "FALLFORWARDS", CondType.FallForwards },
        { "FALLBACKWARDS", CondType.FallBackwards },
        { "FLATTENED", CondType.Flattened },
        { "FLIP", CondType.Flip },
        { "SPIN", CondType.Spin },
        { "ROLL", CondType.Roll },

        { "EYESCENTER", CondType.EyesCenter },
        { "EYESCLOSED", CondType.EyesClosed },
        { "EYESUP", CondType.EyesUp },
        { "EYESDOWN", CondType.EyesDown },
        { "EYESLEFT", CondType.EyesLeft },
        { "EYESRIGHT", CondType.EyesRight },
        { "EYESPISSED", CondType.EyesPissed },
        { "EYESHURT", CondType.EyesHurt },

        { "MOUTHOPEN", CondType.MouthOpen },
        { "MOUTHCLOSED", CondType.MouthClosed },

        { "REMOVEALL", CondType.RemoveAll },
        { "CLEARALL", CondType.RemoveAll },
        { "CLEAR", CondType.RemoveAll },

        { "HUNGER", CondType.Hunger },
        { "HUNGRY", CondType.Hunger },

        { "POISON", CondType.Poison }
    };
}
