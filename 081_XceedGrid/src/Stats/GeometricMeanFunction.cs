/*
 * Computes the geometric mean, the n-th root of the product of n positive values, as a running
 * statistic. Accumulate multiplies each value into the product field that matches the accumulation
 * type and counts it. A zero or negative value, or an overflow, sets the count to -1, which makes
 * both getters throw OverflowException until Reset. InitRunningStat copies all three products and
 * the count from a previous instance so accumulation can continue.
 */
using System;
using Xceed.Utils;

namespace Xceed.Grid.Stats
{
  internal class GeometricMeanFunction : RunningStatFunctionBase
  {
    static internal readonly Type GeometricMeanFunctionType = typeof( GeometricMeanFunction );

    public GeometricMeanFunction( Type resultDataType, Type accumulationDataType )
      : base( resultDataType, accumulationDataType )
    {
      if( this.AccumulationType == NumericalTypeEnum.NotNumerical )
      {
        m_invalidDataType = true;
      }
    }

    public override void Accumulate( object value )
    {
      // Once the count is -1 the series stays invalid; later values cannot repair it.
      if( ( value == null ) || ( value is DBNull ) || ( m_count < 0 ) || ( m_invalidDataType ) )
        return;

      try
      {
        switch( this.AccumulationType )
        {
          case NumericalTypeEnum.Long:
            long longValue = System.Convert.ToInt64( value, this.FormatProvider );
            // A zero or negative value is not skipped: it marks the count -1, so one such value
            // makes the whole result throw.
            if( longValue > 0 )
            {
              //OverflowException if the multiplication overflows
              m_longProduct = checked( m_longProduct * longValue );
              //OverflowException if the increment overflows
              m_count = checked( m_count + 1 );
            }
            else
            {
              m_count = -1;
            }
            break;
          case NumericalTypeEnum.Double:
            double doubleValue = System.Convert.ToDouble( value, this.FormatProvider );
            if( doubleValue > 0 )
            {
              // Double multiplication raises no exception; a product too large becomes infinity,
              // and so does the result.
              m_doubleProduct *= doubleValue;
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
              // Decimal multiplication throws OverflowException when the product is out of range,
              // and the catch below turns it into the -1 marker.
              m_decimalProduct *= decimalValue;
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
        // A conversion failure is reported to the caller, unlike overflow, which is only recorded.
        throw new ArgumentException( "The value is not of a supported numerical type.", "value", ex );
      }
      catch( OverflowException )
      {
        // Overflow from the checked long math, decimal multiplication or the Convert calls becomes
        // the sticky -1 marker.
        m_count = -1;
      }
    }

    public override object GetResult()
    {
      if( m_invalidDataType )
        throw new InvalidOperationException( "An invalid datatype was used for the Geometric Mean statistical function." );

      if( m_count < 0 )
        throw new OverflowException();

      if( m_count == 0 )
        return null;

      //The geometric mean is product^(1/n)
      switch( this.AccumulationType )
      {
        case NumericalTypeEnum.Long:
          // For long values 2 and 8 the product is 16 and the count 2, so Pow(16, 0.5) gives 4,
          // which is then converted to the result type.
          return System.Convert.ChangeType( Math.Pow( System.Convert.ToDouble( m_longProduct ), 1.0 / m_count ), this.ResultDataType, this.FormatProvider );
        case NumericalTypeEnum.Double:
          return System.Convert.ChangeType( Math.Pow( m_doubleProduct, 1.0 / m_count ), this.ResultDataType, this.FormatProvider );
        case NumericalTypeEnum.Decimal:
          return System.Convert.ChangeType( Math.Pow( System.Convert.ToDouble( m_decimalProduct ), 1.0 / m_count ), this.ResultDataType, this.FormatProvider );
        default:
          //As an invalid datatype is checked for in the constructor or Accumulate() should never be called if the
          //datatype was incorrect this should never be hit. I've left it just in case
          throw new GridInternalException( "An invalid datatype was used for the Geometric Mean statistical function." );
      }
    }

    public override object GetPreciseResult()
    {
      if( m_invalidDataType )
        throw new InvalidOperationException( "An invalid datatype was used for the Geometric Mean statistical function." );

      if( m_count < 0 )
        throw new OverflowException();

      if( m_count == 0 )
        return null;

      //The geometric mean is product^(1/n)
      switch( this.AccumulationType )
      {
        case NumericalTypeEnum.Long:
          // The precise result is always a double, whatever the accumulation type.
          return Math.Pow( System.Convert.ToDouble( m_longProduct ), 1.0 / m_count );
        case NumericalTypeEnum.Double:
          return Math.Pow( m_doubleProduct, 1.0 / m_count );
        case NumericalTypeEnum.Decimal:
          return Math.Pow( System.Convert.ToDouble( m_decimalProduct ), 1.0 / m_count );
        default:
          //As an invalid datatype is checked for in the constructor or Accumulate() should never be called if the
          //datatype was incorrect this should never be hit. I've left it just in case
          throw new GridInternalException( "An invalid datatype was used for the Geometric Mean statistical function." );
      }
    }

    public override void Reset()
    {
      m_count = 0;
      // Products restart at 1, the identity for multiplication; 0 would make every later product
      // 0.
      m_longProduct = 1;
      m_doubleProduct = 1;
      m_decimalProduct = 1;
    }

    public override void InitRunningStat( StatFunctionBase previousStatFunction )
    {
      GeometricMeanFunction previousGmeanFunction = previousStatFunction as GeometricMeanFunction;
      if( previousGmeanFunction == null )
      {
        throw new GridInternalException( "Invalid running stat initialization." );
      }

      // All three products are copied even though only the one matching the accumulation type is
      // ever used.
      this.m_decimalProduct = previousGmeanFunction.m_decimalProduct;
      this.m_doubleProduct = previousGmeanFunction.m_doubleProduct;
      this.m_longProduct = previousGmeanFunction.m_longProduct;

      this.m_count = previousGmeanFunction.m_count;
    }

    private long m_count;
    private bool m_invalidDataType;

    private long m_longProduct = 1;
    private double m_doubleProduct = 1.0;
    private decimal m_decimalProduct = 1;
  }
}
