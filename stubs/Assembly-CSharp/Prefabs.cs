// Stand-in for the game's prefabs and scene layouts (Assembly-CSharp): blank models, player, NPCs and UI as the game holds them.
using System;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>What differs between the races' models.</summary>
public sealed class RaceLayout
{
    public string _name, _folder;
    public string[] _hairs, _horns, _tails, _ears;
    public int _miscSkinned, _bodyMats = 4, _armMats = 1, _feetMats = 1, _hairMats = 1;
}

public static class GamePrefabs
{
    private static Material[] Mats(string name, int count)
    {
        var mats = new Material[count];
        for (int i = 0; i < count; i++) mats[i] = new Material(Shader.Find("Standard")) { name = $"{name}_mat{i:00}" };
        return mats;
    }

    public static Transform Node(string name, Transform parent)
    {
        var go = new GameObject(name);
        if (parent) go.transform.SetParent(parent, false);
        return go.transform;
    }

    /// <summary>The last of a chain of nodes named by a slash path, made where missing.</summary>
    public static Transform Path(Transform parent, string path)
    {
        foreach (string part in path.Split('/')) parent = parent.Find(part) ?? Node(part, parent);
        return parent;
    }

    public static Mesh BlankMesh(string name) => new() { name = name };

    public static SkinnedMeshRenderer Skinned(Transform parent, string name, int mats = 1, Mesh mesh = null)
    {
        var r = Node(name, parent).gameObject.AddComponent<SkinnedMeshRenderer>();
        r.sharedMaterials = Mats(name, mats);
        r.sharedMesh = mesh;
        return r;
    }

    public static MeshRenderer Static(Transform parent, string name, Mesh mesh = null, int mats = 1)
    {
        GameObject go = Node(name, parent).gameObject;
        go.AddComponent<MeshFilter>().sharedMesh = mesh;
        var r = go.AddComponent<MeshRenderer>();
        r.sharedMaterials = Mats(name, mats);
        return r;
    }

    /// <summary>A jiggle bone (with an end bone) and its DynamicBone on the owner.</summary>
    private static DynamicBone Jiggle(GameObject owner, Transform parent, string bone)
    {
        var b = owner.AddComponent<DynamicBone>();
        b.m_Root = Path(parent, bone);
        Node(bone + "_end", b.m_Root);
        return b;
    }

    /// <summary>A part display under a container: a root with a jiggle bone and a skinned mesh child.</summary>
    private static SkinnedMeshRenderer Part(Transform container, string name, bool animated)
    {
        Transform root = Node(name, container);
        if (animated) root.gameObject.AddComponent<Animator>();
        Jiggle(root.gameObject, root, "bone");
        return Skinned(root, "mesh", 1, BlankMesh(name));
    }

    /// <summary>An inactive race model as its prefab (or a menu's scene copy under a parent) holds it.</summary>
    public static GameObject RaceModel(RaceLayout l, ScriptablePlayerRace race, Transform parent = null)
    {
        var root = new GameObject($"_raceModel_{l._name.ToLowerInvariant()}");
        root.SetActive(false);
        if (parent) root.transform.SetParent(parent, false);
        else UnityEngine.Object.DontDestroyOnLoad(root);
        Transform t = root.transform;
        var m = root.AddComponent<PlayerRaceModel>();
        var e = root.AddComponent<RaceModelEquipDisplay>();
        root.AddComponent<PlayerModelAnimManager>();
        m._raceAnimator = root.AddComponent<Animator>();
        m._scriptablePlayerRace = race;
        m._equipDisplay = e;
        e._playerRaceModel = m;

        m._armatureTransform = Node("Armature", t);
        Transform hip = Path(m._armatureTransform, "root/masterBone/hipCtrl");
        Path(hip, "thigh.l/leg.l/foot.l");
        Path(hip, "thigh.r/leg.r/foot.r");
        Transform chest = Path(hip, "spine/chest");
        m._headBoneTransform = Path(chest, "neck/head");
        m._leftHandBone = Path(chest, "shoulder.l/arm.l/hand.l");
        m._rightHandBone = Path(chest, "shoulder.r/arm.r/hand.r");
        m._boobDynamicBones = new[] { Jiggle(root, chest, "boob.l"), Jiggle(root, chest, "boob.r") };
        m._assDynamicBones = new[] { Jiggle(root, hip, "butt.l"), Jiggle(root, hip, "butt.r") };
        m._bellyDynamicBone = new[] { Jiggle(root, hip, "belly") };

        m._baseBodyMesh = Skinned(t, "_body", l._bodyMats, BlankMesh(l._name + "_body"));
        m._baseArmMesh = Skinned(t, "_arms", l._armMats, BlankMesh(l._name + "_arms"));
        m._baseFeetMesh = Skinned(t, "_feet", l._feetMats, BlankMesh(l._name + "_feet"));
        m._baseBoobMesh = Skinned(t, "_boobs", 1, BlankMesh(l._name + "_boobs"));
        m._faceMesh = Skinned(t, "_face", 2, BlankMesh(l._name + "_face"));
        m._baseHeadMaterial = m._baseBodyMesh.sharedMaterials[0];
        m._hairStyleMeshRenderer = Static(m._headBoneTransform, "_hairStyle", null, l._hairMats);
        m._hairStyleMeshFilter = m._hairStyleMeshRenderer.GetComponent<MeshFilter>();

        m._miscDisplayContainer = Node("_miscDisplayContainer", m._headBoneTransform);
        var misc = new List<MeshRenderer>();
        var skinnedMisc = new List<SkinnedMeshRenderer>();
        if (l._miscSkinned > 0)
            for (int i = 0; i < l._miscSkinned; i++) skinnedMisc.Add(Skinned(m._miscDisplayContainer, $"_miscDisplay_{i:00}", 1, BlankMesh($"{l._name}_misc{i:00}")));
        else
        {
            misc.Add(Static(m._miscDisplayContainer, "_empty"));
            foreach (string horn in l._horns) misc.Add(Static(m._miscDisplayContainer, horn, GameAssets.Mesh(horn)));
        }
        m._cachedMiscDisplays = misc.ToArray();
        m._cachedSkinnedMiscDisplays = skinnedMisc.ToArray();

        m._tailDisplayContainer = Node("_tailDisplayContainer", hip);
        m._cachedTails = Array.ConvertAll(l._tails, n => Part(m._tailDisplayContainer, n, true));
        m._earDisplayContainer = Node("_earDisplayContainer", m._headBoneTransform);
        m._cachedEarDisplays = Array.ConvertAll(l._ears, n => Part(m._earDisplayContainer, n, false));

        Transform armor = Node("_armorDisplay", t);
        e._armorBodyMesh = Skinned(armor, "_armorBody", l._bodyMats);
        e._armorArmMesh = Skinned(armor, "_armorArms", l._armMats);
        e._armorBoobMesh = Skinned(armor, "_armorBoobs");
        e._armorFeetMesh = Skinned(armor, "_armorFeet", l._feetMats);
        e._armorFeetMats = e._armorFeetMesh.sharedMaterials;
        e._helmRender = Static(m._headBoneTransform, "_helmDisplay");
        e._helmFilter = e._helmRender.GetComponent<MeshFilter>();
        e._neckCollarRender = Static(chest, "_neckCollarDisplay");
        e._capeMeshRender = Skinned(armor, "_capeDisplay");
        Transform cape = Path(chest, "capeRoot");
        e._capeMeshRender.rootBone = Jiggle(cape.gameObject, chest, "capeRoot").m_Root;
        e._chestPieceMeshRender = Skinned(armor, "_chestPieceDisplay");
        e._chestPieceHipMeshRender = Skinned(armor, "_chestPieceHipDisplay");
        e._chestPieceLegRender = Skinned(armor, "_chestPieceLegDisplay");
        e._robeSkirtMeshRender = Skinned(armor, "_robeSkirtDisplay");
        e._armCuffMeshRender = Skinned(armor, "_armCuffDisplay");
        e._legPieceMeshRender_01 = Skinned(armor, "_legPieceDisplay_01");
        e._legPieceMeshRender_02 = Skinned(armor, "_legPieceDisplay_02");
        e._legPieceMeshRender_03 = Skinned(armor, "_legPieceDisplay_03");
        e._legPieceMeshRender_04 = Skinned(armor, "_legPieceDisplay_04");
        e._shoulderpadRenders = new[] { Static(chest.Find("shoulder.l"), "_shoulderpad_l"), Static(chest.Find("shoulder.r"), "_shoulderpad_r") };
        e._shoulderpadFilters = Array.ConvertAll(e._shoulderpadRenders, r => r.GetComponent<MeshFilter>());
        e._leftHandWeaponRender = Static(m._leftHandBone, "_weaponDisplay_l");
        e._rightHandWeaponRender = Static(m._rightHandBone, "_weaponDisplay_r");
        Transform back = Node("_backWeapons", chest);
        e._backWeaponRenders = new MeshRenderer[4];
        e._backWeaponGlowFilters = new MeshFilter[4];
        for (int i = 0; i < 4; i++)
        {
            e._backWeaponRenders[i] = Static(back, $"_backWeapon_{i:00}");
            e._backWeaponGlowFilters[i] = Static(e._backWeaponRenders[i].transform, "_glow").GetComponent<MeshFilter>();
        }
        e._backWeaponFilters = Array.ConvertAll(e._backWeaponRenders, r => r.GetComponent<MeshFilter>());
        e._takenOutShieldRender = Static(m._leftHandBone, "_shieldDisplay");
        e._putAwayShieldRender = Static(back, "_shieldDisplay_back");
        e._putAwayShieldGlowRender = Static(e._putAwayShieldRender.transform, "_glow");
        return root;
    }

    /// <summary>A spawned player with the parts its prefab has, active and awake.</summary>
    public static Player Player(string nickname, string steamId, bool local, Vector3 position)
    {
        var go = new GameObject($"_player({nickname})");
        go.SetActive(false);
        go.transform.position = position;
        var identity = go.AddComponent<NetworkIdentity>();
        // Mirror lets only its own networking code set isLocalPlayer and isOwned, and only once
        // the object is spawned. Here they are set by hand while the object is still inactive, so
        // the parts' Awake methods see them when the object is activated below.
        identity.isLocalPlayer = local;
        identity.isOwned = local;
        go.AddComponent<CharacterController>();
        AudioSource combat = go.AddComponent<AudioSource>(), general = go.AddComponent<AudioSource>();
        Player player = go.AddComponent<Player>();
        foreach (Type type in new[] { typeof(PlayerMove), typeof(PlayerVisual), typeof(PlayerSound), typeof(PlayerCombat), typeof(PlayerCasting),
            typeof(PlayerStats), typeof(PlayerPvp), typeof(PlayerInteract), typeof(PlayerInventory), typeof(PlayerEquipment),
            typeof(PlayerProfession), typeof(PlayerQuesting), typeof(ChatBehaviour), typeof(StatusEntity), typeof(ProfileDataSender) })
            go.AddComponent(type);
        PlayerSound sound = go.GetComponent<PlayerSound>();
        sound._aSrcCombat = combat;
        sound._aSrcGeneral = general;
        sound._portalInteract = GameAssets.Clip("_portalInteract");
        sound._sheatheWeapon = GameAssets.Clip("_sheatheWeapon");
        ChatBehaviour chat = go.GetComponent<ChatBehaviour>();
        chat.aSrc = general;
        chat._focusInputSfx = GameAssets.Clip("_focusInput");
        chat._chatBubbleObject = Node("_chatBubble", go.transform).gameObject;
        chat._chatBubbleObject.SetActive(false);
        go.GetComponent<PlayerVisual>()._shadowProjectionObject = Node("_shadowProjection", go.transform).gameObject;
        player._nameTagObject = Node("_nameTag", go.transform).gameObject;
        player._nickname = nickname;
        player.Network_steamID = steamId;
        go.SetActive(true);
        return player;
    }

    /// <summary>An NPC in the world: the net NPC, its dialog trigger and colliders, as the NPC prefabs hold them.</summary>
    public static NetNPC Npc(string name, ScriptableDialogData dialog, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        go.AddComponent<CapsuleCollider>();
        Node("_jumpOffCollider", go.transform).gameObject.AddComponent<CapsuleCollider>();
        Node("_collider", go.transform).gameObject.AddComponent<CapsuleCollider>();
        var npc = go.AddComponent<NetNPC>();
        Transform trigger = Node("_dialogTrigger", go.transform);
        npc._dialogTrigger = trigger.gameObject.AddComponent<DialogTrigger>();
        npc._dialogTrigger._scriptDialogData = dialog;
        npc._dialogTrigger._nameTagRenderer = Static(trigger, "_nameTag");
        npc._dialogTrigger._voxAsrc = go.AddComponent<AudioSource>();
        return npc;
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        Text t = Node(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Button Button(Transform parent, string name, string label)
    {
        Button b = Node(name, parent).gameObject.AddComponent<Button>();
        Text(b.transform, "_text", label);
        return b;
    }

    public static Slider Slider(Transform parent, string name, float min, float max, float value)
    {
        Slider s = Node(name, parent).gameObject.AddComponent<Slider>();
        (s.minValue, s.maxValue, s.value) = (min, max, value);
        return s;
    }

    /// <summary>A toggle with its background (holding the checkmark) and label children.</summary>
    public static Toggle Toggle(Transform parent, string name, string label)
    {
        Toggle t = Node(name, parent).gameObject.AddComponent<Toggle>();
        Image background = Node("Background", t.transform).gameObject.AddComponent<Image>();
        Node("Checkmark", background.transform).gameObject.AddComponent<Image>();
        Text(t.transform, "Label", label);
        return t;
    }

    /// <summary>The sliders, part labels and toggles of the creator or the vanity mirror under a root.</summary>
    public static void Customizer(CharacterCustomizer c, Transform root, bool withDye)
    {
        Text(Path(root, "_customizer_color/_dolly_bodyColor"), "_characterButtonSelector", "Skin");
        Transform head = Path(root, "_customizer_head/_dolly_headCustomizer");
        foreach (string part in new[] { "eyes", "mouth", "hairStyle", "misc", "ears" }) Text(head, "_characterButtons_" + part, part);
        Text(Path(root, "_customizer_body/_dolly_bodyCustomizer"), "_characterButtonSelector_tail", "Tail");
        if (withDye) Text(Path(root, "_customizer_trait/_dolly_traitCustomizer/_selector_gearDye"), "_text_gearDye", "Dye");
        Transform body = Path(root, "_customizer_body/_dolly_bodySliders");
        c._bodySlider_chestSize = Slider(body, "_slider_chestSize", 0f, 100f, 0f);
        c._bodySlider_bottomWidth = Slider(body, "_slider_bottomWidth", 0f, 100f, 0f);
        c._bodySlider_bellySize = Slider(body, "_slider_bellySize", 0f, 100f, 0f);
        c._bodySlider_armWidth = Slider(body, "_slider_armWidth", 0f, 100f, 0f);
        c._bodySlider_height = Slider(body, "_slider_height", 0.85f, 1.1f, 1f);
        c._bodySlider_width = Slider(body, "_slider_width", 0.85f, 1.15f, 1f);
        Transform headSliders = Path(root, "_customizer_head/_dolly_headSliders");
        c._headSlider_headWidth = Slider(headSliders, "_slider_headWidth", 0f, 100f, 0f);
        Text(headSliders, "_tag", "Head");
        c._headSlider_muzzle = Slider(headSliders, "_slider_muzzle", 0f, 100f, 0f);
        c._voicePitchSlider = Slider(headSliders, "_slider_voicePitch", 0.8f, 1.2f, 1f);
        Transform color = Path(root, "_customizer_color/_dolly_colorSliders");
        Slider[] Colors(string prefix) => new[] { Slider(color, prefix + "Hue", -0.5f, 0.5f, 0f), Slider(color, prefix + "Saturation", 0f, 2f, 1f),
            Slider(color, prefix + "Brightness", -0.5f, 0.5f, 0f), Slider(color, prefix + "Contrast", 0f, 2f, 1f) };
        Slider[] s = Colors("_body");
        (c._hueSlider, c._saturationSlider, c._brightnessSlider, c._contrastSlider) = (s[0], s[1], s[2], s[3]);
        s = Colors("_hair");
        (c._hairHueSlider, c._hairSaturationSlider, c._hairBrightnessSlider, c._hairContrastSlider) = (s[0], s[1], s[2], s[3]);
        s = Colors("_misc");
        (c._miscHueSlider, c._miscSaturationSlider, c._miscBrightnessSlider, c._miscContrastSlider) = (s[0], s[1], s[2], s[3]);
        c._leftHandedToggle = Toggle(Path(root, "_customizer_trait"), "_toggle_leftHanded", "Left Handed");
        c._chestIcon = Node("_chestIcon", body).gameObject.AddComponent<Image>();
        c._boobIcoSprite = GameAssets.Icon("_boobIco");
        c._torsoIcoSprite = GameAssets.Icon("_torsoIco");
    }

    /// <summary>Race models for menus and previews, one per race, inactive, under a holder: scene copies, not prefab clones.</summary>
    public static PlayerRaceModel[] DisplayModels(Transform holder)
    {
        var models = new PlayerRaceModel[GameAssets._races.Length];
        for (int i = 0; i < models.Length; i++) models[i] = RaceModel(GameAssets._layouts[i], GameAssets._races[i], holder).GetComponent<PlayerRaceModel>();
        return models;
    }

    public static AudioMixer Mixer()
    {
        // Unity gives no way to construct an AudioMixer or to add groups to one at runtime,
        // because mixers are editor assets. Only this stub's imitation allows building one in
        // code.
        var mixer = new AudioMixer { name = "_masterMixer" };
        foreach (string group in new[] { "Music", "SFX", "Voice", "Ambience" }) mixer.AddGroup(group);
        return mixer;
    }
}
