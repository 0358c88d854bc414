/*
 * Exposes each part of a WinScrollBar (the two arrow buttons, the two shaft areas and the thumb)
 * to accessibility clients as a separate accessible object. One class serves both orientations.
 * The ChildType given at construction picks which owner rectangle, scroll call, name, description
 * and role each member returns. Horizontal and vertical kinds are paired onto the same owner
 * members. Bounds feeds State, so a part whose screen rectangle is empty is reported as invisible.
 * Sibling navigation is handed to the parent accessible object when it supports child navigation.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors
{
  internal class ScrollBarChildAccessibleObject : AccessibleObject
  {
    /// <summary>
    /// Horizontal kinds come first, then vertical, each ordered from the start of the bar to its
    /// end. Paired kinds such as LeftButton and UpButton get the same treatment in DoDefaultAction,
    /// Bounds and Role; only Name and Description tell them apart.
    /// </summary>
    public enum ChildType
    {
      LeftButton,
      LeftShaft,
      HorizontalThumb,
      RightShaft,
      RightButton,
      UpButton,
      UpShaft,
      VerticalThumb,
      DownShaft,
      DownButton
    }

    /// <summary>
    /// Stays null until the Name setter is used; when non-null it takes precedence over the name
    /// derived from the child type.
    /// </summary>
    private string m_name;
    /// <summary>
    /// Scroll bar whose scroll methods, part rectangles, visibility and enabled state this object
    /// forwards to. Bounds, State, Parent, Navigate and DoDefaultAction all dereference it.
    /// </summary>
    private WinScrollBar m_owner;
    /// <summary>
    /// Fixed at construction; every switch below branches on it.
    /// </summary>
    private ScrollBarChildAccessibleObject.ChildType m_childType;

    public ScrollBarChildAccessibleObject( WinScrollBar owner, ScrollBarChildAccessibleObject.ChildType childType )
      : base()
    {
      this.m_owner = owner;
      this.m_childType = childType;
    }

    /// <summary>
    /// Buttons perform a small scroll and shafts a large scroll, in the direction of their side of
    /// the thumb.
    /// </summary>
    public override void DoDefaultAction()
    {
      switch( this.m_childType )
      {
        case ScrollBarChildAccessibleObject.ChildType.LeftButton:
        case ScrollBarChildAccessibleObject.ChildType.UpButton:
          this.m_owner.SmallScrollPrevious();
          break;

        case ScrollBarChildAccessibleObject.ChildType.LeftShaft:
        case ScrollBarChildAccessibleObject.ChildType.UpShaft:
          this.m_owner.LargeScrollPrevious();
          break;

        case ScrollBarChildAccessibleObject.ChildType.RightShaft:
        case ScrollBarChildAccessibleObject.ChildType.DownShaft:
          this.m_owner.LargeScrollNext();
          break;

        case ScrollBarChildAccessibleObject.ChildType.RightButton:
        case ScrollBarChildAccessibleObject.ChildType.DownButton:
          this.m_owner.SmallScrollNext();
          break;

        // The thumb has no press action, which matches the empty string DefaultAction returns for
        // it.
        case ScrollBarChildAccessibleObject.ChildType.HorizontalThumb:
        case ScrollBarChildAccessibleObject.ChildType.VerticalThumb:
        default:
          break;
      }
    }

    /// <summary>
    /// The owner's part rectangles go through RectangleToScreen because accessibility clients
    /// expect screen coordinates.
    /// </summary>
    public override Rectangle Bounds
    {
      get
      {
        switch( this.m_childType )
        {
          case ScrollBarChildAccessibleObject.ChildType.LeftButton:
          case ScrollBarChildAccessibleObject.ChildType.UpButton:
            return this.m_owner.RectangleToScreen( this.m_owner.PreviousButton );

          case ScrollBarChildAccessibleObject.ChildType.LeftShaft:
          case ScrollBarChildAccessibleObject.ChildType.UpShaft:
            return this.m_owner.RectangleToScreen( this.m_owner.PreviousShaft );

          case ScrollBarChildAccessibleObject.ChildType.RightShaft:
          case ScrollBarChildAccessibleObject.ChildType.DownShaft:
            return this.m_owner.RectangleToScreen( this.m_owner.NextShaft );

          case ScrollBarChildAccessibleObject.ChildType.RightButton:
          case ScrollBarChildAccessibleObject.ChildType.DownButton:
            return this.m_owner.RectangleToScreen( this.m_owner.NextButton );

          case ScrollBarChildAccessibleObject.ChildType.HorizontalThumb:
          case ScrollBarChildAccessibleObject.ChildType.VerticalThumb:
            return this.m_owner.RectangleToScreen( this.m_owner.Thumb );

          // An empty rectangle here makes State report the part as invisible.
          default:
            return Rectangle.Empty;
        }
      }
    }

    /// <summary>
    /// The eight button and shaft kinds report "Press", because each maps to a scroll call in
    /// DoDefaultAction. The thumb kinds fall to the empty string.
    /// </summary>
    public override string DefaultAction
    {
      get
      {
        switch( this.m_childType )
        {
          case ScrollBarChildAccessibleObject.ChildType.LeftButton:
          case ScrollBarChildAccessibleObject.ChildType.LeftShaft:
          case ScrollBarChildAccessibleObject.ChildType.RightShaft:
          case ScrollBarChildAccessibleObject.ChildType.RightButton:
          case ScrollBarChildAccessibleObject.ChildType.UpButton:
          case ScrollBarChildAccessibleObject.ChildType.UpShaft:
          case ScrollBarChildAccessibleObject.ChildType.DownShaft:
          case ScrollBarChildAccessibleObject.ChildType.DownButton:
            return "Press";

          default:
            return string.Empty;
        }
      }
    }

    /// <summary>
    /// Fixed English text per kind, worded in columns for horizontal parts and lines for vertical
    /// ones.
    /// </summary>
    public override string Description
    {
      get
      {
        switch( this.m_childType )
        {
          case ScrollBarChildAccessibleObject.ChildType.LeftButton:
            return "Moves the horizontal position left one column";

          case ScrollBarChildAccessibleObject.ChildType.UpButton:
            return "Moves the vertical position up one line";

          case ScrollBarChildAccessibleObject.ChildType.LeftShaft:
            return "Moves the horizontal position left a couple of columns";

          case ScrollBarChildAccessibleObject.ChildType.UpShaft:
            return "Moves the vertical position up a couple of lines";

          case ScrollBarChildAccessibleObject.ChildType.HorizontalThumb:
            return "Indicates the current horizontal position, and can be dragged to change it directly";

          case ScrollBarChildAccessibleObject.ChildType.VerticalThumb:
            return "Indicates the current vertical position, and can be dragged to change it directly";

          case ScrollBarChildAccessibleObject.ChildType.RightShaft:
            return "Moves the horizontal position right a couple of columns";

          case ScrollBarChildAccessibleObject.ChildType.DownShaft:
            return "Moves the vertical position down a couple of lines";

          case ScrollBarChildAccessibleObject.ChildType.RightButton:
            return "Moves the horizontal position right one column";

          case ScrollBarChildAccessibleObject.ChildType.DownButton:
            return "Moves the vertical position down one line";

          default:
            return string.Empty;
        }
      }
    }

    /// <summary>
    /// The getter uses m_name only when it is non-null, so assigning null restores the derived
    /// name. For example, after Name = "Back" a LeftButton reports "Back"; after Name = null it
    /// reports "Column left" again.
    /// </summary>
    public override string Name
    {
      get
      {
        if( this.m_name != null )
        {
          return this.m_name;
        }

        switch( this.m_childType )
        {
          case ScrollBarChildAccessibleObject.ChildType.LeftButton:
            return "Column left";

          case ScrollBarChildAccessibleObject.ChildType.UpButton:
            return "Line up";

          case ScrollBarChildAccessibleObject.ChildType.LeftShaft:
            return "Page left";

          case ScrollBarChildAccessibleObject.ChildType.UpShaft:
            return "Page up";

          case ScrollBarChildAccessibleObject.ChildType.HorizontalThumb:
          case ScrollBarChildAccessibleObject.ChildType.VerticalThumb:
            return "Position";

          case ScrollBarChildAccessibleObject.ChildType.RightShaft:
            return "Page right";

          case ScrollBarChildAccessibleObject.ChildType.DownShaft:
            return "Page down";

          case ScrollBarChildAccessibleObject.ChildType.RightButton:
            return "Column right";

          case ScrollBarChildAccessibleObject.ChildType.DownButton:
            return "Line down";

          default:
            return string.Empty;
        }
      }

      set
      {
        this.m_name = value;
      }
    }

    /// <summary>
    /// Returns the owner's accessible object, which Navigate also queries for sibling movement.
    /// </summary>
    public override AccessibleObject Parent
    {
      get
      {
        return this.m_owner.AccessibilityObject;
      }
    }

    /// <summary>
    /// Buttons and shafts act as push buttons, while the thumb is reported as an Indicator of the
    /// current position.
    /// </summary>
    public override AccessibleRole Role
    {
      get
      {
        switch( this.m_childType )
        {
          case ScrollBarChildAccessibleObject.ChildType.LeftButton:
          case ScrollBarChildAccessibleObject.ChildType.LeftShaft:
          case ScrollBarChildAccessibleObject.ChildType.RightShaft:
          case ScrollBarChildAccessibleObject.ChildType.RightButton:
          case ScrollBarChildAccessibleObject.ChildType.UpButton:
          case ScrollBarChildAccessibleObject.ChildType.UpShaft:
          case ScrollBarChildAccessibleObject.ChildType.DownShaft:
          case ScrollBarChildAccessibleObject.ChildType.DownButton:
            return AccessibleRole.PushButton;

          case ScrollBarChildAccessibleObject.ChildType.HorizontalThumb:
          case ScrollBarChildAccessibleObject.ChildType.VerticalThumb:
            return AccessibleRole.Indicator;

          default:
            return AccessibleRole.None;
        }
      }
    }

    /// <summary>
    /// Starts from the base state and only ever adds flags, so several can be combined. For
    /// example, a disabled, hidden owner yields both Invisible and Unavailable.
    /// </summary>
    public override AccessibleStates State
    {
      get
      {
        AccessibleStates states = base.State;

        if( !this.m_owner.Visible )
        {
          states |= AccessibleStates.Invisible;
        }

        // A part can be invisible on its own while the owner is visible. For example, Bounds of
        // width 0 and height 17 fails the width check and adds Invisible.
        Rectangle bounds = this.Bounds;

        if( ( bounds.Width <= 0 ) || ( bounds.Height <= 0 ) )
        {
          states |= AccessibleStates.Invisible;
        }

        if( !this.m_owner.Enabled )
        {
          states |= AccessibleStates.Unavailable;
        }

        return states;
      }
    }

    /// <summary>
    /// First and last child are resolved through this object's own GetChild and GetChildCount.
    /// </summary>
    public override AccessibleObject Navigate( AccessibleNavigation navdir )
    {
      switch( navdir )
      {
        case AccessibleNavigation.FirstChild:
          return this.GetChild( 0 );

        case AccessibleNavigation.LastChild:
          return this.GetChild( this.GetChildCount() - 1 );

        // Other directions, such as next and previous, are answered by the parent when it
        // implements IAccessibleChildNavigationSupport. Otherwise null is returned, meaning there
        // is no target.
        default:
          IAccessibleChildNavigationSupport navigationSupport = this.Parent as IAccessibleChildNavigationSupport;
          return ( navigationSupport == null ) ? null : navigationSupport.ChildNavigate( this, navdir );
      }
    }
  }
}
