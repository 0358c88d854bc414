/*
 * Presents the WinButton children of a WinButtonContainerControl as a list without storing
 * anything itself: each read builds a fresh ArrayList through ButtonList by filtering the panel's
 * Controls, and each write acts directly on that Controls collection. Indexes count only
 * WinButtons, so they can differ from child indexes in the panel when other controls sit beside
 * the buttons. The typed public members forward to the explicit IList members. Every member reads
 * m_parentPanel, so an instance must be created through the panel constructor before use.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Xceed.Editors
{
  public class WinButtonCollection : ICollection, IList
  {
    internal WinButtonCollection()
    {
    }

    internal WinButtonCollection( WinButtonContainerControl buttonPanel )
      : this()
    {
      m_parentPanel = buttonPanel;
    }

    // This implementation does not
    // return Controls/WinButtonControls, it
    // returns WinButtons.
    private ArrayList ButtonList
    {
      get
      {
        // A new list is built on every access, so it is a snapshot: adding to or removing from it
        // never changes the panel.
        ArrayList returnValue = new ArrayList();

        // We use alogorithm below so that if, at any time, we change the GetEnumerator()
        // implementation, ButtonList always remains valid.
        foreach( Control control in m_parentPanel.Controls )
        {
          WinButton button = control as WinButton;

          if( button != null )
          {
            returnValue.Add( button );
          }
        }
        return returnValue;
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "object", Justification = "Method required by (Windows Forms) design." )]
    object IList.this[ int index ]
    {
      get
      {
        return this.ButtonList[ index ];
      }
      set
      {
        WinButton replaceButton = value as WinButton;

        // A value that is not a WinButton is ignored without error. The old button is looked up by
        // its index among WinButtons, and the new button takes its place in the panel.
        if( replaceButton != null )
        {
          ArrayList temp = this.ButtonList;
          // The child index is read before removal so the replacement lands in the same slot; with
          // children [Label, B0, B1] and index 1, B1 sits at child index 2, the new button is
          // appended by Add and then moved back to 2.
          int childIndex = m_parentPanel.Controls.GetChildIndex( temp[ index ] as WinButton );
          m_parentPanel.Controls.Remove( temp[ index ] as WinButton );
          m_parentPanel.Controls.Add( replaceButton );
          m_parentPanel.Controls.SetChildIndex( replaceButton, childIndex );
          m_parentPanel.Invalidate();
        }
      }
    }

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
        // There might be synchronization issues
        // with the control enumeration.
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

    public WinButton this[ int index ]
    {
      get
      {
        return ( WinButton )this.ButtonList[ index ];
      }
      set
      {
        // The value is already typed WinButton, so this test only screens out null, which leaves
        // the collection unchanged.
        WinButton replaceButton = value as WinButton;

        if( replaceButton != null )
        {
          ArrayList temp = this.ButtonList;
          int childIndex = m_parentPanel.Controls.GetChildIndex( temp[ index ] as WinButton );
          m_parentPanel.Controls.Remove( temp[ index ] as WinButton );
          m_parentPanel.Controls.Add( replaceButton );
          m_parentPanel.Controls.SetChildIndex( replaceButton, childIndex );
          m_parentPanel.Invalidate();
        }
      }
    }

    public void Remove( WinButton button )
    {
      ( ( IList )this ).Remove( button );
    }

    void IList.Remove( object item )
    {
      WinButton button = item as WinButton;

      if( button != null )
      {
        m_parentPanel.Controls.Remove( button );
      }
    }

    public void Insert( int index, WinButton button )
    {
      ( ( IList )this ).Insert( index, button );
    }

    void IList.Insert( int index, object item )
    {
      if( item != null )
      {
        ArrayList temp = this.ButtonList;

        WinButton button = item as WinButton;

        if( button != null )
        {
          // Inserted buttons get a fixed height and are docked Left when their Dock is None or
          // Fill; any other dock style is kept.
          button.Height = WinButtonCollection.SquareButtonSize;

          if( button.Dock == DockStyle.None || button.Dock == DockStyle.Fill )
            button.Dock = DockStyle.Left;

          m_parentPanel.Controls.Add( button );
          // An index outside the current button range leaves the button at the end where Add
          // placed it; with two buttons, index 2 appends.
          if( index >= 0 && index < temp.Count )
            m_parentPanel.Controls.SetChildIndex( button, m_parentPanel.Controls.GetChildIndex( temp[ index ] as WinButton ) );
          m_parentPanel.Invalidate();
        }
      }

    }

    public int Add( WinButton button )
    {
      return ( ( IList )this ).Add( button );
    }

    /// <summary>
    /// Unlike Insert, which ignores a non-WinButton item, Add throws for one.
    /// </summary>
    int IList.Add( object item )
    {
      WinButton button = item as WinButton;

      if( button != null )
      {
        button.Height = WinButtonCollection.SquareButtonSize;

        if( button.Dock == DockStyle.None || button.Dock == DockStyle.Fill )
          button.Dock = DockStyle.Left;

        m_parentPanel.Controls.Add( button );
        m_parentPanel.Invalidate();

        // The returned position counts only WinButtons, read from a new snapshot after the add.
        return this.ButtonList.IndexOf( button );
      }

      throw new InvalidCastException( "Only WinButtons can be added to this collection." );
    }

    public void Clear()
    {
      // Iterating a snapshot lets buttons be removed from Controls during the loop; non-button
      // controls are left in the panel.
      foreach( WinButton button in this.ButtonList )
      {
        m_parentPanel.Controls.Remove( button );
      }

    }

    public bool Contains( WinButton button )
    {
      return ( ( IList )this ).Contains( button );
    }

    bool IList.Contains( object item )
    {
      // A non-WinButton item becomes null here, and the lookup is made against the panel's
      // Controls.
      return m_parentPanel.Controls.Contains( item as WinButton );
    }

    public int IndexOf( WinButton button )
    {
      return ( ( IList )this ).IndexOf( button );
    }

    int IList.IndexOf( object item )
    {
      // This is a bit odd, since it returns the index
      // in the ButtonList, not realistically corresponding
      // to the actual index in the Controls collection.
      return this.ButtonList.IndexOf( item );
    }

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

    public void RemoveAt( int index )
    {
      // The index counts WinButtons only, so it is resolved through the snapshot before removal
      // from the panel.
      m_parentPanel.Controls.Remove( this.ButtonList[ index ] as WinButton );
    }

    public virtual IEnumerator GetEnumerator()
    {
      return this.ButtonList.GetEnumerator();
    }

    /// <summary>
    /// Height in pixels given to every button passed through Add or Insert.
    /// </summary>
    private const int SquareButtonSize = 18;
    private WinButtonContainerControl m_parentPanel = null;
  }
}
