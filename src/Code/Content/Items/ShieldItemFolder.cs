/*
 * Builds a shield item from its folder. The item's shield texture is loaded first. The item then
 * gets the shared, equipment and color-adjust settings, is set to the body equip slot and is
 * cached. A static lookup also returns the stowed mesh and texture overrides for a cached custom
 * shield.
 */
using Homebrewery.Code.Enums;
using System;
using UnityEngine;

namespace Homebrewery.Code.Content.Items
{
    internal sealed class ShieldItemFolder : EquipItemFolder<ScriptableShield>
    {

        [SerializeField] internal string _shieldMesh = string.Empty;
        [SerializeField] internal string _shieldTexture = string.Empty;

        [SerializeField] internal string _shieldStowedMesh = string.Empty;
        [SerializeField] internal string _shieldStowedTexture = string.Empty;

        /// <summary>
        /// Saturation and contrast start at 1; other profile values keep their defaults.
        /// </summary>
        [SerializeField] internal ColorAdjustShader_Profile _textureColorAdjust = new()
        {
            _saturation = 1f,
            _contrast = 1f,
        };

        protected override TexTarg[] _texTargs { get; } = [TexTarg.Icon, TexTarg.Shield, TexTarg.ShieldStowed];

        protected override string GetTextureString(TexTarg texTarg)
        {
            return texTarg switch
            {
                TexTarg.Icon => _iconTexture,
                TexTarg.Shield => _shieldTexture,
                TexTarg.ShieldStowed => _shieldStowedTexture,
                _ => throw new InvalidOperationException("TextureString target invalid!"),
            };
        }

        private void SetTexture2Ds()
        {
            // A missing or failed shield texture falls back to Unity's black texture instead of
            // null.
            Item._shieldTexture = TextureFiles[TexTarg.Shield]?.TryGetTexture(out var shieldTexture) ?? false ? shieldTexture : Texture2D.blackTexture;
        }

        protected override void ItemSetup()
        {
            SetTexture2Ds();
            ItemProperties(this, Item);
            ItemFolder.AddToCached(this, Item);
        }

        private static void ItemProperties(ShieldItemFolder folder, ScriptableShield item)
        {
            ItemFolder.ScriptableItemProperties(folder, item);
            item._itemSortTag = SortTag.Shield;

            ScriptableEquipmentProperties(folder, item);

            item._equipType = ItemEquipType.Body;
            // Every shield gets the same shared logic curve table.
            item._logicCurveTable = EquipItemFolder._scriptableLogicCurveTable;

            // Set the ColorAdjustShader values.
            item._textureColorAdjust = folder._textureColorAdjust;

            // Needed after new values are input
            item.Set_ItemValue();
        }



        /// <summary>
        /// Both outs are set to null first, because the folder lookup can fail and short-circuit
        /// the rest. The single | runs both TryGetTexture and TryGetMesh, so either override can be
        /// returned. The method returns true if at least one was found.
        /// </summary>
        internal static bool TryGetStowedOverrides(int id, out Mesh mesh, out Texture2D texture2D)
        {
            mesh = null;
            texture2D = null;
            return
                ItemFolder.TryGetCustomItemFolder<ShieldItemFolder>(id, out var customShield) &&
                (customShield.TryGetTexture(TexTarg.ShieldStowed, out texture2D) | customShield.TryGetMesh(MeshTarg._shieldStowedMesh, out mesh));
        }
    }
}
