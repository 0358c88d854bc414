/*
 * Internal token kinds; parentheses, curly braces and argument separators each have their own
 * kind.
 */
namespace Xceed.Workbooks.NET
{
  internal enum TokenType
  {
    Operator,
    Function,
    Number,
    String,
    DateTime,
    Boolean,
    CellReference,
    RangeReference,
    ArgumentSeparator,
    OpenParenthesis,
    CloseParenthesis,
    OpenCurlyBrace,
    CloseCurlyBrace
  }
}
