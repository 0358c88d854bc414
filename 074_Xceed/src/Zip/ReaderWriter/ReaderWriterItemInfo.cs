using System;
using Xceed.Compression;

namespace Xceed.Zip
{
  /// <summary>
  /// The headers of one item as ZipReader and ZipWriter read and write them in sequence: the
  /// item header model without a storage.
  /// </summary>
  internal class ReaderWriterItemInfo : ItemHeader
  {
    /// <summary>
    /// An item to be read; extraHeaders (may be null) receives the extra headers read.
    /// </summary>
    public ReaderWriterItemInfo( ExtraHeaderList extraHeaders )
      : base( string.Empty, extraHeaders )
    {
      // Read in sequence: the local header is the only source of the item's values.
      this.Streaming = true;
    }

    /// <summary>
    /// An item to be written from the caller's local header.
    /// </summary>
    public ReaderWriterItemInfo( ZipItemLocalHeader localHeader )
      : base( ItemHeader.FixFilename( localHeader.FileName ) )
    {
      this.CompressionMethod = ( ZipCompressionMethod )localHeader.CompressionMethod;
      this.CompressionLevel = localHeader.CompressionLevel;
    }

    /// <summary>
    /// The extra headers the streaming reader and writer know.
    /// </summary>
    public static ExtraHeaderList AvailableExtraHeaders
    {
      get
      {
        return ZipHandler.AvailableExtraHeaders;
      }
    }
  }

  /// <summary>
  /// The local header of an item read or written in sequence by ZipReader and ZipWriter. The file
  /// name uses '/' and has no leading separator; a name ending with '/' is a folder.
  /// </summary>
  public class ZipItemLocalHeader
  {
    public ZipItemLocalHeader( string fileName )
      : this( fileName, CompressionMethod.Deflated, CompressionLevel.Normal )
    {
    }

    public ZipItemLocalHeader( string fileName, CompressionMethod compressionMethod, CompressionLevel compressionLevel )
      : this( fileName, compressionMethod, compressionLevel, EncryptionMethod.Compatible, string.Empty )
    {
    }

    public ZipItemLocalHeader( string fileName, CompressionMethod compressionMethod, CompressionLevel compressionLevel, EncryptionMethod encryptionMethod, string encryptionPassword )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );

      m_fileName = fileName;
      m_isFolder = fileName.EndsWith( "/" ) || fileName.EndsWith( "\\" );
      m_compressionMethod = compressionMethod;
      m_compressionLevel = compressionLevel;
      m_encryptionMethod = encryptionMethod;
      m_encryptionPassword = ( encryptionPassword == null ) ? string.Empty : encryptionPassword;
      m_comment = string.Empty;
      m_lastWriteDateTime = DateTime.Now;
    }

    internal ZipItemLocalHeader( ReaderWriterItemInfo itemInfo )
    {
      this.Initialize( itemInfo );
    }

    internal void Initialize( ReaderWriterItemInfo itemInfo )
    {
      if( itemInfo == null )
        throw new ArgumentNullException( "itemInfo" );

      m_fileName = ItemHeader.UnfixFilename( itemInfo.FileName );
      m_isFolder = itemInfo.IsFolder;
      m_comment = ( itemInfo.FileComment == null ) ? string.Empty : itemInfo.FileComment;
      m_compressionMethod = ( CompressionMethod )itemInfo.CompressionMethod;
      m_compressionLevel = itemInfo.CompressionLevel;
      m_encryptionMethod = itemInfo.Encrypted ? itemInfo.EncryptionMethod : EncryptionMethod.Compatible;
      m_encrypted = itemInfo.Encrypted;
      m_encryptionPassword = string.Empty;
      m_lastWriteDateTime = itemInfo.LastModifiedDateTime;
      m_uncompressedSize = itemInfo.HasDescriptorHeader ? ( long? )null : itemInfo.UncompressedSize;
    }

    public ZipItemLocalHeader Clone()
    {
      return ( ZipItemLocalHeader )this.MemberwiseClone();
    }

    public string FileName
    {
      get { return m_fileName; }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "FileName" );

        m_fileName = value;
        m_isFolder = value.EndsWith( "/" ) || value.EndsWith( "\\" );
      }
    }

    public string Comment
    {
      get { return m_comment; }
      set { m_comment = ( value == null ) ? string.Empty : value; }
    }

    public CompressionMethod CompressionMethod
    {
      get { return m_compressionMethod; }
      set { m_compressionMethod = value; }
    }

    public CompressionLevel CompressionLevel
    {
      get { return m_compressionLevel; }
      set { m_compressionLevel = value; }
    }

    public EncryptionMethod EncryptionMethod
    {
      get { return m_encryptionMethod; }
      set { m_encryptionMethod = value; }
    }

    /// <summary>
    /// The password to encrypt the item with when writing (empty: not encrypted); when reading,
    /// the password the reader uses for it.
    /// </summary>
    public string EncryptionPassword
    {
      get { return m_encryptionPassword; }
      set { m_encryptionPassword = ( value == null ) ? string.Empty : value; }
    }

    /// <summary>
    /// True for an item read that is encrypted.
    /// </summary>
    public bool Encrypted
    {
      get { return m_encrypted; }
    }

    public DateTime LastWriteDateTime
    {
      get { return m_lastWriteDateTime; }
      set { m_lastWriteDateTime = value; }
    }

    public bool IsFolder
    {
      get { return m_isFolder; }
    }

    /// <summary>
    /// The size of the item's data when known (null otherwise, e.g. for an item read whose sizes
    /// follow its data).
    /// </summary>
    public long? UncompressedSize
    {
      get { return m_uncompressedSize; }
      set { m_uncompressedSize = value; }
    }

    private string m_fileName;
    private string m_comment;
    private CompressionMethod m_compressionMethod;
    private CompressionLevel m_compressionLevel;
    private EncryptionMethod m_encryptionMethod;
    private string m_encryptionPassword;
    private bool m_encrypted;
    private DateTime m_lastWriteDateTime;
    private bool m_isFolder;
    private long? m_uncompressedSize;
  }

  /// <summary>
  /// The end of central directory values as ZipReader reads them and ZipWriter writes them (the
  /// comment with its length).
  /// </summary>
  public class ZipEndHeader
  {
    public ZipEndHeader()
    {
      m_zipComment = string.Empty;
    }

    public ZipEndHeader( string zipComment )
    {
      m_zipComment = ( zipComment == null ) ? string.Empty : zipComment;
      m_zipCommentLength = ( ushort )System.Text.Encoding.Default.GetByteCount( m_zipComment );
    }

    public string ZipComment
    {
      get { return m_zipComment; }
    }

    public long m_centralDirOffset;
    public ulong m_centralDirSize;
    public uint m_centralDiskNumber;
    public uint m_currentDiskNumber;
    public long m_currentOffset;
    public ulong m_nbCentralHeaders;
    public ulong m_nbCentralOnCurrDisk;
    public uint m_zip64EndHeaderDisk;
    public long m_zip64EndHeaderOffset;
    public string m_zipComment;
    public ushort m_zipCommentLength;
  }
}
