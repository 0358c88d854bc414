/*
 * Exposes a TextBoxTool to accessibility clients as a text element whose value is the current text
 * of the tool's VirtualTextBox.
 */
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.ToolBar
{
  internal class TextBoxToolAccessibleObject : VirtualSmartItemAccessibleObject
  {
    public TextBoxToolAccessibleObject( TextBoxTool owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.Text;
    }

    protected override string GetValueCore()
    {
      return ( ( TextBoxTool )this.Owner ).VirtualTextBox.Text;
    }
  }
}
