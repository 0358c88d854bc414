using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Editors;
using Xceed.Grid;
using Xceed.Grid.Editors;
using Xunit;

namespace Xceed.Grid.Tests
{
  public class EditingMoreTests
  {
    private static Control EditorControl( GridControl grid )
    {
      return grid.RootGrid.CellEditorManagerCore.FocusedEditor.Control;
    }

    [Fact]
    public void EditsWithMaskedAndLegacyEditorsAndSingleClick()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        table.Columns.Add( "Phone", typeof( string ) );
        table.Columns.Add( "Total", typeof( double ) );
        table.Rows[ 0 ][ "Phone" ] = "5551234";
        table.Rows[ 0 ][ "Total" ] = 2.0;
        grid.DataSource = table;
        Xceed.Grid.DataRow row = grid.DataRows[ 0 ];

        // Masked: a TextEditor with a mask gives a masked WinTextBox.
        TextEditor masked = new TextEditor();
        masked.Mask = "###-####";
        grid.Columns[ "Phone" ].CellEditorManager = masked;
        Cell phone = row.Cells[ "Phone" ];
        phone.EnterEdit();
        WinTextBox maskedBox = ( WinTextBox )EditorControl( grid );
        Assert.Equal( "###-####", maskedBox.TextBoxArea.Mask );
        phone.LeaveEdit( true );
        row.EndEdit();

        // A legacy ICellEditor (the calculator box) assigned through Column.CellEditor.
        GridCalculatorBox calculator = new GridCalculatorBox();
        grid.Columns[ "Total" ].CellEditor = calculator;
        Assert.Same( calculator, grid.Columns[ "Total" ].CellEditor );
        Assert.NotNull( grid.Columns[ "Total" ].CellEditorManager );
        Cell total = row.Cells[ "Total" ];
        total.EnterEdit();
        Assert.Same( calculator, EditorControl( grid ) );
        Assert.Equal( 2.0, calculator.Value );
        calculator.Value = 7.5;
        total.LeaveEdit( true );
        row.EndEdit();
        Assert.Equal( 7.5, table.Rows[ 0 ][ "Total" ] );

        // Single-click edit: a click on a cell starts editing it.
        grid.SingleClickEdit = true;
        Assert.True( grid.SingleClickEdit );
        form.DoEvents();
        Cell name = grid.DataRows[ 1 ].Cells[ "ProductName" ];
        form.Click( GridForm.Center( name ) );
        Assert.True( name.IsBeingEdited );
        name.LeaveEdit( false );

        // Display conditions: the editor is shown over the current cell without editing it,
        // follows the current cell, and becomes the edit's editor when the cell is edited.
        grid.Columns[ "UnitPrice" ].CellEditorDisplayConditions = CellEditorDisplayConditions.WhenCellIsCurrent;
        CellEditorManagerCore core = grid.RootGrid.CellEditorManagerCore;
        Cell price2 = grid.DataRows[ 2 ].Cells[ "UnitPrice" ];
        grid.CurrentCell = price2;
        form.Paint().Dispose();
        Assert.Equal( 1, core.DisplayedEditorCount );
        EditorContainer shown = core.GetDisplayedEditor( price2 );
        Assert.NotNull( shown );
        Assert.True( shown.Visible );
        Assert.True( price2.Bounds.Contains( shown.Bounds.Location ) );
        Assert.Equal( 10m, ( ( WinNumericTextBox )shown.Control ).Value );
        Assert.False( price2.IsBeingEdited );

        Cell price3 = grid.DataRows[ 3 ].Cells[ "UnitPrice" ];
        grid.CurrentCell = price3;
        form.Paint().Dispose();
        Assert.Null( core.GetDisplayedEditor( price2 ) );
        Assert.NotNull( core.GetDisplayedEditor( price3 ) );

        price3.EnterEdit();
        Assert.True( price3.IsBeingEdited );
        Assert.Equal( 0, core.DisplayedEditorCount );
        price3.LeaveEdit( false );
        grid.DataRows[ 3 ].CancelEdit();
      }
    }

    /// <summary>
    /// Without a mask, a paste or cut through the context menu (no key follows it) still brings
    /// the raw text, which is the edited value, up to date.
    /// </summary>
    [Fact]
    public void MaskedTextBoxWithoutAMaskFollowsMenuPasteAndCut()
    {
      using( GridForm form = new GridForm() )
      {
        GridMaskedTextBox box = new GridMaskedTextBox();
        form.Form.Controls.Add( box );
        box.RawText = "ab";
        box.SelectionStart = 2;

        Clipboard.SetDataObject( "cd", true );
        box.Paste();
        Assert.Equal( "abcd", box.RawText );

        box.SelectAll();
        box.Cut();
        Assert.Equal( string.Empty, box.RawText );
      }
    }

    /// <summary>
    /// A button pushed again before the first push has ended, as when calculator keys come
    /// quickly, ends both pushes without an error.
    /// </summary>
    [Fact]
    public void AButtonPushedTwiceQuicklyEndsWithoutAnError()
    {
      using( GridForm form = new GridForm() )
      {
        Xceed.Grid.Controls.ThemedButton button = new Xceed.Grid.Controls.ThemedButton();
        form.Form.Controls.Add( button );
        button.SimulatePush();
        button.SimulatePush();

        DateTime end = DateTime.Now.AddMilliseconds( 600 );
        while( DateTime.Now < end )
          form.DoEvents();
      }
    }

    /// <summary>
    /// A decimal number typed in the calculator keeps its value where the culture writes decimals
    /// with a comma.
    /// </summary>
    [Fact]
    public void CalculatorReadsATypedDecimalUnderACommaCulture()
    {
      System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
      System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo( "de-DE" );

      try
      {
        GridCalculatorBox calculator = new GridCalculatorBox();
        calculator.SendKey( '1' );
        calculator.SendKey( '.' );
        calculator.SendKey( '5' );
        Assert.Equal( 1.5, calculator.Value );
      }
      finally
      {
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;
      }
    }

    [Fact]
    public void EditEventsTellOfEntriesLeavesAndValidationErrors()
    {
      using( GridForm form = new GridForm( 600, 300 ) )
      {
        GridControl grid = form.Grid;
        DataTable table = GridForm.CreateProducts();
        table.Columns[ "ProductName" ].Unique = true;

        // Handlers set on the template's cells serve every data row.
        System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
        grid.DataSource = table;
        Cell templateName = grid.DataRowTemplate.Cells[ "ProductName" ];
        templateName.EnteringEdit += delegate( object sender, EnteringEditEventArgs e ) { log.Add( "entering" ); };
        templateName.LeavingEdit += delegate( object sender, LeavingEditEventArgs e ) { log.Add( "leaving " + e.NewValue + " " + ( ( Cell )sender ).Value ); };
        templateName.EditLeft += delegate( object sender, EditLeftEventArgs e ) { log.Add( "left " + e.Commited ); };

        Xceed.Grid.DataRow row = grid.DataRows[ 1 ];
        Cell name = row.Cells[ "ProductName" ];
        name.EnterEdit();
        ( ( WinTextBox )EditorControl( grid ) ).Text = "Chai";
        name.LeaveEdit( true );
        Assert.Equal( new[] { "entering", "leaving Chai Chang", "left True" }, log.ToArray() );

        // The row's values break the table's unique constraint: ValidationError tells of it;
        // with CancelEdit false the row stays in edit and nothing is thrown.
        Exception reported = null;
        bool cancel = false;
        row.ValidationError += delegate( object sender, RowValidationErrorEventArgs e ) { reported = e.Exception; e.CancelEdit = cancel; };
        row.EndEdit();
        Assert.IsType<ConstraintException>( reported );
        Assert.True( row.IsBeingEdited );
        Assert.Equal( "Chang", table.Rows[ 1 ][ "ProductName" ] );

        // By default the edit is cancelled (the cell is back to its value) and the error thrown.
        cancel = true;
        Assert.Throws<ConstraintException>( () => row.EndEdit() );
        Assert.False( row.IsBeingEdited );
        Assert.Equal( "Chang", name.Value );
      }
    }

    /// <summary>
    /// A program that showed grids and edited their cells ends with exit code 0: the columns'
    /// finalizers left at the end release no editor through the closed window system.
    /// </summary>
    [Fact]
    public void AProcessThatShowedGridsExitsCleanly()
    {
      string script = System.IO.Path.GetTempFileName() + ".cs";
      System.IO.File.WriteAllText( script, @"
Xceed.Grid.Licenser.Unlock();
Xceed.Editors.Licenser.Unlock();
for( int i = 0; i < 10; i++ )
{
  System.Windows.Forms.Form form = new System.Windows.Forms.Form();
  Xceed.Grid.GridControl grid = new Xceed.Grid.GridControl();
  form.Controls.Add( grid );
  System.Data.DataTable table = new System.Data.DataTable();
  table.Columns.Add( ""A"", typeof( string ) );
  table.Columns.Add( ""B"", typeof( System.DateTime ) );
  table.Rows.Add( ""x"", System.DateTime.Now );
  grid.DataSource = table;
  form.Show();
  System.Windows.Forms.Application.DoEvents();
  grid.DataRows[ 0 ].Cells[ 0 ].EnterEdit();
  grid.DataRows[ 0 ].Cells[ 0 ].LeaveEdit( true );
  form.Close();
}
System.Console.WriteLine( ""grids shown"" );
" );

      string folder = System.IO.Path.GetDirectoryName( new Uri( typeof( GridControl ).Assembly.CodeBase ).LocalPath );
      string references = string.Join( " ", Array.ConvertAll( new string[] { "Xceed.Grid", "Xceed.Editors", "Xceed.UI" }, name => "-r:" + System.IO.Path.Combine( folder, name + ".dll" ) ) );

      try
      {
        using( System.Diagnostics.Process process = System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( "csharp", references + " -r:System.Windows.Forms -r:System.Data " + script ) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true } ) )
        {
          string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
          process.WaitForExit();
          Assert.Contains( "grids shown", output );
          Assert.True( process.ExitCode == 0, output );
        }
      }
      finally
      {
        System.IO.File.Delete( script );
      }
    }
}
}
