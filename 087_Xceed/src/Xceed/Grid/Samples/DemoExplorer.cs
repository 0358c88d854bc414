using System;
using System.Collections;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Samples.SampleData;
using Xceed.Samples;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The Live Explorer: a table of contents of the demos (sections and their entries) beside a play
  /// area. The welcome page shows a thumbnail per demo; picking an entry loads the demo's assembly,
  /// calls its DemoStarter.GetDemoControl with the shared data set and shows the control in the
  /// play area.
  /// </summary>
  public class DemoExplorer : UserControl
  {
    /// <summary>
    /// The size the demos are designed for; the thumbnails keep its aspect ratio.
    /// </summary>
    public static readonly Size PlayAreaSize = new Size( 800, 600 );

    /// <summary>
    /// Passes null so that the sample data set is loaded.
    /// </summary>
    public DemoExplorer()
      : this( null )
    {
    }

    public DemoExplorer( DataSet northWindDataSet )
    {
      m_northWindDataSet = northWindDataSet;

      if( m_northWindDataSet == null )
        m_northWindDataSet = DataProvider.GetNorthwindDataSet();

      // The sections must exist before InitializeComponent, which builds the welcome items from
      // them. FillTableOfContents needs the grid that InitializeComponent creates.
      m_sections = DemoExplorer.CreateSections();
      this.InitializeComponent();
      this.FillTableOfContents();
      this.ShowWelcome();
    }

    public Section[] Sections
    {
      get { return m_sections; }
    }

    /// <summary>
    /// The entry whose demo is in the play area; null while the welcome page shows.
    /// </summary>
    public SubSection CurrentSubSection
    {
      get { return m_currentSubSection; }
    }

    /// <summary>
    /// The control in the play area: the welcome page or the current demo.
    /// </summary>
    public Control PlayAreaControl
    {
      // SetPlayAreaControl clears the play area before adding, so it holds at most one control.
      get { return ( m_playArea.Controls.Count == 0 ) ? null : m_playArea.Controls[ 0 ]; }
    }

    public void ShowWelcome()
    {
      m_currentSubSection = null;
      this.SetPlayAreaControl( m_welcomeListView );
      m_titleLabel.Text = "Welcome";
      m_descriptionLabel.Text = "Pick a demo in the list or on a thumbnail.";
    }

    /// <summary>
    /// Loads the entry's assembly, creates its demo control and shows it in the play area.
    /// </summary>
    public void ShowDemo( SubSection subSection )
    {
      if( subSection == null )
      {
        this.ShowWelcome();
        return;
      }

      // Picking the current entry again keeps its demo. Any other entry disposes the running demo
      // and creates a new one.
      if( subSection == m_currentSubSection )
        return;

      Control demoControl;

      try
      {
        demoControl = DemoExplorer.CreateDemoControl( subSection, m_northWindDataSet );
      }
      catch( Exception exception )
      {
        // Invoke wraps what GetDemoControl throws in a TargetInvocationException; the inner
        // exception carries the useful message.
        if( exception is TargetInvocationException && exception.InnerException != null )
          exception = exception.InnerException;

        Label errorLabel = new Label();
        errorLabel.Text = "The demo \"" + subSection.Title + "\" could not be started:\n" + exception.Message;
        demoControl = errorLabel;
      }

      // The entry counts as current even when it failed, so picking it again does not retry.
      m_currentSubSection = subSection;
      m_titleLabel.Text = subSection.Title;
      m_descriptionLabel.Text = subSection.Description;
      this.SetPlayAreaControl( demoControl );
    }

    public static Control CreateDemoControl( SubSection subSection, DataSet northWindDataSet )
    {
      Assembly assembly = DemoExplorer.LoadDemoAssembly( subSection.Assembly );
      // true makes a missing type throw instead of returning null.
      Type type = assembly.GetType( subSection.TypeName, true );
      // Only a public static method is found. It must accept the DataSet and return a Control, or
      // Invoke or the cast throws, which ShowDemo catches.
      MethodInfo method = type.GetMethod( subSection.MethodName, BindingFlags.Public | BindingFlags.Static );

      if( method == null )
        throw new MissingMethodException( subSection.TypeName, subSection.MethodName );

      return ( Control )method.Invoke( null, new object[] { northWindDataSet } );
    }

    // The demos are programs beside the explorer: <name>.exe in its folder.
    private static Assembly LoadDemoAssembly( string name )
    {
      string folder = AppDomain.CurrentDomain.BaseDirectory;

      foreach( string extension in new string[] { ".exe", ".dll" } )
      {
        string path = Path.Combine( folder, name + extension );

        if( File.Exists( path ) )
          return Assembly.LoadFrom( path );
      }

      // Neither file exists beside the explorer, so the name goes through normal assembly loading,
      // which throws when it is not found.
      return Assembly.Load( name );
    }

    private void SetPlayAreaControl( Control control )
    {
      Control previous = this.PlayAreaControl;

      // Leaves the control in place rather than removing and re-adding it.
      if( previous == control )
        return;

      m_playArea.SuspendLayout();
      m_playArea.Controls.Clear();
      control.Dock = DockStyle.Fill;
      m_playArea.Controls.Add( control );
      m_playArea.ResumeLayout();

      // Controls.Clear does not dispose the removed control, so a finished demo is disposed here.
      // The welcome list view is reused and never disposed.
      if( previous != null && previous != m_welcomeListView )
        previous.Dispose();
    }

    /// <summary>
    /// m_tocPanel, added last, docks first and takes the full height. The header then spans the
    /// remaining top. AutoScrollMinSize makes a small window scroll instead of squeezing a demo.
    /// </summary>
    private void InitializeComponent()
    {
      m_tocPanel = new RoundedPanel();
      m_tocGrid = new TOCGridControl();
      m_headerPanel = new Panel();
      m_titleLabel = new Label();
      m_descriptionLabel = new Label();
      m_playArea = new Panel();
      m_welcomeListView = new WelcomeListView();

      this.SuspendLayout();

      m_tocGrid.Dock = DockStyle.Fill;
      m_tocGrid.ReadOnly = true;
      m_tocPanel.Controls.Add( m_tocGrid );
      m_tocPanel.Dock = DockStyle.Left;
      m_tocPanel.Width = 210;

      m_titleLabel.Dock = DockStyle.Top;
      m_titleLabel.Height = 26;
      m_titleLabel.Font = new Font( "Arial", 14, FontStyle.Bold );
      m_descriptionLabel.Dock = DockStyle.Fill;
      m_headerPanel.Controls.Add( m_descriptionLabel );
      m_headerPanel.Controls.Add( m_titleLabel );
      m_headerPanel.Dock = DockStyle.Top;
      m_headerPanel.Height = 60;

      m_playArea.Dock = DockStyle.Fill;
      m_playArea.AutoScroll = true;
      m_playArea.AutoScrollMinSize = PlayAreaSize;

      ArrayList items = new ArrayList();
      foreach( Section section in m_sections )
        items.AddRange( section.SubSections );
      m_welcomeListView.Items = ( SubSection[] )items.ToArray( typeof( SubSection ) );
      m_welcomeListView.Click += new EventHandler( this.welcomeListView_Click );
      m_welcomeListView.KeyDown += new KeyEventHandler( this.welcomeListView_KeyDown );

      this.Controls.Add( m_playArea );
      this.Controls.Add( m_headerPanel );
      this.Controls.Add( m_tocPanel );
      this.Name = "DemoExplorer";
      this.Size = new Size( 1016, 716 );
      this.ResumeLayout( false );
    }

    // One header row per section, then one row per entry; each entry keeps its row.
    private void FillTableOfContents()
    {
      m_tocGrid.BeginInit();
      m_tocGrid.Columns.Add( new Column( "Title", typeof( string ) ) );

      // Kept so the entries go back to the default row after each section header.
      DataRow entryTemplate = m_tocGrid.DataRowTemplate;

      foreach( Section section in m_sections )
      {
        // Header rows get no SubSection, so selecting one finds nothing and shows no demo.
        m_tocGrid.DataRowTemplate = new TOCHeaderRow();
        DataRow headerRow = m_tocGrid.DataRows.AddNew();
        headerRow.Cells[ "Title" ].Value = section.Title;
        headerRow.EndEdit();

        m_tocGrid.DataRowTemplate = entryTemplate;

        foreach( SubSection subSection in section.SubSections )
        {
          DataRow row = m_tocGrid.DataRows.AddNew();
          row.Cells[ "Title" ].Value = subSection.Title;
          row.EndEdit();
          subSection.DataRow = row;
        }
      }

      m_tocGrid.EndInit();
      // Subscribed only once the table is filled, so only later changes of the current row show
      // demos.
      m_tocGrid.CurrentRowChanged += new EventHandler( this.tocGrid_CurrentRowChanged );
    }

    private void tocGrid_CurrentRowChanged( object sender, EventArgs e )
    {
      SubSection subSection = this.FindSubSection( m_tocGrid.CurrentRow as DataRow );

      if( subSection != null )
        this.ShowDemo( subSection );
    }

    // Hovering or the arrow keys only highlight a thumbnail; a click or Enter runs its demo.
    private void welcomeListView_Click( object sender, EventArgs e )
    {
      if( m_welcomeListView.MouseOverItem != null )
        this.ShowWelcomeItem();
    }

    private void welcomeListView_KeyDown( object sender, KeyEventArgs e )
    {
      if( e.KeyData == Keys.Enter )
        this.ShowWelcomeItem();
    }

    private void ShowWelcomeItem()
    {
      SubSection subSection = m_welcomeListView.CurrentItem;

      // Selecting the row goes through tocGrid_CurrentRowChanged, which keeps the table of
      // contents in step. A null item shows the welcome page.
      if( subSection != null && subSection.DataRow != null )
        m_tocGrid.CurrentRow = subSection.DataRow;
      else
        this.ShowDemo( subSection );
    }

    private SubSection FindSubSection( DataRow row )
    {
      if( row == null )
        return null;

      foreach( Section section in m_sections )
      {
        foreach( SubSection subSection in section.SubSections )
        {
          if( subSection.DataRow == row )
            return subSection;
        }
      }

      return null;
    }

    #region Sections

    // The demos: assembly (program) name, title and description; each is started through
    // Xceed.Grid.Samples.DemoStarter.GetDemoControl.
    private static readonly string[][] SectionsData = new string[][]
    {
      new string[] { "Basics",
        "SolidFoundation", "Solid foundation", "Shows and hides each part of the grid and switches between its UI styles.",
        "DataBinding", "Data binding", "Binds the grid to an array, a jagged array, a collection, a binding list and a data table.",
        "UnboundMode", "Unbound mode", "Adds and removes typed columns and rows without any data source.",
        "MasterDetail", "Master/detail", "Synchronized and independent detail grids, and a file-system tree." },
      new string[] { "Editing",
        "RichCellEditors", "Rich cell editors", "One row per kind of editor the cells can use.",
        "DynamicEditorDisplay", "Dynamic editor display", "When the cell editors are shown, and single-click editing.",
        "Validation", "Validation", "Validation criteria per column, checked manually or when leaving a cell.",
        "ErrorDisplay", "Error display", "How invalid cells and rows are shown: colours, tooltips, icons, blinking." },
      new string[] { "Appearance and extensibility",
        "CustomUI", "Custom painting", "Cells, headers, group rows and row selectors that paint themselves.",
        "GridRegions", "Grid regions", "Highlights and describes the region of the grid under the mouse.",
        "Extensibility", "Extensibility", "A filter row built on the grid's own row and cell classes." },
      new string[] { "Printing and reporting",
        "StandardPrinting", "Standard printing", "Print, preview and export the grid.",
        "GridReporting", "Reporting", "Reports with style sheets, from the end-user dialog or from code." },
      new string[] { "Having fun",
        "Arkanoid", "Arkanoid", "A game whose blocks, ball and paddle are grid rows and cells." }
    };

    private static Section[] CreateSections()
    {
      Section[] sections = new Section[ SectionsData.Length ];

      for( int i = 0; i < SectionsData.Length; i++ )
      {
        string[] data = SectionsData[ i ];
        Section section = new Section();
        section.ID = "Section" + i;
        section.Title = data[ 0 ];

        // Each section is its title followed by triples. Basics has 13 strings, so j takes 1, 4, 7
        // and 10 and yields four entries; an incomplete trailing triple is skipped.
        for( int j = 1; j + 2 < data.Length; j += 3 )
        {
          SubSection subSection = new SubSection();
          // The program name doubles as the entry ID and as the thumbnail resource name.
          subSection.ID = data[ j ];
          subSection.Assembly = data[ j ];
          subSection.Title = data[ j + 1 ];
          subSection.Description = data[ j + 2 ];
          subSection.ToolTip = data[ j + 2 ];
          subSection.TypeName = "Xceed.Grid.Samples.DemoStarter";
          subSection.MethodName = "GetDemoControl";
          subSection.Thumbnail = DemoExplorer.LoadThumbnail( data[ j ] );
          section.SubSections.Add( subSection );
        }

        sections[ i ] = section;
      }

      return sections;
    }

    private static Bitmap LoadThumbnail( string name )
    {
      using( Stream stream = typeof( DemoExplorer ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.Thumbnails." + name + ".png" ) )
      {
        // A missing resource leaves the entry without a thumbnail.
        if( stream == null )
          return null;

        // The scaled copy no longer depends on the stream, which a Bitmap read from a stream needs
        // kept open, so both can be disposed.
        using( Bitmap bitmap = new Bitmap( stream ) )
          return new Bitmap( bitmap, WelcomeListView.ThumbnailSize );
      }
    }

    #endregion

    private DataSet m_northWindDataSet;
    private Section[] m_sections;
    private SubSection m_currentSubSection;
    private RoundedPanel m_tocPanel;
    private TOCGridControl m_tocGrid;
    private Panel m_headerPanel;
    private Label m_titleLabel;
    private Label m_descriptionLabel;
    private Panel m_playArea;
    private WelcomeListView m_welcomeListView;
  }
}
