/*
 * Stores an ellipse by its site-relative bounding box and paints it. Draw offsets the box by the
 * view position of the site origin and then either fills it with the style brush or strokes it
 * with the style pen. Location reports the same box with the inherited rotation values.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Shape
{
    public class Ellipse : Element
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        /// <summary>
        /// The ellipse starts with a zero box until X, Y, Width and Height are assigned.
        /// </summary>
        internal Ellipse()
        : this( 0, 0, 0, 0 )
        {
        }

        internal Ellipse( float x, float y, float width, float height )
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        internal float X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        internal float Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        internal float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        internal float Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        internal override Location Location
        {
            get
            {
                return ( new Location( _x, _y, _width, _height, _rotationAngle, _rotationBase ) );
            }
        }

        public override void Draw( Graphics graphics )
        {
            // Converts the site origin to view coordinates. A site at (30, 30) with _x = 10 draws
            // the ellipse box from x = 40.
            PointF point = _site.SiteToView( 0, 0 );
            float siteX = point.X;
            float siteY = point.Y;

            // While filling, the outline pen is the style pen when stroke is on, or a transparent
            // pen when it is off.
            if( _fill == true )
            {
                if( _stroke == true )
                {
                    graphics.Pen = _style.Pen;
                }
                else
                {
                    graphics.Pen = new Pen( Color.Transparent );
                }

                graphics.Brush = _style.Brush;
                graphics.FillEllipse( _x + siteX, _y + siteY, _width, _height );
            }

            // Stroke-only drawing. With both flags false the ellipse is not painted.
            if( _fill == false && _stroke == true )
            {
                graphics.Pen = _style.Pen;
                graphics.DrawEllipse( _x + siteX, _y + siteY, _width, _height );
            }
        }
    }
}
