/*
 * Works out the maximum height a grid row may take in a report, or NaN when no limit applies. It
 * is evaluated at setup and takes the row at the current IndexForExpression index. It records the
 * row's kind on the shared PropertyManager and then tries three sources in order: the row's own
 * report style; for data rows, the grid's list of data row styles; and finally the PropertyManager
 * value for the row location. Within each source, an OnLimit expansion limit takes precedence over
 * a fixed RowHeight used with no expansion.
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
  internal class RowMaxHeightExpression : DoubleExpression
  {
    IndexForExpression m_indexForExpression;
    IList m_rowList;
    RowLocation m_rowLocation;
    PropertyManager m_properties;

    public RowMaxHeightExpression(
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

    protected override double EvaluateDoubleCore(
      ElementRenderer elementRenderer,
      Environment environment )
    {
      // -1 marks that no source has set a height yet. It becomes NaN at the end.
      int height = -1;
      bool maxHeightFound = false;

      Row row = ( Row )m_rowList[ m_indexForExpression.Index ];
      RowReportStyle rowReportStyle = row.GetReportStyleCore() as RowReportStyle;

      // These flags are rewritten on every evaluation, ahead of the GetValue calls below, and are
      // not cleared afterwards.
      m_properties.UseColumnManagerRow = ( row is ColumnManagerRow );
      m_properties.UseGroupManagerRow = ( row is GroupManagerRow );
      m_properties.UseSummaryRow = ( row is SummaryRow );

      if( rowReportStyle != null )
      {
        // A style that matches neither case falls through to the next source. For example, OnLimit
        // with a zero limit matches neither.
        if( ( rowReportStyle.IsRowHeightExpansionLimitDefined )
          && ( rowReportStyle.RowHeightExpansion == RowHeightExpansion.OnLimit )
          && ( rowReportStyle.RowHeightExpansionLimit > 0 ) )
        {
          height = rowReportStyle.RowHeightExpansionLimit;
          maxHeightFound = true;
        }
        else if( rowReportStyle.IsRowHeightDefined
          && rowReportStyle.RowHeightExpansion == RowHeightExpansion.None )
        {
          height = rowReportStyle.RowHeight;
          maxHeightFound = true;
        }
      }

      if( ( !maxHeightFound ) && ( row is DataRow ) )
      {
        GridReportStyle gridReportStyle =
          ( ( GridElement )row.ParentGrid ).GetReportStyleCore() as GridReportStyle;
        // The parent grid's own style is used only if it lists data row styles. Otherwise the
        // PropertyManager's grid style is tried.
        if( ( gridReportStyle == null ) || ( gridReportStyle.DataRowCount == 0 ) )
        {
          gridReportStyle = m_properties.GridReportStyle;
        }
        if( ( gridReportStyle != null ) && ( gridReportStyle.DataRowCount > 0 ) )
        {
          // Data row styles repeat in a cycle: with 3 styles, DataRowIndex 4 uses style 1.
          rowReportStyle =
            gridReportStyle.DataRows[ m_properties.DataRowIndex % gridReportStyle.DataRows.Count ];

          if( ( rowReportStyle.IsRowHeightExpansionLimitDefined )
            && ( rowReportStyle.RowHeightExpansion == RowHeightExpansion.OnLimit )
            && ( rowReportStyle.RowHeightExpansionLimit > 0 ) )
          {
            height = rowReportStyle.RowHeightExpansionLimit;
            maxHeightFound = true;
          }
          else if( ( rowReportStyle.IsRowHeightDefined )
            && ( rowReportStyle.RowHeightExpansion == RowHeightExpansion.None ) )
          {
            height = rowReportStyle.RowHeight;
            maxHeightFound = true;
          }
        }
      }

      if( !maxHeightFound )
      {
        object rowHeightExpansion =
          m_properties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansion );

        object rowHeightExpansionLimit =
          m_properties.GetValue( m_rowLocation, PropertyManager.RowHeightExpansionLimit );

        // Here the limit is used as soon as both values are present and expansion is OnLimit. A
        // RowHeight is used only if it is positive and expansion is unset or None.
        if( ( rowHeightExpansionLimit != null ) && ( rowHeightExpansion != null )
          && ( (RowHeightExpansion)rowHeightExpansion == RowHeightExpansion.OnLimit ) )
        {
          height = ( int )rowHeightExpansionLimit;
          maxHeightFound = true;
        }
        else
        {
          object rowHeight =
            m_properties.GetValue( m_rowLocation, PropertyManager.RowHeight );

          if( ( rowHeight != null ) && ( (int)rowHeight > 0 ) )
          {
            if( ( rowHeightExpansion == null )
              || ( (RowHeightExpansion)rowHeightExpansion == RowHeightExpansion.None ) )
            {
              height = ( int )rowHeight;
              maxHeightFound = true;
            }
          }
        }
      }

      if( height != -1 )
      {
        //row height specified by Grid.
        return height;
      }

      return Double.NaN;
    }
  }
}
