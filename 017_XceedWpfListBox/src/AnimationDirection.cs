using System.Linq;


namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// Tells an animation whether the reference position is its start point or its end point.
  /// </summary>
  internal enum AnimationDirection
  {
    /// <summary>
    /// The animation goes from the item's reference position.
    /// </summary>
    FromReferencePosition = 0,

    /// <summary>
    /// The animation goes to the item's reference position.
    /// </summary>
    ToReferencePosition = 1
  }
}
