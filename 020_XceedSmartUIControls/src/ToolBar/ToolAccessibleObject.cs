/*
 * Gives toolbar tools accessibility objects that report a tool as a push button. The check variant
 * adds the Pressed state while its owner is checked, so assistive tools can tell a checked tool
 * from an unchecked one.
 */
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls.MenuBar;
using Xceed.SmartUI.Util;


namespace Xceed.SmartUI.Controls.ToolBar
{
  #region class ToolAccessibleObject

  internal class ToolAccessibleObject: SmartItemAccessibleObject
  {
    public ToolAccessibleObject( Tool owner ) : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.PushButton;
    }
  }
  #endregion

  #region class CheckToolAccessibleObject

  internal class CheckToolAccessibleObject: ToolAccessibleObject
  {
    public CheckToolAccessibleObject( CheckTool owner ) : base( owner )
    {
    }

    protected override AccessibleStates GetStateCore()
    {
      AccessibleStates state = base.GetStateCore();

      // The owner is cast defensively, so an owner that is not a CheckTool simply gets the base
      // state.
      CheckTool tool = this.Owner as CheckTool;
      if( ( tool != null ) && ( tool.Checked ) )
      {
        state |= AccessibleStates.Pressed;
      }

      return state;
    }
  }
  #endregion
}
