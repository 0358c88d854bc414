/*
 * Adds a ripple effect and accent brushes to a button. A left press adds an Ellipse to the
 * template's PART_EllipseCanvas and runs a storyboard that grows it from the press point into a
 * circle centred on the button while fading it in. A left release fades out every ellipse in that
 * canvas, and each one is removed once its fade ends. Without that template part, no ripple is
 * drawn. Setting MaterialAccent fills MaterialAccentBrush from DefaultMaterialBrushes, which in
 * turn fills MaterialForeground, so one enum value drives both brushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.ComponentModel;
using Xceed.Wpf.Toolkit.MaterialControls;
using System.Windows.Shapes;

namespace Xceed.Wpf.Toolkit
{
	[TemplatePart(Name = PART_EllipseCanvas, Type = typeof(Canvas))]
	public class MaterialButton : Button, IMaterialBrushes
	{
		#region Constants

		private const string PART_EllipseCanvas = "PART_EllipseCanvas";

		private const double EllipseDurationInMS = 500.0;

		#endregion

		#region Members

		/// <summary>
		/// Resolved in OnApplyTemplate. It is null when the template has no Canvas of that name,
		/// and the press, release and removal steps all check for that.
		/// </summary>
		private Canvas _ellipseCanvas;

		#endregion

		#region Properties

		#region InkEffectBrush

		/// <summary>
		/// Null by default, which leaves each ellipse with no fill, so the ripple is invisible
		/// until a brush is set.
		/// </summary>
		public static readonly DependencyProperty InkEffectBrushProperty = DependencyProperty.Register(
			"InkEffectBrush", typeof(Brush), typeof(MaterialButton),
			new UIPropertyMetadata(null));

		/// <summary>
		/// Gets or sets a <see cref="Brush"/> that defines the ink effect background.
		/// This is a dependency property.
		/// </summary>
		[Category("Material")]
		public Brush InkEffectBrush
		{
			get
			{
				return (Brush)GetValue(InkEffectBrushProperty);
			}
			set
			{
				SetValue(InkEffectBrushProperty, value);
			}
		}

		#endregion //InkEffectBrush

		#region InkEffectOpacity

		/// <summary>
		/// Peak opacity the ripple fades in to; the fade-in takes 250 ms, half of the 500 ms grow
		/// time.
		/// </summary>
		public static readonly DependencyProperty InkEffectOpacityProperty = DependencyProperty.Register(
			"InkEffectOpacity", typeof(double), typeof(MaterialButton),
			new UIPropertyMetadata(0.25d));

		/// <summary>
		/// Gets or sets double which defines ink effect background opacity.
		/// This is a dependency property.
		/// </summary>
		[Category("Material")]
		public double InkEffectOpacity
		{
			get
			{
				return (double)GetValue(InkEffectOpacityProperty);
			}
			set
			{
				SetValue(InkEffectOpacityProperty, value);
			}
		}

		#endregion //InkEffectOpacity

		#region IsInkEffectActive

		/// <summary>
		/// When false, presses add no ellipses and releases leave any existing ones in place.
		/// </summary>
		public static readonly DependencyProperty IsInkEffectActiveProperty = DependencyProperty.Register(
			"IsInkEffectActive", typeof(bool), typeof(MaterialButton),
			new UIPropertyMetadata(true));

		[Category("Material")]
		public bool IsInkEffectActive
		{
			get
			{
				return (bool)GetValue(IsInkEffectActiveProperty);
			}
			set
			{
				SetValue(IsInkEffectActiveProperty, value);
			}
		}

		#endregion //IsInkEffectActive

		#region IsRaisedActive

		public static readonly DependencyProperty IsRaisedActiveProperty = DependencyProperty.Register(
			"IsRaisedActive", typeof(bool), typeof(MaterialButton),
			new UIPropertyMetadata(true));

		[Category("Material")]
		public bool IsRaisedActive
		{
			get
			{
				return (bool)GetValue(IsRaisedActiveProperty);
			}
			set
			{
				SetValue(IsRaisedActiveProperty, value);
			}
		}

		#endregion //IsRaisedActive

		#region Mode

		public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
			"Mode", typeof(MaterialButtonModeEnum), typeof(MaterialButton),
			new FrameworkPropertyMetadata(MaterialButtonModeEnum.Rectangle));

		/// <summary>
		/// Gets or sets the <see cref="MaterialButtonModeEnum"/> that determines the style of this material button.
		/// This is a dependency property.
		/// </summary>
		[Category("Material")]
		public MaterialButtonModeEnum Mode
		{
			get
			{
				return (MaterialButtonModeEnum)GetValue(ModeProperty);
			}
			set
			{
				SetValue(ModeProperty, value);
			}
		}

		#endregion //Mode

		#endregion // Properties

		#region Constructors

		static MaterialButton()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MaterialButton), new FrameworkPropertyMetadata(typeof(MaterialButton)));
		}

		public MaterialButton()
		{
			Licenser.VerifyLicense();
		}

		#endregion

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// FindName returns null when the part is missing, and the as cast also turns a part of
			// another type into null.
			_ellipseCanvas = Template.FindName(PART_EllipseCanvas, this) as Canvas;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonDown(e);

			if (IsInkEffectActive)
			{
				// Taken relative to this button; it sets where the small starting circle is
				// centred.
				var mousePos = Mouse.GetPosition(this);

				StartEllipseAnimation(mousePos);
			}
		}

		protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
		{
			base.OnMouseLeftButtonUp(e);

			if (IsInkEffectActive && _ellipseCanvas != null)
			{
				// Each child is cast to Ellipse, so the canvas must hold only ellipses. Removal
				// happens later, in EllipseAnimationOut_Completed, so the collection is not
				// changed while this loop runs. Ellipses that are still growing fade as well,
				// because the fade storyboard only animates Opacity.
				foreach (Ellipse ellipse in _ellipseCanvas.Children)
				{
					RemoveEllipseAnimation(ellipse);
				}
			}
		}

		private void StartEllipseAnimation(Point mousePos)
		{
			// initial check
			if (_ellipseCanvas == null)
				return;

			// Tag starts false and is set to true when the grow storyboard completes.
			var ellipse = new Ellipse();
			ellipse.Fill = InkEffectBrush;
			ellipse.Tag = false;

			_ellipseCanvas.Children.Add(ellipse);

			// animate
			var maxSize = Math.Max(ActualWidth, ActualHeight);

			var initSize = maxSize * 0.2d;
			var finalSize = maxSize * 1.4d;

			var storyboard = new Storyboard();

			// opacity animation
			var opacityAnimation = new DoubleAnimation(0d, this.InkEffectOpacity, TimeSpan.FromMilliseconds(EllipseDurationInMS / 2.0d));
			opacityAnimation.EasingFunction = new PowerEase() { Power = 2.0d, EasingMode = EasingMode.EaseOut };

			Storyboard.SetTarget(opacityAnimation, ellipse);
			Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Canvas.OpacityProperty));
			storyboard.Children.Add(opacityAnimation);

			// width animation
			var animationWidth = new DoubleAnimation(initSize, finalSize, TimeSpan.FromMilliseconds(EllipseDurationInMS));
			animationWidth.EasingFunction = new PowerEase() { Power = 2.0d, EasingMode = EasingMode.EaseOut };

			Storyboard.SetTarget(animationWidth, ellipse);
			Storyboard.SetTargetProperty(animationWidth, new PropertyPath(Canvas.WidthProperty));
			storyboard.Children.Add(animationWidth);

			// height animation
			var animationHeight = new DoubleAnimation(initSize, finalSize, TimeSpan.FromMilliseconds(EllipseDurationInMS));
			animationHeight.EasingFunction = new PowerEase() { Power = 2.0d, EasingMode = EasingMode.EaseOut };

			Storyboard.SetTarget(animationHeight, ellipse);
			Storyboard.SetTargetProperty(animationHeight, new PropertyPath(Canvas.HeightProperty));
			storyboard.Children.Add(animationHeight);

			// left animation
			var animationLeft = new DoubleAnimation(mousePos.X - (initSize / 2.0d), (ActualWidth / 2.0d) - (finalSize / 2.0d), TimeSpan.FromMilliseconds(EllipseDurationInMS));
			animationLeft.EasingFunction = new PowerEase() { Power = 2.0d, EasingMode = EasingMode.EaseOut };

			Storyboard.SetTarget(animationLeft, ellipse);
			Storyboard.SetTargetProperty(animationLeft, new PropertyPath(Canvas.LeftProperty));
			storyboard.Children.Add(animationLeft);

			// top animation
			var animationTop = new DoubleAnimation(mousePos.Y - (initSize / 2.0d), (ActualHeight / 2.0d) - (finalSize / 2.0d), TimeSpan.FromMilliseconds(EllipseDurationInMS));
			animationTop.EasingFunction = new PowerEase() { Power = 2.0d, EasingMode = EasingMode.EaseOut };

			Storyboard.SetTarget(animationTop, ellipse);
			Storyboard.SetTargetProperty(animationTop, new PropertyPath(Canvas.TopProperty));
			storyboard.Children.Add(animationTop);

			// The lambda captures this storyboard and this ellipse, so the completion handler
			// knows which ripple finished.
			storyboard.Completed += new EventHandler((s, e) =>
			{
				EllipseAnimationIn_Completed(storyboard, ellipse);
			});

			storyboard.Begin(this);
		}

		/// <summary>
		/// Animates only Opacity, from its current value to 0 over 500 ms; the ellipse stays in the
		/// canvas until the fade completes.
		/// </summary>
		private void RemoveEllipseAnimation(Ellipse ellipse)
		{
			var storyboard = new Storyboard();

			// animate opacity to 0d
			var opacityAnimation = new DoubleAnimation(0d, TimeSpan.FromMilliseconds(EllipseDurationInMS));

			Storyboard.SetTarget(opacityAnimation, ellipse);
			Storyboard.SetTargetProperty(opacityAnimation, new PropertyPath(Canvas.OpacityProperty));
			storyboard.Children.Add(opacityAnimation);

			storyboard.Completed += new EventHandler((s, e) =>
			{
				EllipseAnimationOut_Completed(storyboard, ellipse);
			});

			storyboard.Begin(this);
		}

		/// <summary>
		/// On the first completion, Tag goes from false to true; if Tag is already true, the
		/// ellipse is faded out here.
		/// </summary>
		private void EllipseAnimationIn_Completed(Storyboard storyboard, Ellipse ellipse)
		{
			if ((bool)ellipse.Tag)
				RemoveEllipseAnimation(ellipse);
			else
				ellipse.Tag = true;
		}

		/// <summary>
		/// Drops the faded ellipse so the canvas does not keep one child per press.
		/// </summary>
		private void EllipseAnimationOut_Completed(Storyboard storyboard, Ellipse ellipse)
		{
			if (_ellipseCanvas != null)
				_ellipseCanvas.Children.Remove(ellipse);
		}

		#region IMaterialAccent

		#region MaterialAccent

		/// <summary>
		/// The registered defaults for all three material properties are derived from
		/// DefaultMaterialAccent, so they agree before any change callback has run.
		/// </summary>
		public static readonly DependencyProperty MaterialAccentProperty = DependencyProperty.Register(
			"MaterialAccent", typeof(MaterialAccentEnum), typeof(MaterialButton),
			new UIPropertyMetadata(DefaultMaterialBrushes.DefaultMaterialAccent, OnMaterialAccentChanged));

		public MaterialAccentEnum MaterialAccent
		{
			get { return (MaterialAccentEnum)GetValue(MaterialAccentProperty); }
			set { SetValue(MaterialAccentProperty, value); }
		}

		private static void OnMaterialAccentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as MaterialButton).OnMaterialAccentChanged((MaterialAccentEnum)e.OldValue, (MaterialAccentEnum)e.NewValue);
		}

		/// <summary>
		/// SetCurrentValue changes the effective value without replacing a binding or other value
		/// source on MaterialAccentBrush. When the brush actually changes, it raises
		/// OnMaterialAccentBrushChanged.
		/// </summary>
		protected virtual void OnMaterialAccentChanged(MaterialAccentEnum oldValue, MaterialAccentEnum newValue)
		{
			SetCurrentValue(MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush(newValue));
		}

		#endregion //MaterialAccent

		#region MaterialAccentBrush

		public static readonly DependencyProperty MaterialAccentBrushProperty = DependencyProperty.Register(
			"MaterialAccentBrush", typeof(Brush), typeof(MaterialButton),
			new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialAccentBrush(DefaultMaterialBrushes.DefaultMaterialAccent), OnMaterialAccentBrushChanged));

		public Brush MaterialAccentBrush
		{
			get { return (Brush)GetValue(MaterialAccentBrushProperty); }
			set { SetValue(MaterialAccentBrushProperty, value); }
		}

		private static void OnMaterialAccentBrushChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as MaterialButton).OnMaterialAccentBrushChanged((Brush)e.OldValue, (Brush)e.NewValue);
		}

		/// <summary>
		/// Last link of the chain: the foreground is derived from the brush, so setting
		/// MaterialAccentBrush directly also updates MaterialForeground.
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
		/// This property has no change callback, so setting MaterialForeground ends the chain and
		/// changes neither accent property.
		/// </summary>
		public static readonly DependencyProperty MaterialForegroundProperty = DependencyProperty.Register(
			"MaterialForeground", typeof(Brush), typeof(MaterialButton),
			new UIPropertyMetadata(DefaultMaterialBrushes.GetMaterialForeground(DefaultMaterialBrushes.DefaultMaterialAccent)));

		public Brush MaterialForeground
		{
			get { return (Brush)GetValue(MaterialForegroundProperty); }
			set { SetValue(MaterialForegroundProperty, value); }
		}

		#endregion //MaterialForeground

		#endregion
	}
}
