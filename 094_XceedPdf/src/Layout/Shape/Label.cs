/*
 * Holds a single line of text at a site-relative point and draws it with the style's font, brush
 * and character spacing, offset by the view position of the site origin.
 */
using System;

using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Shape
{
    using Font = Xceed.Drawing.Font;

    public class Label : Element
    {
        private float _x;
        private float _y;
        private string _content;

        internal Label()
        {
            _x = 0;
            _y = 0;
            _content = null;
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

        internal string Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }

        /// <summary>
        /// Appends text after flattening line breaks and tabs to spaces, and ignores a null
        /// argument. "\r\n" is replaced before "\n", so "a\r\nb" becomes "a b" with one space, not
        /// two. The first call on null content sets it directly.
        /// </summary>
        internal void AddContent( string text )
        {
            if( text == null )
            {
                return;
            }

            text = text.Replace( "\r\n", " " );
            text = text.Replace( "\n", " " );
            text = text.Replace( "\t", " " );

            if( _content == null )
            {
                _content = text;
            }
            else
            {
                _content += text;
            }
        }

        internal override Location Location
        {
            get
            {
                // Width and height are reported as 0, because the text extent is not measured
                // here.
                return ( new Location( _x, _y, 0, 0, _rotationAngle, _rotationBase ) );
            }
        }

        public override void Draw( Graphics graphics )
        {
            // With no content, Draw returns before touching any font, brush or spacing on
            // graphics.
            if( _content == null )
            {
                return;
            }

            LocalFont localFont = _style.LocalFont;
            Font font = _style.Font;

            // A LocalFont on the style takes precedence. The style Font is used only when it is
            // null.
            if( localFont != null )
            {
                graphics.LocalFont = localFont;
            }
            else
            {
                graphics.Font = font;
            }

            graphics.Brush = _style.Brush;

            graphics.CharSpacing = _style.CharSpacing;

            PointF point = _site.SiteToView( 0, 0 );
            float siteX = point.X;
            float siteY = point.Y;

            graphics.DrawString( _x + siteX, _y + siteY, _content );
        }
    }
}
