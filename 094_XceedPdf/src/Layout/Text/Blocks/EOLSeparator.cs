/*
 * Marks an end of line: a separator whose subtype is EOL.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class EOLSeparator: Separator
  {
    internal EOLSeparator()
    {
      _subtype = SeparatorType.EOL;
    }
  } // class EOLSeparator
} // namespace Xceed.Pdf.Layout.Text.Blocks
