extern alias LiveExplorer;

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;
using Explorer = LiveExplorer::Xceed.Grid.Samples.DemoExplorer;
using Section = LiveExplorer::Xceed.Grid.Samples.Section;
using SubSection = LiveExplorer::Xceed.Grid.Samples.SubSection;

namespace Xceed.Grid.Samples.Tests
{
  public class LiveExplorerTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( LiveExplorer::Xceed.Grid.Samples.MainEntry ) );
    }

    // The contents grid holds one header row per section and one row per demo; a click on a demo's
    // row loads the demo's program beside the explorer and runs its control in the play area.
    [Fact]
    public void LiveExplorer_ListsTheDemosAndRunsThePickedOneInThePlayArea()
    {
      Harness.Unlock();
      Explorer explorer = ( Explorer )LiveExplorer::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Show( explorer ) )
      {
        Assert.IsType<LiveExplorer::Xceed.Grid.Samples.WelcomeListView>( explorer.PlayAreaControl );
        Assert.Null( explorer.CurrentSubSection );

        GridControl toc = Harness.FindFirst<LiveExplorer::Xceed.Grid.Samples.TOCGridControl>( explorer );
        List<string> titles = new List<string>();
        foreach( DataRow row in toc.DataRows )
          titles.Add( ( row is LiveExplorer::Xceed.Grid.Samples.TOCHeaderRow ? "# " : "" ) + row.Cells[ "Title" ].Value );

        Assert.Equal( new string[] {
          "# Basics", "Solid foundation", "Data binding", "Unbound mode", "Master/detail",
          "# Editing", "Rich cell editors", "Dynamic editor display", "Validation", "Error display",
          "# Appearance and extensibility", "Custom painting", "Grid regions", "Extensibility",
          "# Printing and reporting", "Standard printing", "Reporting",
          "# Having fun", "Arkanoid" }, titles );

        Click( toc, Entry( explorer, "ErrorDisplay" ).DataRow );
        Control demo = explorer.PlayAreaControl;
        Assert.Equal( "Xceed.Grid.Samples.ErrorDisplay", demo.GetType().FullName );
        Assert.Equal( Path.Combine( AppDomain.CurrentDomain.BaseDirectory, "ErrorDisplay.exe" ), new Uri( demo.GetType().Assembly.CodeBase ).LocalPath );
        Assert.True( demo.Visible && demo.Width > 0 && demo.Height > 0 );
        Assert.NotNull( Harness.Find<GridControl>( demo, "gridControl1" ).DataSource );

        // A section header is no demo: a click on it leaves the running demo in place.
        Click( toc, toc.DataRows[ 0 ] );
        Assert.Same( demo, explorer.PlayAreaControl );

        // The next pick replaces the demo and releases the previous one.
        Click( toc, Entry( explorer, "Arkanoid" ).DataRow );
        // Arkanoid's starter wraps the game in a panel that keeps it centred.
        Assert.Equal( "Xceed.Grid.Samples.Arkanoid", explorer.PlayAreaControl.Controls[ 0 ].GetType().FullName );
        Assert.True( demo.IsDisposed );
      }
    }

    // Hovering a thumbnail on the welcome page only highlights it; the click runs that demo.
    [Fact]
    public void LiveExplorer_WelcomeThumbnailRunsItsDemoOnClick()
    {
      Harness.Unlock();
      Explorer explorer = ( Explorer )LiveExplorer::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Show( explorer ) )
      {
        LiveExplorer::Xceed.Grid.Samples.WelcomeListView welcome = ( LiveExplorer::Xceed.Grid.Samples.WelcomeListView )explorer.PlayAreaControl;
        SubSection dynamicEditorDisplay = Entry( explorer, "DynamicEditorDisplay" );
        int index = Array.IndexOf( welcome.Items, dynamicEditorDisplay );
        Assert.True( index >= 0 );

        // Items lie in lines of as many as fit (143 x ItemHeight, 5 apart), the lines centred.
        int perLine = ( welcome.ClientSize.Width + 5 ) / 148;
        int left = ( welcome.ClientSize.Width - ( perLine * 148 - 5 ) ) / 2;
        Point center = new Point( left + ( index % perLine ) * 148 + 71, ( index / perLine ) * ( ItemHeight() + 5 ) + ItemHeight() / 2 );

        Harness.MoveTo( welcome, center );
        Assert.Same( dynamicEditorDisplay, welcome.CurrentItem );
        Assert.Same( welcome, explorer.PlayAreaControl );

        Harness.Input( "click", 1 );
        Assert.Same( dynamicEditorDisplay, explorer.CurrentSubSection );
        Assert.Equal( "Xceed.Grid.Samples.DynamicEditorDisplay", explorer.PlayAreaControl.GetType().FullName );
      }
    }

    // As its user runs it: in the program's own message loop each demo of the contents in turn
    // starts in the play area (Custom painting's scrolling rows keep a DoEvents pump busy, so
    // the steps are driven by a timer).
    [Fact]
    public void LiveExplorer_RunsEveryDemoInItsMessageLoop()
    {
      Harness.Unlock();
      Explorer explorer = ( Explorer )LiveExplorer::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );
      List<SubSection> entries = new List<SubSection>();
      foreach( Section section in explorer.Sections )
        entries.AddRange( ( SubSection[] )section.SubSections.ToArray( typeof( SubSection ) ) );

      List<string> failed = new List<string>();
      Exception error = null;

      using( Form form = new Form() )
      using( Timer timer = new Timer() )
      {
        form.StartPosition = FormStartPosition.Manual;
        form.Location = new Point( 0, 0 );
        form.ClientSize = new Size( 1016, 716 );
        explorer.Dock = DockStyle.Fill;
        form.Controls.Add( explorer );

        int step = 0;
        timer.Interval = 400;
        timer.Tick += delegate
        {
          try
          {
            if( step > 0 )
            {
              SubSection shown = entries[ step - 1 ];
              if( explorer.CurrentSubSection != shown || explorer.PlayAreaControl is Label || !explorer.PlayAreaControl.Visible )
                failed.Add( shown.Assembly + ": " + explorer.PlayAreaControl.Text );
            }

            if( step == entries.Count )
              form.Close();
            else
              explorer.ShowDemo( entries[ step++ ] );
          }
          catch( Exception e )
          {
            error = e;
            form.Close();
          }
        };
        form.Shown += delegate { timer.Start(); };
        Application.Run( form );
      }

      // Raises what the message loop caught (a demo failing while it paints).
      Harness.Pump();
      Assert.Null( error );
      Assert.Equal( 14, entries.Count );
      Assert.Empty( failed );
    }

    // A demo whose program is not beside the explorer shows why in the play area; the explorer
    // goes on working.
    [Fact]
    public void LiveExplorer_ShowsWhyADemoCannotStart()
    {
      Harness.Unlock();
      Explorer explorer = ( Explorer )LiveExplorer::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Show( explorer ) )
      {
        SubSection missing = new SubSection();
        missing.Title = "Missing";
        missing.Assembly = "NoSuchDemo";
        missing.TypeName = "Xceed.Grid.Samples.DemoStarter";
        missing.MethodName = "GetDemoControl";

        explorer.ShowDemo( missing );
        Harness.Pump();
        Label error = Assert.IsType<Label>( explorer.PlayAreaControl );
        Assert.Contains( "could not be started", error.Text );
        Assert.Contains( "NoSuchDemo", error.Text );

        explorer.ShowDemo( Entry( explorer, "ErrorDisplay" ) );
        Harness.Pump();
        Assert.Equal( "Xceed.Grid.Samples.ErrorDisplay", explorer.PlayAreaControl.GetType().FullName );
      }
    }

    private static int ItemHeight()
    {
      // Two lines of the 10 pt bold Arial labels, the 105 x 79 thumbnail, 5 + 2 x 4 padding.
      using( Font font = new Font( "Arial", 10, FontStyle.Bold ) )
        return ( int )Math.Ceiling( font.GetHeight() ) * 2 + 79 + 5 + 8;
    }

    private static Form Show( Explorer explorer )
    {
      Form form = Harness.Show( explorer );
      form.ClientSize = explorer.Size = new Size( 1016, 716 );
      Harness.Pump();
      return form;
    }

    private static SubSection Entry( Explorer explorer, string assembly )
    {
      foreach( Section section in explorer.Sections )
      {
        foreach( SubSection subSection in section.SubSections )
        {
          if( subSection.Assembly == assembly )
            return subSection;
        }
      }

      throw new ArgumentException( assembly );
    }

    private static void Click( GridControl grid, DataRow row )
    {
      Rectangle bounds = row.Bounds;
      Harness.MoveTo( grid, new Point( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 ) );
      Harness.Input( "click", 1 );
    }
  }
}
