/*
 * Lets the user enter a license key and records it for the installed product. The add button trims
 * the text, checks whether the current Windows user is an administrator, and passes both to
 * StoreLicense. StoreLicense parses the key, then either writes it to the registry or relaunches
 * this executable elevated with the key as an argument. Any exception shows the invalid-license
 * indicators, and the main window's licensing state is reloaded in every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
// Xceed Utils
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class Licensing : Page
  {
    public Licensing()
    {
      InitializeComponent();
      // Bindings in this page's XAML resolve against the main window object, not against the page
      // itself.
      this.DataContext = Application.Current.MainWindow;
    }

    void Unlocking_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Licensing );
    }

    /// <summary>
    /// Starts this same executable through the shell with the runas verb, which asks Windows for
    /// elevation, and blocks until that process exits; a refused prompt or a failed start ends in a
    /// message box, and no exception reaches the caller.
    /// </summary>
    private static void ElevatePrivileges( string parameters )
    {
      var processInfo = new ProcessStartInfo {
        UseShellExecute = true,
        WorkingDirectory = Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location ),
        FileName = Path.GetFileName( Assembly.GetExecutingAssembly().Location ),
        Verb = "runas",
        ErrorDialog = true,
        ErrorDialogParentHandle = (new WindowInteropHelper( Application.Current.MainWindow )).Handle,
        Arguments = parameters
      };

      try
      {
        Process process = Process.Start( processInfo );
        process.WaitForExit();
      }
      catch
      {
        MessageBox.Show( "Failed to gain administator privileges" );
      }
    }

    internal static void StoreLicense( string license, bool userHasRights )
    {
      // Creates a fresh instance of whatever license type the session names, through its public
      // parameterless constructor. Analyse takes the string by ref, so it may rewrite it, and any
      // exception it throws reaches the caller.
      var tempXceedLicense = (XceedLicense)MainWindow.LicenseInformationStatic.Session.XceedLicenseType.GetConstructor( Type.EmptyTypes ).Invoke( new object[] { } );
      Microsoft.Win32.RegistryKey registryKey = null;

      try
      {
        // Parse to retrieve information about the license.
        tempXceedLicense.Analyse( ref license );

        if( userHasRights )
        {
          // key is "4507C5F2-9077-40DE-A621-64EC59BF6829"
          string productCodeName = XceedLicenseManager.GetProductCodeName( tempXceedLicense.Product );
          // CreateSubKey opens the key if it already exists. The value name is the version, so
          // major 4 and minor 2 give "4.2", and a license for the same product version replaces
          // the earlier one.
          registryKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey( @"Licenses\4507C5F2-9077-40DE-A621-64EC59BF6829\" + productCodeName );
          
          // product version format is "%MajorVersion%.%MinorVersion%" (no % and no decimals)
          registryKey.SetValue( tempXceedLicense.VersionMajor.ToString() + "." + tempXceedLicense.VersionMinor.ToString(), license );
        }
        else
        {
          // Without admin rights the key travels on the command line of the elevated instance;
          // this returns once that process ends, whether or not it succeeded.
          ElevatePrivileges( "storelic /license:" + license );
        }
      }
      // There should be no errors because the license was analysed successfully by the XceedLicensing assemblies
      // before arriving here.
      finally
      {
        if( registryKey != null )
        {
          registryKey.Close();
        }
      }
    }

    private void btnAddLicenseClick( object sender, RoutedEventArgs e )
    {
      try
      {
        StoreLicense( this.txtLicense.Text.Trim(), new WindowsPrincipal( WindowsIdentity.GetCurrent() ).IsInRole( WindowsBuiltInRole.Administrator ) );

        // Licence is valid
        invalidGlyph.Visibility = Visibility.Collapsed;
        txtInvalid.Visibility = Visibility.Collapsed;

        var mainWindow = Application.Current.MainWindow as MainWindow;
        mainWindow.ReloadLicensing();
      }
      catch( Exception )
      {
        // The imported license was invalid
        stackLicense.Opacity = 1.0;
        // Reached for registry write failures as well as for a key that Analyse rejects.
        txtInvalid.Visibility = Visibility.Visible;
        invalidGlyph.Visibility = Visibility.Visible;
      }
      finally
      {
        //Resync Main Window
        ((MainWindow)Application.Current.MainWindow).ReloadLicensing();
      }
    }
  }
}
