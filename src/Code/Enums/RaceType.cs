/*
 * Lists race choices; Undefined is zero, so it is the default.
 */
namespace Homebrewery.Code.Enums
{
    internal enum RaceType
    {
        Undefined,
        Byrdle,
        Chang,
        Imp,
        Kubold,
        Poon,
        HB_ALLRACES,
    }
}
