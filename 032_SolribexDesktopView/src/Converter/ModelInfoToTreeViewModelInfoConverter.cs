/*
 * Turns a collection of model descriptions into the tree's list of TreeViewModelInfo wrappers,
 * sorted by text and kept unique by model name. The result lives in one static collection that
 * every instance of the converter shares, and it grows across calls: entries are added but never
 * removed, so a binding that converts again keeps the same object and only gains new models.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Threading;
using System.Collections.Generic;

using Solribex.Controller;
using Solribex.Desktop.View.Helpers;
using Solribex.UI;
using Solribex.Reflection;
using Solribex.Internationalization;

namespace Solribex.Desktop.View.Converter
{
    public class ModelInfoToTreeViewModelInfoConverter : IValueConverter
    {
        private static ObservableCollection<TreeViewModelInfo> treeViewModelInfos;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is already the wrapper collection, such as one returned by an earlier
            // call, passes through unchanged.
            if (value is ObservableCollection<TreeViewModelInfo>)
            {
                return value;
            }

            if (treeViewModelInfos == null)
            {
                treeViewModelInfos = new ObservableCollection<TreeViewModelInfo>();
            }

            // A null value skips the loop and returns the shared collection as it stands; any
            // other value must be an ObservableCollection<object>, or the cast throws. Items are
            // ordered by their ToString text, so new wrappers are appended in that order after the
            // existing ones.
            ObservableCollection<object> lItems = value == null ? null : new ObservableCollection<object>((from oItem in (ObservableCollection<object>)value
                                                                                    orderby oItem.ToString()
                                                                                    select oItem)
                                                                                   );
            if (lItems != null)
            {
                for (int iItem = 0; iItem < lItems.Count; iItem++)
                {
                    TreeViewModelInfo oItem = new TreeViewModelInfo(lItems[iItem] as ModelInfo);
                    // Each pass builds fresh wrappers, so duplicates are found by ModelName
                    // through the comparer rather than by reference.
                    if (!treeViewModelInfos.Contains(oItem, new TreeViewModelInfoEqualityComparer()))
                        treeViewModelInfos.Add(oItem);
                }
            }

            return treeViewModelInfos;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    class TreeViewModelInfoEqualityComparer : IEqualityComparer<TreeViewModelInfo>
    {
        public bool Equals(TreeViewModelInfo x, TreeViewModelInfo y)
        {
            if (x == y)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Two wrappers count as equal when their models share a ModelName, even if the
            // ModelInfo objects differ.
            if (x.ModelInfo.ModelName == y.ModelInfo.ModelName)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(TreeViewModelInfo obj)
        {
            return obj.GetHashCode();
        }
    }
}
