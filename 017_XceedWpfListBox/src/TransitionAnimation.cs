/*
 * Runs a timed layout transition for list box containers. Initialize records each container's
 * current, possibly mid-animation, layout. StartTransitionAnimation records the final absolute
 * layout and turns the two records into one change set per container. The subclass then prepares
 * each container, and those that still need to move are stepped once per frame from
 * CompositionTarget.Rendering with a time that goes from 0 to 1. When every container is done, or
 * the time runs out, Completed is raised with the state given to Initialize. Calls must go
 * Initialize, then StartTransitionAnimation, and completion clears the initialized flag so the
 * cycle can repeat.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Diagnostics.CodeAnalysis;
using Xceed.Wpf.Utils;

namespace Xceed.Wpf.ListBox
{
  /// <summary>
  /// This base class owns the layout snapshots, the timing and the rendering hook. Subclasses
  /// decide how each container reacts to its change set and when it has finished.
  /// </summary>
  internal abstract class TransitionAnimation
  {
    /// <summary>
    /// Caller state kept from Initialize and handed back, untouched, in the Completed event
    /// arguments.
    /// </summary>
    private object m_state;
    /// <summary>
    /// True from Initialize until OnCompleted. It makes a second Initialize throw and lets
    /// StartTransitionAnimation refuse to run without one.
    /// </summary>
    private bool m_initialized;
    /// <summary>
    /// Snapshot taken in Initialize, keyed by container. It is the starting side of the comparison
    /// in CompareLayouts.
    /// </summary>
    private Dictionary<ListBoxContainer, ElementLayoutInfo> m_initialLayoutInformation;
    /// <summary>
    /// Containers still animating. UpdateContainer removes them as they report completion, and an
    /// empty list means the transition is over.
    /// </summary>
    private readonly List<ListBoxContainer> m_handledItems = new List<ListBoxContainer>();

    internal TransitionAnimation( int duration )
    {
      // Duration is in milliseconds, because OnRendering divides Environment.TickCount differences
      // by it.
      this.Duration = duration;
    }

    internal abstract void AddContainer( ListBoxContainer container );
    internal abstract void DetermineLayoutChangesCore( Dictionary<ListBoxContainer, LayoutChangeInfo> changedElements );

    internal abstract bool PrepareContainerCore( ListBoxContainer container, LayoutChangeInfo changeInfo );
    internal abstract bool UpdateContainerCore( double normalizedElapsedTime, ListBoxContainer container );
    internal abstract void CleanContainerCore( ListBoxContainer container );

    internal event EventHandler<TransitionAnimationEventArgs> Completed;

    internal double Duration { get; set; }

    internal bool HasCompleted { get; private set; }

    internal bool IsRunning { get; private set; }

    /// <summary>
    /// The Environment.TickCount value taken when the rendering hook is attached, and the origin
    /// for elapsed time.
    /// </summary>
    private int StartTime
    {
      get;
      set;
    }

    /// <summary>
    /// Returns the live list itself, so a caller sees containers disappear from it as frames
    /// complete.
    /// </summary>
    internal List<ListBoxContainer> HandledItems
    {
      get
      {
        return m_handledItems;
      }
    }

    /// <summary>
    /// Throws on a null sequence, or when called again before the previous run has completed. The
    /// snapshot reads live values: current offset, actual size, opacity, rotation and ScaleX.
    /// </summary>
    internal void Initialize( IEnumerable<ListBoxContainer> containers, object state )
    {
      if( containers == null )
      {
        throw new ArgumentNullException( "containers" );
      }

      if( m_initialized )
      {
        throw new InvalidOperationException( "An attempt was made to initialize a TransitionAnimation that is already initialized." );
      }

      m_state = state;

      // Discards any snapshot left by an earlier run before taking the new one.
      if( m_initialLayoutInformation != null )
      {
        m_initialLayoutInformation.Clear();
        m_initialLayoutInformation = null;
      }

      m_initialLayoutInformation = CreateLayoutInformation( containers, true );

      // The matching EndSizeUpdateDeferring calls are made only at the end of
      // StartTransitionAnimation, so Initialize must be followed by a start.
      foreach( ListBoxContainer container in m_initialLayoutInformation.Keys )
      {
        container.BeginSizeUpdateDeferring();
      }

      this.HasCompleted = false;
      m_initialized = true;
    }

    /// <summary>
    /// Requires a prior Initialize and no run in progress. Containers passed here are compared
    /// against the containers passed to Initialize.
    /// </summary>
    internal void StartTransitionAnimation( IEnumerable<ListBoxContainer> containers )
    {
      if( containers == null )
      {
        throw new ArgumentNullException( "containers" );
      }

      if( !m_initialized )
      {
        throw new InvalidOperationException( "An attempt was made to start an uninitialized TransitionAnimation." );
      }

      if( this.IsRunning )
      {
        throw new InvalidOperationException( "An attempt was made to start a TransitionAnimation that has already been started." );
      }

      // Clears any leftover tracked containers from a previous run before this one fills the list.
      m_handledItems.Clear();

      // The target snapshot uses the Absolute* values, so every difference is measured from the
      // final layout.
      Dictionary<ListBoxContainer, ElementLayoutInfo> currentLayoutInformation = CreateLayoutInformation( containers, false );

      foreach( ListBoxContainer container in currentLayoutInformation.Keys )
      {
        container.BeginSizeUpdateDeferring();
      }

      Dictionary<ListBoxContainer, LayoutChangeInfo> layoutChangeInfo
        = this.CompareLayouts( m_initialLayoutInformation, currentLayoutInformation );

      // Lets the subclass inspect or adjust the whole change set before any container is prepared.
      this.DetermineLayoutChangesCore( layoutChangeInfo );

      foreach( KeyValuePair<ListBoxContainer, LayoutChangeInfo> kvp in layoutChangeInfo )
      {
        // A container takes part only if PrepareContainerCore accepts it. The call at time 0
        // places it at its starting point, and a true result means nothing is left to animate, so
        // it is not tracked.
        if( this.PrepareContainer( kvp.Key, kvp.Value ) )
        {
          // Initialize the arrange position for the container.
          // The container may not participate in the animation if no change is required.
          if( !this.UpdateContainer( 0, kvp.Key ) )
          {
            m_handledItems.Add( kvp.Key );
          }
        }
      }

      // Deferring ends for both snapshot sets. A container present in both had Begin called twice
      // and now gets End twice.
      foreach( ListBoxContainer container in currentLayoutInformation.Keys )
      {
        container.EndSizeUpdateDeferring();
      }

      foreach( ListBoxContainer container in m_initialLayoutInformation.Keys )
      {
        container.EndSizeUpdateDeferring();
      }

      // With nothing to animate, completion happens right away. Completed is raised before this
      // method returns and the rendering hook is never attached.
      if( m_handledItems.Count > 0 )
      {
        CompositionTarget.Rendering += this.OnRendering;

        this.IsRunning = true;
        this.StartTime = Environment.TickCount;
      }
      else
      {
        this.OnCompleted();
      }
    }

    /// <summary>
    /// Builds one ElementLayoutInfo per container. The flag picks live rendered values or the
    /// Absolute* target values, while the maximum sizes always come from the absolute ones. A
    /// container listed twice makes Dictionary.Add throw.
    /// </summary>
    private static Dictionary<ListBoxContainer, ElementLayoutInfo> CreateLayoutInformation( IEnumerable<ListBoxContainer> listBoxElements, bool includeActualAnimationInfo )
    {
      Dictionary<ListBoxContainer, ElementLayoutInfo> layoutInfos = new Dictionary<ListBoxContainer, ElementLayoutInfo>();

      foreach( ListBoxContainer container in listBoxElements )
      {
        ElementLayoutInfo elementInfo = new ElementLayoutInfo();
        Point offset = container.AbsoluteOffset;

        if( includeActualAnimationInfo )
        {
          offset = container.CurrentOffset;
          elementInfo.Height = container.ActualElementHeight;
          elementInfo.Width = container.ActualElementWidth;
          elementInfo.Opacity = container.Opacity;
          elementInfo.Angle = container.Rotation.Angle;
          elementInfo.ScaleFactor = container.Scale.ScaleX;
        }
        else
        {
          offset = container.AbsoluteOffset;
          elementInfo.Height = container.AbsoluteElementHeight;
          elementInfo.Width = container.AbsoluteElementWidth;
          elementInfo.Opacity = container.AbsoluteOpacity;
          elementInfo.Angle = container.AbsoluteRotationAngle;
          elementInfo.ScaleFactor = container.AbsoluteScaleFactor;
        }

        elementInfo.PositionX = offset.X;
        elementInfo.PositionY = offset.Y;

        elementInfo.MaximumHeight = container.AbsoluteMaximumHeight;
        elementInfo.MaximumWidth = container.AbsoluteMaximumWidth;

        layoutInfos.Add( container, elementInfo );
      }

      return layoutInfos;
    }

    /// <summary>
    /// Containers in both snapshots get an ElementChanged entry only when some property differs.
    /// Those only in the reference get ElementRemoved with OpacityChange set to minus their current
    /// opacity. Those only in the new layout get ElementAdded with OpacityChange set to their
    /// absolute opacity.
    /// </summary>
    private Dictionary<ListBoxContainer, LayoutChangeInfo> CompareLayouts( Dictionary<ListBoxContainer, ElementLayoutInfo> referenceLayout, Dictionary<ListBoxContainer, ElementLayoutInfo> newLayout )
    {
      Dictionary<ListBoxContainer, LayoutChangeInfo> changeInformation = new Dictionary<ListBoxContainer, LayoutChangeInfo>();
      List<ListBoxContainer> removedElements = new List<ListBoxContainer>( referenceLayout.Keys );
      List<ListBoxContainer> addedElements = new List<ListBoxContainer>( newLayout.Keys );

      foreach( KeyValuePair<ListBoxContainer, ElementLayoutInfo> kvp in newLayout )
      {
        ListBoxContainer container = kvp.Key;
        ElementLayoutInfo newInfo = kvp.Value;

        ElementLayoutInfo oldInfo;
        // Containers found only in the new layout stay in addedElements and are handled after this
        // loop.
        if( !referenceLayout.TryGetValue( container, out oldInfo ) )
        {
          removedElements.Remove( container );
          continue;
        }

        addedElements.Remove( container );
        removedElements.Remove( container );
        LayoutChangeInfo changeInfo = this.CompareLayoutInfos( oldInfo, newInfo );
        if( changeInfo != null )
        {
          changeInfo.ChangeType = ChangeType.ElementChanged;
          changeInformation.Add( container, changeInfo );
        }
      }

      foreach( ListBoxContainer container in removedElements )
      {
        LayoutChangeInfo removeInfo = this.CreateLayoutChangeInfo();
        removeInfo.ChangeType = ChangeType.ElementRemoved;
        removeInfo.OpacityChange = -container.Opacity;
        changeInformation.Add( container, removeInfo );
      }

      foreach( ListBoxContainer container in addedElements )
      {
        LayoutChangeInfo addInfo = this.CreateLayoutChangeInfo();
        addInfo.OpacityChange = container.AbsoluteOpacity;
        addInfo.ChangeType = ChangeType.ElementAdded;
        changeInformation.Add( container, addInfo );
      }

      return changeInformation;
    }

    /// <summary>
    /// Each property that LayoutUtils.AreClose finds different gets a delta of old minus new. For
    /// example, an old X of 100 and a new X of 40 give an XChange of 60, the distance from the
    /// final position at time 0. Returns null when IsEmpty reports that nothing was set.
    /// </summary>
    private LayoutChangeInfo CompareLayoutInfos( ElementLayoutInfo referenceLayoutInfo, ElementLayoutInfo newLayoutInfo )
    {
      LayoutChangeInfo changeInfo = this.CreateLayoutChangeInfo();

      if( !LayoutUtils.AreClose( referenceLayoutInfo.PositionX, newLayoutInfo.PositionX ) )
      {
        changeInfo.XChange = referenceLayoutInfo.PositionX - newLayoutInfo.PositionX;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.PositionY, newLayoutInfo.PositionY ) )
      {
        changeInfo.YChange = referenceLayoutInfo.PositionY - newLayoutInfo.PositionY;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.Width, newLayoutInfo.Width ) )
      {
        changeInfo.WidthChange = referenceLayoutInfo.Width - newLayoutInfo.Width;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.Height, newLayoutInfo.Height ) )
      {
        changeInfo.HeightChange = referenceLayoutInfo.Height - newLayoutInfo.Height;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.MaximumWidth, newLayoutInfo.MaximumWidth ) )
      {
        changeInfo.MaximumWidthChange = referenceLayoutInfo.MaximumWidth - newLayoutInfo.MaximumWidth;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.MaximumHeight, newLayoutInfo.MaximumHeight ) )
      {
        changeInfo.MaximumHeightChange =  referenceLayoutInfo.MaximumHeight - newLayoutInfo.MaximumHeight;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.Opacity, newLayoutInfo.Opacity ) )
      {
        changeInfo.OpacityChange = referenceLayoutInfo.Opacity - newLayoutInfo.Opacity;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.Angle, newLayoutInfo.Angle ) )
      {
        changeInfo.AngleChange = referenceLayoutInfo.Angle - newLayoutInfo.Angle;
      }

      if( !LayoutUtils.AreClose( referenceLayoutInfo.ScaleFactor, newLayoutInfo.ScaleFactor ) )
      {
        changeInfo.ScaleChange = referenceLayoutInfo.ScaleFactor - newLayoutInfo.ScaleFactor;
      }

      if( changeInfo.IsEmpty )
      {
        return null;
      }

      return changeInfo;
    }

    /// <summary>
    /// Every change info in this class is created through this factory, so an override changes the
    /// type used for added, removed and changed containers alike.
    /// </summary>
    internal virtual LayoutChangeInfo CreateLayoutChangeInfo()
    {
      return LayoutChangeInfo.CreateDefaultLayoutChangeInfo();
    }

    /// <summary>
    /// Interpolates linearly from the full change at time 0 to zero at time 1. For example, a
    /// change of 60 at time 0.25 gives 60 + 0.25 × -60 = 45.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is an internal method. Value of parameters is known." )]
    internal static double ComputeLayoutInfoValue( double normalizedElapsedTime, double requiredChange )
    {
      return requiredChange + ( normalizedElapsedTime * -requiredChange );
    }

    /// <summary>
    /// Forwards the subclass result unchanged; true means the container should be given its initial
    /// update.
    /// </summary>
    internal bool PrepareContainer( ListBoxContainer container, LayoutChangeInfo changeInfo )
    {
      if( PrepareContainerCore( container, changeInfo ) )
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// After the subclass sets values for the given time, the container's layout transform and size
    /// are refreshed so the values take effect. Returns the subclass's "finished" flag.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "This is an internal method called locally, the validation of the arguments is done in the caller." )]
    internal bool UpdateContainer( double normalizedElapsedTime, ListBoxContainer container )
    {
      bool returnValue = this.UpdateContainerCore( normalizedElapsedTime, container );
      container.UpdateLayoutTransform();
      container.UpdateSize();

      return returnValue;
    }

    /// <summary>
    /// Drops the animations of the listed kinds that this transition registered on the container,
    /// then lets the subclass undo its own setup.
    /// </summary>
    [SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "This is a private method called locally where validation of parameters is done in the caller." )]
    private void CleanContainer( ListBoxContainer container )
    {
      container.RemoveAnimation( typeof( PositionAnimation ), this );
      container.RemoveAnimation( typeof( SizeAnimation ), this );
      container.RemoveAnimation( typeof( OpacityAnimation ), this );
      container.RemoveAnimation( typeof( RotateAnimation ), this );
      container.RemoveAnimation( typeof( SizeAnimation ), this );
      container.RemoveAnimation( typeof( ScaleAnimation ), this );

      this.CleanContainerCore( container );
    }

    /// <summary>
    /// Normalized time is elapsed milliseconds divided by Duration, capped at 1. For example, 100
    /// ms into a 400 ms Duration gives 0.25.
    /// </summary>
    [SuppressMessage( "Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "There are no KeyValuePairs to be disposed." )]
    private void OnRendering( object sender, EventArgs e )
    {
      double normalizedElapsedTime = ( ( Environment.TickCount - this.StartTime ) * 1.0 ) / this.Duration;
      normalizedElapsedTime = Math.Min( 1, normalizedElapsedTime );

      // Iterates over a copy because finished containers are removed from the list inside the
      // loop.
      ListBoxContainer[] handledItems = new ListBoxContainer[ m_handledItems.Count ];
      m_handledItems.CopyTo( handledItems, 0 );

      foreach( ListBoxContainer container in handledItems )
      {
        if( this.UpdateContainer( normalizedElapsedTime, container ) )
        {
          CleanContainer( container );
          m_handledItems.Remove( container );
        }
      }

      // Once time reaches 1, any container that has not reported completion is cleaned and
      // dropped, so the transition ends on schedule.
      if( normalizedElapsedTime >= 1 && m_handledItems.Count > 0 )
      {
        foreach( ListBoxContainer container in m_handledItems )
        {
          this.CleanContainer( container );
        }
        m_handledItems.Clear();
      }


      // Completion runs on the frame where the last container is removed, which also unhooks this
      // handler.
      if( m_handledItems.Count == 0 )
      {
        this.OnCompleted();
      }
    }

    /// <summary>
    /// Unhooks the rendering handler only if it was hooked, allows a new Initialize, then raises
    /// Completed with the state passed to Initialize.
    /// </summary>
    private void OnCompleted()
    {
      if( this.IsRunning )
      {
        this.IsRunning = false;
        CompositionTarget.Rendering -= this.OnRendering;
      }

      this.HasCompleted = true;
      m_initialized = false;

      // The flags are reset before the event is raised, so a handler may call Initialize again on
      // this instance.
      if( this.Completed != null )
      {
        this.Completed( this, new TransitionAnimationEventArgs( m_state ) );
      }
    }

    /// <summary>
    /// Geometry of one container at snapshot time. PositionX and PositionY hold its offset.
    /// </summary>
    private struct ElementLayoutInfo
    {
      public double PositionX { get; set; }
      public double PositionY { get; set; }
      public double Width { get; set; }
      public double Height { get; set; }
      public double MaximumHeight { get; set; }
      public double MaximumWidth { get; set; }
      public double Opacity { get; set; }
      public double Angle { get; set; }
      public double ScaleFactor { get; set; }
    }
  }
}
