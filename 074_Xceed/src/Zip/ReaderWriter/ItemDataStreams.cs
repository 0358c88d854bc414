using System;
using System.IO;

namespace Xceed.Zip.ReaderWriter
{
  /// <summary>
  /// Read-only stream over the data of the current item of a ZipReader.
  /// </summary>
  internal class ItemDataStreamReader : Stream
  {
    /// <summary>
    /// Only forwards reads to ReadItemData and counts them; it never closes reader.
    /// </summary>
    public ItemDataStreamReader( ZipReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      m_reader = reader;
    }

    public override bool CanRead { get { return true; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return false; } }
    /// <summary>
    /// The item's size is not known to this stream.
    /// </summary>
    public override long Length { get { throw new NotSupportedException(); } }

    public override long Position
    {
      // Counts bytes returned by this instance, starting from 0.
      get { return m_position; }
      set { throw new NotSupportedException(); }
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      int read = m_reader.ReadItemData( buffer, offset, count );
      // Advances by the count actually returned, so 0 at the end leaves it unchanged.
      m_position += read;
      return read;
    }

    public override void Flush()
    {
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    private ZipReader m_reader;
    private long m_position;
  }

  /// <summary>
  /// Write-only stream into the data of the current item of a ZipWriter.
  /// </summary>
  internal class ItemDataStreamWriter : Stream
  {
    /// <summary>
    /// Only forwards writes to WriteItemData and counts them; it never closes writer.
    /// </summary>
    public ItemDataStreamWriter( ZipWriter writer )
    {
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      m_writer = writer;
    }

    public override bool CanRead { get { return false; } }
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return true; } }
    public override long Length { get { throw new NotSupportedException(); } }

    public override long Position
    {
      get { return m_position; }
      set { throw new NotSupportedException(); }
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      m_writer.WriteItemData( buffer, offset, count );
      // Counted only after WriteItemData returns, so a throwing write leaves the position
      // unchanged.
      m_position += count;
    }

    public override void Flush()
    {
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    private ZipWriter m_writer;
    private long m_position;
  }
}
