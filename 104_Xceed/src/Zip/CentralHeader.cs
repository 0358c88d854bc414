/*
 * Holds one central directory record of a zip archive. ReadFromStream fills the fields from a
 * reader positioned just after the record's signature. The properties turn the raw flag, date and
 * attribute fields into .NET types and back. WriteToStream writes the record back, signature
 * first, into a buffer that then goes to a ZipStream. File names are kept with the platform
 * directory separator and one added leading separator, and the write path undoes both. The m_
 * fields are public, so any code that sets them directly must keep each length field consistent
 * with its string.
 */
using System;
using System.IO;
using Xceed.Compression;
using Xceed.Utils;
using Xceed.Utils.Strings;

namespace Xceed.Zip
{
  internal sealed class CentralHeader
  {
    /// <summary>
    /// Written first by WriteToStream but not read by ReadFromStream, so the caller must consume it
    /// before calling ReadFromStream.
    /// </summary>
    public const uint Signature = 0x02014B50;

    /// <summary>
    /// Leaves every field at its initializer: empty file name and comment, date field 33, time 0,
    /// zero sizes and CRC, and enum fields at their zero value.
    /// </summary>
    public CentralHeader()
    {
    }

    public ZipVersionField VersionNeeded
    {
      get
      {
        return this.m_versionNeeded;
      }
    }

    public ZipVersionField VersionMadeBy
    {
      get
      {
        return this.m_versionMadeBy;
      }
    }

    public ZipGeneralBitFlags GeneralBitFlags
    {
      get
      {
        return this.m_generalBitFlags;
      }
    }

    /// <summary>
    /// Write-only; sets or clears just the Encrypted bit and leaves the other flag bits untouched.
    /// </summary>
    public bool Encrypted
    {
      set
      {
        if( value )
          this.m_generalBitFlags |= ZipGeneralBitFlags.Encrypted;
        else
          this.m_generalBitFlags &= ~( ZipGeneralBitFlags.Encrypted );
      }
    }

    public bool HasDescriptorHeader
    {
      set
      {
        if( value )
          this.m_generalBitFlags |= ZipGeneralBitFlags.DescriptorHeader;
        else
          this.m_generalBitFlags &= ~( ZipGeneralBitFlags.DescriptorHeader );
      }
    }

    public CompressionLevel CompressionLevel
    {
      get
      {
        // Stored wins over any level bits: a stored entry reports NoCompression whatever the flags
        // hold.
        if( this.m_compressionMethod == ZipCompressionMethod.Stored )
          return CompressionLevel.NoCompression;

        // Keeps only the bits covered by LowestCompLevel and maps them; when none of the three
        // listed patterns match, including when no bit is set, the level is Normal.
        ZipGeneralBitFlags compressionFlag = this.m_generalBitFlags & ZipGeneralBitFlags.LowestCompLevel;
        switch( compressionFlag )
        {
          case ZipGeneralBitFlags.LowestCompLevel:
          {
            return CompressionLevel.Lowest;
          }
          case ZipGeneralBitFlags.LowCompLevel:
          {
            return CompressionLevel.Lowest;
          }
          case ZipGeneralBitFlags.MaxCompLevel:
          {
            return CompressionLevel.Highest;
          }
          default:
          {
            return CompressionLevel.Normal;
          }
        }
      }
      set
      {
        //clear the two compression level bits
        this.m_generalBitFlags &= ~( ZipGeneralBitFlags.LowCompLevel | ZipGeneralBitFlags.MaxCompLevel );

        // Relies on the numeric order of CompressionLevel. Highest sets MaxCompLevel. Values from
        // Normal up to just below Highest set nothing, which the getter reads back as Normal.
        // Values from Lowest to below Normal set LowCompLevel. Values above NoCompression but
        // below Lowest set LowestCompLevel. Anything else switches the method to Stored and leaves
        // the flag bits alone.
        if( value == CompressionLevel.Highest )
        {
          this.m_generalBitFlags |= ZipGeneralBitFlags.MaxCompLevel;
        }
        else if( ( value < CompressionLevel.Highest ) && ( value >= CompressionLevel.Normal ) )
        {
        }
        else if( ( value < CompressionLevel.Normal ) && ( value >= CompressionLevel.Lowest ) )
        {
          this.m_generalBitFlags |= ZipGeneralBitFlags.LowCompLevel;
        }
        else if( value > CompressionLevel.NoCompression )
        {
          this.m_generalBitFlags |= ZipGeneralBitFlags.LowestCompLevel;
        }
        else
        {
          // The level bits stay cleared, and the getter then reports NoCompression because the
          // method is Stored.
          this.CompressionMethod = CompressionMethod.Stored;
        }
      }
    }

    public CompressionMethod CompressionMethod
    {
      get
      {
        // Plain casts in both directions with no range check, so any method number read from an
        // archive passes through unchanged.
        return ( CompressionMethod )this.m_compressionMethod;
      }
      set
      {
        this.m_compressionMethod = ( ZipCompressionMethod )value;
      }
    }

    public DateTime LastModifiedDateTime
    {
      get
      {
        try
        {
          return Dates.FromDosDateTime( this.m_lastModFileDate, this.m_lastModFileTime );
        }
        catch
        {
          // The stored DOS date and time could not be converted, so both fields are overwritten
          // with the defaults (date 33, time 0) and that value is returned; the header keeps the
          // fallback, and a later WriteToStream writes it.
          this.m_lastModFileDate = 33;
          this.m_lastModFileTime = 0;
          return Dates.FromDosDateTime( this.m_lastModFileDate, this.m_lastModFileTime );
        }
      }
      set
      {
        // Converts into both raw DOS fields; OriginalLastModifiedTime still holds the time as
        // read.
        Dates.ToDosDateTime( value, out this.m_lastModFileDate, out this.m_lastModFileTime );
      }
    }

    /// <summary>
    /// Both accessors always throw NotSupportedException, as do those of LastAccessDateTime; this
    /// record keeps neither time.
    /// </summary>
    public DateTime CreationDateTime
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public DateTime LastAccessDateTime
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    /// <summary>
    /// The CRC and the two sizes are plain 32-bit pass-throughs, written unchanged by
    /// WriteToStream.
    /// </summary>
    public uint Crc32
    {
      get
      {
        return this.m_CRC32;
      }
      set
      {
        this.m_CRC32 = value;
      }
    }

    public uint CompressedSize
    {
      get
      {
        return this.m_compressedSize;
      }
      set
      {
        this.m_compressedSize = value;
      }
    }

    public uint UncompressedSize
    {
      get
      {
        return this.m_uncompressedSize;
      }
      set
      {
        this.m_uncompressedSize = value;
      }
    }

    /// <summary>
    /// Write-only; toggles only the TextFile bit of the internal attributes.
    /// </summary>
    public bool IsTextFile
    {
      set
      {
        if( value )
          this.m_internalFileAttribs |= ZipInternalFlags.TextFile;
        else
          this.m_internalFileAttribs &= ~( ZipInternalFlags.TextFile );
      }
    }

    /// <summary>
    /// Reads and toggles only the Directory bit of the external attributes; ReadFromStream also
    /// sets it when a name ends with the separator.
    /// </summary>
    public bool IsFolder
    {
      get
      {
        return ( ( this.m_externalFileAttribs & ZipDOSAttributes.Directory ) != 0 );
      }
      set
      {
        if( value )
          this.m_externalFileAttribs |= ZipDOSAttributes.Directory;
        else
          this.m_externalFileAttribs &= ~( ZipDOSAttributes.Directory );
      }
    }

    public FileAttributes FileAttributes
    {
      get
      {
        // Maps six DOS attribute bits to their FileAttributes counterparts, starting from
        // FileAttributes.Normal; any other bits in m_externalFileAttribs are not reported.
        FileAttributes fileAttributes = FileAttributes.Normal;

        if( ( this.m_externalFileAttribs & ZipDOSAttributes.ReadOnly ) != 0 )
          fileAttributes |= FileAttributes.ReadOnly;
        if( ( this.m_externalFileAttribs & ZipDOSAttributes.Hidden ) != 0 )
          fileAttributes |= FileAttributes.Hidden;
        if( ( this.m_externalFileAttribs & ZipDOSAttributes.System ) != 0 )
          fileAttributes |= FileAttributes.System;
        if( ( this.m_externalFileAttribs & ZipDOSAttributes.Directory ) != 0 )
          fileAttributes |= FileAttributes.Directory;
        if( ( this.m_externalFileAttribs & ZipDOSAttributes.Archive ) != 0 )
          fileAttributes |= FileAttributes.Archive;
        if( ( this.m_externalFileAttribs & ZipDOSAttributes.Compressed ) != 0 )
          fileAttributes |= FileAttributes.Compressed;

        return fileAttributes;
      }
      set
      {
        // Builds the new bits from the same six flags; other FileAttributes values, such as
        // Temporary, have no counterpart here and are dropped.
        ZipDOSAttributes fileAttributes = ZipDOSAttributes.Normal;

        if( ( value & FileAttributes.ReadOnly ) != 0 )
          fileAttributes |= ZipDOSAttributes.ReadOnly;
        if( ( value & FileAttributes.Hidden ) != 0 )
          fileAttributes |= ZipDOSAttributes.Hidden;
        if( ( value & FileAttributes.System ) != 0 )
          fileAttributes |= ZipDOSAttributes.System;
        if( ( value & FileAttributes.Directory ) != 0 )
          fileAttributes |= ZipDOSAttributes.Directory;
        if( ( value & FileAttributes.Archive ) != 0 )
          fileAttributes |= ZipDOSAttributes.Archive;
        if( ( value & FileAttributes.Compressed ) != 0 )
          fileAttributes |= ZipDOSAttributes.Compressed;

        // Keeps the upper 16 bits of the external attributes and clears the lower 16 before ORing
        // in the new bits. For example, an upper word of 0x1234 survives, while every previous
        // lower bit is replaced.
        this.m_externalFileAttribs &= ( ZipDOSAttributes )0xFFFF0000;
        this.m_externalFileAttribs |= fileAttributes;
      }
    }

    public string FileName
    {
      get
      {
        return this.m_fileName;
      }
      set
      {
        if( value.Length > 65535 )
          throw new ArgumentException( "The file name can not exceed 65535 characters." );

        // The checked cast cannot overflow after the test above; the stored length is the
        // character count of the name, including any leading separator.
        this.m_filenameLength = checked( ( ushort )value.Length );
        this.m_fileName = value;
      }
    }

    public string FileComment
    {
      get
      {
        return this.m_fileComment;
      }
      set
      {
        if( value.Length > 65535 )
          throw new ArgumentException( "The file comment can not exceed 65535 characters." );

        // The limit is tested on characters, but the stored length is the byte count in
        // Encoding.Default, the same encoding WriteToStream uses for the comment bytes; if that
        // count exceeds 65535 the checked cast throws OverflowException.
        this.m_fileCommentLength = checked( ( ushort )System.Text.Encoding.Default.GetByteCount( value ) );
        this.m_fileComment = value;
      }
    }

    /// <summary>
    /// Disk number and offset of this entry's local header, copied verbatim to and from the record.
    /// </summary>
    public ushort LocalHeaderDisk
    {
      get
      {
        return this.m_diskNumberStart;
      }
      set
      {
        this.m_diskNumberStart = value;
      }
    }

    public uint LocalHeaderOffset
    {
      get
      {
        return this.m_localHeaderOffset;
      }
      set
      {
        this.m_localHeaderOffset = value;
      }
    }

    /// <summary>
    /// Current raw DOS time, which changes through LastModifiedDateTime's setter or its fallback.
    /// </summary>
    public ushort LastModifiedTime
    {
      get
      {
        return this.m_lastModFileTime;
      }
    }

    /// <summary>
    /// The DOS time as ReadFromStream found it, unaffected by later changes to m_lastModFileTime;
    /// it stays 0 if nothing was read.
    /// </summary>
    public ushort OriginalLastModifiedTime
    {
      get
      {
        return this.m_originalLastModFileTime;
      }
    }

    /// <summary>
    /// Reads the fixed fields in record order, little-endian as BinaryReader reads them, then the
    /// name, extra field and comment. A short read of any variable part throws
    /// EndOfStreamException, and a zero-length name throws InvalidZipStructureException.
    /// </summary>
    public void ReadFromStream( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      this.m_versionMadeBy = ( ZipVersionField )reader.ReadUInt16();
      this.m_versionNeeded = ( ZipVersionField )reader.ReadUInt16();
      this.m_generalBitFlags = ( ZipGeneralBitFlags )reader.ReadUInt16();
      this.m_compressionMethod = ( ZipCompressionMethod )reader.ReadUInt16();
      this.m_lastModFileTime = reader.ReadUInt16();
      this.m_lastModFileDate = reader.ReadUInt16();
      this.m_CRC32 = reader.ReadUInt32();
      this.m_compressedSize = reader.ReadUInt32();
      this.m_uncompressedSize = reader.ReadUInt32();
      this.m_filenameLength = reader.ReadUInt16();
      this.m_extraFieldLength = reader.ReadUInt16();
      this.m_fileCommentLength = reader.ReadUInt16();
      this.m_diskNumberStart = reader.ReadUInt16();
      this.m_internalFileAttribs = ( ZipInternalFlags )reader.ReadUInt16();
      this.m_externalFileAttribs = ( ZipDOSAttributes )reader.ReadUInt32();
      this.m_localHeaderOffset = reader.ReadUInt32();

      if( this.m_filenameLength > 0 )
      {
        byte [] b = reader.ReadBytes( ( int )this.m_filenameLength );
        if( b.Length != this.m_filenameLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." );

        // Names are decoded with the OEM encoding and use '/' in the archive; here '/' becomes the
        // platform separator.
        this.m_fileName = Encoding.OEMEncoding.GetString( b, 0, b.Length ).Replace( '/', Path.DirectorySeparatorChar );

        // Every name gets one leading separator, and a name that already had one gets separator
        // plus '.' in front. With '\' as the separator, 'dir/a.txt' becomes '\dir\a.txt' and
        // '/a.txt' becomes '\.\a.txt'. WriteToStream strips only the first character back off.
        if( !this.m_fileName.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
          this.m_fileName = Path.DirectorySeparatorChar.ToString() + this.m_fileName;
        else
          this.m_fileName = Path.DirectorySeparatorChar.ToString() + "." + this.m_fileName;

        // The length now counts the characters of the rewritten name, prefix included, not the
        // bytes read.
        this.m_filenameLength = checked( ( ushort )this.m_fileName.Length );

        // A trailing separator marks a folder, which sets the Directory bit in the external
        // attributes read above.
        if( this.m_fileName.EndsWith( Path.DirectorySeparatorChar.ToString() ) )
          this.IsFolder = true;
      }
      else
      {
        throw new InvalidZipStructureException( "A 0-length filename was found in a central header of the zip file." );
      }

      if( this.m_extraFieldLength > 0 )
      {
        // Kept as raw bytes; WriteToStream does not write them back.
        this.m_extraField = reader.ReadBytes( ( int )this.m_extraFieldLength );
        if( this.m_extraField.Length != this.m_extraFieldLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." );
      }

      if( this.m_fileCommentLength > 0 )
      {
        byte [] b = reader.ReadBytes( ( int )this.m_fileCommentLength );
        if( b.Length != this.m_fileCommentLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a central header from a zip file." );

        // The comment uses Encoding.Default rather than the name's OEM encoding; FileComment's
        // setter counts bytes in the same encoding.
        this.m_fileComment = System.Text.Encoding.Default.GetString( b, 0, b.Length );
      }

      // Taken last so OriginalLastModifiedTime keeps the archive's time even after
      // LastModifiedDateTime changes the field.
      this.m_originalLastModFileTime = this.m_lastModFileTime;
    }

    /// <summary>
    /// Writes the record and sets size to its byte count: 46 fixed bytes plus name and comment, so
    /// the name 'a.txt' with no comment gives 51. Returns stream.Position minus size, which is the
    /// record's start offset provided WriteNoBreak advances Position by the bytes written.
    /// </summary>
    public long WriteToStream( ZipStream stream, out int size )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      string fileName = this.m_fileName;
      ushort filenameLength = this.m_filenameLength;

      // Removes the leading separator added on read and recomputes the length from the shortened
      // name; a name without that prefix keeps the length already in m_filenameLength.
      if( fileName.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
      {
        fileName = fileName.Substring( 1 );
        filenameLength = checked( ( ushort )fileName.Length );
      }

      // Zeroing the length means the record written never carries extra-field data, even if one
      // was read.
      this.m_extraFieldLength = 0;

      // We are prewriting the header in a MemoryStream because the entire header is needed
      // before it is written to the final stream.
      MemoryStream headerStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( headerStream );

      try
      {
        // Field order and widths match ReadFromStream, preceded by the signature.
        writer.Write( CentralHeader.Signature );
        writer.Write( ( ushort )this.m_versionMadeBy );
        writer.Write( ( ushort )this.m_versionNeeded );
        writer.Write( ( ushort )this.m_generalBitFlags );
        writer.Write( ( ushort )this.m_compressionMethod );
        writer.Write( this.m_lastModFileTime );
        writer.Write( this.m_lastModFileDate );
        writer.Write( this.m_CRC32 );
        writer.Write( this.m_compressedSize );
        writer.Write( this.m_uncompressedSize );
        writer.Write( filenameLength );
        writer.Write( this.m_extraFieldLength );
        writer.Write( this.m_fileCommentLength );
        writer.Write( this.m_diskNumberStart );
        writer.Write( ( ushort )this.m_internalFileAttribs );
        writer.Write( ( uint )this.m_externalFileAttribs );
        writer.Write( this.m_localHeaderOffset );

        // Separators go back to '/' and the name is encoded with the same OEM encoding used on
        // read.
        if( filenameLength > 0 )
          writer.Write( Encoding.OEMEncoding.GetBytes( fileName.Replace( Path.DirectorySeparatorChar, '/' ) ) );

        if( this.m_extraFieldLength > 0 )
          writer.Write( this.m_extraField );

        if( this.m_fileCommentLength > 0 )
          writer.Write( System.Text.Encoding.Default.GetBytes( this.m_fileComment ) );
      }
      finally
      {
        // Closing the writer also closes headerStream; MemoryStream.ToArray still works on a closed
        // stream.
        writer.Close();
      }

      byte [] buffer = headerStream.ToArray();

      size = buffer.Length;
      // The whole record goes out in one WriteNoBreak call, only after it is fully built.
      stream.WriteNoBreak( buffer, 0, size );

      return ( stream.Position - size );
    }

    /// <summary>
    /// Returns false as soon as any of these differ: version needed, the flag bits within mask
    /// 0x1FFF, method, last-modified date and time, or normalized name. CRC and sizes are not
    /// compared. Both readers normalize names the same way, so equal archive names compare equal.
    /// Reading LastModifiedDateTime here can reset an unconvertible date to the fallback.
    /// </summary>
    public bool IsSameAsLocalHeader( LocalHeader localHeader )
    {
      if( localHeader == null )
        throw new ArgumentNullException( "localHeader" );

      if( (
            ( this.VersionNeeded != localHeader.VersionNeeded ) // same VersionNeeded
            || ( ( ( ushort )this.GeneralBitFlags & 0x1FFF )
            != ( ( ushort )localHeader.GeneralBitFlags & 0x1FFF ) )
            || ( this.CompressionMethod != localHeader.CompressionMethod ) // same Algorithm
            || ( this.LastModifiedDateTime != localHeader.LastModifiedDate ) // same Date/Time
            || ( this.FileName != localHeader.FileName )// same name
          ) )
        return false;

      return true;
    }

    /// <summary>
    /// Raw fields in record order, used directly by ReadFromStream and WriteToStream; each length
    /// field must match the string or bytes it describes.
    /// </summary>
    public ZipVersionField m_versionMadeBy;
    public ZipVersionField m_versionNeeded;
    public ZipGeneralBitFlags m_generalBitFlags;
    public ZipCompressionMethod m_compressionMethod;
    public ushort m_lastModFileTime = 0;
    /// <summary>
    /// Date 33 and time 0 are the same defaults the date getter restores when conversion fails.
    /// </summary>
    public ushort m_lastModFileDate = 33;
    public uint m_CRC32 = 0;
    public uint m_compressedSize = 0;
    public uint m_uncompressedSize = 0;
    public ushort m_filenameLength = 0;
    public ushort m_extraFieldLength = 0;
    public ushort m_fileCommentLength = 0;
    public ushort m_diskNumberStart = 0;
    public ZipInternalFlags m_internalFileAttribs;
    public ZipDOSAttributes m_externalFileAttribs;
    public uint m_localHeaderOffset;

    private string m_fileName = ""; // variable Length (specified in m_filenameLength)
    private byte [] m_extraField = null; // variable Length (specified in m_extraFieldLength)
    private string m_fileComment = ""; // variable Length (specified in m_fileCommentLength)

    /// <summary>
    /// Set only at the end of ReadFromStream.
    /// </summary>
    private ushort m_originalLastModFileTime;
  }
}
