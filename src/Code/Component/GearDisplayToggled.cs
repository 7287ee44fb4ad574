/*
 * Runs after the armor-render toggle command and refreshes the matching slot on the model's
 * CharDisplayManager.
 */
using HarmonyLib;
using Homebrewery.Code.Component;

namespace Homebrewery.Code.Component {

    /// <summary> This patch refreshes the specific component's style [when hideRender gear is toggled] </summary>
    [HarmonyPatch(typeof(PlayerVisual), nameof(PlayerVisual.UserCode_Cmd_ToggleArmorRender__Int32__EquipCellTab))]
    public static class GearDisplayToggled {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void ToggleArmorRenderPatch(PlayerVisual __instance, int _value) {
            if (!__instance._playerRaceModel.TryGetComponent<CharDisplayManager>(out var manager)) { return; }
            // The integer is cast to HideRenderType; any value other than Helm, Cape, Chestpiece
            // or Leggings is ignored.
            switch ((PlayerVisual.HideRenderType)_value) {
                case PlayerVisual.HideRenderType.Helm:
                    // Each refresh passes null and true.
                    manager.RefreshHelm(null, true);
                    break;
                case PlayerVisual.HideRenderType.Cape:
                    manager.RefreshCape(null, true);
                    break;
                case PlayerVisual.HideRenderType.Chestpiece:
                    manager.RefreshChest(null, true);
                    break;
                case PlayerVisual.HideRenderType.Leggings:
                    manager.RefreshLegs(null, true);
                    break;
            }
        }
    }
}
