/*
 * Holds the synchronization events that callers subscribe to, with one public event for each kind
 * of notification. Each event has a Wants property, which is true only while a handler is
 * attached. It also has an OnXxx method, which rejects a null argument object and then raises the
 * event. CreateSession ties this object and the file system event data into a
 * SynchronizationEventsSession. Empty returns a shared EmptySynchronizationEvents, whose Wants
 * properties are all false and whose OnXxx methods do nothing.
 */
using System;

using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  public class SynchronizationEvents
  {

    #region Members

    /// <summary>
    /// Created once when the class is first used, and shared by every caller of Empty.
    /// </summary>
    private static EmptySynchronizationEvents m_empty = new EmptySynchronizationEvents();

    #endregion


    #region Statics

    /// <summary>
    /// Handlers attached to this instance's events never run, because its OnXxx overrides do not
    /// raise them. Its Wants properties stay false even when handlers are attached.
    /// </summary>
    public static SynchronizationEvents Empty
    {
      get
      {
        return SynchronizationEvents.m_empty;
      }
    }

    #endregion

    #region Constructors

    public SynchronizationEvents()
    {

    }

    #endregion


    #region Virtual Methods

    /// <summary>
    /// The arguments are passed on in a different order: this object,
    /// synchronizationEventsUserData, fileSystemEvents, fileSystemEventsUserData, sender. A
    /// subclass can override this method to return its own session type.
    /// </summary>
    public virtual SynchronizationEventsSession CreateSession( FileSystemEvents fileSystemEvents, object fileSystemEventsUserData, object sender, object synchronizationEventsUserData )
    {
      return new SynchronizationEventsSession( this, synchronizationEventsUserData, fileSystemEvents, fileSystemEventsUserData, sender );
    }

    #region WantsXxx

    /// <summary>
    /// Each Wants property is true exactly while its event has at least one handler. This lets a
    /// caller learn whether anyone will receive an event before it builds the event arguments.
    /// Subclasses can override these properties to force an answer.
    /// </summary>
    protected internal virtual bool WantsCompareFileData
    {
      get
      {
        return ( this.CompareFileData != null );
      }
    }

    protected internal virtual bool WantsConflict
    {
      get
      {
        return ( this.Conflict != null );
      }
    }

    protected internal virtual bool WantsGetSynchronizationFileFromFolder
    {
      get
      {
        return ( this.GettingSynchronizationFileFromFolder != null );
      }
    }

    protected internal virtual bool WantsAnalysis
    {
      get
      {
        return ( this.Analysis != null );
      }
    }

    protected internal virtual bool WantsLoadingMetaData
    {
      get
      {
        return ( this.LoadingMetaData != null );
      }
    }

    protected internal virtual bool WantsMetaDataLoaded
    {
      get
      {
        return ( this.MetaDataLoaded != null );
      }
    }

    protected internal virtual bool WantsSavingMetaData
    {
      get
      {
        return ( this.SavingMetaData != null );
      }
    }

    protected internal virtual bool WantsMetaDataSaved
    {
      get
      {
        return ( this.MetaDataSaved != null );
      }
    }

    protected internal virtual bool WantsFolderSynchronizationProgression
    {
      get
      {
        return ( this.FolderSynchronizationProgression != null );
      }
    }

    protected internal virtual bool WantsSynchronizationProgression
    {
      get
      {
        return ( this.SynchronizationProgression != null );
      }
    }

    protected internal virtual bool WantsFolderOperationAnalysis
    {
      get
      {
        return ( this.FolderOperationAnalysis != null );
      }
    }

    #endregion

    #region OnXxx

    #region MetaData

    /// <summary>
    /// Every OnXxx method follows this form: ValidateParams throws ArgumentNullException for a null
    /// e, and then the event is raised only if it has handlers. An override that does not call the
    /// base method skips both steps.
    /// </summary>
    protected internal virtual void OnLoadingMetaData( object sender, SynchronizationMetaDataLoadEventArgs e )
    {
      this.ValidateParams( sender, e );

      // Without this check, raising an event with no handlers would throw NullReferenceException.
      if( this.LoadingMetaData != null )
        this.LoadingMetaData( sender, e );
    }

    /// <summary>
    /// LoadingMetaData and MetaDataLoaded share MetaDataLoadEventHandler. The saving pair below
    /// uses MetaDataEventHandler.
    /// </summary>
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

    #endregion

    /// <summary>
    /// File comparison, conflicts, folder lookups, analysis and progress below use the same
    /// validate-then-raise form as the metadata events.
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

    #endregion

    #endregion

    #region Protected Methods

    /// <summary>
    /// The sender is not checked and may be null. Only the argument object is required.
    /// </summary>
    protected void ValidateParams( object sender, SynchronizationEventArgs e )
    {
      //sender can be null

      if( e == null )
        throw new ArgumentNullException( "e", "Unable to raise an event with null argument object." );
    }

    #endregion
  }

  /// <summary>
  /// Returned by SynchronizationEvents.Empty. All eleven Wants overrides return false and every
  /// OnXxx override is empty. It therefore neither validates arguments nor raises events, even if
  /// handlers were added to its public events.
  /// </summary>
  internal class EmptySynchronizationEvents : SynchronizationEvents
  {
    #region Overrided Members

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
    /// A null e is accepted here, unlike in the base method, because ValidateParams is not called.
    /// </summary>
    protected internal override void OnLoadingMetaData( object sender, SynchronizationMetaDataLoadEventArgs e )
    {
    }

    protected internal override void OnMetaDataLoaded( object sender, SynchronizationMetaDataLoadEventArgs e )
    {
    }

    protected internal override void OnSavingMetaData( object sender, SynchronizationMetaDataEventArgs e )
    {
    }

    protected internal override void OnMetaDataSaved( object sender, SynchronizationMetaDataEventArgs e )
    {
    }

    protected internal override void OnCompareFileData( object sender, SynchronizationCompareFileDataEventArgs e )
    {
    }

    protected internal override void OnConflict( object sender, SynchronizationConflictEventArgs e )
    {
    }

    protected internal override void OnGettingSynchronizationFileFromFolder( object sender, GetSynchronizationFileFromFolderEventArgs e )
    {
    }

    protected internal override void OnAnalysis( object sender, SynchronizationAnalysisEventArgs e )
    {
    }

    protected internal override void OnFolderOperationAnalysis( object sender, SynchronizationFolderAnalysisEventArgs e )
    {
    }

    protected internal override void OnFolderSynchronizationProgression( object sender, FolderSynchronizationProgressionEventArgs e )
    {
    }

    protected internal override void OnSynchronizationProgression( object sender, SynchronizationProgressionEventArgs e )
    {
    }

    #endregion
  }
}
