using System;
using System.IO;
using Xceed.Compression;
using Xceed.Compression.LZMA;
using Xceed.FileSystem;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  internal sealed class ZipItemHandler : StorageItemHandler
  {
    private ZipHandler m_zipHandler;
    private ItemHeader m_header;
    private bool m_isRootFolder;
    private bool m_folderPersistent = true;
    private string m_copyTemplate = string.Empty;
    private bool m_touchFile = true;
    protected Properties<PropertyNames> PropertiesInternal = new Properties<PropertyNames>();


    //**********************************************************************
    /// <summary>
    /// Initializes a new instance of the <see cref="ZipItemHandler"/> class.
    /// </summary>
    /// <param name="zipHandler">
    /// The <see cref="ZipHandler"/> that provides the context in which the item operates.
    /// </param>
    /// <param name="header">
    /// An <see cref="ItemHeader"/> object that identify the storage item.
    /// </param>
    //**********************************************************************
    public ZipItemHandler( ZipHandler zipHandler, ItemHeader header )
      : base( zipHandler, header )
    {
      if( zipHandler == null )
        throw new ArgumentNullException( "zipHandler" );

      if( header == null )
        throw new ArgumentNullException( "header" );

      m_zipHandler = zipHandler;
      m_header = header;
    }

    //**********************************************************************
    /// <summary>
    /// Initializes a new instance of the <see cref="ZipItemHandler"/> class.
    /// </summary>
    /// <param name="zipHandler">
    /// The <see cref="ZipHandler"/> that provides the context in which the item operates.
    /// </param>
    /// <param name="fullName">
    /// The full name of the item.
    /// </param>
    //**********************************************************************
    public ZipItemHandler( ZipHandler zipHandler, string fullName )
      : this( zipHandler, fullName, ( fullName.Length == 1 ) )
    {
    }

    //**********************************************************************
    /// <summary>
    /// Initializes a new instance of the <see cref="ZipItemHandler"/> class.
    /// </summary>
    /// <param name="zipHandler">
    /// The <see cref="ZipHandler"/> that provides the context in which the item operates.
    /// </param>
    /// <param name="fullName">
    /// The full name of the item.
    /// </param>
    /// <param name="exists">
    /// A boolean value indicating whether the file exists.
    /// </param>
    //**********************************************************************
    public ZipItemHandler( ZipHandler zipHandler, string fullName, bool exists )
      : base( zipHandler, exists )
    {
      if( zipHandler == null )
        throw new ArgumentNullException( "zipHandler" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_zipHandler = zipHandler;

      m_item = m_header = new ItemHeader( fullName );

      // A one-character name is treated as the root folder, which is the separator itself.
      m_isRootFolder = ( fullName.Length == 1 );
      if( fullName.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) )
      {
        // Only names ending with the separator are folders; a NotPersisted default makes them
        // non-persistent.
        m_folderPersistent = ( zipHandler.DefaultFolderPersistence != FolderPersistence.NotPersisted );
      }
    }

    //**********************************************************************
    /// <summary>
    /// When overridden in a derived class, gets a value indicating whether
    /// the file is the root folder.
    /// </summary>
    //**********************************************************************
    public override bool IsRootFolder
    {
      get
      {
        return m_isRootFolder;
      }
    }

    //**********************************************************************
    /// <summary>
    /// Combines the path and name and verifies that the resulting full name is
    /// valid and that it does not exceed the maximum size supported by the 
    /// file system.
    /// </summary>
    /// <param name="path">
    /// The path base string.
    /// </param>
    /// <param name="name">
    /// The item name.
    /// </param>
    /// <returns>
    /// true if the resulting path and name are too long, false otherwise.
    /// </returns>
    //**********************************************************************
    protected override bool FullNameTooLong( string path, string name )
    {
      return false;
    }

    #region Read related members

    // OnPrepareReadStream =======
    protected override Stream OnPreparingReadStream(
      FileSystemEventsSession session,
      FileShare share,
      Stream innerStream,
      object context )
    {
      // Ok, this is onerous to do for each item, but decryption passwords can change
      // over time, so retrieve the effective decryption password now.
      string decryptionPassword = this.EffectiveDecryptionPassword;

      innerStream = base.OnPreparingReadStream( session, share, innerStream, context );

      using( AutoPopFileSystemOperationOptions autoPop = 
               new AutoPopFileSystemOperationOptions(session.Options, this.ZipHandler.DefaultOperationOptionStack) )
      {
        FileSystemOperationOptionStack optionStack = autoPop.OptionStack;

        try
        {
          // Assume we'll have a CRC with the uncompressed stream
          bool wantCrc = true;

          // Decryption is layered directly over the raw stream, so decompression below always
          // reads plaintext.
          if( Encrypted )
          {
            // An empty effective password on an encrypted entry fails here, before any decryption
            // stream is built.
            if( decryptionPassword.Length == 0 )
              throw new InvalidDecryptionPasswordException(
                "The decryption password is empty.", m_zipHandler.LastZipFile );

            switch( m_header.EncryptionMethod )
            {
              case EncryptionMethod.Compatible:
                // With a descriptor header the CRC is not known when the local header is written,
                // so the stored encryption key is used as the check value instead of the upper 16
                // bits of the CRC. For example, a CRC of 0x12345678 gives a check value of 0x1234.
                long crc = ( m_header.HasDescriptorHeader )
                  ? m_header.OriginalEncryptionKey
                  : Crc32 >> 16;

                try
                {
                  innerStream = new ZCryptStream(
                    innerStream,
                    decryptionPassword,
                    m_zipHandler.DefaultPasswordTextEncoding,
                    crc,
                    false );
                }
                catch( ZCryptException ctEx )
                {
                  throw new InvalidDecryptionPasswordException( m_zipHandler.LastZipFile, ctEx );
                }

                break;
              case EncryptionMethod.WinZipAes:
                Licenser.VerifyLicense( FeatureID.WinZipAes );

                Rfc2898DeriveBytesManager deriveBytesManager = this.ZipHandler.DisposableResourceManager.ObtainResource<Rfc2898DeriveBytesManager>( 1 );
                
                try
                {
                  innerStream = new AesEncryptionStream(
                    innerStream, 
                    ZipHandler.AesAlgorithmManager,
                    deriveBytesManager,
                    decryptionPassword, 
                    m_zipHandler.DefaultPasswordTextEncoding, 
                    m_header.EncryptionStrength,
                    false );
                }
                catch( EncryptionException encryptionEx )
                {
                  throw new InvalidDecryptionPasswordException( m_zipHandler.LastZipFile, encryptionEx );
                }

                // The WinZip AES encryption method includes a HMACSHA1 authentication code, which
                // is why we don't want to check the CRC of the uncompressed stream.
                wantCrc = false;
                break;
              default:
                throw new FileSystemNotSupportedException( "Unsupported encryption method '" +
                  m_header.EncryptionMethod.ToString() + "'.", (FileSystemItem) null );
            }
          }

          try
          {
            CompressionMethod method = this.CompressionMethod;

            if( method == CompressionMethod.LZMA )
            {
              long compressedSize = this.CompressedSize;
              long uncompressedSize = this.UncompressedSize;

              // For LZMA data stored with an end-of-stream marker and wrapped in WinZip AES, the
              // sizes are passed as -1 so the decompressor stops at the marker instead of relying
              // on the header sizes.
              if( this.m_header.UsesLZMAEndOfStreamMarker && this.Encrypted && this.EncryptionMethod == EncryptionMethod.WinZipAes )
              {
                compressedSize = -1L;
                uncompressedSize = -1L;
              }

              Decompressor lzmaDecompressor = DecompressorFactory.CreateLzmaDecompressor(
                compressedSize,
                uncompressedSize,
                LZMAHeaderType.Zip );
              
              innerStream = new CompressedStream( innerStream, lzmaDecompressor );
            }
            else if( method == CompressionMethod.Deflated )
            {
              Decompressor deflateDecompressor = null;

              DeflateImplementation? deflateImplementation = null;

              // The option stack can hold either a bare DeflateImplementation or a
              // DecompressionOptions object; if neither is found, null is passed and the factory
              // picks its own default.
              object deflateImplementationOptionObject =
                FileSystemOperationOptionStack.GetOptionObjectFromTypes(
                optionStack,
                null,
                new Type[] { typeof( DeflateImplementation ), typeof( DecompressionOptions ) } );

              if( deflateImplementationOptionObject != null )
              {
                DecompressionOptions decompressionOptions = deflateImplementationOptionObject as DecompressionOptions;
                if( decompressionOptions != null )
                {
                  deflateImplementation = decompressionOptions.DeflateImplementation;
                }
                else
                  if( deflateImplementationOptionObject.GetType() == typeof( DeflateImplementation ) )
                  {
                    deflateImplementation = (DeflateImplementation) deflateImplementationOptionObject;
                  }
              }

              deflateDecompressor = CompressedStream.CreateDeflateDecompressor( deflateImplementation, innerStream, false, false, true, null );
              innerStream = new CompressedStream( innerStream, deflateDecompressor );
            }
            else
            {
              // Shifting the method value by 1000 selects another variant of the same compression
              // method inside CompressedStream; this applies only to methods other than LZMA and
              // Deflated.
              if( m_header.UseUnsafeCompressionMethodVersions )
                method = (CompressionMethod) ( (int) method + 1000 );

              // Stored data is not checked against its CRC when the handler is configured to skip
              // it; every other path keeps the CRC check unless AES is in use.
              if( ( method == CompressionMethod.Stored ) &&
                  ( m_zipHandler.SkipChecksumOnStoredFiles == true ) )
              {
                wantCrc = false;
              }

              innerStream = new CompressedStream( innerStream, method, this.CompressionLevel );
            }
          }
          catch( ArgumentException argEx )
          {
            throw new InvalidZipStructureException(
              "The file is compressed with an unknown compression method.",
              m_zipHandler.LastZipFile, argEx );
          }

          // The CRC header value is reinterpreted as an int, so values at or above 0x80000000
          // become negative, while the bit pattern compared stays the same.
          if( wantCrc )
            return new ChecksumStream( innerStream, ChecksumType.CRC32, (int) Crc32 );

          return innerStream;
        }
        catch      
        {
          throw;
        }
      }
    }

    #endregion

    #region Write related members

    // OnPrepareWriteStream =======
    protected override Stream OnPreparingWriteStream(
      FileSystemEventsSession session, Stream stream, bool openStorageOnly )
    {
      stream = base.OnPreparingWriteStream( session, stream, openStorageOnly );

      // Nothing needs to be set on the stream if we simply are in the process
      // of preparing the item for a separate write operation.
      if( openStorageOnly == true )
        return stream;

      // The license is checked before any stream is wrapped, so a missing license fails before any
      // data is written.
      if( m_header.CompressionMethod == ZipCompressionMethod.Deflated64 )
      {
        Licenser.VerifyLicense( FeatureID.Deflate64 );
      }
      else
      {
        if( ( m_header.CompressionMethod == ZipCompressionMethod.BWT ) ||
          ( m_header.CompressionMethod == ZipCompressionMethod.BZip2 ) )
        {
          Licenser.VerifyLicense( FeatureID.BZip2_BWT );
        }
        else
        {
          if( m_header.CompressionMethod == ZipCompressionMethod.PPMd )
          {
            Licenser.VerifyLicense( FeatureID.PPMd );
          }
        }
      }

      CompressedStream compressedStream = null;
      Stream outStream = stream;

      using( AutoPopFileSystemOperationOptions autoPop =
               new AutoPopFileSystemOperationOptions(session.Options, this.ZipHandler.DefaultOperationOptionStack) )
      {
        FileSystemOperationOptionStack optionStack = autoPop.OptionStack;

        try
        {
          // Ok, this is onerous to do for each item, but encryption passwords can change
          // over time, so retrieve the effective encryption password now.
          string encryptionPassword = this.EffectiveEncryptionPassword;

          // An empty effective password means no encryption layer is added, and the compressor
          // writes straight to the storage stream.
          if( encryptionPassword.Length > 0 )
          {
            switch( m_header.EncryptionMethod )
            {
              case EncryptionMethod.Compatible:

                // The modification time is refreshed before the stream is created, because
                // ZCryptStream uses the header's encryption key, which may be derived from the
                // header fields.
                if( TouchFile == true )
                {
                  m_header.LastModifiedDateTime = DateTime.Now;
                  m_header.LastAccessedDateTime = m_header.LastModifiedDateTime;
                }
                outStream = new ZCryptStream(
                  stream, encryptionPassword, m_zipHandler.DefaultPasswordTextEncoding,
                  m_header.EncryptionKey, true );
                break;

              case EncryptionMethod.WinZipAes:

                Licenser.VerifyLicense( FeatureID.WinZipAes );
                Rfc2898DeriveBytesManager deriveBytesManager = this.ZipHandler.DisposableResourceManager.ObtainResource<Rfc2898DeriveBytesManager>( 1 );

                outStream = new AesEncryptionStream(
                  stream, 
                  ZipHandler.AesAlgorithmManager, 
                  deriveBytesManager,
                  encryptionPassword, 
                  m_zipHandler.DefaultPasswordTextEncoding,
                  m_header.EncryptionStrength, true );

                break;

              default:
                throw new FileSystemNotSupportedException( "Unsupported encryption method '" +
                  m_header.EncryptionMethod.ToString() + "'.", (FileSystemItem) null );
            }
          }

          IObjectCache<Compressor> compressors = null;

          CompressionMethod method = (CompressionMethod) m_header.CompressionMethod;

          // A CompressionMethod or CompressionOptions pushed on the option stack overrides the
          // method stored in the header for this write only; the header itself is not changed.
          object compressionMethodOptionObject =
            FileSystemOperationOptionStack.GetOptionObjectFromTypes(
              optionStack,
              null,
              new Type[] { typeof( CompressionMethod ), typeof( CompressionOptions ) } );

          if( compressionMethodOptionObject != null )
          {
            CompressionOptions compressionOptions = compressionMethodOptionObject as CompressionOptions;
            if( compressionOptions != null )
            {
              method = compressionOptions.CompressionMethod;
            }
            else
              if( compressionMethodOptionObject.GetType() == typeof( CompressionMethod ) )
              {
                method = (CompressionMethod) compressionMethodOptionObject;
              }
          }

          CompressionLevel level = m_header.CompressionLevel;

          object compressionLevelOptionObject =
            FileSystemOperationOptionStack.GetOptionObjectFromTypes(
              optionStack,
              null,
              new Type[] { typeof( CompressionLevel ), typeof( CompressionOptions ) } );

          if( compressionLevelOptionObject != null )
          {
            CompressionOptions compressionOptions = compressionLevelOptionObject as CompressionOptions;
            if( compressionOptions != null )
            {
              level = compressionOptions.CompressionLevel;
            }
            else
              if( compressionLevelOptionObject.GetType() == typeof( CompressionLevel ) )
              {
                level = (CompressionLevel) compressionLevelOptionObject;
              }
          }

          Compressor compressor;

          switch( method )
          {
            case CompressionMethod.Stored:
              compressor = null;
              break;

            case CompressionMethod.Deflated:
              DeflateImplementation? deflateImplementation = null;

              object deflateImplementationOptionObject =
                FileSystemOperationOptionStack.GetOptionObjectFromTypes(
                optionStack,
                null,
                new Type[] { typeof( DeflateImplementation ), typeof( CompressionOptions ) } );

              if( deflateImplementationOptionObject != null )
              {
                CompressionOptions compressionOptions = deflateImplementationOptionObject as CompressionOptions;
                if( compressionOptions != null )
                {
                  deflateImplementation = compressionOptions.DeflateImplementation;
                }
                else
                  if( deflateImplementationOptionObject.GetType() == typeof( DeflateImplementation ) )
                  {
                    deflateImplementation = (DeflateImplementation) deflateImplementationOptionObject;
                  }
              }

              compressor = CompressedStream.CreateDeflateCompressor( level, deflateImplementation, outStream, false, false, false, compressors );
              break;
            case CompressionMethod.Deflated64:
              compressor = CompressedStream.CreateDeflate64Compressor( level, false, false, false, compressors );
              break;
            case CompressionMethod.BZip2:
              compressor = CompressedStream.CreateBZip2Compressor( level, compressors );
              break;
            case CompressionMethod.BWT:
              compressor = CompressedStream.CreateBwtCompressor( level, compressors );
              break;
            case CompressionMethod.PPMd:
              compressor = CompressedStream.CreatePPMdCompressor( level, outStream, compressors );
              break;
            case CompressionMethod.LZMA:
              // Setting the end-of-stream marker flag here must happen before compression starts,
              // so that readers using AES later ignore the sizes and stop at the marker.
              m_header.UsesLZMAEndOfStreamMarker = true;
              // The level used is the header's level, not the level from the option override that
              // applies to the other methods.
              compressor = CompressorFactory.CreateLzmaCompressor( m_header.CompressionLevel, LZMAHeaderType.Zip );
              break;

            default:
              throw new ZipException( string.Format( "Unknown CompressionMethod value ({0})", method ), m_zipHandler.LastZipFile );
          }

          if( compressor != null )
          {
            compressedStream = new CompressedStream( outStream, compressor );
          }
          else
          {
            compressedStream = new CompressedStream( outStream, method, level );
          }
        }
        catch( Exception e )
        {
          // On failure, only the outermost stream that already exists is closed, and compression
          // engine errors are reported as ZipIOException.
          if( compressedStream != null )
          {
            compressedStream.Close();
          }
          else
            if( stream != null )
            {
              stream.Close();
            }

          if( e is CompressionException )
          {
            throw new ZipIOException( "An exception occurred in the compression engine.", m_zipHandler.LastZipFile, e );
          }

          throw;
        }
      }

      // The list is walked backwards so RemoveAt does not shift entries that have not been visited
      // yet. Unknown headers and registered signatures are kept; all others are dropped before
      // writing.
      int extraHeaderIndex = m_header.ExtraHeaders.Count;
      while( extraHeaderIndex-- > 0 )
      {
        ExtraHeader extraHeader = m_header.ExtraHeaders[ extraHeaderIndex ];

        if( ( extraHeader is UnknownExtraHeader ) ||
          ( ZipHandler.AvailableExtraHeaders.Find( extraHeader.Signature ) != null ) )
          continue;

        m_header.ExtraHeaders.RemoveAt( extraHeaderIndex );
      }
      return compressedStream;
    }

    #endregion

    #region Public properties
    public ZipHandler ZipHandler
    {
      get
      {
        return m_zipHandler;
      }
    }

    //*************************************************************
    /// <summary>
    /// Gets a bool indicating whether the item is actually a folder
    /// rather than a file.
    /// </summary>
    //*************************************************************
    public override bool IsFolder
    {
      get
      {
        return m_header.IsFolder;
      }
    }

    public FileAttributes FileAttributes
    {
      get
      {
        return m_header.FileAttributes;
      }
      set
      {
        ValidateFileAttributes( value );

        if( m_header.FileAttributes != value )
        {
          m_header.FileAttributes = value;
          if( IsFolder )
            FolderPersistent = true;
          RequiresUpdate();
        }
      }
    }

    public DateTime CreationDateTime
    {
      get
      {
        return m_header.CreationDateTime;
      }
      set
      {
        if( m_header.CreationDateTime != value )
        {
          m_header.CreationDateTime = value;
          if( IsFolder )
            FolderPersistent = true;
          RequiresUpdate();
        }
      }
    }

    public DateTime LastModifiedDateTime
    {
      get
      {
        return m_header.LastModifiedDateTime;
      }
      set
      {
        if( CannotSetLastModifiedDateTime() )
          return;

        SetLastModifiedDateTimeCore( value );
      }
    }

    public void ValidateFileAttributes( FileAttributes attributes )
    {
      if( ( ( attributes & FileAttributes.Directory ) == 0 ) && ( IsFolder == true ) )
        throw new ArgumentException( "A folder can't be turned into a file." );

      if( ( ( attributes & FileAttributes.Directory ) != 0 ) && ( IsFolder == false ) )
        throw new ArgumentException( "A file can't be turned into a folder." );
    }
    
    /// <summary>
    /// With traditional encryption and a descriptor header, the modification time can be part of
    /// the check value, so changing it would break decryption of the existing data.
    /// </summary>
    public bool CannotSetLastModifiedDateTime()
    {
      return ( ( IsFolder == false )
        && ( Encrypted == true )
        && ( EncryptionMethod == EncryptionMethod.Compatible )
        && ( m_header.HasDescriptorHeader == true ) );
    }
    
    public void SetLastModifiedDateTimeCore( DateTime value )
    {
      if( m_header.LastModifiedDateTime != value )
      {
        m_header.LastModifiedDateTime = value;
        if( IsFolder )
          FolderPersistent = true;
        RequiresUpdate();
      }
    }

    public void GetMetadata(
      ref DateTime? creationDateTime,
      ref DateTime? lastWriteDateTime,
      ref DateTime? lastAccessDateTime,
      ref FileAttributes? attributes,
      ref string comment )
    {
      creationDateTime = m_header.CreationDateTime;
      lastWriteDateTime = m_header.LastModifiedDateTime;
      lastAccessDateTime = m_header.LastAccessedDateTime;
      attributes = m_header.FileAttributes;
      comment = m_header.FileComment;
    }

    public void SetMetadata(
      DateTime? creationDateTime,
      DateTime? lastWriteDateTime,
      DateTime? lastAccessDateTime,
      FileAttributes? attributes,
      string comment )
    {
      bool updated = false;

      // This assignment is deliberate: a null date clears the flag that says the date is present,
      // and a value sets it.
      if( m_header.HasCreationDateTime = creationDateTime.HasValue )
      {
        if( !( m_header.CreationDateTime.Equals( creationDateTime.Value ) ) )
        {
          m_header.CreationDateTime = creationDateTime.Value;
          updated = true;
        }
      }

      if( lastWriteDateTime.HasValue )
      {
        // A write time that cannot be changed is silently ignored instead of raising an error.
        if( !( m_header.LastModifiedDateTime.Equals( lastWriteDateTime.Value ) )
          && !( CannotSetLastModifiedDateTime() ) )
        {
          m_header.LastModifiedDateTime = lastWriteDateTime.Value;
          updated = true;
        }
      }

      if( m_header.HasLastAccessDateTime = lastAccessDateTime.HasValue )
      {
        if( !( m_header.LastAccessedDateTime.Equals( lastAccessDateTime.Value ) ) )
        {
          m_header.LastAccessedDateTime = lastAccessDateTime.Value;
          updated = true;
        }
      }

      if( comment != null )
      {
        // FileComment is assumed not to be null here; a null argument means the comment is left
        // unchanged.
        if( !( m_header.FileComment.Equals( comment ) ) )
        {
          m_header.FileComment = comment;
        updated = true;
      }
      }

      if( attributes.HasValue && 
        ( m_header.FileAttributes != attributes.Value ) )
      {
        // Validation runs only when the attributes actually change, so passing unchanged
        // attributes never throws.
        ValidateFileAttributes( attributes.Value );
        m_header.FileAttributes = attributes.Value;
        updated = true;
      }

      if( updated )
      {
        // Changing any metadata of a folder makes it persistent, so it gets written to the archive
        // even if it was created implicitly.
        if( IsFolder )
          FolderPersistent = true;
        RequiresUpdate();
      }
    }

    public bool TouchFile
    {
      get
      {
        return m_touchFile;
      }
      set
      {
        m_touchFile = value;
      }
    }

    public DateTime LastAccessDateTime
    {
      get
      {
        return m_header.LastAccessedDateTime;
      }
      set
      {
        if( m_header.LastAccessedDateTime != value )
        {
          m_header.LastAccessedDateTime = value;
          if( IsFolder )
            FolderPersistent = true;
          RequiresUpdate();
        }
      }
    }

    public CompressionLevel CompressionLevel
    {
      get
      {
        return m_header.CompressionLevel;
      }
      set
      {
        m_header.CompressionLevel = value;
      }
    }

    public CompressionLevel? KnownCompressionLevel
    {
      get
      {
        return this.PropertiesInternal.GetNullable<CompressionLevel>( PropertyNames.CompressionLevel );
      }
      set
      {
        this.PropertiesInternal.SetNullable<CompressionLevel>( PropertyNames.CompressionLevel, value );
        RequiresRepack();
      }
    }

    public CompressionLevel EffectiveCompressionLevel
    {
      get
      {
        CompressionLevel? compressionLevel = this.KnownCompressionLevel;

        if( compressionLevel != null )
          return compressionLevel.Value;

        // An item already in the archive keeps the level it was written with.
        if( this.Exists && this.Persistent )
          return this.CompressionLevel;

        return m_zipHandler.DefaultCompressionLevel;
      }
    }

    public CompressionMethod CompressionMethod
    {
      get
      {
        return (CompressionMethod) m_header.CompressionMethod;
      }
      set
      {
        if( value == CompressionMethod.Deflated64 )
        {
          Licenser.VerifyLicense( FeatureID.Deflate64 );
        }
        else
        {
          if( ( value == CompressionMethod.BWT ) || ( value == CompressionMethod.BZip2 ) )
          {
            Licenser.VerifyLicense( FeatureID.BZip2_BWT );
          }
          else
          {
            if( value == CompressionMethod.PPMd )
            {
              Licenser.VerifyLicense( FeatureID.PPMd );
            }
          }
        }

        // The license is checked before the header changes, so an unlicensed method never gets
        // recorded.
        m_header.CompressionMethod = (ZipCompressionMethod) (ushort) value;
      }
    }

    public CompressionMethod? KnownCompressionMethod
    {
      get
      {
        return this.PropertiesInternal.GetNullable<CompressionMethod>( PropertyNames.CompressionMethod );
      }
      set
      {
        this.PropertiesInternal.SetNullable<CompressionMethod>( PropertyNames.CompressionMethod, value );
        RequiresRepack();
      }
    }

    public CompressionMethod EffectiveCompressionMethod
    {
      get
      {
        CompressionMethod? compressionMethod = this.KnownCompressionMethod;

        if( compressionMethod != null )
          return compressionMethod.Value;

        // An item already in the archive keeps the method it was written with.
        if( this.Exists && this.Persistent )
          return this.CompressionMethod;

        return m_zipHandler.DefaultCompressionMethod;
      }
    }

    /// <summary>
    /// Obtains or assigns the CRC of the item's uncompressed data.
    /// </summary>
    public uint Crc32
    {
      get
      {
        return m_header.Crc32;
      }
      set
      {
        m_header.Crc32 = value;
      }
    }

    /// <summary>
    /// Obtains or assigns the size of the item's compressed data.
    /// </summary>
    public long CompressedSize
    {
      get
      {
        return m_header.CompressedSize;
      }
      set
      {
        m_header.CompressedSize = value;
      }
    }

    /// <summary>
    /// Obtains or assigns the size of the item's uncompressed data.
    /// </summary>
    public long UncompressedSize
    {
      get
      {
        return m_header.UncompressedSize;
      }
      set
      {
        m_header.UncompressedSize = value;
      }
    }

    /// <summary>
    /// Obtains or assigns the size of the item's compressed data.
    /// </summary>
    public ulong CompressedSizeUnsigned
    {
      get
      {
        return m_header.CompressedSizeUnsigned;
      }
      set
      {
        m_header.CompressedSizeUnsigned = value;
      }
    }

    /// <summary>
    /// Obtains or assigns the size of the item's uncompressed data.
    /// </summary>
    public ulong UncompressedSizeUnsigned
    {
      get
      {
        return m_header.UncompressedSizeUnsigned;
      }
      set
      {
        m_header.UncompressedSizeUnsigned = value;
      }
    }

    public string FileComment
    {
      get
      {
        return m_header.FileComment;
      }
      set
      {
        if( m_header.FileComment != value )
        {
          m_header.FileComment = value;
          if( IsFolder )
            FolderPersistent = true;
          RequiresUpdate();
        }
      }
    }

    public bool Encrypted
    {
      get
      {
        return m_header.Encrypted;
      }
    }

    public EncryptionMethod EncryptionMethod
    {
      get
      {
        return m_header.EncryptionMethod;
      }
    }

    public int EncryptionStrength
    {
      get
      {
        return m_header.EncryptionStrength;
      }
    }

    public string EncryptionPassword
    {
      get
      {
        return this.KnownEncryptionPassword;
      }
      set
      {
        this.KnownEncryptionPassword = value;
        RequiresRepack();
      }
    }

    /// <summary>
    /// Gets or sets a specific password that is used to encrypt data for this item.
    /// </summary>
    /// <value>
    /// The specific password that is used to encrypt data for this item.
    /// </value>
    /// <remarks>
    /// To revert to the default password, assign null to this propery.
    /// </remarks>
    public string KnownEncryptionPassword
    {
      get
      {
        return this.PropertiesInternal.Get<string>( PropertyNames.EncryptionPassword );
      }
      set
      {
        this.PropertiesInternal.Set<string>( PropertyNames.EncryptionPassword, value, this.m_zipHandler.DefaultEncryptionPassword );
      }
    }

    /// <summary>
    /// Gets the effective password that is used to encrypt data for this item.
    /// </summary>
    /// <value>
    /// The effective password that is used to encrypt data for this item.
    /// </value>
    public string EffectiveEncryptionPassword
    {
      get
      {
        string encryptionPassword = this.KnownEncryptionPassword;

        if( encryptionPassword != null )
          return encryptionPassword;

        return m_zipHandler.DefaultEncryptionPassword;
      }
    }

    /// <summary>
    /// Gets or sets a specific password that is used to decrypt data for this item.
    /// </summary>
    /// <value>
    /// The specific password that is used to decrypt data for this item.
    /// </value>
    /// <remarks>
    /// To revert to the default password, assign null to this propery.
    /// </remarks>
    public string KnownDecryptionPassword
    {
      get
      {
        return this.PropertiesInternal.Get<string>( PropertyNames.DecryptionPassword );
      }
      set
      {
        this.PropertiesInternal.Set<string>( PropertyNames.DecryptionPassword, value, this.m_zipHandler.DefaultDecryptionPassword );
      }
    }

    /// <summary>
    /// Gets the effective password that is used to decrypt data for this item.
    /// </summary>
    /// <value>
    /// The effective password that is used to decrypt data for this item.
    /// </value>
    public string EffectiveDecryptionPassword
    {
      get
      {
        string decryptionPassword = this.KnownDecryptionPassword;

        if( decryptionPassword != null )
          return decryptionPassword;

        return m_zipHandler.DefaultDecryptionPassword;
      }
    }

    public bool FolderPersistent
    {
      get
      {
        return m_folderPersistent;
      }
      set
      {
        if( m_folderPersistent != value )
        {
          m_folderPersistent = value;
          RequiresUpdate();
        }
      }
    }

    public uint DiskNumber
    {
      get
      {
        return m_header.LocalHeaderDisk;
      }
    }

    public ExtraHeaderList ExtraHeaders
    {
      get
      {
        return m_header.ExtraHeaders;
      }
    }

    public bool LanguageEncoding
    {
      get
      {
        return m_header.LanguageEncoding;
      }
      set
      {
        m_header.LanguageEncoding = value;
      }
    }

    public bool UnicodeOnNonASCIIOnly
    {
      get
      {
        return m_header.UnicodeOnNonASCIIOnly;
      }
      set
      {
        m_header.UnicodeOnNonASCIIOnly = value;
      }
    }

    public bool HasLastAccessDateTime
    {
      get
      {
        return m_header.HasLastAccessDateTime;
      }
      set
      {
        m_header.HasLastAccessDateTime = value;
      }
    }

    public bool HasCreationDateTime
    {
      get
      {
        return m_header.HasCreationDateTime;
      }
      set
      {
        m_header.HasCreationDateTime = value;
      }
    }

    //*************************************************************
    /// <summary>
    /// Gets a value indicating whether this item has a valid Descriptor Header.
    /// </summary>
    //*************************************************************
    public bool HasDescriptorHeader
    {
      get
      {
        return m_header.HasDescriptorHeader;
      }
    }
    #endregion

    #region Public methods 

    //---------------------------------------------------------------------
    //  OpenRead =======
    //
    // Returns a stream in which the content of this storage item can be
    // read.
    //---------------------------------------------------------------------
    public Stream OpenRead(
      FileSystemEventsSession session,
      FileShare share,
      string decryptionPassword, bool useUnsafeCompressionMethodVersions )
    {
      try
      {
        m_header.UseUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions;

        return base.OpenRead( session, share, decryptionPassword );
      }
      catch( CompressionException e )
      {
        throw new ZipIOException( "An exception occurred in the compression engine.", m_zipHandler.LastZipFile, e );
      }
      catch( IOException e )
      {
        throw new ZipIOException( (AbstractFile) null, e );
      }
    }

    //---------------------------------------------------------------------
    //  OpenWrite =======
    //
    // Returns a stream in which the content of this storage item can be
    // modified.
    //---------------------------------------------------------------------
    public Stream OpenWrite(
      FileSystemEventsSession session, FileShare share, bool create, AbstractFile sourceFileHint,
      bool openStorageStreamOnly, Stream outputStream,
      CompressionMethod compressionMethod, CompressionLevel compressionLevel,
      string encryptionPassword, EncryptionMethod encryptionMethod,
      int encryptionStrength, TextEncoding textEncoding,
      UnicodeUsagePolicy unicodeUsagePolicy,
      bool useUnsafeCompressionMethodVersions )
    {
      if( IsFolder )
        throw new FileSystemInternalException( "An unexpected attempt was made to open a folder for writing.", m_zipHandler.LastZipFile );

      OpenWriteUpdateItemHeader(
        session, share, create, sourceFileHint, openStorageStreamOnly, outputStream, 
        compressionMethod, compressionLevel, encryptionPassword, encryptionMethod,
        encryptionStrength, textEncoding, unicodeUsagePolicy, 
        useUnsafeCompressionMethodVersions );

      Stream openStream = base.OpenWrite( session, create, openStorageStreamOnly, outputStream );

      // At the time the ItemHeader is loaded, the write stream is always set
      // to null. Since we expect to load a new stream for write access, reset
      // teh ItemHeader to clear the size we previously remembered from the 
      // last item.
      if( openStorageStreamOnly == false )
        m_header.UncompressedSize = 0;

      return openStream;
    }

    //---------------------------------------------------------------------
    //  OpenWriteUpdateItemHeader =======
    //
    // Updates the item header before the content of this storage item is
    // written.
    //---------------------------------------------------------------------
    protected void OpenWriteUpdateItemHeader(
      FileSystemEventsSession session, FileShare share, bool create, AbstractFile sourceFileHint,
      bool openStorageStreamOnly, Stream outputStream,
      CompressionMethod compressionMethod, CompressionLevel compressionLevel,
      string encryptionPassword, EncryptionMethod encryptionMethod,
      int encryptionStrength, TextEncoding textEncoding,
      UnicodeUsagePolicy unicodeUsagePolicy,      
      bool useUnsafeCompressionMethodVersions )
    {
      if( openStorageStreamOnly == false )
      {
        // This may change the method and level passed in by reference, for example when the data
        // would not be compressed, so the values written to the header below come from after this
        // adjustment.
        CompressedStream.WillUseCompression( ref compressionMethod, ref compressionLevel );

        // We can't provide a real crc and extra headers, since we are
        // receiving a non-seekable stream.
        m_header.HasDescriptorHeader = true;

        // Only set those fields if we are not in the process of simply preparing
        // for a Write, in which case they will cause the CentralDirectory record
        // to be written with the wrong information.
        m_header.UncompressedSizeUnsigned = 0;
        m_header.CompressedSizeUnsigned = 0;
        m_header.Crc32 = 0;
        m_header.HasZip64ExtraHeader = false;
      }

      if( (sourceFileHint != null) && (openStorageStreamOnly == false) )
      {
        try
        {
          // The source size is only a hint; a negative size or any exception leaves the zeroed
          // size unchanged.
          long size = sourceFileHint.Size;

          if( size >= 0 )
            m_header.UncompressedSize = size;
        }
        catch
        {
        }
      }

      if( openStorageStreamOnly == false )
      {
        KnownEncryptionPassword = encryptionPassword;
        m_header.CompressionMethod = (ZipCompressionMethod) (ushort) compressionMethod;
        m_header.CompressionLevel = compressionLevel;
        // Encryption is turned on only by a non-empty password, whatever encryptionMethod is; a
        // null password throws here.
        m_header.Encrypted = ( encryptionPassword.Length != 0 );
        m_header.EncryptionMethod = encryptionMethod;
        m_header.EncryptionStrength = encryptionStrength;
        m_header.LanguageEncoding = ( textEncoding == TextEncoding.Unicode );
        m_header.UnicodeOnNonASCIIOnly = ( unicodeUsagePolicy == UnicodeUsagePolicy.NonASCIIOnly );
        m_header.UseLocalMachineOEMCodePageForFilenames = m_zipHandler.UseLocalMachineOEMCodePageForFilenames;
        m_header.UnknownCharacterFallbackConversion = m_zipHandler.UnknownCharacterFallbackConversion;
        m_header.UseUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions;
      }
    }

    public override Stream OpenRepackWriteStream( FileSystemEventsSession session, Stream outputStream )
    {
      // A repack uses the handler defaults for everything except the effective method and
      // password, so the previous level and encryption strength are not kept.
      CompressionMethod compressionMethod = this.EffectiveCompressionMethod;
      CompressionLevel compressionLevel = m_zipHandler.DefaultCompressionLevel;
      string encryptionPassword = this.EffectiveEncryptionPassword;
      EncryptionMethod encryptionMethod = m_zipHandler.DefaultEncryptionMethod;
      int encryptionStrength = m_zipHandler.DefaultEncryptionStrength;
      TextEncoding textEncoding = m_zipHandler.DefaultTextEncoding;
      UnicodeUsagePolicy unicodeUsagePolicy = m_zipHandler.DefaultDefaultUnicodeUsagePolicy;
      bool useUnsafeCompressionMethodVersions = m_zipHandler.UseUnsafeCompressionMethodVersions;

      this.OpenWriteUpdateItemHeader( session, FileShare.None, false, null, false, outputStream,
        compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength,
        textEncoding, unicodeUsagePolicy, useUnsafeCompressionMethodVersions );

      return base.OpenRepackWriteStream( session, outputStream );
    }

    override public Stream PrepareRepackWriteStream( FileSystemEventsSession session, Stream outputStream, Stream repackStream )
    {
      // At the time the ItemHeader is loaded, the write stream is always set
      // to null. Since we expect to load a new stream for write access, reset
      // teh ItemHeader to clear the size we previously remembered from the 
      // last item.
      m_header.UncompressedSize = 0;

      return base.PrepareRepackWriteStream( session, outputStream, repackStream );
    }

    //---------------------------------------------------------------------
    //  WriteCentralHeader =======
    //
    //---------------------------------------------------------------------
    public void WriteCentralHeader( ISpannedStorage storage, Stream stream, EndHeader endHeader )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( endHeader == null )
        throw new ArgumentNullException( "endHeader" );

      int size = 0;
      // The disk number is read before the central record is written, so a record that crosses
      // onto a new span is counted on the disk where it ends.
      uint currentDisk = storage.CurrentDiskNumber;

      long offset = m_header.WriteCentralHeader( stream, out size );

      // If this is the first Central Header being added, set the offset
      // and disk number accordingly.
      if( endHeader.CentralHeadersTotal == 0 )
      {
        endHeader.CentralDirectoryOffset = offset;
        endHeader.CentralDiskNumber = storage.CurrentDiskNumber;
      }
      else
      {
        // The per-disk counter restarts when the current disk has changed, so it only counts
        // records on the last disk.
        if( storage.CurrentDiskNumber != currentDisk )
          endHeader.CentralHeadersCurrentDisk = 0;
      }

      // Update the EndHeader's information.
      endHeader.CentralDirectorySize += (ulong) size;
      endHeader.CentralHeadersCurrentDisk++;
      endHeader.CentralHeadersTotal++;
    }
    #endregion

    #region Overridden events from StorageItemHandler
    protected override void OnCreated( bool createdForImmediateWrite )
    {
      // Set the default values for file information.
      if( this.LastModifiedDateTime == DateTime.MinValue )
      {
        // An unset modification time marks a new entry; all three dates then get the same current
        // time.
        DateTime currentTime = DateTime.Now;

        // Since we don't, by default, write the dates with the timestamp flags and data,
        // we just set them to the current time.
        m_header.LastModifiedDateTime = currentTime;
        m_header.CreationDateTime = currentTime;
        m_header.LastAccessedDateTime = currentTime;
      }

      if( createdForImmediateWrite == false )
      {
        // This will be set to true if we receive a write stream of an unknown size.
        m_header.HasDescriptorHeader = false;

        // Encoding default values
        m_header.LanguageEncoding = ( m_zipHandler.DefaultTextEncoding == TextEncoding.Unicode );
        m_header.UnicodeOnNonASCIIOnly = ( m_zipHandler.DefaultDefaultUnicodeUsagePolicy == UnicodeUsagePolicy.NonASCIIOnly );
        m_header.UseLocalMachineOEMCodePageForFilenames = m_zipHandler.UseLocalMachineOEMCodePageForFilenames;
        m_header.UnknownCharacterFallbackConversion = m_zipHandler.UnknownCharacterFallbackConversion;
      }

      base.OnCreated( createdForImmediateWrite );
    }

    protected override void OnDeleted()
    {
      base.OnDeleted();
    }

    /// <summary>
    /// Folders that exist only because of their children's paths are not persistent unless
    /// FolderPersistent is set.
    /// </summary>
    protected override bool IsPersistent()
    {
      // For non folders, the item is considered persistent if Exists is
      // true. For folders, it depends on whether FolderPersistent is true,
      // which is generally the case only for custom created folders.
      if( !IsFolder )
        return base.IsPersistent();

      return ( Exists && FolderPersistent );
    }
    #endregion

    #region Events
    private void OnReadingFromStreamEvent( object sender, DataNotifyStreamArgs args )
    {
    }

    protected override void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args )
    {
      OnWritingToStream( stream, args, false );
    }

    private void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args, bool cannotIgnore )
    {
      NotifyStreamWriteContext notifyStreamWriteContext = (NotifyStreamWriteContext) args.UserData;

      // Updates the running CRC-32 and uncompressed size from each buffer written, so the header
      // holds correct values once the stream closes even when the source size was unknown.
      ItemHeader header = m_header;

      // WinZip AES encrypted streams carry no CRC.
      if( !( header.Encrypted && ( header.EncryptionMethod == EncryptionMethod.WinZipAes ) ) )
      {
        // The CRC is chained by passing the previous value back in, so it must start at zero for
        // each new write; OpenWriteUpdateItemHeader resets it before writing begins.
        header.Crc32 = unchecked( ( uint )ChecksumStream.CalculateCrc32( args.Buffer, args.Offset, args.Count, ( int )header.Crc32 ) );
      }

      // Counts the bytes handed to the write stream, which is why OpenWrite and
      // PrepareRepackWriteStream zero UncompressedSize first; otherwise the new count would be
      // added to the old entry's size.
      header.UncompressedSize += args.Count;
    }

    protected override void OnClosingWriteStream( NotifyStream stream, NotifyStreamWriteContext notifyStreamWriteContext )
    {
      // The write is complete, so the next Compatible-encrypted write will refresh the dates
      // again.
      TouchFile = true;
    }
    #endregion
  }
}
