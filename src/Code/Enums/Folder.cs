/*
 * Lists twenty-one folder names, numbered from zero in the order written, so reordering changes
 * each member's integer value.
 */
namespace Homebrewery.Code.Enums
{
    internal enum Folder
    {
        ArmorRender,
        Cape,
        Chestpiece,
        Consumable,
        Dye,
        Ears,
        Eyes,
        Hair,
        Helm,
        Leggings,
        Mesh,
        Misc,
        Mouth,
        Ring,
        SFX,
        Shield,
        Skin,
        Tail,
        Texture,
        TradeItem,
        Weapon,
    }
}
