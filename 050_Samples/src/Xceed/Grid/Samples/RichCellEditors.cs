/*
 * Builds a two-column grid in which each row pairs a read-only label with an Editors cell that has
 * its own cell editor and cell viewer manager. The editors include text, masked, numeric, combo
 * box, date, checkbox, image, memo, up/down, option picker, track bar, progress bar, calculator
 * and nested grid. The Load handler calls InitializeGrid, which defines the columns, and then
 * CreateGridData adds the rows group by group, putting a spacer row between groups by briefly
 * swapping the grid's DataRowTemplate. Custom controls are wired through manager events.
 * ActivatingControl and DeactivatingControl attach and detach handlers on the live editing
 * control, and SettingControlValue and GettingControlValue move values for controls bound with an
 * empty property name. The QueryFitted and Query…Bounds handlers fix sizes. The option picker
 * stores its text box in the drop-down panel's Tag so the panel's handlers can find it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;

using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Summary description for RichCellEditors.
  /// </summary>
  public class RichCellEditors : System.Windows.Forms.UserControl
  {
    private XceedOptionsContainer optionsContainer;
    private XceedGridContainer gridContainer;
    private GridControl gridControl1;
    private ColumnManagerRow columnManagerRow1;
    /// <summary>
    /// Template the grid clones for each row added through DataRows.AddNew. InitializeGrid changes
    /// its defaults, and InsertDataRowSpacer swaps it out for one row at a time.
    /// </summary>
    private DataRow dataRowTemplate1;
    /// <summary>
    /// InitializeComponent never assigns this container, which is why Dispose checks it for null
    /// before disposing it.
    /// </summary>
    private System.ComponentModel.Container components;

    /// <summary>
    /// Loads the data set itself. If loading throws, a message box is shown and the exception is
    /// rethrown, so construction fails rather than leaving a control without data.
    /// </summary>
    public RichCellEditors()
    {
      try
      {
        m_northWindDataSet = DataProvider.GetNorthwindDataSet();
      }
      catch
      {
        MessageBox.Show( "An error occured loading the demo." +
          "Try downloading the demo package again or contact Example Corp's Technical Support." );
        // A bare throw rethrows the caught exception with its original stack trace, after the user
        // has seen the message.
        throw;

      }
      InitializeComponent();
    }
    
    /// <summary>
    /// Lets a caller pass a data set it already holds. The value is stored without checks, and it
    /// is first read during Load, when the combo box rows and the image row use its Employees
    /// table.
    /// </summary>
    public RichCellEditors( DataSet northWindDataSet )
    {
      m_northWindDataSet = northWindDataSet;
      InitializeComponent();
    }


    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      // Only the managed path disposes the component container; base.Dispose runs in both cases.
      if ( disposing )
      {
        if ( components != null )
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
      this.optionsContainer = new XceedOptionsContainer();
      this.gridContainer = new XceedGridContainer();
      this.gridControl1 = new GridControl();
      this.dataRowTemplate1 = new DataRow();
      this.columnManagerRow1 = new ColumnManagerRow();
      this.gridContainer.SuspendLayout();
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).BeginInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).BeginInit();
      this.SuspendLayout();
      // 
      // optionsContainer
      //  
      this.optionsContainer.Dock = System.Windows.Forms.DockStyle.Top;
      this.optionsContainer.Location = new System.Drawing.Point( 0, 0 );
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new System.Drawing.Size( 640, 8 );
      this.optionsContainer.TabIndex = 1;
      // 
      // gridContainer
      //  
      this.gridContainer.Controls.Add( this.gridControl1 );
      this.gridContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridContainer.Location = new System.Drawing.Point( 0, 8 );
      this.gridContainer.Name = "gridContainer";
      this.gridContainer.Size = new System.Drawing.Size( 640, 472 );
      this.gridContainer.TabIndex = 0;
      // 
      // gridControl1
      // 

      this.gridControl1.DataRowTemplate = this.dataRowTemplate1;
      this.gridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.gridControl1.FixedHeaderRows.Add( this.columnManagerRow1 );
      this.gridControl1.Location = new System.Drawing.Point( 2, 2 );
      this.gridControl1.Name = "gridControl1";
      this.gridControl1.Size = new System.Drawing.Size( 636, 468 );
      this.gridControl1.TabIndex = 0;
      // 
      // RichCellEditors
      //  
      this.Controls.Add( this.gridContainer );
      this.Controls.Add( this.optionsContainer );
      this.Name = "RichCellEditors";
      this.Size = new System.Drawing.Size( 640, 480 );
      this.Load += new System.EventHandler( this.RichCellEditors_Load );
      this.gridContainer.ResumeLayout( false );
      ( ( System.ComponentModel.ISupportInitialize )( this.gridControl1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.dataRowTemplate1 ) ).EndInit();
      ( ( System.ComponentModel.ISupportInitialize )( this.columnManagerRow1 ) ).EndInit();
      this.ResumeLayout( false );
    }

    #endregion
    #region Utils Functions
    /// <summary>
    /// Building the grid waits for Load, so that either constructor has stored the data set and
    /// InitializeComponent has created the grid and header row before they are configured.
    /// </summary>
    private void RichCellEditors_Load( object sender, System.EventArgs e )
    {
      InitializeGrid();
    }

    /// <summary>
    /// Configures the grid and columns inside a BeginInit/EndInit pair, then fills the rows and
    /// sizes the two columns. The rows are added only after EndInit has completed the column setup.
    /// </summary>
    private void InitializeGrid()
    {
      // BeginInit and EndInit bracket the style, template and column changes so the grid applies
      // them as one batch before any row exists.
      gridControl1.BeginInit();

      XceedGridContainer.SetGridStyle( gridControl1 );
      //Set SingleClickEdit property to true,  to show editor in a single click
      gridControl1.SingleClickEdit = true;

      // Hide FixedColumnSplitter
      this.gridControl1.FixedColumnSplitter.Visible = false;

      // These template settings carry over to every row AddNew creates afterwards.
      // FitHeightToEditors lets each row take the heights reported by the QueryFittedHeight
      // handlers below, such as 150 for the calculator or 110 for the nested grid.
      gridControl1.DataRowTemplate.CanBeSelected = false;
      gridControl1.DataRowTemplate.FitHeightToEditors = true;

      Column descCol;
      // Holds the label string of each row.
      descCol = new Column( "Description", typeof( string ) );
      gridControl1.Columns.Add( descCol );

      Column editorCol;
      // Typed as object because the Editors cells hold strings, ints, doubles, a DateTime, a bool,
      // image data and an array, depending on the row.
      editorCol = new Column( "Editors", typeof( object ) );
      gridControl1.Columns.Add( editorCol );

      // Make the Description column read-only.
      (descCol as GridElement).ReadOnly = true;
      // With sorting and column reordering turned off in the header row, the rows keep the order
      // CreateGridData builds, so the spacer rows stay between their groups.
      columnManagerRow1.AllowSort = false;
      columnManagerRow1.AllowColumnReorder = false;

      gridControl1.EndInit();

      // Rows are added only after EndInit, so both columns exist when each AddNew builds its
      // cells.
      CreateGridData();

      descCol.Width = 400;
      // The Editors column is measured only after CreateGridData has filled the rows, so its
      // fitted width depends on their content. The Description column keeps a fixed 400.
      editorCol.Width = editorCol.GetFittedWidth();
    }

    /// <summary>
    /// Adds seven groups of rows in display order, with a spacer row after every group except the
    /// last.
    /// </summary>
    private void CreateGridData()
    {
      CreateTextBoxes();
      this.InsertDataRowSpacer();

      CreateNumericEditors();
      this.InsertDataRowSpacer();

      CreateComboBoxes();
      this.InsertDataRowSpacer();

      CreateMiscControls();
      this.InsertDataRowSpacer();

      CreateCompositeControls();
      this.InsertDataRowSpacer();

      CreateCustomControls();
      this.InsertDataRowSpacer();

      CreateBigEditors();
    }

    /// <summary>
    /// Builds four combo box rows over the Employees table, all keyed by EmployeeID. Each row gets
    /// its own editor and a matching viewer built with the same table, key and display format, so
    /// the closed cell shows text in the same form as the drop-down list.
    /// </summary>
    private void CreateComboBoxes()
    {
      // Create a combobo boxx that uses a non-data bound cell viewer.
      DataRow dataRow1 = gridControl1.DataRows.AddNew();
      // Arguments are the data set, the table, the value member stored in the cell, and a display
      // format in which each %Column% placeholder names a column of that table.
      Xceed.Grid.Editors.ComboBoxEditor comboBoxEditor1 = 
        new Xceed.Grid.Editors.ComboBoxEditor(
        this.m_northWindDataSet, "Employees", "EmployeeID", "%LastName%" );
      XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor1.TemplateControl );
      // Sets the drop-down's size to 150 by 150 pixels.
      comboBoxEditor1.TemplateControl.DropDownSize = new System.Drawing.Size( 150, 150 );
 
      dataRow1.Cells[ "Editors" ].CellEditorManager = comboBoxEditor1;
      dataRow1.Cells[ "Editors" ].CellViewerManager =
        new Xceed.Grid.Viewers.ComboBoxViewer(
        this.m_northWindDataSet, "Employees", "EmployeeID", "%LastName%" );
      // The cell stores the EmployeeID key 4, not a name; the viewer looks up that key and shows
      // the last name for it.
      dataRow1.Cells[ "Editors" ].Value = 4;
      dataRow1.Cells[ "Description" ].Value = "Simple Combobox";
      // EndEdit commits the row opened by AddNew. Every row in this class is committed this way
      // after its cells are set.
      dataRow1.EndEdit();

      // Create a combobox with auto-completion
      DataRow dataRow2 = gridControl1.DataRows.AddNew();
      // Same setup as the first combo box, except for the search mode set below.
      Xceed.Grid.Editors.ComboBoxEditor comboBoxEditor2 =
        new Xceed.Grid.Editors.ComboBoxEditor(
        this.m_northWindDataSet, "Employees", "EmployeeID", "%LastName%" );
      XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor2.TemplateControl );
      comboBoxEditor2.TemplateControl.DropDownSize = new System.Drawing.Size( 150, 150 );
      // AutoComplete search mode is the only difference from the simple combo box above.
      comboBoxEditor2.TemplateControl.SearchMode = SearchMode.AutoComplete;      
      dataRow2.Cells[ "Editors" ].CellEditorManager = comboBoxEditor2;
      dataRow2.Cells[ "Editors" ].CellViewerManager =
        new Xceed.Grid.Viewers.ComboBoxViewer(
        this.m_northWindDataSet, "Employees", "EmployeeID", "%LastName%" );
      dataRow2.Cells[ "Editors" ].Value = 4;
      dataRow2.Cells[ "Description" ].Value = "Auto-completing Combobox";
      dataRow2.EndEdit();

      // Create a combobox that shows LastName and FirstName.
      DataRow dataRow3 = gridControl1.DataRows.AddNew();
      // A format with two placeholders shows "LastName, FirstName" for each employee, so this
      // drop-down is made wider: 250 pixels instead of 150.
      ComboBoxEditor comboBoxEditor3 =
        new ComboBoxEditor(
        this.m_northWindDataSet, "Employees", "EmployeeID",
        "%LastName%, %FirstName%" );
      XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor3.TemplateControl );
      comboBoxEditor3.TemplateControl.DropDownSize = new System.Drawing.Size( 250, 150 );
      dataRow3.Cells[ "Editors" ].CellEditorManager = comboBoxEditor3;
      dataRow3.Cells[ "Editors" ].CellViewerManager =
        new Xceed.Grid.Viewers.ComboBoxViewer(
        this.m_northWindDataSet, "Employees", "EmployeeID",
        "%LastName%, %FirstName%" );
      dataRow3.Cells[ "Editors" ].Value = 4;
      dataRow3.Cells[ "Description" ].Value = "Multicolumn Combobox";
      dataRow3.EndEdit();


      // Create a combobox that shows the image, LastName and FirstName.
      DataRow dataRow4 = gridControl1.DataRows.AddNew();
      // This overload also shows the Photo column as a 24 by 24 image before the text.
      ComboBoxEditor comboBoxEditor4 = 
        new ComboBoxEditor(
        this.m_northWindDataSet, "Employees", "EmployeeID",
        "Photo", ImagePosition.BeforeText, new System.Drawing.Size( 24, 24 ),
        "%LastName%, %FirstName%" );
      // Sets the style on the editor's template control.
      XceedGridContainer.SetWinComboBoxStyle( comboBoxEditor4.TemplateControl );
      // Inside the drop-down grid the Photo column uses a 96 by 96 image, larger than the 24 by 24
      // thumbnail in the closed box. Each column is then fitted to its content. The column names
      // must match the columns the editor's drop-down grid holds.
      comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "Photo" ]
        .CellViewerManager.ImageSize = new System.Drawing.Size( 96, 96 );
      comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "Photo" ].Width =
        comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "Photo" ].GetFittedWidth();
      comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "FirstName" ].Width =
        comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "FirstName" ].GetFittedWidth();
      comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "LastName" ].Width =
        comboBoxEditor4.TemplateControl.DropDownControl.Columns[ "LastName" ].GetFittedWidth();
      // The drop-down grid gets a fixed size of 250 by 300 after its columns are fitted.
      comboBoxEditor4.TemplateControl.DropDownControl.Size = new Size( 250, 300 );      
      dataRow4.Cells[ "Editors" ].CellEditorManager = comboBoxEditor4;
      // The viewer takes ImageArea.BeforeText where the editor took ImagePosition.BeforeText, with
      // the same 24 by 24 image size and format.
      dataRow4.Cells[ "Editors" ].CellViewerManager =
        new Xceed.Grid.Viewers.ComboBoxViewer(
        this.m_northWindDataSet, "Employees", "EmployeeID",
        "Photo", ImageArea.BeforeText, new System.Drawing.Size( 24, 24 ),
        "%LastName%, %FirstName%" );
      // EmployeeID key 4, as in the rows above.
      dataRow4.Cells[ "Editors" ].Value = 4;
      dataRow4.Cells[ "Description" ].Value = "Complex Combobox";
      dataRow4.EndEdit();
    }
    /// <summary>
    /// Adds a plain text row and a masked text row, each with a text editor and a text viewer.
    /// </summary>
    private void CreateTextBoxes()
    {
      DataRow dataRow1 = gridControl1.DataRows.AddNew();
      // Plain text editor and viewer with no mask.
      dataRow1.Cells[ "Editors" ].CellEditorManager = new Xceed.Grid.Editors.TextEditor();
      dataRow1.Cells[ "Editors" ].CellViewerManager = new Xceed.Grid.Viewers.TextViewer();
      dataRow1.Cells[ "Editors" ].Value = "Example Corp";
      dataRow1.Cells[ "Description" ].Value = "Simple Textbox";
      dataRow1.EndEdit();

      // Create a masked textbox
      DataRow dataRow2 = gridControl1.DataRows.AddNew();
      // Editor and viewer get the same mask string, so the cell shows the same layout whether or
      // not it is being edited.
      dataRow2.Cells[ "Editors" ].CellEditorManager = new Xceed.Grid.Editors.TextEditor( "#-###-###-####" );
      dataRow2.Cells[ "Editors" ].CellViewerManager = new Xceed.Grid.Viewers.TextViewer( "#-###-###-####" );
      // The stored value is 11 digits with no separators, one for each # in the mask; the dashes
      // come from the mask.
      dataRow2.Cells[ "Editors" ].Value = "15555550123";
      dataRow2.Cells[ "Description" ].Value = "Masked Textbox";
      dataRow2.EndEdit();
    }
    
    /// <summary>
    /// Adds three numeric rows: a currency-formatted box, a box built with NumericEditor(true), and
    /// a box whose template control is switched to calculator input mode.
    /// </summary>
    private void CreateNumericEditors()
    {
      // Create a numericbox
      DataRow dataRow2 = gridControl1.DataRows.AddNew();
      // by default the FormatSpecifier is set to "n" for number.
      //set it to "c" for currency
      dataRow2.Cells[ "Editors" ].FormatSpecifier = "c";
      // The "c" format specifier set just above applies to this cell only; the other numeric rows
      // keep the default.
      dataRow2.Cells[ "Editors" ].CellEditorManager = 
        new Xceed.Grid.Editors.NumericEditor();
      dataRow2.Cells[ "Editors" ].CellViewerManager = 
        new Xceed.Grid.Viewers.NumericViewer();
      // A double literal, shown as currency through the "c" specifier set on this cell.
      dataRow2.Cells[ "Editors" ].Value = 24.23;
      dataRow2.Cells[ "Description" ].Value = "Simple NumericBox";
      dataRow2.EndEdit();
		
      // Create a numericbox with the calculator
      DataRow dataRow3 = gridControl1.DataRows.AddNew();
      // Only the true argument distinguishes this editor from the plain one.
      dataRow3.Cells[ "Editors" ].CellEditorManager = 
        new Xceed.Grid.Editors.NumericEditor( true );
      dataRow3.Cells[ "Editors" ].CellViewerManager = 
        new Xceed.Grid.Viewers.NumericViewer();
      // Written as 192.0 so the cell holds a double.
      dataRow3.Cells[ "Editors" ].Value = 192.0;
      dataRow3.Cells[ "Description" ].Value = "Calculator NumericBox";
      dataRow3.EndEdit();
		
      // Create a calculator numericbox
      DataRow dataRow4 = gridControl1.DataRows.AddNew();
      // Built with false, then switched to calculator input by setting InputMode on the template
      // control.
      Xceed.Grid.Editors.NumericEditor numericEditor3 = 
        new Xceed.Grid.Editors.NumericEditor( false );
      numericEditor3.TemplateControl.InputMode =  NumericInputModes.Calculator ;
      
      // The viewer is the plain numeric viewer; only editing differs from the other rows.
      dataRow4.Cells[ "Editors" ].CellEditorManager = numericEditor3;
      dataRow4.Cells[ "Editors" ].CellViewerManager = new Xceed.Grid.Viewers.NumericViewer();      
      dataRow4.Cells[ "Editors" ].Value = 6.0;
      dataRow4.Cells[ "Description" ].Value = "InLine Calculator NumericBox";
      dataRow4.EndEdit();
    }
    
    /// <summary>
    /// Adds a date picker row, a centered checkbox row and a read-only image row.
    /// </summary>
    private void CreateMiscControls()
    {
      // Create a date picker
      DataRow dataRow1 = gridControl1.DataRows.AddNew();
      Xceed.Grid.Editors.DateEditor dateEditorManager = new Xceed.Grid.Editors.DateEditor();
      dataRow1.Cells[ "Editors" ].CellEditorManager = dateEditorManager;
      dataRow1.Cells[ "Editors" ].CellViewerManager = new Xceed.Grid.Viewers.DateViewer();
      // The date is taken when the rows are built, so it shows the time the control loaded.
      dataRow1.Cells[ "Editors" ].Value = DateTime.Now;
      dataRow1.Cells[ "Description" ].Value = "Date Picker";
      dataRow1.EndEdit();
            
      // Create a checkbox
      DataRow dataRow3 = gridControl1.DataRows.AddNew();
      
      // Modify the cell's alignment so that it looks centered
      // in the cell, even when it is in edit mode.
      
      dataRow3.Cells[ "Editors" ].HorizontalAlignment = HorizontalAlignment.Center;
      // Both alignments are set before the managers are assigned, so the checkbox is centered in
      // the viewer and in the editor.
      dataRow3.Cells[ "Editors" ].VerticalAlignment = VerticalAlignment.Center;
      
      dataRow3.Cells[ "Editors" ].CellEditorManager = new Xceed.Grid.Editors.CheckBoxEditor();
      dataRow3.Cells[ "Editors" ].CellViewerManager = new Xceed.Grid.Viewers.CheckBoxViewer();
      // A bool value, matching the checkbox editor and viewer.
      dataRow3.Cells[ "Editors" ].Value = true;
      dataRow3.Cells[ "Description" ].Value = "CheckBox";
      dataRow3.EndEdit();
      
      // Create a image
      DataRow dataRow4 = gridControl1.DataRows.AddNew();
      // Only a viewer is assigned to this cell, showing the image at 100 by 100.
      dataRow4.Cells[ "Editors" ].CellViewerManager = 
        new Xceed.Grid.Viewers.ImageViewer( new Size( 100, 100 ) );
      dataRow4.Cells[ "Editors" ].HorizontalAlignment = HorizontalAlignment.Center;
      dataRow4.Cells[ "Editors" ].VerticalAlignment = VerticalAlignment.Center;
      // Reads the Photo field of the fourth row (index 3) in the Employees table. The table needs
      // at least four rows, or this indexer throws while the grid is built.
      dataRow4.Cells[ "Editors" ].Value = 
        this.m_northWindDataSet.Tables[ "Employees" ].Rows[ 3 ][ "Photo" ];
      dataRow4.Cells[ "Description" ].Value = "Image";
      // Making the cell read-only keeps this image cell from being edited.
      dataRow4.Cells[ "Editors" ].ReadOnly = true;
      dataRow4.EndEdit();
      
    }
    
    /// <summary>
    /// Adds a memo row, with a text box that drops down a larger multi-line box, and a numeric row
    /// with up/down buttons built from a panel and two buttons.
    /// </summary>
    private void CreateCompositeControls()
    {
      // Create a memo with a drop-down button
      DataRow dataRow1 = gridControl1.DataRows.AddNew();
      // The cell text box has no border and one "..." side button, which also acts as its
      // drop-down button. DropDownAllowFocus lets focus move into the drop-down memo.
      WinTextBox dropDownTextBox = new WinTextBox( Xceed.Editors.EnhancedBorderStyle.None );
      WinButton dropDownButtonMemo = new WinButton( "..." );
      dropDownTextBox.SideButtons.Add( dropDownButtonMemo );
      dropDownTextBox.DropDownButton = dropDownButtonMemo;
      dropDownTextBox.DropDownAllowFocus = true;
      dropDownTextBox.TextBoxArea.WordWrap = true;
      dropDownTextBox.TextBoxArea.Multiline = true;
      dropDownTextBox.TextBoxArea.AcceptsReturn = true; // Allow carriage returns in the memo.

      // Create the WinTextBox that will be used as the drop-down control.
      WinTextBox memoTextBox = new WinTextBox();
      memoTextBox.TextBoxArea.WordWrap = true;
      memoTextBox.TextBoxArea.Multiline = true;

      // The drop-down opens at 300 by 150 pixels, much larger than the 20-pixel row that the
      // fitted-height handlers set.
      dropDownTextBox.DropDownControl = memoTextBox;      
      dropDownTextBox.DropDownSize = new System.Drawing.Size( 300, 150 );

      // TextEditor with a drop-down WinTextBox control instead of the default
      TextEditor memoEditor = new TextEditor( dropDownTextBox );
      // The editor and the viewer are both built from the same configured text box as their
      // template.
      TextViewer memoViewer = new TextViewer( dropDownTextBox );

      // Setting the QueryFittedHeight event handler allows the cell editor to be displayed
      // on two lines when it contains long text.
      memoEditor.ActivatingControl += new CellEditorEventHandler( this.MemoEditorManager_ActivatingControl );
      // Removes the drop-down handler added on activation, so it is attached only while the cell
      // is being edited.
      memoEditor.DeactivatingControl += new CellEditorEventHandler( this.MemoEditorManager_DeactivatingControl );
      // Both fitted-height handlers return 20, and the viewer's fitted-width handler caps the
      // width at 150.
      memoEditor.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( this.MemoEditorManager_QueryFittedHeight );
      memoViewer.QueryFittedHeight += new QueryViewerFittedHeightEventHandler( this.MemoViewerManager_QueryFittedHeight );
      memoViewer.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( this.MemoViewerManager_QueryFittedWidth );

      // The managers are assigned before the value, as the next comment requires.
      dataRow1.Cells[ "Editors" ].CellEditorManager = memoEditor;
      dataRow1.Cells[ "Editors" ].CellViewerManager = memoViewer;

      // Assign the value after you assign the CellEditorManager & CellViewerManager
      dataRow1.Cells[ "Editors" ].Value =
        "Multi-line textbox.  " + Environment.NewLine + "Press Ctrl-Enter to add a carriage return.";      
      // Label for the memo row.
      dataRow1.Cells[ "Description" ].Value = "Memo";
      dataRow1.EndEdit();

      // Create a TextBox with an up/down NumericBox
      DataRow dataRow3 = gridControl1.DataRows.AddNew();
      // Numeric text box without a border. A panel of two buttons is added to it below.
      WinNumericTextBox numericTextBox = new WinNumericTextBox( false );
      numericTextBox.BorderStyle = Xceed.Editors.EnhancedBorderStyle.None;

      // The up button is 16 by 9 pixels and docked to the top of the panel. The down button below
      // it is docked to the bottom, and the two stack in a 16-pixel column.
      WinButton numericUp = new WinButton(
        new Xceed.Editors.ButtonType( Xceed.Editors.ButtonBackgroundImageType.RectangleNormal, Xceed.Editors.ButtonImageType.TriangleUp ) );
      numericUp.Size = new System.Drawing.Size( 16, 9 );
      numericUp.Dock = DockStyle.Top;
      WinButton numericDown = new WinButton(
        new Xceed.Editors.ButtonType( Xceed.Editors.ButtonBackgroundImageType.RectangleSunken, Xceed.Editors.ButtonImageType.TriangleDown ) );
      // Same 16 by 9 size as the up button.
      numericDown.Size = new System.Drawing.Size( 16, 9 );
      numericDown.Dock = DockStyle.Bottom;

      // The up button is added first, so the handlers find it at panel index 0 and the down button
      // at index 1.
      WinPanel numericPanel = new WinPanel();
      numericPanel.Controls.Add( numericUp );
      numericPanel.Controls.Add( numericDown );
      numericPanel.Width = 16;
      // Docked right inside the text box, so the buttons sit at the right edge of the cell.
      numericPanel.Dock = DockStyle.Right;

      // The handlers later reach this panel as Controls[2] of the control they receive, so its
      // position among the text box's children must not change.
      numericTextBox.Controls.Add( numericPanel );

      // Editor and viewer share the same template text box, so the live controls the handlers
      // receive have the same child layout.
      Xceed.Grid.Editors.NumericEditor numericUpDownEditorManager =
        new Xceed.Grid.Editors.NumericEditor( numericTextBox );
      Xceed.Grid.Viewers.NumericViewer numericUpDownViewerManager =
        new Xceed.Grid.Viewers.NumericViewer( numericTextBox );

      // Click handlers are attached only while the cell is being edited, and are removed again by
      // the deactivating handler.
      numericUpDownEditorManager.ActivatingControl +=
        new CellEditorEventHandler( this.NumericUpDownEditorManager_ActivatingControl );
      numericUpDownEditorManager.DeactivatingControl +=
        new CellEditorEventHandler( this.NumericUpDownEditorManager_DeactivatingControl );
      numericUpDownEditorManager.QueryFittedHeight +=
        new QueryEditorFittedHeightEventHandler( this.NumericUpDownEditorManager_QueryFittedHeight );
      // On edit, the bounds handler splits the cell's inner height between the two buttons.
      numericUpDownEditorManager.QueryEditorBounds +=
        new QueryEditorBoundsEventHandler( this.NumericUpDownEditorManager_QueryEditorBounds );

      // The viewer resizes its own copy of the buttons the same way, minus one pixel each.
      numericUpDownViewerManager.QueryControlBounds +=
        new QueryViewerControlBoundsEventHandler( this.NumericUpDownViewerManager_QueryControlBounds );

      // The managers are assigned before the value, as the next comment requires.
      dataRow3.Cells[ "Editors" ].CellEditorManager = numericUpDownEditorManager;
      dataRow3.Cells[ "Editors" ].CellViewerManager = numericUpDownViewerManager;

      // Assign the value after you assign the CellEditorManager & CellViewerManager
      dataRow3.Cells[ "Editors" ].Value = 23;
      // Label for the up/down row.
      dataRow3.Cells[ "Description" ].Value = "Numeric Up-Down";
      dataRow3.EndEdit();
    }

    /// <summary>
    /// Adds three rows: an option picker (a read-only text box whose drop-down lists checkboxes for
    /// the days of the week), a track bar and a progress bar. The last two use separate control
    /// instances for editing and viewing, tied to their Value property.
    /// </summary>
    private void CreateCustomControls()
    {
      // Creat a WinTextBox for the time being.
      DataRow dataRow1 = gridControl1.DataRows.AddNew();
      // The drop-down button is not a tab stop. The text area is multi-line, read-only and has no
      // caret, so it changes only through the checkboxes; a mouse handler added on activation
      // opens the drop-down.
      WinTextBox dropDownTextBox = new WinTextBox( Xceed.Editors.EnhancedBorderStyle.None );
      WinButton dropDownButtonCheckList = new WinButton(
        new ButtonType(
        Xceed.Editors.ButtonBackgroundImageType.RectangleSunken,
        Xceed.Editors.ButtonImageType.TriangleDown ) );
      dropDownButtonCheckList.TabStop = false;
      dropDownTextBox.SideButtons.Add( dropDownButtonCheckList );
      dropDownTextBox.DropDownButton = dropDownButtonCheckList;
      dropDownTextBox.TextBoxArea.Multiline = true;
      dropDownTextBox.TextBoxArea.ReadOnly = true;
      dropDownTextBox.TextBoxArea.HideCaret = true;
      dropDownTextBox.DropDownAllowFocus = true;

      // Prepare the drop-down panel which will contain the CheckboxList.
      WinPanel daysOfWeekPanel = new WinPanel();
      // Sets the padding on all four sides of the panel to 5.
      daysOfWeekPanel.DockPadding.All = 5;

      WinCheckBox dayOfWeek = null;
      // One name per DayOfWeek member, seven in all, in enum order starting with Sunday.
      string[] dayOfWeekName = System.Enum.GetNames( typeof( DayOfWeek ) );
      foreach( string daysOfWeekControlName in dayOfWeekName )
      {
        dayOfWeek = new WinCheckBox( daysOfWeekControlName );
        dayOfWeek.Height = 24;
        dayOfWeek.Dock = DockStyle.Top;
        daysOfWeekPanel.Controls.Add( dayOfWeek );
        // WinForms docks children in reverse child-index order. Moving each new box to index 0
        // makes the days stack from the top in enum order, while the child index runs from the
        // last day added.
        daysOfWeekPanel.Controls.SetChildIndex( dayOfWeek, 0 );
      }

      // Add both  None and  All Buttons to panel
      WinButton noneButton = new WinButton( "None" );
      noneButton.Name = "NoneButton";
      noneButton.Visible = true;
      // Disabled at start, matching the empty starting value in which no day is checked.
      noneButton.Enabled = false;
      noneButton.Dock = DockStyle.Bottom;

      WinButton allButton = new WinButton( "All" );
      allButton.Name = "AllButton";
      allButton.Visible = true;
      allButton.Dock = DockStyle.Bottom;

      daysOfWeekPanel.Controls.Add( noneButton );
      daysOfWeekPanel.Controls.Add( allButton );
      // The last checkbox created is used for the height: 24 × (7 + 1) = 192 pixels.
      daysOfWeekPanel.Height = ( dayOfWeek.Height * ( dayOfWeekName.Length + 1 ) );
      dropDownTextBox.DropDownControl = daysOfWeekPanel;
      // The drop-down area itself is 150 by 225 pixels.
      dropDownTextBox.DropDownSize = new System.Drawing.Size( 150, 225 );

      // The editor and viewer both use the configured text box as their template.
      TextEditor checkBoxEditors = new TextEditor( dropDownTextBox );
      
      // By default, text is displayed with the TextViewer (the viewer used
      // to display text in a cell when it is in read-only mode)
      TextViewer checkBoxListViewers = new TextViewer( dropDownTextBox );

      // SettingControlValue derives the checkbox states from the text. Activation and deactivation
      // add and remove the handlers on the panel's children and the text area.
      checkBoxEditors.SettingControlValue += new CellEditorEventHandler( this.OptionPickerEditorManager_SettingControlValue );
      checkBoxEditors.ActivatingControl += new CellEditorEventHandler( this.OptionPickerEditorManager_ActivatingControl );
      checkBoxEditors.DeactivatingControl += new CellEditorEventHandler( this.OptionPickerEditorManager_DeactivatingControl );

      // Keeps the column at least 100 pixels wide for this row.
      checkBoxListViewers.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( this.OptionPickerViewerManager_QueryFittedWidth );

      // The managers are assigned before the value, as the next comment requires.
      dataRow1.Cells[ "Editors" ].CellEditorManager = checkBoxEditors;
      dataRow1.Cells[ "Editors" ].CellViewerManager = checkBoxListViewers;

      // Assign the value after you assign the CellEditorManager & CellViewerManager
      dataRow1.Cells[ "Editors" ].Value = string.Empty;
      // Label for the option picker row.
      dataRow1.Cells[ "Description" ].Value = "Option picker";
      dataRow1.EndEdit();

      // Create a trackbar.
      dataRow1 = gridControl1.DataRows.AddNew();

      // Two separate track bars are used, one for the editor and one for the viewer. Both are set
      // to the same 0 to 100 range with no ticks.
      TrackBar trackBar1 = new TrackBar();
      TrackBar trackBar2 = new TrackBar();

      trackBar1.Minimum = 0;
      trackBar1.Maximum = 100;
      trackBar1.TickStyle = TickStyle.None;

      trackBar2.Minimum = 0;
      trackBar2.Maximum = 100;
      trackBar2.TickStyle = TickStyle.None;

      // Binds the editor to the control's Value property; the cell value goes to that property and
      // comes back from it.
      CellEditorManager trackBarEditorManager = new Xceed.Grid.Editors.CellEditorManager( trackBar1, "Value", true, true );
      CellViewerManager trackBarViewerManager = new Xceed.Grid.Viewers.CellViewerManager( trackBar2, "Value" );

      // Fitted height 26. Bounds are cut to 26 pixels in taller rows, and the viewer reports a
      // fitted width of 100.
      trackBarEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( this.TrackBarEditorManager_QueryEditorBounds );
      trackBarEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( this.TrackBarEditorManager_QueryFittedHeight );

      trackBarViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( this.TrackBarViewerManager_QueryControlBounds );
      trackBarViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( this.TrackBarViewerManager_QueryFittedWidth );
      
      dataRow1.Cells[ "Editors" ].CellEditorManager = trackBarEditorManager;
      dataRow1.Cells[ "Editors" ].CellViewerManager = trackBarViewerManager;

      // Assign the value after you assign the CellEditorManager & CellViewerManager
      dataRow1.Cells[ "Editors" ].Value = 25;
      // Label for the track bar row.
      dataRow1.Cells[ "Description" ].Value = "Track bar";
      dataRow1.EndEdit();

      // Create a progress bar.
      dataRow1 = gridControl1.DataRows.AddNew();
      // As with the track bar, the editor and viewer get their own progress bars with a 0 to 100
      // range.
      ProgressBar progressBar1 = new System.Windows.Forms.ProgressBar();
      ProgressBar progressBar2 = new System.Windows.Forms.ProgressBar();

      progressBar1.Minimum = 0;
      progressBar1.Maximum = 100;
      progressBar2.Minimum = 0;
      progressBar2.Maximum = 100;

      // Bound through the Value property, as with the track bar.
      CellEditorManager progressBarEditorManager = new Xceed.Grid.Editors.CellEditorManager( progressBar1, "Value", true, true );
      CellViewerManager progressBarViewerManager = new Xceed.Grid.Viewers.CellViewerManager( progressBar2, "Value" );

      progressBarEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( this.ProgressBarEditorManager_QueryEditorBounds );
      progressBarEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( this.ProgressBarEditorManager_QueryFittedHeight );
      // The activation handlers attach and detach a MouseDown handler that sets the bar's value
      // from the click position.
      progressBarEditorManager.ActivatingControl += new CellEditorEventHandler( this.ProgressBarEditorManager_ActivatingControl );
      progressBarEditorManager.DeactivatingControl += new CellEditorEventHandler( this.ProgressBarEditorManager_DeactivatingControl );

      progressBarViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( this.ProgressBarViewerManager_QueryControlBounds );
      progressBarViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( this.ProgressBarViewerManager_QueryFittedWidth );

      dataRow1.Cells[ "Editors" ].CellEditorManager = progressBarEditorManager;
      dataRow1.Cells[ "Editors" ].CellViewerManager = progressBarViewerManager;

      // Assign the value after you assign the CellEditorManager & CellViewerManager
      dataRow1.Cells[ "Editors" ].Value = 50;
      // Label for the progress bar row.
      dataRow1.Cells[ "Description" ].Value = "Progress bar";
      dataRow1.EndEdit();
    }

    /// <summary>
    /// Adds a calculator row and a nested-grid row. Both bind with an empty property name, so their
    /// value moves through SettingControlValue and GettingControlValue handlers.
    /// </summary>
    private void CreateBigEditors()
    {
      // Create a calculator.
      DataRow dataRow1 = gridControl1.DataRows.AddNew();
      WinCalculator calculatorControl = new WinCalculator();
      // The formula box is shown at the top. The viewer clone below is made after this line, so it
      // copies this setting.
      calculatorControl.FormulaBox.Position = FormulaBoxPositions.Top;

      // No property is named, so values reach the control only through the SettingControlValue and
      // GettingControlValue handlers attached below.
      CellEditorManager calculatorEditorManager = new Xceed.Grid.Editors.CellEditorManager( calculatorControl, string.Empty, true, true );
      // The viewer displays a clone, so the viewer and editor never share one calculator instance.
      CellViewerManager calculatorViewerManager =
        new Xceed.Grid.Viewers.CellViewerManager( ( WinCalculator )( calculatorControl.Clone() ), string.Empty );

      // Bounds handlers keep the calculator between 125 and 200 pixels high and between 150 and
      // 250 pixels wide. The fitted height and fitted width are both 150.
      calculatorEditorManager.QueryEditorBounds += new QueryEditorBoundsEventHandler( this.CalculatorEditorManager_QueryEditorBounds );
      calculatorEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( this.CalculatorEditorManager_QueryFittedHeight );
      // Setting uses SetValue on a double, and getting reads the value back as a double.
      calculatorEditorManager.SettingControlValue += new CellEditorEventHandler( this.CalculatorEditorManager_SettingControlValue );
      calculatorEditorManager.GettingControlValue += new GettingEditorControlValueEventHandler( this.CalculatorEditorManager_GettingControlValue );
      
      calculatorViewerManager.QueryControlBounds += new QueryViewerControlBoundsEventHandler( this.CalculatorViewerManager_QueryControlBounds );
      calculatorViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( this.CalculatorViewerManager_QueryFittedWidth );
      // The viewer needs its own SettingControlValue handler, since an empty property name gives
      // it nothing to bind.
      calculatorViewerManager.SettingControlValue += new CellViewerEventHandler( this.CalculatorViewerManager_SettingControlValue );

      // The managers are assigned before the value, as the next comment requires.
      dataRow1.Cells[ "Editors" ].CellEditorManager = calculatorEditorManager;
      dataRow1.Cells[ "Editors" ].CellViewerManager = calculatorViewerManager;

      // Assign the value after you assign the CellEditorManager & CellViewerManager
      dataRow1.Cells[ "Editors" ].Value = 25.75;
      // Label for the calculator row.
      dataRow1.Cells[ "Description" ].Value = "Calculator";
      dataRow1.EndEdit();

      // Create a GridControl.
			
      // Create a grid control to be used as the cell editor
      DataRow dataRow4 = gridControl1.DataRows.AddNew();
			
      // The nested grid has a header row that cannot be reordered or resized, no row selectors, no
      // border and no column splitter.
      GridControl cellEditorControl = new GridControl();
      ColumnManagerRow keepColumnManagerRow = new ColumnManagerRow();
      keepColumnManagerRow.AllowColumnReorder = false;
      keepColumnManagerRow.AllowColumnResize = false;
      // The header row is added before the clone below, so the viewer copy has one too.
      cellEditorControl.FixedHeaderRows.Add( keepColumnManagerRow );

      cellEditorControl.RowSelectorPane.Visible = false;
      cellEditorControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
      cellEditorControl.FixedColumnSplitter.Visible = false;
      
      // Create a clone of the grid control to be used as the cell viewer.
      GridControl cellViewerControl = (GridControl) cellEditorControl.Clone();

      //-------------------------------------------------------------
      // NOTE: You should always name the controls that will be assigned to cell 
      //       viewers/editors.  This will allow the controls to be serialized & 
      //       de-serialized correctly at runtime.  If the control had not been 
      //       named, a unique control name would have been generated (ex. "Grid1")
      //-------------------------------------------------------------

      cellEditorControl.Name = "GridControlEditor";
      cellEditorControl.SingleClickEdit = true;
      // Editors inside the nested grid are always displayed, not only when a cell is current.
      cellEditorControl.CellEditorDisplayConditions = CellEditorDisplayConditions.Always;

      // The viewer copy gets its own name.
      cellViewerControl.Name = "GridControlViewer";

      // The viewer's rows must not become current.
      DataRow dataRowTemplateGridViewer = cellViewerControl.DataRowTemplate;
      // The viewer's template is changed after cloning, so only the viewer's rows are affected.
      dataRowTemplateGridViewer.CanBeCurrent = false;
      

      // Empty property name again. The array of items moves in through SetDataBinding in the
      // setting handlers and out through DataSource in the getting handler.
      CellEditorManager gridControlEditorManager = new Xceed.Grid.Editors.CellEditorManager( cellEditorControl, string.Empty, true, true );
      CellViewerManager gridControlViewerManager = new Xceed.Grid.Viewers.CellViewerManager( cellViewerControl, string.Empty );

      // Fitted height is 110 and fitted width is 150. Sorting is cleared when the editor
      // activates, so the rows appear in array order.
      gridControlEditorManager.QueryFittedHeight += new QueryEditorFittedHeightEventHandler( this.GridControlEditorManager_QueryFittedHeight );
      gridControlEditorManager.ActivatingControl += new CellEditorEventHandler( this.GridControlEditorManager_ActivatingControl );
      gridControlEditorManager.SettingControlValue += new CellEditorEventHandler( this.GridControlEditorManager_SettingControlValue );
      gridControlEditorManager.GettingControlValue += new GettingEditorControlValueEventHandler( this.GridControlEditorManager_GettingControlValue );
      
      gridControlViewerManager.QueryFittedWidth += new QueryViewerFittedWidthEventHandler( this.GridControlViewerManager_QueryFittedWidth );
      gridControlViewerManager.SettingControlValue += new CellViewerEventHandler( this.GridControlViewerManager_SettingControlValue );
      // Assign the cell editor and viewer manager to the cell
      dataRow4.Cells[ "Editors" ].CellEditorManager = gridControlEditorManager;
      dataRow4.Cells[ "Editors" ].CellViewerManager = gridControlViewerManager;
			
      // Four items become the nested grid's rows. Their public properties Product and Bought
      // become its bound columns.
      CheckList[] tickedProducts = 
				{
					new CheckList( "Eggs", true ),
					new CheckList( "Bread", false ),
					new CheckList( "Milk", true ),
					new CheckList( "Chicken", true ),
				};
      

      // Initialize the cell managers
      dataRow4.Cells[ "Editors" ].Value = tickedProducts;
      // Label for the nested grid row.
      dataRow4.Cells[ "Description" ].Value = "GridControl";
      dataRow4.EndEdit();
    }

    /// <summary>
    /// Row item for the nested grid. Its two read-write properties become columns once an array of
    /// these is passed to SetDataBinding.
    /// </summary>
    private class CheckList
    {
      /// <summary>
      /// Stores the item name and its checked state.
      /// </summary>
      public CheckList( string product, bool bought )
      {
        m_product = product;
        m_bought = bought;
      }

      /// <summary>
      /// Text of the item, shown in the wider nested-grid column.
      /// </summary>
      public string Product
      {
        get
        {
          return m_product;
        }
        set
        {
          m_product = value;
        }
      }

      /// <summary>
      /// Checked state of the item.
      /// </summary>
      public bool Bought
      {
        get
        {
          return m_bought;
        }
        set
        {
          m_bought = value;
        }
      }

      private string m_product;
      private bool m_bought;

    }

    // Utility DataRow class that will draw a separation line at the bottom of each 
    // top-level DataRow.
    private class DataRowSpacer : DataRow
    {
      /// <summary>
      /// The constructor InsertDataRowSpacer uses for the template. The custom row selector is
      /// passed in, so the separator line runs through the selector column as well.
      /// </summary>
      public DataRowSpacer( DataRowSpacerRowSelector rowSelector )
        : base( rowSelector )
      {
      }

      /// <summary>
      /// Copy constructor used by CreateInstance when AddNew clones the template into a real row.
      /// </summary>
      protected DataRowSpacer( DataRowSpacer template )
        : base( template )
      {
      }

      /// <summary>
      /// Every cell of a spacer row is hidden, so the row shows only its background and its border.
      /// </summary>
      protected override Cell CreateCell( Column parentColumn )
      {
        Cell cell = base.CreateCell( parentColumn );

        cell.Visible = false;

        return cell;
      }

      /// <summary>
      /// Returning this type means clones of a spacer template are spacers too, keeping the cell,
      /// border and color overrides.
      /// </summary>
      protected override Row CreateInstance()
      {
        return new DataRowSpacer( this );
      }

      /// <summary>
      /// Every spacer row returns the same static Borders instance, in which only one of the four
      /// widths is nonzero.
      /// </summary>
      public override Borders Borders
      {
        get
        {
          return RichCellEditors.DataRowSpacer.DataRowSpacerBorders;
        }
      }

      /// <summary>
      /// Paints with the grid's own background color, so the spacer reads as a gap between groups.
      /// </summary>
      protected override System.Drawing.Color DefaultBackColor
      {
        get
        {
          return this.GridControl.BackColor;
        }
      }

      /// <summary>
      /// Returns false so the row's back color comes from the override above rather than being
      /// treated as inherited.
      /// </summary>
      public override bool IsBackColorAmbient
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// A spacer cannot become the current row, so it cannot be chosen for editing.
      /// </summary>
      protected override bool DefaultCanBeCurrent
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Spacers cannot be selected either, like the data rows whose template sets CanBeSelected to
      /// false.
      /// </summary>
      protected override bool DefaultCanBeSelected
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Widths 0, 0, 0, 1: one edge drawn one pixel wide.
      /// </summary>
      private static Borders DataRowSpacerBorders = new Borders( 0, 0, 0, 1 );
    }

    // Utility RowSelector class that will draw a separation line at the bottom of each 
    // top-level DataRow.
    private class DataRowSpacerRowSelector : RowSelector
    {
      /// <summary>
      /// Parameterless constructor for the selector given to a new spacer template.
      /// </summary>
      public DataRowSpacerRowSelector()
      {
      }

      /// <summary>
      /// Copy constructor the grid calls through CreateInstance, once for each spacer row cloned
      /// from the template.
      /// </summary>
      protected DataRowSpacerRowSelector( DataRowSpacerRowSelector template, Row parentRow )
        : base( template, parentRow )
      {
      }

      /// <summary>
      /// Returns this type so each spacer row gets a selector with the same painting and border
      /// overrides.
      /// </summary>
      protected override RowSelector CreateInstance( Row parentRow )
      {
        return new DataRowSpacerRowSelector( this, parentRow );
      }

      /// <summary>
      /// Fills the whole display rectangle with the selector's BackColor in place of the base
      /// background painting. The using block disposes the brush after each paint.
      /// </summary>
      protected override void PaintBackground( GridPaintEventArgs e )
      {
        using( SolidBrush brushBackColor = new SolidBrush( this.BackColor ) )
        {
          e.Graphics.FillRectangle( brushBackColor, e.DisplayRectangle );
        }
      }

      /// <summary>
      /// Shares one static border set with a single one-pixel edge, matching the spacer row.
      /// </summary>
      public override Borders Borders
      {
        get
        {
          return RichCellEditors.DataRowSpacerRowSelector.DataRowSpacerRowSelectorBorders;
        }
      }

      /// <summary>
      /// Same color as the grid background, so the selector blends with the row beside it.
      /// </summary>
      protected override System.Drawing.Color DefaultBackColor
      {
        get
        {
          return this.GridControl.BackColor;
        }
      }

      /// <summary>
      /// Returns false, as on the spacer row, so the color above is used.
      /// </summary>
      public override bool IsBackColorAmbient
      {
        get
        {
          return false;
        }
      }

      /// <summary>
      /// Created once and shared by every spacer row's selector.
      /// </summary>
      private static Borders DataRowSpacerRowSelectorBorders = new Borders( 0, 0, 0, 1 );
    }

    #endregion

    #region Event Handlers

    /// <summary>
    /// Copies the cell's text into the memo drop-down when it opens, and copies the drop-down's
    /// text back into the cell's text area when it closes. Text typed in the large box therefore
    /// ends up in the edited value.
    /// </summary>
    private void MemoTextBox_DroppedDownChanged( object sender, System.EventArgs e )
    {
      // The sender is the edit-time text box that the activation handler subscribed.
      WinTextBox drp = ( WinTextBox )sender; // WinTextBox with drop-down
      if( drp.DroppedDown )
      {
        // Focusing the drop down control will force its drop-down button to be focused.
        if( !drp.DropDownControl.Focused )
        {
          // Called only when the drop-down does not already have focus, so an open drop-down is
          // not refocused.
          drp.DropDownControl.Focus();
        }

        // Initialize the drop-down control's text.
        drp.DropDownControl.Text = drp.TextBoxArea.Text;
      }
      else
      {
        // Update the window with drop-down's textboxes value.
        drp.TextBoxArea.Text = drp.DropDownControl.Text;
      }
    }

    /// <summary>
    /// Attaches the drop-down handler to the text box the memo editor is using for this edit.
    /// </summary>
    private void MemoEditorManager_ActivatingControl( object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      // The cast holds because the memo editor was built from a WinTextBox template.
      WinTextBox txb = ( WinTextBox )e.Control;
      txb.DroppedDownChanged +=
        new System.EventHandler( MemoTextBox_DroppedDownChanged );
    }

    private void MemoEditorManager_DeactivatingControl( object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      WinTextBox txb = ( WinTextBox )e.Control;
      // A new delegate for the same method and target compares equal, so this removes the handler
      // added on activation, and it does not pile up across edits.
      txb.DroppedDownChanged -=
        new System.EventHandler( MemoTextBox_DroppedDownChanged );
    }

    private void MemoEditorManager_QueryFittedHeight( object sender,
      Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Fixed 20-pixel height for the memo cell while it is being edited.
      e.FittedHeight = 20;
    }

    private void MemoViewerManager_QueryFittedHeight( object sender,
      Xceed.Grid.Viewers.QueryViewerFittedHeightEventArgs e )
    {
      // The same 20 pixels when the memo cell is only displayed, so the row height stays the same
      // in and out of edit.
      e.FittedHeight = 20;
    }

    private void MemoViewerManager_QueryFittedWidth( object sender,
      Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // Caps the width the viewer asks for. For example, 300 becomes 150 and 90 stays 90, so long
      // memo text cannot widen the whole Editors column.
      if( e.FittedWidth > 150 ) // Might contain much text...
      {
        e.FittedWidth = 150;
      }
    }

    /// <summary>
    /// Finds the button panel in the edit-time numeric text box, then attaches increment and
    /// decrement handlers to its first and second buttons.
    /// </summary>
    private void NumericUpDownEditorManager_ActivatingControl( object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      // The up/down buttons are on the panel which is the last element of the WinNumericTextbox
      WinPanel buttonPanel = ( WinPanel )( ( System.Windows.Forms.Control ) e.Control ).Controls[ 2 ];

      // Index 0 is the up button and index 1 the down button, in the order they were added to the
      // panel.
      buttonPanel.Controls[ 0 ].Click += new System.EventHandler( this.NumericUp_Click );
      buttonPanel.Controls[ 1 ].Click += new System.EventHandler( this.NumericDown_Click );

    }

    private void NumericUpDownEditorManager_DeactivatingControl( object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      // Finds the same panel and buttons and removes the handlers, so clicks stop changing the
      // value once editing ends.
      WinPanel buttonPanel = ( WinPanel )( ( System.Windows.Forms.Control ) e.Control ).Controls[ 2 ];

      buttonPanel.Controls[ 0 ].Click -= new System.EventHandler( this.NumericUp_Click );
      buttonPanel.Controls[ 1 ].Click -= new System.EventHandler( this.NumericDown_Click );

    }

    private void NumericUpDownEditorManager_QueryFittedHeight( object sender,
      Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // The up/down row has a fixed 20-pixel height while being edited.
      e.FittedHeight = 20;
    }

    /// <summary>
    /// Splits the cell's inner height between the two buttons of the viewer copy. For example, a
    /// 24-pixel row with 1-pixel top and bottom borders leaves 22, and 22 / 2 − 1 gives each button
    /// 10 pixels.
    /// </summary>
    private void NumericUpDownViewerManager_QueryControlBounds( object sender,
      Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      // The up/down buttons are on the panel which is the last element of the WinNumericTextbox
      WinPanel buttonPanel = ( WinPanel )e.Control.Controls[ 2 ];

      WinButton noneBtn = ( WinButton )buttonPanel.Controls[ 0 ];
      WinButton allBttn = ( WinButton )buttonPanel.Controls[ 1 ];

      // Uses the row height rather than the bounds in the event, minus the cell's top and bottom
      // borders.
      int height = e.Cell.ParentRow.Height - e.Cell.Borders.Top - e.Cell.Borders.Bottom;
      height = ( ( height / 2 ) - 1 );

      noneBtn.Height = height;
      allBttn.Height = height;
    }

    /// <summary>
    /// Same split for the editor copy, without subtracting one. For example, 22 inner pixels gives
    /// two 11-pixel buttons; an odd height such as 23 also gives 11 each, because the division is
    /// on integers.
    /// </summary>
    private void NumericUpDownEditorManager_QueryEditorBounds( object sender,
      Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      // The up/down buttons are on the panel which is the last element of the WinNumericTextbox
      WinPanel buttonPanel = ( WinPanel )e.Control.Controls[ 2 ];
      WinButton noneBtn = ( WinButton )buttonPanel.Controls[ 0 ];
      WinButton allBttn = ( WinButton )buttonPanel.Controls[ 1 ];
      int height = e.Cell.ParentRow.Height - e.Cell.Borders.Top - e.Cell.Borders.Bottom;
      height = ( height / 2 );
      noneBtn.Height = height;
      allBttn.Height = height;
    }

    /// <summary>
    /// The button's parent is the panel, and the panel's parent is the numeric text box. The value
    /// is unboxed as an int and lowered by one, with no lower limit applied here.
    /// </summary>
    private void NumericDown_Click( object sender, EventArgs e )
    {
      WinNumericTextBox nud = ( WinNumericTextBox )( ( WinButton )sender ).Parent.Parent;
      int val = ( int )nud.Value;
      nud.Value = val - 1;
    }

    /// <summary>
    /// Same path as the down handler, raising the value by one with no upper limit applied here.
    /// </summary>
    private void NumericUp_Click( object sender, EventArgs e )
    {
      WinNumericTextBox nud = ( WinNumericTextBox )( ( WinButton )sender ).Parent.Parent;
      int val = ( int )nud.Value;
      nud.Value = val + 1;
    }

    /// <summary>
    /// Turns the cell's text into checkbox states when the editor receives its value. A day is
    /// checked when the first three letters of its name appear in the text. For example, "Mon, Fri"
    /// checks Monday and Friday and unchecks the other five. An empty value unchecks all seven,
    /// which disables None and enables All.
    /// </summary>
    private void OptionPickerEditorManager_SettingControlValue( object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      bool anyChecked = false;
      bool anyUnchecked = false;

      WinTextBox textBox = ( WinTextBox )e.Control;
      WinPanel pnl = ( WinPanel )textBox.DropDownControl;
      // Reads the text already in the text area, not the cell value itself.
      string val = textBox.TextBoxArea.Text;

      foreach( object ctrl in pnl.Controls )
      {
        WinCheckBox chk = ctrl as WinCheckBox;
        if( chk != null )
        {
          // ASSUME:  Day names are unique in first 3 letters.
          if( val.IndexOf( chk.Text.Substring( 0, 3 ) ) == -1 )
          {
            // Does not contain day.
            chk.Checked = false;
            anyUnchecked = true;
          }
          else
          {
            // Does contain day.
            chk.Checked = true;
            anyChecked = true;
          }
        }
      }

      // Enable/Disable checkbox buttons.
      foreach( Control ctrl in pnl.Controls )
      {
        // None is enabled only if some day is checked, and every other button only if some day is
        // unchecked.
        if( ctrl is WinButton )
        {
          WinButton button = ( WinButton )ctrl;

          if( button.Name == "NoneButton" )
          {
            button.Enabled = anyChecked;
          }
          else
          {
            button.Enabled = anyUnchecked;
          }
        }
      }

    }

    /// <summary>
    /// The panel's Tag is set to the text box, so the checkbox and button handlers can reach the
    /// text box starting from the panel. It then subscribes the drop-down, every checkbox, both
    /// buttons and the text area's mouse-down event for this edit.
    /// </summary>
    private void OptionPickerEditorManager_ActivatingControl(
      object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      WinTextBox textBox = ( WinTextBox )e.Control;
      WinPanel pnl = ( WinPanel )textBox.DropDownControl;

      // Moves focus into the panel when the drop-down opens.
      textBox.DroppedDownChanged += optionPicker_DroppedDownChanged;
      // Each checkbox and button handler reads this Tag back, so it must be set before any of them
      // can run.
      pnl.Tag = textBox;

      foreach( Control ctrl in pnl.Controls )
      {
        if( ctrl is WinCheckBox )
        {
          ( ( WinCheckBox )ctrl ).CheckedChanged += OptionWinCheckBox_CheckedChanged;
        }
        else if( ctrl is WinButton )
        {
          WinButton button = ( WinButton )ctrl;

          if( button.Name == "NoneButton" )
          {
            button.Click += optionNoneButton_Click;
          }
          else
          {
            button.Click += optionAllButton_Click;
          }
        }
      }

      // The text area is read-only with a hidden caret, so a mouse-down on it toggles the
      // drop-down instead.
      textBox.TextBoxArea.MouseDown += OptionPicker_TextBoxArea_MouseDown;

    }

    /// <summary>
    /// Removes the subscriptions made on activation, one for one. The Tag is left as it is.
    /// </summary>
    private void OptionPickerEditorManager_DeactivatingControl(
      object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      WinTextBox textBox = ( WinTextBox )e.Control;
      WinPanel pnl = ( WinPanel )textBox.DropDownControl;

      textBox.DroppedDownChanged -= optionPicker_DroppedDownChanged;

      foreach( Control ctrl in pnl.Controls )
      {
        if( ctrl is WinCheckBox )
        {
          ( ( WinCheckBox )ctrl ).CheckedChanged -= OptionWinCheckBox_CheckedChanged;
        }
        else if( ctrl is WinButton )
        {
          WinButton button = ( WinButton )ctrl;

          if( button.Name == "NoneButton" )
          {
            button.Click -= optionNoneButton_Click;
          }
          else
          {
            button.Click -= optionAllButton_Click;
          }
        }
      }

      textBox.TextBoxArea.MouseDown -= OptionPicker_TextBoxArea_MouseDown;

    }

    /// <summary>
    /// Gives the option picker a minimum width of 100: a fitted width of 60 becomes 100, and 140 is
    /// kept.
    /// </summary>
    private void OptionPickerViewerManager_QueryFittedWidth(
      object sender,
      Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      if( e.FittedWidth < 100 )
      {
        e.FittedWidth = 100;
      }
    }

    /// <summary>
    /// Rebuilds the whole text from scratch each time any box changes, and updates the two buttons.
    /// Checked days are joined with ", " in child-index order, which starts from the last day
    /// added. For example, with Monday and Wednesday checked the text is "Wed, Mon".
    /// </summary>
    private void OptionWinCheckBox_CheckedChanged( object sender, EventArgs e )
    {
      WinCheckBox chk = ( WinCheckBox )sender;
      WinPanel pnl = ( WinPanel )chk.Parent;
      // The Tag was set to the text box on activation.
      WinTextBox textBox = ( WinTextBox )pnl.Tag;
      textBox.TextBoxArea.Text = string.Empty;

      bool checkedControls = false;
      bool uncheckedControls = false;

      foreach( Control ctrl in pnl.Controls )
      {
        chk = ctrl as WinCheckBox;
        if( chk != null )
        {
          if( chk.CheckState == CheckState.Checked )
          {
            // A separator goes before every day after the first checked one.
            if( checkedControls )
            {
              // Add separator. 
              textBox.TextBoxArea.Text += ", " + chk.Text.Substring( 0, 3 );
            }
            else
            {
              textBox.TextBoxArea.Text += chk.Text.Substring( 0, 3 );
            }

            checkedControls = true;
          }
          else
          {
            uncheckedControls = true;
          }
        }
      }

      // Enable/Disable checkbox buttons.
      foreach( Control ctrl in pnl.Controls )
      {
        // Same rule as in SettingControlValue: None needs some checked box, and All needs some
        // unchecked box.
        if( ctrl is WinButton )
        {
          WinButton button = ( WinButton )( ctrl );

          if( button.Name == "NoneButton" )
          {
            button.Enabled = checkedControls;
          }
          else
          {
            button.Enabled = uncheckedControls;
          }
        }
      }
    }

    /// <summary>
    /// When the drop-down opens without focus, focus moves to the panel and then forward to its
    /// first tab-stop child, wrapping around if needed.
    /// </summary>
    private void optionPicker_DroppedDownChanged( object sender, EventArgs e )
    {
      WinTextBox drp = ( WinTextBox )( sender ); // WinTextBox with drop-down
      if( drp.DroppedDown )
      {
        // Focusing the drop down control will force its drop-down button to be focused.
        if( !drp.DropDownControl.Focused )
        {
          drp.DropDownControl.Focus();
          // A null starting control with forward, tab-stop-only, nested and wrap all true selects
          // the first focusable child inside the panel.
          drp.DropDownControl.SelectNextControl( null, true, true, true, true );
        }
      }
    }

    private void OptionPicker_TextBoxArea_MouseDown( object sender,
      System.Windows.Forms.MouseEventArgs e )
    {
      // The sender is the text area, whose parent is the editing text box.
      WinTextBox drp = ( WinTextBox )( ( TextBoxArea )sender ).Parent;
      // Each click opens a closed drop-down or closes an open one.
      drp.DroppedDown = ! drp.DroppedDown;
    }

    /// <summary>
    /// Unchecks every box, which raises CheckedChanged for each one that changes; the last of those
    /// leaves the text empty. The drop-down then closes.
    /// </summary>
    private void optionNoneButton_Click( object sender, EventArgs e )
    {
      WinButton button = ( WinButton )sender;
      WinPanel pnl = ( WinPanel )button.Parent;
      WinTextBox textBox = ( WinTextBox )pnl.Tag;

      // Loops over every child control of the panel.
      foreach( object ctrl in pnl.Controls )
      {
        WinCheckBox chk = ( ctrl as WinCheckBox );
        if( chk != null )
        {
          chk.CheckState = CheckState.Unchecked;
        }
      }

      textBox.CloseDropDown();
    }

    /// <summary>
    /// Checks every box, which rebuilds the text with all seven day abbreviations, then closes the
    /// drop-down.
    /// </summary>
    private void optionAllButton_Click(
      object sender, EventArgs e )
    {
      WinButton button = ( WinButton )sender;
      WinPanel pnl = ( WinPanel )button.Parent;
      WinTextBox textBox = ( WinTextBox )pnl.Tag;

      foreach( object ctrl in pnl.Controls )
      {
        WinCheckBox chk = ( ctrl  as WinCheckBox );
        if( chk != null )
        {
          chk.CheckState = CheckState.Checked;
        }
      }

      textBox.CloseDropDown();
    }

    /// <summary>
    /// The track bar row is 26 pixels high while being edited.
    /// </summary>
    private void TrackBarEditorManager_QueryFittedHeight(
      object sender,
      Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      e.FittedHeight = 26;
    }

    /// <summary>
    /// The track bar viewer always asks for 100 pixels, whatever the value.
    /// </summary>
    private void TrackBarViewerManager_QueryFittedWidth(
      object sender,
      Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      e.FittedWidth = 100;
    }

    /// <summary>
    /// Rows taller than 26 pixels keep the track bar at the top of the cell with a height of 26.
    /// For example, a 40-pixel row still gets a 26-pixel control. Shorter rows keep the bounds the
    /// grid proposed.
    /// </summary>
    private void TrackBarEditorManager_QueryEditorBounds(
      object sender,
      Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      if( e.Cell.ParentRow.Height > 26 )
      {
        e.Bounds =
          new Rectangle(
          e.Bounds.X,
          e.Bounds.Y,
          e.Bounds.Width,
          26 );
      }
    }

    /// <summary>
    /// Same cap for the displayed track bar, so it looks the same in and out of edit.
    /// </summary>
    private void TrackBarViewerManager_QueryControlBounds(
      object sender,
      Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      if( e.Cell.ParentRow.Height > 26 )
      {
        e.Bounds =
          new Rectangle(
          e.Bounds.X,
          e.Bounds.Y,
          e.Bounds.Width,
          26 );
      }
    }

    /// <summary>
    /// Rows taller than 25 pixels keep the progress bar at the top of the cell with a height of 25;
    /// other rows keep the bounds the grid proposed.
    /// </summary>
    private void ProgressBarEditorManager_QueryEditorBounds(
      object sender,
      Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      if( e.Cell.ParentRow.Height > 25 )
      {
        e.Bounds =
          new Rectangle(
          e.Bounds.X,
          e.Bounds.Y,
          e.Bounds.Width,
          25 );
      }
    }

    /// <summary>
    /// Same 25-pixel cap for the viewer's progress bar.
    /// </summary>
    private void ProgressBarViewerManager_QueryControlBounds(
      object sender,
      Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      if( e.Cell.ParentRow.Height > 25 )
      {
        e.Bounds =
          new Rectangle(
          e.Bounds.X,
          e.Bounds.Y,
          e.Bounds.Width,
          25 );
      }
    }

    private void ProgressBarEditorManager_QueryFittedHeight(
      object sender,
      Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // The progress bar row is 25 pixels high while being edited.
      e.FittedHeight = 25;
    }

    private void ProgressBarViewerManager_QueryFittedWidth(
      object sender,
      Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // The progress bar viewer always asks for 100 pixels.
      e.FittedWidth = 100;
    }

    /// <summary>
    /// Lets a click on the edit-time progress bar set its value.
    /// </summary>
    private void ProgressBarEditorManager_ActivatingControl(
      object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      e.Control.MouseDown += new
        System.Windows.Forms.MouseEventHandler( ProgressBar_MouseDown );
    }

    /// <summary>
    /// A new delegate for the same method compares equal, so this removes the handler added on
    /// activation.
    /// </summary>
    private void ProgressBarEditorManager_DeactivatingControl(
      object sender, Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      e.Control.MouseDown -= new
        System.Windows.Forms.MouseEventHandler( ProgressBar_MouseDown );
    }

    /// <summary>
    /// Maps the click's x position to a percent of the bar's width and rounds it. For example, x =
    /// 75 on a 150-pixel bar gives 50. A zero-width bar returns early to avoid dividing by zero.
    /// </summary>
    private void ProgressBar_MouseDown( object sender,
      System.Windows.Forms.MouseEventArgs e )
    {
      ProgressBar bar = ( ProgressBar )sender;
      double x = e.X;
      double width = bar.Width;

      if( width == 0 )
      {
        return;
      }

      double new_pos = x / width * 100.0;

      // Math.Round with no mode rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
      new_pos = Math.Round( new_pos );

      bar.Value = ( int )new_pos;
    }

    /// <summary>
    /// Sets the calculator's bounds from the row height and the column width, not from the proposed
    /// size. Height is forced to 200 above 200 and to 125 below 125; width is forced to 250 above
    /// 250 and to 150 below 150. In between, the proposed value is kept. For example, a 100-pixel
    /// row in a 400-pixel column gives 125 by 250.
    /// </summary>
    private void CalculatorEditorManager_QueryEditorBounds(
      object sender,
      Xceed.Grid.Editors.QueryEditorBoundsEventArgs e )
    {
      Row row = e.Cell.ParentRow;
      Column column = e.Cell.ParentColumn;
      Rectangle bounds = e.Bounds;

      if( row.Height > 200 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, bounds.Width, 200 );
      }
      // Always use the minimum size
      else if( row.Height < 125 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, bounds.Width, 125 );
      }

      // Width is checked separately from height, so both limits can apply in the same call.
      if( column.Width > 250 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, 250, bounds.Height );
      }
      // Always use the minimum size
      else if( column.Width < 150 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, 150, bounds.Height );
      }

      // The bounds are written back only after both adjustments.
      e.Bounds = bounds;
    }

    /// <summary>
    /// Same clamping as the editor bounds, so the displayed calculator has the same size as the
    /// edited one.
    /// </summary>
    private void CalculatorViewerManager_QueryControlBounds(
      object sender,
      Xceed.Grid.Viewers.QueryViewerControlBoundsEventArgs e )
    {
      Row row = e.Cell.ParentRow;
      Column column = e.Cell.ParentColumn;
      Rectangle bounds = e.Bounds;

      if( row.Height > 200 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, bounds.Width, 200 );
      }
      // Always use the minimum size
      else if( row.Height < 125 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, bounds.Width, 125 );
      }

      if( column.Width > 250 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, 250, bounds.Height );
      }
      // Always use the minimum size
      else if( column.Width < 150 )
      {
        bounds =
          new Rectangle( bounds.X, bounds.Y, 150, bounds.Height );
      }

      e.Bounds = bounds;
    }

    private void CalculatorEditorManager_QueryFittedHeight(
      object sender,
      Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      // Fitted height of 150, which lies inside the 125 to 200 range the bounds handlers enforce.
      e.FittedHeight = 150;
    }

    private void CalculatorViewerManager_QueryFittedWidth(
      object sender,
      Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // Fitted width of 150, the lower end of the 150 to 250 width range.
      e.FittedWidth = 150;
    }

    /// <summary>
    /// Unboxes the cell value as a double; a value of any other boxed type fails this cast.
    /// </summary>
    private void CalculatorEditorManager_SettingControlValue(
      object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      ( ( WinCalculator )e.Control ).SetValue( ( ( double )( e.Cell.Value ) ) );
    }

    /// <summary>
    /// Reading the value back as a double keeps the cell's type unchanged for the next unboxing in
    /// the setting handlers.
    /// </summary>
    private void CalculatorEditorManager_GettingControlValue(
      object sender,
      Xceed.Grid.Editors.GettingEditorControlValueEventArgs e )
    {
      WinCalculator calculator = ( WinCalculator )e.Control;
      e.CellValue = calculator.GetValue( typeof( double ) );
    }

    /// <summary>
    /// The viewer's clone is loaded with the same unboxing as the editor.
    /// </summary>
    private void CalculatorViewerManager_SettingControlValue(
      object sender,
      Xceed.Grid.Viewers.CellViewerEventArgs e )
    {
      // Update via whatever method supported for the Control being used.
      ( ( WinCalculator )e.Control ).SetValue( ( ( double )( e.Cell.Value ) ) );
    }

    /// <summary>
    /// The nested grid row is 110 pixels high while being edited.
    /// </summary>
    private void GridControlEditorManager_QueryFittedHeight(
      object sender,
      Xceed.Grid.Editors.QueryEditorFittedHeightEventArgs e )
    {
      e.FittedHeight = 110;
    }

    private void GridControlViewerManager_QueryFittedWidth(
      object sender,
      Xceed.Grid.Viewers.QueryViewerFittedWidthEventArgs e )
    {
      // The nested grid viewer always asks for 150 pixels.
      e.FittedWidth = 150;
    }

    /// <summary>
    /// Clears any sorting the user applied, so each edit starts with the rows in array order.
    /// </summary>
    private void GridControlEditorManager_ActivatingControl(
      object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      ( ( GridControl )e.Control ).SortedColumns.Clear();
    }

    // Supports WinGrid viewer and editor controls.
    private void GridControlViewerManager_SettingControlValue( object sender,
      Xceed.Grid.Viewers.CellViewerEventArgs e )
    {
      // Update via whatever method supported for the Control being used.
      // Control is WinGrid.  Support can be added for others.
      Array tickedProduct = ( Array )( e.Cell.Value );
      // Binds the array to the viewer grid, then sizes its columns. Column 1 gets 50 pixels and
      // column 0 gets what is left of the cell's inner width. For example, a 200-pixel column with
      // 1-pixel left and right borders leaves 198, so column 0 gets 148. When nothing is left,
      // column 0 is set to 0.
      GridControl control = ( GridControl )e.Control;
      control.SetDataBinding( tickedProduct, string.Empty );
      int availableWidth =
        e.Cell.ParentColumn.Width -
        e.Cell.Borders.Left -
        e.Cell.Borders.Right;

      // Sizes are set after SetDataBinding, since binding creates the columns being indexed.
      control.Columns[ 1 ].Width = 50;
      availableWidth -= 50;

      if( availableWidth > 0 )
      {
        control.Columns[ 0 ].Width = availableWidth;
      }
      else
      {
        control.Columns[ 0 ].Width = 0;
      }
    }

    /// <summary>
    /// Returns the editor grid's current data source as the cell value, so the setting handlers can
    /// bind it again next time.
    /// </summary>
    private void GridControlEditorManager_GettingControlValue(
      object sender,
      Xceed.Grid.Editors.GettingEditorControlValueEventArgs e )
    {
      GridControl control =
        ( GridControl )e.Control;
      e.CellValue = ( Array )control.DataSource;
    }

    // Supports WinGrid viewer and editor controls.
    private void GridControlEditorManager_SettingControlValue(
      object sender,
      Xceed.Grid.Editors.CellEditorEventArgs e )
    {
      // Update via whatever method supported for the Control being used.
      // Control is WinGrid.  Support can be added for others.
      Array tickedProduct = ( Array )( e.Cell.Value );
      // Same binding and column sizing as the viewer handler, with sorting cleared before the new
      // data is bound.
      GridControl control = ( GridControl )e.Control;
      // Clears sorting before the rebind, as on activation.
      control.SortedColumns.Clear();

      control.SetDataBinding( tickedProduct, string.Empty );
      int availableWidth =
        e.Cell.ParentColumn.Width -
        e.Cell.Borders.Left -
        e.Cell.Borders.Right;

      // Same sizing as the viewer: 50 pixels for column 1, and the rest of the cell's inner width,
      // never less than 0, for column 0.
      control.Columns[ 1 ].Width = 50;
      availableWidth -= 50;

      if( availableWidth > 0 )
      {
        control.Columns[ 0 ].Width = availableWidth;
      }
      else
      {
        control.Columns[ 0 ].Width = 0;
      }
    }

    private void ProgressBarCell_MouseDown( object sender,
      System.Windows.Forms.MouseEventArgs e )
    {
      Cell cell = ( Cell )sender;
      cell.CellEditorControl.Focus();
    }


    #endregion

    #region Private Members

    /// <summary>
    /// Adds one spacer row between groups. The current template is saved, a new spacer template is
    /// installed, one row is added and committed, and the saved template is restored. Without the
    /// restore, every later AddNew would create another spacer instead of a data row.
    /// </summary>
    private void InsertDataRowSpacer()
    {
      // Keep the DataRowTemplate, so we can put it back after inserting the 
      // DataRowSpacer
      DataRow dataRowTemplateSaved = gridControl1.DataRowTemplate;

      // Set the DataRowSpacer as DataRowTemplate, DataRowSpacer is a special
      // DataRow who is used as a spacer among DataRows.
      gridControl1.DataRowTemplate = new DataRowSpacer( new DataRowSpacerRowSelector());

      // Create a new DataRow with the DataRowSpacer values, then set the DataRow back
      // to the original DataRowTemplate.
      gridControl1.DataRows.AddNew().EndEdit();

      // Restore the original DataRowTemplate
      gridControl1.DataRowTemplate = dataRowTemplateSaved;
    }
    #endregion

    #region Private Fields
    /// <summary>
    /// Set by either constructor. The combo box rows and the image row read its Employees table
    /// while the grid is built.
    /// </summary>
    private DataSet m_northWindDataSet;
    #endregion
  }
}
