/*
 * Lets the user set up validation rules for a four-column product grid and switch between
 * automatic and manual validation. The constructor adds three sample rows, builds default criteria
 * and registers them with the validation provider for the template cells and the insertion-row
 * cells. On Load, the criteria are pushed into the four ValidationConfig editors.
 * ApplyValidationSetting then reads them back, sets the validation level, re-registers the
 * criteria and rebuilds the rows. The four criterion fields are shared state: Apply replaces them,
 * and SetCriteria must run afterwards so the provider holds the current objects.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.UI;
using Xceed.Validation;

namespace Xceed.Grid.Samples
{
  public class ValidationControl : UserControl
  {
    private XceedGroupBox groupBox1;
    private XceedGroupBox groupBox2;
    private Xceed.Grid.GridControl gridControl1;
    private Xceed.Grid.ColumnManagerRow columnManagerRow1;
    private Xceed.Grid.DataRow dataRowTemplate1;
    private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column1;
    private Xceed.Grid.Column colProductID;
    private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column2;
    private Xceed.Grid.Column colQuantity;
    private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column11;
    private Xceed.Grid.Column colInventory;
    private Xceed.Grid.InsertionRow insertionRow1;
    private Xceed.Grid.InsertionCell cellinsertionRow1ProductNumber;
    private Xceed.Grid.InsertionCell cellinsertionRow1Inventory;
    private XceedOptionsContainer optionsContainer;
    private XceedGridContainer gridContainer;
    private Xceed.Grid.Column colWeight;
    private Xceed.Grid.ColumnManagerCell cellcolumnManagerRow1column12;
    private Xceed.Validation.ValidationProvider validationProvider1;
    private Xceed.Grid.DataCell celldataRowTemplate1ProductNumber;
    private Xceed.Grid.DataCell celldataRowTemplate1Quantity;
    private Xceed.Grid.DataCell celldataRowTemplate1Inventory;
    private Xceed.Grid.DataCell celldataRowTemplate1Weight;
    private Xceed.Grid.InsertionCell cellinsertionRow1Quantity;
    private Xceed.Grid.InsertionCell cellinsertionRow1Weight;
    private Xceed.Editors.WinButton btnSave;
    private System.Windows.Forms.Label label4;
    private Xceed.Editors.WinButton winButton4;
    private Xceed.Editors.WinComboBox cbxValidationLevel;
    private Xceed.Validation.ValidationExpression inventoryCriterion;
    private Xceed.Validation.ValidationExpression quantityCriterion;
    private Xceed.Validation.ValidationExpression weightCriterion;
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
    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Cell indexes 0 to 3 follow the template's cell order: ProductNumber, Quantity, Inventory,
    /// Weight. For example, "9999" has four digits and fails the default ^\d{5}$ product rule,
    /// while "99999" and "99997" match it.
    /// </summary>
    public ValidationControl()
    {
      // This call is required by the Windows.Forms Designer.
      InitializeComponent();

      Xceed.Grid.DataRow dataRow = gridControl1.DataRows.AddNew();
      dataRow.BeginEdit();
      dataRow.Cells[ 0 ].Value = "99999";
      dataRow.Cells[ 1 ].Value = "100";
      dataRow.Cells[ 2 ].Value = "100";
      dataRow.Cells[ 3 ].Value = "100";
      dataRow.EndEdit();

      Xceed.Grid.DataRow dataRow2 = gridControl1.DataRows.AddNew();
      dataRow2.BeginEdit();
      dataRow2.Cells[ 0 ].Value = "9999";
      dataRow2.Cells[ 1 ].Value = "200";
      dataRow2.Cells[ 2 ].Value = "201";
      dataRow2.Cells[ 3 ].Value = "20";
      dataRow2.EndEdit();

      Xceed.Grid.DataRow dataRow3 = gridControl1.DataRows.AddNew();
      dataRow3.BeginEdit();
      dataRow3.Cells[ 0 ].Value = "99997";
      dataRow3.Cells[ 1 ].Value = "200";
      dataRow3.Cells[ 2 ].Value = "100";
      dataRow3.Cells[ 3 ].Value = "20";
      dataRow3.EndEdit();

      // The criteria must exist before SetCriteria runs; the fields are null until this call.
      this.InitialCreateValidationExpressions();

      this.SetCriteria();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( components != null )
        {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    /// <summary>
    /// Designer-built layout. Columns display Inventory before Quantity through VisibleIndex, but
    /// cells are added to both rows in ProductNumber, Quantity, Inventory, Weight order. All eight
    /// editable cells share one EnteringEdit hint handler, and the two Inventory cells share an
    /// EditLeft handler. The level combo lists "Automatic" at index 0 and "Manual" at index 1,
    /// which the handlers compare against.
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
      this.validationInventory.TabIndex = 1;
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
      this.cbxValidationLevel.DropDownControl.TabIndex = 0;
      this.cbxValidationLevel.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
            "Automatic"}));
      this.cbxValidationLevel.Items.Add(new Xceed.Editors.ComboBoxItem(new object[] {
            "Manual"}));
      this.cbxValidationLevel.Location = new System.Drawing.Point(224, 148);
      this.cbxValidationLevel.Name = "cbxValidationLevel";
      this.cbxValidationLevel.Size = new System.Drawing.Size(144, 20);
      this.cbxValidationLevel.TabIndex = 4;
      this.cbxValidationLevel.TextBoxArea.HideCaret = true;
      this.cbxValidationLevel.TextBoxArea.Name = "";
      this.cbxValidationLevel.TextBoxArea.ReadOnly = true;
      this.cbxValidationLevel.TextBoxArea.SelectOnFocus = true;
      this.cbxValidationLevel.TextBoxArea.TabIndex = 0;
      // 
      // winButton4
      // 
      this.winButton4.BackColor = System.Drawing.SystemColors.Control;
      this.winButton4.ButtonType = new Xceed.Editors.ButtonType(Xceed.Editors.ButtonBackgroundImageType.Others, Xceed.Editors.ButtonImageType.Bitmap);
      this.winButton4.CanSelect = false;
      this.winButton4.CausesValidation = false;
      this.winButton4.Dock = System.Windows.Forms.DockStyle.Right;
      this.winButton4.ForeColor = System.Drawing.SystemColors.ControlText;
      this.winButton4.Location = new System.Drawing.Point(125, 0);
      this.winButton4.Name = "winButton4";
      this.winButton4.Size = new System.Drawing.Size(17, 18);
      this.winButton4.TabIndex = 1;
      // 
      // validationWeight
      // 
      this.validationWeight.Location = new System.Drawing.Point(8, 119);
      this.validationWeight.Name = "validationWeight";
      this.validationWeight.Size = new System.Drawing.Size(752, 20);
      this.validationWeight.TabIndex = 3;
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
      this.btnSave.TabIndex = 5;
      this.btnSave.Text = "Apply";
      this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
      // 
      // validationProductID
      // 
      this.validationProductID.Location = new System.Drawing.Point(8, 47);
      this.validationProductID.Name = "validationProductID";
      this.validationProductID.Size = new System.Drawing.Size(752, 20);
      this.validationProductID.TabIndex = 0;
      this.validationProductID.Title = "Product ID";
      // 
      // validationQuantity
      // 
      this.validationQuantity.Location = new System.Drawing.Point(8, 95);
      this.validationQuantity.Name = "validationQuantity";
      this.validationQuantity.Size = new System.Drawing.Size(752, 20);
      this.validationQuantity.TabIndex = 2;
      this.validationQuantity.Title = "Quantity";
      // 
      // lblValidationCriteria
      // 
      this.lblValidationCriteria.Font = new Font("Verdana", 8.25f, FontStyle.Bold
        , GraphicsUnit.Point, ((byte)(0)));
      this.lblValidationCriteria.Location = new System.Drawing.Point(113, 25);
      this.lblValidationCriteria.Name = "lblValidationCriteria";
      this.lblValidationCriteria.TabIndex = 1512;
      this.lblValidationCriteria.Text = "Criterion";
      // 
      // lblValidationArguments
      // 
      this.lblValidationArguments.Font = new Font("Verdana", 8.25f, FontStyle.Bold
        , GraphicsUnit.Point, ((byte)(0)));
      this.lblValidationArguments.Location = new System.Drawing.Point(401, 25);
      this.lblValidationArguments.Name = "lblValidationArguments";
      this.lblValidationArguments.Size = new System.Drawing.Size(136, 23);
      this.lblValidationArguments.TabIndex = 1513;
      this.lblValidationArguments.Text = "Criterion arguments";
      // 
      // lblColumn
      // 
      this.lblColumn.Font = new Font("Verdana", 8.25f, FontStyle.Bold, GraphicsUnit.Point
        , ((byte)(0)));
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
      this.gridControl1.Columns.Add(this.colProductID);
      this.gridControl1.Columns.Add(this.colQuantity);
      this.gridControl1.Columns.Add(this.colInventory);
      this.gridControl1.Columns.Add(this.colWeight);
      this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedHeaderRows.Add(this.columnManagerRow1);
      this.gridControl1.FooterRows.Add(this.insertionRow1);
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
      this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1ProductNumber);
      this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1Quantity);
      this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1Inventory);
      this.dataRowTemplate1.Cells.Add(this.celldataRowTemplate1Weight);
      // 
      // celldataRowTemplate1ProductNumber
      // 
      this.celldataRowTemplate1ProductNumber.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.celldataRowTemplate1ProductNumber.Initialize("ProductNumber");
      // 
      // celldataRowTemplate1Quantity
      // 
      this.celldataRowTemplate1Quantity.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.celldataRowTemplate1Quantity.Initialize("Quantity");
      // 
      // celldataRowTemplate1Inventory
      // 
      this.celldataRowTemplate1Inventory.EditLeft += new Xceed.Grid.EditLeftEventHandler(this.celldataRowTemplate1Inventory_EditLeft);
      this.celldataRowTemplate1Inventory.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.celldataRowTemplate1Inventory.Initialize("Inventory");
      // 
      // celldataRowTemplate1Weight
      // 
      this.celldataRowTemplate1Weight.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.celldataRowTemplate1Weight.Initialize("Weight");
      // 
      // columnManagerRow1
      // 
      this.columnManagerRow1.Cells.Add(this.cellcolumnManagerRow1column1);
      this.columnManagerRow1.Cells.Add(this.cellcolumnManagerRow1column2);
      this.columnManagerRow1.Cells.Add(this.cellcolumnManagerRow1column11);
      this.columnManagerRow1.Cells.Add(this.cellcolumnManagerRow1column12);
      this.columnManagerRow1.HorizontalAlignment = Xceed.Grid.HorizontalAlignment.Center;
      // 
      // cellcolumnManagerRow1column1
      // 
      this.cellcolumnManagerRow1column1.Initialize("ProductNumber");
      // 
      // cellcolumnManagerRow1column2
      // 
      this.cellcolumnManagerRow1column2.Initialize("Quantity");
      // 
      // cellcolumnManagerRow1column11
      // 
      this.cellcolumnManagerRow1column11.Initialize("Inventory");
      // 
      // cellcolumnManagerRow1column12
      // 
      this.cellcolumnManagerRow1column12.Initialize("Weight");
      // 
      // insertionRow1
      // 
      this.insertionRow1.Cells.Add(this.cellinsertionRow1ProductNumber);
      this.insertionRow1.Cells.Add(this.cellinsertionRow1Quantity);
      this.insertionRow1.Cells.Add(this.cellinsertionRow1Inventory);
      this.insertionRow1.Cells.Add(this.cellinsertionRow1Weight);
      this.insertionRow1.EditCanceled += new System.EventHandler(this.insertionRow1_EditCanceled);
      this.insertionRow1.ValidationError += new Xceed.Grid.RowValidationErrorEventHandler(this.insertionRow1_ValidationError);
      this.insertionRow1.EndingEdit += new System.ComponentModel.CancelEventHandler(this.insertionRow1_EndingEdit);
      // 
      // cellinsertionRow1ProductNumber
      // 
      this.cellinsertionRow1ProductNumber.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.cellinsertionRow1ProductNumber.Initialize("ProductNumber");
      // 
      // cellinsertionRow1Quantity
      // 
      this.cellinsertionRow1Quantity.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.cellinsertionRow1Quantity.Initialize("Quantity");
      // 
      // cellinsertionRow1Inventory
      // 
      this.cellinsertionRow1Inventory.EditLeft += new Xceed.Grid.EditLeftEventHandler(this.celldataRowTemplate1Inventory_EditLeft);
      this.cellinsertionRow1Inventory.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.cellinsertionRow1Inventory.Initialize("Inventory");
      // 
      // cellinsertionRow1Weight
      // 
      this.cellinsertionRow1Weight.EnteringEdit += new Xceed.Grid.EnteringEditEventHandler(this.UpdateCellHint_EnteringEdit);
      this.cellinsertionRow1Weight.Initialize("Weight");
      // 
      // optionsContainer
      // 
      this.optionsContainer.Controls.Add(this.groupBox2);
      this.optionsContainer.Controls.Add(this.groupBox1);
      this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.optionsContainer.Location = new System.Drawing.Point(0, 0);
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new System.Drawing.Size(768, 248);
      this.optionsContainer.TabIndex = 1;
      // 
      // lblHint
      // 
      this.lblHint.BackColor = Color.OldLace;
      this.lblHint.Dock = DockStyle.Bottom;
      this.lblHint.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.lblHint.ForeColor = Color.SaddleBrown;
      this.lblHint.Location = new System.Drawing.Point(2, 344);
      this.lblHint.Name = "lblHint";
      this.lblHint.Size = new System.Drawing.Size(764, 20);
      this.lblHint.TabIndex = 16;
      this.lblHint.Text = "Hint: Enter invalid values to try automatic and manual validation levels";
      this.lblHint.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // gridContainer
      // 
      this.gridContainer.Controls.Add(this.lblHint);
      this.gridContainer.Controls.Add(this.gridControl1);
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
      this.Controls.Add(this.gridContainer);
      this.Controls.Add(this.optionsContainer);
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

    #region Utility methods

    /// <summary>
    /// Rebuilds every data row through AddNew with the same values, and clears the insertion row's
    /// cell and row errors. An empty grid just ends up empty.
    /// </summary>
    private void ResetGrid()
    {
      // Values are copied out first because Clear below discards the row objects.
      ArrayList previousRows = new ArrayList();

      foreach( Xceed.Grid.DataRow dataRow in gridControl1.DataRows )
      {
        // Only four cells are copied, matching the four columns.
        previousRows.Add( new object[]
        {
          dataRow.Cells[0].Value,
          dataRow.Cells[1].Value,
          dataRow.Cells[2].Value,
          dataRow.Cells[3].Value
        } );
      }

      gridControl1.DataRows.Clear();

      // Reset the insertion row
      this.insertionRow1.Cells[0].ResetErrorDescription();
      this.insertionRow1.Cells[1].ResetErrorDescription();
      this.insertionRow1.Cells[2].ResetErrorDescription();
      this.insertionRow1.Cells[3].ResetErrorDescription();
      insertionRow1.ResetErrorDescription();

      foreach( object[] itemValues in previousRows )
      {
        Xceed.Grid.DataRow addedRow = gridControl1.DataRows.AddNew();
        addedRow.BeginEdit();
        addedRow.Cells[0].Value = itemValues[0];
        addedRow.Cells[1].Value = itemValues[1];
        addedRow.Cells[2].Value = itemValues[2];
        addedRow.Cells[3].Value = itemValues[3];
        addedRow.EndEdit();
      }
    }

    #region CreateValidationExpressions Members
    /// <summary>
    /// Defaults: product ID must be exactly five digits, Quantity is compared with LessThan against
    /// the Inventory field, Inventory is compared GreaterOrEqual to 0, and Weight is compared
    /// LessThan 20. All four are required. Each cast targets the object just created, so it never
    /// yields null.
    /// </summary>
    public void InitialCreateValidationExpressions()
    {
      this.productIDCriterion = new RegularExpressionCriterion();

      RegularExpressionCriterion productIDCriterionConvert = this.productIDCriterion as RegularExpressionCriterion;
      productIDCriterionConvert.CriterionName = "Product code (5 Digits) Criterion";
      productIDCriterionConvert.RegularExpression = @"^\d{5}$";
      productIDCriterionConvert.RequiredField = true;

      this.quantityCriterion = new InputCellValueCriterion();
      InputCellValueCriterion quantityCriterionConvert = this.quantityCriterion as InputCellValueCriterion;
      quantityCriterionConvert.CriterionName = "Quantity Criterion";
      quantityCriterionConvert.FieldName = "Inventory";
      quantityCriterionConvert.Operator = CompareValueOperator.LessThan;
      quantityCriterionConvert.RequiredField = true;

      this.inventoryCriterion = new ConstantValueCriterion();
      ConstantValueCriterion inventoryCriterionConvert = this.inventoryCriterion as ConstantValueCriterion;
      inventoryCriterionConvert.Constant = 0;
      inventoryCriterionConvert.CriterionName = "Inventory Criterion";
      inventoryCriterionConvert.Operator = CompareValueOperator.GreaterOrEqual;
      inventoryCriterionConvert.RequiredField = true;

      this.weightCriterion = new ConstantValueCriterion();
      ConstantValueCriterion weightCriterionConvert = this.weightCriterion as ConstantValueCriterion;
      weightCriterionConvert.CriterionName = "Weight Criterion";
      weightCriterionConvert.Constant = 20;
      weightCriterionConvert.Operator = CompareValueOperator.LessThan;
      weightCriterionConvert.RequiredField = true;
    }

    /// <summary>
    /// Sets the level on whatever objects the fields hold now, registers them through SetCriteria,
    /// then rebuilds the rows.
    /// </summary>
    private void AssignCriteria( ValidationLevel validationLevel )
    {
      this.quantityCriterion.ValidationLevel = validationLevel;
      this.inventoryCriterion.ValidationLevel = validationLevel;
      this.productIDCriterion.ValidationLevel = validationLevel;
      this.weightCriterion.ValidationLevel = validationLevel;

      this.SetCriteria();
      this.ResetGrid();
    }
    #endregion
    #endregion //Utility methods

    #region Events handlers

    /// <summary>
    /// Unless the insertion row is being edited, InsertionCell is passed as a type to skip.
    /// Otherwise the array holds only null and the insertion cells are validated too.
    /// </summary>
    private void btnAllGrid_Click( object sender, EventArgs e )
    {
      Type skipType = null;

      if( !this.insertionRow1.IsBeingEdited )
      {
        skipType = typeof( InsertionCell );
      }

      if( validationProvider1.Validate( this.gridControl1, true, new object[] { skipType } ) )
      {
        lblHint.Text = "Hint: Validation was performed on the grid, and all fields were valid.";
      }
      else
      {
        lblHint.Text = "Hint: Validation was performed on the grid, and some fields were invalid.";
      }
    }

    private void btnInsertionRow_Click( object sender, EventArgs e )
    {
      if( validationProvider1.Validate( this.insertionRow1, true, true ) )
      {
        lblHint.Text = "Hint: Validation was performed on the insertion row, and all fields were valid.";
      }
      else
      {
        lblHint.Text = "Hint: Validation was performed on the insertion row, and some fields were invalid.";
      }
    }

    /// <summary>
    /// Using &amp;= instead of &amp;&amp; means every row is validated even after one fails. With
    /// no rows, allValid stays true.
    /// </summary>
    private void btnAllDataRows_Click( object sender, EventArgs e )
    {
      bool allValid = true;

      foreach( Xceed.Grid.DataRow dataRow in gridControl1.DataRows )
      {
        allValid &= validationProvider1.Validate( dataRow, true, true );
      }

      if( allValid )
      {
        lblHint.Text = "Hint: Validation was performed on each data row, and all fields were valid.";
      }
      else
      {
        lblHint.Text = "Hint: Validation was performed on each data row, and some fields were invalid.";
      }
    }

    private void UpdateCellHint_EnteringEdit( object sender, EnteringEditEventArgs e )
    {
      this.UpdateCellHint();
    }

    private void txbMaxWeight_Enter( object sender, System.EventArgs e )
    {
      lblHint.Text = "Hint: Enter the upper bound value for entries in the Weight column.";
    }

    /// <summary>
    /// Quantity's criterion depends on the Inventory field, so leaving an Inventory cell rechecks
    /// Quantity in the same row. ParentRow makes this work for both data rows and the insertion
    /// row. The recheck is skipped when Quantity is null or the level combo is on Manual (index 1).
    /// </summary>
    private void celldataRowTemplate1Inventory_EditLeft( object sender, EditLeftEventArgs e )
    {
      Xceed.Grid.Cell quantityCell = ( sender as Xceed.Grid.Cell ).ParentRow.Cells[ "Quantity" ];

      if( quantityCell.Value != quantityCell.NullValue && this.cbxValidationLevel.SelectedIndex != 1 )
      {
        validationProvider1.Validate( quantityCell, true, true );
      }
    }

    /// <summary>
    /// Builds the hint from the matching editor's SuggestionText. Any other column, or a hidden
    /// grid, leaves the hint unchanged.
    /// </summary>
    private void UpdateCellHint()
    {
      if( !this.gridControl1.Visible )
      {
        return;
      }

      Xceed.Grid.Column currentColumn = this.gridControl1.CurrentColumn;

      if( currentColumn == this.colInventory )
      {
        lblHint.Text = "Hint: Enter the inventory, which " + validationInventory.SuggestionText;
      }
      else if( currentColumn == this.colProductID )
      {
        lblHint.Text = "Hint: Enter the product numbers, which " + validationProductID.SuggestionText;
      }
      else if( currentColumn == this.colQuantity )
      {
        lblHint.Text = "Hint: Enter the number of units, which " + validationQuantity.SuggestionText;
      }
      else if( currentColumn == this.colWeight )
      {
        lblHint.Text = "Hint: Enter the weight, which " + validationWeight.SuggestionText;
      }
    }

    private void gridControl1_CurrentColumnChanged( object sender, EventArgs e )
    {
      // Column changes before the grid's handle exists leave the hint alone.
      if( this.gridControl1.IsHandleCreated )
      {
        this.UpdateCellHint();
      }
    }

    /// <summary>
    /// For any selection other than Manual (index 1), every insertion cell is validated; &amp;=
    /// keeps going after a failure. Setting Cancel stops the row from ending its edit while any
    /// cell is invalid.
    /// </summary>
    private void insertionRow1_EndingEdit( object sender, System.ComponentModel.CancelEventArgs e )
    {
      if( this.cbxValidationLevel.SelectedIndex != 1 )
      {
        Xceed.Grid.InsertionRow row = sender as Xceed.Grid.InsertionRow;

        bool rowValid = true;

        foreach( Xceed.Grid.Cell c in row.Cells )
        {
          rowValid &= validationProvider1.Validate( c, true, true );
        }

        e.Cancel = !rowValid;
      }
    }

    private void insertionRow1_ValidationError( object sender, Xceed.Grid.RowValidationErrorEventArgs e )
    {
      // Keeps the row's edit from being canceled on a validation error, so the entered values
      // stay.
      e.CancelEdit = false;
    }

    /// <summary>
    /// Clears the error text on every insertion cell when its edit is canceled.
    /// </summary>
    private void insertionRow1_EditCanceled( object sender, EventArgs e )
    {
      foreach( Xceed.Grid.Cell cell in ( sender as Xceed.Grid.InsertionRow ).Cells )
      {
        cell.ErrorDescription = string.Empty;
      }
    }

    private void ValidationControl_Load( object sender, System.EventArgs e )
    {
      // Initialize grid appearance
      XceedGridContainer.SetGridStyle( this.gridControl1 );

      // Selects Automatic before ApplyValidationSetting reads the combo's index.
      cbxValidationLevel.SelectedIndex = 0;

      // The editors must be filled first, because ApplyValidationSetting reads the criteria back
      // from them.
      this.validationInventory.ExpressionToUI( this.inventoryCriterion );
      this.validationQuantity.ExpressionToUI( this.quantityCriterion );
      this.validationProductID.ExpressionToUI( this.productIDCriterion );
      this.validationWeight.ExpressionToUI( this.weightCriterion );

      this.ApplyValidationSetting();
    }

    /// <summary>
    /// Each column's template cell and insertion cell share one expression object, so a level set
    /// on it applies to both.
    /// </summary>
    private void SetCriteria()
    {
      validationProvider1.SetValidationExpression( this.celldataRowTemplate1ProductNumber, this.productIDCriterion );
      validationProvider1.SetValidationExpression( this.celldataRowTemplate1Quantity, this.quantityCriterion );
      validationProvider1.SetValidationExpression( this.celldataRowTemplate1Inventory, this.inventoryCriterion );
      validationProvider1.SetValidationExpression( this.celldataRowTemplate1Weight, this.weightCriterion );

      validationProvider1.SetValidationExpression( this.cellinsertionRow1ProductNumber, this.productIDCriterion );
      validationProvider1.SetValidationExpression( this.cellinsertionRow1Quantity, this.quantityCriterion );
      validationProvider1.SetValidationExpression( this.cellinsertionRow1Inventory, this.inventoryCriterion );
      validationProvider1.SetValidationExpression( this.cellinsertionRow1Weight, this.weightCriterion );
    }

    private void btnSave_Click( object sender, System.EventArgs e )
    {
      this.ApplyValidationSetting();
    }

    private void ApplyValidationSetting()
    {
      // The non-short-circuit & evaluates all four EntriesAreValid getters. If any is false, the
      // criteria and level stay as they were.
      bool everythingIsValid = this.validationProductID.EntriesAreValid
                             & this.validationInventory.EntriesAreValid
                             & this.validationQuantity.EntriesAreValid
                             & this.validationWeight.EntriesAreValid;

      if( everythingIsValid )
      {
        // The fields may now refer to objects other than those registered with the provider.
        // SetValidationLevel re-registers them through AssignCriteria.
        this.productIDCriterion = this.validationProductID.UIToExpression();
        this.inventoryCriterion = this.validationInventory.UIToExpression();
        this.quantityCriterion = this.validationQuantity.UIToExpression();
        this.weightCriterion = this.validationWeight.UIToExpression();

        this.SetValidationLevel();
      }
    }

    /// <summary>
    /// Index 0 means Auto and disables the manual buttons; any other index, including no selection,
    /// means Manual.
    /// </summary>
    private void SetValidationLevel()
    {
      if( cbxValidationLevel.SelectedIndex == 0 )
      {
        lblHint.Text = "Hint: Automatic level validation is performed when an input control loses focus.";

        this.btnAllDataRows.Enabled = false;
        this.btnInsertionRow.Enabled = false;
        this.btnAllGrid.Enabled = false;

        this.AssignCriteria( Xceed.Validation.ValidationLevel.Auto );
      }
      else
      {
        lblHint.Text = "Hint: Manual validation level is performed when a validation method is called.";

        this.btnAllDataRows.Enabled = true;
        this.btnInsertionRow.Enabled = true;
        this.btnAllGrid.Enabled = true;

        this.AssignCriteria( Xceed.Validation.ValidationLevel.Manual );
      }
    }
    #endregion //Events handlers

  }
}
