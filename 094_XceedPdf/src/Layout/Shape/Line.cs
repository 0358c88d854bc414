/*
 * Stores a straight segment between two site-relative points and strokes it with the style pen
 * after offsetting both ends by the view position of the site origin. Location reports the first
 * point as the corner and the signed differences as the size.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Shape
{
    public class Line : Element
    {
        private float _x1;
        private float _y1;
        private float _x2;
        private float _y2;

        internal Line()
        : this( 0, 0, 0, 0 )
        {
        }

        internal Line( float x1, float y1, float x2, float y2 )
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
        }

        public float X1
        {
            get
            {
                return _x1;
            }
            set
            {
                _x1 = value;
            }
        }

        public float Y1
        {
            get
            {
                return _y1;
            }
            set
            {
                _y1 = value;
            }
        }

        public float X2
        {
            get
            {
                return _x2;
            }
            set
            {
                _x2 = value;
            }
        }

        public float Y2
        {
            get
            {
                return _y2;
            }
            set
            {
                _y2 = value;
            }
        }

        internal override Location Location
        {
            get
            {
                // The width and height are signed. For example, (10, 0) to (0, 5) gives width -10
                // and height 5.
                float width = _x2 - _x1;
                float height = _y2 - _y1;

                return ( new Location( _x1, _y1, width, height, _rotationAngle, _rotationBase ) );
            }
        }

        public override void Draw( Graphics graphics )
        {
            PointF point = _site.SiteToView( 0, 0 );
            float siteX = point.X;
            float siteY = point.Y;

            graphics.Pen = _style.Pen;
            // This cast requires _site to be a Shape. When the pen is at least as thick as the
            // site's height, the line moves down by half the pen width. For example, pen 4 and
            // site height 3 shift it by 2.
            if( graphics.Pen.Width >= ( (Shape)_site ).Height )
            {
                siteY += graphics.Pen.Width / 2;
            }

            // This is the same rule horizontally: a pen at least as wide as the site moves the
            // line right by half its width.
            if( graphics.Pen.Width >= ( (Shape)_site ).Width )
            {
                siteX += graphics.Pen.Width / 2;
            }

            graphics.DrawLine( _x1 + siteX, _y1 + siteY, _x2 + siteX, _y2 + siteY );
        }
    }
}
