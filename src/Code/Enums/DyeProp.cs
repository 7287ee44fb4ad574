/*
 * Selects which TestDye value GetValue, SetDirectly and SetRepeat read or change.
 */
namespace Homebrewery.Code.Enums
{
    internal enum DyeProp
    {
        Hue,
        Saturation,
        Brightness,
        Contrast,
    }
}
