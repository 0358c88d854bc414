/*
 * Makes a detail grid report the accessibility object of the data row it belongs to as its
 * accessible parent. It reports no parent when there is no such row.
 */
namespace Xceed.Grid
{
  internal class DetailGridAccessibleObject : GroupBaseAccessibleObject,
                                              IAccessibleChildNavigationSupport
  {
    public DetailGridAccessibleObject( DetailGrid detailGridOwner )
      : base( detailGridOwner )
    {
    }

    protected override System.Windows.Forms.AccessibleObject GetParentCore()
    {
      DetailGrid detailGrid = ( DetailGrid )this.Owner;
      DataRow dataRow = detailGrid.ParentDataRow;

      if( dataRow != null )
      {
        return dataRow.AccessibilityObject;
      }
      else
      {
        return null;
      }
    }
  }
}
