/*
 * Stores an arc as a site-relative bounding box plus start and end angles, and paints it onto a
 * Graphics. Location reports that box together with the inherited rotation angle and base. Draw
 * converts the site origin to view coordinates, offsets the box by it, and either fills the arc
 * with the style brush or strokes it with the style pen.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Shape
{
    public class Arc : Element
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;
        private float _startAngle;
        private float _endAngle;

        /// <summary>
        /// Leaves the box and both angles at zero, so callers set them through the internal
        /// properties before drawing.
        /// </summary>
        internal Arc()
        : this( 0, 0, 0, 0, 0, 0 )
        {
        }

        internal Arc( float x, float y, float width, float height, float startAngle, float endAngle )
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
            _startAngle = startAngle;
            _endAngle = endAngle;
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

        internal float StartAngle
        {
            get
            {
                return _startAngle;
            }
            set
            {
                _startAngle = value;
            }
        }

        internal float EndAngle
        {
            get
            {
                return _endAngle;
            }
            set
            {
                _endAngle = value;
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
            // SiteToView(0, 0) gives the view position of the site's origin. For example, a site
            // at view (50, 100) with _x = 10 and _y = 5 draws the box at (60, 105).
            PointF point = _site.SiteToView( 0, 0 );
            float siteX = point.X;
            float siteY = point.Y;

            // Even when filling, a pen is chosen before FillArc: the style pen if stroke is on,
            // otherwise a transparent pen.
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

                graphics.FillArc( _x + siteX, _y + siteY, _width, _height, _startAngle, _endAngle );
            }

            // This is the stroke-only branch. When _fill and _stroke are both false, Draw paints
            // nothing.
            if( _fill == false && _stroke == true )
            {
                graphics.Pen = _style.Pen;
                graphics.DrawArc( _x + siteX, _y + siteY, _width, _height, _startAngle, _endAngle );
            }
        }
    }
}
