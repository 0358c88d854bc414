using System;
using System.ComponentModel;
using System.Linq;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid.Editors;
using Xceed.Grid.Viewers;
using Xunit;

namespace Xceed.Grid.Design.Tests
{
  /// <summary>
  /// D3: the converters and drop-down editor the grid's properties name, as a property grid
  /// uses them.
  /// </summary>
  public class PropertyEditorTests
  {
    [Fact]
    public void FormatSpecifierListsNamesByTheColumnDataType()
    {
      // The resolver is set up first, since the converters and editors are named by type name in
      // attributes.
      DesignHost.EnsureResolver();
      Column amount = new Column( "Amount", typeof( decimal ) );
      PropertyDescriptor property = TypeDescriptor.GetProperties( amount )[ "FormatSpecifier" ];
      TypeConverter converter = property.Converter;
      Assert.IsType<FormatSpecifierConverter>( converter );

      PropertyContext context = new PropertyContext( amount, property );
      Assert.Contains( "Currency", converter.GetStandardValues( context ).Cast<string>() );
      // The listed display name converts to its specifier; "Currency" gives "c".
      Assert.Equal( "c", converter.ConvertFrom( context, null, "Currency" ) );
      // A pattern that is not listed passes as typed.
      Assert.Equal( "0.00", converter.ConvertFrom( context, null, "0.00" ) );

      // "d" is a short date on a date column.
      Column date = new Column( "Date", typeof( DateTime ) );
      // The same converter gives date names here because it reads the data type of the context's
      // column, not of the column it came from.
      Assert.Equal( "Short date", converter.ConvertTo( new PropertyContext( date, property ), null, "d", typeof( string ) ) );
    }

    [Fact]
    public void ManagerTypeConvertersCreateTheChosenEditorAndViewer()
    {
      DesignHost.EnsureResolver();
      Column column = new Column( "Amount", typeof( decimal ) );
      PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( column );

      TypeConverter viewers = properties[ "CellViewerManager" ].Converter;
      Assert.IsType<CellViewerManagerTypeConverter>( viewers );
      Assert.IsType<DateViewer>( viewers.ConvertFrom( "DateViewer" ) );
      // "(None)" gives null, which clears the manager.
      Assert.Null( viewers.ConvertFrom( "(None)" ) );

      TypeConverter editors = properties[ "CellEditorManager" ].Converter;
      Assert.IsType<CellEditorManagerTypeConverter>( editors );
      object editor = editors.ConvertFrom( "NumericEditor" );
      Assert.IsType<NumericEditor>( editor );
      // The editor converts back to the name it was created from.
      Assert.Equal( "NumericEditor", editors.ConvertTo( editor, typeof( string ) ) );
    }

    [Fact]
    public void StatFieldNameListsTheGridColumnsSorted()
    {
      using( DesignHost design = new DesignHost() )
      {
        GridControl grid = design.AddGrid();
        grid.Columns.Add( new Column( "Total", typeof( int ) ) );
        grid.Columns.Add( new Column( "Count", typeof( int ) ) );
        // The summary row is added after the columns, so its cells already exist.
        SummaryRow row = new SummaryRow();
        grid.FooterRows.Add( row );
        SummaryCell cell = ( SummaryCell )row.Cells[ 0 ];

        PropertyDescriptor property = TypeDescriptor.GetProperties( cell )[ "StatFieldName" ];
        Assert.IsType<StatFieldNameConverter>( property.Converter );
        // Columns were added as Total then Count. The list comes back sorted.
        Assert.Equal( new string[] { "Count", "Total" }, property.Converter.GetStandardValues( new PropertyContext( cell, property ) ).Cast<string>() );
      }
    }

    [Fact]
    public void ErrorBehaviorsDropDownEditsTheFlags()
    {
      DesignHost.EnsureResolver();
      UITypeEditor editor = ( UITypeEditor )TypeDescriptor.GetEditor( typeof( ErrorBehaviors ), typeof( UITypeEditor ) );
      Assert.IsType<ErrorBehaviorsUIEditor>( editor );

      // A grid made outside any designer needs the design-time path to be licensed.
      GridControl grid = new DesignHostGrid().Grid;
      PropertyDescriptor property = TypeDescriptor.GetProperties( grid )[ "ErrorBehaviors" ];
      PropertyContext context = new PropertyContext( grid, property );
      Assert.Equal( UITypeEditorEditStyle.DropDown, editor.GetEditStyle( context ) );

      // The user unchecks everything but the cell colour in the drop-down.
      DropDownService service = new DropDownService( list =>
      {
        // "Default" is not offered as a flag. CellToolTip starts checked because the initial value
        // is Default.
        Assert.DoesNotContain( "Default", list.Items.Cast<string>() );
        Assert.True( list.GetItemChecked( list.Items.IndexOf( "CellToolTip" ) ) );

        for( int i = 0; i < list.Items.Count; i++ )
          list.SetItemChecked( i, ( string )list.Items[ i ] == "CellColor" );
      } );
      context.Service = service;

      // The context doubles as service provider; its GetService returns the drop-down service.
      Assert.Equal( ErrorBehaviors.CellColor, editor.EditValue( context, context, ErrorBehaviors.Default ) );
      // Shows the callback ran, and with it the asserts inside it.
      Assert.True( service.Shown );
    }
  }

  /// <summary>
  /// A licensed grid outside any designer (the design-time path unlocks the grid).
  /// </summary>
  internal sealed class DesignHostGrid
  {
    public DesignHostGrid()
    {
      // Constructing the designer is what takes the design-time path; GC.KeepAlive only gives the
      // instance a use.
      GC.KeepAlive( new GridControlDesigner() );
      this.Grid = new GridControl();
    }

    public GridControl Grid { get; private set; }
  }

  /// <summary>
  /// What a property grid hands a converter or editor: the edited object and property, and its
  /// services.
  /// </summary>
  internal sealed class PropertyContext : ITypeDescriptorContext
  {
    public PropertyContext( object instance, PropertyDescriptor property )
    {
      this.Instance = instance;
      this.PropertyDescriptor = property;
    }

    public object Instance { get; private set; }

    public PropertyDescriptor PropertyDescriptor { get; private set; }

    public IContainer Container
    {
      // No container: anything looked up through a container or site finds nothing.
      get { return null; }
    }

    public object Service { get; set; }

    public object GetService( Type serviceType )
    {
      // Returns the one service only when it matches the requested type; every other request gets
      // null.
      return ( ( this.Service != null ) && serviceType.IsInstanceOfType( this.Service ) ) ? this.Service : null;
    }

    public bool OnComponentChanging()
    {
      return true;
    }

    public void OnComponentChanged()
    {
    }
  }

  /// <summary>
  /// The property grid's drop-down: the user's clicks happen while it is open.
  /// </summary>
  internal sealed class DropDownService : IWindowsFormsEditorService
  {
    public DropDownService( Action<CheckedListBox> user )
    {
      m_user = user;
    }

    public bool Shown { get; private set; }

    public void DropDownControl( Control control )
    {
      this.Shown = true;
      // The checked list must be the drop-down control's first child, or the cast fails.
      m_user( ( CheckedListBox )control.Controls[ 0 ] );
    }

    public void CloseDropDown()
    {
    }

    public DialogResult ShowDialog( Form dialog )
    {
      // A dialog is shown for real, modally.
      return dialog.ShowDialog();
    }

    private Action<CheckedListBox> m_user;
  }
}
