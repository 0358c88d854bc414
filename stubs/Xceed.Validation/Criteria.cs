// Stand-in (stubs/): the validation library is not in the repository; only the members the callers use, written from them.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xceed.Grid;

namespace Xceed.Validation
{
  /// <summary>
  /// The value, as text, must match a regular expression.
  /// </summary>
  public class RegularExpressionCriterion : ValidationCriterion
  {
    public string RegularExpression
    {
      get { return m_regularExpression; }
      set { m_regularExpression = ( value == null ) ? string.Empty : value; }
    }

    protected override bool EvaluateValue( object target, object value, out string reason )
    {
      reason = "the value must match the pattern " + m_regularExpression + ".";
      return Regex.IsMatch( Convert.ToString( value, CultureInfo.CurrentCulture ), m_regularExpression );
    }

    private string m_regularExpression = string.Empty;
  }

  /// <summary>
  /// The value compared with a constant must meet the operator.
  /// </summary>
  public class ConstantValueCriterion : ValidationCriterion
  {
    public object Constant
    {
      get { return m_constant; }
      set { m_constant = value; }
    }

    public CompareValueOperator Operator
    {
      get { return m_operator; }
      set { m_operator = value; }
    }

    protected override bool EvaluateValue( object target, object value, out string reason )
    {
      reason = "the value must be " + ValidationCriterion.GetOperatorText( m_operator ) + " " + Convert.ToString( m_constant, CultureInfo.CurrentCulture ) + ".";
      return ( m_constant != null ) && ValidationCriterion.Compare( value, m_constant, m_operator );
    }

    private object m_constant; // = null
    private CompareValueOperator m_operator = CompareValueOperator.GreaterThanOrEqual;
  }

  /// <summary>
  /// The value of a grid cell compared with the value of another cell of the same row (the one
  /// of FieldName) must meet the operator. It fails when that cell is missing or empty, and on
  /// anything but a grid cell.
  /// </summary>
  public class InputCellValueCriterion : ValidationCriterion
  {
    public string FieldName
    {
      get { return m_fieldName; }
      set { m_fieldName = ( value == null ) ? string.Empty : value; }
    }

    public CompareValueOperator Operator
    {
      get { return m_operator; }
      set { m_operator = value; }
    }

    protected override bool EvaluateValue( object target, object value, out string reason )
    {
      reason = "the value must be " + ValidationCriterion.GetOperatorText( m_operator ) + " the value of " + m_fieldName + ".";

      Cell cell = target as Cell;
      Cell other = ( ( cell == null ) || ( cell.ParentRow == null ) ) ? null : cell.ParentRow.Cells[ m_fieldName ];

      if( other == null )
        return false;

      object otherValue = other.Value;

      if( ValidationCriterion.IsEmpty( otherValue ) )
      {
        reason = "the value of " + m_fieldName + " is missing.";
        return false;
      }

      return ValidationCriterion.Compare( value, otherValue, m_operator );
    }

    private string m_fieldName = string.Empty;
    private CompareValueOperator m_operator = CompareValueOperator.GreaterThanOrEqual;
  }
}
