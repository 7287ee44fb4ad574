/*
 * Wraps PNG textures from content packs and Texture2Ds found through Resources, and registers pack
 * files in a static, case-insensitive name dictionary. CreateTexture must run before LoadTexture:
 * it supplies a placeholder Texture2D that LoadTexture then fills in place with LoadImage, so code
 * already holding the texture sees the image once it loads. LoadTexture checks the PNG signature,
 * reads the size from the header and then the whole file, and runs a bleed blit through the shader
 * set up by BlitBleedSetup. Unload swaps in a small built-in image instead of destroying the
 * texture, and ContentLoader is told of each load and unload.
 */
using Homebrewery.Code.Component;
using Homebrewery.Code.Config;
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;

namespace Homebrewery.Code.Content.Assets;

internal sealed class TextureFile : HBFile
{
    private static readonly Dictionary<string, TextureFile> _dictionary = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Holds every texture made by CreateTexture, so FilterMode can apply the configured filter to
    /// all of them.
    /// </summary>
    private static readonly HashSet<Texture2D> _allTexture2Ds = [];
    /// <summary>
    /// Has no texture and an id of 0; the blank flag makes Unload skip it.
    /// </summary>
    internal static readonly TextureFile _blankTextureFile = new TextureFile((Texture2D)null, 0) { _isBlankTextureFile = true };

    private static readonly byte[] _onePixel = [0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52, 0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x01, 0x00, 0x00, 0x00, 0x00, 0x37, 0x6E, 0xF9, 0x24, 0x00, 0x00, 0x00, 0x0A, 0x49, 0x44, 0x41, 0x54, 0x78, 0x01, 0x63, 0x60, 0x00, 0x00, 0x00, 0x02, 0x00, 0x01, 0x73, 0x75, 0x01, 0x18, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82];
    /// <summary>
    /// The first four bytes of _onePixel also serve as the signature that each file's header is
    /// compared against.
    /// </summary>
    private static System.ReadOnlySpan<byte> _pngSig => _onePixel.AsSpan(0, 4);

    internal bool _fromItemPartFolder = false;

    internal static TextureFile CreateTextureFile(FileInfo fileInfo, ContentPack contentPack, DirectoryInfo directoryInfo, string type, string race = null)
    {
        // For example, pack "P", race "Elf", type "Helm", folder "Iron" and file "front.png" give
        // "P-Tex-Elf-Helm-Iron-front". Without a race, that part is left out.
        TextureFile textureFile = new TextureFile(fileInfo, contentPack, directoryInfo) { _assetName = contentPack.Name + "-Tex-" + (race != null ? race + "-" : string.Empty) + type + "-" + directoryInfo.Name + "-" + fileInfo.Name[..^4] };
        textureFile._fromItemPartFolder = true;
        _dictionary[textureFile._assetName] = textureFile;

        return textureFile;
    }

    private readonly TextureFolder _parentFolder;

    private readonly bool _isVanillaAsset;
    internal bool _notPNG;
    private bool _loading;
    internal bool _loaded;

    private int _id;
    private bool _inHashSet;
    private bool _isBlankTextureFile;

    private string _assetName = string.Empty;

    private Texture2D _texture;
    private int _width;
    private int _height;

    private TextureFile(FileInfo fileInfo, ContentPack contentPack, DirectoryInfo directoryInfo = null) : base(fileInfo, contentPack, directoryInfo) { }

    internal static TextureFile CreateTextureFile(FileInfo fileInfo, TextureFolder texturefolder)
    {
        // Root files are named pack-Tex-name, and files in subfolders use the folder's _path
        // instead of Tex. In both cases the four-character extension is dropped.
        TextureFile textureFile = new TextureFile(fileInfo, texturefolder)
        {
            _assetName = texturefolder._contentPack.Name + "-" + (texturefolder._isRootFolder ? "Tex" + "-" + fileInfo.Name[..^4] : texturefolder._path + "-" + fileInfo.Name[..^4])
        };

        _dictionary[textureFile._assetName] = textureFile;

        return textureFile;
    }
    private TextureFile(FileInfo fileInfo, TextureFolder parentFolder = null) : base(fileInfo, parentFolder._contentPack, parentFolder._directoryInfo)
    {
        if (parentFolder != null)
        {
            _parentFolder = parentFolder;
        }
    }

    internal static bool TryGetTextureFile(string texturename, TextureFile current, [NotNullWhen(true)] out TextureFile textureFile)
    {
        if (_dictionary.TryGetValue(texturename, out textureFile)) return true;
        // Textures found through Resources are not stored in _dictionary.
        if (ResourcesTryLoadTexture2D(texturename, current, out textureFile)) return true;

        return false;
    }

    private static bool ResourcesTryLoadTexture2D(string texturename, TextureFile current, [NotNullWhen(true)] out TextureFile textureFile)
    {
        textureFile = null;
        Texture2D unityTexture = Resources.Load<Texture2D>(texturename);

        if (unityTexture)
        {
            int id = unityTexture.GetInstanceID();
            // When current already wraps a texture with this instance ID, it is reused instead of
            // wrapping the same texture again.
            if(current != null && current._id == id)
            {
                textureFile = current;
                return true;
            }
            textureFile = new TextureFile(unityTexture, id);
            return true;
        }
        return false;
    }

    private TextureFile(Texture2D texture2D, int id) : base(null, ContentPack._atylssItself)
    {
        _texture = texture2D;
        _id = id;
        _isVanillaAsset = true;
        // Vanilla textures count as loaded from the start and are never unloaded.
        _loaded = true;
    }
    internal static void CreateNothingTextureFile()
    {
        // Registered under "Nothing" as a vanilla entry, so Unload leaves it alone.
        TextureFile textureFile = new(NothingTexture, 0) { _assetName = "Nothing" };
        _dictionary[textureFile._assetName] = textureFile;
    }

    internal static void FilterMode()
    {
        foreach (Texture2D tex in _allTexture2Ds)
        {
                tex.filterMode = (UnityEngine.FilterMode)MainConfig._current._filterMode.Value;
        }
    }

    internal bool TryGetTexture([NotNullWhen(true)] out Texture2D texture2D)
    {
        texture2D = _texture;

        // The explicit null check is followed by Unity's bool conversion, which is false for a
        // destroyed texture.
        return (_texture != null) && _texture;
    }

    internal void CreateTexture(bool icon)
    {
        // No texture is created for a missing file, so TryGetTexture stays false for it.
        if (_fileInfo?.Exists != true) return;

        //We only need a Texture2D to either load into or force the game to use a default texture. Setting the texture variable means no need to keep track of the return, since we want to return the texture we have. When it loads in it will immediately be reachable.
        _texture = _texture.L() ?? new Texture2D(icon ? 32 : 1, icon ? 32 : 1, TextureFormat.ARGB32, false, false, true)
        {
            //Setting name
            name = _assetName,
            //Setting Filter Mode and Anisotropic
            anisoLevel = 16,
            filterMode = (UnityEngine.FilterMode)MainConfig._current._filterMode.Value,
            mipMapBias = 0
        };
        
        // Apply with makeNoLongerReadable uploads the texture and drops its CPU copy. It is
        // skipped when the texture is already unreadable, as after a load.
        if (_texture.isReadable)
        {
            _texture.Apply(false, true);
        }

        _id = _texture.GetInstanceID();
        // Because of the short-circuit, Add is only called until it has succeeded once.
        _inHashSet = _inHashSet || _allTexture2Ds.Add(_texture);
    }

    internal override void Unload()
    {
        UnloadAsync();
    }

    private async Task UnloadAsync()
    {
        await Task.CompletedTask;
        // Vanilla, blank and still-loading files are left untouched.
        if (_isVanillaAsset || _isBlankTextureFile || _loading) return;

        HB.Log("[ContentLoader] 'Unloading': " + _assetName, HB.LogType.Debug);

        _loaded = false;
        _loading = false;

        if (_texture == null) return;
        // The texture object is kept and only its contents are replaced. Anything holding it stays
        // valid, and a later LoadTexture can fill it again.
        _texture.LoadImage(_onePixel, true);
        ContentLoader._current.UncacheUnloadedFile(this);
    }

    internal async Task LoadTexture()
    {
        // The texture and file work below starts on Unity's main thread.
        await Awaitable.MainThreadAsync();

        BumpTimestamp();

        // A file flagged _notPNG stays rejected until TextureFolder.ReloadChangedFile clears the
        // flag.
        if (_fileInfo?.Exists != true || _loaded || _loading || _notPNG) return;
        
        // Files under 67 bytes are rejected before they are opened.
        if (_fileInfo.Length < 67)
        {
            HB.Log("[InvalidPNG] File is too small to be a valid PNG! File: " + _fileInfo.FullName[HB._bepinPathLength..], HB.LogType.Error);
            _notPNG = true;
            return;
        }

        HB.Log("[ContentLoader] Loading: '" + _assetName + "'", HB.LogType.Debug);

        // Set before the first await on file reading, so calls that arrive in the meantime return
        // at the guard above.
        _loading = true;

        // Hold the array
        Memory<byte> raw;

        // Opens an asynchronous FileStream with a 4096-byte buffer and read sharing. The reader
        // wraps the same stream, so setting the stream's position moves the reader too.
        await using (FileStream stream = new FileStream(PathUtils.LongCombine(_fileInfo.FullName), FileMode.Open, FileAccess.Read, FileShare.Read, 4096, true))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            // Checking if the start of the bytes are 'valid' since there is no library that we are using here that does that
            if (!reader.ReadBytes(4).AsSpan().SequenceEqual(_pngSig))
            {
                HB.Log("[NotTruePNG] Image is not actually a PNG, unable to check dimensions, rejecting it! File: " + _fileInfo.FullName[HB._bepinPathLength..], HB.LogType.Warning);
                _loading = false;
                
                _notPNG = true;
                return;
            }

            // Set position to int32 position that we want and then read a chunk of that size
            stream.Position = 16;
            // A PNG header stores width and height as big-endian 32-bit values at offsets 16 and
            // 20, so the two reads run back to back from offset 16.
            _width = BinaryPrimitives.ReadInt32BigEndian(reader.ReadBytes(4));
            _height = BinaryPrimitives.ReadInt32BigEndian(reader.ReadBytes(4));

            // Assign its size
            raw = new byte[stream.Length];

            stream.Position = 0;
            // The whole file, header included, is read again from offset 0 for LoadImage.
            await stream.ReadAsync(raw);
        }

        // Start loading in the PNG signatures. Here because this is also returning if JPEG.
        if (_texture.LoadImage(raw.Span, true) && _blitBleedMaterial != null)
        {
            //Blit Shader Bleed
            
            RenderTexture _temp = RenderTexture.GetTemporary(_texture.width, _texture.height, 0, RenderTextureFormat.ARGB32);
            
            // The temporary render texture has the loaded image's size and filter, so the copy
            // back fits exactly.
            _temp.filterMode = _texture.filterMode;
            
            Graphics.Blit(_texture, _temp, _blitBleedMaterial);
            // CopyTexture writes the blitted result back into the same Texture2D, so the object
            // references held elsewhere stay valid.
            Graphics.CopyTexture(_temp, _texture);
            
            RenderTexture.ReleaseTemporary(_temp);
            
            // Only a load that reaches the blit marks the file loaded and reports it to
            // ContentLoader.
            _loaded = true;
            ContentLoader._current.CacheLoadedFile(this);
        }

        // _loading is cleared whether or not the image loaded.
        _loading = false;
    }

    public static readonly Vector2 Vector2Half = new Vector2(0.5f, 0.5f);

    internal static Sprite MakeSprite(TextureFile iconTextureFile, string directoryInfoName)
    {
        Sprite _customSprite = null;

        // Returns null when there is no file or it does not exist on disk.
        if (iconTextureFile == null || iconTextureFile._fileInfo?.Exists != true) return _customSprite;

        _customSprite = Sprite.Create(
                iconTextureFile._texture,
                new Rect(0f, 0f, iconTextureFile._texture.width, iconTextureFile._texture.height),
                Vector2Half);
        // For example, folder name "Icons" and file "sword.png" give "Icons_sword_Spr". The sprite
        // covers the whole texture and has a centred pivot.
        _customSprite.name = directoryInfoName + "_" + iconTextureFile._fileInfo.Name[..^4] + "_Spr";

        return _customSprite;
    }

    internal static Sprite MakeSpriteFromAssetString(string spritename, out TextureFile textureFile)
    { 
        if (_dictionary.TryGetValue(spritename, out textureFile))
        {
            // CreateTexture(true) makes a 32 by 32 placeholder when no texture exists yet. The
            // sprite's rect takes whatever size the texture has at this moment.
            textureFile.CreateTexture(true);
            return MakeSprite(textureFile, string.Empty);
        }
        // On a miss, textureFile is left null and the sprite comes from Resources instead.
        return Resources.Load<Sprite>(spritename);
    }


    private static Texture2D _nothingTexture;

    internal static Texture2D NothingTexture
    {
        get
        {
            if (_nothingTexture == null)
            {
                // A 32 by 32 BC4 texture without mipmaps. Apply(false, true) uploads it and makes
                // it unreadable, and DontDestroyOnLoad keeps it across scenes.
                _nothingTexture = new Texture2D(32, 32, TextureFormat.BC4, false) { name = "NothingTexture" };
                UnityEngine.Object.DontDestroyOnLoad(_nothingTexture);
                _nothingTexture.Apply(false, true);
            }
            return _nothingTexture;
        }
    }

    private static Sprite _nothingSprite;

    internal static Sprite NothingSprite
    {
        get
        {
            if (_nothingSprite == null)
            {
                // Covers the full 32 by 32 NothingTexture with a centred pivot.
                _nothingSprite = Sprite.Create(
                        NothingTexture,
                        new Rect(0f, 0f, 32, 32),
                        Vector2Half);
                _nothingSprite.name = "NothingSprite";
                UnityEngine.Object.DontDestroyOnLoad(_nothingSprite);
            }
            return _nothingSprite;
        }
    }

    internal static Shader _blitBleedShader = null;
    internal static Material _blitBleedMaterial = null;

    /// <summary>
    /// Loads the bleed shader from an asset bundle in the internal folder. Until this succeeds,
    /// _blitBleedMaterial is null and LoadTexture skips the blit step.
    /// </summary>
    internal static void BlitBleedSetup()
    {
        string blitBleedResource = PathUtils.LongCombine(HB.Internal.FullName, "blitbleed");

        // Check if the bundle file exists
        if (!File.Exists(blitBleedResource))
        {
            HB.Log("[InternalFileMissing] Could not find the file: \"" + blitBleedResource[HB._bepinPathLength..] + "\"", HB.LogType.Error);
            return;
        }

        AssetBundle blitBleedAssetBundle = AssetBundle.LoadFromFile(blitBleedResource);

        // If the bundle fails to load, the shader and material stay null.
        if (!blitBleedAssetBundle) return;

        _blitBleedShader = blitBleedAssetBundle.LoadAsset<Shader>("Assets/BlitBleed.shader");

        _blitBleedMaterial = new(_blitBleedShader);
    }
}
