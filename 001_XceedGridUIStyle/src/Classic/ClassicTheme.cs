/*
 * Supplies the classic Windows look by filling each control's state container with paintable
 * objects, and by choosing paintables and layout at paint time. Each Init overload receives a
 * states object for one kind of element and assigns one new paintable per visual state, taken from
 * a nested class of the matching Classic painter type. Several overloads assign nothing and leave
 * their container as it was. SelectColumnHeaderPaintables reads back the theme's column header
 * border and sorting glyph sets, so those sets must be initialised before it runs.
 * CalculateComboBoxRectangles is pure geometry based on the system scroll bar width.
 */
#region Using directives

using System.Drawing;
using System.Windows.Forms;

#endregion Using directives

namespace Xceed.UI.Classic
{
  /// <summary>
  /// Holds no fields of its own; every paintable it hands out is created inside one of the Init
  /// overloads.
  /// </summary>
  public class ClassicTheme : Theme
  {
    #region CONSTRUCTORS

    /// <summary>
    /// Nothing is set up here; all paintables are created in the Init overloads, not at
    /// construction.
    /// </summary>
    public ClassicTheme ()
    {
    }

    #endregion CONSTRUCTORS

    /// <summary>
    /// Identifies the theme by the fixed text "Classic", the same for every instance.
    /// </summary>
    public override string Name
    {
      get { return "Classic"; }
    }

    #region Methods

    /// <summary>
    /// Buttons get one paintable per state (idle, disabled, hover and pressed), each a fresh
    /// instance, so no two states share an object.
    /// </summary>
    internal override void Init( ButtonStates states )
    {
      states.Idle = new Button.ButtonIdle();
      states.Disabled = new Button.ButtonDisabled();
      states.Over = new Button.ButtonOver();
      states.Down = new Button.ButtonDown();
    }

    /// <summary>
    /// Fills eleven slots: unchecked, checked and mixed, each combined with idle, pressed and
    /// hover, plus disabled variants for unchecked and checked; this container has no
    /// mixed-disabled slot.
    /// </summary>
    internal override void Init( CheckBoxStates states )
    {
      states.Idle = new CheckBox.CheckBoxIdle();
      states.Down = new CheckBox.CheckBoxDown();
      states.Disabled = new CheckBox.CheckBoxDown();
      states.Over = new CheckBox.CheckBoxOver();
      states.Checked = new CheckBox.CheckBoxChecked();
      states.CheckedDown = new CheckBox.CheckBoxCheckedDown();
      states.CheckedDisabled = new CheckBox.CheckBoxCheckedDisabled();
      states.CheckedOver = new CheckBox.CheckBoxCheckedOver();
      states.Mixed = new CheckBox.CheckBoxMixed();
      states.MixedDown = new CheckBox.CheckBoxMixedDown();
      states.MixedOver = new CheckBox.CheckBoxMixedOver();
    }

    /// <summary>
    /// Same eleven slots as the standard check box, filled from the flat painter variants.
    /// </summary>
    internal override void Init( CheckBoxFlatStates states )
    {
      states.Idle = new CheckBox.CheckBoxFlatIdle();
      states.Down = new CheckBox.CheckBoxFlatDown();
      states.Disabled = new CheckBox.CheckBoxFlatDown();
      states.Over = new CheckBox.CheckBoxFlatOver();
      states.Checked = new CheckBox.CheckBoxFlatChecked();
      states.CheckedDown = new CheckBox.CheckBoxFlatCheckedDown();
      states.CheckedDisabled = new CheckBox.CheckBoxFlatCheckedDisabled();
      states.CheckedOver = new CheckBox.CheckBoxFlatCheckedOver();
      states.Mixed = new CheckBox.CheckBoxFlatMixed();
      states.MixedDown = new CheckBox.CheckBoxFlatMixedDown();
      states.MixedOver = new CheckBox.CheckBoxFlatMixedOver();
    }

    /// <summary>
    /// Same eleven slots again, filled from the popup painter variants.
    /// </summary>
    internal override void Init( CheckBoxPopupStates states )
    {
      states.Idle = new CheckBox.CheckBoxPopupIdle();
      states.Down = new CheckBox.CheckBoxPopupDown();
      states.Disabled = new CheckBox.CheckBoxPopupDown();
      states.Over = new CheckBox.CheckBoxPopupOver();
      states.Checked = new CheckBox.CheckBoxPopupChecked();
      states.CheckedDown = new CheckBox.CheckBoxPopupCheckedDown();
      states.CheckedDisabled = new CheckBox.CheckBoxPopupCheckedDisabled();
      states.CheckedOver = new CheckBox.CheckBoxPopupCheckedOver();
      states.Mixed = new CheckBox.CheckBoxPopupMixed();
      states.MixedDown = new CheckBox.CheckBoxPopupMixedDown();
      states.MixedOver = new CheckBox.CheckBoxPopupMixedOver();
    }

    /// <summary>
    /// Six border looks. First, Last and Alone correspond to the SubStatePosition values of the
    /// same names, and Down to the pressed UI state. SelectColumnHeaderPaintables below chooses
    /// among all of them except Over.
    /// </summary>
    internal override void Init( ColumnHeaderBordersStates states )
    {
      states.Idle = new ColumnHeaderBorder.ColumnHeaderBorderIdle();
      states.Down = new ColumnHeaderBorder.ColumnHeaderBorderDown();
      states.First = new ColumnHeaderBorder.ColumnHeaderBorderFirst();
      states.Last = new ColumnHeaderBorder.ColumnHeaderBorderLast();
      states.Alone = new ColumnHeaderBorder.ColumnHeaderBorderAlone();
      states.Over = new ColumnHeaderBorder.ColumnHeaderBorderOver();
    }

    internal override void Init( ColumnHeaderBackgroundStates states )
    {
      states.Idle = new Xceed.UI.Classic.ColumnHeaderBorderBackground.ColumnHeaderBorderBackgroundIdle();
    }

    /// <summary>
    /// Glyphs exist for the two sort directions only; an unsorted header ends up with no glyph, as
    /// handled in SelectColumnHeaderPaintables.
    /// </summary>
    internal override void Init( ColumnHeaderSortingGlyphStates states )
    {
      states.Ascending = new Xceed.UI.Classic.ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleAscending();
      states.Descending = new Xceed.UI.Classic.ColumnHeaderSortingGlyph.ColumnHeaderSortingGlyphIdleDescending();
    }

    internal override void Init( ComboBoxButtonStates states )
    {
      states.Idle = new ComboBoxButton.ComboBoxButtonIdle();
      states.Down = new ComboBoxButton.ComboBoxButtonDown();
      states.Over = new ComboBoxButton.ComboBoxButtonOver();
      states.Disabled = new ComboBoxButton.ComboBoxButtonDisabled();
    }

    /// <summary>
    /// Combo box borders distinguish only the enabled (Idle) look from the Disabled one.
    /// </summary>
    internal override void Init( ComboBoxBordersStates states )
    {
      states.Idle = new ComboBoxBorder.ComboBoxBorderIdle();
      states.Disabled = new ComboBoxBorder.ComboBoxBorderDisabled();
    }

    /// <summary>
    /// Assigns nothing, so this container keeps whatever values it already held; the same is true
    /// of the other Init overloads with empty bodies.
    /// </summary>
    internal override void Init( ExplorerTaskPaneBackgroundStates states )
    {
    }

    /// <summary>
    /// Reuses the NormalGroup expand and collapse painters, but as instances separate from the ones
    /// created for NormalGroupStates.
    /// </summary>
    internal override void Init( GroupStates states )
    {
      states.ExpandIdle = new NormalGroup.NormalGroupExpandIdle();
      states.CollapseIdle = new NormalGroup.NormalGroupCollapseIdle();
    }

    internal override void Init( GroupBoxStates states )
    {
    }

    /// <summary>
    /// Normal groups add hover variants for both the expanded and the collapsed glyph.
    /// </summary>
    internal override void Init( NormalGroupStates states )
    {
      states.CollapseIdle = new NormalGroup.NormalGroupCollapseIdle();
      states.CollapseOver = new NormalGroup.NormalGroupCollapseOver();
      states.ExpandIdle = new NormalGroup.NormalGroupExpandIdle();
      states.ExpandOver = new NormalGroup.NormalGroupExpandOver();
    }

    internal override void Init( RadioButtonStates states )
    {
    }

    internal override void Init( RowHeaderBackgroundStates states )
    {
      states.Idle = new RowHeaderBorderBackground.RowHeaderBorderBackgroundIdle();
    }

    /// <summary>
    /// Row headers need nine slots, three more than column headers, because of the LastAlone
    /// family.
    /// </summary>
    internal override void Init( RowHeaderBordersStates states )
    {
      states.Alone = new RowHeaderBorder.RowHeaderBorderAlone();
      states.Down = new RowHeaderBorder.RowHeaderBorderDown();
      states.First = new RowHeaderBorder.RowHeaderBorderFirst();
      states.Idle = new RowHeaderBorder.RowHeaderBorderIdle();
      states.Last = new RowHeaderBorder.RowHeaderBorderLast();
      states.Over = new RowHeaderBorder.RowHeaderBorderOver();
      states.LastAlone = new RowHeaderBorder.RowHeaderBorderLastAlone();
      // The hover look for a lone last row header is the very same object as LastAlone, so
      // hovering there changes nothing visually, and anything held by that paintable is shared by
      // both slots.
      states.LastAloneOver = states.LastAlone;
      states.LastAloneDown = new RowHeaderBorder.RowHeaderBorderLastAloneDown();
    }

    /// <summary>
    /// One selection glyph per row condition: Idle, Current, Edit and Insert, one fresh instance
    /// each.
    /// </summary>
    internal override void Init( RowHeaderSelectionGlyphStates states )
    {
      states.Idle = new RowHeaderSelectionGlyph.RowHeaderSelectionGlyphIdle();
      states.Current = new RowHeaderSelectionGlyph.RowHeaderSelectionGlyphCurrent();
      states.Edit = new RowHeaderSelectionGlyph.RowHeaderSelectionGlyphEdit();
      states.Insert = new RowHeaderSelectionGlyph.RowHeaderSelectionGlyphInsert();
    }

    internal override void Init( ScrollBarSizeBoxStates states )
    {
    }

    internal override void Init( ScrollDownButtonStates states )
    {
      states.Idle = new ScrollDownButton.ScrollDownButtonIdle();
      states.Disabled = new ScrollDownButton.ScrollDownButtonDisabled();
      states.Over = new ScrollDownButton.ScrollDownButtonOver();
      states.Down = new ScrollDownButton.ScrollDownButtonDown();
    }

    /// <summary>
    /// Horizontal and vertical scroll parts use separate painter families, and each part gets the
    /// usual idle, disabled, hover and pressed set.
    /// </summary>
    internal override void Init( ScrollGripperStates states )
    {
      states.Idle = new ScrollGripper.ScrollGripperIdle();
      states.Disabled = new ScrollGripper.ScrollGripperDisabled();
      states.Down = new ScrollGripper.ScrollGripperDown();
      states.Over = new ScrollGripper.ScrollGripperOver();
    }

    internal override void Init( ScrollGripperVerticalStates states )
    {
      states.Idle = new ScrollGripperVertical.ScrollGripperVerticalIdle();
      states.Disabled = new ScrollGripperVertical.ScrollGripperVerticalDisabled();
      states.Down = new ScrollGripperVertical.ScrollGripperVerticalDown();
      states.Over = new ScrollGripperVertical.ScrollGripperVerticalOver();
    }

    internal override void Init( ScrollLeftButtonStates states )
    {
      states.Idle = new ScrollLeftButton.ScrollLeftButtonIdle();
      states.Down = new ScrollLeftButton.ScrollLeftButtonDown();
      states.Disabled = new ScrollLeftButton.ScrollLeftButtonDisabled();
      states.Over = new ScrollLeftButton.ScrollLeftButtonOver();
    }

    internal override void Init( ScrollRightButtonStates states )
    {
      states.Idle = new ScrollRightButton.ScrollRightButtonIdle();
      states.Down = new ScrollRightButton.ScrollRightButtonDown();
      states.Over = new ScrollRightButton.ScrollRightButtonOver();
      states.Disabled = new ScrollRightButton.ScrollRightButtonDisabled();
    }

    internal override void Init( ScrollShaftStates states )
    {
      states.Idle = new ScrollShaft.ScrollShaftIdle();
      states.Disabled = new ScrollShaft.ScrollShaftDisabled();
      states.Over = new ScrollShaft.ScrollShaftOver();
      states.Down = new ScrollShaft.ScrollShaftDown();
    }

    internal override void Init( ScrollShaftVerticalStates states )
    {
      states.Idle = new ScrollShaftVertical.ScrollShaftVerticalIdle();
      states.Disabled = new ScrollShaftVertical.ScrollShaftVerticalDisabled();
      states.Over = new ScrollShaftVertical.ScrollShaftVerticalOver();
      states.Down = new ScrollShaftVertical.ScrollShaftVerticalDown();
    }

    internal override void Init( ScrollThumbStates states )
    {
      states.Idle = new ScrollThumb.ScrollThumbIdle();
      states.Disabled = new ScrollThumb.ScrollThumbDisabled();
      states.Over = new ScrollThumb.ScrollThumbOver();
      states.Down = new ScrollThumb.ScrollThumbDown();
    }

    internal override void Init( ScrollThumbVerticalStates states )
    {
      states.Idle = new ScrollThumbVertical.ScrollThumbVerticalIdle();
      states.Disabled = new ScrollThumbVertical.ScrollThumbVerticalDisabled();
      states.Over = new ScrollThumbVertical.ScrollThumbVerticalOver();
      states.Down = new ScrollThumbVertical.ScrollThumbVerticalDown();
    }

    internal override void Init( ScrollUpButtonStates states )
    {
      states.Idle = new ScrollUpButton.ScrollUpButtonIdle();
      states.Disabled = new ScrollUpButton.ScrollUpButtonDisabled();
      states.Over = new ScrollUpButton.ScrollUpButtonOver();
      states.Down = new ScrollUpButton.ScrollUpButtonDown();
    }

    internal override void Init( SpecialGroupStates states )
    {
    }

    /// <summary>
    /// Text boxes get only an Idle border.
    /// </summary>
    internal override void Init( TextBoxBorderStates states )
    {
      states.Idle = new TextBoxBorder.TextBoxBorderIdle();
    }

    /// <summary>
    /// Tree nodes get expand and collapse glyphs with no hover variants.
    /// </summary>
    internal override void Init( TreeStates states )
    {
      states.ExpandIdle = new Tree.TreeExpandIdle();
      states.CollapseIdle = new Tree.TreeCollapseIdle();
    }

    /// <summary>
    /// Maps a sorted column header's three sub-states to one border and one sorting glyph. The
    /// border starts as Idle and the glyph as null, so any value not matched below keeps those
    /// defaults. For example, a header that is not pressed, is not First, Last or Alone, and is not
    /// sorted gets the Idle border and no glyph.
    /// </summary>
    internal override void SelectColumnHeaderPaintables( SortedColumnHeaderState state, out IPaintable columnHeaderSortingGlyphPaintable, out IPaintable columnHeaderBorderPaintable )
    {
      SortedColumnHeaderState.SubStatePosition position = state.Position;
      SortedColumnHeaderState.SubStateSorting sorting = state.Sorting;
      SortedColumnHeaderState.SubStateUI ui = state.UI;

      columnHeaderSortingGlyphPaintable = null;
      // The this. prefix makes ColumnHeaderBorder resolve to the theme's property rather than to
      // the ColumnHeaderBorder class declared in this namespace.
      columnHeaderBorderPaintable = this.ColumnHeaderBorder.Idle;

      // Pressed wins over position: a pressed header gets the Down border whether it is first,
      // last or alone. Position decides only when the header is not pressed, and hover never
      // selects the Over border here.
      switch( ui )
      {
        case SortedColumnHeaderState.SubStateUI.Down:
          columnHeaderBorderPaintable = this.ColumnHeaderBorder.Down;
          break;
        default:
          switch( position )
          {
            case SortedColumnHeaderState.SubStatePosition.First:
              columnHeaderBorderPaintable = this.ColumnHeaderBorder.First;
              break;
            case SortedColumnHeaderState.SubStatePosition.Last:
              columnHeaderBorderPaintable = this.ColumnHeaderBorder.Last;
              break;
            case SortedColumnHeaderState.SubStatePosition.Alone:
              columnHeaderBorderPaintable = this.ColumnHeaderBorder.Alone;
              break;
          }
          break;
      }

      // Sorting is chosen independently of the border; with neither Ascending nor Descending, the
      // glyph out value remains null.
      switch( sorting )
      {
        case SortedColumnHeaderState.SubStateSorting.Ascending:
          columnHeaderSortingGlyphPaintable = this.ColumnHeaderSortingGlyph.Ascending;
          break;
        case SortedColumnHeaderState.SubStateSorting.Descending:
          columnHeaderSortingGlyphPaintable = this.ColumnHeaderSortingGlyph.Descending;
          break;
      }
    }

    /// <summary>
    /// Places the drop-down button inside the given rectangle with a 2-pixel margin and a width
    /// taken from the system vertical scroll bar width. The text rectangle is returned as the whole
    /// input rectangle, so it still covers the button area.
    /// </summary>
    public override void CalculateComboBoxRectangles(Rectangle rectangle, RightToLeft rightToLeft, out Rectangle textClientRectangle, out Rectangle buttonRectangle)
    {
      textClientRectangle = rectangle;
      buttonRectangle = Rectangle.Empty;
      buttonRectangle.Width = SystemInformation.VerticalScrollBarWidth;
      // Leaves 2 pixels above and below the button; an input shorter than 4 pixels gives a zero or
      // negative height.
      buttonRectangle.Height = ( ( rectangle.Height ) - 4 );

      // Only RightToLeft.Yes counts as right-to-left; No and Inherit both place the button on the
      // right.
      if( rightToLeft != RightToLeft.Yes )
      {
        // Example: a rectangle at (0,0) sized 120x21 with a 17-pixel scroll bar width gives a
        // button at (101,2) sized 17x17, ending 2 pixels before Right.
        buttonRectangle.X = ( rectangle.Right - SystemInformation.VerticalScrollBarWidth - 2 );
        buttonRectangle.Y = ( rectangle.Y + 2 );
      }
      else
      {
        // In right-to-left layout the button is one pixel wider and sits 2 pixels in from the
        // left; the same input gives a button at (2,2) sized 18x17.
        buttonRectangle.Width += 1;
        buttonRectangle.X = ( rectangle.Left + 2 );
        buttonRectangle.Y = ( rectangle.Y + 2 );
      }
    }
    #endregion Methods
  }
}
