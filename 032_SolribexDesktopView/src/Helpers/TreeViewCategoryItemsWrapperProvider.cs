/*
 * An items provider for categories whose Distinct ignores its field and type arguments and yields
 * each stored category once, in first-seen order.
 */
using System.Collections;
using System.Collections.Generic;
using Solribex.VirtualizingCollection;

namespace Solribex.Desktop.View.Helpers
{
    public class TreeViewCategoryItemsWrapperProvider : ItemsProvider<TreeViewCategory>
    {
        public TreeViewCategoryItemsWrapperProvider(IList<object> items)
            : base(items)
        {
        }

        public override IEnumerable Distinct(string fieldName = null, System.Type ForeignType = null, System.Type UniType = null)
        {
            if (this._items == null || this._items.Count == 0)
            {
                yield break;
            }

            List<TreeViewCategory> distinctItems = new List<TreeViewCategory>();
            for (int itemIndex = 0; itemIndex < this._items.Count; itemIndex++)
            {
                // List.Contains uses default equality, and each item is checked against all the
                // kept ones, so the work grows with the square of the count.
                if (!distinctItems.Contains(this._items[itemIndex]))
                {
                    distinctItems.Add(this._items[itemIndex]);
                    yield return this._items[itemIndex];
                }
            }
        }
    }
}
