/*
 * Runs queued items on a fixed pool of worker threads and writes their results to each item's
 * destination in submission order. Each item is set up with a thread's buffered stream. The oldest
 * running item is switched to write straight to its destination, while later items buffer in
 * shared memory blocks until they are first in line. ProcessItems drives the whole cycle: it hands
 * items to free threads, flushes buffered results whose turn has come, and waits on completion
 * events. Start must come before ProcessItems, and RunPeriodically must be set before Start to get
 * a background polling thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xceed.FileSystem.Threading;

namespace Xceed.Utils.Threading
{
  internal class MultiThreadManager : IDisposable
  {
    public MultiThreadManager()
      : this( 0 /*numThreads*/, 0 /*memoryPerThread*/ )
    {
    }

    public MultiThreadManager( int numThreads, int memoryPerThread )
    {
      // The thread count is resolved first because the memory cap divides the total by it.
      numThreads = MultiThreadManager.ComputeEffectiveNumThreads( numThreads );
      memoryPerThread = MultiThreadManager.ComputeEffectiveMemoryPerThread( numThreads, memoryPerThread );

      this.NumThreadsInternal = numThreads;
      this.MemoryPerThreadInternal = memoryPerThread;

      this.Initialize();
    }

    public const int MaxThreads = 32;
    private const int MaxWaitObjects = 64; // WaitMultiple has a max of 64 wait objects

    public const int MinMemoryPerThread = 65536;
    public const int DefaultMemoryPerThread = 33554432; // 32MB as specified in the spec
    public const int MaxMemoryPerThread = 1073741824; // 1GB is probably way too much but in the spec
    /// <summary>
    /// Size of each memory block; memory per thread is divided by it to size the shared pool.
    /// </summary>
    private const int BlockSize = 65536;

    /// <summary>
    /// Pending items; set to null by Dispose, which QueueItem and ProcessItems check.
    /// </summary>
    private System.Collections.Concurrent.ConcurrentQueue<IMultiThreadItem> m_items;
    /// <summary>
    /// m_processItemsLock lets only one ProcessItems run at a time; the other locks guard item
    /// setup, completion and buffered results, and the paired threadIndices and
    /// compressingCompletedEvents lists.
    /// </summary>
    private object m_processItemsLock;
    private object m_setupItemsLock;
    private object m_completeItemslock;
    private object m_threadUsagelock;

    private CMemBlockManagerMt memManager;
    private CMemRefs refs;
    private DisposableListContainer<CThreadInfo> threads;
    /// <summary>
    /// Wait list for ProcessItems: slot 0 is the memory manager's out-of-memory event, and slot k+1
    /// is the completion event of the thread at threadIndices[k].
    /// </summary>
    private List<WaitHandle> compressingCompletedEvents;
    /// <summary>
    /// Indices of busy threads in the order their items were started; the first entry is the lead
    /// item, whose output goes directly to its destination.
    /// </summary>
    private List<int> threadIndices;
    /// <summary>
    /// Submission counter stamped on each running item as UpdateIndex; it decides when a buffered
    /// result may be written.
    /// </summary>
    private UInt64 mtItemIndex;
    private UInt32 itemIndex;
    /// <summary>
    /// True while the lead thread streams to its destination; it holds back buffered results so
    /// that the writes do not interleave.
    /// </summary>
    private bool leadThreadDirectWrite;
    private bool m_allowTempFiles;
    private bool m_runPeriodically;
    private Thread m_monitorThread;
    private volatile bool m_disposing;

    private void Initialize()
    {
      this.m_processItemsLock = new object();
      this.m_setupItemsLock = new object();
      this.m_completeItemslock = new object();
      this.m_threadUsagelock = new object();

      this.m_items = new System.Collections.Concurrent.ConcurrentQueue<IMultiThreadItem>();
      this.m_allowTempFiles = true;
    }

    ~MultiThreadManager()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool explicitDispose )
    {
      // Set before the monitor thread is joined, so its loop exits after its current pass.
      this.m_disposing = true;

      if( explicitDispose )
      {
        // The monitor thread may be inside ProcessItems, so it is joined before the threads, refs
        // and memory manager are disposed.
        if( this.m_monitorThread != null )
          this.m_monitorThread.Join();

        if( this.threads != null )
          this.threads.Dispose();

        if( this.refs != null )
          this.refs.Dispose();

        if( this.memManager != null )
          this.memManager.Dispose();
      }

      this.m_monitorThread = null;

      this.refs = null;
      this.threads = null;
      this.memManager = null;
      // With m_items null, later QueueItem and ProcessItems calls throw ObjectDisposedException.
      this.m_items = null;
    }

    protected int NumThreadsInternal;

    public int NumThreads
    {
      get
      {
        return this.NumThreadsInternal;
      }
    }

    protected int MemoryPerThreadInternal;

    public int MemoryPerThread
    {
      get
      {
        return this.MemoryPerThreadInternal;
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
        return this.m_runPeriodically;
      }
      set
      {
        this.m_runPeriodically = value;
      }
    }

    public IEnumerable<System.Threading.WaitHandle> WaitHandles
    {
      get
      {
        // Returns the live list itself, with the out-of-memory event in first place.
        return this.compressingCompletedEvents;
      }
    }

    public void Start()
    {
      // ProcessItems uses these objects, so Start must have run before it.
      this.memManager = new CMemBlockManagerMt( BlockSize );
      this.refs = new CMemRefs( this.memManager );
      this.threads = new DisposableListContainer<CThreadInfo>();

      this.compressingCompletedEvents = new List<WaitHandle>();
      this.threadIndices = new List<int>();

      // The out-of-memory event goes in first so that busy threads occupy slots from 1 onward.
      this.compressingCompletedEvents.Add( this.memManager.OutOfMemoryEvent );

      UInt32 mtMode = 0;
      // Reserves the whole pool up front as threads times blocks per thread; for example, 4
      // threads with 32 MB each give 4 × 512 = 2048 blocks of 64 KB.
      this.memManager.AllocateSpaceAlways( ( UInt32 )( this.NumThreadsInternal * ( this.MemoryPerThreadInternal / BlockSize ) ), mtMode );

      for( int i = 0; i < this.NumThreadsInternal; i++ )
      {
        this.threads.List.Add( new CThreadInfo() );
      }

      for( int i = 0; i < this.NumThreadsInternal; i++ )
      {
        CThreadInfo ti = this.threads.List[ i ];
        ti.CreateEvents();

        // Every thread's stream draws blocks from this one shared memory manager.
        ti.OutStreamSpec = new COutMemStream( this.memManager );
        ti.OutStreamSpec.CreateEvents();
        ti.OutStream = ti.OutStreamSpec;

        ti.IsFree = true;

        ti.CreateThread();
      }

      // Starts at 1; if an increment brings it back to 0, that is reported as overflow.
      this.mtItemIndex = 1;
      this.itemIndex = 0;

      if( this.m_runPeriodically )
      {
        this.m_monitorThread = new Thread( this.GenericMultiThreadManagerProcessThread );
        this.m_monitorThread.IsBackground = true;
        this.m_monitorThread.Start();
      }
    }

    public static int ComputeEffectiveNumThreads()
    {
      return MultiThreadManager.ComputeEffectiveNumThreads( MultiThreadManager.MaxThreads );
    }

    /// <summary>
    /// Caps the count at MaxThreads (32) and MaxWaitObjects (64); for example, 100 gives 32, while
    /// 0 gives 8 on an 8-processor machine and 32 on a 48-processor one.
    /// </summary>
    public static int ComputeEffectiveNumThreads( int numThreads )
    {
      int processors = Environment.ProcessorCount;

      if( numThreads > MultiThreadManager.MaxThreads )
        numThreads = MultiThreadManager.MaxThreads;

      // Always limit numThreads if too high otherwise MTManager blows up with a not-so-clear exception (because WaitHandle.WaitMultiple() limita)
      if( numThreads > MultiThreadManager.MaxWaitObjects )
        numThreads = MultiThreadManager.MaxWaitObjects;

      // This runs after the upper caps, so a value of zero or less falls back to the processor
      // count, itself capped at MaxThreads.
      if( numThreads < 1 )
        numThreads = Math.Min( processors, MultiThreadManager.MaxThreads );

      return numThreads;
    }

    /// <summary>
    /// Non-positive memory means the 32 MB default, and other values are clamped to between 64 KB
    /// and 1 GB. The result is then scaled down so the total fits in Int32.MaxValue; for example,
    /// 32 threads at 1 GB get 2147483647 / 32 = 67108863 bytes each.
    /// </summary>
    public static int ComputeEffectiveMemoryPerThread( int numThreads, int memoryPerThread )
    {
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
      
      UInt64 maxAvailableMemory = ( UInt64 )Int32.MaxValue;

      UInt64 forcedMemoryPerThread = ( UInt64 )memoryPerThread;
      UInt64 forcedNumThreads = ( UInt64 )numThreads;
      if( ( forcedMemoryPerThread * forcedNumThreads ) > maxAvailableMemory )
      {
        memoryPerThread = ( int )( maxAvailableMemory / forcedNumThreads );
      }

      return memoryPerThread;
    }

    public void QueueItem( IMultiThreadItem item )
    {
      if( this.m_items == null )
        throw new ObjectDisposedException( "MultiThreadManager" );

      m_items.Enqueue( item );
    }

    /// <summary>
    /// Loops while items are queued, threads are busy or buffered results remain. Each pass starts
    /// at most one queued item, tries to flush the oldest buffered result, makes sure the lead
    /// thread writes directly, then checks for a completion. With wait false it returns once
    /// nothing has completed, unless buffered results are the only work left.
    /// </summary>
    public void ProcessItems( bool wait )
    {
      if( this.m_items == null )
        throw new ObjectDisposedException( "MultiThreadManager" );

      IMultiThreadItem item;
      MultiThreadExceptionAction exceptionAction;
      int i;
      Exception exception;
      CThreadInfo ti;
      
      lock( this.m_processItemsLock )
      {
        while( this.HasWork() == true )
        {
          lock( this.m_setupItemsLock )
          {
            // An item is started only when the queue has one and fewer threads are busy than
            // exist.
            if( ( this.m_items.IsEmpty == false ) && this.threadIndices.Count < this.NumThreadsInternal )
            {
              item = null;

              for( i = 0; i < this.NumThreadsInternal; i++ )
              {
                ti = this.threads.List[ i ];

                if( ti.IsFree )
                {
                  // Only this method dequeues, under the process lock, and the queue was seen to
                  // be non-empty just above.
                  this.m_items.TryDequeue( out item );
                  // Items that cannot be processed on a worker run here on the calling thread with
                  // no output stream: setup, process and complete, and the whole sequence repeats
                  // when OnException asks for Retry.
                  if( item.CanBeProcessed() == false )
                  {
                    while( true )
                    {
                      try
                      {
                        item.Setup( null );
                        exception = null;
                        try
                        {
                          item.Process( out exception );
                        }
                        finally
                        {
                          item.Complete( exception == null, exception );
                        }
                        break;
                      }
                      catch( Exception ex )
                      {
                        exceptionAction = item.OnException( ex );
                        switch( exceptionAction )
                        {
                          case MultiThreadExceptionAction.DoNotCatch:
                            throw;
                          case MultiThreadExceptionAction.Retry:
                            continue;
                          case MultiThreadExceptionAction.Ignore:
                            break;
                        }

                        break;
                      }
                    }

                    // Leaving the thread loop with i below the thread count makes the code after
                    // it count the item as handled, although this thread stays free.
                    break;
                  }

                  bool setupIgnored = false;
                  while( true )
                  {
                    try
                    {
                      // Setup binds the item to this thread's buffered stream, which the item
                      // writes through during Process.
                      item.Setup( ti.OutStreamSpec );
                      break;
                    }
                    catch( Exception ex )
                    {
                      exceptionAction = item.OnException( ex );
                      switch( exceptionAction )
                      {
                        case MultiThreadExceptionAction.DoNotCatch:
                          throw;
                        case MultiThreadExceptionAction.Ignore:
                          setupIgnored = true;
                          break;
                        case MultiThreadExceptionAction.Retry:
                          continue;
                      }

                      break;
                    }
                  }

                  // An ignored setup failure completes the item as failed and leaves the thread
                  // free.
                  if( setupIgnored )
                  {
                    item.Complete( false, null );
                    break;
                  }

                  ti.IsFree = false;
                  ti.Item = item;
                  // Init clears the previous item's blocks and real-stream state before the worker
                  // is woken.
                  ti.OutStreamSpec.Init();
                  // This stamp orders the item's result against buffered results once it finishes.
                  ti.UpdateIndex = this.mtItemIndex;

                  // Both lists change together under one lock, which keeps event slot k+1 aligned
                  // with threadIndices[k].
                  lock( this.m_threadUsagelock )
                  {
                    this.compressingCompletedEvents.Add( ti.CompressionCompletedEvent );
                    this.threadIndices.Add( i );
                  }

                  // The worker's completed event is already in the wait list before it is woken,
                  // so its finish is seen by the next wait.
                  ti.CompressEvent.Set();

                  this.mtItemIndex++;
                  if( this.mtItemIndex == 0 )
                    throw new OverflowException( "item count has wrapped back to 0" );

                  break;
                }
              }

              // If i is below the thread count, a free thread took or finished the item; reaching
              // the end means no thread was free even though fewer were busy than exist.
              if( i < this.NumThreadsInternal )
              {
                item = null; // really prepare for the next item
                this.itemIndex++;
                continue;
              }
              else
              {
                string itemTitle;
                if (item != null)
                    itemTitle = item.DisplayName;
                else
                    itemTitle = "<unknown>";
                string message = string.Format("{0}: MultiThreadManager.ProcessItems() logic error. Could not find a thread to process item {1} while {2} of {3} threads used", Thread.CurrentThread.ManagedThreadId, itemTitle, this.threadIndices.Count, this.NumThreadsInternal);
                throw new InvalidOperationException(message);
              }
            }
          }

          lock( this.m_completeItemslock )
          {
            // Only the first buffered result, with its stamp from RefsIndexes, is tried on this
            // pass.
            IList<CMemBlocks2> memRefList = this.refs.RefsList;
            CMemBlocks2 memRef = null;
            UInt64 memRefIndexNumber = 0;

            if( memRefList.Count > 0 )
            {
              memRef = memRefList[ 0 ];
              memRefIndexNumber = this.refs.RefsIndexes[ 0 ];
            }

            // memRef can be null.
            this.WriteBufferedCompletedItem( memRef, memRefIndexNumber );
            int threadIndicesCount;
            lock( this.m_threadUsagelock )
            {
              threadIndicesCount = this.threadIndices.Count;
            }
            if( threadIndicesCount > 0 )
            {
              int threadIndex = this.threadIndices[ 0 ];
              CThreadInfo threadInfo = this.threads.List[ threadIndex ];

              // If the oldest running item has not been switched yet, its destination is opened
              // and its thread's stream is pointed there; a Write waiting for blocks then flushes
              // and continues directly.
              if( !threadInfo.OutStreamSpec.WasUnlockEventSent() )
              {
                IMultiThreadItem mustBeResult = threadInfo.Item;
                System.IO.Stream dest = mustBeResult.OpenPhysicalDestination();
                // Set before the switch so that WriteBufferedCompletedItem leaves buffered results
                // alone while the lead item writes.
                this.leadThreadDirectWrite = true;

                ISequentialWriteStream outStream = new GenericSequentialWriteStream( dest );
                threadInfo.OutStreamSpec.SetSeqOutStream( outStream );
                threadInfo.OutStreamSpec.SetRealStreamMode();
              }
            }
          }

          WaitHandle[] compressingCompletedWaitHandles;
          lock( this.m_threadUsagelock )
          {
            compressingCompletedWaitHandles = this.compressingCompletedEvents.ToArray();
          }
          // With only the out-of-memory slot left, no thread is busy, so a blocking wait would
          // rest on that event alone; the pass polls instead.
          if( wait && compressingCompletedWaitHandles.Length <= 1 )
            wait = false;

          int handle;

          if( wait )
          {
            handle = WaitHandle.WaitAny(compressingCompletedWaitHandles);
          }
          else
          {
            // A zero timeout polls; if nothing has finished, the pass ends unless buffered results
            // are the only remaining work, which the next pass can flush.
            handle = WaitHandle.WaitAny(compressingCompletedWaitHandles, 0);
            if (handle == WaitHandle.WaitTimeout)
            {
              if (this.HasThreads() == true || this.HasBufferedItems() == false)
                break;
              else
                continue;
            }
          }
        
          lock( this.m_completeItemslock )
          {
            // Slot 0 is the out-of-memory event, so index is a position in threadIndices, or -1
            // for that event.
            int index = handle - 1;

            if( index < 0 )
            {
              // When temp files are allowed and the manager's free-block threshold is not met,
              // buffered results are written in order until one is not yet writable, which frees
              // blocks for waiting writers.
              if( this.m_allowTempFiles == true && this.memManager.NumFreeBlocksThresholdMet == false )
              {
                while( this.HasBufferedItems() )
                {
                  UInt64 firstToWriteContinue = this.refs.RefsIndexes[ 0 ];
                  CMemBlocks2 firstToWriteRefContinue = this.refs.Refs[ firstToWriteContinue ];
                  if( this.WriteBufferedCompletedItem( firstToWriteRefContinue, firstToWriteContinue ) == false )
                    break;
                }

                continue;
              }
            }
            else //index >= 0
            {
              int threadIndex = this.threadIndices[ index ];
              CThreadInfo threadInfo = this.threads.List[ threadIndex ];

              threadInfo.IsFree = true;

              lock( this.m_threadUsagelock )
              {
                this.threadIndices.RemoveAt( index );
                // index + 1 skips the out-of-memory slot.
                this.compressingCompletedEvents.RemoveAt( index + 1 );
              }

              IMultiThreadItem mustBeResult = threadInfo.Item;

              Exception itemException = mustBeResult.Exception;

              // Index 0 is the lead item, whose stream already points at its destination.
              // WriteToRealStream flushes whatever was still buffered, but only for an item
              // without an exception, and the item completes at once.
              if( index == 0 )
              {
                if( itemException == null )
                  threadInfo.OutStreamSpec.WriteToRealStream();

                threadInfo.OutStreamSpec.ReleaseOutStream();
                this.leadThreadDirectWrite = false;

                bool requeue = false;
                try
                {
                  mustBeResult.Complete( itemException == null, itemException );
                }
                catch( Exception ex )
                {
                  exceptionAction = mustBeResult.OnException( ex );
                  switch( exceptionAction )
                  {
                    case MultiThreadExceptionAction.DoNotCatch:
                      throw;
                    case MultiThreadExceptionAction.Retry:
                      requeue = true;
                      break;
                  }
                }

                // Retry resets the item and puts it back at the end of the queue instead of
                // running it again in place.
                if( requeue )
                {
                  mustBeResult.Reset();
                  this.QueueItem( mustBeResult );
                }

                continue;
              }
              else
              {
                // A non-lead result is detached into a new entry keyed by its submission stamp;
                // Defined is set last, after the blocks are moved in.
                CMemBlocks2 detachedMemRef = new CMemBlocks2();
                this.refs.Refs.Add( threadInfo.UpdateIndex, detachedMemRef );
                threadInfo.OutStreamSpec.DetachData( detachedMemRef );
                threadInfo.OutStreamSpec.ReleaseOutStream();

                detachedMemRef.Defined = true;
                detachedMemRef.Item = mustBeResult;
              }
            }
          }
        }
      }
    }

    private bool HasWork()
    {
      return ( this.HasThreads() || this.HasBufferedItems() );
    }

    private bool HasThreads()
    {
      bool hasThreads;
      lock( this.m_threadUsagelock )
      {
        hasThreads = ( ( this.m_items.IsEmpty == false ) || ( this.threadIndices.Count > 0 ) );
      }
      return hasThreads;
    }

    private bool HasBufferedItems()
    {
      bool hasBufferedItems;
      lock( this.m_completeItemslock )
      {
        hasBufferedItems = ( this.refs.RefsList.Count > 0 );
      }
      return hasBufferedItems;
    }

    /// <summary>
    /// Writes the given buffered result to its item's destination, frees its blocks and completes
    /// the item, requeuing it after a Reset when OnException asks for Retry. It returns false and
    /// does nothing while the result cannot be written yet.
    /// </summary>
    private bool WriteBufferedCompletedItem( CMemBlocks2 memRef, UInt64 memRefIndexNumber )
    {
      // A buffered result may be written only when it exists, has finished, the lead thread is
      // not streaming directly, and no earlier-submitted item is still running.
      bool wroteBufferedCompletedItem = ( memRef != null && memRef.Defined == true && this.leadThreadDirectWrite == false
        && ( this.threadIndices.Count == 0 || this.threads.List[ this.threadIndices[ 0 ] ].UpdateIndex > memRefIndexNumber ) );

      // For example, if the oldest running item has stamp 7 and the buffered result 5, the result
      // is written; if the buffered result has stamp 9, it waits.
      if( wroteBufferedCompletedItem == true )
      {
        this.refs.Refs.Remove( memRefIndexNumber );

        IMultiThreadItem mustBeResult = memRef.Item;

        Exception itemException = mustBeResult.Exception;
        // A failed item's data is not written, but its blocks are still freed and Complete still
        // runs.
        if( itemException == null )
        {
          using( System.IO.Stream seqOutStream = mustBeResult.OpenPhysicalDestination() )
          {
            ISequentialWriteStream destStream = new GenericSequentialWriteStream( seqOutStream );
            memRef.WriteToStream( this.memManager, memManager.GetBlockSize(), destStream );
          }
        }

        memRef.FreeOpt( this.memManager );
        memRef.Item = null;

        bool requeue = false;
        try
        {
          mustBeResult.Complete( itemException == null, itemException );
        }
        catch( Exception ex )
        {
          MultiThreadExceptionAction exceptionAction = mustBeResult.OnException( ex );
          switch( exceptionAction )
          {
            case MultiThreadExceptionAction.DoNotCatch:
              throw;
            case MultiThreadExceptionAction.Retry:
              requeue = true;
              break;
          }
        }

        if( requeue )
        {
          mustBeResult.Reset();
          this.QueueItem( mustBeResult );
        }
      }

      return wroteBufferedCompletedItem;
    }

    /// <summary>
    /// Calls ProcessItems without blocking every 500 ms until Dispose sets m_disposing.
    /// </summary>
    private void GenericMultiThreadManagerProcessThread()
    {
      while( this.m_disposing == false )
      {
        System.Threading.Thread.Sleep( 500 );
        this.ProcessItems( false );
      }
    }
  }
}
