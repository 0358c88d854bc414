/*
 * Draws a group frame: a rounded or square border starts half a font height below the top, so its
 * top line passes through a caption drawn near the top-left. Each appearance property invalidates
 * on set. Each also has a ShouldSerialize/Reset pair, so the designer saves only non-default
 * values and can restore defaults. OnPaint builds the border path, draws and measures the caption,
 * then clips the caption area out of the border drawing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The parent-control designer lets child controls be dropped into the box at design time.
  /// </summary>
  [Designer( "System.Windows.Forms.Design.ParentControlDesigner, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a" )]
  public class XceedGroupBox : Control
  {
    private static readonly Size DefaultCornerSize = new Size( 4, 4 );
    private static readonly Color DefaultBorderColor = Color.FromArgb( 188, 188, 198 );
    private static readonly Font DefaultTextFont = new Font( "Verdana", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0 );
    private static readonly Color DefaultTextColor = Color.FromArgb( 216, 84, 2 );

    /// <summary>
    /// Each instance starts from the shared static defaults, which the ShouldSerialize methods
    /// compare against.
    /// </summary>
    private Size m_cornerSize = DefaultCornerSize;
    private Color m_borderColor = DefaultBorderColor;
    private Font m_textFont = DefaultTextFont;
    private Color m_textColor = DefaultTextColor;

    public XceedGroupBox()
      : base()
    {
      // ResizeRedraw repaints the whole frame on every resize; Selectable and TabStop are turned
      // off so focus skips the box itself.
      this.SetStyle( ControlStyles.ContainerControl | ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true );
      this.SetStyle( ControlStyles.Selectable, false );
      this.TabStop = false;
    }

    /// <summary>
    /// Width and height act as corner radii; OnPaint doubles them for the arc bounding box.
    /// </summary>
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

    private bool ShouldSerializeCornerSize()
    {
      return( m_cornerSize != XceedGroupBox.DefaultCornerSize );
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

    /// <summary>
    /// Overridden so that a caption change triggers a repaint.
    /// </summary>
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
      return m_textFont != XceedGroupBox.DefaultTextFont;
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

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle clientRect = this.ClientRectangle;

      // Example: a font height of 13.4 rounds up to 14, so the border's top line sits at y = 7.
      int halfFontHeight = (int)Math.Ceiling( (double)(this.Font.GetHeight( e.Graphics ) ) ) / 2;

      clientRect.Y += halfFontHeight;
      clientRect.Height -= halfFontHeight;

      clientRect.Width -= 1;
      clientRect.Height -= 1;

      GraphicsPath graphicsPath = new GraphicsPath();

      // A zero or negative width or height produces a plain rectangle instead of arcs.
      if( m_cornerSize.Height > 0 && m_cornerSize.Width > 0 )
      {
        Size cornerSize = new Size( m_cornerSize.Width * 2, m_cornerSize.Height * 2 );

        graphicsPath.AddArc( clientRect.X, clientRect.Y, cornerSize.Width, cornerSize.Height, 180.0f, 90.0f );
        graphicsPath.AddArc( clientRect.Right - cornerSize.Width, clientRect.Y, cornerSize.Width, cornerSize.Height, 270.0f, 90.0f );
        graphicsPath.AddArc( clientRect.Right - cornerSize.Width, clientRect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 0.0f, 90.0f );
        graphicsPath.AddArc( clientRect.X, clientRect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 90.0f, 90.0f );
      }
      else
      {
        graphicsPath.AddRectangle( clientRect );
      }

      graphicsPath.CloseFigure();

      clientRect.Width += 1;
      clientRect.Height += 1;

      Rectangle textRect = Rectangle.Empty;

      using( Brush brush = new SolidBrush( m_textColor ) )
      {
        // With the default corner width of 4, this gives max(10, 7) = 10, so the caption starts at
        // x = 8 and wraps within the client width minus 20.
        int cornerSizeWidth = Math.Max( 10, this.CornerSize.Width + 3 );
        int textWidth = clientRect.Width - ( cornerSizeWidth * 2 );

        string text = this.Text;

        SizeF textSize;

        // A null or empty caption leaves textRect empty, so the border is drawn without a gap.
        if( ( text != null ) && ( text.Length != 0 ) )
        {
          textSize = e.Graphics.MeasureString( text, m_textFont, textWidth );
          textRect = new Rectangle( cornerSizeWidth - 2, 0, (int)Math.Ceiling( textSize.Width ), (int)Math.Ceiling( textSize.Height ) );

          e.Graphics.DrawString( text, m_textFont, brush, textRect );
        }
      }

      // The container restores the clip and smoothing mode when it ends, so base.OnPaint sees the
      // original graphics state.
      GraphicsContainer container = e.Graphics.BeginContainer();

      try
      {
        if( textRect.IsEmpty == false )
        {
          // Clip out the area where we drop the text
          textRect.X += 2;
          textRect.Width -= 2;
          // Starting from X = 8 and width w, the gap becomes X = 9 and width w, which leaves one
          // pixel of space on each side of the caption.
          textRect.Inflate( 1, 0 );
          e.Graphics.SetClip( textRect, CombineMode.Exclude );
        }

        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        using( Pen pen = new Pen( m_borderColor, 1.0f ) )
        {
          e.Graphics.DrawPath( pen, graphicsPath );
        }
      }
      finally
      {
        e.Graphics.EndContainer( container );
      }

      base.OnPaint( e );
    }
  }
}
