/*
 * Decides at setup whether a grid row in a report repeats on each page. It returns the element
 * supplied at construction when the row repeats, and null when it does not.
 */
using System;
using System.Collections;
 using Xceed.Reporting;
 using Size = System.Drawing.Size;
 using PointF = System.Drawing.PointF;
using Environment = Xceed.Reporting.Paper.Render.Environment;

using Xceed.Grid;
using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  internal class RowRepeatWithExpression : Xceed.Reporting.Paper.ElementExpression
  {
    IndexForExpression m_indexForExpression;
    IList m_rowList;
    RowLocation m_rowLocation;
    Element m_repeatWith;
    PropertyManager m_properties;

    public RowRepeatWithExpression(
      IndexForExpression indexForExpression,
      IList rowList,
      RowLocation rowLocation,
      PropertyManager properties,
      Element repeatWith
      )
    {
      m_indexForExpression = indexForExpression;
      m_rowList = rowList;
      m_rowLocation = rowLocation;
      m_repeatWith = repeatWith;
      m_properties = properties;
    }

    override public ExpressionSchedule EvaluationSchedule
    {
      get { return ExpressionSchedule.OnSetup; }
    }

    protected override Element EvaluateElementCore(
      ElementRenderer elementRenderer,
      Environment environment )
    {
      bool repeat = false;

      Row row = ( Row )m_rowList[ m_indexForExpression.Index ];
      RowReportStyle rowReportStyle = row.GetReportStyleCore() as RowReportStyle;
      
      // The row-kind flags are set on the shared PropertyManager before its GetValue call below.
      m_properties.UseColumnManagerRow = ( row is ColumnManagerRow );
      m_properties.UseGroupManagerRow = ( row is GroupManagerRow );
      m_properties.UseSummaryRow = ( row is SummaryRow );
          
      // The row's own style wins when it defines the setting. Otherwise the PropertyManager value
      // for the row location is read.
      if( ( rowReportStyle != null ) && ( rowReportStyle.IsRepeatOnEachPageDefined ) )
      {
        repeat = rowReportStyle.RepeatOnEachPage;
      }
      else
      {
        object repeatOnEachPage =
          m_properties.GetValue( m_rowLocation, PropertyManager.RepeatOnEachPage );

        // A null value keeps the default of no repeat, and any non-null value other than TrueValue
        // also means no repeat.
        if( repeatOnEachPage != null )
        {
          repeat = ( repeatOnEachPage == PropertyManager.TrueValue );
        }
      }

      // Every repeating row hands back the same m_repeatWith instance.
      if( !repeat )
      {
        return null;
      }
      return m_repeatWith;
    }
  }
}
