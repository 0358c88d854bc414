/*
 * Computes the harmonic mean, n divided by the sum of the reciprocals of n positive values, as a
 * running statistic. Long and Double inputs share a double reciprocal sum, while Decimal inputs
 * use a decimal sum. A zero or negative value, or an overflow, sets the count to -1, after which
 * both getters throw OverflowException until Reset. InitRunningStat carries the sums and the count
 * over from a previous instance.
 */
using System;
using Xceed.Utils;

namespace Xceed.Grid.Stats
{
  internal class HarmonicMeanFunction : RunningStatFunctionBase
  {
    static internal readonly Type HarmonicMeanFunctionType = typeof( HarmonicMeanFunction );

    public HarmonicMeanFunction( Type resultDataType, Type accumulationDataType )
      : base( resultDataType, accumulationDataType )
    {
      if( this.AccumulationType == NumericalTypeEnum.NotNumerical )
      {
        m_invalidDataType = true;
      }
    }

    public override void Accumulate( object value )
    {
      // A negative count means the series is already invalid, so accumulation stops.
      if( ( value == null ) || ( value is DBNull ) || ( m_count < 0 ) || ( m_invalidDataType ) )
        return;

      try
      {
        switch( this.AccumulationType )
        {
          case NumericalTypeEnum.Long:
          case NumericalTypeEnum.Double:
            // Long values are read as double so that 1 / value is not integer division: for 4 it
            // gives 0.25 instead of 0.
            double doubleValue = System.Convert.ToDouble( value, this.FormatProvider );
            if( doubleValue > 0 )
            {
              // For values 1 and 4 the sum becomes 1 + 0.25 = 1.25; with a count of 2 the result
              // is 2 / 1.25 = 1.6.
              m_doubleSum += 1 / doubleValue;
              m_count = checked( m_count + 1 );
            }
            else
            {
              m_count = -1;
            }
            break;
          case NumericalTypeEnum.Decimal:
            decimal decimalValue = System.Convert.ToDecimal( value, this.FormatProvider );
            if( decimalValue > 0 )
            {
              // Decimal keeps the reciprocals in decimal precision; 1 / 3 is rounded to decimal's
              // 28 to 29 digits.
              m_decimalSum += 1 / decimalValue;
              m_count = checked( m_count + 1 );
            }
            else
            {
              m_count = -1;
            }
            break;
        }
      }
      catch( InvalidCastException ex )
      {
        throw new ArgumentException( "The value is not of a supported numerical type.", "value", ex );
      }
      catch( OverflowException )
      {
        // Overflow from the conversion or the checked increment becomes the sticky -1 marker.
        m_count = -1;
      }
    }

    public override object GetResult()
    {
      if( m_invalidDataType )
        throw new InvalidOperationException( "An invalid datatype was used for the Harmonic Mean statistical function." );

      if( m_count < 0 )
        throw new OverflowException();

      if( m_count == 0 )
        return null;

      switch( this.AccumulationType )
      {
        case NumericalTypeEnum.Long:
        case NumericalTypeEnum.Double:
          // Long count divided by a double sum gives a double, which is then converted to the
          // result type.
          return System.Convert.ChangeType( m_count / m_doubleSum, this.ResultDataType, this.FormatProvider );
        case NumericalTypeEnum.Decimal:
          // Long count divided by a decimal sum gives a decimal.
          return System.Convert.ChangeType( m_count / m_decimalSum, this.ResultDataType, this.FormatProvider );
        default:
          //As an invalid datatype is checked for in the constructor or Accumulate() should never be called if the
          //datatype was incorrect this should never be hit. I've left it just in case
          throw new GridInternalException( "An invalid datatype was used for the Harmonic Mean statistical function." );
      }
    }

    public override object GetPreciseResult()
    {
      if( m_invalidDataType )
        throw new InvalidOperationException( "An invalid datatype was used for the Harmonic Mean statistical function." );

      if( m_count < 0 )
        throw new OverflowException();

      if( m_count == 0 )
        return null;

      switch( this.AccumulationType )
      {
        case NumericalTypeEnum.Long:
        case NumericalTypeEnum.Double:
          return System.Convert.ToDouble( m_count ) / m_doubleSum;
        case NumericalTypeEnum.Decimal:
          return System.Convert.ToDecimal( m_count ) / m_decimalSum;
        default:
          //As an invalid datatype is checked for in the constructor or Accumulate() should never be called if the
          //datatype was incorrect this should never be hit. I've left it just in case
          throw new GridInternalException( "An invalid datatype was used for the Harmonic Mean statistical function." );
      }
    }

    public override void Reset()
    {
      // Both sums are cleared even though only the one matching the accumulation type is used.
      m_doubleSum = 0;
      m_decimalSum = 0;
      m_count = 0;
    }
    public override void InitRunningStat( StatFunctionBase previousStatFunction )
    {
      HarmonicMeanFunction previousHmeanFunction = previousStatFunction as HarmonicMeanFunction;
      if( previousHmeanFunction == null )
      {
        throw new GridInternalException( "Invalid running stat initialization." );
      }

      m_decimalSum = previousHmeanFunction.m_decimalSum;
      m_doubleSum = previousHmeanFunction.m_doubleSum;
      m_count = previousHmeanFunction.m_count;
    }

    private double m_doubleSum;
    private decimal m_decimalSum;

    private long m_count;

    private bool m_invalidDataType;
  }
}
