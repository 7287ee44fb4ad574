/*
 * Holds the plugin's identifier, display name and version as compile-time constants.
 */
namespace Homebrewery
{
    internal static class ModInfo
    {
        public const string PLUGIN_GUID = "Homebrewery";
        public const string PLUGIN_NAME = "Homebrewery";
        public const string PLUGIN_VERSION = "4.7.64";
    }
}
