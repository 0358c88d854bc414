/*
 * Counts values that are neither null nor DBNull, as a running statistic that can resume from a
 * previous CountFunction. Hitting long.MaxValue sets the count to -1. This marker sticks: both
 * getters throw OverflowException until Reset.
 */
using System;

namespace Xceed.Grid.Stats
{
  internal class CountFunction : RunningStatFunctionBase
  {
    static internal readonly Type CountFunctionType = typeof( CountFunction );

    public CountFunction( Type resultDataType, Type accumulationDataType )
      : base( resultDataType, accumulationDataType )
    {
    }

    public override void Accumulate( object value )
    {
      // A negative count means overflow was already recorded, so further values are ignored.
      if( ( value == null ) || ( value is DBNull ) || ( m_count < 0 ) )
        return;

      if( m_count < long.MaxValue )
      {
        ++m_count;
        return;
      }

      m_count = -1;
    }

    public override object GetResult()
    {
      if( m_count < 0 )
        throw new OverflowException();

      return System.Convert.ChangeType( m_count, this.ResultDataType, this.FormatProvider );
    }

    public override object GetPreciseResult()
    {
      if( m_count < 0 )
        throw new OverflowException();

      return m_count;
    }

    public override void Reset()
    {
      m_count = 0;
    }

    public override void InitRunningStat( StatFunctionBase previousStatFunction )
    {
      CountFunction previousCountFunction = previousStatFunction as CountFunction;
      if( previousCountFunction == null )
      {
        throw new GridInternalException( "Invalid running stat initialization." );
      }

      // Copies the previous count as is, including a -1 overflow marker.
      this.m_count = previousCountFunction.m_count;
    }

    private long m_count;
  }
}
