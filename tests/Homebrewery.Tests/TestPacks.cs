using System.IO;
using System.Linq;

namespace Homebrewery.Tests;

/// <summary>
/// The content packs the tests install into the game folder before the program starts, as a user
/// would; each part of the tests writes its own packs.
/// </summary>
internal static partial class TestPacks
{
    internal static void WriteAll(string root)
    {
        Commands(root);
        ContentPacks(root);
        Patches(root);
        Components(root);
        Sync(root);
    }

    static partial void Commands(string root);
    static partial void ContentPacks(string root);
    static partial void Patches(string root);
    static partial void Components(string root);
    static partial void Sync(string root);

    /// <summary>A pack folder's HomebreweryFiles under BepInEx/plugins/&lt;pack&gt;.</summary>
    internal static string PackFolder(string root, string pack) => Path.Combine(root, "BepInEx", "plugins", pack, "HomebreweryFiles");

    /// <summary>Writes a file, making its folders.</summary>
    internal static void Write(string path, byte[] bytes)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        File.WriteAllBytes(path, bytes);
    }

    internal static void Write(string path, string text) => Write(path, System.Text.Encoding.UTF8.GetBytes(text));

    /// <summary>An MP3 of silent frames (MPEG-1 layer III, 128 kbit/s, 44.1 kHz), 1152 samples each.</summary>
    internal static byte[] Mp3(int frames) => Enumerable.Range(0, frames).SelectMany(_ => new byte[] { 0xFF, 0xFB, 0x90, 0x64 }.Concat(new byte[413])).ToArray();

    /// <summary>A PNG of one colour.</summary>
    internal static byte[] Png(int width, int height, byte r = 255, byte g = 255, byte b = 255, byte a = 255)
    {
        byte[] pixels = new byte[width * height * 4];
        for (int i = 0; i < pixels.Length; i += 4) (pixels[i], pixels[i + 1], pixels[i + 2], pixels[i + 3]) = (r, g, b, a);
        using var stream = new MemoryStream();
        new StbImageWriteSharp.ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
        return stream.ToArray();
    }
}
