extern alias DataBinding;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class DataBindingTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( DataBinding::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void DataBinding_SwitchesItsFiveSources()
    {
      Harness.Unlock();
      Control demo = DataBinding::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinComboBox type = Harness.Find<WinComboBox>( demo, "winComboBoxDataBindingType" );
        int composers = DataBinding::Xceed.Grid.Samples.Data.Composers.Length;

        type.SelectedIndex = 0;
        Harness.Pump();
        Assert.IsType<string[]>( grid.DataSource );
        Assert.Equal( 1, grid.Columns.Count );

        type.SelectedIndex = 1;
        Harness.Pump();
        Assert.IsType<string[][]>( grid.DataSource );
        Assert.Equal( 5, grid.Columns.Count );
        Assert.Equal( composers, grid.DataRows.Count );

        type.SelectedIndex = 2;
        Harness.Pump();
        Assert.IsType<DataBinding::Xceed.Grid.Samples.ComposersCollection>( grid.DataSource );
        Assert.NotNull( grid.Columns[ "Period" ] );

        type.SelectedIndex = 3;
        Harness.Pump();
        DataBinding::Xceed.Grid.Samples.ComposersBindingListComplete list = Assert.IsType<DataBinding::Xceed.Grid.Samples.ComposersBindingListComplete>( grid.DataSource );
        Assert.Equal( composers, grid.DataRows.Count );

        // Delete removes the selected row from the binding list.
        grid.SelectedRows.Clear();
        grid.SelectedRows.Add( grid.DataRows[ 0 ] );
        grid.Focus();
        Harness.Input( "key", "Delete" );
        Assert.Equal( composers - 1, list.Count );

        type.SelectedIndex = 4;
        Harness.Pump();
        Assert.IsType<DataSet>( grid.DataSource );
        Assert.Equal( "Products", grid.DataMember );
      }
    }
  }
}
