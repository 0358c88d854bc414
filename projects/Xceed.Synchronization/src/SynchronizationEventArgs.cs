using System;
using System.Collections;
using System.Xml;
using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  public delegate void MetaDataLoadEventHandler( object sender, SynchronizationMetaDataLoadEventArgs e );

  public delegate void MetaDataEventHandler( object sender, SynchronizationMetaDataEventArgs e );

  public delegate void CompareFileDataEventHandler( object sender, SynchronizationCompareFileDataEventArgs e );

  public delegate void ConflictEventHandler( object sender, SynchronizationConflictEventArgs e );

  public delegate void GetSynchronizationFileFromFolderEventHandler( object sender, GetSynchronizationFileFromFolderEventArgs e );

  public delegate void AnalysisEventHandler( object sender, SynchronizationAnalysisEventArgs e );

  public delegate void FolderOperationAnalysisEventHandler( object sender, SynchronizationFolderAnalysisEventArgs e );

  public delegate void FolderSynchronizationProgressionEventHandler( object sender, FolderSynchronizationProgressionEventArgs e );

  public delegate void SynchronizationProgressionEventHandler( object sender, SynchronizationProgressionEventArgs e );

  /// <summary>
  /// Base of the synchronization events' args: the user data of the synchronization (a handler
  /// may replace it for the following events) and the session's counters.
  /// </summary>
  public class SynchronizationEventArgs : EventArgs
  {
    internal SynchronizationEventArgs( SynchronizationEventsSession session )
    {
      m_session = session;
    }

    public object UserData
    {
      get { return m_session.UserData; }
      set { m_session.UserData = value; }
    }

    /// <summary>
    /// The name of the synchronized set (it names its metadata).
    /// </summary>
    public string Name
    {
      get { return m_session.Name; }
    }

    public SynchronizationOptions Options
    {
      get { return m_session.Options; }
    }

    internal SynchronizationEventsSession Session
    {
      get { return m_session; }
    }

    private SynchronizationEventsSession m_session;
  }

  /// <summary>
  /// Saving metadata: a handler may give its own XML writer/reader, or set
  /// ComponentAccessesMetaDataFileData to false to keep the component from writing the data.
  /// </summary>
  public class SynchronizationMetaDataEventArgs : SynchronizationEventArgs
  {
    internal SynchronizationMetaDataEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public FileSystemItem MetaDataItem
    {
      get { return m_metaDataItem; }
      set { m_metaDataItem = value; }
    }

    public AbstractFile MetaDataFile
    {
      get { return m_metaDataFile; }
      set { m_metaDataFile = value; }
    }

    public XmlReader MetaDataXmlReader
    {
      get { return m_metaDataXmlReader; }
      set { m_metaDataXmlReader = value; }
    }

    public XmlWriter MetaDataXmlWriter
    {
      get { return m_metaDataXmlWriter; }
      set { m_metaDataXmlWriter = value; }
    }

    public bool ComponentAccessesMetaDataFileData
    {
      get { return m_componentAccessesMetaDataFileData; }
      set { m_componentAccessesMetaDataFileData = value; }
    }

    public DateTime LastSynchronizationDate
    {
      get { return this.Session.LastSynchronizationDate; }
    }

    private FileSystemItem m_metaDataItem;
    private AbstractFile m_metaDataFile;
    private XmlReader m_metaDataXmlReader;
    private XmlWriter m_metaDataXmlWriter;
    private bool m_componentAccessesMetaDataFileData = true;
  }

  /// <summary>
  /// Loading metadata; Cancel stops the synchronization.
  /// </summary>
  public class SynchronizationMetaDataLoadEventArgs : SynchronizationMetaDataEventArgs
  {
    internal SynchronizationMetaDataLoadEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    private bool m_cancel;
  }

  /// <summary>
  /// Comparing the data of the files with the master's. A handler may compare some files itself:
  /// it sets their DataEqualToMaster entry and nulls their FilesToCompare entry; clearing
  /// ComponentComparesFiles stops the component's own byte comparison.
  /// </summary>
  public class SynchronizationCompareFileDataEventArgs : SynchronizationEventArgs
  {
    internal SynchronizationCompareFileDataEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public bool ComponentComparesFiles
    {
      get { return m_componentComparesFiles; }
      set { m_componentComparesFiles = value; }
    }

    public bool[] DataEqualToMaster
    {
      get { return m_dataEqualToMaster; }
      internal set { m_dataEqualToMaster = value; }
    }

    public AbstractFile[] Files
    {
      get { return m_files; }
      internal set { m_files = value; }
    }

    public object[] FilesToCompare
    {
      get { return m_filesToCompare; }
      internal set { m_filesToCompare = value; }
    }

    public int MasterFileIndex
    {
      get { return m_masterFileIndex; }
      internal set { m_masterFileIndex = value; }
    }

    private bool m_componentComparesFiles;
    private bool[] m_dataEqualToMaster;
    private AbstractFile[] m_files;
    private object[] m_filesToCompare;
    private int m_masterFileIndex = -1;
  }

  /// <summary>
  /// Files conflict with the master. NewMasterItemIndex is the master that will be used (-1: none,
  /// nothing is copied); Cancel stops the synchronization.
  /// </summary>
  public class SynchronizationConflictEventArgs : SynchronizationEventArgs
  {
    internal SynchronizationConflictEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public AbstractFile[] Files
    {
      get { return m_files; }
      internal set { m_files = value; }
    }

    public SynchronizationConflictReason[] Reasons
    {
      get { return m_reasons; }
      internal set { m_reasons = value; }
    }

    public SynchronizationAction[] Actions
    {
      get { return m_actions; }
      internal set { m_actions = value; }
    }

    public int MasterItemIndex
    {
      get { return m_masterItemIndex; }
      internal set { m_masterItemIndex = value; }
    }

    public int NewMasterItemIndex
    {
      get { return m_newMasterItemIndex; }
      set { m_newMasterItemIndex = value; }
    }

    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    private AbstractFile[] m_files;
    private SynchronizationConflictReason[] m_reasons;
    private SynchronizationAction[] m_actions;
    private int m_masterItemIndex = -1;
    private int m_newMasterItemIndex = -1;
    private bool m_cancel;
  }

  /// <summary>
  /// Files and folders are synchronized together: each folder is replaced by the file it holds
  /// under the reference name. A handler may give another SynchronizationFile, or null to leave
  /// the folder out.
  /// </summary>
  public class GetSynchronizationFileFromFolderEventArgs : SynchronizationEventArgs
  {
    internal GetSynchronizationFileFromFolderEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public FileSystemItem[] Items
    {
      get { return m_items; }
      internal set { m_items = value; }
    }

    public int MasterItemIndex
    {
      get { return m_masterItemIndex; }
      internal set { m_masterItemIndex = value; }
    }

    public AbstractFolder Folder
    {
      get { return m_folder; }
      internal set { m_folder = value; }
    }

    public AbstractFile SynchronizationFile
    {
      get { return m_synchronizationFile; }
      set { m_synchronizationFile = value; }
    }

    private FileSystemItem[] m_items;
    private int m_masterItemIndex = -1;
    private AbstractFolder m_folder;
    private AbstractFile m_synchronizationFile;
  }

  /// <summary>
  /// The actions decided for a set of files. A handler may change Actions, choose another master
  /// (the analysis is then redone) or Cancel.
  /// </summary>
  public class SynchronizationAnalysisEventArgs : SynchronizationEventArgs
  {
    internal SynchronizationAnalysisEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public AbstractFile[] Files
    {
      get { return m_files; }
      internal set { m_files = value; }
    }

    public int MasterFileIndex
    {
      get { return m_masterFileIndex; }
      set { m_masterFileIndex = value; }
    }

    public SynchronizationAction[] Actions
    {
      get { return m_actions; }
      internal set { m_actions = value; }
    }

    public SynchronizationConflictReason[] Reasons
    {
      get { return m_reasons; }
      internal set { m_reasons = value; }
    }

    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    private AbstractFile[] m_files;
    private int m_masterFileIndex = -1;
    private SynchronizationAction[] m_actions;
    private SynchronizationConflictReason[] m_reasons;
    private bool m_cancel;
  }

  /// <summary>
  /// The actions decided for a set of folders (create or delete); a handler may change Actions.
  /// </summary>
  public class SynchronizationFolderAnalysisEventArgs : SynchronizationEventArgs
  {
    internal SynchronizationFolderAnalysisEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public AbstractFolder[] Folders
    {
      get { return m_folders; }
      internal set { m_folders = value; }
    }

    public int MasterItemIndex
    {
      get { return m_masterItemIndex; }
      internal set { m_masterItemIndex = value; }
    }

    public SynchronizationAction[] Actions
    {
      get { return m_actions; }
      internal set { m_actions = value; }
    }

    private AbstractFolder[] m_folders;
    private int m_masterItemIndex = -1;
    private SynchronizationAction[] m_actions;
  }

  /// <summary>
  /// One file of a folder synchronization is about to be synchronized with its counterparts
  /// (Items). A handler may change the items and the parameters for this file, Cancel this file or
  /// Abort the whole synchronization.
  /// </summary>
  public class FolderSynchronizationProgressionEventArgs : SynchronizationEventArgs
  {
    internal FolderSynchronizationProgressionEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public FileSystemItem CurrentItem
    {
      get { return m_currentItem; }
      internal set { m_currentItem = value; }
    }

    public ArrayList Items
    {
      get { return m_items; }
      internal set { m_items = value; }
    }

    public new SynchronizationOptions Options
    {
      get { return m_options; }
      set { m_options = value; }
    }

    public int MasterItemIndex
    {
      get { return m_masterItemIndex; }
      set { m_masterItemIndex = value; }
    }

    public FileSystemItem MetaDataItem
    {
      get { return m_metaDataItem; }
      set { m_metaDataItem = value; }
    }

    public ArrayList IrrelevantItemIndexes
    {
      get { return m_irrelevantItemIndexes; }
      internal set { m_irrelevantItemIndexes = value; }
    }

    public Filter[] Filters
    {
      get { return m_filters; }
      set { m_filters = value; }
    }

    public bool Cancel
    {
      get { return m_cancel; }
      set { m_cancel = value; }
    }

    public bool Abort
    {
      get { return m_abort; }
      set { m_abort = value; }
    }

    private FileSystemItem m_currentItem;
    private ArrayList m_items;
    private SynchronizationOptions m_options;
    private int m_masterItemIndex = -1;
    private FileSystemItem m_metaDataItem;
    private ArrayList m_irrelevantItemIndexes;
    private Filter[] m_filters;
    private bool m_cancel;
    private bool m_abort;
  }

  /// <summary>
  /// Progress of the data processed (compared or copied): for the current set of files and for
  /// the whole synchronization.
  /// </summary>
  public class SynchronizationProgressionEventArgs : SynchronizationEventArgs
  {
    internal SynchronizationProgressionEventArgs( SynchronizationEventsSession session )
      : base( session )
    {
    }

    public ProgressionInfo FilesBytes
    {
      get { return this.Session.FilesBytes; }
    }

    public ProgressionInfo FilesItems
    {
      get { return this.Session.FilesItems; }
    }

    public ProgressionInfo AllFilesBytes
    {
      get { return this.Session.AllFilesBytes; }
    }

    public ProgressionInfo AllFilesItems
    {
      get { return this.Session.AllFilesItems; }
    }
  }
}
