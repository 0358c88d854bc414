/*
 * Takes each row's break value straight from one reader column, by ordinal, instead of evaluating
 * an expression, so the loop breaks when that column's value changes.
 */
using System;
using System.Data;

namespace Xceed.Reporting.Paper
{
  internal class ColumnDataSourceForExpression : GenericDataSourceForExpression
  {
    #region Field

    protected int m_breakValueColumn;

    #endregion Field

    #region Constructors

    public ColumnDataSourceForExpression( int breakValueColumn, DataSource dataSource )
      : base( dataSource )
    {
      m_breakValueColumn = breakValueColumn;
    }

    #endregion Constructors

    #region Member Processing

    protected override object GetBreakValueCore( IDataReader reader, Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      // Reached only when no GetBreakValueInvoked handler supplied a non-null value; the event
      // plumbing still runs around it.
      return reader[ m_breakValueColumn ];
    }

    #endregion Member Processing
  }
}
