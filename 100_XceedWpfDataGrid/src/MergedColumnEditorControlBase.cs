/*
 * An abstract WPF control base that exposes a MergedHeaders dependency property and chooses its
 * default style once it is placed inside a grid. The static constructor registers MergedHeaders
 * and adds a callback to the inherited parent-grid property. When that property receives a grid
 * that has a view, the subclass's PrepareDefaultStyleKey runs with that view. Changes to
 * MergedHeaders are forwarded to an overridable instance hook, and Close raises the column chooser
 * Closed routed event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  public abstract class MergedColumnEditorControlBase : Control
  {
    static MergedColumnEditorControlBase()
    {
      MergedHeadersProperty = DependencyProperty.Register( "MergedHeaders", typeof( MergedHeaderCollection ), typeof( MergedColumnEditorControlBase ), new PropertyMetadata( null, new PropertyChangedCallback( OnMergedHeadersChanged ) ) );

      // Overriding the metadata on the read-only key lets every instance react when the parent
      // grid is assigned, without subscribing per instance.
      DataGridControl.ParentDataGridControlPropertyKey.OverrideMetadata( typeof( MergedColumnEditorControlBase ), new FrameworkPropertyMetadata( new PropertyChangedCallback( OnParentDataGridControlChanged ) ) );
    }

    public MergedColumnEditorControlBase()
    {
      Type thisType = this.GetType();
      
      // Adds an empty Style, keyed by the runtime type, to this control's own resources; Seal
      // makes it read-only before it is stored.
      Style styleKey = new Style( thisType );
      styleKey.Seal();

      this.Resources.Add( thisType, styleKey );
    }



    public MergedHeaderCollection MergedHeaders
    {
      get
      {
        return ( MergedHeaderCollection )GetValue( MergedHeadersProperty )!;
      }
      set
      {
        SetValue( MergedHeadersProperty, value );
      }
    }
    public static readonly DependencyProperty MergedHeadersProperty;



    private static void OnMergedHeadersChanged( DependencyObject obj, DependencyPropertyChangedEventArgs e )
    {
      MergedColumnEditorControlBase? source = obj as MergedColumnEditorControlBase;
      if( source == null )
        return;

      // Both casts expect a MergedHeaderCollection or null, because the property is registered
      // with that type.
      source.OnMergedHeadersChanged( ( MergedHeaderCollection )e.OldValue, ( MergedHeaderCollection )e.NewValue );
    }

    protected virtual void OnMergedHeadersChanged( MergedHeaderCollection oldMergedHeaders, MergedHeaderCollection newMergedHeaders )
    {
    }



    protected abstract void PrepareDefaultStyleKey( ViewBase view );

    protected void Close()
    {
      this.RaiseEvent( new RoutedEventArgs( ColumnChooserEvents.ClosedEvent ) );
    }



    private static void OnParentDataGridControlChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      MergedColumnEditorControlBase? columnEditor = sender as MergedColumnEditorControlBase;
      if( columnEditor == null )
        return;

      // Returns early when the control leaves a grid (NewValue is null) or the grid has no view,
      // so the style key is prepared only when the control is attached.
      DataGridControl dataGridControl = e.NewValue as DataGridControl;
      if( dataGridControl == null )
        return;

      ViewBase? view = dataGridControl.GetView();
      if( view == null )
        return;

      columnEditor.PrepareDefaultStyleKey( view );
    }
  }
}
