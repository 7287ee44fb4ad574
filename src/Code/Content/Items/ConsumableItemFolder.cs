/*
 * Turns serialized settings into a status consumable item. ItemSetup copies the folder's values
 * onto the item through ItemProperties and then caches it with AddToCached. ItemProperties clamps
 * the cooldown and sound volume, and picks the on-use object by name or falls back to a default.
 * It also prepares every use-sound holder and maps the five condition names to CondType values.
 * The holders are built on first access, and TryGetAudioClip later draws one at random from those
 * that have a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Homebrewery.Code.Enums;
using Homebrewery.Code.Objects.Holders;
using UnityEngine;
using Random = UnityEngine.Random;
using static UnityEngine.Object;

namespace Homebrewery.Code.Content.Items
{
    internal sealed class ConsumableItemFolder : ItemFolder<ScriptableStatusConsumable>
    {
        [SerializeField] internal string[] _useSoundArray;

        /// <summary>
        /// Only one sound target is listed, so AudioClips ends up with a single key, usesound.
        /// </summary>
        private readonly SFXTarg[] _sfxTargs =
        {
            SFXTarg.usesound
        };

        /// <summary>
        /// An empty dictionary means the holders have not been built yet; the AudioClips getter
        /// fills it.
        /// </summary>
        private readonly Dictionary<SFXTarg, SFXHolder[]> _audioClips = [];

        private Dictionary<SFXTarg, SFXHolder[]> AudioClips
        {
            get
            {
                // The dictionary is filled only while it is empty, so this runs once. Each target
                // then gets eleven holders, indexed 0 to 10, whether or not a sound file exists
                // for each.
                if (_audioClips.Count == 0)
                    foreach (SFXTarg targ in _sfxTargs)
                        _audioClips[targ] =
                        [
                            new SFXHolder(targ, 0),
                            new SFXHolder(targ, 1),
                            new SFXHolder(targ, 2),
                            new SFXHolder(targ, 3),
                            new SFXHolder(targ, 4),
                            new SFXHolder(targ, 5),
                            new SFXHolder(targ, 6),
                            new SFXHolder(targ, 7),
                            new SFXHolder(targ, 8),
                            new SFXHolder(targ, 9),
                            new SFXHolder(targ, 10)
                        ];
                return _audioClips;
            }
        }

        /// <summary>
        /// ItemProperties clamps this to the range 0 to 3, so 5 becomes 3 and -1 becomes 0.
        /// </summary>
        [SerializeField] internal float _useSoundVolume = 1.0f;
        [SerializeField] internal int food = 2;

        [SerializeField] internal int damage = 0;

        /// <summary>
        /// The item gets at least 1 through Math.Max, so 0.5 becomes 1 and 7 stays 7.
        /// </summary>
        [SerializeField] internal float cooldown = 7f;
        [SerializeField] internal string usesound = string.Empty;
        [SerializeField] internal string cond1name = string.Empty;
        [SerializeField] internal float cond1power = 1.0f;

        [SerializeField] internal float cond1duration;
        [SerializeField] internal bool cond1delayed = false;

        /// <summary>
        /// The default interval is one sixtieth, about 0.0167; the same default is used in all five
        /// slots.
        /// </summary>
        [SerializeField] internal float cond1interval = 1f / 60.0f;
        [SerializeField] internal string cond2name = string.Empty;
        [SerializeField] internal float cond2power = 1.0f;

        [SerializeField] internal float cond2duration;
        [SerializeField] internal bool cond2delayed = false;

        [SerializeField] internal float cond2interval = 1f / 60.0f;
        [SerializeField] internal string cond3name = string.Empty;
        [SerializeField] internal float cond3power = 1.0f;

        [SerializeField] internal float cond3duration;
        [SerializeField] internal bool cond3delayed = false;

        [SerializeField] internal float cond3interval = 1f / 60.0f;
        [SerializeField] internal string cond4name = string.Empty;
        [SerializeField] internal float cond4power = 1.0f;

        [SerializeField] internal float cond4duration;
        [SerializeField] internal bool cond4delayed = false;

        [SerializeField] internal float cond4interval = 1f / 60.0f;
        [SerializeField] internal string cond5name = string.Empty;
        [SerializeField] internal float cond5power = 1.0f;

        [SerializeField] internal float cond5duration;
        [SerializeField] internal bool cond5delayed = false;

        [SerializeField] internal float cond5interval = 1f / 60.0f;

        /// <summary>
        /// ItemProperties sets these from the matching condNname. They become Undefined when the
        /// name is empty or is not found in Lookup._condTypes.
        /// </summary>
        internal CondType _cond1ID;
        internal CondType _cond2ID;
        internal CondType _cond3ID;
        internal CondType _cond4ID;
        internal CondType _cond5ID;
        /// <summary>
        /// When true, the item is unperishable and _onUseTurnsInto is cleared during setup.
        /// </summary>
        [SerializeField] internal bool _infiniteUses = false;
        [SerializeField] internal string _consumableObject = string.Empty;
        [SerializeField] internal string _onUseTurnsInto = string.Empty;

        /// <summary>
        /// Makes two passes: the first counts holders that have a file, and the second walks them
        /// again, skipping holders without a file until the random ordinal is reached. Example:
        /// files at indices 2, 5 and 9 give a count of 3, and integer Random.Range(0, 3) returns 0,
        /// 1 or 2; a value of 1 skips index 2 and returns index 5.
        /// </summary>
        internal bool TryGetAudioClip(SFXTarg targ, [NotNullWhen(true)] out SFXHolder? holder)
        {
            holder = null;
            if (!AudioClips.TryGetValue(targ, out SFXHolder[] holders)) return false;
            int count = 0;
            for (int i = 0; i < holders.Length; i++)
                if (holders[i]._hasSFXFile) count += 1;

            // Returning here keeps Random.Range from being given an empty range when no holder has
            // a file.
            if (count == 0) return false;
            int value = Random.Range(0, count);

            for (int i = 0; i < holders.Length; i++)
                if (holders[i]._hasSFXFile)
                {
                    if (value == 0)
                    {
                        holder = holders[i];
                        return true;
                    }

                    value -= 1;
                }

            return false;
        }

        private static GameObject? _nothingGameObject;

        /// <summary>
        /// Built on first request and passed to DontDestroyOnLoad so it survives scene changes.
        /// Unity's null check also rebuilds it if the object was destroyed.
        /// </summary>
        public static GameObject NothingGameObject
        {
            get
            {
                if (_nothingGameObject == null)
                {
                    _nothingGameObject = new GameObject
                    {
                        name = "NothingGameObject"
                    };
                    DontDestroyOnLoad(_nothingGameObject);
                }

                return _nothingGameObject;
            }
        }

        /// <summary>
        /// Properties are copied onto the item before it is added to the cache.
        /// </summary>
        protected override void ItemSetup()
        {
            ItemProperties(this, Item);
            AddToCached(this, Item);
        }

        private static void ItemProperties(ConsumableItemFolder folder, ScriptableStatusConsumable item)
        {
            ScriptableItemProperties(folder, item);
            item._maxStackAmount = 99;
            item._itemType = ItemType.Consumables;
            item._consumableCooldown = Math.Max(1, folder.cooldown);
            item._zoneTypeRestriction = false;
            item._unperishable = folder._infiniteUses;

            // Unperishable items drop the turn-into name. Otherwise the name is passed by
            // reference to LocalModName along with the content pack name.
            if (item._unperishable)
            {
                folder._onUseTurnsInto = string.Empty;
            }
            else
            {
                LocalModName(folder._contentPack.Name, ref folder._onUseTurnsInto);
            }
            // An empty name or a key missing from HB.ConsumableObjects falls back to
            // DefaultConsumableObject.
            item._consumableObject = folder._consumableObject.Length > 0 &&
                                     HB.ConsumableObjects.TryGetValue(folder._consumableObject, out GameObject a)
                ? a
                : DefaultConsumableObject;
            // Always stored as a health loss, whatever the sign: damage 5 or -5 both give -5, and
            // 0 gives 0.
            item._healthApply = -Math.Abs(folder.damage);
            folder._useSoundVolume = Mathf.Clamp(folder._useSoundVolume, 0f, 3f);
            // Reading AudioClips here builds the holders if needed. Each holder is prepared
            // against this folder before it tries to attach its sound to the item.
            foreach (var x in folder.AudioClips.Values)
            {
                foreach (var c in x)
                {
                    c.Prepare(folder);
                    c.AttemptSFXAssign(item);
                }
            }

            // All five slots follow the same rule. An empty name means Undefined without a log
            // entry, and an unknown name logs an error and also becomes Undefined.
            if (folder.cond1name.Length == 0)
            {
                folder._cond1ID = CondType.Undefined;
            }
            else
            {
                if (Lookup._condTypes.TryGetValue(folder.cond1name, out CondType d))
                {
                    folder._cond1ID = d;
                }
                else
                {
                    HB.Log(item.name + " cond1name name invalid: " + folder.cond1name,
                        Verbosity.Err);
                    folder._cond1ID = CondType.Undefined;
                }
            }

            if (folder.cond2name.Length == 0)
            {
                folder._cond2ID = CondType.Undefined;
            }
            else
            {
                if (Lookup._condTypes.TryGetValue(folder.cond2name, out CondType e))
                {
                    folder._cond2ID = e;
                }
                else
                {
                    HB.Log(item.name + " cond2name name invalid: " + folder.cond2name,
                        Verbosity.Err);
                    folder._cond2ID = CondType.Undefined;
                }
            }

            if (folder.cond3name.Length == 0)
            {
                folder._cond3ID = CondType.Undefined;
            }
            else
            {
                if (Lookup._condTypes.TryGetValue(folder.cond3name, out CondType f))
                {
                    folder._cond3ID = f;
                }
                else
                {
                    HB.Log(item.name + " cond3name name invalid: " + folder.cond3name,
                        Verbosity.Err);
                    folder._cond3ID = CondType.Undefined;
                }
            }

            if (folder.cond4name.Length == 0)
            {
                folder._cond4ID = CondType.Undefined;
            }
            else
            {
                if (Lookup._condTypes.TryGetValue(folder.cond4name, out CondType g))
                {
                    folder._cond4ID = g;
                }
                else
                {
                    HB.Log(item.name + " cond4name name invalid: " + folder.cond4name,
                        Verbosity.Err);
                    folder._cond4ID = CondType.Undefined;
                }
            }

            if (folder.cond5name.Length == 0)
            {
                folder._cond5ID = CondType.Undefined;
            }
            else
            {
                if (Lookup._condTypes.TryGetValue(folder.cond5name, out CondType h))
                {
                    folder._cond5ID = h;
                }
                else
                {
                    HB.Log(item.name + " cond5name name invalid: " + folder.cond5name,
                        Verbosity.Err);
                    folder._cond5ID = CondType.Undefined;
                }
            }
        }

        internal override void AttemptModelAssign()
        {
        }

        /// <summary>
        /// Loaded from Resources when the class is statically initialized, and used whenever no
        /// named consumable object matches.
        /// </summary>
        public static GameObject DefaultConsumableObject =
            Resources.Load<GameObject>(
                "_item/02_consumable/03_status/_consumableeffect_healthconsumable");
    }
}
