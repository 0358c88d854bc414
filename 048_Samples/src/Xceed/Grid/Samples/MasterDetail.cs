/*
 * A user control that shows three master/detail demonstrations in one grid, picked from a combo
 * box. On load, the combo is set to its first entry. Each change of entry clears the grid and
 * rebuilds it in one of three ways: a data-bound three-level hierarchy with synchronized detail
 * grids, an unbound task list whose detail grids get their own columns and rows through
 * InitializingDetailGrid, or a file-system tree filled only as nodes are expanded. In the tree,
 * each expanded folder grid rebuilds its path by walking up the parent rows' Name cells and gets
 * fresh folder and file templates, so nesting can go as deep as the disk does. The dataset is read
 * by the first view only; the four static bitmaps are shared by the tree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Drawing;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Utils.Collections;
using Xceed.Grid.Samples.SampleData;
using Xceed.Grid.Viewers;
using Xceed.UI;
using Xceed.Editors;
using Xceed.Grid.Samples.Images;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// The options panel is docked at the top and the grid container fills the rest; all three
	/// views reuse the single m_gridControl instance rather than creating new grids.
	/// </summary>
	public class MasterDetail : System.Windows.Forms.UserControl
	{
		private XceedGroupBox m_groupOptions;
		private XceedGridContainer m_gridContainer;
		/// <summary>
		/// Loads the dataset before any controls exist; if loading throws, a message box is shown
		/// and the exception is rethrown, so construction fails instead of producing a control
		/// without data.
		/// </summary>
		public MasterDetail()
		{
			try
			{
				m_northWindDataSet = DataProvider.GetNorthwindDataSet();
			}
			catch
			{
				System.Windows.Forms.MessageBox.Show( "An error occured loading the demo." 
					+ "Try downloading the demo package again"
					+ " or contact Fabrikam's Technical Support." );

				throw;
			}
			InitializeComponent();
		}

		/// <summary>
		/// The supplied dataset is only stored here; it is first read when the synchronized view
		/// loads, which binds to the Shippers, Customers and Products tables and the ShippersOrders
		/// and OrdersOrderDetails relations.
		/// </summary>
		public MasterDetail( System.Data.DataSet northWindDataSet )
		{
			m_northWindDataSet = northWindDataSet;
            InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only when called through Dispose(); with disposing
			// false, only the base class cleanup runs.
			if( disposing )
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.m_groupOptions = new XceedGroupBox();
			this.m_comboStyle = new Xceed.Editors.WinComboBox();
			this.dropDownButton1 = new Xceed.Editors.WinButton();
			this.m_gridContainer = new XceedGridContainer();
			this.m_gridControl = new Xceed.Grid.GridControl();
			this.m_dataRowTemplate = new Xceed.Grid.DataRow();
			this.m_groupByRow = new Xceed.Grid.GroupByRow();
			this.m_columnManagerRow = new Xceed.Grid.ColumnManagerRow();
			this.m_optionsContainer = new XceedOptionsContainer();
			this.m_groupOptions.SuspendLayout();
			this.m_comboStyle.BeginInit();
			this.m_comboStyle.DropDownControl.BeginInit();
			this.m_comboStyle.SuspendLayout();
			this.m_gridContainer.SuspendLayout();
			this.m_gridControl.BeginInit();
			this.m_dataRowTemplate.BeginInit();
			this.m_columnManagerRow.BeginInit();
			this.m_optionsContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_groupOptions
			// 
			this.m_groupOptions.Controls.Add( this.m_comboStyle );
			this.m_groupOptions.Location = new System.Drawing.Point( 0, 0 );
			this.m_groupOptions.Name = "groupBox";
			this.m_groupOptions.Size = new System.Drawing.Size( 312, 48 );
			this.m_groupOptions.TabIndex = 0;
			this.m_groupOptions.TabStop = false;
			this.m_groupOptions.Text = "Select master/detail demonstration type";
			// 
			// m_comboStyle
			// 
			this.m_comboStyle.AllowFreeText = false;
			// 
			// m_comboStyle.Columns
			// 
			this.m_comboStyle.Columns.AddRange( new Xceed.Editors.ColumnInfo[] {
				new Xceed.Editors.ColumnInfo( "Column1",
				   typeof( System.String ), 150, -1, Xceed.Editors.ColumnSortDirection.None, true )} );
			this.m_comboStyle.Controls.Add( this.m_comboStyle.TextBoxArea );
			this.m_comboStyle.Controls.Add( this.dropDownButton1 );
			this.m_comboStyle.DropDownButton = this.dropDownButton1;
			// 
			// m_comboStyle.DropDownControl
			// 
			this.m_comboStyle.DropDownControl.TabIndex = 0;
			this.m_comboStyle.Items.Add( new Xceed.Editors.ComboBoxItem( new object[] {
				  "Synchronized detail grids" } ) );
			this.m_comboStyle.Items.Add( new Xceed.Editors.ComboBoxItem( new object[] {
				  "Independent detail grids" } ) );
			this.m_comboStyle.Items.Add( new Xceed.Editors.ComboBoxItem( new object[] {
				  "Advanced treeview example" } ) );
			this.m_comboStyle.Location = new System.Drawing.Point( 8, 21 );
			this.m_comboStyle.Name = "winComboBoxMasterDetailStyle";
			this.m_comboStyle.TabIndex = 0;
			this.m_comboStyle.TextBoxArea.HideCaret = true;
			this.m_comboStyle.TextBoxArea.Name = "";
			this.m_comboStyle.TextBoxArea.ReadOnly = true;
			this.m_comboStyle.TextBoxArea.SelectOnFocus = true;
			this.m_comboStyle.TextBoxArea.TabIndex = 0;
			// 
			// dropDownButton1
			// 
			this.dropDownButton1.BackColor = System.Drawing.SystemColors.Control;
			this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType( ( Xceed.Editors.ButtonBackgroundImageType )2, ( Xceed.Editors.ButtonImageType )41 );
			this.dropDownButton1.CanSelect = false;
			this.dropDownButton1.CausesValidation = false;
			this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
			this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dropDownButton1.Location = new System.Drawing.Point( 197, 0 );
			this.dropDownButton1.Name = "dropDownButton1";
			this.dropDownButton1.Size = new System.Drawing.Size( 17, 18 );
			this.dropDownButton1.TabIndex = 1;
			// 
			// m_gridContainer
			// 
			this.m_gridContainer.Controls.Add( this.m_gridControl );
			this.m_gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_gridContainer.Location = new System.Drawing.Point( 0, 56 );
			this.m_gridContainer.Name = "gridContainer";
			this.m_gridContainer.Size = new System.Drawing.Size( 934, 572 );
			this.m_gridContainer.TabIndex = 0;
			// 
			// m_gridControl
			// 
			this.m_gridControl.DataRowTemplate = this.m_dataRowTemplate;
			this.m_gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_gridControl.FixedHeaderRows.Add( this.m_groupByRow );
			this.m_gridControl.FixedHeaderRows.Add( this.m_columnManagerRow );
			this.m_gridControl.Location = new System.Drawing.Point( 2, 2 );
			this.m_gridControl.Name = "gridControl1";
			this.m_gridControl.Size = new System.Drawing.Size( 930, 568 );
			this.m_gridControl.TabIndex = 0;
			// 
			// m_optionsContainer
			// 
			this.m_optionsContainer.Controls.Add( this.m_groupOptions );
			this.m_optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_optionsContainer.Location = new System.Drawing.Point( 0, 0 );
			this.m_optionsContainer.Name = "optionsContainer";
			this.m_optionsContainer.Size = new System.Drawing.Size( 934, 56 );
			this.m_optionsContainer.TabIndex = 1;
			// 
			// MasterDetail
			// 
			this.Controls.Add( this.m_gridContainer );
			this.Controls.Add( this.m_optionsContainer );
			this.Name = "MasterDetail";
			this.Size = new System.Drawing.Size( 934, 628 );
			this.Load += new System.EventHandler( this.MasterDetail_Load );
			this.m_groupOptions.ResumeLayout( false );
			this.m_comboStyle.DropDownControl.EndInit();
			this.m_comboStyle.EndInit();
			this.m_comboStyle.ResumeLayout( false );
			this.m_gridContainer.ResumeLayout( false );
			this.m_gridControl.EndInit();
			this.m_dataRowTemplate.EndInit();
			this.m_columnManagerRow.EndInit();
			this.m_optionsContainer.ResumeLayout( false );
			this.ResumeLayout( false );

		}
		#endregion


		private void MasterDetail_Load( object sender, System.EventArgs e )
		{
			// The handler is attached before SelectedIndex is assigned, so that assignment raises
			// it and the first view is built on load without a separate call.
			m_comboStyle.SelectedIndexChanged += new System.EventHandler( this.m_style_SelectedIndexChanged );
			m_comboStyle.SelectedIndex = 0;
		}

		/// <summary>
		/// Builds shippers, their orders and each order's details as three bound levels;
		/// SynchronizeDetailGrids is true so the detail grids follow the templates configured here.
		/// </summary>
		private void LoadSynchronizedGrid()
		{
			m_gridControl.BeginInit();

			// The style handler clears the grid before every load, so each loader adds its own
			// group-by and column-manager header rows.
			m_gridControl.FixedHeaderRows.Add( new Xceed.Grid.GroupByRow() );
			m_gridControl.FixedHeaderRows.Add( new Xceed.Grid.ColumnManagerRow() );

			XceedGridContainer.SetGridStyle( m_gridControl );

			m_gridControl.SynchronizeDetailGrids = true;

			// Detail data members are relation paths from the master table:
			// "Shippers.ShippersOrders" gives a shipper's orders and the added
			// ".OrdersOrderDetails" goes one level further to each order's lines.
			m_gridControl.SetDataBinding( m_northWindDataSet, "Shippers" );

			Xceed.Grid.DetailGrid firstDetailGrid = new Xceed.Grid.DetailGrid();
			firstDetailGrid.SetDataBinding( m_northWindDataSet, "Shippers.ShippersOrders" );
			firstDetailGrid.HeaderRows.Add( new Xceed.Grid.ColumnManagerRow() );
			// Templates start collapsed; only chosen rows are expanded once EndInit has run.
			firstDetailGrid.Collapsed = true;
			XceedGridContainer.SetGridStyle( firstDetailGrid );

			Xceed.Grid.DetailGrid secondDetailGrid = new Xceed.Grid.DetailGrid();
			secondDetailGrid.SetDataBinding( m_northWindDataSet, "Shippers.ShippersOrders.OrdersOrderDetails" );
			secondDetailGrid.HeaderRows.Add( new Xceed.Grid.ColumnManagerRow() );
			secondDetailGrid.Collapsed = true;
			XceedGridContainer.SetGridStyle( secondDetailGrid );

			m_gridControl.Title = "Shippers";
			firstDetailGrid.Title = "Orders";
			secondDetailGrid.Title = "Details";

			// The second template hangs off the first, not off the master, which makes the third
			// level; UpdateDetailGrids then applies the templates to the grid.
			m_gridControl.DetailGridTemplates.Add( firstDetailGrid );
			firstDetailGrid.DetailGridTemplates.Add( secondDetailGrid );

			m_gridControl.UpdateDetailGrids();

			m_gridControl.Columns[ "ShipperID" ].Visible = false;
			m_gridControl.Columns[ "CompanyName" ].Width = 500;
			m_gridControl.Columns[ "CompanyName" ].Title = "Shipping company";

			firstDetailGrid.Columns[ "EmployeeID" ].Visible = false;
			firstDetailGrid.Columns[ "Freight" ].Visible = false;
			firstDetailGrid.Columns[ "RequiredDate" ].Visible = false;
			firstDetailGrid.Columns[ "ShipAddress" ].Visible = false;
			firstDetailGrid.Columns[ "ShipCity" ].Visible = false;
			firstDetailGrid.Columns[ "ShipPostalCode" ].Visible = false;
			firstDetailGrid.Columns[ "ShipRegion" ].Visible = false;
			firstDetailGrid.Columns[ "ShippedDate" ].Visible = false;
			firstDetailGrid.Columns[ "ShipVia" ].Visible = false;
			firstDetailGrid.Columns[ "ShipName" ].Visible = false;
			// With the listed columns hidden, OrderID is moved to the first visible position.
			firstDetailGrid.Columns[ "OrderID" ].VisibleIndex = 0;

			// The editor and viewer use the same table, key and "%CompanyName%" display format, so
			// a CustomerID cell shows the company name both when read and when edited.
			Xceed.Grid.Editors.ComboBoxEditor customerComboEditor = new Xceed.Grid.Editors.ComboBoxEditor( m_northWindDataSet, "Customers", "CustomerID", "%CompanyName%" );
			XceedGridContainer.SetWinComboBoxStyle( customerComboEditor.TemplateControl );
			firstDetailGrid.Columns[ "CustomerID" ].CellEditorManager = customerComboEditor;
			firstDetailGrid.Columns[ "CustomerID" ].CellViewerManager = new Xceed.Grid.Viewers.ComboBoxViewer( m_northWindDataSet, "Customers", "CustomerID", "%CompanyName%" );
			firstDetailGrid.Columns[ "CustomerID" ].Title = "Company";

			secondDetailGrid.Columns[ "OrderID" ].Visible = false;

			Xceed.Grid.Editors.ComboBoxEditor productComboEditor = new Xceed.Grid.Editors.ComboBoxEditor( m_northWindDataSet, "Products", "ProductID", "%ProductName%" );
			XceedGridContainer.SetWinComboBoxStyle( productComboEditor.TemplateControl );
			secondDetailGrid.Columns[ "ProductID" ].CellEditorManager = productComboEditor;
			secondDetailGrid.Columns[ "ProductID" ].CellViewerManager = new Xceed.Grid.Viewers.ComboBoxViewer( m_northWindDataSet, "Products", "ProductID", "%ProductName%" );
			secondDetailGrid.Columns[ "ProductID" ].HorizontalAlignment = HorizontalAlignment.Left;
			secondDetailGrid.Columns[ "ProductID" ].Title = "Product";
			secondDetailGrid.Columns[ "ProductID" ].VisibleIndex = 0;
			secondDetailGrid.Columns[ "Quantity" ].VisibleIndex = 1;
			secondDetailGrid.Columns[ "UnitPrice" ].VisibleIndex = 2;
			secondDetailGrid.Columns[ "Discount" ].VisibleIndex = 3;
			// "c" formats UnitPrice as currency in the current culture.
			secondDetailGrid.Columns[ "UnitPrice" ].FormatSpecifier = "c";
			// Replaces the "Details" title set earlier.
			secondDetailGrid.Title = "Products";

			// EndInit comes before the indexing below, because those lines read the created data
			// rows and their detail grids.
			m_gridControl.EndInit();

			// Expands the first shipper's orders, then the product lists of its second and fourth
			// orders; these indexes require at least one shipper and at least four orders under
			// it.
			m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].Collapsed = false;
			m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 1 ].DetailGrids[ 0 ].Collapsed = false;
			m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 3 ].DetailGrids[ 0 ].Collapsed = false;

			// Fits the Company column of the first shipper's orders and the Product column of the
			// first order's details to their content.
			m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "CustomerID" ].Width = m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "CustomerID" ].GetFittedWidth();
			m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "ProductID" ].Width = m_gridControl.DataRows[ 0 ].DetailGrids[ 0 ].DataRows[ 0 ].DetailGrids[ 0 ].Columns[ "ProductID" ].GetFittedWidth();
		}

		/// <summary>
		/// Unbound view: a single Task column and one empty detail template; SynchronizeDetailGrids
		/// false lets each task's detail grid get different columns from
		/// gridControl1_InitializingDetailGrid.
		/// </summary>
		private void LoadUnsynchronisedGrid()
		{
			m_gridControl.BeginInit();
			m_gridControl.FixedHeaderRows.Add( new Xceed.Grid.GroupByRow() );
			m_gridControl.FixedHeaderRows.Add( new Xceed.Grid.ColumnManagerRow() );

			XceedGridContainer.SetGridStyle( m_gridControl );

			m_gridControl.SynchronizeDetailGrids = false;

			m_gridControl.Columns.Add( new Xceed.Grid.Column( "Task", typeof( string ) ) );
			m_gridControl.Columns[ "Task" ].Width = 650;

			Xceed.Grid.DetailGrid unsynchronisedDetailGrid = new Xceed.Grid.DetailGrid();
			unsynchronisedDetailGrid.HeaderRows.Add( new Xceed.Grid.ColumnManagerRow() );

			m_gridControl.DetailGridTemplates.Add( unsynchronisedDetailGrid );

			// Subscribed before the rows are added so the handler runs for the detail grids of the
			// three rows below; the style handler unsubscribes it on every switch.
			m_gridControl.InitializingDetailGrid += new InitializingDetailGridEventHandler( gridControl1_InitializingDetailGrid );

			m_gridControl.UpdateDetailGrids();

			// Each AddNew is committed with EndEdit; the Task text must match the handler's string
			// tests exactly, and any value other than "Chores" or "GroceryList" gets the contacts
			// layout.
			Xceed.Grid.DataRow dataRow1 = m_gridControl.DataRows.AddNew();
			dataRow1.Cells[ "Task" ].Value = "Chores";
			dataRow1.EndEdit();

			Xceed.Grid.DataRow dataRow2 = m_gridControl.DataRows.AddNew();
			dataRow2.Cells[ "Task" ].Value = "GroceryList";
			dataRow2.EndEdit();

			Xceed.Grid.DataRow dataRow3 = m_gridControl.DataRows.AddNew();
			dataRow3.Cells[ "Task" ].Value = "Contacts";
			dataRow3.EndEdit();

			m_gridControl.EndInit();
		}

		private void LoadTreeview()
		{
			// Hides the splitter, grid lines and row selectors, and below turns off cell
			// navigation, so rows read as tree nodes selected one at a time.
			m_gridControl.FixedColumnSplitter.Visible = false;
			m_gridControl.GridLineColor = Color.Transparent;
			m_gridControl.RowSelectorPane.Visible = false;
			m_gridControl.SelectionMode = System.Windows.Forms.SelectionMode.One;

			// Create two columns, one thats holds the drive icon
			// and one that holds the drive name.
			Xceed.Grid.Column driveIconColumn = new Xceed.Grid.Column( "DriveIcon", typeof( Bitmap ) );
			// A second column named "Name" is what GetCompletePath reads from drive rows.
			Xceed.Grid.Column driveNameColumn = new Xceed.Grid.Column( "Name", typeof( string ) );

			// Insert the columns into the grid.
			m_gridControl.Columns.Add( driveIconColumn );
			m_gridControl.Columns.Add( driveNameColumn );

			driveIconColumn.CellViewerManager.ImagePadding = new Xceed.UI.Margins( 0 );
			m_gridControl.AllowCellNavigation = false;

			// One top-level row per logical drive, each with the same drive icon and the drive
			// root (for example "C:\") as its Name.
			string[] drives = Directory.GetLogicalDrives();

			foreach( string drive in drives )
			{
				Xceed.Grid.DataRow driveDataRow = m_gridControl.DataRows.AddNew();
				{
					driveDataRow.Cells[ "DriveIcon" ].Value = DriveIcon;
					driveDataRow.Cells[ "Name" ].Value = drive;
				}
				driveDataRow.EndEdit();
			}
			// Fix the DriveIcon column's width.
			driveIconColumn.Width = DriveIcon.Width + 1;
			// Fit the drive name column to its content.
			driveNameColumn.Width = driveNameColumn.GetFittedWidth();

			// Create the folder detail grids.
			m_gridControl.DetailGridTemplates.Add( this.CreateFolderDetailGrid() );
			// Create the file detail grids.
			m_gridControl.DetailGridTemplates.Add( this.CreateFileDetailGrid() );

			// Unsynchronized so each detail grid keeps its own rows and its own nested templates,
			// which FillFolderDetailGrid replaces per grid.
			m_gridControl.SynchronizeDetailGrids = false;
			m_gridControl.UpdateDetailGrids();
		}

		/// <summary>
		/// Runs on each expand or collapse of a grid made by either Create method. On expand, it
		/// empties the grid, fills it from the rebuilt path according to its Tag, then sets the
		/// parent row's plus/minus. On collapse, only folder grids reset the parent's icon.
		/// </summary>
		private void DetailGrid_CollapsedChanged( object sender, System.EventArgs e )
		{
			// Fill the detail grids with its corresponding folder's content
			// on-the-fly, when the configured schema is not adequate.
			DetailGrid detailGrid = ( sender as DetailGrid );

			if( !detailGrid.Collapsed )
			{
				// Because we're doing a nested multilevel detail grid, we need
				// to clear any previously added detail grids because they
				// might not be congruent.
				detailGrid.DataRows.Clear();

				// Retrieve the right DirectoryInfo, depending on the type of
				// detail grid we're currently dealing with.
				DirectoryInfo directoryInfo = new DirectoryInfo( this.GetCompletePath( detailGrid ) );

				switch( ( string )detailGrid.Tag )
				{
					case MasterDetail.FolderDetailGridTag:
						{
							// Fill the detail grids with corresponding folder contents.
							this.FillFolderDetailGrid( detailGrid, directoryInfo );

							// Updating the parent DataRow's folder icon if necessary.
							if( detailGrid.ParentDataRow != null )
							{
								// Drive rows have no FolderIcon column; the null test is there for
								// them, so only folder rows switch to the open icon.
								Cell folderIconCell = detailGrid.ParentDataRow.Cells[ "FolderIcon" ];

								if( folderIconCell != null )
									folderIconCell.Value = OpenFolderIcon;
							}
						} break;
					case MasterDetail.FileDetailGridTag:
						{
							// Fill the detail grids with corresponding file contents.
							this.FillFileDetailGrid( detailGrid, directoryInfo );
						} break;
				}

				// Determine the correct plus/minus visibility according
				// to whether the collapsed detail grids will have data or not.
				Xceed.Grid.ShowPlusMinus detailGridParentHasPlusMinus = Xceed.Grid.ShowPlusMinus.False;

				foreach( DetailGrid detailGridCollapsed in detailGrid.ParentDataRow.DetailGrids )
				{
					if( detailGridCollapsed.DataRows.Count > 0 )
					{
						detailGridParentHasPlusMinus = Xceed.Grid.ShowPlusMinus.True;
						break;
					}
				}//foreach

				// Assigned only when the value changes, to avoid setting the same state again.
				if( detailGridParentHasPlusMinus != detailGrid.ParentDataRow.ShowPlusMinus )
					detailGrid.ParentDataRow.ShowPlusMinus = detailGridParentHasPlusMinus;
			}//if
			else if( ( ( string )detailGrid.Tag ).Equals( MasterDetail.FolderDetailGridTag )
				&& ( detailGrid.ParentDataRow != null ) )
			{
				Cell folderIconCell = detailGrid.ParentDataRow.Cells[ "FolderIcon" ];

				if( folderIconCell != null )
					folderIconCell.Value = ClosedFolderIcon;
			}
		}

		/// <summary>
		/// Template for one level of subfolders: tagged for the dispatch in
		/// DetailGrid_CollapsedChanged, collapsed, with no header rows, and a 17-pixel icon column;
		/// the Name width is fitted after filling.
		/// </summary>
		private DetailGrid CreateFolderDetailGrid()
		{
			DetailGrid detailGrid = new DetailGrid();
			detailGrid.FixedColumnSplitter.Visible = false;
			detailGrid.Tag = MasterDetail.FolderDetailGridTag;
			detailGrid.Collapsed = true;
			detailGrid.TopMargin.Height = 4;
			detailGrid.BottomMargin.Height = 4;
			detailGrid.CollapsedChanged += new System.EventHandler( this.DetailGrid_CollapsedChanged );

			Column folderIconColumn = new Column( "FolderIcon", typeof( Bitmap ) );
			Column nameColumn = new Column( "Name", typeof( string ) );
			folderIconColumn.CellViewerManager.ImagePadding = new Xceed.UI.Margins( 0 );
			detailGrid.Columns.Add( folderIconColumn );
			detailGrid.Columns.Add( nameColumn );
			detailGrid.AllowCellNavigation = false;

			folderIconColumn.Width = ( ClosedFolderIcon.Width + 1 );

			return detailGrid;
		}

		/// <summary>
		/// Template for a folder's files: a column-manager header with the icon header cell hidden,
		/// and Min and Max width both set to 17 so the icon column cannot be resized.
		/// </summary>
		private DetailGrid CreateFileDetailGrid()
		{
			DetailGrid detailGrid = new DetailGrid();
			detailGrid.FixedColumnSplitter.Visible = false;
			detailGrid.Tag = MasterDetail.FileDetailGridTag;
			detailGrid.Collapsed = true;
			detailGrid.TopMargin.Height = 5;
			detailGrid.BottomMargin.Height = 5;

			ColumnManagerRow columnManager = new ColumnManagerRow();

			detailGrid.HeaderRows.Add( columnManager );
			detailGrid.CollapsedChanged += new System.EventHandler( this.DetailGrid_CollapsedChanged );

			Column fileIconColumn = new Column( "FileIcon", typeof( Bitmap ) );
			Column nameColumn = new Column( "Name", typeof( string ) );
			Column dateModifiedColumn = new Column( "FileDate", typeof( DateTime ) );
			Column sizeColumn = new Column( "FileSize", typeof( long ) );

			detailGrid.Columns.Add( fileIconColumn );
			detailGrid.Columns.Add( nameColumn );
			detailGrid.Columns.Add( dateModifiedColumn );
			detailGrid.Columns.Add( sizeColumn );

			fileIconColumn.CellViewerManager.ImagePadding = new Xceed.UI.Margins( 0 );

			nameColumn.Title = "Name";
			dateModifiedColumn.Title = "Date Modified";
			sizeColumn.Title = "Size";

			columnManager.Cells[ "FileIcon" ].Visible = false;
			detailGrid.AllowCellNavigation = false;

			fileIconColumn.MaxWidth = ( FileIcon.Width + 1 );
			fileIconColumn.MinWidth = ( FileIcon.Width + 1 );

			return detailGrid;
		}

		/// <summary>
		/// Each expanded folder grid gets fresh folder and file templates, so its own rows can
		/// expand one level further. The grid is hidden when it has no subfolders or when
		/// GetDirectories throws, for example on access denial or a drive that is not ready.
		/// </summary>
		private void FillFolderDetailGrid( DetailGrid detailGrid, DirectoryInfo detailFolder )
		{
			// Remove any nested previously added detail grids to the current DataRow.
			detailGrid.DetailGridTemplates.Clear();

			// Reset the DetailGrid's structure.
			detailGrid.DetailGridTemplates.Add( this.CreateFolderDetailGrid() );
			detailGrid.DetailGridTemplates.Add( this.CreateFileDetailGrid() );
			// Applies the new templates before rows are added so each added row gets its own pair
			// of detail grids.
			detailGrid.UpdateDetailGrids();

			try
			{
				DirectoryInfo[] childFolders = detailFolder.GetDirectories();

				if( childFolders.Length == 0 )
					detailGrid.Visible = false;
				else
				{
					detailGrid.Visible = true;

					foreach( DirectoryInfo childFolder in childFolders )
					{
						DataRow dataRow = detailGrid.DataRows.AddNew();
						dataRow.Cells[ "FolderIcon" ].Value = ClosedFolderIcon;
						dataRow.Cells[ "Name" ].Value = childFolder.Name;
						dataRow.EndEdit();
					}//foreach

					Column column = detailGrid.Columns[ "Name" ];
					// Fitted after the rows exist so the width covers the longest folder name.
					column.Width = column.GetFittedWidth();
				}
			}
			catch
			{
				detailGrid.Visible = false;
			}
		}

		/// <summary>
		/// Files never expand, so no templates are reset here. FileSize holds the length in bytes
		/// and FileDate holds LastWriteTime in local time; a listing error hides the grid.
		/// </summary>
		private void FillFileDetailGrid( DetailGrid detailGrid, DirectoryInfo detailFolder )
		{
			try
			{
				FileInfo[] fileInfos = detailFolder.GetFiles();

				if( fileInfos.Length == 0 )
					detailGrid.Visible = false;
				else
				{
					detailGrid.Visible = true;

					foreach( FileInfo fileInfo in fileInfos )
					{
						DataRow dataRow = detailGrid.DataRows.AddNew();
						dataRow.Cells[ "FileIcon" ].Value = FileIcon;
						dataRow.Cells[ "Name" ].Value = fileInfo.Name;
						dataRow.Cells[ "FileDate" ].Value = fileInfo.LastWriteTime;
						dataRow.Cells[ "FileSize" ].Value = fileInfo.Length;
						dataRow.EndEdit();
					}//foreach
				}
			}
			catch
			{
				detailGrid.Visible = false;
			}
		}

		/// <summary>
		/// Walks up through ParentGrid, prepending each parent row's Name until a grid has no
		/// parent row. For a grid under folder row "Windows" under drive row "C:\":
		/// Path.Combine("Windows", "") gives "Windows", then Path.Combine("C:\", "Windows") gives
		/// "C:\Windows".
		/// </summary>
		private string GetCompletePath( DetailGrid detailGrid )
		{
			string completePath = string.Empty;

			while( ( detailGrid != null ) && ( detailGrid.ParentDataRow != null ) )
			{
				completePath = Path.Combine( ( string )detailGrid.ParentDataRow.Cells[ "Name" ].Value, completePath );
				detailGrid = detailGrid.ParentGrid;
			}//while

			return completePath;
		}
		private void gridControl1_InitializingDetailGrid( object sender, InitializingDetailGridEventArgs e )
		{
			// Called once per detail grid created under a task row; the parent's Task text picks
			// which of the three layouts is built.
			string task = e.Grid.ParentDataRow.Cells[ "Task" ].Value.ToString();

			if( task == "Chores" )
			{
				// Rows grow to fit their editors, so longer entries fit in the day cells.
				e.Grid.DataRowTemplate.AutoHeightMode = Xceed.Grid.AutoHeightMode.EditControl;
				e.Grid.DataRowTemplate.FitHeightToEditors = true;

				e.Grid.Columns.Add( new Xceed.Grid.Column( "Time", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Sunday", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Monday", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Tuesday", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Wednesday", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Thursday", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Friday", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Saturday", typeof( string ) ) );

				e.Grid.Columns[ "Time" ].ReadOnly = true;

				e.Grid.Columns[ "Time" ].Width = 40;
				// Splitter position 1 keeps the Time column fixed while the day columns scroll.
				e.Grid.FixedColumnSplitter.Position = 1;

				// Default width
				for( int i = 1; i < e.Grid.Columns.Count; i++ )
				{
					e.Grid.Columns[ i ].Width = 80;
				}

				Xceed.Grid.DataRow employeeDataRow = e.Grid.DataRows.AddNew();
				employeeDataRow.Cells[ "Time" ].Value = "A.M.";
				employeeDataRow.Cells[ "Sunday" ].Value = string.Empty;
				employeeDataRow.Cells[ "Monday" ].Value = "Oil change";
				employeeDataRow.Cells[ "Tuesday" ].Value = string.Empty;
				employeeDataRow.Cells[ "Wednesday" ].Value = "Conference call";
				employeeDataRow.Cells[ "Thursday" ].Value = string.Empty;
				employeeDataRow.Cells[ "Friday" ].Value = string.Empty;
				employeeDataRow.Cells[ "Saturday" ].Value = "Brunch with stepmother";
				employeeDataRow.EndEdit();

				employeeDataRow = e.Grid.DataRows.AddNew();
				employeeDataRow.Cells[ "Time" ].Value = "P.M.";
				employeeDataRow.Cells[ "Sunday" ].Value = "Golf Tournament";
				employeeDataRow.Cells[ "Monday" ].Value = string.Empty;
				employeeDataRow.Cells[ "Tuesday" ].Value = "Dentist appoitment";
				employeeDataRow.Cells[ "Wednesday" ].Value = string.Empty;
				employeeDataRow.Cells[ "Thursday" ].Value = "Hockey game @ John's pad";
				employeeDataRow.Cells[ "Friday" ].Value = "Guys night's out!";
				employeeDataRow.Cells[ "Saturday" ].Value = string.Empty;
				employeeDataRow.EndEdit();

			}
			else if( task == "GroceryList" )
			{
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Product", typeof( string ) ) );
				// Quantity is Int32 and Bought is bool, so the boxed 12, 2, 500 and true/false
				// values match the column types.
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Quantity", typeof( Int32 ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Bought", typeof( bool ) ) );

				e.Grid.Columns[ "Product" ].Width = 250;

				Xceed.Grid.DataRow productsDataRow = e.Grid.DataRows.AddNew();
				productsDataRow.Cells[ "Product" ].Value = "Eggs";
				productsDataRow.Cells[ "Quantity" ].Value = 12;
				productsDataRow.Cells[ "Bought" ].Value = false;
				productsDataRow.EndEdit();

				productsDataRow = e.Grid.DataRows.AddNew();
				productsDataRow.Cells[ "Product" ].Value = "Milk";
				productsDataRow.Cells[ "Quantity" ].Value = 2;
				productsDataRow.Cells[ "Bought" ].Value = true;
				productsDataRow.EndEdit();

				productsDataRow = e.Grid.DataRows.AddNew();
				productsDataRow.Cells[ "Product" ].Value = "Ground Beef";
				productsDataRow.Cells[ "Quantity" ].Value = 500;
				productsDataRow.Cells[ "Bought" ].Value = false;
				productsDataRow.EndEdit();
			}
			else
			{
				// The fallback layout serves "Contacts" and any other task text.
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Name", typeof( string ) ) );
				e.Grid.Columns.Add( new Xceed.Grid.Column( "Phone Number", typeof( string ) ) );
				e.Grid.Columns[ "Name" ].Width = 250;

				Xceed.Grid.DataRow contactsDataRow = e.Grid.DataRows.AddNew();
				contactsDataRow.Cells[ "Name" ].Value = "Fabrikam Corporation";
				contactsDataRow.Cells[ "Phone Number" ].Value = "1-800-555-0100";
				contactsDataRow.EndEdit();

				contactsDataRow = e.Grid.DataRows.AddNew();
				contactsDataRow.Cells[ "Name" ].Value = "Fabrikam Corporation Premium Support";
				contactsDataRow.Cells[ "Phone Number" ].Value = "1-800-555-0199";
				contactsDataRow.EndEdit();
			}
		}

		private void m_style_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			// Clears the previous view before building the next one.
			m_gridControl.Clear();

			// Removing with a new delegate instance still matches the one added earlier, because
			// delegates compare by target and method; when nothing is attached, the removal does
			// nothing.
			m_gridControl.InitializingDetailGrid -= new InitializingDetailGridEventHandler( this.gridControl1_InitializingDetailGrid );

			// Indexes follow the order of the three combo items; any other index, such as -1,
			// leaves the grid cleared.
			switch( m_comboStyle.SelectedIndex )
			{
				case 0:
					this.LoadSynchronizedGrid();
					break;
				case 1:
					this.LoadUnsynchronisedGrid();
					break;
				case 2:
					this.LoadTreeview();
					break;
			}//switch
		}

		#region Static Variables

		/// <summary>
		/// Loaded from resources next to ResourceLocator's namespace and scaled to 16×16; shared
		/// across instances, and their widths size the icon columns.
		/// </summary>
		static readonly Bitmap DriveIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "Drive.ico" ), 16, 16 );
		static readonly Bitmap ClosedFolderIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "ClosedFolder.ico" ), 16, 16 );
		static readonly Bitmap OpenFolderIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "OpenFolder.ico" ), 16, 16 );
		static readonly Bitmap FileIcon = new Bitmap( new Bitmap( typeof( Xceed.Grid.Samples.Images.ResourceLocator ), "File.ico" ), 16, 16 );

		#endregion

		#region Private Variables

		private System.ComponentModel.Container components;

		private Xceed.Grid.GridControl m_gridControl;
		private XceedOptionsContainer m_optionsContainer;
		private Xceed.Grid.DataRow m_dataRowTemplate;
		private System.Data.DataSet m_northWindDataSet;
		private Xceed.Grid.GroupByRow m_groupByRow;
		private Xceed.Grid.ColumnManagerRow m_columnManagerRow;
		private Xceed.Editors.WinComboBox m_comboStyle;
		private Xceed.Editors.WinButton dropDownButton1;

		#endregion

		#region DetailGrid Tags
		// String constants for DetailGrid tag objects.
		private const string FolderDetailGridTag = "Folders";
		private const string FileDetailGridTag = "Files";
		#endregion
	}
}
