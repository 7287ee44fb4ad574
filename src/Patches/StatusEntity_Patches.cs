/*
 * Prefix that lets the PvP frag message run only when this entity is a player and both it and
 * _playerEntity are flagged In versus; returning false skips the game's message.
 */
using HarmonyLib;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Homebrewery.Patches
{
    [HarmonyPatch(typeof(StatusEntity))]
    internal static class StatusEntity_Patches
    {
#pragma warning disable IDE0060
#pragma warning disable IDE0051
        #region Methods

        [HarmonyPatch("Init_PvpFragMessage")]
        [HarmonyPrefix]
        [HarmonyWrapSafe]
        private static bool Init_PvpFragMessagePrefix(StatusEntity __instance, Player _playerEntity)
        {
            return __instance._isPlayer &&
                __instance._isPlayer._pPvp._currentVersusFlag == VersusFlag.In &&
                _playerEntity._pPvp._currentVersusFlag == VersusFlag.In;
        }

        #endregion Methods
    }
}
