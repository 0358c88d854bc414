using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Collections;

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
  internal class CtrlTabItemCollection : ListBase
  {
    public CtrlTabListItem this[ int index ]
    {
      get
      {
        return ( CtrlTabListItem )this.ListGetItem( index );
      }
    }

    public int Add( CtrlTabListItem item )
    {
      return this.ListAdd( item );
    }

    public void Clear()
    {
      foreach( CtrlTabListItem item in this )
        item.Changed -= new EventHandler( this.OnItemChanged );

      this.ListClear();
    }

    public int IndexOf( CtrlTabListItem item )
    {
      return this.ListIndexOf( item );
    }

    public event EventHandler CollectionChange;
    public event EventHandler ItemChange;

    protected override void OnInsertComplete( int index, object value )
    {
      ( ( CtrlTabListItem )value ).Changed += new EventHandler( this.OnItemChanged );
      this.OnCollectionChange();
    }

    protected override void OnClearComplete()
    {
      this.OnCollectionChange();
    }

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
