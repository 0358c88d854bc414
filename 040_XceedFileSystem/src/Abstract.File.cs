/*
 * Defines the file half of an abstract file system: reading, writing, creating, copying and moving
 * a file. Subclasses supply the size, opening and creation. Each public operation wraps its work
 * in an event session built from the caller's events and user data. Errors pass through
 * PrepareException before they leave. A copy runs in three phases that share state through out
 * parameters: DoCopyToSetup opens both streams and the buffer, DoCopyToLoop moves the bytes, and
 * DoCopyToComplete cleans up or applies properties. DoCopyTo runs the three phases on the calling
 * thread, and FileMultiThreadItem runs them as separate steps of a threaded item.
 */
using System;
using System.IO;
using Xceed.FileSystem.Threading;


namespace Xceed.FileSystem
{
  public abstract class AbstractFile : FileSystemItem
  {
    #region CONSTANTS

    /// <summary>
    /// Share mode used when opening a copy source: other readers are allowed, writers are not.
    /// </summary>
    public const FileShare DefaultReadFileShare = FileShare.Read;
    /// <summary>
    /// Share mode used when writing: no other handle may open the file while it is being written.
    /// </summary>
    public const FileShare DefaultWriteFileShare = FileShare.None;

    #endregion

    #region PRIVATE FIELDS

    /// <summary>
    /// Shared by every AbstractFile, 65535 + 1 = 65536 bytes. It is the copy buffer size unless a
    /// destination overrides GetStreamBufferSize.
    /// </summary>
    static private int mg_defaultStreamBufferSize = (int)ushort.MaxValue + 1;  // (1 << 16);

    #endregion

    #region PUBLIC PROPERTIES

    public long Size
    {
      get
      {
        try
        {
          return this.DoSize;
        }
        catch( Exception e )
        {
          // When PrepareException returns true, the original exception is rethrown with its stack
          // intact. Otherwise e, which the call may have replaced, is thrown instead.
          if( AbstractFile.PrepareException( this, ref e ) )
            throw;

          throw e;
        }
      }
    }

    public static int DefaultStreamBufferSize
    {
      get
      {
        return AbstractFile.mg_defaultStreamBufferSize;
      }
      set
      {
        // Zero or a negative value would give an empty or invalid copy buffer, so it is rejected
        // and the previous size is kept.
        if( value <= 0 )
          throw new ArgumentException( "Buffer size value cannot be <= 0" );

        AbstractFile.mg_defaultStreamBufferSize = value;
      }
    }

    #endregion

    #region PUBLIC METHODS

    #region OpenRead Functions

    /// <summary>
    /// Every shorter OpenRead overload fills in defaults and ends in the five-argument one: no
    /// events, null user data, FileShare.Read and FileOptions.None.
    /// </summary>
    public Stream OpenRead()
    {
      return this.OpenRead( FileSystemEvents.Empty, null, DefaultReadFileShare );
    }

    public Stream OpenRead( FileShare share )
    {
      return this.OpenRead( FileSystemEvents.Empty, null, share );
    }

    public Stream OpenRead( FileSystemEvents events, object userData )
    {
      return this.OpenRead( events, userData, DefaultReadFileShare );
    }

    public Stream OpenRead( FileSystemEvents events, object userData, FileShare share )
    {
      return this.OpenRead( events, userData, share, FileOptions.None );
    }

    [CLSCompliant( false )]
    public Stream OpenRead( FileSystemEvents events, object userData, FileShare share, FileOptions fileOptions )
    {
      // The null check sits outside the try, so this ArgumentNullException reaches the caller
      // without passing through PrepareException.
      if( events == null )
        throw new ArgumentNullException( "events" );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );

        // A new session is created for each call, and the file is marked as its current item
        // before the subclass opens the stream.
        session.CurrentItem = this;
        return this.DoOpenRead( session, share, fileOptions );
      }
      catch( Exception e )
      {
        if( AbstractFile.PrepareException( this, ref e ) )
          throw;

        throw e;
      }
    }

    #endregion

    #region OpenWrite Functions

    /// <summary>
    /// The shorter OpenWrite overloads default to no events, null user data, FileShare.None,
    /// FileOptions.None, no source hint, openPhysicalStreamOnly false and no output stream.
    /// </summary>
    public Stream OpenWrite( bool overwrite )
    {
      return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, AbstractFile.DefaultWriteFileShare );
    }

    public Stream OpenWrite( bool overwrite, FileShare share )
    {
      return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, share );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite )
    {
      return this.OpenWrite( events, userData, overwrite, AbstractFile.DefaultWriteFileShare );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share )
    {
      return this.OpenWrite( events, userData, overwrite, share, FileOptions.None );
    }

    [CLSCompliant( false )]
    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      return this.OpenWrite( events, userData, overwrite, null, share, fileOptions );
    }

    [CLSCompliant( false )]
    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions )
    {
      return this.OpenWrite( events, userData, overwrite, sourceFileHint, share, fileOptions, false, null );
    }

    [CLSCompliant( false )]
    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );

        session.CurrentItem = this;

        // Only files that implement IFileOperationSourceHint receive the source hint, the
        // physical-only flag and the output stream. For other files those three arguments have no
        // effect.
        IFileOperationSourceHint hint = this as IFileOperationSourceHint;

        if( hint == null )
          return this.DoOpenWrite( session, overwrite, share, fileOptions );

        return hint.DoOpenWrite( session, overwrite, sourceFileHint, share, fileOptions, openPhysicalStreamOnly, outputStream );
      }
      catch( Exception e )
      {
        if( AbstractFile.PrepareException( this, ref e ) )
          throw;

        throw e;
      }
    }

    #endregion

    #region CreateWrite Functions

    /// <summary>
    /// The shorter CreateWrite overloads use the same defaults as OpenWrite, without the overwrite
    /// flag.
    /// </summary>
    public Stream CreateWrite()
    {
      return this.CreateWrite( FileSystemEvents.Empty, null, DefaultWriteFileShare );
    }

    public Stream CreateWrite( FileShare share )
    {
      return this.CreateWrite( FileSystemEvents.Empty, null, share );
    }

    public Stream CreateWrite( FileSystemEvents events, object userData )
    {
      return this.CreateWrite( events, userData, DefaultWriteFileShare );
    }

    public Stream CreateWrite( FileSystemEvents events, object userData, FileShare share )
    {
      return this.CreateWrite( events, userData, share, FileOptions.None );
    }

    [CLSCompliant( false )]
    public Stream CreateWrite( FileSystemEvents events, object userData, FileShare share, FileOptions fileOptions )
    {
      return this.CreateWrite( events, userData, null, share, fileOptions );
    }

    [CLSCompliant( false )]
    public Stream CreateWrite( FileSystemEvents events, object userData, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions )
    {
      return this.CreateWrite( events, userData, sourceFileHint, share, fileOptions, false, null );
    }

    [CLSCompliant( false )]
    public Stream CreateWrite( FileSystemEvents events, object userData, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );

        // The batch-update scope is disposed when the stream is returned, but the stream itself
        // stays open for the caller.
        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          // The session is told about a new item with no source or target. The file is announced
          // as the processed item only after its parent folder exists.
          session.OnNewItemToProcess( null, null );

          AbstractFolder parent = this.ParentFolder;

          // A missing parent folder is created first, through the same session, so that creating
          // the file cannot fail for lack of a folder.
          if( !parent.Exists )
            parent.BuildAndListCreate( session );

          session.OnProcessingNewItem( this, null, false );

          try
          {
            IFileOperationSourceHint hint = this as IFileOperationSourceHint;

            if( hint == null )
              return this.DoCreateWrite( session, share, fileOptions );

            return hint.DoCreateWrite( session, sourceFileHint, share, fileOptions, openPhysicalStreamOnly, outputStream );
          }
          finally
          {
            // OnCompletion runs whether the creation succeeded or threw, so the session is always
            // closed for this item.
            session.OnCompletion();
          }
        }
      }
      catch( Exception e )
      {
        if( AbstractFile.PrepareException( this, ref e ) )
          throw;

        throw e;
      }
    }

    #endregion

    #region CopyTo Functions

    public FileSystemItem CopyTo( AbstractFile destinationFile, bool replaceIfExists )
    {
      return this.CopyTo( FileSystemEvents.Empty, null, destinationFile, replaceIfExists );
    }

    public FileSystemItem CopyTo( FileSystemEvents events, Object userData, AbstractFile destinationFile, bool replaceIfExists )
    {
      if( destinationFile == null )
        throw new ArgumentNullException( "destinationFile" );
      if( events == null )
        throw new ArgumentNullException( "events" );

      // The session is created before the try, so exceptions raised while creating it skip
      // PrepareException.
      FileSystemEventsSession session = this.CreateSession( events, userData, destinationFile );

      try
      {
        // Only the destination enters a batch update, because copying leaves the source unchanged.
        using( new AutoBatchUpdate( destinationFile.BatchUpdateable, events, userData ) )
        {
          session.OnNewItemToProcess( this, destinationFile );
          return this.ListCopyTo( session, replaceIfExists );
        }
      }
      catch( Exception e )
      {
        if( AbstractFile.PrepareException( this, ref e ) )
          throw;

        throw e;
      }
    }

    #endregion

    #region MoveTo Functions

    public FileSystemItem MoveTo( AbstractFile destinationFile, bool replaceIfExists )
    {
      return this.MoveTo( FileSystemEvents.Empty, null, destinationFile, replaceIfExists );
    }

    public FileSystemItem MoveTo( FileSystemEvents events, object userData, AbstractFile destinationFile, bool replaceIfExists )
    {
      if( destinationFile == null )
        throw new ArgumentNullException( "destinationFile" );
      if( events == null )
        throw new ArgumentNullException( "events" );

      try
      {
        FileSystemEventsSession session = this.CreateSession( events, userData, destinationFile );

        // A move changes both sides, so the source scope is opened first and the destination scope
        // nests inside it. They are disposed in the reverse order.
        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          using( new AutoBatchUpdate( destinationFile.BatchUpdateable, events, userData ) )
          {
            session.OnNewItemToProcess( this, destinationFile );
            return this.ListMoveTo( session, replaceIfExists );
          }
        }
      }
      catch( Exception e )
      {
        if( AbstractFile.PrepareException( this, ref e ) )
          throw;

        throw e;
      }
    }

    #endregion

    #endregion

    #region INTERNAL METHODS

    /// <summary>
    /// Carries one file copy across the threaded item steps: Setup opens the streams and the buffer
    /// into the fields, Process copies, ProcessEnded closes the streams, and Complete cleans up and
    /// applies properties. The fields hold the out results of DoCopyToSetup so that the later steps
    /// can reuse them.
    /// </summary>
    internal class FileMultiThreadItem : FileSystemMultiThreadItem
    {
      private AbstractFile m_sourceFile = null;
      private FileSystemItem m_destination = null;
      private Stream m_sourceStream = null;
      private AbstractFile m_destinationFile = null;
      private Stream m_destinationStream = null;
      private bool m_created = false;
      private byte[] m_buffer = null;
      private int m_bufferOffset = 0;
      private int m_bufferSize = 0;

      public FileMultiThreadItem( FileSystemEventsSession session, ItemPair itemPair, bool replaceExistingFiles )
        : base( session, itemPair, replaceExistingFiles )
      {
        // The cast requires the pair's current item to be an AbstractFile. Any other item type
        // throws an InvalidCastException here.
        this.m_sourceFile = (AbstractFile)itemPair.current;
        this.m_destination = itemPair.target;
      }

      #region Base Class Overrides

      override public bool CanBeProcessed()
      {
        return true;
      }

      override public void Setup( Stream bufferStream )
      {
        base.Setup( bufferStream );
        // The provided bufferStream is passed as the output stream for the destination open, and
        // every resulting stream, flag and buffer value is kept for Process and Complete.
        this.m_sourceFile.DoCopyToSetup( this.SessionInternal, this.m_destination, this.ReplaceExistingFilesInternal, bufferStream, out this.m_sourceStream, out this.m_destinationFile, out this.m_destinationStream, out this.m_created, out this.m_buffer, out this.m_bufferOffset, out this.m_bufferSize );
      }

      override public void Process( out Exception exception )
      {
        // throwException is false, so a failure during the copy is returned in exception instead
        // of being thrown on this thread.
        this.m_sourceFile.DoCopyToLoop( this.SessionInternal, this.m_destination, this.ReplaceExistingFilesInternal, this.m_sourceStream, this.m_destinationFile, this.m_destinationStream, this.m_created, this.m_buffer, this.m_bufferOffset, this.m_bufferSize, this.ByteProgressionEventArgsInternal, false, out exception, this );
        this.SessionInternal.OnBytesCompleted( this.ByteProgressionEventArgsInternal );
      }

      override public void ProcessEnded( Exception exception )
      {
        // Each stream is set to null after being closed, so a second ProcessEnded call does not
        // close it again.
        if( this.m_sourceStream != null )
        {
          this.m_sourceStream.Close();
          this.m_sourceStream = null;
        }

        if( this.m_destinationStream != null )
        {
          this.m_destinationStream.Close();
          this.m_destinationStream = null;
        }
      }

      override public void Complete( bool success, Exception exception )
      {
        // On failure, the bytes already reported for this item are withdrawn from the session's
        // progress.
        if( !success )
          this.SessionInternal.OnUndoBytesProcessed( this.ByteProgressionEventArgsInternal );

        // This call deletes a destination created by this copy on failure, and throws a
        // FileSystemIOException when exception is not null.
        this.m_sourceFile.DoCopyToComplete( this.SessionInternal, this.m_destination, this.ReplaceExistingFilesInternal, this.m_destinationFile, this.m_created, success, exception );

        if( this.ItemPairInternal.current is AbstractFile )
          this.SessionInternal.OnBytesCompleted( this.ByteProgressionEventArgsInternal );

        base.Complete( success, exception );
      }

      /// <summary>
      /// Opens only the physical destination stream (openPhysicalStreamOnly true, with no output
      /// stream), passing the source file as the hint.
      /// </summary>
      override public Stream OpenPhysicalDestination()
      {
        this.SessionInternal.Events.BeginSubOperation();

        try
        {
          FileShare share = this.m_destinationFile.GetAutomaticWriteFileShare();

          // An existing destination is opened with OpenWrite, using the replace flag as its
          // overwrite argument. A missing destination is created with CreateWrite.
          if( this.m_destinationFile.Exists )
            return this.m_destinationFile.OpenWrite( this.SessionInternal.Events, this.SessionInternal.UserData, this.ReplaceExistingFilesInternal, this.m_sourceFile, share, FileOptions.None, true, null );

          return this.m_destinationFile.CreateWrite( this.SessionInternal.Events, this.SessionInternal.UserData, this.m_sourceFile, share, FileOptions.None, true, null );
        }
        finally
        {
          this.SessionInternal.Events.EndSubOperation();
        }
      }

      #endregion
    }

    #endregion

    #region PROTECTED METHODS

    abstract protected long DoSize
    {
      get;
    }

    abstract protected Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions );
    abstract protected Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions );

    override protected void DoCopyTo( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles )
    {
      Stream sourceStream;
      AbstractFile destinationFile;
      Stream destinationStream;
      bool created;
      byte[] buffer;
      int bufferOffset, bufferSize;

      this.DoCopyToSetup( session, destination, replaceExistingFiles, null, out sourceStream, out destinationFile, out destinationStream, out created, out buffer, out bufferOffset, out bufferSize );

      Exception exception;
      bool loopEnded = false;

      try
      {
        this.DoCopyToLoop( session, destination, replaceExistingFiles, sourceStream, destinationFile, destinationStream, created, buffer, bufferOffset, bufferSize, null, true, out exception, null );
        loopEnded = true;
      }
      finally
      {
        if( sourceStream != null )
          sourceStream.Close();

        if( destinationStream != null )
          destinationStream.Close();

        // When the loop throws, a destination created by this copy is removed before the
        // exception leaves this method.
        if( loopEnded == false )
          this.DoCopyToComplete( session, destination, replaceExistingFiles, destinationFile, created, false, null );
      }

      this.DoCopyToComplete( session, destination, replaceExistingFiles, destinationFile, created, exception == null, exception );
    }

    // methods used for copy and move operation (allow custom split/join IO)

    public void DoCopyToSetup( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles, Stream outputStream, out Stream sourceStream, out AbstractFile destinationFile, out Stream destinationStream, out bool created, out byte[] buffer, out int bufferOffset, out int bufferSize )
    {
      // Only a file can be a destination. Any other item type throws an InvalidCastException
      // before any stream is opened.
      destinationFile = (AbstractFile)destination;

      bool exists, destinationExists;

      this.ValidateDoCopyToContext( destinationFile, replaceExistingFiles, false, out exists, out destinationExists );

      session.Events.BeginSubOperation();

      try
      {
        // The destination takes the source's properties before its stream is opened. The nested
        // sub-operation keeps these events apart from the copy itself.
        destinationFile.ApplyPropertiesFrom( session.Events, session.UserData, this );
      }
      finally
      {
        session.Events.EndSubOperation();
      }

      created = false;

      sourceStream = null;
      destinationStream = null;

      buffer = null;

      try
      {
        FileShare share = this.GetAutomaticReadFileShare();

        // SequentialScan suits the single front-to-back read that the copy loop performs.
        sourceStream = this.OpenRead( session.Events, session.UserData, share, FileOptions.SequentialScan );
        destinationStream = null;

        session.Events.BeginSubOperation();

        try
        {
          share = destinationFile.GetAutomaticWriteFileShare();

          if( destinationExists )
          {
            // if we do not set FileOptions.WriteThrough, we 'open' much faster !
            destinationStream = destinationFile.OpenWrite( session.Events, session.UserData, replaceExistingFiles, this, share, FileOptions.None, false, outputStream );
          }
          else
          {
            // if we do not set FileOptions.WriteThrough, we 'open' much faster !
            destinationStream = destinationFile.CreateWrite( session.Events, session.UserData, this, share, FileOptions.None, false, outputStream );
            // created is set only after CreateWrite returns, so a failed creation is not treated
            // as a file this copy must delete.
            created = true;
          }
        }
        finally
        {
          session.Events.EndSubOperation();
        }

        bufferOffset = 0;

        // The destination, not the source, chooses the buffer size. By default that is
        // DefaultStreamBufferSize, for example 65536 bytes.
        bufferSize = destinationFile.GetStreamBufferSize( session, sourceStream, destinationStream, destinationFile );
        buffer = new byte[ bufferSize ];
      }
      catch
      {
        // On any setup failure, open streams are closed, close errors are ignored and a file this
        // copy created is deleted. The original exception is then rethrown unchanged.
        if( destinationStream != null )
        {
          try
          {
            destinationStream.Close();
          }
          catch
          {
          }

          destinationStream = null;
        }

        if( sourceStream != null )
        {
          try
          {
            sourceStream.Close();
          }
          catch
          {
          }

          sourceStream = null;
        }

        if( created )
        {
          try
          {
            destinationFile.Delete();
          }
          catch
          {
          }
        }

        throw;
      }
    }

    public void DoCopyToLoop( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles, Stream sourceStream, AbstractFile destinationFile, Stream destinationStream, bool created, byte[] buffer, int bufferOffset, int bufferSize, ByteProgressionEventArgs byteProgressionEventArgs, bool throwException, out Exception exception, Threading.IMultiThreadItem multiThreadItem )
    {
      exception = null;

      try
      {
        int readen;
        int last;

        last = 0;

        // The abort flag is checked before every read, so an aborted item stops between chunks. It
        // leaves without an exception and with only the chunks read so far written.
        while( ( multiThreadItem == null || !multiThreadItem.Aborted ) && ( readen = sourceStream.Read( buffer, bufferOffset, bufferSize ) ) > 0 )
        {
          // Progress lags one chunk: a chunk is reported only after the next read succeeds, so
          // only bytes already written are counted. With reads of 65536, 65536 and 100 bytes, the
          // two 65536 counts are reported and the final 100 bytes are never reported by this loop.
          if( last > 0 )
          {
            if( byteProgressionEventArgs == null )
              session.OnBytesProcessed( (long)last );
            else
              session.OnBytesProcessed( byteProgressionEventArgs, (long)last );
          }

          last = readen;

          destinationStream.Write( buffer, bufferOffset, readen );
        }
      }
      catch( IOException e )
      {
        // I/O errors are wrapped with this file as the item. When throwException is true, the
        // wrapper is thrown, not the original IOException.
        exception = new FileSystemIOException( "An I/O exception occurred while copying the data from the item to its destination.", this, e );

        if( throwException )
          throw exception;
      }
      catch( Exception e )
      {
        // Any other exception is kept as is. When throwException is true it is rethrown with its
        // original stack.
        exception = e;

        if( throwException )
          throw;
      }
    }

    /// <summary>
    /// Worked cases: success with no exception applies the source's properties to the destination.
    /// Failure with no exception deletes a created destination and returns. Any exception deletes a
    /// created destination, then throws a wrapping FileSystemIOException.
    /// </summary>
    public void DoCopyToComplete( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles, AbstractFile destinationFile, bool created, bool success, Exception exception )
    {
      if( !success )
      {
        if( created )
        {
          try
          {
            // Delete errors are ignored, so the wrapping or reporting of the original failure
            // still happens.
            destinationFile.Delete();
          }
          catch
          {
          }
        }
      }

      if( exception != null )
        throw new FileSystemIOException( "An exception was thrown in a background thread. See the InnerException(s) for details", this, exception );

      if( !success )
        return;

      session.Events.BeginSubOperation();

      try
      {
        // Properties are applied again after the data is written, this time pushed from the source
        // to the destination.
        this.ApplyPropertiesTo( session.Events, session.UserData, destinationFile );
      }
      finally
      {
        session.Events.EndSubOperation();
      }
    }

    virtual protected Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      // Creation fails if the file already exists, so CreateWrite never overwrites an existing
      // file.
      if( this.Exists )
        throw new ItemAlreadyExistsException( this );

      session.Events.BeginSubOperation();

      try
      {
        this.DoCreate( session );
        // The file was just created, so it is opened with overwrite true.
        return this.DoOpenWrite( session, true, share, fileOptions );
      }
      finally
      {
        session.Events.EndSubOperation();
      }
    }

    override protected internal void BuildList( FileSystemEventsSession session, FileSystemItem destination, bool forward, bool recursive, bool includeFolders, Filter[] filters )
    {
      // When the target is a folder, the destination becomes a file with the same name inside that
      // folder.
      if( destination is AbstractFolder )
        destination = ( ( (AbstractFolder)destination ).GetFile( this.Name ) );

      // The file is queued only when it matches every filter in filters.
      if( Filter.IsItemMatchingAll( this, filters ) )
        session.OnNewItemToProcess( this, destination );
    }

    virtual protected int GetStreamBufferSize( FileSystemEventsSession session, Stream sourceStream, Stream destinationStream, FileSystemItem destinationFile )
    {
      return AbstractFile.DefaultStreamBufferSize;
    }

    virtual protected FileShare GetAutomaticReadFileShare()
    {
      return AbstractFile.DefaultReadFileShare;
    }

    virtual protected FileShare GetAutomaticWriteFileShare()
    {
      return AbstractFile.DefaultWriteFileShare;
    }

    virtual protected void ValidateDoCopyToContext( AbstractFile destinationFile, bool replaceExistingFiles, bool allowAppend, out bool exists, out bool destinationExists )
    {
      // The instance form lets subclasses change the checks. By default it runs the static checks
      // on this file as the source.
      AbstractFile.ValidateDoCopyToContext( this, destinationFile, replaceExistingFiles, allowAppend, out exists, out destinationExists );
    }

    virtual protected void ValidateDoCopyToContextAsDestination( FileSystemItem source, bool sourceExists, bool replaceExistingFiles, out bool destinationExists )
    {
      AbstractFile.ValidateDoCopyToContextAsDestination( source, sourceExists, this, replaceExistingFiles, false, out destinationExists );
    }

    #endregion

    #region STATIC FUNCTIONS

    /// <summary>
    /// The source must exist and must not be the destination. The destination then validates itself
    /// through its virtual method, so its own type decides the rules that apply to it.
    /// </summary>
    static protected void ValidateDoCopyToContext( FileSystemItem source, AbstractFile destinationFile, bool replaceExistingFiles, bool allowAppend, out bool exists, out bool destinationExists )
    {
      if( !( exists = source.Exists ) )
        throw new ItemDoesNotExistException( source );
      if( source.IsSameAs( destinationFile ) )
        throw new FileSystemNotSupportedException( "Cannot copy a file onto itself.", source );

      destinationFile.ValidateDoCopyToContextAsDestination( source, exists, replaceExistingFiles, out destinationExists );
    }

    static protected void ValidateDoCopyToContextAsDestination( FileSystemItem source, bool sourceExists, AbstractFile destinationFile, bool replaceExistingFiles, bool allowAppend, out bool destinationExists )
    {
      // destinationExists is set by the assignment inside the condition, so it is false, with no
      // further checks, when the destination is missing.
      if( destinationExists = destinationFile.Exists )
      {
        // An existing destination is accepted only when replacing or appending is allowed, and
        // never when it is read-only.
        if( !replaceExistingFiles && !allowAppend )
          throw new ItemAlreadyExistsException( destinationFile );

        if( ( destinationFile.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( destinationFile );
      }
    }

    #endregion
  }
}
