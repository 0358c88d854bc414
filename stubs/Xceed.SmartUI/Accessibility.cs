// Stand-in (plain) for the SmartUI item framework that no folder holds: the accessible objects of items and of
// SmartControls, which 020's accessible objects derive from.
// Not the product's framework.
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Controls;

namespace Xceed.SmartUI
{
  /// <summary>A control's accessible object that moves between its children itself.</summary>
  public interface IAccessibleChildNavigationSupport
  {
    AccessibleObject NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction );
  }

  public class SmartItemAccessibleObject : AccessibleObject
  {
    private readonly SmartItem m_owner;

    public SmartItemAccessibleObject( SmartItem owner )
    {
      m_owner = owner;
    }

    public SmartItem Owner { get { return m_owner; } }

    public override string Name { get { return m_owner.Text.Replace( "&", "" ); } set { m_owner.Text = value; } }
    public override AccessibleRole Role { get { return this.GetRoleCore(); } }
    public override AccessibleStates State { get { return this.GetStateCore(); } }
    public override string Value { get { return this.GetValueCore(); } set { } }
    public override string DefaultAction { get { return m_owner.AccessibleDefaultActionDescriptionInternal; } }

    public override Rectangle Bounds
    {
      get
      {
        SmartControl control = m_owner.ParentSmartControl;
        return ( control == null ) ? Rectangle.Empty : control.RectangleToScreen( m_owner.Bounds );
      }
    }

    public override AccessibleObject Parent
    {
      get
      {
        SmartItem parent = m_owner.ParentItem;
        if( parent != null )
          return parent.AccessibilityObject;
        SmartControl control = m_owner.ParentSmartControl;
        return ( control == null ) ? null : control.AccessibilityObject;
      }
    }

    public override int GetChildCount() { return m_owner.Items.Count; }

    public override AccessibleObject GetChild( int index )
    {
      return ( index >= 0 && index < m_owner.Items.Count ) ? m_owner.Items[ index ].AccessibilityObject : null;
    }

    public override void DoDefaultAction() { this.DoDefaultActionCore(); }
    public override void Select( AccessibleSelection flags ) { this.SelectCore( flags ); }

    protected virtual AccessibleRole GetRoleCore() { return AccessibleRole.PushButton; }

    protected virtual AccessibleStates GetStateCore()
    {
      AccessibleStates states = AccessibleStates.None;
      if( !m_owner.IsEnabled )
        states |= AccessibleStates.Unavailable;
      if( !m_owner.IsVisible )
        states |= AccessibleStates.Invisible;
      if( m_owner.CanBeSelected )
        states |= AccessibleStates.Focusable;
      if( m_owner.IsSelected )
        states |= AccessibleStates.Focused;
      if( m_owner.HasMouseOver )
        states |= AccessibleStates.HotTracked;
      if( m_owner.HasDropDown )
        states |= AccessibleStates.HasPopup;
      return states;
    }

    protected virtual string GetValueCore() { return null; }

    protected virtual void DoDefaultActionCore() { m_owner.DoClick( ClickSource.Keyboard ); }

    protected virtual void SelectCore( AccessibleSelection flags )
    {
      if( ( flags & ( AccessibleSelection.TakeFocus | AccessibleSelection.TakeSelection ) ) != 0 && m_owner.CanBeSelected )
        m_owner.Select();
    }

    public override AccessibleObject Navigate( AccessibleNavigation direction )
    {
      IAccessibleChildNavigationSupport parent = this.Parent as IAccessibleChildNavigationSupport;
      if( parent != null )
        return parent.NavigateTo( this, direction );
      return base.Navigate( direction );
    }
  }

  /// <summary>The accessible object of an item that carries a real child control.</summary>
  public class VirtualSmartItemAccessibleObject : SmartItemAccessibleObject
  {
    public VirtualSmartItemAccessibleObject( SmartItem owner )
      : base( owner )
    {
    }
  }

  public class SmartControlAccessibleObject : Control.ControlAccessibleObject
  {
    public SmartControlAccessibleObject( Control owner )
      : base( owner )
    {
    }

    private SmartControl SmartControl { get { return (SmartControl)this.Owner; } }

    public override int GetChildCount() { return this.SmartControl.Items.Count; }

    public override AccessibleObject GetChild( int index )
    {
      SmartItemCollection items = this.SmartControl.Items;
      return ( index >= 0 && index < items.Count ) ? items[ index ].AccessibilityObject : null;
    }

    public int GetChildIndex( AccessibleObject child )
    {
      SmartItemAccessibleObject itemObject = child as SmartItemAccessibleObject;
      return ( itemObject == null ) ? -1 : this.SmartControl.Items.IndexOf( itemObject.Owner );
    }
  }
}
