/*
 * Builds a cape item. ItemSetup loads the armor texture onto the item, then fills in the general,
 * equipment and armor properties and the CloakA sort tag, and finally passes the folder and item
 * to AddToCached.
 */
using System.Diagnostics.CodeAnalysis;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Items;

/// <summary>
/// A data container for Apostle Capes.
/// </summary>
internal sealed class CapeItemFolder : ArmorItemFolder<ScriptableCape>
{
	//Other flags
	[SerializeField] internal bool _keepTailUp = false;
	[SerializeField] internal bool _noJiggle = false;

	private void SetTexture2Ds()
	{
		// The texture is null when the Armor entry is missing or TryGetTexture reports failure.
		Item._armorTexture = TextureFiles[TexTarg.Armor]?.TryGetTexture(out var tex) == true ? tex : null;
	}

	protected override void ItemSetup()
	{
		SetTexture2Ds();
		ItemProperties(this, Item);
		AddToCached(this, Item);
	}

	private static void ItemProperties(CapeItemFolder folder, ScriptableCape item)
	{
		ScriptableItemProperties(folder, item);
		item._itemSortTag = SortTag.CloakA;
		ScriptableEquipmentProperties(folder, item);
		ScriptableArmorProperties(folder, item);
		// Set_ItemValue runs last, after every other property has been copied.
		item.Set_ItemValue();
	}
}
