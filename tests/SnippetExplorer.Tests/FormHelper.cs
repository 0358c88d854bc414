using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xceed.Samples.SnippetExplorer;

[assembly: Xunit.CollectionBehavior( DisableTestParallelization = true )]

namespace SnippetExplorer.Tests
{
  /// <summary>
  /// Tests run one at a time, as the assembly attribute above sets. They share the process-wide
  /// Console and open real forms whose messages are pumped with DoEvents.
  /// </summary>
  internal static class FormHelper
  {
    /// <summary>
    /// The main form, shown, on the given snippet file (null: a new tree).
    /// </summary>
    public static MainForm Open( string fileName )
    {
      MainForm form = new MainForm( fileName );
      form.Show();
      // Lets the load and selection handlers run before a test reads the controls.
      Application.DoEvents();
      return form;
    }

    public static List<string> Labels( TreeNodeCollection nodes )
    {
      List<string> labels = new List<string>();
      Collect( nodes, labels );
      return labels;
    }

    public static TreeNode Find( MainForm form, string label )
    {
      foreach( TreeNode node in All( form.m_treeView.Nodes ) )
      {
        // Matching by suffix lets a caller leave out the number prefix: "FileSystem" finds "2.
        // FileSystem". The first match in depth-first order wins.
        if( node.Text.EndsWith( label ) )
          return node;
      }

      throw new InvalidOperationException( label + " is not in the tree" );
    }

    public static List<string> Results( MainForm form )
    {
      // Pumps pending messages so that lines the snippet added are in the list.
      Application.DoEvents();
      List<string> lines = new List<string>();
      foreach( object item in form.m_resultsList.Items )
        lines.Add( item.ToString() );
      return lines;
    }

    /// <summary>
    /// Depth first, each parent before its children, which is the same order Labels uses.
    /// </summary>
    private static IEnumerable<TreeNode> All( TreeNodeCollection nodes )
    {
      foreach( TreeNode node in nodes )
      {
        yield return node;
        foreach( TreeNode child in All( node.Nodes ) )
          yield return child;
      }
    }

    private static void Collect( TreeNodeCollection nodes, List<string> labels )
    {
      foreach( TreeNode node in nodes )
      {
        labels.Add( node.Text );
        Collect( node.Nodes, labels );
      }
    }
  }

  internal sealed class TempDir : IDisposable
  {
    public TempDir()
    {
      this.Path = System.IO.Path.Combine( System.IO.Path.GetTempPath(), "snippettest-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( this.Path );
    }

    public string Path { get; private set; }

    public string Combine( string name )
    {
      return System.IO.Path.Combine( this.Path, name );
    }

    public void Dispose()
    {
      try
      {
        // Failures are ignored, so cleanup never hides the test's own outcome.
        Directory.Delete( this.Path, true );
      }
      catch
      {
      }
    }
  }
}
