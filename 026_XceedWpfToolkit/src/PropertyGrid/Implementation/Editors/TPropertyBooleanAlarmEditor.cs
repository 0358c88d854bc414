/*
 * Shows an alarm property in the property grid as read-only text built from two boolean flags on
 * the property's value. ResolveEditor binds both flags one way from the given PropertyItem and
 * joins them through TPropertyBooleanAlarmEditorConverter, which reads them by position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class TPropertyBooleanAlarmEditor : Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock;

            textBlock = new TextBlock();

            Binding b1;

            // The path walks from the PropertyItem's Value into that object's flag member and then
            // to that member's own Value.
            b1 = new Binding("Value.IsAlarmTrueEnabled.Value");
            b1.Source = propertyItem;
            b1.ValidatesOnExceptions = true;
            b1.ValidatesOnDataErrors = true;
            b1.Mode = BindingMode.OneWay;



            Binding b2;

            b2 = new Binding("Value.IsAlarmFalseEnabled.Value");
            b2.Source = propertyItem;
            b2.ValidatesOnExceptions = true;
            b2.ValidatesOnDataErrors = true;
            b2.Mode = BindingMode.OneWay;



            MultiBinding mb;

            mb = new MultiBinding();
            mb.Converter = new TPropertyBooleanAlarmEditorConverter();
            mb.ConverterParameter = "({0}, {1})";
            mb.ValidatesOnExceptions = true;
            mb.ValidatesOnDataErrors = true;
            mb.Mode = BindingMode.OneWay;
            // Order matters: the converter reads this flag at index 0 and the second flag at index
            // 1.
            mb.Bindings.Add(b1);
            mb.Bindings.Add(b2);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, mb);

            return textBlock;
        }
    }
}
