using System.Text;

namespace Homebrewery.Code;

internal static class DataExtractor
{
    /// <summary>
    /// Text list of the vanilla assets loaded at startup: a header per section, then one name a line.
    /// </summary>
    internal static readonly StringBuilder _loadedAssetsList = new();
}
