using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace Xceed.Samples.SnippetExplorer
{
  /// <summary>
  /// Main window: the snippet tree, the description and code of the selected node, and the results
  /// list the running snippet writes to (Console is redirected to it).
  /// </summary>
  public class MainForm : Form
  {
    [STAThread]
    public static void Main( string[] args )
    {
      Application.EnableVisualStyles();
      // The first argument picks the snippet file; a missing file starts a new tree instead.
      Application.Run( new MainForm( ( args.Length > 0 ) ? args[ 0 ] : MainForm.DefaultSnippetFile ) );
    }

    /// <summary>
    /// The snippet file shipped beside the program.
    /// </summary>
    public static string DefaultSnippetFile
    {
      get
      {
        return Path.Combine( MainForm.ProgramFolder, "Snippets.xml" );
      }
    }

    public MainForm()
      : this( null )
    {
    }

    /// <summary>
    /// Opens the given snippet file, or starts a new tree with one default node when there is none.
    /// </summary>
    public MainForm( string fileName )
    {
      this.InitializeComponent();

      // A path that does not exist gives no error, just a new tree.
      if( ( fileName != null ) && File.Exists( fileName ) )
        this.LoadTree( fileName );
      else
        this.NewTree();
    }

    #region Tree

    internal void NewTree()
    {
      this.ClearTree();
      // After NewTree the tree always holds exactly one node, which gets selected.
      m_treeView.Nodes.Add( new CodeTreeNode() );
      m_treeView.SelectedNode = m_treeView.Nodes[ 0 ];
      m_fileName = null;
      this.UpdateTitle();
    }

    internal void LoadTree( string fileName )
    {
      CodeTreeNodeGroupProxy group;

      // Deserialized before ClearTree, so a file that fails to load leaves the current tree
      // untouched.
      using( StreamReader reader = new StreamReader( fileName ) )
        group = ( CodeTreeNodeGroupProxy )new XmlSerializer( typeof( CodeTreeNodeGroupProxy ) ).Deserialize( reader );

      this.ClearTree();
      m_treeView.BeginUpdate();

      int index = 1;
      foreach( CodeTreeNodeProxy proxy in group.RootNodes )
        proxy.AddToTreeView( m_treeView.Nodes, string.Empty, index++ );

      m_treeView.EndUpdate();

      if( m_treeView.Nodes.Count > 0 )
        m_treeView.SelectedNode = m_treeView.Nodes[ 0 ];

      m_fileName = fileName;
      this.UpdateTitle();
    }

    internal void SaveTree( string fileName )
    {
      // Writes the editors into the active node first, so unsaved edits reach the proxies.
      this.FlushEditor();

      CodeTreeNodeGroupProxy group = new CodeTreeNodeGroupProxy();

      foreach( CodeTreeNode node in m_treeView.Nodes )
        group.RootNodes.Add( node.GetProxy() );

      using( StreamWriter writer = new StreamWriter( fileName ) )
        new XmlSerializer( typeof( CodeTreeNodeGroupProxy ) ).Serialize( writer, group );

      m_fileName = fileName;
      this.UpdateTitle();
    }

    /// <summary>
    /// Adds a default node after the selected one, or under it as its last child.
    /// </summary>
    internal CodeTreeNode AddNode( bool asChild )
    {
      CodeTreeNode node = new CodeTreeNode();
      TreeNode selected = m_treeView.SelectedNode;

      if( selected == null )
        m_treeView.Nodes.Add( node );
      else if( asChild )
      {
        selected.Nodes.Add( node );
        selected.Expand();
      }
      else
      {
        // A top-level node has no Parent, so its siblings are the tree's roots.
        TreeNodeCollection siblings = ( selected.Parent == null ) ? m_treeView.Nodes : selected.Parent.Nodes;
        // Index + 1 places the new node right after the selected one.
        siblings.Insert( selected.Index + 1, node );
      }

      m_treeView.SelectedNode = node;
      return node;
    }

    internal void DeleteSelectedNode()
    {
      TreeNode selected = m_treeView.SelectedNode;

      if( selected == null )
        return;

      // The removed node is deactivated first, so its edits are taken and m_activeNode never
      // points at a node outside the tree.
      this.ActivateNode( null );
      selected.Remove();
      // The cast gives null when nothing is left selected, which empties the editors.
      this.ActivateNode( m_treeView.SelectedNode as CodeTreeNode );
    }

    private void ClearTree()
    {
      // Editors are emptied and the active node dropped before its nodes vanish.
      this.ActivateNode( null );
      m_treeView.Nodes.Clear();
    }

    /// <summary>
    /// Shows the node's description and its code in the current language; the previous node gets
    /// back what was edited.
    /// </summary>
    private void ActivateNode( CodeTreeNode node )
    {
      // Re-activating the shown node does nothing; FlushEditor and Language go through null to
      // force a write-back and reload.
      if( node == m_activeNode )
        return;

      if( m_activeNode != null )
      {
        m_activeNode.DeactivateCode( m_codeBox );
        // The format follows the node's old description: RTF stays RTF, plain text stays plain.
        m_activeNode.Description = m_activeNode.Description.StartsWith( "{" ) ? m_descriptionBox.Rtf : m_descriptionBox.Text;
        m_activeNode = null;
      }

      if( node == null )
      {
        m_codeBox.ResetText();
        m_descriptionBox.ResetText();
        return;
      }

      node.ActivateCode( m_codeBox, m_language );

      // RTF documents begin with "{", so such a description is loaded as RTF.
      if( node.Description.StartsWith( "{" ) )
        m_descriptionBox.Rtf = node.Description;
      else
        m_descriptionBox.Text = node.Description;

      m_activeNode = node;
    }

    /// <summary>
    /// Writes the editors back into the active node, which stays shown.
    /// </summary>
    private void FlushEditor()
    {
      CodeTreeNode node = m_activeNode;

      // A direct ActivateNode(node) would return at once; going through null writes back, then
      // reloads.
      this.ActivateNode( null );
      this.ActivateNode( node );
    }

    internal Language Language
    {
      get
      {
        return m_language;
      }
      set
      {
        // The code is stored under the old language before m_language changes, then reloaded in
        // the new one.
        CodeTreeNode node = m_activeNode;

        this.ActivateNode( null );
        m_language = value;
        // This may re-enter the setter through SelectedIndexChanged; the nested call finds no
        // active node and only sets the same language.
        m_languageBox.SelectedIndex = ( int )value;
        this.ActivateNode( node );
      }
    }

    #endregion

    #region Search

    /// <summary>
    /// Finds the next match of the query (case-insensitive) in the label, description or code of
    /// the nodes, from the selected node on, and shows it.
    /// </summary>
    internal bool FindNext( string query )
    {
      // An empty query finds nothing and leaves m_lastQuery as it was.
      if( query.Length == 0 )
        return false;

      // CodeTreeNode.Search lowers only the searched text.
      query = query.ToLower();

      // Only a repeated query passes false to Search, and only for the selected node on the first
      // pass.
      bool continueInSelected = ( query == m_lastQuery );
      m_lastQuery = query;

      // Flushed so the search sees text typed but not yet written back.
      this.FlushEditor();

      ArrayList nodes = new ArrayList();
      MainForm.CollectNodes( m_treeView.Nodes, nodes );

      // IndexOf gives -1 when nothing is selected; the search then starts at the first node.
      int start = Math.Max( 0, nodes.IndexOf( m_treeView.SelectedNode ) );

      // The selected node is visited twice: with 3 nodes and start 1 the order is 1, 2, 0, 1. The
      // last visit searches it in full.
      for( int i = 0; i <= nodes.Count; i++ )
      {
        CodeTreeNode node = ( CodeTreeNode )nodes[ ( start + i ) % nodes.Count ];
        SearchField field = SearchField.Label;
        int index = 0;

        if( node.Search( query, !continueInSelected || ( i > 0 ), ref field, ref index ) )
        {
          this.ShowMatch( node, field, index, query.Length );
          return true;
        }
      }

      // Cleared after a miss, so the next try searches the selected node from scratch.
      m_lastQuery = null;
      return false;
    }

    private void ShowMatch( CodeTreeNode node, SearchField field, int index, int length )
    {
      m_treeView.SelectedNode = node;
      // Returns at once if the selection already activated the node.
      this.ActivateNode( node );

      switch( field )
      {
        case SearchField.Description:
          m_descriptionBox.Select( index, length );
          break;

        case SearchField.CSharpCode:
        case SearchField.VisualBasicCode:
          // The language is switched before selecting, so index refers to that language's text in
          // the box.
          Language language = ( field == SearchField.CSharpCode ) ? Language.CSharp : Language.VisualBasic;

          if( language != m_language )
            this.Language = language;

          m_codeBox.Select( index, length );
          m_codeBox.ScrollToCaret();
          break;
      }

      m_foundField = field;
    }

    private static void CollectNodes( TreeNodeCollection collection, ArrayList nodes )
    {
      foreach( TreeNode node in collection )
      {
        nodes.Add( node );
        MainForm.CollectNodes( node.Nodes, nodes );
      }
    }

    #endregion

    #region Run

    /// <summary>
    /// Compiles the code in the editor with CodeDom against the assemblies the templates import,
    /// creates Snippet(this) and calls its Example(), with Console redirected to the results list.
    /// </summary>
    internal void RunSnippet()
    {
      if( m_activeNode == null )
        return;

      m_resultsList.Items.Clear();

      CompilerResults results;

      try
      {
        using( CodeDomProvider provider = ( m_language == Language.CSharp ) ? ( CodeDomProvider )new CSharpCodeProvider() : new VBCodeProvider() )
        {
          CompilerParameters parameters = new CompilerParameters();
          parameters.GenerateInMemory = true;
          // This program is referenced so the compiled Snippet can take the MainForm passed to its
          // constructor.
          parameters.ReferencedAssemblies.AddRange( new string[] { "System.dll", "System.Drawing.dll", "System.Windows.Forms.dll", "System.Xml.dll", MainForm.ProgramFile } );

          foreach( string name in MainForm.ImportedAssemblies )
          {
            string path = Path.Combine( MainForm.ProgramFolder, name + ".dll" );

            // Assemblies absent beside the program are skipped; snippets that use them then fail
            // as compile errors.
            if( File.Exists( path ) )
              parameters.ReferencedAssemblies.Add( path );
          }

          results = provider.CompileAssemblyFromSource( parameters, m_codeBox.Text );
        }
      }
      catch( Exception exception )
      {
        // No Visual Basic compiler on this system, for one.
        this.AddResult( "The compiler could not be run: " + exception.Message );
        return;
      }

      if( results.Errors.HasErrors )
      {
        foreach( CompilerError error in results.Errors )
          this.AddResult( error.ToString() );

        return;
      }

      // Kept so the finally below can restore the console even when the snippet throws.
      TextWriter oldOut = Console.Out;
      TextReader oldIn = Console.In;

      using( ListTextWriter writer = new ListTextWriter( m_resultsList ) )
      using( ListTextReader reader = new ListTextReader( m_resultsList ) )
      {
        Console.SetOut( writer );
        Console.SetIn( reader );

        try
        {
          // true makes a missing Snippet type throw, which is caught and printed below.
          Type snippetType = results.CompiledAssembly.GetType( Global.SnippetNamespace, true );
          object snippet = Activator.CreateInstance( snippetType, new object[] { this } );

          snippetType.GetMethod( "Example" ).Invoke( snippet, null );
        }
        catch( Exception exception )
        {
          // Invoke wraps what Example throws in TargetInvocationException; the inner exception is
          // the one shown.
          Exception shown = ( exception is TargetInvocationException ) ? exception.InnerException : exception;
          Console.WriteLine( shown.GetType().FullName + ": " + shown.Message );
        }
        finally
        {
          // Flushed before restoring so buffered output still reaches the list.
          writer.Flush();
          Console.SetOut( oldOut );
          Console.SetIn( oldIn );
        }
      }
    }

    private void AddResult( string text )
    {
      // "\r" is dropped first, so CRLF and LF text both give one list line per line.
      foreach( string line in text.Replace( "\r", string.Empty ).Split( '\n' ) )
        m_resultsList.Items.Add( line );
    }

    private static readonly string[] ImportedAssemblies = new string[]
    {
      "Xceed.Compression", "Xceed.Compression.Formats", "Xceed.FileSystem", "Xceed.Zip", "Xceed.Ftp",
      "Xceed.Tar", "Xceed.GZip", "Xceed.Synchronization"
    };

    /// <summary>
    /// Where the program was started from (a shadow copy, as made by test runners, holds it alone).
    /// </summary>
    private static string ProgramFile
    {
      get
      {
        // CodeBase is a URI; LocalPath turns it into a file path.
        return new Uri( typeof( MainForm ).Assembly.CodeBase ).LocalPath;
      }
    }

    private static string ProgramFolder
    {
      get
      {
        return Path.GetDirectoryName( MainForm.ProgramFile );
      }
    }

    #endregion

    #region Window

    private void InitializeComponent()
    {
      this.Text = Global.Title;
      this.Size = new Size( 900, 650 );

      ImageList images = new ImageList();

      // Node images 0-3 as CodeTreeNode uses them (0 code, 2 no code or expanded, 3 collapsed): blank placeholders.
      for( int i = 0; i < 4; i++ )
        images.Images.Add( new Bitmap( 16, 16 ) );

      m_treeView = new TreeView();
      m_treeView.Dock = DockStyle.Fill;
      m_treeView.HideSelection = false;
      m_treeView.LabelEdit = true;
      m_treeView.ImageList = images;
      m_treeView.BeforeSelect += delegate( object sender, TreeViewCancelEventArgs e ) { this.ActivateNode( null ); };
      m_treeView.AfterSelect += delegate( object sender, TreeViewEventArgs e ) { this.ActivateNode( e.Node as CodeTreeNode ); };
      m_treeView.BeforeExpand += delegate( object sender, TreeViewCancelEventArgs e ) { ( ( CodeTreeNode )e.Node ).OnExpanding(); };
      m_treeView.BeforeCollapse += delegate( object sender, TreeViewCancelEventArgs e ) { ( ( CodeTreeNode )e.Node ).OnCollapsing(); };
      m_treeView.AfterLabelEdit += delegate( object sender, NodeLabelEditEventArgs e )
      {
        if( ( e.Label != null ) && ( e.Label.Trim().Length == 0 ) )
          e.CancelEdit = true;
      };

      // The search box heads the tree (a text box hosted in the tool strip gets no width on Mono).
      m_searchBox = new TextBox();
      m_searchBox.Dock = DockStyle.Top;
      m_searchBox.KeyDown += delegate( object sender, KeyEventArgs e )
      {
        if( e.KeyCode == Keys.Enter )
          this.OnFindNext();
      };

      m_descriptionBox = new RichTextBox();
      m_descriptionBox.Dock = DockStyle.Fill;

      m_codeBox = new RichTextBox();
      m_codeBox.Dock = DockStyle.Fill;
      m_codeBox.Font = new Font( FontFamily.GenericMonospace, 9f );
      m_codeBox.WordWrap = false;
      m_codeBox.AcceptsTab = true;

      m_resultsList = new ListBox();
      m_resultsList.Dock = DockStyle.Fill;
      m_resultsList.IntegralHeight = false;
      m_resultsList.HorizontalScrollbar = true;

      SplitContainer codeAndResults = new SplitContainer();
      codeAndResults.Dock = DockStyle.Fill;
      codeAndResults.Orientation = Orientation.Horizontal;
      codeAndResults.Panel1.Controls.Add( m_codeBox );
      codeAndResults.Panel2.Controls.Add( m_resultsList );

      SplitContainer right = new SplitContainer();
      right.Dock = DockStyle.Fill;
      right.Orientation = Orientation.Horizontal;
      right.Panel1.Controls.Add( m_descriptionBox );
      right.Panel2.Controls.Add( codeAndResults );
      right.FixedPanel = FixedPanel.Panel1;
      right.SplitterDistance = 60;

      SplitContainer main = new SplitContainer();
      main.Dock = DockStyle.Fill;
      main.Panel1.Controls.Add( m_treeView );
      main.Panel1.Controls.Add( m_searchBox );
      main.Panel2.Controls.Add( right );

      m_languageBox = new ToolStripComboBox();
      m_languageBox.DropDownStyle = ComboBoxStyle.DropDownList;
      m_languageBox.Items.AddRange( new object[] { "C#", "VB.NET" } );
      m_languageBox.SelectedIndex = 0;
      m_languageBox.SelectedIndexChanged += delegate { this.Language = ( Language )m_languageBox.SelectedIndex; };

      ToolStrip toolStrip = new ToolStrip();
      toolStrip.Items.Add( new ToolStripButton( "Run", null, delegate { this.RunSnippet(); } ) );
      toolStrip.Items.Add( new ToolStripSeparator() );
      toolStrip.Items.Add( m_languageBox );
      toolStrip.Items.Add( new ToolStripSeparator() );
      toolStrip.Items.Add( new ToolStripButton( "Find next", null, delegate { this.OnFindNext(); } ) );

      MenuStrip menu = new MenuStrip();
      menu.Items.Add( MainForm.CreateMenu( "&File",
        new ToolStripMenuItem( "&New", null, delegate { this.NewTree(); } ),
        new ToolStripMenuItem( "&Open...", null, delegate { this.OnOpen(); } ),
        new ToolStripMenuItem( "&Save", null, delegate { this.OnSave( false ); } ),
        new ToolStripMenuItem( "Save &as...", null, delegate { this.OnSave( true ); } ),
        new ToolStripMenuItem( "E&xit", null, delegate { this.Close(); } ) ) );
      menu.Items.Add( MainForm.CreateMenu( "&Snippet",
        new ToolStripMenuItem( "&Add", null, delegate { this.AddNode( false ).BeginEdit(); } ),
        new ToolStripMenuItem( "Add &child", null, delegate { this.AddNode( true ).BeginEdit(); } ),
        new ToolStripMenuItem( "&Rename", null, delegate { if( m_treeView.SelectedNode != null ) m_treeView.SelectedNode.BeginEdit(); } ),
        new ToolStripMenuItem( "&Delete", null, delegate { this.DeleteSelectedNode(); } ),
        new ToolStripMenuItem( "Re&vert code", null, delegate { this.OnRevert(); } ),
        new ToolStripMenuItem( "R&un", null, delegate { this.RunSnippet(); }, Keys.F5 ) ) );

      this.Controls.Add( main );
      this.Controls.Add( toolStrip );
      this.Controls.Add( menu );
      this.MainMenuStrip = menu;
    }

    private static ToolStripMenuItem CreateMenu( string text, params ToolStripItem[] items )
    {
      ToolStripMenuItem menu = new ToolStripMenuItem( text );
      menu.DropDownItems.AddRange( items );
      return menu;
    }

    private void OnFindNext()
    {
      if( !this.FindNext( m_searchBox.Text ) )
        MessageBox.Show( this, "\"" + m_searchBox.Text + "\" was not found.", Global.Title );
    }

    private void OnOpen()
    {
      using( OpenFileDialog dialog = new OpenFileDialog() )
      {
        dialog.Filter = MainForm.FileFilter;

        if( dialog.ShowDialog( this ) == DialogResult.OK )
          this.LoadTree( dialog.FileName );
      }
    }

    private void OnSave( bool askName )
    {
      string fileName = m_fileName;

      // Save with no file name yet falls back to asking for one.
      if( askName || ( fileName == null ) )
      {
        using( SaveFileDialog dialog = new SaveFileDialog() )
        {
          dialog.Filter = MainForm.FileFilter;

          // Cancelling leaves the tree, file name and title unchanged.
          if( dialog.ShowDialog( this ) != DialogResult.OK )
            return;

          fileName = dialog.FileName;
        }
      }

      this.SaveTree( fileName );
    }

    private void OnRevert()
    {
      CodeTreeNode node = m_activeNode;

      if( node == null )
        return;

      // Deactivated before RestoreCode, so the editor's text is not written back over the restored
      // code.
      this.ActivateNode( null );
      node.RestoreCode();
      this.ActivateNode( node );
    }

    private void UpdateTitle()
    {
      this.Text = ( m_fileName == null ) ? Global.Title : Global.Title + " - " + Path.GetFileName( m_fileName );
    }

    private const string FileFilter = "Snippet files (*.xml)|*.xml|All files (*.*)|*.*";

    #endregion

    /// <summary>
    /// Internal so the SnippetExplorer.Tests assembly can reach these controls.
    /// </summary>
    internal TreeView m_treeView;
    internal RichTextBox m_descriptionBox;
    internal RichTextBox m_codeBox;
    internal ListBox m_resultsList;
    private ToolStripComboBox m_languageBox;
    private TextBox m_searchBox;

    private CodeTreeNode m_activeNode;
    private Language m_language = Language.CSharp;
    private string m_fileName;
    private string m_lastQuery;
    /// <summary>
    /// Set by ShowMatch on every match; Label means the tree selection alone shows it.
    /// </summary>
    internal SearchField m_foundField;
  }
}
