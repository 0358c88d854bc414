/*
 * Builds a vector path as an ordered list of move, line, curve and close commands, then replays
 * them onto a Graphics. The MoveTo, LineTo, CurveTo and ClosePath methods only append commands, so
 * their call order is the drawing order. Location scans the stored commands for a bounding box of
 * their end points. Draw picks fill or stroke mode, opens a shape, emits every command offset by
 * the view position of the site origin, and closes the shape.
 */
using System;

using Xceed.Drawing;
using Xceed.Pdf.Layout.Shape.Commands;
using Xceed.Pdf.Utils;


namespace Xceed.Pdf.Layout.Shape
{
    public class Path : Element
    {
        /// <summary>
        /// This is the command list that Location scans and Draw replays in insertion order.
        /// </summary>
        private CommandCollection _content;

        internal Path()
        {
            _content = new CommandCollection();
        }

        /// <summary>
        /// Returns the live collection, so commands added through it are drawn as well.
        /// </summary>
        internal CommandCollection Content
        {
            get
            {
                return ( _content );
            }
        }

        /// <summary>
        /// Each builder method appends one command and never validates or reorders it.
        /// </summary>
        internal void MoveTo( float x, float y )
        {
            MoveTo command = new MoveTo( x, y );
            _content.Add( command );
        }

        internal void LineTo( float x, float y )
        {
            LineTo command = new LineTo( x, y );
            _content.Add( command );
        }

        internal void CurveTo( float x1, float y1, float x2, float y2, float x3, float y3 )
        {
            CurveTo command = new CurveTo( x1, y1, x2, y2, x3, y3 );
            _content.Add( command );
        }

        internal void ClosePath()
        {
            ClosePath command = new ClosePath();
            _content.Add( command );
        }

        internal override Location Location
        {
            get
            {
                // The first point that carries a position seeds both min and max. Because of this,
                // the box does not include the origin unless a point lies there.
                bool first = true;

                float tempMinX = 0;
                float tempMinY = 0;
                float tempMaxX = 0;
                float tempMaxY = 0;

                float x = 0;
                float y = 0;

                for( int i = 0, size = _content.Size; i < size; ++i )
                {
                    bool update = false;
                    Command command = _content[ i ];
                    // ClosePath falls through the switch, leaves update false, and so does not
                    // affect the box.
                    switch( command.Type )
                    {
                        case CommandType.MoveTo:
                            MoveTo moveTo = (MoveTo)command;
                            x = moveTo.X;
                            y = moveTo.Y;
                            update = true;
                            break;

                        case CommandType.LineTo:
                            LineTo lineTo = (LineTo)command;
                            x = lineTo.X;
                            y = lineTo.Y;
                            update = true;
                            break;

                        // Only the curve's end point (X3, Y3) is measured. Its control points are
                        // not part of the box.
                        case CommandType.CurveTo:
                            CurveTo curveTo = (CurveTo)command;
                            x = curveTo.X3;
                            y = curveTo.Y3;
                            update = true;
                            break;
                    }

                    if( update == true )
                    {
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
                }

                // For an empty path, or one with only ClosePath commands, the result is a zero box
                // at (0, 0). For example, points (2, 3), (8, 1) and (5, 9) give a box at (2, 1) of
                // size 6 × 8.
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

            // decision records whether a paint mode was chosen. StartShape and EndShape are called
            // only in that case, so they always come in pairs.
            bool decision = false;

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
                // Fill mode also sets a pen: the style pen if stroke is on, otherwise a
                // transparent one.
                graphics.StartShape( PaintMode.Fill );

                decision = true;
            }

            if( _fill == false && _stroke == true )
            {
                graphics.Pen = _style.Pen;
                graphics.StartShape( PaintMode.Stroke );

                decision = true;
            }

            if( decision == true )
            {
                // Every point of every command is shifted by the same site offset, including both
                // curve control points.
                for( int i = 0, size = _content.Size; i < size; ++i )
                {
                    Command command = _content[ i ];
                    switch( command.Type )
                    {
                        case CommandType.MoveTo:
                            MoveTo moveTo = (MoveTo)command;
                            graphics.MoveTo( moveTo.X + siteX, moveTo.Y + siteY );
                            break;

                        case CommandType.LineTo:
                            LineTo lineTo = (LineTo)command;
                            graphics.LineTo( lineTo.X + siteX, lineTo.Y + siteY );
                            break;

                        case CommandType.CurveTo:
                            CurveTo curveTo = (CurveTo)command;
                            graphics.CurveTo( curveTo.X1 + siteX, curveTo.Y1 + siteY, curveTo.X2 + siteX, curveTo.Y2 + siteY, curveTo.X3 + siteX, curveTo.Y3 + siteY );
                            break;

                        case CommandType.ClosePath:
                            graphics.ClosePath();
                            break;
                    }
                }

                // Ends the shape opened by StartShape in one of the two branches above.
                graphics.EndShape();
            }
        }
    }
}
