/*
 * Hosts a grid with no data source whose columns and rows are added, removed and reordered at run
 * time through a row of buttons. Load adds five empty rows and four typed columns. ColumnAdded and
 * DataRowsChanged both call RandomizeGridContent, which fills cells with random values chosen by
 * column type, including generated bitmaps. UpdateActions recomputes which buttons are enabled
 * after every selection, current-row, sort or column change. Moving a row up or down swaps cell
 * values between two rows rather than moving the row objects.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Collections;
using Xceed.Utils;

namespace Xceed.Grid.Samples
{
  public class UnboundMode : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Seeded from the millisecond part of the current time, so the seed lies between 0 and 999;
    /// every random cell value and image warp draws from this one instance.
    /// </summary>
    private Random                          m_random = new Random( DateTime.Now.Millisecond );

    private XceedOptionsContainer optionsContainer;
    private XceedGroupBox groupBox1;
    private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip1;
    private WinButton btnMoveUp;
    private WinButton btnMoveDown;
    private WinButton btnDelete;
    private UnboundModeGridControl gridControl1;
    private XceedGridContainer gridContainer;
    private Xceed.Grid.ColumnManagerRow columnManagerRow1;
    private Xceed.Grid.DataRow dataRowTemplate1;
    private Xceed.Grid.InsertionRow insertionRow1;
    /// <summary>
    /// Footer text row that the constructor keeps visible only when insertionRow1 is hidden, so
    /// exactly one of the two footers shows.
    /// </summary>
    private Xceed.Grid.TextRow boundModeRow;
    private WinButton dropDownButton1;
    private WinButton btnMinus;
    private WinButton btnPlus;
    private WinButton btnAddItem;
    private Xceed.Grid.VisualGridElementStyle dataRowStyle1;
    private Xceed.Grid.DetailGrid detailGridTemplate1;
    /// <summary>
    /// Drop-down list of btnPlus; the order of its items must match the case numbers in
    /// dataTypeBox_SelectedIndexChanged, because the handler picks the type by index, not by text.
    /// </summary>
    private ListBox dataTypeBox;

    public UnboundMode()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      this.insertionRow1.Visible = true;
      this.boundModeRow.Visible  = ! this.insertionRow1.Visible;

      // Runs before Load, while the grid still has no columns or rows, so both buttons start
      // disabled.
      SetupDesignGrid();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // The components container owns toolTip1, so disposing it releases the tooltip as well.
      if( disposing )
      {
        if(components != null)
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
      this.components                   = new System.ComponentModel.Container();
      System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UnboundMode));
      this.groupBox1                    = new Xceed.Grid.Samples.XceedGroupBox();
      this.btnDelete                    = new Xceed.Editors.WinButton();
      this.btnAddItem                   = new Xceed.Editors.WinButton();
      this.btnMinus                     = new Xceed.Editors.WinButton();
      this.btnPlus                      = new Xceed.Editors.WinButton();
      this.dataTypeBox                  = new System.Windows.Forms.ListBox();
      this.btnMoveUp                    = new Xceed.Editors.WinButton();
      this.btnMoveDown                  = new Xceed.Editors.WinButton();
      this.optionsContainer             = new Xceed.Grid.Samples.XceedOptionsContainer();
      this.gridContainer                = new Xceed.Grid.Samples.XceedGridContainer();
      this.gridControl1                 = new Xceed.Grid.Samples.UnboundModeGridControl();
      this.dataRowTemplate1             = new Xceed.Grid.DataRow();
      this.dataRowStyle1                = new Xceed.Grid.VisualGridElementStyle();
      this.columnManagerRow1            = new Xceed.Grid.ColumnManagerRow();
      this.insertionRow1                = new Xceed.Grid.InsertionRow();
      this.boundModeRow                 = new Xceed.Grid.TextRow();
      this.toolTip1                     = new System.Windows.Forms.ToolTip( this.components );
      this.dropDownButton1              = new Xceed.Editors.WinButton();
      this.detailGridTemplate1          = new Xceed.Grid.DetailGrid();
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
      this.btnDelete.Image = ((System.Drawing.Image)(resources.GetObject("btnDelete.Image")));
      this.btnDelete.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnDelete.Location = new System.Drawing.Point(11, 56);
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new System.Drawing.Size(149, 24);
      this.btnDelete.TabIndex = 3;
      this.btnDelete.Text = "Remove data row";
      this.toolTip1.SetToolTip(this.btnDelete, "Remove DataRow");
      this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
      // 
      // btnAddItem
      // 
      this.btnAddItem.Image = ((System.Drawing.Image)(resources.GetObject("btnAddItem.Image")));
      this.btnAddItem.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnAddItem.Location = new System.Drawing.Point(11, 24);
      this.btnAddItem.Name = "btnAddItem";
      this.btnAddItem.Size = new System.Drawing.Size(149, 24);
      this.btnAddItem.TabIndex = 0;
      this.btnAddItem.Text = "Add data row";
      this.toolTip1.SetToolTip(this.btnAddItem, "Add DataRow");
      this.btnAddItem.Click += new System.EventHandler(this.btnAddItem_Click);
      // 
      // btnMinus
      // 
      this.btnMinus.Image = ((System.Drawing.Image)(resources.GetObject("btnMinus.Image")));
      this.btnMinus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnMinus.Location = new System.Drawing.Point(336, 56);
      this.btnMinus.Name = "btnMinus";
      this.btnMinus.Size = new System.Drawing.Size(152, 24);
      this.btnMinus.TabIndex = 5;
      this.btnMinus.Text = "Remove column";
      this.toolTip1.SetToolTip(this.btnMinus, "Remove Column");
      this.btnMinus.Click += new System.EventHandler(this.btnMinus_Click);
      // 
      // btnPlus
      // 
      this.btnPlus.DropDownAllowFocus = true;
      this.btnPlus.DropDownControl = this.dataTypeBox;
      this.btnPlus.Image = ((System.Drawing.Image)(resources.GetObject("btnPlus.Image")));
      this.btnPlus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnPlus.Location = new System.Drawing.Point(336, 24);
      this.btnPlus.Name = "btnPlus";
      this.btnPlus.Size = new System.Drawing.Size(152, 24);
      this.btnPlus.TabIndex = 2;
      this.btnPlus.Text = "Add column";
      this.toolTip1.SetToolTip(this.btnPlus, "Add Column");
      this.btnPlus.Click += new System.EventHandler(this.btnPlus_Click);
      // 
      // dataTypeBox
      // 
      this.dataTypeBox.Items.AddRange(new object[] {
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
                                                     "System.Object"});
      this.dataTypeBox.Location = new System.Drawing.Point(0, 0);
      this.dataTypeBox.Name = "dataTypeBox";
      this.dataTypeBox.Size = new System.Drawing.Size(120, 108);
      this.dataTypeBox.TabIndex = 81;
      this.dataTypeBox.SelectedIndexChanged += new System.EventHandler(this.dataTypeBox_SelectedIndexChanged);
      // 
      // btnMoveUp
      // 
      this.btnMoveUp.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveUp.Image")));
      this.btnMoveUp.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnMoveUp.Location = new System.Drawing.Point(168, 24);
      this.btnMoveUp.Name = "btnMoveUp";
      this.btnMoveUp.Size = new System.Drawing.Size(160, 24);
      this.btnMoveUp.TabIndex = 1;
      this.btnMoveUp.Text = "Move up data row";
      this.toolTip1.SetToolTip(this.btnMoveUp, "Move Up Data Row");
      this.btnMoveUp.Click += new System.EventHandler(this.btnMoveUp_Click);
      // 
      // btnMoveDown
      // 
      this.btnMoveDown.Image = ((System.Drawing.Image)(resources.GetObject("btnMoveDown.Image")));
      this.btnMoveDown.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.btnMoveDown.Location = new System.Drawing.Point(168, 56);
      this.btnMoveDown.Name = "btnMoveDown";
      this.btnMoveDown.Size = new System.Drawing.Size(160, 24);
      this.btnMoveDown.TabIndex = 4;
      this.btnMoveDown.Text = "Move down data row";
      this.toolTip1.SetToolTip(this.btnMoveDown, "Move Down Data Row");
      this.btnMoveDown.Click += new System.EventHandler(this.btnMoveDown_Click);
      // 
      // optionsContainer
      // 
      this.optionsContainer.Controls.Add(this.groupBox1);
      this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.optionsContainer.Location = new System.Drawing.Point(0, 0);
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new System.Drawing.Size(752, 96);
      this.optionsContainer.TabIndex = 1;
      // 
      // gridContainer
      // 
      this.gridContainer.Controls.Add(this.gridControl1);
      this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridContainer.Location = new System.Drawing.Point(0, 96);
      this.gridContainer.Name = "gridContainer";
      this.gridContainer.Size = new System.Drawing.Size(752, 360);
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
      this.gridControl1.Location = new System.Drawing.Point(2, 2);
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.RowSelectorPane.AllowRowResize = false;
      this.gridControl1.Size = new System.Drawing.Size(748, 356);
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
      // 
      // columnManagerRow1
      // 
      this.columnManagerRow1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.columnManagerRow1.Height = 42;
      // 
      // insertionRow1
      // 
      this.insertionRow1.FitHeightToEditors = true;
      // 
      // boundModeRow
      // 
      this.boundModeRow.BackColor = System.Drawing.SystemColors.InactiveBorder;
      this.boundModeRow.CanBeCurrent = false;
      this.boundModeRow.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.boundModeRow.Text = "Bound values will be used";
      this.boundModeRow.Visible = false;
      // 
      // dropDownButton1
      // 
      this.dropDownButton1.BackColor = System.Drawing.SystemColors.ActiveBorder;
      this.dropDownButton1.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.StretchImage, Xceed.Editors.ButtonImageType.DropDown);
      this.dropDownButton1.CanSelect = false;
      this.dropDownButton1.CausesValidation = false;
      this.dropDownButton1.Dock = System.Windows.Forms.DockStyle.Right;
      this.dropDownButton1.ForeColor = System.Drawing.SystemColors.ControlText;
      this.dropDownButton1.Location = new System.Drawing.Point(180, 0);
      this.dropDownButton1.Name = "dropDownButton1";
      this.dropDownButton1.Size = new System.Drawing.Size(18, 18);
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

    #region Methods
    
    /// <summary>
    /// Lists the first title line (the text before any '\n') of every column in a selection dialog.
    /// On OK, it removes every column whose first title line matches a checked item, so columns
    /// that share a first line all go together.
    /// </summary>
    private void RemoveColumn()
    {
      ColumnRemovalSelector columnRemovalSelector = new ColumnRemovalSelector();

      columnRemovalSelector.Clear();

      for ( int i = this.gridControl1.Columns.Count - 1; i > -1; i-- )
      {
        columnRemovalSelector.Add( this.gridControl1.Columns[ i ].Title.Split( new char[] { '\n' } )[ 0 ] );
      }

      if ( columnRemovalSelector.ShowDialog( this ) == DialogResult.OK )
      {
        foreach( object o in columnRemovalSelector.Items )
        {
          if ( columnRemovalSelector.ShouldRemove( o ) )
          {
            // Walks indexes downward so that RemoveAt(i) only shifts columns that have already
            // been checked.
            for ( int i = this.gridControl1.Columns.Count - 1; i > -1; i-- )
            {
              if ( this.gridControl1.Columns[ i ].Title.Split( new char[] { '\n' } )[0] == ( string )o )
              {
                this.gridControl1.Columns.RemoveAt( i );         
              }
            }
          }
        }
      }

      UpdateActions();
    }

		/// <summary>
		/// Builds "Column N\n" plus the type's full name, using the smallest N from 1 whose "Column
		/// N" matches no existing field name's first line. Only the part before '\n' is compared,
		/// so numbers are unique across types. Example: with "Column 1\nSystem.Int32" and "Column
		/// 2\nSystem.String" present, a Boolean column gets "Column 3\nSystem.Boolean".
		/// </summary>
		private string ChooseColumnName(Type dataType)
		{
			string newTitle = "Column 1\n" + dataType.ToString(); 
			int i = 1;
			// With no columns the loop is skipped and the initial "Column 1" name is returned.
			if( this.gridControl1.Columns.Count > 0 )
			{
				bool nameTaken = true;
				while( nameTaken )
				{
					newTitle = "Column " + i.ToString() + "\n" + dataType.ToString();
					nameTaken = false;
					// After each increment the inner loop breaks and the while loop rescans every
					// column against the new number.
					foreach( Column aColumn in gridControl1.Columns )
					{
						if( aColumn.FieldName.Split( new char[] { '\n' } )[ 0 ] == newTitle.Split( new char[] { '\n' } )[ 0 ] )
						{
							i++;
							nameTaken = true;
							break;
						}
					}
				}
			}
			return newTitle;
		}

    public void AddColumn( Type dataType )
    {
      Column newColumn = new Column( this.ChooseColumnName( dataType ), dataType );
      // GetChoices reads this Tag as the bool flag it passes to ColumnInfo.
      newColumn.Tag = true;
      // Adding the column raises ColumnAdded, whose handler here fills the new column's cells with
      // random values before the lines below run.
      this.gridControl1.Columns.Add( newColumn );
      newColumn.SortDirectionChanged += new EventHandler( this.newColumn_SortDirectionChanged );
      newColumn.WidthChanged         += new EventHandler( this.newColumn_WidthChanged );
			gridControl1.CurrentColumn =  newColumn;
			// Rows added later get this handler from gridControl1_AddingDataRow, so only rows that
			// already exist are wired here.
			for ( int i = gridControl1.DataRows.Count, j = 0; j < i; j++ )
			{
				gridControl1.DataRows[ j ].Cells[ newColumn.FieldName ].ValidationError += new CellValidationErrorEventHandler( this.UnboundMode_ValidationError );
			}
      newColumn.HorizontalAlignment = HorizontalAlignment.Center;

      this.UpdateActions();
    }

    public void SetupDesignGrid()
    {
      
      this.btnMinus.Enabled   = ( this.gridControl1.Columns.Count > 0 );

      this.btnDelete.Enabled  = ( this.gridControl1.DataRows.Count > 0 );
    }

    /// <summary>
    /// Rebuilds the combo box's column definitions from the grid's columns in visible order. It
    /// then rebuilds its items, one per data row in sorted order, each holding that row's cell
    /// values in the same visible order. The finally block restores the caller's
    /// ColumnWidthAdjustment even if filling the items throws.
    /// </summary>
    public void GetChoices( WinComboBox comboBox )
    {
      IList columns = comboBox.Columns;

      IList choices = comboBox.Items;

      ColumnList gridColumns = this.gridControl1.Columns;
      int        columnCount = gridColumns.Count;

      columns.Clear();

      for ( int i = 0; i < columnCount; i++ )
      {
        ColumnInfo columnInfo = null;
        Column     column     = gridColumns.GetColumnAtVisibleIndex( i );

        columnInfo = new ColumnInfo( column.Title,
          column.DataType,
          column.Width,
          column.SortIndex,
          column.SortDirection,
          column.Tag != null &&
          (bool)column.Tag );

        columns.Add( columnInfo );
      }

      // update the WinComboBoxEditor choices
      ColumnWidthAdjustment originalCWA = comboBox.ColumnWidthAdjustment;

      try
      {
        comboBox.ColumnWidthAdjustment = ColumnWidthAdjustment.ExtendToFitLargestCellContent;

        choices.Clear();

        foreach ( DataRow row in gridControl1.GetSortedDataRows( true ) )
        {
          object[] cells = new object[columnCount];

          for ( int i = 0; i < columnCount; i++ )
          {
            cells[ i ] = row.Cells[ gridColumns.GetColumnAtVisibleIndex( i ).FieldName ].Value;
          }

          // With no columns, no items are added, so the combo box ends up empty.
          if( columnCount > 0 )
          {
            choices.Add( new ComboBoxItem( cells ) );
          }
        }
      }
      finally
      {
        // restore the original WinComboBox.ColumnWidthAdjustment
        comboBox.ColumnWidthAdjustment = originalCWA;
      }
    }
    #endregion
    
    #region EventHandlers

    /// <summary>
    /// Deletes after confirmation only; declining, or having nothing selected, changes nothing but
    /// the button states.
    /// </summary>
    private void btnDelete_Click( object sender, System.EventArgs e )
    {
      if ( this.gridControl1.SelectedRows.Count > 0 )
      {
        if ( MessageBox.Show(
          "Are you sure you want to delete the selected item(s)?",
          "Delete Item(s)",
          MessageBoxButtons.YesNo,
          MessageBoxIcon.Warning ) == DialogResult.Yes )
        {
          // Each Remove must take the row out of SelectedRows for this loop to end, since it
          // always removes the first entry.
          while ( this.gridControl1.SelectedRows.Count > 0 )
          {
            this.gridControl1.SelectedRows[ 0 ].Remove();
          }

          // Reselects the row that became current, so the move and delete buttons have a target
          // again.
          if ( this.gridControl1.CurrentRow is DataRow )
            this.gridControl1.SelectedRows.Add( this.gridControl1.CurrentRow );
        }
      }

      this.UpdateActions();
    }

    private void btnOK_Click( object sender, System.EventArgs e )
    {
      // If the CurrentRow is being edited, end edition.
      CellRow cellRow = this.gridControl1.CurrentRow as CellRow;
      if (   cellRow != null
          && cellRow.IsBeingEdited )
      {
        cellRow.EndEdit();
      }
    }

    // update Insert, Move Up, Move Down and Delete buttons...
    private void UpdateActions()
    {
      // The target is the first selected row, or the current row when nothing is selected. If that
      // is not a DataRow, the move and delete buttons are all disabled. Moves need no sorting and
      // exactly one selected row. For example, with five rows and index 0 selected, up is disabled
      // and down is enabled; with index 4 selected, the reverse holds.
      DataRow currentDataRow;
      if ( this.gridControl1.SelectedRows.Count > 0 )
      {
        currentDataRow = this.gridControl1.SelectedRows[ 0 ] as DataRow;
      }
      else
      {
        currentDataRow = this.gridControl1.CurrentRow as DataRow;
      }

      if ( currentDataRow != null )
      {
        if ( this.gridControl1.SortedColumns.Count == 0 )
        {
          // calculate tilde from the DataRowList, which takes grouping
          // filtering into account
          DataRowList dataRows = this.gridControl1.DataRows;
          int dataRowTilde = dataRows.IndexOf( currentDataRow );

          this.btnMoveDown.Enabled =
            ( ( this.gridControl1.SelectedRows.Count == 1 ) && ( dataRowTilde < dataRows.Count - 1 ) );
          this.btnMoveUp.Enabled =
            ( ( this.gridControl1.SelectedRows.Count == 1 ) && ( dataRowTilde > 0 ) );
        }
        else
        {
          this.btnMoveDown.Enabled = false;
          this.btnMoveUp.Enabled = false;
        }

        // Deletion depends only on the selection count, not on which row is current.
        this.btnDelete.Enabled =
          ( this.gridControl1.SelectedRows.Count > 0 );
      }
      else
      {
        this.btnMoveDown.Enabled = false;
        this.btnMoveUp.Enabled = false;
        this.btnDelete.Enabled = false;
      }

      this.btnMinus.Enabled = ( this.gridControl1.Columns.Count > 0 );
      this.btnPlus.Enabled = true;
    }

    private void gridControl1_CurrentRowChanged( object sender, System.EventArgs e )
    {
      this.UpdateActions();
    }

    /// <summary>
    /// Swaps each cell value by index between the two rows, so both rows must come from the same
    /// grid and have the same column set; the row objects keep their positions.
    /// </summary>
    private void SwapRows( CellRow one, CellRow two )
    {
      // tilde swap only the cells' values, not the rows ( because of the insert row )
      for ( int i = 0; i < one.Cells.Count; i++ )
      {
        object oldCell = one.Cells[ i ].Value;
        one.Cells[ i ].Value = two.Cells[ i ].Value;
        two.Cells[ i ].Value = oldCell;
      }      
    }

    private void btnMoveUp_Click( object sender, System.EventArgs e )
    {
      // calculate tilde from the DataRowList, which takes grouping filtering
      // into account
      DataRowList dataRows = this.gridControl1.DataRows;

      DataRow currentDataRow = this.gridControl1.CurrentRow as DataRow;

      // Under sorting, visual order differs from DataRows order, so the move is skipped.
      if ( ( currentDataRow != null )
        && ( this.gridControl1.SortedColumns.Count == 0 ) )
      {
        int currentDataRowTilde = dataRows.IndexOf( currentDataRow );

        // UpdateActions enables this button only when the index is above zero, which keeps index -
        // 1 in range.
        DataRow previousDataRow = this.gridControl1.DataRows[ currentDataRowTilde - 1 ];

        this.SwapRows( currentDataRow, previousDataRow );

        this.gridControl1.SelectedRows.Clear();

        // The selection follows the moved values. Setting the current row and the selection raises
        // the events that call UpdateActions for the new position.
        this.gridControl1.CurrentRow = previousDataRow;
        this.gridControl1.SelectedRows.Add( previousDataRow );
      }
    }

    private void btnMoveDown_Click( object sender, System.EventArgs e )
    {      
      // calculate tilde from the DataRowCollection, which takes grouping filtering
      // into account
      DataRowList dataRows = this.gridControl1.DataRows;

      DataRow currentDataRow = this.gridControl1.CurrentRow as DataRow;

      if ( ( currentDataRow != null )
        && ( this.gridControl1.SortedColumns.Count == 0 ) )
      {
        int currentDataRowTilde = dataRows.IndexOf( currentDataRow );
        // UpdateActions enables this button only when the index is below the last one, which keeps
        // index + 1 in range.
        DataRow nextDataRow = this.gridControl1.DataRows[ currentDataRowTilde + 1 ];

        this.SwapRows( currentDataRow, nextDataRow );

        this.gridControl1.SelectedRows.Clear();

        this.gridControl1.CurrentRow = nextDataRow;
        this.gridControl1.SelectedRows.Add( nextDataRow );
      }
    }

    private void gridControl1_SelectedRowsChanged( object sender, System.EventArgs e )
    {
      this.UpdateActions();
    }

    private void btnPlus_Click(object sender, System.EventArgs e)
    {
      this.dataTypeBox.SelectedIndex = -1;
      this.btnPlus.DroppedDown = true;
    }

    private void btnMinus_Click(object sender, System.EventArgs e)
    {
      this.RemoveColumn();
      this.UpdateActions();
    }

    private void btnAddItem_Click(object sender, System.EventArgs e)
    {
      // EndEdit commits the new empty row at once, and the DataRowsChanged handler then fills its
      // null cells.
      this.gridControl1.DataRows.AddNew().EndEdit();
    }

    /// <summary>
    /// Acts only when there are columns, no sorting and more than one data row. The downward loop
    /// leaves lastColumn holding Columns[0], the last index it assigns. A ColumnInfo built from
    /// that column's own properties is then applied back to it through InternalSetColumn.
    /// </summary>
    private void winComboBoxColumnInfoSelector_SelectedItemChanged( object sender, System.EventArgs e )
    {
      // Adjust the visibleRowsCount
      if ( ( this.gridControl1.Columns.Count > 0 ) &&
           ( this.gridControl1.SortedColumns.Count == 0 ) &&
           ( this.gridControl1.DataRows.Count > 1 ) )
      {
        Column lastColumn = null;
        for (int i = this.gridControl1.Columns.Count - 1; i > -1; i--)
        {
          lastColumn = this.gridControl1.Columns[i];
        }

        if ( lastColumn != null )
        {
          new ColumnInfo( lastColumn.Title,
            lastColumn.DataType,
            lastColumn.Width,
            lastColumn.SortIndex,
            lastColumn.SortDirection,
            lastColumn.Tag != null &&
            (bool)lastColumn.Tag ).InternalSetColumn( lastColumn );
        }
      }
    }

    /// <summary>
    /// Sorting disables moving, so a direction change must refresh the buttons.
    /// </summary>
    public void newColumn_SortDirectionChanged( Object sender,
      System.EventArgs e )
    {
      this.UpdateActions();
    }

    public void newColumn_WidthChanged( Object sender,
      System.EventArgs e )
    {
    }

    private void gridControl1_SortedColumnsChanged(object sender, System.EventArgs e)
    {
      this.UpdateActions();
    }

    /// <summary>
    /// Attached per cell by AddColumn and gridControl1_AddingDataRow; it shows a message when a
    /// typed value cannot be accepted for the column's data type.
    /// </summary>
    public void UnboundMode_ValidationError( object sender, CellValidationErrorEventArgs e )
		{
			MessageBox.Show("The provided value does not match column's datatype.", "Validation Error", System.Windows.Forms.MessageBoxButtons.OK);
      e.CancelEdit = false;
		}

    /// <summary>
    /// Wires validation on every cell of each row as it is added, covering columns that already
    /// exist.
    /// </summary>
    private void gridControl1_AddingDataRow( object sender, Xceed.Grid.AddingDataRowEventArgs e )
    {
      foreach ( Cell cell in e.DataRow.Cells )
      {
        cell.ValidationError += new CellValidationErrorEventHandler( this.UnboundMode_ValidationError );
      }
    }

    /// <summary>
    /// Fills a cell when its value is null or it belongs to newColumn, so a new column is filled
    /// completely while other columns only get their empty cells. Passing null fills empty cells
    /// only. A System.Object column matches no branch, so its cells stay null. All column widths
    /// are refitted afterwards.
    /// </summary>
    private void RandomizeGridContent( Column newColumn )
    {
      foreach ( DataRow dataRow in this.gridControl1.DataRows )
      {
				foreach ( DataCell dataCell in dataRow.Cells )
        {
          if( ( dataCell.Value == null ) || ( dataCell.ParentColumn == newColumn ) )
          {
            if( dataCell.ParentColumn.DataType == typeof( Boolean ) )
            {
              // Next(0, 2) has an exclusive upper bound, so it yields 0 or 1.
              dataCell.Value = ( m_random.Next( 0, 2 ) == 1 ) ? true : false;
            }
            else if( dataCell.ParentColumn.DataType == typeof( Byte ) )
            {
              // The upper bound is exclusive, so values run from 0 to 254.
              dataCell.Value = Convert.ToByte( m_random.Next( byte.MinValue, byte.MaxValue ) );
            }
            else if( dataCell.ParentColumn.DataType == typeof( Char ) )
            {
              // Character codes 60 through 89, since 'Z' is 90 and is excluded.
              dataCell.Value = Convert.ToChar( m_random.Next( 60, 'Z' ) );
            }
            else if( dataCell.ParentColumn.DataType == typeof( DateTime ) )
            {
              // Years 2000 to 2005, months 1 to 11 and days 1 to 27, so every combination is a
              // valid date.
              dataCell.Value = new DateTime( m_random.Next( 2000, 2006 ), m_random.Next( 1, 12 ), m_random.Next( 1, 28 ) );
            }
						else if( dataCell.ParentColumn.DataType == typeof( decimal ) )
						{
							// Three random ints form the 96-bit magnitude, and the last argument
							// sets a scale from 0 to 27 decimal places.
							dataCell.Value = new decimal( m_random.Next(), m_random.Next(), m_random.Next(), ( m_random.Next() > 0.5 ) ? true : false, Convert.ToByte( m_random.Next( 28 ) ) );
						}
            else if( dataCell.ParentColumn.DataType == typeof( Double ) )
            {
              // Maps NextDouble's range of 0 up to 1 onto -MaxValue up to MaxValue.
              dataCell.Value = Convert.ToDouble( ( 2.0 * m_random.NextDouble() - 1.0 ) * double.MaxValue );
            }
						else if( dataCell.ParentColumn.DataType == typeof( Int16 ) )
						{
							dataCell.Value = Convert.ToInt16( m_random.Next( Int16.MinValue, Int16.MaxValue ) );
						}
            else if( dataCell.ParentColumn.DataType == typeof( Int32 ) )
            {
              dataCell.Value = Convert.ToInt32( m_random.Next( Int32.MinValue, Int32.MaxValue ) );
            }
            else if( dataCell.ParentColumn.DataType == typeof( Int64 ) )
            {
              // Spreads a random fraction across the full Int64 range in double arithmetic, then
              // randomly negates the result.
              Int64 value = Convert.ToInt64( ( (double)Int64.MaxValue - (double)Int64.MinValue )*m_random.NextDouble() + Int64.MinValue );
              dataCell.Value = ( m_random.Next( 0, 2 ) == 1 ) ? value : value*-1;
            }
            else if( dataCell.ParentColumn.DataType == typeof( Single ) )
            {
              double value = ( (double)Single.MaxValue - (double)Single.MinValue )*m_random.NextDouble() + Single.MinValue;
              dataCell.Value = ( m_random.Next( 0, 2 ) == 1 ) ? Convert.ToSingle( value ) : Convert.ToSingle( value*-1.0 );
            }
						else if( dataCell.ParentColumn.DataType == typeof( String ) )
						{
							dataCell.Value = "String Value";
						}
            else if( dataCell.ParentColumn.DataType == typeof( UInt16 ) )
            {
              dataCell.Value = Convert.ToUInt16( m_random.Next( UInt16.MinValue, UInt16.MaxValue ) );
            }
            else if( dataCell.ParentColumn.DataType == typeof( UInt32 ) )
            {
              // Scales NextDouble across 0 up to UInt32.MaxValue before converting.
              dataCell.Value = Convert.ToUInt32( (UInt32.MaxValue - UInt32.MinValue)*m_random.NextDouble() + UInt32.MinValue );
            }
            else if( dataCell.ParentColumn.DataType == typeof( UInt64 ) )
            {
              dataCell.Value = Convert.ToUInt64( (UInt64.MaxValue - UInt64.MinValue)*m_random.NextDouble() + UInt64.MinValue );
            }
            else if( dataCell.ParentColumn.DataType == typeof( Bitmap ) )
            {
              dataCell.Value = this.GenerateImage( dataCell );
            }
            else if( dataCell.ParentColumn.DataType == typeof( Image ) )
            {
              dataCell.Value = this.GenerateImage( dataCell );
            }
          }
        }
      }

      foreach( Column aColumn in this.gridControl1.Columns )
      {
        aColumn.Width = aColumn.GetFittedWidth();
      }
    }

    /// <summary>
    /// Draws a 165×24 bitmap: a translucent hatched background, the word "random" in the cell's
    /// font family at size 30 as a randomly perspective-warped path, and scattered small ellipses.
    /// The caller owns the returned bitmap.
    /// </summary>
    private Bitmap GenerateImage( Cell cell )
    {
      Bitmap map = new Bitmap( 165, 24, PixelFormat.Format32bppArgb );
      Graphics graphics = Graphics.FromImage( map );

      // anti aliasing
      graphics.SmoothingMode = SmoothingMode.AntiAlias;

      Rectangle rectangle = new Rectangle( 0, 0, 165, 24 );

      // draw background
      HatchBrush brush = new HatchBrush( HatchStyle.SmallConfetti, Color.FromArgb( 200, Color.LightGray ), Color.FromArgb( 200, Color.White ) );
      graphics.FillRectangle( brush, rectangle );

      Font font = new Font( cell.Font.FontFamily, 30);
      StringFormat format = new StringFormat();
      format.Alignment = StringAlignment.Center;
      format.LineAlignment = StringAlignment.Center;

      // create a path shape
      GraphicsPath path = new GraphicsPath();
      path.AddString("random", font.FontFamily, (int)font.Style, font.Size, rectangle, format);

      // warp the path
      float warpFactor = 4.0f;
      // Each corner of the target quad moves inward by up to a quarter of the size: up to 41.25
      // pixels horizontally (165/4) and up to 6 pixels vertically (24/4).
      PointF[] pts = 
        {
          new PointF( m_random.Next( rectangle.Width ) / warpFactor, m_random.Next( rectangle.Height) / warpFactor ),
          new PointF( rectangle.Width - m_random.Next( rectangle.Width ) / warpFactor, m_random.Next( rectangle.Height ) / warpFactor ),
          new PointF( m_random.Next( rectangle.Width ) / warpFactor, rectangle.Height - m_random.Next( rectangle.Height ) / warpFactor ),
          new PointF( rectangle.Width - m_random.Next( rectangle.Width ) / warpFactor, rectangle.Height - m_random.Next( rectangle.Height ) / warpFactor )
        };

      Matrix matrix = new Matrix();
      matrix.Translate(0, 0);
      path.Warp(pts, rectangle, matrix, WarpMode.Perspective, 0F);

      // draw warped text
      brush = new HatchBrush( HatchStyle.LargeConfetti, Color.LightGray, Color.DarkGray );
      graphics.FillPath(brush, path);

      // draw some ellipses
      int maxLength = Math.Max( rectangle.Width, rectangle.Height);
      // Draws 165*24/30 = 132 ellipses, each with width and height from Next(165/50 = 3), that is
      // 0 to 2 pixels.
      for ( int i = 0; i < (int) ((float)(rectangle.Width * rectangle.Height)/ 30.0f); i++)
      {
        int x = m_random.Next( rectangle.Width );
        int y = m_random.Next( rectangle.Height );
        int sizeX = m_random.Next( maxLength /50);
        int sizeY = m_random.Next( maxLength /50);
        graphics.FillEllipse( brush, x, y, sizeX, sizeY);
      }
    
      font.Dispose();
      brush.Dispose();
      graphics.Dispose();

      return map;
    }

    /// <summary>
    /// Fills the new column in every existing row, overwriting whatever those cells held.
    /// </summary>
    private void gridControl1_ColumnAdded( object sender, ColumnAddedEventArgs e )
    {
      this.btnMinus.Enabled = this.gridControl1.Columns.Count > 0;

      this.RandomizeGridContent( e.Column );
    }

    /// <summary>
    /// Clears the values of any cells that still point at the removed column in the remaining rows.
    /// </summary>
    private void gridControl1_ColumnRemoved( object sender, ColumnRemovedEventArgs e )
    {
      this.btnMinus.Enabled = ( this.gridControl1.Columns.Count > 0 );

      foreach( DataRow dataRow in this.gridControl1.DataRows )
      {
        foreach( DataCell dataCell in dataRow.Cells )
        {
          if( dataCell.ParentColumn == e.Column )
          {
            dataCell.Value = null;
          }
        }
      }
    }

    private void dataTypeBox_SelectedIndexChanged(object sender, System.EventArgs e)
    {
      // Closes the list first, so it also closes when the index is reset to -1.
      this.btnPlus.DroppedDown = false;

      if( this.dataTypeBox.SelectedIndex >= 0 )
      {
        // Indexes follow the item order in dataTypeBox; index 16, System.Object, falls to the
        // default case.
        switch( this.dataTypeBox.SelectedIndex )
        {
          case 0:
            this.AddColumn( typeof( Boolean ) );
            break;

          case 1:
            this.AddColumn( typeof( Byte ) );
            break;

          case 2:
            this.AddColumn( typeof( Char ) );
            break;

          case 3:
            this.AddColumn( typeof( DateTime ) );
            break;
          
          case 4:
            this.AddColumn( typeof( Decimal ) );
            break;
          
          case 5:
            this.AddColumn( typeof( Double ) );
            break;
          
          case 6:
            this.AddColumn( typeof( Int16 ) );
            break;

          case 7:
            this.AddColumn( typeof( Int32 ) );
            break;

          case 8:
            this.AddColumn( typeof( Int64 ) );
            break;

          case 9:
            this.AddColumn( typeof( Single ) );
            break;

          case 10:
            this.AddColumn( typeof( String ) );
            break;

          case 11:
            this.AddColumn( typeof( UInt16 ) );
            break;

          case 12:
            this.AddColumn( typeof( UInt32 ) );
            break;

          case 13:
            this.AddColumn( typeof( UInt64 ) );
            break;

          case 14:
            this.AddColumn( typeof( Bitmap ) );
            break;

          case 15:
            this.AddColumn( typeof( Image ) );
            break;

          default:
            this.AddColumn( typeof( Object ) );
            break;
        }

        this.UpdateActions();
      }
    }

    /// <summary>
    /// Rows are added before columns, so the DataRowsChanged randomizations find no cells. Each
    /// AddColumn then fills its new column in all five rows.
    /// </summary>
    private void UnboundMode_Load( object sender, System.EventArgs e )
    {
      XceedGridContainer.SetGridStyle( this.gridControl1 );
      this.gridControl1.DataRows.AddNew().EndEdit();
      this.gridControl1.DataRows.AddNew().EndEdit();
      this.gridControl1.DataRows.AddNew().EndEdit();
      this.gridControl1.DataRows.AddNew().EndEdit();
      this.gridControl1.DataRows.AddNew().EndEdit();
      this.AddColumn( typeof( Image ) );
      this.AddColumn( typeof( String ) );
      this.AddColumn( typeof( Boolean ) );
      this.AddColumn( typeof( DateTime ) );
    }

    /// <summary>
    /// Passing null fills only cells that are still null, such as those of a newly committed row.
    /// </summary>
    private void gridControl1_DataRowsChanged( object sender, System.EventArgs e )
    {
      this.RandomizeGridContent( null );
    }

    #endregion
  }
}
