// Stand-in: the grid's collection views (items, item properties with their filter criteria, distinct values,
// auto-filter values, statistics) and the virtualizing view's queries. Plain: a ListCollectionView whose filter is
// every item property's FilterCriterion (joined by FilterCriteriaMode) and auto-filter values (AutoFilterMode);
// distinct values gathered from the items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Stats;

namespace Xceed.Wpf.DataGrid
{
  public abstract class DataGridCollectionViewBase : ListCollectionView
  {
    protected DataGridCollectionViewBase( IList list )
      : base( list )
    {
      this.ItemProperties = new DataGridItemPropertyCollection( this );
      this.DistinctValues = new DistinctValuesDictionary( this );
      this.Filter = this.PassesFilters;
    }

    public DataGridItemPropertyCollection ItemProperties { get; private set; }
    public DistinctValuesDictionary DistinctValues { get; private set; }
    public IDictionary<string, IList> AutoFilterValues { get; } = new Dictionary<string, IList>();

    public AutoFilterMode AutoFilterMode
    {
      get { return m_autoFilterMode; }
      set { m_autoFilterMode = value; this.Refresh(); }
    }

    public FilterCriteriaMode FilterCriteriaMode
    {
      get { return m_filterCriteriaMode; }
      set { m_filterCriteriaMode = value; this.Refresh(); }
    }

    // The list of values the auto-filter keeps for a field (made on first use).
    internal IList GetAutoFilterValues( string fieldName )
    {
      IList values;
      if( !this.AutoFilterValues.TryGetValue( fieldName, out values ) )
      {
        var observable = new ObservableCollection<object>();
        observable.CollectionChanged += ( s, e ) => this.Refresh();
        values = observable;
        this.AutoFilterValues.Add( fieldName, values );
      }

      return values;
    }

    internal void RefreshDistinctValuesForField( DataGridItemPropertyBase itemProperty )
    {
      if( itemProperty == null )
        return;

      var values = this.DistinctValues[ itemProperty.Name ].InnerObservableHashList;
      var set = new HashSet<object>( this.SourceCollection.Cast<object>().Select( item => itemProperty.GetValue( item ) ) );
      RemoveUnusedDistinctValues( itemProperty.DistinctValuesSortComparer ?? itemProperty.SortComparer, set, values, null );
    }

    // Makes values hold exactly the set's values, sorted with comparer.
    internal static void RemoveUnusedDistinctValues( IComparer comparer, HashSet<object> distinctValues, ObservableHashList values, object unused )
    {
      for( int i = values.Count - 1; i >= 0; i-- )
      {
        if( !distinctValues.Contains( values[ i ] ) )
          values.RemoveAt( i );
      }

      foreach( var value in distinctValues )
        values.Add( value );

      values.Sort( comparer );
    }

    // The items passing the filters, in the view's order.
    internal IEnumerable<object> GetSortedFilteredDataItems()
    {
      return this.Cast<object>().ToList();
    }

    private bool PassesFilters( object item )
    {
      var criteria = this.ItemProperties.Where( p => p.FilterCriterion != null ).ToList();
      if( criteria.Count > 0 && this.FilterCriteriaMode != FilterCriteriaMode.None )
      {
        Func<DataGridItemPropertyBase, bool> isMatch = p => p.FilterCriterion.IsMatch( p.GetValue( item ) );
        bool passes = ( this.FilterCriteriaMode == FilterCriteriaMode.And ) ? criteria.All( isMatch ) : criteria.Any( isMatch );
        if( !passes )
          return false;
      }

      if( this.AutoFilterMode != AutoFilterMode.None )
      {
        var filtered = this.AutoFilterValues.Where( pair => pair.Value.Count > 0 ).ToList();
        if( filtered.Count > 0 )
        {
          Func<KeyValuePair<string, IList>, bool> isMatch = pair =>
          {
            var property = this.ItemProperties[ pair.Key ];
            return ( property != null ) && pair.Value.Contains( property.GetValue( item ) );
          };

          return ( this.AutoFilterMode == AutoFilterMode.And ) ? filtered.All( isMatch ) : filtered.Any( isMatch );
        }
      }

      return true;
    }

    /// <summary>
    /// Auto-filtering here starts on (And). In the Xceed grid it defaults to None, so auto-filter
    /// values there filter nothing until the mode is set.
    /// </summary>
    private AutoFilterMode m_autoFilterMode = AutoFilterMode.And;
    private FilterCriteriaMode m_filterCriteriaMode = FilterCriteriaMode.And;
  }

  // A source declared in XAML: its view is a DataGridCollectionView over the source.
  public partial class DataGridCollectionViewSource
  {
    static DataGridCollectionViewSource()
    {
      CollectionViewTypeProperty.OverrideMetadata( typeof( DataGridCollectionViewSource ), new FrameworkPropertyMetadata( typeof( DataGridCollectionView ) ) );
    }
  }

  public sealed class DistinctValuesDictionary
  {
    internal DistinctValuesDictionary( DataGridCollectionViewBase collectionView )
    {
      m_collectionView = collectionView;
    }

    public ReadOnlyDistinctValues this[ string fieldName ]
    {
      get
      {
        ReadOnlyDistinctValues values;
        if( !m_values.TryGetValue( fieldName, out values ) )
        {
          values = new ReadOnlyDistinctValues( new ObservableHashList() );
          m_values.Add( fieldName, values );
        }

        return values;
      }
    }

    private readonly DataGridCollectionViewBase m_collectionView;
    private readonly Dictionary<string, ReadOnlyDistinctValues> m_values = new Dictionary<string, ReadOnlyDistinctValues>();
  }

  public sealed class ReadOnlyDistinctValues : ReadOnlyObservableCollection<object>
  {
    internal ReadOnlyDistinctValues( ObservableHashList list )
      : base( list )
    {
      this.InnerObservableHashList = list;
    }

    internal ObservableHashList InnerObservableHashList { get; private set; }
  }

  public class DataGridCollectionView : DataGridCollectionViewBase
  {
    // A view of items of itemType; item properties made from it when autoCreateItemProperties.
    public DataGridCollectionView( IEnumerable source, Type itemType, bool autoCreateItemProperties, bool autoCreateForeignKeyDescriptions )
      : base( source as IList ?? source.Cast<object>().ToList() )
    {
      this.ItemProperties.Add( new DataGridItemProperty( ".", itemType ?? typeof( object ) ) );

      if( autoCreateItemProperties && itemType != null )
      {
        foreach( PropertyDescriptor descriptor in TypeDescriptor.GetProperties( itemType ) )
          this.ItemProperties.Add( new DataGridItemProperty( descriptor.Name, descriptor ) );
      }
    }

    public DataGridCollectionView( IEnumerable source )
      : base( source as IList ?? source.Cast<object>().ToList() )
    {
      // A "." property stands for each item itself; one property per public property of the items.
      this.ItemProperties.Add( new DataGridItemProperty( ".", typeof( object ) ) );

      var first = this.SourceCollection.Cast<object>().FirstOrDefault();
      if( first != null )
      {
        foreach( PropertyDescriptor descriptor in TypeDescriptor.GetProperties( first ) )
          this.ItemProperties.Add( new DataGridItemProperty( descriptor.Name, descriptor.PropertyType ) );
      }
    }

    public StatFunctionCollection StatFunctions { get; } = new StatFunctionCollection();

    // The result of a statistic over the items passing the filters.
    public object GetStatFunctionResult( string resultPropertyName )
    {
      var function = this.StatFunctions[ resultPropertyName ];
      if( function == null )
        return null;

      return function.Calculate( this.GetSortedFilteredDataItems(), ( item, name ) =>
      {
        var property = this.ItemProperties[ name ];
        return ( property != null ) ? property.GetValue( item ) : null;
      } );
    }
  }

  public abstract class DataGridItemPropertyBase : INotifyPropertyChanged
  {
    public string Name { get; set; }
    public Type DataType { get; set; }
    public bool CalculateDistinctValues { get; set; } = true;
    public IComparer SortComparer { get; set; }
    public IComparer DistinctValuesSortComparer { get; set; }
    internal DataGridItemPropertyCollection ItemPropertiesInternal { get; set; }

    public FilterCriterion FilterCriterion
    {
      get
      {
        return m_filterCriterion;
      }
      set
      {
        if( m_filterCriterion == value )
          return;

        if( m_filterCriterion != null )
          m_filterCriterion.CriterionChanged -= this.OnCriterionChanged;

        m_filterCriterion = value;

        if( m_filterCriterion != null )
          m_filterCriterion.CriterionChanged += this.OnCriterionChanged;

        this.OnCriterionChanged( this, EventArgs.Empty );
        this.PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( "FilterCriterion" ) );
      }
    }

    public event EventHandler FilterCriterionChanged;
    public event PropertyChangedEventHandler PropertyChanged;

    // The item's value of this property ("." is the item itself).
    public virtual object GetValue( object item )
    {
      if( item == null || this.Name == "." )
        return item;

      var descriptor = TypeDescriptor.GetProperties( item )[ this.Name ];
      return ( descriptor != null ) ? descriptor.GetValue( item ) : null;
    }

    private void OnCriterionChanged( object sender, EventArgs e )
    {
      this.FilterCriterionChanged?.Invoke( this, EventArgs.Empty );
    }

    private FilterCriterion m_filterCriterion;
  }

  public class DataGridItemProperty : DataGridItemPropertyBase
  {
    public DataGridItemProperty()
    {
    }

    public DataGridItemProperty( string name, Type dataType )
    {
      this.Name = name;
      this.DataType = dataType;
    }

    // A property read through a property descriptor.
    public DataGridItemProperty( string name, PropertyDescriptor propertyDescriptor )
      : this( name, propertyDescriptor.PropertyType )
    {
      m_propertyDescriptor = propertyDescriptor;
    }

    public override object GetValue( object item )
    {
      return ( m_propertyDescriptor != null && item != null ) ? m_propertyDescriptor.GetValue( item ) : base.GetValue( item );
    }

    private readonly PropertyDescriptor m_propertyDescriptor;
  }

  public class DataGridItemPropertyCollection : ObservableCollection<DataGridItemPropertyBase>
  {
    public DataGridItemPropertyCollection()
    {
    }

    internal DataGridItemPropertyCollection( DataGridCollectionViewBase owner )
    {
      m_owner = owner;
    }

    public DataGridItemPropertyBase this[ string name ]
    {
      get
      {
        return this.FirstOrDefault( property => property.Name == name );
      }
    }

    // Changes made inside are announced (and filtered on) once, at the end.
    internal IDisposable DeferCollectionChanged()
    {
      m_deferCount++;
      return new Xceed.Utils.Wpf.ActionDisposable( () =>
      {
        if( --m_deferCount == 0 )
          this.OnCollectionChanged( new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
      } );
    }

    protected override void InsertItem( int index, DataGridItemPropertyBase item )
    {
      base.InsertItem( index, item );
      item.FilterCriterionChanged += this.OnFilterCriterionChanged;
    }

    protected override void RemoveItem( int index )
    {
      this[ index ].FilterCriterionChanged -= this.OnFilterCriterionChanged;
      base.RemoveItem( index );
    }

    protected override void OnCollectionChanged( NotifyCollectionChangedEventArgs e )
    {
      if( m_deferCount == 0 )
        base.OnCollectionChanged( e );
    }

    private void OnFilterCriterionChanged( object sender, EventArgs e )
    {
      if( m_owner != null && m_deferCount == 0 )
        m_owner.Refresh();
    }

    private readonly DataGridCollectionViewBase m_owner;
    private int m_deferCount;
  }

  public class DataGridDetailDescription
  {
    public StatFunctionCollection StatFunctions { get; } = new StatFunctionCollection();
    public DataGridItemPropertyCollection ItemProperties { get; } = new DataGridItemPropertyCollection();
    public IDictionary<string, IList> AutoFilterValues { get; } = new Dictionary<string, IList>();

    internal IList GetAutoFilterValues( string fieldName )
    {
      IList values;
      if( !this.AutoFilterValues.TryGetValue( fieldName, out values ) )
      {
        values = new ObservableCollection<object>();
        this.AutoFilterValues.Add( fieldName, values );
      }

      return values;
    }
  }

  public class GroupLevelDescription
  {
    public string FieldName { get; set; }
    public string ValueStringFormat { get; set; }
    public System.Globalization.CultureInfo ValueStringFormatCulture { get; set; }
  }

  public abstract class DataGridVirtualizingCollectionViewGroupBase : CollectionViewGroup
  {
    protected DataGridVirtualizingCollectionViewGroupBase( object name, DataGridVirtualizingCollectionViewGroupBase parent )
      : base( name )
    {
      this.Parent = parent;
    }

    public DataGridVirtualizingCollectionViewGroupBase Parent { get; private set; }

    // The group's value (its name) as a query's group path gives it.
    public object Value { get { return this.Name; } }

    internal abstract IEnumerable<object> GetLeafItems();

    internal abstract void CommitAll();
  }

  internal interface IDataGridVirtualizingCollectionViewGroupFactory
  {
  }

  internal interface IDataGridVirtualizingQueryStatus : IDisposable
  {
    void Complete();
    void Fail( Exception exception );
  }

  // A query a virtualized view sends to its source: answered through Promise, abandoned through CancelToken.
  public abstract class DataGridVirtualizingQuery : IDisposable
  {
    internal DataGridVirtualizingQuery( CancellationTokenSource cancelToken )
    {
      this.CancelToken = cancelToken;
    }

    internal CancellationTokenSource CancelToken { get; private set; }

    internal abstract void Abort();

    public void Dispose()
    {
      this.CancelToken.Dispose();
    }
  }

  public class DataGridVirtualizingQuery<T> : DataGridVirtualizingQuery
  {
    internal DataGridVirtualizingQuery( TaskCompletionSource<T> promise, CancellationTokenSource cancelToken )
      : base( cancelToken )
    {
      this.Promise = promise;
    }

    internal TaskCompletionSource<T> Promise { get; private set; }

    internal override void Abort()
    {
      if( !this.CancelToken.IsCancellationRequested )
        this.CancelToken.Cancel();

      this.Promise.TrySetCanceled();
    }
  }

  public class DataGridVirtualizingItemsQuery : DataGridVirtualizingQuery<IList<object>>
  {
    internal DataGridVirtualizingItemsQuery( VirtualPage page, TaskCompletionSource<IList<object>> promise, CancellationTokenSource cancelToken )
      : base( promise, cancelToken )
    {
      this.Page = page;
    }

    internal VirtualPage Page { get; private set; }
  }

  public class DataGridVirtualizingCommitItemsQuery : DataGridVirtualizingQuery<IList<VirtualizedItemInfo>>
  {
    internal DataGridVirtualizingCommitItemsQuery( IList<VirtualizedItemInfo> items, TaskCompletionSource<IList<VirtualizedItemInfo>> promise, CancellationTokenSource cancelToken )
      : base( promise, cancelToken )
    {
      this.Items = items;
    }

    internal IList<VirtualizedItemInfo> Items { get; private set; }

    // The commit holds its lock (no other read or write query runs) until it ends.
    internal void MakeExclusive( IDisposable exclusiveLock )
    {
      this.Promise.Task.ContinueWith( task => exclusiveLock.Dispose() );
    }
  }

  public class DataGridVirtualizingDistinctValuesQuery : DataGridVirtualizingQuery<ICollection<object>>
  {
    internal DataGridVirtualizingDistinctValuesQuery( ObservableHashList distinctValues, DataGridItemPropertyBase itemProperty, TaskCompletionSource<ICollection<object>> promise, CancellationTokenSource cancelToken )
      : base( promise, cancelToken )
    {
      this.DistinctValues = distinctValues;
      this.ItemProperty = itemProperty;
    }

    internal ObservableHashList DistinctValues { get; private set; }
    internal DataGridItemPropertyBase ItemProperty { get; private set; }
  }

  // A virtualized item: its data item, where it sits, and the values it had before an edit.
  public sealed class VirtualizedItemInfo : IVirtualItemInfo
  {
    internal VirtualizedItemInfo( object dataItem )
    {
      this.DataItem = dataItem;
    }

    public object DataItem { get; private set; }
    internal VirtualPageEntry Location { get; set; }
    internal VirtualizedItemValueCollection OldValues { get; set; }
    internal bool IsDirty { get { return this.OldValues != null; } }

    internal void ReplaceDataItem( object dataItem )
    {
      this.DataItem = dataItem;
    }

    internal IDisposable AcquireLock()
    {
      var entry = this.Location;
      return ( entry != null ) ? entry.AcquireLock() : new Xceed.Utils.Wpf.ActionDisposable( () => { } );
    }
  }

  public sealed class VirtualizedItemValueCollection : Dictionary<string, object>
  {
  }

  // The items of a context's view, read through the view's own members.
  internal sealed class CollectionViewWrapper : IEnumerable
  {
    public IEnumerator GetEnumerator() { return ( ( IEnumerable )m_view ).GetEnumerator(); }

    internal CollectionViewWrapper( CollectionView view )
    {
      m_view = view;
    }

    internal int Count { get { return m_view.Count; } }
    internal ReadOnlyObservableCollection<object> Groups { get { return m_view.Groups; } }
    internal object GetItemAt( int index ) { return m_view.GetItemAt( index ); }
    internal int IndexOf( object item ) { return m_view.IndexOf( item ); }

    private readonly CollectionView m_view;
  }

  internal abstract partial class VirtualPageManager
  {
    // Runs a query on the scheduler the manager was made with (its dispatcher's), as ExecuteQuery does.
    private void QueueQuery( Task task, bool urgent )
    {
      if( task.Status == TaskStatus.Created )
        task.Start( m_taskScheduler );
    }
  }
}
