/*
 * Hosts resizable child windows as a selectable items collection, wrapping each plain item in a
 * ResizableChildWindow. Each prepared window gets a starting Z order from its index, plus mouse
 * and close handlers. Clicking a window activates it, raises it above the rest and selects its
 * item. Closing a window removes its item from an IList ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Collections;
using Xceed.Wpf.Toolkit.Core;

namespace Xceed.Wpf.Toolkit
{
  public class WindowItemsControl : Selector
  {
    protected override DependencyObject GetContainerForItemOverride()
    {
      return new ResizableChildWindow();
    }

    /// <summary>
    /// An item that is already a ResizableChildWindow serves as its own container.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride( object item )
    {
      return ( item is ResizableChildWindow );
    }

    protected override void PrepareContainerForItemOverride( DependencyObject element, object item )
    {
      base.PrepareContainerForItemOverride( element, item );
      var childWindow = ( element as ResizableChildWindow );
      // Starting stack order follows item order: index 2 starts at ZIndex 2, above items 0 and 1.
      childWindow.SetCurrentValue( Panel.ZIndexProperty, this.ItemContainerGenerator.IndexFromContainer( element ) );

      childWindow.PreviewMouseLeftButtonDown += OnChildWindowPreviewMouseLeftButtonDown;
      childWindow.Closed += OnChildWindowClosed;

      DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty( Panel.ZIndexProperty, typeof( ResizableChildWindow ) );
      dpd.AddValueChanged( childWindow, new EventHandler( OnZIndexChanged ) );
    }

    private void OnZIndexChanged( object sender, EventArgs e )
    {
    }

    protected override void ClearContainerForItemOverride( DependencyObject element, object item )
    {
      base.ClearContainerForItemOverride( element, item );
      var childWindow = ( element as ResizableChildWindow );
      // Detaches the handlers attached in PrepareContainerForItemOverride.
      childWindow.PreviewMouseLeftButtonDown -= OnChildWindowPreviewMouseLeftButtonDown;
      childWindow.Closed -= OnChildWindowClosed;

      DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty( Panel.ZIndexProperty, typeof( ResizableChildWindow ) );
      dpd.RemoveValueChanged( childWindow, new EventHandler( OnZIndexChanged ) );
    }

    private void OnChildWindowPreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
    {
      if( this.SelectedItem != null )
      {
        var oldWindow = this.ItemContainerGenerator.ContainerFromItem( this.SelectedItem ) as ResizableChildWindow;
        oldWindow.SetIsActiveInternal( false );
      }

      var newWindow = ( sender as ResizableChildWindow );
      newWindow.SetIsActiveInternal( true );
      this.UpdateZIndexes( newWindow );

      var newSelectedItem = this.ItemContainerGenerator.ItemFromContainer( newWindow );
      if( this.SelectedItem != newSelectedItem )
      {
        // Written only when it differs, so clicking the already selected window raises no
        // selection change.
        this.SetCurrentValue( Selector.SelectedItemProperty, newSelectedItem );
      }
    }

    private void OnChildWindowClosed( object sender, EventArgs e )
    {
      var window = this.ItemsSource as IList;
      if( window != null )
        window.Remove( window.Contains( sender ) ? sender : ( sender as ResizableChildWindow ).Content );
    }

    private void UpdateZIndexes( ResizableChildWindow window )
    {
      // Every window above this one drops by one, and this one takes the old maximum. With Z
      // values 0, 1, 2 and a click on 0, the others become 0 and 1 and the clicked window gets 2.
      // Clicking the top window changes nothing.
      var zIndex = ( int )window.GetValue( Panel.ZIndexProperty );

      int max = 0;
      foreach( var item in this.Items )
      {
        var depObj = this.ItemContainerGenerator.ContainerFromItem( item );
        var current = ( int )depObj.GetValue( Panel.ZIndexProperty );
        if( current > zIndex )
          depObj.SetCurrentValue( Panel.ZIndexProperty, current - 1 );

        if( current > max )
          max = current;
      }//for each item

      window.SetCurrentValue( Panel.ZIndexProperty, max );
    }



  }//end of class
}//end of namespace
