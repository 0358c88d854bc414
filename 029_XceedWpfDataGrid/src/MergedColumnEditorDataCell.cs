/*
 * Shows a data-grid cell only when a field name taken from its data context matches the same-named
 * property on the cell itself. When the grid prepares the container, the cell attaches a two-value
 * binding whose converter compares both values. When the grid clears the container, that binding
 * is removed. Double-click and focus events first run the base handling and then call empty
 * virtual hooks that subclasses can fill.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Xceed.Utils.Reflection;
using Xceed.Wpf.DataGrid;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.Markup;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public class MergedColumnEditorDataCell : DataCell
	{
		#region PrepareDefaultStyle Protected Method

		/// <summary>
		/// Registers this type's own style key for the given view, so the cell picks up its own
		/// template rather than the base DataCell one.
		/// </summary>
		protected internal override void PrepareDefaultStyleKey(ViewBase view)
		{
			ViewBase.SetDefaultStyleKey(this, view, typeof(MergedColumnEditorDataCell), FrameworkElement.DefaultStyleKeyProperty);
		}

		#endregion PrepareDefaultStyle Protected Method

		#region PrepareContainer Method

		protected internal override void PrepareContainer(DataGridContext dataGridContext, object item)
		{
			base.PrepareContainer(dataGridContext, item);
			// The binding is attached after base preparation, and the SetVisibility hook runs
			// after the binding is set.
			BindingOperations.SetBinding(this, VisibilityProperty, CreateVisibilityBinding());
			SetVisibility();
		}

		protected internal override void ClearContainer()
		{
			// The binding is removed before base cleanup, so a reused cell stops comparing against
			// the previous item.
			BindingOperations.ClearBinding(this, VisibilityProperty);
			base.ClearContainer();
		}

		#endregion PrepareContainer Method

		#region Override Event

		protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			MouseDoubleClickAction();
		}

		protected override void OnGotFocus(RoutedEventArgs e)
		{
			base.OnGotFocus(e);
			GotFocusAction();
		}

		#endregion Override Event

		#region virtual method

		/// <summary>
		/// Empty extension points. Each hook is called after the matching base behavior.
		/// </summary>
		protected internal virtual void SetVisibility()
		{

		}

		protected internal virtual void MouseDoubleClickAction()
		{

		}

		protected internal virtual void GotFocusAction()
		{

		}

		#endregion virtual method

		private sealed class VisiblityConverter : IMultiValueConverter
		{
			#region IMultiValueConverter

			/// <summary>
			/// For example, ("Name", "Name") gives Visible, while ("Name", "Price") or a single
			/// value gives Collapsed. object.Equals treats two nulls as equal.
			/// </summary>
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				if (values == null || values.Length < 2)
					return Visibility.Collapsed;

				object first = values[0];

				for (int i = 1; i < values.Length; i++)
				{
					if (!object.Equals(first, values[i]))
						return Visibility.Collapsed;
				}

				return Visibility.Visible;
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new NotSupportedException();
			}

			#endregion IMultiValueConverter
		}

		#region Private Methods

		private BindingBase CreateVisibilityBinding()
		{
			MultiBinding multiBinding = new MultiBinding
			{
				TargetNullValue = Visibility.Collapsed,
			};

			// With no source set, this path resolves against the DataContext. The next path
			// resolves against the cell itself.
			multiBinding.Bindings.Add(new Binding
			{
				Path = new PropertyPath(FieldNamePropertyName),
				Mode = BindingMode.OneWay
			});

			multiBinding.Bindings.Add(new Binding
			{
				Path = new PropertyPath(FieldNamePropertyName),
				Mode = BindingMode.OneWay,
				RelativeSource = RelativeSource.Self
			});

			multiBinding.Converter = new VisiblityConverter();

			return multiBinding;
		}

		#endregion Private Methods
	}
}
