using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Utils.Drawing;

namespace Xceed.UI
{
  /// <summary>
  /// The part of Theme the controls call: each Paint/Calculate method takes a UIState (flags) and
  /// maps it onto the state the Select methods of the other part choose a paintable from.
  /// </summary>
  public abstract partial class Theme
  {
    #region static members

    /// <summary>
    /// The shared Windows Classic theme.
    /// </summary>
    public static Theme WindowsClassic
    {
      get
      {
        return ThemeCache.WindowsClassic;
      }
    }

    #endregion

    #region object overrides

    /// <summary>
    /// Two themes are equal when they are of the same type and have the same name.
    /// </summary>
    public override bool Equals( object obj )
    {
      Theme theme = obj as Theme;

      if( theme == null )
        return false;

      // A theme of a different subclass is not equal even when it has the same name.
      return ( theme.GetType() == this.GetType() ) && ( theme.Name == this.Name );
    }

    public override int GetHashCode()
    {
      // Equal themes share a Name, so hashing the name alone agrees with Equals. A null Name
      // hashes to 0.
      string name = this.Name;

      return ( name == null ) ? 0 : name.GetHashCode();
    }

    public override string ToString()
    {
      return this.Name;
    }

    #endregion

    /// <summary>
    /// Drops the paintables built so far, so that they are built again from the current system
    /// colors and settings; listeners of ThemeChanged are told.
    /// </summary>
    public virtual void AdjustToSystemColors()
    {
      // Reset comes first so that listeners repainting on ThemeChanged get paintables built
      // afresh.
      this.Reset();
      this.OnThemeChanged( EventArgs.Empty );
    }

    /// <summary>
    /// True when the theme draws through the operating system's visual styles on Vista and later;
    /// the themes of this assembly draw their own parts.
    /// </summary>
    public virtual bool GetIsThemeVisualRenderOnVista()
    {
      return false;
    }

    #region state mapping

    /// <summary>
    /// Disabled wins over Down, and Down over Hot. A disabled button under the mouse maps to
    /// Disabled.
    /// </summary>
    internal static ButtonsState GetButtonsState( ButtonUIState state )
    {
      if( state.IsDisabled )
        return ButtonsState.Disabled;

      if( state.IsDown )
        return ButtonsState.Down;

      if( state.IsHot )
        return ButtonsState.Over;

      return ButtonsState.Idle;
    }

    /// <summary>
    /// Checked wins over Mixed, and each branch keeps the Disabled, Down, Hot order of
    /// GetButtonsState. A box flagged both checked and mixed maps to a Checked state.
    /// </summary>
    internal static CheckBoxState GetCheckBoxState( CheckBoxUIState state )
    {
      if( state.IsChecked )
      {
        if( state.IsDisabled )
          return CheckBoxState.CheckedDisabled;
        if( state.IsDown )
          return CheckBoxState.CheckedDown;
        if( state.IsHot )
          return CheckBoxState.CheckedOver;
        return CheckBoxState.Checked;
      }

      if( state.IsMixed )
      {
        if( state.IsDisabled )
          return CheckBoxState.MixedDisabled;
        if( state.IsDown )
          return CheckBoxState.MixedDown;
        if( state.IsHot )
          return CheckBoxState.MixedOver;
        return CheckBoxState.Mixed;
      }

      if( state.IsDisabled )
        return CheckBoxState.Disabled;
      if( state.IsDown )
        return CheckBoxState.Down;
      if( state.IsHot )
        return CheckBoxState.Over;
      return CheckBoxState.Idle;
    }

    /// <summary>
    /// Flat wins over Popup when both flags are set.
    /// </summary>
    internal static FlatStyle GetFlatStyle( CheckBoxUIState state )
    {
      if( state.IsFlat )
        return FlatStyle.Flat;

      if( state.IsPopup )
        return FlatStyle.Popup;

      return FlatStyle.Standard;
    }

    /// <summary>
    /// Disabled wins; then a pressed part, then a hot part, in the order of the parts.
    /// </summary>
    internal static ScrollBarState GetScrollBarState( ScrollBarUIState state )
    {
      // Example: a pressed thumb while the next button is hot gives ThumbDown, since every pressed
      // part is tested before any hot part.
      if( state.IsDisabled )
        return ScrollBarState.Disabled;

      if( state.IsPreviousButtonDown )
        return ScrollBarState.PreviousButtonDown;
      if( state.IsPreviousShaftDown )
        return ScrollBarState.PreviousShaftDown;
      if( state.IsThumbDown )
        return ScrollBarState.ThumbDown;
      if( state.IsNextShaftDown )
        return ScrollBarState.NextShaftDown;
      if( state.IsNextButtonDown )
        return ScrollBarState.NextButtonDown;

      if( state.IsPreviousButtonHot )
        return ScrollBarState.PreviousButtonOver;
      if( state.IsPreviousShaftHot )
        return ScrollBarState.PreviousShaftOver;
      if( state.IsThumbHot )
        return ScrollBarState.ThumbOver;
      if( state.IsNextShaftHot )
        return ScrollBarState.NextShaftOver;
      if( state.IsNextButtonHot )
        return ScrollBarState.NextButtonOver;

      return ScrollBarState.Idle;
    }

    internal static ComboBoxButtonState GetComboBoxButtonState( ButtonUIState state )
    {
      // The cast goes by number, so ComboBoxButtonState must list its values in the same order as
      // ButtonsState. Reordering either enum remaps the states.
      return ( ComboBoxButtonState )( int )Theme.GetButtonsState( state );
    }

    #endregion

    #region button

    public virtual void PaintButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintButton( graphics, rectangle, Theme.GetButtonsState( state ), foreColor, backColor, opacity );
    }

    public virtual void PaintButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, double opacity )
    {
      this.PaintButton( graphics, rectangle, Theme.GetButtonsState( state ), opacity );
    }

    #endregion

    #region check box

    /// <summary>
    /// The box goes where the alignment says (mirrored right to left); the text gets the rest of
    /// the rectangle beside the box.
    /// </summary>
    public virtual void CalculateCheckBoxRectangles( Rectangle rectangle, CheckBoxUIState state, ContentAlignment alignment, bool rightToLeft, ref Rectangle checkBoxRectangle, ref Rectangle textRectangle )
    {
      Rectangle box;

      this.CalculateCheckBoxRectangles( rectangle, Theme.GetCheckBoxState( state ), Theme.GetFlatStyle( state ), alignment,
        rightToLeft ? RightToLeft.Yes : RightToLeft.No, out box );

      checkBoxRectangle = box;
      textRectangle = rectangle;

      // The box is taken to lie on the side with less free space. Example: with a rectangle from 0
      // to 100 and a box from 85 to 98, 85 pixels are free on the left against 2 on the right, so
      // the text gets X 0 and width 84. A box at 2 to 15 gives text X 16 and width 84. Equal gaps
      // put the text on the right.
      if( box.Left - rectangle.Left > rectangle.Right - box.Right )
      {
        // The box is on the right: the text goes to its left.
        textRectangle.Width = Math.Max( 0, box.Left - rectangle.Left - 1 );
      }
      else
      {
        // A 1-pixel gap separates box and text on either side. Math.Max keeps the width at 0 when
        // the box fills the rectangle.
        textRectangle.X = box.Right + 1;
        textRectangle.Width = Math.Max( 0, rectangle.Right - textRectangle.X );
      }
    }

    public virtual void PaintCheckBox( Graphics graphics, Rectangle rectangle, CheckBoxUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintCheckBox( graphics, rectangle, Theme.GetCheckBoxState( state ), Theme.GetFlatStyle( state ), foreColor, backColor, opacity );
    }

    public virtual void PaintCheckBox( Graphics graphics, Rectangle rectangle, CheckBoxUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      IPaintable checkBoxPaintable;
      this.SelectCheckBoxPaintables( Theme.GetCheckBoxState( state ), Theme.GetFlatStyle( state ), out checkBoxPaintable );
      // The paintable's enabled argument is the negation of IsDisabled.
      checkBoxPaintable.Paint( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, !state.IsDisabled, opacity );
    }

    #endregion

    #region combo box button

    public virtual void PaintComboBoxButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintComboBoxButton( graphics, rectangle, Theme.GetComboBoxButtonState( state ), foreColor, backColor, opacity );
    }

    public virtual void PaintComboBoxButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      IPaintable buttonPaintable;
      this.SelectComboBoxButtonPaintables( Theme.GetComboBoxButtonState( state ), out buttonPaintable );
      buttonPaintable.Paint( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, !state.IsDisabled, opacity );
    }

    public virtual void CalculateComboBoxRectangles( Rectangle rectangle, bool rightToLeft, out Rectangle textRectangle, out Rectangle buttonRectangle )
    {
      this.CalculateComboBoxRectangles( rectangle, rightToLeft ? RightToLeft.Yes : RightToLeft.No, out textRectangle, out buttonRectangle );
    }

    #endregion

    #region scroll bars

    public virtual void CalculateHorizontalScrollBarRectangles( Rectangle rectangle, ScrollBarUIState state, bool rightToLeft, int minimum, int maximum, int position, int largeChange,
      ref Rectangle previousButtonRectangle, ref Rectangle previousShaftRectangle, ref Rectangle thumbRectangle, ref Rectangle nextShaftRectangle, ref Rectangle nextButtonRectangle )
    {
      // The ref rectangles are passed on as out, so their incoming values are never read.
      this.CalculateHorizontalScrollBarRectangles( rectangle, Theme.GetScrollBarState( state ), rightToLeft ? RightToLeft.Yes : RightToLeft.No, minimum, maximum, position, largeChange,
        out previousButtonRectangle, out previousShaftRectangle, out thumbRectangle, out nextShaftRectangle, out nextButtonRectangle );
    }

    public virtual void CalculateVerticalScrollBarRectangles( Rectangle rectangle, ScrollBarUIState state, int minimum, int maximum, int position, int largeChange,
      ref Rectangle previousButtonRectangle, ref Rectangle previousShaftRectangle, ref Rectangle thumbRectangle, ref Rectangle nextShaftRectangle, ref Rectangle nextButtonRectangle )
    {
      // Vertical bars never mirror, because RightToLeft.No is always passed.
      this.CalculateVerticalScrollBarRectangles( rectangle, Theme.GetScrollBarState( state ), RightToLeft.No, minimum, maximum, position, largeChange,
        out previousButtonRectangle, out previousShaftRectangle, out thumbRectangle, out nextShaftRectangle, out nextButtonRectangle );
    }

    /// <summary>
    /// Lays the parts out for a thumb dragged to position and gives the value that position means.
    /// </summary>
    public virtual void CalculateHorizontalScrollBarRectangles( Rectangle rectangle, ScrollBarUIState state, int minimum, int maximum, int position, int largeChange, bool rightToLeft,
      ref int newValue, ref Rectangle previousButtonRectangle, ref Rectangle previousShaftRectangle, ref Rectangle thumbRectangle, ref Rectangle nextShaftRectangle, ref Rectangle nextButtonRectangle )
    {
      // newValue is overwritten with the value the thumb position stands for. Its incoming value
      // is not read.
      newValue = this.CalculateHorizontalScrollBarRectanglesFromThumbPosition( rectangle, Theme.GetScrollBarState( state ), minimum, maximum, position, largeChange,
        out previousButtonRectangle, out previousShaftRectangle, out thumbRectangle, out nextShaftRectangle, out nextButtonRectangle );
    }

    public virtual void CalculateVerticalScrollBarRectangles( Rectangle rectangle, ScrollBarUIState state, int minimum, int maximum, int position, int largeChange,
      ref int newValue, ref Rectangle previousButtonRectangle, ref Rectangle previousShaftRectangle, ref Rectangle thumbRectangle, ref Rectangle nextShaftRectangle, ref Rectangle nextButtonRectangle )
    {
      newValue = this.CalculateVerticalScrollBarRectanglesFromThumbPosition( rectangle, Theme.GetScrollBarState( state ), minimum, maximum, position, largeChange,
        out previousButtonRectangle, out previousShaftRectangle, out thumbRectangle, out nextShaftRectangle, out nextButtonRectangle );
    }

    public virtual void PaintHorizontalScrollBar( Graphics graphics, Rectangle rectangle, ScrollBarUIState state, Color foreColor, Color backColor, double opacity,
      Rectangle previousButtonRectangle, Rectangle previousShaftRectangle, Rectangle thumbRectangle, Rectangle nextShaftRectangle, Rectangle nextButtonRectangle )
    {
      this.PaintHorizontalScrollBar( graphics, rectangle, Theme.GetScrollBarState( state ), foreColor, backColor, opacity,
        previousButtonRectangle, previousShaftRectangle, thumbRectangle, nextShaftRectangle, nextButtonRectangle );
    }

    public virtual void PaintHorizontalScrollBar( Graphics graphics, Rectangle rectangle, ScrollBarUIState state, double opacity,
      Rectangle previousButtonRectangle, Rectangle previousShaftRectangle, Rectangle thumbRectangle, Rectangle nextShaftRectangle, Rectangle nextButtonRectangle )
    {
      this.PaintHorizontalScrollBar( graphics, rectangle, Theme.GetScrollBarState( state ), opacity,
        previousButtonRectangle, previousShaftRectangle, thumbRectangle, nextShaftRectangle, nextButtonRectangle );
    }

    public virtual void PaintVerticalScrollBar( Graphics graphics, Rectangle rectangle, ScrollBarUIState state, Color foreColor, Color backColor, double opacity,
      Rectangle previousButtonRectangle, Rectangle previousShaftRectangle, Rectangle thumbRectangle, Rectangle nextShaftRectangle, Rectangle nextButtonRectangle )
    {
      this.PaintVerticalScrollBar( graphics, rectangle, Theme.GetScrollBarState( state ), foreColor, backColor, opacity,
        previousButtonRectangle, previousShaftRectangle, thumbRectangle, nextShaftRectangle, nextButtonRectangle );
    }

    public virtual void PaintVerticalScrollBar( Graphics graphics, Rectangle rectangle, ScrollBarUIState state, double opacity,
      Rectangle previousButtonRectangle, Rectangle previousShaftRectangle, Rectangle thumbRectangle, Rectangle nextShaftRectangle, Rectangle nextButtonRectangle )
    {
      this.PaintVerticalScrollBar( graphics, rectangle, Theme.GetScrollBarState( state ), opacity,
        previousButtonRectangle, previousShaftRectangle, thumbRectangle, nextShaftRectangle, nextButtonRectangle );
    }

    #endregion

    #region tree and text box

    public virtual void PaintTree( Graphics graphics, Rectangle rectangle, TreeUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintTree( graphics, rectangle, state.IsExpanded ? TreeState.Expanded : TreeState.Collapsed, foreColor, backColor, opacity );
    }

    public virtual void PaintTextBoxBorders( Graphics graphics, Rectangle rectangle, TextBoxUIState state, Color foreColor, Color backColor, double opacity )
    {
      // The state is not passed on, so the text box border looks the same in every state.
      this.PaintTextBoxBorder( graphics, rectangle, foreColor, backColor, opacity );
    }

    public virtual void PaintTextBoxBorders( Graphics graphics, Rectangle rectangle, TextBoxUIState state, double opacity )
    {
      this.PaintTextBoxBorder( graphics, rectangle, opacity );
    }

    #endregion

    #region combo box, group and tree

    internal static ComboBoxState GetComboBoxState( ButtonUIState state )
    {
      // This uses the same numeric mapping as GetComboBoxButtonState, so ComboBoxState must also
      // follow the order of ButtonsState.
      return ( ComboBoxState )( int )Theme.GetButtonsState( state );
    }

    public virtual void PaintComboBox( Graphics graphics, Rectangle rectangle, ButtonUIState state, double opacity, Rectangle textClientRectangle, Rectangle buttonRectangle )
    {
      this.PaintComboBox( graphics, rectangle, Theme.GetComboBoxState( state ), opacity, textClientRectangle, buttonRectangle );
    }

    public virtual void PaintComboBox( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity, Rectangle textClientRectangle, Rectangle buttonRectangle )
    {
      this.PaintComboBox( graphics, rectangle, Theme.GetComboBoxState( state ), foreColor, backColor, opacity, textClientRectangle, buttonRectangle );
    }

    public virtual void PaintComboBoxButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintComboBoxButton( graphics, rectangle, Theme.GetComboBoxButtonState( state ), foreColor, backColor, opacity );
    }

    public virtual void PaintGroup( Graphics graphics, Rectangle rectangle, GroupUIState state, double opacity )
    {
      this.PaintGroup( graphics, rectangle, state.IsExpanded ? GroupState.Expanded : GroupState.Collapsed, opacity );
    }

    public virtual void PaintGroup( Graphics graphics, Rectangle rectangle, GroupUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintGroup( graphics, rectangle, state.IsExpanded ? GroupState.Expanded : GroupState.Collapsed, foreColor, backColor, opacity );
    }

    public virtual void PaintTree( Graphics graphics, Rectangle rectangle, TreeUIState state, double opacity )
    {
      this.PaintTree( graphics, rectangle, state.IsExpanded ? TreeState.Expanded : TreeState.Collapsed, opacity );
    }

    #endregion

    #region column and row headers

    internal static SortedColumnHeaderState GetSortedColumnHeaderState( ColumnHeaderUIState state )
    {
      SortedColumnHeaderState sortedState = new SortedColumnHeaderState();

      // Down wins over Hot. Alignment, Sorting and Position keep the defaults of a new
      // SortedColumnHeaderState when none of their flags is set.
      if( state.IsDown )
        sortedState.UI = SortedColumnHeaderState.SubStateUI.Down;
      else if( state.IsHot )
        sortedState.UI = SortedColumnHeaderState.SubStateUI.Over;
      else
        sortedState.UI = SortedColumnHeaderState.SubStateUI.Idle;

      if( state.IsTextLeft )
        sortedState.Alignment = SortedColumnHeaderState.SubStateTextAlignment.Left;
      else if( state.IsTextRight )
        sortedState.Alignment = SortedColumnHeaderState.SubStateTextAlignment.Right;

      if( state.IsSortAscending )
        sortedState.Sorting = SortedColumnHeaderState.SubStateSorting.Ascending;
      else if( state.IsSortDescending )
        sortedState.Sorting = SortedColumnHeaderState.SubStateSorting.Descending;

      // Alone is tested first, so a header flagged both alone and first maps to Alone.
      if( state.IsAlone )
        sortedState.Position = SortedColumnHeaderState.SubStatePosition.Alone;
      else if( state.IsFirst )
        sortedState.Position = SortedColumnHeaderState.SubStatePosition.First;
      else if( state.IsLast )
        sortedState.Position = SortedColumnHeaderState.SubStatePosition.Last;

      return sortedState;
    }

    public virtual void CalculateColumnHeaderRectangles( Rectangle rectangle, ColumnHeaderUIState state, bool rightToLeft, int sortingGlyphSize, out Rectangle textClientRectangle, out Rectangle glyphRectangle )
    {
      this.CalculateColumnHeaderRectangles( rectangle, Theme.GetSortedColumnHeaderState( state ), rightToLeft ? RightToLeft.Yes : RightToLeft.No, sortingGlyphSize, out textClientRectangle, out glyphRectangle );
    }

    public virtual void PaintColumnHeader( Graphics graphics, Rectangle rectangle, ColumnHeaderUIState state, Color foreColor, Color backColor, double opacity, Rectangle textClientRectangle, Rectangle glyphRectangle )
    {
      this.PaintColumnHeader( graphics, rectangle, Theme.GetSortedColumnHeaderState( state ), foreColor, backColor, opacity, textClientRectangle, glyphRectangle );
    }

    public virtual void PaintColumnHeader( Graphics graphics, Rectangle rectangle, ColumnHeaderUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity, Rectangle textClientRectangle, Rectangle glyphRectangle )
    {
      this.PaintColumnHeader( graphics, rectangle, Theme.GetSortedColumnHeaderState( state ), foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity, textClientRectangle, glyphRectangle );
    }

    /// <summary>
    /// The background is the same in every state.
    /// </summary>
    public virtual void PaintColumnHeaderBackground( Graphics graphics, Rectangle rectangle, ColumnHeaderUIState state, Color foreColor, Color backColor, Image backgroundImage, ContentAlignment backgroundImageAlignment, ImageStyle backgroundImageStyle, double opacity )
    {
      this.PaintColumnHeaderBackground( graphics, rectangle, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
    }

    /// <summary>
    /// The pane behind the row headers is filled with the back color.
    /// </summary>
    public static void PaintRowHeaderPane( Graphics graphics, Rectangle rectangle, Color foreColor, Color backColor, double opacity )
    {
      // foreColor is not used.
      DrawTool.DrawSolidColor( graphics, rectangle, backColor, opacity );
    }

    #endregion

    #region caption, tool bar and spin buttons

    /// <summary>
    /// The face of every kind of button (caption, spin, chevron) is the theme's button face in the
    /// state given.
    /// </summary>
    private void PaintButtonFace( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      IPaintable buttonPaintable;
      // The paintable's enabled argument is !IsDisabled, the same rule as in PaintCheckBox.
      this.SelectButtonPaintables( Theme.GetButtonsState( state ), out buttonPaintable );
      buttonPaintable.Paint( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, !state.IsDisabled, opacity );
    }

    public virtual void PaintCaptionButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    /// <summary>
    /// Tool bar buttons are flat: the face shows only while hot or pressed.
    /// </summary>
    public virtual void PaintToolBarButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      // A disabled button paints nothing, even when it is hot or pressed.
      if( ( state.IsHot || state.IsDown ) && !state.IsDisabled )
        this.PaintButton( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintHorizontalChevronButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      this.PaintButton( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintCloseButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      // The face is drawn first and the glyph second, so the glyph lies on top.
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      this.PaintCloseGlyph( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintCloseButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    public virtual void PaintHelpButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      this.PaintHelpGlyph( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintHelpButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    public virtual void PaintMinimizeButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      // Minimize, maximize and restore glyphs go straight to the static PaintGlyph. No virtual
      // glyph method exists for them, so a subclass changes them only by overriding the whole
      // button method.
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.Minimize, state, foreColor, opacity );
    }

    public virtual void PaintMaximizeButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.Maximize, state, foreColor, opacity );
    }

    public virtual void PaintRestoreButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.Restore, state, foreColor, opacity );
    }

    public virtual void PaintSpinUpButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      this.PaintSpinUpGlyph( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintSpinDownButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      this.PaintSpinDownGlyph( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintSpinLeftButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      this.PaintSpinLeftGlyph( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintSpinRightButton( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
      this.PaintSpinRightGlyph( graphics, rectangle, state, foreColor, backColor, opacity );
    }

    public virtual void PaintSpinUpButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    public virtual void PaintSpinDownButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    public virtual void PaintSpinLeftButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    public virtual void PaintSpinRightButtonBackground( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, double opacity )
    {
      this.PaintButtonFace( graphics, rectangle, state, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, opacity );
    }

    #endregion

    #region glyphs

    public virtual void PaintHorizontalChevronGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.HorizontalChevron, state, foreColor, opacity );
    }

    public virtual void PaintVerticalChevronGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.VerticalChevron, state, foreColor, opacity );
    }

    public virtual void PaintCloseGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.Close, state, foreColor, opacity );
    }

    public virtual void PaintHelpGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.Help, state, foreColor, opacity );
    }

    public virtual void PaintScrollUpGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.ScrollUp, state, foreColor, opacity );
    }

    public virtual void PaintScrollDownGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.ScrollDown, state, foreColor, opacity );
    }

    public virtual void PaintScrollLeftGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.ScrollLeft, state, foreColor, opacity );
    }

    public virtual void PaintScrollRightGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.ScrollRight, state, foreColor, opacity );
    }

    public virtual void PaintSpinUpGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.SpinUp, state, foreColor, opacity );
    }

    public virtual void PaintSpinDownGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.SpinDown, state, foreColor, opacity );
    }

    public virtual void PaintSpinLeftGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.SpinLeft, state, foreColor, opacity );
    }

    public virtual void PaintSpinRightGlyph( Graphics graphics, Rectangle rectangle, ButtonUIState state, Color foreColor, Color backColor, double opacity )
    {
      Theme.PaintGlyph( graphics, rectangle, GlyphKind.SpinRight, state, foreColor, opacity );
    }

    private enum GlyphKind
    {
      ScrollUp,
      ScrollDown,
      ScrollLeft,
      ScrollRight,
      SpinUp,
      SpinDown,
      SpinLeft,
      SpinRight,
      Close,
      Help,
      Minimize,
      Maximize,
      Restore,
      HorizontalChevron,
      VerticalChevron,
    }

    /// <summary>
    /// Draws a glyph centred in the rectangle in the fore color (GrayText when disabled); a
    /// pressed button moves it one pixel down and right.
    /// </summary>
    private static void PaintGlyph( Graphics graphics, Rectangle rectangle, GlyphKind kind, ButtonUIState state, Color foreColor, double opacity )
    {
      // An empty or inverted rectangle draws nothing. This also keeps size above zero below.
      if( ( rectangle.Width <= 0 ) || ( rectangle.Height <= 0 ) )
        return;

      Color color = state.IsDisabled ? SystemColors.GrayText : foreColor;
      // Opacity scales the alpha: alpha 255 at 0.5 gives 127, because the cast truncates. Opacity
      // must stay within 0 to 1, since FromArgb rejects an alpha above 255 or below 0.
      color = Color.FromArgb( ( int )( color.A * opacity ), color );

      // Example: a 16 x 12 rectangle at (0, 0) gives size 12 and center (8, 6). Half is then 3 for
      // a scroll arrow and 2 for a spin arrow, and the pen is 1 pixel wide.
      int size = Math.Min( rectangle.Width, rectangle.Height );
      Point center = new Point( rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2 );

      if( state.IsDown )
        center.Offset( 1, 1 );

      bool spin = ( kind == GlyphKind.SpinUp ) || ( kind == GlyphKind.SpinDown ) || ( kind == GlyphKind.SpinLeft ) || ( kind == GlyphKind.SpinRight );
      // Arrows: half the side for a scroll arrow, a third for the smaller spin arrow.
      int half = Math.Max( 1, spin ? size / 6 : size / 4 );

      using( SolidBrush brush = new SolidBrush( color ) )
      using( Pen pen = new Pen( color, Math.Max( 1, size / 8 ) ) )
      {
        switch( kind )
        {
          case GlyphKind.ScrollUp:
          case GlyphKind.SpinUp:
            // With half 4, the base lies 2 pixels below the center and the apex 3 pixels above it.
            graphics.FillPolygon( brush, new Point[] { new Point( center.X - half, center.Y + half / 2 ), new Point( center.X + half, center.Y + half / 2 ), new Point( center.X, center.Y - half / 2 - 1 ) } );
            break;
          case GlyphKind.ScrollDown:
          case GlyphKind.SpinDown:
            graphics.FillPolygon( brush, new Point[] { new Point( center.X - half, center.Y - half / 2 ), new Point( center.X + half, center.Y - half / 2 ), new Point( center.X, center.Y + half / 2 + 1 ) } );
            break;
          case GlyphKind.ScrollLeft:
          case GlyphKind.SpinLeft:
            graphics.FillPolygon( brush, new Point[] { new Point( center.X + half / 2, center.Y - half ), new Point( center.X + half / 2, center.Y + half ), new Point( center.X - half / 2 - 1, center.Y ) } );
            break;
          case GlyphKind.ScrollRight:
          case GlyphKind.SpinRight:
            graphics.FillPolygon( brush, new Point[] { new Point( center.X - half / 2, center.Y - half ), new Point( center.X - half / 2, center.Y + half ), new Point( center.X + half / 2 + 1, center.Y ) } );
            break;
          case GlyphKind.Close:
            graphics.DrawLine( pen, center.X - half, center.Y - half, center.X + half, center.Y + half );
            graphics.DrawLine( pen, center.X - half, center.Y + half, center.X + half, center.Y - half );
            break;
          case GlyphKind.Help:
            // The font is half the side high in pixels and is centred in a size x size square
            // around center.
            using( Font font = new Font( FontFamily.GenericSansSerif, Math.Max( 1, size / 2 ), FontStyle.Bold, GraphicsUnit.Pixel ) )
            using( StringFormat format = new StringFormat() )
            {
              format.Alignment = StringAlignment.Center;
              format.LineAlignment = StringAlignment.Center;
              graphics.DrawString( "?", font, brush, new RectangleF( center.X - size / 2, center.Y - size / 2, size, size ), format );
            }
            break;
          case GlyphKind.Minimize:
            // This draws a bar 2 * half wide near the bottom of the glyph box, at least 2 pixels
            // thick.
            graphics.FillRectangle( brush, center.X - half, center.Y + half - 1, 2 * half, Math.Max( 2, size / 8 ) );
            break;
          case GlyphKind.Maximize:
            graphics.DrawRectangle( pen, center.X - half, center.Y - half, 2 * half, 2 * half );
            // The filled strip thickens the top edge of the maximize box.
            graphics.FillRectangle( brush, center.X - half, center.Y - half, 2 * half, Math.Max( 2, size / 8 ) );
            break;
          case GlyphKind.Restore:
            // Two squares of side 2 * half - 2 are offset by 2 pixels: the first up and to the
            // right, the second down and to the left.
            graphics.DrawRectangle( pen, center.X - half + 2, center.Y - half, 2 * half - 2, 2 * half - 2 );
            graphics.DrawRectangle( pen, center.X - half, center.Y - half + 2, 2 * half - 2, 2 * half - 2 );
            break;
          case GlyphKind.HorizontalChevron:
            // There are two chevrons, the second half to the right of the first. With half 4 they
            // start at center.X - 4 and center.X.
            for( int i = 0; i < 2; i++ )
            {
              int x = center.X - half + i * half;
              graphics.DrawLines( pen, new Point[] { new Point( x, center.Y - half / 2 ), new Point( x + half / 2, center.Y ), new Point( x, center.Y + half / 2 ) } );
            }
            break;
          case GlyphKind.VerticalChevron:
            for( int i = 0; i < 2; i++ )
            {
              // These are stacked downward in the same way, half apart.
              int y = center.Y - half + i * half;
              graphics.DrawLines( pen, new Point[] { new Point( center.X - half / 2, y ), new Point( center.X, y + half / 2 ), new Point( center.X + half / 2, y ) } );
            }
            break;
        }
      }
    }

    #endregion
  }
}
