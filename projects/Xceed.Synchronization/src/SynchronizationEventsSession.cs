using System;
using System.Collections;
using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  /// <summary>
  /// The state of one synchronization: its events, user data, options, counters, the metadata
  /// read, and one reused args object per event (filled by the Set*Args methods, raised by the On*
  /// methods only when the events want them).
  /// </summary>
  public class SynchronizationEventsSession
  {
    public SynchronizationEventsSession( SynchronizationEvents synchronizationEvents, object synchronizationEventsUserData, FileSystemEvents fileSystemEvents, object fileSystemEventsUserData, object sender )
    {
      // A null events object becomes Empty, so the raisers below never check for null.
      m_synchronizationEvents = ( synchronizationEvents == null ) ? SynchronizationEvents.Empty : synchronizationEvents;
      m_userData = synchronizationEventsUserData;
      m_fileSystemEvents = ( fileSystemEvents == null ) ? FileSystemEvents.Empty : fileSystemEvents;
      m_fileSystemEventsUserData = fileSystemEventsUserData;
      m_sender = sender;

      // Each args object is made once and reused for the whole session. A handler that keeps one
      // sees it change on the next Set*Args call.
      m_metaDataLoadArgs = new SynchronizationMetaDataLoadEventArgs( this );
      // Saving uses plain metadata args; only loading uses the load-specific type.
      m_metaDataSaveArgs = new SynchronizationMetaDataEventArgs( this );
      m_compareFileDataArgs = new SynchronizationCompareFileDataEventArgs( this );
      m_conflictArgs = new SynchronizationConflictEventArgs( this );
      m_getFileFromFolderArgs = new GetSynchronizationFileFromFolderEventArgs( this );
      m_analysisArgs = new SynchronizationAnalysisEventArgs( this );
      m_folderOperationAnalysisArgs = new SynchronizationFolderAnalysisEventArgs( this );
      m_folderProgressionArgs = new FolderSynchronizationProgressionEventArgs( this );
      m_progressionArgs = new SynchronizationProgressionEventArgs( this );
    }

    #region Properties

    public SynchronizationEvents SynchronizationEvents
    {
      get { return m_synchronizationEvents; }
    }

    public FileSystemEvents FileSystemEvents
    {
      get { return m_fileSystemEvents; }
    }

    public object FileSystemEventsUserData
    {
      get { return m_fileSystemEventsUserData; }
    }

    public object UserData
    {
      get { return m_userData; }
      set { m_userData = value; }
    }

    public object Sender
    {
      get { return m_sender; }
    }

    public SynchronizationResult SynchronizationResult
    {
      get { return m_synchronizationResult; }
      set { m_synchronizationResult = value; }
    }

    public SynchronizationOptions Options
    {
      get { return m_options; }
      set { m_options = value; }
    }

    /// <summary>
    /// The name of the set of items being synchronized, made from their names; it names the
    /// metadata. Empty: no metadata.
    /// </summary>
    public string Name
    {
      get { return m_name; }
      // Null is stored as empty, so Name is never null and an empty Name means no metadata.
      set { m_name = ( value == null ) ? string.Empty : value; }
    }

    public bool IsAFolderSynchronization
    {
      get { return m_isAFolderSynchronization; }
      set { m_isAFolderSynchronization = value; }
    }

    public bool EmptyFolder
    {
      get { return m_emptyFolder; }
      set { m_emptyFolder = value; }
    }

    /// <summary>
    /// Read from the metadata; DateTime.MaxValue when the items were never synchronized.
    /// </summary>
    public DateTime LastSynchronizationDate
    {
      get { return m_lastSynchronizationDate; }
      set { m_lastSynchronizationDate = value; }
    }

    public object LastSynchronizationChecksums
    {
      get { return m_lastSynchronizationChecksums; }
      set { m_lastSynchronizationChecksums = value; }
    }

    /// <summary>
    /// Per folder of a folder synchronization, the full names of the files already processed.
    /// </summary>
    public Hashtable[] ProcessedContent
    {
      get { return m_processedContent; }
      set { m_processedContent = value; }
    }

    public ProgressionInfo FilesItems
    {
      get { return m_filesItems; }
    }

    public ProgressionInfo FilesBytes
    {
      get { return m_filesBytes; }
    }

    public ProgressionInfo AllFilesItems
    {
      get { return m_allFilesItems; }
    }

    public ProgressionInfo AllFilesBytes
    {
      get { return m_allFilesBytes; }
    }

    public SynchronizationMetaDataLoadEventArgs MetaDataLoadArgs
    {
      get { return m_metaDataLoadArgs; }
    }

    public SynchronizationMetaDataEventArgs MetaDataSaveArgs
    {
      get { return m_metaDataSaveArgs; }
    }

    public SynchronizationCompareFileDataEventArgs CompareFileDataArgs
    {
      get { return m_compareFileDataArgs; }
    }

    public SynchronizationConflictEventArgs ConflictArgs
    {
      get { return m_conflictArgs; }
    }

    public GetSynchronizationFileFromFolderEventArgs GetFileFromFolderArgs
    {
      get { return m_getFileFromFolderArgs; }
    }

    public SynchronizationAnalysisEventArgs AnalysisArgs
    {
      get { return m_analysisArgs; }
    }

    public SynchronizationFolderAnalysisEventArgs FolderOperationAnalysisArgs
    {
      get { return m_folderOperationAnalysisArgs; }
    }

    public FolderSynchronizationProgressionEventArgs FolderSynchronizationProgressionArgs
    {
      get { return m_folderProgressionArgs; }
    }

    public SynchronizationProgressionEventArgs ProgressionArgs
    {
      get { return m_progressionArgs; }
    }

    #endregion

    #region Set*Args

    /// <summary>
    /// Each array comes with a flag: true gives the handler a copy, false the array itself (so
    /// what the handler changes in it is used).
    /// </summary>
    public void SetCompareFileDataArgs( bool componentComparesFiles, bool[] dataEqualToMaster, bool copyDataEqualToMaster, AbstractFile[] files, bool copyFiles, object[] filesToCompare, bool copyFilesToCompare, int masterFileIndex )
    {
      SynchronizationCompareFileDataEventArgs e = m_compareFileDataArgs;

      e.ComponentComparesFiles = componentComparesFiles;
      e.DataEqualToMaster = ( bool[] )Synchronizer.CopyArray( null, dataEqualToMaster, copyDataEqualToMaster );
      e.Files = ( AbstractFile[] )Synchronizer.CopyArray( null, files, copyFiles );
      e.FilesToCompare = ( object[] )Synchronizer.CopyArray( null, filesToCompare, copyFilesToCompare );
      e.MasterFileIndex = masterFileIndex;
    }

    public void SetConflictArgs( AbstractFile[] files, bool copyFiles, SynchronizationConflictReason[] reasons, bool copyReasons, SynchronizationAction[] actions, bool copyActions, int masterItemIndex, int newMasterItemIndex, bool cancel )
    {
      SynchronizationConflictEventArgs e = m_conflictArgs;

      e.Files = ( AbstractFile[] )Synchronizer.CopyArray( null, files, copyFiles );
      e.Reasons = ( SynchronizationConflictReason[] )Synchronizer.CopyArray( null, reasons, copyReasons );
      e.Actions = ( SynchronizationAction[] )Synchronizer.CopyArray( null, actions, copyActions );
      e.MasterItemIndex = masterItemIndex;
      // This is what OnConflict returns when no handler is hooked or none changes it.
      e.NewMasterItemIndex = newMasterItemIndex;
      e.Cancel = cancel;
    }

    public void SetGetFileFromFolderArgs( FileSystemItem[] items, bool copyItems, int masterItemIndex, AbstractFolder folder, AbstractFile file )
    {
      GetSynchronizationFileFromFolderEventArgs e = m_getFileFromFolderArgs;

      e.Items = ( FileSystemItem[] )Synchronizer.CopyArray( null, items, copyItems );
      e.MasterItemIndex = masterItemIndex;
      // Folder and file go through the two-argument overload so both paths fill them the same way.
      this.SetGetFileFromFolderArgs( folder, file );
    }

    /// <summary>
    /// Only the folder and file change here; Items and MasterItemIndex keep whatever the last call
    /// put in them.
    /// </summary>
    public void SetGetFileFromFolderArgs( AbstractFolder folder, AbstractFile file )
    {
      m_getFileFromFolderArgs.Folder = folder;
      m_getFileFromFolderArgs.SynchronizationFile = file;
    }

    public void SetAnalysisArgs( AbstractFile[] files, bool copyFiles, int masterFileIndex, SynchronizationAction[] actions, bool copyActions, SynchronizationConflictReason[] reasons, bool copyReasons, bool cancel )
    {
      SynchronizationAnalysisEventArgs e = m_analysisArgs;

      e.Files = ( AbstractFile[] )Synchronizer.CopyArray( null, files, copyFiles );
      e.MasterFileIndex = masterFileIndex;
      e.Actions = ( SynchronizationAction[] )Synchronizer.CopyArray( null, actions, copyActions );
      e.Reasons = ( SynchronizationConflictReason[] )Synchronizer.CopyArray( null, reasons, copyReasons );
      // This preset is what OnAnalysis returns when no handler changes it.
      e.Cancel = cancel;
    }

    public void SetFolderOperationAnalysisArgs( AbstractFolder[] folders, bool copyFolders, int masterItemIndex, SynchronizationAction[] actions, bool copyActions )
    {
      SynchronizationFolderAnalysisEventArgs e = m_folderOperationAnalysisArgs;

      e.Folders = ( AbstractFolder[] )Synchronizer.CopyArray( null, folders, copyFolders );
      e.MasterItemIndex = masterItemIndex;
      e.Actions = ( SynchronizationAction[] )Synchronizer.CopyArray( null, actions, copyActions );
    }

    /// <summary>
    /// The item list and the irrelevant indexes are always copied: the caller refills its own
    /// lists from them after the event.
    /// </summary>
    public void SetFolderProgressionArgs( FileSystemItem currentItem, IList items, SynchronizationOptions options, bool copyOptions, int masterItemIndex, FileSystemItem metaDataItem, IList irrelevantItemIndexes, Filter[] filters, bool copyFilters, bool cancel, bool abort )
    {
      FolderSynchronizationProgressionEventArgs e = m_folderProgressionArgs;

      e.CurrentItem = currentItem;
      // A null list becomes an empty one, so the handler never gets null.
      e.Items = ( items == null ) ? new ArrayList() : new ArrayList( items );
      // Options are cloned only when asked and not null; otherwise the handler gets the caller's
      // object.
      e.Options = ( copyOptions && ( options != null ) ) ? ( SynchronizationOptions )options.Clone() : options;
      e.MasterItemIndex = masterItemIndex;
      e.MetaDataItem = metaDataItem;
      // This list is copied just like Items, and null again becomes empty.
      e.IrrelevantItemIndexes = ( irrelevantItemIndexes == null ) ? new ArrayList() : new ArrayList( irrelevantItemIndexes );
      e.Filters = ( Filter[] )Synchronizer.CopyArray( null, filters, copyFilters );
      // Both presets stay in the args when no handler changes them.
      e.Cancel = cancel;
      e.Abort = abort;
    }

    #endregion

    #region Counters

    /// <summary>
    /// Bytes about to be processed (compared or copied), for the current files and in all.
    /// </summary>
    public void AddFilesBytesToProcess( long bytes )
    {
      // The same bytes are added to the current files' total and to the overall total.
      m_filesBytes.Total += bytes;
      m_allFilesBytes.Total += bytes;
    }

    /// <summary>
    /// Bytes and files just processed; raises SynchronizationProgression.
    /// </summary>
    public void OnProgression( long bytes, long items )
    {
      m_filesBytes.Processed += bytes;
      m_allFilesBytes.Processed += bytes;
      m_filesItems.Processed += items;
      m_allFilesItems.Processed += items;

      // The counters move whether or not anyone listens; only the event depends on
      // WantsSynchronizationProgression.
      if( m_synchronizationEvents.WantsSynchronizationProgression )
        m_synchronizationEvents.OnSynchronizationProgression( m_sender, m_progressionArgs );
    }

    /// <summary>
    /// The current files are done: whatever was announced and not reported is counted as
    /// processed, and a last progression is raised.
    /// </summary>
    public void OnCompleted()
    {
      // With Total 1000 and Processed 700, 300 is added to both processed counters. When Processed
      // already meets or passes Total, nothing is added and nothing is taken back.
      long bytes = m_filesBytes.Total - m_filesBytes.Processed;

      if( bytes > 0 )
      {
        m_filesBytes.Processed += bytes;
        m_allFilesBytes.Processed += bytes;
      }

      long items = m_filesItems.Total - m_filesItems.Processed;

      if( items > 0 )
      {
        m_filesItems.Processed += items;
        m_allFilesItems.Processed += items;
      }

      // The last progression is raised even when nothing was left to add.
      if( m_synchronizationEvents.WantsSynchronizationProgression )
        m_synchronizationEvents.OnSynchronizationProgression( m_sender, m_progressionArgs );
    }

    #endregion

    #region On* raisers

    /// <summary>
    /// Loading and loaded share one args object, so what a LoadingMetaData handler sets is still
    /// there for MetaDataLoaded.
    /// </summary>
    public void OnLoadingMetaData()
    {
      if( m_synchronizationEvents.WantsLoadingMetaData )
        m_synchronizationEvents.OnLoadingMetaData( m_sender, m_metaDataLoadArgs );
    }

    public void OnMetaDataLoaded()
    {
      if( m_synchronizationEvents.WantsMetaDataLoaded )
        m_synchronizationEvents.OnMetaDataLoaded( m_sender, m_metaDataLoadArgs );
    }

    /// <summary>
    /// Saving and saved share one args object the same way.
    /// </summary>
    public void OnSavingMetaData()
    {
      if( m_synchronizationEvents.WantsSavingMetaData )
        m_synchronizationEvents.OnSavingMetaData( m_sender, m_metaDataSaveArgs );
    }

    public void OnMetaDataSaved()
    {
      if( m_synchronizationEvents.WantsMetaDataSaved )
        m_synchronizationEvents.OnMetaDataSaved( m_sender, m_metaDataSaveArgs );
    }

    public void OnCompareFileData()
    {
      if( m_synchronizationEvents.WantsCompareFileData )
        m_synchronizationEvents.OnCompareFileData( m_sender, m_compareFileDataArgs );
    }

    /// <summary>
    /// Returns the master index the handlers chose (NewMasterItemIndex).
    /// </summary>
    public int OnConflict()
    {
      // With no handler the returned index is the one SetConflictArgs stored.
      if( m_synchronizationEvents.WantsConflict )
        m_synchronizationEvents.OnConflict( m_sender, m_conflictArgs );

      return m_conflictArgs.NewMasterItemIndex;
    }

    public void OnGettingSynchronizationFileFromFolder()
    {
      if( m_synchronizationEvents.WantsGetSynchronizationFileFromFolder )
        m_synchronizationEvents.OnGettingSynchronizationFileFromFolder( m_sender, m_getFileFromFolderArgs );
    }

    /// <summary>
    /// Returns true when a handler cancelled.
    /// </summary>
    public bool OnAnalysis()
    {
      if( m_synchronizationEvents.WantsAnalysis )
        m_synchronizationEvents.OnAnalysis( m_sender, m_analysisArgs );

      return m_analysisArgs.Cancel;
    }

    public void OnFolderOperationAnalysis()
    {
      if( m_synchronizationEvents.WantsFolderOperationAnalysis )
        m_synchronizationEvents.OnFolderOperationAnalysis( m_sender, m_folderOperationAnalysisArgs );
    }

    public void OnFolderSynchronizationProgression()
    {
      if( m_synchronizationEvents.WantsFolderSynchronizationProgression )
        m_synchronizationEvents.OnFolderSynchronizationProgression( m_sender, m_folderProgressionArgs );
    }

    #endregion

    private SynchronizationEvents m_synchronizationEvents;
    private FileSystemEvents m_fileSystemEvents;
    private object m_fileSystemEventsUserData;
    private object m_userData;
    private object m_sender;

    private SynchronizationResult m_synchronizationResult = SynchronizationResult.None;
    private SynchronizationOptions m_options = SynchronizationOptions.Default;
    private string m_name = string.Empty;
    private bool m_isAFolderSynchronization; // = false
    private bool m_emptyFolder; // = false
    private DateTime m_lastSynchronizationDate = DateTime.MaxValue;
    private object m_lastSynchronizationChecksums; // = null
    private Hashtable[] m_processedContent; // = null

    /// <summary>
    /// The current-files counters and the overall ones start at zero together; this class never
    /// resets either pair.
    /// </summary>
    private ProgressionInfo m_filesItems = new ProgressionInfo();
    private ProgressionInfo m_filesBytes = new ProgressionInfo();
    private ProgressionInfo m_allFilesItems = new ProgressionInfo();
    private ProgressionInfo m_allFilesBytes = new ProgressionInfo();

    private SynchronizationMetaDataLoadEventArgs m_metaDataLoadArgs;
    private SynchronizationMetaDataEventArgs m_metaDataSaveArgs;
    private SynchronizationCompareFileDataEventArgs m_compareFileDataArgs;
    private SynchronizationConflictEventArgs m_conflictArgs;
    private GetSynchronizationFileFromFolderEventArgs m_getFileFromFolderArgs;
    private SynchronizationAnalysisEventArgs m_analysisArgs;
    private SynchronizationFolderAnalysisEventArgs m_folderOperationAnalysisArgs;
    private FolderSynchronizationProgressionEventArgs m_folderProgressionArgs;
    private SynchronizationProgressionEventArgs m_progressionArgs;
  }
}
