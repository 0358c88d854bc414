/*
 * Runs queued items on a fixed pool of worker threads and writes their outputs in the order the
 * items were dispatched. Each dispatched item gets a sequence number. The oldest running item may
 * stream straight to its destination. Items that finish earlier park their buffered blocks in refs
 * until the older items are written. Items that cannot run on a worker run inline on the caller.
 * Start must run before ProcessItems. Each item's OnException answer sets the error policy:
 * Rethrow propagates the exception, Repeat retries or requeues the item, and Skip abandons Setup.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xceed.FileSystem.Threading;

using Xceed.Utils.Exceptions;

namespace Xceed.Utils.Threading
{
  internal class MultiThreadManager : IDisposable
  {
    /// <summary>
    /// Matches the 64-handle limit of WaitHandle.WaitAny, which ProcessItems calls with one
    /// completion event per running thread.
    /// </summary>
    public const int MaxThreads = 64;
    private const int MaxWaitObjects = 64;
    public const int MinMemoryPerThread = 1 * 1024 * 1024;
    public const int DefaultMemoryPerThread = 32 * 1024 * 1024;
    public const int MaxMemoryPerThread = 1024 * 1024 * 1024;

    /// <summary>
    /// 64 KiB blocks; the memory per thread is divided by this value to size the shared pool.
    /// </summary>
    private const int BlockSize = 1 << 16;

    private ConcurrentQueue<IMultiThreadItem> m_items;

    private object m_setupItemsLock = null;
    private object m_completeItemslock = null;

    protected int NumThreadsInternal;
    protected int MemoryPerThreadInternal;

    private CMemBlockManagerMt memManager;
    private CMemRefs refs;
    private DisposableListContainer<CThreadInfo> threads;

    /// <summary>
    /// Parallel lists in dispatch order: entry i is the completion event of the thread at
    /// threadIndices[i], so position 0 holds the oldest running item.
    /// </summary>
    private List<WaitHandle> compressingCompletedEvents;
    private List<int> threadIndices;

    /// <summary>
    /// Sequence number for the next dispatched item; it starts at 1 so that a wrap to 0 can be
    /// detected.
    /// </summary>
    private ulong mtItemIndex;
    private uint itemIndex;

    public MultiThreadManager()
      : this(0, 0)
    {
    }

    public MultiThreadManager(int numThreads, int memoryPerThread)
    {

      numThreads = ComputeEffectiveNumThreads(numThreads);
      memoryPerThread = ComputeEffectiveMemoryPerThread(numThreads, memoryPerThread);

      this.NumThreadsInternal = numThreads;
      this.MemoryPerThreadInternal = memoryPerThread;

      this.Initialize();

    }

    private void Initialize()
    {
      m_setupItemsLock = new object();
      m_completeItemslock = new object();
      m_items = new ConcurrentQueue<IMultiThreadItem>();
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

    /// <summary>
    /// Only Start creates threads and refs, so both are disposed together once Start has run.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if( this.threads != null )
      {
        this.threads.Dispose();
        this.refs.Dispose();
      }

      refs = null;
      threads = null;
    }

    public int NumThreads
    {
      get
      {
        return this.NumThreadsInternal;
      }
    }

    public int MemoryPerThread
    {
      get
      {
        return this.MemoryPerThreadInternal;
      }
    }

    public void Start()
    {
      memManager = new CMemBlockManagerMt( BlockSize );
      refs = new CMemRefs( memManager );
      threads = new DisposableListContainer<CThreadInfo>();
      compressingCompletedEvents = new List<WaitHandle>();
      threadIndices = new List<int>();

      // Reserves the whole pool up front. Example: 2 threads with 32 MB each give 2 * (33554432 /
      // 65536) = 1024 blocks.
      memManager.AllocateSpaceAlways(
        checked( (uint)( NumThreadsInternal * ( MemoryPerThreadInternal / BlockSize ) ) ),
        0
        );

      for( int i = 0; i < NumThreadsInternal; i = checked( i + 1 ) )
      {
        threads.List.Add( new CThreadInfo() );
      }

      // Each thread gets its own output stream over the shared memory manager, and its events
      // exist before the thread starts waiting on them.
      for( int t = 0; t < NumThreadsInternal; t = checked( t + 1 ) )
      {
        CThreadInfo thread = threads.List[t];

        thread.CreateEvents();

        thread.OutStreamSpec = new COutMemStream( memManager );
        thread.OutStreamSpec.CreateEvents();
        thread.OutStream = thread.OutStreamSpec;
        thread.IsFree = true;
        thread.CreateThread();
      }

      mtItemIndex = 1;
      itemIndex = 0;
    }

    public static int ComputeEffectiveNumThreads()
    {
      return ComputeEffectiveNumThreads( MaxThreads );
    }

    /// <summary>
    /// Caps the request at the processor count and at 64; a value below 1, including the 0 from the
    /// default constructor, becomes 2. Example: a request for 16 threads on 8 processors gives 8.
    /// </summary>
    public static int ComputeEffectiveNumThreads( int numThreads )
    {
      if( numThreads > System.Environment.ProcessorCount )
      {
        numThreads = System.Environment.ProcessorCount;
      }

      if( numThreads > MaxThreads )
      {
        numThreads = MaxThreads;
      }

      if( numThreads > MaxThreads )
      {
        numThreads = MaxThreads;
      }

      if( numThreads < 1 )
      {
        numThreads = 2;
      }

      return numThreads;
    }

    /// <summary>
    /// A value of 0 or less selects 32 MB; other values are clamped to the range 1 MB to 1 GB, so
    /// 512 KB becomes 1 MB.
    /// </summary>
    public static int ComputeEffectiveMemoryPerThread( int numThread, int memoryPerThread )
    {
      if( memoryPerThread <= 0 )
      {
        memoryPerThread = DefaultMemoryPerThread;
      }
      else if( memoryPerThread < MinMemoryPerThread )
      {
        // minimal memory per thread 1 MB
        memoryPerThread = MinMemoryPerThread;
      }
      else if( memoryPerThread > MaxMemoryPerThread )
      {
        // max memory per thread is 1 Gigabyte.
        memoryPerThread = MaxMemoryPerThread;
      }

      return memoryPerThread;
    }

    public void QueueItem( IMultiThreadItem item )
    {
      m_items.Enqueue( item );
    }

    /// <summary>
    /// Requires Start. With wait false, the call dispatches what it can and returns once the oldest
    /// running item still needs time. With wait true, it loops until the queue is empty and every
    /// thread is free again.
    /// </summary>
    public void ProcessItems( bool wait )
    {
      if( !wait && m_items.IsEmpty )
        return;

      while( !m_items.IsEmpty || ( threadIndices.Count > 0 ) )
      {

        lock( m_setupItemsLock )
        {
          // Items are dispatched only while some thread is idle; after each dispatch or inline
          // item the loop restarts, so idle threads are filled before any waiting.
          if( !m_items.IsEmpty && ( threadIndices.Count < NumThreadsInternal ) )
          {
            int t;
            for( t = 0; t < NumThreadsInternal; t = checked( t + 1 ) )
            {
              CThreadInfo thread = threads.List[t];

              #region Searching For Free Thread

              if( thread.IsFree )
              {
                IMultiThreadItem item;
                m_items.TryDequeue( out item );

                #region Child Item Hander

                // Such items are set up without a buffer stream and run to completion on the
                // calling thread; a Repeat answer runs them again from Setup.
                if( !item.CanBeProcessed() )
                {
                  bool repeat = false;
                  do
                  {
                    try
                    {
                      item.Setup( null );

                      Exception exception = null;
                      bool processed = false;
                      try
                      {
                        item.Process( out exception );
                        processed = true;
                      }
                      finally
                      {
                        if( processed )
                          item.Complete( exception == null, exception );
                      }

                      repeat = false;
                    }
                    catch( Exception ex )
                    {
                      MultiThreadExceptionAction action = item.OnException( ex );
                      if( action == MultiThreadExceptionAction.Rethrow )
                      {
                        throw;
                      }

                      repeat = ( action == MultiThreadExceptionAction.Repeat );
                    }
                  } while( repeat );

                  break;
                }

                #endregion

                // Setup binds the item to this thread's buffer stream. Repeat retries Setup, and
                // Skip completes the item as failed without dispatching it. Any other answer
                // leaves shouldRestart false, so the item is dispatched.
                bool shouldRestart = false;
                do
                {
                  try
                  {

                    // Set up the item to the thread.
                    item.Setup( thread.OutStreamSpec );

                    shouldRestart = false;

                  }
                  catch( Exception ex )
                  {
                    MultiThreadExceptionAction action = item.OnException( ex );
                    if( action == MultiThreadExceptionAction.Rethrow )
                    {
                      throw;
                    }

                    if( action == MultiThreadExceptionAction.Skip )
                    {
                      // Skip this item and abort.
                      shouldRestart = true;
                      break;
                    }

                    shouldRestart = ( action == MultiThreadExceptionAction.Repeat );
                  }

                } while( shouldRestart );

                if( shouldRestart )
                {
                  item.Complete( false, null );
                  break;
                }

                thread.IsFree = false;
                thread.Item = item;

                // Init must come before CompressEvent is set, because the worker starts writing
                // into the stream as soon as it wakes.
                thread.OutStreamSpec.Init();
                thread.CompressEvent.Set();

                thread.UpdateIndex = mtItemIndex;
                compressingCompletedEvents.Add( thread.CompressionCompletedEvent );
                threadIndices.Add( t );
                mtItemIndex++;

                if( mtItemIndex == 0 )
                  throw new OverflowException( "item count has wrapped back to 0" );

                break;
              }
              #endregion
            }
            if( t < NumThreadsInternal )
            {
              itemIndex = checked( itemIndex + 1 );
              continue;
            }
          }
        }

        lock( m_completeItemslock )
        {
          // complete... 
          IList<CMemBlocks2> blocks = refs.RefsList;
          CMemBlocks2 bufferedBlocks = null;
          ulong blockIndex = 0;

          // The first stored output is written only when its sequence number is below that of the
          // oldest running item, or when nothing is running, so output stays in dispatch order.
          if( blocks.Count > 0
            && ( threadIndices.Count == 0 || refs.RefsIndexes[0] < threads.List[threadIndices[0]].UpdateIndex ) )
          {
            bufferedBlocks = blocks[0];
            blockIndex = refs.RefsIndexes[0];
            refs.Refs.Remove( blockIndex );
          }

          // An exception recorded on the item suppresses writing, but the blocks are freed either
          // way. A Repeat answer to a failed Complete resets the item and queues it again.
          if( bufferedBlocks != null && bufferedBlocks.Defined )
          {
            // write to parent stream and complete the item.
            IMultiThreadItem item = bufferedBlocks.Item;

            Exception exception = item.Exception;
            if( exception == null )
            {
              using( Stream progressSpecOutStream = item.OpenPhysicalDestination() )
              {
                ISequentialWriteStream writerSpecOutStream = new GenericSequentialWriteStream( progressSpecOutStream );
                if( bufferedBlocks.WriteToStream( memManager, memManager.GetBlockSize(), writerSpecOutStream ) != 0 )
                  throw new IOException( "Writing buffered blocks to the output stream failed." );
              }
            }

            bufferedBlocks.FreeOpt( memManager );
            bufferedBlocks.Item = null;

            bool shouldReset = false;

            try
            {
              item.Complete( exception == null, exception );
            }
            catch( Exception ex )
            {
              MultiThreadExceptionAction action = item.OnException( ex );
              if( action == MultiThreadExceptionAction.Rethrow )
              {
                throw;
              }

              shouldReset = ( action == MultiThreadExceptionAction.Repeat );
            }

            if( shouldReset )
            {
              item.Reset();
              QueueItem( item );
            }
          }
          else
          {
            // The oldest running item is next in output order, so its stream is pointed at the
            // real destination once; its writer switches over when it runs out of memory.
            CThreadInfo thread = threads.List[threadIndices[0]];

            // setup the unlock event, if needed...
            if( !thread.OutStreamSpec.WasUnlockEventSent() )
            {
              IMultiThreadItem item = thread.Item;

              Stream progressSpecOutStream = item.OpenPhysicalDestination();
              ISequentialWriteStream writerSpecOutStream = new GenericSequentialWriteStream( progressSpecOutStream );
              thread.OutStreamSpec.SetSeqOutStream( writerSpecOutStream );
              thread.OutStreamSpec.SetRealStreamMode();
            }

            // Without wait, the call returns here instead of blocking on a worker.
            if( !wait )
              break;

            // The returned index is a position in the parallel lists, not a thread number.
            int waitIndex = WaitHandle.WaitAny( compressingCompletedEvents.ToArray() );

            int t = waitIndex;
            CThreadInfo completedThread = threads.List[threadIndices[t]];
            completedThread.IsFree = true;
            threadIndices.RemoveAt( t );
            compressingCompletedEvents.RemoveAt( t );

            IMultiThreadItem outItem = completedThread.Item;

            Exception exception = outItem.Exception;

            // Position 0 is the oldest item: unless it failed, its remaining buffered data goes
            // straight to its destination, and it is completed now.
            if( t == 0 )
            {
              if( exception == null )
              {
                // write to the stream.
                completedThread.OutStreamSpec.WriteToRealStream();

                // release the physical stream.
                completedThread.OutStreamSpec.ReleaseOutStream();
              }

              outItem.ProcessEnded( exception );

              bool shouldReset = false;

              try
              {
                outItem.Complete( exception == null, exception );
              }
              catch( Exception ex )
              {
                MultiThreadExceptionAction action = outItem.OnException( ex );

                if( action == MultiThreadExceptionAction.Rethrow )
                {
                  throw;
                }

                shouldReset = ( action == MultiThreadExceptionAction.Repeat );
              }

              if( shouldReset )
              {
                outItem.Reset();
                QueueItem( outItem );
              }
            }
            else
            {
              // A newer item finished first: its blocks are detached into refs under its sequence
              // number and written later by the branch above.
              outItem.ProcessEnded( exception );

              // add to refs and store the blocks and item for later processing...
              CMemBlocks2 detachedBlocks = new CMemBlocks2();

              refs.Refs.Add( completedThread.UpdateIndex, detachedBlocks );

              completedThread.OutStreamSpec.DetachData( detachedBlocks );
              completedThread.OutStreamSpec.ReleaseOutStream();

              // Defined marks the entry as ready; only entries with Defined set are written by the
              // branch above.
              detachedBlocks.Defined = true;
              detachedBlocks.Item = outItem;
            }
          }
        }
      }
    }
  }
}
