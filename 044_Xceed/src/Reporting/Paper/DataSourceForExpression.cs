/*
 * Base for loops that walk a DataSource's reader and stop when a row's break value differs from
 * the stored one, which groups consecutive rows by value. The initializer prepares the reader, the
 * condition compares the subclass's GetBreakValue for the current row with the stored value, and
 * the iterator moves the reader on. The reader lives in the DataSource, which clones share.
 */
using System;
using System.Data;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper
{
  internal abstract class DataSourceForExpression : ForExpression
  {
    #region CONSTRUCTORS

    public DataSourceForExpression( DataSource dataSource )
    {
      m_breakValue = null;
      m_initialBreakValue = null;
      m_dataSource = dataSource;
    }

    /// <summary>
    /// The initial break value is restored at every initialization, so the group's value is fixed
    /// up front instead of taken from the first row.
    /// </summary>
    public DataSourceForExpression( object initialBreakValue, DataSource dataSource )
    {
      m_breakValue = null;
      m_initialBreakValue = initialBreakValue;
      m_dataSource = dataSource;
    }

    #endregion

    #region OVERRIDES

    public override ForExpression Clone()
    {
      // Shallow copy: the clone shares the DataSource and starts with the same break values.
      return ( DataSourceForExpression )MemberwiseClone();
    }

    #region Evaluation

    protected override void EvaluateInitializerCore( ElementRenderer elementRenderer, Environment environment )
    {
      bool dataReaderReadNext = m_dataSource.SetupDataReader();

      // When SetupDataReader returns false, the reader is advanced once through EvaluateIterator,
      // which is skipped if SkipEvaluateIterator is set.
      if( !dataReaderReadNext )
        EvaluateIterator( elementRenderer, environment );

      // A null initial value leaves the group's value to be fixed by the first row the condition
      // examines.
      m_breakValue = m_initialBreakValue;
    }

    protected override bool EvaluateConditionCore( ElementRenderer elementRenderer, Environment environment )
    {
      bool returnValue = false;

      IDataReader reader = m_dataSource.Reader;
      // A null or closed reader ends the loop.
      if( ( reader != null ) && ( !reader.IsClosed ) )
      {
        returnValue = true;

        object breakValue = GetBreakValue( reader, elementRenderer, environment );
        // Latches the first non-null value; while both stored and row values are null the
        // condition stays true. With rows A, A, B it is true for both A rows and false at B,
        // leaving the reader on B for the next group.
        if( m_breakValue == null )
          m_breakValue = breakValue;

        if( m_breakValue != null )
          returnValue = m_breakValue.Equals( breakValue );
      }

      return returnValue;
    }

    protected override void EvaluateIteratorCore( ElementRenderer elementRenderer, Environment environment )
    {
      m_dataSource.ReaderReadNext();
    }

    #endregion

    #endregion

    #region PROPERTIES

    public object BreakValue
    {
      get
      {
        return m_breakValue;
      }
      set
      {
        m_breakValue = value;
      }
    }

    public object InitialBreakValue
    {
      get
      {
        return m_initialBreakValue;
      }
      set
      {
        m_initialBreakValue = value;
      }
    }

    public DataSource DataSource
    {
      get
      {
        return m_dataSource;
      }
    }

    #endregion

    #region MEMBERS

    protected object m_breakValue = null;
    protected object m_initialBreakValue = null;
    protected DataSource m_dataSource = null;

    #endregion

    #region MEMBER PROCESSING

    /// <summary>
    /// Called on every condition check, for the row the reader is on at that moment.
    /// </summary>
    protected abstract object GetBreakValue( IDataReader reader, ElementRenderer elementRenderer, Environment environment );

    #endregion
  }
}
