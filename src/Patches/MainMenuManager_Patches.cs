using System.Linq;
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;
using Marioalexsan.AtlyssGLTF;
using Homebrewery.Code;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Objects.Holders;
using Homebrewery.Code.Component;

namespace Homebrewery.Patches
{
    // This patch is responsible for displaying our main menu message
    [HarmonyPatch(typeof(MainMenuManager))]
    internal static class MainMenuManager_Patches
    {
        // For some reason sometimes mods can instantiate or something multiple times.
        // This is more of a guard against that.
        private static bool _didItAlready;

        /// <summary>
        /// The postfix runs on every main menu Awake. The label, portal data and part insertion
        /// repeat each time; only the block after _didItAlready runs once.
        /// </summary>
        [HarmonyPatch(nameof(MainMenuManager.Awake))]
        [HarmonyPostfix, HarmonyWrapSafe]
        private static void AwakePatch()
        {
            MainMenuLabel();


            // Each link is checked because Phone or its DTri may not exist yet. The portal is set
            // only when the "sanctum" map is cached.
            if (Phone._current && Phone._current.DTri && GameManager._current._cachedScriptableMapDatas.TryGetValue("sanctum", out ScriptableMapData sanctum))
                Phone._current.DTri._worldPortalMapData = sanctum;



            // The models are copied with ToArray so the stored set does not track later changes to
            // the manager's list.
            HB._menuRaceModels = MainMenuManager._current._characterCreationManager._raceDisplayModels.ToArray();

            foreach (var raceModel in HB._menuRaceModels)
            {
                MiscPartFolder.InsertAllPartsAgain(raceModel);
                TailPartFolder.InsertAllPartsAgain(raceModel);
                EarsPartFolder.InsertAllPartsAgain(raceModel);
            }


            // Inactive objects are included because the inventory cell may be hidden while at the
            // menu.
            if (UnityEngineObjectExtensions.TryFindAnyObjectByType<ItemMenuCell>(FindObjectsInactive.Include, out var itemMenuCell))
            {
                HB._inventoryRaceModels = itemMenuCell._playerRaceModelDisplays.ToArray();

                foreach (var raceModel in HB._inventoryRaceModels)
                {
                    MiscPartFolder.InsertAllPartsAgain(raceModel);
                    TailPartFolder.InsertAllPartsAgain(raceModel);
                    EarsPartFolder.InsertAllPartsAgain(raceModel);
                }
            }



            // Apply HB stuff that should only happen once (and after AtlyssGLTF).
            // Really, I can move this wherever, I just need something that will almost surely happen after A-GLTF but before you actually spawn into the game (where I don't want all of it).
            // Sadly, there's no TrueLoadDetecter in a game that often doesn't even have a LoadingScreenManager.

            // Note: We *could* move this to our bone updater thing since A-GLTF does the edit there and we want to undo that,
            // but this can also be made to work for mods without a bone updater thing like ours... Meaning, atleast at the menus and such when investigating.
            // But, no clue just how much that'd be needed or if it's even worth the extra work if I went that route.


            if (_didItAlready)
                return;
            // The flag is set before any of the one-time work, so an exception below still stops
            // it from running again.
            _didItAlready = true;


            if (ContentLoader._current)
                ContentLoader._current.SetupItemLists();

            if (!MainConfig._current._noShop.Value)
            {
                Shop._current = HB._homebreweryGameObject.AddComponent<Shop>();
            }
            else
            {
                HB.Log("NoShop config setting is set to true, so the mod item shop will not be accessible!", 3);
            }

            if (TexReplacer._texturesReplaced && !SettingsManager._current._settingsProfile._clearUnderClothes)
                HB.Log("Textures were replaced but the Disable Undergarments option isn't on! You'll see underwear on the characters until you toggle that option!", 4);

            // Elapsed time is formatted as minutes:seconds.milliseconds, for example 1:05.250.
            HB.Log($"Took {HB.StopTheClock():m\\:ss\\.fff} from HB's Instantiation to this Log (MainMenuManager.Awake).\n" +
                       $"(That includes time spent waiting for the game to load or other mods to do things!)", 0);
        }

        /// <summary>
        /// The label is cloned from the game's version text, so its font, anchoring and Shadow come
        /// from that object. If the path is not found, nothing is added.
        /// </summary>
        private static void MainMenuLabel()
        {
            // Main menu label code
            GameObject mainMenuVersionText = GameObject.Find("_GameUI_MainMenu/_mainMenu/Canvas_MainMenu/_text_versionDisplay");
            if (mainMenuVersionText != null)
            {
                // worldPositionStays true keeps the clone's world placement; localPosition is then
                // set again relative to the source.
                GameObject hbText = GameObject.Instantiate(mainMenuVersionText, mainMenuVersionText.transform.parent, true);
                hbText.name = "HomebreweryMainMenuLabel";
                hbText.transform.localPosition = mainMenuVersionText.transform.localPosition + new Vector3(0f, -23f, 0f);

                Text hbTextComp = hbText.GetComponent<Text>();
                hbTextComp.fontSize = 16;
                hbTextComp.text = HB.EasterEggChance(1) ? "& Knuckles" : "& Homebrewery 4.7.64";

                // Once the message has been shown, only the label appears, unless the always-show
                // setting is on.
                if (!MainConfig._current._alwaysShowUpdateMsg.Value && HB._shownUpdateMessage)
                    return;

                GameObject hbUpdateMessageText = GameObject.Instantiate(mainMenuVersionText, mainMenuVersionText.transform.parent, true);
                hbUpdateMessageText.name = "HomebreweryMainMenuMessage";
                // The offset is taken from hbText, so the message sits 81 units below the version
                // text (23 + 58).
                hbUpdateMessageText.transform.localPosition = hbText.transform.localPosition + new Vector3(0, -58f, 0);

                Text hbUpdateText = hbUpdateMessageText.GetComponent<Text>();
                hbUpdateText.fontSize = 12;
                hbUpdateText.fontStyle = FontStyle.Normal;
                hbUpdateText.alignment = TextAnchor.UpperRight;
                hbUpdateText.horizontalOverflow = HorizontalWrapMode.Wrap;
                hbUpdateText.text =
                       "Thank you for using Homebrewery 4.7.64!" +
                "\r\n\r\nI finally got around to reimplementing this once per update message." +
                "\r\n\r\nNow I can bother you with some random note about whatever this update even added... which is a lot more than I can really put here without it being a bit silly looking, so maybe not." +
                "\r\n\r\nUse Ctrl+P in-game to open HB Phone!\r\n(Has shortcuts to storage, portal and Vanity Mirror UIs)" +
                "\r\n\r\nFind Skrit behind Sally's shop for custom items!\r\n(Option won't show the first time you speak to him)" +
                "\r\n\r\nCustom parts are added to character customisation!\r\n(You can edit your character with the Vanity Mirror UI)" +
                "\r\n\r\nUse \"/hb wiki cmd\" to open the chat commands info page!\r\n(Opens the Github wiki in your web browser)" +
                "\r\n\r\nCaution: Place custom items into storage at your own risk!"
                ;

                // GetComponent is not null-checked here; the clone is expected to carry a Shadow
                // like its source.
                Shadow hbUpdateTextShadow = hbUpdateMessageText.GetComponent<Shadow>();
                hbUpdateTextShadow.effectColor = Color.black;

                // Set this message to be shown again when update is detected.
                MainConfig._current._updateMessage.Value = HB.UpdateCount;
                // Stores the current update count so the message is not shown again until the
                // count changes.
                HB._shownUpdateMessage = true;
            }
        }
    }
}
