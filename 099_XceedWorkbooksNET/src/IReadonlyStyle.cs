namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the collection of formatting that apply to a cell. See <see cref="Style"/> for more information.
  /// </summary>
  public interface IReadonlyStyle
  {
    /// <summary>
    /// Gets the alignment applied to the cell.
    /// </summary>
    Alignment Alignment { get; }

    /// <summary>
    /// Gets the collection of borders applied to the cell.
    /// </summary>
    BorderCollection Borders { get; }

    /// <summary>
    /// Gets the type of this style.
    /// </summary>
    BuiltinStyleType BuiltinType { get; }

    /// <summary>
    /// Gets the custom number format for this style, or string.Empty if this style has a predefined number format.
    /// </summary>
    string CustomFormat { get; }

    /// <summary>
    /// Gets the fill applied to the cell.
    /// </summary>
    Fill Fill { get; }

    /// <summary>
    /// Gets the font attributes applied to the cell.
    /// </summary>
    Font Font { get; }

    /// <summary>
    /// Gets the id for the predefined number format applied to this style, or -1 if this style has a custom number format.
    /// </summary>
    int PredefinedNumberFormatId { get; }

    /// <summary>
    /// Gets the cell protection applied to the cell.
    /// </summary>
    Protection Protection { get; }

    /// <summary>
    /// Creates a modifiable copy of this style.
    /// </summary>
    /// <returns>Returns a modifiable copy of this style.</returns>
    Style Clone();
  }
}
