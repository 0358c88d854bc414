/*
 * Base for editors shown as value text plus a three-dots button: subclasses supply how the value
 * reads as text and what the button does, and ResolveEditor hands both to a fresh control.
 */
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using System.Linq;
using System.Windows;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public abstract class ThreeDotsTypeEditorBase : ITypeEditor
    {
        protected abstract string GetValueText(object value);
        protected abstract void OnButtonClick(PropertyItem propertyItem, TreeDotsButtonPropertyEditrorControl sender);


        /// <summary>
        /// Prefers the last active window that has an owner, otherwise the first active window;
        /// null when none is active or there is no current application.
        /// </summary>
        public static Window GetCurrentModalWindow()
        {
            return Application.Current?.Windows?.OfType<Window>().LastOrDefault(w => w.IsActive && w.Owner != null)
            ??
            Application.Current?.Windows?.OfType<Window>().FirstOrDefault(w => w.IsActive);
        }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            return new TreeDotsButtonPropertyEditrorControl(propertyItem, GetValueText, OnButtonClick);
        }



    }
}
