/*
 * Checking this toggle button either opens a popup with a ColumnFilterControl just below the
 * button, or, when the column filter context has auto-filtering off but allows the filter
 * expression editor, opens that editor and unchecks itself again. IsChecked drives the popup's
 * IsOpen. When the popup closes without a button press, IsChecked is pushed back to false. The
 * inherited ColumnFilterContext attached value is watched through weak PropertyChanged
 * subscriptions, which keep the read-only HasFilter and CanFilter properties in step with the
 * current context.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// Represents a light-weight control that displays a popup containing a ColumnFilterControl control for the column it
  /// is generated from.
  /// </summary>
  public class ColumnFilterControlToggleButton : ToggleButton, IWeakEventListener
  {
    private static readonly DependencyPropertyKey HasFilterPropertyKey;
    public static readonly DependencyProperty HasFilterProperty;
    private static readonly DependencyPropertyKey CanFilterPropertyKey;
    public static readonly DependencyProperty CanFilterProperty;

    /// <summary>
    /// Created once per button and reused for every opening; its ColumnFilterControl child is built
    /// in the constructor.
    /// </summary>
    private readonly Popup m_popup = new Popup();

    static ColumnFilterControlToggleButton()
    {
      // Register properties and metadata
      HasFilterPropertyKey = DependencyProperty.RegisterReadOnly( "HasFilter",
        typeof( bool ),
        typeof( ColumnFilterControlToggleButton ),
        new PropertyMetadata( false ) );

      CanFilterPropertyKey = DependencyProperty.RegisterReadOnly( "CanFilter",
        typeof( bool ),
        typeof( ColumnFilterControlToggleButton ),
        new PropertyMetadata( false ) );

      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( ColumnFilterControlToggleButton ),
        new FrameworkPropertyMetadata( typeof( ColumnFilterControlToggleButton ) ) );

      HasFilterProperty = ColumnFilterControlToggleButton.HasFilterPropertyKey.DependencyProperty;
      CanFilterProperty = ColumnFilterControlToggleButton.CanFilterPropertyKey.DependencyProperty;

      // Overriding the attached property's metadata for this type adds a change callback.
      // Subscriptions and both read-only flags are then refreshed whenever the context reaching
      // this button changes, including to null.
      ColumnFilterControl.ColumnFilterContextProperty.OverrideMetadata( typeof( ColumnFilterControlToggleButton ),
        new FrameworkPropertyMetadata( OnColumnFilterContextChanged ) );
    }

    public ColumnFilterControlToggleButton()
      : base()
    {
      // StaysOpen is false, so a click outside closes the popup; the Closed handler then
      // resynchronizes IsChecked.
      m_popup.Closed += new EventHandler( this.OnPopupClosed );
      m_popup.PopupAnimation = PopupAnimation.Slide;
      m_popup.StaysOpen = false;

      m_popup.AllowsTransparency = true;
      // Placed relative to this button; OnChecked sets the vertical offset that puts the popup
      // under it.
      m_popup.PlacementTarget = this;
      m_popup.Placement = PlacementMode.Relative;
      m_popup.Child = new ColumnFilterControl();

      // CloseFilter routed to this button only closes the popup; OnPopupClosed then clears
      // IsChecked unless the button is being pressed.
      this.CommandBindings.Add( new CommandBinding( DataGridCommands.CloseFilter, this.OnCloseFilter ) );
    }

    #region HasFilter Read-Only Property

    public bool HasFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterControlToggleButton.HasFilterProperty );
      }
    }

    private bool CalculateHasFilter()
    {
      var filterContext = ColumnFilterControl.GetColumnFilterContext( this );

      // False when no context is attached.
      return filterContext != null && filterContext.HasFilter;
    }

    private void UpdateHasFilter()
    {
      this.SetValue( ColumnFilterControlToggleButton.HasFilterPropertyKey, this.CalculateHasFilter() );
    }

    #endregion HasFilter Read-Only Property

    #region CanFilter Read-Only Property

    public bool CanFilter
    {
      get
      {
        return ( bool )this.GetValue( ColumnFilterControlToggleButton.CanFilterProperty );
      }
    }

    private bool CalculateCanFilter()
    {
      // CanFilter is true in two cases: auto-filtering is on, so the popup is used, or the
      // expression editor can be opened. With no context it is false.
      var filterContext = ColumnFilterControl.GetColumnFilterContext( this );

      if( filterContext == null )
        return false;

      if( filterContext.IsAutoFilteringEnabled == true )
        return true;

      return ( ColumnFilterControl.CanOpenFilterExpressionEditor( filterContext ) == true );
    }

    private void UpdateCanFilter()
    {
      this.SetValue( ColumnFilterControlToggleButton.CanFilterPropertyKey, this.CalculateCanFilter() );
    }

    #endregion CanFilter Read-Only Property

    protected override void OnChecked( RoutedEventArgs e )
    {
      base.OnChecked( e );

      var filterContext = ColumnFilterControl.GetColumnFilterContext( this );

      // Editor path: the popup is not opened. The uncheck is queued on the dispatcher, so it runs
      // after this OnChecked call returns. SetCurrentValue changes IsChecked without replacing a
      // binding on it.
      if( this.ShouldOpenFilterExpressionEditor( filterContext ) == true )
      {
        System.Diagnostics.Debug.Assert( filterContext.IsAutoFilteringEnabled == false );
        ColumnFilterControl.ShowFilterExpressionEditor( filterContext, this );
        this.Dispatcher.BeginInvoke( new Action( () => this.SetCurrentValue( ToggleButton.IsCheckedProperty, false ) ), DispatcherPriority.Send );
        return;
      }

      var height = this.RenderSize.Height;

      // Offsets the popup by the button's rendered height so it sits beneath the button. For
      // example, a 22-pixel-tall button gives a VerticalOffset of 22; a NaN or infinite height
      // gives 0.
      m_popup.VerticalOffset = ( double.IsInfinity( height ) == false ) && ( double.IsNaN( height ) == false ) ? height : 0d;
      m_popup.IsOpen = true;
    }

    protected override void OnUnchecked( RoutedEventArgs e )
    {
      base.OnUnchecked( e );

      // Closing here also raises Closed, but IsChecked is already false by then.
      m_popup.IsOpen = false;
    }

    protected internal virtual void PrepareDefaultStyleKey( ViewBase view )
    {
      // Resolves the default style key for the given view, so the button takes the style that
      // matches that view.
      ViewBase.SetDefaultStyleKey( this, view, typeof( ColumnFilterControlToggleButton ), FrameworkElement.DefaultStyleKeyProperty );
    }

    private bool ShouldOpenFilterExpressionEditor( ColumnFilterContext filterContext )
    {
      return filterContext != null &&
          filterContext.IsAutoFilteringEnabled == false &&
          ColumnFilterControl.CanOpenFilterExpressionEditor( filterContext ) == true;
    }

    private void OnPopupClosed( object sender, EventArgs e )
    {
      // If the user clicks outside of this control, then the popup should be closed
      // and this ToggleButton should automatically call OnUnchecked so event is not needed
      if( this.IsPressed == true )
        return;

      // This is the only case where we need to update the IsChecked property value.
      // Because, the popup can be closed by resource without user interaction with this ToggleButton.
      this.SetCurrentValue( ToggleButton.IsCheckedProperty, false );
    }

    private void OnCloseFilter( object sender, RoutedEventArgs e )
    {
      m_popup.IsOpen = false;
    }

    private static void OnColumnFilterContextChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      var toggleButton = sender as ColumnFilterControlToggleButton;

      if( toggleButton == null )
        return;

      var oldContext = ( ColumnFilterContext )e.OldValue;
      var newContext = ( ColumnFilterContext )e.NewValue;

      if( oldContext != null )
      {
        // An empty property name subscribes to every property change. The weak manager does not
        // keep the button alive through the context.
        PropertyChangedEventManager.RemoveListener( oldContext, toggleButton, string.Empty );
      }

      if( newContext != null )
      {
        PropertyChangedEventManager.AddListener( newContext, toggleButton, string.Empty );
      }

      // Both flags are recomputed after resubscribing, because the new context, or null, may give
      // different values for each.
      toggleButton.UpdateCanFilter();
      toggleButton.UpdateHasFilter();
    }

    private void OnFilterContextPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      // A null or empty property name means all properties may have changed, so both flags are
      // recomputed.
      if( string.IsNullOrEmpty( propertyName ) == true ||
          ( propertyName == ColumnFilterContext.HasFilterProperty.Name ) )
      {
        this.UpdateHasFilter();
      }

      if( string.IsNullOrEmpty( propertyName ) == true ||
          ( propertyName == ColumnFilterContext.IsAdvancedFilteringEnabledProperty.Name ) ||
          ( propertyName == ColumnFilterContext.IsAutoFilteringEnabledProperty.Name ) ||
          ( propertyName == ColumnFilterContext.AdvancedFilterModeProperty.Name ) )
      {
        this.UpdateCanFilter();
      }
    }

    #region IWeakEventListener Members

    bool IWeakEventListener.ReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      return this.OnReceiveWeakEvent( managerType, sender, e );
    }

    protected virtual bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      if( typeof( PropertyChangedEventManager ) == managerType )
      {
        // Notifications from a context that is no longer the current one are ignored. The method
        // still returns true because the manager type was recognized.
        if( sender == ColumnFilterControl.GetColumnFilterContext( this ) )
        {
          this.OnFilterContextPropertyChanged( sender, ( PropertyChangedEventArgs )e );
        }
      }
      else
      {
        // Any other manager type is reported as unhandled.
        return false;
      }

      return true;
    }

    #endregion IWeakEventListener Members
  }
}
