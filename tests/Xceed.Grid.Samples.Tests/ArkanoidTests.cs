extern alias Arkanoid;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class ArkanoidTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( Arkanoid::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void Arkanoid_StartsALevelAndMovesThePaddle()
    {
      Harness.Unlock();
      Control panel = Arkanoid::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( panel ) )
      {
        // The first run writes the levels beside the program, through the path it builds.
        Assert.True( File.Exists( Path.Combine( Path.Combine( Application.StartupPath, "Levels" ), "Level1.xml" ) ) );

        GridControl grid = Harness.Find<GridControl>( panel, "grdArkanoid" );
        Assert.Equal( "1", Harness.Find<Label>( panel, "lblLevelNumber" ).Text );
        Assert.Equal( 15, grid.DataRows.Count );

        Arkanoid::Xceed.Grid.Samples.PaddleRow paddle = ( Arkanoid::Xceed.Grid.Samples.PaddleRow )grid.FixedFooterRows[ 0 ];
        Rectangle bounds = paddle.ClientRectangle;
        int y = bounds.Y + bounds.Height / 2;

        // Holding the button on the paddle grabs it; moving the mouse moves it.
        Harness.MoveTo( grid, new Point( paddle.CenterX, y ) );
        Harness.Input( "mousedown", 1 );
        int start = paddle.CenterX;
        Harness.MoveTo( grid, new Point( start + 60, y ) );
        Assert.NotEqual( start, paddle.CenterX );

        // F5 launches the ball while the paddle is held.
        Harness.Input( "key", "F5" );
        Harness.Input( "mouseup", 1 );
      }
    }

    [Fact]
    public void MakesABlockPath()
    {
      Arkanoid::Xceed.Grid.Samples.BlockPath block = null;
      System.Threading.Thread thread = new System.Threading.Thread( () => block = new Arkanoid::Xceed.Grid.Samples.BlockPath( new Point( 100, 50 ) ) );
      thread.IsBackground = true;
      thread.Start();

      Assert.True( thread.Join( 10000 ), "the block's path is never made" );
      Assert.Equal( new Point( 100, 50 ), block.ReferencePoint );
      Assert.Equal( Arkanoid::Xceed.Grid.Samples.HitPointSideEnum.Right, block.Hit( new Point( 138, 60 ) ) );
    }
  }
}
