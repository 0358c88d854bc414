/*
 * Base for headers-and-footers editor controls. Each instance puts a sealed, empty Style keyed by
 * its runtime type into its own resources. Whenever the control gets a parent grid that has a
 * view, the derived class's PrepareDefaultStyleKey receives that view. Close raises
 * HeadersFootersEditorEvents.ClosedEvent, which HeadersFootersEditorWindow handles by closing
 * itself.
 */
using System;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Xceed.Wpf.DataGrid.FilterCriteria;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Utils.Wpf;

namespace Xceed.Wpf.DataGrid
{
  public abstract class HeadersFootersEditorControlBase : Control
  {
    internal const string GroupLevel = "Group";
    internal const string MasterLevel = "Master";
    internal const string DetailLevel = "Detail";

    static HeadersFootersEditorControlBase()
    {
      // Hooks the grid's read-only parent property for every derived type, so the style key is
      // chosen when a parent grid is assigned.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( HeadersFootersEditorControlBase ), new FrameworkPropertyMetadata( ( PropertyChangedCallback )OnParentDataGridControlChanged ) );
    }

    public HeadersFootersEditorControlBase()
    {
      Type key = this.GetType();

      var styleForDerivedType = new Style( key );
      styleForDerivedType.Seal();
      this.Resources.Add( key, styleForDerivedType );
    }

    protected void Close()
    {
      this.RaiseEvent( new RoutedEventArgs( HeadersFootersEditorEvents.ClosedEvent ) );
    }

    private static void OnParentDataGridControlChanged(
      DependencyObject sender,
      DependencyPropertyChangedEventArgs e )
    {
      var headersFootersEditorControlBase = sender as HeadersFootersEditorControlBase;

      if( headersFootersEditorControlBase == null )
        return;

      var parentDataGridControl = e.NewValue as DataGridControl;

      // Removing the parent grid, or a grid without a view, leaves the current style key
      // unchanged.
      if( parentDataGridControl == null )
        return;

      var view = parentDataGridControl.GetView();

      if( view == null )
        return;

      headersFootersEditorControlBase.PrepareDefaultStyleKey( view );
    }

    /// <summary>
    /// Each derived editor chooses its own default style key for the given view.
    /// </summary>
    protected abstract void PrepareDefaultStyleKey( ViewBase view );
  }
}
