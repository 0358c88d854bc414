/*
 * Supplies fixed strings for the sample: the window title, the full name of the snippet class, and
 * starter code for new snippets in C# and VB. Both templates declare the namespace
 * Xceed.FileSystem.Samples.SnippetExplorer and a class Snippet with an empty Example method and a
 * constructor that keeps a MainForm, so SnippetNamespace is that namespace plus the class name.
 */
using System.IO;

namespace Xceed.Samples.SnippetExplorer
{
  /// <summary>
  /// Abstract with only static members, so it is never instantiated.
  /// </summary>
  abstract internal class Global
  {
    public static string Title
    {
      get
      {
        return "FileSystem Snippet Explorer";
      }
    }

    public static string SnippetNamespace
    {
      get
      {
        return "Xceed.FileSystem.Samples.SnippetExplorer.Snippet";
      }
    }

    /// <summary>
    /// Builds a new string on every read, one line per WriteLine with the environment's line
    /// ending. CodeTreeNode's constructor uses it as a new node's C# code.
    /// </summary>
    static public string DefaultCSharpCode
    {
      get
      {
        using( StringWriter writer = new StringWriter() )
        {
          writer.WriteLine( @"using System;" );
          writer.WriteLine( @"using System.IO;" );
          writer.WriteLine( @"using System.Windows.Forms;" );
          writer.WriteLine( @"using Xceed.Compression;" );
          writer.WriteLine( @"using Xceed.FileSystem;" );
          writer.WriteLine( @"using Xceed.Zip;" );
          writer.WriteLine( @"using Xceed.Ftp;" );
          writer.WriteLine( @"using Xceed.Tar;" );
          writer.WriteLine( @"using Xceed.GZip;" );
          writer.WriteLine( @"using Xceed.Synchronization;" );
          writer.WriteLine( @"" );
          writer.WriteLine( @"namespace Xceed.FileSystem.Samples.SnippetExplorer " );
          writer.WriteLine( @"{" );
          writer.WriteLine( @"  public class Snippet" );
          writer.WriteLine( @"  {" );
          writer.WriteLine( @"    public void Example()" );
          writer.WriteLine( @"    {" );
          writer.WriteLine( @"      // Do your own coding here!" );
          writer.WriteLine( @"    }" );
          writer.WriteLine( @"" );
          writer.WriteLine( @"    public Snippet( Xceed.Samples.SnippetExplorer.MainForm resultsForm )" );
          writer.WriteLine( @"    {" );
          writer.WriteLine( @"      m_resultsForm = resultsForm;" );
          writer.WriteLine( @"    }" );
          writer.WriteLine( @"    " );
          writer.WriteLine( @"    private Xceed.Samples.SnippetExplorer.MainForm m_resultsForm = null;" );
          writer.WriteLine( @"  }" );
          writer.WriteLine( @"}" );

          return writer.ToString();
        }
      }
    }

    /// <summary>
    /// VB counterpart of DefaultCSharpCode, built the same way and used for a new node's VB code,
    /// with Sub New as the constructor and Nothing as the field's initial value.
    /// </summary>
    static public string DefaultVBCode
    {
      get
      {
        using( StringWriter writer = new StringWriter() )
        {
          writer.WriteLine( @"Imports System" );
          writer.WriteLine( @"Imports System.IO" );
          writer.WriteLine( @"Imports System.Windows.Forms" );
          writer.WriteLine( @"Imports Xceed.Compression" );
          writer.WriteLine( @"Imports Xceed.FileSystem" );
          writer.WriteLine( @"Imports Xceed.Zip" );
          writer.WriteLine( @"Imports Xceed.Ftp" );
          writer.WriteLine( @"Imports Xceed.Tar" );
          writer.WriteLine( @"Imports Xceed.GZip" );
          writer.WriteLine( @"Imports Xceed.Synchronization" );
          writer.WriteLine( @"" );
          writer.WriteLine( @"Namespace Xceed.FileSystem.Samples.SnippetExplorer" );
          writer.WriteLine( @"  Public Class Snippet" );
          writer.WriteLine( @"    Public Sub Example()" );
          writer.WriteLine( @"      ' Do your own coding here!" );
          writer.WriteLine( @"    End Sub " );
          writer.WriteLine( @"    " );
          writer.WriteLine( @"    Public Sub New(resultsForm As Xceed.Samples.SnippetExplorer.MainForm)" );
          writer.WriteLine( @"      m_resultsForm = resultsForm" );
          writer.WriteLine( @"    End Sub" );
          writer.WriteLine( @"    " );
          writer.WriteLine( @"    Private m_resultsForm As Xceed.Samples.SnippetExplorer.MainForm = Nothing" );
          writer.WriteLine( @"  End Class" );
          writer.WriteLine( @"End Namespace" );

          return writer.ToString();
        }
      }
    }
  }
}
