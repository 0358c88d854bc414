/*
 * Shows the Northwind Categories table in an Xceed grid, with each category's products in a detail
 * grid, and lets the user preview the grid for printing or export it to an XML spreadsheet. Both
 * constructors call InitializeComponent before InitGrid, because InitGrid binds and styles
 * gridControl1, which InitializeComponent creates. The export handler reads the check boxes and
 * the combo box when the button is clicked and copies their states onto an ExcelExporter. The Load
 * handler selects the first combo item, so exports use joined detail grids until the user picks
 * otherwise.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Xceed.Grid;
using Xceed.Grid.Exporting;
using Xceed.Grid.Viewers;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
  public class StandardPrinting : UserControl
  {
    /// <summary>
    /// The data set passed in is kept as is; if it is null, InitGrid replaces it with
    /// DataProvider's Northwind data set.
    /// </summary>
    public StandardPrinting( DataSet northwindDataSet )
    {
      m_northWindDataSet = northwindDataSet;

      InitializeComponent();
      this.InitGrid();
    }

    /// <summary>
    /// Leaves m_northWindDataSet null, so InitGrid loads the sample data set itself.
    /// </summary>
    public StandardPrinting()
    {
      InitializeComponent();
      this.InitGrid();
    }

    private void InitializeComponent()
    {
      this.groupBox = new XceedGroupBox();
      this.btnPrintPreview = new Xceed.Editors.WinButton();
      this.btnPrintCustomPreview = new Xceed.Editors.WinButton();
      this.gridContainer = new XceedGridContainer();
      this.gridControl1 = new Xceed.Grid.GridControl();
      this.groupByRow1 = new Xceed.Grid.GroupByRow();
      this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.optionsContainer = new XceedOptionsContainer();
      this.groupBoxExport = new XceedGroupBox();
      this.winComboBoxDetailGridsMode = new Xceed.Editors.WinComboBox();
      this.dropDownButton1 = new Xceed.Editors.WinButton();
      this.winCheckBoxExportDisplayText = new Xceed.Editors.WinCheckBox();
      this.winCheckBoxRepeatParentData = new Xceed.Editors.WinCheckBox();
      this.winCheckBoxIncludeColumnHeaders = new Xceed.Editors.WinCheckBox();
      this.winCheckBoxExportDetailGrids = new Xceed.Editors.WinCheckBox();
      this.winCheckBoxExportGridStyles = new Xceed.Editors.WinCheckBox();
      this.winButtonExport = new Xceed.Editors.WinButton();
      this.groupBox.SuspendLayout();
      this.gridContainer.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
      this.optionsContainer.SuspendLayout();
      this.groupBoxExport.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.winComboBoxDetailGridsMode)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.winComboBoxDetailGridsMode.DropDownControl)).BeginInit();
      this.winComboBoxDetailGridsMode.SuspendLayout();
      this.SuspendLayout();
      // 
      // groupBox
      // 
      this.groupBox.Controls.Add( this.btnPrintPreview );
      this.groupBox.Controls.Add( this.btnPrintCustomPreview );
      this.groupBox.Location = new System.Drawing.Point( 0, 0 );
      this.groupBox.Name = "groupBox";
      this.groupBox.Size = new System.Drawing.Size( 232, 96 );
      this.groupBox.TabIndex = 0;
      this.groupBox.TabStop = false;
      this.groupBox.Text = "Print a grid";
      // 
      // btnPrintPreview
      // 
      this.btnPrintPreview.Location = new System.Drawing.Point( 8, 64 );
      this.btnPrintPreview.Name = "btnPrintPreview";
      this.btnPrintPreview.Size = new System.Drawing.Size( 216, 23 );
      this.btnPrintPreview.TabIndex = 1;
      this.btnPrintPreview.Text = "Using standard preview dialog";
      this.btnPrintPreview.Click += new System.EventHandler( this.btnPrintPreview_Click );
      // 
      // btnPrintCustomPreview
      // 
      this.btnPrintCustomPreview.Location = new System.Drawing.Point( 8, 32 );
      this.btnPrintCustomPreview.Name = "btnPrintCustomPreview";
      this.btnPrintCustomPreview.Size = new System.Drawing.Size( 216, 23 );
      this.btnPrintCustomPreview.TabIndex = 0;
      this.btnPrintCustomPreview.Text = "Using custom preview dialog";
      this.btnPrintCustomPreview.Click += new System.EventHandler( this.btnPrintCustomPreview_Click );
      // 
      // gridContainer
      // 
      this.gridContainer.Controls.Add( this.gridControl1 );
      this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridContainer.Location = new System.Drawing.Point( 0, 104 );
      this.gridContainer.Name = "gridContainer";
      this.gridContainer.Size = new System.Drawing.Size( 744, 430 );
      this.gridContainer.TabIndex = 0;
      // 
      // gridControl1
      // 
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedHeaderRows.Add( this.groupByRow1 );
      this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
      this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.Size = new System.Drawing.Size( 740, 426 );
      this.gridControl1.TabIndex = 0;
      // 
      // menuItem1
      // 
      this.menuItem1.Index = -1;
      this.menuItem1.Text = "";
      // 
      // optionsContainer
      // 
      this.optionsContainer.Controls.Add( this.groupBoxExport );
      this.optionsContainer.Controls.Add( this.groupBox );
      this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new System.Drawing.Size( 744, 104 );
      this.optionsContainer.TabIndex = 1;
      // 
      // groupBoxExport
      // 
      this.groupBoxExport.Controls.Add( this.winComboBoxDetailGridsMode );
      this.groupBoxExport.Controls.Add( this.winCheckBoxExportDisplayText );
      this.groupBoxExport.Controls.Add( this.winCheckBoxRepeatParentData );
      this.groupBoxExport.Controls.Add( this.winCheckBoxIncludeColumnHeaders );
      this.groupBoxExport.Controls.Add( this.winCheckBoxExportDetailGrids );
      this.groupBoxExport.Controls.Add( this.winCheckBoxExportGridStyles );
      this.groupBoxExport.Controls.Add( this.winButtonExport );
      this.groupBoxExport.Location = new System.Drawing.Point( 240, 0 );
      this.groupBoxExport.Name = "groupBoxExport";
      this.groupBoxExport.Size = new System.Drawing.Size( 496, 96 );
      this.groupBoxExport.TabIndex = 1;
      this.groupBoxExport.TabStop = false;
      this.groupBoxExport.Text = "Export to Excel";
      // 
      // winComboBoxDetailGridsMode
      // 
      this.winComboBoxDetailGridsMode.AllowFreeText = false;
      this.winComboBoxDetailGridsMode.Columns.AddRange( new Xceed.Editors.ColumnInfo[] {
            new Xceed.Editors.ColumnInfo("Column1", typeof(string), 158, -1, Xceed.Editors.ColumnSortDirection.None, true)} );
      this.winComboBoxDetailGridsMode.Controls.Add( this.winComboBoxDetailGridsMode.TextBoxArea );
      this.winComboBoxDetailGridsMode.Controls.Add( this.dropDownButton1 );
      this.winComboBoxDetailGridsMode.DropDownButton = this.dropDownButton1;
      // 
      // winComboBoxDetailGridsMode.DropDownControl
      // 
      this.winComboBoxDetailGridsMode.DropDownControl.Size = new System.Drawing.Size( 166, 144 );
      this.winComboBoxDetailGridsMode.DropDownControl.TabIndex = 0;
      this.winComboBoxDetailGridsMode.Items.Add( new Xceed.Editors.ComboBoxItem( new object[] {
            "Joined Details"} ) );
      this.winComboBoxDetailGridsMode.Items.Add( new Xceed.Editors.ComboBoxItem( new object[] {
            "Independent Details"} ) );
      this.winComboBoxDetailGridsMode.Location = new System.Drawing.Point( 328, 24 );
      this.winComboBoxDetailGridsMode.Name = "winComboBoxDetailGridsMode";
      this.winComboBoxDetailGridsMode.Size = new System.Drawing.Size( 160, 24 );
      this.winComboBoxDetailGridsMode.TabIndex = 6;
      // 
      // winComboBoxDetailGridsMode.TextBoxArea
      // 
      this.winComboBoxDetailGridsMode.TextBoxArea.HideCaret = true;
      this.winComboBoxDetailGridsMode.TextBoxArea.Name = "";
      this.winComboBoxDetailGridsMode.TextBoxArea.ReadOnly = true;
      this.winComboBoxDetailGridsMode.TextBoxArea.TabIndex = 0;
      this.winComboBoxDetailGridsMode.ValueMember = "Column1";
      // 
      // dropDownButton1
      // 
      this.dropDownButton1.BackColor = System.Drawing.SystemColors.Control;
      this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType( Xceed.Editors.ButtonBackgroundImageType.Gray, Xceed.Editors.ButtonImageType.DropDown );
      this.dropDownButton1.CanSelect = false;
      this.dropDownButton1.CausesValidation = false;
      this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
      this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.dropDownButton1.Location = new System.Drawing.Point( 141, 0 );
      this.dropDownButton1.Name = "dropDownButton1";
      this.dropDownButton1.Size = new System.Drawing.Size( 17, 22 );
      this.dropDownButton1.TabIndex = 1;
      // 
      // winCheckBoxExportDisplayText
      // 
      this.winCheckBoxExportDisplayText.Checked = true;
      this.winCheckBoxExportDisplayText.CheckState = System.Windows.Forms.CheckState.Checked;
      this.winCheckBoxExportDisplayText.Location = new System.Drawing.Point( 160, 48 );
      this.winCheckBoxExportDisplayText.Name = "winCheckBoxExportDisplayText";
      this.winCheckBoxExportDisplayText.Size = new System.Drawing.Size( 152, 16 );
      this.winCheckBoxExportDisplayText.TabIndex = 5;
      this.winCheckBoxExportDisplayText.Text = "Export Display Text";
      // 
      // winCheckBoxRepeatParentData
      // 
      this.winCheckBoxRepeatParentData.Checked = false;
      this.winCheckBoxRepeatParentData.CheckState = System.Windows.Forms.CheckState.Unchecked;
      this.winCheckBoxRepeatParentData.Location = new System.Drawing.Point( 160, 24 );
      this.winCheckBoxRepeatParentData.Name = "winCheckBoxRepeatParentData";
      this.winCheckBoxRepeatParentData.Size = new System.Drawing.Size( 152, 16 );
      this.winCheckBoxRepeatParentData.TabIndex = 4;
      this.winCheckBoxRepeatParentData.Text = "Repeat Parent Data";
      // 
      // winCheckBoxIncludeColumnHeaders
      // 
      this.winCheckBoxIncludeColumnHeaders.Checked = true;
      this.winCheckBoxIncludeColumnHeaders.CheckState = System.Windows.Forms.CheckState.Checked;
      this.winCheckBoxIncludeColumnHeaders.Location = new System.Drawing.Point( 8, 72 );
      this.winCheckBoxIncludeColumnHeaders.Name = "winCheckBoxIncludeColumnHeaders";
      this.winCheckBoxIncludeColumnHeaders.Size = new System.Drawing.Size( 304, 16 );
      this.winCheckBoxIncludeColumnHeaders.TabIndex = 3;
      this.winCheckBoxIncludeColumnHeaders.Text = "Include Column Headers";
      // 
      // winCheckBoxExportDetailGrids
      // 
      this.winCheckBoxExportDetailGrids.Checked = true;
      this.winCheckBoxExportDetailGrids.CheckState = System.Windows.Forms.CheckState.Checked;
      this.winCheckBoxExportDetailGrids.Location = new System.Drawing.Point( 8, 48 );
      this.winCheckBoxExportDetailGrids.Name = "winCheckBoxExportDetailGrids";
      this.winCheckBoxExportDetailGrids.Size = new System.Drawing.Size( 152, 16 );
      this.winCheckBoxExportDetailGrids.TabIndex = 2;
      this.winCheckBoxExportDetailGrids.Text = "Export Detail Grids";
      // 
      // winCheckBoxExportGridStyles
      // 
      this.winCheckBoxExportGridStyles.Checked = true;
      this.winCheckBoxExportGridStyles.CheckState = System.Windows.Forms.CheckState.Checked;
      this.winCheckBoxExportGridStyles.Location = new System.Drawing.Point( 8, 24 );
      this.winCheckBoxExportGridStyles.Name = "winCheckBoxExportGridStyles";
      this.winCheckBoxExportGridStyles.Size = new System.Drawing.Size( 152, 16 );
      this.winCheckBoxExportGridStyles.TabIndex = 1;
      this.winCheckBoxExportGridStyles.Text = "Export Grid Styles";
      // 
      // winButtonExport
      // 
      this.winButtonExport.Location = new System.Drawing.Point( 400, 64 );
      this.winButtonExport.Name = "winButtonExport";
      this.winButtonExport.Size = new System.Drawing.Size( 88, 24 );
      this.winButtonExport.TabIndex = 0;
      this.winButtonExport.Text = "Export";
      this.winButtonExport.Click += new System.EventHandler( this.winButtonExport_Click );
      // 
      // StandardPrinting
      // 
      this.Controls.Add( this.gridContainer );
      this.Controls.Add( this.optionsContainer );
      this.Name = "StandardPrinting";
      this.Size = new System.Drawing.Size( 744, 534 );
      this.Load += new System.EventHandler( this.StandardPrinting_Load );
      this.groupBox.ResumeLayout( false );
      this.gridContainer.ResumeLayout( false );
      ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
      this.optionsContainer.ResumeLayout( false );
      this.groupBoxExport.ResumeLayout( false );
      ((System.ComponentModel.ISupportInitialize)(this.winComboBoxDetailGridsMode.DropDownControl)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.winComboBoxDetailGridsMode)).EndInit();
      this.winComboBoxDetailGridsMode.ResumeLayout( false );
      this.ResumeLayout( false );

    }

    private void StandardPrinting_Load( object sender, System.EventArgs e )
    {
      // Index 0 is "Joined Details", which winButtonExport_Click maps to DetailGridsMode.Joined.
      winComboBoxDetailGridsMode.SelectedIndex = 0;
    }

    /// <summary>
    /// Asks for a target file, configures an exporter from the option controls, writes the file,
    /// then offers to open it.
    /// </summary>
    private void winButtonExport_Click( object sender, System.EventArgs e )
    {
      SaveFileDialog sfd = new SaveFileDialog();
      sfd.Filter = "XML Spreadsheet (*.xml)|*.xml";

      // Cancelling or closing the save dialog ends the handler and nothing is exported.
      if( sfd.ShowDialog() != DialogResult.OK )
      {
        return;
      }

      Xceed.Grid.Exporting.ExcelExporter exporter = new ExcelExporter();

      exporter.IncludeColumnHeaders = winCheckBoxIncludeColumnHeaders.Checked;
      // Column headers get a bold version of the grid's own font, aligned bottom-left.
      exporter.ColumnHeaderStyle = new ExcelStyle( Color.White, Color.Black, new Font( this.gridControl1.Font, FontStyle.Bold ), System.Drawing.ContentAlignment.BottomLeft );
      exporter.GridLineColor = Color.DarkGray;
      exporter.IncludeDetailGrids = winCheckBoxExportDetailGrids.Checked;
      exporter.IncludeGridStyles = winCheckBoxExportGridStyles.Checked;
      exporter.RepeatParentData = winCheckBoxRepeatParentData.Checked;

      // Checked exports the DisplayText of each cell, for example UnitPrice formatted with "c";
      // unchecked exports the CellValue instead.
      if( winCheckBoxExportDisplayText.Checked )
      {
        exporter.CellDataFormat = Xceed.Grid.Exporting.CellDataFormat.DisplayText;
      }
      else
      {
        exporter.CellDataFormat = Xceed.Grid.Exporting.CellDataFormat.CellValue;
      }

      // Only index 0 gives Joined; any other index, including index 1 "Independent Details", gives
      // Independent.
      if( winComboBoxDetailGridsMode.SelectedIndex == 0 )
      {
        exporter.DetailGridsMode = Xceed.Grid.Exporting.DetailGridsMode.Joined;
      }
      else
      {
        exporter.DetailGridsMode = Xceed.Grid.Exporting.DetailGridsMode.Independent;
      }

      exporter.Export( this.gridControl1, sfd.FileName );

      // The file is opened only when the user answers Yes.
      if( DialogResult.Yes == MessageBox.Show( "Export successful." + Environment.NewLine + Environment.NewLine + "Do you wish to open the exported spreadsheet into Excel now?", "Export successful", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 ) )
      {
        try
        {
          System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo( sfd.FileName );
          // With shell execute, the operating system opens the file with the application
          // associated with its extension.
          startInfo.UseShellExecute = true;
          System.Diagnostics.Process.Start( startInfo );
        }
        catch( Exception ex )
        {
          // A launch failure is wrapped, with the original exception kept as the inner exception,
          // and rethrown out of the click handler.
          throw new InvalidOperationException( "An error occured while trying to open " + sfd.FileName + ".  Make sure that Microsoft Excel is installed.", ex );
        }
      }
    }

    /// <summary>
    /// Each call creates a new print document and preview form and overwrites both fields.
    /// QueryPrintPage is subscribed before the form is shown.
    /// </summary>
    private void PrintPreview()
    {
      m_gridPrintDocument = new MyGridPrintDocument( gridControl1 );
      m_gridPrintDocument.QueryPrintPage += new QueryPrintPageEventHandler( this.QueryPrintPage );
      m_printPreviewForm = new PrintPreviewForm( m_gridPrintDocument );
      // Modal, so this method returns only after the preview form closes.
      m_printPreviewForm.ShowDialog();
    }

    private void btnPrintCustomPreview_Click( object sender, System.EventArgs e )
    {
      this.PrintPreview();
    }

    /// <summary>
    /// First shows a PrintDialog where the user can choose a printer and, through AllowSomePages, a
    /// page range. The same document is then previewed. Cancelling the print dialog skips the
    /// preview.
    /// </summary>
    private void btnPrintPreview_Click( object sender, System.EventArgs e )
    {
      PrintDialog printDialog1;

      printDialog1 = new PrintDialog();
      printDialog1.Document = new GridPrintDocument( gridControl1 );
      printDialog1.AllowSomePages = true;

      if( printDialog1.ShowDialog() == DialogResult.OK )
      {
        PrintPreviewDialog ppd = new PrintPreviewDialog();
        ppd.Document = printDialog1.Document;
        ppd.ShowDialog();
      }
    }

    private void QueryPrintPage( object sender, QueryPrintPageEventArgs e )
    {
    }

    /// <summary>
    /// Binds and configures the grid between BeginInit and EndInit. Column widths that depend on
    /// fitted content are set only after EndInit.
    /// </summary>
    private void InitGrid()
    {
      gridControl1.BeginInit();

      // Only happens when the parameterless constructor was used or null was passed.
      if( m_northWindDataSet == null )
      {
        m_northWindDataSet = DataProvider.GetNorthwindDataSet();
      }

      gridControl1.SetDataBinding( m_northWindDataSet, "Categories" );

      gridControl1.Columns[ "CategoryID" ].Visible = false;
      gridControl1.Columns[ "Picture" ].Visible = false;

      DetailGrid detailGrid = new DetailGrid();
      detailGrid.HeaderRows.Add( new ColumnManagerRow() );
      // Binding through the relation path gives each category row a detail grid holding only its
      // own products.
      detailGrid.SetDataBinding( m_northWindDataSet, "Categories.CategoriesProducts" );

      gridControl1.DetailGridTemplates.Add( detailGrid );

      SummaryRow summaryRow = new SummaryRow();
      // The footer summary row sums UnitsInStock and UnitsOnOrder for each detail grid.
      // UnitsInStock also sets its title position to Followed.
      detailGrid.FooterRows.Add( summaryRow );

      ( ( Xceed.Grid.SummaryCell )summaryRow.Cells[ "UnitsInStock" ] ).StatFunction = Xceed.Grid.StatFunction.Sum;
      ( ( Xceed.Grid.SummaryCell )summaryRow.Cells[ "UnitsInStock" ] ).TitlePosition = Xceed.Grid.TitlePosition.Followed;
      ( ( Xceed.Grid.SummaryCell )summaryRow.Cells[ "UnitsOnOrder" ] ).StatFunction = Xceed.Grid.StatFunction.Sum;

      // Runs after the template and its summary row are fully set up, so the detail grids reflect
      // them.
      gridControl1.UpdateDetailGrids();

      // Styles the master grid and the detail template alike; the column settings below come after
      // this call.
      XceedGridContainer.SetGridStyle( gridControl1 );
      XceedGridContainer.SetGridStyle( detailGrid );

      detailGrid.Columns[ "ProductID" ].Title = "Product ID";
      detailGrid.Columns[ "ProductID" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      detailGrid.Columns[ "ProductID" ].ReportStyle.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      // VisibleIndex 0 to 7 orders ProductID, ProductName, UnitPrice, Discontinued, UnitsInStock,
      // UnitsOnOrder, ReorderLevel, QuantityPerUnit. ProductID is then hidden, so ProductName
      // shows first.
      detailGrid.Columns[ "ProductID" ].VisibleIndex = 0;
      detailGrid.Columns[ "ProductID" ].Width = 59;
      detailGrid.Columns[ "ProductID" ].Visible = false;

      detailGrid.Columns[ "ProductName" ].Title = "Product Name";
      detailGrid.Columns[ "ProductName" ].VisibleIndex = 1;

      // "c" is the .NET currency format specifier.
      detailGrid.Columns[ "UnitPrice" ].FormatSpecifier = "c";
      detailGrid.Columns[ "UnitPrice" ].Title = "UnitPrice";
      detailGrid.Columns[ "UnitPrice" ].VisibleIndex = 2;

      detailGrid.Columns[ "Discontinued" ].VisibleIndex = 3;

      detailGrid.Columns[ "UnitsInStock" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
      detailGrid.Columns[ "UnitsInStock" ].ReportStyle.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
      detailGrid.Columns[ "UnitsInStock" ].Title = "Units in Stock";
      detailGrid.Columns[ "UnitsInStock" ].VisibleIndex = 4;

      detailGrid.Columns[ "UnitsOnOrder" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
      detailGrid.Columns[ "UnitsOnOrder" ].ReportStyle.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
      detailGrid.Columns[ "UnitsOnOrder" ].Title = "Units on Order";
      detailGrid.Columns[ "UnitsOnOrder" ].VisibleIndex = 5;

      detailGrid.Columns[ "ReorderLevel" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
      detailGrid.Columns[ "ReorderLevel" ].ReportStyle.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Right;
      detailGrid.Columns[ "ReorderLevel" ].Title = "Reorder Level";
      detailGrid.Columns[ "ReorderLevel" ].VisibleIndex = 6;

      detailGrid.Columns[ "QuantityPerUnit" ].Title = "Quantity Per Unit";
      detailGrid.Columns[ "QuantityPerUnit" ].VisibleIndex = 7;

      // The viewer looks up each CategoryID in Categories and shows that row's CategoryName
      // instead of the id. SupplierID below works the same way with Suppliers and CompanyName.
      // Both columns are hidden.
      detailGrid.Columns[ "CategoryID" ].CellViewerManager = new Xceed.Grid.Viewers.ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
      detailGrid.Columns[ "CategoryID" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      detailGrid.Columns[ "CategoryID" ].ReportStyle.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      detailGrid.Columns[ "CategoryID" ].Title = "Category";
      detailGrid.Columns[ "CategoryID" ].Visible = false;

      detailGrid.Columns[ "SupplierID" ].CellViewerManager = new Xceed.Grid.Viewers.ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
      detailGrid.Columns[ "SupplierID" ].HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      detailGrid.Columns[ "SupplierID" ].ReportStyle.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      detailGrid.Columns[ "SupplierID" ].Title = "Supplier";
      detailGrid.Columns[ "SupplierID" ].Visible = false;

      gridControl1.EndInit();

      // Pads the fitted width, for example a fitted width of 80 becomes 205 for CategoryName and
      // 155 for Description.
      gridControl1.Columns[ "CategoryName" ].Width = gridControl1.Columns[ "CategoryName" ].GetFittedWidth() + 125;
      gridControl1.Columns[ "Description" ].Width = gridControl1.Columns[ "Description" ].GetFittedWidth() + 75;
    }

    //Variables
    private DataSet m_northWindDataSet;
    private XceedGroupBox groupBox;
    private XceedGridContainer gridContainer;
    private XceedOptionsContainer optionsContainer;
    private XceedGroupBox groupBoxExport;
    private Xceed.Grid.GridControl gridControl1;
    private Xceed.Editors.WinButton btnPrintCustomPreview;
    private Xceed.Editors.WinButton btnPrintPreview;
    /// <summary>
    /// Both rows are added to gridControl1.FixedHeaderRows in InitializeComponent.
    /// </summary>
    private GroupByRow groupByRow1;
    private ColumnManagerRow columnManagerRow1;
    private Xceed.Editors.WinCheckBox winCheckBoxIncludeColumnHeaders;
    private Xceed.Editors.WinCheckBox winCheckBoxRepeatParentData;
    private Xceed.Editors.WinCheckBox winCheckBoxExportDisplayText;
    private Xceed.Editors.WinButton dropDownButton1;
    private Xceed.Editors.WinCheckBox winCheckBoxExportDetailGrids;
    private Xceed.Editors.WinCheckBox winCheckBoxExportGridStyles;
    private Xceed.Editors.WinComboBox winComboBoxDetailGridsMode;
    private Xceed.Editors.WinButton winButtonExport;
    private System.Windows.Forms.MenuItem menuItem1;

    /// <summary>
    /// Read-only holder for four strings, set once by the constructor and exposed through
    /// getter-only properties.
    /// </summary>
    private class ProductData
    {
      public ProductData( string product, string type, string price, string unit )
      {
        m_product = product;
        m_type = type;
        m_price = price;
        m_unit = unit;
      }

      public string Product
      {
        get
        {
          return m_product;
        }
      }

      public string Type
      {
        get
        {
          return m_type;
        }
      }

      public string Price
      {
        get
        {
          return m_price;
        }
      }

      public string Unit
      {
        get
        {
          return m_unit;
        }
      }

      /// <summary>
      /// The empty-string initializers run before the constructor body, which replaces each of them
      /// with its argument, even when that argument is null.
      /// </summary>
      private string m_product = string.Empty;
      private string m_type = string.Empty;
      private string m_price = string.Empty;
      private string m_unit = string.Empty;
    }

    /// <summary>
    /// Hold the form and document from the most recent PrintPreview call; both are null until the
    /// custom preview is first used.
    /// </summary>
    private PrintPreviewForm m_printPreviewForm;
    private MyGridPrintDocument m_gridPrintDocument;
  }
}
