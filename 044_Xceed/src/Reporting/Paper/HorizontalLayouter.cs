/*
 * Measures and lays out a group's child areas side by side along the horizontal axis, adding child
 * widths while combining child heights. Measuring goes through AskChildrenSizeLimits, which walks
 * the children (header and footer included) against a shrinking width budget and picks a cutoff
 * child where space or the item limit runs out. Layout goes through LayoutAreas. PreLayout triages
 * the children into fixed, default-width and weighted lists held in a shared Control, then calls
 * LayoutDistributeSpace. The distribution overrides below set widths from weights, min/max limits
 * and step rules. LayoutAssignBounds then places each child at a running X position, mirrored for
 * right-to-left groups.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Collections.Generic;

using Xceed.Utils.Collections;
using Xceed.Reporting.Paper;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Horizontal counterpart of the group layouter: widths accumulate across children and heights
  /// are merged, so every override below treats Width as the primary axis and Height as the
  /// secondary one.
  /// </summary>
  internal class HorizontalLayouter : GroupLayouter, IHorizontalLayouter
  {
                    
    #region OVERRIDES
    /// <summary>
    /// Tells the shared GroupLayouter logic which axis this layouter drives.
    /// </summary>
    public override Axis ToAxis()
    {
      return Axis.Horizontal;
    }

    #region ASK MIN MAX
    protected override void ApplyAspect( object context, Axis axis, ILayoutable groupLayoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, SizeLimits constraints, LayoutableCollection parentList )
    {
      // The aspect pass only matters when the requested axis includes Horizontal; otherwise
      // nothing is laid out.
      if( ( axis & Axis.Horizontal ) != 0 )
      {
        SizeD spaceNeeded;
        // A fresh Control is used, so triage and distribution run on clean accumulators rather
        // than state left by an earlier layout.
        Control control = new Control();

        // Bounds start at the origin and take the largest size the constraints allow; the needed
        // space reported back is not used here.
        RectangleD bounds = new RectangleD( PointD.Empty, constraints.MaxSize );
        this.PreLayout( control, groupLayoutable, groupArea, groupAreaResults, bounds, out spaceNeeded, parentList, context );
      }
    }

    /// <summary>
    /// Returns the first child that does not fit (null if all fit), fills childrenSizeLimits with
    /// summed widths and merged heights, and reports the shortfall in spaceNeeded. In
    /// removed-children mode the walk continues past the cutoff, so the heights of all children are
    /// known while widths stop at the cutoff.
    /// </summary>
    protected override ILayoutable AskChildrenSizeLimits( object context, ILayoutable groupLayoutable, GroupArea groupArea, IEnumerable layoutables, GroupAreaResults groupAreaResults, SizeLimits childrenSizeLimits, SizeLimits constraints, IPositionedEnumerator maxItemsEnumerator, LayoutableCollection parentList, ref Axis aspectAxis, out int count, out SizeD spaceNeeded )
    {
      //NOTE the constraints.MaxSize is the sum of the measure on the axis of the previously processed children too
      //We add the measure only at the end.

      ILayoutable newCutoffPoint = null;
      // original_cutoffPoint, all_cutoffPoint_innersizelimits and
      // inRemovedChildren_realSpaceNeeded hold the state saved at the first cutoff; they are
      // filled by AskChildrenSizeLimitsResetControlVariables.
      ILayoutable original_cutoffPoint = null;
      // Holds the first auto-layout child seen; it becomes the cutoff if the saved limits later
      // turn out not to fit.
      ILayoutable prev_potentialCutoffPoint = null;
      SizeLimits all_cutoffPoint_innersizelimits = null;
      bool inRemovedChildren = false;
      SizeD inRemovedChildren_realSpaceNeeded = Limits.EmptySize;
      // Set when a child reported needed space in removed-children mode, so that the next child
      // becomes the cutoff point.
      bool maxItemsAppeared = false;
      spaceNeeded = Limits.EmptySize;

      // Snapshot of the incoming constraints; constraints itself is consumed as children take
      // width and is restored from this copy after a cutoff.
      SizeLimits originalConstraints = new SizeLimits( constraints );

      IPositionedEnumerator spacings = null;
      SizeD spacingSize = Limits.EmptySize;

      //if there is a max item index specified, will store it in the maxItemIndex variable
      int maxItemIndex;
      // maxItemsEnumerator yields one position; a value of -1 means no item limit, and the limit
      // test below only triggers for indexes of zero or more.
      if( maxItemsEnumerator != null )
      {
        maxItemsEnumerator.MoveNext();
        maxItemIndex = ( int )maxItemsEnumerator.Current;
      }
      else
      {
        maxItemIndex = -1;
      }

      float spacingValue = 0f;
      float spacingIndex = 0;


      //since we are accumulating the size limits we have to add a group size limit representing the consumption we
      //will have (mainly because of the spacing)
      this.SetupMergeableSizeLimits( childrenSizeLimits, spacingValue );

      // Reused for every child as a copy of the remaining constraints, so each child measures
      // against what is left after its predecessors.
      SizeLimits innerSizeLimits = new SizeLimits();
      bool result = false;
      // Stays true only if no child before the cutoff has a positive HorizontalWeight; then the
      // group's width is frozen to its minimum at the end.
      bool allFixedWidth = true;

      constraints.MaxSize += spacingSize;
      Axis newAspectAxis = aspectAxis;
      // Records whether the caller asked for the horizontal aspect; newAspectAxis is then cleared
      // and rebuilt from the children's own aspect axes.
      bool horizontalAspect = ( ( newAspectAxis & Axis.Horizontal ) != 0 );
      newAspectAxis = Axis.None;

      //if we are in vertical pagination, we MUST save the resulting SizeLimits because they might be cut after...
      //(as in we do not want the children around the cutoff point to know about the cut off).
      bool useRemovedChildrenSizeLimits = groupArea.UseRemovedChildrenSizeLimits && ( !horizontalAspect || !constraints.IsWidthFixed() );

      count = 0;

      {

        // The enumerator visits the header, body and footer children; HeaderFooter, Header and
        // Footer are read from it for spacing and for exempting header and footer from breaking.
        LayoutableEnumerator layoutableEnumerator = new LayoutableEnumerator( layoutables, groupArea.Header, groupArea.Footer );
        layoutableEnumerator.Reset();
        while( layoutableEnumerator.MoveNext() )
        {

          ILayoutable layoutable = ( ILayoutable )layoutableEnumerator.Current;
          count++;

          // count is incremented before the auto-layout test, so non-auto-layout children still
          // count toward the item limit.
          Area unclippedArea = layoutable.Area;
          AreaResults results = layoutable.Results;
          Layouter layouter = unclippedArea.Layouter;

          //only auto layoutable areas are used to get the min max
          if( !AreaLayouter.IsAutoLayout( unclippedArea ) )
          {
            // Non-auto-layout children are measured against the original constraints but add
            // nothing to the group's width, aspect or cutoff.
            layouter.AskMinMax( context, layoutable, originalConstraints, parentList, out spaceNeeded );
            continue;
          }

          // Only the first auto-layout child is stored here.
          if( prev_potentialCutoffPoint == null )
            prev_potentialCutoffPoint = layoutable;

          //we are processing the constraining Max Item append
          if( maxItemIndex >= 0 && count > maxItemIndex )
          {

            //hip!
            newCutoffPoint = layoutable;


            //if we do not use the "RemovedChildrenSizeLimits", we are done
            if( !useRemovedChildrenSizeLimits )
              break;

            // Example: with maxItemIndex 3, the fourth counted child becomes the cutoff. Without
            // removed-children mode the walk stops; otherwise state is saved once and the
            // constraints are restored so the remaining children can still be measured.
            this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren/*0*/,
                                                             ref inRemovedChildren_realSpaceNeeded/*1*/,
                                                             ref spaceNeeded/*1*/,
                                                             ref original_cutoffPoint/*0*/,
                                                             ref newCutoffPoint/*0*/,
                                                             ref all_cutoffPoint_innersizelimits/*0*/,
                                                             childrenSizeLimits,
                                                             constraints,
                                                             originalConstraints );
          }

          //the previous area needed more space: this one becomes the cutoff point
          if( maxItemsAppeared )
          {
            //hip
            newCutoffPoint = layoutable; //because we had already finish with the spacings

            // The saved cutoff is kept only the first time, so later overflows in removed-children
            // mode do not move it.
            if( original_cutoffPoint == null )
              original_cutoffPoint = layoutable;

            maxItemsAppeared = false;
          }

          // Spacing comes from the group's spacing list or its header and footer spacing, advanced
          // per child by spacings and spacingIndex.
          spacingValue = this.GetSpacingValue( ref spacings, ref spacingIndex, groupArea, groupAreaResults, layoutableEnumerator.HeaderFooter, layoutable, layoutableEnumerator.Header, layoutableEnumerator.Footer );

          //we abort when there is no available space (instead of when we cannot fit our minimum because  there might be elements more efficient to cut off)

          if( constraints.MaxSize.Width < 0 || constraints.MaxSize.Height < 0 )
          {
            // A negative remaining maximum is the overdraft, so it is reported as a positive
            // needed size; for example MaxSize.Width -20 gives spaceNeeded.Width 20.
            spaceNeeded.Width = -constraints.MaxSize.Width;
            spaceNeeded.Height = -constraints.MaxSize.Height;

            //hip!
            newCutoffPoint = layoutable;

            //if we do not use the "RemovedChildrenSizeLimits", we are done
            if( !useRemovedChildrenSizeLimits )
              break;

            this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren/*0*/,
                                                             ref inRemovedChildren_realSpaceNeeded/*1*/,
                                                             ref spaceNeeded/*1*/,
                                                             ref original_cutoffPoint/*0*/,
                                                             ref newCutoffPoint/*0*/,
                                                             ref all_cutoffPoint_innersizelimits/*0*/,
                                                             childrenSizeLimits,
                                                             constraints,
                                                             originalConstraints );
          }

          //take out the current spacing
          spacingSize.Width = spacingValue;
          // Spacing before this child is charged to the width budget first; clamping MinSize keeps
          // the constraints consistent (min no larger than max).
          constraints.MaxSize.Width -= spacingSize.Width;

          //if the min is bigger than the max, the min is brought down to the max
          if( constraints.MinSize.Width > constraints.MaxSize.Width )
            constraints.MinSize.Width = constraints.MaxSize.Width;

          //we abort when there is no available space (instead of when we cannot fit our minimum because  there might be elements more efficient to cut off)
          if( constraints.MaxSize.Width < 0 )
          {
            spaceNeeded.Width = -constraints.MaxSize.Width;
            spaceNeeded.Height = -constraints.MaxSize.Height;

            //hip!
            newCutoffPoint = layoutable;

            //if we do not use the "RemovedChildrenSizeLimits", we are done
            if( !useRemovedChildrenSizeLimits )
              break;

            this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren/*0*/,
                                                             ref inRemovedChildren_realSpaceNeeded/*1*/,
                                                             ref spaceNeeded/*1*/,
                                                             ref original_cutoffPoint/*0*/,
                                                             ref newCutoffPoint/*0*/,
                                                             ref all_cutoffPoint_innersizelimits/*0*/,
                                                             childrenSizeLimits,
                                                             constraints,
                                                             originalConstraints );
          }

          // Only children before the cutoff decide whether the whole group keeps a fixed width.
          if( !inRemovedChildren && unclippedArea.HorizontalWeight > 0 )
            allFixedWidth = false;


          // When width is a fixed horizontal aspect, the child is measured at the width it already
          // has in its bounds rather than against the remaining budget.
          innerSizeLimits.CopyFrom( constraints );
          if( horizontalAspect && constraints.IsWidthFixed() )
            innerSizeLimits.FixedWidth = results.Bounds.Width;
          // The child stores its MinMax in results; areaResult false means it could not be
          // measured within innerSizeLimits.
          bool areaResult = layouter.AskMinMax( context, layoutable, innerSizeLimits, parentList, out spaceNeeded );

          MinMax minMax = results.MinMax;
          // Example: remaining max width 300 and a child minimum of 120 leave 180 for the
          // following children.
          this.ApplySizeLimitsOnConstraints( constraints, minMax );

          // Both branches merge the child's spacing and MinMax into the group; a failing child is
          // merged as well, after it has been marked as the cutoff.
          if( areaResult )
          {
            //add the new size limits to our group 
            childrenSizeLimits.Add( spacingSize );
            this.MergeSizeLimits( childrenSizeLimits, minMax );
            result = true;
            newAspectAxis |= results.AspectAxis;
          }
          else
          {

            //hip!
            newCutoffPoint = layoutable;

            //if we do not use the "RemovedChildrenSizeLimits", we are done
            if( !useRemovedChildrenSizeLimits )
              break;

            // After saving state at the cutoff, this failing child's limits are still merged so
            // the secondary-axis merge at the end sees every child.
            this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren/*0*/,
                                                             ref inRemovedChildren_realSpaceNeeded/*1*/,
                                                             ref spaceNeeded/*1*/,
                                                             ref original_cutoffPoint/*0*/,
                                                             ref newCutoffPoint/*0*/,
                                                             ref all_cutoffPoint_innersizelimits/*0*/,
                                                             childrenSizeLimits,
                                                             constraints,
                                                             originalConstraints );

            //add the new size limits to our group 
            childrenSizeLimits.Add( spacingSize );
            this.MergeSizeLimits( childrenSizeLimits, minMax );
            result = true;
            newAspectAxis |= results.AspectAxis;
          }

          // A child that measured but still needs space ends the walk, except for the header or
          // footer, which do not break the loop when removed-children mode is off.
          if( spaceNeeded.Width > 0 || spaceNeeded.Height > 0 )
          {
            if( useRemovedChildrenSizeLimits )
            {
              // The cutoff moves to the next child through maxItemsAppeared, because this one's
              // own limits were already merged.
              maxItemsAppeared = true;
              this.AskChildrenSizeLimitsResetControlVariables( ref inRemovedChildren/*0*/,
                                                               ref inRemovedChildren_realSpaceNeeded/*1*/,
                                                               ref spaceNeeded/*1*/,
                                                               ref original_cutoffPoint/*0*/,
                                                               ref newCutoffPoint/*0*/,
                                                               ref all_cutoffPoint_innersizelimits/*0*/,
                                                               childrenSizeLimits,
                                                               constraints,
                                                               originalConstraints );
            }
            else if( ( layoutable != layoutableEnumerator.Header ) && ( layoutable != layoutableEnumerator.Footer ) )
              break;
          }

        }
      }


      //we must ajust the width of the resulting MinMax to its mimino width   This is mainly to force Fixed Width Rendering
      if( result )
      {
        // If every child is unweighted, nothing can stretch, so the group's width is fixed at the
        // sum of the children's minimum widths.
        if( allFixedWidth )
          childrenSizeLimits.FixedWidth = childrenSizeLimits.MinSize.Width;
      }




      //there was a cutoff
      if( groupAreaResults.RemovedChildrenSizeLimitsUsed = inRemovedChildren )
      {
        // The enclosing test also stores inRemovedChildren into RemovedChildrenSizeLimitsUsed.
        // Heights from all children are merged into the limits saved at the cutoff, and those
        // merged limits replace the full-width result.
        this.MergeSecondaryAxisSizeLimits( all_cutoffPoint_innersizelimits, childrenSizeLimits );

        //the point where we stard loosing the remaining children
        childrenSizeLimits.CopyFrom( all_cutoffPoint_innersizelimits );

        //the total space of everything up to the cutoff
        spaceNeeded = inRemovedChildren_realSpaceNeeded;
        // The cutoff reported to the caller is the first one found, not any later overflow met
        // while measuring the removed children.
        newCutoffPoint = original_cutoffPoint;

        //this is for special case where the removed size limits reports an ok but there are not enough bounds (such as on a trigger at the top of the page)
        //and so there is a cutoffpoint that was previously false but will be now true
        if( !childrenSizeLimits.DoesFit( originalConstraints, out inRemovedChildren_realSpaceNeeded ) )
          newCutoffPoint = prev_potentialCutoffPoint;

        // The needed height is the larger of the shortfall saved at the cutoff and the shortfall
        // DoesFit reports against the original constraints.
        spaceNeeded.Height = ( inRemovedChildren_realSpaceNeeded.Height > spaceNeeded.Height ) ? inRemovedChildren_realSpaceNeeded.Height : spaceNeeded.Height;
      }

      //must return the on the needed aspects of the calculations (the unneded aspects are, for instance, the width that is not used anymore in a vertical pilar mode)
      aspectAxis = newAspectAxis;

      // aspectAxis now holds only the axes the measured children reported, combined with OR.
      return newCutoffPoint;

    }

    //We do not want to call the "VerticalLayouter.AskChildrenSizeLimitsResetControlVariables"

    private void AskChildrenSizeLimitsResetControlVariables( ref bool inRemovedChildren,         /*0*/
                                                             ref SizeD realSpaceNeeded,          /*1*/
                                                             ref SizeD spaceNeeded,          /*1*/
                                                             ref ILayoutable realCutoffPoint,    /*0*/
                                                             ref ILayoutable cutoffPoint,        /*0*/
                                                             ref SizeLimits realInnerSizeLimits, /*0*/
                                                             SizeLimits innerSizeLimits,
                                                             SizeLimits constraints,
                                                             SizeLimits originalConstraints )
    {

      //when not in "removed children", all the values must be backup to their top
      if( !inRemovedChildren )
      {
        // On the first call only, the current spaceNeeded, cutoff and accumulated limits are
        // saved; later calls just reset the working values.
        if( realInnerSizeLimits == null )
          realInnerSizeLimits = new SizeLimits();

        realSpaceNeeded = spaceNeeded;
        realCutoffPoint = cutoffPoint;
        realInnerSizeLimits.CopyFrom( innerSizeLimits );

        inRemovedChildren = true;
      }

      //reset the variables to zero
      spaceNeeded = Limits.EmptySize;
      // Clearing the working cutoff and restoring the full constraints lets the children after the
      // cutoff be measured as if they started fresh.
      cutoffPoint = null;

      //restore constraints
      constraints.CopyFrom( originalConstraints );
    }

    /// <summary>
    /// The child's minimum width, not its maximum, is subtracted from the remaining width, so later
    /// children are offered as much width as possible.
    /// </summary>
    protected override void ApplySizeLimitsOnConstraints( SizeLimits constraints, MinMax minmax )
    {
      constraints.MaxSize.Width -= minmax.MinSize.Width; //should'nt be max since we want this exact size when possible
      if( constraints.MinSize.Width > constraints.MaxSize.Width )
        constraints.MinSize.Width = constraints.MaxSize.Width;
    }

    //Since we are also going to accumulate spacing (we consider them as a fixed size), we must consider them as mergeable children
    protected void SetupMergeableSizeLimits( SizeLimits sizeLimits, float initialSpacing )
    {
      // Pre-charges the accumulated limits with the negative initial spacing on the width values,
      // so the first child's spacing added later cancels out.
      sizeLimits.Add( -initialSpacing, 0, -initialSpacing, double.PositiveInfinity, -initialSpacing, 0 );

      // Minimum and default heights are reset to zero before the children's heights are merged
      // into them.
      sizeLimits.MinSize.Height = 0;
      sizeLimits.DefaultSize.Height = 0;
    }

    /// <summary>
    /// Children sit side by side, so widths add (for example minimum widths 50 and 70 give 120),
    /// while heights are combined through the shared MergeMin, MergeMax and MergeDefault rules.
    /// </summary>
    protected override void MergeSizeLimits( MinMax target, MinMax source )
    {
      target.MinSize.Width += source.MinSize.Width;
      target.DefaultSize.Width += source.DefaultSize.Width;
      target.MaxSize.Width += source.MaxSize.Width;

      target.MinSize.Height = MergeMin( target.MinSize.Height, source.MinSize.Height );
      target.MaxSize.Height = MergeMax( target.MaxSize.Height, source.MaxSize.Height );
      target.DefaultSize.Height = MergeDefault( target.DefaultSize.Height, source.DefaultSize.Height );
    }

    /// <summary>
    /// Merges heights only; used during triage and at a cutoff, where widths are handled
    /// separately.
    /// </summary>
    protected void MergeSecondaryAxisSizeLimits( MinMax target, MinMax source )
    {
      target.MinSize.Height = MergeMin( target.MinSize.Height, source.MinSize.Height );
      target.MaxSize.Height = MergeMax( target.MaxSize.Height, source.MaxSize.Height );
      target.DefaultSize.Height = MergeDefault( target.DefaultSize.Height, source.DefaultSize.Height );
    }
    #endregion ASK MIN MAX

    #region SPACING
    protected override IPositionedEnumerator GetPositionedSpacing( GroupArea groupArea, GroupAreaResults groupAreaResults )
    {
      return this.GetPositionedSpacing( groupArea.HorizontalSpacing, groupAreaResults.SpacingPosition );
    }

    protected override IPositionedEnumerator GetPositionedSpacing( SpacingList spacing, IListPosition position )
    {
      // A group without explicit horizontal spacing falls back to a spacing list converted from
      // the same value GetDefaultSpacingValue returns.
      if( spacing == null )
      {
        spacing = ( SpacingList )8f;
      }

      return spacing.GetEnumerator( position );
    }

    /// <summary>
    /// Header and footer spacing come from separate horizontal properties of the group.
    /// </summary>
    protected override float GetHeaderSpacingValue( GroupArea groupArea )
    {
      return groupArea.HeaderHorizontalSpacing;
    }

    protected override float GetFooterSpacingValue( GroupArea groupArea )
    {
      return groupArea.FooterHorizontalSpacing;
    }

    protected override float GetDefaultSpacingValue()
    {
      return 8;
    }

    #endregion SPACING

    #region LAYOUT
    /// <summary>
    /// Runs triage and distribution, then assigns bounds; the pass repeats while bounds assignment
    /// succeeds and reports a cutoff, so a group that dropped children is triaged again with fewer
    /// of them.
    /// </summary>
    protected override bool LayoutAreas( object context, ILayoutable groupLayoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, LayoutableCollection parentList, RectangleD physicalBounds, RectangleD bounds, out SizeD neededSpace )
    {

      bool ok, optimalConstraintFulfillable, neededSpaceIsCutoff;

      Control control = new Control();

      do
      {
        optimalConstraintFulfillable = false;
        // PreLayout failure leaves neededSpace from triage and skips bounds assignment.
        ok = this.PreLayout( control, groupLayoutable, groupArea, groupAreaResults, bounds, out neededSpace, parentList, context );

        //not ok != undo the layout
        if( !ok )
          break;

        // The flag is reset before each pass; LayoutAssignBounds raises it only when it removed
        // children from the group.
        neededSpaceIsCutoff = false;
        ok = this.LayoutAssignBounds( control, groupLayoutable, groupArea, ref neededSpaceIsCutoff, ref neededSpace, parentList, context );

        //if needed space is cutoff, the control.LayoutSizeLimits must be changed to reflect the removed items from the group
        optimalConstraintFulfillable = ok & neededSpaceIsCutoff;

        //if a layout was successfull and we are the true owner of the groupArea we flag our want to keep the results so that they are not
        //redundantly processed - in the beginning of LayoutAreas method
        if( optimalConstraintFulfillable && !groupAreaResults.AreaUsedAsConstraints )
        {
          // The layout's size limits are validated and kept as the group's limits only when this
          // group is not used as constraints by another area.
          control.LayoutSizeLimits.ValidateIntegrity();
          groupAreaResults.SizeLimits.CopyFrom( control.LayoutSizeLimits );
        }
      }
      while( optimalConstraintFulfillable );

      //precess the "keep together" 
      if( groupAreaResults.KeepTogether )
      {
        // With keep-together on, leftover needed space is sent to PostKeepTogetherResults, and its
        // true result turns this layout into a failure.
        if( ( neededSpace.Width > 0 ) || ( neededSpace.Height > 0 ) )
          ok = !groupAreaResults.PostKeepTogetherResults( groupLayoutable, groupAreaResults.KeepTogether, null, ( SizeF )neededSpace, LayoutPhase.Layout, parentList, context );
      }


      return ok;
    }

    /// <summary>
    /// Triage must succeed before distribution runs, because distribution works on the lists triage
    /// filled in control.
    /// </summary>
    protected bool PreLayout( Control control, ILayoutable layoutable, GroupArea groupArea, GroupAreaResults groupAreaResults, RectangleD bounds, out SizeD neededSpace, LayoutableCollection parentList, object context )
    {
      neededSpace = Limits.EmptySize;

      bool ok = this.LayoutTriage( control, layoutable, bounds, false, false, ref neededSpace, parentList, context );

      if( ok )
        ok = this.LayoutDistributeSpace( control, layoutable, groupArea, groupAreaResults );

      return ok;
    }

    /// <summary>
    /// The Control's distributable space starts from the horizontal distributable space, and its
    /// layout limits start as a copy of the group's limits with heights reset for merging.
    /// </summary>
    protected override void InitializeLayoutControlVariables( Control control )
    {
      control.DistributableSpace = control.HorizontalDistributableSpace;
      control.LayoutSizeLimits.CopyFrom( control.GroupResults.SizeLimits );
      this.SetupMergeableSizeLimits( control.LayoutSizeLimits, 0 );
    }

    #region LAYOUT TRIAGE
    /// <summary>
    /// Accepts a child when its minimum width (and minimum height, unless the remaining height is
    /// unset) fits the remaining space, then sorts it into fixed, default-width or weighted
    /// distribution. A rejected child raises neededSpace to its shortfall.
    /// </summary>
    protected override bool LayoutTriageCore( ILayoutable layoutable, float spacing, bool useMin, ref SizeD remainingSpace, Control c, ref SizeD neededSpace, LayoutableCollection parentList, object context )
    {

      bool result = true;

      Area area = layoutable.Area;
      AreaResults results = layoutable.Results;
      MinMax minMax = results.MinMax;
      SizeD bounds = results.Bounds.Size;
      // Width restarts at zero and is either set to the minimum below or left for distribution.
      bounds.Width = 0;

      // The spacing is taken from the distributable space whether or not the child fits.
      c.DistributableSpace -= spacing;

      //horizontal space checks
      if( FloatingPoint.Compare( remainingSpace.Width, minMax.MinSize.Width ) >= 0 )
      {
        //vertical space checks
        if( Limits.IsSizeInvalid( remainingSpace.Height ) || ( FloatingPoint.Compare( remainingSpace.Height, minMax.MinSize.Height ) >= 0 ) )
        {
          result = true;

          // Each accepted child reserves its minimum width plus its spacing, so the following
          // children are checked against what is left.
          remainingSpace.Width -= ( minMax.MinSize.Width + spacing );

          // Children with a fixed width, no weight, or when only minimums are used, get exactly
          // their minimum width and take no part in weighted distribution.
          if( minMax.IsWidthFixed() || ( area.HorizontalWeight <= 0 ) || useMin )
          {
            bounds.Width += minMax.MinSize.Width;
            c.DistributableSpace -= bounds.Width;
          }
          else if( area.UseDefaultWidth )
          {
            // Default-width children get a NaN width and feed the default totals and weight range,
            // to be sized from their default width later.
            bounds.Width = double.NaN;
            results.Adjustment = 0;
            results.RemainingSpace = double.NaN;

            c.DefaultDistributableSpace += minMax.DefaultSize.Width;
            c.DefaultMinWeight = Math.Min( c.DefaultMinWeight, area.HorizontalWeight );
            c.DefaultMaxWeight = Math.Max( c.DefaultMaxWeight, area.HorizontalWeight );
            c.DefaultTotalWeight += area.HorizontalWeight;
            c.DefaultTotalMin += results.MinMax.MinSize.Width;
            c.DefaultsToDistribute.Add( layoutable );
          }
          else
          {
            // Weighted children feed the weight range, total weight and total minimum used to
            // share the distributable space.
            results.RemainingSpace = double.NaN;

            c.MinWeight = Math.Min( c.MinWeight, area.HorizontalWeight );
            c.MaxWeight = Math.Max( c.MaxWeight, area.HorizontalWeight );
            c.TotalWeight += area.HorizontalWeight;
            c.TotalMin += results.MinMax.MinSize.Width;
            c.LayoutablesToDistribute.Add( layoutable );
          }

          // Height is left as NaN; LayoutAssignBounds later replaces an invalid height with the
          // available height.
          bounds.Height = double.NaN;
          results.Bounds.Size = bounds;
          this.MergeSecondaryAxisSizeLimits( c.LayoutSizeLimits, minMax );
        }
        else
        {
          result = false;
        }
      }
      else
      {
        result = false;
      }

      if( !result )
      {
        // Example: 40 remaining against a minimum width of 100 gives a needed width of 60;
        // Math.Max keeps the largest shortfall over all children.
        neededSpace.Width = Math.Max( minMax.MinSize.Width - remainingSpace.Width, neededSpace.Width );
        if( Limits.IsSizeValid( remainingSpace.Height ) )
          neededSpace.Height = Math.Max( minMax.MinSize.Height - remainingSpace.Height, neededSpace.Height );
      }

      return result;
    }
    #endregion LAYOUT TRIAGE

    #region DISTRIBUTION
    /// <summary>
    /// Shared by both distribution methods to sort children before each pass.
    /// </summary>
    protected static MinMaxAscendingComparer MinMaxAscendingOrder = new MinMaxAscendingComparer();

    protected class MinMaxAscendingComparer : IComparer
    {
      /// <summary>
      /// Orders by minimum width ascending; on a tie the larger maximum width comes first.
      /// Distribution walks the list from the end, so the widest minimums are handled first.
      /// </summary>
      public int Compare( object x, Object y )
      {
        int compareValue;
        ILayoutable xLayoutable = ( ILayoutable )x;
        ILayoutable yLayoutable = ( ILayoutable )y;

        AreaResults xResults = xLayoutable.Results;
        AreaResults yResults = yLayoutable.Results;

        MinMax xMinMax = xResults.MinMax;
        MinMax yMinMax = yResults.MinMax;

        compareValue = FloatingPoint.Compare( xMinMax.MinSize.Width, yMinMax.MinSize.Width );
        if( compareValue == 0 )
        {
          compareValue = FloatingPoint.Compare( yMinMax.MaxSize.Width, xMinMax.MaxSize.Width );
        }

        return compareValue;
      }
    }

    /// <summary>
    /// Shrinks default-width children from their default widths by spaceToClip, weighting inversely
    /// so heavier areas lose less. Children clamped at their minimum or maximum leave the pool and
    /// the pass restarts. Returns the positive amount clipped, with the shortfall against
    /// spaceToClip in unassignedSpace.
    /// </summary>
    protected override double LayoutDistributeDefaultSpace( LayoutableCollection layoutables, double space, double spaceToClip, double weight, double inverseWeight, out double unassignedSpace )
    {

      int index, count;
      double stepSize, overflow, unusedStepSpace, totalSpaceUsed, passSpaceUsed, deltaSpace, deltaWeight, areaWeight, newTotalSize, defaultSize, min, max, step, negativeDelta, positiveDelta;
      ILayoutable layoutable;
      Area area;
      AreaResults areaResults;

      LayoutableCollection minLayoutables = new LayoutableCollection();
      LayoutableCollection maxLayoutables = new LayoutableCollection();

      //sort in ascending order to achieve a better distribution
      InsertionSort.Sort( layoutables, HorizontalLayouter.MinMaxAscendingOrder );

      // deltaSpace starts as the negative amount still to remove and rises toward zero as clamped
      // children absorb their share.
      deltaSpace = -spaceToClip;
      deltaWeight = inverseWeight;
      totalSpaceUsed = 0;

      // Passes repeat while space is still left to clip and the last pass changed deltaSpace; a
      // pass that changes nothing ends the loop.
      do
      {
        stepSize = deltaSpace;
        unusedStepSpace = deltaWeight;
        passSpaceUsed = 0;
        count = layoutables.Count;

        {

          // Walks from the end of the sorted list, so children with the largest minimum widths are
          // handled first.
          index = count - 1;
          while( index >= 0 )
          {
            layoutable = layoutables[ index ];
            area = layoutable.Area;
            areaResults = layoutable.Results;
            MinMax minmax = areaResults.MinMax;

            min = minmax.MinSize.Width;
            max = minmax.MaxSize.Width;
            defaultSize = minmax.DefaultSize.Width;
            // Inverse weighting: an area's share uses the total weight minus its own weight,
            // falling back to the full weight when that would be zero.
            areaWeight = weight - area.HorizontalWeight;

            if( areaWeight == 0 )
              areaWeight = weight;

            // The weighted step is snapped from the default width by the area's step rules within
            // min and max; step then becomes the snapped change actually applied.
            step = this.ApplyWeightOnSpace( areaWeight, unusedStepSpace, stepSize );
            newTotalSize = defaultSize + step;

            overflow = defaultSize;
            double moduloSpace = area.HorizontalStepRules.Snap( ref overflow, step, out negativeDelta, out positiveDelta, min, max );
            // The snap also gives the leftover modulo space and the smallest negative and positive
            // moves, which LayoutDistributeRemainingSpace uses later.
            step = overflow - defaultSize;


            areaResults.RemainingSpace = moduloSpace;
            areaResults.NegativeDelta = negativeDelta;
            areaResults.PositiveDelta = positiveDelta;

            // A child pushed below its minimum and clamped there is fixed: its step is taken out
            // of the budget and weight, and the pass restarts with one child fewer.
            if( ( newTotalSize < minmax.MinSize.Width ) && ( overflow == minmax.MinSize.Width ) )
            {
              totalSpaceUsed += step;
              areaResults.RemainingSpace = ( newTotalSize - overflow );

              //allocate all the remaining sizes to the min list
              layoutables.RemoveAt( index );
              minLayoutables.Add( layoutable );
              deltaSpace -= step;
              deltaWeight -= areaWeight;

              // Setting index to -1 together with the index-- below ends the inner loop, so the
              // pass restarts with the shrunken list.
              index = -1;

            }
            else if( ( newTotalSize > minmax.MaxSize.Width ) && ( overflow == minmax.MaxSize.Width ) )
            {

              // A child clamped at its maximum leaves the pool and every child parked at its
              // minimum returns, its earlier adjustment added back, so the remaining space is
              // shared again.
              totalSpaceUsed += step;
              areaResults.RemainingSpace = ( newTotalSize - overflow );

              //allocate all the remaining sizes to the max list
              layoutables.RemoveAt( index );
              count--;

              maxLayoutables.Add( layoutable );

              //all the previous min layoutables must be returned to the pool 
              index = minLayoutables.Count - 1;
              while( index >= 0 )
              {
                layoutable = minLayoutables[ index ];
                // The min list is emptied in this step, so it only ever holds children clamped
                // since the last maximum clamp.
                deltaSpace -= layoutable.Results.Adjustment;
                totalSpaceUsed += layoutable.Results.Adjustment;
                deltaWeight += layoutable.Area.HorizontalWeight;
                layoutables.Insert( count, layoutable );
                index--;
              }
              minLayoutables.Clear();

              deltaSpace -= step;
              deltaWeight -= areaWeight;

              index = -1;
            }

            areaResults.Bounds.Width = overflow;
            areaResults.Adjustment = step;

            passSpaceUsed += step;
            index--;
          }

          // Once nearly all space has been clipped, children parked at their maximum return to the
          // pool with their adjustments, so the next pass can spread any leftover across all of
          // them.
          if( deltaSpace > -GroupLayouter.Zero )
          {

            index = maxLayoutables.Count - 1;
            while( index >= 0 )
            {
              layoutable = maxLayoutables[ index ];

              deltaSpace -= layoutable.Results.Adjustment;
              totalSpaceUsed += layoutable.Results.Adjustment;
              deltaWeight += layoutable.Area.HorizontalWeight;
              layoutables.Add( layoutable );
              index--;
            }

            //never forget!
            maxLayoutables.Clear();
          }
        }
      }
      while( !( deltaSpace > -GroupLayouter.Zero ) && stepSize != deltaSpace );

      // Only the last pass's steps are added to the clamped totals; the sign is flipped so the
      // clipped amount comes back positive.
      totalSpaceUsed = -( totalSpaceUsed + passSpaceUsed );
      unassignedSpace = ( totalSpaceUsed - spaceToClip );

      return totalSpaceUsed;
    }

    /// <summary>
    /// Shares space among weighted children in proportion to their HorizontalWeight, clamping at
    /// min and max with the same restart scheme as the default-space distribution. Returns true
    /// when the space was not overspent and puts what was left unshared in unassignedSpace.
    /// </summary>
    protected override bool LayoutDistributeWeightedSpace( LayoutableCollection layoutables, double space, double weight, bool distributeClippedSpace, out double unassignedSpace )
    {

      int index, count, snapMode;
      double stepSize, overflow, unusedStepSpace, totalSpaceUsed, passSpaceUsed, deltaSpace, deltaWeight, newTotalSize, min, max, step, negativeDelta, positiveDelta;
      ILayoutable layoutable;
      AreaResults areaResults;

      LayoutableCollection minLayoutables = new LayoutableCollection();
      LayoutableCollection maxLayoutables = new LayoutableCollection();

      //sort in ascending order to achieve a better distribution
      InsertionSort.Sort( layoutables, HorizontalLayouter.MinMaxAscendingOrder );

      // Here deltaSpace starts as the full positive space and falls as clamped children take their
      // widths.
      deltaSpace = space;
      deltaWeight = weight;
      totalSpaceUsed = 0;

      do
      {
        stepSize = deltaSpace;
        unusedStepSpace = deltaWeight;
        passSpaceUsed = 0;
        count = layoutables.Count;

        {
          index = count - 1;
          while( index >= 0 )
          {
            layoutable = layoutables[ index ];
            Area area = layoutable.Area;
            areaResults = layoutable.Results;
            MinMax minmax = areaResults.MinMax;

            min = minmax.MinSize.Width;
            max = minmax.MaxSize.Width;
            double weightX = area.HorizontalWeight;

            //DO NOT ADD TO THE PREVIOUS SIZE otherwise the modulo rule will not work
            overflow = this.ApplyWeightOnSpace( weightX, unusedStepSpace, stepSize );

            // newTotalSize keeps the unsnapped share, so a clamp can be detected by comparing it
            // with the snapped width.
            newTotalSize = overflow;

            // This snap overload also returns a snap mode, which this method does not read.
            double moduloSpace = area.HorizontalStepRules.Snap( ref overflow, out negativeDelta, out positiveDelta, out snapMode, min, max );
            step = overflow;

            areaResults.RemainingSpace = moduloSpace;
            areaResults.NegativeDelta = negativeDelta;
            areaResults.PositiveDelta = positiveDelta;

            // Example: a share of 30 for a child with minimum 50 snaps to 50; the child is fixed
            // at 50, which comes off deltaSpace, and the pass restarts.
            if( ( newTotalSize < minmax.MinSize.Width ) && ( overflow == minmax.MinSize.Width ) )
            {
              totalSpaceUsed += ( step );
              areaResults.RemainingSpace = ( newTotalSize - overflow );

              //allocate all the remaining sizes to the min list
              layoutables.RemoveAt( index );
              minLayoutables.Add( layoutable );
              deltaSpace -= step;
              deltaWeight -= weightX;

              index = -1;

            }
            else if( ( newTotalSize > minmax.MaxSize.Width ) && ( overflow == minmax.MaxSize.Width ) )
            {

              totalSpaceUsed += ( step );
              areaResults.RemainingSpace = ( newTotalSize - overflow );

              //allocate all the remaining sizes to the max list
              layoutables.RemoveAt( index );
              count--;

              maxLayoutables.Add( layoutable );

              //all the previous min layoutables must be returned to the pool 
              index = minLayoutables.Count - 1;
              while( index >= 0 )
              {
                layoutable = minLayoutables[ index ];
                // Returning a min-clamped child adds its whole width back, since here widths are
                // shares rather than changes from a default.
                deltaSpace += layoutable.Results.Bounds.Width;
                totalSpaceUsed -= layoutable.Results.Bounds.Width;
                deltaWeight += layoutable.Area.HorizontalWeight;
                layoutables.Insert( count, layoutable );
                index--;
              }
              minLayoutables.Clear();

              deltaSpace -= step;
              deltaWeight -= weightX;

              index = -1;
            }

            areaResults.Bounds.Width = overflow;

            passSpaceUsed += step;
            index--;
          }

          // Overspending (deltaSpace below zero) sends maximum-clamped children back into the pool
          // for another pass.
          if( deltaSpace < GroupLayouter.Zero )
          {
            index = maxLayoutables.Count - 1;
            while( index >= 0 )
            {
              layoutable = maxLayoutables[ index ];

              deltaSpace += layoutable.Results.Bounds.Width;
              totalSpaceUsed -= layoutable.Results.Bounds.Width;
              deltaWeight += layoutable.Area.HorizontalWeight;
              layoutables.Add( layoutable );
              index--;
            }

            //never forget!
            maxLayoutables.Clear();
          }
        }
      }
      while( !( deltaSpace < GroupLayouter.Zero ) && stepSize != deltaSpace );

      // Success means the space was not overspent.
      bool controlSucceess = deltaSpace >= GroupLayouter.Zero;
      // Space used is the clamped totals plus the last pass; the difference from space is what
      // stayed unassigned.
      passSpaceUsed = ( totalSpaceUsed + passSpaceUsed );
      unassignedSpace = ( space - passSpaceUsed );

      return controlSucceess;
    }

    /// <summary>
    /// Spends leftover space (positive grows, negative shrinks) one step at a time, using each
    /// child's NegativeDelta or PositiveDelta recorded by earlier snapping. Returns whatever
    /// remains unassigned.
    /// </summary>
    protected override double LayoutDistributeRemainingSpace( LayoutableCollection layoutables, double space, bool distributeAllSpace )
    {

      // With nothing to spread, no child is touched.
      if( space == 0 )
      {
        return space;
      }

      {

        int index;
        int count = layoutables.Count;

        Area area;
        AreaResults areaResults;
        MinMax minmax;

        //NOTE we are not limiting the amount of undistributed space since we return what type of space it is there is undistributed space
        double unassignedSpace = space;
        bool adjusted;

        do
        {
          adjusted = false;

          // Children are re-sorted before every sweep by their remainder deltas: ascending when
          // shrinking, descending when growing.
          if( space < 0 )
          {
            InsertionSort.Sort( layoutables, GroupLayouter.RemainderDeltaAscendingOrder );
          }
          else
          {
            InsertionSort.Sort( layoutables, GroupLayouter.RemainderDeltaDescendingOrder );
          }

          for( index = 0; index < count; index++ )
          {
            ILayoutable layoutable = layoutables[ index ];
            area = layoutable.Area;
            areaResults = layoutable.Results;
            minmax = areaResults.MinMax;
            double minDelta = areaResults.NegativeDelta;
            double maxDelta = areaResults.PositiveDelta;

            double previousValue;
            double width = areaResults.Bounds.Width;

            //finds a suitable left over space to be applied
            if( ( ( space < 0 ) && ( width > minmax.MinSize.Width ) )
             || ( ( space > 0 ) && ( width < minmax.MaxSize.Width ) ) )
            {
              // Only children that can still move toward their minimum (when shrinking) or maximum
              // (when growing) take a step.
              if( space < 0 )
              {
                previousValue = minDelta;

                // Once the unassigned space reaches or crosses zero, the sweep stops and no
                // further sweeps run.
                if( unassignedSpace >= 0 )
                {
                  distributeAllSpace = false;
                  break;
                }

                // Unless all space must be spread, a step is taken only when it goes beyond the
                // unassigned space; otherwise the sweep stops here.
                if( !( unassignedSpace > previousValue ) && !distributeAllSpace )
                  break;
              }
              else
              {
                previousValue = maxDelta;

                if( unassignedSpace <= 0 )
                {
                  distributeAllSpace = false;
                  break;
                }

                // Example: unassigned 3 and PositiveDelta 4 grow the width by 4 and leave -1, and
                // the next candidate then stops the sweep at the test above.
                if( !( unassignedSpace < previousValue ) && !distributeAllSpace )
                  break;
              }

              width += previousValue;
              unassignedSpace -= previousValue;

              // When all space must be spread, the new width is snapped again and must land
              // exactly on a step; a non-zero remainder throws InvalidOperationException.
              if( distributeAllSpace )
              {
                int snappedMode;
                double newRemainingSpace = area.HorizontalStepRules.Snap( ref width, out minDelta, out maxDelta, out snappedMode, minmax.MinSize.Width, minmax.MaxSize.Width );

                if( newRemainingSpace != 0 )
                {
                  throw new InvalidOperationException();
                }
                                
                areaResults.RemainingSpace = newRemainingSpace;
                areaResults.NegativeDelta = minDelta;
                areaResults.PositiveDelta = maxDelta;

              }

              // The width is stored as a float, which can drop precision from the double
              // arithmetic.
              areaResults.Bounds.Width = ( float )width;
              adjusted = true;
            }
          }
        }
        while( distributeAllSpace && adjusted );
        // Sweeps repeat while all space must be spread and the last sweep moved at least one
        // child.
        return unassignedSpace;
      }
    }
    #endregion DISTRIBUTION

    #region ASSIGN BOUNDS

    /// <summary>
    /// This review the limits and the MinMax, generates the bounds and assigns them to the collection of layoutables
    /// </summary>
    protected virtual bool LayoutAssignBounds( Control control, ILayoutable groupLayoutable, GroupArea groupArea, ref bool cutOff, ref SizeD neededSpace, LayoutableCollection parentList, object context )
    {

      // Places each child at a running X position and lays it out. A child that fails ends the
      // loop; it is removed from the group only when a cutoff was already signalled on entry, and
      // the pass then reports a cutoff through cutOff.
      bool ok;
      Layouter layouter;

      Area area;
      AreaResults results;
      SizeLimits innerSizeLimits;

      PointD point;

      RectangleD panelBounds, bounds;
      float spacingValue = 0;
      IPositionedEnumerator spacings = null;
      double availableHeight;


      //have a cutoff?
      bool originalCutoff = cutOff; //if there was a cutoff before, but this time all other areas are fine...
      // cutOff is cleared on entry and raised only when a failing child is removed because of an
      // earlier cutoff.
      cutOff = false;

      // Left-to-right groups advance X from the left content edge; right-to-left groups start at
      // the right content edge and move leftward.
      bool isXasc = !groupArea.RightToLeft;


      point = PointD.Empty;
      panelBounds = Limits.EmptyBounds;

      // The cursor starts at the top-left (or top-right) content corner, inside the control's
      // margins.
      panelBounds.Y = control.Rectangle.Top + control.Margins.Top;
      spacings = null;
      float spacingIndex = 0f;
      spacingValue = 0f;
      ILayoutable layoutable;

      if( isXasc )
      {
        panelBounds.X = control.Rectangle.Left + control.Margins.Left - spacingValue;
        point.X = control.Rectangle.Left + control.Margins.Left - spacingValue;
        point.Y = control.Rectangle.Top + control.Margins.Top;
      }
      else
      {
        panelBounds.X = control.Rectangle.Right - control.Margins.Right + spacingValue;
        point.X = control.Rectangle.Right - control.Margins.Right + spacingValue;
        point.Y = control.Rectangle.Top + control.Margins.Top;
      }

      // Only the height of the content rectangle (control height minus top and bottom margins) is
      // used; it fills children whose height triage left unset.
      availableHeight = new SizeD( control.Rectangle.Width - ( control.Margins.Left + control.Margins.Right ), control.Rectangle.Height - ( control.Margins.Top + control.Margins.Bottom ) ).Height;

      ok = true;

      bool isDynElement;
      {
        LayoutableEnumerator layoutableEnumerator = new LayoutableEnumerator( control.Layoutables, control.Header, control.Footer );
        layoutableEnumerator.Reset();
        while( layoutableEnumerator.MoveNext() )
        {

          layoutable = ( ILayoutable )layoutableEnumerator.Current;

          area = layoutable.Area;
          results = layoutable.Results;
          innerSizeLimits = results.SizeLimits;
          layouter = area.Layouter;
          bounds = results.Bounds;

          // Areas that do not auto-layout are laid out over the whole control rectangle and do not
          // move the cursor.
          if( !AreaLayouter.IsAutoLayout( area, results, out isDynElement ) )
          {
            panelBounds = control.Rectangle;
            layouter.Layout( context, layoutable, parentList, panelBounds );
          }
          else
          {
            spacingValue = this.GetSpacingValue( ref spacings, ref spacingIndex, groupArea, control.GroupResults, layoutableEnumerator.HeaderFooter, layoutable, layoutableEnumerator.Header, layoutableEnumerator.Footer );
            // The footer gets no spacing before it, since it is placed against the far edge.
            if( ( layoutableEnumerator.HeaderFooter ) && ( layoutable == layoutableEnumerator.Footer ) )
            {
              spacingValue = 0;
            }

            // Negating the spacing for right-to-left lets the same additions below move the cursor
            // leftward.
            if( !isXasc )
            {
              spacingValue = -spacingValue;
            }

            //panel bounds are the area and its margins
            if( Limits.IsSizeInvalid( bounds.Height ) )
            {
              // A NaN height from triage becomes the available height, snapped to the vertical
              // step rules when the area asks for secondary-axis rules and has some.
              double height = availableHeight;
              StepRuleCollection secondaryRules = area.VerticalStepRules;
              if( area.UseStepRuleOnSecondaryAxis && ( secondaryRules.Count > 0 ) )
              {
                secondaryRules.Snap( ref height, innerSizeLimits.MinSize.Height, innerSizeLimits.MaxSize.Height );
              }
              bounds.Height = height;
            }

            panelBounds.Width = bounds.Width;
            panelBounds.Height = bounds.Height;

            //compensates the external area spacing
            point.X += spacingValue;

            //the area is assigned the point
            if( layoutable != layoutableEnumerator.Footer )
            {
              // In right-to-left mode the cursor marks the child's right edge, so its width is
              // subtracted to get its left X.
              panelBounds.Location = point;

              if( !isXasc )
              {
                panelBounds.X -= panelBounds.Width;
              }

            }
            else
            {
              // The footer sits flush against the far content edge rather than after the previous
              // child.
              if( isXasc )
              {
                panelBounds.X = control.Rectangle.Right - control.Margins.Right + ( spacingValue );
                panelBounds.X -= panelBounds.Width;
              }
              else
              {
                panelBounds.X = ( control.Rectangle.Left + control.Margins.Left - spacingValue );
              }
            }

            //Special case for keep with next areas
            //a keep with next area must be layouted with the full height available for coherence's sake

            if( isDynElement )
              panelBounds = control.Rectangle;

            // Dynamic elements are laid out over the full control rectangle so they get the whole
            // height; the child returns its final bounds.
            ok = layouter.Layout( context, layoutable, area, innerSizeLimits, parentList, panelBounds, out bounds );

            if( !ok )
            {
              // A failing child is removed from the group only when a cutoff was already in
              // effect; otherwise the pass fails outright.
              if( originalCutoff )
              {
                ok = this.RemoveLayoutablesFromGroup( groupLayoutable, layoutable, -1, control.GroupResults.KeepTogether, control.GroupResults.AreaUsedAsConstraints, ref control.NeededSpace, control.GroupArea, control.GroupResults, ref control.Header, ref control.Footer, control.GroupResults.MinMax, LayoutPhase.Layout, parentList, context );
                cutOff = true;
              }
              else
              {
                ok = false;
              }

              //the remaining needed space summed with our indication
              neededSpace.Width = Math.Max( results.NeededSpace.Width, neededSpace.Width );
              // The group's needed space keeps the largest need reported by any child so far.
              neededSpace.Height = Math.Max( results.NeededSpace.Height, neededSpace.Height );

              break;
            }

            // A child that succeeded but still reports needed space also raises the group's needed
            // space.
            if( ( results.NeededSpace.Width > 0 ) || ( results.NeededSpace.Height > 0 ) )
            {
              neededSpace.Width = Math.Max( results.NeededSpace.Width, neededSpace.Width );
              neededSpace.Height = Math.Max( results.NeededSpace.Height, neededSpace.Height );
            }

            // Spacing is added back as a positive width in both directions, since it was negated
            // for right-to-left.
            control.LayoutSizeLimits.Add( isXasc ? spacingValue : -spacingValue, 0 );
            MergeSizeLimits( control.LayoutSizeLimits, innerSizeLimits );

            //move the point to the next area or to the header / footer
            if( isXasc )
            {
              // The cursor moves past the child's width; the footer does not move it, because it
              // is placed against the far edge.
              if( layoutable != layoutableEnumerator.Footer )
                point.X += panelBounds.Width;
            }
            else
            {
              if( layoutable != layoutableEnumerator.Footer )
                point.X -= panelBounds.Width;
            }
          }
        }
      }

      return ok;
    }
    #endregion ASSIGN BOUNDS
    #endregion LAYOUT
    #endregion OVERRIDES
  }
}
