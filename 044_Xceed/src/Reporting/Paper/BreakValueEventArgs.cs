/*
 * Carries one row's context to break-value event handlers: the reader on that row, the renderer
 * and environment, and a BreakValue slot a handler may fill in or replace.
 */
using System;
using System.Data;

namespace Xceed.Reporting.Paper
{
  internal class BreakValueEventArgs : EventArgs
  {
    #region Fields

    public IDataReader Reader;
    public Xceed.Reporting.Paper.Render.ElementRenderer ElementRenderer;
    public Xceed.Reporting.Paper.Render.Environment Environment;
    /// <summary>
    /// GenericDataSourceForExpression.GetBreakValue starts this at null, and a non-null value left
    /// by an Invoked handler skips the default computation.
    /// </summary>
    public object BreakValue;

    #endregion Fields

    #region Constructors

    public BreakValueEventArgs( IDataReader reader, Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment, object breakValue )
    {
      this.Reader = reader;
      this.ElementRenderer = elementRenderer;
      this.Environment = environment;
      this.BreakValue = breakValue;
    }

    #endregion Constructors
  }
}
