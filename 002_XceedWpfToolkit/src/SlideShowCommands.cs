/*
 * Holds the five routed commands that SlideShow binds in its constructor: moving to the first,
 * last, next or previous item, and toggling play. Each command is a single static instance created
 * at type initialization. Each property only returns that instance, so every SlideShow and every
 * element invoking a command share the same object.
 */
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
  public static class SlideShowCommands
  {
    #region LastItem Command

    public static RoutedCommand LastItem
    {
      get
      {
        return _LastItemCommand;
      }
    }

    /// <summary>
    /// Command routing matches on this instance, so it is created once and never replaced.
    /// </summary>
    private static RoutedCommand _LastItemCommand = new RoutedCommand();
    #endregion //LastItem Command

    #region FirstItem Command

    public static RoutedCommand FirstItem
    {
      get
      {
        return _FirstItemCommand;
      }
    }

    private static RoutedCommand _FirstItemCommand = new RoutedCommand();
    #endregion //FirstItem Command

    #region NextItem Command

    public static RoutedCommand NextItem
    {
      get
      {
        return _NextItemCommand;
      }
    }

    private static RoutedCommand _NextItemCommand = new RoutedCommand();
    #endregion //NextItem Command

    #region PreviousItem Command

    public static RoutedCommand PreviousItem
    {
      get
      {
        return _PreviousItemCommand;
      }
    }

    private static RoutedCommand _PreviousItemCommand = new RoutedCommand();
    #endregion //PreviousItem Command

    #region PlaySlideShow Command

    public static RoutedCommand PlaySlideShow
    {
      get
      {
        return _PlaySlideShowCommand;
      }
    }

    private static RoutedCommand _PlaySlideShowCommand = new RoutedCommand();
    #endregion //PlaySlideShow Command
  }
}
