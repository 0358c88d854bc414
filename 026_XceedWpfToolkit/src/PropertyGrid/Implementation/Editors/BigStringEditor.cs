/*
 * Edits a string property through a modal multi-line window opened from the three-dots button, and
 * shows the value's ToString text in the grid cell.
 */
using System.Windows;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class BigStringEditor : ThreeDotsTypeEditorBase
    {
        protected override string GetValueText(object value)
        {
            if (value == null)
                return null;
            return value.ToString();
        }

        protected override void OnButtonClick(PropertyItem propertyItem, TreeDotsButtonPropertyEditrorControl sender)
        {
            var win = new BigStringEditorWindow(propertyItem.Value?.ToString());
            win.Title = propertyItem.DisplayName;
            win.Owner = Window.GetWindow(sender);
            // ShowDialog returns null when no result was set; only OK assigns the edited text, so
            // Cancel or closing the window keeps the old value.
            if (win.ShowDialog().GetValueOrDefault())
            {
                propertyItem.Value = win.SelectedText;
            }
        }
    }
}
