// Stand-in (plain) for the SmartUI item framework that no folder holds: the painter 020's items draw through, with its
// event arguments and borders. Plain looks: system colours for the classic
// styles, one fixed table of light blues for the Office-like ones, theme parts as flat or two-colour fills.
// Not the product's framework.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI
{
  public class SmartPaint : IDisposable
  {
    private readonly Graphics m_graphics;
    private readonly SmartControl m_control;
    private readonly SmartItem m_item;
    private Color m_foreColor;
    private Font m_font;
    private StringFormat m_stringFormat;
    private double m_opacity = 1.0;
    private int m_imageIndex = -1;

    internal SmartPaint( Graphics graphics, SmartControl control, SmartItem item )
    {
      m_graphics = graphics;
      m_control = control;
      m_item = item;
      m_stringFormat = CreateStringFormat( item == null || item.UseMnemonic );
      if( item == null )
      {
        m_foreColor = control.ForeColor;
        m_font = control.Font;
        return;
      }
      bool enabled = item.IsEnabled;
      m_foreColor = !enabled ? SystemColors.GrayText : ( item.HasMouseOver ? item.OverForeColor : item.ForeColor );
      m_font = item.HasMouseOver ? item.OverFont : item.Font;
      m_imageIndex = item.ImageIndex;
      if( !enabled && item.DisabledImageIndex >= 0 )
        m_imageIndex = item.DisabledImageIndex;
      else if( item.HasMouseDown && item.DownImageIndex >= 0 )
        m_imageIndex = item.DownImageIndex;
      else if( item.HasMouseOver && item.OverImageIndex >= 0 )
        m_imageIndex = item.OverImageIndex;
    }

    internal static StringFormat CreateStringFormat( bool useMnemonic )
    {
      StringFormat format = new StringFormat( StringFormat.GenericDefault );
      format.HotkeyPrefix = useMnemonic ? System.Drawing.Text.HotkeyPrefix.Show : System.Drawing.Text.HotkeyPrefix.None;
      format.FormatFlags |= StringFormatFlags.NoWrap;
      return format;
    }

    public Graphics Graphics { get { return m_graphics; } }
    public Xceed.SmartUI.UIStyle.UIStyle UIStyle { get { return m_control.UIStyle; } }
    public Color ForeColor { get { return m_foreColor; } set { m_foreColor = value; } }
    public Font Font { get { return m_font; } set { m_font = value; } }
    public StringFormat StringFormat { get { return m_stringFormat; } set { m_stringFormat = value; } }
    public double Opacity { get { return m_opacity; } set { m_opacity = value; } }
    public int ImageIndex { get { return m_imageIndex; } set { m_imageIndex = value; } }
    public bool ShowFocusCues { get { return m_control.Focused; } }

    #region Colours

    private static bool IsOfficeLike( Xceed.SmartUI.UIStyle.UIStyle style )
    {
      switch( style )
      {
        case Xceed.SmartUI.UIStyle.UIStyle.Standard:
        case Xceed.SmartUI.UIStyle.UIStyle.Normal:
        case Xceed.SmartUI.UIStyle.UIStyle.Classic:
        case Xceed.SmartUI.UIStyle.UIStyle.WindowsClassic:
        case Xceed.SmartUI.UIStyle.UIStyle.Windows9x:
        case Xceed.SmartUI.UIStyle.UIStyle.Default:
        case Xceed.SmartUI.UIStyle.UIStyle.Custom:
          return false;
      }
      return true;
    }

    public static Color GetColorFromTheme( ThemeColor color, Control control )
    {
      SmartControl smartControl = control as SmartControl;
      bool office = ( smartControl != null ) && IsOfficeLike( smartControl.UIStyle );
      switch( color )
      {
        case ThemeColor.Background:
        case ThemeColor.ToolBarBackColor:
        case ThemeColor.TaskPaneBackground:
        case ThemeColor.ShortcutBarSubMenuBackColor:
          return office ? Color.FromArgb( 214, 228, 248 ) : SystemColors.Control;
        case ThemeColor.Border:
        case ThemeColor.Borders:
        case ThemeColor.MenuBorder:
        case ThemeColor.StatusBarBorder:
          return office ? Color.FromArgb( 59, 97, 156 ) : SystemColors.ControlDark;
        case ThemeColor.DisabledBorders:
        case ThemeColor.SeparatorColor:
          return office ? Color.FromArgb( 154, 176, 210 ) : SystemColors.ControlDark;
        case ThemeColor.BorderOffice2003:
        case ThemeColor.BorderHotTracking:
        case ThemeColor.BorderSelected:
        case ThemeColor.ShortcutBarItemHoverBorder:
        case ThemeColor.ShortcutBarItemPushedBorder:
        case ThemeColor.TextBoxToolBorderOvered:
          return office ? Color.FromArgb( 0, 0, 128 ) : SystemColors.Highlight;
        case ThemeColor.BackColorHotTracking:
        case ThemeColor.ShortcutBarItemBackColorHover:
        case ThemeColor.MenuBack:
        case ThemeColor.DropDownButtonOver:
          return office ? Color.FromArgb( 255, 238, 194 ) : SystemColors.ControlLightLight;
        case ThemeColor.OfficeXP_BackColorYellowLight:
          return office ? Color.FromArgb( 255, 192, 111 ) : SystemColors.ControlLight;
        case ThemeColor.BackColorYellowDark:
        case ThemeColor.ShortcutBarItemBackColorDown:
        case ThemeColor.DropDownButtonDown:
          return office ? Color.FromArgb( 254, 128, 62 ) : SystemColors.ControlLight;
        case ThemeColor.DropDownButton:
          return SystemColors.Control;
        case ThemeColor.TextShadow:
        case ThemeColor.MenuImageShadow:
        case ThemeColor.GrayTextSelect:
          return SystemColors.ControlDark;
        case ThemeColor.LinkText:
          return office ? Color.FromArgb( 33, 93, 198 ) : SystemColors.HotTrack;
        case ThemeColor.MenuSelect:
        case ThemeColor.OfficeXP_ForeColorTextSelected:
        case ThemeColor.TextPressed:
        case ThemeColor.MenuText:
          return SystemColors.MenuText;
        case ThemeColor.TextBorderColorBack:
          return SystemColors.Window;
      }
      return office ? Color.FromArgb( 214, 228, 248 ) : SystemColors.Control;
    }

    public Color GetColorFromTheme( ThemeColor color )
    {
      return GetColorFromTheme( color, m_control );
    }

    /// <summary>Fills a named surface: bars and panes in the background colours, hot parts light, pressed parts dark.</summary>
    public void DrawThemePart( ThemePart part, Rectangle bounds )
    {
      if( bounds.Width <= 0 || bounds.Height <= 0 )
        return;
      string name = part.ToString();
      bool office = IsOfficeLike( this.UIStyle );
      Color light, dark;
      if( name.Contains( "Pressed" ) || name.Contains( "MouseDown" ) || name.Contains( "Clicked" ) || name.EndsWith( "PR" )
        || name.Contains( "Press" ) || (int)part == 60 || (int)part == 61 || (int)part == 62 )
      {
        light = office ? Color.FromArgb( 254, 145, 78 ) : SystemColors.ControlDark;
        dark = office ? Color.FromArgb( 255, 211, 142 ) : SystemColors.ControlDark;
      }
      else if( name.Contains( "Hover" ) || name.Contains( "Over" ) || name.Contains( "Hot" ) || name.EndsWith( "SH" )
        || name.Contains( "MenuSelect" ) || (int)part == 59 )
      {
        light = office ? Color.FromArgb( 255, 244, 204 ) : SystemColors.ControlLight;
        dark = office ? Color.FromArgb( 255, 208, 145 ) : SystemColors.ControlLight;
      }
      else if( part == ThemePart.Pane )
      {
        // the Outlook bar's pane, dark under its light captions
        light = SystemColors.ControlDark;
        dark = ControlPaint.Dark( SystemColors.ControlDark, 0.1f );
      }
      else if( name == "Border" || name.Contains( "Separator" ) || name.Contains( "Gripper" ) )
      {
        this.FillRectangle( this.GetColorFromTheme( ThemeColor.SeparatorColor ), bounds );
        return;
      }
      else if( (int)part > (int)ThemePart.BackgroundPressedOffice2003 || name == "Pane" || name.Contains( "Filling" )
        || name.Contains( "Background" ) || name.Contains( "Zone" ) || name.Contains( "Category" ) || name.Contains( "Base" ) )
      {
        light = office ? Color.FromArgb( 227, 239, 255 ) : SystemColors.Control;
        dark = office ? Color.FromArgb( 173, 209, 255 ) : SystemColors.Control;
      }
      else
      {
        light = dark = this.GetColorFromTheme( ThemeColor.Background );
      }
      using( LinearGradientBrush brush = new LinearGradientBrush( new Rectangle( bounds.X, bounds.Y - 1, bounds.Width, bounds.Height + 2 ),
        this.Fade( light ), this.Fade( dark ), LinearGradientMode.Vertical ) )
      {
        m_graphics.FillRectangle( brush, bounds );
      }
    }

    private Color Fade( Color color )
    {
      if( m_opacity >= 1.0 )
        return color;
      return Color.FromArgb( (int)( color.A * Math.Max( 0.0, m_opacity ) ), color );
    }

    #endregion

    #region Shapes

    public void FillRectangle( Color color, Rectangle bounds )
    {
      if( color.IsEmpty )
        return;
      using( SolidBrush brush = new SolidBrush( this.Fade( color ) ) )
        m_graphics.FillRectangle( brush, bounds );
    }

    public void DrawLine( Color color, Point start, Point end )
    {
      using( Pen pen = new Pen( this.Fade( color ) ) )
        m_graphics.DrawLine( pen, start, end );
    }

    public void DrawRectangle( Color color, Rectangle bounds )
    {
      if( color.IsEmpty )
        return;
      using( Pen pen = new Pen( this.Fade( color ) ) )
        m_graphics.DrawRectangle( pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1 );
    }

    /// <summary>Top and left lines in the first colour, bottom and right ones in the second.</summary>
    public void DrawBorder( Color topLeft, Color bottomRight, Rectangle bounds )
    {
      this.DrawLine( topLeft, new Point( bounds.Left, bounds.Top ), new Point( bounds.Right - 1, bounds.Top ) );
      this.DrawLine( topLeft, new Point( bounds.Left, bounds.Top ), new Point( bounds.Left, bounds.Bottom - 1 ) );
      this.DrawLine( bottomRight, new Point( bounds.Left, bounds.Bottom - 1 ), new Point( bounds.Right - 1, bounds.Bottom - 1 ) );
      this.DrawLine( bottomRight, new Point( bounds.Right - 1, bounds.Top ), new Point( bounds.Right - 1, bounds.Bottom - 1 ) );
    }

    private Rectangle ItemArea
    {
      get
      {
        if( m_item != null )
          return new Rectangle( Point.Empty, m_item.Bounds.Size );
        return m_control.ClientRectangle;
      }
    }

    public void Draw3DBorder() { this.Draw3DBorder( this.ItemArea ); }

    public void Draw3DBorder( Rectangle bounds )
    {
      ControlPaint.DrawBorder3D( m_graphics, bounds, Border3DStyle.Raised );
    }

    public void DrawSunkenBorder() { this.DrawSunkenBorder( this.ItemArea ); }

    public void DrawSunkenBorder( Rectangle bounds )
    {
      ControlPaint.DrawBorder3D( m_graphics, bounds, Border3DStyle.SunkenOuter );
    }

    public void DrawDottedRectangle( Color backColor, Color foreColor, Rectangle bounds )
    {
      using( Pen pen = new Pen( foreColor ) )
      {
        pen.DashStyle = DashStyle.Dot;
        if( !backColor.IsEmpty && backColor.A > 0 )
          this.FillRectangle( backColor, bounds );
        m_graphics.DrawRectangle( pen, bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1 );
      }
    }

    public void DrawCheckBox( Rectangle bounds, CheckState state )
    {
      Rectangle box = CenteredBox( bounds, 13 );
      ControlPaint.DrawCheckBox( m_graphics, box, ( state == CheckState.Checked ? ButtonState.Checked : ButtonState.Normal ) | ButtonState.Flat );
    }

    public void DrawRadioButton( Rectangle bounds, bool isChecked )
    {
      Rectangle box = CenteredBox( bounds, 13 );
      ControlPaint.DrawRadioButton( m_graphics, box, ( isChecked ? ButtonState.Checked : ButtonState.Normal ) | ButtonState.Flat );
    }

    private static Rectangle CenteredBox( Rectangle bounds, int size )
    {
      size = Math.Min( size, Math.Min( bounds.Width, bounds.Height ) );
      return new Rectangle( bounds.X + ( bounds.Width - size ) / 2, bounds.Y + ( bounds.Height - size ) / 2, size, size );
    }

    /// <summary>A sunken bar filled to the fraction (0 to 1) in the highlight colour.</summary>
    public void DrawProgressBar( Rectangle bounds, double percent )
    {
      this.DrawSunkenBorder( bounds );
      Rectangle inner = Rectangle.Inflate( bounds, -2, -2 );
      inner.Width = (int)( inner.Width * Math.Max( 0.0, Math.Min( 1.0, percent ) ) );
      this.FillRectangle( SystemColors.Highlight, inner );
    }

    public void DrawSizeGrip( Rectangle bounds, Color backColor )
    {
      using( Pen light = new Pen( ControlPaint.LightLight( backColor ) ) )
      using( Pen dark = new Pen( ControlPaint.Dark( backColor ) ) )
      {
        for( int i = 3; i < Math.Min( bounds.Width, bounds.Height ); i += 4 )
        {
          m_graphics.DrawLine( dark, bounds.Right - i, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - i );
          m_graphics.DrawLine( light, bounds.Right - i + 1, bounds.Bottom - 1, bounds.Right - 1, bounds.Bottom - i + 1 );
        }
      }
    }

    #endregion

    #region Text

    public static SizeF MeasureString( Graphics graphics, string text, Font font, StringFormat format )
    {
      if( string.IsNullOrEmpty( text ) )
        return new SizeF( 0, font.GetHeight( graphics ) );
      return graphics.MeasureString( text, font, new PointF( 0, 0 ), format );
    }

    public int GetStringHeight()
    {
      return (int)Math.Ceiling( m_font.GetHeight( m_graphics ) );
    }

    public int GetStringWidth( string text )
    {
      return (int)Math.Ceiling( MeasureString( m_graphics, text, m_font, m_stringFormat ).Width );
    }

    public void DrawString( string text, Rectangle bounds )
    {
      using( SolidBrush brush = new SolidBrush( this.Fade( m_foreColor ) ) )
        m_graphics.DrawString( text, m_font, brush, bounds, m_stringFormat );
    }

    public void DrawString( string text, Rectangle bounds, ContentAlignment alignment )
    {
      if( string.IsNullOrEmpty( text ) || bounds.Width <= 0 || bounds.Height <= 0 )
        return;
      StringFormat saved = m_stringFormat;
      using( StringFormat format = (StringFormat)saved.Clone() )
      {
        format.Alignment = Horizontal( alignment );
        format.LineAlignment = Vertical( alignment );
        format.Trimming = StringTrimming.EllipsisCharacter;
        m_stringFormat = format;
        try
        {
          this.DrawString( text, bounds );
        }
        finally
        {
          m_stringFormat = saved;
        }
      }
    }

    private static StringAlignment Horizontal( ContentAlignment alignment )
    {
      switch( alignment )
      {
        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
          return StringAlignment.Center;
        case ContentAlignment.TopRight:
        case ContentAlignment.MiddleRight:
        case ContentAlignment.BottomRight:
          return StringAlignment.Far;
      }
      return StringAlignment.Near;
    }

    private static StringAlignment Vertical( ContentAlignment alignment )
    {
      switch( alignment )
      {
        case ContentAlignment.MiddleLeft:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.MiddleRight:
          return StringAlignment.Center;
        case ContentAlignment.BottomLeft:
        case ContentAlignment.BottomCenter:
        case ContentAlignment.BottomRight:
          return StringAlignment.Far;
      }
      return StringAlignment.Near;
    }

    #endregion

    #region Images

    /// <summary>The item's image (its Image, else its ImageList's picture of ImageIndex), or null.</summary>
    private Image CurrentImage
    {
      get
      {
        if( m_item == null )
          return null;
        if( m_item.Image != null )
          return m_item.Image;
        ImageList list = m_item.ImageList;
        if( list != null && m_imageIndex >= 0 && m_imageIndex < list.Images.Count )
          return list.Images[ m_imageIndex ];
        return null;
      }
    }

    public void DrawImage( Rectangle bounds )
    {
      Image image = this.CurrentImage;
      if( image == null )
        return;
      if( m_item != null && !m_item.IsEnabled )
      {
        ControlPaint.DrawImageDisabled( m_graphics, image, bounds.X, bounds.Y, Color.Transparent );
        return;
      }
      this.DrawBitmap( image, bounds );
    }

    public void DrawImage( Rectangle bounds, ContentAlignment alignment )
    {
      Image image = this.CurrentImage;
      if( image == null )
        return;
      Size size = image.Size;
      int x = bounds.X, y = bounds.Y;
      StringAlignment h = Horizontal( alignment ), v = Vertical( alignment );
      if( h == StringAlignment.Center ) x += ( bounds.Width - size.Width ) / 2;
      if( h == StringAlignment.Far ) x = bounds.Right - size.Width;
      if( v == StringAlignment.Center ) y += ( bounds.Height - size.Height ) / 2;
      if( v == StringAlignment.Far ) y = bounds.Bottom - size.Height;
      this.DrawImage( new Rectangle( new Point( x, y ), size ) );
    }

    public void DrawBitmap( Image image, int x, int y )
    {
      this.DrawBitmap( image, new Rectangle( x, y, image.Width, image.Height ) );
    }

    private void DrawBitmap( Image image, Rectangle bounds )
    {
      if( m_opacity >= 1.0 )
      {
        m_graphics.DrawImage( image, bounds );
        return;
      }
      ColorMatrix matrix = new ColorMatrix();
      matrix.Matrix33 = (float)Math.Max( 0.0, m_opacity );
      using( ImageAttributes attributes = new ImageAttributes() )
      {
        attributes.SetColorMatrix( matrix );
        m_graphics.DrawImage( image, bounds, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes );
      }
    }

    /// <summary>A copy of the bitmap in one colour, where it is not transparent.</summary>
    public Bitmap CreateBitmapMask( Color color, Bitmap bitmap )
    {
      Bitmap mask = new Bitmap( bitmap.Width, bitmap.Height, PixelFormat.Format32bppArgb );
      for( int x = 0; x < bitmap.Width; x++ )
      {
        for( int y = 0; y < bitmap.Height; y++ )
        {
          Color pixel = bitmap.GetPixel( x, y );
          mask.SetPixel( x, y, pixel.A == 0 ? Color.Transparent : Color.FromArgb( pixel.A, color ) );
        }
      }
      return mask;
    }

    public Bitmap CreateBitmapMask( Color color, int imageIndex )
    {
      using( Bitmap image = new Bitmap( m_item.ImageList.Images[ imageIndex ] ) )
        return this.CreateBitmapMask( color, image );
    }

    #endregion

    public void Dispose()
    {
      m_stringFormat.Dispose();
    }
  }

  public class SmartPaintEventArgs : EventArgs
  {
    public SmartPaintEventArgs( Graphics graphics, Rectangle bounds, SmartPaint smartPaint )
    {
      this.Graphics = graphics;
      this.Bounds = bounds;
      this.SmartPaint = smartPaint;
    }

    public Graphics Graphics { get; private set; }
    public Rectangle Bounds { get; private set; }
    public SmartPaint SmartPaint { get; private set; }
  }

  public class SmartItemPaintEventArgs : SmartPaintEventArgs
  {
    public SmartItemPaintEventArgs( Graphics graphics, Rectangle bounds, SmartPaint smartPaint )
      : base( graphics, bounds, smartPaint )
    {
    }
  }

  public class SmartItemClickEventArgs : EventArgs
  {
    public SmartItemClickEventArgs( ClickSource clickSource ) { this.ClickSource = clickSource; }
    public ClickSource ClickSource { get; private set; }
  }

  /// <summary>The frame drawn round a collection's items.</summary>
  public abstract class Borders
  {
    internal abstract int Width { get; }
    internal abstract void Paint( SmartPaint paint, Rectangle bounds );
  }

  public class SingleLineBorders : Borders
  {
    public Color Color { get; set; } = SystemColors.ControlDark;
    internal override int Width { get { return 1; } }
    internal override void Paint( SmartPaint paint, Rectangle bounds ) { paint.DrawRectangle( this.Color, bounds ); }
  }

  public class DoubleLineBorders : Borders
  {
    public Color OuterLineColor { get; set; } = SystemColors.ControlDark;
    public Color InnerLineColor { get; set; } = SystemColors.Window;
    internal override int Width { get { return 2; } }

    internal override void Paint( SmartPaint paint, Rectangle bounds )
    {
      paint.DrawRectangle( this.OuterLineColor, bounds );
      paint.DrawRectangle( this.InnerLineColor, Rectangle.Inflate( bounds, -1, -1 ) );
    }
  }

  public class SunkenBorders : Borders
  {
    internal override int Width { get { return 2; } }
    internal override void Paint( SmartPaint paint, Rectangle bounds ) { paint.DrawSunkenBorder( bounds ); }
  }

  public class SoftSunkenBorders : Borders
  {
    internal override int Width { get { return 1; } }
    internal override void Paint( SmartPaint paint, Rectangle bounds ) { paint.DrawBorder( SystemColors.ControlDark, SystemColors.ControlLightLight, bounds ); }
  }
}
