/*
 * Opens a sample project or folder from the samples install directory. openSampleClick reads the
 * clicked button's SampleData and its content, "VB" or "C#", to build a relative path.
 * LaunchSample joins that path to the install directory, starts it, and shows or hides the
 * not-found message. The mouse handlers change how samplePopup closes while the pointer is over
 * openSample.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;

namespace Xceed.Tools.ResourceCenter.Pages
{
  public partial class Samples : Page
  {
    public Samples()
    {
      InitializeComponent();
    }

    /// <summary>
    /// StaysOpen is true only while the pointer is over openSample, so clicks there do not close
    /// samplePopup; once the pointer leaves, a click outside closes it.
    /// </summary>
    void openSample_MouseEnter( object sender, MouseEventArgs e )
    {
      samplePopup.StaysOpen = true;
    }

    void openSample_MouseLeave( object sender, MouseEventArgs e )
    {
      samplePopup.StaysOpen = false;
    }

    void sampleList_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
    }

    void openSampleClick( object sender, RoutedEventArgs e )
    {
      Button source = e.OriginalSource as Button;

      if( source == null )
        return;

      SampleData data = source.DataContext as SampleData;
      string path = String.Empty;

      // With no sample path the target is just the language folder. With Path "Grouping" and C# it
      // becomes Csharp\Grouping\Xceed.Wpf.DataGrid.Samples.Grouping.csproj. Any other button
      // content leaves path empty, so LaunchSample opens the install directory itself.
      if( String.IsNullOrEmpty( data.Path ) )
      {
          switch( source.Content as String )
          {
            case "VB":
              path = "Visual Basic .NET" + Path.DirectorySeparatorChar;
              break;
            case "C#":
              path = "Csharp" + Path.DirectorySeparatorChar;
              break;
          }
      }
      else
      {
        switch( source.Content as String )
        {
          case "VB":
            path = "Visual Basic .NET" + Path.DirectorySeparatorChar
              + data.Path + Path.DirectorySeparatorChar
              + @"Xceed.Wpf.DataGrid.Samples." + data.Path + @".vbproj";
            break;
          case "C#":      
            path = "Csharp" + Path.DirectorySeparatorChar
              + data.Path + Path.DirectorySeparatorChar
              + @"Xceed.Wpf.DataGrid.Samples." + data.Path + @".csproj";
            break;
        }
      }

      LaunchSample( path );
    }

    /// <summary>
    /// samplesFound becomes true only after Process.Start returns without throwing; an empty
    /// install directory counts as not found.
    /// </summary>
    private void LaunchSample( string samplePath )
    {
      bool samplesFound = false;

      try
      {
        string installDir = MainWindow.LicenseInformationStatic.SamplesInstallDir;

        if( !String.IsNullOrEmpty( installDir ) )
        {
          installDir = Path.Combine( installDir, samplePath );
          Process.Start( installDir );
          samplesFound = true;
        }
      }
      catch( Exception )
      {
        samplesFound = false;
      }

      if( samplesFound )
      {
        txtResourceNotFound.Visibility = Visibility.Collapsed;
      }
      else
      {
        txtResourceNotFound.Visibility = Visibility.Visible;
        //Reset the popup to default state
        openSample.IsChecked = false;
      }
    }

    void sampleDocumentation_Click( object sender, RoutedEventArgs e )
    {
      HelpLauncher.LaunchHelp( HelpTopic.Samples );
    }
  }
}
