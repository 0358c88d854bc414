namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Abstract marker base between Expression and the expressions that evaluate to one specific
  /// type.
  /// </summary>
  internal abstract class TypedExpression : Expression
  {
    // Summary:
    //   Initializes a new instance of the TypedExpression class.
    public TypedExpression()
    {
    }
  }
}
