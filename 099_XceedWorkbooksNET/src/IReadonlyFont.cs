using System;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the font attributes for text in a cell, style, or comment. See <see cref="Font"/> for more information.
  /// </summary>
  public interface IReadonlyFont
  {
    /// <summary>
    /// Gets true if font is bolded, false otherwise.
    /// </summary>
    bool Bold { get; }

    /// <summary>
    /// Gets the font color, or null if the font has automatic color.
    /// </summary>
    System.Nullable<Xceed.Drawing.Color> Color { get; }

    /// <summary>
    /// Gets true if font is italic, false otherwise.
    /// </summary>
    bool Italic { get; }

    /// <summary>
    /// Gets the font name (for example, Arial).
    /// </summary>
    string Name { get; }

    /// <summary>
    /// Gets the size of the font.
    /// </summary>
    double Size { get; }

    /// <summary>
    /// Gets true if font is strikethrough, false otherwise.
    /// </summary>
    bool Strikethrough { get; }

    /// <summary>
    /// Gets true if font is subscript, false otherwise.
    /// </summary>
    bool Subscript { get; }

    /// <summary>
    /// Gets true if font is superscript, false otherwise.
    /// </summary>
    bool Superscript { get; }

    /// <summary>
    /// Gets the themed font color.
    /// </summary>
    ThemeColor ThemeColor { get; }

    /// <summary>
    /// Gets true if font is underlined, false otherwise.
    /// </summary>
    bool Underline { get; }

    /// <summary>
    /// Gets the underline type for the font.
    /// </summary>
    UnderlineType UnderlineType { get; }

    /// <summary>
    /// Creates a modifiable copy of this font.
    /// </summary>
    /// <returns>Returns a modifiable copy of this font.</returns>
    Font Clone();
  }
}
