/*
 * Places a LongStringPropertyEditorControl in each property's grid cell, which handles display and
 * the larger edit dialog.
 */
using System.Windows;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class LongStringEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            return new LongStringPropertyEditorControl(propertyItem);
        }
    }
}
