/*
 * Shared base for the statistical functions. At construction it classifies the accumulation type
 * as Long, Double, Decimal or NotNumerical, and it holds the result type and the format provider
 * used by every conversion. It declares the accumulate, result and reset contract. Functions built
 * from other functions' results declare them through PrerequisiteStatFunctions and receive them in
 * InitPrerequisiteValues, whose base version checks only the array length.
 */
using System;
using System.Threading;
using Xceed.Utils;

namespace Xceed.Grid.Stats
{
  internal abstract class StatFunctionBase
  {
    public StatFunctionBase( Type resultDataType, Type accumulationDataType )
    {
      // Only the result type is required; a null accumulation type matches no known type and
      // becomes NotNumerical.
      if( resultDataType == null )
        throw new ArgumentNullException( "resultDataType" );

      m_accumulationType = this.GetNumericalType( accumulationDataType );
      m_resultDataType = resultDataType;
    }

    public abstract void Accumulate( object value );

    public abstract object GetResult();

    public abstract object GetPreciseResult();

    public abstract void Reset();

    public IFormatProvider FormatProvider
    {
      get
      {
        return m_formatProvider;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "FormatProvider" );

        m_formatProvider = value;
      }
    }

    protected Type ResultDataType
    {
      get
      {
        return m_resultDataType;
      }
    }

    protected NumericalTypeEnum AccumulationType
    {
      get
      {
        return m_accumulationType;
      }
    }

    protected NumericalTypeEnum GetWorkingType()
    {
      // The result type defines the conversion of all input values and the final output of
      // any statistical result. If the resulting data type is in the floating point family,
      // the later must then be used for all processing. Otherwise, the larger of the
      // accumulation data type (discovered from the input value) and the result type must be used.

      NumericalTypeEnum resultType = this.GetNumericalType( m_resultDataType );
      NumericalTypeEnum accumulationType = m_accumulationType;

      // With Int32 accumulation and a Decimal result the working type is Decimal; with Int32 on
      // both sides it stays Long.
      NumericalTypeEnum workingType = accumulationType;

      if( ( resultType == NumericalTypeEnum.Double )
        || ( accumulationType == NumericalTypeEnum.Double ) )
      {
        workingType = NumericalTypeEnum.Double;
      }

      // Decimal is checked after Double, so it wins when one side is Double and the other is
      // Decimal.
      if( ( resultType == NumericalTypeEnum.Decimal )
        || ( accumulationType == NumericalTypeEnum.Decimal ) )
      {
        workingType = NumericalTypeEnum.Decimal;
      }

      return workingType;
    }

    protected internal virtual StatFunction[] PrerequisiteStatFunctions
    {
      get
      {
        return null;
      }
    }

    protected internal virtual void InitPrerequisiteValues( object[] results )
    {
      if( results == null )
        throw new ArgumentNullException( "results" );

      // The results must match the prerequisite list one-to-one, in the same order.
      if( results.Length != this.PrerequisiteStatFunctions.Length )
        throw new GridInternalException( "Discrepancy between the expected prerequiste function count and the actual results received." );
    }

    private NumericalTypeEnum GetNumericalType( Type resultDataType )
    {
      // Char and the unsigned types, including UInt64, are grouped with the signed integers as
      // Long.
      if( ( resultDataType == SystemTypes.SByteType ) ||
        ( resultDataType == SystemTypes.ByteType ) ||
        ( resultDataType == SystemTypes.CharType ) ||
        ( resultDataType == SystemTypes.Int16Type ) ||
        ( resultDataType == SystemTypes.UInt16Type ) ||
        ( resultDataType == SystemTypes.Int32Type ) ||
        ( resultDataType == SystemTypes.UInt32Type ) ||
        ( resultDataType == SystemTypes.Int64Type ) ||
        ( resultDataType == SystemTypes.UInt64Type ) )
      {
        return NumericalTypeEnum.Long;
      }

      if( ( resultDataType == SystemTypes.SingleType ) ||
        ( resultDataType == SystemTypes.DoubleType ) )
      {
        return NumericalTypeEnum.Double;
      }

      if( resultDataType == SystemTypes.DecimalType )
      {
        return NumericalTypeEnum.Decimal;
      }

      return NumericalTypeEnum.NotNumerical;
    }

    private Type m_resultDataType;
    private NumericalTypeEnum m_accumulationType;
    /// <summary>
    /// The field initializer runs at construction, so the default is the culture of the thread that
    /// creates the instance.
    /// </summary>
    private IFormatProvider m_formatProvider = Thread.CurrentThread.CurrentCulture;

    /// <summary>
    /// NotNumerical is 0, so it is also the default value of an unassigned field of this type.
    /// </summary>
    protected enum NumericalTypeEnum
    {
      NotNumerical = 0,
      Long = 1,
      Double = 2,
      Decimal = 3
    }
  }
}
