/*
 * GlyphAndBackground (6) is Glyph (2) combined with Background (4).
 */
using System;
using Xceed.Utils.Drawing;

namespace Xceed.UI
{
  [Flags]
  internal enum LayerRenderMethod
  {
    Glyph = 2,
    Background = 4,
    GlyphAndBackground = 6,
  }
}
