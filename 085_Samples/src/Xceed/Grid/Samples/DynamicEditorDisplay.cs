/*
 * Shows the Products table of a data set in a grid, and lets check boxes choose when the grid
 * displays its cell editors. On Load the grid is bound and its columns are hidden, ordered, given
 * lookup editors and viewers, and fitted. The display conditions start as mouse-over-cell only,
 * and every row after the first ten is hidden. Each condition check box sets or clears one flag in
 * the grid's CellEditorDisplayConditions and then invalidates the grid so it repaints. The Always
 * box also swaps each edited column's viewer for a clone of its editor control and forces the
 * mouse-over-cell flag, so check boxes and flags need not match one to one.
 */
using System;
using System.Data;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Editors ;
using Xceed.Grid.Viewers;
using Xceed.Editors;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Summary description for DynamicEditorDisplay.
	/// </summary>
	public class DynamicEditorDisplay : System.Windows.Forms.UserControl
	{
		private XceedGroupBox groupBox;
		private XceedGroupBox groupBox2;
		private XceedGridContainer gridContainer;
		private XceedOptionsContainer optionsContainer;
		private GridControl gridControl1;
		private ColumnManagerRow columnManagerRow1;
		private DataRow dataRowTemplate1;
		private WinCheckBox winCheckBoxMouseOverCell;
		private WinCheckBox winCheckBoxMouseOverRow;
		private WinCheckBox winCheckBoxRowBeingEdited;
		private WinCheckBox winCheckBoxRowIsCurrent;
		private WinCheckBox winCheckBoxCellIsCurrent;
		private WinCheckBox winCheckBoxAlways;
		private WinCheckBox winCheckBoxSingleClickEdit;
		private System.Windows.Forms.Label lblImplied;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Bound to the grid on Load, and read again when Always is unchecked to rebuild the two
		/// lookup viewers.
		/// </summary>
		private System.Data.DataSet m_northWindDataSet;
		/// <summary>
		/// Rows at this index and above are hidden after loading; with 77 data rows, indexes 10
		/// through 76 (67 rows) are hidden and ten stay visible.
		/// </summary>
		private const int WantedRowsCount = 10;

		/// <summary>
		/// If loading the sample data fails, the user is told and the exception is rethrown, so no
		/// control is built without data.
		/// </summary>
		public DynamicEditorDisplay()
		{
			try
			{
				m_northWindDataSet = Xceed.Grid.Samples.SampleData.DataProvider.GetNorthwindDataSet();
			}
			catch
			{
				MessageBox.Show( "An error occured loading the demo."
					+ "Try downloading the demo package again"
					+ " or contact Xceed's Technical Support." );
				throw;
			}

			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		public DynamicEditorDisplay( DataSet northWindDataSet )
		{
			// Only stored here; nothing is bound until the Load handler runs, after the designer
			// code has built the grid.
			m_northWindDataSet = northWindDataSet;

			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose; the finalizer path
			// leaves them alone.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			this.groupBox = new XceedGroupBox();
			this.winCheckBoxAlways = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxCellIsCurrent = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxRowIsCurrent = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxRowBeingEdited = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxMouseOverRow = new Xceed.Editors.WinCheckBox();
			this.winCheckBoxMouseOverCell = new Xceed.Editors.WinCheckBox();
			this.groupBox2 = new XceedGroupBox();
			this.lblImplied = new System.Windows.Forms.Label();
			this.winCheckBoxSingleClickEdit = new Xceed.Editors.WinCheckBox();
			this.gridContainer = new XceedGridContainer();
			this.gridControl1 = new Xceed.Grid.GridControl();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
			this.optionsContainer = new XceedOptionsContainer();
			this.groupBox.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			this.optionsContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox
			// 
			this.groupBox.Controls.Add(this.winCheckBoxAlways);
			this.groupBox.Controls.Add(this.winCheckBoxCellIsCurrent);
			this.groupBox.Controls.Add(this.winCheckBoxRowIsCurrent);
			this.groupBox.Controls.Add(this.winCheckBoxRowBeingEdited);
			this.groupBox.Controls.Add(this.winCheckBoxMouseOverRow);
			this.groupBox.Controls.Add(this.winCheckBoxMouseOverCell);
			this.groupBox.Location = new System.Drawing.Point(0, 0);
			this.groupBox.Name = "groupBox";
			this.groupBox.Size = new System.Drawing.Size(496, 88);
			this.groupBox.TabIndex = 0;
			this.groupBox.TabStop = false;
			this.groupBox.Text = "Enable/disable cell editor display conditions";
			// 
			// winCheckBoxAlways
			// 
			this.winCheckBoxAlways.Checked = false;
			this.winCheckBoxAlways.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.winCheckBoxAlways.Location = new System.Drawing.Point(408, 24);
			this.winCheckBoxAlways.Name = "winCheckBoxAlways";
			this.winCheckBoxAlways.Size = new System.Drawing.Size(80, 16);
			this.winCheckBoxAlways.TabIndex = 3;
			this.winCheckBoxAlways.Text = "Always";
			this.winCheckBoxAlways.CheckedChanged += new System.EventHandler(this.winCheckBoxAlways_CheckedChanged);
			// 
			// winCheckBoxCellIsCurrent
			// 
			this.winCheckBoxCellIsCurrent.Checked = false;
			this.winCheckBoxCellIsCurrent.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.winCheckBoxCellIsCurrent.Location = new System.Drawing.Point(136, 40);
			this.winCheckBoxCellIsCurrent.Name = "winCheckBoxCellIsCurrent";
			this.winCheckBoxCellIsCurrent.Size = new System.Drawing.Size(112, 16);
			this.winCheckBoxCellIsCurrent.TabIndex = 5;
			this.winCheckBoxCellIsCurrent.Text = "Cell is current";
			this.winCheckBoxCellIsCurrent.CheckedChanged += new System.EventHandler(this.winCheckBoxCellIsCurrent_CheckedChanged);
			// 
			// winCheckBoxRowIsCurrent
			// 
			this.winCheckBoxRowIsCurrent.Checked = false;
			this.winCheckBoxRowIsCurrent.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.winCheckBoxRowIsCurrent.Location = new System.Drawing.Point(11, 40);
			this.winCheckBoxRowIsCurrent.Name = "winCheckBoxRowIsCurrent";
			this.winCheckBoxRowIsCurrent.Size = new System.Drawing.Size(112, 16);
			this.winCheckBoxRowIsCurrent.TabIndex = 4;
			this.winCheckBoxRowIsCurrent.Text = "Row is current";
			this.winCheckBoxRowIsCurrent.CheckedChanged += new System.EventHandler(this.winCheckBoxRowIsCurrent_CheckedChanged);
			// 
			// winCheckBoxRowBeingEdited
			// 
			this.winCheckBoxRowBeingEdited.Checked = false;
			this.winCheckBoxRowBeingEdited.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.winCheckBoxRowBeingEdited.Location = new System.Drawing.Point(256, 24);
			this.winCheckBoxRowBeingEdited.Name = "winCheckBoxRowBeingEdited";
			this.winCheckBoxRowBeingEdited.Size = new System.Drawing.Size(136, 16);
			this.winCheckBoxRowBeingEdited.TabIndex = 2;
			this.winCheckBoxRowBeingEdited.Text = "Row being edited";
			this.winCheckBoxRowBeingEdited.CheckedChanged += new System.EventHandler(this.winCheckBoxRowBeingEdited_CheckedChanged);
			// 
			// winCheckBoxMouseOverRow
			// 
			this.winCheckBoxMouseOverRow.Checked = false;
			this.winCheckBoxMouseOverRow.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.winCheckBoxMouseOverRow.Location = new System.Drawing.Point(136, 24);
			this.winCheckBoxMouseOverRow.Name = "winCheckBoxMouseOverRow";
			this.winCheckBoxMouseOverRow.Size = new System.Drawing.Size(112, 16);
			this.winCheckBoxMouseOverRow.TabIndex = 1;
			this.winCheckBoxMouseOverRow.Text = "Mouse over row";
			this.winCheckBoxMouseOverRow.CheckedChanged += new System.EventHandler(this.winCheckBoxMouseOverRow_CheckedChanged);
			// 
			// winCheckBoxMouseOverCell
			// 
			this.winCheckBoxMouseOverCell.Checked = true;
			this.winCheckBoxMouseOverCell.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxMouseOverCell.Location = new System.Drawing.Point(11, 24);
			this.winCheckBoxMouseOverCell.Name = "winCheckBoxMouseOverCell";
			this.winCheckBoxMouseOverCell.Size = new System.Drawing.Size(112, 16);
			this.winCheckBoxMouseOverCell.TabIndex = 0;
			this.winCheckBoxMouseOverCell.Text = "Mouse over cell";
			this.winCheckBoxMouseOverCell.CheckedChanged += new System.EventHandler(this.winCheckBoxMouseOverCell_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.lblImplied);
			this.groupBox2.Controls.Add(this.winCheckBoxSingleClickEdit);
			this.groupBox2.Location = new System.Drawing.Point(504, 0);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(256, 88);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Change editor activation mode";
			// 
			// lblImplied
			// 
			this.lblImplied.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblImplied.Location = new System.Drawing.Point(8, 48);
			this.lblImplied.Name = "lblImplied";
			this.lblImplied.Size = new System.Drawing.Size(240, 32);
			this.lblImplied.TabIndex = 1;
			this.lblImplied.Text = "(Currently implied by \"Mouse over cell\" condition)";
			// 
			// winCheckBoxSingleClickEdit
			// 
			this.winCheckBoxSingleClickEdit.Checked = true;
			this.winCheckBoxSingleClickEdit.CheckState = System.Windows.Forms.CheckState.Checked;
			this.winCheckBoxSingleClickEdit.Location = new System.Drawing.Point(11, 24);
			this.winCheckBoxSingleClickEdit.Name = "winCheckBoxSingleClickEdit";
			this.winCheckBoxSingleClickEdit.Size = new System.Drawing.Size(168, 16);
			this.winCheckBoxSingleClickEdit.TabIndex = 0;
			this.winCheckBoxSingleClickEdit.Text = "Single Click Edit";
			this.winCheckBoxSingleClickEdit.CheckedChanged += new System.EventHandler(this.winCheckBoxSingleClickEdit_CheckedChanged);
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add(this.gridControl1);
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point(0, 96);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size(800, 504);
			this.gridContainer.TabIndex = 0;
			// 
			// gridControl1
			// 
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
			this.gridControl1.Location = new System.Drawing.Point(2, 2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.Size = new System.Drawing.Size(796, 500);
			this.gridControl1.TabIndex = 0;
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.Add(this.groupBox);
			this.optionsContainer.Controls.Add(this.groupBox2);
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point(0, 0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size(800, 96);
			this.optionsContainer.TabIndex = 1;
			// 
			// DynamicEditorDisplay
			// 
			this.Controls.Add(this.gridContainer);
			this.Controls.Add(this.optionsContainer);
			this.Name = "DynamicEditorDisplay";
			this.Size = new System.Drawing.Size(800, 600);
			this.Load += new System.EventHandler(this.DynamicEditorDisplay_Load);
			this.groupBox.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.gridContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			this.optionsContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Binding and column setup are wrapped in BeginInit/EndInit so the grid applies them as
		/// one batch; width fitting and row hiding come after EndInit, once the data rows exist.
		/// </summary>
		private void DynamicEditorDisplay_Load(object sender, EventArgs e)
		{
			this.gridControl1.BeginInit();

			XceedGridContainer.SetGridStyle( gridControl1 );

			// Binding creates one column per field of the Products table, and every column lookup
			// below depends on those field names.
			gridControl1.SetDataBinding( m_northWindDataSet, "Products" );

			// Hide unused columns
			(gridControl1.Columns["ProductID"] as GridElement).Visible = false;
			(gridControl1.Columns["ReorderLevel"] as GridElement).Visible = false;
			(gridControl1.Columns["UnitsInStock"] as GridElement).Visible = false;
			(gridControl1.Columns["UnitsOnOrder"] as GridElement).Visible = false;

			// Configure each column
			gridControl1.Columns["CategoryID"].VisibleIndex = 0;
			gridControl1.Columns["CategoryID"].Title = "Category" ;
			// The combo stores CategoryID in the cell but lists rows of the Categories table,
			// shown by the CategoryName format.
			gridControl1.Columns["CategoryID"].CellEditorManager = new ComboBoxEditor( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" ) ;
			// Read back through the column so its template control can be styled and given a
			// drop-down size.
			ComboBoxEditor comboBoxEditor = gridControl1.Columns["CategoryID"].CellEditorManager as ComboBoxEditor;
			XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor.TemplateControl );
			( comboBoxEditor.TemplateControl as WinTextBox ).DropDownSize = new Size( 100, 120 ) ;
			// The viewer uses the same lookup arguments as the editor, so a cell shows the same
			// category name whether or not it is being edited.
			gridControl1.Columns["CategoryID"].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" ) ;
			(gridControl1.Columns["CategoryID"] as GridElement).HorizontalAlignment = HorizontalAlignment.Left;

			gridControl1.Columns["ProductName"].VisibleIndex = 1;

			gridControl1.Columns["SupplierID"].VisibleIndex = 2;
			gridControl1.Columns["SupplierID"].Title = "Supplier" ;
			// Same lookup pattern as the category column, against the Suppliers table, showing the
			// company name.
			gridControl1.Columns["SupplierID"].CellEditorManager = new ComboBoxEditor( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
			comboBoxEditor = gridControl1.Columns["SupplierID"].CellEditorManager as ComboBoxEditor;
			XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor.TemplateControl );
			( comboBoxEditor.TemplateControl as WinTextBox ).DropDownSize = new Size( 225, 200 ) ;
			gridControl1.Columns["SupplierID"].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
			( gridControl1.Columns["SupplierID"] as GridElement ).HorizontalAlignment = HorizontalAlignment.Left;

			gridControl1.Columns["QuantityPerUnit"].VisibleIndex = 3;

			gridControl1.Columns["Discontinued"].VisibleIndex = 4;

			gridControl1.Columns["UnitPrice"].VisibleIndex = 5;
			// "c" formats UnitPrice with the current culture's currency format.
			gridControl1.Columns["UnitPrice"].FormatSpecifier = "c";

			// Apply default editing conditions and single click edit
			gridControl1.CellEditorDisplayConditions = CellEditorDisplayConditions.WhenCellIsMouseOver;
			// The designer sets the check boxes' Checked values before it attaches their handlers,
			// so no handler ran at startup. The conditions line above and this line copy that
			// initial state into the grid directly.
			gridControl1.SingleClickEdit = winCheckBoxSingleClickEdit.Checked;

			gridControl1.EndInit();

			// Fitted widths are measured after EndInit, when the bound data and the viewers above
			// are in effect.
			gridControl1.Columns["ProductName"].Width = gridControl1.Columns["ProductName"].GetFittedWidth();
			gridControl1.Columns["SupplierID"].Width = gridControl1.Columns["SupplierID"].GetFittedWidth();
			gridControl1.Columns["QuantityPerUnit"].Width = gridControl1.Columns["QuantityPerUnit"].GetFittedWidth();
			gridControl1.Columns["Discontinued"].Width = gridControl1.Columns["Discontinued"].GetFittedWidth();

			// Hide rows greater than wanted rows count
			for( int index = WantedRowsCount; index < gridControl1.DataRows.Count; index++ )
			{
				( gridControl1.DataRows[ index ] as GridElement ).Visible = false;
			}
		}

		/// <summary>
		/// Picks the first checked box in the order mouse-over-cell, mouse-over-row, Always, and
		/// empties the label when none is checked. Only those three handlers call it, since the
		/// other conditions never change its text.
		/// </summary>
		private void UpdateLabelImplied()
		{
			if( winCheckBoxMouseOverCell.Checked )
			{
				lblImplied.Text = "(Currently implied by \"Mouse over cell\" condition)" ;
			}
			else if( winCheckBoxMouseOverRow.Checked )
			{
				lblImplied.Text = "(Currently implied by \"Mouse over row\" condition)" ;
			}
			else if( winCheckBoxAlways.Checked )
			{
				lblImplied.Text = "(Currently implied by \"Always\" condition)" ;
			}
			else
			{
				lblImplied.Text = string.Empty ;
			}
		}

		private void winCheckBoxMouseOverCell_CheckedChanged(object sender, System.EventArgs e)
		{
			if( winCheckBoxMouseOverCell.Checked )
			{
				// OR adds just this flag and leaves any other conditions in place.
				gridControl1.CellEditorDisplayConditions |= CellEditorDisplayConditions.WhenCellIsMouseOver;
			}
			else
			{
				// Masking with the complement clears only this bit; for example, MouseOverCell |
				// RowIsCurrent becomes RowIsCurrent.
				gridControl1.CellEditorDisplayConditions = ( gridControl1.CellEditorDisplayConditions & ~ ( CellEditorDisplayConditions.WhenCellIsMouseOver ) );
			}
			UpdateLabelImplied();
			// Repaints the grid so cells show or hide editors under the new conditions.
			gridControl1.Invalidate() ;
		}

		private void winCheckBoxMouseOverRow_CheckedChanged(object sender, System.EventArgs e)
		{
			if( winCheckBoxMouseOverRow.Checked )
			{
				gridControl1.CellEditorDisplayConditions |= CellEditorDisplayConditions.WhenRowIsMouseOver;
			}
			else
			{
				gridControl1.CellEditorDisplayConditions = gridControl1.CellEditorDisplayConditions & ~CellEditorDisplayConditions.WhenRowIsMouseOver;
			}
			UpdateLabelImplied();
			gridControl1.Invalidate() ;
		}

		private void winCheckBoxRowBeingEdited_CheckedChanged(object sender, System.EventArgs e)
		{
			if( winCheckBoxRowBeingEdited.Checked )
			{
				gridControl1.CellEditorDisplayConditions |= CellEditorDisplayConditions.WhenRowIsBeingEdited;
			}
			else
			{
				gridControl1.CellEditorDisplayConditions = gridControl1.CellEditorDisplayConditions & ~CellEditorDisplayConditions.WhenRowIsBeingEdited;
			}
			gridControl1.Invalidate() ;
		}

		private void winCheckBoxRowIsCurrent_CheckedChanged(object sender, System.EventArgs e)
		{
			if( winCheckBoxRowIsCurrent.Checked )
			{
				gridControl1.CellEditorDisplayConditions |= CellEditorDisplayConditions.WhenRowIsCurrent;
			}
			else
			{
				gridControl1.CellEditorDisplayConditions = gridControl1.CellEditorDisplayConditions & ~CellEditorDisplayConditions.WhenRowIsCurrent;
			}
			gridControl1.Invalidate() ;
		}

		private void winCheckBoxCellIsCurrent_CheckedChanged(object sender, System.EventArgs e)
		{
			if( winCheckBoxCellIsCurrent.Checked )
			{
				gridControl1.CellEditorDisplayConditions |= CellEditorDisplayConditions.WhenCellIsCurrent;
			}
			else
			{
				gridControl1.CellEditorDisplayConditions = gridControl1.CellEditorDisplayConditions & ~CellEditorDisplayConditions.WhenCellIsCurrent;
			}
			gridControl1.Invalidate() ;
		}

		private void winCheckBoxAlways_CheckedChanged(object sender, System.EventArgs e)
		{
			// If "Always" is checked, the editors are used as the cell viewers too
			if( winCheckBoxAlways.Checked )
			{
				// A clone is given to the viewer so it has its own control instance rather than
				// the editor's template.
				WinComboBox combo = ( WinComboBox ) ( gridControl1.Columns["CategoryID"].CellEditorManager.TemplateControl as WinComboBox ).Clone();
				gridControl1.Columns["CategoryID"].CellViewerManager = new ComboBoxViewer( combo );

				WinTextBox text = ( WinTextBox ) ( gridControl1.Columns["ProductName"].CellEditorManager.TemplateControl as WinTextBox ).Clone();
				gridControl1.Columns["ProductName"].CellViewerManager = new TextViewer( text );

				combo = (WinComboBox)( gridControl1.Columns["SupplierID"].CellEditorManager.TemplateControl as WinComboBox ).Clone();
				gridControl1.Columns["SupplierID"].CellViewerManager = new ComboBoxViewer( combo );

				text = ( WinTextBox ) ( gridControl1.Columns["QuantityPerUnit"].CellEditorManager.TemplateControl as WinTextBox ).Clone();
				gridControl1.Columns["QuantityPerUnit"].CellViewerManager = new TextViewer( text );

				WinNumericTextBox number = ( WinNumericTextBox ) ( gridControl1.Columns["UnitPrice"].CellEditorManager.TemplateControl as WinNumericTextBox ).Clone();
				gridControl1.Columns["UnitPrice"].CellViewerManager = new NumericViewer( number );

				// Ensure editor will be shown
				if( ( gridControl1.CellEditorDisplayConditions & CellEditorDisplayConditions.WhenCellIsMouseOver ) == 0 )
				{
					// The mouse-over-cell check box is left as it is, so the flag can now be set
					// while that box is unchecked.
					gridControl1.CellEditorDisplayConditions |= CellEditorDisplayConditions.WhenCellIsMouseOver;
				}
			}
			else
			{
				// Use default cell viewers
				gridControl1.Columns["CategoryID"].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Categories", "CategoryID", "%CategoryName%" );
				// The two lookup columns get new viewers built with the same arguments as in Load,
				// while the three plain columns are reset to their column defaults.
				gridControl1.Columns["ProductName"].ResetCellViewerManager();
				gridControl1.Columns["SupplierID"].CellViewerManager = new ComboBoxViewer( m_northWindDataSet, "Suppliers", "SupplierID", "%CompanyName%" );
				gridControl1.Columns["QuantityPerUnit"].ResetCellViewerManager();
				gridControl1.Columns["UnitPrice"].ResetCellViewerManager();

				// Clear the mouse over cell condition unless it is checked on its own
				if( !winCheckBoxMouseOverCell.Checked )
				{
					// For example, MouseOverCell | RowIsCurrent with the mouse-over-cell box
					// unchecked leaves RowIsCurrent.
					gridControl1.CellEditorDisplayConditions = gridControl1.CellEditorDisplayConditions & ~CellEditorDisplayConditions.WhenCellIsMouseOver;
				}
			}
			UpdateLabelImplied();
			gridControl1.Invalidate() ;
		}

		private void winCheckBoxSingleClickEdit_CheckedChanged(object sender, System.EventArgs e)
		{
			// Only mirrors the check box, with no repaint, because the setting affects how editing
			// starts rather than how cells look.
			gridControl1.SingleClickEdit = winCheckBoxSingleClickEdit.Checked;
		}
	}
}
