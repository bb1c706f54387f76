/*
 * Helpers that create ColumnItem-backed items and convert an ObjectList into a typed item list.
 */
using RSSBus;

namespace DataAccess
{
    internal class ItemFactory
    {
        public static RSBItem CreateEmptyItem()
        {
            ColumnItem item = new ColumnItem(new AttributeBag());
            item.SetColumn(true);
            return item;
        }

        public static RSBItem CloneItem(RSBItem source)
        {
            AttributeBag attributes = new AttributeBag();
            // source must be a ColumnItem, otherwise the cast throws InvalidCastException; the new
            // item gets a fresh attribute bag filled from the original's bag.
            AttributeBag original = ((ColumnItem)source).GetAttributes();
            attributes.Merge(original, true);
            ColumnItem item = new ColumnItem(attributes);
            item.SetColumn(true);
            return item;
        }

        public static ItemList<RSBItem> ToItemList(ObjectList list)
        {
            ItemList<RSBItem> result = new ItemList<RSBItem>();
            for (int i = 0; i < list.Size(); i++)
            {
                // Every element is cast to RSBItem, so an element of any other type throws.
                result.Add((RSBItem)list.Get(i));
            }
            return result;
        }
    }
}
