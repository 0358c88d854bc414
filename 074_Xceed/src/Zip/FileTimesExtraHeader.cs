using System;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;

namespace Xceed.Zip
{
  /// <summary>
  /// Layout: 4 reserved bytes, then maps made of a 2-byte tag, a 2-byte size and data. Tag 1 holds
  /// three 8-byte FILETIME values: modified, accessed and created.
  /// </summary>
  internal class FileTimesExtraHeader : ExtraHeader
  {
    public const short FileTimesSignature = 10;
    private const ushort FileTimesTag = 1;

    public FileTimesExtraHeader()
      : base( FileTimesSignature )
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

      // We expect at least four bytes in size (the reserved field).
      if( size < 4 )
        throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

      // position is relative to offset and starts past the reserved bytes.
      int position = 4;

      while( position < size )
      {
        // The next two bytes are the map tag.
        if( position + 4 > size )
          throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

        ushort tag = BitConverter.ToUInt16( data, offset + position );
        ushort mapSize = BitConverter.ToUInt16( data, offset + position + 2 );
        position += 4;

        if( ( tag == 0 ) && ( mapSize == 0 ) && ( ( size - position ) == 24 ) )
        {
          //some zip files (created with pkzip) don't have the FileTimesTag at the beginning,
          //but the rest of the header follows the usual structure
          tag = FileTimesTag;
          mapSize = (ushort)( size - position );
        }

        // Every map, unknown ones included, must fit inside the field. Unknown maps are skipped
        // using mapSize.
        if( position + mapSize > size )
          throw new InvalidZipStructureException( "The FileTimes extra header's reported size is too small." );

        if( tag == FileTimesTag ) //found the first entry which we are interested in
        {
          if( mapSize < 24 ) //we must have at least 24 bytes for this map (three 8 bytes values)
            throw new InvalidZipStructureException( "The FileTimes extra header contains an invalid map size." );

          // Dates are applied only from the central copy. A local copy is checked for structure
          // but otherwise ignored.
          if( fromCentralHeader )
          {
            bool noError = true;

            // Each date is converted separately because FromFileTime throws on out-of-range
            // values, so one bad value leaves the others set.
            try { header.LastModifiedDateTime = DateTime.FromFileTime( BitConverter.ToInt64( data, offset + position ) ); }
            catch { noError = false; }

            try { header.LastAccessedDateTime = DateTime.FromFileTime( BitConverter.ToInt64( data, offset + position + 8 ) ); }
            catch { noError = false; }

            try { header.CreationDateTime = DateTime.FromFileTime( BitConverter.ToInt64( data, offset + position + 16 ) ); }
            catch { noError = false; }

            if( noError )//all dates were correct
              header.CanChangeDates = false; //prevent any chance to override file time
          }

          // A tag 1 map longer than 24 bytes is skipped whole, and a later tag 1 map would
          // overwrite these dates.
          position += mapSize;
        }
        else
          position += mapSize;
      }

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );
      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // Written only in the central header; for the local header nothing is written and 0 is
      // returned.
      if( forCentralHeader )
      {
        writer.Write( Signature );

        writer.Write( (ushort)32 ); //data size

        //WriteFileTimes
        writer.Write( (uint)0 ); //reserved
        writer.Write( FileTimesTag ); //map tag

        writer.Write( (ushort)24 ); //map size

        long time = header.LastModifiedDateTime.ToFileTime();
        writer.Write( time );

        // An unset time falls back to the modification time, so all three slots hold a real value.
        if( header.LastAccessedDateTime == DateTime.MinValue )
          writer.Write( time ); //writes LastModifiedDateTime instead...
        else
          writer.Write( header.LastAccessedDateTime.ToFileTime() );

        if( header.CreationDateTime == DateTime.MinValue )
          writer.Write( time ); //writes LastModifiedDateTime instead...
        else
          writer.Write( header.CreationDateTime.ToFileTime() );

        // 4 bytes of signature and size, then 32 data bytes: 4 reserved, 2 tag, 2 size and 24 for
        // the three times.
        return ( 4 + 32 );
      }
      else
        return 0;
    }
  }
}
