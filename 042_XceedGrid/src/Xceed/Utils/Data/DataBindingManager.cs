/*
 * Binds to an IList or IListSource through a WinForms BindingContext and exposes the bound list as
 * rows and typed fields. Each FieldDescriptor's DataStore reads the values. SetDataBinding and the
 * BindingContext setter both go through ForceDataBinding. A binding is only created once a
 * BindingContext is present; before that the source and member are just recorded. After binding,
 * notifications from the CurrencyManager and IBindingList are turned into DataChanged events, and
 * m_rowCount is refreshed before each event. A reentrancy flag and a modification-origin marker
 * stop nested rebinds while a bind is in progress.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Globalization;

namespace Xceed.Utils.Data
{
    internal class DataBindingManager : IDisposable
    {

        #region CONSTRUCTORS

        public DataBindingManager()
        {
        }

        ~DataBindingManager()
        {
            this.Dispose( false );
        }

        #endregion

        #region PROPERTIES

        public BindingContext BindingContext
        {
            get
            {
                return m_bindingContext;
            }
            set
            {
                // Setting the same context again does nothing. A new context rebinds the stored
                // source, but with onlyWhenNotSameList set, so fields are only reported as changed
                // when the list actually differs.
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
                // Returns -1 while unbound; otherwise the CurrencyManager's position.
                if( m_currencyManager == null )
                    return -1;

                return m_currencyManager.Position;
            }
            set
            {
                if( m_currencyManager == null )
                    return;

                // Assigning while unbound is ignored, and assigning the current position is
                // skipped, so the manager is only touched when the row really changes.
                if( m_currencyManager.Position != value )
                    m_currencyManager.Position = value;
            }
        }

        public FieldDescriptor[] Fields
        {
            get
            {
                // Never returns null: while unbound it returns the shared zero-length array.
                if( m_fields == null )
                    return DataBindingManager.EmptyFields;

                return m_fields;
            }
        }

        public bool AllowNew
        {
            get
            {
                // An unbound manager allows everything. Once bound, adding needs an IBindingList
                // that allows new rows and raises change notifications; a plain IList refuses.
                return ( ( ! m_bound ) ||
                    ( ( m_bindingList != null ) &&
                    ( m_bindingList.AllowNew ) &&
                    ( m_bindingList.SupportsChangeNotification ) ) );
            }
        }

        public bool AllowEdit
        {
            get
            {
                // Unlike AllowNew and AllowRemove, a bound plain IList with no IBindingList still
                // counts as editable.
                return ( ( ! m_bound ) || ( m_bindingList == null ) || ( m_bindingList.AllowEdit ) );
            }
        }

        public bool AllowRemove
        {
            get
            {
                // m_dataList is the same object as m_bindingList, so it is non-null whenever these
                // last two checks run. Removal also needs a list that is neither read-only nor
                // fixed-size, which rules out bound arrays.
                return ( ( ! m_bound ) ||
                    ( ( m_bindingList != null ) &&
                    ( m_bindingList.AllowRemove ) &&
                    ( m_bindingList.SupportsChangeNotification ) &&
                    ( ! m_dataList.IsReadOnly ) &&
                    ( ! m_dataList.IsFixedSize ) ) );
            }
        }

        #endregion

        public FieldDescriptor GetField( string fieldName )
        {
            if( fieldName == null )
                throw new ArgumentNullException( "fieldName" );

            // Returns null both while unbound and for an unknown name. Lookup uses the Hashtable's
            // default comparer, so names are case-sensitive.
            if( m_fieldsDictionary == null )
                return null;

            return ( m_fieldsDictionary[ fieldName ] as FieldDescriptor );
        }

        public object GetFieldValue( int rowIndex, int fieldIndex )
        {
            // Only the upper bound is checked here; a negative fieldIndex reaches the array access
            // and throws IndexOutOfRangeException there.
            if( ( m_fields == null ) || ( fieldIndex >= m_fields.Length ) )
                throw new ArgumentOutOfRangeException( "fieldIndex", fieldIndex, "fieldIndex must be equal to or greater than 0 and lower than Fields.Length." );

            return m_fields[ fieldIndex ].DataStore.GetData( rowIndex );
        }

        public object GetFieldValue( int rowIndex, string fieldName )
        {
            // Unlike GetField, a missing field is an error here, both while unbound and for an
            // unknown name.
            if( m_fieldsDictionary == null )
                throw new ArgumentException( "The field '" + fieldName + "' does not exist.", "fieldName" );

            FieldDescriptor field = ( m_fieldsDictionary[ fieldName ] as FieldDescriptor );

            if( field == null )
                throw new ArgumentException( "The field '" + fieldName + "' does not exist.", "fieldName" );

            return field.DataStore.GetData( rowIndex );
        }

        public void SetDataBinding( object dataSource, string dataMember )
        {
            // Rejects a call made while another SetDataBinding is still running, for example from
            // a DataChanged handler.
            if( m_dataBoundModificationOrigin != DataBoundModificationOrigin.None )
                throw new InvalidOperationException( "An attempt was made to bind the grid to a data source while in an invalid state." );

            m_dataBoundModificationOrigin = DataBoundModificationOrigin.DataSourceBinding;

            try
            {
                this.ForceDataBinding( dataSource, dataMember, false, true );
            }
            finally
            {
                // Runs even when binding throws, so a failed bind doesn't leave the manager locked
                // against later calls.
                m_dataBoundModificationOrigin = DataBoundModificationOrigin.None;
            }
        }

        private void InvokeOnDataChanged( DataChangedEventArgs e )
        {
            // Refreshing the count before handlers run means they see the new row count. The next
            // ItemAdded or ItemMoved also measures its difference against this value.
            if( m_dataList != null )
                m_rowCount = m_dataList.Count;

            this.OnDataChanged( e );
        }

        protected virtual void OnDataChanged( DataChangedEventArgs e )
        {
            if( DataChanged != null )
                DataChanged( this, e );
        }

        public event DataChangedEventHandler DataChanged;

        #region IDisposable Members

        public void Dispose()
        {
            this.Dispose( true );
            GC.SuppressFinalize( this );
        }

        protected virtual void Dispose( bool disposing )
        {
            // Only an explicit Dispose detaches the event handlers; the finalizer path passes
            // false and touches nothing.
            if( disposing )
            {
                this.UnbindFromDataSource();
            }
        }

        #endregion

        #region ENUMS

        public enum DataBoundModificationOrigin
        {
            None = 0,
            DataSourceBinding = 1
        }

        /// <summary>
        /// Decides how a list becomes fields. JaggedArray gives one field per column of an array of
        /// arrays. SystemTypeArray gives one field named "0" for an array of simple values.
        /// NotAnArray gives one field per item property.
        /// </summary>
        public enum ArrayType
        {
            NotAnArray = 0,
            JaggedArray = 1,
            SystemTypeArray = 2
        }

        #endregion

        private void UnbindFromDataSource()
        {
            // m_dataSource and m_dataMember are left alone; each caller sets them itself after
            // unbinding.
            m_bound = false;
            m_rowCount = 0;
            m_fields = null;
            m_fieldsDictionary = null;

            if( m_currencyManager != null )
            {
                // Removing a new delegate built from the same target and method detaches the
                // handler that was added earlier.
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

        private bool ForceDataBinding( object dataSource, string dataMember, bool onlyWhenNotSameList, bool createDataRows )
        {
            // Also makes both change handlers ignore notifications raised while a bind is being
            // built.
            if( m_inForceDataBinding )
                throw new InvalidOperationException( "An attempt was made to bind to a data source while already trying to bind it." );

            m_inForceDataBinding = true;
            bool bindingToAnotherObject = false;
            bool dataChanged = false;

            try
            {
                bool unbinding = false;

                if( dataSource != null )
                {
                    // Validation happens before any state changes, so a rejected source leaves the
                    // current binding as it was.
                    if( ( ! ( dataSource is IList ) ) && ( !( dataSource is System.ComponentModel.IListSource ) ) )
                        throw new ArgumentException( "The data source must implement the IList or IListSource interface.", "dataSource" );
                }
                else
                {
                    unbinding = true;
                }

                // A change of either the source reference or the member string counts as a new
                // binding. The same source with a different member is therefore a rebind.
                bindingToAnotherObject = ( m_dataSource != dataSource ) || ( m_dataMember != dataMember );

                if( unbinding )
                {
                    // Only unbind if there's something to do.
                    if( bindingToAnotherObject )
                    {
                        this.UnbindFromDataSource();

                        m_dataSource = dataSource;
                        m_dataMember = dataMember;
                        dataChanged = true;
                    }
                }
                else
                {
                    // With no BindingContext, nothing can be bound yet. A changed source is only
                    // recorded and stale fields are dropped; the real bind happens when the
                    // BindingContext setter runs later.
                    if( m_bindingContext != null )
                    {
                        // Here the return value comes from BindToDataSource, which reports whether
                        // it rebuilt the binding, replacing the reference comparison above.
                        bindingToAnotherObject = this.BindToDataSource( dataSource, dataMember, onlyWhenNotSameList, out dataChanged );
                    }
                    else if( bindingToAnotherObject )
                    {
                        this.UnbindFromDataSource();
                        dataChanged = true;
                    }

                    m_dataSource = dataSource;
                    m_dataMember = dataMember;
                }
            }
            finally
            {
                m_inForceDataBinding = false;
            }

            // The event is raised after the reentrancy flag is cleared and is not raised if
            // binding threw. A handler can therefore call back into this class without hitting
            // that guard.
            if( dataChanged )
                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.FieldsChanged, -1, -1 ) );

            return bindingToAnotherObject;
        }

        private bool BindToDataSource( object dataSource, string dataMember, bool onlyWhenNotSameList, out bool dataChanged )
        {
            dataChanged = false;
            // For a list source the BindingContext returns a CurrencyManager; any other manager
            // kind ends up null and is rejected just below.
            CurrencyManager newCurrencyManager = ( m_bindingContext[ dataSource, dataMember ] as CurrencyManager );

            if( newCurrencyManager == null )
                throw new ArgumentException( "Impossible to bind to the specified data source and member." );

            IList newDataList = newCurrencyManager.List;
            bool bindingToAnotherObject = false;

            // Rebuilds when forced, or when either the list or the manager instance has changed. A
            // BindingContext change that yields the same manager and list leaves everything as it
            // is and returns false.
            if( ( ! onlyWhenNotSameList ) ||
                ( newDataList != m_dataList ) ||
                ( newCurrencyManager != m_currencyManager ) )
            {
                PropertyDescriptorCollection newDataProperties = newCurrencyManager.GetItemProperties();
                IBindingList newBindingList = newDataList as IBindingList;
                // GetElementType is non-null only for arrays, so DataView and other IList sources
                // end up as NotAnArray. For example, int[][] gives JaggedArray, string[] or Guid[]
                // gives SystemTypeArray, and an array of enums or other structs gives NotAnArray,
                // because enums are not primitive.
                Type elementType = newDataList.GetType().GetElementType();
                ArrayType newDataSourceArrayType;

                if( elementType != null )
                {
                    if( elementType.IsArray )
                    {
                        newDataSourceArrayType = ArrayType.JaggedArray;
                    }
                    else if( ( ( elementType.IsValueType ) && ( elementType.IsPrimitive ) ) ||
                        ( ( elementType.IsValueType ) &&
                        ( ( elementType == SystemTypes.DecimalType ) ||
                        ( elementType == SystemTypes.DateTimeType ) ||
                        ( elementType == SystemTypes.TimeSpanType ) ||
                        ( elementType == SystemTypes.GuidType ) ) ) ||
                        ( elementType == SystemTypes.StringType ) )
                    {
                        newDataSourceArrayType = ArrayType.SystemTypeArray;
                    }
                    else
                    {
                        newDataSourceArrayType = ArrayType.NotAnArray;
                    }
                }
                else
                {
                    newDataSourceArrayType = ArrayType.NotAnArray;
                }

                // Assumed true, and only lowered when the same list is being rebound and the new
                // fields match the old ones.
                dataChanged = true;

                FieldDescriptor[] newFields;
                Hashtable newFieldsDictionary;

                this.CreateFields( newDataSourceArrayType, newDataProperties, newDataList, out newFields, out newFieldsDictionary );

                if( ( onlyWhenNotSameList ) && ( this.IsSameList( newDataList, m_dataList ) ) )
                {
                    // With no old fields, a change is reported only if there are new fields. With
                    // equal counts, the first unequal pair reports a change. With different
                    // counts, the value stays true.
                    if( m_fields == null )
                    {
                        dataChanged = ( newFields.Length != 0 );
                    }
                    else
                    {
                        if( newFields.Length == m_fields.Length )
                        {
                            dataChanged = false;

                            for( int i = 0; i < newFields.Length; i++ )
                            {
                                if( ! m_fields[ i ].Equals( newFields[ i ] ) )
                                {
                                    dataChanged = true;
                                    break;
                                }
                            }
                        }
                    }
                }

                // Even when nothing changed, the old handlers are detached and the fresh fields
                // and stores replace the old ones. Unbinding first ensures no handler stays
                // attached to the previous manager or list.
                this.UnbindFromDataSource();

                m_currencyManager = newCurrencyManager;
                m_bindingList = newBindingList;
                m_dataList = newDataList;
                m_fields = newFields;
                m_fieldsDictionary = newFieldsDictionary;
                this.SubscribeToBindingEvents();
                bindingToAnotherObject = true;
                m_bound = true;
            }

            return bindingToAnotherObject;
        }

        private void SubscribeToBindingEvents()
        {
            if( m_currencyManager != null )
                m_currencyManager.ItemChanged += new ItemChangedEventHandler( this.CurrencyManager_ItemChanged );

            // A binding list that raises no notifications is not subscribed; its row updates come
            // only through the CurrencyManager's ItemChanged.
            if( ( m_bindingList != null ) && ( m_bindingList.SupportsChangeNotification ) )
                m_bindingList.ListChanged += new ListChangedEventHandler( this.BindingList_ListChanged );
        }

        private void CurrencyManager_ItemChanged( object sender, ItemChangedEventArgs e )
        {
            if( m_inForceDataBinding )
                return;

            int rowIndex = e.Index;
            bool hasBindingList = ( ( m_bindingList != null ) && ( m_bindingList.SupportsChangeNotification ) );

            // Example with 5 known rows: index -1 or 6 triggers a rebind, index 5 is ignored, and
            // index 0..4 falls to the branch below.
            if( ( rowIndex < 0 ) || ( rowIndex >= m_rowCount ) )
            {
                // Refresh the binding when the CurrencyManager position is reset (-1)
                // or when the index lies beyond the known rows.
                if( ( rowIndex == -1 ) || ( rowIndex > m_rowCount ) )
                    this.ForceDataBinding( m_dataSource, m_dataMember, hasBindingList, true );
            }
            else if( ! hasBindingList )
            {
                // Update the row.
                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Modified, rowIndex, rowIndex ) );
            }
        }

        private void BindingList_ListChanged( object sender, ListChangedEventArgs e )
        {
            if( m_inForceDataBinding )
                return;

            // The marker is set only if no operation has set it already, and the finally block
            // clears it only in that case. A SetDataBinding in progress therefore keeps ownership
            // of the marker.
            bool warnIfNotHandled = (m_dataBoundModificationOrigin == DataBoundModificationOrigin.None);

            if( warnIfNotHandled )
                m_dataBoundModificationOrigin = DataBoundModificationOrigin.DataSourceBinding;

            try
            {
                ListChangedType listChangedType = e.ListChangedType;

                // A change to the item properties can change the columns, so the binding is
                // rebuilt with the field rebuild forced.
                if( ( listChangedType == ListChangedType.PropertyDescriptorAdded ) ||
                    ( listChangedType == ListChangedType.PropertyDescriptorChanged ) ||
                    ( listChangedType == ListChangedType.PropertyDescriptorDeleted ) )
                {
                    this.ForceDataBinding( m_dataSource, m_dataMember, false, true );
                    return;
                }

                if( listChangedType == ListChangedType.Reset )
                {
                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                    return;
                }

                if( listChangedType == ListChangedType.ItemAdded )
                {
                    try
                    {
                        int newItemIndex = e.NewIndex;
                        // Measured against the count from the previous event, because
                        // InvokeOnDataChanged updates m_rowCount only afterwards. Example: 3 known
                        // rows and 4 items in the list gives 1, so the row is Inserted; a later
                        // ItemAdded with 4 items and 4 rows gives 0 and reports Commited.
                        int difference = m_dataList.Count - m_rowCount;

                        if( difference == 0 )
                        {
                            // Both branches raise the same Commited event; this branch also clears
                            // the remembered index of the inserted row.
                            if( m_lastInsertedItemIndex != -1 )
                            {
                                m_lastInsertedItemIndex = -1;
                                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Commited, newItemIndex, newItemIndex ) );
                            }
                            else
                            {
                                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Commited, newItemIndex, newItemIndex ) );
                            }
                        }
                        else if( difference == 1 )
                        {
                            m_lastInsertedItemIndex = newItemIndex;
                            this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Inserted, newItemIndex, newItemIndex ) );
                        }
                        else
                        {
                            // A jump of more than one item, or a shrink, cannot be mapped to a
                            // single row, so the whole view is reset.
                            this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                        }

                        return;
                    }
                    catch
                    {
                        // If a handler throws, listeners still get a Reset so their view matches
                        // the list, and then the exception continues up.
                        this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                        throw;
                    }
                }

                if( listChangedType == ListChangedType.ItemChanged )
                {
                    int itemIndex = e.NewIndex;

                    // An index beyond the known rows means the list and m_rowCount are out of
                    // step, so a full Reset is sent instead of a row update.
                    if( itemIndex < m_rowCount )
                    {
                        this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Modified, itemIndex, itemIndex ) );
                        return;
                    }

                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                    return;
                }

                if( listChangedType == ListChangedType.ItemDeleted )
                {
                    // The row is reported at NewIndex (OldIndex is -1), and m_rowCount drops in
                    // InvokeOnDataChanged.
                    int itemIndex = e.NewIndex;
                    this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Removed, itemIndex, itemIndex ) );
                    return;
                }

                if( listChangedType == ListChangedType.ItemMoved )
                {
                    int oldIndex = e.OldIndex;
                    int newIndex = e.NewIndex;
                    int newCount = m_dataList.Count;
                    int difference = newCount - m_rowCount;

                    // A negative OldIndex means the item appeared. It becomes an Inserted event
                    // only if the count grew by exactly one and NewIndex is in range; any other
                    // growth resets. If the count did not change, no event is raised.
                    if( oldIndex < 0 )
                    {
                        if( difference != 0 )
                        {
                            if( ( difference == 1 ) && ( newIndex >= 0 ) && ( newIndex <= newCount ) )
                            {
                                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Inserted, newIndex, newIndex ) );
                                return;
                            }

                            this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                            return;
                        }
                    }
                    else if( newIndex < 0 )
                    {
                        // A negative NewIndex is handled the other way round: a drop of exactly
                        // one item with OldIndex in range becomes Removed at OldIndex.
                        if( difference != 0 )
                        {
                            if( ( difference == -1 ) && ( oldIndex >= 0 ) && ( oldIndex <= newCount ) )
                            {
                                this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Removed, oldIndex, oldIndex ) );
                                return;
                            }

                            this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                            return;
                        }
                    }
                    else if( difference == 0 )
                    {
                        // Example with 5 rows and an unchanged count: a move from 1 to 3 reports
                        // Moved(1, 3). Indexes at or past 5 raise nothing.
                        if( ( newIndex < m_rowCount ) && ( oldIndex < m_rowCount ) )
                        {
                            this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Moved, oldIndex, newIndex ) );
                            return;
                        }
                    }
                    else
                    {
                        // Both indexes are valid but the count changed, which is not a plain move,
                        // so listeners are reset.
                        this.InvokeOnDataChanged( new DataChangedEventArgs( DataChangeType.Reset, -1, -1 ) );
                        return;
                    }
                }
            }
            finally
            {
                if( warnIfNotHandled )
                    m_dataBoundModificationOrigin = DataBoundModificationOrigin.None;
            }
        }

        private bool IsSameList( IList list1, IList list2 )
        {
            // Different DataView objects still count as the same list when they are on the same
            // table and show the same DataRow objects in the same order. For example, two views
            // with the same filter and sort match; one extra row in either view does not.
            if( list1 == list2 )
                return true;

            DataView dataView1 = ( list1 as DataView );
            DataView dataView2 = ( list2 as DataView );

            if( ( dataView1 == null ) || ( dataView2 == null ) )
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

            // Views are identical.
            return true;
        }

        private void CreateFields( ArrayType dataSourceArrayType, PropertyDescriptorCollection dataProperties, IList dataList, out FieldDescriptor[] fields, out Hashtable fieldsDictionary )
        {
            int fieldCount = 0;

            switch( dataSourceArrayType )
            {
                case ArrayType.JaggedArray:
                {
                    // The column count comes from the first row only: length 3 in row 0 gives
                    // fields "0", "1" and "2". An empty list or a null first row gives no fields.
                    fieldCount = ( ( dataList.Count > 0 ) && ( dataList[ 0 ] != null ) ) ? ( ( Array )dataList[ 0 ] ).GetLength( 0 ) : 0;
                    break;
                }

                case ArrayType.SystemTypeArray:
                {
                    fieldCount = 1;
                    break;
                }

                case ArrayType.NotAnArray:
                {
                    fieldCount = dataProperties.Count;
                    break;
                }

                default:
                    throw new InvalidOperationException( "Unhandled datatype." );
            }

            // The first switch only sizes the arrays; the second fills them, so both must handle
            // the same ArrayType cases.
            fields = new FieldDescriptor[ fieldCount ];
            fieldsDictionary = new Hashtable( fieldCount );

            switch( dataSourceArrayType )
            {
                case ArrayType.JaggedArray:
                {
                    Array dataArray = ( dataList as Array );
                    // Only read when fieldCount > 0, which means the first row was non-null, so
                    // dataList[0] can't be null here.
                    Type elementType = ( fieldCount > 0 ) ? dataList[ 0 ].GetType().GetElementType() : null;

                    for( int i = 0; i < fieldCount; i++ )
                    {
                        // Column names are the index formatted with the invariant culture, and
                        // these names are also the dictionary keys.
                        string name = i.ToString( CultureInfo.InvariantCulture );
                        FieldDescriptor fieldDescriptor = new FieldDescriptor( i, name, name, elementType, true, false, null, dataArray, dataSourceArrayType, dataList.Count );
                        fields[ i ] = fieldDescriptor;
                        fieldsDictionary.Add( name, fieldDescriptor );
                    }

                    break;
                }

                case ArrayType.SystemTypeArray:
                {
                    FieldDescriptor fieldDescriptor = new FieldDescriptor( 0, "0", "0", dataList.GetType().GetElementType(), true, false, null, dataList, dataSourceArrayType, dataList.Count );
                    fields[ 0 ] = fieldDescriptor;
                    fieldsDictionary.Add( "0", fieldDescriptor );

                    break;
                }

                case ArrayType.NotAnArray:
                {
                    for( int i = 0; i < fieldCount; i++ )
                    {
                        PropertyDescriptor propertyDescriptor = dataProperties[ i ];

                        FieldDescriptor fieldDescriptor = new FieldDescriptor( i, propertyDescriptor.Name, propertyDescriptor.DisplayName,
                            propertyDescriptor.PropertyType, true, propertyDescriptor.IsReadOnly, propertyDescriptor, dataList, dataSourceArrayType, dataList.Count );
                        fields[ i ] = fieldDescriptor;
                        // Keyed by Name, not DisplayName; a second property with the same Name
                        // would make Hashtable.Add throw.
                        fieldsDictionary.Add( fieldDescriptor.Name, fieldDescriptor );
                    }

                    break;
                }

                default:
                    throw new InvalidOperationException( "Unhandled datatype." );
            }
        }

        #region INTERNAL CLASSES

        internal class FieldDescriptor
        {
            /// <summary>
            /// Name, displayName and dataType must be non-null. When bound, the store wraps
            /// dataList according to its ArrayType and count is not used. When unbound,
            /// Nullable&lt;T&gt; is unwrapped first and count sets the size of a store chosen by
            /// exact type, with ObjectDataStore for all other types. Example: an unbound int? field
            /// gets an IntDataStore, but DataType still reports int?, because m_dataType was stored
            /// before the unwrap.
            /// </summary>
            public FieldDescriptor( int index, string name, string displayName,
                Type dataType, bool bound, bool readOnly, PropertyDescriptor propertyDescriptor,
                IList dataList, ArrayType dataSourceArrayType, int count )
            {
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

                if( bound )
                {
                    switch( dataSourceArrayType )
                    {
                        case ArrayType.JaggedArray:
                        {
                            m_dataStore = new JaggedArrayBoundStore( index, dataList as Array );

                            break;
                        }

                        case ArrayType.SystemTypeArray:
                        {
                            m_dataStore = new SystemTypeArrayBoundStore( dataList as Array );

                            break;
                        }

                        case ArrayType.NotAnArray:
                        {
                            m_dataStore = new PropertyBoundStore( propertyDescriptor, dataList );

                            break;
                        }
                    }

                    return;
                }
                else
                {
                    Type underlyingType = null;
                    if( dataType != null )
                        underlyingType = Nullable.GetUnderlyingType( dataType );
                    if( underlyingType != null )
                        dataType = underlyingType;
                }

                if( dataType == SystemTypes.BooleanType )
                {
                    m_dataStore = new BoolDataStore( count );
                }
                else if( dataType == SystemTypes.ByteType )
                {
                    m_dataStore = new ByteDataStore( count );
                }
                else if( dataType == SystemTypes.CharType )
                {
                    m_dataStore = new CharDataStore( count );
                }
                else if( dataType == SystemTypes.DateTimeType )
                {
                    m_dataStore = new DateTimeDataStore( count );
                }
                else if( dataType == SystemTypes.DecimalType )
                {
                    m_dataStore = new DecimalDataStore( count );
                }
                else if( dataType == SystemTypes.DoubleType )
                {
                    m_dataStore = new DoubleDataStore( count );
                }
                else if( dataType == SystemTypes.Int16Type )
                {
                    m_dataStore = new ShortDataStore( count );
                }
                else if( dataType == SystemTypes.Int32Type )
                {
                    m_dataStore = new IntDataStore( count );
                }
                else if( dataType == SystemTypes.Int64Type )
                {
                    m_dataStore = new LongDataStore( count );
                }
                else if( dataType == SystemTypes.SByteType )
                {
                    m_dataStore = new SByteDataStore( count );
                }
                else if( dataType == SystemTypes.SingleType )
                {
                    m_dataStore = new FloatDataStore( count );
                }
                else if( dataType == SystemTypes.TimeSpanType )
                {
                    m_dataStore = new TimeSpanDataStore( count );
                }
                else if( dataType == SystemTypes.UInt16Type )
                {
                    m_dataStore = new UShortDataStore( count );
                }
                else if( dataType == SystemTypes.UInt32Type )
                {
                    m_dataStore = new UIntDataStore( count );
                }
                else if( dataType == SystemTypes.UInt64Type )
                {
                    m_dataStore = new ULongDataStore( count );
                }
                else
                {
                    m_dataStore = new ObjectDataStore( count );
                }
            }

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

            #region Private Fields

            string m_name;
            string m_displayName;
            Type m_dataType;
            bool m_readOnly;

            DataStore m_dataStore;

            #endregion
        }

        #endregion

        #region PUBLIC FIELDS

        public const string DefaultDataMemberValue = "";

        #endregion

        #region PRIVATE STATIC FIELDS

        /// <summary>
        /// One shared zero-length array, so the Fields getter never allocates while unbound.
        /// </summary>
        private static FieldDescriptor[] EmptyFields = new FieldDescriptor[ 0 ];

        #endregion

        #region PRIVATE FIELDS

        private object m_dataSource;
        private string m_dataMember = DefaultDataMemberValue;
        private BindingContext m_bindingContext;

        /// <summary>
        /// Known row count: updated only by InvokeOnDataChanged and reset to 0 on unbind. Change
        /// notifications compare the list's count against it.
        /// </summary>
        private int m_rowCount;
        private bool m_bound;

        private CurrencyManager m_currencyManager;
        private IBindingList m_bindingList;
        private IList m_dataList;

        private FieldDescriptor[] m_fields;
        private Hashtable m_fieldsDictionary;
        /// <summary>
        /// Index of the last row reported as Inserted, or -1. It is cleared by the next ItemAdded
        /// that finds the count unchanged.
        /// </summary>
        private int m_lastInsertedItemIndex = -1;
        private bool m_inForceDataBinding;

        /// <summary>
        /// None while idle; set for the duration of SetDataBinding and of each ListChanged
        /// notification.
        /// </summary>
        private DataBoundModificationOrigin m_dataBoundModificationOrigin;

        #endregion
    }
}
