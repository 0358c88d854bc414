using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Samples.SnippetExplorer;
using Xunit;

namespace SnippetExplorer.Tests
{
  public class RunSnippetTests
  {
    [Fact]
    public void ANewSnippetFromTheCSharpTemplateCompilesAndRuns()
    {
      using( MainForm form = FormHelper.Open( null ) )
      {
        // Text written without a line end still shows as its own line.
        form.m_codeBox.Text = form.m_codeBox.Text.Replace( "// Do your own coding here!", "Console.WriteLine( m_resultsForm.Text ); Console.Write( \"no new line\" );" );
        form.RunSnippet();

        Assert.Equal( new[] { "FileSystem Snippet Explorer", "no new line" }, FormHelper.Results( form ) );
      }
    }

    [Fact]
    public void ConsoleInputIsTypedIntoTheResultsList()
    {
      using( MainForm form = FormHelper.Open( null ) )
      {
        form.m_codeBox.Text = form.m_codeBox.Text.Replace( "// Do your own coding here!", "string name = Console.ReadLine(); Console.WriteLine( \"Hello \" + name );" );

        // Keys typed while the snippet waits (the reader pumps the messages of the form).
        Queue<char> keys = new Queue<char>( "Ada\r" );
        Timer typing = new Timer();
        typing.Interval = 50;
        typing.Tick += delegate
        {
          if( keys.Count == 0 )
            return;

          KeyPressEventArgs press = new KeyPressEventArgs( keys.Dequeue() );
          // OnKeyPress is protected, so it is called through reflection to stand in for typing in
          // the results list.
          typeof( Control ).GetMethod( "OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( form.m_resultsList, new object[] { press } );
        };
        typing.Start();

        form.RunSnippet();
        typing.Stop();

        // The reader echoes each character it reads, the line end included.
        Assert.Equal( new[] { "Input: Ada\n", "Hello Ada" }, FormHelper.Results( form ) );
      }
    }

    [Fact]
    public void KeysTypedBeforeTheSnippetReadsAreAllRead()
    {
      using( Form form = new Form() )
      {
        ListBox list = new ListBox();
        form.Controls.Add( list );
        form.Show();

        using( ListTextReader reader = new ListTextReader( list ) )
        {
          // Two keys arrive before the snippet reads the first one.
          Press( list, 'a' );
          Press( list, 'b' );

          string read = string.Empty;
          // The reads run on another thread. If the second read waits for a further key, the
          // 3-second Join times out.
          System.Threading.Thread snippet = new System.Threading.Thread( () => { read += ( char )reader.Read(); read += ( char )reader.Read(); } );
          snippet.Start();
          bool done = snippet.Join( 3000 );
          if( !done )
          {
            // A third key releases a reader still waiting for the second.
            Press( list, 'c' );
            // Releases the reader so the test does not hang; the assertion below then fails.
            snippet.Join();
          }

          Assert.True( done, "The second key was read only after a third one." );
          Assert.Equal( "ab", read );
        }
      }
    }

    private static void Press( Control control, char key )
    {
      typeof( Control ).GetMethod( "OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic ).Invoke( control, new object[] { new KeyPressEventArgs( key ) } );
    }

    [Fact]
    public void TheShippedLibrarySnippetsRunAndPrintToTheResultsList()
    {
      List<string> results;

      using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
      {
        form.m_treeView.SelectedNode = FormHelper.Find( form, "Copy files" );
        form.RunSnippet();
        results = FormHelper.Results( form );
        Assert.Equal( 2, results.Count );
        Assert.Contains( results, line => line.StartsWith( "Copied " ) && line.EndsWith( "docs/guide.txt (8 bytes)" ) );

        // The licence holds only inside this using block.
        using( new TestLicense( "Xceed.Compression", "Xceed.Compression.CompressionLicense", 7, 2 ) )
        {
          form.m_treeView.SelectedNode = FormHelper.Find( form, "Zip a folder" );
          form.RunSnippet();
          results = FormHelper.Results( form );
        }

        Assert.Equal( new[] { "Zipped /docs/guide.txt (22 bytes)", "Zipped /readme.txt (26 bytes)" }, results.GetRange( 0, 2 ).ToArray() );
        // The third line holds the archive path after "Archive: ".
        string archive = results[ 2 ].Substring( "Archive: ".Length );
        // An external unzip checks that the archive is valid.
        Assert.Contains( "No errors detected", Run( "unzip", "-t " + archive ) );

        using( new TestLicense( "Xceed.Tar", "Xceed.Tar.TarLicense", 6, 7 ) )
        {
          form.m_treeView.SelectedNode = FormHelper.Find( form, "Extract a tar" );
          form.RunSnippet();
          results = FormHelper.Results( form );
        }

        Assert.Equal( 2, results.Count );
        Assert.Contains( results, line => line.StartsWith( "Extracted " ) && line.EndsWith( "extracted/readme.txt (8 bytes)" ) );
      }
    }

    [Fact]
    public void WithoutALicenceTheSnippetShowsTheLibrarysAnswer()
    {
      using( MainForm form = FormHelper.Open( MainForm.DefaultSnippetFile ) )
      {
        form.m_treeView.SelectedNode = FormHelper.Find( form, "Extract a tar" );
        form.RunSnippet();

        // Without a licence, the library's exception text becomes a result line instead of
        // stopping the run.
        Assert.Contains( FormHelper.Results( form ), line => line.StartsWith( "System.ComponentModel.LicenseException: " ) );
      }
    }

    private static string Run( string fileName, string arguments )
    {
      ProcessStartInfo info = new ProcessStartInfo( fileName, arguments );
      // A shell cannot be used when output is redirected. The output is read to its end before
      // WaitForExit, so a full pipe cannot block the child.
      info.UseShellExecute = false;
      info.RedirectStandardOutput = true;

      using( Process process = Process.Start( info ) )
      {
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
      }
    }
  }
}
