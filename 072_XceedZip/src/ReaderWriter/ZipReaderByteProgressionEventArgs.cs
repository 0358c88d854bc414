using System;

namespace Xceed.Zip.ReaderWriter
{
  /// <summary>
  /// Provides data for ZipReader's ByteProcessed events.
  /// </summary>
  public class ZipReaderByteProgressionEventArgs: EventArgs
  {
    private Int64 m_bytesProcessed;
    private Int64 m_uncompressedSize;
    private ZipItemLocalHeader m_zipItemLocalHeader;

    /// <summary>
    /// Initialize a new instance of <see cref="Xceed.Zip.ReaderWriter.ZipReaderByteProgressionEventArgs">
    /// ZipReaderByteProcessedEventArgs</see> class.
    /// </summary>
    /// <param name="zipItemLocalHeader">An instance of a <see cref="Xceed.Zip.ReaderWriter.ZipItemLocalHeader">
    /// ZipItemLocalHeader</see> object.</param>
    /// <param name="bytesProcessed">The number of bytes processed when extracting a zip item.</param>
    public ZipReaderByteProgressionEventArgs( ZipItemLocalHeader zipItemLocalHeader, Int64 bytesProcessed )
      : this( zipItemLocalHeader, bytesProcessed, -1 )
    {
    }

    /// <summary>
    /// Initialize a new instance of <see cref="Xceed.Zip.ReaderWriter.ZipReaderByteProgressionEventArgs">
    /// ZipReaderByteProcessedEventArgs</see> class.
    /// </summary>
    /// <param name="zipItemLocalHeader">An instance of a <see cref="Xceed.Zip.ReaderWriter.ZipItemLocalHeader">
    /// ZipItemLocalHeader</see> object.</param>
    /// <param name="bytesProcessed">The number of bytes processed when extracting a zip item.</param>
    /// <param name="totalBytesCount">The total number of bytes to be processed for the zip item.</param>
    public ZipReaderByteProgressionEventArgs( ZipItemLocalHeader zipItemLocalHeader, Int64 bytesProcessed, Int64 totalBytesCount )
    {
      m_bytesProcessed = bytesProcessed;
      m_uncompressedSize = totalBytesCount;
      m_zipItemLocalHeader = zipItemLocalHeader;
    }

    /// <summary>
    /// Gets the count of bytes processed (in an <b>Int64</b>).
    /// </summary>
    public Int64 BytesProcessed
    {
      get
      {
        return m_bytesProcessed;
      }
    }

    /// <summary>
    /// Gets the total count of bytes to be processed or -1 if unknown (in an <b>Int64</b>).
    /// </summary>
    public Int64 UncompressedSize
    {
      get
      {
        return m_uncompressedSize;
      }
    }

    /// <summary>
    /// Gets the current percentage complete (in a <b>short</b>).
    /// </summary>
    public short Percent
    {
      get
      {
        // -1 means the total is unknown. A zero total counts as complete, and the
        // result never goes above 100.
        if( m_uncompressedSize == -1 )
          return -1;
        else if( m_uncompressedSize == 0 )
          return 100;
        else
          return checked( (short)Math.Min( 100, ( m_bytesProcessed * 100 ) / m_uncompressedSize ) );
      }
    }

    /// <summary>
    /// Gets the ZipItemLocalHeader currently extracted (in an <b>Xceed.Zip.ReaderWriter.ZipItemLocalHeader</b>).
    /// </summary>
    public ZipItemLocalHeader ZipItemLocalHeader
    {
      get
      {
        if( m_zipItemLocalHeader == null )
          throw new NullReferenceException( "ZipItemLocalHeader is null." );
        return m_zipItemLocalHeader;
      }
    }
  }
}
