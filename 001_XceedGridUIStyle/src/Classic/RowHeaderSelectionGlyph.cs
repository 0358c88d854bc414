/*
 * Defines the row header selection glyph states in the Windows Classic look. None of the four
 * nested state classes overrides Paint, and both base Paint bodies are empty, so nothing is drawn
 * in any state.
 */
using System.Drawing;

namespace Xceed.UI.Classic
{
  internal abstract class RowHeaderSelectionGlyph : WindowsClassicPaintable
  {
    internal class RowHeaderSelectionGlyphIdle : RowHeaderSelectionGlyph
    {
    }

    internal class RowHeaderSelectionGlyphCurrent : RowHeaderSelectionGlyph
    {
    }

    internal class RowHeaderSelectionGlyphEdit : RowHeaderSelectionGlyph
    {
    }

    internal class RowHeaderSelectionGlyphInsert : RowHeaderSelectionGlyph
    {
    }


    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity)
    {
    }

    public override void Paint(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      Image backGroundImage,
      ContentAlignment backGroundImageAlignment,
      ImageStyle backGroundImageStyle, bool enabled,
      double opacity )
    {
    }
  }
}
