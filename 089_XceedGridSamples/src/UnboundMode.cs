/*
 * Hosts a grid that is never given a data source: the user adds and removes rows and typed columns
 * at runtime, and new cells get random values suited to their column type. On load, five empty
 * rows are committed first, then four columns are added; each column add raises ColumnAdded, which
 * fills that column's cells through RandomizeGridContent. DataRowsChanged calls the same method
 * with null, so only still-empty cells get values. UpdateActions recomputes the enabled state of
 * the buttons after every change to selection, the current row, sorting or columns. Moving a row
 * swaps cell values with its neighbour rather than moving the row object, and is only offered
 * while no column is sorted.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Collections;

namespace Xceed.Grid.Samples
{
	public class UnboundMode : System.Windows.Forms.UserControl
	{
		private XceedOptionsContainer optionsContainer;
		private XceedGroupBox groupBox1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;

		private Xceed.Editors.WinButton btnMoveUp;
		private Xceed.Editors.WinButton btnMoveDown;
		private Xceed.Editors.WinButton btnDelete;
		private UnboundModeGridControl gridControl1;
		private XceedGridContainer gridContainer;
		private Xceed.Grid.ColumnManagerRow columnManagerRow1;
		private Xceed.Grid.DataRow dataRowTemplate1;
		private Xceed.Grid.InsertionRow insertionRow1;
		private Xceed.Grid.TextRow boundModeRow;
		private Xceed.Editors.WinButton dropDownButton1;

		private Xceed.Editors.WinButton btnMinus;
		private Xceed.Editors.WinButton btnPlus;
		private Xceed.Editors.WinButton btnAddItem;

		/// <summary>
		/// Seeded from the current millisecond (0 to 999), so there are at most 1000 distinct
		/// sequences; shared by RandomizeGridContent and GenerateImage.
		/// </summary>
		System.Random m_random = new System.Random( System.DateTime.Now.Millisecond );
		private Xceed.Grid.VisualGridElementStyle dataRowStyle1;
		private Xceed.Grid.DetailGrid detailGridTemplate1;
		/// <summary>
		/// Drop-down list of btnPlus; its item order must match the case indexes in
		/// dataTypeBox_SelectedIndexChanged.
		/// </summary>
		private System.Windows.Forms.ListBox dataTypeBox;
	   
		public UnboundMode()
		{
			this.InitializeComponent();

			//Configure Boundmode messaging
			insertionRow1.Visible = true;
			// The message row is the inverse of the insertion row, so only one of the two footer
			// rows is visible.
			boundModeRow.Visible = ( !insertionRow1.Visible );

			// Runs before UnboundMode_Load adds any rows or columns, so the remove buttons take
			// their state from the counts at that point.
			this.SetupDesignGrid();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UnboundMode));
			this.groupBox1 = new XceedGroupBox();
			this.btnDelete = new Xceed.Editors.WinButton();
			this.btnAddItem = new Xceed.Editors.WinButton();
			this.btnMinus = new Xceed.Editors.WinButton();
			this.btnPlus = new Xceed.Editors.WinButton();
			this.dataTypeBox = new System.Windows.Forms.ListBox();
			this.btnMoveUp = new Xceed.Editors.WinButton();
			this.btnMoveDown = new Xceed.Editors.WinButton();
			this.optionsContainer = new XceedOptionsContainer();
			this.gridContainer = new XceedGridContainer();
			this.gridControl1 = new Xceed.Grid.Samples.UnboundModeGridControl();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.dataRowStyle1 = new Xceed.Grid.VisualGridElementStyle();
			this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
			this.insertionRow1 = new Xceed.Grid.InsertionRow();
			this.boundModeRow = new Xceed.Grid.TextRow();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.dropDownButton1 = new Xceed.Editors.WinButton();
			this.detailGridTemplate1 = new Xceed.Grid.DetailGrid();
			this.groupBox1.SuspendLayout();
			this.optionsContainer.SuspendLayout();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.detailGridTemplate1)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnDelete);
			this.groupBox1.Controls.Add(this.btnAddItem);
			this.groupBox1.Controls.Add(this.btnMinus);
			this.groupBox1.Controls.Add(this.btnPlus);
			this.groupBox1.Controls.Add(this.btnMoveUp);
			this.groupBox1.Controls.Add(this.btnMoveDown);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(496, 88);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Modify unbound grid";
			// 
			// btnDelete
			// 
			this.btnDelete.BackgroundImageAlignment = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDelete.Image = ( (System.Drawing.Image)(resources.GetObject("btnDelete.Image")) );
			this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnDelete.Location = new Point(11,56);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new Size(149, 24);
			this.btnDelete.TabIndex = 3;
			this.btnDelete.Text = "Remove data row";
			this.toolTip1.SetToolTip( this.btnDelete, "Remove DataRow" );
			this.btnDelete.Click += new EventHandler(this.btnDelete_Click);
			// 
			// btnAddItem
			// 
			this.btnAddItem.Image = ( (System.Drawing.Image)(resources.GetObject("btnAddItem.Image")) );
			this.btnAddItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnAddItem.Location = new Point(11,24);
			this.btnAddItem.Name = "btnAddItem";
			this.btnAddItem.Size = new Size(149, 24);
			this.btnAddItem.TabIndex = 0;
			this.btnAddItem.Text = "Add data row";
			this.toolTip1.SetToolTip( this.btnAddItem, "Add DataRow" );
			this.btnAddItem.Click += new EventHandler(this.btnAddItem_Click);
			// 
			// btnMinus
			// 
			this.btnMinus.Image = ( (System.Drawing.Image)(resources.GetObject("btnMinus.Image")) );
			this.btnMinus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnMinus.Location = new Point(336,56);
			this.btnMinus.Name = "btnMinus";
			this.btnMinus.Size = new Size(152, 24);
			this.btnMinus.TabIndex = 5;
			this.btnMinus.Text = "Remove column";
			this.toolTip1.SetToolTip( this.btnMinus, "Remove Column" );
			this.btnMinus.Click += new EventHandler(this.btnMinus_Click);
			// 
			// btnPlus
			// 
			this.btnPlus.DropDownAllowFocus = true;
			this.btnPlus.DropDownControl = this.dataTypeBox;
			this.btnPlus.Image = ( (System.Drawing.Image)(resources.GetObject("btnPlus.Image")) );
			this.btnPlus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnPlus.Location = new Point(336,24);
			this.btnPlus.Name = "btnPlus";
			this.btnPlus.Size = new Size(152, 24);
			this.btnPlus.TabIndex = 2;
			this.btnPlus.Text = "Add column";
			this.toolTip1.SetToolTip( this.btnPlus, "Add Column" );
			this.btnPlus.Click += new EventHandler(this.btnPlus_Click);
			// 
			// dataTypeBox
			// 
			this.dataTypeBox.Items.AddRange( new object[] {
			"System.Boolean",
			"System.Byte",
			"System.Char",
			"System.DateTime",
			"System.Decimal",
			"System.Double",
			"System.Int16",
			"System.Int32",
			"System.Int64",
			"System.Single",
			"System.String",
			"System.UInt16",
			"System.UInt32",
			"System.UInt64",
			"System.Drawing.Bitmap",
			"System.Drawing.Image",
			"System.Object"} );
			this.dataTypeBox.Location = new System.Drawing.Point(0,0);
			this.dataTypeBox.Name = "dataTypeBox";
			this.dataTypeBox.Size = new System.Drawing.Size(120,108);
			this.dataTypeBox.TabIndex = 81;
			this.dataTypeBox.SelectedIndexChanged += new System.EventHandler(this.dataTypeBox_SelectedIndexChanged);
			// 
			// btnMoveUp
			// 
			this.btnMoveUp.Image = ( (System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")) );
			this.btnMoveUp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnMoveUp.Location = new Point(168,24);
			this.btnMoveUp.Name = "btnMoveUp";
			this.btnMoveUp.Size = new Size(160, 24);
			this.btnMoveUp.TabIndex = 1;
			this.btnMoveUp.Text = "Move up data row";
			this.toolTip1.SetToolTip( this.btnMoveUp, "Move Up Data Row" );
			this.btnMoveUp.Click += new EventHandler(this.btnMoveUp_Click);
			// 
			// btnMoveDown
			// 
			this.btnMoveDown.Image = ( (System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")) );
			this.btnMoveDown.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.btnMoveDown.Location = new Point(168,56);
			this.btnMoveDown.Name = "btnMoveDown";
			this.btnMoveDown.Size = new Size(160, 24);
			this.btnMoveDown.TabIndex = 4;
			this.btnMoveDown.Text = "Move down data row";
			this.toolTip1.SetToolTip( this.btnMoveDown, "Move Down Data Row" );
			this.btnMoveDown.Click += new EventHandler(this.btnMoveDown_Click);
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.Add(this.groupBox1);
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point(0,0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size(752,96);
			this.optionsContainer.TabIndex = 1;
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.Add(this.gridControl1);
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point(0,96);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size(752,360);
			this.gridContainer.TabIndex = 0;
			// 
			// gridControl1
			// 
			this.gridControl1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.DataRowTemplateStyles.Add(this.dataRowStyle1);
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedColumnSplitter.Visible = false;
			this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
			this.gridControl1.FooterRows.Add(this.insertionRow1);
			this.gridControl1.FooterRows.Add(this.boundModeRow);
			this.gridControl1.Location = new System.Drawing.Point(2,2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.RowSelectorPane.AllowRowResize = false;
			this.gridControl1.Size = new System.Drawing.Size(748,356);
			this.gridControl1.TabIndex = 0;
			this.gridControl1.SelectedRowsChanged += new System.EventHandler(this.gridControl1_SelectedRowsChanged);
			this.gridControl1.SortedColumnsChanged += new System.EventHandler(this.gridControl1_SortedColumnsChanged);
			this.gridControl1.ColumnAdded += new Xceed.Grid.ColumnAddedEventHandler(this.gridControl1_ColumnAdded);
			this.gridControl1.ColumnRemoved += new Xceed.Grid.ColumnRemovedEventHandler(this.gridControl1_ColumnRemoved);
			this.gridControl1.AddingDataRow += new Xceed.Grid.AddingDataRowEventHandler(this.gridControl1_AddingDataRow);
			this.gridControl1.CurrentRowChanged += new System.EventHandler(this.gridControl1_CurrentRowChanged);
			this.gridControl1.DataRowsChanged += new System.EventHandler(this.gridControl1_DataRowsChanged);
			// 
			// dataRowTemplate1
			// 
			this.dataRowTemplate1.FitHeightToEditors = true;
			this.columnManagerRow1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.columnManagerRow1.Height = 42;
			this.insertionRow1.FitHeightToEditors = true;
			this.boundModeRow.BackColor = System.Drawing.SystemColors.InactiveBorder;
			this.boundModeRow.CanBeCurrent = false;
			this.boundModeRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.boundModeRow.Text = "Bound values will be used";
			this.boundModeRow.Visible = false;
			// 
			// dropDownButton1
			// 
			this.dropDownButton1.BackColor = System.Drawing.SystemColors.ActiveBorder;
			this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.FromContactImages, Xceed.Editors.ButtonImageType.MediumDropDown);
			this.dropDownButton1.CanSelect = false;
			this.dropDownButton1.CausesValidation = false;
			this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
			this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dropDownButton1.Location = new System.Drawing.Point(180,0);
			this.dropDownButton1.Name = "dropDownButton1";
			this.dropDownButton1.Size = new System.Drawing.Size(18,18);
			this.dropDownButton1.TabIndex = 1;
			// 
			// UnboundMode
			// 
			this.Controls.Add(this.gridContainer);
			this.Controls.Add(this.optionsContainer);
			this.Name = "UnboundMode";
			this.Size = new System.Drawing.Size(752, 456);
			this.Load += new System.EventHandler(this.UnboundMode_Load);
			this.groupBox1.ResumeLayout(false);
			this.optionsContainer.ResumeLayout(false);
			this.gridContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.detailGridTemplate1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region User created functions

		private void RemoveColumn()
		{
			// Each entry is the first line of a column title, in reverse column order.
			ColumnRemovalSelector dialog = new ColumnRemovalSelector();
			dialog.Clear();

			for (int j = gridControl1.Columns.Count - 1; j > -1; j--)
			{
				// Titles hold a name and a type separated by a line break; only the part before
				// the first break is shown and compared, e.g. "Column 2".
				dialog.Add(gridControl1.Columns[j].Title.Split('\n')[0]);
			}

			if (dialog.ShowDialog(this) == DialogResult.OK)
			{
				// On OK, every column whose first title line equals a flagged item is removed, so
				// two columns with the same first line would both go.
				foreach (object item in dialog.Items)
				{
					if (dialog.ShouldRemove(item) == true)
					{
						// Scans backwards so RemoveAt does not shift the columns still to be
						// checked; each removal raises ColumnRemoved.
						for (int j = gridControl1.Columns.Count - 1; j > -1; j--)
						{
							if (gridControl1.Columns[j].Title.Split('\n')[0] == (string)item)
								gridControl1.Columns.RemoveAt(j);
						}
					}
				}
			}//if

			UpdateActions();
		}

		/// <summary>
		/// Returns "Column n" plus a line break and the type's full name, for the smallest n not
		/// already used as the first line of a field name. Example: with "Column 1\nSystem.String"
		/// and "Column 2\nSystem.Boolean" present, adding Int32 tries 1 and 2, restarts the scan
		/// each time, and returns "Column 3\nSystem.Int32". Only the first line is compared, so
		/// numbers are unique across all types.
		/// </summary>
		private string ChooseColumnName(Type dataType)
		{
			string columnName = "Column 1\n" + dataType.ToString();
			int loopCount = 1;
			bool nameTaken = true;
			while (nameTaken)
			{
				columnName = "Column " + loopCount.ToString() + "\n" + dataType.ToString();
				nameTaken = false;

				foreach (Column column in gridControl1.Columns)
				{
					if (column.FieldName.Split('\n')[0] == columnName.Split('\n')[0])
					{
						loopCount++;
						nameTaken = true;
						break;
					}
				}
			}

			return columnName;
		}

		public void AddColumn(Type dataType)
		{
			// The chosen name serves as the field name and is later used to look up cells in each
			// row.
			Column newColumn = new Column(ChooseColumnName(dataType), dataType);

			//Save the fact that this Column was added by the user.
			newColumn.Tag = true;

			// Adding raises ColumnAdded, which fills the new column with random values before the
			// handlers and alignment below are set.
			gridControl1.Columns.Add(newColumn);

			newColumn.SortDirectionChanged +=
					new System.EventHandler(this.newColumn_SortDirectionChanged);

			newColumn.WidthChanged +=
					new System.EventHandler(this.newColumn_WidthChanged);

			//Make sure we can see the column if it was scrolled out of view
			gridControl1.CurrentColumn = newColumn;

			// Rows that already exist get the validation handler for the new cell here; rows added
			// later get handlers for all their cells in gridControl1_AddingDataRow.
			int count = gridControl1.DataRows.Count;
			for (int j = 0; j < count; j++)
			{
				((Xceed.Grid.CellRow)gridControl1.DataRows[j]).Cells[newColumn.FieldName].ValidationError +=
									new CellValidationErrorEventHandler(UnboundMode_ValidationError);
			}

			newColumn.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;

			UpdateActions();
		}

		public void SetupDesignGrid()
		{
			//Setup the Remove/Delete enabled/disables
			btnMinus.Enabled = gridControl1.Columns.Count > 0;
			btnDelete.Enabled = gridControl1.DataRows.Count > 0;
		}

		/// <summary>
		/// Fills a WinComboBox with one ColumnInfo per grid column in visible order and one item
		/// per data row. Each item's values follow that same visible column order. GetChoices and
		/// winComboBoxColumnInfoSelector_SelectedItemChanged unbox Tag as bool, so the columns they
		/// read need a bool Tag, as AddColumn sets.
		/// </summary>
		public void GetChoices(WinComboBox comboBox)
		{
			IList columns = comboBox.Columns;
			IList items = comboBox.Items;

			ColumnList columnList = this.gridControl1.Columns;
			int length = columnList.Count;

			columns.Clear();

			for (int j = 0; j < length; j++)
			{
				ColumnInfo columnInfo = null;

				// Creating a new ColumnInfo with the appropriate columns
				// properties
				Column column = columnList.GetColumnAtVisibleIndex(j);
				columnInfo = new ColumnInfo(column.Title, column.DataType,
										column.Width, column.SortIndex,
										column.SortDirection, (bool)(column.Tag));
				columns.Add(columnInfo);
			}

			ColumnWidthAdjustment originalColumnWidthAdjustment = comboBox.ColumnWidthAdjustment;
			try
			{
				// The combo box fits its columns to content while it is filled; the finally block
				// restores the caller's setting even if filling throws.
				comboBox.ColumnWidthAdjustment = Xceed.Editors.ColumnWidthAdjustment.FitToContent;

				items.Clear();

				foreach (DataRow row in this.gridControl1.GetSortedDataRows(true))
				{
					object[] cells = new object[columnList.Count];
					for (int j = 0; j < length; j++)
					{
						cells[j] = row.Cells[columnList.GetColumnAtVisibleIndex(j).FieldName].Value;
					}
					// With no columns, no item is added, so the list stays empty.
					if (length > 0)
						items.Add(new ComboBoxItem(cells));
				}
			}
			finally
			{
				comboBox.ColumnWidthAdjustment = originalColumnWidthAdjustment;
			}
		}
		#endregion

		/// <summary>
		/// Asks for confirmation, then removes selected rows one at a time from index 0, because
		/// each removal shrinks SelectedRows. Afterwards the current row is selected if it is a
		/// DataRow, so UpdateActions finds a selection.
		/// </summary>
		private void btnDelete_Click(object sender, System.EventArgs e)
		{
			if (this.gridControl1.SelectedRows.Count > 0)
			{
				if (MessageBox.Show("Are you sure you want to delete the selected item(s)?",
					"Delete Item(s)",
					MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
				{
					while (this.gridControl1.SelectedRows.Count > 0)
						this.gridControl1.SelectedRows[0].Remove();

					// Make sure the current row is selected if it is a DataRow.
					if (this.gridControl1.CurrentRow is DataRow)
						this.gridControl1.SelectedRows.Add(this.gridControl1.CurrentRow);
				}
			}

			UpdateActions();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Commits a pending edit on the current row, if it is a CellRow being edited.
			CellRow cr = this.gridControl1.CurrentRow as CellRow;
			if (cr != null && cr.IsBeingEdited)
			{
				cr.EndEdit();
			}
		}

		/// <summary>
		/// Uses the first selected row as the reference, or the current row when nothing is
		/// selected. Moving needs exactly one selected row and no sorted column. Example: with 5
		/// rows and index 4 selected, Move down is off because 4 &lt; 4 is false, and Move up is
		/// on. If only a current row exists, SelectedRows.Count is 0, so moving and deleting are
		/// all off. btnPlus is always enabled.
		/// </summary>
		private void UpdateActions()
		{
			DataRow selectedRow = null;

			if (gridControl1.SelectedRows.Count > 0)
			{
				selectedRow = this.gridControl1.SelectedRows[0] as DataRow;
			}
			else
			{
				selectedRow = this.gridControl1.CurrentRow as DataRow;
			}

			if (selectedRow != null)
			{
				// Move up and down work on positions in DataRows, so they are only offered while
				// no column is sorted.
				if (gridControl1.SortedColumns.Count == 0)
				{
					Xceed.Grid.Collections.DataRowList dataRows = this.gridControl1.DataRows;
					int index = dataRows.IndexOf(selectedRow);

					this.btnMoveDown.Enabled = (this.gridControl1.SelectedRows.Count == 1) && index < (dataRows.Count - 1);
					this.btnMoveUp.Enabled = (this.gridControl1.SelectedRows.Count == 1) && index > 0;
				}
				else
				{
					this.btnMoveDown.Enabled = false;
					this.btnMoveUp.Enabled = false;
				}

				this.btnDelete.Enabled = (this.gridControl1.SelectedRows.Count > 0);
			}
			else
			{
				this.btnMoveDown.Enabled = false;
				this.btnMoveUp.Enabled = false;
				this.btnDelete.Enabled = false;
			}

			btnMinus.Enabled = (gridControl1.Columns.Count > 0);
			btnPlus.Enabled = true;
		}

		private void gridControl1_CurrentRowChanged(object sender, System.EventArgs e)
		{
			UpdateActions();
		}

		/// <summary>
		/// Swaps values cell by cell by index; the row objects stay where they are, so callers must
		/// move the selection to the other row themselves.
		/// </summary>
		private void SwapRows(Xceed.Grid.CellRow one, Xceed.Grid.CellRow two)
		{
			for (int j = 0; j < one.Cells.Count; j++)
			{
				object temp = one.Cells[j].Value;
				one.Cells[j].Value = two.Cells[j].Value;
				two.Cells[j].Value = temp;
			}
		}

		/// <summary>
		/// Relies on UpdateActions enabling this button only when the current row's index is above
		/// 0. After the swap, the previous row becomes current and the only selected row, so the
		/// moved values stay highlighted.
		/// </summary>
		private void btnMoveUp_Click(object sender, System.EventArgs e)
		{
			Xceed.Grid.Collections.DataRowList dataRows = this.gridControl1.DataRows;
			Xceed.Grid.DataRow proposedDataRow = this.gridControl1.CurrentRow as Xceed.Grid.DataRow;

			if ((proposedDataRow != null) && (this.gridControl1.SortedColumns.Count == 0))
			{
				int index = dataRows.IndexOf(proposedDataRow);
				Xceed.Grid.DataRow alternateRow = gridControl1.DataRows[index - 1];

				SwapRows(proposedDataRow, alternateRow);

				this.gridControl1.SelectedRows.Clear();
				this.gridControl1.CurrentRow = alternateRow;
				this.gridControl1.SelectedRows.Add(alternateRow);
			}
		}

		private void btnMoveDown_Click(object sender, System.EventArgs e)
		{
			Xceed.Grid.Collections.DataRowList dataRows = this.gridControl1.DataRows;
			Xceed.Grid.DataRow proposedDataRow = this.gridControl1.CurrentRow as Xceed.Grid.DataRow;

			if ((proposedDataRow != null) && (this.gridControl1.SortedColumns.Count == 0))
			{
				int index = dataRows.IndexOf(proposedDataRow);
				// Relies on the button being enabled only when the row is not the last one.
				Xceed.Grid.DataRow alternateRow = this.gridControl1.DataRows[index + 1];

				SwapRows(proposedDataRow, alternateRow);

				this.gridControl1.SelectedRows.Clear();
				this.gridControl1.CurrentRow = alternateRow;
				this.gridControl1.SelectedRows.Add(alternateRow);
			}
		}

		private void gridControl1_SelectedRowsChanged(object sender, System.EventArgs e)
		{
			UpdateActions();
		}

		private void btnPlus_Click(object sender, System.EventArgs e)
		{
			// Clearing the selection means that picking the same type again still raises
			// SelectedIndexChanged; the -1 this raises is ignored by that handler.
			dataTypeBox.SelectedIndex = -1;
			btnPlus.DroppedDown = true;
		}

		private void btnMinus_Click(object sender, System.EventArgs e)
		{
			RemoveColumn();
			UpdateActions();
		}

		/// <summary>
		/// AddNew starts an edit on an empty row; EndEdit commits it. When the grid raises
		/// DataRowsChanged, its handler fills the row's null cells.
		/// </summary>
		private void btnAddItem_Click(object sender, System.EventArgs e)
		{
			// Add a new row in the gridControl
			DataRow row = this.gridControl1.DataRows.AddNew();

			// Immediatly close the edition of this row 
			row.EndEdit();
		}

		private void winComboBoxColumnInfoSelector_SelectedItemChanged(object sender, System.EventArgs e)
		{
			// The loop leaves column set to Columns[0], the last one assigned, or null when there
			// are no columns.
			Xceed.Grid.Column column = null;
			for (int j = gridControl1.Columns.Count - 1; j > -1; j--)
			{
				column = gridControl1.Columns[j];
			}

			if (column != null)
			{
				ColumnInfo columnInfo = new ColumnInfo(column.Title, column.DataType,
										column.Width, column.SortIndex,
										column.SortDirection, (bool)(column.Tag));
				columnInfo.InternalSetColumn(column);
			}
		}

		public void newColumn_SortDirectionChanged(object sender, System.EventArgs e)
		{
			UpdateActions();
		}

		public void newColumn_WidthChanged(object sender, System.EventArgs e)
		{
		}

		private void gridControl1_SortedColumnsChanged(object sender, System.EventArgs e)
		{
			UpdateActions();
		}

		/// <summary>
		/// Shows a message and sets CancelEdit to false instead of cancelling the edit.
		/// </summary>
		public void UnboundMode_ValidationError(object sender, CellValidationErrorEventArgs e)
		{
			MessageBox.Show("The provided value does not match column's datatype.",
						"Validation Error",
						MessageBoxButtons.OK);

			e.CancelEdit = false;
		}

		/// <summary>
		/// Attaches the type-mismatch handler to every cell of each row the grid adds; AddColumn
		/// covers cells that are added to existing rows.
		/// </summary>
		private void gridControl1_AddingDataRow(object sender, AddingDataRowEventArgs e)
		{
			foreach (Cell cell in e.DataRow.Cells)
			{
				cell.ValidationError += new CellValidationErrorEventHandler(this.UnboundMode_ValidationError);
			}
		}

		/// <summary>
		/// Writes a random value into a cell only if it is null or belongs to newColumn, so passing
		/// null fills only empty cells and leaves existing values alone. String cells get a fixed
		/// text. Object columns have no branch and stay null. Afterwards every column is fitted to
		/// its content.
		/// </summary>
		private void RandomizeGridContent(Xceed.Grid.Column newColumn)
		{
			//Random variables
			long aLargeLong;
			double aLargeDouble;

			//Add some data in the newly created grid
			foreach (DataRow dataRow in gridControl1.DataRows)
			{
				foreach (DataCell dataCell in dataRow.Cells)
				{
					//only randomize content of cell if column is the newly created
					//or if cell is empty. This is to leave alone the content if a column is simply
					//renamed or moved within the list
					if ((dataCell.Value == null) || (dataCell.ParentColumn == newColumn))
					{
						if (dataCell.ParentColumn.DataType == typeof(System.Boolean))
						{
							// Next(0, 2) returns 0 or 1, so each value has even odds.
							if (m_random.Next(0, 2) == 1)
								dataCell.Value = true;
							else
								dataCell.Value = false;
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Byte))
						{
							// The upper bound of Next is exclusive, giving 0 to 254.
							dataCell.Value = Convert.ToByte(m_random.Next(0, 255));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Char))
						{
							// Character codes 60 to 89.
							dataCell.Value = Convert.ToChar(m_random.Next(60, 90));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.DateTime))
						{
							// The upper bounds are exclusive, so the month runs from 1 to 11 and
							// the day from 1 to 27, a day that exists in every month.
							dataCell.Value = new DateTime(System.Convert.ToInt32(m_random.Next(2000, 2006)), m_random.Next(1, 12), m_random.Next(1, 28));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Decimal))
						{
							// The arguments are the low, mid and high 32-bit parts, a sign flag
							// and a scale from 0 to 27. Next() is never negative, so the sign flag
							// is true unless it returns 0.
							dataCell.Value = new decimal(m_random.Next(), m_random.Next(), m_random.Next(), (m_random.Next() > 0.5), Convert.ToByte(m_random.Next(28)));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Double))
						{
							// NextDouble is in [0, 1), so 2x - 1 is in [-1, 1), then scaled by
							// Double.MaxValue.
							dataCell.Value = Convert.ToDouble(((2.0 * m_random.NextDouble() - 1.0) * System.Double.MaxValue));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Int16))
						{
							dataCell.Value = Convert.ToInt16(m_random.Next(Int16.MinValue, Int16.MaxValue));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Int32))
						{
							dataCell.Value = Convert.ToInt32(m_random.Next(Int32.MinValue, Int32.MaxValue));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Int64))
						{
							// Spans the Int64 range through a double, then flips the sign at
							// random.
							aLargeLong = Convert.ToInt64(((double)System.Int64.MaxValue - System.Int64.MinValue) * m_random.NextDouble() + System.Int64.MinValue);

							if (m_random.Next(0, 2) == 1)
								dataCell.Value = aLargeLong;
							else
								dataCell.Value = -1 * aLargeLong;
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Single))
						{
							aLargeDouble = ((double)System.Single.MaxValue - System.Single.MinValue) * m_random.NextDouble() + Single.MinValue;

							if (m_random.Next(0, 2) == 1)
								dataCell.Value = Convert.ToSingle(aLargeDouble);
							else
								dataCell.Value = Convert.ToSingle(-1 * aLargeDouble);
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.String))
						{
							dataCell.Value = "String Value";
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.UInt16))
						{
							// 0 to 65534, since the upper bound is exclusive.
							dataCell.Value = Convert.ToUInt16(m_random.Next(0, System.UInt16.MaxValue));
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.UInt32))
						{
							dataCell.Value = Convert.ToUInt32((double)System.UInt32.MaxValue * m_random.NextDouble() + System.UInt32.MinValue);
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.UInt64))
						{
							dataCell.Value = Convert.ToUInt64((Double)(System.UInt64.MaxValue) * m_random.NextDouble() + System.UInt64.MinValue);
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Drawing.Bitmap))
						{
							// Bitmap and Image columns both receive a Bitmap from GenerateImage.
							dataCell.Value = GenerateImage(dataCell);
						}
						else if (dataCell.ParentColumn.DataType == typeof(System.Drawing.Image))
						{
							dataCell.Value = GenerateImage(dataCell);
						}
					}//if dataCell.Value == null || dataCell.ParentColumn == newColumn
				} // foreach dataCell
			}//foreach dataRow


			//Finally, make sure all columns are fit to content
			foreach (Column col in gridControl1.Columns)
			{
				// Refits every column, because new values change content widths.
				col.Width = col.GetFittedWidth();
			}
		}

		/// <summary>
		/// Draws a 165x24 ARGB bitmap: a light confetti background, the word "random" as a path in
		/// the cell font's family at size 30, a perspective warp, and small speckles. The caller
		/// owns the returned bitmap.
		/// </summary>
		private Bitmap GenerateImage(Cell cell)
		{
			Bitmap return_image = new Bitmap(165, 24, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			Graphics image_graphics = Graphics.FromImage(return_image);
			image_graphics.SmoothingMode = SmoothingMode.AntiAlias;
			Rectangle rect = new Rectangle(0, 0, 165, 24);

			HatchBrush aHatchBrush = new HatchBrush(HatchStyle.SmallConfetti, Color.FromArgb(200, Color.LightGray), Color.FromArgb(200, Color.White));
			image_graphics.FillRectangle(aHatchBrush, rect);

			Font ff = new Font(cell.Font.FontFamily, 30);
			StringFormat sf = new StringFormat();
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			GraphicsPath gp = new GraphicsPath();
			gp.AddString("random", ff.FontFamily, (int)ff.Style, ff.Size, rect, sf);

			//Warping nicely the text
			float aWarpingFactor = (float)4;
			// Each corner is pulled inward by a random amount up to a quarter of the side: up to
			// 41.25 pixels horizontally (165/4) and up to 6 pixels vertically (24/4).
			PointF[] sourcePts = {
										  new PointF(m_random.Next(rect.Width)/aWarpingFactor, m_random.Next(rect.Height)/aWarpingFactor),
										  new PointF(rect.Width - m_random.Next(rect.Width)/aWarpingFactor, m_random.Next(rect.Height)/aWarpingFactor),
										  new PointF(m_random.Next(rect.Width)/aWarpingFactor, rect.Height - m_random.Next(rect.Height)/aWarpingFactor),
										  new PointF(rect.Width - m_random.Next(rect.Width)/aWarpingFactor, rect.Height-m_random.Next(rect.Height)/aWarpingFactor) };

			Matrix m = new Matrix();
			m.Translate(0, 0);
			gp.Warp(sourcePts, rect, m, WarpMode.Perspective, 0);

			HatchBrush aHatchBrush2 = new HatchBrush(HatchStyle.LargeConfetti, Color.LightGray, Color.DarkGray);
			image_graphics.FillPath(aHatchBrush2, gp);

			//Adding ellispe
			int gridMaxSide = Math.Max(rect.Width, rect.Height);

			// 165 * 24 / 30 = 132 ellipses; gridMaxSide / 50 is 165 / 50 = 3, so each width and
			// height is 0 to 2 pixels.
			for (int i = 0; i < ((rect.Width * rect.Height) / (30)); i++)
			{
				int x = m_random.Next(rect.Width);
				int y = m_random.Next(rect.Height);
				int w = m_random.Next(gridMaxSide / 50);
				int h = m_random.Next(gridMaxSide / 50);
				image_graphics.FillEllipse(aHatchBrush2, x, y, w, h);
			}

			//Clean-up
			ff.Dispose();
			aHatchBrush2.Dispose();
			image_graphics.Dispose();

			//Return
			return return_image;
		}

		/// <summary>
		/// Only the new column's cells, plus any null ones, get values, so existing data is kept.
		/// </summary>
		private void gridControl1_ColumnAdded(object sender, Xceed.Grid.ColumnAddedEventArgs e)
		{
			//Enable MinusBtn, since there is at least one column
			this.btnMinus.Enabled = gridControl1.Columns.Count > 0;

			//This new column contains no value, so add random content
			RandomizeGridContent(e.Column);
		}

		private void gridControl1_ColumnRemoved(object sender, Xceed.Grid.ColumnRemovedEventArgs e)
		{
			//Disable MinusBtn, if no columns left
			this.btnMinus.Enabled = gridControl1.Columns.Count > 0;

			// Clears the values of cells that still point to the removed column.
			foreach (DataRow dataRow in gridControl1.DataRows)
			{
				foreach (DataCell dataCell in dataRow.Cells)
				{
					if (dataCell.ParentColumn == e.Column)
						dataCell.Value = null;
				}
			}
		}

		/// <summary>
		/// Closes the drop-down first. Indexes 0 to 15 map, in the order of dataTypeBox's items, to
		/// the types below; index 16 (System.Object), or any other index, falls to the default.
		/// </summary>
		private void dataTypeBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.btnPlus.DroppedDown = false;

			if (dataTypeBox.SelectedIndex >= 0)
			{
				switch (dataTypeBox.SelectedIndex)
				{
					case 0: AddColumn(typeof(System.Boolean));
						break;
					case 1: AddColumn(typeof(System.Byte));
						break;
					case 2: AddColumn(typeof(System.Char));
						break;
					case 3: AddColumn(typeof(System.DateTime));
						break;
					case 4: AddColumn(typeof(System.Decimal));
						break;
					case 5: AddColumn(typeof(System.Double));
						break;
					case 6: AddColumn(typeof(System.Int16));
						break;
					case 7: AddColumn(typeof(System.Int32));
						break;
					case 8: AddColumn(typeof(System.Int64));
						break;
					case 9: AddColumn(typeof(System.Single));
						break;
					case 10: AddColumn(typeof(System.String));
						break;
					case 11: AddColumn(typeof(System.UInt16));
						break;
					case 12: AddColumn(typeof(System.UInt32));
						break;
					case 13: AddColumn(typeof(System.UInt64));
						break;
					case 14: AddColumn(typeof(System.Drawing.Bitmap));
						break;
					case 15: AddColumn(typeof(System.Drawing.Image));
						break;
					default: AddColumn(typeof(System.Object));
						break;
				}

				UpdateActions();
			}
		}

		private void UnboundMode_Load(object sender, System.EventArgs e)
		{
			// Five empty rows are committed while there are no columns yet; the four AddColumn
			// calls then fill each new column through ColumnAdded.
			XceedGridContainer.SetGridStyle(this.gridControl1);

			((CellRow)gridControl1.DataRows.AddNew()).EndEdit();
			((CellRow)gridControl1.DataRows.AddNew()).EndEdit();
			((CellRow)gridControl1.DataRows.AddNew()).EndEdit();
			((CellRow)gridControl1.DataRows.AddNew()).EndEdit();
			((CellRow)gridControl1.DataRows.AddNew()).EndEdit();

			AddColumn(typeof(System.Drawing.Image));
			AddColumn(typeof(System.String));
			AddColumn(typeof(System.Boolean));
			AddColumn(typeof(System.DateTime));
		}

		/// <summary>
		/// Also runs after deletions and additions; when no cell is null, values are unchanged and
		/// only the column widths are refitted.
		/// </summary>
		private void gridControl1_DataRowsChanged(object sender, System.EventArgs e)
		{
			//Without a column, RandomizeGridContent only fills
			//the content of non-initialized cells
			RandomizeGridContent(null);
		}
	}
}
