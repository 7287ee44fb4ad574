/*
 * Writes the content packs that the content-pack tests load: one pack with a folder for each item
 * class and part kind plus shared asset files, a second pack that claims the same name, and a pack
 * placed under config/ContentPacks. Item and Part write a param file and colored PNGs into the
 * main pack, and the #local# references in the params name textures, meshes and sounds written
 * later in the same method. Glb builds the binary glTF meshes used by the mesh and armor-render
 * files.
 */
using System.IO;
using System.Linq;
using SharpGLTF.Schema2;

namespace Homebrewery.Tests;

/// <summary>
/// The content packs of the content-pack tests: "TestPack" with one folder of each item class and
/// part kind and one file of each asset kind, a second pack of the same name and a pack under
/// config/ContentPacks.
/// </summary>
internal static partial class TestPacks
{
    /// <summary>
    /// The pack name the tests expect; the main pack's info wraps part of it in bold tags, and the
    /// twin pack uses it plainly.
    /// </summary>
    internal const string Pack = "TestPack";

    static partial void ContentPacks(string root)
    {
        // The folder name differs from the pack's Name in HB_Info.json, so the tests can tell
        // folder and name apart.
        string pack = PackFolder(root, "HBTestPack");
        Write(Path.Combine(pack, "HB_Info.json"), """{"Name": "<b>Test</b>Pack", "ShopName": "Test Shop"}""");
        // Wraps the JSON fragment in braces as the param file and writes an 8×8 PNG for each
        // listed name in the same folder.
        void Item(string folder, string paramName, string json, params string[] pngs)
        {
            Write(Path.Combine(pack, folder, paramName), "{" + json + "}");
            foreach (string png in pngs) Write(Path.Combine(pack, folder, png + ".png"), Png(8, 8, 200, 40, 40));
        }
        // The helm uses a rarity word, a stat table name, a nested stat object, a vector, and mesh
        // references to the Cube file written below.
        Item("Helm/Helm1", "param.txt", """
            "_itemName": "TestHelm", "_itemDescription": "A helm.", "_itemRarity": "Rare", "_level": 40, "_statTable": "defensive",
            "_bonusStatArray": {"_maxHealth": 20, "_defense": 3}, "_blendHelmValue": 150, "_spin": {"x": 500, "y": 1, "z": 0},
            "_meshExtra": "#local#-Mesh-Cube", "_helmOverrideMesh": "#local#-Mesh-Cube", "_noFlip": true
            """, "icon", "_Armor", "extra");
        // Uses a param file name with a space and mixes "#local#" and "#LOCAL#"; "Tex-Missing"
        // names a texture no file in this pack provides.
        Item("Chestpiece/Chest1", "Chest1 params.txt", """
            "_itemName": "TestChest", "_neckCollarMesh": "warlockArmor_collar", "_chestRenderDisplay": "#local#-ArmorRender-Robe",
            "_chestRenderTexture": "#LOCAL#-Tex-Stripes", "_robeSkirtTexture": "#local#-Tex-Missing",
            "_armCuffMeshDisplayType": 2, "_armCuffMesh_LEFT": "#local#-Mesh-Cube"
            """, "icon", "armortex", "legoverlaytex", "neckcollar", "cuffleft");
        // The param file here has the .txthb extension instead of .txt.
        Item("Leggings/Legs1", "legs.txthb", """
            "_itemName": "TestLegs", "_legPieceRender_01": "legCuffs_00", "_ankleCuffMeshDisplayType": 2, "_ankleCuffMesh_LEFT": "#local#-Mesh-Cube"
            """, "icon", "armour", "legpiece_01", "cuffleft");
        Item("Cape/Cape1", "param.txt", """ "_itemName": "TestCape", "_keepTailUp": true """, "icon", "armor");
        Item("Ring/Ring1", "param.txt", """ "_itemName": "TestRing", "_itemRarity": "legendary", "_nameColor": "#FF0000" """, "icon");
        Item("Shield/Shield1", "param.txt", """ "_itemName": "TestShield", "_shieldMesh": "#local#-Mesh-Cube", "_shieldStowedMesh": "#local#-Mesh-Cube" """, "shield", "itemicon");
        Item("Weapon/Weapon1", "param.txt", """
            "_itemName": "TestSword", "weaponType": "Sword", "_weaponProjectileSet": "gun_00", "_scriptableCondition": "Bleed",
            "_chance": 0.5, "_bonusPower": 9, "_combatElement": 2, "_hitSound": "#local#-SFX-Ding", "_drawSound": "#local#-SFX-Ding",
            "_hitSoundVolume": 9, "_damageBonusRange": 2, "weaponMesh": "#local#-Mesh-Cube"
            """, "icon", "weapon");
        // A bow beside the sword, using the same projectile set.
        Item("Weapon/Bow1", "param.txt", """ "_itemName": "TestBow", "weaponType": "Bow", "_weaponProjectileSet": "gun_00" """, "icon", "weapon");
        // The potion has no PNGs and takes its icon from the shared PotionIcon texture.
        Item("Consumable/Potion1", "param.txt", """
            "_itemName": "TestPotion", "food": 0, "cooldown": 2, "usesound": "#local#-SFX-Long", "cond1name": "eyesclosed", "cond1duration": 0.2,
            "_iconTexture": "#local#-Tex-PotionIcon"
            """);
        Item("Dye/Dye1", "param.txt", """ "_itemName": "TestDye", "_dyeParams": {"_hue": 0.25, "_saturation": 1, "_contrast": 1} """, "icon");
        Item("TradeItem/Trade1", "param.txt", """ "_itemName": "TestTrade", "sortindex": 3 """, "icon");
        // A second trade item with no sort index.
        Item("TradeItem/Reload1", "param.txt", """ "_itemName": "TestReload" """, "icon");

        // Like Item, but an empty fragment writes no param file, so a part can consist of images
        // alone.
        void Part(string folder, string json, params string[] pngs)
        {
            if (json.Length > 0) Write(Path.Combine(pack, folder, "param.txt"), "{" + json + "}");
            foreach (string png in pngs) Write(Path.Combine(pack, folder, png + ".png"), Png(8, 8, 40, 200, 40));
        }
        // Parts under HB_ALLRACES apply to every race; those under a race name apply to that race
        // only.
        Part("Mouth/HB_ALLRACES/Mouth1", "", "closed", "opened");
        Part("Skin/Imp/Skin1", """ "_scroll": {"x": 0.5, "y": 0} """, "torso", "legs", "head", "hair", "tail", "ear");
        Part("Hair/Imp/Hair1", """ "_mesh": "#local#-Mesh-Cube", "_texture": "#local#-Tex-Stripes" """);
        Part("Ears/Imp/Ears1", """ "_mesh": "#local#-Mesh-Cube" """, "ears");
        Part("Misc/Imp/Horns1", """ "_mesh": "#local#-Mesh-Cube" """, "horns");
        Part("Tail/Imp/Tail1", """ "_mesh": "#local#-Mesh-Cube" """, "tail");
        // Ears and tails are set up per race model, so these are skipped as hair is (the start logs no error).
        Part("Ears/HB_ALLRACES/AllEars", """ "_mesh": "#local#-Mesh-Cube" """, "ears");
        Part("Tail/HB_ALLRACES/AllTail", """ "_mesh": "#local#-Mesh-Cube" """, "tail");
        // Eight eye images with no param file.
        Part("Eyes/Chang/ChangEyes", "", "center", "shut", "angry", "oof", "left", "right", "up", "down");

        Write(Path.Combine(pack, "Texture", "Stripes.png"), Png(16, 16, 0, 0, 255));
        Write(Path.Combine(pack, "Texture", "PotionIcon.png"), Png(16, 16, 255, 0, 255));
        Write(Path.Combine(pack, "Texture", "Sub", "Dots.png"), Png(16, 16, 0, 255, 0));
        Write(Path.Combine(pack, "Texture", "Sub", "Rings.png"), Png(16, 16, 255, 255, 0));
        // The first 40 bytes of a PNG, a file cut short.
        Write(Path.Combine(pack, "Texture", "Tiny.png"), Png(16, 16)[..40]);
        // 100 bytes of 0xFF, a file with a .png name and no PNG content.
        Write(Path.Combine(pack, "Texture", "Fake.png"), Enumerable.Repeat((byte)0xFF, 100).ToArray());
        Write(Path.Combine(pack, "Mesh", "Cube.glb"), Glb("Cube"));
        // One mesh for each of the five race names.
        Write(Path.Combine(pack, "ArmorRender", "Robe.glb"), Glb("Byrdle", "Chang", "Imp", "Kubold", "Poon"));
        // Copied from the Data folder next to the test assemblies.
        Write(Path.Combine(pack, "SFX", "Ding.ogg"), File.ReadAllBytes(Path.Combine(System.AppContext.BaseDirectory, "Data", "Ding.ogg")));
        Write(Path.Combine(pack, "SFX", "Long.mp3"), Mp3(200));

        // A second pack renamed to the same name: its item gets the same cache key.
        string twin = PackFolder(root, "HBTestPackTwin");
        // Only the name is given, so its Trade1 item gets the same cache key as the main pack's
        // Trade1.
        Write(Path.Combine(twin, "HB_Info.json"), """{"Name": "TestPack"}""");
        Write(Path.Combine(twin, "TradeItem", "Trade1", "param.txt"), """{"_itemName": "TestTrade"}""");
        // A pack installed under config/ContentPacks, with no HB_Info.json.
        Write(Path.Combine(root, "BepInEx", "config", "ContentPacks", "Config_Pack", "plugins", "HomebreweryFiles", "Ring", "Ring2", "param.txt"), """{"_itemName": "ConfigRing"}""");
    }

    /// <summary>A .glb with one one-triangle mesh per name, each on its own node.</summary>
    internal static byte[] Glb(params string[] meshes)
    {
        ModelRoot model = ModelRoot.CreateModel();
        // Three vertices of one triangle, nine floats, packed below into 36 bytes.
        float[] corners = [0, 0, 0, 1, 0, 0, 0, 1, 0];
        // Every mesh reads the same buffer view; only the accessors and meshes are created per
        // name.
        BufferView view = model.UseBufferView(corners.SelectMany(System.BitConverter.GetBytes).ToArray(), 0, null, 0, BufferMode.ARRAY_BUFFER);
        foreach (string name in meshes)
        {
            Accessor positions = model.CreateAccessor();
            // Reads three VEC3 positions from offset 0 of the shared view.
            positions.SetVertexData(view, 0, 3, new SharpGLTF.Memory.AttributeFormat(DimensionType.VEC3));
            Mesh mesh = model.CreateMesh(name);
            mesh.CreatePrimitive().SetVertexAccessor("POSITION", positions);
            // Each mesh is put on its own node in scene 0, named like the mesh.
            model.UseScene(0).CreateNode(name).Mesh = mesh;
        }
        // Serialised as a single binary glTF file.
        return model.WriteGLB().ToArray();
    }
}
