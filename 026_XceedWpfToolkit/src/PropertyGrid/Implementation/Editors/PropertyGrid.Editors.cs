/*
 * Builds the property-grid editors that turn a PropertyItem's Value into a control. Most editors
 * make a read-only TextBlock: one-way bindings pick sub-values off propertyItem.Value, and a
 * MultiBinding hands them to a converter that joins them into one line of text. The converter gets
 * the values in the order the bindings were added to the MultiBinding, so that order sets the
 * layout of the text. One editor instead hosts a SmartRecipeConfig control bound two-way, so edits
 * flow back into the item. Each converter throws on ConvertBack, which one-way bindings never
 * call.
 */
using System;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ConfigSuite.Internationalization;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    /// <summary>
    /// Shows a one-line cache summary built from four sub-values of the item's Value. The summary
    /// is read-only and is worked out by CacheEditorConverter.
    /// </summary>
    public class CacheEditor : ITypeEditor
    { 
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();
              
            // Each path is resolved against the PropertyItem itself, so "Value." walks into the
            // edited object. The text refreshes whenever any of the four sources notifies a
            // change.
            Binding PropEnable = new Binding("Value.IsEnable.Value");
            PropEnable.Source = propertyItem;
            PropEnable.ValidatesOnExceptions = true;
            PropEnable.ValidatesOnDataErrors = true;
            PropEnable.Mode = BindingMode.OneWay; 

            Binding PropStrategy = new Binding("Value.Options.SelectedValue");
            PropStrategy.Source = propertyItem;
            PropStrategy.ValidatesOnExceptions = true;
            PropStrategy.ValidatesOnDataErrors = true;
            PropStrategy.Mode = BindingMode.OneWay;

            Binding PropCacheNum = new Binding("Value.Instances.Value");
            PropCacheNum.Source = propertyItem;
            PropCacheNum.ValidatesOnExceptions = true;
            PropCacheNum.ValidatesOnDataErrors = true;
            PropCacheNum.Mode = BindingMode.OneWay; 

            Binding PropCacheVis = new Binding("Value.Instances.Visibility");
            PropCacheVis.Source = propertyItem;
            PropCacheVis.ValidatesOnExceptions = true;
            PropCacheVis.ValidatesOnDataErrors = true;
            PropCacheVis.Mode = BindingMode.OneWay; 

            MultiBinding multi = new MultiBinding();
            multi.Converter = new CacheEditorConverter();
            multi.ValidatesOnExceptions = true;
            multi.ValidatesOnDataErrors = true;
            multi.Mode = BindingMode.OneWay;

            // The order of these Add calls is the contract with CacheEditorConverter, which reads
            // index 0 as enable, 1 as strategy, 2 as count and 3 as visibility. Reordering them
            // would scramble the summary.
            multi.Bindings.Add(PropEnable);
            multi.Bindings.Add(PropStrategy);
            multi.Bindings.Add(PropCacheNum);
            multi.Bindings.Add(PropCacheVis);

            // Binding TextProperty, rather than assigning Text once, keeps the summary live as the
            // underlying values change.
            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multi);
             
             
            return textBlock;
        }
    }


    /// <summary>
    /// Collapses the four cache values into one localized status string. Only the Disabled,
    /// OnDemand and PreCached table strings can head the result.
    /// </summary>
    public sealed class CacheEditorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string str = "";
            // A missing or wrongly sized value array falls back to the Disabled text instead of
            // indexing out of range.
            if (values == null) return ConfigSuite.Internationalization.StringTable.Disabled;
            if (values.Length != 4) return ConfigSuite.Internationalization.StringTable.Disabled;
            var enable = values[0] ;
            var type = values[1];
            var num = values[2] ;
            var vis = values[3];

            // Compares the enable value's text without regard to case, so a bool true or a string
            // "true" both count as enabled. Any other value gives Disabled.
            if (enable.ToString().ToUpper() == "TRUE" )
            {
                // The strategy matches only if its text equals the localized OnDemand string, so
                // the comparison depends on the current string table. On a match the on-demand
                // label is returned alone, with no count.
                if (type?.ToString() == ConfigSuite.Internationalization.StringTable.CacheWindows_OnDemand) return ConfigSuite.Internationalization.StringTable.CacheWindows_OnDemand;
                 
                // The count is appended only when the visibility value's text is "Visible", which
                // is Visibility.Visible's enum name. For example, enabled, a non-on-demand
                // strategy, count 3 and Visible give the PreCached text followed by " (3)". Hidden
                // or Collapsed give the PreCached text alone.
                if (vis.ToString() == "Visible") str = " (" + num?.ToString() + ")";

                str = ConfigSuite.Internationalization.StringTable.CacheWindows_PreCached + str;
                return str;
            }

            return ConfigSuite.Internationalization.StringTable.Disabled;
        }

        /// <summary>
        /// Never reached, because the MultiBinding is OneWay.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Shows the item's width and height as "(w,h)" through SizeLocationEditorConverter.
    /// </summary>
    public class GSizeLegendEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();

            Binding PropH = new Binding("Value.Height.Value");
            PropH.Source = propertyItem;
            PropH.ValidatesOnExceptions = true;
            PropH.ValidatesOnDataErrors = true;
            PropH.Mode = BindingMode.OneWay;

            Binding PropW = new Binding("Value.Width.Value");
            PropW.Source = propertyItem;
            PropW.ValidatesOnExceptions = true;
            PropW.ValidatesOnDataErrors = true;
            PropW.Mode = BindingMode.OneWay;

            MultiBinding multi = new MultiBinding();
            multi.Converter = new SizeLocationEditorConverter();
            // The format is applied by string.Format over the values array, so the first added
            // binding fills {0}.
            multi.ConverterParameter = "({0},{1})";
            multi.ValidatesOnExceptions = true;
            multi.ValidatesOnDataErrors = true;
            multi.Mode = BindingMode.OneWay;

            // Width is added before height, so the text reads "(width,height)", not in the order
            // the bindings were declared.
            multi.Bindings.Add(PropW);
            multi.Bindings.Add(PropH);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multi);

            return textBlock;
        }
    }


    /// <summary>
    /// Shows both end points of a line as "(X1,Y1,X2,Y2)". The values are read straight from
    /// members of Value rather than from nested .Value paths.
    /// </summary>
    public class LinePositionEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();

            Binding PropX1 = new Binding("Value._LineX1");
            PropX1.Source = propertyItem;
            PropX1.ValidatesOnExceptions = true;
            PropX1.ValidatesOnDataErrors = true;
            PropX1.Mode = BindingMode.OneWay;

            Binding PropY1 = new Binding("Value._LineY1");
            PropY1.Source = propertyItem;
            PropY1.ValidatesOnExceptions = true;
            PropY1.ValidatesOnDataErrors = true;
            PropY1.Mode = BindingMode.OneWay;


            Binding PropX2 = new Binding("Value._LineX2");
            PropX2.Source = propertyItem;
            PropX2.ValidatesOnExceptions = true;
            PropX2.ValidatesOnDataErrors = true;
            PropX2.Mode = BindingMode.OneWay;

            Binding PropY2 = new Binding("Value._LineY2");
            PropY2.Source = propertyItem;
            PropY2.ValidatesOnExceptions = true;
            PropY2.ValidatesOnDataErrors = true;
            PropY2.Mode = BindingMode.OneWay;

            MultiBinding multi = new MultiBinding();
            multi.Converter = new LinePositionEditorConverter();
            // Four placeholders match the four bindings added below. A value that has not resolved
            // still takes a slot and is formatted by its own ToString.
            multi.ConverterParameter = "({0},{1},{2},{3})";
            multi.ValidatesOnExceptions = true;
            multi.ValidatesOnDataErrors = true;
            multi.Mode = BindingMode.OneWay;

            multi.Bindings.Add(PropX1);
            multi.Bindings.Add(PropY1);
            multi.Bindings.Add(PropX2);
            multi.Bindings.Add(PropY2);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multi);
             

            return textBlock;
        }
    }


    /// <summary>
    /// Formats the bound values with the format string passed as the converter parameter.
    /// </summary>
    public sealed class LinePositionEditorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        { 
            // The parameter must be a format string. The cast fails on any other type, and a
            // placeholder index with no matching value makes string.Format throw a
            // FormatException.
            return string.Format((string)parameter, values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// Shows the item's position from the Expression text of its top and left tags.
    /// </summary>
    public class LocationEditor : ITypeEditor
    {
         
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();
            
            Binding PropY = new Binding("Value.DisplayTopTag.Expression");
            PropY.Source = propertyItem;
            PropY.ValidatesOnExceptions = true;
            PropY.ValidatesOnDataErrors = true;
            PropY.Mode = BindingMode.OneWay;

            Binding PropX = new Binding("Value.DisplayLeftTag.Expression");
            PropX.Source = propertyItem;
            PropX.ValidatesOnExceptions = true;
            PropX.ValidatesOnDataErrors = true;
            PropX.Mode = BindingMode.OneWay;

            MultiBinding multi = new MultiBinding();
            multi.Converter = new SizeLocationEditorConverter();
            multi.ConverterParameter = "({0},{1})";
            multi.ValidatesOnExceptions = true;
            multi.ValidatesOnDataErrors = true;
            multi.Mode = BindingMode.OneWay;

            // Y (top) is added before X (left), so the text reads "(top,left)". For example,
            // expressions "10" and "20" give "(10,20)".
            multi.Bindings.Add(PropY);
            multi.Bindings.Add(PropX);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multi);
             
            return textBlock;
        }
    }


    /// <summary>
    /// Shows width and height as "(width,height)". It reads the same paths and uses the same order
    /// as GSizeLegendEditor.
    /// </summary>
    public class RbsSizeEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();

            Binding PropH = new Binding("Value.Height.Value");
            PropH.Source = propertyItem;
            PropH.ValidatesOnExceptions = true;
            PropH.ValidatesOnDataErrors = true;
            PropH.Mode = BindingMode.OneWay;

            Binding PropW = new Binding("Value.Width.Value");
            PropW.Source = propertyItem;
            PropW.ValidatesOnExceptions = true;
            PropW.ValidatesOnDataErrors = true;
            PropW.Mode = BindingMode.OneWay;
             

            MultiBinding multi = new MultiBinding();
            multi.Converter = new SizeLocationEditorConverter();
            multi.ConverterParameter = "({0},{1})";
            multi.ValidatesOnExceptions = true;
            multi.ValidatesOnDataErrors = true;
            multi.Mode = BindingMode.OneWay;

            // Width first, so {0} is width and {1} is height.
            multi.Bindings.Add(PropW);
            multi.Bindings.Add(PropH);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multi);
            

            return textBlock;
        }
    }


    /// <summary>
    /// Shows the Value's PGName as a single wrapped line of text, with no converter.
    /// </summary>
    public class SelectedMemberEditor : ITypeEditor
    {
         
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            // WrapWithOverflow lets long names break at word boundaries, and a single word longer
            // than the width overflows instead of being cut.
            TextBlock textBlock = new TextBlock() { TextWrapping = TextWrapping.WrapWithOverflow };

            Binding Prop = new Binding("Value.PGName");
            Prop.Source = propertyItem;
            Prop.ValidatesOnExceptions = true;
            Prop.ValidatesOnDataErrors = true;
            Prop.Mode = BindingMode.OneWay; 

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, Prop);
             
            return textBlock;
        }

    }


    /// <summary>
    /// Shows size from the Expression text of the width and height tags as "(width,height)".
    /// </summary>
    public class SizeEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();

            Binding PropH = new Binding("Value.DisplayHeightTag.Expression");
            PropH.Source = propertyItem;
            PropH.ValidatesOnExceptions = true;
            PropH.ValidatesOnDataErrors = true;
            PropH.Mode = BindingMode.OneWay;

            Binding PropW = new Binding("Value.DisplayWidthTag.Expression");
            PropW.Source = propertyItem;
            PropW.ValidatesOnExceptions = true;
            PropW.ValidatesOnDataErrors = true;
            PropW.Mode = BindingMode.OneWay;

            MultiBinding multi = new MultiBinding();
            multi.Converter = new SizeLocationEditorConverter();
            multi.ConverterParameter = "({0},{1})";
            multi.ValidatesOnExceptions = true;
            multi.ValidatesOnDataErrors = true;
            multi.Mode = BindingMode.OneWay;

            // Width is added first although height was bound first, so the text still reads
            // "(width,height)".
            multi.Bindings.Add(PropW);
            multi.Bindings.Add(PropH);

            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multi); 

            return textBlock;
        }
    }

    /// <summary>
    /// Shared by the size, location and legend editors. It works like LinePositionEditorConverter,
    /// with the caller's parameter deciding how many values appear. For example, values 4 and 5
    /// with "({0},{1})" give "(4,5)".
    /// </summary>
    public sealed class SizeLocationEditorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return string.Format((string)parameter, values);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// The only editor here that changes data. It hosts a SmartRecipeConfig control instead of a
    /// TextBlock.
    /// </summary>
    public class SmartRecipeEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            Xceed.Wpf.Toolkit.Controls.SmartRecipeConfig control = new Xceed.Wpf.Toolkit.Controls.SmartRecipeConfig();

              
            // Binds the whole Value object rather than one member, so the control sees and
            // replaces the complete configuration.
            Binding PropHz = new Binding("Value");
            PropHz.Source = propertyItem;
            PropHz.ValidatesOnExceptions = true;
            PropHz.ValidatesOnDataErrors = true;
            // TwoWay mode writes changes to the SmartConfig property back into propertyItem.Value.
            // The validation flags then report exceptions and data errors raised on that write.
            PropHz.Mode = BindingMode.TwoWay;

            

            BindingOperations.SetBinding(control, Xceed.Wpf.Toolkit.Controls.SmartRecipeConfig.SmartConfigProperty, PropHz);
            return control;
        }
    }
}
