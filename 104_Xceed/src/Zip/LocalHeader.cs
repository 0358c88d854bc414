/*
 * Represents one local header of a zip archive, read by the constructor from a reader positioned
 * just after the signature. Its read path rewrites the name exactly as the central header does, so
 * CentralHeader.IsSameAsLocalHeader can compare the two directly. The properties expose the raw
 * fields as .NET types and are mostly read-only. WriteToStream reverses the name rewriting and
 * emits signature, fixed fields, name and extra field, returning the start offset. ForceFileName
 * and HasDescriptorHeader are the only members besides the public fields that change the header.
 */
using System;
using System.IO;
using Xceed.Compression;
using Xceed.Utils;
using Xceed.Utils.Strings;

namespace Xceed.Zip
{
  internal sealed class LocalHeader
  {
    public const uint Signature = 0x04034B50;

    /// <summary>
    /// ReadFromStream, called by the only constructor, replaces every one of these initializers;
    /// m_extraField stays null when the extra-field length is zero.
    /// </summary>
    public ZipVersionField m_versionNeeded = ZipVersionField.VerRecent;
    public ZipGeneralBitFlags m_generalBitFlags = ZipGeneralBitFlags.DescriptorHeader;
    public ZipCompressionMethod m_compressionMethod = ZipCompressionMethod.Deflated;
    public ushort m_lastModFileTime = 0;
    public ushort m_lastModFileDate = 33;
    public uint m_CRC32 = 0;
    public uint m_compressedSize = 0;
    public uint m_uncompressedSize = 0;
    public ushort m_filenameLength = 0;
    public ushort m_extraFieldLength = 0;

    private string m_fileName = string.Empty; // variable Length (specified in m_filenameLength)
    private byte [] m_extraField = null; // variable Length (specified in m_extraFieldLength)

    /// <summary>
    /// Throws on a null reader, short data or an empty name, as ReadFromStream does, so a half-read
    /// instance is never returned.
    /// </summary>
    public LocalHeader( BinaryReader reader )
    {
      this.ReadFromStream( reader );
    }

    public ZipVersionField VersionNeeded
    {
      get
      {
        return this.m_versionNeeded;
      }
    }

    public ZipGeneralBitFlags GeneralBitFlags
    {
      get
      {
        return this.m_generalBitFlags;
      }
    }

    public CompressionLevel CompressionLevel
    {
      get
      {
        // Same mapping as CentralHeader.CompressionLevel: Stored means NoCompression; otherwise
        // the level bits choose the level, and no match means Normal.
        if( this.m_compressionMethod == ZipCompressionMethod.Stored )
          return CompressionLevel.NoCompression;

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
    }

    public CompressionMethod CompressionMethod
    {
      get
      {
        return ( CompressionMethod )this.m_compressionMethod;
      }
    }

    public DateTime LastModifiedDate
    {
      get
      {
        try
        {
          return Dates.FromDosDateTime( this.m_lastModFileDate, this.m_lastModFileTime );
        }
        catch
        {
          // On a date that cannot be converted, both raw fields are reset to the defaults (33, 0)
          // and the fallback is returned; the header keeps the fallback, and WriteToStream writes
          // it.
          this.m_lastModFileDate = 33;
          this.m_lastModFileTime = 0;
          return Dates.FromDosDateTime( this.m_lastModFileDate, this.m_lastModFileTime );
        }
      }
    }

    public uint Crc32
    {
      get
      {
        return this.m_CRC32;
      }
    }

    public uint CompressedSize
    {
      get
      {
        return this.m_compressedSize;
      }
    }

    public uint UncompressedSize
    {
      get
      {
        return this.m_uncompressedSize;
      }
    }

    public string FileName
    {
      get
      {
        return this.m_fileName;
      }
    }

    /// <summary>
    /// Write-only; toggles just the DescriptorHeader flag, which the next WriteToStream writes out.
    /// </summary>
    public bool HasDescriptorHeader
    {
      set
      {
        if( value )
          this.m_generalBitFlags |= ZipGeneralBitFlags.DescriptorHeader;
        else
          this.m_generalBitFlags &= ~ZipGeneralBitFlags.DescriptorHeader;
      }
    }

    /// <summary>
    /// Reads the 26 bytes of fixed fields that follow the signature, then the name and extra field.
    /// A short variable part throws EndOfStreamException, and an empty name throws
    /// InvalidZipStructureException.
    /// </summary>
    public void ReadFromStream( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "stream" );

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

      if( this.m_filenameLength > 0 )
      {
        byte [] b = reader.ReadBytes( ( int )this.m_filenameLength );
        if( b.Length != this.m_filenameLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a local header from a zip file." );

        // Same rewriting as CentralHeader.ReadFromStream: '/' becomes the separator, and one
        // leading separator is added, or separator plus '.' when one was already present.
        this.m_fileName = Encoding.OEMEncoding.GetString( b, 0, b.Length ).Replace( '/', Path.DirectorySeparatorChar );

        if( !this.m_fileName.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
          this.m_fileName = Path.DirectorySeparatorChar.ToString() + this.m_fileName;
        else
          this.m_fileName = Path.DirectorySeparatorChar.ToString() + "." + this.m_fileName;

        // The length becomes the character count of the rewritten name.
        this.m_filenameLength = checked( ( ushort )this.m_fileName.Length );
      }
      else
      {
        throw new InvalidZipStructureException( "A 0-length filename was found in a local header of the zip file." );
      }

      if( this.m_extraFieldLength > 0 )
      {
        // Unlike in the central header, the extra field read here is written back by
        // WriteToStream.
        this.m_extraField = reader.ReadBytes( ( int )this.m_extraFieldLength );
        if( this.m_extraField.Length != this.m_extraFieldLength )
          throw new EndOfStreamException( "Unexpected end of stream while reading a local header from a zip file." );
      }
    }

    /// <summary>
    /// The record is 30 fixed bytes plus name and extra field, so 'a.txt' with no extra field is 35
    /// bytes. Returns stream.Position minus that count, the start offset provided WriteNoBreak
    /// advances Position by the bytes written.
    /// </summary>
    public long WriteToStream( ZipStream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      string fileName = this.m_fileName;
      ushort filenameLength = this.m_filenameLength;

      // Drops the leading separator added on read before writing.
      if( fileName.StartsWith( Path.DirectorySeparatorChar.ToString() ) )
      {
        fileName = fileName.Substring( 1 );
        filenameLength = checked( ( ushort )fileName.Length );
      }

      // We are prewriting the header in a MemoryStream because the entire header is needed
      // before it is written to the final stream.
      MemoryStream headerStream = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( headerStream );

      try
      {
        writer.Write( LocalHeader.Signature );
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

        // Written with '/' and the OEM encoding, matching the read path.
        if( filenameLength > 0 )
          writer.Write( Encoding.OEMEncoding.GetBytes( fileName.Replace( Path.DirectorySeparatorChar, '/' ) ) );

        if( this.m_extraFieldLength > 0 )
          writer.Write( this.m_extraField );
      }
      finally
      {
        writer.Close();
      }

      byte [] buffer = headerStream.ToArray();
      stream.WriteNoBreak( buffer, 0, buffer.Length );
      return ( stream.Position - buffer.Length );
    }

    /// <summary>
    /// Only m_fileName changes here. WriteToStream recomputes the written length from the name when
    /// the name begins with the directory separator; otherwise it writes the length already in
    /// m_filenameLength.
    /// </summary>
    public void ForceFileName( string fileName )
    {
      this.m_fileName = fileName;
    }
  }
}
