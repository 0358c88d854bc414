/*
 * The item list shown inside the hamburger toast. Each item that is not already a
 * MaterialHamburgerMenuItem is wrapped in one. MaterialHamburger sets MenuLocation through the
 * internal setter. On each Loaded, the close button is placed on the side opposite the menu unless
 * it was set explicitly. Then, if IsAnimatingItems is true, every generated container is told to
 * slide and fade in, staggered by its index. The accent properties chain exactly as in
 * MaterialHamburger: accent sets accent brush, which sets foreground.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public class MaterialHamburgerMenu : ItemsControl, IMaterialBrushes
  {
    /// <summary>
    /// Right is only the starting value; on Loaded it is replaced according to MenuLocation when
    /// nothing has set it.
    /// </summary>
    public static readonly DependencyProperty CloseButtonLocationProperty =
      DependencyProperty.Register( "CloseButtonLocation", typeof( Location ), typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata( Location.Right ) );

    public static readonly DependencyProperty CloseButtonStyleProperty =
      DependencyProperty.Register( "CloseButtonStyle", typeof( Style ), typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty HeaderProperty =
      DependencyProperty.Register( "Header", typeof( object ), typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata( null ) );

    public static readonly DependencyProperty HeaderTemplateProperty =
      DependencyProperty.Register( "HeaderTemplate", typeof( DataTemplate ), typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata( null ) );

    /// <summary>
    /// When false, StartAnimateItems does nothing and items appear without the slide and fade.
    /// </summary>
    public static readonly DependencyProperty IsAnimatingItemsProperty =
      DependencyProperty.Register( "IsAnimatingItems", typeof( bool ), typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata( true ) );

    /// <summary>
    /// Only MaterialHamburger.CreateToast writes this, through the internal setter. Consumers can
    /// read it but cannot set it.
    /// </summary>
    public static readonly DependencyProperty MenuLocationProperty =
      DependencyProperty.Register( "MenuLocation", typeof( HamburgerLocation ), typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata( HamburgerLocation.Left ) );

    static MaterialHamburgerMenu()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialHamburgerMenu ), new FrameworkPropertyMetadata( typeof( MaterialHamburgerMenu ) ) );
    }

    public MaterialHamburgerMenu()
      : base()
    {
      Licenser.VerifyLicense();

      this.Loaded += MaterialHamburgerMenu_Loaded;
    }

    public Location CloseButtonLocation
    {
      get { return (Location)GetValue( CloseButtonLocationProperty ); }
      set { SetValue( CloseButtonLocationProperty, value ); }
    }

    public Style CloseButtonStyle
    {
      get { return (Style)GetValue( CloseButtonStyleProperty ); }
      set { SetValue( CloseButtonStyleProperty, value ); }
    }

    public object Header
    {
      get { return GetValue( HeaderProperty ); }
      set { SetValue( HeaderProperty, value ); }
    }

    public DataTemplate HeaderTemplate
    {
      get { return (DataTemplate)GetValue( HeaderTemplateProperty ); }
      set { SetValue( HeaderTemplateProperty, value ); }
    }

    public bool IsAnimatingItems
    {
      get { return (bool)GetValue( IsAnimatingItemsProperty ); }
      set { SetValue( IsAnimatingItemsProperty, value ); }
    }

    public HamburgerLocation MenuLocation
    {
      get { return (HamburgerLocation)GetValue( MenuLocationProperty ); }
      internal set { SetValue( MenuLocationProperty, value ); }
    }

    /// <summary>
    /// Items that are already MaterialHamburgerMenuItem are used as their own containers. Any other
    /// item is wrapped by GetContainerForItemOverride.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride( object item )
    {
      return ( item is MaterialHamburgerMenuItem );
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new MaterialHamburgerMenuItem();
    }

    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Core.UIAutomation.GenericAutomationPeer( this );
    }

    /// <summary>
    /// The loop index doubles as the stagger. For example, item 2 starts moving 250 + 2 × 60 = 370
    /// ms after Begin. The menu's current size is the offset, so each item starts one full menu
    /// width or height outside its final position. Indexes without a generated container yield null
    /// and are skipped.
    /// </summary>
    private void StartAnimateItems( HamburgerLocation menuLocation )
    {
      if( this.IsAnimatingItems == true )
      {
        for( int i = 0; i < this.Items.Count; i++ )
        {
          var container = this.ItemContainerGenerator.ContainerFromIndex( i ) as MaterialHamburgerMenuItem;
          if( container != null )
            container.Animate( menuLocation, this.ActualWidth, this.ActualHeight, i );
        }
      }
    }

    /// <summary>
    /// BaseValueSource.Default means no local value, style or binding supplies CloseButtonLocation.
    /// A Right menu gets a Left close button; Left, Top and Bottom get Right. SetCurrentValue
    /// leaves the base source at Default, so this check runs again on every Loaded and follows the
    /// current MenuLocation.
    /// </summary>
    private void MaterialHamburgerMenu_Loaded( object sender, RoutedEventArgs e )
    {
      if( DependencyPropertyHelper.GetValueSource( this, CloseButtonLocationProperty ).BaseValueSource == BaseValueSource.Default )
      {
        var newCloseButtonLocation = ( MenuLocation == HamburgerLocation.Right ) ? Location.Left : Location.Right;
        this.SetCurrentValue( CloseButtonLocationProperty, newCloseButtonLocation );
      }

      // Loaded can fire each time the menu enters the visual tree, so the items animate again on
      // each appearance.
      StartAnimateItems( this.MenuLocation );
    }

    #region MaterialAccent

    public MaterialAccentEnum MaterialAccent
    {
      get { return (MaterialAccentEnum)GetValue( MaterialAccentProperty ); }
      set { SetValue( MaterialAccentProperty, value ); }
    }

    /// <summary>
    /// Shares MaterialButton's property through AddOwner. A change here pushes a matching
    /// MaterialAccentBrush.
    /// </summary>
    public static readonly DependencyProperty MaterialAccentProperty = MaterialButton.MaterialAccentProperty.AddOwner( typeof( MaterialHamburgerMenu ),
        new UIPropertyMetadata(
            DefaultMaterialBrushes.DefaultMaterialAccent,
            OnMaterialAccentChanged ) );

    private static void OnMaterialAccentChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialHamburgerMenu ).OnMaterialAccentChanged(
          (MaterialAccentEnum)( e.OldValue ), (MaterialAccentEnum)( e.NewValue ) );
    }

    /// <summary>
    /// SetCurrentValue keeps any binding or style on MaterialAccentBrush in place.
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
      = MaterialButton.MaterialAccentBrushProperty.AddOwner( typeof( MaterialHamburgerMenu ),
          new UIPropertyMetadata(
              DefaultMaterialBrushes.GetMaterialAccentBrush( DefaultMaterialBrushes.DefaultMaterialAccent ),
              OnMaterialAccentBrushChanged ) );

    private static void OnMaterialAccentBrushChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as MaterialHamburgerMenu ).OnMaterialAccentBrushChanged(
          (Brush)( e.OldValue ), (Brush)( e.NewValue ) );
    }

    /// <summary>
    /// MaterialForeground is recomputed from whichever brush is now current, whether it was set
    /// directly or came from MaterialAccent.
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
      = MaterialButton.MaterialForegroundProperty.AddOwner( typeof( MaterialHamburgerMenu ),
          new UIPropertyMetadata(
              DefaultMaterialBrushes.GetMaterialForeground( DefaultMaterialBrushes.DefaultMaterialAccent ) ) );

    #endregion MaterialForeground
  }
}
