/*
 * Tests that run against a live game held by the shared fixture, checking how content packs are
 * found, read and shown. They cover item packs becoming shops, param files being read, items and
 * their textures, meshes and sounds, body parts on race models, save files, texture replacement,
 * file-watcher reloads and the unloading of unused assets. The private helpers all act on the
 * running game. Show types a chat command and reads the item cache, and Logged briefly lets every
 * log level through. Appear and Wear change the local character, and Watch turns the file watcher
 * on for one folder setup. Tests change global config, the player and files on disk, and put each
 * back in a finally block.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using BepInEx.Logging;
using Homebrewery.Code;
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects.Holders;
using Homebrewery.Example;
using UnityEngine;
using Xunit;
using Kind = Homebrewery.Code.Enums.Folder;

namespace Homebrewery.Tests;

/// <summary>
/// Every test in the "Game" collection shares the one game fixture, and xUnit runs tests of a
/// collection one at a time, so each test may change the single player and config as long as it
/// restores them.
/// </summary>
[Collection("Game")]
public sealed class ContentPackTests(GameFixture game)
{
    /// <summary>
    /// The test pack's HomebreweryFiles-style folder on disk, under the fixture's game root.
    /// </summary>
    private static string PackDir => TestPacks.PackFolder(GameFixture.Root, "HBTestPack");
    /// <summary>
    /// The local player, where all equipping, consuming and appearance changes happen.
    /// </summary>
    private static Player Me => Player._mainPlayer;

    /// <summary>A test pack item, shown with /hb show so its files load.</summary>
    private ScriptableItem Show(string name, string itemClass, string folder)
    {
        // The item key joins item name, pack name, item class and folder with dashes, the same
        // form as the literal keys Wear is given below.
        string key = $"{name}-{TestPacks.Pack}-{itemClass}-{folder}";
        // The reply must name the key, so a missing or misnamed item fails here and not at the
        // cache lookup.
        Assert.Contains("shows off " + key, game.Type("/hb show " + key));
        // Twenty frames give the shown item's files time to load before its fields are read.
        GameLauncher.Frames(20);
        return GameManager._current._cachedScriptableItems[key];
    }

    private static T FolderOf<T>(ScriptableItem item) where T : ItemFolder
    {
        // Custom folders are found by the item's instance id; the test fails if there is none or
        // it is not a T.
        Assert.True(ItemFolder.TryGetCustomItemFolder(item.GetInstanceID(), out T folder));
        return folder;
    }

    private static Texture2D Tex(string asset)
    {
        // Looks the texture file up by asset name or alias, then asks for its loaded texture; both
        // steps must succeed.
        Assert.True(TextureFile.TryGetTextureFile(asset, null, out TextureFile file));
        Assert.True(file.TryGetTexture(out Texture2D tex));
        return tex;
    }

    /// <summary>Logs at every level while the action runs; gives back the plugin lines it logged.</summary>
    private string Logged(Action action)
    {
        // The entry count taken here is where the returned log starts, so only lines written
        // during the action come back.
        int level = MainConfig._current._logLevel.Value, count = game.Log.Count;
        MainConfig._current._logLevel.Value = 0;
        try { action(); }
        finally { MainConfig._current._logLevel.Value = level; }
        // The shared log list is locked while the new entries are copied and joined with newlines.
        lock (game.Log) return string.Join("\n", game.Log.Skip(count).Select(e => e.Data));
    }

    [Fact]
    public void PacksAreFoundWithTheirInfoAndBecomeShops()
    {
        // The live shop list; the condensing part below rebuilds it in place, so it is copied
        // first and restored after.
        var shops = ContentLoader._current._modsWithItems;
        // Index 0 is the aggregate shop of every item.
        Assert.Equal("All Items", shops[0].Name);
        ContentPack test = shops.Single(p => p.ShopName == "Test Shop");
        Assert.Equal(TestPacks.Pack, test.Name);
        Assert.Equal(12, test.GetItemCount());
        Assert.Equal("Config Pack", shops.Single(p => p.Name == "Config_Pack").ShopName);
        // The game's own items form a shop named "Atlyss" with 23 items.
        Assert.Contains(shops, p => p.Name == "Atlyss" && p.GetItems().Length == 23);
        string[] vanillaGear = ContentPack._atylssItself.GetItems().Where(i => i.ItemClass != ItemClass.Dye).Select(i => i._shopkeepItem._itemNameTag).ToArray();
        // Sorting the non-dye vanilla names case-insensitively must give the same sequence back,
        // which shows the pack keeps them in that order.
        Assert.Equal(vanillaGear.Order(StringComparer.OrdinalIgnoreCase), vanillaGear);
        // The aggregate shop holds more than the test pack's 12 items alone.
        Assert.True(shops[0].GetItemCount() >= 13);
        // A sound from the mod's own bundled pack is registered under its full asset name.
        Assert.True(SFXFile.TryGetSFXFile("Galrenex-Homebrewery-SFX-Phone-00", out _));

        var before = shops.ToList();
        MainConfig._current._condenseSmallMods.Value = 1; // a pack of one item is merged
        try
        {
            // Rebuilding with condensing at 1 folds one-item packs such as Config_Pack into "Small
            // Mods", while the 12-item test pack keeps its own shop.
            ContentLoader._current.SetupItemLists();
            ContentPack small = shops.Single(p => p.Name == "Small Mods");
            Assert.Contains(small.GetItems(), i => i._shopkeepItem._itemNameTag == "ConfigRing-Config_Pack-Ring-Ring2");
            Assert.DoesNotContain(shops, p => p.Name == "Config_Pack");
            Assert.Contains(test, shops);
        }
        finally
        {
            // Config and list contents are restored on the same list object, so later tests see
            // the shops they started with.
            MainConfig._current._condenseSmallMods.Value = 0;
            shops.Clear();
            shops.AddRange(before);
        }
    }

    [Fact]
    public void ParamFilesAreFoundRenamedAndRead()
    {
        // Loading renames a found param file to .txthb, so param.txt is gone afterwards.
        Assert.True(File.Exists(Path.Combine(PackDir, "Helm", "Helm1", "param.txthb")));
        Assert.False(File.Exists(Path.Combine(PackDir, "Helm", "Helm1", "param.txt")));
        // Other .txt names in an item folder, such as "Chest1 params" or "legs", are taken as
        // param files too.
        Assert.True(File.Exists(Path.Combine(PackDir, "Chestpiece", "Chest1", "Chest1 params.txthb")));
        Assert.True(File.Exists(Path.Combine(PackDir, "Leggings", "Legs1", "legs.txthb")));
        // The item's description gets the pack tag appended in yellow after a newline.
        Assert.Equal("A helm.\n<color=yellow>[TestPack]</color>", Show("TestHelm", "Helm", "Helm1")._itemDescription);
    }

    [Fact]
    public void BadParamFilesLeaveTheirItemsOut()
    {
        // A second pack is built by hand in its own plugin folder, apart from the test pack the
        // loader found.
        string dir = Path.Combine(GameFixture.Root, "BepInEx", "plugins", "HBBadPack", "HomebreweryFiles");
        // Malformed JSON makes this folder's item fail to parse.
        TestPacks.Write(Path.Combine(dir, "TradeItem", "Broken", "param.txt"), "{ not json");
        TestPacks.Write(Path.Combine(dir, "TradeItem", "NoParam", "readme.txt"), "no param here");
        // Setup builds the pack straight from the directory; Initialise and InitItems must then
        // run in that order on the engine thread.
        ContentPack pack = ContentPack.Setup(new ContentPack(), "HBBadPack", new DirectoryInfo(dir));
        string log = Logged(() =>
        {
            EngineHost.Invoke(() => { pack.Initialise(); pack.InitItems(); });
            GameLauncher.Frames(10);
        });
        // Taken out of the loader's shop list again so other tests do not meet it.
        ContentLoader._current._modsWithItems.Remove(pack);
        Assert.Contains("[JSONError] HBBadPack : Broken => ", log);
        Assert.Contains("[NoParamFile] Could not find param file inside HBBadPack / NoParam", log);
        // Neither folder yields an item.
        Assert.Equal(0, pack.GetItemCount());
        // The per-kind folder dictionaries are private, so reflection reads them to reach the
        // broken folder.
        var folders = (IDictionary)typeof(ContentPack).GetField("_itemFolderDictionaries", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(pack)!;
        // A folder whose param failed is still kept, with a red error text as its description.
        Assert.Equal("<color=red>Broken - Exception! Check BepInEx console!</color>", ((Dictionary<string, ItemFolder>)folders[Kind.TradeItem])["Broken"]._itemDescription);
        // The readme in the folder without a param file keeps its name.
        Assert.True(File.Exists(Path.Combine(dir, "TradeItem", "NoParam", "readme.txt")));
    }

    [Fact]
    public void HelmIsBuiltWithClampedStatsAndItsTextures()
    {
        var helm = (ScriptableHelm)Show("TestHelm", "Helm", "Helm1");
        Assert.Equal(ItemRarity.Rare, helm._itemRarity);
        Assert.Equal(32, helm._equipmentLevel);
        Assert.Equal(15, helm._bonusStatArray._maxHealth);
        Assert.Equal(3, helm._bonusStatArray._defense);
        Assert.Equal(100f, helm._blendHelmValue);
        // The helm's spin comes from its param through the helm folder, not the game item.
        Assert.Equal(new Vector3(120, 1, 0), FolderOf<HelmItemFolder>(helm)._spin);
        // A stat table was built rather than left as the placeholder for no stats.
        Assert.NotEqual(EquipItemFolder.NothingStatTable, helm._statTable);
        // A texture inside an item folder is named pack-Tex-class-folder-file, and the item holds
        // the very texture the library gives for that name.
        Assert.Same(Tex("TestPack-Tex-Helm-Helm1-_Armor"), helm._armorTexture);
        // The test PNGs are 8 pixels wide, so width 8 shows the pack's file was loaded.
        Assert.Equal(8, helm._armorTexture.width);
        Assert.Equal(8, helm._itemIcon.texture.width);
    }

    [Fact]
    public void ChestpieceTakesTexturesByAliasAndByAssetName()
    {
        var chest = (ScriptableChestpiece)Show("TestChest", "Chestpiece", "Chest1");
        Assert.Equal(8, chest._armorTexture.width);
        Assert.Equal(8, chest._legOverlayTexture.width);
        // This texture is named by its library asset name, while the other two come through
        // aliases.
        Assert.Same(Tex("TestPack-Tex-Stripes"), chest._chestRenderTexture);
        // A texture name with no match is logged with the pack and folder and does not stop the
        // item being built.
        Assert.Contains(game.Lines(), l => l.StartsWith("TestPack : Chest1 : Failed to find match for Texture String: TestPack-Tex-Missing"));
    }

    [Fact]
    public void LeggingsTakeTheirPieceTextures()
    {
        var legs = (ScriptableLeggings)Show("TestLegs", "Leggings", "Legs1");
        Assert.Equal(8, legs._armorTexture.width);
        Assert.Equal(8, legs._legPieceTexture_01.width);
    }

    [Fact]
    public void CapeKeepsTheTailUp() => Assert.True(FolderOf<CapeItemFolder>(Show("TestCape", "Cape", "Cape1"))._keepTailUp);

    [Fact]
    public void RingIsUndyeableWithItsRarityAndNameColour()
    {
        var ring = (ScriptableRing)Show("TestRing", "Ring", "Ring1");
        Assert.Equal(ItemRarity.Legendary, ring._itemRarity);
        Assert.False(ring._canDyeArmor);
        // The true argument asks for the name in its colour tag.
        Assert.True(ItemFolder.TryGetItemCleanName(ring.GetInstanceID(), out string name, true));
        Assert.Equal("<color=#FF0000>TestRing</color>", name);
    }

    [Fact]
    public void ShieldGetsItsMeshAndTexture()
    {
        var shield = (ScriptableShield)Show("TestShield", "Shield", "Shield1");
        Assert.Equal(8, shield._shieldTexture.width);
        Assert.Equal("TestPack-Mesh-Cube", shield._shieldMesh.name);
        // The shield also gets the cube as its stowed mesh override.
        Assert.True(ShieldItemFolder.TryGetStowedOverrides(shield.GetInstanceID(), out Mesh stowed, out _));
        Assert.Equal("TestPack-Mesh-Cube", stowed.name);
    }

    [Fact]
    public void WeaponResolvesTypeProjectilesConditionAndSounds()
    {
        var sword = (ScriptableWeapon)Show("TestSword", "Weapon", "Weapon1");
        var folder = FolderOf<WeaponItemFolder>(sword);
        // The weapon type is found by its key in the type table.
        Assert.Same(WeaponItemFolder._weaponTypes["Strength_Melee_1H0"], sword.weaponType);
        Assert.Equal("bleed", ((ScriptableStatusCondition)sword._weaponConditionSlot._scriptableCondition)._conditionName);
        Assert.Equal(0.12f, sword._weaponConditionSlot._chance);
        Assert.Equal(3, sword._weaponConditionSlot._conditionPower);
        Assert.Equal(3f, folder._hitSoundVolume);
        Assert.Equal(1.5f, sword._damageBonusRange);
        // The hit sound is kept on the weapon folder, not the game item, with its own volume.
        Assert.True(folder.TryGetAudioClip(SFXTarg._hitSound, out _));
        // A sound not set in the param falls back to the placeholder clip.
        Assert.Same(SFXFile.NothingAudioClip, sword._uniqueWeaponTakeOutSfx);
        Assert.Equal("TestPack-Mesh-Cube", sword.weaponMesh.name);
        Assert.Equal(8, sword.weaponTexture.width);
        var bow = (ScriptableWeapon)Show("TestBow", "Weapon", "Bow1");
        // Projectile sets are looked up by name, here for the bow.
        Assert.Same(WeaponItemFolder._projectileSets["gun_standard"], bow._weaponProjectileSet);
    }

    [Fact]
    public void ConsumableCarriesItsEffectsAndSound()
    {
        var potion = (ScriptableStatusConsumable)Show("TestPotion", "Consumable", "Potion1");
        Assert.Equal(CondType.EyesClosed, FolderOf<ConsumableItemFolder>(potion)._cond1ID);
        Assert.Equal(2f, potion._consumableCooldown);
        Assert.Same(Tex("TestPack-Tex-PotionIcon"), potion._itemIcon.texture);
        // The use sound plays through this source; counting its played clips first isolates the
        // ones from this use.
        AudioSource source = CondEffectManager._local._audioSources[SFXTarg.usesound];
        int played = source.playedClips.Count;
        Use(potion);
        GameLauncher.Frames(5);
        // The potion's eyes-closed condition sets the model's eyes to blink.
        Assert.Equal(EyeCondition.Blink, Me._pVisual._playerRaceModel._currentEyeCondition);
        // Exactly one clip plays for the use, the pack's long sound.
        Assert.Equal("TestPack-SFX-Long", source.playedClips.Skip(played).Single().name);
        // Use adds one potion and consumes it, leaving none.
        Assert.Equal(0, Me._pInventory.Count_Item(potion));
        GameLauncher.Frames(30); // the eyes open again
    }

    private static void Use(ScriptableItem item)
    {
        var data = new ItemData { _itemName = item._itemName };
        // Adding and using run in one engine call, so the item is in the inventory when the use
        // command runs.
        EngineHost.Invoke(() => { Me._pInventory.Add_Item(data, false); Me._pInventory.Cmd_UseConsumable(data); });
    }

    [Fact]
    public void ASoundLongerThanTheResetPointCutsOffWhatItsSourcePlays()
    {
        var potion = Show("TestPotion", "Consumable", "Potion1");
        AudioSource source = CondEffectManager._local._audioSources[SFXTarg.usesound];
        // A one-second mono loop (44100 samples at 44100 Hz) plays first, so cutting it off can be
        // seen.
        EngineHost.Invoke(() => { source.clip = AudioClip.Create("Loop", 44100, 1, 44100, false); source.loop = true; source.Play(); });
        try
        {
            Use(potion);
            // Waits up to 600 frames for the source to stop, which needs the loop to end along
            // with the long sound.
            Assert.True(EngineHost.RunUntil(() => !source.isPlaying, 600)); // the 5.2 s sound ends and the loop with it
            // The long test sound is 200 MP3 frames of 1152 samples, 230400 samples, about 5.2 s
            // at 44100 Hz.
            Assert.Equal(200 * 1152, source.playedClips.Last().samples);
        }
        finally { source.loop = false; }
    }

    [Fact]
    public void AChangedSoundIsHeardAtItsNextPlay()
    {
        var potion = Show("TestPotion", "Consumable", "Potion1");
        AudioSource source = CondEffectManager._local._audioSources[SFXTarg.usesound];
        Assert.True(SFXFile.TryGetSFXFile("TestPack-SFX-Long", out SFXFile file));
        // The sound's folder is a private field of the file, read by reflection.
        var sounds = (SFXFolder)typeof(SFXFile).GetField("_parentFolder", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(file)!;
        // The sound folder is set up again with the watcher on so it sees the edit below.
        Watch(() => AssetFolder.Setup(sounds, sounds._contentPack, sounds._directoryInfo));
        Use(potion);
        // The sound is first played in its old form.
        Assert.True(EngineHost.RunUntil(() => source.playedClips.Last().name == "TestPack-SFX-Long", 600));
        // Lines logged before the edit are skipped when looking for the watcher's message.
        int lines = game.Lines().Length;
        Logged(() =>
        {
            // Writing a 250-frame MP3 over the file in place fires the watcher's change event.
            Overwrite(Path.Combine(sounds._directoryInfo.FullName, "Long.mp3"), TestPacks.Mp3(250));
            Assert.True(EngineHost.RunUntil(() => game.Lines().Skip(lines).Any(l => l.StartsWith("[FSW] Changed: ")), 600));
        });
        Use(potion);
        // The next use plays the new length, 250 × 1152 = 288000 samples.
        Assert.True(EngineHost.RunUntil(() => source.playedClips.Last().samples == 250 * 1152, 600));
    }

    [Fact]
    public void DyeJoinsTheArmourDyes()
    {
        var dye = (ScriptableArmorDye)Show("TestDye", "Dye", "Dye1");
        Assert.Contains(dye, GameManager._current._statLogics._armorDyes);
        Assert.Equal(0.25f, dye._dyeParams._hue);
        // A custom dye is registered as a part named pack-Dye-folder, and its index points at the
        // same dye in the armour dye list.
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Dye, RaceType.Imp, "TestPack-Dye-Dye1", out int index));
        Assert.Same(dye, GameManager._current._statLogics._armorDyes[index]);
    }

    [Fact]
    public void TradeItemIsAStackablePlotItem()
    {
        var trade = Show("TestTrade", "TradeItem", "Trade1");
        Assert.Equal(ItemType.PlotItem, trade._itemType);
        Assert.Equal(99, trade._maxStackAmount);
    }

    /// <summary>Gives the local character new looks the way the vanity mirror does; gives back the old ones.</summary>
    private static PlayerAppearance_Profile Appear(PlayerAppearance_Profile profile)
    {
        // The current profile is returned so the caller can put it back.
        PlayerAppearance_Profile old = ProfileDataManager._current._characterFile._appearanceProfile;
        EngineHost.Invoke(() =>
        {
            ProfileDataManager._current._characterFile._appearanceProfile = profile;
            // The profile is saved before the new looks are sent as a struct, as the vanity mirror
            // does.
            ProfileDataManager._current.Save_ProfileData();
            Me._pVisual.Cmd_SendNew_PlayerAppearanceStruct(AppearanceConvert.ToStruct(profile));
        });
        // Twenty frames let the model rebuild before it is checked.
        GameLauncher.Frames(20);
        return old;
    }

    [Theory]
    [InlineData(nameof(Kind.Mouth), "HB_ALLRACES-Mouth-Mouth1")]
    [InlineData(nameof(Kind.Skin), "Imp-Skin-Skin1")]
    [InlineData(nameof(Kind.Hair), "Imp-Hair-Hair1")]
    [InlineData(nameof(Kind.Ears), "Imp-Ears-Ears1")]
    [InlineData(nameof(Kind.Misc), "Imp-Misc-Horns1")]
    [InlineData(nameof(Kind.Tail), "Imp-Tail-Tail1")]
    public void PartIsShownOnTheRaceModelWhenChosen(string part, string name)
    {
        Kind kind = Enum.Parse<Kind>(part);
        // Part names take the pack name as a prefix; the index is the part's place in the Imp
        // race's list.
        Assert.True(PartDictionary.TryGetPartIndex(kind, RaceType.Imp, TestPacks.Pack + "-" + name, out int index));
        // The struct round trip gives the profile that is edited and applied; Appear returns the
        // one it replaces for the finally block.
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(AppearanceConvert.ToStruct(ProfileDataManager._current._characterFile._appearanceProfile));
        switch (kind)
        {
            case Kind.Mouth: profile._setMouth = index; break;
            case Kind.Skin: profile._setTexture = index; break;
            case Kind.Hair: profile._setHairStyle = index; break;
            case Kind.Ears: profile._setEar = index; break;
            case Kind.Misc: profile._setMisc = index; break;
            case Kind.Tail: profile._setTail = index; break;
        }
        PlayerAppearance_Profile old = Appear(profile);
        try
        {
            PlayerRaceModel model = Me._pVisual._playerRaceModel;
            (Texture shown, Mesh mesh) = kind switch
            {
                Kind.Mouth => (model._faceMesh.materials[1].mainTexture, null),
                Kind.Skin => (model._baseBodyMesh.materials[model._scriptablePlayerRace._bodyMaterialIndex].mainTexture, null),
                Kind.Hair => (model._hairStyleMeshRenderer.material.mainTexture, model._hairStyleMeshFilter.sharedMesh),
                Kind.Ears => (model._cachedEarDisplays[index].material.mainTexture, model._cachedEarDisplays[index].sharedMesh),
                Kind.Misc => (model._cachedMiscDisplays[index].material.mainTexture, model._cachedMiscDisplays[index].GetComponent<MeshFilter>().sharedMesh),
                _ => (model._cachedTails[index].material.mainTexture, model._cachedTails[index].sharedMesh),
            };
            // The test hair texture is 16 pixels wide, the other part textures 8.
            Assert.Equal(kind == Kind.Hair ? 16 : 8, shown.width);
            // Mouth and skin only change textures, so there is no mesh to check.
            if (kind is not (Kind.Mouth or Kind.Skin)) Assert.Equal("TestPack-Mesh-Cube", mesh.name);
        }
        finally { Appear(old); }
    }

    [Fact]
    public void SavedHairIsShownAfterARestartMovedItsIndex()
    {
        // Save files are looked up by slot number, one past the profile's selected index.
        SaveFile save = SaveFile._saveFiles[ProfileDataManager._current.SelectedFileIndex + 1];
        // The stored hair name is kept so it can be written back at the end.
        string marker = save[Kind.Hair];
        PlayerAppearance_Profile old = ProfileDataManager._current._characterFile._appearanceProfile;
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(AppearanceConvert.ToStruct(old));
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Hair, RaceType.Imp, TestPacks.Pack + "-Imp-Hair-Hair1", out profile._setHairStyle));
        Appear(profile);
        // Wearing the test hair makes the save file record its name.
        string worn = save[Kind.Hair];
        profile._setHairStyle = 0; // the character file holds the hair's index from before the part lists shifted
        Appear(profile);
        // Now the character file holds index 0 while the save names the test hair.
        save[Kind.Hair] = worn;
        try
        {
            GameHost.LeaveGame();
            GameHost.EnterGame();
            GameLauncher.Frames(20);
            // After a restart the hair named in the save is shown, not the one at the stored
            // index.
            Assert.Equal("TestPack-Mesh-Cube", Me._pVisual._playerRaceModel._hairStyleMeshFilter.sharedMesh.name);
        }
        finally
        {
            Appear(old);
            save[Kind.Hair] = marker;
        }
    }

    [Fact]
    public void CustomEarsAreShownAtCharacterSelect()
    {
        PlayerAppearance_Profile old = ProfileDataManager._current._characterFile._appearanceProfile;
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(AppearanceConvert.ToStruct(old));
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Ears, RaceType.Imp, TestPacks.Pack + "-Imp-Ears-Ears1", out profile._setEar));
        Appear(profile);
        try
        {
            // Errors logged so far are counted, so any new ones during character select show up.
            int errors = game.Lines(BepInEx.Logging.LogLevel.Error).Length;
            GameHost.LeaveGame();
            GameLauncher.Frames(5);
            PlayerRaceModel model = MainMenuManager._current._characterSelectManager._setRaceModelED._playerRaceModel;
            // The character select model builds the custom ears at the same index and shows them.
            Assert.Equal("TestPack-Mesh-Cube", model._cachedEarDisplays[profile._setEar].sharedMesh.name);
            Assert.True(model._cachedEarDisplays[profile._setEar].gameObject.activeInHierarchy);
            Assert.Equal(errors, game.Lines(BepInEx.Logging.LogLevel.Error).Length);
        }
        finally
        {
            GameHost.EnterGame();
            Appear(old);
        }
    }

    [Fact]
    public void AssetLibrariesResolveByNameAndAlias()
    {
        Assert.True(TextureFile.TryGetTextureFile("TestPack-Tex-Sub-Dots", null, out TextureFile dots));
        // The texture is created and loaded explicitly; the returned task is not awaited, and five
        // frames let it finish.
        EngineHost.Invoke(() => { dots.CreateTexture(false); _ = dots.LoadTexture(); });
        GameLauncher.Frames(5);
        // The texture in the Sub folder is 16 wide and is named with the subfolder in it.
        Assert.Equal(16, Tex("TestPack-Tex-Sub-Dots").width);
        const string gradient = "_graphic/_mesh/00_player/player_meshes/_hairgradient";
        // A game resource path resolves to the game's own texture object.
        Assert.Same(Resources.Load<Texture2D>(gradient), Tex(gradient));

        Assert.True(MeshObj.LookupMeshObj("TestPack-Mesh-Cube"));
        // "Nothing" is also a known mesh name.
        Assert.True(MeshObj.LookupMeshObj("Nothing"));
        Assert.True(ArmorRenderFile.LookupArmorRender("TestPack-ArmorRender-Robe", out _, out ScriptableArmorRender robe));
        Assert.True(ArmorRenderFile.LookupArmorRender("hood01", out _, out ScriptableArmorRender hood01));
        Assert.True(ArmorRenderFile.LookupArmorRender("hood", out _, out ScriptableArmorRender hood));
        // "hood" is an alias that resolves to the same render as "hood01".
        Assert.Same(hood, hood01);
        // The robe render holds one entry per race, five in all.
        Assert.Equal(5, robe._raceArmorRenders.Length);
        Assert.True(SFXFile.TryGetSFXFile("TestPack-SFX-Ding", out _));
        // "Mace" is an alias for the same weapon type as Strength_Melee_1H1.
        Assert.Same(WeaponItemFolder._weaponTypes["Mace"], WeaponItemFolder._weaponTypes["Strength_Melee_1H1"]);

        var chest = (ScriptableChestpiece)Show("TestChest", "Chestpiece", "Chest1");
        // The chestpiece's collar mesh comes from the mod's own bundled pack.
        Assert.Equal("Galrenex-Homebrewery-Mesh-warlockArmor_collar", chest._neckCollarMesh.name);
        Assert.Equal("TestPack-ArmorRender-Robe-Imp", robe._raceArmorRenders.Single(r => r._raceNameTag == "Imp")._raceArmorMesh.name);
    }

    /// <summary>Puts an item from the inventory on, or takes it off and out of the inventory.</summary>
    private static void Wear(string key, bool on = true) => EngineHost.Invoke(() =>
    {
        // Equipping adds a copy to the inventory first; taking off unequips and then removes one
        // copy.
        if (on) { Me._pInventory.Add_Item(new ItemData { _itemName = key }, false); Me._pEquipment.Cmd_EquipItem(new ItemData { _itemName = key }); }
        else { Me._pEquipment.Init_UnEquipItem(new ItemData { _itemName = key }); Me._pInventory.Remove_Item(key, 1); }
    });

    [Fact]
    public void WornCustomGearShowsItsMeshesRendersAndIcon()
    {
        string[] keys = ["TestHelm-TestPack-Helm-Helm1", "TestChest-TestPack-Chestpiece-Chest1", "TestLegs-TestPack-Leggings-Legs1"];
        PlayerAppearance_Profile looks = ProfileDataManager._current._characterFile._appearanceProfile;
        // Left-handedness is set on the live profile and restored in the finally block.
        bool leftHanded = looks._isLeftHanded;
        looks._isLeftHanded = true;
        // A game helm is worn first, so the custom helm then replaces it.
        Wear("Leather Cap");
        GameLauncher.Frames(3);
        foreach (string key in keys) Wear(key);
        // Forty frames let every piece load and be displayed.
        GameLauncher.Frames(40);
        try
        {
            RaceModelEquipDisplay display = Me._pVisual._playerRaceModel._equipDisplay;
            // The extra mesh is back after a game helm, and the one-sided cuffs show on their named side.
            MeshRenderer Part(string name) => display.GetComponentsInChildren<MeshRenderer>(true).Single(r => r.name == name);
            foreach (string part in new[] { "HB_Helm_meshExtra", "HB_Chestpiece_armCuffMesh_LEFT", "HB_Leggings_ankleCuffMesh_LEFT" })
                Assert.True(Part(part).enabled && Part(part).gameObject.activeInHierarchy && Part(part).GetComponent<MeshFilter>().sharedMesh.name == "TestPack-Mesh-Cube", part);
            // The right cuff is off, since only the left side is named.
            Assert.False(Part("HB_Chestpiece_armCuffMesh_RIGHT").enabled);
            // A noFlip helm stays mirrored for a left-handed character when it is dyed.
            EngineHost.Invoke(() => CharDisplayManager._local.SetSlotDye(Kind.Helm));
            // A negative x scale is the mirroring for a left-handed character.
            Assert.True(display._helmFilter.transform.localScale.x < 0f);
            Assert.Equal("TestPack-Mesh-Cube", display._helmFilter.sharedMesh.name);
            Assert.Equal(8, display._helmRender.material.mainTexture.width);
            Assert.Equal("TestPack-ArmorRender-Robe-Imp", display._chestPieceMeshRender.sharedMesh.name);
            // The leg piece render comes from the game's legCuffs_00 for the Imp.
            Assert.Equal("legCuffs_00_Imp", display._legPieceMeshRender_01.sharedMesh.name);
            // The extra helm mesh is a cube filter other than the helm filter itself.
            Assert.Contains(display.GetComponentsInChildren<MeshFilter>(true), f => f.sharedMesh && f.sharedMesh.name == "TestPack-Mesh-Cube" && f != display._helmFilter);
            Assert.Equal(8, Me._pEquipment._chestpiece._itemIcon.texture.width);
        }
        finally
        {
            looks._isLeftHanded = leftHanded;
            // The three custom pieces are taken off and out of the inventory.
            foreach (string key in keys) Wear(key, false);
            GameLauncher.Frames(5);
        }
    }

    [Fact]
    public void SaveFileIsWrittenReadAndDeletedWithTheProfile()
    {
        string folder = Path.Combine(ProfileDataManager._current._dataPath, "Homebrewery");
        // Deleting the slot file first shows that the save below writes it anew.
        File.Delete(Path.Combine(folder, "Slot001"));
        Assert.Contains("Game just saved Slot 1", Logged(() => { EngineHost.Invoke(ProfileDataManager._current.Save_ProfileData); GameLauncher.Frames(5); }));
        Assert.Contains("\"_eyesPartName\"", File.ReadAllText(Path.Combine(folder, "Slot001")));

        string slot3 = Path.Combine(folder, "Slot003");
        // A hand-written Slot003, the file for profile index 2, holds depth, an eye part name and
        // a tail mode.
        File.WriteAllText(slot3, """{"_depth": 1.5, "_eyesPartName": "TestPack-HB_ALLRACES-Mouth-Mouth1", "_tailMode": 1}""");
        SaveFile save = null;
        // The save file loads asynchronously; the test waits up to 30 frames for the result.
        EngineHost.Invoke(async () => save = await SaveFile.GetSaveFileAsync(2));
        Assert.True(EngineHost.RunUntil(() => save != null, 30));
        Assert.Equal(1.5f, save._depth);
        Assert.Equal("TestPack-HB_ALLRACES-Mouth-Mouth1", save[Kind.Eyes]);
        // A save read from an existing file is not new.
        Assert.False(save._newSave);

        string log = Logged(() => EngineHost.Invoke(() =>
        {
            // Slot 3 is loaded, deleted with its profile, and then slot 1 is loaded again.
            ProfileDataManager._current.Load_ProfileData(2);
            ProfileDataManager._current.Delete_ProfileData();
            ProfileDataManager._current.Load_ProfileData(0);
        }));
        Assert.Contains("Game just deleted Slot 3", log);
        Assert.False(File.Exists(slot3));
        // Deleting one profile leaves other slots' files alone.
        Assert.True(File.Exists(Path.Combine(folder, "Slot001")));
    }

    [Fact]
    public void TextureReplacementOverwritesTheGameTexture()
    {
        const string path = "_graphic/_mesh/02_friendlynpc/angela/angelatex_01";
        // A replacement PNG, 8×8 of colour (1, 2, 3), is written under the game resource path
        // inside the config's TextureReplace folder.
        TestPacks.Write(Path.Combine(Paths.ConfigPath, "TextureReplace", path + ".png"), TestPacks.Png(8, 8, 1, 2, 3));
        Texture2D tex = Resources.Load<Texture2D>(path);
        // The replace folder's file listing is refreshed so the new PNG is seen.
        TexReplacer._folder.Refresh();
        string log = Logged(() => { EngineHost.Invoke(TexReplacer.Go); GameLauncher.Frames(5); });
        Assert.Contains("[TexReplacer] Replaced: angelatex_01", log);
        // The game texture object is filled in place, so the resource still loads as the same
        // object.
        Assert.Same(tex, Resources.Load<Texture2D>(path));
        Assert.Equal(8, tex.width);
        // The pixel read back is the written colour, with full alpha.
        Assert.Equal(new Color32(1, 2, 3, 255), (Color32)tex.GetPixel(0, 0));
    }

    [Fact]
    public void VanillaPartsAreSharedBetweenRaces()
    {
        // Spreading vanilla parts between races must be on for the checks below.
        Assert.True(MainConfig._current._spreadVanillaParts.Value);
        ScriptablePlayerRace imp = GameManager.Locate_PlayerRace("Imp"), chang = GameManager.Locate_PlayerRace("Chang");
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Eyes, RaceType.Imp, "Atlyss-Eyes-Chang1", out int eyes));
        // The Chang eye texture at index 1 is the same object placed in the Imp's eye list.
        Assert.Same(chang._eyeTextures[1], imp._eyeTextures[eyes]);
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Skin, RaceType.Imp, "Atlyss-Skin-Chang0", out int skin));
        Assert.Same(chang._skinTextureGroups[0], imp._skinTextureGroups[skin]);
        // The Kubold race gets no Chang mouth.
        Assert.False(PartDictionary.TryGetPartIndex(Kind.Mouth, RaceType.Kubold, "Atlyss-Mouth-Chang0", out _));
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Hair, RaceType.Imp, "Atlyss-Imp-Hair-byrdle_hairstyle01", out int hair));
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(AppearanceConvert.ToStruct(ProfileDataManager._current._characterFile._appearanceProfile));
        profile._setHairStyle = hair;
        PlayerAppearance_Profile old = Appear(profile);
        try
        {
            PlayerRaceModel model = Me._pVisual._playerRaceModel;
            Assert.Equal("byrdle_hairstyle01", model._hairStyleMeshFilter.sharedMesh.name);
            // On an Imp the byrdle hair uses the mod's own texture for that race.
            Assert.Same(Tex("Galrenex-Homebrewery-Tex-ByrdleHair-OnImp"), model._hairStyleMeshRenderer.material.mainTexture);
        }
        finally { Appear(old); }
    }

    /// <summary>Writes over a file in place, as an editor saving it does.</summary>
    private static void Overwrite(string path, byte[] bytes)
    {
        // Opening the existing file keeps it the same file, so a watcher reports a change;
        // FileMode.Open does not truncate, so shorter bytes would leave the old tail.
        using var stream = new FileStream(path, FileMode.Open, FileAccess.Write);
        stream.Write(bytes);
    }

    [Fact]
    public void ChangedFilesReloadAndUnusedFilesUnload()
    {
        ScriptableItem item = Show("TestReload", "TradeItem", "Reload1");
        var shield = (ScriptableShield)Show("TestShield", "Shield", "Shield1");
        // The first cube mesh, which must be destroyed and replaced after the rewrite.
        Mesh cube = shield._shieldMesh;
        ItemFolder folder = FolderOf<TradeItemFolder>(item);
        // The mesh folder is a private field of the mesh file, read by reflection.
        var meshes = (MeshFolder)typeof(MeshFile).GetField("_parentFolder", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(MeshFile._dictionary["TestPack-Mesh-Cube"])!;
        Watch(() =>
        {
            // Both the item folder and the mesh folder are set up again with watchers on.
            ItemFolder.Setup(folder, folder._contentPack, folder._directoryInfo);
            AssetFolder.Setup(meshes, meshes._contentPack, meshes._directoryInfo);
        });
        Texture2D icon = Tex("TestPack-Tex-TradeItem-Reload1-icon");
        string log = Logged(() =>
        {
            Overwrite(Path.Combine(folder._directoryInfo.FullName, "icon.png"), TestPacks.Png(12, 12));
            // The new param changes the description, which the wait below looks for.
            Overwrite(Path.Combine(folder._directoryInfo.FullName, "param.txthb"), """{"_itemName": "TestReload", "_itemDescription": "Changed"}"""u8.ToArray());
            string glb = Path.Combine(meshes._directoryInfo.FullName, "Cube.glb");
            // Writing the same bytes back still counts as a change and reloads the mesh.
            Overwrite(glb, File.ReadAllBytes(glb));
            // Waits for the icon to be filled at 12 pixels in place, the new description and the
            // old cube destroyed, which Unity's bool test shows as false.
            Assert.True(EngineHost.RunUntil(() => icon.width == 12 && item._itemDescription.StartsWith("Changed") && !cube, 600));
            GameLauncher.Frames(30);
        });
        // Each of the three edited files gives exactly one change line.
        Assert.Equal(3, log.Split('\n').Count(l => l.StartsWith("[FSW] Changed: ")));
        Assert.Contains("[FSW] Changed: '" + Path.Combine(folder._directoryInfo.FullName, "icon.png"), log);
        // The shield now holds a new mesh under the same name.
        Assert.Equal("TestPack-Mesh-Cube", shield._shieldMesh.name);

        log = Logged(() =>
        {
            // Four frames of 100 s each push time past the point where unused assets are unloaded.
            for (int i = 0; i < 4; i++) EngineHost.RunFrame(100f);
            // Unloading leaves the icon at 1 pixel wide.
            Assert.True(EngineHost.RunUntil(() => icon.width == 1, 600));
        });
        Assert.Contains("[ContentLoader] 'Unloading': TestPack-Tex-TradeItem-Reload1-icon", log);
        Show("TestReload", "TradeItem", "Reload1");
        // Showing the item again loads its icon back at 12 pixels.
        Assert.Equal(12, icon.width);
    }

    /// <summary>Sets a folder up again with the file watcher on, as a start with watchers allowed does.</summary>
    private static void Watch(Action setup)
    {
        // Tests keep the watcher off; it is turned on only while the folder is set up so that
        // folder gets one, then turned off again.
        MainConfig._current._noFileSystemWatcher.Value = false;
        try { setup(); }
        finally { MainConfig._current._noFileSystemWatcher.Value = true; }
    }

    [Fact]
    public void AnArmourRenderUnloadedAsUnusedIsShownAgainWhenWorn()
    {
        const string key = "TestChest-TestPack-Chestpiece-Chest1";
        var render = Me._pVisual._playerRaceModel._equipDisplay._chestPieceMeshRender;
        // The render counts as shown only while its mesh exists and carries the robe's Imp name.
        bool Shown() => render.sharedMesh && render.sharedMesh.name == "TestPack-ArmorRender-Robe-Imp";
        Wear(key);
        try
        {
            Assert.True(EngineHost.RunUntil(Shown, 100));
            Mesh worn = render.sharedMesh;
            Wear(key, false);
            // Half-minute frames: the unused-asset check unloads the render left off.
            Assert.True(EngineHost.RunUntil(() => !worn, 400, 30f));
            // Wearing the piece again loads the unloaded render back.
            Wear(key);
            Assert.True(EngineHost.RunUntil(Shown, 100));
        }
        finally { Wear(key, false); GameLauncher.Frames(5); }
    }

    [Fact]
    public void AChangedArmourRenderIsReloadedOnTheMainThread()
    {
        Show("TestChest", "Chestpiece", "Chest1");
        Assert.True(ArmorRenderFile.LookupArmorRender("TestPack-ArmorRender-Robe", out ArmorRenderFile file, out ScriptableArmorRender robe));
        RaceArmorRender imp = robe._raceArmorRenders.Single(r => r._raceNameTag == "Imp");
        // The Imp mesh is loaded before the test starts.
        Assert.True(EngineHost.RunUntil(() => imp._raceArmorMesh, 100));
        Mesh old = imp._raceArmorMesh;
        var renders = (ArmorRenderFolder)typeof(ArmorRenderFile).GetField("_parentFolder", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(file)!;
        Watch(() => AssetFolder.Setup(renders, renders._contentPack, renders._directoryInfo));
        int lines = game.Lines().Length;
        string glb = Path.Combine(renders._directoryInfo.FullName, "Robe.glb");
        Overwrite(glb, File.ReadAllBytes(glb));
        // The watcher's thread only queues the import; it starts in a frame, on the main thread.
        Assert.True(SpinWait.SpinUntil(() => game.Lines().Skip(lines).Any(l => l == "[FSW] Changed: '" + glb + "'"), 10000));
        // No load has started yet, as none runs until a frame does.
        Assert.DoesNotContain(game.Lines().Skip(lines), l => l.StartsWith("[ContentLoader] Loading: 'TestPack : ArmorRender"));
        // Running frames performs the import: the old mesh is destroyed and a new one is set.
        Assert.True(EngineHost.RunUntil(() => !old && imp._raceArmorMesh, 600));
    }

    [Fact]
    public void AParamEditNamingANewLibraryTextureGivesItThatTexture()
    {
        var legs = (ScriptableLeggings)Show("TestLegs", "Leggings", "Legs1");
        var folder = FolderOf<LeggingsItemFolder>(legs);
        // The leggings' folder is set up again so its param file is watched.
        Watch(() => ItemFolder.Setup(folder, folder._contentPack, folder._directoryInfo));
        // Rings is a library texture no item names before this edit.
        Overwrite(Path.Combine(folder._directoryInfo.FullName, "legs.txthb"),
            """{"_itemName": "TestLegs", "_legPieceRender_01": "legCuffs_00", "_legPieceTexture_02": "#local#-Tex-Sub-Rings"}"""u8.ToArray());
        // The edit gives the leggings a second leg piece texture.
        Assert.True(EngineHost.RunUntil(() => legs._legPieceTexture_02, 600));
        // Showing the item loads its texture files, so the new one gets its real size.
        Show("TestLegs", "Leggings", "Legs1");
        // The Rings texture in the Sub folder is 16 pixels wide.
        Assert.True(EngineHost.RunUntil(() => legs._legPieceTexture_02.width == 16, 100));
    }

    [Fact]
    public void EyesAreShownOnAModelOfTheirRaceUnderEveryStateName()
    {
        // The Chang eyes from the test pack have an index in the Chang eye list.
        Assert.True(PartDictionary.TryGetPartIndex(Kind.Eyes, RaceType.Chang, "TestPack-Chang-Eyes-ChangEyes", out int index));
        PlayerRaceModel model = null;
        EngineHost.Invoke(() =>
        {
            // A separate copy of the Chang race model is made and shown, apart from the player's.
            model = UnityEngine.Object.Instantiate(GameManager.Locate_PlayerRace("Chang")._raceModel).GetComponent<PlayerRaceModel>();
            model.gameObject.SetActive(true);
            model._setEyeIndex = index;
            model._blinkTimer = 1f; // between blinks, so the eyes are open
            model.Apply_CharacterDisplay();
        });
        GameLauncher.Frames(5);
        try
        {
            EyeTextureGroup eyes = model._scriptablePlayerRace._eyeTextures[index];
            // Open eyes put the centre texture on the face's first material.
            Assert.Same(eyes._center, model._faceMesh.materials[0].mainTexture);
            // Each of the eight eye states gets an 8-pixel texture from the pack.
            Assert.All(new[] { eyes._center, eyes._closed, eyes._pissed, eyes._hurt, eyes._left, eyes._right, eyes._up, eyes._down }, t => Assert.Equal(8, t.width));
        }
        finally { UnityEngine.Object.Destroy(model.gameObject); }
    }

    [Fact]
    public void BrokenPngsAreRefusedUntilReplaced()
    {
        Assert.True(TextureFile.TryGetTextureFile("TestPack-Tex-Tiny", null, out TextureFile tiny));
        Assert.True(TextureFile.TryGetTextureFile("TestPack-Tex-Fake", null, out TextureFile fake));
        // Tiny is created and loaded; Fake is only loaded; five frames let both loads run.
        string log = Logged(() => { EngineHost.Invoke(() => { tiny.CreateTexture(false); _ = tiny.LoadTexture(); _ = fake.LoadTexture(); }); GameLauncher.Frames(5); });
        Assert.Contains("[InvalidPNG] File is too small to be a valid PNG! File: ", log);
        Assert.Contains("[NotTruePNG] Image is not actually a PNG", log);
        // Both are marked as not PNG and neither counts as loaded.
        Assert.True(tiny._notPNG && fake._notPNG && !tiny._loaded && !fake._loaded);

        // A good PNG written over the refused one is read at the next /hb reload of its changed folder.
        Overwrite(Path.Combine(PackDir, "Texture", "Tiny.png"), TestPacks.Png(16, 16));
        // The folder's write time is set a minute ahead so /hb reload treats it as changed.
        Directory.SetLastWriteTime(Path.Combine(PackDir, "Texture"), DateTime.Now.AddMinutes(1));
        game.Type("/hb reload");
        // Waits up to 100 frames for the good 16-pixel image to replace the refused one.
        Assert.True(EngineHost.RunUntil(() => Tex("TestPack-Tex-Tiny").width == 16, 100));
    }

    [Fact]
    public void AllRacesPartsReachEachRaceAndDuplicateItemNamesAreRefused()
    {
        foreach (RaceType race in PartFolder._races)
        {
            // The all-races mouth reaches every race except Kubold.
            Assert.Equal(race != RaceType.Kubold, PartDictionary.TryGetPartIndex(Kind.Mouth, race, "TestPack-HB_ALLRACES-Mouth-Mouth1", out _));
            // Race-specific eyes reach only their own race.
            Assert.Equal(race == RaceType.Chang, PartDictionary.TryGetPartIndex(Kind.Eyes, race, "TestPack-Chang-Eyes-ChangEyes", out _));
        }
        const string key = "TestTrade-TestPack-TradeItem-Trade1";
        // A second item with the same key is refused with a warning.
        Assert.Contains(game.Lines(BepInEx.Logging.LogLevel.Warning), l => l.StartsWith(key + " - Failed to add to cachedScriptableItems!"));
        // The all-items pack holds that key only once.
        Assert.Single(ContentLoader._current._allItemsPack.GetItems(), i => i._shopkeepItem._itemNameTag == key);
    }
}
