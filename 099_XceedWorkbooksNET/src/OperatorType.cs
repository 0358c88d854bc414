/*
 * Internal operator kinds; NotApplicable, value 0, is the default for fields never set.
 */
namespace Xceed.Workbooks.NET
{
  internal enum OperatorType
  {
    NotApplicable,
    Plus,
    Minus,
    Multiply,
    Divide,
    Power,
    Equal,
    NotEqual,
    GreaterThan,
    GreaterThanOrEqual,
    LessThan,
    LessThanOrEqual,
    Concatenate
  }
}
