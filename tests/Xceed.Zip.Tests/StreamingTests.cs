using System;
using System.IO;
using System.Text;
using Xceed.Compression;
using Xceed.Zip.ReaderWriter;
using Xunit;

namespace Xceed.Zip.Tests
{
  /// <summary>
  /// A stream that cannot seek nor tell its length, as a pipe or a network stream.
  /// </summary>
  internal sealed class ForwardOnlyStream : Stream
  {
    public ForwardOnlyStream( Stream inner )
    {
      m_inner = inner;
    }

    public override bool CanRead { get { return m_inner.CanRead; } }
    /// <summary>
    /// Length and Position throw, so any attempt by the writer or reader to seek or measure fails
    /// the test.
    /// </summary>
    public override bool CanSeek { get { return false; } }
    public override bool CanWrite { get { return m_inner.CanWrite; } }
    public override long Length { get { throw new NotSupportedException(); } }
    public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
    public override void Flush() { m_inner.Flush(); }
    public override int Read( byte[] buffer, int offset, int count ) { return m_inner.Read( buffer, offset, count ); }
    public override long Seek( long offset, SeekOrigin origin ) { throw new NotSupportedException(); }
    public override void SetLength( long value ) { throw new NotSupportedException(); }
    public override void Write( byte[] buffer, int offset, int count ) { m_inner.Write( buffer, offset, count ); }

    private Stream m_inner;
  }

  public class StreamingTests
  {
    public StreamingTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// ZipWriter writes to a stream that cannot seek (Debian unzip checks it); ZipReader
    /// reads a zip made by Debian zip from such a stream.
    /// </summary>
    [Fact]
    public void StreamingWriterAndReaderOverNonSeekableStreams()
    {
      using( TempDir dir = new TempDir() )
      {
        string first = TestText.Make( 30000, 40 );
        string second = TestText.Make( 500, 41 );
        string zipPath = dir.Combine( "stream.zip" );

        using( FileStream file = File.Create( zipPath ) )
        using( ZipWriter writer = new ZipWriter( new ForwardOnlyStream( file ) ) )
        {
          // This header uses the default method; its data follows the header directly, since the
          // stream cannot seek back.
          writer.WriteItemLocalHeader( new ZipItemLocalHeader( "first.txt" ) );
          byte[] data = Encoding.ASCII.GetBytes( first );
          writer.WriteItemData( data, 0, data.Length );

          // Stored with CompressionLevel.None, which covers the second header constructor.
          writer.WriteItemLocalHeader( new ZipItemLocalHeader( "dir/second.txt", CompressionMethod.Stored, CompressionLevel.None ) );
          writer.WriteItemData( Encoding.ASCII.GetBytes( second ) );
          // CloseZipFile writes the central directory; without it unzip rejects the file.
          writer.CloseZipFile();
        }

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        Assert.Equal( second, Tool.Run( "unzip", "-p " + Tool.Quote( zipPath ) + " dir/second.txt" ) );

        dir.Write( "in/a.txt", first );
        dir.Write( "in/b.txt", second );
        string debianZip = dir.Combine( "debian.zip" );
        Tool.Run( "zip", "-q " + Tool.Quote( debianZip ) + " a.txt b.txt", dir.Combine( "in" ) );

        using( FileStream file = File.OpenRead( debianZip ) )
        using( ZipReader reader = new ZipReader( new ForwardOnlyStream( file ) ) )
        {
          // On a forward-only stream, each item's data must be read before the next header.
          ZipItemLocalHeader header = reader.ReadItemLocalHeader();
          Assert.Equal( "a.txt", header.FileName );
          MemoryStream data = new MemoryStream();
          // The first item is read into a target stream, and the second through GetItemDataStream,
          // so both paths are covered.
          reader.ReadItemData( data );
          Assert.Equal( first, Encoding.ASCII.GetString( data.ToArray() ) );

          header = reader.ReadItemLocalHeader();
          Assert.Equal( "b.txt", header.FileName );
          using( StreamReader text = new StreamReader( reader.GetItemDataStream() ) )
            Assert.Equal( second, text.ReadToEnd() );

          // Null after the last item marks the end of the entries.
          Assert.Null( reader.ReadItemLocalHeader() );
        }
      }
    }
  }
}
