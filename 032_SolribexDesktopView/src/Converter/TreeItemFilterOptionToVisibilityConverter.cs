/*
 * Decides whether a tree item is shown for the current filter choice. Its three bound values are a
 * selection index counted from 1, the collection of model descriptions, and the item's model name.
 * The index is applied to that collection after sorting it by ToString text, the same order
 * ModelInfoToTreeViewModelInfoConverter uses. The item is collapsed only when a model is selected
 * and its ModelName differs from the item's name.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using System.Collections.ObjectModel;

using Solribex.Controller;

namespace Solribex.Desktop.View.Converter
{
    public class TreeItemFilterOptionToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An unset selection, or any value count other than three, leaves the item visible.
            if (values != null && values.Length == 3 && values[0] != System.Windows.DependencyProperty.UnsetValue)
            {
                // Example: a selected index of 3 picks the third model, at position 2 in the
                // sorted list; 0 gives -1 and falls through to Visible.
                int iSelectedIndex = (int)values[0] - 1;

                if (iSelectedIndex >= 0)
                {
                    ObservableCollection<object> lItems = new ObservableCollection<object>((from oItem in (ObservableCollection<object>)values[1]
                                                                                            orderby oItem.ToString()
                                                                                            select oItem
                                                                                           )
                                                                                          );

                    if (lItems != null)
                    {
                        ModelInfo oSelectedItem = lItems[iSelectedIndex] as ModelInfo;

                        // If the selected entry is not a ModelInfo, or the item's name is null or
                        // unset, the item stays visible.
                        if (oSelectedItem != null
                            && values[2] != null
                            && values[2] != DependencyProperty.UnsetValue)
                        {
                            string sSelectedItem = values[2].ToString();

                            if (lItems != null && oSelectedItem != null && oSelectedItem.ModelName.Equals(sSelectedItem))
                            {
                                return Visibility.Visible;
                            }

                            return Visibility.Collapsed;
                        }
                    }
                }
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { };
        }
    }
}
