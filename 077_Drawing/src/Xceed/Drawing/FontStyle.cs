using System;

namespace Xceed.Drawing
{
  /// <summary>
  /// Same bits as System.Drawing.FontStyle.
  /// </summary>
  [Flags]
  public enum FontStyle
  {
    Regular = 0,
    Bold = 1,
    Italic = 2,
    Underline = 4,
    Strikeout = 8
  }
}
