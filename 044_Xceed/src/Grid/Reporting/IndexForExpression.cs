/*
 * Acts as a counting loop for the report renderer: the initializer sets Index to 0, the condition
 * holds while Index is below the limit given at construction, and the iterator adds one. With a
 * limit of 3 the body sees Index 0, 1 and 2, and with 0 or a negative limit it never runs. Clone
 * copies only the limit, not the current index.
 */
using System;

using Xceed.Reporting.Paper;
using Xceed.Reporting.Paper.Render;

namespace Xceed.Grid.Reporting
{
  internal class IndexForExpression : ForExpression
  {
    #region Constructors
    public IndexForExpression( int maxItems )
    {
      m_maxItems = maxItems;
    }

    #endregion

    #region Clone Method

    public override ForExpression Clone()
    {
      return new IndexForExpression( m_maxItems );
    }

    #endregion

    #region Index Property

    public int Index
    {
      get
      {
        return m_index;
      }

      set
      {
        m_index = value;
      }
    }

    #endregion

    #region EvaluateInitializer, EvaluateCondition and EvaluateIterator overrides

    protected override void EvaluateInitializerCore( ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      m_index = 0;
    }

    protected override bool EvaluateConditionCore( ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      return ( m_index < m_maxItems );
    }

    protected override void EvaluateIteratorCore( ElementRenderer elementRenderer, Xceed.Reporting.Paper.Render.Environment environment )
    {
      m_index++;
    }

    #endregion

    private int m_index;
    private int m_maxItems;
  }
}
