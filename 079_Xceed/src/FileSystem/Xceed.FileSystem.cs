/*
 * Defines the base for files in an abstract file system. Public open, create, copy and move entry
 * points check their arguments, open an events session from the supplied FileSystemEvents and hand
 * off to abstract or virtual Do* hooks that concrete file types supply. The full overloads of
 * Size, OpenRead, OpenWrite, CreateWrite, CopyTo and MoveTo catch exceptions and let
 * FileSystemItem.PrepareException choose between rethrowing the original and throwing a
 * replacement. Copying runs in three stages, DoCopyToSetup, DoCopyToLoop and DoCopyToComplete.
 * DoCopyTo calls these in sequence on one thread, while the nested FileMultiThreadItem spreads
 * them over its Setup, Process, ProcessEnded and Complete callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;
using System.Security.Permissions;

using Xceed.FileSystem;
using Xceed.FileSystem.Threading;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Files have no children. Subclasses supply the size and the raw read and write streams, and may
  /// override the buffer size, share-mode and copy-validation hooks.
  /// </summary>
  public abstract class AbstractFile : FileSystemItem
  {
    /// <summary>
    /// Reads share read access by default, so other readers can open the file during a read or
    /// copy. These constants back the short overloads and the GetAutomatic*FileShare hooks.
    /// </summary>
    public const FileShare DefaultReadFileShare = FileShare.Read;
    /// <summary>
    /// Writes default to exclusive access.
    /// </summary>
    public const FileShare DefaultWriteFileShare = FileShare.None;

    /// <summary>
    /// Raw size from the concrete file. Callers go through Size, so exceptions from it pass through
    /// PrepareException.
    /// </summary>
    protected abstract long DoSize
    {
      get;
    }

    protected abstract Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions );

    protected abstract Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions );

    public long Size
    {
      get
      {
        try
        {
          return this.DoSize;
        }
        catch( Exception ex )
        {
          // PrepareException may replace ex through the ref argument. When it returns true, the
          // original is rethrown with its stack trace intact; otherwise the possibly replaced
          // exception is thrown.
          if( FileSystemItem.PrepareException( this, ref ex ) )
            throw;
          else
            throw ex;
        }
      }
    }
    
    /// <summary>
    /// Process-wide value shared by every AbstractFile. GetStreamBufferSize returns it unless
    /// overridden, and copy setup allocates its buffer from that result.
    /// </summary>
    public static int DefaultStreamBufferSize
    {
      get
      {
        return mg_defaultStreamBufferSize;
      }
      set
      {
        // Zero and negative values are rejected. With a zero-length buffer, Read would return 0 at
        // once and a copy would end without moving any data.
        if( value <= 0 )
          throw new ArgumentException( "Buffer size value cannot be <= 0" );
        
        mg_defaultStreamBufferSize = value;
      }
    }
      
    public Stream OpenRead()
    {
      // Short overloads pass FileSystemEvents.Empty and null user data.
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
      return this.OpenRead( events, userData, null, share, FileOptions.None );
    }
    
    public Stream OpenRead( FileSystemEvents events, object userData, FileShare share, FileOptions fileOptions )
    {
      return this.OpenRead( events, userData, null, share, fileOptions );
    }
    
    /// <summary>
    /// A session is created per call, and its CurrentItem is set to this file before DoOpenRead
    /// runs. The options object is only forwarded to CreateSession.
    /// </summary>
    public Stream OpenRead( FileSystemEvents events, object userData, object options, FileShare share, FileOptions fileOptions )
    {
      // The null check sits outside the try, so this ArgumentNullException is not passed through
      // PrepareException.
      if( events == null )
        throw new ArgumentNullException( "events" );
      
      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData, options );
        session.CurrentItem = this;
        return this.DoOpenRead( session, share, fileOptions );
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;
        else
          throw ex;
      }
    }
    
    public Stream OpenWrite( bool overwrite )
    {
      return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, DefaultWriteFileShare );
    }

    public Stream OpenWrite( bool overwrite, FileShare share )
    {
      return this.OpenWrite( FileSystemEvents.Empty, null, overwrite, share );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite )
    {
      return this.OpenWrite( events, userData, overwrite, DefaultWriteFileShare );
    }
    
    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share )
    {
      return this.OpenWrite( events, userData, overwrite, share, FileOptions.None );
    }
    
    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      return this.OpenWrite( events, userData, overwrite, null, share, fileOptions );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions )
    {
      return this.OpenWrite( events, userData, null, overwrite, sourceFileHint, share, fileOptions, false, null );
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, object options, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions )
    {
      return this.OpenWrite( events, userData, options, overwrite, sourceFileHint, share, fileOptions, false, null );
    }
    
    /// <summary>
    /// Dispatch depends on the runtime type. A file implementing IFileOperationSourceHint receives
    /// the source hint, openPhysicalStreamOnly and outputStream; any other file gets DoOpenWrite,
    /// and those three arguments are dropped.
    /// </summary>
    public Stream OpenWrite( FileSystemEvents events, object userData, object options, bool overwrite, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );
      
      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData, options );
        session.CurrentItem = this;

        IFileOperationSourceHint sourceHint = this as IFileOperationSourceHint;
        if( sourceHint == null )
        {
          return this.DoOpenWrite( session, overwrite, share, fileOptions );
        }
        else
        {
          return sourceHint.DoOpenWrite( session, overwrite, sourceFileHint, share, fileOptions, openPhysicalStreamOnly, outputStream );
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;
        else
          throw ex;
      }
    }

    public Stream CreateWrite()
    {
      // The create overloads default to FileShare.None, the same value as DefaultWriteFileShare.
      return this.CreateWrite( FileSystemEvents.Empty, null, FileShare.None );
    }

    public Stream CreateWrite( FileShare share )
    {
      return this.CreateWrite( FileSystemEvents.Empty, null, share );
    }

    public Stream CreateWrite( FileSystemEvents events, object userData )
    {
      return this.CreateWrite( events, userData, FileShare.None );
    }
    
    public Stream CreateWrite( FileSystemEvents events, object userData, FileShare share )
    {
      return this.CreateWrite( events, userData, share, FileOptions.None );
    }
    
    public Stream CreateWrite( FileSystemEvents events, object userData, FileShare share, FileOptions fileOptions )
    {
      return this.CreateWrite( events, userData, null, share, fileOptions );
    }

    public Stream CreateWrite( FileSystemEvents events, object userData, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions )
    {
      return this.CreateWrite( events, userData, null, sourceFileHint, share, fileOptions, false, null );
    }

    public Stream CreateWrite( FileSystemEvents events, object userData, object options, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions )
    {
      return this.CreateWrite( events, userData, options, sourceFileHint, share, fileOptions, false, null );
    }
    
    /// <summary>
    /// Unlike OpenWrite, creation is reported to the session as processed items. OnNewItemToProcess
    /// is called with no items, then missing parents are listed, then this file, and OnCompletion
    /// runs whether or not the stream opened.
    /// </summary>
    public Stream CreateWrite( FileSystemEvents events, object userData, object options, AbstractFile sourceFileHint, FileShare share, FileOptions fileOptions, bool openPhysicalStreamOnly, Stream outputStream )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );
      
      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData, options );
        
        // Notify that we're going to create the file, if the parent does not exist, we also need
        // to notify for all the non-existing parents
        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          session.OnNewItemToProcess( null, null );
          
          AbstractFolder folderParent = this.ParentFolder;
          // The parent is tested before this file is reported to the session, so any parent
          // creation is listed ahead of the file.
          if( folderParent.Exists == false )
            folderParent.BuildAndListCreate( session );

          session.OnProcessingNewItem( this, null, false );
          try
          {
            IFileOperationSourceHint sourceHint = this as IFileOperationSourceHint;
            if( sourceHint == null )
            {
              return this.DoCreateWrite( session, share, fileOptions );
            }
            else
            {
              return sourceHint.DoCreateWrite( session, sourceFileHint, share, fileOptions, openPhysicalStreamOnly, outputStream );
            }
          }
          finally
          {
            // Runs after the stream has opened or after a failure. A returned stream is not closed
            // here; it belongs to the caller.
            session.OnCompletion();
          }
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;
        else
          throw ex;
      }
    }

    public FileSystemItem CopyTo( AbstractFile destinationFile, bool replaceIfExists )
    {
      return this.CopyTo( FileSystemEvents.Empty, null, destinationFile, replaceIfExists );
    }
    
    /// <summary>
    /// Arguments are checked destination first, then events. Only the destination's batch scope is
    /// opened here, whereas MoveTo opens scopes on both items.
    /// </summary>
    public FileSystemItem CopyTo( FileSystemEvents events, object userData, AbstractFile destinationFile, bool replaceIfExists )
    {
      if( destinationFile == null )
        throw new ArgumentNullException( "destinationFile" );
      
      if( events == null )
        throw new ArgumentNullException( "events" );
      
      FileSystemEventsSession session = this.CreateSession( events, userData, destinationFile );
      
      try
      {
        using( new AutoBatchUpdate( destinationFile.BatchUpdateable, events, userData ) )
        {
          session.OnNewItemToProcess( this, destinationFile );
          return this.ListCopyTo( session, replaceIfExists );
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;
        else
          throw ex;
      }
    }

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
        
        // The scopes nest, source outer and destination inner, so the destination's batch ends
        // first.
        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        using( new AutoBatchUpdate( destinationFile.BatchUpdateable, events, userData ) )
        {
          session.OnNewItemToProcess( this, destinationFile );
          return this.ListMoveTo( session, replaceIfExists );
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;
        else
          throw ex;
      }
    }

    /// <summary>
    /// Single-threaded copy. Setup opens both streams and allocates the buffer. The loop runs with
    /// throwException true, so any failure leaves through an exception, and both streams are closed
    /// in the finally before completion.
    /// </summary>
    protected override void DoCopyTo( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles )
    {
      AbstractFile destinationPublic = null;
      
      bool created;
      Stream sourceStream;
      Stream destinationStream;
      byte[] buffer;

      // do the setup for the nominal loop.
      int bufferOffset;
      int bufferSize;
      DoCopyToSetup( session, destination, replaceExistingFiles, null, out sourceStream, out destinationPublic, out destinationStream, out created, out buffer, out bufferOffset, out bufferSize );

      Exception exception;
      bool loopEnded = false;
      try
      {
        // do the nominal loop
        DoCopyToLoop( session, destination, replaceExistingFiles, sourceStream, destinationPublic, destinationStream, created, buffer, bufferOffset, bufferSize, null, true, out exception, null );
        // loopEnded separates a thrown loop from a finished one, so completion runs once on each
        // path: inside the finally with success false on a throw, and after it otherwise.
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
          DoCopyToComplete( session, destination, replaceExistingFiles, destinationPublic, created, false, null );
      }

      // cleanup.
      DoCopyToComplete( session, destination, replaceExistingFiles, destinationPublic, created, exception == null, exception );
    }

    /// <summary>
    /// Precondition: destination must be an AbstractFile, or the cast throws InvalidCastException.
    /// On return both streams are open and owned by the caller. The caller must close them and then
    /// call DoCopyToComplete with the created flag, so a newly created destination can be removed
    /// on failure.
    /// </summary>
    public void DoCopyToSetup( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles, Stream outputStream, out Stream sourceStream, out AbstractFile destinationFile, out Stream destinationStream, out bool created, out byte[] buffer, out int bufferOffset, out int bufferSize )
    {
      destinationFile = ( AbstractFile )destination;

      FileSystemEvents events = session.Events;
      object userData = session.UserData;
      object options = session.Options;

      // Verify the source and destination state, throw an exception if anything is wrong.
      bool exists;
      bool destinationExists;
      // allowAppend is false, so an existing destination is accepted only when
      // replaceExistingFiles is true.
      this.ValidateDoCopyToContext( destinationFile, replaceExistingFiles, false, out exists, out destinationExists );

      // copy the properties.
      events.BeginSubOperation();

      try
      {
        // Properties are applied before any stream opens, inside a sub-operation. They are applied
        // again through ApplyPropertiesToCore in DoCopyToComplete once the data is copied.
        destinationFile.ApplyPropertiesFrom( events, userData, this );
      }
      finally
      {
        events.EndSubOperation();
      }

      created = false;
      sourceStream = null;
      destinationStream = null;
      buffer = null;

      try
      {
        FileShare shareMode = this.GetAutomaticReadFileShare();
        // SequentialScan matches the loop, which reads the source once from front to back.
        sourceStream = this.OpenRead( events, userData, options, shareMode, FileOptions.SequentialScan );

        // Do not move this code up, we must first be able to open the source stream before
        // modifying the destination.        
        destinationStream = null;

        events.BeginSubOperation();
        try
        {
          shareMode = destinationFile.GetAutomaticWriteFileShare();
          // An existing destination is opened with overwrite set to replaceExistingFiles; a
          // missing one is created. created is set only after CreateWrite returns, so a failed
          // create is never deleted by the cleanup below.
          if( destinationExists )
            destinationStream = destinationFile.OpenWrite( events, userData, options, replaceExistingFiles, this, shareMode, FileOptions.None, false, outputStream );
          else
          {
            destinationStream = destinationFile.CreateWrite( events, userData, options, this, shareMode, FileOptions.None, false, outputStream );
            created = true;
          }
        }
        finally
        {
          events.EndSubOperation();
        }

        bufferOffset = 0;
        // The destination file's hook chooses the size, which is also the count passed to every
        // Read in the loop.
        bufferSize = destinationFile.GetStreamBufferSize( session, sourceStream, destinationStream, destinationFile );
        buffer = new byte[ bufferSize ];
      }
      catch
      {
        // Out parameters write straight to the caller's variables, such as FileMultiThreadItem's
        // fields that ProcessEnded later closes. Resetting them to null keeps an already closed
        // stream from being closed twice.
        if( destinationStream != null )
        {
          // Cleanup - Reduce the amount of exceptions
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
          // Cleanup - Reduce the amount of exceptions
          try
          {
            sourceStream.Close();
          }
          catch
          {
          }
          sourceStream = null;
        }
        
        // Each close and the delete swallow their own errors, so the exception rethrown below is
        // the original one.
        if( created )
        {
          // Cleanup - Reduce the amount of exceptions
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

    /// <summary>
    /// With throwException false, failures are returned through exception instead of thrown, which
    /// the threaded path uses. An IOException is wrapped in FileSystemIOException on both paths;
    /// other exceptions pass unchanged.
    /// </summary>
    public void DoCopyToLoop( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles, Stream sourceStream, AbstractFile destinationFile, Stream destinationStream, bool created, byte[] buffer, int bufferOffset, int bufferSize, ByteProgressionEventArgs byteProgressionEventArgs, bool throwException, out Exception exception, Xceed.FileSystem.Threading.IMultiThreadItem multiThreadItem )
    {
      exception = null;

      try
      {
        int previousByteCount = 0;
        int byteCount;

        // Copy the file itself
        while( ( multiThreadItem == null || multiThreadItem.Aborted == false ) && ( byteCount = sourceStream.Read( buffer, bufferOffset, bufferSize ) ) > 0 )
        {
          // Progress lags one read: a chunk is reported only once the next read returns data, so
          // the final chunk is never reported here. With a 65536-byte buffer and a 150000-byte
          // source, reads return 65536, 65536 and 18928; 131072 bytes are reported and the last
          // 18928 are not.
          if( previousByteCount > 0 )
          {
            // Send the number of bytes read on the last read operation (the final destinationStream.Write operation)
            if( byteProgressionEventArgs == null )
              session.OnBytesProcessed( previousByteCount );
            else
              session.OnBytesProcessed( byteProgressionEventArgs, previousByteCount );
          }
          previousByteCount = byteCount;

          destinationStream.Write( buffer, bufferOffset, byteCount );
        }
      }
      catch( IOException ex )
      {
        exception = new FileSystemIOException( "An I/O exception occurred while copying the data from the item to its destination.", this, ex );

        if( throwException )
          throw exception;
      }
      catch( Exception ex )
      {
        exception = ex;

        if( throwException )
          throw;
      }
    }

    /// <summary>
    /// Call this after both streams are closed. On failure, a destination created by setup is
    /// deleted and delete errors are swallowed. A non-null exception is then wrapped and thrown,
    /// and properties are copied only when success is true.
    /// </summary>
    public void DoCopyToComplete( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles, AbstractFile destinationFile, bool created, bool success, Exception exception )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;
      object options = session.Options;

      if( success == false )
      {
        if( created )
        {
          // Cleanup - Reduce the amount of exceptions
          try
          {
            destinationFile.Delete();
          }
          catch
          {
          }
        }
      }

      // Throw exceptions from async operations, if any
      if( exception != null )
        throw new FileSystemIOException( "An exception was thrown in a background thread. See the InnerException(s) for details", this, exception );

      // Store the copied properties to the destination
      if( success == false )
        return;

      events.BeginSubOperation();
      try
      {
        this.ApplyPropertiesToCore( events, userData, options, destinationFile );
      }
      finally
      {
        events.EndSubOperation();
      }
    }

    /// <summary>
    /// An existing file throws ItemAlreadyExistsException before anything is created. Otherwise
    /// DoCreate makes the file, and it is opened with overwrite true, both inside one
    /// sub-operation.
    /// </summary>
    protected virtual Stream DoCreateWrite( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      if( this.Exists )
        throw new ItemAlreadyExistsException( this );

      FileSystemEvents events = session.Events;

      events.BeginSubOperation();
      try
      {
        this.DoCreate( session );
        return this.DoOpenWrite( session, true, share, fileOptions );
      }
      finally
      {
        events.EndSubOperation();
      }
    }
    
    /// <summary>
    /// forward, recursive and includeFolders are not used here; only includeSelf and the filters
    /// decide whether this file is listed.
    /// </summary>
    protected internal override void BuildList( FileSystemEventsSession session, FileSystemItem destination, bool forward, bool recursive, bool includeSelf, bool includeFolders, Filter[] filters )
    {
      if( includeSelf )
      {
        // destination can be a folder, only folders may be null in this method call
        if( destination is AbstractFolder )
          destination = ((AbstractFolder)destination).GetFile( this.Name );

        // Apply the filters, if any
        if( Filter.IsItemMatchingAll( this, filters ) )
          session.OnNewItemToProcess( this, destination );
      }
    }
    
    /// <summary>
    /// Hook called on the destination file during copy setup. Both streams are passed so an
    /// override can size the buffer from them.
    /// </summary>
    protected virtual int GetStreamBufferSize( FileSystemEventsSession session, Stream sourceStream, Stream destinationStream, FileSystemItem destinationFile )
    {
      return AbstractFile.DefaultStreamBufferSize;
    }
    
    /// <summary>
    /// Share mode used when copy setup opens this file as the source.
    /// </summary>
    protected virtual FileShare GetAutomaticReadFileShare()
    {
      return AbstractFile.DefaultReadFileShare;
    }

    /// <summary>
    /// Share mode used when this file is opened or created as a copy destination.
    /// </summary>
    protected virtual FileShare GetAutomaticWriteFileShare()
    {
      return AbstractFile.DefaultWriteFileShare;
    }

    protected virtual void ValidateDoCopyToContext( AbstractFile destinationFile, bool replaceExistingFiles, bool allowAppend, out bool exists, out bool destinationExists )
    {
      // Forwards to the static check with this file as the source.
      AbstractFile.ValidateDoCopyToContext(this, destinationFile, replaceExistingFiles, allowAppend, out exists, out destinationExists );
    }

    protected virtual void ValidateDoCopyToContextAsDestination( FileSystemItem source, bool sourceExists, bool replaceExistingFiles, out bool destinationExists )
    {
      // Always passes allowAppend false, whatever the caller of the static check used.
      AbstractFile.ValidateDoCopyToContextAsDestination( source, sourceExists, this, replaceExistingFiles, false, out destinationExists );
    }

    /// <summary>
    /// Checks run in order: the source must exist, and it must not be the destination itself. Only
    /// then is the destination checked through its own virtual hook, so a destination type can
    /// change those rules.
    /// </summary>
    protected static void ValidateDoCopyToContext( FileSystemItem source, AbstractFile destinationFile, bool replaceExistingFiles, bool allowAppend, out bool exists, out bool destinationExists )
    {
      // verify that the source exists.
      if( ( exists = source.Exists ) == false )
        throw new ItemDoesNotExistException( source );

      // check that we are not trying to copy a file onto itself, this makes no sense.
      if( source.IsSameAs( destinationFile ) )
        throw new FileSystemNotSupportedException( "Cannot copy a file onto itself.", source );

      destinationFile.ValidateDoCopyToContextAsDestination( source, exists, replaceExistingFiles, out destinationExists );
    }

    /// <summary>
    /// If the destination exists with replaceExistingFiles and allowAppend both false,
    /// ItemAlreadyExistsException is thrown; otherwise a read-only destination throws
    /// ItemIsReadOnlyException. A missing destination passes, with destinationExists false.
    /// </summary>
    protected static void ValidateDoCopyToContextAsDestination( FileSystemItem source, bool sourceExists, AbstractFile destinationFile, bool replaceExistingFiles, bool allowAppend, out bool destinationExists )
    {
      // verify that the item does not already exist, if it does, and replaceExistingFiles
      // is true, then check that it is read-write.
      if( ( destinationExists = destinationFile.Exists ) )
      {
        // if the destination item already exists and neither replacing nor appending is
        // allowed, throw an exception telling them that the item already exists.
        if( replaceExistingFiles == false && allowAppend == false )
          throw new ItemAlreadyExistsException( destinationFile );

        // make sure that the item is not ReadOnly
        if( ( destinationFile.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( destinationFile );
      }
    }

    /// <summary>
    /// Backing field for DefaultStreamBufferSize, starting at 64 KiB.
    /// </summary>
    private static int mg_defaultStreamBufferSize = 65536;
    
    /// <summary>
    /// Splits DoCopyTo across the threading callbacks, with the fields carrying state from one
    /// callback to the next. Setup must run before Process, ProcessEnded or OpenPhysicalDestination
    /// use the streams or the destination file.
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

      /// <summary>
      /// The pair's current item is cast to AbstractFile, so construction fails for a pair whose
      /// current item is another non-null type.
      /// </summary>
      public FileMultiThreadItem( FileSystemEventsSession session, ItemPair itemPair, bool replaceExistingFiles ) : 
        base( session, itemPair, replaceExistingFiles )
      {
        m_sourceFile = (AbstractFile)itemPair.current;
        m_destination = itemPair.target;
      }

      #region IMultiThreadItem Members (FileSystemThreading.MultiThreadItem)

      public override bool CanBeProcessed()
      {
        // Every file item is accepted for threaded processing.
        return true;
      }

      public override void Setup( Stream bufferStream )
      {
        base.Setup( bufferStream );

        // bufferStream becomes the outputStream for the destination's write open, and only an
        // IFileOperationSourceHint destination receives it.
        m_sourceFile.DoCopyToSetup( this.SessionInternal, m_destination, this.ReplaceExistingFilesInternal, bufferStream, out m_sourceStream, out m_destinationFile, out m_destinationStream, out m_created, out m_buffer, out m_bufferOffset, out m_bufferSize );
      }

      public override void Process( out Exception exception )
      {
        // Passing false keeps failures out of the thread as a returned exception, and passing this
        // lets the item's Aborted flag stop the loop between chunks.
        m_sourceFile.DoCopyToLoop( this.SessionInternal,
          m_destination,
          this.ReplaceExistingFilesInternal,
          m_sourceStream,
          m_destinationFile,
          m_destinationStream,
          m_created,
          m_buffer,
          m_bufferOffset,
          m_bufferSize,
          this.ByteProgressionEventArgsInternal,
          false,
          out exception,
          this );

        // Follows the loop whether it succeeded, failed or was aborted; the loop itself leaves its
        // final chunk unreported.
        this.SessionInternal.OnBytesCompleted( this.ByteProgressionEventArgsInternal );
      }

      public override void ProcessEnded( Exception exception )
      {
        // Both streams must be closed here, not in the Complete
        // method, to ensure that no other threads are using them.
        // (the Complete method might not get called for an unprocessed item)
        if( m_sourceStream != null )
        {
          m_sourceStream.Close();
          m_sourceStream = null;
        }
        if( m_destinationStream != null )
        {
          m_destinationStream.Close();
          m_destinationStream = null;
        }
      }

      public override void Complete( bool success, Exception exception )
      {
        // On failure, the bytes reported so far are undone first. If DoCopyToComplete then throws
        // the wrapped exception, the progress completion and base.Complete below do not run.
        if( success == false )
          this.SessionInternal.OnUndoBytesProcessed( this.ByteProgressionEventArgsInternal );

        m_sourceFile.DoCopyToComplete( this.SessionInternal,
          m_destination,
          this.ReplaceExistingFilesInternal,
          m_destinationFile,
          m_created,
          success,
          exception );

        if( this.ItemPairInternal.current is AbstractFile )
          this.SessionInternal.OnBytesCompleted( this.ByteProgressionEventArgsInternal );

        base.Complete( success, exception );
      }

      #endregion

      /// <summary>
      /// Opens a write stream to the real destination with openPhysicalStreamOnly true and no
      /// output stream. It relies on m_destinationFile from Setup, and the caller owns the returned
      /// stream.
      /// </summary>
      public override Stream OpenPhysicalDestination()
      {
        Stream destinationStream;
        FileSystemEvents events = this.SessionInternal.Events;
        object userData = this.SessionInternal.UserData;
        object options = this.SessionInternal.Options;

        events.BeginSubOperation();

        try
        {
          FileShare shareMode = m_destinationFile.GetAutomaticWriteFileShare();
          if( m_destinationFile.Exists )
            destinationStream = m_destinationFile.OpenWrite( events, userData, options, this.ReplaceExistingFilesInternal, m_sourceFile, shareMode, FileOptions.None, true, null );
          else
            destinationStream = m_destinationFile.CreateWrite( events, userData, options, m_sourceFile, shareMode, FileOptions.None, true, null );
        }
        finally
        {
          this.SessionInternal.Events.EndSubOperation();
        }

        return destinationStream;
      }  
    }
  }
}
