// Stand-in (see Core.cs): Solribex's paged collections over an items provider, their filters and the models'
// controller (ModelInfo), over in-memory lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Solribex.Controller;
using Solribex.SOA.Search;

namespace Solribex.VirtualizingCollection
{
  /// <summary>A source of items that can be filtered, sorted and asked for a column's distinct values.</summary>
  public interface IItemsProviderBase : IEnumerable
  {
    IEnumerable Distinct( string propertyName, Type foreignType, Type unitType );

    Type ItemWrapperType { get; }
  }

  public interface IItemsProvider<T> : IItemsProviderBase, IEnumerable<T>
  {
    int FetchCount();

    Task<IEnumerable<T>> FetchRangeAsync( int startIndex, int count );
  }

  public interface IBaseItemsProvider
  {
    List<MatchCriteria> FilterCriteria { get; }

    List<MatchSort> SortDirection { get; }
  }

  /// <summary>
  /// Items provider over a list: the items that meet every filter criterion (criteria on one
  /// property are alternatives), sorted by the sort list.
  /// </summary>
  public class ItemsProvider<T> : IItemsProvider<T>, IBaseItemsProvider
  {
    protected List<T> _items = new List<T>();

    public ItemsProvider()
    {
      this.FilterCriteria = new List<MatchCriteria>();
      this.SortDirection = new List<MatchSort>();
    }

    public ItemsProvider( IEnumerable<T> items )
      : this()
    {
      this.Items = items.ToList();
    }

    public List<T> Items
    {
      get { return _items; }
      set { _items = value ?? new List<T>(); }
    }

    public List<MatchCriteria> FilterCriteria { get; private set; }

    public List<MatchSort> SortDirection { get; private set; }

    public virtual Type ItemWrapperType
    {
      get { return typeof( T ); }
    }

    protected virtual IEnumerable<T> Query()
    {
      IEnumerable<T> items = _items;
      foreach( var criteria in this.FilterCriteria.GroupBy( c => c.PropertyName ) )
      {
        var alternatives = criteria.ToList();
        items = items.Where( item => alternatives.Any( c => c.IsMatch( item ) ) );
      }

      IOrderedEnumerable<T> sorted = null;
      foreach( MatchSort sort in this.SortDirection )
      {
        Func<T, object> key = item => GetPropertyValue( item, sort.PropertyName );
        if( sorted == null )
          sorted = ( sort.SortOrder == SortOrder.Asc ) ? items.OrderBy( key ) : items.OrderByDescending( key );
        else
          sorted = ( sort.SortOrder == SortOrder.Asc ) ? sorted.ThenBy( key ) : sorted.ThenByDescending( key );
      }

      return ( sorted ?? items ).ToList();
    }

    public int FetchCount()
    {
      return this.Query().Count();
    }

    public Task<IEnumerable<T>> FetchRangeAsync( int startIndex, int count )
    {
      return Task.FromResult<IEnumerable<T>>( this.Query().Skip( startIndex ).Take( count ).ToList() );
    }

    /// <summary>The distinct values of the property, each with its text (an empty one as "&lt;Empty&gt;").</summary>
    public virtual IEnumerable Distinct( string propertyName, Type foreignType, Type unitType )
    {
      return _items.Select( item => GetPropertyValue( item, propertyName ) ).Distinct()
        .Select( value => Tuple.Create( value, ( value == null || value.ToString().Length == 0 ) ? "<Empty>" : value.ToString() ) ).ToList();
    }

    public IEnumerator<T> GetEnumerator()
    {
      return this.Query().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    internal static object GetPropertyValue( object item, string propertyName )
    {
      object value = item;
      foreach( string name in propertyName.Split( '.' ) )
      {
        if( value == null )
          return null;
        object model = ( value is IBaseItemWrapper ) ? ( ( IBaseItemWrapper )value ).ModelInstance : value;
        PropertyInfo property = model.GetType().GetProperty( name );
        value = ( property == null ) ? null : property.GetValue( model, null );
      }
      return value;
    }
  }

  public interface IVirtualizingCollection : IList, INotifyCollectionChanged
  {
    IItemsProviderBase ItemsProvider { get; }

    void Reload();
  }

  /// <summary>
  /// The provider's items, loaded a page at a time in the background (IsLoading while it runs);
  /// Reload fetches the count and the first page again and tells the listeners.
  /// </summary>
  public class AsyncVirtualizingCollection<T> : SpecializedNotifyPropertyChanged, IVirtualizingCollection, IList<T>
  {
    private readonly List<T> m_items = new List<T>();

    public AsyncVirtualizingCollection( IItemsProvider<T> itemsProvider )
    {
      this.ItemsProvider = itemsProvider;
      this.PageSize = 100;
      this.Reload();
    }

    public event NotifyCollectionChangedEventHandler CollectionChanged;

    public IItemsProvider<T> ItemsProvider { get; private set; }

    IItemsProviderBase IVirtualizingCollection.ItemsProvider
    {
      get { return this.ItemsProvider; }
    }

    public int PageSize { get; set; }

    public bool IsLoading { get; private set; }

    public async void Reload()
    {
      this.IsLoading = true;
      this.SetChanged( "IsLoading" );
      IEnumerable<T> page = await this.ItemsProvider.FetchRangeAsync( 0, Math.Max( this.PageSize, this.ItemsProvider.FetchCount() ) );
      m_items.Clear();
      m_items.AddRange( page );
      this.IsLoading = false;
      this.SetChanged( "IsLoading" );
      this.SetChanged( "Count" );
      if( this.CollectionChanged != null )
        this.CollectionChanged( this, new NotifyCollectionChangedEventArgs( NotifyCollectionChangedAction.Reset ) );
    }

    public int Count
    {
      get { return m_items.Count; }
    }

    public T this[ int index ]
    {
      get { return m_items[ index ]; }
      set { throw new NotSupportedException(); }
    }

    object IList.this[ int index ]
    {
      get { return m_items[ index ]; }
      set { throw new NotSupportedException(); }
    }

    public bool IsReadOnly { get { return true; } }

    public bool IsFixedSize { get { return false; } }

    public bool IsSynchronized { get { return false; } }

    public object SyncRoot { get { return m_items; } }

    public int IndexOf( T item ) { return m_items.IndexOf( item ); }

    public int IndexOf( object value ) { return ( ( IList )m_items ).IndexOf( value ); }

    public bool Contains( T item ) { return m_items.Contains( item ); }

    public bool Contains( object value ) { return ( ( IList )m_items ).Contains( value ); }

    public void CopyTo( T[] array, int arrayIndex ) { m_items.CopyTo( array, arrayIndex ); }

    public void CopyTo( Array array, int index ) { ( ( IList )m_items ).CopyTo( array, index ); }

    public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }

    IEnumerator IEnumerable.GetEnumerator() { return m_items.GetEnumerator(); }

    public void Add( T item ) { throw new NotSupportedException(); }

    public int Add( object value ) { throw new NotSupportedException(); }

    public void Insert( int index, T item ) { throw new NotSupportedException(); }

    public void Insert( int index, object value ) { throw new NotSupportedException(); }

    public bool Remove( T item ) { throw new NotSupportedException(); }

    public void Remove( object value ) { throw new NotSupportedException(); }

    public void RemoveAt( int index ) { throw new NotSupportedException(); }

    public void Clear() { throw new NotSupportedException(); }
  }

  /// <summary>The check-list filters of a grid, by column header, and the text typed for each.</summary>
  public class ModelsFilter
  {
    public ModelsFilter()
    {
      this.Filters = new Dictionary<string, List<CheckedListItem>>();
      this.FiltersText = new Dictionary<string, string>();
    }

    public Dictionary<string, List<CheckedListItem>> Filters { get; private set; }

    public Dictionary<string, string> FiltersText { get; private set; }

    public bool HasFilter()
    {
      return this.Filters.Values.Any( items => items.Any( item => item.IsChecked ) );
    }
  }

  /// <summary>One value of a column in a check-list filter.</summary>
  public class CheckedListItem : SpecializedNotifyPropertyChanged
  {
    private bool m_isChecked;

    public CheckedListItem( ModelInfo modelInfo, string columnHeader, object originalHeader, string filterHeader, bool isChecked )
    {
      this.ModelInfo = modelInfo;
      this.ColumnHeader = columnHeader;
      this.OriginalHeader = originalHeader;
      this.FilterHeader = filterHeader;
      m_isChecked = isChecked;
    }

    public ModelInfo ModelInfo { get; private set; }

    public string ColumnHeader { get; private set; }

    public object OriginalHeader { get; private set; }

    public string FilterHeader { get; private set; }

    public bool IsChecked
    {
      get
      {
        return m_isChecked;
      }
      set
      {
        if( m_isChecked == value )
          return;
        m_isChecked = value;
        this.SetChanged( "IsChecked" );
      }
    }
  }

  public class CheckedListItemEqualityComparer : IEqualityComparer<CheckedListItem>
  {
    public bool Equals( CheckedListItem x, CheckedListItem y )
    {
      if( x == null || y == null )
        return object.ReferenceEquals( x, y );
      return x.ColumnHeader == y.ColumnHeader && object.Equals( x.OriginalHeader, y.OriginalHeader ) && x.FilterHeader == y.FilterHeader;
    }

    public int GetHashCode( CheckedListItem obj )
    {
      return ( obj.ColumnHeader ?? string.Empty ).GetHashCode() ^ ( obj.FilterHeader ?? string.Empty ).GetHashCode();
    }
  }
}
