/*
 * Two calculator error kinds: Overflow (0) and DivisionByZero (1).
 */
namespace Xceed.Editors
{
  public enum CalculatorErrors
  {
    Overflow,
    DivisionByZero
  };
}
