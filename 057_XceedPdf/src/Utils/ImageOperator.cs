/*
 * Buffers the PDF content operators that paint an image: the image is scaled and placed with a cm
 * matrix, then drawn with Do by its resource name.
 */
namespace Xceed.Pdf.Utils
{
  	internal class ImageOperator : Operator
  	{
    		private float _xPos = 0;
    		private float _yPos = 0;

    		private float _width = 0;
    		private float _height = 0;

    		internal ImageOperator( ) : base( )
    		{
      			_xPos = 0;
      			_yPos = 0;

      			_width = 0;
      			_height = 0;
    		}

    		/// <summary>
    		/// Position and size persist across calls, so they are set before OutImage and reused
    		/// by later images.
    		/// </summary>
    		internal void Position( float x, float y )
    		{
      			_xPos = x;
      			_yPos = y;
    		}

    		internal void Size( float width, float height )
    		{
      			_width = width;
      			_height = height;
    		}

    		/// <summary>
    		/// Writes only while the operator is open and the image is not null, producing "width 0
    		/// 0 height x y cm /Name Do" and a newline. Clearing _empty lets FlushWrite pass the
    		/// text on.
    		/// </summary>
    		internal void OutImage( Xceed.Pdf.Utils.Image image )
    		{
      			if( ( _active == true ) && ( image != null ) )
      			{
        				_stream.Write( _width );
        				_stream.Write( " " );

        				_stream.Write( "0 0 " );

        				_stream.Write( _height );
        				_stream.Write( " " );
        				_stream.Write( _xPos );
        				_stream.Write( " " );
        				_stream.Write( _yPos );
        				_stream.Write( " " );

        				_stream.Write( "cm " );

        				_stream.Write( "/" );
        				_stream.Write( image.ResourceName( ) );
        				_stream.Write( " Do" );
        				_stream.Write( ( byte )'\n' );

        				_empty = false;
      			}
    		}
  	}
}
