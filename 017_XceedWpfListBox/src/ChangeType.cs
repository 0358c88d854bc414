/*
 * Three internal values that tell apart an element being added, removed or changed.
 */
namespace Xceed.Wpf.ListBox
{
  internal enum ChangeType
  {
    ElementAdded,
    ElementRemoved,
    ElementChanged
  }
}
