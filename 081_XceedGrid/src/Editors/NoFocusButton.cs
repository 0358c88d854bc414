/*
 * A Button with ControlStyles.Selectable turned off, so it never becomes the selected control.
 */
namespace Xceed.Grid.Editors
{
  using System.Windows.Forms;

  internal class NoFocusButton : Button
  {
    public NoFocusButton()
    {
      this.SetStyle( ControlStyles.Selectable, false );
    }
  }
}
