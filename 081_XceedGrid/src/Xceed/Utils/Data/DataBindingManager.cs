using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace Xceed.Utils.Data
{
  /// <summary>
  /// Owns one binding at a time. A new source, a member change or a new BindingContext drops the
  /// old fields, currency manager and list subscriptions before new ones are installed.
  /// </summary>
  internal class DataBindingManager : IDisposable
  {
    public const string DefaultDataMemberValue = "";

    // Inner Classes
    public class FieldDescriptor
    {
      /// <summary>
      /// Bound fields read through a store that wraps the source list. Unbound fields get a typed
      /// store sized to count rows, with a separate null flag per row.
      /// </summary>
      public FieldDescriptor(
        int index,
        string name,
        string displayName,
        Type dataType,
        bool bound,
        bool readOnly,
        PropertyDescriptor propertyDescriptor,
        IList dataList,
        DataBindingManager.ArrayType dataSourceArrayType,
        int count
      )
      {
        // Name and display name are required because fields are looked up by name in the manager's
        // dictionary.
        if( name == null )
          throw new ArgumentNullException( "name" );

        if( displayName == null )
          throw new ArgumentNullException( "displayName" );

        if( dataType == null )
          throw new ArgumentNullException( "dataType" );

        m_name = name;
        m_displayName = displayName;
        m_dataType = dataType;
        m_readOnly = readOnly;

        // For a bound field, an arrayType outside the three listed cases leaves the store null.
        if( bound )
        {
          switch( dataSourceArrayType )
          {
            case DataBindingManager.ArrayType.JaggedArray:
              // For a jagged array, index selects the column inside each inner array.
              m_dataStore = new JaggedArrayBoundStore( index, dataList as Array );
              break;
            case DataBindingManager.ArrayType.SystemTypeArray:
              m_dataStore = new SystemTypeArrayBoundStore( dataList as Array );
              break;
            case DataBindingManager.ArrayType.NotAnArray:
              m_dataStore = new PropertyBoundStore( propertyDescriptor, dataList );
              break;
          }
        }
        else
        {
          // Types with no dedicated store fall back to ObjectDataStore, so any type can be held
          // unbound.
          if( dataType == SystemTypes.BooleanType )
            m_dataStore = new BoolDataStore( count );
          else if( dataType == SystemTypes.ByteType )
            m_dataStore = new ByteDataStore( count );
          else if( dataType == SystemTypes.CharType )
            m_dataStore = new CharDataStore( count );
          else if( dataType == SystemTypes.DateTimeType )
            m_dataStore = new DateTimeDataStore( count );
          else if( dataType == SystemTypes.DecimalType )
            m_dataStore = new DecimalDataStore( count );
          else if( dataType == SystemTypes.DoubleType )
            m_dataStore = new DoubleDataStore( count );
          else if( dataType == SystemTypes.Int16Type )
            m_dataStore = new ShortDataStore( count );
          else if( dataType == SystemTypes.Int32Type )
            m_dataStore = new IntDataStore( count );
          else if( dataType == SystemTypes.Int64Type )
            m_dataStore = new LongDataStore( count );
          else if( dataType == SystemTypes.SByteType )
            m_dataStore = new SByteDataStore( count );
          else if( dataType == SystemTypes.SingleType )
            m_dataStore = new FloatDataStore( count );
          else if( dataType == SystemTypes.TimeSpanType )
            m_dataStore = new TimeSpanDataStore( count );
          else if( dataType == SystemTypes.UInt16Type )
            m_dataStore = new UShortDataStore( count );
          else if( dataType == SystemTypes.UInt32Type )
            m_dataStore = new UIntDataStore( count );
          else if( dataType == SystemTypes.UInt64Type )
            m_dataStore = new ULongDataStore( count );
          else
            m_dataStore = new ObjectDataStore( count );
        }
      }

      // Properties
      public string Name
      {
        get
        {
          return m_name;
        }
      }

      public string DisplayName
      {
        get
        {
          return m_displayName;
        }
      }

      public Type DataType
      {
        get
        {
          return m_dataType;
        }
      }

      public bool ReadOnly
      {
        get
        {
          return m_readOnly;
        }
      }

      public DataStore DataStore
      {
        get
        {
          return m_dataStore;
        }
      }

      // Instance Fields
      private string m_name;
      private string m_displayName;
      private Type m_dataType;
      private bool m_readOnly;
      private DataStore m_dataStore;
    };

    public enum ArrayType
    {
      NotAnArray = 0,
      JaggedArray = 1,
      SystemTypeArray = 2
    };

    public enum DataBoundModificationOrigin
    {
      None = 0,
      DataSourceBinding = 1
    }

    public DataBindingManager()
    {
    }

    /// <summary>
    /// The finalizer passes false, so it never unbinds or touches other managed objects; only
    /// Dispose() does.
    /// </summary>
    ~DataBindingManager()
    {
      this.Dispose( false );
    }

    public void Dispose()
    {
      Dispose( true );

      // Unbinding has already run, so finalization is not needed.
      GC.SuppressFinalize( this );
    }

    protected virtual void Dispose( bool disposing )
    {
      if( disposing )
      {
        // free other state (managed objects).
        this.UnbindFromDataSource();
      }
    }

    // Properties
    public BindingContext BindingContext
    {
      get
      {
        return m_bindingContext;
      }
      // A new context can yield a different CurrencyManager for the same source, so the binding is
      // rebuilt. Passing true for the same-list check skips the rebuild when the list and manager
      // are unchanged.
      set
      {
        if( m_bindingContext == value )
          return;

        m_bindingContext = value;

        this.ForceDataBinding( m_dataSource, m_dataMember, true, false );
      }
    }

    public bool Bound
    {
      get
      {
        return m_bound;
      }
    }

    public int RowCount
    {
      get
      {
        return m_rowCount;
      }
    }

    public string DataMember
    {
      get
      {
        return m_dataMember;
      }
    }

    public object DataSource
    {
      get
      {
        return m_dataSource;
      }
    }

    public int CurrentRow
    {
      get
      {
        // m_currencyManager should be null only before it's initialized or after
        // it's been set to null.
        if( m_currencyManager == null )
          return -1;

        // Returns -1 when unbound; callers must treat -1 as no current row.
        return m_currencyManager.Position;
      }
      set
      {
        // m_currencyManager should be null only before it's initialized or after
        // it's been set to null.
        if( m_currencyManager == null )
          return;

        // Position is set only when it differs, to avoid a redundant currency change.
        if( m_currencyManager.Position != value )
          m_currencyManager.Position = value;
      }
    }

    public FieldDescriptor[] Fields
    {
      get
      {
        // Returns a shared empty array rather than null, so callers can iterate without a null
        // check.
        if( m_fields == null )
          return EmptyFields;

        return m_fields;
      }
    }

    public bool AllowNew
    {
      get
      {
        // If the data is bound and the BindingList does not support adding new items (i.e. if it
        // is null) then return false.

        // If the data is bound and the BindingList allows new items but it does not also implement
        // support for notification of item changes, then return false.
        // See IBindingList.AllowNew documentation for more information.

        // If the data is not bound, then return true because data can always be stored, for example,
        // in an ArrayList.
        return ( !m_bound || ( m_bindingList != null && m_bindingList.AllowNew && m_bindingList.SupportsChangeNotification ) );
      }
    }

    public bool AllowEdit
    {
      get
      {
        // If the data is bound, and AllowEdit is false and there is no
        // BindingList, then return false.
        // AllowEdit should return false only if a BindingList is present.
        // See IBindingList.AllowEdit documentation for more information.
        return ( !m_bound || m_bindingList == null || m_bindingList.AllowEdit );
      }
    }

    public bool AllowRemove
    {
      get
      {
        // If the data is bound, return false if no BindingList is supported,
        // or if the BindingList is read-only or fixed-size also return false.
        // The BindingList does not support notification of item changes return false.
        // See IBindingList.AllowRemove for more information.

        // Else return true because the data in an ArrayList can always be removed.
        return ( !m_bound || ( m_bindingList != null &&
                               m_bindingList.AllowRemove &&
                               m_bindingList.SupportsChangeNotification &&
                               !m_dataList.IsReadOnly &&
                               !m_dataList.IsFixedSize ) );
      }
    }

    public FieldDescriptor GetField( string fieldName )
    {
      if( fieldName == null )
        throw new ArgumentNullException( "fieldName" );

      // Returns null for an unknown name, and also when nothing is bound, instead of throwing.
      if( m_fieldsDictionary == null )
        return null;

      return m_fieldsDictionary[ fieldName ] as FieldDescriptor;
    }

    // PERF: We suppose the caller will not give us invalid row or column
    // values for better performance.
    public object GetFieldValue( int rowIndex, int fieldIndex )
    {
      // Only the upper bound is checked. A negative fieldIndex fails on the array access instead.
      if( ( m_fields == null ) || ( fieldIndex >= m_fields.Length ) )
        throw new ArgumentOutOfRangeException( "fieldIndex", fieldIndex, "fieldIndex must be equal to or greater than 0 and lower than Fields.Length." );

      return m_fields[ fieldIndex ].DataStore.GetData( rowIndex );
    }

    public object GetFieldValue( int rowIndex, string fieldName )
    {
      // Unlike GetField, an unknown name throws here.
      if( m_fieldsDictionary == null )
        throw new ArgumentException( "The field '" + fieldName + "' does not exist.", "fieldName" );

      FieldDescriptor fd = m_fieldsDictionary[ fieldName ] as FieldDescriptor;
      if( fd == null )
        throw new ArgumentException( "The field '" + fieldName + "' does not exist.", "fieldName" );

      return fd.DataStore.GetData( rowIndex );
    }

    public void SetDataBinding( object dataSource, string dataMember )
    {
      // This state flag marks a binding already in progress, including one started from a
      // list-change notification, so re-entry is refused.
      if( m_dataBoundModificationOrigin != DataBoundModificationOrigin.None )
        throw new InvalidOperationException( "An attempt was made to bind the grid to a data source while in an invalid state." );

      m_dataBoundModificationOrigin = DataBoundModificationOrigin.DataSourceBinding;
      try
      {
        this.ForceDataBinding( dataSource, dataMember, false, true );
      }
      finally
      {
        // The flag is reset even on failure, so a failed bind does not block later ones.
        m_dataBoundModificationOrigin = DataBoundModificationOrigin.None;
      }
    }

    private void InvokeOnDataChanged( DataChangedEventArgs e )
    {
      // RowCount is refreshed before listeners run, so handlers see the new count.
      if( m_dataList != null )
        m_rowCount = m_dataList.Count;

      OnDataChanged( e );
    }

    protected virtual void OnDataChanged( DataChangedEventArgs e )
    {
      if( m_dataChangedHandler != null )
        m_dataChangedHandler( this, e );
    }
    
    // Events
    public event Xceed.Utils.Data.DataChangedEventHandler DataChanged
    {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      add
      {
        m_dataChangedHandler += value;
      }

      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      remove
      {
        m_dataChangedHandler -= value;
      }
    }
    
    /// <summary>
    /// Event handlers are detached before references are cleared, so the old source cannot call
    /// back into this manager.
    /// </summary>
    private void UnbindFromDataSource()
    {
      m_bound = false;
      m_rowCount = 0;
      m_fields = null;
      m_fieldsDictionary = null;

      if( m_currencyManager != null )
      {
        m_currencyManager.ItemChanged -= new ItemChangedEventHandler( this.CurrencyManager_ItemChanged );
        m_currencyManager = null;
      }

      if( m_bindingList != null )
      {
        m_bindingList.ListChanged -= new ListChangedEventHandler( this.BindingList_ListChanged );
        m_bindingList = null;
      }

      m_dataList = null;
    }

    /// <summary>
    /// Returns whether the binding was rebuilt or changed. FieldsChanged is raised only after the
    /// re-entry flag is cleared, so listeners may query the manager.
    /// </summary>
    private bool ForceDataBinding( object dataSource, string dataMember, bool onlyWhenNotSameList, bool createDataRows )
    {
      // Guards against recursion from CurrencyManager or list events raised while binding.
      if( m_inForceDataBinding )
        throw new InvalidOperationException( "An attempt was made to bind to a data source while already trying to bind it." );

      m_inForceDataBinding = true;

      bool bindingContextChanged = false;
      bool dataChanged = false;
      try
      {
        bool shouldUnbind = true;

        if( dataSource != null )
        {
          // Only IList or IListSource sources are accepted; anything else is rejected before any
          // state changes.
          if( !( dataSource is IList ) && !( dataSource is IListSource ) )
            throw new ArgumentException( "The data source must implement the IList or IListSource interface.", "dataSource" );

          shouldUnbind = false;
        }

        // Check if the data source has changed.
        bindingContextChanged = ( m_dataSource != dataSource || m_dataMember != dataMember );

        if( shouldUnbind )
        {
          // If the data source has changed, unbind.
          if( bindingContextChanged )
          {
            this.UnbindFromDataSource();

            m_dataSource = dataSource;
            m_dataMember = dataMember;

            dataChanged = true;
          }
        }
        else
        {
          // Bind to new data source only if a BindingContext has been set.
          if( m_bindingContext != null )
          {
            bindingContextChanged = this.BindToDataSource( dataSource,
                                                           dataMember,
                                                           onlyWhenNotSameList,
                                                           out dataChanged );
          }
          else if( bindingContextChanged )
          {
            // Unbind from the current data source.
            this.UnbindFromDataSource();
            dataChanged = true;
          }

          // If the data source has changed to null or if the BindingContext is null,
          // don't bother with the if. Just update the member varaibles.
          m_dataSource = dataSource;
          m_dataMember = dataMember;
        }
      }
      finally
      {
        m_inForceDataBinding = false;
      }

      if( dataChanged )
      {
        this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.FieldsChanged, -1, -1 ) );
      }

      return bindingContextChanged;
    }

    private bool BindToDataSource( object dataSource, string dataMember, bool onlyWhenNotSameList, out bool dataChanged )
    {
      dataChanged = false;

      // Data sources sharing a BindingContext share one CurrencyManager, and so one current
      // position.
      CurrencyManager newCurrencyManager = m_bindingContext[ dataSource, dataMember ] as CurrencyManager;
      if( newCurrencyManager == null )
        throw new ArgumentException( "Impossible to bind to the specified data source and member." );

      IList newList = newCurrencyManager.List;
      bool bindingContextChanged = false;

      // With onlyWhenNotSameList false, binding is always rebuilt even for the same list.
      if( !onlyWhenNotSameList || ( newList != m_dataList || newCurrencyManager != m_currencyManager ) )
      {
        PropertyDescriptorCollection newFields = newCurrencyManager.GetItemProperties();
        IBindingList newBindingList = newList as IBindingList;
        // GetElementType is non-null only for array sources. A List<T> or DataView is treated as
        // NotAnArray and uses property descriptors.
        Type dataSourceElementType = newList.GetType().GetElementType();

        // Determine the type of the list.
        ArrayType arrayType;
        if( dataSourceElementType != null )
        {
          if( dataSourceElementType.IsArray )
            arrayType = ArrayType.JaggedArray;
          else
          {
            // Arrays of primitives, decimal, DateTime, TimeSpan, Guid or string expose one column,
            // the element itself. Other element types are read through their properties.
            if( ( dataSourceElementType.IsValueType && dataSourceElementType.IsPrimitive ) ||
                ( dataSourceElementType.IsValueType &&
                  ( dataSourceElementType == SystemTypes.DecimalType ||
                    dataSourceElementType == SystemTypes.DateTimeType ||
                    dataSourceElementType == SystemTypes.TimeSpanType ||
                    dataSourceElementType == SystemTypes.GuidType )
                ) ||
                dataSourceElementType == SystemTypes.StringType )
            {
              arrayType = ArrayType.SystemTypeArray;
            }
            else
            {
              arrayType = ArrayType.NotAnArray;
            }
          }
        }
        else
        {
          arrayType = ArrayType.NotAnArray;
        }

        // Create the new fields.
        dataChanged = true;
        FieldDescriptor[] newDataBindingFields;
        Hashtable newDataBindingFieldsDictionary;
        this.CreateFields( arrayType,
                           newFields,
                           newList,
                           out newDataBindingFields,
                           out newDataBindingFieldsDictionary );

        // If both lists are the same and were bound to the same DataMember, determine
        // if the fields have changed.
        if( onlyWhenNotSameList && this.IsSameList( newList, m_dataList ) )
        {
          if( m_fields == null )
          {
            dataChanged = ( newDataBindingFields.Length != 0 );
          }
          else if( newDataBindingFields.Length == m_fields.Length )
          {
            // In order for the names to have changed, the data source must be
            // a different array or list containing different objects.  In either
            // of these cases, the call to ListBindingContextChanged should have
            // been dataSource == null;  However, this method is also called if
            // show is called and nothing is bound, and in that case we need to
            // determine if the columns changed since the columns may have been
            // created without being bound (i.e. data entry grid).
            dataChanged = false;

            // Check datatypes and name.
            for( int i = 0; i < newDataBindingFields.Length; i++ )
            {
              // Relies on FieldDescriptor.Equals, which is not overridden here, so this compares
              // references.
              if( !m_fields[ i ].Equals( newDataBindingFields[ i ] ) )
              {
                dataChanged = true;
                break;
              }
            }
          }
        }

        // PERF: Attempts to set the new value before unbinding from the datasource.
        // Unbind from the current DataSource.
        this.UnbindFromDataSource();

        // Bind to the new datasource.
        m_currencyManager = newCurrencyManager;
        m_bindingList = newBindingList;
        m_dataList = newList;
        m_fields = newDataBindingFields;
        m_fieldsDictionary = newDataBindingFieldsDictionary;

        SubscribeToBindingEvents();

        bindingContextChanged = true;
        m_bound = true;
      }

      return bindingContextChanged;
    }

    private void SubscribeToBindingEvents()
    {
      if( m_currencyManager != null )
        m_currencyManager.ItemChanged += new ItemChangedEventHandler( this.CurrencyManager_ItemChanged );

      // ListChanged is subscribed only when the list raises it.
      if( ( m_bindingList != null ) && m_bindingList.SupportsChangeNotification )
        m_bindingList.ListChanged += new ListChangedEventHandler( this.BindingList_ListChanged );
    }

    private void CurrencyManager_ItemChanged( object sender, ItemChangedEventArgs e )
    {
      // Ignores notifications raised by our own rebinding.
      if( m_inForceDataBinding )
        return;

      int itemIndex = e.Index;
      bool supportsChangeNotification = ( ( m_bindingList != null ) && m_bindingList.SupportsChangeNotification );

      // -1 means that all items have changed.
      if( itemIndex >= 0 && itemIndex < m_rowCount )
      {
        // If the Bindinglist does not support notification, send a DataChangeType.Modified. All the cells need to be repainted.
        if( !supportsChangeNotification )
        {
          this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Modified, itemIndex, itemIndex ) );
        }
      }
      else if( itemIndex == -1 || itemIndex > m_rowCount )
      {
        //The rows changed between position, and they must be recalculated.
        //
        //    DataTable.Rows.Add( new object[]{ "Toto" } ) is NOT adding a row at -1 !!! It is adding to the last position, WHICH IS NOT KNOWN BY THE CURRENCYMANAGER BECAUSE ITS COUNT DID NOT CHANGE...
        //    The -1 is instead used to signal a greeting of columns!!!
        //
        // both case I have to fix: existing rows and new invalid rows.
        this.ForceDataBinding( m_dataSource, m_dataMember, supportsChangeNotification, true );
      }
    }

    private void BindingList_ListChanged( object sender, ListChangedEventArgs e )
    {
      if( m_inForceDataBinding )
        return;

      // The flag is set only if no outer operation owns it, so a nested call does not clear the
      // outer state in finally.
      bool setDataBoundModification = ( m_dataBoundModificationOrigin == DataBoundModificationOrigin.None );
      if( setDataBoundModification == true )
        m_dataBoundModificationOrigin = DataBoundModificationOrigin.DataSourceBinding;

      try
      {
        switch( e.ListChangedType )
        {
          case ListChangedType.PropertyDescriptorDeleted:
          case ListChangedType.PropertyDescriptorAdded:
          case ListChangedType.PropertyDescriptorChanged:
            {
              this.ForceDataBinding( m_dataSource, m_dataMember, false, true );
              break;
            }

          case ListChangedType.Reset:
            {
              this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
              break;
            }

          case ListChangedType.ItemAdded:
            {
              try
              {
                int newItemIndex = e.NewIndex;

                // Compared with the cached m_rowCount, which is updated only after each
                // notification.
                int countDifference = m_dataList.Count - m_rowCount;

                // Some lists raise ItemAdded twice for one new row. The second call comes with no
                // count change and is reported as a commit, not a second insert.
                if( countDifference == 0 )
                {
                  //L'ajout d'un item cause 2 fois un evenement ListChangedType.ItemAdded.
                  //Le premier cause bien un Insert, mais le deuxieme ne doit pas causer d'evenement Insert supplementaire.
                  //Puisque l'on sait que No d'item == Count, il ne devrait pas avoir d'Insert a effectuer!
                  if( this.m_lastInsertedItemIndex != -1 )
                  {
                    this.m_lastInsertedItemIndex = -1;
                  }

                  this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Commited, newItemIndex, newItemIndex ) );
                }
                else if( countDifference == 1 )//Normal cas from 1 to ...
                {
                  this.m_lastInsertedItemIndex = newItemIndex;

                  this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Inserted, newItemIndex, newItemIndex ) );
                }
                else
                {
                  this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                }
              }
              catch
              {
                //C'est une la mesure drastique.Le modele n'est plus deterministe.
                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );

                // Listeners are told to reset before the exception propagates, so the view does
                // not stay out of sync.
                throw;
              }

              break;
            }
          case ListChangedType.ItemChanged:
            {
              int itemIndex = e.NewIndex;

              // An index beyond the known rows means our count is stale, so the whole view is
              // reset.
              if( itemIndex < m_rowCount )
              {
                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Modified,
                                                                    itemIndex,
                                                                    itemIndex ) );
              }
              else
              {
                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
              }

              break;
            }

          case ListChangedType.ItemDeleted:
            {
              int itemIndex = e.NewIndex; // dataRowIndex in deleted event is contained in NewIndex.

              this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Removed,
                                                                  itemIndex,
                                                                  itemIndex ) );
              break;
            }

          case ListChangedType.ItemMoved:
            {
              int oldIndex = e.OldIndex;//Normalement en position  1
              int newIndex = e.NewIndex;//normalement en position 2

              int actualCount = m_dataList.Count;
              int countDifference = actualCount - m_rowCount;

              // A negative OldIndex means the move is really an insertion at NewIndex, when the
              // count grew by one.
              if( oldIndex < 0 )
              {
                if( countDifference != 0 )
                {
                  if( countDifference == 1 && newIndex >= 0 && newIndex <= actualCount )
                  {
                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Inserted, newIndex, newIndex ) );
                  }
                  else
                  {
                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                  }
                }
              }
              else if( newIndex < 0 )
              {
                if( countDifference != 0 )
                {
                  if( countDifference == -1 && oldIndex >= 0 && oldIndex <= actualCount )
                  {
                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Removed, oldIndex, oldIndex ) );
                  }
                  else
                  {
                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                  }
                }
              }
              else if( countDifference == 0 ) //Moved
              {
                // Only update if the index is valid.
                if( ( newIndex < m_rowCount ) && ( oldIndex < m_rowCount ) )
                {
                  this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Moved, oldIndex, newIndex ) );
                }
              }
              else
              {
                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
              }
              break;
            }
        }
      }
      finally
      {
        if( setDataBoundModification == true )
          m_dataBoundModificationOrigin = DataBoundModificationOrigin.None;
      }
    }

    private bool IsSameList( IList list1, IList list2 )
    {
      // Two different DataViews count as the same list when they view the same table with the same
      // rows in the same order, e.g. a re-created view of one table.
      if( list1 == list2 )
        return true;

      DataView dataView1 = list1 as DataView;
      DataView dataView2 = list2 as DataView;

      if( dataView1 == null || dataView2 == null )
        return false;

      if( dataView1.Table != dataView2.Table )
        return false;

      int count = dataView1.Count;
      if( count != dataView2.Count )
        return false;

      for( int i = 0; i < count; i++ )
      {
        if( dataView1[ i ].Row != dataView2[ i ].Row )
          return false;
      }

      return true;
    }

    private void CreateFields( ArrayType dataSourceArrayType,
                               PropertyDescriptorCollection dataProperties,
                               IList dataList,
                               out FieldDescriptor[] fields,
                               out Hashtable fieldsDictionary )
    {
      int numFields = 0;
      switch( dataSourceArrayType )
      {
        case ArrayType.JaggedArray:
          // The column count comes from the first inner array, so an empty jagged array has no
          // columns and rows are assumed uniform.
          numFields = ( dataList.Count > 0 ) ? ( ( Array )dataList[ 0 ] ).GetLength( 0 ) : 0;
          break;
        case ArrayType.SystemTypeArray:
          numFields = 1;
          break;
        case ArrayType.NotAnArray:
          numFields = dataProperties.Count;
          break;
        default:
          throw new InvalidOperationException( "Unhandled datatype." );
      }

      // Establish the size for the FieldDescriptor objects array.
      fields = new FieldDescriptor[ numFields ];

      // Create Hashtable that will keep track of the fields by name.
      // Also, using an exact size avoids extra space from being allocated by the Hashtable.
      fieldsDictionary = new Hashtable( numFields );

      switch( dataSourceArrayType )
      {
        case ArrayType.JaggedArray:
          Array arrayListAsArray = dataList as Array;
          // Every column of a jagged array takes the first inner array's element type.
          Type dataType = ( dataList.Count > 0 ) ? dataList[ 0 ].GetType().GetElementType() : null;

          for( int i = 0; i < numFields; i++ )
          {
            // Array columns have no names, so they are named by invariant index: "0", "1" and so
            // on.
            string fieldName = i.ToString( CultureInfo.InvariantCulture );
            FieldDescriptor fd = new FieldDescriptor( i, fieldName, fieldName, dataType, true, false, null, arrayListAsArray, dataSourceArrayType, dataList.Count );

            fields[ i ] = fd;
            fieldsDictionary.Add( fieldName, fd );
          }

          break;
        case ArrayType.SystemTypeArray:
          FieldDescriptor fieldDescriptor
            = new FieldDescriptor( 0, "0", "0", dataList.GetType().GetElementType(), true, false, null, dataList, dataSourceArrayType, dataList.Count );

          fields[ 0 ] = fieldDescriptor;
          fieldsDictionary.Add( "0", fieldDescriptor );

          break;
        case ArrayType.NotAnArray:
          for( int i = 0; i < numFields; i++ )
          {
            PropertyDescriptor pd = dataProperties[ i ] as PropertyDescriptor;
            FieldDescriptor fd = new FieldDescriptor( i, pd.Name, pd.DisplayName, pd.PropertyType, true, pd.IsReadOnly, pd, dataList, dataSourceArrayType, dataList.Count );

            fields[ i ] = fd;
            // A duplicate property name makes Hashtable.Add throw.
            fieldsDictionary.Add( fd.Name, fd );
          }

          break;
        default:
          throw new InvalidOperationException( "Unhandled datatype." );
      }
    }

    private static FieldDescriptor[] EmptyFields = new FieldDescriptor[ 0 ];

    // Instance Fields
    private DataChangedEventHandler m_dataChangedHandler;
    private object m_dataSource;
    private BindingContext m_bindingContext;
    private int m_rowCount;
    private bool m_bound;
    private CurrencyManager m_currencyManager;
    private IBindingList m_bindingList;
    private IList m_dataList;
    private bool m_inForceDataBinding;
    private DataBoundModificationOrigin m_dataBoundModificationOrigin;
    private FieldDescriptor[] m_fields;
    private Hashtable m_fieldsDictionary;
    private string m_dataMember = DefaultDataMemberValue;
    /// <summary>
    /// -1 means no insert is pending a second ItemAdded.
    /// </summary>
    private int m_lastInsertedItemIndex = -1;
  }
}
