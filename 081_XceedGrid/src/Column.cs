/*
 * Defines a grid column whose settings live in a keyed property store. Each getter reads its key
 * and falls back to an overridable Default member, each setter skips explicitly stored equal
 * values, stores the value, refreshes the grid where needed and raises a matching Changed event,
 * and each Reset method removes the key. The column also keeps default cell editor and viewer
 * managers, found by data type in the GridControl's mappings or created on demand, and a
 * process-wide reference count decides when created ones are disposed. Changes to paintability,
 * fixed state and visible position are reported back to the containing ColumnList, and sorting
 * goes through the parent grid's SortedColumns and rolls back if resorting fails. A column needs a
 * non-empty field name before it joins a list; one parked on a future list is added to it when
 * Initialize runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Security.Permissions;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Reporting;
using Xceed.Grid.Viewers;
using Xceed.Utils;
using Xceed.Validation;

namespace Xceed.Grid
{
	/// <summary>
	/// SortDirectionChanged is the default event shown by designers. The design-time serializer and
	/// designer are named by assembly-qualified strings and resolved only in a design environment.
	/// </summary>
	[ DefaultEvent( "SortDirectionChanged" ) ]
	[ DesignerSerializer( "Xceed.Grid.Design.ColumnSerializer,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6",
	  "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" ) ]
	[ Designer( "Xceed.Grid.Design.ColumnDesigner,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
	public class Column : GridElement
	{
		/// <summary>
		/// Used by DefaultVisible, DefaultReadOnly, DefaultCanBeGrouped and DefaultCanBeSorted to
		/// give list-typed columns different defaults, with byte[] singled out through
		/// ByteArrayType.
		/// </summary>
		private static readonly Type IListType = typeof( IList );
		private static readonly Type ByteArrayType = typeof( byte[] );

		/// <summary>
		/// Cached Type of the base column class, exposed to the rest of the assembly.
		/// </summary>
		internal static Type ColumnType = typeof( Column );

		/// <summary>
		/// Each property uses one key for its slot in the element's property store and one for its
		/// handler list. Only the object identity matters, so every key is a fresh object.
		/// </summary>
		private static readonly object FixedPropertyKey = new object();
		private static readonly object FixedChangedEventKey = new object();
		private static readonly object CanBeGroupedPropertyKey = new object();
		private static readonly object CanBeGroupedChangedEventKey = new object();
		private static readonly object CanBeSortedPropertyKey = new object();
		private static readonly object CanBeSortedChangedEventKey = new object();
		private static readonly object CellEditorDisplayConditionsPropertyKey = new object();
		private static readonly object CellEditorDisplayConditionsChangedEventKey = new object();
		private static readonly object CellEditorPropertyKey = new object();
		private static readonly object CellEditorChangedEventKey = new object();
		private static readonly object CellEditorManagerPropertyKey = new object();
		private static readonly object CellEditorManagerChangedEventKey = new object();
		private static readonly object CellViewerPropertyKey = new object();
		private static readonly object CellViewerChangedEventKey = new object();
		private static readonly object CellViewerManagerPropertyKey = new object();
		private static readonly object CellViewerManagerChangedEventKey = new object();
		private static readonly object NullValuePropertyKey = new object();
		private static readonly object NullValueChangedEventKey = new object();
		private static readonly object NullTextPropertyKey = new object();
		private static readonly object NullTextChangedEventKey = new object();
		private static readonly object SortDirectionPropertyKey = new object();
		private static readonly object SortDirectionChangedEventKey = new object();
		private static readonly object TitlePropertyKey = new object();
		private static readonly object TitleChangedEventKey = new object();
		private static readonly object WidthPropertyKey = new object();
		private static readonly object WidthChangedEventKey = new object();
		private static readonly object MinWidthPropertyKey = new object();
		private static readonly object MinWidthChangedEventKey = new object();
		private static readonly object MaxWidthPropertyKey = new object();
		private static readonly object MaxWidthChangedEventKey = new object();
		private static readonly object VisibleIndexChangedEventKey = new object();
		private static readonly object DataComparerPropertyKey = new object();
		private static readonly object DataComparerChangedEventKey = new object();
		private static readonly object FormatSpecifierPropertyKey = new object();
		private static readonly object FormatSpecifierChangedEventKey = new object();
		private static readonly object FormatProviderPropertyKey = new object();
		private static readonly object FormatProviderChangedEventKey = new object();

		/// <summary>
		/// Reference counts for the default managers that columns created themselves, shared by
		/// every column in the process. All access locks on this dictionary, and a manager is
		/// disposed only when its count would fall below 1. Managers borrowed from a grid mapping
		/// never enter it.
		/// </summary>
		private static System.Collections.Generic.Dictionary<IDisposable, int> mg_cachedManagerToDispose = new System.Collections.Generic.Dictionary<IDisposable, int>();

		/// <summary>
		/// Set by Initialize(string) or the template constructor. Initialize(string) throws if it
		/// is already true, so a column's name and type are fixed once initialized.
		/// </summary>
		private bool m_initialized;

		private string m_fieldName = string.Empty;
		private int m_index = -1; // Index in the GridColumnList.
		/// <summary>
		/// int.MaxValue until a VisibleIndex is assigned.
		/// </summary>
		private int m_visibleIndex = int.MaxValue; // Index in the grid.
		private int m_paintIndex = -1; // Fixed or scrolling paint index (or -1 if it is not paintable).
		/// <summary>
		/// -1 marks an unlinked column. GetCanBePaintableAssumingParentIsPaintable then returns
		/// false, and GetPaintableAssumingParentIsPaintable returns false unless the grid shows
		/// unlinked columns.
		/// </summary>
		private int m_dataIndex = -1; // Index in m_containingList.ReadOnlyList.

		/// <summary>
		/// The flag beside each cached manager is true when the manager was borrowed from the
		/// GridControl mapping. The column does not count or dispose borrowed managers, only the
		/// ones it created.
		/// </summary>
		private CellEditorManager _cachedDefaultCellEditorManager;
		private bool _cachedFromEditorManagerList;
		private CellViewerManager _cachedDefaultCellViewerManager;
		private bool _cachedFromViewerManagerList;


		/// <summary>
		/// Drives the default editor and viewer lookup and the defaults for visibility, read-only
		/// state, grouping and sorting.
		/// </summary>
		private Type m_dataType;

		/// <summary>
		/// Set by the base DefaultCellEditor getter and cleared by DefaultCellEditorManager just
		/// before it reads DefaultCellEditor. This tells the manager getter whether an override of
		/// DefaultCellEditor went through the base implementation.
		/// </summary>
		private bool m_wentInDefaultCellEditor;
		/// <summary>
		/// The list that currently holds the column. ParentGrid and the paintable column counts
		/// come from it, and it is changed only through ContainingList.
		/// </summary>
		private Collections.ColumnList m_containingList;
		/// <summary>
		/// A list waiting for this column to be initialized. Initialize(string) adds the column to
		/// it and then clears the field.
		/// </summary>
		private Collections.ColumnList m_futurContainingList;



		/// <summary>
		/// Leaves the column uninitialized. Initialize must run before the column can be added to a
		/// list through its future list.
		/// </summary>
		public Column()
		{
		}

		/// <summary>
		/// The data type defaults to string.
		/// </summary>
		public Column( string fieldName )
			: this()
		{
			this.Initialize( fieldName, Xceed.Utils.SystemTypes.StringType );
		}

		public Column( string fieldName, Type dataType )
			: this()
		{
			this.Initialize( fieldName, dataType );
		}

		/// <summary>
		/// Calling again with the current name and type after initialization does nothing. Any
		/// other call on an initialized column reaches Initialize(string), which throws, so the
		/// name and type cannot change this way.
		/// </summary>
		public void Initialize( string name, Type dataType )
		{
			if( ( name == m_fieldName ) && m_initialized && ( dataType == m_dataType ) )
				return;

			// Bound columns get their name and type elsewhere, so this overload refuses them
			// before any state changes.
			if( this is DataBoundColumn )
				throw new NotSupportedException( "This Initialize overload cannot be called on a DataBoundColumn." );

			// Checked before the name is applied, so a null type leaves the column untouched.
			if( dataType == null )
				throw new ArgumentNullException( "dataType" );

			// The name is applied first. Any deferred add to the future list therefore happens
			// before SetDataType runs, while m_dataType still holds its earlier value.
			this.Initialize( name );
			this.SetDataType( dataType );
		}

		/// <summary>
		/// Validates the name, assigns it through SetFieldName, marks the column initialized and
		/// then completes a deferred add. Null throws ArgumentNullException and an empty string
		/// throws ArgumentException.
		/// </summary>
		internal void Initialize( string name )
		{
			if( m_initialized )
				throw new InvalidOperationException( "An attempt was made to call Initialize on an already initialized column." );

			if( name == null )
				throw new ArgumentNullException( "name" );
			if( name == string.Empty )
				throw new ArgumentException( "A column cannot be initialized unless it has a name.", "name" );

			// If the column already has a parent grid, SetFieldName enforces a unique name within
			// it.
			this.SetFieldName( name );
			// The flag is set before the deferred add, so the list receives a column that already
			// reports Initialized.
			m_initialized = true;

			if( m_futurContainingList != null )
			{
				// The future list is cleared after the add, so a later Initialize cannot add the
				// column twice.
				m_futurContainingList.InternalAdd( this );
				m_futurContainingList = null;
			}
		}

		internal bool Initialized
		{
			get
			{
				return m_initialized;
			}
		}

		/// <summary>
		/// Copies the name, data type, data index and visible index from an initialized template.
		/// The index, paint index and containing list keep their defaults, so the copy starts
		/// detached from any list.
		/// </summary>
		protected Column( Column template )
			: base( template )
		{
			if( !template.m_initialized )
				throw new InvalidOperationException( "Unable to create a column from the specified template. Make sure that the column template is initialized." );

			m_dataIndex = template.m_dataIndex;
			m_fieldName = template.m_fieldName;
			m_visibleIndex = template.m_visibleIndex;
			m_dataType = template.m_dataType;
			m_initialized = true;


			// Shares the template's cached managers. For created managers this raises the shared
			// reference count, so whichever of the two columns is released first leaves the
			// other's manager undisposed.
			this.SetCachedDefaultCellEditorManager( template.CachedDefaultCellEditorManager, template.CachedDefaultCellEditorManagerFromEditorManagerList );
			this.SetCachedDefaultCellViewerManager( template.CachedDefaultCellViewerManager, template.CachedDefaultCellViewerManagerFromViewerManagerList );
		}

		/// <summary>
		/// Releases this column's share of any created default managers.
		/// </summary>
		~Column()
		{
			// At the process's end the editors' window system may already be closed.
			if( Environment.HasShutdownStarted )
				return;

			// If shutdown has started, this release is skipped and the managers stay undisposed.
			this.DisposeCachedDefaultCellEditorManagerIfNeeded();
			this.DisposeCachedDefaultCellViewerManagerIfNeeded();
		}

		private CellEditorManager CachedDefaultCellEditorManager
		{
			get
			{
				return _cachedDefaultCellEditorManager;
			}
		}

		private bool CachedDefaultCellEditorManagerFromEditorManagerList
		{
			get
			{
				return _cachedFromEditorManagerList;
			}
		}

		/// <summary>
		/// Releases the current cache entry before storing the new one, so an owned manager being
		/// replaced has its count lowered, and is disposed at 1, before the new manager is
		/// registered.
		/// </summary>
		private void SetCachedDefaultCellEditorManager( CellEditorManager cellEditorManager, bool fromEditorManagerList )
		{
			this.DisposeCachedDefaultCellEditorManagerIfNeeded();

			_cachedDefaultCellEditorManager = cellEditorManager;
			_cachedFromEditorManagerList = fromEditorManagerList;

			this.AddCachedDefaultCellEditorManagerToDisposeIfNeeded();
		}

		/// <summary>
		/// Only created managers are counted. Borrowed ones belong to the grid's mapping.
		/// </summary>
		private void AddCachedDefaultCellEditorManagerToDisposeIfNeeded()
		{
			if( _cachedFromEditorManagerList )
				return;

			AddCachedManagerNotFromManagerList( _cachedDefaultCellEditorManager );
		}

		/// <summary>
		/// Adds one reference, starting at 1 for a new manager, and ignores null. For example, a
		/// column and its template copy holding the same created manager bring its count to 2.
		/// </summary>
		private static void AddCachedManagerNotFromManagerList( IDisposable manager )
		{
			if( manager == null )
				return;

			lock( mg_cachedManagerToDispose )
			{
				int count;
				if( mg_cachedManagerToDispose.TryGetValue( manager, out count ) )
					mg_cachedManagerToDispose[ manager ] = count + 1;
				else
					mg_cachedManagerToDispose.Add( manager, 1 );
			}
		}

		/// <summary>
		/// Clears both fields whatever the source, so afterward the column holds no cached manager
		/// and the flag reads false.
		/// </summary>
		private void DisposeCachedDefaultCellEditorManagerIfNeeded()
		{
			if( !_cachedFromEditorManagerList )
				DisposeCachedManagerNotFromManagerList( _cachedDefaultCellEditorManager );

			_cachedFromEditorManagerList = false;
			_cachedDefaultCellEditorManager = null;
		}

		/// <summary>
		/// Lowers the count and disposes the manager when the count was 1. For example, a count of
		/// 2 drops to 1 with no disposal, and the next call removes the entry and disposes the
		/// manager. Null and uncounted managers are ignored.
		/// </summary>
		private static void DisposeCachedManagerNotFromManagerList( IDisposable manager )
		{
			if( manager == null )
				return;

			lock( mg_cachedManagerToDispose )
			{
				int count;
				if( mg_cachedManagerToDispose.TryGetValue( manager, out count ) )
				{
					if( count == 1 )
					{
						mg_cachedManagerToDispose.Remove( manager );
						manager.Dispose();
					}
					else
						mg_cachedManagerToDispose[ manager ] = count - 1;
				}
			}
		}


		private CellViewerManager CachedDefaultCellViewerManager
		{
			get
			{
				return _cachedDefaultCellViewerManager;
			}
		}

		private bool CachedDefaultCellViewerManagerFromViewerManagerList
		{
			get
			{
				return _cachedFromViewerManagerList;
			}
		}

		/// <summary>
		/// Mirrors SetCachedDefaultCellEditorManager for viewers: the old viewer manager is
		/// released before the new one is stored and counted.
		/// </summary>
		private void SetCachedDefaultCellViewerManager( CellViewerManager cellViewerManager, bool fromViewerManagerList )
		{
			this.DisposeCachedDefaultCellViewerManagerIfNeeded();

			_cachedDefaultCellViewerManager = cellViewerManager;
			_cachedFromViewerManagerList = fromViewerManagerList;

			this.AddCachedDefaultCellViewerManagerToDisposeIfNeeded();
		}

		private void AddCachedDefaultCellViewerManagerToDisposeIfNeeded()
		{
			if( _cachedFromViewerManagerList )
				return;

			AddCachedManagerNotFromManagerList( _cachedDefaultCellViewerManager );
		}

		private void DisposeCachedDefaultCellViewerManagerIfNeeded()
		{
			if( !_cachedFromViewerManagerList )
				DisposeCachedManagerNotFromManagerList( _cachedDefaultCellViewerManager );

			_cachedFromViewerManagerList = false;
			_cachedDefaultCellViewerManager = null;
		}

		/// <summary>
		/// Reads the stored value if one exists and falls back to DefaultFixed otherwise. The other
		/// stored properties in this class follow the same pattern.
		/// </summary>
		[ Description(@"Indicates if the column is fixed.") ]
		[ Category( "Appearance" ) ]
		[ ApplyToDesigner( true ) ]
		public bool Fixed
		{
			get
			{
				object value = this.GetPropertyValue( FixedPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( bool )value;

				return this.DefaultFixed;
			}
			set
			{
				// The license check runs before the equality check, so an unlicensed call throws
				// even when the value would not change.
				GridControl gridControl = this.GridControl;
				if( gridControl != null )
					gridControl.VerifyLicense( FeatureID.FixedColumn );
				else
					Licenser.VerifyLicense( FeatureID.FixedColumn );

				// Only an explicitly stored value counts as equal. Assigning the default value to
				// an unset property still stores it and raises FixedChanged.
				if( this.IsPropertyDefined( FixedPropertyKey )
					&& value.Equals( this.GetPropertyValue( FixedPropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( FixedPropertyKey, value );

				// Tells the list about the move between fixed and scrolling sections. A column
				// becoming fixed passes its current PaintIndex and one leaving the fixed section
				// passes -1, along with the current scrolling paintable count.
				if( m_containingList != null )
				{
					if( value )
						m_containingList.InvokePaintableScrollingColumnChanged( this, this.PaintIndex, true, m_containingList.PaintableScrollingColumnCount );
					else
						m_containingList.InvokePaintableScrollingColumnChanged( this, -1, true, m_containingList.PaintableScrollingColumnCount );
				}

				this.OnFixedChanged( EventArgs.Empty );
			}
		}


		/// <summary>
		/// Subclasses can override this to change the value used while Fixed is not stored.
		/// </summary>
		protected virtual bool DefaultFixed
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Captures the effective value before removing the key, so the list is notified only if
		/// the effective value actually changes. FixedChanged is raised in either case.
		/// </summary>
		public void ResetFixed()
		{
			if( !this.IsPropertyDefined( FixedPropertyKey ) )
				return;

			bool oldFixedValue = this.Fixed;
			this.RemovePropertyValue( FixedPropertyKey );

			if( ( m_containingList != null ) && ( oldFixedValue != this.Fixed ) )
			{
				// This tests the old value, so the branches look inverted compared with the
				// setter: a column that was not fixed has just become fixed and passes its
				// PaintIndex.
				if( !oldFixedValue )
					m_containingList.InvokePaintableScrollingColumnChanged( this, this.PaintIndex, true, m_containingList.PaintableScrollingColumnCount );
				else
					m_containingList.InvokePaintableScrollingColumnChanged( this, -1, true, m_containingList.PaintableScrollingColumnCount );
			}

			this.OnFixedChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Found by name by the ComponentModel designer serialization, which writes Fixed only when
		/// it has been set explicitly. The other ShouldSerialize methods work the same way.
		/// </summary>
		private bool ShouldSerializeFixed()
		{
			return this.IsPropertyDefined( FixedPropertyKey );
		}

		/// <summary>
		/// Handlers are kept in the element's keyed handler store instead of a delegate field.
		/// </summary>
		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the Fixed property is changed." ) ]
		public event EventHandler FixedChanged
		{
			add
			{
				this.AddHandler( FixedChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( FixedChangedEventKey, value );
			}
		}

		/// <summary>
		/// RaiseEvent runs only here, so an override that skips the base call silences
		/// FixedChanged.
		/// </summary>
		protected virtual void OnFixedChanged( EventArgs e )
		{
			this.RaiseEvent( FixedChangedEventKey, e );
		}

		/// <summary>
		/// Unlike Fixed, this has no license check and no repaint. It only stores the value and
		/// raises the event.
		/// </summary>
		[ Description( "Indicates if the column can be used to group the data rows." ) ]
		[ Category( "Behavior" ) ]
		[ ApplyToDesigner( true ) ]
		public bool CanBeGrouped
		{
			get
			{
				object value = this.GetPropertyValue( CanBeGroupedPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( bool )value;

				return this.DefaultCanBeGrouped;
			}
			set
			{
				if( this.IsPropertyDefined( CanBeGroupedPropertyKey )
					&& value.Equals( this.GetPropertyValue( CanBeGroupedPropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( CanBeGroupedPropertyKey, value );

				this.OnCanBeGroupedChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// byte[] implements IList, so the condition holds only when the data type is byte[]. For
		/// example, byte[] gives false, while int or List&lt;int&gt; gives true.
		/// </summary>
		protected virtual bool DefaultCanBeGrouped
		{
			get
			{
				if( ( m_dataType != null )
					&& IListType.IsAssignableFrom( m_dataType )
					&& ByteArrayType.IsAssignableFrom( m_dataType ) )
					return false;

				return true;
			}
		}

		/// <summary>
		/// Removes the stored value and raises the event even if the default equals the removed
		/// value.
		/// </summary>
		public void ResetCanBeGrouped()
		{
			if( !this.IsPropertyDefined( CanBeGroupedPropertyKey ) )
				return;

			this.RemovePropertyValue( CanBeGroupedPropertyKey );

			this.OnCanBeGroupedChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeCanBeGrouped()
		{
			return this.IsPropertyDefined( CanBeGroupedPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CanBeGrouped property is changed." ) ]
		public event EventHandler CanBeGroupedChanged
		{
			add
			{
				this.AddHandler( CanBeGroupedChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CanBeGroupedChangedEventKey, value );
			}
		}

		protected virtual void OnCanBeGroupedChanged( EventArgs e )
		{
			this.RaiseEvent( CanBeGroupedChangedEventKey, e );
		}

		/// <summary>
		/// Same storage and event flow as CanBeGrouped.
		/// </summary>
		[ Description( "Indicates if the column can be sorted." ) ]
		[ Category( "Behavior" ) ]
		[ ApplyToDesigner( true ) ]
		public bool CanBeSorted
		{
			get
			{
				object value = this.GetPropertyValue( CanBeSortedPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( bool )value;

				return this.DefaultCanBeSorted;
			}
			set
			{
				if( this.IsPropertyDefined( CanBeSortedPropertyKey )
					&& value.Equals( this.GetPropertyValue( CanBeSortedPropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( CanBeSortedPropertyKey, value );

				this.OnCanBeSortedChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Returns false only for byte[], by the same test as DefaultCanBeGrouped.
		/// </summary>
		protected virtual bool DefaultCanBeSorted
		{
			get
			{
				if( ( m_dataType != null )
					&& IListType.IsAssignableFrom( m_dataType )
					&& ByteArrayType.IsAssignableFrom( m_dataType ) )
					return false;

				return true;
			}
		}

		public void ResetCanBeSorted()
		{
			if( !this.IsPropertyDefined( CanBeSortedPropertyKey ) )
				return;

			this.RemovePropertyValue( CanBeSortedPropertyKey );

			this.OnCanBeSortedChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeCanBeSorted()
		{
			return this.IsPropertyDefined( CanBeSortedPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CanBeSorted property is changed." ) ]
		public event EventHandler CanBeSortedChanged
		{
			add
			{
				this.AddHandler( CanBeSortedChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CanBeSortedChangedEventKey, value );
			}
		}

		protected virtual void OnCanBeSortedChanged( EventArgs e )
		{
			this.RaiseEvent( CanBeSortedChangedEventKey, e );
		}


		/// <summary>
		/// Changing when editors appear needs a repaint, so both the setter and
		/// ResetCellEditorDisplayConditions call SmartInvalidate(true, true) before raising the
		/// event.
		/// </summary>
		[ Description( @"Represents under what conditions cell editors are displayed." ) ]
		[ Category( @"Behavior" ) ]
		[ ApplyToDesigner( true ) ]
		public CellEditorDisplayConditions CellEditorDisplayConditions
		{
			get
			{
				object value = this.GetPropertyValue( CellEditorDisplayConditionsPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( CellEditorDisplayConditions )value;

				return this.DefaultCellEditorDisplayConditions;
			}
			set
			{
				// License verification goes through the grid when there is one, and through the
				// static Licenser otherwise.
				GridControl gridControl = this.GridControl;
				if( gridControl != null )
					gridControl.VerifyLicense( FeatureID.CellEditorDisplayConditions );
				else
					Licenser.VerifyLicense( FeatureID.CellEditorDisplayConditions );

				if( this.IsPropertyDefined( CellEditorDisplayConditionsPropertyKey )
					&& value.Equals( this.GetPropertyValue( CellEditorDisplayConditionsPropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( CellEditorDisplayConditionsPropertyKey, value );
				this.SmartInvalidate( true, true );

				this.OnCellEditorDisplayConditionsChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// Editors are not displayed under any condition by default.
		/// </summary>
		protected virtual CellEditorDisplayConditions DefaultCellEditorDisplayConditions
		{
			get
			{
				return CellEditorDisplayConditions.None;
			}
		}

		public void ResetCellEditorDisplayConditions()
		{
			if( !this.IsPropertyDefined( CellEditorDisplayConditionsPropertyKey ) )
				return;

			this.RemovePropertyValue( CellEditorDisplayConditionsPropertyKey );
			SmartInvalidate( true, true );
			this.OnCellEditorDisplayConditionsChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Internal rather than private, so other code in the assembly can ask whether the value
		/// was set explicitly.
		/// </summary>
		internal bool ShouldSerializeCellEditorDisplayConditions()
		{
			return this.IsPropertyDefined( CellEditorDisplayConditionsPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CellEditorDisplayConditions property is changed." ) ]
		public event EventHandler CellEditorDisplayConditionsChanged
		{
			add
			{
				this.AddHandler( CellEditorDisplayConditionsChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CellEditorDisplayConditionsChangedEventKey, value );
			}
		}

		protected virtual void OnCellEditorDisplayConditionsChanged( EventArgs e )
		{
			this.RaiseEvent( CellEditorDisplayConditionsChangedEventKey, e );
		}

		/// <summary>
		/// Storing an editor also wraps it in a new CellEditorManager and stores that as
		/// CellEditorManager. Reading CellEditorManager afterward returns the wrapper, not a
		/// manager from a mapping. Equality here is by reference.
		/// </summary>
		[ Browsable( false ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public ICellEditor CellEditor
		{
			get
			{
				object value = this.GetPropertyValue( CellEditorPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( ICellEditor )value;

				return this.DefaultCellEditor;
			}
			set
			{
				if( this.IsPropertyDefined( CellEditorPropertyKey )
					&& ( this.GetPropertyValue( CellEditorPropertyKey ) == value ) )
				{
					return;
				}

				this.SetPropertyValue( CellEditorPropertyKey, value );

				// A null editor stores an explicit null manager rather than resetting, so the
				// column then has no editor manager at all.
				if( value == null )
					this.SetCellEditorManager( null );
				else
					this.SetCellEditorManager( new CellEditorManager( value ) );

				this.OnCellEditorChanged( EventArgs.Empty );
			}
		}

		[ Browsable( false ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		protected virtual ICellEditor DefaultCellEditor
		{
			get
			{
				m_wentInDefaultCellEditor = true;

				this.UpdateCachedDefaultCellEditor();

				if( this.CachedDefaultCellEditorManager == null )
					return null;

				return this.CachedDefaultCellEditorManager.CellEditor;
			}
		}

		[ Browsable( false ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public void ResetCellEditor()
		{
			bool wasSet = false;

			if( this.IsPropertyDefined( CellEditorPropertyKey ) )
			{
				this.RemovePropertyValue( CellEditorPropertyKey );
				wasSet = true;
			}
			else if( this.CachedDefaultCellEditorManager != null )
			{
				wasSet = true;
			}

			if( wasSet )
			{
				this.ResetCellEditorManager();
				this.OnCellEditorChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeCellEditor()
		{
			return this.IsPropertyDefined( CellEditorPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CellEditor property is changed" ) ]
		[ Browsable( false ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public event EventHandler CellEditorChanged
		{
			add
			{
				this.AddHandler( CellEditorChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CellEditorChangedEventKey, value );
			}
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ Browsable( false ) ]
		protected virtual void OnCellEditorChanged( EventArgs e )
		{
			this.RaiseEvent( CellEditorChangedEventKey, e );
		}

		[ Description( "The CellEditorManager that will be used to edit the content of the column's cells." ) ]
		[ Category( "Data" ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ) ]
		[ TypeConverter( "Xceed.Grid.Design.CellEditorManagerTypeConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
		[ MergableProperty( false ) ]
		public CellEditorManager CellEditorManager
		{
			get
			{
				object value = this.GetPropertyValue( CellEditorManagerPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( CellEditorManager )value;

				return this.DefaultCellEditorManager;
			}
			set
			{
				GridControl gridControl = this.GridControl;
				if( gridControl != null )
					gridControl.VerifyLicense( FeatureID.CellEditorManager );
				else
					Licenser.VerifyLicense( FeatureID.CellEditorManager );

				this.SetCellEditorManager( value );
			}
		}

		/// <summary>
		/// If DefaultCellEditor runs the base getter, the flag comes back true and the cached
		/// manager itself is returned, so repeated reads give the same instance. An override that
		/// bypasses the base leaves the flag false, and each read then wraps its editor in a new
		/// manager, or returns null for a null editor.
		/// </summary>
		protected virtual CellEditorManager DefaultCellEditorManager
		{
			get
			{
				// Cleared first so that only this call's trip through the base DefaultCellEditor
				// can set it.
				m_wentInDefaultCellEditor = false;

				ICellEditor defaultCellEditor = this.DefaultCellEditor;

				if( m_wentInDefaultCellEditor )
					return this.CachedDefaultCellEditorManager;

				if( defaultCellEditor == null )
					return null;

				return new CellEditorManager( defaultCellEditor );
			}
		}

		/// <summary>
		/// Acts only when a manager was stored. The cached default is dropped before the key is
		/// removed, so the next read rebuilds it from the current data type and mappings.
		/// </summary>
		public void ResetCellEditorManager()
		{
			if( this.IsPropertyDefined( CellEditorManagerPropertyKey ) )
			{
				this.DisposeCachedDefaultCellEditorManagerIfNeeded();
				this.RemovePropertyValue( CellEditorManagerPropertyKey );
				this.SmartInvalidate( true, true );
				this.OnCellEditorManagerChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeCellEditorManager()
		{
			return this.IsPropertyDefined( CellEditorManagerPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CellEditorManager property is changed" ) ]
		public event EventHandler CellEditorManagerChanged
		{
			add
			{
				this.AddHandler( CellEditorManagerChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CellEditorManagerChangedEventKey, value );
			}
		}

		protected virtual void OnCellEditorManagerChanged( EventArgs e )
		{
			this.RaiseEvent( CellEditorManagerChangedEventKey, e );
		}

		/// <summary>
		/// Storing the same reference again does nothing. The shared
		/// CellEditorManager.DefaultCellEditorManager instance resets the property instead, so the
		/// column goes back to computing its default.
		/// </summary>
		private void SetCellEditorManager( CellEditorManager value )
		{
			if( this.IsPropertyDefined( CellEditorManagerPropertyKey )
				&& ( value == this.GetPropertyValue( CellEditorManagerPropertyKey ) as CellEditorManager ) )
			{
				return;
			}

			if( value == CellEditorManager.DefaultCellEditorManager )
			{
				this.ResetCellEditorManager();
				return;
			}

			this.SetPropertyValue( CellEditorManagerPropertyKey, value );

			// A repaint is requested only for a null or in-place manager. The change event is
			// raised in every case.
			if( ( value == null ) || value.InPlace )
				this.SmartInvalidate( true, true );

			this.OnCellEditorManagerChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Works in two stages on every default read. With a grid, the mapping entry for the data
		/// type, or the mapping's own default, becomes the cache as a borrowed manager. If there is
		/// neither, or no grid, a borrowed cache is dropped. If the cache is still not borrowed, a
		/// default manager type is chosen from the data type, and a new owned manager is created
		/// only when the cache is empty or has a different runtime type.
		/// </summary>
		private void UpdateCachedDefaultCellEditor()
		{
			GridControl _gridControl = this.GridControl;

			if( _gridControl != null )
			{
				CellEditorManager defaultEditorManager = null;

				Collections.CellEditorManagerDictionary cellEditorManagerMapping = _gridControl.CellEditorManagerMapping;

				defaultEditorManager = cellEditorManagerMapping[ m_dataType ];
				if( defaultEditorManager == null )
					defaultEditorManager = cellEditorManagerMapping.DefaultEditorManager;

				if( defaultEditorManager == null )
				{
					if( this.CachedDefaultCellEditorManagerFromEditorManagerList )
						this.DisposeCachedDefaultCellEditorManagerIfNeeded();
				}
				else
					this.SetCachedDefaultCellEditorManager( defaultEditorManager, true );
			}
			else if( this.CachedDefaultCellEditorManagerFromEditorManagerList )
				this.DisposeCachedDefaultCellEditorManagerIfNeeded();

			// Reached when no mapping applies. An owned manager cached earlier is kept and checked
			// against the expected type.
			if( !this.CachedDefaultCellEditorManagerFromEditorManagerList )
			{
				// Chooses between the two families of default managers, with separate type lookup
				// and creation calls for each.
				bool supportsCellEditorManager = CellEditorManagerCore.SupportsCellEditorManager( this.GridControl );

				Type defaultManagerType;
				if( supportsCellEditorManager )
					defaultManagerType = CellEditorManagerCore.GetDefaultEditorManagerType( m_dataType );
				else
					defaultManagerType = CellEditorManagerCore.GetDefaultIEditorManagerType( m_dataType );

				// No default exists for this data type, so any cached manager, which here is
				// always an owned one, is released.
				if( defaultManagerType == null )
				{
					if( this.CachedDefaultCellEditorManager != null )
						this.DisposeCachedDefaultCellEditorManagerIfNeeded();
				}
				else if( ( this.CachedDefaultCellEditorManager == null )
					|| ( defaultManagerType != this.CachedDefaultCellEditorManager.GetType() ) )
				{
					if( supportsCellEditorManager )
						this.SetCachedDefaultCellEditorManager( CellEditorManagerCore.CreateDefaultCellEditorManager( m_dataType, _gridControl ), false );
					else
						this.SetCachedDefaultCellEditorManager( CellEditorManagerCore.CreateDefaultICellEditorManager( m_dataType ), false );
				}
			}
		}

		/// <summary>
		/// Mirrors CellEditor: the viewer is stored and also wrapped in a new CellViewerManager,
		/// and null stores an explicit null manager.
		/// </summary>
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ Browsable( false ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public ICellViewer CellViewer
		{
			get
			{
				object value = this.GetPropertyValue( CellViewerPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( ICellViewer )value;

				return this.DefaultCellViewer;
			}
			set
			{
				if( this.IsPropertyDefined( CellViewerPropertyKey )
					&& ( this.GetPropertyValue( CellViewerPropertyKey ) == value ) )
				{
					return;
				}

				this.SetPropertyValue( CellViewerPropertyKey, value );

				if( value == null )
					this.SetCellViewerManager( null );
				else
					this.SetCellViewerManager( new CellViewerManager( value ) );

				this.OnCellViewerChanged( EventArgs.Empty );
			}
		}


		/// <summary>
		/// Refreshes the cached default viewer manager and returns its viewer, or null. Unlike
		/// DefaultCellEditor, no flag is set.
		/// </summary>
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		protected virtual ICellViewer DefaultCellViewer
		{
			get
			{
				this.UpdateCachedDefaultCellViewer();

				if( this.CachedDefaultCellViewerManager == null )
					return null;

				return this.CachedDefaultCellViewerManager.CellViewer;
			}
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public void ResetCellViewer()
		{
			bool wasSet = false;

			if( this.IsPropertyDefined( CellViewerPropertyKey ) )
			{
				this.RemovePropertyValue( CellViewerPropertyKey );
				wasSet = true;
			}
			else if( this.CachedDefaultCellViewerManager != null )
			{
				wasSet = true;
			}

			if( wasSet )
			{
				this.ResetCellViewerManager();
				this.OnCellViewerChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeCellViewer()
		{
			return this.IsPropertyDefined( CellViewerPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CellViewer property is changed" ) ]
		[ Browsable( false ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		public event EventHandler CellViewerChanged
		{
			add
			{
				this.AddHandler( CellViewerChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CellViewerChangedEventKey, value );
			}
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		protected virtual void OnCellViewerChanged( EventArgs e )
		{
			this.RaiseEvent( CellViewerChangedEventKey, e );
		}


		[ Description( "The CellViewerManager that will be used to view the content of the column's cells." ) ]
		[ Category( "Appearance" ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Visible ) ]
		[ TypeConverter( "Xceed.Grid.Design.CellViewerManagerTypeConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
		[ MergableProperty( false ) ]
		public CellViewerManager CellViewerManager
		{
			get
			{
				object value = this.GetPropertyValue( CellViewerManagerPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( CellViewerManager )value;

				return this.DefaultCellViewerManager;
			}
			set
			{
				GridControl gridControl = this.GridControl;
				if( gridControl != null )
					gridControl.VerifyLicense( FeatureID.CellViewerManager );
				else
					Licenser.VerifyLicense( FeatureID.CellViewerManager );

				this.SetCellViewerManager( value );
			}
		}

		/// <summary>
		/// If neither a cached manager nor a default viewer exists, the result is null. If the
		/// cached manager already holds the default viewer, which is the case when
		/// DefaultCellViewer is not overridden, the same cached instance is returned each time.
		/// Otherwise a new wrapper is built around the overriding viewer on each read.
		/// </summary>
		protected virtual CellViewerManager DefaultCellViewerManager
		{
			get
			{
				this.UpdateCachedDefaultCellViewer();

				// DefaultCellViewer refreshes the cache again itself. The value it returns is what
				// the cached manager is compared against below.
				ICellViewer defaultCellViewer = this.DefaultCellViewer;

				if( ( this.CachedDefaultCellViewerManager == null ) && ( defaultCellViewer == null ) )
					return this.CachedDefaultCellViewerManager;

				if( ( this.CachedDefaultCellViewerManager != null )
					&& ( this.CachedDefaultCellViewerManager.CellViewer == defaultCellViewer ) )
				{
					return this.CachedDefaultCellViewerManager;
				}

				if( defaultCellViewer == null )
					return null;

				return new CellViewerManager( defaultCellViewer );
			}
		}

		/// <summary>
		/// Mirrors ResetCellEditorManager: the cached default is dropped so that the next read
		/// rebuilds it.
		/// </summary>
		public void ResetCellViewerManager()
		{
			if( this.IsPropertyDefined( CellViewerManagerPropertyKey ) )
			{
				this.DisposeCachedDefaultCellViewerManagerIfNeeded();
				this.RemovePropertyValue( CellViewerManagerPropertyKey );
				this.SmartInvalidate( true, true );
				this.OnCellViewerManagerChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeCellViewerManager()
		{
			return this.IsPropertyDefined( CellViewerManagerPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the CellViewerManager property is changed" ) ]
		public event EventHandler CellViewerManagerChanged
		{
			add
			{
				this.AddHandler( CellViewerManagerChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( CellViewerManagerChangedEventKey, value );
			}
		}

		protected virtual void OnCellViewerManagerChanged( EventArgs e )
		{
			this.RaiseEvent( CellViewerManagerChangedEventKey, e );
		}

		/// <summary>
		/// Same skip and reset rules as SetCellEditorManager, but it always repaints, whatever kind
		/// of manager is stored.
		/// </summary>
		private void SetCellViewerManager( CellViewerManager value )
		{
			if( this.IsPropertyDefined( CellViewerManagerPropertyKey )
				&& ( value == this.GetPropertyValue( CellViewerManagerPropertyKey ) as CellViewerManager ) )
			{
				return;
			}

			if( value == CellViewerManager.DefaultCellViewerManager )
			{
				this.ResetCellViewerManager();
				return;
			}

			this.SetPropertyValue( CellViewerManagerPropertyKey, value );

			this.SmartInvalidate( true, true );

			this.OnCellViewerManagerChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Follows the same two-stage lookup as UpdateCachedDefaultCellEditor, using the grid's
		/// viewer mapping and the viewer manager factory calls.
		/// </summary>
		private void UpdateCachedDefaultCellViewer()
		{
			GridControl _gridControl = this.GridControl;

			if( _gridControl != null )
			{
				Collections.CellViewerManagerDictionary cellViewerManagerMapping = _gridControl.CellViewerManagerMapping;
				CellViewerManager defaultViewerManager = null;

				defaultViewerManager = cellViewerManagerMapping[ m_dataType ];
				if( defaultViewerManager == null )
					defaultViewerManager = cellViewerManagerMapping.DefaultViewerManager;

				if( defaultViewerManager == null )
				{
					if( this.CachedDefaultCellViewerManagerFromViewerManagerList )
						this.DisposeCachedDefaultCellViewerManagerIfNeeded();
				}
				else
					this.SetCachedDefaultCellViewerManager( defaultViewerManager, true );
			}
			else if( this.CachedDefaultCellViewerManagerFromViewerManagerList )
				this.DisposeCachedDefaultCellViewerManagerIfNeeded();

			if( !this.CachedDefaultCellViewerManagerFromViewerManagerList )
			{
				bool supportsCellViewerManager = CellViewerManagerCore.SupportsCellViewerManager( this.GridControl );

				Type defaultManagerType;
				if( supportsCellViewerManager )
					defaultManagerType = CellViewerManagerCore.GetDefaultViewerManagerType( m_dataType );
				else
					defaultManagerType = CellViewerManagerCore.GetDefaultIViewerManagerType( m_dataType );

				if( defaultManagerType == null )
				{
					if( this.CachedDefaultCellViewerManager != null )
						this.DisposeCachedDefaultCellViewerManagerIfNeeded();
				}
				else if( ( this.CachedDefaultCellViewerManager == null )
					|| ( defaultManagerType != this.CachedDefaultCellViewerManager.GetType() ) )
				{
					if( supportsCellViewerManager )
						this.SetCachedDefaultCellViewerManager( CellViewerManagerCore.CreateDefaultCellViewerManager( m_dataType, _gridControl ), false );
					else
						this.SetCachedDefaultCellViewerManager( CellViewerManagerCore.CreateDefaultICellViewerManager( m_dataType ), false );
				}
			}
		}

		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ Browsable( false ) ]
		[ Category( "Behavior" ) ]
		[ ApplyToDesigner( false ) ]
		[ Description( "The null (Nothing in Visual Basic) value of the column." ) ]
		public object NullValue
		{
			get
			{
				object value = this.GetPropertyValue( NullValuePropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return value;

				return this.DefaultNullValue;
			}
			set
			{
				if( this.IsPropertyDefined( NullValuePropertyKey )
					&& object.Equals( value, this.GetPropertyValue( NullValuePropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( NullValuePropertyKey, value );
				SmartInvalidate( false, true );
				this.OnNullValueChanged( EventArgs.Empty );
			}
		}

		protected virtual object DefaultNullValue
		{
			get
			{
				return null;
			}
		}

		public void ResetNullValue()
		{
			if( !this.IsPropertyDefined( NullValuePropertyKey ) )
				return;

			this.RemovePropertyValue( NullValuePropertyKey );
			SmartInvalidate( false, true );
			this.OnNullValueChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeNullValue()
		{
			return this.IsPropertyDefined( NullValuePropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the NullValue property is changed." ) ]
		public event EventHandler NullValueChanged
		{
			add
			{
				this.AddHandler( NullValueChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( NullValueChangedEventKey, value );
			}
		}

		protected virtual void OnNullValueChanged( EventArgs e )
		{
			this.RaiseEvent( NullValueChangedEventKey, e );
		}

		[ Description( "The text that is displayed when the cell contains a null reference." ) ]
		[ Category( "Appearance" ) ]
		[ AmbientValue( null ) ]
		[ Localizable( true ) ]
		[ ApplyToDesigner( false ) ]
		public string NullText
		{
			get
			{
				object value = this.GetPropertyValue( NullTextPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( string )value;

				return this.DefaultNullText;
			}
			set
			{
				if( value == null )
				{
					this.ResetNullText();
					return;
				}

				if( this.IsPropertyDefined( NullTextPropertyKey )
					&& value.Equals( this.GetPropertyValue( NullTextPropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( NullTextPropertyKey, value );
				SmartInvalidate( false, true );
				this.OnNullTextChanged( EventArgs.Empty );
			}
		}

		protected virtual string DefaultNullText
		{
			get
			{
				return string.Empty;
			}
		}


		public void ResetNullText()
		{
			if( !this.IsPropertyDefined( NullTextPropertyKey ) )
				return;

			this.RemovePropertyValue( NullTextPropertyKey );
			SmartInvalidate( false, true );
			this.OnNullTextChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeNullText()
		{
			return this.IsPropertyDefined( NullTextPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the NullText property is changed." ) ]
		public event EventHandler NullTextChanged
		{
			add
			{
				this.AddHandler( NullTextChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( NullTextChangedEventKey, value );
			}
		}

		protected virtual void OnNullTextChanged( EventArgs e )
		{
			this.RaiseEvent( NullTextChangedEventKey, e );
		}

		[ ApplyToDesigner( true ) ]
		[ Category( "Data" ) ]
		[ Description( "Indicates the direction in which the column is sorted." ) ]
		public SortDirection SortDirection
		{
			get
			{
				object value = this.GetPropertyValue( SortDirectionPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( SortDirection )value;

				return this.DefaultSortDirection;
			}
			set
			{
				if( this.IsPropertyDefined( SortDirectionPropertyKey )
					&& value.Equals( this.GetPropertyValue( SortDirectionPropertyKey ) ) )
				{
					return;
				}

				this.SetSortDirection( value, true );
			}
		}

		protected virtual SortDirection DefaultSortDirection
		{
			get
			{
				return SortDirection.None;
			}
		}

		/// <summary>
		/// Applies the default direction through SetSortDirection first, then removes the key. For
		/// example, a sorted column in a grid is taken out of SortedColumns before its stored value
		/// is dropped.
		/// </summary>
		public void ResetSortDirection()
		{
			if( !this.IsPropertyDefined( SortDirectionPropertyKey ) )
				return;

			this.SetSortDirection( this.DefaultSortDirection, true );
			this.RemovePropertyValue( SortDirectionPropertyKey );
		}

		private bool ShouldSerializeSortDirection()
		{
			return this.IsPropertyDefined( SortDirectionPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the SortDirection property is changed." ) ]
		public event EventHandler SortDirectionChanged
		{
			add
			{
				this.AddHandler( SortDirectionChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( SortDirectionChangedEventKey, value );
			}
		}

		protected virtual void OnSortDirectionChanged( EventArgs e )
		{
			this.RaiseEvent( SortDirectionChangedEventKey, e );
		}

		/// <summary>
		/// When adjustment is requested and a parent grid exists, adding the column to
		/// SortedColumns or removing it is left to that list, and the method returns without
		/// storing anything itself. Otherwise it stores the direction, resorts the grid and updates
		/// the matching group level if the direction changed, and raises the event. If anything
		/// throws, the previous stored state is restored and the exception rethrown.
		/// </summary>
		internal void SetSortDirection( SortDirection sortDirection, bool adjustSortedColumnList )
		{
			// Handle internally using the SortedColumns list.

			bool addedOrRemoved = false;
			if( adjustSortedColumnList )
			{
				DetailGrid dg = this.ParentGrid;
				if( dg != null )
				{
					// An index of -1 means the column is not currently sorted.
					int sortedIndex = dg.SortedColumns.IndexOf( this );
					if( sortedIndex == -1 )
					{
						switch( sortDirection )
						{
							// no direction => no further processing
							case SortDirection.None:
								break;

							case SortDirection.Ascending:
								// The boolean passed to Add is true for ascending and false for
								// descending.
								dg.SortedColumns.Add( this, true );
								addedOrRemoved = true;
								break;

							case SortDirection.Descending:
								dg.SortedColumns.Add( this, false );
								addedOrRemoved = true;
								break;

							default:
								// Any value outside the three known directions throws before any
								// state changes.
								throw new GridInternalException(
									"An unexpected value was passed as the SortDirection parameter : " + sortDirection + "." );
						}
					}
					else //sortedIndex != -1 ie already in the sort columns list
					{
						// A column already in the list keeps its place when only the direction
						// changes, and falls through to direct storage below.
						switch( sortDirection )
						{
							// It is already in the sortedList : the sortDirection will be set afterwards
							case SortDirection.Ascending:
							case SortDirection.Descending:
								break;

							case SortDirection.None:
								dg.SortedColumns.Remove( this );
								addedOrRemoved = true;
								break;

							default:
								throw new GridInternalException(
									"An unexpected value was passed as the SortDirection parameter : " + sortDirection + "." );
						}
					}
				}
			}

			if( addedOrRemoved )
				return;

			// Handle the column's SortDirection property directly.
			bool valueIsPresent = this.IsPropertyDefined( SortDirectionPropertyKey );
			// The old effective value may come from DefaultSortDirection, and comparing with it
			// decides whether a resort is needed.
			SortDirection oldDirection = this.SortDirection;

			// Stored before the resort and before the event handlers run, so both see the new
			// direction.
			this.SetPropertyValue( SortDirectionPropertyKey, sortDirection );
			try
			{
				if( oldDirection != sortDirection )
				{
					// We'll resort the Grid if it's currently part of 
					// a user interface.
					DetailGrid dg = this.ParentGrid;
					if( dg != null )
					{
						dg.ResortDataRows();

						// The group level grouping by this column's field name follows the new
						// direction.
						GroupLevel groupLevel = FindGroupLevel( this.FieldName );
						if( groupLevel != null )
							groupLevel.SortDirection = sortDirection;
					}
				}

				this.OnSortDirectionChanged( EventArgs.Empty ); // Stay inside the try block in case this event handler calls a protected method.
			}
			catch
			{
				// Rolls back to exactly the earlier state: the old value if one was stored, or no
				// stored value at all.
				if( valueIsPresent )
					this.SetPropertyValue( SortDirectionPropertyKey, oldDirection );
				else
					this.RemovePropertyValue( SortDirectionPropertyKey );
				throw;
			}
		}

		[ Category( "Data" ) ]
		[ Description( "The field name of the column." ) ]
		public string FieldName
		{
			get
			{
				return m_fieldName;
			}
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ Browsable( false ) ]
		public void SetFieldName( string value )
		{
			DetailGrid dg = this.ParentGrid;
			if( dg != null )
			{
				Collections.ColumnList columns = dg.Columns;

				int index = columns.IndexOf( value );
				if( ( index >= 0 ) && ( dg.Columns[ index ] != this ) )
					throw new ArgumentException( "FieldName must be unique within a grid." );

				columns.UpdateColumnName( this, value );
			}

			m_fieldName = value;
		}

		[ Category( "Appearance" ) ]
		[ Description( "The title of the column." ) ]
		[ AmbientValue( null ) ]
		[ Localizable( true ) ]
		[ ApplyToDesigner( true ) ]
		public string Title
		{
			get
			{
				object value = this.GetPropertyValue( TitlePropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( string )value;

				return this.DefaultTitle;
			}
			set
			{
				if( value == null )
				{
					this.ResetTitle();
					return;
				}

				if( this.IsPropertyDefined( TitlePropertyKey )
					&& value.Equals( this.GetPropertyValue( TitlePropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( TitlePropertyKey, value );
				SmartInvalidate( false, true );

				this.OnTitleChanged( EventArgs.Empty );
			}
		}

		protected virtual string DefaultTitle
		{
			get
			{
				return this.FieldName;
			}
		}

		public void ResetTitle()
		{
			if( !this.IsPropertyDefined( TitlePropertyKey ) )
				return;

			this.RemovePropertyValue( TitlePropertyKey );
			SmartInvalidate( false, true );

			this.OnTitleChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeTitle()
		{
			return this.IsPropertyDefined( TitlePropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the Title property is changed." ) ]
		public event EventHandler TitleChanged
		{
			add
			{
				this.AddHandler( TitleChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( TitleChangedEventKey, value );
			}
		}

		protected virtual void OnTitleChanged( EventArgs e )
		{
			this.RaiseEvent( TitleChangedEventKey, e );
		}

		[ Category( "Appearance" ) ]
		[ Description( "The width of the column in pixels." ) ]
		[ ApplyToDesigner( true ) ]
		[ Localizable( true ) ]
		[ AmbientValue( int.MinValue ) ]
		public int Width
		{
			get
			{
				object value = this.GetPropertyValue( WidthPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( int )value;

				return DefaultWidth;
			}
			set
			{
				if( value == int.MinValue )
				{
					this.ResetWidth();
					return;
				}
				if( this.IsPropertyDefined( WidthPropertyKey )
					&& value.Equals( this.GetPropertyValue( WidthPropertyKey ) ) )
				{
					return;
				}

				int minWidth = this.MinWidth;
				int maxWidth = this.MaxWidth;

				if( ( value < minWidth )
					|| ( ( maxWidth != -1 ) && ( value > maxWidth ) ) )
				{
					throw new ArgumentOutOfRangeException( "Width", value,
															"The width of the column must be greater than or equal to MinWidth and " +
															"less than or equal to MaxWidth." );
				}
				this.SetPropertyValue( WidthPropertyKey, value );

				// The grid recomputes its layout rectangles before WidthChanged is raised.
				DetailGrid dg = this.ParentGrid;
				if( dg != null )
					dg.UpdateRectangles();

				this.OnWidthChanged( EventArgs.Empty );
			}
		}


		/// <summary>
		/// Used whenever no width has been stored.
		/// </summary>
		protected virtual int DefaultWidth
		{
			get
			{
				return 100;
			}
		}

		/// <summary>
		/// Restores the default of 100 without checking it against MinWidth or MaxWidth, then
		/// updates the layout and raises the event.
		/// </summary>
		public void ResetWidth()
		{
			if( !this.IsPropertyDefined( WidthPropertyKey ) )
				return;

			this.RemovePropertyValue( WidthPropertyKey );

			DetailGrid dg = this.ParentGrid;
			if( dg != null )
				dg.UpdateRectangles();

			this.OnWidthChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeWidth()
		{
			return this.IsPropertyDefined( WidthPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the Width property is changed." ) ]
		public event EventHandler WidthChanged
		{
			add
			{
				this.AddHandler( WidthChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( WidthChangedEventKey, value );
			}
		}

		protected virtual void OnWidthChanged( EventArgs e )
		{
			this.RaiseEvent( WidthChangedEventKey, e );
		}

		[ Category( "Behavior" ) ]
		[ Description( "The minimum width of the column, in pixels." ) ]
		[ ApplyToDesigner( true ) ]
		[ Localizable( true ) ]
		[ AmbientValue( int.MinValue ) ]
		[ RefreshProperties( RefreshProperties.All ) ]
		public int MinWidth
		{
			get
			{
				object value = this.GetPropertyValue( MinWidthPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( int )value;

				return this.DefaultMinWidth;
			}
			set
			{
				if( value == int.MinValue )
				{
					this.ResetMinWidth();
					return;
				}
				if( this.IsPropertyDefined( MinWidthPropertyKey )
					&& value.Equals( this.GetPropertyValue( MinWidthPropertyKey ) ) )
				{
					return;
				}

				if( value < 0 )
					throw new ArgumentOutOfRangeException( "MinWidth", value, "The value of the MinWidth property cannot be less than 0." );

				this.SetPropertyValue( MinWidthPropertyKey, value );

				int newMinWidth = this.MinWidth;
				int maxWidth = this.MaxWidth;

				// MaxWidth must be raised first, because the Width setter rejects values above
				// MaxWidth. Setting Width to 80 while MaxWidth is still 50 would throw.
				if( ( maxWidth != -1 ) && ( newMinWidth > maxWidth ) )
					this.MaxWidth = newMinWidth;

				if( newMinWidth > this.Width )
					this.Width = newMinWidth;

				this.OnMinWidthChanged( EventArgs.Empty );
			}
		}

		protected virtual int DefaultMinWidth
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Applies the same MaxWidth and then Width adjustments to the default minimum. With the
		/// base default of 0, neither adjustment can take effect.
		/// </summary>
		public void ResetMinWidth()
		{
			if( !this.IsPropertyDefined( MinWidthPropertyKey ) )
				return;


			this.RemovePropertyValue( MinWidthPropertyKey );
			int minWidth = this.MinWidth;
			int maxWidth = this.MaxWidth;

			if( ( maxWidth != -1 ) && ( minWidth > maxWidth ) )
				this.MaxWidth = minWidth;

			if( minWidth > this.Width )
				this.Width = minWidth;

			this.OnMinWidthChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeMinWidth()
		{
			return this.IsPropertyDefined( MinWidthPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the MinWidth property is changed." ) ]
		public event EventHandler MinWidthChanged
		{
			add
			{
				this.AddHandler( MinWidthChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( MinWidthChangedEventKey, value );
			}
		}

		protected virtual void OnMinWidthChanged( EventArgs e )
		{
			this.RaiseEvent( MinWidthChangedEventKey, e );
		}

		[ Category( "Behavior" ) ]
		[ Description( "The maximum width of the column, in pixels." ) ]
		[ ApplyToDesigner( true ) ]
		[ Localizable( true ) ]
		[ AmbientValue( int.MinValue ) ]
		[ RefreshProperties( RefreshProperties.All ) ]
		public int MaxWidth
		{
			get
			{
				object value = this.GetPropertyValue( MaxWidthPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( int )value;

				return this.DefaultMaxWidth;
			}
			set
			{
				if( value == int.MinValue )
				{
					this.ResetMaxWidth();
					return;
				}
				if( this.IsPropertyDefined( MaxWidthPropertyKey )
					&& value.Equals( this.GetPropertyValue( MaxWidthPropertyKey ) ) )
				{
					return;
				}

				if( value < -1 )
					throw new ArgumentOutOfRangeException( "MaxWidth", value, "The value of the MaxWidth property cannot be less than -1." );

				this.SetPropertyValue( MaxWidthPropertyKey, value );

				int minWidth = this.MinWidth;
				int newMaxWidth = this.MaxWidth;

				if( newMaxWidth != -1 )
				{
					if( newMaxWidth < minWidth )
						this.MinWidth = newMaxWidth;
					if( this.Width > newMaxWidth )
						this.Width = newMaxWidth;
				}

				this.OnMaxWidthChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// -1 is the unbounded value, so by default no maximum width applies.
		/// </summary>
		protected virtual int DefaultMaxWidth
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// Clamps MinWidth and Width only if the default maximum is bounded, in the same order as
		/// the setter.
		/// </summary>
		public void ResetMaxWidth()
		{
			if( !this.IsPropertyDefined( MaxWidthPropertyKey ) )
				return;

			this.RemovePropertyValue( MaxWidthPropertyKey );
			int minWidth = this.MinWidth;
			int maxWidth = this.MaxWidth;

			if( maxWidth != -1 )
			{
				if( maxWidth < minWidth )
					this.MinWidth = maxWidth;
				if( this.Width > maxWidth )
					this.Width = maxWidth;
			}

			this.OnMaxWidthChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeMaxWidth()
		{
			return this.IsPropertyDefined( MaxWidthPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the MaxWidth property is changed." ) ]
		public event EventHandler MaxWidthChanged
		{
			add
			{
				this.AddHandler( MaxWidthChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( MaxWidthChangedEventKey, value );
			}
		}

		protected virtual void OnMaxWidthChanged( EventArgs e )
		{
			this.RaiseEvent( MaxWidthChangedEventKey, e );
		}

		[ Browsable( false ) ]
		public int Index
		{
			get
			{
				return m_index;
			}
		}

		[ Category( "Appearance" ) ]
		[ Description( "The visible position of the column." ) ]
		[ ApplyToDesigner( true ) ]
		[ Localizable( true ) ]
		[ MergableProperty( false ) ]
		public int VisibleIndex
		{
			get
			{
				return m_visibleIndex;
			}
			set
			{
				if( value == m_visibleIndex )
					return;

				m_visibleIndex = value;

				if( m_containingList != null )
					m_containingList.ColumnDisplayPositionChanged( this );

				this.OnVisibleIndexChanged( EventArgs.Empty );
			}
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the VisibleIndex property is changed." ) ]
		public event EventHandler VisibleIndexChanged
		{
			add
			{
				this.AddHandler( VisibleIndexChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( VisibleIndexChangedEventKey, value );
			}
		}

		protected virtual void OnVisibleIndexChanged( EventArgs e )
		{
			this.RaiseEvent( VisibleIndexChangedEventKey, e );
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public int SortIndex
		{
			get
			{
				DetailGrid dg = this.ParentGrid;
				if( dg == null )
					return -1;

				return dg.SortedColumns.IndexOf( this );
			}
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public IComparer DataComparer
		{
			get
			{
				object value = this.GetPropertyValue( DataComparerPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( IComparer )value;

				return this.DefaultDataComparer;
			}
			set
			{
				bool valueIsPresent = this.IsPropertyDefined( DataComparerPropertyKey );
				IComparer oldValue = this.GetPropertyValue( DataComparerPropertyKey ) as IComparer;

				if( valueIsPresent && ( oldValue == value ) )
					return;

				this.SetPropertyValue( DataComparerPropertyKey, value );

				if( this.SortDirection != SortDirection.None )
				{
					DetailGrid dg = this.ParentGrid;
					if( dg != null )
					{
						try
						{
							dg.ResortDataRows();

						}
						catch
						{
							if( valueIsPresent )
								this.SetPropertyValue( DataComparerPropertyKey, oldValue );
							else
								this.RemovePropertyValue( DataComparerPropertyKey );

							throw;
						}
					}
				}

				this.OnDataComparerChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// With no comparer, CompareData falls back to its built-in ordering of null, DBNull and
		/// IComparable values.
		/// </summary>
		protected virtual IComparer DefaultDataComparer
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Resorts a sorted column with the default comparer, and puts the removed comparer back if
		/// resorting throws.
		/// </summary>
		public void ResetDataComparer()
		{
			if( !this.IsPropertyDefined( DataComparerPropertyKey ) )
				return;

			IComparer oldValue = this.GetPropertyValue( DataComparerPropertyKey ) as IComparer;

			this.RemovePropertyValue( DataComparerPropertyKey );

			if( this.SortDirection != SortDirection.None )
			{
				DetailGrid dg = this.ParentGrid;
				if( dg != null )
				{
					try
					{
						dg.ResortDataRows();
					}
					catch
					{
						this.SetPropertyValue( DataComparerPropertyKey, oldValue );
						throw;
					}
				}
			}
			this.OnDataComparerChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeDataComparer()
		{
			return this.IsPropertyDefined( DataComparerPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the DataComparer property is changed." ) ]
		public event EventHandler DataComparerChanged
		{
			add
			{
				this.AddHandler( DataComparerChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( DataComparerChangedEventKey, value );
			}
		}

		protected virtual void OnDataComparerChanged( EventArgs e )
		{
			this.RaiseEvent( DataComparerChangedEventKey, e );
		}

		[ Category( "Appearance" ) ]
		[ Description( "The format that will be used to display data, in the column's cells." ) ]
		[ ApplyToDesigner( false ) ]
		[ AmbientValue( null ) ]
		[ Localizable( true ) ]
		[ TypeConverter( "Xceed.Grid.Design.FormatSpecifierConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
		public string FormatSpecifier
		{
			get
			{
				object value = this.GetPropertyValue( FormatSpecifierPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( string )value;

				return this.DefaultFormatSpecifier;
			}
			set
			{
				if( value == null )
				{
					this.ResetFormatSpecifier();
					return;
				}

				if( this.IsPropertyDefined( FormatSpecifierPropertyKey )
					&& value.Equals( this.GetPropertyValue( FormatSpecifierPropertyKey ) ) )
				{
					return;
				}

				this.SetPropertyValue( FormatSpecifierPropertyKey, value );

				this.SmartInvalidate( false, true );

				this.OnFormatSpecifierChanged( EventArgs.Empty );
			}
		}

		protected virtual string DefaultFormatSpecifier
		{
			get
			{
				return string.Empty;
			}
		}

		public void ResetFormatSpecifier()
		{
			if( !this.IsPropertyDefined( FormatSpecifierPropertyKey ) )
				return;

			this.RemovePropertyValue( FormatSpecifierPropertyKey );
			this.SmartInvalidate( false, true );

			this.OnFormatSpecifierChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeFormatSpecifier()
		{
			return this.IsPropertyDefined( FormatSpecifierPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the FormatSpecifier property is changed." ) ]
		public event EventHandler FormatSpecifierChanged
		{
			add
			{
				this.AddHandler( FormatSpecifierChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( FormatSpecifierChangedEventKey, value );
			}
		}

		protected virtual void OnFormatSpecifierChanged( EventArgs e )
		{
			this.RaiseEvent( FormatSpecifierChangedEventKey, e );
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public IFormatProvider FormatProvider
		{
			get
			{
				object value = this.GetPropertyValue( FormatProviderPropertyKey );

				if( value != GridElementBase.PropertyNotSetObject )
					return ( IFormatProvider )value;

				return this.DefaultFormatProvider;
			}
			set
			{
				if( this.IsPropertyDefined( FormatProviderPropertyKey )
					&& ( this.GetPropertyValue( FormatProviderPropertyKey ) == value ) )
				{
					return;
				}

				this.SetPropertyValue( FormatProviderPropertyKey, value );
				SmartInvalidate( false, true );

				this.OnFormatProviderChanged( EventArgs.Empty );
			}
		}

		protected virtual IFormatProvider DefaultFormatProvider
		{
			get
			{
				return null;
			}
		}

		public void ResetFormatProvider()
		{
			if( !this.IsPropertyDefined( FormatProviderPropertyKey ) )
				return;

			this.RemovePropertyValue( FormatProviderPropertyKey );
			SmartInvalidate( false, true );

			this.OnFormatProviderChanged( EventArgs.Empty );
		}

		private bool ShouldSerializeFormatProvider()
		{
			return this.IsPropertyDefined( FormatProviderPropertyKey );
		}

		[ Category( "Property Changed" ) ]
		[ Description( "Raised when the value of the FormatProvider property is changed." ) ]
		public event EventHandler FormatProviderChanged
		{
			add
			{
				this.AddHandler( FormatProviderChangedEventKey, value );
			}
			remove
			{
				this.RemoveHandler( FormatProviderChangedEventKey, value );
			}
		}

		protected virtual void OnFormatProviderChanged( EventArgs e )
		{
			this.RaiseEvent( FormatProviderChangedEventKey, e );
		}

		[ Category( "Appearance" ) ]
		[ Description( "The report style of the column." ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Content ) ]
		[ TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.Design,Version=3.8.13328.11100,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ) ]
		public new ColumnReportStyle ReportStyle
		{
			get
			{
				return ( ColumnReportStyle )base.ReportStyle;
			}
		}

		internal override GridElementReportStyle CreateReportStyle()
		{
			return new ColumnReportStyle( this );
		}

		[ Category( "Data" ) ]
		[ Description( "The data type of the column." ) ]
		public Type DataType
		{
			get
			{
				return m_dataType;
			}
		}

		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ Browsable( false ) ]
		public void SetDataType( Type value )
		{
			m_dataType = value;
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		public override sealed DetailGrid ParentGrid
		{
			get
			{
				if( m_containingList == null )
					return null;

				return m_containingList.ParentGrid;
			}
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ Description( "The displayable index of the column." ) ]
		public int DisplayableIndex
		{
			get
			{
				if( ( m_paintIndex == -1 ) || ( m_containingList == null ) )
					return -1;

				if( this.Fixed )
					return m_paintIndex;
				else
					return m_containingList.PaintableFixedColumnCount + m_paintIndex;
			}
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ Description( "Value indicating whether the first column is displayable." ) ]
		public bool IsFirstDisplayable
		{
			get
			{
				return ( m_paintIndex == 0 );
			}
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ Description( "Value indicating whether the last column is displayable." ) ]
		public bool IsLastDisplayable
		{
			get
			{
				if( ( m_paintIndex != -1 ) && ( m_containingList != null ) )
				{
					int paintableCount = this.Fixed ? m_containingList.PaintableFixedColumnCount : m_containingList.PaintableScrollingColumnCount;

					if( m_paintIndex == ( paintableCount - 1 ) )
						return true;
				}

				return false;
			}
		}

		[ Browsable( false ) ]
		[ DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ) ]
		[ EditorBrowsable( EditorBrowsableState.Never ) ]
		[ Description( "Indicates if the Column is visible but without using ambient values." ) ]
		public bool VisibleNonAmbient
		{
			get
			{
				return this.MySelfVisible;
			}
		}

		/// <summary>
		/// List-typed columns are hidden by default, except byte[], which stays visible. For
		/// example, byte[] or int gives true and ArrayList gives false.
		/// </summary>
		protected override bool DefaultVisible
		{
			get
			{
				if( ( m_dataType != null )
					&& IListType.IsAssignableFrom( m_dataType ) )
				{
					if( ByteArrayType.IsAssignableFrom( m_dataType ) )
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				else
				{
					return true;
				}
			}
		}

		/// <summary>
		/// Any IList data type, byte[] included, is read-only by default.
		/// </summary>
		protected override bool DefaultReadOnly
		{
			get
			{
				if( ( m_dataType != null )
					&& IListType.IsAssignableFrom( m_dataType ) )
				{
					return true;
				}

				return false;
			}
		}

		[ Browsable( false ) ]
		public override bool IsReadOnlyAmbient
		{
			get
			{
				if( base.IsReadOnlyAmbient )
				{
					if( ( m_dataType != null )
						&& IListType.IsAssignableFrom( m_dataType ) )
					{
						return false;
					}

					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Needs a Graphics from the grid's paint manager and throws InvalidOperationException if
		/// the column has no grid or no Graphics is available. The Graphics is released in the
		/// finally block even if measuring throws.
		/// </summary>
		public int GetFittedWidth()
		{
			PaintManager paintManager = null;

			GridControl gridControl = this.GridControl;

			Graphics graphics = null;
			if( gridControl != null )
			{
				paintManager = gridControl.PaintManager;

				if( paintManager != null )
					graphics = paintManager.GetGraphics();
			}

			if( graphics == null )
				throw new InvalidOperationException( "The column must be associated with a GridControl." );

			try
			{
				return this.GetFittedWidth( AutoWidthMode.None, graphics, false );
			}
			finally
			{
				paintManager.ReleaseGraphics();
			}
		}

		/// <summary>
		/// Starts from MinWidth and takes the larger of that and the grid's measured width for this
		/// column. A detail grid that is a synchronized root is measured across every matching
		/// detail grid under the master, so all of them fit.
		/// </summary>
		protected int GetFittedWidth( AutoWidthMode mode, Graphics graphics, bool printing )
		{
			if( graphics == null )
				throw new ArgumentNullException( "graphics" );

			int minWidth = this.MinWidth;

			// MinWidth is never negative, so the starting width is MinWidth.
			int fittedWidth = ( minWidth != -1 ) ? minWidth : 0;

			int columnIndex = this.Index;

			DetailGrid grid = this.ParentGrid;
			if( grid != null )
			{
				int headerWidth;

				if( !( grid is MasterGrid ) && grid.IsSynchronizedRoot( null ) )
					headerWidth = this.GetFittedWidthOfSynchronizedDetail( grid, columnIndex, AutoWidthMode.None, graphics, printing );
				else
					headerWidth = grid.GetColumnFittedWidth( columnIndex, AutoWidthMode.None, graphics, printing );

				if( headerWidth > fittedWidth )
					fittedWidth = headerWidth;
			}

			return fittedWidth;
		}

		/// <summary>
		/// Ambient values such as visibility and read-only state are inherited from the parent
		/// grid.
		/// </summary>
		public override sealed GridElement AmbientParent
		{
			get
			{
				return this.ParentGrid;
			}
		}


		/// <summary>
		/// Throws when the column belongs to no GridControl. Otherwise the paint manager handles
		/// the scrolling.
		/// </summary>
		public override sealed void BringIntoView()
		{
			GridControl control = this.GridControl;
			if( control == null )
				throw new InvalidOperationException( "An attempt was made to bring into view a column that does not belong to a grid." );

			control.PaintManager.BringColumnIntoView( this );
		}

		/// <summary>
		/// Compares paintability before and after the base change, and notifies the list only if it
		/// flipped. Fixed columns report a display position change, and scrolling columns report
		/// their PaintIndex and the scrolling count.
		/// </summary>
		protected override sealed void SetVisibleCore( GridElement.AmbientBool visible )
		{
			bool wasPaintable = this.GetPaintableAssumingParentIsPaintable();
			base.SetVisibleCore( visible );
			bool isPaintable = this.GetPaintableAssumingParentIsPaintable();

			if( ( wasPaintable != isPaintable ) && ( m_containingList != null ) )
			{
				if( this.Fixed )
					m_containingList.ColumnDisplayPositionChanged( this );
				else
					m_containingList.InvokePaintableScrollingColumnChanged( this, this.PaintIndex, true, m_containingList.PaintableScrollingColumnCount );
			}
		}

		/// <summary>
		/// Clones through the template constructor, which requires an initialized column.
		/// Subclasses override this to return their own type.
		/// </summary>
		protected internal virtual Column CreateInstance()
		{
			return new Column( this );
		}

		[ StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ) ]
		internal override bool GetCanBePaintableAssumingParentIsPaintable()
		{
			if( m_dataIndex == -1 )
				return false;

			return base.GetCanBePaintableAssumingParentIsPaintable();
		}

		[ StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ) ]
		internal override bool GetPaintableAssumingParentIsPaintable()
		{
			if( m_containingList == null )
				return false;

			DetailGrid parentGrid = m_containingList.ParentGrid;
			if( parentGrid == null )
				return false;

			if( ( m_dataIndex == -1 ) && !parentGrid.ShowUnlinkedColumns )
				return false;

			return base.GetPaintableAssumingParentIsPaintable();
		}

		/// <summary>
		/// Assigned by the containing list, with no notification.
		/// </summary>
		internal int PaintIndex
		{
			get
			{
				return m_paintIndex;
			}
			set
			{
				m_paintIndex = value;
			}
		}

		/// <summary>
		/// Because linking can change paintability, the list is notified as in SetVisibleCore. For
		/// example, going from -1 to 3 while unlinked columns are hidden makes the column
		/// paintable.
		/// </summary>
		internal int DataIndex
		{
			get
			{
				return m_dataIndex;
			}
			set
			{
				if( m_dataIndex == value )
					return;

				bool wasPaintable = this.GetPaintableAssumingParentIsPaintable();
				m_dataIndex = value;

				if( ( m_containingList != null ) && ( wasPaintable != this.GetPaintableAssumingParentIsPaintable() ) )
				{
					if( this.Fixed )
						m_containingList.ColumnDisplayPositionChanged( this );
					else
						m_containingList.InvokePaintableScrollingColumnChanged( this, this.PaintIndex, true, m_containingList.PaintableScrollingColumnCount );
				}
			}
		}

		/// <summary>
		/// Called by the owning list. No range check or notification is made.
		/// </summary>
		internal void SetIndex( int newPos )
		{
			m_index = newPos;
		}

		internal int CompareData( object x, object y )
		{
			return Column.CompareData( this.DataComparer, x, y );
		}

		/// <summary>
		/// With a comparer, the same reference gives 0, and any other pair, nulls included, goes to
		/// the comparer. Without one, null and DBNull are equal and sort before everything else,
		/// then x's IComparable is used, and failing that y's result is negated. Two non-comparable
		/// values give 0. For example, (5, null) gives 1 and (null, DBNull) gives 0.
		/// </summary>
		internal static int CompareData( IComparer dataComparer, object x, object y )
		{
			if( dataComparer != null )
			{
				if( x == y )
					return 0;

				return dataComparer.Compare( x, y );
			}

			// null < DBNull < other values.
			if( ( ( x == null ) || ( x == DBNull.Value ) ) )
			{
				if( ( y == null ) || ( y == DBNull.Value ) )
					return 0;
				else
					return -1;
			}
			else if( ( y == null ) || ( y == DBNull.Value ) )
				return 1;

			IComparable comparable = x as IComparable;
			if( comparable != null )
				return comparable.CompareTo( y );

			comparable = y as IComparable;
			if( comparable != null )
				return -comparable.CompareTo( x );

			return 0;
		}

		/// <summary>
		/// A column cannot move straight from one list to another; it must be set to null first. If
		/// paintability flips, the list that now matters is notified: the new list when the column
		/// joins one, or the old list, kept in a local, when it leaves.
		/// </summary>
		internal Collections.ColumnList ContainingList
		{
			get
			{
				return m_containingList;
			}
			set
			{
				if( ( m_containingList != null ) && ( value != null ) && ( value != m_containingList ) )
					throw new InvalidOperationException( "An attempt was made to add a column to the grid that already exists in a grid." );

				if( m_containingList == value )
					return;

				bool wasPaintable = this.GetPaintableAssumingParentIsPaintable();

				Collections.ColumnList containningList = m_containingList;

				m_containingList = value;

				if( this.GetPaintableAssumingParentIsPaintable() != wasPaintable )
				{
					if( m_containingList != null )
						containningList = m_containingList;

					if( this.Fixed )
						containningList.ColumnDisplayPositionChanged( this );
					else
						containningList.InvokePaintableScrollingColumnChanged( this, this.PaintIndex, true, containningList.PaintableScrollingColumnCount );
				}



			}
		}
		/// <summary>
		/// Same rule as ContainingList: replacing one non-null future list with a different one
		/// throws.
		/// </summary>
		internal Collections.ColumnList FuturContainingList
		{
			get
			{
				return m_futurContainingList;
			}
			set
			{
				if( ( m_futurContainingList != null ) && ( value != null ) && ( value != m_futurContainingList ) )
					throw new InvalidOperationException( "An attempt was made to add a column to the grid that already exists in a grid." );

				m_futurContainingList = value;
			}
		}

		/// <summary>
		/// Stays within the column's own section, so the last fixed column returns null rather than
		/// the first scrolling one. Null is also returned without a list.
		/// </summary>
		internal Column GetNextPaintableColumn()
		{
			if( m_containingList == null )
				return null;

			int nextIndex = m_paintIndex + 1;
			if( this.Fixed )
			{
				if( nextIndex < m_containingList.PaintableFixedColumnCount )
					return m_containingList.GetFixedColumnFromPaintIndex( nextIndex );
			}
			else if( nextIndex < m_containingList.PaintableScrollingColumnCount )
				return m_containingList.GetScrollingColumnFromPaintIndex( nextIndex );

			return null;
		}

		/// <summary>
		/// Stays within the column's section and returns null at paint index 0 or -1.
		/// </summary>
		internal Column GetPreviousPaintableColumn()
		{
			if( m_containingList == null )
				return null;

			int previousIndex = m_paintIndex - 1;
			if( previousIndex >= 0 )
			{
				if( this.Fixed )
					return m_containingList.GetFixedColumnFromPaintIndex( previousIndex );
				else
					return m_containingList.GetScrollingColumnFromPaintIndex( previousIndex );
			}

			return null;
		}

		/// <summary>
		/// Builds the path of detail grid indexes from the master down to this grid. Inserting at
		/// the front turns the upward walk into a top-down order. For example, a detail at index 0
		/// under a detail at index 1 under the master gives the path [1, 0]. An empty path gives 0.
		/// </summary>
		private int GetFittedWidthOfSynchronizedDetail( DetailGrid synchronizedRootGrid, int columnIndex, AutoWidthMode mode, Graphics graphics, bool printing )
		{
			ArrayList detailGridIndex = new ArrayList( 4 );

			DetailGrid currentDetailGrid = synchronizedRootGrid;

			while( ( currentDetailGrid != null ) && !( currentDetailGrid is MasterGrid ) )
			{
				detailGridIndex.Insert( 0, currentDetailGrid.Index );
				currentDetailGrid = currentDetailGrid.ParentGrid;
			}

			if( detailGridIndex.Count != 0 )
				return this.GetFittedWidthOfSynchronizedDetail( columnIndex, currentDetailGrid, detailGridIndex, 0, mode, graphics, printing );

			return 0;
		}

		/// <summary>
		/// At each level, visits every data row of the current grid, follows the detail grid at the
		/// path index for that level, and recurses. At the end of the path it measures the column.
		/// The result is the largest width found, and 0 if no row leads to a detail grid.
		/// </summary>
		private int GetFittedWidthOfSynchronizedDetail( int columnIndex, DetailGrid currentDetailGrid, ArrayList detailGridIndex, int currentLevel, AutoWidthMode mode, Graphics graphics, bool printing )
		{
			if( currentLevel != detailGridIndex.Count )
			{
				int maxWidth = 0;

				Collections.ReadOnlyDataRowList dataRowList = currentDetailGrid.GetDataRowsCore();
				int dataRowCount = dataRowList.Count;

				int nextLevel = currentLevel + 1;

				for( int i = 0; i < dataRowCount; i++ )
				{
					Collections.ReadOnlyDetailGridList detailGrids = dataRowList[ i ].GetDetailGridsCore();

					// Rows with no detail grids are skipped.
					DetailGrid subGrid = ( detailGrids == null ) ? null : detailGrids[ ( int )detailGridIndex[ currentLevel ] ];

					if( subGrid == null )
						continue;

					int rowWidth = this.GetFittedWidthOfSynchronizedDetail( columnIndex, subGrid, detailGridIndex, nextLevel, mode, graphics, printing );

					maxWidth = System.Math.Max( maxWidth, rowWidth );
				}

				return maxWidth;
			}

			return currentDetailGrid.GetColumnFittedWidth( columnIndex, mode, graphics, printing );
		}

		/// <summary>
		/// Returns the first group level whose GroupBy string equals the field name, or null when
		/// none matches or the column has no grid.
		/// </summary>
		private GroupLevel FindGroupLevel( string fieldName )
		{
			DetailGrid dg = this.ParentGrid;
			if( dg != null )
			{
				foreach( GroupLevel groupLevel in dg.GroupLevels )
				{
					if( groupLevel.GroupBy == fieldName )
						return groupLevel;
				}
			}

			return null;
		}
	}
}
