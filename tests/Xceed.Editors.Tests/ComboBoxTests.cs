using System;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class ComboBoxTests
  {
    // The combo box drops down a GridControl: it builds against the reference-only grid bootstrap
    // and runs only with the real Xceed.Grid (a later issue).
    [Fact( Skip = "E7 needs the real Xceed.Grid, which does not compile yet" )]
    public void E7_ComboBoxFindsAndSelectsItemsByColumn()
    {
      Harness.Unlock();
      WinComboBox combo = new WinComboBox();
      combo.Width = 200;
      combo.Columns.Add( new ColumnInfo( "Name", typeof( string ) ) );
      combo.Columns.Add( new ColumnInfo( "Code", typeof( int ) ) );
      combo.Items.Add( new ComboBoxItem( new object[] { "Apple", 1 } ) );
      combo.Items.Add( new ComboBoxItem( new object[] { "Banana", 2 } ) );

      using( Form form = Harness.Show( combo ) )
      {
        Assert.Equal( 1, combo.Find( 2, "Code" ) );
        combo.SelectedIndex = 1;
        Assert.Equal( "Banana", combo.SelectedItem[ "Name" ] );
      }
    }
  }
}
