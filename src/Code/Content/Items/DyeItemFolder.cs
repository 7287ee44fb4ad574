/*
 * Builds an armor dye item from serialized color parameters. ItemSetup copies the hue, saturation,
 * brightness and contrast onto the item, along with the chosen on-use object and a marker made
 * from the pack and directory names, and then caches it. AddToArmorDyes appends the dye to the
 * game's armor dye array and records its new index under the marker in the shared DyeDictionary; a
 * per-folder flag keeps it from doing this twice.
 */
using System;
using Homebrewery.Code.Content.Parts;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Items
{
    internal sealed class DyeItemFolder : ItemFolder<ScriptableArmorDye>
    {
        /// <summary>
        /// Set once the dye has been appended, so repeated AddToArmorDyes calls leave the array
        /// unchanged.
        /// </summary>
        private bool _addedToArmorDyes;

        internal string Marker { get; set; } = string.Empty;

        internal readonly static DyeDictionary _dictionary = new DyeDictionary();

        [SerializeField] internal ColorAdjustShader_Profile _dyeParams = new()
        {
            _hue = 0.0f,
            _saturation = 1.0f,
            _brightness = 0.0f,
            _contrast = 1.0f
        };

        [SerializeField] internal string _consumableObject = string.Empty;

        protected override void ItemSetup()
        {
            ItemProperties(this, Item);
            AddToCached(this, Item);
        }

        private static void ItemProperties(DyeItemFolder folder, ScriptableArmorDye item)
        {
            ScriptableItemProperties(folder, item);
            item._maxStackAmount = 99;
            item._itemSortTag = SortTag.Spark;
            item._itemType = ItemType.Consumables;
            // A named lookup is tried first. Then "Nothing", matched ignoring case, gives the
            // shared empty object, and anything else gives DyeObject.
            item._consumableObject = folder._consumableObject.Length > 0 &&
                                     HB.ConsumableObjects.TryGetValue(folder._consumableObject, out GameObject b)
                ? b
                : folder._consumableObject.Equals("Nothing", StringComparison.OrdinalIgnoreCase)
                    ? ConsumableItemFolder.NothingGameObject
                    : DyeObject;
            item._unperishable = true;
            item._dyeParams._hue = folder._dyeParams._hue;
            item._dyeParams._saturation = folder._dyeParams._saturation;
            item._dyeParams._brightness = folder._dyeParams._brightness;
            item._dyeParams._contrast = folder._dyeParams._contrast;
            // Example: pack "Foo" and directory "Red" give the marker "Foo-Dye-Red".
            folder.Marker = folder._contentPack.Name + "-Dye-" + folder._directoryInfo.Name;
        }

        internal static void AddToArmorDyes(DyeItemFolder folder, ScriptableArmorDye dye)
        {
            if (!folder._addedToArmorDyes)
            {
                // The length is read before the resize, so it equals the slot the dye will fill: a
                // length of 12 gives index 12 and a new length of 13.
                folder._index = GameManager._current._statLogics._armorDyes.Length;
                _dictionary.AddName(RaceType.Byrdle, folder.Marker, folder._index);
                var armorDyes = GameManager._current._statLogics._armorDyes;

                Array.Resize(ref armorDyes, armorDyes.Length + 1);
                armorDyes[^1] = dye;

                // Array.Resize allocates a new array, so the result has to be assigned back to
                // _statLogics.
                GameManager._current._statLogics._armorDyes = armorDyes;
                folder._addedToArmorDyes = true;
            }
        }

        /// <summary>
        /// Stays -1 until AddToArmorDyes registers the dye.
        /// </summary>
        private int _index = -1;

        internal override void AttemptModelAssign()
        {
        }


        public static GameObject DyeObject =
            Resources.Load<GameObject>("_item/02_consumable/01_dye/_dyeeffects/_consumableeffect_blackdye");
    }
}
