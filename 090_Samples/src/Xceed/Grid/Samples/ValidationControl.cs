/*
 * A Windows Forms user control that demonstrates cell validation on a four-column grid made of a
 * data row template and an insertion row. The constructor seeds three data rows, builds default
 * criteria and attaches each criterion to both the template cell and the insertion cell of its
 * column. On load and on Apply, the four config editors are turned back into criteria only if all
 * their entries are valid. The combo box then picks the level: index 0 gives OnLeave, any other
 * index gives Manual. That level is pushed onto the criteria, they are re-attached, and the data
 * rows are rebuilt. Event handlers and the manual buttons call the provider's Validate and report
 * the outcome in the hint label.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Validation;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
	public class ValidationControl : System.Windows.Forms.UserControl
	{
		XceedGroupBox groupBox1;
		XceedGroupBox groupBox2;
		GridControl gridControl1;
		ColumnManagerRow columnManagerRow1;
		DataRow dataRowTemplate1;
		ColumnManagerCell cellcolumnManagerRow1column1;
		Column colProductID;
		ColumnManagerCell cellcolumnManagerRow1column2;
		Column colQuantity;
		ColumnManagerCell cellcolumnManagerRow1column11;
		Column colInventory;
		InsertionRow insertionRow1;
		InsertionCell cellinsertionRow1ProductNumber;
		InsertionCell cellinsertionRow1Inventory;
		XceedOptionsContainer optionsContainer;
		XceedGridContainer gridContainer;
		Column colWeight;
		ColumnManagerCell cellcolumnManagerRow1column12;
		/// <summary>
		/// The single provider that holds the criterion attached to each cell; every check in this
		/// control goes through its Validate overloads.
		/// </summary>
		Xceed.Validation.ValidationProvider validationProvider1;
		DataCell celldataRowTemplate1ProductNumber;
		DataCell celldataRowTemplate1Quantity;
		DataCell celldataRowTemplate1Inventory;
		DataCell celldataRowTemplate1Weight;
		InsertionCell cellinsertionRow1Quantity;
		InsertionCell cellinsertionRow1Weight;
		private Xceed.Editors.WinButton btnSave;
		private System.Windows.Forms.Label label4;
		private Xceed.Editors.WinButton winButton4;
		private Xceed.Editors.WinComboBox cbxValidationLevel;
		/// <summary>
		/// The four criterion fields are replaced rather than changed by ApplyValidationSetting, so
		/// SetCriteria must run after each replacement for the cells to use the new objects.
		/// </summary>
		private Xceed.Validation.ValidationExpression inventoryCriterion;
		private Xceed.Validation.ValidationExpression quantityCriterion;
		private Xceed.Validation.ValidationExpression weightCriterion;
		/// <summary>
		/// Config editors that show a criterion with ExpressionToUI and build a new one with
		/// UIToExpression; their SuggestionText also feeds the hint label.
		/// </summary>
		private Xceed.Grid.Samples.Validation.ValidationConfig validationProductID;
		private Xceed.Grid.Samples.Validation.ValidationConfig validationWeight;
		private Xceed.Grid.Samples.Validation.ValidationConfig validationQuantity;
		private Xceed.Grid.Samples.Validation.ValidationConfig validationInventory;
		private Xceed.Validation.ValidationExpression productIDCriterion;
		private Xceed.Editors.WinButton btnAllGrid;
		private Xceed.Editors.WinButton btnInsertionRow;
		private Xceed.Editors.WinButton btnAllDataRows;
		private System.Windows.Forms.Label lblHint;
		private System.Windows.Forms.Label lblColumn;
		private System.Windows.Forms.Label lblValidationCriteria;
		private System.Windows.Forms.Label lblValidationArguments;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ValidationControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// add data rows after setting the columns
			DataRow newRow;

			// Rows are added after InitializeComponent so the columns exist; cell indices 0 to 3
			// follow the template order ProductNumber, Quantity, Inventory, Weight, and values are
			// strings because every column is initialized as string.
			newRow = gridControl1.DataRows.AddNew();

			newRow.BeginEdit();
			newRow.Cells[0].Value = "99999";
			newRow.Cells[1].Value = "100";
			newRow.Cells[2].Value = "100";
			newRow.Cells[3].Value = "100";
			newRow.EndEdit();

			// Against the default criteria, this row's four-digit ID "9999" fails the five-digit
			// pattern, while the first row's weight 100 exceeds 20 and the third row's quantity
			// 200 exceeds its inventory 100.
			newRow = gridControl1.DataRows.AddNew();

			newRow.BeginEdit();
			newRow.Cells[0].Value = "9999";
			newRow.Cells[1].Value = "200";
			newRow.Cells[2].Value = "201";
			newRow.Cells[3].Value = "20";
			newRow.EndEdit();

			newRow = gridControl1.DataRows.AddNew();

			newRow.BeginEdit();
			newRow.Cells[0].Value = "99997";
			newRow.Cells[1].Value = "200";
			newRow.Cells[2].Value = "100";
			newRow.Cells[3].Value = "20";
			newRow.EndEdit();
			
			// Create the corresponding Validation Expression
			InitialCreateValidationExpressions();
			// Attaches the defaults at once; the Load handler later rebuilds them from the config
			// editors.
			SetCriteria();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ValidationControl));
			this.groupBox1 = new XceedGroupBox();
			this.validationInventory = new Xceed.Grid.Samples.Validation.ValidationConfig();
			this.cbxValidationLevel = new Xceed.Editors.WinComboBox();
			this.winButton4 = new Xceed.Editors.WinButton();
			this.validationWeight = new Xceed.Grid.Samples.Validation.ValidationConfig();
			this.label4 = new System.Windows.Forms.Label();
			this.btnSave = new Xceed.Editors.WinButton();
			this.validationProductID = new Xceed.Grid.Samples.Validation.ValidationConfig();
			this.validationQuantity = new Xceed.Grid.Samples.Validation.ValidationConfig();
			this.lblValidationCriteria = new System.Windows.Forms.Label();
			this.lblValidationArguments = new System.Windows.Forms.Label();
			this.lblColumn = new System.Windows.Forms.Label();
			this.groupBox2 = new XceedGroupBox();
			this.btnAllGrid = new Xceed.Editors.WinButton();
			this.btnAllDataRows = new Xceed.Editors.WinButton();
			this.btnInsertionRow = new Xceed.Editors.WinButton();
			this.gridControl1 = new Xceed.Grid.GridControl();
			this.colProductID = new Xceed.Grid.Column();
			this.colQuantity = new Xceed.Grid.Column();
			this.colInventory = new Xceed.Grid.Column();
			this.colWeight = new Xceed.Grid.Column();
			this.dataRowTemplate1 = new Xceed.Grid.DataRow();
			this.celldataRowTemplate1ProductNumber = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1Quantity = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1Inventory = new Xceed.Grid.DataCell();
			this.celldataRowTemplate1Weight = new Xceed.Grid.DataCell();
			this.columnManagerRow1 = new Xceed.Grid.ColumnManagerRow();
			this.cellcolumnManagerRow1column1 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column2 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column11 = new Xceed.Grid.ColumnManagerCell();
			this.cellcolumnManagerRow1column12 = new Xceed.Grid.ColumnManagerCell();
			this.insertionRow1 = new Xceed.Grid.InsertionRow();
			this.cellinsertionRow1ProductNumber = new Xceed.Grid.InsertionCell();
			this.cellinsertionRow1Quantity = new Xceed.Grid.InsertionCell();
			this.cellinsertionRow1Inventory = new Xceed.Grid.InsertionCell();
			this.cellinsertionRow1Weight = new Xceed.Grid.InsertionCell();
			this.optionsContainer = new XceedOptionsContainer();
			this.lblHint = new System.Windows.Forms.Label();
			this.gridContainer = new XceedGridContainer();
			this.validationProvider1 = new Xceed.Validation.ValidationProvider();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbxValidationLevel)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxValidationLevel.DropDownControl)).BeginInit();
			this.cbxValidationLevel.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).BeginInit();
			this.optionsContainer.SuspendLayout();
			this.gridContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.validationProvider1)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox1.Controls.Add(this.validationInventory);
			this.groupBox1.Controls.Add(this.cbxValidationLevel);
			this.groupBox1.Controls.Add(this.validationWeight);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.btnSave);
			this.groupBox1.Controls.Add(this.validationProductID);
			this.groupBox1.Controls.Add(this.validationQuantity);
			this.groupBox1.Controls.Add(this.lblValidationCriteria);
			this.groupBox1.Controls.Add(this.lblValidationArguments);
			this.groupBox1.Controls.Add(this.lblColumn);
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(768, 176);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Set up validation";
			// 
			// validationInventory
			// 
			this.validationInventory.Location = new System.Drawing.Point(8, 71);
			this.validationInventory.Name = "validationInventory";
			this.validationInventory.Size = new System.Drawing.Size(752, 20);
			this.validationInventory.TabIndex = 0x1;
			this.validationInventory.Title = "Inventory";
			// 
			// cbxValidationLevel
			// 
			this.cbxValidationLevel.AllowFreeText = false;
			this.cbxValidationLevel.Columns.AddRange(new Xceed.Editors.ColumnInfo[] {
																																								new Xceed.Editors.ColumnInfo("Column1", typeof(string), 100, -1, Xceed.Editors.ColumnSortDirection.None, true)});
			this.cbxValidationLevel.Controls.Add(this.cbxValidationLevel.TextBoxArea);
			this.cbxValidationLevel.Controls.Add(this.winButton4);
			this.cbxValidationLevel.DropDownButton = this.winButton4;
			// 
			// cbxValidationLevel.DropDownControl
			// 
			this.cbxValidationLevel.DropDownControl.TabIndex = 0;
			this.cbxValidationLevel.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																																											"Automatic"}));
			this.cbxValidationLevel.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
																																											"Manual"}));
			this.cbxValidationLevel.Location = new System.Drawing.Point(224, 148);
			this.cbxValidationLevel.Name = "cbxValidationLevel";
			this.cbxValidationLevel.Size = new System.Drawing.Size(144, 20);
			this.cbxValidationLevel.TabIndex = 0x4;
			// 
			// cbxValidationLevel.TextBoxArea
			// 
			this.cbxValidationLevel.TextBoxArea.HideCaret = true;
			this.cbxValidationLevel.TextBoxArea.Name = "";
			this.cbxValidationLevel.TextBoxArea.ReadOnly = true;
			this.cbxValidationLevel.TextBoxArea.SelectOnFocus = true;
			this.cbxValidationLevel.TextBoxArea.TabIndex = 0;
			// 
			// winButton4
			// 
			this.winButton4.BackColor = System.Drawing.SystemColors.Control;
			this.winButton4.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.WinXP, Xceed.Editors.ButtonImageType.DownArrowBlue);
			this.winButton4.CanSelect = false;
			this.winButton4.CausesValidation = false;
			this.winButton4.Dock = System.Windows.Forms.DockStyle.Right;
			this.winButton4.ForeColor = System.Drawing.SystemColors.ControlText;
			this.winButton4.Location = new System.Drawing.Point(125, 0);
			this.winButton4.Name = "winButton4";
			this.winButton4.Size = new System.Drawing.Size(17, 18);
			this.winButton4.TabIndex = 0x1;
			// 
			// validationWeight
			// 
			this.validationWeight.Location = new System.Drawing.Point(8, 119);
			this.validationWeight.Name = "validationWeight";
			this.validationWeight.Size = new System.Drawing.Size(752, 20);
			this.validationWeight.TabIndex = 0x3;
			this.validationWeight.Title = "Weight";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(8, 152);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(189, 16);
			this.label4.TabIndex = 15;
			this.label4.Text = "Validation Level";
			// 
			// btnSave
			// 
			this.btnSave.Location = new System.Drawing.Point(552, 144);
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(80, 24);
			this.btnSave.TabIndex = 0x5;
			this.btnSave.Text = "Apply";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// validationProductID
			// 
			this.validationProductID.Location = new System.Drawing.Point(8, 47);
			this.validationProductID.Name = "validationProductID";
			this.validationProductID.Size = new System.Drawing.Size(752, 20);
			this.validationProductID.TabIndex = 0x0;
			this.validationProductID.Title = "Product ID";
			// 
			// validationQuantity
			// 
			this.validationQuantity.Location = new System.Drawing.Point(8, 95);
			this.validationQuantity.Name = "validationQuantity";
			this.validationQuantity.Size = new System.Drawing.Size(752, 20);
			this.validationQuantity.TabIndex = 0x2;
			this.validationQuantity.Title = "Quantity";
			// 
			// lblValidationCriteria
			// 
			this.lblValidationCriteria.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblValidationCriteria.Location = new System.Drawing.Point(113, 25);
			this.lblValidationCriteria.Name = "lblValidationCriteria";
			this.lblValidationCriteria.TabIndex = 1512;
			this.lblValidationCriteria.Text = "Criterion";
			// 
			// lblValidationArguments
			// 
			this.lblValidationArguments.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblValidationArguments.Location = new System.Drawing.Point(401, 25);
			this.lblValidationArguments.Name = "lblValidationArguments";
			this.lblValidationArguments.Size = new System.Drawing.Size(136, 23);
			this.lblValidationArguments.TabIndex = 1513;
			this.lblValidationArguments.Text = "Criterion arguments";
			// 
			// lblColumn
			// 
			this.lblColumn.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblColumn.Location = new System.Drawing.Point(8, 25);
			this.lblColumn.Name = "lblColumn";
			this.lblColumn.Size = new System.Drawing.Size(77, 23);
			this.lblColumn.TabIndex = 1511;
			this.lblColumn.Text = "Column";
			// 
			// groupBox2
			// 
			this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox2.Controls.Add(this.btnAllGrid);
			this.groupBox2.Controls.Add(this.btnAllDataRows);
			this.groupBox2.Controls.Add(this.btnInsertionRow);
			this.groupBox2.Location = new System.Drawing.Point(0, 184);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(768, 56);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Manually validate";
			// 
			// btnAllGrid
			// 
			this.btnAllGrid.Location = new System.Drawing.Point(10, 24);
			this.btnAllGrid.Name = "btnAllGrid";
			this.btnAllGrid.Size = new System.Drawing.Size(88, 24);
			this.btnAllGrid.TabIndex = 0;
			this.btnAllGrid.Text = "All grid";
			this.btnAllGrid.Click += new System.EventHandler(this.btnAllGrid_Click);
			// 
			// btnAllDataRows
			// 
			this.btnAllDataRows.Location = new System.Drawing.Point(105, 24);
			this.btnAllDataRows.Name = "btnAllDataRows";
			this.btnAllDataRows.Size = new System.Drawing.Size(88, 24);
			this.btnAllDataRows.TabIndex = 1;
			this.btnAllDataRows.Text = "Data rows";
			this.btnAllDataRows.Click += new System.EventHandler(this.btnAllDataRows_Click);
			// 
			// btnInsertionRow
			// 
			this.btnInsertionRow.Location = new System.Drawing.Point(200, 24);
			this.btnInsertionRow.Name = "btnInsertionRow";
			this.btnInsertionRow.Size = new System.Drawing.Size(88, 24);
			this.btnInsertionRow.TabIndex = 2;
			this.btnInsertionRow.Text = "Insertion row";
			this.btnInsertionRow.Click += new System.EventHandler(this.btnInsertionRow_Click);
			// 
			// gridControl1
			// 
			this.gridControl1.Columns.AddRange(new Xceed.Grid.Column[] {
																																	this.colProductID,
																																	this.colQuantity,
																																	this.colInventory,
																																	this.colWeight});
			this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
			this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridControl1.FixedHeaderRows.AddRange(new Xceed.Grid.Row[] {
																																				this.columnManagerRow1});
			this.gridControl1.FooterRows.AddRange(new Xceed.Grid.Row[] {
																																 this.insertionRow1});
			this.gridControl1.Location = new System.Drawing.Point(2, 2);
			this.gridControl1.Name = "gridControl1";
			this.gridControl1.SingleClickEdit = true;
			this.gridControl1.Size = new System.Drawing.Size(764, 362);
			this.gridControl1.TabIndex = 0;
			this.gridControl1.UIStyle = Xceed.UI.UIStyle.Office2003;
			this.gridControl1.CurrentColumnChanged += new System.EventHandler(this.gridControl1_CurrentColumnChanged);
			// 
			// colProductID
			// 
			this.colProductID.SortDirection = Xceed.Grid.SortDirection.None;
			this.colProductID.Title = "Product ID";
			this.colProductID.VisibleIndex = 0;
			this.colProductID.Width = 104;
			this.colProductID.Initialize("ProductNumber", typeof(string));
			// 
			// colQuantity
			// 
			this.colQuantity.SortDirection = Xceed.Grid.SortDirection.None;
			this.colQuantity.Title = "Quantity ";
			this.colQuantity.VisibleIndex = 2;
			this.colQuantity.Width = 119;
			this.colQuantity.Initialize("Quantity", typeof(string));
			// 
			// colInventory
			// 
			this.colInventory.SortDirection = Xceed.Grid.SortDirection.None;
			this.colInventory.Title = "Inventory";
			this.colInventory.VisibleIndex = 1;
			this.colInventory.Width = 110;
			this.colInventory.Initialize("Inventory", typeof(string));
			// 
			// colWeight
			// 
			this.colWeight.SortDirection = Xceed.Grid.SortDirection.None;
			this.colWeight.VisibleIndex = 3;
			this.colWeight.Width = 106;
			this.colWeight.Initialize("Weight", typeof(string));
			// 
			// dataRowTemplate1
			// 
			this.dataRowTemplate1.Cells.AddRange(new Xceed.Grid.Cell[] {
																																	 this.celldataRowTemplate1ProductNumber,
																																	 this.celldataRowTemplate1Quantity,
																																	 this.celldataRowTemplate1Inventory,
																																	 this.celldataRowTemplate1Weight});
			this.celldataRowTemplate1ProductNumber.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.celldataRowTemplate1ProductNumber.Initialize("ProductNumber");
			this.celldataRowTemplate1Quantity.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.celldataRowTemplate1Quantity.Initialize("Quantity");
			this.celldataRowTemplate1Inventory.EditLeft += new Xceed.Grid.EditLeftEventHandler(this.celldataRowTemplate1Inventory_EditLeft);
			this.celldataRowTemplate1Inventory.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.celldataRowTemplate1Inventory.Initialize("Inventory");
			this.celldataRowTemplate1Weight.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.celldataRowTemplate1Weight.Initialize("Weight");
			// 
			// columnManagerRow1
			// 
			this.columnManagerRow1.Cells.AddRange(new Xceed.Grid.Cell[] {
																																	 this.cellcolumnManagerRow1column1,
																																	 this.cellcolumnManagerRow1column2,
																																	 this.cellcolumnManagerRow1column11,
																																	 this.cellcolumnManagerRow1column12});
			this.columnManagerRow1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Left;
			this.cellcolumnManagerRow1column1.Initialize("ProductNumber");
			this.cellcolumnManagerRow1column2.Initialize("Quantity");
			this.cellcolumnManagerRow1column11.Initialize("Inventory");
			this.cellcolumnManagerRow1column12.Initialize("Weight");
			// 
			// insertionRow1
			// 
			this.insertionRow1.Cells.AddRange(new Xceed.Grid.Cell[] {
																																this.cellinsertionRow1ProductNumber,
																																this.cellinsertionRow1Quantity,
																																this.cellinsertionRow1Inventory,
																																this.cellinsertionRow1Weight});
			this.insertionRow1.EditCanceled += new System.EventHandler(this.insertionRow1_EditCanceled);
			this.insertionRow1.ValidationError += new Xceed.Grid.RowValidationErrorEventHandler(this.insertionRow1_ValidationError);
			this.insertionRow1.EndingEdit += new System.ComponentModel.CancelEventHandler(this.insertionRow1_EndingEdit);
			this.cellinsertionRow1ProductNumber.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.cellinsertionRow1ProductNumber.Initialize("ProductNumber");
			this.cellinsertionRow1Quantity.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.cellinsertionRow1Quantity.Initialize("Quantity");
			this.cellinsertionRow1Inventory.EditLeft += new Xceed.Grid.EditLeftEventHandler(this.celldataRowTemplate1Inventory_EditLeft);
			this.cellinsertionRow1Inventory.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.cellinsertionRow1Inventory.Initialize("Inventory");
			this.cellinsertionRow1Weight.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
			this.cellinsertionRow1Weight.Initialize("Weight");
			// 
			// optionsContainer
			// 
			this.optionsContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
																																									this.groupBox2,
																																									this.groupBox1});
			this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.optionsContainer.Location = new System.Drawing.Point(0, 0);
			this.optionsContainer.Name = "optionsContainer";
			this.optionsContainer.Size = new System.Drawing.Size(768, 248);
			this.optionsContainer.TabIndex = 0x1;
			// 
			// lblHint
			// 
			this.lblHint.BackColor = System.Drawing.Color.OldLace;
			this.lblHint.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.lblHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblHint.ForeColor = System.Drawing.Color.SaddleBrown;
			this.lblHint.Location = new System.Drawing.Point(2, 344);
			this.lblHint.Name = "lblHint";
			this.lblHint.Size = new System.Drawing.Size(764, 20);
			this.lblHint.TabIndex = 0x10;
			this.lblHint.Text = "Hint: Enter invalid values to try automatic and manual validation levels";
			this.lblHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// gridContainer
			// 
			this.gridContainer.Controls.AddRange(new System.Windows.Forms.Control[] {
																																								this.lblHint,
																																								this.gridControl1});
			this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.gridContainer.Location = new System.Drawing.Point(0, 248);
			this.gridContainer.Name = "gridContainer";
			this.gridContainer.Size = new System.Drawing.Size(768, 366);
			this.gridContainer.TabIndex = 0;
			// 
			// validationProvider1
			// 
			this.validationProvider1.Icon = ((System.Drawing.Icon)(resources.GetObject("validationProvider1.Icon")));
			// 
			// ValidationControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																																 this.gridContainer,
																																 this.optionsContainer});
			this.Name = "ValidationControl";
			this.Size = new System.Drawing.Size(768, 614);
			this.Load += new System.EventHandler(this.ValidationControl_Load);
			this.groupBox1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.cbxValidationLevel.DropDownControl)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cbxValidationLevel)).EndInit();
			this.cbxValidationLevel.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.gridControl1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.dataRowTemplate1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.columnManagerRow1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.insertionRow1)).EndInit();
			this.optionsContainer.ResumeLayout(false);
			this.gridContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.validationProvider1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Snapshots each data row's four values, clears the rows and the insertion row's error
		/// marks, then re-adds the rows from the snapshot. AssignCriteria calls it after
		/// SetCriteria, so the rows are recreated once the new criteria are attached.
		/// </summary>
		private void ResetGrid()
		{
			ArrayList rowValues = new ArrayList();

			foreach( DataRow row in this.gridControl1.DataRows )
			{
				rowValues.Add( new object[]
												 { 
												   row.Cells[0].Value,
												   row.Cells[1].Value,
												   row.Cells[2].Value,
												   row.Cells[3].Value
												 } );
			}

			// Clearing happens only after every value has been copied into rowValues.
			this.gridControl1.DataRows.Clear();

			this.insertionRow1.Cells[0].ResetErrorDescription();
			this.insertionRow1.Cells[1].ResetErrorDescription();
			this.insertionRow1.Cells[2].ResetErrorDescription();
			this.insertionRow1.Cells[3].ResetErrorDescription();
			// The row-level error is reset as well as the errors on all four insertion cells.
			this.insertionRow1.ResetErrorDescription();

			DataRow newRow;

			foreach( object[] currentRowValues in rowValues )
			{
				newRow = this.gridControl1.DataRows.AddNew();
				newRow.BeginEdit();
				newRow.Cells[0].Value = currentRowValues[0];
				newRow.Cells[1].Value = currentRowValues[1];
				newRow.Cells[2].Value = currentRowValues[2];
				newRow.Cells[3].Value = currentRowValues[3];
				newRow.EndEdit();
			}
		}

		/// <summary>
		/// Builds the four default criteria, each with RequiredField set; the Load handler then
		/// loads them into the config editors.
		/// </summary>
		public void InitialCreateValidationExpressions()
		{
			ValidationCriterion criterion;

			// Product code (5 Digits) Criterion
			criterion = new Xceed.Validation.RegularExpressionCriterion();

			( criterion as Xceed.Validation.RegularExpressionCriterion ).CriterionName = "Product code (5 Digits) Criterion";
			( criterion as Xceed.Validation.RegularExpressionCriterion ).RegularExpression = @"^\d{5}$";
			( criterion as Xceed.Validation.RegularExpressionCriterion ).RequiredField = true;

			// The pattern accepts exactly five digits, so "99999" passes and "9999" fails.
			this.productIDCriterion = criterion;

			// Quantity Criterion
			criterion = new Xceed.Validation.InputCellValueCriterion();

			( criterion as Xceed.Validation.InputCellValueCriterion ).CriterionName = "Quantity Criterion";
			( criterion as Xceed.Validation.InputCellValueCriterion ).FieldName = "Inventory";
			( criterion as Xceed.Validation.InputCellValueCriterion ).Operator = Xceed.Validation.CompareValueOperator.LessThanOrEqual;
			( criterion as Xceed.Validation.InputCellValueCriterion ).RequiredField = true;
 
			// Compares this cell against the Inventory cell of the same row with LessThanOrEqual,
			// so quantity 200 with inventory 100 fails.
			this.quantityCriterion = criterion;
 
			// Inventory Criterion
			criterion = new Xceed.Validation.ConstantValueCriterion();

			( criterion as Xceed.Validation.ConstantValueCriterion ).Constant = 0;
			( criterion as Xceed.Validation.ConstantValueCriterion ).CriterionName = "Inventory Criterion";
			( criterion as Xceed.Validation.ConstantValueCriterion ).Operator = Xceed.Validation.CompareValueOperator.GreaterThanOrEqual;
			( criterion as Xceed.Validation.ConstantValueCriterion ).RequiredField = true;
 
			// Inventory must be greater than or equal to 0.
			this.inventoryCriterion = criterion;

			// Weight Criterion
			criterion = new Xceed.Validation.ConstantValueCriterion();

			( criterion as Xceed.Validation.ConstantValueCriterion ).CriterionName = "Weight Criterion";
			( criterion as Xceed.Validation.ConstantValueCriterion ).Constant = 20;
			( criterion as Xceed.Validation.ConstantValueCriterion ).Operator = Xceed.Validation.CompareValueOperator.LessThanOrEqual;
			( criterion as Xceed.Validation.ConstantValueCriterion ).RequiredField = true;
 
			// Weight must be less than or equal to 20.
			this.weightCriterion = criterion;
		}

		/// <summary>
		/// The order matters: the level is set on the current criterion objects, those objects are
		/// attached to the cells, and then the rows are rebuilt.
		/// </summary>
		private void AssignCriteria( ValidationLevel validationLevel )
		{
			quantityCriterion.ValidationLevel = validationLevel;
			inventoryCriterion.ValidationLevel = validationLevel;
			productIDCriterion.ValidationLevel = validationLevel;
			weightCriterion.ValidationLevel = validationLevel;

			SetCriteria();

			ResetGrid();
		}

		private void btnAllGrid_Click( object sender, System.EventArgs e )
		{
			// typeof(InsertionCell) is passed as the third argument only while the insertion row
			// is not being edited; otherwise the argument is null.
			Type scope = null;
			
			if( !this.insertionRow1.IsBeingEdited )
				scope = typeof( InsertionCell );

			if( this.validationProvider1.Validate( this.gridControl1, true, scope ) )
				this.lblHint.Text = "Hint: Validation was performed on the grid, and all fields were valid.";
			else
				this.lblHint.Text = "Hint: Validation was performed on the grid, and some fields were invalid.";
		}

		/// <summary>
		/// Validates the insertion row with both flags true; the hint reports whether every field
		/// passed.
		/// </summary>
		private void btnInsertionRow_Click( object sender, System.EventArgs e )
		{
			if( this.validationProvider1.Validate( this.insertionRow1, true, true ) )
				this.lblHint.Text = "Hint: Validation was performed on the insertion row, and all fields were valid.";
			else
				this.lblHint.Text = "Hint: Validation was performed on the insertion row, and some fields were invalid.";
		}

		private void btnAllDataRows_Click( object sender, System.EventArgs e )
		{
			bool validationOk = true;

			foreach( DataRow dataRow in this.gridControl1.DataRows )
			{
				// The non-short-circuit &= makes Validate run on every row even after one has
				// failed.
				validationOk &= this.validationProvider1.Validate( dataRow, true, true );
			}

			if( validationOk )
				this.lblHint.Text = "Hint: Validation was performed on each data row, and all fields were valid.";
			else
				this.lblHint.Text = "Hint: Validation was performed on each data row, and some fields were invalid.";
		}

		/// <summary>
		/// Shared EnteringEdit handler for all eight template and insertion cells.
		/// </summary>
		private void UpdateCellHint_EnteringEdit( object sender, Xceed.Grid.EnteringEditEventArgs e )
		{
			this.UpdateCellHint();
		}

		private void txbMaxWeight_Enter( object sender, System.EventArgs e )
		{
			this.lblHint.Text = "Hint: Enter the upper bound value for entries in the Weight column.";
		}

		/// <summary>
		/// Attached to the Inventory cell of both the template and the insertion row. Because the
		/// Quantity criterion compares against Inventory, a finished Inventory edit re-validates
		/// that row's Quantity cell, but only if Quantity holds a value other than its NullValue.
		/// </summary>
		private void celldataRowTemplate1Inventory_EditLeft( object sender, Xceed.Grid.EditLeftEventArgs e )
		{
			Cell templateCell = sender as Cell;
			Xceed.Grid.Cell changedCell = templateCell.ParentRow.Cells[ "Quantity" ];

			// If the Quantity cell value is defined, then revalidate it...
			if( changedCell.Value != changedCell.NullValue )
			{
				// Index 1 is Manual, so under manual validation the Quantity cell is not
				// re-checked here.
				if( this.cbxValidationLevel.SelectedIndex != 1 ) // i.e. the validation is not being done manually...
					this.validationProvider1.Validate( changedCell, true, true );
			}
		}

		/// <summary>
		/// Builds the hint from the current column and that column's config SuggestionText; for any
		/// other column, or no column, the text is left as it was.
		/// </summary>
		private void UpdateCellHint()
		{
			//Prevent from firing when form is being resized.
			if( this.gridControl1.Visible == false )
			{
				return;
			}
		
			Column column = this.gridControl1.CurrentColumn;

			if( column == this.colInventory )
				this.lblHint.Text = "Hint: Enter the inventory, which " + ( this.validationInventory ).SuggestionText;
			else if( column == this.colProductID )
				this.lblHint.Text = "Hint: Enter the product numbers, which " + ( this.validationProductID ).SuggestionText;
			else if( column == this.colQuantity )
				this.lblHint.Text = "Hint: Enter the number of units, which " + ( this.validationQuantity ).SuggestionText;
			else if( column == this.colWeight )
				this.lblHint.Text = "Hint: Enter the weight, which " + ( this.validationWeight ).SuggestionText;
		}

		private void gridControl1_CurrentColumnChanged( object sender, System.EventArgs e )
		{
			// Skipped until the grid has a handle, so changes made during construction do not
			// update the hint.
			if( this.gridControl1.IsHandleCreated )
				this.UpdateCellHint();
		}

		/// <summary>
		/// Unless the level is Manual, every cell of the insertion row is validated before the row
		/// commits, and any failure cancels the end of the edit.
		/// </summary>
		private void insertionRow1_EndingEdit( object sender, System.ComponentModel.CancelEventArgs e )
		{
			if( this.cbxValidationLevel.SelectedIndex != 1 ) // i.e. the validations are not being done manually...
			{
				CellRow currentRow = sender as CellRow;

				bool isValid = true;

				// &= is used so that every cell is validated and marked, not just the cells up to
				// the first failure.
				foreach( Cell currentCell in currentRow.Cells )
					isValid &= this.validationProvider1.Validate( currentCell, true, true );

				e.Cancel = ( isValid == false );
			}
		}

		private void insertionRow1_ValidationError( object sender, Xceed.Grid.RowValidationErrorEventArgs e )
		{
			// Sets CancelEdit to false on each row validation error, so that error does not cancel
			// the insertion row's edit.
			e.CancelEdit = false;
		}

		private void insertionRow1_EditCanceled(object sender, System.EventArgs e)
		{
			// Clears the error text on every insertion cell when its edit is canceled, so no marks
			// stay on an empty row.
			CellRow currentRow = sender as CellRow;

			foreach( Cell currentCell in currentRow.Cells )
				currentCell.ErrorDescription = string.Empty;
		}

		/// <summary>
		/// Order: style the grid, select Automatic, copy the current criteria into the editors,
		/// then apply. ApplyValidationSetting reads both the editors and the selected index, so
		/// both must be set first.
		/// </summary>
		private void ValidationControl_Load( object sender, System.EventArgs e )
		{
			XceedGridContainer.SetGridStyle( this.gridControl1 );

			this.cbxValidationLevel.SelectedIndex = 0;

			this.validationInventory.ExpressionToUI( this.inventoryCriterion );
			this.validationQuantity.ExpressionToUI( this.quantityCriterion );
			this.validationProductID.ExpressionToUI( this.productIDCriterion );
			this.validationWeight.ExpressionToUI( this.weightCriterion );

			this.ApplyValidationSetting();
		}

		/// <summary>
		/// Each column's template cell and insertion cell get the same criterion object, so one
		/// level change affects both.
		/// </summary>
		private void SetCriteria()
		{
			this.validationProvider1.SetValidationExpression( this.celldataRowTemplate1ProductNumber, this.productIDCriterion );
			this.validationProvider1.SetValidationExpression( this.celldataRowTemplate1Quantity, this.quantityCriterion );
			this.validationProvider1.SetValidationExpression( this.celldataRowTemplate1Inventory, this.inventoryCriterion );
			this.validationProvider1.SetValidationExpression( this.celldataRowTemplate1Weight, this.weightCriterion );

			this.validationProvider1.SetValidationExpression( this.cellinsertionRow1ProductNumber, this.productIDCriterion );
			this.validationProvider1.SetValidationExpression( this.cellinsertionRow1Quantity, this.quantityCriterion );
			this.validationProvider1.SetValidationExpression( this.cellinsertionRow1Inventory, this.inventoryCriterion );
			this.validationProvider1.SetValidationExpression( this.cellinsertionRow1Weight, this.weightCriterion );
		}

		private void btnSave_Click( object sender, System.EventArgs e )
		{
			this.ApplyValidationSetting();
		}

		/// <summary>
		/// If any editor reports invalid entries, nothing is rebuilt and the previous criteria and
		/// level stay in force.
		/// </summary>
		private void ApplyValidationSetting()
		{
			// If valid, we can build the criteria with the values...
			bool valid = this.validationProductID.EntriesAreValid;

			valid &= this.validationInventory.EntriesAreValid;
			valid &= this.validationQuantity.EntriesAreValid;
			valid &= this.validationWeight.EntriesAreValid;
			
			if( valid )
			{
				// Must set the expression differently for every cell...
				this.productIDCriterion = this.validationProductID.UIToExpression();
				this.inventoryCriterion = this.validationInventory.UIToExpression();
				this.quantityCriterion = this.validationQuantity.UIToExpression();
				this.weightCriterion = this.validationWeight.UIToExpression();

				this.SetValidationLevel();
			}
		}

		/// <summary>
		/// Index 0 gives OnLeave and disables the manual buttons. Any other index, including -1
		/// when nothing is selected, gives Manual and enables them.
		/// </summary>
		private void SetValidationLevel()
		{
			// Perform the validation again, according to the selected state...
			int iSelectedIndex = this.cbxValidationLevel.SelectedIndex;

			if( iSelectedIndex == 0 )
			{
				this.lblHint.Text = "Hint: Automatic level validation is performed when an input control loses focus.";

				this.btnAllDataRows.Enabled = false;
				this.btnInsertionRow.Enabled = false;
				this.btnAllGrid.Enabled = false;

				// AssignCriteria re-attaches the criteria and rebuilds the rows.
				this.AssignCriteria( Xceed.Validation.ValidationLevel.OnLeave );
			}
			else
			{
				this.lblHint.Text = "Hint: Manual validation level is performed when a validation method is called.";

				this.btnAllDataRows.Enabled = true;
				this.btnInsertionRow.Enabled = true;
				this.btnAllGrid.Enabled = true;

				this.AssignCriteria( Xceed.Validation.ValidationLevel.Manual );
			}
		}
	}
}
