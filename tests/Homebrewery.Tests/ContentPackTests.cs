using System;
using System.IO;
using System.Linq;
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

[Collection("Game")]
public sealed class ContentPackTests(GameFixture game)
{
    private static string PackDir => TestPacks.PackFolder(GameFixture.Root, "HBTestPack");
    private static Player Me => Player._mainPlayer;

    /// <summary>A test pack item, shown with /hb show so its files load.</summary>
    private ScriptableItem Show(string name, string itemClass, string folder)
    {
        string key = $"{name}-{TestPacks.Pack}-{itemClass}-{folder}";
        Assert.Contains("shows off " + key, game.Type("/hb show " + key));
        GameLauncher.Frames(20);
        return GameManager._current._cachedScriptableItems[key];
    }

    private static T FolderOf<T>(ScriptableItem item) where T : ItemFolder
    {
        Assert.True(ItemFolder.TryGetCustomItemFolder(item.GetInstanceID(), out T folder));
        return folder;
    }

    private static Texture2D Tex(string asset)
    {
        Assert.True(TextureFile.TryGetTextureFile(asset, null, out TextureFile file));
        Assert.True(file.TryGetTexture(out Texture2D tex));
        return tex;
    }

    /// <summary>Logs at every level while the action runs; gives back the plugin lines it logged.</summary>
    private string Logged(Action action)
    {
        int level = MainConfig._current._logLevel.Value, count = game.Lines().Length;
        MainConfig._current._logLevel.Value = 0;
        try { action(); }
        finally { MainConfig._current._logLevel.Value = level; }
        return string.Join("\n", game.Lines().Skip(count));
    }

    [Fact]
    public void PacksAreFoundWithTheirInfoAndBecomeShops()
    {
        var shops = ContentLoader._current._modsWithItems;
        Assert.Equal("All Items", shops[0].Name);
        ContentPack test = shops.Single(p => p.ShopName == "Test Shop");
        Assert.Equal(TestPacks.Pack, test.Name);
        Assert.Equal(11, test.GetItemCount());
        Assert.Equal("Config Pack", shops.Single(p => p.Name == "Config_Pack").ShopName);
        Assert.Contains(shops, p => p.Name == "Atlyss" && p.GetItems().Length == 23);
        Assert.True(shops[0].GetItemCount() >= 13);
        Assert.True(SFXFile.TryGetSFXFile("Galrenex-Homebrewery-SFX-Phone-00", out _));

        var before = shops.ToList();
        MainConfig._current._condenseSmallMods.Value = 2;
        try
        {
            ContentLoader._current.SetupItemLists();
            ContentPack small = shops.Single(p => p.Name == "Small Mods");
            Assert.Contains(small.GetItems(), i => i._shopkeepItem._itemNameTag == "ConfigRing-Config_Pack-Ring-Ring2");
            Assert.DoesNotContain(shops, p => p.Name == "Config_Pack");
            Assert.Contains(test, shops);
        }
        finally
        {
            MainConfig._current._condenseSmallMods.Value = 0;
            shops.Clear();
            shops.AddRange(before);
        }
    }

    [Fact]
    public void ParamFilesAreFoundRenamedAndRead()
    {
        Assert.True(File.Exists(Path.Combine(PackDir, "Helm", "Helm1", "param.txthb")));
        Assert.False(File.Exists(Path.Combine(PackDir, "Helm", "Helm1", "param.txt")));
        Assert.True(File.Exists(Path.Combine(PackDir, "Chestpiece", "Chest1", "Chest1 params.txthb")));
        Assert.True(File.Exists(Path.Combine(PackDir, "Leggings", "Legs1", "legs.txthb")));
        Assert.Equal("A helm.\n<color=yellow>[TestPack]</color>", Show("TestHelm", "Helm", "Helm1")._itemDescription);
    }

    [Fact]
    public void BadParamFilesLeaveTheirItemsOut()
    {
        string dir = Path.Combine(GameFixture.Root, "BepInEx", "plugins", "HBBadPack", "HomebreweryFiles");
        TestPacks.Write(Path.Combine(dir, "TradeItem", "Broken", "param.txt"), "{ not json");
        TestPacks.Write(Path.Combine(dir, "TradeItem", "NoParam", "readme.txt"), "no param here");
        TestPacks.Write(Path.Combine(dir, "TradeItem", "Good", "param.txt"), """{"_itemName": "Fine"}""");
        ContentPack pack = ContentPack.Setup(new ContentPack(), "HBBadPack", new DirectoryInfo(dir));
        string log = Logged(() =>
        {
            EngineHost.Invoke(() => { pack.Initialise(); pack.InitItems(); });
            GameLauncher.Frames(10);
        });
        ContentLoader._current._modsWithItems.Remove(pack);
        Assert.Contains("[JSONError] HBBadPack : Broken => ", log);
        Assert.Contains("[NoParamFile] Could not find param file inside HBBadPack / NoParam", log);
        Assert.Equal(["Fine-HBBadPack-TradeItem-Good"], pack.GetItems().Select(i => i._shopkeepItem._itemNameTag));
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
        Assert.Equal(new Vector3(120, 1, 0), FolderOf<HelmItemFolder>(helm)._spin);
        Assert.NotEqual(EquipItemFolder.NothingStatTable, helm._statTable);
        Assert.Same(Tex("TestPack-Tex-Helm-Helm1-_Armor"), helm._armorTexture);
        Assert.Equal(8, helm._armorTexture.width);
        Assert.Equal(8, helm._itemIcon.texture.width);
    }

    [Fact]
    public void ChestpieceTakesTexturesByAliasAndByAssetName()
    {
        var chest = (ScriptableChestpiece)Show("TestChest", "Chestpiece", "Chest1");
        Assert.Equal(8, chest._armorTexture.width);
        Assert.Equal(8, chest._legOverlayTexture.width);
        Assert.Same(Tex("TestPack-Tex-Stripes"), chest._chestRenderTexture);
        Assert.Contains(game.Lines(), l => l.StartsWith("TestPack : Chest1 : Failed to find match for Texture String: TestPack-Tex-Missing"));
    }

    [Fact]
    public void LeggingsCapeAndRingAreBuilt()
    {
        var legs = (ScriptableLeggings)Show("TestLegs", "Leggings", "Legs1");
        Assert.Equal(8, legs._armorTexture.width);
        Assert.Equal(8, legs._legPieceTexture_01.width);
        var cape = (ScriptableCape)Show("TestCape", "Cape", "Cape1");
        Assert.True(FolderOf<CapeItemFolder>(cape)._keepTailUp);
        var ring = (ScriptableRing)Show("TestRing", "Ring", "Ring1");
        Assert.Equal(ItemRarity.Legendary, ring._itemRarity);
        Assert.False(ring._canDyeArmor);
    }

    [Fact]
    public void ShieldGetsItsMeshAndTexture()
    {
        var shield = (ScriptableShield)Show("TestShield", "Shield", "Shield1");
        Assert.Equal(8, shield._shieldTexture.width);
        Assert.Equal("TestPack-Mesh-Cube", shield._shieldMesh.name);
    }

    [Fact]
    public void WeaponResolvesTypeProjectilesConditionAndSounds()
    {
        var sword = (ScriptableWeapon)Show("TestSword", "Weapon", "Weapon1");
        var folder = FolderOf<WeaponItemFolder>(sword);
        Assert.Same(WeaponItemFolder._weaponTypes["Strength_Melee_1H0"], sword.weaponType);
        Assert.Equal("Bleed".ToLowerInvariant(), ((ScriptableStatusCondition)sword._weaponConditionSlot._scriptableCondition)._conditionName);
        Assert.Equal(0.12f, sword._weaponConditionSlot._chance);
        Assert.Equal(3, sword._weaponConditionSlot._conditionPower);
        Assert.Equal(3f, folder._hitSoundVolume);
        Assert.True(folder.TryGetAudioClip(SFXTarg._hitSound, out _));
        Assert.Same(SFXFile.NothingAudioClip, sword._uniqueWeaponTakeOutSfx);
        Assert.Equal("TestPack-Mesh-Cube", sword.weaponMesh.name);
        Assert.Equal(8, sword.weaponTexture.width);
        var bow = (ScriptableWeapon)Show("TestBow", "Weapon", "Bow1");
        Assert.Same(WeaponItemFolder._projectileSets["gun_standard"], bow._weaponProjectileSet);
    }

    [Fact]
    public void ConsumableCarriesItsEffectsAndSound()
    {
        var potion = (ScriptableStatusConsumable)Show("TestPotion", "Consumable", "Potion1");
        var folder = FolderOf<ConsumableItemFolder>(potion);
        Assert.Equal(CondType.Gash, folder._cond1ID);
        Assert.Equal(2f, potion._consumableCooldown);
        Assert.Equal(16, potion._itemIcon.texture.width);
        AudioSource source = CondEffectManager._local._audioSources[SFXTarg.usesound];
        int played = source.playedClips.Count;
        EngineHost.Invoke(() => potion.Use_Consumable(Me._statusEntity));
        GameLauncher.Frames(10);
        Assert.Equal("TestPack-SFX-Ding", source.playedClips.Skip(played).Single().name);
    }

    [Fact]
    public void DyeJoinsTheArmourDyes()
    {
        var dye = (ScriptableArmorDye)Show("TestDye", "Dye", "Dye1");
        Assert.Contains(dye, GameManager._current._statLogics._armorDyes);
        Assert.Equal(0.25f, dye._dyeParams._hue);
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
        PlayerAppearance_Profile old = ProfileDataManager._current._characterFile._appearanceProfile;
        EngineHost.Invoke(() =>
        {
            ProfileDataManager._current._characterFile._appearanceProfile = profile;
            ProfileDataManager._current.Save_ProfileData();
            Me._pVisual.Cmd_SendNew_PlayerAppearanceStruct(AppearanceConvert.ToStruct(profile));
        });
        GameLauncher.Frames(20);
        return old;
    }

    [Theory]
    [InlineData(nameof(Kind.Eyes), "HB_ALLRACES-Eyes-Eyes1")]
    [InlineData(nameof(Kind.Mouth), "HB_ALLRACES-Mouth-Mouth1")]
    [InlineData(nameof(Kind.Skin), "Imp-Skin-Skin1")]
    [InlineData(nameof(Kind.Hair), "Imp-Hair-Hair1")]
    [InlineData(nameof(Kind.Ears), "Imp-Ears-Ears1")]
    [InlineData(nameof(Kind.Misc), "Imp-Misc-Horns1")]
    [InlineData(nameof(Kind.Tail), "Imp-Tail-Tail1")]
    public void PartIsShownOnTheRaceModelWhenChosen(string part, string name)
    {
        Kind kind = Enum.Parse<Kind>(part);
        Assert.True(PartDictionary.TryGetPartIndex(kind, RaceType.Imp, TestPacks.Pack + "-" + name, out int index));
        PlayerAppearance_Profile profile = AppearanceConvert.ToProfile(AppearanceConvert.ToStruct(ProfileDataManager._current._characterFile._appearanceProfile));
        switch (kind)
        {
            case Kind.Eyes: profile._setEye = index; break;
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
            Texture face = model._faceMesh.materials[kind == Kind.Mouth ? 1 : 0].mainTexture;
            Mesh mesh = kind switch
            {
                Kind.Hair => model._hairStyleMeshFilter.sharedMesh,
                Kind.Ears => model._cachedEarDisplays[index].sharedMesh,
                Kind.Misc => model._cachedMiscDisplays[index].GetComponent<MeshFilter>().sharedMesh,
                Kind.Tail => model._cachedTails[index].sharedMesh,
                _ => null,
            };
            Texture shown = kind switch
            {
                Kind.Eyes or Kind.Mouth => face,
                Kind.Skin => model._baseBodyMesh.materials[model._scriptablePlayerRace._bodyMaterialIndex].mainTexture,
                Kind.Hair => model._hairStyleMeshRenderer.material.mainTexture,
                Kind.Ears => model._cachedEarDisplays[index].material.mainTexture,
                Kind.Misc => model._cachedMiscDisplays[index].material.mainTexture,
                _ => model._cachedTails[index].material.mainTexture,
            };
            Assert.Equal(kind == Kind.Hair ? 16 : 8, shown.width);
            if (mesh != null || kind is Kind.Hair or Kind.Ears or Kind.Misc or Kind.Tail)
                Assert.Equal("TestPack-Mesh-Cube", mesh.name);
        }
        finally { Appear(old); }
    }
}
