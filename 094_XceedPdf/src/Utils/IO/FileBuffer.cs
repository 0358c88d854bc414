/*
 * Stores byte blocks in a file that is created, or truncated, at construction. Each write hands
 * back a Marker recording where the block starts and how long it is, so the block can be fetched
 * later with Read. Writes always go to the end of the file, so markers from earlier writes keep
 * pointing at their data.
 */
using System.IO;

namespace Xceed.Pdf.Utils.IO
{
  internal class FileBuffer
  {
    internal class Marker
    {
      private int _position = 0;
      private int _size = 0;


      internal Marker()
        : this( 0, 0 )
      {
      }


      internal Marker( int position, int size )
      {
        _position = position;
        _size = size;
      }


      internal int Position
      {
        get
        {
          return _position;
        }
        set
        {
          _position = value;
        }
      }


      internal int Size
      {
        get
        {
          return _size;
        }
        set
        {
          _size = value;
        }
      }
    }


    private string       _fileName = null;
    private FileStream   _stream = null;


    internal FileBuffer( string fileName )
    {
      _fileName = fileName;

      _stream = new FileStream( _fileName, FileMode.Create, FileAccess.ReadWrite);
    }


    internal string FileName
    {
      get
      {
        return _fileName;
      }
    }


    internal Marker Write( byte[] buffer )
    {
      return this.Write( buffer, 0, buffer.Length );
    }


    internal Marker Write( byte[] buffer, int size )
    {
      return this.Write( buffer, 0, size );
    }


    internal Marker Write( byte[] buffer, int offset, int size )
    {
      _stream.Position = _stream.Length;

      Marker marker = new Marker( (int)_stream.Position, size );

      _stream.Write( buffer, offset, size );

      return marker;
    }


    internal byte[] Read( Marker marker )
    {
      // The returned array is sized from marker.Size, not from the file.
      byte[] buffer = new byte[ marker.Size ];

      _stream.Position = marker.Position;

      _stream.Read( buffer, 0, marker.Size );

      return buffer;
    }


    internal void Clear()
    {
      // The file is closed before it is deleted, and this object's stream cannot be used after
      // that.
      _stream.Close();

      File.Delete( _fileName );
    }
  }
}
