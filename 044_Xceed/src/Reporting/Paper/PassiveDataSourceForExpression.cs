/*
 * Loop over a DataSource that never advances the reader itself: its condition only asks whether
 * the reader is ready and its iterator does nothing, so rows move only when other code reads them.
 * Its initializer prepares the reader and then runs the initializers of the registered child
 * loops. The nested collection marks each child to skip its own initializer, so those children
 * start only when this parent starts.
 */
using System;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper
{
  internal class PassiveDataSourceForExpression : ForExpression
  {
    #region Field

    public DataSource DataSource;
    protected ForExpressionCollection m_forExpressions;

    #endregion

    #region Constructors

    public PassiveDataSourceForExpression( DataSource dataSource )
    {
      this.Initialize( dataSource, null );
    }

    public PassiveDataSourceForExpression( ForExpression forExpression, DataSource dataSource )
    {
      // Inside this class the name resolves to the nested collection, so every child passed in
      // here gets SkipEvaluateInitializer set.
      this.Initialize( dataSource, new ForExpressionCollection( forExpression ) );
    }

    public PassiveDataSourceForExpression( DataSource dataSource, params ForExpression[] forExpressions )
    {
      this.Initialize( dataSource, new ForExpressionCollection( forExpressions ) );
    }

    private void Initialize( DataSource dataSource, ForExpressionCollection forExpressions )
    {
      if( forExpressions == null )
        forExpressions = new ForExpressionCollection();

      DataSource = dataSource;
      m_forExpressions = forExpressions;
    }

    #endregion

    #region Evaluation

    protected override void EvaluateInitializerCore( ElementRenderer elementRenderer, Environment environment )
    {
      // Same preparation as DataSourceForExpression, except the advance after a false
      // SetupDataReader bypasses any skip flag.
      if( ( DataSource != null ) && ( !DataSource.SetupDataReader() ) )
        DataSource.ReaderReadNext();

      foreach( ForExpression forExpression in m_forExpressions )
      {
        bool skipEvaluateInitializer = forExpression.SkipEvaluateInitializer;
        // Clears the child's skip flag only around this call and then restores it, so the child
        // initializes here once per parent start but stays inert when its own loop later asks.
        forExpression.SkipEvaluateInitializer = false;

        forExpression.EvaluateInitializer( elementRenderer, environment );

        forExpression.SkipEvaluateInitializer = skipEvaluateInitializer;
      }
    }

    protected override bool EvaluateConditionCore( ElementRenderer elementRenderer, Environment environment )
    {
      bool returnValue = false;

      if( DataSource != null )
        returnValue = DataSource.IsReaderReady();
      return returnValue;
    }

    protected override void EvaluateIteratorCore( ElementRenderer elementRenderer, Environment environment )
    {
    }

    #endregion

    #region Overrides

    public override ForExpression Clone()
    {
      PassiveDataSourceForExpression returnValue = ( PassiveDataSourceForExpression )this.MemberwiseClone();
      // Gives the clone its own collection holding the same child objects; re-adding them marks
      // their skip flag again.
      returnValue.m_forExpressions = new ForExpressionCollection( m_forExpressions );

      return returnValue;
    }

    #endregion

    #region Properties

    public Xceed.Reporting.Paper.ForExpressionCollection ForExpressions
    {
      get
      {
        return m_forExpressions;
      }
    }

    #endregion

    protected class ForExpressionCollection : Xceed.Reporting.Paper.ForExpressionCollection
    {
      #region CONSTRUCTORS

      public ForExpressionCollection()
      {
      }

      public ForExpressionCollection( System.Collections.ICollection items )
        : base( items )
      {
      }

      public ForExpressionCollection( params ForExpression[] items )
        : base( items )
      {
      }

      #endregion

      #region OVERRIDES

      protected override void OnInsertComplete( Int32 index, Object value )
      {
        base.OnInsertComplete( index, value );

        ForExpression forExpression = ( ForExpression )value;
        // Runs for Add, Insert and the constructors' AddRange, so children added later through
        // ForExpressions are marked too; the indexer setter goes through OnSetComplete instead and
        // leaves the flag alone.
        forExpression.SkipEvaluateInitializer = true;
      }

      #endregion
    }
  }
}
