/*
 * Shows an order-details grid that marks invalid cells, with a panel of options that change how
 * those errors are shown. On Load the grid is bound to the OrderDetails table, grouped by order
 * and given product lookups. It is then seeded with out-of-range values and validated. Three
 * validators for Quantity, UnitPrice and Discount set a cell's ErrorDescription and return whether
 * the value passed; the edit events, the cancel event and a full-grid pass all call them. Each
 * option control changes ErrorBehaviors, ErrorBlinkStyle or ErrorBlinkRate on the grid and then
 * reruns the full pass so the new cues show at once.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;

using Xceed.Editors;
using Xceed.Grid.Samples.SampleData ;  

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// The option boxes get their initial Checked values in InitializeComponent before their
	/// CheckedChanged handlers are attached, so those starting states do not themselves change the
	/// grid's error settings.
	/// </summary>
	public class ErrorDisplay : System.Windows.Forms.UserControl
	{
		
		//**-----------------------**-----------------------**-----------------------**-----------------------

		public ErrorDisplay()
		{
			// The parameterless constructor loads its own dataset, while the other constructor
			// takes one from the caller and skips this loading.
			try
			{
				m_northWindDataSet = DataProvider.GetNorthwindDataSet( );
			}
			catch
			{
				// A load failure is reported to the user before being rethrown.
				MessageBox.Show( "An error occured loading the demo."
					+ "Try downloading the demo package again or contact Fabrikam's Technical Support." );
				// Rethrowing stops construction, so a control without data is never created.
				throw;
			}

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		public ErrorDisplay( DataSet northWindDataSet )
		{
			// The dataset is only stored here; it is first read when Load calls
			// InitializeGridControl.
			m_northWindDataSet = northWindDataSet;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void InitializeComponent()
		{
			this.optionsContainer = new XceedOptionsContainer();
			this.groupBoxErrorBehaviors = new XceedGroupBox();
			this.checkBoxRowColor = new Xceed.Editors.WinCheckBox();
			this.checkBoxRowToolTip = new Xceed.Editors.WinCheckBox();
			this.checkBoxRowBlink = new Xceed.Editors.WinCheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxCellBlink = new Xceed.Editors.WinCheckBox();
			this.checkBoxCellColor = new Xceed.Editors.WinCheckBox();
			this.checkBoxCellToolTip = new Xceed.Editors.WinCheckBox();
			this.checkBoxRowSelectorIcon = new Xceed.Editors.WinCheckBox();
			this.checkBoxRowSelectorBlink = new Xceed.Editors.WinCheckBox();
			this.checkBoxRowSelectorToolTip = new Xceed.Editors.WinCheckBox();
			this.lblRow = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.groupBoxErrorBlinkRate = new XceedGroupBox();
			this.lblms = new System.Windows.Forms.Label();
			this.numericErrorBlinkRate = new Xceed.Editors.WinNumericTextBox();
			this.groupBoxErrorBlinkStyle = new XceedGroupBox();
			this.radioButtonNever = new Xceed.Editors.WinCheckBox();
			this.radioButtonAlways = new Xceed.Editors.WinCheckBox();
			this.radioButtonIfDifferentError = new Xceed.Editors.WinCheckBox();
			this.gridContainer = new XceedGridContainer();
			this.gridControl1 = new GridControl();
			this.dataRowTemplate1 = new DataRow();
			this.columnManagerRow1 = new ColumnManagerRow();
			this.optionsContainer.SuspendLayout();
			this.groupBoxErrorBehaviors.SuspendLayout();
			this.groupBoxErrorBlinkRate.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numericErrorBlinkRate)).BeginInit();
			this.groupBoxErrorBlinkStyle.SuspendLayout();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			this.SuspendLayout();
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.Add(this.groupBoxErrorBehaviors);
			this.optionsContainer.Controls.Add(this.groupBoxErrorBlinkRate);
			this.optionsContainer.Controls.Add(this.groupBoxErrorBlinkStyle);
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point(0, 0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size(800, 112);
			this.optionsContainer.TabIndex = 1;
			// 
			// groupBoxErrorBehaviors
			// 
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxRowColor);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxRowToolTip);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxRowBlink);
			this.groupBoxErrorBehaviors.Controls.Add(this.label1);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxCellBlink);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxCellColor);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxCellToolTip);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxRowSelectorIcon);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxRowSelectorBlink);
			this.groupBoxErrorBehaviors.Controls.Add(this.checkBoxRowSelectorToolTip);
			this.groupBoxErrorBehaviors.Controls.Add(this.lblRow);
			this.groupBoxErrorBehaviors.Controls.Add(this.label2);
			this.groupBoxErrorBehaviors.Location = new System.Drawing.Point(0, 0);
			this.groupBoxErrorBehaviors.Name = "groupBoxErrorBehaviors";
			this.groupBoxErrorBehaviors.Size = new System.Drawing.Size(424, 104);
			this.groupBoxErrorBehaviors.TabIndex = 0;
			this.groupBoxErrorBehaviors.TabStop = false;
			this.groupBoxErrorBehaviors.Text = "Activate/Deactivate visual cues for errors";
			// 
			// checkBoxRowColor
			// 
			this.checkBoxRowColor.Checked = false;
			this.checkBoxRowColor.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.checkBoxRowColor.Location = new System.Drawing.Point(136, 64);
			this.checkBoxRowColor.Name = "checkBoxRowColor";
			this.checkBoxRowColor.Size = new System.Drawing.Size(112, 16);
			this.checkBoxRowColor.TabIndex = 4;
			this.checkBoxRowColor.Text = "Change color";
			this.checkBoxRowColor.CheckedChanged += new System.EventHandler(this.checkBoxRowColor_CheckedChanged);
			// 
			// checkBoxRowToolTip
			// 
			this.checkBoxRowToolTip.Checked = false;
			this.checkBoxRowToolTip.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.checkBoxRowToolTip.Location = new System.Drawing.Point(136, 80);
			this.checkBoxRowToolTip.Name = "checkBoxRowToolTip";
			this.checkBoxRowToolTip.Size = new System.Drawing.Size(112, 16);
			this.checkBoxRowToolTip.TabIndex = 7;
			this.checkBoxRowToolTip.Text = "Show tool tip";
			this.checkBoxRowToolTip.CheckedChanged += new System.EventHandler(this.checkBoxRowToolTip_CheckedChanged);
			// 
			// checkBoxRowBlink
			// 
			this.checkBoxRowBlink.Checked = false;
			this.checkBoxRowBlink.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.checkBoxRowBlink.Location = new System.Drawing.Point(136, 48);
			this.checkBoxRowBlink.Name = "checkBoxRowBlink";
			this.checkBoxRowBlink.Size = new System.Drawing.Size(112, 16);
			this.checkBoxRowBlink.TabIndex = 1;
			this.checkBoxRowBlink.Text = "Blink";
			this.checkBoxRowBlink.CheckedChanged += new System.EventHandler(this.checkBoxRowBlink_CheckedChanged);
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(133, 24);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(100, 16);
			this.label1.TabIndex = 10;
			this.label1.Text = "Entire row";
			// 
			// checkBoxCellBlink
			// 
			this.checkBoxCellBlink.Checked = true;
			this.checkBoxCellBlink.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCellBlink.Location = new System.Drawing.Point(280, 48);
			this.checkBoxCellBlink.Name = "checkBoxCellBlink";
			this.checkBoxCellBlink.Size = new System.Drawing.Size(112, 16);
			this.checkBoxCellBlink.TabIndex = 2;
			this.checkBoxCellBlink.Text = "Blink";
			this.checkBoxCellBlink.CheckedChanged += new System.EventHandler(this.checkBoxCellBlink_CheckedChanged);
			// 
			// checkBoxCellColor
			// 
			this.checkBoxCellColor.Checked = true;
			this.checkBoxCellColor.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCellColor.Location = new System.Drawing.Point(280, 64);
			this.checkBoxCellColor.Name = "checkBoxCellColor";
			this.checkBoxCellColor.Size = new System.Drawing.Size(112, 16);
			this.checkBoxCellColor.TabIndex = 5;
			this.checkBoxCellColor.Text = "Change color";
			this.checkBoxCellColor.CheckedChanged += new System.EventHandler(this.checkBoxCellColor_CheckedChanged);
			// 
			// checkBoxCellToolTip
			// 
			this.checkBoxCellToolTip.Checked = true;
			this.checkBoxCellToolTip.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxCellToolTip.Location = new System.Drawing.Point(280, 80);
			this.checkBoxCellToolTip.Name = "checkBoxCellToolTip";
			this.checkBoxCellToolTip.Size = new System.Drawing.Size(112, 16);
			this.checkBoxCellToolTip.TabIndex = 8;
			this.checkBoxCellToolTip.Text = "Show tool tip";
			this.checkBoxCellToolTip.CheckedChanged += new System.EventHandler(this.checkBoxCellToolTip_CheckedChanged);
			// 
			// checkBoxRowSelectorIcon
			// 
			this.checkBoxRowSelectorIcon.Checked = true;
			this.checkBoxRowSelectorIcon.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRowSelectorIcon.Location = new System.Drawing.Point(11, 64);
			this.checkBoxRowSelectorIcon.Name = "checkBoxRowSelectorIcon";
			this.checkBoxRowSelectorIcon.Size = new System.Drawing.Size(117, 16);
			this.checkBoxRowSelectorIcon.TabIndex = 3;
			this.checkBoxRowSelectorIcon.Text = "Show icon";
			this.checkBoxRowSelectorIcon.CheckedChanged += new System.EventHandler(this.checkBoxRowSelectorIcon_CheckedChanged);
			// 
			// checkBoxRowSelectorBlink
			// 
			this.checkBoxRowSelectorBlink.Checked = true;
			this.checkBoxRowSelectorBlink.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRowSelectorBlink.Location = new System.Drawing.Point(11, 48);
			this.checkBoxRowSelectorBlink.Name = "checkBoxRowSelectorBlink";
			this.checkBoxRowSelectorBlink.Size = new System.Drawing.Size(117, 16);
			this.checkBoxRowSelectorBlink.TabIndex = 0;
			this.checkBoxRowSelectorBlink.Text = "Blink";
			this.checkBoxRowSelectorBlink.CheckedChanged += new System.EventHandler(this.checkBoxRowSelectorBlink_CheckedChanged);
			// 
			// checkBoxRowSelectorToolTip
			// 
			this.checkBoxRowSelectorToolTip.Checked = true;
			this.checkBoxRowSelectorToolTip.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxRowSelectorToolTip.Location = new System.Drawing.Point(11, 80);
			this.checkBoxRowSelectorToolTip.Name = "checkBoxRowSelectorToolTip";
			this.checkBoxRowSelectorToolTip.Size = new System.Drawing.Size(117, 16);
			this.checkBoxRowSelectorToolTip.TabIndex = 6;
			this.checkBoxRowSelectorToolTip.Text = "Show tool tip";
			this.checkBoxRowSelectorToolTip.CheckedChanged += new System.EventHandler(this.checkBoxRowSelectorToolTip_CheckedChanged);
			// 
			// lblRow
			// 
			this.lblRow.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblRow.Location = new System.Drawing.Point(8, 24);
			this.lblRow.Name = "lblRow";
			this.lblRow.Size = new System.Drawing.Size(100, 16);
			this.lblRow.TabIndex = 9;
			this.lblRow.Text = "Row selector";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(277, 24);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 11;
			this.label2.Text = "Cell";
			// 
			// groupBoxErrorBlinkRate
			// 
			this.groupBoxErrorBlinkRate.Controls.Add(this.lblms);
			this.groupBoxErrorBlinkRate.Controls.Add(this.numericErrorBlinkRate);
			this.groupBoxErrorBlinkRate.Location = new System.Drawing.Point(592, 0);
			this.groupBoxErrorBlinkRate.Name = "groupBoxErrorBlinkRate";
			this.groupBoxErrorBlinkRate.Size = new System.Drawing.Size(144, 104);
			this.groupBoxErrorBlinkRate.TabIndex = 2;
			this.groupBoxErrorBlinkRate.TabStop = false;
			this.groupBoxErrorBlinkRate.Text = "Change blink rate ";
			// 
			// lblms
			// 
			this.lblms.AutoSize = true;
			this.lblms.Location = new System.Drawing.Point(96, 26);
			this.lblms.Name = "lblms";
			this.lblms.Size = new System.Drawing.Size(27, 16);
			this.lblms.TabIndex = 1;
			this.lblms.Text = "(ms)";
			// 
			// numericErrorBlinkRate
			// 
			this.numericErrorBlinkRate.AllowDropDown = false;
			this.numericErrorBlinkRate.Controls.Add(this.numericErrorBlinkRate.TextBoxArea);
			this.numericErrorBlinkRate.DataType = typeof(int);
			this.numericErrorBlinkRate.DropDownButton = null;
			this.numericErrorBlinkRate.DropDownControl.CausesValidation = false;
			this.numericErrorBlinkRate.DropDownControl.Size = new System.Drawing.Size(135, 110);
			this.numericErrorBlinkRate.DropDownControl.TabIndex = 0;
			this.numericErrorBlinkRate.Location = new System.Drawing.Point(11, 24);
			this.numericErrorBlinkRate.Name = "numericErrorBlinkRate";
			this.numericErrorBlinkRate.NullValue = -1;
			this.numericErrorBlinkRate.Size = new System.Drawing.Size(85, 20);
			this.numericErrorBlinkRate.TabIndex = 0;
			this.numericErrorBlinkRate.TextBoxArea.Name = "";
			this.numericErrorBlinkRate.TextBoxArea.TabIndex = 0;
			this.numericErrorBlinkRate.Value = 250;
			this.numericErrorBlinkRate.ValueChanged += new System.EventHandler(this.numericErrorBlinkRate_ValueChanged);
			// 
			// groupBoxErrorBlinkStyle
			// 
			this.groupBoxErrorBlinkStyle.Controls.Add(this.radioButtonNever);
			this.groupBoxErrorBlinkStyle.Controls.Add(this.radioButtonAlways);
			this.groupBoxErrorBlinkStyle.Controls.Add(this.radioButtonIfDifferentError);
			this.groupBoxErrorBlinkStyle.Location = new System.Drawing.Point(432, 0);
			this.groupBoxErrorBlinkStyle.Name = "groupBoxErrorBlinkStyle";
			this.groupBoxErrorBlinkStyle.Size = new System.Drawing.Size(152, 104);
			this.groupBoxErrorBlinkStyle.TabIndex = 1;
			this.groupBoxErrorBlinkStyle.TabStop = false;
			this.groupBoxErrorBlinkStyle.Text = "Change blink style";
			// 
			// radioButtonNever
			// 
			this.radioButtonNever.Checked = false;
			this.radioButtonNever.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.radioButtonNever.Location = new System.Drawing.Point(11, 56);
			this.radioButtonNever.Name = "radioButtonNever";
			this.radioButtonNever.Size = new System.Drawing.Size(128, 16);
			this.radioButtonNever.TabIndex = 2;
			this.radioButtonNever.Text = "Never";
			this.radioButtonNever.CheckedChanged += new System.EventHandler(this.radioButtonNever_CheckedChanged);
			// 
			// radioButtonAlways
			// 
			this.radioButtonAlways.Checked = false;
			this.radioButtonAlways.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.radioButtonAlways.Location = new System.Drawing.Point(11, 40);
			this.radioButtonAlways.Name = "radioButtonAlways";
			this.radioButtonAlways.Size = new System.Drawing.Size(128, 16);
			this.radioButtonAlways.TabIndex = 1;
			this.radioButtonAlways.Text = "Always";
			this.radioButtonAlways.CheckedChanged += new System.EventHandler(this.radioButtonAlways_CheckedChanged);
			// 
			// radioButtonIfDifferentError
			// 
			this.radioButtonIfDifferentError.Checked = true;
			this.radioButtonIfDifferentError.CheckState = System.Windows.Forms.CheckState.Checked;
			this.radioButtonIfDifferentError.Location = new System.Drawing.Point(11, 24);
			this.radioButtonIfDifferentError.Name = "radioButtonIfDifferentError";
			this.radioButtonIfDifferentError.Size = new System.Drawing.Size(128, 16);
			this.radioButtonIfDifferentError.TabIndex = 0;
			this.radioButtonIfDifferentError.Text = "If different error";
			this.radioButtonIfDifferentError.CheckedChanged += new System.EventHandler(this.radioButtonIfDifferentError_CheckedChanged);
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add(this.gridControl1);
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point(0, 112);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size(800, 488);
			this.gridContainer.TabIndex = 0;
			// 
			// gridControl1
			// 
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
			this.gridControl1.Location = new System.Drawing.Point(2, 2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new System.Drawing.Size(796, 484);
			this.gridControl1.TabIndex = 0;
			// 
			// ErrorDisplay
			// 
			this.Controls.Add(this.gridContainer);
			this.Controls.Add(this.optionsContainer);
			this.Name = "ErrorDisplay";
			this.Size = new System.Drawing.Size(800, 600);
			this.Load += new System.EventHandler(this.ErrorDisplay_Load);
			this.optionsContainer.ResumeLayout(false);
			this.groupBoxErrorBehaviors.ResumeLayout(false);
			this.groupBoxErrorBlinkRate.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numericErrorBlinkRate)).EndInit();
			this.groupBoxErrorBlinkStyle.ResumeLayout(false);
			this.gridContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			this.ResumeLayout(false);

		}

		//**-----------------------**-----------------------**-----------------------**-----------------------
		#endregion
		//**-----------------------**-----------------------**-----------------------**-----------------------
		#region Usercontrol events
		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void ErrorDisplay_Load( object sender, System.EventArgs e )
		{
			// Grid setup waits for Load, when InitializeComponent has already created the grid,
			// its data row template and its column manager row.
			InitializeGridControl( );
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------
		#endregion
		//**-----------------------**-----------------------**-----------------------**-----------------------
		#region Local implementation

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void InitializeGridControl( )
		{
			// Binding, grouping and column setup sit between BeginInit and EndInit; the fitted
			// width and the sorted rows are read only after EndInit.
			gridControl1.BeginInit( );

			// Data Binding
			gridControl1.SetDataBinding( m_northWindDataSet, "OrderDetails" );
			// OrderID stays in the data for grouping but is hidden as a column.
			gridControl1.Columns[ "OrderID" ].Visible = false;

			// Grouping
			gridControl1.GroupTemplates.Add( new Group(  "OrderID" ) );
			gridControl1.UpdateGrouping( );

			// Styling is applied after binding and grouping, so it covers the bound columns.
			XceedGridContainer.SetGridStyle( gridControl1 );

			((CellRow) gridControl1.DataRowTemplate).EditCanceled += 
				new System.EventHandler( this.DataRowTemplate_EditCanceled );

			// The handlers go on the template's cells, and the handlers use each cell's FieldName
			// to pick the validator for Quantity, UnitPrice or Discount.
			foreach ( Cell cell in ((CellRow) gridControl1.DataRowTemplate).Cells )
			{
				// LeavingEdit checks the proposed value before it is committed.
				cell.LeavingEdit += new LeavingEditEventHandler( this.cell_LeavingEdit );
				// EditLeft checks the committed value and clears the message when that value is
				// valid.
				cell.EditLeft += new EditLeftEventHandler( this.cell_EditLeft );
			}

			// ProductID Column
			gridControl1.Columns[ "ProductID" ].VisibleIndex = 0;

			// The viewer displays the product's name from the Products table in place of the
			// stored ProductID key.
			gridControl1.Columns[ "ProductID" ].CellViewerManager = 
				new ComboBoxViewer( 
				m_northWindDataSet, 
				"Products", 
				"ProductID", "%ProductName%" );

			// The editor is built separately from the viewer, from the same table, key and display
			// format, so editing offers the same names that display shows.
			Xceed.Grid.Editors.ComboBoxEditor productCBEditor =
				new ComboBoxEditor( 
				m_northWindDataSet, 
				"Products", 
				"ProductID", "%ProductName%" );
			// Styling the template control styles the combo box the editor shows while a cell is
			// edited.
			XceedGridContainer.SetWinComboBoxStyle( productCBEditor.TemplateControl );
			gridControl1.Columns[ "ProductID" ].CellEditorManager = productCBEditor;
			gridControl1.Columns[ "ProductID"].HorizontalAlignment =
				Xceed.Grid.HorizontalAlignment.Left;

			// Quantity Column
			gridControl1.Columns[ "Quantity" ].VisibleIndex = 1;

			// UnitPrice Column
			gridControl1.Columns[ "UnitPrice" ].VisibleIndex = 2;
			// The "c" format shows UnitPrice as currency.
			gridControl1.Columns[ "UnitPrice" ].FormatSpecifier = "c";

			// Discount Column
			gridControl1.Columns[ "Discount" ].VisibleIndex = 3;
			// The "p" format multiplies by 100, so a Discount of 0.15 displays as about 15 %,
			// matching the 0-to-1 range ValidateDiscount enforces.
			gridControl1.Columns[ "Discount" ].FormatSpecifier = "p";

			gridControl1.EndInit( );

			// The fitted width is taken after EndInit, once the column shows product names.
			gridControl1.Columns[ "ProductID" ].Width = 
				gridControl1.Columns[ "ProductID" ].GetFittedWidth( );

			//Set error description to create invalid rows
			ReadOnlyDataRowList sortedDataRows = 
				gridControl1.GetSortedDataRows( true );		

			((CellRow)sortedDataRows[0]).Cells[ "Quantity" ].Value = -999;	
			((CellRow)sortedDataRows[2]).Cells[ "UnitPrice" ].Value = -5.99;
			((CellRow)sortedDataRows[3]).Cells[ "Discount" ].Value = 1.1;	
			((CellRow)sortedDataRows[3]).Cells[ "UnitPrice" ].Value = -10.99;
			((CellRow)sortedDataRows[6]).Cells[ "Quantity" ].Value = -999;	
			((CellRow)sortedDataRows[7]).Cells[ "Discount" ].Value = -0.5;		
			// The seeded values break each rule once: Quantity -999 is negative, UnitPrice -5.99
			// and -10.99 are negative, Discount 1.1 is at least 1 and Discount -0.5 is negative.
			// Row 3 gets two bad cells. The sorted list must hold at least eight rows for index 7.
			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void cell_LeavingEdit( object sender, LeavingEditEventArgs e )
		{
			// The sender is the cell being edited, because the handler is attached to each cell.
			Cell cell = (Cell) sender;

			// Fields other than the three checked ones fall through and are left alone.
			switch ( cell.ParentColumn.FieldName )
			{
				// e.NewValue is the proposed value. A failed check only sets the message; the edit
				// is not cancelled, so the value still commits.
				case "Quantity" :
					ValidateQuantity( cell, e.NewValue );
					break;

				case "UnitPrice" :
					ValidateUnitPrice( cell, e.NewValue );
					break;

				case "Discount" :
					ValidateDiscount( cell, e.NewValue );
					break;
			}
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void cell_EditLeft( object sender, EditLeftEventArgs e )
		{
			// Valid starts true, so a cell in an unchecked column also has its description reset
			// below.
			Cell cell = (Cell) sender;
			bool valid = true;

			switch ( cell.ParentColumn.FieldName )
			{
				case "Quantity" :
					valid = ValidateQuantity( cell, cell.Value );
					break;

				case "UnitPrice" :
					valid = ValidateUnitPrice( cell, cell.Value );
					break;

				case "Discount" :
					valid = ValidateDiscount( cell, cell.Value );
					break;
			}

			// Only valid cells are cleared here; an invalid cell keeps the message its validator
			// just wrote.
			if ( valid )
			{
				cell.ResetErrorDescription( );
			}
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void DataRowTemplate_EditCanceled( object sender, EventArgs e )
		{
			// After a cancel the cells hold their previous values again, so each of the three
			// fields is rechecked. Valid ones are cleared and invalid ones get their message
			// rewritten.
			DataRow dataRow = (DataRow) sender;

			//Toggle error descriptions if new value is valid
			if( ValidateQuantity( dataRow.Cells[ "Quantity" ], dataRow.Cells[ "Quantity" ].Value ) )
			{
				dataRow.Cells[ "Quantity" ].ResetErrorDescription( );
			}
			if( ValidateUnitPrice( dataRow.Cells[ "UnitPrice" ], dataRow.Cells[ "UnitPrice" ].Value ) )
			{
				dataRow.Cells[ "UnitPrice" ].ResetErrorDescription( );
			}
			if( ValidateDiscount( dataRow.Cells[ "Discount" ], dataRow.Cells[ "Discount" ].Value ) )
			{
				dataRow.Cells[ "Discount" ].ResetErrorDescription( );
			}
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private bool ValidateQuantity( Cell cell, object value )
		{
			try
			{
				// ChangeType to Int32 rounds fractions rather than truncating them. -0.4 becomes 0
				// and passes, while -0.6 becomes -1 and fails.
				if( ( int ) System.Convert.ChangeType( value, typeof( System.Int32 ) ) < 0 )
				{
					cell.ErrorDescription = "Must be greater than or equal to 0.";
					return false;
				}
			}
			catch
			{
				// A null, DBNull or non-numeric value makes ChangeType throw, so any conversion
				// failure gets this message.
				cell.ErrorDescription = "Field is required.";
				return false;
			}
			return true;
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private bool ValidateUnitPrice( Cell cell, object value )
		{
			try
			{
				// A value of 0 passes; only amounts below zero fail.
				if( ( double ) System.Convert.ChangeType( value, typeof( System.Double ) ) < 0 )
				{
					cell.ErrorDescription = "Must be greater than or equal to 0.";
					return false;
				}
			}
			catch
			{
				cell.ErrorDescription = "Field is required.";
				return false;
			}
			return true;
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private bool ValidateDiscount( Cell cell, object value )
		{
			try
			{
				// The value is converted once and checked against both bounds, giving the range 0
				// <= discount < 1. For example, 0.25 passes, 1.0 fails the upper check and -0.01
				// fails the lower one.
				float discount = ( float ) System.Convert.ChangeType( value, typeof( System.Single ) );
				if( discount < 0  )
				{
					cell.ErrorDescription = "Must be greater than or equal to 0 ( 0% ).";
					return false;
				}
				if( discount >= 1 )
				{
					cell.ErrorDescription = "Must be less than 1 ( 100% ).";
					return false;
				}
			}
			catch
			{
				// As with the other validators, a missing or unconvertible value lands here.
				cell.ErrorDescription = "Field is required.";
				return false;
			}
			return true;
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void ValidateGridControl( )
		{
			// The count is read once and used by both passes, which read rows from DataRows by
			// index.
			int rowCount = gridControl1.DataRows.Count;

			// The first pass clears every cell in every row, including columns no validator
			// checks, so no stale message survives.
			for ( int i = 0; i < rowCount; i++ )
			{
				foreach ( Cell cell in ((CellRow) gridControl1.DataRows[i] ).Cells )
				{
					cell.ResetErrorDescription( );
				}
			}

			// The second pass sets messages only on failing cells; the return values are ignored
			// because clearing was already done.
			for ( int i = 0; i < rowCount; i++ )
			{
				DataRow dataRow = gridControl1.DataRows[i];
				ValidateQuantity( dataRow.Cells[ "Quantity" ], dataRow.Cells[ "Quantity" ].Value );
				ValidateUnitPrice( dataRow.Cells[ "UnitPrice" ], dataRow.Cells[ "UnitPrice" ].Value );
				ValidateDiscount( dataRow.Cells[ "Discount" ], dataRow.Cells[ "Discount" ].Value );
			}

			// Invalidate repaints the grid so the current error settings are drawn at once.
			gridControl1.Invalidate( );
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxRowSelectorBlink_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each behaviour is a flag. |= adds this one and &= ~ removes it, leaving the other
			// flags as they were.
			if( checkBoxRowSelectorBlink.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.RowSelectorBlink;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowSelectorBlink;
			}

			// Revalidating resets and reapplies every message, so the changed behaviour shows on
			// the existing errors.
			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxRowSelectorIcon_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same pattern as the blink box, for the RowSelectorIcon flag.
			if( checkBoxRowSelectorIcon.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.RowSelectorIcon;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowSelectorIcon;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxRowSelectorToolTip_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same pattern, for the RowSelectorToolTip flag.
			if( checkBoxRowSelectorToolTip.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.RowSelectorToolTip;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowSelectorToolTip;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxRowBlink_CheckedChanged(object sender, System.EventArgs e)
		{
			// The Entire row boxes start unchecked, so these row flags are only added when the
			// user ticks them.
			if( checkBoxRowBlink.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.RowBlink;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowBlink;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxRowColor_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same pattern, for the RowColor flag.
			if( checkBoxRowColor.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.RowColor;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowColor;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxRowToolTip_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same pattern, for the RowToolTip flag.
			if( checkBoxRowToolTip.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.RowToolTip;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.RowToolTip;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxCellBlink_CheckedChanged(object sender, System.EventArgs e)
		{
			// The Cell boxes start checked; unticking one removes its flag from ErrorBehaviors.
			if( checkBoxCellBlink.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.CellBlink;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.CellBlink;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxCellColor_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same pattern, for the CellColor flag.
			if( checkBoxCellColor.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.CellColor;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.CellColor;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void checkBoxCellToolTip_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same pattern, for the CellToolTip flag.
			if( checkBoxCellToolTip.Checked )
			{
				gridControl1.ErrorBehaviors |= ErrorBehaviors.CellToolTip;
			} 
			else
			{
				gridControl1.ErrorBehaviors &= ~ErrorBehaviors.CellToolTip;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void radioButtonIfDifferentError_CheckedChanged(object sender, System.EventArgs e)
		{
			// The three style boxes act as one choice: checking one unchecks the other two.
			if( radioButtonIfDifferentError.Checked )
			{
				// Unchecking the others fires their handlers; those skip their if block and only
				// revalidate.
				radioButtonAlways.Checked = false;
				radioButtonNever.Checked = false;

				gridControl1.ErrorBlinkStyle = System.Windows.Forms.ErrorBlinkStyle.BlinkIfDifferentError;
			}

			// Revalidation runs whether the box was checked or unchecked.
			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void radioButtonAlways_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same exclusive pattern, selecting AlwaysBlink.
			if( radioButtonAlways.Checked )
			{
				radioButtonIfDifferentError.Checked = false;
				radioButtonNever.Checked = false;

				gridControl1.ErrorBlinkStyle = System.Windows.Forms.ErrorBlinkStyle.AlwaysBlink;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void radioButtonNever_CheckedChanged(object sender, System.EventArgs e)
		{
			// Same exclusive pattern, selecting NeverBlink.
			if( radioButtonNever.Checked )
			{
				radioButtonAlways.Checked = false;
				radioButtonIfDifferentError.Checked = false;

				gridControl1.ErrorBlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			}

			ValidateGridControl();
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------

		private void numericErrorBlinkRate_ValueChanged(object sender, System.EventArgs e)
		{
			// The box is typed as int, so its Value unboxes directly.
			int newValue = ( ( int ) numericErrorBlinkRate.Value );

			// Zero or negative values, including the -1 set as the box's NullValue, leave the
			// current rate and the errors untouched. A value of 250 sets a 250 ms rate.
			if ( newValue > 0 )
			{
				gridControl1.ErrorBlinkRate = newValue;
				ValidateGridControl();
			}
		}

		//**-----------------------**-----------------------**-----------------------**-----------------------
		#endregion
		//**-----------------------**-----------------------**-----------------------**-----------------------
		#region Private members

		private XceedGridContainer gridContainer;
		private XceedOptionsContainer optionsContainer;
		private XceedGroupBox groupBoxErrorBlinkStyle;
		private XceedGroupBox groupBoxErrorBlinkRate;
		/// <summary>
		/// This is the grid all the handlers validate and configure.
		/// </summary>
		private GridControl gridControl1;
		private ColumnManagerRow columnManagerRow1;
		/// <summary>
		/// This template carries the EditCanceled and per-cell edit handlers attached in
		/// InitializeGridControl.
		/// </summary>
		private DataRow dataRowTemplate1;
		private Xceed.Editors.WinCheckBox checkBoxRowSelectorBlink;
		private Xceed.Editors.WinCheckBox checkBoxRowSelectorIcon;
		private Xceed.Editors.WinCheckBox checkBoxRowSelectorToolTip;
		private XceedGroupBox groupBoxErrorBehaviors;
		private Xceed.Editors.WinCheckBox checkBoxCellBlink;
		private Xceed.Editors.WinCheckBox checkBoxCellColor;
		private Xceed.Editors.WinCheckBox checkBoxCellToolTip;
		/// <summary>
		/// These three style boxes are check boxes made mutually exclusive by their handlers.
		/// </summary>
		private Xceed.Editors.WinCheckBox radioButtonIfDifferentError;
		private Xceed.Editors.WinCheckBox radioButtonAlways;
		private Xceed.Editors.WinCheckBox radioButtonNever;
		/// <summary>
		/// This box holds the blink rate in milliseconds; it starts at 250.
		/// </summary>
		private Xceed.Editors.WinNumericTextBox numericErrorBlinkRate;
		private Xceed.Editors.WinCheckBox checkBoxRowToolTip;
		private Xceed.Editors.WinCheckBox checkBoxRowColor;
		private Xceed.Editors.WinCheckBox checkBoxRowBlink;
		private System.Windows.Forms.Label lblms;
		private System.Windows.Forms.Label lblRow;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// The dataset supplies the OrderDetails binding and the Products table behind the
		/// ProductID viewer and editor.
		/// </summary>
		private DataSet m_northWindDataSet;

		#endregion
	}
}
