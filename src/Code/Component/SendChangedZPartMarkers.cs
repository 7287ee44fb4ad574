using CodeTalker.Networking;
using HarmonyLib;
using Homebrewery.Code.Component;
using Mirror;

namespace Homebrewery.Code.Component {

    /// <summary> This patch sends the data back as a packet to the server to be relayed to others </summary>
    [HarmonyPatch(typeof(VanityMirrorManager), nameof(VanityMirrorManager.Send_NewCharacterAppearance))]
    public static class SendChangedZPartMarkers {
        [HarmonyPostfix]
        [HarmonyWrapSafe]
        private static void Send_NewCharacterAppearancePatch() {
            //  stores current values in the instance, Store so we can restore them temporarily
            CharDisplayManager._local.StoreVanityMirrorFlipToggles();
            // The markers are stored before the forced display apply, so that render and the
            // outgoing packet both use the current creator values.
            CharDisplayManager._local.StorePartMarkers();
            //  force visual re-render so noses work in char creation because otherwise it WILL load a stale model
            CharDisplayManager._local._playerRaceModel.Apply_CharacterDisplay();
            //  send to server to relay to other clients NOTE: this will also eventually call UncacheAll via Packet Reading
            if (!AtlyssNetworkManager._current._soloMode) {
                HB.Log("Sending ZPartMarkerPacket because CharacterDisplay changed");
                CT.ZPartMarkersOut();
            }
        }
    }
}
