/*
 * Wraps a drawing image and its compressor as a layout unit of type Image, placed among text
 * units.
 */
using Xceed.Drawing ;
using Xceed.Pdf.Utils ;

namespace Xceed.Pdf.Layout.Text.Blocks
{
  internal class Image: UnitData
  {
    internal Image()
    {
      _type = UnitType.Image;
    }

    internal Drawing.Image   InternalImage { get; set; }
    internal ImageCompressor Compressor    { get; set; }
  }
} // namespace Xceed.Pdf.Layout.Text.Blocks
