/*
 * A group layoutable that sets its GroupArea's KeepTogether to false at construction, so its
 * children may be split rather than kept as one block. Four layout events arriving from area
 * results go through explicit interface methods to protected virtual handlers, which forward them
 * unchanged to Engine with this layoutable as the source.
 */
namespace Xceed.Reporting.Paper.Render
{
  internal class GenericReportingGroupLayoutable : GenericGroupLayoutable, AreaResults.IInadequateSizeLimitsPosted, AreaResults.ICutOff, GroupAreaResults.IKeepTogetherFailed, GroupAreaResults.IPartialChildrenSizeLimitsPosted
  {
    #region Constructors

    public GenericReportingGroupLayoutable()
    {
      this.Initialize();
    }

    public GenericReportingGroupLayoutable( GroupArea groupArea, GroupAreaResults groupAreaResults )
      : base( groupArea, groupAreaResults )
    {
      this.Initialize();
    }

    public GenericReportingGroupLayoutable( GroupAreaResults groupAreaResults )
      : base( groupAreaResults )
    {
      this.Initialize();
    }

    /// <summary>
    /// Dereferences GroupArea straight away, so each base constructor must have provided a group
    /// area before this runs.
    /// </summary>
    private void Initialize()
    {
      // Prevent coalescing and allow child elements to break up
      this.GroupArea.KeepTogether = false;
    }

    #endregion

    #region AreaResults.IInadequateSizeLimitsPosted Members

    /// <summary>
    /// Forwards to the overridable handler so derived classes can change the handling.
    /// </summary>
    void AreaResults.IInadequateSizeLimitsPosted.OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      this.OnInadequateSizeLimitsPosted( sender, eventArgs );
    }

    protected virtual void OnInadequateSizeLimitsPosted( AreaResults sender, SizeLimitsPostedEventArgs eventArgs )
    {
      // Inadequate size limits simply forwarded to engine for resolution
      // Do NOT post child error here (queueing allows all error results to be posted)

      // Event simply forwarded to ILayoutEngine
      Engine.OnInadequateSizeLimitsPosted( this, sender, eventArgs );
    }

    #endregion

    #region AreaResults.ICutOff Members

    void AreaResults.ICutOff.OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      this.OnCutOff( sender, eventArgs );
    }

    /// <summary>
    /// Forwards with this layoutable, not a renderer, as the source.
    /// </summary>
    protected virtual void OnCutOff( AreaResults sender, LayoutEventArgs eventArgs )
    {
      // Event simply forwarded to ILayoutEngine
      Engine.OnCutOffFromPage( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.IPartialChildrenSizeLimitsPosted Members

    void GroupAreaResults.IPartialChildrenSizeLimitsPosted.OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
    {
      this.OnPartialChildrenSizeLimitsPosted( sender, eventArgs );
    }

    /// <summary>
    /// Forwarded without local processing.
    /// </summary>
    protected virtual void OnPartialChildrenSizeLimitsPosted( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs )
    {
      Engine.OnPartialChildrenSizeLimitsPosted( this, sender, eventArgs );
    }

    #endregion

    #region GroupAreaResults.IKeepTogetherFailed Members

    void GroupAreaResults.IKeepTogetherFailed.OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      this.OnKeepTogetherFailed( sender, eventArgs );
    }

    /// <summary>
    /// Forwarded without local processing; KeepTogether is false by default, but it may be set true
    /// elsewhere.
    /// </summary>
    protected virtual void OnKeepTogetherFailed( GroupAreaResults sender, KeepTogetherEventArgs eventArgs )
    {
      Engine.OnKeepTogetherFailed( this, sender, eventArgs );
    }

    #endregion
  }
}
