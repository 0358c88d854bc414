/*
 * Scrolls a text row's text in one of four directions while the CustomUI's header/footer check box
 * is checked, drawn over a header image painted on the base background. A WinForms timer moves
 * m_position one pixel per tick and invalidates the row. PaintForeground then wraps that position
 * at the paint rectangle's edges and draws the text there, plus a trailing copy in the horizontal
 * modes when Wrap is on. The timer stops when the row has no display area and restarts on the next
 * checked paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Down and Up move m_position.Y; the other two move m_position.X.
  /// </summary>
  public enum ScrollDirection
  {
    LeftToRight,
    RightToLeft,
    Down,
    Up
  }


  public class CustomScrollingTextRow : TextRow
  {
    private CustomUI m_customUI;
    private ScrollDirection m_scrollDirection = Xceed.Grid.Samples.ScrollDirection.LeftToRight;
    private Timer m_timer = new Timer();
    /// <summary>
    /// Measured text size, cached by PaintForeground and reset to Size.Empty on a text change so
    /// the new text is measured again.
    /// </summary>
    private Size m_size = Size.Empty;
    /// <summary>
    /// Set once the right-to-left start position has been placed at the paint rectangle's right
    /// edge.
    /// </summary>
    private bool m_posXInitialized;
    /// <summary>
    /// Scroll offset advanced by OnTick. X is compared with paint rectangle coordinates, while Y is
    /// added to the rectangle's top.
    /// </summary>
    private Point m_position = Point.Empty;
    private int m_timerInterval = 15; // milliseconds
    private bool m_wrap = true;

    public CustomScrollingTextRow( CustomUI customUI, string text, ScrollDirection scrollDirection )
      : base ( text )
    {
      m_customUI = customUI;
      m_scrollDirection = scrollDirection;

      // Every constructor, the copy constructor included, starts its own timer, so each clone
      // ticks separately.
      this.InitTimer();
    }

    public CustomScrollingTextRow( RowSelector rowSelector )
      : base ( rowSelector )
    {
      this.InitTimer();
    }

    protected CustomScrollingTextRow( CustomScrollingTextRow template )
      : base ( template )
    {
      m_scrollDirection = template.m_scrollDirection;
      m_timerInterval = template.m_timerInterval;
      m_wrap = template.m_wrap;
      // The position and cached size are not copied, so a clone starts scrolling from offset zero.
      m_customUI = template.m_customUI;

      this.InitTimer();
    }

    #region ScrollDirection Property

    [ApplyToDesigner( true )]
    public ScrollDirection ScrollDirection
    {
      get
      {
        return m_scrollDirection;
      }
      set
      {
        m_scrollDirection = value;
      }
    }
    #endregion ScrollDirection Property

    #region TimerInterval Property

    [ApplyToDesigner( true )]
    public int TimerInterval
    {
      get
      {
        return m_timerInterval;
      }
      set
      {
        // Negative values are rejected here; accepted values reach the running timer at once.
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "Value", value, "Value must be greater than or equal to 0." );

        m_timerInterval = value;
        m_timer.Interval = m_timerInterval;
      }
    }
    #endregion TimerInterval Property

    #region Wrap Property

    [ApplyToDesigner( true )]
    public bool Wrap
    {
      get
      {
        return m_wrap;
      }
      set
      {
        m_wrap = value;
      }
    }
    #endregion Wrap Property

    /// <summary>
    /// Trimming and word wrap are disabled, so the text is drawn whole on one line and can slide
    /// past the edges instead of being cut to fit.
    /// </summary>
    public override bool IsTrimmingAmbient
    {
      get
      {
        return false;
      }
    }

    public override bool IsWordWrapAmbient
    {
      get
      {
        return false;
      }
    }

    protected override StringTrimming DefaultTrimming
    {
      get
      {
        return StringTrimming.None;
      }
    }

    protected override bool DefaultWordWrap
    {
      get
      {
        return false;
      }
    }

    private void InitTimer()
    {
      m_timer.Interval = m_timerInterval;
      // A WinForms timer raises Tick on the UI thread, so OnTick can invalidate the row directly.
      m_timer.Tick += new EventHandler( this.OnTick );
      m_timer.Enabled = true;
    }

    private void OnTick( object sender, EventArgs e )
    {
      // A row with no display area stops its timer so it stops invalidating itself;
      // PaintForeground turns the timer back on.
      if( this.DisplayRectangle.IsEmpty )
      {
        m_timer.Enabled = false;
        return;
      }

      switch( m_scrollDirection )
      {
        case Xceed.Grid.Samples.ScrollDirection.Down:
          m_position.Y += 1;
          break;

        case Xceed.Grid.Samples.ScrollDirection.Up:
          m_position.Y -= 1;
          break;

        case Xceed.Grid.Samples.ScrollDirection.LeftToRight:
          m_position.X += 1;
          break;

        case Xceed.Grid.Samples.ScrollDirection.RightToLeft:
          m_position.X -= 1;
          break;
      }

      // The repaint runs PaintForeground, which applies the wrap rules to the new position.
      this.Invalidate();
    }

    protected override void OnTextChanged( EventArgs e )
    {
      // Clearing the cached size makes the next paint measure the new text.
      m_size = Size.Empty;
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      if( m_customUI.CheckHeaderFooterRows.Checked )
      {
        // Restarts a timer that OnTick stopped while the row had no display area.
        if( !m_timer.Enabled )
          m_timer.Enabled = true;

        Rectangle realPaintRect;

        using( StringFormat sf = this.GetDisplayStringFormat() )
        using( SolidBrush foreBrush = new SolidBrush( this.GetDisplayForeColor() ) )
        {
          Rectangle paintRect = e.DisplayRectangle;
          // Insets by a fifteenth of the width and a twentieth of the height per side. For
          // example, 300x40 becomes 260x36 shifted by (20, 2), then 257 wide.
          paintRect.Inflate( -paintRect.Width / 15, -paintRect.Height / 20 );
          paintRect.Width -= 3;

          Point pos = paintRect.Location;

          int paintRectWidth = paintRect.Width;
          Font rowFont = this.Font;
          string text = this.Text;

          if( m_size.IsEmpty )
          {
            m_size = Size.Ceiling(
                e.Graphics.MeasureString( text, rowFont ) );
          }

          bool thisWrap = this.Wrap;

          // Clipping to the inset rectangle hides the text once it has scrolled past the
          // rectangle's edges.
          e.Graphics.SetClip( paintRect );

          switch( m_scrollDirection )
          {
            case Xceed.Grid.Samples.ScrollDirection.LeftToRight:
              sf.Alignment = StringAlignment.Near;

              // Once the text passes the right edge it moves back by the area width, plus the
              // overrun when the text and a 25-pixel gap exceed the area. For example, with X 20,
              // width 257 and text 300, 278 becomes 278 - 257 - 68 = -47.
              if( m_position.X > paintRect.Right )
              {
                if( thisWrap )
                {
                  m_position.X = ( m_position.X - paintRectWidth )
                      - ( ( m_size.Width + 25 > paintRectWidth ) ? ( m_size.Width - paintRectWidth + 25 ) : 0 );
                }
                else
                {
                  m_position.X = -m_size.Width;
                }
              }

              // While the text overruns the area width, a second copy is drawn where the text will
              // wrap to, so it re-enters on the left before the first copy leaves.
              if( thisWrap && ( m_position.X + m_size.Width > paintRectWidth ) )
              {
                pos = paintRect.Location;
                pos.X = ( m_position.X - paintRectWidth )
                    - ( ( m_size.Width + 25 > paintRectWidth ) ? ( m_size.Width - paintRectWidth + 25 ) : 0 );

                realPaintRect = new Rectangle( pos, paintRect.Size );

                e.Graphics.DrawString( text, rowFont, foreBrush,
                    realPaintRect, sf );
              }

              pos = paintRect.Location;
              pos.X = m_position.X;
              break;

            case Xceed.Grid.Samples.ScrollDirection.RightToLeft:
              sf.Alignment = StringAlignment.Near;

              // The start is set to the right edge on the first paint, because the paint rectangle
              // is only known here.
              if( !m_posXInitialized )
              {
                m_position.X = paintRect.X + paintRectWidth;
                m_posXInitialized = true;
              }

              if( m_position.X > ( paintRect.X + paintRectWidth ) )
              {
                m_position.X = paintRect.X + paintRectWidth;
              }

              // Once the text has fully left on the left side: with wrap, it moves right by the
              // text width plus 25, or by the area width if that is larger; without wrap, it jumps
              // to paintRectWidth.
              if( m_position.X < paintRect.X - m_size.Width )
              {
                if( thisWrap )
                {
                  m_position.X = ( m_size.Width + 25 > paintRectWidth ) ? ( m_position.X + ( m_size.Width + 25 ) ) :
                      ( m_position.X + ( paintRectWidth ) );
                }
                else
                {
                  m_position.X = paintRectWidth;
                }
              }

              if( thisWrap )
              {
                pos = paintRect.Location;
                pos.X = ( m_size.Width + 25 > paintRectWidth ) ? ( m_position.X + ( m_size.Width + 25 ) ) :
                    ( m_position.X + ( paintRectWidth ) );

                // The trailing copy, offset by the same amount, is drawn only once the lead copy
                // starts crossing the left edge.
                if( m_position.X < paintRect.X )
                {
                  realPaintRect = new Rectangle( pos, paintRect.Size );
                  e.Graphics.DrawString( text, rowFont, foreBrush,
                      realPaintRect, sf );
                }

              }

              pos = paintRect.Location;
              pos.X = m_position.X;
              break;

            case Xceed.Grid.Samples.ScrollDirection.Down:
              sf.LineAlignment = StringAlignment.Near;

              // Past the bottom, the text restarts one text height above the top, so it slides in
              // from above.
              if( m_position.Y > paintRect.Height )
              {
                m_position.Y = -m_size.Height;
              }

              pos = paintRect.Location;
              pos.Y = paintRect.Y + m_position.Y;

              break;

            case Xceed.Grid.Samples.ScrollDirection.Up:
              sf.LineAlignment = StringAlignment.Near;

              // Past the top, the text restarts at the bottom edge.
              if( m_position.Y < -m_size.Height )
              {
                m_position.Y = paintRect.Height;
              }

              pos = paintRect.Location;
              pos.Y = paintRect.Y + m_position.Y;
              break;
          }

          // The main copy is drawn at pos in every direction.
          realPaintRect = new Rectangle( pos, paintRect.Size );

          e.Graphics.DrawString( text, rowFont, foreBrush,
              realPaintRect, sf );
        }
      }
      else
      {
        base.PaintForeground( e );
      }
    }

    protected override void PaintBackground( GridPaintEventArgs e )
    {
      base.PaintBackground( e );

      if( m_customUI.CheckHeaderFooterRows.Checked )
      {
        Rectangle cellPaintRect = e.DisplayRectangle;

        // The header image is stretched over the whole display rectangle, on top of the base
        // background.
        e.Graphics.DrawImage( StaticImages.HeaderImage, cellPaintRect );
      }
    }

    protected override Row CreateInstance()
    {
      return new CustomScrollingTextRow( this );
    }
  }
}
