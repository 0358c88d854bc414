using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using Xceed.Editors.Design;
using Xunit;

namespace Xceed.Editors.Tests
{
  /// <summary>
  /// D1: the combo box's, the text box's and the side button's designers, on the framework's design surface, with
  /// their modal dialogs answered from a timer as a user would.
  /// </summary>
  public class DesignerTests
  {
    [Fact]
    public void D1_ComboBoxDesignerSetsItemsThroughItsDialog()
    {
      using( DesignSurface surface = NewSurface() )
      {
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );
        WinComboBox combo = ( WinComboBox )host.CreateComponent( typeof( WinComboBox ) );
        WinComboBoxDesigner designer = Assert.IsType<WinComboBoxDesigner>( host.GetDesigner( combo ) );
        designer.OnSetComponentDefaults();
        Assert.Equal( new string[] { "Column1" }, combo.Columns.GetNames() );
        Assert.Same( combo.DropDownButton, combo.SideButtons[ 0 ] );

        ArrayList changed = Changes( surface );
        DesignerVerb verb = Verb( designer.Verbs, "Set items..." );
        Answer( dialog => AddItems( dialog, DialogResult.OK, "one", "two" ), () => verb.Invoke() );

        Assert.Equal( 2, combo.Items.Count );
        Assert.Equal( "two", combo.Items[ 1 ][ 0 ] );
        Assert.Equal( new string[] { "Columns", "Items" }, changed.ToArray() );

        // Cancelled: the items stay.
        Answer( dialog => AddItems( dialog, DialogResult.Cancel, "three" ), () => verb.Invoke() );
        Assert.Equal( 2, combo.Items.Count );
      }
    }

    [Fact]
    public void D1_ItemsEditorOfTheComboEditsItsItems()
    {
      using( DesignSurface surface = NewSurface() )
      {
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );
        WinComboBox combo = ( WinComboBox )host.CreateComponent( typeof( WinComboBox ) );
        combo.Columns.Add( new ColumnInfo( "Name", typeof( string ) ) );
        combo.Columns.Add( new ColumnInfo( "Price", typeof( int ) ) );
        combo.Items.Add( "old", 1 );

        // The property browser: the Items property's editor, the combo's designer answering for the services.
        PropertyDescriptor items = TypeDescriptor.GetProperties( combo )[ "Items" ];
        UITypeEditor editor = ( UITypeEditor )items.GetEditor( typeof( UITypeEditor ) );
        Assert.IsType<ItemsUIEditor>( editor );
        Context context = new Context( combo, items );
        Assert.Equal( UITypeEditorEditStyle.Modal, editor.GetEditStyle( context ) );

        object result = null;
        Answer( dialog => AddItems( dialog, DialogResult.OK, "new" ),
          () => result = editor.EditValue( context, ( IServiceProvider )host.GetDesigner( combo ), combo.Items ) );

        Assert.Same( combo.Items, result );
        Assert.Equal( 2, combo.Items.Count );
        Assert.Equal( new object[] { "old", 1 }, combo.Items[ 0 ].Values );
        Assert.Equal( "new", combo.Items[ 1 ][ "Name" ] );
      }
    }

    /// <summary>
    /// The columns collection editor, its form shown through the combo's designer: edited columns are committed,
    /// duplicate names (compared without their surrounding spaces) refused. (Its new-column path reads the items of
    /// the framework's collection form through their "Value" property, which Mono's form items do not have.)
    /// </summary>
    [Fact]
    public void D1_ColumnsEditorCommitsColumnsAndRefusesDuplicateNames()
    {
      using( DesignSurface surface = NewSurface() )
      {
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );
        WinComboBox combo = ( WinComboBox )host.CreateComponent( typeof( WinComboBox ) );
        combo.Columns.Add( new ColumnInfo( "Column1", typeof( string ) ) );
        combo.Columns.Add( new ColumnInfo( "Name", typeof( string ) ) );
        ColumnInfo first = combo.Columns[ 0 ];
        ColumnInfo second = combo.Columns[ 1 ];

        TestColumnsCollectionEditor editor = new TestColumnsCollectionEditor();
        Answer( form =>
        {
          Assert.Throws<InvalidOperationException>( () => editor.Commit( combo.Columns, new object[] { first, second, new ColumnInfo( " Name", typeof( int ) ) } ) );
          editor.Commit( combo.Columns, new object[] { second, new ColumnInfo( "Price", typeof( decimal ) ) } );
          form.DialogResult = DialogResult.Cancel;
          return true;
        }, () => editor.EditValue( new Context( combo, TypeDescriptor.GetProperties( combo )[ "Columns" ] ), ( IServiceProvider )host.GetDesigner( combo ), combo.Columns ) );

        Assert.Equal( new string[] { "Name", "Price" }, combo.Columns.GetNames() );
      }
    }

    static DesignerTests()
    {
      // Mono's ControlDesigner does not implement InheritanceAttribute (read by WinButtonDesigner.Initialize through
      // Inherited): the side button gets the same designer with it answered.
      TypeDescriptor.AddAttributes( typeof( WinButton ), new DesignerAttribute( typeof( MonoWinButtonDesigner ), typeof( IDesigner ) ) );
    }

    [Fact]
    public void D1_ButtonDesignerChangesTheButtonTypeThroughItsDialog()
    {
      using( DesignSurface surface = NewSurface() )
      {
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );
        WinButton button = ( WinButton )host.CreateComponent( typeof( WinButton ) );
        ( ( Form )host.RootComponent ).Controls.Add( button );
        ComponentDesigner designer = ( ComponentDesigner )host.GetDesigner( button );
        ArrayList changed = Changes( surface );

        Answer( dialog =>
        {
          if( !( dialog is ButtonTypeSelector ) )
            return false;

          // The user picks the "Combo" background and the "Check" image in the dialog's two grids, then OK.
          Select( dialog, "Combo" );
          Select( dialog, "Check" );
          Control ok = Find( dialog, control => control is WinButton && control.Text == "OK" );
          System.Drawing.Point point = ok.PointToScreen( new System.Drawing.Point( ok.Width / 2, ok.Height / 2 ) );
          Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );
          return true;
        }, () => Verb( designer.Verbs, "Change Type..." ).Invoke() );

        Assert.Equal( new ButtonType( ButtonBackgroundImageType.Combo, ButtonImageType.Check ), button.ButtonType );
        Assert.Contains( "ButtonType", changed.ToArray() );
      }
    }

    /// <summary>
    /// "Set mask..." and the Mask property's editor: the change is reported while the old mask and text still stand, so
    /// an undo snapshot keeps them.
    /// </summary>
    [Fact]
    public void D1_SetMaskVerbReportsTheChangeBeforeClearingTheOldMask()
    {
      using( DesignSurface surface = NewSurface() )
      {
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );
        WinTextBox box = ( WinTextBox )host.CreateComponent( typeof( WinTextBox ) );
        ArrayList snapshots = Snapshots( surface, box.TextBoxArea );

        Answer( ChooseMask, () => Verb( ( ( ComponentDesigner )host.GetDesigner( box ) ).Verbs, "Set mask..." ).Invoke() );

        Assert.Equal( new object[] { "999 123" }, snapshots.ToArray() );
        Assert.Equal( "(999) 999-9999", box.TextBoxArea.Mask );
      }
    }

    [Fact]
    public void D1_MaskEditorReportsTheChangeBeforeClearingTheOldMask()
    {
      using( DesignSurface surface = NewSurface() )
      {
        IDesignerHost host = ( IDesignerHost )surface.GetService( typeof( IDesignerHost ) );
        WinComboBox combo = ( WinComboBox )host.CreateComponent( typeof( WinComboBox ) );
        ArrayList snapshots = Snapshots( surface, combo.TextBoxArea );
        PropertyDescriptor mask = TypeDescriptor.GetProperties( combo.TextBoxArea )[ "Mask" ];
        IServiceProvider services = ( IServiceProvider )host.GetDesigner( combo );

        object result = null;
        Answer( ChooseMask, () => result = ( ( UITypeEditor )mask.GetEditor( typeof( UITypeEditor ) ) ).EditValue(
          new Context( combo.TextBoxArea, mask ) { Services = services }, services, "999" ) );

        Assert.Equal( new object[] { "999 123" }, snapshots.ToArray() );
        Assert.Equal( "(999) 999-9999", result );
        Assert.Equal( "(999) 999-9999", combo.TextBoxArea.Mask );
      }
    }

    /// <summary>
    /// Gives the area the mask "999" and the text "123", and notes them at each change reported.
    /// </summary>
    private static ArrayList Snapshots( DesignSurface surface, TextBoxArea area )
    {
      area.Mask = "999";
      area.RawText = "123";
      ArrayList snapshots = new ArrayList();
      IComponentChangeService changes = ( IComponentChangeService )surface.GetService( typeof( IComponentChangeService ) );
      changes.ComponentChanging += delegate { snapshots.Add( area.Mask + " " + area.RawText ); };
      return snapshots;
    }

    /// <summary>
    /// In the mask dialog: types a new mask in its mask box, as a user, then OK.
    /// </summary>
    private static bool ChooseMask( Form dialog )
    {
      if( !( dialog is MaskSelector ) )
        return false;

      ( ( WinTextBox )Find( dialog, control => control.Name == "tbxMaskText" ) ).TextBoxArea.Text = "(999) 999-9999";
      dialog.DialogResult = DialogResult.OK;
      return true;
    }

    private static void Select( Control dialog, string description )
    {
      foreach( Control control in Controls( dialog ) )
      {
        Xceed.Grid.GridControl grid = control as Xceed.Grid.GridControl;
        if( grid == null )
          continue;

        foreach( Xceed.Grid.DataRow row in grid.DataRows )
        {
          if( description.Equals( row.Cells[ "Description" ].Value ) )
          {
            grid.SelectedRows.Clear();
            grid.SelectedRows.Add( row );
            return;
          }
        }
      }

      throw new Xunit.Sdk.XunitException( "no row " + description );
    }

    private static Control Find( Control parent, Predicate<Control> match )
    {
      return Controls( parent ).Find( match );
    }

    private static System.Collections.Generic.List<Control> Controls( Control parent )
    {
      System.Collections.Generic.List<Control> all = new System.Collections.Generic.List<Control>();
      foreach( Control child in parent.Controls )
      {
        all.Add( child );
        all.AddRange( Controls( child ) );
      }

      return all;
    }

    private static DesignSurface NewSurface()
    {
      Harness.Unlock();
      DesignSurface surface = new DesignSurface();
      surface.BeginLoad( typeof( Form ) );
      return surface;
    }

    private static ArrayList Changes( DesignSurface surface )
    {
      ArrayList changed = new ArrayList();
      IComponentChangeService changes = ( IComponentChangeService )surface.GetService( typeof( IComponentChangeService ) );
      changes.ComponentChanged += delegate( object sender, ComponentChangedEventArgs e ) { changed.Add( e.Member.Name ); };
      return changed;
    }

    private static DesignerVerb Verb( DesignerVerbCollection verbs, string text )
    {
      foreach( DesignerVerb verb in verbs )
      {
        if( verb.Text == text )
          return verb;
      }

      throw new Xunit.Sdk.XunitException( "no verb " + text );
    }

    /// <summary>
    /// In the items dialog: types each value in the insertion row's first cell, as a user, then closes the dialog.
    /// </summary>
    private static bool AddItems( Form dialog, DialogResult result, params string[] values )
    {
      ItemsSelector selector = dialog as ItemsSelector;
      if( selector == null )
        return false;

      Xceed.Grid.InsertionRow insertion = null;
      foreach( Xceed.Grid.Row row in selector.Grid.FixedHeaderRows )
        insertion = ( row as Xceed.Grid.InsertionRow ) ?? insertion;

      foreach( string value in values )
      {
        insertion.Cells[ 0 ].Value = value;
        insertion.EndEdit();
      }

      selector.DialogResult = result;
      return true;
    }

    /// <summary>
    /// Runs an action that opens a modal window and lets answer deal with it (true once done).
    /// </summary>
    private static void Answer( Func<Form, bool> answer, Action action )
    {
      bool answered = false;
      Exception failure = null;
      int ticks = 0;
      ArrayList before = new ArrayList( Application.OpenForms );

      using( Timer timer = new Timer() )
      {
        timer.Interval = 50;
        timer.Tick += delegate
        {
          foreach( Form open in new ArrayList( Application.OpenForms ) )
          {
            if( before.Contains( open ) || !open.Visible )
              continue;

            // Stopped while answering: the answer may pump messages (a click).
            timer.Stop();

            try
            {
              // Unanswered after 10 s: the window is closed, so the test fails instead of hanging.
              if( ++ticks > 200 )
                open.Close();
              else if( answer( open ) )
                answered = true;
              else
              {
                timer.Start();
                continue;
              }
            }
            catch( Exception error )
            {
              failure = error;
              open.Close();
            }

            return;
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

    private sealed class Context : ITypeDescriptorContext
    {
      public Context( object instance, PropertyDescriptor property )
      {
        this.Instance = instance;
        this.PropertyDescriptor = property;
      }

      public object Instance { get; private set; }

      public PropertyDescriptor PropertyDescriptor { get; private set; }

      public IContainer Container
      {
        get { return null; }
      }

      public void OnComponentChanged()
      {
      }

      public bool OnComponentChanging()
      {
        return true;
      }

      public IServiceProvider Services { get; set; }

      public object GetService( Type serviceType )
      {
        return ( this.Services == null ) ? null : this.Services.GetService( serviceType );
      }
    }
  }

  internal sealed class MonoWinButtonDesigner : WinButtonDesigner
  {
    protected override InheritanceAttribute InheritanceAttribute
    {
      get { return InheritanceAttribute.NotInherited; }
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
}
