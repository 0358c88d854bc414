/*
 * Represents one file or folder entry of a zip archive on top of the generic storage item handler.
 * It keeps the entry's metadata in an ItemHeader, and keeps per-item overrides (passwords,
 * compression method and level) in a property bag that falls back to the ZipHandler defaults. For
 * writing, the header is first filled from the chosen settings, then the base opens the stream and
 * OnPreparingWriteStream layers compression over encryption over storage. OnWritingToStream then
 * totals the CRC-32 and uncompressed size of the data written. Reading reverses that layering and
 * adds a CRC-32 check unless it is turned off. Metadata setters request an update, while override
 * setters request a repack.
 */
using System;
using System.IO;

using Xceed.FileSystem;
using Xceed.Utils.Paths;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;
using Xceed.Compression;
using Xceed.Compression.LZMA;

namespace Xceed.Zip
{
  internal sealed class ZipItemHandler : Xceed.Utils.Storage.StorageItemHandler
  {
    /// <summary>
    /// Wraps an existing header; unlike the name-based constructors it leaves m_isRootFolder false
    /// and m_folderPersistent at its initial true.
    /// </summary>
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

    /// <summary>
    /// A one-character name is taken as the root folder and passed as existing; every longer name
    /// starts as not existing.
    /// </summary>
    public ZipItemHandler( ZipHandler zipHandler, string fullName )
      : this( zipHandler, fullName, ( fullName.Length == 1 ) )
    {
    } // ZipItemHandler

    public ZipItemHandler( ZipHandler zipHandler, string fullName, bool exists )
      : base( zipHandler, exists )
    {
      if( zipHandler == null )
        throw new ArgumentNullException( "zipHandler" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_zipHandler = zipHandler;
      // The same new header is also assigned to m_item.
      m_item = m_header = new ItemHeader( fullName );
      m_isRootFolder = ( fullName.Length == 1 );

      if( fullName.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) )
      {
        // Only names ending in the separator get the handler's folder persistence; with
        // RemoveIfEmpty such a folder starts non-persistent, so IsPersistent reports false until a
        // metadata change or an explicit set marks it persistent.
        m_folderPersistent = ( zipHandler.DefaultFolderPersistence != FolderPersistence.RemoveIfEmpty );
      }
    } // ZipItemHandler

    #region public methods

    public override bool IsRootFolder
    {
      get
      {
        return m_isRootFolder;
      }
    }

    #endregion public methods

    #region private methods

    protected override bool FullNameTooLong( string path, string name )
    {
      // ZIP files do not have the 260 character limitation inherent to Windows-based files exposed through the file system.
      return false;
    }

    protected override Stream OnPreparingReadStream( FileSystemEventsSession session, FileShare share,
      Stream innerStream, object context )
    {
      // This is the item's own override or, when none is stored, the handler's default password.
      string decryptionPassword = this.EffectiveDecryptionPassword;

      innerStream = base.OnPreparingReadStream( session, share, innerStream, context );

      try
      {
        // CRC checking stays on unless AES decryption or a stored entry with
        // SkipChecksumOnStoredFiles turns it off below.
        bool verifyCrc32 = true;

        if( Encrypted )
        {
          // An encrypted entry with no effective password fails here, before any decryption stream
          // is built.
          if( decryptionPassword.Length == 0 )
            throw new InvalidDecryptionPasswordException( "The decryption password is empty.", m_zipHandler.LastZipFile );

          switch( m_header.EncryptionMethod )
          {
            case EncryptionMethod.Compatible:
              {
                // With a descriptor header the check value is the header's OriginalEncryptionKey;
                // otherwise it is the top 16 bits of the CRC, e.g. a CRC of 0x12345678 gives
                // 0x1234.
                long headerData =
                  ( m_header.HasDescriptorHeader ) ? /* signature header not cached */
                  m_header.OriginalEncryptionKey : /* original key not purposely overriden */
                  Crc32 >> 16; /* crc-32 independent of signature header */

                try
                {
                  innerStream = new ZCryptStream( innerStream, decryptionPassword, m_zipHandler.DefaultPasswordTextEncoding, headerData, false );
                }
                catch( ZCryptException ex )
                {
                  // A password rejected by the decryption stream is rethrown as an invalid
                  // password for the current zip file.
                  throw new InvalidDecryptionPasswordException( m_zipHandler.LastZipFile, ex );
                }

                break;
              }
            case EncryptionMethod.WinZipAes:
              {
                Licenser.VerifyLicense( FeatureID.WinZipAes );

                // The key-derivation helper is obtained from the handler's shared resource manager
                // rather than created per stream.
                Rfc2898DeriveBytesManager rfcResource = this.ZipHandler.DisposableResourceManager.ObtainResource<Rfc2898DeriveBytesManager>( (int)ZipDisposableResourceID.Rfc2898Manager );

                try
                {
                  innerStream = new AesEncryptionStream( innerStream, ZipHandler.AesAlgorithmManager, rfcResource, decryptionPassword,
                    m_zipHandler.DefaultPasswordTextEncoding, m_header.EncryptionStrength, false );
                }
                catch( EncryptionException ex )
                {
                  throw new InvalidDecryptionPasswordException( m_zipHandler.LastZipFile, ex );
                }

                // AES entries are not CRC-checked, matching OnWritingToStream, which does not
                // accumulate a CRC for them.
                verifyCrc32 = false;
                break;
              }
            default:
              throw new FileSystemNotSupportedException( "Unsupported encryption method '" + m_header.EncryptionMethod.ToString( ) + "'.", null );
          }
        }

        try
        {
          CompressionMethod method = CompressionMethod;

          if( method != CompressionMethod.LZMA )
          {
            if( m_header.UseUnsafeCompressionMethodVersions )
            {
              // With UseUnsafeCompressionMethodVersions the method value is offset by 1000 before
              // CompressedStream receives it; LZMA never gets this offset.
              method = ( method + 1000 );
            }

            if( ( method == CompressionMethod.Stored ) && m_zipHandler.SkipChecksumOnStoredFiles )
            {
              verifyCrc32 = false;
            }

            innerStream = new CompressedStream( innerStream, method, CompressionLevel );
          }
          else
          {
            long compressedSize = this.CompressedSize;
            long uncompressedSize = this.UncompressedSize;

            // For LZMA entries written with an end-of-stream marker and AES encryption, -1
            // replaces both sizes given to the decompressor; every other LZMA entry passes the
            // header's sizes.
            if( m_header.UsesLZMAEndOfStreamMarker && Encrypted && m_header.EncryptionMethod == EncryptionMethod.WinZipAes )
            {
              compressedSize = -1;
              uncompressedSize = -1;
            }

            Xceed.Compression.Decompressor decompressor = DecompressorFactory.CreateLzmaDecompressor(
              compressedSize, uncompressedSize, LZMAHeaderType.Zip );
            innerStream = new CompressedStream( innerStream, decompressor );
          }
        }
        catch( ArgumentException ex )
        {
          // An ArgumentException while building the decompression stream is reported as an unknown
          // compression method.
          throw new InvalidZipStructureException( "The file is compressed with an unknown compression method.", m_zipHandler.LastZipFile, ex );
        }

        // The checksum stream is outermost, so the CRC is computed over the decrypted,
        // decompressed bytes and compared with the header's CRC-32.
        return ( verifyCrc32 ) ? new ChecksumStream( innerStream, ChecksumType.CRC32, (int)Crc32 ) : innerStream;
      }
      catch
      {
        throw;
      }
    }

    protected override Stream OnPreparingWriteStream( FileSystemEventsSession session, Stream stream, bool openStorageOnly )
    {
      stream = base.OnPreparingWriteStream( session, stream, openStorageOnly );

      // Storage-only opens get the base stream as is: no license check, encryption or compression.
      if( openStorageOnly )
        return stream;

      // The method checked here is the one OpenWriteUpdateItemHeader just stored in the header.
      if( m_header.CompressionMethod == ZipCompressionMethod.Deflated64 )
      {
        Licenser.VerifyLicense( FeatureID.Deflate64 );
      }
      else if( m_header.CompressionMethod == ZipCompressionMethod.BWT ||
        m_header.CompressionMethod == ZipCompressionMethod.BZip2 )
      {
        Licenser.VerifyLicense( FeatureID.BZip2_BWT );
      }
      else if( m_header.CompressionMethod == ZipCompressionMethod.PPMd )
      {
        Licenser.VerifyLicense( FeatureID.PPMd );
      }

      CompressedStream compressedStream = null;
      // When the password is empty this stays the storage stream, so the entry is compressed but
      // not encrypted.
      Stream encryptedStream = stream;

      try
      {
        string encryptionPassword = EffectiveEncryptionPassword;

        if( encryptionPassword.Length > 0 )
        {
          switch( m_header.EncryptionMethod )
          {
            case EncryptionMethod.Compatible:
              {
                // update the last modified and last accessed date and times if we are going to encrypt the output.
                if( TouchFile )
                {
                  // TouchFile is set true again when each write stream closes, so every later
                  // encrypted write restamps these times.
                  m_header.LastModifiedDateTime = DateTime.Now;
                  m_header.LastAccessedDateTime = m_header.LastModifiedDateTime;
                }

                // The header's EncryptionKey is the check value here; the read side uses
                // OriginalEncryptionKey or CRC bits instead.
                encryptedStream = new ZCryptStream( stream, encryptionPassword, m_zipHandler.DefaultPasswordTextEncoding, (long)m_header.EncryptionKey, true );
              }
              break;
            case EncryptionMethod.WinZipAes:
              {
                Licenser.VerifyLicense( FeatureID.WinZipAes );
                Rfc2898DeriveBytesManager rfcResource = this.ZipHandler.DisposableResourceManager.ObtainResource<Rfc2898DeriveBytesManager>( (int)ZipDisposableResourceID.Rfc2898Manager );

                encryptedStream = new AesEncryptionStream( stream, ZipHandler.AesAlgorithmManager, rfcResource, encryptionPassword,
                  m_zipHandler.DefaultPasswordTextEncoding, m_header.EncryptionStrength, true );
              }
              break;
            default:
              throw new FileSystemNotSupportedException( "Unsupported encryption method '" + m_header.EncryptionMethod.ToString( ) + "'.", null );
          }
        }

        if( m_header.CompressionMethod == ZipCompressionMethod.LZMA )
        {
          // Every LZMA write sets the end-of-stream marker flag, which the read side tests for AES
          // entries.
          m_header.UsesLZMAEndOfStreamMarker = true;

          // Compression wraps the encryption stream, so data is compressed first and encrypted on
          // its way to storage.
          compressedStream = new CompressedStream( encryptedStream,
            CompressorFactory.CreateLzmaCompressor( m_header.CompressionLevel, LZMAHeaderType.Zip ) );
        }
        else
        {
          CompressionMethod method = CompressionMethod;

          if( m_header.UseUnsafeCompressionMethodVersions )
          {
            method = ( method + 1000 );
          }

          compressedStream = new CompressedStream( encryptedStream, method, m_header.CompressionLevel );
        }
      }
      catch( Exception ex )
      {
        // On failure the compressed stream is closed if it was built; otherwise the storage stream
        // is closed directly.
        if( compressedStream != null )
        {
          compressedStream.Close( );
        }
        else if( stream != null )
        {
          stream.Close( );
        }
        // Only compression-engine errors are rewrapped as ZipIOException; any other exception is
        // rethrown unchanged.
        if( ex is CompressionException )
          throw new ZipIOException( "An exception occurred in the compression engine.", m_zipHandler.LastZipFile, ex );
        throw;
      }

      int i = m_header.ExtraHeaders.Count;

      // Walks backwards so RemoveAt does not shift entries still to be visited. Headers whose
      // signature is not registered in AvailableExtraHeaders are removed, while UnknownExtraHeader
      // instances are always kept.
      while( i-- > 0 )
      {
        ExtraHeader header = m_header.ExtraHeaders[ i ];

        if( !( header is UnknownExtraHeader ) && ZipHandler.AvailableExtraHeaders.Find( header.Signature ) == null )
        {
          m_header.ExtraHeaders.RemoveAt( i );
        }
      }

      return compressedStream;
    }

    #endregion private methods

    #region public properties

    public ZipHandler ZipHandler
    {
      get
      {
        return m_zipHandler;
      }
    }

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
        // Validation comes first, so flipping the Directory flag throws before anything is stored;
        // any real change on a folder also makes it persistent.
        this.ValidateFileAttributes( value );

        if( m_header.FileAttributes != value )
        {
          m_header.FileAttributes = value;
          if( this.IsFolder )
            this.FolderPersistent = true;

          RequiresUpdate( );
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
          if( this.IsFolder )
            this.FolderPersistent = true;

          RequiresUpdate( );
        }
      }
    }

    public DateTime LastModifiedDateTime
    {
      get
      {
        return m_header.LastModifiedDateTime;
      }
      // A value given while CannotSetLastModifiedDateTime is true is silently dropped.
      set
      {
        // during immediate updates LastWriteDateTime is called on OpenWrite() before 
        // LastWriteDateTime is written 
        if( this.CannotSetLastModifiedDateTime( ) )
          return;

        this.SetLastModifiedDateTimeCore( value );
      }
    }

    /// <summary>
    /// Example: on a folder, attributes without Directory throw; on a file, attributes with
    /// Directory throw; other flag changes pass.
    /// </summary>
    public void ValidateFileAttributes( FileAttributes attributes )
    {
      if( ( ( attributes & FileAttributes.Directory ) == 0 ) && this.IsFolder )
        throw new ArgumentException( "A folder can't be turned into a file." );

      if( ( ( attributes & FileAttributes.Directory ) != 0 ) && !this.IsFolder )
        throw new ArgumentException( "A file can't be turned into a folder." );
    }

    /// <summary>
    /// True only for an encrypted file using Compatible encryption with a descriptor header, the
    /// same case in which OnPreparingReadStream takes its check value from OriginalEncryptionKey.
    /// </summary>
    public bool CannotSetLastModifiedDateTime( )
    {
      return ( !this.IsFolder &&
        this.Encrypted && ( this.EncryptionMethod == EncryptionMethod.Compatible ) &&
        m_header.HasDescriptorHeader );
    } // CannotSetLastModifiedDateTime

    /// <summary>
    /// This changes the time and calls RequiresUpdate, as the other setters do.
    /// </summary>
    public void SetLastModifiedDateTimeCore( DateTime value )
    {
      // Does not consult CannotSetLastModifiedDateTime, so callers can change the time where the
      // public setter would ignore it.
      if( m_header.LastModifiedDateTime != value )
      {
        m_header.LastModifiedDateTime = value;
        if( this.IsFolder )
          this.FolderPersistent = true;

        RequiresUpdate( );
      }
    }

    /// <summary>
    /// Fills every ref argument from the header, overwriting whatever the caller passed in.
    /// </summary>
    public void GetMetadata( ref DateTime? creationDateTime, ref DateTime? lastWriteDateTime, ref DateTime? lastAccessDateTime, ref FileAttributes? attributes, ref string comment )
    {
      creationDateTime = m_header.CreationDateTime;
      lastWriteDateTime = m_header.LastModifiedDateTime;
      lastAccessDateTime = m_header.LastAccessedDateTime;
      attributes = m_header.FileAttributes;
      comment = m_header.FileComment;
    }

    /// <summary>
    /// Applies the non-null arguments and issues a single RequiresUpdate only if some stored value
    /// actually changed.
    /// </summary>
    public void SetMetadata( DateTime? creationDateTime, DateTime? lastWriteDateTime, DateTime? lastAccessDateTime, FileAttributes? attributes, string comment )
    {
      bool changed = false;

      // The assignment records whether a creation time was given and tests it in one step, so null
      // clears HasCreationDateTime without counting as a change.
      if( m_header.HasCreationDateTime = creationDateTime.HasValue )
      {
        if( !m_header.CreationDateTime.Equals( creationDateTime.Value ) )
        {
          m_header.CreationDateTime = creationDateTime.Value;
          changed = true;
        }
      }

      // A null write time leaves the time untouched, and a given one is also ignored when
      // CannotSetLastModifiedDateTime is true.
      if( lastWriteDateTime.HasValue )
      {
        if( !m_header.LastModifiedDateTime.Equals( lastWriteDateTime.Value ) && !this.CannotSetLastModifiedDateTime( ) )
        {
          m_header.LastModifiedDateTime = lastWriteDateTime.Value;
          changed = true;
        }
      }

      // Same pattern as the creation time: null clears HasLastAccessDateTime and changes nothing
      // else.
      if( m_header.HasLastAccessDateTime = lastAccessDateTime.HasValue )
      {
        if( !m_header.LastAccessedDateTime.Equals( lastAccessDateTime.Value ) )
        {
          m_header.LastAccessedDateTime = lastAccessDateTime.Value;
          changed = true;
        }
      }
      // A null comment means leave the comment as is; an equal comment is not a change.
      if( comment != null && !m_header.FileComment.Equals( comment ) )
      {
        m_header.FileComment = comment;
        changed = true;
      }

      if( attributes.HasValue && ( m_header.FileAttributes != attributes.Value ) )
      {
        // Attributes are validated only when they differ, so passing the current value never
        // throws.
        ValidateFileAttributes( attributes.Value );

        m_header.FileAttributes = attributes.Value;
        changed = true;
      }

      if( changed )
      {
        // Any change to a folder makes it persistent, so it is kept even when empty.
        if( this.IsFolder )
          this.FolderPersistent = true;

        RequiresUpdate( );
      }
    }

    /// <summary>
    /// Starts true and is set true on every write-stream close; with Compatible encryption it makes
    /// the next write restamp the modified and accessed times.
    /// </summary>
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
          if( this.IsFolder )
            this.FolderPersistent = true;

          RequiresUpdate( );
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

    /// <summary>
    /// Per-item override stored in PropertiesInternal; null means the handler default applies.
    /// Setting it, even to null, requests a repack.
    /// </summary>
    public CompressionLevel? KnownCompressionLevel
    {
      get
      {
        return PropertiesInternal.GetNullable<CompressionLevel>( PropertyNames.CompressionLevel );
      }
      set
      {
        PropertiesInternal.SetNullable<CompressionLevel>( PropertyNames.CompressionLevel, value );
        RequiresRepack();
      }
    }

    public CompressionLevel EffectiveCompressionLevel
    {
      get
      {
        CompressionLevel? level = this.KnownCompressionLevel;
        // Example: with no override this returns m_zipHandler.DefaultCompressionLevel.
        return ( level.HasValue ) ? level.Value : this.m_zipHandler.DefaultCompressionLevel;
      }
    }

    public CompressionMethod CompressionMethod
    {
      get
      {
        return (CompressionMethod)m_header.CompressionMethod;
      }
      // The license is checked for Deflated64, BWT, BZip2 and PPMd before storing, and the value
      // is cast straight into the header's ZipCompressionMethod.
      set
      {
        if( value == CompressionMethod.Deflated64 )
        {
          Licenser.VerifyLicense( FeatureID.Deflate64 );
        }
        else if( value == CompressionMethod.BWT || value == CompressionMethod.BZip2 )
        {
          Licenser.VerifyLicense( FeatureID.BZip2_BWT );
        }
        else if( value == CompressionMethod.PPMd )
        {
          Licenser.VerifyLicense( FeatureID.PPMd );
        }

        m_header.CompressionMethod = (ZipCompressionMethod)value;
      }
    }

    /// <summary>
    /// Same override scheme as KnownCompressionLevel: null defers to the handler default and any
    /// set requests a repack.
    /// </summary>
    public CompressionMethod? KnownCompressionMethod
    {
      get
      {
        return PropertiesInternal.GetNullable<CompressionMethod>( PropertyNames.CompressionMethod );
      }
      set
      {
        PropertiesInternal.SetNullable<CompressionMethod>( PropertyNames.CompressionMethod, value );
        RequiresRepack();
      }
    }

    public CompressionMethod EffectiveCompressionMethod
    {
      get
      {
        CompressionMethod? method = this.KnownCompressionMethod;
        return ( method.HasValue ) ? method.Value : this.m_zipHandler.DefaultCompressionMethod;
      }
    }

	  public UInt32 Crc32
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

    public Int64 CompressedSize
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

    public Int64 UncompressedSize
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

    public UInt64 CompressedSizeUnsigned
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

    public UInt64 UncompressedSizeUnsigned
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
          if( this.IsFolder )
            this.FolderPersistent = true;

          RequiresUpdate( );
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

    /// <summary>
    /// Alias of KnownEncryptionPassword whose setter also requests a repack.
    /// </summary>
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

    public string KnownEncryptionPassword
    {
      get
      {
        return PropertiesInternal.Get<string>( PropertyNames.EncryptionPassword );
      }
      set
      {
        // Setting null or the handler's DefaultEncryptionPassword removes the override; the getter
        // then returns null and EffectiveEncryptionPassword returns that default.
        PropertiesInternal.Set<string>( PropertyNames.EncryptionPassword, value, m_zipHandler.DefaultEncryptionPassword );
      }
    }

    public string EffectiveEncryptionPassword
    {
      get
      {
        string password = this.KnownEncryptionPassword;
        return ( password != null ) ? password : this.m_zipHandler.DefaultEncryptionPassword;
      }
    }

    public string KnownDecryptionPassword
    {
      get
      {
        return PropertiesInternal.Get<string>( PropertyNames.DecryptionPassword );
      }
      set
      {
        // Same rule as KnownEncryptionPassword, compared against DefaultDecryptionPassword.
        PropertiesInternal.Set<string>( PropertyNames.DecryptionPassword, value, m_zipHandler.DefaultDecryptionPassword );
      }
    }

    public string EffectiveDecryptionPassword
    {
      get
      {
        string password = this.KnownDecryptionPassword;
        return ( password != null ) ? password : this.m_zipHandler.DefaultDecryptionPassword;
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
        // Only a real change requests an update; IsPersistent consults this flag for folders only.
        if( m_folderPersistent != value )
        {
          m_folderPersistent = value;
          this.RequiresUpdate( );
        }
      }
    }

    public UInt32 DiskNumber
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

    #endregion public properties

    #region public methods

    /// <summary>
    /// The flag is stored in the header, where OnPreparingReadStream reads it. Compression-engine
    /// and IO failures are rethrown as ZipIOException.
    /// </summary>
    public Stream OpenRead( FileSystemEventsSession session, FileShare share, string decryptionPassword, bool useUnsafeCompressionMethodVersions )
    {
      try
      {
        m_header.UseUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions;

        return this.OpenRead( session, share, decryptionPassword );
      }
      catch( CompressionException exception )
      {
        throw new ZipIOException( "An exception occurred in the compression engine.",
          m_zipHandler.LastZipFile, exception );
      }
      catch( IOException exception )
      {
        throw new ZipIOException( ( AbstractFile )null, exception );
      }
    } // OpenRead

    public Stream OpenWrite( FileSystemEventsSession session, FileShare share, bool create, AbstractFile sourceFileHint, bool openStorageStreamOnly, Stream outputStream, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword, EncryptionMethod encryptionMethod, int encryptionStrength, TextEncoding textEncoding, UnicodeUsagePolicy unicodeUsagePolicy, bool useUnsafeCompressionMethodVersions )
    {
      // Only files can be opened for writing; folders fail before the header is touched.
      if( this.IsFolder )
        throw new FileSystemInternalException( "An unexpected attempt was made to open a folder for writing.", m_zipHandler.LastZipFile );

			this.OpenWriteUpdateItemHeader( session, share, create, sourceFileHint, openStorageStreamOnly, outputStream, compressionMethod, compressionLevel, encryptionPassword, encryptionMethod, encryptionStrength, textEncoding, unicodeUsagePolicy, useUnsafeCompressionMethodVersions );

      Stream openedStream = base.OpenWrite( session, create, openStorageStreamOnly, outputStream );

      if( !openStorageStreamOnly )
      {
        // The hint size stored by OpenWriteUpdateItemHeader is in the header while base.OpenWrite
        // runs, then reset so the running total in OnWritingToStream starts at zero.
        m_header.UncompressedSize = 0;
      }

      return openedStream;
    } // OpenWrite

    /// <summary>
    /// Prepares the header for a full write: descriptor on, sizes and CRC zeroed, then method,
    /// level, password, encryption and name-encoding settings stored. A storage-only open leaves
    /// the header as it is.
    /// </summary>
    protected void OpenWriteUpdateItemHeader( FileSystemEventsSession session, FileShare share, bool create, AbstractFile sourceFileHint, bool openStorageStreamOnly, Stream outputStream, CompressionMethod compressionMethod, CompressionLevel compressionLevel, string encryptionPassword, EncryptionMethod encryptionMethod, int encryptionStrength, TextEncoding textEncoding, UnicodeUsagePolicy unicodeUsagePolicy, bool useUnsafeCompressionMethodVersions )
    {
      if( !openStorageStreamOnly )
      {
        // WillUseCompression may change the method and level through ref, and the changed values
        // are the ones stored in the header below.
        CompressedStream.WillUseCompression( ref compressionMethod, ref compressionLevel );

        m_header.HasDescriptorHeader = true;

        m_header.UncompressedSizeUnsigned = 0;
        m_header.CompressedSizeUnsigned = 0;
        // Zeroed so OnWritingToStream can accumulate the CRC and size from scratch.
        m_header.Crc32 = 0;

        m_header.HasZip64ExtraHeader = false;
      }

      // The hint's size is best effort: any exception while reading it, or a negative size, leaves
      // UncompressedSize at 0.
      if( sourceFileHint != null && !openStorageStreamOnly )
      {
        try
        {
          long size = sourceFileHint.Size;

          if( size >= 0 )
          {
            m_header.UncompressedSize = size;
          }
        }
        catch
        { //ignore
        }
      }

      if( !openStorageStreamOnly )
      {
        // Goes through the default-aware setter, so the handler's default password is not kept as
        // an override.
        this.KnownEncryptionPassword = encryptionPassword;
        m_header.CompressionMethod = (ZipCompressionMethod)compressionMethod;
        m_header.CompressionLevel = compressionLevel;
        // An empty password writes the entry unencrypted whatever encryptionMethod says, since
        // OnPreparingWriteStream only encrypts for a non-empty password.
        m_header.Encrypted = ( encryptionPassword.Length != 0 );
        m_header.EncryptionMethod = encryptionMethod;
        m_header.EncryptionStrength = encryptionStrength;
        m_header.LanguageEncoding = ( textEncoding == TextEncoding.Unicode );
        m_header.UnicodeOnNonASCIIOnly = ( unicodeUsagePolicy == UnicodeUsagePolicy.NonASCIIOnly );
        m_header.UseLocalMachineOEMCodePageForFilenames = m_zipHandler.UseLocalMachineOEMCodePageForFilenames;
        m_header.UnknownCharacterFallbackConversion = this.m_zipHandler.UnknownCharacterFallbackConversion;
        m_header.UseUnsafeCompressionMethodVersions = useUnsafeCompressionMethodVersions;
      }
    }

    /// <summary>
    /// Rewrites the header for a repack from the item's effective method and password, taking
    /// everything else, compression level included, from the handler's defaults.
    /// </summary>
    public override Stream OpenRepackWriteStream( FileSystemEventsSession session, Stream outputStream )
    {
      CompressionMethod defaultCompressionMethod = this.EffectiveCompressionMethod;
      CompressionLevel defaultCompressionLevel = m_zipHandler.DefaultCompressionLevel;
      string defaultEncryptionPassword = this.EffectiveEncryptionPassword;
      EncryptionMethod defaultEncryptionMethod = m_zipHandler.DefaultEncryptionMethod;
      int defaultEncryptionStrength = m_zipHandler.DefaultEncryptionStrength;
      TextEncoding defaultTextEncoding = m_zipHandler.DefaultTextEncoding;
      UnicodeUsagePolicy defaultUnicodeUsagePolicy = m_zipHandler.DefaultDefaultUnicodeUsagePolicy;
      Boolean defaultUseUnsafeCompressionMethodVersions = m_zipHandler.UseUnsafeCompressionMethodVersions;

      OpenWriteUpdateItemHeader( session, FileShare.None, false, null, false, outputStream,
        defaultCompressionMethod, defaultCompressionLevel, defaultEncryptionPassword, defaultEncryptionMethod,
        defaultEncryptionStrength, defaultTextEncoding, defaultUnicodeUsagePolicy, defaultUseUnsafeCompressionMethodVersions );

      return base.OpenRepackWriteStream( session, outputStream );
    } // OpenRepackWriteStream

    public override Stream PrepareRepackWriteStream( FileSystemEventsSession session, Stream outputStream, Stream repackStream )
    {
      // Resets the uncompressed-size total so the OnWritingToStream counts start fresh for the
      // repacked data.
      m_header.UncompressedSize = 0;

      return base.PrepareRepackWriteStream( session, outputStream, repackStream );
    }

    /// <summary>
    /// Writes this entry's central header and updates the end header's offset, disk, size and
    /// counts.
    /// </summary>
    public void WriteCentralHeader( ISpannedStorage storage, Stream stream, EndHeader endHeader )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( endHeader == null )
        throw new ArgumentNullException( "endHeader" );

      int headerSize = 0;

      // diskNumber is read before the header is written, so a switch to a new disk while writing
      // it is detected below.
      uint diskNumber = storage.CurrentDiskNumber;

      long headerOffset = m_header.WriteCentralHeader( stream, out headerSize );

      // The first header written fixes the central directory's offset and starting disk.
      if( endHeader.CentralHeadersTotal == 0 )
      {
        endHeader.CentralDirectoryOffset = headerOffset;
        endHeader.CentralDiskNumber = storage.CurrentDiskNumber;
      }
      else if( storage.CurrentDiskNumber != diskNumber )
      {
        // When the header ends up on a new disk the per-disk count restarts, and the increment
        // below makes it 1. Example: headers 1–2 on disk 0 and header 3 moving to disk 1 gives
        // counts 1, 2, then 1.
        endHeader.CentralHeadersCurrentDisk = 0;
      }

      // headerSize comes from the header's own write and is added as an unsigned byte count.
      endHeader.CentralDirectorySize += (ulong)headerSize;
      endHeader.CentralHeadersCurrentDisk++;
      endHeader.CentralHeadersTotal++;
    } // WriteCentralHeader

    #endregion public methods

    #region protected methods

    protected override void OnCreated( bool createdForImmediateWrite )
    {
      // Times are stamped only when the item has none yet (MinValue), and all three get the same
      // instant.
      if( this.LastModifiedDateTime == DateTime.MinValue )
      {
        DateTime now = DateTime.Now;

        m_header.LastModifiedDateTime = now;
        m_header.CreationDateTime = now;
        m_header.LastAccessedDateTime = now;
      }

      if( !createdForImmediateWrite ) // ensure no confusion on deferred update
      {
        // Deferred writes get no descriptor header, while immediate writes get one from
        // OpenWriteUpdateItemHeader; the encoding settings come from the handler defaults.
        m_header.HasDescriptorHeader = false;
        m_header.LanguageEncoding = ( m_zipHandler.DefaultTextEncoding == TextEncoding.Unicode );
        m_header.UnicodeOnNonASCIIOnly = ( m_zipHandler.DefaultDefaultUnicodeUsagePolicy == UnicodeUsagePolicy.NonASCIIOnly );
        m_header.UseLocalMachineOEMCodePageForFilenames = m_zipHandler.UseLocalMachineOEMCodePageForFilenames;
        m_header.UnknownCharacterFallbackConversion = this.m_zipHandler.UnknownCharacterFallbackConversion;
      }

      base.OnCreated( createdForImmediateWrite );
    } // OnCreated

    protected override void OnDeleted( )
    {
      base.OnDeleted( );
    } // OnDeleted

    protected override bool IsPersistent( )
    {
      // Files defer to the base rule; a folder persists only while it exists and its persistence
      // flag is set.
      if( !this.IsFolder )
        return base.IsPersistent( );

      return ( this.Exists && m_folderPersistent );
    }

    private void OnReadingFromStreamEvent( object sender, DataNotifyStreamArgs args )
    {
    } // OnReadingFromStreamEvent

    protected override void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args )
    {
      this.OnWritingToStream( stream, args, false );
    }

    private void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args, bool cannotIgnore )
    {
      NotifyStreamWriteContext context = (NotifyStreamWriteContext)args.UserData;

      ItemHeader header = m_header;

      // CRC is accumulated over each written buffer except for AES entries, which the read side
      // also leaves unchecked.
      if( ( header.Encrypted == false ) ||
        ( header.EncryptionMethod != EncryptionMethod.WinZipAes ) )
      {
        header.Crc32 =
          ChecksumStream.CalculateCrc32( args.Buffer, args.Offset, args.Count, header.Crc32 );
      }

      // Each write adds its byte count; e.g. writes of 4096 and 100 bytes after a reset leave
      // 4196.
      header.UncompressedSize += args.Count;
    }

    protected override void OnClosingWriteStream( NotifyStream stream, NotifyStreamWriteContext notifyStreamWriteContext )
    {
      // Re-arms timestamp refresh so the next Compatible-encrypted write restamps the times.
      this.TouchFile = true;
    }

    #endregion protected methods

    #region private class members

    private ZipHandler m_zipHandler;
    /// <summary>
    /// The header holding this entry's metadata, read and written by nearly every member.
    /// </summary>
    private ItemHeader m_header;
    private bool m_isRootFolder;
    /// <summary>
    /// Starts true; only the name-based constructor, for names ending in a separator, can start it
    /// false.
    /// </summary>
    private bool m_folderPersistent = true;
    /// <summary>
    /// Per-item overrides keyed by PropertyNames; a missing entry means the handler's default
    /// applies.
    /// </summary>
    protected Properties<PropertyNames> PropertiesInternal = new Properties<PropertyNames>( );
    private string m_copyTemplate = String.Empty;
    private bool m_touchFile = true;

    #endregion private class members
  }
}
