using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Builds a one-way text summary of the four limit alarms (LoLo, Lo, Hi, HiHi) for the property
    /// grid; the grid cannot edit it.
    /// </summary>
    public class TPropertyLimitAlarmEditor : Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock;

            textBlock = new TextBlock();

            Binding b1;

            // Every path starts at the PropertyItem, so the text updates when the item's Value or
            // any nested Value changes.
            b1 = new Binding("Value.IsLimitLoLoEnabled.Value");
            b1.Source = propertyItem;
            b1.ValidatesOnExceptions = true;
            b1.Mode = BindingMode.OneWay;



            Binding b2;

            b2 = new Binding("Value.LimitLoLo.Value");
            b2.Source = propertyItem;
            b2.ValidatesOnExceptions = true;
            b2.Mode = BindingMode.OneWay;



            Binding bLoEnabled;

            bLoEnabled = new Binding("Value.IsLimitLoEnabled.Value");
            bLoEnabled.Source = propertyItem;
            bLoEnabled.ValidatesOnExceptions = true;
            bLoEnabled.Mode = BindingMode.OneWay;



            Binding b3;

            b3 = new Binding("Value.LimitLo.Value");
            b3.Source = propertyItem;
            b3.ValidatesOnExceptions = true;
            b3.Mode = BindingMode.OneWay;



            Binding b4;

            b4 = new Binding("Value.IsLimitHiEnabled.Value");
            b4.Source = propertyItem;
            b4.ValidatesOnExceptions = true;
            b4.Mode = BindingMode.OneWay;



            Binding bHi;

            bHi = new Binding("Value.LimitHi.Value");
            bHi.Source = propertyItem;
            bHi.ValidatesOnExceptions = true;
            bHi.Mode = BindingMode.OneWay;



            Binding b5;

            b5 = new Binding("Value.IsLimitHiHiEnabled.Value");
            b5.Source = propertyItem;
            b5.ValidatesOnExceptions = true;
            b5.Mode = BindingMode.OneWay;



            Binding b6;

            b6 = new Binding("Value.LimitHiHi.Value");
            b6.Source = propertyItem;
            b6.ValidatesOnExceptions = true;
            b6.Mode = BindingMode.OneWay;



            // The converter reads these by position: an enable flag at each even index and its
            // limit at the odd index after it.
            MultiBinding mb;

            mb = new MultiBinding();
            mb.Converter = new TPropertyLimitAlarmEditorConverter();
            mb.ConverterParameter = "({0},{1},{2},{3},{4},{5},{6},{7})";
            mb.ValidatesOnExceptions = true;
            mb.ValidatesOnDataErrors = true;
            mb.Mode = BindingMode.OneWay;
            // The order added here must stay LoLo, Lo, Hi, HiHi, as flag then limit. Reordering
            // pairs the wrong limit with a flag.
            mb.Bindings.Add(b1);
            mb.Bindings.Add(b2);
            mb.Bindings.Add(bLoEnabled);
            mb.Bindings.Add(b3);
            mb.Bindings.Add(b4);
            mb.Bindings.Add(bHi);
            mb.Bindings.Add(b5);
            mb.Bindings.Add(b6);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, mb);

            return textBlock;
        }
    }
}
