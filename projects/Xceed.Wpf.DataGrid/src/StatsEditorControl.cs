using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  // The statistics editor StatsEditorWindow shows (its template, under the view's ThemeKey, holds the parts):
  // OK applies the edited stat rows (StatRowTemplateBuilder), Cancel closes without applying.
  public class StatsEditorControl : StatsEditorControlBase
  {
    static StatsEditorControl()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( StatsEditorControl ), new FrameworkPropertyMetadata( typeof( StatsEditorControl ) ) );
    }

    public StatsEditorControl()
    {
      this.CommandBindings.Add( new CommandBinding( ApplicationCommands.Save, ( s, e ) => this.Close( true ) ) );
      this.CommandBindings.Add( new CommandBinding( DataGridCommands.CancelEdit, ( s, e ) => this.Close( false ) ) );
    }

    protected override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( StatsEditorControl ), DefaultStyleKeyProperty );
    }
  }
}
