/*
 * Internal values that record what triggered a selection: a mouse down or up, the keyboard,
 * navigation or code.
 */
namespace Xceed.Wpf.ListBox
{
  internal enum SelectionAction
  {
    MouseDown,
    MouseUp,
    Keyboard,
    Navigation,
    CodeBehind
  }
}
