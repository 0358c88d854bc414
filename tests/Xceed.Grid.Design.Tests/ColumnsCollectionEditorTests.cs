using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Editors;
using Xceed.Editors.Design;
using Xunit;

namespace Xceed.Grid.Design.Tests
{
  /// <summary>
  /// D4: the columns collection editor of the combo box commits the edited columns and refuses
  /// duplicate names. (Its new-column path reads the items of the framework's collection form
  /// through their "Value" property, which Mono's form items do not have: not run here.)
  /// </summary>
  public class ColumnsCollectionEditorTests
  {
    [Fact]
    public void EditorCommitsColumnsAndRefusesDuplicateNames()
    {
      GC.KeepAlive( new DesignHostGrid() );

      using( WinComboBox comboBox = new WinComboBox() )
      {
        comboBox.Columns.Add( new ColumnInfo( "Column1", typeof( string ) ) );
        comboBox.Columns.Add( new ColumnInfo( "Name", typeof( string ) ) );

        TestColumnsCollectionEditor editor = new TestColumnsCollectionEditor();
        PropertyContext context = new PropertyContext( comboBox, TypeDescriptor.GetProperties( comboBox )[ "Columns" ] );
        DialogService service = new DialogService( form =>
        {
          ColumnInfo first = comboBox.Columns[ 0 ];
          ColumnInfo second = comboBox.Columns[ 1 ];

          // Names are compared without their surrounding spaces.
          ColumnInfo duplicate = new ColumnInfo( "Name ", typeof( int ) );
          Assert.Throws<InvalidOperationException>( () => editor.Commit( comboBox.Columns, new object[] { first, second, duplicate } ) );

          editor.Commit( comboBox.Columns, new object[] { second, new ColumnInfo( "Price", typeof( decimal ) ) } );
        } );
        context.Service = service;

        editor.EditValue( context, context, comboBox.Columns );
        Assert.True( service.Shown );
        Assert.Equal( new string[] { "Name", "Price" }, comboBox.Columns.GetNames() );
      }
    }
  }

  internal sealed class TestColumnsCollectionEditor : ColumnsCollectionEditor
  {
    public TestColumnsCollectionEditor()
      : base( typeof( ColumnInfoList ) )
    {
    }

    public object Commit( object editValue, object[] items )
    {
      return this.SetItems( editValue, items );
    }
  }

  /// <summary>
  /// The property grid's dialog service: the user works in the dialog, then cancels it.
  /// </summary>
  internal sealed class DialogService : IWindowsFormsEditorService
  {
    public DialogService( Action<Form> user )
    {
      m_user = user;
    }

    public bool Shown { get; private set; }

    public void DropDownControl( Control control )
    {
    }

    public void CloseDropDown()
    {
    }

    public DialogResult ShowDialog( Form dialog )
    {
      this.Shown = true;
      m_user( dialog );
      return DialogResult.Cancel;
    }

    private Action<Form> m_user;
  }
}
