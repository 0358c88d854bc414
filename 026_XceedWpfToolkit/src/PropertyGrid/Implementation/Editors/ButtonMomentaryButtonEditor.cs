/*
 * Builds a read-only property grid editor: a TextBlock whose text comes from a one-way
 * multi-binding over the edited item's Value.MomentaryButton.Value path, run through
 * ButtonMomentaryButtonEditorConverter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;
namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
    public class ButtonMomentaryButtonEditor : ITypeEditor
    {
        public FrameworkElement ResolveEditor(PropertyItem propertyItem)
        {
            TextBlock textBlock = new TextBlock();
            // The path is resolved from the PropertyItem itself, so it starts at the item's Value
            // object and walks down to the nested Value.
            Binding binding = new Binding("Value.MomentaryButton.Value");
            binding.Source = propertyItem;
            binding.ValidatesOnExceptions = true;
            binding.Mode = BindingMode.OneWay;
            MultiBinding multiBinding = new MultiBinding();
            multiBinding.Converter = new ButtonMomentaryButtonEditorConverter();
            // The "({0})" string reaches the converter as its parameter, and with one child
            // binding the converter gets a one-element value array.
            multiBinding.ConverterParameter = "({0})";
            multiBinding.ValidatesOnExceptions = true;
            multiBinding.ValidatesOnDataErrors = true;
            multiBinding.Mode = BindingMode.OneWay;
            multiBinding.Bindings.Add(binding);
            BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multiBinding);
            return textBlock;
        }
    }
}
