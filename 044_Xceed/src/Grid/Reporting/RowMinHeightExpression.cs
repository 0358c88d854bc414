/*
 * Works out the minimum height of a grid row in a report, returning NaN when no source gives one.
 * It takes the row at the current IndexForExpression index and records the row's kind on the
 * shared PropertyManager. It then uses the first RowHeight found in the row's own style, then, for
 * data rows, in the grid's cycling data row styles, then in the PropertyManager value for the row
 * location. Expansion settings play no part here.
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
  internal class RowMinHeightExpression : DoubleExpression
  {
    IndexForExpression m_indexForExpression;
    IList m_rowList;
    RowLocation m_rowLocation;
    PropertyManager m_properties;

    public RowMinHeightExpression(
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
      double height = Double.NaN;

      Row row = ( Row )m_rowList[ m_indexForExpression.Index ];
      RowReportStyle rowReportStyle = row.GetReportStyleCore() as RowReportStyle;
      
      m_properties.UseColumnManagerRow = ( row is ColumnManagerRow );
      m_properties.UseGroupManagerRow = ( row is GroupManagerRow );
      m_properties.UseSummaryRow = ( row is SummaryRow );
      
      // A RowHeight defined on the row's style is used as is, whatever its expansion setting.
      if( ( rowReportStyle != null ) && ( rowReportStyle.IsRowHeightDefined ) )
      {
        height = rowReportStyle.RowHeight;
      }
      else
      {
        bool rowHeightFound = false;
        if( row is DataRow )
        {
          GridReportStyle gridReportStyle =
            ( ( GridElement )row.ParentGrid ).GetReportStyleCore() as GridReportStyle;
          if( ( gridReportStyle == null ) || ( gridReportStyle.DataRowCount == 0 ) )
          {
            gridReportStyle = m_properties.GridReportStyle;
          }
          if( ( gridReportStyle != null ) && ( gridReportStyle.DataRowCount > 0 ) )
          {
            // The modulo cycles through the styles: DataRowIndex 5 with 2 styles picks style 1.
            rowReportStyle =
              gridReportStyle.DataRows[ m_properties.DataRowIndex % gridReportStyle.DataRows.Count ];

            if( rowReportStyle.IsRowHeightDefined )
            {
              height = rowReportStyle.RowHeight;
              rowHeightFound = true;
            }
          }
        }
        // Reached by non-data rows and by data rows whose styles give no height. A null value
        // leaves the result as NaN.
        if( !rowHeightFound )
        {
          object rowHeight =
            m_properties.GetValue( m_rowLocation, PropertyManager.RowHeight );

          if( rowHeight != null )
          {
            height = ( int )rowHeight;
          }
        }
      }

      return height;
    }
  }
}
