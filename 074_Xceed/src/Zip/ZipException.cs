using System;

using Xceed.FileSystem;

namespace Xceed.Zip
{
  /// <summary>
  /// Base of the exceptions about a zip file; ZipFile is the (last part of the) zip file concerned.
  /// </summary>
  public class ZipException : FileSystemException
  {
    public ZipException( string message )
      : this( message, null, null )
    {
    }

    public ZipException( string message, AbstractFile zipFile )
      : this( message, zipFile, null )
    {
    }

    public ZipException( string message, AbstractFile zipFile, Exception inner )
      : base( message, null, inner )
    {
      m_zipFile = zipFile;
    }

    public AbstractFile ZipFile
    {
      get
      {
        return m_zipFile;
      }
      set
      {
        m_zipFile = value;
      }
    }

    private AbstractFile m_zipFile;
  }

  /// <summary>
  /// The zip file does not have the structure of a zip file (missing or corrupt headers).
  /// </summary>
  public class InvalidZipStructureException : ZipException
  {
    public InvalidZipStructureException( string message )
      : base( message )
    {
    }

    public InvalidZipStructureException( string message, AbstractFile zipFile )
      : base( message, zipFile )
    {
    }

    public InvalidZipStructureException( string message, AbstractFile zipFile, Exception inner )
      : base( message, zipFile, inner )
    {
    }
  }

  /// <summary>
  /// An encrypted item could not be decrypted with the password given.
  /// </summary>
  public class InvalidDecryptionPasswordException : ZipException
  {
    private const string DefaultMessage = "The decryption password is invalid.";

    public InvalidDecryptionPasswordException( string message, AbstractFile zipFile )
      : base( message, zipFile )
    {
    }

    public InvalidDecryptionPasswordException( AbstractFile zipFile, Exception inner )
      : base( DefaultMessage, zipFile, inner )
    {
    }
  }

  /// <summary>
  /// Asks for a part of a split or spanned zip file. Action tells whether to go on with ZipFile
  /// (which a handler may replace) or to fail; a handler may also change the split size for the
  /// parts still to write.
  /// </summary>
  public class DiskRequiredEventArgs : FileSystemEventArgs
  {
    public DiskRequiredEventArgs( DiskRequiredReason reason, AbstractFile zipFile, int diskNumber, long splitSize, DiskRequiredAction action )
    {
      m_reason = reason;
      m_zipFile = zipFile;
      m_diskNumber = diskNumber;
      m_splitSize = splitSize;
      m_action = action;
    }

    public DiskRequiredReason Reason
    {
      get
      {
        return m_reason;
      }
    }

    /// <summary>
    /// One-based number of the part required.
    /// </summary>
    public int DiskNumber
    {
      get
      {
        return m_diskNumber;
      }
    }

    public AbstractFile ZipFile
    {
      get
      {
        return m_zipFile;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "ZipFile" );

        m_zipFile = value;
      }
    }

    public long SplitSize
    {
      get
      {
        return m_splitSize;
      }
      set
      {
        if( ( value != 0 ) && ( value < 65536 ) )
          throw new ArgumentOutOfRangeException( "SplitSize", "The split size cannot be smaller than 64k bytes." );

        m_splitSize = value;
      }
    }

    public DiskRequiredAction Action
    {
      get
      {
        return m_action;
      }
      set
      {
        m_action = value;
      }
    }

    private DiskRequiredReason m_reason;
    private AbstractFile m_zipFile;
    private int m_diskNumber;
    private long m_splitSize;
    private DiskRequiredAction m_action;
  }

  /// <summary>
  /// Compression settings pushed on the operation option stack for the items written.
  /// </summary>
  public class CompressionOptions
  {
    public CompressionOptions()
    {
    }

    public CompressionOptions( Xceed.Compression.CompressionMethod compressionMethod, Xceed.Compression.CompressionLevel compressionLevel )
    {
      m_compressionMethod = compressionMethod;
      m_compressionLevel = compressionLevel;
    }

    public Xceed.Compression.CompressionMethod CompressionMethod
    {
      get { return m_compressionMethod; }
      set { m_compressionMethod = value; }
    }

    public Xceed.Compression.CompressionLevel CompressionLevel
    {
      get { return m_compressionLevel; }
      set { m_compressionLevel = value; }
    }

    public Xceed.Compression.DeflateImplementation? DeflateImplementation
    {
      get { return m_deflateImplementation; }
      set { m_deflateImplementation = value; }
    }

    private Xceed.Compression.CompressionMethod m_compressionMethod = Xceed.Compression.CompressionMethod.Deflated;
    private Xceed.Compression.CompressionLevel m_compressionLevel = Xceed.Compression.CompressionLevel.Normal;
    private Xceed.Compression.DeflateImplementation? m_deflateImplementation;
  }

  /// <summary>
  /// Decompression settings pushed on the operation option stack for the items read.
  /// </summary>
  public class DecompressionOptions
  {
    public DecompressionOptions()
    {
    }

    public Xceed.Compression.DeflateImplementation? DeflateImplementation
    {
      get { return m_deflateImplementation; }
      set { m_deflateImplementation = value; }
    }

    private Xceed.Compression.DeflateImplementation? m_deflateImplementation;
  }

  /// <summary>
  /// Keeps released compressors and decompressors for reuse.
  /// </summary>
  internal class CompressionCache : Xceed.Compression.IObjectCache<Xceed.Compression.Compressor>, Xceed.Compression.IObjectCache<Xceed.Compression.Decompressor>
  {
    public CompressionCache()
    {
    }

    public Xceed.Compression.Compressor AcquireObject( Predicate<Xceed.Compression.Compressor> match )
    {
      return CompressionCache.Acquire( m_compressors, match );
    }

    public void ReleaseObject( Xceed.Compression.Compressor obj )
    {
      CompressionCache.Release( m_compressors, obj );
    }

    public Xceed.Compression.Decompressor AcquireObject( Predicate<Xceed.Compression.Decompressor> match )
    {
      return CompressionCache.Acquire( m_decompressors, match );
    }

    public void ReleaseObject( Xceed.Compression.Decompressor obj )
    {
      CompressionCache.Release( m_decompressors, obj );
    }

    private static T Acquire<T>( System.Collections.Generic.List<T> list, Predicate<T> match ) where T : class
    {
      lock( list )
      {
        int index = ( match == null ) ? ( list.Count - 1 ) : list.FindLastIndex( match );

        if( index < 0 )
          return null;

        T obj = list[ index ];
        list.RemoveAt( index );
        return obj;
      }
    }

    private static void Release<T>( System.Collections.Generic.List<T> list, T obj ) where T : class
    {
      if( obj == null )
        return;

      lock( list )
      {
        if( list.Count < MaxCachedObjects )
          list.Add( obj );
      }
    }

    private const int MaxCachedObjects = 8;

    private System.Collections.Generic.List<Xceed.Compression.Compressor> m_compressors = new System.Collections.Generic.List<Xceed.Compression.Compressor>();
    private System.Collections.Generic.List<Xceed.Compression.Decompressor> m_decompressors = new System.Collections.Generic.List<Xceed.Compression.Decompressor>();
  }
}
