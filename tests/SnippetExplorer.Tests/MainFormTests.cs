using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xceed.Samples.SnippetExplorer;
using Xunit;

namespace SnippetExplorer.Tests
{
  public class MainFormTests
  {
    [Fact]
    public void OpensWithTheShippedSnippetTreeOrADefaultNode()
    {
      using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
      {
        // The number prefixes come from the form, not from the file. The first node is selected
        // and shown.
        Assert.Equal( new[] { "1. Getting started", "2. FileSystem", "2.1. Copy files", "3. Zip", "3.1. Zip a folder", "4. Tar", "4.1. Extract a tar" },
                      FormHelper.Labels( form.m_treeView.Nodes ) );
        Assert.Same( form.m_treeView.Nodes[ 0 ], form.m_treeView.SelectedNode );
        Assert.Contains( "Console.WriteLine( \"Hello from \" + m_resultsForm.Text );", form.m_codeBox.Text );
        Assert.StartsWith( "Writes to the results list", form.m_descriptionBox.Text );
        Assert.Equal( "FileSystem Snippet Explorer - Snippets.xml", form.Text );
      }

      // With no file, the tree holds one node with the template code. Changing Language rewrites
      // that template in Visual Basic.
      using( MainForm form = FormHelper.Open( null ) )
      {
        Assert.Equal( new[] { "New node" }, FormHelper.Labels( form.m_treeView.Nodes ) );
        Assert.Contains( "public Snippet( Xceed.Samples.SnippetExplorer.MainForm resultsForm )", form.m_codeBox.Text );

        form.Language = Language.VisualBasic;
        Assert.Contains( "Public Sub New(resultsForm As Xceed.Samples.SnippetExplorer.MainForm)", form.m_codeBox.Text );
      }
    }

    [Fact]
    public void RunPrintsWhatTheSnippetWritesToTheResultsList()
    {
      using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
      {
        // Kept so the test can check that RunSnippet puts back the Console.Out it redirected.
        TextWriter console = Console.Out;
        form.RunSnippet();

        Assert.Equal( new[] { "Hello from FileSystem Snippet Explorer - Snippets.xml" }, FormHelper.Results( form ) );
        Assert.Same( console, Console.Out );
      }
    }

    [Fact]
    public void CompileErrorsAndTheMissingVisualBasicCompilerAreShown()
    {
      using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
      {
        form.m_codeBox.Text = form.m_codeBox.Text.Replace( "m_resultsForm.Text );", "m_resultsForm.Txt )" );
        form.RunSnippet();

        List<string> results = FormHelper.Results( form );
        Assert.Contains( results, line => line.Contains( "(12,5) : error CS1002: ; expected" ) );

        form.Language = Language.VisualBasic;
        form.RunSnippet();

        // The list is cleared on each run, so the compiler failure is the only line left.
        Assert.Equal( new[] { "The compiler could not be run: Error running vbnc: Cannot find the specified file" }, FormHelper.Results( form ) );
      }
    }

    [Fact]
    public void SearchVisitsLabelDescriptionAndCodeOfEachNode()
    {
      using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
      {
        // Per node, the search looks at the label, then the description, then the C# code, then
        // the Visual Basic code, starting after the current match.
        Assert.True( form.FindNext( "a folder" ) );
        Assert.Equal( "2.1. Copy files", form.m_treeView.SelectedNode.Text );
        Assert.Equal( SearchField.Description, form.m_foundField );
        Assert.Equal( "a folder", form.m_descriptionBox.SelectedText );

        // The same query goes on from there, whatever its case: the label, then the description
        // of the next node.
        Assert.True( form.FindNext( "A Folder" ) );
        Assert.Equal( "3.1. Zip a folder", form.m_treeView.SelectedNode.Text );
        Assert.Equal( SearchField.Label, form.m_foundField );
        Assert.True( form.FindNext( "a folder" ) );
        Assert.Equal( "3.1. Zip a folder", form.m_treeView.SelectedNode.Text );
        Assert.Equal( SearchField.Description, form.m_foundField );

        Assert.True( form.FindNext( "guide.txt" ) );
        Assert.Equal( "3.1. Zip a folder", form.m_treeView.SelectedNode.Text );
        Assert.Equal( SearchField.CSharpCode, form.m_foundField );
        Assert.Equal( "guide.txt", form.m_codeBox.SelectedText );

        // The search goes on in the next nodes and wraps around to the first one.
        Assert.True( form.FindNext( "guide.txt" ) );
        // The search skips nodes whose code does not contain the text.
        Assert.Equal( "4.1. Extract a tar", form.m_treeView.SelectedNode.Text );
        Assert.True( form.FindNext( "guide.txt" ) );
        Assert.Equal( "2.1. Copy files", form.m_treeView.SelectedNode.Text );

        // Visual Basic code: the editor switches language.
        Assert.True( form.FindNext( "End Namespace" ) );
        Assert.Equal( SearchField.VisualBasicCode, form.m_foundField );
        Assert.Equal( Language.VisualBasic, form.Language );
        Assert.Equal( "End Namespace", form.m_codeBox.SelectedText );

        // When nothing matches anywhere, FindNext returns false.
        Assert.False( form.FindNext( "no such text anywhere" ) );
      }
    }

    [Fact]
    public void AddedRenamedAndDeletedNodesAreSavedAndLoaded()
    {
      using( TempDir dir = new TempDir() )
      {
        string fileName = dir.Combine( "mine.xml" );

        using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
        {
          form.m_treeView.SelectedNode = FormHelper.Find( form, "FileSystem" );
          // AddNode( true ) gives a child of the selected node, which comes back as 2.2 on reload.
          CodeTreeNode added = form.AddNode( true );
          added.Text = "My snippet";
          form.m_codeBox.Text = form.m_codeBox.Text.Replace( "// Do your own coding here!", "Console.WriteLine( 42 );" );
          form.m_descriptionBox.Text = "Mine.";

          form.m_treeView.SelectedNode = FormHelper.Find( form, "Tar" );
          // Deleting "Tar" also removes its child "4.1. Extract a tar".
          form.DeleteSelectedNode();

          form.SaveTree( fileName );
        }

        // Twice: the labels keep one number prefix.
        for( int i = 0; i < 2; i++ )
        {
          using( MainForm form = FormHelper.Open( fileName ) )
          {
            Assert.Equal( new[] { "1. Getting started", "2. FileSystem", "2.1. Copy files", "2.2. My snippet", "3. Zip", "3.1. Zip a folder" },
                          FormHelper.Labels( form.m_treeView.Nodes ) );

            form.m_treeView.SelectedNode = FormHelper.Find( form, "My snippet" );
            Assert.Contains( "Console.WriteLine( 42 );", form.m_codeBox.Text );
            Assert.Equal( "Mine.", form.m_descriptionBox.Text );

            form.SaveTree( fileName );
          }
        }
      }
    }
  }
}
