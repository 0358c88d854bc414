/*
 * Exposes each part of a scroll bar (the two arrow buttons, the two shaft areas on either side of
 * the thumb, and the thumb) as its own accessibility child of a WinScrollBar. One instance stands
 * for one part, fixed by the ChildType given at construction. Every public member that reads or
 * changes the owner control checks InvokeRequired and, when the caller is on another thread,
 * marshals a matching private Core method onto the owner's UI thread through Invoke. The Core
 * methods map the child type onto the owner's scroll methods, its part rectangles in screen
 * coordinates, and its Visible and Enabled flags. Sibling navigation is handed to the parent
 * accessibility object when that object supports it.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Xceed.Grid.Controls
{
  internal class ScrollBarChildAccessibleObject : AccessibleObject
  {
    /// <summary>
    /// Horizontal parts come first, then vertical ones. Each group runs previous button, previous
    /// shaft, thumb, next shaft, next button, and the members below treat Left/Up and Right/Down
    /// the same way.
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

    public ScrollBarChildAccessibleObject( WinScrollBar owner, ScrollBarChildAccessibleObject.ChildType childType )
    {
      m_owner = owner;
      m_childType = childType;
    }

    public override void DoDefaultAction()
    {
      // Invoke blocks the calling thread until the UI thread has run the action, so the scroll has
      // happened by the time this method returns.
      if( ( m_owner != null ) && ( m_owner.InvokeRequired ) )
      {
        // Synchronous call
        m_owner.Invoke( new VoidDelegate( this.DoDefaultActionCore ) );
      }
      else
      {
        this.DoDefaultActionCore();
      }
    }

    private void DoDefaultActionCore()
    {
      // Thumb types match no case, so they have no action here, which fits DefaultAction returning
      // an empty string for them.
      switch( m_childType )
      {
        case ScrollBarChildAccessibleObject.ChildType.LeftButton:

        case ScrollBarChildAccessibleObject.ChildType.UpButton:

          m_owner.SmallScrollPrevious();
          break;

        case ScrollBarChildAccessibleObject.ChildType.LeftShaft:

        case ScrollBarChildAccessibleObject.ChildType.UpShaft:

          m_owner.LargeScrollPrevious();
          break;

        case ScrollBarChildAccessibleObject.ChildType.RightShaft:

        case ScrollBarChildAccessibleObject.ChildType.DownShaft:

          m_owner.LargeScrollNext();
          break;

        case ScrollBarChildAccessibleObject.ChildType.RightButton:

        case ScrollBarChildAccessibleObject.ChildType.DownButton:

          m_owner.SmallScrollNext();
          break;
      }
    }

    public override Rectangle Bounds
    {
      get
      {
        // Same marshalling as DoDefaultAction: the owner's rectangles are read only on its UI
        // thread, and the boxed result is unboxed back to Rectangle.
        if( ( m_owner != null ) && ( m_owner.InvokeRequired ) )
        {
          // Synchronous call
          return (Rectangle)m_owner.Invoke( new DelegateRectangle( this.GetBoundsCore ) );
        }

        return this.GetBoundsCore();
      }
    }

    private Rectangle GetBoundsCore()
    {
      // The owner's part rectangles are in client coordinates, and RectangleToScreen converts them
      // because accessibility clients expect screen bounds. For example, a PreviousButton at
      // (0,0,16,16) on a scroll bar whose client origin is at screen (200,300) is reported as
      // (200,300,16,16).
      switch( m_childType )
      {
        case ScrollBarChildAccessibleObject.ChildType.LeftButton:

        case ScrollBarChildAccessibleObject.ChildType.UpButton:

          return m_owner.RectangleToScreen( m_owner.PreviousButton );

        case ScrollBarChildAccessibleObject.ChildType.LeftShaft:

        case ScrollBarChildAccessibleObject.ChildType.UpShaft:

          return m_owner.RectangleToScreen( m_owner.PreviousShaft );

        case ScrollBarChildAccessibleObject.ChildType.RightShaft:

        case ScrollBarChildAccessibleObject.ChildType.DownShaft:

          return m_owner.RectangleToScreen( m_owner.NextShaft );

        case ScrollBarChildAccessibleObject.ChildType.RightButton:

        case ScrollBarChildAccessibleObject.ChildType.DownButton:

          return m_owner.RectangleToScreen( m_owner.NextButton );

        case ScrollBarChildAccessibleObject.ChildType.HorizontalThumb:

        case ScrollBarChildAccessibleObject.ChildType.VerticalThumb:

          return m_owner.RectangleToScreen( m_owner.Thumb );

        default:

          return Rectangle.Empty;
      }
    }

    public override string DefaultAction
    {
      get
      {
        // Buttons and shafts report "Press", matching the parts DoDefaultActionCore acts on;
        // thumbs get an empty string.
        switch( m_childType )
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

    public override string Description
    {
      get
      {
        switch( m_childType )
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

    public override string Name
    {
      get
      {
        // A Name assigned through the setter overrides the built-in labels. Setting it back to
        // null brings the per-type label back.
        if( m_name != null )
        {
          return m_name;
        }

        switch( m_childType )
        {
          case ScrollBarChildAccessibleObject.ChildType.LeftButton:

            return "Column left";

          case ScrollBarChildAccessibleObject.ChildType.UpButton:

            return "Line up";

          case ScrollBarChildAccessibleObject.ChildType.LeftShaft:

            return "Page left";

          case ScrollBarChildAccessibleObject.ChildType.UpShaft:

            return "Page up";

          // Both thumbs share the label "Position"; their Description strings are what tell them
          // apart.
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
        m_name = value;
      }
    }

    public override AccessibleObject Parent
    {
      get
      {
        if( ( m_owner != null ) && ( m_owner.InvokeRequired ) )
        {
          // Synchronous call
          return (AccessibleObject)m_owner.Invoke( new DelegateAccessibleObject( this.GetParentCore ) );
        }

        return this.GetParentCore();
      }
    }

    /// <summary>
    /// Called only on the owner's UI thread by Parent, so the scroll bar's own accessibility object
    /// is read on the thread that owns it.
    /// </summary>
    private AccessibleObject GetParentCore()
    {
      return m_owner.AccessibilityObject;
    }

    public override AccessibleRole Role
    {
      get
      {
        // Every part except the thumb is exposed as a push button. The thumbs are indicators
        // because they show the position rather than act when pressed.
        switch( m_childType )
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

    public override AccessibleStates State
    {
      get
      {
        if( ( m_owner != null ) && ( m_owner.InvokeRequired ) )
        {
          // Synchronous call
          return (AccessibleStates)m_owner.Invoke( new DelegateAccessibleStates( this.GetStateCore ) );
        }

        return this.GetStateCore();
      }
    }

    private AccessibleStates GetStateCore()
    {
      // Flags are added with OR on top of the base state, so several conditions can stack, for
      // example Invisible together with Unavailable.
      AccessibleStates states = base.State;

      if( !m_owner.Visible )
      {
        states |= AccessibleStates.Invisible;
      }

      // Bounds is read here while already on the UI thread, so InvokeRequired is false and it goes
      // straight to GetBoundsCore. A part with zero width or height, such as a shaft when the
      // thumb sits at that end, is reported as invisible even though the control itself is shown.
      Rectangle rect = this.Bounds;

      if( ( rect.Width <= 0 ) || ( rect.Height <= 0 ) )
      {
        states |= System.Windows.Forms.AccessibleStates.Invisible;
      }

      if( !m_owner.Enabled )
      {
        states |= AccessibleStates.Unavailable;
      }

      return states;
    }

    public override AccessibleObject Navigate( AccessibleNavigation navdir )
    {
      if( ( m_owner != null ) && ( m_owner.InvokeRequired ) )
      {
        // Synchronous call
        return (AccessibleObject)m_owner.Invoke( new AccessibleNavigationDelegateAccessibleObject( this.NavigateCore ),
          new object[] { navdir } );
      }

      return this.NavigateCore( navdir );
    }

    private System.Windows.Forms.AccessibleObject NavigateCore( AccessibleNavigation navdir )
    {
      // First and last child go to this object's own child members, which this class does not
      // override. Every other direction asks the parent to find a sibling.
      switch( navdir )
      {
        case AccessibleNavigation.FirstChild:
          return this.GetChild( 0 );

        case AccessibleNavigation.LastChild:
          return this.GetChild( this.GetChildCount() - 1 );

        default:

          // When the parent does not implement IAccessibleChildNavigationSupport, sibling
          // navigation returns null, which tells the accessibility client there is no element in
          // that direction.
          IAccessibleChildNavigationSupport supportAccessible = this.Parent as IAccessibleChildNavigationSupport;

          if( supportAccessible == null )
          {
            return null;
          }

          return supportAccessible.ChildNavigate( this, navdir );
      }
    }

    /// <summary>
    /// These delegate types exist so that each Core method can be passed to Control.Invoke with a
    /// matching signature and return type.
    /// </summary>
    private delegate System.Windows.Forms.AccessibleObject AccessibleNavigationDelegateAccessibleObject( AccessibleNavigation param );

    private delegate Rectangle DelegateRectangle();
    private delegate void VoidDelegate();
    private delegate AccessibleObject DelegateAccessibleObject();
    private delegate AccessibleStates DelegateAccessibleStates();
    /// <summary>
    /// Null until the Name setter is used; while null, Name returns the default label for the child
    /// type.
    /// </summary>
    private string m_name;
    /// <summary>
    /// The scroll bar this part belongs to. It supplies the thread affinity, the geometry, the
    /// scroll actions and the visibility and enabled flags.
    /// </summary>
    private WinScrollBar m_owner;
    private ScrollBarChildAccessibleObject.ChildType m_childType;
  }
}
