/*
 * Holds a snippet tree node's label, description and C# and VB code, and saves or loads the whole
 * tree as XML through proxy objects. CodeTreeNode picks its icon from whether any code is present,
 * searches its fields in turn with a position kept between calls, and moves one language's code
 * into a shared RichTextBox and back. ActivateCode and DeactivateCode must alternate, and
 * BackupCode and RestoreCode refuse to run while a node is activated. CodeTreeNodeProxy wraps a
 * node for XmlSerializer, GetProxy builds a proxy tree from the nodes, and AddToTreeView numbers
 * the labels while putting nodes back into a TreeView.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Xml.Serialization;

namespace Xceed.Samples.SnippetExplorer
{
  public class CodeTreeNode : TreeNode
  {
    /// <summary>
    /// Starts with image index 0 and the default templates; the fields are set directly, so the
    /// icon logic in the code setters does not run here.
    /// </summary>
    public CodeTreeNode()
      : base( "New node", 0, 0 )
    {
      m_description = "TODO";
      m_codeCS      = Global.DefaultCSharpCode;
      m_codeVB      = Global.DefaultVBCode;
    }

    public string Description
    {
      get
      {
        return m_description;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Description", "The description value cannot be null." );

        m_description = value;
      }
    }

    /// <summary>
    /// Rejects null, then sets the icon from both code fields: image 0 when their combined length
    /// is above zero, else 2, so empty C# and empty VB give 2. CodeVB below works the same way.
    /// </summary>
    public string CodeCS
    {
      get
      {
        return m_codeCS;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "CodeCS", "The code value cannot be null." );

        m_codeCS = value;
        int imageIndex = 2;
        if( ( m_codeCS.Length + m_codeVB.Length ) > 0 )
          imageIndex = 0;
        ImageIndex = imageIndex;
        SelectedImageIndex = imageIndex;
      }
    }

    public string CodeVB
    {
      get
      {
        return m_codeVB;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "CodeVB", "The code value cannot be null." );

        m_codeVB = value;
        int imageIndex = 2;
        if( ( m_codeCS.Length + m_codeVB.Length ) > 0 )
          imageIndex = 0;
        ImageIndex = imageIndex;
        SelectedImageIndex = imageIndex;
      }
    }

    /// <summary>
    /// Looks for query in the label, description, C# code and VB code in that order, resuming from
    /// the field and index left by the last call unless reset is true. On a match it reports the
    /// field and position and sets the resume index one past it, so a match at 5 in the label
    /// leaves m_searchIndex at 6 and the next call finds the following occurrence. A field with no
    /// further match hands over to the next one at index 0, and the loop returns false once it
    /// wraps back to the label.
    /// </summary>
    public bool Search( string query, bool reset, ref SearchField fieldFound, ref int indexFound )
    {
      if( reset )
      {
        m_searchField = SearchField.Label;
        m_searchIndex = 0;
      }

      do
      {
        SearchField nextField = SearchField.Label;
        string textToSearch = null;
        RichTextBox rtfBox = null;

        switch( m_searchField )
        {
          case SearchField.Label:
            textToSearch = this.Text.ToLower();
            nextField = SearchField.Description;
            break;

          case SearchField.Description:
            // Text starting with "{" is treated as RTF and loaded into a throwaway RichTextBox, so
            // the index found refers to the control's plain text rather than the RTF markup.
            if( this.Description.StartsWith( "{" ) )
            {
              rtfBox = new RichTextBox();
              rtfBox.Rtf = this.Description;
            }
            else
              textToSearch = this.Description.ToLower();
            nextField = SearchField.CSharpCode;
            break;

          case SearchField.CSharpCode:
            if( this.CodeCS.StartsWith( "{" ) )
            {
              rtfBox = new RichTextBox();
              rtfBox.Rtf = this.CodeCS;
            }
            else
              textToSearch = this.CodeCS.ToLower();
            nextField = SearchField.VisualBasicCode;
            break;

          case SearchField.VisualBasicCode:
            if( this.CodeVB.StartsWith( "{" ) )
            {
              rtfBox = new RichTextBox();
              rtfBox.Rtf = this.CodeVB;
            }
            else
              textToSearch = this.CodeVB.ToLower();
            nextField = SearchField.Label;
            break;
        }

        int foundIndex = -1;
        if( rtfBox == null )
        {
          foundIndex = textToSearch.IndexOf( query, m_searchIndex );
        }
        else
        {
          foundIndex = rtfBox.Find( query, m_searchIndex, RichTextBoxFinds.NoHighlight );

          //If the NoHighlight option is NOT given here, then calling Find() may modify the
          //selection on the target RichTextBox
        }

        if( foundIndex == -1 )
        {
          m_searchField = nextField;
          m_searchIndex = 0;
        }
        else
        {
          fieldFound = m_searchField;
          indexFound = foundIndex;
          m_searchIndex = foundIndex + 1;
          return true;
        }

      } while( m_searchField != SearchField.Label );

      return false;
    }

    /// <summary>
    /// Refused while activated, because the live code is then in the RichTextBox rather than in the
    /// fields.
    /// </summary>
    public void BackupCode()
    {
      if( m_activated )
        throw new ApplicationException( "This node is activated. You must deactivate it first." );

      m_originalCS = m_codeCS;
      m_originalVB = m_codeVB;
    }

    public void RestoreCode()
    {
      if( m_activated )
        throw new ApplicationException( "This node is activated. You must deactivate it first." );

      // Goes through the property setters, so the icon is recomputed for the restored code.
      this.CodeCS = m_originalCS;
      this.CodeVB = m_originalVB;
    }

    /// <summary>
    /// Marks the node activated until DeactivateCode is called with the same box. The box is hidden
    /// while its content is replaced and shown again only if the result has any text.
    /// </summary>
    public void ActivateCode( RichTextBox rtfBox, Language language )
    {
      if( m_activated )
        throw new ApplicationException( "This node is already activated. You must deactivate it first." );

      m_activated = true;

      //Put the code in the Rich Text Box
      string codeToTransfer;

      if( language == Language.CSharp )
        codeToTransfer = this.CodeCS;
      else
        codeToTransfer = this.CodeVB;

      rtfBox.Visible = false;
      rtfBox.ReadOnly = false;
      rtfBox.ResetText();

      m_activeLanguage = language;

      // Content beginning with "{" is loaded as RTF; anything else, such as the default templates,
      // is loaded as plain text.
      if( codeToTransfer.StartsWith( "{" ) )
        rtfBox.Rtf = codeToTransfer;
      else
        rtfBox.Text = codeToTransfer;

      rtfBox.Visible = ( rtfBox.Text.Length > 0 );
    }

    /// <summary>
    /// Copies the edited text back into the code field of the language chosen at activation. While
    /// the box is visible, it first records the character index at the control's top-left point and
    /// the caret position; afterwards the box's visibility is restored.
    /// </summary>
    public void DeactivateCode( RichTextBox rtfBox )
    {
      if( m_activated == false )
        throw new ApplicationException( "This node is not activated yet." );

      bool isVisible = rtfBox.Visible;
      if( isVisible )
      {
        m_topPosition = rtfBox.GetCharIndexFromPosition( new Point( 1, 1 ) );
        m_currentPosition = rtfBox.SelectionStart;
      }
      else
      {
        m_topPosition = 0;
        m_currentPosition = 0;
      }

      rtfBox.Visible = false;

      if( m_activeLanguage == Language.CSharp )
      {
        // An empty editor is stored as an empty string, otherwise as RTF, so the next activation
        // or search treats it as RTF. The field is written directly, so the icon is not recomputed
        // here.
        if( rtfBox.Text.Length == 0 )
          this.m_codeCS = string.Empty;
        else
          this.m_codeCS = rtfBox.Rtf;
      }
      else
      {
        if( rtfBox.Text.Length == 0 )
          this.m_codeVB = string.Empty;
        else
          this.m_codeVB = rtfBox.Rtf;
      }

      m_activated = false;
      rtfBox.Visible = isVisible;
    }

    /// <summary>
    /// Recursively builds one proxy per child in the same order, casting each child to
    /// CodeTreeNode.
    /// </summary>
    public CodeTreeNodeProxy GetProxy()
    {
      CodeTreeNodeProxy proxy = new CodeTreeNodeProxy( this );

      foreach( CodeTreeNode node in this.Nodes )
      {
        proxy.ChildNodes.Add( node.GetProxy() );
      }

      return proxy;
    }

    public void OnExpanding()
    {
      ImageIndex = 2;
      SelectedImageIndex = 2;
    }

    public void OnCollapsing()
    {
      ImageIndex = 3;
      SelectedImageIndex = 3;
    }

    private bool m_activated = false;
    private Language m_activeLanguage;
    private SearchField m_searchField;
    private int m_searchIndex;
    private int m_topPosition;
    private int m_currentPosition;
    private string m_description = string.Empty;
    private string m_codeCS = string.Empty;
    private string m_codeVB = string.Empty;
    private string m_originalCS = string.Empty;
    private string m_originalVB = string.Empty;
  }

  /// <summary>
  /// Serialization root: each RootNodes entry is written as a CodeTreeNodeProxy element, and
  /// XmlSerializer fills the get-only list through its getter when loading.
  /// </summary>
  [XmlRoot( "NodeGroup" )]
  public class CodeTreeNodeGroupProxy
  {
    public CodeTreeNodeGroupProxy()
    {
    }

    [XmlElement( Type = typeof( CodeTreeNodeProxy ) )]
    public ArrayList RootNodes
    {
      get
      {
        return m_childs;
      }
    }

    private ArrayList m_childs = new ArrayList();
  }

  public class CodeTreeNodeProxy
  {
    /// <summary>
    /// Used by XmlSerializer when loading; the new node's default texts are then replaced through
    /// the Label, Description and code setters.
    /// </summary>
    public CodeTreeNodeProxy()
    {
      m_treeNode = new CodeTreeNode();
    }

    public CodeTreeNodeProxy( CodeTreeNode treeNode )
    {
      m_treeNode = treeNode;
    }

    /// <summary>
    /// For example "1.2. Zip files" is saved as "Zip files".
    /// </summary>
    public string Label
    {
      get
      {
        // Saved without the number prefix AddToTreeView puts in front, which loading adds again.
        return System.Text.RegularExpressions.Regex.Replace( m_treeNode.Text, @"^(\d+\.)+ ", string.Empty );
      }
      set
      {
        m_treeNode.Text = value;
      }
    }

    public string Description
    {
      get
      {
        return m_treeNode.Description;
      }
      set
      {
        m_treeNode.Description = value;
      }
    }

    public string CodeCS
    {
      get
      {
        return m_treeNode.CodeCS;
      }
      set
      {
        m_treeNode.CodeCS = value;
      }
    }

    public string CodeVB
    {
      get
      {
        return m_treeNode.CodeVB;
      }
      set
      {
        m_treeNode.CodeVB = value;
      }
    }

    [XmlElement( Type = typeof( CodeTreeNodeProxy ) )]
    public ArrayList ChildNodes
    {
      get
      {
        return m_childs;
      }
    }

    [XmlIgnore]
    public CodeTreeNode TreeNode
    {
      get
      {
        return m_treeNode;
      }
    }

    /// <summary>
    /// For example prefix "1." and index 2 put "1.2. " in front of the label, and this node's first
    /// child gets "1.2.1. ". Nodes with any code get a Verdana font, and BackupCode runs once the
    /// node is in the tree, so RestoreCode returns to the loaded code.
    /// </summary>
    public void AddToTreeView( TreeNodeCollection collection, string prefix, int index )
    {
      string myPrefix = prefix + index.ToString() + ".";
      this.TreeNode.Text = myPrefix + " " + this.TreeNode.Text;

      if( ( this.CodeCS.Length + this.CodeVB.Length ) > 0 )
        this.TreeNode.NodeFont = new Font( "verdana", 8.25F );

      collection.Add( this.TreeNode );
      this.TreeNode.BackupCode();

      index = 1;
      foreach( CodeTreeNodeProxy child in this.ChildNodes )
        child.AddToTreeView( this.TreeNode.Nodes, myPrefix, index++ );
    }

    static readonly private Color[] AlternatingBackColors =
{
 Color.FromArgb( 0xEE, 0xF1, 0xFD ),
 Color.FromArgb( 0xFF, 0xF5, 0xEB )
};

    static readonly private Color[] AlternatingFirstBackColors =
{
 Color.FromArgb( 0xD5, 0xDC, 0xF7 ),
 Color.FromArgb( 0xFD, 0xE2, 0xA7 )
};

    private CodeTreeNode m_treeNode;
    private ArrayList m_childs = new ArrayList();
  }
}
