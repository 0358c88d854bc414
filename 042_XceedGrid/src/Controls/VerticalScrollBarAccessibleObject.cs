/*
 * Exposes a vertical WinScrollBar to accessibility clients as a scroll bar with five fixed
 * children, ordered top to bottom: up button, upper shaft, thumb, lower shaft, down button. Parent
 * and Navigate run their Core methods on the owner's UI thread when called from another thread.
 * Moves between siblings are handed to the parent through IAccessibleChildNavigationSupport, and
 * this object answers the same interface for its own children.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

namespace Xceed.Grid.Controls
{
	internal class VerticalScrollBarAccessibleObject : Control.ControlAccessibleObject, IAccessibleChildNavigationSupport
	{
		public WinScrollBar Owner
		{
			get
			{
				return base.Owner as WinScrollBar;
			}
		}

		public override AccessibleRole Role
		{
			get
			{
				return AccessibleRole.ScrollBar;
			}
		}

		public override string Value
		{
			get
			{
				WinScrollBar owner = this.Owner;
				if (owner != null)
				{
					int scrollRange = owner.Maximum - owner.Minimum;
					if (scrollRange > 0)
					{
						// Reports the position as a whole percentage using integer division:
						// Minimum 0, Maximum 200, Value 50 gives 50*100/200 = "25". An empty or
						// inverted range falls through to "0".
						return ((owner.Value - owner.Minimum) * 100 / scrollRange).ToString(CultureInfo.InvariantCulture);
					}
				}
				return "0";
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public override AccessibleObject Parent
		{
			get
			{
				WinScrollBar owner = this.Owner;
				if (owner != null && owner.InvokeRequired)
				{
					// Invoke runs GetParentCore on the control's thread and blocks until it
					// returns.
					return (AccessibleObject)owner.Invoke(new VerticalScrollBarAccessibleObject.DelegateAccessibleObject(this.GetParentCore));
				}
				return this.GetParentCore();
			}
		}

		private AccessibleObject GetParentCore()
		{
			WinScrollBar owner = this.Owner;
			if (owner == null)
			{
				return null;
			}
			return owner.Parent.AccessibilityObject;
		}

		public VerticalScrollBarAccessibleObject(WinScrollBar scrollBar) : base(scrollBar)
		{
			// The array order is the visual top-to-bottom order, which index-based stepping in
			// ChildNavigate relies on.
			this.m_childs = new AccessibleObject[5];
			this.m_childs[0] = new ScrollBarChildAccessibleObject(scrollBar, ScrollBarChildAccessibleObject.ChildType.UpButton);
			this.m_childs[1] = new ScrollBarChildAccessibleObject(scrollBar, ScrollBarChildAccessibleObject.ChildType.UpShaft);
			this.m_childs[2] = new ScrollBarChildAccessibleObject(scrollBar, ScrollBarChildAccessibleObject.ChildType.VerticalThumb);
			this.m_childs[3] = new ScrollBarChildAccessibleObject(scrollBar, ScrollBarChildAccessibleObject.ChildType.DownShaft);
			this.m_childs[4] = new ScrollBarChildAccessibleObject(scrollBar, ScrollBarChildAccessibleObject.ChildType.DownButton);
		}

		public override int GetChildCount()
		{
			return this.m_childs.Length;
		}

		public override AccessibleObject GetChild(int index)
		{
			if (index < 0 || index >= this.m_childs.Length)
			{
				return null;
			}
			return this.m_childs[index];
		}

		private int GetChildIndex(AccessibleObject child)
		{
			return Array.IndexOf<AccessibleObject>(this.m_childs, child);
		}

		/// <summary>
		/// Steps one place through m_childs from the given child; Up and Previous step back, Down
		/// and Next step forward, and GetChild returns null past either end. A child not in the
		/// array gives index -1, so Next yields the first child and Previous yields null.
		/// </summary>
		AccessibleObject IAccessibleChildNavigationSupport.ChildNavigate(AccessibleObject child, AccessibleNavigation navdir)
		{
			switch (navdir)
			{
			case AccessibleNavigation.Up:
			case AccessibleNavigation.Previous:
				return this.GetChild(this.GetChildIndex(child) - 1);
			case AccessibleNavigation.Down:
			case AccessibleNavigation.Next:
				return this.GetChild(this.GetChildIndex(child) + 1);
			default:
				return null;
			}
		}

		public override AccessibleObject Navigate(AccessibleNavigation navdir)
		{
			WinScrollBar owner = this.Owner;
			if (owner != null && owner.InvokeRequired)
			{
				return (AccessibleObject)owner.Invoke(new VerticalScrollBarAccessibleObject.AccessibleNavigationDelegateAccessibleObject(this.NavigateCore), new object[]
				{
					navdir
				});
			}
			return this.NavigateCore(navdir);
		}

		private AccessibleObject NavigateCore(AccessibleNavigation navdir)
		{
			switch (navdir)
			{
			// First and last child are resolved here; any other direction asks the parent to move
			// from this object among its siblings, or returns null when the parent doesn't
			// implement IAccessibleChildNavigationSupport.
			case AccessibleNavigation.FirstChild:
				return this.GetChild(0);
			case AccessibleNavigation.LastChild:
				return this.GetChild(this.GetChildCount() - 1);
			default:
			{
				IAccessibleChildNavigationSupport accessibleChildNavigationSupport = this.Parent as IAccessibleChildNavigationSupport;
				if (accessibleChildNavigationSupport == null)
				{
					return null;
				}
				return accessibleChildNavigationSupport.ChildNavigate(this, navdir);
			}
			}
		}

		private AccessibleObject[] m_childs;

		private delegate AccessibleObject DelegateAccessibleObject();

		private delegate AccessibleObject AccessibleNavigationDelegateAccessibleObject(AccessibleNavigation param);
	}
}
