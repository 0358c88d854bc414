/*
 * Sets up the main window and its links to a licence inspector held in one static field shared by
 * every instance. The constructor loads licences before building the XAML and binds the window to
 * itself. It then points the "newsFeed" XmlDataProvider at a per-product feed, adding licence
 * details to the query. On Loaded, the "startUpStory" storyboard runs on the section list's
 * CircularPanel, and when it completes the first section is selected. The remaining handlers
 * select or pulse the licence section, copy text to the clipboard, open hyperlinks, and refresh
 * licence data whenever the feed changes.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace Xceed.Tools.ResourceCenter
{
  public partial class MainWindow : Window
  {
    /// <summary>
    ///   provides static access to the inspector.
    /// </summary>
    static private SetupInspector s_licenseInformation = new SetupInspector(ProductSessionData.DefaultSessionData);

    public MainWindow()
    {
      // licensing information must be loaded first, before the components are built.
      ReloadLicensing();

      // The handler is attached before InitializeComponent, so it is in place before the window
      // can load.
      Loaded += new System.Windows.RoutedEventHandler( this.MainWindow_Loaded );

      InitializeComponent();
      
      // Binding the window to itself lets XAML bindings reach LicenseInformation and the other
      // public members.
      DataContext = this;

      // This runs after InitializeComponent because FindResource needs the window's resources to
      // be loaded.
      AssignRssFeedSource();
    }

    public void AssignRssFeedSource()
    {
      // Any exception while building the address or starting the load is ignored, and the feed
      // then keeps its previous source.
      try
      {
        LicenseInspector bestKeyLicenseInformation = s_licenseInformation.BestKey;
        string source = @"https://vendor.example/wp-content/downloads/misc/feeds/ResourceCenter-" + LicenseInformation.Session.ProductId + ".xml";
        XmlDataProvider newsFeed = (XmlDataProvider)this.FindResource( "newsFeed" );

        // Without a best key, the address has no query string. With one, it gets LicenseVersion,
        // LicenseType and InstalledVersion, and Expiration is added only for trials.
        if( bestKeyLicenseInformation != null )
        {
          DoubleToStringConverter converter = new DoubleToStringConverter();
          // The invariant culture is passed in for the version number's text form.
          string licenseVersion = converter.Convert( bestKeyLicenseInformation.LicenseVersion, typeof( String ), null, System.Globalization.CultureInfo.InvariantCulture ) as String;

          source += "?LicenseVersion=" + licenseVersion;
          source += "&LicenseType=" + bestKeyLicenseInformation.LicenseType.ToString();

          if( bestKeyLicenseInformation.IsTrial )
            source += "&Expiration=" + bestKeyLicenseInformation.DaysLeft.ToString();

          source += "&InstalledVersion=3.0.19073.19590";
        }

        newsFeed.Source = new Uri( source );
        newsFeed.InitialLoad();

      }
      catch
      {
      }
    }

    /// <summary>
    ///   reloads the licensing information. This should be invoked each time
    ///   the licensing information has been updated.
    /// </summary>
    public void ReloadLicensing()
    {
      LicenseInformation.FetchLicenses( LicenseInformation.Session );
    }

    private void MainWindow_Loaded( object sender, System.Windows.RoutedEventArgs e )
    {
      // The storyboard runs on the list box's first visual child, taken as a CircularPanel.
      CircularPanel circularPanel = VisualTreeHelper.GetChild( this.sectionListBox, 0 ) as CircularPanel;

      Storyboard storyboard = (Storyboard)this.FindResource( "startUpStory" );
      // Completed is subscribed before the storyboard begins, so the first section is selected
      // once the start-up animation ends.
      storyboard.Completed += new EventHandler( StartUpStory_Completed );
      circularPanel.BeginStoryboard( storyboard );
    }

    private void StartUpStory_Completed( object sender, EventArgs e )
    {
      sectionListBox.SelectedItem = sectionListBox.Items[ 0 ];
    }

    private void Licensing_Click( object sender, RoutedEventArgs e )
    {
      XmlElement licensePage = sectionListBox.Items[ 6 ] as XmlElement;

      var listItem = sectionListBox.ItemContainerGenerator.ContainerFromItem( licensePage ) as ListBoxItem;

      listItem.RenderTransformOrigin = new System.Windows.Point( 0.5, 0.5 );
      System.Windows.Media.ScaleTransform scaleTransform = new System.Windows.Media.ScaleTransform( 1, 1 );
      listItem.RenderTransform = scaleTransform;

      // Create a DoubleAnimation, the XAML-equivalent of this is
      // <DoubleAnimation Duration="0:0:0:0.15" To="1.2" AutoReverse="True" />.
      System.Windows.Duration halfSecond = new System.Windows.Duration( new TimeSpan( 0, 0, 0, 0, 150 ) );
      DoubleAnimation doubleAnimation = new DoubleAnimation( 1.2, halfSecond );
      doubleAnimation.AutoReverse = true;

      // If licensePage is not currently selected, selects it, else animates the selected
      // license item bellow.
      if( sectionListBox.SelectedItem != sectionListBox.Items[ 6 ] )
      {
        sectionListBox.SelectedItem = sectionListBox.Items[ 6 ];
        return;
      }

      scaleTransform.BeginAnimation( ScaleTransform.ScaleXProperty, doubleAnimation );
      scaleTransform.BeginAnimation( ScaleTransform.ScaleYProperty, doubleAnimation );
    }

    #region LicenseInformation public property

    public SetupInspector LicenseInformation
    {
      get
      {
        return s_licenseInformation;
      }
    }

    /// <summary>
    /// Returns the same static inspector for code that has no window instance.
    /// </summary>
    static internal SetupInspector LicenseInformationStatic
    {
      get
      {
        return s_licenseInformation;
      }
    }

    #endregion



    #region Event handlers

    public void ContextMenu_ItemSelected( object sender, MouseButtonEventArgs e )
    {
      TextBlock textBlock = sender as TextBlock;
      if( textBlock == null )
        return;

      // Only a TextBlock sender is handled; its text goes to the clipboard as plain text.
      System.Windows.Clipboard.SetData( System.Windows.DataFormats.Text, textBlock.Text );
    }

    private void HandleHyperlinkRequestNavigate( object sender, RequestNavigateEventArgs e )
    {
      try
      {
        string url = e.Uri.ToString();
        // The URI is handed to Process.Start and any failure is ignored; Handled is set either
        // way, so the hyperlink does not navigate by itself.
        Process.Start( new ProcessStartInfo( url ) );
      }
      catch { }

      e.Handled = true;
    }


    private void newVersionAvailableContent_MouseLeftButtonUp( object sender, MouseButtonEventArgs e )
    {
    }

    private void XmlDataProvider_DataChanged( object sender, EventArgs e )
    {
      // Every change of feed data makes the inspector update its licence information.
      LicenseInformation.UpdateLicenseInformation();
    }
    #endregion
  }
}
