/*
 * Extends CheckBox with a check-mark brush, a corner radius, and the same three material
 * properties as MaterialButton. The material properties reuse the button's property identifiers,
 * added to this type with its own defaults and callbacks. The accent chain therefore works the
 * same way: MaterialAccent sets MaterialAccentBrush through DefaultMaterialBrushes, and that brush
 * sets MaterialForeground.
 */
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using Xceed.Wpf.Toolkit.MaterialControls;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit
{
	public class MaterialCheckBox : CheckBox, IMaterialBrushes
	{
		#region Properties

		#region CheckMarkBrush

		public static readonly DependencyProperty CheckMarkBrushProperty = DependencyProperty.Register(
			"CheckMarkBrush", typeof(Brush), typeof(MaterialCheckBox),
			new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets a <see cref="Brush"/> that defines the check mark fill.
		/// This is a dependency property.
		/// </summary>
		[Category("Material")]
		public Brush CheckMarkBrush
		{
			get
			{
				return (Brush)GetValue(CheckMarkBrushProperty);
			}
			set
			{
				SetValue(CheckMarkBrushProperty, value);
			}
		}

		#endregion //CheckMarkBrush

		#region CornerRadius

		/// <summary>
		/// default(CornerRadius) is zero on every corner.
		/// </summary>
		public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
			"CornerRadius", typeof(CornerRadius), typeof(MaterialCheckBox),
			new UIPropertyMetadata(default(CornerRadius)));

		/// <summary>
		/// Gets or sets the <see cref="CornerRadius"/> that determines the corners of the checkbox.
		/// This is a dependency property.
		/// </summary>
		[Category("Material")]
		public CornerRadius CornerRadius
		{
			get
			{
				return (CornerRadius)GetValue(CornerRadiusProperty);
			}
			set
			{
				SetValue(CornerRadiusProperty, value);
			}
		}

		#endregion //CornerRadius

		#endregion // Properties

		#region Constructors

		static MaterialCheckBox()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MaterialCheckBox), new FrameworkPropertyMetadata(typeof(MaterialCheckBox)));
		}

		public MaterialCheckBox()
		{
			Licenser.VerifyLicense();
		}

		#endregion

		#region IMaterialAccent

		#region MaterialAccent

		/// <summary>
		/// AddOwner returns the same identifier as MaterialButton.MaterialAccentProperty, so the
		/// two can be used interchangeably. The metadata passed here gives check boxes their own
		/// default and change callback.
		/// </summary>
		public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner(typeof(MaterialCheckBox),
			new UIPropertyMetadata(DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged));

		[Category("Material")]
		public MaterialAccentEnum MaterialAccent
		{
			get { return (MaterialAccentEnum)GetValue(MaterialAccentProperty); }
			set { SetValue(MaterialAccentProperty, value); }
		}

		/// <summary>
		/// d is a MaterialCheckBox here because this callback is attached through this type's own
		/// metadata.
		/// </summary>
		private static void OnMaterialAccentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as MaterialCheckBox).OnMaterialAccentChanged((MaterialAccentEnum)e.OldValue, (MaterialAccentEnum)e.NewValue);
		}

		/// <summary>
		/// Uses SetCurrentValue like the button does, so a binding on MaterialAccentBrush survives
		/// while its effective value follows the accent.
		/// </summary>
		protected virtual void OnMaterialAccentChanged(MaterialAccentEnum oldValue, MaterialAccentEnum newValue)
		{
			SetCurrentValue(MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush(newValue));
		}

		#endregion //MaterialAccent

		#region MaterialAccentBrush

		public static readonly DependencyProperty MaterialAccentBrushProperty = MaterialButton.MaterialAccentBrushProperty.AddOwner(typeof(MaterialCheckBox),
			new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialAccentBrush(DefaultMaterialBrushes.DefaultMaterialAccent), OnMaterialAccentBrushChanged));

		[Category("Material")]
		public Brush MaterialAccentBrush
		{
			get { return (Brush)GetValue(MaterialAccentBrushProperty); }
			set { SetValue(MaterialAccentBrushProperty, value); }
		}

		private static void OnMaterialAccentBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as MaterialCheckBox).OnMaterialAccentBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
		}

		/// <summary>
		/// Recomputes MaterialForeground from whichever brush is now current, whether it came from
		/// the accent or was set directly.
		/// </summary>
		protected virtual void OnMaterialAccentBrushChanged(Brush oldValue, Brush newValue)
		{
			SetCurrentValue(MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground(newValue));
		}

		#endregion //MaterialAccentBrush

		#endregion

		#region IMaterialBrush

		#region MaterialForeground

		/// <summary>
		/// This property has no callback, so MaterialForeground is the end of the chain on check
		/// boxes too.
		/// </summary>
		public static readonly DependencyProperty MaterialForegroundProperty = MaterialButton.MaterialForegroundProperty.AddOwner(typeof(MaterialCheckBox),
			new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialForeground(DefaultMaterialBrushes.DefaultMaterialAccent)));

		[Category("Material")]
		public Brush MaterialForeground
		{
			get { return (Brush)GetValue(MaterialForegroundProperty); }
			set { SetValue(MaterialForegroundProperty, value); }
		}

		#endregion //MaterialForeground

		#endregion
	}
}
