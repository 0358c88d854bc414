using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class TPropertyLimitAlarmEditor : Xceed.Wpf.Toolkit.PropertyGrid.Editors.ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock;

            textBlock = new TextBlock();

            Binding bLoLoEnabled;

            bLoLoEnabled = new Binding("Value.IsLimitLoLoEnabled.Value");
            bLoLoEnabled.Source = propertyItem;
            bLoLoEnabled.ValidatesOnExceptions = true;
            bLoLoEnabled.Mode = BindingMode.OneWay;



            Binding bLoLo;

            // Every path walks from the PropertyItem's Value into the named member and then to
            // that member's own Value.
            bLoLo = new Binding("Value.LimitLoLo.Value");
            bLoLo.Source = propertyItem;
            bLoLo.ValidatesOnExceptions = true;
            bLoLo.Mode = BindingMode.OneWay;



            Binding bLoEnabled;

            bLoEnabled = new Binding("Value.IsLimitLoEnabled.Value");
            bLoEnabled.Source = propertyItem;
            bLoEnabled.ValidatesOnExceptions = true;
            bLoEnabled.Mode = BindingMode.OneWay;



            Binding bLo;

            bLo = new Binding("Value.LimitLo.Value");
            bLo.Source = propertyItem;
            bLo.ValidatesOnExceptions = true;
            bLo.Mode = BindingMode.OneWay;



            Binding bHiEnabled;

            bHiEnabled = new Binding("Value.IsLimitHiEnabled.Value");
            bHiEnabled.Source = propertyItem;
            bHiEnabled.ValidatesOnExceptions = true;
            bHiEnabled.Mode = BindingMode.OneWay;



            Binding bHi;

            bHi = new Binding("Value.LimitHi.Value");
            bHi.Source = propertyItem;
            bHi.ValidatesOnExceptions = true;
            bHi.Mode = BindingMode.OneWay;



            Binding bHiHiEnabled;

            bHiHiEnabled = new Binding("Value.IsLimitHiHiEnabled.Value");
            bHiHiEnabled.Source = propertyItem;
            bHiHiEnabled.ValidatesOnExceptions = true;
            bHiHiEnabled.Mode = BindingMode.OneWay;



            Binding bHiHi;

            bHiHi = new Binding("Value.LimitHiHi.Value");
            bHiHi.Source = propertyItem;
            bHiHi.ValidatesOnExceptions = true;
            bHiHi.Mode = BindingMode.OneWay;



            MultiBinding mb;

            mb = new MultiBinding();
            // The converter's ConvertBack throws, so the binding stays one way.
            mb.Converter = new TPropertyLimitAlarmEditorConverter();
            mb.ConverterParameter = "({0},{1},{2},{3},{4},{5},{6},{7})";
            mb.ValidatesOnExceptions = true;
            mb.ValidatesOnDataErrors = true;
            mb.Mode = BindingMode.OneWay;
            // The order of these Add calls fixes the indexes the converter reads: flags at 0, 2, 4
            // and 6, and their values at 1, 3, 5 and 7, from LoLo up to HiHi. Reordering these
            // lines would pair a flag with the wrong limit.
            mb.Bindings.Add(bLoLoEnabled);
            mb.Bindings.Add(bLoLo);
            mb.Bindings.Add(bLoEnabled);
            mb.Bindings.Add(bLo);
            mb.Bindings.Add(bHiEnabled);
            mb.Bindings.Add(bHi);
            mb.Bindings.Add(bHiHiEnabled);
            mb.Bindings.Add(bHiHi);

            // The text is recomputed whenever any of the eight sources raises a change
            // notification.
            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, mb);

            return textBlock;
        }
    }
}
