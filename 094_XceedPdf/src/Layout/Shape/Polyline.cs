/*
 * Holds a list of site-relative points that is either drawn as an open line chain or as a closed
 * polygon. Location computes the points' bounding box. Draw copies the points into an array offset
 * by the view position of the site origin, then fills or strokes a polygon when closed, or draws
 * connected lines when open.
 */
using System.Collections;

using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Shape
{
    public class Polyline : Element
    {
        /// <summary>
        /// When true, the points form a polygon and the fill and stroke flags apply. When false,
        /// they are drawn as an open chain.
        /// </summary>
        private bool _close;
        private ArrayList _points;

        internal Polyline()
        {
            _close = false;
            _points = new ArrayList();
        }

        public bool Close
        {
            get
            {
                return ( _close );
            }
            set
            {
                _close = value;
            }
        }

        /// <summary>
        /// Returns the live list. Every item must be a boxed PointF, because Location and Draw cast
        /// each one and any other type throws InvalidCastException.
        /// </summary>
        public ArrayList Points
        {
            get
            {
                return ( _points );
            }
        }

        internal override Location Location
        {
            get
            {
                bool first = true;

                float tempMinX = 0;
                float tempMinY = 0;
                float tempMaxX = 0;
                float tempMaxY = 0;

                for( int i = 0, size = _points.Count; i < size; ++i )
                {
                    PointF point = (PointF)_points[ i ];
                    float x = point.X;
                    float y = point.Y;

                    // The first point seeds min and max, so the box is not anchored at the origin.
                    if( first == true )
                    {
                        tempMinX = x;
                        tempMinY = y;
                        tempMaxX = tempMinX;
                        tempMaxY = tempMinY;
                        first = false;
                    }
                    else
                    {
                        if( tempMinX > x )
                        {
                            tempMinX = x;
                        }

                        if( tempMinY > y )
                        {
                            tempMinY = y;
                        }

                        if( tempMaxX < x )
                        {
                            tempMaxX = x;
                        }

                        if( tempMaxY < y )
                        {
                            tempMaxY = y;
                        }
                    }
                }

                // An empty list yields a zero box at (0, 0). For example, points (1, 4) and (6, 2)
                // give a box at (1, 2) of size 5 × 2.
                float width = tempMaxX - tempMinX;
                float height = tempMaxY - tempMinY;

                return ( new Location( tempMinX, tempMinY, width, height, _rotationAngle, _rotationBase ) );
            }
        }

        public override void Draw( Graphics graphics )
        {
            PointF point = _site.SiteToView( 0, 0 );
            float siteX = point.X;
            float siteY = point.Y;

            int pointsSize = _points.Count;

            // The stored points are left unchanged; Draw uses a shifted copy.
            PointF[] points = new PointF[ pointsSize ];
            for( int i = 0; i < pointsSize; ++i )
            {
                PointF temp = (PointF)_points[ i ];
                points[ i ] = new PointF( temp.X + siteX, temp.Y + siteY );
            }

            if( _close == true )
            {
                // A closed polyline follows the fill-first rule, using a transparent pen while
                // filling without stroke.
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
                    graphics.FillPolygon( points );
                }

                if( _fill == false && _stroke == true )
                {
                    graphics.Pen = _style.Pen;
                    graphics.DrawPolygon( points );
                }
            }
            else
            {
                // An open polyline is always stroked with the style pen, whatever the values of
                // _fill and _stroke.
                graphics.Pen = _style.Pen;
                graphics.DrawLines( points );
            }
        }
    }
}
