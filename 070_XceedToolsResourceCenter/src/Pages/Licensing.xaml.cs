/*
 * Page for entering a license key; its DataContext is the main window, so markup bindings read
 * licensing data from it. When the user is an administrator, adding a key writes it under the
 * classes-root registry hive. Otherwise this executable is relaunched elevated with a storelic
 * argument carrying the key, and the page waits for it. In either case the main window then
 * reloads licensing, and an exception shows the invalid-key indicators.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Interop;
using Microsoft.Win32;
using Xceed.Utils.Licensing;

namespace Xceed.Tools.ResourceCenter.Pages
{
  /// <summary>
  /// Interaction logic for Licensing.xaml
  /// </summary>
  public partial class Licensing : Page
  {
    public Licensing()
    {
      InitializeComponent();
      this.DataContext = Application.Current.MainWindow;
    }

    void Unlocking_Click( object sender, RoutedEventArgs e )
    {
      //Launch help at topic.
      HelpLauncher.LaunchHelp( HelpTopic.Licensing );
    }


    /// <summary>
    /// Starts the running executable again with the runas verb, which requests elevation, and
    /// blocks until the child exits. The error dialog is parented to the main window. A refused or
    /// failed start only shows a message box, so the caller sees no exception.
    /// </summary>
    static void ElevatePrivileges( string parameters )
    {
      ProcessStartInfo startInfo = new ProcessStartInfo();
      startInfo.UseShellExecute = true;
      startInfo.WorkingDirectory = System.IO.Path.GetDirectoryName( Assembly.GetExecutingAssembly().Location );
      startInfo.FileName = System.IO.Path.GetFileName( Assembly.GetExecutingAssembly().Location );
      startInfo.Verb = "runas";
      startInfo.ErrorDialog = true;
      startInfo.ErrorDialogParentHandle = ( new WindowInteropHelper( Application.Current.MainWindow ) ).Handle;
      startInfo.Arguments = parameters;

      try
      {
        Process p = Process.Start( startInfo );
        p.WaitForExit();
      }
      catch
      {
        MessageBox.Show( "Failed to gain administator privileges" );
      }
    }

    //Call from the framework to add a license.
    internal static void StoreLicense( string license, bool userHasRights )
    {
      XceedLicense license_put = (XceedLicense)MainWindow.LicenseInformationStatic.Session.XceedLicenseType.GetConstructor( Type.EmptyTypes ).Invoke( new object[] { } );
      RegistryKey license_key = null;
      try
      {
        // If analysis throws, nothing is written and the exception reaches the caller; the finally
        // block still closes any opened key.
        license_put.Analyse( ref license );
        if( userHasRights )
        {
          string productCode = Xceed.Utils.Licensing.XceedLicenseManager.GetProductCodeName( license_put.Product );
          // Each product gets its own subkey, and the value name is the license's major.minor
          // version, such as 3.5. Keys for different versions of one product therefore sit side by
          // side.
          license_key = Registry.ClassesRoot.CreateSubKey( @"Licenses\4507C5F2-9077-40DE-A621-64EC59BF6829\" + productCode );
          license_key.SetValue( license_put.VersionMajor.ToString() + "." + license_put.VersionMinor.ToString(), license );
        }
        else
        {
          ElevatePrivileges( "storelic /license:" + license );
        }
      }
      finally
      {
        if( license_key != null )
          license_key.Close();
      }
    }

    private void btnAddLicenseClick( object sender, RoutedEventArgs e )
    {
      try
      {
        StoreLicense( this.txtLicense.Text.Trim(), ( new WindowsPrincipal( WindowsIdentity.GetCurrent() ) ).IsInRole( WindowsBuiltInRole.Administrator ) );

        this.invalidGlyph.Visibility = System.Windows.Visibility.Collapsed;
        this.txtInvalid.Visibility = System.Windows.Visibility.Collapsed;
        MainWindow window = Application.Current.MainWindow as MainWindow;
        window.ReloadLicensing();
      }
      catch( Exception )
      {
        this.stackLicense.Opacity = 1.0;
        this.txtInvalid.Visibility = System.Windows.Visibility.Visible;
        this.invalidGlyph.Visibility = System.Windows.Visibility.Visible;
      }
      finally
      {
        ( (MainWindow)Application.Current.MainWindow ).ReloadLicensing();
      }
    }
  }
}
