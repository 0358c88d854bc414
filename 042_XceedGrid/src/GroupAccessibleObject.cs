/*
 * Accessibility object for a Group that reports the group's Title as its accessible Value.
 */
using System.Windows.Forms;

namespace Xceed.Grid
{
  internal class GroupAccessibleObject : GroupBaseAccessibleObject
  {
    public GroupAccessibleObject( Group groupOwner )
      : base( groupOwner )
    {
    }

    protected override string GetValueCore()
    {
      return ( (Group)this.Owner ).Title;
    }
  }
}
