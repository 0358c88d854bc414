using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Samples.SampleData;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The custom painting demo: an Orders grid built from the Custom* rows and cells (numbered row
  /// selectors, hatched data cells, gradient column headers and group manager rows, scrolling text
  /// rows), each custom painting switched on and off by its check box.
  /// </summary>
  public class CustomUI : UserControl
  {
    /// <summary>
    /// Passes null so that the sample data set is loaded.
    /// </summary>
    public CustomUI()
      : this( null )
    {
    }

    public CustomUI( DataSet northWindDataSet )
    {
      m_northWindDataSet = northWindDataSet;

      // A null data set means the demo uses the sample data set from DataProvider.
      if( m_northWindDataSet == null )
      {
        m_northWindDataSet = DataProvider.GetNorthwindDataSet();
      }

      // InitializeComponent creates gridControl1, which InitializeGridControl then fills, so this
      // order is required.
      this.InitializeComponent();
      this.InitializeGridControl();
    }

    #region Check box properties (read by the custom rows and cells when they paint)

    public CheckBox CheckColumnManager
    {
      get { return m_checkColumnManager; }
    }

    public CheckBox CheckDataRows
    {
      get { return m_checkDataRows; }
    }

    public CheckBox CheckExpandGroupButton
    {
      get { return m_checkExpandGroupButton; }
    }

    public CheckBox CheckGroupManagerRow
    {
      get { return m_checkGroupManagerRow; }
    }

    public CheckBox CheckGroupMargin
    {
      get { return m_checkGroupMargin; }
    }

    public CheckBox CheckHeaderFooterRows
    {
      get { return m_checkHeaderFooterRows; }
    }

    public CheckBox CheckRowSelectionPane
    {
      get { return m_checkRowSelectionPane; }
    }

    #endregion

    /// <summary>
    /// The controls docked Fill must be added before the one docked Top: the control added last
    /// docks first. The check boxes form a grid of three columns.
    /// </summary>
    private void InitializeComponent()
    {
      this.optionsContainer = new XceedOptionsContainer();
      this.groupBox = new XceedGroupBox();
      this.gridContainer = new XceedGridContainer();
      this.gridControl1 = new GridControl();

      m_checkColumnManager = this.CreateCheckBox( "Column manager row", 0, 0 );
      m_checkDataRows = this.CreateCheckBox( "Data rows", 0, 1 );
      m_checkRowSelectionPane = this.CreateCheckBox( "Row selector pane", 0, 2 );
      m_checkHeaderFooterRows = this.CreateCheckBox( "Header and footer rows", 1, 0 );
      m_checkGroupManagerRow = this.CreateCheckBox( "Group manager rows", 1, 1 );
      m_checkExpandGroupButton = this.CreateCheckBox( "Expand/collapse button", 1, 2 );
      m_checkGroupMargin = this.CreateCheckBox( "Group margin", 2, 0 );

      this.groupBox.SuspendLayout();
      this.optionsContainer.SuspendLayout();
      this.gridContainer.SuspendLayout();
      ( ( ISupportInitialize )this.gridControl1 ).BeginInit();
      this.SuspendLayout();

      this.groupBox.Controls.AddRange( new Control[] { m_checkColumnManager, m_checkDataRows, m_checkRowSelectionPane,
        m_checkHeaderFooterRows, m_checkGroupManagerRow, m_checkExpandGroupButton, m_checkGroupMargin } );
      this.groupBox.Location = new Point( 8, 0 );
      this.groupBox.Name = "groupBox";
      this.groupBox.Size = new Size( 600, 88 );
      this.groupBox.Text = "Custom painting";

      this.optionsContainer.Controls.Add( this.groupBox );
      this.optionsContainer.Dock = DockStyle.Top;
      this.optionsContainer.Name = "optionsContainer";
      this.optionsContainer.Size = new Size( 800, 96 );

      this.gridControl1.Dock = DockStyle.Fill;
      this.gridControl1.Name = "gridControl1";
      this.gridContainer.Controls.Add( this.gridControl1 );
      this.gridContainer.Dock = DockStyle.Fill;
      this.gridContainer.Name = "gridContainer";

      this.Controls.Add( this.gridContainer );
      this.Controls.Add( this.optionsContainer );
      this.Name = "CustomUI";
      this.Size = new Size( 800, 600 );

      this.groupBox.ResumeLayout( false );
      this.optionsContainer.ResumeLayout( false );
      this.gridContainer.ResumeLayout( false );
      ( ( ISupportInitialize )this.gridControl1 ).EndInit();
      this.ResumeLayout( false );
    }

    private CheckBox CreateCheckBox( string text, int column, int line )
    {
      CheckBox checkBox = new CheckBox();
      // Every check box starts checked, so all the custom painting is on when the demo opens.
      checkBox.Checked = true;
      checkBox.Location = new Point( 11 + column * 190, 22 + line * 20 );
      checkBox.Size = new Size( 180, 18 );
      checkBox.Text = text;
      checkBox.CheckedChanged += new EventHandler( this.checkBox_CheckedChanged );
      return checkBox;
    }

    // The custom rows and cells read the check boxes when they paint, so a repaint applies the change.
    private void checkBox_CheckedChanged( object sender, EventArgs e )
    {
      this.gridControl1.Invalidate();
    }

    private void InitializeGridControl()
    {
      // The templates, binding, grouping and hidden columns are all set between BeginInit and
      // EndInit.
      this.gridControl1.BeginInit();

      // The custom rows must be in place before the binding creates the columns and rows.
      this.gridControl1.DataRowTemplate = new CustomDataRow( this );
      this.gridControl1.FixedHeaderRows.Add( new CustomScrollingTextRow( this, "Custom painting with the grid: every part below paints itself", ScrollDirection.RightToLeft ) );
      this.gridControl1.FixedHeaderRows.Add( new CustomColumnManagerRow( this ) );
      this.gridControl1.FixedFooterRows.Add( new CustomScrollingTextRow( this, "Orders of the sample data, grouped by ship country", ScrollDirection.LeftToRight ) );

      this.gridControl1.SetDataBinding( m_northWindDataSet, "Orders" );

      XceedGridContainer.SetGridStyle( this.gridControl1 );

      // Orders are grouped by ShipCountry. Each group's header row is the custom group manager
      // row.
      Group group = new Group( "ShipCountry" );
      group.HeaderRows.Add( new CustomGroupManagerRow( this ) );
      this.gridControl1.GroupTemplates.Add( group );

      // These columns come from the Orders table, so they exist only after SetDataBinding.
      foreach( string name in new string[] { "ShipAddress", "ShipRegion", "ShipPostalCode", "RequiredDate", "ShipVia", "EmployeeID" } )
        this.gridControl1.Columns[ name ].Visible = false;

      this.gridControl1.EndInit();
      // Runs after EndInit so the ShipCountry group template is applied to the bound rows.
      this.gridControl1.UpdateGrouping();
    }

    private DataSet m_northWindDataSet;
    private XceedOptionsContainer optionsContainer;
    private XceedGroupBox groupBox;
    private XceedGridContainer gridContainer;
    private GridControl gridControl1;
    private CheckBox m_checkColumnManager;
    private CheckBox m_checkDataRows;
    private CheckBox m_checkExpandGroupButton;
    private CheckBox m_checkGroupManagerRow;
    private CheckBox m_checkGroupMargin;
    private CheckBox m_checkHeaderFooterRows;
    private CheckBox m_checkRowSelectionPane;
  }
}
