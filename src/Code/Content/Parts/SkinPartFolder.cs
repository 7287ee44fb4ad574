/*
 * Builds per-race skin texture groups for a content-pack folder and registers the folder in a
 * static per-race lookup. ReserveIndexEarly first appends an empty group to each target race's
 * _skinTextureGroups array and records its index. SetTexture2Ds later fills that same group
 * object, because ??= keeps the existing instance, so the appended array entry picks up the
 * textures. A Race of HB_ALLRACES fans out to all five races. Static helpers look parts up by race
 * and index to load textures or to read the scroll vector.
 */
using System;
using System.Collections.Generic;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Parts
{
    internal sealed class SkinPartFolder : PartFolder
    {
        /// <summary>
        /// Holds one group per race, pre-seeded as null for the five races. A group is created on
        /// first use by ReserveIndexEarly or SetTexture2Ds and then reused, so both methods work on
        /// the same object.
        /// </summary>
        private readonly Dictionary<RaceType, SkinTextureGroup> _part = new()
        {
            [RaceType.Byrdle] = null,
            [RaceType.Chang]  = null,
            [RaceType.Imp]    = null,
            [RaceType.Kubold] = null,
            [RaceType.Poon]   = null
        };

        protected override string _type { get; } = "Skin";

        /// <summary>
        /// Serialized texture string for the body slot. GetTextureString maps each of these six
        /// strings to its TexTarg.
        /// </summary>
        [SerializeField] internal string _body = string.Empty;

        [SerializeField] internal string _legs = string.Empty;

        [SerializeField] internal string _head = string.Empty;

        [SerializeField] internal string _hair = string.Empty;

        [SerializeField] internal string _tail = string.Empty;

        [SerializeField] internal string _ears = string.Empty;

        /// <summary>
        /// Scroll vector returned by CheckTextureScrolling; the zero vector means the part reports
        /// no scrolling.
        /// </summary>
        [SerializeField] internal Vector2 _scroll;

        /// <summary>
        /// Each of these six targets has a case in GetTextureString, and any other target makes it
        /// throw.
        /// </summary>
        protected override TexTarg[] _texTargs { get; } =
        {
            TexTarg.Skin_Body, TexTarg.Skin_Leg, TexTarg.Skin_Head, TexTarg.Skin_Hair, TexTarg.Skin_Tail, TexTarg.Skin_Ear
        };
        /// <summary>
        /// Shared by every SkinPartFolder. ReserveIndexEarly adds each folder under every race it
        /// covers, and the static helpers look parts up by race and index.
        /// </summary>
        internal static readonly PartDictionary<SkinPartFolder> _dictionary = new();

        /// <summary>
        /// Does nothing when no part is registered for that race and index.
        /// </summary>
        internal static void LoadCustomPart(RaceType race, int index)
        {
            if (_dictionary.TryGetPart(race, index, out SkinPartFolder part))
                part.LoadTexture2Ds();
        }

        /// <summary>
        /// Walks each race in _races and loads textures for every part listed under that race.
        /// </summary>
        internal static void LoadAll()
        {
            foreach (var race in _races)
            {
                foreach (var part in _dictionary.GetPartList(race))
                    part.LoadTexture2Ds();
            }
        }

        /// <summary>
        /// Throws rather than returning an empty string, so a target outside the six listed ones
        /// fails at once.
        /// </summary>
        protected override string GetTextureString(TexTarg texTarg) => texTarg switch
        {
            TexTarg.Skin_Body => _body,
            TexTarg.Skin_Leg => _legs,
            TexTarg.Skin_Head => _head,
            TexTarg.Skin_Hair => _hair,
            TexTarg.Skin_Tail => _tail,
            TexTarg.Skin_Ear => _ears,
            _ => throw new InvalidOperationException("TextureString target invalid!")
        };

        /// <summary>
        /// Fills each target race's group from TextureFiles, then copies textures between slots
        /// according to race, then applies fallback textures. The copying runs before the fallback,
        /// so a copied texture counts as supplied and is not replaced. For example, a Poon folder
        /// with only a head file ends with that head texture in hair, ear and tail, while body and
        /// legs come from the fallback entry.
        /// </summary>
        private void SetTexture2Ds()
        {
            // HB_ALLRACES expands to the five races; any other Race yields an array holding just
            // that race.
            foreach (var race in Race switch {RaceType.HB_ALLRACES => new[] { RaceType.Byrdle, RaceType.Chang, RaceType.Imp, RaceType.Kubold, RaceType.Poon }, _ => new[] { Race }})
            {
                // The group is kept if ReserveIndexEarly already created it, so the group already
                // appended to the race's array is the one filled here.
                _part[race] ??= new SkinTextureGroup();
                _part[race]._textureGroupTag = Name;

                // The ?? binds tighter than ?:, so a missing file entry and a failed TryGetTexture
                // both leave the slot null.
                _part[race]._bodyTexture           = TextureFiles[TexTarg.Skin_Body] ?.TryGetTexture(out Texture2D bodyTexture) ?? false ? bodyTexture : null;
                _part[race]._legTexture            = TextureFiles[TexTarg.Skin_Leg]  ?.TryGetTexture(out Texture2D legTexture)  ?? false ? legTexture : null;
                _part[race]._headTexture           = TextureFiles[TexTarg.Skin_Head] ?.TryGetTexture(out Texture2D headTexture) ?? false ? headTexture : null;
                _part[race]._hairTexture           = TextureFiles[TexTarg.Skin_Hair] ?.TryGetTexture(out Texture2D hairTexture) ?? false ? hairTexture : null;
                _part[race]._tailTexture           = TextureFiles[TexTarg.Skin_Tail] ?.TryGetTexture(out Texture2D tailTexture) ?? false ? tailTexture : null;
                _part[race]._earTexture            = TextureFiles[TexTarg.Skin_Ear]  ?.TryGetTexture(out Texture2D earTexture)  ?? false ? earTexture : null;

                switch (race)
                {
                    // For Byrdle, a missing ear reuses the head texture, and missing hair reuses
                    // the tail texture.
                    case RaceType.Byrdle:
                        if (_part[race]._headTexture != null && _part[race]._earTexture == null)
                            _part[race]._earTexture = _part[race]._headTexture;
                        if (_part[race]._tailTexture != null && _part[race]._hairTexture == null)
                            _part[race]._hairTexture = _part[race]._tailTexture;

                        // Each slot goes through L. Where that gives null, the texture at index 2
                        // of _playerRace_byrdle's _skinTextureGroups is used instead.
                        _part[race]._bodyTexture = UnityEngineObjectExtensions.L(_part[race]._bodyTexture) ?? HB._playerRace_byrdle._skinTextureGroups[2]._bodyTexture;
                        _part[race]._legTexture  = UnityEngineObjectExtensions.L(_part[race]._legTexture)  ?? HB._playerRace_byrdle._skinTextureGroups[2]._legTexture;
                        _part[race]._headTexture = UnityEngineObjectExtensions.L(_part[race]._headTexture) ?? HB._playerRace_byrdle._skinTextureGroups[2]._headTexture;
                        _part[race]._hairTexture = UnityEngineObjectExtensions.L(_part[race]._hairTexture) ?? HB._playerRace_byrdle._skinTextureGroups[2]._hairTexture;
                        _part[race]._tailTexture = UnityEngineObjectExtensions.L(_part[race]._tailTexture) ?? HB._playerRace_byrdle._skinTextureGroups[2]._tailTexture;
                        _part[race]._earTexture  = UnityEngineObjectExtensions.L(_part[race]._earTexture)  ?? HB._playerRace_byrdle._skinTextureGroups[2]._earTexture;
                        break;
                    // For Chang, missing hair reuses the head texture.
                    case RaceType.Chang:
                        if (_part[race]._headTexture != null && _part[race]._hairTexture == null)
                            _part[race]._hairTexture = _part[race]._headTexture;

                        _part[race]._bodyTexture = UnityEngineObjectExtensions.L(_part[race]._bodyTexture) ?? HB._playerRace_chang._skinTextureGroups[2]._bodyTexture;
                        _part[race]._legTexture  = UnityEngineObjectExtensions.L(_part[race]._legTexture)  ?? HB._playerRace_chang._skinTextureGroups[2]._legTexture;
                        _part[race]._headTexture = UnityEngineObjectExtensions.L(_part[race]._headTexture) ?? HB._playerRace_chang._skinTextureGroups[2]._headTexture;
                        _part[race]._hairTexture = UnityEngineObjectExtensions.L(_part[race]._hairTexture) ?? HB._playerRace_chang._skinTextureGroups[2]._hairTexture;
                        _part[race]._tailTexture = UnityEngineObjectExtensions.L(_part[race]._tailTexture) ?? HB._playerRace_chang._skinTextureGroups[2]._tailTexture;
                        _part[race]._earTexture  = UnityEngineObjectExtensions.L(_part[race]._earTexture)  ?? HB._playerRace_chang._skinTextureGroups[2]._earTexture;
                        break;
                    // For Imp, a missing ear reuses the head texture.
                    case RaceType.Imp:
                        if (_part[race]._headTexture != null && _part[race]._earTexture == null)
                            _part[race]._earTexture = _part[race]._headTexture;

                        _part[race]._bodyTexture = UnityEngineObjectExtensions.L(_part[race]._bodyTexture) ?? HB._playerRace_imp._skinTextureGroups[2]._bodyTexture;
                        _part[race]._legTexture  = UnityEngineObjectExtensions.L(_part[race]._legTexture)  ?? HB._playerRace_imp._skinTextureGroups[2]._legTexture;
                        _part[race]._headTexture = UnityEngineObjectExtensions.L(_part[race]._headTexture) ?? HB._playerRace_imp._skinTextureGroups[2]._headTexture;
                        _part[race]._hairTexture = UnityEngineObjectExtensions.L(_part[race]._hairTexture) ?? HB._playerRace_imp._skinTextureGroups[2]._hairTexture;
                        _part[race]._tailTexture = UnityEngineObjectExtensions.L(_part[race]._tailTexture) ?? HB._playerRace_imp._skinTextureGroups[2]._tailTexture;
                        _part[race]._earTexture  = UnityEngineObjectExtensions.L(_part[race]._earTexture)  ?? HB._playerRace_imp._skinTextureGroups[2]._earTexture;
                        break;
                    // Kubold copies nothing between slots and only applies the fallback.
                    case RaceType.Kubold:
                        _part[race]._bodyTexture = UnityEngineObjectExtensions.L(_part[race]._bodyTexture) ?? HB._playerRace_kubold._skinTextureGroups[2]._bodyTexture;
                        _part[race]._legTexture  = UnityEngineObjectExtensions.L(_part[race]._legTexture)  ?? HB._playerRace_kubold._skinTextureGroups[2]._legTexture;
                        _part[race]._headTexture = UnityEngineObjectExtensions.L(_part[race]._headTexture) ?? HB._playerRace_kubold._skinTextureGroups[2]._headTexture;
                        _part[race]._hairTexture = UnityEngineObjectExtensions.L(_part[race]._hairTexture) ?? HB._playerRace_kubold._skinTextureGroups[2]._hairTexture;
                        _part[race]._tailTexture = UnityEngineObjectExtensions.L(_part[race]._tailTexture) ?? HB._playerRace_kubold._skinTextureGroups[2]._tailTexture;
                        _part[race]._earTexture  = UnityEngineObjectExtensions.L(_part[race]._earTexture)  ?? HB._playerRace_kubold._skinTextureGroups[2]._earTexture;
                        break;
                    // For Poon, a head texture fills any missing hair, ear and tail.
                    case RaceType.Poon:
                        if (_part[race]._headTexture != null)
                        {
                            if (_part[race]._hairTexture == null)
                                _part[race]._hairTexture = _part[race]._headTexture;

                            if (_part[race]._earTexture == null)
                                _part[race]._earTexture = _part[race]._headTexture;

                            if (_part[race]._tailTexture == null)
                                _part[race]._tailTexture = _part[race]._headTexture;
                        }

                        _part[race]._bodyTexture = UnityEngineObjectExtensions.L(_part[race]._bodyTexture) ?? HB._playerRace_poon._skinTextureGroups[2]._bodyTexture;
                        _part[race]._legTexture  = UnityEngineObjectExtensions.L(_part[race]._legTexture)  ?? HB._playerRace_poon._skinTextureGroups[2]._legTexture;
                        _part[race]._headTexture = UnityEngineObjectExtensions.L(_part[race]._headTexture) ?? HB._playerRace_poon._skinTextureGroups[2]._headTexture;
                        _part[race]._hairTexture = UnityEngineObjectExtensions.L(_part[race]._hairTexture) ?? HB._playerRace_poon._skinTextureGroups[2]._hairTexture;
                        _part[race]._tailTexture = UnityEngineObjectExtensions.L(_part[race]._tailTexture) ?? HB._playerRace_poon._skinTextureGroups[2]._tailTexture;
                        _part[race]._earTexture  = UnityEngineObjectExtensions.L(_part[race]._earTexture)  ?? HB._playerRace_poon._skinTextureGroups[2]._earTexture;
                        break;
                }
            }
        }
        
        /// <summary>
        /// Combines the content pack name, race, the "Skin" type and the folder's directory name.
        /// ReserveIndexEarly and SetTexture2Ds copy the resulting Name into the group tag.
        /// </summary>
        protected override void CreateName() => Name = CreateName(_contentPack.Name, Race, _type, _directoryInfo.Name);
        
        /// <summary>
        /// Returns false with a zero scroll when no part is found or its _scroll is zero. Otherwise
        /// it returns true with the part's vector.
        /// </summary>
        internal static bool CheckTextureScrolling(RaceType race, int index, out Vector2 scroll)
        {
            scroll = Vector2.zeroVector;
            if (_dictionary.TryGetPart(race, index, out SkinPartFolder part) && part._scroll != scroll)
            {
                scroll = part._scroll;
                return true;
            }
            return false;
        }
        
        protected override void ReserveIndexEarly()
        {
            // The HasReservedIndex guard makes this run at most once per folder, so the group is
            // never appended twice.
            if (HasReservedIndex)
                return;

            foreach (var race in Race switch {RaceType.HB_ALLRACES => new[] { RaceType.Byrdle, RaceType.Chang, RaceType.Imp, RaceType.Kubold, RaceType.Poon }, _ => new[] { Race }})
            {
                _part[race] ??= new SkinTextureGroup();
                _part[race]._textureGroupTag = Name;
                
                ScriptablePlayerRace sPR = HB._raceStructs[race]._scriptRace;
                // The reserved index is the array length before the append, which is exactly where
                // the group lands. With 3 existing groups the index is 3, and the array grows to
                // 4.
                SetReservedIndex(race, sPR._skinTextureGroups.Length);
                // Replaces the array with a new one that holds the old entries plus this group.
                sPR._skinTextureGroups = [.. sPR._skinTextureGroups, _part[race]];

                _dictionary.AddPart(this, race);
            }

            HasReservedIndex = true;
        }
        
        /// <summary>
        /// Setup for this folder consists only of filling the groups' textures.
        /// </summary>
        protected override void PartSetup() => SetTexture2Ds();
    }
}
