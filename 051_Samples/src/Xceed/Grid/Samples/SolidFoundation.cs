/*
 * Builds a demo screen that shows the Products table of a Northwind DataSet in a grid, with an
 * options panel of check boxes and a style combo box above it. A constructor first obtains the
 * data set, either from DataProvider or from the caller, and then builds the designer controls. On
 * Load, the combo list is filled, the grid's five columns are created, bound and given foreign-key
 * viewers and editors, and only then is the style handler subscribed and "Custom" selected, so
 * every style pass finds the columns and editors already in place. The check box handlers turn
 * fixed rows and panes on or off. The group handlers apply each change to the GroupByRow's
 * template, to the grid's group templates and to every group that already exists. The style
 * handler sets the two containers' UI style, the grid's stylesheet, the alignment of the lookup
 * columns and the column widths.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Xceed.UI;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.Grid.Samples.SampleData;
using Xceed.Grid.Viewers;

using WindowsXP = Xceed.UI.WindowsXP;

namespace Xceed.Grid.Samples
{
   public partial class SolidFoundation : UserControl
   {
      /// <summary>
      /// Hosts gridControl1, and it is the container whose UIStyle and ResourceAssembly the style
      /// handler sets; optionsContainer then copies its values or is reset alongside it.
      /// </summary>
      private XceedGridContainer gridContainer;
      private XceedOptionsContainer optionsContainer;
      private GridControl gridControl1;
      private ColumnManagerRow columnManagerRow1;
      private DataRow dataRowTemplate1;
      private GroupByRow groupByRow1;
      private InsertionRow insertionRow1;
      private SummaryRow summaryRow1;
      private TextRow textRow1;
      private WinCheckBox winCheckBoxTextRow;
      private WinCheckBox winCheckBoxGroupByRow;
      private WinCheckBox winCheckBoxInsertionRow;
      private WinCheckBox winCheckBoxSummaryRow;
      private WinCheckBox winCheckBoxGroupManagerRows;
      private WinCheckBox winCheckBoxSpacerRow;
      private WinCheckBox winCheckBoxFixedColumnSplitter;
      private WinButton dropDownButton1;
      private WinComboBox winComboBoxUIStyle;
      private XceedGroupBox groupBoxUIStyle;
      private XceedGroupBox groupBoxGridElements;
      private XceedGroupBox xceedGroupBox1;
      private WinCheckBox winCheckBoxGroupMargin;
      private Label label1;
      private WinCheckBox winCheckBoxRowSelectorPane;
      private WinCheckBox winCheckBoxColumnManagerRow;
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      /// <summary>
      /// Shared by the grid binding and by both lookup viewers and editors, so it must be set
      /// before Load runs InitializeGridControl.
      /// </summary>
      private DataSet m_northWindDataSet;
      /// <summary>
      /// Built in code rather than by the designer and added to FixedHeaderRows after the four
      /// designer header rows; kept as a field so its check box can toggle it.
      /// </summary>
      private SpacerRow m_spacerRow;
      /// <summary>
      /// Kept as fields so the style handler can restyle each editor's dropdown template after the
      /// grid has been set up.
      /// </summary>
      private ComboBoxEditor m_categoryEditor;
      private ComboBoxEditor m_supplierEditor;

      /// <summary>
      /// Default constructor that loads its own data before building any controls.
      /// </summary>
      public SolidFoundation()
      {
         try
         {
             // If loading fails, the user is told and the exception is rethrown, so no control is
             // ever built without data.
             m_northWindDataSet = DataProvider.GetNorthwindDataSet();
         }
         catch
         {
             MessageBox.Show("An error occured loading the demo." + 
                 "Try downloading the demo package again or contact Xceed's Technical Support.");
             throw;
         }

         //
         // Required for  Windows Form designer support
         //
         InitializeComponent();
      }


      /// <summary>
      /// Lets a caller share an existing data set; it is not checked here, so a null value would
      /// only surface when Load binds the grid.
      /// </summary>
      public SolidFoundation( DataSet northWindDataSet)
      {
          m_northWindDataSet = northWindDataSet;
          InitializeComponent();
      }

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
         // Owned components are disposed only on explicit disposal, not on the finalizer path.
         if( disposing )
         {
            if( components != null )
               components.Dispose();

         }
         base.Dispose( disposing );
      }

      #region Component Designer generated code
      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.gridControl1 = new Xceed.Grid.GridControl();
          this.dataRowTemplate1 = new Xceed.Grid.DataRow();
          this.summaryRow1 = new Xceed.Grid.SummaryRow();
          this.textRow1 = new Xceed.Grid.TextRow();
          this.groupByRow1 = new Xceed.Grid.GroupByRow();
          this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
          this.insertionRow1 = new Xceed.Grid.InsertionRow();
          this.optionsContainer = new Xceed.Grid.XceedOptionsContainer();
          this.xceedGroupBox1 = new Xceed.Grid.XceedGroupBox();
          this.label1 = new System.Windows.Forms.Label();
          this.winCheckBoxGroupMargin = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxGroupManagerRows = new Xceed.Editors.WinCheckBox();
          this.groupBoxUIStyle = new Xceed.Grid.XceedGroupBox();
          this.winComboBoxUIStyle = new Xceed.Editors.WinComboBox();
          this.dropDownButton1 = new Xceed.Editors.WinButton();
          this.groupBoxGridElements = new Xceed.Grid.XceedGroupBox();
          this.winCheckBoxRowSelectorPane = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxTextRow = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxSpacerRow = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxSummaryRow = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxInsertionRow = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxFixedColumnSplitter = new Xceed.Editors.WinCheckBox();
          this.winCheckBoxGroupByRow = new Xceed.Editors.WinCheckBox();
          this.gridContainer = new Xceed.Grid.XceedGridContainer();
          this.winCheckBoxColumnManagerRow = new Xceed.Editors.WinCheckBox();
          ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.summaryRow1)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).BeginInit();
          this.optionsContainer.SuspendLayout();
          this.xceedGroupBox1.SuspendLayout();
          this.groupBoxUIStyle.SuspendLayout();
          ((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle.DropDownControl)).BeginInit();
          this.winComboBoxUIStyle.SuspendLayout();
          this.groupBoxGridElements.SuspendLayout();
          this.gridContainer.SuspendLayout();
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
          // xceedGroupBox1
          // 
          this.xceedGroupBox1.Controls.Add(this.label1);
          this.xceedGroupBox1.Controls.Add(this.winCheckBoxGroupMargin);
          this.xceedGroupBox1.Controls.Add(this.winCheckBoxGroupManagerRows);
          this.xceedGroupBox1.Location = new System.Drawing.Point(488, 0);
          this.xceedGroupBox1.Name = "xceedGroupBox1";
          this.xceedGroupBox1.Size = new System.Drawing.Size(208, 96);
          this.xceedGroupBox1.TabIndex = 2;
          this.xceedGroupBox1.TabStop = false;
          this.xceedGroupBox1.Text = "Show/hide group elements";
          // 
          // label1
          // 
          this.label1.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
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
          // groupBoxUIStyle
          // 
          this.groupBoxUIStyle.Controls.Add(this.winComboBoxUIStyle);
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
          this.winComboBoxUIStyle.Controls.Add(this.winComboBoxUIStyle.TextBoxArea);
          this.winComboBoxUIStyle.Controls.Add(this.dropDownButton1);
          // 
          // winComboBoxUIStyle.DropDownControl
          // 
          this.winComboBoxUIStyle.DropDownControl.TabIndex = 0;
          this.winComboBoxUIStyle.DropDownButton = this.dropDownButton1;
          this.winComboBoxUIStyle.Location = new System.Drawing.Point(11, 24);
          this.winComboBoxUIStyle.Name = "winComboBoxUIStyle";
          // 
          // winComboBoxUIStyle.TextBoxArea
          // 
          this.winComboBoxUIStyle.TextBoxArea.HideCaret = true;
          this.winComboBoxUIStyle.TextBoxArea.Name = "";
          this.winComboBoxUIStyle.TextBoxArea.ReadOnly = true;
          this.winComboBoxUIStyle.TextBoxArea.SelectOnFocus = true;
          this.winComboBoxUIStyle.TextBoxArea.TabIndex = 0;
          this.winComboBoxUIStyle.Size = new System.Drawing.Size(165, 21);
          this.winComboBoxUIStyle.TabIndex = 0;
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
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxColumnManagerRow);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxRowSelectorPane);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxTextRow);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxSpacerRow);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxSummaryRow);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxInsertionRow);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxFixedColumnSplitter);
          this.groupBoxGridElements.Controls.Add(this.winCheckBoxGroupByRow);
          this.groupBoxGridElements.Location = new System.Drawing.Point(192, 0);
          this.groupBoxGridElements.Name = "groupBoxGridElements";
          this.groupBoxGridElements.Size = new System.Drawing.Size(288, 96);
          this.groupBoxGridElements.TabIndex = 1;
          this.groupBoxGridElements.TabStop = false;
          this.groupBoxGridElements.Text = "Show/hide grid elements";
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
          this.gridContainer.Controls.Add(this.gridControl1);
          this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
          this.gridContainer.Location = new System.Drawing.Point(0, 104);
          this.gridContainer.Name = "gridContainer";
          this.gridContainer.Size = new System.Drawing.Size(800, 496);
          this.gridContainer.TabIndex = 0;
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
          // SolidFoundation
          // 
          this.Controls.Add(this.gridContainer);
          this.Controls.Add(this.optionsContainer);
          this.Name = "SolidFoundation";
          this.Size = new System.Drawing.Size(800, 600);
          this.Load += new System.EventHandler(this.SolidFoundation_Load);
          ((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.summaryRow1)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).EndInit();
          this.optionsContainer.ResumeLayout(false);
          this.xceedGroupBox1.ResumeLayout(false);
          this.groupBoxUIStyle.ResumeLayout(false);
          ((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle.DropDownControl)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.winComboBoxUIStyle)).EndInit();
          this.winComboBoxUIStyle.ResumeLayout(false);
          this.groupBoxGridElements.ResumeLayout(false);
          this.gridContainer.ResumeLayout(false);
          this.ResumeLayout(false);

      }
      #endregion

      private void SolidFoundation_Load( object sender, EventArgs e )
      {
         // Populate the UI Style ComboBox
         winComboBoxUIStyle.Items.Add( new object[] { "System" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Windows Classic" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Windows XP" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Windows XP Blue" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Windows XP Olive Green" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Windows XP Silver" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Custom" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Vista Aero" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Office 2007 Blue" } );
         winComboBoxUIStyle.Items.Add( new object[] { "Office 2007 Silver" } );

         // Runs before the style handler is subscribed, because every style branch indexes the
         // "CategoryID" and "SupplierID" columns and some branches use the two editor fields.
         InitializeGridControl();

         // With "Column1" as the value member, SelectedValue is the item's string. The switch in
         // the style handler compares these exact strings and has no default branch, so an item
         // renamed here without its case label silently does nothing.
         winComboBoxUIStyle.ValueMember = "Column1";
         // Subscribed only after the grid is initialized, so no style pass can run against a grid
         // with no columns.
         winComboBoxUIStyle.SelectedValueChanged += new System.EventHandler( this.winComboBoxUIStyle_SelectedValueChanged );
         // Assigned after subscribing, so this selection runs the "Custom" branch once at startup.
         winComboBoxUIStyle.SelectedValue = "Custom" ;
      }

      private void InitializeGridControl()
      {
         // BeginInit/EndInit bracket the whole setup so that the grid takes the column, binding
         // and row changes as one batch.
         gridControl1.BeginInit();
         gridControl1.SingleClickEdit = true;
         // Each new row added through the insertion row is scrolled into view by the handler
         // below.
         insertionRow1.RowInserted += new RowInsertedEventHandler( this.insertionRow1_RowInserted );


         // Adjust the DataRowTemplate's column layout
         gridControl1.DataRowTemplate.AutoHeightMode = AutoHeightMode.VisibleAndInvisibleCells;
         // Together with the auto-height mode above, rows grow to fit their editors, whether the
         // cells are visible or not.
         gridControl1.DataRowTemplate.FitHeightToEditors = true;
         // Must be false before SetDataBinding, so that only the five columns added below are
         // shown and not one column per field of Products.
         gridControl1.AutoCreateColumns = false;

         // Populate the GridControl manually with the 'Products' table of the 'Northwind' database.
         gridControl1.Columns.Add( new Xceed.Grid.DataBoundColumn( "ProductName" ) );
         gridControl1.Columns.Add( new Xceed.Grid.DataBoundColumn( "CategoryID" ) );
         gridControl1.Columns.Add( new Xceed.Grid.DataBoundColumn( "SupplierID" ) );
         gridControl1.Columns.Add( new Xceed.Grid.DataBoundColumn( "UnitPrice" ) );
         gridControl1.Columns.Add( new Xceed.Grid.DataBoundColumn( "Discontinued" ) );

         // The field names of the columns above must exist in the "Products" table for the binding
         // to fill them.
         gridControl1.SetDataBinding( m_northWindDataSet, "Products" );

         // Fix the 'ProductName' column
         gridControl1.Columns[ "ProductName" ].Fixed = true;

         // Setup the 'Category' Column, which will be bound to the 'CategoryName' field of the 'Category' data table through a foreign key.
         gridControl1.Columns[ "CategoryID" ].Title = "Category";

         // Setup a 'ComboBoxViewer' to display the 'CategoryName' according to the 'CategoryID
         gridControl1.Columns[ "CategoryID" ].CellViewerManager = new ComboBoxViewer(
             m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%");

         // Setup a 'ComboBoxEditor' for editing. Set its dropdown window width to 100.
         m_categoryEditor = new ComboBoxEditor(
             m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%");
         // The category dropdown is 100 pixels wide and 150 high; the supplier dropdown below uses
         // 250 by 250 for the longer company names.
         m_categoryEditor.TemplateControl.DropDownSize = new Size(100, 150);

         // The viewer shows CategoryName for the stored CategoryID, while this editor lets the
         // user pick one; both read the same table, key and display field.
         gridControl1.Columns["CategoryID"].CellEditorManager = m_categoryEditor;

         // Setup the 'Supplier' Column, which will be bound to the 'CompanyName' field of the 'Supplier' data table through a foreign key.
         gridControl1.Columns[ "SupplierID" ].Title = "Supplier";

         // Setup a 'ComboBoxViewer' to display the 'CompanyName' according to the 'SupplierID
         gridControl1.Columns[ "SupplierID" ].CellViewerManager = new ComboBoxViewer(
             m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%");

         // Setup a 'ComboBoxEditor' for editing. Set its dropdown window width to 250.
         m_supplierEditor = new ComboBoxEditor(
             m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%");
         m_supplierEditor.TemplateControl.DropDownSize = new Size(250, 250);

         // Same pattern as the category column: the viewer and the editor both map SupplierID to
         // CompanyName through the "Suppliers" table.
         gridControl1.Columns["SupplierID"].CellEditorManager = m_supplierEditor;

         // Setup the 'Unit Price' Column.
         gridControl1.Columns[ "UnitPrice" ].FormatSpecifier = "c";

         // Change the SummaryRow's Text for some nice summaries
         summaryRow1.TextFormat = "Cheapest price: %MIN:UnitPrice format=c% - " +
            "Average product price: %AVG:UnitPrice format=c%. - Highest price %MAX:UnitPrice format=c%";

         // The summary row only displays MIN, AVG and MAX of UnitPrice, so it is kept out of
         // current-row navigation.
         summaryRow1.CanBeCurrent = false;

         // Setup an informative TextRow.
         this.textRow1.Text = "Xceed Grid for WinForms.  A solid foundation for all your data presentation needs.";
         // The text row spans the full width instead of starting after the row-selector indent,
         // and like the summary row it can never be current.
         this.textRow1.Indented = false;
         this.textRow1.CanBeCurrent = false;

         // The spacer row is 4 pixels high and goes after the insertion row; only
         // winCheckBoxSpacerRow changes its visibility later.
         this.m_spacerRow = new SpacerRow();
         this.m_spacerRow.Height = 4;
         this.gridControl1.FixedHeaderRows.Add( this.m_spacerRow );

         // Closes the batch opened by BeginInit.
         gridControl1.EndInit();
      }

      /// <summary>
      /// Sizes every column to its fitted width. Columns whose editor is a ComboBoxEditor (here
      /// CategoryID and SupplierID) also get room for a scroll bar plus 2 pixels; for example, a
      /// fitted width of 80 and a 17-pixel scroll bar give 99. It runs after each stylesheet
      /// change, so the widths are recomputed under the new style.
      /// </summary>
      private void AdjustColumnWidth()
      {
         foreach( Column column in gridControl1.Columns )
         {
            if( column.CellEditorManager is ComboBoxEditor )
            {
               //Add 2 pixels because the cell has an inner spacing of 1 pixel to the left and rigth.
               //This way, the editor will not overlap the header's buttons.
               column.Width = column.GetFittedWidth() 
                  + SystemInformation.VerticalScrollBarWidth + 2 ; 
            }
            else
            {
               // Columns without a ComboBoxEditor keep exactly their fitted width.
               column.Width = column.GetFittedWidth();
            }
         }
      }

      // Make visible the new row
      //
      private void insertionRow1_RowInserted( object sender, Xceed.Grid.RowInsertedEventArgs e )
      {
         // Scrolls the grid so the row just committed from the insertion row is visible.
         e.DataRow.BringIntoView();
      }

      // Show/Hide the 'InsertionRow'
      //
      private void winCheckBoxInsertionRow_CheckedChanged( object sender, System.EventArgs e )
      {
         // Cancel edit if the row is currently being edited.
         if (this.insertionRow1.IsBeingEdited)
         {
            // An edit in progress is cancelled before hiding, so that its pending values are
            // thrown away rather than left in a row the user can no longer see.
            this.insertionRow1.CancelEdit();
         }

         this.insertionRow1.Visible = this.winCheckBoxInsertionRow.Checked;
      }

      // Show/Hide the 'GroupByRow'
      //
      private void winCheckBoxGroupByRow_CheckedChanged( object sender, EventArgs e )
      {
         // Hiding the GroupByRow only removes the drop area for grouping; groups that already
         // exist stay as they are.
         this.groupByRow1.Visible = this.winCheckBoxGroupByRow.Checked;
      }

      // Show/Hide the 'GroupManagerRow'
      //
      private void winCheckBoxGroupManagerRows_CheckedChanged( object sender,
                                                               System.EventArgs e )
      {
         // A group manager row is HeaderRows[0] of a group. The new state is written to three
         // places: the GroupByRow's template, used for groups made by dragging a column; the
         // grid's GroupTemplates; and every group that exists now.
         bool visible = this.winCheckBoxGroupManagerRows.Checked;

         // group templates
         this.groupByRow1.GroupTemplate.HeaderRows[0].Visible = visible;

         // Templates only shape groups that are created later, so the groups already in the grid
         // are handled separately below.
         foreach( Group group in this.gridControl1.GroupTemplates )
         {
            group.HeaderRows[0].Visible = visible;
         }

         // Walks the whole group tree, so nested groups change as well as top-level ones.
         this.ShowHideGroupManagerRows( this.gridControl1.Groups, visible);

         // If the GroupManagerRows are now visible, make sure the first visible row is the
         // GroupManagerRow.
         if(    visible 
             && this.gridControl1.FirstVisibleRow == this.gridControl1.GetSortedDataRows( true )[ 0 ] )
         {
            // When the rows are shown again and the view starts at the first sorted data row, the
            // group manager row just made visible sits above the view, so the grid scrolls up to
            // reveal it.
            this.gridControl1.Scroll( ScrollDirection.Up );
         }
      }

      /// <summary>
      /// Depth-first recursion that applies the same visibility to HeaderRows[0] of every group and
      /// all of its subgroups.
      /// </summary>
      private void ShowHideGroupManagerRows(  ReadOnlyGroupList groups, bool visible )
      {
         foreach( Group group in groups )
         {
            group.HeaderRows[0].Visible = visible;

            if( group.Groups.Count > 0 )
            {
               this.ShowHideGroupManagerRows( group.Groups, visible );
            }
         }
      }

      // Show/hide the 'GroupMargin'
      //
      private void winCheckBoxGroupMargin_CheckedChanged( object sender,
                                                          System.EventArgs e )
      {
         // Showing the margin calls ResetWidth, which restores its default width, rather than
         // setting a fixed number; hiding sets the width to 0.
         bool visible = this.winCheckBoxGroupMargin.Checked;

         // group templates
         if( visible )
         {
            this.groupByRow1.GroupTemplate.SideMargin.ResetWidth();

            foreach( Group group in this.gridControl1.GroupTemplates )
            {
               group.SideMargin.ResetWidth();
            }
         }
         else
         {
            this.groupByRow1.GroupTemplate.SideMargin.Width = 0;

            foreach( Group group in this.gridControl1.GroupTemplates )
            {
               group.SideMargin.Width = 0;
            }
         }

         // As with the group manager rows, groups that already exist are updated through the same
         // recursion pattern.
         this.ShowHideGroupMargin( this.gridControl1.Groups, visible);
      }

      /// <summary>
      /// Visits every group and subgroup depth-first, resetting or zeroing each SideMargin width.
      /// </summary>
      private void ShowHideGroupMargin( ReadOnlyGroupList groups, bool visible )
      {
         foreach( Group group in groups )
         {
            if( visible )
            {
               group.SideMargin.ResetWidth();
            }
            else
            {
               group.SideMargin.Width = 0;
            }

            if( group.Groups.Count > 0 )
            {
               this.ShowHideGroupMargin( group.Groups, visible );
            }
         }
      }

      // Show/Hide the 'SummaryRow'
      private void winCheckBoxSummaryRow_CheckedChanged(object sender, System.EventArgs e)
      {
         this.summaryRow1.Visible = this.winCheckBoxSummaryRow.Checked;
      }

      // Show/Hide the 'TextRow'
      private void winCheckBoxTextRow_CheckedChanged(object sender, System.EventArgs e)
      {
         this.textRow1.Visible = this.winCheckBoxTextRow.Checked;
      }

      // Show/Hide the 'SpacerRow'
      private void winCheckBoxSpacerRow_CheckedChanged(object sender, System.EventArgs e)
      {
         this.m_spacerRow.Visible = this.winCheckBoxSpacerRow.Checked;
      }

      // Show/Hide the 'FixedColumnSplitter'
      private void winCheckBoxFixedColumnSplitter_CheckedChanged(object sender, System.EventArgs e)
      {
         // Only the splitter between the fixed ProductName column and the rest is hidden; the
         // column itself stays fixed.
         this.gridControl1.FixedColumnSplitter.Visible = 
            this.winCheckBoxFixedColumnSplitter.Checked;
      }

      // Show/Hide the 'RowSelectorPane'
      private void winCheckBoxRowSelectorPane_CheckedChanged(object sender, System.EventArgs e)
      {
         // Turns the row selector pane at the left of the grid on or off.
         this.gridControl1.RowSelectorPane.Visible = this.winCheckBoxRowSelectorPane.Checked;
      }

      // Show/Hide the 'ColumnManagerRow'
      private void winCheckBoxColumnManagerRow_CheckedChanged(object sender, System.EventArgs e)
      {
         this.columnManagerRow1.Visible = this.winCheckBoxColumnManagerRow.Checked;
      }

      /// <summary>
      /// Changes the visual style according to the selected index of the combobox, providing various sets
      /// of visual styles for the gridcontrol.
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
      private void winComboBoxUIStyle_SelectedValueChanged( object sender, System.EventArgs e )
      {
         // The "as" cast yields null when nothing is selected or the value is not a string, and in
         // that case the handler changes nothing.
         string comboBoxUIStyleText = winComboBoxUIStyle.SelectedValue as string;
         if (comboBoxUIStyleText != null)
         {
            // Every branch ends by setting left alignment on the two lookup columns and calling
            // AdjustColumnWidth. The branches differ in how the containers and the grid's
            // stylesheet are styled.
            switch (comboBoxUIStyleText)
            {
               case "System":
                  {
                     // UI
                     gridContainer.UIStyle = UIStyle.System;
                     // The options panel copies the grid container's style, so both parts of the
                     // screen match.
                     optionsContainer.UIStyle = gridContainer.UIStyle;

                     // The stylesheet is applied first, and the border and alignment settings
                     // after it, so those later settings are the ones that remain in effect.
                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     // The two editors' dropdowns are separate controls, so each one is given the
                     // stylesheet on its own.
                     m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     break;
                  }

               case "Windows Classic":
                  {
                     gridContainer.UIStyle = UIStyle.WindowsClassic;
                     optionsContainer.UIStyle = gridContainer.UIStyle;

                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     break;
                  }

               case "Windows XP":
                  {
                     // UI
                     gridContainer.UIStyle = UIStyle.WindowsXP;
                     optionsContainer.UIStyle = gridContainer.UIStyle;

                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     break;
                  }

               case "Windows XP Blue":
                  {
                     // A themed style reads its resources from an assembly, so the XP Blue theme's
                     // assembly is assigned before UIStyle is switched to Themed.
                     gridContainer.ResourceAssembly = typeof( WindowsXP.Blue.WindowsXPBlue ).Assembly;
                     gridContainer.UIStyle = UIStyle.Themed;
                     // The options container gets the same resource assembly and style as the grid
                     // container.
                     optionsContainer.ResourceAssembly = gridContainer.ResourceAssembly;
                     optionsContainer.UIStyle = gridContainer.UIStyle;

                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     break;
                  }

               case "Windows XP Olive Green":
                  {
                     // Same themed sequence as XP Blue, using the Olive Green theme's assembly.
                     gridContainer.ResourceAssembly = typeof( WindowsXP.OliveGreen.WindowsXPOliveGreen ).Assembly;
                     gridContainer.UIStyle = UIStyle.Themed;
                     optionsContainer.ResourceAssembly = gridContainer.ResourceAssembly;
                     optionsContainer.UIStyle = gridContainer.UIStyle;

                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     break;
                  }

               case "Windows XP Silver":
                  {
                     // Same themed sequence, using the Silver theme's assembly.
                     gridContainer.ResourceAssembly = typeof( WindowsXP.Silver.WindowsXPSilver ).Assembly;
                     gridContainer.UIStyle = UIStyle.Themed;
                     optionsContainer.ResourceAssembly = gridContainer.ResourceAssembly;
                     optionsContainer.UIStyle = gridContainer.UIStyle;

                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns["CategoryID"].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns["SupplierID"].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     m_categoryEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     m_supplierEditor.TemplateControl.DropDownControl.ApplyStyleSheet( StyleSheet.Default );
                     break;
                  }

               case "Custom":
                  {
                     // Both containers go back to their default UI style, and the static helpers
                     // below then style the grid and both dropdown templates.
                     this.optionsContainer.ResetUIStyle(); //just for consistence, this container will stay 
                     //in the default XceedGridContainer.UIStyle style.

                     this.gridContainer.ResetUIStyle();

                     // Here the grid is styled through XceedGridContainer's helper instead of
                     // through ApplyStyleSheet.
                     XceedGridContainer.SetGridStyle( this.gridControl1 );

                     this.gridControl1.Columns["CategoryID"].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns["SupplierID"].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     XceedGridContainer.SetWinComboBoxStyle( m_categoryEditor.TemplateControl );
                     XceedGridContainer.SetWinComboBoxStyle( m_supplierEditor.TemplateControl);
                     break;
                  }

               case "Vista Aero":
                  {
                     // UI
                     this.optionsContainer.ResetUIStyle(); //just for consistence, this container will stay 
                     //in the default XceedGridContainer.UIStyle style.
                     
                     this.gridContainer.ResetUIStyle();

                     this.gridControl1.ApplyStyleSheet( StyleSheet.Default );
                     // The custom gradient is applied after the default stylesheet, so that
                     // stylesheet does not replace it.
                     this.ApplyCustomGradient();

                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     break;
                  }

               case "Office 2007 Blue":
                  {
                     // UI
                     this.optionsContainer.ResetUIStyle();

                     this.gridContainer.ResetUIStyle();

                     // The Office 2007 branches reset both containers and style only the grid,
                     // through a built-in stylesheet; the editors' dropdowns are left untouched.
                     this.gridControl1.ApplyStyleSheet( StyleSheet.Office2007Blue );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     break;
                  }

               case "Office 2007 Silver":
                  {
                     // UI
                     this.optionsContainer.ResetUIStyle();

                     this.gridContainer.ResetUIStyle();

                     // The "Office 2007 Silver" item maps to the Office2007Gray stylesheet.
                     this.gridControl1.ApplyStyleSheet( StyleSheet.Office2007Gray );
                     this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.None;

                     this.gridControl1.Columns[ "CategoryID" ].HorizontalAlignment = HorizontalAlignment.Left;
                     this.gridControl1.Columns[ "SupplierID" ].HorizontalAlignment = HorizontalAlignment.Left;

                     this.AdjustColumnWidth();

                     break;
                  }
            }
         }
      }
   } // End of the SolidFoundation class.
}
