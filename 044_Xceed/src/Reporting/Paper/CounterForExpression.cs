/*
 * Runs a loop a fixed number of times by counting down: the initializer copies Count into Current,
 * the condition holds while Current is positive, and the iterator decrements it.
 */
using Xceed.Reporting.Paper.Render;

namespace Xceed.Reporting.Paper
{
  internal class CounterForExpression : ForExpression
  {
    #region CONSTRUCTORS

    public CounterForExpression( int count )
    {
      this.CountInternal = count;
    }

    #endregion

    #region EVALUATION

    protected override void EvaluateInitializerCore( ElementRenderer elementRenderer, Environment environment )
    {
      // Resets on every initialization, so the same instance can restart; with Count 3, Current
      // takes 3, 2, 1 and the body runs three times.
      this.CurrentInternal = this.CountInternal;
    }

    protected override bool EvaluateConditionCore( ElementRenderer elementRenderer, Environment environment )
    {
      // A zero or negative Count makes the first check false, so the body never runs.
      return this.CurrentInternal > 0;
    }

    protected override void EvaluateIteratorCore( ElementRenderer elementRenderer, Environment environment )
    {
      this.CurrentInternal--;
    }

    #endregion

    #region PROPERTIES

    public int Count
    {
      get
      {
        return this.CountInternal;
      }
      set
      {
        this.CountInternal = value;
      }
    }

    public int Current
    {
      get
      {
        return this.CurrentInternal;
      }
    }

    #region Internal

    protected int CountInternal = 0;
    protected int CurrentInternal = 0;

    #endregion Internal

    #endregion

    #region OVERRIDES

    public override ForExpression Clone()
    {
      // Both counters are value fields, so the clone counts independently of the original.
      return ( CounterForExpression )this.MemberwiseClone();
    }

    #endregion
  }
}
