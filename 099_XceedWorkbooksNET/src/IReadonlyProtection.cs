namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the protection for a cell or style. See <see cref="Protection"/> for more information.
  /// </summary>
  public interface IReadonlyProtection
  {
    /// <summary>
    /// Gets true if formulas are hidden from showing on screen, false otherwise.
    /// </summary>
    bool HiddenFormula { get; }

    /// <summary>
    /// Gets true if the cell is locked, false otherwise.
    /// </summary>
    bool Locked { get; }

    /// <summary>
    /// Creates a modifiable copy of this protection.
    /// </summary>
    /// <returns>Returns a modifiable copy of this protection.</returns>
    Protection Clone();
  }
}
