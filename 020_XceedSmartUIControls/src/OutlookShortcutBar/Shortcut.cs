/*
 * Defines a shortcut item that draws its image inside a padded frame, with the caption either
 * beside the image or centered beneath it. IsTextToRight chooses the mode: the text goes to the
 * right unless the parent is a Group whose text position is something else. PaintForeground and
 * HitTest compute the same centered image frame from the image size, using 16 by 16 when the size
 * is empty, and CalculateSize sizes the item to hold that frame and the text. Mouse events
 * invalidate the item so that its hover and pressed states repaint.
 */
using System;
using System.Drawing;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.Utils;
using System.ComponentModel;
using Xceed.SmartUI.UIStyle;
using Xceed.Utils.Drawing;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  [Description( "Represents a SmartItem designed to be used as a shorcut for the SmartOutlookShortcutBar SmartControl." )]
  public class Shortcut : SmartItem
  {
    #region Constructors
    public Shortcut()
    {
    }

    public Shortcut( string text )
      : base( text )
    {
    }

    public Shortcut( int imageIndex )
      : base( imageIndex )
    {
    }

    public Shortcut( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    #endregion

    #region Protected Properties
    /// <summary>
    /// Shortcuts can be selected only while SmartDesignMode is true.
    /// </summary>
    public override bool CanBeSelected
    {
      get
      {
        return this.SmartDesignMode;
      }
    }

    #endregion
    #region Protected Methods

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new ShortcutAccessibleObject( this );
    }

    /// <summary>
    /// Under Office2003 the text uses the window color, which pairs with the ControlDark back color
    /// that the bar defaults to in that style.
    /// </summary>
    protected override Color DefaultForeColor
    {
      get
      {
        SmartControl parentSmartControl = this.ParentSmartControl;
        if( ( parentSmartControl != null ) && ( parentSmartControl.UIStyle == UIStyle.UIStyle.Office2003 ) )
          return SystemColors.Window;

        return base.DefaultForeColor;
      }
    }

    #endregion

    #region Helpers
    /// <summary>
    /// True when the parent is not a Group, or is a Group with TextPosition.Right. Any other text
    /// position places the caption under the image.
    /// </summary>
    private bool IsTextToRight
    {
      get
      {
        return ( this.ParentItem is Group == false ) || ( ( ( Group ) this.ParentItem ).TextPosition == TextPosition.Right );
      }
    }
    #endregion Helpers

    #region Event Handlers
    public override SmartItemSection HitTest( Point point )
    {
      SmartItemSection result = base.HitTest( point );

      // We need to remove the area not filled by the Shortcut (with the standard CalculateSize)
      if( this.IsTextToRight == false )
      {
        Size imageSize = this.ImageSize;
        if( imageSize.IsEmpty == true )
          imageSize = new Size( 16, 16 );

        // In the text-below mode, a point above the frame's bottom edge but outside the frame,
        // such as beside the image, reports None. Example: an 80 pixel wide item with a 32 pixel
        // image has its frame from x 22 to 58 and y 2 to 38. So the point (5, 10) misses, while
        // (5, 50) on the caption still hits.
        Rectangle unfilledImageArea = new Rectangle(
          ( this.Bounds.Width - imageSize.Width ) / 2 - 2,
          2,
          imageSize.Width + 4,
          imageSize.Height + 4 );

        if( ( point.Y < unfilledImageArea.Bottom ) && ( unfilledImageArea.Contains( point ) == false ) )
          result = SmartItemSection.None;
      }

      return result;
    }
    /// <summary>
    /// Each mouse transition repaints the item, so the hover and pressed frames drawn in
    /// PaintForeground follow HasMouseOver and HasMouseDown.
    /// </summary>
    protected override void OnMouseEnter( EventArgs e )
    {
      // Invalidate to force a redraw
      this.Invalidate();

      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      // Invalidate to force a redraw
      this.Invalidate();

      base.OnMouseLeave( e );
    }

    protected override void OnMouseDown( System.Windows.Forms.MouseEventArgs e )
    {
      // Invalidate to force a redraw
      this.Invalidate();

      base.OnMouseDown( e );
    }

    protected override void OnMouseUp( System.Windows.Forms.MouseEventArgs e )
    {
      // Invalidate to force a redraw
      this.Invalidate();

      base.OnMouseUp( e );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      string text = this.Text;

      Color borderColor = Color.Empty;
      Color backColor = Color.Empty;

      ThemePart uiStylePart = ThemePart.GroupImage;
      Size imageSize = this.ImageSize;

      if( imageSize.IsEmpty )
        imageSize = new Size( 16, 16 );

      // Default frame for text-below mode: centered horizontally, with 2 pixels of padding on
      // every side of the image.
      Rectangle imageArea = new Rectangle(
        ( e.Bounds.Width - imageSize.Width ) / 2 - 2,
        2,
        imageSize.Width + 4,
        imageSize.Height + 4 );

      Rectangle textArea = e.Bounds;
      ContentAlignment smartTextAlign = ContentAlignment.BottomCenter;

      if( this.IsTextToRight == true )
      {
        e.SmartPaint.StringFormat.Trimming = StringTrimming.EllipsisCharacter;
        e.SmartPaint.StringFormat.Alignment = StringAlignment.Near;

        // Text-right mode pins the frame at (3, 3), starts the text 8 pixels past the image width,
        // and trims overflowing text with an ellipsis.
        imageArea = new Rectangle(
          3,
          3,
          imageSize.Width + 4,
          imageSize.Height + 4 );

        textArea = new Rectangle(
          e.Bounds.Left + imageSize.Width + 8,
          e.Bounds.Top,
          e.Bounds.Width - imageSize.Width - 8,
          e.Bounds.Height );

        smartTextAlign = ContentAlignment.MiddleLeft;
      }
      else
      {
        e.SmartPaint.StringFormat.Alignment = StringAlignment.Center;
      }

      Color savedForeColor = Color.Empty;

      // Paint Background
      switch( e.SmartPaint.UIStyle )
      {
        // The Office 2007 styles draw a themed part behind the image. It is GroupImage at rest,
        // switches to the hover part when the mouse is over, and then to the clicked part when the
        // button is also down, because the later check wins.
        case UIStyle.UIStyle.Office2007Blue:
        case UIStyle.UIStyle.Office2007Silver:
          if( this.HasMouseOver == true )
            uiStylePart = ThemePart.ShortcutBarItemHover;
          if( this.HasMouseDown == true )
            uiStylePart = ThemePart.ShortcutBarItemClicked;

          e.SmartPaint.DrawThemePart( uiStylePart,
            imageArea );
          break;

        case UIStyle.UIStyle.Office2003:
          // The shadow colors derive from the collection's back color, falling back to the
          // control's back color when the collection's color is empty.
          Color colorMenu = this.ContainingCollection.BackColor;
          if( colorMenu.IsEmpty == true )
            colorMenu = this.ParentSmartControl.BackColor;

          if( this.HasMouseOver == true )
          {
            Color shadowColorLeft = Color.Empty;
            Color shadowColorRight = Color.Empty;

            // When pressed, the dark and light edges are swapped relative to the hover border.
            if( this.HasMouseDown == true )
            {
              shadowColorLeft = System.Windows.Forms.ControlPaint.Dark( colorMenu );
              shadowColorRight = System.Windows.Forms.ControlPaint.LightLight( colorMenu );
            }
            else
            {
              shadowColorRight = System.Windows.Forms.ControlPaint.Dark( colorMenu );
              shadowColorLeft = System.Windows.Forms.ControlPaint.LightLight( colorMenu );
            }
            e.SmartPaint.DrawBorder( shadowColorLeft, shadowColorRight, imageArea );
          }

          // A disabled item draws its text with a half blend of the fore color and the background.
          // The previous paint color is saved here and restored after drawing.
          if( this.IsEnabled == false )
          {
            savedForeColor = e.SmartPaint.ForeColor;
            e.SmartPaint.ForeColor = XceedColor.Merge( this.ForeColor, 0.5, colorMenu );
          }
          break;

        case UIStyle.UIStyle.VisualStyle:
        default:
          // Pressed colors take precedence over hover colors. The fill is inset by one pixel so
          // that the border remains visible.
          if( this.HasMouseDown )
          {
            borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.ShortcutBarItemPushedBorder );
            backColor = e.SmartPaint.GetColorFromTheme( ThemeColor.ShortcutBarItemBackColorDown );
          }
          else if( this.HasMouseOver )
          {
            borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.ShortcutBarItemHoverBorder );
            backColor = e.SmartPaint.GetColorFromTheme( ThemeColor.ShortcutBarItemBackColorHover );
          }

          e.SmartPaint.DrawRectangle( borderColor, imageArea );
          e.SmartPaint.FillRectangle( backColor, new Rectangle( imageArea.Left + 1, imageArea.Top + 1, imageArea.Width - 2, imageArea.Height - 2 ) );
          break;
      }

      // The text is drawn before the image, so the image is painted over any overlap.
      e.SmartPaint.DrawString( text, textArea, smartTextAlign );
      e.SmartPaint.DrawImage( imageArea );
      // try to auto-restore the fore color if nothing took care of that...
      if( savedForeColor.IsEmpty == false )
        e.SmartPaint.ForeColor = savedForeColor;
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      string text = this.Text;

      Size size = new Size( 0, 0 );

      Size imageSize = this.ImageSize;

      if( imageSize.IsEmpty )
        imageSize = new Size( 16, 16 );

      // Text-right mode: the width is the image width plus the measured text width plus 8. The
      // height is the larger of the font height plus 4 and the image height plus 6, plus 4. With a
      // 16 pixel image and a 13 pixel font, the height is max(17, 22) + 4 = 26.
      if( this.IsTextToRight == true )
      {
        size.Width = imageSize.Width + ( int ) Math.Ceiling( graphics.MeasureString( text, font,
          0, format ).Width ) + 8;
        size.Height = Math.Max( ( int ) Math.Ceiling( ( double ) font.GetHeight( graphics ) ) + 4,
          imageSize.Height + 6 ) + 4;
      }
      else
      {
        // Maximize the size of the shortcut
        SizeF desiredSize = graphics.MeasureString( text, font, 0, format );
        // Text-below mode: the text width is capped at the container width but never made smaller
        // than the image frame. The text is then re-measured at that width so that wrapped lines
        // add height. Example: 120 pixels of text in a 90 pixel container gives a width of 90.
        int width = Math.Max( Math.Min( ( int ) Math.Ceiling( ( double ) desiredSize.Width ),
          this.ContainerSize.Width ), imageSize.Width + 4 );

        size.Width = width;
        size.Height = ( int ) Math.Ceiling( ( double ) graphics.MeasureString( text, font, width, format ).Height ) + 8 + imageSize.Height;
      }

      return size;
    }

    #endregion
  }
}
