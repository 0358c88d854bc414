/*
 * A container for one hamburger menu entry. When asked, it animates the template's root border in
 * from outside the menu along the sliding axis and fades the item from transparent to opaque, with
 * the start delayed in proportion to the item's index. An entry whose content is a Separator gets
 * a transparent background.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  [TemplatePart( Name = PART_RootBorder, Type = typeof( Border ) )]
  public class MaterialHamburgerMenuItem : ContentControl
  {
    private const string PART_RootBorder = "PART_RootBorder";

    /// <summary>
    /// Found in OnApplyTemplate. It stays null when the template lacks the part, and then Animate
    /// does nothing.
    /// </summary>
    private Border _rootBorder;

    /// <summary>
    /// Duration of the fade, in milliseconds. The slide lasts MoveDurationInMS and each index adds
    /// DelayDurationInMS before both begin.
    /// </summary>
    private const double FadeInDurationnInMS = 350;
    private const double MoveDurationInMS = 250;
    private const double DelayDurationInMS = 60;

    static MaterialHamburgerMenuItem()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialHamburgerMenuItem ), new FrameworkPropertyMetadata( typeof( MaterialHamburgerMenuItem ) ) );
    }

    public MaterialHamburgerMenuItem()
      :base()
    {
      Licenser.VerifyLicense();
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      _rootBorder = Template.FindName( PART_RootBorder, this ) as Border;

      // Separators get a transparent background instead of the item background.
      if( this.Content is Separator )
        this.Background = Brushes.Transparent;
    }

    internal void Animate( HamburgerLocation location, double menuWidth, double menuHeight, int delay )
    {
      if( _rootBorder == null )
      {
        return;
      }

      Storyboard storyboard = new Storyboard();

      // Left gives -width and Right gives +width. For Top and Bottom the next step switches to
      // -height and +height. Example: a Left menu 300 wide starts X at -300.
      double initialOffset = location == HamburgerLocation.Left ? -menuWidth : menuWidth;

      if( location == HamburgerLocation.Top || location == HamburgerLocation.Bottom )
      {
        initialOffset = ( location == HamburgerLocation.Top ) ? -menuHeight : menuHeight;
      }

      // The zero-duration animation jumps straight to the offset and holds it until the slide
      // begins.
      DoubleAnimation anim1 = new DoubleAnimation( initialOffset, TimeSpan.FromMilliseconds( 0 ) );
      Storyboard.SetTarget( anim1, _rootBorder );
      // "(0).(1)" resolves RenderTransform and then its X or Y, so the border's RenderTransform is
      // expected to be a TranslateTransform.
      Storyboard.SetTargetProperty( anim1, new PropertyPath( "(0).(1)", UIElement.RenderTransformProperty, ( ( location == HamburgerLocation.Left || location == HamburgerLocation.Right ) ? TranslateTransform.XProperty : TranslateTransform.YProperty ) ) );
      storyboard.Children.Add( anim1 );

      DoubleAnimation anim2 = new DoubleAnimation( 0f, 1f, TimeSpan.FromMilliseconds( FadeInDurationnInMS ) )
      {
        EasingFunction = new PowerEase()
        {
          Power = 2.0,
          EasingMode = EasingMode.EaseOut
        }
      };
      // Index 3 begins at 250 + 3 × 60 = 430 ms. The fade lasts 350 ms and the slide 250 ms from
      // the same start, so the fade ends 100 ms after the slide.
      anim2.BeginTime = TimeSpan.FromMilliseconds( MoveDurationInMS + ( delay * DelayDurationInMS ) );
      Storyboard.SetTarget( anim2, this );
      Storyboard.SetTargetProperty( anim2, new PropertyPath( UIElement.OpacityProperty ) );
      storyboard.Children.Add( anim2 );

      // Slides the border back to its resting position of 0, easing out over MoveDurationInMS.
      DoubleAnimation anim3 = new DoubleAnimation( 0.0f, TimeSpan.FromMilliseconds( MoveDurationInMS ) )
      {
        EasingFunction = new PowerEase()
        {
          Power = 2.0,
          EasingMode = EasingMode.EaseOut
        }
      };

      anim3.BeginTime = TimeSpan.FromMilliseconds( MoveDurationInMS + ( delay * DelayDurationInMS ) );
      Storyboard.SetTarget( anim3, _rootBorder );
      Storyboard.SetTargetProperty( anim3, new PropertyPath( "(0).(1)", UIElement.RenderTransformProperty, ( ( location == HamburgerLocation.Left || location == HamburgerLocation.Right ) ? TranslateTransform.XProperty : TranslateTransform.YProperty ) ) );
      storyboard.Children.Add( anim3 );

      // Starts the storyboard as controllable on this element, replacing earlier animations on the
      // same properties when the menu is shown again.
      storyboard.Begin( this, true );
    }
  }
}
