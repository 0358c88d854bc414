/*
 * Keeps StepRules sorted by From then To and snaps values with them. Each Snap scans from the last
 * rule backwards and uses the first rule whose From to To contains the value, stopping early once
 * the value lies above a rule's To. When no rule is used, SnapMinMax clamps the value to min and
 * max and both deltas are zero. The shorter Snap overloads wrap the full one, and the adjustment
 * overload passes moves that cross a step to the protected Snap.
 */
using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  internal class StepRuleCollection : System.Collections.CollectionBase
  {
    public StepRuleCollection()
    {
    }

    public StepRuleCollection( StepRule item )
    {
      this.Add( item );
    }

    /// <summary>
    /// foreach casts each element to StepRule, so other types throw InvalidCastException, while
    /// null elements are skipped by Add.
    /// </summary>
    public StepRuleCollection( ICollection stepRules )
    {
      foreach( StepRule item in stepRules )
      {
        this.Add( item );
      }
    }

    public StepRuleCollection( params StepRule[] stepRules )
    {
      foreach( StepRule item in stepRules )
      {
        this.Add( item );
      }
    }

    public StepRuleCollection( double from, double to, double step )
    {
      this.Add( new StepRule( from, to, step ) );
    }

    public StepRuleCollection( double from, double step )
    {
      this.Add( new StepRule( from, step ) );
    }

    public StepRuleCollection( double step )
    {
      this.Add( new StepRule( step ) );
    }

    public static implicit operator StepRuleCollection( StepRule rule )
    {
      return new StepRuleCollection( rule );
    }

    public StepRule this[ int index ]
    {
      get
      {
        return (StepRule)this.InnerList[ index ];
      }
      // Writes straight into InnerList, so the sort order kept by Add is not enforced here.
      set
      {
        this.InnerList[ index ] = value;
      }
    }

    public double Snap( ref double value, double min, double max )
    {
      double negativeDelta;
      double positiveDelta;
      int stepRuleUsedIndex;

      return this.Snap( ref value, out negativeDelta, out positiveDelta, out stepRuleUsedIndex, min, max );
    }

    public double Snap( ref double value, out int stepRuleUsedIndex, double min, double max )
    {
      double negativeDelta;
      double positiveDelta;
      return this.Snap( ref value, out negativeDelta, out positiveDelta, out stepRuleUsedIndex, min, max );
    }

    public double Snap( ref double value, out StepRule stepRuleUsed, double min, double max )
    {
      double negativeDelta;
      double positiveDelta;
      int stepRuleUsedIndex;
      double clipped = this.Snap( ref value, out negativeDelta, out positiveDelta, out stepRuleUsedIndex, min, max );

      // The index is negative whenever no rule matched, which gives a null rule.
      if( stepRuleUsedIndex >= 0 )
      {
        stepRuleUsed = this[ stepRuleUsedIndex ];
        return clipped;
      }
      else
      {
        stepRuleUsed = null;
        return clipped;
      }
    }

    public double Snap( ref double value, out double negativeDelta, out double positiveDelta, out int stepRuleUsedIndex, double min, double max )
    {
      double currentValue;
      double clipped;
      double ruleTo;

      currentValue = value;
      clipped = 0;

      // default values
      negativeDelta = 0;
      positiveDelta = 0;

      int i;
      for( i = this.InnerList.Count - 1; i >= 0; i-- )
      {
        StepRule rule = (StepRule)this.InnerList[ i ];
        ruleTo = rule.To;

        if( ( currentValue <= ruleTo ) && ( currentValue >= rule.From ) )
        {
          clipped = rule.Snap( ref value, out negativeDelta, out positiveDelta, min, max );
          break;
        }

        // Setting -1 ends the loop because the decrement then makes it -2, so stepRuleUsedIndex is
        // -1 or -2 when no rule matches.
        if( currentValue > ruleTo )
        {
          i = -1;
        }
      }

      // no rule found: values are clipped, no zoom
      if( i < 0 )
      {
        clipped = this.SnapMinMax( ref value, min, max );

        // zooming disabled when outside range
        positiveDelta = 0;
        negativeDelta = 0;
      }

      stepRuleUsedIndex = i;
      return clipped;
    }

    public double Snap( ref double validValue, double adjustment, out double negativeDelta, out double positiveDelta, double min, double max )
    {
      double clipped;
      double currentValue = validValue;
      clipped = 0;
      positiveDelta = 0;
      negativeDelta = 0;

      double oldMinAdjusted;
      double ruleTo;

      int i;
      for( i = this.InnerList.Count - 1; i >= 0; i-- )
      {
        StepRule rule = (StepRule)this.InnerList[ i ];
        ruleTo = rule.To;
        if( ( currentValue <= ruleTo ) && ( currentValue >= rule.From ) )
        {
          oldMinAdjusted = currentValue;
          // Works on a copy, currentValue; validValue itself changes only in the branches below.
          clipped = rule.Snap( ref currentValue, adjustment, out negativeDelta, out positiveDelta, min, max );

          // remove clipping to avoid infinite loop,
          // do to rounding when adjustment is too small compared to step
          if( ( adjustment != 0 ) && ( currentValue != oldMinAdjusted ) )
          {
            // The move crossed a stop, so the raw target is resolved again; if it still falls in
            // this rule, the protected Snap keeps the already snapped currentValue.
            validValue += adjustment;
            clipped = this.Snap( ref validValue, ref negativeDelta, ref positiveDelta, currentValue, clipped, min, max, rule );
            break;
          }
          else
          {
            // validValue takes whatever value the rule left, and clipped holds what the rule
            // returned.
            validValue = currentValue;
            break;
          }
        }

        if( currentValue > ruleTo )
        {
          i = -1;
        }
      } // end of for

      // No rule covers the start value, so the adjustment is applied and the full Snap finds a
      // rule or clamps; i is reused as its out index.
      if( i < 0 )
      {
        validValue += adjustment;
        clipped = this.Snap( ref validValue, out negativeDelta, out positiveDelta, out i, min, max );
      }

      return clipped;
    }

    /// <summary>
    /// Called only after a crossing. Deltas come in by ref so that, when the target still lies in
    /// cachedRule, the deltas and clipped from that rule's earlier Snap are kept.
    /// </summary>
    protected double Snap( ref double value, ref double negativeDelta, ref double positiveDelta, double snappedValue, double clipped, double min, double max, StepRule cachedRule )
    {
      double currentValue = value;
      double ruleTo;

      int i;
      for( i = this.InnerList.Count - 1; i >= 0; i-- )
      {
        StepRule rule = (StepRule)this.InnerList[ i ];
        ruleTo = rule.To;

        if( ( currentValue <= ruleTo ) && ( currentValue >= rule.From ) )
        {
          if( rule != cachedRule )
          {
            // A different rule now covers the raw target, so that rule snaps it within min and
            // max.
            clipped = rule.Snap( ref value, out negativeDelta, out positiveDelta, min, max );
            break;
          }
          else
          {
            value = snappedValue;
            break;
          }
        }

        if( currentValue > ruleTo )
        {
          i = -1;
        }
      }

      // no rule found: values are clipped, no zoom
      if( i < 0 )
      {
        clipped = this.SnapMinMax( ref value, min, max );

        // zooming disabled when outside range
        negativeDelta = 0;
        positiveDelta = 0;
      }

      return clipped;
    }

    /// <summary>
    /// Returns the signed excess: with min 0 and max 100, a value of 120 becomes 100 and returns
    /// 20, and -5 becomes 0 and returns -5. NaN fails both tests and passes through with 0.
    /// </summary>
    protected double SnapMinMax( ref double value, double min, double max )
    {
      double clipped;
      double newValue = value;

      clipped = 0;

      if( newValue < min )
      {
        clipped = newValue - min;
        newValue = min;
      }
      else if( newValue > max )
      {
        clipped = newValue - max;
        newValue = max;
      }

      value = newValue;
      return clipped;
    }

    public int Add( double from, double to, double step )
    {
      StepRule item = new StepRule( from, to, step );
      return this.Add( item );
    }

    public int Add( StepRule item )
    {
      int index;

      if( item != null )
      {
        int count = this.InnerList.Count;
        // Walks back past every rule that sorts after item, so item lands after any equal rules.
        // With From 0 and From 100 present, adding From 50 stops at index 0 and inserts at 1.
        for( index = count - 1;
             ( index >= 0 ) && ( item.CompareTo( this.InnerList[ index ] ) < 0 );
             --index )
        {
        }
        if( index < 0 )
        {
          index = 0;
        }
        else
        {
          ++index;
        }
        if( index > count )
        {
          index = count;
        }

        this.InnerList.Insert( index, item );
      }
      else
      {
        // A null item is not stored, and -1 is returned.
        index = -1;
      }

      return index;
    }

    public void Remove( StepRule item )
    {
      if( item != null )
      {
        this.InnerList.Remove( item );
      }
    }
  }
}
