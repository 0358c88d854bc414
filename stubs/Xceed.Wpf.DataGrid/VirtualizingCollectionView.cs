// Stand-in: the virtualizing collection view and its source (data virtualization). Plain: the view lists a root
// VirtualList whose items 029's VirtualPageManager fetches a page at a time; the manager's concrete half raises the
// view's Query* events (item count, items, groups, commits, distinct values) and completes each query from their
// answer. Grouping is by the view's GroupDescriptions, one query per level.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid
{
  public partial class DataGridVirtualizingCollectionViewSource : DataGridVirtualizingCollectionViewSourceBase
  {
    public event EventHandler<QueryItemCountEventArgs> QueryItemCount;
    public event EventHandler<QueryItemsEventArgs> QueryItems;
    public event EventHandler<QueryGroupsEventArgs> QueryGroups;
    public event EventHandler<CommitItemsEventArgs> CommitItems;
    public event EventHandler<QueryDistinctValuesEventArgs> QueryDistinctValues;

    public int PageSize { get; set; } = 100;
    public int MaxRealizedItemCount { get; set; } = 1000;

    // The source's view (what a binding to it gets) is a virtualizing view raising its events through the source.
    public DataGridVirtualizingCollectionViewSource()
    {
      this.Source = this.VirtualizingView;
    }

    internal DataGridVirtualizingCollectionView CreateView()
    {
      var view = new DataGridVirtualizingCollectionView( this.PageSize, this.MaxRealizedItemCount );
      view.QueryItemCount += ( s, e ) => this.QueryItemCount?.Invoke( this, e );
      view.QueryItems += ( s, e ) => this.QueryItems?.Invoke( this, e );
      view.QueryGroups += ( s, e ) => this.QueryGroups?.Invoke( this, e );
      view.CommitItems += ( s, e ) => this.CommitItems?.Invoke( this, e );
      view.QueryDistinctValues += ( s, e ) => this.QueryDistinctValues?.Invoke( this, e );
      return view;
    }

    public DataGridVirtualizingCollectionView VirtualizingView
    {
      get
      {
        return m_view ?? ( m_view = this.CreateView() );
      }
    }

    private DataGridVirtualizingCollectionView m_view;
  }

  public class DataGridVirtualizingCollectionView : DataGridCollectionViewBase
  {
    public DataGridVirtualizingCollectionView()
      : this( 100, 1000 )
    {
    }

    public DataGridVirtualizingCollectionView( int pageSize, int maxRealizedItemCount )
      : this( new Holder( pageSize, maxRealizedItemCount ) )
    {
    }

    private DataGridVirtualizingCollectionView( Holder holder )
      : base( holder.RootList )
    {
      m_holder = holder;
      holder.Manager.View = this;
    }

    internal DataGridVirtualizingCollectionViewGroup RootGroup { get { return m_holder.RootGroup; } }

    public event EventHandler<QueryItemCountEventArgs> QueryItemCount;
    public event EventHandler<QueryItemsEventArgs> QueryItems;
    public event EventHandler<QueryGroupsEventArgs> QueryGroups;
    public event EventHandler<CommitItemsEventArgs> CommitItems;
    public event EventHandler<QueryDistinctValuesEventArgs> QueryDistinctValues;

    // Drops what was fetched: the count and the pages are asked for again.
    public override void Refresh()
    {
      if( m_holder != null )
      {
        ( ( IVirtualListSource )m_holder.Manager ).RefreshAll( m_holder.RootList );
      }

      base.Refresh();
    }

    internal void OnQueryItemCount( QueryItemCountEventArgs e ) { this.QueryItemCount?.Invoke( this, e ); }
    internal void OnQueryItems( QueryItemsEventArgs e ) { this.QueryItems?.Invoke( this, e ); }
    internal void OnQueryGroups( QueryGroupsEventArgs e ) { this.QueryGroups?.Invoke( this, e ); }
    internal void OnCommitItems( CommitItemsEventArgs e ) { this.CommitItems?.Invoke( this, e ); }
    internal void OnQueryDistinctValues( QueryDistinctValuesEventArgs e ) { this.QueryDistinctValues?.Invoke( this, e ); }

    // The manager, its root group and the root list, made before the base view (which lists the root list).
    private sealed class Holder
    {
      internal Holder( int pageSize, int maxRealizedItemCount )
      {
        this.Manager = new DataGridVirtualizingCollectionViewPageManager( Dispatcher.CurrentDispatcher ) { PageSize = pageSize, MaxRealizedItemCount = maxRealizedItemCount };
        this.RootGroup = new DataGridVirtualizingCollectionViewGroup( "Root", null, 0, this.Manager );
        this.RootList = this.RootGroup.VirtualItems;
      }

      internal DataGridVirtualizingCollectionViewPageManager Manager { get; private set; }
      internal DataGridVirtualizingCollectionViewGroup RootGroup { get; private set; }
      internal VirtualList RootList { get; private set; }
    }

    private readonly Holder m_holder;
  }

  // A group of a virtualizing view: its items are a VirtualList bound to the page manager.
  public sealed class DataGridVirtualizingCollectionViewGroup : DataGridVirtualizingCollectionViewGroupBase
  {
    internal DataGridVirtualizingCollectionViewGroup( object name, DataGridVirtualizingCollectionViewGroup parent, int level, DataGridVirtualizingCollectionViewPageManager manager )
      : base( name, parent )
    {
      this.Level = level;
      m_manager = manager;
      this.VirtualItems = new VirtualList( manager );
      manager.BindGroup( this, this.VirtualItems );
    }

    internal int Level { get; private set; }
    internal VirtualList VirtualItems { get; private set; }

    public override bool IsBottomLevel
    {
      get
      {
        var view = m_manager.View;
        return ( view == null ) || ( this.Level >= view.GroupDescriptions.Count );
      }
    }

    // The group names from the root down to this group.
    internal IList<DataGridVirtualizingCollectionViewGroup> GetGroupPath()
    {
      var path = new List<DataGridVirtualizingCollectionViewGroup>();
      for( var group = this; group != null && group.Parent != null; group = group.Parent as DataGridVirtualizingCollectionViewGroup )
        path.Insert( 0, group );

      return path;
    }

    internal override IEnumerable<object> GetLeafItems()
    {
      return ( ( IVirtualListSource )m_manager ).GetLeafItems( this.VirtualItems );
    }

    internal override void CommitAll()
    {
      ( ( IVirtualListSource )m_manager ).CommitAll( this.VirtualItems );
    }

    private readonly DataGridVirtualizingCollectionViewPageManager m_manager;
  }

  internal sealed class DataGridVirtualizingCollectionViewGroupFactory : IDataGridVirtualizingCollectionViewGroupFactory
  {
  }

  // The concrete page manager: each query raises the view's event and completes from its answer.
  internal sealed class DataGridVirtualizingCollectionViewPageManager : VirtualPageManager
  {
    internal DataGridVirtualizingCollectionViewPageManager( Dispatcher dispatcher )
      : base( dispatcher, new DataGridVirtualizingCollectionViewGroupFactory() )
    {
    }

    internal DataGridVirtualizingCollectionView View { get; set; }

    protected override IDataGridVirtualizingQueryStatus RegisterQueryStatus( bool isCommitting )
    {
      return new QueryStatus();
    }

    protected override IList<DataGridVirtualizingCollectionViewGroupBase> CreateGroups( DataGridVirtualizingCollectionViewGroupBase parent, IList<GroupNameCountPair> values )
    {
      var parentGroup = ( DataGridVirtualizingCollectionViewGroup )parent;
      var groups = new List<DataGridVirtualizingCollectionViewGroupBase>();
      foreach( var pair in values )
      {
        DataGridVirtualizingCollectionViewGroupBase group;
        if( !this.TryGetGroup( parent, pair.Name, out group ) )
          group = new DataGridVirtualizingCollectionViewGroup( pair.Name, parentGroup, parentGroup.Level + 1, this );

        groups.Add( group );
      }

      return groups;
    }

    protected override IList<object> CreateDataItems( DataGridVirtualizingCollectionViewGroupBase parent, IList<object> values )
    {
      return values;
    }

    protected override void QueryItemCount( DataGridVirtualizingCollectionViewGroupBase group, TaskCompletionSource<int> promise, CancellationToken cancelToken )
    {
      var e = new QueryItemCountEventArgs( this.View, ( DataGridVirtualizingCollectionViewGroup )group );
      this.View?.OnQueryItemCount( e );
      promise.TrySetResult( e.Count );
    }

    protected override void QueryItems( DataGridVirtualizingCollectionViewGroupBase group, int startAt, int length, TaskCompletionSource<IList<object>> promise, CancellationToken cancelToken )
    {
      var info = new AsyncQueryInfo( startAt, length, promise, cancelToken );
      this.View?.OnQueryItems( new QueryItemsEventArgs( this.View, ( DataGridVirtualizingCollectionViewGroup )group, info ) );
    }

    protected override void QueryGroups( DataGridVirtualizingCollectionViewGroupBase group, TaskCompletionSource<IList<GroupNameCountPair>> promise, CancellationToken cancelToken )
    {
      var e = new QueryGroupsEventArgs( this.View, ( DataGridVirtualizingCollectionViewGroup )group );
      this.View?.OnQueryGroups( e );
      promise.TrySetResult( e.ChildGroupNameCountPairs );
    }

    protected override void CommitItems( DataGridVirtualizingCollectionViewGroupBase group, IList<VirtualizedItemInfo> items, TaskCompletionSource<IList<VirtualizedItemInfo>> promise, CancellationToken cancelToken )
    {
      var e = new CommitItemsEventArgs( this.View, items );
      this.View?.OnCommitItems( e );
      // The commit ends with the same items as soon as the handlers return, even when none is
      // attached; in the library the handler ends it itself through the event's AsyncCommitInfo.
      promise.TrySetResult( items );
    }

    protected override void QueryDistinctValues( DataGridVirtualizingCollectionViewGroupBase group, DataGridItemPropertyBase itemProperty, TaskCompletionSource<ICollection<object>> promise, CancellationToken cancelToken )
    {
      var e = new QueryDistinctValuesEventArgs( this.View, itemProperty );
      this.View?.OnQueryDistinctValues( e );
      promise.TrySetResult( e.DistinctValues );
    }

    private sealed class QueryStatus : IDataGridVirtualizingQueryStatus
    {
      public void Complete() { }
      public void Fail( Exception exception ) { }
      public void Dispose() { }
    }
  }

  public class DataGridVirtualizingQueryEventArgs : EventArgs
  {
    internal DataGridVirtualizingQueryEventArgs( DataGridVirtualizingCollectionView collectionView, DataGridVirtualizingCollectionViewGroup group )
    {
      this.CollectionView = collectionView;
      this.GroupPath = ( group != null ) ? group.GetGroupPath().Cast<DataGridVirtualizingCollectionViewGroupBase>().ToList().AsReadOnly() : new List<DataGridVirtualizingCollectionViewGroupBase>().AsReadOnly();
    }

    public DataGridVirtualizingCollectionView CollectionView { get; private set; }

    // The groups from the top level down to the queried one (empty when ungrouped).
    public ReadOnlyCollection<DataGridVirtualizingCollectionViewGroupBase> GroupPath { get; private set; }
  }

  public class QueryItemCountEventArgs : DataGridVirtualizingQueryEventArgs
  {
    internal QueryItemCountEventArgs( DataGridVirtualizingCollectionView collectionView, DataGridVirtualizingCollectionViewGroup group ) : base( collectionView, group ) { }

    public int Count { get; set; }
  }

  public class QueryItemsEventArgs : DataGridVirtualizingQueryEventArgs
  {
    internal QueryItemsEventArgs( DataGridVirtualizingCollectionView collectionView, DataGridVirtualizingCollectionViewGroup group, AsyncQueryInfo asyncQueryInfo )
      : base( collectionView, group )
    {
      this.AsyncQueryInfo = asyncQueryInfo;
    }

    public AsyncQueryInfo AsyncQueryInfo { get; private set; }
  }

  public class QueryGroupsEventArgs : DataGridVirtualizingQueryEventArgs
  {
    internal QueryGroupsEventArgs( DataGridVirtualizingCollectionView collectionView, DataGridVirtualizingCollectionViewGroup group ) : base( collectionView, group ) { }

    public List<GroupNameCountPair> ChildGroupNameCountPairs { get; } = new List<GroupNameCountPair>();
  }

  public class CommitItemsEventArgs : EventArgs
  {
    internal CommitItemsEventArgs( DataGridVirtualizingCollectionView collectionView, IList<VirtualizedItemInfo> items )
    {
      this.CollectionView = collectionView;
      this.VirtualizedItemInfos = items;
    }

    public DataGridVirtualizingCollectionView CollectionView { get; private set; }
    public IList<VirtualizedItemInfo> VirtualizedItemInfos { get; private set; }
  }

  public class QueryDistinctValuesEventArgs : EventArgs
  {
    internal QueryDistinctValuesEventArgs( DataGridVirtualizingCollectionView collectionView, DataGridItemPropertyBase itemProperty )
    {
      this.CollectionView = collectionView;
      this.ItemProperty = itemProperty;
    }

    public DataGridVirtualizingCollectionView CollectionView { get; private set; }
    public DataGridItemPropertyBase ItemProperty { get; private set; }
    public List<object> DistinctValues { get; } = new List<object>();
  }

  // One page request: the items from StartIndex, RequestedItemCount of them; the handler answers with EndQuery
  // (from any thread) or gives up when ShouldAbort.
  public sealed class AsyncQueryInfo
  {
    internal AsyncQueryInfo( int startIndex, int requestedItemCount, TaskCompletionSource<IList<object>> promise, CancellationToken cancelToken )
    {
      this.StartIndex = startIndex;
      this.RequestedItemCount = requestedItemCount;
      m_promise = promise;
      m_cancelToken = cancelToken;
    }

    public int StartIndex { get; private set; }
    public int RequestedItemCount { get; private set; }
    public bool ShouldAbort { get { return m_cancelToken.IsCancellationRequested; } }

    public void EndQuery( object[] items )
    {
      m_promise.TrySetResult( items );
    }

    private readonly TaskCompletionSource<IList<object>> m_promise;
    private readonly CancellationToken m_cancelToken;
  }
}
