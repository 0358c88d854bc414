/*
 * Shows the Products table of a DataSet in a grid grouped by supplier and then by category, with
 * per-supplier sums of stock and order quantities, and offers two ways to print it. The static
 * constructor writes the library's built-in report style sheets as XML files into a per-user
 * folder, and that folder is later handed to the end-user report form. Both constructors run the
 * designer layout first and then InitGrid, which loads its own dataset when none was supplied. The
 * code-driven button applies report-only styles to the grid, rows, columns and groups, and
 * previews a landscape report. It then resets every one of those styles in a finally block, so a
 * later report starts from the defaults.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid.Reporting;
using Xceed.Grid.Samples.SampleData;
using Xceed.Grid.Viewers;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Provides the reporting sample.
	/// </summary>
	public class GridReporting : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// StylesFolder is set by its field initializer before this body runs, because static field
		/// initializers run before the static constructor; Directory.CreateDirectory does nothing
		/// if the folder already exists.
		/// </summary>
		static GridReporting()
		{
			// Create "Styles" SubFolder
			Directory.CreateDirectory( StylesFolder );

			// StylesFolder ends with a directory separator, so plain concatenation gives a file
			// inside the folder, for example the folder path followed by Contemporary.xml.
			ReportStyleSheet.Contemporary.Save            ( StylesFolder + "Contemporary.xml", true );
			ReportStyleSheet.CorporateAerated.Save        ( StylesFolder + "CorporateAerated.xml", true );
			ReportStyleSheet.CorporateCompact.Save        ( StylesFolder + "CorporateCompact.xml", true );
			ReportStyleSheet.CorporateConfidential.Save   ( StylesFolder + "CorporateConfidential.xml", true );
			ReportStyleSheet.CorporateLined.Save          ( StylesFolder + "CorporateLined.xml", true );
			ReportStyleSheet.SoftGray.Save                ( StylesFolder + "SoftGray.xml", true );
			ReportStyleSheet.SteelBlue.Save               ( StylesFolder + "SteelBlue.xml", true );
			ReportStyleSheet.Typewriter.Save              ( StylesFolder + "Typewriter.xml", true );
		} // static GridReporting()

		/// <summary>
		/// InitGrid loads its own dataset only when this field is null, so passing null behaves
		/// like the parameterless constructor.
		/// </summary>
		public GridReporting( System.Data.DataSet northwindDataSet )
		{
			m_northWindDataSet = northwindDataSet;

			// InitializeComponent must run before InitGrid, because InitGrid configures
			// gridControl1, which is created there.
			InitializeComponent();
			this.InitGrid();
		} // GridReporting( System.Data.DataSet northwindDataSet )

		/// <summary>
		/// This is the constructor used by StartDemo; m_northWindDataSet stays null here, so
		/// InitGrid fetches the data itself.
		/// </summary>
		public GridReporting()
		{
			InitializeComponent();
			this.InitGrid();
		} // GridReporting()

		/// <summary>
		/// The designer container is released only when disposing is true, meaning the call came
		/// from Dispose() and not from a finalizer.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}

			base.Dispose( disposing );
		} // Dispose()

		#region Designer Generated Code

		private void InitializeComponent()
		{
			this.groupBox = new Xceed.Grid.Samples.XceedGroupBox();
			this.butGenerateCodeReport = new Xceed.Editors.WinButton();
			this.butGenerateReport = new Xceed.Editors.WinButton();
			this.gridContainer = new Xceed.Grid.Samples.XceedGridContainer();
			this.gridControl1 = new Xceed.Grid.GridControl();
			this.groupByRow1 = new Xceed.Grid.GroupByRow();
			this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
			this.optionsContainer = new Xceed.Grid.Samples.XceedOptionsContainer();
			this.groupBox.SuspendLayout();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			this.optionsContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.butGenerateCodeReport);
			this.groupBox.Controls.Add(this.butGenerateReport);
			this.groupBox.Location = new System.Drawing.Point(0, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(488, 56);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Generate a report";
			// 
			// butGenerateCodeReport
			// 
			this.butGenerateCodeReport.Location = new System.Drawing.Point( 248, 24 );
			this.butGenerateCodeReport.Name = "butGenerateCodeReport";
			this.butGenerateCodeReport.Size = new System.Drawing.Size( 232, 24 );
			this.butGenerateCodeReport.TabIndex = 1;
			this.butGenerateCodeReport.Text = "Directly with the programming API";
			this.butGenerateCodeReport.Click += new System.EventHandler( this.butGenerateCodeReport_Click );
			// 
			// butGenerateReport
			// 
			this.butGenerateReport.Location = new System.Drawing.Point( 8, 24 );
			this.butGenerateReport.Name = "butGenerateReport";
			this.butGenerateReport.Size = new System.Drawing.Size( 232, 24 );
			this.butGenerateReport.TabIndex = 0;
			this.butGenerateReport.Text = "Using built-in end-user report form";
			this.butGenerateReport.Click += new System.EventHandler( this.butGenerateReport_Click );
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add( this.gridControl1 );
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point( 0, 64 );
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size( 744, 470 );
			this.gridContainer.TabIndex = 0;
			// 
			// gridControl1
			// 
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.FixedHeaderRows.Add( this.groupByRow1 );
			this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
			this.gridControl1.Size = new System.Drawing.Size( 740, 466 );
			this.gridControl1.TabIndex = 0;
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.Add( this.groupBox );
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size( 744, 64 );
			this.optionsContainer.TabIndex = 1;
			// 
			// GridReporting
			// 
			this.Controls.Add( this.gridContainer );
			this.Controls.Add( this.optionsContainer );
			this.Name = "GridReporting";
			this.Size = new System.Drawing.Size( 744, 534 );
			this.groupBox.ResumeLayout( false );
			this.gridContainer.ResumeLayout( false );
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			this.optionsContainer.ResumeLayout( false );
			this.ResumeLayout( false );

		}

		#endregion

		#region Private Methods

		/// <summary>
		/// All binding, grouping and column setup sits between BeginInit and EndInit, so the grid
		/// receives the settings as a single batch.
		/// </summary>
		private void InitGrid()
		{

			gridControl1.BeginInit();

			if( m_northWindDataSet == null )
				m_northWindDataSet = DataProvider.GetNorthwindDataSet();

			// Every column name indexed below has to be a column of this Products table.
			gridControl1.SetDataBinding( m_northWindDataSet.Tables[ "Products" ], null );

			// The SupplierID template is added before the CategoryID template at 198, and only the
			// SupplierID groups get the SummaryRow as a footer.
			Group group = new Group( "SupplierID" );
			SummaryRow summaryRow = new SummaryRow();
			group.FooterRows.Add( summaryRow );
			gridControl1.GroupTemplates.Add( group );

			// Summary cells are looked up by data column name; UnitsInStock shows its sum with the
			// title "Total:" placed before it, while UnitsOnOrder at 195 shows a sum with no
			// title.
			SummaryCell summaryCell = ( SummaryCell )summaryRow.Cells[ "UnitsInStock" ];
			summaryCell.StatFunction = StatFunction.Sum;
			summaryCell.TitlePosition = TitlePosition.Before;
			summaryCell.TitleFormat = "Total:";

			summaryCell = ( SummaryCell )summaryRow.Cells[ "UnitsOnOrder" ];
			summaryCell.StatFunction = StatFunction.Sum;

			group = new Group( "CategoryID" );
			gridControl1.GroupTemplates.Add( group );

			XceedGridContainer.SetGridStyle( gridControl1 );

			// Alignment is set twice for each column: HorizontalAlignment is for the screen and
			// ReportStyle.HorizontalAlignment is for printed reports. VisibleIndex values 0 to 7
			// fix the display order.
			gridControl1.Columns[ "ProductID" ].Title = "Product ID";
			gridControl1.Columns[ "ProductID" ].HorizontalAlignment = HorizontalAlignment.Left;
			gridControl1.Columns[ "ProductID" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Left;
			gridControl1.Columns[ "ProductID" ].VisibleIndex = 0;
			gridControl1.Columns[ "ProductID" ].Width = 59;

			gridControl1.Columns[ "ProductName" ].Title = "Product Name";
			gridControl1.Columns[ "ProductName" ].VisibleIndex = 1;

			// The standard .NET "c" specifier formats prices as currency in the current culture.
			gridControl1.Columns[ "UnitPrice" ].FormatSpecifier = "c";
			gridControl1.Columns[ "UnitPrice" ].Title = "UnitPrice";
			gridControl1.Columns[ "UnitPrice" ].VisibleIndex = 2;

			gridControl1.Columns[ "Discontinued" ].VisibleIndex = 3;

			gridControl1.Columns[ "UnitsInStock" ].HorizontalAlignment = HorizontalAlignment.Center;
			gridControl1.Columns[ "UnitsInStock" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Center;
			gridControl1.Columns[ "UnitsInStock" ].Title = "Units in Stock";
			gridControl1.Columns[ "UnitsInStock" ].VisibleIndex = 4;

			gridControl1.Columns[ "UnitsOnOrder" ].HorizontalAlignment = HorizontalAlignment.Center;
			gridControl1.Columns[ "UnitsOnOrder" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Center;
			gridControl1.Columns[ "UnitsOnOrder" ].Title = "Units on Order";
			gridControl1.Columns[ "UnitsOnOrder" ].VisibleIndex = 5;

			gridControl1.Columns[ "ReorderLevel" ].HorizontalAlignment = HorizontalAlignment.Center;
			gridControl1.Columns[ "ReorderLevel" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Center;
			gridControl1.Columns[ "ReorderLevel" ].Title = "Reorder Level";
			gridControl1.Columns[ "ReorderLevel" ].VisibleIndex = 6;

			gridControl1.Columns[ "QuantityPerUnit" ].Title = "Quantity Per Unit";
			gridControl1.Columns[ "QuantityPerUnit" ].VisibleIndex = 7;

			// ComboBoxViewer displays the CategoryName of the Categories row with the matching
			// CategoryID instead of the raw ID; the column is hidden, but its values still drive
			// the CategoryID grouping.
			gridControl1.Columns[ "CategoryID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet,
				"Categories",
				"CategoryID",
				"%CategoryName%" );
			gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
			gridControl1.Columns[ "CategoryID" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Left;
			gridControl1.Columns[ "CategoryID" ].Title = "Category";
			gridControl1.Columns[ "CategoryID" ].Visible = false;

			// The same lookup is used for suppliers: the CompanyName from the Suppliers row that
			// matches SupplierID.
			gridControl1.Columns[ "SupplierID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet,
				"Suppliers",
				"SupplierID",
				"%CompanyName%" );
			gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
			gridControl1.Columns[ "SupplierID" ].ReportStyle.HorizontalAlignment = HorizontalAlignment.Left;
			gridControl1.Columns[ "SupplierID" ].Title = "Supplier";
			gridControl1.Columns[ "SupplierID" ].Visible = false;

			gridControl1.EndInit();

		} // InitGrid()

		/// <summary>
		/// The report title is set first, then the library's report form opens modally with this
		/// grid and the folder filled by the static constructor; the using block disposes the form
		/// once the dialog closes.
		/// </summary>
		private void butGenerateReport_Click( object sender, System.EventArgs e )
		{
			gridControl1.ReportSettings.Title = "Product pricing and stock report";

			using( GenerateReportForm generateReportForm = new GenerateReportForm( gridControl1, StylesFolder ) )
			{
				generateReportForm.ShowDialog( this );
			}
		} // butGenerateReport_Click()

		/// <summary>
		/// The order matters: styles are set first, the Report is built from the grid afterwards,
		/// and the finally block undoes every style change whether or not the preview succeeds.
		/// </summary>
		private void butGenerateCodeReport_Click( object sender, System.EventArgs e )
		{
			gridControl1.ReportSettings.Title = "Product pricing and stock report";

			// This base font is reused for the strikeout, italic and bold row variants and for the
			// summary row, and its family is reused by the page header.
			Font font = new Font( "Arial", 9 );

			// Set the report style of the GridControl or SummaryRow to override
			// its RowReportStyle (inherited by its cells).
			gridControl1.ReportStyle.Font = font;

			// Format the ColumnManagerRow to repeat on each page and to display
			// differently.
			columnManagerRow1.ReportStyle.RepeatOnEachPage = true;
			// These settings affect only the printed column header row; RepeatOnEachPage, set just
			// above, prints it at the top of every page.
			columnManagerRow1.ReportStyle.BackColor = Color.DarkGray;
			columnManagerRow1.ReportStyle.ForeColor = Color.White;
			columnManagerRow1.ReportStyle.Font = new Font( "Verdana", 10, FontStyle.Bold );
			columnManagerRow1.ReportStyle.WordWrap = true;
			columnManagerRow1.ReportStyle.RowHeightExpansion = RowHeightExpansion.GrowWithoutLimit;
			columnManagerRow1.ReportStyle.HorizontalAlignment = HorizontalAlignment.Center;
			columnManagerRow1.ReportStyle.VerticalAlignment = VerticalAlignment.Center;

			// Set the width of the Discontinued column in the report.
			gridControl1.Columns[ "Discontinued" ].ReportStyle.Width = 
				UnitConverter.ToHundredthsOfAnInch( 1.1, Unit.Inch );

			// Highlight product names.
			gridControl1.Columns[ "ProductName" ].ReportStyle.BackColor = Color.LightGray;

			// Prevent groups from splitting over pages.
			foreach( Group group in gridControl1.Groups )
			{
				// Only groups that exist in gridControl1.Groups at this moment are affected, and
				// the reset loop at 384 walks the same collection.
				group.ReportStyle.KeepTogether = true;
			}

			// Format the SummaryRow.
			gridControl1.ReportStyle.SummaryRow.Font = new Font( font, FontStyle.Bold | FontStyle.Italic );
			// The summary font combines bold and italic on top of the 9-point Arial base font.
			gridControl1.ReportStyle.SummaryRow.TopBorder.Thickness = ReportLineThickness.Thick;

			// Add new group levels at the end of the collection.
			gridControl1.ReportStyle.GroupLevels.Add( new GroupReportStyle() );
			// Two entries are added so that indexes 0 and 1 exist before they are styled: the
			// first group level gets a 16-point header and a top margin of 20, the second a
			// 14-point header.
			gridControl1.ReportStyle.GroupLevels.Add( new GroupReportStyle() );

			gridControl1.ReportStyle.GroupLevels[ 0 ].HeaderRow.Font = new Font( "Franklin Gothic Medium", 16 );
			gridControl1.ReportStyle.GroupLevels[ 0 ].TopMargin = 20;

			gridControl1.ReportStyle.GroupLevels[ 1 ].HeaderRow.Font = new Font( "Franklin Gothic Medium", 14 );

			// Highlight rows.
			foreach( DataRow row in gridControl1.DataRows )
			{
				// Row height may grow with content up to 0.75 inch, which converts to 75
				// hundredths of an inch.
				row.ReportStyle.RowHeightExpansion = RowHeightExpansion.Grow;
				row.ReportStyle.RowHeightExpansionLimit = UnitConverter.ToHundredthsOfAnInch( 0.75, Unit.Inch );

				// true.Equals returns false for null, DBNull and false, so only rows whose
				// Discontinued value is a boxed true get the struck-through dim style.
				if( true.Equals( row.Cells[ "Discontinued" ].Value ) )
				{
					row.ReportStyle.Font = new Font( font, FontStyle.Strikeout );
					row.ReportStyle.ForeColor = Color.DimGray;
				}
				else
				{
					// Null and DBNull count as 0. In every other case the cast unboxes the value,
					// so these columns must hold Int16 values; any other boxed type throws
					// InvalidCastException.
					Int16 unitsInStock = ( row.Cells[ "UnitsInStock" ].Value == null )
						|| ( row.Cells[ "UnitsInStock" ].Value == DBNull.Value ) ?
						( Int16 )0 : ( Int16 )row.Cells[ "UnitsInStock" ].Value;

					Int16 reorderLevel = ( row.Cells[ "ReorderLevel" ].Value == null )
						|| ( row.Cells[ "ReorderLevel" ].Value == DBNull.Value ) ?
						( Int16 )0 : ( Int16 )row.Cells[ "ReorderLevel" ].Value;

					// Example: stock 5 with reorder level 10 gives an italic row, and if units on
					// order is also 0 the row switches to bold white on dark gray instead. Stock
					// 10 with reorder level 10 keeps the default style.
					if( unitsInStock < reorderLevel )
					{
						row.ReportStyle.Font = new Font( font, FontStyle.Italic );

						Int16 unitsOnOrder = ( row.Cells[ "UnitsOnOrder" ].Value == null )
							|| ( row.Cells[ "UnitsOnOrder" ].Value == DBNull.Value ) ?
							( Int16 )0 : ( Int16 )row.Cells[ "UnitsOnOrder" ].Value;

						if( unitsOnOrder == 0 )
						{
							row.ReportStyle.Font = new Font( font, FontStyle.Bold );
							row.ReportStyle.ForeColor = Color.White;
							row.ReportStyle.BackColor = Color.DarkGray;
						}
					}
				}
			}

			// Instantiate a Report.
			Report report = new Report( gridControl1 );

			// Format the PageHeader.
			report.ReportStyleSheet.PageHeader.BottomBorder.Thickness = ReportLineThickness.Thin;
			report.ReportStyleSheet.PageHeader.BottomMargin = 5;
			report.ReportStyleSheet.PageHeader.Font = new Font( gridControl1.ReportStyle.Font.FontFamily, 12, FontStyle.Bold );

			// %Title% is replaced by the ReportSettings.Title set at 270. The right element prints
			// the page number padded to three digits (page 7 becomes 007) on one line and the date
			// with the "g" format on the next.
			report.ReportStyleSheet.PageHeader.LeftElement.TextFormat = "%Title%";
			report.ReportStyleSheet.PageHeader.RightElement.TextFormat = "Page : %Page format=000%"
				+ Environment.NewLine
				+ "Date : %DateTime format=g%";

			// Instantiate PrinterSettings.
			System.Drawing.Printing.PrinterSettings printerSettings = new System.Drawing.Printing.PrinterSettings();
			// Only the default page settings of these printer settings switch to landscape, and
			// that object is passed to the preview.
			printerSettings.DefaultPageSettings.Landscape = true;

			// The finally block runs even if PrintPreview throws, so the report styles are always
			// reset.
			try
			{
				// Preview the report.
				report.PrintPreview( printerSettings );
			}
			finally
			{
				// Reset styles.
				gridControl1.ResetReportStyle();
				// Each reset matches one of the objects styled above: the column manager row, the
				// two columns, every group and every data row.
				columnManagerRow1.ResetReportStyle();
				gridControl1.Columns[ "Discontinued" ].ResetReportStyle();
				gridControl1.Columns[ "ProductName" ].ResetReportStyle();

				foreach( Group group in gridControl1.Groups )
				{
					group.ResetReportStyle();
				}

				foreach( DataRow row in gridControl1.DataRows )
				{
					row.ResetReportStyle();
				}
			}
		} // butGenerateCodeReport_Click()

		#endregion

		#region Private Fields

		/// <summary>
		/// The path is the per-user application data folder plus a subfolder, with a trailing
		/// separator added so that file names can be appended directly.
		/// </summary>
		private static readonly string StylesFolder =
			System.IO.Path.Combine( Application.UserAppDataPath, "Contoso report styles" ) + System.IO.Path.DirectorySeparatorChar;

		/// <summary>
		/// This stays null until a dataset is passed to the constructor or InitGrid loads one.
		/// </summary>
		private System.Data.DataSet m_northWindDataSet;
		private Xceed.Grid.Samples.XceedGroupBox groupBox;
		private Xceed.Grid.Samples.XceedGridContainer gridContainer;
		private Xceed.Grid.Samples.XceedOptionsContainer optionsContainer;
		private Xceed.Editors.WinButton butGenerateReport;
		private Xceed.Editors.WinButton butGenerateCodeReport;
		private Xceed.Grid.GridControl gridControl1;
		private Xceed.Grid.GroupByRow groupByRow1;
		private Xceed.Grid.ColumnManagerRow columnManagerRow1;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		#endregion
	}
}
