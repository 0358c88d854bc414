/*
 * A toggle button that shows MenuContent in a sliding MaterialHamburgerToast while it is checked.
 * CreateToast runs when the button becomes checked after it has loaded, or on Loaded if it was
 * already checked, and it places the toast according to MenuLocation. The toast's IsOpen is bound
 * two-way to IsChecked, so unchecking the button closes the toast and closing the toast unchecks
 * the button. When the toast raises HideCompleted, RemoveToast detaches it and clears its
 * bindings. MaterialAccent sets MaterialAccentBrush, which in turn sets MaterialForeground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialHamburger : ToggleButton, IMaterialBrushes
  {
    /// <summary>
    /// The toast currently in use, or null when none exists; CreateToast sets it and RemoveToast
    /// clears it.
    /// </summary>
    private MaterialToast _toast;

    /// <summary>
    /// Read only when a toast is built and passed to its constructor, so changing it while a menu
    /// is open does not affect that menu.
    /// </summary>
    public static readonly DependencyProperty CanResizeMenuProperty =
        DependencyProperty.Register( "CanResizeMenu", typeof( bool ), typeof( MaterialHamburger ), new UIPropertyMetadata( false ) );

    public static readonly DependencyProperty CheckedContentProperty =
        DependencyProperty.Register( "CheckedContent", typeof( object ), typeof( MaterialHamburger ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// Becomes the toast's Content; when it is a MaterialHamburgerMenu, it also receives this
    /// button's MenuLocation.
    /// </summary>
    public static readonly DependencyProperty MenuContentProperty =
        DependencyProperty.Register( "MenuContent", typeof( object ), typeof( MaterialHamburger ), new UIPropertyMetadata( null ) );

    /// <summary>
    /// Chooses the toast's corner and sliding direction, and whether the toast's height or its
    /// width follows the owner.
    /// </summary>
    public static readonly DependencyProperty MenuLocationProperty =
        DependencyProperty.Register( "MenuLocation", typeof( HamburgerLocation ), typeof( MaterialHamburger ), new UIPropertyMetadata( HamburgerLocation.Left ) );

    /// <summary>
    /// Passed to each new toast; the size binding in CreateToast uses the toast's owner as its
    /// source.
    /// </summary>
    public static readonly DependencyProperty MenuOwnerProperty =
        DependencyProperty.Register( "MenuOwner", typeof( FrameworkElement ), typeof( MaterialHamburger ), new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty UncheckedContentProperty =
        DependencyProperty.Register( "UncheckedContent", typeof( object ), typeof( MaterialHamburger ), new UIPropertyMetadata( null ) );

    static MaterialHamburger()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialHamburger ), new FrameworkPropertyMetadata( typeof( MaterialHamburger ) ) );
    }

    /// <summary>
    /// Loaded is handled so that a button that is checked before it is in the tree still opens its
    /// menu once it loads.
    /// </summary>
    public MaterialHamburger()
      : base()
    {
      Licenser.VerifyLicense();

      this.Loaded += MaterialHamburger_Loaded;
    }

    public bool CanResizeMenu
    {
      get { return (bool)GetValue( CanResizeMenuProperty ); }
      set { SetValue( CanResizeMenuProperty, value ); }
    }

    public object CheckedContent
    {
      get { return GetValue( CheckedContentProperty ); }
      set { SetValue( CheckedContentProperty, value ); }
    }

    public object MenuContent
    {
      get { return ( GetValue( MenuContentProperty ) ); }
      set { SetValue( MenuContentProperty, value ); }
    }

    public HamburgerLocation MenuLocation
    {
      get { return (HamburgerLocation)GetValue( MenuLocationProperty ); }
      set { SetValue( MenuLocationProperty, value ); }
    }

    public FrameworkElement MenuOwner
    {
      get { return ( (FrameworkElement)GetValue( MenuOwnerProperty ) ); }
      set { SetValue( MenuOwnerProperty, value ); }
    }

    public object UncheckedContent
    {
      get { return GetValue( UncheckedContentProperty ); }
      set { SetValue( UncheckedContentProperty, value ); }
    }

    /// <summary>
    /// A toast is created only after load; before that, MaterialHamburger_Loaded does the work.
    /// Unchecking needs no override, because the IsOpen binding closes the toast and HideCompleted
    /// removes it.
    /// </summary>
    protected override void OnChecked( RoutedEventArgs e )
    {
      base.OnChecked( e );

      if( this.IsLoaded )
      {
        CreateToast();
      }
    }

    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Core.UIAutomation.ButtonAutomationPeer( this );
    }

    /// <summary>
    /// Any previous toast is detached first, so at most one toast is tracked and its two-way
    /// binding no longer drives IsChecked.
    /// </summary>
    private void CreateToast()
    {
      if( _toast != null )
      {
        RemoveToast();
      }

      _toast = new MaterialHamburgerToast( this.MenuOwner, this.CanResizeMenu );

      //The background may be null, but the Material control have a default value, so if the user didn't change it, there is a Background.
      _toast.Background = this.Background;

      // Left and Top both use TopLeft and differ only in the vertical slide. Left and Right set no
      // SlidingDirection, so the toast's own default applies.
      switch( this.MenuLocation )
      {
        case HamburgerLocation.Left:
          _toast.Location = MaterialToastLocationEnum.TopLeft;
          break;
        case HamburgerLocation.Right:
          _toast.Location = MaterialToastLocationEnum.TopRight;
          break;
        case HamburgerLocation.Top:
          _toast.Location = MaterialToastLocationEnum.TopLeft;
          _toast.SlidingDirection = Orientation.Vertical;
          break;
        case HamburgerLocation.Bottom:
          _toast.Location = MaterialToastLocationEnum.BottomLeft;
          _toast.SlidingDirection = Orientation.Vertical;
          break;
      }

      _toast.Content = this.MenuContent;

      // The menu gets the same location so its items slide in from the matching side and its close
      // button is placed opposite.
      var materialHamburgerMenu = this.MenuContent as MaterialHamburgerMenu;
      if( materialHamburgerMenu != null )
      {
        materialHamburgerMenu.MenuLocation = this.MenuLocation;
      }

      _toast.HideCompleted += Toast_HideCompleted;

      // Two-way, so checking or unchecking the button opens or closes the toast, and a toast
      // closed from inside writes false back to IsChecked.
      var bValue = new System.Windows.Data.Binding( System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty.Name )
      {
        Source = this,
        Mode = System.Windows.Data.BindingMode.TwoWay,
      };

      _toast.SetBinding( MaterialToast.IsOpenProperty, bValue );

      // A side menu stretches to the owner's height, and a top or bottom menu stretches to its
      // width. For a Window owner the source is its Content, so the size follows the client area
      // rather than the whole window.
      if( MenuLocation == HamburgerLocation.Left || MenuLocation == HamburgerLocation.Right )
      {
        var height = new System.Windows.Data.Binding( FrameworkElement.ActualHeightProperty.Name )
        {
          Source = ( _toast.GetOwner() ) is Window ? ( ( (Window)( _toast.GetOwner() ) ).Content ) : _toast.GetOwner()
        };

        _toast.SetBinding( MaterialToast.HeightProperty, height );
      }
      else
      {
        System.Windows.Data.Binding width = new System.Windows.Data.Binding( FrameworkElement.ActualWidthProperty.Name )
        {
          Source = ( _toast.GetOwner() ) is Window ? ( ( (Window)( _toast.GetOwner() ) ).Content ) : _toast.GetOwner()
        };

        _toast.SetBinding( MaterialToast.WidthProperty, width );
      }
    }

    /// <summary>
    /// Content is cleared so that MenuContent can be hosted again by the next toast. Clearing
    /// IsOpen stops the discarded toast from changing IsChecked, and the size bindings stop it from
    /// tracking the owner.
    /// </summary>
    private void RemoveToast()
    {
      _toast.Content = null;
      _toast.HideCompleted -= this.Toast_HideCompleted;

      System.Windows.Data.BindingOperations.ClearBinding( _toast, MaterialToast.IsOpenProperty );
      System.Windows.Data.BindingOperations.ClearBinding( _toast, MaterialToast.HeightProperty );
      System.Windows.Data.BindingOperations.ClearBinding( _toast, MaterialToast.WidthProperty );

      _toast = null;
    }

    /// <summary>
    /// The toast is discarded only after its hide animation completes, so the menu stays visible
    /// while it slides out.
    /// </summary>
    private void Toast_HideCompleted( object sender, RoutedEventArgs e )
    {
      RemoveToast();
    }

    /// <summary>
    /// IsChecked is nullable. Only true opens the menu; null and false do nothing.
    /// </summary>
    private void MaterialHamburger_Loaded( object sender, RoutedEventArgs e )
    {
      if( this.IsChecked.HasValue == true )
      {
        if( this.IsChecked.Value == true )
        {
          this.CreateToast();
        }
      }
    }

    #region MaterialAccent

    /// <summary>
    /// Shares MaterialButton's property through AddOwner. A change here updates
    /// MaterialAccentBrush, which then updates MaterialForeground.
    /// </summary>
    public MaterialAccentEnum MaterialAccent
    {
      get { return (MaterialAccentEnum)GetValue( MaterialAccentProperty ); }
      set { SetValue( MaterialAccentProperty, value ); }
    }

    public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialHamburger ),
        new UIPropertyMetadata(
            DefaultMaterialBrushes.DefaultMaterialAccent,
            OnMaterialAccentChanged ) );

    /// <summary>
    /// Forwards the static change callback to the instance's virtual handler, so subclasses can
    /// override the behaviour.
    /// </summary>
    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialHamburger ).OnMaterialAccentChanged(
          (MaterialAccentEnum)( e.OldValue ), (MaterialAccentEnum)( e.NewValue ) );
    }

    /// <summary>
    /// SetCurrentValue changes the brush without replacing any binding or style on
    /// MaterialAccentBrush.
    /// </summary>
    protected virtual void OnMaterialAccentChanged( MaterialAccentEnum oldValue, MaterialAccentEnum newValue )
    {
      SetCurrentValue( MaterialAccentBrushProperty, DefaultMaterialBrushes.GetMaterialAccentBrush( newValue ) );
    }

    #endregion MaterialAccent

    #region MaterialAccentBrush

    public Brush MaterialAccentBrush
    {
      get { return (Brush)GetValue( MaterialAccentBrushProperty ); }
      set { SetValue( MaterialAccentBrushProperty, value ); }
    }

    public static readonly DependencyProperty MaterialAccentBrushProperty
      = MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialHamburger ),
          new UIPropertyMetadata(
              DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ),
              OnMaterialAccentBrushChanged ) );

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialHamburger ).OnMaterialAccentBrushChanged(
          (Brush)( e.OldValue ), (Brush)( e.NewValue ) );
    }

    /// <summary>
    /// The foreground is derived from the new accent brush, so setting MaterialAccentBrush directly
    /// also updates MaterialForeground.
    /// </summary>
    protected virtual void OnMaterialAccentBrushChanged( Brush oldValue, Brush newValue )
    {
      SetCurrentValue( MaterialForegroundProperty, DefaultMaterialBrushes.GetMaterialForeground( newValue ) );
    }

    #endregion MaterialAccentBrush

    #region MaterialForeground

    public Brush MaterialForeground
    {
      get { return (Brush)GetValue( MaterialForegroundProperty ); }
      set { SetValue( MaterialForegroundProperty, value ); }
    }

    public static readonly DependencyProperty MaterialForegroundProperty
      = MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialHamburger ),
          new UIPropertyMetadata(
              DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

    #endregion MaterialForeground
  }
}
