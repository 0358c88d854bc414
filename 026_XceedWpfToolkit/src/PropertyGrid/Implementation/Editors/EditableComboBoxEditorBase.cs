/*
 * Base for editors that pair a free-text combo box with a suggestion list from a subclass; the
 * combo's Text is bound two-way to the item's Value, so picking or typing updates the property.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public abstract class EditableComboBoxEditorBase : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var cb = new ComboBox() { IsEditable = true, ItemsSource = GetItemsSource(propertyItem) };
            cb.SetBinding(
                ComboBox.TextProperty,
               new Binding(nameof(propertyItem.Value))
               {
                   Source = propertyItem,
                   Mode = BindingMode.TwoWay
               }
                );
            return cb;
        }

        /// <summary>
        /// Called once per ResolveEditor, so the list is not refreshed while that editor lives.
        /// </summary>
        protected abstract IEnumerable GetItemsSource(PropertyItem propertyItem);
    }
}
