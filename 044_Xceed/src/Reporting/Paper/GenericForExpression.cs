/*
 * Loop driven entirely by expressions: each step evaluates its own Expression through
 * Engine.EvaluateExpression, and the class keeps no counter, so any loop state has to be held by
 * what those expressions read and write.
 */
using System;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper
{
  internal class GenericForExpression : ForExpression
  {
    #region CONSTRUCTORS

    public GenericForExpression( Expression initializer, BooleanExpression condition, Expression iterator )
    {
      m_initializer = initializer;
      m_condition = condition;
      m_iterator = iterator;
    }

    /// <summary>
    /// Condition-only form: initializer and iterator stay null, and iteration then does nothing.
    /// </summary>
    public GenericForExpression( BooleanExpression condition )
    {
      m_initializer = null;
      m_condition = condition;
      m_iterator = null;
    }

    #endregion

    #region EVALUATION

    protected override void EvaluateInitializerCore( ElementRenderer elementRenderer, Environment environment )
    {
      Engine.EvaluateExpression( m_initializer, elementRenderer, environment );
    }

    protected override bool EvaluateConditionCore( ElementRenderer elementRenderer, Environment environment )
    {
      // The result is unboxed to bool, so a condition yielding null or a non-bool throws here.
      return ( bool )Engine.EvaluateExpression( m_condition, elementRenderer, environment );
    }

    protected override void EvaluateIteratorCore( ElementRenderer elementRenderer, Environment environment )
    {
      // Only the iterator is null-checked before evaluation.
      if( m_iterator != null )
        Engine.EvaluateExpression( m_iterator, elementRenderer, environment );
    }

    #endregion

    #region OVERRIDES

    public override ForExpression Clone()
    {
      // Clones all three expressions so the copy never shares expression objects with the
      // original; skip flags come along through MemberwiseClone.
      GenericForExpression clone = ( GenericForExpression )this.MemberwiseClone();
      if( m_initializer != null )
        clone.m_initializer = m_initializer.Clone();
      if( m_condition != null )
        clone.m_condition = ( BooleanExpression )( m_condition.Clone() );
      if( m_iterator != null )
        clone.m_iterator = m_iterator.Clone();
      return clone;
    }

    #endregion

    #region PROPERTIES

    public Expression InitializerExpression
    {
      get
      {
        return m_initializer;
      }
      set
      {
        m_initializer = value;
      }
    }

    public BooleanExpression ConditionExpression
    {
      get
      {
        return m_condition;
      }
      set
      {
        m_condition = value;
      }
    }

    public Expression IteratorExpression
    {
      get
      {
        return m_iterator;
      }
      set
      {
        m_iterator = value;
      }
    }

    #endregion

    #region MEMBERS

    protected Expression m_initializer;
    protected BooleanExpression m_condition;
    protected Expression m_iterator;

    #endregion
  }
}
