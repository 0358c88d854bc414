/*
 * Buffers a PDF image-drawing instruction. OutImage writes a cm operator whose matrix scales to
 * the set size and moves to the set position, then Do paints the named image resource. Nothing is
 * written unless the operator is open and the image is not null.
 */
namespace Xceed.Pdf.Utils
{
  public class ImageOperator : Operator
  {
    private float _xPos;
    private float _yPos;
    private float _width;
    private float _height;

		public ImageOperator()
    {
			_xPos = 0;
			_yPos = 0;
      _width = 0;
      _height = 0;
    }

		public void Position( float x, float y )
    {
			_xPos = x;
      _yPos = y;
    }

		public void Size( float width, float height )
    {
			_width = width;
      _height = height;
    }

		public void OutImage( Image image )
    {
      if( ( _active ) && ( image != null ) )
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
				_stream.Write( image.ResourceName() );
        _stream.Write( " Do" );
        _stream.Write( ( byte )'\n' );
                
        _empty = false;
      }
    }
  }
}
