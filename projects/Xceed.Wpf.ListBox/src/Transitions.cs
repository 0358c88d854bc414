using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// The list box's transitions: a changed container moves, resizes, fades, turns and scales from
  /// its old layout to its new one; an added container fades in (entering from the side the
  /// transition scrolls from); a removed one fades out. Containers handed in with AddContainer are
  /// animated as added even when the layouts show no change for them.
  /// </summary>
  internal abstract class LayoutTransitionAnimation : TransitionAnimation
  {
    /// <summary>
    /// Containers queued by AddContainer wait here until the next DetermineLayoutChangesCore, which
    /// empties the queue.
    /// </summary>
    private readonly List<ListBoxContainer> m_addedContainers = new List<ListBoxContainer>();

    protected LayoutTransitionAnimation( int duration )
      : base( duration )
    {
    }

    internal Orientation Orientation { get; set; }

    /// <summary>The offset (from its place) an added container enters from; none by default.</summary>
    internal virtual Vector GetEnteringOffset( ListBoxContainer container )
    {
      return new Vector();
    }

    internal override void AddContainer( ListBoxContainer container )
    {
      // The Contains check keeps a container queued at most once, so it never gets two "added"
      // entries.
      if( !m_addedContainers.Contains( container ) )
        m_addedContainers.Add( container );
    }

    internal override void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> changedElements )
    {
      foreach( ListBoxContainer container in m_addedContainers )
      {
        LayoutChangeInfo changeInfo;
        // A container the layouts already report keeps the change they recorded. Only an
        // unreported one gets a fresh ElementAdded entry.
        if( !changedElements.TryGetValue( container, out changeInfo ) )
        {
          changeInfo = this.CreateLayoutChangeInfo();
          changeInfo.ChangeType = ChangeType.ElementAdded;
          // For an added container OpacityChange holds the opacity it fades in to.
          changeInfo.OpacityChange = container.AbsoluteOpacity;
          changedElements.Add( container, changeInfo );
        }
      }

      // This covers every added entry, including those the layouts reported, and overwrites their
      // X and Y change with the entering offset.
      foreach( KeyValuePair<ListBoxContainer, LayoutChangeInfo> pair in changedElements.Where( p => p.Value.ChangeType == ChangeType.ElementAdded ) )
      {
        Vector entering = this.GetEnteringOffset( pair.Key );
        pair.Value.XChange = entering.X;
        pair.Value.YChange = entering.Y;
      }

      // Emptied so that queued containers apply to this layout change only.
      m_addedContainers.Clear();
    }

    internal override bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      List<ContainerAnimation> animations = new List<ContainerAnimation>();

      // Position is checked for every change type, so an added container also slides in from its
      // entering offset.
      if( changeInfo.HasPositionChange )
        animations.Add( new PositionAnimation( container, new Vector( changeInfo.XChange, changeInfo.YChange ), AnimationDirection.ToReferencePosition ) );

      switch( changeInfo.ChangeType )
      {
        case ChangeType.ElementAdded:
          // An added container fades from 0 up to OpacityChange.
          animations.Add( new OpacityAnimation( container, 0, changeInfo.OpacityChange, AnimationDirection.FromReferencePosition ) );
          break;

        case ChangeType.ElementRemoved:
          // A removed container fades from its current opacity to OpacityChange.
          animations.Add( new OpacityAnimation( container, container.Opacity, changeInfo.OpacityChange, AnimationDirection.FromReferencePosition ) );
          break;

        default:
          if( changeInfo.HasSizeChange )
            animations.Add( new SizeAnimation( container, new Vector( changeInfo.WidthChange, changeInfo.HeightChange ), AnimationDirection.ToReferencePosition ) );
          if( changeInfo.OpacityChange != 0 )
            animations.Add( new OpacityAnimation( container, container.AbsoluteOpacity, changeInfo.OpacityChange, AnimationDirection.ToReferencePosition ) );
          if( changeInfo.AngleChange != 0 )
            animations.Add( new RotateAnimation( container, changeInfo.AngleChange, AnimationDirection.ToReferencePosition ) );
          if( changeInfo.ScaleChange != 0 )
            animations.Add( new ScaleAnimation( container, changeInfo.ScaleChange, AnimationDirection.ToReferencePosition ) );
          break;
      }

      foreach( ContainerAnimation animation in animations )
      {
        animation.ParentTransition = this;
        container.AddAnimation( animation );
      }

      // False when there is nothing to animate for this container.
      return animations.Count > 0;
    }

    /// <summary>Updates the container's animations of this transition; true once they are done.</summary>
    internal override bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container )
    {
      // Iterates a copy of the animations, so the loop is not broken if an update changes
      // container.Animations.
      foreach( IAnimation animation in container.Animations.Where( a => a.ParentTransition == this ).ToList() )
        animation.ComputeAnimationUpdate( normalizedElapsedTime );

      // The container is done once the normalized time reaches 1, whatever the animations report.
      return normalizedElapsedTime >= 1;
    }

    /// <summary>Leaves the container on its new layout (a removed one stays hidden).</summary>
    internal override void CleanContainerCore( ListBoxContainer container )
    {
      // Each value is set to its Absolute target, so a finished or cut-short animation leaves
      // nothing in between. Opacity is left alone, so a faded-out container stays hidden.
      container.CurrentOffset = container.AbsoluteOffset;
      container.ActualElementWidth = container.AbsoluteElementWidth;
      container.ActualElementHeight = container.AbsoluteElementHeight;
      container.Rotation.Angle = container.AbsoluteRotationAngle;
      container.Scale.ScaleX = container.AbsoluteScaleFactor;
      container.Scale.ScaleY = container.AbsoluteScaleFactor;
      // The transform and size are refreshed only after every value above has been set.
      container.UpdateLayoutTransform();
      container.UpdateSize();
    }
  }

  internal class AddingItemTransitionAnimation : LayoutTransitionAnimation
  {
    internal AddingItemTransitionAnimation( AnimationSettings settings )
      : base( settings.AddingItemDuration )
    {
    }
  }

  internal class RemovingItemTransitionAnimation : LayoutTransitionAnimation
  {
    internal RemovingItemTransitionAnimation( AnimationSettings settings )
      : base( settings.RemovingItemDuration )
    {
    }
  }

  internal class LoadingTransitionAnimation : LayoutTransitionAnimation
  {
    internal LoadingTransitionAnimation( AnimationSettings settings )
      : base( settings.LoadingDuration )
    {
    }
  }

  /// <summary>Scrolling up: items enter from above (vertical) or from the left (horizontal).</summary>
  internal class ScrollingUpTransitionAnimation : LayoutTransitionAnimation
  {
    internal ScrollingUpTransitionAnimation( AnimationSettings settings )
      : base( settings.ScrollingDuration )
    {
    }

    internal override Vector GetEnteringOffset( ListBoxContainer container )
    {
      // For example, a vertical list with a container 30 high gives (0, -30): the container starts
      // one height above its place.
      return ( this.Orientation == Orientation.Vertical )
        ? new Vector( 0, -container.AbsoluteElementHeight )
        : new Vector( -container.AbsoluteElementWidth, 0 );
    }
  }

  /// <summary>Scrolling down: items enter from below (vertical) or from the right (horizontal).</summary>
  internal class ScrollingDownTransitionAnimation : LayoutTransitionAnimation
  {
    internal ScrollingDownTransitionAnimation( AnimationSettings settings )
      : base( settings.ScrollingDuration )
    {
    }

    internal override Vector GetEnteringOffset( ListBoxContainer container )
    {
      // For example, a vertical list with a container 30 high gives (0, 30): the container starts
      // one height below its place.
      return ( this.Orientation == Orientation.Vertical )
        ? new Vector( 0, container.AbsoluteElementHeight )
        : new Vector( container.AbsoluteElementWidth, 0 );
    }
  }
}
