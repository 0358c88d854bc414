/*
 * A toolbar item that opens a dropdown menu and paints its own background, image, text and
 * dropdown arrow to match the active UI style. PaintForeground picks a background routine for the
 * style, and that routine reports back through ref flags whether the image should be shadowed,
 * faded or shifted; PaintForeground then draws the image, the text and the arrow. CalculateSize
 * stores the base image-and-text width in m_imageTextWidth before adding room for the arrow, and
 * PaintForeground lays out the text from that stored width, so sizing must run before painting.
 * IsMixed, false here, switches every painter to a split look with a separate dropdown zone
 * DropDownZoneWidth pixels wide on the right.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using Xceed.SmartUI;
using Xceed.Utils.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI.Attributes;
using Xceed.SmartUI.Controls.MenuBar;

namespace Xceed.SmartUI.Controls.ToolBar
{
  [Description( "Represents a SmartItem designed to be used as a dropdown menu tool for the SmartToolBar SmartControl." )]
  [DropDownAttribute( typeof( TopMenuToolForm ) )]
  public class MenuTool : MainMenuItem
  {
    /// <summary>
    /// Image-and-text width as measured by the base CalculateSize, without the 9 pixels added for
    /// the arrow; PaintForeground uses it as the width of the text area and it stays 0 until
    /// CalculateSize has run.
    /// </summary>
    private int m_imageTextWidth;

    public MenuTool()
    {
    }

    public MenuTool( string text )
      : base( text )
    {
    }

    public MenuTool( int imageIndex )
      : base( imageIndex )
    {
    }

    public MenuTool( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    /// <summary>
    /// The default action follows the toggle: "Close" while the dropdown is open, "Open" otherwise.
    /// </summary>
    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        if( this.IsDropDownOpen )
          return "Close";

        return "Open";
      }
    }

    [ EditorBrowsable( EditorBrowsableState.Never ) ]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new MenuToolAccessibleObject( this );
    }

    /// <summary>
    /// The mnemonic toggles the dropdown: it closes it by clearing the collection's dropped-down
    /// item, or opens it by making this item the dropped-down one.
    /// </summary>
    protected override void ProcessMnemonic()
    {
      if( this.IsDropDownOpen )
        this.ContainingCollection.DroppedDownItem = null;
      else
      {
        this.ContainingCollection.DroppedDownItem = this;
        // Runs after the item is set as dropped down, so the first subitem of the newly opened
        // menu is the one selected.
        this.Items.SelectFirstItem();
      }
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      // The text area starts as the whole measured image-and-text width and is narrowed below when
      // an image is drawn.
      Rectangle textBounds = new Rectangle( 0, 0, m_imageTextWidth, e.Bounds.Height );
      // The style painters set these flags through ref, and they decide how the image is drawn
      // below.
      bool drawShadow = false;
      bool drawSmoothImage = false;
      bool mustOffsetImage = false;

      // Only these four styles paint a background; any other style leaves every flag false and
      // draws no background.
      switch( e.SmartPaint.UIStyle )
      {
        case UIStyle.UIStyle.ThemeBlue:
        case UIStyle.UIStyle.ThemeSilver:
          this.PaintWithTheme( e, ref mustOffsetImage );
          break;

        case UIStyle.UIStyle.Office2003:
          this.PaintWithOffice2003Look( e, ref drawShadow, ref drawSmoothImage );
          break;

        case UIStyle.UIStyle.OfficeXP:
          this.PaintWithOfficeXPLook( e, ref drawShadow, ref drawSmoothImage );
          break;

        case UIStyle.UIStyle.WindowsClassic:
          this.PaintWithWindowsClassicLook( e );
          break;
      }

      if( this.HasImage )
      {
        // The image sits 3 px from the left and is centred vertically: a 22 px high item with a 16
        // px image gives a top of (22 - 16) / 2 = 3.
        Rectangle imageBounds = new Rectangle(
          3,
          ( e.Bounds.Height - this.ImageSize.Height ) / 2,
          this.ImageSize.Width,
          this.ImageSize.Height );

        // Theme styles set this when the item is open or pressed, shifting the image 1 px right
        // and down.
        if( mustOffsetImage )
          imageBounds.Offset( 1, 1 );

        if( drawSmoothImage )
        {
          // The image is drawn at 70% of the current opacity, and dividing by .7 afterwards
          // restores the opacity for the text and arrow.
          e.SmartPaint.Opacity *= .7;
          e.SmartPaint.DrawImage( imageBounds );
          e.SmartPaint.Opacity /= .7;
        }
        else if( drawShadow )
        {
          // A shadow is drawn only when the paint's image index falls inside the ImageList; the
          // image itself is drawn either way, still shifted.
          int imageIndex = e.SmartPaint.ImageIndex;

          if( this.ImageList != null && imageIndex >= 0 && imageIndex < this.ImageList.Images.Count )
          {
            // The mask is the image's silhouette in the theme's text-shadow colour, drawn 1 px
            // right and down of the image position.
            Image imageMask = e.SmartPaint.CreateBitmapMask( e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.TextShadow ),
              imageIndex );
            try
            {
              e.SmartPaint.DrawBitmap( imageMask, imageBounds.Left + 1, imageBounds.Top + 1 );
            }
            finally
            {
              // Disposing in finally releases the mask bitmap even if drawing throws.
              if( imageMask != null )
                imageMask.Dispose();
            }
          }

          // The image moves 1 px up and left, so it sits 2 px away from its shadow in each
          // direction.
          imageBounds.Offset( -1, -1 );
          e.SmartPaint.DrawImage( imageBounds );
        }
        else
          e.SmartPaint.DrawImage( imageBounds );

        // The text starts after the image plus a 4 px gap and loses the same width: a 60 px area
        // with a 16 px image becomes x = 20, width 40.
        textBounds = new Rectangle(
          this.ImageSize.Width + 4,
          0,
          textBounds.Width - this.ImageSize.Width - 4,
          e.Bounds.Height );
      }

      e.SmartPaint.DrawString( this.Text, textBounds, ContentAlignment.MiddleCenter );

      // The arrow is skipped only for mixed tools under the two theme styles.
      if( ( e.SmartPaint.UIStyle != UIStyle.UIStyle.ThemeSilver
        && e.SmartPaint.UIStyle != UIStyle.UIStyle.ThemeBlue )
        || this.IsMixed == false )
      {
        // Draws the dropdown arrow
        using( Bitmap dropDownArrowDarkbitmap = new Bitmap( typeof( MenuTool ), "DropDownArrow.png" ) )
        {
          // Outside the theme styles the arrow is recoloured to the current fore colour through a
          // mask. In every case it is drawn 9 px from the right edge with a top of (Height - 2) /
          // 2, which is 10 for a 22 px item.
          if( e.SmartPaint.UIStyle != UIStyle.UIStyle.ThemeBlue
            && e.SmartPaint.UIStyle != UIStyle.UIStyle.ThemeSilver )
          {
            using( Bitmap maskBitmap = e.SmartPaint.CreateBitmapMask( e.SmartPaint.ForeColor, dropDownArrowDarkbitmap ) )
              e.SmartPaint.DrawBitmap( maskBitmap, e.Bounds.Right - 9, ( e.Bounds.Height - 2 ) / 2 );
          }
          else
            e.SmartPaint.DrawBitmap( dropDownArrowDarkbitmap, e.Bounds.Right - 9, ( e.Bounds.Height - 2 ) / 2 );
        }
      }
    }

    /// <summary>
    /// Office 2003 look. An open dropdown gets the opened background and border, and hover or press
    /// gets pressed backgrounds and border colours. In any other state only the image flags are
    /// set.
    /// </summary>
    private void PaintWithOffice2003Look( SmartItemPaintEventArgs e, ref bool drawShadow, ref bool drawSmoothImage )
    {
      Color penBorderColor = Color.Empty;
      bool doMixedLook = false;

      // The image is shadowed only while hovered, not pressed, and with no menu in the collection
      // dropped down.
      if( this.HasMouseOver && !this.HasMouseDown && this.ContainingCollection.DroppedDownItem == null )
        drawShadow = true;

      // The image is faded when not hovered or when any menu is dropped down, unless this item's
      // own dropdown is open.
      if( !this.HasMouseOver || this.ContainingCollection.DroppedDownItem != null )
      {
        if( !this.IsDropDownOpen )
          drawSmoothImage = true;
      }


      if( this.IsDropDownOpen )
      {
        penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderOffice2003 );
        e.SmartPaint.DrawThemePart( UIStyle.ThemePart.BackgroundOpenedDropDownOffice2003, e.Bounds );
      }
      else if( this.HasMouseOver == true || this.HasMouseDown == true )
      {
        // While any item in the collection is dropped down, hover and press states paint nothing
        // here.
        if( this.ContainingCollection.DroppedDownItem == null )
        {
          doMixedLook = this.IsMixed;

          if( this.HasMouseOver && this.HasMouseDown )
          {
            if( this.IsMixed )
            {
              // Mixed and pressed: the whole item gets the pressed background, then the dropdown
              // zone is overlaid inset by 1 px. With Right = 80 the zone is x = 69, width 10.
              e.SmartPaint.DrawThemePart( UIStyle.ThemePart.BackgroundPressedOffice2003,
                new Rectangle( 0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1 ) );
              e.SmartPaint.DrawThemePart( UIStyle.ThemePart.BackgroundPressedDropDownOffice2003,
                new Rectangle( e.Bounds.Right - this.DropDownZoneWidth + 1, 0, this.DropDownZoneWidth - 2, e.Bounds.Height - 1 ) );
            }

            penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderHotTracking );
          }
          else
          {
            // Covers hover without press and press with the pointer outside: the full item gets
            // the dropdown pressed background with the selected border, and mixed tools under
            // press switch to the hot-tracking border.
            penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderSelected );

            e.SmartPaint.DrawThemePart( UIStyle.ThemePart.BackgroundPressedDropDownOffice2003,
              new Rectangle( 0, 0, e.Bounds.Right - 1, e.Bounds.Height - 1 ) );

            if( this.IsMixed && this.HasMouseDown )
              penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderHotTracking );
          }
        }
      }

      // Color.Empty means no state asked for a border.
      if( penBorderColor != Color.Empty )
        e.SmartPaint.DrawRectangle( penBorderColor, e.Bounds );

      // Mixed tools get a separator in the border colour at the left edge of the dropdown zone.
      if( doMixedLook )
        e.SmartPaint.DrawLine( penBorderColor, new Point( e.Bounds.Right - this.DropDownZoneWidth, 1 ),
          new Point( e.Bounds.Right - this.DropDownZoneWidth, e.Bounds.Height - 1 ) );
    }

    /// <summary>
    /// Office XP look. It uses the same image-flag rules as Office 2003 but paints solid fills
    /// instead of theme parts. The border is drawn first, and the fills are inset 1 px so they
    /// leave it visible.
    /// </summary>
    private void PaintWithOfficeXPLook( SmartItemPaintEventArgs e, ref bool drawShadow, ref bool drawSmoothImage )
    {
      Color solidRectangleColor = Color.Empty;
      Color penBorderColor = Color.Empty;
      bool doMixedLook = false;

      if( this.HasMouseOver && !this.HasMouseDown && this.ContainingCollection.DroppedDownItem == null )
        drawShadow = true;

      if( !this.HasMouseOver || this.ContainingCollection.DroppedDownItem != null )
      {
        if( !this.IsDropDownOpen )
          drawSmoothImage = true;
      }

      if( this.IsDropDownOpen == true )
      {
        penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderOffice2003 );
        solidRectangleColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.OfficeXP_BackColorYellowLight );
      }
      else if( this.HasMouseOver || this.HasMouseDown )
      {
        if( this.ContainingCollection.DroppedDownItem == null )
        {
          doMixedLook = this.IsMixed;

          if( this.HasMouseOver && this.HasMouseDown )
          {
            solidRectangleColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BackColorHotTracking );
            penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderHotTracking );
          }
          else
          {
            penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderSelected );
            // Sets the fore colour that PaintForeground then uses for the text and for the arrow
            // mask.
            e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.OfficeXP_ForeColorTextSelected );

            if( this.IsMixed && this.HasMouseDown )
              penBorderColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BorderHotTracking );

            solidRectangleColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BackColorHotTracking );
          }
        }
      }

      if( penBorderColor != Color.Empty )
        e.SmartPaint.DrawRectangle( penBorderColor, e.Bounds );

      if( solidRectangleColor != Color.Empty )
      {
        // Mixed tools split the fill. With Width = 80 the button part is x = 1, width 68 (dark
        // yellow while pressed), and the zone part is x = 68, width 10.
        if( this.IsMixed == true && this.ContainingCollection.DroppedDownItem == null )
        {
          Color solidRectangleColorTemp = solidRectangleColor;

          if( this.HasMouseDown && this.HasMouseOver )
            solidRectangleColorTemp = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.BackColorYellowDark );

          e.SmartPaint.FillRectangle( solidRectangleColorTemp,
            new Rectangle( 1, 1, e.Bounds.Width - this.DropDownZoneWidth, e.Bounds.Height - 2 ) );

          e.SmartPaint.FillRectangle( solidRectangleColor, new Rectangle( e.Bounds.Width - this.DropDownZoneWidth, 1, 10, e.Bounds.Height - 2 ) );
          doMixedLook = true;
        }
        else
          e.SmartPaint.FillRectangle( solidRectangleColor, new Rectangle( 1, 1, e.Bounds.Width - 2, e.Bounds.Height - 2 ) );
      }

      // The separator at Width - 12 lines up with the 12 px dropdown zone.
      if( doMixedLook == true )
        e.SmartPaint.DrawLine( penBorderColor, new Point( e.Bounds.Width - 12, 1 ), new Point( e.Bounds.Width - 12, e.Bounds.Height - 1 ) );
    }

    /// <summary>
    /// Windows Classic look: bevelled borders in light and dark shades of the collection's back
    /// colour, falling back to the parent control's back colour when that is empty.
    /// </summary>
    private void PaintWithWindowsClassicLook( SmartItemPaintEventArgs e )
    {
      Color backColor = this.ContainingCollection.BackColor;

      if( backColor.IsEmpty == true )
        backColor = this.ParentSmartControl.BackColor;

      // The dark shade comes from XceedColor.Dark with factor .31, and the light shade comes from
      // ControlPaint.LightLight.
      Color dark = XceedColor.Dark( backColor, .31f );

      Color light = ControlPaint.LightLight( backColor );

      // When the dropdown is open, a mixed tool borders its button part and its zone with the two
      // colours in opposite order, and a plain tool gets a single border with dark passed first.
      if( this.IsDropDownOpen == true )
      {
        if( this.IsMixed == true )
        {
          e.SmartPaint.DrawBorder( light, dark, new Rectangle( 0, 0, e.Bounds.Width - this.DropDownZoneWidth, e.Bounds.Height - 1 ) );

          e.SmartPaint.DrawBorder( dark, light, new Rectangle( e.Bounds.Right - this.DropDownZoneWidth, 0, this.DropDownZoneWidth, e.Bounds.Height - 1 ) );
        }
        else
        {
          e.SmartPaint.DrawBorder( dark, light, new Rectangle( 0, 0, e.Bounds.Width, e.Bounds.Height - 1 ) );
        }
      }
      else if( this.HasMouseOver == true || this.HasMouseDown == true )
      {
        if( this.ContainingCollection.DroppedDownItem == null )
        {
          // When pressed with the pointer over the item, only mixed tools draw borders, and plain
          // tools draw nothing.
          if( this.HasMouseDown && this.HasMouseOver )
          {
            if( this.IsMixed )
            {
              e.SmartPaint.DrawBorder( dark, light, new Rectangle( 0, 0, e.Bounds.Width - this.DropDownZoneWidth, e.Bounds.Height ) );
              e.SmartPaint.DrawBorder( light, dark, new Rectangle( e.Bounds.Right - this.DropDownZoneWidth, 0, this.DropDownZoneWidth, e.Bounds.Height ) );
            }
          }
          else
          {
            // On hover a full border is drawn, and mixed tools add a dark-then-light double
            // divider just left of the dropdown zone.
            e.SmartPaint.DrawBorder( light, dark, new Rectangle( 0, 0, e.Bounds.Width, e.Bounds.Height ) );

            if( this.IsMixed )
            {
              e.SmartPaint.DrawLine( dark, new Point( e.Bounds.Right - this.DropDownZoneWidth - 1, 1 ),
                new Point( e.Bounds.Right - this.DropDownZoneWidth - 1, e.Bounds.Bottom - 2 ) );

              e.SmartPaint.DrawLine( light, new Point( e.Bounds.Right - this.DropDownZoneWidth, 1 ),
                new Point( e.Bounds.Right - this.DropDownZoneWidth, e.Bounds.Bottom - 2 ) );
            }
          }
        }
      }
    }

    /// <summary>
    /// Theme look: a plain tool picks one background part for the whole item, while a mixed tool
    /// paints a left part and a 12 px right part, each chosen from the state.
    /// </summary>
    private void PaintWithTheme( SmartItemPaintEventArgs e, ref bool mustOffsetImage )
    {
      if( this.IsMixed == false )
      {
        // The resting background, replaced when the dropdown is open or, with no menu dropped
        // down, when the item is hovered.
        UIStyle.ThemePart drawingPart = UIStyle.ThemePart.MenuToolBackground;

        if( this.IsDropDownOpen )
        {
          drawingPart = UIStyle.ThemePart.MenuToolBackgroundPressedAndPopped;
          e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.TextPressed );
          mustOffsetImage = true;
        }
        else if( this.HasMouseOver && this.ContainingCollection.DroppedDownItem == null )
        {
          drawingPart = UIStyle.ThemePart.MenuToolBackgroundPressed;
        }

        e.SmartPaint.DrawThemePart( drawingPart, e.Bounds );
      }
      else
      {
        // The resting left and right parts. Open, pressed and hovered states replace them below,
        // in that order of priority.
        UIStyle.ThemePart leftPart = UIStyle.ThemePart.MixedToolLeftBackground;
        UIStyle.ThemePart rightPart = UIStyle.ThemePart.MixedToolRightBackground;

        if( this.IsDropDownOpen )
        {
          leftPart = UIStyle.ThemePart.MixedToolLeftBackgroundPressed;
          rightPart = UIStyle.ThemePart.MixedToolRightBackgroundPressed;
        }
        else if( this.HasMouseDown )
        {
          // Only while the mouse is down is the left half drawn pushed, the text recoloured and
          // the image offset.
          leftPart = UIStyle.ThemePart.MixedToolLeftBackgroundPushed;
          rightPart = UIStyle.ThemePart.MixedToolRightBackgroundPressed;

          e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( UIStyle.ThemeColor.TextPressed );
          mustOffsetImage = true;
        }
        else if( this.HasMouseOver && this.ContainingCollection.DroppedDownItem == null )
        {
          leftPart = UIStyle.ThemePart.MixedToolLeftBackgroundPressed;
          rightPart = UIStyle.ThemePart.MixedToolRightBackground;
        }

        // With Width = 80, the left part covers x = 0 to 66 and the right part starts at x = 67
        // with width 12.
        e.SmartPaint.DrawThemePart( leftPart, new Rectangle( 0, 0, e.Bounds.Width - 13, e.Bounds.Height ) );
        e.SmartPaint.DrawThemePart( rightPart, new Rectangle( e.Bounds.Width - 13, 0, 12, e.Bounds.Height ) );
      }
    }

    /// <summary>
    /// Stores the base width and adds 9 px for the arrow: a base width of 50 is stored as 50 and
    /// returned as 59.
    /// </summary>
    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size returnedSize = base.CalculateSize( graphics, font, format );
      m_imageTextWidth = returnedSize.Width;
      returnedSize.Width += 9;

      return returnedSize;
    }

    /// <summary>
    /// False here; returning true makes every painter draw the split look, and PaintForeground then
    /// skips the arrow under the theme styles.
    /// </summary>
    protected virtual bool IsMixed
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Fixed 12 px width of the right-hand dropdown zone, used by the painters and by
    /// MixedTool.HitTest.
    /// </summary>
    protected int DropDownZoneWidth
    {
      get
      {
        return 12;
      }
    }

    /// <summary>
    /// Both mouse enter and mouse leave invalidate the item, so the hover look is repainted.
    /// </summary>
    protected override void OnMouseEnter( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      this.Invalidate();
      base.OnMouseLeave( e );
    }
  }

  internal class MenuToolAccessibleObject : SmartItemAccessibleObject
  {
    public MenuToolAccessibleObject( MenuTool owner )
      : base( owner )
    {
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.ButtonMenu;
    }
  }
}
