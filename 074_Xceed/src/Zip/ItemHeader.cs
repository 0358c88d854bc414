/*
 * Reads, writes and measures the records of one zip archive entry: the central directory header,
 * the local header placed before the entry's data, and the optional data descriptor placed after
 * it. ItemHeader holds the entry's fields and converts between the 16- and 32-bit fields on disk
 * and its 64-bit properties. It hands extra fields to ExtraHeader objects, either ones kept in its
 * own list or new ones built from a list of available prototypes. A central header is read first,
 * and the local header is then either compared with it or, while streaming, adopted in its place.
 * The stream-based writers serialize into a pooled MemoryStream writer, patch the extra-field
 * length in place, and push the bytes through an ISpannedStream found in the stream chain. One
 * packed uint, m_flags, holds the behaviour switches and the fallback character.
 */
using System;
using System.IO;
using System.Text;

using Xceed.Compression;
using Xceed.Utils.Streams;
using Xceed.Utils.Storage;
using Xceed.Utils.Paths;
using Xceed.Utils.Text;
using Xceed.Utils.Dates;

namespace Xceed.Zip
{
  /// <summary>
  /// One zip entry as a storage item: the StorageItem overrides map header, data and footer
  /// handling onto the zip local and descriptor records, while the remaining members expose and
  /// convert the entry's fields.
  /// </summary>
  internal class ItemHeader: StorageItem
  {
    /// <summary>
    /// Four-byte markers written before a central header, a local header and a data descriptor; the
    /// read methods here start after the marker, so callers consume it first.
    /// </summary>
    public const uint CentralSignature = 0x02014B50;
    public const uint LocalSignature = 0x04034B50;
    public const uint DescriptorSignature = 0x08074B50;
    /// <summary>
    /// Descriptor length as written by WriteDescriptorHeader: 4 (signature) + 4 (CRC) + 4 + 4
    /// (sizes) = 16; with 64-bit sizes it is 4 + 4 + 8 + 8 = 24.
    /// </summary>
    public const uint DescriptorHeaderSize = 16;
    public const uint Zip64DescriptorHeaderSize = 24;

    /// <summary>
    /// Creates an entry with an empty name, so the constructor adds none of the default extra
    /// headers.
    /// </summary>
    public ItemHeader()
      : this( string.Empty )
    {
    }

    public ItemHeader( string filename )
      : this( filename, null )
    {
    }

    /// <summary>
    /// A null extra-header list is replaced by a new one. For a non-empty name, one instance of
    /// each of ZipHandler.DefaultExtraHeaders, bound to this item, is appended. A name ending in
    /// the directory separator sets the Directory DOS attribute. m_flags ends as 0x1000 | 0x100 |
    /// 0x3F = 0x113F: dates may change, the machine OEM code page is used for names and '?' is the
    /// fallback, while the streaming, Zip64 and known-size bits are cleared.
    /// </summary>
    public ItemHeader( string filename, ExtraHeaderList extraHeaders )
    {
      if( extraHeaders == null )
        extraHeaders = new ExtraHeaderList();

      m_extraHeaders = extraHeaders;
      m_fileName = filename;
      this.IsFolder = filename.EndsWith( DirectorySeparatorString );
      // With no original DOS date held yet, OriginalEncryptionKey derives one from
      // LastModifiedDateTime until a central header is read.
      m_originalLastModFileTime = null;

      if( !string.IsNullOrEmpty( filename ) )
      {
        foreach( ExtraHeader extraHeader in ZipHandler.DefaultExtraHeaders )
        {
          m_extraHeaders.Add( extraHeader.CreateInstance( this ) );
        }
      }

      m_flags = MaskCanChangeDates |
                MaskUseLocalMachineOEMCodePageForFilenames |
                DefaultUnknownCharacterFallback;
    }

    /// <summary>
    /// Uses the size recorded in Location once WriteHeader has set KnowsHeaderSize. Otherwise it
    /// measures by serializing a local header into a pooled writer and counting how far the stream
    /// position advanced.
    /// </summary>
    public override long CurrentHeaderSize
    {
      get
      {
        long actualSize;

        if( this.KnowsHeaderSize == true )
        {
          actualSize = this.Location.HeaderSize;
        }
        else
        {
          IZipHeaderManager headerManager = ZipHandler.ZipHeaderManager;
          ZipHeaderBinaryWriterCache headerBinaryWriterCache = headerManager.ZipHeaderBinaryWriterCache;
          TransientDataCache transientDataCache = headerManager.TransientDataCache;
          BinaryWriter writer = headerBinaryWriterCache.AcquireObject();
          TransientData textData = transientDataCache.AcquireObject();
          try
          {
            // The clone absorbs the changes WriteLocalHeader makes to the flags and version
            // fields. MemberwiseClone is shallow, so the extra-header list itself is shared with
            // this item.
            ItemHeader copy = this.Clone();

            Stream uselessStream = writer.BaseStream;
            long startingPosition = uselessStream.Position;
            copy.WriteLocalHeader( writer, textData, ZipHandler.AvailableExtraHeaders );
            actualSize = ( int )( uselessStream.Position - startingPosition );
          }
          finally
          {
            transientDataCache.ReleaseObject( textData );
            headerBinaryWriterCache.ReleaseObject( writer );
          }
        }

        return actualSize;
      }
    }

    /// <summary>
    /// Only a descriptor adds a footer: 16 bytes, or 16 + 8 = 24 when HasZip64ExtraHeader is set,
    /// the extra 8 being the upper halves of the two 64-bit sizes. Without the descriptor bit the
    /// footer is 0, and WriteHeader then marks the item complete.
    /// </summary>
    public override long CurrentFooterSize
    {
      get
      {
        long footerSize;

        if( HasDescriptorHeader == true )
        {
          if( HasZip64ExtraHeader == true )
            footerSize = DescriptorHeaderSize + sizeof( ulong ); // for the compressed/uncompressed sizes that are 64 bits;
          else
            footerSize = DescriptorHeaderSize;
        }
        else
        {
          footerSize = 0;
        }

        return footerSize;
      }
    }

    public override string FullName
    {
      get
      {
        return FileName;
      }
      set
      {
        FileName = value;
      }
    }

    /// <summary>
    /// Always true: WriteHeader copies Location's disk and offset into the header fields, so a move
    /// changes what must be written.
    /// </summary>
    public override bool RequiresUpdateOnMove
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Parses a central directory record from the session's BinaryReader, then points Location at
    /// the entry's local header. Returns 4 as the header size whatever number of central-header
    /// bytes was consumed, and marks the item up to date.
    /// </summary>
    public override long ReadHeader( ReadItemsSession readItemsSession, Stream source )
    {
      ZipReadItemsSession zipReadItemsSession = readItemsSession as ZipReadItemsSession;
      BinaryReader reader = zipReadItemsSession.BinaryReader;
      ReadCentralHeader( reader );

      // align location with local header
      this.Location.Offset = this.LocalHeaderOffset;

      long headerSize = sizeof( uint );
      this.State = StorageItemState.UpToDate;
      return headerSize;
    }

    public override uint DiskNumber()
    {
      return m_diskNumberStart;
    }

    /// <summary>
    /// Returns CompressedSize as the byte count to skip, without reading from source.
    /// </summary>
    public override long SkipData( ReadItemsSession readItemsSession, Stream source )
    {
      // no interest in the data here.
      return this.CompressedSize;
    }

    /// <summary>
    /// The current disk and offset from Location are recorded before writing, so the central header
    /// written later points at this local header. Afterwards the footer size is stored in Location
    /// and the header size becomes known, so CurrentHeaderSize stops re-serializing.
    /// </summary>
    public override long WriteHeader( Stream dest )
    {
      this.LocalHeaderDisk = this.Location.DiskNumber;
      this.LocalHeaderOffset = this.Location.Offset;

      int headerSize;
      this.WriteLocalHeader( dest, out headerSize );

      long footerSize = CurrentFooterSize;

      // if the descriptor header is not used, this entire items is written and we can mark it as saved.
      if( footerSize == 0 )
        this.State = StorageItemState.UpToDate;

      Location.FooterSize = footerSize;

      KnowsHeaderSize = true;

      return headerSize;
    }

    /// <summary>
    /// Writes the data descriptor only when the descriptor bit is set; otherwise it writes nothing
    /// and returns 0.
    /// </summary>
    public override long WriteFooter( Stream dest )
    {
      int footerSize = 0;

      if( this.HasDescriptorHeader == true )
      {
        WriteDescriptorHeader( dest, out footerSize );

        // once written, the descriptor header cannot change.
        this.State = StorageItemState.UpToDate;
      }

      return footerSize;
    }

    /// <summary>
    /// Shallow copy via MemberwiseClone: value fields are copied, while the ExtraHeaders list
    /// object is shared with the original.
    /// </summary>
    public ItemHeader Clone()
    {
      return ( ItemHeader )this.MemberwiseClone();
    }

    public ZipVersionField VersionMadeBy
    {
      get
      {
        return m_versionMadeBy;
      }
      set
      {
        m_versionMadeBy = value;
      }
    }

    public ZipVersionField VersionNeeded
    {
      get
      {
        return m_versionNeeded;
      }
      set
      {
        m_versionNeeded = value;
      }
    }

    public ZipGeneralBitFlags GeneralBitFlags
    {
      get
      {
        return m_generalBitFlags;
      }
      set
      {
        m_generalBitFlags = value;
      }
    }

    public ZipCompressionMethod CompressionMethod
    {
      get
      {
        return m_compressionMethod;
      }
      set
      {
        m_compressionMethod = value;
      }
    }

    public CompressionLevel CompressionLevel
    {
      get
      {
        return m_compressionLevel;
      }
      set
      {
        m_compressionLevel = value;
      }
    }

    public ZipInternalFlags InternalFileAttribs
    {
      get
      {
        return m_internalFileAttribs;
      }
      set
      {
        m_internalFileAttribs = value;
      }
    }

    public ZipDOSAttributes ExternalFileAttribs
    {
      get
      {
        return m_externalFileAttribs;
      }
      set
      {
        m_externalFileAttribs = value;
      }
    }

    /// <summary>
    /// The three date setters are ignored while CanChangeDates is clear. ReadExtraHeaders sets that
    /// flag before parsing and again when it finishes.
    /// </summary>
    public DateTime LastModifiedDateTime
    {
      get
      {
        return m_lastModifiedDateTime;
      }
      set
      {
        if( CanChangeDates )
          m_lastModifiedDateTime = value;
      }
    }

    public DateTime LastAccessedDateTime
    {
      get
      {
        return m_lastAccessedDateTime;
      }
      set
      {
        if( CanChangeDates )
          m_lastAccessedDateTime = value;
      }
    }

    public DateTime CreationDateTime
    {
      get
      {
        return m_creationDateTime;
      }
      set
      {
        if( CanChangeDates )
          m_creationDateTime = value;
      }
    }

    /// <summary>
    /// Bit 0x1000 of m_flags. It is set by the constructor, and ReadExtraHeaders forces it on both
    /// at its start and in its finally block.
    /// </summary>
    public bool CanChangeDates
    {
      get
      {
        return ( m_flags & MaskCanChangeDates ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskCanChangeDates;
        else
          m_flags &= ~MaskCanChangeDates;
      }
    }

    /// <summary>
    /// Bit 0x800. When set, ReadLocalHeader and ReadExtraHeaders adopt what they read instead of
    /// comparing it with fields already filled from a central header, and ReadDescriptorHeader
    /// reports differing values as valid.
    /// </summary>
    public bool Streaming
    {
      get
      {
        return ( m_flags & MaskStreaming ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskStreaming;
        else
          m_flags &= ~MaskStreaming;
      }
    }

    /// <summary>
    /// Bit 0x400. It selects 64-bit descriptor sizes and the Zip64 VersionNeeded. The setter clears
    /// KnowsHeaderSize so that the next CurrentHeaderSize call re-measures.
    /// </summary>
    public bool HasZip64ExtraHeader
    {
      get
      {
        return ( m_flags & MaskHasZip64ExtraHeader ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskHasZip64ExtraHeader;
        else
          m_flags &= ~MaskHasZip64ExtraHeader;

        this.KnowsHeaderSize = false;
      }
    }

    public uint Crc32
    {
      get
      {
        return m_crc32;
      }
      set
      {
        m_crc32 = value;
      }
    }

    /// <summary>
    /// CompressedSize and CompressedSizeUnsigned share m_compressedSize. Readers store through the
    /// unsigned view, while WriteLocalHeader, WriteCentralHeader and ReadDescriptorHeader test the
    /// long view.
    /// </summary>
    public long CompressedSize
    {
      get
      {
        return ( long )m_compressedSize;
      }
      set
      {
        m_compressedSize = ( ulong )value;
      }
    }

    public ulong CompressedSizeUnsigned
    {
      get
      {
        return m_compressedSize;
      }
      set
      {
        m_compressedSize = value;
      }
    }

    public long UncompressedSize
    {
      get
      {
        return ( long )m_uncompressedSize;
      }
      set
      {
        m_uncompressedSize = ( ulong )value;
      }
    }

    public ulong UncompressedSizeUnsigned
    {
      get
      {
        return m_uncompressedSize;
      }
      set
      {
        m_uncompressedSize = value;
      }
    }

    /// <summary>
    /// Also returned by DiskNumber. It is written to the central header clamped to 16 bits, so a
    /// disk number of 70000 is stored as 65535.
    /// </summary>
    public uint LocalHeaderDisk
    {
      get
      {
        return m_diskNumberStart;
      }
      set
      {
        m_diskNumberStart = value;
      }
    }

    /// <summary>
    /// Disk on which the item's data (and descriptor) ended.
    /// </summary>
    public uint LocalFooterDisk
    {
      get
      {
        return m_localFooterDisk;
      }
      set
      {
        m_localFooterDisk = value;
      }
    }

    /// <summary>
    /// Offset of the local header as stored in the central directory. WriteHeader fills it from
    /// Location, and ReadHeader copies it back into Location. It is written clamped to 32 bits, so
    /// an offset of 5,000,000,000 is stored as 4,294,967,295.
    /// </summary>
    public long LocalHeaderOffset
    {
      get
      {
        return ( long )m_localHeaderOffset;
      }
      set
      {
        m_localHeaderOffset = ( ulong )value;
      }
    }

    public ulong LocalHeaderOffsetUnsigned
    {
      get
      {
        return m_localHeaderOffset;
      }
      set
      {
        m_localHeaderOffset = value;
      }
    }

    /// <summary>
    /// Readers store the form produced by FixFilename, and the writers pass the name back through
    /// UnfixFilename. Changing the name clears KnowsHeaderSize because the encoded name length is
    /// part of the local header.
    /// </summary>
    public string FileName
    {
      get
      {
        return m_fileName;
      }
      set
      {
        m_fileName = value;
        this.KnowsHeaderSize = false;
      }
    }

    public ExtraHeaderList ExtraHeaders
    {
      get
      {
        return m_extraHeaders;
      }
    }

    /// <summary>
    /// Changing the comment clears KnowsHeaderSize. ReadCentralHeader resets the comment to empty
    /// before extra headers run, so that a comment they supply can be detected.
    /// </summary>
    public string FileComment
    {
      get
      {
        return m_fileComment;
      }
      set
      {
        m_fileComment = value;
        this.KnowsHeaderSize = false;
      }
    }

    public bool Encrypted
    {
      get
      {
        return ( m_generalBitFlags & ZipGeneralBitFlags.Encrypted ) != 0;
      }
      set
      {
        if( value )
          m_generalBitFlags |= ZipGeneralBitFlags.Encrypted;
        else
          m_generalBitFlags &= ~ZipGeneralBitFlags.Encrypted;
      }
    }

    /// <summary>
    /// When set, the local header carries zero sizes and the real sizes follow the data in the
    /// descriptor; new items start with this bit set.
    /// </summary>
    public bool HasDescriptorHeader
    {
      get
      {
        return ( m_generalBitFlags & ZipGeneralBitFlags.DescriptorHeader ) != 0;
      }
      set
      {
        if( value )
          m_generalBitFlags |= ZipGeneralBitFlags.DescriptorHeader;
        else
          m_generalBitFlags &= ~ZipGeneralBitFlags.DescriptorHeader;
      }
    }

    /// <summary>
    /// The general-purpose flag that selects UTF-8 in GetEffectiveTextEncoding; the writers clear
    /// it when the chosen encoding is not UTF-8.
    /// </summary>
    public bool LanguageEncoding
    {
      get
      {
        return ( m_generalBitFlags & ZipGeneralBitFlags.LanguageEncoding ) != 0;
      }
      set
      {
        if( value )
          m_generalBitFlags |= ZipGeneralBitFlags.LanguageEncoding;
        else
          m_generalBitFlags &= ~ZipGeneralBitFlags.LanguageEncoding;
      }
    }

    public bool IsTextFile
    {
      get
      {
        return ( m_internalFileAttribs & ZipInternalFlags.TextFile ) != 0;
      }
      set
      {
        if( value )
          m_internalFileAttribs |= ZipInternalFlags.TextFile;
        else
          m_internalFileAttribs &= ~ZipInternalFlags.TextFile;
      }
    }

    /// <summary>
    /// The Directory DOS attribute bit; the constructor and the header readers set it from a name
    /// ending in the separator.
    /// </summary>
    public bool IsFolder
    {
      get
      {
        return ( ( m_externalFileAttribs & ZipDOSAttributes.Directory ) != 0 );
      }
      set
      {
        if( value )
          m_externalFileAttribs |= ZipDOSAttributes.Directory;
        else
          m_externalFileAttribs &= ~ZipDOSAttributes.Directory;
      }
    }

    /// <summary>
    /// Maps each DOS attribute bit to the FileAttributes flag of the same name; if none map, the
    /// getter returns Normal rather than 0.
    /// </summary>
    public FileAttributes FileAttributes
    {
      get
      {
        FileAttributes fileAttributes = ( FileAttributes )0;

        if( ( m_externalFileAttribs & ZipDOSAttributes.ReadOnly ) != 0 )
          fileAttributes |= FileAttributes.ReadOnly;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Hidden ) != 0 )
          fileAttributes |= FileAttributes.Hidden;

        if( ( m_externalFileAttribs & ZipDOSAttributes.System ) != 0 )
          fileAttributes |= FileAttributes.System;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Directory ) != 0 )
          fileAttributes |= FileAttributes.Directory;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Archive ) != 0 )
          fileAttributes |= FileAttributes.Archive;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Temporary ) != 0 )
          fileAttributes |= FileAttributes.Temporary;

        if( ( m_externalFileAttribs & ZipDOSAttributes.SparseFile ) != 0 )
          fileAttributes |= FileAttributes.SparseFile;

        if( ( m_externalFileAttribs & ZipDOSAttributes.ReparsePoint ) != 0 )
          fileAttributes |= FileAttributes.ReparsePoint;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Compressed ) != 0 )
          fileAttributes |= FileAttributes.Compressed;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Offline ) != 0 )
          fileAttributes |= FileAttributes.Offline;

        if( ( m_externalFileAttribs & ZipDOSAttributes.NotContentIndexed ) != 0 )
          fileAttributes |= FileAttributes.NotContentIndexed;

        if( ( m_externalFileAttribs & ZipDOSAttributes.Encrypted ) != 0 )
          fileAttributes |= FileAttributes.Encrypted;

        if( fileAttributes == 0 )
          fileAttributes = FileAttributes.Normal;

        return fileAttributes;
      }
      // Builds the DOS bits from the FileAttributes flags, then merges them. For example, an
      // existing value of 0xABCD0021 is reduced to 0xABCD0000 before the new bits are ORed in.
      set
      {
        ZipDOSAttributes dosAttributes = ZipDOSAttributes.Normal;

        if( ( value & FileAttributes.ReadOnly ) != 0 )
          dosAttributes |= ZipDOSAttributes.ReadOnly;

        if( ( value & FileAttributes.Hidden ) != 0 )
          dosAttributes |= ZipDOSAttributes.Hidden;

        if( ( value & FileAttributes.System ) != 0 )
          dosAttributes |= ZipDOSAttributes.System;

        if( ( value & FileAttributes.Directory ) != 0 )
          dosAttributes |= ZipDOSAttributes.Directory;

        if( ( value & FileAttributes.Archive ) != 0 )
          dosAttributes |= ZipDOSAttributes.Archive;

        if( ( value & FileAttributes.Temporary ) != 0 )
          dosAttributes |= ZipDOSAttributes.Temporary;

        if( ( value & FileAttributes.SparseFile ) != 0 )
          dosAttributes |= ZipDOSAttributes.SparseFile;

        if( ( value & FileAttributes.ReparsePoint ) != 0 )
          dosAttributes |= ZipDOSAttributes.ReparsePoint;

        if( ( value & FileAttributes.Compressed ) != 0 )
          dosAttributes |= ZipDOSAttributes.Compressed;

        if( ( value & FileAttributes.Offline ) != 0 )
          dosAttributes |= ZipDOSAttributes.Offline;

        if( ( value & FileAttributes.NotContentIndexed ) != 0 )
          dosAttributes |= ZipDOSAttributes.NotContentIndexed;

        if( ( value & FileAttributes.Encrypted ) != 0 )
          dosAttributes |= ZipDOSAttributes.Encrypted;

        // keep the upper 16 bits, replace the DOS attributes
        m_externalFileAttribs &= ( ZipDOSAttributes )0xFFFF0000;
        m_externalFileAttribs |= dosAttributes;
      }
    }

    public ushort EncryptionKey
    {
      get
      {
        ushort encryptionDate;
        ushort encryptionTime;

        Dates.ToDosDateTime( m_lastModifiedDateTime, out encryptionDate, out encryptionTime );

        return encryptionTime;
      }
    }

    /// <summary>
    /// Returns the DOS word saved by ReadCentralHeader or set explicitly; otherwise it derives one
    /// from LastModifiedDateTime and caches it. If the conversion throws, it returns 0 and caches
    /// nothing, so the next call tries again.
    /// </summary>
    public ushort OriginalEncryptionKey
    {
      get
      {
        if( m_originalLastModFileTime != null )
          return ( ushort ) m_originalLastModFileTime;

        // the encryption was not prepared ahead of time, so try to find
        // an old version of the DOS date
        try
        {
          ushort dosDate;
          ushort dosTime;
          Dates.ToDosDateTime( LastModifiedDateTime, out dosTime, out dosDate );

          m_originalLastModFileTime = dosDate;
          return dosDate;
        }
        catch( Exception )
        {
          return 0;
        }
      }
      set
      {
        m_originalLastModFileTime = value;
      }
    }

    public EncryptionMethod EncryptionMethod
    {
      get
      {
        return m_encryptionMethod;
      }
      set
      {
        m_encryptionMethod = value;
      }
    }

    public int EncryptionStrength
    {
      get
      {
        return m_encryptionStrength;
      }
      set
      {
        m_encryptionStrength = value;
      }
    }

    public short EncryptionVendorVersion
    {
      get
      {
        return m_encryptionVendorVersion;
      }
      set
      {
        m_encryptionVendorVersion = value;
      }
    }

    /// <summary>
    /// Bit 0x200. With it set, UTF-8 is used only when the name or comment has a character of 128
    /// or above. Pure ASCII text then gets the OEM code page, and LanguageEncoding is cleared on
    /// write.
    /// </summary>
    public bool UnicodeOnNonASCIIOnly
    {
      get
      {
        return ( m_flags & MaskUnicodeOnNonASCIIOnly ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskUnicodeOnNonASCIIOnly;
        else
          m_flags &= ~MaskUnicodeOnNonASCIIOnly;
      }
    }

    /// <summary>
    /// Shares the compression-level bits of the general flags. The getter tests MaxCompLevel, and
    /// the setter clears the whole LowestCompLevel mask before optionally setting MaxCompLevel,
    /// replacing any level bits already present.
    /// </summary>
    public bool UsesLZMAEndOfStreamMarker
    {
      get
      {
        return ( m_generalBitFlags & ZipGeneralBitFlags.MaxCompLevel ) != 0;
      }
      set
      {
        m_generalBitFlags &= ~ZipGeneralBitFlags.LowestCompLevel;
        if( value )
          m_generalBitFlags |= ZipGeneralBitFlags.MaxCompLevel;
      }
    }

    /// <summary>
    /// Bit 0x100. On write, it picks the machine OEM code page instead of OEM 437 when UTF-8 is not
    /// selected; the read paths pass true explicitly instead of using this bit.
    /// </summary>
    public bool UseLocalMachineOEMCodePageForFilenames
    {
      get
      {
        return ( m_flags & MaskUseLocalMachineOEMCodePageForFilenames ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskUseLocalMachineOEMCodePageForFilenames;
        else
          m_flags &= ~MaskUseLocalMachineOEMCodePageForFilenames;
      }
    }

    /// <summary>
    /// The fallback byte lives in the low 8 bits of m_flags. Example: setting 0x5F on flags 0x113F
    /// gives 0x1100 after clearing and 0x115F after ORing, leaving every other bit untouched.
    /// </summary>
    public byte UnknownCharacterFallbackConversion
    {
      get
      {
        return unchecked( ( byte )m_flags );
      }
      set
      {
        m_flags &= ~MaskUnknownCharacterFallback;
        m_flags |= value;
      }
    }

    /// <summary>
    /// Bit 0x2000. It is set by WriteHeader once Location.HeaderSize is valid, and cleared by
    /// setters that change the header's length.
    /// </summary>
    public bool KnowsHeaderSize
    {
      get
      {
        return ( m_flags & MaskKnowsHeaderSize ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskKnowsHeaderSize;
        else
          m_flags &= ~MaskKnowsHeaderSize;
      }
    }

    public bool HasLastAccessDateTime
    {
      get
      {
        return ( m_flags & MaskHasLastAccessDateTime ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskHasLastAccessDateTime;
        else
          m_flags &= ~MaskHasLastAccessDateTime;
      }
    }

    public bool HasCreationDateTime
    {
      get
      {
        return ( m_flags & MaskHasCreationDateTime ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskHasCreationDateTime;
        else
          m_flags &= ~MaskHasCreationDateTime;
      }
    }

    public bool UseUnsafeCompressionMethodVersions
    {
      get
      {
        return ( m_flags & MaskUseUnsafeCompressionMethodVersions ) != 0;
      }
      set
      {
        if( value )
          m_flags |= MaskUseUnsafeCompressionMethodVersions;
        else
          m_flags &= ~MaskUseUnsafeCompressionMethodVersions;
      }
    }

    /// <summary>
    /// Converts an archive path to the internal form: every '/' becomes the platform separator and
    /// one separator is prepended. With a backslash separator, a/b.txt becomes \a\b.txt. A name
    /// such as /x, which already starts with a separator, becomes \.\x.
    /// </summary>
    public static string FixFilename( string filename )
    {
      filename = filename.Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar );

      if( filename.StartsWith( DirectorySeparatorString ) == true )
      {
        return DirectorySeparatorString + "." + filename;
      }
      else
      {
        return DirectorySeparatorString + filename;
      }
    }

    /// <summary>
    /// Reverses FixFilename for writing: it drops one leading separator and turns the remaining
    /// separators into '/'. Example: \a\b.txt becomes a/b.txt and \.\x becomes ./x; a name without
    /// a leading separator only has its separators converted.
    /// </summary>
    public static string UnfixFilename( string filename )
    {
      if( filename.StartsWith( DirectorySeparatorString ) == true )
      {
        return filename.Substring( 1 ).Replace( Xceed.Utils.Paths.Path.DirectorySeparatorChar, '/' );
      }
      else
      {
        return filename.Replace( Xceed.Utils.Paths.Path.DirectorySeparatorChar, '/' );
      }
    }

    /// <summary>
    /// Clamps a value to the 32-bit field maximum. 0xFFFFFFFF is the zip placeholder meaning the
    /// true value is in a Zip64 extra field, and ReadLocalHeader accepts that value against any
    /// size. Example: 5,000,000,000 becomes 4,294,967,295.
    /// </summary>
    public static uint SafeUInt32( long value )
    {
      if( value > uint.MaxValue )
        return uint.MaxValue;

      return ( uint )value;
    }

    public static uint SafeUInt32( ulong value )
    {
      if( value > uint.MaxValue )
        return uint.MaxValue;

      return ( uint )value;
    }

    /// <summary>
    /// 16-bit counterparts of SafeUInt32: anything above 65535 becomes 65535.
    /// </summary>
    public static ushort SafeUInt16( long value )
    {
      if( value > ushort.MaxValue )
        return ushort.MaxValue;

      return ( ushort )value;
    }

    public static ushort SafeUInt16( ulong value )
    {
      if( value > ushort.MaxValue )
        return ushort.MaxValue;

      return ( ushort )value;
    }

    public static ushort SafeUInt16( uint value )
    {
      if( value > ushort.MaxValue )
        return ushort.MaxValue;

      return ( ushort )value;
    }

    /// <summary>
    /// Decodes the level bits of the general flags, which are used only for Deflated and
    /// Deflated64. Both Lowest and Low give CompressionLevel.Lowest, Max gives Highest and any
    /// other combination gives Normal. Stored gives NoCompression, and every other method gives
    /// Normal.
    /// </summary>
    public static CompressionLevel ToCompressionLevel(
      ZipCompressionMethod compressionMethod,
      ZipGeneralBitFlags generalBitFlags )
    {
      if( compressionMethod == ZipCompressionMethod.Stored )
      {
        return CompressionLevel.NoCompression;
      }
      else if( ( compressionMethod == ZipCompressionMethod.Deflated ) ||
       ( compressionMethod == ZipCompressionMethod.Deflated64 ) )
      {
        // Levels are encoded only for deflation
        switch( generalBitFlags & ZipGeneralBitFlags.LowestCompLevel )
        {
          case ZipGeneralBitFlags.LowestCompLevel: return CompressionLevel.Lowest;
          case ZipGeneralBitFlags.LowCompLevel: return CompressionLevel.Lowest;
          case ZipGeneralBitFlags.MaxCompLevel: return CompressionLevel.Highest;
          default: return CompressionLevel.Normal;
        }
      }

      return CompressionLevel.Normal;
    }

    /// <summary>
    /// For Deflated and Deflated64, the result holds only the level bits and the other input flags
    /// are dropped; WriteLocalHeader ORs it into the existing flags. Levels at or above Highest map
    /// to Max, Normal up to Highest to Normal, levels strictly between Lowest and Normal to Low,
    /// and the rest to Lowest. Other methods return the input unchanged.
    /// </summary>
    public static ZipGeneralBitFlags ToZipGeneralBitFlags(
      ZipGeneralBitFlags generalBitFlags,
      CompressionLevel compressionLevel,
      ZipCompressionMethod compressionMethod )
    {
      if( ( compressionMethod == ZipCompressionMethod.Deflated ) ||
       ( compressionMethod == ZipCompressionMethod.Deflated64 ) )
      {
        // Level is always encoded for deflation
        generalBitFlags &= ~ZipGeneralBitFlags.LowestCompLevel;
        if( compressionLevel >= CompressionLevel.Highest )  //unclear specification
          generalBitFlags = ZipGeneralBitFlags.MaxCompLevel;
        else if( ( compressionLevel < CompressionLevel.Highest ) && ( compressionLevel >= CompressionLevel.Normal ) )
          generalBitFlags = ZipGeneralBitFlags.NormalCompLevel;
        else if( ( compressionLevel < CompressionLevel.Normal ) && ( compressionLevel > CompressionLevel.Lowest ) )
          generalBitFlags = ZipGeneralBitFlags.LowCompLevel;
        else
          generalBitFlags = ZipGeneralBitFlags.LowestCompLevel;
      }

      return generalBitFlags;
    }

    // reads relocated CentralFileHeader, returns the size of header read
    public long ReadCentralHeader( BinaryReader reader )
    {
      return ReadCentralHeader( reader, ZipHandler.AvailableExtraHeaders );
    }

    /// <summary>
    /// Fills this item from a central record whose signature was already consumed. Sizes and offset
    /// come from 32-bit fields, and extra fields are parsed after the list is cleared. The returned
    /// count is 42 plus the name and extra lengths; the comment bytes are read but not counted.
    /// Example: a name of 10, extra of 24 and comment of 5 return 76.
    /// </summary>
    public long ReadCentralHeader( BinaryReader reader, ExtraHeaderList availableExtraHeaders )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      // fixed part of the central header, without the signature
      long sizeRead = 42;

      // version made by
      this.VersionMadeBy = ( ZipVersionField )reader.ReadUInt16();
      this.VersionNeeded = ( ZipVersionField )reader.ReadUInt16();
      this.GeneralBitFlags = ( ZipGeneralBitFlags )reader.ReadUInt16();
      this.CompressionMethod = ( ZipCompressionMethod )reader.ReadUInt16();
      // The level is derived from the flags just read; it has no field of its own on disk.
      this.CompressionLevel = ItemHeader.ToCompressionLevel( m_compressionMethod, m_generalBitFlags );

      // there is no guarantee that these values are valid remember this value without exception because it is logged even in error.
      ushort dosDate = reader.ReadUInt16();
      ushort dosTime = reader.ReadUInt16();

      // An invalid DOS date leaves LastModifiedDateTime as it was; the raw date word is still
      // saved at the end as the original value.
      try
      {
        LastModifiedDateTime = Dates.FromDosDateTime( dosTime, dosDate );
      }
      catch
      {
      }

      Crc32 = reader.ReadUInt32();
      this.CompressedSizeUnsigned = reader.ReadUInt32();
      this.UncompressedSizeUnsigned = reader.ReadUInt32();

      ushort fileNameLength = reader.ReadUInt16();
      ushort extraFieldLength = reader.ReadUInt16();
      ushort fileCommentLength = reader.ReadUInt16();

      sizeRead += fileNameLength + extraFieldLength;

      this.LocalHeaderDisk = reader.ReadUInt16();
      this.InternalFileAttribs = ( ZipInternalFlags )reader.ReadUInt16();
      this.ExternalFileAttribs = ( ZipDOSAttributes )reader.ReadUInt32();
      this.LocalHeaderOffset = reader.ReadUInt32();

      // Fresh scratch data collects the raw name and comment bytes and any comment CRC an extra
      // header supplies. The encoding chosen next receives containsNonASCII true, so a set
      // LanguageEncoding flag always means UTF-8 here, and a clear one means the machine OEM code
      // page with a '?' fallback.
      TransientData textData = new TransientData();

      // default for reading
      Encoding encoding = GetEffectiveTextEncoding( true, true, DefaultUnknownCharacterFallback );

      if( fileNameLength == 0 )
      {
        this.FileName = string.Empty;
      }
      else
      {
        byte[] rawFilename = reader.ReadBytes( fileNameLength );

        textData.RawFileName = rawFilename;

        if( rawFilename.Length != fileNameLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." );

        // '/' is turned into the separator before FixFilename, which repeats that replacement and
        // then prepends a separator.
        string filename = encoding.GetString( rawFilename, 0, rawFilename.Length ).Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar );
        filename = ItemHeader.FixFilename( filename );

        // A trailing separator marks a folder; a name without one leaves IsFolder as read from the
        // external attributes.
        if( filename.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) == true )
        {
          this.IsFolder = true;
        }

        this.FileName = filename;
      }

      // Comment and extra headers are reset first, because the extra headers may supply a comment
      // that the check below either keeps or replaces.
      this.FileComment = string.Empty;
      this.ExtraHeaders.Clear();

      if( extraFieldLength > 0 )
      {
        byte[] extraField = reader.ReadBytes( extraFieldLength );

        if( extraField.Length != extraFieldLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." );

        // With fromCentralHeader true, each known non-volatile header and each unknown id becomes
        // a new entry in ExtraHeaders.
        this.ReadExtraHeaders( availableExtraHeaders, extraField, true, textData );
      }

      if( fileCommentLength != 0 )
      {
        byte[] rawComment = reader.ReadBytes( fileCommentLength );
        textData.RawFileComment = rawComment;

        if( rawComment.Length != fileCommentLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." );

        // A comment set by an extra header is kept, unless its recorded CRC is nonzero and differs
        // from the CRC of the raw comment bytes. In that case the raw bytes, decoded with the name
        // encoding, replace it.
        if( string.IsNullOrEmpty( this.FileComment ) )
        {
          this.FileComment = encoding.GetString( rawComment, 0, rawComment.Length );
        }

        // Double check the comment read from the extra headers.
        else if( textData.FileCommentCrc32 != 0 )
        {
          // Make sure the header's CRC32 matches the RawComment's 
          int rawCommentCrc32 = ChecksumStream.CalculateCrc32( textData.RawFileComment, 0, textData.RawFileComment.Length, 0 );

          if( textData.FileCommentCrc32 != unchecked( ( uint )rawCommentCrc32 ) )
            this.FileComment = encoding.GetString( rawComment, 0, rawComment.Length );
        }
      }

      // Store the original DOS times
      m_originalLastModFileTime = dosDate;

      // The raw DOS date word is now saved, and the write methods reuse it for
      // Compatible-encrypted entries in place of a freshly converted one.
      return sizeRead;
    }

    /// <summary>
    /// Serializes the central record into a pooled MemoryStream-backed writer, then hands the bytes
    /// to the ISpannedStream in the stream chain through WriteNoBreak. Returns the position where
    /// the record starts: the stream position after writing minus its size. The writer and scratch
    /// data go back to their caches even if writing throws.
    /// </summary>
    public long WriteCentralHeader( Stream stream, out int size )
    {
      ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( stream );
      if( spannedStream == null )
        throw new ArgumentException( "stream must contain a ISpannedStream somewhere in the stack" );

      IZipHeaderManager headerManager = ZipHandler.ZipHeaderManager;
      ZipHeaderBinaryWriterCache headerBinaryWriterCache = headerManager.ZipHeaderBinaryWriterCache;
      TransientDataCache transientDataCache = headerManager.TransientDataCache;
      BinaryWriter writer = headerBinaryWriterCache.AcquireObject();
      TransientData textData = transientDataCache.AcquireObject();
      try
      {
        // The cast requires the cached writer's BaseStream to be a MemoryStream.
        MemoryStream mem = ( MemoryStream )writer.BaseStream;

        long startingPosition = mem.Position;

        this.WriteCentralHeader( writer, textData, ZipHandler.AvailableExtraHeaders );

        // Extract the buffer from the MemoryStream to avoid
        // copying the entire stream.
        byte[] buffer = mem.GetBuffer();

        size = ( int )( mem.Position - startingPosition );

        // Sends the first size bytes of the pooled buffer, which hold exactly this record only
        // when the writer started at position 0.
        spannedStream.WriteNoBreak( stream, buffer, 0, size );
      }
      finally
      {
        transientDataCache.ReleaseObject( textData );
        headerBinaryWriterCache.ReleaseObject( writer );
      }

      return stream.Position - size;
    }

    /// <summary>
    /// Convenience overload with fresh scratch data; like the main overload it returns null, and
    /// the bytes go to writer.
    /// </summary>
    public byte[] WriteCentralHeader( BinaryWriter writer, ExtraHeaderList availableExtraHeaders )
    {
      TransientData textData = new TransientData();
      return this.WriteCentralHeader( writer, textData, availableExtraHeaders );
    }

    /// <summary>
    /// Builds the central record directly into writer. The name is converted with UnfixFilename
    /// and, when UnicodeOnNonASCIIOnly is set, scanned for characters of 128 or above so the
    /// encoding choice can depend on them. The extra-field length is first written as 0 and patched
    /// after the extra headers are emitted, which needs a seekable BaseStream. Returns null.
    /// </summary>
    public byte[] WriteCentralHeader( BinaryWriter writer, TransientData textData, ExtraHeaderList availableExtraHeaders )
    {
      string filename = ItemHeader.UnfixFilename( this.FileName );
      textData.Filename = filename;
      textData.FileNameArray = filename.ToCharArray();
      textData.FileCommentArray = this.FileComment.ToCharArray();

      if( this.UnicodeOnNonASCIIOnly )
      {
        // Without UnicodeOnNonASCIIOnly the scan is skipped, and both flags keep their incoming
        // values.
        if( Array.Exists( textData.FileNameArray, ( char match ) => { return match >= 128; } ) )
          textData.FileNameContainsNonASCII = true;
        if( Array.Exists( textData.FileCommentArray, ( char match ) => { return match >= 128; } ) )
          textData.FileCommentContainsNonASCII = true;
      }

      // Encode the filename and comment using the effective text encoding.

      bool useNonStandardEncoding;

      // The filename follows UseLocalMachineOEMCodePageForFilenames and the stored fallback byte,
      // while the comment below always uses the machine OEM page and '?'. Both calls set
      // useNonStandardEncoding from the same flags and the same non-ASCII result, so the second
      // value stands for both.
      Encoding encoding = this.GetEffectiveTextEncoding( textData.ContainsNonASCII(), out useNonStandardEncoding );

      byte[] encodedFileNameBytes = encoding.GetBytes( textData.FileNameArray );
      textData.RawFileName = encodedFileNameBytes;

      byte[] encodedFileCommentBytes = this.GetEffectiveTextEncoding( textData.ContainsNonASCII(),
       true,
       DefaultUnknownCharacterFallback,
       out useNonStandardEncoding ).GetBytes( textData.FileCommentArray );
      textData.RawFileComment = encodedFileCommentBytes;

      // If UTF-8 was not used for encoding the filename and comment,
      // then clear the Language Encoding flag from the General Bit Flags.
      if( useNonStandardEncoding == false )
      {
        this.LanguageEncoding = false;
      }

      // LanguageEncoding is cleared before the flags are written, so the bit on disk agrees with
      // how the name and comment bytes were encoded.
      writer.Write( ItemHeader.CentralSignature );

      writer.Write( ( ushort )this.VersionMadeBy );
      writer.Write( ( ushort )this.VersionNeeded );
      writer.Write( ( ushort )this.GeneralBitFlags );

      // With AES encryption, you must write a specific CompressionMethod into the zip file : 99
      if( this.Encrypted == true && this.EncryptionMethod == Zip.EncryptionMethod.WinZipAes )
      {
        // Only the written field changes; the CompressionMethod property keeps the real method.
        writer.Write( ( ushort )99 );
      }
      else
      {
        writer.Write( ( ushort )this.CompressionMethod );
      }

      ushort dosDate = 0;
      ushort dosTime = 0;
      Dates.ToDosDateTime( this.LastModifiedDateTime, out dosTime, out dosDate );

      // For Compatible encryption, the date word saved by ReadCentralHeader replaces the converted
      // one, so the written date word equals the one that was read.
      if( this.Encrypted == true && this.EncryptionMethod == Zip.EncryptionMethod.Compatible && m_originalLastModFileTime != null )
        dosDate = ( ushort ) m_originalLastModFileTime;

      writer.Write( dosDate );
      writer.Write( dosTime );

      // After the CRC, the first size written is the clamped compressed size and the second the
      // clamped uncompressed size; a size of 4,294,967,295 or more is written as 0xFFFFFFFF.
      uint uncompressedSize32 = Zip.ItemHeader.SafeUInt32( this.CompressedSize );
      uint compressedSize32 = Zip.ItemHeader.SafeUInt32( this.UncompressedSize );

      Stream u = writer.BaseStream;

      writer.Write( this.Crc32 );
      writer.Write( uncompressedSize32 );
      writer.Write( compressedSize32 );
      writer.Write( ( ushort )encodedFileNameBytes.Length );

      // Position of the extra-field length, saved so it can be overwritten once the extra headers
      // are written.
      long writeStartingPosition = u.Position;

      writer.Write( ( ushort )0 ); // extra filed length : this value will be written later

      writer.Write( ( ushort )encodedFileCommentBytes.Length );
      writer.Write( Zip.ItemHeader.SafeUInt16( LocalHeaderDisk ) ); // don't export zip64 disknumber here, we cannot export with this compatibility level.
      writer.Write( ( ushort )this.InternalFileAttribs );
      writer.Write( ( uint )this.ExternalFileAttribs );
      writer.Write( Zip.ItemHeader.SafeUInt32( this.LocalHeaderOffset ) );

      if( encodedFileNameBytes.Length > 0 )
        writer.Write( encodedFileNameBytes );

      long startExtraField = u.Position;
      this.WriteExtraHeaders( writer, availableExtraHeaders, true, textData );
      long extraFieldLength = u.Position - startExtraField;

      if( encodedFileCommentBytes.Length > 0 )
        writer.Write( encodedFileCommentBytes );

      // write sizes
      startExtraField = u.Position;
      u.Position = writeStartingPosition;                 // set the position where the ExtraField length was written
      writer.Write( ( ushort )extraFieldLength );    // write the ExtraField length using that position
      u.Position = startExtraField;                       // reset the position to where it should be (instead of the entirefile position)

      return null;
    }

    /// <summary>
    /// The shorter overloads default to ZipHandler.AvailableExtraHeaders and discard the header
    /// size.
    /// </summary>
    public bool ReadLocalHeader( BinaryReader reader )
    {
      int headerSize;
      return this.ReadLocalHeader( reader, out headerSize );
    }

    public bool ReadLocalHeader( BinaryReader reader, out int headerSize )
    {
      return this.ReadLocalHeader( reader, ZipHandler.AvailableExtraHeaders, out headerSize );
    }

    public bool ReadLocalHeader( BinaryReader reader, ExtraHeaderList availableExtraHeaders )
    {
      int headerSize;
      return this.ReadLocalHeader( reader, availableExtraHeaders, out headerSize );
    }

    /// <summary>
    /// Reads a local header whose signature was already consumed. When Streaming is set, the fields
    /// and name are adopted; otherwise they are only compared with values from the central header,
    /// and false signals a mismatch. headerSize is 26 plus the name and extra lengths, so a name of
    /// 8 and no extra field give 34.
    /// </summary>
    public bool ReadLocalHeader( BinaryReader reader, ExtraHeaderList availableExtraHeaders, out int headerSize )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      bool streaming = this.Streaming;

      // fixed part of the local header, without the signature
      headerSize = 26;

      ZipVersionField versionNeeded = ( ZipVersionField )reader.ReadUInt16();
      ZipGeneralBitFlags generalBitFlags = ( ZipGeneralBitFlags )reader.ReadUInt16();
      ZipCompressionMethod compressionMethod = ( ZipCompressionMethod )reader.ReadUInt16();

      ushort dosDate = reader.ReadUInt16();
      ushort dosTime = reader.ReadUInt16();

      // MinValue stays if the DOS date cannot be converted, and only a streaming read stores the
      // result.
      DateTime dateTime = DateTime.MinValue;
      try
      {
        dateTime = Dates.FromDosDateTime( dosTime, dosDate );
      }
      catch
      {
      }

      uint crc32 = reader.ReadUInt32();
      ulong compressedSize32 = reader.ReadUInt32();
      ulong uncompressedSize32 = reader.ReadUInt32();

      ushort fileNameLength = reader.ReadUInt16();
      ushort extraFieldLength = reader.ReadUInt16();

      headerSize += fileNameLength + extraFieldLength;

      if( streaming == true )
      {
        this.VersionNeeded = versionNeeded;
        this.GeneralBitFlags = generalBitFlags;
        this.CompressionMethod = compressionMethod;
        this.CompressionLevel = ItemHeader.ToCompressionLevel( compressionMethod, generalBitFlags );
        this.LastModifiedDateTime = dateTime;
        this.Crc32 = crc32;
        this.CompressedSizeUnsigned = compressedSize32;
        this.UncompressedSizeUnsigned = uncompressedSize32;
      }

      TransientData textData = new TransientData();
      if( fileNameLength > 0 )
      {
        byte[] filenameBytes = reader.ReadBytes( fileNameLength );

        textData.RawFileName = filenameBytes;

        if( filenameBytes.Length != fileNameLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a local header from a zip file." );

        // Decoding follows this item's flags, which in streaming mode were just replaced by the
        // local ones; in non-streaming mode the decoded name is discarded.
        string fileNameReadFromFile = GetEffectiveTextEncoding( true, true, DefaultUnknownCharacterFallback )
         .GetString( filenameBytes, 0, filenameBytes.Length ).Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar );

        if( streaming == true )
        {
          fileNameReadFromFile = ItemHeader.FixFilename( fileNameReadFromFile );

          if( fileNameReadFromFile.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) == true )
          {
            this.IsFolder = true;
          }

          this.FileName = fileNameReadFromFile;
        }
      }

      if( extraFieldLength > 0 )
      {
        byte[] extraField = reader.ReadBytes( extraFieldLength );

        if( extraField.Length != extraFieldLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a local header from a zip file." );

        // With fromCentralHeader false, headers already in the list are re-read in place, and new
        // ones are added only when streaming.
        this.ReadExtraHeaders( availableExtraHeaders, extraField, false, textData );
      }

      // Test the important fields for equality. Only test contained values,
      // because this is a streaming-supporting header reader.
      if( streaming == false )
      {
        // for a non-streaming header, test that the lower 13 bits in General Purpose BitFlag
        // are identical. if not, this can mean that
        // the NameLength and ExtraLength are also wrong, so we force a recreating of
        // the descriptor header
        if((((ushort)generalBitFlags & 0x1FFF) != ((ushort)GeneralBitFlags & 0x1FFF)))
        {
          // Bits 13 to 15 are outside the mask, so 0x2008 against 0x0008 passes; 0x0808 against
          // 0x0008 fails, and the local flags replace the central ones before false is returned.
          this.GeneralBitFlags = generalBitFlags; // we force this bit to mark that the header has been rebuilt, even if we return "true".
          return false;
        }

        // Make sure the version and method are identical.
        if( ( versionNeeded != this.VersionNeeded ) || ( ( compressionMethod != ZipCompressionMethod.Unknown )
         && ( compressionMethod != this.CompressionMethod ) ) )
        {
          // A local method of Unknown is accepted against any central method, while any difference
          // in VersionNeeded fails.
          return false;
        }

        // Without a descriptor, the local header must carry the real CRC and sizes, and 0xFFFFFFFF
        // is accepted for either size as the Zip64 placeholder. With a descriptor, these checks
        // are left to ReadDescriptorHeader.
        if( this.HasDescriptorHeader == false )
        {
          if( ( crc32 != this.Crc32 ) ||
           ( ( compressedSize32 != this.CompressedSizeUnsigned ) && ( compressedSize32 != uint.MaxValue ) ) ||
           ( ( uncompressedSize32 != this.UncompressedSizeUnsigned ) && ( uncompressedSize32 != uint.MaxValue ) ) )
          {
            return false;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Same pooled-writer pattern as the stream overload of WriteCentralHeader; WriteHeader calls
    /// it and stores the returned size.
    /// </summary>
    public long WriteLocalHeader( Stream stream, out int size )
    {
      ISpannedStream spannedStream = PassThroughStream.Find<ISpannedStream>( stream );
      if( spannedStream == null )
        throw new ArgumentException( "stream must contain a ISpannedStream somewhere in the stack" );

      IZipHeaderManager headerManager = ZipHandler.ZipHeaderManager;
      ZipHeaderBinaryWriterCache headerBinaryWriterCache = headerManager.ZipHeaderBinaryWriterCache;
      TransientDataCache transientDataCache = headerManager.TransientDataCache;
      BinaryWriter writer = headerBinaryWriterCache.AcquireObject();
      TransientData textData = transientDataCache.AcquireObject();

      try
      {
        MemoryStream mem = ( MemoryStream )writer.BaseStream;

        long startingPosition = mem.Position;

        this.WriteLocalHeader( writer, textData, ZipHandler.AvailableExtraHeaders );

        // Extract the buffer from the MemoryStream to avoid
        // copying the entire stream.
        byte[] buffer = mem.GetBuffer();

        size = ( int )( mem.Position - startingPosition );

        spannedStream.WriteNoBreak( stream, buffer, 0, size );
      }
      finally
      {
        transientDataCache.ReleaseObject( textData );
        headerBinaryWriterCache.ReleaseObject( writer );
      }

      return stream.Position - size;
    }

    public byte[] WriteLocalHeader( BinaryWriter writer, ExtraHeaderList availableExtraHeaders )
    {
      TransientData textData = new TransientData();
      return this.WriteLocalHeader( writer, textData, availableExtraHeaders );
    }

    /// <summary>
    /// Builds the local record into writer and also updates this item: level bits are ORed into
    /// GeneralBitFlags, LanguageEncoding is cleared unless UTF-8 was chosen, and VersionNeeded,
    /// sometimes with VersionMadeBy, is recomputed. Returns null.
    /// </summary>
    public byte[] WriteLocalHeader( BinaryWriter writer, TransientData textData, ExtraHeaderList availableExtraHeaders )
    {
      string filename = ItemHeader.UnfixFilename( this.FileName );
      textData.Filename = filename;
      textData.FileNameArray = filename.ToCharArray();
      textData.FileCommentArray = this.FileComment.ToCharArray();

      if( this.UnicodeOnNonASCIIOnly )
      {
        if( Array.Exists( textData.FileNameArray, ( char match ) => { return match >= 128; } ) )
          textData.FileNameContainsNonASCII = true;
        if( Array.Exists( textData.FileCommentArray, ( char match ) => { return match >= 128; } ) )
          textData.FileCommentContainsNonASCII = true;
      }

      // Encode the filename using the effective text encoding.
      bool useNonStandardEncoding;

      Encoding encoding = this.GetEffectiveTextEncoding(
       textData.ContainsNonASCII(),
       out useNonStandardEncoding );

      byte[] encodedFileNameBytes = encoding.GetBytes( textData.FileNameArray );
      textData.RawFileName = encodedFileNameBytes;

      // ToZipGeneralBitFlags returns only the level bits for Deflated and Deflated64, and the
      // unchanged flags for other methods, so the OR adds at most the level bits.
      this.GeneralBitFlags |= ItemHeader.ToZipGeneralBitFlags( this.GeneralBitFlags,
       this.CompressionLevel,
       this.CompressionMethod );

      if( useNonStandardEncoding == false )
      {
        this.LanguageEncoding = false;
      }

      // Each later check overrides the earlier ones. Example: Deflated64 with a 5,000,000,000-byte
      // size ends at VerZip64, while BZip2 ends at VerBZip2 even when the Zip64 condition holds;
      // LZMA sets both version fields to VerLanguageEncoding.
      this.VersionNeeded = ZipVersionField.VerRecent;

      if( this.CompressionMethod == ZipCompressionMethod.Deflated64 )
      {
        this.VersionNeeded = ZipVersionField.VerDeflate64;
      }

      if( this.CompressedSize >= uint.MaxValue || this.UncompressedSize >= uint.MaxValue || this.HasZip64ExtraHeader == true )
      {
        this.VersionNeeded = ZipVersionField.VerZip64;
      }

      if( this.CompressionMethod == ZipCompressionMethod.BZip2 )
      {
        this.VersionNeeded = ZipVersionField.VerBZip2;
        this.VersionMadeBy = ZipVersionField.VerBZip2;
      }
      else if( this.CompressionMethod == ZipCompressionMethod.BWT )
      {
        this.VersionNeeded = ZipVersionField.VerRecent;
        this.VersionMadeBy = ZipVersionField.VerDeflate64;
      }

      if( this.CompressionMethod == ZipCompressionMethod.LZMA )
      {
        this.VersionNeeded = ZipVersionField.VerLanguageEncoding;
        this.VersionMadeBy = ZipVersionField.VerLanguageEncoding;
      }

      writer.Write( ItemHeader.LocalSignature );
      writer.Write( ( ushort )this.VersionNeeded );
      writer.Write( ( ushort )this.GeneralBitFlags );

      // With AES encryption, you must write a specific CompressionMethod into the zip file : 99
      if( this.Encrypted == true && this.EncryptionMethod == Zip.EncryptionMethod.WinZipAes )
      {
        writer.Write( ( ushort )99 );
      }
      else
      {
        writer.Write( ( ushort )this.CompressionMethod );
      }

      ushort dosDate = 0;
      ushort dosTime = 0;
      // A MinValue date, which is the default and what ReadLocalHeader stores on a bad date, is
      // written as zero date and time words.
      if( this.LastModifiedDateTime != DateTime.MinValue )
      {
        Dates.ToDosDateTime( this.LastModifiedDateTime, out dosTime, out dosDate );
        if( this.Encrypted == true && this.EncryptionMethod == Zip.EncryptionMethod.Compatible && m_originalLastModFileTime != null )
          dosDate = ( ushort ) m_originalLastModFileTime;
      }

      writer.Write( dosDate );
      writer.Write( dosTime );

      // descriptor headers are in use, write 0 size
      uint compressedSize = 0;
      uint uncompressedSize = 0;

      // With a descriptor, the local sizes stay 0 and the real values follow the data; the CRC is
      // written in both cases.
      if( !this.HasDescriptorHeader )
      {
        compressedSize = Zip.ItemHeader.SafeUInt32( this.CompressedSize );
        uncompressedSize = Zip.ItemHeader.SafeUInt32( this.UncompressedSize );
      }

      Stream u = writer.BaseStream;

      writer.Write( this.Crc32 );
      writer.Write( compressedSize );
      writer.Write( uncompressedSize );
      writer.Write( ( ushort )encodedFileNameBytes.Length );

      // Saved so the extra-field length can be patched after the extra headers; the local record
      // has no comment field.
      long writeStartingPosition = u.Position;

      writer.Write( ( ushort )0 ); // extra filed length : this value will be written later

      if( encodedFileNameBytes.Length > 0 )
        writer.Write( encodedFileNameBytes );

      long startExtraField = u.Position;
      this.WriteExtraHeaders( writer, availableExtraHeaders, false, textData );
      long extraFieldLength = u.Position - startExtraField;

      // write extra field length
      startExtraField = u.Position;
      u.Position = writeStartingPosition;           // set the position where the ExtraField length was written
      writer.Write( ( ushort )extraFieldLength ); // write the ExtraField length using that position
      u.Position = startExtraField;                 // reset the position to where it should be (instead of the entirefile position)

      return null;
    }

    /// <summary>
    /// Reads the descriptor body after its signature: the CRC, then 64-bit sizes when either
    /// current size is 0xFFFFFFFF or more or HasZip64ExtraHeader is set, and 32-bit sizes
    /// otherwise. On a mismatch the read values replace the stored ones; the result is false for a
    /// non-streaming item and true while streaming.
    /// </summary>
    public bool ReadDescriptorHeader( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      uint crc32 = reader.ReadUInt32();
      ulong compressedSize;
      ulong uncompressedSize;

      if( this.CompressedSize >= uint.MaxValue ||
       this.UncompressedSize >= uint.MaxValue ||
       this.HasZip64ExtraHeader == true )
      {
        compressedSize = reader.ReadUInt64();
        uncompressedSize = reader.ReadUInt64();
      }
      else
      {
        compressedSize = reader.ReadUInt32();
        uncompressedSize = reader.ReadUInt32();
      }

      if( ( this.Crc32 != crc32 ) ||
       ( this.CompressedSizeUnsigned != compressedSize ) ||
       ( this.UncompressedSizeUnsigned != uncompressedSize ) )
      {
        bool validHeader;

        // mark the descriptor header wrong, because we can recover from it in the Item structure.
        if( this.Streaming == false )
        {
          validHeader = false;
        }
        else
        {
          validHeader = true;
        }

        // The descriptor's values are stored even when false is returned.
        this.Crc32 = crc32;
        this.CompressedSizeUnsigned = compressedSize;
        this.UncompressedSizeUnsigned = uncompressedSize;

        return validHeader;
      }

      return true;
    }

    /// <summary>
    /// Writes the descriptor through the ISpannedStream's WriteNoBreak and returns the position
    /// where it starts.
    /// </summary>
    public long WriteDescriptorHeader( Stream stream, out int size )
    {
      ISpannedStream s = PassThroughStream.Find<ISpannedStream>( stream );
      if( s == null )
        throw new ArgumentException( "stream must contain a ISpannedStream somewhere in the stack" );

      byte[] buffer = this.WriteDescriptorHeader();
      size = buffer.Length;
      s.WriteNoBreak( stream, buffer, 0, buffer.Length );

      return stream.Position - size;
    }

    /// <summary>
    /// Produces 16 bytes (signature, CRC and two 32-bit sizes), or 24 bytes when either size is
    /// 0xFFFFFFFF or more or HasZip64ExtraHeader is set. Closing the writer also closes the
    /// MemoryStream, and ToArray still works on a closed MemoryStream.
    /// </summary>
    public byte[] WriteDescriptorHeader()
    {
      MemoryStream mem = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( mem );

      try
      {
        writer.Write( ItemHeader.DescriptorSignature );
        writer.Write( Crc32 );

        if( CompressedSizeUnsigned >= uint.MaxValue ||
         UncompressedSizeUnsigned >= uint.MaxValue ||
         this.HasZip64ExtraHeader == true )
        {
          writer.Write( CompressedSizeUnsigned );
          writer.Write( UncompressedSizeUnsigned );
        }
        else
        {
          writer.Write( ( uint ) CompressedSizeUnsigned );
          writer.Write( ( uint ) UncompressedSizeUnsigned );
        }
      }
      finally
      {
        writer.Close();
      }

      return mem.ToArray();
    }

    /// <summary>
    /// Parses the extra field as a sequence of blocks, each a 2-byte id, a 2-byte length and that
    /// many data bytes. A truncated block or an InvalidZipStructureException stops parsing
    /// silently, and blocks already read are kept. Example: a 24-byte field holding one block of
    /// length 20 ends with offset 4 + 20 = 24, and the loop stops.
    /// </summary>
    private void ReadExtraHeaders( ExtraHeaderList availableExtraHeaders, byte[] extraField, bool fromCentralHeader, TransientData textData )
    {
      if( extraField == null )
        throw new ArgumentNullException( "extraField" );

      //must prevent empty and unknown informations from being skipped now
      this.CanChangeDates = true;

      int offset = 0;
      int extraFieldLength = extraField.Length;

      // Wrap the entire block in a try / finally so CanChangeDates is always reset properly.
      try
      {
        while( offset < extraFieldLength )
        {
          // Fewer than 4 remaining bytes cannot hold an id and a length, so the rest is ignored.
          if( extraFieldLength - offset < 4 )
            return;	//fail miserebly

          short headerId = BitConverter.ToInt16( extraField, offset );
          ushort headerLength = BitConverter.ToUInt16( extraField, offset + 2 );

          offset += 4;

          if( extraFieldLength - offset < headerLength )
            return;	//fail miserebly

          bool remember = false;
          ExtraHeader h = null;
          // For a local header, an instance already in the list is reused so it reads the local
          // copy of its data. Otherwise a new instance made from the available prototypes is kept
          // only if it is not Volatile.
          if( fromCentralHeader == false )
          {
            h = this.ExtraHeaders.Find( headerId );
          }

          // look to see if the header should be remembered
          if( h == null )
          {
            h = availableExtraHeaders.Find( headerId );
            if( h != null )
            {
              h = h.CreateInstance( this );
              remember = !h.Volatile;
            }
          }

          if( h == null )
          {
            // Unknown ids are wrapped and marked to be kept, so they join the list that
            // WriteExtraHeaders iterates.
            h = new UnknownExtraHeader( headerId );
            remember = true;
          }

          try
          {
            h.Read( this, textData, extraField, offset, headerLength, fromCentralHeader );
          }
          catch( InvalidZipStructureException )
          {
            return;	//fail miserebly
          }

          offset += headerLength;

          // Only central reads and streaming reads grow the list; a non-streaming local read
          // updates existing instances and discards new ones.
          if( ( remember == true && fromCentralHeader == true ) || this.Streaming == true )
          {
            this.ExtraHeaders.Add( h );
          }
        }
      }
      finally
      {
        this.CanChangeDates = true;
      }
    }

    /// <summary>
    /// Writes every stored header, then a new instance of each Volatile available header.
    /// ReadExtraHeaders never keeps volatile headers, so they are rebuilt through
    /// CreateInstance(this) on every write. Returns null.
    /// </summary>
    private byte[] WriteExtraHeaders( BinaryWriter writer, ExtraHeaderList availableExtraHeaders, bool forCentralHeader, TransientData textData )
    {
      foreach( ExtraHeader h in this.ExtraHeaders )
      {
        h.Write( this, textData, writer, forCentralHeader );
      }

      foreach( ExtraHeader h in availableExtraHeaders )
      {
        if( h.Volatile == true )
        {
          h.CreateInstance( this ).Write( this, textData, writer, forCentralHeader );
        }
      }

      return null;
    }


    /// <summary>
    /// These overloads fill in this item's flags, UnicodeOnNonASCIIOnly and, when not given, its
    /// OEM and fallback settings before delegating to the last overload.
    /// </summary>
    public Encoding GetEffectiveTextEncoding( bool containsNonASCII )
    {
      bool nonStandardEncodingUsed;
      return GetEffectiveTextEncoding( m_generalBitFlags,
       UnicodeOnNonASCIIOnly,
       containsNonASCII,
       UseLocalMachineOEMCodePageForFilenames,
       UnknownCharacterFallbackConversion,
       out nonStandardEncodingUsed );
    }

    public Encoding GetEffectiveTextEncoding( bool containsNonASCII, bool useLocalMachineOEMCodePage, byte unknownCharacterFallbackConversion )
    {
      bool nonStandardEncodingUsed;
      return GetEffectiveTextEncoding( m_generalBitFlags,
       UnicodeOnNonASCIIOnly,
       containsNonASCII,
       useLocalMachineOEMCodePage,
       unknownCharacterFallbackConversion,
       out nonStandardEncodingUsed );
    }

    public Encoding GetEffectiveTextEncoding( bool containsNonASCII, out bool nonStandardEncodingUsed )
    {
      return GetEffectiveTextEncoding( m_generalBitFlags,
       UnicodeOnNonASCIIOnly,
       containsNonASCII,
       UseLocalMachineOEMCodePageForFilenames,
       UnknownCharacterFallbackConversion,
       out nonStandardEncodingUsed );
    }

    public Encoding GetEffectiveTextEncoding( bool containsNonASCII, bool useLocalMachineOEMCodePage, byte unknownCharacterFallbackConversion, out bool nonStandardEncodingUsed )
    {
      return GetEffectiveTextEncoding( m_generalBitFlags,
       UnicodeOnNonASCIIOnly,
       containsNonASCII,
       useLocalMachineOEMCodePage,
       unknownCharacterFallbackConversion,
       out nonStandardEncodingUsed );
    }

    public Encoding GetEffectiveTextEncoding( ZipGeneralBitFlags generalBitFlags,
     bool unicodeOnNonASCIIOnly,
     bool containsNonASCII,
     bool useLocalMachineOEMCodePage,
     byte unknownCharacterFallbackConversion )
    {
      bool nonStandardEncodingUsed;
      return GetEffectiveTextEncoding( generalBitFlags,
       unicodeOnNonASCIIOnly,
       containsNonASCII,
       useLocalMachineOEMCodePage,
       unknownCharacterFallbackConversion,
       out nonStandardEncodingUsed );
    }

    /// <summary>
    /// LanguageEncoding clear gives the machine OEM page or OEM 437, depending on
    /// useLocalMachineOEMCodePage. The flag set, with UnicodeOnNonASCIIOnly off or with non-ASCII
    /// text, gives UTF-8 and reports a non-standard encoding; otherwise it gives the machine OEM
    /// page. Example: flag set, UnicodeOnNonASCIIOnly on and the name a.txt yield OEM with
    /// nonStandardEncodingUsed false, so the writers clear the flag.
    /// </summary>
    public Encoding GetEffectiveTextEncoding( ZipGeneralBitFlags generalBitFlags,
     bool unicodeOnNonASCIIOnly,
     bool containsNonASCII,
     bool useLocalMachineOEMCodePage,
     byte unknownCharacterFallbackConversion,
     out bool nonStandardEncodingUsed )
    {
      Encoding encoding;

      if( ( generalBitFlags & ZipGeneralBitFlags.LanguageEncoding ) == 0 )
      {
        if( useLocalMachineOEMCodePage == true )
        {
          encoding = Xceed.Utils.Strings.Encoding.OEMEncoding;
        }

        else
        {
          encoding = OEM437Encoding.OEM437;
        }

        nonStandardEncodingUsed = false;
      }
      // UnicodeOnNonASCIIOnly is false and LanguageEncoding is True, OR
      // UnicodeOnNonASCIIOnly is true, but the string contains non-ascii characters
      // and LanguageEncoding is True, OR
      else if( unicodeOnNonASCIIOnly == false ||
       ( unicodeOnNonASCIIOnly == true && containsNonASCII == true ) )
      {
        encoding = Encoding.UTF8;

        nonStandardEncodingUsed = true;
      }
      // UnicodeOnNonASCIIOnly is true, but the string does not contain non-ascii characters,
      // so LanguageEncoding should be false
      else
      {
        encoding = Xceed.Utils.Strings.Encoding.OEMEncoding;

        nonStandardEncodingUsed = false;
      }

      // The fallback byte is applied only when the chosen encoding is an OEM437Encoding, and it is
      // set on the returned object itself.
      OEM437Encoding oem437Encoding = encoding as OEM437Encoding;
      if( oem437Encoding != null )
      {
        oem437Encoding.UnknownCharacterFallbackConversion = unknownCharacterFallbackConversion;
      }

      return encoding;
    }

    /// <summary>
    /// Cached platform separator used by the constructor and the filename conversions.
    /// </summary>
    private static readonly string DirectorySeparatorString = Xceed.Utils.Paths.Path.DirectorySeparatorString;

    /// <summary>
    /// Scratch state for one header read or write: the decoded and encoded name and comment,
    /// whether either has non-ASCII characters, and a comment CRC. The stream-based writers borrow
    /// it from TransientDataCache; the other paths create a new one.
    /// </summary>
    public class TransientData
    {
      public string Filename;
      public byte[] RawFileName;
      public byte[] RawFileComment;
      public bool FileNameContainsNonASCII;
      public bool FileCommentContainsNonASCII;
      public char[] FileNameArray;
      public char[] FileCommentArray;
      /// <summary>
      /// Compared by ReadCentralHeader with the CRC of RawFileComment; 0 skips the check.
      /// </summary>
      public uint FileCommentCrc32;

      /// <summary>
      /// A non-ASCII character in either the name or the comment counts, so both share one encoding
      /// decision.
      /// </summary>
      public bool ContainsNonASCII()
      {
        return FileNameContainsNonASCII || FileCommentContainsNonASCII;
      }
    }

    /// <summary>
    /// Layout of m_flags: bits 0-7 hold the fallback byte, 0x100 the OEM page, 0x200 Unicode only
    /// for non-ASCII, 0x400 the Zip64 extra, 0x800 streaming, 0x1000 changeable dates, 0x2000 a
    /// known header size, 0x4000 a creation date, 0x8000 an access date, and 0x10000 the unsafe
    /// method versions.
    /// </summary>
    private const uint MaskKnowsHeaderSize = 0x00002000;

    private const uint MaskCanChangeDates = 0x00001000; // def = true
    private const uint MaskStreaming = 0x00000800;

    private const uint MaskHasZip64ExtraHeader = 0x00000400;
    private const uint MaskUnicodeOnNonASCIIOnly = 0x00000200;
    private const uint MaskUseLocalMachineOEMCodePageForFilenames = 0x00000100;
    private const uint MaskUnknownCharacterFallback = 0x000000FF;

    private const uint MaskHasLastAccessDateTime = 0x00008000;
    private const uint MaskHasCreationDateTime = 0x00004000;
    private const uint MaskUseUnsafeCompressionMethodVersions = 0x00010000;

    // '?'
    private const byte DefaultUnknownCharacterFallback = 0x3F;

    /// <summary>
    /// Defaults for new items; WriteLocalHeader recomputes VersionNeeded, and in some cases
    /// VersionMadeBy, on every write.
    /// </summary>
    private ZipVersionField m_versionMadeBy = ZipVersionField.VerZip64;
    private ZipVersionField m_versionNeeded = ZipVersionField.VerRecent;
    /// <summary>
    /// New items default to a data descriptor, so the local header carries zero sizes and
    /// CurrentFooterSize is 16 until the flags change.
    /// </summary>
    private ZipGeneralBitFlags m_generalBitFlags = ZipGeneralBitFlags.DescriptorHeader;
    private ZipCompressionMethod m_compressionMethod;
    private CompressionLevel m_compressionLevel = CompressionLevel.Normal;
    private uint m_crc32;
    private ulong m_compressedSize;
    private ulong m_uncompressedSize;
    private ZipInternalFlags m_internalFileAttribs;
    private ZipDOSAttributes m_externalFileAttribs;
    private DateTime m_lastModifiedDateTime = DateTime.MinValue;
    private DateTime m_lastAccessedDateTime = DateTime.MinValue;
    private DateTime m_creationDateTime = DateTime.MinValue;
    private uint m_diskNumberStart;
    private ulong m_localHeaderOffset;
    private string m_fileName = String.Empty;
    private string m_fileComment = String.Empty;
    /// <summary>
    /// Raw DOS date word from the last central header read or set through OriginalEncryptionKey; it
    /// stays null until then.
    /// </summary>
    private ushort? m_originalLastModFileTime;
    private ExtraHeaderList m_extraHeaders;
    private uint m_localFooterDisk;

    private EncryptionMethod m_encryptionMethod = Zip.EncryptionMethod.Compatible;
    private int m_encryptionStrength = 256;
    private short m_encryptionVendorVersion = 2;

    // if ( ( m_flags & MaskCanChangeDates ) != 0 )
    // indicates if a reading event can set the Last Modified, Created and LastAccessed DateTime of the header once
    // it is completly read.
    // if ( ( m_flags & MaskStreaming ) != 0 )
    // indicates if the structure is being compared against a read structure of the same file, or if it is beeing copied
    // off of the same structure (to change filename, compression method, etc.)
    private uint m_flags;
  }
}
