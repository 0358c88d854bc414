/*
 * Represents a fixed-size block of slots beginning at a start index, owned by a VirtualPageManager
 * that computes its global position. The constructor creates one VirtualPageEntry per slot, each
 * holding its page-local offset. A lock count, guarded by the private entry array, tracks
 * outstanding locks. Each lock is handed out through a LockState wrapped in a DeferredDisposable,
 * and Unlocked is raised when a lock ends through disposal. It also keeps UTC timestamps of the
 * last access and the last prefetch.
 */
using System;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid
{
  internal sealed class VirtualPage
  {
    #region Private Fields

    private readonly int m_startIndex;
    private DateTime? m_lastAccessed;
    private DateTime? m_lastPrefetched;

    #endregion

    #region Internal Events

    /// <summary>
    /// Raised by OnUnlocked when a lock is released through disposal.
    /// </summary>
    internal EventHandler Unlocked;

    #endregion

    #region Private Fields

    private readonly VirtualPageManager m_owner;
    private readonly VirtualPageEntry[] m_items;

    /// <summary>
    /// Read under SyncRoot in IsLocked; changed only by LockState's Increment and Decrement.
    /// </summary>
    private int m_lockCount;

    #endregion

    #region Constructors

    internal VirtualPage( VirtualPageManager owner, int startIndex, int size )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );

      if( startIndex < 0 )
        throw new ArgumentException( "The value must be greater than or equal to zero.", "startIndex" );

      // A size of zero is accepted and yields a page with no entries.
      if( size < 0 )
        throw new ArgumentException( "The value must be greater than or equal to zero.", "size" );

      m_owner = owner;
      m_startIndex = startIndex;
      m_items = new VirtualPageEntry[ size ];

      for( int i = 0; i < m_items.Length; i++ )
      {
        // Each entry gets its offset within the page; GetGlobalIndex adds the page position later.
        m_items[ i ] = new VirtualPageEntry( this, i );
      }
    }

    #endregion

    #region Internal Properties

    internal int StartIndex
    {
      get
      {
        return m_startIndex;
      }
    }

    internal int Size
    {
      get
      {
        return m_items.Length;
      }
    }

    internal bool IsLocked
    {
      get
      {
        lock( this.SyncRoot )
        {
          // Any nonzero count, from one or more outstanding locks, means locked.
          return ( m_lockCount != 0 );
        }
      }
    }

    internal DateTime? LastAccessed
    {
      get
      {
        return m_lastAccessed;
      }
    }

    internal DateTime? LastPrefetched
    {
      get
      {
        return m_lastPrefetched;
      }
    }

    #endregion

    #region Private Properties

    /// <summary>
    /// The entry array itself is never handed out, so only this class and LockState lock on it.
    /// </summary>
    private object SyncRoot
    {
      get
      {
        return m_items;
      }
    }

    #endregion

    #region Internal Indexers

    internal VirtualPageEntry this[ int index ]
    {
      get
      {
        return m_items[ index ];
      }
    }

    #endregion

    #region Private Methods

    private void OnUnlocked()
    {
      this.Unlocked?.Invoke( this, EventArgs.Empty );
    }

    #endregion

    #region Internal Methods

    internal IDisposable AcquireLock()
    {
      // Each call creates a new LockState for this page.
      return new DeferredDisposable( new LockState( this ) );
    }

    internal int GetGlobalIndex()
    {
      // The manager works out the page's global position.
      return m_owner.GetGlobalIndex( this );
    }

    internal void UpdateLastAccessed()
    {
      m_lastAccessed = DateTime.UtcNow;
    }

    internal void UpdateLastPrefetched()
    {
      m_lastPrefetched = DateTime.UtcNow;
    }

    #endregion

    #region Private Types

    private sealed class LockState : DeferredDisposableState
    {
      #region Private Fields

      private readonly VirtualPage m_target;

      #endregion

      #region Internal Constructor

      internal LockState( VirtualPage target )
      {
        if( target == null )
          throw new ArgumentNullException( "target" );

        m_target = target;
      }

      #endregion

      #region Protected Properties

      protected override object SyncRoot
      {
        get
        {
          return m_target.SyncRoot;
        }
      }

      protected override bool IsDeferred
      {
        get
        {
          // Deferred for as long as any lock on the page remains.
          return m_target.IsLocked;
        }
      }

      #endregion

      #region Protected Methods

      protected override void Increment()
      {
        m_target.m_lockCount++;
      }

      protected override void Decrement()
      {
        m_target.m_lockCount--;
      }

      protected override void OnDeferEnding( bool disposing )
      {
        // Only the disposal path raises Unlocked; calls without disposal do nothing.
        if( !disposing )
          return;

        m_target.OnUnlocked();
      }

      protected override void OnDeferEnded( bool disposing )
      {
      }

      #endregion
    }

    #endregion
  }
}
