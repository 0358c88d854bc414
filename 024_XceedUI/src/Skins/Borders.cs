/*
 * Bit flags for box sides; All (15) combines all four sides.
 */
using System;
using Xceed.UI;

namespace Xceed.UI.Skins
{
  [Flags]
  internal enum Borders
  {
    None = 0,
    Left = 1,
    Right = 2,
    Top = 4,
    Bottom = 8,
    All = 15,
  }
}
