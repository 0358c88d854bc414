/*
 * Builds the property grid display for an angle: a TextBlock fed by a MultiBinding over two paths
 * on the property item's value. The paths are the displayed angle's value and the angle's tag,
 * which AngleEditorConverter joins into one string.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public class AngleEditor : ITypeEditor
	{
		public FrameworkElement ResolveEditor(PropertyItem propertyItem)
		{
			TextBlock textBlock = new TextBlock();
			Binding binding = new Binding("Value.DisplayAngle.Value");
			binding.Source = propertyItem;
			binding.ValidatesOnExceptions = true;
			binding.Mode = BindingMode.TwoWay;
			Binding binding2 = new Binding("Value.Angle.Tag");
			binding2.Source = propertyItem;
			binding2.ValidatesOnExceptions = true;
			binding2.Mode = BindingMode.TwoWay;
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Converter = new AngleEditorConverter();
			multiBinding.ConverterParameter = "({0},{1})";
			multiBinding.ValidatesOnExceptions = true;
			multiBinding.ValidatesOnDataErrors = true;
			multiBinding.Mode = BindingMode.TwoWay;
			// Order matters: the converter reads the angle value as values[0] and the tag as
			// values[1], so adding these the other way round swaps them.
			multiBinding.Bindings.Add(binding);
			multiBinding.Bindings.Add(binding2);
			BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multiBinding);
			return textBlock;
		}
	}
}
