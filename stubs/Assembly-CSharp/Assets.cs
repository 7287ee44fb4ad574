// Stand-in for the game's built-in assets (Assembly-CSharp): blank placeholders registered at the game's Resources paths.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameAssets
{
    private const string Player = "_graphic/_mesh/00_player/player_meshes/";
    private static readonly Dictionary<string, Mesh> _meshes = new(StringComparer.OrdinalIgnoreCase);
    public static ScriptablePlayerRace[] _races = Array.Empty<ScriptablePlayerRace>();
    public static bool _registered;

    private static string[] Names(string names) => names.Split(' ', StringSplitOptions.RemoveEmptyEntries);

    /// <summary>Races in the order of their folders; parts named as the models hold them.</summary>
    public static readonly RaceLayout[] _layouts =
    {
        new() { _name = "Imp", _folder = "imp", _hairs = Names("imp_hair00 imp_hair01 imp_hair02 imp_hair03 imp_hair04 imp_hair05 imp_hair06 imp_hair07 imp_spikeHair imp_bonbonHair imp_helmHair"),
            _horns = Names("imp_devilHorns imp_satyrHorns imp_stubHorns"), _tails = Names("_empty _impTail_impTail _impTail_sharkTail _impTail_sharkTail02"),
            _ears = Names("_impEar_DoppleEars _impEar_SpearEars _impEar_StubEars _impEar_ApeEars _impEar_finEars") },
        new() { _name = "Poon", _folder = "poon", _hairs = Names("poon_hair01 poon_hair02 poon_hair03 poon_hair04 poon_hair05 poon_hair06 poon_hair07 poon_hair08 poon_hair09 poon_hair10 poon_hair11 poon_hair12 poon_helmHair"),
            _horns = Names("poon_stagHorns poon_horns02 poon_horns03 poon_horns04 poon_horns05"), _tails = Names("_poonTail_poofTail _poonTail_foxTail _poonTail_poofTail02 _poonTail_catTail"),
            _ears = Names("_poonEar_PokkaEar _poonEar_BunwickEar _poonEar_BunwickEarLow _poonEar_FloppyEar _poonEar_NabbitEar _poonEar_LoppedEar _poonEar_GloatEar _poonEar_NekoEar _poonEar_VanillaEar _poonEar_NekoEar2") },
        new() { _name = "Kubold", _folder = "kobold", _hairs = Names("_koboldHair_01 _koboldHair_02 _koboldHair_03 _koboldHair_04 _koboldHair_05 _koboldHelmHair"),
            _horns = Names("_koboldHorns01 _koboldHorns02 _koboldHorns03 _koboldHorns04"),
            _tails = Names("_empty _koboldTail_dragon _koboldTail_stub _koboldTail_rigid _koboldTail_spike _koboldTail_dino _koboldTail_slender _koboldTail_smudragon"),
            _ears = Names("_ears_empty _koboldEars_crescentEars _koboldEars_longEars _koboldEars_bunnishEars _koboldEars_bunnishEars02 _koboldEars_NeedlerEars _koboldEars_frillEars"), _armMats = 2, _feetMats = 2 },
        new() { _name = "Byrdle", _folder = "byrdle", _hairs = Enumerable.Range(1, 18).Select(i => $"byrdle_hairstyle{i:00}").Append("byrdle_helmHair").ToArray(),
            _horns = Array.Empty<string>(), _miscSkinned = 3, _tails = Names("byrdle_tail01 byrdle_tail02 byrdle_tail03 byrdle_tail04"), _ears = Names("_byrdleEars"), _hairMats = 2 },
        new() { _name = "Chang", _folder = "chang", _hairs = Enumerable.Range(1, 10).Select(i => $"chang_hairStyle{i:00}").ToArray(), _horns = Array.Empty<string>(), _miscSkinned = 2,
            _tails = Names("changTail_ratTail changTail_squirrelTail changTail_hamsterTail changTail_chinchillaTail changTail_otterTail changTail_beaverTail"),
            _ears = Names("_changEars_stubby _changEars_mick _changEars_chin _changEars_bigMouse _changEars_juboba _changEars_wong _changEars_snug"), _bodyMats = 5, _armMats = 2 },
    };

    /// <summary>Meshes of creatures and NPCs the plugin borrows parts from: asset path, then mesh names.</summary>
    private static readonly (string path, string meshes)[] _borrowedMeshes =
    {
        ("_graphic/_mesh/01_creep/mouth/mouthenemy_fbx", "_mouthEnemy_hair"), ("_graphic/_mesh/01_creep/mouth/mouthenemy_alt00_fbx", "_mouthEnemy_alt00_hair"),
        ("_graphic/_mesh/02_friendlynpc/angela/angela_mesh", "angela_hairTuft angela_horns"), ("_graphic/_mesh/02_friendlynpc/rukkah/ruko_fbx", "_ruko_hair"),
        ("_graphic/_mesh/02_friendlynpc/sally/sally_fbx", "_sally_hair"), ("_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/_sallyworker_00", "_sallyworker00_hair"),
        ("_graphic/_mesh/02_friendlynpc/vivian/vivi_fbx", "_vivi_hair"), ("_graphic/_mesh/01_creep/lordboar/lordboar", "_lordBoar_horns"),
        ("_graphic/_mesh/01_creep/mekboar/mekboar_fbx", "mekboar_horn"), ("_graphic/_mesh/01_creep/moth/mothcreep_fbx", "_moth_horn"),
        ("_graphic/_mesh/01_creep/rageboar/rageboar_fbx", "rageBoar_horn"), ("_graphic/_mesh/01_creep/warboar/warboar_fbx", "warboar_horn"),
        ("_graphic/_mesh/01_creep/wizboar/wizboar", "wizboar_scepter"), ("_graphic/_mesh/02_friendlynpc/enok/enok_fbx", "_enok_horns"),
        (Player + "_armormeshes/_collars", "_collar_00"), (Player + "_armormeshes/_shoulderpads", "_shoulderPad_00"), (Player + "_armormeshes/_helms", "_helm_00"),
        (Player + "_armormeshes/_capes", "_cape_00"), ("_graphic/_mesh/03_item/03_shield", "_shield_00"), ("_graphic/_mesh/03_item/01_weapon", "_weapon_00"),
    };

    /// <summary>Textures the plugin's vanilla parts and beaks name by path.</summary>
    private static readonly string[] _textures = Names(
        Player + "_racemesh_byrdle/byrdlebeaktex_01 " + Player + "_racemesh_byrdle/byrdlebeaktex_02 " + Player + "_hairgradient " +
        Player + "_racemesh_kobold/_hairgradient_kubold " + Player + "_racemesh_chang/changtailtex_01 " +
        "_graphic/_mesh/01_creep/mouth/mouthenemy_tex01 _graphic/_mesh/01_creep/mouth/mouthenemy_tex02 _graphic/_mesh/02_friendlynpc/angela/angelatex_01 " +
        "_graphic/_mesh/02_friendlynpc/angela/blue3 _graphic/_mesh/02_friendlynpc/rukkah/rukotex00_00 _graphic/_mesh/02_friendlynpc/sally/sallytex_base " +
        "_graphic/_mesh/02_friendlynpc/sallyworkers/_sallyworker_00/sallyworkertex_00 _graphic/_mesh/02_friendlynpc/vivian/viktihairtex_00 " +
        "_graphic/_mesh/02_friendlynpc/sanctumorca/sanctumorcatex_01 _graphic/_mesh/02_friendlynpc/enok/enokredtex " +
        "_graphic/_mesh/01_creep/lordboar/_lordboar_tex_01 _graphic/_mesh/01_creep/mekboar/mekboartex_01 _graphic/_mesh/01_creep/moth/mothtexbase_00 " +
        "_graphic/_mesh/01_creep/rageboar/rageboar_tex00 _graphic/_mesh/01_creep/warboar/warboartex_axe00 _graphic/_mesh/01_creep/wizboar/wizboartex_01");

    private static readonly string[] _dyes = Names("Red Orange Lime Green Blue Cyan Yellow Brown Pink Purple White Grey Black");

    public static Mesh Mesh(string name)
    {
        if (!_meshes.TryGetValue(name, out Mesh mesh)) _meshes[name] = mesh = GamePrefabs.BlankMesh(name);
        return mesh;
    }

    public static Texture2D Tex(string name) => new(4, 4) { name = name };
    public static AudioClip Clip(string name) => AudioClip.Create(name, 4410, 1, 44100, false);
    public static Sprite Icon(string name) { Sprite s = Sprite.Create(Tex(name), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f)); s.name = name; return s; }

    private static T Asset<T>(string path, string name, Action<T> setup = null) where T : ScriptableObject
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        setup?.Invoke(asset);
        // Unity's own Resources cannot take new assets at run time: Load only finds assets built
        // into Resources folders. This stub's Register is what lets a later Load find each
        // placeholder at its folder, with any trailing slash dropped, plus its name. For example,
        // "_item/03_trade/" and "rock" give "_item/03_trade/rock".
        Resources.Register(path.TrimEnd('/') + "/" + name, asset);
        return asset;
    }

    private static T Item<T>(string path, string itemName, Action<T> setup = null) where T : ScriptableItem
        => Asset<T>(path, itemName.Replace(' ', '_').ToLowerInvariant(), i => { i._itemName = itemName; i._itemIcon = Icon(itemName + "_ico"); setup?.Invoke(i); });

    /// <summary>Registers every placeholder once.</summary>
    public static void Register()
    {
        if (_registered) return;
        _registered = true;
        Shader cutout = Shader.Find("unlit_coloradjust_cutout");
        Resources.Register("_graphic/_shader/unlit_coloradjust_cutout", cutout);
        foreach (string path in _textures) Resources.Register(path, Tex(path[(path.LastIndexOf('/') + 1)..]));
        foreach ((string path, string meshes) in _borrowedMeshes)
            foreach (string name in Names(meshes)) Resources.Register(path + "/" + name, Mesh(name));

        _races = new ScriptablePlayerRace[_layouts.Length];
        for (int i = 0; i < _layouts.Length; i++) _races[i] = Race(i + 1, _layouts[i]);

        string armor = Player + "_armormeshes/";
        foreach (string render in Names("hood robeSkirt armCuffs_00 armCuffs_01 armCuffs_02 chestMesh_00 hipMesh_00 legCuffs_00 legCuffs_01 chestTabard_00 chestTabard_01 belt_00"))
            Asset<ScriptableArmorRender>(armor + "_renders", "armorRender_" + render, r => r._raceArmorRenders = Array.ConvertAll(_races,
                race => new RaceArmorRender { _scriptableRace = race, _raceNameTag = race._raceName, _raceArmorMesh = Mesh($"{render}_{race._raceName}") }));

        string[] weaponTypes = Names("Unarmed Katars Scepter Bell Blade Mace Bow Shotgun Hammer Greatblade Polearm Volwhip");
        for (int i = 0; i < weaponTypes.Length; i++)
        {
            int index = i;
            Asset<ScriptableWeaponType>("_weapontype", "weaponType_" + weaponTypes[i].ToLowerInvariant(), t => { t._weaponTypeClassTag = weaponTypes[index]; t._backWeaponIndex = index % 4; });
        }
        foreach (string set in Names("scepter_normal_00 scepter_sapphite scepter_wizWand scepter_fire_00 scepter_fire_01 scepter_water_00 scepter_water_01 scepter_divaBaton scepter_voalstark scepter_shadow_00 scepter_shadow_01 gun_standard"))
            Asset<ScriptableWeaponProjectileSet>("_prefab/_entity/_projectile", "weaponProjectileSet_" + set);
        string[] elements = Names("normal fire water nature earth holy shadow");
        for (int i = 0; i < elements.Length; i++) Asset<ScriptableCombatElement>("_combatelement", $"{i}_combatelement_{elements[i]}");
        (string folder, string name, int id)[] conditions =
        {
            ("01_condition_fire", "burn", (int)ConditionType.Hot), ("00_condition_normal", "bleed", (int)ConditionType.Bleed),
            ("02_condition_water", "cold", (int)ConditionType.Cold), ("03_condition_nature", "poison", (int)ConditionType.Poison),
            ("00_condition_normal", "enfeeble", 10), ("06_condition_shadow", "hex", 11), ("02_condition_water", "icebind", 12), ("06_condition_shadow", "mire", 13),
        };
        foreach ((string folder, string name, int id) in conditions)
            Asset<ScriptableStatusCondition>("_generalconditions/" + folder, "(ailment) condition_" + name, c => { c._conditionID = id; c._conditionName = name; });

        Register_StatTables();
        var curves = Asset<ScriptableLogicCurveTable>("_prefab/_manager", "logiccurvetable_default");
        Asset<ScriptableStatLogics>("_prefab/_manager", "statlogics_default", s => s._logicCurveTable = curves);

        GameObject Effect(string path, string name)
        {
            var go = new GameObject(name);
            // Where Unity's Resources would hand back a prefab asset that is in no scene, an
            // inactive object kept across scene loads stands in for it here.
            go.SetActive(false);
            UnityEngine.Object.DontDestroyOnLoad(go);
            Resources.Register(path + "/" + name, go);
            return go;
        }
        Effect("_item/02_consumable/03_status", "_consumableEffect_healthConsumable");
        GameObject blackDye = Effect("_item/02_consumable/01_dye/_dyeeffects", "_consumableEffect_blackDye");
        Effect("_generalconditions/01_condition_fire", "_conditionEffect_burn");

        const string dyes = "_item/02_consumable/01_dye";
        for (int i = 0; i < _dyes.Length; i++)
        {
            float hue = i / (float)_dyes.Length - 0.5f;
            Item<ScriptableArmorDye>(dyes, _dyes[i] + " Dye", d =>
            {
                d._itemType = ItemType.Consumable;
                d._maxStackAmount = 99;
                d._vendorCost = 25;
                d._consumableObject = blackDye;
                d._dyeParams = new ColorAdjustShader_Profile { _hue = hue };
            });
        }
        const string helm = "_item/01_equipment/01_armor/00_helm", chest = "_item/01_equipment/01_armor/02_chest", legs = "_item/01_equipment/01_armor/03_legs";
        Item<ScriptableHelm>(helm, "Leather Cap", h => { h._itemType = ItemType.Gear; h._itemSortTag = SortTag.HELM; h._equipType = ItemEquipType.Armor; h._vendorCost = 40; });
        foreach (string top in new[] { "Necro Marrow", "Leather Top", "Sagecloth Top", "Aero Top", "Nutso Top" })
            Item<ScriptableChestpiece>(chest, top, c => { c._itemType = ItemType.Gear; c._itemSortTag = SortTag.ChestA; c._equipType = ItemEquipType.Armor; c._vendorCost = 40; });
        foreach (string bottom in new[] { "Necro Caustics", "Leather Britches", "Sagecloth Shorts", "Aero Pants", "Nutso Pants" })
            Item<ScriptableLeggings>(legs, bottom, l => { l._itemType = ItemType.Gear; l._itemSortTag = SortTag.Leggings; l._equipType = ItemEquipType.Armor; l._vendorCost = 40; });
        foreach (string trade in new[] { "Rock", "Illusion Stone" })
            Item<ScriptableTradeItem>("_item/03_trade", trade, t => { t._itemType = ItemType.Trade; t._maxStackAmount = 99; t._vendorCost = 1; });

        Asset<ScriptableMapData>("_mapdata", "mapData_sanctum", m => { m._mapName = "sanctum"; m._subScene = "Assets/Scenes/00_zone_forest/_zone00_sanctum.unity"; });
        Resources.Register("_graphic/_ui/_currencyBagIco", Icon("_currencyBagIco"));
        Register_Skrit();
        Register_Dialog("_prefab/_entity/_npc/_vanitymirror", "dialogData_vanityMirror", "Vanity Mirror", DialogUIPrompt._selection);
        Register_Dialog("_prefab/_entity/_worldportal", "dialogData_worldPortal", "World Portal", DialogUIPrompt._teleporter);
        Register_OrcaCivilian();
    }

    private static ScriptablePlayerRace Race(int number, RaceLayout l)
    {
        string folder = Player + "_racemesh_" + l._folder;
        string key = l._name.ToLowerInvariant();
        foreach (string horn in l._horns) Resources.Register(folder + "/_horns/" + horn, Mesh(horn));
        foreach (string hair in l._hairs) Resources.Register(folder + "/_hairstyles/" + hair, Mesh(hair));
        EyeTextureGroup Eyes(string n) => new() { _center = Tex(n + "_center"), _closed = Tex(n + "_closed"), _pissed = Tex(n + "_pissed"), _hurt = Tex(n + "_hurt"),
            _left = Tex(n + "_left"), _right = Tex(n + "_right"), _up = Tex(n + "_up"), _down = Tex(n + "_down") };
        SkinTextureGroup Skin(string n) => new() { _textureGroupTag = n, _headTexture = Tex(n + "_head"), _bodyTexture = Tex(n + "_body"), _legTexture = Tex(n + "_legs"),
            _earTexture = Tex(n + "_ears"), _hairTexture = Tex(n + "_hair"), _tailTexture = Tex(n + "_tail") };
        var race = Asset<ScriptablePlayerRace>($"_race/{number:00}_race_{key}", "playerrace_" + key, r =>
        {
            r._raceName = l._name;
            r._hairStyleMeshes = l._hairs.Where(h => !h.Contains("elmHair")).Select(Mesh).ToArray();
            r._eyeTextures = new[] { Eyes(key + "_eyes00"), Eyes(key + "_eyes01") };
            r._mouthTextures = new[] { new MouthTextureGroup { _closed = Tex(key + "_mouth00_closed"), _open = Tex(key + "_mouth00_open") },
                new MouthTextureGroup { _closed = Tex(key + "_mouth01_closed"), _open = Tex(key + "_mouth01_open") } };
            r._skinTextureGroups = new[] { Skin(key + "_skin00"), Skin(key + "_skin01") };
            r._disableEarSelector = r._disableMouthSelector = l._name == "Byrdle";
            r._useArmMaterialIndex_2 = l._armMats > 1;
            r._armMaterialIndex_2 = l._armMats - 1;
            r._useFeetMaterialIndex = l._feetMats > 1;
            r._feetMaterialIndex = l._feetMats - 1;
        });
        race._raceModel = GamePrefabs.RaceModel(l, race);
        return race;
    }

    private static void Register_StatTables()
    {
        const string armor = "_item/01_equipment/01_armor/", weapon = "_item/01_equipment/02_weapon/";
        string[] defensive = Names("defensive defensivedex defensiveevasion defensivehybrid defensivemind defensivestrength");
        (string folder, string prefix, string[] kinds)[] tables =
        {
            (armor + "01_cape/_stats_cape", "cape", defensive), (armor + "02_chest/_stats_chestpiece", "chestpiece", defensive),
            (armor + "03_legs/_stat_leggings", "leggings", defensive), (armor + "00_helm/_stats_helm", "helm", defensive),
            (armor + "04_shield/_stats_shield", "shield", Names("defensive dex health hybrid mind strength")),
            (armor + "05_trinket/_stat_trinket", "trinket", Names("defensive dex healthmana hybrid mind strength")),
            (weapon + "01_dexterity/_stats_dexterity_weapon", "weapon", Names("dex dexmind dexstam")),
            (weapon + "02_mind/_stats_mind_weapon", "weapon", Names("mind mindcrit minddex mindstam")),
            (weapon + "00_strength/_stats_strength_weapon", "weapon", Names("strength strengthcrit strengthdex strengthmind")),
        };
        foreach ((string folder, string prefix, string[] kinds) in tables)
            foreach (string kind in kinds) Asset<ScriptableItemStatTable>(folder, $"{prefix}_scriptableitemstattable_{kind}");
    }

    /// <summary>Skrit's dialog: a greeting offering the gamble shop or goodbye, and his gamble shopkeep.</summary>
    private static void Register_Skrit()
    {
        var gamble = ScriptableObject.CreateInstance<ScriptableShopkeep>();
        gamble.name = "shopkeep_skritGamble";
        gamble._shopName = "Skrit's Gamble";
        gamble._shopkeepItemTables = new[] { new ShopkeepItemTable { _shopkeepTableTag = "skritGamble", _levelRequirement = 1,
            _shopkeepItems = new[] { new ShopkeepItem { _itemNameTag = "Rock", _scriptItem = Resources.Load<ScriptableItem>("_item/03_trade/rock") } } } };
        Resources.Register("_prefab/_entity/_npc/_skrit/shopkeep_skritgamble", gamble);
        Asset<ScriptableDialogData>("_prefab/_entity/_npc/_skrit", "dialogData_skrit", d =>
        {
            d._nameTag = "Skrit";
            d._scriptableShopkeep = gamble;
            d._dialogBranches = new[]
            {
                new DialogBranch { _dialogIndexTag = "Skrit : Intro", dialogs = new[] { new Dialog { _dialogKey = "Skrit : Intro", _dialogInput = "...psst.",
                    _dialogSelections = new[] { new DialogSelection { _selectionCaption = "Gamble", _setDialogIndex = 1 }, new DialogSelection { _selectionCaption = "Bye", _setDialogIndex = -1 } } } } },
                new DialogBranch { _dialogIndexTag = "Skrit : Shop", dialogs = new[] { new Dialog { _dialogKey = "Skrit : Shop", _dialogInput = "Feeling lucky?", _dialogUI = DialogUIPrompt.Shop,
                    _dialogSelections = new[] { new DialogSelection { _selectionCaption = "Bye", _setDialogIndex = -1 } } } } },
            };
        });
    }

    /// <summary>A one-dialog data whose dialog opens a window (the mirror, the portal list).</summary>
    private static void Register_Dialog(string path, string name, string nameTag, DialogUIPrompt prompt)
        => Asset<ScriptableDialogData>(path, name, d => d._dialogBranches = new[] { new DialogBranch { _dialogIndexTag = nameTag, dialogs = new[]
            { new Dialog { _dialogKey = nameTag, _dialogInput = "...", _dialogUI = prompt, _dialogSelections = new[] { new DialogSelection { _selectionCaption = "Close", _setDialogIndex = -1 } } } } } });

    /// <summary>
    /// The blue sanctum civilian: root children npc, audio and four sound emotes; under npc chest,
    /// balls, ears, name, foreleg, particles, a rump-side bone and the scapula whose child's child
    /// is the tail root (middle, root, middle; the first middle holds the tail's bones and mesh).
    /// </summary>
    private static void Register_OrcaCivilian()
    {
        var civ = new GameObject("_npc_sanctumCivilian_blu");
        civ.SetActive(false);
        UnityEngine.Object.DontDestroyOnLoad(civ);
        civ.AddComponent<CharacterBlink>();
        Transform npc = GamePrefabs.Node("_npc", civ.transform);
        foreach (string n in Names("_audio _emote_00 _emote_01 _emote_02 _emote_03")) GamePrefabs.Node(n, civ.transform);
        foreach (string n in Names("_chest _balls _ears _nameTag _foreleg _particles _sexyTail")) GamePrefabs.Node(n, npc);
        Transform root = GamePrefabs.Path(npc, "_rScap/Rump/Root");
        Transform middle = GamePrefabs.Node("Tail_middle", root);
        GamePrefabs.Node("Tail_end", middle);
        GamePrefabs.Skinned(middle, "_orcaTail", 1, Mesh("_sanctumOrca_tail"));
        GamePrefabs.Node("Tail_fin", middle);
        GamePrefabs.Node("Root", root);
        GamePrefabs.Node("Tail_middle", root);
        Resources.Register("_prefab/_entity/_npc/_orcacivilian/_npc_sanctumcivilian_blu", civ);
    }
}
