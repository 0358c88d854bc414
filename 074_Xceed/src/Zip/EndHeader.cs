using System;
using System.IO;
using System.Text;

namespace Xceed.Zip
{
  /// <summary>
  /// The end of central directory record, with the Zip64 end record and its locator when the
  /// archive needs them (counts, sizes, offsets or disk numbers beyond the 16/32-bit fields).
  /// </summary>
  internal class EndHeader
  {
    public const uint EndSignature = 0x06054b50;
    public const uint Zip64EndSignature = 0x06064b50;
    public const uint Zip64EndLocatorSignature = 0x07064b50;

    /// <summary>
    /// Size of the Zip64 end record after its signature and size field.
    /// </summary>
    private const ulong Zip64EndHeaderRecordSize = 44;

    /// <summary>
    /// A header not written yet: its disk number is unknown (uint.MaxValue) until it is.
    /// </summary>
    public EndHeader()
    {
      m_zipComment = string.Empty;
      m_diskNumber = uint.MaxValue;
    }

    /// <summary>
    /// A copy of another header; an empty one when copy is null.
    /// </summary>
    public EndHeader( EndHeader copy )
      : this()
    {
      if( copy != null )
      {
        m_diskNumber = copy.m_diskNumber;
        m_centralDiskNumber = copy.m_centralDiskNumber;
        m_centralHeadersCurrentDisk = copy.m_centralHeadersCurrentDisk;
        m_centralHeadersTotal = copy.m_centralHeadersTotal;
        m_centralDirectorySize = copy.m_centralDirectorySize;
        m_centralDirectoryOffset = copy.m_centralDirectoryOffset;
        m_offset = copy.m_offset;
        m_zipComment = copy.m_zipComment;
        m_zip64Format = copy.m_zip64Format;
        m_zip64EndHeaderDiskNumber = copy.m_zip64EndHeaderDiskNumber;
        m_zip64EndHeaderOffset = copy.m_zip64EndHeaderOffset;
      }
    }

    /// <summary>
    /// Reads the end record; the reader stands just after its signature.
    /// </summary>
    public EndHeader( BinaryReader reader )
      : this()
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      m_offset = reader.BaseStream.Position - 4;
      m_diskNumber = 0;

      ushort diskNumber = reader.ReadUInt16();
      ushort centralDiskNumber = reader.ReadUInt16();
      ushort centralHeadersCurrentDisk = reader.ReadUInt16();
      ushort centralHeadersTotal = reader.ReadUInt16();
      uint centralDirectorySize = reader.ReadUInt32();
      uint centralDirectoryOffset = reader.ReadUInt32();
      ushort commentLength = reader.ReadUInt16();

      m_diskNumber = diskNumber;
      m_centralDiskNumber = centralDiskNumber;
      m_centralHeadersCurrentDisk = centralHeadersCurrentDisk;
      m_centralHeadersTotal = centralHeadersTotal;
      m_centralDirectorySize = centralDirectorySize;
      m_centralDirectoryOffset = centralDirectoryOffset;

      if( commentLength > 0 )
      {
        byte[] rawComment = reader.ReadBytes( commentLength );
        m_zipComment = EndHeader.CommentEncoding.GetString( rawComment, 0, rawComment.Length );
      }

      // Any saturated field announces the Zip64 records.
      m_zip64Format = ( diskNumber == ushort.MaxValue )
        || ( centralDiskNumber == ushort.MaxValue )
        || ( centralHeadersCurrentDisk == ushort.MaxValue )
        || ( centralHeadersTotal == ushort.MaxValue )
        || ( centralDirectorySize == uint.MaxValue )
        || ( centralDirectoryOffset == uint.MaxValue );
    }

    #region Properties

    public uint DiskNumber
    {
      get { return m_diskNumber; }
      set { m_diskNumber = value; }
    }

    public uint CentralDiskNumber
    {
      get { return m_centralDiskNumber; }
      set { m_centralDiskNumber = value; }
    }

    public ulong CentralHeadersCurrentDisk
    {
      get { return m_centralHeadersCurrentDisk; }
      set { m_centralHeadersCurrentDisk = value; }
    }

    public ulong CentralHeadersTotal
    {
      get { return m_centralHeadersTotal; }
      set { m_centralHeadersTotal = value; }
    }

    public ulong CentralDirectorySize
    {
      get { return m_centralDirectorySize; }
      set { m_centralDirectorySize = value; }
    }

    public long CentralDirectoryOffset
    {
      get { return m_centralDirectoryOffset; }
      set { m_centralDirectoryOffset = value; }
    }

    /// <summary>
    /// Position of the end record in its disk.
    /// </summary>
    public long Offset
    {
      get { return m_offset; }
      set { m_offset = value; }
    }

    public string ZipComment
    {
      get { return m_zipComment; }
      set { m_zipComment = ( value == null ) ? string.Empty : value; }
    }

    /// <summary>
    /// True when the archive was read with the Zip64 records, or when a value no longer fits the
    /// end record.
    /// </summary>
    public bool Zip64Format
    {
      get
      {
        return m_zip64Format
          || ( m_diskNumber >= ushort.MaxValue )
          || ( m_centralDiskNumber >= ushort.MaxValue )
          || ( m_centralHeadersCurrentDisk >= ushort.MaxValue )
          || ( m_centralHeadersTotal >= ushort.MaxValue )
          || ( m_centralDirectorySize >= uint.MaxValue )
          || ( m_centralDirectoryOffset >= uint.MaxValue );
      }
      set
      {
        m_zip64Format = value;
      }
    }

    public uint Zip64EndHeaderDiskNumber
    {
      get { return m_zip64EndHeaderDiskNumber; }
      set { m_zip64EndHeaderDiskNumber = value; }
    }

    public long Zip64EndHeaderOffset
    {
      get { return m_zip64EndHeaderOffset; }
      set { m_zip64EndHeaderOffset = value; }
    }

    #endregion

    #region Reading

    /// <summary>
    /// Reads the Zip64 end locator; the reader stands just after its signature. An invalid
    /// locator turns the Zip64 format off.
    /// </summary>
    public void ReadZip64EndLocator( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      m_zip64EndHeaderDiskNumber = reader.ReadUInt32();
      ulong offset = reader.ReadUInt64();
      uint totalDisks = reader.ReadUInt32();

      if( ( offset > long.MaxValue ) || ( totalDisks == 0 ) || ( m_zip64EndHeaderDiskNumber >= totalDisks ) )
      {
        m_zip64Format = false;
        return;
      }

      m_zip64EndHeaderOffset = ( long )offset;
      m_zip64Format = true;
    }

    /// <summary>
    /// Reads the Zip64 end record; the reader stands just after its signature. Its values replace
    /// the saturated ones of the end record.
    /// </summary>
    public void ReadZip64EndHeader( BinaryReader reader )
    {
      if( reader == null )
        throw new ArgumentNullException( "reader" );

      ulong recordSize = reader.ReadUInt64();

      if( recordSize < Zip64EndHeaderRecordSize )
        throw new InvalidZipStructureException( "The Zip64 end header is too small." );

      reader.ReadUInt16(); // version made by
      reader.ReadUInt16(); // version needed

      m_diskNumber = reader.ReadUInt32();
      m_centralDiskNumber = reader.ReadUInt32();
      m_centralHeadersCurrentDisk = reader.ReadUInt64();
      m_centralHeadersTotal = reader.ReadUInt64();
      m_centralDirectorySize = reader.ReadUInt64();

      ulong centralDirectoryOffset = reader.ReadUInt64();

      if( centralDirectoryOffset > long.MaxValue )
        throw new InvalidZipStructureException( "The Zip64 end header holds an invalid central directory offset." );

      m_centralDirectoryOffset = ( long )centralDirectoryOffset;
    }

    #endregion

    #region Writing

    /// <summary>
    /// Writes the Zip64 end record then its locator (which points at the record through
    /// Zip64EndHeaderDiskNumber and Zip64EndHeaderOffset).
    /// </summary>
    public void WriteZip64EndHeader( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      MemoryStream mem = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( mem );

      writer.Write( Zip64EndSignature );
      writer.Write( Zip64EndHeaderRecordSize );
      writer.Write( ( ushort )ZipVersionField.VerZip64 );
      writer.Write( ( ushort )ZipVersionField.VerZip64 );
      writer.Write( m_diskNumber );
      writer.Write( m_centralDiskNumber );
      writer.Write( m_centralHeadersCurrentDisk );
      writer.Write( m_centralHeadersTotal );
      writer.Write( m_centralDirectorySize );
      writer.Write( ( ulong )m_centralDirectoryOffset );

      writer.Write( Zip64EndLocatorSignature );
      writer.Write( m_zip64EndHeaderDiskNumber );
      writer.Write( ( ulong )m_zip64EndHeaderOffset );
      writer.Write( m_diskNumber + 1 );
      writer.Flush();

      EndHeader.WriteNoBreak( stream, mem );
    }

    /// <summary>
    /// Writes the end record; values that do not fit are saturated (the Zip64 records hold them).
    /// </summary>
    public void WriteToStream( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      byte[] rawComment = EndHeader.CommentEncoding.GetBytes( m_zipComment );

      if( rawComment.Length > ushort.MaxValue )
        throw new ZipException( "The zip comment is too long." );

      bool zip64 = this.Zip64Format;

      MemoryStream mem = new MemoryStream();
      BinaryWriter writer = new BinaryWriter( mem );

      writer.Write( EndSignature );
      writer.Write( EndHeader.Saturate16( m_diskNumber, zip64 ) );
      writer.Write( EndHeader.Saturate16( m_centralDiskNumber, zip64 ) );
      writer.Write( EndHeader.Saturate16( m_centralHeadersCurrentDisk, zip64 ) );
      writer.Write( EndHeader.Saturate16( m_centralHeadersTotal, zip64 ) );
      writer.Write( EndHeader.Saturate32( m_centralDirectorySize, zip64 ) );
      writer.Write( EndHeader.Saturate32( ( ulong )m_centralDirectoryOffset, zip64 ) );
      writer.Write( ( ushort )rawComment.Length );
      writer.Write( rawComment );
      writer.Flush();

      EndHeader.WriteNoBreak( stream, mem );
    }

    #endregion

    #region Private Methods

    private static Encoding CommentEncoding
    {
      get
      {
        return Xceed.Utils.Strings.Encoding.OEMEncoding;
      }
    }

    /// <summary>
    /// The records are kept on one disk of a spanned archive.
    /// </summary>
    private static void WriteNoBreak( Stream stream, MemoryStream mem )
    {
      byte[] buffer = mem.GetBuffer();
      int length = ( int )mem.Length;

      Xceed.Utils.Storage.ISpannedStream spannedStream = Xceed.Utils.Streams.PassThroughStream.Find<Xceed.Utils.Storage.ISpannedStream>( stream );

      if( spannedStream != null )
        spannedStream.WriteNoBreak( stream, buffer, 0, length );
      else
        stream.Write( buffer, 0, length );
    }

    /// <summary>
    /// In the Zip64 format the 16-bit counts of a value that does not fit hold 0xFFFF.
    /// </summary>
    private static ushort Saturate16( ulong value, bool zip64 )
    {
      if( value >= ushort.MaxValue )
        return ushort.MaxValue;

      return ( ushort )value;
    }

    private static uint Saturate32( ulong value, bool zip64 )
    {
      if( value >= uint.MaxValue )
        return uint.MaxValue;

      return ( uint )value;
    }

    #endregion

    #region Fields

    private uint m_diskNumber;
    private uint m_centralDiskNumber;
    private ulong m_centralHeadersCurrentDisk;
    private ulong m_centralHeadersTotal;
    private ulong m_centralDirectorySize;
    private long m_centralDirectoryOffset;
    private long m_offset;
    private string m_zipComment;
    private bool m_zip64Format;
    private uint m_zip64EndHeaderDiskNumber;
    private long m_zip64EndHeaderOffset;

    #endregion
  }
}
