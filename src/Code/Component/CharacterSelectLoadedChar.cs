/*
 * Runs after the character select screen sets up its displayed character. It clears the model's
 * cached parts, then starts an asynchronous local load of that character's data.
 */
using System;
using System.Reflection;
using HarmonyLib;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Component {

    /// <summary> This patch sets up the room [when the character select menu is entered] </summary>
    [HarmonyPatch]
    public static class CharacterSelectLoadedChar {
        /// <summary>
        /// Targets the first CharacterSelectManager method whose name contains "Init_Display",
        /// ignoring case.
        /// </summary>
        [HarmonyTargetMethod]
        private static MethodInfo TargetMethod() {
            return AccessTools.FirstMethod(typeof(CharacterSelectManager), method => method.Name.Contains("Init_Display", StringComparison.OrdinalIgnoreCase));
        }
        [HarmonyWrapSafe]
        private static void Postfix(PlayerRaceModel _setRaceModel) {
            if (!_setRaceModel.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            manager.UncacheAll();
            // The task is not awaited; faults go to ContentLoader.TaskExceptionHandler through the
            // continuation.
            manager.LocalCharacterLoad().ContinueWith(ContentLoader.TaskExceptionHandler);
        }
    }
}
