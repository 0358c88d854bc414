/*
 * Lays out a group's children as a vertical stack, in two stages. AskChildrenSizeLimits measures
 * the children one at a time against a shrinking height budget. It sums their heights plus
 * spacing, merges their widths, and reports the first child that no longer fits. At layout time
 * LayoutAreas runs PreLayout, which does triage and then space distribution, and then
 * LayoutAssignBounds, which places each child at a running position, top-down or bottom-up, with
 * the footer pinned to the far edge. The steps share a GroupLayouter.Control and each child's
 * AreaResults: Bounds, Adjustment, RemainingSpace and the step deltas written by one step are read
 * by the next.
 */
using System;
using System.Collections;
using Xceed.Utils.Collections;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Vertical stacking: heights add up, widths merge, spacing goes between children.
  /// LayoutTriageCore and the three LayoutDistribute overrides each handle one child or one list at
  /// a time along the height.
  /// </summary>
  internal class VerticalLayouter : GroupLayouter, IVerticalLayouter
  {
    public override Axis ToAxis()
    {
      return Axis.Vertical;
    }

    // Completely bypass the assigning of bounds phase. We will layout directly.
    override protected void ApplyAspect(
      object context,
      Axis axis,
      ILayoutable groupLayoutable,
      GroupArea groupArea,
      GroupAreaResults groupAreaResults,
      SizeLimits constraints,
      LayoutableCollection parentList)
    {
      // Only reacts when the requested aspect includes the vertical axis. For any other axis the
      // call does nothing.
      if( ( axis & Axis.Vertical ) != Axis.None )
      {
        SizeD neededSpace;
        RectangleD bounds;
        GroupLayouter.Control control = new GroupLayouter.Control();

        // Bounds start at the origin and span the caller's maximum size. PreLayout runs triage and
        // distribution on a fresh Control, and its neededSpace result is discarded.
        bounds = new RectangleD( PointD.Empty, constraints.MaxSize );
        this.PreLayout( control, groupLayoutable, groupArea, groupAreaResults, bounds, out neededSpace, parentList, context );
      }
    }

    /// <summary>
    /// Enumerates the children, including header and footer, and asks each for its min/max under
    /// the height still left in constraints. Constraints is mutated in place: each child's spacing
    /// and minimum height are subtracted from MaxSize.Height. Accepted children are folded into
    /// childrenSizeLimits. The loop stops at the first child that overflows, exceeds maxItems or
    /// fails. In removed-children mode it instead snapshots the state at that point and keeps
    /// measuring the rest against reset constraints. Returns the cutoff child, or null when all
    /// fit; count includes every enumerated child.
    /// </summary>
    protected override ILayoutable AskChildrenSizeLimits( object context, ILayoutable groupLayoutable, GroupArea groupArea, IEnumerable layoutables,
      GroupAreaResults groupAreaResults, SizeLimits childrenSizeLimits, SizeLimits constraints, IPositionedEnumerator maxItemsEnumerator, LayoutableCollection parentList,
      ref Axis aspectAxis, out int count, out SizeD spaceNeeded )
    {
      MinMax tempLimits;
      SizeLimits scopedLimits;
      ILayoutable cutoffPoint, grandParentLayoutable;
      Area area;
      AreaResults results;
      Layouter layouter;
      SizeD spacing;
      IPositionedEnumerator spacingEnumerator;
      float verticalSpacingValue;
      bool isFirstArea, isSizeProvided;
      float currentSpacing;
      ILayoutable layoutable;
      SizeLimits layoutSizeLimits;
      Axis currentAspectAxis;
      bool isHeightFixed, isRemovedSizeLimits;

      // These real* variables hold the snapshot taken when removed-children mode is first entered.
      // At the end they replace the running values, so the result describes only the children that
      // fit.
      bool inRemovedChildren = false;
      SizeD realSpaceNeeded = Limits.EmptySize;
      ILayoutable realCutoffPoint = null;
      SizeLimits realInnerSizeLimits = null;
      cutoffPoint = null;
      grandParentLayoutable = null;
      bool isFirstLayoutableRemoved = false;
      spaceNeeded = Limits.EmptySize;

      // Copy of the untouched constraints. It is used to reset constraints after a cutoff, to
      // measure non-auto children, and in the final DoesFit check.
      scopedLimits = new SizeLimits( constraints );

      spacingEnumerator = null;
      spacing = Limits.EmptySize;
      verticalSpacingValue = 0.0f;
      currentSpacing = 0.0f;

      int maxItems;

      // Only the first value of the enumerator is read, as the item cap; -1 means no cap.
      if( maxItemsEnumerator != null )
      {
        maxItemsEnumerator.MoveNext();
        maxItems = (int)maxItemsEnumerator.Current;
      }
      else
        maxItems = -1;

      // Called with zero spacing, so the accumulator starts from a neutral state before children
      // are merged in.
      this.SetupMergeableSizeLimits( childrenSizeLimits, verticalSpacingValue );

      layoutSizeLimits = new SizeLimits();
      isSizeProvided = false;
      isFirstArea = true;

      constraints.MaxSize += spacing;
      currentAspectAxis = aspectAxis;
      // Records whether the caller fixed the vertical aspect. currentAspectAxis is then cleared so
      // it can collect the aspect axes of the measured children, which are returned through
      // aspectAxis.
      isHeightFixed = ( currentAspectAxis & Axis.Vertical ) != Axis.None;
      currentAspectAxis = Axis.None;

      // Measuring past the cutoff is allowed only when the group asks for it and the height is not
      // pinned by both the aspect and fixed constraints.
      isRemovedSizeLimits = ( groupArea.UseRemovedChildrenSizeLimits && ( !isHeightFixed || ( !constraints.IsHeightFixed() ) ) );
      count = 0;

      GroupLayouter.LayoutableEnumerator enumerator = new GroupLayouter.LayoutableEnumerator( layoutables, groupArea.Header, groupArea.Footer );
      enumerator.Reset();

      while( enumerator.MoveNext() )
      {
        layoutable = (ILayoutable)enumerator.Current;
        count++;

        area = layoutable.Area;
        results = layoutable.Results;
        layouter = area.Layouter;

        // Non-auto-layout children are measured against the original constraints and take no
        // spacing or budget. They still increment count, which also feeds the maxItems test, and
        // their spaceNeeded overwrites the running value.
        if( !AreaLayouter.IsAutoLayout( area ) )
        {
          layouter.AskMinMax( context, layoutable, scopedLimits, parentList, out spaceNeeded );
          continue;
        }

        // Remembers the first auto-layout child. It becomes the cutoff at the end when even the
        // snapshot of fitting children fails the original constraints.
        if( grandParentLayoutable == null )
          grandParentLayoutable = layoutable;

        // count is 1-based after the increment. With maxItems 3, the fourth enumerated child is
        // the first one past the cap.
        if( ( maxItems >= 0 ) && ( count > maxItems ) )
        {
          cutoffPoint = layoutable;

          if( !isRemovedSizeLimits )
            break;

          // In removed-children mode, the first call snapshots the state up to this child. Every
          // call restores constraints, so this child is measured as if the group were empty.
          this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren, ref realSpaceNeeded, ref spaceNeeded,
            ref realCutoffPoint, ref cutoffPoint, ref realInnerSizeLimits, childrenSizeLimits, constraints, scopedLimits );
        }

        // The previous child overflowed in removed-children mode, so this child becomes the
        // cutoff. It is also the recorded real cutoff if the snapshot held none.
        if( isFirstLayoutableRemoved )
        {
          cutoffPoint = layoutable;

          if( realCutoffPoint == null )
            realCutoffPoint = layoutable;

          isFirstLayoutableRemoved = false;
        }

        currentSpacing = this.GetSpacingValue( ref spacingEnumerator, ref verticalSpacingValue, groupArea, groupAreaResults, enumerator.HeaderFooter, layoutable, enumerator.Header, enumerator.Footer );

        // A negative remaining size means earlier children already overran the budget. The overrun
        // becomes spaceNeeded: a MaxSize.Height of -12 yields a needed height of 12.
        if( ( constraints.MaxSize.Height < 0.0 ) || ( constraints.MaxSize.Width < 0.0 ) )
        {
          spaceNeeded.Width = -constraints.MaxSize.Width;
          spaceNeeded.Height = -constraints.MaxSize.Height;

          cutoffPoint = layoutable;

          if( !isRemovedSizeLimits )
            break;

          this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren, ref realSpaceNeeded, ref spaceNeeded,
            ref realCutoffPoint, ref cutoffPoint, ref realInnerSizeLimits, childrenSizeLimits, constraints, scopedLimits );
        }

        spacing.Height = currentSpacing;
        // Spacing is charged before the child is measured. MinSize is then clamped so it never
        // exceeds the shrunken MaxSize.
        constraints.MaxSize.Height -= spacing.Height;

        if( constraints.MinSize.Height > constraints.MaxSize.Height )
          constraints.MinSize.Height = constraints.MaxSize.Height;

        // Spacing alone has pushed the budget below zero, so this child is cut off with the
        // overrun as spaceNeeded.
        if( constraints.MaxSize.Height < 0.0 )
        {
          spaceNeeded.Width = -constraints.MaxSize.Width;
          spaceNeeded.Height = -constraints.MaxSize.Height;

          cutoffPoint = layoutable;

          if( !isRemovedSizeLimits )
            break;

          this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren, ref realSpaceNeeded, ref spaceNeeded,
            ref realCutoffPoint, ref cutoffPoint, ref realInnerSizeLimits, childrenSizeLimits, constraints, scopedLimits );
        }

        // A child with positive vertical weight, seen before any cutoff, means the group can
        // stretch. Without one, the accumulated height is fixed to its minimum after the loop.
        if( ( !inRemovedChildren ) && ( area.VerticalWeight > 0.0 ) )
          isSizeProvided = true;

        // The child sees a copy of the remaining budget. When both the aspect and the constraints
        // fix the height, the child is pinned to its current bounds height.
        layoutSizeLimits.CopyFrom( constraints );

        if( isHeightFixed && constraints.IsHeightFixed() )
          layoutSizeLimits.FixedHeight = results.Bounds.Height;

        bool success = layouter.AskMinMax( context, layoutable, layoutSizeLimits, parentList, out spaceNeeded );

        // The child's minimum height is charged to the budget whether or not AskMinMax succeeded.
        tempLimits = results.MinMax;

        this.ApplySizeLimitsOnConstraints( constraints, tempLimits );

        if( success )
        {
          childrenSizeLimits.Add( spacing );
          this.MergeSizeLimits( childrenSizeLimits, tempLimits );

          isFirstArea = false;
          currentAspectAxis |= results.AspectAxis;
        }
        else
        {
          cutoffPoint = layoutable;

          if( !isRemovedSizeLimits )
            break;

          // In removed-children mode a failed child still has its limits merged.
          // childrenSizeLimits is never reset, so after the snapshot it goes on growing with the
          // removed children.
          this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren, ref realSpaceNeeded, ref spaceNeeded,
            ref realCutoffPoint, ref cutoffPoint, ref realInnerSizeLimits, childrenSizeLimits, constraints, scopedLimits );

          childrenSizeLimits.Add( spacing );
          this.MergeSizeLimits( childrenSizeLimits, tempLimits );

          isFirstArea = false;
          currentAspectAxis |= results.AspectAxis;
        }

        // The child reported a shortfall. In removed-children mode, the next child is flagged as
        // the cutoff and the budget is reset. Otherwise the loop stops, except when the child is
        // the header or footer, whose shortfall does not end the walk.
        if( ( spaceNeeded.Width > 0.0 ) || ( spaceNeeded.Height > 0.0 ) )
        {
          if( isRemovedSizeLimits )
          {
            isFirstLayoutableRemoved = true;
            this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren, ref realSpaceNeeded, ref spaceNeeded,
              ref realCutoffPoint, ref cutoffPoint, ref realInnerSizeLimits, childrenSizeLimits, constraints, scopedLimits );
          }
          else if( ( layoutable != enumerator.Header ) && ( layoutable != enumerator.Footer ) )
            break;
        }
      } // while

      // No weighted child was merged, so the stack cannot grow: its fixed height becomes the
      // summed minimum height.
      if( ( ( !isFirstArea ) && ( !isSizeProvided ) ) )
      {
        childrenSizeLimits.FixedHeight = childrenSizeLimits.MinSize.Height;
      }

      // The assignment records in the results whether removed-children mode was entered. Widths
      // from the full walk are merged into the snapshot. Heights, spaceNeeded and cutoff then come
      // from the snapshot.
      if( ( groupAreaResults.RemovedChildrenSizeLimitsUsed = inRemovedChildren ) == true )
      {
        this.MergeSecondaryAxisSizeLimits( realInnerSizeLimits, childrenSizeLimits );
        childrenSizeLimits.CopyFrom( realInnerSizeLimits );
        spaceNeeded = realSpaceNeeded;

        cutoffPoint = realCutoffPoint;

        // When the remove children are evaluated, there are 3 different situation:
        // Best case : All removed children fits
        // Worst    : The first removed already exceed the constraints
        // Normal     : Some removed children fit, some don't
        //
        // The three case requires both a different spaceNeeded (for error correction) and a different cutoffPoint
        // (redundant with spaceNeeded), to inform the layouter of which is the right cutOffPoint to mesure failure
        // from sometimes implausible success.
        SizeD temporarySpaceNeeded;
        if( !childrenSizeLimits.DoesFit( scopedLimits, out temporarySpaceNeeded ) )
        {
          // The Worst case named in the comment above: cutoff moves to the first auto-layout
          // child.
          cutoffPoint = grandParentLayoutable;
        }

        // The needed width is the larger of the snapshot's value and the DoesFit shortfall. The
        // needed height stays from the snapshot.
        spaceNeeded.Width = temporarySpaceNeeded.Width > spaceNeeded.Width ? temporarySpaceNeeded.Width : spaceNeeded.Width;
      }

      aspectAxis = currentAspectAxis;

      return cutoffPoint;
    }

    /// <summary>
    /// Only the first call, made while inRemovedChildren is false, copies spaceNeeded, cutoffPoint
    /// and innerSizeLimits into the real* variables, so later overflows never overwrite that
    /// snapshot. Every call clears spaceNeeded and cutoffPoint and restores constraints from
    /// originalConstraints. realInnerSizeLimits is allocated on first use.
    /// </summary>
    void AskChildrenSizeLimitsResetControlVariables( ref bool inRemovedChildren, ref SizeD realSpaceNeeded, ref SizeD spaceNeeded, ref ILayoutable realCutoffPoint,
      ref ILayoutable cutoffPoint, ref SizeLimits realInnerSizeLimits, SizeLimits innerSizeLimits, SizeLimits constraints, SizeLimits originalConstraints )
    {
      if( !inRemovedChildren )
      {
        if( realInnerSizeLimits == null )
          realInnerSizeLimits = new SizeLimits();

        realSpaceNeeded = spaceNeeded;
        realCutoffPoint = cutoffPoint;
        realInnerSizeLimits.CopyFrom( innerSizeLimits );

        inRemovedChildren = true;
      }

      spaceNeeded = Limits.EmptySize;
      cutoffPoint = null;
      constraints.CopyFrom( originalConstraints );
    }

    /// <summary>
    /// Charges a child's minimum height to the remaining budget. For example, a max of 100 minus a
    /// child minimum of 30 leaves 70, and a min of 80 is clamped down to 70.
    /// </summary>
    protected override void ApplySizeLimitsOnConstraints( SizeLimits constraints, MinMax minmax )
    {
      constraints.MaxSize.Height -= minmax.MinSize.Height;

      if( constraints.MinSize.Height > constraints.MaxSize.Height )
        constraints.MinSize.Height = constraints.MaxSize.Height;
    }

    /// <summary>
    /// Prepares an accumulator for MergeSizeLimits. After Add applies the -initialSpacing terms,
    /// width min and default are forced to 0 so MergeMin and MergeDefault start from zero rather
    /// than from the prior width.
    /// </summary>
    protected void SetupMergeableSizeLimits( SizeLimits sizeLimits, float initialSpacing )
    {
      sizeLimits.Add( (double)0, -initialSpacing, double.PositiveInfinity, -initialSpacing, (double)0, -initialSpacing );
      sizeLimits.MinSize.Width = 0.0;
      sizeLimits.DefaultSize.Width = 0.0;
    }

    /// <summary>
    /// Heights add because the children stack: minimum heights of 20 and 30 merge to 50. Widths
    /// combine through the base MergeMin, MergeMax and MergeDefault rules.
    /// </summary>
    protected override void MergeSizeLimits( MinMax target, MinMax source )
    {
      target.MinSize.Height += source.MinSize.Height;
      target.DefaultSize.Height += source.DefaultSize.Height;
      target.MaxSize.Height += source.MaxSize.Height;

      target.MinSize.Width = this.MergeMin( target.MinSize.Width, source.MinSize.Width );
      target.MaxSize.Width = this.MergeMax( target.MaxSize.Width, source.MaxSize.Width );
      target.DefaultSize.Width = this.MergeDefault( target.DefaultSize.Width, source.DefaultSize.Width );
    }

    /// <summary>
    /// Width-only merge. It is used where heights must stay untouched, as in triage and when
    /// restoring the removed-children snapshot.
    /// </summary>
    protected void MergeSecondaryAxisSizeLimits( MinMax target, MinMax source )
    {
      target.MinSize.Width = this.MergeMin( target.MinSize.Width, source.MinSize.Width );
      target.MaxSize.Width = this.MergeMax( target.MaxSize.Width, source.MaxSize.Width );
      target.DefaultSize.Width = this.MergeDefault( target.DefaultSize.Width, source.DefaultSize.Width );
    }

    protected override IPositionedEnumerator GetPositionedSpacing( GroupArea groupArea, GroupAreaResults groupAreaResults )
    {
      return this.GetPositionedSpacing( groupArea.VerticalSpacing, groupAreaResults.SpacingPosition );
    }

    protected override IPositionedEnumerator GetPositionedSpacing( SpacingList spacing, IListPosition position )
    {
      // A missing spacing list is replaced by one made through SpacingList's explicit conversion
      // from 4.0f, the same value as GetDefaultSpacingValue.
      if( spacing == null )
        spacing = (SpacingList)4.0f;

      return spacing.GetEnumerator( position );
    }

    /// <summary>
    /// The header and footer take their gaps from the group's own vertical header and footer
    /// spacing.
    /// </summary>
    protected override float GetHeaderSpacingValue( GroupArea groupArea )
    {
      return groupArea.HeaderVerticalSpacing;
    }

    protected override float GetFooterSpacingValue( GroupArea groupArea )
    {
      return groupArea.FooterVerticalSpacing;
    }

    protected override float GetDefaultSpacingValue()
    {
      return 4.0f;
    }

    /// <summary>
    /// Runs PreLayout and then LayoutAssignBounds. The loop repeats only while the assignment both
    /// succeeds and reports a cut-off through reevaluateSizes. Before repeating, the layout's
    /// accumulated limits are validated and copied into the group results, unless the area is used
    /// as constraints. A PreLayout failure ends the loop with success false.
    /// </summary>
    protected override bool LayoutAreas( object context, ILayoutable groupLayoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, LayoutableCollection parentList, RectangleD physicalBounds, RectangleD bounds, out SizeD neededSpace )
    {
      bool success;
      bool dontLoopMore;
      bool reevaluateSizes;
      GroupLayouter.Control control = new GroupLayouter.Control();
      MinMax constraints = groupAreaResults.SizeLimits;

      do
      {
        dontLoopMore = false;

        if( !( success = this.PreLayout( control, groupLayoutable, groupArea, groupAreaResults, bounds, out neededSpace, parentList, context ) ) )
          break;

        reevaluateSizes = false;

        success = this.LayoutAssignBounds( control, groupLayoutable, groupArea, ref reevaluateSizes, ref neededSpace, parentList, context );

        dontLoopMore = success & reevaluateSizes;

        if( dontLoopMore )
        {
          if( !groupAreaResults.AreaUsedAsConstraints )
          {
            control.LayoutSizeLimits.ValidateIntegrity();
            groupAreaResults.SizeLimits.CopyFrom( control.LayoutSizeLimits );
          }
        }
      } while( dontLoopMore );

      // For keep-together groups, any leftover shortfall is posted. Success becomes the negation
      // of PostKeepTogetherResults, and neededSpace is converted to SizeF for that call.
      if( groupAreaResults.KeepTogether )
      {
        if( ( neededSpace.Width > 0.0 ) || ( neededSpace.Height > 0.0 ) )
        {
          success = !groupAreaResults.PostKeepTogetherResults( groupLayoutable, groupAreaResults.KeepTogether, null, (System.Drawing.SizeF)neededSpace, LayoutPhase.Layout, parentList, context );
        }
      }

      return success;
    }

    protected bool PreLayout( GroupLayouter.Control control, ILayoutable layoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, RectangleD bounds, out SizeD neededSpace, LayoutableCollection parentList, object context )
    {
      neededSpace = Limits.EmptySize;

      // Distribution runs only after triage succeeds. Otherwise the triage result and its
      // neededSpace are returned unchanged.
      bool success = this.LayoutTriage( control, layoutable, bounds, false, false, ref neededSpace, parentList, context );

      if( success )
      {
        success = this.LayoutDistributeSpace( control, layoutable, groupArea, groupAreaResults );
      }

      return success;
    }

    override protected void InitializeLayoutControlVariables( GroupLayouter.Control control )
    {
      // Along this axis the distributable space is the Control's vertical one. The layout limits
      // start from the group's stored limits and are then prepared with zero spacing.
      control.DistributableSpace = control.VerticalDistributableSpace;

      control.LayoutSizeLimits.CopyFrom( control.GroupResults.SizeLimits );
      this.SetupMergeableSizeLimits( control.LayoutSizeLimits, 0.0f );
    }

    /// <summary>
    /// Admits a child only if the remaining height covers its minimum height, and the remaining
    /// width is invalid or covers its minimum width. Admission charges minimum plus spacing to
    /// remainingSpace. The child is then sorted: fixed-height, zero-weight or useMin children get
    /// their minimum height at once. UseDefaultHeight children join the default-distribution list,
    /// and all others join the weighted list. A rejected child adds its shortfall to neededSpace.
    /// </summary>
    protected override bool LayoutTriageCore( ILayoutable layoutable, float spacing, bool useMin, ref SizeD remainingSpace, GroupLayouter.Control c, ref SizeD neededSpace, LayoutableCollection parentList, object context )
    {
      bool returnValue = true;
      GroupAreaResults groupAreaResults = c.GroupResults;

      Area area;
      Layouter layouter;
      AreaResults areaResults;
      MinMax minmax;
      SizeD layoutSize;

      area = layoutable.Area;
      layouter = area.Layouter;
      areaResults = layoutable.Results;

      minmax = areaResults.MinMax;

      layoutSize = areaResults.Bounds.Size;
      // Height is rebuilt from zero, while the width from the previous bounds is kept until it is
      // set to NaN below.
      layoutSize.Height = 0.0;

      // Spacing leaves the distributable space before the fit test, so a rejected child still
      // consumes its gap.
      c.DistributableSpace -= spacing;

      if( ( FloatingPoint.Compare( remainingSpace.Height, minmax.MinSize.Height ) >= 0 )
        && ( Limits.IsSizeInvalid( remainingSpace.Width ) || ( FloatingPoint.Compare( remainingSpace.Width, minmax.MinSize.Width ) >= 0 ) ) )
      {
        returnValue = true;

        remainingSpace.Height -= ( minmax.MinSize.Height + spacing );

        if( minmax.IsHeightFixed() || area.VerticalWeight <= 0.0 || useMin )
        {
          layoutSize.Height += minmax.MinSize.Height;
          c.DistributableSpace -= layoutSize.Height;
        }
        else if( area.UseDefaultHeight )
        {
          // NaN height marks the child as waiting for default distribution. Its adjustment is
          // zeroed, and the totals below feed that pass.
          layoutSize.Height = double.NaN;

          areaResults.Adjustment = 0.0;
          areaResults.RemainingSpace = double.NaN;

          c.DefaultDistributableSpace += minmax.DefaultSize.Height;
          c.DefaultMinWeight = Math.Min( c.DefaultMinWeight, area.VerticalWeight );
          c.DefaultMaxWeight = Math.Max( c.DefaultMaxWeight, area.VerticalWeight );
          c.DefaultTotalWeight += area.VerticalWeight;
          c.DefaultTotalMin += areaResults.MinMax.MinSize.Height;

          c.DefaultsToDistribute.Add( layoutable );
        }
        else
        {
          areaResults.RemainingSpace = double.NaN;

          c.MinWeight = Math.Min( c.MinWeight, area.VerticalWeight );
          c.MaxWeight = Math.Max( c.MaxWeight, area.VerticalWeight );
          c.TotalWeight += area.VerticalWeight;
          c.TotalMin += areaResults.MinMax.MinSize.Height;

          c.LayoutablesToDistribute.Add( layoutable );
        }

        // NaN width tells LayoutAssignBounds to give the child the full inner width.
        layoutSize.Width = double.NaN;
        areaResults.Bounds.Size = layoutSize;

        this.MergeSecondaryAxisSizeLimits( c.LayoutSizeLimits, minmax );
      }
      else
      {
        returnValue = false;
      }

      if( !returnValue )
      {
        // The shortfall only grows: with 40 remaining and a minimum of 55, the needed height
        // becomes at least 15. Width is checked only when the remaining width is a valid size.
        neededSpace.Height = Math.Max( minmax.MinSize.Height - remainingSpace.Height, neededSpace.Height );
        if( Limits.IsSizeValid( remainingSpace.Width ) )
          neededSpace.Width = Math.Max( minmax.MinSize.Width - remainingSpace.Width, neededSpace.Width );
      }

      return returnValue;
    }

    /// <summary>
    /// Shrinks default-height children to absorb spaceToClip. Each child's share is computed with
    /// the inverse weight weight - VerticalWeight, so with weight 10 a child of weight 3 is
    /// weighted 7. The share is added to its default height and snapped by its step rules. A child
    /// clamped at its min or max leaves the pool, and the pass restarts with the remainder
    /// re-divided. Returns the total clipped as a positive amount, and unassignedSpace is that
    /// amount minus spaceToClip.
    /// </summary>
    protected override double LayoutDistributeDefaultSpace( LayoutableCollection layoutables, double space, double spaceToClip, double weight, double inverseWeight, out double unassignedSpace )
    {
      int count, countMinusOne;
      double delta, deltaRemainder, localWeight, totalWeight, itemWeight, localSpace, localDelta, localPassDelta, height, height2, hdmin, hdmax, defaultSize, negativeDelta, positiveDelta;
      ILayoutable layoutable;
      Area area;
      AreaResults results;

      LayoutableCollection layoutablesBelowMinimum = new LayoutableCollection();
      LayoutableCollection layoutablesAboveMaximum = new LayoutableCollection();

      // Sorted by ascending minimum height. The passes walk the list from the end, so the largest
      // minimums are handled first.
      InsertionSort.Sort( layoutables, MinMaxAscendingOrder );

      deltaRemainder = -spaceToClip;

      totalWeight = inverseWeight;
      delta = 0.0;

      do
      {
        localSpace = deltaRemainder;
        localWeight = totalWeight;

        localDelta = 0.0;
        count = layoutables.Count;
        countMinusOne = count - 1;

        for( int i = countMinusOne; i >= 0; --i )
        {
          layoutable = layoutables[ i ];
          area = layoutable.Area;
          results = layoutable.Results;

          MinMax minmax = results.MinMax;
          hdmin = minmax.MinSize.Height;
          hdmax = minmax.MaxSize.Height;
          defaultSize = minmax.DefaultSize.Height;

          itemWeight = weight - area.VerticalWeight;
          height2 = results.Bounds.Height;
          localPassDelta = results.Adjustment;

          // A child whose weight equals the total would get zero inverse weight, so it falls back
          // to the full weight.
          if( itemWeight == 0.0 )
            itemWeight = weight;

          localPassDelta = ApplyWeightOnSpace( itemWeight, localWeight, localSpace );
          height = defaultSize + localPassDelta;
          height2 = defaultSize;

          // Snapping starts from the default height, using this pass's share as the requested
          // change. localPassDelta then becomes the change the step rules actually allow.
          double remainingSpace = area.VerticalStepRules.Snap( ref height2, localPassDelta, out negativeDelta, out positiveDelta, hdmin, hdmax );
          localPassDelta = height2 - defaultSize;

          results.RemainingSpace = remainingSpace;
          results.NegativeDelta = negativeDelta;
          results.PositiveDelta = positiveDelta;

          // The child wanted less than its minimum and was clamped to it. Its change is banked, it
          // leaves the pool with its weight, and i = -1 ends the pass so the next pass re-divides
          // the remainder.
          if( height < hdmin && height2 == hdmin )
          {
            delta += localPassDelta;

            results.RemainingSpace = ( height - height2 );

            layoutables.RemoveAt( i );
            layoutablesBelowMinimum.Add( layoutable );

            deltaRemainder -= localPassDelta;

            totalWeight -= itemWeight;

            i = -1;
          }
          else if( height > hdmax && height2 == hdmax )
          {
            delta += localPassDelta;

            results.RemainingSpace = ( height - height2 );

            layoutables.RemoveAt( i );
            count--;

            layoutablesAboveMaximum.Add( layoutable );

            // A child clamped at its maximum returns every min-clamped child to the pool. Their
            // banked adjustments and weights are undone, and they are re-inserted after the
            // remaining children before the pass restarts.
            i = layoutablesBelowMinimum.Count - 1;

            for( ; i >= 0; i-- )
            {
              layoutable = layoutablesBelowMinimum[ i ];

              deltaRemainder -= layoutable.Results.Adjustment;
              delta += layoutable.Results.Adjustment;
              totalWeight += layoutable.Area.VerticalWeight;

              layoutables.Insert( count, layoutable );
            }

            layoutablesBelowMinimum.Clear();

            deltaRemainder -= localPassDelta;
            totalWeight -= itemWeight;

            i = -1;
          }

          results.Bounds.Height = height2;
          results.Adjustment = localPassDelta;

          localDelta += localPassDelta;

        }

        // The clip is used up or overshot, so max-clamped children rejoin the pool with their
        // adjustments undone.
        if( deltaRemainder > -Zero )
        {
          for( int i = layoutablesAboveMaximum.Count - 1; i >= 0; --i )
          {
            layoutable = layoutablesAboveMaximum[ i ];
            deltaRemainder -= layoutable.Results.Adjustment;
            delta += layoutable.Results.Adjustment;
            totalWeight += layoutable.Area.VerticalWeight;
            layoutables.Add( layoutable );
          }

          layoutablesAboveMaximum.Clear();
        }
      } while( ( deltaRemainder <= -Zero ) && ( localSpace != deltaRemainder ) );

      // The total change is the banked deltas of the clamped children plus the last pass. It is
      // negated so the clipped amount comes back positive.
      delta = -( delta + localDelta );

      unassignedSpace = delta - spaceToClip;

      return delta;
    }

    /// <summary>
    /// Gives weighted children absolute heights from space. Each child's height is its
    /// ApplyWeightOnSpace share of the remainder, snapped by its step rules. A child clamped at its
    /// min or max is removed, its height is taken from the remainder and its weight from the
    /// divisor, and the pass restarts. For example, space 100 with one child clamped to a max of 30
    /// leaves 70 for the rest. Returns true when the remainder stays at or above Zero.
    /// </summary>
    protected override bool LayoutDistributeWeightedSpace( LayoutableCollection layoutables, double space, double weight, bool distributeClippedSpace, out double unassignedSpace )
    {
      int count, countMinusOne;
      double delta, deltaRemainder, localWeight, localSpace, localDelta, localPassDelta, height, height2, hdmin, hdmax, nd, pd;
      ILayoutable layoutable;
      AreaResults results;

      LayoutableCollection layoutablesBelowMinimum = new LayoutableCollection();
      LayoutableCollection layoutablesAboveMaximum = new LayoutableCollection();

      InsertionSort.Sort( layoutables, MinMaxAscendingOrder );

      deltaRemainder = space;
      

      localWeight = weight;
      delta = 0.0;

      do
      {
        localSpace = deltaRemainder;
        localWeight = weight;

        localDelta = 0.0;
        count = layoutables.Count;
        countMinusOne = count - 1;

        //This rule may seem false but the maximum height for the last processed element before we break
        //here should be the maximum. The loop continues as long as there is space to distribute and elements to distribute into.
        for( int i = countMinusOne; i >= 0; --i )
        {
          layoutable = layoutables[ i ];
          Area area = layoutable.Area;
          results = layoutable.Results;

          MinMax minmax = results.MinMax;
          hdmin = minmax.MinSize.Height;
          hdmax = minmax.MaxSize.Height;
          double layoutableWeight = area.VerticalWeight;

          height = results.Bounds.Height;

          // height keeps the raw share so it can be compared with the snapped height2 to detect
          // clamping.
          localPassDelta = height = height2 = ApplyWeightOnSpace( layoutableWeight, localWeight, localSpace );

          int steps;
          double remainingSpace = area.VerticalStepRules.Snap( ref height2, out nd, out pd, out steps, hdmin, hdmax );
          results.RemainingSpace = remainingSpace;
          results.NegativeDelta = nd;
          results.PositiveDelta = pd;

          if( height < hdmin && height2 == hdmin )
          {
            delta += height2;

            results.RemainingSpace = ( height - height2 );

            layoutables.RemoveAt( i );
            layoutablesBelowMinimum.Add( layoutable );

            deltaRemainder -= height2;
            // weight is a by-value parameter, so removing clamped weights only changes the divisor
            // for later passes.
            weight -= layoutableWeight;

            i = -1;
          }
          else if( height > hdmax && height2 == hdmax )
          {
            delta += height2;

            results.RemainingSpace = ( height - height2 );

            layoutables.RemoveAt( i );
            count--;

            layoutablesAboveMaximum.Add( layoutable );

            i = layoutablesBelowMinimum.Count - 1;

            for( ; i >= 0; i-- )
            {
              layoutable = layoutablesBelowMinimum[ i ];

              //it is reasonable to assume HERE that the "Bounds.Height" is the old height (the minimum)
              deltaRemainder += layoutable.Results.Bounds.Height;
              delta -= layoutable.Results.Bounds.Height;
              weight += layoutable.Area.VerticalWeight;

              layoutables.Insert( count, layoutable );
            }

            layoutablesBelowMinimum.Clear();

            deltaRemainder -= height2;
            weight -= layoutableWeight;

            i = -1;
          }

          results.Bounds.Height = height2;
          localDelta += height2;
        }

        // Min-clamped children over-consumed the space, so max-clamped children return with their
        // heights credited back and the space is re-divided.
        if( deltaRemainder < Zero )
        {
          for( int i = layoutablesAboveMaximum.Count - 1; i >= 0; --i )
          {
            layoutable = layoutablesAboveMaximum[ i ];
            deltaRemainder += layoutable.Results.Bounds.Height;
            delta -= layoutable.Results.Bounds.Height;
            weight += layoutable.Area.VerticalWeight;

            layoutables.Add( layoutable );
          }

          layoutablesAboveMaximum.Clear();
        }
      } while( ( deltaRemainder >= Zero ) && ( localSpace != deltaRemainder ) );

      bool returnValue = deltaRemainder >= Zero;

      delta = delta + localDelta;
      // The space not placed in any child. A negative value means the children took more than
      // space.
      unassignedSpace = space - delta;

      return returnValue;
    }

    /// <summary>
    /// Spends leftover space in whole steps. Each pass sorts children by remainder delta and, for
    /// every child with room (above its minimum when shrinking, below its maximum when growing),
    /// applies the next step delta recorded by the last Snap. For example, space -5 and a
    /// NegativeDelta of -3 shrink the child by 3 and leave -2. Returns the space still unspent.
    /// </summary>
    protected override double LayoutDistributeRemainingSpace( LayoutableCollection layoutables, double space, bool distributeAllSpace )
    {
      if( space == 0.0 )
        return space;

      int index, count;
      Area area;
      AreaResults results;
      MinMax minmax;
      double delta;
      bool adjusted;

      count = layoutables.Count;
      delta = space;

      do
      {
        adjusted = false;

        if( space < 0 )
          InsertionSort.Sort( (System.Collections.IList)layoutables, RemainderDeltaAscendingOrder );
        else
          InsertionSort.Sort( (System.Collections.IList)layoutables, RemainderDeltaDescendingOrder );

        for( index = 0; index < count; index++ )
        {
          ILayoutable layoutable = layoutables[ index ];
          area = layoutable.Area;
          results = layoutable.Results;

          minmax = results.MinMax;
          double nd = results.NegativeDelta;
          double pd = results.PositiveDelta;

          double availableSpace = results.Bounds.Height;

          if( ( space < 0.0 && availableSpace > minmax.MinSize.Height ) || ( space > 0.0 && availableSpace < minmax.MaxSize.Height ) )
          {
            double deltaValue;
            bool check;

            if( space < 0.0 )
            {
              // The remainder has crossed zero. Stopping here also clears distributeAllSpace,
              // which ends the outer loop.
              if( delta >= 0.0 )
              {
                distributeAllSpace = false;
                break;
              }

              deltaValue = nd;
              check = delta <= deltaValue;
            }
            else
            {
              if( delta <= 0.0 )
              {
                distributeAllSpace = false;
                break;
              }

              deltaValue = pd;
              check = delta >= deltaValue;
            }

            // The step would overshoot the remainder. Unless all space must be spent, the whole
            // pass stops here.
            if( !check && !distributeAllSpace )
              break;

            availableSpace += deltaValue;
            delta -= deltaValue;

            if( distributeAllSpace )
            {
              double remainingSpace;
              int steps;

              // When all space is spent, the new height must land exactly on a step boundary. Any
              // remainder from re-snapping throws InvalidOperationException, and the fresh step
              // deltas are stored for the next pass.
              remainingSpace = area.VerticalStepRules.Snap( ref availableSpace, out nd, out pd, out steps, minmax.MinSize.Height, minmax.MaxSize.Height );

              if( remainingSpace != (double)0 )
                throw new InvalidOperationException();

              results.RemainingSpace = remainingSpace;
              results.NegativeDelta = nd;
              results.PositiveDelta = pd;
            }

            results.Bounds.Height = availableSpace;
            adjusted = true;
          }
        }
      } while( distributeAllSpace && adjusted );

      return delta;
    }

    /// <summary>
    /// Walks the children in enumerator order and places each at a running location. The stack
    /// starts at the inner top edge, or the inner bottom edge when BottomToTop, and the footer is
    /// pinned to the opposite edge. Each child's layout result feeds neededSpace and
    /// control.LayoutSizeLimits. The first failing child stops the walk. On input cutOff asks for
    /// removal from the group on failure, and on output it reports that removal happened.
    /// </summary>
    protected virtual bool LayoutAssignBounds( GroupLayouter.Control control, ILayoutable groupLayoutable, GroupArea groupArea, ref bool cutOff, ref SizeD neededSpace, LayoutableCollection parentList, object context )
    {
      bool success;
      Layouter layouter;
      Area area;
      AreaResults areaResults;
      SizeLimits sizeLimits;
      PointD location;
      RectangleD bounds, areaBounds;
      IPositionedEnumerator spacingEnumerator;
      float verticalSpacingValue, currentSpacing;
      ILayoutable layoutable;
      double horizontalSize;
      bool isFirstLayoutableCutOff;
      bool useControlRectangle;

      isFirstLayoutableCutOff = cutOff;
      cutOff = false;

      bool topToBottom = ( !groupArea.BottomToTop );
      location = PointD.Empty;

      bounds = Limits.EmptyBounds;
      bounds.X = ( control.Rectangle.Left + control.Margins.Left );

      spacingEnumerator = null;
      currentSpacing = verticalSpacingValue = 0.0f;


      if( topToBottom )
      {
        // verticalSpacingValue is still 0 here, so the start is exactly the inner top edge, or the
        // inner bottom edge below.
        bounds.Y = ( control.Rectangle.Top + control.Margins.Top - verticalSpacingValue );
        location.X = control.Rectangle.Left + control.Margins.Left;
        location.Y = control.Rectangle.Top + control.Margins.Top - verticalSpacingValue;
      }
      else
      {
        bounds.Y = ( control.Rectangle.Bottom - control.Margins.Bottom + verticalSpacingValue );
        location.X = control.Rectangle.Left + control.Margins.Left;
        location.Y = control.Rectangle.Bottom - control.Margins.Bottom + verticalSpacingValue;
      }

      // Only the width of this size is used: the rectangle width minus left and right margins, for
      // example 200 - (10 + 15) = 175.
      horizontalSize = new SizeD( control.Rectangle.Width - ( control.Margins.Left + control.Margins.Right ), control.Rectangle.Height - ( control.Margins.Top + control.Margins.Bottom ) ).Width;

      success = true;

      GroupLayouter.LayoutableEnumerator enumerator = new GroupLayouter.LayoutableEnumerator( control.Layoutables, control.Header, control.Footer );
      enumerator.Reset();


      while( enumerator.MoveNext() )
      {
        layoutable = (ILayoutable)enumerator.Current;

        area = layoutable.Area;
        areaResults = layoutable.Results;
        sizeLimits = areaResults.SizeLimits;
        layouter = area.Layouter;

        areaBounds = areaResults.Bounds;

        // Non-auto-layout children are laid out over the whole control rectangle. They take no
        // spacing and do not advance the location.
        if( !AreaLayouter.IsAutoLayout( area, areaResults, out useControlRectangle ) )
        {
          bounds = control.Rectangle;
          layouter.Layout( context, layoutable, parentList, bounds );
          continue;
        }

        currentSpacing = GetSpacingValue( ref spacingEnumerator, ref verticalSpacingValue, groupArea, control.GroupResults, enumerator.HeaderFooter, layoutable, enumerator.Header, enumerator.Footer );

        // With HeaderFooter set, the footer's gap is dropped, so the pinned footer sits flush
        // against the edge.
        if( enumerator.HeaderFooter && ( layoutable == enumerator.Footer ) )
          currentSpacing = 0.0f;

        // Bottom-to-top stacking moves the location upward, so the gap becomes negative.
        if( !topToBottom )
          currentSpacing = -currentSpacing;

        // A NaN width left by triage becomes the inner width. It is snapped to the child's width
        // limits when secondary-axis step rules are enabled.
        if( Limits.IsSizeInvalid( areaBounds.Width ) )
        {
          double width;
          StepRuleCollection horizontalStepRules = area.HorizontalStepRules;

          width = horizontalSize;

          if( area.UseStepRuleOnSecondaryAxis && ( horizontalStepRules.Count > 0 ) )
            horizontalStepRules.Snap( ref width , sizeLimits.MinSize.Width, sizeLimits.MaxSize.Width );

          areaBounds.Width = width;
        }

        bounds.Width = areaBounds.Width;
        bounds.Height = areaBounds.Height;

        // The location advances by the gap even for the footer, although the footer's position is
        // computed separately below.
        location.Y += currentSpacing;

        if( layoutable != enumerator.Footer )
        {
          bounds.Location = location;

          // Bottom-up, the location is the child's bottom edge: a location of 500 and a height of
          // 40 give Y 460.
          if( !topToBottom )
            bounds.Y -= bounds.Height;
        }
        else if( topToBottom )
        {
          // Top-down, the footer's bottom is aligned to the inner bottom edge, offset by the
          // footer gap.
          bounds.Y = control.Rectangle.Bottom - control.Margins.Bottom + currentSpacing;
          bounds.Y -= bounds.Height;
        }
        else
        {
          bounds.Y = control.Rectangle.Top + control.Margins.Top - currentSpacing;
        }

        // The IsAutoLayout check can ask for the control rectangle, which replaces the computed
        // position and size.
        if( useControlRectangle )
          bounds = control.Rectangle;

        // A failing child either triggers removal from the group (when a cut-off was requested),
        // which also reports cutOff, or fails the layout. In both cases its needed space is folded
        // in and the walk stops.
        if( !layouter.Layout( context, layoutable, area, sizeLimits, parentList, bounds, out areaBounds ) )
        {
          if( isFirstLayoutableCutOff )
          {
            success = this.RemoveLayoutablesFromGroup( groupLayoutable, layoutable, -1, control.GroupResults.KeepTogether, control.GroupResults.AreaUsedAsConstraints, ref control.NeededSpace,
              control.GroupArea, control.GroupResults, ref control.Header, ref control.Footer, control.GroupResults.MinMax, LayoutPhase.Layout, parentList, context );

            cutOff = true;
          }
          else
          {
            success = false;
          }

          neededSpace.Width = Math.Max( areaResults.NeededSpace.Width, neededSpace.Width );
          neededSpace.Height = Math.Max( areaResults.NeededSpace.Height, neededSpace.Height );
          break;
        }

        if( ( areaResults.NeededSpace.Width > 0.0 ) || ( areaResults.NeededSpace.Height > 0.0 ) )
        {
          neededSpace.Width = Math.Max( areaResults.NeededSpace.Width, neededSpace.Width );
          neededSpace.Height = Math.Max( areaResults.NeededSpace.Height, neededSpace.Height );
        }

        // The gap is added as a positive amount in either direction, then the child's limits are
        // merged so the heights sum.
        control.LayoutSizeLimits.Add( (double)0, topToBottom ? currentSpacing : -currentSpacing );
        this.MergeSizeLimits( control.LayoutSizeLimits, sizeLimits );

        if( topToBottom )
        {
          // The footer sits at the edge and does not move the running location.
          if( layoutable != enumerator.Footer )
          {
            location.Y += bounds.Height;
          }
        }
        else
        {
          if( layoutable != enumerator.Footer )
          {
            location.Y -= bounds.Height;
          }
        }
      }

      return success;
    }

    #region MinMaxAscendingComparer class
    /// <summary>
    /// Orders by ascending minimum height, and breaks ties by descending maximum height. For two
    /// minimums of 10 with maximums 50 and 80, the one with 80 sorts first.
    /// </summary>
    protected class MinMaxAscendingComparer : System.Collections.IComparer
    {
      public int Compare( object x, object y )
      {
        ILayoutable xLayoutable = (ILayoutable)x;
        ILayoutable yLayoutable = (ILayoutable)y;
        int returnValue;

        AreaResults xResults = xLayoutable.Results;
        AreaResults yResults = yLayoutable.Results;

        MinMax xmm = xResults.MinMax;
        MinMax ymm = yResults.MinMax;

        returnValue = FloatingPoint.Compare( xmm.MinSize.Height, ymm.MinSize.Height );

        if( returnValue == 0 )
          returnValue = FloatingPoint.Compare( ymm.MaxSize.Height, xmm.MaxSize.Height );

        return returnValue;
      }
    } // class MinMaxAscendingComparer
    #endregion

    /// <summary>
    /// Shared comparer instance used by both weighted and default distribution sorts.
    /// </summary>
    protected static MinMaxAscendingComparer MinMaxAscendingOrder = new MinMaxAscendingComparer();
  }
}
