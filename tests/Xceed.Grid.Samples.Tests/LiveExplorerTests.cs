extern alias LiveExplorer;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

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

    [Fact]
    public void LiveExplorer_RunsADemoInsideItsPlayArea()
    {
      Harness.Unlock();
      LiveExplorer::Xceed.Grid.Samples.DemoExplorer explorer =
        ( LiveExplorer::Xceed.Grid.Samples.DemoExplorer )LiveExplorer::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( explorer ) )
      {
        Assert.IsType<LiveExplorer::Xceed.Grid.Samples.WelcomeListView>( explorer.PlayAreaControl );

        LiveExplorer::Xceed.Grid.Samples.SubSection gridRegions = null;
        int demos = 0;
        foreach( LiveExplorer::Xceed.Grid.Samples.Section section in explorer.Sections )
        {
          foreach( LiveExplorer::Xceed.Grid.Samples.SubSection subSection in section.SubSections )
          {
            demos++;
            if( subSection.Assembly == "GridRegions" )
              gridRegions = subSection;
          }
        }

        Assert.Equal( 14, demos );
        explorer.ShowDemo( gridRegions );
        Harness.Pump();

        Assert.Same( gridRegions, explorer.CurrentSubSection );
        Assert.Equal( "Xceed.Grid.Samples.GridRegions", explorer.PlayAreaControl.GetType().FullName );
        Assert.Equal( "GridRegions", explorer.PlayAreaControl.GetType().Assembly.GetName().Name );
      }
    }
  }
}
