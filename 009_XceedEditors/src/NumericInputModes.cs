namespace Xceed.Editors
{
  public enum NumericInputModes
  {
    /// <summary>
    /// Starts at 1, so default(NumericInputModes) is 0 and matches no member.
    /// </summary>
    FreeText = 1,
    InLineCalculator = 2,
    // The samples' name for InLineCalculator.
    Calculator = InLineCalculator
  };
}
