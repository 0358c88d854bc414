using System;
using System.IO;
using System.Text;
using Xceed.FileSystem;
using Xceed.Utils.Storage;

namespace Xceed.Tar
{
  /// <summary>
  /// One tar entry: its 512-byte ustar header (name, mode, owner, size, time, type), followed by its
  /// data padded to whole blocks. GNU long names ('L') and pax headers ('x', 'g') before an entry
  /// are read as part of its header. An all-zero block is an empty item (IsEmpty).
  /// </summary>
  internal class TarStorageItem : StorageItem
  {
    public TarStorageItem()
    {
    }

    public TarStorageItem( string fullName )
    {
      m_fullName = fullName;
    }

    /// <summary>
    /// The name in the form of the storage handlers: a leading separator, the platform's separator
    /// between parts, a trailing one for a folder.
    /// </summary>
    public override string FullName
    {
      get
      {
        return m_fullName;
      }
      set
      {
        m_fullName = value;
      }
    }

    public bool IsFolder
    {
      get
      {
        return ( m_fullName != null ) && m_fullName.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString );
      }
    }

    public bool IsEmpty
    {
      get
      {
        return m_isEmpty;
      }
    }

    public long Size
    {
      get
      {
        return m_size;
      }
      set
      {
        m_size = value;
      }
    }

    /// <summary>
    /// Local time; DateTime.MinValue when the header gives none.
    /// </summary>
    public DateTime LastModifiedDateTime
    {
      get
      {
        return m_lastModified;
      }
      set
      {
        m_lastModified = value;
      }
    }

    public int Permissions
    {
      get
      {
        return m_permissions;
      }
      set
      {
        m_permissions = value;
      }
    }

    public int UserID
    {
      get
      {
        return m_userID;
      }
      set
      {
        m_userID = value;
      }
    }

    public string UserName
    {
      get
      {
        return m_userName;
      }
      set
      {
        m_userName = value;
      }
    }

    public int GroupID
    {
      get
      {
        return m_groupID;
      }
      set
      {
        m_groupID = value;
      }
    }

    public string GroupName
    {
      get
      {
        return m_groupName;
      }
      set
      {
        m_groupName = value;
      }
    }

    /// <summary>
    /// Number of blocks the data takes (the last one padded).
    /// </summary>
    public long DataBlockCount
    {
      get
      {
        return ( m_size + TarStorageHandler.BlockSize - 1 ) / TarStorageHandler.BlockSize;
      }
    }

    /// <summary>
    /// Reads the header (with the long-name and pax blocks in front of it); returns its size, 0 at
    /// the end of the stream.
    /// </summary>
    public override long ReadHeader( ReadItemsSession session, Stream source )
    {
      long headerSize = 0;
      string longName = null;
      byte[] block = new byte[ TarStorageHandler.BlockSize ];

      while( true )
      {
        if( !TarStorageItem.ReadBlock( source, block ) )
          return 0;

        headerSize += block.Length;

        if( Array.TrueForAll( block, delegate( byte b ) { return b == 0; } ) )
        {
          m_isEmpty = true;
          return headerSize;
        }

        if( TarStorageItem.ParseNumber( block, 148, 8 ) != TarStorageItem.Checksum( block ) )
          throw new FileSystemIOException( "The tar header at offset " + ( this.Location.Offset + headerSize - block.Length ) + " is corrupted (bad checksum)." );

        char type = ( char )block[ 156 ];
        long size = TarStorageItem.ParseNumber( block, 124, 12 );

        if( ( type == 'L' ) || ( type == 'x' ) || ( type == 'g' ) )
        {
          // The entry's data is the long name or the pax records; the real header follows it.
          byte[] data = new byte[ ( ( size + block.Length - 1 ) / block.Length ) * block.Length ];

          if( !TarStorageItem.ReadBlock( source, data ) )
            return 0;

          headerSize += data.Length;

          if( type == 'L' )
            longName = TarStorageItem.ParseString( data, 0, ( int )size );
          else if( type == 'x' )
            longName = TarStorageItem.ParsePaxPath( data, ( int )size ) ?? longName;

          continue;
        }

        string name = longName;

        if( name == null )
        {
          name = TarStorageItem.ParseString( block, 0, 100 );
          string prefix = ( Encoding.ASCII.GetString( block, 257, 5 ) == "ustar" ) ? TarStorageItem.ParseString( block, 345, 155 ) : string.Empty;

          if( prefix.Length > 0 )
            name = prefix + "/" + name;
        }

        bool isFolder = ( type == '5' ) || name.EndsWith( "/" );

        if( isFolder && !name.EndsWith( "/" ) )
          name += "/";

        m_fullName = Xceed.Utils.Paths.Path.DirectorySeparatorString + name.TrimStart( '/' ).Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar );
        m_permissions = ( int )TarStorageItem.ParseNumber( block, 100, 8 );
        m_userID = ( int )TarStorageItem.ParseNumber( block, 108, 8 );
        m_groupID = ( int )TarStorageItem.ParseNumber( block, 116, 8 );
        // Only regular files carry data (links, devices and folders have none).
        m_size = ( isFolder || ( ( type != '0' ) && ( type != '\0' ) && ( type != '7' ) ) ) ? 0 : size;
        m_dataSize = isFolder ? 0 : size;

        long seconds = TarStorageItem.ParseNumber( block, 136, 12 );
        m_lastModified = ( seconds > 0 ) ? UnixEpoch.AddSeconds( seconds ).ToLocalTime() : DateTime.MinValue;
        m_userName = TarStorageItem.ParseString( block, 265, 32 );
        m_groupName = TarStorageItem.ParseString( block, 297, 32 );

        return headerSize;
      }
    }

    /// <summary>
    /// Moves past the data and its padding; returns the bytes they take.
    /// </summary>
    public override long SkipData( ReadItemsSession readItemsSession, Stream source )
    {
      long skipped = TarStorageHandler.BlockSize * ( ( m_dataSize + TarStorageHandler.BlockSize - 1 ) / TarStorageHandler.BlockSize );

      if( skipped > 0 )
        source.Seek( skipped, SeekOrigin.Current );

      return skipped;
    }

    /// <summary>
    /// Writes a ustar header; a name longer than 100 bytes is split into prefix and name.
    /// </summary>
    public override long WriteHeader( Stream dest )
    {
      byte[] block = new byte[ TarStorageHandler.BlockSize ];
      string name = m_fullName.TrimStart( Xceed.Utils.Paths.Path.DirectorySeparatorChar ).Replace( Xceed.Utils.Paths.Path.DirectorySeparatorChar, '/' );
      string prefix = string.Empty;

      if( Encoding.UTF8.GetByteCount( name ) > 100 )
      {
        int split = name.LastIndexOf( '/', Math.Min( name.Length - 2, 155 ) );

        if( ( split <= 0 ) || ( Encoding.UTF8.GetByteCount( name.Substring( split + 1 ) ) > 100 ) )
          throw new FileSystemIOException( "The name '" + name + "' is too long for a tar header." );

        prefix = name.Substring( 0, split );
        name = name.Substring( split + 1 );
      }

      TarStorageItem.WriteString( block, 0, 100, name );
      TarStorageItem.WriteNumber( block, 100, 8, m_permissions );
      TarStorageItem.WriteNumber( block, 108, 8, m_userID );
      TarStorageItem.WriteNumber( block, 116, 8, m_groupID );
      TarStorageItem.WriteNumber( block, 124, 12, this.IsFolder ? 0 : m_size );
      TarStorageItem.WriteNumber( block, 136, 12, ( m_lastModified == DateTime.MinValue ) ? 0 : ( long )( m_lastModified.ToUniversalTime() - UnixEpoch ).TotalSeconds );
      block[ 156 ] = ( byte )( this.IsFolder ? '5' : '0' );
      TarStorageItem.WriteString( block, 257, 6, "ustar" );
      block[ 263 ] = ( byte )'0';
      block[ 264 ] = ( byte )'0';
      TarStorageItem.WriteString( block, 265, 32, m_userName );
      TarStorageItem.WriteString( block, 297, 32, m_groupName );
      TarStorageItem.WriteString( block, 345, 155, prefix );
      TarStorageItem.WriteNumber( block, 148, 7, TarStorageItem.Checksum( block ) );

      dest.Write( block, 0, block.Length );
      return block.Length;
    }

    #region Private Methods

    private static bool ReadBlock( Stream source, byte[] block )
    {
      int read = 0;

      while( read < block.Length )
      {
        int count = source.Read( block, read, block.Length - read );

        if( count <= 0 )
          return false;

        read += count;
      }

      return true;
    }

    /// <summary>
    /// Sum of the header bytes, the checksum field counted as spaces.
    /// </summary>
    private static long Checksum( byte[] block )
    {
      long sum = 0;

      for( int i = 0; i < block.Length; i++ )
        sum += ( ( i >= 148 ) && ( i < 156 ) ) ? ( byte )' ' : block[ i ];

      return sum;
    }

    /// <summary>
    /// Octal digits ended by a space or NUL, or GNU base-256 when the first byte has its high bit.
    /// </summary>
    private static long ParseNumber( byte[] block, int offset, int length )
    {
      long value = 0;

      if( ( block[ offset ] & 0x80 ) != 0 )
      {
        value = block[ offset ] & 0x7F;

        for( int i = 1; i < length; i++ )
          value = ( value << 8 ) | block[ offset + i ];

        return value;
      }

      for( int i = 0; i < length; i++ )
      {
        byte b = block[ offset + i ];

        if( ( b == 0 ) || ( ( b == ( byte )' ' ) && ( value > 0 ) ) )
          break;

        if( ( b >= ( byte )'0' ) && ( b <= ( byte )'7' ) )
          value = ( value * 8 ) + ( b - ( byte )'0' );
      }

      return value;
    }

    private static string ParseString( byte[] block, int offset, int length )
    {
      int end = offset;

      while( ( end < offset + length ) && ( block[ end ] != 0 ) )
        end++;

      return Encoding.UTF8.GetString( block, offset, end - offset );
    }

    /// <summary>
    /// The "path" record of pax records ("length key=value\n").
    /// </summary>
    private static string ParsePaxPath( byte[] data, int size )
    {
      string path = null;
      int position = 0;

      while( position < size )
      {
        int space = Array.IndexOf( data, ( byte )' ', position, size - position );

        if( space < 0 )
          break;

        int length = int.Parse( Encoding.ASCII.GetString( data, position, space - position ) );

        if( length <= 0 )
          break;

        string record = Encoding.UTF8.GetString( data, space + 1, position + length - space - 2 );

        if( record.StartsWith( "path=" ) )
          path = record.Substring( 5 );

        position += length;
      }

      return path;
    }

    private static void WriteString( byte[] block, int offset, int length, string value )
    {
      if( value == null )
        return;

      byte[] bytes = Encoding.UTF8.GetBytes( value );
      Array.Copy( bytes, 0, block, offset, Math.Min( bytes.Length, length ) );
    }

    private static void WriteNumber( byte[] block, int offset, int length, long value )
    {
      TarStorageItem.WriteString( block, offset, length - 1, Convert.ToString( value, 8 ).PadLeft( length - 1, '0' ) );
    }

    #endregion

    private static readonly DateTime UnixEpoch = new DateTime( 1970, 1, 1, 0, 0, 0, DateTimeKind.Utc );

    private string m_fullName;
    private bool m_isEmpty;
    private long m_size;
    private long m_dataSize;
    private DateTime m_lastModified = DateTime.MinValue;
    private int m_permissions;
    private int m_userID;
    private string m_userName = string.Empty;
    private int m_groupID;
    private string m_groupName = string.Empty;
  }
}
