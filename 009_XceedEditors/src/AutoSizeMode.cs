/*
 * Bit flags for scroll bar sizing; ScrollBarWidthAndHeight equals 6, both bits set.
 */
namespace Xceed.Editors
{
  public enum AutoSizeMode
  {
    None = 0x0,
    ScrollBarWidth = ( 0x1 << 1 ),
    ScrollBarHeight = ( 0x1 << 2 ),
    ScrollBarWidthAndHeight = ( ScrollBarHeight | ScrollBarWidth )
  };
}
