/*
 * Marks an end of paragraph: a separator whose subtype is EOP.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class EOPSeparator: Separator
  {
    internal EOPSeparator()
    {
      _subtype = SeparatorType.EOP;
    }
  } // class EOPSeparator
} // namespace Xceed.Pdf.Layout.Text.Blocks
