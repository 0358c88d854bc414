/*
 * Narrows a Graphics clip for a scope: the constructor records the current clip bounds and
 * combines the new rectangle into the clip, and Dispose sets those recorded bounds back, so it
 * fits a using block.
 */
namespace Xceed.Grid
{
	using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;

	internal class GraphicsClipper : IDisposable
	{
		public GraphicsClipper( Graphics graphics, Rectangle clipRectangle ) :
            this( graphics, clipRectangle, CombineMode.Intersect )
		{
		}

		public GraphicsClipper( Graphics graphics, Rectangle clipRectangle, CombineMode combineMode )
		{
			if ( graphics == null )
				throw new System.ArgumentNullException( "graphics" );

			m_graphics = graphics;
			// Read before SetClip so Dispose can restore these bounds.
			m_oldClipRectangle = graphics.ClipBounds;
            graphics.SetClip( clipRectangle, combineMode );
		}

		~GraphicsClipper()
		{
            this.Dispose( false );
        }

		#region IDisposable Members

		public void Dispose()
		{
            try
            {
                this.Dispose( true );
            }
            finally 
            {
                GC.SuppressFinalize( this );
            }
		}

        private void Dispose( bool disposing )
        {
            // The finalizer passes false and so never touches the Graphics; setting m_graphics to
            // null makes a second Dispose do nothing.
            if( disposing && m_graphics != null )
            {
                try
                {
                    m_graphics.SetClip( m_oldClipRectangle );
                }
                finally 
                {
                    m_graphics = null;
                }
            }
        }
		#endregion

		Graphics m_graphics = null;
		RectangleF m_oldClipRectangle = RectangleF.Empty;
	}
}
