namespace Xceed.Grid.UIStyle.WindowsXP
{
    using System.Resources;

    using Xceed.Grid.UIStyle.Skins;

    /// <summary>
    /// Row header selection glyphs; every state uses an EmptySkin, so this style draws no glyph.
    /// </summary>
    internal abstract class RowHeaderSelectionGlyph : WindowsXPPaintable
    {
        protected RowHeaderSelectionGlyph()
        {
        }

        internal class RowHeaderSelectionGlyphIdle : RowHeaderSelectionGlyph
        {
            /// <summary>
            /// The resource manager is accepted so that all skin constructors share one signature,
            /// but it is not used.
            /// </summary>
            public RowHeaderSelectionGlyphIdle(ResourceManager resourceManager)
            {
                Skin = new EmptySkin();
            }
        }

        internal class RowHeaderSelectionGlyphCurrent : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphCurrent(ResourceManager resourceManager)
            {
                Skin = new EmptySkin();
            }
        }

        internal class RowHeaderSelectionGlyphEdit : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphEdit(ResourceManager resourceManager)
            {
                Skin = new EmptySkin();
            }
        }

        internal class RowHeaderSelectionGlyphInsert : RowHeaderSelectionGlyph
        {
            public RowHeaderSelectionGlyphInsert(ResourceManager resourceManager)
            {
                Skin = new EmptySkin();
            }
        }
    }
}
