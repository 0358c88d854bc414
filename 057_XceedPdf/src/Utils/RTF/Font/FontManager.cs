/*
 * Holds the font table, a FontCollection that starts empty, together with the active font, which
 * starts as null, and a default index that starts at -1.
 */
namespace Xceed.Pdf.Utils.RTF.Font
{
    internal class FontManager
    {
        private FontCollection _fonts;
        private Font _activeFont;

        /// <summary>
        /// Stays at -1 until it is set; nothing here checks it against the table's size.
        /// </summary>
        private int _defaultIndex;


        internal FontManager()
        {
            _fonts = new FontCollection();
            _activeFont = null;

            _defaultIndex = -1;
        }


        #region Properties
        internal FontCollection Fonts
        {
            get
            {
                return (_fonts);
            }
        }

        internal Font ActiveFont
        {
            get
            {
                return (_activeFont);
            }

            set
            {
                _activeFont = value;
            }
        }

        internal int DefaultIndex
        {
            get
            {
                return (_defaultIndex);
            }

            set
            {
                _defaultIndex = value;
            }
        }
        #endregion
    }
}
