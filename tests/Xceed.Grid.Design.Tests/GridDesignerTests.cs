using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Grid.Design.Tests
{
  /// <summary>
  /// D1: the grid designer's verbs and its add-row menu change the grid on the form.
  /// </summary>
  public class GridDesignerTests
  {
    [Fact]
    public void VerbsAddColumnGroupStyleAndDetailGrid()
    {
      using( DesignHost design = new DesignHost() )
      {
        GridControl grid = design.AddGrid();
        Assert.IsAssignableFrom<GridControlDesigner>( design.Host.GetDesigner( grid ) );

        design.Verb( grid, "Add column (unbound)" ).Invoke();
        Assert.Equal( 1, grid.Columns.Count );
        // A column added through the verb must be sited, so it belongs to the designer's
        // container.
        Assert.NotNull( ( ( IComponent )grid.Columns[ 0 ] ).Site );

        design.Verb( grid, "Add group" ).Invoke();
        Assert.Equal( 1, grid.GroupTemplates.Count );

        // The first style takes the data row template's look, a second one alternates with it.
        design.Verb( grid, "Add data row style" ).Invoke();
        // One invocation on an empty list yields two styles.
        Assert.Equal( 2, grid.DataRowTemplateStyles.Count );

        design.Verb( grid, "Add detail grid" ).Invoke();
        Assert.Equal( 1, grid.DetailGridTemplates.Count );
      }
    }
  
    [Fact]
    public void AGroupDroppedBackOnItsOwnPlaceStaysThere()
    {
      using( DesignHost design = new DesignHost() )
      {
        GridControl grid = design.AddGrid();
        design.Verb( grid, "Add column (unbound)" ).Invoke();
        design.Verb( grid, "Add group" ).Invoke();
        design.Verb( grid, "Add group" ).Invoke();
        Group first = grid.GroupTemplates[ 0 ];

        // The grid's editor is looked up by grid in AllEditors, where it is found once AddGrid
        // returns.
        GridControlEditor editor = ( GridControlEditor )AllEditors.Editors[ grid ];
        // Moves the first group to index 0, its own place: nothing may be reordered or dropped.
        editor.MoveGroup( grid.RowSelectorPane.ParentGrid, 0, 0 );
        Assert.Same( first, grid.GroupTemplates[ 0 ] );
        Assert.Equal( 2, grid.GroupTemplates.Count );
      }
    }

    [Fact]
    public void NewGridGetsDefaultRowsAndTheAddRowMenuAddsARow()
    {
      using( DesignHost design = new DesignHost() )
      {
        GridControl grid = design.AddGrid();

        // AddGrid gives a new grid a group-by row, then a column manager row.
        Assert.Equal( 2, grid.FixedHeaderRows.Count );
        Assert.IsType<GroupByRow>( grid.FixedHeaderRows[ 0 ] );
        Assert.IsType<ColumnManagerRow>( grid.FixedHeaderRows[ 1 ] );

        design.Select( grid );
        AddRowContextMenu menu = new AddRowContextMenu();
        menu.GridControlEditor = ( GridControlEditor )AllEditors.Editors[ grid ];
        menu.MenuItems[ 4 ].PerformClick();

        // The added row goes to HeaderRows, not FixedHeaderRows, and is sited.
        TextRow row = Assert.IsType<TextRow>( Assert.Single( grid.HeaderRows ) );
        Assert.NotNull( ( ( IComponent )row ).Site );
      }
    }
  }
}
