using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Folder = Homebrewery.Code.Enums.Folder;
using Homebrewery.Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Homebrewery.Tests;

/// <summary>The plugin's Harmony patches at work when the game calls the patched methods.</summary>
[Collection("Game")]
public sealed class PatchTests(GameFixture game)
{
    private static Player Me => Player._mainPlayer;
    private static MainConfig Cfg => MainConfig._current;

    private static ScriptableItem Item(string displayName)
        => GameManager._current._cachedScriptableItems.Values.First(i => i._itemName.StartsWith(displayName + "-" + TestPacks.PatchPack + "-"));

    private static ItemData Data(ScriptableItem item, int quantity = 1) => new() { _itemName = item._itemName, _quantity = quantity };

    private static void Run(Action action) => EngineHost.Invoke(action);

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

    private sealed class Undo(Action undo) : IDisposable
    {
        public void Dispose() => Run(undo);
    }

    /// <summary>Keeps the local player's items, coin, gear, health and zone, and puts them back when disposed.</summary>
    private static IDisposable KeepPlayer()
    {
        PlayerInventory inv = Me._pInventory;
        PlayerEquipment eq = Me._pEquipment;
        List<ItemData> held = inv._heldItems.Select(d => new ItemData { _itemName = d._itemName, _quantity = d._quantity, _maxQuantity = d._maxQuantity }).ToList();
        (int coin, int health, ZoneType zone) = (inv._heldCurrency, Me._statusEntity._currentHealth, Me._playerZoneType);
        var gear = (eq._helm, eq._cape, eq._chestpiece, eq._leggings, eq._ring, eq._weapon, eq._altWeapon, eq._shield);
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
        var applied = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
            .SelectMany(info => info!.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers))
            .Where(p => p.owner == "Homebrewery").Select(p => p.PatchMethod.DeclaringType).ToHashSet();
        Type[] patchClasses = typeof(HB).Assembly.GetTypes().Where(t => t.IsDefined(typeof(HarmonyPatch), false)).ToArray();
        Assert.True(patchClasses.Length > 50);
        Assert.All(patchClasses, t => Assert.Contains(t, applied));
        Assert.DoesNotContain(game.Lines(LogLevel.Warning | LogLevel.Error | LogLevel.Fatal),
            l => l.Contains("[PatchFail]") || l.Contains("Didn't find") || l.Contains("Patched") || l.Contains("Exception"));
    }

    [Fact]
    public void CustomItemsShowTheirDisplayNameInGameMessages()
    {
        using var _ = KeepPlayer();
        ScriptableItem cap = Item("Test Cap");
        string shown = Messages(() => Me._pInventory.Add_Item(Data(cap), true))
            + Messages(() => Me._pEquipment.Cmd_EquipItem(Data(cap)))
            + Messages(() => Me._pEquipment.Init_UnEquipItem(Data(cap)))
            + Messages(() => Me._pInventory.Cmd_DropItem(Data(cap), 1));
        Assert.Equal("[GameLogic] Obtained Test Cap (x1).[GameLogic] Equipped Test Cap.[GameLogic] Unequipped Test Cap.[GameLogic] Dropped Test Cap (x1).", shown);
        Run(() => UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectsByType<ItemObject>(FindObjectsSortMode.None).First(o => o._foundItem == cap).gameObject));
    }

    [Fact]
    public void EveryTranspiledNameReadGivesTheDisplayName()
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
        Run(() => Me._pEquipment.Cmd_EquipItem(Data(cap)));
        GameLauncher.Frames(2);
        texts.Add(ErrorPromptTextManager.current._errorPromptText);
        texts.Add(Messages(() => Me._pEquipment.Init_UnEquipItem(Data(cap))));
        texts.Add(Messages(() => Me._pInventory.Cmd_SellItem(null, Data(cap), 1)));
        texts.Add(Messages(() => Me._pInventory.Init_PurchaseItem(Data(cap), cap, 0)));
        texts.Add(Messages(() => Me._pInventory.Cmd_DropItem(Data(cap), 1)));
        ItemObject dropped = UnityEngine.Object.FindObjectsByType<ItemObject>(FindObjectsSortMode.None).First(o => o._foundItem == cap);
        texts.Add(dropped.GetComponent<ItemObjectVisual>()._nameTagText);
        Run(() => UnityEngine.Object.Destroy(dropped.gameObject));
        texts.Add(Messages(() => Me.GetComponent<PlayerProfession>().Init_FetchProfessionResource(cap, 1)));
        PlayerQuesting questing = Me.GetComponent<PlayerQuesting>();
        texts.Add(Messages(() => questing.Accept_Quest(quest)));
        texts.Add(Messages(() => questing.Iterate_ScriptableQuests()));
        questing._questProgressData.Remove(quest);
        texts.Add(Prompt(() => ShopkeepManager._current.Can_AffordPurchase(cap, int.MaxValue)));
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
        Assert.Equal(21, texts.Count);
        Assert.All(texts, t => Assert.Matches("Test (Cap|Wrapper)", t));
        Assert.All(texts, t => Assert.DoesNotContain("-" + TestPacks.PatchPack + "-", t));
    }

    [Fact]
    public void ItemListShowsTheCustomItemIcon()
    {
        using var _ = KeepPlayer();
        ScriptableItem gem = Item("Test Gem");
        ItemMenuCell cell = TabMenu._current._itemCell;
        Run(() => { Me._pInventory._heldItems.Add(Data(gem)); cell.Refresh_ListDataEntries(); });
        GameLauncher.Frames(30);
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
        ColorAdjustShader_Profile[] dyes = slots.Select(save.GetColourAdjust).ToArray();
        using var undye = new Undo(() => { for (int i = 0; i < 4; i++) CharDisplayManager._local.SetSlotDye(slots[i], dyes[i]); });
        var blue = (ScriptableArmorDye)GameManager._current._cachedScriptableItems["Blue Dye"];
        Assert.True(blue.CanUseConsumable(true));
        ItemMenuCell cell = TabMenu._current._itemCell;
        Button Button(string name) => cell._equipButton.transform.parent.Find(name).GetComponent<Button>();
        string[] Shown() => cell._equipButton.transform.parent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponentInChildren<Text>().text).ToArray();
        Material chest = Me._pVisual._playerRaceModel._equipDisplay._armorBoobMesh.material;
        Run(() => { Me._pInventory.Add_Item(new ItemData { _itemName = "Leather Top" }, false); Me._pEquipment.Cmd_EquipItem(new ItemData { _itemName = "Leather Top" }); });
        GameLauncher.Frames(3);
        void Open() => Run(() =>
        {
            Me._pInventory.Add_Item(new ItemData { _itemName = "Blue Dye" }, false);
            cell.Refresh_ListDataEntries();
            cell.Init_ItemPromptWindow(cell._listDataEntries.OfType<ItemListDataEntry>().First(e => e._scriptableItem == blue));
        });
        Open();
        Assert.Equal(["Use", "Drop", "Un-Dye...", "Show Off", "Cancel"], Shown());
        Run(cell._useButton.Press);
        Assert.Equal(["All Gear", "Just Helm", "Just Cape", "Just Chest", "Just Legs", "Dye Eyes?", "Dye Mouth?", "Cancel"], Shown());
        Run(Button("HB_dyeChestpieceButton").Press);
        Assert.Equal(blue._dyeParams._hue, chest.GetFloat("_Hue"));
        Assert.Equal(dyes[0]._hue, save.GetColourAdjust(Folder.Helm)._hue);
        var packet = (BF)CodeTalker.Networking.CodeTalkerNetwork.SentPackets[^1].Packet;
        Assert.Equal([4f, blue._dyeParams._hue], [packet.V[0], packet.V[4]]);
        Open();
        Run(Button("HB_undyeButton").Press);
        Run(Button("HB_undyeChestpieceButton").Press);
        Assert.Equal(CharDisplayManager._defaultColorAdjust._hue, chest.GetFloat("_Hue"));
        Open();
        Run(cell._useButton.Press);
        Run(Button("HB_dyeAllButton").Press);
        Assert.All(slots, s => Assert.Equal(blue._dyeParams._hue, save.GetColourAdjust(s)._hue));
        Open();
        Assert.Equal("[GameLogic] Player1 shows off Blue Dye!", Messages(Button("HB_showItemButton").Press));
    }

    [Fact]
    public void JiggleThresholdsBlinkFixAndExpressionRefresh()
    {
        PlayerRaceModel model = Me._pVisual._playerRaceModel;
        (float bottom, float belly) = (model._bottomWeight, model._bellyWeight);
        using var undo = new Undo(() => { (model._bottomWeight, model._bellyWeight) = (bottom, belly); model.Apply_CharacterDisplay(); model.Set_EyeCondition(EyeCondition.OPEN, 0.01f); });
        Run(() => { (model._bottomWeight, model._bellyWeight) = (40f, 40f); model.Apply_CharacterDisplay(); });
        Assert.True(model._assDynamicBones[1].enabled && model._bellyDynamicBone[0].enabled);
        using (Setting(Cfg._buttJiggleThreshold, 45f))
        {
            Run(model.Apply_CharacterDisplay);
            Assert.False(model._assDynamicBones[1].enabled);
        }
        Run(() => model.Set_EyeCondition(EyeCondition.Hurt, 0.5f));
        Run(model.Handle_CharacterBlinkEffect);
        Assert.True(model._restBlink);
        GameLauncher.Frames(70);
        Assert.False(model._restBlink);
        Run(() => { model._blinkTimer = 0f; model.Handle_CharacterBlinkEffect(); });
        Assert.Equal(EyeCondition.SURPRISED, model._currentEyeCondition);
        Run(() => model.Set_EyeCondition(EyeCondition.LeftClosed, 1f));
        Assert.Same(model._scriptablePlayerRace._eyeTextures[model._setEyeIndex]._right, model._faceMesh.materials[0].mainTexture);
    }

    [Fact]
    public void MirrorPreviewJigglesByTheSettingThresholds()
    {
        VanityMirrorManager mirror = VanityMirrorManager._current;
        using var close = OpenMirror();
        Run(() => mirror._bodySlider_bottomWidth.value = 40f);
        GameLauncher.Frames(2);
        Assert.True(mirror._setRaceModel._assDynamicBones[0].enabled);
        using (Setting(Cfg._buttJiggleThreshold, 45f))
        {
            GameLauncher.Frames(2);
            Assert.False(mirror._setRaceModel._assDynamicBones[0].enabled);
        }
    }

    private static IDisposable OpenMirror()
    {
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
        Assert.Contains(Texts("HomebreweryMainMenuLabel").Single().text, new[] { "& Homebrewery 4.7.64", "& Knuckles" });
        Assert.StartsWith("Thank you for using Homebrewery 4.7.64!", Texts("HomebreweryMainMenuMessage").Single().text);
        Assert.Equal(HB.UpdateCount, Cfg._updateMessage.Value);
        Assert.Contains($"UpdateMessage = {HB.UpdateCount}", System.IO.File.ReadAllText(Cfg._updateMessage.ConfigFile.ConfigFilePath));
        Assert.NotNull(HB._homebreweryGameObject.GetComponent<Shop>());
        Assert.Same(GameManager._current._cachedScriptableMapDatas["sanctum"], Phone._current.DTri._worldPortalMapData);
        string Parts(PlayerRaceModel m) => string.Join(",", new[] { m._miscDisplayContainer, m._tailDisplayContainer, m._earDisplayContainer }.SelectMany(c => c.Cast<Transform>()).Select(t => t.name));
        Assert.All(HB._menuRaceModels.Concat(HB._inventoryRaceModels), m => Assert.Equal(Parts(m._scriptablePlayerRace._raceModel.GetComponent<PlayerRaceModel>()), Parts(m)));
        using var clean = new Undo(() =>
        {
            foreach (Transform t in canvas.Cast<Transform>().Where(t => t.name.StartsWith("Homebrewery")).Skip(2).ToArray()) UnityEngine.Object.Destroy(t.gameObject);
        });
        Run(MainMenuManager._current.Awake);
        Assert.Equal((2, 1), (Texts("HomebreweryMainMenuLabel").Length, Texts("HomebreweryMainMenuMessage").Length));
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
        Assert.Equal(1.1f, visual._playerRaceModel._heightWeight);
        using (Setting(Cfg._clampPlayerProportions, true))
        {
            Run(() => visual.Cmd_SendNew_PlayerAppearanceStruct(tall));
            Assert.Equal(7f, visual._playerRaceModel._heightWeight);
            Run(TabMenu._current._itemCell.Apply_RaceModelDisplayParams);
            Assert.Equal(7f, TabMenu._current._itemCell._setRaceModel._heightWeight);
        }
        Run(() =>
        {
            ProfileDataManager._current._characterFile._appearanceProfile = AppearanceConvert.ToProfile(tall);
            Me.GetComponent<ProfileDataSender>().Assign_PlayerVisual();
        });
        Assert.Equal(9f, visual._playerAppearanceStruct._heightWeight);
        VanityMirrorManager mirror = VanityMirrorManager._current;
        using (OpenMirror()) Assert.Equal((0.85f, 1.1f), (mirror._bodySlider_height.minValue, mirror._bodySlider_height.maxValue));
        using (Setting(Cfg._sliderRangeOverride, true))
        using (OpenMirror()) Assert.Equal((0.1f, 7f), (mirror._bodySlider_height.minValue, mirror._bodySlider_height.maxValue));
    }

    [Fact]
    public void NametagsShowWithinTheSetDistance()
    {
        DialogTrigger skrit = GameObject.Find("_npc_Skrit").GetComponent<NetNPC>()._dialogTrigger;
        Player other = GameHost.SpawnRemotePlayer("Nametag", "76561198000000077");
        using var leave = new Undo(() => { UnityEngine.Object.Destroy(other.gameObject); AtlyssNetworkManager._current._soloMode = true; });
        GameLauncher.Frames(2);
        Assert.True(skrit._nameTagRenderer.enabled && other._nameTagObject.activeSelf);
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
            file._vanityStruct._chestTag = "";
            save.SetColourAdjust(Folder.Chestpiece, dye);
        });
        save.SetColourAdjust(Folder.Chestpiece, new ColorAdjustShader_Profile { _hue = 0.3f });
        (file._vanityStruct._capeTag, file._vanityStruct._chestTag) = ("Lost Cape", "Leather Top");
        Run(() => menu.Set_MenuCondition(MainMenuCondition.CharacterSelect));
        GameLauncher.Frames(3);
        Assert.Equal("", file._vanityStruct._capeTag);
        Assert.Contains(game.Lines(), l => l.StartsWith("[InvalidVanityItem] Removed null Cape Vanity: Lost Cape"));
        Assert.Equal(0.3f, select._setRaceModelED._armorBoobMesh.material.GetFloat("_Hue"));
        Assert.Equal(Vector3.one, select._baseCamTransform.localScale);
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
            Run(() => npc = GamePrefabs.Npc("_npc_knockback", null, new Vector3(40f, 0f, 40f)));
            GameLauncher.Frames(1);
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
}
