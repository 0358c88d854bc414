using System;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines a readonly Fill that you cannot modify. See <see cref="Fill"/> for more information.
  /// </summary>
  public interface IReadonlyFill
  {
    /// <summary>
    /// Gets the background color for the solid fill, or null if the solid fill has automatic color.
    /// </summary>
    System.Nullable<Xceed.Drawing.Color> BackgroundColor { get; }

    /// <summary>
    /// Gets the themed background color for the solid fill.
    /// </summary>
    ThemeColor BackgroundThemeColor { get; }

    /// <summary>
    /// Gets the foreground color for the patterned fill, or null if the patterned fill has automatic color.
    /// </summary>
    System.Nullable<Xceed.Drawing.Color> PatternColor { get; }

    /// <summary>
    /// Gets the pattern style of the fill.
    /// </summary>
    FillPattern PatternStyle { get; }

    /// <summary>
    /// Gets the themed pattern color.
    /// </summary>
    ThemeColor PatternThemeColor { get; }

    /// <summary>
    /// Creates a modifiable copy of this fill.
    /// </summary>
    /// <returns>Returns a modifiable copy of this fill.</returns>
    Fill Clone();
  }
}
