/*
 * Builds a leggings item from its folder's settings: texture paths for the icon, armor, four leg
 * pieces and three ankle-cuff variants, plus mesh and render paths and per-side cuff transforms.
 * ItemSetup runs three steps in order. SetTexture2Ds loads the textures and clears the render or
 * mesh path of any piece whose texture did not load. ItemProperties then trims the cuff mesh paths
 * to the chosen display side and copies the shared, equipment, armor and leg flags onto the item.
 * Finally the folder is cached. Other code reads the loaded cuff textures through the TryGet
 * methods and places cuff meshes with FilterTransformsLeft and FilterTransformsRight.
 */
using Homebrewery.Code.Enums;
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Homebrewery.Code.Content.Items
{
    internal sealed class LeggingsItemFolder : ArmorItemFolder<ScriptableLeggings>
    {
        internal enum AnkleCuffMeshDisplayType
        {
            None,
            Both,
            Left,
            Right,
        }

        [SerializeField] internal bool _textureFeet = true;
        [SerializeField] internal bool _textureUpperLegOnly;

        [SerializeField] internal string _legPieceTexture_01 = string.Empty;
        [SerializeField] internal string _legPieceTexture_02 = string.Empty;
        [SerializeField] internal string _legPieceTexture_03 = string.Empty;
        [SerializeField] internal string _legPieceTexture_04 = string.Empty;

        [SerializeField] internal string _ankleCuffTexture = string.Empty;
        [SerializeField] internal string _ankleCuffTexture_LEFT = string.Empty;
        [SerializeField] internal string _ankleCuffTexture_RIGHT = string.Empty;

        /// <summary>
        /// Only these targets have a mapping in GetTextureString; any other target passed to it
        /// throws InvalidOperationException.
        /// </summary>
        protected override TexTarg[] _texTargs { get; } =
        [
            TexTarg.Icon, TexTarg.Armor,
            TexTarg.Leggings_LegPiece1, TexTarg.Leggings_LegPiece2, TexTarg.Leggings_LegPiece3, TexTarg.Leggings_LegPiece4,
            TexTarg.Leggings_AnkleCuff, TexTarg.Leggings_AnkleCuff_LEFT, TexTarg.Leggings_AnkleCuff_RIGHT
        ];

        [SerializeField] internal string _legPieceRender_01 = string.Empty;
        [SerializeField] internal string _legPieceRender_02 = string.Empty;
        [SerializeField] internal string _legPieceRender_03 = string.Empty;
        [SerializeField] internal string _legPieceRender_04 = string.Empty;

        [SerializeField] internal string _ankleCuffMesh = string.Empty;

        [SerializeField] internal string _ankleCuffMesh_LEFT = string.Empty;
        [SerializeField] internal Vector3 _ankleCuffMesh_LEFT_Position = Vector3.zeroVector;
        [SerializeField] internal Vector3 _ankleCuffMesh_LEFT_Rotation = Vector3.zeroVector;
        /// <summary>
        /// Defaults to half size on every axis, read from the static field below.
        /// </summary>
        [SerializeField] internal Vector3 _ankleCuffMesh_LEFT_Scale = _defaultAnkleCuffMeshScale;


        [SerializeField] internal string _ankleCuffMesh_RIGHT = string.Empty;
        [SerializeField] internal Vector3 _ankleCuffMesh_RIGHT_Position = Vector3.zeroVector;
        [SerializeField] internal Vector3 _ankleCuffMesh_RIGHT_Rotation = Vector3.zeroVector;
        [SerializeField] internal Vector3 _ankleCuffMesh_RIGHT_Scale = _defaultAnkleCuffMeshScale;

        /// <summary>
        /// Serialized as a plain int; ItemProperties clamps it and stores the matching enum value
        /// in the field below.
        /// </summary>
        [SerializeField] internal int _ankleCuffMeshDisplayType;
        internal AnkleCuffMeshDisplayType _ankleCuffMeshDisplayEnum;


        /// <summary>
        /// Static, so it is set before any instance field initializer reads it, even though it is
        /// declared after them.
        /// </summary>
        private static readonly Vector3 _defaultAnkleCuffMeshScale = new(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Cuff textures are kept on the folder rather than the item, and are handed out through
        /// the TryGet methods below.
        /// </summary>
        private Texture2D _ankleCuffTexture_Texture;
        private Texture2D _ankleCuff_LEFT_Texture;
        private Texture2D _ankleCuff_RIGHT_Texture;

        /// <summary>
        /// Maps a texture target to the path string configured on this folder; the icon and armor
        /// paths are used as they stand.
        /// </summary>
        protected override string GetTextureString(TexTarg texTarg)
        {
            return texTarg switch
            {
                TexTarg.Icon => _iconTexture,
                TexTarg.Armor => _armorTexture,
                TexTarg.Leggings_LegPiece1 => _legPieceTexture_01,
                TexTarg.Leggings_LegPiece2 => _legPieceTexture_02,
                TexTarg.Leggings_LegPiece3 => _legPieceTexture_03,
                TexTarg.Leggings_LegPiece4 => _legPieceTexture_04,
                TexTarg.Leggings_AnkleCuff => _ankleCuffTexture,
                TexTarg.Leggings_AnkleCuff_LEFT => _ankleCuffTexture_LEFT,
                TexTarg.Leggings_AnkleCuff_RIGHT => _ankleCuffTexture_RIGHT,
                _ => throw new InvalidOperationException("TextureString target invalid!"),
            };
        }

        /// <summary>
        /// Each entry becomes null if its TextureFiles entry is null or TryGetTexture fails. A
        /// missing texture clears the matching render or mesh path, so nothing is drawn without a
        /// texture.
        /// </summary>
        private void SetTexture2Ds()
        {
            Item._armorTexture =
                TextureFiles[TexTarg.Armor]?.TryGetTexture(out var armor) ?? false
                ? armor
                : null;

            Item._legPieceTexture_01 = TextureFiles[TexTarg.Leggings_LegPiece1]?.TryGetTexture(out var piece1) ?? false ? piece1 : null;
            if (Item._legPieceTexture_01 == null)
                _legPieceRender_01 = string.Empty;

            Item._legPieceTexture_02 = TextureFiles[TexTarg.Leggings_LegPiece2]?.TryGetTexture(out var piece2) ?? false ? piece2 : null;
            if (Item._legPieceTexture_02 == null)
                _legPieceRender_02 = string.Empty;

            Item._legPieceTexture_03 = TextureFiles[TexTarg.Leggings_LegPiece3]?.TryGetTexture(out var piece3) ?? false ? piece3 : null;
            if (Item._legPieceTexture_03 == null)
                _legPieceRender_03 = string.Empty;

            Item._legPieceTexture_04 = TextureFiles[TexTarg.Leggings_LegPiece4]?.TryGetTexture(out var piece4) ?? false ? piece4 : null;
            if (Item._legPieceTexture_04 == null)
                _legPieceRender_04 = string.Empty;

            // The shared cuff texture clears no mesh path by itself; it only counts in the
            // all-missing check below.
            _ankleCuffTexture_Texture = TextureFiles[TexTarg.Leggings_AnkleCuff]?.TryGetTexture(out var ankleCuffTexture_Texture) ?? false ? ankleCuffTexture_Texture : null;

            _ankleCuff_LEFT_Texture = TextureFiles[TexTarg.Leggings_AnkleCuff_LEFT]?.TryGetTexture(out var ankleCuffTextureLEFT) ?? false ? ankleCuffTextureLEFT : null;
            if (_ankleCuff_LEFT_Texture == null)
                _ankleCuffMesh_LEFT = string.Empty;

            _ankleCuff_RIGHT_Texture = TextureFiles[TexTarg.Leggings_AnkleCuff_RIGHT]?.TryGetTexture(out var ankleCuffTextureRIGHT) ?? false ? ankleCuffTextureRIGHT : null;
            if (_ankleCuff_RIGHT_Texture == null)
                _ankleCuffMesh_RIGHT = string.Empty;

            // If none of the three cuff textures loaded, every cuff mesh path is cleared,
            // including the shared one.
            if (_ankleCuffTexture_Texture == null && _ankleCuff_LEFT_Texture == null && _ankleCuff_RIGHT_Texture == null)
            {
                _ankleCuffMesh = string.Empty;
                _ankleCuffMesh_LEFT = string.Empty;
                _ankleCuffMesh_RIGHT = string.Empty;
            }

        }

        /// <summary>
        /// Rotation is stored as Euler angles in degrees and turned into a quaternion; position and
        /// rotation are local to the transform's parent.
        /// </summary>
        internal void FilterTransformsLeft(Transform transform)
        {
            transform.SetLocalPositionAndRotation(_ankleCuffMesh_LEFT_Position, Quaternion.Euler(_ankleCuffMesh_LEFT_Rotation));
            transform.localScale = _ankleCuffMesh_LEFT_Scale;
        }

        internal void FilterTransformsRight(Transform transform)
        {
            transform.SetLocalPositionAndRotation(_ankleCuffMesh_RIGHT_Position, Quaternion.Euler(_ankleCuffMesh_RIGHT_Rotation));
            transform.localScale = _ankleCuffMesh_RIGHT_Scale;
        }

        internal bool TryGetAnkleCuffTexture([NotNullWhen(true)] out Texture2D texture2D)
        {
            texture2D = _ankleCuffTexture_Texture;
            // The first test is a plain reference check; the Unity bool conversion also returns
            // false for a texture that has been destroyed.
            return texture2D != null && texture2D;
        }

        internal bool TryGetLeftAnkleCuffTexture([NotNullWhen(true)] out Texture2D texture2D)
        {
            texture2D = _ankleCuff_LEFT_Texture;
            return texture2D != null && texture2D;
        }

        internal bool TryGetRightAnkleCuffTexture([NotNullWhen(true)] out Texture2D texture2D)
        {
            texture2D = _ankleCuff_RIGHT_Texture;
            return texture2D != null && texture2D;
        }



        /// <summary>
        /// SetTexture2Ds must run first so that paths cleared for missing textures are already
        /// empty before ItemProperties trims them by side.
        /// </summary>
        protected override void ItemSetup()
        {
            SetTexture2Ds();
            ItemProperties(this, Item);
            ItemFolder.AddToCached(this, Item);
        }

        private static void ItemProperties(LeggingsItemFolder folder, ScriptableLeggings item)
        {
            ItemFolder.ScriptableItemProperties(folder, item);

            item._itemSortTag = SortTag.Leggings;

            // Out-of-range values are forced into 1 to 3. For example, 7 becomes 3 (Right) and -2
            // becomes 1 (Both).
            folder._ankleCuffMeshDisplayType = Math.Clamp(folder._ankleCuffMeshDisplayType, 1, 3);
            folder._ankleCuffMeshDisplayEnum = (AnkleCuffMeshDisplayType)folder._ankleCuffMeshDisplayType;

            // Left keeps only the left mesh path and Right keeps only the right one. Both falls to
            // default and keeps all three paths.
            switch (folder._ankleCuffMeshDisplayEnum)
            {
                case AnkleCuffMeshDisplayType.None:
                    folder._ankleCuffMesh = string.Empty;
                    folder._ankleCuffMesh_LEFT = string.Empty;
                    folder._ankleCuffMesh_RIGHT = string.Empty;
                    break;
                case AnkleCuffMeshDisplayType.Left:
                    folder._ankleCuffMesh = string.Empty;
                    folder._ankleCuffMesh_RIGHT = string.Empty;
                    break;
                case AnkleCuffMeshDisplayType.Right:
                    folder._ankleCuffMesh = string.Empty;
                    folder._ankleCuffMesh_LEFT = string.Empty;
                    break;

                default:
                    break;
            }


            ScriptableEquipmentProperties(folder, item);

            ScriptableArmorProperties(folder, item);

            // These two flags are copied only after the armor properties, so they take the
            // folder's values.
            item._textureUpperLegOnly = folder._textureUpperLegOnly;
            item._textureFeet = folder._textureFeet;

            // Needed after new values are input
            item.Set_ItemValue();
        }
    }
}
