/*
 * Synchronizes a set of files or folders so that they match a chosen master item. Every public
 * entry point gathers its parameters and ends in the full Synchronize overload, which wraps the
 * lists and calls DoSynchronize. DoSynchronize uses Stage1MasterItem to filter the items, pick a
 * master and name the set. For files it then runs conflict resolution, analysis and file
 * operations, with optional XML metadata that stores the last synchronization date. For folders it
 * walks each folder's files, calls DoSynchronize for each file group and then for each subfolder
 * set to create or delete folders, and a SynchronizationEventsSession carries options, result
 * flags, event args and per-folder processed tables through all these calls.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;

using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  public sealed class Synchronizer
  {
    #region Private static fields

    /// <summary>
    /// Sentinel stored as the value in the per-folder processed-content tables. Only the presence
    /// of a key is ever checked, so any non-null object would serve.
    /// </summary>
    private static object Processed = new object();
    /// <summary>
    /// Sorts the irrelevant index list before each run; RemoveItemFromWorkList depends on that
    /// order when it shifts or drops indexes.
    /// </summary>
    private static AscendingIntComparer AscendingIntComparer = new AscendingIntComparer();
    /// <summary>
    /// UTF-16 encoding shared by the checksum of item names and by the metadata writer, so the
    /// bytes hashed for a given name stay the same from run to run.
    /// </summary>
    private static Encoding Encoding = new UnicodeEncoding();
    /// <summary>
    /// Cache behind DefaultMetadataItem; it is filled on first access and then shared by every
    /// later call.
    /// </summary>
    private static AbstractFolder m_defaultMetadataFolder = null;

    #endregion


    #region Private constructors

    /// <summary>
    /// The class has only static members, and this private constructor keeps it from being
    /// instantiated.
    /// </summary>
    private Synchronizer()
    {
    }

    #endregion
    
    
    #region Public methods
    
    /// <summary>
    /// Accepts parameters in any order and nesting, sorts each one into its role by runtime type,
    /// then hands everything to the full Synchronize overload. Later values of single settings
    /// replace earlier ones, lists accumulate, and the SynchronizeCommandParameter markers clear
    /// whatever came before them, so order matters. Example: (folderA, folderB, ResetItemList,
    /// folderC) synchronizes only folderC. A null or empty array returns NoActionTaken without
    /// touching anything.
    /// </summary>
    public static SynchronizationResult EasySynchronize(params object[] parameters)
    {
      if( parameters == null || parameters.Length == 0 )
        return SynchronizationResult.NoActionTaken;
      
      SynchronizationResult result = SynchronizationResult.None;
      
      WorkArrayList items = new WorkArrayList();
      WorkArrayList filters = new WorkArrayList();
      
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      SynchronizationEvents synchronizationEvents = SynchronizationEvents.Empty;
      object fileSystemEventsUserData = null;
      object synchronizationEventsUserData = null;

      SynchronizationOptions options = SynchronizationOptions.Default;
      
      FileSystemItem
        metaDataItem = DefaultMetadataItem;
        
      int
        masterItemIndex = -1;
        
      FileSystemItem
        metaMasterItem = null;
        
      // Holds either int indexes or FileSystemItem objects, and the code keeps it to one kind:
      // adding one kind while the first entry is the other kind clears the list first. Items are
      // turned into indexes once parsing is done.
      WorkArrayList irrelevantItemIndexes = new WorkArrayList();
        

      items.Clear();
      filters.Clear();
      irrelevantItemIndexes.Clear();

      fileSystemEvents = FileSystemEvents.Empty;
      synchronizationEvents = SynchronizationEvents.Empty;
      fileSystemEventsUserData = null;
      synchronizationEventsUserData = null;
      options = SynchronizationOptions.Default;
      metaDataItem = DefaultMetadataItem;
      masterItemIndex = -1;
      metaMasterItem = null;

      Array array;
      
      // The 'stack' allows us to handle parameter parts which
      // were themselves lists.
      System.Collections.Stack stack = null;
      // Enumeration is iterative. When a parameter is itself a collection, the current enumerator
      // is pushed and the inner one becomes current, so nested lists of any depth are flattened
      // without recursion.
      System.Collections.IEnumerator e = parameters.GetEnumerator();
      
      e.Reset();
      
      // The outer loop resumes the enclosing enumerator each time an inner one is exhausted. It
      // ends once the stack is empty or was never created.
      while( true )
      {
      while( e.MoveNext() )
      {
        object parameter = e.Current;
        
        if( parameter == null )
          continue;
        
        // Typed arrays of items, filters or ints are taken whole. Any other array is descended
        // into like an enumerable, so an object[] of mixed parameters is parsed element by
        // element.
        if( (array=parameter as Array) != null )
        {
          Type arrayType = array.GetType();
          
          if( arrayType == typeof( FileSystemItem[] ) ||
            arrayType == typeof( AbstractFile[] ) ||
            arrayType == typeof( AbstractFolder[] ) )
          {
            items.AddRange( array );
          }
          else if( arrayType == typeof( Filter[] ) )
          {
            filters.AddRange( array );
          }
          else if( arrayType == typeof( int[] ) )
          {
            // Switching from item form to index form drops the irrelevant items gathered so far.
            if( irrelevantItemIndexes.Count > 0 && !(irrelevantItemIndexes[0] is int ) )
              irrelevantItemIndexes.Clear();
              
            irrelevantItemIndexes.AddRange( array );
          }
          else
          {
            // The first nesting also pushes the top-level enumerator, so popping the inner one
            // later leaves the top-level one on top to resume.
            if( stack == null )
            {
              stack = new Stack( 2 );
              stack.Push( e );
            }
            e = array.GetEnumerator();
            e.Reset();
            stack.Push( e );
          }
        }
        else
        {
          if( parameter is AbstractFile )
          {
            items.Add( parameter );
          }
          else if( parameter is AbstractFolder)
          {
            items.Add( parameter );
          }
          else if( parameter is Filter )
          {
            filters.Add( parameter );
          }
          else if( parameter is FileSystemEvents )
          {
            fileSystemEvents = (FileSystemEvents)parameter;
          }
          else if( parameter is SynchronizationEvents )
          {
            synchronizationEvents = (SynchronizationEvents)parameter;
          }
          else if( parameter is SynchronizationOptions )
          {
            options = (SynchronizationOptions)parameter;
          }
          else if( parameter is int )
          {
            // A bare int sets the master by position. A later MasterItemParameter with a
            // non-negative Index replaces it; one with a negative Index supplies an item that is
            // looked up after parsing.
            masterItemIndex = (int)parameter;
          }
          else if( parameter is UserDataParameter )
          {
			  // Sets both user data slots at once; a later event-specific parameter can override
			  // either of them.
			  UserDataParameter par = parameter as UserDataParameter;
            fileSystemEventsUserData = par.UserData;
            synchronizationEventsUserData = par.UserData;
          }
          else if( parameter is FileSystemEventsUserDataParameter )
          {
            fileSystemEventsUserData = ((FileSystemEventsUserDataParameter)parameter).UserData;
          }
          else if( parameter is SynchronizationEventsUserDataParameter )
          {
            synchronizationEventsUserData = ((SynchronizationEventsUserDataParameter)parameter).UserData;
          }
          else if( parameter is MetadataItemParameter )
          {
            metaDataItem = ((MetadataItemParameter)parameter).Item;
          }
          else if( parameter is MasterItemParameter )
          {
            MasterItemParameter masterItemParameter = parameter as MasterItemParameter;
            if( masterItemParameter.Index >= 0 )
              masterItemIndex = masterItemParameter.Index;
            else
              metaMasterItem = masterItemParameter.Item;
          }
          else if( parameter is IrrelevantItemsParameter )
          {
            IrrelevantItemsParameter irrelevantItemsParameter = parameter as IrrelevantItemsParameter;
            if( irrelevantItemsParameter.Indexes != null )
            {
              if( irrelevantItemIndexes.Count > 0 && !(irrelevantItemIndexes[0] is int ) )
                irrelevantItemIndexes.Clear();
              
              irrelevantItemIndexes.AddRange( irrelevantItemsParameter.Indexes );
            }
            else
            {
              if( irrelevantItemIndexes.Count > 0 && !(irrelevantItemIndexes[0] is FileSystemItem ) )
                irrelevantItemIndexes.Clear();
              
              irrelevantItemIndexes.AddRange( irrelevantItemsParameter.Items );
            }
          }
          else if( parameter == SynchronizeCommandParameter.ResetItemList )
          {
            items.Clear();
          }
          else if( parameter == SynchronizeCommandParameter.ResetFilterList )
          {
            filters.Clear();
          }
          else if( parameter == SynchronizeCommandParameter.ResetIrrelevantItemIndexList )
          {
            irrelevantItemIndexes.Clear();
          }
          else if( parameter == SynchronizeCommandParameter.ResetParameters )
          {
            items.Clear();
            filters.Clear();
            irrelevantItemIndexes.Clear();

            fileSystemEvents = FileSystemEvents.Empty;
            synchronizationEvents = SynchronizationEvents.Empty;
            fileSystemEventsUserData = null;
            synchronizationEventsUserData = null;
            options = SynchronizationOptions.Default;
            metaDataItem = DefaultMetadataItem;
            masterItemIndex = -1;
            metaMasterItem = null;
          }
          else if( parameter is IEnumerable )
          {
            if( stack == null )
            {
              stack = new Stack( 2 );
              stack.Push( e );
            }
            e = ((IEnumerable)parameter).GetEnumerator();
            e.Reset();
            stack.Push( e );
          }
          else
          {
            // An unrecognized value aborts the whole call before any synchronization starts.
            throw new ArgumentException( "The synchronize parameter array contains an unrecognized type.", "parameters" );
          }
        }
      }
      
      // Reaching this point means the current enumerator is exhausted. Pop removes it and Peek
      // resumes its parent. When the last pop empties the stack, the next pass finds the top
      // enumerator already exhausted and breaks out.
      if( stack == null || stack.Count <= 0 )
        break;
      
      stack.Pop();
      if( stack.Count > 0 )
        e = (IEnumerator)stack.Peek();
      }


      // Process metaMasterItem
      if( masterItemIndex < 0 && metaMasterItem != null )
      {
        // A master given as an item is used only when no index was given. It resolves to the last
        // position where the item matches, by reference or IsSameAs. Example: items (A, B, A) with
        // master A gives index 2.
        masterItemIndex = LastIndexOf( items, metaMasterItem );
        if( masterItemIndex < 0 )
          result |= SynchronizationResult.MasterItemNotFound;
      }
      
      // Process irrelevantItems
      if( irrelevantItemIndexes.Count > 0 && irrelevantItemIndexes[0] is FileSystemItem )
      {
        // Walks backwards so that RemoveAt does not shift entries still to be visited. Each item
        // becomes its last matching index; items not in the list are dropped and flagged
        // IrrelevantItemNotFound, which is merged with the result of the run.
        for( int i = irrelevantItemIndexes.Count - 1; i >= 0; i-- )
        {
          int index;
          FileSystemItem item = (FileSystemItem)irrelevantItemIndexes[i];
          if( (index = LastIndexOf( items, item ) ) >= 0 )
          {
            irrelevantItemIndexes[i] = index;
          }
          else
          {
            irrelevantItemIndexes.RemoveAt( i );
            result |= SynchronizationResult.IrrelevantItemNotFound;
          }
        }
      }
      
      // Both lists are WorkArrayList instances, so the full overload uses them as they are instead
      // of copying them.
      result |= Synchronize(
        fileSystemEvents, fileSystemEventsUserData,
        synchronizationEvents, synchronizationEventsUserData,
        options, masterItemIndex, metaDataItem,
        items, irrelevantItemIndexes,
        (Filter[])filters.ToArray( typeof( Filter ) ) );
      
      return result;
    }
    
    /// <summary>
    /// These convenience overloads fill the unspecified settings with empty events, default options
    /// and the shared in-memory metadata folder, with no irrelevant items. Overloads without a
    /// master index pass -1, meaning no master.
    /// </summary>
    public static SynchronizationResult Synchronize(
      Filter[] filters,
      params FileSystemItem[] items )
    {
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      SynchronizationEvents synchronizationEvents = SynchronizationEvents.Empty;
      SynchronizationOptions options = SynchronizationOptions.Default;
      FileSystemItem metaDataItem = DefaultMetadataItem;

      return Synchronize(
        fileSystemEvents, null,
        synchronizationEvents, null,
        options, -1, metaDataItem,
        items, null,
        filters );
    }
    
    public static SynchronizationResult Synchronize(
      FileSystemEvents fileSystemEvents,
      object fileSystemEventsUserData,
      SynchronizationEvents synchronizationEvents,
      object synchronizationEventsUserData,
      Filter[] filters,
      params FileSystemItem[] items )
    {
      SynchronizationOptions options = SynchronizationOptions.Default;
      FileSystemItem metaDataItem = DefaultMetadataItem;
      
      return Synchronize(
        fileSystemEvents, fileSystemEventsUserData,
        synchronizationEvents, synchronizationEventsUserData,
        options, -1, metaDataItem,
        items, null,
        filters );
    }
    
    public static SynchronizationResult Synchronize(
      Filter[] filters,
      int masterItemIndex,
      params FileSystemItem[] items )
    {
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      SynchronizationEvents synchronizationEvents = SynchronizationEvents.Empty;
      SynchronizationOptions options = SynchronizationOptions.Default;
      FileSystemItem metaDataItem = DefaultMetadataItem;

      return Synchronize(
        fileSystemEvents, null,
        synchronizationEvents, null,
        options, masterItemIndex, metaDataItem,
        items, null,
        filters );
    }

    public static SynchronizationResult Synchronize(
      FileSystemEvents fileSystemEvents,
      object fileSystemEventsUserData,
      SynchronizationEvents synchronizationEvents,
      object synchronizationEventsUserData,
      Filter[] filters,
      int masterItemIndex,
      params FileSystemItem[] items )
    {
      SynchronizationOptions options = SynchronizationOptions.Default;
      FileSystemItem metaDataItem = DefaultMetadataItem;
      
      return Synchronize(
        fileSystemEvents, fileSystemEventsUserData,
        synchronizationEvents, synchronizationEventsUserData,
        options, masterItemIndex, metaDataItem,
        items, null,
        filters );
    }

    public static SynchronizationResult Synchronize(
      FileSystemItem masterItem,
      SynchronizationOptions options,
      Filter[] filters,
      params FileSystemItem[] items )
    {
      FileSystemEvents fileSystemEvents = FileSystemEvents.Empty;
      SynchronizationEvents synchronizationEvents = SynchronizationEvents.Empty;

      return Synchronize(
        fileSystemEvents, null,
        synchronizationEvents, null,
        masterItem, options,
        filters,
        items );
    }
    
    public static SynchronizationResult Synchronize(
      FileSystemEvents fileSystemEvents,
      object fileSystemEventsUserData,
      SynchronizationEvents synchronizationEvents,
      object synchronizationEventsUserData,
      FileSystemItem masterItem,
      SynchronizationOptions options,
      Filter[] filters,
      params FileSystemItem[] items )
    {
      SynchronizationResult result;
      
      FileSystemItem metaDataItem = DefaultMetadataItem;
      int masterItemIndex = -1;
      result = SynchronizationResult.None;
      
      // The master item is resolved with LastIndexOf over the items. If it is absent,
      // MasterItemNotFound is set and the run goes on with no master.
      if( items != null && masterItem != null )
      {
        masterItemIndex = LastIndexOf( items, masterItem );
        if( masterItemIndex < 0 )
          result |= SynchronizationResult.MasterItemNotFound;
      }
      
      result |= Synchronize(
        fileSystemEvents, fileSystemEventsUserData,
        synchronizationEvents, synchronizationEventsUserData,
        options, masterItemIndex, metaDataItem,
        items, null,
        filters );
      
      return result;
    }

    /// <summary>
    /// Every public path ends here. Nulls become empty events, empty lists, default options and an
    /// empty filter array. Lists that are already WorkArrayList are used in place and can be
    /// changed by the run (items removed, folders swapped for files), while other lists are copied
    /// first. The irrelevant entries are expected as int indexes at this point. Result flags
    /// accumulate in the session and are returned as one combined value.
    /// </summary>
    public static SynchronizationResult Synchronize(
      FileSystemEvents fileSystemEvents,
      object fileSystemEventsUserData,
      SynchronizationEvents synchronizationEvents,
      object synchronizationEventsUserData,
      SynchronizationOptions options,
      int masterItemIndex,
      FileSystemItem metaDataItem,
      IList items,
      IList irrelevantItemIndexes,
      Filter[] filters )
    {
      Licenser.VerifyLicense();

      int
        end_code = 0;


      // Set defaults
      if( fileSystemEvents == null )
        fileSystemEvents = FileSystemEvents.Empty;

      if( synchronizationEvents == null )
        synchronizationEvents = SynchronizationEvents.Empty;

      WorkArrayList
        workItems;
        
      if( ( workItems = items as WorkArrayList ) == null )
      {
        if( items != null )
          workItems = new WorkArrayList( items );
        else
          workItems = new WorkArrayList( 1 );
      }

      WorkArrayList
        workIrrelevantItemIndexes;
        
      if( ( workIrrelevantItemIndexes = irrelevantItemIndexes as WorkArrayList ) == null )
      {
        if( irrelevantItemIndexes != null )
          workIrrelevantItemIndexes = new WorkArrayList( irrelevantItemIndexes );
        else
          workIrrelevantItemIndexes = new WorkArrayList( 1 );
      }

      if( options == null )
        options = SynchronizationOptions.Default;

      if( filters == null )
        filters = new Filter[0];

      // RemoveItemFromWorkList scans this list from its end and stops at the first smaller index,
      // which works only with ascending order.
      workIrrelevantItemIndexes.Sort( AscendingIntComparer );

      // Build session object
      SynchronizationEventsSession session = synchronizationEvents.CreateSession(
        fileSystemEvents,
        fileSystemEventsUserData,
        null, // no collection events for now
        synchronizationEventsUserData );

      // The session-wide counters are cleared once here. DoSynchronize clears only the per-run
      // FilesItems and FilesBytes, because it is also called once for each file group during
      // folder runs.
      session.AllFilesItems.Processed = 0;
      session.AllFilesItems.Total     = 0;
      session.AllFilesBytes.Processed = 0;
      session.AllFilesBytes.Total     = 0;


      //-------------------------------------------------------------------------

      // Do the synchronization.
      end_code |= (int)DoSynchronize(
        session,
        options,
        masterItemIndex,
        metaDataItem,
        workItems,
        workIrrelevantItemIndexes,
        filters );

      session.OnCompleted();

      //-------------------------------------------------------------------------
      
      return (SynchronizationResult)end_code;
    }

    #endregion

    #region Private static methods

    /// <summary>
    /// Runs one synchronization of a group of items and returns the session's accumulated flags.
    /// SynchronizeFolderFiles calls it again for every file group and every subfolder set, so it
    /// relies on session state such as IsAFolderSynchronization and the FolderSynchronization flag
    /// to tell a top-level call from a nested one. Stage1 decides whether the group is all folders;
    /// otherwise the file stages run on the list as Stage1 reduced and rewrote it.
    /// </summary>
    private static SynchronizationResult DoSynchronize(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      int masterItemIndex,
      FileSystemItem metaDataItem,
      WorkArrayList workItems,
      WorkArrayList workIrrelevantItemIndexes,
      Filter[] filters )
    {
      // -- Common variables used throughout the routine (whether single file or multi-file) --
      
      // Stage1MasterItem() does not always check for invalid masterItemIndex.
      bool proceed = true;
      bool cancel;
      
      int itemCount = workItems.Count;
      // An index beyond the list is turned into -1 instead of being rejected; negative values
      // already mean no master.
      if( masterItemIndex >= itemCount )
      {
        masterItemIndex = -1;
        session.SynchronizationResult |= SynchronizationResult.MasterItemNotFound;
      }
      
      session.Options = (SynchronizationOptions)options.Clone();

      session.FilesItems.Processed = 0;
      session.FilesItems.Total     = 0;
      session.FilesBytes.Processed = 0;
      session.FilesBytes.Total     = 0;

      DateTime lastSynchronizationDate;

      // -- End of the common variables --

      // Special case for when master is assigned
      bool masterItemAssigned = masterItemIndex >= 0;

      masterItemIndex = Stage1MasterItem(
        session,
        session.Options,
        metaDataItem,
        workItems,
        workIrrelevantItemIndexes,
        masterItemIndex,
        out bool allFolder, out proceed,
        filters );
        
      if( !proceed )
      {
        session.SynchronizationResult |= SynchronizationResult.Canceled;
        return session.SynchronizationResult;
      }


      FileSystemEvents fileSystemEvents = session.FileSystemEvents;
      object fileSystemEventsUserData = session.FileSystemEventsUserData;
      
      
      // allFolder is false for files, for mixed lists whose folders were swapped for files, and
      // for a list emptied by filtering.
      if( allFolder == false )
      {
        // Set the flag which indicates that we performed a synchronization of files
        if( (session.SynchronizationResult & SynchronizationResult.FolderSynchronization) == 0 )
          session.SynchronizationResult |= SynchronizationResult.FileSynchronization;

        // Metadata needs a session name, which Stage1 derives from a checksum of the files, and at
        // least two items.
        if( options.UseMetaData && session.Name.Length > 0 && workItems.Count > 1 )
        {
          // By this point, Name refers to a unique name for the segment which we are synchronizing.
          proceed = LoadMetaData( session, session.Options, metaDataItem );

          if( !proceed )
          {
            session.SynchronizationResult |= SynchronizationResult.Canceled;
            return session.SynchronizationResult;
          }
        }
        
        // The typed conversion needs every remaining item to be an AbstractFile, which Stage1
        // ensures by swapping folders for files or removing them.
        AbstractFile[] files = (AbstractFile[])workItems.ToArray( typeof( AbstractFile ) );
        int count = files.Length;
        
        // These three arrays run parallel to files, and Stage2 and Stage3 refill them on every
        // retry.
        SynchronizationConflictReason[] reasons = new SynchronizationConflictReason[count];
        SynchronizationAction[] actions = new SynchronizationAction[count];
        bool[] dataEqualToMaster = new bool[count];
        
        bool retry = false;
        // The master the conflict resolution was last given.
        int triedMasterIndex = masterItemIndex;
        
        // Loops only when an Analysis handler switched the master to one not yet tried; Stage2
        // then reruns its data comparison against the new master.
        do
        {
          masterItemIndex = Stage2ConflictResolution(
            session,
            session.Options,
            files,
            masterItemIndex,
            masterItemAssigned,
            reasons, actions, dataEqualToMaster, out proceed );
    
          if( !proceed )
          {
            session.SynchronizationResult |= SynchronizationResult.Canceled;
            return session.SynchronizationResult;
          }
          
          // Read from the session after Stage2 on each pass. LoadMetaData may have set it from
          // stored metadata, or left it at DateTime.MaxValue when no date was found.
          lastSynchronizationDate = session.LastSynchronizationDate;
          cancel = Stage3Analysis(
            session,
            session.Options,
            files,
            masterItemIndex,
            lastSynchronizationDate,
            actions, reasons,
            dataEqualToMaster,
            out proceed, out retry );

          // An Analysis handler that chose another master has the analysis redone with it, unless
          // the conflict resolution was last given that master: it would give the same again.
          if( retry && session.AnalysisArgs.MasterFileIndex != triedMasterIndex )
            masterItemIndex = triedMasterIndex = session.AnalysisArgs.MasterFileIndex;
          else
            retry = false;
        }
        while( cancel == false && retry == true );
      
        if( cancel == false )
        {
          Stage4FileOperations(
            session,
            session.Options,
            files,
            masterItemIndex,
            lastSynchronizationDate,
            actions, reasons );
        
          // Writing the meta data
          if( session.Options.PreviewOnly == false )
            if( session.Options.UseMetaData && session.Name.Length > 0 && files.Length > 1 )
              SaveMetaData( session, session.Options, metaDataItem, allFolder );
        }

        if( cancel == true )
          session.SynchronizationResult |= SynchronizationResult.Canceled;

        return session.SynchronizationResult;
      }

      // A top-level folder call walks the folders' contents. A nested call, made for a set of
      // matching subfolders once the session is marked as a folder run, only creates or deletes
      // those folders.
      if( session.IsAFolderSynchronization == false )
      {
        SynchronizeFolders(
          session,
          options,
          masterItemIndex,
          metaDataItem,
          workItems,
          workIrrelevantItemIndexes,
          filters );

        // Per-file groups set AllFilesEqual and NoMasterItemChosen when their files already match.
        // Those flags describe one group, not the whole folder run, so they are cleared here, and
        // NoActionTaken is dropped when any group synchronized items.
        session.SynchronizationResult &= ~( SynchronizationResult.AllFilesEqual | SynchronizationResult.NoMasterItemChosen );

        if( ( session.SynchronizationResult & ( SynchronizationResult.ItemsSynchronized | SynchronizationResult.NoActionTaken ) ) ==
          ( SynchronizationResult.ItemsSynchronized | SynchronizationResult.NoActionTaken ) )
          session.SynchronizationResult &= ~SynchronizationResult.NoActionTaken;
      }
      else
      {
        SynchronizeFolderEntities(
          session,
          session.Options,
          masterItemIndex,
          metaDataItem,
          workItems,
          workIrrelevantItemIndexes,
          filters );
      }

      return session.SynchronizationResult;
    }

    /// <summary>
    /// Top-level folder run. It marks the session, builds one processed-content table per folder,
    /// walks the master folder first (folder 0 when there is none), then the other folders when
    /// needed. The real master index, possibly -1, is passed down so that each file group picks its
    /// own master when none was set. An abort from any folder stops the run and sets Canceled.
    /// </summary>
    private static void SynchronizeFolders(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      int masterFolderIndex,
      FileSystemItem metaDataItem,
      WorkArrayList folders,
      WorkArrayList workIrrelevantItemIndexes,
      Filter[] filters )
    {
      session.IsAFolderSynchronization = true;
      session.SynchronizationResult |= SynchronizationResult.FolderSynchronization;
      bool performMetaDataOperations = ( options.UseMetaData && session.Name.Length > 0 ) ? ( folders.Count > 1 ) : false;

      FileSystemEvents
        fileSystemEvents = session.FileSystemEvents;
        
      object
        fileSystemEventsUserData = session.FileSystemEventsUserData;

      bool
        abort;

      var count = folders.Count;
      
      // Scratch list that SynchronizeFolderFiles reuses for each file group, with one slot per
      // folder.
      var subItems = new WorkArrayList( count );

      var realMasterFolderIndex = masterFolderIndex;
      if( masterFolderIndex < 0 )
        masterFolderIndex = 0;

      // remember the content of the folder which each item represents, so as
      // not to synchronize a folder more than once. This may be needed to avoid
      // endless loops if synchronizing both ways, for example (an item in the 
      // subfolder of another ...)

      session.ProcessedContent = new System.Collections.Hashtable[ count ];

      // Table i holds the full names of files in folder i that a file group has already handled;
      // Stage4 adds to it and SynchronizeFolderFiles skips those files. Example: with folders A
      // and B, handling A\x.txt together with B\x.txt records B\x.txt in table 1, so the walk of B
      // skips it.
      var processedContent = session.ProcessedContent;
      for( int i = processedContent.Length - 1; i >= 0; --i )
        processedContent[ i ] = new Hashtable();

      SynchronizeFolder( session, options, realMasterFolderIndex, 
        metaDataItem, filters, folders, subItems, 
        workIrrelevantItemIndexes,
        (AbstractFolder)folders[ masterFolderIndex ],
        masterFolderIndex,
        processedContent[ masterFolderIndex ],
        out abort );

      if( abort )
      {
        session.SynchronizationResult |= SynchronizationResult.Canceled;
        return;
      }
      
      // Synchronize the other folders
      if( options.ProcessUnnecessaryFolders || realMasterFolderIndex < 0 || options.AllowDeletions )
      {
        for( int i = 0; i < count; ++i )
        {
          if( i == masterFolderIndex )
            continue;
            
          SynchronizeFolder( session, options, realMasterFolderIndex, 
            metaDataItem, filters, folders, subItems, 
            workIrrelevantItemIndexes,
            (AbstractFolder)folders[ i ],
            i,
            processedContent[ i ],
            out abort );
          
          if( abort )
          {
            session.SynchronizationResult |= SynchronizationResult.Canceled;
            return;
          }
        }
      }
    }

    /// <summary>
    /// Walks one root folder. With recursion on, it first handles the files of each subfolder
    /// returned by GetFolders, then the root's own files, handing each set to
    /// SynchronizeFolderFiles with the root's index. A root that does not exist only sets
    /// NoActionTaken.
    /// </summary>
    private static void SynchronizeFolder(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      int masterItemIndex,
      FileSystemItem metaDataItem,
      Filter[] filters,
      IList folders,
      WorkArrayList workArrayList,
      WorkArrayList workIrrelevantItemIndexes,
      AbstractFolder folder,
      int folderIndex,
      System.Collections.Hashtable processedContent,
      out bool abort )
    {
      abort = false;

      FileSystemEvents fileSystemEvents = session.FileSystemEvents;
      object fileSystemEventsUserData = session.FileSystemEventsUserData;
 
      if( folder.Exists == true )
      {
        if( options.RecurseIntoSubFolders )
        {
          AbstractFolder[] subFolders = folder.GetFolders( fileSystemEvents, fileSystemEventsUserData, true, filters );

          // Subfolders are handled in reverse order of the returned array, and an abort from any
          // of them returns before the root's own files are handled.
          for( int i = subFolders.Length - 1; i >= 0; --i )
          {
            AbstractFile[] files = subFolders[ i ].GetFiles( fileSystemEvents, fileSystemEventsUserData, false, filters );

            SynchronizeFolderFiles( session, options, masterItemIndex, metaDataItem,
              filters,
              folders, workArrayList, workIrrelevantItemIndexes,
              folderIndex,
              subFolders[ i ], files, 
              processedContent, 
              out abort );          

            if( abort )
              return;
          }
        }
        
        AbstractFile[] afiles = folder.GetFiles( fileSystemEvents, fileSystemEventsUserData, false, filters );

        SynchronizeFolderFiles( session, options, masterItemIndex, metaDataItem,
          filters,
          folders, workArrayList, workIrrelevantItemIndexes,
          folderIndex,
          folder, afiles, 
          processedContent, 
          out abort );          
      }
      else
      {
        session.SynchronizationResult |= SynchronizationResult.NoActionTaken;
      }
    }

    /// <summary>
    /// Synchronizes each file of one folder with the entries at the same relative path under every
    /// root, then, for a subfolder, synchronizes the subfolder itself across the roots. For each
    /// file, workArrayList holds the counterpart folders with the file in the slot of the root
    /// being walked. Stage1 then swaps each folder for its file of the same name, so one
    /// DoSynchronize call handles that file across all roots.
    /// </summary>
    private static void SynchronizeFolderFiles(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      int masterItemIndex,
      FileSystemItem metaDataItem,
      Filter[] filters,
      IList folders,
      WorkArrayList workArrayList,
      WorkArrayList workIrrelevantItemIndexes,
      int processingIndex,
      AbstractFolder folder,
      AbstractFile[] files,
      System.Collections.Hashtable processedContent,
      out bool abort )
    {
      FileSystemEvents fileSystemEvents = session.FileSystemEvents;
      object fileSystemEventsUserData = session.FileSystemEventsUserData;

      abort = false;
      
      var count = files.Length;
      
      // Copy of the root folders; below, each entry is replaced by the matching subfolder in its
      // root.
      var subFolders = new WorkArrayList( folders );

      AbstractFolder folderToProcess, rootFolder;
      string folderToProcessPath = string.Empty;

      // Builds the folder's path relative to its root by prepending names while climbing
      // ParentFolder. Example: root R and folder R\a\b give b, then a\b. For the root itself the
      // path stays empty and the roots are used unchanged.
      for( folderToProcess = folder, rootFolder = (AbstractFolder)folders[ processingIndex ];
        folderToProcess != null && !folderToProcess.IsSameAs( rootFolder );
        folderToProcess = folderToProcess.ParentFolder )
      {
        folderToProcessPath = Path.Combine( folderToProcess.Name, folderToProcessPath );
      }

      // is this folder is a subfolder of our references folders?
      if( folderToProcessPath.Length > 0 )
      {
        // each folder has its reference folder
        for( int i = subFolders.Count - 1; i >= 0; --i )
        {
          // Slots keep the root order, so slot i still refers to root i and the file can be placed
          // at processingIndex.
          rootFolder = (AbstractFolder)subFolders[ i ];
          rootFolder = rootFolder.GetFolder( folderToProcessPath );
          subFolders[ i ] = rootFolder;
        }
      }

      var folderProgresion = session.FolderSynchronizationProgressionArgs;

      for( int i = 0; i < count && !abort; ++i )
      {
        var file = files[ i ];

        // a file that was already processed while scanning another folder is skipped.
        if( !processedContent.ContainsKey( file.FullName ) )
        {
          // use work array list of subfolders since it has the right length
          // (of all the folder)
          workArrayList.Clear();
          // The list is rebuilt for each file because Stage1 rewrites it in place.
          workArrayList.AddRange( subFolders );

          // but set the file
          workArrayList[ processingIndex ] = file;

          // A FolderSynchronizationProgression handler can replace the items, options, master,
          // metadata item, irrelevant indexes and filters for this file, skip the file with
          // Cancel, or stop the whole walk with Abort.
          if( session.SynchronizationEvents.WantsFolderSynchronizationProgression )
          {
            session.SetFolderProgressionArgs( file, workArrayList, 
              options, true, masterItemIndex, metaDataItem, 
              workIrrelevantItemIndexes, filters,
              false, false, false );

            session.OnFolderSynchronizationProgression();

            // abort the whole process this way
            abort = folderProgresion.Abort;

            workArrayList.Clear();
            workArrayList.AddRange( folderProgresion.Items );

            // take care of updated arguments like irrelevantItems
            workIrrelevantItemIndexes.Clear();
            // The shared irrelevant index list takes the handler's values, and they then also
            // apply to later files of this walk.
            workIrrelevantItemIndexes.AddRange( folderProgresion.IrrelevantItemIndexes );

            if( !folderProgresion.Cancel && !folderProgresion.Abort )
              DoSynchronize( session,
                folderProgresion.Options,
                folderProgresion.MasterItemIndex,
                folderProgresion.MetaDataItem,
                workArrayList,
                workIrrelevantItemIndexes,
                folderProgresion.Filters );
          }
          else
          {
            // no custom implementation, just call generic synch implementation.

            DoSynchronize( session,
              options,
              masterItemIndex,
              metaDataItem,
              workArrayList,
              workIrrelevantItemIndexes,
              filters );
          }

          // Fired after each unprocessed file, even one the handler skipped with Cancel.
          session.OnCompleted();
        }
      }
      
      // after the folder has been processed, go up one level to make sure 
      // to have already processed an empty folder.

      if( folderToProcessPath.Length > 0 && !abort )
      {
        // EmptyFolder lets SynchronizeFolderEntities raise its analysis event even when no folder
        // needs creating or deleting. subFolders holds only folders, so Stage1 reports allFolder,
        // and because the session is already a folder run, DoSynchronize goes to
        // SynchronizeFolderEntities.
        session.EmptyFolder = files.Length == 0;

        // here workarraylist contains items in reference folder.
          DoSynchronize( session,
              options,
              masterItemIndex,
              metaDataItem,
              subFolders,
              workIrrelevantItemIndexes,
              filters );
      }
    }

    /// <summary>
    /// Creates or deletes whole folders so that each matches whether the master exists. If the
    /// master folder is missing, the existing other folders are deleted; otherwise, and also when
    /// there is no master, the missing folders are created. When the options forbid a change it
    /// becomes the matching Suspended action.
    /// </summary>
    private static void SynchronizeFolderEntities(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      int masterItemIndex,
      FileSystemItem metaDataItem,
      WorkArrayList workItems,
      WorkArrayList workIrrelevantItemIndexes,
      Filter[] filters )
    {
      FileSystemEvents fileSystemEvents = session.FileSystemEvents;
      object fileSystemEventsUserData = session.FileSystemEventsUserData;
      
      AbstractFolder folder;
      bool retry = false;
      bool proceed;
      AbstractFolder[] folders;
      SynchronizationAction[] actions;
      
      SynchronizationAction
        masterItemAction;
        
      do
      {
        masterItemAction = SynchronizationAction.CreateOrOverwriteWithMaster;
        
        proceed = false;

        // 1. Find out if the master item exists
        if( masterItemIndex >= 0 )
        {
          if( ( (AbstractFolder)workItems[ masterItemIndex ] ).Exists == false )
            masterItemAction = SynchronizationAction.Delete;
        }


        // 2. Copy the items in the folders array
        int count = workItems.Count;
        folders = null;
        folders = (AbstractFolder[])CopyArray( folders, (ArrayList)workItems, typeof( AbstractFolder ) );

        // 3. Set-up an action array that we will use to assign an action code
        //    for each element in 'workItems'.
        actions = new SynchronizationAction[ count ];

        // 4. Set the actions by browsing through the items.
        for( int i = folders.Length - 1; i >= 0 ; --i )
        {
          // The master slot is set to None; other slots that already match are never assigned and
          // keep the array's default value.
          if( i == masterItemIndex )
          {
            actions[ i ] = SynchronizationAction.None;
            continue;
          }

          folder = folders[ i ];
          if( masterItemAction == SynchronizationAction.Delete )
          {
            if( folder.Exists == true )
            {
              proceed = true;

              actions[ i ] = ( options.AllowDeletions == true ) ?
                SynchronizationAction.Delete : SynchronizationAction.SuspendedDelete;
            }
          }
          else
          {
            if( folder.Exists == false )
            {
              proceed = true;

              actions[ i ] = ( options.AllowCreations == true ) ?
                SynchronizationAction.CreateOrOverwriteWithMaster : SynchronizationAction.SuspendedCreateOrOverwrite;
            }
          }
        }
        
        // An empty subfolder still fires the analysis event even when nothing needs creating or
        // deleting.
        if( proceed == false && session.EmptyFolder )
        {
          proceed = true;
        }
      
        if( proceed == true )
        {
          // Call analysis | selection external code.
          session.SetFolderOperationAnalysisArgs( folders, true, masterItemIndex, actions, false );
          session.OnFolderOperationAnalysis();
          
          retry = false;
        }
      }
      while( retry == true );


      // If we are here, begin the physical operations

      proceed = false;
      bool preview;
      // In preview the actions still count toward the result flags, but no folder is created or
      // deleted.
      if( preview = session.Options.PreviewOnly )
        session.SynchronizationResult |= SynchronizationResult.Preview;

      for( int i = 0, count = actions.Length; i < count; ++i )
      {
        masterItemAction = actions[ i ];


        // Process
        if( masterItemAction == SynchronizationAction.Delete )
        {
          if( preview == false )
          {
            folder = folders[ i ];
            folder.Delete( fileSystemEvents, fileSystemEventsUserData );
          }

          session.SynchronizationResult |= SynchronizationResult.ItemsSynchronized |
            SynchronizationResult.SomeItemsDeleted;

          proceed = true;
        }
        else if( masterItemAction == SynchronizationAction.CreateOrOverwriteWithMaster )
        {
          if( preview == false )
          {
            folder = folders[ i ];
            folder.Create( fileSystemEvents, fileSystemEventsUserData );
          }

          session.SynchronizationResult |= SynchronizationResult.ItemsSynchronized;
          proceed = true;
        }
        else if( (int)masterItemAction < 0 )
        {
          session.SynchronizationResult |= SynchronizationResult.SomeActionsSuspended;
        }
      }
      
      // If no action_was taken, we should report that
      if( proceed == false )
        session.SynchronizationResult |= SynchronizationResult.NoActionTaken;
    }

    /// <summary>
    /// Folds the item's type name and full path, joined by a tilde and encoded as UTF-16, into a
    /// running Adler-32 value. That value depends on the order the items are fed in, so the same
    /// items in another order give another session name and another metadata file.
    /// </summary>
    private static void CalculateChecksumFromItem(
      SynchronizationEventsSession session, ref uint checksum,
      FileSystemItem item )
    {
      string name = string.Format( "{0}~{1}", item.GetType().FullName, item.FullName );

      byte[] nameBytes = Encoding.GetBytes( name );
      checksum = Checksums.CalculateAdler32Checksum( checksum, nameBytes, 0, nameBytes.Length );
    }

    /// <summary>
    /// Finds where metadata lives. Inside a folder it is a file named after the session with a
    /// leading underscore and an .xml extension, for example _XceedSync_001A2B3C.xml. A file item
    /// is used directly except in folder runs, and anything else, including null, throws
    /// ArgumentException.
    /// </summary>
    private static AbstractFile MetaDataObtainFileFromFileSystemItem(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      FileSystemItem metaDataItem )
    {
      AbstractFolder folder;
      AbstractFile file;
      
      if( (folder=metaDataItem as AbstractFolder) != null )
      {
        // Join the folder with the filenname
        string filename = string.Format( "_{0}.xml", session.Name );

        file = folder.GetFile( session.FileSystemEvents,
          session.FileSystemEventsUserData, filename );
      }
      else if( (file=metaDataItem as AbstractFile) != null )
      {
        if( session.IsAFolderSynchronization == true )
          throw new ArgumentException(
            "When performing folder synchronizations, the only supported locations for meta data are folders.",
            "metaDataItem" );
      }
      else
        throw new ArgumentException(
          "metaDataItem is neither an AbstractFile nor an AbstractFolder",
          "metaDataItem" );
          
      return file;
    }

    /// <summary>
    /// Sets session.LastSynchronizationDate from stored metadata and returns false only when a
    /// MetaDataLoad handler cancels. The date starts at DateTime.MaxValue, which Stage2 reads as no
    /// known sync because no write time is later than it. A handler may supply its own XmlReader or
    /// clear ComponentAccessesMetaDataFileData to parse the data itself; otherwise the metadata
    /// file is opened if it exists.
    /// </summary>
    private static bool LoadMetaData(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      FileSystemItem metaDataItem )
    {
      session.LastSynchronizationDate = DateTime.MaxValue;
      session.LastSynchronizationChecksums = null;
      SynchronizationMetaDataLoadEventArgs e = session.MetaDataLoadArgs;

      e.MetaDataItem = metaDataItem;
      e.MetaDataFile = null;
      e.MetaDataXmlReader = null;
      e.MetaDataXmlWriter = null;
      e.ComponentAccessesMetaDataFileData = true;
      e.Cancel = false;
      session.OnLoadingMetaData();

      if( e.Cancel )
        return false;


      AbstractFile file;
      XmlReader reader = e.MetaDataXmlReader;
      XmlTextReader textReader = null;
      
      if( reader == null && metaDataItem != null )
      {
        file = MetaDataObtainFileFromFileSystemItem( session, options, metaDataItem );
        e.MetaDataFile = file;
        if( file != null && file.Exists )
        {
          reader = textReader = new XmlTextReader( file.OpenRead( session.FileSystemEvents,
            session.FileSystemEventsUserData,
           FileShare.ReadWrite | FileShare.Inheritable ) );
          // A document with a DTD raises an XmlException, which the catch below ignores, so the
          // date stays unknown.
          textReader.DtdProcessing = DtdProcessing.Prohibit;
          
          e.MetaDataXmlReader = reader;
        }
      }
      
      if( e.ComponentAccessesMetaDataFileData && reader != null )
      {
        try
        {
          // The root element must be named after the session; a different root raises XmlException
          // and no date is read.
          reader.ReadStartElement( session.Name );

          // Scans the root's children for SynchronizationDateUtc, a UTC file time written as a
          // decimal integer, and converts it to local time. SaveMetaData writes it back with
          // ToFileTimeUtc, so the two conversions mirror each other.
          do
          {
			 if( reader.IsStartElement() && reader.Name.Equals( "SynchronizationDateUtc" ) )
             {
				Int64 dateAsLong = System.Convert.ToInt64( reader.ReadString() );
				DateTime date = DateTime.FromFileTimeUtc( dateAsLong );
				
				session.LastSynchronizationDate = date;
				session.LastSynchronizationDate = session.LastSynchronizationDate.ToLocalTime();
			 }
             
            reader.Skip();
          }
          while( !reader.EOF &&
            ( reader.NodeType != XmlNodeType.EndElement || 
            !reader.Name.Equals( session.Name ) ) );
        }
        catch( XmlException )
        {
        }
      }
      
      session.OnMetaDataLoaded();
      // Only a reader this method opened is closed; a reader a handler supplied is left to that
      // handler.
      if( textReader != null )
        textReader.Close();
      
      // MetadataLoaded is flagged only when a date was actually found.
      if( session.LastSynchronizationDate != DateTime.MaxValue )
        session.SynchronizationResult |= SynchronizationResult.MetadataLoaded;
        
      return !e.Cancel;
    }

    /// <summary>
    /// Writes the session's LastSynchronizationDate, which Stage4 has just set, as a UTC file time
    /// under a root element named after the session. A MetaDataSave handler may provide its own
    /// XmlWriter; otherwise the metadata file is opened or created and an indented UTF-16 document
    /// is started. The writer is closed only when this method created it.
    /// </summary>
    private static void SaveMetaData(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      FileSystemItem metaDataItem,
      bool folderOperation )
    {
      SynchronizationMetaDataEventArgs e = session.MetaDataSaveArgs;
      e.MetaDataItem = metaDataItem;
      e.MetaDataXmlReader = null;
      e.MetaDataXmlWriter = null;
      session.OnSavingMetaData();
      
      AbstractFile file;
      XmlWriter writer = e.MetaDataXmlWriter;
      XmlTextWriter textWriter = null;

      if( writer == null && metaDataItem != null )
      {
        file = MetaDataObtainFileFromFileSystemItem( session, options, metaDataItem );
        e.MetaDataFile = file;
        
        Stream stream;
        if( file.Exists )
        {
          stream = file.OpenWrite(
            session.FileSystemEvents,
            session.FileSystemEventsUserData,
            true,
            FileShare.ReadWrite | FileShare.Inheritable );
        }
        else
        {
          stream = file.CreateWrite(
            session.FileSystemEvents,
            session.FileSystemEventsUserData,
            FileShare.ReadWrite | FileShare.Inheritable );
        }
          
        writer = textWriter = new XmlTextWriter( stream, Encoding );
        e.MetaDataXmlWriter = writer;

        textWriter.Formatting = Formatting.Indented;
        textWriter.Indentation = 4;
        textWriter.WriteStartDocument();
      }

      if( e.ComponentAccessesMetaDataFileData && writer != null )
      {
        writer.WriteStartElement( session.Name );

        // The local date becomes UTC file-time ticks written as a decimal string, the form
        // LoadMetaData parses with Convert.ToInt64.
        string lastmod = session.LastSynchronizationDate.ToFileTimeUtc().ToString();
        
        writer.WriteElementString( "SynchronizationDateUtc", lastmod );
        writer.WriteEndElement();
        writer.Flush();
      }
      
      session.OnMetaDataSaved();
      if( textWriter != null )
        textWriter.Close();
    }

    /// <summary>
    /// Prepares the item list in place and returns the master index. Items that are null, fail the
    /// filters, or are neither files nor folders are removed, with the master and irrelevant
    /// indexes shifted to match. When no master was given, or it was removed, the newest file not
    /// marked irrelevant becomes master. In a mixed list each folder is replaced by its file with
    /// the reference name. allFolder reports a non-empty list of folders only, and session.Name is
    /// set from a checksum of the files.
    /// </summary>
    private static int Stage1MasterItem(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      FileSystemItem metaDataItem,
      ArrayList items,
      ArrayList irrelevantItemIndexes,
      int masterItemIndex, out bool allFolder, out bool proceed, Filter[] filters )
    {
      proceed = true;

      int
        item_index = -1,
        i;

      bool
        have_folder,
        master_item_changed,
        have_master_index,
        have_master_assigned,
        prepare_session_filename,
        perform_refresh;

      DateTime
        latest_write = DateTime.MinValue;

      uint checksum = 0;

      AbstractFile
        item_file,
        last_file;

      have_folder = false;
      have_master_index = false;
      allFolder = true;
      latest_write = DateTime.MinValue;
      checksum = 0;
      last_file = null;
      prepare_session_filename = true;
      have_master_assigned = ( masterItemIndex >= 0 );
      master_item_changed = !have_master_assigned;
      perform_refresh = options.PerformRefresh;

      FileSystemEvents fileSystemEvents = session.FileSystemEvents;
      object fileSystemEventsUserData = session.FileSystemEventsUserData;

      // Walks backwards so removals do not shift the indexes still to be visited. Each removal
      // below the master moves the master down by one; for example, master 3 with item 1 removed
      // becomes 2.
      for( i = items.Count - 1; i >= 0; i-- )
      {
        // Refresh the items each time they are processed
        // (we want the latest information about an item).
        FileSystemItem item = items[ i ] as FileSystemItem;

        bool proceed_with_item = PerformFirstPassOnItem(
          session,
          fileSystemEvents, fileSystemEventsUserData,
          item,
          perform_refresh, ref checksum, filters );

        if( proceed_with_item == true )
        {
          // Item is a simple file
          if( item is AbstractFile )
          {
          }
          // Item is a folder
          else if( item is AbstractFolder )
          {
            // Notes that the chosen master is a folder, so it cannot supply the reference file
            // name below.
            if( masterItemIndex == i )
              have_master_index = true;

            have_folder = true;
          }
          else
            proceed_with_item = false;
        }
        else
          session.SynchronizationResult |= SynchronizationResult.SomeItemsFiltered;

        // Remove the item from the array if we can't work on it
        if( proceed_with_item == false )
        {
          RemoveItemFromWorkList( i, items, irrelevantItemIndexes );
          if( i == masterItemIndex )
          {
            masterItemIndex = -1;
            master_item_changed = true;
          }
          else if( i < masterItemIndex )
            masterItemIndex--;
        }
      }

      // Determine the checksum, find the latest item index.
      for( i = items.Count - 1; i >= 0; i-- )
      {

        // Folders are skipped here; they add to the checksum and to the newest-file choice only
        // after being swapped for files below.
        if( ( item_file = items[ i ] as AbstractFile ) != null )
        {
          // Because the loop runs backwards, last_file ends as the file with the lowest index.
          last_file = item_file;
          allFolder = false;

          if( prepare_session_filename )
            CalculateChecksumFromItem( session, ref  checksum, item_file );

          UpdateLatestFileIndex( session,
            item_file,
            i, irrelevantItemIndexes,
            ref item_index, ref latest_write );
        }
        else continue;
      }

      // A master the caller assigned that survived filtering is kept even when another file is
      // newer.
      if( master_item_changed == true )
      {
        masterItemIndex = item_index;
      }


      // An emptied list is treated as a file run, so DoSynchronize takes the file path with no
      // files.
      if( items.Count <= 0 )
      {
        allFolder = false;
      }

      // When files and folders are mixed, each folder is replaced by the file
      // it holds under the name of the reference file, so that files get synchronized.
      if( allFolder == false )
      {
        if( have_folder == true )
        {
          AbstractFile file;

          GetSynchronizationFileFromFolderEventArgs get_file_from_folder_args = session.GetFileFromFolderArgs;
          
          // When the master is a file, its name is looked up in each folder; otherwise the
          // lowest-index file's name is used. Example: (C:\x\a.txt, folder D:\y) with no master
          // gets master 0 from the newest-file pass, so a.txt is looked up in D:\y.
          if( masterItemIndex >= 0 && have_master_index == false)	// If we have a valid master file index...
            last_file = (AbstractFile)items[ masterItemIndex ];
          
          // Call user-defined file selection procedure
          session.SetGetFileFromFolderArgs(
            (FileSystemItem[])items.ToArray( typeof( FileSystemItem ) ),
            false, masterItemIndex, null, null);

          string name_to_find;

		  if( last_file != null)
			  name_to_find = last_file.Name;
		  else
			  name_to_find = null;

          for( i = items.Count - 1; i >= 0; i-- )
          {
            AbstractFolder folder;

            if( ( folder = items[ i ] as AbstractFolder ) != null )
            {
              if( name_to_find != null )
                file = folder.GetFile( fileSystemEvents, fileSystemEventsUserData, name_to_find );
              else
                file = null;

              // Call external selection procedure
              session.SetGetFileFromFolderArgs( folder, file );
              // A GettingSynchronizationFileFromFolder handler can substitute another file or
              // clear it; a folder left without a file is removed from the group.
              session.OnGettingSynchronizationFileFromFolder();
              
              file = get_file_from_folder_args.SynchronizationFile;
              if( file != null )
              {
                items[ i ] = file;

                if( prepare_session_filename == true )
                  CalculateChecksumFromItem( session, ref checksum, file );

                UpdateLatestFileIndex( session, file, i, irrelevantItemIndexes, ref item_index, ref latest_write );
              }
              else
              {
                // Removing slot i shifts the master and the newest-file index down by one when
                // they come after it.
                if( i == masterItemIndex )
                {
                  masterItemIndex = -1;
                  master_item_changed = true;
                }
                else if( i < masterItemIndex )
                  masterItemIndex--;
                if( i < item_index )
                  item_index--;
                RemoveItemFromWorkList( i, items, irrelevantItemIndexes );
              }
            }
          }
        }
        
        // If no files were left, we need to set the new index.
        if( master_item_changed == true || masterItemIndex < 0 )
        {
          // Picks the newest file again when the master was never assigned, was removed, or is
          // otherwise unset. The swapped-in files were already fed to UpdateLatestFileIndex above.
          masterItemIndex = item_index;
        } 
      }

      
      if( prepare_session_filename == true )
      {
        // An empty name turns off LoadMetaData and SaveMetaData for this run. Only files feed the
        // checksum, so a list of folders alone gets an empty name. Example: a checksum of 0x1A2B3C
        // gives XceedSync_001A2B3C.
        if( checksum != 0 )
          session.Name = string.Format( "XceedSync_{0:X8}", checksum );
        else
          session.Name = string.Empty;
      }


      return masterItemIndex;
    }

    /// <summary>
    /// Removes the entry at index from items and keeps the ascending irrelevant index list in step:
    /// later indexes drop by one and an equal one is removed. Example: irrelevant (1, 3, 5) with
    /// index 3 gives (1, 4).
    /// </summary>
    private static void RemoveItemFromWorkList( int index, IList items, IList irrelevantItemIndexes )
    {
      for( int i = irrelevantItemIndexes.Count - 1; i >= 0; i-- )
      {
        int irrelevant = (int)irrelevantItemIndexes[ i ];
        if( irrelevant > index )
        {
          irrelevantItemIndexes[ i ] = irrelevant - 1;
        }
        else if( irrelevant == index )
        {
          // Remove - that item is now obsolute -- one item has been removed at this point.
          irrelevantItemIndexes.RemoveAt( i );
        }
        else
        {
          break; // since list is ordered, continuing would just waste time
        }
      }
      
      // remove the item from the main list.
      items.RemoveAt( index );
    }

    /// <summary>
    /// Tags each file with conflict reasons, resets every action to Process, and returns the master
    /// index to use. It compares data against the current master, then flags files modified after
    /// the last sync, files newer than an existing master, and files with the master's date but
    /// different data. If every file matches the master in data and date, the master is cleared
    /// (kept at 0 for a single file) and AllFilesEqual is set. Otherwise, when some file has a
    /// problem, a Conflict handler may pick another master or cancel.
    /// </summary>
    private static int Stage2ConflictResolution(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      AbstractFile[] files,
      int masterItemIndex,
      bool manualMasterItemIndex,
      SynchronizationConflictReason[] reasons,
      SynchronizationAction[] actions,
      bool[] dataEqualToMaster,
      out bool proceed )
    {
      bool c_problems = false;

      int
        problem_count,
        problem_items = 0;

      bool
        same_data,
        same_latest_date;

      int modifiedAfterSync = 0;

      int i;

      DateTime
        item_lastmod,
        master_item_lastmod;

      DateTime lastSynchronizationDate = session.LastSynchronizationDate;

      bool sameFilesCount;

      sameFilesCount = true;

      proceed = true;

      // Get master item
      bool masterItemExists;

      // Without a master its date is DateTime.MinValue, and MoreRecentThanMaster is never raised,
      // because that check also needs the master to exist.
      if( masterItemIndex >= 0 )
      {
        var masterFile = files[ masterItemIndex ];

        master_item_lastmod = masterFile.LastWriteDateTime;
        masterItemExists = masterFile.Exists;
      }
      else
      {
        master_item_lastmod = DateTime.MinValue;
        masterItemExists = false;
      }

      CompareFileData( session, options, masterItemIndex, files,
        dataEqualToMaster );

      for( i = files.Length - 1; i >= 0; i-- )
      {
        var file = files[ i ];

        reasons[ i ] = SynchronizationConflictReason.NoConflict;
        actions[ i ] = SynchronizationAction.Process;

        problem_count = 0;

        item_lastmod = file.LastWriteDateTime;
        same_data = dataEqualToMaster[ i ];

        // After LoadMetaData finds no date, lastSynchronizationDate stays DateTime.MaxValue and
        // this test never fires.
        if( item_lastmod > lastSynchronizationDate )
        {
          reasons[ i ] |= SynchronizationConflictReason.ModifiedAfterLastSynchronization;
          problem_count++;
          modifiedAfterSync++;
        }

        if( i != masterItemIndex)
        {
          // Does the item have a more recent date than the master file? 
          // Is there a master file? If not, write-wins, since the file was created.

          if( item_lastmod > master_item_lastmod )
          {
            if( masterItemExists == true )
            {
              reasons[ i ] |= SynchronizationConflictReason.MoreRecentThanMaster;
              problem_count++;
            }
          }

          same_latest_date = ( item_lastmod == master_item_lastmod );
          if( same_latest_date == true && same_data == false )
          {
            reasons[ i ] |= SynchronizationConflictReason.SameDateAsMasterDifferentData;
            problem_count++;
          }
        }
        // is the master file
        else
        {
          same_latest_date = true;
        }

        // One file that differs in data or date makes sameFilesCount false, while the master
        // always counts as having the same date. With no master and two or more files every data
        // flag is false, so the all-equal case needs a master.
        sameFilesCount &= same_data & same_latest_date;

        if( problem_count > 0 )
        {
          problem_items++;
        }
      }  // End of FOR

      // If only the master file was modified after a sync,
      // reset the flag.
      if( masterItemIndex >= 0 &&
        ( reasons[ masterItemIndex ] &
        SynchronizationConflictReason.ModifiedAfterLastSynchronization ) != SynchronizationConflictReason.NoConflict &&
        modifiedAfterSync <= 1 )
      {
        // Example: the master was edited and the others were left alone, which gives
        // modifiedAfterSync 1, so the flag is cleared and the master no longer counts as a problem
        // item.
        reasons[ masterItemIndex ] &= ~SynchronizationConflictReason.ModifiedAfterLastSynchronization;

        if( reasons[ masterItemIndex ] == SynchronizationConflictReason.NoConflict )
        {
          problem_items--;
        }
      }

      SynchronizationConflictEventArgs conflict_event_args;

      if( sameFilesCount == true )
      {
        // With all files equal there is nothing to copy, so no master is needed, and Stage3 then
        // gives every file None.
        if( files.Length != 1 )
        {
          masterItemIndex = -1;
        }
        else
        {
          masterItemIndex = 0;
        }

        session.SynchronizationResult |= SynchronizationResult.ItemsSynchronized | SynchronizationResult.AllFilesEqual;
      }
      else
      {
        // Set some defaults
        conflict_event_args = session.ConflictArgs;
        c_problems = false;

        if( problem_items > 0 )
        {
          int newIndex;

          // Apply automatic conflict resolution only when requested.
          if( options.AutoConflictResolution == true )
          {
            // Without AutoConflictResolution a conflict leaves no master unless a handler picks
            // one, so nothing gets copied.
            newIndex = masterItemIndex;
          }
          else
          {
            newIndex = -1;
          }

          if( session.SynchronizationEvents.WantsConflict )
          {
            session.SetConflictArgs(
              files, true, reasons, false, actions, false,
              masterItemIndex, newIndex, c_problems );

            // The handler's returned index replaces the proposal. Setting Cancel makes Stage2
            // report proceed false, and DoSynchronize then stops with Canceled.
            newIndex = session.OnConflict();

            c_problems = conflict_event_args.Cancel;
          }

          // The data was compared with the master chosen before; another master is compared again.
          if( ( newIndex >= 0 ) && ( newIndex != masterItemIndex ) )
            CompareFileData( session, options, newIndex, files, dataEqualToMaster );

          masterItemIndex = newIndex;
        }

        //
        // Else, no problem, no changes to master index
        //

        if( c_problems == true )
          proceed = false;
      }

      return ( masterItemIndex );
    }

    /// <summary>
    /// Fills dataEqualToMaster for every slot. Cheap checks settle most slots without reading: a
    /// missing master or file, the master's own location, a nonexistent file, or a size mismatch,
    /// with two nonexistent files counting as equal. The rest are compared byte by byte only when
    /// CompareFileData is on; otherwise they stay false even if identical. A CompareFileData
    /// handler can take over or narrow the comparison. Example: two existing 10-byte files with
    /// CompareFileData off are marked different and later overwritten.
    /// </summary>
    private static void CompareFileData(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      int masterFileIndex,
      AbstractFile[] files,
      bool[] dataEqualToMaster )
    {
      int count;
      AbstractFile masterFile, file;
      int i;

      count = files.Length;
      if( count <= 1 )
      {
        if( count == 1 )
          dataEqualToMaster[ 0 ] = true;

        return;
      }

      // filesToCompare starts as a copy of files. Each slot settled here becomes null, and count
      // tracks the slots still open.
      var filesToCompare = new object [ count ];

      Array.Copy( files, filesToCompare, count );

      // Set defaults
      masterFile = ( masterFileIndex >= 0 ) ? files[ masterFileIndex ] : null;

      for( i = filesToCompare.Length - 1; i >= 0; --i )
      {
        dataEqualToMaster[ i ] = false;

        file = (AbstractFile)filesToCompare[ i ];

        // Eliminate any files that are null.
        if( masterFile == null || file == null )
        {
          dataEqualToMaster[ i ] = ( masterFile == null ) == ( file == null ) ? true : false;

          filesToCompare[ i ] = null;
          count--;
          continue;
        }
        // Eliminate any files that have the same location as the master file
        else if( file.IsSameAs( masterFile ) )
        {
          dataEqualToMaster[ i ] = true;

          filesToCompare[ i ] = null;
          count--;
          continue;
        }

        // Eliminate any files that don't exist.
        bool 
          masterItemExists = masterFile.Exists,
          itemExists = file.Exists;

        if( masterItemExists == false || itemExists == false )
        {
          dataEqualToMaster[ i ] = ( ( ( masterItemExists == false ) == ( itemExists == false ) ) );

          filesToCompare[ i ] = null;
          count--;
          continue;
        }

        // Eliminate any files that have a different size
        if( masterFile.Size != file.Size )
        {
          dataEqualToMaster[ i ] = false;

          filesToCompare[ i ] = null;
          count--;
          continue;
        }
      }

      // Fire events
      SynchronizationCompareFileDataEventArgs e;
      e = session.CompareFileDataArgs;

      e.ComponentComparesFiles = ( options.CompareFileData && count > 0 );

      if( session.SynchronizationEvents.WantsCompareFileData )
      {
        // Allows the code to replace the files to compare.
        session.SetCompareFileDataArgs( e.ComponentComparesFiles,
          dataEqualToMaster, false,
          files, true,
          filesToCompare, true,
          masterFileIndex );

        session.OnCompareFileData();

        // Did the custom compare leave any comparison to the default one?
        if( e.ComponentComparesFiles == true )
        {
          // Remove comparisons that can't be done when the user provides an array of
          // replacements.

          count = filesToCompare.Length;
          for( i = filesToCompare.Length - 1; i >= 0; --i )
          {
            if( e.FilesToCompare[ i ] == null )
            {
              filesToCompare[ i ] = null;
              count--;
            }
          }

          if( count <= 0 )
            e.ComponentComparesFiles = false;
        }
      }

      // Begin comparing the files
      if( e.ComponentComparesFiles == true )
      {
        int 
          compareData,
          masterData,
          processedBytes;

        FileSystemEvents
          compareFilesEvents = FileSystemEvents.Empty;

        FileShare
          fileShare;

        FileOptions
          fileOptions = FileOptions.SequentialScan;

        Stream
          masterStream = null;

        // This could potentially be a very long process.
        // To perform this operation as fast as possible, we are
        // streaming the bytes in parallel manner, without using a buffer.
        session.AddFilesBytesToProcess( masterFile.Size );

        // Progress is reported in chunks of 32768 bytes read from the master.
        processedBytes = 0;
        fileShare = FileShare.Read;

        try
        {
          masterStream = masterFile.OpenRead(
            compareFilesEvents,
            null,
            fileShare,
            fileOptions );

          // Open streams
          for( i = filesToCompare.Length - 1; i >= 0; i-- )
          {
            file = (AbstractFile)filesToCompare[ i ];
            if( file != null )
            {
              // Each opened file starts out equal, and its slot now holds its stream; a mismatch
              // later clears both.
              dataEqualToMaster[ i ] = true;

              filesToCompare[ i ] = null;
              filesToCompare[ i ] = file.OpenRead(
                compareFilesEvents,
                null,
                fileShare,
                fileOptions );
            }
          }

          // Reads one byte from the master and one from each open stream per pass. The sizes are
          // equal, so every stream reaches its end on the same pass, where both reads return -1
          // and match. The loop ends at the master's end or once every stream has mismatched.
          for( ; ; )
          {
            masterData = masterStream.ReadByte();

            // Compare byte
            for( i = filesToCompare.Length - 1; i >= 0; i-- )
            {
              Stream stream = (Stream)filesToCompare[ i ];
              if( stream != null )
              {
                compareData = stream.ReadByte();
                if( masterData != compareData )
                {
                  dataEqualToMaster[ i ] = false;

                  filesToCompare[ i ] = null;
                  count--;

                  stream.Close();
                }
              }
            }

            if( processedBytes >= ( 1024 * 32 ) )
            {
              session.OnProgression( processedBytes, 0 );
              processedBytes = 0;
            }
            ++processedBytes;

            // Break out when we are all done
            if( masterData == -1 || count <= 0 )
              break;
          }
        }
        catch( Exception )
        {
          // On any error, slots still holding a file or stream are marked different, so a failed
          // read never counts as equal.
          for( i = filesToCompare.Length - 1; i >= 0; --i )
          {
            if( filesToCompare[ i ] != null )
              dataEqualToMaster[ i ] = false;
          }
        }
        finally
        {
          // Close all streams when done
          if( masterStream != null )
          {
            masterStream.Close();
            masterStream = null;
          }

          // Closes the streams still open; streams dropped on a mismatch were already closed in
          // the loop.
          for( i = filesToCompare.Length - 1; i >= 0; --i )
          {
            Stream stream = filesToCompare[ i ] as Stream;
            if( stream != null )
            {
              stream.Close();
              stream = null;
            }
          }
        }

        session.OnCompleted();
      }
    }

    /// <summary>
    /// Tracks the index of the newest file not listed as irrelevant. The first candidate is taken
    /// outright, and later ones replace it only when strictly newer, so on a tie the one visited
    /// first wins. Because callers walk backwards, that is the higher index; for example, slots 0
    /// and 2 with the same write time keep 2.
    /// </summary>
    private static void UpdateLatestFileIndex(
      SynchronizationEventsSession session,
      AbstractFile file,
      int currentIndex,
      ArrayList irrelevantItemIndexes,
      ref int latestFileIndex,
      ref DateTime latestWriteDateTime )
    {
      if( irrelevantItemIndexes.Contains( currentIndex ) )
        return;
      
      DateTime file_lastmod = file.LastWriteDateTime;
      if( latestFileIndex >= 0 && latestFileIndex != currentIndex )
      {
        if( file_lastmod > latestWriteDateTime )
        {
          latestFileIndex = currentIndex;
          latestWriteDateTime = file_lastmod;
        }
      }
      else if( latestFileIndex != currentIndex )
      {
        latestFileIndex = currentIndex;
        latestWriteDateTime = file_lastmod;
      }
    }

    /// <summary>
    /// Turns the master choice into one action per file and returns true when an Analysis handler
    /// cancels. With an existing master, files with equal data get attributes only, and others are
    /// overwritten or created, or suspended when creation is off and the file is missing. With a
    /// missing master, existing files are deleted, or suspended without AllowDeletions. With no
    /// master every action is None. retry is set when the handler changed the master index.
    /// </summary>
    private static bool Stage3Analysis(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      AbstractFile[] files,
      int masterFileIndex,
      DateTime lastSynchronizationDate,
      SynchronizationAction[] actions,
      SynchronizationConflictReason[] reasons,
      bool[] dataEqualToMaster,
      out bool proceed,
      out bool retry)
    {
      retry = false;

      int
        count,
        i;

      AbstractFile file;

      bool
        master_items_exists,
        item_exists,
        cancel;

      proceed = ( masterFileIndex >= 0 ) ? true : false;

      // Assign appropriate codes
      if( proceed == true )
      {
        master_items_exists = files[ masterFileIndex ].Exists;

        if( master_items_exists == true )
        {
          for( i = 0, count = files.Length; i < count ; i++ )
          {
            // Skip over items that have no action
            if( ( actions[ i ] != SynchronizationAction.None) == false )
              continue;

            if( i == masterFileIndex )
            {
              actions[ i ] = SynchronizationAction.None;
            }
            else
            {
              file = files[ i ];

              // Copy only the attributes if the contents aren't different
              if( dataEqualToMaster[ i ] == true )
              {
                actions[ i ] = SynchronizationAction.OverwriteAttributesOnly;
              }
              else if( options.AllowCreations || file.Exists )
              {
                actions[ i ] = SynchronizationAction.CreateOrOverwriteWithMaster;
              }
              else
              {
                actions[ i ] = SynchronizationAction.SuspendedCreateOrOverwrite;
              }
            }
          }
        }
        else
        {
          // Remove all items
          for( i = 0, count = files.Length; i < count; i++ )
          {
            // Skip over items that have no action
            if( ( actions[ i ] != SynchronizationAction.None) == true )
            {
              if( i == masterFileIndex )
              {
                actions[ i ] = SynchronizationAction.None;
              }
              else
              {
                file = files[ i ];

                item_exists = file.Exists;

                if( item_exists == true )
                {
                  if( options.AllowDeletions == true )
                  {
                    actions[ i ] = SynchronizationAction.Delete;
                  }
                  else
                  {
                    actions[ i ] = SynchronizationAction.SuspendedDelete;
                  }
                }
                else
                {
                  actions[ i ] = SynchronizationAction.None;
                }
              }
            }
          }
        }
      }
      else
      {
        // If there is no master file... why do all this?
        for( i = actions.Length - 1; i >= 0; i-- )
          actions[ i ] = SynchronizationAction.None;
      }

      proceed = ( proceed == true && files.Length > 1 && !options.PreviewOnly );

      // Determine whether an event needs to be fired.
      cancel = false;
      if( session.SynchronizationEvents.WantsAnalysis == true )
      {
        SynchronizationAnalysisEventArgs actionEventArgs;
        actionEventArgs = session.AnalysisArgs;

        cancel = false;

        session.SetAnalysisArgs( files, true, masterFileIndex, actions, false,
          reasons, false, cancel);

        cancel = session.OnAnalysis();

        // This can happen when the user changes the master item index value
        // without changing the actions array...
      
        retry = ( masterFileIndex != actionEventArgs.MasterFileIndex );
      }

      return ( cancel );
    }

    /// <summary>
    /// Carries out the actions. Under PreviewOnly it sets the same flags without touching any file.
    /// Creates and overwrites are gathered into one MirroredFiles set and done by a single CopyTo
    /// from the master after the loop. Finally LastSynchronizationDate becomes the master's write
    /// time, or the current time when there is no existing master, for SaveMetaData to store.
    /// </summary>
    private static void Stage4FileOperations(
      SynchronizationEventsSession session,
      SynchronizationOptions options,
      AbstractFile[] files,
      int masterFileIndex,
      DateTime lastSynchronizationDate,
      SynchronizationAction[] actions,
      SynchronizationConflictReason[] reasons )
    {
      int
        count,
        i;

      MirroredFiles
        mirroredFiles = null;

      AbstractFile
        masterFile,
        file;

      FileSystemEvents fileSystemEvents = session.FileSystemEvents;
      object fileSystemEventsUserData = session.FileSystemEventsUserData;

      //
      // Check the reasons for problems
      for( i = reasons.Length - 1; i >= 0; i-- )
      {
        // Any remaining conflict reason sets ConflictsDetected, even one a handler went on to
        // resolve.
        if( reasons[ i ] != SynchronizationConflictReason.NoConflict )
        {
          session.SynchronizationResult |= SynchronizationResult.ConflictsDetected;
        }
      }

      //
      // Assign some variables
      if( masterFileIndex >= 0 )
      {
        masterFile = files[ masterFileIndex ];
      }
      else
      {
        masterFile = null;
        session.SynchronizationResult |= SynchronizationResult.NoMasterItemChosen;
      }

      mirroredFiles = null;

      session.FilesItems.Processed = 0;
      session.FilesItems.Total = 0;
      session.FilesBytes.Processed = 0;
      session.FilesBytes.Total = 0;

      count = files.Length;

      // whether an operation on an item took place
      bool operations_done = false;

      if( session.Options.PreviewOnly )
        session.SynchronizationResult |= SynchronizationResult.Preview;

      for( i = 0; i < count; i++ )
      {
        file = files[ i ];
        
        // Mark this item in the processed content cache
        if( session.ProcessedContent != null )
          session.ProcessedContent[i][ file.FullName ] = Processed;

        // What to do about the file pointed to the index i?
        switch( actions[ i ] )
        {
          // Add it to the mirroring array
          case SynchronizationAction.CreateOrOverwriteWithMaster:
            // continue inside the switch moves on to the next file; without a master there is
            // nothing to copy from.
            if( masterFile == null )
              continue;
              
            // Only an existing master adds its size to the byte total, once for each target file.
            if( masterFile.Exists == true )
              session.AddFilesBytesToProcess( masterFile.Size );

            if( mirroredFiles == null )
            {
              mirroredFiles = new MirroredFiles();
              mirroredFiles.Session = session;
              mirroredFiles.Checksum = 0;
            }

            mirroredFiles.Files.Add( file );
            break;

          // Just copy the attributes
          case SynchronizationAction.OverwriteAttributesOnly:
            if( masterFile == null )
              continue;
              
            bool preview = session.Options.PreviewOnly;

            if( preview == false )
              masterFile.ApplyPropertiesTo( fileSystemEvents, fileSystemEventsUserData, file );
            
            session.SynchronizationResult |= SynchronizationResult.ItemsSynchronized;
            operations_done = true;

            break;

          // Delete a file
          case SynchronizationAction.Delete:
            preview = session.Options.PreviewOnly;

            if( preview == false )
            {
              file.Delete( fileSystemEvents, fileSystemEventsUserData );
            }

            session.SynchronizationResult |= SynchronizationResult.SomeItemsDeleted;
            operations_done = true;

            break;

          // Do nothing, but set the correct flag
          case SynchronizationAction.SuspendedDelete:
          case SynchronizationAction.SuspendedCreateOrOverwrite:
            
            session.SynchronizationResult |= SynchronizationResult.SomeActionsSuspended;
            break;

          default:
            continue;
        }
      }

      // Do a single mirroring operation to mirror all files.
      if( mirroredFiles != null )
      {
        if( mirroredFiles.Files.Count > 0 )
        {
          bool preview = session.Options.PreviewOnly;

          if( preview == false )
          {
            masterFile.CopyTo(
              fileSystemEvents,
              fileSystemEventsUserData,
              mirroredFiles,
              true );
          }

          session.SynchronizationResult |= SynchronizationResult.ItemsSynchronized;
          operations_done = true;
        }
      }

      // NoActionTaken means no copy, attribute update or delete was counted; suspended actions
      // alone still leave it set.
      if( operations_done == false )
        session.SynchronizationResult |= SynchronizationResult.NoActionTaken;

      // Update the last synchronization date
      if( masterFile != null && masterFile.Exists == true )
      {
        // SaveMetaData stores this value; on the next run, files written after this time are
        // flagged ModifiedAfterLastSynchronization.
        session.LastSynchronizationDate = masterFile.LastWriteDateTime;
      }
      else
      {
        session.LastSynchronizationDate = DateTime.Now;
      }
    }

    /// <summary>
    /// Returns false for a null item or one rejected by any filter. When performRefresh is set, the
    /// item is refreshed before the filters run.
    /// </summary>
    private static bool PerformFirstPassOnItem(
      SynchronizationEventsSession session,
      FileSystemEvents events,
      object userData,
      FileSystemItem item,
      bool performRefresh,
      ref uint checksum,
      Filter[] filters )
    {
      bool 
        proceed_with_item = false;

      if( item != null )
      {
        if( performRefresh == true )
        {
          item.Refresh( events, userData );
        }

        if( filters == null || Filter.IsItemMatchingAll( item, filters ) == true )
          proceed_with_item = true;
      }

      return ( proceed_with_item );
    }

    /// <summary>
    /// A deep copy reuses dest when the lengths match and clones the source otherwise. A shallow
    /// copy returns the source reference itself, and a null source gives null either way.
    /// </summary>
    internal static Array CopyArray( Array dest, Array source, bool deep )
    {
      if( deep && source != null )
      {
        int length;
        if( dest != null && dest.Length == ( length = source.Length ) )
          Array.Copy( source, dest, length );
        else
          dest = (Array)source.Clone();
      }
      else
      {
        dest = source;
      }

      return dest;
    }

    /// <summary>
    /// Copies into dest when it has the same length, otherwise into a new array of the given
    /// element type; a null source gives null.
    /// </summary>
    internal static Array CopyArray( Array dest, Array source, Type type )
    {
      if( source == null )
        return null;

      int length = source.Length;

      if( dest != null && dest.Length == length )
      {
        Array.Copy( source, dest, length );
      }
      else
      {
        dest = Array.CreateInstance( type, length );
        Array.Copy( source, dest, length );
      }

      return dest;
    }

    /// <summary>
    /// Same rule for an ArrayList source. ToArray with a type throws when an element does not fit
    /// that type, which is how SynchronizeFolderEntities gets its typed folder array.
    /// </summary>
    internal static Array CopyArray( Array dest, ArrayList source, Type type )
    {
      if( source == null )
        return null;

      if( dest != null )
      {
        int length;
        if( dest.Length == ( length = source.Count ) )
          source.CopyTo( dest );
        else
          dest = source.ToArray( type );
      }
      else
        dest = source.ToArray( type );

      return dest;
    }
    
    /// <summary>
    /// True only when the list holds at least one FileSystemItem and every FileSystemItem in it is
    /// a folder; other entries are ignored. Example: (folder, folder) gives true, (folder, file)
    /// gives false, and an empty list gives false.
    /// </summary>
    public static bool IsAFolderSynchronization( IList items )
    {
      bool
        allFolders = true,
        endResult = false;
        
      int
        i, count;
        
      if( ( count = items.Count ) <= 0 )
        return false;
        
      // There must be at least one folder.

      for( i = 0; i < count; i++ )
      {
        FileSystemItem item = items[i] as FileSystemItem;
        if( item != null )
        {
          endResult = true;
          if( (item is AbstractFolder) == false )
          {
            allFolders = false;
            break;
          }
        }
      }

      allFolders &= endResult;
        
      return allFolders;
    }

    /// <summary>
    /// Shared in-memory folder used as the metadata location when callers give none; it is created
    /// on first use and then reused.
    /// </summary>
    private static Xceed.FileSystem.FileSystemItem DefaultMetadataItem
    {
      get
      {
        if( m_defaultMetadataFolder == null )
          m_defaultMetadataFolder = new Xceed.FileSystem.MemoryFolder( "_Xceed.FileSystem.Synchronization", "\\MetaData" );

        return m_defaultMetadataFolder;
      }
    }

    /// <summary>
    /// Searches from the end and matches by reference or IsSameAs, so it returns the highest
    /// matching index, or -1 when nothing matches. Arrays of FileSystemItem are scanned directly;
    /// other lists are indexed and each entry is cast.
    /// </summary>
    private static int LastIndexOf( IList items, FileSystemItem target )
    {
      int i;
      FileSystemItem item;

      FileSystemItem[] itemsAsArray = items as FileSystemItem[];
      if( itemsAsArray != null )
      {
        for( i = itemsAsArray.Length - 1; i >= 0; --i )
        {
          item = itemsAsArray[ i ];
          if( target == item || target.IsSameAs( item ) ) return i;
        }

        i = -1;
      }
      else
      {
        for( i = items.Count - 1; i >= 0 ; i-- )
        {
          item = (FileSystemItem)items[i];
          if( target == item || target.IsSameAs( item ) ) return i;
        }

        i = -1;
      }

      return i;
    }
    #endregion

    #region WorkArrayList private class

    /// <summary>
    /// A distinct subtype, so the full Synchronize overload can recognize the lists EasySynchronize
    /// builds and use them without copying.
    /// </summary>
    private class WorkArrayList : ArrayList
    {
      public WorkArrayList()
        : base()
      {
      }

      public WorkArrayList( ICollection collection )
        : base( collection )
      {
      }

      public WorkArrayList( int capacity )
        : base( capacity )
      {
      }
    }
    #endregion
  }
}
