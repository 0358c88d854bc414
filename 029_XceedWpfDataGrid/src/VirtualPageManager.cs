/*
 * Lazily loads a grouped, virtualized item source in fixed-size pages through asynchronous queries
 * that subclasses answer. Each bound group gets an InternalGroupState, which holds child groups,
 * or a LeafGroupState, which holds pages in an RSTree1D. IVirtualListSource calls resolve the list
 * to its group and state, and the state calls back into the matching private overload on this
 * manager. Reading an unknown count, child list or page schedules a query; its continuation runs
 * on the captured scheduler, updates ItemCount, Children or page entries, bumps m_version and
 * raises notifications on the bound IVirtualList. Items read before their leaf group is known are
 * kept as floating placeholders and merged into pages later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Threading;
using Xceed.Utils.Collections;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid
{
  internal abstract partial class VirtualPageManager : IVirtualListSource, INotifyPropertyChanged
  {
    /// <summary>
    /// Property name passed to PropertyChanged by RaiseHasPendingCommitChanged, which runs when a
    /// commit query is registered and again after its continuation finishes.
    /// </summary>
    internal const string HasPendingCommitPropertyName = "HasPendingCommit";

    /// <summary>
    /// Sentinel key used in OnGroupsQueryCompleted in place of a null group name, because
    /// Dictionary rejects null keys; both the lookup build and the lookup itself apply the same
    /// substitution.
    /// </summary>
    private static readonly object NullGroupName = new object();

    /// <summary>
    /// Per-group bookkeeping of queries that have been created but whose continuation has not yet
    /// run, one collection per query kind; the Create*Query methods read these for duplicate checks
    /// and AbortQueries cancels from them.
    /// </summary>
    private interface IGroupState : IGroupStateVisitable

    {
      DataGridVirtualizingCollectionViewGroupBase Group
      {
        get;
      }

      ICollection<DataGridVirtualizingQuery<int>> GetItemCountQueries
      {
        get;
      }

      ICollection<DataGridVirtualizingItemsQuery> GetItemsQueries
      {
        get;
      }

      ICollection<DataGridVirtualizingQuery<IList<GroupNameCountPair>>> GetGroupsQueries
      {
        get;
      }

      ICollection<DataGridVirtualizingCommitItemsQuery> GetCommitItemsQueries
      {
        get;
      }

      ICollection<DataGridVirtualizingDistinctValuesQuery> GetDistinctValuesQueries
      {
        get;
      }
    }

    /// <summary>
    /// Double dispatch: the manager calls state.X(this), and each concrete state calls
    /// visitor.X(this), so the overload for InternalGroupState or LeafGroupState is picked by
    /// overload resolution instead of type tests.
    /// </summary>
    private interface IGroupStateVisitable
    {
      int? LeafCount
      {
        get;
      }

      int GetCount(VirtualPageManager visitor);
      int GetLeafCount(VirtualPageManager visitor);
      object GetItemAt(VirtualPageManager visitor, int index);
      object GetItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock);

      object GetLeafItemAt(VirtualPageManager visitor, int index);
      object GetLeafItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock);

      int GetIndexOf(VirtualPageManager visitor, object item);
      int GetIndexOfLeaf(VirtualPageManager visitor, object item);
      bool IsContained(VirtualPageManager visitor, object item);
      bool IsLeafContained(VirtualPageManager visitor, object item);

      IEnumerable<object> GetItems(VirtualPageManager visitor);
      IEnumerable<object> GetLeafItems(VirtualPageManager visitor);
      IEnumerable<object> GetAllLeafItems(VirtualPageManager visitor);
      void GetDistinctValues(VirtualPageManager visitor, ObservableHashList distinctValues,
        DataGridItemPropertyBase itemProperty);

      IGroupState GetDeepestGroupForItemIndex(VirtualPageManager visitor, int index, out int offset);

      void CommitAll(VirtualPageManager visitor);
      void Refresh(VirtualPageManager visitor);
      void RefreshAll(VirtualPageManager visitor);
      void Destroy(VirtualPageManager visitor);
    }

    /// <summary>
    /// Shared base that stores the group and the five query sets and forwards the interface members
    /// to protected abstract ones implemented by the two concrete states.
    /// </summary>
    private abstract class CollectionViewGroupState : IGroupState
    {
      protected CollectionViewGroupState(DataGridVirtualizingCollectionViewGroupBase group)
      {
        if (group == null)
          throw new ArgumentNullException("group");

        this.Group = group;

        // The count is seeded only when positive, so a group reporting zero or less starts with a
        // null ItemCount and the first count read schedules an item count query.
        int itemCount = group.ItemCount;
        if (itemCount > 0)
          this.ItemCount = itemCount;
      }

      public DataGridVirtualizingCollectionViewGroupBase Group
      {
        get;
      }

      /// <summary>
      /// Each Create*Query method adds its query here and the query's continuation removes it, so
      /// the set can also hold queries already cancelled but not yet completed; duplicate checks
      /// filter those out through CancelToken.
      /// </summary>
      public ICollection<DataGridVirtualizingQuery<int>> GetItemCountQueries
      {
        get;
      } = new HashSet<DataGridVirtualizingQuery<int>>();

      public ICollection<DataGridVirtualizingItemsQuery> GetItemsQueries
      {
        get;
      } = new HashSet<DataGridVirtualizingItemsQuery>();

      public ICollection<DataGridVirtualizingQuery<IList<GroupNameCountPair>>> GetGroupsQueries
      {
        get;
      } = new HashSet<DataGridVirtualizingQuery<IList<GroupNameCountPair>>>();

      public ICollection<DataGridVirtualizingCommitItemsQuery> GetCommitItemsQueries
      {
        get;
      } = new HashSet<DataGridVirtualizingCommitItemsQuery>();

      public ICollection<DataGridVirtualizingDistinctValuesQuery> GetDistinctValuesQueries
      {
        get;
      } = new HashSet<DataGridVirtualizingDistinctValuesQuery>();

      /// <summary>
      /// Null means unknown. For a leaf group it is the number of data items; for an internal group
      /// it is the total leaf count of its descendants, set by an item count query or by
      /// UpdateLeafCount summing the children.
      /// </summary>
      internal int? ItemCount
      {
        get;
        set;
      }

      /// <summary>
      /// Read by GetDeepestGroupForItemIndex and UpdateLeafCount to walk children without knowing
      /// whether each child is internal or leaf.
      /// </summary>
      int? IGroupStateVisitable.LeafCount
      {
        get
        {
          return this.ItemCount;
        }
      }

      /// <summary>
      /// Explicit implementations keep the forwarding members off the class surface; callers
      /// outside the hierarchy always go through IGroupStateVisitable.
      /// </summary>
      int IGroupStateVisitable.GetCount(VirtualPageManager visitor)
      {
        return this.GetCount(visitor);
      }

      int IGroupStateVisitable.GetLeafCount(VirtualPageManager visitor)
      {
        return this.GetLeafCount(visitor);
      }

      object IGroupStateVisitable.GetItemAt(VirtualPageManager visitor, int index)
      {
        return this.GetItemAt(visitor, index);
      }

      object IGroupStateVisitable.GetItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock)
      {
        return this.GetItemAt(visitor, index, out itemLock);
      }

      object IGroupStateVisitable.GetLeafItemAt(VirtualPageManager visitor, int index)
      {
        return this.GetLeafItemAt(visitor, index);
      }

      object IGroupStateVisitable.GetLeafItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock)
      {
        return this.GetLeafItemAt(visitor, index, out itemLock);
      }

      int IGroupStateVisitable.GetIndexOf(VirtualPageManager visitor, object item)
      {
        return this.GetIndexOf(visitor, item);
      }

      int IGroupStateVisitable.GetIndexOfLeaf(VirtualPageManager visitor, object item)
      {
        return this.GetIndexOfLeaf(visitor, item);
      }

      bool IGroupStateVisitable.IsContained(VirtualPageManager visitor, object item)
      {
        return this.IsContained(visitor, item);
      }

      bool IGroupStateVisitable.IsLeafContained(VirtualPageManager visitor, object item)
      {
        return this.IsLeafContained(visitor, item);
      }

      IEnumerable<object> IGroupStateVisitable.GetItems(VirtualPageManager visitor)
      {
        return this.GetItems(visitor);
      }

      IEnumerable<object> IGroupStateVisitable.GetLeafItems(VirtualPageManager visitor)
      {
        return this.GetLeafItems(visitor);
      }

      IEnumerable<object> IGroupStateVisitable.GetAllLeafItems(VirtualPageManager visitor)
      {
        return this.GetAllLeafItems(visitor);
      }

      void IGroupStateVisitable.GetDistinctValues(VirtualPageManager visitor,
        ObservableHashList distinctValues, DataGridItemPropertyBase itemProperty)
      {
        this.GetDistinctValues(visitor, distinctValues, itemProperty);
      }

      IGroupState IGroupStateVisitable.GetDeepestGroupForItemIndex(VirtualPageManager visitor, int index,
        out int offset)
      {
        return this.GetDeepestGroupForItemIndex(visitor, index, out offset);
      }

      void IGroupStateVisitable.CommitAll(VirtualPageManager visitor)
      {
        this.CommitAll(visitor);
      }

      void IGroupStateVisitable.Refresh(VirtualPageManager visitor)
      {
        this.Refresh(visitor);
      }

      void IGroupStateVisitable.RefreshAll(VirtualPageManager visitor)
      {
        this.RefreshAll(visitor);
      }

      void IGroupStateVisitable.Destroy(VirtualPageManager visitor)
      {
        this.Destroy(visitor);
      }

      protected abstract int GetCount(VirtualPageManager visitor);
      protected abstract int GetLeafCount(VirtualPageManager visitor);
      protected abstract object GetItemAt(VirtualPageManager visitor, int index);
      protected abstract object GetItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock);
      protected abstract object GetLeafItemAt(VirtualPageManager visitor, int index);
      protected abstract object GetLeafItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock);
      protected abstract int GetIndexOf(VirtualPageManager visitor, object item);
      protected abstract int GetIndexOfLeaf(VirtualPageManager visitor, object item);
      protected abstract bool IsContained(VirtualPageManager visitor, object item);
      protected abstract bool IsLeafContained(VirtualPageManager visitor, object item);
      protected abstract IEnumerable<object> GetItems(VirtualPageManager visitor);
      protected abstract IEnumerable<object> GetLeafItems(VirtualPageManager visitor);
      protected abstract IEnumerable<object> GetAllLeafItems(VirtualPageManager visitor);
      protected abstract void GetDistinctValues(VirtualPageManager visitor,
        ObservableHashList distinctValues, DataGridItemPropertyBase itemProperty);
      protected abstract IGroupState GetDeepestGroupForItemIndex(VirtualPageManager visitor, int index,
        out int offset);
      protected abstract void CommitAll(VirtualPageManager visitor);
      protected abstract void Refresh(VirtualPageManager visitor);
      protected abstract void RefreshAll(VirtualPageManager visitor);
      protected abstract void Destroy(VirtualPageManager visitor);
    }

    /// <summary>
    /// State of a group whose items are child groups; Children stays null until the first groups
    /// query completes and OnGroupsQueryCompleted assigns it.
    /// </summary>
    private sealed class InternalGroupState : CollectionViewGroupState
    {
      internal InternalGroupState(DataGridVirtualizingCollectionViewGroupBase group)
        : base(group)
      {
      }

      internal IList<DataGridVirtualizingCollectionViewGroupBase> Children
      {
        get;
        set;
      }

      protected override int GetCount(VirtualPageManager visitor)
      {
        return visitor.GetCount(this);
      }

      protected override int GetLeafCount(VirtualPageManager visitor)
      {
        return visitor.GetLeafCount(this);
      }

      protected override object GetItemAt(VirtualPageManager visitor, int index)
      {
        return visitor.GetItemAt(this, index);
      }

      /// <summary>
      /// The items of an internal group are child group objects, which carry no item lock, so the
      /// lock is always null here.
      /// </summary>
      protected override object GetItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock)
      {
        itemLock = null;
        return this.GetItemAt(visitor, index);
      }

      protected override object GetLeafItemAt(VirtualPageManager visitor, int index)
      {
        // Resolves through the manager's internal-group overload, which descends to the leaf group
        // covering the index or falls back to a floating placeholder.
        Tuple<object, IDisposable> itemLock = visitor.GetLeafItemAt(this, index, false);
        return itemLock.Item1;
      }

      protected override object GetLeafItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock)
      {
        Tuple<object, IDisposable> item = visitor.GetLeafItemAt(this, index, true);
        itemLock = item.Item2;
        return item.Item1;
      }

      protected override int GetIndexOf(VirtualPageManager visitor, object item)
      {
        return visitor.GetIndexOf(this, item);
      }

      protected override int GetIndexOfLeaf(VirtualPageManager visitor, object item)
      {
        return visitor.GetIndexOfLeaf(this, item);
      }

      protected override bool IsContained(VirtualPageManager visitor, object item)
      {
        return visitor.IsContained(this, item);
      }

      protected override bool IsLeafContained(VirtualPageManager visitor, object item)
      {
        return visitor.IsLeafContained(this, item);
      }

      protected override IEnumerable<object> GetItems(VirtualPageManager visitor)
      {
        return visitor.GetItems(this);
      }

      protected override IEnumerable<object> GetLeafItems(VirtualPageManager visitor)
      {
        return visitor.GetLeafItems(this);
      }

      protected override IEnumerable<object> GetAllLeafItems(VirtualPageManager visitor)
      {
        return visitor.GetAllLeafItems(this);
      }

      protected override void GetDistinctValues(VirtualPageManager visitor,
        ObservableHashList distinctValues, DataGridItemPropertyBase itemProperty)
      {
        // Distinct values are not returned synchronously; the query result is applied later to the
        // passed list by OnDistinctValuesQueryCompleted.
        visitor.ScheduleGetDistinctValuesQuery(this, distinctValues, itemProperty);
      }

      protected override IGroupState GetDeepestGroupForItemIndex(VirtualPageManager visitor, int index,
        out int offset)
      {
        return visitor.GetDeepestGroupForItemIndex(this, index, out offset);
      }

      protected override void CommitAll(VirtualPageManager visitor)
      {
        visitor.CommitAll(this);
      }

      protected override void Refresh(VirtualPageManager visitor)
      {
        // Refresh requested through the interface is forced, so the groups query is scheduled even
        // when ItemCount is still unknown.
        visitor.Refresh(this, true);
      }

      protected override void RefreshAll(VirtualPageManager visitor)
      {
        visitor.RefreshAll(this, true);
      }

      protected override void Destroy(VirtualPageManager visitor)
      {
        visitor.Destroy(this);
      }
    }

    /// <summary>
    /// State of a bottom-level group whose data items live in VirtualPage objects, keyed in Pages
    /// by their local index range.
    /// </summary>
    private sealed class LeafGroupState : CollectionViewGroupState
    {
      internal LeafGroupState(DataGridVirtualizingCollectionViewGroupBase group)
        : base(group)
      {
      }

      /// <summary>
      /// Each page is stored under Area(StartIndex, Size) in the group's own local index space;
      /// TryGetPage finds the page for an index by querying a one-wide area.
      /// </summary>
      internal RSTree1D<VirtualPage> Pages
      {
        get;
      } = new RSTree1D<VirtualPage>();

      protected override int GetCount(VirtualPageManager visitor)
      {
        return visitor.GetCount(this);
      }

      protected override int GetLeafCount(VirtualPageManager visitor)
      {
        return visitor.GetLeafCount(this);
      }

      protected override object GetItemAt(VirtualPageManager visitor, int index)
      {
        // Passing false for acquireLock leaves Item2 null, so only the item is kept.
        Tuple<object, IDisposable> item = visitor.GetItemAt(this, index, false);
        return item.Item1;
      }

      protected override object GetItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock)
      {
        Tuple<object, IDisposable> item = visitor.GetItemAt(this, index, true);
        itemLock = item.Item2;
        return item.Item1;
      }

      protected override object GetLeafItemAt(VirtualPageManager visitor, int index)
      {
        Tuple<object, IDisposable> item = visitor.GetLeafItemAt(this, index, false);
        return item.Item1;
      }

      protected override object GetLeafItemAt(VirtualPageManager visitor, int index, out IDisposable itemLock)
      {
        Tuple<object, IDisposable> item = visitor.GetLeafItemAt(this, index, true);
        itemLock = item.Item2;
        return item.Item1;
      }

      protected override int GetIndexOf(VirtualPageManager visitor, object item)
      {
        return visitor.GetIndexOf(this, item);
      }

      protected override int GetIndexOfLeaf(VirtualPageManager visitor, object item)
      {
        return visitor.GetIndexOfLeaf(this, item);
      }

      protected override bool IsContained(VirtualPageManager visitor, object item)
      {
        return visitor.IsContained(this, item);
      }

      protected override bool IsLeafContained(VirtualPageManager visitor, object item)
      {
        return visitor.IsLeafContained(this, item);
      }

      protected override IEnumerable<object> GetItems(VirtualPageManager visitor)
      {
        return visitor.GetItems(this);
      }

      protected override IEnumerable<object> GetLeafItems(VirtualPageManager visitor)
      {
        return visitor.GetLeafItems(this);
      }

      protected override IEnumerable<object> GetAllLeafItems(VirtualPageManager visitor)
      {
        return visitor.GetAllLeafItems(this);
      }

      protected override void GetDistinctValues(VirtualPageManager visitor,
        ObservableHashList distinctValues, DataGridItemPropertyBase itemProperty)
      {
        visitor.ScheduleGetDistinctValuesQuery(this, distinctValues, itemProperty);
      }

      protected override IGroupState GetDeepestGroupForItemIndex(VirtualPageManager visitor, int index,
        out int offset)
      {
        return visitor.GetDeepestGroupForItemIndex(this, index, out offset);
      }

      protected override void CommitAll(VirtualPageManager visitor)
      {
        visitor.CommitAll(this);
      }

      protected override void Refresh(VirtualPageManager visitor)
      {
        visitor.Refresh(this, true);
      }

      protected override void RefreshAll(VirtualPageManager visitor)
      {
        visitor.RefreshAll(this, true);
      }

      protected override void Destroy(VirtualPageManager visitor)
      {
        visitor.Destroy(this);
      }
    }

    /// <summary>
    /// Read-only view over one VirtualizedItemInfo handed out by GetLeafItemInfo; IsCommitting
    /// re-resolves item, entry, page and group state on every read, so it follows the item if its
    /// page is released.
    /// </summary>
    private sealed class LeafItemInfo : IVirtualItemInfo
    {
      private readonly VirtualPageManager m_owner;
      private readonly VirtualizedItemInfo m_itemInfo;

      internal LeafItemInfo(VirtualPageManager owner, VirtualizedItemInfo itemInfo)
      {
        m_owner = owner;
        m_itemInfo = itemInfo;
      }

      public bool IsCommitting
      {
        get
        {
          VirtualPageEntry pageEntry = m_owner.GetPageEntryFromItemInfo(m_itemInfo);
          VirtualPage page = m_owner.GetPageFromPageEntry(pageEntry);
          LeafGroupState groupState = m_owner.GetGroupStateFromPage(page);
          // True only while a non-cancelled commit query of the item's leaf group lists this exact
          // info; a floating item has no page, so the state lookup yields null and the result is
          // false.
          return groupState != null
            && groupState.GetCommitItemsQueries.Any(query => !query.CancelToken.IsCancellationRequested
              && query.Items.Contains(m_itemInfo));
        }
      }

      public bool IsDirty
      {
        get
        {
          return m_itemInfo.IsDirty;
        }
      }

      public VirtualizedItemValueCollection CachedValues
      {
        get
        {
          return m_itemInfo.OldValues;
        }

        set
        {
          m_itemInfo.OldValues = value;
        }
      }
    }

    /// <summary>
    /// Counts nested DeferReadWriteQueries scopes in m_deferReadWriteQueriesCount; while the count
    /// is nonzero, ExecuteQuery queues tasks instead of starting them, and tasks that were already
    /// started requeue themselves when they run.
    /// </summary>
    private sealed class DeferReadWriteQueriesDisposable : DeferredDisposableState
    {
      private readonly VirtualPageManager m_owner;

      internal DeferReadWriteQueriesDisposable(VirtualPageManager owner)
      {
        m_owner = owner;
      }

      protected override void Increment()
      {
        ++m_owner.m_deferReadWriteQueriesCount;
      }

      protected override void Decrement()
      {
        --m_owner.m_deferReadWriteQueriesCount;
      }

      protected override bool IsDeferred
      {
        get
        {
          return m_owner.IsReadWriteQueryDeferred;
        }
      }

      protected override void OnDeferEnded(bool disposing)
      {
        // Only an end caused by disposal flushes the queues, and ExecuteDeferredQueries itself
        // returns early while another scope is still open.
        if(!disposing)
          return;

        m_owner.ExecuteDeferredQueries();
      }
    }

    /// <summary>
    /// While m_cancelReadQueriesCount is nonzero the read Create*Query methods return null; commit
    /// queries are never gated by this count.
    /// </summary>
    private sealed class CancelReadQueriesDisposable : DeferredDisposableState
    {
      private readonly VirtualPageManager m_owner;

      internal CancelReadQueriesDisposable(VirtualPageManager owner)
      {
        m_owner = owner;
      }

      protected override void Increment()
      {
        ++m_owner.m_cancelReadQueriesCount;
      }

      protected override void Decrement()
      {
        --m_owner.m_cancelReadQueriesCount;
      }

      protected override bool IsDeferred
      {
        get
        {
          return m_owner.IsReadQueryCancelled;
        }
      }

      protected override void OnDeferStarted()
      {
        base.OnDeferStarted();
        // Entering the scope aborts every read query already registered on every group state, so
        // no stale read result lands while reads are suppressed.
        m_owner.AbortReadQueries();
      }

      /// <summary>
      /// The end hook does nothing; the counter decrement alone lets the Create*Query methods build
      /// read queries again on the next read.
      /// </summary>
      protected override void OnDeferEnded(bool disposing)
      {
      }
    }

    private int m_deferReadWriteQueriesCount;
    private int m_cancelReadQueriesCount;
    /// <summary>
    /// Captured from the constructing thread's synchronization context; query tasks and their
    /// continuations both run on it, so all state mutation happens on that context.
    /// FromCurrentSynchronizationContext throws when the current thread has no context.
    /// </summary>
    private readonly TaskScheduler m_taskScheduler;
    /// <summary>
    /// Non-null while a ReleasePages callback is queued on the dispatcher; ScheduleReleasePages
    /// uses it to queue at most one.
    /// </summary>
    private DispatcherOperation m_releasePagesOperation;
    /// <summary>
    /// Non-null while an UpdateFloatingItems callback is queued; the callback clears it first and
    /// returns if it was already cleared.
    /// </summary>
    private DispatcherOperation m_updateFloatingItemsOperation;
    /// <summary>
    /// Bumped whenever a count or child list changes; enumerators capture it and EnsureVersion
    /// throws when it moved while they were suspended.
    /// </summary>
    private int m_version;

    protected VirtualPageManager(Dispatcher dispatcher, IDataGridVirtualizingCollectionViewGroupFactory groupFactory)
    {
      if(dispatcher == null)
        throw new ArgumentNullException("dispatcher");

      if(groupFactory == null)
        throw new ArgumentNullException("groupFactory");

      this.Dispatcher = dispatcher;
      this.GroupFactory = groupFactory;
      // Must run on a thread with a synchronization context, otherwise
      // TaskScheduler.FromCurrentSynchronizationContext throws InvalidOperationException.
      m_taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
    }

    public int PageSize
    {
      get
      {
        return m_pageSize;
      }

      set
      {
        // Values below 1 become 1. A change tears down every realized page and rebuilds pages at
        // the new size, then checks whether the page count now exceeds MaxPageCount.
        int pageSize = Math.Max(value, 1);
        if(m_pageSize == pageSize)
          return;

        m_pageSize = pageSize;
        this.MergeOrSplitPages();
        this.CheckReleasePagesConditions();
      }
    }

    public int MaxRealizedItemCount
    {
      get
      {
        return m_maxRealizedItemCount;
      }

      set
      {
        // Clamped to at least 1; together with PageSize it gives MaxPageCount, the number of
        // realized pages kept before release is scheduled.
        int maxRealizedItemCount = Math.Max(value, 1);
        if(m_maxRealizedItemCount == maxRealizedItemCount)
          return;

        m_maxRealizedItemCount = maxRealizedItemCount;
        this.CheckReleasePagesConditions();
      }
    }

    public double PreemptivePageQueryRatio
    {
      get
      {
        return m_preemptivePageQueryRatio;
      }

      set
      {
        // Clamped to 0..1 and read by SchedulePrefetchItems. With the default 0.25 and a 200-item
        // page, reads at page indexes 0 to 49 prefetch the previous page and 150 to 199 the next
        // page.
        double preemptivePageQueryRatio = Math.Min(1.0d, Math.Max(0.0d, value));
        if(m_preemptivePageQueryRatio == preemptivePageQueryRatio)
          return;

        m_preemptivePageQueryRatio = preemptivePageQueryRatio;
      }
    }

    protected Dispatcher Dispatcher
    {
      get;
    }

    protected IDataGridVirtualizingCollectionViewGroupFactory GroupFactory
    {
      get;
    }

    
    /// <summary>
    /// True while any group has a commit query whose token has not been cancelled; queries are
    /// removed from the sets only when their continuation runs.
    /// </summary>
    internal bool HasPendingCommit
    {
      get
      {
        return this.m_groupStates.Values
          .SelectMany(state => state.GetCommitItemsQueries, (state, query) => new { state, query })
          .Where(a => !a.query.CancelToken.IsCancellationRequested)
          .Select(a => a.query)
          .Any();
      }
    }

    private void RaiseHasPendingCommitChanged()
    {
      this.OnPropertyChanged(VirtualPageManager.HasPendingCommitPropertyName);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged(string propertyName)
    {
      var handler = this.PropertyChanged;
      if(handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

  

    /// <summary>
    /// Subclass data hooks. Each Query* and CommitItems call must eventually complete, fault or
    /// cancel the given promise; until then the query stays registered and blocks non-forced
    /// duplicates of the same kind.
    /// </summary>
    protected abstract IDataGridVirtualizingQueryStatus RegisterQueryStatus(bool isCommitting);

    protected abstract IList<DataGridVirtualizingCollectionViewGroupBase> CreateGroups(
      DataGridVirtualizingCollectionViewGroupBase parent, IList<GroupNameCountPair> values);

    protected abstract IList<object> CreateDataItems(DataGridVirtualizingCollectionViewGroupBase parent,
      IList<object> values);

    protected abstract void QueryItemCount(DataGridVirtualizingCollectionViewGroupBase group,
      TaskCompletionSource<int> promise, CancellationToken cancelToken);

    protected abstract void QueryItems(DataGridVirtualizingCollectionViewGroupBase group, int startAt, int length,
      TaskCompletionSource<IList<object>> promise, CancellationToken cancelToken);

    protected abstract void QueryGroups(DataGridVirtualizingCollectionViewGroupBase group,
      TaskCompletionSource<IList<GroupNameCountPair>> promise, CancellationToken cancelToken);

    protected abstract void CommitItems(DataGridVirtualizingCollectionViewGroupBase group,
      IList<VirtualizedItemInfo> items, TaskCompletionSource<IList<VirtualizedItemInfo>> promise,
      CancellationToken cancelToken);

    protected abstract void QueryDistinctValues(DataGridVirtualizingCollectionViewGroupBase group,
      DataGridItemPropertyBase itemProperty,
      TaskCompletionSource<ICollection<object>> promise, CancellationToken cancelToken);

    /// <summary>
    /// Linear scan of the parent's loaded children comparing Name with object.Equals; returns false
    /// when parent is null, is not an internal group, or has no children loaded yet.
    /// </summary>
    protected bool TryGetGroup(DataGridVirtualizingCollectionViewGroupBase parent, object name,
      out DataGridVirtualizingCollectionViewGroupBase value)
    {
      if(parent != null)
      {
        IList<DataGridVirtualizingCollectionViewGroupBase> children =
          (this.GetGroupStateFromGroup(parent) as InternalGroupState)?.Children;
        if(children != null)
        {
          foreach(DataGridVirtualizingCollectionViewGroupBase group in children)
          {
            if(object.Equals(group.Name, name))
            {
              value = group;
              return true;
            }
          }
        }
      }

      value = null;
      return false;
    }

    /// <summary>
    /// Registers the group in both maps with a fresh state chosen by IsBottomLevel. Dictionary.Add
    /// on m_groupStates throws if the group already has a state.
    /// </summary>
    internal void BindGroup(DataGridVirtualizingCollectionViewGroupBase group, IVirtualList items)
    {
      if(group == null)
        throw new ArgumentNullException("group");

      if(items == null)
        throw new ArgumentNullException("items");

      IGroupState state = group.IsBottomLevel
        ? (IGroupState)new LeafGroupState(group) : new InternalGroupState(group);

      m_groupMappings.Add(group, items);
      m_groupStates.Add(group, state);
    }

    /// <summary>
    /// Removing the list mapping first makes IsAlive false for this group, so its queued tasks
    /// abort instead of querying; Destroy then drops the state and unbinds the children.
    /// </summary>
    internal void UnbindGroup(DataGridVirtualizingCollectionViewGroupBase group)
    {
      if(group == null)
        throw new ArgumentNullException("group");

      if(!m_groupMappings.RemoveKey(group))
        return;

      IGroupState state = this.GetGroupStateFromGroup(group);
      if(state == null)
        return;

      state.Destroy(this);
    }

    /// <summary>
    /// Position of the page's first slot in the whole flattened item sequence, or -1 if its group
    /// is not bound. For example, a group starting at global offset 300 with a page at StartIndex
    /// 200 gives 500.
    /// </summary>
    internal int GetGlobalIndex(VirtualPage page)
    {
      LeafGroupState groupState = this.GetGroupStateFromPage(page);
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(groupState);
      IVirtualList list = this.GetListFromGroup(group);
      return list == null ? -1 : this.GetOffset(null, page);
    }

    internal IDisposable DeferReadWriteQueries()
    {
      return new DeferredDisposable(new DeferReadWriteQueriesDisposable(this));
    }

    internal IDisposable CancelReadQueries()
    {
      return new DeferredDisposable(new CancelReadQueriesDisposable(this));
    }

    private bool IsReadWriteQueryDeferred
    {
      get
      {
        return m_deferReadWriteQueriesCount != 0;
      }
    }

    private bool IsReadQueryCancelled
    {
      get
      {
        return m_cancelReadQueriesCount != 0;
      }
    }

    /// <summary>
    /// Builds the query and its continuation but does not start anything; ScheduleGetItemCountQuery
    /// wraps it in a task. Returns null while read queries are cancelled, or, unless forced, while
    /// a live count query already exists for this state.
    /// </summary>
    private DataGridVirtualizingQuery<int> CreateItemCountQuery(IGroupState state, bool force)
    {
      if(this.IsReadQueryCancelled)
        return null;

      ICollection<DataGridVirtualizingQuery<int>> queries = state.GetItemCountQueries;

      if(!force)
      {
        if(queries.Any(q => !q.CancelToken.IsCancellationRequested))
          return null;
      }

      TaskCompletionSource<int> promise = new TaskCompletionSource<int>();
      CancellationTokenSource cancelToken = new CancellationTokenSource();
      DataGridVirtualizingQuery<int> query = new DataGridVirtualizingQuery<int>(promise, cancelToken);
      IDataGridVirtualizingQueryStatus status = this.RegisterQueryStatus(false);

      queries.Add(query);

      // ContinueWith here uses default options, so the continuation runs on success, fault and
      // cancellation alike, on m_taskScheduler; task.Result is read only after ruling out fault
      // and cancellation.
      promise.Task.ContinueWith(task =>
      {
        // Removing the query before the completion handler runs means a query scheduled from
        // inside the handler is not blocked as a duplicate of this one.
        queries.Remove(query);

        if(status != null)
        {
          if(task.IsFaulted)
            status.Fail(task.Exception);
          else
            status.Complete();
        }

        try
        {
          if(!task.IsFaulted && !task.IsCanceled)
          {
            LeafGroupState leafState = state as LeafGroupState;

            // The concrete state type selects which completion handler runs; leaf groups also
            // raise Count and update their parents' sums.
            if(leafState != null)
              this.OnItemCountQueryCompleted(leafState, task.Result);
            else
              this.OnItemCountQueryCompleted((InternalGroupState)state, task.Result);
          }
        }
        finally
        {
          query.Dispose();

          if(status != null)
            status.Dispose();
        }
      }, m_taskScheduler);

      return query;
    }

    /// <summary>
    /// Returns a cold task that checks the token and IsAlive when it runs, so an unbound group or
    /// cancelled query ends through query.Abort without calling the subclass.
    /// </summary>
    private Task CreateGetItemCountQueryTask(IGroupState state, DataGridVirtualizingQuery<int> query)
    {
      TaskCompletionSource<int> promise = query.Promise;
      CancellationToken token = query.CancelToken.Token;

      return new Task(() =>
      {
        if(!token.IsCancellationRequested && this.IsAlive(state))
        {
          if(this.IsReadWriteQueryDeferred)
          {
            // A Task can be started only once, so when a defer scope opened after scheduling, a
            // fresh wrapper around the same query and promise is queued instead.
            Task task = this.CreateGetItemCountQueryTask(state, query);
            this.QueueQuery(task, false);
          }
          else
            this.QueryItemCount(state.Group, promise, token);
        }
        else
          query.Abort();
      });
    }

    /// <summary>
    /// Same pattern as the count query but for child groups; only internal groups issue it, and the
    /// continuation hands the result to OnGroupsQueryCompleted.
    /// </summary>
    private DataGridVirtualizingQuery<IList<GroupNameCountPair>> CreateGroupsQuery(InternalGroupState state, bool force)
    {
      if(this.IsReadQueryCancelled)
        return null;

      ICollection<DataGridVirtualizingQuery<IList<GroupNameCountPair>>> queries = state.GetGroupsQueries;

      if(!force)
      {
        if(queries.Any(q => !q.CancelToken.IsCancellationRequested))
          return null;
      }

      TaskCompletionSource<IList<GroupNameCountPair>> promise = new TaskCompletionSource<IList<GroupNameCountPair>>();
      CancellationTokenSource cancelToken = new CancellationTokenSource();
      DataGridVirtualizingQuery<IList<GroupNameCountPair>> query =
        new DataGridVirtualizingQuery<IList<GroupNameCountPair>>(promise, cancelToken);
      IDataGridVirtualizingQueryStatus status = this.RegisterQueryStatus(false);

      queries.Add(query);

      promise.Task.ContinueWith(task =>
      {
        queries.Remove(query);

        if(status != null)
        {
          if(task.IsFaulted)
            status.Fail(task.Exception);
          else
            status.Complete();
        }

        try
        {
          if(!task.IsFaulted && !task.IsCanceled)
            this.OnGroupsQueryCompleted(state, task.Result);
        }
        finally
        {
          query.Dispose();

          if(status != null)
            status.Dispose();
        }
      }, m_taskScheduler);

      return query;
    }

    private Task CreateGetGroupsQueryTask(InternalGroupState state, DataGridVirtualizingQuery<IList<GroupNameCountPair>> query)
    {
      TaskCompletionSource<IList<GroupNameCountPair>> promise = query.Promise;
      CancellationToken token = query.CancelToken.Token;

      return new Task(() =>
      {
        if(!token.IsCancellationRequested && this.IsAlive(state))
        {
          if(this.IsReadWriteQueryDeferred)
          {
            Task task = this.CreateGetGroupsQueryTask(state, query);
            this.QueueQuery(task, false);
          }
          else
            this.QueryGroups(state.Group, promise, token);
        }
        else
          query.Abort();
      });
    }

    /// <summary>
    /// The duplicate check is per page: another page of the same group may have its own items query
    /// in flight at the same time.
    /// </summary>
    private DataGridVirtualizingItemsQuery CreateItemsQuery(LeafGroupState state, VirtualPage page, bool force)
    {
      if(this.IsReadQueryCancelled)
        return null;

      ICollection<DataGridVirtualizingItemsQuery> queries = state.GetItemsQueries;

      if(!force && queries.Any(q => object.ReferenceEquals(q.Page, page) && !q.CancelToken.IsCancellationRequested))
        return null;

      TaskCompletionSource<IList<object>> promise = new TaskCompletionSource<IList<object>>();
      CancellationTokenSource cancelToken = new CancellationTokenSource();
      DataGridVirtualizingItemsQuery query = new DataGridVirtualizingItemsQuery(page, promise, cancelToken);
      IDataGridVirtualizingQueryStatus status = this.RegisterQueryStatus(false);

      queries.Add(query);

      promise.Task.ContinueWith(task =>
      {
        queries.Remove(query);

        if(status != null)
        {
          if(task.IsFaulted)
            status.Fail(task.Exception);
          else
            status.Complete();
        }

        try
        {
          if(!task.IsFaulted && !task.IsCanceled)
            this.OnItemsQueryCompleted(state, page, task.Result);
        }
        finally
        {
          query.Dispose();

          if(status != null)
            status.Dispose();
        }
      }, m_taskScheduler);

      return query;
    }

    private Task CreateGetItemsQueryTask(LeafGroupState state, DataGridVirtualizingItemsQuery query)
    {
      VirtualPage page = query.Page;
      TaskCompletionSource<IList<object>> promise = query.Promise;
      CancellationToken token = query.CancelToken.Token;

      return new Task(() =>
      {
        if(!token.IsCancellationRequested && this.IsAlive(state))
        {
          if(this.IsReadWriteQueryDeferred)
          {
            Task task = this.CreateGetItemsQueryTask(state, query);
            this.QueueQuery(task, false);
          }
          else
            this.QueryItems(state.Group, page.StartIndex, page.Size, promise, token);
        }
        else
          query.Abort();
      });
    }

    /// <summary>
    /// Commits the dirty items of one page. Not gated by IsReadQueryCancelled, and items already
    /// inside a live commit query are left out, so each dirty item is in at most one pending commit
    /// of this group.
    /// </summary>
    private DataGridVirtualizingCommitItemsQuery CreateCommitItemsQuery(LeafGroupState state, VirtualPage page)
    {
      int offset;
      int length;

      // With the leaf state as reference the offset is local, and length is clipped to ItemCount.
      // A page at 200 sized 200 with ItemCount 350 gives length 150, so slots 150 to 199 are
      // skipped. Unknown ItemCount returns false and nothing is committed.
      if(!this.GetPageBounds(state, page, out offset, out length))
        return null;

      List<VirtualizedItemInfo> dirtyItems = new List<VirtualizedItemInfo>();

      for(int i = 0; i < length; i++)
      {
        VirtualizedItemInfo itemInfo = page[i].Data;
        if(itemInfo != null && itemInfo.IsDirty)
          dirtyItems.Add(itemInfo);
      }

      if(dirtyItems.Count <= 0)
        return null;

      HashSet<VirtualizedItemInfo> commitingItems = new HashSet<VirtualizedItemInfo>();

      ICollection<DataGridVirtualizingCommitItemsQuery> queries = state.GetCommitItemsQueries;
      foreach(DataGridVirtualizingCommitItemsQuery pendingQuery in queries.Where(q => !q.CancelToken.IsCancellationRequested))
      {
        foreach(VirtualizedItemInfo itemInfo in pendingQuery.Items)
        {
          commitingItems.Add(itemInfo);
        }
      }

      // Walking backward keeps RemoveAt from shifting entries that have not been checked yet.
      for(int i = dirtyItems.Count - 1; i >= 0; i--)
      {
        if(commitingItems.Contains(dirtyItems[i]))
          dirtyItems.RemoveAt(i);
      }

      if(dirtyItems.Count <= 0)
        return null;

      TaskCompletionSource<IList<VirtualizedItemInfo>> promise = new TaskCompletionSource<IList<VirtualizedItemInfo>>();
      CancellationTokenSource cancelToken = new CancellationTokenSource();
      DataGridVirtualizingCommitItemsQuery query = new DataGridVirtualizingCommitItemsQuery(dirtyItems,
        promise, cancelToken);
      IDataGridVirtualizingQueryStatus status = this.RegisterQueryStatus(true);

      queries.Add(query);

      // Raised after the query is registered so HasPendingCommit already reads true for listeners.
      this.RaiseHasPendingCommitChanged();

      promise.Task.ContinueWith(task =>
      {
        queries.Remove(query);

        if(status != null)
        {
          if(task.IsFaulted)
            status.Fail(task.Exception);
          else
            status.Complete();
        }

        try
        {
          if(!task.IsFaulted && !task.IsCanceled)
            this.OnCommitItemsQueryCompleted(state, task.Result);
        }
        finally
        {
          query.Dispose();

          if(status != null)
            status.Dispose();
        }

        // Raised after removal and disposal, outside the finally block, so listeners see
        // HasPendingCommit with this query gone.
        this.RaiseHasPendingCommitChanged();
      }, m_taskScheduler);

      return query;
    }

    private Task CreateCommitItemsQueryTask(IGroupState state, DataGridVirtualizingCommitItemsQuery query)
    {
      IList<VirtualizedItemInfo> items = query.Items;
      TaskCompletionSource<IList<VirtualizedItemInfo>> promise = query.Promise;
      CancellationToken token = query.CancelToken.Token;

      return new Task(() =>
      {
        if(!token.IsCancellationRequested && this.IsAlive(state))
        {
          if(this.IsReadWriteQueryDeferred)
          {
            Task task = this.CreateCommitItemsQueryTask(state, query);
            this.QueueQuery(task, false);
          }
          else
          {
            // The commit holds its own DeferReadWriteQueries scope while it runs; as long as that
            // scope is open, ExecuteQuery queues every other query and already-started tasks
            // requeue themselves.
            query.MakeExclusive(this.DeferReadWriteQueries());
            this.CommitItems(state.Group, items, promise, token);
          }
        }
        else
          query.Abort();
      });
    }

    private DataGridVirtualizingDistinctValuesQuery CreateDistinctValuesQuery(IGroupState state,
      ObservableHashList source, DataGridItemPropertyBase itemProperty)
    {
      if(this.IsReadQueryCancelled)
        return null;

      ICollection<DataGridVirtualizingDistinctValuesQuery> queries = state.GetDistinctValuesQueries;

      // A request is a duplicate only when it targets the same list object and the same property
      // object, compared by reference.
      if(state.GetDistinctValuesQueries.Any(q => object.ReferenceEquals(q.DistinctValues, source)
        && object.ReferenceEquals(q.ItemProperty, itemProperty) && !q.CancelToken.IsCancellationRequested))
      {
        return null;
      }

      TaskCompletionSource<ICollection<object>> promise = new TaskCompletionSource<ICollection<object>>();
      CancellationTokenSource cancelToken = new CancellationTokenSource();
      DataGridVirtualizingDistinctValuesQuery query =
        new DataGridVirtualizingDistinctValuesQuery(source, itemProperty, promise, cancelToken);
      IDataGridVirtualizingQueryStatus status = this.RegisterQueryStatus(false);

      queries.Add(query);

      promise.Task.ContinueWith(task =>
      {
        queries.Remove(query);
        if(status != null)
        {
          if(task.IsFaulted)
            status.Fail(task.Exception);
          else
            status.Complete();
        }
        try
        {
          if(!task.IsFaulted && !task.IsCanceled)
            this.OnDistinctValuesQueryCompleted(state, source, itemProperty, task.Result);
        }
        finally
        {
          query.Dispose();

          if(status != null)
            status.Dispose();
        }
      }, m_taskScheduler);

      return query;
    }

    private Task CreateGetDistinctValuesQueryTask(IGroupState state, DataGridVirtualizingDistinctValuesQuery query)
    {
      DataGridItemPropertyBase itemProperty = query.ItemProperty;
      TaskCompletionSource<ICollection<object>> promise = query.Promise;
      CancellationToken token = query.CancelToken.Token;

      return new Task(() =>
      {
        if(!token.IsCancellationRequested && this.IsAlive(state))
        {
          if(this.IsReadWriteQueryDeferred)
          {
            Task task = this.CreateGetDistinctValuesQueryTask(state, query);
            this.QueueQuery(task, false);
          }
          else
            this.QueryDistinctValues(state.Group, itemProperty, promise, token);
        }
        else
          query.Abort();
      });
    }

    /// <summary>
    /// Count of child groups, not of leaf items. When children are unknown a groups query is
    /// scheduled and Children is re-read; until the query completes this returns 0 and the
    /// completion raises Count and Reset.
    /// </summary>
    private int GetCount(InternalGroupState state)
    {
      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      if(children != null)
        return children.Count;

      this.ScheduleGetGroupsQuery(state, false);
      children = state.Children;
      return children == null ? 0 : children.Count;
    }

    /// <summary>
    /// The value comes from an item count query or from UpdateLeafCount summing known child counts;
    /// 0 is returned while both are pending.
    /// </summary>
    private int GetLeafCount(InternalGroupState state)
    {
      int? itemCount = state.ItemCount;
      if(itemCount != null)
        return itemCount.Value;

      this.ScheduleGetItemCountQuery(state, false);
      return state.ItemCount ?? 0;
    }

    /// <summary>
    /// Returns a loaded child group without scheduling any load; an unloaded child list makes every
    /// index throw ArgumentOutOfRangeException.
    /// </summary>
    private object GetItemAt(InternalGroupState state, int index)
    {
      if(index < 0)
        throw new ArgumentException("The value must be greater than or equal to zero.", "index");

      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      if(children == null || index >= children.Count)
        throw new ArgumentOutOfRangeException("index");

      return children[index];
    }

    /// <summary>
    /// Descends to the leaf group that owns the index when child counts allow it and realizes the
    /// item in its page. Otherwise it hands out a placeholder stored at the global index in
    /// m_floatingDataItems, to be placed later by UpdateFloatingItems.
    /// </summary>
    private Tuple<object, IDisposable> GetLeafItemAt(InternalGroupState state, int index, bool acquireLock)
    {
      if(state == null)
        throw new ArgumentNullException("state");

      if(index < 0)
        throw new ArgumentException("The value must be greater than or equal to zero.", "index");

      int? itemCount = state.ItemCount;
      if(itemCount != null && index >= itemCount.Value)
        throw new ArgumentOutOfRangeException("The index must be lesser than the number of items.", "index");

      int offset;
      LeafGroupState leafState =
        ((IGroupStateVisitable)state).GetDeepestGroupForItemIndex(this, index, out offset) as LeafGroupState;

      if(leafState != null)
        return this.CreateOrGetItemAt(leafState, offset, acquireLock);

      // The group's global start; -1 means the group is not reachable from the root through loaded
      // child lists.
      int groupOffset = this.GetOffset(null, state);

      if(groupOffset < 0)
        throw new InvalidOperationException();

      // For example, a group starting at global offset 1000 and index 5 use Area(1005, 1); looking
      // up existing entries first makes repeated reads return the same placeholder object.
      RSTree1D<VirtualizedItemInfo>.Area region = new RSTree1D<VirtualizedItemInfo>.Area(groupOffset + index, 1);
      VirtualizedItemInfo itemInfo = m_floatingDataItems.GetEntriesWithin(region)
        .Select(entry => entry.Item)
        .SingleOrDefault();

      if(itemInfo == null)
      {
        itemInfo = this.CreateItemInfo();
        m_floatingDataItems.Add(region, itemInfo);
      }

      this.ScheduleUpdateFloatingItems();

      return new Tuple<object, IDisposable>(itemInfo.DataItem, acquireLock ? itemInfo.AcquireLock() : null);
    }

    /// <summary>
    /// Only child group objects can match; anything else, or an unloaded child list, yields -1.
    /// </summary>
    private int GetIndexOf(InternalGroupState state, object item)
    {
      DataGridVirtualizingCollectionViewGroupBase group = item as DataGridVirtualizingCollectionViewGroupBase;
      if(group == null)
        return -1;

      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      return children == null ? -1 : children.IndexOf(group);
    }

    private int GetIndexOfLeaf(InternalGroupState state, object item)
    {
      // GetOffset with this state as reference gives the item's position inside this group, and -1
      // when the item is unknown, floating, or sits in a page of a group outside this subtree.
      VirtualizedItemInfo itemInfo = GetItemInfoFromItem(item);
      return this.GetOffset(state, itemInfo);
    }

    private bool IsContained(InternalGroupState state, object item)
    {
      return this.GetIndexOf(state, item) >= 0;
    }

    private bool IsLeafContained(InternalGroupState state, object item)
    {
      return this.GetIndexOfLeaf(state, item) >= 0;
    }

    /// <summary>
    /// Iterator body runs lazily, so m_version is captured on the first MoveNext, not when GetItems
    /// is called; any change while the caller holds an item throws on the next MoveNext.
    /// </summary>
    private IEnumerable<object> GetItems(InternalGroupState state)
    {
      int version = m_version;

      IEnumerable<object> children = state.Children;
      foreach(object item in children ?? Enumerable.Empty<object>())
      {
        yield return item;

        this.EnsureVersion(version);
      }
    }

    /// <summary>
    /// Yields nothing while the count or the child list is unknown, and stops after ItemCount items
    /// even if the children yield more.
    /// </summary>
    private IEnumerable<object> GetLeafItems(InternalGroupState state)
    {
      int remaining = state.ItemCount ?? 0;
      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;

      if(remaining <= 0)
        yield break;

      if(children == null)
        yield break;

      int version = m_version;

      foreach(DataGridVirtualizingCollectionViewGroupBase child in children)
      {
        foreach(object item in child.GetLeafItems())
        {
          yield return item;
          this.EnsureVersion(version);

          if(--remaining <= 0)
            yield break;
        }
      }
    }

    /// <summary>
    /// Visits every index through GetLeafItemAt, so it realizes pages or floating placeholders
    /// across the whole group and can schedule many items queries.
    /// </summary>
    private IEnumerable<object> GetAllLeafItems(InternalGroupState state)
    {
      int itemCount = state.ItemCount ?? 0;
      if(itemCount <= 0)
        yield break;

      int version = m_version;

      for(int i = 0; i < itemCount; i++)
      {
        yield return this.GetLeafItemAt(state, i, false).Item1;

        this.EnsureVersion(version);
      }
    }

    /// <summary>
    /// Subtracts each child's leaf count until the index falls inside one child, then recurses with
    /// the remainder. With child counts 3 and 5, index 6 skips the first (offset 3) and resolves to
    /// the second child with offset 3.
    /// </summary>
    private IGroupState GetDeepestGroupForItemIndex(InternalGroupState state, int index, out int offset)
    {
      if(state == null)
        throw new ArgumentNullException("state");

      if(index < 0)
        throw new ArgumentException("The value must be greater than or equal to zero.", "index");

      int? itemCount = state.ItemCount;
      if(itemCount != null && index >= itemCount.Value)
        throw new ArgumentOutOfRangeException("The index must be lesser than the number of items.", "index");

      offset = index;

      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      if(children != null)
      {
        foreach(DataGridVirtualizingCollectionViewGroupBase child in children)
        {
          IGroupState childState = this.GetGroupStateFromGroup(child);
          // Descent needs every preceding child's count; a missing state or unknown count stops
          // the walk and the group itself is returned.
          if(childState == null)
            break;

          if(childState.LeafCount == null)
            break;

          int childLeafCount = childState.LeafCount.Value;
          if(offset < childLeafCount)
            return childState.GetDeepestGroupForItemIndex(this, offset, out offset);

          offset -= childLeafCount;
        }

        // Reset so a caller that gets this group back receives an index relative to it, which also
        // covers indexes past the sum of known child counts.
        offset = index;
      }

      return state;
    }

    /// <summary>
    /// Delegates to each bound child group; children without a state are skipped, and an unloaded
    /// child list commits nothing.
    /// </summary>
    private void CommitAll(InternalGroupState state)
    {
      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      if(children == null)
        return;

      foreach(DataGridVirtualizingCollectionViewGroupBase group in children)
      {
        if(this.GetGroupStateFromGroup(group) == null)
          continue;

        group.CommitAll();
      }
    }

    /// <summary>
    /// Unforced refresh only re-queries groups whose count is known; the groups query itself is not
    /// forced, so it is skipped while one is live.
    /// </summary>
    private void Refresh(InternalGroupState state, bool forced)
    {
      if(!forced)
      {
        if(state.ItemCount == null)
          return;
      }

      this.ScheduleGetGroupsQuery(state, false);
    }

    /// <summary>
    /// Only this group uses the caller's forced flag; descendants are refreshed unforced, so leaf
    /// descendants reload pages without re-reading their count.
    /// </summary>
    private void RefreshAll(InternalGroupState state, bool forced)
    {
      this.Refresh(state, forced);

      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      if(children == null)
        return;

      foreach(DataGridVirtualizingCollectionViewGroupBase group in children)
      {
        IGroupState groupState = this.GetGroupStateFromGroup(group);
        if(groupState == null)
          continue;

        InternalGroupState internalGroupState = groupState as InternalGroupState;
        if(internalGroupState != null)
        {
          this.RefreshAll(internalGroupState, false);
          continue;
        }

        LeafGroupState leafGroupState = groupState as LeafGroupState;
        if(leafGroupState != null)
        {
          this.RefreshAll(leafGroupState, false);
          continue;
        }
      }
    }

    /// <summary>
    /// Removal returning false means the state is already gone, so a second call stops here. Child
    /// groups are then unbound, which destroys their states in turn.
    /// </summary>
    private void Destroy(InternalGroupState state)
    {
      if(!m_groupStates.Remove(state.Group))
        return;

      this.AbortQueries(state);

      IList<DataGridVirtualizingCollectionViewGroupBase> children = state.Children;
      if(children != null)
      {
        foreach(DataGridVirtualizingCollectionViewGroupBase group in children)
        {
          this.UnbindGroup(group);
        }
      }
    }

    /// <summary>
    /// Pages are released without committing; ToList snapshots Pages because ReleasePage removes
    /// entries from it during the loop.
    /// </summary>
    private void Destroy(LeafGroupState state)
    {
      if(!m_groupStates.Remove(state.Group))
        return;

      this.AbortQueries(state);

      foreach(var entry in state.Pages.ToList())
      {
        this.ReleasePage(entry.Item, false);
      }
    }

    /// <summary>
    /// For a leaf group the direct items are the leaf items, so both counts are the same value.
    /// </summary>
    private int GetCount(LeafGroupState state)
    {
      return this.GetLeafCount(state);
    }

    private int GetLeafCount(LeafGroupState state)
    {
      int? itemCount = state.ItemCount;
      if(itemCount != null)
        return itemCount.Value;

      this.ScheduleGetItemCountQuery(state, false);
      return state.ItemCount ?? 0;
    }

    private Tuple<object, IDisposable> GetItemAt(LeafGroupState state, int index, bool acquireLock)
    {
      return this.CreateOrGetItemAt(state, index, acquireLock);
    }

    private Tuple<object, IDisposable> GetLeafItemAt(LeafGroupState state, int index, bool acquireLock)
    {
      return this.GetItemAt(state, index, acquireLock);
    }

    /// <summary>
    /// Resolves the item through its page entry. If the computed index lies at or beyond the known
    /// count, the page holds stale slots past the end, so it is reloaded and -1 returned: a page at
    /// 200 with entry 30 gives 230, and ItemCount 220 yields -1.
    /// </summary>
    private int GetIndexOf(LeafGroupState state, object item)
    {
      VirtualizedItemInfo itemInfo = GetItemInfoFromItem(item);
      VirtualPageEntry pageEntry = this.GetPageEntryFromItemInfo(itemInfo);
      VirtualPage page = this.GetPageFromPageEntry(pageEntry);

      if(page != null && object.ReferenceEquals(state, this.GetGroupStateFromPage(page)))
      {
        int index = page.StartIndex + pageEntry.Index;
        int? itemCount = state.ItemCount;

        if(itemCount == null || index < itemCount.Value)
          return index;

        this.ScheduleGetItemsQuery(state, page, false);
      }

      return -1;
    }

    private int GetIndexOfLeaf(LeafGroupState state, object item)
    {
      return this.GetIndexOf(state, item);
    }

    private bool IsContained(LeafGroupState state, object item)
    {
      return this.GetIndexOf(state, item) >= 0;
    }

    private bool IsLeafContained(LeafGroupState state, object item)
    {
      return this.IsContained(state, item);
    }

    /// <summary>
    /// Yields only realized pages, in StartIndex order, and stops at ItemCount; gaps between pages
    /// are skipped, so yielded positions are not contiguous indexes. OrderBy buffers the pages on
    /// first MoveNext, so pages created by prefetch during the walk are not visited.
    /// </summary>
    private IEnumerable<object> GetItems(LeafGroupState state)
    {
      int itemCount = state.ItemCount ?? 0;
      RSTree1D<VirtualPage> pages = state.Pages;

      if(itemCount <= 0)
        yield break;

      if(pages.Count <= 0)
        yield break;

      foreach(VirtualPage page in pages
        .Select(entry => new { entryItem = entry.Item })
        .OrderBy(a => a.entryItem.StartIndex)
        .Select(a => a.entryItem))
      {
        // Captured per page, so changes are checked only between items of the same page.
        int version = m_version;

        for(int i = 0; i < page.Size; i++)
        {
          if(i + page.StartIndex >= itemCount)
            yield break;

          yield return this.CreateOrGetItemAt(page, i, false).Item1;

          this.EnsureVersion(version);
        }
      }
    }

    private IEnumerable<object> GetLeafItems(LeafGroupState state)
    {
      return this.GetItems(state);
    }

    /// <summary>
    /// Unlike GetItems, this visits every index and creates pages as needed, which schedules an
    /// items query for each new page.
    /// </summary>
    private IEnumerable<object> GetAllLeafItems(LeafGroupState state)
    {
      int itemCount = state.ItemCount ?? 0;
      if(itemCount <= 0)
        yield break;

      int version = m_version;

      for(int i = 0; i < itemCount; i++)
      {
        yield return this.GetLeafItemAt(state, i, false).Item1;

        this.EnsureVersion(version);
      }
    }

    /// <summary>
    /// A leaf group is always the deepest, so after the range checks the offset is the index
    /// itself.
    /// </summary>
    private IGroupState GetDeepestGroupForItemIndex(LeafGroupState state, int index, out int offset)
    {
      if(state == null)
        throw new ArgumentNullException("state");

      if(index < 0)
        throw new ArgumentException("The value must be greater than or equal to zero.", "index");

      int? itemCount = state.ItemCount;
      if(itemCount != null && index >= itemCount.Value)
        throw new ArgumentOutOfRangeException("The index must be lesser than the number of items.", "index");

      offset = index;
      return state;
    }

    private void CommitAll(LeafGroupState state)
    {
      // One commit query per realized page; the snapshot guards against Pages changing while the
      // queries are scheduled.
      foreach(VirtualPage page in state.Pages.Select(entry => entry.Item).ToList())
      {
        this.ScheduleCommitItemsQuery(state, page);
      }
    }

    private void Refresh(LeafGroupState state, bool forced)
    {
      // Page reloads are unforced, so pages with a live items query are skipped; only a forced
      // refresh also re-reads the count.
      foreach(VirtualPage page in state.Pages.Select(entry => entry.Item).ToList())
      {
        this.ScheduleGetItemsQuery(state, page, false);
      }

      if(forced)
        this.ScheduleGetItemCountQuery(state, false);
    }

    private void RefreshAll(LeafGroupState state, bool forced)
    {
      this.Refresh(state, forced);
    }

    /// <summary>
    /// Leaf items before this group inside reference, or globally when reference is null, by
    /// summing ItemCount of preceding siblings at each level. With root children A(10) and B(20),
    /// and B's children C(5) and D(7), D is at 10 + 5 = 15. Returns -1 when reference is not an
    /// ancestor or the group is missing from its parent's Children.
    /// </summary>
    private int GetOffset(IGroupState reference, IGroupState state)
    {
      if(state != null)
      {
        if(object.ReferenceEquals(state, reference))
          return 0;

        InternalGroupState parentState = (InternalGroupState)this.GetParentGroupState(state);

        if(reference == null && parentState == null)
          return 0;

        int parentGroupOffset = !object.ReferenceEquals(parentState, reference)
          ? this.GetOffset(reference, parentState) : 0;

        if(parentGroupOffset >= 0)
        {
          IList<DataGridVirtualizingCollectionViewGroupBase> parentChildren = parentState?.Children;
          if(parentChildren != null)
          {
            for(int i = 0; i < parentChildren.Count; i++)
            {
              DataGridVirtualizingCollectionViewGroupBase childGroup = parentChildren[i];
              if(object.ReferenceEquals(childGroup, state.Group))
                return parentGroupOffset;

              // Uses each sibling group's own ItemCount rather than its state's, so the result
              // depends on the group objects keeping their counts current.
              parentGroupOffset += childGroup.ItemCount;
            }
          }
        }
      }

      return -1;
    }

    /// <summary>
    /// Group offset plus StartIndex; -1 when the page is unregistered or its group offset cannot be
    /// computed.
    /// </summary>
    private int GetOffset(IGroupState reference, VirtualPage page)
    {
      LeafGroupState groupState = this.GetGroupStateFromPage(page);
      if(groupState == null)
        return -1;

      int pageGroupOffset = this.GetOffset(reference, groupState);
      if(pageGroupOffset < 0)
        return -1;

      return pageGroupOffset + page.StartIndex;
    }

    /// <summary>
    /// Page offset plus the entry's slot; a floating item has no location and so gives -1.
    /// </summary>
    private int GetOffset(IGroupState reference, VirtualizedItemInfo itemInfo)
    {
      if(itemInfo == null)
        return -1;

      VirtualPageEntry pageEntry = this.GetPageEntryFromItemInfo(itemInfo);
      VirtualPage page = this.GetPageFromPageEntry(pageEntry);

      int pageOffset = this.GetOffset(reference, page);
      if(pageOffset < 0)
        return -1;

      return pageOffset + pageEntry.Index;
    }

    /// <summary>
    /// Returns false when the page is unregistered, its group offset is -1, or its count is
    /// unknown. With reference null, a group at 300, a page at 200 sized 200 and ItemCount 250 give
    /// offset 500 and length 50; a count below StartIndex makes length negative and the result
    /// false.
    /// </summary>
    private bool GetPageBounds(IGroupState reference, VirtualPage page, out int offset, out int length)
    {
      offset = 0;
      length = 0;

      LeafGroupState groupState = this.GetGroupStateFromPage(page);
      if(groupState == null)
        return false;

      offset = this.GetOffset(reference, groupState);
      if(offset < 0)
        return false;

      int? itemCount = groupState.ItemCount;
      if(itemCount == null)
        return false;

      offset = offset + page.StartIndex;
      length = Math.Min(page.Size, itemCount.Value - page.StartIndex);

      return offset >= 0 && length >= 0;
    }

    /// <summary>
    /// Each Schedule method creates the query, wraps it in a cold task and runs it through
    /// ExecuteQuery as a first attempt; a null query means a duplicate exists or reads are
    /// cancelled.
    /// </summary>
    private void ScheduleGetItemCountQuery(IGroupState state, bool force)
    {
      DataGridVirtualizingQuery<int> query = this.CreateItemCountQuery(state, force);
      if(query == null)
        return;

      Task task = this.CreateGetItemCountQueryTask(state, query);
      this.ExecuteQuery(task, true);
    }

    private void ScheduleGetGroupsQuery(InternalGroupState state, bool force)
    {
      DataGridVirtualizingQuery<IList<GroupNameCountPair>> query = this.CreateGroupsQuery(state, force);
      if(query == null)
        return;

      Task task = this.CreateGetGroupsQueryTask(state, query);
      this.ExecuteQuery(task, true);
    }

    private void ScheduleGetItemsQuery(LeafGroupState state, VirtualPage page, bool force)
    {
      DataGridVirtualizingItemsQuery query = this.CreateItemsQuery(state, page, force);
      if(query == null)
        return;

      Task task = this.CreateGetItemsQueryTask(state, query);
      this.ExecuteQuery(task, true);
    }

    private void ScheduleGetDistinctValuesQuery(IGroupState state, ObservableHashList distinctValues,
      DataGridItemPropertyBase itemProperty)
    {
      DataGridVirtualizingDistinctValuesQuery query = this.CreateDistinctValuesQuery(state, distinctValues, itemProperty);
      if(query == null)
        return;

      Task task = this.CreateGetDistinctValuesQueryTask(state, query);
      this.ExecuteQuery(task, true);
    }

    private void ScheduleCommitItemsQuery(LeafGroupState state, VirtualPage page)
    {
      DataGridVirtualizingCommitItemsQuery query = this.CreateCommitItemsQuery(state, page);
      if(query == null)
        return;

      Task task = this.CreateCommitItemsQueryTask(state, query);
      this.ExecuteQuery(task, true);
    }

    /// <summary>
    /// Reads the current PageSize; pages created earlier keep the Size they were built with until
    /// MergeOrSplitPages rebuilds them.
    /// </summary>
    private int CalculatePageSize()
    {
      return m_pageSize;
    }

    /// <summary>
    /// Slot within an aligned page: index 437 with size 200 gives 37, and the page starts at 437 -
    /// 37 = 400.
    /// </summary>
    private int CalculateItemOffset(int index, int pageSize)
    {
      return index % pageSize;
    }

    private bool TryGetPage(LeafGroupState state, int index, out VirtualPage page)
    {
      // A one-wide area finds the page covering the index; pages created by CreateOrGetPageAt
      // start at multiples of the page size, so at most one page of a given size covers an index.
      RSTree1D<VirtualPage>.Area region = new RSTree1D<VirtualPage>.Area(index, 1);

      using(IEnumerator<RSTree<RSTree1D<VirtualPage>.Area, VirtualPage>.Entry> enumerator
        = state.Pages.GetEntriesWithin(region).GetEnumerator())
      {
        page = enumerator.MoveNext() ? enumerator.Current.Item : null;
      }

      return page != null;
    }

    /// <summary>
    /// The page is recorded in the group's Pages tree and in m_pages, which maps it back to its
    /// state; ReleasePage removes both entries together. Unlocked is subscribed so unlocking a page
    /// can trigger release.
    /// </summary>
    private VirtualPage CreatePage(LeafGroupState state, int startAt, int size)
    {
      RSTree1D<VirtualPage> pagesStorage = state.Pages;
      RSTree1D<VirtualPage>.Area region = new RSTree1D<VirtualPage>.Area(startAt, size);
      VirtualPage page = new VirtualPage(this, startAt, size);

      pagesStorage.Add(region, page);
      m_pages.Add(page, state);

      page.Unlocked += this.OnPageUnlocked;

      return page;
    }

    /// <summary>
    /// With commit set, a commit is scheduled first and the page is kept while any live commit
    /// query exists for its group, not only for this page; a later ReleasePages pass tries again.
    /// </summary>
    private void ReleasePage(VirtualPage page, bool commit)
    {
      LeafGroupState state;
      if(!m_pages.TryGetValue(page, out state))
        return;

      if(commit)
      {
        this.ScheduleCommitItemsQuery(state, page);

        if(state.GetCommitItemsQueries.Any(query => !query.CancelToken.IsCancellationRequested))
          return;
      }

      this.AbortQueries(state, page);
      page.Unlocked -= this.OnPageUnlocked;

      // Unregisters each slot's item from m_dataItems and clears the slot; slots already detached
      // hold null and are skipped by RemoveItem.
      for(int itemIndex = page.Size - 1; itemIndex >= 0; itemIndex--)
      {
        this.RemoveItem(page[itemIndex].Data);
      }

      RSTree1D<VirtualPage> pagesStorage = state.Pages;
      RSTree1D<VirtualPage>.Area region = new RSTree1D<VirtualPage>.Area(page.StartIndex, page.Size);
      pagesStorage.Remove(region, page);
      m_pages.Remove(page);
    }

    private void ReleasePages(IEnumerable<VirtualPage> pages, bool commit)
    {
      if(pages == null)
        return;

      foreach(VirtualPage page in pages)
      {
        this.ReleasePage(page, commit);
      }
    }

    /// <summary>
    /// Reuses the page covering the index or creates the aligned page for it: with size 200, index
    /// 437 creates the page at 400. A new page is forced to load because no query for it can exist
    /// yet.
    /// </summary>
    private VirtualPage CreateOrGetPageAt(LeafGroupState state, int index)
    {
      if(state == null)
        throw new ArgumentNullException("state");

      if(index < 0)
        throw new ArgumentException("The index must be greater than or equal to zero.", "index");

      int? itemCount = state.ItemCount;
      if(itemCount != null && index >= itemCount.Value)
        throw new ArgumentOutOfRangeException("The index must be lesser than the number of items.", "index");

      VirtualPage page;
      if(!this.TryGetPage(state, index, out page))
      {
        int pageSize = this.CalculatePageSize();
        int itemOffset = this.CalculateItemOffset(index, pageSize);
        int startIndex = index - itemOffset;

        page = this.CreatePage(state, startIndex, pageSize);

        // Merging before the query puts placeholders handed out earlier into the page's slots, so
        // UpdatePage upgrades those same objects instead of creating new ones.
        this.MergeFloatingItems(page);

        this.ScheduleGetItemsQuery(state, page, true);
        this.CheckReleasePagesConditions();
      }
      else
      {
        // On an existing page the realized slots win, so floating placeholders in its range are
        // dropped and unregistered.
        this.DropFloatingItems(page);
      }

      return page;
    }

    /// <summary>
    /// The slot uses the current page size, which matches the page because pages are aligned to it
    /// when created.
    /// </summary>
    private Tuple<object, IDisposable> CreateOrGetItemAt(LeafGroupState state, int index, bool acquireLock)
    {
      VirtualPage page = this.CreateOrGetPageAt(state, index);
      int pageSize = this.CalculatePageSize();
      int itemOffset = this.CalculateItemOffset(index, pageSize);

      return this.CreateOrGetItemAt(page, itemOffset, acquireLock);
    }

    private VirtualizedItemInfo CreateItemInfo()
    {
      // Each placeholder is a fresh EmptyDataItem, registered in m_dataItems so later lookups by
      // that object find its info.
      return this.CreateItemInfo(new EmptyDataItem());
    }

    private VirtualizedItemInfo CreateItemInfo(object dataItem)
    {
      VirtualizedItemInfo itemInfo = new VirtualizedItemInfo(dataItem);

      // Dictionary.Add throws if the object already has an info, so callers pass only objects
      // whose lookup found nothing or new placeholders.
      m_dataItems.Add(dataItem, itemInfo);

      return itemInfo;
    }

    /// <summary>
    /// Linking fills only an empty slot and does not clear the info's previous slot, which is why
    /// UpdatePage detaches first; passing null detaches the info and empties its current slot.
    /// </summary>
    private void SetItemInfoLocation(VirtualizedItemInfo itemInfo, VirtualPageEntry pageEntry)
    {
      if(pageEntry != null)
      {
        if(pageEntry.Data == null)
        {
          pageEntry.Data = itemInfo;
          itemInfo.Location = pageEntry;
        }
      }
      else
      {
        if(itemInfo.Location != null)
        {
          itemInfo.Location.Data = null;
          itemInfo.Location = null;
        }
      }
    }

    /// <summary>
    /// Fills an empty slot with a placeholder, stamps the page's access time, which ReleasePages
    /// uses for ordering, and may prefetch a neighbouring page.
    /// </summary>
    private Tuple<object, IDisposable> CreateOrGetItemAt(VirtualPage page, int index, bool acquireLock)
    {
      VirtualPageEntry pageEntry = page[index];
      VirtualizedItemInfo itemInfo = pageEntry.Data;

      if(itemInfo == null)
      {
        itemInfo = this.CreateItemInfo();
        this.SetItemInfoLocation(itemInfo, pageEntry);
      }

      page.UpdateLastAccessed();
      this.SchedulePrefetchItems(page, index);

      return new Tuple<object, IDisposable>(itemInfo.DataItem, acquireLock ? itemInfo.AcquireLock() : null);
    }

    /// <summary>
    /// Null is ignored; otherwise the item is dropped from m_dataItems and detached from its slot.
    /// </summary>
    private void RemoveItem(VirtualizedItemInfo itemInfo)
    {
      if(itemInfo == null)
        return;

      object dataItem = itemInfo.DataItem;
      if(dataItem != null)
        m_dataItems.Remove(dataItem);

      SetItemInfoLocation(itemInfo, null);
    }

    /// <summary>
    /// Reads near either edge of a page realize the neighbouring page. A limit below 1, from ratio
    /// 0 or a tiny page, disables prefetch. CreateOrGetPageAt does not touch items, so prefetching
    /// never cascades.
    /// </summary>
    private void SchedulePrefetchItems(VirtualPage page, int index)
    {
      int pageSize = page.Size;
      double prefetchPageIndexLimit = Math.Min(1.0d, m_preemptivePageQueryRatio) * pageSize;
      if(prefetchPageIndexLimit < 1.0d)
        return;

      LeafGroupState state = this.GetGroupStateFromPage(page);
      if(state == null)
        return;

      bool prefetchPreviousPage = index < prefetchPageIndexLimit;
      bool prefetchNextPage = pageSize - index - 1 < prefetchPageIndexLimit;

      if(!prefetchPreviousPage && !prefetchNextPage)
        return;

      int offset = this.GetOffset(state, page);

      // An offset of 0 means the first page of the group; otherwise index offset - 1 lies in the
      // previous page.
      if(prefetchPreviousPage && offset > 0)
      {
        if(this.CanCreatePrefetchPage())
          this.CreateOrGetPageAt(state, offset - 1).UpdateLastPrefetched();
      }

      if(prefetchNextPage)
      {
        int? itemCount = state.ItemCount;
        // The next page is prefetched only when its first index is known to be within the group's
        // count.
        if(itemCount != null && offset + pageSize < itemCount.Value)
        {
          if(this.CanCreatePrefetchPage())
            this.CreateOrGetPageAt(state, offset + pageSize).UpdateLastPrefetched();
        }
      }
    }

    /// <summary>
    /// Cancels every kind of query for the group, including commits, unlike AbortReadQueries.
    /// </summary>
    private void AbortQueries(IGroupState state)
    {
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetItemCountQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetItemsQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetGroupsQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetDistinctValuesQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetCommitItemsQueries);
    }

    private void AbortQueries(IGroupState state, VirtualPage page)
    {
      // Only items queries are page-specific; other query kinds of the group are left running.
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetItemsQueries.Where(item => object.ReferenceEquals(item.Page, page)));
    }

    private void AbortQueries(IEnumerable<DataGridVirtualizingQuery> queries)
    {
      if(queries == null)
        return;

      // ToList snapshots the queries because aborting can lead to a query leaving the set being
      // enumerated.
      foreach(DataGridVirtualizingQuery query in queries.ToList())
      {
        query.Abort();
      }
    }

    private void AbortReadQueries(IGroupState state)
    {
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetItemCountQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetItemsQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetGroupsQueries);
      AbortQueries((IEnumerable<DataGridVirtualizingQuery>)state.GetDistinctValuesQueries);
    }

    private void AbortReadQueries()
    {
      foreach(IGroupState state in m_groupStates.Values)
      {
        this.AbortReadQueries(state);
      }
    }

    /// <summary>
    /// Rebuilds pages after a PageSize change: every realized item is parked in m_floatingDataItems
    /// at its global index, old pages are released without commit, and new pages at the current
    /// size are created over the span until no floating item is left in it.
    /// </summary>
    private void MergeOrSplitPages()
    {
      if(m_pages.Count <= 0)
        return;

      // Distinct leaf states are snapshotted because pages, and so m_pages, change while each
      // state is processed.
      foreach(LeafGroupState state in new HashSet<LeafGroupState>(m_pages.Values))
      {
        List<VirtualPage> pages = new List<VirtualPage>();
        int groupOffset = this.GetOffset(null, state);

        int floatFirstIndex = int.MaxValue;
        int floatLastIndex = int.MinValue;

        foreach(var entry in state.Pages)
        {
          VirtualPage page = entry.Item;
          pages.Add(page);

          floatFirstIndex = Math.Min(groupOffset + page.StartIndex, floatFirstIndex);
          // floatLastIndex is a global exclusive end (group offset + StartIndex + Size), so the span built below is one
          // item wider than the pages. For example, pages covering 0 to 399 give the area (0,
          // 401).
          floatLastIndex = Math.Max(groupOffset + page.StartIndex + page.Size, floatLastIndex);

          for(int i = 0; i < page.Size; i++)
          {
            VirtualizedItemInfo itemInfo = page[i].Data;
            if(itemInfo == null)
              continue;

            int itemOffset = this.GetOffset(null, itemInfo);
            RSTree1D<VirtualizedItemInfo>.Area region = new RSTree1D<VirtualizedItemInfo>.Area(itemOffset, 1);

            m_floatingDataItems.Add(region, itemInfo);

            // Detaching empties the slot, so ReleasePages below finds nothing to unregister and
            // the item keeps its m_dataItems entry and object identity for the new page.
            SetItemInfoLocation(itemInfo, null);
          }
        }

        if(pages.Count > 0)
        {
          this.ReleasePages(pages, false);

          RSTree1D<VirtualizedItemInfo>.Area totalRegion
            = new RSTree1D<VirtualizedItemInfo>.Area(floatFirstIndex, floatLastIndex - floatFirstIndex + 1);

          // Each pass creates or finds the page covering the first remaining floating item, and
          // merging or dropping within that page removes its items from m_floatingDataItems.
          while(m_floatingDataItems.Overlaps(totalRegion))
          {
            int patternIndex = m_floatingDataItems.GetEntriesWithin(totalRegion)
              .First()
              .Region.Index - groupOffset;

            this.CreateOrGetPageAt(state, patternIndex);
          }

          this.ScheduleUpdateFloatingItems();
        }
      }
    }

    /// <summary>
    /// Allowed under MaxPageCount; at or above it, allowed only while the unlocked pages number
    /// fewer than MaxPageCount.
    /// </summary>
    private bool CanCreatePrefetchPage()
    {
      int maxPageCount = this.MaxPageCount;

      if(m_pages.Count < maxPageCount)
        return true;

      return m_pages.Where(entry => !entry.Key.IsLocked).Count() < maxPageCount;
    }

    private void CheckReleasePagesConditions()
    {
      if(m_pages.Count <= this.MaxPageCount)
        return;

      this.ScheduleReleasePages();
    }

    private void ScheduleReleasePages()
    {
      if(m_releasePagesOperation != null)
        return;

      // Loaded priority defers the release until after pending layout work on the dispatcher; the
      // stored operation coalesces repeated requests.
      m_releasePagesOperation = this.Dispatcher.BeginInvoke(new Action(this.ReleasePages),
        DispatcherPriority.Loaded);
    }

    private void ReleasePages()
    {
      if(m_releasePagesOperation == null)
        return;

      // Cleared before releasing so a request raised during the release can queue a new pass.
      m_releasePagesOperation = null;

      int diff = m_pages.Count - this.MaxPageCount;

      if(diff <= 0)
        return;

      // Releases the excess count of unlocked pages with the oldest recency, the later of
      // LastAccessed and LastPrefetched; pages with neither sort first. With MaxPageCount 5 and 7
      // pages, the 2 oldest unlocked pages are released with commit; locked pages and pages held
      // by a pending commit stay.
      foreach(VirtualPage page in m_pages.Keys.Where(p => !p.IsLocked)
        .OrderBy(p => p.LastAccessed.HasValue
          ? (p.LastPrefetched.HasValue
            ? (p.LastAccessed.Value >= p.LastPrefetched.Value ? p.LastAccessed.Value : p.LastPrefetched.Value)
              : p.LastAccessed.Value)
              : p.LastPrefetched.GetValueOrDefault(DateTime.MinValue))
        .Take(diff)
        .ToList())
      {
        this.ReleasePage(page, true);
      }
    }

    /// <summary>
    /// Ceiling of MaxRealizedItemCount over PageSize, at least 1: 1000 items at 200 per page give 5
    /// pages, and 1001 items give 6.
    /// </summary>
    private int MaxPageCount
    {
      get
      {
        int pageSize = Math.Max(this.PageSize, 1);
        return Math.Max((Math.Max(this.MaxRealizedItemCount, 1) + pageSize - 1) / pageSize, 1);
      }
    }

    private void RefreshPages(IEnumerable<VirtualPage> pages)
    {
      if(pages == null)
        return;

      foreach(VirtualPage page in pages)
      {
        this.RefreshPage(page);
      }
    }

    private void RefreshPage(VirtualPage page)
    {
      LeafGroupState state = this.GetGroupStateFromPage(page);
      if(state == null)
        return;

      // Forced, so the page reloads even if an items query for it is already live.
      this.ScheduleGetItemsQuery(state, page, true);
    }

    /// <summary>
    /// Recomputes an internal group's total as the sum of its children's leaf counts, then repeats
    /// for each parent up to the root. Any child without a state or count stops it and keeps the
    /// old total. Children with 10 and 20 items give 30.
    /// </summary>
    private void UpdateLeafCount(IGroupState state)
    {
      InternalGroupState innerState = state as InternalGroupState;
      if(innerState == null)
        return;

      IList<DataGridVirtualizingCollectionViewGroupBase> children = innerState.Children;
      if(children == null || children.Count <= 0)
        return;

      int count = 0;

      foreach(DataGridVirtualizingCollectionViewGroupBase child in children)
      {
        IGroupState childState = this.GetGroupStateFromGroup(child);
        if(childState == null)
          return;

        if(childState.LeafCount == null)
          return;

        count = count + childState.LeafCount.Value;
      }

      int? countOld = innerState.ItemCount;
      // An unchanged total raises nothing and stops the upward walk.
      if(countOld == count)
        return;

      innerState.ItemCount = count;
      this.IncrementVersion();

      IVirtualList list = this.GetListFromGroup(innerState.Group);
      if(list != null)
      {
        this.RaiseSourceListItemCountChanged(list);
        this.RaiseSourceListCollectionChanged(list,
          new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }

      this.UpdateLeafCount(this.GetParentGroupState(innerState));
    }

    /// <summary>
    /// Reconciles a page's slots with a fetched batch: each new item reuses its existing info when
    /// known, upgrades the slot's placeholder in place when possible, or gets a new info; displaced
    /// infos may be reused by later slots, and any left over are unregistered. The group's count is
    /// then adjusted from the batch length.
    /// </summary>
    private void UpdatePage(IVirtualList source, LeafGroupState state, VirtualPage page, IList<object> newItems)
    {
      // Whether the page content or the item count has changed.
      bool hasChanged = false;

      // Event details of modified data items.
      NotifyCollectionChangedEventArgs replacedItems = null;

      // Cache of data items which have changed their identities. Used to partly fix
      // issues with a grouping and sorting depending on reference equality.
      Dictionary<object, VirtualizedItemInfo> changedItems = new Dictionary<object, VirtualizedItemInfo>();

      for(int index = 0; index < page.Size; index++)
      {
        VirtualPageEntry pageEntry = page[index];
        VirtualizedItemInfo itemInfo = pageEntry.Data;

        if(index < newItems.Count)
        {
          object newItem = newItems[index];
          VirtualizedItemInfo newItemInfo = GetItemInfoFromItem(newItem);
          if(newItemInfo == null)
          {
            if(changedItems.TryGetValue(newItem, out newItemInfo))
            {
              changedItems.Remove(newItem);
            }
            else
            {
              newItemInfo = null;
            }
          }
          else
          {
            changedItems.Remove(newItem);
          }

          if(newItemInfo == null)
          {
            // Upgrading the placeholder keeps the info object and its lock, replaces the data item
            // and re-keys m_dataItems, and records a Replace at the item's local index.
            if(itemInfo != null && itemInfo.DataItem is EmptyDataItem)
            {
              object oldItem = itemInfo.DataItem;
              replacedItems = replacedItems.MergeWith(
                new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace,
                  newItem, oldItem, pageEntry.Index + page.StartIndex));

              itemInfo.ReplaceDataItem(newItem);
              newItemInfo = itemInfo;

              m_dataItems.Remove(oldItem);
              m_dataItems.Add(newItem, newItemInfo);

              hasChanged = true;
            }
            else
            {
              newItemInfo = this.CreateItemInfo(newItem);
            }
          }

          // The info is already in this slot, so nothing moves and the slot does not mark the page
          // changed.
          if(ReferenceEquals(GetPageEntryFromItemInfo(newItemInfo), pageEntry))
            continue;

          if(itemInfo != null)
          {
            // The displaced info is parked by its data item, so a later slot whose new item is
            // that same object can take it back.
            changedItems.Add(itemInfo.DataItem, itemInfo);
            SetItemInfoLocation(itemInfo, null);
          }

          // Detaching first clears the info's old slot, since linking alone would leave that slot
          // still pointing at it.
          SetItemInfoLocation(newItemInfo, null);
          SetItemInfoLocation(newItemInfo, pageEntry);
        }
        else
        {
          if(itemInfo == null)
            continue;

          // Slots past the end of the batch are emptied and their items unregistered.
          this.RemoveItem(itemInfo);
        }

        hasChanged = hasChanged || itemInfo != null;
      }

      if(changedItems.Count > 0)
      {
        foreach(VirtualizedItemInfo item in changedItems.Values)
        {
          this.RemoveItem(item);
        }

        hasChanged = true;
      }

      // The count implied if this page is the last one. A short batch under a larger known count
      // shrinks the count and drops later pages; an unknown count is set; a full batch past a
      // smaller known count grows it. A page at 400 returning 50 items against 1000 sets 450 and
      // releases unlocked pages from 600 on.
      int itemCount = page.StartIndex + newItems.Count;
      bool refreshTotalCount = false;

      if(newItems.Count < page.Size)
      {
        if(state.ItemCount != null)
        {
          if(itemCount < state.ItemCount.Value)
          {
            List<VirtualPage> deprecatedPages;
            int irrelevantPageIndex = page.StartIndex + page.Size;
            RSTree1D<VirtualPage> pages = state.Pages;
            // Length int.MaxValue - start - 1 makes the area end at int.MaxValue - 1, so start
            // plus length cannot overflow.
            RSTree1D<VirtualPage>.Area region =
              new RSTree1D<VirtualPage>.Area(irrelevantPageIndex, int.MaxValue - irrelevantPageIndex - 1);

            // Drop all following pages.
            deprecatedPages = pages.GetEntriesWithin(region)
              .Select(entry => new { entryItem = entry })
              .Where(a => !a.entryItem.Item.IsLocked)
              .Select(a => a.entryItem.Item)
              .ToList();

            this.ReleasePages(deprecatedPages, false);
            refreshTotalCount = true;
          }
        }
        else
        {
          refreshTotalCount = true;
        }
      }
      else if(state.ItemCount != null)
      {
        if(state.ItemCount.Value < itemCount)
        {
          // More potential items are about to show.
          refreshTotalCount = true;
        }
      }

      if(refreshTotalCount)
      {
        // The count is stored before notifications and the parent update so handlers and the
        // parent sum read the new value.
        state.ItemCount = itemCount;
        this.IncrementVersion();

        this.RaiseSourceListCountChanged(source);
        this.RaiseSourceListItemCountChanged(source);

        this.UpdateLeafCount(this.GetParentGroupState(state));

        hasChanged = true;
      }

      if(hasChanged)
      {
        // Replace events collected above are merged with a Reset and raised once for the page.
        replacedItems = replacedItems.MergeWith(
          new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        this.RaiseSourceListCollectionChanged(source, replacedItems);
      }
    }

    /// <summary>
    /// Finds fetched items that already sit in another page, evicts them from that page with a
    /// fresh placeholder and a Replace event per slot, and returns those pages so they can be
    /// reloaded. Evicted items are unregistered, so UpdatePage gives them a new info in the current
    /// page.
    /// </summary>
    private ICollection<VirtualPage> RemoveDuplicates(VirtualPage currentPage, IList<object> newItems)
    {
      Dictionary<VirtualPage, IList<VirtualizedItemInfo>> duplicates
        = new Dictionary<VirtualPage, IList<VirtualizedItemInfo>>();

      foreach(object newItem in newItems)
      {
        VirtualizedItemInfo itemInfo = this.GetItemInfoFromItem(newItem);
        VirtualPageEntry pageEntry = this.GetPageEntryFromItemInfo(itemInfo);
        VirtualPage page = this.GetPageFromPageEntry(pageEntry);

        if(page != null && !object.ReferenceEquals(page, currentPage))
        {
          IList<VirtualizedItemInfo> itemInfos;
          if(!duplicates.TryGetValue(page, out itemInfos))
          {
            itemInfos = new List<VirtualizedItemInfo>();
            duplicates.Add(page, itemInfos);
          }

          itemInfos.Add(itemInfo);
        }
      }

      // Events are grouped per affected page because each page may belong to a different group and
      // list.
      foreach(KeyValuePair<VirtualPage, IList<VirtualizedItemInfo>> entry in duplicates)
      {
        VirtualPage page = entry.Key;
        IList<VirtualizedItemInfo> infos = entry.Value;

        LeafGroupState state = this.GetGroupStateFromPage(page);
        DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
        IVirtualList list = this.GetListFromGroup(group);
        NotifyCollectionChangedEventArgs replacedItems = null;

        foreach(VirtualizedItemInfo info in infos)
        {
          VirtualPageEntry pageEntry = info.Location;
          object oldItem = info.DataItem;

          this.RemoveItem(info);
          VirtualizedItemInfo newInfo = this.CreateItemInfo();
          object newItem = newInfo.DataItem;

          this.SetItemInfoLocation(newInfo, pageEntry);

          if(list != null)
          {
            replacedItems = replacedItems.MergeWith(new NotifyCollectionChangedEventArgs(
              NotifyCollectionChangedAction.Replace, newItem, oldItem, pageEntry.Index + page.StartIndex));
          }
        }

        if(list != null && replacedItems != null)
        {
          this.RaiseSourceListCollectionChanged(list, replacedItems);
        }
      }

      return duplicates.Keys;
    }

    /// <summary>
    /// Once the group's count is known, creates pages for each floating item inside the group's
    /// global range so the pages absorb them; with an unknown count it only schedules the count
    /// query.
    /// </summary>
    private void MergeFloatingItems(LeafGroupState state)
    {
      int groupOffset = this.GetOffset(null, state);
      if(groupOffset < 0)
        return;

      if(state.ItemCount != null)
      {
        int groupLeafCount = state.ItemCount.Value;
        if(groupLeafCount <= 0)
          return;

        RSTree1D<VirtualizedItemInfo>.Area groupRegion =
          new RSTree1D<VirtualizedItemInfo>.Area(groupOffset, groupLeafCount);

        // Each CreateOrGetPageAt merges or drops the floating items inside its page, so every pass
        // removes at least the first item found.
        while(m_floatingDataItems.Overlaps(groupRegion))
        {
          int itemOffset = m_floatingDataItems.GetEntriesWithin(groupRegion)
            .First()
            .Region.Index - groupOffset;

          this.CreateOrGetPageAt(state, itemOffset);
        }
      }
      else
      {
        this.ScheduleGetItemCountQuery(state, false);
      }
    }

    /// <summary>
    /// Moves floating infos inside the page's bounds into empty slots; the remaining ones, whose
    /// slots were already filled, are dropped and unregistered.
    /// </summary>
    private void MergeFloatingItems(VirtualPage page)
    {
      LeafGroupState state = this.GetGroupStateFromPage(page);
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
      IVirtualList list = this.GetListFromGroup(group);

      if(list == null)
        return;

      int pageOffset;
      int pageLength;

      if(!this.GetPageBounds(null, page, out pageOffset, out pageLength))
        return;

      if(pageOffset < 0 || pageLength <= 0)
        return;

      List<RSTree<RSTree1D<VirtualizedItemInfo>.Area, VirtualizedItemInfo>.Entry> floatingItemEntries
        = m_floatingDataItems.GetEntriesWithin(new RSTree1D<VirtualizedItemInfo>.Area(pageOffset, pageLength)).ToList();

      if(floatingItemEntries.Count <= 0)
        return;

      foreach(RSTree<RSTree1D<VirtualizedItemInfo>.Area, VirtualizedItemInfo>.Entry itemEntry in floatingItemEntries)
      {
        // Floating areas are global while slots are page-local, so the page's global offset is
        // subtracted.
        int itemIndex = itemEntry.Region.Index - pageOffset;
        VirtualPageEntry pageEntry = page[itemIndex];

        if(pageEntry.Data == null)
        {
          this.m_floatingDataItems.Remove(itemEntry);
          SetItemInfoLocation(itemEntry.Item, pageEntry);
        }
      }

      this.DropFloatingItems(pageOffset, pageLength);
    }

    private void DropFloatingItems(VirtualPage page)
    {
      LeafGroupState state = this.GetGroupStateFromPage(page);
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
      IVirtualList list = this.GetListFromGroup(group);

      if(list == null)
        return;

      int pageOffset;
      int pageLength;

      if(!this.GetPageBounds(null, page, out pageOffset, out pageLength))
        return;

      if(pageOffset < 0 || pageLength <= 0)
        return;

      this.DropFloatingItems(pageOffset, pageLength);
    }

    /// <summary>
    /// The entries are snapshotted because they are removed from m_floatingDataItems during the
    /// loop; a negative length does nothing.
    /// </summary>
    private void DropFloatingItems(int startIndex, int length)
    {
      if(length < 0)
        return;

      foreach(RSTree<RSTree1D<VirtualizedItemInfo>.Area, VirtualizedItemInfo>.Entry entry
        in m_floatingDataItems.GetEntriesWithin(new RSTree1D<VirtualizedItemInfo>.Area(startIndex, length)).ToList())
      {
        this.RemoveItem(entry.Item);
        this.m_floatingDataItems.Remove(entry);
      }
    }

    private void ScheduleUpdateFloatingItems()
    {
      if(m_updateFloatingItemsOperation != null)
        return;

      if(m_floatingDataItems.Count <= 0)
        return;

      // Background priority runs the placement after higher-priority dispatcher work, and the
      // stored operation coalesces requests.
      m_updateFloatingItemsOperation = this.Dispatcher.BeginInvoke(new Action(this.UpdateFloatingItems),
        DispatcherPriority.Background);
    }

    /// <summary>
    /// Places floating placeholders: starting from an entry of m_floatingDataItems it finds the
    /// deepest known group for that global index, loads its child groups or merges into it, then
    /// jumps past that group's range to the next floating item. It stops when a group's leaf count
    /// is unknown or zero, or no floating item lies further on.
    /// </summary>
    private void UpdateFloatingItems()
    {
      if(m_updateFloatingItemsOperation == null)
        return;

      m_updateFloatingItemsOperation = null;

      if(m_floatingDataItems.Count <= 0)
        return;

      // Any bound group works as a starting point, because the climb below follows Parent links
      // through bound states up to the root.
      IGroupState state = this.GetGroupStateFromGroup(m_groupStates.Keys.FirstOrDefault());
      if(state == null)
        return;

      while(true)
      {
        IGroupState parentState = this.GetParentGroupState(state);
        if(parentState == null)
          break;

        state = parentState;
      }

      RSTree<RSTree1D<VirtualizedItemInfo>.Area, VirtualizedItemInfo>.Entry itemEntry = m_floatingDataItems.First();
      int index = itemEntry.Region.Index;
      int offset;
      IGroupState deepState = state.GetDeepestGroupForItemIndex(this, index, out offset);

      while(deepState != null)
      {
        InternalGroupState internalState = deepState as InternalGroupState;
        if(internalState != null)
        {
          this.ScheduleGetGroupsQuery(internalState, false);
        }
        else
        {
          this.MergeFloatingItems((LeafGroupState)deepState);
        }

        int deepLeafCount = deepState.LeafCount ?? 0;
        if(deepLeafCount <= 0)
          return;

        // The next search starts at the first global index after the current group's range.
        index = this.GetOffset(null, deepState) + deepLeafCount;
        RSTree1D<VirtualizedItemInfo>.Area remainingRegion =
          new RSTree1D<VirtualizedItemInfo>.Area(index, int.MaxValue - index - 1);

        if(!m_floatingDataItems.Overlaps(remainingRegion))
          return;

        deepState = null;

        foreach(RSTree<RSTree1D<VirtualizedItemInfo>.Area, VirtualizedItemInfo>.Entry newItemEntry
          in m_floatingDataItems.GetEntriesWithin(remainingRegion))
        {
          index = newItemEntry.Region.Index;
          // Uses the first floating entry in the remaining area as the next target.
          deepState = state.GetDeepestGroupForItemIndex(this, index, out offset);
          if(deepState != null)
            break;
        }
      }
    }

    private void ExecuteQuery(Task task, bool isFirstAttempt)
    {
      if(this.IsReadWriteQueryDeferred)
      {
        this.QueueQuery(task, isFirstAttempt);
        return;
      }

      // Started on the captured scheduler, so the task runs later on that context and not inline
      // here.
      task.Start(m_taskScheduler);
    }

    private void ExecuteDeferredQueries()
    {
      if(this.IsReadWriteQueryDeferred)
        return;

      // Drains the last queue first, then the first; each task goes through ExecuteQuery again
      // with isFirstAttempt false, so it is queued again if deferral resumed meanwhile.
      for(int i = m_deferredQueries.Length - 1; i >= 0; i--)
      {
        Queue<Task> queries = m_deferredQueries[i];
        while(queries.Count > 0)
        {
          this.ExecuteQuery(queries.Dequeue(), false);
        }
      }
    }

    /// <summary>
    /// A group is alive while it still maps to a list; UnbindGroup removes that mapping first.
    /// </summary>
    private bool IsAlive(IGroupState state)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);

      return this.GetListFromGroup(group) != null;
    }

    private DataGridVirtualizingCollectionViewGroupBase GetGroupFromList(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase result;

      if(source != null && m_groupMappings.TryGetKey(source, out result))
        return result;

      return null;
    }

    private IVirtualList GetListFromGroup(DataGridVirtualizingCollectionViewGroupBase source)
    {
      IVirtualList result;

      if(source != null && m_groupMappings.TryGetValue(source, out result))
        return result;

      return null;
    }

    private IGroupState GetGroupStateFromGroup(DataGridVirtualizingCollectionViewGroupBase source)
    {
      IGroupState result;

      if(source != null && m_groupStates.TryGetValue(source, out result))
        return result;

      return null;
    }

    /// <summary>
    /// Null at the root, or when the parent group has no registered state.
    /// </summary>
    private IGroupState GetParentGroupState(IGroupState source)
    {
      DataGridVirtualizingCollectionViewGroupBase parentGroup = this.GetGroupFromGroupState(source)?.Parent;

      return this.GetGroupStateFromGroup(parentGroup);
    }

    private VirtualizedItemInfo GetItemInfoFromItem(object source)
    {
      VirtualizedItemInfo result;

      // Lookup uses the data item's own Equals and GetHashCode, so two distinct objects that
      // compare equal share one info.
      if(source != null && m_dataItems.TryGetValue(source, out result))
        return result;

      return null;
    }

    private VirtualPageEntry GetPageEntryFromItemInfo(VirtualizedItemInfo source)
    {
      return source?.Location;
    }

    private VirtualPage GetPageFromPageEntry(VirtualPageEntry source)
    {
      return source?.Owner;
    }

    private LeafGroupState GetGroupStateFromPage(VirtualPage source)
    {
      LeafGroupState result;
      if(source != null && m_pages.TryGetValue(source, out result))
        return result;

      return null;
    }

    private DataGridVirtualizingCollectionViewGroupBase GetGroupFromGroupState(IGroupState source)
    {
      return source?.Group;
    }

    private void IncrementVersion()
    {
      ++m_version;
    }

    /// <summary>
    /// Uses the message of the standard collection-modified exception, so enumerators over this
    /// source fail like framework enumerators when the data changes underneath.
    /// </summary>
    private void EnsureVersion(int version)
    {
      if(version != m_version)
        throw new InvalidOperationException("Collection was modified; enumeration operation may not execute.");
    }

    private void RaiseSourceListCountChanged(IVirtualList source)
    {
      if(source != null)
        source.NotifyPropertyChanged(new PropertyChangedEventArgs("Count"));
    }

    private void RaiseSourceListItemCountChanged(IVirtualList source)
    {
      if(source != null)
        source.NotifyPropertyChanged(new PropertyChangedEventArgs("ItemCount"));
    }

    private void RaiseSourceListCollectionChanged(IVirtualList source, NotifyCollectionChangedEventArgs e)
    {
      // A null argument raises nothing at all, not even the indexer change.
      if(e == null)
        return;

      if(source != null)
        source.NotifyPropertyChanged(new PropertyChangedEventArgs("Item[]"));

      if(source != null)
        source.NotifyCollectionChanged(e);
    }

    /// <summary>
    /// Negative counts become 0, and an unchanged count raises nothing. For the root group,
    /// floating placeholders at or past the new count are discarded. Count is not raised because an
    /// internal group's Count is its number of child groups.
    /// </summary>
    private void OnItemCountQueryCompleted(InternalGroupState state, int itemCount)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
      IVirtualList list = this.GetListFromGroup(group);

      if(list == null)
        return;

      itemCount = Math.Max(itemCount, 0);

      int? itemCountOld = state.ItemCount;
      if(itemCountOld == itemCount)
        return;

      state.ItemCount = itemCount;

      if(state.Group.Parent == null)
        this.DropFloatingItems(itemCount, int.MaxValue - itemCount);

      this.IncrementVersion();

      this.RaiseSourceListItemCountChanged(list);
      this.RaiseSourceListCollectionChanged(list,
        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

      this.ScheduleUpdateFloatingItems();
    }

    /// <summary>
    /// Replaces the child list when Diff finds any addition, removal or exchange, unbinding removed
    /// children, then copies each reported per-group count into the matching child's state and
    /// finally recomputes this group's total.
    /// </summary>
    private void OnGroupsQueryCompleted(InternalGroupState state, IList<GroupNameCountPair> items)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
      IVirtualList list = this.GetListFromGroup(group);

      if(list == null)
        return;

      // Get results.
      IList<GroupNameCountPair> results = items ?? new GroupNameCountPair[0];
      IList<DataGridVirtualizingCollectionViewGroupBase> oldChildren = state.Children ?? new DataGridVirtualizingCollectionViewGroupBase[0];
      IList<DataGridVirtualizingCollectionViewGroupBase> newChildren = this.CreateGroups(group, results) ?? new DataGridVirtualizingCollectionViewGroupBase[0];

      // Compute old vs. new groups differences.
      HashSet<DataGridVirtualizingCollectionViewGroupBase> added = new HashSet<DataGridVirtualizingCollectionViewGroupBase>();
      HashSet<DataGridVirtualizingCollectionViewGroupBase> removed = new HashSet<DataGridVirtualizingCollectionViewGroupBase>();
      HashSet<DataGridVirtualizingCollectionViewGroupBase> exchanged = new HashSet<DataGridVirtualizingCollectionViewGroupBase>();
      oldChildren.Diff(newChildren, added, removed, exchanged);

      // Children kept across both lists retain their states and pages; only removed ones are
      // unbound, which destroys their states recursively.
      if(added.Count > 0 || removed.Count > 0 || exchanged.Count > 0)
      {
        foreach(DataGridVirtualizingCollectionViewGroupBase removedGroup in removed)
        {
          this.UnbindGroup(removedGroup);
        }

        state.Children = newChildren;
        this.IncrementVersion();

        if(oldChildren.Count != newChildren.Count)
          this.RaiseSourceListCountChanged(list);

        this.RaiseSourceListCollectionChanged(list,
          new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }

      // ToDictionary throws if two bound children share a name, or both have a null name.
      var nameToStateLookup = newChildren
        .Select(childGroup => new { childGroup, childState = this.GetGroupStateFromGroup(childGroup) as CollectionViewGroupState })
        .Where(a => a.childState != null)
        .Select(a => a.childState)
        .ToDictionary(childState => childState.Group.Name ?? VirtualPageManager.NullGroupName);

      foreach(GroupNameCountPair pair in results.Cast<GroupNameCountPair>())
      {
        CollectionViewGroupState childState;
        if(!nameToStateLookup.TryGetValue(pair.Name ?? VirtualPageManager.NullGroupName, out childState))
          continue;

        // Negative reported counts become 0; a child whose count is unchanged raises nothing.
        int itemCount = Math.Max(pair.ItemCount, 0);
        int? itemCountOld = childState.ItemCount;

        if(itemCountOld == itemCount)
          continue;

        childState.ItemCount = itemCount;

        IVirtualList childList = this.GetListFromGroup(childState.Group);
        if(childList == null)
          continue;

        this.IncrementVersion();

        this.RaiseSourceListItemCountChanged(childList);
        this.RaiseSourceListCollectionChanged(childList,
          new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
      }

      // The group's own total, then its parents' totals, are updated after every child count is known.
      this.UpdateLeafCount(state);

      this.ScheduleUpdateFloatingItems();
    }

    /// <summary>
    /// Unlike the internal case, Count is raised because a leaf group's Count equals its item
    /// count, and the parents' sums are recomputed.
    /// </summary>
    private void OnItemCountQueryCompleted(LeafGroupState state, int itemCount)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
      IVirtualList list = this.GetListFromGroup(group);

      if(list == null)
        return;

      itemCount = Math.Max(itemCount, 0);

      int? itemCountOld = state.ItemCount;
      if(itemCountOld == itemCount)
        return;

      state.ItemCount = itemCount;

      if(state.Group.Parent == null)
        this.DropFloatingItems(itemCount, int.MaxValue - itemCount);

      this.IncrementVersion();

      this.RaiseSourceListCountChanged(list);
      this.RaiseSourceListItemCountChanged(list);
      this.RaiseSourceListCollectionChanged(list,
        new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));

      this.UpdateLeafCount(this.GetParentGroupState(state));

      this.ScheduleUpdateFloatingItems();
    }

    /// <summary>
    /// Order matters: placeholders are merged first so UpdatePage can upgrade them, items already
    /// held by other pages are evicted before the page is filled, and those pages are reloaded
    /// afterwards.
    /// </summary>
    private void OnItemsQueryCompleted(LeafGroupState state, VirtualPage page, IList<object> items)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromGroupState(state);
      IVirtualList list = this.GetListFromGroup(group);

      if(list == null)
        return;

      IList<object> results = items ?? new object[0];

      this.MergeFloatingItems(page);
      ICollection<VirtualPage> duplicates = this.RemoveDuplicates(page, results);
      this.UpdatePage(list, state, page, results);
      this.RefreshPages(duplicates);

      this.ScheduleUpdateFloatingItems();
    }

    /// <summary>
    /// Clears OldValues on every returned item that had them; pages holding such items are reloaded
    /// only while the group is still bound. Items without OldValues are skipped entirely.
    /// </summary>
    private void OnCommitItemsQueryCompleted(LeafGroupState state, IList<VirtualizedItemInfo> items)
    {
      DataGridVirtualizingCollectionViewGroupBase group = state.Group;
      bool refreshGroupUI = this.GetListFromGroup(group) != null;
      HashSet<VirtualPage> pagesToRefresh = new HashSet<VirtualPage>();

      foreach(VirtualizedItemInfo itemInfo in items)
      {
        if(itemInfo.OldValues == null)
          continue;

        itemInfo.OldValues = null;

        if(!refreshGroupUI)
          continue;

        VirtualPage owner = this.GetPageFromPageEntry(itemInfo.Location);
        if(owner != null)
        {
          pagesToRefresh.Add(owner);
        }
      }

      this.RefreshPages(pagesToRefresh);
    }

    /// <summary>
    /// A null result counts as empty. The comparer is DistinctValuesSortComparer, falling back to
    /// SortComparer, and the target list is updated inside its DeferINotifyCollectionChanged scope.
    /// </summary>
    private void OnDistinctValuesQueryCompleted(IGroupState state, ObservableHashList source,
      DataGridItemPropertyBase itemProperty, ICollection<object> distinctValues)
    {
      HashSet<object> distinctValuesSet = new HashSet<object>(distinctValues ?? new object[0]);

      IComparer comparer = itemProperty.DistinctValuesSortComparer ?? itemProperty.SortComparer;

      using(source.DeferINotifyCollectionChanged())
      {
        DataGridCollectionViewBase.RemoveUnusedDistinctValues(comparer, distinctValuesSet, source, null);
      }
    }

    /// <summary>
    /// Unlocking makes a page releasable again, so the page count is rechecked against
    /// MaxPageCount.
    /// </summary>
    private void OnPageUnlocked(object sender, EventArgs e)
    {
      this.CheckReleasePagesConditions();
    }

    /// <summary>
    /// Each IVirtualListSource member resolves list, group, then state; an unbound list gives 0,
    /// -1, false, null or an empty sequence, except the GetItemAt and GetLeafItemAt members, which
    /// throw InvalidOperationException.
    /// </summary>
    int IVirtualListSource.GetCount(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? 0 : state.GetCount(this);
    }

    int IVirtualListSource.GetLeafCount(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? 0 : state.GetLeafCount(this);
    }

    object IVirtualListSource.GetItemAt(IVirtualList source, int index)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state != null)

        return state.GetItemAt(this, index);

      throw new InvalidOperationException("The group does not exist.");
    }

    object IVirtualListSource.GetItemAt(IVirtualList source, int index, out IDisposable itemLock)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state != null)
        return state.GetItemAt(this, index, out itemLock);

      throw new InvalidOperationException("The group does not exist.");
    }

    object IVirtualListSource.GetLeafItemAt(IVirtualList source, int index)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state != null)

        return state.GetLeafItemAt(this, index);

      throw new InvalidOperationException("The group does not exist.");
    }

    object IVirtualListSource.GetLeafItemAt(IVirtualList source, int index, out IDisposable itemLock)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state != null)
        return state.GetLeafItemAt(this, index, out itemLock);

      throw new InvalidOperationException("The group does not exist.");
    }

    int IVirtualListSource.GetIndexOf(IVirtualList source, object item)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? -1 : state.GetIndexOf(this, item);
    }

    int IVirtualListSource.GetIndexOfLeaf(IVirtualList source, object item)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? -1 : state.GetIndexOfLeaf(this, item);
    }

    bool IVirtualListSource.Contains(IVirtualList source, object item)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state != null && state.IsContained(this, item);
    }

    bool IVirtualListSource.ContainsLeaf(IVirtualList source, object item)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state != null && state.IsLeafContained(this, item);
    }

    /// <summary>
    /// Returns an info only if the item's page belongs to this group or one of its descendants,
    /// found by climbing parent states from the page's group.
    /// </summary>
    IVirtualItemInfo IVirtualListSource.GetLeafItemInfo(IVirtualList source, object item)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state == null)
        return null;

      VirtualizedItemInfo itemInfo = GetItemInfoFromItem(item);
      VirtualPageEntry pageEntry = this.GetPageEntryFromItemInfo(itemInfo);
      VirtualPage page = this.GetPageFromPageEntry(pageEntry);

      IGroupState itemState = this.GetGroupStateFromPage(page);
      while(itemState != null)
      {
        if(object.ReferenceEquals(itemState, state))
          return new LeafItemInfo(this, itemInfo);

        itemState = this.GetParentGroupState(itemState);
      }

      return null;
    }

    int IVirtualListSource.GetStartIndexOf(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      // The group's global start position, -1 when unbound or unreachable from the root.
      return state == null ? - 1 : this.GetOffset(null, state);
    }

    IEnumerable<object> IVirtualListSource.GetItems(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? Enumerable.Empty<object>() : state.GetItems(this);
    }

    IEnumerable<object> IVirtualListSource.GetLeafItems(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? Enumerable.Empty<object>() : state.GetLeafItems(this);
    }

    IEnumerable<object> IVirtualListSource.GetAllLeafItems(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      return state == null ? Enumerable.Empty<object>() : state.GetAllLeafItems(this);
    }

    void IVirtualListSource.GetDistinctValues(IVirtualList source, ObservableHashList distinctValues,
      DataGridItemPropertyBase itemProperty)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      // Any null input makes the request a no-op.
      if(state == null || distinctValues == null || itemProperty == null)
        return;

      state.GetDistinctValues(this, distinctValues, itemProperty);
    }

    void IVirtualListSource.CommitAll(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state == null)
        return;

      state.CommitAll(this);
    }

    void IVirtualListSource.Refresh(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state == null)
        return;

      state.Refresh(this);
    }

    void IVirtualListSource.RefreshAll(IVirtualList source)
    {
      DataGridVirtualizingCollectionViewGroupBase group = this.GetGroupFromList(source);
      IGroupState state = this.GetGroupStateFromGroup(group);

      if(state == null)
        return;

      state.RefreshAll(this);
    }

    /// <summary>
    /// Defaults give MaxPageCount 5 and a prefetch zone of 50 slots at each page edge.
    /// </summary>
    private int m_pageSize = 200;
    private int m_maxRealizedItemCount = 1000;
    private double m_preemptivePageQueryRatio = 0.25d;

    /// <summary>
    /// Two-way map: list to group for IVirtualListSource calls, group to list for IsAlive and
    /// notifications.
    /// </summary>
    private readonly BiMap<DataGridVirtualizingCollectionViewGroupBase, IVirtualList> m_groupMappings
      = new BiMap<DataGridVirtualizingCollectionViewGroupBase, IVirtualList>();

    /// <summary>
    /// One state per bound group; removal here is the marker Destroy uses to run only once.
    /// </summary>
    private readonly Dictionary<DataGridVirtualizingCollectionViewGroupBase, IGroupState> m_groupStates
      = new Dictionary<DataGridVirtualizingCollectionViewGroupBase, IGroupState>();

    /// <summary>
    /// Every info handed out, keyed by its current data object, whether placeholder or real item.
    /// </summary>
    private readonly Dictionary<object, VirtualizedItemInfo> m_dataItems = new Dictionary<object, VirtualizedItemInfo>();

    /// <summary>
    /// Every realized page across all leaf groups; its Count is compared with MaxPageCount.
    /// </summary>
    private readonly Dictionary<VirtualPage, LeafGroupState> m_pages = new Dictionary<VirtualPage, LeafGroupState>();

    /// <summary>
    /// Placeholders not yet in a page, each keyed by a one-wide area at its global leaf index.
    /// </summary>
    private readonly RSTree1D<VirtualizedItemInfo> m_floatingDataItems = new RSTree1D<VirtualizedItemInfo>();

    /// <summary>
    /// Two queues of deferred tasks; ExecuteDeferredQueries drains index 1 before index 0.
    /// </summary>
    private readonly Queue<Task>[] m_deferredQueries = { new Queue<Task>(), new Queue<Task>() };
  }
}
