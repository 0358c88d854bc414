/*
 * Data-source loop whose break value comes from evaluating an expression for the current row, with
 * two events that let handlers supply or rewrite that value. GetBreakValue raises
 * GetBreakValueInvoked, falls back to GetBreakValueCore only when no handler set a value, then
 * raises GetBreakValueCompleted and returns whatever the arguments hold last. Subclasses such as
 * the column-based loop replace only the fallback, keeping both events.
 */
using System;
using System.Data;

namespace Xceed.Reporting.Paper
{
  internal class GenericDataSourceForExpression : DataSourceForExpression
  {
    #region Field

    protected Expression m_breakValueExpression;

    #endregion

    #region Constructors

    public GenericDataSourceForExpression( DataSource dataSource )
      : base( dataSource )
    {
      this.Initialize( null );
    }

    public GenericDataSourceForExpression( object initialBreakValue, DataSource dataSource )
      : base( initialBreakValue, dataSource )
    {
      this.Initialize( null );
    }

    public GenericDataSourceForExpression( Expression breakValueExpression, DataSource dataSource )
      : base( dataSource )
    {
      this.Initialize( breakValueExpression );
    }

    public GenericDataSourceForExpression( object initialBreakValue, Expression breakValueExpression, DataSource dataSource )
      : base( initialBreakValue, dataSource )
    {
      this.Initialize( breakValueExpression );
    }

    /// <summary>
    /// Copies the initial break value, DataSource and expression; the running BreakValue, event
    /// subscribers and skip flags are not copied and start fresh.
    /// </summary>
    public GenericDataSourceForExpression( GenericDataSourceForExpression genericDataSourceForExpression )
      : base( genericDataSourceForExpression.m_initialBreakValue, genericDataSourceForExpression.DataSource )
    {
      this.Initialize( genericDataSourceForExpression.m_breakValueExpression );
    }

    private void Initialize( Expression breakValueExpression )
    {
      m_breakValueExpression = breakValueExpression;
    }

    #endregion

    #region Member Processing

    protected override object GetBreakValue( IDataReader reader, Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      BreakValueEventArgs eventArgs = new BreakValueEventArgs( reader, elementRenderer, environment, null );

      this.OnGetBreakValueInvoked( eventArgs );

      // A handler that sets null is indistinguishable from none, so the fallback runs then too.
      if (eventArgs.BreakValue == null)        
        eventArgs.BreakValue = GetBreakValueCore( reader, elementRenderer, environment );

      // Completed handlers see the computed value and may overwrite it before it is returned.
      this.OnGetBreakValueCompleted( eventArgs );
      
      return eventArgs.BreakValue;
    }

    protected virtual object GetBreakValueCore( IDataReader reader, Xceed.Reporting.Paper.Render.ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      // The reader is not passed to the evaluator; only the renderer and environment are.
      return Xceed.Reporting.Paper.Render.Engine.EvaluateExpression( m_breakValueExpression, elementRenderer, environment );
    }

    public Expression BreakValueExpression
    {
      get
      {
        return m_breakValueExpression;
      }
      set
      {
        m_breakValueExpression = value;
      }
    }

    #endregion

    #region Events

    public event BreakValueEventHandler GetBreakValueInvoked;
    protected virtual void OnGetBreakValueInvoked( BreakValueEventArgs eventArgs )
    {
      if( this.GetBreakValueInvoked != null )
        this.GetBreakValueInvoked( this, eventArgs );
    }

    public event BreakValueEventHandler GetBreakValueCompleted;
    protected virtual void OnGetBreakValueCompleted( BreakValueEventArgs eventArgs )
    {
      if( this.GetBreakValueCompleted != null )
        this.GetBreakValueCompleted( this, eventArgs );
    }

    #endregion
  }
}
