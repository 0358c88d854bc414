/*
 * Builds the property grid display for an alarm configuration. It returns a TextBlock whose Text
 * comes from a one-input MultiBinding. That binding reads the selected alarm type from the
 * property item's value and passes it through AlarmConfigurationEditorConverter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public class AlarmConfigurationEditor : ITypeEditor
	{
		public FrameworkElement ResolveEditor(PropertyItem propertyItem)
		{
			TextBlock textBlock = new TextBlock();
			Binding binding = new Binding("Value.AlarmType.SelectedValue");
			// Source is the property item itself, so the path starts at its Value property rather
			// than at the TextBlock's DataContext.
			binding.Source = propertyItem;
			binding.ValidatesOnExceptions = true;
			binding.Mode = BindingMode.TwoWay;
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Converter = new AlarmConfigurationEditorConverter();
			multiBinding.ConverterParameter = "({0})";
			multiBinding.ValidatesOnExceptions = true;
			multiBinding.ValidatesOnDataErrors = true;
			multiBinding.Mode = BindingMode.TwoWay;
			multiBinding.Bindings.Add(binding);
			BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multiBinding);
			return textBlock;
		}
	}
}
