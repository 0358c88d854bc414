/*
 * Holds one static RoutedCommand, created once and exposed through the Close property.
 */
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
  public static class MaterialToastCommands
  {
    private static RoutedCommand _closeCommand = new RoutedCommand();

    public static RoutedCommand Close
    {
      get
      {
        return _closeCommand;
      }
    }
  }
}
