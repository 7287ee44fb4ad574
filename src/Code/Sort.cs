/*
 * Supplies Comparison delegates for ordering ItemFolder lists, chosen by SortType. Every ordering
 * ends with a case-insensitive name comparison, so ties resolve alphabetically.
 */
using Homebrewery.Code.Content.Items;
using Homebrewery.Code.Enums;
using System;

namespace Homebrewery.Code;

internal static class Sort
{
    private static int ByName(ItemFolder item1, ItemFolder item2) => 
        string.Compare(item1._itemName, item2._itemName, StringComparison.OrdinalIgnoreCase);

    private static int BySortIndexThenName(ItemFolder item1, ItemFolder item2)
    {
        // A lower sortindex sorts first: 2 against 5 returns -1. Equal indexes fall through to the
        // name comparison.
        if (item1.sortindex < item2.sortindex)
            return -1;
        else if (item1.sortindex > item2.sortindex)
            return 1;
        else
            return ByName(item1, item2);
    }

    private static int ByTypeThenName(ItemFolder item1, ItemFolder item2)
    {
        if (item1.ItemClass < item2.ItemClass)
            return -1;
        else if (item1.ItemClass > item2.ItemClass)
            return 1;
        else
            return ByName(item1, item2);
    }

    private static int ByModThenSortIndexThenName(ItemFolder item1, ItemFolder item2)
    {
        // Groups items by the numeric id of their content pack before comparing sortindex and then
        // name.
        if (item1._contentPack._id < item2._contentPack._id)
            return -1;
        else if (item1._contentPack._id > item2._contentPack._id)
            return 1;
        else
            return BySortIndexThenName(item1, item2);
    }

    /// <summary>
    /// A SortType value outside the four handled throws ArgumentException when the comparison is
    /// requested, not later during the sort.
    /// </summary>
    internal static Comparison<ItemFolder> GetComparison(SortType type) => type switch
    {
        SortType.ByName => ByName,
        SortType.BySortIndexThenName => BySortIndexThenName,
        SortType.ByTypeThenName => ByTypeThenName,
        SortType.ByModThenSortIndexThenName => ByModThenSortIndexThenName,
        _ => throw new System.ArgumentException("Invalid Sort Type!"),
    };
}
