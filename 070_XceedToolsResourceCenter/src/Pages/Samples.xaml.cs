/*
 * Code-behind for the samples page. A toggle opens a popup listing SampleData items. Each item's
 * VB or C# button bubbles its click to openSampleClick, which builds a path relative to the
 * samples folder. LaunchSample joins that path to the samples install directory and starts it
 * through the shell. When the directory is empty or starting fails, the not-found text is shown.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class Samples
  {
    public Samples()
    {
      InitializeComponent();
    }

    private void openSample_MouseEnter( object sender, MouseEventArgs e )
    {
      // While the pointer is over the toggle, the popup does not treat a click there as an outside
      // click. Once the pointer leaves, StaysOpen is false and a click elsewhere closes the popup.
      samplePopup.StaysOpen = true;
    }

    private void openSample_MouseLeave( object sender, MouseEventArgs e )
    {
      samplePopup.StaysOpen = false;
    }

    private void sampleList_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
    }

    private void openSampleClick( object sender, RoutedEventArgs e )
    {
      // The handler is attached to the list for every ButtonBase click, so clicks whose original
      // source is not a Button are ignored.
      Button button = e.OriginalSource as Button;
      if( button == null )
        return;

      SampleData sample = button.DataContext as SampleData;
      string samplePath = string.Empty;

      // If Path is empty, only the language folder is opened. If Path is X with the C# button, the
      // result is Csharp\X\…Samples.X.csproj.
      if( string.IsNullOrEmpty( sample.Path ) == true )
      {
        string language = button.Content as string;
        // Button content other than "VB" or "C#" leaves samplePath empty. Path.Combine then yields
        // the install directory itself.
        if( language == "VB" )
          samplePath = "Visual Basic .NET\\";
        else if( language == "C#" )
          samplePath = "Csharp\\";
      }
      else
      {
        string language = button.Content as string;
        if( language == "VB" )
          samplePath = "Visual Basic .NET\\" + sample.Path + "\\Xceed.Wpf.Themes.Samples." + sample.Path + ".vbproj";
        else if( language == "C#" )
          samplePath = "Csharp\\" + sample.Path + "\\Xceed.Wpf.Themes.Samples." + sample.Path + ".csproj";
      }

      LaunchSample( samplePath );
    }

    private void LaunchSample( string samplePath )
    {
      bool launched = false;

      try
      {
        string fullPath = MainWindow.LicenseInformationStatic.SamplesInstallDir;
        // An empty or null install directory never reaches Process.Start, so launched stays false
        // and the not-found message appears.
        if( string.IsNullOrEmpty( fullPath ) == false )
        {
          fullPath = System.IO.Path.Combine( fullPath, samplePath );
          Process.Start( fullPath );
          launched = true;
        }
      }
      catch( Exception )
      {
      }

      // A successful launch hides any not-found message left by an earlier failure.
      if( launched == true )
      {
        txtResourceNotFound.Visibility = Visibility.Collapsed;
        return;
      }

      txtResourceNotFound.Visibility = Visibility.Visible;
      openSample.IsChecked = false;
    }

    private void sampleDocumentation_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Samples );
    }
  }
}
