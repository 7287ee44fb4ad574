/*
 * Provides the shared setup for equipment folders whose items are ScriptableArmor. It declares the
 * two texture targets an armor folder reads (icon and armor) and maps each one to its configured
 * file name string. Its static helper marks the item as armor and copies onto it the shared logic
 * curve table and the folder's dye settings.
 */
using System;
using Homebrewery.Code.Enums;
using UnityEngine;

namespace Homebrewery.Code.Content.Items;

/// <summary>
/// A data container for Apostle Armor items.
/// </summary>
internal abstract class ArmorItemFolder<T> : EquipItemFolder<T> where T : ScriptableArmor
{
	protected override TexTarg[] _texTargs { get; } =
	[
		TexTarg.Icon,
		TexTarg.Armor,
	];

	protected static void ScriptableArmorProperties(ArmorItemFolder<T> folder, ScriptableArmor item)
	{
		item._equipType = ItemEquipType.Armor;
		item._logicCurveTable = EquipItemFolder._scriptableLogicCurveTable;
		item._canDyeArmor = folder._canDyeArmor;
		item._colorAdjustParams = folder._colorAdjustParams;
	}

	/// <summary>
	/// Any target other than Icon or Armor throws, so a subclass that adds targets to _texTargs
	/// must also override this mapping.
	/// </summary>
	protected override string GetTextureString(TexTarg texTarg) => texTarg switch
	{
		TexTarg.Icon => _iconTexture,
		TexTarg.Armor => _armorTexture,
		_ => throw new InvalidOperationException("TextureString target invalid!"),
	};

	//Armor Info
	[SerializeField] internal bool _canDyeArmor = false;
	//textures
	[SerializeField] internal ColorAdjustShader_Profile _colorAdjustParams = new ColorAdjustShader_Profile { _saturation = 1.0f, _contrast = 1.0f };
	[SerializeField] internal string _armorTexture = string.Empty;
}
