/*
 * Names two choices, with Min at zero and Max at one.
 */
namespace Homebrewery.Code.Enums
{
    internal enum MinMax
    {
        Min,
        Max,
    }
}
