/*
 * Drives the running game through its own patched methods and checks what the plugin's Harmony
 * patches change: shown item names, dyes, sounds, food, saves, menus, camera and more. All tests
 * share the one game started by GameFixture and run one at a time. Each test takes the state it
 * changes and puts it back through Undo, Setting or KeepPlayer disposables, so the next test
 * starts from the same world. Engine-side work goes through Run, and GameLauncher.Frames lets
 * queued game updates and messages happen before the checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using FlipStates = Homebrewery.Code.Enums.FlipStates;
using Folder = Homebrewery.Code.Enums.Folder;
using SFXTarg = Homebrewery.Code.Enums.SFXTarg;

namespace Homebrewery.Tests;

/// <summary>The plugin's Harmony patches at work when the game calls the patched methods.</summary>
[Collection("Game")]
public sealed class PatchTests(GameFixture game)
{
    private static Player Me => Player._mainPlayer;
    private static MainConfig Cfg => MainConfig._current;

    /// <summary>
    /// Finds a pack item by the display part of its internal name; First throws when the pack did
    /// not load that item.
    /// </summary>
    private static ScriptableItem Item(string displayName)
        => GameManager._current._cachedScriptableItems.Values.First(i => i._itemName.StartsWith(displayName + "-" + TestPacks.PatchPack + "-"));

    /// <summary>
    /// A fresh stack of the item, which is what the inventory and equipment calls take.
    /// </summary>
    private static ItemData Data(ScriptableItem item, int quantity = 1) => new() { _itemName = item._itemName, _quantity = quantity };

    private static void Run(Action action) => EngineHost.Invoke(action);

    /// <summary>
    /// Counts the chat lines first, runs the action, lets three frames pass so the game posts its
    /// messages, and returns only the new lines joined by newlines; the result is "" when nothing
    /// was said.
    /// </summary>
    private static string Messages(Action action)
    {
        int count = ChatBehaviour._messageLog.Count;
        Run(action);
        GameLauncher.Frames(3);
        return string.Join("\n", ChatBehaviour._messageLog.Skip(count));
    }

    /// <summary>Sets a setting until disposed.</summary>
    private static IDisposable Setting<T>(ConfigEntry<T> entry, T value)
    {
        T old = entry.Value;
        entry.Value = value;
        return new Undo(() => entry.Value = old);
    }

    /// <summary>
    /// Disposal goes through Run, so every restore happens on the engine side, like the change it
    /// undoes.
    /// </summary>
    private sealed class Undo(Action undo) : IDisposable
    {
        public void Dispose() => Run(undo);
    }

    /// <summary>Keeps the local player's items, coin, gear, health and zone, and puts them back when disposed.</summary>
    private static IDisposable KeepPlayer()
    {
        // The held items are copied into new ItemData objects, so a test that changes or removes
        // stacks does not alter this snapshot.
        PlayerInventory inv = Me._pInventory;
        PlayerEquipment eq = Me._pEquipment;
        List<ItemData> held = inv._heldItems.Select(d => new ItemData { _itemName = d._itemName, _quantity = d._quantity, _maxQuantity = d._maxQuantity }).ToList();
        (int coin, int health, ZoneType zone) = (inv._heldCurrency, Me._statusEntity._currentHealth, Me._playerZoneType);
        var gear = (eq._helm, eq._cape, eq._chestpiece, eq._leggings, eq._ring, eq._weapon, eq._altWeapon, eq._shield);
        // On undo the combat weapon and a sheathed state are set along with the gear, the player
        // is brought back to life, and Init_SendEquipStruct sends the restored gear on.
        return new Undo(() =>
        {
            inv._heldItems.Clear();
            inv._heldItems.AddRange(held);
            inv._heldCurrency = coin;
            (eq._helm, eq._cape, eq._chestpiece, eq._leggings, eq._ring, eq._weapon, eq._altWeapon, eq._shield) = gear;
            Me._pCombat._equippedWeapon = eq._weapon;
            Me._pCombat._currentSheathCondition = WeaponSheatheCondition.Sheathed;
            Me._playerZoneType = zone;
            (Me._isDead, Me._statusEntity._currentHealth) = (false, health);
            eq.Init_SendEquipStruct();
        });
    }

    [Fact]
    public void EveryPatchClassIsAppliedAtStartWithoutFailures()
    {
        // Collects the declaring types of every prefix, postfix and transpiler that Harmony lists
        // under the owner "Homebrewery".
        var applied = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
            .SelectMany(info => info!.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers))
            .Where(p => p.owner == "Homebrewery").Select(p => p.PatchMethod.DeclaringType).ToHashSet();
        Type[] patchClasses = typeof(HB).Assembly.GetTypes().Where(t => t.IsDefined(typeof(HarmonyPatch), false)).ToArray();
        // More than 50 patch classes must be found, so an empty type scan cannot pass the check
        // below.
        Assert.True(patchClasses.Length > 50);
        Assert.All(patchClasses, t => Assert.Contains(t, applied));
        // No warning or worse line of the plugin may report a failed or missing patch or an
        // exception.
        Assert.DoesNotContain(game.Lines(LogLevel.Warning | LogLevel.Error | LogLevel.Fatal),
            l => l.Contains("[PatchFail]") || l.Contains("Didn't find") || l.Contains("Did not manage") || l.Contains("Patched") || l.Contains("Exception"));
    }

    [Fact]
    public void CustomItemsShowTheirDisplayNameWhereverTheGameReadsTheName()
    {
        using var _ = KeepPlayer();
        ScriptableItem cap = Item("Test Cap"), wrapper = Item("Test Wrapper");
        var host = new GameObject("_nameReaders");
        var quest = ScriptableObject.CreateInstance<ScriptableQuest>();
        (quest._questName, quest._questItem) = ("Caps", cap);
        var texts = new List<string>();
        string Prompt(Action a) { Run(a); return ErrorPromptTextManager.current._errorPromptText; }
        texts.Add(Messages(() => Me._pInventory.Add_Item(Data(cap), true)));
        texts.Add(Messages(() => Me._pInventory.Init_VanishMessage(Data(cap))));
        texts.Add(Messages(() => Me._pEquipment.Cmd_EquipItem(Data(cap))));
        // Equipping the cap a second time is read from the error prompt and not from the chat.
        Run(() => Me._pEquipment.Cmd_EquipItem(Data(cap)));
        GameLauncher.Frames(2);
        texts.Add(ErrorPromptTextManager.current._errorPromptText);
        texts.Add(Messages(() => Me._pEquipment.Init_UnEquipItem(Data(cap))));
        texts.Add(Messages(() => Me._pInventory.Cmd_SellItem(null, Data(cap), 1)));
        texts.Add(Messages(() => Me._pInventory.Init_PurchaseItem(Data(cap), cap, 0)));
        texts.Add(Messages(() => Me._pInventory.Cmd_DropItem(Data(cap), 1)));
        // The drop leaves an ItemObject in the world whose name tag must show the display name
        // too; it is removed right after.
        ItemObject dropped = UnityEngine.Object.FindObjectsByType<ItemObject>(FindObjectsSortMode.None).First(o => o._foundItem == cap);
        texts.Add(dropped.GetComponent<ItemObjectVisual>()._nameTagText);
        Run(() => UnityEngine.Object.Destroy(dropped.gameObject));
        texts.Add(Messages(() => Me.GetComponent<PlayerProfession>().Init_FetchProfessionResource(cap, 1)));
        PlayerQuesting questing = Me.GetComponent<PlayerQuesting>();
        texts.Add(Messages(() => questing.Accept_Quest(quest)));
        texts.Add(Messages(() => questing.Iterate_ScriptableQuests()));
        // The test quest is taken out again so later quest updates do not meet it.
        questing._questProgressData.Remove(quest);
        // No one can afford the maximum int price, so the prompt that names the item is what gets
        // read.
        texts.Add(Prompt(() => ShopkeepManager._current.Can_AffordPurchase(cap, int.MaxValue)));
        // Each tooltip and UI element is added to one scratch object, fed the cap, and its text
        // read in the same engine call.
        Run(() =>
        {
            var track = host.AddComponent<QuestTrackElement>();
            track._scriptQuest = quest;
            track.Update_QuestTrackElement();
            var slot = host.AddComponent<EquipUISlot>();
            slot._equippedItem = (ScriptableEquipment)cap;
            slot.Init_EquipSlotTooltip();
            var entry = host.AddComponent<ItemListDataEntry>();
            entry._scriptableItem = cap;
            entry.Init_VanityTooltip();
            var equipTip = host.AddComponent<EquipToolTip>();
            equipTip.Apply_EquipStats((ScriptableEquipment)cap);
            equipTip.Update();
            var itemTip = host.AddComponent<ItemToolTip>();
            itemTip.Apply_ItemStats(cap);
            var skillTip = host.AddComponent<SkillToolTip>();
            skillTip.Apply_SkillStats(ScriptableObject.CreateInstance<ScriptableSkill>(), cap);
            var enchanter = host.AddComponent<EnchanterManager>();
            enchanter._tradeItemPriceIcon = host.AddComponent<Image>();
            enchanter._enchantItem = (ScriptableEquipment)cap;
            ((ScriptableEquipment)cap)._equipEnchantCost = new ItemCost { _scriptTradeItem = (ScriptableTradeItem)wrapper, _setQuantity = 1 };
            enchanter.Handle_EnchanterBehavior();
            ((ScriptableEquipment)cap)._equipEnchantCost = null;
            texts.AddRange([track._questTrackText, slot._slotToolTip, entry._tooltipText, equipTip._toolTipName + equipTip._toolTipStats,
                itemTip._toolTipName + itemTip._toolTipSubText, skillTip._toolTipSubText, enchanter._enchantCostText]);
        });
        texts.Add(Messages(() => host.GetComponent<EnchanterManager>().Init_StoneEnchant((ScriptableEquipment)cap)));
        Run(() => UnityEngine.Object.Destroy(host));
        // 13 chat or prompt texts, 7 UI texts and the stone enchant message make 21; a reader that
        // returned nothing would change this count.
        Assert.Equal(21, texts.Count);
        Assert.All(texts, t => Assert.Matches("Test (Cap|Wrapper)", t));
        // No text may leak the "-PatchTest-" part of the internal name.
        Assert.All(texts, t => Assert.DoesNotContain("-" + TestPacks.PatchPack + "-", t));
    }

    [Fact]
    public void ItemListShowsTheCustomItemIcon()
    {
        using var _ = KeepPlayer();
        ScriptableItem gem = Item("Test Gem");
        ItemMenuCell cell = TabMenu._current._itemCell;
        Run(() => { Me._pInventory._heldItems.Add(Data(gem)); cell.Refresh_ListDataEntries(); });
        // The icon loads after start, so the test waits until its texture is the pack's 8 pixel
        // wide image before checking the list entry.
        EngineHost.RunUntil(() => gem._itemIcon.texture.width == 8, 600);
        ItemListDataEntry entry = cell._listDataEntries.OfType<ItemListDataEntry>().First(e => e._scriptableItem == gem);
        Run(entry.Handle_ItemData);
        Assert.Equal((8, 8), (entry._itemIcon.sprite.texture.width, entry._itemIcon.sprite.texture.height));
        Assert.Equal(0, entry._itemIcon.sprite.texture.GetPixel(1, 1).r);
    }

    [Fact]
    public void DyeSubmenuRecoloursOneGearSlotAndShowOffEmotes()
    {
        using var _ = KeepPlayer();
        SaveFile save = SaveFile._saveFiles[1];
        Folder[] slots = [Folder.Helm, Folder.Cape, Folder.Chestpiece, Folder.Leggings];
        // Keeps the four slot dyes of save 1 in the order of slots, so dyes[0] is the helm dye,
        // and the undo sets them back.
        ColorAdjustShader_Profile[] dyes = slots.Select(save.GetColourAdjust).ToArray();
        using var undye = new Undo(() => { for (int i = 0; i < 4; i++) CharDisplayManager._local.SetSlotDye(slots[i], dyes[i]); });
        var blue = (ScriptableArmorDye)GameManager._current._cachedScriptableItems["Blue Dye"];
        Assert.True(blue.CanUseConsumable(true));
        ItemMenuCell cell = TabMenu._current._itemCell;
        Button Button(string name) => cell._equipButton.transform.parent.Find(name).GetComponent<Button>();
        // Lists the labels of the active buttons beside the equip button, in their order in the
        // prompt window.
        string[] Shown() => cell._equipButton.transform.parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>().text).ToArray();
        Material chest = Me._pVisual._playerRaceModel._equipDisplay._armorBoobMesh.material;
        // A worn chest piece is needed so the chest mesh has a material whose hue can be read.
        Run(() => { Me._pInventory.Add_Item(new ItemData { _itemName = "Leather Top" }, false); Me._pEquipment.Cmd_EquipItem(new ItemData { _itemName = "Leather Top" }); });
        GameLauncher.Frames(3);
        // Each opening adds a fresh dye, because using or showing one may consume the dye in the
        // prompt.
        void Open() => Run(() =>
        {
            Me._pInventory.Add_Item(new ItemData { _itemName = "Blue Dye" }, false);
            cell.Refresh_ListDataEntries();
            cell.Init_ItemPromptWindow(cell._listDataEntries.OfType<ItemListDataEntry>().First(e => e._scriptableItem == blue));
        });
        Open();
        Assert.Equal(["Use", "Drop", "Un-Dye...", "Show Off", "Cancel"], Shown());
        Run(cell._useButton.Press);
        // Use opens the dye submenu instead of dyeing straight away.
        Assert.Equal(["All Gear", "Just Helm", "Just Cape", "Just Chest", "Just Legs", "Dye Eyes?", "Dye Mouth?", "Cancel"], Shown());
        Run(Button("HB_dyeChestpieceButton").Press);
        Assert.Equal(blue._dyeParams._hue, chest.GetFloat("_Hue"));
        Assert.Equal(blue._dyeParams._hue, cell._setRaceModel._equipDisplay._armorBoobMesh.material.GetFloat("_Hue")); // the inventory preview wears it too
        // Dyeing just the chest leaves the helm with its old hue.
        Assert.Equal(dyes[0]._hue, save.GetColourAdjust(Folder.Helm)._hue);
        var packet = (BF)CodeTalker.Networking.CodeTalkerNetwork.SentPackets[^1].Packet;
        // The last packet sent must carry 4 in its first value and the dye's hue in its fifth.
        Assert.Equal([4f, blue._dyeParams._hue], [packet.V[0], packet.V[4]]);
        Open();
        Run(Button("HB_undyeButton").Press);
        Run(Button("HB_undyeChestpieceButton").Press);
        // Un-dyeing the chest resets it to the game's default hue.
        Assert.Equal(CharDisplayManager._defaultColorAdjust._hue, chest.GetFloat("_Hue"));
        Open();
        Run(cell._useButton.Press);
        Run(Button("HB_dyeAllButton").Press);
        Assert.All(slots, s => Assert.Equal(blue._dyeParams._hue, save.GetColourAdjust(s)._hue));
        Open();
        // Show Off only posts a chat line naming the dye.
        Assert.Equal("[GameLogic] Player1 shows off Blue Dye!", Messages(Button("HB_showItemButton").Press));
    }

    [Fact]
    public void JiggleThresholdsBlinkFixAndExpressionRefresh()
    {
        PlayerRaceModel model = Me._pVisual._playerRaceModel;
        (float bottom, float belly) = (model._bottomWeight, model._bellyWeight);
        using var undo = new Undo(() => { (model._bottomWeight, model._bellyWeight) = (bottom, belly); model.Apply_CharacterDisplay(); model.Set_EyeCondition(EyeCondition.OPEN, 0.01f); });
        // Weights of 40 are above the default thresholds, so the butt and belly bones are switched
        // on.
        Run(() => { (model._bottomWeight, model._bellyWeight) = (40f, 40f); model.Apply_CharacterDisplay(); });
        Assert.True(model._assDynamicBones[1].enabled && model._bellyDynamicBone[0].enabled);
        // With a butt threshold of 45, the same weight of 40 now falls below it and the bone is
        // switched off.
        using (Setting(Cfg._buttJiggleThreshold, 45f))
        {
            Run(model.Apply_CharacterDisplay);
            Assert.False(model._assDynamicBones[1].enabled);
        }
        // A hurt eye condition with _restBlink false must come out with _restBlink set, which the
        // blink setting turns on.
        Run(() => { model._restBlink = false; model.Set_EyeCondition(EyeCondition.Hurt, 0.01f); model.Handle_CharacterBlinkEffect(); });
        Assert.True(model._restBlink);
        // With the blink patch off, the same steps leave _restBlink false and the eyes open.
        using (Setting(Cfg._blinkPatch, false))
        {
            Run(() => { model._restBlink = false; model.Handle_CharacterBlinkEffect(); });
            GameLauncher.Frames(2);
            Run(() => { model._blinkTimer = 0f; model.Handle_CharacterBlinkEffect(); });
            Assert.Equal((false, EyeCondition.OPEN), (model._restBlink, model._currentEyeCondition));
        }
        Run(() => { model._blinkTimer = 0f; model.Handle_CharacterBlinkEffect(); });
        // With the patch back on, a spent blink timer starts a blink.
        Assert.Equal(EyeCondition.Blink, model._currentEyeCondition);
        Run(() => model.Set_EyeCondition(EyeCondition.LeftClosed, 1f));
        // A closed left eye shows the race's right-eye texture on the face.
        Assert.Same(model._scriptablePlayerRace._eyeTextures[model._setEyeIndex]._right, model._faceMesh.materials[0].mainTexture);
    }

    [Fact]
    public void MirrorAndCreatorPreviewsJiggleByTheSettingThresholds()
    {
        VanityMirrorManager mirror = VanityMirrorManager._current;
        CharacterCreationManager creator = MainMenuManager._current._characterCreationManager;
        using var close = OpenMirror();
        using var back = new Undo(() => MainMenuManager._current.Set_MenuCondition(MainMenuCondition.Inactive));
        Run(() =>
        {
            MainMenuManager._current.Set_MenuCondition(MainMenuCondition.CharacterCreation);
            // Both sliders get 40 in one engine call, so the mirror and creator previews start
            // from the same belly weight.
            mirror._bodySlider_bellySize.value = creator._bodySlider_bellySize.value = 40f;
        });
        GameLauncher.Frames(2);
        Assert.True(mirror._setRaceModel._bellyDynamicBone[0].enabled && creator._currentRaceModel._bellyDynamicBone[0].enabled);
        // No slider is touched again; two frames must be enough for both previews to apply the new
        // threshold.
        using (Setting(Cfg._bellyJiggleThreshold, 45f))
        {
            GameLauncher.Frames(2);
            Assert.False(mirror._setRaceModel._bellyDynamicBone[0].enabled || creator._currentRaceModel._bellyDynamicBone[0].enabled);
        }
    }

    private static IDisposable OpenMirror()
    {
        // Starts the mirror NPC's dialog, which opens the vanity mirror; the returned undo ends
        // the dialog.
        DialogTrigger mirror = GameObject.Find("_npc_vanityMirror").GetComponent<NetNPC>()._dialogTrigger;
        Run(() => mirror.BeginDialog(mirror._scriptDialogData));
        GameLauncher.Frames(2);
        return new Undo(() => DialogManager._current.End_Dialog());
    }

    [Fact]
    public void MainMenuShowsTheLabelAndTheUpdateMessageOncePerUpdate()
    {
        Transform canvas = GameObject.Find("_GameUI_MainMenu/_mainMenu/Canvas_MainMenu").transform;
        Text[] Texts(string name) => canvas.Cast<Transform>().Where(t => t.name == name).Select(t => t.GetComponent<Text>()).ToArray();
        // The label may read either of two texts, so the test takes both.
        Assert.Contains(Texts("HomebreweryMainMenuLabel").Single().text, new[] { "& Homebrewery 4.7.64", "& Knuckles" });
        Assert.StartsWith("Thank you for using Homebrewery 4.7.64!", Texts("HomebreweryMainMenuMessage").Single().text);
        Assert.Equal(HB.UpdateCount, Cfg._updateMessage.Value);
        // The update count must be saved to the config file, not only held in memory.
        Assert.Contains($"UpdateMessage = {HB.UpdateCount}", System.IO.File.ReadAllText(Cfg._updateMessage.ConfigFile.ConfigFilePath));
        Assert.NotNull(HB._homebreweryGameObject.GetComponent<Shop>());
        Assert.Same(GameManager._current._cachedScriptableMapDatas["sanctum"], Phone._current.DTri._worldPortalMapData);
        string Parts(PlayerRaceModel m) => string.Join(",", new[] { m._miscDisplayContainer, m._tailDisplayContainer, m._earDisplayContainer }.SelectMany(c => c.Cast<Transform>()).Select(t => t.name));
        // The menu and inventory race models must have the same misc, tail and ear parts as their
        // race's prefab model.
        Assert.All(HB._menuRaceModels.Concat(HB._inventoryRaceModels), m => Assert.Equal(Parts(m._scriptablePlayerRace._raceModel.GetComponent<PlayerRaceModel>()), Parts(m)));
        using var clean = new Undo(() =>
        {
            // Keeps the first two Homebrewery objects of the canvas, the label and the message,
            // and removes any extra ones the reruns of Awake added.
            foreach (Transform t in canvas.Cast<Transform>().Where(t => t.name.StartsWith("Homebrewery")).Skip(2).ToArray()) UnityEngine.Object.Destroy(t.gameObject);
        });
        Run(MainMenuManager._current.Awake);
        // Running Awake again adds a second label but not a second update message for the same
        // update.
        Assert.Equal((2, 1), (Texts("HomebreweryMainMenuLabel").Length, Texts("HomebreweryMainMenuMessage").Length));
        // With the always-show setting, a rerun of Awake adds the message again.
        using (Setting(Cfg._alwaysShowUpdateMsg, true)) Run(MainMenuManager._current.Awake);
        Assert.Equal(2, Texts("HomebreweryMainMenuMessage").Length);
    }

    [Fact]
    public void ProportionsFollowTheLimitFilesWhenClampingIsOn()
    {
        PlayerVisual visual = Me._pVisual;
        PlayerAppearanceStruct looks = visual._playerAppearanceStruct, tall = looks;
        PlayerAppearance_Profile saved = ProfileDataManager._current._characterFile._appearanceProfile;
        using var undo = new Undo(() => { ProfileDataManager._current._characterFile._appearanceProfile = saved; visual.Cmd_SendNew_PlayerAppearanceStruct(looks); });
        tall._heightWeight = 9f;
        Run(() => visual.Cmd_SendNew_PlayerAppearanceStruct(tall));
        // A height of 9 with clamping off comes out as 1.1.
        Assert.Equal(1.1f, visual._playerRaceModel._heightWeight);
        using (Setting(Cfg._clampPlayerProportions, true))
        {
            Run(() => visual.Cmd_SendNew_PlayerAppearanceStruct(tall));
            // With clamping on, the same 9 comes out as 7, and the inventory preview gets the same
            // value.
            Assert.Equal(7f, visual._playerRaceModel._heightWeight);
            Run(TabMenu._current._itemCell.Apply_RaceModelDisplayParams);
            Assert.Equal(7f, TabMenu._current._itemCell._setRaceModel._heightWeight);
        }
        Run(() =>
        {
            ProfileDataManager._current._characterFile._appearanceProfile = AppearanceConvert.ToProfile(tall);
            // Loading the profile keeps 9 in the appearance struct; only the model value is
            // limited.
            Me.GetComponent<ProfileDataSender>().Assign_PlayerVisual();
        });
        Assert.Equal(9f, visual._playerAppearanceStruct._heightWeight);
        VanityMirrorManager mirror = VanityMirrorManager._current;
        // Without the override the mirror slider keeps the 0.85 to 1.1 range.
        using (OpenMirror()) Assert.Equal((0.85f, 1.1f), (mirror._bodySlider_height.minValue, mirror._bodySlider_height.maxValue));
        CharacterCreationManager creator = MainMenuManager._current._characterCreationManager;
        using var back = new Undo(() => MainMenuManager._current.Set_MenuCondition(MainMenuCondition.Inactive));
        using (Setting(Cfg._sliderRangeOverride, true))
        using (OpenMirror())
        {
            Run(() => MainMenuManager._current.Set_MenuCondition(MainMenuCondition.CharacterCreation));
            GameLauncher.Frames(2);
            // The override widens both the mirror and the creator sliders to 0.1 to 7.
            Assert.Equal((0.1f, 7f), (mirror._bodySlider_height.minValue, mirror._bodySlider_height.maxValue));
            Assert.Equal((0.1f, 7f), (creator._bodySlider_height.minValue, creator._bodySlider_height.maxValue));
        }
    }

    [Fact]
    public void NametagsShowWithinTheSetDistance()
    {
        DialogTrigger skrit = GameObject.Find("_npc_Skrit").GetComponent<NetNPC>()._dialogTrigger;
        // A remote player is needed because the check covers player name tags as well as NPC ones.
        Player other = GameHost.SpawnRemotePlayer("Nametag", "76561198000000077");
        using var leave = new Undo(() => GameHost.RemoveRemotePlayer(other));
        GameLauncher.Frames(2);
        Assert.True(skrit._nameTagRenderer.enabled && other._nameTagObject.activeSelf);
        // At a distance of 1, both the NPC tag and the remote player's tag are hidden.
        using (Setting(Cfg._nametagDistance, 1f))
        {
            GameLauncher.Frames(2);
            Assert.False(skrit._nameTagRenderer.enabled || other._nameTagObject.activeSelf);
        }
    }

    [Fact]
    public void CharacterSelectClearsLostVanityZoomsAndShowsTheSavedDyes()
    {
        MainMenuManager menu = MainMenuManager._current;
        CharacterSelectManager select = menu._characterSelectManager;
        CharacterFile file = ProfileDataManager._current._characterFile;
        SaveFile save = SaveFile._saveFiles[1];
        ColorAdjustShader_Profile dye = save.GetColourAdjust(Folder.Chestpiece);
        using var undo = new Undo(() =>
        {
            menu.Set_MenuCondition(MainMenuCondition.Inactive);
            // The lost cape tag is cleared by the game code itself, so only the chest tag needs
            // resetting here.
            file._vanityStruct._chestTag = "";
            save.SetColourAdjust(Folder.Chestpiece, dye);
        });
        save.SetColourAdjust(Folder.Chestpiece, new ColorAdjustShader_Profile { _hue = 0.3f });
        (file._vanityStruct._capeTag, file._vanityStruct._chestTag) = ("Lost Cape", "Leather Top");
        Run(() => menu.Set_MenuCondition(MainMenuCondition.CharacterSelect));
        GameLauncher.Frames(3);
        Assert.Equal("", file._vanityStruct._capeTag);
        Assert.Contains(game.Lines(), l => l.StartsWith("[InvalidVanityItem] Removed null Cape Vanity: Lost Cape"));
        // The select preview shows the chest hue 0.3 saved above.
        Assert.Equal(0.3f, select._setRaceModelED._armorBoobMesh.material.GetFloat("_Hue"));
        Assert.Equal(Vector3.one, select._baseCamTransform.localScale);
        // Scrolling zooms the preview camera, and pressing C must bring its scale back to one.
        Input.Scroll(1f);
        GameLauncher.Frames(2);
        Assert.True(select._baseCamTransform.localScale.z > 1f);
        Input.SetKey(KeyCode.C, true);
        GameLauncher.Frames(1);
        Input.SetKey(KeyCode.C, false);
        GameLauncher.Frames(2);
        Assert.Equal(Vector3.one, select._baseCamTransform.localScale);
    }

    [Fact]
    public void NpcCollidersAreSwitchedOffBySetting()
    {
        NetNPC npc = null;
        bool[] Enabled() => npc.GetComponentsInChildren<CapsuleCollider>().Select(c => c.enabled).ToArray();
        using (Setting(Cfg._disableNPCKnockback, true))
        {
            // The NPC is spawned while the setting is on, so the setting must take effect when the
            // NPC is created.
            Run(() => npc = GamePrefabs.Npc("_npc_knockback", null, new Vector3(40f, 0f, 40f)));
            GameLauncher.Frames(1);
            // With knockback off only the middle capsule is disabled; the collision setting below
            // disables exactly the other two.
            Assert.Equal([true, false, true], Enabled());
            Run(() => UnityEngine.Object.Destroy(npc.gameObject));
        }
        using (Setting(Cfg._disableNPCCollision, true))
        {
            Run(() => npc = GamePrefabs.Npc("_npc_collision", null, new Vector3(40f, 0f, 40f)));
            GameLauncher.Frames(1);
            Assert.Equal([false, true, false], Enabled());
            Run(() => UnityEngine.Object.Destroy(npc.gameObject));
        }
    }

    /// <summary>
    /// Name of the last clip played on that source of the player, or null when the source has
    /// played nothing.
    /// </summary>
    private static string LastClip(Player player, SFXTarg target) => player.GetComponent<CondEffectManager>()._audioSources[target].playedClips.LastOrDefault()?.name;

    /// <summary>Whether a source of the player plays the pack's sound within a while; a sound first plays once its file has loaded.</summary>
    private static bool Heard(Player player, SFXTarg target, string sound) => EngineHost.RunUntil(() => LastClip(player, target) == "PatchTest-SFX-" + sound, 600);

    [Fact]
    public void CustomWeaponPlaysItsSoundsAndTrailColours()
    {
        using var _ = KeepPlayer();
        var blade = (ScriptableWeapon)Item("Test Blade");
        Run(() => { Me._pInventory.Add_Item(Data(blade), false); Me._pEquipment.Cmd_EquipItem(Data(blade)); });
        GameLauncher.Frames(3);
        // Unsheathing through the networked property plays the draw sound and starts the idle
        // loop.
        Run(() => Me._pCombat.Network_currentSheathCondition = WeaponSheatheCondition.Unsheathed);
        Assert.True(Heard(Me, SFXTarg._drawSound, "draw") && Heard(Me, SFXTarg._idleSound, "idle"));
        PlayerModelAnimManager anim = Me._pVisual._raceModelAnimManager;
        Run(anim.PlayWeaponSwingSound);
        Assert.True(Heard(Me, SFXTarg._swingSound, "swing"));
        Run(() => anim.Init_ChargeEffect(true));
        Assert.True(Heard(Me, SFXTarg._chargingSound, "charging") && Heard(Me, SFXTarg._startChargeSound, "startcharge"));
        // The start-charge sound plays at the 0.5 volume set in the pack.
        Assert.Equal(0.5f, Me.GetComponent<CondEffectManager>()._audioSources[SFXTarg._startChargeSound].playedVolumeScales.Last());
        AudioSource idle = Me.GetComponent<CondEffectManager>()._audioSources[SFXTarg._idleSound];
        // Charging stops the idle loop, and releasing the charge starts it again.
        Assert.False(idle.isPlaying);
        Run(() => anim.Init_ChargeEffect(false));
        Assert.True(Heard(Me, SFXTarg._chargeAttackSound, "chargeattack"));
        Assert.True(idle.isPlaying);
        List<AudioClip> stows = Me.GetComponent<CondEffectManager>()._audioSources[SFXTarg._stowSound].playedClips;
        int count = stows.Count;
        // Quick-swapping to the same blade as the alt weapon plays the stow sound.
        Run(() => { Me._pEquipment._altWeapon = blade; Me._pCombat.UserCode_Cmd_QuickSwapWeapon(); });
        Assert.True(Heard(Me, SFXTarg._stowSound, "stow"));
        Run(() => Me._pCombat.Network_currentSheathCondition = WeaponSheatheCondition.Sheathed);
        // Swap and sheathe add one stow each, so count + 2, and the game's own sheathe clip never
        // plays.
        Assert.Equal(count + 2, stows.Count);
        Assert.DoesNotContain(Me._pSound._aSrcGeneral.playedClips, c => c == Me._pSound._sheatheWeapon);
        var target = new GameObject("_hitTarget");
        Run(() =>
        {
            // The collider is given the player and the blade, so the hit callback plays the
            // blade's hit sound.
            var collider = new GameObject("_weaponCollider").AddComponent<CombatCollider>();
            (collider._isParentPlayer, collider._scriptWeapon) = (Me._pCombat, blade);
            collider.Init_ProjectileCallback(target.transform);
            UnityEngine.Object.Destroy(collider.gameObject);
            UnityEngine.Object.Destroy(target);
        });
        Assert.True(Heard(Me, SFXTarg._hitSound, "hit"));
        // The pack's "#00FF00" and "#0000FF" read back as pure green and blue.
        Assert.Equal([Color.green, Color.blue], blade.Get_TrailColors());
    }

    [Fact]
    public void CustomFoodFillsHurtsGivesEffectsSoundsAndTurnsIntoItsWrapper()
    {
        using var _ = KeepPlayer();
        float food = HB._foodLevel;
        CondEffectManager effects = Me.GetComponent<CondEffectManager>();
        using var undo = new Undo(() => { HB._foodLevel = food; effects.RemoveEvery(); });
        ScriptableItem snack = Item("Test Snack"), wrapper = Item("Test Wrapper");
        (float speed, int health) = (Me._pMove._movSpeed, Me._statusEntity._currentHealth);
        // Three snacks at an empty stomach: the first is eaten, the second is refused, the third
        // is eaten with the bypass on.
        Run(() => { Me._pInventory.Add_Item(Data(snack, 3), false); HB._foodLevel = 0f; });
        Assert.Equal("[GameLogic] Obtained Test Wrapper (x1).", Messages(() => Me._pInventory.Cmd_UseConsumable(Data(snack))));
        // Food starts at 0 and the snack adds 2, so the level reads 2.
        Assert.Equal(2f, HB._foodLevel, 1);
        // The pack's damage of 5 comes off the health taken before eating.
        Assert.Equal(health - 5, Me._statusEntity._currentHealth);
        Assert.Equal(EyeCondition.EyesClosedHappy, Me._pVisual._playerRaceModel._currentEyeCondition);
        Assert.True(Heard(Me, SFXTarg.usesound, "eat"));
        Assert.True(Me._pMove._movSpeed > speed);
        Assert.Contains(Me._pInventory._heldItems, d => d._itemName == wrapper._itemName);
        Run(() => { HB._foodLevel = 4f; Me._pInventory.Cmd_UseConsumable(Data(snack)); });
        // At food 4 the game refuses with a prompt and the stack stays at 2.
        Assert.Equal(("Too Full to Eat", 2), (ErrorPromptTextManager.current._errorPromptText, Me._pInventory.Count_Item(snack)));
        // The bypass lets the same stack be eaten despite the full stomach, leaving 1.
        using (Setting(Cfg._bypassFoodCapacity, true)) Run(() => Me._pInventory.Cmd_UseConsumable(Data(snack)));
        Assert.Equal(1, Me._pInventory.Count_Item(snack));
        Player other = GameHost.SpawnRemotePlayer("Eater", "76561198000000078");
        using var leave = new Undo(() => GameHost.RemoveRemotePlayer(other));
        // Ten frames give the remote player time to set up before it eats.
        GameLauncher.Frames(10);
        // A consumable eaten by the remote player must play the sound on that player's own source.
        Run(() => other._pInventory.Spawn_ConsumableObject(snack._itemName, other.transform.position));
        Assert.True(Heard(other, SFXTarg.usesound, "eat"));
    }

    [Fact]
    public void HomebrewerySavesFollowTheGameProfiles()
    {
        ProfileDataManager profiles = ProfileDataManager._current;
        string folder = System.IO.Path.Combine(profiles._dataPath, "Homebrewery");
        (CharacterFile file, CharacterFile[] files) = (profiles._characterFile, profiles._characterFiles.ToArray());
        using var undo = new Undo(() => { profiles._selectedFileIndex = 0; profiles._characterFile = file; files.CopyTo(profiles._characterFiles, 0); });
        string slot1 = System.IO.Path.Combine(folder, "Slot001");
        // The slot file is deleted first, so its presence afterwards proves this save wrote it.
        System.IO.File.Delete(slot1);
        Run(profiles.Save_ProfileData);
        Assert.True(EngineHost.RunUntil(() => System.IO.File.Exists(slot1) && System.IO.File.ReadAllText(slot1).Contains("_depth"), 600));
        // Slot003 is written by hand to check that Start reads Homebrewery saves in as SaveFile 3.
        System.IO.File.WriteAllText(System.IO.Path.Combine(folder, "Slot003"), "{\"_depth\": 0.5}");
        Run(profiles.Start);
        Assert.True(EngineHost.RunUntil(() => SaveFile._saveFiles.TryGetValue(3, out SaveFile save) && save._depth == 0.5f, 600));
        // Profile index 2 belongs to Slot003, as index 0 does to Slot001, so deleting it must
        // remove both the file and SaveFile 3.
        Run(() => { profiles._selectedFileIndex = 2; profiles.Delete_ProfileData(); });
        Assert.False(System.IO.File.Exists(System.IO.Path.Combine(folder, "Slot003")) || SaveFile._saveFiles.ContainsKey(3));
    }

    [Fact]
    public void CustomGearShowsOnTheModelFollowsHideTogglesAndStowsWithItsOwnLook()
    {
        using var _ = KeepPlayer();
        ScriptableItem cap = Item("Test Cap"), blade = Item("Test Blade"), shield = Item("Test Shield");
        PlayerRaceModel model = Me._pVisual._playerRaceModel;
        CharDisplayManager display = model.GetComponent<CharDisplayManager>();
        void Toggle() { Run(() => Me._pVisual.UserCode_Cmd_ToggleArmorRender__Int32__EquipCellTab(0, EquipCellTab.Equipment)); GameLauncher.Frames(2); }
        Run(() => { Me._pInventory.Add_Item(Data(cap), false); Me._pEquipment.Cmd_EquipItem(Data(cap)); });
        GameLauncher.Frames(3);
        // The worn cap is cached on the display and hides the hair, as the pack's hide-hair flag
        // asks.
        Assert.Equal((cap, false), (display._cachedHelm, model._hairStyleMeshRenderer.enabled));
        // Each toggle of the equipment tab's first slot switches between hiding the helm and
        // showing it again.
        Toggle();
        Assert.Equal((null, true), (display._cachedHelm, model._hairStyleMeshRenderer.enabled));
        Toggle();
        Assert.Equal((cap, false), (display._cachedHelm, model._hairStyleMeshRenderer.enabled));
        Run(() =>
        {
            Me._pInventory.Add_Item(Data(blade), false);
            Me._pInventory.Add_Item(Data(shield), false);
            Me._pEquipment.Cmd_EquipItem(Data(blade));
            Me._pEquipment.Cmd_EquipItem(Data(shield));
        });
        RaceModelEquipDisplay gear = model._equipDisplay;
        // The back renderer is picked by the blade's weapon type, because each type has its own
        // back slot.
        MeshRenderer back = gear._backWeaponRenders[((ScriptableWeapon)blade).weaponType._backWeaponIndex];
        bool Stowed() => back.material.mainTexture?.name.EndsWith("weaponstowed") == true && gear._putAwayShieldRender.material.mainTexture?.name.EndsWith("shieldstowed") == true;
        // Waits until both the back weapon and the stowed shield use the pack's stowed textures.
        Assert.True(EngineHost.RunUntil(() => Stowed() || gear._displayBuffer++ < 0, 600));
        Assert.True(back.enabled && gear._putAwayShieldRender.enabled);
    }

    [Fact]
    public void MirrorApplyStoresTheNewPartsAndTheDisplayKeepsThem()
    {
        PlayerVisual visual = Me._pVisual;
        PlayerAppearanceStruct looks = visual._playerAppearanceStruct;
        PlayerAppearance_Profile profile = ProfileDataManager._current._characterFile._appearanceProfile;
        PlayerRaceModel model = visual._playerRaceModel;
        SaveFile save = SaveFile._saveFiles[1];
        string eyes = save[Folder.Eyes];
        // The last eye of the race is chosen, so the test sees a change from the saved eyes.
        int eye = model._scriptablePlayerRace._eyeTextures.Length - 1;
        using var undo = new Undo(() =>
        {
            ProfileDataManager._current._characterFile._appearanceProfile = profile;
            save[Folder.Eyes] = eyes;
            visual.Cmd_SendNew_PlayerAppearanceStruct(looks);
        });
        VanityMirrorManager mirror = VanityMirrorManager._current;
        using (OpenMirror())
        {
            // The flip toggle is found by its name, since the mirror adds it in code.
            Toggle flip = UnityEngine.Object.FindObjectsByType<Toggle>(FindObjectsSortMode.None).First(t => t.name == "HB VanityMirrorDX Flip Eyes Toggle");
            using var unflip = new Undo(() => { flip.isOn = false; save.FlipStateSet(FlipStates.Eyes, false); });
            Run(() => { mirror._setRaceModel.SetEyeIndex = eye; flip.isOn = true; });
            GameLauncher.Frames(2);
            Run(mirror._applyAppearanceButton.Press);
            GameLauncher.Frames(1);
            // A flipped eye texture shows up as a scale of -1 on the face material.
            Assert.Equal(-1f, model._faceMesh.materials[0].mainTextureScale.x);
        }
        Assert.Equal(eye, model._setEyeIndex);
        // Applying in the mirror also writes new eyes into save 1.
        Assert.NotEqual(eyes, save[Folder.Eyes]);
        // Redrawing with the old eye index from the appearance struct must still show the stored
        // eye.
        Run(() => { model._setEyeIndex = looks._setEye; model.Apply_CharacterDisplay(); });
        Assert.Equal(eye, model._setEyeIndex);
    }

    [Fact]
    public void SanctuaryCanKillAndZoneChangesHeal()
    {
        using var _ = KeepPlayer();
        StatusEntity status = Me._statusEntity;
        // Health is set to 10 before each zone change, so a 100 afterwards shows that the change
        // healed.
        void Enter(ZoneType zone) => Run(() => { status._currentHealth = 10; Me.Network_playerZoneType = zone; });
        Assert.Equal(ZoneType.Safe, Me._playerZoneType);
        Enter(ZoneType.Field);
        Assert.Equal(100, status._currentHealth);
        Enter(ZoneType.Safe);
        Assert.Equal(100, status._currentHealth);
        // By default a player can die in the sanctuary and the game posts the fall message.
        Assert.Contains("[GameLogic] Player1 has fallen.", Messages(() => status.Subtract_Health(500)));
        Assert.True(Me._isDead);
        Run(() => Me._isDead = false);
        using (Setting(Cfg._canDieInSanctuary, false))
        {
            Enter(ZoneType.Field);
            Enter(ZoneType.Safe);
            // With the setting off, going back into the sanctuary leaves health at 10.
            Assert.Equal(10, status._currentHealth);
            Assert.Equal("", Messages(() => status.Subtract_Health(500)));
            // A 500 hit in the sanctuary then stops at 1 health with no message and no death.
            Assert.Equal((false, 1), (Me._isDead, status._currentHealth));
        }
    }

    [Fact]
    public void SkritOpensTheHomebreweryShop()
    {
        DialogTrigger skrit = GameObject.Find("_npc_Skrit").GetComponent<NetNPC>()._dialogTrigger;
        DialogManager dialog = DialogManager._current;
        ShopkeepManager shop = ShopkeepManager._current;
        using var end = new Undo(dialog.End_Dialog);
        string[] Buttons() => dialog._selectionButtons.Where(b => b.gameObject.activeSelf).Select(b => b.GetComponentInChildren<Text>().text).ToArray();
        Run(() => skrit.BeginDialog(skrit._scriptDialogData));
        // The shop option may show under either of two names.
        Assert.Contains(Buttons()[2], new[] { "Homebrewery?", "Hgamblingery?" });
        Run(dialog._selectionButtons[2].Press);
        GameLauncher.Frames(5);
        // The first five buttons of the shop dialog, in order, are closing and page and source
        // paging.
        Assert.Equal(["Thanks!", "Next Page ->", "<- Previous Page", "Next Source ->", "<- Previous Source"], Buttons()[..5]);
        Assert.StartsWith("<size=18>Previous: ", dialog._dialogTextField.text);
        Assert.All(shop._tabButtons, t => Assert.True(t.activeSelf));
        Assert.Contains(shop._listDataEntries, e => e._scriptableItem == Item("Test Cap"));
        // Prices are hidden: no list entry shows its price icon.
        Assert.All(shop._listDataEntries, e => Assert.False(e._priceIcon.transform.parent.gameObject.activeSelf));
        Shop homebrewery = Shop._current;
        List<string> thrown = [];
        void Thrown(string text, string _, LogType type) { if (type == LogType.Exception) thrown.Add(text); }
        Application.logMessageReceived += Thrown;
        using (new Undo(() => { Shop._current = homebrewery; Application.logMessageReceived -= Thrown; }))
        {
            // The Homebrewery shop is unset for two frames, and the game must not throw meanwhile.
            Shop._current = null;
            GameLauncher.Frames(2);
            Shop._current = homebrewery;
            // The money tab has no listing to restock, and that must not throw either.
            Run(() => shop.Apply_Tab(ShopTab.Money)); // no listing to restock
            GameLauncher.Frames(3);
        }
        Assert.Empty(thrown);
        Run(() => shop.Apply_Tab(ShopTab.Consumables));
        GameLauncher.Frames(3);
        // Switching to the consumables tab lists the pack's snack.
        Assert.Contains(shop._listDataEntries, e => e._scriptableItem == Item("Test Snack"));
        Run(dialog._selectionButtons[0].Press);
        Assert.False(dialog._isDialogEnabled);
    }

    [Fact]
    public void KillMessagesOnlyInPvpAndTextureFilteringFollowsTheGameSetting()
    {
        Player other = GameHost.SpawnRemotePlayer("Rival", "76561198000000079");
        using var leave = new Undo(() =>
        {
            GameHost.RemoveRemotePlayer(other);
            Me._pPvp._currentVersusFlag = VersusFlag.Out;
        });
        GameLauncher.Frames(2);
        // Outside versus the frag message is silent; once both players are In, it is posted.
        Assert.Equal("", Messages(() => Me._statusEntity.Init_PvpFragMessage(other)));
        Run(() => Me._pPvp._currentVersusFlag = other._pPvp._currentVersusFlag = VersusFlag.In);
        Assert.Contains("[GameLogic] Rival defeated Player1!", Messages(() => Me._statusEntity.Init_PvpFragMessage(other)));
        FilterMode mode = SettingsManager._current._settingsProfile._textureFilterMode;
        using var filter = new Undo(() => VisualManager._current.Apply_FilteringMode(mode));
        Texture2D icon = Item("Test Gem")._itemIcon.texture;
        foreach (FilterMode set in new[] { FilterMode.Point, FilterMode.Bilinear })
        {
            Run(() => VisualManager._current.Apply_FilteringMode(set));
            // Each filter mode is stored in the config as its int and put onto the pack icons.
            Assert.Equal(((int)set, set), (Cfg._filterMode.Value, icon.filterMode));
        }
    }

    [Fact]
    public void DroppedItemsLastUnstuckJumpsAndNoFog()
    {
        using var _ = KeepPlayer();
        ScriptableItem blade = Item("Test Blade");
        // The pack item has a negative instance ID.
        Assert.True(blade.GetInstanceID() < 0);
        Run(() => { Me._pInventory.Add_Item(Data(blade), false); Me._pInventory.Cmd_DropItem(Data(blade), 1); });
        ItemObject dropped = UnityEngine.Object.FindObjectsByType<ItemObject>(FindObjectsSortMode.None).First(o => o._foundItem == blade);
        // The dropped blade keeps the pack's drop time of 5.
        Assert.Equal(5f, dropped._currentDestroyObjectTimer, 1);
        Run(() => UnityEngine.Object.Destroy(dropped.gameObject));
        Vector3 at = Me.transform.position;
        using var back = new Undo(() => { Me._pMove._velocity = Vector3.zero; Me.transform.position = at; });
        // Three jumps in one engine call trigger the unstuck nudge, which lifts the player by
        // exactly 1 and shows a prompt.
        Run(() => { Me._pMove.JumpPress(); Me._pMove.JumpPress(); Me._pMove.JumpPress(); });
        Assert.Equal(at.y + 1f, Me.transform.position.y, 3);
        Assert.Equal("HB - Nudging you out of terrain.", ErrorPromptTextManager.current._errorPromptText);
        GameLauncher.Frames(1);
        // Fog is on by default and the no-fog setting turns it off within a frame.
        Assert.True(RenderSettings.fog);
        using (Setting(Cfg._noFog, true))
        {
            GameLauncher.Frames(1);
            Assert.False(RenderSettings.fog);
        }
        GameLauncher.Frames(1);
    }

    [Fact]
    public void DrunkPlayersMissAndTheCameraSways()
    {
        CondEffectManager effects = Me.GetComponent<CondEffectManager>();
        Camera camera = CameraFunction._current._mainCamera;
        var target = new GameObject("_drunkTarget").AddComponent<StatusEntity>();
        var collider = target.gameObject.AddComponent<CombatCollider>();
        collider._isParentPlayer = Me._pCombat;
        using var sober = new Undo(() => { effects._drunkness = 0f; UnityEngine.Object.Destroy(target.gameObject); });
        // Sober, a hit of 10 takes the target from 100 to 90 and the camera keeps the set field of
        // view.
        Run(() => collider.Server_ApplyColliderValue(target, 10));
        GameLauncher.Frames(2);
        Assert.Equal((90, SettingsManager._current._cameraFieldOfViewSlider.value), (target._currentHealth, camera.fieldOfView));
        effects._drunkness = 10f;
        // With a drunkness of 10 the same hit misses and health stays 90.
        Run(() => collider.Server_ApplyColliderValue(target, 10));
        GameLauncher.Frames(30);
        Assert.Equal(90, target._currentHealth);
        Assert.NotEqual(SettingsManager._current._cameraFieldOfViewSlider.value, camera.fieldOfView);
        // After thirty frames the camera has swayed away from the set field of view but stays
        // between 25 and 160.
        Assert.InRange(camera.fieldOfView, 25f, 160f);
    }

    [Fact]
    public void MirrorStoneSparkleHurtEyesMalePresetDeathCleanupAndCameraPatches()
    {
        // The player holds no stone, yet the mirror counts 1.
        Assert.Equal((0, 1), (Me._pInventory.Count_Item(GameManager._current._cachedScriptableItems["Illusion Stone"]), VanityMirrorManager._current.Retrieve_IllusionStoneCount()));
        PlayerVisual visual = Me._pVisual;
        Run(() => visual._lastSparkleTime = -1f);
        // With sparkle off, the effect call leaves the last sparkle time at -1.
        using (Setting(Cfg._disableVanitySparkle, true)) Run(visual.UserCode_Rpc_VanitySparkleEffect);
        Assert.Equal(-1f, visual._lastSparkleTime);
        Run(visual.UserCode_Rpc_VanitySparkleEffect);
        Assert.NotEqual(-1f, visual._lastSparkleTime);
        PlayerRaceModel model = visual._playerRaceModel;
        using var eyes = new Undo(() => model.Set_EyeCondition(EyeCondition.OPEN, 0.01f));
        using (Setting(Cfg._lowHealthConstantHurtEyes, true)) Run(visual.Flash_PlayerLowHealth);
        // Low health with constant hurt eyes holds the hurt eyes for 2.6.
        Assert.Equal((EyeCondition.Hurt, 2.6f), (model._currentEyeCondition, model._eyeConditionTimer));
        MainMenuManager menu = MainMenuManager._current;
        CharacterCreationManager creator = menu._characterCreationManager;
        using (new Undo(() => menu.Set_MenuCondition(MainMenuCondition.Inactive)))
        {
            Run(() => { menu.Set_MenuCondition(MainMenuCondition.CharacterCreation); creator.SelectBodyPreset_Male(); });
            // The male preset puts the height slider at the top of the race's height range.
            Assert.Equal(creator._currentRaceModel._scriptablePlayerRace._raceDisplayParams._heightRange.y, creator._bodySlider_height.value);
        }
        float speed = Me._pMove._movSpeed;
        Run(() => Me.GetComponent<CondEffectManager>().CreateEffect(Homebrewery.Code.Enums.CondType.Speed, 30f));
        GameLauncher.Frames(2);
        Assert.NotEqual(speed, Me._pMove._movSpeed);
        // Death clears the speed effect, so the movement speed returns to its value before the
        // effect.
        using (new Undo(() => Me._isDead = false)) Run(Me.Player_OnDeath);
        Assert.Equal(speed, Me._pMove._movSpeed);
        CameraCollision collision = CameraCollision._current;
        using (Setting(Cfg._cameraDX, true))
        using (new Undo(() => CameraDX._current.enabled = false))
        {
            // With CameraDX on, the collision update leaves the set distance of 3 unchanged.
            Run(() => { CameraDX._current.enabled = true; collision._distance = 3f; collision.Update(); });
            Assert.Equal(3f, collision._distance);
        }
        // The camera sliders take their limits from the plugin's config.
        Assert.Equal((Cfg._camera_VerticalMin.Value, Cfg._camera_HorrizontalRight.Value),
            (SettingsManager._current._cameraVertPosSlider.minValue, SettingsManager._current._cameraHorizPosSlider.maxValue));
    }
}
