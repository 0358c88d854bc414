/*
 * Runs the event bookkeeping for one file-system operation. While scanning, OnNewItemToProcess
 * stores item pairs in a FIFO queue, or in a sorted list once AssignComparer has supplied a
 * comparer, and grows the item and byte totals. GetNextItemPair then hands out the pairs one at a
 * time and raises the start-of-item events. OnBytesProcessed, OnBytesCompleted and OnItemCompleted
 * report progress on the current item, and OnException and OnPathException let handlers choose how
 * to handle a failure. The event-args objects are created once and reused, and after each raise
 * the handler's UserData is copied back into m_userData so it carries from one event to the next.
 * Handler exceptions are rethrown wrapped in TargetInvocationException, except in OnItemCompleted.
 */
using System;
using System.Collections.Generic;
using Xceed.FileSystem.Threading;
using Xceed.Utils.Exceptions;

namespace Xceed.FileSystem
{
  public class FileSystemEventsSession
  {
    #region Protected data members

    /// <summary>
    /// Null until AssignComparer runs; from then on the queue stays empty and every new pair goes
    /// here. Each pair is both key and value, and SortedList.Add throws if the comparer judges two
    /// pairs equal.
    /// </summary>
    protected System.Collections.Generic.SortedList<ItemPair, ItemPair> m_itemPairList;
    /// <summary>
    /// Byte counts for the file being processed. The same object sits inside m_byteProgressionArgs,
    /// so changing this field changes what handlers see.
    /// </summary>
    protected ProgressionInfo m_currentFileBytes;
    /// <summary>
    /// Running byte totals for all files. It is shared with m_byteProgressionArgs and with every
    /// args object built by CreateByteProgressionEventArgs.
    /// </summary>
    protected ProgressionInfo m_allFilesBytes;
    /// <summary>
    /// OnNewItemToProcess raises Total and OnProcessingNewItem raises Processed. GetNextItemPair
    /// compares the two to decide whether to raise the completion event.
    /// </summary>
    protected ProgressionInfo m_allItems;
    /// <summary>
    /// These args objects are reused for every raise, so a handler that keeps a reference will see
    /// later values.
    /// </summary>
    protected ScanningFolderEventArgs m_scanningFolderArgs;
    protected ByteProgressionEventArgs m_byteProgressionArgs;
    protected ItemProgressionEventArgs m_itemProgressionArgs;
    protected ItemExceptionEventArgs m_itemExceptionArgs;
    protected PathExceptionEventArgs m_pathExceptionArgs;
    protected ItemProcessingEventArgs m_addingItemToProcessEventArgs;

    protected ItemProcessingEventArgs m_propertiesAppliedEventArgs;
    protected FileSystemItem m_currentItem;
    protected FileSystemItem m_targetItem;
    protected FileSystemEvents m_events;
    protected object m_sender;
    protected object m_userData;
    protected object m_options;

    /// <summary>
    /// FIFO used while no comparer is assigned, for example between recursion steps.
    /// </summary>
    protected Queue<ItemPair> m_itemPairQueue = new Queue<ItemPair>();
    #endregion

    #region Private data members

    /// <summary>
    /// Used to detect an AssignComparer call with a different comparer, compared by reference.
    /// </summary>
    private IComparer<ItemPair> m_itemPairListComparer;
    private IMultiThreadManager m_multiThreadManager;
    #endregion

    #region Internal constructors

    /// <summary>
    /// Sets only m_events and m_sender, leaving the counters and the event args null.
    /// </summary>
    internal FileSystemEventsSession( FileSystemEvents events, object sender )
    {
      m_events = events;
      m_sender = sender;
    }

    protected internal FileSystemEventsSession( FileSystemEvents events, object sender, object userData )
      : this( events, sender, userData, null )
    {
    }

    /// <summary>
    /// The byte and item args wrap the same ProgressionInfo objects as the fields, so updating the
    /// counters updates the args.
    /// </summary>
    protected internal FileSystemEventsSession( FileSystemEvents events, object sender, object userData, object options )
    {
      m_events = events;
      m_sender = sender;
      m_userData = userData;
      m_options = options;
      m_currentFileBytes = new ProgressionInfo();
      m_allFilesBytes = new ProgressionInfo();
      m_allItems = new ProgressionInfo();

      m_scanningFolderArgs = new ScanningFolderEventArgs();
      m_byteProgressionArgs = new ByteProgressionEventArgs( m_currentFileBytes, m_allFilesBytes );
      m_itemProgressionArgs = new ItemProgressionEventArgs( m_allItems );
      m_pathExceptionArgs = new PathExceptionEventArgs();
      m_itemExceptionArgs = new ItemExceptionEventArgs();
      m_addingItemToProcessEventArgs = new ItemProcessingEventArgs();
      m_propertiesAppliedEventArgs = new ItemProcessingEventArgs();
    }
    #endregion

    #region Public properties

    public FileSystemEvents Events
    {
      get
      {
        return m_events;
      }
    }

    public object UserData
    {
      get
      {
        return m_userData;
      }
    }

    public object Options
    {
      get
      {
        return m_options;
      }
    }

    #endregion Public properties
    public FileSystemItem CurrentItem
    {
      get
      {
        return m_currentItem;
      }
      set
      {
        m_currentItem = value;
      }
    }

    public FileSystemItem TargetItem
    {
      get
      {
        return m_targetItem;
      }
      set
      {
        m_targetItem = value;
      }
    }
    #region Internal methods

    /// <summary>
    /// Drops the sorted list and its comparer, so new pairs go back into the queue and
    /// AssignComparer accepts a new comparer. The progress counters are not reset.
    /// </summary>
    internal void Reset()
    {
      m_itemPairQueue.Clear();
      m_itemPairList = null;
      m_itemPairListComparer = null;
    }
    #endregion
    /// <summary>
    /// Checks whichever container is active, which is the sorted list once it exists and the queue
    /// otherwise.
    /// </summary>
    public bool IsEmpty
    {
      get
      {
        if( m_itemPairList == null )
        {
          return ( m_itemPairQueue.Count == 0 );
        }
        else
        {
          return ( m_itemPairList.Count == 0 );
        }
      }
    }

    public ProgressionInfo AllFileBytes
    {
      get
      {
        return m_allFilesBytes;
      }
    }

    public IMultiThreadManager MultiThreadManager
    {
      get
      {
        return m_multiThreadManager;
      }
      set
      {
        m_multiThreadManager = value;
      }
    }

    /// <summary>
    /// Raised only if a handler is attached, and a handler may replace UserData.
    /// </summary>
    public void OnScanningFolder( AbstractFolder currentFolder )
    {
      if( m_events.WantsScanningFolder )
      {
        m_scanningFolderArgs.CurrentItem = currentFolder;
        m_scanningFolderArgs.UserData = m_userData;

        try
        {
          m_events.OnScanningFolder( m_sender, m_scanningFolderArgs );
        }
        catch( Exception e )
        {
          throw new System.Reflection.TargetInvocationException( e );
        }

        m_userData = m_scanningFolderArgs.UserData;
      }
    }

    /// <summary>
    /// A handler may swap either item or exclude the pair. An excluded pair returns early and adds
    /// nothing to the totals. A call with both items null stores no pair but still raises the item
    /// Total when item events are wanted.
    /// </summary>
    public void OnNewItemToProcess( FileSystemItem currentItem, FileSystemItem targetItem )
    {
      bool excluded = false;
      if( ( currentItem != null ) || ( targetItem != null ) )
      {
        if( m_events.WantsAddingItemToProcess )
        {
          m_addingItemToProcessEventArgs.CurrentItem = currentItem;
          m_addingItemToProcessEventArgs.TargetItem = targetItem;
          m_addingItemToProcessEventArgs.Excluded = false;
          try
          {
            m_events.OnAddingItemToProcess( m_sender, m_addingItemToProcessEventArgs );
            currentItem = m_addingItemToProcessEventArgs.CurrentItem;
            targetItem = m_addingItemToProcessEventArgs.TargetItem;
            excluded = m_addingItemToProcessEventArgs.Excluded;
          }
          catch( Exception e )
          {
            throw new System.Reflection.TargetInvocationException( e );
          }
        }

        if( excluded )
          return;

        // Uses the items as the handler may have replaced them.
        ItemPair newItemPair = new ItemPair( currentItem, targetItem );

        //Add to the correct list if we want to...
        if( m_itemPairList == null )
        {
          //between recursion,keep a simple queue...
          m_itemPairQueue.Enqueue( newItemPair );
        }
        else
        {
          m_itemPairList.Add( newItemPair, newItemPair );
        }
      }

      if( m_events.WantsByteProgression )
      {
        //caculate the new size...
        long size = this.GetItemSize( currentItem );
        // GetItemSize returns 0 for folders and missing files, so those add nothing to the byte
        // total.
        if( size > 0 )
          m_allFilesBytes.Total += size;
      }

      if( m_events.WantsItemProgression || m_events.WantsItemCompletion )
      {
        // Counted only when someone listens, so Total and Processed grow under the same condition.
        this.m_allItems.Total++;
      }
    }

    /// <summary>
    /// Uses the session's own byte args and per-file counter.
    /// </summary>
    public void OnProcessingNewItem( FileSystemItem current, FileSystemItem target, bool raiseBytesProgression )
    {
      OnProcessingNewItem( current, target, raiseBytesProgression, m_byteProgressionArgs, m_currentFileBytes ); //necessary for multithreading
    }
    /// <summary>
    /// Callers may pass their own byte args and per-file counter, such as those from
    /// CreateByteProgressionEventArgs; null values fall back to the session's. CurrentItem and
    /// TargetItem are set first so later exception and property events see this item.
    /// </summary>
    public void OnProcessingNewItem( FileSystemItem current, FileSystemItem target, bool raiseBytesProgression, ByteProgressionEventArgs byteProgressionArgs, ProgressionInfo currentFileBytes ) //necessary for multithreading
    {
      //Assign the CurrentItem and TargetItem since some parts of the processing may rely on it.
      this.CurrentItem = current;
      this.TargetItem = target;

      if( m_events.WantsItemProgression )
      {
        //initialize the item event args...
        m_itemProgressionArgs.CurrentItem = this.CurrentItem;
        m_itemProgressionArgs.TargetItem = this.TargetItem;
        m_itemProgressionArgs.UserData = m_userData;
        try
        {
          m_events.OnItemProgression( m_sender, m_itemProgressionArgs );
        }
        catch( Exception e )
        {
          throw new System.Reflection.TargetInvocationException( e );
        }

        m_userData = m_itemProgressionArgs.UserData;
      }

      // Processed grows after ItemProgression is raised, so the handler sees the count before this
      // item. For the third item of five, the handler sees Processed 2 and Total 5.
      if( m_events.WantsItemProgression || m_events.WantsItemCompletion )
      {
        //increment the global item count by one...
        this.m_allItems.Processed++;
      }

      // Resets the per-file counter to Processed 0 and Total equal to the file size, then raises
      // once to mark the start of the file.
      if( ( m_events.WantsByteProgression ) && ( raiseBytesProgression == true ) )
      {
        if( byteProgressionArgs == null )
          byteProgressionArgs = m_byteProgressionArgs;

        if( currentFileBytes == null )
          currentFileBytes = m_currentFileBytes;

        //initialize the byte event args...
        byteProgressionArgs.CurrentItem = this.CurrentItem;
        byteProgressionArgs.TargetItem = this.TargetItem;
        currentFileBytes.Total = 0;
        currentFileBytes.Processed = 0;
        long size = this.GetItemSize( current );
        if( size > 0 )
          currentFileBytes.Total = size;

        byteProgressionArgs.UserData = m_userData;
        try
        {
          m_events.OnByteProgression( m_sender, byteProgressionArgs );
        }
        catch( Exception e )
        {
          throw new System.Reflection.TargetInvocationException( e );
        }

        m_userData = byteProgressionArgs.UserData;
      }
    }

    public ItemPair GetNextItemPair( bool raiseBytesProgression )
    {
      return GetNextItemPair( true, raiseBytesProgression );
    }

    /// <summary>
    /// When the list is empty, completion is raised only if Processed equals Total, and null is
    /// returned in either case. Pairs whose current item is not a file never raise byte progress.
    /// </summary>
    public ItemPair GetNextItemPair( bool raiseEvents, bool raiseBytesProgression )
    {
      if( this.IsEmpty )
      {
        //We are done, call completion...
        if( ( m_allItems == null )
            || ( m_allItems.Processed == m_allItems.Total ) )
        {
          //We process all items, so we call the completion method for any remaining item progression.
          this.OnCompletion();
        }

        return null;
      }

      ItemPair itemPair = null;
      if( m_itemPairList == null )
      {
        //while scanning...use the simple queue...
        itemPair = m_itemPairQueue.Dequeue();
      }
      else
      {
        //after scanning...use the sorted list (and empty it)...
        itemPair = m_itemPairList.Values[ 0 ];
        m_itemPairList.RemoveAt( 0 );
      }

      if( raiseEvents )
      {
        if( itemPair.current is AbstractFile )
        {
          this.OnProcessingNewItem( itemPair.current, itemPair.target, raiseBytesProgression );
        }
        else
        {
          this.OnProcessingNewItem( itemPair.current, itemPair.target, false );
        }
      }

      return itemPair;
    }

    /// <summary>
    /// Copies UserData into the session args before the raise and back out after it.
    /// </summary>
    public void OnBytesProcessed( long increment )
    {
      if( m_events.WantsByteProgression )
      {
        m_byteProgressionArgs.UserData = m_userData;
        OnBytesProcessed( m_byteProgressionArgs, increment );
        m_userData = m_byteProgressionArgs.UserData;
      }
    }

    /// <summary>
    /// Raises only when Processed crosses a 65536-byte boundary or reaches 100 percent. For
    /// example, 60000 plus 10000 gives 70000, block 1 is greater than 0, so it raises; another
    /// 10000 gives 80000, still block 1, so it does not. This overload does not copy UserData.
    /// </summary>
    public void OnBytesProcessed( ByteProgressionEventArgs byteProgressionArgs, long increment )
    {
      ProgressionInfo currentFileBytes = byteProgressionArgs.CurrentFileBytes;
      if( m_events.WantsByteProgression )
      {
        int previousBlockCount = ( int )( currentFileBytes.Processed / 65536L );
        currentFileBytes.Processed += increment;
        m_allFilesBytes.IncrementProcessed( increment );

        //Only raise the OnByteProgression if another 64 KB block was processed or if it is 100%...
        if( ( currentFileBytes.Processed / 65536L > previousBlockCount ) || ( currentFileBytes.Percent == 100 ) )
        {
          try
          {
            m_events.OnByteProgression( m_sender, byteProgressionArgs );
          }
          catch( Exception e )
          {
            throw new System.Reflection.TargetInvocationException( e );
          }
        }
      }
    }

    public void OnBytesCompleted()
    {
      OnBytesCompleted( m_byteProgressionArgs );
    }

    /// <summary>
    /// Pushes Processed up to Total through OnBytesProcessed, which then decides whether an event
    /// fires. Nothing happens if Processed already reaches Total.
    /// </summary>
    public void OnBytesCompleted( ByteProgressionEventArgs byteProgressionArgs )
    {
      if( m_events.WantsByteProgression )
      {
        ProgressionInfo currentFileBytes = byteProgressionArgs.CurrentFileBytes;
        //the current file complete...if some byte are not in progression, make it !
        if( ( currentFileBytes.Total - currentFileBytes.Processed ) > 0 )
        {
          long increment = ( currentFileBytes.Total - currentFileBytes.Processed );
          this.OnBytesProcessed( byteProgressionArgs, increment );
        }
      }
    }

    public void OnItemCompleted()
    {
      OnItemCompleted( this.CurrentItem, this.TargetItem );
    }

    /// <summary>
    /// Unlike the other raises here, an exception from the ItemCompletion handler is not wrapped.
    /// </summary>
    public void OnItemCompleted( FileSystemItem current, FileSystemItem target )
    {
      if( m_events.WantsItemCompletion )
      {
        m_itemProgressionArgs.CurrentItem = current;
        m_itemProgressionArgs.TargetItem = target;
        m_itemProgressionArgs.UserData = m_userData;
        m_events.OnItemCompletion( m_sender, m_itemProgressionArgs );
        m_userData = m_itemProgressionArgs.UserData;
      }
    }

    public void OnUndoBytesProcessed()
    {
      OnUndoBytesProcessed( m_currentFileBytes );
    }

    /// <summary>
    /// Subtracts this file's processed bytes from the overall total and leaves the per-file counter
    /// unchanged.
    /// </summary>
    public void OnUndoBytesProcessed( ByteProgressionEventArgs byteProgressionArgs )
    {
      if( m_events.WantsByteProgression )
      {
        ProgressionInfo currentFileBytes = byteProgressionArgs.CurrentFileBytes;
        m_allFilesBytes.Processed -= currentFileBytes.Processed;
      }
    }

    public void OnUndoBytesProcessed( ProgressionInfo currentFileBytes )
    {
      if( m_events.WantsByteProgression )
      {
        m_allFilesBytes.Processed -= currentFileBytes.Processed;
      }
    }

    public ItemExceptionAction OnException( Exception except )
    {
      return this.OnException( except, this.CurrentItem, this.TargetItem );
    }

    /// <summary>
    /// Exceptions that are neither FileSystemException nor public are wrapped in
    /// FileSystemInternalException. Handlers start with Action set to Abort. On Abort, a
    /// replacement exception from the handler is thrown; if the exception is unchanged, only the
    /// wrapper is thrown, and a public exception returns Abort for the caller to handle. Any other
    /// action is returned. With no handler, the wrapper is thrown, or Abort is returned.
    /// </summary>
    public ItemExceptionAction OnException( Exception except, FileSystemItem currentItem, FileSystemItem targetItem )
    {
      Exception notPublicException = null;

      if( !( ( except is FileSystemException ) || ExceptionFilter.IsPublicException( except ) ) )
      {
        FileSystemInternalException wrappedException =
            new FileSystemInternalException( except );
        except = wrappedException;
        notPublicException = wrappedException;
      }

      if( m_events.WantsItemException )
      {
        m_itemExceptionArgs.CurrentItem = currentItem;
        m_itemExceptionArgs.TargetItem = targetItem;
        m_itemExceptionArgs.Action = ItemExceptionAction.Abort;
        m_itemExceptionArgs.Exception = except;
        m_itemExceptionArgs.UserData = m_userData;
        try
        {
          m_events.OnItemException( m_sender, m_itemExceptionArgs );
        }
        catch( Exception e )
        {
          throw new System.Reflection.TargetInvocationException( e );
        }

        m_userData = m_itemExceptionArgs.UserData;

        if( m_itemExceptionArgs.Action == ItemExceptionAction.Abort )
        {
          if( except == m_itemExceptionArgs.Exception )
          {
            if( notPublicException != null )
              throw notPublicException;
          }
          else
          {
            throw m_itemExceptionArgs.Exception;
          }
        }

        return m_itemExceptionArgs.Action;
      }

      //No Exceptions event wanted, so simply rethrow the exception, if needed...
      if( notPublicException != null )
        throw notPublicException;

      return ItemExceptionAction.Abort;
    }

    /// <summary>
    /// Wraps exceptions the same way as OnException. A handler may rewrite path, which flows back
    /// through the ref argument, and may change the action. The wrapper is thrown only when the
    /// final action is Abort.
    /// </summary>
    public ItemExceptionAction OnPathException( Exception exception, Type targetType, ref string path )
    {
      ItemExceptionAction action = ItemExceptionAction.Abort;
      Exception notPublicException = null;

      if( !( ( exception is FileSystemException ) || ExceptionFilter.IsPublicException( exception ) ) )
      {
        FileSystemInternalException wrappedException =
            new FileSystemInternalException( exception );
        exception = wrappedException;
        notPublicException = wrappedException;
      }

      if( m_events.WantsPathException )
      {
        m_pathExceptionArgs.CurrentItem = this.CurrentItem;
        m_pathExceptionArgs.TargetItem = this.TargetItem;
        m_pathExceptionArgs.Action = ItemExceptionAction.Abort;
        m_pathExceptionArgs.Path = path;
        m_pathExceptionArgs.FileSystemType = targetType;
        m_pathExceptionArgs.Exception = exception;
        m_pathExceptionArgs.UserData = m_userData;

        try
        {
          m_events.OnPathException( m_sender, m_pathExceptionArgs );
        }
        catch( Exception e )
        {
          throw new System.Reflection.TargetInvocationException( e );
        }

        m_userData = m_pathExceptionArgs.UserData;
        path = m_pathExceptionArgs.Path;
        action = m_pathExceptionArgs.Action;
      }

      if( ( action == ItemExceptionAction.Abort ) && ( notPublicException != null ) )
        throw notPublicException;

      return action;
    }

    /// <summary>
    /// Excluded is reset before each raise, and this event does not pass UserData.
    /// </summary>
    public void OnPropertiesApplied()
    {
      if( m_events.WantsPropertiesAppliedToItem )
      {
        m_propertiesAppliedEventArgs.CurrentItem = this.CurrentItem;
        m_propertiesAppliedEventArgs.TargetItem = this.TargetItem;
        m_propertiesAppliedEventArgs.Excluded = false;
        try
        {
          m_events.OnPropertiesAppliedToItem( m_sender, m_propertiesAppliedEventArgs );
        }
        catch( Exception e )
        {
          throw new System.Reflection.TargetInvocationException( e );
        }
      }
    }

    /// <summary>
    /// Raises a final ItemProgression with the reused args, but only if at least one item was
    /// processed. It then clears the args' items so later reads find null.
    /// </summary>
    public void OnCompletion()
    {
      if( m_events.WantsItemProgression )
      {
        if( m_itemProgressionArgs.AllItems.Processed > 0 )
        {
          m_itemProgressionArgs.UserData = m_userData;
          try
          {
            m_events.OnItemProgression( m_sender, m_itemProgressionArgs );
          }
          catch( Exception e )
          {
            throw new System.Reflection.TargetInvocationException( e );
          }

          m_itemProgressionArgs.CurrentItem = null;
          m_itemProgressionArgs.TargetItem = null;

          m_userData = m_itemProgressionArgs.UserData;
        }
      }
    }

    /// <summary>
    /// Returns true when it builds the list and moves every queued pair into it in sorted order.
    /// Returns false if this same comparer is already in use, and throws if a different one is.
    /// </summary>
    public bool AssignComparer( IComparer<ItemPair> comparer )
    {
      if( comparer == null )
        throw new ArgumentNullException( "comparer" );

      if( m_itemPairList != null )
      {
        //already using a different comparer
        if( m_itemPairListComparer != comparer )
          throw new FileSystemInternalException( "Already using a different comparer." );

        return false; //already using the right list
      }

      //Create the list with the correct comparer
      m_itemPairList = new SortedList<ItemPair, ItemPair>( comparer );
      m_itemPairListComparer = comparer;

      //Ensure to add any enumerated item to the new list
      while( m_itemPairQueue.Count > 0 )
      {
        ItemPair itemPair = m_itemPairQueue.Dequeue();
        m_itemPairList.Add( itemPair, itemPair );
      }

      return true;
    }

    /// <summary>
    /// Returns null when no byte handler is attached. Otherwise each call gets its own per-file
    /// counter, while its bytes add to the session's shared overall counter.
    /// </summary>
    public ByteProgressionEventArgs CreateByteProgressionEventArgs()
    {
      ByteProgressionEventArgs byteProgressionArgs = null;
      if( this.m_events.WantsByteProgression )
      {
        byteProgressionArgs = new ByteProgressionEventArgs( new ProgressionInfo(), m_allFilesBytes );
        byteProgressionArgs.UserData = m_userData;
      }

      return byteProgressionArgs;
    }

    /// <summary>
    /// Returns 0 for null, for any item that is not a file, and for files that do not exist.
    /// </summary>
    protected virtual long GetItemSize( FileSystemItem item )
    {
      long size = 0;

      AbstractFile file = item as AbstractFile;
      if( file != null )
      {
        if( file.Exists )
          size = file.Size;
      }

      return size;
    }
  }
}
