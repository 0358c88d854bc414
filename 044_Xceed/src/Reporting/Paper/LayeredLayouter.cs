using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
#if !REPORTING_DESIGNER
  internal class LayeredLayouter : GroupLayouter, ILayeredLayouter
#else
  public class LayeredLayouter : GroupLayouter, ILayeredLayouter
#endif
  {
    public override Axis ToAxis()
    {
      return Axis.Both;
    }

    protected override void ApplyAspect(
      Object context,
      Axis axis,
      ILayoutable groupLayoutable,
      GroupArea groupArea,
      GroupAreaResults groupAreaResults,
      SizeLimits constraints,
      LayoutableCollection parentList)
    {
    }

    protected override ILayoutable AskChildrenSizeLimits(
      Object context,
      ILayoutable groupLayoutable,
      GroupArea groupArea,
      IEnumerable layoutables,
      GroupAreaResults groupAreaResults,
      SizeLimits childrenSizeLimits,
      SizeLimits constraints,
      IPositionedEnumerator maxItemsEnumerator,
      LayoutableCollection parentList,
      ref Axis aspectAxis,
      out int count,
      out SizeD spaceNeeded)
    {
      ILayoutable breakable = null;
      spaceNeeded = Limits.EmptySize;

      SizeLimits conditionalConstraints = new SizeLimits( constraints );

      Area area;
      AreaResults areaResults;
      Layouter areaLayouter;

      SizeD spaceNeededExtra = Limits.EmptySize;
      float constraintY = 0f;
      Axis resultAspect;
      int maxItemsLimit;
      if( maxItemsEnumerator != null )
      {
        maxItemsEnumerator.MoveNext();
        maxItemsLimit = (int)maxItemsEnumerator.Current;
      }
      else
      {
        maxItemsLimit = -1;
      }

      SetupMergeableSizeLimits( childrenSizeLimits );

      constraints.MaxSize += spaceNeededExtra;

      resultAspect = Axis.None;

      count = 0;

      foreach( ILayoutable layoutable in layoutables )
      {
        count++;
        area = layoutable.Area;
        areaResults = layoutable.Results;
        areaLayouter = area.Layouter;

        if( constraints.MaxSize.Height < 0 || constraints.MaxSize.Width < 0 )
        {
          breakable = layoutable;
          break;
        }

        if( !AreaLayouter.IsAutoLayout( area ) )
        {
          areaLayouter.AskMinMax( context, layoutable, conditionalConstraints, parentList, out spaceNeeded );
          continue;
        }

        if( maxItemsLimit >= 0 && count > maxItemsLimit )
        {
          breakable = layoutable;
          break;
        }

        spaceNeededExtra.Height = constraintY;
        constraints.MaxSize -= spaceNeededExtra;

        bool ok = areaLayouter.AskMinMax( context, layoutable, constraints, parentList, out spaceNeeded );
        MinMax result = areaResults.MinMax;
        ApplySizeLimitsOnConstraints( constraints, result );

        if( ok )
        {
          childrenSizeLimits.Add( spaceNeededExtra );
          MergeSizeLimits( childrenSizeLimits, result );
          resultAspect |= areaResults.AspectAxis;
        }
        else
        {
          breakable = layoutable;
          break;
        }

        if( ( spaceNeeded.Width > 0d || spaceNeeded.Height > 0d ) &&
          !( layoutable == groupArea.Header || layoutable == groupArea.Footer ) )
          break;

        if( constraints.MaxSize.Height < 0 || constraints.MaxSize.Width < 0 )
        {
          if( !( layoutable == groupArea.Header || layoutable == groupArea.Footer ) )
            break;
        }
      }
      aspectAxis = resultAspect;
      return breakable;
    }

    protected override void ApplySizeLimitsOnConstraints( 
      SizeLimits constraints, 
      MinMax minmax )
    {
    }

    protected void SetupMergeableSizeLimits( 
      SizeLimits sizeLimits )
    {
      sizeLimits.Add( 0d, 0d, Double.PositiveInfinity, Double.PositiveInfinity, 0d, 0d );
      sizeLimits.MinSize = SizeD.Empty;
      sizeLimits.DefaultSize = SizeD.Empty;
    }

    protected override void MergeSizeLimits( 
      MinMax target, 
      MinMax source )
    {
      target.MinSize.Height = Math.Max( source.MinSize.Height, target.MinSize.Height );
      target.MinSize.Width = Math.Max( target.MinSize.Width, source.MinSize.Width );
      target.DefaultSize.Height = Math.Max( source.DefaultSize.Height, target.DefaultSize.Height );
      target.DefaultSize.Width = Math.Max( target.DefaultSize.Width, source.DefaultSize.Width );
      target.MaxSize.Height = Math.Min( source.MaxSize.Height, target.MaxSize.Height );
      target.MaxSize.Width = Math.Min( target.MaxSize.Width, source.MaxSize.Width );
    }

    protected override IPositionedEnumerator GetPositionedSpacing(
      GroupArea groupArea, 
      GroupAreaResults groupAreaResults )
    {
			return null;
    }

    protected override IPositionedEnumerator GetPositionedSpacing(
      SpacingList spacing,
      IListPosition position )
    {
			return null;
    }

    protected override float GetHeaderSpacingValue(GroupArea groupArea)
    {
      return 0f;
    }

    protected override float GetFooterSpacingValue(GroupArea groupArea)
    {
      return 0f;
    }

    protected override float GetDefaultSpacingValue()
    {
      return 0f;
    }

    protected override bool LayoutAreas(
      Object context,
      ILayoutable groupLayoutable,
      GroupArea groupArea,
      GroupAreaResults groupAreaResults,
      LayoutableCollection parentList,
			RectangleD physicalBounds,
			RectangleD bounds,
      out SizeD neededSpace )
    {
      bool lowestLayoutable = true;

      Area area;
      AreaResults areaResults;
      MinMax minmax;
      Layouter layouter;

      RectangleD layoutBounds;

      double availableWidth = bounds.Width;
      double availableHeight = bounds.Height;
      
      lowestLayoutable = true;

      layoutBounds = Limits.EmptyBounds;

      bool requestConstraintsHeightLarger = !groupArea.BottomToTop;
      bool requestConstraintsWidthLarger = !groupArea.RightToLeft;

      bool isAutoLayout;

      foreach( ILayoutable layoutable in groupAreaResults.Layoutables )
      {
        area = layoutable.Area;
        areaResults = layoutable.Results;
        layouter = area.Layouter;

        if( !AreaLayouter.IsAutoLayout( area, areaResults, out isAutoLayout ) )
        {
          layoutBounds = bounds;
          layouter.Layout( context, layoutable, parentList, layoutBounds );
        }
        else
        {
          minmax = areaResults.MinMax;

          if( area.UseDefaultWidth && FloatingPoint.Compare( minmax.DefaultSize.Width, availableWidth ) <= 0 )
          {
            layoutBounds.X = bounds.X;
            layoutBounds.Width = minmax.DefaultSize.Width;
          }
          else
          {
            if( availableWidth - minmax.MaxSize.Width < 0d )
            {
              layoutBounds.X = bounds.X;

              if( FloatingPoint.Compare( minmax.MinSize.Width, availableWidth ) <= 0 )
              {
                layoutBounds.Width = availableWidth;
              }
              else
              {
                lowestLayoutable = false;
                break;
              }
            }
            else if( requestConstraintsWidthLarger )
              layoutBounds.X = bounds.Left;
            else
              layoutBounds.X = bounds.Right - minmax.MaxSize.Width;

            layoutBounds.Width = availableWidth;
          }

          if( area.UseDefaultHeight && FloatingPoint.Compare( minmax.DefaultSize.Height, availableHeight ) <= 0 )
          {
            layoutBounds.Y = bounds.Y;
            layoutBounds.Height = minmax.DefaultSize.Height;
          }
          else
          {
            if( availableHeight - minmax.MaxSize.Height < 0d )
            {
              layoutBounds.Y = bounds.Y;

              if( FloatingPoint.Compare( minmax.MinSize.Height, availableHeight ) <= 0 )
              {
                layoutBounds.Height = availableHeight;
              }
              else
              {
                lowestLayoutable = false;
                break;
              }
            }
            else if( requestConstraintsHeightLarger )
              layoutBounds.Y = bounds.Top;
            else
              layoutBounds.Y = bounds.Bottom - minmax.MaxSize.Height;
            layoutBounds.Height = availableHeight;
          }

          if( isAutoLayout )
            layoutBounds = bounds;
          if( !( lowestLayoutable = layouter.Layout( context, layoutable, parentList, layoutBounds ) ) )
            break;
        }
      }

      neededSpace = Limits.EmptySize;

      return lowestLayoutable;
    }

  }
}
