/*
 * Puts a StringsArrayPropertyEditorControl in each property's cell, which shows the element count
 * and opens the list dialog.
 */
using System.Windows;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class StringsArrayEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            return new StringsArrayPropertyEditorControl(propertyItem);
        }
    }
}
