/*
 * Builds a chestpiece item that has many optional parts: leg overlay, collar, chest render, robe
 * skirt, arm cuffs, shoulder pads and hip mesh. ItemSetup first resolves each texture target to a
 * Texture2D and clears the folder's matching mesh or render name when the texture is missing. It
 * then copies settings to the item, clamping the arm cuff and shoulder pad display numbers into
 * their enum ranges, and finally passes the folder and item to AddToCached. The arm cuff textures
 * and the side shoulder pad textures stay on the folder, where the TryGet methods read them back
 * and the FilterTransforms methods place the side cuffs.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Homebrewery.Code.Enums;
using UnityEngine;
using static Homebrewery.Code.Content.Items.ChestpieceItemFolder.ArmCuffMeshDisplayType;

namespace Homebrewery.Code.Content.Items;

/// <summary>
/// A data container for Apostle Chestpieces.
/// </summary>
internal sealed class ChestpieceItemFolder : ArmorItemFolder<ScriptableChestpiece>
{
	//Armor Info
	[SerializeField] internal bool _textureArms = true;
	[SerializeField] internal bool _lockBoobs = false;
	[SerializeField] internal bool _disableJiggleBoobBones = false;
	/// <summary>
	/// ItemProperties forces this to 0 when NoShoulderpads() is true and otherwise clamps it into 1
	/// to 3.
	/// </summary>
	[SerializeField] internal int _shoulderPadDisplayType = 0;//0 = None, 1+ = Standard SPD enum
	/// <summary>
	/// ItemProperties clamps this into 1 to 3 before casting it, so a stored 0 becomes Both and a
	/// stored 7 becomes Right.
	/// </summary>
	[SerializeField] internal int _armCuffMeshDisplayType = 1;//1+ = Standard ACMD enum
	[SerializeField] internal bool _dyeAffectsCollar = false;
	[SerializeField] internal bool _dyeAffectsShoulderpads = false;
	/// <summary>
	/// Set from the clamped number in ItemProperties; until then it holds the default value, None.
	/// </summary>
	internal ArmCuffMeshDisplayType _armCuffMeshDisplayEnum;
	internal enum ArmCuffMeshDisplayType
	{
		None  = 0,
		Both  = 1,
		Left  = 2,
		Right = 3,
	}
	//textures
	protected override TexTarg[] _texTargs { get; } =
	[
		TexTarg.Icon,
		TexTarg.Armor,
		TexTarg.Chestpiece_LegOverlay,
		TexTarg.Chestpiece_BoobOverride,
		TexTarg.Chestpiece_NeckCollar,
		TexTarg.Chestpiece_ChestRender,
		TexTarg.Chestpiece_ChestRenderBoob,
		TexTarg.Chestpiece_RobeSkirt,
		TexTarg.Chestpiece_ArmCuff,
		TexTarg.Chestpiece_ArmCuff_LEFT,
		TexTarg.Chestpiece_ArmCuff_RIGHT,
		TexTarg.Chestpiece_ShoulderPad,
		TexTarg.Chestpiece_ShoulderPad_LEFT,
		TexTarg.Chestpiece_ShoulderPad_RIGHT,
		TexTarg.Chestpiece_HipMesh,
	];
	/// <summary>
	/// These file name strings are returned by GetTextureString, one for each entry in _texTargs.
	/// </summary>
	[SerializeField] internal string _legOverlayTexture = string.Empty;
	[SerializeField] internal string _boobOverrideTexture = string.Empty;
	[SerializeField] internal string _neckCollarTexture = string.Empty;
	[SerializeField] internal string _chestRenderTexture = string.Empty;
	[SerializeField] internal string _chestRenderBoobTexture = string.Empty;
	[SerializeField] internal string _robeSkirtTexture = string.Empty;
	[SerializeField] internal string _armCuffTexture = string.Empty;
	[SerializeField] internal string _armCuffTexture_LEFT = string.Empty;
	[SerializeField] internal string _armCuffTexture_RIGHT = string.Empty;
	[SerializeField] internal string _shoulderpadTexture = string.Empty;
	[SerializeField] internal string _shoulderpadTexture_LEFT = string.Empty;
	[SerializeField] internal string _shoulderpadTexture_RIGHT = string.Empty;
	[SerializeField] internal string _hipMeshTexture = string.Empty;

	//meshes
	[SerializeField] internal string _neckCollarMesh = string.Empty;
	/// <summary>
	/// SetTexture2Ds blanks these names when the matching texture does not load, and ItemProperties
	/// also blanks the arm cuff names according to the display type. After setup, an empty string
	/// therefore marks a part with no texture or one the display type leaves out.
	/// </summary>
	[SerializeField] internal string _chestRenderDisplay = string.Empty;
	[SerializeField] internal string _robeSkirtRender = string.Empty;
	[SerializeField] internal string _armCuffRender = string.Empty;
	[SerializeField] internal string _armCuffMesh = string.Empty;
	[SerializeField] internal string _armCuffMesh_LEFT = string.Empty;
	[SerializeField] internal string _armCuffMesh_RIGHT = string.Empty;
	[SerializeField] internal string _shoulderpadMesh = string.Empty;
	[SerializeField] internal string _shoulderpadMesh_LEFT = string.Empty;
	[SerializeField] internal string _shoulderpadMesh_RIGHT = string.Empty;
	[SerializeField] internal string _hipMesh = string.Empty;
	/// <summary>
	/// These values set the local placement of the side arm cuff meshes through
	/// FilterTransformsLeft and FilterTransformsRight. Rotations are Euler angles in degrees.
	/// </summary>
	[SerializeField] internal Vector3 _armCuffMesh_LEFT_Position = Vector3.zeroVector;
	[SerializeField] internal Vector3 _armCuffMesh_LEFT_Rotation = Vector3.zeroVector;
	/// <summary>
	/// The static default below is initialized with the type, before any instance field initializer
	/// reads it, so the half scale applies even though it is declared later.
	/// </summary>
	[SerializeField] internal Vector3 _armCuffMesh_LEFT_Scale = _defaultArmCuffMeshScale;
	[SerializeField] internal Vector3 _armCuffMesh_RIGHT_Position = Vector3.zeroVector;
	[SerializeField] internal Vector3 _armCuffMesh_RIGHT_Rotation = Vector3.zeroVector;
	[SerializeField] internal Vector3 _armCuffMesh_RIGHT_Scale = _defaultArmCuffMeshScale;

	private static readonly Vector3 _defaultArmCuffMeshScale = new(0.5f, 0.5f, 0.5f);
	/// <summary>
	/// Maps each of the fifteen targets in _texTargs to its file name string; any other target
	/// throws.
	/// </summary>
	protected override string GetTextureString(TexTarg texTarg) => texTarg switch
	{
		TexTarg.Icon => _iconTexture,
		TexTarg.Armor => _armorTexture,
		TexTarg.Chestpiece_LegOverlay => _legOverlayTexture,
		TexTarg.Chestpiece_BoobOverride => _boobOverrideTexture,
		TexTarg.Chestpiece_NeckCollar => _neckCollarTexture,
		TexTarg.Chestpiece_ChestRender => _chestRenderTexture,
		TexTarg.Chestpiece_ChestRenderBoob => _chestRenderBoobTexture,
		TexTarg.Chestpiece_RobeSkirt => _robeSkirtTexture,
		TexTarg.Chestpiece_ArmCuff => _armCuffTexture,
		TexTarg.Chestpiece_ArmCuff_LEFT => _armCuffTexture_LEFT,
		TexTarg.Chestpiece_ArmCuff_RIGHT => _armCuffTexture_RIGHT,
		TexTarg.Chestpiece_ShoulderPad => _shoulderpadTexture,
		TexTarg.Chestpiece_ShoulderPad_LEFT => _shoulderpadTexture_LEFT,
		TexTarg.Chestpiece_ShoulderPad_RIGHT => _shoulderpadTexture_RIGHT,
		TexTarg.Chestpiece_HipMesh => _hipMeshTexture,
		_ => throw new InvalidOperationException("TextureString target invalid!"),
	};

	/// <summary>
	/// Each target yields a texture only when its entry exists and TryGetTexture succeeds, and null
	/// otherwise. Most results go onto the item, but the three arm cuff textures and the two side
	/// shoulder pad textures are kept in private fields on the folder.
	/// </summary>
	private void SetTexture2Ds()
	{
		Item._armorTexture = TextureFiles[TexTarg.Armor]?.TryGetTexture(out var tex) == true ? tex : null;

		Item._legOverlayTexture = TextureFiles[TexTarg.Chestpiece_LegOverlay]?.TryGetTexture(out var legOverlayTex) == true ? legOverlayTex : null;

		Item._boobOverrideTexture = TextureFiles[TexTarg.Chestpiece_BoobOverride]?.TryGetTexture(out var boobOverrideTex) == true ? boobOverrideTex : null;

		Item._neckCollarTexture = TextureFiles[TexTarg.Chestpiece_NeckCollar]?.TryGetTexture(out var neckCollarTex) == true ? neckCollarTex : null;
		// A missing collar texture also clears the collar mesh name, so the two stay consistent.
		if (Item._neckCollarTexture == null) {
			_neckCollarMesh = string.Empty;
		}

		Item._chestRenderTexture = TextureFiles[TexTarg.Chestpiece_ChestRender]?.TryGetTexture(out var chestRenderTex) == true ? chestRenderTex : null;
		Item._chestRenderBoobTexture = TextureFiles[TexTarg.Chestpiece_ChestRenderBoob]?.TryGetTexture(out var chestRenderBoobTex) == true ? chestRenderBoobTex : null;
		// Only the plain chest render texture decides whether the display name is kept; the boob
		// variant has no effect on it.
		if (Item._chestRenderTexture == null) {
			_chestRenderDisplay = string.Empty;
		}

		Item._robeSkirtTexture = TextureFiles[TexTarg.Chestpiece_RobeSkirt]?.TryGetTexture(out var robeSkirtTex) == true ? robeSkirtTex : null;
		if (Item._robeSkirtTexture == null) {
			_robeSkirtRender = string.Empty;
		}

		// The combined cuff texture never clears a name by itself; the combined mesh name is
		// cleared only further down, when all three cuff textures are missing.
		_armCuffTexture_Texture = TextureFiles[TexTarg.Chestpiece_ArmCuff]?.TryGetTexture(out var tex6) == true ? tex6 : null;
		_armCuff_LEFT_Texture = TextureFiles[TexTarg.Chestpiece_ArmCuff_LEFT]?.TryGetTexture(out var tex7) == true ? tex7 : null;
		if (_armCuff_LEFT_Texture == null) {
			_armCuffMesh_LEFT = string.Empty;
		}
		_armCuff_RIGHT_Texture = TextureFiles[TexTarg.Chestpiece_ArmCuff_RIGHT]?.TryGetTexture(out var tex8) == true ? tex8 : null;
		if (_armCuff_RIGHT_Texture == null) {
			_armCuffMesh_RIGHT = string.Empty;
		}
		// For example, if only the left texture loaded, the right mesh name was cleared above, but
		// _armCuffMesh and _armCuffMesh_LEFT stay.
		if (_armCuffTexture_Texture == null && _armCuff_LEFT_Texture == null && _armCuff_RIGHT_Texture == null) {
			_armCuffMesh = string.Empty;
			_armCuffMesh_LEFT = string.Empty;
			_armCuffMesh_RIGHT = string.Empty;
		}

		// The combined shoulder pad texture goes on the item, while the side textures stay on the
		// folder.
		Item._shoulderpadTexture = TextureFiles[TexTarg.Chestpiece_ShoulderPad]?.TryGetTexture(out var tex9) == true ? tex9 : null;
		_shoulderpad_LEFT_Texture = TextureFiles[TexTarg.Chestpiece_ShoulderPad_LEFT]?.TryGetTexture(out var tex10) == true ? tex10 : null;
		if (_shoulderpad_LEFT_Texture == null) {
			_shoulderpadMesh_LEFT = string.Empty;
		}
		_shoulderpad_RIGHT_Texture = TextureFiles[TexTarg.Chestpiece_ShoulderPad_RIGHT]?.TryGetTexture(out var tex11) == true ? tex11 : null;
		if (_shoulderpad_RIGHT_Texture == null) {
			_shoulderpadMesh_RIGHT = string.Empty;
		}
		// As with the cuffs, the combined shoulder pad mesh name is cleared only when the combined
		// texture and both side textures are all missing.
		if (Item._shoulderpadTexture == null && _shoulderpad_LEFT_Texture == null && _shoulderpad_RIGHT_Texture == null) {
			_shoulderpadMesh = string.Empty;
			_shoulderpadMesh_LEFT = string.Empty;
			_shoulderpadMesh_RIGHT = string.Empty;
		}

		Item._hipMeshTexture = TextureFiles[TexTarg.Chestpiece_HipMesh]?.TryGetTexture(out var hipMeshTex) == true ? hipMeshTex : null;
		if (Item._hipMeshTexture == null) {
			_hipMesh = string.Empty;
		}
	}

	/// <summary>
	/// Overwrites the transform's local position, rotation and scale with the left cuff settings.
	/// </summary>
	internal void FilterTransformsLeft(Transform transform)
	{
		transform.SetLocalPositionAndRotation(_armCuffMesh_LEFT_Position, Quaternion.Euler(_armCuffMesh_LEFT_Rotation));
		transform.localScale = _armCuffMesh_LEFT_Scale;
	}

	/// <summary>
	/// Does the same as FilterTransformsLeft, using the right cuff settings.
	/// </summary>
	internal void FilterTransformsRight(Transform transform)
	{
		transform.SetLocalPositionAndRotation(_armCuffMesh_RIGHT_Position, Quaternion.Euler(_armCuffMesh_RIGHT_Rotation));
		transform.localScale = _armCuffMesh_RIGHT_Scale;
	}

	/// <summary>
	/// Textures load first, so the mesh names they clear are already settled before ItemProperties
	/// runs and AddToCached receives the finished folder and item.
	/// </summary>
	protected override void ItemSetup()
	{
		SetTexture2Ds();
		ItemProperties(this, Item);
		AddToCached(this, Item);
	}

	/// <summary>
	/// Steps run in a fixed order: general properties and the ChestA sort tag, then arm cuff
	/// display handling on the folder, then equipment and armor properties, then the chestpiece
	/// flags and the shoulder pad display type.
	/// </summary>
	private static void ItemProperties(ChestpieceItemFolder folder, ScriptableChestpiece item)
	{
		ScriptableItemProperties(folder, item);
		item._itemSortTag = SortTag.ChestA;

		//Arm Cuff Mesh Display enum bounds and formatting
		folder._armCuffMeshDisplayType = Math.Clamp(folder._armCuffMeshDisplayType, 1, 3);
		// After clamping, the cast gives Both, Left or Right. For example, 2 becomes Left, which
		// clears the combined and right cuff mesh names and keeps the left one.
		folder._armCuffMeshDisplayEnum = (ArmCuffMeshDisplayType)folder._armCuffMeshDisplayType;
		switch (folder._armCuffMeshDisplayEnum)
		{
			case Both://both is default
				break;
			case Left:
				folder._armCuffMesh = string.Empty;
				folder._armCuffMesh_RIGHT = string.Empty;
				break;
			case Right:
				folder._armCuffMesh = string.Empty;
				folder._armCuffMesh_LEFT = string.Empty;
				break;
			case None:
				folder._armCuffMesh = string.Empty;
				folder._armCuffMesh_LEFT = string.Empty;
				folder._armCuffMesh_RIGHT = string.Empty;
				break;
		}

		ScriptableEquipmentProperties(folder, item);
		ScriptableArmorProperties(folder, item);
		item._lockBoobs = folder._lockBoobs;
		item._disableJiggleBoobBones = folder._disableJiggleBoobBones;
		item._textureArms = folder._textureArms;
		//Apostle Shoulder Pad display setup
		folder._shoulderPadDisplayType = folder.NoShoulderpads() ? 0 : Math.Clamp(folder._shoulderPadDisplayType, 1, 3);//casts nonzero values in the range 1-3 as a ScriptableChestpiece.ShoulderPadDisplayType
		item._shoulderPadDisplayType = (ScriptableChestpiece.ShoulderPadDisplayType)(byte)folder._shoulderPadDisplayType;//0 = ShoulderPadDisplayType.None, 1+ = ShoulderPadDisplayType enum
	}

	//vars
	private UnityEngine.Texture2D _shoulderpad_LEFT_Texture;
	/// <summary>
	/// SetTexture2Ds fills these side textures, which stay on the folder and are read back through
	/// the TryGet methods below.
	/// </summary>
	private UnityEngine.Texture2D _shoulderpad_RIGHT_Texture;

	
	/// <summary>
	/// The cuff textures are likewise filled by SetTexture2Ds, and their null state decides which
	/// cuff mesh names are cleared.
	/// </summary>
	private UnityEngine.Texture2D _armCuffTexture_Texture;
	private UnityEngine.Texture2D _armCuff_LEFT_Texture;
	private UnityEngine.Texture2D _armCuff_RIGHT_Texture;

	/// <summary>
	/// The null check and Unity's bool conversion both apply, so this returns false for a missing
	/// texture and for a destroyed one. The out value is assigned in every case.
	/// </summary>
	internal bool TryGetLeftShoulderpadTexture([NotNullWhen(true)] out Texture2D texture2D)
	{
		texture2D = _shoulderpad_LEFT_Texture;
		return texture2D != null && texture2D;
	}

	internal bool TryGetRightShoulderpadTexture([NotNullWhen(true)] out Texture2D texture2D)
	{
		texture2D = _shoulderpad_RIGHT_Texture;
		return texture2D != null && texture2D;
	}

	internal bool TryGetArmCuffTexture([NotNullWhen(true)] out Texture2D texture2D)
	{
		texture2D = _armCuffTexture_Texture;
		return texture2D != null && texture2D;
	}

	internal bool TryGetLeftArmCuffTexture([NotNullWhen(true)] out Texture2D texture2D)
	{
		texture2D = _armCuff_LEFT_Texture;
		return texture2D != null && texture2D;
	}

	internal bool TryGetRightArmCuffTexture([NotNullWhen(true)] out Texture2D texture2D)
	{
		texture2D = _armCuff_RIGHT_Texture;
		return texture2D != null && texture2D;
	}
}
