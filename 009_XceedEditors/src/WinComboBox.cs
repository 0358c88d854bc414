/*
 * Implements a combobox editor that pairs the inherited text box with a grid shown as its
 * dropdown, and keeps the grid's current row, the Items and Columns collections and the edit
 * area's text in step. Selection runs through the grid: the SelectedIndex, SelectedItem and
 * SelectedValue setters move the grid's current row, and DropDownGrid_CurrentRowChanged then
 * reformats the text and raises the selection events in index, item, value order. Several settings
 * live in a keyed property store, where the default is kept by the absence of an entry, so the
 * ShouldSerialize and Reset methods can test for presence. Column setup is deferred: EndInit, once
 * batch initialization is over, builds the grid columns from Columns and then lets Items finish.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Collections;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Security.Permissions;

using Xceed.Utils.Licensing;
using Xceed.Grid;
using Xceed.Grid.Collections;

using Xceed.Utils.Collections;
using Xceed.Utils.Data;

namespace Xceed.Editors
{
	[ToolboxBitmap( typeof( Xceed.Editors.WinComboBox ) )]
	[DefaultEvent( "SelectedItemChanged" )]
	[DefaultProperty("SelectedItem")]
	[ToolboxItem(true)]
	[Designer("Xceed.Editors.Design.WinComboBoxDesigner,Xceed.Editors.Design")]
public partial class WinComboBox : Xceed.Editors.WinTextBox, ISupportInitialize
	{
		/// <summary>
		/// Chooses how the text overload of Find matches an item's column text; Exact also serves
		/// as the fallback for any value outside the four names.
		/// </summary>
		public enum SearchPattern
		{
			StartsWith,
			EndsWith,
			Contains,
			Exact
		}

		#region Constructors
		/// <summary>
		/// Licensing is checked before any child control is built. At design time with no key set,
		/// a sample key is assigned, and any rejection is rethrown as LicenseException with the
		/// original as its inner exception. At run time an invalid license stops construction
		/// before InitializeComboBox runs.
		/// </summary>
		public WinComboBox() : base()
		{
			if( LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Designtime && Licenser.LicenseKey.Length == 0 )
			{
				try
				{
					Licenser.LicenseKey = XceedLicense.SampleApplicationKey;
				}
				catch( LicenseException e )
				{
					throw new LicenseException( this.GetType(), this, "This control is not licensed for design-time use. Please make sure that you provide a registered or non-expired trial license key via the Xceed Component Licenser application available in the Xceed Components program group in the Start menu.", e );
				}
				catch( ApplicationException e2 )
				{
					throw new LicenseException( this.GetType(), this, "The license found for design-time use of this control is invalid. Please make sure that you provide a valid registered or non-expired trial license key via the Xceed Component Licenser application available in the Xceed Components program group in the Start menu.", e2 );
				}
			}

			if( !Licenser.IsLicenseValid() )
			{
				throw new LicenseException( this.GetType(), this, "To avoid this runtime licensing exception, set the LicenseKey property of the Xceed.Editors.Licenser class with your Trial or Registered license key as " +
					"described in the documentation's 'Licensing' topic." );
			}

			this.InitializeComboBox();
		}

		/// <summary>
		/// Builds the dropdown button and, when the base has no grid yet, a list grid owned by this
		/// combobox. The grid is installed through SetDropDownControl rather than the base setter,
		/// because SetDropDownControlCore throws while the deny flag is set.
		/// </summary>
		private void InitializeComboBox()
		{
			//Suppress the Layout event until the end of the constructor
			//to avoid initializer problems (of m_textBoxArea for example)
			//if a set of the height of the control happens within the constructor (like for WinIntegerUpDown)
			this.SuspendLayout();
			
			this.SetStyle( ControlStyles.DoubleBuffer, true );

			WinButton dropDownButton = new WinButton( this.GetType() );
			this.SetDropDownButtonDefaults( dropDownButton );
			this.SideButtons.Add( dropDownButton );
			this.DropDownButton = dropDownButton;
			dropDownButton.UpdateSizeUsingAutoSize();

			GridControl dropDownControl = base.DropDownControl as GridControl;

			if( dropDownControl == null )
			{
				GridControl dropDownGrid = new ListBoxGrid( this );
				this.SetDropDownControl( dropDownGrid );
				dropDownGrid.Name = "DropDownGrid";
			}
			
			// Releases the layout suspended above, so any layout requested during construction
			// runs now, with the button and grid already in place.
			this.ResumeLayout();
		}
		#endregion

		#region PRIVATE

		/// <summary>
		/// Adds nothing to the base behaviour.
		/// </summary>
		internal override void InternalEndInit()
		{
			base.InternalEndInit();
		}
		#endregion

		#region PROTECTED

		/// <summary>
		/// Reports the dropdown button as needing serialization whatever its state.
		/// </summary>
		internal override bool ShouldSerializeDropDownButton()
		{
			return true;
		}
		#endregion //PROTECTED

		#region PUBLIC
		#region Fields

		/// <summary>
		/// Identity-only keys. The EventKey objects index handler lists in the inherited Events
		/// store, and the other keys index values in the Properties store. A key absent from
		/// Properties means the property holds its default.
		/// </summary>
		private static readonly object DataSourceChangedEventKey = new object();
		private static readonly object DataMemberChangedEventKey = new object();
		private static readonly object AllowFreeTextChangedEventKey = new object();
		private static readonly object AllowFreeTextKey = new object();
		private static readonly object SearchModeChangedEventKey = new object();
		private static readonly object SearchModeKey = new object();
		private static readonly object CompareTypeChangedEventKey = new object();
		private static readonly object CompareTypeKey = new object();
		private static readonly object ItemHeightPropertyKey = new object();
		private static readonly object ItemHeightChangedEventKey = new object();
		private static readonly object IntegralHeightChangedEventKey = new object();
		private static readonly object MaxDropDownItemsPropertyKey = new object();
		private static readonly object MaxDropDownItemsChangedEventKey = new object();
		private static readonly object SelectedItemChangedEventKey = new object();
		private static readonly object SelectedIndexChangedEventKey = new object();
		private static readonly object ValueMemberPropertyKey = new object();
		private static readonly object ValueMemberChangedEventKey = new object();
		private static readonly object SelectedValueChangedEventKey = new object();
		private static readonly object DisplayFormatPropertyKey = new object();
		private static readonly object DisplayFormatChangedEventKey = new object();
		private static readonly object ColumnWidthAdjustmentPropertyKey = new object();
		private static readonly object ColumnWidthAdjustmentChangedEventKey = new object();
		private static readonly object QueryItemTextEventKey = new object();
		#endregion //Fields

		#region Operations

		/// <summary>
		/// Scans Items from the first item and returns the DataRow.Index of the first item whose
		/// value in the named column equals value by Equals. Null cell values never match, and -1
		/// means no item matched.
		/// </summary>
		public int Find( object value, string columnName )
		{
			int columnIndex = this.Columns.IndexOf( this.Columns[ columnName ] );

			foreach( ComboBoxItem comboBoxItem in this.Items )
			{
				if( ( comboBoxItem.Values[ columnIndex ] != null ) && comboBoxItem.Values[ columnIndex ].Equals( value ) )
				{
					return comboBoxItem.DataRow.Index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Same scan, starting at position startIndex in Items. A negative column index throws
		/// ArgumentException instead of searching. Example: with column values 3, 5, 5, Find(5, 2,
		/// name) skips the first 5 and returns the row index of the third item.
		/// </summary>
		public int Find( object value, int startIndex, string columnName )
		{
			int columnIndex = this.Columns.IndexOf( this.Columns[ columnName ] );

			if( columnIndex >= 0 )
			{
				ComboBoxItemList items = this.Items;
				for( int i = startIndex; i < items.Count; i++ )
				{
					ComboBoxItem item = items[ i ];
					if( ( item.Values[ columnIndex ] != null ) && item.Values[ columnIndex ].Equals( value ) )
					{
						return item.DataRow.Index;
					}
				}
				return -1;
			}

			throw new ArgumentException( "The column with the specified column name could not be found.", "columnName" );
		}
		
		/// <summary>
		/// Text search over the named column. Each non-null cell is turned into a string with
		/// ToString and compared to text by the chosen pattern, starting at startIndex. The
		/// DataRow.Index of the first match is returned, or -1 if none matches. CompareType is read
		/// as flags, so CaseInsensitive and AccentInsensitive can be combined.
		/// </summary>
		public int Find( string text, int startIndex, string columnName, SearchPattern pattern, CompareType compareType )
		{
			bool ignoreCase = ( compareType & Xceed.Editors.CompareType.CaseInsensitive ) == Xceed.Editors.CompareType.CaseInsensitive;
			bool ignoreAccents = ( compareType & Xceed.Editors.CompareType.AccentInsensitive ) == Xceed.Editors.CompareType.AccentInsensitive;
			
			if( text == null )
				throw new ArgumentNullException( "text" );

			int columnIndex = this.Columns.IndexOf( this.Columns[ columnName ] );
			
			if( columnIndex >= 0 )
			{
				ComboBoxItemList items = this.Items as ComboBoxItemList;
				// With AccentInsensitive set, the search text and every item text go through the
				// same encode-then-ASCII-decode step before comparing, so both sides are compared
				// in the same converted form.
				Encoding usAscii = Encoding.GetEncoding( 1251 );

				switch( pattern )
				{
					case SearchPattern.StartsWith:
						if( ignoreAccents )
						{
							text = Encoding.ASCII.GetString( usAscii.GetBytes( text ) );
						}
						for( int i = startIndex; i < items.Count; i++ )
						{
							ComboBoxItem item = items[ i ];
							object data = item.Values[ columnIndex ];
							if( data != null )
							{
								string itemText = data.ToString();
								if( ignoreAccents )
								{
									itemText = Encoding.ASCII.GetString( usAscii.GetBytes( itemText ) );
								}
								// Compares at most text.Length characters from the start of each
								// string, so an item shorter than text never matches and an empty
								// text matches the first non-null item. Example: text "ab" with
								// ignoreCase compares "AB" of "ABC" against "ab" and matches.
								if( String.Compare( itemText, 0, text, 0, text.Length, ignoreCase ) == 0 )
									return item.DataRow.Index;
							}
						}
						break;
						
					case SearchPattern.Contains:
						if( ignoreAccents )
						{
							text = Encoding.ASCII.GetString( usAscii.GetBytes( text ) );
						}
						// IndexOf(string) does not ignore case, so both sides are upper-cased: the
						// search text once, each item text inside the loop. Example: "ell" with
						// CaseInsensitive matches "HELLO".
						if( ignoreCase )
						{
							text = text.ToUpper();
						}
						for( int i = startIndex; i < items.Count; i++ )
						{
							ComboBoxItem item = items[ i ];
							object data = item.Values[ columnIndex ];
							if( data != null )
							{
								string itemText = data.ToString();
								if( ignoreAccents )
								{
									itemText = Encoding.ASCII.GetString( usAscii.GetBytes( itemText ) );
								}
								if( ignoreCase )
								{
									itemText = itemText.ToUpper();
								}
								if( itemText.IndexOf( text ) >= 0 )
									return item.DataRow.Index;
							}
						}
						break;
						
					case SearchPattern.EndsWith:
						if( ignoreAccents )
						{
							text = Encoding.ASCII.GetString( usAscii.GetBytes( text ) );
						}
						for( int i = startIndex; i < items.Count; i++ )
						{
							ComboBoxItem item = items[ i ];
							object data = item.Values[ columnIndex ];
							if( data != null )
							{
								string itemText = data.ToString();
								if( ignoreAccents )
								{
									itemText = Encoding.ASCII.GetString( usAscii.GetBytes( itemText ) );
								}
								// The length test comes first because a negative start index would
								// make String.Compare throw. Example: item "report.txt" with text
								// ".TXT" is compared from index 10 - 4 = 6, and matches when case
								// is ignored.
								if( ( itemText.Length >= text.Length )
									&& ( String.Compare( itemText, ( itemText.Length - text.Length ), text, 0, text.Length, ignoreCase ) == 0 ) )
									return item.DataRow.Index;
							}
						}
						break;
						
					case SearchPattern.Exact:
					// Any pattern value not listed falls through to a whole-string comparison.
					default:
						if( ignoreAccents )
						{
							text = Encoding.ASCII.GetString( usAscii.GetBytes( text ) );
						}
						for( int i = startIndex; i < items.Count; i++ )
						{
							ComboBoxItem item = items[ i ];
							object data = item.Values[ columnIndex ];
							if( data != null )
							{
								string itemText = data.ToString();
								if( ignoreAccents )
								{
									itemText = Encoding.ASCII.GetString( usAscii.GetBytes( itemText ) );
								}
								if( String.Compare( itemText, text, ignoreCase ) == 0 )
									return item.DataRow.Index;
							}
						}
						break;
				}
				
				return -1;
			}

			throw new ArgumentException( "The column with the specified column name could not be found.", "columnName" );
			}
		#endregion //Operations

		#region Properties

		/// <summary>
		/// Hides the base property behind a getter only, so callers cannot assign a dropdown. If
		/// the base holds no grid, one is created on first read the same way as in
		/// InitializeComboBox, so this getter never returns null.
		/// </summary>
		[Category("DropDown"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		Description( "The Xceed.Grid.GridControl used as the WinComboBox control's dropdown." ),
		TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design")]
		[MergableProperty( false ) ]
		public new GridControl DropDownControl
		{
			get
			{
				GridControl dropDownControl = base.DropDownControl as GridControl;
				if( dropDownControl == null )
				{
					GridControl dropDownGrid = new ListBoxGrid( this );
					this.SetDropDownControl( dropDownGrid );
					dropDownGrid.Name = "DropDownGrid";
					dropDownControl = dropDownGrid;
				}
				return dropDownControl;
			}
		}

		/// <summary>
		/// Lets this class install its own grid while outside assignments stay blocked. The deny
		/// flag is cleared only around the base assignment, and its earlier value is restored in
		/// finally, so an exception from the assignment still leaves the flag as it was.
		/// </summary>
		internal void SetDropDownControl( System.Windows.Forms.Control control )
		{
			// Reimplemented to avoid the InvalidOperationException thrown when the user tries to assign a DropDownControl to this object
			bool denySetDropDownControl = m_flags[ WinTextBox.mask_denyDropDownSetControl ];
			try
			{
				m_flags[ WinTextBox.mask_denyDropDownSetControl ] = false;
				base.DropDownControl = control;
			}
			finally
			{
				m_flags[ WinTextBox.mask_denyDropDownSetControl ] = denySetDropDownControl;
			}
		}
		
		/// <summary>
		/// Throws InvalidOperationException while the deny flag is set; SetDropDownControl clears
		/// the flag around its own call.
		/// </summary>
		protected override void SetDropDownControlCore( System.Windows.Forms.Control control )
		{
			if( m_flags[ WinTextBox.mask_denyDropDownSetControl ] )
			{
				throw new InvalidOperationException( "A DropDownControl cannot be assigned to a " + this.GetType().ToString() + "." );
			}
			
			base.SetDropDownControlCore( control );
		}

		[Category("Data"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		Description( "The collection of the items contained in the WinComboBox." )]
		[Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
		public ComboBoxItemList Items
		{
			// Created on first access and tied to this combobox, so the getter never returns null.
			get
			{
				if( m_items == null )
				{
					m_items = new ComboBoxItemList( this );
				}
				return m_items;
			}
		}
		private ComboBoxItemList m_items = null;

		[Category("Data"),
		DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
		Description( "The collection of the columns contained in the WinComboBox." )]
		[Editor( "Xceed.Editors.Design.ItemsUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
		public ColumnInfoList Columns
		{
			// Created on first access, like Items; these entries describe the columns that
			// InitializeColumns later turns into grid columns.
			get
			{
				if( m_columnInfoList == null )
				{
					m_columnInfoList = new ColumnInfoList( this );
				}
				return m_columnInfoList;
			}
		}
		private ColumnInfoList m_columnInfoList;


		[Category("Data")]
		[TypeConverter("System.Windows.Forms.Design.DataSourceConverter, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue( null )]
		[Description( @"The data source used to populate the combobox." )]
		public object DataSource
		{
			get
			{
				return this.DropDownControl.DataSource;
			}
			set
			{
				// Old grid columns are removed before the new source is assigned, so they do not
				// stay next to the columns of the new schema.
				if( this.DropDownControl.Columns.Count != 0 )
				{
					// If the combobox was not bound yet, clear its items too.
					if( this.DataSource == null )
					{
						this.Items.Clear();
					}

					this.DropDownControl.Columns.Clear();
				}

				this.DropDownControl.DataSource = value;
			}
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the DataSource property is changed." )]
		public event EventHandler DataSourceChanged
		{
			// Handlers are kept in the inherited Events list under a private key, as for every
			// event in this class, and RaiseEvent is passed the same key.
			add
			{
				base.Events.AddHandler( WinComboBox.DataSourceChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.DataSourceChangedEventKey, value );
			}
		}
		/// <summary>
		/// Columns are resynced with the new schema before handlers run, so handlers already see
		/// the updated Columns collection.
		/// </summary>
		protected internal virtual void OnDataSourceChanged( EventArgs e )
		{
			this.UpdateColumnsWithNewDataBinding();
			this.RaiseEvent( WinComboBox.DataSourceChangedEventKey, e );
		}

		[Category("Data")]
		[Description( "The table to bind to within the object returned by the DataSource property." )]
		[Editor("System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue( "" )]
		public string DataMember
		{
			get
			{
				return this.DropDownControl.DataMember;
			}
			set
			{
				// When bound, the grid columns are cleared before the member changes so that the
				// chosen table's columns replace them; unbound, the columns are kept.
				if( this.DataSource != null )
				{
					this.DropDownControl.Columns.Clear();
				}

				this.DropDownControl.DataMember = value;
			}
		}

		[Category( "Property Changed" )]
		[Description( "Raised when the value of the DataMember property is changed." )]
		public event EventHandler DataMemberChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.DataMemberChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.DataMemberChangedEventKey, value );
			}
		}
		/// <summary>
		/// Columns are resynced and, unbound, the items cleared before handlers are notified.
		/// </summary>
		protected internal virtual void OnDataMemberChanged( EventArgs e )
		{
			this.UpdateColumnsWithNewDataBinding();

			// Clear the items; bound rows come from the source.
			if( this.DataSource == null )
				this.Items.Clear();

			this.RaiseEvent( WinComboBox.DataMemberChangedEventKey, e );
		}

		/// <summary>
		/// Design-time serialization and reset use the ShouldSerialize/Reset naming pair, and both
		/// compare against DefaultAllowFreeText, which a subclass may override.
		/// </summary>
		private bool ShouldSerializeAllowFreeText()
		{
			return !this.AllowFreeText.Equals( this.DefaultAllowFreeText );
		}
		public void ResetAllowFreeText()
		{
			this.AllowFreeText = this.DefaultAllowFreeText;
		}

		protected virtual bool DefaultAllowFreeText
		{
			get
			{
				return true;
			}
		}

		[Category("Behavior")]
		[Description( "Indicates if text other than combobox values can be entered into the combobox." )]
		public bool AllowFreeText
		{
			get
			{
				if( this.IsPropertyDefined( WinComboBox.AllowFreeTextKey ) )
				{
					return ( bool )this.Properties[ WinComboBox.AllowFreeTextKey ];
				}

				return this.DefaultAllowFreeText;
			}
			set
			{
				if( value.Equals( this.GetPropertyValue( WinComboBox.AllowFreeTextKey ) ) )
				{
					return;
				}

				// A true value is kept by removing any stored entry, and a false value is stored.
				// The text area's ReadOnly state and its caret follow the value, so with free text
				// off the user cannot type into it.
				if( value == true )
				{
					if( this.IsPropertyDefined( WinComboBox.AllowFreeTextKey ) )
					{
						this.RemovePropertyValue( WinComboBox.AllowFreeTextKey );
					}

					this.TextBoxArea.ReadOnly = false;
					this.TextBoxArea.InternalShowCaret32();
				}
				else
				{
					this.Properties[ WinComboBox.AllowFreeTextKey ] = value;
					this.TextBoxArea.ReadOnly = true;
					this.TextBoxArea.BackColor = this.TextBoxArea.BackColor;

					this.TextBoxArea.InternalHideCaret32();
				}
				this.OnAllowFreeTextChanged( EventArgs.Empty );
			}
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the AllowFreeText property is changed." )]
		public event EventHandler AllowFreeTextChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.AllowFreeTextChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.AllowFreeTextChangedEventKey, value );
			}
		}
		protected virtual void OnAllowFreeTextChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.AllowFreeTextChangedEventKey, e );
		}

		private bool ShouldSerializeSearchMode()
		{
			return !( this.SearchMode == this.DefaultSearchMode );
		}
		public void ResetSearchMode()
		{
			this.SearchMode = this.DefaultSearchMode;
		}

		protected virtual SearchMode DefaultSearchMode
		{
			get
			{
				return SearchMode.FirstChar;
			}
		}

		[Category("Behavior")]
		[Description( "Indicates the mode to use when searching for items in the combobox." )]
		public SearchMode SearchMode
		{
			get
			{
				if( this.IsPropertyDefined( WinComboBox.SearchModeKey ) )
				{
					return ( SearchMode )this.Properties[ WinComboBox.SearchModeKey ];
				}

				return DefaultSearchMode;
			}
			set
			{
				// The license check for AutoComplete runs before the value is compared or stored.
				if( value == SearchMode.AutoComplete )
					Licenser.CheckWinComboBoxFullTextSearchMode();

				if( value.Equals( this.GetPropertyValue( WinComboBox.SearchModeKey ) ) )
				{
					return;
				}

				// The default is kept by absence, and returning to it also makes the text area
				// editable again.
				if( value == this.DefaultSearchMode )
				{
					if( this.IsPropertyDefined( WinComboBox.SearchModeKey ) )
					{
						this.RemovePropertyValue( WinComboBox.SearchModeKey );
					}

					this.TextBoxArea.ReadOnly = false;
				}
				else
				{
					this.Properties[ WinComboBox.SearchModeKey ] = value;
				}

				this.OnSearchModeChanged( EventArgs.Empty );
			}
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the SearchMode property is changed." )]
		public event EventHandler SearchModeChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.SearchModeChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.SearchModeChangedEventKey, value );
			}
		}
		protected virtual void OnSearchModeChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.SearchModeChangedEventKey, e );
		}

		private bool ShouldSerializeCompareType()
		{
			return !( this.CompareType == this.DefaultCompareType );
		}
		public void ResetCompareType()
		{
			this.CompareType = this.DefaultCompareType;
		}

		protected virtual CompareType DefaultCompareType
		{
			get
			{
				return CompareType.ExactMatch;
			}
		}

		[Category("Behavior")]
		[Description( "Indicates how string representations of items contained in the combobox are considered." )]
		public CompareType CompareType
		{
			get
			{
				if( this.IsPropertyDefined( WinComboBox.CompareTypeKey ) )
				{
					return ( CompareType )this.Properties[ WinComboBox.CompareTypeKey ];
				}

				return DefaultCompareType;
			}
			set
			{
				if( value.Equals( this.GetPropertyValue( WinComboBox.CompareTypeKey ) ) )
				{
					return;
				}

				// As with SearchMode, the default is kept by removing the entry, and the text area
				// becomes editable again.
				if( value == this.DefaultCompareType )
				{
					if( this.IsPropertyDefined( WinComboBox.CompareTypeKey ) )
					{
						this.RemovePropertyValue( WinComboBox.CompareTypeKey );
					}

					this.TextBoxArea.ReadOnly = false;
				}
				else
				{
					this.Properties[ WinComboBox.CompareTypeKey ] = value;
				}

				this.OnCompareTypeChanged( EventArgs.Empty );
			}
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the CompareType property is changed." )]
		public event EventHandler CompareTypeChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.CompareTypeChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.CompareTypeChangedEventKey, value );
			}
		}
		protected virtual void OnCompareTypeChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.CompareTypeChangedEventKey, e );
		}

		[Category( "Appearance" )]
		[Description( "The height, in pixels, of each item in the combobox." )]
		[Localizable( true )]
		[AmbientValue( Int32.MinValue )]
		public int ItemHeight
		{
			get
			{
				// Reads the height from the data row template rather than from the property store.
				return this.DropDownControl.DataRowTemplate.Height;
			}
			set
			{
				// The template height applies to rows created later, and the loop also sets every
				// existing data row to the same height.
				this.DropDownControl.DataRowTemplate.Height = value;
				foreach( DataRow r in this.DropDownControl.DataRows )
				{
					r.Height = value;
				}
			}
		}

		/// <summary>
		/// Without auto height, the default is 17 pixels clamped to the template's limits, with
		/// MaxHeight checked first: MaxHeight 15 gives 15, MinHeight 20 gives 20, and otherwise the
		/// result is 17. With an auto height mode, the template's fitted height for that mode is
		/// used instead.
		/// </summary>
		protected virtual int DefaultItemHeight
		{
			get
			{
				DataRow dataRowTemplate = this.DropDownControl.DataRowTemplate;
				AutoHeightMode autoHeightMode = dataRowTemplate.AutoHeightMode;
				if( autoHeightMode == AutoHeightMode.None )
				{
					if( ( dataRowTemplate.MaxHeight < 17 ) )
					{
						return dataRowTemplate.MaxHeight;
					}

					if( dataRowTemplate.MinHeight > 17 )
					{
						return dataRowTemplate.MinHeight;
					}

					return 17;
				}

				return dataRowTemplate.GetFittedHeight( dataRowTemplate.AutoHeightMode );
			}
		}

		public void ResetItemHeight()
		{
			this.DropDownControl.DataRowTemplate.ResetHeight();
		}

		/// <summary>
		/// Serialized only when the height differs from the default computed above; that default
		/// itself changes with the template's limits and auto height mode.
		/// </summary>
		internal bool ShouldSerializeItemHeight()
		{
			return ( this.ItemHeight != this.DefaultItemHeight );
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the ItemHeight property is changed" )]
		public event EventHandler ItemHeightChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.ItemHeightChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.ItemHeightChangedEventKey, value );
			}
		}
		protected virtual void OnItemHeightChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.ItemHeightChangedEventKey, e );
		}

		[DefaultValue( true )]
		[Category("Behavior")]
		[Description( "Indicates if the height of the control should be adjusted to completely display the last visible item in the dropdown." )]
		public bool IntegralHeight
		{
			// Kept on the list grid rather than in the property store. The setter raises the
			// change event only on a real change.
			get
			{
				return( this.DropDownControl as ListBoxGrid ).IntegralHeight;
			}
			set
			{
				bool integralHeight = ( this.DropDownControl as ListBoxGrid ).IntegralHeight;

				if( integralHeight != value )
				{
					( this.DropDownControl as ListBoxGrid ).IntegralHeight = value;
					this.OnIntegralHeightChanged( EventArgs.Empty );
				}
			}
		}   

		[Category("Property Changed")]
		[Description( "Raised when the value of the IntegralHeight property is changed." )]
		public event EventHandler IntegralHeightChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.IntegralHeightChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.IntegralHeightChangedEventKey, value );
			}
		}
		protected virtual void OnIntegralHeightChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.IntegralHeightChangedEventKey, e );
		}

		[ Category( "DropDown" ),
		Description( "The maximum number of items that can be shown in the combobox's dropdown." ) ]
		public int MaxDropDownItems
		{
			get
			{
				// No stored entry means the default of -1, which the setter's message treats as
				// showing all items.
				object maxDropDownItems = this.Properties[ WinComboBox.MaxDropDownItemsPropertyKey ];
				if( maxDropDownItems != null )
			{
					return ( int )maxDropDownItems;
			}
				return this.DefaultMaxDropDownItems;
			}
			set
			{
				// Zero is rejected before the value is compared with the current one.
				if( value == 0 )
					throw new ArgumentException( "MaxDropDownItems must be greater than 0 or equal to -1 (all items are displayed).", "MaxDropDownItems" );

				if( this.MaxDropDownItems.Equals( value ) )
				{
					return;
				}

				if( value.Equals( this.DefaultMaxDropDownItems ) )
				{
					this.RemovePropertyValue( WinComboBox.MaxDropDownItemsPropertyKey );
				}

				this.Properties[ WinComboBox.MaxDropDownItemsPropertyKey ] = value;
				this.OnMaxDropDownItemsChanged( EventArgs.Empty );
			}
		}

		protected virtual int DefaultMaxDropDownItems
		{
			get
			{
				return -1;
			}
		}

		/// <summary>
		/// Raises the change event only when a value was actually stored.
		/// </summary>
		public void ResetMaxDropDownItems()
		{
			if( this.Properties[ WinComboBox.MaxDropDownItemsPropertyKey ] != null )
			{
				this.RemovePropertyValue( WinComboBox.MaxDropDownItemsPropertyKey );
				this.OnMaxDropDownItemsChanged( EventArgs.Empty );
			}
		}
        
		internal bool ShouldSerializeMaxDropDownItems()
		{
			return ( this.MaxDropDownItems != this.DefaultMaxDropDownItems );
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the MaxDropDownItems property is changed" )]
		public event EventHandler MaxDropDownItemsChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.MaxDropDownItemsChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.MaxDropDownItemsChangedEventKey, value );
			}
		}
		protected virtual void OnMaxDropDownItemsChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.MaxDropDownItemsChangedEventKey, e );
		}

		[Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public ComboBoxItem SelectedItem
		{		
			// Maps the grid's current row position to Items by index; an out-of-range index gives
			// null.
			get
			{
				int selectedIndex = this.SelectedIndex;
				if( ( selectedIndex >= 0 ) && ( selectedIndex < this.Items.Count ) )
				{
					return this.Items[ selectedIndex ];
				}
				return null;
			}
			set
			{
				// Null clears the selection. An item that has a DataRow is selected by its row
				// index. An item without one is matched against the grid rows by position with
				// object.Equals, and the first row whose every cell matches is selected. If no row
				// matches, ArgumentException is thrown.
				if( value == null )
				{
					this.SelectedIndex = -1;
					return;
				}
				DataRow dataRow = value.DataRow;
				GridControl grid = this.DropDownControl as GridControl;
				if( dataRow != null )
				{
					if( !value.DataRow.Index.Equals( this.SelectedIndex ) )
					{
						this.SelectedIndex = value.DataRow.Index;
					}
				}
				else
				{
					// itemIndex starts as each row's index and is reset to -1 at the first
					// differing cell. Example: item values (1, "A") against row cells (1, "B")
					// fail at position 1. A row with no cells counts as a match.
					int itemIndex = -1;
					foreach( DataRow itemRow in grid.DataRows )
					{
						itemIndex = itemRow.Index;
						for( int i = 0; i < itemRow.Cells.Count; i++ )
						{
							if( !object.Equals( itemRow.Cells[ i ].Value, value[ i ] ) )
							{
								itemIndex = -1;
								break;
							}
						}

						if( itemIndex >= 0 )
						{
							break;
						}
					}
					if( itemIndex >= 0 )
					{
						this.SelectedIndex = itemIndex;
					}
					else
					{
						throw new ArgumentException( "This item is not in the item list and could not be selected." );
					}
				}
			}
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the SelectedItem property is changed." )]
		public event EventHandler SelectedItemChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.SelectedItemChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.SelectedItemChangedEventKey, value );
			}
		}
		/// <summary>
		/// The image area is invalidated before handlers run, so it redraws for the newly selected
		/// item.
		/// </summary>
		protected internal virtual void OnSelectedItemChanged( EventArgs e )
		{
			this.InvalidateImage();
			this.RaiseEvent( WinComboBox.SelectedItemChangedEventKey, e );
		}
        
		[Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public int SelectedIndex
		{
			// Returns the position of the current row within DataRows, or -1 when there is no
			// current row or it is not a DataRow.
			get
			{
				GridControl dropDownGrid = this.DropDownControl as GridControl;
				DataRow dataRow = dropDownGrid.CurrentRow as DataRow;
				if( dataRow != null )
				{
					return dropDownGrid.DataRows.IndexOf( dataRow );
				}
						return -1;
			}
			set
			{
				GridControl dropDownGrid = this.DropDownControl as GridControl;
				// Unchanged values are ignored. Any negative value clears the current row, an
				// index within DataRows makes that row current, and an index past the last row
				// throws.
				if( !value.Equals( this.SelectedIndex ) )
				{
					if( value < 0 )
					{
						dropDownGrid.CurrentRow = null;
					}
					else if( ( value >= 0 ) && ( value < dropDownGrid.DataRows.Count ) )
					{
						dropDownGrid.CurrentRow = dropDownGrid.DataRows[ value ];
					}
					else
					{
						throw new ArgumentOutOfRangeException( "SelectedIndex", "SelectedIndex must be greater than or equal to -1 and less than or equal to the number of items in the Items collection." );
					}
				}
			}
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the SelectedIndex property is changed." )]
		public event EventHandler SelectedIndexChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.SelectedIndexChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.SelectedIndexChangedEventKey, value );
			}
		}
		protected internal virtual void OnSelectedIndexChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.SelectedIndexChangedEventKey, e );
		}

		[Category("Data"),
		TypeConverter( "Xceed.Grid.Design.ValueMemberConverter,Xceed.Editors.Design" ),
		Description( "Specifies the field of the data source from which to draw the value." ),
		MergableProperty( false ) ]
		public string ValueMember
		{
			get
			{
				// A stored name wins; otherwise the empty default is returned.
				object valueMemberPropertyKeyValue = this.GetPropertyValue( WinComboBox.ValueMemberPropertyKey );

				if( valueMemberPropertyKeyValue != null )
				{
					return (string)valueMemberPropertyKeyValue;
				}

				return this.DefaultValueMember;
			}
			set
			{
				// Null is rejected, but an empty string is accepted and stored, and with an empty
				// name the getter of SelectedValue returns null.
				if( value == null )
					throw new ArgumentNullException( "ValueMember" );

				if( value.Equals( this.GetPropertyValue( WinComboBox.ValueMemberPropertyKey ) ) )
				{
					return;
				}

				this.Properties[ WinComboBox.ValueMemberPropertyKey ] = value;

				this.OnValueMemberChanged( EventArgs.Empty );
			}
		}

		protected virtual string DefaultValueMember
		{
			get
			{
				return string.Empty;
			}
		}

		public void ResetValueMember()
		{
			if( this.IsPropertyDefined( WinComboBox.ValueMemberPropertyKey ) )
			{
				this.RemovePropertyValue(WinComboBox.ValueMemberPropertyKey );

				this.OnValueMemberChanged( EventArgs.Empty );
			}
		}

		/// <summary>
		/// True whenever a value is stored, even one equal to the empty default.
		/// </summary>
		public bool ShouldSerializeValueMember()
		{
			return this.IsPropertyDefined( WinComboBox.ValueMemberPropertyKey );
		}
 
		[Category("Property Changed")]
		[Description( "Raised when the value of the ValueMember property is changed." )]
		public event EventHandler ValueMemberChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.ValueMemberChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.ValueMemberChangedEventKey, value );
			}
		}

		protected virtual void OnValueMemberChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.ValueMemberChangedEventKey, e );
		}

		[Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public object SelectedValue
		{
			get
			{
				// Reads the ValueMember column's cell in the current row. An empty ValueMember, a
				// name with no grid column, no current data row or a missing cell all give null
				// rather than an error.
				string valueMember = this.ValueMember;

				if( valueMember.Length == 0 )
				{
					return null;
				}

				Column secondaryKeyColumn = this.DropDownControl.Columns[ valueMember ];
				if( secondaryKeyColumn == null )
				{
					return null;
				}

				DataRow dataRow = this.DropDownControl.CurrentRow as DataRow;
				if( dataRow == null )
				{
					return null;
				}

				Cell cell = ( ( CellRow )dataRow ).Cells[ secondaryKeyColumn.Index ];
				if( cell == null )
				{
					return null;
				}

				return cell.Value;
			}
			set
			{
				// Unlike the getter, the setter throws InvalidOperationException when ValueMember
				// is empty or names no grid column.
				string valueMember = this.ValueMember;

				if( valueMember.Length == 0 )
				{
					throw new InvalidOperationException( "The ValueMember property must first be specified when setting the SelectedValue property." );
				}
        
				Column secondaryKeyColumn = this.DropDownControl.Columns[ valueMember ];
				if( secondaryKeyColumn == null )
				{
					throw new InvalidOperationException( "An attempt was made to set the SelectedValue property while the ValueMember property does not correspond to one of the columns in the combobox." );
				}

				// Selects the first row whose key cell compares equal through CompareData and that
				// can become current; a matching row that cannot be current is skipped and the
				// search goes on. The row is scrolled into view only while the dropdown is open,
				// and if no row qualifies the current row is cleared.
				foreach( DataRow row in this.DropDownControl.DataRows )
				{
					if( ( WinComboBox.CompareData( secondaryKeyColumn.DataComparer, ( ( CellRow )row ).Cells[ secondaryKeyColumn.Index ].Value, value ) == 0 )
						&& ( row.CanBeCurrent ) )
					{
						this.DropDownControl.CurrentRow = row;
						if( this.DroppedDown )
						{
							row.BringIntoView();
						}
						return;
					}
				}

				// No row matched, so set the current row to null.
				DropDownControl.CurrentRow = null;
			}
		}

		/// <summary>
		/// With a column comparer, identical references count as equal and everything else, nulls
		/// included, goes to the comparer. Without one, null and DBNull count as equal and sort
		/// before any value. Otherwise x's IComparable is used, or y's with the sign flipped, and
		/// two non-comparable values count as equal. Example: x = null and y = 5 gives -1.
		/// </summary>
		internal static int CompareData( IComparer dataComparer, object x, object y )
		{
			if( dataComparer != null )
			{
				if( x == y )
				{
					return 0;
				}
				return dataComparer.Compare( x, y );
			}
			else
			{
				if( ( x == null ) || ( x == DBNull.Value ) )
				{
					if( ( y == null ) || ( y == DBNull.Value ) )
					{
						return 0;
					}
					return -1;
				}
				if( ( y == null ) || ( y == DBNull.Value ) )
				{
					return 1;
				}
				IComparable comparable = x as IComparable;
				if( comparable != null )
				{
					return comparable.CompareTo( y );
				}
				comparable = y as IComparable;
				if( comparable != null )
				{
					return -comparable.CompareTo( x );
				}
				return 0;
			}
		}

		[Category("Property Changed")]
		[Description( "Raised when the value of the SelectedValue property is changed." )]
		public event EventHandler SelectedValueChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.SelectedValueChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.SelectedValueChangedEventKey, value );
			}
		}
		protected internal virtual void OnSelectedValueChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.SelectedValueChangedEventKey, e );
		}

		[Category("Appearance")]
		[Description( "The format with which the SelectedItem is displayed in the combobox." )]
		public string DisplayFormat
		{
			get
			{
				// A stored format wins; otherwise the format is derived from Columns each time it
				// is read.
				object displayFormatPropertyKeyValue = this.GetPropertyValue( WinComboBox.DisplayFormatPropertyKey );

				if( displayFormatPropertyKeyValue != null )
				{
					return (string)displayFormatPropertyKeyValue;
				}

				return this.DefaultDisplayFormat;
			}
			set
			{
				// Null is treated as a request to reset and is not stored.
				if( value == null )
				{
					this.ResetDisplayFormat();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinComboBox.DisplayFormatPropertyKey ) ) )
				{
					return;
				}

				// Verify the format
				int numberOfPercentCharacters = 0;
				// Only the count of percent signs is checked. "%Name% (%%)" has four and passes,
				// while "%Name" has one and throws; the names between the signs are not checked
				// here.
				foreach( char c in value.ToCharArray() )
				{
					if( c == '%' )
						numberOfPercentCharacters++;
				}

				if( ( numberOfPercentCharacters % 2 ) != 0 )
					throw new ArgumentException( "The DisplayFormat property must contain an even number of percent (%) characters.", "DisplayFormat" );

				this.Properties[ WinComboBox.DisplayFormatPropertyKey ] = value;

				GridControl dropDownGrid = this.DropDownControl;

				// Fire OnQueryItemText() to update the text box
				if( this.AllowFreeText == false )
				{
					this.FormatSelectedItem();
				}
				else
				{
					if( dropDownGrid.CurrentRow != null )
					{
						this.FormatSelectedItem();
					}
				}

				this.OnDisplayFormatChanged( EventArgs.Empty );
			}
		}

		protected virtual string DefaultDisplayFormat
		{
			// Joins placeholders for the columns that are either not data-bound or linked, in
			// Columns order, separated by ", ". Example: columns A (plain), B (bound, not linked)
			// and C (bound, linked) give "%A%, %C%". If no column qualifies, the result is empty.
			get
			{
				string defaultDisplayFormat = "";
				int nbCols = this.Columns.Count;
				int i = 0;
				Xceed.Grid.DataBoundColumn col = null;
				
				// We want the first visible column.
				while( nbCols > 0 && i < nbCols)
				{
					// This first loop stops at the first qualifying column and writes it without a
					// separator. i then points past that column, so the second loop only adds
					// later columns, each with a leading ", ".
					col = this.Columns[i].Column as Xceed.Grid.DataBoundColumn;
					
					i++;
				
					if( col == null || col.Linked )
					{
						defaultDisplayFormat = "%" + this.Columns[i - 1].Name + "%";				
						break;
					}
				}

				// Concatenate the remaining visible columns
				while( i < nbCols )
				{
					col = this.Columns[i].Column as Xceed.Grid.DataBoundColumn;
					
					if( col == null || col.Linked )
					{
						defaultDisplayFormat += ", %" + this.Columns[i].Name + "%";
					}

					i++;
				}

				return defaultDisplayFormat;
			}
		}

		public void ResetDisplayFormat()
		{
			// Does nothing when no format is stored. Unlike the setter, this raises the change
			// event before the text is reformatted.
			if( this.IsPropertyDefined( WinComboBox.DisplayFormatPropertyKey ) )
			{
				this.RemovePropertyValue( WinComboBox.DisplayFormatPropertyKey );

				this.OnDisplayFormatChanged( EventArgs.Empty );

				// Fire OnQueryItemText() to update the text box
				GridControl dropDownGrid = this.DropDownControl;
				if( this.AllowFreeText == false )
				{
					this.FormatSelectedItem();
				}
				else if( dropDownGrid.CurrentRow != null )
				{
					this.FormatSelectedItem();
				}
			}
		}

		public bool ShouldSerializeDisplayFormat()
		{
			return this.IsPropertyDefined( WinComboBox.DisplayFormatPropertyKey );
		}

		[Category("Property Changed"), Description( "Raised when the value of the DisplayFormat property is changed." )]
		public event EventHandler DisplayFormatChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.DisplayFormatChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.DisplayFormatChangedEventKey, value );
			}
		}
		protected virtual void OnDisplayFormatChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.DisplayFormatChangedEventKey, e );
		}

		protected internal virtual ColumnWidthAdjustment DefaultColumnWidthAdjustment
		{
			get
			{
				return ColumnWidthAdjustment.ExtendLastColumn;
			}
		}

		public void ResetColumnWidthAdjustment()
		{
			if( this.IsPropertyDefined( WinComboBox.ColumnWidthAdjustmentPropertyKey ) )
			{
				this.RemovePropertyValue( WinComboBox.ColumnWidthAdjustmentPropertyKey );
				this.OnColumnWidthAdjustmentChanged( EventArgs.Empty );
			}
		}

		private bool ShouldSerializeColumnWidthAdjustment()
		{
			return this.IsPropertyDefined( WinComboBox.ColumnWidthAdjustmentPropertyKey );
		}

		[ Category( "Property Changed" ),
		Description( "Raised when the value of the ColumnWidthAdjustment property is changed." ) ]
		public event EventHandler ColumnWidthAdjustmentChanged
		{
			add
			{
				base.Events.AddHandler( WinComboBox.ColumnWidthAdjustmentChangedEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.ColumnWidthAdjustmentChangedEventKey, value );
			}
		}
		protected virtual void OnColumnWidthAdjustmentChanged( EventArgs e )
		{
			this.RaiseEvent( WinComboBox.ColumnWidthAdjustmentChangedEventKey, e );
		}

		[Category("Appearance"),
		Description( "Defines how the widths of the columns in the combobox's dropdown are adjusted." ) ]
		public ColumnWidthAdjustment ColumnWidthAdjustment
		{
			get
			{
				object columnWidthAdjustmentPropertyKeyValue = this.GetPropertyValue( WinComboBox.ColumnWidthAdjustmentPropertyKey );

				if( columnWidthAdjustmentPropertyKeyValue != null )
				{
					return (ColumnWidthAdjustment)columnWidthAdjustmentPropertyKeyValue;
				}

				return this.DefaultColumnWidthAdjustment;
			}
			set
			{
				// An undefined enum value is not rejected but treated like the default, which
				// resets the property, so this setter never stores the default or an undefined
				// value.
				if( ( Enum.IsDefined( typeof( ColumnWidthAdjustment ), value ) == false ) ||
					( value.Equals( this.DefaultColumnWidthAdjustment )) )
				{
					this.ResetColumnWidthAdjustment();
					return;
				}

				if( value.Equals( this.GetPropertyValue( WinComboBox.ColumnWidthAdjustmentPropertyKey ) ) )
				{
					return;
				}

				this.Properties[ WinComboBox.ColumnWidthAdjustmentPropertyKey ] = value;

				this.OnColumnWidthAdjustmentChanged( EventArgs.Empty );
			}
		}

		#endregion // Properties

		#region Methods

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Make sure that we don't leave a dropdown open in case of client code re-using the
				// winComboBox in another context (on another form or after this one was disposed).
				this.DroppedDown = false;
			}

			base.Dispose( disposing );
		}

		protected override void OnDroppedDownChanged( EventArgs e )
		{
			// Acts only when the dropdown opens. If rows are selected but the current row is not
			// among them, the selection is reduced to the current row. The current row is then
			// scrolled into view, all before the base handler runs.
			if( DroppedDown )
			{
				GridControl dropDownGrid = this.DropDownControl;
				SelectedRowList selectedRows = dropDownGrid.SelectedRows;
				DataRow currentRow = dropDownGrid.CurrentRow as DataRow;

				// If the current row is not part of the selected rows, unselect them all and select the current one (mimicking Outlook 2003's ComboBox behavior).
				if( ( selectedRows.Count > 0 ) &&
					( currentRow != null ) &&
					( !selectedRows.Contains( currentRow ) ) )
				{
					dropDownGrid.SelectedRows.Clear();
					dropDownGrid.SelectedRows.Add( currentRow );
				}
				if( currentRow != null )
				{
					if( DroppedDown )
					{
						currentRow.BringIntoView();
					}
				}
			}
			base.OnDroppedDownChanged( e );
		}

		protected override TextBoxArea CreateTextBoxArea()
		{
			return new ComboBoxTextBoxArea( this );
		}

		internal override void InitializeTextBoxArea()
		{
			// CreateTextBoxArea is called once only to check its type, so an override returning
			// anything other than a ComboBoxTextBoxArea fails here with InvalidCastException. The
			// instance added to Controls comes from a second call.
			ComboBoxTextBoxArea comboBoxTextBoxArea = this.CreateTextBoxArea() as ComboBoxTextBoxArea;

			if( comboBoxTextBoxArea == null )
			{
				throw new InvalidCastException( "CreateTextBoxArea should return an instance, or child of, ComboBoxTextBoxArea." );
			}

			m_textBoxArea = this.CreateTextBoxArea();
			this.Controls.Add( m_textBoxArea );
		}

		/// <summary>
		/// The text is reformatted from the new current row whatever AllowFreeText is. Then all
		/// three selection events are raised on every call, in index, item, value order.
		/// </summary>
		internal void DropDownGrid_CurrentRowChanged()
		{
			GridControl grid = this.DropDownControl;       
			
			DataRow activeRow = grid.CurrentRow as DataRow;
          
			if( this.AllowFreeText == false )
			{
				this.FormatSelectedItem();
			}
			else 
			{
				this.FormatSelectedItem();
			}

			this.OnSelectedIndexChanged( EventArgs.Empty );
			this.OnSelectedItemChanged( EventArgs.Empty );
			this.OnSelectedValueChanged( EventArgs.Empty );
		}
		/// <summary>
		/// Rebuilds the grid's sort order from Columns. Entries with SortDirection None are
		/// skipped, and the rest are ordered by ColumnSortedIndexComparer and added to
		/// SortedColumns, ascending when InternalSortDirection is Ascending and descending
		/// otherwise. Grid columns are looked up by the entry's name.
		/// </summary>
		internal void SortColumnsIndexes()
		{
			ArrayList columnsToSort = new ArrayList();

			foreach( ColumnInfo columnInfo in this.Columns )
			{
				// Columns unsorted wil be marked to be skipped during sorting
				// with ColumnSortDirection.None.
				if( columnInfo.SortDirection == ColumnSortDirection.None )
				{
					continue;
				}
				columnsToSort.Add( columnInfo );
			}

			// We expect in most cases that there will be less than 10 columns
			// to sort, so we do not want to consume more memory to achieve
			// better speed.
			// Also, since the list is mostly already sorted, table insertion sort is
			// showing consistant better performance than a quick sort.
			ColumnSortedIndexComparer sortComparer = new ColumnSortedIndexComparer();
			InsertionSort.Sort( columnsToSort, sortComparer );

			SortedColumnList sortedCols = this.DropDownControl.SortedColumns;
			sortedCols.Clear();

			ColumnList cols = this.DropDownControl.Columns;
			foreach( ColumnInfo columnInfo in columnsToSort )
			{
				sortedCols.Add( cols[ columnInfo.Name ],
					( columnInfo.InternalSortDirection == ColumnSortDirection.Ascending ) );
			}
		}

		/// <summary>
		/// Skipped in design mode. The work is wrapped in BeginInit/EndInit, with EndInit in
		/// finally, so the batch is closed even if the reconciling below throws.
		/// </summary>
		internal void UpdateColumnsWithNewDataBinding()
		{
			if( this.DesignMode == false )
			{
				try
				{
					( ( ISupportInitialize )this ).BeginInit();

					if( this.DropDownControl.DataSource != null )
					{
						// If the newly extracted schema contains less columns
						// or totally different column, remove them all
						ColumnList gridCols = this.DropDownControl.Columns;
						
						// Walks backwards so that RemoveAt does not shift entries still to be
						// visited. An entry is dropped when its grid column is gone, hidden,
						// renamed or retyped, and a bound column also when it is not linked.
						// Entries with no grid column are kept.
						for( int i = this.Columns.Count - 1; i >= 0; i-- )
						{
							Column col = this.Columns[ i ].Column;

							if( col != null )
							{
								DataBoundColumn dtaBndCol = col as DataBoundColumn;

								if( dtaBndCol != null )
								{
									if( (!gridCols.Contains( dtaBndCol ))
										|| (dtaBndCol.Linked == false )
										|| (dtaBndCol.Visible == false )
										|| (dtaBndCol.FieldName != this.Columns[ i ].Name )
										|| ( dtaBndCol.DataType != this.Columns[ i ].DataType ) )
									{
										this.Columns.RemoveAt( i );
									}
								}
								else
								{
									if( ( ! gridCols.Contains( col ) )
										|| (col.Visible == false )
										|| ( col.FieldName != this.Columns[ i ].Name )
										|| ( col.DataType != this.Columns[ i ].DataType ) )
									{
										this.Columns.RemoveAt( i );
									}
								}
							}
						}

						// If the newly extracted schema contains new columns, add them.
						for( int i = 0; i < gridCols.Count; i++)
						{
							Column gridCol = gridCols[ i ];

							ColumnInfo cinfo = this.Columns[ gridCol.FieldName ];

							if( cinfo == null )
							{
								ColumnInfo ci = new ColumnInfo( gridCol.FieldName, gridCol.DataType );

								this.Columns.Add( ci );
							}
						}
					}
				}
				finally
				{
					( ( ISupportInitialize )this ).EndInit();
				}
			}
		}

		/// <summary>
		/// Turns Columns into real grid columns. Unbound, the grid's columns are replaced by one
		/// plain Column per entry, carrying the entry's name, type and width. Bound, each grid
		/// column with an entry is shown and gets the entry's width, the other grid columns are
		/// hidden, and each entry without a grid column gets a new DataBoundColumn. Either way,
		/// each entry is linked to its grid column and the sort order is rebuilt as in
		/// SortColumnsIndexes.
		/// </summary>
		internal void InitializeColumns()
		{
			ColumnList realCols = this.DropDownControl.Columns;
			ArrayList columnsToSort = new ArrayList();

			if( this.DropDownControl.DataSource == null )
			{
				realCols.Clear();

				foreach( ColumnInfo columnInfo in this.Columns )
				{
					Column col = new Column( columnInfo.Name, columnInfo.DataType );

					col.Width = columnInfo.Width;

					realCols.Add( col );

					if( columnInfo.SortDirection != ColumnSortDirection.None )
					{
						columnsToSort.Add( columnInfo );
					}

					columnInfo.Column = col;
				}
			}
			else
			{
				// visibleIndex counts only the grid columns that have an entry, so hidden columns
				// leave no gaps. Example: with grid columns Id, Name and Code and entries for Id
				// and Code, Id gets 0, Name is hidden and Code gets 1.
				int visibleIndex = 0;

				for( int i = 0; i < realCols.Count; i++ )
				{
					Column gridCol = realCols[ i ];

					ColumnInfo ci = this.Columns[ gridCol.FieldName ];

					if( ci != null )
					{
						gridCol.VisibleIndex = visibleIndex;
						gridCol.Width = ci.Width;
						visibleIndex++;
					}
					else
					{
						gridCol.Visible = false; 
					}
				}

				foreach( ColumnInfo columnInfo in this.Columns )
				{
					Column col = realCols[ columnInfo.Name ];

					if( col == null )
					{
						col = new DataBoundColumn( columnInfo.Name );
						col.Width = columnInfo.Width;
						col.VisibleIndex = this.Columns.IndexOf( columnInfo );
						realCols.Add( col );
					}

					if( columnInfo.SortDirection != ColumnSortDirection.None )
					{
						columnsToSort.Add( columnInfo );
					}

					columnInfo.Column = col;
				}
			}

			#region SET SORTED COLUMNS

			// Sort entries are collected in the loops above and applied only after every entry has
			// its grid column.
			InsertionSort.Sort( columnsToSort, new ColumnSortedIndexComparer() );

			SortedColumnList sortedCols = this.DropDownControl.SortedColumns;
			sortedCols.Clear();

			foreach( ColumnInfo columnInfo in columnsToSort )
			{
				Column col = realCols[ columnInfo.Name ];

				sortedCols.Add( col, 
					( columnInfo.InternalSortDirection == ColumnSortDirection.Ascending ) );
			}
			#endregion
		}

		#endregion // Methods

		#region Events

		[Category("Property Changed")]
		[Description( "Raised when the value of the QueryItemText property is changed." )]
		public event QueryItemTextEventHandler QueryItemText
		{
			add
			{
				base.Events.AddHandler( WinComboBox.QueryItemTextEventKey, value );
			}
			remove
			{
				this.Events.RemoveHandler( WinComboBox.QueryItemTextEventKey, value );
			}
		}

		/// <summary>
		/// Fills e.Text with the default formatting before handlers run, so a handler can read that
		/// text or replace it.
		/// </summary>
		protected virtual void OnQueryItemText( QueryItemTextEventArgs e )
		{
			e.Text = this.FormatSelectedItem( e.Item, e.DisplayFormat );

			// Notify that the query is over.
			this.RaiseEvent( WinComboBox.QueryItemTextEventKey, e );
		}
		#endregion
		#endregion
		#region INTERNAL

		/// <summary>
		/// Expands %name% tokens from left to right. Each name is replaced by GetVariableText, "%%"
		/// becomes a single percent sign, and an unknown name stays as written. Example: "%Name%
		/// (%%)" with Name "Bob" gives "Bob (%)". A null item gives null instead of text.
		/// </summary>
		private string FormatSelectedItem( ComboBoxItem selectedItem, string formattedItem )
		{
			if( formattedItem == null )
			{
				formattedItem = string.Empty;
			}

			if( selectedItem != null )
			{				
				// Construct a shuffle-free replacement string.
				StringBuilder buf = new StringBuilder( formattedItem.Length );
				int curPos = 0;
				int endPos = formattedItem.IndexOf( '%' );

				while( endPos != -1 )
				{
					// Append the intermediate string to the buffer.
					buf.Append( formattedItem.Substring( curPos, endPos - curPos ) );

					// Prepare for the next pass
					curPos = endPos + 1;//move after the first '%'

					// Find the next token '%'
					endPos = formattedItem.IndexOf( '%', curPos );

					// An opening % with no closing % throws here.
					if( endPos == -1 )
						throw new System.Data.InvalidExpressionException( "The value of the DisplayFormat property is invalid : " + this.DisplayFormat + "." );

					// If this is an escaped '%', mask it.
					if( endPos == curPos )
					{
						buf.Append( '%' );
					}
					else
					{
						string varName = formattedItem.Substring( curPos, endPos - curPos );
						string replacement = GetVariableText( varName );

						// If no replacement is defined for the _varName_, keep the variable as is.
						buf.Append( ( replacement != null ? replacement : "%" + varName + "%" ) ); 
					}

					// Prepare for the next pass
					curPos = endPos + 1;
					endPos = formattedItem.IndexOf( '%', curPos );
				} //End While

				// Add the remainder of the string to the result buffer
				buf.Append( formattedItem.Substring( curPos ) );

				return buf.ToString();
			}
			return null;
		}

		/// <summary>
		/// Returns the selected item's value for a name found in Columns, or "(null)" when that
		/// value is null. It returns null when nothing is selected or the name is not a column, and
		/// the caller then keeps the token as written.
		/// </summary>
		internal virtual string GetVariableText( string variableName )
		{
			string resultValue = null;

			// Make sure the item is selected.
			ComboBoxItem ci = this.SelectedItem;

			if( ci != null )
			{
				// Make sure the variable is bound to a column.
				ColumnInfo col = this.Columns[ variableName ];

				if( col != null )
				{
					string colName = col.Name;

					// Get the value.
					object val = ci[ variableName ];
					// Convert to string.

					resultValue = ( val != null ) ? val.ToString() : "(null)";
				}
			}
			return resultValue;
		}

		/// <summary>
		/// The text shown is whatever e.Text holds after the handlers run, and it is left fully
		/// selected.
		/// </summary>
		/// <summary>
		/// Shows the selected item's text again (AutoComplete typing over a row already current).
		/// </summary>
		internal void RefreshSelectedItemText()
		{
			this.FormatSelectedItem();
		}

		private void FormatSelectedItem()
		{
			// Call OnQueryItemText() to do the work for us.
			QueryItemTextEventArgs qe = new QueryItemTextEventArgs( this.SelectedItem, this.DisplayFormat );
			this.OnQueryItemText( qe );
			this.TextBoxArea.Text = qe.Text;
			this.TextBoxArea.SelectAll();
		}

		/// <summary>
		/// Gives the last grid column the display width the other columns leave over, but only when
		/// that width is positive. Example: widths 50, 60 and 40 in a 200-pixel display area set
		/// the last column to 90. A single column takes all 200, and with no columns nothing
		/// happens.
		/// </summary>
		private void DropDownControl_Resize( object sender, EventArgs e )
		{
			ColumnList cols = this.DropDownControl.Columns;
			int cnt = cols.Count - 1;
			int width = 0;

			if( cnt > 0 )
			{         
				for( int i = 0; i < cnt; i++ )
				{
					width += cols[ i ].Width;
				}
			}
         
			int dispRectW = this.DropDownControl.DisplayRectangle.Width;

			if( cnt >= 0 )
			{
				Column col = cols[ cnt ];
				int lastWidth = dispRectW - width;

				if( lastWidth > 0 )
				{
					col.Width = dispRectW - width;
				}
			}
		}
		#endregion //INTERNAL

		#region ISupportInitialize Members

		/// <summary>
		/// Interface calls go to the internal batch methods kept by the base.
		/// </summary>
		void ISupportInitialize.BeginInit()
		{
			this.InternalBeginInit();
		}
		void ISupportInitialize.EndInit()
		{
			this.InternalEndInit();
		}

		/// <summary>
		/// The public EndInit ends the batch the same way (InternalEndInit calls it).
		/// </summary>
		public override void EndInit()
		{
			base.EndInit();

			// Column and item setup wait until the outermost batch ends. The grid columns are
			// built first, and Items is told that initialization ended only after that.
			if( this.InBatchInitialization == false )
			{
				this.InitializeColumns();
				this.Items.InitializationEnded();
			}
		}
		#endregion
	}
}
