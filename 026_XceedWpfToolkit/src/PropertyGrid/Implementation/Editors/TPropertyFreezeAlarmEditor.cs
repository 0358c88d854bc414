using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class TPropertyFreezeAlarmEditor : Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock;

            textBlock = new TextBlock();

            Binding b1;

            b1 = new Binding("Value.IsFreezeEnabled.Value");
            b1.Source = propertyItem;
            b1.ValidatesOnExceptions = true;
            b1.ValidatesOnDataErrors = true;
            b1.Mode = BindingMode.OneWay;



            Binding b2;

            // The dead band is passed second, so it is the value shown after "Enabled: " in the
            // text.
            b2 = new Binding("Value.FreezeDeadBand.Value");
            b2.Source = propertyItem;
            b2.ValidatesOnExceptions = true;
            b2.ValidatesOnDataErrors = true;
            b2.Mode = BindingMode.OneWay;



            MultiBinding mb;

            mb = new MultiBinding();
            // Reuses the deviation converter because both editors pass inputs of the same shape: a
            // flag at index 0 and a value at index 1.
            mb.Converter = new TPropertyDeviationAlarmEditorConverter();
            mb.ConverterParameter = "({0},{1})";
            mb.ValidatesOnExceptions = true;
            mb.ValidatesOnDataErrors = true;
            mb.Mode = BindingMode.OneWay;
            mb.Bindings.Add(b1);
            mb.Bindings.Add(b2);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, mb);

            return textBlock;
        }
    }
}
