/*
 * Supplies the row header selection glyphs for idle, current, edit and insert rows. All four state
 * classes set the inherited Skin to a new EmptySkin instead of loading an image. They keep the
 * same ResourceSet constructor shape as the other looks but take nothing from it, and each state
 * gets its own empty skin object.
 */
namespace Xceed.UI.WindowsXP
{
    using System.Resources;

    using Xceed.UI.Skins;

    internal abstract class RowHeaderSelectionGlyph : WindowsXPPaintable
    {
        protected RowHeaderSelectionGlyph()
        {
        }

        internal class RowHeaderSelectionGlyphIdle : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphIdle(ResourceSet resourceManager)
            {
                Skin = new EmptySkin();
            }
        }

        internal class RowHeaderSelectionGlyphCurrent : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphCurrent(ResourceSet resourceManager)
            {
                Skin = new EmptySkin();
            }
        }

        internal class RowHeaderSelectionGlyphEdit : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphEdit(ResourceSet resourceManager)
            {
                Skin = new EmptySkin();
            }
        }

        internal class RowHeaderSelectionGlyphInsert : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphInsert(ResourceSet resourceManager)
            {
                Skin = new EmptySkin();
            }
        }
    }
}
