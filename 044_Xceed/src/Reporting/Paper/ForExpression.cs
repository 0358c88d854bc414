/*
 * Abstract for-loop made of initializer, condition and iterator steps, evaluated against a
 * renderer and environment. Subclasses supply the three Core steps; the public wrappers add
 * switches that turn the initializer or iterator into no-ops.
 */
using System;
using Xceed.Reporting.Paper.Render;
using Environment = Xceed.Reporting.Paper.Render.Environment;

namespace Xceed.Reporting.Paper
{
  internal abstract class ForExpression : ICloneable
  {
    #region CONSTRUCTORS

    public ForExpression()
    {
    }

    #endregion

    #region ICloneable Members

    Object ICloneable.Clone()
    {
      // Forwards to the typed Clone, so ICloneable callers get the subclass's copy rules.
      return this.Clone();
    }

    #endregion ICloneable Members

    /// <summary>
    /// Copy depth is up to each subclass: GenericForExpression also clones its expressions and
    /// PassiveDataSourceForExpression gives the copy its own child list.
    /// </summary>
    public abstract ForExpression Clone();

    #region EVALUATION

    public virtual void EvaluateInitializer( ElementRenderer elementRenderer, Environment environment )
    {
      // PassiveDataSourceForExpression sets this flag on its children and clears it only while
      // running their initializers itself.
      if( !m_skipEvaluateInitializer )
        this.EvaluateInitializerCore( elementRenderer, environment );
    }

    protected abstract void EvaluateInitializerCore( ElementRenderer elementRenderer, Environment environment );

    public bool SkipEvaluateInitializer
    {
      get
      {
        return m_skipEvaluateInitializer;
      }
      set
      {
        m_skipEvaluateInitializer = value;
      }
    }

    public virtual bool EvaluateCondition( ElementRenderer elementRenderer, Environment environment )
    {
      // The condition has no skip switch and is evaluated on every call.
      return this.EvaluateConditionCore( elementRenderer, environment );
    }

    protected abstract bool EvaluateConditionCore( ElementRenderer elementRenderer, Environment environment );

    public virtual void EvaluateIterator( ElementRenderer elementRenderer, Environment environment )
    {
      // Also gates the one advance DataSourceForExpression makes through this method during
      // initialization.
      if( !m_skipEvaluateIterator )
        EvaluateIteratorCore( elementRenderer, environment );
    }

    protected abstract void EvaluateIteratorCore( ElementRenderer elementRenderer, Environment environment );

    public bool SkipEvaluateIterator
    {
      get
      {
        return m_skipEvaluateIterator;
      }
      set
      {
        m_skipEvaluateIterator = value;
      }
    }

    #endregion

    #region MEMBERS

    protected bool m_skipEvaluateInitializer = false;
    protected bool m_skipEvaluateIterator = false;

    #endregion
  }
}
