/*
 * Reads and writes an extended timestamp extra field. Its first byte is a flag set (1 modified, 2
 * accessed, 4 created), followed by one 4-byte Unix time for each flag whose time is present. Read
 * skips the modified time and fills the header's last-access and creation times only from the
 * local header, and only while they are still unset. Write always includes the modified time. The
 * local copy adds access and creation times when they are known, while the central copy carries
 * only the modified time even though its flags may announce the others.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Dates;

namespace Xceed.Zip
{
  internal class ExtendedTimeStampExtraHeader : ExtraHeader
  {
    public const short ExtendedTimeStampSignature = 21589;

    public ExtendedTimeStampExtraHeader()
      : base( ExtendedTimeStampSignature )
    {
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

      // Bit 0 - Tag Bit 1
      // Bit 1 - Tag Bit 2
      // Bit 2 - Tag Bit 3 

      if( size < 1 )
        throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

      // Example: a flag byte of 7 in the local header needs a size of 13, that is 1 flag byte plus
      // three 4-byte times in the order modified, accessed, created.
      bool isModTimePresent = ( data[ offset ] & 1 ) == 1;
      bool isAccessTimePresent = ( data[ offset ] & 2 ) == 2;
      bool isCreationTimePresent = ( data[ offset ] & 4 ) == 4;

      // Moves past the flag byte, so the checks below measure only the remaining time fields.
      offset++;
      size--;

      if( isModTimePresent )
      {
        if( size < 4 )
          throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

        //the field is useless, since it holds the GMT/UTC date/time, the DOS fields will hold local date/time
        offset += 4;
        size -= 4;
      }

      // The central copy written by Write holds only the modified time even when its flags
      // announce the others. Reading those times there would therefore fail the size check, so the
      // flags are ignored for central headers.
      if( isAccessTimePresent && !fromCentralHeader )
      {
        if( size < 4 )
          throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

        // A value already present on the header is kept; only DateTime.MinValue is replaced.
        if( header.LastAccessedDateTime == DateTime.MinValue )
          header.LastAccessedDateTime = Dates.FromUnixDateTime( BitConverter.ToUInt32( data, offset ) );

        offset += 4;
        size -= 4;
      }

      if( isCreationTimePresent && !fromCentralHeader )
      {
        if( size < 4 )
          throw new InvalidZipStructureException( "The Extended TimeStamp extra header's reported size is too small." );

        if( header.CreationDateTime == DateTime.MinValue )
          header.CreationDateTime = Dates.FromUnixDateTime( BitConverter.ToUInt32( data, offset ) );

        offset += 4;
        size -= 4;
      }

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      const byte ModificationDateTimeFlag = 1;
      const byte LastAccessDateTimeFlag = 2;
      const byte CreationDateTimeFlag = 4;

      writer.Write( Signature );

      if( forCentralHeader )
      {
        // The central data size is fixed at 5: the flag byte plus the modified time.
        writer.Write( (short)( 1 + 4) ); //data size

        byte flags = ( ModificationDateTimeFlag );
        // Flags are set the same way as in the local copy, though the access and creation times
        // themselves are not written here.
        if( header.HasLastAccessDateTime || ( ( header.LastAccessedDateTime != DateTime.MinValue ) ) )
          flags |= LastAccessDateTimeFlag;

        if( header.HasCreationDateTime || ( ( header.CreationDateTime != DateTime.MinValue ) ) )
          flags |= CreationDateTimeFlag;

        writer.Write( flags );

        writer.Write( Dates.ToUnixDateTime( header.LastModifiedDateTime ) );

        // Total bytes written: 4 for signature and size, 1 for the flags, 4 for the modified time.
        return 4 + 1 + 4;
      }
      else
      {
        byte flags = ( ModificationDateTimeFlag );
        // Grows by 4 for each optional time. With both access and creation known it reaches 13,
        // and the method returns 17.
        short dataSize = ( 1 + 4 ); //flags + modified date/time

        if( header.HasLastAccessDateTime || ( ( header.LastAccessedDateTime != DateTime.MinValue ) ) )
        {
          flags |= LastAccessDateTimeFlag;
          dataSize = (short)( dataSize + 4 ); //+ last access date/time
        }

        if( header.HasCreationDateTime || ( ( header.CreationDateTime != DateTime.MinValue ) ) )
        {
          flags |= CreationDateTimeFlag;
          dataSize = (short)( dataSize + 4 ); //+ creation date/time
        }

        writer.Write( dataSize ); //data size
        writer.Write( flags );
        writer.Write( Dates.ToUnixDateTime( header.LastModifiedDateTime ) );

        // Times are written in the same order as the flag bits, which is the order Read consumes
        // them in.
        if( ( flags & LastAccessDateTimeFlag ) == LastAccessDateTimeFlag )
          writer.Write( Dates.ToUnixDateTime( header.LastAccessedDateTime ) );

        if( ( flags & CreationDateTimeFlag ) == CreationDateTimeFlag )
          writer.Write( Dates.ToUnixDateTime( header.CreationDateTime ) );

        return (short)( dataSize + 4 );
      }
    }
  }
}
