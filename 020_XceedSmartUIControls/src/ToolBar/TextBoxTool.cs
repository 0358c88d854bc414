using System;
using System.ComponentModel;
using System.Drawing;
using Xceed.SmartUI;
using Xceed.Utils.Accessibility;
using Xceed.Utils.Drawing;
using Xceed.SmartUI.VirtualControls;
using Xceed.SmartUI.Resources;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.ToolBar
{
  #region TextBoxTool Class

  /// <summary>
  /// Represents a SmartItem designed to be used as a textbox tool for the SmartToolBar SmartControl.
  /// </summary>
  [Description( "Represents a SmartItem designed to be used as a textbox tool for the SmartToolBar SmartControl." )]
  public class TextBoxTool : Tool
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBoxTool"/> class.
    /// </summary>
    public TextBoxTool()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBoxTool"/> class
    /// with a specified text.
    /// </summary>
    /// <param name="text">The text.</param>
    public TextBoxTool( string text )
      : base( text )
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBoxTool"/> class
    /// with a specified image index.
    /// </summary>
    /// <param name="imageIndex">The image index.</param>
    public TextBoxTool( int imageIndex )
      : base( imageIndex )
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TextBoxTool"/> class
    /// with a specified text and an image index.
    /// </summary>
    /// <param name="text">The text.</param>
    /// <param name="imageIndex">The image index.</param>
    public TextBoxTool( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// The tool stays selectable in design mode even when it is hidden or disabled, so it can still
    /// be picked in the designer.
    /// </summary>
    public override bool CanBeSelected
    {
      get
      {
        return ( ( this.IsVisible && this.IsEnabled )
          || ( this.SmartDesignMode ) );
      }
    }

    #endregion Public Properties

    #region Events

    /// <summary>
    /// Raised when the value of the Width property is changed.
    /// </summary>
    [Browsable( true )]
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Width property is changed." )]
    public event EventHandler WidthChanged;

    /// <summary>
    /// Raises the event.
    /// </summary>
    /// <param name="e">An <see cref="EventArgs"/> containing the event data.</param>
    protected virtual void OnWidthChanged( EventArgs e )
    {
      if( this.WidthChanged != null )
        this.WidthChanged( this, e );
    }

    #endregion Events

    #region Public properties

    /// <summary>
    /// Width is kept in the item's property store under this key. A missing entry reads as -1.
    /// </summary>
    private static readonly object WidthPropertyKey = new object();

    /// <summary>
    /// The width of the TextBoxTool.
    /// </summary>
    /// <value>The width.</value>
    [DefaultValue( -1 )]
    [Localizable( false )]
    [MergableProperty( true )]
    [Category( "Appearance" )]
    [Description( "The width of the TextBoxTool." )]
    [Browsable( true )]
    public int Width
    {
      get
      {
        return (int)this.GetPropertyValue( WidthPropertyKey, -1 );
      }
      set
      {
        // -1 means no fixed width, so CalculateSize picks one. Any other negative value is
        // rejected.
        if( value < -1 )
          throw new ArgumentOutOfRangeException( "Width", value, "Width must be greater than or equal to -1." );

        if( this.Width != value )
        {
          this.SetPropertyValue( WidthPropertyKey, value );
          // The size is recalculated before WidthChanged is raised, so handlers already see the
          // new layout. Assigning the current value does neither.
          this.CalculateIdealSize();

          this.OnWidthChanged( EventArgs.Empty );
        }
      }
    }

    #endregion Public properties

    #region IXceedAccessible Members

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      return new TextBoxToolAccessibleObject( this );
    }

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        return "Edit";
      }
    }

    #endregion

    #region Private Properties

    [Browsable( false )]
    public VirtualTextBox VirtualTextBox
    {
      get
      {
        // CreateVirtualControl builds a VirtualTextBox, so this cast matches the control created
        // there.
        return ( VirtualTextBox )this.VirtualControl;
      }
    }

    #endregion Private Properties

    #region Protected Methods

    /// <summary>
    /// The tab stop is accepted whichever item is selected and in either direction.
    /// </summary>
    protected override bool AllowTabStop( SmartItem selectedSmartItem, bool forward )
    {
      return true;
    }

    /// <summary>
    /// Creates the virtual control.
    /// </summary>
    /// <returns>A <see cref="VirtualControl"/>.</returns>
    protected override VirtualControl CreateVirtualControl()
    {
      return new VirtualTextBox();
    }

    /// <summary>
    /// Draws the foreground of the current SmartItem.
    /// </summary>
    /// <param name="e">A <see cref="SmartItemPaintEventArgs" />.</param>
    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      Size captionSize = this.SizeNeededForCaption
        (
        e.Graphics,
        e.SmartPaint.Font,
        e.SmartPaint.StringFormat
        );

      // compute the height and the width of the textbox
      int textBoxWidth = ( e.Bounds.Width - captionSize.Width );
      // If the caption leaves 4 pixels or less, the caption is dropped and the box takes the full
      // width. Otherwise the inner text area, 4 pixels narrower, would be empty or negative.
      if( textBoxWidth < 0 || textBoxWidth <= 4 )
      {
        textBoxWidth = e.Bounds.Width;
        captionSize.Width = 0;
      }

      // The 7 extra pixels leave room for the border around the editor, which is later centred
      // inside and inset 4 pixels on each side. A preferred height of 20 gives a 27-pixel box.
      // CalculateSize uses the same sum so the item is tall enough.
      int textBoxHeight = ( this.VirtualTextBox.PreferredHeight + 7 );

      // the area of the textbox
      Rectangle textBoxArea = new Rectangle
        (
        ( e.Bounds.Right - textBoxWidth ),
        e.Bounds.Y + ( e.Bounds.Height - textBoxHeight ) / 2,
        textBoxWidth,
        textBoxHeight
        );

      // the area into which we will write the text
      Rectangle textValueArea = new Rectangle
        (
        textBoxArea.Left + 2,
        textBoxArea.Top + 2,
        textBoxArea.Width - 4,
        textBoxArea.Height - 4
        );

      // draw the textbox tool itself (ie. the box around the virtual control)
      switch( e.SmartPaint.UIStyle )
      {
        case UIStyle.UIStyle.OfficeXP:
        case UIStyle.UIStyle.WindowsXP:
          e.SmartPaint.DrawThemePart( ThemePart.Border, textBoxArea );
          // Themed borders are one pixel thick, so the fill grows back to a 1-pixel inset and
          // reaches the border.
          textValueArea.Inflate( 1, 1 );
          break;
        case UIStyle.UIStyle.Classic:
          e.SmartPaint.DrawBorder( SystemColors.ControlDark, SystemColors.ControlLightLight, textBoxArea );
          // Classic style draws two nested borders for a sunken look. The fill keeps its 2-pixel
          // inset so both lines stay visible.
          textBoxArea.Inflate( -1, -1 );
          e.SmartPaint.DrawBorder( SystemColors.ControlDarkDark, SystemColors.ControlLight, textBoxArea );
          // This restores the outer rectangle, because the editor bounds below are computed from
          // it.
          textBoxArea.Inflate( 1, 1 );
          break;
        default:
          {
            Color borderColor = Color.Empty;
            if( this.IsEnabled )
            {
              // In the other styles a border shows only while the tool is hovered or focused
              // outside design mode, or when it is disabled. Otherwise nothing is drawn.
              if( ( this.HasMouseOver || this.Focused ) && !this.DesignMode )
                borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.TextBoxToolBorderOvered );
            }
            else
              borderColor = SystemColors.ControlDark;

            if( borderColor != Color.Empty )
              e.SmartPaint.DrawRectangle( borderColor, textBoxArea );

            textValueArea.Inflate( 1, 1 );
            break;
          }
      }

      Color backColor = this.VirtualTextBox.BackColor;

      // A disabled tool is filled with the control colour whatever the text box's own back colour
      // is.
      if( !this.IsEnabled )
        backColor = SystemColors.Control;

      e.SmartPaint.FillRectangle( backColor, textValueArea );

      // draw the virtual control
      this.SetVirtualControlBounds
        (
        new Rectangle
        (
        textBoxArea.Left + 4,
        textBoxArea.Top + ( textBoxArea.Height - this.VirtualTextBox.PreferredHeight ) / 2,
        textBoxArea.Width - 8,
        this.VirtualTextBox.PreferredHeight
        )
        );

      // draw the caption
      Rectangle captionArea = new Rectangle
        (
        e.Bounds.X,
        e.Bounds.Y,
        captionSize.Width,
        e.Bounds.Height
        );

      // The caption fills the left part of the item. Its width is zero when it was dropped above.
      this.PaintCaption
        (
        captionArea,
        e
        );
    }

    /// <summary>
    /// Calculates the size of the current SmartItem.
    /// </summary>
    /// <param name="graphics">A <see cref="Graphics" /> used to measure the String.</param>
    /// <param name="font">The font used to measure the String.</param>
    /// <param name="format">A <see cref="StringFormat" /> that represents the formatting information, such as line spacing, of the String.</param>
    /// <returns>A <see cref="Size" /> structure containing the width and height of the current object.</returns>
    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      // default width and height
      Size tentativeSize = new Size( 100, (int)System.Math.Ceiling( font.GetHeight( graphics ) ) );
      // This adds 4 pixels of padding over the font height. The result is then raised to fit the
      // caption and the editor.
      tentativeSize.Height += 4;

      // get the size required for the caption
      Size captionSize = this.SizeNeededForCaption
        (
        graphics,
        font,
        format
        );

      // add the size of the caption
      tentativeSize.Width += captionSize.Width;
      tentativeSize.Height = Math.Max( tentativeSize.Height, captionSize.Height );

      // This matches the box height used in PaintForeground, so the bordered box fits vertically.
      tentativeSize.Height = Math.Max( tentativeSize.Height, this.VirtualTextBox.PreferredHeight + 7 );

      // An explicit Width replaces the whole computed width, caption included. Without it the
      // width is 100 plus the caption, so a 40-pixel caption gives 140. A narrow Width can leave
      // so little room that PaintForeground drops the caption.
      if( this.Width != -1 )
        tentativeSize.Width = this.Width;

      return tentativeSize;
    }

    #endregion Protected Methods
  }

  #endregion TextBoxTool Class
}
