using System;
using System.IO;
using Xceed.FileSystem;

namespace Xceed.Utils.Streaming
{
  /// <summary>
  /// A read-only AbstractFile over a caller's stream (an upload source given as a Stream). Reading
  /// starts at the stream's current position; closing the read stream leaves the caller's stream
  /// open. It has no parent folder and cannot be created, deleted or written.
  /// </summary>
  internal class StreamFile : AbstractFile
  {
    public StreamFile( Stream stream, string name )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      if( name == null )
        throw new ArgumentNullException( "name" );

      m_stream = stream;
      m_name = name;
    }

    /// <summary>
    /// The size is what remains from the stream's current position, e.g. Length 100 and Position 30
    /// give 70, so it shrinks as the stream is read.
    /// </summary>
    protected override long DoSize
    {
      get
      {
        // -1: the size of a stream that cannot seek is unknown.
        return m_stream.CanSeek ? m_stream.Length - m_stream.Position : -1;
      }
    }

    protected override string DoName
    {
      get
      {
        return m_name;
      }
      set
      {
        throw new NotSupportedException( "A StreamFile cannot be renamed." );
      }
    }

    protected override string DoFullName
    {
      get
      {
        return m_name;
      }
    }

    protected override FileAttributes DoAttributes
    {
      get
      {
        return FileAttributes.Normal;
      }
      // Setting attributes or dates is silently ignored, unlike renaming, which throws.
      set
      {
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        return m_dateTime;
      }
      set
      {
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        return m_dateTime;
      }
      set
      {
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        return m_dateTime;
      }
      set
      {
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return null;
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return null;
      }
    }

    protected override bool DoExists
    {
      get
      {
        // The file always reports that it exists, and DoRefresh has nothing to reload.
        return true;
      }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      throw new NotSupportedException( "A StreamFile cannot be created." );
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      throw new NotSupportedException( "A StreamFile cannot be deleted." );
    }

    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      // Checked when opening rather than in the constructor, so a stream that cannot be read fails
      // only once a read is attempted.
      if( !m_stream.CanRead )
        throw new NotSupportedException( "The stream cannot be read." );

      return new Xceed.Utils.Streams.TransientStream( m_stream );
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      throw new NotSupportedException( "A StreamFile cannot be written." );
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      StreamFile file = target as StreamFile;

      // Two StreamFiles are the same only when they wrap the same stream instance; names are not
      // compared.
      return ( file != null ) && ( file.m_stream == m_stream );
    }

    protected override bool IsPathRooted( string path )
    {
      return false;
    }

    private Stream m_stream;
    private string m_name;
    /// <summary>
    /// Captured when the file is constructed; creation, last write and last access all report this
    /// one value.
    /// </summary>
    private DateTime m_dateTime = DateTime.Now;
  }
}
