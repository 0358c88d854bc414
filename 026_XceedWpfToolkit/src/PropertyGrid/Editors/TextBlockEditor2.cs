/*
 * Shows a property's value as read-only text, preferring the supplied TypeConverter's string form
 * over ToString.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Editors
{
    public class TextBlockEditor2 : ITypeEditor
    {
        public TextBlockEditor2()
        {

        }
        public TextBlockEditor2(TypeConverter typeConverter)
        {
            this.TypeConverter = typeConverter;
        }
        public TypeConverter TypeConverter { get; }

        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            var strVal = propertyItem.Value?.ToString();
            // Without a converter, or with one that cannot produce strings, the ToString result
            // stays, and a null value leaves the text null.
            if (TypeConverter != null && TypeConverter.CanConvertTo(typeof(string)))
            {
                strVal = TypeConverter.ConvertToString(propertyItem.Value);
            }
            return new TextBlock() { Text = strVal };
        }
    }
}
