using System;
using Xceed.FileSystem;
using Xceed.FileSystem.Threading;
using Xceed.Utils.Threading;

namespace Xceed.Zip
{
	/// <summary>
	/// Provides a object that helps with the multi-threading process. This object
	/// can be used to provide multi-threading support to classes that process
	/// <see cref="IMultiThreadItem"/> objects.
	/// </summary>
	public class ZipMultiThreadManager : IMultiThreadManager, IDisposable
  {
    #region Constants

    /// <summary>
		/// Represents the maximum number of threads that the multi-thread manager can support.
		/// </summary>
		public const int MaxThreads = 32;

		/// <summary>
		/// Represents the minimum amount of memory that the multi-thread manager reserves per thread.
		/// </summary>
		public const int MinMemoryPerThread = ( 64 * 1024 );	// 64 KB

		/// <summary>
		/// Represents the default amount of memory that the multi-thread manager reserves per thread.
		/// </summary>
		public const int DefaultMemoryPerThread = ( 32 * 1024 * 1024 ); // 32 MB
		
		/// <summary>
		/// Represents the maximum amount of memory that the multi-thread manager reserves per thread.
		/// </summary>
		public const int MaxMemoryPerThread = ( 1024 * 1024 * 1024 );	// 1 GB
		
		#endregion

    #region Private Fields

    /// <summary>
    /// Guards the reference count and the waiting flag together.
    /// </summary>
    private object m_lock = new object();
    private MultiThreadManager m_multiThreadManager;
    private long m_references = 0;
    private bool m_waiting = false;

    #endregion

    #region Constructors / Destructor

    /// <summary>
		/// Initializes a new instance of the <see cref="ZipMultiThreadManager"/> class.
		/// </summary>
    public ZipMultiThreadManager()
			: this( -1 )
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ZipMultiThreadManager"/> class.
		/// </summary>
		/// <param name="numThreads"> The maximum number of threads to use.</param>
    public ZipMultiThreadManager( int numThreads )
			: this( numThreads, 0 )
		{
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="ZipMultiThreadManager"/> class.
    /// </summary>
    /// <param name="runPeriodically">true to periodically check the <see cref="MultiThreadManager"/> for items queued to be processed when it is not processing any items; otherwise, false.</param>
    public ZipMultiThreadManager( bool runPeriodically )
      : this( -1, 0, runPeriodically )
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ZipMultiThreadManager"/> class.
    /// </summary>
		/// <param name="numThreads"> The maximum number of threads to use.</param>
    /// <param name="runPeriodically">true to periodically check the <see cref="MultiThreadManager"/> for items queued to be processed when it is not processing any items; otherwise, false.</param>
    public ZipMultiThreadManager( int numThreads, bool runPeriodically )
			: this( numThreads, 0, runPeriodically )
		{
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="ZipMultiThreadManager"/> class.
    /// </summary>
    /// <param name="numThreads"> The maximum number of threads to use.</param>
    /// <param name="memoryPerThread">The amount of memory (in bytes) reserved per thread.</param>
    public ZipMultiThreadManager( int numThreads, int memoryPerThread )
      : this( numThreads, memoryPerThread, false )
    {
    }

		/// <summary>
		/// Initializes a new instance of the <see cref="ZipMultiThreadManager"/> class.
		/// </summary>
		/// <param name="numThreads"> The maximum number of threads to use.</param>
		/// <param name="memoryPerThread">The amount of memory (in bytes) reserved per thread.</param>
		/// <param name="runPeriodically">true to periodically check the <see cref="MultiThreadManager"/> for items queued to be processed when it is not processing any items; otherwise, false.</param>
		public ZipMultiThreadManager( int numThreads, int memoryPerThread, bool runPeriodically )
		{
      m_multiThreadManager = new MultiThreadManager( numThreads, memoryPerThread );
      m_multiThreadManager.RunPeriodically = runPeriodically;
			// Starting here means the manager is running before any item can be queued.
			m_multiThreadManager.Start();
    }

    ~ZipMultiThreadManager()
    {
      Dispose( false );
    }

    #endregion

    #region Dispose Methods

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// The finalizer path only drops the reference, because the inner manager may already have been
    /// finalized. After disposal, the members that forward to it fail with a null reference.
    /// </summary>
    protected virtual void Dispose( bool explicitDispose )
    {
      if( explicitDispose && m_multiThreadManager != null )
      {
        m_multiThreadManager.Dispose();
      }
      
      m_multiThreadManager = null;
    }

    #endregion  

    #region Public Methods

    #region NumThreads

    /// <summary>
    /// Gets the maximum number of concurrent threads that the multi-thread manager can support.
    /// </summary>
    public int NumThreads
    {
      get { return m_multiThreadManager.NumThreads; }
    }

    #endregion

    #region MemoryPerThread

    /// <summary>
    /// Gets the amount of memory (in bytes) reserved per thread.
    /// </summary>
    public int MemoryPerThread
    {
      get { return m_multiThreadManager.MemoryPerThread; }
    }

    #endregion

    #region AllowTempFiles

    /// <summary>
    /// Gets or sets a value that specifies if temporary files are allowed when processing items.
		/// If this value is false, it is the responsability of the user to make sure that
		/// the data is not too big to fit into memory.
    /// </summary>
    public bool AllowTempFiles
    {
      get { return m_multiThreadManager.AllowTempFiles; }
      set { m_multiThreadManager.AllowTempFiles = value; }
    }

    #endregion

    #endregion

    #region Internal Methods

    #region BeginUpdate

		internal void BeginUpdate()
		{
			this.BeginUpdate( null, null );
		}

    /// <summary>
    /// The events and user data are accepted but not used; beginning an update only adds a
    /// reference.
    /// </summary>
    internal void BeginUpdate( FileSystemEvents events, object userData )
    {
      this.AddReference();
    }

    #endregion

    #region EndUpdate

		internal void EndUpdate()
		{
			this.EndUpdate( null, null );
		}

    /// <summary>
    /// Each call must pair with an earlier BeginUpdate; the last pairing call processes the queued
    /// items and waits for them.
    /// </summary>
    internal void EndUpdate( FileSystemEvents events, object userData )
    {
      this.ReleaseReference();
    }

    #endregion
    
    #region QueueItem

    public void QueueItem( IMultiThreadItem item )
    {
      m_multiThreadManager.QueueItem( item );
    }

    #endregion
    
    #region ProcessItems

    public void ProcessItems( bool wait )
    {
      if( wait )
      {
        bool waiting;

        lock( m_lock )
        {
          // Reading and setting the flag together under the lock lets only one caller perform the
          // blocking wait at a time.
          waiting = m_waiting;
          m_waiting = true;
        }

        // A caller that finds a wait already in progress returns at once without waiting, so a
        // true argument does not guarantee the items have finished when it returns.
        if( !waiting )
        {
          try
          {
            m_multiThreadManager.ProcessItems( true );
          }
          finally
          {
            lock( m_lock )
            {
              // The flag is cleared once the inner wait ends, whether it returns or throws.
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

    #endregion
    
    #region AddReference

    internal void AddReference()
    {
      lock( m_lock )
      {
        m_references++;
      }
    }
    
    #endregion
    
    #region ReleaseReference
    
    internal void ReleaseReference()
    {
      bool processItems = false;

      lock( m_lock )
      {
         // The count never drops below zero: a release without a matching add is ignored. Only the
         // release that reaches zero triggers processing, so nested updates process once, at the
         // outermost end.
         if( m_references > 0 && --m_references == 0 )
        {
          processItems = true;
          m_references = 0;
        }
      }

      // Processing runs outside the lock so that other threads can add or release references while
      // this one blocks waiting for the items.
      if( processItems )
      {
        this.ProcessItems( true );
      }
    }
    
    #endregion

    #endregion
  }
}
