/*
 * Runs queued work items on a fixed pool of worker threads while writing their results to each
 * item's destination in queue order. ProcessItems hands items to free workers, each writing into
 * its own block-buffered stream. The oldest running item is switched to write directly to its
 * destination, and items that finish earlier are kept as buffered block sets keyed by dispatch
 * number until every older item is done. A shared block manager limits memory, and its
 * out-of-memory event lets the loop flush buffered results. Start must run before ProcessItems,
 * and RunPeriodically, if set before Start, adds a thread that polls every 500 ms.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Xceed.Utils.Threading
{
  internal class MultiThreadManager : IDisposable
  {
    #region Constants

    public const int MaxThreads = 32;
    private const int MaxWaitObjects = 64;
    public const int MinMemoryPerThread = 65536;
    /// <summary>
    /// 32 MiB per thread by default; ComputeEffectiveMemoryPerThread also caps the total for all
    /// threads at int.MaxValue bytes.
    /// </summary>
    public const int DefaultMemoryPerThread = 33554432;
    public const int MaxMemoryPerThread = 1024 * 1024 * 1024;
    /// <summary>
    /// Size of each block in the shared manager; per-thread memory is counted in whole blocks of
    /// this size.
    /// </summary>
    private const int BlockSize = 65536;

    #endregion Constants

    #region Fields
    
    private ConcurrentQueue<Xceed.FileSystem.Threading.IMultiThreadItem> m_items;
    /// <summary>
    /// m_processItemsLock lets only one caller run ProcessItems at a time; the other locks guard
    /// dispatch, buffered results, and the two parallel lists of busy threads.
    /// </summary>
    private object m_processItemsLock;
    private object m_setupItemsLock;
    private object m_completeItemslock;
    private object m_threadUsagelock;

    protected int NumThreadsInternal;
    protected int MemoryPerThreadInternal;
   
    private CMemBlockManagerMt memManager;
    private CMemRefs refs;
    private DisposableListContainer<CThreadInfo> threads;    
    /// <summary>
    /// Index 0 is always the manager's out-of-memory event; entry i+1 is the completion event of
    /// the thread at threadIndices[i], both kept in dispatch order so position 0 is the oldest
    /// running item.
    /// </summary>
    private List<WaitHandle> compressingCompletedEvents;
    private List<int> threadIndices;
    /// <summary>
    /// Dispatch sequence number, starting at 1; it keys buffered results and orders the output.
    /// </summary>
    private UInt64 mtItemIndex;
    private UInt32 itemIndex;
    /// <summary>
    /// True while the oldest running item writes straight to its destination, which holds back
    /// buffered results.
    /// </summary>
    private bool leadThreadDirectWrite;
    private bool m_allowTempFiles;
    private bool m_runPeriodically;
    private Thread m_monitorThread;
    private volatile bool m_disposing;
    
    #endregion Fields

    #region Constructors

    public MultiThreadManager()
      : this( 0, 0 )
    {
    }

    public MultiThreadManager( int numThreads, int memoryPerThread )
    {
      numThreads = MultiThreadManager.ComputeEffectiveNumThreads( numThreads );
      memoryPerThread = MultiThreadManager.ComputeEffectiveMemoryPerThread( numThreads, memoryPerThread );

      this.NumThreadsInternal = numThreads;
      this.MemoryPerThreadInternal = memoryPerThread;

      this.Initialize();
    }

    private void Initialize()
    {
      m_processItemsLock = new object();
      m_setupItemsLock = new object();
      m_completeItemslock = new object();
      m_threadUsagelock = new object();

      m_items = new ConcurrentQueue<Xceed.FileSystem.Threading.IMultiThreadItem>();
      m_allowTempFiles = true;
    }
    
    ~MultiThreadManager()
    {
      this.Dispose( false );
    }

    #endregion Constructors

    #region Dispose Methods

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool explicitDispose )
    {
      // Set first so the monitor thread's loop ends; that thread is then joined before the worker
      // threads it uses are disposed.
      m_disposing = true;

      if( explicitDispose )
      {
        if( m_monitorThread != null )
          m_monitorThread.Join();

        if( threads != null )
          threads.Dispose();

        if( refs != null )
          refs.Dispose();

        if( memManager != null )
          memManager.Dispose();
      }

      // References are dropped on both paths; afterwards QueueItem and ProcessItems throw
      // ObjectDisposedException.
      m_monitorThread = null;

      refs = null;
      threads = null;
      memManager = null;
      m_items = null;
    }
    
    #endregion

    #region Public Properties

    public int NumThreads
    {
      get
      {
        return NumThreadsInternal;
      }
    }

    public int MemoryPerThread
    {
      get
      {
        return MemoryPerThreadInternal;
      }
    }

    public bool AllowTempFiles
    {
      get
      {
        return m_allowTempFiles;
      }

      set
      {
        m_allowTempFiles = value;
      }
    }

    public bool RunPeriodically
    {
      get
      {
        return m_runPeriodically;
      }
      set
      {
        m_runPeriodically = value;
      }
    }

    public IEnumerable<WaitHandle> WaitHandles
    {
      get
      {
        // Null until Start runs.
        return compressingCompletedEvents;
      }
    }

    #endregion Public Properties

    #region Public Methods

    public void Start()
    {
      this.memManager = new CMemBlockManagerMt( MultiThreadManager.BlockSize );

      this.refs = new CMemRefs( this.memManager );

      this.threads = new DisposableListContainer<CThreadInfo>(); // fixed number
      
      this.compressingCompletedEvents = new List<WaitHandle>();
      this.threadIndices = new List<int>();
      
      this.compressingCompletedEvents.Add( this.memManager.OutOfMemoryEvent );

      // Preallocates whole blocks for all threads; example: 4 threads with 32 MiB each give 4 ×
      // 512 = 2048 blocks of 64 KiB.
      this.memManager.AllocateSpaceAlways( ( uint )( this.NumThreadsInternal * ( this.MemoryPerThreadInternal / MultiThreadManager.BlockSize ) ), 0 );

      // allocate all items ahead that way we don't have to worry about the collection being modified while get the enumerator
      for( int t = 0; t < this.NumThreadsInternal; t++ )
        this.threads.List.Add( new CThreadInfo() );

      for( int t = 0; t < this.NumThreadsInternal; t++ )
      {
        CThreadInfo th = this.threads.List[ t ];

        // Each worker gets its events, a buffered stream on the shared block manager, and a
        // started thread that waits for its first item.
        th.CreateEvents();
        th.OutStreamSpec = new COutMemStream( memManager );
        th.OutStreamSpec.CreateEvents();
        th.OutStream = th.OutStreamSpec;
        th.IsFree = true;
        th.CreateThread();
      }
      
      // Starts at 1 so that reaching 0 after an increment signals wrap-around.
      mtItemIndex = 1;
      itemIndex = 0;

      // RunPeriodically is read only here, so changing it after Start has no effect.
      if( m_runPeriodically )
      {
        m_monitorThread = new Thread( new ThreadStart( GenericMultiThreadManagerProcessThread ) );       
        m_monitorThread.IsBackground = true;
        m_monitorThread.Start();
      }
    }

    public static int ComputeEffectiveNumThreads()
    {
      return MultiThreadManager.ComputeEffectiveNumThreads( MaxThreads );
    }

    /// <summary>
    /// Zero or negative falls back to the processor count; the result is then clamped to
    /// MaxThreads.
    /// </summary>
    public static int ComputeEffectiveNumThreads( int numThreads )
    {
      int processorCount = Environment.ProcessorCount;

      if( numThreads < 1 )
        numThreads = processorCount;

      if( numThreads > MultiThreadManager.MaxThreads )
        numThreads = MultiThreadManager.MaxThreads;

      if( numThreads > MultiThreadManager.MaxWaitObjects )
        numThreads = MultiThreadManager.MaxWaitObjects;

      return numThreads;
    }

    public static int ComputeEffectiveMemoryPerThread( int numThreads, int memoryPerThread )
    {
      // adjust requested memory

      if( memoryPerThread <= 0 )
      {
        memoryPerThread = MultiThreadManager.DefaultMemoryPerThread;
      }
      else if( memoryPerThread < MultiThreadManager.MinMemoryPerThread )
      {
        memoryPerThread = MultiThreadManager.MinMemoryPerThread;
      }
      else if( memoryPerThread > MultiThreadManager.MaxMemoryPerThread )
      {
        memoryPerThread = MultiThreadManager.MaxMemoryPerThread;
      }

      // Make sure the total memory allocated for all threads
      // does not exceed Int32.Max
      {
        const ulong int32Max = int.MaxValue;
        // Example: 4 threads asking for 1 GiB each total 4 GiB, above int.MaxValue, so each gets
        // 2147483647 / 4 = 536870911 bytes; the default 32 MiB for 32 threads totals 1 GiB and is
        // kept.
        ulong totalMemory = ( ulong )memoryPerThread * ( ulong )numThreads;
        if( totalMemory > int32Max )
          memoryPerThread = ( int )( int32Max / ( ulong )numThreads );
      }

      return memoryPerThread;
    }

    public void QueueItem( Xceed.FileSystem.Threading.IMultiThreadItem item )
    {
      if( m_items == null )
        throw new ObjectDisposedException( nameof( Xceed.Utils.Threading.MultiThreadManager ) );

      m_items.Enqueue( item );
    }

    public void ProcessItems( bool wait )
    {
      if( m_items == null )
        throw new ObjectDisposedException( nameof( Xceed.Utils.Threading.MultiThreadManager ) );

      lock( m_processItemsLock )
      {
        // Each pass first dispatches one item if it can and loops, so all free threads are filled
        // before any waiting.
        while( this.HasWork() )
        {
          lock( m_setupItemsLock )
          {
            // queue up file
            if( ( !m_items.IsEmpty ) && ( threadIndices.Count < NumThreadsInternal ) )
            {
              Xceed.FileSystem.Threading.IMultiThreadItem item = null;

              Int32 t;
              // Takes the first free thread; finding none while fewer than NumThreads are busy
              // raises the error below.
              for( t = 0; t < NumThreadsInternal; t++ )
              {
                CThreadInfo th = threads.List[ t ];

                if( th.IsFree )
                {
                  m_items.TryDequeue( out item );

                  // An item that cannot run in parallel is set up without a buffered stream, then
                  // processed and completed right here on the calling thread, repeating while
                  // OnException asks for a retry.
                  if( !item.CanBeProcessed() )
                  {
                    bool try_again = false;
                    do
                    {
                      try
                      {
                        item.Setup( null );
                        Exception ex = null;
                        bool processed = false;
                        try
                        {
                          item.Process( out ex );
                          processed = true;
                        }
                        finally
                        {
                          if( processed )
                            item.Complete( ex == null, ex );
                        }

                        try_again = false;
                        //// success: just continue 
                      }
                      catch( Exception e )
                      {                        
                        var action = item.OnException( e );

                        if( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Throw )
                          throw;

                        try_again = ( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Retry );
                      }
                    } while( try_again );

                    // Leaves the thread search with t below NumThreads, so no error is raised and
                    // the outer loop continues.
                    break;
                  }

                  // setup item
                  bool retry = false;
                  do
                  {
                    try
                    {
                      item.Setup( th.OutStreamSpec );
                      retry = false;
                      //// success: just continue
                    }
                    catch ( Exception e )
                    {                      
                      var action = item.OnException( e );

                      if( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Throw )
                        throw;

                      // IgnoreAndContinue reuses retry as a skip flag and leaves the loop; the
                      // item is then completed as failed and not dispatched.
                      if( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.IgnoreAndContinue )
                      {
                        retry = true;
                        break;
                      }

                      retry = ( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Retry );
                    }
                  } while( retry );

                  if( retry )
                  {
                    item.Complete(false, null);
                    break; // ignore and continue
                  }

                  // Item, stream reset and sequence number are all set before the thread is
                  // signalled, since the worker reads Item as soon as CompressEvent fires.
                  th.IsFree = false;
                  th.Item = item;
                  th.OutStreamSpec.Init();
                  th.UpdateIndex = mtItemIndex;

                  lock( m_threadUsagelock )
                  {
                    // Appended together under the usage lock so the event and the thread index
                    // keep matching positions.
                    compressingCompletedEvents.Add( th.CompressionCompletedEvent );
                    threadIndices.Add( t );
                  }

                  th.CompressEvent.Set();
                  mtItemIndex++;

                  if ( mtItemIndex == 0 )
                    throw new OverflowException( "item count has wrapped back to 0" );

                  break;
                }
              }

              if( t == NumThreadsInternal )
              {
                string itemName = ( item != null ) ? item.DisplayName : "<unknown>";

                throw new InvalidOperationException( string.Format( "{0}: MultiThreadManager.ProcessItems() logic error. Could not find a thread to process item {1} while {2} of {3} threads used",
                  System.Threading.Thread.CurrentThread.ManagedThreadId, itemName, threadIndices.Count, NumThreadsInternal ) );
              }

              item = null;
              itemIndex++; 
              continue;
            }
          }

          CMemBlocks2 memRef;

          lock( m_completeItemslock )
          {
            // Tries the oldest buffered result first; it is written only if no running item is
            // older.
            IList<CMemBlocks2> refsList = this.refs.RefsList;

            memRef = null;

            UInt64 memRefIndexNumber = 0;

            if( refsList.Count > 0 )
            {
              memRef = ( refsList[ 0 ] );
              memRefIndexNumber = this.refs.RefsIndexes[ 0 ];
            }

            // optional try to write this record to final stream...
            this.WriteBufferedCompletedItem( memRef, memRefIndexNumber );

            long numThreadsInUse;
            lock( m_threadUsagelock )
            {
              numThreadsInUse = threadIndices.Count;
            }

            if( numThreadsInUse > 0 )
            {
              int threadIndex = threadIndices[ 0 ];
              CThreadInfo th = threads.List[ threadIndex ];

              // The oldest running item is switched once to its real destination;
              // SetRealStreamMode wakes its writer if it was waiting for memory, so it flushes its
              // blocks and continues directly.
              if( !th.OutStreamSpec.WasUnlockEventSent() )
              {
                System.IO.Stream dest = th.Item.OpenPhysicalDestination();

                this.leadThreadDirectWrite = true;

                ISequentialWriteStream outStream = new GenericSequentialWriteStream( dest );

                th.OutStreamSpec.SetSeqOutStream( outStream );
                th.OutStreamSpec.SetRealStreamMode();
              }
            }
          }

          WaitHandle[] events;
          lock( m_threadUsagelock )
          {
            events = compressingCompletedEvents.ToArray();
          }

          // With only the out-of-memory event left no worker can signal, so a blocking wait is
          // turned into a poll.
          if  ( wait && ( events.Length <= 1 ) )
            wait = false;

          int waitIndex;
          if( wait )
          {
            waitIndex = WaitHandle.WaitAny( events );
          }
          else
          {
            waitIndex = WaitHandle.WaitAny( events, 0 );
            if( waitIndex == WaitHandle.WaitTimeout ) // timeout
            {
              // On a poll timeout the loop goes on only when all remaining work is buffered
              // results; otherwise it returns to the caller.
              if( !HasThreads() && HasBufferedItems() )
                continue; // process our directly buffered item(s) when stall...

              break;
            }
          }

          lock( m_completeItemslock )
          {
            // Subtracting one maps wait index 0, the out-of-memory event, to -1 and thread events
            // to positions in threadIndices.
            int index = waitIndex - 1;
            if( index < 0 )
            {
              // memory buffer is full. We can directly write items to stream.
              if( m_allowTempFiles == false || this.memManager.NumFreeBlocksThresholdMet )
                continue;

              // Reached only when temp files are allowed and the free-block threshold is not met;
              // flushes buffered results oldest first until one is held back by an older running
              // item.
              while( this.HasBufferedItems() )
              {
                UInt64 memRefIndexNumber = this.refs.RefsIndexes[ 0 ];
                memRef = ( this.refs.Refs[ memRefIndexNumber ] );

                // optional try to write this record to final stream...
                if( !this.WriteBufferedCompletedItem( memRef, memRefIndexNumber ) )
                {
                  break;
                }
              }

              continue;
            }

            int threadIndex = threadIndices[ index ];
            CThreadInfo th = threads.List[ threadIndex ];

            // Marked free before completion handling so the next pass can dispatch to this thread.
            th.IsFree = true;
            lock( m_threadUsagelock )
            {
              threadIndices.RemoveAt( index );
              // Offset by one for the out-of-memory event in slot 0.
              compressingCompletedEvents.RemoveAt( index + 1 ); // plus 1 for out of memory events
            }

            Xceed.FileSystem.Threading.IMultiThreadItem item = th.Item;
            Exception ex = item.Exception;

            // Index 0 is the lead item, already switched to direct writing: on success its
            // remaining buffered blocks are flushed to the destination, then it is completed, and
            // a Retry answer resets and requeues it.
            if( index == 0 )
            {
              if( ex == null )
              {
                th.OutStreamSpec.WriteToRealStream();
              }

              th.OutStreamSpec.ReleaseOutStream(); // we don't deal with it

              this.leadThreadDirectWrite = false;

              bool retry = false;
              try
              {
                item.Complete( ex == null, ex );
                retry = false;
              }
              catch( Exception e )
              {
                var action = item.OnException( e );

                if( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Throw )
                    throw;

                retry = ( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Retry );
              }

              if( !retry )
                continue;

              item.Reset();
              this.QueueItem( item );

              continue;
            }

            // A non-lead item that finishes early keeps its blocks under its sequence number until
            // every older item has been written.
            memRef = new CMemBlocks2();
            this.refs.Refs.Add( th.UpdateIndex, memRef );
            // Detaching moves the blocks out of the thread's stream so the thread can take a new
            // item while the data waits.
            th.OutStreamSpec.DetachData( memRef );
            th.OutStreamSpec.ReleaseOutStream(); // we don't deal with it
            memRef.Defined = true;
            memRef.Item = item;
          }
        } //while
      }
    }

    private bool HasWork()
    {
      return ( this.HasThreads() || this.HasBufferedItems() );
    }

    private bool HasThreads()
    {
      bool hasThreads;
      lock( m_threadUsagelock )
      {
        // Queued but undispatched items count as work here, as well as busy threads.
        hasThreads = ( !m_items.IsEmpty || ( threadIndices.Count > 0 ) );
      }

      return hasThreads;
    }

    private bool HasBufferedItems()
    {
      bool hasBufferedItems;
      lock( m_completeItemslock )
      {
        hasBufferedItems = ( this.refs.RefsList.Count > 0 );
      }

      return hasBufferedItems;
    }

    /// <summary>
    /// Writes one buffered result only if it is defined, no lead thread is writing directly and no
    /// older item is still running. Returns whether it was written and freed.
    /// </summary>
    private bool WriteBufferedCompletedItem( CMemBlocks2 memRef, UInt64 memRefIndexNumber )
    {
      // Example: items 1, 2 and 3 are dispatched and 2 finishes first; while 1 runs, 2 is not
      // below 1 and stays buffered; once 1 completes threadIndices holds only 3, and 2 < 3 lets it
      // be written.
      bool written = ( ( memRef != null ) && memRef.Defined && !this.leadThreadDirectWrite
        && ( ( threadIndices.Count == 0 ) || ( memRefIndexNumber < threads.List[ threadIndices[ 0 ] ].UpdateIndex ) ) );
      if( written )
      {
        this.refs.Refs.Remove( memRefIndexNumber );

        Xceed.FileSystem.Threading.IMultiThreadItem item = memRef.Item;
        Exception ex = item.Exception;

        // A failed item's blocks are not written but are still freed, and the item is completed
        // with its exception.
        if( ex == null )
        {
          using( Stream dest = item.OpenPhysicalDestination() )
          {
            ISequentialWriteStream outStream = new GenericSequentialWriteStream( dest );

            if( memRef.WriteToStream( this.memManager, this.memManager.GetBlockSize(), outStream ) != 0 )
              throw new IOException( "Writing buffered blocks to the output stream failed." );
          }
        }

        memRef.FreeOpt( this.memManager );
        memRef.Item = null;

        bool retry = false;
        try
        {
          item.Complete( ex == null, ex );
          retry = false;
        }
        catch( Exception e )
        {
          var action = item.OnException( e );

          if( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Throw )
              throw;

          retry = ( action == Xceed.FileSystem.Threading.MultiThreadExceptionAction.Retry );
        }

        // Retry resets the item and queues it again, so it gets a new sequence number and lands
        // after items already dispatched.
        if( retry )
        {
          item.Reset();
          this.QueueItem( item );
        }
      }

      return written;
    }

    #endregion
    
    #region Private Methods

    /// <summary>
    /// Runs until Dispose sets m_disposing; each pass polls without blocking, and the 500 ms sleep
    /// means Dispose may wait about that long on Join.
    /// </summary>
    private void GenericMultiThreadManagerProcessThread()
    {
      while( !m_disposing )
      {
        Thread.Sleep( 500 );
        this.ProcessItems( false );
      }
    }

    #endregion 
  } //MultiThreadManager
}
