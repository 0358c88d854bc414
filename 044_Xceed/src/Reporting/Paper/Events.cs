/*
 * Event-argument classes that carry the state of one layout pass between the layout code and
 * whoever handles its events. LayoutEventArgs holds what every event shares: the layoutable, the
 * layout phase, the parent list and an opaque context. RestartLayoutEventArgs adds a Restart flag.
 * SizeLimitsPostedEventArgs and LayoutResultsEventArgs carry size limits, fit, needed space and
 * failure count, and can be built from or refreshed from each other through their constructors and
 * Use methods. All fields are public and writable, so a handler can change them and the raiser can
 * read the changes back.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Xceed.Reporting.Paper
{
  internal class GetMinMaxEventArgs: LayoutEventArgs
  {
    public MinMax SizeLimits;
    public MinMax Constraints;

    /// <summary>
    /// Both MinMax values are stored as given; a handler may replace SizeLimits or Constraints.
    /// </summary>
    public GetMinMaxEventArgs( ILayoutable layoutable, MinMax sizeLimits, MinMax constraints, LayoutPhase layoutPhase, LayoutableCollection parentList, object context )
      : base( layoutable, layoutPhase, parentList, context )
    {
      this.SizeLimits = sizeLimits;
      this.Constraints = constraints;
    }
  }

  internal class IntermediateLayoutableEventArgs: LayoutEventArgs
  {
    public System.Collections.IList ContainingList;
    public GenericGroupLayoutable IntermediateGroupLayoutable;
    public ILayoutable IntermediateLayoutable;

    /// <summary>
    /// Both intermediate fields are set to the same groupLayoutable; the layoutable argument goes
    /// only to the base class.
    /// </summary>
    public IntermediateLayoutableEventArgs(ILayoutable layoutable, GenericGroupLayoutable groupLayoutable, System.Collections.IList containingList, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : base(layoutable, layoutPhase, parentList, context)
    {
      this.IntermediateGroupLayoutable = groupLayoutable;
      this.IntermediateLayoutable = groupLayoutable;
      this.ContainingList = containingList;
    }
  }

  internal class KeepTogetherEventArgs: LayoutEventArgs
  {
    /// <summary>
    /// Starts as true and is not set by the constructor, so a handler must clear it to turn
    /// keep-together off.
    /// </summary>
    public System.Boolean KeepTogether = true;
    public System.Boolean KeptTogether;
    public int FailureCount;
    public SizeD NeededSpace;

    public KeepTogetherEventArgs(ILayoutable layoutable, System.Boolean keptTogether, int failureCount, SizeD neededSpace, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : base(layoutable, layoutPhase, parentList, context)
    {
      this.KeptTogether = keptTogether;
      this.FailureCount = failureCount;
      this.NeededSpace = neededSpace;
    }

    /// <summary>
    /// Only positive components count as a shortfall. For example, NeededSpace (0, 12.5) gives
    /// Vertical only, and (-5, -5) gives Axis.None.
    /// </summary>
    public Axis NeededSpaceAxes
    {
      get
      {
        Axis axes = Axis.None;

        if( this.NeededSpace.Width > 0.0 )
          axes |= Axis.Horizontal;

        if( this.NeededSpace.Height > 0.0 )
          axes |= Axis.Vertical;

        return axes;
      }
    }
  }

  internal class LayoutEventArgs: System.EventArgs
  {
    public LayoutPhase LayoutPhase;
    public ILayoutable Layoutable;
    public LayoutableCollection ParentList;
    public object Context;

    public LayoutEventArgs(ILayoutable layoutable, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : base()
    {
      this.Layoutable = layoutable;
      this.ParentList = parentList;
      this.Context = context;
      this.LayoutPhase = layoutPhase;
    }
  }

  internal class LayoutResultsEventArgs: RestartLayoutEventArgs
  {
    public SizeLimits SizeLimits;
    public RectangleD Bounds;
    public System.Boolean Fit;
    public SizeD NeededSpace;
    public int FailureCount;

    /// <summary>
    /// Takes limits, fit, needed space, failure count and Restart from a size-limits event and adds
    /// the bounds, which that event lacks.
    /// </summary>
    public LayoutResultsEventArgs(SizeLimitsPostedEventArgs eventArgs, RectangleD bounds)
      : base(eventArgs.Layoutable, eventArgs.Restart, eventArgs.LayoutPhase, eventArgs.ParentList, eventArgs.Context)
    {
      this.SizeLimits = eventArgs.SizeLimits;
      this.Bounds = bounds;
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.FailureCount = eventArgs.FailureCount;
    }

    /// <summary>
    /// The counterpart to the constructor above: bounds and results come from a bounds event, and
    /// the size limits are supplied.
    /// </summary>
    public LayoutResultsEventArgs(BoundsAssignedEventArgs eventArgs, SizeLimits sizeLimits)
      : base(eventArgs.Layoutable, eventArgs.Restart, eventArgs.LayoutPhase, eventArgs.ParentList, eventArgs.Context)
    {
      this.SizeLimits = sizeLimits;
      this.Bounds = eventArgs.Bounds;
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.FailureCount = eventArgs.FailureCount;
    }

    /// <summary>
    /// Chains through the RestartLayoutEventArgs constructor without a restart argument, so Restart
    /// starts as false.
    /// </summary>
    public LayoutResultsEventArgs(ILayoutable layoutable, SizeLimits sizeLimits, RectangleD bounds, System.Boolean fit, SizeD neededSpace, int failureCount, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : base(layoutable, layoutPhase, parentList, context)
    {
      this.SizeLimits = sizeLimits;
      this.Bounds = bounds;
      this.Fit = fit;
      this.NeededSpace = neededSpace;
      this.FailureCount = failureCount;
    }

    public LayoutResultsEventArgs(ILayoutable layoutable, SizeLimits sizeLimits, RectangleD bounds, System.Boolean fit, SizeD neededSpace, int failureCount, System.Boolean restart, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : base(layoutable, restart, layoutPhase, parentList, context)
    {
      this.SizeLimits = sizeLimits;
      this.Bounds = bounds;
      this.Fit = fit;
      this.NeededSpace = neededSpace;
      this.FailureCount = failureCount;
    }

    /// <summary>
    /// Refreshes this instance in place instead of making a new one. The limits go through CopyFrom
    /// into the existing SizeLimits object, so that field must not be null. Bounds and LayoutPhase
    /// are left as they were.
    /// </summary>
    public void Use(SizeLimitsPostedEventArgs eventArgs)
    {
      this.SizeLimits.CopyFrom(eventArgs.SizeLimits);
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.FailureCount = eventArgs.FailureCount;
      this.Layoutable = eventArgs.Layoutable;
      this.Restart = eventArgs.Restart;
      this.ParentList = eventArgs.ParentList;
      this.Context = eventArgs.Context;
    }

    /// <summary>
    /// Bounds are taken, but SizeLimits and LayoutPhase keep their current values.
    /// </summary>
    public void Use(BoundsAssignedEventArgs eventArgs)
    {
      this.Bounds = eventArgs.Bounds;
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.FailureCount = eventArgs.FailureCount;
      this.Layoutable = eventArgs.Layoutable;
      this.Restart = eventArgs.Restart;
      this.ParentList = eventArgs.ParentList;
      this.Context = eventArgs.Context;
    }
  }

  internal class RestartLayoutEventArgs: LayoutEventArgs
  {
    public System.Boolean Restart;

    /// <summary>
    /// Delegates with restart = false.
    /// </summary>
    public RestartLayoutEventArgs(ILayoutable layoutable, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : this(layoutable, false, layoutPhase, parentList, context)
    {
    }

    public RestartLayoutEventArgs(ILayoutable layoutable, System.Boolean restart, LayoutPhase layoutPhase, LayoutableCollection parentList, object context)
      : base(layoutable, layoutPhase, parentList, context)
    {
      this.Restart = restart;
    }
  }

  internal class SizeLimitsPostedEventArgs: RestartLayoutEventArgs
  {
    public SizeLimits SizeLimits;
    public System.Boolean Fit;
    public SizeD NeededSpace;
    public int FailureCount;

    /// <summary>
    /// The phase is always AskSizeLimits and Restart always starts false. The incoming MinMax is
    /// wrapped in a new SizeLimits.
    /// </summary>
    public SizeLimitsPostedEventArgs(ILayoutable layoutable, MinMax sizeLimits, System.Boolean fit, SizeD neededSpace, int failureCount, LayoutableCollection parentList, object context)
      : base(layoutable, false, Xceed.Reporting.Paper.LayoutPhase.AskSizeLimits, parentList, context)
    {
      this.SizeLimits = new SizeLimits(sizeLimits);
      this.Fit = fit;
      this.NeededSpace = neededSpace;
      this.FailureCount = failureCount;
    }

    /// <summary>
    /// Copies the limits into the existing SizeLimits object through CopyFrom; the phase is not
    /// copied, so it stays AskSizeLimits unless set elsewhere.
    /// </summary>
    public void Use(LayoutResultsEventArgs eventArgs)
    {
      this.SizeLimits.CopyFrom(eventArgs.SizeLimits);
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.FailureCount = eventArgs.FailureCount;
      this.Layoutable = eventArgs.Layoutable;
      this.Restart = eventArgs.Restart;
      this.ParentList = eventArgs.ParentList;
      this.Context = eventArgs.Context;
    }

    /// <summary>
    /// Works the same way as KeepTogetherEventArgs.NeededSpaceAxes: each axis with a positive
    /// needed-space component is set.
    /// </summary>
    public Axis NeededSpaceAxes
    {
      get
      {
        Axis axes = Axis.None;

        if( this.NeededSpace.Width > 0.0 )
          axes |= Axis.Horizontal;

        if( this.NeededSpace.Height > 0.0 )
          axes |= Axis.Vertical;

        return axes;
      }
    }
  }
}
