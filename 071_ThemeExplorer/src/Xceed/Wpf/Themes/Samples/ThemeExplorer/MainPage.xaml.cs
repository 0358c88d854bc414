/*
 * Lets the user pick a theme from a combo box and applies it to the whole application, the data
 * grid and a set of sample controls. Each combo item's Selected handler stores the choice in
 * currentTheme, shows the accent color panel only for the two Metro themes, and starts an update.
 * UpdateThemeForStandardControls replaces the application's merged theme dictionary, switches the
 * grid's view and theme, then recolors the sample borders, all driven by switches on currentTheme.
 * The Metro themes are rebuilt whenever the accent brush picked in the color list box changes. The
 * page also feeds the grid the Songs view, keeps a placeholder in the search box and opens
 * "_blank" hyperlinks outside the app.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Data;
using Xceed.Wpf.DataGrid;
using System.Diagnostics;
using Xceed.Wpf.DataGrid.Views;
using Xceed.Wpf.DataGrid.Samples.SampleData;
using Xceed.Wpf.DataGrid.Converters;
using Xceed.Wpf.DataGrid.FilterControls;

namespace Xceed.Wpf.Themes.Samples.ThemeExplorer
{
  public partial class MainPage : Page
  {

    /// <summary>
    /// DataContext is set to the page itself, so XAML bindings such as the one for Songs resolve
    /// against this instance.
    /// </summary>
    public MainPage()
    {
      this.Loaded += new RoutedEventHandler( MainPage_Loaded );

      this.DataContext = this;

      InitializeComponent();
    }

    #region Properties

    #region MetroAccentBrush Property

    /// <summary>
    /// Stays null until a brush is picked in the color list box, and Metro dictionaries are built
    /// with whatever it holds at that moment.
    /// </summary>
    private Brush _metroAccentBrush = null;
    /// <summary>
    /// Only a different brush triggers UpdateMetroTheme, so picking the same brush again rebuilds
    /// nothing.
    /// </summary>
    private Brush MetroAccentBrush
    {
      get
      {
        return _metroAccentBrush;
      }
      set
      {
        if( _metroAccentBrush != value )
        {
          _metroAccentBrush = value;

          //Update only the metro themes
          UpdateMetroTheme();
        }
      }
    }
    #endregion

    #endregion

    #region Songs Property

    /// <summary>
    /// Each read asks DataProvider for the music library data set and returns the default DataView
    /// of its "Songs" table, which is what the grid binds to.
    /// </summary>
    public DataView Songs
    {
      get
      {
        return DataProvider.GetMusicLibraryDataSet().Tables[ "Songs" ].DefaultView;
      }
    }

    #endregion

    private void MainPage_Loaded( object sender, RoutedEventArgs e )
    {
      // Setting the index fires the Selected handler of the first combo item, so an initial theme
      // is applied once the page has loaded and UpdateMetroTheme's IsLoaded check can pass.
      this.themeComboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// The non-Metro handlers differ only in the enum value. For System, GetCurrentThemeType
    /// returns null, which matches no dictionary, so UpdateCoreTheme clears the merged dictionaries
    /// and adds nothing. The grid then gets a null theme and the sample borders take the default
    /// branch.
    /// </summary>
    private void SystemComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.System;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void Windows7ComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.Windows7;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void Windows10ComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
        this.currentTheme = ThemesEnum.Windows10;
        this.AccentColorPanel.Visibility = Visibility.Collapsed;
        this.UpdateNewTheme();
    }

    /// <summary>
    /// The Metro handlers show the accent panel and go through UpdateMetroTheme, which waits until
    /// the page has loaded, unlike the direct UpdateNewTheme calls.
    /// </summary>
    private void MetroLightComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.MetroLight;
      this.AccentColorPanel.Visibility = Visibility.Visible;
      this.UpdateMetroTheme();
    }

    private void MetroDarkComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.MetroDark;
      this.AccentColorPanel.Visibility = Visibility.Visible;
      this.UpdateMetroTheme();
    }

    private void LiveExplorerComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.LiveExplorer;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void MediaComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.Media;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void GlassComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.Glass;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void Office2007BlueComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.Office2007_Blue;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void Office2007SilverComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.Office2007_Silver;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    private void Office2007BlackComboBoxItem_Selected( object sender, RoutedEventArgs e )
    {
      this.currentTheme = ThemesEnum.Office2007_Black;
      this.AccentColorPanel.Visibility = Visibility.Collapsed;
      this.UpdateNewTheme();
    }

    /// <summary>
    /// Only a Brush item changes the accent. Clearing the selection or selecting a non-brush item
    /// leaves the previous accent in place.
    /// </summary>
    private void OnColorListBoxSelectionChanged( object sender, RoutedEventArgs e )
    {
      ListBox listBox = sender as ListBox;
      if( listBox != null )
      {
        var selectedAccentBrush = listBox.SelectedItem as Brush;
        if( selectedAccentBrush != null )
        {
          this.MetroAccentBrush = selectedAccentBrush;
        }
      }
    }

    /// <summary>
    /// Kept so that Unchecked stops the same storyboard that Checked started. It is null until the
    /// first check.
    /// </summary>
    private Storyboard progressStoryboard;

    private void animatedProgressToggleButton_Checked( object sender, RoutedEventArgs e )
    {
       this.progressStoryboard = this.rootLayout.Resources[ "animatedProgressBarStoryboard" ] as Storyboard;
       this.progressStoryboard.Begin();
    }

    private void animatedProgressToggleButton_Unchecked( object sender, RoutedEventArgs e )
    {
      // The null check covers an Unchecked event that arrives before any Checked.
      if( this.progressStoryboard != null )
      {
        this.progressStoryboard.Stop();
      }
    }

    /// <summary>
    /// Set by each Selected handler before the update starts. Every switch below reads it to decide
    /// the dictionary, grid theme and border colors.
    /// </summary>
    private ThemesEnum currentTheme;

    /// <summary>
    /// Placeholder text for the search box. The two focus handlers swap it in and out.
    /// </summary>
    public static string DefaultSearchString = "type in your search";

    private void TextBox_PreviewGotKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e )
    {
      TextBox tb = sender as TextBox;
      // The text is cleared only when it equals the placeholder exactly, so text the user typed
      // survives a change of focus.
      if( tb != null && tb.Text == DefaultSearchString )
      {
        tb.Text = string.Empty;
      }
    }

    private void TextBox_PreviewLostKeyboardFocus( object sender, KeyboardFocusChangedEventArgs e )
    {
      TextBox tb = sender as TextBox;
      // The placeholder comes back only for null or empty text. Text made only of whitespace is
      // kept.
      if( tb != null && string.IsNullOrEmpty( tb.Text ) )
      {
        tb.Text = DefaultSearchString;
      }
    }

    private void HandleHyperlinkRequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      // Only links that target "_blank" are started through Process.Start and marked handled. Any
      // exception from starting the process is swallowed, and the event is still handled. Other
      // targets are left to normal navigation.
      if( e.Target == "_blank" )
      {
        try
        {
          string url = e.Uri.ToString();
          System.Diagnostics.Process.Start( new ProcessStartInfo( url ) );
        }
        catch
        {
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Serves both the Metro Selected handlers and the accent setter, and returns without doing
    /// anything until the page has loaded.
    /// </summary>
    private void UpdateMetroTheme()
    {
      if( !this.IsLoaded )
        return;

      //Update the core theme (build appropriate Metro theme)
      this.UpdateNewTheme();
    }
      
    private void UpdateNewTheme()
    {
      //Update the core theme (Apply the appropriate theme to the standard controls)
      this.UpdateThemeForStandardControls();
    }

    /// <summary>
    /// The view is replaced only when its type differs from viewType, taking the instance from the
    /// page resources keyed "tableViewResource" or "tableflowViewResource". Any other viewType
    /// leaves the view alone. The theme is assigned only when it differs from the current one.
    /// </summary>
    private void SetDataGridTheme( Type viewType, Theme newTheme )
    {
      if( this.dataGrid != null )
      {
        if( viewType == typeof( TableView ) )
        {
          if( ( this.dataGrid.View == null ) || ( this.dataGrid.View.GetType() != typeof( TableView ) ) )
          {
            this.dataGrid.View = this.TryFindResource( "tableViewResource" ) as TableView;
          }
        }
        else if( viewType == typeof( TableflowView ) )
        {
          if( ( this.dataGrid.View == null ) || ( this.dataGrid.View.GetType() != typeof( TableflowView ) ) )
          {
            this.dataGrid.View = this.TryFindResource( "tableflowViewResource" ) as TableflowView;
          }
        }

        if( this.dataGrid.View.Theme != newTheme )
        {
          this.dataGrid.View.Theme = newTheme;
        }
      }
    }

    /// <summary>
    /// Order is core dictionaries first, then the grid view and theme, then the sample border
    /// colors.
    /// </summary>
    private void UpdateThemeForStandardControls()
    {
      //Update the core theme resource dictionaries
      this.UpdateCoreTheme();

      // Glass is the only theme shown in TableView; every other theme uses TableflowView. Glass
      // gives TableView with GlassTheme, while Media gives TableflowView with WMP11Theme.
      this.SetDataGridTheme( ( this.currentTheme != ThemesEnum.Glass ) ? typeof( TableflowView ) : typeof( TableView ), this.GetDataGridNewTheme() ); 
      
      this.UpdateStandardControlsSampleData();
    }

    private void UpdateCoreTheme()
    {
      // Matches on exact runtime type, so a dictionary of a derived type does not count as the
      // current theme.
      var newTheme = System.Windows.Application.Current.Resources.MergedDictionaries.FirstOrDefault( x => x.GetType() == GetCurrentThemeType() );
      // The dictionaries are rebuilt when no dictionary matches, or when the matching Metro
      // dictionary holds a different accent brush object. With MetroDark built on brush A and
      // brush B picked, the brushes differ, so everything is cleared and a new MetroDark
      // dictionary built on B is added.
      if( ( newTheme == null ) |
          ( ( newTheme is Metro.MetroThemeResourceDictionaryBase ) && ( ( Metro.MetroThemeResourceDictionaryBase ) newTheme ).AccentBrush != MetroAccentBrush ) )
      {
        // Clear removes every merged dictionary, not only theme ones, before the new theme goes
        // in.
        System.Windows.Application.Current.Resources.MergedDictionaries.Clear();

        //Build up the new core theme
        newTheme = GetNewCoreTheme();
        // GetNewCoreTheme returns null for System, which leaves the merged dictionaries empty.
        if( newTheme != null )
          System.Windows.Application.Current.Resources.MergedDictionaries.Add( newTheme );
      }
      else
      {
        //Remove other themes
        var unamtchingResources = System.Windows.Application.Current.Resources.MergedDictionaries.Where( x => x.GetType() != GetCurrentThemeType() ).ToList();
        foreach( var unmatchingResource in unamtchingResources )
        {
          System.Windows.Application.Current.Resources.MergedDictionaries.Remove( unmatchingResource );
        }
      }
    }

    /// <summary>
    /// Maps currentTheme to the core theme dictionary type. System, and any value not listed,
    /// returns null.
    /// </summary>
    private Type GetCurrentThemeType()
    {
      switch( this.currentTheme )
      {
        case ThemesEnum.Office2007_Black: return typeof( Xceed.Wpf.Themes.Office2007.Office2007BlackResourceDictionary );
        case ThemesEnum.Office2007_Blue: return typeof( Xceed.Wpf.Themes.Office2007.Office2007BlueResourceDictionary );
        case ThemesEnum.Office2007_Silver: return typeof( Xceed.Wpf.Themes.Office2007.Office2007SilverResourceDictionary );
        case ThemesEnum.LiveExplorer: return typeof( Xceed.Wpf.Themes.LiveExplorer.LiveExplorerResourceDictionary );
        case ThemesEnum.Media: return typeof( Xceed.Wpf.Themes.Media.MediaResourceDictionary );
        case ThemesEnum.Glass: return typeof( Xceed.Wpf.Themes.Glass.GlassResourceDictionary );
        case ThemesEnum.Windows7: return typeof( Xceed.Wpf.Themes.Windows7.Windows7ResourceDictionary );
        case ThemesEnum.Windows10: return typeof( Xceed.Wpf.Themes.Windows10.Windows10ResourceDictionary );
        case ThemesEnum.MetroDark: return typeof( Xceed.Wpf.Themes.Metro.MetroDarkThemeResourceDictionary );
        case ThemesEnum.MetroLight: return typeof( Xceed.Wpf.Themes.Metro.MetroLightThemeResourceDictionary );
      }

      return null;
    }

    /// <summary>
    /// Builds a new core theme dictionary with its license key set on each call. The Metro
    /// constructors receive the current MetroAccentBrush.
    /// </summary>
    private ResourceDictionary GetNewCoreTheme()
    {
      switch( this.currentTheme )
      {
        case ThemesEnum.Office2007_Black: return new Xceed.Wpf.Themes.Office2007.Office2007BlackResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.Office2007_Blue: return new Xceed.Wpf.Themes.Office2007.Office2007BlueResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.Office2007_Silver: return new Xceed.Wpf.Themes.Office2007.Office2007SilverResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.LiveExplorer: return new Xceed.Wpf.Themes.LiveExplorer.LiveExplorerResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.Media: return new Xceed.Wpf.Themes.Media.MediaResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.Glass: return new Xceed.Wpf.Themes.Glass.GlassResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.Windows7: return new Xceed.Wpf.Themes.Windows7.Windows7ResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.Windows10: return new Xceed.Wpf.Themes.Windows10.Windows10ResourceDictionary() { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.MetroDark: return new Xceed.Wpf.Themes.Metro.MetroDarkThemeResourceDictionary( this.MetroAccentBrush ) { LicenseKey = "<THEMES-LICENSE-KEY>" };
        case ThemesEnum.MetroLight: return new Xceed.Wpf.Themes.Metro.MetroLightThemeResourceDictionary( this.MetroAccentBrush ) { LicenseKey = "<THEMES-LICENSE-KEY>" };
      }

      return null;
    }

    /// <summary>
    /// Returns the grid theme for currentTheme, or null for System. Media maps to WMP11Theme, and
    /// Windows7 comes from the Views namespace rather than ThemePack. The Metro grid themes get a
    /// Clone of the accent brush, so the grid holds its own copy, separate from the brush given to
    /// the core dictionary.
    /// </summary>
    private Xceed.Wpf.DataGrid.Views.Theme GetDataGridNewTheme()
    {
      switch( this.currentTheme )
      {
        case ThemesEnum.Office2007_Black: return new Xceed.Wpf.DataGrid.ThemePack.Office2007BlackTheme();
        case ThemesEnum.Office2007_Blue: return new Xceed.Wpf.DataGrid.ThemePack.Office2007BlueTheme();
        case ThemesEnum.Office2007_Silver: return new Xceed.Wpf.DataGrid.ThemePack.Office2007SilverTheme();
        case ThemesEnum.LiveExplorer: return new Xceed.Wpf.DataGrid.ThemePack.LiveExplorerTheme();
        case ThemesEnum.Media: return new Xceed.Wpf.DataGrid.ThemePack.WMP11Theme();
        case ThemesEnum.Glass: return new Xceed.Wpf.DataGrid.ThemePack.GlassTheme();
        case ThemesEnum.Windows7: return new Xceed.Wpf.DataGrid.Views.Windows7Theme();
        case ThemesEnum.Windows10: return new Xceed.Wpf.DataGrid.ThemePack.Windows10Theme();
        case ThemesEnum.MetroDark: return new Xceed.Wpf.DataGrid.ThemePack.MetroTheme( new Xceed.Wpf.DataGrid.ThemePack.MetroDarkThemeResourceDictionary( MetroAccentBrush.Clone() ) );
        case ThemesEnum.MetroLight: return new Xceed.Wpf.DataGrid.ThemePack.MetroTheme( new Xceed.Wpf.DataGrid.ThemePack.MetroLightThemeResourceDictionary( MetroAccentBrush.Clone() ) );
      }

      return null;
    }

    /// <summary>
    /// Recolors the sample area so its background matches the chosen theme. Office2007 Black gives
    /// the group box and list/tree borders a light background and border brush, while most other
    /// themes make them transparent. The Metro cases set only SampleBorder and leave those two
    /// borders as the previous theme left them.
    /// </summary>
    private void UpdateStandardControlsSampleData()
    {
      switch( this.currentTheme )
      {
        case ThemesEnum.Office2007_Black:
          {
            this.groupBoxBorder.Background = Xceed.Wpf.Themes.Office2007.Office2007BlackResources.ApplicationLightBackgroundBrush;
            this.groupBoxBorder.BorderBrush = Xceed.Wpf.Themes.Office2007.Office2007BlackResources.BorderBrush;
            this.listItemTreeViewBorder.Background = Xceed.Wpf.Themes.Office2007.Office2007BlackResources.ApplicationLightBackgroundBrush;
            this.listItemTreeViewBorder.BorderBrush = Xceed.Wpf.Themes.Office2007.Office2007BlackResources.BorderBrush;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Office2007.Office2007BlackResources.ApplicationBackgroundBrush;

            break;
          }
        case ThemesEnum.Office2007_Blue:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Office2007.Office2007BlueResources.ApplicationBackgroundBrush;

            break;
          }
        case ThemesEnum.Office2007_Silver:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Office2007.Office2007SilverResources.ApplicationBackgroundBrush;
            break;
          }
        case ThemesEnum.Windows7:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Windows7.Windows7Resources.ApplicationBackgroundBrush;
            break;
          }
        case ThemesEnum.Windows10:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Windows10.Windows10Resources.ApplicationBackgroundBrush;
            break;
          }
        case ThemesEnum.LiveExplorer:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.LiveExplorer.LiveExplorerResources.ApplicationBackgroundBrush;
            break;
          }
        case ThemesEnum.Media:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Media.MediaResources.ApplicationBackgroundBrush;
            break;
          }
        case ThemesEnum.Glass:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = Xceed.Wpf.Themes.Glass.GlassResources.ApplicationBackgroundBrush;

            break;
          }
        case ThemesEnum.MetroLight:
          {
            // The Metro themes get a new solid white or black brush instead of a brush from a
            // theme resources class.
            this.SampleBorder.Background = new SolidColorBrush( Colors.White );
            break;
          }
        case ThemesEnum.MetroDark:
          {
            this.SampleBorder.Background = new SolidColorBrush( Colors.Black );
            break;
          }
        // Reached for System and any unlisted value. The borders become transparent and the sample
        // area follows the operating system window brush from SystemColors.
        default:
          {
            this.groupBoxBorder.Background = Brushes.Transparent;
            this.groupBoxBorder.BorderBrush = Brushes.Transparent;
            this.listItemTreeViewBorder.Background = Brushes.Transparent;
            this.listItemTreeViewBorder.BorderBrush = Brushes.Transparent;
            this.SampleBorder.Background = SystemColors.WindowBrush;
            break;
          }
      }
    }
  }
}
