/*
 * Adds a save-file layer of appearance data on top of each character model: per-slot armor dyes,
 * custom helm, cape, chestpiece and leggings extras, stored part names, flip toggles, personal
 * proportion limits and blend-shape weights. A CharDisplayManager lives beside a PlayerRaceModel
 * and registers in a static list, so an armor change can be pushed to every model that caches that
 * same item, while static fields point at the local player, its inventory preview and the
 * character-creation model. The main player repeats most recolour, dye and slot calls on the
 * inventory preview, which gets the main model's save file once the asynchronous load finishes.
 * Gear is redrawn through the Refresh methods, whose recache flag decides whether an item that is
 * already cached is skipped. Update applies helm spin, skin scrolling, scaling and
 * character-creation state every frame.
 */
using Homebrewery.Code.Config;
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using UnityEngine;
using static Homebrewery.HB;
using HarmonyLib;
using BepInEx.Configuration;
using static Homebrewery.Code.Config.MainConfig;
using static Homebrewery.Code.Config.ConfigManager;
using static Homebrewery.Code.Component.CharGenDX;
using static Homebrewery.Code.Component.VanityMirrorDX;
using static Homebrewery.Code.Component.ContentLoader;
using Marioalexsan.AtlyssGLTF;

namespace Homebrewery.Code.Component;

/// <summary>
/// Requires a PlayerRaceModel on the same GameObject. Awake still fetches it and destroys this
/// component if that returns null.
/// </summary>
[RequireComponent(typeof(PlayerRaceModel))]
internal sealed class CharDisplayManager : MonoBehaviour
{
    /// <summary>
    /// Set by LoadMainPlayer to the manager it is given, before that manager's asynchronous save
    /// load has finished, so its save file may still be the previous one or missing for a while.
    /// </summary>
    internal static CharDisplayManager _local = null;
    /// <summary>
    /// Set by LinkInventoryChar only after the main player's load completes. Whenever it is
    /// non-null, the main player repeats recolours, dyes, uncaching and full slot refreshes on it.
    /// </summary>
    internal static CharDisplayManager _inventoryChar = null;
    /// <summary>
    /// Points at the creation display model while Update sees it with no main player. The same
    /// model clears it on any frame where that no longer holds.
    /// </summary>
    internal static CharDisplayManager _inCharGen = null;

    /// <summary>
    /// Holds every manager that got past the race lookup in Awake. OnDestroy removes it again, so
    /// CheckForArmorEquipped only visits live models.
    /// </summary>
    private static readonly List<CharDisplayManager> _charDisplayManagers = [];

    /// <summary>
    /// Animator bool that CapeTailMode sets for RefreshCape and SetTailMode; true puts the tail
    /// down.
    /// </summary>
    private static readonly int _capeTailModeHash = Animator.StringToHash("_capeTailMode");
    /// <summary>
    /// Shader property ID of the cutout threshold that Awake sets to 0.5 on the Imp body, arm and
    /// boob materials.
    /// </summary>
    private static readonly int _cutoff = Shader.PropertyToID("_Cutoff");
    /// <summary>
    /// True only for the model that LinkInventoryChar attaches as the inventory preview;
    /// SetInvDisplayScale returns at once on any other model.
    /// </summary>
    private bool _isInventoryChar;

    /// <summary>
    /// Local position of the left and right ankle cuff holders under each foot bone, per race.
    /// Awake reads this table and _ankleAnglerQ by _race for the five races listed. For Poon, the
    /// right side replaces the x value with its mirror.
    /// </summary>
    private static readonly Dictionary<RaceType, Vector3> _ankleAnglerP = new()
    {
        [RaceType.Byrdle] = new(0f, 0.0011f, 0.0011f),
        [RaceType.Chang] = new(0f, 0.0003f, 0.0006f),
        [RaceType.Imp] = new(0f, 0.0008f, 0.0011f),
        [RaceType.Kubold] = new(0f, 0f, 0.0013f),
        [RaceType.Poon] = new(-0.0005f, 0.0004f, 0.0017f),
    };

    /// <summary>
    /// Local rotation paired with _ankleAnglerP for the same ankle holders. Each race tilts only
    /// about x, plus the same 180 degree turn about z.
    /// </summary>
    private static readonly Dictionary<RaceType, Quaternion> _ankleAnglerQ = new()
    {
        [RaceType.Byrdle] = Quaternion.Euler(295f, 0f, 180f),
        [RaceType.Chang] = Quaternion.Euler(300f, 0f, 180f),
        [RaceType.Imp] = Quaternion.Euler(280f, 0f, 180f),
        [RaceType.Kubold] = Quaternion.Euler(300f, 0f, 180f),
        [RaceType.Poon] = Quaternion.Euler(285f, 0f, 180f),
    };

    /// <summary>
    /// Conditions that LoadLimits copies from the config into _limits: eleven shape and voice
    /// entries, then twelve colour entries. HeightWidthDepth is not listed, which is why
    /// ScaleLimitsCheck sends it to the Height range.
    /// </summary>
    private static readonly CondType[] _sliders =
    [
        CondType.Boobs,
        CondType.Butt,
        CondType.Belly,
        CondType.Arms,
        CondType.Torso,
        CondType.Muzzle,
        CondType.Height,
        CondType.Width,
        CondType.Head,
        CondType.Voice,
        CondType.Depth,
        CondType.BodyHue,
        CondType.BodySaturation,
        CondType.BodyBrightness,
        CondType.BodyContrast,
        CondType.HairHue,
        CondType.HairSaturation,
        CondType.HairBrightness,
        CondType.HairContrast,
        CondType.MiscHue,
        CondType.MiscSaturation,
        CondType.MiscBrightness,
        CondType.MiscContrast,
    ];

    /// <summary>
    /// Neutral colour profile with saturation and contrast at 1. It is used for the eyes and mouth
    /// of a fresh creation model and for the collar and shoulderpads of game chestpieces.
    /// </summary>
    internal static readonly ColorAdjustShader_Profile _defaultColorAdjust = new() { _saturation = 1f, _contrast = 1f };

    /// <summary>
    /// Gear slots whose dye is stored in the save file. The load paths and the creation-screen
    /// reset loop over these four to apply dyes.
    /// </summary>
    private static readonly Folder[] _itemSlots =
    [
        Folder.Helm,
        Folder.Cape,
        Folder.Chestpiece,
        Folder.Leggings,
    ];

    /// <summary>
    /// Part kinds whose chosen variant is stored by name in the save file and mapped back to an
    /// index by LoadPartMarkers. GetPartIndex, SetDisplayPartIndex and SetSavePartIndex handle
    /// exactly these seven and throw on any other folder.
    /// </summary>
    private static readonly Folder[] _partTypes =
    [
        Folder.Skin,
        Folder.Mouth,
        Folder.Eyes,
        Folder.Hair,
        Folder.Misc,
        Folder.Tail,
        Folder.Ears,
    ];

    // PlayerRaceModel
    internal static void CheckForArmorEquipped(ScriptableArmor armor)
    {
        // Compares the item by reference with the cached slot of the same armor type on each
        // registered model. A model caching a different helm is skipped; a match tears down and
        // reapplies that slot through the equip display.
        foreach (CharDisplayManager charDisplayManager in _charDisplayManagers)
        {
            if ((armor is ScriptableHelm && armor == charDisplayManager._cachedHelm) ||
                (armor is ScriptableCape && armor == charDisplayManager._cachedCape) ||
                (armor is ScriptableChestpiece && armor == charDisplayManager._cachedChest) ||
                (armor is ScriptableLeggings && armor == charDisplayManager._cachedLegs))
            {
                charDisplayManager.SuperRefreshGearSlot(armor);
            }
        }
    }

    /// <summary>
    /// The four cached fields hold the armor last accepted by the matching Refresh method, or null
    /// when the slot is empty. They feed redyeing, SuperRefreshAllSlots and BumpTimestamps. With
    /// recache true, a Refresh call given the same item returns after its resets and does nothing
    /// more.
    /// </summary>
    internal ScriptableCape _cachedCape;

    internal ScriptableHelm _cachedHelm;

    internal ScriptableChestpiece _cachedChest;

    internal ScriptableLeggings _cachedLegs;

    /// <summary>
    /// Euler rates in degrees per second that HelmSpin applies every frame. RefreshHelm sets them
    /// to zero for game helms and copies them from the folder for custom ones.
    /// </summary>
    private Vector3 _helmSpin;

    private Vector3 _helmSpinExtra;
    /// <summary>
    /// DynamicBone on the cape mesh's root bone, found in Awake. RefreshCape turns it off only for
    /// custom capes whose folder is marked no-jiggle.
    /// </summary>
    private DynamicBone _capeJiggleBone;
    /// <summary>
    /// Tracks whether the current chestpiece draws a robe skirt. When this goes from true to false,
    /// the cached leggings are rebuilt through SuperRefreshGearSlot, because RefreshLegs skips the
    /// upper leg dye while the skirt renderer is enabled.
    /// </summary>
    private bool _robeSkirt;

    /// <summary>
    /// Gates every Refresh method: while it is false they treat the slot as empty and clear its
    /// cache. It is set at the end of LocalCharacterLoad and OtherCharacterLoad, by
    /// LinkInventoryChar, and by Update for a main player whose save file already exists.
    /// </summary>
    internal bool _hasSaveFile;

    /// <summary>
    /// True while this model is the creation display with no main player. Update uses it to reset
    /// the save file and dyes only on the first such frame.
    /// </summary>
    internal bool _charGen;

    /// <summary>
    /// Min and max per condition, filled by LoadLimits and changed by SetYourLimits. GetAllLimits
    /// flattens the eleven shape and voice pairs into 22 floats, min before max, in the order
    /// Boobs, Butt, Belly, Arms, Torso, Muzzle, Height, Width, Head, Voice, Depth. Reading a
    /// condition before LoadLimits has run throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<CondType, Dictionary<MinMax, float>> _limits = [];

    /// <summary>
    /// Extra mesh holders built in Awake: the helm extra, two arm cuffs and two ankle cuffs. A key
    /// is added only when TryMakeMeshComps succeeds, and the Refresh methods read these keys
    /// directly.
    /// </summary>
    private readonly Dictionary<MeshTarg, MeshComps> _meshComps = [];

    /// <summary>
    /// Three hidden overlay copies each of the armor body, arm, boob and feet meshes, built by
    /// SkinOverlaysInit. Every weight refresh skips null entries, so these arrays may stay empty
    /// without harm.
    /// </summary>
    private readonly SkinnedMeshRenderer[] _skinOverlays_Body = new SkinnedMeshRenderer[3];
    private readonly SkinnedMeshRenderer[] _skinOverlays_Arms = new SkinnedMeshRenderer[3];
    private readonly SkinnedMeshRenderer[] _skinOverlays_Boobs = new SkinnedMeshRenderer[3];
    private readonly SkinnedMeshRenderer[] _skinOverlays_Feet = new SkinnedMeshRenderer[3];

    /// <summary>
    /// Material arrays read from the base renderers in Awake, so that per-frame scrolling and skin
    /// refreshes change these same instances without asking the renderer each time.
    /// </summary>
    private Material[] _faceMats;
    private Material[] _bodyMats;
    private Material[] _armMats;
    private Material[] _feetMats;

    internal PlayerRaceModel _playerRaceModel;
    internal RaceModelEquipDisplay _equipDisplay;
    private SaveFile _saveFile;

    internal bool _isMainPlayer;

    internal RaceType _race;

    /// <summary>
    /// Mirror scale for textures and part containers. Paired with _offsetX, a texture coordinate u
    /// becomes 1 - u, so 0.25 samples 0.75 and the flipped texture stays inside the 0 to 1 range.
    /// </summary>
    private static readonly Vector3 _flipX = new(-1f, 1f, 1f);
    private static readonly Vector2 _offsetX = new(1f, 0f);

    /// <summary>
    /// Original local scales of the misc, tail and ear containers. Each is captured on the first
    /// Refresh call while it still equals default, so a flip multiplies the original scale and
    /// never one that is already flipped.
    /// </summary>
    private Vector3 _miscContainerScale;
    private Vector3 _tailContainerScale;
    private Vector3 _earContainerScale;

    // PlayerRaceModel
    internal float[] GetAllLimits() =>
    [
        _limits[CondType.Boobs][MinMax.Min],
        _limits[CondType.Boobs][MinMax.Max],
        _limits[CondType.Butt][MinMax.Min],
        _limits[CondType.Butt][MinMax.Max],
        _limits[CondType.Belly][MinMax.Min],
        _limits[CondType.Belly][MinMax.Max],
        _limits[CondType.Arms][MinMax.Min],
        _limits[CondType.Arms][MinMax.Max],
        _limits[CondType.Torso][MinMax.Min],
        _limits[CondType.Torso][MinMax.Max],
        _limits[CondType.Muzzle][MinMax.Min],
        _limits[CondType.Muzzle][MinMax.Max],
        _limits[CondType.Height][MinMax.Min],
        _limits[CondType.Height][MinMax.Max],
        _limits[CondType.Width][MinMax.Min],
        _limits[CondType.Width][MinMax.Max],
        _limits[CondType.Head][MinMax.Min],
        _limits[CondType.Head][MinMax.Max],
        _limits[CondType.Voice][MinMax.Min],
        _limits[CondType.Voice][MinMax.Max],
        _limits[CondType.Depth][MinMax.Min],
        _limits[CondType.Depth][MinMax.Max]
    ];

    // PlayerRaceModel
    internal bool ScaleLimitsCheck(CondType id, float result)
    {
        // Returns true when the value falls outside the stored range, meaning it breaks the
        // limits. HeightWidthDepth has no entry of its own and is checked against Height. With
        // Height at 0.8 to 1.2, a result of 1.3 gives true and 1.0 gives false.
        return id == CondType.HeightWidthDepth ?
                _limits[CondType.Height][MinMax.Min] > result || result > _limits[CondType.Height][MinMax.Max] :
                _limits[id][MinMax.Min] > result || result > _limits[id][MinMax.Max];
    }

    // RaceDisplayDesignerMenu
    // RaceDisplayDesignerMenu.UpdatePlayer_YourLimits
    internal void SetYourLimits(CondType slider, float value, bool miniftrue, RaceType? race = null)
    {
        // miniftrue picks which end of the range is written.
        MinMax index = miniftrue ? MinMax.Min : MinMax.Max;
        // Another race's limits only go to its config entries.
        if ((race ?? _race) == _race) _limits[slider][index] = value;
        // Only the main player writes the value into the persistent config entry, keyed by the
        // given race or, when none is given, by its own race.
        if (_isMainPlayer) _yourLimitsBinds[race ?? _race][slider][index].Value = value;
    }

    // RaceDisplayDesignerMenu.UpdatePlayer_YourLimits
    internal string ReadYourLimits(CondType slider, RaceType race) => $"Min: {_yourLimitsBinds[race][slider][MinMax.Min].Value} / Max: {_yourLimitsBinds[race][slider][MinMax.Max].Value}";

    // RaceDisplayDesignerMenu.UpdatePlayer_Depth
    internal ref float GetDepth() => ref _saveFile._depth;

    // CharDesignerMenu
    // VanitySpawncar.Save
    internal float[] GetDyesIfNotDefault()
    { 
        // Folder.Dye sits at index 0 as a placeholder, so the loop starts at 1 and the stored slot
        // numbers run from 1 to 6. The result is a count followed by one six-value record per
        // changed slot: slot number, hue, saturation, brightness, contrast. With only the cape
        // changed to hue 0.5, the array is 1, 2, 0.5, 1, 0, 1.
        Folder[] parts = [Folder.Dye, Folder.Helm, Folder.Cape, Folder.Chestpiece, Folder.Leggings, Folder.Eyes, Folder.Mouth];
        List<float> floats = new(1) { 0f };
        for (int i = 1; i < parts.Length; i++)
        {
            ColorAdjustShader_Profile colAdjust = _saveFile.GetColourAdjust(parts[i]);
            // A profile with hue 0, saturation 1, brightness 0 and contrast 1 counts as undyed and
            // adds no record.
            if (colAdjust._hue == 0f && colAdjust._saturation == 1f && colAdjust._brightness == 0f && colAdjust._contrast == 1f) continue;
            floats[0]++;
            floats.Add(i);
            floats.Add(colAdjust._hue);
            floats.Add(colAdjust._saturation);
            floats.Add(colAdjust._brightness);
            floats.Add(colAdjust._contrast);
        }
        return [.. floats];
    }

    // CharDesignerMenu
    // VanitySpawncar.Save
    internal byte[] GetDyesIfNotDefaultBytes()
    {
        // Byte 0 counts the non-default slots. Each record adds the running count after
        // incrementing it, then sixteen bytes from BitConverter for hue, saturation, brightness
        // and contrast, in that order. With the helm and eyes changed, the result is 2, then 1 and
        // sixteen bytes, then 2 and sixteen bytes, 35 bytes in all.
        Folder[] parts = [Folder.Helm, Folder.Cape, Folder.Chestpiece, Folder.Leggings, Folder.Eyes, Folder.Mouth];
        List<byte> bytes = new(1) { 0 };
        for (int i = 0; i < parts.Length; i++)
        {
            ColorAdjustShader_Profile colAdjust = _saveFile.GetColourAdjust(parts[i]);
            if (colAdjust._hue == 0f && colAdjust._saturation == 1f && colAdjust._brightness == 0f && colAdjust._contrast == 1f) continue;
            bytes[0]++;
            bytes.Add(bytes[0]);
            List<byte> floatBytes = [];
            floatBytes.AddRange(BitConverter.GetBytes(colAdjust._hue));
            floatBytes.AddRange(BitConverter.GetBytes(colAdjust._saturation));
            floatBytes.AddRange(BitConverter.GetBytes(colAdjust._brightness));
            floatBytes.AddRange(BitConverter.GetBytes(colAdjust._contrast));
            byte[] floats = [.. floatBytes];
            if (BitConverter.IsLittleEndian)
            {
                floats[..4].Reverse();
                floats[4..8].Reverse();
                floats[8..12].Reverse();
                floats[12..16].Reverse();
            }
            bytes.AddRange(floats);
        }
        return [.. bytes];
    }

    // CharReInitDX
    // CharDesignerMenu
    // RaceDisplayDesignerMenu.DebugColorAdjustTestToggle
    internal void RecolourEyes(ColorAdjustShader_Profile colorAdjust = null)
    {
        // Given a profile, stores it in the save file first; given none, reapplies the stored one.
        // Either way, the material returned by _faceMesh.material receives the four shader values.
        if (colorAdjust != null) _saveFile.SetColourAdjust(Folder.Eyes, colorAdjust);
        else colorAdjust = _saveFile.GetColourAdjust(Folder.Eyes);
        SetColorAdjust(_playerRaceModel._faceMesh.material, colorAdjust);
        // The main player repeats the call on the inventory preview with the resolved profile, so
        // both models show the same eyes.
        if (_isMainPlayer && _inventoryChar) _inventoryChar.RecolourEyes(colorAdjust);
    }

    // CharReInitDX
    // CharDesignerMenu
    // RaceDisplayDesignerMenu.DebugColorAdjustTestToggle
    internal void RecolourMouth(ColorAdjustShader_Profile colorAdjust = null)
    {
        // Works like RecolourEyes on face material 1, the mouth. The material array is fetched,
        // one entry is changed and the array is assigned back to the renderer.
        if (colorAdjust != null) _saveFile.SetColourAdjust(Folder.Mouth, colorAdjust);
        else colorAdjust = _saveFile.GetColourAdjust(Folder.Mouth);
        Material[] faceMats = _playerRaceModel._faceMesh.materials;
        SetColorAdjust(faceMats[1], colorAdjust);
        _playerRaceModel._faceMesh.materials = faceMats;
        if (_isMainPlayer && _inventoryChar) _inventoryChar.RecolourMouth(colorAdjust);
    }

    // CharDesignerMenu
    // GearSlotMenu.ApplyButton
    // PlayerRaceModel.SetArmorDye
    // PlayerRaceModel.RefreshArmorDyeDisplay
    internal void SetSlotDye(Folder type, ColorAdjustShader_Profile colorAdjust = null)
    {
        // A null profile keeps the stored dye and only redraws the slot.
        if (colorAdjust != null) _saveFile.SetColourAdjust(type, colorAdjust);
        DyeGearSlot(type);
        if (_isMainPlayer && _inventoryChar) _inventoryChar.DyeGearSlot(type);
    }

    /// <summary>
    /// Redraws one slot with recache false, so the item already cached is processed again and picks
    /// up the new dye instead of being skipped. Folders other than the four gear slots do nothing.
    /// </summary>
    private void DyeGearSlot(Folder type)
    {
        switch (type)
        {
            case Folder.Helm:
                RefreshHelm(_cachedHelm, false);
                break;
            case Folder.Cape:
                RefreshCape(_cachedCape, false);
                break;
            case Folder.Chestpiece:
                RefreshChest(_cachedChest, false);
                break;
            case Folder.Leggings:
                RefreshLegs(_cachedLegs, false);
                break;
        }
    }

    // LoadPlayerVisual
    // PlayerRaceModel.Awake
    internal void UncacheAll()
    {
        // Helm and cape go through their Refresh methods with null, so hair, head texture, tail
        // mode and cape jiggle are reset. The chestpiece and leggings only drop their cached
        // reference here.
        RefreshHelm(null, true);
        RefreshCape(null, true);
        _cachedChest = null;
        _cachedLegs = null;
        if (_isMainPlayer && _inventoryChar) _inventoryChar.UncacheAll();
    }

    /// <summary>
    /// Writes hue, saturation, brightness and contrast to the shader properties named by
    /// PlayerRaceModel. Every dye and colour path in this class ends here.
    /// </summary>
    internal static void SetColorAdjust(Material mat, ColorAdjustShader_Profile profile)
    {
        mat.SetFloat(PlayerRaceModel._HUE, profile._hue);
        mat.SetFloat(PlayerRaceModel._SATURATION, profile._saturation);
        mat.SetFloat(PlayerRaceModel._BRIGHTNESS, profile._brightness);
        mat.SetFloat(PlayerRaceModel._CONTRAST, profile._contrast);
    }

    // PlayerVisual.OnStartClient
    // PlayerRaceModel.RefreshPlayerRaceModel
    internal void SuperRefreshAllSlots()
    {
        // A cached slot is fully rebuilt by the equip display. An empty slot is refreshed with
        // null, so leftover custom extras such as cuffs are culled and its cache stays cleared.
        if (_cachedHelm != null) SuperRefreshGearSlot(_cachedHelm);
        else RefreshHelm(null, true);
        if (_cachedCape != null) SuperRefreshGearSlot(_cachedCape);
        else RefreshCape(null, true);
        if (_cachedChest != null) SuperRefreshGearSlot(_cachedChest);
        else RefreshChest(null, true);
        if (_cachedLegs != null) SuperRefreshGearSlot(_cachedLegs);
        else RefreshLegs(null, true);
        if (_isMainPlayer && _inventoryChar) _inventoryChar.SuperRefreshAllSlots();
    }

    // ConsumableItem.ConsumableRoutine
    // PlayerRaceModel.RefreshPlayerRaceModel
    internal void SuperRefreshGearSlot(ScriptableArmor scriptableArmor)
    {
        // Logs and returns on null, so no slot display is removed without a replacement.
        if (scriptableArmor == null)
        {
            Log("SuperRefreshGearSlot was given a null!", Error);
            return;
        }
        // The matching slot's display is removed first. Then the equip display's buffer counter is
        // raised and _setToDisplay is set on its equipment before Apply_ArmorDisplay gets the same
        // item. Other armor types skip the removal but are still applied.
        switch (scriptableArmor)
        {
            case ScriptableHelm:
                _equipDisplay.Remove_HelmDisplay();
                break;
            case ScriptableCape:
                _equipDisplay.Remove_CapeDisplay();
                break;
            case ScriptableChestpiece:
                _equipDisplay.Remove_ChestPieceDisplay();
                break;
            case ScriptableLeggings:
                _equipDisplay.Remove_LeggingsDisplay();
                break;
        }
        _equipDisplay._displayBuffer++;
        if (_equipDisplay._pEquip) _equipDisplay._pEquip._setToDisplay = true;
        _equipDisplay.Apply_ArmorDisplay(scriptableArmor);
    }

    // CharDesignerMenu
    // RaceDisplayDesignerMenu
    // PlayerRaceModel.RefreshPlayerRaceModel
    internal void RefreshHelm(ScriptableArmor scriptableArmor, bool recache = true)
    {
        // Resets render queues and restores hair visibility and the head texture on every call,
        // before any early return, so removing a helm also undoes what an earlier custom helm
        // changed. A culled head gets Texture2D.blackTexture instead of the skin group's head
        // texture.
        _equipDisplay._helmRender.material.renderQueue = 2500;
        _meshComps[MeshTarg._meshExtra]._render.material.renderQueue = 2500;
        _playerRaceModel._hairStyleMeshRenderer.enabled = !_playerRaceModel._headCulled;
        _bodyMats[_playerRaceModel._scriptablePlayerRace._headMaterialIndex].mainTexture = _playerRaceModel._headCulled ? Texture2D.blackTexture : _playerRaceModel._scriptablePlayerRace._skinTextureGroups[_playerRaceModel._setTextureIndex]._headTexture;
        // No save file, no item or a non-helm item all clear the cache and stop after the resets.
        if (!_hasSaveFile || scriptableArmor == null || scriptableArmor is not ScriptableHelm scriptableHelm)
        {
            _cachedHelm = null;
            return;
        }
        // With recache true the same helm is skipped. DyeGearSlot and SetSlotDye pass false so a
        // new dye still lands.
        if (recache && _cachedHelm == scriptableHelm) return;
        _cachedHelm = scriptableHelm;
        // The stored helm dye is applied only when the item allows dyeing and has its own helm
        // render.
        if (scriptableHelm._canDyeArmor && scriptableHelm._helmRender) SetColorAdjust(_equipDisplay._helmRender.material, _saveFile.GetColourAdjust(Folder.Helm));
        // Custom items carry negative IDs. A game item stops any spin left from a custom helm and
        // hides the extra mesh.
        if (!scriptableHelm.IsIDNegative(out int ID))
        {
            _helmSpin = Vector3.zeroVector;
            _helmSpinExtra = Vector3.zeroVector;
            _meshComps[MeshTarg._meshExtra].Cull();
            return;
        }
        // A custom helm without a matching item folder keeps its cache entry but gets no spin,
        // flip or extra mesh changes here.
        if (ItemFolder.TryGetCustomItemFolder(ID, out HelmItemFolder helmFolder))
        {
            MeshComps extra = _meshComps[MeshTarg._meshExtra];
            bool flippedFilter = false;
            // Helms marked noFlip are flipped back on the x axis for left-handed characters.
            // Handedness comes from the live player's appearance in PlayerManagement and from the
            // selected profile's character file everywhere else.
            if (helmFolder._noFlip)
            {
                if
                (
                    (MainMenuManager._current._mainMenuCondition == MainMenuCondition.PlayerManagement && _equipDisplay._player._pVisual._playerAppearanceStruct._isLeftHanded) ||
                    (MainMenuManager._current._mainMenuCondition != MainMenuCondition.PlayerManagement && ProfileDataManager._current._characterFile._appearanceProfile._isLeftHanded)
                )
                {
                    // Only the x axis is made negative, so a repeat call leaves it flipped.
                    _equipDisplay._helmFilter.transform.localScale = new(-Mathf.Abs(_equipDisplay._helmFilter.transform.localScale.x), _equipDisplay._helmFilter.transform.localScale.y, _equipDisplay._helmFilter.transform.localScale.z);
                    flippedFilter = true;
                }
            }
            if (helmFolder._hideHair) _playerRaceModel._hairStyleMeshRenderer.enabled = false;
            // The spin rates are stored for HelmSpin, which applies them every frame.
            _helmSpin = helmFolder._spin;
            _helmSpinExtra = helmFolder._spinExtra;
            // The extra mesh is shown only when the folder supplies one. Its texture falls back to
            // the helm's main texture when the folder has none.
            if (helmFolder.TryGetMesh(MeshTarg._meshExtra, out Mesh extraMesh))
            {
                extra._filter.mesh = extraMesh;
                extra._render.material.mainTexture = helmFolder.TryGetTexture(out Texture2D extraTex) ? extraTex : _equipDisplay._helmRender.material.mainTexture;
                // A dyeable helm uses the stored helm dye. Otherwise the item's own colour
                // parameters keep the extra mesh in the same colours as the helm.
                if (scriptableHelm._canDyeArmor) SetColorAdjust(extra._render.material, _saveFile.GetColourAdjust(Folder.Helm));
                else SetColorAdjust(extra._render.material, scriptableHelm._colorAdjustParams);
                // When the folder has an armor render and Retrieve_RaceArmorRender returns an
                // entry for it, that entry places the extra mesh. Its x scale is mirrored when the
                // helm filter was flipped above, keeping both meshes on the same side. Without an
                // armor render, the folder's own transform values are used.
                if (helmFolder.TryGetArmorRender(ArmorRenderTarg._meshExtraArmorRender, out ScriptableArmorRender render))
                {
                    RaceArmorRender raceArmorRender = _equipDisplay.Retrieve_RaceArmorRender(render._raceArmorRenders);
                    if (raceArmorRender != null)
                    {
                        extra._filter.transform.SetLocalPositionAndRotation(raceArmorRender._meshPosition, Quaternion.Euler(raceArmorRender._meshRotation));
                        extra._filter.transform.localScale = flippedFilter ? new(-raceArmorRender._meshScale.x, raceArmorRender._meshScale.y, raceArmorRender._meshScale.z) : raceArmorRender._meshScale;
                    }
                }
                else helmFolder.FilterTransforms(extra._filter.transform);
                // From here on, HelmMeshExtraShowHide keeps this renderer in step with the helm
                // renderer every frame.
                extra._render.enabled = true;
                return;
            }
            extra.Cull();
            return;
        }
    }

    /// <summary>
    /// Runs every frame from Update, so the extra mesh hides and shows with the helm renderer
    /// whatever RefreshHelm last set.
    /// </summary>
    private void HelmMeshExtraShowHide()
    {
        _meshComps[MeshTarg._meshExtra]._render.enabled = _equipDisplay._helmRender.enabled;
    }

    /// <summary>
    /// Transform.Rotate in local space, scaled by frame time. A spin of 0, 90, 0 turns the helm 90
    /// degrees a second about its local y axis, which is 4.5 degrees in a 0.05 second frame.
    /// </summary>
    private void HelmSpin()
    {
        _equipDisplay._helmFilter.transform.Rotate(_helmSpin * Time.deltaTime);
        _meshComps[MeshTarg._meshExtra]._filter.transform.Rotate(_helmSpinExtra * Time.deltaTime);
    }

    // CharDesignerMenu
    // RaceDisplayDesignerMenu
    // PlayerRaceModel.RefreshPlayerRaceModel
    internal void RefreshCape(ScriptableArmor scriptableArmor, bool recache = true)
    {
        // The tail Animator is looked up on the parent of the currently selected tail;
        // CapeTailMode does nothing if none is found.
        _equipDisplay._capeMeshRender.material.renderQueue = 2500;
        Animator tailAnim = _playerRaceModel._cachedTails[_playerRaceModel.SetTailIndex].transform.parent.GetComponent<Animator>();
        // Without a save or a cape, the cache is cleared, the tail goes up unless the user forced
        // Down, and cape physics come back on.
        if (!_hasSaveFile || scriptableArmor == null || scriptableArmor is not ScriptableCape scriptableCape)
        {
            _cachedCape = null;
            CapeTailMode(tailAnim, false);
            _capeJiggleBone.enabled = true;
            return;
        }
        if (recache && _cachedCape == scriptableCape) return;
        _cachedCape = scriptableCape;
        // A custom cape with a folder takes its dye, tail position and jiggle from there. Game
        // capes, and custom capes without a folder, put the tail down and keep jiggle on.
        if (scriptableCape.IsIDNegative(out int ID) && ItemFolder.TryGetCustomItemFolder(ID, out CapeItemFolder capeFolder))
        {
            if (scriptableCape._canDyeArmor) SetColorAdjust(_equipDisplay._capeMeshRender.material, _saveFile.GetColourAdjust(Folder.Cape));
            CapeTailMode(tailAnim, !capeFolder._keepTailUp);
            _capeJiggleBone.enabled = !capeFolder._noJiggle;
        }
        else
        {
            CapeTailMode(tailAnim, true);
            _capeJiggleBone.enabled = true;
        }
    }

    /// <summary>
    /// The user's TailMode wins over the item. Up and Down force the value, while Cape, which
    /// GetTailMode also returns when there is no save file, keeps the item's choice. For example, a
    /// cape asking for tail down with the mode at Up sets the bool to false.
    /// </summary>
    private void CapeTailMode(Animator tailAnim, bool tailDown)
    {
        if (!tailAnim) return;
        switch (GetTailMode())
        {
            case TailMode.Up:
                tailDown = false;
                break;
            case TailMode.Down:
                tailDown = true;
                break;
        }
        tailAnim.SetBool(_capeTailModeHash, tailDown);
    }

    // CapeTailModeToggle
    internal TailMode GetTailMode()
    {
        if (!_hasSaveFile) return TailMode.Cape;
        return _saveFile._tailMode;
    }

    // CapeTailModeToggle
    // PlayerNetManager.ClientReference.TailModeIn
    internal void SetTailMode(TailMode mode)
    {
        // Ignored without a save. The cape is processed again with recache false so the new mode
        // applies at once, and the main player also passes the mode to CT.TailModeOut.
        if (!_hasSaveFile) return;
        _saveFile._tailMode = mode;
        RefreshCape(_cachedCape, false);
        if (_isMainPlayer) CT.TailModeOut(_saveFile._tailMode);
    }

    // CharDesignerMenu
    // RaceDisplayDesignerMenu
    // PlayerRaceModel.RefreshPlayerRaceModel
    // VanityMirrorDX.ExecuteRefresh
    internal void RefreshChest(ScriptableArmor scriptableArmor, bool recache = true)
    {
        // Like RefreshHelm, this resets render queues and restores both leg textures before any
        // early return. While the legs are culled, both leg textures are black.
        _equipDisplay._chestPieceMeshRender.material.renderQueue = 2500;
        _equipDisplay._armorBoobMesh.material.renderQueue = 2500;
        _equipDisplay._armCuffMeshRender.material.renderQueue = 2500;
        _equipDisplay._chestPieceHipMeshRender.material.renderQueue = 2500;
        _equipDisplay._robeSkirtMeshRender.material.renderQueue = 2500;
        _equipDisplay._shoulderpadRenders[0].material.renderQueue = 2500;
        _equipDisplay._shoulderpadRenders[1].material.renderQueue = 2500;
        _equipDisplay._neckCollarRender.material.renderQueue = 2500;
        _meshComps[MeshTarg._armCuffMesh_LEFT]._render.material.renderQueue = 2500;
        _meshComps[MeshTarg._armCuffMesh_RIGHT]._render.material.renderQueue = 2500;
        _bodyMats[_playerRaceModel._scriptablePlayerRace._upperLegMaterialIndex].mainTexture = _playerRaceModel._legsCulled ? Texture2D.blackTexture : _playerRaceModel._scriptablePlayerRace._skinTextureGroups[_playerRaceModel._setTextureIndex]._legTexture;
        _bodyMats[_playerRaceModel._scriptablePlayerRace._lowerLegMaterialIndex].mainTexture = _playerRaceModel._legsCulled ? Texture2D.blackTexture : _playerRaceModel._scriptablePlayerRace._skinTextureGroups[_playerRaceModel._setTextureIndex]._legTexture;
        // Losing the chestpiece also ends any robe skirt, which triggers a full leggings rebuild,
        // and it culls both custom arm cuffs.
        if (!_hasSaveFile || scriptableArmor == null || scriptableArmor is not ScriptableChestpiece scriptableChest)
        {
            _cachedChest = null;
            if (_robeSkirt)
            {
                _robeSkirt = false;
                if (_cachedLegs) SuperRefreshGearSlot(_cachedLegs);
            }
            _meshComps[MeshTarg._armCuffMesh_LEFT].Cull();
            _meshComps[MeshTarg._armCuffMesh_RIGHT].Cull();
            return;
        }
        if (recache && _cachedChest == scriptableChest) return;
        _cachedChest = scriptableChest;
        // Game items have non-negative IDs. The out ID is used later to find the custom folder.
        bool vanillaChest = !scriptableChest.IsIDNegative(out int ID);
        ColorAdjustShader_Profile colAdjust = _saveFile.GetColourAdjust(Folder.Chestpiece);
        // A dyeable chestpiece applies the stored chest dye to every part the item draws: body
        // material, boob mesh, arms if textured, cuff, leg overlay, hip mesh, chest mesh and robe
        // skirt.
        if (scriptableChest._canDyeArmor)
        {
            SetColorAdjust(_equipDisplay._armorBodyMesh.materials[_playerRaceModel._scriptablePlayerRace._bodyMaterialIndex], colAdjust);
            SetColorAdjust(_equipDisplay._armorBoobMesh.material, colAdjust);
            if (scriptableChest._textureArms)
            {
                Material[] armMats = _equipDisplay._armorArmMesh.materials;
                foreach (Material armMat in _equipDisplay._armorArmMesh.materials)
                {
                    SetColorAdjust(armMat, colAdjust);
                }
                _equipDisplay._armorArmMesh.materials = armMats;
            }
            if (scriptableChest._armCuffRender) SetColorAdjust(_equipDisplay._armCuffMeshRender.material, colAdjust);
            // The leg overlay's materials are changed at both leg indexes and assigned back, and
            // only while that renderer is enabled and the item has a leg overlay texture.
            if (_equipDisplay._chestPieceLegRender.enabled && scriptableChest._legOverlayTexture)
            {
                Material[] legMats = _equipDisplay._chestPieceLegRender.materials;
                SetColorAdjust(legMats[_playerRaceModel._scriptablePlayerRace._upperLegMaterialIndex], colAdjust);
                SetColorAdjust(legMats[_playerRaceModel._scriptablePlayerRace._lowerLegMaterialIndex], colAdjust);
                _equipDisplay._chestPieceLegRender.materials = legMats;
            }
            if (scriptableChest._hipMeshDisplay) SetColorAdjust(_equipDisplay._chestPieceHipMeshRender.material, colAdjust);
            if (scriptableChest._chestRenderDisplay)
            {
                SetColorAdjust(_equipDisplay._chestPieceMeshRender.material, colAdjust);
                if (scriptableChest._chestRenderBoobTexture) SetColorAdjust(_equipDisplay._armorBoobMesh.material, colAdjust);
            }
            if (scriptableChest._robeSkirtRender) SetColorAdjust(_equipDisplay._robeSkirtMeshRender.material, colAdjust);
        }
        // Hip meshes with a thigh blend shape get bottomWeight split by sign. A weight of 30 sets
        // shape 0 to 30 and shape 2 to 0, while -30 sets shape 0 to 0 and shape 2 to 30. Shape 1
        // gets the belly weight only if the mesh has a _bellyWeight shape, otherwise 0.
        if (scriptableChest._hipMeshDisplay && scriptableChest._hipMeshDisplay._useThighBlendshape && _equipDisplay._chestPieceHipMeshRender.sharedMesh)
        {
            if (_equipDisplay._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_thighWeight") != -1)
            {
                bool neg = _playerRaceModel._bottomWeight < 0f;
                _equipDisplay._chestPieceHipMeshRender.SetBlendShapeWeight(0, neg ? 0f : _playerRaceModel._bottomWeight);
                _equipDisplay._chestPieceHipMeshRender.SetBlendShapeWeight(2, neg ? _playerRaceModel._bottomWeight * -1f : 0f);
            }
            _equipDisplay._chestPieceHipMeshRender.SetBlendShapeWeight(1, (_equipDisplay._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_bellyWeight") != -1) ? _playerRaceModel._bellyWeight : 0f);
        }

        // Collar and shoulderpads get the neutral profile on game chests and the item's colour
        // parameters on custom ones. A custom folder can later replace these with the dye.
        if (vanillaChest)
        {
            SetColorAdjust(_equipDisplay._neckCollarRender.material, _defaultColorAdjust);
            SetColorAdjust(_equipDisplay._shoulderpadRenders[0].material, _defaultColorAdjust);
            SetColorAdjust(_equipDisplay._shoulderpadRenders[1].material, _defaultColorAdjust);
        }
        else
        {
            SetColorAdjust(_equipDisplay._neckCollarRender.material, scriptableChest._colorAdjustParams);
            SetColorAdjust(_equipDisplay._shoulderpadRenders[0].material, scriptableChest._colorAdjustParams);
            SetColorAdjust(_equipDisplay._shoulderpadRenders[1].material, scriptableChest._colorAdjustParams);
        }
        // A robe skirt sets the flag. Switching from a robe to a chest without one rebuilds the
        // cached leggings.
        if (scriptableChest._robeSkirtRender)
        {
            _robeSkirt = true;
        }
        else if (_robeSkirt)
        {
            _robeSkirt = false;
            if (_cachedLegs) SuperRefreshGearSlot(_cachedLegs);
        }
        // Game chests have no custom cuffs, so both are culled and the method ends.
        if (vanillaChest)
        {
            _meshComps[MeshTarg._armCuffMesh_LEFT].Cull();
            _meshComps[MeshTarg._armCuffMesh_RIGHT].Cull();
            return;
        }
        if (ItemFolder.TryGetCustomItemFolder(ID, out ChestpieceItemFolder chestFolder))
        {
            // Custom shoulderpad meshes replace the game ones only on sides whose renderer is
            // already enabled. The folder's texture replaces the main texture only if it has one
            // for that side.
            if (_equipDisplay._shoulderpadRenders[0].enabled && chestFolder.TryGetMesh(MeshTarg._shoulderpadMesh_LEFT, out Mesh leftMesh))
            {
                _equipDisplay._shoulderpadFilters[0].mesh = leftMesh;
                if (chestFolder.TryGetLeftShoulderpadTexture(out Texture2D tex)) _equipDisplay._shoulderpadRenders[0].material.mainTexture = tex;
            }
            if (_equipDisplay._shoulderpadRenders[1].enabled && chestFolder.TryGetMesh(MeshTarg._shoulderpadMesh_RIGHT, out Mesh rightMesh))
            {
                _equipDisplay._shoulderpadFilters[1].mesh = rightMesh;
                if (chestFolder.TryGetRightShoulderpadTexture(out Texture2D tex)) _equipDisplay._shoulderpadRenders[1].material.mainTexture = tex;
            }
            if (scriptableChest._armCuffRender && chestFolder.TryGetArmCuffTexture(out Texture2D cuffTex)) _equipDisplay._armCuffMeshRender.material.mainTexture = cuffTex;
            MeshComps XMesh = _meshComps[MeshTarg._armCuffMesh_LEFT];
            MeshComps YMesh = _meshComps[MeshTarg._armCuffMesh_RIGHT];
            // The folder's display type decides which cuff holders stay visible; None culls both.
            switch (chestFolder._armCuffMeshDisplayEnum)
            {
                case ChestpieceItemFolder.ArmCuffMeshDisplayType.None:
                    XMesh.Cull();
                    YMesh.Cull();
                    break;
                case ChestpieceItemFolder.ArmCuffMeshDisplayType.Both:
                    XMesh._render.enabled = true;
                    YMesh._render.enabled = true;
                    break;
                case ChestpieceItemFolder.ArmCuffMeshDisplayType.Left:
                    XMesh._render.enabled = true;
                    YMesh.Cull();
                    break;
                case ChestpieceItemFolder.ArmCuffMeshDisplayType.Right:
                    XMesh.Cull();
                    YMesh._render.enabled = true;
                    break;
            }
            // On each visible side, a side-specific mesh wins over the shared cuff mesh, and the
            // same holds for textures. The folder's side transforms are applied only when one of
            // the two meshes was found, and the dye only when the item allows it.
            if (chestFolder._armCuffMeshDisplayEnum != ChestpieceItemFolder.ArmCuffMeshDisplayType.None)
            {
                if (XMesh._render.enabled)
                {
                    if (chestFolder.TryGetMesh(MeshTarg._armCuffMesh_LEFT, out Mesh XMeshMesh) || chestFolder.TryGetMesh(MeshTarg._armCuffMesh, out XMeshMesh)) chestFolder.FilterTransformsLeft(XMesh._filter.transform);
                    XMesh._filter.mesh = XMeshMesh;
                    if (chestFolder.TryGetLeftArmCuffTexture(out Texture2D XMeshTex) || chestFolder.TryGetArmCuffTexture(out XMeshTex)) XMesh._render.material.mainTexture = XMeshTex;
                    if (scriptableArmor._canDyeArmor) SetColorAdjust(XMesh._render.material, colAdjust);
                }
                if (YMesh._render.enabled)
                {
                    if (chestFolder.TryGetMesh(MeshTarg._armCuffMesh_RIGHT, out Mesh YMeshMesh) || chestFolder.TryGetMesh(MeshTarg._armCuffMesh, out YMeshMesh)) chestFolder.FilterTransformsRight(YMesh._filter.transform);
                    YMesh._filter.mesh = YMeshMesh;
                    if (chestFolder.TryGetRightArmCuffTexture(out Texture2D YMeshTex) || chestFolder.TryGetArmCuffTexture(out YMeshTex)) YMesh._render.material.mainTexture = YMeshTex;
                    if (scriptableArmor._canDyeArmor) SetColorAdjust(YMesh._render.material, colAdjust);
                }
            }
            // The folder can opt the collar and shoulderpads into the chest dye, replacing the
            // colour parameters set earlier. This happens only on dyeable items whose chest has
            // those meshes.
            if (scriptableChest._neckCollarMesh && scriptableArmor._canDyeArmor && chestFolder._dyeAffectsCollar) SetColorAdjust(_equipDisplay._neckCollarRender.material, colAdjust);
            if (scriptableChest._shoulderpadMesh && scriptableArmor._canDyeArmor && chestFolder._dyeAffectsShoulderpads)
            {
                SetColorAdjust(_equipDisplay._shoulderpadRenders[0].material, colAdjust);
                SetColorAdjust(_equipDisplay._shoulderpadRenders[1].material, colAdjust);
            }
        }
    }

    // PlayerRaceModel.RefreshPlayerRaceModel
    internal void RefreshLegs(ScriptableArmor scriptableArmor, bool recache = true)
    {
        // Render queues for the four leg pieces and both ankle cuffs are reset on every call,
        // before any early return.
        _equipDisplay._legPieceMeshRender_01.material.renderQueue = 2500;
        _equipDisplay._legPieceMeshRender_02.material.renderQueue = 2500;
        _equipDisplay._legPieceMeshRender_03.material.renderQueue = 2500;
        _equipDisplay._legPieceMeshRender_04.material.renderQueue = 2500;
        _meshComps[MeshTarg._ankleCuffMesh_LEFT]._render.material.renderQueue = 2500;
        _meshComps[MeshTarg._ankleCuffMesh_RIGHT]._render.material.renderQueue = 2500;
        // No save, no item or a non-leggings item clears the cache and culls both ankle cuffs.
        if (!_hasSaveFile || scriptableArmor == null || scriptableArmor is not ScriptableLeggings scriptableLegs)
        {
            _cachedLegs = null;
            _meshComps[MeshTarg._ankleCuffMesh_LEFT].Cull();
            _meshComps[MeshTarg._ankleCuffMesh_RIGHT].Cull();
            return;
        }
        if (recache && _cachedLegs == scriptableLegs) return;
        _cachedLegs = scriptableLegs;
        ColorAdjustShader_Profile colAdjust = _saveFile.GetColourAdjust(Folder.Leggings);
        // The dye covers the lower leg material unless the item textures only the upper leg. The
        // upper leg and the four leg pieces are dyed only while no robe skirt renderer is enabled,
        // and the feet only if the item textures them.
        if (scriptableLegs._canDyeArmor)
        {
            Material[] matArray = _equipDisplay._armorBodyMesh.materials;
            if (!scriptableLegs._textureUpperLegOnly) SetColorAdjust(matArray[_playerRaceModel._scriptablePlayerRace._lowerLegMaterialIndex], colAdjust);
            if (!_equipDisplay._robeSkirtMeshRender.enabled)
            {
                SetColorAdjust(matArray[_playerRaceModel._scriptablePlayerRace._upperLegMaterialIndex], colAdjust);
                if (scriptableLegs._legPieceRender_01) SetColorAdjust(_equipDisplay._legPieceMeshRender_01.material, colAdjust);
                if (scriptableLegs._legPieceRender_02) SetColorAdjust(_equipDisplay._legPieceMeshRender_02.material, colAdjust);
                if (scriptableLegs._legPieceRender_03) SetColorAdjust(_equipDisplay._legPieceMeshRender_03.material, colAdjust);
                if (scriptableLegs._legPieceRender_04) SetColorAdjust(_equipDisplay._legPieceMeshRender_04.material, colAdjust);
            }
            // The changed material array is assigned back to the armor body renderer.
            _equipDisplay._armorBodyMesh.materials = matArray;
            if (scriptableLegs._textureFeet) SetColorAdjust(_equipDisplay._armorFeetMesh.material, colAdjust);
        }
        // Game leggings have no ankle cuffs, so both are culled and the method ends.
        if (!scriptableLegs.IsIDNegative(out int ID))
        {
            _meshComps[MeshTarg._ankleCuffMesh_LEFT].Cull();
            _meshComps[MeshTarg._ankleCuffMesh_RIGHT].Cull();
            return;
        }
        if (ItemFolder.TryGetCustomItemFolder(ID, out LeggingsItemFolder legsFolder))
        {
            MeshComps XMesh = _meshComps[MeshTarg._ankleCuffMesh_LEFT];
            MeshComps YMesh = _meshComps[MeshTarg._ankleCuffMesh_RIGHT];
            // Ankle cuffs use the same side choice and the same mesh, texture and dye fallback as
            // the chestpiece arm cuffs.
            switch (legsFolder._ankleCuffMeshDisplayEnum)
            {
                case LeggingsItemFolder.AnkleCuffMeshDisplayType.None:
                    XMesh.Cull();
                    YMesh.Cull();
                    break;
                case LeggingsItemFolder.AnkleCuffMeshDisplayType.Both:
                    XMesh._render.enabled = true;
                    YMesh._render.enabled = true;
                    break;
                case LeggingsItemFolder.AnkleCuffMeshDisplayType.Left:
                    XMesh._render.enabled = true;
                    YMesh.Cull();
                    break;
                case LeggingsItemFolder.AnkleCuffMeshDisplayType.Right:
                    XMesh.Cull();
                    YMesh._render.enabled = true;
                    break;
            }
            if (legsFolder._ankleCuffMeshDisplayEnum != LeggingsItemFolder.AnkleCuffMeshDisplayType.None)
            {
                if (XMesh._render.enabled)
                {
                    if (legsFolder.TryGetMesh(MeshTarg._ankleCuffMesh_LEFT, out Mesh XMeshMesh) || legsFolder.TryGetMesh(MeshTarg._ankleCuffMesh, out XMeshMesh)) legsFolder.FilterTransformsLeft(XMesh._filter.transform);
                    XMesh._filter.mesh = XMeshMesh;
                    if (legsFolder.TryGetLeftAnkleCuffTexture(out Texture2D XMeshTex) || legsFolder.TryGetAnkleCuffTexture(out XMeshTex)) XMesh._render.material.mainTexture = XMeshTex;
                    if (scriptableArmor._canDyeArmor) SetColorAdjust(XMesh._render.material, colAdjust);
                }
                if (YMesh._render.enabled)
                {
                    if (legsFolder.TryGetMesh(MeshTarg._ankleCuffMesh_RIGHT, out Mesh YMeshMesh) || legsFolder.TryGetMesh(MeshTarg._ankleCuffMesh, out YMeshMesh)) legsFolder.FilterTransformsRight(YMesh._filter.transform);
                    YMesh._filter.mesh = YMeshMesh;
                    if (legsFolder.TryGetRightAnkleCuffTexture(out Texture2D YMeshTex) || legsFolder.TryGetAnkleCuffTexture(out YMeshTex)) YMesh._render.material.mainTexture = YMeshTex;
                    if (scriptableArmor._canDyeArmor) SetColorAdjust(YMesh._render.material, colAdjust);
                }
            }
        }
    }

    /// <summary>
    /// When the component is enabled again, the cape is rebuilt through the equip display, but only
    /// if equipment is attached and a cape is cached.
    /// </summary>
    private void OnEnable()
    {
        if (!_equipDisplay._pEquip) return;
        if (_cachedCape != null) SuperRefreshGearSlot(_cachedCape);
    }

    private void Awake()
    {
        // A missing PlayerRaceModel destroys this component before anything else is touched.
        _playerRaceModel = GetComponent<PlayerRaceModel>();
        if (_playerRaceModel == null)
        {
            Log("Failed to grab the PlayerRaceModel this CharDisplayManager is on!", Error);
            Destroy(this);
            return;
        }
        _equipDisplay = _playerRaceModel._equipDisplay;
        // An unknown race name disables the component before it registers, so static armor updates
        // never reach it.
        if (!Lookup._raceTypes.TryGetValue(_playerRaceModel._scriptablePlayerRace._raceName, out _race))
        {
            Log("Failed to find out what race this CharDisplayManager is on!", Error);
            enabled = false;
            return;
        }
        _charDisplayManagers.Add(this);
        // The material arrays are read once and kept in fields. Lower render queues draw first:
        // body 2001; arms, feet, boobs and hair 2002; face 2460; armor 2500, set in the Refresh
        // methods; weapons and shields 2600.
        _bodyMats = _playerRaceModel._baseBodyMesh.materials;
        _armMats = _playerRaceModel._baseArmMesh.materials;
        _feetMats = _playerRaceModel._baseFeetMesh.materials;
        foreach (Material m in _bodyMats) m.renderQueue = 2001;
        foreach (Material m in _armMats) m.renderQueue = 2002;
        foreach (Material m in _feetMats) m.renderQueue = 2002;
        _playerRaceModel._baseBoobMesh.material.renderQueue = 2002;
        _playerRaceModel._hairStyleMeshRenderer.material.renderQueue = 2002;
        _faceMats = _playerRaceModel._faceMesh.materials;
        // Face materials switch to the colour adjust cutout shader, or to the base head material's
        // shader when the left side is null. Byrdle keeps its mouth material's shader; its mouth
        // flip and textures go through a skinned misc part in RefreshExpression.
        _faceMats[0].shader = _unlitColorAdjustCutout.L() ?? _playerRaceModel._baseHeadMaterial.shader;
        if (_race != RaceType.Byrdle) _faceMats[1].shader = _unlitColorAdjustCutout.L() ?? _playerRaceModel._baseHeadMaterial.shader;
        _playerRaceModel._faceMesh.materials = _faceMats;
        foreach (Material m in _faceMats) m.renderQueue = 2460;
        _equipDisplay._leftHandWeaponRender.material.renderQueue = 2600;
        _equipDisplay._rightHandWeaponRender.material.renderQueue = 2600;
        foreach (MeshRenderer mr in _equipDisplay._backWeaponRenders) mr.material.renderQueue = 2600;
        _equipDisplay._takenOutShieldRender.material.renderQueue = 2600;
        _equipDisplay._putAwayShieldRender.material.renderQueue = 2600;
        _capeJiggleBone = _equipDisplay._capeMeshRender.rootBone.GetComponent<DynamicBone>();
        // Imps get a cutout threshold of 0.5 on body material 1, the arm material and the boob
        // material. The body array is assigned back to the renderer.
        if (_race is RaceType.Imp)
        {
            _bodyMats[1].SetFloat(_cutoff, 0.5f);
            _playerRaceModel._baseBodyMesh.materials = _bodyMats;
            _playerRaceModel._baseArmMesh.material.SetFloat(_cutoff, 0.5f);
            _playerRaceModel._baseBoobMesh.material.SetFloat(_cutoff, 0.5f);
        }
        gameObject.AddComponent<JigglerPlayer>();
        // Limits come from the user's config only in the inactive, character select and character
        // creation menu states. In any other state, _limits stays empty until LoadLimits is called
        // elsewhere.
        switch (MainMenuManager._current._mainMenuCondition)
        {
            case MainMenuCondition.Inactive:
            case MainMenuCondition.CharacterSelect:
            case MainMenuCondition.CharacterCreation:
                LoadLimits(_yourLimitsBinds);
                break;
        }

        // helmmeshextra
        if (MeshComps.TryMakeMeshComps(_equipDisplay._helmFilter.gameObject, _equipDisplay._helmFilter.transform.parent, "HB_Helm_meshExtra", out MeshComps comp)) _meshComps[MeshTarg._meshExtra] = comp;

        //CuffLScaler
        GameObject cuffLScaler = NewGameObject("HB_cuffLScaler", new(0.01f, 0.01f, 0.01f), Vector3.zeroVector, Quaternion.identity, _playerRaceModel._leftHandBone.parent);
        // Each cuff holder is scaled to 0.01 under the parent of its hand bone. TryMakeMeshComps
        // builds the mesh object from the shoulderpad filter, and the dictionary gets an entry
        // only when it succeeds.
        if (MeshComps.TryMakeMeshComps(_equipDisplay._shoulderpadFilters[0].gameObject, cuffLScaler.transform, "HB_Chestpiece_armCuffMesh_LEFT", out comp)) _meshComps[MeshTarg._armCuffMesh_LEFT] = comp;

        //CuffRScaler
        GameObject cuffRScaler = NewGameObject("HB_cuffLScaler", new(0.01f, 0.01f, 0.01f), Vector3.zeroVector, Quaternion.identity, _playerRaceModel._rightHandBone.parent);
        if (MeshComps.TryMakeMeshComps(_equipDisplay._shoulderpadFilters[1].gameObject, cuffRScaler.transform, "HB_Chestpiece_armCuffMesh_RIGHT", out comp)) _meshComps[MeshTarg._armCuffMesh_RIGHT] = comp;

        //AnkleLAngler
        Transform ankleLParent = _playerRaceModel._armatureTransform.GetChild(0).Find("masterBone/hipCtrl/thigh.l/leg.l/foot.l").L() ?? _playerRaceModel._armatureTransform;
        // The ankle holders hang under each foot bone found by path, or under the armature itself
        // when the path is missing. They use this race's entries from _ankleAnglerP and
        // _ankleAnglerQ.
        GameObject ankleLAngler = NewGameObject("HB_ankleLAngler", new(0.01f, 0.01f, 0.01f), _ankleAnglerP[_race], _ankleAnglerQ[_race], ankleLParent);
        if (MeshComps.TryMakeMeshComps(_equipDisplay._shoulderpadFilters[0].gameObject, ankleLAngler.transform, "HB_Leggings_ankleCuffMesh_LEFT", out comp)) _meshComps[MeshTarg._ankleCuffMesh_LEFT] = comp;

        //AnkleRAngler
        Transform ankleRParent = _playerRaceModel._armatureTransform.GetChild(0).Find("masterBone/hipCtrl/thigh.r/leg.r/foot.r") ?? _playerRaceModel._armatureTransform;
        GameObject ankleRAngler = NewGameObject("HB_ankleRAngler", new(0.01f, 0.01f, 0.01f), _ankleAnglerP[_race], _ankleAnglerQ[_race], ankleRParent);
        // Poon's right holder mirrors the left x offset, from -0.0005 to 0.0005. Other races use
        // the same position on both feet.
        if (_race is RaceType.Poon) ankleRAngler.transform.localPosition = new(0.0005f, 0.0004f, 0.0017f);
        if (MeshComps.TryMakeMeshComps(_equipDisplay._shoulderpadFilters[1].gameObject, ankleRAngler.transform, "HB_Leggings_ankleCuffMesh_RIGHT", out comp)) _meshComps[MeshTarg._ankleCuffMesh_RIGHT] = comp;

        // Starts BumpTimestamps at once and repeats it every 60 seconds.
        InvokeRepeating("BumpTimestamps", 0f, 60f);
    }

    /// <summary>
    /// The parent is set before the local scale, position and rotation, so those values are
    /// relative to the new parent.
    /// </summary>
    private static GameObject NewGameObject(string name, Vector3 scale, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        GameObject gameObject = new(name);
        if (parent != null) gameObject.transform.parent = parent;
        gameObject.transform.localScale = scale;
        gameObject.transform.SetLocalPositionAndRotation(pos, rot);
        return gameObject;
    }

    /// <summary>
    /// Builds three hidden overlay copies of the armor body, arm, boob and feet meshes under a
    /// container placed in the armor body's grandparent. Each copy's materials are renamed and
    /// lowered in render queue by 10, 9 and 8 for copies 0, 1 and 2. Compared with the queue copied
    /// from the source, copy 0 therefore draws first and copy 2 last.
    /// </summary>
    private void SkinOverlaysInit()
    {
        GameObject skinOverlays = new("HB_SkinOverlay_Renderers");
        skinOverlays.transform.parent = _equipDisplay._armorBodyMesh.transform.parent.parent;
        skinOverlays.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
        skinOverlays.transform.localScale = Vector3.oneVector;
        for (int i = 0, l = _skinOverlays_Body.Length; i < l; i++)
        {
            GameObject skinBody = Instantiate(_equipDisplay._armorBodyMesh.gameObject);
            skinBody.name = $"HB_Body_Overlay_0{i}";
            skinBody.transform.parent = skinOverlays.transform;
            skinBody.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            skinBody.transform.localScale = Vector3.oneVector;
            SkinnedMeshRenderer skinBodyRender = skinBody.GetComponentInChildren<SkinnedMeshRenderer>();
            skinBodyRender.enabled = false;
            Material[] bodyMats = skinBodyRender.materials;
            bodyMats[0].name = skinBody.name + "_Head_Mat";
            bodyMats[0].renderQueue -= (10 - i);
            bodyMats[1].name = skinBody.name + "_Torso_Mat";
            bodyMats[1].renderQueue -= (10 - i);
            bodyMats[2].name = skinBody.name + "_UpperLeg_Mat";
            bodyMats[2].renderQueue -= (10 - i);
            bodyMats[3].name = skinBody.name + "_LowerLeg_Mat";
            bodyMats[3].renderQueue -= (10 - i);
            _skinOverlays_Body[i] = skinBodyRender;
            GameObject skinArm = Instantiate(_equipDisplay._armorArmMesh.gameObject);
            skinArm.name = $"HB_Arms_Overlay_0{i}";
            skinArm.transform.parent = skinOverlays.transform;
            skinArm.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            skinArm.transform.localScale = Vector3.oneVector;
            SkinnedMeshRenderer skinArmRender = skinArm.GetComponentInChildren<SkinnedMeshRenderer>();
            skinArmRender.enabled = false;
            skinArmRender.material.name = skinArm.name + "_Mat";
            skinArmRender.material.renderQueue -= (10 - i);
            _skinOverlays_Arms[i] = skinArmRender;
            GameObject skinBoob = Instantiate(_equipDisplay._armorBoobMesh.gameObject);
            skinBoob.name = $"HB_Boobs_Overlay_0{i}";
            skinBoob.transform.parent = skinOverlays.transform;
            skinBoob.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            skinBoob.transform.localScale = Vector3.oneVector;
            SkinnedMeshRenderer skinBoobRender = skinBoob.GetComponentInChildren<SkinnedMeshRenderer>();
            skinBoobRender.enabled = false;
            skinBoobRender.material.name = skinBoob.name + "_Mat";
            skinBoobRender.material.renderQueue -= (10 - i);
            _skinOverlays_Boobs[i] = skinBoobRender;
            GameObject skinFeet = Instantiate(_equipDisplay._armorFeetMesh.gameObject);
            skinFeet.name = $"HB_Feet_Overlay_0{i}";
            skinFeet.transform.parent = skinOverlays.transform;
            skinFeet.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identity);
            skinFeet.transform.localScale = Vector3.oneVector;
            SkinnedMeshRenderer skinFeetRender = skinFeet.GetComponentInChildren<SkinnedMeshRenderer>();
            skinFeetRender.enabled = false;
            skinFeetRender.material.name = skinFeet.name + "_Mat";
            skinFeetRender.material.renderQueue -= (10 - i);
            _skinOverlays_Feet[i] = skinFeetRender;
            // Kubold feet overlays keep only their first material.
            if (_race is RaceType.Kubold) skinFeetRender.materials = [skinFeetRender.material];
        }
    }

    /// <summary>
    /// Copies the current proportions onto every overlay copy, using the same blend-shape layout as
    /// the base meshes. The body uses 0 for belly, 1 for positive bottom, 2 for torso and 3 for
    /// muzzle, plus 4 or 5 for negative bottom depending on whether the equip display has head
    /// blend weights.
    /// </summary>
    internal void SetSkinOverlaysWeights()
    {
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Boobs)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(0, _playerRaceModel._boobWeight);
            renderer.enabled = _playerRaceModel._displayBoobs;
        }
        // Muzzle is forced to 0 while the head is culled, or when the race ties muzzle to the head
        // and base body shape 4 is already nonzero. RefreshMuzzleWeights applies the same rule.
        float muzzleCheck = (_playerRaceModel._headCulled || (_playerRaceModel._scriptablePlayerRace._muzzleWeightIsHead && _playerRaceModel._baseBodyMesh.GetBlendShapeWeight(4) != 0f)) ? 0f : _playerRaceModel._muzzleWeight;
        int hWB = _playerRaceModel._equipDisplay._hasHeadBlendWeights ? 5 : 4;
        // Bottom weight is split by sign. A weight of 40 sets shape 1 to 40 and the negative shape
        // to 0, while -25 sets shape 1 to 0 and the negative shape to 25.
        bool negativeBottomWeights = _playerRaceModel._bottomWeight < 0f;
        float weightNeg = _playerRaceModel._bottomWeight * -1f;
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Body)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(0, _playerRaceModel._bellyWeight);
            renderer.SetBlendShapeWeight(1, negativeBottomWeights ? 0 : _playerRaceModel._bottomWeight);
            renderer.SetBlendShapeWeight(2, _playerRaceModel._torsoWeight);
            renderer.SetBlendShapeWeight(3, muzzleCheck);
            renderer.SetBlendShapeWeight(hWB, negativeBottomWeights ? weightNeg : 0);
        }
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Arms)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(0, _playerRaceModel._armWeight);
        }
        // Feet overlays take only the negative bottom part, and only for races whose feet follow
        // thigh weights.
        if (_playerRaceModel._scriptablePlayerRace._feetUseThighWeights)
        {
            foreach (SkinnedMeshRenderer renderer in _skinOverlays_Feet)
            {
                if (renderer == null) continue;
                renderer.SetBlendShapeWeight(0, negativeBottomWeights ? weightNeg : 0);
            }
        }
    }

    /// <summary>
    /// Unregisters, so CheckForArmorEquipped never reaches a destroyed model.
    /// </summary>
    private void OnDestroy()
    {
        _charDisplayManagers.Remove(this);
    }

    /// <summary>
    /// Casts a raw integer to EyeCondition and passes it, with its duration, to the model.
    /// </summary>
    [DebuggerNonUserCode]
    private void ForceEyeState(int state, float time = 0f) => _playerRaceModel.Set_EyeCondition((EyeCondition)state, time);

    /// <summary>
    /// Copies this race's current config values into _limits as plain floats for every slider.
    /// Later config edits show up only through SetYourLimits or another LoadLimits call.
    /// </summary>
    internal void LoadLimits(Dictionary<RaceType, Dictionary<CondType, Dictionary<MinMax, ConfigEntry<float>>>> dictionary)
    {
        foreach (CondType slider in _sliders) _limits[slider] = new() { { MinMax.Min, dictionary[_race][slider][MinMax.Min].Value }, { MinMax.Max, dictionary[_race][slider][MinMax.Max].Value } };
    }

    /// <summary>
    /// Helm extra visibility, helm spin and skin scrolling run on every model each frame, before
    /// the character-creation branch can return early.
    /// </summary>
    private void Update()
    {
        HelmMeshExtraShowHide();
        HelmSpin();
        SkinTexScroll();
        // A creation display seen while no main player exists gets, on its first such frame, an
        // empty save, neutral eyes and mouth, and the creation manager's selected dye on all four
        // slots.
        if (!Player._mainPlayer && _playerRaceModel._isCharacterCreationDisplay)
        {
            if (!_charGen)
            {
                _saveFile = SaveFile.GetEmptySaveFile();
                RecolourEyes(_defaultColorAdjust);
                RecolourMouth(_defaultColorAdjust);
                foreach (Folder slot in _itemSlots) SetSlotDye(slot, MainMenuManager._current._characterCreationManager._armorDyes[MainMenuManager._current._characterCreationManager._setArmorDyeIndex]._dyeParams);
            }
            // Flip toggles are copied into the save every frame, so FlipPartCheck and saving see
            // the current choices.
            _inCharGen = this;
            _charGen = true;
            StoreCharGenFlipToggles();
            return;
        }
        else
        {
            // Leaving that state clears both flags, so the next return to it resets the save
            // again.
            _charGen = false;
            _inCharGen = null;
            // Scaling, shadow and chat bubble are skipped for creation displays, such as the one
            // used while a main player exists.
            if (!_playerRaceModel._isCharacterCreationDisplay)
            {
                SetScale();
                SetInvDisplayScale();
                ShadowScale();
                ChatBubble();
            }
        }
        // A main player whose save file is already present gets its flag raised here.
        if (_isMainPlayer && !_hasSaveFile && _saveFile != null)
        {
            _hasSaveFile = true;
        }
    }

    /// <summary>
    /// Needs a save file, because depth is stored there. Height and width come from the selected
    /// profile on character select, otherwise from the live player's appearance when one is
    /// attached; failing both, they stay as they are.
    /// </summary>
    private void SetScale()
    {
        if (!_hasSaveFile) return;
        if (MainMenuManager._current._mainMenuCondition == MainMenuCondition.CharacterSelect)
        {
            _playerRaceModel._heightWeight = ProfileDataManager._current._characterFile._appearanceProfile._heightWeight;
            _playerRaceModel._widthWeight = ProfileDataManager._current._characterFile._appearanceProfile._widthWeight;
        }
        else if (_equipDisplay._player && _equipDisplay._player._pVisual)
        {
            _playerRaceModel._heightWeight = _equipDisplay._player._pVisual._playerAppearanceStruct._heightWeight;
            _playerRaceModel._widthWeight = _equipDisplay._player._pVisual._playerAppearanceStruct._widthWeight;
        }
        // With clamping on, the race's own ranges apply, with depth using the width range; under
        // the slider override, the user's limits apply instead. For example, a height of 1.5 with
        // a race range of 0.8 to 1.2 becomes 1.2.
        if (MainConfig._current._clampPlayerProportions.Value)
        {
            if (!MainConfig._current._sliderRangeOverride.Value)
            {
                _playerRaceModel._heightWeight = Mathf.Clamp(_playerRaceModel._heightWeight, _playerRaceModel._scriptablePlayerRace._raceDisplayParams._heightRange.x, _playerRaceModel._scriptablePlayerRace._raceDisplayParams._heightRange.y); // GameManager.LoadCharacterCreationGroup visual line
                _playerRaceModel._widthWeight = Mathf.Clamp(_playerRaceModel._widthWeight, _playerRaceModel._scriptablePlayerRace._raceDisplayParams._widthRange.x, _playerRaceModel._scriptablePlayerRace._raceDisplayParams._widthRange.y); // GameManager.LoadCharacterCreationGroup visual line
                _saveFile._depth = Mathf.Clamp(_saveFile._depth, _playerRaceModel._scriptablePlayerRace._raceDisplayParams._widthRange.x, _playerRaceModel._scriptablePlayerRace._raceDisplayParams._widthRange.y); // GameManager.LoadCharacterCreationGroup visual line
            }
            else
            {
                _playerRaceModel._heightWeight = Mathf.Clamp(_playerRaceModel._heightWeight, _limits[CondType.Height][MinMax.Min], _limits[CondType.Height][MinMax.Max]); // GameManager.LoadCharacterCreationGroup visual line
                _playerRaceModel._widthWeight = Mathf.Clamp(_playerRaceModel._widthWeight, _limits[CondType.Width][MinMax.Min], _limits[CondType.Width][MinMax.Max]); // GameManager.LoadCharacterCreationGroup visual line
                _saveFile._depth = Mathf.Clamp(_saveFile._depth, _limits[CondType.Depth][MinMax.Min], _limits[CondType.Depth][MinMax.Max]); // GameManager.LoadCharacterCreationGroup visual line
            }
        }
        // Depth from the save file becomes the z scale. Width 1.1, height 0.9 and depth 1.0 give
        // an armature scale of 1.1, 0.9, 1.0.
        _playerRaceModel._armatureTransform.localScale = new(_playerRaceModel._widthWeight, _playerRaceModel._heightWeight, _saveFile._depth);
    }

    // StatLogics.StateReset => RaceModelEquipDisplay.SetRaceModelDye => CharDisplayManager.SetInvDisplayScale
    internal void SetInvDisplayScale()
    {
        // Shrinks the inventory preview container for large characters and grows it for small
        // ones, using the largest armature axis. Above 1 the divisor drops by 0.4 but not below 1;
        // below 1 it rises by 0.25 but not above 1. A 1.6 character gives 1.2, so a container
        // scale of about 0.83; a 0.5 character gives 0.75, about 1.33; anything from 1 to 1.4
        // gives 1.
        if (!_isInventoryChar) return;
        float divisor = Mathf.Max(_playerRaceModel._armatureTransform.localScale.x, _playerRaceModel._armatureTransform.localScale.y, _playerRaceModel._armatureTransform.localScale.z);
        if (divisor != 1f) divisor = divisor > 1f ? Mathf.Max(divisor - 0.4f, 1f) : Mathf.Min(divisor + 0.25f, 1f);
        TabMenu._current._itemCell._raceModelDisplayContainer.localScale = Vector3.oneVector / divisor;
    }

    /// <summary>
    /// Runs only with the config option on and a chat bubble present, and places the bubble by the
    /// armature's height scale. Above 1 the height scale drops by 0.25 but not below 1; below 1 it
    /// rises by 0.1 but not above 1. Height 1.5 gives 1.25, so the bubble sits at y 7.75 with scale
    /// 3.75, 3.75, 1.25; height 0.8 gives 0.9 and y 5.58.
    /// </summary>
    private void ChatBubble()
    {
        if (MainConfig._current._fixSpeechBubbleToHead.Value && _equipDisplay._player && _equipDisplay._player._chatBehaviour && _equipDisplay._player._chatBehaviour._chatBubbleObject)
        {
            float divisor = _playerRaceModel._armatureTransform.localScale.y;
            if (divisor != 1f) divisor = divisor > 1f ? Mathf.Max(divisor - 0.25f, 1f) : Mathf.Min(divisor + 0.1f, 1f);
            _equipDisplay._player._chatBehaviour._chatBubbleObject.transform.localPosition = new(0, 6.2f * divisor, 0);
            _equipDisplay._player._chatBehaviour._chatBubbleObject.transform.localScale = new Vector3(3, 3, 1) * divisor;
        }
    }

    /// <summary>
    /// Copies the four colour values field by field into an existing profile.
    /// </summary>
    [Obsolete]
    private static void CopyColorAdjust(ColorAdjustShader_Profile colorAdjustToCopy, ColorAdjustShader_Profile colorAdjustToSet)
    {
        colorAdjustToSet._hue = colorAdjustToCopy._hue;
        colorAdjustToSet._saturation = colorAdjustToCopy._saturation;
        colorAdjustToSet._brightness = colorAdjustToCopy._brightness;
        colorAdjustToSet._contrast = colorAdjustToCopy._contrast;
    }

    // PlayerVisual.OnStartClient
    // GameManager.LoadCharacterCreationGroup
    // CharReInitDX
    // StaticBehavior => PlayerNetManager.ClientReference.SendRefreshCharModel (bad mainPlayer check)
    // StaticBehavior => PlayerNetManager.ClientReference.SendRefreshCharModel (no mainPlayer check)
    // VanitySpawncar.Awake
    // PlayerNetManager.ClientReference.ApplyCharacterChanges
    internal static void LoadMainPlayer(CharDisplayManager man)
    {
        // The load runs without being awaited here. The inventory model is linked only once it
        // finishes, so it shares the loaded save file.
        _ = LinkInventoryChar(man, man.LocalCharacterLoad()).ContinueWith(TaskExceptionHandler);
        // _local is assigned right away, while the load may still be running. Toggle states and
        // inventory icon assets are loaded in the same call.
        _local = man;
        LoadToggleStates();
        InventoryIconTimeStamps();
    }

    /// <summary>
    /// Links the inventory preview only if the tab menu's item cell has a race model with a manager
    /// on it; otherwise _inventoryChar keeps its previous value. An exception in the load skips the
    /// link and reaches the continuation handler.
    /// </summary>
    private static async Task LinkInventoryChar(CharDisplayManager man, Task load)
    {
        await load;
        if (TabMenu._current && TabMenu._current._itemCell && TabMenu._current._itemCell._setRaceModel && TabMenu._current._itemCell._setRaceModel.TryGetComponent(out CharDisplayManager inventoryManager))
        {
            _inventoryChar = inventoryManager;
            _inventoryChar._isInventoryChar = true;
            // The preview gets the main model's save file and the save flag, then repaints its
            // eyes and mouth from that save.
            _inventoryChar._saveFile = man._saveFile;
            _inventoryChar._hasSaveFile = true;
            _inventoryChar.RecolourEyes(_inventoryChar._saveFile.GetColourAdjust(Folder.Eyes));
            _inventoryChar.RecolourMouth(_inventoryChar._saveFile.GetColourAdjust(Folder.Mouth));
        }
    }

    // PlayerVisual.OnStartClient => CharDisplayManager.LoadMainPlayer
    // GameManager.LoadCharacterCreationGroup
    // CharReInitDX
    // StaticBehavior => PlayerNetManager.ClientReference.SendRefreshCharModel (bad mainPlayer check)
    // StaticBehavior => PlayerNetManager.ClientReference.SendRefreshCharModel (no mainPlayer check)
    // VanitySpawncar.Awake
    // PlayerNetManager.ClientReference.ApplyCharacterChanges
    internal async Task LocalCharacterLoad()
    {
        // Clearing the gear caches first means the slot refreshes after the load treat every item
        // as new, so none is skipped by the recache check.
        UncacheAll();
        // A new save gets depth from the current x scale, all four slots dyed from the profile's
        // helm dye index, and part markers recorded from the current indexes, once. An existing
        // save re-applies its stored dyes.
        _saveFile = await SaveFile.GetSaveFileAsync(ProfileDataManager._current.SelectedFileIndex);
        if (_saveFile._newSave)
        {
            _saveFile._depth = _playerRaceModel._armatureTransform.localScale.x;
            foreach (Folder slot in _itemSlots) SetSlotDye(slot, GameManager._current._statLogics._armorDyes[ProfileDataManager._current._characterFile._appearanceProfile._helmDyeIndex]._dyeParams);
            StorePartMarkers();
            _saveFile._newSave = false;
        }
        else
        {
            // An existing save repaints the eyes and mouth and redyes each gear slot from its
            // stored profiles.
            RecolourEyes(_saveFile.GetColourAdjust(Folder.Eyes));
            RecolourMouth(_saveFile.GetColourAdjust(Folder.Mouth));
            foreach (Folder slot in _itemSlots) SetSlotDye(slot, _saveFile.GetColourAdjust(slot));
        }
        // Both branches end by mapping stored part names back to indexes. _hasSaveFile is raised
        // only after that, so unless an earlier load set the flag, refreshes during the load still
        // see no save.
        LoadPartMarkers();
        _hasSaveFile = true;
    }

    // StaticBehavior => PlayerNetManager.ClientReference.SendRefreshCharModel
    // PlayerNetManager.ClientReference.ApplyCharacterChanges
    // CharDesignerMenu
    internal void OtherCharacterLoad()
    {
        // Builds an empty save for a character that is not local. Depth comes from its current x
        // scale, and every gear slot is dyed from its equipped dye item, or else from its dye
        // index limited to the last entry: index 9 with six dyes uses index 5. Part markers and
        // flip states are not loaded here.
        Log($"OtherCharacterLoad : {_equipDisplay._player._nickname} : Dye - {(_equipDisplay._setArmorDye != null && _equipDisplay._setArmorDye ? _equipDisplay._setArmorDye._itemName : (object)_equipDisplay._dyeIndex)}");
        _saveFile = SaveFile.GetEmptySaveFile();
        _saveFile._depth = _playerRaceModel._armatureTransform.localScale.x;
        foreach (Folder slot in _itemSlots) SetSlotDye(slot, _equipDisplay._setArmorDye != null && _equipDisplay._setArmorDye ? _equipDisplay._setArmorDye._dyeParams : GameManager._current._statLogics._armorDyes[Math.Min(_equipDisplay._dyeIndex, GameManager._current._statLogics._armorDyes.Length - 1)]._dyeParams);
        _hasSaveFile = true;
    }

    // CharDesignerMenu
    // VanitySpawncar.Awake
    internal void StorePartMarkers()
    {
        // For each part type, records the name of the part at the selected profile's index, or an
        // empty string when the lookup finds none. GetPartIndex reads from the profile, not from
        // the model.
        foreach (Folder type in _partTypes) _saveFile[type] = PartDictionary.TryGetPartName(type, _race, GetPartIndex(type), out string marker) ? marker : string.Empty;
    }

    // PartDesignerMenu
    // PartsPlusVanityPortable
    // PartsPlusCharGen
    internal string GetPartMarker(Folder partType) => _saveFile[partType];

    // CharGenSpawncar
    internal void SetPartMarker(Folder partType, string marker)
    {
        // Overwrites one stored marker. The model does not change until LoadPartMarkers maps it
        // back.
        _saveFile[partType] = marker;
    }

    // CharDesignerMenu
    // VanitySpawncar.Awake
    // CharPackSlot
    // UnpackSlot
    // non-custom character choice via CharacterSelectManager.Select_CharacterFile
    internal void LoadPartMarkers()
    {
        // Each stored name that resolves to an index for this race is applied to the model, and
        // for the main player to the profile as well. Names that do not resolve leave that part as
        // it is.
        foreach (Folder type in _partTypes)
        {
            if (PartDictionary.TryGetPartIndex(type, _race, _saveFile[type], out int index))
            {
                if (_isMainPlayer) SetSavePartIndex(type, index);
                SetDisplayPartIndex(type, index);
            }
        }
    }

    /// <summary>
    /// Reads the selected profile's stored index for a part type; any folder outside _partTypes
    /// throws.
    /// </summary>
    private static int GetPartIndex(Folder type) => type switch
    {
        Folder.Ears => ProfileDataManager._current._characterFile._appearanceProfile._setEar,
        Folder.Eyes => ProfileDataManager._current._characterFile._appearanceProfile._setEye,
        Folder.Hair => ProfileDataManager._current._characterFile._appearanceProfile._setHairStyle,
        Folder.Mouth => ProfileDataManager._current._characterFile._appearanceProfile._setMouth,
        Folder.Skin => ProfileDataManager._current._characterFile._appearanceProfile._setTexture,
        Folder.Misc => ProfileDataManager._current._characterFile._appearanceProfile._setMisc,
        Folder.Tail => ProfileDataManager._current._characterFile._appearanceProfile._setTail,
        _ => throw new InvalidOperationException("Part type not valid!"),
    };

    /// <summary>
    /// Passes an index through the matching PlayerRaceModel setter; any other folder throws.
    /// </summary>
    private void SetDisplayPartIndex(Folder type, int index)
    {
        switch (type)
        {
            case Folder.Ears:
                _ = _playerRaceModel.SetEarIndex = _playerRaceModel.SetEarIndex != index ? index : _playerRaceModel.SetEarIndex; // PlayerRaceModel.SetEarIndex
                break;
            case Folder.Eyes:
                _ = _playerRaceModel.SetEyeIndex = _playerRaceModel.SetEyeIndex != index ? index : _playerRaceModel.SetEyeIndex; // PlayerRaceModel.SetEyeIndex
                break;
            case Folder.Hair:
                _ = _playerRaceModel.SetHairIndex = _playerRaceModel.SetHairIndex != index ? index : _playerRaceModel.SetHairIndex; // PlayerRaceModel.SetHairIndex
                break;
            case Folder.Mouth:
                _ = _playerRaceModel.SetMouthIndex = _playerRaceModel.SetMouthIndex != index ? index : _playerRaceModel.SetMouthIndex; // PlayerRaceModel.SetMouthIndex
                break;
            case Folder.Skin:
                _ = _playerRaceModel.SetTextureIndex = _playerRaceModel.SetTextureIndex != index ? index : _playerRaceModel.SetTextureIndex; // PlayerRaceModel.SetTextureIndex
                break;
            case Folder.Misc:
                _ = _playerRaceModel.SetMiscIndex = _playerRaceModel.SetMiscIndex != index ? index : _playerRaceModel.SetMiscIndex; // PlayerRaceModel.SetMiscIndex
                break;
            case Folder.Tail:
                _ = _playerRaceModel.SetTailIndex = _playerRaceModel.SetTailIndex != index ? index : _playerRaceModel.SetTailIndex; // PlayerRaceModel.SetTailIndex
                break;
            default: throw new InvalidOperationException("Part type not valid!");
        }
    }

    /// <summary>
    /// Writes the index into the selected profile's appearance data, so the main player's profile
    /// stays in step with the loaded markers; any other folder throws.
    /// </summary>
    private static void SetSavePartIndex(Folder type, int index)
    {
        switch (type)
        {
            case Folder.Ears:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setEar = index;
                break;
            case Folder.Eyes:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setEye = index;
                break;
            case Folder.Hair:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setHairStyle = index;
                break;
            case Folder.Mouth:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setMouth = index;
                break;
            case Folder.Skin:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setTexture = index;
                break;
            case Folder.Misc:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setMisc = index;
                break;
            case Folder.Tail:
                _ = ProfileDataManager._current._characterFile._appearanceProfile._setTail = index;
                break;
            default: throw new InvalidOperationException("Part type not valid!");
        }
    }

    // CharDesignerMenu
    // RaceDisplayDesignerMenu
    // VanitySpawncar.ExecuteRefresh
    internal bool FlipPartCheck(FlipStates type)
    {
        // On a creation display, the live toggles decide: the vanity mirror's when a main player
        // exists, the character generator's otherwise. Any other model reads its save file and
        // reports false when it has none.
        return _playerRaceModel._isCharacterCreationDisplay ?
            Player._mainPlayer ? VanityMirrorDX.FlipTogglesCheck(type) : CharGenDX.FlipTogglesCheck(type) :
            _saveFile?.FlipStateGet(type) ?? false;
    }

    // PlayerNetManager.ClientReference.FlipStatesIn
    internal FlipStates GetFlipStates() => _saveFile._flipStates;

    // PlayerNetManager.ClientReference.FlipStatesIn
    internal void SetFlipStates(FlipStates flipState)
    {
        // Replaces all flip bits at once with the received set.
        _saveFile._flipStates = flipState;
    }

    /// <summary>
    /// Copies the six character generator toggles into the save file. Update calls this every frame
    /// on the creation display.
    /// </summary>
    private void StoreCharGenFlipToggles()
    {
        _saveFile.FlipStateSet(FlipStates.Hair, CharGenDX.FlipTogglesCheck(FlipStates.Hair));
        _saveFile.FlipStateSet(FlipStates.Ears, CharGenDX.FlipTogglesCheck(FlipStates.Ears));
        _saveFile.FlipStateSet(FlipStates.Eyes, CharGenDX.FlipTogglesCheck(FlipStates.Eyes));
        _saveFile.FlipStateSet(FlipStates.Mouth, CharGenDX.FlipTogglesCheck(FlipStates.Mouth));
        _saveFile.FlipStateSet(FlipStates.Misc, CharGenDX.FlipTogglesCheck(FlipStates.Misc));
        _saveFile.FlipStateSet(FlipStates.Tail, CharGenDX.FlipTogglesCheck(FlipStates.Tail));
    }

    /// <summary>
    /// Copies the vanity mirror toggles, and sends the new set through CT.FlipStatesOut only when
    /// some bit changed; otherwise nothing is sent.
    /// </summary>
    internal void StoreVanityMirrorFlipToggles()
    {
        FlipStates prev = GetFlipStates();
        _saveFile.FlipStateSet(FlipStates.Hair, VanityMirrorDX.FlipTogglesCheck(FlipStates.Hair));
        _saveFile.FlipStateSet(FlipStates.Ears, VanityMirrorDX.FlipTogglesCheck(FlipStates.Ears));
        _saveFile.FlipStateSet(FlipStates.Eyes, VanityMirrorDX.FlipTogglesCheck(FlipStates.Eyes));
        _saveFile.FlipStateSet(FlipStates.Mouth, VanityMirrorDX.FlipTogglesCheck(FlipStates.Mouth));
        _saveFile.FlipStateSet(FlipStates.Misc, VanityMirrorDX.FlipTogglesCheck(FlipStates.Misc));
        _saveFile.FlipStateSet(FlipStates.Tail, VanityMirrorDX.FlipTogglesCheck(FlipStates.Tail));
        FlipStates next = GetFlipStates();
        if (prev != next) CT.FlipStatesOut(next);
    }

    /// <summary>
    /// Mirrors the eye and mouth textures with a UV scale of -1 on x and an offset of 1, and undoes
    /// it with scale 1 and offset 0.
    /// </summary>
    internal void RefreshExpression()
    {
        bool flipEyes = FlipPartCheck(FlipStates.Eyes);
        bool flipMouth = FlipPartCheck(FlipStates.Mouth);
        _faceMats[0].mainTextureScale = flipEyes ? _flipX : Vector2.oneVector;
        _faceMats[0].mainTextureOffset = flipEyes ? _offsetX : Vector2.zeroVector;
        EyeTextureGroup eyeTexture = _playerRaceModel._scriptablePlayerRace._eyeTextures[_playerRaceModel._setEyeIndex];
        // When the eye material has no texture and one eye is closed, it takes the other side's
        // texture and mirrors it the opposite way to the flip setting, so flipped eyes show it
        // unmirrored. The centre texture is the last fallback.
        if (_faceMats[0].mainTexture == null && _playerRaceModel._currentEyeCondition is EyeCondition.LeftClosed or EyeCondition.RightClosed)
        {
            _faceMats[0].mainTexture = _playerRaceModel._currentEyeCondition == EyeCondition.LeftClosed ? eyeTexture._right : eyeTexture._left;
            if (_faceMats[0].mainTexture != null) _faceMats[0].mainTextureScale = !flipEyes ? _flipX : Vector2.oneVector;
        }
        if (_faceMats[0].mainTexture == null) _faceMats[0].mainTexture = eyeTexture._center;
        // Most races flip the mouth on face material 1. For Byrdle, the mouth is the current
        // skinned misc part's material, which also gets the open or closed mouth texture for the
        // current condition; a Byrdle race with no mouth textures stops before that.
        if (_race != RaceType.Byrdle)
        {
            _faceMats[1].mainTextureScale = flipMouth ? _flipX : Vector2.oneVector;
            _faceMats[1].mainTextureOffset = flipMouth ? _offsetX : Vector2.zeroVector;
        }
        else
        {
            if (_playerRaceModel._scriptablePlayerRace._mouthTextures.Length == 0) return;
            Material mat = _playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex].material;
            mat.mainTextureScale = flipMouth ? _flipX : Vector2.oneVector;
            mat.mainTextureOffset = flipMouth ? _offsetX : Vector2.zeroVector;
            MouthTextureGroup mouthTexture = _playerRaceModel._scriptablePlayerRace._mouthTextures[_playerRaceModel._setMouthIndex];
            switch (_playerRaceModel._currentMouthCondition)
            {
                case MouthCondition.Closed:
                    if (mouthTexture._closed != null) mat.mainTexture = mouthTexture._closed;
                    break;
                case MouthCondition.Open:
                    if (mouthTexture._open != null) mat.mainTexture = mouthTexture._open;
                    break;
            }
        }
    }

    /// <summary>
    /// Boob weight goes to shape 0 of the base, armor and overlay meshes. A boob-override chest
    /// mesh takes only the positive part, so -20 becomes 0.
    /// </summary>
    internal void RefreshBoobWeights()
    {
        _playerRaceModel._baseBoobMesh.SetBlendShapeWeight(0, _playerRaceModel._boobWeight);
        _equipDisplay._armorBoobMesh.SetBlendShapeWeight(0, _playerRaceModel._boobWeight);
        if (_equipDisplay._chestPieceMeshRender.sharedMesh && _equipDisplay._usingBoobOverrideChestMesh) _equipDisplay._chestPieceMeshRender.SetBlendShapeWeight(0, Mathf.Max(0, _playerRaceModel._boobWeight));
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Boobs)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(0, _playerRaceModel._boobWeight);
        }
    }

    /// <summary>
    /// Body shape 3 gets the muzzle weight, or 0 under the same rule as SetSkinOverlaysWeights. The
    /// face mesh's shape 1 always receives the full muzzle weight.
    /// </summary>
    internal void RefreshMuzzleWeights()
    {
        if (_playerRaceModel._headCulled || (_playerRaceModel._scriptablePlayerRace._muzzleWeightIsHead && _playerRaceModel._baseBodyMesh.GetBlendShapeWeight(4) != 0f))
        {
            _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(3, 0f);
            _equipDisplay._armorBodyMesh.SetBlendShapeWeight(3, 0f);
            if (_equipDisplay._chestPieceLegRender.sharedMesh) _equipDisplay._chestPieceLegRender.SetBlendShapeWeight(3, 0f);
            foreach (SkinnedMeshRenderer renderer in _skinOverlays_Body)
            {
                if (renderer == null) continue;
                renderer.SetBlendShapeWeight(3, 0f);
            }
        }
        else
        {
            _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(3, _playerRaceModel._muzzleWeight);
            _equipDisplay._armorBodyMesh.SetBlendShapeWeight(3, _playerRaceModel._muzzleWeight);
            if (_equipDisplay._chestPieceLegRender.sharedMesh) _equipDisplay._chestPieceLegRender.SetBlendShapeWeight(3, _playerRaceModel._muzzleWeight);
            foreach (SkinnedMeshRenderer renderer in _skinOverlays_Body)
            {
                if (renderer == null) continue;
                renderer.SetBlendShapeWeight(3, _playerRaceModel._muzzleWeight);
            }
        }
        _playerRaceModel._faceMesh.SetBlendShapeWeight(1, _playerRaceModel._muzzleWeight);
    }

    /// <summary>
    /// Torso weight goes to shape 2. The chest mesh receives it only when it is not the
    /// boob-override mesh.
    /// </summary>
    internal void RefreshTorsoWeights()
    {
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(2, _playerRaceModel._torsoWeight);
        _equipDisplay._armorBodyMesh.SetBlendShapeWeight(2, _playerRaceModel._torsoWeight);
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Body)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(2, _playerRaceModel._torsoWeight);
        }
        if (_equipDisplay._chestPieceLegRender.sharedMesh) _equipDisplay._chestPieceLegRender.SetBlendShapeWeight(2, _playerRaceModel._torsoWeight);
        if (_equipDisplay._chestPieceMeshRender.sharedMesh && !_equipDisplay._usingBoobOverrideChestMesh) _equipDisplay._chestPieceMeshRender.SetBlendShapeWeight(2, _playerRaceModel._torsoWeight);
    }

    /// <summary>
    /// Arm weight goes to shape 0 of the base, armor and overlay meshes, and to the game arm cuff
    /// when it has a mesh.
    /// </summary>
    internal void RefreshArmWeights()
    {
        _playerRaceModel._baseArmMesh.SetBlendShapeWeight(0, _playerRaceModel._armWeight);
        _equipDisplay._armorArmMesh.SetBlendShapeWeight(0, _playerRaceModel._armWeight);
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Arms)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(0, _playerRaceModel._armWeight);
        }
        if (_equipDisplay._armCuffMeshRender.sharedMesh) _equipDisplay._armCuffMeshRender.SetBlendShapeWeight(0, _playerRaceModel._armWeight);
    }

    /// <summary>
    /// Belly weight goes to body shape 0 and to shape 1 of the robe skirt and the leg pieces. The
    /// hip mesh gets it only if it has a _bellyWeight shape, and 0 otherwise.
    /// </summary>
    internal void RefreshBellyWeights()
    {
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(0, _playerRaceModel._bellyWeight);
        _equipDisplay._armorBodyMesh.SetBlendShapeWeight(0, _playerRaceModel._bellyWeight);
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Body)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(0, _playerRaceModel._bellyWeight);
        }
        if (_equipDisplay._chestPieceLegRender.sharedMesh) _equipDisplay._chestPieceLegRender.SetBlendShapeWeight(0, _playerRaceModel._bellyWeight);
        if (_equipDisplay._robeSkirtMeshRender.sharedMesh) _equipDisplay._robeSkirtMeshRender.SetBlendShapeWeight(1, _playerRaceModel._bellyWeight);
        if (_equipDisplay._chestPieceHipMeshRender.sharedMesh) _equipDisplay._chestPieceHipMeshRender.SetBlendShapeWeight(1, (_equipDisplay._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_bellyWeight") != -1) ? _playerRaceModel._bellyWeight : 0f);
        if (_equipDisplay._chestPieceMeshRender.sharedMesh && !_equipDisplay._usingBoobOverrideChestMesh) _equipDisplay._chestPieceMeshRender.SetBlendShapeWeight(0, _playerRaceModel._bellyWeight);
        // Leg pieces are updated only while enabled and holding a mesh.
        if (_equipDisplay._legPieceMeshRender_01.enabled && _equipDisplay._legPieceMeshRender_01.sharedMesh) _equipDisplay._legPieceMeshRender_01.SetBlendShapeWeight(1, _playerRaceModel._bellyWeight);
        if (_equipDisplay._legPieceMeshRender_02.enabled && _equipDisplay._legPieceMeshRender_02.sharedMesh) _equipDisplay._legPieceMeshRender_02.SetBlendShapeWeight(1, _playerRaceModel._bellyWeight);
        if (_equipDisplay._legPieceMeshRender_03.enabled && _equipDisplay._legPieceMeshRender_03.sharedMesh) _equipDisplay._legPieceMeshRender_03.SetBlendShapeWeight(1, _playerRaceModel._bellyWeight);
        if (_equipDisplay._legPieceMeshRender_04.enabled && _equipDisplay._legPieceMeshRender_04.sharedMesh) _equipDisplay._legPieceMeshRender_04.SetBlendShapeWeight(1, _playerRaceModel._bellyWeight);
    }

    /// <summary>
    /// Splits bottomWeight by sign into a positive shape and a shape holding the size of a negative
    /// weight, on every mesh that has them. With 40, shape 1 gets 40 and the negative shape 0; with
    /// -25, shape 1 gets 0 and the negative shape 25. The negative shape is index 5 when the equip
    /// display has head blend weights and 4 otherwise.
    /// </summary>
    internal void RefreshBottomWeights()
    {
        int hWB = _playerRaceModel._equipDisplay._hasHeadBlendWeights ? 5 : 4;
        bool negativeBottomWeights = _playerRaceModel._bottomWeight < 0f;
        float weightNeg = _playerRaceModel._bottomWeight * -1f;
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(1, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
        _equipDisplay._armorBodyMesh.SetBlendShapeWeight(1, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
        _playerRaceModel._baseBodyMesh.SetBlendShapeWeight(hWB, negativeBottomWeights ? weightNeg : 0f);
        _equipDisplay._armorBodyMesh.SetBlendShapeWeight(hWB, negativeBottomWeights ? weightNeg : 0f);
        foreach (SkinnedMeshRenderer renderer in _skinOverlays_Body)
        {
            if (renderer == null) continue;
            renderer.SetBlendShapeWeight(1, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            renderer.SetBlendShapeWeight(hWB, negativeBottomWeights ? weightNeg : 0f);
        }
        // Feet take only the negative part, and only for races whose feet follow thigh weights.
        if (_playerRaceModel._scriptablePlayerRace._feetUseThighWeights)
        {
            _playerRaceModel._baseFeetMesh.SetBlendShapeWeight(0, negativeBottomWeights ? weightNeg : 0f);
            _equipDisplay._armorFeetMesh.SetBlendShapeWeight(0, negativeBottomWeights ? weightNeg : 0f);
            foreach (SkinnedMeshRenderer renderer in _skinOverlays_Feet)
            {
                if (renderer == null) continue;
                renderer.SetBlendShapeWeight(0, negativeBottomWeights ? weightNeg : 0f);
            }
        }
        if (_equipDisplay._chestPieceLegRender.sharedMesh)
        {
            _equipDisplay._chestPieceLegRender.SetBlendShapeWeight(1, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            _equipDisplay._chestPieceLegRender.SetBlendShapeWeight(hWB, negativeBottomWeights ? weightNeg : 0f);
        }
        // The robe skirt uses shape 0 for the positive part and shape 2 for the negative part.
        if (_equipDisplay._robeSkirtMeshRender.sharedMesh)
        {
            _equipDisplay._robeSkirtMeshRender.SetBlendShapeWeight(0, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            _equipDisplay._robeSkirtMeshRender.SetBlendShapeWeight(2, negativeBottomWeights ? weightNeg : 0f);
        }
        // The hip mesh changes only when the cached chest asks for thigh blend shapes and the mesh
        // has a _thigh or _thighWeight shape.
        if (_equipDisplay._chestPieceHipMeshRender.sharedMesh && _cachedChest && _cachedChest._hipMeshDisplay && _cachedChest._hipMeshDisplay._useThighBlendshape)
        {
            if (_equipDisplay._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_thigh") != -1 || _equipDisplay._chestPieceHipMeshRender.sharedMesh.GetBlendShapeIndex("_thighWeight") != -1)
            {
                _equipDisplay._chestPieceHipMeshRender.SetBlendShapeWeight(0, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
                _equipDisplay._chestPieceHipMeshRender.SetBlendShapeWeight(2, negativeBottomWeights ? weightNeg : 0f);
            }
        }
        if (_equipDisplay._chestPieceMeshRender.sharedMesh && !_equipDisplay._usingBoobOverrideChestMesh) _equipDisplay._chestPieceMeshRender.SetBlendShapeWeight(1, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
        // Leg pieces take the positive part on shape 0 and the negative part on shape 2, the
        // latter only when they have a _thigh shape.
        if (_equipDisplay._legPieceMeshRender_01.enabled && _equipDisplay._legPieceMeshRender_01.sharedMesh)
        {
            _equipDisplay._legPieceMeshRender_01.SetBlendShapeWeight(0, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            if (_equipDisplay._legPieceMeshRender_01.sharedMesh.GetBlendShapeIndex("_thigh") != -1) _equipDisplay._legPieceMeshRender_01.SetBlendShapeWeight(2, negativeBottomWeights ? weightNeg : 0f);
        }
        if (_equipDisplay._legPieceMeshRender_02.enabled && _equipDisplay._legPieceMeshRender_02.sharedMesh)
        {
            _equipDisplay._legPieceMeshRender_02.SetBlendShapeWeight(0, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            if (_equipDisplay._legPieceMeshRender_02.sharedMesh.GetBlendShapeIndex("_thigh") != -1) _equipDisplay._legPieceMeshRender_02.SetBlendShapeWeight(2, negativeBottomWeights ? weightNeg : 0f);
        }
        if (_equipDisplay._legPieceMeshRender_03.enabled && _equipDisplay._legPieceMeshRender_03.sharedMesh)
        {
            _equipDisplay._legPieceMeshRender_03.SetBlendShapeWeight(0, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            if (_equipDisplay._legPieceMeshRender_03.sharedMesh.GetBlendShapeIndex("_thigh") != -1) _equipDisplay._legPieceMeshRender_03.SetBlendShapeWeight(2, negativeBottomWeights ? weightNeg : 0f);
        }
        if (_equipDisplay._legPieceMeshRender_04.enabled && _equipDisplay._legPieceMeshRender_04.sharedMesh)
        {
            _equipDisplay._legPieceMeshRender_04.SetBlendShapeWeight(0, negativeBottomWeights ? 0f : _playerRaceModel._bottomWeight);
            if (_equipDisplay._legPieceMeshRender_04.sharedMesh.GetBlendShapeIndex("_thigh") != -1) _equipDisplay._legPieceMeshRender_04.SetBlendShapeWeight(2, negativeBottomWeights ? weightNeg : 0f);
        }
    }

    /// <summary>
    /// Applies the model's misc colour profile to the selected misc part, checking the plain and
    /// skinned lists separately and skipping null entries.
    /// </summary>
    internal void RecolourMisc()
    {
        if (_playerRaceModel._cachedMiscDisplays.Length != 0)
        {
            if (_playerRaceModel._cachedMiscDisplays[_playerRaceModel._setMiscIndex] != null) SetColorAdjust(_playerRaceModel._cachedMiscDisplays[_playerRaceModel._setMiscIndex].material, _playerRaceModel._setMiscColorProfile);
        }
        if (_playerRaceModel._cachedSkinnedMiscDisplays.Length != 0)
        {
            if (_playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex] != null) SetColorAdjust(_playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex].material, _playerRaceModel._setMiscColorProfile);
        }
    }

    /// <summary>
    /// Hair takes the skin profile when the model ties hair hue to body hue, and its own hair
    /// profile otherwise.
    /// </summary>
    internal void RecolourHair()
    {
        SetColorAdjust(_playerRaceModel._hairStyleMeshRenderer.material, _playerRaceModel._hairHueIsBodyHue ? _playerRaceModel._setSkinColorProfile : _playerRaceModel._setHairColorProfile);
    }

    /// <summary>
    /// Asks each part folder to load the custom asset for the currently selected index.
    /// BumpTimestamps calls this every minute.
    /// </summary>
    internal void LoadCustomParts()
    {
        EyesPartFolder.LoadCustomPart(_race, _playerRaceModel._setEyeIndex);
        MouthPartFolder.LoadCustomPart(_race, _playerRaceModel._setMouthIndex);
        SkinPartFolder.LoadCustomPart(_race, _playerRaceModel._setTextureIndex);
        HairPartFolder.LoadCustomPart(_race, _playerRaceModel._setHairIndex);
        MiscPartFolder.LoadCustomPart(_race, _playerRaceModel._setMiscIndex);
        TailPartFolder.LoadCustomPart(_race, _playerRaceModel._setTailIndex);
        EarsPartFolder.LoadCustomPart(_race, _playerRaceModel._setEarIndex);
    }

    /// <summary>
    /// Reapplies every skin texture and the skin colour profile from the selected skin group. The
    /// material arrays are read from the renderers if they are still null, and assigned back at the
    /// end.
    /// </summary>
    internal void RefreshSkinTexture()
    {
        ScriptablePlayerRace scriptableRace = _playerRaceModel._scriptablePlayerRace;
        SkinTextureGroup skinTextureGroup = scriptableRace._skinTextureGroups[_playerRaceModel._setTextureIndex];
        if (_bodyMats == null) _bodyMats = _playerRaceModel._baseBodyMesh.materials;
        if (_armMats == null) _armMats = _playerRaceModel._baseArmMesh.materials;
        if (_feetMats == null) _feetMats = _playerRaceModel._baseFeetMesh.materials;
        // The head and both leg materials get Texture2D.blackTexture while culled; the feet always
        // use the leg texture.
        _bodyMats[scriptableRace._headMaterialIndex].mainTexture = _playerRaceModel._headCulled ? Texture2D.blackTexture : skinTextureGroup._headTexture;
        _bodyMats[scriptableRace._bodyMaterialIndex].mainTexture = skinTextureGroup._bodyTexture;
        _armMats[scriptableRace._armMaterialIndex].mainTexture = skinTextureGroup._bodyTexture;
        if (_playerRaceModel._displayBoobs) _playerRaceModel._baseBoobMesh.material.mainTexture = skinTextureGroup._bodyTexture;
        _bodyMats[scriptableRace._upperLegMaterialIndex].mainTexture = _playerRaceModel._legsCulled ? Texture2D.blackTexture : skinTextureGroup._legTexture;
        _bodyMats[scriptableRace._lowerLegMaterialIndex].mainTexture = _playerRaceModel._legsCulled ? Texture2D.blackTexture : skinTextureGroup._legTexture;
        _feetMats[0].mainTexture = skinTextureGroup._legTexture;
        if (_playerRaceModel._cachedEarDisplays.Length != 0 && _playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex] != null)
        {
            _playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex].material.mainTexture = skinTextureGroup._earTexture;
            SetColorAdjust(_playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex].material, _playerRaceModel._setSkinColorProfile);
        }
        _playerRaceModel._hairStyleMeshRenderer.material.mainTexture = skinTextureGroup._hairTexture;
        SetColorAdjust(_playerRaceModel._hairStyleMeshRenderer.material, _playerRaceModel._hairHueIsBodyHue ? _playerRaceModel._setSkinColorProfile : _playerRaceModel._setHairColorProfile);
        // Byrdle hair material 1 keeps scale 1 for hair indexes below _byrdleVanillaHairsCount and
        // gets scale 0 for higher ones.
        if (_race == RaceType.Byrdle)
        {
            Material[] materialArray = _playerRaceModel._hairStyleMeshRenderer.materials;
            if (materialArray.Length != 0) materialArray[1].mainTextureScale = _playerRaceModel._setHairIndex < _byrdleVanillaHairsCount ? Vector2.oneVector : Vector2.zeroVector;
            _playerRaceModel._hairStyleMeshRenderer.materials = materialArray;
        }
        if (_playerRaceModel._cachedTails.Length != 0 && _playerRaceModel._cachedTails[_playerRaceModel._setTailIndex] != null)
        {
            _playerRaceModel._cachedTails[_playerRaceModel._setTailIndex].material.mainTexture = skinTextureGroup._tailTexture;
            if (_playerRaceModel._tailIsBodyColor) SetColorAdjust(_playerRaceModel._cachedTails[_playerRaceModel._setTailIndex].material, _playerRaceModel._setSkinColorProfile);
        }
        // Chang copies the arm texture to arm material 0, and the head texture, or black while the
        // head is culled, to body material 4. Kubold gives its second arm, feet and armor feet
        // materials the body texture.
        if (_race == RaceType.Chang)
        {
            if (_armMats.Length > 1) _armMats[0].mainTexture = _armMats[scriptableRace._armMaterialIndex].mainTexture;
            if (_bodyMats.Length > 4) _bodyMats[4].mainTexture = !_playerRaceModel._headCulled ? _bodyMats[scriptableRace._headMaterialIndex].mainTexture : Texture2D.blackTexture;
        }
        if (_race == RaceType.Kubold)
        {
            if (_armMats.Length > 1) _armMats[1].mainTexture = skinTextureGroup._bodyTexture;
            if (_feetMats.Length > 1) _feetMats[1].mainTexture = skinTextureGroup._bodyTexture;
            if (_equipDisplay._armorFeetMats.Length > 1) _equipDisplay._armorFeetMats[1].mainTexture = skinTextureGroup._bodyTexture;
        }
        // The colour profile is applied after all textures; every body material receives it
        // through the final loop.
        SetColorAdjust(_armMats[scriptableRace._armMaterialIndex], _playerRaceModel._setSkinColorProfile);
        if (scriptableRace._useArmMaterialIndex_2) SetColorAdjust(_armMats[scriptableRace._armMaterialIndex_2], _playerRaceModel._setSkinColorProfile);
        _playerRaceModel._baseArmMesh.materials = _armMats;
        SetColorAdjust(_feetMats[0], _playerRaceModel._setSkinColorProfile);
        if (scriptableRace._useFeetMaterialIndex) SetColorAdjust(_feetMats[scriptableRace._feetMaterialIndex], _playerRaceModel._setSkinColorProfile);
        _playerRaceModel._baseFeetMesh.materials = _feetMats;
        if (_playerRaceModel._displayBoobs) SetColorAdjust(_playerRaceModel._baseBoobMesh.material, _playerRaceModel._setSkinColorProfile);
        foreach (Material material in _bodyMats) SetColorAdjust(material, _playerRaceModel._setSkinColorProfile);
        _playerRaceModel._baseBodyMesh.materials = _bodyMats;
    }

    /// <summary>
    /// Scrolls all body, arm and feet materials together, using body material 0's offset as the
    /// running value. Each axis is limited to -1..1 per second, scaled by frame time and wrapped
    /// into 0..1: at 0.98 with a speed of 2 and a 0.05 second frame, 0.98 + 0.05 = 1.03 wraps to
    /// 0.03. When the skin does not scroll, every offset is set back to zero each frame.
    /// </summary>
    private void SkinTexScroll()
    {
        bool b = SkinPartFolder.CheckTextureScrolling(_race, _playerRaceModel._setTextureIndex, out Vector2 offset);
        Vector2 vector = !b ? Vector2.zeroVector : new(Mathf.Repeat(_bodyMats[0].mainTextureOffset.x + Mathf.Clamp(offset.x, -1f, 1f) * Time.deltaTime, 1f), Mathf.Repeat(_bodyMats[0].mainTextureOffset.y + Mathf.Clamp(offset.y, -1f, 1f) * Time.deltaTime, 1f));
        for (int i = 0; i < _bodyMats.Length; i++) _bodyMats[i].mainTextureOffset = vector;
        for (int i = 0; i < _armMats.Length; i++) _armMats[i].mainTextureOffset = vector;
        for (int i = 0; i < _feetMats.Length; i++) _feetMats[i].mainTextureOffset = vector;
        // Hair, ears and tail follow the same offset unless their custom part has its own texture,
        // in which case they stay at zero.
        _playerRaceModel._hairStyleMeshRenderer.material.mainTextureOffset = HairPartFolder.CheckForOverrideTexture(_race, _playerRaceModel._setHairIndex) ? Vector2.zeroVector : vector;
        if (_playerRaceModel._cachedEarDisplays.Length != 0)
        {
            if (_playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex] != null) _playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex].material.mainTextureOffset = EarsPartFolder.CheckForOverrideTexture(_race, _playerRaceModel._setEarIndex) ? Vector2.zeroVector : vector;
        }
        if (_playerRaceModel._cachedTails.Length != 0)
        {
            if (_playerRaceModel._cachedTails[_playerRaceModel._setTailIndex] != null) _playerRaceModel._cachedTails[_playerRaceModel._setTailIndex].material.mainTextureOffset = TailPartFolder.CheckForOverrideTexture(_race, _playerRaceModel._setTailIndex) ? Vector2.zeroVector : vector;
        }
    }

    // CharDesignerMenu
    // RaceDisplayDesignerMenu
    // PartDesignerMenu
    // GameManager.ToggleCharacterCreationGroup
    // WellFlippedIcon.SuspendCharacterFlip
    // PlayerRaceModel.RefreshPlayerRaceModel
    // for customparts that arent in the game's data list, intended to be run at specific points in app's life
    // instead of per frame
    internal void RefreshHairstyle()
    {
        // A custom hair folder supplies the mesh, texture and transform, using the helm variant
        // when the model uses helm hair; a flip multiplies that scale by -1 on x. Game hair is
        // reset to the identity transform, mirrored when flipped.
        bool flipHair = FlipPartCheck(FlipStates.Hair);
        if (HairPartFolder._dictionary.TryGetPart(_race, _playerRaceModel._setHairIndex, out HairPartFolder folder))
        {
            folder.AttemptMeshAssign(_playerRaceModel._scriptablePlayerRace, _playerRaceModel._hairStyleMeshFilter, _playerRaceModel._useHelmHair);
            if (folder.TryGetTexture(out Texture2D tex)) _playerRaceModel._hairStyleMeshRenderer.material.mainTexture = tex;
            if (_playerRaceModel._useHelmHair)
            {
                _playerRaceModel._hairStyleMeshRenderer.transform.localScale = !flipHair ? folder._scaleHelmHair : Vector3.Scale(folder._scaleHelmHair, _flipX);
                _playerRaceModel._hairStyleMeshRenderer.transform.SetLocalPositionAndRotation(folder._positionHelmHair, Quaternion.Euler(folder._rotationHelmHair));
            }
            else
            {
                _playerRaceModel._hairStyleMeshRenderer.transform.localScale = !flipHair ? folder._scale : Vector3.Scale(folder._scale, _flipX);
                _playerRaceModel._hairStyleMeshRenderer.transform.SetLocalPositionAndRotation(folder._position, Quaternion.Euler(folder._rotation));
            }
            return;
        }
        _playerRaceModel._hairStyleMeshRenderer.transform.localScale = !flipHair ? Vector3.oneVector : _flipX;
        _playerRaceModel._hairStyleMeshRenderer.transform.SetLocalPositionAndRotation(Vector3.zeroVector, Quaternion.identityQuaternion);
    }

    /// <summary>
    /// Captures the container's first scale, then sets it either plain or mirrored on x, so
    /// repeated toggling never compounds.
    /// </summary>
    internal void RefreshMisc()
    {
        _miscContainerScale = _miscContainerScale == default ? _playerRaceModel._miscDisplayContainer.localScale : _miscContainerScale;
        _playerRaceModel._miscDisplayContainer.localScale = !FlipPartCheck(FlipStates.Misc) ? _miscContainerScale : Vector3.Scale(_miscContainerScale, _flipX);
        // Render queue 2002 matches the body parts set in Awake.
        if (_playerRaceModel._cachedMiscDisplays.Length != 0 && _playerRaceModel._cachedMiscDisplays[_playerRaceModel._setMiscIndex]) _playerRaceModel._cachedMiscDisplays[_playerRaceModel._setMiscIndex].material.renderQueue = 2002;
        if (_playerRaceModel._cachedSkinnedMiscDisplays.Length != 0 && _playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex]) _playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex].material.renderQueue = 2002;
        // A custom misc folder assigns its mesh to whichever of the plain or skinned displays
        // exists, and its texture to that same display.
        if (MiscPartFolder._dictionary.TryGetPart(_race, _playerRaceModel._setMiscIndex, out MiscPartFolder folder))
        {
            MeshFilter meshFilter = _playerRaceModel._cachedMiscDisplays.Length != 0 ? _playerRaceModel._cachedMiscDisplays[_playerRaceModel._setMiscIndex].GetComponent<MeshFilter>() : null;
            SkinnedMeshRenderer skinnedMeshRenderer = _playerRaceModel._cachedSkinnedMiscDisplays.Length != 0 ? _playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex].GetComponent<SkinnedMeshRenderer>() : null;
            folder.AttemptMeshAssign(meshFilter, skinnedMeshRenderer);
            if (folder.TryGetTexture(out Texture2D tex))
            {
                if (meshFilter) _playerRaceModel._cachedMiscDisplays[_playerRaceModel._setMiscIndex].material.mainTexture = tex;
                else if (skinnedMeshRenderer) skinnedMeshRenderer.material.mainTexture = tex;
            }
        }
        else if (_race == RaceType.Byrdle && _playerRaceModel._setMouthIndex == 0)
        {
            // Without a custom misc part, a Byrdle on mouth index 0 shows the closed texture of
            // mouth set 1 on its skinned misc display.
            SkinnedMeshRenderer skinnedMeshRenderer = _playerRaceModel._cachedSkinnedMiscDisplays[_playerRaceModel._setMiscIndex].GetComponent<SkinnedMeshRenderer>();
            skinnedMeshRenderer.material.mainTexture = _playerRaceModel._scriptablePlayerRace._mouthTextures[1]._closed;
        }
    }

    /// <summary>
    /// Same container capture and flip as RefreshMisc. A custom tail folder replaces the selected
    /// tail's mesh and texture when that tail exists.
    /// </summary>
    internal void RefreshTail()
    {
        _tailContainerScale = _tailContainerScale == default ? _playerRaceModel._tailDisplayContainer.localScale : _tailContainerScale;
        _playerRaceModel._tailDisplayContainer.localScale = !FlipPartCheck(FlipStates.Tail) ? _tailContainerScale : Vector3.Scale(_tailContainerScale, _flipX);
        if (_playerRaceModel._cachedTails[_playerRaceModel._setTailIndex] != null) _playerRaceModel._cachedTails[_playerRaceModel._setTailIndex].material.renderQueue = 2002;
        if (TailPartFolder._dictionary.TryGetPart(_race, _playerRaceModel._setTailIndex, out TailPartFolder folder))
        {
            if (_playerRaceModel._cachedTails[_playerRaceModel._setTailIndex] == null) return;
            folder.AttemptMeshAssign(_playerRaceModel._cachedTails[_playerRaceModel._setTailIndex]);
            if (folder.TryGetTexture(out Texture2D tex)) _playerRaceModel._cachedTails[_playerRaceModel._setTailIndex].material.mainTexture = tex;
        }
    }

    /// <summary>
    /// Same pattern for the ear container and the selected ear display.
    /// </summary>
    internal void RefreshEars()
    {
        _earContainerScale = _earContainerScale == default ? _playerRaceModel._earDisplayContainer.localScale : _earContainerScale;
        _playerRaceModel._earDisplayContainer.localScale = !FlipPartCheck(FlipStates.Ears) ? _earContainerScale : Vector3.Scale(_earContainerScale, _flipX);
        if (_playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex] != null) _playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex].material.renderQueue = 2002;
        if (EarsPartFolder._dictionary.TryGetPart(_race, _playerRaceModel._setEarIndex, out EarsPartFolder folder))
        {
            if (_playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex] == null) return;
            folder.AttemptMeshAssign(_playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex]);
            if (folder.TryGetTexture(out Texture2D tex)) _playerRaceModel._cachedEarDisplays[_playerRaceModel._setEarIndex].material.mainTexture = tex;
        }
    }

    // more customparts stuff, but for cached gear
    // executed in Awake, every minute
    private void BumpTimestamps()
    {
        // Skips when there is no menu manager, while a character file selection is still pending,
        // or in player management for a model that fails CheckMainPlayer.
        if (MainMenuManager._current == null) return;
        if (MainMenuManager._current._characterSelectManager.IsInvoking("Select_CharacterFile")) return; // bad I know
        if (MainMenuManager._current._mainMenuCondition == MainMenuCondition.PlayerManagement && !CheckMainPlayer()) return;
        LoadCustomParts();
        // The assets of each cached custom item are looked up again by its negative ID, after the
        // custom parts.
        if (_cachedCape && _cachedCape.IsIDNegative(out int ID)) ItemFolder.LookupForAssetLoadAndAssign(ID);
        if (_cachedHelm && _cachedHelm.IsIDNegative(out ID)) ItemFolder.LookupForAssetLoadAndAssign(ID);
        if (_cachedChest && _cachedChest.IsIDNegative(out ID)) ItemFolder.LookupForAssetLoadAndAssign(ID);
        if (_cachedLegs && _cachedLegs.IsIDNegative(out ID)) ItemFolder.LookupForAssetLoadAndAssign(ID);
        if (_isMainPlayer) InventoryIconTimeStamps();
    }

    /// <summary>
    /// Looks up assets by ID for every custom item entry in the main player's inventory, when the
    /// tab menu and its item cell exist.
    /// </summary>
    private static void InventoryIconTimeStamps()
    {
        if (CheckMainPlayer() && TabMenu._current && TabMenu._current._itemCell)
        {
            foreach (ListDataEntry listDataEntry in TabMenu._current._itemCell._listDataEntries)
            {
                if (listDataEntry is ItemListDataEntry itemListDataEntry && itemListDataEntry._scriptableItem && itemListDataEntry._scriptableItem.IsIDNegative(out int ID)) ItemFolder.LookupForAssetLoadAndAssign(ID);
            }
        }
    }

    /// <summary>
    /// With the override on, the shadow scales with the armature times the config multiplier: an
    /// armature of 1.2, 1.5, 1 with 0.8 gives 0.96, 1.2, 0.8. With it off, the shadow scale goes
    /// back to 1.
    /// </summary>
    private void ShadowScale()
    {
        if (_equipDisplay._player && _equipDisplay._player._pVisual && _equipDisplay._player._pVisual._shadowProjectionObject) _equipDisplay._player._pVisual._shadowProjectionObject.transform.localScale = MainConfig._current._overrideShadowScale.Value ? _playerRaceModel._armatureTransform.localScale * MainConfig._current._shadowScaleMult.Value : Vector3.oneVector;
    }
}
