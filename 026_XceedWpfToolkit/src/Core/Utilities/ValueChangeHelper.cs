/*
 * Turns changes of a bound value into calls of a given action. The constructor subscribes that
 * action to ValueChanged. UpdateValueSource binds the private Value dependency property to a path
 * on one source, or on several sources through a MultiBinding. When Value changes, the callback
 * registered with the property raises ValueChanged, which runs the action. Passing a null source
 * or path removes the binding instead.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Collections;

namespace Xceed.Wpf.Toolkit.Core.Utilities
{
	internal class ValueChangeHelper : DependencyObject
	{
		public event EventHandler ValueChanged;

		public ValueChangeHelper(Action changeCallback)
		{
			edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.lhLizcmNMK6();
			w3RMmuxapNVMmI9Bs744.gUDiY4xa2Mlk1fT9k9CK.FZQxBs920vP();
			// The check runs before subscribing, so the event never wraps a null action.
			if (changeCallback == null)
			{
				throw new ArgumentNullException("changeCallback");
			}
			this.ValueChanged += delegate(object s, EventArgs args)
			{
				changeCallback();
			};
		}

		public void UpdateValueSource(object source, string path)
		{
			// A null source or path yields a null binding, which UpdateBinding treats as a request
			// to clear.
			BindingBase bindingBase = ((source != null) && (path != null)) ? new Binding(path)
			{
				Source = source
			} : null;
			this.UpdateBinding(bindingBase);
		}

		public void UpdateValueSource(IEnumerable sources, string path)
		{
			BindingBase bindingBase;
			if (sources != null && path != null)
			{
				MultiBinding multiBinding = new MultiBinding();
				// The converter ignores the source values and returns a fresh object on each
				// evaluation. A change in any one source therefore produces a value unequal to the
				// last one, and OnValueChanged still fires.
				multiBinding.Converter = new ValueChangeHelper.BlankMultiValueConverter();
				foreach (object source in sources)
				{
					multiBinding.Bindings.Add(new Binding(path)
					{
						Source = source
					});
				}
				bindingBase = multiBinding;
			}
			else
			{
				bindingBase = null;
			}
			this.UpdateBinding(bindingBase);
		}

		private void UpdateBinding(BindingBase binding)
		{
			if (binding != null)
			{
				// SetBinding replaces any earlier binding on ValueProperty, so a later
				// UpdateValueSource call retargets the helper.
				BindingOperations.SetBinding(this, ValueChangeHelper.ValueProperty, binding);
				return;
			}
			this.ClearBinding();
		}

		private void ClearBinding()
		{
			BindingOperations.ClearBinding(this, ValueChangeHelper.ValueProperty);
		}

		private object Value
		{
			get
			{
				return base.GetValue(ValueChangeHelper.ValueProperty);
			}
			set
			{
				base.SetValue(ValueChangeHelper.ValueProperty, value);
			}
		}

		/// <summary>
		/// WPF calls this only when the new Value differs from the old one, so setting an equal
		/// value raises nothing.
		/// </summary>
		private static void OnValueChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			((ValueChangeHelper)sender).RaiseValueChanged();
		}

		private void RaiseValueChanged()
		{
			if (this.ValueChanged != null)
			{
				this.ValueChanged(this, EventArgs.Empty);
			}
		}

		static ValueChangeHelper()
		{
			edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.awtxtt9Xgua();
			edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.lhLizcmNMK6();
			w3RMmuxapNVMmI9Bs744.gUDiY4xa2Mlk1fT9k9CK.FZQxBs920vP();
			// Registering in the static constructor sets ValueProperty before any instance can
			// bind to it.
			ValueChangeHelper.ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(ValueChangeHelper), new UIPropertyMetadata(null, ValueChangeHelper.OnValueChanged));
		}

		internal static bool IsInstanceMissing()
		{
			// GetInstance returns this same slot cast, which gives null while it is unset.
			return ValueChangeHelper.instance == null;
		}

		internal static ValueChangeHelper GetInstance()
		{
			return (ValueChangeHelper)ValueChangeHelper.instance;
		}

		private static readonly DependencyProperty ValueProperty;

		internal static object instance;

		private class BlankMultiValueConverter : IMultiValueConverter
		{
			public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
			{
				return new object();
			}

			public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
			{
				// The binding only reads from its sources, so a write back through this converter
				// throws.
				throw new InvalidOperationException();
			}

			public BlankMultiValueConverter()
			{
				edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.lhLizcmNMK6();
				w3RMmuxapNVMmI9Bs744.gUDiY4xa2Mlk1fT9k9CK.FZQxBs920vP();
			}

			static BlankMultiValueConverter()
			{
				edv63PizAdS5kCHAYqPj.AZLPd8izqeHU5GYHgaBv.awtxtt9Xgua();
			}

			internal static bool IsInstanceMissing()
			{
				return BlankMultiValueConverter.instance == null;
			}

			internal static ValueChangeHelper.BlankMultiValueConverter GetInstance()
			{
				return (ValueChangeHelper.BlankMultiValueConverter)BlankMultiValueConverter.instance;
			}

			private static object instance;
		}
	}
}
