/*
 * Computes an average without accumulating anything itself. Sum and Count are declared as
 * prerequisites, and their results arrive through InitPrerequisiteValues; GetResult and
 * GetPreciseResult then divide one by the other. Accumulate is empty, so the result depends
 * entirely on those injected values. A non-numerical accumulation type is only flagged at
 * construction and makes both getters throw later. A zero count yields null rather than a division
 * by zero.
 */
using System;
using Xceed.Utils;

namespace Xceed.Grid.Stats
{
  internal class AverageFunction : StatFunctionBase
  {
    internal static readonly Type AverageFunctionType = typeof( AverageFunction );

    public AverageFunction( Type resultDataType, Type accumulationDataType )
      : base( resultDataType, accumulationDataType )
    {
      // Flagging instead of throwing lets construction succeed; the error appears only when a
      // result is read.
      if( this.AccumulationType == NumericalTypeEnum.NotNumerical )
      {
        m_invalidDataType = true;
      }
    }

    public override void Accumulate( object value ) { }

    public override object GetResult()
    {
      if( m_invalidDataType )
        throw new InvalidOperationException(
          "An invalid datatype was used for the Average statistical function." );

      if( m_count == 0 )
        return null;

      // The working type is the wider of the result and accumulation types. Sum 7 over count 2
      // gives 3.5 when Double wins, but 3 when both are integral, because the Long case divides
      // long by long and truncates.
      switch( this.GetWorkingType() )
      {
        case StatFunctionBase.NumericalTypeEnum.Long:
          return System.Convert.ChangeType( System.Convert.ToInt64( m_sum ) / m_count,
            this.ResultDataType, this.FormatProvider );
        case StatFunctionBase.NumericalTypeEnum.Double:
          return System.Convert.ChangeType( System.Convert.ToDouble( m_sum ) / m_count,
            this.ResultDataType, this.FormatProvider );
        case StatFunctionBase.NumericalTypeEnum.Decimal:
          return System.Convert.ChangeType( System.Convert.ToDecimal( m_sum ) / m_count,
            this.ResultDataType, this.FormatProvider );
        default:
          throw new GridInternalException(
            "An invalid datatype was used for the Average statistical function." );
      }
    }

    public override object GetPreciseResult()
    {
      if( m_invalidDataType )
        throw new InvalidOperationException(
          "An invalid datatype was used for the Average statistical function." );

      if( m_count == 0 )
        return null;

      // Ignores the result type: Long and Double both divide as double, so sum 7 over count 2
      // gives 3.5 even for integer columns.
      switch( this.AccumulationType )
      {
        case StatFunctionBase.NumericalTypeEnum.Long:
        case StatFunctionBase.NumericalTypeEnum.Double:
          return System.Convert.ToDouble( m_sum, this.FormatProvider ) / m_count;
        case StatFunctionBase.NumericalTypeEnum.Decimal:
          return System.Convert.ToDecimal( m_sum, this.FormatProvider ) / m_count;
        default:
          throw new GridInternalException(
            "An invalid datatype was used for the Average statistical function." );
      }
    }

    public override void Reset()
    {
      m_sum = null;
      m_count = 0;
    }

    protected internal override StatFunction[] PrerequisiteStatFunctions
    {
      get
      {
        return s_prerequisites;
      }
    }

    protected internal override void InitPrerequisiteValues( object[] results )
    {
      base.InitPrerequisiteValues( results );

      // The indices follow the order in s_prerequisites: 0 is Sum and 1 is Count.
      m_sum = results[ 0 ];
      m_count = System.Convert.ToInt64( results[ 1 ] );
    }

    /// <summary>
    /// The static constructor fixes the prerequisite order that InitPrerequisiteValues reads by
    /// index.
    /// </summary>
    static AverageFunction()
    {
      s_prerequisites = new StatFunction[ 2 ];
      s_prerequisites[ 0 ] = StatFunction.Sum;
      s_prerequisites[ 1 ] = StatFunction.Count;
    }

    private object m_sum;
    private long m_count = 0;
    private bool m_invalidDataType = false;

    private static StatFunction[] s_prerequisites = null;

  }
}
