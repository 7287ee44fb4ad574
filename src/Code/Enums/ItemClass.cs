/*
 * Lists item classes; Unknown comes last, so the zero default is Helm.
 */
namespace Homebrewery.Code.Enums
{
    internal enum ItemClass
    {
        Helm,
        Cape,
        Chestpiece,
        Leggings,
        Ring,
        Weapon,
        Shield,

        TradeItem,
        Consumable,
        Dye,
        Unknown,
    }
}
