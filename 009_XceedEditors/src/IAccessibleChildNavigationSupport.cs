/*
 * Lets an implementer resolve accessibility navigation in a direction from a child.
 */
using System.Windows.Forms;

namespace Xceed.Editors
{
  internal interface IAccessibleChildNavigationSupport
  {
    AccessibleObject ChildNavigate( AccessibleObject child, AccessibleNavigation navdir );
  }
}
