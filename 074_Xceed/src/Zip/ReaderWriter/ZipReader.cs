using System;
using System.IO;
using System.Text;
using Xceed.Compression;
using Xceed.Compression.LZMA;
using Xceed.Utils.Paths;
using Xceed.Utils.Streams;

namespace Xceed.Zip.ReaderWriter
{
  public class ZipReader : IDisposable
  {
    public event EventHandler<ZipReaderByteProgressionEventArgs> ByteProgression;
    public event EventHandler<ZipReaderInvalidPasswordEventArgs> InvalidPassword;

    private Stream m_originalInputStream;

    private ZipItemLocalHeader m_currentZipItemLocalHeader;
    private ReaderWriterItemInfo m_currentItemInfo;
    private Stream m_readerStream;
    private CompressedStream m_compressedStream;
    private ChecksumStream m_checksumStream;
    private SlidingWindowStream m_slidingWindowStream;
    private AesEncryptionStream m_aesEncryptionStream;
    private SHA1Stream m_sha1Stream;
    private BinaryReader m_binaryReader;
    private ZipReaderState m_zipReaderState;
    private string m_encryptionPassword;
    private object m_innerStreamPosition;
    private object m_startOfDataPosition;
    private long m_uncompressedSize;
    private IAesAlgorithmManager m_aesAlgorithmManager;

    private bool m_closeInputStream;
    private Xceed.Compression.Rfc2898DeriveBytesManager m_rfc2898DeriveBytesManager;
    private ExtraHeaders m_ignoredExtraHeaders;
    private ExtraHeaderList m_defaultExtraHeaders;
    private bool m_useUnsafeCompressionMethodVersions;
    private Encoding m_defaultPasswordTextEncoding;

    public ZipReader( Stream inputStream )
      : this( inputStream, false, string.Empty )
    {
    }

    public ZipReader( Stream inputStream, string decryptionPassword )
      : this( inputStream, false, decryptionPassword )
    {
    }

    public ZipReader( Stream inputStream, bool allowInputStreamClosure )
      : this( inputStream, allowInputStreamClosure, string.Empty )
    {
    }

    /// <summary>
    /// A non-seekable input is wrapped in PositionedStream so positions can be tracked. The sliding
    /// window always advertises seeking, so short backward seeks inside its buffer work even on
    /// such input. Transient is set on exactly one layer: the PositionedStream wrapper when the
    /// input cannot seek, otherwise the sliding window.
    /// </summary>
    public ZipReader( Stream inputStream, bool allowInputStreamClosure, string decryptionPassword )
    {
      if( inputStream == null )
        throw new ArgumentNullException( "inputStream" );

      Licenser.VerifyLicense();

      bool advertiseSeek = true;
      m_originalInputStream = inputStream;
      m_closeInputStream = allowInputStreamClosure;

      if( !inputStream.CanSeek )
      {
        inputStream = new PositionedStream( inputStream ) { Transient = true };
        advertiseSeek = false;
      }

      m_slidingWindowStream = new SlidingWindowStream( inputStream );
      m_slidingWindowStream.Transient = advertiseSeek;
      m_slidingWindowStream.AdvertiseSeek = true;
      m_ignoredExtraHeaders = ExtraHeaders.None;
      m_defaultExtraHeaders = new ExtraHeaderList( ReaderWriterItemInfo.AvailableExtraHeaders );

      // This marker sits at offset 0 of the input. GetRelativePosition against it gives absolute
      // archive offsets, which are used for local header offsets, end record offsets and search
      // results.
      m_innerStreamPosition = m_slidingWindowStream.AddRelativePosition( 0 );

      m_binaryReader = new BinaryReader( m_slidingWindowStream );

      m_zipReaderState = ZipReaderState.INTIALIZE_ZIP_READER;


      m_encryptionPassword = decryptionPassword;


      m_rfc2898DeriveBytesManager = new Rfc2898DeriveBytesManager();
    }

    ~ZipReader()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Each close runs in its own try, so one failure does not stop the rest. The original input is
    /// closed only if closure was allowed. Without explicit disposal only references are dropped,
    /// because the streams may already have been finalized. A null m_slidingWindowStream makes
    /// later calls do nothing.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if( m_slidingWindowStream != null )
      {
        if( explicitDispose )
        {
          try
          {
            if( m_readerStream != null )
              m_readerStream.Close();
          }
          catch
          {
          }

          try
          {
            if( m_checksumStream != null )
              m_checksumStream.Close();
          }
          catch
          {
          }

          try
          {
            if( m_compressedStream != null )
              m_compressedStream.Close();
          }
          catch
          {
          }

          try
          {
            if( m_slidingWindowStream != null )
              m_slidingWindowStream.Close();
          }
          catch
          {
          }

          if( m_closeInputStream )
          {
            try
            {
              m_originalInputStream.Close();
            }
            catch
            {
            }
          }
        }

        m_readerStream = null;
        m_checksumStream = null;
        m_compressedStream = null;
        m_encryptionPassword = null;
        m_currentZipItemLocalHeader = null;
        m_currentItemInfo = null;
        m_slidingWindowStream = null;
      }
    }

    public Stream InputStream
    {
      get
      {
        return m_originalInputStream;
      }
    }

    public bool AllowInputStreamClosure
    {
      set
      {
        m_closeInputStream = value;
      }
      get
      {
        return m_closeInputStream;
      }
    }

    public string EncryptionPassword
    {
      set
      {
        m_encryptionPassword = value;
      }
      get
      {
        return m_encryptionPassword;
      }
    }

    public IAesAlgorithmManager AesAlgorithmManager
    {
      set
      {
        m_aesAlgorithmManager = value;
      }
      get
      {
        return m_aesAlgorithmManager;
      }
    }

    /// <summary>
    /// Setting a flag removes the matching header type from m_defaultExtraHeaders, which is used to
    /// parse local and central headers; clearing it puts the type back. Only Unicode, UTF8Filename
    /// and UTF8Comment change the list, but the whole value is stored.
    /// </summary>
    public ExtraHeaders IgnoredExtraHeaders
    {
      set
      {
        //Only check if it's a different value as we are going to manage an IList as containing this information.
        if( value != m_ignoredExtraHeaders )
        {
          //Evaluate ignoredExtraHeaders to determine if the default "Available" ExtraHeaders has to change
          //First, Unicode related .. Find if we already have the value. (only those defined in ExtraHeaders matters. (the rest cannot be ignored))
          int index = m_defaultExtraHeaders.FindIndex( 0x554E );

          if( ( value & ExtraHeaders.Unicode ) != 0 )
          {
            //Not available...Remove it if it's already there.
            if( index >= 0 )
              m_defaultExtraHeaders.RemoveAt( index );
          }
          else
          {
            //Available...Add it if it's not already there.
            if( index < 0 )
              m_defaultExtraHeaders.Add( new UnicodeExtraHeader() );
          }

          // Second, UTF8Filename related.
          index = m_defaultExtraHeaders.FindIndex( 0x7075 );

          if( ( value & ExtraHeaders.UTF8Filename ) != 0 )
          {
            //Not available...Remove it if it's already there.
            if( index >= 0 )
              m_defaultExtraHeaders.RemoveAt( index );
          }
          else
          {
            //Available...Add it if it's not already there.
            if( index < 0 )
              m_defaultExtraHeaders.Add( new UTF8FilenameExtraHeader() );
          }


	        // Third, UTF8Comment related.
          index = m_defaultExtraHeaders.FindIndex( 0x6375 );

          if( ( value & ExtraHeaders.UTF8Comment ) != 0 )
          {
            //Not available...Remove it if it's already there.
            if( index >= 0 )
              m_defaultExtraHeaders.RemoveAt( index );
          }
          else
          {
            //Available...Add it if it's not already there.
            if( index < 0 )
              m_defaultExtraHeaders.Add( new UTF8CommentExtraHeader() );
          }

          m_ignoredExtraHeaders = value;
        }
      }
      get
      {
        return m_ignoredExtraHeaders;
      }
    }

    public bool UseUnsafeCompressionMethodVersions
    {
      set
      {
        m_useUnsafeCompressionMethodVersions = value;
      }
      get
      {
        return m_useUnsafeCompressionMethodVersions;
      }
    }

    public Encoding DefaultPasswordTextEncoding
    {
      set
      {
        m_defaultPasswordTextEncoding = value;
      }
      get
      {
        return m_defaultPasswordTextEncoding;
      }
    }

    public ZipItemLocalHeader ReadItemLocalHeader()
    {
      return this.ReadItemLocalHeader( null );
    }

    /// <summary>
    /// Returns the next file item's header, or null once a central directory, Zip64 or end record
    /// is reached. Folder entries are skipped. A header passed in is reused through Initialize
    /// instead of allocating a new one.
    /// </summary>
    public ZipItemLocalHeader ReadItemLocalHeader( ZipItemLocalHeader itemLocalHeader )
    {
      do
      {
        // When the state is INTIALIZE_ZIP_READER (at the start, or after a data descriptor was
        // consumed) or the previous item was a folder, the next 4-byte signature is still unread.
        // In READ_LOCAL_HEADER the signature search that ran after the previous item's data has
        // already consumed it, so the local header is parsed directly.
        if( m_zipReaderState == ZipReaderState.INTIALIZE_ZIP_READER || m_currentZipItemLocalHeader.IsFolder )
        {
          ZipSignatureType signatureType = this.ReadSignature();

          switch( signatureType )
          {
            case ZipSignatureType.CentralHeader:
              m_zipReaderState = ZipReaderState.READ_CENTRAL_HEADER;
              this.CentralHeaderReached();
              return null;

            case ZipSignatureType.Zip64EndHeader:
              m_zipReaderState = ZipReaderState.READ_ZIP64_ENDHEADER;
              return null;

            case ZipSignatureType.Zip64EndHeaderLocator:
              m_zipReaderState = ZipReaderState.READ_ZIP64_ENDHEADER_LOCATOR;
              return null;

            case ZipSignatureType.EndHeader:
              m_zipReaderState = ZipReaderState.READ_ENDHEADER;
              return null;

            case ZipSignatureType.LocalHeader:
              m_zipReaderState = ZipReaderState.READ_LOCAL_HEADER;
              break;

            default:
              // the user should have reached this switch
              // in the state: READ_CENTRAL_HEADER
              // or in the state: READ_ENDHEADER
              throw new InvalidZipStructureException( "Unable to find file LocalHeader or CentralDirectory signature of zip file." );
          }
        }
        else if( ( m_zipReaderState == ZipReaderState.READ_CENTRAL_HEADER ) ||
          ( m_zipReaderState == ZipReaderState.READ_ZIP64_ENDHEADER ) ||
          ( m_zipReaderState == ZipReaderState.READ_ZIP64_ENDHEADER_LOCATOR ) ||
          ( m_zipReaderState == ZipReaderState.READ_ENDHEADER ) )
        {
          this.CentralHeaderReached();

          // There is no other item after the central header
          return null;
        }

        ExtraHeaderList extraHeaders = null;
        m_currentItemInfo = new ReaderWriterItemInfo( extraHeaders );
        this.DoReadItemLocalHeader( m_currentItemInfo );

        if( itemLocalHeader == null )
        {
          itemLocalHeader = new ZipItemLocalHeader( m_currentItemInfo );
        }
        else
        {
          itemLocalHeader.Initialize( m_currentItemInfo );
        }

        m_currentZipItemLocalHeader = itemLocalHeader;
        // The header carries the password in use, so an InvalidPassword handler raised from
        // InitializeZipReader sees it.
        m_currentZipItemLocalHeader.EncryptionPassword = m_encryptionPassword;

        // Once we have read the Local Header, we must align the reader
        // with the state machine.
        this.InitializeZipReader( m_currentItemInfo );
        m_zipReaderState = ZipReaderState.READING_DATA;

        // skip data descriptor if it exists 
        if( m_currentZipItemLocalHeader.IsFolder )
        {
          // A folder's data is never read, so its start-of-data marker is released here.
          m_slidingWindowStream.RemoveRelativePosition( m_startOfDataPosition );
          m_startOfDataPosition = null;

          ZipSignatureType signatureType;
          object position = m_slidingWindowStream.AddRelativePosition();
          if( this.ReadSignature( out signatureType ) && ( signatureType == ZipSignatureType.DataDescriptor ) )
          {
            //strange but it must be here to ensure a coherent state for ReadItemDataDescriptorHeader()
            m_zipReaderState = ZipReaderState.READ_DATA_DESCRIPTOR;
            this.ReadItemDataDescriptorHeader( m_currentItemInfo );

            //Now, reader is ready to read the next local header
            m_zipReaderState = ZipReaderState.INTIALIZE_ZIP_READER;
          }
          else
            m_slidingWindowStream.SeekFromCurrentPosition( position );

          // Every AddRelativePosition is paired with a RemoveRelativePosition, whichever branch
          // runs.
          m_slidingWindowStream.RemoveRelativePosition( position );

        }

      }
      // we skip the headers of folders as they contain no data ...
      while( m_currentZipItemLocalHeader.IsFolder );

      return m_currentZipItemLocalHeader;
    }

    public Stream GetItemDataStream()
    {
      return new ItemDataStreamReader( this );
    }

    public long ReadItemData( Stream stream )
    {
      // The default buffer is 64 * 1024 = 65536 bytes.
      return this.ReadItemData( stream, 65536 ); // 64 * 1024
    }

    public long ReadItemData( Stream stream, int bufferSize )
    {
      byte[] buffer = new byte[bufferSize];
      return this.ReadItemData( stream, buffer, 0, buffer.Length );
    }

    public long ReadItemData( Stream stream, byte[] buffer )
    {
      return this.ReadItemData( stream, buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Copies until ReadItemData returns 0, which is also when the CRC and AES checks run. A
    /// mismatch is therefore thrown after all the data has been written to stream.
    /// </summary>
    public long ReadItemData( Stream stream, byte[] buffer, int offset, int count )
    {
      int numberOfBytesRead;
      long numberOfBytesWritten = 0;

      while( ( numberOfBytesRead = this.ReadItemData( buffer, offset, count ) ) > 0 )
      {
        stream.Write( buffer, offset, numberOfBytesRead );
        numberOfBytesWritten += numberOfBytesRead;
      }

      return numberOfBytesWritten;
    }

    public int ReadItemData( byte[] buffer )
    {
      return this.ReadItemData( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// This is the core read. It returns 0 without changing any state when count is 0, so a
    /// zero-byte request never finishes the item. It also returns 0 when no item data is being
    /// read. The first real read that returns 0 runs every end-of-item step: rewind the read-ahead,
    /// check the AES code, locate the next record, read the descriptor, check the CRC.
    /// </summary>
    public int ReadItemData( byte[] buffer, int offset, int count )
    {
      int numberOfBytesRead = 0;

      //Allow the users to past a request of read with 0 bytes to perform.
      //It is probably a bad idea to read 0 bytes from a stream, but it seems....
      //that a lot of users have implemented their code in such manner
      //and returning 0 always would make their code work.
      if( count == 0 )
      {
        return numberOfBytesRead;
      }

      if( m_zipReaderState == ZipReaderState.READING_DATA )
      {
        numberOfBytesRead = m_readerStream.Read( buffer, offset, count );
        // This count of decoded bytes feeds the progress events and is reset to 0 when the item
        // ends.
        m_uncompressedSize += numberOfBytesRead;

        if( numberOfBytesRead == 0 )
        {
          // end of stream
          this.OnByteProgression();

          try
          {
            //The inflater (http://www.zlib.net/zpipe.c) does not read 8 bytes but instead.
            //reads a (chunkSize * 2), where chuckSize is 16384.
            //Since we usually use a stream reader for minimal performance loss
            //we always read more bytes from the file than required, so we need to seek back to adjust.           
            if( m_compressedStream != null )
            {
              try
              {
                // The decompressor may have pulled bytes past the end of the item. Seeking by
                // RemainingOffset puts the sliding window back at the first byte after the
                // compressed data. If that point is no longer inside the window, the window throws
                // ArgumentOutOfRangeException, which is reported here.
                int remainingOffset = m_compressedStream.RemainingOffset;
                m_slidingWindowStream.SeekFromCurrentPosition( remainingOffset );
              }
              catch( ArgumentOutOfRangeException )
              {
                throw new ZipReaderException( "The sliding window is too small to reposition the stream after the compressed data." );
              }
            }

            //Deal with AES, validate authentication code.
            if( m_aesEncryptionStream != null )
            {
              //flush the window to remove the authentication code bytes.
              m_slidingWindowStream.FlushWindowToDiscardedDataStream( m_startOfDataPosition );

              //get the hash
              byte[] currentHash = m_sha1Stream.ComputeFinalHash();

              //make sure nothing else gets writen in the _discardedDataStream
              m_slidingWindowStream.DiscardedDataStream = null;
              m_sha1Stream.Close();
              m_sha1Stream = null;


              //read the authentication code, the last 10 bytes of the data chunk
              byte[] recordedHash = new byte[ 10 ];
              // The stored authentication code is 10 bytes (80 bits). Only the first 10 bytes of
              // the computed hash are compared with it.
              if( m_slidingWindowStream.Read( recordedHash, 0, recordedHash.Length ) < recordedHash.Length )
              {
                throw new ZipReaderException( string.Format( "'{0}': Could not read the AES authentication code.", m_currentItemInfo.FileName ) );
              }

              //compare, if it fails, then we may have a wrong password
              for( int i = 0; i < recordedHash.Length; i++ )
              {
                if( currentHash[ i ] != recordedHash[ i ] )
                {
                  throw new ZipReaderException( string.Format( "'{0}': The calculated AES authentication value does not match the value read from the zip file.", m_currentItemInfo.FileName ) );
                }
              }
            }
          }
          catch( ZipIOException ex )
          {
            throw new ZipReaderException( ex.Message + " Item " + m_currentItemInfo.FileName + "." );
          }
          finally
          {
            m_readerStream.Close();
            m_readerStream = null;
            m_aesEncryptionStream = null;
            m_compressedStream = null;

            m_slidingWindowStream.RemoveRelativePosition( m_startOfDataPosition );
            m_startOfDataPosition = null;
          }

          // The state is set before the search so that ReadNextHeaderInLastReadBuffer can
          // overwrite it with whichever record it finds next.
          m_zipReaderState = ZipReaderState.READ_DATA_DESCRIPTOR;

          //find signature after this item
          this.ReadNextHeaderInLastReadBuffer( m_currentItemInfo );

          if( m_currentItemInfo.HasDescriptorHeader )
          {
            // With a descriptor, the search looks for the descriptor first and only then falls
            // back to other records. If the state is no longer READ_DATA_DESCRIPTOR, the fallback
            // matched instead, and the archive structure is rejected.
            if( m_zipReaderState != ZipReaderState.READ_DATA_DESCRIPTOR )
            {
              throw new InvalidZipStructureException( "DataDescriptorHeader signature was expected but not found." );
            }

            this.ReadItemDataDescriptorHeader( m_currentItemInfo );

            // The descriptor has been consumed and the next signature is still unread, so the next
            // ReadItemLocalHeader must read it.
            m_zipReaderState = ZipReaderState.INTIALIZE_ZIP_READER;
          }

          // IMPORTANT: PKware discard CRC for AES encrypted item, that is why now we are ignoring this check if the item is encrypted with AES
          if( !( m_currentItemInfo.Encrypted ) || ( m_currentItemInfo.Encrypted && ( m_currentItemInfo.EncryptionMethod != EncryptionMethod.WinZipAes ) ) )
          {
            if( m_checksumStream.Checksum != ( int )m_currentItemInfo.Crc32 )
            {
              throw new ZipReaderException
                (
                  string.Format( "'{0}': The calculated CRC does not match the CRC written in the {1} header.", m_currentItemInfo.FileName, m_currentItemInfo.HasDescriptorHeader ? "data descriptor" : "local" )
                );
            }
          }

          m_checksumStream = null;
          m_uncompressedSize = 0;
        }
        else
        {
          this.OnByteProgression();
        }
      }

      return numberOfBytesRead;
    }

    /// <summary>
    /// Call this after ReadItemLocalHeader has returned null. It returns null once the reader is
    /// IDLE, so a second call does nothing. Central headers are parsed into one reused object and
    /// discarded. Each record is followed by a signature read that picks the next state, and the
    /// end record finishes the loop. Any other state, including before the first item, throws.
    /// </summary>
    public ZipEndHeader ReadEndHeader()
    {
      if( m_zipReaderState == ZipReaderState.IDLE )
        return null;

      ZipSignatureType signatureType = ZipSignatureType.CentralHeader;

      ZipEndHeader zipEndHeader = new ZipEndHeader();

      ReaderWriterItemInfo currentItemInfo = new ReaderWriterItemInfo( ( ExtraHeaderList )null );

      while( m_zipReaderState != ZipReaderState.IDLE )
      {
        if( m_zipReaderState == ZipReaderState.READ_CENTRAL_HEADER )
        {
          currentItemInfo.ReadCentralHeader( m_binaryReader, m_defaultExtraHeaders );

          signatureType = this.ReadSignature();
        }
        else if( m_zipReaderState == ZipReaderState.READ_ZIP64_ENDHEADER )
        {
          this.ReadZip64EndHeader( zipEndHeader );

          signatureType = this.ReadSignature();
        }
        else if( m_zipReaderState == ZipReaderState.READ_ZIP64_ENDHEADER_LOCATOR )
        {
          this.ReadZip64EndHeaderLocator( zipEndHeader );

          signatureType = this.ReadSignature();
        }
        else if( m_zipReaderState == ZipReaderState.READ_ENDHEADER )
        {
          // No signature is read after the end record. The stream is left just after it and its
          // comment.
          this.ReadEndHeader( zipEndHeader );

          this.EndHeaderReached();
          m_zipReaderState = ZipReaderState.IDLE;
        }
        else
        {
          // the user should not have come in any of these two states here
          // READ_LOCAL_HEADER or READING_DATA
          throw new ZipReaderException( "ReadEndHeader() cannot read the ending header because the stream has not reached the ending header part of the zip archive yet." );
        }

        if( m_zipReaderState != ZipReaderState.IDLE )
        {
          switch( signatureType )
          {
            case ZipSignatureType.CentralHeader:
              // there should be only Central Headers, Zip64 records and an EndHeader at the end of a stream
              // we have already read a central header
              break;

            case ZipSignatureType.Zip64EndHeader:
              m_zipReaderState = ZipReaderState.READ_ZIP64_ENDHEADER;
              break;

            case ZipSignatureType.Zip64EndHeaderLocator:
              m_zipReaderState = ZipReaderState.READ_ZIP64_ENDHEADER_LOCATOR;
              break;

            case ZipSignatureType.EndHeader:
              m_zipReaderState = ZipReaderState.READ_ENDHEADER;
              break;

            default:
              throw new InvalidZipStructureException( "A signature that violates the Zip file format was found." );
          }
        }
      }

      //We are done. No need to move to the next header. Let the user positions the stream properly.
      return zipEndHeader;
    }

    internal void InitializeZipReader( ReaderWriterItemInfo itemInfo )
    {
      bool isEmptyFile = IsEmptyFile( itemInfo, 0 );

      CompressionMethod compressionMethod = CompressionMethod.Deflated;

      switch( itemInfo.CompressionMethod )
      {
        case ZipCompressionMethod.BWT:
          compressionMethod = CompressionMethod.BWT;
          break;

        case ZipCompressionMethod.BZip2:
          compressionMethod = CompressionMethod.BZip2;
          break;

        case ZipCompressionMethod.Deflated:
          compressionMethod = CompressionMethod.Deflated;
          break;

        case ZipCompressionMethod.Deflated64:
          compressionMethod = CompressionMethod.Deflated64;
          break;

        case ZipCompressionMethod.LZMA:
          compressionMethod = CompressionMethod.LZMA;
          break;

        case ZipCompressionMethod.Stored:

          // A Stored item with a descriptor and a zero compressed size has no length to bound the
          // raw bytes and no decompressor to find its end, so it is refused. Folder names and
          // empty items are the exceptions.
          if( !itemInfo.FileName.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString )
            && itemInfo.HasDescriptorHeader && ( itemInfo.CompressedSizeUnsigned == 0 ) && ( !isEmptyFile ) )
          {
            throw new ZipReaderException( "Compression method Stored is not supported by " + this.GetType().ToString() + " when LocalHeader does not contains CompressedSize field (item " + itemInfo.FileName + ")" );
          }

          compressionMethod = CompressionMethod.Stored;
          break;

        case ZipCompressionMethod.PPMd:
          compressionMethod = CompressionMethod.PPMd;
          break;

        default:
          {
            string compression = null;
            compression = Enum.GetName( typeof( CompressionMethod ), itemInfo.CompressionMethod );
            throw new ZipReaderException( string.Format( "Compression method '{0}' is not supported by '{1}'", ( compression != null ) ? compression : itemInfo.CompressionMethod.ToString(), this.GetType() ) );
          }
      }

      Stream readerStream = this.GetUnzipStream( itemInfo );

      // Initialize everything to null before all the checks.
      m_aesEncryptionStream = null;
      object startOfDataPosition;

      // This marks the start of the item's data, including any encryption header. A retry with
      // another key or password seeks back here and rebuilds the raw stream.
      startOfDataPosition = m_slidingWindowStream.AddRelativePosition();

      if( itemInfo.Encrypted )
      {
        bool repeat = false;

        //We allow subclassers to catch any password exceptions.
        Exception exceptionToSave = null;

	      //if this is set, use it before asking for a new password
	      string initialPassword = null;
	          
	      if( string.IsNullOrEmpty( initialPassword ) )
        {
          initialPassword = m_encryptionPassword;
        }

        // The loop ends only once a decryption stream has been built, or by throwing when the
        // handler aborts or gives no password. An empty password skips straight to the
        // InvalidPassword event without attempting decryption.
        do
        {
          repeat = string.IsNullOrEmpty( initialPassword );

          if( !repeat )
          {
            switch( itemInfo.EncryptionMethod )
            {
              case EncryptionMethod.Compatible:
                long initialValue;
                // This is the check value for the legacy cipher. With a descriptor it comes from
                // OriginalEncryptionKey; otherwise it is the high 16 bits of the CRC, e.g. Crc32
                // 0x1234ABCD >> 16 = 0x1234.
                if( itemInfo.HasDescriptorHeader )
                {
                  // With some file (I didn't find out under what exact condition yet), 
                  // no time available for the encryption, but the encryption key 
                  // is made of the CRC and only the CRC.
                  // When testing on such file, I saw that a local header is present with the
                  // Descriptor header, HOWEVER, the CRC is 0 and only the originalEncryption key
                  // contains the correct value
                  initialValue = itemInfo.OriginalEncryptionKey;
                }
                else
                  initialValue = ( ( long )itemInfo.Crc32 >> 16 );

                try
                {
                  readerStream = new ZCryptStream( readerStream, initialPassword, m_defaultPasswordTextEncoding, initialValue, false );
                }
                catch( Xceed.Compression.ZCryptException )
                {
                  // The first attempt has already consumed header bytes. The stream is rewound by
                  // its distance from startOfDataPosition and rebuilt before EncryptionKey is
                  // tried.
                  try
                  {
                    //There are some partial zip file that have the "ZIP local" header with the Encryption key 
                    //in the time, but the descriptot header have the actual CRC value.
                    //OriginalEncryptionKey is exactly the value found in those zipfiles.
                    //If those tests fails, it probably the Zip was corrupted, or the password is incorrect.
                    initialValue = itemInfo.EncryptionKey;
                    readerStream.Close();
                    readerStream = null; //To avoid second exception on closing stream 
                    long offset = m_slidingWindowStream.GetRelativePosition( startOfDataPosition );
                    m_slidingWindowStream.SeekFromCurrentPosition( -offset );
                    readerStream = this.GetUnzipStream( itemInfo );

                    readerStream = new ZCryptStream( readerStream, initialPassword, m_defaultPasswordTextEncoding, initialValue, false );
                  }
                  catch( Xceed.Compression.ZCryptException ex )
                  {
                    // Both check values failed. The exception is kept as the inner exception in
                    // case the caller aborts.
                    repeat = true;
                    //save the exception for later
                    exceptionToSave = ex;
                  }
                }
                break;

              case EncryptionMethod.WinZipAes:

                // An EncryptionException while building the AES stream is handled like a wrong
                // password: the InvalidPassword event is raised.
                try
                {
                  //AuthenticationCode is 10 bytes at the end of the compressed stream in AES mode.
                  //SlidingWindow is instructed to instead call GetRelativePosition of the InnerStream 
                  m_aesEncryptionStream = new AesEncryptionStream( readerStream,
                                                                     m_aesAlgorithmManager,
                                                                     m_rfc2898DeriveBytesManager,
                                                                     initialPassword,
                                                                     this.m_defaultPasswordTextEncoding,
                                                                     itemInfo.EncryptionStrength,
                                                                     false, false );

                  readerStream = m_aesEncryptionStream;

                  // The SHA1 stream is keyed with the AES authentication key and installed as the
                  // window's DiscardedDataStream. Bytes leaving the window while the item is read
                  // are hashed, and the result is checked when ReadItemData reaches the end of the
                  // item.
                  m_sha1Stream = new SHA1Stream( null, m_aesEncryptionStream.AuthenticationKey );

                  m_slidingWindowStream.DiscardedDataStream = m_sha1Stream;
                }
                catch( EncryptionException ex )
                {
                  repeat = true;
                  exceptionToSave = ex;
                }
                break;

              default:
                {
                  string encryption = null;
                  encryption = Enum.GetName( typeof( EncryptionMethod ), itemInfo.EncryptionMethod );
                  throw new ZipReaderException( string.Format( "Encryption method '{0}' is not supported by '{1}'", ( encryption != null ) ? encryption : itemInfo.EncryptionMethod.ToString(), this.GetType() ) );
                }
            }
          }

          if( repeat )
          {
            //Notify the password exception and allows the user to replace
            //the actual decryption password or to abort the operation.
            string newPassword = string.Empty;
            bool abort = false;

            this.OnInvalidPassword( ref newPassword, ref abort );

            // With no InvalidPassword handler, newPassword stays empty, so an encrypted item that
            // fails to decrypt always ends in this exception.
            if( abort || ( newPassword == null ) || ( newPassword == string.Empty ) )
            {
              throw new ZipReaderException( "Password exception for item " + itemInfo.FileName + ". ZipReader process aborted.", exceptionToSave );
            }

            initialPassword = newPassword;
            // The accepted password is kept for later items and copied onto the current header so
            // handlers can see it.
            m_encryptionPassword = newPassword;
            m_currentZipItemLocalHeader.EncryptionPassword = newPassword;

            readerStream.Close();
            readerStream = null;
            m_aesEncryptionStream = null;
            // Everything read since the start of the item data is discarded. The new attempt
            // re-reads the encryption header from the beginning.
            long offset = m_slidingWindowStream.GetRelativePosition( startOfDataPosition );
            m_slidingWindowStream.SeekFromCurrentPosition( -offset );
            readerStream = this.GetUnzipStream( itemInfo );
          }
        }
        while( repeat );
      }

      // The retry marker is released once the decryption chain exists. m_startOfDataPosition marks
      // the first byte after the encryption header. ReadItemData uses it for the AES flush and
      // removes it in its finally block.
      m_slidingWindowStream.RemoveRelativePosition( startOfDataPosition );

      // For AES encryption to be able, when using an uncompressed file,
      // we need to count back the authentication code bytes
      // so that the uncompressed stream doesn't include those 10 bytes
      int authenticationCodeSize;
      //Setup fileData stream based on item compression method
      m_startOfDataPosition = m_slidingWindowStream.AddRelativePosition();

      if( itemInfo.Encrypted && ( itemInfo.EncryptionMethod == EncryptionMethod.WinZipAes ) )
      {
        //The AES authentication code is always 80 bits (10 bytes)
        authenticationCodeSize = 10;
      }
      else
      {
        authenticationCodeSize = 0;
      }

      // The check is repeated with a 10-byte offset so that an AES item whose stored data is only
      // the authentication code counts as empty. The probe then looks for a signature 10 bytes
      // past the current position.
      isEmptyFile = isEmptyFile || IsEmptyFile( itemInfo, authenticationCodeSize );

      Stream innerStream;

      if( isEmptyFile )
      {
        if( !readerStream.CanSeek )
        {
          readerStream = new PositionedStream( readerStream );
        }

        // A zero-length window makes the first read return 0, so end-of-item processing runs at
        // once. With no decompressor, m_compressedStream stays null and no read-ahead rewind
        // happens.
        readerStream = new WindowStream( readerStream, 0 );

        innerStream = readerStream;
        m_compressedStream = null;
      }
      else
      {
        if( compressionMethod == CompressionMethod.LZMA )
        {
          ulong compressedSize, uncompressedSize;


          //the only way to know the compressed size is to use a data descriptor header and the EOS marker.
          //Also, we cannot offer BCL4+ LZMA in compatibility mode because it requires SDK9+ default for UsesLZMAEOSMarker
          if( itemInfo.HasDescriptorHeader )
          {
            if( !itemInfo.UsesLZMAEndOfStreamMarker )
            {
              //It is technically possible to still have the descriptor header and NOT use the EOS marker, but it
              //is only possible when it is a library (like SharpCompress) generating not strictly standard zip files.
              //Most other library (including SDK8.5-) cannot decompress these files.
              throw new ZipReaderException( "Item: '" + itemInfo.FileName + "' has no LZMA end of data marker and an unknown compressed size. The operation cannot continue." );
            }
            else
            {
              //don't know the actual size, must rely entirely on the EOS marker to know when to stop
              //(this could break on some pathological files, but it's the only way to deflate a stream without compressed size)
              compressedSize = ulong.MaxValue;
              uncompressedSize = ulong.MaxValue;
            }
          }
          else if( itemInfo.UsesLZMAEndOfStreamMarker && itemInfo.Encrypted && ( itemInfo.EncryptionMethod == EncryptionMethod.WinZipAes ) )
          {
            //This is the only weird encryption method, since AES (at least when encrypting) is done on the compressed stream, 
            //it means we CANNOT know the real compressed size and must not use it (due to minor padding)
            compressedSize = ulong.MaxValue;
            uncompressedSize = ulong.MaxValue;
          }
          else
          {
            //This is the regular, most common, case we can use the existing compressed size and uncompressed size
            compressedSize = itemInfo.CompressedSizeUnsigned;
            uncompressedSize = itemInfo.UncompressedSizeUnsigned;
          }

          //It is also possible to have no EOS marker and instead having actual compressed and uncompressed size. This generates
          //a standard zipfile (which was difficult to obtain with the SDK8.5 and certain WinZip version) which are also fully supported.

          m_compressedStream = new CompressedStream( readerStream,
                                                            DecompressorFactory.CreateLzmaDecompressor( ( long )compressedSize,
                                                                                                        ( long )uncompressedSize,
                                                                                                        LZMAHeaderType.Header_13_Bytes ) );
        }
        else
        {
          CompressionMethod compresionMethodToUse = compressionMethod;

          if( m_useUnsafeCompressionMethodVersions )
            compresionMethodToUse = ( CompressionMethod )( ( int )compresionMethodToUse + 1000 ); // 1000 is the offset between safe and unsafe version of the enumerations values

          m_compressedStream = new CompressedStream( readerStream,
                                                          compresionMethodToUse,
                                                          itemInfo.CompressionLevel );
        }

        m_compressedStream.Transient = false;

        innerStream = m_compressedStream;
      }

      // AES items get no ChecksumStream, so m_checksumStream stays null. The CRC check in
      // ReadItemData skips the same items.
      if( itemInfo.Encrypted && ( itemInfo.EncryptionMethod == EncryptionMethod.WinZipAes ) )
      {
        // In AES, we don't consider the CRC of the file because is useless since
        // encryption algorithm validate this.
        m_checksumStream = null;
        m_readerStream = innerStream;
      }
      else
      {
        m_checksumStream = new ChecksumStream( innerStream, ChecksumType.CRC32 );
        m_readerStream = m_checksumStream;
      }
    }

    /// <summary>
    /// An item is empty when it has no descriptor and a compressed size of 0, or when it is an AES
    /// vendor-version-1 item with a CRC of 0. Otherwise, items that are not Stored (method 0) are
    /// probed by peeking at the signature extraOffset bytes ahead. The position is always restored
    /// and the marker released.
    /// </summary>
    internal bool IsEmptyFile( ReaderWriterItemInfo itemInfo, int extraOffset )
    {
      bool isEmptyFile = ( !itemInfo.HasDescriptorHeader && ( itemInfo.CompressedSizeUnsigned == 0 ) );
      isEmptyFile = isEmptyFile || ( ( itemInfo.Crc32 == 0 ) && itemInfo.Encrypted && ( itemInfo.EncryptionMethod == EncryptionMethod.WinZipAes ) && itemInfo.EncryptionVendorVersion == 1 );

      if( !isEmptyFile )
      {
        ZipSignatureType signatureType = ZipSignatureType.EndHeader;

        if( ( ushort )itemInfo.CompressionMethod != 0 )
        {
          object startPosition = m_slidingWindowStream.AddRelativePosition();

          //Default CentralHeader signature allows to move when EndHeader is not available because all the CentralHeaders are read.
          m_slidingWindowStream.SeekFromCurrentPosition( extraOffset );

          if( this.ReadSignature( out signatureType ) )
          {
            if( itemInfo.HasDescriptorHeader )
            {
              //empty zip using StandardDeflate generate a DataDescriptor header, which generate an SDK exception. EndHeader or CentralHeader is never generated in this case.
              isEmptyFile = signatureType == ZipSignatureType.DataDescriptor;
            }
            else
              isEmptyFile = ( signatureType == ZipSignatureType.EndHeader ) || ( signatureType == ZipSignatureType.CentralHeader );
          }

          m_slidingWindowStream.SeekFromCurrentPosition( startPosition );
          m_slidingWindowStream.RemoveRelativePosition( startPosition );
        }
      }

      return isEmptyFile;
    }

    internal void OnInvalidPassword( ref string newPassword, ref bool abort )
    {
      EventHandler<ZipReaderInvalidPasswordEventArgs> invalidPasswordEvent = InvalidPassword;
      ZipReaderInvalidPasswordEventArgs eventObject = new ZipReaderInvalidPasswordEventArgs( m_currentZipItemLocalHeader );
      eventObject.NewPassword = newPassword;
      eventObject.Abort = abort;

      if( invalidPasswordEvent != null )
      {
        invalidPasswordEvent( this, eventObject );

        newPassword = eventObject.NewPassword;
        abort = eventObject.Abort;
      }
    }

    /// <summary>
    /// Always consumes 4 bytes, even when the value is not a known signature. In that case it
    /// returns false and leaves signatureType as LocalHeader. Callers that only peek must seek back
    /// themselves.
    /// </summary>
    internal bool ReadSignature( out ZipSignatureType signatureType )
    {
      bool result = true;

      byte[] signature = new byte[ 4 ];
      this.Read( signature, 0, 4 );

      uint headerType = BitConverter.ToUInt32( signature, 0 );

      signatureType = ZipSignatureType.LocalHeader;
      switch( headerType )
      {
        case ItemHeader.CentralSignature:   //ZipCentralHeader.HEADER_SIGNATURE:
          signatureType = ZipSignatureType.CentralHeader;
          break;

        case ItemHeader.DescriptorSignature:   //ZipDataDescriptorHeader.HEADER_SIGNATURE:
          signatureType = ZipSignatureType.DataDescriptor;
          break;

        case ItemHeader.LocalSignature:   //ZipLocalHeader.HEADER_SIGNATURE:
          signatureType = ZipSignatureType.LocalHeader;
          break;

        case EndHeader.Zip64EndSignature:   //Zip64HeaderDirectory:
          signatureType = ZipSignatureType.Zip64EndHeader;
          break;

        case EndHeader.Zip64EndLocatorSignature:   //Zip64HeaderDirectoryLocator:
          signatureType = ZipSignatureType.Zip64EndHeaderLocator;
          break;

        case EndHeader.EndSignature:
          signatureType = ZipSignatureType.EndHeader;
          break;

        default:
          result = false;
          break;
      }

      return result;
    }

    //Wrapper for internal use. Throws exception.
    internal ZipSignatureType ReadSignature()
    {
      ZipSignatureType zipSignature;

      if( !this.ReadSignature( out zipSignature ) )
      {
        throw new InvalidZipStructureException( "No zip header signature found." );
      }

      return zipSignature;
    }

    /// <summary>
    /// The offset is set only when not already known. It is the absolute position of the local
    /// header signature: the position after the 4-byte signature minus 4. For example, the first
    /// item reads 4 and stores 0.
    /// </summary>
    internal void DoReadItemLocalHeader( ReaderWriterItemInfo itemInfo )
    {
      if( itemInfo.LocalHeaderOffset == 0 )
      {
        long baseOffset = m_slidingWindowStream.GetRelativePosition( m_innerStreamPosition );

        if( baseOffset > 0 )
        {
          baseOffset -= 4; //minus signature;
          itemInfo.LocalHeaderOffset = baseOffset;
        }
      }

      itemInfo.ReadLocalHeader( m_binaryReader, m_defaultExtraHeaders );
    }

    /// <summary>
    /// The local-header compressed size is saved before the descriptor overwrites it. For Stored
    /// items, a nonzero local size must equal the descriptor's size.
    /// </summary>
    internal void ReadItemDataDescriptorHeader( ReaderWriterItemInfo itemInfo )
    {
      ulong expectedCompressedSize = itemInfo.CompressedSizeUnsigned;

      itemInfo.ReadDescriptorHeader( m_binaryReader );

      //Note that a NFI (.NET Framework Installer) will generate this zipfile state (with an existing expectedCompressedSize)
      if( ( ushort )itemInfo.CompressionMethod == 0 && expectedCompressedSize != 0 && expectedCompressedSize != itemInfo.CompressedSizeUnsigned )
      {
        throw new InvalidZipStructureException( string.Format( "Compressed size mismatch on uncompressed item {0}. Local header stated {1} bytes while descriptor header states {2} bytes", itemInfo.FileName, expectedCompressedSize, itemInfo.CompressedSizeUnsigned ) );
      }
    }

    /// <summary>
    /// The record size and version fields are read only to advance past them. m_currentOffset is
    /// the position just after the signature.
    /// </summary>
    internal void ReadZip64EndHeader( ZipEndHeader endHeader )
    {
      endHeader.m_currentOffset = m_slidingWindowStream.GetRelativePosition( m_innerStreamPosition );

      ulong recordSize = this.ReadUInt64();

      ushort verMadeBy = this.ReadUInt16();

      ushort verExtract = this.ReadUInt16();

      endHeader.m_currentDiskNumber = this.ReadUInt32();

      endHeader.m_centralDiskNumber = this.ReadUInt32();

      endHeader.m_nbCentralOnCurrDisk = this.ReadUInt64();

      endHeader.m_nbCentralHeaders = this.ReadUInt64();

      endHeader.m_centralDirSize = this.ReadUInt64();

      endHeader.m_centralDirOffset = ( long )this.ReadUInt64();
    }

    internal void ReadZip64EndHeaderLocator( ZipEndHeader endHeader )
    {
      endHeader.m_zip64EndHeaderDisk = this.ReadUInt32();

      endHeader.m_zip64EndHeaderOffset = ( long )this.ReadUInt64();

      endHeader.m_currentDiskNumber = this.ReadUInt32();

      // The value read is reduced by one but never below 0, e.g. 1 becomes 0.
      if( endHeader.m_currentDiskNumber > 0 )
        endHeader.m_currentDiskNumber--;
    }

    internal void ReadEndHeader( ZipEndHeader endHeader )
    {
      endHeader.m_currentOffset = m_slidingWindowStream.GetRelativePosition( m_innerStreamPosition );

      endHeader.m_currentDiskNumber = this.ReadUInt16();

      endHeader.m_centralDiskNumber = this.ReadUInt16();

      endHeader.m_nbCentralOnCurrDisk = this.ReadUInt16();

      endHeader.m_nbCentralHeaders = this.ReadUInt16();

      endHeader.m_centralDirSize = this.ReadUInt32();

      endHeader.m_centralDirOffset = this.ReadUInt32();
      endHeader.m_zipCommentLength = this.ReadUInt16();

      //Only if the comment attached to the zip file is not empty, we read it.
      if( endHeader.m_zipCommentLength > 0 )
      {
        byte[] buffer = this.ReadBytes( endHeader.m_zipCommentLength );

        //verify that we could read the string
        if( buffer.Length != endHeader.m_zipCommentLength )
        {
          throw new EndOfStreamException( "Unexpected end of stream while reading an ending header from a zip file." );
        }

        //Use default encoding for comment.
        Encoding encoding = System.Text.Encoding.Default;
        endHeader.m_zipComment = encoding.GetString( buffer, 0, buffer.Length );
      }
    }

    /// <summary>
    /// The expected total is passed only when UncompressedSize is nonzero; otherwise only the bytes
    /// read so far. The event fires after every nonzero read and once at the end of the item.
    /// </summary>
    internal void OnByteProgression()
    {
      if( ByteProgression != null )
      {
        ZipReaderByteProgressionEventArgs eventObject = null;

        if( m_currentItemInfo.UncompressedSize != 0 )
        {
          eventObject = new ZipReaderByteProgressionEventArgs( m_currentZipItemLocalHeader, m_uncompressedSize, m_currentItemInfo.UncompressedSize );
        }
        else
        {
          eventObject = new ZipReaderByteProgressionEventArgs( m_currentZipItemLocalHeader, m_uncompressedSize );
        }

        ByteProgression( this, eventObject );
        eventObject = null;
      }
    }

    internal int Read( byte[] buffer, int offset, int count )
    {
      return m_slidingWindowStream.Read( buffer, offset, count );
    }

    internal void CentralHeaderReached()
    {
      //IMPORTANT : This event doesn't exist anymore in SDK5.0
    }

    internal void EndHeaderReached()
    {
      //IMPORTANT : This event doesn't exist anymore in SDK5.0
    }

    /// <summary>
    /// Searches forward from the current position for the given signatures. If none is found, it
    /// tries the central header, the Zip64 end record, the Zip64 locator and the end record, in
    /// that order, each from the same start. On success it returns the offset just past the match,
    /// measured from the start of the input, with the stream left there. On failure it returns -1
    /// and restores the position.
    /// </summary>
    internal long FindSignatureInBuffer( out uint signatureFound, params uint[] signatures )
    {
      long offset = -1;
      object positionBeforeSearch = m_slidingWindowStream.AddRelativePosition();
      StreamSearcher searcher = new StreamSearcher( m_slidingWindowStream );

      int signatureIndex;
      if( ( offset = this.FindSignatureInBuffer( positionBeforeSearch, searcher, out signatureIndex, signatures ) ) > -1 )
      {
        signatureFound = signatures[ signatureIndex ];
      }
      else
      {
        //Try invoking the FindSignatureInBuffer with CentralDirSignatures
        signatureFound = ItemHeader.CentralSignature; //CentralHeaderFileSignature;
        if( ( offset = this.FindSignatureInBuffer( positionBeforeSearch, searcher, out signatureIndex, signatureFound ) ) <= -1 )
        {
          //Try invoking the FindSignatureInBuffer with Zip64EndHeaderRecordSignature
          signatureFound = EndHeader.Zip64EndSignature; //Zip64EndHeaderRecordSignature;
          if( ( offset = this.FindSignatureInBuffer( positionBeforeSearch, searcher, out signatureIndex, signatureFound ) ) <= -1 )
          {
            //Try invoking the FindSignatureInBuffer with Zip64EndHeaderLocatorSignature
            signatureFound = EndHeader.Zip64EndLocatorSignature; //Zip64EndHeaderLocatorSignature;
            if( ( offset = this.FindSignatureInBuffer( positionBeforeSearch, searcher, out signatureIndex, signatureFound ) ) <= -1 )
            {
              //Try invoking the FindSignatureInBuffer with EndHeaderSignature
              signatureFound = EndHeader.EndSignature; //EndHeaderSignature;
              offset = this.FindSignatureInBuffer( positionBeforeSearch, searcher, out signatureIndex, signatureFound );
            }
          }
        }
      }

      if( offset < 0 )
      {
        long relativePosition = m_slidingWindowStream.GetRelativePosition( positionBeforeSearch );
        m_slidingWindowStream.SeekFromCurrentPosition( -relativePosition );
      }

      m_slidingWindowStream.RemoveRelativePosition( positionBeforeSearch );

      return offset;
    }

    // Returns the position of the end of the searched signature
    private long FindSignatureInBuffer( object startingPosition, StreamSearcher searcher, out int signatureIndexFound, params uint[] signatures )
    {
      long offset;
      long relativePosition = m_slidingWindowStream.GetRelativePosition( startingPosition );
      m_slidingWindowStream.SeekFromCurrentPosition( -relativePosition );

      //LockWindow in order to avoid a WindowStream error while flushing
      //IMPORTANT : this hack will not be required anymore if Mono is initialized
      //with the version 2.6.2.
      m_slidingWindowStream.LockWindow();

      // IMPORTANT: at this time, window can be 32K and an exception will be generated while calling
      //            GetRelativePosition because we cannot seek properly at this time
      if( searcher.Find( out signatureIndexFound, signatures ) )
      {
        offset = m_slidingWindowStream.GetRelativePosition( m_innerStreamPosition );
      }
      else
      {
        offset = -1;
      }

      m_slidingWindowStream.UnlockWindow();

      return offset;
    }

    // Called before reading the next signature when a file has a data descriptor header
    // It searches for the last signature within the current buffer.
    // If it doesn't find it in the current buffer, it searches in the other signatures.
    // If it doesn't find them either, it throws an exception
    internal long ReadNextHeaderInLastReadBuffer( ReaderWriterItemInfo itemInfo )
    {
      bool isReady = false;
      long streamOffset = 0;
      uint nextHeaderSignature = 0;
      uint signatureFound = 0;

      // With a descriptor only the descriptor signature is searched first. Without one, the next
      // local header or central header is.
      if( itemInfo.HasDescriptorHeader )
      {
        //there needs to be a data descriptor no matter what.
        nextHeaderSignature = ItemHeader.DescriptorSignature; //ZipDataDescriptorHeader.HEADER_SIGNATURE;
        streamOffset = this.FindSignatureInBuffer( out signatureFound, nextHeaderSignature );
      }
      else
      {
        nextHeaderSignature = ItemHeader.LocalSignature; //ZipLocalHeader.HEADER_SIGNATURE;
        streamOffset = this.FindSignatureInBuffer( out signatureFound, nextHeaderSignature, ItemHeader.CentralSignature );
      }

      if( streamOffset > -1 )
      {
        isReady = true;
      }

      if( !isReady )
      {
        throw new InvalidZipStructureException( "Unable to find Zip header: 0x" + nextHeaderSignature.ToString( "X8" ) + " (after item " + m_currentItemInfo.FileName + ")" );
      }

      switch( signatureFound )
      {
        case ItemHeader.CentralSignature: //CentralHeader:
          m_zipReaderState = ZipReaderState.READ_CENTRAL_HEADER;
          break;

        case EndHeader.Zip64EndSignature: //Zip64Header:
          m_zipReaderState = ZipReaderState.READ_ZIP64_ENDHEADER;
          break;

        case EndHeader.Zip64EndLocatorSignature: //Zip64HeaderDirectoryLocator:
          m_zipReaderState = ZipReaderState.READ_ZIP64_ENDHEADER_LOCATOR;
          break;

        case EndHeader.EndSignature: //EndHeader:
          m_zipReaderState = ZipReaderState.READ_ENDHEADER;
          break;

        case ItemHeader.DescriptorSignature: //DataDescriptorHeader:
          m_zipReaderState = ZipReaderState.READ_DATA_DESCRIPTOR;
          break;

        case ItemHeader.LocalSignature: //LocalHeader:
          m_zipReaderState = ZipReaderState.READ_LOCAL_HEADER;
          break;

        default:
          throw new ZipReaderException( "Unexpected ZipReader state." );
      }

      return streamOffset;
    }

    internal Stream GetRawInnerStream()
    {
      return new TransientStream( m_slidingWindowStream );
    }

    /// <summary>
    /// The raw stream is bounded by the compressed size whenever that size can be trusted. For AES
    /// the 10-byte code is excluded, e.g. a compressed size of 1034 gives a 1024-byte window. With
    /// a descriptor (other than Stored with a nonzero size), the stream is unbounded. The
    /// decompressor then decides where the data ends, and ReadItemData rewinds the read-ahead.
    /// </summary>
    internal Stream GetUnzipStream( ReaderWriterItemInfo itemInfo )
    {
      Stream unzipStream = this.GetRawInnerStream();
      ulong compressedSize = itemInfo.CompressedSizeUnsigned;

      //Note that with a standard generated zip file, every item is followed by a DataDescriptorHeader, thus no need to surround with a WindowStream
      //Additionaly, an empty zipfile (zero files) doesn't have any item, thus never meet the first condition.
      //A zipfile that was not saved suffers from the missing compressed size, (because save was never called), thus will enter the second condition.
      //Issue was reported with an artcile on zip vulnerability, where we must access the file when it was not correctly saved. Stream used WindowStream well within the zipfile.
      if( !( itemInfo.HasDescriptorHeader ) || ( ( ( ushort )itemInfo.CompressionMethod == 0 ) && ( compressedSize != 0 ) ) )
      {
        if( itemInfo.Encrypted && itemInfo.EncryptionMethod == EncryptionMethod.WinZipAes )
        {
          // Fewer than 10 bytes cannot even hold the AES authentication code. Subtracting 10 from
          // such a ulong would wrap around, so it is rejected first.
          if( compressedSize < 10 )
            throw new ZipReaderException( "Compressed size of " + compressedSize.ToString() + "is invalid for item " + itemInfo.FileName + "." );

          //remove the authenticity code since AES as MAC and is not compressed
          compressedSize -= 10;
        }

        unzipStream = new WindowStream( unzipStream, ( long )compressedSize );
      }

      return unzipStream;
    }

    internal ushort ReadUInt16()
    {
      return m_binaryReader.ReadUInt16();
    }

    internal uint ReadUInt32()
    {
      return m_binaryReader.ReadUInt32();
    }

    internal ulong ReadUInt64()
    {
      return m_binaryReader.ReadUInt64();
    }

    internal byte[] ReadBytes( int byteCount )
    {
      return m_binaryReader.ReadBytes( byteCount );
    }
  }
}
