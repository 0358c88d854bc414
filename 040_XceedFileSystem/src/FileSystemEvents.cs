/*
 * Carries the public events raised while file-system operations run, and wraps each event in two
 * members: a "Wants" property that reports whether anyone listens and an "On" method that checks
 * its arguments and raises it. CreateSession builds a FileSystemEventsSession bound to this
 * object, and the session does the per-operation bookkeeping and calls back into the "Wants" and
 * "On" members. A nesting counter driven by BeginSubOperation and EndSubOperation makes most
 * "Wants" properties return false while it is above zero, so nested work does not report its own
 * progress. The "On" methods do not check that counter, so callers are expected to test the
 * matching "Wants" property first.
 */
using System;
using Xceed.Utils.Exceptions;
using Xceed.FileSystem.Threading;

namespace Xceed.FileSystem
{
  public class FileSystemEvents
  {
    #region Static fields

    /// <summary>
    /// One instance is created when the type is first used, and every read of Empty returns that
    /// same object.
    /// </summary>
    private static EmptyFileSystemEvents m_empty = new EmptyFileSystemEvents();

    #endregion

    #region Public static properties

    public static FileSystemEvents Empty
    {
      get
      {
        return m_empty;
      }
    }

    #endregion

    #region Public events

    public event ScanningFolderEventHandler ScanningFolder;
    public event ItemProcessingEventHandler AddingItemToProcess;
    public event ItemProcessingEventHandler PropertiesAppliedToItem;
    public event ItemProgressionEventHandler ItemProgression;
    public event ItemProgressionEventHandler ItemCompletion;
    public event ByteProgressionEventHandler ByteProgression;
    public event ItemExceptionEventHandler ItemException;
    public event PathExceptionEventHandler PathException;

    #endregion

    #region Internal data members

    /// <summary>
    /// Depth of nested sub-operations. For example, two BeginSubOperation calls followed by one
    /// EndSubOperation leave it at 1, which still hides the progress events.
    /// </summary>
    private int m_subOperationCount;
    #endregion

    #region Public members

    /// <summary>
    /// Passes null options to the three-argument overload.
    /// </summary>
    public virtual FileSystemEventsSession CreateSession( object sender, object userData )
    {
      return this.CreateSession( sender, userData, null );
    }

    /// <summary>
    /// Each call returns a new session with its own progress counters and event-args objects, all
    /// reporting through this instance.
    /// </summary>
    public virtual FileSystemEventsSession CreateSession( object sender, object userData, object options )
    {
      return new FileSystemEventsSession( this, sender, userData, options );
    }

    /// <summary>
    /// Calls must be paired with EndSubOperation, or the progress events stay suppressed.
    /// </summary>
    public virtual void BeginSubOperation()
    {
      m_subOperationCount++;
    }

    public virtual void EndSubOperation()
    {
      m_subOperationCount--;
    }

    #endregion

    #region Protected internal members

    /// <summary>
    /// Ignores the sub-operation counter, so folder scans are still reported inside a
    /// sub-operation.
    /// </summary>
    protected internal virtual bool WantsScanningFolder
    {
      get
      {
        return ( this.ScanningFolder != null );
      }
    }

    protected internal virtual bool WantsItemProgression
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return ( this.ItemProgression != null );
      }
    }

    protected internal virtual bool WantsItemCompletion
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return ( this.ItemCompletion != null );
      }
    }

    protected internal virtual bool WantsByteProgression
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return ( this.ByteProgression != null );
      }
    }

    /// <summary>
    /// Ignores the sub-operation counter, so item errors still reach handlers inside a
    /// sub-operation.
    /// </summary>
    protected internal virtual bool WantsItemException
    {
      get
      {
        return ( this.ItemException != null );
      }
    }

    protected internal virtual bool WantsPathException
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return ( this.PathException != null );
      }
    }

    protected internal virtual bool WantsAddingItemToProcess
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return ( this.AddingItemToProcess != null );
      }
    }

    protected internal virtual bool WantsPropertiesAppliedToItem
    {
      get
      {
        if( m_subOperationCount > 0 )
          return false;

        return ( this.PropertiesAppliedToItem != null );
      }
    }

    /// <summary>
    /// Validation runs before the handler check, so a null sender or null args throws even when
    /// nothing is subscribed.
    /// </summary>
    protected internal virtual void OnByteProgression( object sender, ByteProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.ByteProgression != null )
      {
        this.ByteProgression( sender, e );
      }
    }

    protected internal virtual void OnItemProgression( object sender, ItemProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.ItemProgression != null )
      {
        this.ItemProgression( sender, e );
      }
    }

    protected internal virtual void OnItemCompletion( object sender, ItemProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.ItemCompletion != null )
      {
        this.ItemCompletion( sender, e );
      }
    }

    protected internal virtual void OnScanningFolder( object sender, ScanningFolderEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.ScanningFolder != null )
      {
        this.ScanningFolder( sender, e );
      }
    }

    protected internal virtual void OnItemException( object sender, ItemExceptionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.ItemException != null )
      {
        this.ItemException( sender, e );
      }
    }

    protected internal virtual void OnPathException( object sender, PathExceptionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.PathException != null )
      {
        this.PathException( sender, e );
      }
    }

    protected internal virtual void OnAddingItemToProcess( object sender, ItemProcessingEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.AddingItemToProcess != null )
      {
        this.AddingItemToProcess( sender, e );
      }
    }

    protected internal virtual void OnPropertiesAppliedToItem( object sender, ItemProcessingEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.PropertiesAppliedToItem != null )
      {
        this.PropertiesAppliedToItem( sender, e );
      }
    }

    #endregion

    #region Protected members

    /// <summary>
    /// Every "On" method calls this and throws ArgumentNullException for whichever argument is
    /// null.
    /// </summary>
    protected void ValidateParams( object sender, FileSystemEventArgs e )
    {
      if( sender == null )
        throw new ArgumentNullException( "sender", "Unable to raise an event from a null sender." );

      if( e == null )
        throw new ArgumentNullException( "e", "Unable to raise an event with null argument object." );
    }

    #endregion
  }
}
