/*
 * Snaps values onto stops spaced Step apart, counted from From, within the range From to To.
 * SnapCore floors a value onto that grid, then ComputeDeltas clamps it into a range and finds how
 * far it may move down and up. The public Snap overloads choose that range, narrowing it by the
 * caller's min and max. CompareTo orders rules by From then To, and StepRuleCollection.Add uses
 * that order to keep rules sorted.
 */
using System;

namespace Xceed.Reporting.Paper
{
  internal class StepRule : IComparable
  {
    public StepRule()
    {
      this.From = 0;
      this.To   = double.PositiveInfinity;
      this.Step = 0;
    }

    public StepRule( double from, double to, double step )
    {
      this.From = from;
      this.To   = to;
      this.Step = step;
    }

    public StepRule( double from, double step )
    {
      this.From = from;
      this.To   = double.PositiveInfinity;
      this.Step = step;
    }

    public StepRule( double step )
    {
      this.From = 0;
      this.To   = double.PositiveInfinity;
      this.Step = step;
    }

    /// <summary>
    /// A null or non-StepRule argument sorts before this rule. With equal From and both To
    /// infinite, the difference is infinity minus infinity, which is NaN, so neither test holds and
    /// the rules compare equal.
    /// </summary>
    public int CompareTo( object o )
    {
      double diff;
      StepRule stepRule = o as StepRule;

      if( stepRule != null )
      {
        diff = this.From - stepRule.From;
        if( diff == 0 )
        {
          diff = this.To - stepRule.To;
        }
      }
      else
      {
        diff = 1;
      }

      if( diff < 0 )
      {
        return -1;
      }
      else if( diff > 0 )
      {
        return 1;
      }
      else
      {
        return 0;
      }
    }

    protected double SnapCore(
      double from,
      double to,
      ref double value,
      out double negativeDelta,
      out double positiveDelta )
    {
      double newValue = value;
      // Rounds down onto the grid: with From 0 and Step 10, a value of 23 becomes 20. Below From
      // the remainder is negative, so -3 rises to 0.
      newValue -= ( newValue - m_from ) % m_step;

      this.ComputeDeltas( from, to, ref newValue, out negativeDelta, out positiveDelta );

      // Includes any clamping done by ComputeDeltas: 23 with to 15 snaps to 20, clamps to 15, and
      // returns 8.
      double adjustmentNeeded = value - newValue;

      value = newValue;

      return adjustmentNeeded;
    }

    protected void ComputeDeltas( double from, double to, ref double value, out double negativeDelta, out double positiveDelta )
    {
      if( value >= from )
      {
        if( value >= to )
        {
          value = to;
          positiveDelta = 0;
        }
        else
        {
          // Last stop at or below to: From 0, Step 10 and to 25 give 20, so a value of 20 may rise
          // only 5. An infinite to makes this NaN, which fails the test and allows a full Step.
          double lastStop = to - ( to - m_from ) % m_step;

          if( lastStop < from )
          {
            lastStop = from;
          }

          if( ( value >= lastStop ) && !double.IsNaN( lastStop ) )
          {
            positiveDelta = to - value;
          }
          else
          {
            positiveDelta = m_step;
          }
        }

        // Counted from from rather than from the grid, and capped at to: with from 3 and Step 10,
        // a value of 10 gives negativeDelta -7.
        double firstStopAfterFrom = from + m_step;

        if( firstStopAfterFrom > to )
        {
          firstStopAfterFrom = to;
        }

        if( value > firstStopAfterFrom )
        {
          negativeDelta = -m_step;
        }
        else
        {
          negativeDelta = from - value;
        }
      }
      else // clipping case
      {
        value = from;
        positiveDelta = m_step;
        negativeDelta = 0;
      }
    }

    public double Snap( ref double value )
    {
      double negativeDelta;
      double positiveDelta;

      return this.SnapCore( m_from, m_to, ref value, out negativeDelta, out positiveDelta );
    }

    public double Snap( ref double value, out double negativeDelta, out double positiveDelta, double min, double max )
    {
      double clippedFrom;
      double clippedTo;

      if( min >= m_from )
      {
        clippedFrom = min;
      }
      else
      {
        clippedFrom = m_from;
      }

      if( max <= m_to )
      {
        clippedTo = max;
      }
      else
      {
        clippedTo = m_to;
      }

      return this.SnapCore( clippedFrom, clippedTo, ref value, out negativeDelta, out positiveDelta );
    }

    public double Snap( ref double validValue, double adjustment, out double negativeDelta, out double positiveDelta, double min, double max )
    {
      double returnValue;
      double clippedFrom;
      double clippedTo;
      double value;

      if( min >= m_from )
      {
        clippedFrom = min;
      }
      else
      {
        clippedFrom = m_from;
      }

      if( max <= m_to )
      {
        clippedTo = max;
      }
      else
      {
        clippedTo = m_to;
      }

      // Deltas are taken around the current valid value on a copy, so clamping here does not move
      // it.
      value = validValue;

      this.ComputeDeltas( clippedFrom, clippedTo, ref value, out negativeDelta, out positiveDelta );

      value = validValue + adjustment;

      bool valueOverStep;

      // A move beyond the delta on its side crosses a stop. Negative moves are first raised to the
      // next stop so that SnapCore's floor lands there: From 0, Step 10, value 20 and adjustment
      // -13 give 7, which is raised to 10.
      if( adjustment < 0 )
      {
        valueOverStep = ( adjustment < negativeDelta );

        if( valueOverStep )
        {
          double correction = ( value - m_from ) % m_step;
          if( correction > 0 )
          {
            value -= correction;
            value += m_step;
          }
        }
      }
      else
      {
        valueOverStep = ( adjustment > positiveDelta );
      }

      if( valueOverStep )
      {
        validValue = value;
        returnValue = this.SnapCore( clippedFrom, clippedTo, ref validValue, out negativeDelta, out positiveDelta );
      }
      else
      {
        // Within one step, validValue is left unchanged and the whole adjustment is returned.
        returnValue = adjustment;
      }

      return returnValue;
    }

    /// <summary>
    /// Changing From or To does not reorder a StepRuleCollection holding this rule, because the
    /// collection only sorts in Add.
    /// </summary>
    public double From
    {
      get
      {
        return m_from;
      }
      set
      {
        m_from = value;
      }
    }

    public double To
    {
      get
      {
        return m_to;
      }
      set
      {
        m_to = value;
      }
    }

    public double Step
    {
      get
      {
        return m_step;
      }
      set
      {
        m_step = value;
      }
    }

    protected double m_from;
    protected double m_to;
    protected double m_step;
  } // class StepRule
}
