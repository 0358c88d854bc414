using System;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines a readonly Border that you cannot modify. See <see cref="Border"/> for more information.
  /// </summary>
  public interface IReadonlyBorder
  {
    /// <summary>
    /// Gets the border color, or null if the cell has border with automatic color.
    /// </summary>
    System.Nullable<Xceed.Drawing.Color> Color { get; }

    /// <summary>
    /// Gets the border style.
    /// </summary>
    LineStyle Style { get; }

    /// <summary>
    /// Gets the themed border color.
    /// </summary>
    ThemeColor ThemeColor { get; }

    /// <summary>
    /// Creates a modifiable copy of this border.
    /// </summary>
    /// <returns>Returns a modifiable copy of this border.</returns>
    Border Clone();
  }
}
