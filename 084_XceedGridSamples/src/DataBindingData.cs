using System;
using System.Collections;
using System.ComponentModel;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The musical period of a composer.
  /// </summary>
  public enum Period
  {
    Renaissance,
    Baroque,
    Classical,
    Romantic,
    Modern
  }

  /// <summary>
  /// The data the DataBinding demo binds in its five forms, and the description of each binding.
  /// </summary>
  public class Data
  {
    /// <summary>
    /// Plain public fields: unlike Composer, nothing here checks that the death year follows the
    /// birth year.
    /// </summary>
    public struct ComposerData
    {
      public ComposerData( string lastName, string firstName, Period period, int birthYear, int deathYear )
      {
        LastName = lastName;
        FirstName = firstName;
        Period = period;
        BirthYear = birthYear;
        DeathYear = deathYear;
      }

      public string LastName;
      public string FirstName;
      public Period Period;
      public int BirthYear;
      public int DeathYear;
    }

    /// <summary>
    /// readonly fixes only the array reference; the items can still be replaced or changed.
    /// </summary>
    public static readonly ComposerData[] Composers = new ComposerData[]
    {
      new ComposerData( "Palestrina", "Giovanni Pierluigi da", Period.Renaissance, 1525, 1594 ),
      new ComposerData( "Byrd", "William", Period.Renaissance, 1540, 1623 ),
      new ComposerData( "Monteverdi", "Claudio", Period.Baroque, 1567, 1643 ),
      new ComposerData( "Purcell", "Henry", Period.Baroque, 1659, 1695 ),
      new ComposerData( "Vivaldi", "Antonio", Period.Baroque, 1678, 1741 ),
      new ComposerData( "Bach", "Johann Sebastian", Period.Baroque, 1685, 1750 ),
      new ComposerData( "Handel", "George Frideric", Period.Baroque, 1685, 1759 ),
      new ComposerData( "Haydn", "Joseph", Period.Classical, 1732, 1809 ),
      new ComposerData( "Mozart", "Wolfgang Amadeus", Period.Classical, 1756, 1791 ),
      new ComposerData( "Beethoven", "Ludwig van", Period.Classical, 1770, 1827 ),
      new ComposerData( "Schubert", "Franz", Period.Romantic, 1797, 1828 ),
      new ComposerData( "Chopin", "Frederic", Period.Romantic, 1810, 1849 ),
      new ComposerData( "Schumann", "Robert", Period.Romantic, 1810, 1856 ),
      new ComposerData( "Liszt", "Franz", Period.Romantic, 1811, 1886 ),
      new ComposerData( "Verdi", "Giuseppe", Period.Romantic, 1813, 1901 ),
      new ComposerData( "Brahms", "Johannes", Period.Romantic, 1833, 1897 ),
      new ComposerData( "Tchaikovsky", "Pyotr Ilyich", Period.Romantic, 1840, 1893 ),
      new ComposerData( "Debussy", "Claude", Period.Modern, 1862, 1918 ),
      new ComposerData( "Ravel", "Maurice", Period.Modern, 1875, 1937 ),
      new ComposerData( "Stravinsky", "Igor", Period.Modern, 1882, 1971 ),
      new ComposerData( "Bartok", "Bela", Period.Modern, 1881, 1945 ),
      new ComposerData( "Shostakovich", "Dmitri", Period.Modern, 1906, 1975 )
    };

    public const string StringArrayText =
      "A string array: the grid shows one read-only column holding the strings.";
    public const string JaggedArrayText =
      "A jagged array of strings: each inner array is a row and each of its items a column. Values can be edited, rows cannot be added or removed.";
    public const string CollectionBaseText =
      "A CollectionBase of Composer objects: each public property is a column. Values can be edited; the list raises no change notification.";
    public const string CompleteBindingListText =
      "A list implementing IBindingList completely over IEditableObject items: rows can be added through the insertion row, edited with cancel, sorted and deleted with the Delete key.";
    public const string DataTableText =
      "The Products table of the sample data set, with the suppliers and categories shown through their related tables. Rows can be added, edited and deleted.";
  }

  /// <summary>
  /// A composer; the years are checked so that a composer dies after being born.
  /// </summary>
  public class Composer
  {
    /// <summary>
    /// Names start empty, the period Classical, and both years 0. This is the blank state that
    /// ItemEditCancelled recognises.
    /// </summary>
    public Composer()
    {
    }

    /// <summary>
    /// Assigns the fields directly, skipping the year checks of the properties.
    /// </summary>
    public Composer( string lastName, string firstName, Period period, int birthYear, int deathYear )
    {
      m_lastName = lastName;
      m_firstName = firstName;
      m_period = period;
      m_birthYear = birthYear;
      m_deathYear = deathYear;
    }

    public string LastName
    {
      get { return m_lastName; }
      set { m_lastName = value; }
    }

    public string FirstName
    {
      get { return m_firstName; }
      set { m_firstName = value; }
    }

    public Period Period
    {
      get { return m_period; }
      set { m_period = value; }
    }

    public int BirthYear
    {
      get { return m_birthYear; }
      set
      {
        // A death year of 0 counts as unset, so any birth year passes. Equal years are accepted.
        // With death 1791, birth 1791 is allowed and birth 1800 throws.
        if( m_deathYear != 0 && value > m_deathYear )
          throw new ArgumentException( "The birth year must come before the death year (" + m_deathYear + ")." );

        m_birthYear = value;
      }
    }

    public int DeathYear
    {
      get { return m_deathYear; }
      set
      {
        // Zero is always accepted. Otherwise the death year must not be earlier than the birth
        // year: with birth 1756, death 1750 throws. While the birth year is 0, any positive death
        // year passes.
        if( value != 0 && value < m_birthYear )
          throw new ArgumentException( "The death year must come after the birth year (" + m_birthYear + ")." );

        m_deathYear = value;
      }
    }

    /// <summary>
    /// Empty rather than null, so a fresh item's name Length can be read.
    /// </summary>
    protected string m_lastName = string.Empty;
    protected string m_firstName = string.Empty;
    protected Period m_period = Period.Classical;
    protected int m_birthYear;
    protected int m_deathYear;
  }

  /// <summary>
  /// A composer whose edits can be cancelled: BeginEdit keeps the values, CancelEdit restores
  /// them, EndEdit tells the owning list that the item changed.
  /// </summary>
  public class ComposerEditable : Composer, IEditableObject
  {
    public ComposerEditable()
    {
    }

    public ComposerEditable( string lastName, string firstName, Period period, int birthYear, int deathYear )
      : base( lastName, firstName, period, birthYear, deathYear )
    {
    }

    /// <summary>
    /// Set by the list when the item is inserted and cleared when it is removed. While it is null,
    /// EndEdit and CancelEdit notify nobody.
    /// </summary>
    internal ComposersBindingListComplete Parent
    {
      get { return m_parent; }
      set { m_parent = value; }
    }

    /// <summary>
    /// A second BeginEdit during an edit is ignored, so the backup keeps the values from the first
    /// call.
    /// </summary>
    public void BeginEdit()
    {
      if( m_editing )
        return;

      m_backup = new Composer( m_lastName, m_firstName, m_period, m_birthYear, m_deathYear );
      m_editing = true;
    }

    public void CancelEdit()
    {
      if( !m_editing )
        return;

      // Restores the fields directly. Going through the setters could throw midway, for example
      // when restoring an earlier death year before the birth year.
      m_lastName = m_backup.LastName;
      m_firstName = m_backup.FirstName;
      m_period = m_backup.Period;
      m_birthYear = m_backup.BirthYear;
      m_deathYear = m_backup.DeathYear;
      m_editing = false;

      // A new item whose edit is cancelled leaves the list.
      if( m_parent != null )
        m_parent.ItemEditCancelled( this );
    }

    public void EndEdit()
    {
      if( !m_editing )
        return;

      // Cleared before notifying, so a handler that starts a new edit takes a fresh backup.
      m_editing = false;

      if( m_parent != null )
        m_parent.ItemChanged( this );
    }

    private Composer m_backup;
    private bool m_editing;
    private ComposersBindingListComplete m_parent;
  }

  /// <summary>
  /// A list of Composer objects through CollectionBase, with no change notification.
  /// </summary>
  public class ComposersCollection : CollectionBase
  {
    public Composer this[ int index ]
    {
      get { return ( Composer )this.List[ index ]; }
      set { this.List[ index ] = value; }
    }

    public int Add( Composer composer )
    {
      return this.List.Add( composer );
    }

    public void Remove( Composer composer )
    {
      this.List.Remove( composer );
    }
  }

  /// <summary>
  /// A complete IBindingList of ComposerEditable: new items, removal, change notification,
  /// sorting and searching on a property. BeginInit/EndInit load without notifications and
  /// announce a reset at the end.
  /// </summary>
  public class ComposersBindingListComplete : CollectionBase, IBindingList, ISupportInitialize
  {
    public ComposerEditable this[ int index ]
    {
      get { return ( ComposerEditable )this.List[ index ]; }
    }

    public int Add( ComposerEditable composer )
    {
      return this.List.Add( composer );
    }

    /// <summary>
    /// Suppresses ListChanged until EndInit. Calls are not counted, so the first EndInit ends the
    /// suppression.
    /// </summary>
    public void BeginInit()
    {
      m_initializing = true;
    }

    public void EndInit()
    {
      m_initializing = false;
      // A single Reset lets listeners reload every item added silently during the load.
      this.OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );
    }

    #region IBindingList

    public bool AllowNew
    {
      get { return true; }
    }

    public bool AllowEdit
    {
      get { return true; }
    }

    public bool AllowRemove
    {
      get { return true; }
    }

    public bool SupportsChangeNotification
    {
      get { return true; }
    }

    public bool SupportsSearching
    {
      get { return true; }
    }

    public bool SupportsSorting
    {
      get { return true; }
    }

    public bool IsSorted
    {
      get { return m_sortProperty != null; }
    }

    public PropertyDescriptor SortProperty
    {
      get { return m_sortProperty; }
    }

    public ListSortDirection SortDirection
    {
      get { return m_sortDirection; }
    }

    public event ListChangedEventHandler ListChanged;

    public object AddNew()
    {
      ComposerEditable composer = new ComposerEditable();
      // Added before BeginEdit, so the item already has its Parent and can remove itself if the
      // edit is cancelled.
      this.List.Add( composer );
      composer.BeginEdit();
      return composer;
    }

    public void AddIndex( PropertyDescriptor property )
    {
    }

    public void RemoveIndex( PropertyDescriptor property )
    {
    }

    public void ApplySort( PropertyDescriptor property, ListSortDirection direction )
    {
      m_sortProperty = property;
      m_sortDirection = direction;
      // Sorting InnerList raises no per-item events; the one Reset below covers it. ArrayList.Sort
      // may reorder items whose keys are equal.
      this.InnerList.Sort( new PropertyComparer( property, direction ) );
      this.OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );
    }

    /// <summary>
    /// Clears only the sort state: the items keep their current order and no ListChanged is raised.
    /// </summary>
    public void RemoveSort()
    {
      m_sortProperty = null;
      m_sortDirection = ListSortDirection.Ascending;
    }

    /// <summary>
    /// Linear search returning the first match, or -1 when there is none. object.Equals makes a
    /// null key match a null value.
    /// </summary>
    public int Find( PropertyDescriptor property, object key )
    {
      for( int i = 0; i < this.Count; i++ )
      {
        if( object.Equals( property.GetValue( this.InnerList[ i ] ), key ) )
          return i;
      }

      return -1;
    }

    #endregion

    internal void ItemChanged( ComposerEditable composer )
    {
      int index = this.InnerList.IndexOf( composer );

      // The item may already have left the list; then IndexOf gives -1 and nothing is raised.
      if( index >= 0 )
        this.OnListChanged( new ListChangedEventArgs( ListChangedType.ItemChanged, index ) );
    }

    internal void ItemEditCancelled( ComposerEditable composer )
    {
      // Only an item still as blank as AddNew made it is removed. Cancelling an edit of an
      // existing composer keeps it in place.
      if( composer.LastName.Length == 0 && composer.FirstName.Length == 0 && composer.BirthYear == 0 )
        this.List.Remove( composer );
    }

    protected virtual void OnListChanged( ListChangedEventArgs e )
    {
      // Silent while initializing and while nobody is subscribed.
      if( !m_initializing && this.ListChanged != null )
        this.ListChanged( this, e );
    }

    /// <summary>
    /// Every item must be a ComposerEditable; the casts here and below assume it.
    /// </summary>
    protected override void OnInsertComplete( int index, object value )
    {
      ( ( ComposerEditable )value ).Parent = this;
      this.OnListChanged( new ListChangedEventArgs( ListChangedType.ItemAdded, index ) );
    }

    protected override void OnRemoveComplete( int index, object value )
    {
      ( ( ComposerEditable )value ).Parent = null;
      this.OnListChanged( new ListChangedEventArgs( ListChangedType.ItemDeleted, index ) );
    }

    protected override void OnSetComplete( int index, object oldValue, object newValue )
    {
      ( ( ComposerEditable )oldValue ).Parent = null;
      ( ( ComposerEditable )newValue ).Parent = this;
      this.OnListChanged( new ListChangedEventArgs( ListChangedType.ItemChanged, index ) );
    }

    protected override void OnClearComplete()
    {
      this.OnListChanged( new ListChangedEventArgs( ListChangedType.Reset, -1 ) );
    }

    private class PropertyComparer : IComparer
    {
      public PropertyComparer( PropertyDescriptor property, ListSortDirection direction )
      {
        m_property = property;
        // Descending flips the sign. For example, comparing birth years 1685 and 1750 gives -1
        // ascending and 1 descending.
        m_sign = ( direction == ListSortDirection.Ascending ) ? 1 : -1;
      }

      public int Compare( object x, object y )
      {
        // Comparer.Default puts null before any value and needs comparable values of matching
        // types.
        return m_sign * Comparer.Default.Compare( m_property.GetValue( x ), m_property.GetValue( y ) );
      }

      private PropertyDescriptor m_property;
      private int m_sign;
    }

    private bool m_initializing;
    private PropertyDescriptor m_sortProperty;
    private ListSortDirection m_sortDirection = ListSortDirection.Ascending;
  }
}
