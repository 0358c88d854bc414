/*
 * Presents the WinButton children of a parent panel as a list without storing any buttons itself.
 * Every read rebuilds a list from the panel's Controls in control order, and every write adds,
 * removes or moves children of that panel. List indexes count only WinButton children, while the
 * panel's child indexes also count any other controls, so the setters and Insert convert between
 * the two. Buttons added through Add or Insert are given an 18-pixel height and docked right
 * unless they are already docked to an edge.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Xceed.Editors
{
	////<summary>The WinButtonCollection holds a collection of WinButton objects.</summary>
	////<seealso cref="Xceed.Editors.WinButton"/>
	public class WinButtonCollection : ICollection, IList
	{
		#region Constants

		private const int SquareButtonSize = 18;

		#endregion Constants

		#region Private Fields

		private WinButtonContainerControl m_parentPanel;

		#endregion Private Fields

		#region Private Properties

		/// <summary>
		/// Builds a new snapshot on each access, so changes to the returned list never reach the
		/// panel. Callers that need several lookups keep one snapshot in a local variable.
		/// </summary>
		private ArrayList ButtonList
		{
			get
			{
				ArrayList arr = new ArrayList();

				foreach( Control c in m_parentPanel.Controls )
				{
					WinButton b = c as WinButton;
					if( b != null )
						arr.Add( b );
				}
				return arr;
			}
		}

		#endregion Private Properties

		#region Constructors

		internal WinButtonCollection()
		{
		}

		internal WinButtonCollection( WinButtonContainerControl buttonPanel )
			: this()
		{
			this.m_parentPanel = buttonPanel;
		}

		#endregion Constructors

		#region IList Members

		object IList.this[int index]
		{
			get
			{
				return this.ButtonList[ index ];
			}
			set
			{
				WinButton button = value as WinButton;
				if( button != null )
				{
					ArrayList buttons = this.ButtonList;
					// The old button's position among all panel controls is read before it is
					// removed, so the new button can take the same slot. For example, if the old
					// button was child 2, the new one is added at the end and then moved back to
					// 2. An out-of-range index throws from the snapshot before the panel changes,
					// and a value that is not a WinButton is ignored.
					int childIndex = this.m_parentPanel.Controls.GetChildIndex( buttons[ index ] as WinButton );
					this.m_parentPanel.Controls.Remove( buttons[ index ] as WinButton );

					this.m_parentPanel.Controls.Add( button );
					this.m_parentPanel.Controls.SetChildIndex( button, childIndex );
					this.m_parentPanel.Invalidate();
				}
			}
		}

		#endregion IList Members

		#region ICollection Members

		public int Count
		{
			get
			{
				return this.ButtonList.Count;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		public void CopyTo( Array array, int index )
		{
			this.ButtonList.CopyTo( array, index );
		}

		#endregion ICollection Members

		#region IButtonCollection Members

		public WinButton this[ int index ]
		{
			get
			{
				return (WinButton)this.ButtonList[ index ];
			}
			set
			{
				WinButton button = value;
				if( button != null )
				{
					ArrayList buttons = this.ButtonList;
					// Same replacement as the IList setter. A null value leaves the panel
					// unchanged.
					int childIndex = this.m_parentPanel.Controls.GetChildIndex( buttons[ index ] as WinButton );
					this.m_parentPanel.Controls.Remove( buttons[ index ] as WinButton );

					this.m_parentPanel.Controls.Add( button );
					this.m_parentPanel.Controls.SetChildIndex( button, childIndex );
					this.m_parentPanel.Invalidate();
				}
			}
		}

		public void Remove( WinButton button )
		{
			( (IList)this ).Remove( button );
		}

		void IList.Remove( object item )
		{
			WinButton button = item as WinButton;
			if( button != null )
				this.m_parentPanel.Controls.Remove( button );
		}

		////<summary>Inserts the specified WinButton.</summary>
		////<param name="index">The index to insert the WinButton at.</param>
		////<param name="button">The WinButton to insert.</param>
		public void Insert( int index, WinButton button )
		{
			( (IList)this ).Insert( index, button );
		}

		void IList.Insert( int index, object item )
		{
			if( item == null )
				return;

			WinButton button = item as WinButton;
			if( button != null )
			{
				// Top, Bottom and Left docking are kept. None or Fill becomes Right so the button
				// lines up along the panel's edge.
				button.Height = SquareButtonSize;

				if( ( button.Dock == DockStyle.None ) || ( button.Dock == DockStyle.Fill ) )
					button.Dock = DockStyle.Right;

				// The snapshot is taken before Add so that buttons[index] is still the button now
				// at that position.
				ArrayList buttons = this.ButtonList;
				this.m_parentPanel.Controls.Add( button );
				// The new button takes that button's child index and pushes it one place later. A
				// negative or too-large index leaves the new button where Controls.Add put it.
				if( ( index >= 0 ) && ( index < buttons.Count ) )
					this.m_parentPanel.Controls.SetChildIndex( button, this.m_parentPanel.Controls.GetChildIndex( buttons[ index ] as WinButton ) );
				this.m_parentPanel.Invalidate();
			}
		}

		////<summary>Adds a new WinButton to this collection.</summary>
		////<exception cref="System.InvalidCastException">The parameter specified is not a Xceed.Editors.WinButton.</exception>
		////<param name="button">The WinButton to add.</param>
		////<returns>The index in this collection where the button was inserted at.</returns>
		public int Add( WinButton button )
		{
			return ( (IList)this ).Add( button );
		}

		int IList.Add( object item )
		{
			WinButton button = item as WinButton;
			if( button != null )
			{
				button.Height = SquareButtonSize;

				if( ( button.Dock == DockStyle.None ) || ( button.Dock == DockStyle.Fill ) )
					button.Dock = DockStyle.Right;

				this.m_parentPanel.Controls.Add( button );
				this.m_parentPanel.Invalidate();
			}
			else
				throw new InvalidCastException( "Only WinButtons can be added to this collection." );

			// Returns the button's position among WinButtons only, which can differ from its child
			// index in the panel.
			return this.ButtonList.IndexOf( button );
		}

		public void Clear()
		{
			// Iterates the snapshot, so removing children from the panel does not disturb the
			// loop.
			foreach( WinButton b in this.ButtonList )
				this.m_parentPanel.Controls.Remove( b );
		}

		public bool Contains( WinButton button )
		{
			return ( (IList)this ).Contains( button );
		}

		bool IList.Contains( object item )
		{
			// Any item that is not a WinButton becomes null before the panel's Controls is
			// checked.
			return this.m_parentPanel.Controls.Contains( item as WinButton );
		}

		public int IndexOf( WinButton button )
		{
			return ( (IList)this ).IndexOf( button );
		}

		int IList.IndexOf( object item )
		{
			// Returns -1 for items that are not buttons in the panel.
			return this.ButtonList.IndexOf( item );
		}

		#endregion IButtonCollection Members

		#region IList Members

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		////<summary>Removes the item at the specified index.</summary>
		////<param name="index">The index of the element to remove.</param>
		////<exception cref="System.ArgumentOutOfRangeException"> The index is not valid for this collection.</exception>
		public void RemoveAt( int index )
		{
			// An invalid index throws ArgumentOutOfRangeException from the snapshot.
			this.m_parentPanel.Controls.Remove( this.ButtonList[ index ] as WinButton );
		}

		#endregion IList Members

		#region IEnumerable Members

		/// <summary>
		/// Enumerates a snapshot, so buttons added or removed afterwards neither appear in it nor
		/// break it.
		/// </summary>
		public virtual IEnumerator GetEnumerator()
		{
			return this.ButtonList.GetEnumerator();
		}

		#endregion IEnumerable Members
	}
}
