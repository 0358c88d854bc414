/*
 * A toolbar item that shows an optional caption followed by a combobox face displaying the text of
 * its SelectedItem; the list opens through the drop-down support declared on the class.
 * FitDropDownWidthToItems, Width, MaxDropDownItems and SelectedItem are kept in the base property
 * store under static key objects, and each setter raises its change event only when the value
 * actually changes. PaintForeground hands each paint to one of four style painters. Each painter
 * places the combo rectangle beside the caption and records it in m_comboBoxBounds. HitTest then
 * reads that rectangle to decide which clicks belong to the box, so hit-testing outside design
 * mode depends on a prior paint. OnKeyDown maps Alt+Up/Down to opening or closing the list and
 * plain arrow keys to moving the selection among enabled items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Xceed.SmartUI;
using Xceed.SmartUI.Attributes;
using Xceed.SmartUI.UIStyle;


namespace Xceed.SmartUI.Controls.ToolBar
{
  /// <summary>
  /// Represents a SmartItem designed to be used as a combobox tool for the SmartToolBar SmartControl.
  /// </summary>
  [Description( "Represents a SmartItem designed to be used as a combobox tool for the SmartToolBar SmartControl." )]
  [DropDownAttribute( typeof( ComboBoxListForm ), true, true )]
  public class ComboBoxTool : Tool
  {
    /// <summary>
    /// Border thickness and text margin in pixels for each look; a painter adds twice each to the
    /// string height to get the box height, e.g. a 13 px string gives 13 + 2*1 + 2*2 = 19 under
    /// Theme and 13 + 2*2 + 2*1 = 19 under Office XP.
    /// </summary>
    private const int ThemeComboBorders = 1;
    private const int ThemeComboTextMargin = 2;
    private const int OfficeXPComboBorders = 2;
    private const int OfficeXPComboTextMargin = 1;
    private const int Office2003ComboBorders = 1;
    private const int Office2003ComboTextMargin = 2;

    /// <summary>
    /// Used both as the getter's fallback and as the designer DefaultValue, so the two stay in step
    /// at 8.
    /// </summary>
    internal const int DefaultMaxDropDownItems = 8;

    /// <summary>
    /// Only the reference identity of these objects matters; they are lookup keys into the base
    /// property store and are shared by all instances.
    /// </summary>
    private static readonly object FitDropDownWidthToItemsPropertyKey = new object();
    private static readonly object SelectedItemPropertyKey = new object();
    private static readonly object WidthPropertyKey = new object();
    private static readonly object MaxDropDownItemsPropertyKey = new object();

    /// <summary>
    /// Filled in by whichever painter ran last and read by HitTest and ComboBoxBounds; it stays
    /// Rectangle.Empty until the first paint.
    /// </summary>
    private Rectangle m_comboBoxBounds = Rectangle.Empty;

    #region CONSTRUCTORS

    public ComboBoxTool()
    {
    }

    public ComboBoxTool( string text )
      : base( text )
    {
    }

    public ComboBoxTool( int imageIndex )
      : base( imageIndex )
    {
    }

    public ComboBoxTool( string text, int imageIndex )
      : base( text, imageIndex )
    {
    }

    #endregion CONSTRUCTORS

    #region PROPERTIES

    #region CanBeSelected Property

    public override bool CanBeSelected
    {
      get
      {
        // At runtime the tool is selectable only when both visible and enabled; in design mode it
        // is always selectable so it can be picked in the designer.
        return ( ( this.IsVisible && this.IsEnabled ) || this.SmartDesignMode );
      }
    }

    #endregion CanBeSelected Property

    #region FitDropDownWidthToItems Property

    [Category( "Property Changed" ), Browsable( true )]
    [Description( "Raised when the value of the FitDropDownWidthToItems property is changed." )]
    public event EventHandler FitDropDownWidthToItemsChanged;

    protected virtual void OnFitDropDownWidthToItemsChanged( EventArgs e )
    {
      if( FitDropDownWidthToItemsChanged != null )
        FitDropDownWidthToItemsChanged( this, e );
    }

    [DefaultValue( false )]
    [Browsable( true )]
    [Category( "Appearance" )]
    [Description( "How does the ComboBoxTool's drop down width is calculated." )]
    [Localizable( false )]
    [MergableProperty( true )]
    public bool FitDropDownWidthToItems
    {
      get
      {
        // Returns false when no value has been stored yet, matching the DefaultValue attribute.
        return ( bool )GetPropertyValue( FitDropDownWidthToItemsPropertyKey, false );
      }

      set
      {
        // Setting the same value is a no-op and raises no event; unlike Width, this setter does
        // not recalculate the size.
        if( FitDropDownWidthToItems != value )
        {
          SetPropertyValue( FitDropDownWidthToItemsPropertyKey, value );

          OnFitDropDownWidthToItemsChanged( EventArgs.Empty );
        }
      }
    }

    #endregion FitDropDownWidthToItems Property

    #region FitHeightToLayout Property

    protected override bool DefaultFitHeightToLayout
    {
      get
      {
        // Overrides the base default so FitHeightToLayout starts out false for this tool.
        return false;
      }
    }

    #endregion FitHeightToLayout Property

    #region Width Property

    [Category( "Property Changed" ), Browsable( true )]
    [Description( "Raised when the value of the Width property is changed." )]
    public event EventHandler WidthChanged;

    protected virtual void OnWidthChanged( EventArgs e )
    {
      if( WidthChanged != null )
        WidthChanged( this, e );
    }

    [DefaultValue( -1 )]
    [Browsable( true )]
    [Category( "Appearance" )]
    [Description( "The width of the ComboBoxTool." )]
    [Localizable( false )]
    [MergableProperty( true )]
    public int Width
    {
      get
      {
        // -1 is the stored-nothing fallback and means automatic width: CalculateSize then uses its
        // computed width instead of this value.
        return ( int )GetPropertyValue( WidthPropertyKey, -1 );
      }

      set
      {
        // Anything below -1 throws; 0 is accepted and makes CalculateSize report a width of 0.
        if( value < -1 )
          throw new ArgumentOutOfRangeException( "Width", value, "Width must be greater than than or equal to -1." );

        if( Width != value )
        {
          SetPropertyValue( WidthPropertyKey, value );

          // The ideal size is recalculated before WidthChanged is raised, so the new width is
          // already in effect when handlers run.
          CalculateIdealSize();

          OnWidthChanged( EventArgs.Empty );
        }
      }
    }

    #endregion Width Property

    #region MaxDropDownItems Property

    [Category( "Property Changed" ), Browsable( true )]
    [Description( "Raised when the value of the MaxDropDownItems property is changed." )]
    public event EventHandler MaxDropDownItemsChanged;

    protected virtual void OnMaxDropDownItemsChanged( EventArgs e )
    {
      if( MaxDropDownItemsChanged != null )
        MaxDropDownItemsChanged( this, e );
    }

    [DefaultValue( ComboBoxTool.DefaultMaxDropDownItems )]
    [Browsable( true )]
    [Category( "Appearance" )]
    [Description( "The ComboBoxTool maximum number of items." )]
    [Localizable( false )]
    [MergableProperty( true )]
    public int MaxDropDownItems
    {
      get
      {
        // Falls back to DefaultMaxDropDownItems (8) when no value has been stored.
        return ( int )GetPropertyValue( MaxDropDownItemsPropertyKey, ComboBoxTool.DefaultMaxDropDownItems );
      }

      set
      {
        // Zero and negative counts throw, so the stored value is always at least 1.
        if( value < 1 )
          throw new ArgumentOutOfRangeException( "MaxDropDownItems", value, "MaxDropDownItems must be greater than 0." );

        if( MaxDropDownItems != value )
        {
          SetPropertyValue( MaxDropDownItemsPropertyKey, value );

          CalculateIdealSize();

          OnMaxDropDownItemsChanged( EventArgs.Empty );
        }
      }
    }

    #endregion MaxDropDownItems Property

    #region AccessibleDefaultActionDescription Property

    protected override string DefaultAccessibleDefaultActionDescription
    {
      get
      {
        // The reported default action follows the drop-down state: "Close" while the list is open,
        // "Open" otherwise.
        if( this.IsDropDownOpen )
          return ( "Close" );

        return ( "Open" );
      }
    }

    #endregion AccessibleDefaultActionDescription Property

    #endregion PROPERTIES

    #region METHODS

    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override SmartItemAccessibleObject CreateAccessibilityInstance()
    {
      // Supplies the accessible object that reports the combobox role and the selected item's text
      // as its value.
      return new ComboBoxToolAccessibleObject( this );
    }

    #region CreateDefaultLayout method

    protected override SmartLayout CreateDefaultLayout()
    {
      return new ComboBoxLayout();
    }

    #endregion CreateDefaultLayout method

    #region AllowTabStop method

    protected override bool AllowTabStop( SmartItem selectedSmartItem, bool forward )
    {
      // Ignores both arguments and always lets the tool take a tab stop, whichever item is
      // selected and in either direction.
      return ( true );
    }

    #endregion AllowTabStop method

    #region SelectedItem Property
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectedItem is changed." )]
    public event EventHandler SelectedItemChanged;
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public SmartItem SelectedItem
    {
      get
      {
        // Returns null when no item has been selected yet.
        return ( SmartItem )GetPropertyValue( SelectedItemPropertyKey, null );
      }

      set
      {
        // Null is allowed and clears the selection; a non-null item must already belong to Items,
        // otherwise an ArgumentException is thrown before anything changes.
        if( ( value != null ) && ( !this.Items.Contains( value ) ) )
        {
          throw new ArgumentException( "The SelectedItem is not part of the SmartItems collection.", "SelectedSubItem" );
        }

        if( value != SelectedItem )
        {
          SetPropertyValue( SelectedItemPropertyKey, value );

          // The new item's Selected flag is set only while the list is open; when it is closed,
          // only the stored value changes.
          if( this.IsDropDownOpen && ( value != null ) )
            value.Selected = true;

          // The event is raised first, then Invalidate repaints the face so it shows the new
          // item's text.
          this.OnSelectedItemChanged( EventArgs.Empty );
          Invalidate();
        }
      }
    }

    protected virtual void OnSelectedItemChanged( EventArgs e )
    {
      if( SelectedItemChanged != null )
        SelectedItemChanged( this, e );
    }
    #endregion SelectedItem Property

    #region HitTest method
    /// <summary>
    /// Outside design mode, or whenever there is no parent control, points outside the last painted
    /// combo rectangle report None, so the caption area does not respond. In design mode with a
    /// parent, the whole item is hit-tested by the base. Before the first paint the rectangle is
    /// empty, so every such point reports None.
    /// </summary>
    public override SmartItemSection HitTest( Point point )
    {
      SmartControl toolBar = this.ParentSmartControl;
      if( ( toolBar == null ) || ( !this.SmartDesignMode ) )
      {
        if( !m_comboBoxBounds.Contains( point ) )
        {
          return ( SmartItemSection.None );
        }
      }
      return base.HitTest( point );
    }
    #endregion HitTest method

    #region PreferredSmartItemTypes Property
    protected override Type[] PreferredSmartItemTypes
    {
      get
      {
        // A new array is built on each read; ComboBoxItem is the only preferred child type.
        return ( new Type[] { 
                             typeof( ComboBoxItem ) 
                            } );
      }
    }
    #endregion PreferredSmartItemTypes Property

    #region ExcludedSmartItemTypes Property
    protected override Type[] ExcludedSmartItemTypes
    {
      get
      {
        // Null means no child item type is excluded.
        return null;
      }
    }
    #endregion ExcludedSmartItemTypes Property

    #region OnKeyDown method

    protected override void OnKeyDown( KeyEventArgs e )
    {
      SmartItem nextVisibleItem = null;

      if( !e.Handled )
      {
        // Only the Alt bit is tested, so Alt+Up or Alt+Down toggles the list even when other
        // modifiers are also held; the key is then marked handled.
        if( ( ( ( e.KeyCode == Keys.Down )
            && ( ( e.Modifiers & Keys.Alt ) == Keys.Alt ) )
          || ( ( e.KeyCode == Keys.Up )
            && ( ( e.Modifiers & Keys.Alt ) == Keys.Alt ) ) ) )
        {
          if( this.IsDropDownOpen )
          {
            CloseDropDown();
          }
          else
          {
            OpenDropDown();
          }

          e.Handled = true;
        }
        else
        {
          // KeyData includes the modifiers, so only an unmodified arrow matches these cases;
          // Shift+Down, for example, falls through untouched.
          switch( e.KeyData )
          {
            case Keys.Left:
            case Keys.Up:
              // Previous visible item of the selected item.
              if( this.VisibleItems.Count > 0 )
              {
                // With nothing selected, Up/Left jumps to the last enabled item and marks the key
                // handled at once, without going through nextVisibleItem.
                if( this.SelectedItem == null )
                {
                  this.SelectedItem = this.Items.GetLastItem( SmartItemState.Enabled );
                  e.Handled = true;
                }
                else if( this.SelectedItem != null )
                {
                  // When the selection is already the first enabled item this returns null, so the
                  // selection stays put and the key is left unhandled for the base.
                  nextVisibleItem = this.Items.GetPreviousItem( this.SelectedItem, SmartItemState.Enabled );
                }
              }
              break;

            case Keys.Right:
            case Keys.Down:
              // Next visible item of the selected item.
              if( this.VisibleItems.Count > 0 )
              {
                if( this.SelectedItem == null )
                {
                  // With nothing selected, Down/Right starts at the first enabled item.
                  this.SelectedItem = this.Items.GetFirstItem( SmartItemState.Enabled );
                  e.Handled = true;
                }
                else if( this.SelectedItem != null )
                {
                  // When the selection is already the last enabled item this returns null; the
                  // selection and e.Handled are then left as they are.
                  nextVisibleItem = this.Items.GetNextItem( this.SelectedItem, SmartItemState.Enabled );
                }
              }
              break;
          }
        }
      }

      // The move is applied after the switch, and only a non-null neighbour changes the selection
      // and marks the key handled.
      if( nextVisibleItem != null )
      {
        this.SelectedItem = nextVisibleItem;
        e.Handled = true;
      }
      // The base handler runs for every key, whether or not this method handled it.
      base.OnKeyDown( e );
    }
    #endregion OnKeyDown method

    #endregion METHODS

    #region RENDERING

    #region PaintForeground method

    protected override void PaintForeground( SmartItemPaintEventArgs e )
    {
      // Theme and Custom share the themed painter, and any style not listed here falls back to the
      // Office XP painter.
      switch( e.SmartPaint.UIStyle )
      {
        case UIStyle.UIStyle.Theme:
        case UIStyle.UIStyle.Custom:
          PaintWithTheme( e );
          break;
        case UIStyle.UIStyle.WindowsClassic:
          PaintWithWindowsClassicLook( e );
          break;
        case UIStyle.UIStyle.Office2003:
          PaintWithOffice2003Look( e );
          break;
        default:
          PaintWithOfficeXPLook( e );
          break;
      }
    }

    #endregion PaintForeground method

    #region CalculateSize method

    protected override Size CalculateSize( Graphics graphics, Font font, StringFormat format )
    {
      SmartControl rootToolBar = this.RootSmartControl;
      // A null root control takes the non-themed branch.
      bool paintWithTheme = ( ( rootToolBar != null ) && ( ( rootToolBar.UIStyle == UIStyle.UIStyle.Theme ) || ( rootToolBar.UIStyle == UIStyle.UIStyle.Custom ) ) );

      // The automatic combo width is a fixed 100 px before the caption width is added; the height
      // starts at the font height rounded up.
      Size comboSize = new Size( 100, ( int )Math.Ceiling( font.GetHeight( graphics ) ) );

      if( paintWithTheme )
      {
        // Both branches add two borders plus 4 px, and both border constants are 1, so the height
        // is the same either way: a 13.2 px font gives 14 + 2 + 4 = 20.
        comboSize.Height += 2 * ThemeComboBorders + 4;
      }
      else
      {
        comboSize.Height += 2 * ComboBoxTool.Office2003ComboBorders + 4;
      }

      Size captionSize = SizeNeededForCaption( graphics, font, format );

      // The caption sits beside the box, so widths add while heights take the larger: a 40x16
      // caption with a 100x20 box gives 140x20.
      comboSize.Width += captionSize.Width;
      comboSize.Height = Math.Max( comboSize.Height, captionSize.Height );

      // An explicit Width replaces the whole computed width, caption included, rather than only
      // the box part.
      if( this.Width != -1 )
        comboSize.Width = this.Width;

      return ( comboSize );
    }
    #endregion CalculateSize method

    #region ComboBoxBounds Property
    /// <summary>
    /// Exposes the rectangle recorded by the last paint to other types in the assembly; it is Empty
    /// until the tool has been painted.
    /// </summary>
    internal Rectangle ComboBoxBounds
    {
      get
      {
        return m_comboBoxBounds;
      }
    }
    #endregion ComboBoxBounds Property

    #region PaintWithTheme method

    private void PaintWithTheme( SmartItemPaintEventArgs e )
    {
      // The arrow button takes the system vertical scroll bar width, so it follows the user's
      // system metrics.
      int dropDownArrowWidth = SystemInformation.VerticalScrollBarWidth;
      Size captionSize = SizeNeededForCaption( e.Graphics, e.SmartPaint.Font, e.SmartPaint.StringFormat );

      // The box gets what is left after the caption. If that is 17 px or less (negative included),
      // the caption is dropped and the box takes the full width: with 120 px bounds and a 110 px
      // caption, 10 ≤ 17, so the box is 120 wide and the caption 0.
      int layoutSpace = e.Bounds.Width - captionSize.Width;
      if( ( layoutSpace < 0 ) || ( layoutSpace <= 17 ) )
      {
        layoutSpace = e.Bounds.Width;
        captionSize.Width = 0;
      }

      // The box height comes from the string height rather than from the bounds, and the box is
      // then centred vertically: with bounds 23 px high and a 19 px box, its top is offset by (23
      // - 19) / 2 = 2.
      int comboHeight = e.SmartPaint.GetStringHeight() + 2 * ThemeComboBorders + 2 * ThemeComboTextMargin;

      Color oldTextColor = e.SmartPaint.ForeColor;

      // The box is anchored to the right edge of the bounds, leaving the caption on the left.
      Rectangle comboBounds = new Rectangle( e.Bounds.Right - layoutSpace,
                                             e.Bounds.Y + ( e.Bounds.Height - comboHeight ) / 2,
                                             layoutSpace, comboHeight );

      // The arrow part is inset 1 px from the box's right, top and bottom edges.
      Rectangle arrowBounds = new Rectangle( comboBounds.Right - dropDownArrowWidth - 1, comboBounds.Top + 1,
        dropDownArrowWidth, comboBounds.Height - 2 * 1 );
      ThemePart comboPart = ThemePart.ComboBoxBase;
      ThemePart arrowPart = ThemePart.ComboBoxArrowDF;

      // Arrow state priority: pressed while the list is open, hot on hover or focus, default
      // otherwise; a disabled tool uses the disabled parts for both the base and the arrow.
      if( this.IsEnabled )
      {
        if( this.IsDropDownOpen )
        {
          arrowPart = ThemePart.ComboBoxArrowPR;
        }
        else if( this.HasMouseOver || this.Focused )
        {
          arrowPart = ThemePart.ComboBoxArrowSH;
        }
      }
      else
      {
        comboPart = ThemePart.ComboBoxBaseDisabled;
        arrowPart = ThemePart.ComboBoxArrowDisabled;
      }

      e.SmartPaint.DrawThemePart( comboPart, comboBounds );
      e.SmartPaint.DrawThemePart( arrowPart, arrowBounds );

      // Recorded after drawing so HitTest matches exactly what was painted.
      m_comboBoxBounds = comboBounds;

      // The text area is inset by border plus margin (3 px) on each side and stops before the
      // arrow, with 1 px given back on the width.
      Rectangle textAndIconBounds = new Rectangle( comboBounds.X + ThemeComboBorders + ThemeComboTextMargin,
                                                   comboBounds.Y + ThemeComboBorders + ThemeComboTextMargin,
                                                   comboBounds.Width - 2 * ThemeComboBorders - 2 * ThemeComboTextMargin - arrowBounds.Width + 1,
                                                   comboBounds.Height - 2 * ThemeComboBorders - 2 * ThemeComboTextMargin );

      Color backColor = SystemColors.Window;
      if( !this.IsEnabled )
        backColor = SystemColors.Control;

      // The background is filled 1 px beyond the text area on every side, in the window colour or,
      // when disabled, the control colour.
      e.SmartPaint.FillRectangle( backColor, new Rectangle( textAndIconBounds.X - 1, textAndIconBounds.Y - 1, textAndIconBounds.Width + 2, textAndIconBounds.Height + 2 ) );

      // The focus highlight shows only while the list is closed; with the list open, the text is
      // drawn in the normal window text colour.
      if( ( this.Focused ) && ( !this.IsDropDownOpen ) )
      {
        e.SmartPaint.FillRectangle( SystemColors.Highlight, textAndIconBounds );
        e.SmartPaint.ForeColor = SystemColors.HighlightText;
      }
      else
      {
        e.SmartPaint.ForeColor = SystemColors.WindowText;
      }

      if( this.SelectedItem != null )
      {
        // prevent wrapping over next line if the selected item text is too long to be drawn
        e.SmartPaint.StringFormat.FormatFlags = StringFormatFlags.NoWrap;
        e.SmartPaint.DrawString( this.SelectedItem.Text, textAndIconBounds, ContentAlignment.MiddleLeft );
      }

      // Restores the painter's colour changed above so the caption is drawn in the original
      // colour.
      e.SmartPaint.ForeColor = oldTextColor;

      // The caption occupies the left part of the bounds; its width is 0 when it was dropped for
      // lack of room, so nothing visible is painted.
      Rectangle captionBounds = new Rectangle( e.Bounds.X, e.Bounds.Y, captionSize.Width, e.Bounds.Height );
      PaintCaption( captionBounds, e );
    }

    #endregion PaintWithTheme method

    #region PaintWithOfficeXPLook method

    private void PaintWithOfficeXPLook( SmartItemPaintEventArgs e )
    {
      Size captionSize = SizeNeededForCaption( e.Graphics, e.SmartPaint.Font, e.SmartPaint.StringFormat );

      // The Office XP arrow column is a fixed 11 px wide, unlike the themed look, which uses the
      // system metric.
      int dropDownArrowWidth = 11;

      // Arithmetic in this block is checked, so any integer overflow throws OverflowException
      // instead of wrapping.
      checked
      {
        int layoutSpace = e.Bounds.Width - captionSize.Width;
        // Same caption-dropping rule as the themed painter, but with a 13 px threshold.
        if( ( layoutSpace < 0 ) || ( layoutSpace <= 13 ) )
        {
          layoutSpace = e.Bounds.Width;
          captionSize.Width = 0;
        }

        int comboHeight = e.SmartPaint.GetStringHeight() + 2 * OfficeXPComboBorders + 2 * OfficeXPComboTextMargin;

        // Color.Empty here means no border; one is drawn only for the hot states or when disabled.
        Color borderColor = Color.Empty;
        Color oldTextColor = e.SmartPaint.ForeColor;

        Rectangle comboBounds = new Rectangle( e.Bounds.Right - layoutSpace,
                                               e.Bounds.Y + ( e.Bounds.Height - comboHeight ) / 2,
                                               layoutSpace, comboHeight );

        // The arrow sits inside the 2 px border on the right, top and bottom.
        Rectangle arrowBounds = new Rectangle( comboBounds.Right - dropDownArrowWidth - OfficeXPComboBorders, comboBounds.Top + OfficeXPComboBorders,
          dropDownArrowWidth, comboBounds.Height - 2 * OfficeXPComboBorders );

        Color backColor = SystemColors.Window;

        if( this.IsEnabled )
        {
          // Hover, focus or an open list gets the theme border, but only outside design mode.
          if( ( this.HasMouseOver == true || this.Focused == true || this.IsDropDownOpen == true ) && ( this.DesignMode == false ) )
          {
            borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.Borders );
          }
        }
        else
        {
          backColor = SystemColors.Control;
          borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.DisabledBorders );
        }

        // The background is filled 1 px inside the box on every side, leaving room for the border.
        e.SmartPaint.FillRectangle( backColor, new Rectangle( comboBounds.Left + 1, comboBounds.Top + 1,
          comboBounds.Width - 2, comboBounds.Height - 2 ) );

        Color arrowColor = e.SmartPaint.GetColorFromTheme( ThemeColor.DropDownButton );

        // In the hot states outside design mode, the arrow colour switches to the pressed or hover
        // colour and the arrow area grows by 1 px on each side.
        if( this.HasMouseOver || this.Focused || this.IsDropDownOpen )
        {
          if( this.DesignMode == false )
          {
            if( this.IsDropDownOpen )
            {
              arrowColor = e.SmartPaint.GetColorFromTheme( ThemeColor.DropDownButtonDown );
            }
            else
            {
              arrowColor = e.SmartPaint.GetColorFromTheme( ThemeColor.DropDownButtonOver );
            }

            arrowBounds.Inflate( OfficeXPComboBorders - 1, OfficeXPComboBorders - 1 );
          }
        }

        // The arrow background is filled only when Enabled is true; a disabled tool shows the
        // glyph alone.
        if( this.Enabled )
        {
          e.SmartPaint.FillRectangle( arrowColor, arrowBounds );
        }

        // The glyph is loaded from an embedded resource on every paint and disposed in the finally
        // block.
        Bitmap dropDownArrow = new Bitmap( typeof( ComboBoxTool ), "DropDownArrow.png" );
        try
        {
          if( dropDownArrow != null )
          {
            // Glyph colour is ControlText normally, HighlightText while the list is open, and the
            // disabled border colour when the tool is disabled.
            Color dropDownArrowColor = SystemColors.ControlText;

            if( this.IsEnabled )
            {
              if( this.IsDropDownOpen )
              {
                dropDownArrowColor = SystemColors.HighlightText;
              }
            }
            else
            {
              dropDownArrowColor = borderColor;
            }

            // A recoloured copy of the glyph is made for drawing and disposed right after use.
            Bitmap arrowBitmap = e.SmartPaint.CreateBitmapMask( dropDownArrowColor, dropDownArrow );

            try
            {
              e.SmartPaint.DrawBitmap( arrowBitmap, arrowBounds.Left + ( arrowBounds.Width - 4 ) / 2, arrowBounds.Top + ( arrowBounds.Height - 2 ) / 2 );
            }
            finally
            {
              if( arrowBitmap != null )
                arrowBitmap.Dispose();
            }
          }
        }
        finally
        {
          if( dropDownArrow != null )
            dropDownArrow.Dispose();
        }

        // Recorded for HitTest and ComboBoxBounds.
        m_comboBoxBounds = comboBounds;

        // When a border colour was chosen, the box is outlined and, if enabled, a separator is
        // drawn just left of the arrow.
        if( borderColor != Color.Empty )
        {
          e.SmartPaint.DrawRectangle( borderColor, comboBounds );

          if( this.Enabled )
            e.SmartPaint.DrawLine( borderColor, new Point( arrowBounds.Left - 1, arrowBounds.Top ), new Point( arrowBounds.Left - 1, arrowBounds.Bottom - 1 ) );
        }

        // The text area is inset by border plus margin (3 px) on each side and excludes the arrow
        // width plus 1 px.
        Rectangle textAndIconBounds = new Rectangle( comboBounds.X + OfficeXPComboBorders + OfficeXPComboTextMargin, comboBounds.Y + OfficeXPComboBorders + OfficeXPComboTextMargin,
          comboBounds.Width - 1 - 2 * OfficeXPComboBorders - 2 * OfficeXPComboTextMargin - arrowBounds.Width, comboBounds.Height - 2 * OfficeXPComboTextMargin - 2 * OfficeXPComboBorders );

        if( ( this.Focused ) && ( !this.IsDropDownOpen ) )
        {
          // The highlight is painted 1 px larger than the text area, and the area is then shrunk
          // back so the text keeps its original position.
          textAndIconBounds.Inflate( 1, 1 );

          e.SmartPaint.FillRectangle( SystemColors.Highlight, textAndIconBounds );

          textAndIconBounds.Inflate( -1, -1 );
          e.SmartPaint.ForeColor = SystemColors.HighlightText;
        }
        else
        {
          e.SmartPaint.ForeColor = SystemColors.WindowText;
        }

        if( this.SelectedItem != null )
        {
          // prevent wrapping over next line if the selected item text is too long to be drawn
          e.SmartPaint.StringFormat.FormatFlags = StringFormatFlags.NoWrap;
          e.SmartPaint.DrawString( this.SelectedItem.Text, textAndIconBounds, ContentAlignment.MiddleLeft );
        }

        e.SmartPaint.ForeColor = oldTextColor;

        Rectangle captionBounds = new Rectangle( e.Bounds.X, e.Bounds.Y, captionSize.Width, e.Bounds.Height );
        PaintCaption( captionBounds, e );
      }
    }

    #endregion PaintWithOfficeXPLook method

    #region PaintWithOffice2003Look method

    private void PaintWithOffice2003Look( SmartItemPaintEventArgs e )
    {
      Size captionSize = SizeNeededForCaption( e.Graphics, e.SmartPaint.Font, e.SmartPaint.StringFormat );

      checked
      {
        int dropDownArrowWidth = 11;

        int layoutSpace = e.Bounds.Width - captionSize.Width;
        // Same caption-dropping rule, with a 9 px threshold for this look.
        if( layoutSpace < 0 || layoutSpace <= 9 )
        {
          layoutSpace = e.Bounds.Width;
          captionSize.Width = 0;
        }

        int comboHeight = e.SmartPaint.GetStringHeight() + 2 * Office2003ComboBorders + 2 * Office2003ComboTextMargin;

        // Because the colour starts as SystemColors.Window rather than Empty, the border check
        // further down always passes and an idle box gets a window-coloured outline.
        Color borderColor = SystemColors.Window;
        Color oldTextColor = e.SmartPaint.ForeColor;

        Rectangle comboBounds = new Rectangle( e.Bounds.Right - layoutSpace,
                                               e.Bounds.Y + ( e.Bounds.Height - comboHeight ) / 2,
                                               layoutSpace, comboHeight );

        Rectangle arrowBounds = new Rectangle( comboBounds.Right - dropDownArrowWidth - Office2003ComboBorders, comboBounds.Top + Office2003ComboBorders,
          dropDownArrowWidth, comboBounds.Height - 2 * Office2003ComboBorders );

        Color backColor = SystemColors.Window;

        if( this.IsEnabled )
        {
          if( ( this.HasMouseOver == true || this.Focused == true || this.IsDropDownOpen == true ) && ( this.DesignMode == false ) )
          {
            borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.Borders );
          }
        }
        else
        {
          backColor = SystemColors.Control;
          borderColor = e.SmartPaint.GetColorFromTheme( ThemeColor.DisabledBorders );
        }

        // The background fill stops before the arrow column, which is painted separately below.
        e.SmartPaint.FillRectangle( backColor, new Rectangle( comboBounds.Left + Office2003ComboBorders, comboBounds.Top + Office2003ComboBorders,
          comboBounds.Width - 2 * Office2003ComboBorders - dropDownArrowWidth, comboBounds.Height - 2 * Office2003ComboBorders ) );

        if( this.HasMouseOver || this.Focused || this.IsDropDownOpen )
        {
          if( this.DesignMode == false )
          {
            // In the hot states outside design mode, the arrow grows by 1 px per side and is drawn
            // with the pressed theme part when the list is open, or the hover part otherwise.
            arrowBounds.Inflate( Office2003ComboBorders, Office2003ComboBorders );

            if( this.IsDropDownOpen )
            {
              e.SmartPaint.DrawThemePart( ThemePart.ComboOfficeArrowPress, arrowBounds );
            }
            else
            {
              e.SmartPaint.DrawThemePart( ThemePart.ComboOfficeArrowHover, arrowBounds );
            }
          }
        }

        Bitmap dropDownArrow = new Bitmap( typeof( ComboBoxTool ), "DropDownArrow.png" );
        try
        {
          if( dropDownArrow != null )
          {
            Color dropDownArrowColor = SystemColors.ControlText;

            // The glyph stays ControlText, even while the list is open, and takes the disabled
            // border colour only when the tool is disabled.
            if( !this.IsEnabled )
            {
              dropDownArrowColor = borderColor;
            }

            Bitmap arrowBitmap = e.SmartPaint.CreateBitmapMask( dropDownArrowColor, dropDownArrow );

            try
            {
              e.SmartPaint.DrawBitmap( arrowBitmap, arrowBounds.Left + ( arrowBounds.Width - 4 ) / 2, arrowBounds.Top + ( arrowBounds.Height - 2 ) / 2 );
            }
            finally
            {
              if( arrowBitmap != null )
                arrowBitmap.Dispose();
            }
          }
        }
        finally
        {
          if( dropDownArrow != null )
            dropDownArrow.Dispose();
        }

        // Recorded for HitTest and ComboBoxBounds.
        m_comboBoxBounds = comboBounds;

        if( borderColor != Color.Empty )
        {
          e.SmartPaint.DrawRectangle( borderColor, comboBounds );

          if( this.Enabled )
            e.SmartPaint.DrawLine( borderColor, new Point( arrowBounds.Left - 1, arrowBounds.Top ), new Point( arrowBounds.Left - 1, arrowBounds.Bottom - 1 ) );
        }

        // The text area is inset by border plus margin on each side and excludes the arrow width
        // plus 1 px.
        Rectangle textAndIconBounds = new Rectangle( comboBounds.X + Office2003ComboBorders + Office2003ComboTextMargin, comboBounds.Y + Office2003ComboBorders + Office2003ComboTextMargin,
          comboBounds.Width - 1 - 2 * Office2003ComboBorders - 2 * Office2003ComboTextMargin - arrowBounds.Width, comboBounds.Height - (Office2003ComboBorders*2 + 2 * Office2003ComboTextMargin) );

        // Same focus highlight as the Office XP look: drawn 1 px larger, then shrunk back before
        // the text is placed.
        if( ( this.Focused ) && ( !this.IsDropDownOpen ) )
        {
          textAndIconBounds.Inflate( 1, 1 );

          e.SmartPaint.FillRectangle( SystemColors.Highlight, textAndIconBounds );

          textAndIconBounds.Inflate( -1, -1 );
          e.SmartPaint.ForeColor = SystemColors.HighlightText;
        }
        else
        {
          e.SmartPaint.ForeColor = SystemColors.WindowText;
        }

        if( this.SelectedItem != null )
        {
          // prevent wrapping over next line if the selected item text is too long to be drawn
          e.SmartPaint.StringFormat.FormatFlags = StringFormatFlags.NoWrap;
          e.SmartPaint.DrawString( this.SelectedItem.Text, textAndIconBounds, ContentAlignment.MiddleLeft );
        }

        e.SmartPaint.ForeColor = oldTextColor;

        Rectangle captionBounds = new Rectangle( e.Bounds.X, e.Bounds.Y, captionSize.Width, e.Bounds.Height );
        PaintCaption( captionBounds, e );
      }
    }

    #endregion PaintWithOffice2003Look method

    #region PaintWithWindowsClassicLook method

    private void PaintWithWindowsClassicLook( SmartItemPaintEventArgs e )
    {
      int layoutSpace;

      Size captionSize = SizeNeededForCaption( e.Graphics, e.SmartPaint.Font, e.SmartPaint.StringFormat );
      checked
      {
        layoutSpace = e.Bounds.Width - captionSize.Width;
        // Same caption-dropping rule, with a 22 px threshold. Unlike the other looks, the box here
        // spans the full bounds height and starts right after the caption instead of being
        // anchored to the right edge.
        if( ( layoutSpace < 0 ) || ( layoutSpace <= 22 ) )
        {
          layoutSpace = e.Bounds.Width;
          captionSize.Width = 0;
        }

        // Calculate rectangle for the combo box.
        Rectangle comboBounds = new Rectangle( e.Bounds.Left + captionSize.Width, e.Bounds.Top, layoutSpace, e.Bounds.Height );
        // Calculate rectangle for the drop-down arrow.
        Rectangle arrowBounds = new Rectangle( comboBounds.Right - 16 - 2, comboBounds.Top + 2, 16, comboBounds.Height - 4 );
        // Calculate rectanle for the text and icon.
        Rectangle textAndIconBounds = new Rectangle( comboBounds.Left + 2 + 1, comboBounds.Top + 2 + 1,
          comboBounds.Width - arrowBounds.Width - 4 - 2, comboBounds.Height - 4 - 2 );

        // Paint the background.
        e.SmartPaint.FillRectangle( this.IsEnabled ? SystemColors.Window : SystemColors.Control, comboBounds );
        // Paint the outer border.
        e.SmartPaint.DrawBorder( SystemColors.ControlDark, SystemColors.ControlLightLight, comboBounds );
        // Paint the inner border.
        comboBounds.Inflate( -1, -1 );
        // The two nested DrawBorder calls, 1 px apart, give the sunken double edge; the rectangle
        // is restored afterwards because it is reused for HitTest.
        e.SmartPaint.DrawBorder( SystemColors.ControlDarkDark, SystemColors.ControlLight, comboBounds );
        // Paint the drop-down arrow border.
        comboBounds.Inflate( 1, 1 );
        // The arrow button gets its own double border with the colours reversed relative to the
        // box, then its rectangle is restored to full size.
        e.SmartPaint.FillRectangle( SystemColors.Control, arrowBounds );
        e.SmartPaint.DrawBorder( SystemColors.ControlLightLight, SystemColors.ControlDark, arrowBounds );
        arrowBounds.Inflate( -1, -1 );
        e.SmartPaint.DrawBorder( SystemColors.ControlLight, SystemColors.ControlDarkDark, arrowBounds );
        arrowBounds.Inflate( 1, 1 );
        // Paint the drop-down arrow.
        try
        {
          // Any exception from loading or drawing the glyph is swallowed by the surrounding catch,
          // so the text and caption still paint. In this look the glyph is centred using its own
          // bitmap size.
          Bitmap dropDownArrow = new Bitmap( typeof( ComboBoxTool ), "DropDownArrow.png" );
          try
          {
            e.SmartPaint.DrawBitmap( dropDownArrow, arrowBounds.Left + ( arrowBounds.Width - dropDownArrow.Width ) / 2, arrowBounds.Top + ( arrowBounds.Height - dropDownArrow.Height ) / 2 );
          }
          finally
          {
            if( dropDownArrow != null )
              dropDownArrow.Dispose();
          }
        }
        catch
        {
        }

        // Paint the text and icon.
        Color textColor = SystemColors.WindowText;
        // This look tests IsSelected rather than Focused when choosing the highlight, and it
        // likewise skips the highlight while the list is open.
        if( this.IsSelected && !this.IsDropDownOpen )
        {
          // If the Combo box gets the focus, use the
          // appropriate system colors. (i.e. like if a
          // keyboard pressed the Alt+DownArrow key)

          e.SmartPaint.FillRectangle( SystemColors.Highlight, textAndIconBounds );
          textColor = SystemColors.HighlightText;
        }

        // Draw the selected item (text and icon).
        if( this.SelectedItem != null )
        {
          // The painter's colour is changed only around the text draw and restored right after.
          Color oldTextColor = e.SmartPaint.ForeColor;
          e.SmartPaint.ForeColor = textColor;

          // prevent wrapping over next line if the selected item text is too long to be drawn
          e.SmartPaint.StringFormat.FormatFlags = StringFormatFlags.NoWrap;
          e.SmartPaint.DrawString( this.SelectedItem.Text, textAndIconBounds, ContentAlignment.MiddleLeft );

          e.SmartPaint.ForeColor = oldTextColor;
        }

        // Recorded after the inflate/deflate pairs, so it equals the full box rectangle used for
        // drawing.
        m_comboBoxBounds = comboBounds;

        // Paint the caption.
        PaintCaption( new Rectangle( e.Bounds.Left, e.Bounds.Top, captionSize.Width, e.Bounds.Height ), e );
      }
    }

    #endregion PaintWithWindowsClassicLook method

    #endregion RENDERING
  }
}
