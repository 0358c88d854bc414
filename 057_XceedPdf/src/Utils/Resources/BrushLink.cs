/*
 * Pairs a System.Drawing color with a brush. Equals checks a link against a color by its red,
 * green and blue channels.
 */
using System.Drawing;


namespace Xceed.Pdf.Utils.Resources
{
    internal class BrushLink
    {
        private Color _color;
        private Brush _brush;


        /// <summary>
        /// Defaults to Color.Transparent with no brush.
        /// </summary>
        internal BrushLink()
            : this(Color.Transparent, null)
        {
        }

        internal BrushLink(Color color, Brush brush)
        {
            _color = color;
            _brush = brush;
        }


        #region Properties

        internal Color Color
        {
            get
            {
                return (_color);
            }

            set
            {
                _color = value;
            }
        }

        internal Brush Brush
        {
            get
            {
                return (_brush);
            }

            set
            {
                _brush = value;
            }
        }
        #endregion

        #region Equals

        /// <summary>
        /// Compares only R, G and B and ignores alpha, so a link holding Color.Transparent also
        /// matches Color.White. This is an overload and does not override object.Equals.
        /// </summary>
        internal bool Equals(Color color)
        {
            if ((_color.R == color.R) && (_color.G == color.G) && (_color.B == color.B))
            {
                return (true);
            }

            return (false);
        }
        #endregion
    }
}
