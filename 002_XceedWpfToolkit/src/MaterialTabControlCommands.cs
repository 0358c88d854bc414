/*
 * Holds two shared RoutedCommand instances, ClickNext and ClickPrevious; routed commands carry no
 * logic themselves, so handlers come from CommandBindings on elements using them.
 */
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Xceed.Wpf.Toolkit.MaterialControls;

namespace Xceed.Wpf.Toolkit
{
  public static class MaterialTabControlCommands
  {
    private static RoutedCommand _clickNextCommand = new RoutedCommand();
    private static RoutedCommand _clickPreviousCommand = new RoutedCommand();

    public static RoutedCommand ClickNext { get { return _clickNextCommand; } }
    public static RoutedCommand ClickPrevious { get { return _clickPreviousCommand; } }
  }
}
