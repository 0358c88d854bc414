/*
 * Holds one color as three byte channels, red, green and blue, each limited to 0 to 255 by the
 * byte type, with plain get and set access and no other checks.
 */
namespace Xceed.Pdf.Utils.RTF.Color
{
    internal class Color
    {
        private byte _red;
        private byte _green;
        private byte _blue;


        /// <summary>
        /// A new instance starts as black, with all three channels at zero.
        /// </summary>
        internal Color()
        {
            _red = 0;
            _green = 0;
            _blue = 0;
        }


        #region Properties

        internal byte Red
        {
            get
            {
                return (_red);
            }

            set
            {
                _red = value;
            }
        }

        internal byte Green
        {
            get
            {
                return (_green);
            }

            set
            {
                _green = value;
            }
        }

        internal byte Blue
        {
            get
            {
                return (_blue);
            }

            set
            {
                _blue = value;
            }
        }
        #endregion
    }
}
