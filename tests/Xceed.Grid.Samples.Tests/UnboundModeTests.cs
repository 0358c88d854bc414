extern alias UnboundMode;

using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Editors;
using Xunit;

namespace Xceed.Grid.Samples.Tests
{
  public class UnboundModeTests
  {
    // Main sets a placeholder key first: the licence check refuses it before any window opens.
    [Fact]
    public void MainStopsAtTheLicenceCheck()
    {
      Harness.MainStopsAtTheLicenceCheck( typeof( UnboundMode::Xceed.Grid.Samples.MainEntry ) );
    }

    [Fact]
    public void UnboundMode_AddsAndRemovesTypedColumns()
    {
      Harness.Unlock();
      Control demo = UnboundMode::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        Assert.Equal( 5, grid.DataRows.Count );
        Assert.Equal( 4, grid.Columns.Count );
        Assert.IsType<bool>( grid.DataRows[ 0 ].Cells[ "Column 3\nSystem.Boolean" ].Value );

        // "Add column" drops down the type list; picking Int32 adds an Int32 column filled with random values.
        WinButton plus = Harness.Find<WinButton>( demo, "btnPlus" );
        plus.PerformClick();
        Harness.Pump();
        ( ( ListBox )plus.DropDownControl ).SelectedIndex = 7;
        Harness.Pump();
        Assert.Equal( 5, grid.Columns.Count );
        Column added = grid.Columns[ "Column 5\nSystem.Int32" ];
        Assert.NotNull( added );
        Assert.Equal( typeof( int ), added.DataType );

        foreach( DataRow row in grid.DataRows )
          Assert.IsType<int>( row.Cells[ added.Index ].Value );

        // A row added afterwards gets values in every column too.
        Harness.Find<WinButton>( demo, "btnAddItem" ).PerformClick();
        Harness.Pump();
        Assert.Equal( 6, grid.DataRows.Count );
        Assert.IsType<int>( grid.DataRows[ 5 ].Cells[ added.Index ].Value );
        Assert.IsType<string>( grid.DataRows[ 5 ].Cells[ "Column 2\nSystem.String" ].Value );

        // "Remove column" lists the columns; the checked ones go.
        Answer( delegate( Form open )
        {
          UnboundMode::Xceed.Grid.Samples.ColumnRemovalSelector selector = open as UnboundMode::Xceed.Grid.Samples.ColumnRemovalSelector;

          if( selector == null )
            return false;

          CheckedListBox list = Harness.FindFirst<CheckedListBox>( selector );
          Assert.Equal( new object[] { "Column 5", "Column 4", "Column 3", "Column 2", "Column 1" }, new System.Collections.ArrayList( list.Items ).ToArray() );
          list.SetItemChecked( 3, true );
          selector.DialogResult = DialogResult.OK;
          return true;
        }, Harness.Find<WinButton>( demo, "btnMinus" ).PerformClick );

        Assert.Equal( 4, grid.Columns.Count );
        Assert.Null( grid.Columns[ "Column 2\nSystem.String" ] );

        // The next String column takes the free number.
        plus.PerformClick();
        ( ( ListBox )plus.DropDownControl ).SelectedIndex = 10;
        Harness.Pump();
        Assert.NotNull( grid.Columns[ "Column 2\nSystem.String" ] );
      }
    }

    // Picking Double adds a column filled with finite random values.
    [Fact]
    public void UnboundMode_FillsADoubleColumnWithFiniteValues()
    {
      Harness.Unlock();
      Control demo = UnboundMode::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinButton plus = Harness.Find<WinButton>( demo, "btnPlus" );
        plus.PerformClick();
        Harness.Pump();
        ( ( ListBox )plus.DropDownControl ).SelectedIndex = 5;
        Harness.Pump();
        Column added = grid.Columns[ "Column 5\nSystem.Double" ];
        Assert.NotNull( added );

        foreach( DataRow row in grid.DataRows )
        {
          double value = Assert.IsType<double>( row.Cells[ added.Index ].Value );
          Assert.False( double.IsInfinity( value ) || double.IsNaN( value ), value.ToString() );
        }
      }
    }

    [Fact]
    public void UnboundMode_MovesAndDeletesRows()
    {
      Harness.Unlock();
      Control demo = UnboundMode::Xceed.Grid.Samples.DemoStarter.GetDemoControl( Harness.Northwind() );

      using( Form form = Harness.Show( demo ) )
      {
        GridControl grid = Harness.Find<GridControl>( demo, "gridControl1" );
        WinButton up = Harness.Find<WinButton>( demo, "btnMoveUp" );
        WinButton down = Harness.Find<WinButton>( demo, "btnMoveDown" );
        WinButton delete = Harness.Find<WinButton>( demo, "btnDelete" );
        const string date = "Column 4\nSystem.DateTime";

        // A click on the first row selector makes the row current and selected: it can go down, not up.
        Rectangle bounds = grid.DataRows[ 0 ].RowSelector.Bounds;
        Harness.MoveTo( grid, new Point( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 ) );
        Harness.Input( "click", 1 );
        Assert.Same( grid.DataRows[ 0 ], grid.CurrentRow );
        Assert.True( down.Enabled );
        Assert.False( up.Enabled );
        Assert.True( delete.Enabled );

        object first = grid.DataRows[ 0 ].Cells[ date ].Value;
        object second = grid.DataRows[ 1 ].Cells[ date ].Value;
        down.PerformClick();
        Harness.Pump();
        Assert.Equal( second, grid.DataRows[ 0 ].Cells[ date ].Value );
        Assert.Equal( first, grid.DataRows[ 1 ].Cells[ date ].Value );
        Assert.Same( grid.DataRows[ 1 ], grid.CurrentRow );
        Assert.True( up.Enabled );

        up.PerformClick();
        Harness.Pump();
        Assert.Equal( first, grid.DataRows[ 0 ].Cells[ date ].Value );
        Assert.Same( grid.DataRows[ 0 ], grid.CurrentRow );

        // Sorting by a column disables moving.
        grid.Columns[ date ].SortDirection = SortDirection.Ascending;
        Harness.Pump();
        Assert.False( down.Enabled );
        grid.Columns[ date ].SortDirection = SortDirection.None;
        Harness.Pump();

        // Delete asks first; "No" keeps the rows, "Yes" removes the selected ones.
        grid.SelectedRows.Add( grid.DataRows[ 3 ] );
        object kept = grid.DataRows[ 1 ].Cells[ date ].Value;
        Answer( open => Press( open, "Delete Item(s)", DialogResult.No ), delete.PerformClick );
        Assert.Equal( 5, grid.DataRows.Count );
        Answer( open => Press( open, "Delete Item(s)", DialogResult.Yes ), delete.PerformClick );
        Assert.Equal( 3, grid.DataRows.Count );
        Assert.Equal( kept, grid.DataRows[ 0 ].Cells[ date ].Value );
      }
    }

    /// <summary>
    /// Runs an action that opens a modal window and lets answer deal with it (true once done).
    /// </summary>
    private static void Answer( Func<Form, bool> answer, Action action )
    {
      bool answered = false;
      Exception failure = null;
      int ticks = 0;
      System.Collections.ArrayList before = new System.Collections.ArrayList( Application.OpenForms );

      using( Timer timer = new Timer() )
      {
        timer.Interval = 50;
        timer.Tick += delegate
        {
          // Unanswered after 10 s: the windows it opened are closed, so the test fails instead of hanging.
          if( ++ticks > 200 )
          {
            foreach( Form open in new System.Collections.ArrayList( Application.OpenForms ) )
            {
              if( !before.Contains( open ) )
                open.Close();
            }

            return;
          }

          foreach( Form open in Application.OpenForms )
          {
            try
            {
              if( answer( open ) )
              {
                answered = true;
                timer.Stop();
              }
            }
            catch( Exception error )
            {
              failure = error;
              open.Close();
              timer.Stop();
            }

            if( !timer.Enabled )
              break;
          }
        };

        timer.Start();
        action();
      }

      Harness.Pump();

      if( failure != null )
        throw failure;

      Assert.True( answered, "no window to answer" );
    }

    /// <summary>
    /// Presses the button of a message box named after the result (the box sets its result itself).
    /// </summary>
    private static bool Press( Form open, string caption, DialogResult result )
    {
      if( open.Text != caption )
        return false;

      foreach( Control control in open.Controls )
      {
        Button button = control as Button;

        if( ( button != null ) && ( button.Text == result.ToString() ) )
        {
          button.PerformClick();
          return true;
        }
      }

      return false;
    }
  }
}
