// Stand-in for HarmonyX's [HarmonyWrapSafe] marker (plain Lib.Harmony has no such attribute).
using System;

namespace HarmonyLib
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class HarmonyWrapSafeAttribute : Attribute { }
}
