// Stand-in for the parts of HarmonyX (BepInEx's Harmony) that plain Lib.Harmony lacks: the
// [HarmonyWrapSafe] marker and CodeMatcher's MatchForward/MatchBack, handed on to Lib.Harmony's
// MatchStart*/MatchEnd* forms.
using System;

namespace HarmonyLib
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class HarmonyWrapSafeAttribute : Attribute { }

    public static class CodeMatcherHarmonyXExtensions
    {
        /// <summary>Finds the sequence from the current position on, leaving the position at its first (or, with useEnd, last) instruction.</summary>
        public static CodeMatcher MatchForward(this CodeMatcher matcher, bool useEnd, params CodeMatch[] matches)
            => useEnd ? matcher.MatchEndForward(matches) : matcher.MatchStartForward(matches);

        /// <summary>Finds the sequence from the current position backwards, leaving the position at its first (or, with useEnd, last) instruction.</summary>
        public static CodeMatcher MatchBack(this CodeMatcher matcher, bool useEnd, params CodeMatch[] matches)
            => useEnd ? matcher.MatchEndBackwards(matches) : matcher.MatchStartBackwards(matches);
    }
}
