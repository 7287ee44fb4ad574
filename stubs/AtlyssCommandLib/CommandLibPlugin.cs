// Stand-in for the chat command library's plugin, which hooks the game's chat input for '/' lines.
using AtlyssCommandLib.API;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;

namespace AtlyssCommandLib
{
    [BepInPlugin("Soggy_Pancake.CommandLib", "CommandLib", "1.0.0")]
    public class CommandLibPlugin : BaseUnityPlugin
    {
        internal static ManualLogSource Log = null!;

        public void Awake()
        {
            Log = Logger;
            new Harmony("Soggy_Pancake.CommandLib").CreateClassProcessor(typeof(ChatInput)).Patch();
        }
    }

    [HarmonyPatch(typeof(ChatBehaviour), nameof(ChatBehaviour.Send_ChatMessage))]
    internal static class ChatInput
    {
        // A line a provider takes is not sent as chat.
        private static bool Prefix(string __0) => !Utils.TryRun(__0);
    }
}
