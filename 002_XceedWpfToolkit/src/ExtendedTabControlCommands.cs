/*
 * Static routed commands for tab navigation and editing, each created once and shared by every
 * user. ExtendedTabControl binds PreviousTab and NextTab in its constructor; AddTab and RemoveTab
 * have no binding in that control's code.
 */
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
  public static class ExtendedTabControlCommands
  {
    private static RoutedCommand _PreviousTabCommand = new RoutedCommand();

    public static RoutedCommand PreviousTab
    {
      get
      {
        return _PreviousTabCommand;
      }
    }

    private static RoutedCommand _NextTabCommand = new RoutedCommand();
    public static RoutedCommand NextTab
    {
      get
      {
        return _NextTabCommand;
      }
    }

    private static RoutedCommand _AddTabCommand = new RoutedCommand();
    public static RoutedCommand AddTab
    {
      get
      {
        return _AddTabCommand;
      }
    }

    private static RoutedCommand _RemoveTabCommand = new RoutedCommand();
    public static RoutedCommand RemoveTab
    {
      get
      {
        return _RemoveTabCommand;
      }
    }
  }
}
