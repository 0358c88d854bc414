/*
 * Decides at setup whether a grid row appears in a report. It first takes the row's own Visible
 * setting from its report style or the PropertyManager, defaulting to true. A row that is still
 * visible is then checked against its parent group's collapsed state. In a collapsed group, only
 * group manager rows stay visible unless a VisibleWhenCollapsed setting says otherwise.
 */
using System;
using System.Collections;
 using Size = System.Drawing.Size;
 using PointF = System.Drawing.PointF;
using Environment = Xceed.Reporting.Paper.Render.Environment;

using Xceed.Grid;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  internal class RowVisibleExpression : BooleanExpression
  {
    IndexForExpression m_indexForExpression;
    IList m_rowList;
    RowLocation m_rowLocation;
    PropertyManager m_properties;

    public RowVisibleExpression(
      IndexForExpression indexForExpression,
      IList rowList,
      RowLocation rowLocation,
      PropertyManager properties )
    {
      m_indexForExpression = indexForExpression;
      m_rowList = rowList;
      m_rowLocation = rowLocation;
      m_properties = properties;
    }

    override public ExpressionSchedule EvaluationSchedule
    {
      get { return ExpressionSchedule.OnSetup; }
    }

    protected override bool EvaluateBooleanCore(
      ElementRenderer elementRenderer,
      Environment environment )
    {
      // With no style setting and a null PropertyManager value, the row is visible.
      bool visible = true;

      Row row = ( Row )m_rowList[ m_indexForExpression.Index ];
      RowReportStyle rowReportStyle = row.GetReportStyleCore() as RowReportStyle;
      
      m_properties.UseColumnManagerRow = ( row is ColumnManagerRow );
      m_properties.UseGroupManagerRow = ( row is GroupManagerRow );
      m_properties.UseSummaryRow = ( row is SummaryRow );
      
      if( ( rowReportStyle != null ) && ( rowReportStyle.IsVisibleDefined ) )
      {
        visible = rowReportStyle.Visible;
      }
      else
      {
        object rowVisible =
          m_properties.GetValue( m_rowLocation, PropertyManager.Visible );

        if( rowVisible != null )
        {
          visible = ( rowVisible == PropertyManager.TrueValue );
        }
      }

      // A row hidden at this point stays hidden whatever the group's state, so a collapsed group
      // never makes a hidden row visible.
      if( visible )
      {
        bool collapsed = false;
        GroupReportStyle groupReportStyle =
          row.ParentGroup.GetReportStyleCore() as GroupReportStyle;
        if( ( groupReportStyle != null )
          && groupReportStyle.IsCollapsedDefined )
        {
          collapsed = groupReportStyle.Collapsed;
        }
        else
        {
          // The collapsed default is read for RowLocation.NotRow, not for this row's location.
          object groupCollapsed =
            m_properties.GetValue( RowLocation.NotRow, PropertyManager.Collapsed );

          if( groupCollapsed != null )
          {
            collapsed = ( groupCollapsed == PropertyManager.TrueValue );
          }

        }

        if( collapsed )
        {
          // Example: in a collapsed group, a data row with no VisibleWhenCollapsed setting is
          // hidden while a group manager row is shown. A defined setting overrides both.
          visible = ( row is GroupManagerRow );
          if( ( rowReportStyle != null )
            && rowReportStyle.IsVisibleWhenCollapsedDefined )
          {
            visible = rowReportStyle.VisibleWhenCollapsed;
          }
          else
          {
            object rowVisible =
              m_properties.GetValue( m_rowLocation, PropertyManager.VisibleWhenCollapsed );

            if( rowVisible != null )
            {
              visible = ( rowVisible == PropertyManager.TrueValue );
            }
          }
        }
      }
      return visible;
    }
  }
}
