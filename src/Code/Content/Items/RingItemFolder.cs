/*
 * Sets up a ring item from its folder. It copies shared item and equipment properties, tags the
 * item as a ring and turns off armor dyeing, then caches it. It loads no textures of its own.
 */
using Homebrewery.Code.Enums;
using UnityEngine;


namespace Homebrewery.Code.Content.Items
{
    internal sealed class RingItemFolder : ArmorItemFolder<ScriptableRing>
    {

        protected override TexTarg[] _texTargs { get; } = new TexTarg[1];


        protected override void ItemSetup()
        {
            ItemProperties(this, Item);
            ItemFolder.AddToCached(this, Item);
        }

        private static void ItemProperties(RingItemFolder folder, ScriptableRing item)
        {
            ItemFolder.ScriptableItemProperties(folder, item);

            item._itemSortTag = SortTag.Rings;
            // Rings get no armor properties, and dyeing is switched off explicitly.
            item._canDyeArmor = false;


            ScriptableEquipmentProperties(folder, item);

            // Needed after new values are input
            item.Set_ItemValue();
        }
    }
}
