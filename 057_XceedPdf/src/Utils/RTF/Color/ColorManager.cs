/*
 * Pairs a color table, a ColorCollection that starts empty with room for 10, with an active color
 * that starts as null.
 */
namespace Xceed.Pdf.Utils.RTF.Color
{
    internal class ColorManager
    {
        private ColorCollection _colors;
        private Color _activeColor;

        internal ColorManager()
        {
            _colors = new ColorCollection();
            _activeColor = null;
        }


        #region Properties

        internal ColorCollection Colors
        {
            get
            {
                return (_colors);
            }
        }

        internal Color ActiveColor
        {
            get
            {
                return (_activeColor);
            }

            // Stores any reference it is given, including null, without checking that it is in
            // Colors.
            set
            {
                _activeColor = value;
            }
        }
        #endregion
    }
}
