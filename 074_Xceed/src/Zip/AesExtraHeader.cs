/*
 * Parses and writes the AES encryption extra field of a zip item. Read checks the field's version,
 * vendor and strength, then moves the real compression method, key strength and vendor version
 * onto the ItemHeader. Write rebuilds the same 7-byte payload from that header. No per-item data
 * is kept in fields, so CreateInstance hands back this same instance for every item.
 */
using System;
using System.IO;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;

namespace Xceed.Zip
{
  internal class AesExtraHeader : ExtraHeader
  {
    public const ushort AesSignature = 39169;
    public const short VendorVersion = 2;
    public const short VendorID = 17729; //'AE';

    public AesExtraHeader()
      : base( unchecked( (short)AesSignature ) )
    {
    }

    /// <summary>
    /// Overrides the base default of false.
    /// </summary>
    public override bool Volatile
    {
      get
      {
        return true;
      }
    }

    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      return this;
    }

    public override bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );
      if( offset < 0 || offset > data.Length )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset is out of range." );
      if( size < 0 || offset + size > data.Length )
        ThrowException.ThrowArgumentOutOfRangeException( "size", size, "The size is out of range." );

      // The payload is 7 bytes: version (2 bytes), vendor ID (2), strength (1) and real
      // compression method (2), read at offsets 0, 2, 4 and 5.
      if( size < 7 )
        throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

      short version = BitConverter.ToInt16( data, offset );
      short vendorId = BitConverter.ToInt16( data, offset + 2 );
      byte strength = data[ offset + 4 ];
      short realCompressionMethod = BitConverter.ToInt16( data, offset + 5 );

      // Versions 1 and 2 are both accepted; an unknown version or vendor is reported as
      // unsupported rather than as corrupt data.
      if( ( version != 1 ) && ( version != 2 ) )
        throw new FileSystemNotSupportedException( "Unknown AES extra header version.", null );
      if( vendorId != VendorID )
        throw new FileSystemNotSupportedException( "Unknown AES extra header vendor ID.", null );
      if( ( strength < 1 ) || ( strength > 3 ) )
        throw new InvalidZipStructureException( "The AES extra header contains an invalid strength value." );

      // Maps the strength code to a key length in bits: 1 gives 128, 2 gives 192 and 3 gives 256.
      int realEncryptionStrength = strength * 64 + 64;

      // The item's compression method is replaced by the one stored here, and the level is derived
      // from it afterwards, so these two steps must stay in this order.
      header.CompressionMethod = (ZipCompressionMethod)realCompressionMethod;
      header.CompressionLevel = ItemHeader.ToCompressionLevel( header.CompressionMethod, header.GeneralBitFlags );

      header.EncryptionMethod = EncryptionMethod.WinZipAes;
      header.EncryptionStrength = realEncryptionStrength;
      header.EncryptionVendorVersion = version;

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // Items that are not AES-encrypted get no field, and 0 bytes are reported.
      if( ( !header.Encrypted ) || ( header.EncryptionMethod != EncryptionMethod.WinZipAes ) )
        return 0;

      writer.Write( Signature ); //header
      writer.Write( (short)7 ); //data size
      writer.Write( (short)2 ); //version
      writer.Write( VendorID ); //vendor

      // This inverts the mapping in Read: 256 gives (256 - 64) / 64 = 3. A strength below 128, or
      // of 320 and above, falls outside 1 to 3 and throws.
      int strength = ( header.EncryptionStrength - 64 ) / 64;
      if( ( strength < 1 ) || ( strength > 3 ) )
        throw new FileSystemInternalException( "Unexpected encryption strength while writing AES extra header." );

      writer.Write( (byte)strength );
      writer.Write( (short)header.CompressionMethod ); //actual compression method

      // This is 4 bytes of signature and size plus the 7-byte payload; the version is always
      // written as 2.
      return 11;
    }
  }
}
