/*
 * Double-buffers a paint pass: drawing through Graphics goes to an off-screen bitmap the size of
 * the clip rectangle, and Flush copies it back onto the original target.
 */
using System.Drawing;
using System.Windows.Forms;
using Xceed;
using Xceed.UI;

namespace Xceed.Editors
{
	internal class Canvas  
	{
		public Graphics Graphics;
		public bool		Empty;

		private Graphics m_target;
	    private Bitmap m_bitmap;
		private Rectangle m_clipRectangle = new Rectangle( 0, 0, 0, 0 );

		public Canvas( PaintEventArgs e )
		{
		  Graphics = e.Graphics;
		  m_clipRectangle = e.ClipRectangle;

		  m_target = Graphics;

		  // With a zero-size clip, Graphics stays on the real target and Flush does nothing.
		  if( ( m_clipRectangle.Width == 0 ) || ( m_clipRectangle.Height == 0 ) )
		  {
			Empty = true;
			return;
		  }

		  m_bitmap = new Bitmap( m_clipRectangle.Width, m_clipRectangle.Height, m_target );
		  Graphics = Graphics.FromImage( m_bitmap );
		  // A clip at (10,20) makes a drawing at (10,20) land on bitmap pixel (0,0).
		  Graphics.TranslateTransform( - m_clipRectangle.X, - m_clipRectangle.Y );
		  Graphics.SetClip( m_clipRectangle );
		}

		public void Flush()
		{
		  if( Empty || ( m_target == null ) || ( m_bitmap == null ) )
			return;

		  Graphics.Dispose();

		  m_target.DrawImageUnscaled( m_bitmap, m_clipRectangle.X, m_clipRectangle.Y );
		  m_bitmap.Dispose();
		  }
		}
}
