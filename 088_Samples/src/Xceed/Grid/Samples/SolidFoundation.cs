/*
 * Shows the Products table of a Northwind DataSet in a grid, with option boxes that show or hide
 * grid elements and a combo box that switches the visual style. The constructor obtains the
 * DataSet, either from DataProvider or from the caller, and then InitializeComponent builds the
 * controls and wires every CheckedChanged handler plus Load. Load fills the style list, calls
 * InitializeGridControl to define and bind the columns, and only then hooks and selects the
 * "Custom" style, so the style handler always finds the columns and editors it touches. Each
 * checkbox handler flips the Visible flag of one element. The group handlers also update the group
 * templates and then recurse through the groups that currently exist.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Reflection;

using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using Xceed.Grid.Samples.SampleData;
using Xceed.UI;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Every option checkbox starts out checked because every element it controls starts out
	/// visible; the handlers copy the Checked state straight into Visible.
	/// </summary>
	public class SolidFoundation : System.Windows.Forms.UserControl
	{
		#region PRIVATE MEMBERS

		/// <summary>
		/// The two containers have their UIStyle, and sometimes their ResourceAssembly, set
		/// together in winComboBoxUIStyle_SelectedValueChanged so the options panel and the grid
		/// panel always match.
		/// </summary>
		private XceedGridContainer  gridContainer;
		private XceedOptionsContainer optionsContainer;

		private GridControl gridControl1;
		private ColumnManagerRow columnManagerRow1;
		private DataRow dataRowTemplate1;
		private GroupByRow groupByRow1;
		private InsertionRow insertionRow1;
		private SummaryRow summaryRow1;
		private TextRow textRow1;
		private Xceed.Editors.WinCheckBox winCheckBoxTextRow;
		private Xceed.Editors.WinCheckBox winCheckBoxGroupByRow;
		private Xceed.Editors.WinCheckBox winCheckBoxInsertionRow;
		private Xceed.Editors.WinCheckBox winCheckBoxSummaryRow;
		private Xceed.Editors.WinCheckBox winCheckBoxGroupManagerRows;
		private Xceed.Editors.WinCheckBox winCheckBoxSpacerRow;
		private Xceed.Editors.WinCheckBox winCheckBoxFixedColumnSplitter;
		private Xceed.Editors.WinButton dropDownButton1;
		private Xceed.Editors.WinComboBox winComboBoxUIStyle;
		private XceedGroupBox groupBoxUIStyle;
		private XceedGroupBox groupBoxGridElements;
		private XceedGroupBox xceedGroupBox1;
		private Xceed.Editors.WinCheckBox winCheckBoxGroupMargin;
		private System.Windows.Forms.Label label1;
		private Xceed.Editors.WinCheckBox winCheckBoxRowSelectorPane;
		private Xceed.Editors.WinCheckBox winCheckBoxColumnManagerRow;

		/// <summary>
		/// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// A single DataSet feeds the grid binding and both combo box viewers and editors. It must
		/// hold the Products, Categories and Suppliers tables before Load runs.
		/// </summary>
		private DataSet m_northWindDataSet;
		/// <summary>
		/// The spacer row is created in InitializeGridControl rather than in the designer code, so
		/// the spacer checkbox handler depends on Load having run first.
		/// </summary>
		private SpacerRow m_spacerRow;
		/// <summary>
		/// The category editor is kept as a field so the style handler can restyle its drop-down
		/// grid each time the style changes.
		/// </summary>
		private ComboBoxEditor m_categoryEditor;
		/// <summary>
		/// The supplier editor is kept as a field for the same reason as the category editor: the
		/// style handler restyles its drop-down grid.
		/// </summary>
		private ComboBoxEditor m_supplierEditor;

		#endregion

		#region PROPERTIES
		#endregion

		#region CONSTRUCTORS
		/// <summary>
		/// The data is loaded before InitializeComponent, so a load failure aborts construction
		/// before any controls exist.
		/// </summary>
		public SolidFoundation()
		{
			try
			{
				m_northWindDataSet= DataProvider.GetNorthwindDataSet();
			}
			catch
			{
				// Before the exception leaves the constructor, the user sees a message.
				MessageBox.Show( "An error occured loading the demo." 
					+ "Try downloading the demo package again or contact Xceed's Technical Support.");
				// A bare throw rethrows the same exception with its stack intact, so no half-built
				// control is ever returned.
				throw;
			}
			InitializeComponent();
		}

		/// <summary>
		/// The DataSet is stored exactly as given; nothing here checks that it contains the tables
		/// InitializeGridControl reads later.
		/// </summary>
		public SolidFoundation( DataSet northWindDataSet)
		{
			m_northWindDataSet = northWindDataSet;
			InitializeComponent();
		}
		#endregion

		#region DISPOSE

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only when disposing is true, which means an explicit
			// Dispose call and not finalization.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region WINDOWS FORM DESIGNER GENERATED CODE
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.gridControl1 = new GridControl();
			this.dataRowTemplate1 = new DataRow();
			this.summaryRow1 = new SummaryRow();
			this.textRow1 = new TextRow();
			this.groupByRow1 = new GroupByRow();
			this.columnManagerRow1 = new ColumnManagerRow();
			this.insertionRow1 = new InsertionRow();
			this.optionsContainer = new XceedOptionsContainer();
			this.groupBoxUIStyle = new XceedGroupBox();
			this.winComboBoxUIStyle = new Xceed.Editors.WinComboBox();
			this.dropDownButton1 = new Xceed.Editors.WinButton();
			this.groupBoxGridElements = new XceedGroupBox();
			this.winCheckBoxColumnManagerRow = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxRowSelectorPane = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxTextRow = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxSpacerRow = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxSummaryRow = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxInsertionRow = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxFixedColumnSplitter = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxGroupByRow = new Xceed.Editors.WinCheckBox();
			this.gridContainer = new XceedGridContainer();
			this.xceedGroupBox1 = new XceedGroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.winCheckBoxGroupMargin = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxGroupManagerRows = new Xceed.Editors.WinCheckBox();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.summaryRow1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).BeginInit();
			this.optionsContainer.SuspendLayout();
			this.groupBoxUIStyle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle.DropDownControl)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle)).BeginInit();
			this.winComboBoxUIStyle.SuspendLayout();
			this.groupBoxGridElements.SuspendLayout();
			this.gridContainer.SuspendLayout();
			this.xceedGroupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gridControl1
			// 
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedFooterRows.Add(this.summaryRow1);
			this.gridControl1.FixedHeaderRows.Add(this.textRow1);
			this.gridControl1.FixedHeaderRows.Add(this.groupByRow1);
			this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
			this.gridControl1.FixedHeaderRows.Add(this.insertionRow1);
			this.gridControl1.Location = new System.Drawing.Point(2, 2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new System.Drawing.Size(796, 492);
			this.gridControl1.TabIndex = 0;
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.Add(this.xceedGroupBox1);
			this.optionsContainer.Controls.Add(this.groupBoxUIStyle);
			this.optionsContainer.Controls.Add(this.groupBoxGridElements);
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point(0, 0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size(800, 104);
			this.optionsContainer.TabIndex = 1;
			// 
			// groupBoxUIStyle
			// 
			this.groupBoxUIStyle.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.winComboBoxUIStyle});
			this.groupBoxUIStyle.Location = new System.Drawing.Point(0, 0);
			this.groupBoxUIStyle.Name = "groupBoxUIStyle";
			this.groupBoxUIStyle.Size = new System.Drawing.Size(184, 96);
			this.groupBoxUIStyle.TabIndex = 0;
			this.groupBoxUIStyle.TabStop = false;
			this.groupBoxUIStyle.Text = "Change UI style";
			// 
			// winComboBoxUIStyle
			// 
			this.winComboBoxUIStyle.AllowFreeText = false;
			this.winComboBoxUIStyle.Columns.AddRange(new Xceed.Editors.ColumnInfo[] {
																						new Xceed.Editors.ColumnInfo("Column1", typeof(string), 100, -1, Xceed.Editors.ColumnSortDirection.None, true)});
			this.winComboBoxUIStyle.Controls.AddRange(new System.Windows.Forms.Control[] {
																							  this.winComboBoxUIStyle.TextBoxArea,
																							  this.dropDownButton1});
			this.winComboBoxUIStyle.DropDownButton = this.dropDownButton1;
			// 
			// 
			// 
			this.winComboBoxUIStyle.DropDownControl.TabIndex = 0;
			this.winComboBoxUIStyle.Location = new System.Drawing.Point(11, 24);
			this.winComboBoxUIStyle.Name = "winComboBoxUIStyle";
			this.winComboBoxUIStyle.Size = new System.Drawing.Size(165, 21);
			this.winComboBoxUIStyle.TabIndex = 0;
			// 
			// 
			// 
			this.winComboBoxUIStyle.TextBoxArea.HideCaret = true;
			this.winComboBoxUIStyle.TextBoxArea.Name = "";
			this.winComboBoxUIStyle.TextBoxArea.ReadOnly = true;
			this.winComboBoxUIStyle.TextBoxArea.SelectOnFocus = true;
			this.winComboBoxUIStyle.TextBoxArea.TabIndex = 0;
			// 
			// dropDownButton1
			// 
			this.dropDownButton1.BackColor = System.Drawing.SystemColors.Control;
			this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Combo, Xceed.Editors.ButtonImageType.ScrollDown);
			this.dropDownButton1.CanSelect = false;
			this.dropDownButton1.CausesValidation = false;
			this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
			this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dropDownButton1.Location = new System.Drawing.Point(146, 0);
			this.dropDownButton1.Name = "dropDownButton1";
			this.dropDownButton1.Size = new System.Drawing.Size(17, 19);
			this.dropDownButton1.TabIndex = 1;
			// 
			// groupBoxGridElements
			// 
			this.groupBoxGridElements.Controls.AddRange(new System.Windows.Forms.Control[] {
																							   this.winCheckBoxColumnManagerRow,
																							   this.winCheckBoxRowSelectorPane,
																							   this.winCheckBoxTextRow,
																							   this.winCheckBoxSpacerRow,
																							   this.winCheckBoxSummaryRow,
																							   this.winCheckBoxInsertionRow,
																							   this.winCheckBoxFixedColumnSplitter,
																							   this.winCheckBoxGroupByRow});
			this.groupBoxGridElements.Location = new System.Drawing.Point(192, 0);
			this.groupBoxGridElements.Name = "groupBoxGridElements";
			this.groupBoxGridElements.Size = new System.Drawing.Size(288, 96);
			this.groupBoxGridElements.TabIndex = 1;
			this.groupBoxGridElements.TabStop = false;
			this.groupBoxGridElements.Text = "Show/hide grid elements";
			// 
			// winCheckBoxColumnManagerRow
			// 
			this.winCheckBoxColumnManagerRow.Checked = true;
			this.winCheckBoxColumnManagerRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxColumnManagerRow.Location = new System.Drawing.Point(136, 72);
			this.winCheckBoxColumnManagerRow.Name = "winCheckBoxColumnManagerRow";
			this.winCheckBoxColumnManagerRow.Size = new System.Drawing.Size(144, 16);
			this.winCheckBoxColumnManagerRow.TabIndex = 7;
			this.winCheckBoxColumnManagerRow.Text = "Column Manager Row";
			this.winCheckBoxColumnManagerRow.CheckedChanged += new System.EventHandler(this.winCheckBoxColumnManagerRow_CheckedChanged);
			// 
			// winCheckBoxRowSelectorPane
			// 
			this.winCheckBoxRowSelectorPane.Checked = true;
			this.winCheckBoxRowSelectorPane.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxRowSelectorPane.Location = new System.Drawing.Point(136, 40);
			this.winCheckBoxRowSelectorPane.Name = "winCheckBoxRowSelectorPane";
			this.winCheckBoxRowSelectorPane.Size = new System.Drawing.Size(144, 16);
			this.winCheckBoxRowSelectorPane.TabIndex = 3;
			this.winCheckBoxRowSelectorPane.Text = "Row Selector Pane";
			this.winCheckBoxRowSelectorPane.CheckedChanged += new System.EventHandler(this.winCheckBoxRowSelectorPane_CheckedChanged);
			// 
			// winCheckBoxTextRow
			// 
			this.winCheckBoxTextRow.Checked = true;
			this.winCheckBoxTextRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxTextRow.Location = new System.Drawing.Point(11, 24);
			this.winCheckBoxTextRow.Name = "winCheckBoxTextRow";
			this.winCheckBoxTextRow.Size = new System.Drawing.Size(109, 16);
			this.winCheckBoxTextRow.TabIndex = 0;
			this.winCheckBoxTextRow.Text = "Text Row";
			this.winCheckBoxTextRow.CheckedChanged += new System.EventHandler(this.winCheckBoxTextRow_CheckedChanged);
			// 
			// winCheckBoxSpacerRow
			// 
			this.winCheckBoxSpacerRow.Checked = true;
			this.winCheckBoxSpacerRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxSpacerRow.Location = new System.Drawing.Point(11, 72);
			this.winCheckBoxSpacerRow.Name = "winCheckBoxSpacerRow";
			this.winCheckBoxSpacerRow.Size = new System.Drawing.Size(109, 16);
			this.winCheckBoxSpacerRow.TabIndex = 6;
			this.winCheckBoxSpacerRow.Text = "Spacer Row";
			this.winCheckBoxSpacerRow.CheckedChanged += new System.EventHandler(this.winCheckBoxSpacerRow_CheckedChanged);
			// 
			// winCheckBoxSummaryRow
			// 
			this.winCheckBoxSummaryRow.Checked = true;
			this.winCheckBoxSummaryRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxSummaryRow.Location = new System.Drawing.Point(11, 40);
			this.winCheckBoxSummaryRow.Name = "winCheckBoxSummaryRow";
			this.winCheckBoxSummaryRow.Size = new System.Drawing.Size(109, 16);
			this.winCheckBoxSummaryRow.TabIndex = 2;
			this.winCheckBoxSummaryRow.Text = "Summary Row";
			this.winCheckBoxSummaryRow.CheckedChanged += new System.EventHandler(this.winCheckBoxSummaryRow_CheckedChanged);
			// 
			// winCheckBoxInsertionRow
			// 
			this.winCheckBoxInsertionRow.Checked = true;
			this.winCheckBoxInsertionRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxInsertionRow.Location = new System.Drawing.Point(11, 56);
			this.winCheckBoxInsertionRow.Name = "winCheckBoxInsertionRow";
			this.winCheckBoxInsertionRow.Size = new System.Drawing.Size(109, 16);
			this.winCheckBoxInsertionRow.TabIndex = 4;
			this.winCheckBoxInsertionRow.Text = "Insertion Row";
			this.winCheckBoxInsertionRow.CheckedChanged += new System.EventHandler(this.winCheckBoxInsertionRow_CheckedChanged);
			// 
			// winCheckBoxFixedColumnSplitter
			// 
			this.winCheckBoxFixedColumnSplitter.Checked = true;
			this.winCheckBoxFixedColumnSplitter.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxFixedColumnSplitter.Location = new System.Drawing.Point(136, 56);
			this.winCheckBoxFixedColumnSplitter.Name = "winCheckBoxFixedColumnSplitter";
			this.winCheckBoxFixedColumnSplitter.Size = new System.Drawing.Size(144, 16);
			this.winCheckBoxFixedColumnSplitter.TabIndex = 5;
			this.winCheckBoxFixedColumnSplitter.Text = "Fixed Column Splitter";
			this.winCheckBoxFixedColumnSplitter.CheckedChanged += new System.EventHandler(this.winCheckBoxFixedColumnSplitter_CheckedChanged);
			// 
			// winCheckBoxGroupByRow
			// 
			this.winCheckBoxGroupByRow.Checked = true;
			this.winCheckBoxGroupByRow.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxGroupByRow.Location = new System.Drawing.Point(136, 24);
			this.winCheckBoxGroupByRow.Name = "winCheckBoxGroupByRow";
			this.winCheckBoxGroupByRow.Size = new System.Drawing.Size(144, 16);
			this.winCheckBoxGroupByRow.TabIndex = 1;
			this.winCheckBoxGroupByRow.Text = "GroupBy Row";
			this.winCheckBoxGroupByRow.CheckedChanged += new System.EventHandler(this.winCheckBoxGroupByRow_CheckedChanged);
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.gridControl1});
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point(0, 104);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size(800, 496);
			this.gridContainer.TabIndex = 0;
			// 
			// xceedGroupBox1
			// 
			this.xceedGroupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.label1,
																						 this.winCheckBoxGroupMargin,
																						 this.winCheckBoxGroupManagerRows});
			this.xceedGroupBox1.Location = new System.Drawing.Point(488, 0);
			this.xceedGroupBox1.Name = "xceedGroupBox1";
			this.xceedGroupBox1.Size = new System.Drawing.Size(208, 96);
			this.xceedGroupBox1.TabIndex = 2;
			this.xceedGroupBox1.TabStop = false;
			this.xceedGroupBox1.Text = "Show/hide group elements";
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.label1.Location = new System.Drawing.Point(8, 72);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 16);
			this.label1.TabIndex = 8;
			this.label1.Text = "( Create a group first )";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// winCheckBoxGroupMargin
			// 
			this.winCheckBoxGroupMargin.Checked = true;
			this.winCheckBoxGroupMargin.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxGroupMargin.Location = new System.Drawing.Point(11, 40);
			this.winCheckBoxGroupMargin.Name = "winCheckBoxGroupMargin";
			this.winCheckBoxGroupMargin.Size = new System.Drawing.Size(136, 16);
			this.winCheckBoxGroupMargin.TabIndex = 1;
			this.winCheckBoxGroupMargin.Text = "Group Margin";
			this.winCheckBoxGroupMargin.CheckedChanged += new System.EventHandler(this.winCheckBoxGroupMargin_CheckedChanged);
			// 
			// winCheckBoxGroupManagerRows
			// 
			this.winCheckBoxGroupManagerRows.Checked = true;
			this.winCheckBoxGroupManagerRows.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxGroupManagerRows.Location = new System.Drawing.Point(11, 24);
			this.winCheckBoxGroupManagerRows.Name = "winCheckBoxGroupManagerRows";
			this.winCheckBoxGroupManagerRows.Size = new System.Drawing.Size(136, 16);
			this.winCheckBoxGroupManagerRows.TabIndex = 0;
			this.winCheckBoxGroupManagerRows.Text = "Group Manager Row";
			this.winCheckBoxGroupManagerRows.CheckedChanged += new System.EventHandler(this.winCheckBoxGroupManagerRows_CheckedChanged);
			// 
			// SolidFoundation
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gridContainer,
																		  this.optionsContainer});
			this.Name = "SolidFoundation";
			this.Size = new System.Drawing.Size(800, 600);
			this.Load += new System.EventHandler(this.SolidFoundation_Load);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.summaryRow1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).EndInit();
			this.optionsContainer.ResumeLayout(false);
			this.groupBoxUIStyle.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle.DropDownControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle)).EndInit();
			this.winComboBoxUIStyle.ResumeLayout(false);
			this.groupBoxGridElements.ResumeLayout(false);
			this.gridContainer.ResumeLayout(false);
			this.xceedGroupBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// This runs once when the control loads. The order matters: the style items come first,
		/// then the grid columns, then the style handler, so the first style application has
		/// columns to align and resize.
		/// </summary>
		private void SolidFoundation_Load(object sender, System.EventArgs e)
		{
			// Each string must match a case label in winComboBoxUIStyle_SelectedValueChanged
			// exactly, or selecting it falls through to the default branch and changes nothing.
			this.winComboBoxUIStyle.Items.Add( "System" );
			this.winComboBoxUIStyle.Items.Add( "Windows Classic" );
			this.winComboBoxUIStyle.Items.Add( "Windows XP" );
			this.winComboBoxUIStyle.Items.Add( "Windows XP Blue" );
			this.winComboBoxUIStyle.Items.Add( "Windows XP Olive Green" );
			this.winComboBoxUIStyle.Items.Add( "Windows XP Silver" );
			this.winComboBoxUIStyle.Items.Add( "Custom" );
			this.winComboBoxUIStyle.Items.Add( "Vista Aero" );
			this.winComboBoxUIStyle.Items.Add( "Office 2007 Blue" );
			this.winComboBoxUIStyle.Items.Add( "Office 2007 Silver" );

			// The columns must exist before any style is applied, because every style branch looks
			// up Columns["CategoryID"] and Columns["SupplierID"] by name.
			this.InitializeGridControl();

			// Set the default UI style.
			winComboBoxUIStyle.ValueMember = "Column1";
			// The handler is attached before SelectedValue is set, so the assignment below fires
			// it once and applies the "Custom" style as the starting look.
			winComboBoxUIStyle.SelectedValueChanged += new EventHandler( this.winComboBoxUIStyle_SelectedValueChanged );
			winComboBoxUIStyle.SelectedValue = "Custom";
		}

		/// <summary>
		/// All column and row setup happens between BeginInit and EndInit, so the grid applies the
		/// changes together.
		/// </summary>
		private void InitializeGridControl()
		{
			this.gridControl1.BeginInit();

			this.gridControl1.SingleClickEdit = true;
			// This is the only place the handler is subscribed; it scrolls each newly inserted row
			// into view.
			this.insertionRow1.RowInserted += new RowInsertedEventHandler( this.insertionRow1_RowInserted );
			// AllContent together with FitHeightToEditors lets data rows grow to fit their content
			// and editors instead of keeping a fixed height.
			this.dataRowTemplate1.AutoHeightMode = AutoHeightMode.AllContent;
			this.dataRowTemplate1.FitHeightToEditors = true;

			// We do not want to automatically create the columns with the data binding since we
			// don't want all the columns.
			this.gridControl1.AutoCreateColumns = false;
			// AutoCreateColumns is false, so only these five columns appear. They are added before
			// SetDataBinding so that binding fills them by field name.
			this.gridControl1.Columns.Add( new DataBoundColumn( "ProductName" ) );
			this.gridControl1.Columns.Add( new DataBoundColumn( "CategoryID" ) );
			this.gridControl1.Columns.Add( new DataBoundColumn( "SupplierID" ) );
			this.gridControl1.Columns.Add( new DataBoundColumn( "UnitPrice" ) );
			this.gridControl1.Columns.Add( new DataBoundColumn( "Discontinued" ) );
			this.gridControl1.SetDataBinding( m_northWindDataSet, "Products" );
			// Making ProductName fixed keeps it on the left of the fixed column splitter that the
			// splitter checkbox shows or hides.
			this.gridControl1.Columns[ "ProductName" ].Fixed = true;

			// Becomes a combobox of product categories - specifies a different source of data for the cell viewer and editor.
			this.gridControl1.Columns[ "CategoryID" ].Title = "Category";
			// The viewer stores CategoryID but displays the matching CategoryName taken from the
			// Categories table in the same DataSet.
			this.gridControl1.Columns[ "CategoryID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
			// The editor is a separate instance built with the same lookup arguments; it is kept
			// in a field so its drop-down grid can be restyled later.
			this.m_categoryEditor = new ComboBoxEditor( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
			this.m_categoryEditor.TemplateControl.DropDownSize = new Size( 100, 150 );
			this.gridControl1.Columns[ "CategoryID" ].CellEditorManager = this.m_categoryEditor;


			// Becomes a combobox of suppliers - specifies a different source of data for the cell viewer and editor.
			this.gridControl1.Columns[ "SupplierID" ].Title = "Supplier";
			// The supplier column follows the same pattern: SupplierID is stored and CompanyName
			// from the Suppliers table is shown.
			this.gridControl1.Columns[ "SupplierID" ].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
			this.m_supplierEditor = new ComboBoxEditor( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
			this.m_supplierEditor.TemplateControl.DropDownSize = new Size( 250, 250 );
			this.gridControl1.Columns[ "SupplierID" ].CellEditorManager = this.m_supplierEditor;

			// Price will be formatted as a currency.
			this.gridControl1.Columns[ "UnitPrice" ].FormatSpecifier = "c";

			// The %MIN%, %AVG% and %MAX% tokens are evaluated over UnitPrice across the bound
			// rows, and each result is formatted as currency with "c".
			this.summaryRow1.TextFormat = "Cheapest price: %MIN:UnitPrice format=c% - Average product price: %AVG:UnitPrice format=c%. - Highest price %MAX:UnitPrice format=c%";
			// Summary and text rows are display-only, so CanBeCurrent is false to keep the cursor
			// on data rows.
			this.summaryRow1.CanBeCurrent = false;

			this.textRow1.Text = "Xceed Grid for .NET.  A solid foundation for all your data presentation needs.";
			this.textRow1.Indented = false;
			this.textRow1.CanBeCurrent = false;

			// The spacer row is added after the designer's rows, which puts it last in
			// FixedHeaderRows, below the insertion row and just above the data.
			this.m_spacerRow = new SpacerRow();
			this.m_spacerRow.Height = 4;
			this.gridControl1.FixedHeaderRows.Add( this.m_spacerRow );

			this.gridControl1.EndInit();
		}

		/// <summary>
		/// Every column is sized to fit its content. Combo box columns get extra room for the
		/// drop-down button, which is taken to be one scroll bar wide, plus 2 for borders. For
		/// example, a fitted width of 120 with a 17-pixel scroll bar gives 139.
		/// </summary>
		private void AdjustColumnWidth()
		{
			foreach ( Column column in this.gridControl1.Columns )
			{
				if ( column.CellEditorManager is ComboBoxEditor )
				{
					// Scroll bar width = Dropdown button, 2 = Borders
					column.Width = column.GetFittedWidth() + SystemInformation.VerticalScrollBarWidth + 2;
				}
				else
				{
					column.Width = column.GetFittedWidth();
				}
			}
		}

		/// <summary>
		/// Raised after the insertion row commits a row, so the new row may land outside the
		/// viewport; BringIntoView scrolls it into sight.
		/// </summary>
		private void insertionRow1_RowInserted( object sender, RowInsertedEventArgs e )
		{
			e.DataRow.BringIntoView();
		}

		private void winCheckBoxInsertionRow_CheckedChanged( object sender, System.EventArgs e )
		{
			// A pending insertion edit is cancelled before the row is hidden, so no half-entered
			// row stays in edit mode while it is invisible.
			if ( this.insertionRow1.IsBeingEdited )
				this.insertionRow1.CancelEdit();

			this.insertionRow1.Visible = this.winCheckBoxInsertionRow.Checked;
		}

		private void winCheckBoxGroupByRow_CheckedChanged( object sender, System.EventArgs e )
		{
			this.groupByRow1.Visible = this.winCheckBoxGroupByRow.Checked;
		}

		private void winCheckBoxGroupManagerRows_CheckedChanged( object sender, System.EventArgs e )
		{
			// The first header row of a group is treated as its group manager row. The flag is
			// applied in three places: the template the GroupByRow uses for new groups, the grid's
			// group templates, and every group that already exists.
			bool visible = this.winCheckBoxGroupManagerRows.Checked;
			this.groupByRow1.GroupTemplate.HeaderRows[ 0 ].Visible = visible;

			foreach ( Group template in this.gridControl1.GroupTemplates )
			{
				template.HeaderRows[ 0 ].Visible = visible;
			}

			this.ShowHideGroupManagerRows( this.gridControl1.Groups, visible );

			// Only scroll the cursor into view if a header was just shown.
			if ( visible && this.gridControl1.FirstVisibleRow == this.gridControl1.GetSortedDataRows( true )[ 0 ] )
				this.gridControl1.Scroll( ScrollDirection.CursorIntoView );
		}

		/// <summary>
		/// Walks the group tree depth first and sets the first header row of each group. The
		/// recursion stops at groups that have no child groups.
		/// </summary>
		private void ShowHideGroupManagerRows( ReadOnlyGroupList groups, bool visible )
		{
			foreach ( Group group in groups )
			{
				group.HeaderRows[ 0 ].Visible = visible;

				if ( group.Groups.Count > 0 )
				{
					this.ShowHideGroupManagerRows( group.Groups, visible );
				}
			}
		}

		private void winCheckBoxGroupMargin_CheckedChanged( object sender, System.EventArgs e )
		{
			// ResetWidth restores the default side-margin width, while setting Width to 0 hides
			// the margin. The change goes to the GroupByRow template and the grid templates first,
			// so groups created later follow the checkbox too.
			bool visible = this.winCheckBoxGroupMargin.Checked;

			if ( visible )
			{
				// Propagate display change to template and use same width as default for all groups
				// (that don't already have a different size).
				this.groupByRow1.GroupTemplate.SideMargin.ResetWidth();

				foreach ( Group group in this.gridControl1.GroupTemplates )
				{
					group.SideMargin.ResetWidth();
				}
			}
			else
			{
				// Propagate display change to template and remove margin for all groups
				// (that don't already have a different size).
				this.groupByRow1.GroupTemplate.SideMargin.Width = 0;

				foreach ( Group group in this.gridControl1.GroupTemplates )
				{
					group.SideMargin.Width = 0;
				}
			}

			// After the templates are updated, the groups that already exist are changed
			// recursively.
			this.ShowHideGroupMargin( this.gridControl1.Groups, visible );
		}

		/// <summary>
		/// Walks the group tree depth first. Each group gets either its default margin width back
		/// or a width of 0, and the recursion descends only where child groups exist.
		/// </summary>
		private void ShowHideGroupMargin( ReadOnlyGroupList groups, bool visible )
		{
			foreach ( Group group in groups )
			{

				if ( visible )
				{
					// Use same width as default for all groups
					// (that don't already have a different size).
					group.SideMargin.ResetWidth();
				}
				else
				{
					// Remove margin for all groups
					// (that don't already have a different size).
					group.SideMargin.Width = 0;
				}

				if ( group.Groups.Count > 0 )
				{
					this.ShowHideGroupMargin( group.Groups, visible );
				}
			}
		}

		private void winCheckBoxSummaryRow_CheckedChanged( object sender, System.EventArgs e )
		{
			// The summary row was added to FixedFooterRows, so hiding it removes the footer line.
			this.summaryRow1.Visible = this.winCheckBoxSummaryRow.Checked;
		}

		private void winCheckBoxTextRow_CheckedChanged( object sender, System.EventArgs e )
		{
			// Hides or shows the caption row at the top of the fixed headers.
			this.textRow1.Visible = this.winCheckBoxTextRow.Checked;
		}

		private void winCheckBoxSpacerRow_CheckedChanged( object sender, System.EventArgs e )
		{
			// m_spacerRow is only set in InitializeGridControl, so this handler needs Load to have
			// run.
			this.m_spacerRow.Visible = this.winCheckBoxSpacerRow.Checked;
		}

		private void winCheckBoxFixedColumnSplitter_CheckedChanged( object sender, System.EventArgs e )
		{
			// Hiding the splitter does not unfix ProductName; it only hides the splitter itself.
			this.gridControl1.FixedColumnSplitter.Visible = this.winCheckBoxFixedColumnSplitter.Checked;
		}

		private void winCheckBoxRowSelectorPane_CheckedChanged( object sender, System.EventArgs e )
		{
			// Shows or hides the row selector pane along the left edge of the grid.
			this.gridControl1.RowSelectorPane.Visible = this.winCheckBoxRowSelectorPane.Checked;
		}

		private void winCheckBoxColumnManagerRow_CheckedChanged( object sender, System.EventArgs e )
		{
			// Hides or shows the column headers row.
			this.columnManagerRow1.Visible = this.winCheckBoxColumnManagerRow.Checked;
		}

		/// <summary>
		/// A value that is not a string becomes null, and a null string matches no case, so it
		/// reaches the default branch and nothing changes. Most branches set the container style,
		/// reapply a grid style sheet, realign the two lookup columns and refit the widths.
		/// </summary>
		private void winComboBoxUIStyle_SelectedValueChanged( object sender, System.EventArgs e )
		{
			string uiStyle = this.winComboBoxUIStyle.SelectedValue as string;

			switch ( uiStyle )
			{
				case "System":
					// The options container copies the style from the grid container so both
					// panels match.
					this.gridContainer.UIStyle = UIStyle.System;
					this.optionsContainer.UIStyle = this.gridContainer.UIStyle;
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					// Widths are refit after the style sheet is applied, because the new style can
					// change how wide the content measures.
					this.AdjustColumnWidth();

					// The drop-down grids of both editors are restyled separately, because the
					// main grid's style sheet does not reach them.
					this.m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					this.m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					break;
				case "Windows Classic":
					this.gridContainer.UIStyle = UIStyle.WindowsClassic;
					this.optionsContainer.UIStyle = this.gridContainer.UIStyle;
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();

					this.m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					this.m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					break;
				case "Windows XP":
					this.gridContainer.UIStyle = UIStyle.WindowsXP;
					this.optionsContainer.UIStyle = this.gridContainer.UIStyle;
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();

					this.m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					this.m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					break;
				case "Windows XP Blue":
					// The theme assembly is loaded from the application startup folder. If the
					// file cannot be loaded, Assembly.LoadFrom throws and the exception leaves
					// this handler.
					this.gridContainer.ResourceAssembly = Assembly.LoadFrom( System.IO.Path.Combine( Application.StartupPath, "Xceed.UI.WindowsXP.Blue.DLL" ) );
					this.gridContainer.UIStyle = UIStyle.ResourceAssembly;

					// The options container is given the same assembly before its UIStyle is
					// switched to ResourceAssembly.
					this.optionsContainer.ResourceAssembly = this.gridContainer.ResourceAssembly;
					this.optionsContainer.UIStyle = this.gridContainer.UIStyle;
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();

					this.m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					this.m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					break;
				case "Windows XP Olive Green":
					// Same steps as the Blue theme, using a different assembly file.
					this.gridContainer.ResourceAssembly = Assembly.LoadFrom( System.IO.Path.Combine( Application.StartupPath, "Xceed.UI.WindowsXP.OliveGreen.DLL" ) );
					this.gridContainer.UIStyle = UIStyle.ResourceAssembly;

					this.optionsContainer.ResourceAssembly = this.gridContainer.ResourceAssembly;
					this.optionsContainer.UIStyle = this.gridContainer.UIStyle;
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();

					this.m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					this.m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					break;
				case "Windows XP Silver":
					// Same steps as the Blue theme, using a different assembly file.
					this.gridContainer.ResourceAssembly = Assembly.LoadFrom( System.IO.Path.Combine( Application.StartupPath, "Xceed.UI.WindowsXP.Silver.DLL" ) );
					this.gridContainer.UIStyle = UIStyle.ResourceAssembly;

					this.optionsContainer.ResourceAssembly = this.gridContainer.ResourceAssembly;
					this.optionsContainer.UIStyle = this.gridContainer.UIStyle;
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();

					this.m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					this.m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
					break;
				// Both containers are reset to their own default style, and then the static
				// helpers on XceedGridContainer style the grid and both editor combo boxes.
				case "Custom":
					this.optionsContainer.ResetUIStyle();
					this.gridContainer.ResetUIStyle();

					XceedGridContainer.SetGridStyle( this.gridControl1 );
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();

					XceedGridContainer.SetWinComboBoxStyle( m_categoryEditor.TemplateControl );
					XceedGridContainer.SetWinComboBoxStyle( m_supplierEditor.TemplateControl );

					break;
				// The default style sheet is applied first to clear earlier styling, and
				// ApplyCustomGradient then layers the gradients on top. That method also restyles
				// the editors' drop-down grids itself.
				case "Vista Aero":
					this.optionsContainer.ResetUIStyle();
					this.gridContainer.ResetUIStyle();

					// Set the basic StyleSheet.
					this.gridControl1.ApplyStyleSheet( StyleSheet.Default );

					this.ApplyCustomGradient();

					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();
					break;
				case "Office 2007 Blue":
					this.optionsContainer.ResetUIStyle();
					this.gridContainer.ResetUIStyle();
					// Only the main grid gets the Office style sheet; the editors' drop-down grids
					// are left as they were.
					this.gridControl1.ApplyStyleSheet( StyleSheet.Office2007Blue );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();
					break;
				case "Office 2007 Silver":
					this.optionsContainer.ResetUIStyle();
					this.gridContainer.ResetUIStyle();
					// The "Office 2007 Silver" item uses the Office2007Gray style sheet; as in the
					// Blue branch, the drop-down grids are not restyled here.
					this.gridControl1.ApplyStyleSheet( StyleSheet.Office2007Gray );
					this.gridControl1.BorderStyle = BorderStyle.None;
					this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;
					this.AdjustColumnWidth();
					break;
				default:
					break;
			}

		}

		/// <summary>
		/// Builds gradient maps and hot-tracking styles, then assigns them to the selection, the
		/// headers, the row selectors, the group-by row and the data row template. The grid is
		/// rebound afterward so the existing rows pick up the new template.
		/// </summary>
		private void ApplyCustomGradient()
		{
			// Clear overrides to let this new StyleSheet take effect
			this.gridControl1.OverrideUIStyle = true;

			// Create all the gradients.
			GradientMap gridGradientMap = new GradientMap();
			gridGradientMap.GradientStops.Add( new GradientStop( 0, Color.FromArgb( 241, 248, 253 ) ) );
			gridGradientMap.GradientStops.Add( new GradientStop( 1, Color.FromArgb( 213, 239, 252 ) ) );

			GradientMap inactiveSelectionGradientMap = new GradientMap();
			inactiveSelectionGradientMap.GradientStops.Add( new GradientStop( 0, Color.FromArgb( 248, 248, 248 ) ) );
			inactiveSelectionGradientMap.GradientStops.Add( new GradientStop( 1, Color.FromArgb( 229, 229, 229 ) ) );

			StatelessVisualGridElementStyle headerHotVisualStyle = new StatelessVisualGridElementStyle();

			GradientMap cellHeaderHotGradientMap = new GradientMap();
			cellHeaderHotGradientMap.GradientStops.Add( new GradientStop( 0, Color.FromArgb( 170, 227, 247, 255 ) ) );
			// Two stops share the offset 0.4375, which makes a hard edge between the two colors
			// instead of a blend.
			cellHeaderHotGradientMap.GradientStops.Add( new GradientStop( 0.4375, Color.FromArgb( 170, 227, 247, 255 ) ) );
			cellHeaderHotGradientMap.GradientStops.Add( new GradientStop( 0.4375, Color.FromArgb( 170, 187, 235, 254 ) ) );
			cellHeaderHotGradientMap.GradientStops.Add( new GradientStop( 1, Color.FromArgb( 170, 187, 235, 254 ) ) );

			headerHotVisualStyle.GradientMap = cellHeaderHotGradientMap;
			headerHotVisualStyle.OverrideUIStyle = true;

			GradientMap headerGradientMap = new GradientMap();
			headerGradientMap.GradientStops.Add( new GradientStop( 0, Color.White ) );
			headerGradientMap.GradientStops.Add( new GradientStop( 0.4375, Color.White ) );
			headerGradientMap.GradientStops.Add( new GradientStop( 0.4375, Color.FromArgb( 255, 245, 246, 248 ) ) );
			headerGradientMap.GradientStops.Add( new GradientStop( 1, Color.FromArgb( 255, 245, 246, 248 ) ) );

			// The header map is cloned before its mode is changed to horizontal, so the column
			// manager cells keep the original map for their vertical gradient.
			GradientMap headerGradienMapH = (GradientMap)headerGradientMap.Clone();
			headerGradienMapH.GradientMode = GradientMode.Horizontal;

			StatelessVisualGridElementStyle headerSelectorHotVisualStyle = new StatelessVisualGridElementStyle();

			// A clone is used here for the same reason: the horizontal row-selector hot style must
			// not change the vertical hot style used on header cells.
			GradientMap headerSelectorHotGradientMap = (GradientMap)cellHeaderHotGradientMap.Clone();
			headerSelectorHotGradientMap.GradientMode = GradientMode.Horizontal;

			headerSelectorHotVisualStyle.GradientMap = headerSelectorHotGradientMap;
			headerSelectorHotVisualStyle.OverrideUIStyle = true;

			GradientMap border3dTranslucent = new GradientMap();
			border3dTranslucent.GradientStops.Add( new GradientStop( 0, Color.FromArgb( 120, Color.White ) ) );
			border3dTranslucent.GradientStops.Add( new GradientStop( 1, Color.FromArgb( 220, Color.LightBlue ) ) );

			StatelessVisualGridElementStyle gridGroupByRowHotVisualStyle = new StatelessVisualGridElementStyle();
			gridGroupByRowHotVisualStyle.BackColor = Color.Transparent;
			gridGroupByRowHotVisualStyle.GradientMap = border3dTranslucent;

			GradientMap groupHeaderGradientMap = new GradientMap();
			groupHeaderGradientMap.GradientStops.Add( new GradientStop( 0, Color.FromArgb( 255, 136, 180, 192 ) ) );
			// Again two stops share an offset, 0.45, which makes a hard edge in the group-by row
			// gradient.
			groupHeaderGradientMap.GradientStops.Add( new GradientStop( 0.45, Color.FromArgb( 255, 71, 139, 158 ) ) );
			groupHeaderGradientMap.GradientStops.Add( new GradientStop( 0.45, Color.FromArgb( 255, 19, 97, 119 ) ) );
			groupHeaderGradientMap.GradientStops.Add( new GradientStop( 0.8, Color.FromArgb( 255, 46, 115, 135 ) ) );
			groupHeaderGradientMap.GradientStops.Add( new GradientStop( 1, Color.FromArgb( 255, 83, 159, 171 ) ) );

			// StyleSheet 3D
			this.gridControl1.ClipCurrentCellSelection = false;
			// ClipCurrentCellSelection is set false and the focus rectangle is hidden, so selected
			// rows show only the gradient.
			this.gridControl1.ShowFocusRectangle = false;

			this.gridControl1.SelectionVisualStyle.BackColor = Color.White;
			this.gridControl1.SelectionVisualStyle.ForeColor = Color.Black;
			this.gridControl1.SelectionVisualStyle.GradientMap = gridGradientMap;

			this.gridControl1.InactiveSelectionVisualStyle.BackColor = Color.White;
			this.gridControl1.InactiveSelectionVisualStyle.ForeColor = Color.Black;
			this.gridControl1.InactiveSelectionVisualStyle.GradientMap = inactiveSelectionGradientMap;

			this.columnManagerRow1.RowSelector.GradientMap = headerGradienMapH;
			this.columnManagerRow1.RowSelector.HotVisualStyle = headerSelectorHotVisualStyle;

			this.insertionRow1.RowSelector.GradientMap = headerGradienMapH;
			this.insertionRow1.RowSelector.HotVisualStyle = headerSelectorHotVisualStyle;

			// The style is applied to each cell of the column manager row so that every header
			// cell gets the gradient and the hot style.
			foreach ( Cell cell in this.columnManagerRow1.Cells )
			{
				cell.GradientMap = headerGradientMap;
				cell.HotVisualStyle = headerHotVisualStyle;
			}

			this.textRow1.HotVisualStyle = gridGroupByRowHotVisualStyle;
			this.insertionRow1.HotVisualStyle = gridGroupByRowHotVisualStyle;
			// Data rows are made from the template, so styling the template affects only rows
			// created after this point; the rebind below recreates them.
			this.dataRowTemplate1.HotVisualStyle = gridGroupByRowHotVisualStyle;

			this.dataRowTemplate1.RowSelector.GradientMap = headerGradienMapH;
			this.dataRowTemplate1.RowSelector.HotVisualStyle = headerSelectorHotVisualStyle;

			this.groupByRow1.GradientMap = groupHeaderGradientMap;
			this.groupByRow1.ForeColor = Color.White;

			// Force all*Rows and cells to update.
			this.gridControl1.BeginInit();
			// Rebinding inside BeginInit and EndInit rebuilds the rows from the updated template
			// so the new styles appear on rows that already exist.
			this.gridControl1.SetDataBinding( m_northWindDataSet, "Products" );
			this.gridControl1.EndInit();

			// Change ComboBox dropdown
			GridControl gridControl;

			// Each drop-down grid is first reset to the default style sheet and then given the
			// main grid's selection style object, so its list highlights the same way as the grid.
			gridControl = this.m_categoryEditor.TemplateControl.DropDownControl;
			gridControl.ApplyStyleSheet( StyleSheet.Default );
			gridControl.OverrideUIStyle = true;
			gridControl.SelectionVisualStyle = this.gridControl1.SelectionVisualStyle;
			gridControl.InactiveSelectionVisualStyle = this.gridControl1.SelectionVisualStyle;

			gridControl = this.m_supplierEditor.TemplateControl.DropDownControl;
			gridControl.ApplyStyleSheet( StyleSheet.Default );
			gridControl.OverrideUIStyle = true;
			gridControl.SelectionVisualStyle = this.gridControl1.SelectionVisualStyle;
			gridControl.InactiveSelectionVisualStyle = this.gridControl1.SelectionVisualStyle;
		}
		#endregion
	}
}
