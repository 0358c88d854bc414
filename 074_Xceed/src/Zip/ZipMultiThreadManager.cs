/*
 * Wraps an inner thread manager so that zip updates can queue work items and have them drained at
 * the right moment. The constructor creates the inner manager and starts it at once, while the
 * properties and QueueItem pass straight through. BeginUpdate and EndUpdate raise and lower a
 * reference count under m_lock. When the last reference is released, the queue is processed with
 * waiting, so pending work finishes before the caller goes on.
 */
using System;

using Xceed.FileSystem;
using Xceed.FileSystem.Threading;

namespace Xceed.Zip
{
  public class ZipMultiThreadManager : IMultiThreadManager, IDisposable
  {
    #region Constants

    public const int MaxThreads = 32;
    /// <summary>
    /// These values are 2^16, 2^25 and 2^30.
    /// </summary>
    public const int MinMemoryPerThread = 65536;
    public const int DefaultMemoryPerThread = 33554432;
    public const int MaxMemoryPerThread = 1073741824;

    #endregion

    #region Constructors / Destructors

    /// <summary>
    /// The values -1 and 0 go to the inner manager unchanged; this class gives them no meaning of
    /// its own.
    /// </summary>
    public ZipMultiThreadManager()
      : this( -1 )
    {
    }

    public ZipMultiThreadManager( int numThreads )
      : this( numThreads, 0 )
    {
    }

    public ZipMultiThreadManager( bool runPeriodically )
      : this( -1, 0, runPeriodically )
    {
    }

    public ZipMultiThreadManager( int numThreads, bool runPeriodically )
      : this( numThreads, 0, runPeriodically )
    {
    }

    public ZipMultiThreadManager( int numThreads, int memoryPerThread )
      : this( numThreads, memoryPerThread, false )
    {
    }

    public ZipMultiThreadManager( int numThreads, int memoryPerThread, bool runPeriodically )
    {
      // Reference counting and ProcessItems both lock on this object, so it is created first.
      m_lock = new object();

      m_multiThreadManager = new Xceed.Utils.Threading.MultiThreadManager( numThreads, memoryPerThread );
      m_multiThreadManager.RunPeriodically = runPeriodically;
      // RunPeriodically is set before Start, and the manager is already running when the
      // constructor returns.
      m_multiThreadManager.Start();
    }

    ~ZipMultiThreadManager()
    {
      this.Dispose( false );
    }

    #endregion Constructors / Destructors

    #region IDisposable

    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Only an explicit Dispose disposes the inner manager; on the finalizer path the field is just
    /// cleared, since other managed objects may already be finalized.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if (explicitDispose && m_multiThreadManager != null )
      {
        m_multiThreadManager.Dispose();
      }
      m_multiThreadManager = null;
    }

    #endregion

    #region IMultiThreadManager

    public int NumThreads
    {
      get
      {
        return m_multiThreadManager.NumThreads;
      }
    }

    public int MemoryPerThread
    {
      get
      {
        return m_multiThreadManager.MemoryPerThread;
      }
    }

    public bool AllowTempFiles
    {
      get
      {
        return m_multiThreadManager.AllowTempFiles;
      }
      set
      {
        m_multiThreadManager.AllowTempFiles = value;
      }
    }

    #endregion

    internal void BeginUpdate()
    {
      this.BeginUpdate( null, null );
    }

    /// <summary>
    /// The events and userData are ignored; only the reference count changes.
    /// </summary>
    internal void BeginUpdate( FileSystemEvents events, object userData )
    {
      this.AddReference();
    }

    internal void EndUpdate()
    {
      this.EndUpdate( null, null );
    }

    internal void EndUpdate( FileSystemEvents events, object userData )
    {
      this.ReleaseReference();
    }

    public void QueueItem( IMultiThreadItem item )
    {
      m_multiThreadManager.QueueItem( item );
    }

    /// <summary>
    /// With wait true, only one caller at a time runs the blocking drain; a concurrent caller finds
    /// m_waiting set and returns at once without waiting. With wait false, the call goes straight
    /// to the inner manager.
    /// </summary>
    public void ProcessItems( bool wait )
    {
      if( wait )
      {
        bool isAlreadyWaiting;
        lock( m_lock )
        {
          // The read and the set happen under one lock, so exactly one thread sees false.
          isAlreadyWaiting = m_waiting;
          m_waiting = true;
        }

        if( !isAlreadyWaiting )
        {
          // The flag is set before this call and cleared once it ends, whether it returns or
          // throws.
          try
          {
            m_multiThreadManager.ProcessItems( true );
          }
          finally
          {
            lock( m_lock )
            {
              m_waiting = false;
            }
          }
        }
      }
      else
      {
        m_multiThreadManager.ProcessItems( false );
      }
    }

    internal void AddReference()
    {
      lock( m_lock )
      {
        m_references++;
      }
    }

    internal void ReleaseReference()
    {
      // we have to process all the items immediately here or else
      // we will run the risk of the output file being closed before
      // all the threads are finished writing to it

      bool shouldWait = false;

      lock( m_lock )
      {
        // A release with no matching add is ignored, so the count never goes negative. Two
        // BeginUpdate calls give 2; the first EndUpdate leaves 1 and does nothing; the second
        // reaches 0 and drains.
        if( m_references > 0 )
        {
          if( --m_references == 0 )
          {
            shouldWait = true;
            m_references = 0;
          }
        }
      }

      if( shouldWait )
      {
        // This runs outside the lock, so other threads can still add or release references while
        // the drain waits.
        this.ProcessItems( true );
      }
    }

    #region Private Fields

    private object m_lock;
    private Xceed.Utils.Threading.MultiThreadManager m_multiThreadManager;
    private long m_references;
    private bool m_waiting;

    #endregion
  }
}
