/*
 * Adds custom eye parts from content packs to race eye texture arrays and resolves their textures.
 * EyesPartsContainer gathers part folders per race. Early index reservation appends the part's
 * texture group to each target race's array and records the part in a static race-and-index
 * dictionary. The loaders later find parts through that dictionary, and setup fills the group from
 * eight texture files, falling back to the center or black texture.
 */
using System;
using System.Collections.Generic;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Parts;

internal sealed class EyesPartFolder : PartFolder
{
    /// <summary>
    /// Shared by all eye parts: reservation fills it, and the static loaders read it by race and
    /// reserved index.
    /// </summary>
    internal static readonly PartDictionary<EyesPartFolder> _dictionary = new();

    /// <summary>
    /// Loads textures only when a part is registered for that race at that index; otherwise it does
    /// nothing.
    /// </summary>
    internal static void LoadCustomPart(RaceType race, int index)
    {
        if (_dictionary.TryGetPart(race, index, out var eyesPartFolder))
            eyesPartFolder.LoadTexture2Ds();
    }

    internal static void LoadAll()
    {
        foreach (var race in _races)
            foreach (var eyesPartFolder in _dictionary.GetPartList(race))
                eyesPartFolder.LoadTexture2Ds();
    }

    /// <summary>
    /// Maps each eye target to its serialized file-name field; any target outside the eight eye
    /// states throws.
    /// </summary>
    protected override string GetTextureString(TexTarg texTarg) =>
        texTarg switch
        {
            TexTarg.Eyes_Up => _up,
            TexTarg.Eyes_Pissed => _pissed,
            TexTarg.Eyes_Closed => _closed,
            TexTarg.Eyes_Right => _right,
            TexTarg.Eyes_Left => _left,
            TexTarg.Eyes_Down => _down,
            TexTarg.Eyes_Hurt => _hurt,
            TexTarg.Eyes_Center => _center,
            _ => throw new InvalidOperationException("TextureString target invalid!")
        };

    private void SetTexture2Ds()
    {
        // Center falls back to black when its file is absent or fails to load, and it is set first
        // because most other states fall back to it.
        _part._center =
            TextureFiles[TexTarg.Eyes_Center]?.TryGetTexture(out var center) is true ? center : Texture2D.blackTexture;
        _part._closed =
            TextureFiles[TexTarg.Eyes_Closed]?.TryGetTexture(out var closed) is true
                ? closed
                : _part._center
                    ? _part._center
                    : Texture2D.blackTexture;
        _part._pissed =
            TextureFiles[TexTarg.Eyes_Pissed]?.TryGetTexture(out var pissed) is true
                ? pissed
                : _part._center
                    ? _part._center
                    : Texture2D.blackTexture;
        _part._hurt =
            TextureFiles[TexTarg.Eyes_Hurt]?.TryGetTexture(out var hurt) is true
                ? hurt
                : _part._center
                    ? _part._center
                    : Texture2D.blackTexture;
        // Left and right have no fallback, so a missing or failed file leaves them null.
        _part._left = TextureFiles[TexTarg.Eyes_Left]?.TryGetTexture(out var left) is true ? left : null;
        _part._right = TextureFiles[TexTarg.Eyes_Right]?.TryGetTexture(out var right) is true ? right : null;
        _part._up =
            TextureFiles[TexTarg.Eyes_Up]?.TryGetTexture(out var up) is true
                ? up
                : _part._center
                    ? _part._center
                    : Texture2D.blackTexture;
        _part._down =
            TextureFiles[TexTarg.Eyes_Down]?.TryGetTexture(out var down) is true
                ? down
                : _part._center
                    ? _part._center
                    : Texture2D.blackTexture;
    }

    private readonly EyeTextureGroup _part = new();
    protected override string _type { get; } = "Eyes";

    [SerializeField] internal string _center = string.Empty;
    [SerializeField] internal string _closed = string.Empty;
    [SerializeField] internal string _pissed = string.Empty;
    [SerializeField] internal string _hurt = string.Empty;
    [SerializeField] internal string _left = string.Empty;
    [SerializeField] internal string _right = string.Empty;
    [SerializeField] internal string _up = string.Empty;
    [SerializeField] internal string _down = string.Empty;
    protected override TexTarg[] _texTargs { get; } =
    [
        TexTarg.Eyes_Center,
        TexTarg.Eyes_Closed,
        TexTarg.Eyes_Pissed,
        TexTarg.Eyes_Hurt,
        TexTarg.Eyes_Left,
        TexTarg.Eyes_Right,
        TexTarg.Eyes_Up,
        TexTarg.Eyes_Down,
    ];

    protected override void CreateName() =>
        Name = CreateName(_contentPack.Name, Race, _type, _directoryInfo.Name);

    protected override void ReserveIndexEarly()
    {
        // Returns early on repeat calls so the part is not appended or registered twice.
        if (HasReservedIndex)
            return;
        // The all-races marker expands to the five listed races; any other race reserves only
        // itself.
        foreach (var raceType in Race == RaceType.HB_ALLRACES
                     ? new[] { RaceType.Byrdle, RaceType.Chang, RaceType.Imp, RaceType.Kubold, RaceType.Poon }
                     : [Race])
        {
            var scriptableRace = HB._raceStructs[raceType]._scriptRace;
            // The reserved index is the array length before the append, so it points at the new
            // entry. With four eye textures, the part gets index 4 and the array grows to five.
            SetReservedIndex(raceType, scriptableRace._eyeTextures.Length);
            // append to end
            scriptableRace._eyeTextures = [.. scriptableRace._eyeTextures, _part];
            // Registers under each concrete race so LoadCustomPart can find the part by that race
            // and index.
            _dictionary.AddPart(this, raceType);
        }

        HasReservedIndex = true;
    }

    protected override void PartSetup() =>
        SetTexture2Ds();
}

internal sealed class EyesPartsContainer : PartsContainer
{
    private readonly Dictionary<string, EyesPartFolder> _partFolders =
        new(StringComparer.OrdinalIgnoreCase);

    internal override void GetPartFolders()
    {
        // Uses every race type, including the first one, which the ears container skips.
        GetRaceDirectoryInfos(RaceTypes);
        GetPartFolders(_partFolders, RaceDirectoryInfos, ContentPack);
    }

    internal override int Count => _partFolders.Count;

    internal override void InitParts() =>
        InitParts(_partFolders);
}
