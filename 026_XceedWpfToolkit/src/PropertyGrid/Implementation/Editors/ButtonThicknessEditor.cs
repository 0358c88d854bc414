/*
 * Builds the property grid display for a button's thickness: a TextBlock fed by a MultiBinding.
 * The MultiBinding reads the expressions of the left, right, top and bottom tags on the property
 * item's value. ButtonThicknessEditorConverter fills the converter parameter with the four
 * results, so the sides appear in the order they are added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Xceed.Wpf.Toolkit.PropertyGrid;
using Xceed.Wpf.Toolkit.PropertyGrid.Editors;

namespace Xceed.Wpf.Toolkit.PropertyGrid.Implementation.Editors
{
	public class ButtonThicknessEditor : ITypeEditor
	{
		public FrameworkElement ResolveEditor(PropertyItem propertyItem)
		{
			TextBlock textBlock = new TextBlock();
			Binding binding = new Binding("Value.DisplayLeftTag.Expression");
			binding.Source = propertyItem;
			binding.ValidatesOnExceptions = true;
			binding.ValidatesOnDataErrors = true;
			binding.Mode = BindingMode.TwoWay;
			Binding binding2 = new Binding("Value.DisplayRightTag.Expression");
			binding2.Source = propertyItem;
			binding2.ValidatesOnExceptions = true;
			binding2.ValidatesOnDataErrors = true;
			binding2.Mode = BindingMode.TwoWay;
			Binding binding3 = new Binding("Value.DisplayTopTag.Expression");
			binding3.Source = propertyItem;
			binding3.ValidatesOnExceptions = true;
			binding3.ValidatesOnDataErrors = true;
			binding3.Mode = BindingMode.TwoWay;
			Binding binding4 = new Binding("Value.DisplayBottomTag.Expression");
			binding4.Source = propertyItem;
			binding4.ValidatesOnExceptions = true;
			binding4.ValidatesOnDataErrors = true;
			binding4.Mode = BindingMode.TwoWay;
			MultiBinding multiBinding = new MultiBinding();
			multiBinding.Converter = new ButtonThicknessEditorConverter();
			// Each {n} is filled with the nth child binding's value; for expressions a, b, c and d
			// the text becomes "(a,b,c,d)".
			multiBinding.ConverterParameter = "({0},{1},{2},{3})";
			multiBinding.ValidatesOnExceptions = true;
			multiBinding.ValidatesOnDataErrors = true;
			multiBinding.Mode = BindingMode.TwoWay;
			// Adding order sets the index: left is {0}, right {1}, top {2} and bottom {3}, so
			// reordering these calls reorders the text.
			multiBinding.Bindings.Add(binding);
			multiBinding.Bindings.Add(binding2);
			multiBinding.Bindings.Add(binding3);
			multiBinding.Bindings.Add(binding4);
			BindingOperations.SetBinding(textBlock, TextBlock.TextProperty, multiBinding);
			return textBlock;
		}
	}
}
