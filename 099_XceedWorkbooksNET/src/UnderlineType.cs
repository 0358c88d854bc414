using System;
using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the underline type for a font. See <see cref="Font.UnderlineType"/> for more information.
  /// </summary>
  public enum UnderlineType
  {
    /// <summary>
    /// Explicit values fix each underline kind; accounting kinds follow the plain ones.
    /// </summary>
    Single = 0,
    Double = 1,
    SingleAccounting = 2,
    DoubleAccounting = 3,
  }
}
