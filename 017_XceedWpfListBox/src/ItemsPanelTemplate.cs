/*
 * Marks a DataTemplate whose content is the list box's items panel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.ListBox
{
  public sealed class ItemsPanelTemplate : DataTemplate
  {
    public ItemsPanelTemplate()
    {
    }
  }
}
