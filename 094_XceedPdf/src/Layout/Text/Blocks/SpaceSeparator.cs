/*
 * A separator that differs from its base only by the Space subtype.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class SpaceSeparator : Separator
  {
    internal SpaceSeparator()
    {
      _subtype = SeparatorType.Space;
    }
  }
}
