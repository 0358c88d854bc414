/*
 * Shows one grid that can be rebound, through a drop-down, to five kinds of data source: a string
 * array, a jagged array, a plain collection, an IBindingList collection and a DataTable. On load,
 * and on each later selection change, BindGridControl maps the selected index to one Bind method.
 * Each Bind method resets the grid's header rows and event handlers through ResetGrid, sets the
 * data source, then styles columns and editors. The m_insertionRow field carries the insertion row
 * from ResetGrid to the subscribe and unsubscribe methods. A Delete-key handler removes selected
 * rows only when the bound list can grow or shrink.
 */
using System;
using System.Data;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using Xceed.UI;
using Xceed.Utils;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using Xceed.Editors;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
	#region Surface Area - DataBinding.cs

	public partial class DataBinding : UserControl
	{
		#region Constructors

		public DataBinding()
		{
			try
			{
				// If loading the data set fails, the user sees a message and the exception is
				// rethrown, so InitializeComponent never runs and no control is built.
				m_northWindDataSet = DataProvider.GetNorthwindDataSet();
			}
			catch
			{
				MessageBox.Show( "An error occured loading the demo." +
					"Try downloading the demo package again or contact Fabrikam's Technical Support." );

				throw;
			}

			InitializeComponent();
		}

		public DataBinding( DataSet northWindDataSet )
		{
			// The caller supplies the data set, so no loading or error message happens here;
			// BindToDataTable later needs its Products, Suppliers and Categories tables.
			m_northWindDataSet = northWindDataSet;
			InitializeComponent();
		}

		#endregion
		
		#region Destructor

		protected override void Dispose( bool disposing )
		{
			// Only the designer container is released here; the grid and other child controls are
			// released through the base Dispose of the control tree.
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Private method InitializeComponent
		
		/// <summary>
		/// Lays out the options area above the grid. The combo items are added in the same order as
		/// the cases in BindGridControl, so reordering them changes which source each entry binds.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox = new XceedGroupBox();
			this.winComboBoxDataBindingType = new Xceed.Editors.WinComboBox();
			this.dropDownButton1 = new Xceed.Editors.WinButton();
			this.winTextBoxDescription = new Xceed.Editors.WinTextBox();
			this.gridContainer = new XceedGridContainer();
			this.gridControl1 = new GridControl();
			this.dataRowTemplate1 = new DataRow();
			this.groupByRow1 = new GroupByRow();
			this.columnManagerRow1 = new ColumnManagerRow();
			this.optionsContainer = new XceedOptionsContainer();
			this.groupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxDataBindingType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxDataBindingType.DropDownControl)).BeginInit();
			this.winComboBoxDataBindingType.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.winTextBoxDescription)).BeginInit();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			this.optionsContainer.SuspendLayout();
			this.SuspendLayout();

			// 
			// groupBox
			// 
			this.groupBox.Controls.Add( this.winComboBoxDataBindingType );
			this.groupBox.Controls.Add( this.winTextBoxDescription );
			this.groupBox.Dock = DockStyle.Fill;
			this.groupBox.Location = new Point(0, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new Size(800, 176);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Select a data source to bind to";

			// 
			// winComboBoxDataBindingType
			// 
			this.winComboBoxDataBindingType.AllowFreeText = false;
			this.winComboBoxDataBindingType.Columns.AddRange( new Xceed.Editors.ColumnInfo[]{new Xceed.Editors.ColumnInfo("Column1", typeof(string), 128, -1, Xceed.Editors.ColumnSortDirection.None, true) });
			this.winComboBoxDataBindingType.Controls.Add( this.winComboBoxDataBindingType.TextBoxArea );
			this.winComboBoxDataBindingType.Controls.Add( this.dropDownButton1 );
			this.winComboBoxDataBindingType.DropDownButton = this.dropDownButton1;
			this.winComboBoxDataBindingType.DropDownControl.Size = new Size(275, 112);
			this.winComboBoxDataBindingType.DropDownControl.TabIndex = 0;
			this.winComboBoxDataBindingType.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																					  "String Array (an example of a simple type)"}));
			this.winComboBoxDataBindingType.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																					  "Jagged Array"}));
			this.winComboBoxDataBindingType.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																					  "Collection"}));
			this.winComboBoxDataBindingType.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																					  "Collection implementing IBindingList"}));
			this.winComboBoxDataBindingType.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																					  "DataTable"}));
			this.winComboBoxDataBindingType.Location = new Point(11, 24);
			this.winComboBoxDataBindingType.Name = "winComboBoxDataBindingType";
			this.winComboBoxDataBindingType.Size = new Size(277, 20);
			this.winComboBoxDataBindingType.TabIndex = 0;
			this.winComboBoxDataBindingType.TextBoxArea.HideCaret = true;
			this.winComboBoxDataBindingType.TextBoxArea.Name = "";
			this.winComboBoxDataBindingType.TextBoxArea.RawText = "String Array (an example of a simple type)";
			this.winComboBoxDataBindingType.TextBoxArea.ReadOnly = true;
			this.winComboBoxDataBindingType.TextBoxArea.SelectOnFocus = true;
			this.winComboBoxDataBindingType.TextBoxArea.TabIndex = 0;
			this.winComboBoxDataBindingType.ValueMember = "Column1";

			// 
			// dropDownButton1
			// 
			this.dropDownButton1.BackColor = SystemColors.Control;
			this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Normal, Xceed.Editors.ButtonImageType.DropDown3LinesTriangle);
			this.dropDownButton1.CanSelect = false;
			this.dropDownButton1.CausesValidation = false;
			this.dropDownButton1.Dock = DockStyle.Right;
			this.dropDownButton1.ForeColor = SystemColors.ControlText;
			this.dropDownButton1.Location = new Point(258, 0);
			this.dropDownButton1.Name = "dropDownButton1";
			this.dropDownButton1.Size = new Size(17, 18);
			this.dropDownButton1.TabIndex = 1;

			// 
			// winTextBoxDescription
			// 
			this.winTextBoxDescription.Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
			this.winTextBoxDescription.Controls.Add( this.winTextBoxDescription.TextBoxArea );
			this.winTextBoxDescription.DropDownButton = null;
			this.winTextBoxDescription.Location = new Point(11, 48);
			this.winTextBoxDescription.Name = "winTextBoxDescription";
			this.winTextBoxDescription.Size = new Size( 781, 120 );
			this.winTextBoxDescription.TabIndex = 1;
			this.winTextBoxDescription.TextBoxArea.Multiline = true;
			this.winTextBoxDescription.TextBoxArea.Name = "";
			this.winTextBoxDescription.TextBoxArea.ReadOnly = true;
			this.winTextBoxDescription.TextBoxArea.TabIndex = 0;

			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add( this.gridControl1 );
			this.gridContainer.Dock = DockStyle.Fill;
			this.gridContainer.Location = new Point(0, 184);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new Size(800, 416);
			this.gridContainer.TabIndex = 0;

			// 
			// gridControl1
			// 
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = DockStyle.Fill;
			this.gridControl1.FixedHeaderRows.Add(this.groupByRow1);
			this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
			this.gridControl1.Location = new Point(2, 2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new Size(796, 412);
			this.gridControl1.TabIndex = 0;

			//
			//optionsContainer
			//
			this.optionsContainer.Controls.Add( this.groupBox );
			this.optionsContainer.Dock = DockStyle.Top;
			this.optionsContainer.Location = new Point(0, 0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new Size(800, 184);
			this.optionsContainer.TabIndex = 1;

			// 
			// DataBinding
			// 
			this.Controls.Add( this.gridContainer );
			this.Controls.Add( this.optionsContainer );
			this.Name = "DataBinding";
			this.Size = new Size(800, 600);
			this.Load += new System.EventHandler( this.DynamicEditorDisplay_Load );
			this.groupBox.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxDataBindingType.DropDownControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxDataBindingType)).EndInit();
			this.winComboBoxDataBindingType.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.winTextBoxDescription)).EndInit();
			this.gridContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			this.optionsContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region Private Event handlers
		
		private void DynamicEditorDisplay_Load( object sender, System.EventArgs e )
		{
			this.winTextBoxDescription.BackColor = Color.White;

			// Binding happens before the handlers below are attached, so the first binding runs
			// once from Load and not again from a selection event.
			this.BindGridControl();

			this.winComboBoxDataBindingType.SelectedIndexChanged += new EventHandler( this.winComboBoxDataBindingType_SelectedIndexChanged );
			this.gridControl1.KeyDown += new KeyEventHandler( this.gridControl1_KeyDown );
		}

		private void winComboBoxDataBindingType_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.BindGridControl();
		}

		#endregion

		#region Private Methods
		private void BindGridControl()
		{
			// An index outside 0 to 4, such as -1 when nothing is selected, matches no case and
			// leaves the current binding in place.
			switch( this.winComboBoxDataBindingType.SelectedIndex )
			{
				case 0: this.BindToStringArray(); break;
				case 1: this.BindToJaggedArray(); break;
				case 2: this.BindToCollectionBase(); break;
				case 3: this.BindToBindingListComplete(); break;
				case 4: this.BindToDataTable(); break;
			}
		}

		private void ResetGrid( bool showInsertionRow, bool showGroupByRow )
		{
			this.gridControl1.BeginInit();
			this.gridControl1.SingleClickEdit = true;
			// This must run before m_insertionRow is replaced below, so the row-level handler is
			// removed from the previous binding's insertion row, not the new one.
			this.UnsubscribeFromEvents();
			this.gridControl1.ReadOnly = false;
			this.columnManagerRow1.AllowSort = true;

			this.gridControl1.RowSelectorPane.Visible = true;

			// Clear drops the header rows, so the group-by, column manager and optional insertion
			// rows are rebuilt on every rebinding.
			this.gridControl1.Clear();
			if( showGroupByRow )
				this.gridControl1.FixedHeaderRows.Add( new GroupByRow() );

			this.gridControl1.FixedHeaderRows.Add( new ColumnManagerRow() );

			m_insertionRow = null;
			if( showInsertionRow )
			{
				m_insertionRow = new InsertionRow();
				this.gridControl1.FixedHeaderRows.Add( m_insertionRow );
				this.gridControl1.FixedHeaderRows.Add( new SpacerRow() );
			}			
			this.gridControl1.EndInit();
		}

		private void BindToStringArray()
		{
			this.winTextBoxDescription.Text = Data.StringArrayText;
			this.gridControl1.BeginInit();
			this.ResetGrid( false, false );
			// Every name of the Keys enumeration becomes one row, and a simple-type array gives a
			// single column, which is why only Columns[0] is used.
			string[] strTable = System.Enum.GetNames( typeof( System.Windows.Forms.Keys ) );
			this.gridControl1.DataSource = strTable;
			this.gridControl1.Columns[0].Title = "System.Windows.Forms.Keys names";

			XceedGridContainer.SetGridStyle( this.gridControl1 );
			this.gridControl1.EndInit();
			// The width is set after EndInit, once the bound column exists in its final form.
			this.gridControl1.Columns[0].Width = 400;
		}

		private void BindToJaggedArray()
		{
			this.winTextBoxDescription.Text = Data.JaggedArrayText;
			string[][] dataComposers = new string[Data.Composers.Length][];

			// Each composer becomes a row of five strings in column order LastName, FirstName,
			// Period, BirthYear, DeathYear; with no composers the array is empty and the grid
			// shows no rows.
			for( int i = 0; i != Data.Composers.Length; i++ )
			{
				dataComposers[i] = new string[5];
				dataComposers[i][0] = Data.Composers[i].LastName;
				dataComposers[i][1] = Data.Composers[i].FirstName;
				dataComposers[i][2] = Data.Composers[i].Period.ToString();
				dataComposers[i][3] = Data.Composers[i].BirthYear.ToString();
				dataComposers[i][4] = Data.Composers[i].DeathYear.ToString();
			}

			this.gridControl1.BeginInit();
			this.ResetGrid( false, true );
			
			XceedGridContainer.SetGridStyle( this.gridControl1 );

			this.gridControl1.DataSource = dataComposers;
			this.gridControl1.Columns[0].Title = "LastName";
			this.gridControl1.Columns[1].Title = "FirstName";
			this.gridControl1.Columns[2].Title = "Period";
			this.gridControl1.Columns[2].HorizontalAlignment = HorizontalAlignment.Left;
			this.gridControl1.Columns[3].Title = "BirthYear";
			// The years arrive as strings, so they would align like text; right alignment is set
			// explicitly so they read as numbers.
			this.gridControl1.Columns[3].HorizontalAlignment = HorizontalAlignment.Right;
			this.gridControl1.Columns[4].Title = "DeathYear";
			this.gridControl1.Columns[4].HorizontalAlignment = HorizontalAlignment.Right;
			this.gridControl1.EndInit();
		}

		private void BindToCollectionBase()
		{
			this.winTextBoxDescription.Text = Data.CollectionBaseText;
			ComposersCollection composers = new ComposersCollection();

			foreach( Data.ComposerData dataComposer in Data.Composers )
			{
				composers.Add( new Composer( dataComposer.LastName,
					dataComposer.FirstName,
					dataComposer.Period,
					dataComposer.BirthYear,
					dataComposer.DeathYear ) );
			}

			this.gridControl1.BeginInit();
			this.ResetGrid( false, true );

			XceedGridContainer.SetGridStyle( this.gridControl1 );

			this.gridControl1.DataSource = composers;

			// Handlers are attached after DataSource is set because they look up cells by the
			// column names BirthYear and DeathYear, which exist only once the grid is bound. No
			// insertion row was created for this source, so only the data row template is wired.
			this.SubscribeToEvents();

			//configure the editors 
			this.ConfigureEditors( composers );

			this.gridControl1.EndInit();
		}

		private void BindToBindingListComplete()
		{
			this.winTextBoxDescription.Text = Data.CompleteBindingListText;
			ComposersBindingListComplete composers = new ComposersBindingListComplete();
			// All composers are added between BeginInit and EndInit on the list, before the grid
			// is bound to it.
			composers.BeginInit();

			foreach( Data.ComposerData dataComposer in Data.Composers )
			{
				composers.Add( new ComposerEditable( dataComposer.LastName,
					dataComposer.FirstName,
					dataComposer.Period,
					dataComposer.BirthYear,
					dataComposer.DeathYear ) );
			}
			composers.EndInit();


			this.gridControl1.BeginInit();
			// This source is the only composer source that gets an insertion row, so
			// SubscribeToEvents also wires that row's cells.
			this.ResetGrid( true, true );
			this.gridControl1.DataSource = composers;

			XceedGridContainer.SetGridStyle( this.gridControl1 );

			this.SubscribeToEvents();

			//configure the editors 
			this.ConfigureEditors( composers );

			this.gridControl1.EndInit();
		}

		private void BindToDataTable()
		{
			this.winTextBoxDescription.Text = Data.DataTableText;
			this.gridControl1.BeginInit();
			this.ResetGrid( true, true );

			// Binds to the Products table of the held data set; the lookup editors below read the
			// Suppliers and Categories tables of the same set.
			this.gridControl1.SetDataBinding( m_northWindDataSet, "Products" );

			XceedGridContainer.SetGridStyle( this.gridControl1 );

			this.gridControl1.Columns[ "ProductID" ].Visible = false;
			this.gridControl1.Columns[ "ReorderLevel" ].Visible = false;
			this.gridControl1.Columns[ "UnitsInStock" ].Visible = false;
			this.gridControl1.Columns[ "QuantityPerUnit" ].Visible = false;

			//edit the Suppliers column to use the related table
			this.gridControl1.Columns[ "SupplierID" ].Title = "Supplier";
			this.gridControl1.Columns[ "SupplierID" ].Width = 200;

			// The cell keeps storing SupplierID, while the editor and the viewer below look up the
			// matching Suppliers row by that ID and show its CompanyName.
			ComboBoxEditor suppliersEditor = new ComboBoxEditor( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
			suppliersEditor.TemplateControl.DropDownSize = new System.Drawing.Size( 150, 150 );

			XceedGridContainer.SetWinComboBoxStyle( suppliersEditor.TemplateControl );

			this.gridControl1.Columns[ "SupplierID" ].CellEditorManager = suppliersEditor;
			this.gridControl1.Columns[ "SupplierID" ].CellViewerManager = new Xceed.Grid.Viewers.ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
			this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

			//edit the Categories column to use the related table
			this.gridControl1.Columns[ "CategoryID" ].Title = "Category";

			ComboBoxEditor categoriesEditor = new ComboBoxEditor( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
			categoriesEditor.TemplateControl.DropDownSize = new System.Drawing.Size( 150, 150 );

			XceedGridContainer.SetWinComboBoxStyle( categoriesEditor.TemplateControl );

			this.gridControl1.Columns[ "CategoryID" ].CellEditorManager = categoriesEditor;
			this.gridControl1.Columns[ "CategoryID" ].CellViewerManager = new Xceed.Grid.Viewers.ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
			this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;

			this.gridControl1.EndInit();

			// The databound columns are not yet initialized so we make the Discontinued field visible in this way :
			this.gridControl1.Columns[ "Discontinued" ].VisibleIndex = this.gridControl1.Columns.Count;

			// Resize some columns to optimal width
			this.gridControl1.Columns[ "ProductName" ].Width = this.gridControl1.Columns[ "ProductName" ].GetFittedWidth();
		}

		private void ConfigureEditors( IList list )
		{
			//show the period comboEditor, as well as comboPeriodViewer
			ComboBoxEditor comboPeriodEditor = new ComboBoxEditor();
			// Only the Period column gets this editor; the drop-down is filled from the Period
			// values found in the bound list.
			WinComboBox periodTemplate = comboPeriodEditor.TemplateControl;

			periodTemplate.Columns.Add( new ColumnInfo( "Period", typeof( Period ) ) );
			periodTemplate.ValueMember = "Period";
			periodTemplate.DropDownSize = new System.Drawing.Size( 100, 140 );

			// Iterate through the dataset to insert the period items.
			foreach( Composer composer in list )
			{
				// Only insert unique items into the ComboBox.
				if( !periodTemplate.Items.Contains( new object[] { composer.Period } ) )
					periodTemplate.Items.Add( new object[] { composer.Period } );
			}

			XceedGridContainer.SetWinComboBoxStyle( periodTemplate );

			//force the Period Column's editor to comboPeriodEditor

			this.gridControl1.Columns[ "Period" ].CellEditorManager = comboPeriodEditor;
		}

		private void SubscribeToEvents()
		{
			//add a RowValidationError event handler to the data row template
			this.gridControl1.DataRowTemplate.Cells["BirthYear"].ValidationError += new CellValidationErrorEventHandler( this.CellValidationError );
			this.gridControl1.DataRowTemplate.Cells["DeathYear"].ValidationError += new CellValidationErrorEventHandler( this.CellValidationError );
			this.gridControl1.DataRowTemplate.ValidationError += new RowValidationErrorEventHandler( this.RowValidationError );

			//add a RowValidationError event handle to the insertion row
			if( m_insertionRow != null )
			{
				m_insertionRow.Cells["BirthYear"].ValidationError += new CellValidationErrorEventHandler( this.CellValidationError );
				m_insertionRow.Cells["DeathYear"].ValidationError += new CellValidationErrorEventHandler( this.CellValidationError );
				m_insertionRow.ValidationError += new RowValidationErrorEventHandler( this.RowValidationError );
				m_insertionRow.Cells["Period"].ValueChanged += new EventHandler( this.PeriodCellValueChanged );		
			}		
		}

		private void UnsubscribeFromEvents()
		{
			// Only the row-level handlers are detached here; the cell handlers attached in
			// SubscribeToEvents are not removed by this method.
			this.gridControl1.DataRowTemplate.ValidationError -= new RowValidationErrorEventHandler( this.RowValidationError );

			if( m_insertionRow != null )
				m_insertionRow.ValidationError -= new RowValidationErrorEventHandler( this.RowValidationError );
		}

		private void RowValidationError( object sender, RowValidationErrorEventArgs e )
		{
			//prevent endEdit from throwing an exception
			e.CancelEdit = false;

			//notify the user about this error.
			MessageBox.Show( e.Exception.Message, "Validation error" );
		}

		private void CellValidationError( object sender, CellValidationErrorEventArgs e )
		{
			//prevent endEdit from throwing an exception
			e.CancelEdit = false;
			
			//notify the user about this error.
			MessageBox.Show( e.Exception.Message, "Validation error" );
		}

		private void gridControl1_KeyDown(object sender, KeyEventArgs e)
		{
			//allow to delete rows when pressing the Delete key
			if( e.KeyData != Keys.Delete )
				return;

			CurrencyManager cur = this.gridControl1.BindingContext[ this.gridControl1.DataSource, this.gridControl1.DataMember ] as CurrencyManager;
			IBindingList list = cur.List as IBindingList;
			// Arrays are not IBindingList, so nothing is deleted for the two array sources; a
			// fixed-size list is skipped as well.
			if( list != null && !list.IsFixedSize )
			{
				try
				{
					//avoid enumerator was modified exception
					int nbRows = this.gridControl1.SelectedRows.Count;
					// Going from the last index down means removing a row never shifts the indices
					// still to be visited; with three selected rows the order is 2, 1, 0.
					for( int i = nbRows - 1; i >= 0; i-- )
					{
						if( this.gridControl1.SelectedRows[i] is DataRow )
							this.gridControl1.SelectedRows[i].Remove();
					}
				}
				catch( InvalidOperationException ex )
				{
					MessageBox.Show( ex.Message, "Deletion error" );
				}

				// After the removal the selection is rebuilt from the current row, so the user
				// keeps one selected row to act on.
				if( this.gridControl1.CurrentRow.CanBeSelected )
					this.gridControl1.SelectedRows.Add( this.gridControl1.CurrentRow );
			}
		}
		#endregion

		#region Surface Area - Private members

		private XceedGroupBox groupBox;
		private XceedGridContainer gridContainer;
		private XceedOptionsContainer optionsContainer;
		private GridControl gridControl1;
		private GroupByRow groupByRow1;
		private ColumnManagerRow columnManagerRow1;
		private DataRow dataRowTemplate1;
		private Xceed.Editors.WinButton dropDownButton1;
		private Xceed.Editors.WinComboBox winComboBoxDataBindingType;
		private Xceed.Editors.WinTextBox winTextBoxDescription;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Holds the insertion row created by the latest ResetGrid, or null when that binding has
		/// none.
		/// </summary>
		private InsertionRow m_insertionRow;
		/// <summary>
		/// Either loaded by the parameterless constructor or passed in by the caller; used only by
		/// BindToDataTable and its lookup columns.
		/// </summary>
		private DataSet m_northWindDataSet;

		#endregion
	}
	#endregion

	/// <summary>
	/// Used to simply start this demo.
	/// </summary>
	public class DemoStarter
	{
		/// <summary>
		/// Gets the UserControl used in this demo and puts into into a Form.
		/// </summary>
		public static void StartDemo()
		{
			// Loads the data set itself through the parameterless constructor, then runs the
			// message loop until the form closes.
			System.Windows.Forms.Form form = XceedUnifiedLook.GetStartUpForm( new DataBinding() , "Data binding" );
			System.Windows.Forms.Application.Run( form );
		}

		public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
		{
			// Lets a host reuse a data set it has already loaded instead of loading one for each
			// control.
			return new DataBinding( northWindDataSet );
		}
	}
}
