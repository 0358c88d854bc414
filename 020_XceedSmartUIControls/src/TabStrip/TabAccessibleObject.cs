using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.TabStrip
{
  /// <summary>
  /// Accessibility class that provides information for Tab
  /// IAccessible implementation both for containers and children
  /// </summary>
  internal class TabAccessibleObject : SmartItemAccessibleObject
  {
    /// <summary>
    /// Creates accessibility class instance for specified Tab
    /// </summary>
    /// <param name="owner">SmartControl that owns item</param>
    public TabAccessibleObject( Tab owner )
      : base( owner )
    {
    }

    /// <summary>
    /// Returns Tab accessible role
    /// </summary>
    /// <returns>AccessibleRole.PageTab</returns>
    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.PageTab;
    }

    /// <summary>
    /// Gets Tab accessible states
    /// </summary>
    /// <returns>
    /// Adds:
    /// AccessibleStates.Selected if tab is currently selected
    /// AccessibleStates.Selectable if parent SmartTabStrip could be selected
    /// </returns>
    protected override AccessibleStates GetStateCore()
    {
      AccessibleStates states = base.GetStateCore();
      SmartControl parent = this.Owner.ParentSmartControl;

      if( ( parent != null ) && ( parent.CanSelect == true ) )
      {
        states |= AccessibleStates.Selectable;
        if( this.Owner.Selected == true )
        {
          states |= AccessibleStates.Selected;
        }
      }

      return states;
    }

    /// <summary>
    /// Selects Tab appropriatelly to specified flags if parent control could be selected
    /// </summary>
    /// <param name="flags">Specifies selection mode</param>
    protected override void SelectCore( AccessibleSelection flags )
    {
      SmartControl parent = this.Owner.ParentSmartControl;

      if( ( ( ( flags & AccessibleSelection.TakeFocus ) != 0 ) || ( ( flags & AccessibleSelection.TakeSelection ) != 0 ) ) && ( parent != null && parent.CanSelect == true ) )
      {
        bool isVisible = true;
        // Walks up through parent items; the tab is selectable only if it and every ancestor are
        // visible.
        for( SmartItem item = Owner; ( item != null ) && ( isVisible != false ); item = item.ParentItem )
        {
          isVisible = isVisible && item.Visible;
        }

        if( ( isVisible == true ) && ( this.Owner.CanBeSelected == true ) )
        {
          this.Owner.Select();
        }
      }
    }
  }
}
