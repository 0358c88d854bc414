/*
 * Groups model descriptions into tree categories named after the localized group name of each
 * model type's display attribute. Models are first put in display order by ModelInfoOrderComparer
 * and then bucketed by group, and each bucket becomes a TreeViewCategory, which sorts its own
 * items again. Models whose type has no display attribute fall into "No Category", which is always
 * added last. The output is a single static collection, cleared and refilled on every call, so all
 * bindings share one instance that reflects the latest input.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using Solribex.Controller;
using Solribex.Desktop.View.Helpers;
using Solribex.Internationalization;
using Solribex.UI;
using Solribex.Reflection;

namespace Solribex.Desktop.View.Converter
{
    public class ModelInfosToTreeViewCategoryConverter : IValueConverter
    {
        private static ObservableCollection<TreeViewCategory> treeViewCategories;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (treeViewCategories == null)
            {
                treeViewCategories = new ObservableCollection<TreeViewCategory>();
            }
            else
            {
                treeViewCategories.Clear();
            }

            // The cast throws if the value is some other collection type; a null value leaves the
            // shared collection empty.
            ObservableCollection<object> lItems = (ObservableCollection<object>)value;
            if (lItems != null)
            {
                // OrderBy keeps equal items in input order, so models the comparer treats as
                // equal, such as those lacking a display attribute, stay where they were.
                List<object> modelInfoForOrder = lItems.OrderBy(oModelInfo => (ModelInfo)oModelInfo, new ModelInfoOrderComparer()).ToList();

                Dictionary<String, List<ModelInfo>> modelInfoByCategory = new Dictionary<string, List<ModelInfo>>();

                for (int iModel = 0; iModel < modelInfoForOrder.Count; iModel++)
                {
                    ModelInfo oModelInfo = (ModelInfo)modelInfoForOrder[iModel];
                    DisplayAttribute oAttrDisplay = AttributeExplorer.QueryFirstOrNull<DisplayAttribute>(oModelInfo.ModelType);

                    // The literal "No Category" key is also what the later steps test for to move
                    // these models to the end.
                    string sGroupName = oAttrDisplay != null ? DisplayAttributeInternationalizable.GetLocalizedGroupName(oAttrDisplay) : "No Category";
                    if (!modelInfoByCategory.ContainsKey(sGroupName))
                    {
                        modelInfoByCategory.Add(sGroupName, new List<ModelInfo>());
                    }

                    modelInfoByCategory[sGroupName].Add(oModelInfo);
                }

                // Named groups are added in dictionary enumeration order, and the no-attribute
                // group is held back for the end.
                foreach (KeyValuePair<String, List<ModelInfo>> keyValuePair in modelInfoByCategory)
                {
                    if (keyValuePair.Key != "No Category")
                    {
                        treeViewCategories.Add(new TreeViewCategory(keyValuePair.Key, keyValuePair.Value));
                    }
                }

                //At the end, put "No Category" items...
                if (modelInfoByCategory.ContainsKey("No Category"))
                {
                    treeViewCategories.Add(new TreeViewCategory("No Category", modelInfoByCategory["No Category"]));
                }
            }

            return treeViewCategories;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    class ModelInfoOrderComparer : IComparer<ModelInfo>
    {
        #region IComparer<ModelInfo> Membros

        public int Compare(ModelInfo x, ModelInfo y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == null || y == null)
            {
                return 0;
            }

            DisplayAttribute xAttrDisplay = AttributeExplorer.QueryFirstOrNull<DisplayAttribute>(x.ModelType);
            DisplayAttribute yAttrDisplay = AttributeExplorer.QueryFirstOrNull<DisplayAttribute>(y.ModelType);

            if (xAttrDisplay == null || yAttrDisplay == null)
            {
                return 0;
            }

            // Example: Orders 1 and 3 give -1, so the Order 1 model sorts first; equal Orders give
            // 1.
            if (xAttrDisplay.Order >= yAttrDisplay.Order)
            {
                return 1;
            }

            return -1;
        }

        #endregion
    }
}
