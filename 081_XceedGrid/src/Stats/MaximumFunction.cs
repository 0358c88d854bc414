/*
 * Tracks the largest value seen, as a running statistic. Each value is first converted to the
 * result type. It is then compared with a comparer set through IComparisonFunction, or by its own
 * IComparable implementation when no comparer is set. The first non-null value is stored without
 * comparison. The result is the stored object itself, null when nothing was accumulated.
 */
using System;
using System.Collections;
using System.Reflection;
using Xceed.Utils;

namespace Xceed.Grid.Stats
{
  internal class MaximumFunction : RunningStatFunctionBase, IComparisonFunction
  {
    static internal readonly Type MaximumFunctionType = typeof( MaximumFunction );

    public MaximumFunction( Type resultDataType, Type accumulationDataType )
      : base( resultDataType, accumulationDataType )
    {
      // Validity depends on IComparable rather than numeric category, so any comparable type, such
      // as String or DateTime, is accepted.
      if( !typeof( IComparable ).IsAssignableFrom( accumulationDataType ) )
      {
        m_invalidDataType = true;
      }
    }

    public override void Accumulate( object value )
    {
      if( ( value == null ) || ( value is DBNull ) || ( m_invalidDataType ) )
        return;

      try
      {
        // Converting before comparing means stored and incoming values always share the result
        // type.
        object newValue = System.Convert.ChangeType( value, this.ResultDataType, this.FormatProvider );

        if( m_max == null )
        {
          m_max = newValue;
        }
        else if( m_dataComparer != null )
        {
          // The comparer path compares and stores the converted value, like the first value
          // stored.
          if( m_dataComparer.Compare( newValue, m_max ) > 0 )
          {
            m_max = newValue;
          }
        }
        else
        {
          IComparable newComparableValue = newValue as IComparable;
          if( newComparableValue == null )
          {
            throw new ArgumentException( "The value is not of a supported numerical type.", "value" );
          }

          // The comparison is strictly greater, so among equal values the first one seen is kept.
          if( newComparableValue.CompareTo( m_max ) > 0 )
          {
            m_max = newValue;
          }
        }
      }
      catch( InvalidCastException ex )
      {
        // A failed conversion to the result type is reported as an unsupported argument.
        throw new ArgumentException( "The value is of an unsupported data type for this statistical function.", "value", ex );
      }
    }

    public override object GetResult()
    {
      return m_max;
    }

    public override object GetPreciseResult()
    {
      return m_max;
    }

    public override void Reset()
    {
      m_max = null;
    }

    public override void InitRunningStat( StatFunctionBase previousStatFunction )
    {
      MaximumFunction previousMaximumFunction = previousStatFunction as MaximumFunction;
      if( previousMaximumFunction == null )
      {
        throw new GridInternalException( "Invalid running stat initialization." );
      }

      m_max = previousMaximumFunction.m_max;
    }

    #region IComparisonFunction Members

    IComparer IComparisonFunction.DataComparer
    {
      get
      {
        return m_dataComparer;
      }
      set
      {
        m_dataComparer = value;
      }
    }

    #endregion

    private object m_max;
    private bool m_invalidDataType;
    private IComparer m_dataComparer;
  }
}
