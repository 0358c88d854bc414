using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The filter viewer shows its image only for AnyValue.
  /// </summary>
  public enum FilterKeyType
  {
    /// <summary>
    /// Represents a 'wildcard' value (or all values).
    /// </summary>
    AnyValue = 0,
    /// <summary>
    /// Represents an empty value.
    /// </summary>
    NullValue = 1,
    /// <summary>
    /// Represents an explicit value.
    /// </summary>
    TrueValue = 2
  }
}
