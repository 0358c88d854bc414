/*
 * Holds the public events a synchronization raises, the protected On methods that raise them, and
 * Wants properties that report whether a handler is attached. Each On method first rejects a null
 * argument object, then invokes its event only if it has subscribers. Callers can check the
 * matching Wants property first and skip building event arguments that nobody will read. Empty
 * exposes a shared instance whose Wants properties are all false and whose On methods do nothing,
 * and CreateSession binds an events object to per-run user data and a sender.
 */
using System;
using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  public class SynchronizationEvents
  {
    public SynchronizationEvents()
      : base()
    {
    }

    /// <summary>
    /// Returns the same shared object every time; handlers attached to it through its public events
    /// are never raised, because its On overrides do nothing.
    /// </summary>
    public static SynchronizationEvents Empty
    {
      get
      {
        return SynchronizationEvents.m_empty;
      }
    }

    /// <summary>
    /// Created once when the type is initialized and shared by every caller of Empty.
    /// </summary>
    static EmptySynchronizationEvents m_empty = new EmptySynchronizationEvents();

    /// <summary>
    /// The argument order differs from the constructor's: the session receives this object first,
    /// then the synchronization user data, then the file system events, their user data and the
    /// sender.
    /// </summary>
    public virtual SynchronizationEventsSession CreateSession( FileSystemEvents fileSystemEvents, object fileSystemEventsUserData, object sender, object synchronizationEventsUserData )
    {
      return new SynchronizationEventsSession( this, synchronizationEventsUserData, fileSystemEvents, fileSystemEventsUserData, sender );
    }

    #region Dynamic methods (optimization)

    /// <summary>
    /// True once at least one handler is subscribed to LoadingMetaData; each other Wants property
    /// follows the same rule for its own event, and all are virtual so that
    /// EmptySynchronizationEvents can force false.
    /// </summary>
    protected internal virtual bool WantsLoadingMetaData
    {
      get
      {
        return ( LoadingMetaData != null );
      }
    }

    protected internal virtual bool WantsMetaDataLoaded
    {
      get
      {
        return ( MetaDataLoaded != null );
      }
    }

    protected internal virtual bool WantsSavingMetaData
    {
      get
      {
        return ( SavingMetaData != null );
      }
    }

    protected internal virtual bool WantsMetaDataSaved
    {
      get
      {
        return ( MetaDataSaved != null );
      }
    }

    protected internal virtual bool WantsCompareFileData
    {
      get
      {
        return ( CompareFileData != null );
      }
    }

    protected internal virtual bool WantsConflict
    {
      get
      {
        return ( Conflict != null );
      }
    }

    protected internal virtual bool WantsGetSynchronizationFileFromFolder
    {
      get
      {
        return ( GettingSynchronizationFileFromFolder != null );
      }
    }

    protected internal virtual bool WantsAnalysis
    {
      get
      {
        return ( Analysis != null );
      }
    }

    protected internal virtual bool WantsFolderOperationAnalysis
    {
      get
      {
        return ( FolderOperationAnalysis != null );
      }
    }

    protected internal virtual bool WantsFolderSynchronizationProgression
    {
      get
      {
        return ( FolderSynchronizationProgression != null );
      }
    }

    protected internal virtual bool WantsSynchronizationProgression
    {
      get
      {
        return ( SynchronizationProgression != null );
      }
    }

    #endregion

    #region Dynamic events

    /// <summary>
    /// Checks the arguments, then raises LoadingMetaData if anyone subscribed. Every On method
    /// below follows this check-then-raise order, so a null argument object throws even when no
    /// handler is attached.
    /// </summary>
    protected internal virtual void OnLoadingMetaData( object sender, SynchronizationMetaDataLoadEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.LoadingMetaData != null )
        this.LoadingMetaData( sender, e );
    }

    public event MetaDataLoadEventHandler LoadingMetaData;

    protected internal virtual void OnMetaDataLoaded( object sender, SynchronizationMetaDataLoadEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.MetaDataLoaded != null )
        this.MetaDataLoaded( sender, e );
    }

    public event MetaDataLoadEventHandler MetaDataLoaded;

    protected internal virtual void OnSavingMetaData( object sender, SynchronizationMetaDataEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.SavingMetaData != null )
        this.SavingMetaData( sender, e );
    }

    public event MetaDataEventHandler SavingMetaData;

    protected internal virtual void OnMetaDataSaved( object sender, SynchronizationMetaDataEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.MetaDataSaved != null )
        this.MetaDataSaved( sender, e );
    }

    public event MetaDataEventHandler MetaDataSaved;

    /// <summary>
    /// Handlers receive the same argument object, so any values they set on it are visible to the
    /// caller once this returns.
    /// </summary>
    protected internal virtual void OnCompareFileData( object sender, SynchronizationCompareFileDataEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.CompareFileData != null )
        this.CompareFileData( sender, e );
    }

    public event CompareFileDataEventHandler CompareFileData;

    protected internal virtual void OnConflict( object sender, SynchronizationConflictEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.Conflict != null )
        this.Conflict( sender, e );
    }

    public event ConflictEventHandler Conflict;

    protected internal virtual void OnGettingSynchronizationFileFromFolder( object sender, GetSynchronizationFileFromFolderEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.GettingSynchronizationFileFromFolder != null )
        this.GettingSynchronizationFileFromFolder( sender, e );
    }

    public event GetSynchronizationFileFromFolderEventHandler GettingSynchronizationFileFromFolder;

    protected internal virtual void OnAnalysis( object sender, SynchronizationAnalysisEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.Analysis != null )
        this.Analysis( sender, e );
    }

    public event AnalysisEventHandler Analysis;

    protected internal virtual void OnFolderOperationAnalysis( object sender, SynchronizationFolderAnalysisEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.FolderOperationAnalysis != null )
        this.FolderOperationAnalysis( sender, e );
    }

    public event FolderOperationAnalysisEventHandler FolderOperationAnalysis;

    protected internal virtual void OnFolderSynchronizationProgression( object sender, FolderSynchronizationProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.FolderSynchronizationProgression != null )
        this.FolderSynchronizationProgression( sender, e );
    }

    public event FolderSynchronizationProgressionEventHandler FolderSynchronizationProgression;

    protected internal virtual void OnSynchronizationProgression( object sender, SynchronizationProgressionEventArgs e )
    {
      this.ValidateParams( sender, e );

      if( this.SynchronizationProgression != null )
        this.SynchronizationProgression( sender, e );
    }

    public event SynchronizationProgressionEventHandler SynchronizationProgression;

    /// <summary>
    /// Only the argument object is checked, and sender may be null; the exception names the
    /// parameter e.
    /// </summary>
    protected void ValidateParams( object sender, SynchronizationEventArgs e )
    {
      if( e == null )
        throw new ArgumentNullException( "e", "Unable to raise an event with null argument object." );
    }

    #endregion
  }

  /// <summary>
  /// Used by Empty to turn every notification off: each Wants property returns false and each On
  /// override returns without raising anything.
  /// </summary>
  internal class EmptySynchronizationEvents : SynchronizationEvents
  {
    protected internal override bool WantsLoadingMetaData
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsMetaDataLoaded
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsSavingMetaData
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsMetaDataSaved
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsCompareFileData
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsConflict
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsGetSynchronizationFileFromFolder
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsAnalysis
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsFolderOperationAnalysis
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsFolderSynchronizationProgression
    {
      get
      {
        return false;
      }
    }

    protected internal override bool WantsSynchronizationProgression
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Unlike the base method, this override skips ValidateParams, so a null argument object does
    /// not throw here; the same holds for every override below.
    /// </summary>
    protected internal override void OnLoadingMetaData( object sender, SynchronizationMetaDataLoadEventArgs e )
    { }

    protected internal override void OnMetaDataLoaded( object sender, SynchronizationMetaDataLoadEventArgs e )
    { }

    protected internal override void OnSavingMetaData( object sender, SynchronizationMetaDataEventArgs e )
    { }

    protected internal override void OnMetaDataSaved( object sender, SynchronizationMetaDataEventArgs e )
    { }

    protected internal override void OnCompareFileData( object sender, SynchronizationCompareFileDataEventArgs e )
    { }

    protected internal override void OnConflict( object sender, SynchronizationConflictEventArgs e )
    { }

    protected internal override void OnGettingSynchronizationFileFromFolder( object sender, GetSynchronizationFileFromFolderEventArgs e )
    { }

    protected internal override void OnAnalysis( object sender, SynchronizationAnalysisEventArgs e )
    { }

    protected internal override void OnFolderOperationAnalysis( object sender, SynchronizationFolderAnalysisEventArgs e )
    { }

    protected internal override void OnFolderSynchronizationProgression( object sender, FolderSynchronizationProgressionEventArgs e )
    { }

    protected internal override void OnSynchronizationProgression( object sender, SynchronizationProgressionEventArgs e )
    { }
  }
}
