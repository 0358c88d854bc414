using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// One animated layout value of a container. With ToReferencePosition the value ends on the
  /// reference (the container's new layout value) and starts off it by the change (old less new);
  /// with FromReferencePosition it starts on the reference (0 for an added container, the shown
  /// value for a removed one) and moves by the change.
  /// </summary>
  internal abstract class ContainerAnimation : IAnimation
  {
    protected ContainerAnimation( ListBoxContainer container, AnimationDirection direction )
    {
      this.Container = container;
      this.AnimationDirection = direction;
    }

    public IEasingFunction EasingFunction { get; set; }

    public TransitionAnimation ParentTransition { get; set; }

    public AnimationDirection AnimationDirection { get; set; }

    internal ListBoxContainer Container { get; private set; }

    /// <summary>Applies the value at the elapsed part of the transition (0 to 1, clamped), eased.</summary>
    public void ComputeAnimationUpdate( double elapsedTime )
    {
      double progress = Math.Max( 0, Math.Min( 1, elapsedTime ) );
      if( this.EasingFunction != null )
        progress = this.EasingFunction.Ease( progress );

      this.Apply( progress );
    }

    protected abstract void Apply( double progress );

    // ToReferencePosition: the whole change at the start, none at the end (TransitionAnimation's rule); else the
    // value moves from the reference by the change.
    internal static double GetValue( double reference, double change, double progress, AnimationDirection direction )
    {
      if( direction == AnimationDirection.ToReferencePosition )
        return reference + TransitionAnimation.ComputeLayoutInfoValue( progress, change );

      return reference + ( change * progress );
    }
  }

  internal class PositionAnimation : ContainerAnimation
  {
    private readonly Point m_reference;
    private readonly Vector m_change;

    internal PositionAnimation( ListBoxContainer container, Vector change, AnimationDirection direction )
      : base( container, direction )
    {
      m_reference = ( direction == AnimationDirection.ToReferencePosition ) ? container.AbsoluteOffset : container.CurrentOffset;
      m_change = change;
    }

    protected override void Apply( double progress )
    {
      this.Container.CurrentOffset = new Point(
        GetValue( m_reference.X, m_change.X, progress, this.AnimationDirection ),
        GetValue( m_reference.Y, m_change.Y, progress, this.AnimationDirection ) );
    }
  }

  internal class SizeAnimation : ContainerAnimation
  {
    private readonly Size m_reference;
    private readonly Vector m_change;

    internal SizeAnimation( ListBoxContainer container, Vector change, AnimationDirection direction )
      : base( container, direction )
    {
      m_reference = ( direction == AnimationDirection.ToReferencePosition )
        ? new Size( container.AbsoluteElementWidth, container.AbsoluteElementHeight )
        : new Size( container.ActualElementWidth, container.ActualElementHeight );
      m_change = change;
    }

    protected override void Apply( double progress )
    {
      this.Container.ActualElementWidth = Math.Max( 0, GetValue( m_reference.Width, m_change.X, progress, this.AnimationDirection ) );
      this.Container.ActualElementHeight = Math.Max( 0, GetValue( m_reference.Height, m_change.Y, progress, this.AnimationDirection ) );
    }
  }

  internal class OpacityAnimation : ContainerAnimation
  {
    private readonly double m_reference;
    private readonly double m_change;

    /// <summary>An added container fades from 0 (reference given), the others from their own opacity.</summary>
    internal OpacityAnimation( ListBoxContainer container, double reference, double change, AnimationDirection direction )
      : base( container, direction )
    {
      m_reference = reference;
      m_change = change;
    }

    protected override void Apply( double progress )
    {
      this.Container.Opacity = Math.Max( 0, Math.Min( 1, GetValue( m_reference, m_change, progress, this.AnimationDirection ) ) );
    }
  }

  internal class RotateAnimation : ContainerAnimation
  {
    private readonly double m_reference;
    private readonly double m_change;

    internal RotateAnimation( ListBoxContainer container, double change, AnimationDirection direction )
      : base( container, direction )
    {
      m_reference = ( direction == AnimationDirection.ToReferencePosition ) ? container.AbsoluteRotationAngle : container.Rotation.Angle;
      m_change = change;
    }

    protected override void Apply( double progress )
    {
      this.Container.Rotation.Angle = GetValue( m_reference, m_change, progress, this.AnimationDirection );
    }
  }

  internal class ScaleAnimation : ContainerAnimation
  {
    private readonly double m_reference;
    private readonly double m_change;

    internal ScaleAnimation( ListBoxContainer container, double change, AnimationDirection direction )
      : base( container, direction )
    {
      m_reference = ( direction == AnimationDirection.ToReferencePosition ) ? container.AbsoluteScaleFactor : container.Scale.ScaleX;
      m_change = change;
    }

    protected override void Apply( double progress )
    {
      double scale = Math.Max( 0, GetValue( m_reference, m_change, progress, this.AnimationDirection ) );
      this.Container.Scale.ScaleX = scale;
      this.Container.Scale.ScaleY = scale;
    }
  }
}
