/*
 * Implements one tab of a tab strip as a SmartItem. It sizes itself from its text and image, and
 * draws its own borders, dividers, fill and focus rectangle. It repaints on mouse events,
 * selection and font changes. The first tab added to an empty collection selects itself if it can
 * be selected. A selection change repaints the next visible tab, because that tab draws its left
 * divider only when its previous tab is unselected. The Left and Right keys move the selection
 * through the parent control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Xceed.SmartUI.Controls.TabStrip
{
  [Description( "Represents a SmartItem designed to be used as a tab for the SmartTabStrip SmartControl." )]
  public class Tab : SmartItem
  {
    /// <summary>
    /// TextMargin pads the text and is added to the measured width and height; ImageMargin offsets
    /// the image box from the left edge.
    /// </summary>
    private const int TextMargin = 4;
    private const int ImageMargin = 2;
    public Tab()
    {
    }

    public Tab( string text )
      : base( text )
    {
    }

    public Tab( int imageIndex )
      : base( imageIndex )
    {
    }

    public Tab( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    protected override bool DefaultFitHeightToLayout
    {
      get
      {
        return true;
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new TabAccessibleObject( this );
    }

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        return "Switch";
      }
    }

    protected override void OnAddedToCollection( EventArgs e )
    {
      base.OnAddedToCollection( e );

      // If this is the only item in the collection
      // select it.
      if( ( this.ContainingCollection.Count == 1 ) && ( this.CanBeSelected == true ) )
      {
        this.Selected = true;
      }
    }

    protected override void OnSelectedChanged( EventArgs e )
    {
      base.OnSelectedChanged( e );

      // Invalidate the next Tab because
      // it must unselect it's divider positioned
      // at the top, left of the Tab.
      if( ( this.ContainingCollection != null ) && ( this.ContainingCollection.GetNextItem( this, SmartItemState.Visible ) != null ) )
      {
        this.ContainingCollection.GetNextItem( this, SmartItemState.Visible ).Invalidate();
      }
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );
      // Keys the base already handled are ignored. Up is matched only to do nothing, and any other
      // key besides Left and Right is left alone.
      if( e.Handled == false )
      {
        switch( e.KeyData )
        {
          case Keys.Up:
            break;

          case Keys.Left:
            this.ParentSmartControl.SelectPreviousItem();
            break;

          case Keys.Right:
            this.ParentSmartControl.SelectNextItem();
            break;
        }
      }
    }

    protected override void OnFontChanged( EventArgs e )
    {
      // The whole parent, children included, is repainted because CalculateSize depends on the
      // font, so other tabs may shift.
      SmartControl parent = this.ParentSmartControl;
      if( parent != null )
      {
        parent.Invalidate( true );
      }
      base.OnFontChanged( e );
    }


    /// <summary>
    /// Every mouse enter, leave, down and up repaints the tab before the event is passed on.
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

    protected override void OnMouseDown( MouseEventArgs e )
    {
      this.Invalidate();
      base.OnMouseDown( e );
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      this.Invalidate();
      base.OnMouseUp( e );
    }

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      Rectangle textRectangle = Rectangle.Empty;
      Rectangle imageRectangle = Rectangle.Empty;


      // Black is the fallback when the parent is not a SmartTabStrip.
      Color borderColor = Color.Black;
      SmartTabStrip smartTabStrip = this.ParentSmartControl as SmartTabStrip;
      if( smartTabStrip != null )
      {
        borderColor = smartTabStrip.BorderColor;
      }

      e.SmartPaint.StringFormat.Trimming = StringTrimming.EllipsisCharacter;

      // Right bar border of the tab (if last one).
      if( ( ( this.ContainingCollection != null )
          && ( this.ContainingCollection.GetLastItem( SmartItemState.Visible ) == this ) ) )
      {
        // The last visible tab closes the strip. If it is selected, a 2-pixel stub is drawn on the
        // top row. If not, a ControlDark right divider is drawn, inset 2 pixels at the top and
        // bottom.
        if( this.Selected == true )
        {
          e.SmartPaint.DrawLine( borderColor, new Point( e.Bounds.Width - 2, 0 ), new Point( e.Bounds.Width - 1, 0 ) );
        }
        else
        {
          e.SmartPaint.DrawLine( SystemColors.ControlDark, new Point( e.Bounds.Right - 1, e.Bounds.Top + 2 ), new Point( e.Bounds.Right - 1, e.Bounds.Bottom - 2 ) );
        }
      }

      if( this.Selected == true )
      {
        // Fill the inside of the tab.
        e.SmartPaint.FillRectangle( SystemColors.Control, new Rectangle( 0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1 ) );

        // Right bar border.
        e.SmartPaint.DrawLine( borderColor, new Point( e.Bounds.Width - 1, e.Bounds.Top ), new Point( e.Bounds.Width - 1, e.Bounds.Height - 2 ) );
        // Bottom bar border.
        e.SmartPaint.DrawLine( borderColor, new Point( e.Bounds.Left + 1, e.Bounds.Height - 1 ), new Point( e.Bounds.Width - 1, e.Bounds.Height - 1 ) );
        // Left bar border.
        e.SmartPaint.DrawLine( Color.White, new Point( e.Bounds.Left, e.Bounds.Top ), new Point( e.Bounds.Left, e.Bounds.Height ) );

        #region Draw dotted rectangle if focus cues indicate it.

        if( e.SmartPaint.ShowFocusCues == true )
        {
          Rectangle dottedBounds = e.Bounds;
          dottedBounds.Inflate( -2, -2 );

          e.SmartPaint.DrawDottedRectangle( Color.Transparent, SystemColors.ControlText, dottedBounds );
        }

        #endregion
      }
      else
      {
        // This reduces to: there is no previous visible tab, or the previous one is unselected. A
        // selected previous tab already draws its own right border on this side.
        if( ( this.ContainingCollection.GetPreviousItem( this, SmartItemState.Visible ) == null ) || ( ( this.ContainingCollection.GetPreviousItem( this, SmartItemState.Visible ) != null ) && ( this.ContainingCollection.GetPreviousItem( this, SmartItemState.Visible ).Selected == false ) ) )
        {
          // Left divider when the previous tab is not selected.
          e.SmartPaint.DrawLine( SystemColors.ControlDark, new Point( 1, e.Bounds.Top + 2 ), new Point( 1, e.Bounds.Bottom - 2 ) );
        }
        // Set on the shared SmartPaint so the DrawString below uses gray text for unselected tabs.
        e.SmartPaint.ForeColor = SystemColors.ControlDark;
      }

      // Make room for the image
      if( this.HasImage == false )
      {
        textRectangle = new Rectangle( TextMargin - 1, 1, e.Bounds.Width - 1, e.Bounds.Height - 2 );
      }
      else
      {
        // Move just a little more since there's no space between the tab UI and the tab border.
        // This way it'll look good for all sizes of images.
        textRectangle = new Rectangle( e.Bounds.Left + TextMargin + this.ImageSize.Width - 1, e.Bounds.Top, e.Bounds.Width - this.ImageSize.Width, e.Bounds.Height );
        {
          // Example: a 16-pixel image in a tab 60 wide. The text starts at Left + 4 + 16 - 1 =
          // Left + 19 and is 44 wide. The image box starts at Left + 2 and is 20 wide. Clipping
          // keeps it 20 wide, which is more than 17, so the image is drawn.
          imageRectangle = new Rectangle( e.Bounds.Left + ImageMargin, e.Bounds.Top, this.ImageSize.Width + TextMargin, e.Bounds.Height );

          // adjust vertically since this square should have a margin of 1 pixel everywhere.
          imageRectangle.Y--;
          textRectangle.Y++;


          // Make sure Image and text bounds remain inside tab bounds.
          imageRectangle.Intersect( e.Bounds );
          textRectangle.Intersect( e.Bounds );

          // Image painting is like usual but with a square for the button
          if( imageRectangle.Width > ( this.ImageSize.Width + 1 ) )
          {
            e.SmartPaint.DrawImage( imageRectangle, ContentAlignment.MiddleCenter );
          }
        }
      }

      // Protection from paint error when tab width is too small
      if( textRectangle.Width > 6 )
      {
        e.SmartPaint.DrawString( this.Text, textRectangle, ContentAlignment.MiddleLeft );
      }
    }

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      Size size = new Size();
      // Calculate size.
      int imageHeight = this.ImageSize.Height == 0 ? 16 : this.ImageSize.Height;
      // Example: a font 13.2 pixels high rounds up to 14. Max(16, 14) = 16, and adding TextMargin
      // gives a height of 20. The width is the measured text rounded up plus 4, plus the image
      // width when there is an image.
      size.Height = Math.Max( imageHeight, ( int )Math.Ceiling( font.GetHeight( graphics ) ) ) + TextMargin;
      size.Width = ( int )Math.Ceiling( ( double )SmartPaint.MeasureString( graphics, this.Text, font, format ).Width ) + TextMargin;
      if( this.HasImage == true )
      {
        size.Width = size.Width + this.ImageSize.Width;
      }

      return size;
    }
  }
}
