/*
 * Gives separator tools an accessible object that reports the Separator role, and inherits all
 * other accessibility behavior from the base item object.
 */
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.ToolBar
{
  internal class SeparatorToolAccessibleObject : SmartItemAccessibleObject
  {
    #region Constructors

      public SeparatorToolAccessibleObject( SeparatorTool owner )
        : base( owner )
      {
      }

    #endregion Constructors

    #region GetRoleCore Override

      protected override AccessibleRole GetRoleCore()
      {
        return AccessibleRole.Separator;
      }

    #endregion GetRoleCore Override
  }
}
