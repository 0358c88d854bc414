using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.DockingWindows
{
  /// <summary>
  /// One line of the Ctrl+Tab window list: a window's text and image, with the object it stands
  /// for in Tag. Its bounds are set by the list's layout.
  /// </summary>
  internal class CtrlTabListItem
  {
    public CtrlTabListItem( string text, Image image )
    {
      m_text = ( text == null ) ? string.Empty : text;
      m_image = image;
    }

    public string Text
    {
      get
      {
        return m_text;
      }
      set
      {
        m_text = ( value == null ) ? string.Empty : value;
        this.OnChanged();
      }
    }

    public Image Image
    {
      get
      {
        return m_image;
      }
      set
      {
        m_image = value;
        this.OnChanged();
      }
    }

    public Font Font
    {
      get
      {
        return ( m_font == null ) ? Control.DefaultFont : m_font;
      }
      set
      {
        m_font = value;
        this.OnChanged();
      }
    }

    public object Tag
    {
      get
      {
        return m_tag;
      }
      set
      {
        m_tag = value;
      }
    }

    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
    }

    internal Rectangle BoundsInternal
    {
      get
      {
        return m_bounds;
      }
      set
      {
        m_bounds = value;
      }
    }

    internal event EventHandler Changed;

    private void OnChanged()
    {
      if( this.Changed != null )
        this.Changed( this, EventArgs.Empty );
    }

    private string m_text;
    private Image m_image;
    private Font m_font;
    private object m_tag;
    private Rectangle m_bounds;
  }

  /// <summary>
  /// The items of a Ctrl+Tab list: CollectionChange when items come or go, ItemChange when one
  /// of them changes its text, image or font.
  /// </summary>
  internal class CtrlTabItemCollection : IEnumerable
  {
    public int Count
    {
      get
      {
        return m_items.Count;
      }
    }

    public CtrlTabListItem this[ int index ]
    {
      get
      {
        return ( CtrlTabListItem )m_items[ index ];
      }
    }

    public int Add( CtrlTabListItem item )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      int index = m_items.Add( item );
      item.Changed += new EventHandler( this.OnItemChanged );
      this.OnCollectionChange();
      return index;
    }

    public void Remove( CtrlTabListItem item )
    {
      if( !m_items.Contains( item ) )
        return;

      m_items.Remove( item );
      item.Changed -= new EventHandler( this.OnItemChanged );
      this.OnCollectionChange();
    }

    public void Clear()
    {
      foreach( CtrlTabListItem item in m_items )
        item.Changed -= new EventHandler( this.OnItemChanged );

      m_items.Clear();
      this.OnCollectionChange();
    }

    public int IndexOf( CtrlTabListItem item )
    {
      return m_items.IndexOf( item );
    }

    public IEnumerator GetEnumerator()
    {
      return m_items.GetEnumerator();
    }

    public event EventHandler CollectionChange;
    public event EventHandler ItemChange;

    private void OnCollectionChange()
    {
      if( this.CollectionChange != null )
        this.CollectionChange( this, EventArgs.Empty );
    }

    private void OnItemChanged( object sender, EventArgs e )
    {
      if( this.ItemChange != null )
        this.ItemChange( sender, e );
    }

    private ArrayList m_items = new ArrayList();
  }

  /// <summary>
  /// The up or down scroll slot of a Ctrl+Tab list, shown when items are out of view.
  /// </summary>
  internal class CtrlTabListScrollButton
  {
    public CtrlTabListScrollButton( bool isUp )
    {
      m_isUp = isUp;
    }

    public bool IsUp
    {
      get
      {
        return m_isUp;
      }
    }

    public bool Visible
    {
      get
      {
        return m_visible;
      }
      set
      {
        m_visible = value;
      }
    }

    public Rectangle Bounds
    {
      get
      {
        return m_bounds;
      }
      set
      {
        m_bounds = value;
      }
    }

    private bool m_isUp;
    private bool m_visible;
    private Rectangle m_bounds;
  }
}
