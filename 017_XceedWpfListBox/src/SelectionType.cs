/*
 * Public pair that tells whether an item is being selected or unselected.
 */
namespace Xceed.Wpf.ListBox
{
  public enum SelectionType
  {
    Selection,
    Unselection
  }
}
