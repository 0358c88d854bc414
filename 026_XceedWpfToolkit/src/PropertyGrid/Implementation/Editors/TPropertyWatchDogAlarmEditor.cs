using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class TPropertyWatchDogAlarmEditor : Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock;

            textBlock = new TextBlock();

            Binding b1;

            b1 = new Binding("Value.IsWatchDogEnabled.Value");
            b1.Source = propertyItem;
            b1.ValidatesOnExceptions = true;
            b1.ValidatesOnDataErrors = true;
            b1.Mode = BindingMode.OneWay;



            Binding b2;

            // The time is bound second, so it becomes the value after "Enabled: ". For a true flag
            // and a time of 30, the text reads "Enabled: 30".
            b2 = new Binding("Value.WatchDogTime.Value");
            b2.Source = propertyItem;
            b2.ValidatesOnExceptions = true;
            b2.ValidatesOnDataErrors = true;
            b2.Mode = BindingMode.OneWay;



            MultiBinding mb;

            mb = new MultiBinding();
            mb.Converter = new TPropertyDeviationAlarmEditorConverter();
            mb.ConverterParameter = "({0},{1})";
            mb.ValidatesOnExceptions = true;
            mb.ValidatesOnDataErrors = true;
            mb.Mode = BindingMode.OneWay;
            mb.Bindings.Add(b1);
            mb.Bindings.Add(b2);

            // Attaching the multi-binding to TextProperty means the text is recomputed when either
            // source raises a change notification.
            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, mb);

            return textBlock;
        }
    }
}
