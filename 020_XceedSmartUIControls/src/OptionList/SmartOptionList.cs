/*
 * Configures a tree view control for use as an option list. It accepts four UI styles, prefers
 * plain, check box and radio button nodes, and supplies its own accessible object. That object
 * reports the Outline role, which pairs with the OutlineItem role of the node accessible objects.
 * It answers sibling navigation by stepping one child index up or down from a reference child.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;
using System.ComponentModel;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.OptionList
{
  /// <summary>
  /// Represents a Xceed.SmartUI.Controls.TreeView.SmartTreeView control designed to be used as an optionlist.
  /// </summary>
  [Description( "Represents a SmartControl designed to be used as an optionlist." )]
  public class SmartOptionList : Xceed.SmartUI.Controls.TreeView.SmartTreeView
  {
    // Constructors
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission
      ( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission
      ( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]

    public SmartOptionList( Type callerType )
      : base( callerType )
    {
    }

    public SmartOptionList()
    {
    }

    public SmartOptionList( System.ComponentModel.IContainer components )
      : base( components )
    {
    }

    /// <summary>
    /// Swaps in the option list accessible object so the control reports the Outline role and
    /// handles sibling navigation.
    /// </summary>
    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new SmartOptionListAccessibleObject( this );
    }

    /// <summary>
    /// Any UIStyle value other than these four makes this return false.
    /// </summary>
    override protected bool IsUIStyleSupported( Xceed.SmartUI.UIStyle.UIStyle style )
    {
      return ( style == Xceed.SmartUI.UIStyle.UIStyle.Explorer
            || style == Xceed.SmartUI.UIStyle.UIStyle.FifteenColumns
            || style == Xceed.SmartUI.UIStyle.UIStyle.XP
            || style == Xceed.SmartUI.UIStyle.UIStyle.Integra );
    }

    protected override Type[] PreferredSmartItemTypes
    {
      get
      {
        // A new array is built on each get, so changing the returned array does not affect later
        // calls.
        return new Type[] { typeof( Node ), typeof( CheckBoxNode ), typeof( RadioButtonNode ) };
      }
    }

    protected override Type[] ExcludedSmartItemTypes
    {
      get
      {
        return null;
      }
    }
  }

  internal class SmartOptionListAccessibleObject : SmartControlAccessibleObject, IAccessibleChildNavigationSupport
  {
    // Constructor
    public SmartOptionListAccessibleObject( SmartOptionList smartOptionList )
      : base( smartOptionList )
    {
    }

    public override AccessibleRole Role
    {
      get
      {
        return AccessibleRole.Outline;
      }
    }

    /// <summary>
    /// Up and Previous go to the preceding sibling, and Down and Next go to the following one.
    /// Every other direction, such as FirstChild or Left, returns null.
    /// </summary>
    AccessibleObject IAccessibleChildNavigationSupport.NavigateTo( AccessibleObject referenceChild, AccessibleNavigation direction )
    {
      switch( direction )
      {
        case AccessibleNavigation.Up:
        case AccessibleNavigation.Previous:
          // For a reference child at index 3, this asks for child 2. The checked context throws
          // OverflowException instead of wrapping if the index is int.MinValue.
          return this.GetChild( checked( GetChildIndex( referenceChild ) - 1 ) );

        case AccessibleNavigation.Down:
        case AccessibleNavigation.Next:
          // For a reference child at index 3, this asks for child 4. The checked context throws
          // OverflowException if the index is int.MaxValue.
          return this.GetChild( checked( GetChildIndex( referenceChild ) + 1 ) );
      }

      return null;
    }
  }
}
