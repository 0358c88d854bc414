/*
 * Internal set of eight edge-swap kinds, from None to the combined long and small variants.
 */
namespace Xceed.UI
{
  internal enum SwapEdgeType
  {
    None = 0,
    Both = 1,
    SmallHorizontal = 2,
    SmallVertical = 3,
    Horizontal = 4,
    Vertical = 5,
    LongHorizontalSmallVertical = 6,
    LongVerticalSmallHorizontal = 7,
  }
}
