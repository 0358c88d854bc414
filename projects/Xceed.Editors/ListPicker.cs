using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Editors
{
  /// <summary>
  /// The month list of the calendar's title: a borderless popup listing strings. Locate puts the
  /// item given as the selection under a screen point; the user drags over the list (it holds the
  /// mouse capture) and releases the button on an item, which raises Picked. Selection is then the
  /// offset of the picked item from the located one (0 when released outside the list).
  /// </summary>
  internal class ListPicker : Form
  {
    public ListPicker( Form owner )
    {
      this.FormBorderStyle = FormBorderStyle.None;
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.Manual;
      this.BackColor = SystemColors.Window;
      this.ForeColor = SystemColors.WindowText;
      this.Owner = owner;
      this.SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer | ControlStyles.UserPaint, true );
    }

    public event EventHandler Picked;

    public int Count
    {
      get
      {
        return m_items.Count;
      }
    }

    /// <summary>
    /// The picked item's offset from the item given to Locate.
    /// </summary>
    public int Selection
    {
      get
      {
        if( m_current < 0 )
          return 0;

        return m_current - m_located;
      }
    }

    protected override bool ShowWithoutActivation
    {
      get
      {
        return true;
      }
    }

    public void Add( string item )
    {
      m_items.Add( item );
    }

    public void Clear()
    {
      m_items.Clear();
      m_current = -1;
      m_located = 0;
    }

    /// <summary>
    /// Sizes the list to its items and centres the item at index selection on screenPoint.
    /// </summary>
    public void Locate( int selection, Point screenPoint )
    {
      m_located = selection;
      m_current = selection;

      int width = 0;

      foreach( string item in m_items )
        width = Math.Max( width, TextRenderer.MeasureText( item, this.Font ).Width );

      m_itemHeight = this.Font.Height + 2;
      this.Size = new Size( width + 16, ( m_items.Count * m_itemHeight ) + 2 );
      this.Location = new Point( screenPoint.X - ( this.Width / 2 ), screenPoint.Y - ( selection * m_itemHeight ) - ( m_itemHeight / 2 ) - 1 );
      this.Invalidate();
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      int current = this.ClientRectangle.Contains( e.X, e.Y ) ? this.GetItemAt( e.Y ) : -1;

      if( current != m_current )
      {
        m_current = current;
        this.Invalidate();
      }
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );

      m_current = this.ClientRectangle.Contains( e.X, e.Y ) ? this.GetItemAt( e.Y ) : -1;
      this.Capture = false;

      if( this.Picked != null )
        this.Picked( this, EventArgs.Empty );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Graphics graphics = e.Graphics;
      graphics.Clear( this.BackColor );

      for( int i = 0; i < m_items.Count; i++ )
      {
        Rectangle itemRectangle = new Rectangle( 1, 1 + ( i * m_itemHeight ), this.ClientSize.Width - 2, m_itemHeight );
        Color foreColor = this.ForeColor;

        if( i == m_current )
        {
          using( Brush brush = new SolidBrush( SystemColors.Highlight ) )
            graphics.FillRectangle( brush, itemRectangle );

          foreColor = SystemColors.HighlightText;
        }

        TextRenderer.DrawText( graphics, ( string )m_items[ i ], this.Font, itemRectangle, foreColor,
          TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine );
      }

      ControlPaint.DrawBorder( graphics, this.ClientRectangle, SystemColors.WindowFrame, ButtonBorderStyle.Solid );
    }

    private int GetItemAt( int y )
    {
      if( m_itemHeight <= 0 )
        return -1;

      int index = ( y - 1 ) / m_itemHeight;

      if( ( index < 0 ) || ( index >= m_items.Count ) )
        return -1;

      return index;
    }

    private ArrayList m_items = new ArrayList();
    private int m_located;
    private int m_current = -1;
    private int m_itemHeight;
  }
}
