/*
 * Writes a zip archive to an output stream one item at a time. Each item's local header is
 * announced first and written lazily, its data goes through a chain of checksum, compression and
 * encryption streams, and a data descriptor closes it. m_zipWriterState orders the calls:
 * ACQUIRE_LOCAL_HEADER, then WRITE_LOCAL_HEADER (header accepted but not written), then
 * WRITE_DATA, and a descriptor is written when the next header arrives or the file is closed. Each
 * item's metadata is kept in m_itemInfoList, from which CloseZipFile writes the central directory,
 * the optional Zip64 end record and locator, and the end record. With a MultiThreadManager
 * assigned, queued items are compressed by MultiThreadItem into a manager-supplied stream, and the
 * already-compressed bytes are then written straight into the archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xceed.Compression;
using Xceed.FileSystem.Threading;
using Xceed.Utils.Streams;

namespace Xceed.Zip.ReaderWriter
{
  /// <summary>
  /// Holds archive-wide state (item list, central directory offset and size) plus one open item's
  /// stream chain and counters; MultiThreadItem keeps its own copies of the per-item values.
  /// </summary>
  public class ZipWriter : IDisposable
  {
    /// <summary>
    /// Zip64 extensions are off and the output stream is left open on dispose.
    /// </summary>
    public ZipWriter( Stream outputStream )
      : this( outputStream, false, false )
    {
    }

    public ZipWriter( Stream outputStream, bool allowZip64Extensions )
      : this( outputStream, allowZip64Extensions, false )
    {
    }

    public ZipWriter( Stream outputStream, bool allowZip64Extensions, bool allowOutputStreamClosure )
    {
      if( outputStream == null )
      {
        throw new ArgumentNullException( "outputStream" );
      }

      Licenser.VerifyLicense();

      m_originalOutputStream = outputStream;

      // Position is read later to record header offsets and compute compressed sizes. A stream
      // that can't seek, or Stream.Null, is first wrapped in PositionedStream, while
      // m_originalOutputStream keeps the caller's object for the OutputStream property.
      if( !outputStream.CanSeek || outputStream.Equals( Stream.Null ) )
      {
        outputStream = new PositionedStream( outputStream );
      }

      m_innerStream = outputStream;
      m_itemInfoList = new List<ReaderWriterItemInfo>();
      m_uncompressedSize = 0;
      m_centralDirectorySize = 0;
      m_zipWriterState = ZipWriterState.ACQUIRE_LOCAL_HEADER;
      m_allowZip64 = allowZip64Extensions;
      m_closeOutputStream = allowOutputStreamClosure;
      m_rfc2898DeriveBytesManager = new Rfc2898DeriveBytesManager();
      m_textData = new ItemHeader.TransientData();

      // One 65536-byte buffer is reused for every local and central header. A MemoryStream built
      // over a caller-supplied array does not grow, so a header must fit in it. Passing
      // publiclyVisible true is what lets GetBuffer be called later.
      byte[] headerBuffer = new byte[ 65536 ];
      MemoryStream headerStream = new MemoryStream( headerBuffer, 0, headerBuffer.Length, true, true );
      m_headerWriter = new BinaryWriter( headerStream, Encoding.UTF8 );
    }

    /// <summary>
    /// The finalizer path only drops references; it neither finishes the archive nor closes any
    /// stream.
    /// </summary>
    ~ZipWriter()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// A null m_itemInfoList marks the writer as disposed, so a second call returns at once. An
    /// explicit dispose first finishes the archive, ignoring any error, then closes m_innerStream
    /// (possibly the PositionedStream wrapper) if closure is allowed.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if( m_itemInfoList == null )
        return;

      if( explicitDispose )
      {
        try
        {
          this.CloseZipFile();
        }
        catch
        {
        }

        if( m_closeOutputStream )
        {
          try
          {
            m_innerStream.Close();
          }
          catch
          {
          }
        }
      }

      m_multiThreadManager = null;
      m_zipWriterStream = null;
      m_compressedStream = null;
      m_checksumStream = null;
      m_currentZipItemLocalHeader = null;
      m_currentItemInfo = null;
      m_encryptionPassword = null;
      m_itemInfoList = null;
    }

    /// <summary>
    /// Raised after each single-threaded WriteItemData chunk with the running uncompressed byte
    /// count of the current item; multi-threaded writes don't raise it.
    /// </summary>
    public event EventHandler<ZipWriterByteProgressionEventArgs> ByteProgression;

    public Stream OutputStream
    {
      get
      {
        return m_originalOutputStream;
      }
    }

    /// <summary>
    /// Only read by Dispose, so it can be changed at any time before disposing.
    /// </summary>
    public bool AllowOutputStreamClosure
    {
      get
      {
        return m_closeOutputStream;
      }
      set
      {
        m_closeOutputStream = value;
      }
    }

    public bool AllowZip64Extensions
    {
      get
      {
        return m_allowZip64;
      }
    }

    public IAesAlgorithmManager AesAlgorithmManager
    {
      get
      {
        return m_aesAlgorithmManager;
      }
      set
      {
        m_aesAlgorithmManager = value;
      }
    }

    /// <summary>
    /// When false, an item whose method and level would not compress is written with Deflated at
    /// level None instead.
    /// </summary>
    public bool AllowUncompressedData
    {
      get
      {
        return m_allowUncompressedData;
      }
      set
      {
        m_allowUncompressedData = value;
      }
    }

    public TextEncoding TextEncoding
    {
      get
      {
        return m_textEncoding;
      }
      set
      {
        m_textEncoding = value;
      }
    }

    public bool UseLocalMachineOEMCodePageForFilenames
    {
      get
      {
        return m_useLocalMachineOEMCodePageForFilenames;
      }
      set
      {
        m_useLocalMachineOEMCodePageForFilenames = value;
      }
    }

    public byte UnknownCharacterFallbackConversion
    {
      get
      {
        return m_unknownCharacterFallbackConversion;
      }
      set
      {
        m_unknownCharacterFallbackConversion = value;
      }
    }

    /// <summary>
    /// Per-writer default; an item can also request unsafe versions by adding 1000 to its
    /// compression method.
    /// </summary>
    public bool UseUnsafeCompressionMethodVersions
    {
      get
      {
        return m_useUnsafeCompressionMethodVersions;
      }
      set
      {
        m_useUnsafeCompressionMethodVersions = value;
      }
    }

    public Encoding DefaultPasswordTextEncoding
    {
      get
      {
        return m_defaultPasswordTextEncoding;
      }
      set
      {
        m_defaultPasswordTextEncoding = value;
      }
    }

    /// <summary>
    /// While set, WriteItemLocalHeader rejects non-null headers and items must go through
    /// QueueItem; while null, QueueItem throws.
    /// </summary>
    public ZipWriterMultiThreadManager MultiThreadManager
    {
      get
      {
        return m_multiThreadManager;
      }
      set
      {
        m_multiThreadManager = value;
      }
    }

    /// <summary>
    /// A null header is allowed even with a manager assigned: it only finishes the pending item,
    /// which CloseZipFile relies on.
    /// </summary>
    public void WriteItemLocalHeader( ZipItemLocalHeader zipItemLocalHeader )
    {
      if( m_itemInfoList == null )
      {
        throw new ObjectDisposedException( "ZipWriter" );
      }

      if( m_multiThreadManager != null && zipItemLocalHeader != null )
      {
        throw new InvalidOperationException( "WriteItemLocalHeader() cannot be called while a MultiThreadManager object is assigned to ZipWriter. Set the MultiThreadManager property to 'null' to use the single-threaded API." );
      }

      this.WriteItemLocalHeaderInternal( zipItemLocalHeader );
    }

    /// <summary>
    /// First finishes the previous item, then accepts the new header without writing it. The header
    /// stays unwritten until the first non-empty data write, so an item given no data is written as
    /// an empty stored entry here.
    /// </summary>
    private void WriteItemLocalHeaderInternal( ZipItemLocalHeader zipItemLocalHeader )
    {
      if( m_zipWriterState == ZipWriterState.WRITE_LOCAL_HEADER )
      {
        // The previous item had no data: write it as an empty stored item
        m_currentItemInfo.Streaming = true;
        // An item that never received data is forced to empty Stored, unencrypted, with no Zip64
        // extra and no descriptor, whatever its header asked for.
        m_currentItemInfo.HasZip64ExtraHeader = false;
        m_currentItemInfo.Encrypted = false;
        m_currentItemInfo.HasDescriptorHeader = false;
        m_currentItemInfo.CompressionMethod = ZipCompressionMethod.Stored;
        m_currentItemInfo.CompressionLevel = CompressionLevel.Normal;
        m_currentItemInfo.Crc32 = 0;
        m_currentItemInfo.CompressedSizeUnsigned = 0;
        m_currentItemInfo.UncompressedSizeUnsigned = 0;
        // The offset is taken before the header bytes are written, because the central header
        // later points back to this position.
        m_currentItemInfo.LocalHeaderOffset = m_innerStream.Position;

        try
        {
          // The header is serialized into the shared buffer, then only the bytes between the start
          // and end positions are copied out. The finally block rewinds the buffer so the next
          // header starts at zero even after a failure.
          MemoryStream headerStream = ( MemoryStream )m_headerWriter.BaseStream;
          long startPosition = headerStream.Position;

          m_currentItemInfo.WriteLocalHeader( m_headerWriter, m_textData, ReaderWriterItemInfo.AvailableExtraHeaders );

          byte[] headerBytes = headerStream.GetBuffer();
          int headerLength = ( int )( headerStream.Position - startPosition );

          m_innerStream.Write( headerBytes, 0, headerLength );
        }
        finally
        {
          m_headerWriter.BaseStream.Position = 0;
        }

        // The item is added only after its header bytes are out, so every listed item has a local
        // header in the stream.
        this.AddItem( m_currentItemInfo );
        m_zipWriterState = ZipWriterState.ACQUIRE_LOCAL_HEADER;
      }
      else if( m_zipWriterState == ZipWriterState.WRITE_DATA )
      {
        // An item that received data has its stream chain closed and its sizes, CRC and descriptor
        // written before the next item starts.
        m_zipWriterState = ZipWriterState.WRITE_DATA_DESCRIPTOR;
        this.WriteItemDataDescriptor( m_currentItemInfo );
        m_zipWriterState = ZipWriterState.ACQUIRE_LOCAL_HEADER;
      }

      if( zipItemLocalHeader == null )
        return;

      // After CloseZipFile the state is WRITE_CENTRAL_DIRECTORY; neither branch above matches it,
      // so any new header ends here.
      if( m_zipWriterState == ZipWriterState.WRITE_CENTRAL_DIRECTORY )
      {
        throw new InvalidOperationException( "The Zip file has been completed. No new items can be added." );
      }

      // If preparation throws (empty file name, unsupported method), the state stays
      // ACQUIRE_LOCAL_HEADER because the previous item is already finished.
      this.PrepareCompressionParameters( zipItemLocalHeader );
      m_zipWriterState = ZipWriterState.WRITE_LOCAL_HEADER;
    }

    /// <summary>
    /// The out arguments are the writer's own fields, so results land directly in the
    /// single-threaded item state.
    /// </summary>
    private void PrepareCompressionParameters( ZipItemLocalHeader zipItemLocalHeader )
    {
      this.PrepareCompressionParameters( zipItemLocalHeader, out m_currentZipItemLocalHeader, out m_compressionMethod, out m_compressionLevel, out m_encryptionMethod, out m_encryptionPassword, out m_currentItemInfo, out m_compressedSize, out m_uncompressedSize );
    }

    /// <summary>
    /// Resolves method and level, builds the ReaderWriterItemInfo from the header plus writer-wide
    /// settings, and maps the method to its zip identifier.
    /// </summary>
    private void PrepareCompressionParameters( ZipItemLocalHeader zipItemLocalHeader, out ZipItemLocalHeader currentZipItemLocalHeader, out CompressionMethod compressionMethod, out CompressionLevel compressionLevel, out EncryptionMethod encryptionMethod, out string encryptionPassword, out ReaderWriterItemInfo currentItemInfo, out ulong compressedSize, out ulong uncompressedSize )
    {
      bool useUnsafeVersions = m_useUnsafeCompressionMethodVersions;

      compressionMethod = zipItemLocalHeader.CompressionMethod;

      // Methods above 1000 request the unsafe method version
      if( ( uint )compressionMethod > 1000u )
      {
        // A method value of 1000 + n becomes n, with unsafe versions turned on for this item only.
        compressionMethod = ( CompressionMethod )( ( int )compressionMethod - 1000 );
        useUnsafeVersions = true;
      }

      compressionLevel = zipItemLocalHeader.CompressionLevel;
      encryptionMethod = zipItemLocalHeader.EncryptionMethod;
      encryptionPassword = zipItemLocalHeader.EncryptionPassword;

      // WillUseCompression receives method and level by ref and may adjust them before this check.
      if( !CompressedStream.WillUseCompression( ref compressionMethod, ref compressionLevel ) && !m_allowUncompressedData )
      {
        compressionMethod = CompressionMethod.Deflated;
        compressionLevel = CompressionLevel.None;
      }

      if( string.IsNullOrEmpty( zipItemLocalHeader.FileName ) )
      {
        throw new ArgumentNullException( "FileName can't be null or empty." );
      }

      currentZipItemLocalHeader = zipItemLocalHeader;
      currentItemInfo = new ReaderWriterItemInfo( zipItemLocalHeader );
      // Every item asks for a Zip64 extra header whenever the writer allows Zip64.
      currentItemInfo.HasZip64ExtraHeader = m_allowZip64;
      currentItemInfo.LanguageEncoding = ( m_textEncoding == Xceed.Zip.TextEncoding.Unicode );
      currentItemInfo.FileComment = zipItemLocalHeader.Comment;
      currentItemInfo.IsFolder = zipItemLocalHeader.IsFolder;
      currentItemInfo.LastModifiedDateTime = zipItemLocalHeader.LastWriteDateTime;
      currentItemInfo.UseLocalMachineOEMCodePageForFilenames = m_useLocalMachineOEMCodePageForFilenames;
      currentItemInfo.UnknownCharacterFallbackConversion = m_unknownCharacterFallbackConversion;

      if( compressionMethod == CompressionMethod.Stored )
      {
        // For Stored, both sizes are taken up front from the header (0 when it is null), and the
        // caller's header object has its UncompressedSize cleared. The descriptor later overwrites
        // these sizes with measured values.
        ulong size = ( ulong )zipItemLocalHeader.UncompressedSize.GetValueOrDefault();
        currentItemInfo.UncompressedSizeUnsigned = size;
        currentItemInfo.CompressedSizeUnsigned = size;
        zipItemLocalHeader.UncompressedSize = null;
      }

      compressedSize = 0;
      uncompressedSize = 0;

      currentItemInfo.CompressionLevel = compressionLevel;

      // Only a non-empty password marks the item encrypted; EncryptionMethod is copied either way,
      // but a stream is built only when a password exists.
      if( !string.IsNullOrEmpty( encryptionPassword ) )
      {
        currentItemInfo.Encrypted = true;
      }

      currentItemInfo.EncryptionMethod = encryptionMethod;
      currentItemInfo.UseUnsafeCompressionMethodVersions = useUnsafeVersions;

      switch( compressionMethod )
      {
        case CompressionMethod.BWT:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.BWT;
          return;
        case CompressionMethod.BZip2:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.BZip2;
          return;
        case CompressionMethod.Deflated:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.Deflated;
          return;
        case CompressionMethod.Deflated64:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.Deflated64;
          return;
        case CompressionMethod.LZMA:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.LZMA;
          // LZMA items are flagged as using an end-of-stream marker.
          currentItemInfo.UsesLZMAEndOfStreamMarker = true;
          return;
        case CompressionMethod.PPMd:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.PPMd;
          return;
        case CompressionMethod.Stored:
          currentItemInfo.CompressionMethod = ZipCompressionMethod.Stored;
          return;
        default:
          // The error names the enum member, or the numeric value when it has no name.
          string methodName = Enum.GetName( typeof( CompressionMethod ), compressionMethod );
          throw new ZipWriterException( string.Format( "Compression method '{0}' is not supported by '{1}'", methodName != null ? methodName : compressionMethod.ToString(), this.GetType() ) );
      }
    }

    /// <summary>
    /// Each call returns a new stream bound to this writer.
    /// </summary>
    public Stream GetItemDataStream()
    {
      return new ItemDataStreamWriter( this );
    }

    public long WriteItemData( Stream itemData )
    {
      return this.WriteItemData( itemData, 8192 );
    }

    public long WriteItemData( Stream itemData, int bufferSize )
    {
      byte[] buffer = new byte[ bufferSize ];
      return this.WriteItemData( itemData, buffer, 0, buffer.Length );
    }

    /// <summary>
    /// A null buffer falls back to a fresh 8192-byte buffer.
    /// </summary>
    public long WriteItemData( Stream itemData, byte[] buffer )
    {
      if( buffer != null )
      {
        return this.WriteItemData( itemData, buffer, 0, buffer.Length );
      }

      return this.WriteItemData( itemData );
    }

    /// <summary>
    /// Reads until Read returns 0 and sends each chunk through WriteItemData. For 20000 source
    /// bytes and an 8192-byte buffer, the chunks are 8192, 8192 and 3616, and 20000 is returned.
    /// </summary>
    public long WriteItemData( Stream itemData, byte[] buffer, int offset, int count )
    {
      int read;
      long total = 0;

      while( ( read = itemData.Read( buffer, offset, count ) ) > 0 )
      {
        this.WriteItemData( buffer, offset, read );
        total += read;
      }

      return total;
    }

    public void WriteItemData( byte[] itemData )
    {
      this.WriteItemData( itemData, 0, itemData.Length );
    }

    /// <summary>
    /// A null buffer or a count of zero or less returns without changing state. An item fed only
    /// empty writes therefore stays in WRITE_LOCAL_HEADER and is later written as an empty stored
    /// entry.
    /// </summary>
    public void WriteItemData( byte[] buffer, int offset, int count )
    {
      if( m_itemInfoList == null )
      {
        throw new ObjectDisposedException( "ZipWriter" );
      }

      if( buffer == null || count <= 0 )
        return;

      if( m_currentItemInfo.IsFolder )
      {
        throw new ZipWriterException( "A folder item cannot have any data." );
      }

      // The first real chunk writes the pending local header and builds the item's stream chain.
      if( m_zipWriterState == ZipWriterState.WRITE_LOCAL_HEADER )
      {
        this.PrepareWriteDataState();
        this.InitializeZipWriter( m_currentItemInfo );
      }

      if( m_zipWriterState != ZipWriterState.WRITE_DATA )
      {
        throw new InvalidOperationException( "You must call WriteItemLocalHeader() before calling WriteItemData()." );
      }

      if( m_multiThreadManager == null )
      {
        // The uncompressed counter grows before the write, so the event reports the total
        // including this chunk.
        m_uncompressedSize += ( uint )count;
        m_zipWriterStream.Write( buffer, offset, count );
        this.OnByteProgression( ( long )m_uncompressedSize );
        return;
      }

      // In multi-threaded mode, the data is already compressed
      m_innerStream.Write( buffer, offset, count );
    }

    /// <summary>
    /// Flushing first makes Position count all earlier bytes before the offset is recorded. Used
    /// both by the first single-threaded data write and by MultiThreadItem.OpenPhysicalDestination.
    /// </summary>
    private void PrepareWriteDataState()
    {
      m_innerStream.Flush();
      m_currentItemInfo.LocalHeaderOffset = m_innerStream.Position;

      try
      {
        MemoryStream headerStream = ( MemoryStream )m_headerWriter.BaseStream;
        long startPosition = headerStream.Position;

        m_currentItemInfo.WriteLocalHeader( m_headerWriter, m_textData, ReaderWriterItemInfo.AvailableExtraHeaders );

        byte[] headerBytes = headerStream.GetBuffer();
        int headerLength = ( int )( headerStream.Position - startPosition );

        m_innerStream.Write( headerBytes, 0, headerLength );
      }
      finally
      {
        m_headerWriter.BaseStream.Position = 0;
      }

      this.AddItem( m_currentItemInfo );
      // The compressed size is later computed as the stream position at descriptor time minus this
      // value.
      m_streamPositionBeforeCompression = m_innerStream.Position;
      m_zipWriterState = ZipWriterState.WRITE_DATA;
    }

    public void CloseZipFile()
    {
      this.CloseZipFile( ( ZipEndHeader )null );
    }

    /// <summary>
    /// The order matters. Queued items are processed, the pending item is finished, the central
    /// directory is written, then the Zip64 end record and its locator when allowed, then the end
    /// record. m_zipFileClosed makes repeated calls no-ops.
    /// </summary>
    public void CloseZipFile( ZipEndHeader endHeader )
    {
      if( m_zipFileClosed )
        return;

      if( endHeader == null )
      {
        endHeader = new ZipEndHeader();
      }

      if( m_multiThreadManager != null )
      {
        // The manager is told to process its queue with true here, where QueueItem passes false,
        // before the last item is finished.
        m_multiThreadManager.ProcessItems( true );
      }

      this.WriteItemLocalHeader( null );

      // Setting this state first makes any later WriteItemLocalHeader with a header throw.
      m_zipWriterState = ZipWriterState.WRITE_CENTRAL_DIRECTORY;
      this.WriteCentralHeader();

      if( m_allowZip64 )
      {
        // The locator must point at the Zip64 end record, so that record's starting offset is
        // returned and passed on.
        ulong zip64EndHeaderOffset = this.WriteZip64EndHeader();
        this.WriteZip64EndHeaderLocator( zip64EndHeaderOffset );
      }

      this.WriteZipEndHeader( endHeader );
      this.CloseInnerStreams();

      m_itemInfoList.Clear();
      m_zipFileClosed = true;
    }

    public void QueueItem( ZipItemLocalHeader zipItemLocalHeader, ZipItemDataProvider zipItemDataProvider )
    {
      this.QueueItem( zipItemLocalHeader, null, zipItemDataProvider );
    }

    /// <summary>
    /// The header is wrapped with the user data and provider, queued, and the manager is asked to
    /// process with false after every queued item.
    /// </summary>
    public void QueueItem( ZipItemLocalHeader zipItemLocalHeader, object userData, ZipItemDataProvider zipItemDataProvider )
    {
      if( m_itemInfoList == null )
      {
        throw new ObjectDisposedException( "ZipWriter" );
      }

      if( m_multiThreadManager == null )
      {
        throw new InvalidOperationException( "QueueItem() can only be called when a MultiThreadManager object has been assigned to ZipWriter. Set the MultiThreadManager property to enable this method." );
      }

      MultiThreadItem item = new MultiThreadItem( this, zipItemLocalHeader, userData, zipItemDataProvider );
      m_multiThreadManager.QueueItem( item );
      m_multiThreadManager.ProcessItems( false );
    }

    /// <summary>
    /// Closes the current item's chain if one is still open and flushes m_innerStream. Errors are
    /// swallowed so closing always reaches the end.
    /// </summary>
    internal void CloseInnerStreams()
    {
      try
      {
        if( m_zipWriterStream != null )
        {
          m_zipWriterStream.Close();
        }
      }
      catch
      {
      }

      m_zipWriterStream = null;
      m_compressedStream = null;
      m_checksumStream = null;

      try
      {
        if( m_innerStream != null )
        {
          m_innerStream.Flush();
        }
      }
      catch
      {
      }
    }

    internal void InitializeZipWriter( ReaderWriterItemInfo itemInfo )
    {
      this.InitializeZipWriter( itemInfo, m_innerStream, m_compressionMethod, m_compressionLevel, m_encryptionPassword, out m_compressedStream, out m_checksumStream, out m_zipWriterStream );
    }

    /// <summary>
    /// Builds output ← TransientStream ← optional encryption ← CompressedStream ← optional
    /// ChecksumStream. Callers write to the outermost stream, so data is checksummed uncompressed,
    /// then compressed, then encrypted.
    /// </summary>
    internal void InitializeZipWriter( ReaderWriterItemInfo itemInfo, Stream outputStream, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword, out CompressedStream compressedStream, out ChecksumStream checksumStream, out Stream zipWriterStream )
    {
      Stream targetStream = new TransientStream( outputStream );

      if( !string.IsNullOrEmpty( encryptionPassword ) )
      {
        switch( itemInfo.EncryptionMethod )
        {
          case EncryptionMethod.Compatible:
            ushort dosDate = 0;
            ushort dosTime = 0;
            // The CRC-32 is only known after all data has passed through the chain, so this stream
            // receives the DOS-format modification time instead.
            Xceed.Utils.Dates.Dates.ToDosDateTime( itemInfo.LastModifiedDateTime, out dosDate, out dosTime );
            targetStream = new ZCryptStream( targetStream, encryptionPassword, m_defaultPasswordTextEncoding, ( long )dosTime, true, true );
            break;
          case EncryptionMethod.WinZipAes:
            // Key derivation goes through the writer's shared Rfc2898DeriveBytesManager, and
            // strength comes from the item info.
            targetStream = new AesEncryptionStream( targetStream, m_aesAlgorithmManager, m_rfc2898DeriveBytesManager, encryptionPassword, m_defaultPasswordTextEncoding, itemInfo.EncryptionStrength, true );
            break;
          default:
            string methodName = Enum.GetName( typeof( EncryptionMethod ), itemInfo.EncryptionMethod );
            throw new ZipWriterException( string.Format( "Encryption method '{0}' is not supported by '{1}'", methodName != null ? methodName : itemInfo.EncryptionMethod.ToString(), this.GetType() ) );
        }
      }

      if( compressionMethod == CompressionMethod.LZMA )
      {
        // LZMA is built through the compressor factory with a SevenZip header type; other methods
        // pass method and level directly.
        compressedStream = new CompressedStream( targetStream, CompressorFactory.CreateLzmaCompressor( compressionLevel, Xceed.Compression.LZMA.LZMAHeaderType.SevenZip ) );
      }
      else
      {
        compressedStream = new CompressedStream( targetStream, compressionMethod, compressionLevel );
      }

      // AES encrypted items don't use a CRC32
      if( itemInfo.Encrypted && itemInfo.EncryptionMethod == EncryptionMethod.WinZipAes )
      {
        // The item's Crc32 is left at whatever the item info already holds.
        checksumStream = null;
        zipWriterStream = compressedStream;
        return;
      }

      // The checksum stream sits outside the compressor, so its CRC-32 covers the uncompressed
      // bytes.
      checksumStream = new ChecksumStream( compressedStream, ChecksumType.CRC32 );
      zipWriterStream = checksumStream;
    }

    /// <summary>
    /// Closing the chain in single-threaded mode pushes its remaining bytes to m_innerStream before
    /// sizes are measured. In multi-threaded mode, m_checksumStream is the item's own stream,
    /// handed over in OpenPhysicalDestination.
    /// </summary>
    internal void WriteItemDataDescriptor( ReaderWriterItemInfo itemInfo )
    {
      if( m_multiThreadManager == null )
      {
        m_zipWriterStream.Close();
        m_zipWriterStream = null;
      }

      // The size counts every byte that reached m_innerStream after the header, including bytes
      // from the encryption stream. For a start of 1000 and a position of 1350, it is 350.
      m_compressedSize = ( ulong )( m_innerStream.Position - m_streamPositionBeforeCompression );
      itemInfo.CompressedSizeUnsigned = m_compressedSize;
      itemInfo.UncompressedSizeUnsigned = m_uncompressedSize;

      if( m_checksumStream != null )
      {
        itemInfo.Crc32 = ( uint )m_checksumStream.Checksum;
      }

      m_zipWriterState = ZipWriterState.WRITE_DATA_DESCRIPTOR;

      if( !m_allowZip64 )
      {
        // Without Zip64, any size or offset of 0xFFFFFFFF or more is rejected; by now the header
        // and data are already in the stream.
        if( itemInfo.CompressedSizeUnsigned >= 0xFFFFFFFFul
          || itemInfo.UncompressedSizeUnsigned >= 0xFFFFFFFFul
          || itemInfo.LocalHeaderOffsetUnsigned >= 0xFFFFFFFFul )
        {
          throw new ZipWriterException( string.Format( "The current item requires the Zip64 format extensions but they have been disabled. C:{0:X8}, U:{1:X8}, O:{2:X8}", itemInfo.CompressedSizeUnsigned, itemInfo.UncompressedSizeUnsigned, itemInfo.LocalHeaderOffsetUnsigned ) );
        }
      }

      byte[] descriptor = itemInfo.WriteDescriptorHeader();
      m_innerStream.Write( descriptor, 0, descriptor.Length );
    }

    /// <summary>
    /// Records where the central directory begins, writes one central header per listed item
    /// through the shared buffer, and sums their lengths for the end records.
    /// </summary>
    internal void WriteCentralHeader()
    {
      m_centralDirectoryOffset = ( ulong )m_innerStream.Position;
      m_centralDirectorySize = 0;

      // The offset is checked before any central header is written; the total size is checked
      // after the loop.
      if( !m_allowZip64 && m_centralDirectoryOffset >= 0xFFFFFFFFul )
      {
        throw new ZipWriterException( string.Format( "The archive's central directory location requires the Zip64 format extensions but they have been disabled. O:{0:X8}", m_centralDirectoryOffset ) );
      }

      foreach( ReaderWriterItemInfo itemInfo in m_itemInfoList )
      {
        try
        {
          try
          {
            MemoryStream headerStream = ( MemoryStream )m_headerWriter.BaseStream;
            long startPosition = headerStream.Position;

            itemInfo.WriteCentralHeader( m_headerWriter, m_textData, ReaderWriterItemInfo.AvailableExtraHeaders );

            byte[] headerBytes = headerStream.GetBuffer();
            int headerLength = ( int )( headerStream.Position - startPosition );

            m_innerStream.Write( headerBytes, 0, headerLength );
            m_centralDirectorySize += ( ulong )headerLength;
          }
          finally
          {
            m_headerWriter.BaseStream.Position = 0;
          }
        }
        catch( Exception exception )
        {
          // Any failure while writing a central header is wrapped in ZipWriterException with the
          // original as inner exception.
          throw new ZipWriterException( "Error while writing central header.", exception );
        }
      }

      if( !m_allowZip64 && m_centralDirectorySize >= 0xFFFFFFFFul )
      {
        throw new ZipWriterException( string.Format( "The archive's central directory size requires the Zip64 format extensions but they have been disabled. S:{0:X8}", m_centralDirectorySize ) );
      }
    }

    /// <summary>
    /// The locator holds its signature, disk number 0, the Zip64 end record offset, and a total
    /// disk count of 1.
    /// </summary>
    internal void WriteZip64EndHeaderLocator( ulong zip64EndHeaderOffset )
    {
      byte[] locator = null;

      using( MemoryStream stream = new MemoryStream() )
      {
        BinaryWriter writer = new BinaryWriter( stream );

        try
        {
          writer.Write( EndHeader.Zip64EndLocatorSignature );
          writer.Write( 0u );
          writer.Write( zip64EndHeaderOffset );
          writer.Write( 1u );
        }
        finally
        {
          writer.Close();
        }

        locator = stream.ToArray();
      }

      m_innerStream.Write( locator, 0, locator.Length );
    }

    /// <summary>
    /// The offset is captured before writing, since the locator needs where this record starts.
    /// </summary>
    internal ulong WriteZip64EndHeader()
    {
      byte[] header = null;
      ulong headerOffset = 0;

      using( MemoryStream stream = new MemoryStream() )
      {
        BinaryWriter writer = new BinaryWriter( stream );

        try
        {
          headerOffset = ( ulong )m_innerStream.Position;

          writer.Write( EndHeader.Zip64EndSignature );
          // The value 44 is the length of the fields after the signature and this size field:
          // 2+2+4+4+8+8+8+8.
          writer.Write( 44ul );
          writer.Write( ( ushort )45 );
          writer.Write( ( ushort )45 );
          writer.Write( 0u );
          writer.Write( 0u );
          // The item count is written twice, once for this disk and once for the whole archive,
          // since everything is on one disk.
          writer.Write( ( ulong )m_itemInfoList.Count );
          writer.Write( ( ulong )m_itemInfoList.Count );
          writer.Write( m_centralDirectorySize );
          writer.Write( m_centralDirectoryOffset );
        }
        finally
        {
          writer.Close();
        }

        header = stream.ToArray();
      }

      m_innerStream.Write( header, 0, header.Length );
      return headerOffset;
    }

    /// <summary>
    /// Counts, size and offset go through SafeUInt16 and SafeUInt32 because the classic record has
    /// only 16- and 32-bit fields. m_currentItemInfo is cleared once the record is written.
    /// </summary>
    internal void WriteZipEndHeader( ZipEndHeader endHeader )
    {
      byte[] header = null;

      using( MemoryStream stream = new MemoryStream() )
      {
        BinaryWriter writer = new BinaryWriter( stream );

        try
        {
          writer.Write( EndHeader.EndSignature );
          writer.Write( ( ushort )0 );
          writer.Write( ( ushort )0 );
          writer.Write( ItemHeader.SafeUInt16( ( long )m_itemInfoList.Count ) );
          writer.Write( ItemHeader.SafeUInt16( ( long )m_itemInfoList.Count ) );
          writer.Write( ItemHeader.SafeUInt32( m_centralDirectorySize ) );
          writer.Write( ItemHeader.SafeUInt32( m_centralDirectoryOffset ) );
          // The stored comment length is written, then the comment bytes encoded with
          // Encoding.Default.
          writer.Write( endHeader.m_zipCommentLength );

          if( endHeader.m_zipCommentLength > 0 )
          {
            Encoding encoding = Encoding.Default;
            writer.Write( encoding.GetBytes( endHeader.m_zipComment ) );
          }
        }
        finally
        {
          writer.Close();
        }

        header = stream.ToArray();
      }

      m_innerStream.Write( header, 0, header.Length );
      m_currentItemInfo = null;
    }

    internal void OnByteProgression( long totalProcessed )
    {
      // The handler is copied to a local first so a subscriber leaving between the check and the
      // call can't cause a null invocation.
      EventHandler<ZipWriterByteProgressionEventArgs> handler = this.ByteProgression;

      if( handler != null )
      {
        ZipWriterByteProgressionEventArgs args = new ZipWriterByteProgressionEventArgs( m_currentZipItemLocalHeader, totalProcessed );
        handler( this, args );
      }
    }

    /// <summary>
    /// The item is added before the limit check. Without Zip64, adding the 65535th item throws, and
    /// that item is already in the list.
    /// </summary>
    private void AddItem( ReaderWriterItemInfo item )
    {
      m_itemInfoList.Add( item );

      if( !m_allowZip64 && m_itemInfoList.Count >= 0xFFFF )
      {
        throw new ZipWriterException( string.Format( "The number of items in the archive requires the Zip64 format extensions but they have been disabled. C:{0:X8}", m_itemInfoList.Count ) );
      }
    }

    /// <summary>
    /// Drives the call order; see WriteItemLocalHeaderInternal and WriteItemData for the
    /// transitions.
    /// </summary>
    private ZipWriterState m_zipWriterState;
    private Stream m_originalOutputStream;
    private Stream m_innerStream;
    private bool m_closeOutputStream;
    private string m_encryptionPassword;
    /// <summary>
    /// Counts uncompressed bytes of the current item; in multi-threaded mode it is replaced by the
    /// item's count in MultiThreadItem.Complete.
    /// </summary>
    private ulong m_uncompressedSize;
    private ulong m_compressedSize;
    private long m_streamPositionBeforeCompression;
    private CompressedStream m_compressedStream;
    private ChecksumStream m_checksumStream;
    /// <summary>
    /// The outermost stream of the current item's chain, the checksum stream or, for AES items, the
    /// compressed stream.
    /// </summary>
    private Stream m_zipWriterStream;
    /// <summary>
    /// A null value marks the writer as disposed, and public methods check it.
    /// </summary>
    private List<ReaderWriterItemInfo> m_itemInfoList;
    private ulong m_centralDirectoryOffset;
    private ulong m_centralDirectorySize;
    private ZipItemLocalHeader m_currentZipItemLocalHeader;
    private ReaderWriterItemInfo m_currentItemInfo;
    private bool m_zipFileClosed;
    private bool m_allowZip64;
    private bool m_allowUncompressedData;
    private TextEncoding m_textEncoding;
    private IAesAlgorithmManager m_aesAlgorithmManager;
    private Rfc2898DeriveBytesManager m_rfc2898DeriveBytesManager;
    private bool m_useLocalMachineOEMCodePageForFilenames;
    private byte m_unknownCharacterFallbackConversion;
    private bool m_useUnsafeCompressionMethodVersions;
    /// <summary>
    /// Passed to every local and central header write.
    /// </summary>
    private ItemHeader.TransientData m_textData;
    private BinaryWriter m_headerWriter;
    private Encoding m_defaultPasswordTextEncoding;
    private ZipWriterMultiThreadManager m_multiThreadManager;
    /// <summary>
    /// These defaults are overwritten by PrepareCompressionParameters before any item uses them.
    /// </summary>
    private CompressionMethod m_compressionMethod = CompressionMethod.Deflated64;
    private CompressionLevel m_compressionLevel = CompressionLevel.Normal;
    private EncryptionMethod m_encryptionMethod = EncryptionMethod.Compatible;

    /// <summary>
    /// Per-item state for compression on another thread. Setup builds the item's own chain against
    /// a manager-supplied stream. Process calls the provider, which writes through this object's
    /// WriteItemData, and ProcessEnded closes the chain. OpenPhysicalDestination writes the local
    /// header into the archive and hands the writer this item's streams, and Complete lets the
    /// writer write the descriptor.
    /// </summary>
    internal class MultiThreadItem : IMultiThreadItem, IMultiThreadWriteItemData
    {
      public MultiThreadItem( ZipWriter zipWriter, ZipItemLocalHeader zipItemLocalHeader, object userData, ZipItemDataProvider zipItemDataProvider )
      {
        m_zipWriter = zipWriter;
        m_zipItemDataProvider = zipItemDataProvider;
        m_userData = userData;
        // The item keeps the result of Clone() rather than the caller's header object.
        m_zipItemLocalHeader = zipItemLocalHeader.Clone();
      }

      public string DisplayName
      {
        get
        {
          return m_zipItemLocalHeader.FileName;
        }
      }

      public string SourceName
      {
        get
        {
          // The suffixes let source and destination names differ for the same file name.
          return m_zipItemLocalHeader.FileName + ":source";
        }
      }

      public string DestinationName
      {
        get
        {
          return m_zipItemLocalHeader.FileName + ":destination";
        }
      }

      public Exception Exception
      {
        get
        {
          return m_exception;
        }
        set
        {
          m_exception = value;
        }
      }

      public bool Aborted
      {
        get
        {
          return AbortedInternal;
        }
        set
        {
          AbortedInternal = value;
        }
      }

      public bool CanBeProcessed()
      {
        // Only items whose header method is PPMd report false.
        return m_zipItemLocalHeader.CompressionMethod != CompressionMethod.PPMd;
      }

      public void Setup( Stream outputStream )
      {
        // The writer's preparation runs on the cloned header but stores results in this item's
        // fields, leaving the writer's single-item state untouched.
        m_zipWriter.PrepareCompressionParameters( m_zipItemLocalHeader, out m_currentZipItemLocalHeader, out m_compressionMethod, out m_compressionLevel, out m_encryptionMethod, out m_encryptionPassword, out m_currentItemInfo, out m_compressedSize, out m_uncompressedSize );
        m_zipWriter.InitializeZipWriter( m_currentItemInfo, outputStream, m_compressionMethod, m_compressionLevel, m_encryptionPassword, out m_compressedStream, out m_checksumStream, out m_zipWriterStream );
      }

      public void Process( out Exception exception )
      {
        exception = null;

        try
        {
          // The provider is called until it returns true, and m_userData goes by ref so it can
          // keep its own state between calls. An exception is returned through the out parameter
          // instead of being thrown.
          while( !m_zipItemDataProvider( m_zipItemLocalHeader, ref m_userData, this ) )
          {
          }
        }
        catch( Exception providerException )
        {
          exception = providerException;
        }
      }

      public void ProcessEnded( Exception exception )
      {
        // Closing the chain lets its remaining bytes reach the manager-supplied output stream.
        if( m_zipWriterStream != null )
        {
          m_zipWriterStream.Close();
          m_zipWriterStream = null;
        }
      }

      public void WriteItemData( byte[] buffer, int offset, int count )
      {
        // Counts uncompressed bytes for this item only; no progress event is raised.
        m_uncompressedSize += ( uint )count;
        m_zipWriterStream.Write( buffer, offset, count );
      }

      public long WriteItemData( Stream itemData )
      {
        return this.WriteItemData( itemData, 8192 );
      }

      public long WriteItemData( Stream itemData, int bufferSize )
      {
        byte[] buffer = new byte[ bufferSize ];
        return this.WriteItemData( itemData, buffer, 0, buffer.Length );
      }

      public long WriteItemData( Stream itemData, byte[] buffer )
      {
        if( buffer != null )
        {
          return this.WriteItemData( itemData, buffer, 0, buffer.Length );
        }

        return this.WriteItemData( itemData );
      }

      public long WriteItemData( Stream itemData, byte[] buffer, int offset, int count )
      {
        int read;
        long total = 0;

        while( ( read = itemData.Read( buffer, offset, count ) ) > 0 )
        {
          this.WriteItemData( buffer, offset, read );
          total += read;
        }

        return total;
      }

      public void WriteItemData( byte[] itemData )
      {
        this.WriteItemData( itemData, 0, itemData.Length );
      }

      public Stream OpenPhysicalDestination()
      {
        // The header is prepared again in the writer, giving it a fresh item info and finishing
        // any pending item. PrepareWriteDataState then writes the local header and moves the
        // writer to WRITE_DATA.
        m_zipWriter.WriteItemLocalHeaderInternal( m_zipItemLocalHeader );
        m_zipWriter.PrepareWriteDataState();
        // The writer takes this item's streams so WriteItemDataDescriptor reads this item's
        // CRC-32.
        m_zipWriter.m_compressedStream = m_compressedStream;
        m_zipWriter.m_checksumStream = m_checksumStream;
        m_zipWriter.m_zipWriterStream = m_zipWriterStream;

        // Bytes written through the returned stream reach WriteItemData, which, with a manager
        // set, writes them unchanged to the archive.
        return m_zipWriter.GetItemDataStream();
      }

      public MultiThreadExceptionAction OnException( Exception exception )
      {
        // Returns the enum's default value for every exception.
        return default( MultiThreadExceptionAction );
      }

      public void Complete( bool success, Exception exception )
      {
        if( exception != null )
        {
          // A background exception surfaces here, wrapped, and the descriptor is not written.
          throw new ZipWriterException( "An exception was thrown in a background thread. See the InnerException(s) for details", exception );
        }

        // The writer's counter is replaced so the descriptor records this item's uncompressed
        // size. With the state at WRITE_DATA, the null header then triggers the descriptor write.
        m_zipWriter.m_uncompressedSize = m_uncompressedSize;
        m_zipWriter.WriteItemLocalHeader( null );
      }

      public void Reset()
      {
        // Only the stored exception is cleared; Aborted and the stream fields keep their values.
        m_exception = null;
      }

      private ZipWriter m_zipWriter;
      private ZipItemLocalHeader m_zipItemLocalHeader;
      private ZipItemDataProvider m_zipItemDataProvider;
      private object m_userData;
      private Exception m_exception;
      /// <summary>
      /// Volatile so a change made on one thread is seen by the others that read Aborted.
      /// </summary>
      protected volatile bool AbortedInternal;
      private ZipItemLocalHeader m_currentZipItemLocalHeader;
      private CompressionMethod m_compressionMethod;
      private CompressionLevel m_compressionLevel;
      private EncryptionMethod m_encryptionMethod;
      private string m_encryptionPassword;
      private ReaderWriterItemInfo m_currentItemInfo;
      private ulong m_compressedSize;
      private ulong m_uncompressedSize;
      private CompressedStream m_compressedStream;
      private ChecksumStream m_checksumStream;
      private Stream m_zipWriterStream;
    }
  }
}
