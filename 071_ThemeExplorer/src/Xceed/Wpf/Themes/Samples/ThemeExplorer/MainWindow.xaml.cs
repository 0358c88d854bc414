using System.Windows;

namespace Xceed.Wpf.Themes.Samples.ThemeExplorer
{
  /// <summary>
  /// Interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow : Window
  {
    public MainWindow()
    {
      // Loads the markup from MainWindow.xaml, so it has to run before any element it declares is
      // used.
      InitializeComponent();
    }
  }
}
