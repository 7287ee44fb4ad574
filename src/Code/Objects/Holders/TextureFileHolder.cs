/*
 * Tracks one texture slot of an item part and a Texture2D given to it directly through
 * AssignCustomMesh, which TryGetTexture returns unless it is null or destroyed.
 */
using Homebrewery.Code.Content;
using Homebrewery.Code.Content.Assets;
using Homebrewery.Code.Enums;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

namespace Homebrewery.Code.Objects.Holders;

internal sealed class TextureFileHolder : AssetHolder {
    private readonly TexTarg _texTarg;

    private TextureFile? _textureFile;

    private Texture2D? _texture;

    internal TextureFileHolder ( TexTarg texTarg ) {
        _texTarg = texTarg;
    }

    internal bool TryGetTexture ( [NotNullWhen( true )] out Texture2D? tex ) {
        tex = _texture;
        return tex != null && tex;
    }

    internal void AssignCustomMesh ( Texture2D tex ) {
        _texture = tex;
    }

    internal void Prepare ( ItemPartBaseFolder itempartFolder ) {
        // Empty reflects the AssetString the holder already has, and Error is reset so a later
        // failure counts again.
        Empty = AssetString.Length == 0;
        Error = false;
    }
}
