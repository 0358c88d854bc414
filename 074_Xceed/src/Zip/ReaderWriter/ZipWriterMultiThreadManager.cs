/*
 * Wraps a MultiThreadManager for multi-threaded zip writing. Each constructor chains to the
 * three-argument one, which builds the manager, turns off temporary files, sets whether it runs
 * periodically, and starts it at once. QueueItem and ProcessItems pass work to the manager, and
 * NumThreads and MemoryPerThread read its settings back. Dispose releases the manager and clears
 * the field, so no other member can be used after it.
 */
using System;

using Xceed.FileSystem.Threading;
using Xceed.Utils.Threading;

namespace Xceed.Zip.ReaderWriter
{
	public class ZipWriterMultiThreadManager : IDisposable
	{
		#region Public Constants

		/// <summary>
		/// This class does not enforce these limits; the constructor passes its arguments straight
		/// to MultiThreadManager.
		/// </summary>
		public const int MaxThreads = 32;
		public const int MinMemoryPerThread = 65536;
		public const int DefaultMemoryPerThread = 33554432;  // 32MB
		public const int MaxMemoryPerThread = 1073741824; // 1GB
		#endregion

		#region Private Fields

		private MultiThreadManager m_multiThreadManager;

		#endregion

		#region Public Constructors

		/// <summary>
		/// Chains through (-1) and then (-1, 0), ending at (-1, 0, true).
		/// </summary>
		public ZipWriterMultiThreadManager()
			: this( ( -1 ) )
		{
		}

		public ZipWriterMultiThreadManager( int numThreads )
			: this( numThreads, 0 )
		{
		}

		public ZipWriterMultiThreadManager( bool runPeriodically )
			: this( ( -1 ), 0, runPeriodically )
		{
		}

		public ZipWriterMultiThreadManager( int numThreads, bool runPeriodically )
			: this( numThreads, 0, runPeriodically )
		{
		}

		public ZipWriterMultiThreadManager( int numThreads, int memoryPerThread )
			: this( numThreads, memoryPerThread, true )
		{
		}

		public ZipWriterMultiThreadManager( int numThreads, int memoryPerThread, bool runPeriodically )
		{
			m_multiThreadManager = new MultiThreadManager( numThreads, memoryPerThread );

			m_multiThreadManager.AllowTempFiles = false;
			m_multiThreadManager.RunPeriodically = runPeriodically;
			m_multiThreadManager.Start();
		}

		#endregion

		#region System.IDisposable Members

		~ZipWriterMultiThreadManager()
		{
			Dispose( false );
		}

		public void Dispose()
		{
			Dispose( true );
			GC.SuppressFinalize( this );
		}

		protected virtual void Dispose( bool explicitDispose )
		{
			// Only an explicit Dispose disposes the inner manager; the finalizer path leaves it
			// alone, since it may already have been finalized. A second Dispose finds the field
			// null and does nothing.
			if( explicitDispose && ( m_multiThreadManager != null ) )
				m_multiThreadManager.Dispose();

			m_multiThreadManager = null;
		}

		#endregion

		#region Public Properties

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

		#endregion

		#region Internal Methods

		internal void QueueItem( IMultiThreadItem item )
		{
			m_multiThreadManager.QueueItem( item );
		}

		internal void ProcessItems( bool wait )
		{
			m_multiThreadManager.ProcessItems( wait );
		}

		#endregion
	}
}
