// Stand-in (stubs/): the validation library is not in the repository; only the members the callers use, written from them.
using System;
using System.Globalization;

namespace Xceed.Validation
{
  /// <summary>
  /// A rule a value must meet. The provider evaluates it for the control or grid cell it is set
  /// on, with that control's text or that cell's value.
  /// </summary>
  public abstract class ValidationExpression
  {
    public ValidationLevel ValidationLevel
    {
      get { return m_validationLevel; }
      set { m_validationLevel = value; }
    }

    /// <summary>
    /// Checks value, read from target (a Control or a grid Cell). When it fails, errorText says why.
    /// </summary>
    protected internal abstract bool Evaluate( object target, object value, out string errorText );

    private ValidationLevel m_validationLevel = ValidationLevel.OnLeave;
  }

  /// <summary>
  /// A named criterion. An empty value (null, DBNull or empty text) fails when the field is
  /// required and passes otherwise; any other value is checked by the criterion itself.
  /// </summary>
  public abstract class ValidationCriterion : ValidationExpression
  {
    public string CriterionName
    {
      get { return m_criterionName; }
      set { m_criterionName = ( value == null ) ? string.Empty : value; }
    }

    public bool RequiredField
    {
      get { return m_requiredField; }
      set { m_requiredField = value; }
    }

    protected internal override bool Evaluate( object target, object value, out string errorText )
    {
      errorText = string.Empty;

      if( ValidationCriterion.IsEmpty( value ) )
      {
        if( !m_requiredField )
          return true;

        errorText = this.FormatError( "a value is required." );
        return false;
      }

      string reason;

      if( this.EvaluateValue( target, value, out reason ) )
        return true;

      errorText = this.FormatError( reason );
      return false;
    }

    /// <summary>
    /// Checks a value that is not empty; reason completes "the value ..." when it fails.
    /// </summary>
    protected abstract bool EvaluateValue( object target, object value, out string reason );

    private string FormatError( string reason )
    {
      return ( m_criterionName.Length > 0 ) ? m_criterionName + ": " + reason : char.ToUpper( reason[ 0 ] ) + reason.Substring( 1 );
    }

    internal static bool IsEmpty( object value )
    {
      return ( value == null ) || ( value == DBNull.Value ) || ( ( value is string ) && ( ( ( string )value ).Length == 0 ) );
    }

    /// <summary>
    /// Compares two values: as numbers when both are numbers or text that reads as one, as text
    /// when one is text and neither is a number, else through IComparable when both have the same
    /// type. Returns false when they cannot be compared.
    /// </summary>
    internal static bool Compare( object left, object right, CompareValueOperator op )
    {
      int result;

      if( !ValidationCriterion.TryCompare( left, right, out result ) )
        return false;

      switch( op )
      {
        case CompareValueOperator.GreaterThanOrEqual:
          return result >= 0;
        case CompareValueOperator.LessThanOrEqual:
          return result <= 0;
        default:
          throw new ArgumentOutOfRangeException( "op" );
      }
    }

    internal static string GetOperatorText( CompareValueOperator op )
    {
      return ( op == CompareValueOperator.GreaterThanOrEqual ) ? "greater than or equal to" : "less than or equal to";
    }

    private static bool TryCompare( object left, object right, out int result )
    {
      result = 0;
      decimal leftNumber;
      decimal rightNumber;
      bool leftIsNumber = ValidationCriterion.TryGetNumber( left, out leftNumber );
      bool rightIsNumber = ValidationCriterion.TryGetNumber( right, out rightNumber );

      if( leftIsNumber && rightIsNumber )
      {
        result = leftNumber.CompareTo( rightNumber );
        return true;
      }

      if( ValidationCriterion.IsNumericType( left ) || ValidationCriterion.IsNumericType( right ) )
        return false;

      if( ( left is string ) || ( right is string ) )
      {
        result = string.Compare( Convert.ToString( left, CultureInfo.CurrentCulture ), Convert.ToString( right, CultureInfo.CurrentCulture ), StringComparison.CurrentCulture );
        return true;
      }

      IComparable comparable = left as IComparable;

      if( ( comparable == null ) || ( left.GetType() != right.GetType() ) )
        return false;

      result = comparable.CompareTo( right );
      return true;
    }

    private static bool TryGetNumber( object value, out decimal number )
    {
      number = 0m;

      if( ValidationCriterion.IsNumericType( value ) )
      {
        try
        {
          number = Convert.ToDecimal( value, CultureInfo.InvariantCulture );
          return true;
        }
        catch( OverflowException )
        {
          return false;
        }
      }

      string text = value as string;

      return ( text != null ) && decimal.TryParse( text.Trim(), NumberStyles.Number, CultureInfo.CurrentCulture, out number );
    }

    private static bool IsNumericType( object value )
    {
      switch( Convert.GetTypeCode( value ) )
      {
        case TypeCode.Byte:
        case TypeCode.SByte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
        case TypeCode.UInt64:
        case TypeCode.Single:
        case TypeCode.Double:
        case TypeCode.Decimal:
          return true;
        default:
          return false;
      }
    }

    private string m_criterionName = string.Empty;
    private bool m_requiredField; // = false
  }
}
