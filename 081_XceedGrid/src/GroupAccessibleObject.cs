/*
 * Exposes a group to accessibility clients, with the group's title as its value.
 */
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
      return ( ( Group )this.Owner ).Title;
    }
  }
}
