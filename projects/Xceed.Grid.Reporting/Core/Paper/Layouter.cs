using System;
using System.Collections;
using Xceed.Utils.Collections;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Base of every layouter. A layout runs in two passes: AskMinMax collects the size limits of a
  /// layoutable (and of its children) under constraints, then Layout assigns its bounds.
  /// </summary>
  internal abstract class Layouter
  {
    public abstract Axis ToAxis();

    /// <summary>
    /// Asks the size limits of a layoutable whose available space is the given size.
    /// </summary>
    public bool AskMinMax( object context, ILayoutable layoutable, SizeD size, out SizeD neededSpace )
    {
      return this.AskMinMax( context, layoutable, Layouter.ConstraintsFromSize( size ), new LayoutableCollection(), out neededSpace );
    }

    public bool AskMinMax( object context, ILayoutable layoutable, SizeLimits constraints, LayoutableCollection parentList, out SizeD neededSpace )
    {
      return this.AskMinMax( context, layoutable, layoutable.Results.SizeLimits, constraints, parentList, out neededSpace );
    }

    protected abstract bool AskMinMax( object context, ILayoutable layoutable, SizeLimits sizeLimits, SizeLimits constraints, LayoutableCollection parentList, out SizeD neededSpace );

    /// <summary>
    /// Asks the size limits again once the aspect axes of the layoutable are known: an axis whose
    /// size derives from the other is measured with that other dimension fixed to the space given.
    /// </summary>
    public bool AskAspectSizeLimits( object context, ILayoutable layoutable, SizeD size, out SizeD neededSpace )
    {
      SizeLimits constraints = Layouter.ConstraintsFromSize( size );
      Axis aspectAxis = layoutable.Results.AspectAxis;

      if( ( aspectAxis & Axis.Horizontal ) != 0 && Limits.IsSizeValid( size.Width ) && !Limits.IsInfinite( size.Width ) )
      {
        constraints.MinSize.Width = size.Width;
      }

      if( ( aspectAxis & Axis.Vertical ) != 0 && Limits.IsSizeValid( size.Height ) && !Limits.IsInfinite( size.Height ) )
      {
        constraints.MinSize.Height = size.Height;
      }

      return this.AskMinMax( context, layoutable, constraints, new LayoutableCollection(), out neededSpace );
    }

    public bool Layout( object context, ILayoutable layoutable, RectangleD physicalBounds )
    {
      return this.Layout( context, layoutable, new LayoutableCollection(), physicalBounds );
    }

    public bool Layout( object context, ILayoutable layoutable, LayoutableCollection parentList, RectangleD physicalBounds )
    {
      RectangleD bounds;
      return this.Layout( context, layoutable, layoutable.Area, layoutable.Results.SizeLimits, parentList, physicalBounds, out bounds );
    }

    public abstract bool Layout( object context, ILayoutable layoutable, Area area, MinMax minmax, LayoutableCollection parentList, RectangleD physicalBounds, out RectangleD bounds );

    /// <summary>
    /// Constraints for a space of the given size: the size as maximum, minimum and default left
    /// unset (invalid), so the space is not taken as a fixed size.
    /// </summary>
    protected static SizeLimits ConstraintsFromSize( SizeD size )
    {
      SizeLimits constraints = (SizeLimits)Limits.InvalidMinMax;
      constraints.MaxSize = size;
      return constraints;
    }
  }

  /// <summary>
  /// The shared layouter instances.
  /// </summary>
  internal static class Layouters
  {
    public static readonly AreaLayouter AreaLayouter = new AreaLayouter();
    public static readonly VerticalLayouter VerticalLayouter = new VerticalLayouter();
    public static readonly HorizontalLayouter HorizontalLayouter = new HorizontalLayouter();
    public static readonly LayeredLayouter LayeredLayouter = new LayeredLayouter();

    public static Layouter FromAxis( Axis axis )
    {
      switch( axis )
      {
        case Axis.Horizontal:
          return Layouters.HorizontalLayouter;
        case Axis.Vertical:
          return Layouters.VerticalLayouter;
        case Axis.Both:
          return Layouters.LayeredLayouter;
        default:
          return Layouters.AreaLayouter;
      }
    }
  }

  /// <summary>
  /// Base of the layouters that place the children of a group (GroupArea/GroupAreaResults) along
  /// an axis. The children's size limits are merged into the group's; at layout time each child
  /// is triaged (fixed, default or weighted size), the space is shared out, then the bounds are
  /// assigned. Children that do not fit are cut off from the group (they go to the next page).
  /// </summary>
  internal abstract class GroupLayouter : AreaLayouter
  {
    /// <summary>
    /// Tolerance below which a space is taken as used up.
    /// </summary>
    public const double Zero = 0.0001;

    public static readonly IComparer RemainderDeltaAscendingOrder = new RemainderDeltaComparer( true );
    public static readonly IComparer RemainderDeltaDescendingOrder = new RemainderDeltaComparer( false );

    #region Abstract members

    protected abstract void ApplyAspect( object context, Axis axis, ILayoutable groupLayoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, SizeLimits constraints, LayoutableCollection parentList );

    protected abstract ILayoutable AskChildrenSizeLimits( object context, ILayoutable groupLayoutable, GroupArea groupArea, IEnumerable layoutables, GroupAreaResults groupAreaResults, SizeLimits childrenSizeLimits, SizeLimits constraints, IPositionedEnumerator maxItemsEnumerator, LayoutableCollection parentList, ref Axis aspectAxis, out int count, out SizeD spaceNeeded );

    protected abstract void ApplySizeLimitsOnConstraints( SizeLimits constraints, MinMax minmax );

    protected abstract void MergeSizeLimits( MinMax target, MinMax source );

    protected abstract IPositionedEnumerator GetPositionedSpacing( GroupArea groupArea, GroupAreaResults groupAreaResults );

    protected abstract IPositionedEnumerator GetPositionedSpacing( SpacingList spacing, IListPosition position );

    protected abstract float GetHeaderSpacingValue( GroupArea groupArea );

    protected abstract float GetFooterSpacingValue( GroupArea groupArea );

    protected abstract float GetDefaultSpacingValue();

    protected abstract bool LayoutAreas( object context, ILayoutable groupLayoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, LayoutableCollection parentList, RectangleD physicalBounds, RectangleD bounds, out SizeD neededSpace );

    protected virtual void InitializeLayoutControlVariables( Control control )
    {
      control.LayoutSizeLimits.CopyFrom( control.GroupResults.SizeLimits );
    }

    protected virtual bool LayoutTriageCore( ILayoutable layoutable, float spacing, bool useMin, ref SizeD remainingSpace, Control c, ref SizeD neededSpace, LayoutableCollection parentList, object context )
    {
      return true;
    }

    protected virtual double LayoutDistributeDefaultSpace( LayoutableCollection layoutables, double space, double spaceToClip, double weight, double inverseWeight, out double unassignedSpace )
    {
      unassignedSpace = 0.0;
      return 0.0;
    }

    protected virtual bool LayoutDistributeWeightedSpace( LayoutableCollection layoutables, double space, double weight, bool distributeClippedSpace, out double unassignedSpace )
    {
      unassignedSpace = space;
      return true;
    }

    protected virtual double LayoutDistributeRemainingSpace( LayoutableCollection layoutables, double space, bool distributeAllSpace )
    {
      return space;
    }

    #endregion

    #region Size limits

    protected override bool AskMinMaxCore( object context, ILayoutable layoutable, SizeLimits minmax, SizeLimits effectiveMinmax, SizeLimits constraints, LayoutableCollection parentList, out Axis aspectAxis, out SizeD neededSpace )
    {
      GroupArea groupArea = layoutable.Area as GroupArea;
      GroupAreaResults groupAreaResults = layoutable.Results as GroupAreaResults;

      if( ( groupArea == null ) || ( groupAreaResults == null ) )
        return base.AskMinMaxCore( context, layoutable, minmax, effectiveMinmax, constraints, parentList, out aspectAxis, out neededSpace );

      LayoutableCollection childParentList = GroupLayouter.CreateChildParentList( layoutable, parentList );

      // While the children are asked, the group's own limits are not known yet.
      minmax.CopyFrom( (MinMax)Limits.InvalidMinMax );

      // The children taken into account start from the whole list of the area each time. A
      // dynamic list (the repetitions of a RepeatElement) grows while it is enumerated: it is
      // asked through its enumerable and taken into the results once grown.
      IList areaLayoutables = groupArea.Layoutables;
      IDynamicList dynamicList = areaLayoutables as IDynamicList;

      groupAreaResults.Layoutables = areaLayoutables;
      groupAreaResults.CutOffLayoutables.Clear();

      aspectAxis = groupArea.AspectAxis;

      if( aspectAxis != Axis.None )
        this.ApplyAspect( context, aspectAxis, layoutable, groupArea, groupAreaResults, constraints, childParentList );

      MarginFrame margins = groupArea.MarginFrame;
      SizeD marginSize = ( margins == null ) ? SizeD.Empty : new SizeD( margins.Left + margins.Right, margins.Top + margins.Bottom );

      SizeLimits childConstraints = new SizeLimits( constraints );
      childConstraints.MaxSize = GroupLayouter.Shrink( childConstraints.MaxSize, marginSize );
      childConstraints.MinSize = GroupLayouter.Shrink( childConstraints.MinSize, marginSize );
      childConstraints.DefaultSize = GroupLayouter.Shrink( childConstraints.DefaultSize, marginSize );

      IPositionedEnumerator maxItemsEnumerator = null;

      if( groupArea.MaxPrimaryAxisItemsList != null )
      {
        maxItemsEnumerator = groupArea.MaxPrimaryAxisItemsList.GetEnumerator( groupArea.MaxPrimaryAxisItemsPosition );
      }
      else if( groupArea.MaxPrimaryAxisItems >= 0 )
      {
        MaxItemsList maxItemsList = new MaxItemsList( false );
        maxItemsList.AddNewSequence( -1, groupArea.MaxPrimaryAxisItems );
        maxItemsEnumerator = maxItemsList.GetEnumerator( null );
      }

      SizeLimits childrenSizeLimits = new SizeLimits();
      int count;
      SizeD spaceNeeded;

      IList layoutables = groupAreaResults.Layoutables;
      IEnumerable askedLayoutables = ( dynamicList != null ) ? dynamicList.GetEnumerable() : layoutables;
      ILayoutable cutoffLayoutable = this.AskChildrenSizeLimits( context, layoutable, groupArea, askedLayoutables, groupAreaResults, childrenSizeLimits, childConstraints, maxItemsEnumerator, childParentList, ref aspectAxis, out count, out spaceNeeded );

      if( dynamicList != null )
      {
        groupAreaResults.Layoutables = areaLayoutables;
        layoutables = groupAreaResults.Layoutables;
        askedLayoutables = layoutables;
      }

      // A child that needs more room than is left (a page break, for instance) ends the asking
      // without naming a cut-off point: the children the layouter did not reach are cut off.
      if( ( cutoffLayoutable == null ) && !( this is I2DLayouter ) && ( askedLayoutables == groupAreaResults.Layoutables ) )
        cutoffLayoutable = GroupLayouter.GetFirstUnreachedLayoutable( layoutables, groupArea, count );

      childrenSizeLimits.Add( marginSize );

      // The group adds its own size limits to what its children need.
      minmax.CopyFrom( childrenSizeLimits );
      layoutable.GetMinMax( minmax, constraints, parentList, context );

      aspectAxis = this.ApplySizeLimitsToAspectAxis( aspectAxis, minmax );
      this.ApplyAreaConstraintsOnMinMax( layoutable, groupArea, minmax, effectiveMinmax, constraints );

      bool fit = minmax.DoesFit( constraints, out neededSpace );
      aspectAxis = this.ApplySizeLimitsToAspectAxis( aspectAxis, minmax );

      neededSpace.Width = Math.Max( neededSpace.Width, spaceNeeded.Width );
      neededSpace.Height = Math.Max( neededSpace.Height, spaceNeeded.Height );
      groupAreaResults.PostChildrenMinMaxResults( layoutable, false, AreaLayouter.IsAutoLayout( layoutable ), cutoffLayoutable, neededSpace, groupArea.KeepTogether, ( count == 0 ), minmax, constraints, ( maxItemsEnumerator == null ) ? null : maxItemsEnumerator.GetCurrentPosition(), parentList, context );

      neededSpace = groupAreaResults.NeededSpace;

      if( groupAreaResults.CutoffLayoutable != null )
      {
        ILayoutable header = groupArea.Header;
        ILayoutable footer = groupArea.Footer;

        // The children kept on this page fit; the group fails only when it keeps nothing or
        // must be kept together.
        fit = this.RemoveLayoutablesFromGroup( layoutable, groupAreaResults.CutoffLayoutable, -1, groupAreaResults.KeepTogether, groupAreaResults.AreaUsedAsConstraints, ref neededSpace,
          groupArea, groupAreaResults, ref header, ref footer, minmax, LayoutPhase.AskSizeLimits, parentList, context );

        if( fit )
        {
          // What is kept fits: size limits beyond the constraints are brought back to them.
          minmax.ForceFit( constraints );
          minmax.ValidateIntegrity();
        }
      }

      return fit;
    }

    /// <summary>
    /// The first child (not the header or footer) after the first count enumerated items, or null.
    /// </summary>
    private static ILayoutable GetFirstUnreachedLayoutable( IList layoutables, GroupArea groupArea, int count )
    {
      if( layoutables == null )
        return null;

      LayoutableEnumerator enumerator = new LayoutableEnumerator( layoutables, groupArea.Header, groupArea.Footer );
      int index = 0;

      while( enumerator.MoveNext() )
      {
        if( index++ < count )
          continue;

        ILayoutable layoutable = (ILayoutable)enumerator.Current;

        if( ( layoutable != enumerator.Header ) && ( layoutable != enumerator.Footer ) )
          return layoutable;
      }

      return null;
    }

    private static SizeD Shrink( SizeD size, SizeD delta )
    {
      if( Limits.IsSizeValid( size.Width ) && !Limits.IsInfinite( size.Width ) )
        size.Width = Math.Max( 0.0, size.Width - delta.Width );

      if( Limits.IsSizeValid( size.Height ) && !Limits.IsInfinite( size.Height ) )
        size.Height = Math.Max( 0.0, size.Height - delta.Height );

      return size;
    }

    protected static LayoutableCollection CreateChildParentList( ILayoutable layoutable, LayoutableCollection parentList )
    {
      LayoutableCollection childParentList = new LayoutableCollection( layoutable );

      if( parentList != null )
        childParentList.AddRange( parentList );

      return childParentList;
    }

    /// <summary>
    /// Width limits of a child merged across a group: the largest minimum, the smallest maximum
    /// that still holds it, the largest default.
    /// </summary>
    protected double MergeMin( double target, double source )
    {
      if( Limits.IsSizeInvalid( target ) )
        return source;

      if( Limits.IsSizeInvalid( source ) )
        return target;

      return Math.Max( target, source );
    }

    protected double MergeMax( double target, double source )
    {
      if( Limits.IsSizeInvalid( target ) )
        return source;

      if( Limits.IsSizeInvalid( source ) )
        return target;

      return Math.Min( target, source );
    }

    protected double MergeDefault( double target, double source )
    {
      return this.MergeMin( target, source );
    }

    /// <summary>
    /// The part of space that falls to an item of the given weight out of totalWeight.
    /// </summary>
    protected double ApplyWeightOnSpace( double weight, double totalWeight, double space )
    {
      if( totalWeight <= 0.0 )
        return 0.0;

      return space * weight / totalWeight;
    }

    /// <summary>
    /// The spacing that comes before a child. The header has none and the footer the footer
    /// spacing; the first other child takes the header spacing (none without a header), the next
    /// ones the next value of the group's spacing list (or the default spacing). spacingIndex
    /// counts the children other than the header and footer.
    /// </summary>
    protected float GetSpacingValue( ref IPositionedEnumerator spacings, ref float spacingIndex, GroupArea groupArea, GroupAreaResults groupAreaResults, bool headerFooter, ILayoutable layoutable, ILayoutable header, ILayoutable footer )
    {
      if( ( footer != null ) && ( layoutable == footer ) )
        return this.GetFooterSpacingValue( groupArea );

      if( ( header != null ) && ( layoutable == header ) )
        return 0.0f;

      float index = spacingIndex;
      spacingIndex = index + 1;

      if( index == 0 )
        return ( header != null ) ? this.GetHeaderSpacingValue( groupArea ) : 0.0f;

      if( spacings == null )
      {
        spacings = this.GetPositionedSpacing( groupArea, groupAreaResults );

        if( spacings == null )
          return this.GetDefaultSpacingValue();
      }

      if( spacings.MoveNext() )
        return Convert.ToSingle( spacings.Current );

      return this.GetDefaultSpacingValue();
    }

    #endregion

    #region Layout

    public override bool Layout( object context, ILayoutable layoutable, Area area, MinMax minmax, LayoutableCollection parentList, RectangleD physicalBounds, out RectangleD bounds )
    {
      GroupArea groupArea = area as GroupArea;
      GroupAreaResults groupAreaResults = layoutable.Results as GroupAreaResults;

      if( ( groupArea == null ) || ( groupAreaResults == null ) )
        return base.Layout( context, layoutable, area, minmax, parentList, physicalBounds, out bounds );

      LayoutableCollection childParentList = GroupLayouter.CreateChildParentList( layoutable, parentList );
      bool fit;
      SizeD neededSpace;

      do
      {
        RectangleD layoutArea = physicalBounds;

        fit = this.LayoutIntoArea( groupArea, groupAreaResults, minmax, groupArea.FavorPhysicalWidth, groupArea.FavorPhysicalHeight, ref layoutArea, out bounds, out neededSpace );

        if( fit )
        {
          SizeD childrenNeededSpace;
          fit = this.LayoutAreas( context, layoutable, groupArea, groupAreaResults, childParentList, physicalBounds, bounds, out childrenNeededSpace );

          neededSpace.Width = Math.Max( neededSpace.Width, childrenNeededSpace.Width );
          neededSpace.Height = Math.Max( neededSpace.Height, childrenNeededSpace.Height );
        }
      }
      while( groupAreaResults.PostLayoutResults( layoutable, bounds, fit, neededSpace, parentList, context ) );
      return groupAreaResults.Fit;
    }

    /// <summary>
    /// Sorts the children of the group into those with a fixed size, a default size or a weighted
    /// share of the space (through LayoutTriageCore) and sets up the control variables.
    /// </summary>
    protected bool LayoutTriage( Control control, ILayoutable groupLayoutable, RectangleD bounds, bool useMin, bool cutOff, ref SizeD neededSpace, LayoutableCollection parentList, object context )
    {
      GroupArea groupArea = (GroupArea)groupLayoutable.Area;
      GroupAreaResults groupAreaResults = (GroupAreaResults)groupLayoutable.Results;

      control.Reset();
      control.GroupArea = groupArea;
      control.GroupResults = groupAreaResults;
      control.Rectangle = bounds;
      control.Margins = ( groupArea.MarginFrame == null ) ? new MarginFrame() : groupArea.MarginFrame;
      control.Layoutables = groupAreaResults.Layoutables;
      control.Header = groupArea.Header;
      control.Footer = groupArea.Footer;
      control.HorizontalDistributableSpace = bounds.Width - ( control.Margins.Left + control.Margins.Right );
      control.VerticalDistributableSpace = bounds.Height - ( control.Margins.Top + control.Margins.Bottom );

      this.InitializeLayoutControlVariables( control );

      SizeD remainingSpace = new SizeD( control.HorizontalDistributableSpace, control.VerticalDistributableSpace );

      if( control.Layoutables == null )
        return true;

      IPositionedEnumerator spacings = null;
      float spacingIndex = 0.0f;
      bool success = true;

      LayoutableEnumerator enumerator = new LayoutableEnumerator( control.Layoutables, control.Header, control.Footer );
      enumerator.Reset();

      while( enumerator.MoveNext() )
      {
        ILayoutable layoutable = (ILayoutable)enumerator.Current;

        if( !AreaLayouter.IsAutoLayout( layoutable ) )
          continue;

        float spacing = this.GetSpacingValue( ref spacings, ref spacingIndex, groupArea, groupAreaResults, enumerator.HeaderFooter, layoutable, enumerator.Header, enumerator.Footer );

        if( !this.LayoutTriageCore( layoutable, spacing, useMin, ref remainingSpace, control, ref neededSpace, parentList, context ) )
        {
          if( cutOff )
          {
            ILayoutable header = control.Header;
            ILayoutable footer = control.Footer;

            success = this.RemoveLayoutablesFromGroup( groupLayoutable, layoutable, -1, groupAreaResults.KeepTogether, groupAreaResults.AreaUsedAsConstraints, ref neededSpace, groupArea, groupAreaResults, ref header, ref footer, groupAreaResults.MinMax, LayoutPhase.Layout, parentList, context );
          }
          else
          {
            success = false;
          }

          break;
        }
      }

      return success;
    }

    /// <summary>
    /// Shares the distributable space out: default-size children first (clipped when short),
    /// then the weighted children, then what is left over.
    /// </summary>
    protected bool LayoutDistributeSpace( Control control, ILayoutable groupLayoutable, GroupArea groupArea, GroupAreaResults groupAreaResults )
    {
      double space = control.DistributableSpace;
      double unassignedSpace = 0.0;
      bool success = true;

      if( control.DefaultsToDistribute.Count > 0 )
      {
        double available = space - control.TotalMin;
        double spaceToClip = Math.Max( 0.0, control.DefaultDistributableSpace - available );
        int count = control.DefaultsToDistribute.Count;
        double inverseWeight = ( count > 1 ) ? ( count - 1 ) * control.DefaultTotalWeight : control.DefaultTotalWeight;

        double clipped = this.LayoutDistributeDefaultSpace( new LayoutableCollection( control.DefaultsToDistribute ), control.DefaultDistributableSpace, spaceToClip, control.DefaultTotalWeight, inverseWeight, out unassignedSpace );

        space -= ( control.DefaultDistributableSpace - clipped );
      }

      if( control.LayoutablesToDistribute.Count > 0 )
      {
        double weightedUnassigned;
        success = this.LayoutDistributeWeightedSpace( new LayoutableCollection( control.LayoutablesToDistribute ), space, control.TotalWeight, false, out weightedUnassigned );

        if( success && ( Math.Abs( weightedUnassigned ) > GroupLayouter.Zero ) )
        {
          LayoutableCollection all = new LayoutableCollection( control.LayoutablesToDistribute );
          all.AddRange( control.DefaultsToDistribute );
          this.LayoutDistributeRemainingSpace( all, weightedUnassigned, false );
        }
      }

      return success;
    }

    /// <summary>
    /// Cuts the children of a group off from the cut-off layoutable on (index -1: found in the
    /// list), or all of them when the group is kept together. The removed children get the CutOff
    /// notification (they continue on the next page). Returns false when the group keeps no child.
    /// </summary>
    protected bool RemoveLayoutablesFromGroup( ILayoutable groupLayoutable, ILayoutable cutoffLayoutable, int index, bool keepTogether, bool areaUsedAsConstraints, ref SizeD neededSpace, GroupArea groupArea, GroupAreaResults groupAreaResults, ref ILayoutable header, ref ILayoutable footer, MinMax minmax, LayoutPhase layoutPhase, LayoutableCollection parentList, object context )
    {
      IList layoutables = groupAreaResults.Layoutables;

      if( layoutables == null )
        return false;

      if( index < 0 )
        index = layoutables.IndexOf( cutoffLayoutable );

      // A header or footer that does not fit leaves no room for the other children.
      if( ( index < 0 ) || ( cutoffLayoutable == groupArea.Header ) || ( cutoffLayoutable == groupArea.Footer ) )
        index = 0;

      // A group kept together (its keep-together request was posted with its results) gives up
      // all its children.
      if( keepTogether )
        index = 0;

      // The header and footer stay: they are repeated on every page of the group.
      for( int i = layoutables.Count - 1; i >= index; i-- )
      {
        ILayoutable removed = (ILayoutable)layoutables[ i ];

        if( ( removed == groupArea.Header ) || ( removed == groupArea.Footer ) )
          continue;

        layoutables.RemoveAt( i );
        groupAreaResults.CutOffLayoutables.Insert( 0, removed );
      }

      foreach( ILayoutable removed in groupAreaResults.CutOffLayoutables )
      {
        removed.Results.TriggerCutOff( removed, layoutPhase, parentList, context );
      }

      foreach( ILayoutable kept in layoutables )
      {
        if( ( kept != groupArea.Header ) && ( kept != groupArea.Footer ) )
          return true;
      }

      groupAreaResults.TriggerAllChildrenCutOff( groupLayoutable, layoutPhase, parentList, context );
      return false;
    }

    #endregion

    #region Control class

    /// <summary>
    /// The variables of one layout pass of a group.
    /// </summary>
    public class Control
    {
      public Control()
      {
        this.Reset();
      }

      public void Reset()
      {
        this.Rectangle = Limits.EmptyBounds;
        this.Margins = new MarginFrame();
        this.LayoutSizeLimits = new SizeLimits();
        this.GroupResults = null;
        this.GroupArea = null;
        this.DistributableSpace = 0.0;
        this.HorizontalDistributableSpace = 0.0;
        this.VerticalDistributableSpace = 0.0;
        this.DefaultDistributableSpace = 0.0;
        this.DefaultMinWeight = double.MaxValue;
        this.DefaultMaxWeight = 0.0;
        this.DefaultTotalWeight = 0.0;
        this.DefaultTotalMin = 0.0;
        this.MinWeight = double.MaxValue;
        this.MaxWeight = 0.0;
        this.TotalWeight = 0.0;
        this.TotalMin = 0.0;
        this.Header = null;
        this.Footer = null;
        this.Layoutables = null;
        this.LayoutablesToDistribute = new LayoutableCollection();
        this.DefaultsToDistribute = new LayoutableCollection();
        this.NeededSpace = Limits.EmptySize;
      }

      public RectangleD Rectangle;
      public MarginFrame Margins;
      public SizeLimits LayoutSizeLimits;
      public GroupAreaResults GroupResults;
      public GroupArea GroupArea;
      public double DistributableSpace;
      public double HorizontalDistributableSpace;
      public double VerticalDistributableSpace;
      public double DefaultDistributableSpace;
      public double DefaultMinWeight;
      public double DefaultMaxWeight;
      public double DefaultTotalWeight;
      public double DefaultTotalMin;
      public double MinWeight;
      public double MaxWeight;
      public double TotalWeight;
      public double TotalMin;
      public ILayoutable Header;
      public ILayoutable Footer;
      public IList Layoutables;
      public LayoutableCollection LayoutablesToDistribute;
      public LayoutableCollection DefaultsToDistribute;
      public SizeD NeededSpace;
    }

    #endregion

    #region LayoutableEnumerator class

    /// <summary>
    /// Enumerates the header of a group, its footer, then its other children. The header and
    /// footer are kept in the list of children (where they may stand anywhere); they are taken
    /// into account only while they are in it.
    /// </summary>
    public class LayoutableEnumerator : IEnumerator
    {
      public LayoutableEnumerator( GroupArea groupArea, GroupAreaResults groupAreaResults )
        : this( ( groupAreaResults.Layoutables != null ) ? groupAreaResults.Layoutables : groupArea.Layoutables, groupArea.Header, groupArea.Footer )
      {
      }

      public LayoutableEnumerator( IEnumerable layoutables, ILayoutable header, ILayoutable footer )
      {
        this.m_layoutables = layoutables;
        this.SuppliedHeader = header;
        this.SuppliedFooter = footer;

        IList list = layoutables as IList;
        this.Header = ( ( header != null ) && ( list == null || list.Contains( header ) ) ) ? header : null;
        this.Footer = ( ( footer != null ) && ( list == null || list.Contains( footer ) ) ) ? footer : null;

        this.Reset();
      }

      public readonly ILayoutable SuppliedHeader;
      public readonly ILayoutable SuppliedFooter;
      public readonly ILayoutable Header;
      public readonly ILayoutable Footer;

      /// <summary>
      /// True while the current item is the header or the footer.
      /// </summary>
      public bool HeaderFooter
      {
        get
        {
          return ( this.m_current != null ) && ( ( this.m_current == this.Header ) || ( this.m_current == this.Footer ) );
        }
      }

      public object Current
      {
        get
        {
          return this.m_current;
        }
      }

      /// <summary>
      /// The header comes first and the footer second (it is pinned to the far edge, so its room
      /// is kept before the other children take theirs), then the other children.
      /// </summary>
      public bool MoveNext()
      {
        if( this.m_state < 0 )
        {
          this.m_state = 0;

          if( this.Header != null )
          {
            this.m_current = this.Header;
            return true;
          }
        }

        if( this.m_state == 0 )
        {
          this.m_state = 2;

          if( this.Footer != null )
          {
            this.m_current = this.Footer;
            return true;
          }
        }

        if( this.m_state == 2 )
        {
          this.m_state = 1;
          this.m_enumerator = ( this.m_layoutables == null ) ? null : this.m_layoutables.GetEnumerator();
        }

        if( this.m_state == 1 )
        {
          while( ( this.m_enumerator != null ) && this.m_enumerator.MoveNext() )
          {
            object current = this.m_enumerator.Current;

            if( ( current == this.SuppliedHeader ) || ( current == this.SuppliedFooter ) )
              continue;

            this.m_current = current;
            return true;
          }
        }

        this.m_state = 3;
        this.m_current = null;
        return false;
      }

      public void Reset()
      {
        this.m_state = -1;
        this.m_current = null;
        this.m_enumerator = null;
      }

      private IEnumerable m_layoutables;
      private IEnumerator m_enumerator;
      private object m_current;
      private int m_state;
    }

    #endregion

    #region RemainderDeltaComparer class

    /// <summary>
    /// Orders children by the space left over from their last snapping (RemainingSpace).
    /// </summary>
    private class RemainderDeltaComparer : IComparer
    {
      public RemainderDeltaComparer( bool ascending )
      {
        m_ascending = ascending;
      }

      public int Compare( object x, object y )
      {
        double xRemainder = ( (ILayoutable)x ).Results.RemainingSpace;
        double yRemainder = ( (ILayoutable)y ).Results.RemainingSpace;
        int result = FloatingPoint.Compare( xRemainder, yRemainder );
        return m_ascending ? result : -result;
      }

      private bool m_ascending;
    }

    #endregion
  }
}
