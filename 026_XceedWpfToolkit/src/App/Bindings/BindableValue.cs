/*
 * Turns a WPF binding into a change notification. BindToPath or BindToCollection builds a binding,
 * and SetValueBinding attaches it to the private Value property, or clears it when there is
 * nothing to bind. Each time WPF writes a new value there, OnValueChanged raises ValueChanged,
 * which runs the callback given to the constructor.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace App.Bindings
{
	internal class BindableValue : DependencyObject
	{
		private static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(BindableValue), new UIPropertyMetadata(null, new PropertyChangedCallback(OnValueChanged)));

		private object Value
		{
			get
			{
				return base.GetValue(ValueProperty);
			}
			set
			{
				base.SetValue(ValueProperty, value);
			}
		}

		private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			((BindableValue)sender).RaiseValueChanged();
		}

		public event EventHandler ValueChanged;

		public BindableValue(Action changeCallback)
		{
			if (changeCallback == null)
			{
				throw new ArgumentNullException("changeCallback");
			}
			// The callback is hooked to the event once here, so it runs after every later change
			// of Value.
			this.ValueChanged += (s, args) => changeCallback();
		}

		public void BindToPath(object source, string path)
		{
			BindingBase bindingBase = null;
			// A null source or path leaves bindingBase null, which SetValueBinding turns into
			// clearing any existing binding instead of binding.
			if (source != null && path != null)
			{
				bindingBase = new Binding(path)
				{
					Source = source
				};
			}
			SetValueBinding(bindingBase);
		}

		public void BindToCollection(IEnumerable sources, string path)
		{
			BindingBase bindingBase = null;
			if (sources != null && path != null)
			{
				MultiBinding multiBinding = new MultiBinding();
				// The item values are discarded. The converter returns a new object on each
				// evaluation, so a change in any one item's path value gives Value a reference
				// that differs from the last one, and OnValueChanged fires. An empty collection
				// still yields a MultiBinding, just with no child bindings.
				multiBinding.Converter = new BindableValue.EmptyMultiValueConverter();
				foreach (object current in sources)
				{
					multiBinding.Bindings.Add(new Binding(path)
					{
						Source = current
					});
				}
				bindingBase = multiBinding;
			}
			SetValueBinding(bindingBase);
		}

		private void SetValueBinding(BindingBase binding)
		{
			if (binding == null)
			{
				ClearValueBinding();
				return;
			}
			BindingOperations.SetBinding(this, ValueProperty, binding);
		}

		private void ClearValueBinding()
		{
			BindingOperations.ClearBinding(this, ValueProperty);
		}

		private void RaiseValueChanged()
		{
			// Copying the delegate first means a handler removed between the null check and the
			// call cannot cause a null invocation.
			EventHandler handler = this.ValueChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		private class EmptyMultiValueConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				return new object();
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				throw new InvalidOperationException();
			}
		}
	}
}
