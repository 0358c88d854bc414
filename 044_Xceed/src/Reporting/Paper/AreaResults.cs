/*
 * Records what a layoutable reports during layout and passes it on to listeners.
 * PostSizeLimitsResults stores size limits, constraints and flags, then raises an adequate or
 * inadequate event and, on the inadequate path, a layout-failed event, followed by a general
 * SizeLimitsPosted event. PostLayoutResults does the same for assigned bounds and ends with
 * LayoutCompleted. Every event goes first to the layoutable itself when it implements the matching
 * nested interface, then to event subscribers, and handler changes to the event arguments are
 * copied back into the stored results. Size limits should be posted before layout results, because
 * the layout events carry the stored SizeLimits.
 */
using System;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Contains the results posted by layoutables.
  /// </summary>
  /// <remarks>
  /// This class own the result events see Limits and BoundsAssignedEventArgs classes for more info.
  /// </remarks>
  internal class AreaResults
  {
    #region Definitions

    /// <summary>
    /// Bit positions inside Flags: AspectAxis uses bits 0 and 1, Fit uses bit 2 and
    /// IsUnderAutoLayoutControl uses bit 3.
    /// </summary>
    private enum FlagBits
    {
      AspectAxis                   = 0,
      Fit                          = 2,
      IsUnderAutoLayoutControl     = 3,
    }

    /// <summary>
    /// Masks matching FlagBits; 0x3 covers the two-bit AspectAxis field, while 0x4 and 0x8 are
    /// single-bit booleans.
    /// </summary>
    [Flags]
    private enum FlagMasks
    {
      AspectAxis                   = 0x00000003,
      Fit                          = 0x00000004,
      IsUnderAutoLayoutControl     = 0x00000008,
    }

    /// <summary>
    /// Derived classes can put their own flags in Flags from bit 4 upward without clashing with
    /// bits 0 to 3 used here.
    /// </summary>
    protected const int FirstUnusedFlagBit = 4;

    #endregion Definitions

    #region Fields

    /// <summary>
    /// Last size limits posted, possibly replaced by event handlers; exposed read-only through
    /// SizeLimits and MinMax.
    /// </summary>
    protected SizeLimits SizeLimitsInternal;
    /// <summary>
    /// Constraints given with the last PostSizeLimitsResults call, which copies into the existing
    /// instance rather than replacing it.
    /// </summary>
    public SizeLimits Constraints;
    public SizeD NeededSpace;
    /// <summary>
    /// Consecutive inadequate size-limits posts; zeroed by an adequate post or
    /// ResetSizeLimitsFailureCount, and handlers may overwrite it through the event arguments.
    /// </summary>
    protected int SizeLimitsFailureCountInternal;
    /// <summary>
    /// Consecutive inadequate layout posts; zeroed only by an adequate PostLayoutResults.
    /// </summary>
    protected int LayoutFailureCountInternal;
    /// <summary>
    /// Incremented by each TriggerCutOff; cleared by ResetCutOffCount and by an adequate
    /// size-limits post, but not by layout posts.
    /// </summary>
    protected int CutOffCountInternal;
    public RectangleD Bounds;
    /// <summary>
    /// Packed state for AspectAxis, Fit and IsUnderAutoLayoutControl; see FlagMasks for the bit
    /// layout.
    /// </summary>
    protected int Flags;
    public double Adjustment;
    public double NegativeDelta;
    public double PositiveDelta;
    public double RemainingSpace;

    #endregion Fields

    #region Constructors

    public AreaResults()
    {
      Initialize();
    }

    /// <summary>
    /// Zeroing Flags leaves Fit and IsUnderAutoLayoutControl false and AspectAxis at its zero
    /// value; NeededSpace, Adjustment and the delta fields keep their default values.
    /// </summary>
    private void Initialize()
    {
      this.Flags = 0;
      this.SizeLimitsInternal = new SizeLimits();
      this.Constraints = new SizeLimits();
      this.SizeLimitsFailureCountInternal = 0;
      this.LayoutFailureCountInternal = 0;
      this.CutOffCountInternal = 0;
      // Bounds start as Limits.EmptyBounds until PostLayoutResults assigns real ones.
      this.Bounds = Limits.EmptyBounds;
    }

    #endregion Constructors

    #region Properties

    public SizeLimits SizeLimits
    {
      get
      {
        return this.SizeLimitsInternal;
      }
    }

    /// <summary>
    /// The same stored size limits as the SizeLimits property, typed as MinMax.
    /// </summary>
    public MinMax MinMax
    {
      get
      {
        return this.SizeLimitsInternal;
      }
    }

    public bool Fit
    {
      get
      {
        return ( this.Flags & (int)FlagMasks.Fit ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.Fit;
        else
          this.Flags &= ~(int)FlagMasks.Fit;
      }
    }

    public bool IsUnderAutoLayoutControl
    {
      get
      {
        return ( this.Flags & ( int )FlagMasks.IsUnderAutoLayoutControl ) != 0;
      }
      set
      {
        if( value )
          this.Flags |= (int)FlagMasks.IsUnderAutoLayoutControl;
        else
          this.Flags &= ~(int)FlagMasks.IsUnderAutoLayoutControl;
      }
    }

    public int SizeLimitsFailureCount
    {
      get
      {
        return this.SizeLimitsFailureCountInternal;
      }
    }

    public void ResetSizeLimitsFailureCount()
    {
      this.SizeLimitsFailureCountInternal = 0;
    }

    public int LayoutFailureCount
    {
      get
      {
        return this.LayoutFailureCountInternal;
      }
    }

    public int CutOffCount
    {
      get
      {
        return this.CutOffCountInternal;
      }
    }

    public void ResetCutOffCount()
    {
      this.CutOffCountInternal = 0;
    }

    /// <summary>
    /// AspectAxis is stored as a raw number in bits 0 and 1, so only Axis values 0 to 3 can
    /// round-trip.
    /// </summary>
    public Axis AspectAxis
    {
      get
      {
        return ( Axis )( this.Flags & (int)FlagMasks.AspectAxis );
      }
      set
      {
        // Clearing the old two-bit field first stops bits of the previous axis from surviving the
        // OR; masking the new value keeps it from spilling into Fit at bit 2.
        this.Flags &= ~(int)FlagMasks.AspectAxis;
        this.Flags |= ( (int)value & (int)FlagMasks.AspectAxis );
      }
    }

    #endregion

    #region Posting

    /// <summary>
    /// Posts the size limits and the constraints of the layoutable and triggers the appropriate events.
    /// </summary>
    public virtual bool PostSizeLimitsResults( ILayoutable layoutable , MinMax minmax , bool fit , SizeLimits constraints , Axis aspectAxis , SizeD neededSpace , bool isUnderAutoLayoutControl , LayoutableCollection parentList , object context )
    {
      // The reported values are stored before the event arguments are built, so handlers that read
      // this object see the new post.
      this.SizeLimitsInternal.CopyFrom( minmax );
      this.Fit = fit;
      this.Constraints.CopyFrom( constraints );
      this.AspectAxis = aspectAxis;
      this.NeededSpace = neededSpace;
      this.IsUnderAutoLayoutControl = isUnderAutoLayoutControl;

      // The arguments start with the failure count from before this post; the branch below then
      // writes the new count to both the field and the arguments.
      SizeLimitsPostedEventArgs eventArgs =
        new SizeLimitsPostedEventArgs( layoutable , minmax , fit , neededSpace , this.SizeLimitsFailureCountInternal , parentList , context );

      if( fit )
      {
        // An adequate post clears both the failure and cut-off counters, so a later inadequate
        // post starts counting from 1 again.
        this.SizeLimitsFailureCountInternal = eventArgs.FailureCount = 0;
        this.CutOffCountInternal = 0;
        this.OnAdequateSizeLimitsPosted( eventArgs );
      }
      else
      {
        // Example: after two inadequate posts the count is 2; this post makes it 3 in both the
        // field and the event arguments.
        this.SizeLimitsFailureCountInternal = eventArgs.FailureCount = this.SizeLimitsFailureCountInternal + 1;
        this.OnInadequateSizeLimitsPosted( eventArgs );
        // Inadequate size limits also count as a failed layout; the layout-failed event gets
        // Limits.InvalidBounds because no bounds have been assigned yet.
        LayoutResultsEventArgs e = new LayoutResultsEventArgs( eventArgs , Limits.InvalidBounds );
        this.OnLayoutFailed( e );
        // The layout-failed arguments are handed to eventArgs.Use before SizeLimitsPosted runs.
        eventArgs.Use( e );
      }
      // Raised on both paths, after the adequate or inadequate event.
      this.OnSizeLimitsPosted( eventArgs );

      // Handlers may have changed the limits, fit, needed space or failure count, so the stored
      // results take the final values from the arguments.
      this.SizeLimits.CopyFrom( eventArgs.SizeLimits );
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.SizeLimitsFailureCountInternal = eventArgs.FailureCount;

      // Restart, as left by the handlers, goes back to the caller.
      return eventArgs.Restart;
    }

    /// <summary>
    /// Posts the bounds and related parameters of the layoutable and triggers the appropriate events.
    /// </summary>
    public virtual bool PostLayoutResults( ILayoutable layoutable , RectangleD bounds , bool fit , SizeD neededSpace , LayoutableCollection parentList , object context )
    {
      // Stored first so handlers that read this object see the new bounds.
      this.Bounds = bounds;
      this.Fit = fit;
      this.NeededSpace = neededSpace;

      BoundsAssignedEventArgs eventArgs =
        new BoundsAssignedEventArgs( layoutable , bounds , fit , neededSpace , this.LayoutFailureCountInternal , parentList , context );

      LayoutResultsEventArgs e;
      if( fit )
      {
        // Failure counting mirrors PostSizeLimitsResults but leaves CutOffCount alone.
        this.LayoutFailureCountInternal = eventArgs.FailureCount = 0;
        this.OnAdequateBoundsAssigned( eventArgs );
        // The layout-result arguments carry the size limits stored by the last
        // PostSizeLimitsResults, so that call must come first for them to match these bounds.
        e = new LayoutResultsEventArgs( eventArgs , this.SizeLimits );
        this.OnLayoutSuccessful( e );
        eventArgs.Use( e );
      }
      else
      {
        this.LayoutFailureCountInternal = eventArgs.FailureCount = this.LayoutFailureCountInternal + 1;
        this.OnInadequateBoundsAssigned( eventArgs );
        e = new LayoutResultsEventArgs( eventArgs , this.SizeLimits );
        this.OnLayoutFailed( e );
        eventArgs.Use( e );
      }
      // BoundsAssigned runs on both paths; e.Use( eventArgs ) then passes its outcome into e
      // before LayoutCompleted.
      this.OnBoundsAssigned( eventArgs );
      e.Use( eventArgs );
      this.OnLayoutCompleted( e );

      // Bounds, fit and needed space are read back from the handlers, but unlike
      // PostSizeLimitsResults the failure count is not.
      this.Bounds = eventArgs.Bounds;
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;

      // The result is e.Restart, taken from the layout-result arguments rather than from
      // eventArgs.
      return e.Restart;
    }

    #endregion

    #region Results events

    #region Interfaces

    /// <summary>
    /// Each nested interface lets a layoutable receive one event directly, without subscribing; the
    /// matching On method calls it before the public event.
    /// </summary>
    public interface IAdequateSizeLimitsPosted
    {
      void OnAdequateSizeLimitsPosted( AreaResults sender , SizeLimitsPostedEventArgs eventArgs );
    }

    public interface IInadequateSizeLimitsPosted
    {
      void OnInadequateSizeLimitsPosted( AreaResults sender , SizeLimitsPostedEventArgs eventArgs );
    }

    public interface ISizeLimitsPosted
    {
      void OnSizeLimitsPosted( AreaResults sender , SizeLimitsPostedEventArgs eventArgs );
    }

    public interface IAdequateBoundsAssigned
    {
      void OnAdequateBoundsAssigned( AreaResults sender , BoundsAssignedEventArgs eventArgs );
    }

    public interface IInadequateBoundsAssigned
    {
      void OnInadequateBoundsAssigned( AreaResults sender , BoundsAssignedEventArgs eventArgs );
    }

    public interface IBoundsAssigned
    {
      void OnBoundsAssigned( AreaResults sender , BoundsAssignedEventArgs eventArgs );
    }

    public interface ILayoutSuccessful
    {
      void OnLayoutSuccessful( AreaResults sender , LayoutResultsEventArgs eventArgs );
    }

    public interface ILayoutFailed
    {
      void OnLayoutFailed( AreaResults sender , LayoutResultsEventArgs eventArgs );
    }

    public interface ILayoutCompleted
    {
      void OnLayoutCompleted( AreaResults sender , LayoutResultsEventArgs eventArgs );
    }

    public interface ICutOff
    {
      void OnCutOff( AreaResults sender , LayoutEventArgs eventArgs );
    }

    #endregion

    #region SizeLimitsPosted

    public event SizeLimitsPostedEventHandler AdequateSizeLimitsPosted;
    /// <summary>
    /// Every On method follows this order: the layoutable's interface method first, then
    /// subscribers; an exception in either stops the rest, including the remaining steps of the
    /// posting method.
    /// </summary>
    protected virtual void OnAdequateSizeLimitsPosted( SizeLimitsPostedEventArgs eventArgs )
    {
      IAdequateSizeLimitsPosted iAdequateSizeLimitsPosted = eventArgs.Layoutable as IAdequateSizeLimitsPosted;
      if( iAdequateSizeLimitsPosted != null )
      {
        iAdequateSizeLimitsPosted.OnAdequateSizeLimitsPosted( this , eventArgs );
      }

      if( this.AdequateSizeLimitsPosted != null )
      {
        this.AdequateSizeLimitsPosted( this , eventArgs );
      }
    }

    public event SizeLimitsPostedEventHandler InadequateSizeLimitsPosted;
    protected virtual void OnInadequateSizeLimitsPosted( SizeLimitsPostedEventArgs eventArgs )
    {
      IInadequateSizeLimitsPosted iInadequateSizeLimitsPosted = eventArgs.Layoutable as IInadequateSizeLimitsPosted;
      if( iInadequateSizeLimitsPosted != null )
      {
        iInadequateSizeLimitsPosted.OnInadequateSizeLimitsPosted( this , eventArgs );
      }

      if( this.InadequateSizeLimitsPosted != null )
      {
        this.InadequateSizeLimitsPosted( this , eventArgs );
      }
    }

    public event SizeLimitsPostedEventHandler SizeLimitsPosted;
    protected virtual void OnSizeLimitsPosted( SizeLimitsPostedEventArgs eventArgs )
    {
      ISizeLimitsPosted iSizeLimitsPosted = eventArgs.Layoutable as ISizeLimitsPosted;
      if( iSizeLimitsPosted != null )
      {
        iSizeLimitsPosted.OnSizeLimitsPosted( this , eventArgs );
      }

      if( this.SizeLimitsPosted != null )
      {
        this.SizeLimitsPosted( this , eventArgs );
      }
    }

    #endregion

    #region BoundsAssigned

    public event BoundsAssignedEventHandler AdequateBoundsAssigned;
    protected virtual void OnAdequateBoundsAssigned( BoundsAssignedEventArgs eventArgs )
    {
      IAdequateBoundsAssigned iAdequateBoundsAssigned = eventArgs.Layoutable as IAdequateBoundsAssigned;
      if( iAdequateBoundsAssigned != null )
      {
        iAdequateBoundsAssigned.OnAdequateBoundsAssigned( this , eventArgs );
      }

      if( this.AdequateBoundsAssigned != null )
      {
        this.AdequateBoundsAssigned( this , eventArgs );
      }
    }

    public event BoundsAssignedEventHandler InadequateBoundsAssigned;
    protected virtual void OnInadequateBoundsAssigned( BoundsAssignedEventArgs eventArgs )
    {
      IInadequateBoundsAssigned iInadequateBoundsAssigned = eventArgs.Layoutable as IInadequateBoundsAssigned;
      if( iInadequateBoundsAssigned != null )
      {
        iInadequateBoundsAssigned.OnInadequateBoundsAssigned( this , eventArgs );
      }

      if( this.InadequateBoundsAssigned != null )
      {
        this.InadequateBoundsAssigned( this , eventArgs );
      }
    }

    public event BoundsAssignedEventHandler BoundsAssigned;
    protected virtual void OnBoundsAssigned( BoundsAssignedEventArgs eventArgs )
    {
      IBoundsAssigned iBoundsAssigned = eventArgs.Layoutable as IBoundsAssigned;
      if( iBoundsAssigned != null )
      {
        iBoundsAssigned.OnBoundsAssigned( this , eventArgs );
      }

      if( this.BoundsAssigned != null )
      {
        this.BoundsAssigned( this , eventArgs );
      }
    }

    #endregion

    #region LayoutResults

    public event LayoutResultsEventHandler LayoutSuccessful;
    protected virtual void OnLayoutSuccessful( LayoutResultsEventArgs eventArgs )
    {
      ILayoutSuccessful iLayoutSuccessful = eventArgs.Layoutable as ILayoutSuccessful;
      if( iLayoutSuccessful != null )
      {
        iLayoutSuccessful.OnLayoutSuccessful( this , eventArgs );
      }

      if( this.LayoutSuccessful != null )
      {
        this.LayoutSuccessful( this , eventArgs );
      }
    }

    public event LayoutResultsEventHandler LayoutFailed;
    protected virtual void OnLayoutFailed( LayoutResultsEventArgs eventArgs )
    {
      ILayoutFailed iLayoutFailed = eventArgs.Layoutable as ILayoutFailed;
      if( iLayoutFailed != null )
      {
        iLayoutFailed.OnLayoutFailed( this , eventArgs );
      }

      if( this.LayoutFailed != null )
      {
        this.LayoutFailed( this , eventArgs );
      }
    }

    public event LayoutResultsEventHandler LayoutCompleted;
    protected virtual void OnLayoutCompleted( LayoutResultsEventArgs eventArgs )
    {
      ILayoutCompleted iLayoutCompleted = eventArgs.Layoutable as ILayoutCompleted;
      if( iLayoutCompleted != null )
      {
        iLayoutCompleted.OnLayoutCompleted( this , eventArgs );
      }

      if( this.LayoutCompleted != null )
      {
        this.LayoutCompleted( this , eventArgs );
      }
    }

    #endregion

    #region CutOff

    public event LayoutEventHandler CutOff;
    /// <summary>
    /// Builds the arguments and defers to the overload below, which does the counting.
    /// </summary>
    public void TriggerCutOff( ILayoutable layoutable , LayoutPhase layoutPhase , LayoutableCollection parentList , object context )
    {
      LayoutEventArgs eventArgs = new LayoutEventArgs( layoutable , layoutPhase , parentList , context );
      this.TriggerCutOff( eventArgs );
    }

    public void TriggerCutOff( LayoutEventArgs eventArgs )
    {
      // The count rises before notification, so handlers already see the new CutOffCount.
      this.CutOffCountInternal++;
      this.OnCutOff( eventArgs );
    }

    protected virtual void OnCutOff( LayoutEventArgs eventArgs )
    {
      ICutOff iCutOff = eventArgs.Layoutable as ICutOff;
      if( iCutOff != null )
      {
        iCutOff.OnCutOff( this , eventArgs );
      }

      if( this.CutOff != null )
      {
        this.CutOff( this , eventArgs );
      }
    }
    #endregion

    #endregion
  }
}
