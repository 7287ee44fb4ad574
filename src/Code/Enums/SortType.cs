/*
 * Lists sort orders; ByName is zero and the rest count up from it.
 */
namespace Homebrewery.Code.Enums
{
    internal enum SortType
    {
        ByName = 0,
        BySortIndexThenName,
        ByTypeThenName,
        ByModThenSortIndexThenName,
    }
}
