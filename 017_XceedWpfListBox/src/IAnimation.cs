/*
 * Internal contract for an animation that holds an easing function, a parent TransitionAnimation
 * and a direction, and is advanced by an elapsed time value.
 */
using System.Windows.Media.Animation;


namespace Xceed.Wpf.ListBox
{
  internal interface IAnimation
  {
    IEasingFunction EasingFunction { get; set; }
    TransitionAnimation ParentTransition { get; set; }
    AnimationDirection AnimationDirection { get; set; }

    void ComputeAnimationUpdate( double elapsedTime );
  }
}
