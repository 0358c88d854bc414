using System;
using System.Collections;
using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  /// <summary>
  /// What a synchronization did, as flags combined over every file and folder it processed.
  /// </summary>
  [Flags]
  public enum SynchronizationResult
  {
    None = 0,
    NoActionTaken = 0x0001,
    ItemsSynchronized = 0x0002,
    AllFilesEqual = 0x0004,
    Canceled = 0x0008,
    ConflictsDetected = 0x0010,
    FileSynchronization = 0x0020,
    FolderSynchronization = 0x0040,
    IrrelevantItemNotFound = 0x0080,
    MasterItemNotFound = 0x0100,
    MetadataLoaded = 0x0200,
    NoMasterItemChosen = 0x0400,
    Preview = 0x0800,
    SomeActionsSuspended = 0x1000,
    SomeItemsDeleted = 0x2000,
    SomeItemsFiltered = 0x4000
  }

  /// <summary>
  /// What is done to one item. The suspended actions (negative) are those the options did not
  /// allow: they are reported, not performed.
  /// </summary>
  public enum SynchronizationAction
  {
    SuspendedCreateOrOverwrite = -2,
    SuspendedDelete = -1,
    None = 0,
    Process = 1,
    Delete = 2,
    CreateOrOverwriteWithMaster = 3,
    OverwriteAttributesOnly = 4
  }

  /// <summary>
  /// Why an item conflicts with the master item.
  /// </summary>
  [Flags]
  public enum SynchronizationConflictReason
  {
    NoConflict = 0,
    MoreRecentThanMaster = 1,
    ModifiedAfterLastSynchronization = 2,
    SameDateAsMasterDifferentData = 4
  }

  /// <summary>
  /// How a synchronization behaves. Default gives a new object each time, so changing it never
  /// changes another caller's options.
  /// </summary>
  public class SynchronizationOptions : ICloneable
  {
    public SynchronizationOptions()
    {
    }

    public static SynchronizationOptions Default
    {
      get { return new SynchronizationOptions(); }
    }

    /// <summary>
    /// Items missing from the other locations are created there.
    /// </summary>
    public bool AllowCreations
    {
      get { return m_allowCreations; }
      set { m_allowCreations = value; }
    }

    /// <summary>
    /// Items missing from the master location are deleted from the others; otherwise the deletion
    /// is only reported as suspended.
    /// </summary>
    public bool AllowDeletions
    {
      get { return m_allowDeletions; }
      set { m_allowDeletions = value; }
    }

    /// <summary>
    /// On a conflict the most recent item stays the master; otherwise no master is chosen unless
    /// a Conflict handler picks one.
    /// </summary>
    public bool AutoConflictResolution
    {
      get { return m_autoConflictResolution; }
      set { m_autoConflictResolution = value; }
    }

    /// <summary>
    /// Files of the same size are compared byte by byte.
    /// </summary>
    public bool CompareFileData
    {
      get { return m_compareFileData; }
      set { m_compareFileData = value; }
    }

    public bool PerformRefresh
    {
      get { return m_performRefresh; }
      set { m_performRefresh = value; }
    }

    /// <summary>
    /// The actions are analysed and reported (SynchronizationResult.Preview) but not performed.
    /// </summary>
    public bool PreviewOnly
    {
      get { return m_previewOnly; }
      set { m_previewOnly = value; }
    }

    /// <summary>
    /// With a master folder, the other folders are scanned too (for items only they hold).
    /// </summary>
    public bool ProcessUnnecessaryFolders
    {
      get { return m_processUnnecessaryFolders; }
      set { m_processUnnecessaryFolders = value; }
    }

    public bool RecurseIntoSubFolders
    {
      get { return m_recurseIntoSubFolders; }
      set { m_recurseIntoSubFolders = value; }
    }

    /// <summary>
    /// The date of the last synchronization is kept (in the metadata item) and used to find the
    /// items modified since.
    /// </summary>
    public bool UseMetaData
    {
      get { return m_useMetaData; }
      set { m_useMetaData = value; }
    }

    public object Clone()
    {
      return this.MemberwiseClone();
    }

    private bool m_allowCreations = true;
    private bool m_allowDeletions; // = false
    private bool m_autoConflictResolution = true;
    private bool m_compareFileData = true;
    private bool m_performRefresh = true;
    private bool m_previewOnly; // = false
    private bool m_processUnnecessaryFolders; // = false
    private bool m_recurseIntoSubFolders = true;
    private bool m_useMetaData = true;
  }

  #region EasySynchronize parameters

  /// <summary>
  /// User data for both the file system and the synchronization events.
  /// </summary>
  public class UserDataParameter
  {
    public UserDataParameter( object userData )
    {
      m_userData = userData;
    }

    public object UserData
    {
      get { return m_userData; }
    }

    private object m_userData;
  }

  public class FileSystemEventsUserDataParameter
  {
    public FileSystemEventsUserDataParameter( object userData )
    {
      m_userData = userData;
    }

    public object UserData
    {
      get { return m_userData; }
    }

    private object m_userData;
  }

  public class SynchronizationEventsUserDataParameter
  {
    public SynchronizationEventsUserDataParameter( object userData )
    {
      m_userData = userData;
    }

    public object UserData
    {
      get { return m_userData; }
    }

    private object m_userData;
  }

  /// <summary>
  /// Where the metadata goes: a folder (one file per synchronized set) or a file.
  /// </summary>
  public class MetadataItemParameter
  {
    public MetadataItemParameter( FileSystemItem item )
    {
      m_item = item;
    }

    public FileSystemItem Item
    {
      get { return m_item; }
    }

    private FileSystemItem m_item;
  }

  /// <summary>
  /// The master item, by its index in the item list or by the item itself.
  /// </summary>
  public class MasterItemParameter
  {
    public MasterItemParameter( int index )
    {
      m_index = index;
    }

    public MasterItemParameter( FileSystemItem item )
    {
      m_index = -1;
      m_item = item;
    }

    public int Index
    {
      get { return m_index; }
    }

    public FileSystemItem Item
    {
      get { return m_item; }
    }

    private int m_index;
    private FileSystemItem m_item;
  }

  /// <summary>
  /// Items that never become the master, by index or by item.
  /// </summary>
  public class IrrelevantItemsParameter
  {
    public IrrelevantItemsParameter( params int[] indexes )
    {
      m_indexes = indexes;
    }

    public IrrelevantItemsParameter( params FileSystemItem[] items )
    {
      m_items = items;
    }

    public int[] Indexes
    {
      get { return m_indexes; }
    }

    public FileSystemItem[] Items
    {
      get { return m_items; }
    }

    private int[] m_indexes;
    private FileSystemItem[] m_items;
  }

  /// <summary>
  /// Commands inside an EasySynchronize parameter list; each is one shared instance, recognized
  /// by reference.
  /// </summary>
  public sealed class SynchronizeCommandParameter
  {
    private SynchronizeCommandParameter( string name )
    {
      m_name = name;
    }

    public static readonly SynchronizeCommandParameter ResetItemList = new SynchronizeCommandParameter( "ResetItemList" );
    public static readonly SynchronizeCommandParameter ResetFilterList = new SynchronizeCommandParameter( "ResetFilterList" );
    public static readonly SynchronizeCommandParameter ResetIrrelevantItemIndexList = new SynchronizeCommandParameter( "ResetIrrelevantItemIndexList" );
    public static readonly SynchronizeCommandParameter ResetParameters = new SynchronizeCommandParameter( "ResetParameters" );

    public override string ToString()
    {
      return m_name;
    }

    private string m_name;
  }

  #endregion

  /// <summary>
  /// Sorts int values (boxed in an ArrayList) in ascending order.
  /// </summary>
  internal class AscendingIntComparer : IComparer
  {
    public AscendingIntComparer()
    {
    }

    public int Compare( object x, object y )
    {
      return ( ( int )x ).CompareTo( ( int )y );
    }
  }

  /// <summary>
  /// Synchronization is licensed with the file system it works on: the licence check of
  /// Xceed.FileSystem runs whenever one of the items given to the Synchronizer is built. This
  /// assembly adds no check of its own.
  /// </summary>
  internal static class Licenser
  {
    internal static void VerifyLicense()
    {
    }
  }
}
