/*
 * Sets up a trade item as a plot item that stacks to 99, then caches it. Model assignment is
 * overridden to do nothing.
 */
namespace Homebrewery.Code.Content.Items
{
    internal sealed class TradeItemFolder : ItemFolder<ScriptableTradeItem>
    {
        protected override void ItemSetup()
        {
            ItemProperties(this, Item);
            ItemFolder.AddToCached(this, Item);
        }

        private static void ItemProperties(TradeItemFolder folder, ScriptableTradeItem item)
        {
            ItemFolder.ScriptableItemProperties(folder, item);

            item._maxStackAmount = 99;
            item._itemType = ItemType.PlotItem;
        }


        internal override void AttemptModelAssign() { }
    }
}
