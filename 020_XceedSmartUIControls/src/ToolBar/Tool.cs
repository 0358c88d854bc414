using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls.MenuBar;
using Xceed.SmartUI.Util;
using Xceed.SmartUI.UIStyle;


namespace Xceed.SmartUI.Controls.ToolBar
{
  /// <summary>
  /// Represents a SmartItem designed to be used as a tool for the SmartToolBar SmartControl.
  /// </summary>
  public class Tool:
    SmartItem,
    IShortcut
  {
    // Lay-out constants
    internal const int ImageMargin = 3;
    /// <summary>
    /// Doubled and added to the font height in CalculateSize, so text-only tools keep the same
    /// vertical spacing as MenuTool and MenuList.
    /// </summary>
    internal const int MarginBeforeEditor = 1;
    internal const int LeftMargin = 3;

    /// <summary>
    /// Kept in step with Shortcut only while it is empty or still equals the generated text for the
    /// current shortcut. Text set by hand survives later Shortcut changes.
    /// </summary>
    private Shortcut m_shortcut;
    private string m_shortcutText = string.Empty;
    private bool m_showShortcut = true;

    public Tool()
    {
    }

    public Tool( string text )
      : base(text)
    {
    }

    public Tool( int imageIndex )
      : base(imageIndex)
    {
    }

    public Tool( string text, int imageIndex )
      : base(text, imageIndex)
    {
    }

    #region SmartItem Overloads

    /// <summary>
    /// Selectable only in the designer; at run time a tool can never be selected.
    /// </summary>
    public override bool CanBeSelected
    {
      get
      {
        return this.SmartDesignMode;
      }
    }

    protected override bool DefaultFitHeightToLayout
    {
      get
      {
        // In the default implementation, we don't fit as we put more
        // emphasis on visual results than on accurate measurements.
        // We force the FitHeight to True because that's what we
        // need for the Tool to perform very well in a toolbar.
        return true;
      }
    }

    #endregion

    #region Shortcut And Internal Text Methods

    [Category( "Property Changed" )]
    [Browsable( true )]
    [Description( "Raised when the value of the Shortcut property is changed." )]
    public event EventHandler ShortcutChanged;

    [Category( "Behavior" )]
    [Description( "Gets or sets the shortcut associated with the SmartItem." )]
    [DefaultValue( typeof( Shortcut ), "None" )]
    [MergableProperty( false )]
    [Localizable( true )]
    [Browsable( true )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public Shortcut Shortcut
    {
      set
      {
        if( m_shortcut != value )
        {
          // Compares against the text generated for the old shortcut, so this check must run
          // before m_shortcut is overwritten.
          if( ( m_shortcutText.Length == 0 ) || 
              Xceed.SmartUI.Controls.MenuBar.MenuItem.ShortcutToString( m_shortcut ) == m_shortcutText )
          {
            m_shortcutText = Xceed.SmartUI.Controls.MenuBar.MenuItem.ShortcutToString( value );
          }

          m_shortcut = value;

          // Hidden shortcut text takes no room, so size and repaint are skipped.
          if( m_showShortcut )
          {
            this.CalculateIdealSize();
            this.Invalidate();
          }


          // Clearing a shortcut may clear the collection flag, so the whole collection is
          // rescanned. Setting one can only turn the flag on, so a rescan is needed only when it
          // is still false.
          if( this.ContainingCollection != null )
          {
            // If we're changing to no Shortcut, check for shortcuts in the collection.
            // Else, we know we can set HasShortcut to true without checking the collection.
            if( m_shortcut == Shortcut.None )
            {
              this.ContainingCollection.UpdateHasShortcuts();
            }
            else if( this.ContainingCollection.HasShortcuts == false )
            {
              this.ContainingCollection.UpdateHasShortcuts();
            }
          }


          this.OnShortcutChanged( EventArgs.Empty );
        }
      }
      get
      {
        return m_shortcut;
      }
    }

    protected virtual void OnShortcutChanged( EventArgs e )
    {
      if( this.ShortcutChanged != null )
        this.ShortcutChanged( this, e );
    }

    [Category( "Property Changed" )]
    [Browsable( true )]
    [Description( "Raised when the value of the ShortcutText property is changed." )]
    public event EventHandler ShortcutTextChanged;

    /// <summary>
    /// Resets the SmartItem to its default Shortcut's text.
    /// </summary>
    public void ResetShortcutText()
    {
      // Goes through the setter so size, repaint and ShortcutTextChanged happen as for any other
      // change.
      this.ShortcutText = Xceed.SmartUI.Controls.MenuBar.MenuItem.ShortcutToString( this.Shortcut );
    }

    /// <summary>
    /// The designer writes ShortcutText only when it differs from the text generated from Shortcut.
    /// </summary>
    private bool ShouldSerializeShortcutText()
    {
      return ( m_shortcutText != Xceed.SmartUI.Controls.MenuBar.MenuItem.ShortcutToString( this.Shortcut ) );
    }

    [Category( "Appearance" )]
    [Description( "Gets or sets the Shortcut's text." )]
    [MergableProperty( false )]
    [Localizable( true )]
    [Browsable( true )]
    public string ShortcutText
    {
      set
      {
        // Null is rejected because paint and measure code read Length without a null check.
        if( value == null )
        {
          throw new ArgumentNullException( "ShortcutText" );
        }

        if( m_shortcutText != value )
        {
          m_shortcutText = value;

          if( m_showShortcut )
          {
            this.CalculateIdealSize();
            this.Invalidate();
          }

          this.OnShortcutTextChanged( EventArgs.Empty );
        }
      }
      get
      {
        return m_shortcutText;
      }
    }

    protected virtual void OnShortcutTextChanged( EventArgs e )
    {
      if( this.ShortcutTextChanged != null )
        this.ShortcutTextChanged( this, e );
    }

    [Category( "Property Changed" )]
    [Browsable( true )]
    [Description( "Raised when the value of the ShowShortcut property is changed." )]
    public event EventHandler ShowShortcutChanged;

    [Category( "Appearance" )]
    [Description( "Gets or sets a boolean value indicating if the SmartItem's Shortcut will be displayed." )]
    [DefaultValue( true )]
    [MergableProperty( true )]
    [Localizable( false )]
    [Browsable( true )]
    public bool ShowShortcut
    {
      set
      {
        if( m_showShortcut != value )
        {
          m_showShortcut = value;

          // Always resizes, because toggling adds or removes the shortcut text from the measured
          // caption.
          this.CalculateIdealSize();
          this.Invalidate();

          this.OnShowShortcutChanged( EventArgs.Empty );
        }
      }
      get
      {
        return m_showShortcut;
      }
    }

    protected virtual void OnShowShortcutChanged( EventArgs e )
    {
      if( this.ShowShortcutChanged != null )
        this.ShowShortcutChanged( this, e );
    }
    #endregion

    #region Set the width of the Tool text

    [Category( "Property Changed" )]
    [Browsable( true )]
    [Description( "Raised when the value of the TextWidth property is changed." )]
    public event EventHandler TextWidthChanged;

    protected virtual void OnTextWidthChanged( EventArgs e )
    {
      if( this.TextWidthChanged != null )
        this.TextWidthChanged( this, e );
    }

    /// <summary>
    /// Stored in the item's property bag; a missing entry reads as -1.
    /// </summary>
    static readonly object TextWidthPropertyKey = new object();

    [Category( "Appearance" )]
    [Description( "The width of the Tool's caption." )]
    [DefaultValue( -1 )]
    [MergableProperty( true )]
    [Localizable( false )]
    [Browsable( true )]
    public int TextWidth
    {
      set
      {
        // -1 means measure the caption; 0 or more is a fixed pixel width used instead of the
        // measurement.
        if( value < -1 )
        {
          throw new ArgumentOutOfRangeException( "TextWidth", value, "TextWidth must be greater than than or equal to -1." );
        }

        if( this.TextWidth != value )
        {
          this.SetPropertyValue( TextWidthPropertyKey, value );
          this.CalculateIdealSize();
          this.OnTextWidthChanged( EventArgs.Empty );
        }
      }
      get
      {
        return (int)this.GetPropertyValue( TextWidthPropertyKey, -1 );
      }
    }
    #endregion

    #region Accessibility

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        return "Press";
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new ToolAccessibleObject( this );
    }
    #endregion

    #region Drawing

    /// <summary>
    /// Raises the MouseEnter event when the mouse cursor enters the area where this control is normally displayed.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnMouseEnter( EventArgs e )
    {
      // Note: Invalidate is used instead of Refresh for performance, so the invalidation is queued and not immediate.
      this.Invalidate();
      base.OnMouseEnter( e );
    }

    /// <summary>
    /// Raises the MouseLeave event when the mouse cursor leaves the area where this control is normally displayed.
    /// </summary>
    /// <param name="e">An EventArgs that contains the event data.</param>
    protected override void OnMouseLeave( EventArgs e )
    {
      // Note: Invalidate is used instead of Refresh for performance, so the invalidation is queued and not immediate.
      this.Invalidate();
      base.OnMouseLeave( e );
    }

    /// <summary>
    /// Raises the MouseDown event when the mouse pointer is over the SmartItem and 
    /// a mouse button is pressed.
    /// </summary>
    /// <param name="e">A MouseEventArgs that contains information about the event.</param>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Note: Invalidate is used instead of Refresh for performance, so the invalidation is queued and not immediate.
      this.Invalidate();
      base.OnMouseDown( e );
    }

    /// <summary>
    /// Raises the MouseUp event when the mouse pointer is over the SmartItem and 
    /// a mouse button is released.
    /// </summary>
    /// <param name="e">A MouseEventArgs that contains information about the event.</param>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      // Note: Invalidate is used instead of Refresh for performance, so the invalidation is queued and not immediate.
      this.Invalidate();
      base.OnMouseUp( e );
    }

    /// <summary>
    /// Paints the foreground of the SmartItem.
    /// </summary>
    /// <param name="e">SmartItemPaintEventArgs  that contains the event data.</param>
    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      // Chooses the background and state flags for the active UI style, then lays out the image
      // and text. dimImage and highlightImage each end painting early; toolDown shifts the content
      // by one pixel.
      Color containingRectangleColor = Color.Empty;
      Color textColor = Color.Empty;
      bool dimImage = false;
      bool highlightImage = false;
      bool toolDown = false;
      string text = this.Text;

      // Starts at (1,1) rather than at e.Bounds.Location and leaves one pixel on every side for
      // the border.
      Rectangle bounds = new Rectangle(
        1,
        1,
        e.Bounds.Width-2,
        e.Bounds.Height-2
        );

      Rectangle imageBounds = Rectangle.Empty;

      // Joined with a single space, exactly as in CalculateSize, so the drawn caption matches the
      // measured one.
      if( this.ShortcutText.Length > 0 && this.ShowShortcut )
      {
        text += " " + this.ShortcutText;
      }

      switch( e.SmartPaint.UIStyle )
      {
        case Xceed.SmartUI.UIStyle.UIStyle.Office2003:
        case Xceed.SmartUI.UIStyle.UIStyle.Office2007:
          {
            /* Theme Part ID */
            ThemePart themePart = (ThemePart)58;

            /* CheckTool */
            CheckTool checkTool = this as CheckTool;
            // A checked tool takes priority over hover; only the pressed test below can replace
            // its part.
            if( checkTool != null && checkTool.Checked == true )
            {
              toolDown = true;
              /* CheckTool > Tool is MouseOver */
              if( this.HasMouseOver )
              {
                themePart = (ThemePart)62;
              }
              else
              {
                themePart = (ThemePart)61;
              }
            }
            /* Tool Mouse Over */
            else if( this.HasMouseOver == true )
            {
              themePart = (ThemePart)59;
            }

            /* Tool mouse over + has mouse down */
            if( this.HasMouseDown == true && this.HasMouseOver == true )
            {
              toolDown = true;
              themePart = (ThemePart)60;
              e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)9 );
            }
            e.SmartPaint.DrawThemePart( themePart, e.Bounds );

          }
          break;
        case Xceed.SmartUI.UIStyle.UIStyle.Whidbey:
          {
            CheckTool checkTool = this as CheckTool;

            Color borderColor = Color.Empty;
            Color borderHighColor = Color.Empty;
            // The collection's back color is used, falling back to the parent control's when it is
            // empty.
            containingRectangleColor = this.ContainingCollection.BackColor;


            if( containingRectangleColor.IsEmpty )
            {
              containingRectangleColor = this.ParentSmartControl.BackColor;
            }

            /* Tool is MouseOver */
            if( this.HasMouseOver )
            {
              /* Tool is MouseDown */
              if( this.HasMouseDown )
              {
                // Dark first and LightLight second gives the sunken look; hover without check uses
                // the reverse order below.
                borderColor = ControlPaint.Dark( containingRectangleColor );
                borderHighColor = ControlPaint.LightLight( containingRectangleColor );
              }
              else
              {
                highlightImage = true;
                if( checkTool != null && checkTool.Checked == true )
                {
                  borderColor = ControlPaint.Dark( containingRectangleColor );
                  borderHighColor = ControlPaint.LightLight( containingRectangleColor );
                }
                else
                {
                  borderColor = ControlPaint.LightLight( containingRectangleColor );
                  borderHighColor = ControlPaint.Dark( containingRectangleColor );
                }
              }
            }
            else
            {
              if( checkTool != null && checkTool.Checked == true )
              {
                borderColor = ControlPaint.Dark( containingRectangleColor );
                borderHighColor = ControlPaint.LightLight( containingRectangleColor );

                // Checked but not hovered also gets a lighter fill.
                containingRectangleColor = ControlPaint.Light( containingRectangleColor );
              }

              dimImage = true;
            }

            e.SmartPaint.FillRectangle( containingRectangleColor, e.Bounds );

            // Draw it only if it's not empty
            if( !borderColor.IsEmpty )
              e.SmartPaint.DrawBorder( borderColor, borderHighColor, e.Bounds );
          }
          break;
        case Xceed.SmartUI.UIStyle.UIStyle.XPThemed:
          {
            /* Theme Part ID */
            ThemePart themePart = (ThemePart)0;

            /* CheckTool */
            CheckTool checkTool = this as CheckTool;
            
            if( checkTool != null && checkTool.Checked == true )
            {
              toolDown = true;

              /* CheckTool > Tool is MouseOver */
              if( this.HasMouseOver )
              {
                if( this.HasMouseDown )
                {
                  toolDown = true;
                  themePart = (ThemePart)60;

                  containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)6 );
                }
                else
                {
                  themePart = (ThemePart)60;

                  containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)6 );
                }
              }
              else
              {
                themePart = (ThemePart)61;

                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)7 );
              }
            }
            // Tool is MouseOver
            else if( this.HasMouseOver )
            {
              // + CheckTool unchecked Mouse Down
              if( this.HasMouseDown )
              {
                toolDown = true;
                themePart = (ThemePart)60;

                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)6 );
              }
              else
              {
                themePart = (ThemePart)59;

                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)5 );
              }
            }
            // Tool has Mouse Down But is not Mouse Over anymore
            else if( this.HasMouseDown )
            {
              themePart = (ThemePart)59;

              containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)5 );
            }

            // Mouse Down + Mouse Over is treated has CheckTool Checked > not MouseDown
            if( this.HasMouseDown && this.HasMouseOver )
            {
              toolDown = true;
              themePart = (ThemePart)60;

              containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)6 );
            }

            e.SmartPaint.DrawThemePart( themePart, e.Bounds );
            // When no case matched, containingRectangleColor is still Color.Empty.
            e.SmartPaint.DrawRectangle( containingRectangleColor, e.Bounds );
          }
          break;
        default:
          {
            CheckTool checkTool = this as CheckTool;

            if( checkTool != null && checkTool.Checked == true )
            {
              // Checked tools use the pressed colors for hover or press alike.
              if( this.HasMouseOver || this.HasMouseDown )
              {
                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)3 );
                textColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)6 );
                e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)9 );
              }
              else
              {
                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)4 );
                textColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)7 );
                e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)10 );
              }
            }
            else if( this.HasMouseOver || this.HasMouseDown )
            {
              // An unchecked tool looks pressed only while held under the mouse; hover alone, or
              // press alone, gets the hover colors and a highlighted image.
              if( this.HasMouseDown && this.HasMouseOver == true )
              {
                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)3 );
                textColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)6 );
                e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)9 );
              }
              else
              {
                highlightImage = true;
                containingRectangleColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)2 );
                textColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)5 );
                e.SmartPaint.ForeColor = e.SmartPaint.GetColorFromTheme( (ThemeColor)8 );
              }
            }
            else
            {
              dimImage = true;
            }

            // The outline is drawn first, then filled one pixel inside so the outline stays
            // visible.
            e.SmartPaint.DrawRectangle( textColor, e.Bounds );
            e.SmartPaint.FillRectangle( containingRectangleColor, new Rectangle( 1, 1, e.Bounds.Width - 2, e.Bounds.Height - 2 ) );
          }
          break;
      }

      // With text, the image is left-aligned and the text follows it. Example: bounds 80x24 and
      // image 16x16 give inner bounds (1,1,78,22), image at (3,4), text at X=19 and width 62.
      if( text.Length > 0 )
      {
        if( this.HasImage )
        {
          imageBounds = new Rectangle(
            bounds.Left+ImageMargin-1, 
            ( bounds.Height - this.ImageSize.Height ) / 2 + 1,
            this.ImageSize.Width,
            this.ImageSize.Height
            );

          // Adjust the bounds after the image h position
          bounds.X = bounds.X + this.ImageSize.Width;
          bounds.Width = bounds.Width - this.ImageSize.Width;
        }

        // A 2-pixel gap before the text; the width is not reduced by it.
        bounds.X += 2;

        // Pressed content is shifted one pixel down and right.
        if( toolDown )
        {
          bounds.Offset( 1, 1 );
        }

        e.SmartPaint.DrawString( text, bounds, ContentAlignment.MiddleLeft );
      }
      else
      {
        // Without text the image is centered. Example: inner width 22 and image 16 give X=2+3=5.
        imageBounds = new Rectangle(
          ImageMargin-1+(bounds.Width-this.ImageSize.Width)/2, 
          (bounds.Height-this.ImageSize.Height)/2 + 1,
          this.ImageSize.Width,
          this.ImageSize.Height
          );
      }

      // Empty only when there is text but no image.
      if( imageBounds.IsEmpty == false )
      {
        if( dimImage == true )
        {
          // Draw the image only
          e.SmartPaint.Opacity *= 0.7;
          e.SmartPaint.DrawImage( imageBounds );
          e.SmartPaint.Opacity /= 0.7;

          return;
        }
        else if( highlightImage == true )
        {
          // Draws a mask shadow at +1,+1 and the image at -1,-1, so the image appears lifted by
          // two pixels. When the index is out of range of the ImageList, only the image is drawn.
          int controlImageIndex = e.SmartPaint.ImageIndex;

          if( this.ImageList != null && ( controlImageIndex >= 0 && controlImageIndex < this.ImageList.Images.Count ) )
          {
            using( Bitmap bmp = e.SmartPaint.CreateBitmapMask( e.SmartPaint.GetColorFromTheme( (ThemeColor)11 ), controlImageIndex ) )
            {
              e.SmartPaint.DrawBitmap( bmp, imageBounds.Left + 1, imageBounds.Top + 1 );
            }
          }
          imageBounds.Offset( -1, -1 );
          e.SmartPaint.DrawImage( imageBounds );
          return;
        }
        if( toolDown )
        {
          imageBounds.Offset( 1, 1 );
        }

        e.SmartPaint.DrawImage( imageBounds );
      }
    }
    #endregion

    #region SmartItem Overloads

    /// <summary>
    /// Example: image 16x16 and text 40 wide give height 16+6=22 and width 16+7+39=62. Without an
    /// image, height stays 22 and width is 40+3=43. Font height plus 2 wins when it is taller.
    /// </summary>
    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      string measuredText = this.Text;
      Size idealSize = new Size();
      if( this.ShortcutText.Length > 0 && this.ShowShortcut )
      {
        measuredText += " " + this.ShortcutText;
      }

      Size imageSize = this.ImageSize;
      idealSize.Height = imageSize.Height;
      // A zero image height falls back to 16 so that text-only tools keep a usable height.
      if( idealSize.Height == 0 )
      {
        // No image has been loaded, use default height
        idealSize.Height = 16;
      }

      idealSize.Height += 6; // + one pixel for borders
      idealSize.Width = this.ImageSize.Width + 7; // Margins on both sides + Width of Image

      if( measuredText.Length > 0 )
      {
        int stringWidth = 0;

        if( this.TextWidth == -1 )
        {
          stringWidth = (int)Math.Ceiling( SmartPaint.MeasureString( graphics, measuredText, font, format ).Width );
        }
        else
        {
          stringWidth = this.TextWidth;
        }

        if( this.HasImage == true )
        {
          // Minus one pixel because the image margins already separate image and text.
          idealSize.Width += ( stringWidth - 1 );
        }
        else
        {
          idealSize.Width = stringWidth + 3;
        }

        // Compare Image Height with font height to see wich is the greater
        // Add 2 pixels (the MarginBeforeEditor to have the same spacing as MenuTool, MenuList, etc.
        idealSize.Height = Math.Max( idealSize.Height, (int)Math.Ceiling( font.GetHeight( graphics ) ) + ( MarginBeforeEditor * 2 ) );
      }

      return idealSize;
    }
    #endregion

    #region Caption methods : used to manage captions from sub-classes
    // Used to draw a caption (i.e. icon+text) in the SmartItem
    /// <param name="captionRectangle">
    /// Bounds where the caption will be drawn. 
    /// The value of captionRectangle passed is exactly in the middle where the caption should appear
    /// </param>
    internal void PaintCaption( Rectangle captionRectangle, SmartItemPaintEventArgs e )
    {
      // Example: width 100 and image 16 put the image at X+3 with width 94. The text then starts
      // 16 further at width 78, and 77 after the last trim.
      if( captionRectangle.Width > 0 )
      {
        if( this.HasImage )
        {
          captionRectangle.X += ImageMargin;
          captionRectangle.Width -= ( ImageMargin * 2 );
          e.SmartPaint.DrawImage( captionRectangle, ContentAlignment.MiddleLeft );

          int imageWidth = this.ImageSize.Width;
          captionRectangle.X += imageWidth;
          captionRectangle.Width -= imageWidth;
        }
        else
        {
          captionRectangle.X += ImageMargin;
          captionRectangle.Width -= ImageMargin;
        }

        // Checked again because the image and margins may have used up all the width.
        if( captionRectangle.Width > 0 )
        {
          // Matches the extra pixel added in SizeNeededForCaption.
          captionRectangle.Width -= 1;
          e.SmartPaint.DrawString( this.Text, captionRectangle, ContentAlignment.MiddleLeft );
        }
      }
    }

    // Used to calculate the size of a caption (i.e. icon+text)
    internal Size SizeNeededForCaption( Graphics graphics, Font font, StringFormat format )
    {
      // Measures Text only; unlike CalculateSize, shortcut text is not included.
      Size caption = Size.Empty;
      if( this.HasImage )
      {
        Size imageSize = this.ImageSize;
        caption.Height = imageSize.Height;
        caption.Width += ( imageSize.Width + ( ImageMargin * 2 ) );
      }
      else
      {
        caption.Width += ImageMargin;
      }

      string text = this.Text;
      if( text.Length > 0 )
      {
        caption.Height = Math.Max( caption.Height, (int)Math.Ceiling( font.GetHeight( graphics ) ) );
        caption.Width += ( (int)Math.Ceiling( SmartPaint.MeasureString( graphics, this.Text, font, format ).Width ) + 1 );
      }

      // TextWidth replaces the whole caption width, image and margins included, not just the text
      // part.
      if( this.TextWidth != -1 )
      {
        caption.Width = this.TextWidth;
      }
      return caption;
    }
    #endregion
  }
}
