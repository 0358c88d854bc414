/*
 * Builds the provider's item list by wrapping each supplied object in a TreeViewModel.
 */
using System.Collections.Generic;

using Solribex.Desktop.View.Helpers;
using Solribex.VirtualizingCollection;

namespace Solribex.Desktop.View.Helpers
{
    public class TreeViewModelItemsWrapperProvider : ItemsProvider<TreeViewModel>
    {
        public TreeViewModelItemsWrapperProvider(IList<object> items)
        {
            List<TreeViewModel> treeViewModelInstences = new List<TreeViewModel>();

            if (items != null && items.Count > 0)
            {
                for (int iItem = 0; iItem < items.Count; iItem++)
                {
                    // Objects that are not ICloneable become wrappers with a null model; a null or
                    // empty input gives an empty list.
                    treeViewModelInstences.Add(new TreeViewModel(items[iItem] as System.ICloneable));
                }
            }

            this.Items = treeViewModelInstences;
        }
    }
}
