/*
 * Draws a group box as a thin rounded border with a caption set into its top edge, and acts as a
 * container for child controls. The border starts half a line of the control's Font below the top
 * so the caption sits across it. The caption is drawn first and then clipped out of the border.
 * Every appearance property invalidates on change, and ShouldSerialize/Reset pairs let the
 * designer skip and reset default values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The parent designer lets child controls be dropped into the box at design time.
  /// </summary>
  [Designer( "System.Windows.Forms.Design.ParentControlDesigner, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" ) ]
  public class XceedGroupBox : Control
  {
    public XceedGroupBox()
    {
      this.SetStyle( ControlStyles.ContainerControl | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint, true );
      // The box itself never takes focus or a tab stop; only its children do.
      this.SetStyle( ControlStyles.Selectable, false );
      this.TabStop = false;
    }

    public Size CornerSize
    {
      get
      {
        return m_cornerSize;
      }
      set
      {
        m_cornerSize = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// The WinForms designer finds this method by name. Returning false keeps the default value out
    /// of generated code.
    /// </summary>
    private bool ShouldSerializeCornerSize()
    {
      return m_cornerSize != XceedGroupBox.DefaultCornerSize;
    }

    private void ResetCornerSize()
    {
      m_cornerSize = XceedGroupBox.DefaultCornerSize;
      this.Invalidate();
    }

    public Color BorderColor
    {
      get
      {
        return m_borderColor;
      }
      set
      {
        m_borderColor = value;
        this.Invalidate();
      }
    }

    private bool ShouldSerializeBorderColor()
    {
      return m_borderColor != XceedGroupBox.DefaultBorderColor;
    }

    private void ResetBorderColor()
    {
      m_borderColor = XceedGroupBox.DefaultBorderColor;
      this.Invalidate();
    }

    public override string Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        base.Text = value;
        this.Invalidate();
      }
    }

    public Font TextFont
    {
      get
      {
        return m_textFont;
      }
      set
      {
        m_textFont = value;
        this.Invalidate();
      }
    }

    private bool ShouldSerializeTextFont()
    {
      return m_textFont != (XceedGroupBox.DefaultTextFont);
    }

    private void ResetTextFont()
    {
      m_textFont = XceedGroupBox.DefaultTextFont;
      this.Invalidate();
    }

    public Color TextColor
    {
      get
      {
        return m_textColor;
      }
      set
      {
        m_textColor = value;
        this.Invalidate();
      }
    }

    private bool ShouldSerializeTextColor()
    {
      return m_textColor != XceedGroupBox.DefaultTextColor;
    }

    private void ResetTextColor()
    {
      m_textColor = XceedGroupBox.DefaultTextColor;
      this.Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      Rectangle clientRectangle = this.ClientRectangle;

      // The height is rounded up before integer division. For example, a font height of 13.2 gives
      // 14 / 2 = 7 pixels.
      int heightOffset = (int) Math.Ceiling( Font.GetHeight( e.Graphics ) )/2;

      clientRectangle.Y += heightOffset;
      clientRectangle.Height -= heightOffset;

      // Shrinking by one puts the right and bottom border lines inside the client area.
      clientRectangle.Width--;
      clientRectangle.Height--;

      GraphicsPath pathBounds = new GraphicsPath();

      // CornerSize acts as the corner radius, so each arc box is twice as large: the default 4x4
      // gives 8x8 arcs. A zero or negative dimension gives square corners instead.
      if( (m_cornerSize.Height > 0) && (m_cornerSize.Width > 0) )
      {
        Size size = new Size(m_cornerSize.Width*2, m_cornerSize.Height*2);
        pathBounds.AddArc( clientRectangle.X, clientRectangle.Y, size.Width, size.Height, 180, 90 );
        pathBounds.AddArc( (clientRectangle.Right - size.Width), clientRectangle.Y, size.Width, size.Height, 270, 90 );
        pathBounds.AddArc( (clientRectangle.Right - size.Width), (clientRectangle.Bottom - size.Height), size.Width, size.Height, 0, 90 );
        pathBounds.AddArc( clientRectangle.X, (clientRectangle.Bottom - size.Height), size.Width, size.Height, 90, 90 );
      }
      else
      {
        pathBounds.AddRectangle( clientRectangle );
      }

      pathBounds.CloseFigure();

      clientRectangle.Width++;
      clientRectangle.Height++;

      Rectangle textRectangle = Rectangle.Empty;

      using( Brush textBrush = new SolidBrush( m_textColor ) )
      {
        // The caption indent is at least 10 pixels and clears the corner arc. The default corner
        // width of 4 gives max(10, 7) = 10, leaving the width minus 20 for wrapping.
        int textIndent = Math.Max( 10, this.CornerSize.Width + 3 );
        int maxTextWidth = clientRectangle.Width - ( textIndent * 2 );

        string text = this.Text;

        if( ( text != null ) && ( text.Length != 0 ) )
        {
          SizeF textSize = e.Graphics.MeasureString( text, m_textFont, maxTextWidth );
          // The caption is placed 2 pixels left of the indent, at the very top of the control and
          // above the lowered border.
          textRectangle = new Rectangle( textIndent - 2, 0, (int) Math.Ceiling( textSize.Width ), (int) Math.Ceiling( textSize.Height ) );
          e.Graphics.DrawString( text, m_textFont, textBrush, textRectangle );
        }
      }

      // The container scopes the clip and the smoothing mode, so EndContainer undoes both before
      // base.OnPaint.
      GraphicsContainer graphicsBounds = e.Graphics.BeginContainer();

      try
      {
        if( textRectangle.IsEmpty == false )
        {
          // Together these steps move X one pixel right and keep the width. For example, X 8 width
          // 50 becomes X 9 width 50, so the gap in the border spans x 9 to 59.
          textRectangle.X += 2;
          textRectangle.Width -= 2;

          textRectangle.Inflate( 1, 0 );
          e.Graphics.SetClip( textRectangle, CombineMode.Exclude );
        }

        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        using( Pen pen = new Pen( m_borderColor, 1f ) )
        {
          e.Graphics.DrawPath( pen, pathBounds );
        }
      }
      finally
      {
        e.Graphics.EndContainer( graphicsBounds );
      }

      base.OnPaint( e );
    }

    private Size m_cornerSize = XceedGroupBox.DefaultCornerSize;
    private Color m_borderColor = XceedGroupBox.DefaultBorderColor;
    private Font m_textFont = XceedGroupBox.DefaultTextFont;
    private Color m_textColor = XceedGroupBox.DefaultTextColor;


    private static readonly Size DefaultCornerSize = new Size( 4, 4 );
    private static readonly Color DefaultBorderColor = Color.FromArgb( 188, 188, 198);
    private static readonly Font DefaultTextFont = new Font( "Verdana", 8.25f, FontStyle.Bold, GraphicsUnit.Point, ( ( byte )( 0 ) ) );
    private static readonly Color DefaultTextColor = Color.FromArgb( 216, 84, 2);
  }
}
