/*
 * Base class for stats editor controls. Each instance registers an empty style keyed by its own
 * runtime type. Once it is given a parent grid that has a view, the subclass chooses a default
 * style key for that view. Close stores the apply choice and then raises the closed routed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Utils.Wpf;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public abstract class StatsEditorControlBase : Control
  {
    static StatsEditorControlBase()
    {
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( StatsEditorControlBase ),
        new FrameworkPropertyMetadata( OnParentDataGridControlChanged ) );
    }

    public StatsEditorControlBase()
    {
      Type stylp = this.GetType();

      // Implicit style to inherit from the user theme
      Style implicitStyle = new Style( stylp );
      implicitStyle.Seal();

      this.Resources.Add( stylp, implicitStyle );
    }

    internal StatRowTemplateBuilder StatRowTemplateBuilder { get; set; }

    internal bool ShouldApplyChanges { get; set; }

    protected void Close( bool applyChanges )
    {
      // The flag is set before the event is raised, so handlers that close the host, and callers
      // that read ShouldApplyChanges later, see this choice.
      this.ShouldApplyChanges = applyChanges;
      this.RaiseEvent( new RoutedEventArgs( StatsEditorEvents.ClosedEvent ) );
    }

    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      StatsEditorControlBase statsEditorControl = sender as StatsEditorControlBase;
      if( statsEditorControl == null )
        return;

      // A null new value, for example when the control is detached, leaves the current style key
      // alone.
      DataGridControl dataGridControl = e.NewValue as DataGridControl;
      if( dataGridControl == null )
        return;

      ViewBase view = dataGridControl.GetView();

      if( view == null )
        return;

      statsEditorControl.PrepareDefaultStyleKey( view );
    }

    protected abstract void PrepareDefaultStyleKey( ViewBase view );
  }
}
