/*
 * Builds and caches, for each kind of control part, a set of IPaintable objects keyed by visual
 * state, and uses these sets to lay out and paint buttons, check boxes, row and column headers,
 * combo boxes, scroll bars, text box borders and expand glyphs. Each state set is created on the
 * first read of its property and filled by the abstract Init overload for its type, which a
 * concrete theme supplies. Reset drops most cached sets so that the next read rebuilds them. Most
 * parts follow the same path: a Calculate...Rectangles method turns a bounding rectangle and a
 * state into piece rectangles, a Select...Paintables method maps the state enum onto paintables,
 * and a Paint... method draws the non-empty pieces through IPaintable.Paint. The Paint methods
 * take the piece rectangles as arguments rather than recomputing them, so a caller runs the
 * matching Calculate method first and passes its results in.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.UI
{
  public abstract partial class Theme
  {
    /// <summary>
    /// Display name of the concrete theme; every subclass must provide it, since the base class
    /// holds no value for it.
    /// </summary>
    public abstract string Name { get; }

    #region internal class ButtonStates

    /// <summary>
    /// One paintable per push-button state. The fields are null until the Init(ButtonStates)
    /// override of the concrete theme assigns them. SelectButtonPaintables reads them by
    /// ButtonsState, and PaintButton calls Paint on the result without a null check, so Init has to
    /// fill all four.
    /// </summary>
    internal class ButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    /// <summary>
    /// Covers the plain, checked and mixed values of a check box, each with its idle, disabled,
    /// down and over looks, for twelve fields in all. SelectCheckBoxPaintables maps the listed
    /// CheckBoxState values one to one onto these fields after picking the standard, flat or popup
    /// set.
    /// </summary>
    internal class CheckBoxStates
    {
      public IPaintable Idle;
      public IPaintable Checked;
      public IPaintable CheckedDisabled;
      public IPaintable CheckedDown;
      public IPaintable CheckedOver;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Mixed;
      public IPaintable MixedDisabled;
      public IPaintable MixedDown;
      public IPaintable MixedOver;
      public IPaintable Over;
    }

    /// <summary>
    /// Adds no members. Because it is a separate type, the flat style gets its own cached instance
    /// and its own Init overload. Overload resolution picks Init(CheckBoxFlatStates) over
    /// Init(CheckBoxStates) because the argument's static type is the more specific one.
    /// </summary>
    internal class CheckBoxFlatStates : CheckBoxStates
    {
    }

    /// <summary>
    /// Same role as the flat set, for FlatStyle.Popup. It is a distinct type so that the popup look
    /// is cached and initialised apart from the standard and flat sets.
    /// </summary>
    internal class CheckBoxPopupStates : CheckBoxStates
    {
    }

    /// <summary>
    /// Single look for the strip behind the column headers. The PaintColumnHeaderBackground
    /// overloads always draw Idle, whatever the state.
    /// </summary>
    internal class ColumnHeaderBackgroundStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// Border looks for one column header. First, Last, Alone and LastAlone are chosen by the
    /// header's position only when the header is neither hovered nor pressed. Over and Down replace
    /// the position look entirely, and there is no position-specific hover or pressed variant.
    /// </summary>
    internal class ColumnHeaderBordersStates
    {
      public IPaintable Idle;
      public IPaintable Down;
      public IPaintable First;
      public IPaintable Last;
      public IPaintable Alone;
      public IPaintable Over;
      public IPaintable LastAlone;
    }

    /// <summary>
    /// Only sorted directions have a glyph. For any other sorting value
    /// SelectColumnHeaderPaintables leaves the glyph paintable null, and
    /// CalculateColumnHeaderRectangles leaves the glyph rectangle empty.
    /// </summary>
    internal class ColumnHeaderSortingGlyphStates
    {
      public IPaintable Ascending;
      public IPaintable Descending;
    }

    /// <summary>
    /// SelectComboBoxPaintables reads Idle for the border in every ComboBoxState, including the
    /// disabled one.
    /// </summary>
    internal class ComboBoxBordersStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
    }

    /// <summary>
    /// Shared by the drop-down button of PaintComboBox and by the standalone PaintComboBoxButton,
    /// so one Init call sets the look of both.
    /// </summary>
    internal class ComboBoxButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ExplorerTaskPaneBackgroundStates
    {
      public IPaintable Idle;
    }

    internal class GroupBoxStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// Expand and collapse glyphs without hover variants. SelectGroupPaintables shows ExpandIdle
    /// for a collapsed group and CollapseIdle otherwise.
    /// </summary>
    internal class GroupStates
    {
      public IPaintable CollapseIdle;
      public IPaintable ExpandIdle;
    }

    /// <summary>
    /// Like GroupStates but with hover looks. The name describes the glyph action, so a collapsed
    /// group shows an Expand paintable and an expanded group shows a Collapse one.
    /// </summary>
    internal class NormalGroupStates
    {
      public IPaintable CollapseIdle;
      public IPaintable CollapseOver;
      public IPaintable ExpandIdle;
      public IPaintable ExpandOver;
    }

    /// <summary>
    /// Border looks for a row header. LastAloneOver and LastAloneDown are picked only when the row
    /// is in the LastAlone position and is hovered or pressed. Every other hovered or pressed row
    /// uses Over or Down.
    /// </summary>
    internal class RowHeaderBordersStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable First;
      public IPaintable Last;
      public IPaintable Alone;
      public IPaintable Over;
      public IPaintable LastAlone;
      public IPaintable LastAloneOver;
      public IPaintable LastAloneDown;
    }

    internal class RowHeaderBackgroundStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// Marker drawn inside the row header to show the row's role. Idle is used for an Unspecified
    /// selection. Any selection value not handled by SelectRowHeaderPaintables leaves the glyph
    /// paintable null.
    /// </summary>
    internal class RowHeaderSelectionGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Edit;
      public IPaintable Insert;
      public IPaintable Current;
    }

    /// <summary>
    /// Same layout as CheckBoxStates but without the mixed looks, since a radio button has no third
    /// value.
    /// </summary>
    internal class RadioButtonStates
    {
      public IPaintable Idle;
      public IPaintable Checked;
      public IPaintable CheckedDisabled;
      public IPaintable CheckedDown;
      public IPaintable CheckedOver;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollBarSizeBoxStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// The four scroll arrow button sets share one field layout. Each is a distinct type, so it has
    /// its own cache field and its own Init overload, and a theme can draw each arrow direction
    /// differently.
    /// </summary>
    internal class ScrollDownButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    /// <summary>
    /// Unsuffixed scroll sets such as this gripper are read by the horizontal scroll bar painters.
    /// The Vertical-suffixed sets are read by the vertical ones.
    /// </summary>
    internal class ScrollGripperStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    /// <summary>
    /// Gripper drawn on top of the vertical thumb. It shares the thumb's state, because
    /// SelectVerticalScrollBarPaintables sets the thumb and the gripper together for ThumbDown and
    /// ThumbOver.
    /// </summary>
    internal class ScrollGripperVerticalStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollRightButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollLeftButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    /// <summary>
    /// One set serves both horizontal shafts. The selector can still give the left and right shafts
    /// different looks, because each ScrollBarState changes only the shaft it names.
    /// </summary>
    internal class ScrollShaftStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollShaftVerticalStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollThumbStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollThumbVerticalStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class ScrollUpButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Over;
    }

    internal class SpecialGroupStates
    {
      public IPaintable CollapseIdle;
      public IPaintable CollapseOver;
      public IPaintable ExpandIdle;
      public IPaintable ExpandOver;
    }

    internal class TextBoxBorderStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// Expander glyph for tree rows. SelectTreePaintables shows ExpandIdle when the node is
    /// collapsed and CollapseIdle otherwise.
    /// </summary>
    internal class TreeStates
    {
      public IPaintable CollapseIdle;
      public IPaintable ExpandIdle;
    }

    #endregion

    #region properties

    /// <summary>
    /// Backing delegate for ThemeChanged. It is null while there are no subscribers.
    /// </summary>
    private EventHandler m_themeChanged;

    /// <summary>
    /// The add and remove accessors are marked Synchronized. For instance members that takes a lock
    /// on this Theme object, so subscription changes made from several threads are serialised.
    /// </summary>
    public event EventHandler ThemeChanged
    {
      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      add
      {
        this.m_themeChanged += value;
      }

      [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.Synchronized )]
      remove
      {
        this.m_themeChanged -= value;
      }
    }

    /// <summary>
    /// Invokes every subscriber with this theme as the sender. When the delegate is null nothing
    /// happens. An override that does not call the base method stops subscribers from being told of
    /// changes.
    /// </summary>
    protected virtual void OnThemeChanged( EventArgs e )
    {
      if( this.m_themeChanged != null )
        this.m_themeChanged( this, e );
    }

    /// <summary>
    /// Clears the cached state sets, so the next read of each property creates a new set and runs
    /// Init again. Concrete themes can use this after changing whatever their Init overloads read.
    /// It does not raise ThemeChanged. m_checkBoxFlat and m_checkBoxPopup are not cleared here, so
    /// those two sets keep the objects they already hold.
    /// </summary>
    internal void Reset()
    {
      this.m_button = null;
      this.m_checkBox = null;
      this.m_comboBoxButtons = null;
      this.m_scrollGrippers = null;
      this.m_scrollGripperVerticals = null;
      this.m_normalGroup = null;
      this.m_radioButtons = null;
      this.m_scrollLeftButtons = null;
      this.m_scrollRightButtons = null;
      this.m_comboBoxBorders = null;
      this.m_explorerTaskPaneBackground = null;
      this.m_groupBox = null;
      this.m_group = null;
      this.m_scrollBarSizeBox = null;
      this.m_scrollDownButton = null;
      this.m_scrollShaft = null;
      this.m_scrollShaftVertical = null;
      this.m_scrollThumb = null;
      this.m_scrollThumbVertical = null;
      this.m_scrollUpButton = null;
      this.m_textBoxBorder = null;
      this.m_columnHeaderBorders = null;
      this.m_columnHeaderSortingGlyph = null;
      this.m_rowHeaderBorders = null;
      this.m_rowHeaderSelectionGlyph = null;
      this.m_rowHeaderBackground = null;
      this.m_columnHeaderBackground = null;
      this.m_specialGroup = null;
      this.m_tree = null;
    }

    #region private ButtonStates m_button

    /// <summary>
    /// Cache for Button. Null means the set has not been built yet or was dropped by Reset.
    /// </summary>
    private ButtonStates m_button;

    /// <summary>
    /// Every state property below follows this lazy pattern. On the first read a new set is
    /// created, stored in the field and passed to the Init overload for its type. Later reads
    /// return that same object until Reset or the setter replaces it. The field is assigned before
    /// Init runs, so a read of the same property from inside Init returns the partly filled set
    /// instead of recursing. Assigning null makes the next read rebuild the set.
    /// </summary>
    internal ButtonStates Button
    {
      get
      {
        if( null == this.m_button )
        {
          this.m_button = new ButtonStates();
          this.Init( this.m_button );
        }
        return this.m_button;
      }
      set
      {
        this.m_button = value;
      }
    }

    #endregion

    #region private CheckBoxStates m_checkBox

    private CheckBoxStates m_checkBox;

    /// <summary>
    /// Standard check box set. SelectCheckBoxPaintables also reads its Idle field as the fallback
    /// result for every flat style.
    /// </summary>
    internal CheckBoxStates CheckBox
    {
      get
      {
        if( null == this.m_checkBox )
        {
          this.m_checkBox = new CheckBoxStates();
          this.Init( this.m_checkBox );
        }
        return this.m_checkBox;
      }
      set
      {
        this.m_checkBox = value;
      }
    }

    #endregion

    #region private CheckBoxFlatStates m_checkBoxFlat

    private CheckBoxFlatStates m_checkBoxFlat;

    /// <summary>
    /// The static type of the field makes this call bind to Init(CheckBoxFlatStates). Reset leaves
    /// this cache in place.
    /// </summary>
    internal CheckBoxFlatStates CheckBoxFlat
    {
      get
      {
        if( null == this.m_checkBoxFlat )
        {
          this.m_checkBoxFlat = new CheckBoxFlatStates();
          this.Init( this.m_checkBoxFlat );
        }
        return this.m_checkBoxFlat;
      }
      set
      {
        this.m_checkBoxFlat = value;
      }
    }

    #endregion

    #region private CheckBoxPopupStates m_checkBoxPopup

    private CheckBoxPopupStates m_checkBoxPopup;

    /// <summary>
    /// Binds to Init(CheckBoxPopupStates) in the same way. Reset also leaves this cache in place.
    /// </summary>
    internal CheckBoxPopupStates CheckBoxPopup
    {
      get
      {
        if( this.m_checkBoxPopup == null )
        {
          this.m_checkBoxPopup = new CheckBoxPopupStates();
          this.Init( this.m_checkBoxPopup );
        }
        return this.m_checkBoxPopup;
      }
      set
      {
        this.m_checkBoxPopup = value;
      }
    }

    #endregion

    #region private ColumnHeaderBackgroundStates m_columnHeaderBackground

    private ColumnHeaderBackgroundStates m_columnHeaderBackground;

    internal ColumnHeaderBackgroundStates ColumnHeaderBackground
    {
      get
      {
        if( this.m_columnHeaderBackground == null )
        {
          this.m_columnHeaderBackground = new ColumnHeaderBackgroundStates();
          this.Init( this.m_columnHeaderBackground );
        }
        return this.m_columnHeaderBackground;
      }
      set
      {
        this.m_columnHeaderBackground = value;
      }
    }

    #endregion

    #region private ColumnHeaderBordersStates m_columnHeaderBorders

    private ColumnHeaderBordersStates m_columnHeaderBorders;

    /// <summary>
    /// Built once and then shared by every column header this theme paints. The Select method only
    /// reads it, so the chosen paintables are the same objects on each call.
    /// </summary>
    internal ColumnHeaderBordersStates ColumnHeaderBorder
    {
      get
      {
        if( null == this.m_columnHeaderBorders )
        {
          this.m_columnHeaderBorders = new ColumnHeaderBordersStates();
          this.Init( this.m_columnHeaderBorders );
        }
        return this.m_columnHeaderBorders;
      }
      set
      {
        this.m_columnHeaderBorders = value;
      }
    }

    #endregion

    #region private ColumnHeaderSortingGlyphStates m_columnHeaderSortingGlyph

    private ColumnHeaderSortingGlyphStates m_columnHeaderSortingGlyph;

    internal ColumnHeaderSortingGlyphStates ColumnHeaderSortingGlyph
    {
      get
      {
        if( null == this.m_columnHeaderSortingGlyph )
        {
          this.m_columnHeaderSortingGlyph = new ColumnHeaderSortingGlyphStates();
          this.Init( this.m_columnHeaderSortingGlyph );
        }
        return this.m_columnHeaderSortingGlyph;
      }
      set
      {
        this.m_columnHeaderSortingGlyph = value;
      }
    }

    #endregion

    #region private ComboBoxBordersStates m_comboBoxBorders

    private ComboBoxBordersStates m_comboBoxBorders;

    internal ComboBoxBordersStates ComboBoxBorder
    {
      get
      {
        if( null == this.m_comboBoxBorders )
        {
          this.m_comboBoxBorders = new ComboBoxBordersStates();
          this.Init( this.m_comboBoxBorders );
        }
        return this.m_comboBoxBorders;
      }
      set
      {
        this.m_comboBoxBorders = value;
      }
    }

    #endregion

    #region private ComboBoxButtonStates m_comboBoxButtons

    private ComboBoxButtonStates m_comboBoxButtons;

    internal ComboBoxButtonStates ComboBoxButton
    {
      get
      {
        if( null == this.m_comboBoxButtons )
        {
          this.m_comboBoxButtons = new ComboBoxButtonStates();
          this.Init( this.m_comboBoxButtons );
        }
        return this.m_comboBoxButtons;
      }
      set
      {
        this.m_comboBoxButtons = value;
      }
    }

    #endregion

    #region private ExplorerTaskPaneBackgroundStates m_explorerTaskPaneBackground

    private ExplorerTaskPaneBackgroundStates m_explorerTaskPaneBackground;

    internal ExplorerTaskPaneBackgroundStates ExplorerTaskPaneBackground
    {
      get
      {
        if( this.m_explorerTaskPaneBackground == null )
        {
          this.m_explorerTaskPaneBackground = new ExplorerTaskPaneBackgroundStates();
          this.Init( this.m_explorerTaskPaneBackground );
        }
        return this.m_explorerTaskPaneBackground;
      }
      set
      {
        this.m_explorerTaskPaneBackground = value;
      }
    }

    #endregion

    #region private GroupBoxStates m_groupBox

    private GroupBoxStates m_groupBox;

    internal GroupBoxStates GroupBox
    {
      get
      {
        if( this.m_groupBox == null )
        {
          this.m_groupBox = new GroupBoxStates();
          this.Init( this.m_groupBox );
        }
        return this.m_groupBox;
      }
      set
      {
        this.m_groupBox = value;
      }
    }

    #endregion

    #region private GroupStates m_group

    private GroupStates m_group;

    internal GroupStates Group
    {
      get
      {
        if( this.m_group == null )
        {
          this.m_group = new GroupStates();
          this.Init( this.m_group );
        }
        return this.m_group;
      }
      set
      {
        this.m_group = value;
      }
    }

    #endregion

    #region private NormalGroupStates m_normalGroup

    private NormalGroupStates m_normalGroup;

    internal NormalGroupStates NormalGroup
    {
      get
      {
        if( null == this.m_normalGroup )
        {
          this.m_normalGroup = new NormalGroupStates();
          this.Init( this.m_normalGroup );
        }
        return this.m_normalGroup;
      }
      set
      {
        this.m_normalGroup = value;
      }
    }

    #endregion

    #region private RowHeaderBordersStates m_rowHeaderBorders

    private RowHeaderBordersStates m_rowHeaderBorders;

    /// <summary>
    /// Row header borders. Read on every row header paint through SelectRowHeaderPaintables, so the
    /// first paint is the call that triggers Init for this set.
    /// </summary>
    internal RowHeaderBordersStates RowHeaderBorder
    {
      get
      {
        if( null == this.m_rowHeaderBorders )
        {
          this.m_rowHeaderBorders = new RowHeaderBordersStates();
          this.Init( this.m_rowHeaderBorders );
        }
        return this.m_rowHeaderBorders;
      }
      set
      {
        this.m_rowHeaderBorders = value;
      }
    }

    #endregion

    #region private RowHeaderBackgroundStates m_rowHeaderBackground

    private RowHeaderBackgroundStates m_rowHeaderBackground;

    internal RowHeaderBackgroundStates RowHeaderBackground
    {
      get
      {
        if( this.m_rowHeaderBackground == null )
        {
          this.m_rowHeaderBackground = new RowHeaderBackgroundStates();
          this.Init( this.m_rowHeaderBackground );
        }
        return this.m_rowHeaderBackground;
      }
      set
      {
        this.m_rowHeaderBackground = value;
      }
    }

    #endregion

    #region private RowHeaderSelectionGlyphStates m_rowHeaderSelectionGlyph

    private RowHeaderSelectionGlyphStates m_rowHeaderSelectionGlyph;

    internal RowHeaderSelectionGlyphStates RowHeaderSelectionGlyph
    {
      get
      {
        if( null == this.m_rowHeaderSelectionGlyph )
        {
          this.m_rowHeaderSelectionGlyph = new RowHeaderSelectionGlyphStates();
          this.Init( this.m_rowHeaderSelectionGlyph );
        }
        return this.m_rowHeaderSelectionGlyph;
      }
      set
      {
        this.m_rowHeaderSelectionGlyph = value;
      }
    }

    #endregion

    #region private RadioButtonStates m_radioButtons

    private RadioButtonStates m_radioButtons;

    internal RadioButtonStates RadioButton
    {
      get
      {
        if( null == this.m_radioButtons )
        {
          this.m_radioButtons = new RadioButtonStates();
          this.Init( this.m_radioButtons );
        }
        return this.m_radioButtons;
      }
      set
      {
        this.m_radioButtons = value;
      }
    }

    #endregion

    #region private ScrollBarSizeBoxStates m_scrollBarSizeBox

    private ScrollBarSizeBoxStates m_scrollBarSizeBox;

    internal ScrollBarSizeBoxStates ScrollBarSizeBox
    {
      get
      {
        if( null == this.m_scrollBarSizeBox )
        {
          this.m_scrollBarSizeBox = new ScrollBarSizeBoxStates();
          this.Init( this.m_scrollBarSizeBox );
        }
        return this.m_scrollBarSizeBox;
      }
      set
      {
        this.m_scrollBarSizeBox = value;
      }
    }

    #endregion

    #region private ScrollDownButtonStates m_scrollDownButton

    private ScrollDownButtonStates m_scrollDownButton;

    internal ScrollDownButtonStates ScrollDownButton
    {
      get
      {
        if( null == this.m_scrollDownButton )
        {
          this.m_scrollDownButton = new ScrollDownButtonStates();
          this.Init( this.m_scrollDownButton );
        }
        return this.m_scrollDownButton;
      }
      set
      {
        this.m_scrollDownButton = value;
      }
    }

    #endregion

    #region private ScrollGripperStates m_scrollGrippers

    private ScrollGripperStates m_scrollGrippers;

    internal ScrollGripperStates ScrollGripper
    {
      get
      {
        if( null == this.m_scrollGrippers )
        {
          this.m_scrollGrippers = new ScrollGripperStates();
          this.Init( this.m_scrollGrippers );
        }
        return this.m_scrollGrippers;
      }
      set
      {
        this.m_scrollGrippers = value;
      }
    }

    #endregion

    #region private ScrollGripperVerticalStates m_scrollGripperVerticals

    private ScrollGripperVerticalStates m_scrollGripperVerticals;

    /// <summary>
    /// Vertical gripper set, built on the first vertical scroll bar paint. The horizontal painters
    /// read ScrollGripper instead and never touch this cache.
    /// </summary>
    internal ScrollGripperVerticalStates ScrollGripperVertical
    {
      get
      {
        if( null == this.m_scrollGripperVerticals )
        {
          this.m_scrollGripperVerticals = new ScrollGripperVerticalStates();
          this.Init( this.m_scrollGripperVerticals );
        }
        return this.m_scrollGripperVerticals;
      }
      set
      {
        this.m_scrollGripperVerticals = value;
      }
    }

    #endregion

    #region private ScrollRightButtonStates m_scrollRightButtons

    private ScrollRightButtonStates m_scrollRightButtons;

    internal ScrollRightButtonStates ScrollRightButton
    {
      get
      {
        if( null == this.m_scrollRightButtons )
        {
          this.m_scrollRightButtons = new ScrollRightButtonStates();
          this.Init( this.m_scrollRightButtons );
        }
        return this.m_scrollRightButtons;
      }
      set
      {
        this.m_scrollRightButtons = value;
      }
    }

    #endregion

    #region private ScrollLeftButtonStates m_scrollLeftButtons

    private ScrollLeftButtonStates m_scrollLeftButtons;

    internal ScrollLeftButtonStates ScrollLeftButton
    {
      get
      {
        if( null == this.m_scrollLeftButtons )
        {
          this.m_scrollLeftButtons = new ScrollLeftButtonStates();
          this.Init( this.m_scrollLeftButtons );
        }
        return this.m_scrollLeftButtons;
      }
      set
      {
        this.m_scrollLeftButtons = value;
      }
    }

    #endregion

    #region private ScrollShaftStates m_scrollShaft

    private ScrollShaftStates m_scrollShaft;

    /// <summary>
    /// Both horizontal shafts draw from this one cached set. Replacing it through the setter
    /// changes the look of the left and the right shaft together.
    /// </summary>
    internal ScrollShaftStates ScrollShaft
    {
      get
      {
        if( null == this.m_scrollShaft )
        {
          this.m_scrollShaft = new ScrollShaftStates();
          this.Init( this.m_scrollShaft );
        }
        return this.m_scrollShaft;
      }
      set
      {
        this.m_scrollShaft = value;
      }
    }

    #endregion

    #region private ScrollShaftVerticalStates m_scrollShaftVertical

    private ScrollShaftVerticalStates m_scrollShaftVertical;

    internal ScrollShaftVerticalStates ScrollShaftVertical
    {
      get
      {
        if( null == this.m_scrollShaftVertical )
        {
          this.m_scrollShaftVertical = new ScrollShaftVerticalStates();
          this.Init( this.m_scrollShaftVertical );
        }
        return this.m_scrollShaftVertical;
      }
      set
      {
        this.m_scrollShaftVertical = value;
      }
    }

    #endregion

    #region private ScrollThumbStates m_scrollThumb

    private ScrollThumbStates m_scrollThumb;

    internal ScrollThumbStates ScrollThumb
    {
      get
      {
        if( null == this.m_scrollThumb )
        {
          this.m_scrollThumb = new ScrollThumbStates();
          this.Init( this.m_scrollThumb );
        }
        return this.m_scrollThumb;
      }
      set
      {
        this.m_scrollThumb = value;
      }
    }

    #endregion

    #region private ScrollThumbVerticalStates m_scrollThumbVertical

    private ScrollThumbVerticalStates m_scrollThumbVertical;

    internal ScrollThumbVerticalStates ScrollThumbVertical
    {
      get
      {
        if( null == this.m_scrollThumbVertical )
        {
          this.m_scrollThumbVertical = new ScrollThumbVerticalStates();
          this.Init( this.m_scrollThumbVertical );
        }
        return this.m_scrollThumbVertical;
      }
      set
      {
        this.m_scrollThumbVertical = value;
      }
    }

    #endregion

    #region private ScrollUpButtonStates m_scrollUpButton

    private ScrollUpButtonStates m_scrollUpButton;

    internal ScrollUpButtonStates ScrollUpButton
    {
      get
      {
        if( null == this.m_scrollUpButton )
        {
          this.m_scrollUpButton = new ScrollUpButtonStates();
          this.Init( this.m_scrollUpButton );
        }
        return this.m_scrollUpButton;
      }
      set
      {
        this.m_scrollUpButton = value;
      }
    }

    #endregion

    #region private SpecialGroupStates m_specialGroup

    private SpecialGroupStates m_specialGroup;

    internal SpecialGroupStates SpecialGroup
    {
      get
      {
        if( null == this.m_specialGroup )
        {
          this.m_specialGroup = new SpecialGroupStates();
          this.Init( this.m_specialGroup );
        }
        return this.m_specialGroup;
      }
      set
      {
        this.m_specialGroup = value;
      }
    }

    #endregion

    #region private TextBoxBorderStates m_textBoxBorder

    private TextBoxBorderStates m_textBoxBorder;

    internal TextBoxBorderStates TextBoxBorder
    {
      get
      {
        if( null == this.m_textBoxBorder )
        {
          this.m_textBoxBorder = new TextBoxBorderStates();
          this.Init( this.m_textBoxBorder );
        }
        return this.m_textBoxBorder;
      }
      set
      {
        this.m_textBoxBorder = value;
      }
    }

    #endregion

    #region private TreeStates m_tree

    private TreeStates m_tree;

    internal TreeStates Tree
    {
      get
      {
        if( this.m_tree == null )
        {
          this.m_tree = new TreeStates();
          this.Init( this.m_tree );
        }
        return this.m_tree;
      }
      set
      {
        this.m_tree = value;
      }
    }

    #endregion

    #endregion

    #region button painters

    /// <summary>
    /// Maps the button state onto the Button set. Down, Over and Disabled have their own looks, and
    /// any other ButtonsState value falls through to Idle. The method is virtual, so a theme can
    /// send states to other paintables without changing the Paint overloads.
    /// </summary>
    internal virtual void SelectButtonPaintables( ButtonsState state, out IPaintable buttonPaintable )
    {
      switch( state )
      {
        case ButtonsState.Down:
          buttonPaintable = this.Button.Down;
          return;

        case ButtonsState.Over:
          buttonPaintable = this.Button.Over;
          return;

        case ButtonsState.Disabled:
          buttonPaintable = this.Button.Disabled;
          return;

        default:
          buttonPaintable = this.Button.Idle;
          return;
      }
    }

    /// <summary>
    /// Buttons have no layout step: the chosen paintable covers the whole rectangle as given. The
    /// opacity is passed through to IPaintable.Paint unchanged.
    /// </summary>
    public virtual void PaintButton(
      Graphics graphics,
      Rectangle rectangle,
      ButtonsState state,
      double opacity
      )
    {
      IPaintable buttonPaintable;
      this.SelectButtonPaintables( state, out buttonPaintable );
      buttonPaintable.Paint( graphics, rectangle, opacity );
    }

    /// <summary>
    /// Same selection as the opacity-only overload. The caller's colours are handed to the
    /// paintable along with the opacity.
    /// </summary>
    public virtual void PaintButton(
      Graphics graphics,
      Rectangle rectangle,
      ButtonsState state,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable buttonPaintable;
      this.SelectButtonPaintables( state, out buttonPaintable );
      buttonPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region row header painters

    /// <summary>
    /// Returns a new Margins of one unit on each side on every call.
    /// </summary>
    public static Margins RowHeaderMargins()
    {
      return new Margins( 1, 1, 1, 1 );
    }

    /// <summary>
    /// Centres a square glyph of selectionGlyphSize inside rectangle using integer halves. For a
    /// rectangle at (0,0) sized 20 by 18 and a size of 9: Y = 0 + (9 - 4) = 5 and X = 0 + (10 - 4)
    /// = 6. When selectionGlyphSize is larger than the rectangle, the offsets go negative and the
    /// glyph extends past the rectangle's edges.
    /// </summary>
    public virtual void CalculateRowHeaderRectangles(
      Rectangle rectangle,
      RowHeaderState state,
      RightToLeft rightToLeft,
      int selectionGlyphSize,
      out Rectangle glyphRectangle
      )
    {
      glyphRectangle = Rectangle.Empty;
      glyphRectangle.Width = selectionGlyphSize;
      glyphRectangle.Height = selectionGlyphSize;
      glyphRectangle.Y = rectangle.Top + ( ( rectangle.Height / 2 ) - ( selectionGlyphSize / 2 ) );
      glyphRectangle.X = rectangle.Left + ( ( rectangle.Width / 2 ) - ( selectionGlyphSize / 2 ) );
    }

    /// <summary>
    /// Works out the border and the selection glyph independently. The UI sub-state picks the
    /// border, with the position refining it, and the Selection sub-state picks the glyph. Both
    /// outputs are assigned before the switches, so a value no case handles leaves the border at
    /// Idle and the glyph at null.
    /// </summary>
    internal virtual void SelectRowHeaderPaintables(
      RowHeaderState state,
      out IPaintable rowHeaderSelectionGlyphPaintable,
      out IPaintable rowHeaderBorderPaintable
      )
    {
      rowHeaderSelectionGlyphPaintable = null;
      rowHeaderBorderPaintable = this.RowHeaderBorder.Idle;

      // Hover and pressed looks take priority over position. Only LastAlone keeps a
      // position-specific variant while hovered or pressed; First, Last and Alone fall back to the
      // plain Over or Down look.
      switch( state.UI )
      {
        case RowHeaderState.SubStateUI.Over:

          switch( state.Position )
          {
            case RowHeaderState.SubStatePosition.LastAlone:
              rowHeaderBorderPaintable = this.RowHeaderBorder.LastAloneOver;
              break;

            default:
              rowHeaderBorderPaintable = this.RowHeaderBorder.Over;
              break;
          }

          break;

        case RowHeaderState.SubStateUI.Down:

          switch( state.Position )
          {
            case RowHeaderState.SubStatePosition.LastAlone:
              rowHeaderBorderPaintable = this.RowHeaderBorder.LastAloneDown;
              break;

            default:
              rowHeaderBorderPaintable = this.RowHeaderBorder.Down;
              break;
          }

          break;

        default:

          switch( state.Position )
          {
            case RowHeaderState.SubStatePosition.First:
              rowHeaderBorderPaintable = this.RowHeaderBorder.First;
              break;

            case RowHeaderState.SubStatePosition.Last:
              rowHeaderBorderPaintable = this.RowHeaderBorder.Last;
              break;

            case RowHeaderState.SubStatePosition.Alone:
              rowHeaderBorderPaintable = this.RowHeaderBorder.Alone;
              break;

            case RowHeaderState.SubStatePosition.LastAlone:
              rowHeaderBorderPaintable = this.RowHeaderBorder.LastAlone;
              break;

            default:
              rowHeaderBorderPaintable = this.RowHeaderBorder.Idle;
              break;
          }

          break;
      }

      // Unspecified still draws a glyph, the Idle one. Only a selection value outside these four
      // cases leaves the glyph null.
      switch( state.Selection )
      {
        case RowHeaderState.SubStateSelection.Edit:
          rowHeaderSelectionGlyphPaintable = this.RowHeaderSelectionGlyph.Edit;
          break;

        case RowHeaderState.SubStateSelection.Insert:
          rowHeaderSelectionGlyphPaintable = this.RowHeaderSelectionGlyph.Insert;
          break;

        case RowHeaderState.SubStateSelection.Current:
          rowHeaderSelectionGlyphPaintable = this.RowHeaderSelectionGlyph.Current;
          break;

        case RowHeaderState.SubStateSelection.Unspecified:
          rowHeaderSelectionGlyphPaintable = this.RowHeaderSelectionGlyph.Idle;
          break;
      }
    }

    /// <summary>
    /// The border is painted first and the glyph second, so the glyph lands on top of the border.
    /// An empty glyph rectangle skips the glyph. A rectangle with zero size from
    /// CalculateRowHeaderRectangles, for example when selectionGlyphSize is 0, is therefore never
    /// drawn.
    /// </summary>
    public virtual void PaintRowHeader(
      Graphics graphics,
      Rectangle rectangle,
      RowHeaderState state,
      double opacity,
      Rectangle glyphRectangle
      )
    {
      IPaintable rowHeaderSelectionGlyphPaintable;
      IPaintable rowHeaderBorderPaintable;

      this.SelectRowHeaderPaintables(
        state,
        out rowHeaderSelectionGlyphPaintable,
        out rowHeaderBorderPaintable
        );

      rowHeaderBorderPaintable.Paint( graphics, rectangle, opacity );

      if( !glyphRectangle.IsEmpty )
        rowHeaderSelectionGlyphPaintable.Paint( graphics, glyphRectangle, opacity );
    }

    /// <summary>
    /// Adds a background image with its alignment and style, which go only to the border paintable;
    /// the glyph receives colours and opacity only. The glyph is drawn only when both its rectangle
    /// is non-empty and a paintable was selected.
    /// </summary>
    public virtual void PaintRowHeader(
      Graphics graphics,
      Rectangle rectangle,
      RowHeaderState state,
      Color foreColor,
      Color backColor,
      Image backGroundImage,
      ContentAlignment backGroundImageAlignment,
      ImageStyle backGroundImageStyle,
      double opacity,
      Rectangle glyphRectangle
      )
    {
      IPaintable rowHeaderSelectionGlyphPaintable;
      IPaintable rowHeaderBorderPaintable;

      this.SelectRowHeaderPaintables(
        state,
        out rowHeaderSelectionGlyphPaintable,
        out rowHeaderBorderPaintable
        );

      rowHeaderBorderPaintable.Paint( graphics, rectangle, foreColor, backColor,
        backGroundImage, backGroundImageAlignment, backGroundImageStyle, true, opacity );

      if( !glyphRectangle.IsEmpty && rowHeaderSelectionGlyphPaintable != null )
        rowHeaderSelectionGlyphPaintable.Paint( graphics, glyphRectangle, foreColor, backColor, opacity );

    }

    /// <summary>
    /// Colour-only variant. It uses the same null and empty guard as the image overload before
    /// drawing the glyph.
    /// </summary>
    public virtual void PaintRowHeader(
      Graphics graphics,
      Rectangle rectangle,
      RowHeaderState state,
      Color foreColor,
      Color backColor,
      double opacity,
      Rectangle glyphRectangle
      )
    {
      IPaintable rowHeaderSelectionGlyphPaintable;
      IPaintable rowHeaderBorderPaintable;

      this.SelectRowHeaderPaintables(
        state,
        out rowHeaderSelectionGlyphPaintable,
        out rowHeaderBorderPaintable
        );

      rowHeaderBorderPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );

      if( !glyphRectangle.IsEmpty && rowHeaderSelectionGlyphPaintable != null )
        rowHeaderSelectionGlyphPaintable.Paint( graphics, glyphRectangle, foreColor, backColor, opacity );

    }

    /// <summary>
    /// Returns a new Margins of one unit on each side on every call.
    /// </summary>
    public static Margins RowHeaderBackgroundMargins()
    {
      return new Margins( 1, 1, 1, 1 );
    }

    /// <summary>
    /// Always paints at full opacity, 1.0. Use the colour overload to fade the background.
    /// </summary>
    public virtual void PaintRowHeaderBackground(
      Graphics graphics,
      Rectangle rectangle
      )
    {
      this.RowHeaderBackground.Idle.Paint( graphics, rectangle, 1.0 );
    }

    public virtual void PaintRowHeaderBackground(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      this.RowHeaderBackground.Idle.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region check box painters

    /// <summary>
    /// Places a fixed 13 by 13 box inside rectangle according to alignment. The Left and Right
    /// alignments are mirrored first when the layout is right-to-left. state and flatStyle do not
    /// change the result.
    /// </summary>
    public virtual void CalculateCheckBoxRectangles(
      Rectangle rectangle,
      CheckBoxState state,
      FlatStyle flatStyle,
      ContentAlignment alignment,
      RightToLeft rightToLeft,
      out Rectangle checkBoxRectangle
      )
    {
      checkBoxRectangle = rectangle;

      // Mirrors only the six Left and Right alignments. The three Center alignments are symmetric
      // and pass through unchanged. With RightToLeft.Yes, TopLeft therefore places the box at
      // rectangle.Right - 13.
      if( rightToLeft == RightToLeft.Yes )
      {
        switch( alignment )
        {
          case ContentAlignment.TopLeft:
            {
              alignment = ContentAlignment.TopRight;
              break;
            }
          case ContentAlignment.TopRight:
            {
              alignment = ContentAlignment.TopLeft;
              break;
            }
          case ContentAlignment.MiddleLeft:
            {
              alignment = ContentAlignment.MiddleRight;
              break;
            }
          case ContentAlignment.MiddleRight:
            {
              alignment = ContentAlignment.MiddleLeft;
              break;
            }
          case ContentAlignment.BottomLeft:
            {
              alignment = ContentAlignment.BottomRight;
              break;
            }
          case ContentAlignment.BottomRight:
            {
              alignment = ContentAlignment.BottomLeft;
              break;
            }

        }
      }

      // Uses integer halves of the spare space. For a rectangle at (10,20) sized 50 by 30 with
      // MiddleRight: X = 60 - 13 = 47 and Y = 20 + (30 - 13) / 2 = 28. With RightToLeft.Yes the
      // same alignment becomes MiddleLeft, which gives X = 10.
      switch( alignment )
      {
        case ContentAlignment.BottomCenter:
          {
            checkBoxRectangle.X = rectangle.X + ( ( rectangle.Width - 13 ) / 2 );
            checkBoxRectangle.Y = rectangle.Bottom - 13;
            break;
          }
        case ContentAlignment.BottomLeft:
          {
            checkBoxRectangle.X = rectangle.X;
            checkBoxRectangle.Y = rectangle.Bottom - 13;
            break;
          }
        case ContentAlignment.BottomRight:
          {
            checkBoxRectangle.X = rectangle.Right - 13;
            checkBoxRectangle.Y = rectangle.Bottom - 13;
            break;
          }
        case ContentAlignment.MiddleCenter:
          {
            checkBoxRectangle.X = rectangle.X + ( ( rectangle.Width - 13 ) / 2 );
            checkBoxRectangle.Y = rectangle.Y + ( ( rectangle.Height - 13 ) / 2 );
            break;
          }
        // MiddleLeft shares its body with default, so any ContentAlignment value not listed places
        // the box at the left edge, centred vertically.
        case ContentAlignment.MiddleLeft:
        default:
          {
            checkBoxRectangle.X = rectangle.X;
            checkBoxRectangle.Y = rectangle.Y + ( ( rectangle.Height - 13 ) / 2 );
            break;
          }
        case ContentAlignment.MiddleRight:
          {
            checkBoxRectangle.X = rectangle.Right - 13;
            checkBoxRectangle.Y = rectangle.Y + ( ( rectangle.Height - 13 ) / 2 );
            break;
          }
        case ContentAlignment.TopCenter:
          {
            checkBoxRectangle.X = rectangle.X + ( ( rectangle.Width - 13 ) / 2 );
            checkBoxRectangle.Y = rectangle.Y;
            break;
          }
        case ContentAlignment.TopLeft:
          {
            checkBoxRectangle.X = rectangle.X;
            checkBoxRectangle.Y = rectangle.Y;
            break;
          }
        case ContentAlignment.TopRight:
          {
            checkBoxRectangle.X = rectangle.Right - 13;
            checkBoxRectangle.Y = rectangle.Y;
            break;
          }
      }
      // The size is fixed whatever the rectangle's size. A rectangle smaller than 13 gives
      // negative centring offsets: a height of 9 yields (9 - 13) / 2 = -2, so the box starts 2
      // pixels above the rectangle.
      checkBoxRectangle.Width = 13;
      checkBoxRectangle.Height = 13;
    }

    /// <summary>
    /// First picks the style family: Flat and Popup get their own sets, and every other FlatStyle
    /// uses the standard one. Then the state picks a field from that family. The result starts as
    /// the standard set's Idle, so for any state value not listed the result is that Idle even when
    /// the flat or popup family was chosen.
    /// </summary>
    internal virtual void SelectCheckBoxPaintables(
      CheckBoxState state,
      FlatStyle flatStyle,
      out IPaintable checkBoxPaintable
      )
    {
      checkBoxPaintable = this.CheckBox.Idle;

      Theme.CheckBoxStates checkBoxStates;
      switch( flatStyle )
      {
        case FlatStyle.Flat:
          checkBoxStates = this.CheckBoxFlat;
          break;

        case FlatStyle.Popup:
          checkBoxStates = this.CheckBoxPopup;
          break;

        default:
          checkBoxStates = this.CheckBox;
          break;
      }

      switch( state )
      {
        case CheckBoxState.Checked:
          checkBoxPaintable = checkBoxStates.Checked;
          break;

        case CheckBoxState.CheckedDisabled:
          checkBoxPaintable = checkBoxStates.CheckedDisabled;
          break;

        case CheckBoxState.CheckedDown:
          checkBoxPaintable = checkBoxStates.CheckedDown;
          break;

        case CheckBoxState.CheckedOver:
          checkBoxPaintable = checkBoxStates.CheckedOver;
          break;

        case CheckBoxState.Disabled:
          checkBoxPaintable = checkBoxStates.Disabled;
          break;

        case CheckBoxState.Down:
          checkBoxPaintable = checkBoxStates.Down;
          break;

        case CheckBoxState.Mixed:
          checkBoxPaintable = checkBoxStates.Mixed;
          break;

        case CheckBoxState.MixedDisabled:
          checkBoxPaintable = checkBoxStates.MixedDisabled;
          break;

        case CheckBoxState.MixedDown:
          checkBoxPaintable = checkBoxStates.MixedDown;
          break;

        case CheckBoxState.MixedOver:
          checkBoxPaintable = checkBoxStates.MixedOver;
          break;

        case CheckBoxState.Over:
          checkBoxPaintable = checkBoxStates.Over;
          break;
      }
    }

    /// <summary>
    /// The rectangle is painted exactly as passed; CalculateCheckBoxRectangles is the method that
    /// produces a 13 by 13 box for it. The paintable is not checked for null, so the Init overload
    /// for the chosen family has to fill every field a state can select.
    /// </summary>
    public virtual void PaintCheckBox(
      Graphics graphics,
      Rectangle rectangle,
      CheckBoxState state,
      FlatStyle flatStyle,
      ContentAlignment alignment,
      double opacity
      )
    {
      IPaintable checkBoxPaintable;
      this.SelectCheckBoxPaintables( state, flatStyle, out checkBoxPaintable );
      checkBoxPaintable.Paint( graphics, rectangle, opacity );
    }

    public virtual void PaintCheckBox(
      Graphics graphics,
      Rectangle rectangle,
      CheckBoxState state,
      FlatStyle flatStyle,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable checkBoxPaintable;
      this.SelectCheckBoxPaintables( state, flatStyle, out checkBoxPaintable );
      checkBoxPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region column header painters

    /// <summary>
    /// A property rather than a method like the other margin helpers. Each read returns a new
    /// Margins of one unit on each side.
    /// </summary>
    public static Margins ColumnHeaderMargins
    {
      get
      {
        return new Margins( 1, 1, 1, 1 );
      }
    }

    /// <summary>
    /// Starts the text area as rectangle with ColumnHeaderMargins removed. When the column is
    /// sorted and the header is big enough, it carves out a square glyph beside the text. The
    /// glyph's X and Y come from the full rectangle, while the text area's width and X come from
    /// the margin-reduced one.
    /// </summary>
    public virtual void CalculateColumnHeaderRectangles(
      Rectangle rectangle,
      SortedColumnHeaderState state,
      RightToLeft rightToLeft,
      int sortingGlyphSize,
      out Rectangle textClientRectangle,
      out Rectangle glyphRectangle
      )
    {
      textClientRectangle = Theme.ColumnHeaderMargins.RemoveFrom( rectangle );
      glyphRectangle = Rectangle.Empty;

      switch( state.Sorting )
      {
        case SortedColumnHeaderState.SubStateSorting.Ascending:
        case SortedColumnHeaderState.SubStateSorting.Descending:
          {
            // The glyph takes its own size plus 5 pixels, and is placed only when the header is
            // wider and taller than that. Example: rectangle at (0,0) sized 100 by 20 with a glyph
            // size of 8 gives a border size of 13 and Y = 0 + (10 - 4) = 6. The text width goes
            // from 98 to 85. With Left alignment the glyph X is 100 - 13 = 87. With Right
            // alignment X = 4, and the text X moves right by 13.
            int glyphBorderSize = sortingGlyphSize + 5;
            if( rectangle.Width > glyphBorderSize && rectangle.Height > glyphBorderSize )
            {
              glyphRectangle.Y = rectangle.Top + ( ( rectangle.Height / 2 ) - ( sortingGlyphSize / 2 ) );
              glyphRectangle.Width = sortingGlyphSize;
              glyphRectangle.Height = sortingGlyphSize;
              textClientRectangle.Width -= glyphBorderSize;

              switch( state.Alignment )
              {
                case SortedColumnHeaderState.SubStateTextAlignment.Unspecified:
                case SortedColumnHeaderState.SubStateTextAlignment.Left:
                  glyphRectangle.X = rectangle.Right - glyphBorderSize;
                  break;

                case SortedColumnHeaderState.SubStateTextAlignment.Right:
                  glyphRectangle.X = rectangle.Left + 4;
                  textClientRectangle.X += glyphBorderSize;
                  break;
              }
            }
            break;
          }
      }

      // Shifts both the text and the glyph by one pixel when the header is pressed, giving a
      // sunken look. An empty glyph rectangle is not moved, so it stays empty.
      if( state.UI == SortedColumnHeaderState.SubStateUI.Down )
      {
        textClientRectangle.Offset( 1, 1 );
        if( !glyphRectangle.IsEmpty )
          glyphRectangle.Offset( 1, 1 );
      }
    }

    /// <summary>
    /// Picks the border from the UI sub-state and then from the position, and picks the sort glyph
    /// from the sorting sub-state. A position value that no case handles keeps the Idle border. The
    /// glyph stays null unless the column is sorted ascending or descending.
    /// </summary>
    internal virtual void SelectColumnHeaderPaintables(
      SortedColumnHeaderState state,
      out IPaintable columnHeaderSortingGlyphPaintable,
      out IPaintable columnHeaderBorderPaintable
      )
    {
      columnHeaderSortingGlyphPaintable = null;
      columnHeaderBorderPaintable = this.ColumnHeaderBorder.Idle;

      switch( state.UI )
      {
        case SortedColumnHeaderState.SubStateUI.Over:
          columnHeaderBorderPaintable = this.ColumnHeaderBorder.Over;
          break;

        case SortedColumnHeaderState.SubStateUI.Down:
          columnHeaderBorderPaintable = this.ColumnHeaderBorder.Down;
          break;

        default:

          switch( state.Position )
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

            case SortedColumnHeaderState.SubStatePosition.LastAlone:
              columnHeaderBorderPaintable = this.ColumnHeaderBorder.LastAlone;
              break;
          }

          break;
      }

      // These are the same two sorting values for which CalculateColumnHeaderRectangles creates a
      // glyph rectangle, so a non-empty glyph rectangle from that method always comes with a
      // non-null glyph paintable.
      switch( state.Sorting )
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
    /// Border first, glyph on top. textClientRectangle is accepted for the caller's use but is not
    /// drawn here, since text is painted elsewhere. The glyph is guarded only by its rectangle,
    /// which relies on the rectangle/paintable pairing that CalculateColumnHeaderRectangles and
    /// SelectColumnHeaderPaintables produce together.
    /// </summary>
    public virtual void PaintColumnHeader(
      Graphics graphics,
      Rectangle rectangle,
      SortedColumnHeaderState state,
      double opacity,
      Rectangle textClientRectangle,
      Rectangle glyphRectangle
      )
    {
      IPaintable columnHeaderSortingGlyphPaintable;
      IPaintable columnHeaderBorderPaintable;

      this.SelectColumnHeaderPaintables(
        state,
        out columnHeaderSortingGlyphPaintable,
        out columnHeaderBorderPaintable
        );

      columnHeaderBorderPaintable.Paint( graphics, rectangle, opacity );

      if( !glyphRectangle.IsEmpty )
        columnHeaderSortingGlyphPaintable.Paint( graphics, glyphRectangle, opacity );
    }

    /// <summary>
    /// Colour variant. It also checks the glyph paintable for null, so it tolerates a glyph
    /// rectangle that did not come from CalculateColumnHeaderRectangles.
    /// </summary>
    public virtual void PaintColumnHeader(
      Graphics graphics,
      Rectangle rectangle,
      SortedColumnHeaderState state,
      Color foreColor,
      Color backColor,
      double opacity,
      Rectangle textClientRectangle,
      Rectangle glyphRectangle
      )
    {
      IPaintable columnHeaderSortingGlyphPaintable;
      IPaintable columnHeaderBorderPaintable;

      this.SelectColumnHeaderPaintables(
        state,
        out columnHeaderSortingGlyphPaintable,
        out columnHeaderBorderPaintable
        );

      columnHeaderBorderPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );

      if( !glyphRectangle.IsEmpty && columnHeaderSortingGlyphPaintable != null )
        columnHeaderSortingGlyphPaintable.Paint( graphics, glyphRectangle, foreColor, backColor, opacity );
    }

    /// <summary>
    /// The background image, its alignment and its style go only to the border paintable. The sort
    /// glyph is drawn with colours and opacity only.
    /// </summary>
    public virtual void PaintColumnHeader(
      Graphics graphics,
      Rectangle rectangle,
      SortedColumnHeaderState state,
      Color foreColor,
      Color backColor,
      Image backGroundImage,
      ContentAlignment backGroundImageAlignment,
      ImageStyle backGroundImageStyle,
      double opacity,
      Rectangle textClientRectangle,
      Rectangle glyphRectangle
      )
    {
      IPaintable columnHeaderSortingGlyphPaintable;
      IPaintable columnHeaderBorderPaintable;

      this.SelectColumnHeaderPaintables(
        state,
        out columnHeaderSortingGlyphPaintable,
        out columnHeaderBorderPaintable
        );

      columnHeaderBorderPaintable.Paint( graphics, rectangle, foreColor, backColor, backGroundImage, backGroundImageAlignment, backGroundImageStyle, true, opacity );

      if( !glyphRectangle.IsEmpty && columnHeaderSortingGlyphPaintable != null )
        columnHeaderSortingGlyphPaintable.Paint( graphics, glyphRectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region column header background painters

    /// <summary>
    /// Returns a new Margins of one unit on each side on every call.
    /// </summary>
    public static Margins ColumnHeaderBackgroundMargins()
    {
      return new Margins( 1, 1, 1, 1 );
    }

    /// <summary>
    /// Always paints the Idle background at full opacity.
    /// </summary>
    public virtual void PaintColumnHeaderBackground(
      Graphics graphics,
      Rectangle rectangle
      )
    {
      this.ColumnHeaderBackground.Idle.Paint( graphics, rectangle, 1.0 );
    }

    /// <summary>
    /// Same Idle background, drawn with the caller's colours and opacity.
    /// </summary>
    public virtual void PaintColumnHeaderBackground(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      this.ColumnHeaderBackground.Idle.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    /// <summary>
    /// Adds a background image to the Idle background paint. The same paintable is used as in the
    /// other two overloads.
    /// </summary>
    public virtual void PaintColumnHeaderBackground(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      Image backgroundImage,
      ContentAlignment backgroundImageAlignment,
      ImageStyle backgroundImageStyle,
      double opacity
      )
    {
      this.ColumnHeaderBackground.Idle.Paint( graphics, rectangle, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, true, opacity );
    }

    #endregion

    #region combo box painters

    /// <summary>
    /// The text area is the whole rectangle; the button is laid over it rather than cut out of it.
    /// The button is one pixel wider than the system vertical scroll bar, with a 1-pixel inset at
    /// the top and bottom. If the system reports 17 for a rectangle at (0,0) sized 120 by 21, the
    /// button is 18 by 19 at (101,1), ending one pixel inside the right edge. Right-to-left puts it
    /// at X = 2.
    /// </summary>
    public virtual void CalculateComboBoxRectangles(
      Rectangle rectangle,
      RightToLeft rightToLeft,
      out Rectangle textClientRectangle,
      out Rectangle buttonRectangle
      )
    {
      textClientRectangle = rectangle;

      buttonRectangle = Rectangle.Empty;
      buttonRectangle.Width = SystemInformation.VerticalScrollBarWidth + 1;
      buttonRectangle.Height = rectangle.Height - 2;

      if( rightToLeft == RightToLeft.Yes )
      {
        buttonRectangle.X = rectangle.Left + 2;
        buttonRectangle.Y = rectangle.Y + 1;
      }
      else
      {
        buttonRectangle.X = rectangle.Right - SystemInformation.VerticalScrollBarWidth - 2;
        buttonRectangle.Y = rectangle.Y + 1;
      }
    }

    /// <summary>
    /// Only the button follows the state: Disabled, Down and Over have their own looks, and any
    /// other value stays Idle. The border paintable is ComboBoxBorder.Idle for every state.
    /// </summary>
    internal virtual void SelectComboBoxPaintables( ComboBoxState state, out IPaintable comboBoxButtonPaintable, out IPaintable textPaintable )
    {
      comboBoxButtonPaintable = this.ComboBoxButton.Idle;
      textPaintable = this.ComboBoxBorder.Idle;

      switch( state )
      {
        case ComboBoxState.Disabled:
          comboBoxButtonPaintable = this.ComboBoxButton.Disabled;
          break;

        case ComboBoxState.Down:
          comboBoxButtonPaintable = this.ComboBoxButton.Down;
          break;

        case ComboBoxState.Over:
          comboBoxButtonPaintable = this.ComboBoxButton.Over;
          break;
      }
    }

    /// <summary>
    /// Paints the border before the button, so the button covers the part of the border it
    /// overlaps. This overload paints the border over textClientRectangle, and both rectangles are
    /// drawn without an emptiness check.
    /// </summary>
    public virtual void PaintComboBox(
      Graphics graphics,
      Rectangle rectangle,
      ComboBoxState state,
      double opacity,
      Rectangle textClientRectangle,
      Rectangle buttonRectangle
      )
    {
      IPaintable comboBoxButtonPaintable;
      IPaintable textPaintable;

      this.SelectComboBoxPaintables( state, out comboBoxButtonPaintable, out textPaintable );
      textPaintable.Paint( graphics, textClientRectangle, opacity );
      comboBoxButtonPaintable.Paint( graphics, buttonRectangle, opacity );
    }

    /// <summary>
    /// Unlike the opacity-only overload, the border here is painted over the whole rectangle, and
    /// textClientRectangle is not drawn into. The button still uses buttonRectangle.
    /// </summary>
    public virtual void PaintComboBox(
      Graphics graphics,
      Rectangle rectangle,
      ComboBoxState state,
      Color foreColor,
      Color backColor,
      double opacity,
      Rectangle textClientRectangle,
      Rectangle buttonRectangle
      )
    {
      IPaintable comboBoxButtonPaintable;
      IPaintable textPaintable;

      this.SelectComboBoxPaintables( state, out comboBoxButtonPaintable, out textPaintable );
      textPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );
      comboBoxButtonPaintable.Paint( graphics, buttonRectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region combo box button painters

    /// <summary>
    /// Same button arithmetic as CalculateComboBoxRectangles, without a text area. Changing one of
    /// the two methods without the other puts a standalone button and a combo box button in
    /// different places.
    /// </summary>
    public virtual void CalculateComboBoxButtonRectangles(
      Rectangle rectangle,
      RightToLeft rightToLeft,
      out Rectangle buttonRectangle
      )
    {
      buttonRectangle = Rectangle.Empty;
      buttonRectangle.Width = SystemInformation.VerticalScrollBarWidth + 1;
      buttonRectangle.Height = rectangle.Height - 2;

      if( rightToLeft == RightToLeft.Yes )
      {
        buttonRectangle.X = rectangle.Left + 2;
        buttonRectangle.Y = rectangle.Y + 1;
      }
      else
      {
        buttonRectangle.X = rectangle.Right - SystemInformation.VerticalScrollBarWidth - 2;
        buttonRectangle.Y = rectangle.Y + 1;
      }
    }

    /// <summary>
    /// Maps the button state onto the shared ComboBoxButton set. Any state other than Disabled,
    /// Down and Over gives Idle.
    /// </summary>
    internal virtual void SelectComboBoxButtonPaintables( ComboBoxButtonState state, out IPaintable ComboBoxButtonButtonPaintable )
    {
      ComboBoxButtonButtonPaintable = this.ComboBoxButton.Idle;

      switch( state )
      {
        case ComboBoxButtonState.Disabled:
          ComboBoxButtonButtonPaintable = this.ComboBoxButton.Disabled;
          break;

        case ComboBoxButtonState.Down:
          ComboBoxButtonButtonPaintable = this.ComboBoxButton.Down;
          break;

        case ComboBoxButtonState.Over:
          ComboBoxButtonButtonPaintable = this.ComboBoxButton.Over;
          break;
      }
    }

    /// <summary>
    /// Paints the chosen button look over the rectangle as passed, without an emptiness check.
    /// </summary>
    public virtual void PaintComboBoxButton(
      Graphics graphics,
      Rectangle rectangle,
      ComboBoxButtonState state,
      double opacity
      )
    {
      IPaintable comboBoxButtonButtonPaintable;

      this.SelectComboBoxButtonPaintables( state, out comboBoxButtonButtonPaintable );
      comboBoxButtonButtonPaintable.Paint( graphics, rectangle, opacity );
    }

    public virtual void PaintComboBoxButton(
      Graphics graphics,
      Rectangle rectangle,
      ComboBoxButtonState state,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable comboBoxButtonButtonPaintable;

      this.SelectComboBoxButtonPaintables( state, out comboBoxButtonButtonPaintable );
      comboBoxButtonButtonPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region vertical scroll bar painters

    /// <summary>
    /// Starts all six vertical pieces at Idle and changes only the piece the state names. The thumb
    /// and its gripper change together. Disabled is the only state that changes every piece, so a
    /// hovered up arrow, for example, leaves the shafts and thumb at Idle.
    /// </summary>
    internal virtual void SelectVerticalScrollBarPaintables(
      ScrollBarState state,
      out IPaintable upButtonPaintable,
      out IPaintable upShaftPaintable,
      out IPaintable thumbPaintable,
      out IPaintable gripperPaintable,
      out IPaintable downShaftPaintable,
      out IPaintable downButtonPaintable
      )
    {
      upButtonPaintable = this.ScrollUpButton.Idle;
      upShaftPaintable = this.ScrollShaftVertical.Idle;
      thumbPaintable = this.ScrollThumbVertical.Idle;
      gripperPaintable = this.ScrollGripperVertical.Idle;
      downShaftPaintable = this.ScrollShaftVertical.Idle;
      downButtonPaintable = this.ScrollDownButton.Idle;

      switch( state )
      {
        case ScrollBarState.Disabled:
          upButtonPaintable = this.ScrollUpButton.Disabled;
          upShaftPaintable = this.ScrollShaftVertical.Disabled;
          thumbPaintable = this.ScrollThumbVertical.Disabled;
          gripperPaintable = this.ScrollGripperVertical.Disabled;
          downShaftPaintable = this.ScrollShaftVertical.Disabled;
          downButtonPaintable = this.ScrollDownButton.Disabled;
          break;

        case ScrollBarState.PreviousButtonDown:
          upButtonPaintable = this.ScrollUpButton.Down;
          break;

        case ScrollBarState.PreviousButtonOver:
          upButtonPaintable = this.ScrollUpButton.Over;
          break;

        case ScrollBarState.NextButtonDown:
          downButtonPaintable = this.ScrollDownButton.Down;
          break;

        case ScrollBarState.NextButtonOver:
          downButtonPaintable = this.ScrollDownButton.Over;
          break;

        case ScrollBarState.NextShaftDown:
          downShaftPaintable = this.ScrollShaftVertical.Down;
          break;

        case ScrollBarState.NextShaftOver:
          downShaftPaintable = this.ScrollShaftVertical.Over;
          break;

        case ScrollBarState.PreviousShaftDown:
          upShaftPaintable = this.ScrollShaftVertical.Down;
          break;

        case ScrollBarState.PreviousShaftOver:
          upShaftPaintable = this.ScrollShaftVertical.Over;
          break;

        case ScrollBarState.ThumbDown:
          thumbPaintable = this.ScrollThumbVertical.Down;
          gripperPaintable = this.ScrollGripperVertical.Down;
          break;

        case ScrollBarState.ThumbOver:
          thumbPaintable = this.ScrollThumbVertical.Over;
          gripperPaintable = this.ScrollGripperVertical.Over;
          break;
      }
    }

    /// <summary>
    /// Lays out a vertical bar from a thumb offset in pixels rather than from a value, and returns
    /// the value that offset stands for. Here position is measured inside the track below the up
    /// button. The thumb height uses the same formula as CalculateVerticalScrollBarRectangles, so
    /// the returned value lines up with that method's thumb placement.
    /// </summary>
    public int CalculateVerticalScrollBarRectanglesFromThumbPosition(
      Rectangle rectangle,
      ScrollBarState state,
      int minimum,
      int maximum,
      int position,
      int largeChange,
      out Rectangle upButtonRectangle,
      out Rectangle upShaftRectangle,
      out Rectangle thumbRectangle,
      out Rectangle downShaftRectangle,
      out Rectangle downButtonRectangle
      )
    {
      if( maximum < minimum )
        throw new InvalidOperationException( " Attempt to describe a scroll bar failed. Reason: Max must be higher than Min. " );

      upButtonRectangle = Rectangle.Empty;
      upShaftRectangle = Rectangle.Empty;
      thumbRectangle = Rectangle.Empty;
      downShaftRectangle = Rectangle.Empty;
      downButtonRectangle = Rectangle.Empty;

      // largeChange is added to the span because the thumb stands for one page. The thumb's share
      // of the track is largeChange / (maximum - minimum + largeChange).
      int range = maximum - minimum + largeChange;

      int availableAreaSize = rectangle.Height - ( 2 * SystemInformation.VerticalScrollBarArrowHeight );
      int runningY = rectangle.Y;

      // The thumb is never shorter than 8 pixels. For an arrow height of 17, a 100-pixel bar gives
      // a 66-pixel track; with minimum 0, maximum 90 and largeChange 10, round(66 * 10 / 100) = 7
      // is raised to 8.
      int thumbHeight = Math.Max( 8, (int)Math.Round( (double)availableAreaSize * (double)largeChange / range ) );
      int thumbPosition = position;
      int thumbSpaceLeft = availableAreaSize - thumbHeight - thumbPosition;

      // Negative offsets are raised to 0 for the shaft layout and the return value. thumbPosition
      // and thumbSpaceLeft above keep the value as passed.
      if( position < 0 )
        position = 0;

      // upButton
      upButtonRectangle.X = rectangle.X;
      upButtonRectangle.Y = runningY;
      upButtonRectangle.Height = SystemInformation.VerticalScrollBarArrowHeight;
      upButtonRectangle.Width = rectangle.Width;

      runningY += upButtonRectangle.Height;

      // In the disabled state no thumb rectangle is produced; the space goes to the up shaft
      // instead.
      if( (int)state == (int)ScrollBarState.Disabled )
      {
        // upShaft
        upShaftRectangle.X = rectangle.X;
        upShaftRectangle.Y = runningY;
        upShaftRectangle.Height = position + thumbHeight + thumbPosition;
        upShaftRectangle.Width = rectangle.Width;
        runningY += position + thumbHeight + thumbPosition;
      }
      else
      {
        // upShaft
        if( position > 0 )
        {
          upShaftRectangle.X = rectangle.X;
          upShaftRectangle.Y = runningY;
          upShaftRectangle.Height = position;
          upShaftRectangle.Width = rectangle.Width;
          runningY += position;
        }

        // thumb
        if( rectangle.Height - ( 2 * upButtonRectangle.Height ) > 8 )
        {
          thumbRectangle.X = rectangle.X;
          thumbRectangle.Y = runningY;
          thumbRectangle.Height = thumbHeight;
          thumbRectangle.Width = rectangle.Width;
          runningY += thumbHeight;
        }
        else
        {
          thumbSpaceLeft += thumbHeight;
        }
      }

      // downShaft
      if( thumbSpaceLeft > 0 )
      {
        downShaftRectangle.X = rectangle.X;
        downShaftRectangle.Y = runningY;
        downShaftRectangle.Height = thumbSpaceLeft;
        downShaftRectangle.Width = rectangle.Width;
        runningY += thumbPosition;
      }

      // The down button is always pinned to the bottom edge, whatever the running Y has reached.
      downButtonRectangle.X = rectangle.X;
      downButtonRectangle.Y = rectangle.Y + rectangle.Height - SystemInformation.VerticalScrollBarArrowHeight;
      downButtonRectangle.Height = SystemInformation.VerticalScrollBarArrowHeight;
      downButtonRectangle.Width = rectangle.Width;

      // Maps the pixel offset back onto the value span with integer division. In the example above
      // the thumb range is 66 - 8 = 58, so an offset of 29 returns 90 * 29 / 58 = 45. The result
      // is relative to minimum, and 0 is returned when the thumb fills the track.
      int thumbRange = availableAreaSize - thumbHeight;
      if( thumbRange <= 0 )
        return 0;

      return ( ( maximum - minimum ) * position ) / ( thumbRange );
    }

    /// <summary>
    /// Lays out a vertical bar from a value: up button, shaft above the thumb, thumb, shaft below
    /// it and down button, stacked through runningY. The thumb size reflects largeChange, and its
    /// offset reflects where position sits between minimum and maximum. rightToLeft does not change
    /// a vertical layout.
    /// </summary>
    public virtual void CalculateVerticalScrollBarRectangles(
      Rectangle rectangle,
      ScrollBarState state,
      RightToLeft rightToLeft,
      int minimum,
      int maximum,
      int position,
      int largeChange,
      out Rectangle upButtonRectangle,
      out Rectangle upShaftRectangle,
      out Rectangle thumbRectangle,
      out Rectangle downShaftRectangle,
      out Rectangle downButtonRectangle
      )
    {
      if( maximum < minimum )
        throw new InvalidOperationException( " Attempt to describe a scroll bar failed. Reason: Max must be higher than Min. " );

      // A position below minimum throws, while one above maximum is clamped. Scrolling past the
      // end is therefore tolerated, but scrolling past the start is not.
      if( position < minimum )
        throw new InvalidOperationException( " Attempt to describe a scroll bar failed. Reason: position must be between the minimum and maximum - largeChange." );

      if( position > maximum )
        position = maximum;

      upButtonRectangle = Rectangle.Empty;
      upShaftRectangle = Rectangle.Empty;
      thumbRectangle = Rectangle.Empty;
      downShaftRectangle = Rectangle.Empty;
      downButtonRectangle = Rectangle.Empty;

      // Example with an arrow height of 17, a 100-pixel bar, range 0 to 90, largeChange 10 and
      // position 45. The track is 66, the thumb max(8, round(6.6)) = 8, and the offset (66 - 8) *
      // 45 / 90 = 29. That leaves 66 - 8 - 29 = 29 below. The pieces run Y 0 to 17, 17 to 46, 46
      // to 54, 54 to 83 and 83 to 100.
      int range = maximum - minimum;

      int availableAreaSize = rectangle.Height - ( 2 * SystemInformation.VerticalScrollBarArrowHeight );
      int thumbHeight = Math.Max( 8, (int)Math.Round( (double)availableAreaSize * (double)largeChange / ( range + largeChange ) ) );
      int thumbPosition = (int)( (double)( availableAreaSize - thumbHeight ) * (double)( position - minimum ) / range );
      int thumbSpaceLeft = availableAreaSize - thumbHeight - thumbPosition;
      int runningY = rectangle.Y;

      // upButton
      upButtonRectangle.X = rectangle.X;
      upButtonRectangle.Y = runningY;
      upButtonRectangle.Height = SystemInformation.VerticalScrollBarArrowHeight;
      upButtonRectangle.Width = rectangle.Width;

      runningY += upButtonRectangle.Height;

      // When disabled, the up shaft covers the whole track and the thumb and down shaft stay
      // empty, so the bar paints as one plain shaft between its arrows.
      if( (int)state == (int)ScrollBarState.Disabled )
      {
        // upShaft
        upShaftRectangle.X = rectangle.X;
        upShaftRectangle.Y = runningY;
        upShaftRectangle.Height = rectangle.Height - SystemInformation.VerticalScrollBarArrowHeight * 2;
        upShaftRectangle.Width = rectangle.Width;
        runningY += position + thumbHeight + thumbPosition;
      }
      else
      {
        // upShaft
        if( position > minimum )
        {
          upShaftRectangle.Y = runningY;
          upShaftRectangle.X = rectangle.X;
          upShaftRectangle.Height = thumbPosition;
          upShaftRectangle.Width = rectangle.Width;
          runningY += thumbPosition;
        }

        // thumb
        if( (int)state != (int)Xceed.UI.ScrollBarState.Disabled && rectangle.Height - ( 2 * upButtonRectangle.Height ) > 8 )
        {
          thumbRectangle.X = rectangle.X;
          thumbRectangle.Y = runningY;
          thumbRectangle.Height = thumbHeight;
          thumbRectangle.Width = rectangle.Width;
          runningY += thumbHeight;
        }
        else
          thumbSpaceLeft += thumbHeight;

        // downShaft
        if( position < maximum )
        {
          downShaftRectangle.X = rectangle.X;
          downShaftRectangle.Y = runningY;
          downShaftRectangle.Height = thumbSpaceLeft;
          downShaftRectangle.Width = rectangle.Width;
        }
      }

      downButtonRectangle.X = rectangle.X;
      downButtonRectangle.Y = rectangle.Y + rectangle.Height - SystemInformation.VerticalScrollBarArrowHeight;
      downButtonRectangle.Height = SystemInformation.VerticalScrollBarArrowHeight;
      downButtonRectangle.Width = rectangle.Width;
    }

    /// <summary>
    /// Paints the pieces top to bottom, skipping any empty rectangle, so the pieces the Calculate
    /// methods leave empty are simply not drawn. The gripper is drawn over the full thumb
    /// rectangle, on top of the thumb.
    /// </summary>
    public virtual void PaintVerticalScrollBar(
      Graphics graphics,
      Rectangle rectangle,
      ScrollBarState state,
      double opacity,
      Rectangle upButtonRectangle,
      Rectangle upShaftRectangle,
      Rectangle thumbRectangle,
      Rectangle downShaftRectangle,
      Rectangle downButtonRectangle
      )
    {
      IPaintable upButtonPaintable;
      IPaintable upShaftPaintable;
      IPaintable thumbPaintable;
      IPaintable gripperPaintable;
      IPaintable downShaftPaintable;
      IPaintable downButtonPaintable;

      this.SelectVerticalScrollBarPaintables( state, out upButtonPaintable, out upShaftPaintable, out thumbPaintable, out gripperPaintable, out downShaftPaintable, out downButtonPaintable );

      if( !upButtonRectangle.IsEmpty )
        upButtonPaintable.Paint( graphics, upButtonRectangle, opacity );

      if( !upShaftRectangle.IsEmpty )
        upShaftPaintable.Paint( graphics, upShaftRectangle, opacity );

      if( !thumbRectangle.IsEmpty )
      {
        thumbPaintable.Paint( graphics, thumbRectangle, opacity );
        // The gripper appears only when the thumb is taller than 20 pixels, so a short thumb shows
        // no grip marks.
        if( thumbRectangle.Height > 20 )
          gripperPaintable.Paint( graphics, thumbRectangle, opacity );
      }

      if( !downShaftRectangle.IsEmpty )
        downShaftPaintable.Paint( graphics, downShaftRectangle, opacity );

      if( !downButtonRectangle.IsEmpty )
        downButtonPaintable.Paint( graphics, downButtonRectangle, opacity );
    }

    /// <summary>
    /// Colour variant. It draws the gripper whenever the thumb rectangle is non-empty, with no
    /// minimum height.
    /// </summary>
    public virtual void PaintVerticalScrollBar(
      Graphics graphics,
      Rectangle rectangle,
      ScrollBarState state,
      Color foreColor,
      Color backColor,
      double opacity,
      Rectangle upButtonRectangle,
      Rectangle upShaftRectangle,
      Rectangle thumbRectangle,
      Rectangle downShaftRectangle,
      Rectangle downButtonRectangle
      )
    {
      IPaintable upButtonPaintable;
      IPaintable upShaftPaintable;
      IPaintable thumbPaintable;
      IPaintable gripperPaintable;
      IPaintable downShaftPaintable;
      IPaintable downButtonPaintable;

      this.SelectVerticalScrollBarPaintables( state, out upButtonPaintable, out upShaftPaintable, out thumbPaintable, out gripperPaintable, out downShaftPaintable, out downButtonPaintable );

      if( !upButtonRectangle.IsEmpty )
        upButtonPaintable.Paint( graphics, upButtonRectangle, foreColor, backColor, opacity );

      if( !upShaftRectangle.IsEmpty )
        upShaftPaintable.Paint( graphics, upShaftRectangle, foreColor, backColor, opacity );

      if( !thumbRectangle.IsEmpty )
      {
        thumbPaintable.Paint( graphics, thumbRectangle, foreColor, backColor, opacity );
        gripperPaintable.Paint( graphics, thumbRectangle, foreColor, backColor, opacity );
      }

      if( !downShaftRectangle.IsEmpty )
        downShaftPaintable.Paint( graphics, downShaftRectangle, foreColor, backColor, opacity );

      if( !downButtonRectangle.IsEmpty )
        downButtonPaintable.Paint( graphics, downButtonRectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region horizontal scroll bar painters

    /// <summary>
    /// Horizontal twin of SelectVerticalScrollBarPaintables. Previous maps to the left pieces and
    /// Next to the right ones, and the unsuffixed shaft, thumb and gripper sets are used.
    /// </summary>
    internal virtual void SelectHorizontalScrollBarPaintables(
      ScrollBarState state,
      out IPaintable leftButtonPaintable,
      out IPaintable leftShaftPaintable,
      out IPaintable thumbPaintable,
      out IPaintable gripperPaintable,
      out IPaintable rightShaftPaintable,
      out IPaintable rightButtonPaintable
      )
    {
      leftButtonPaintable = this.ScrollLeftButton.Idle;
      leftShaftPaintable = this.ScrollShaft.Idle;
      thumbPaintable = this.ScrollThumb.Idle;
      gripperPaintable = this.ScrollGripper.Idle;
      rightShaftPaintable = this.ScrollShaft.Idle;
      rightButtonPaintable = this.ScrollRightButton.Idle;

      switch( state )
      {
        case ScrollBarState.Disabled:
          leftButtonPaintable = this.ScrollLeftButton.Disabled;
          leftShaftPaintable = this.ScrollShaft.Disabled;
          thumbPaintable = this.ScrollThumb.Disabled;
          gripperPaintable = this.ScrollGripper.Disabled;
          rightShaftPaintable = this.ScrollShaft.Disabled;
          rightButtonPaintable = this.ScrollRightButton.Disabled;
          break;

        case ScrollBarState.PreviousButtonDown:
          leftButtonPaintable = this.ScrollLeftButton.Down;
          break;

        case ScrollBarState.PreviousButtonOver:
          leftButtonPaintable = this.ScrollLeftButton.Over;
          break;

        case ScrollBarState.NextButtonDown:
          rightButtonPaintable = this.ScrollRightButton.Down;
          break;

        case ScrollBarState.NextButtonOver:
          rightButtonPaintable = this.ScrollRightButton.Over;
          break;

        case ScrollBarState.NextShaftDown:
          rightShaftPaintable = this.ScrollShaft.Down;
          break;

        case ScrollBarState.NextShaftOver:
          rightShaftPaintable = this.ScrollShaft.Over;
          break;

        case ScrollBarState.PreviousShaftDown:
          leftShaftPaintable = this.ScrollShaft.Down;
          break;

        case ScrollBarState.PreviousShaftOver:
          leftShaftPaintable = this.ScrollShaft.Over;
          break;

        case ScrollBarState.ThumbDown:
          thumbPaintable = this.ScrollThumb.Down;
          gripperPaintable = this.ScrollGripper.Down;
          break;

        case ScrollBarState.ThumbOver:
          thumbPaintable = this.ScrollThumb.Over;
          gripperPaintable = this.ScrollGripper.Over;
          break;
      }
    }

    /// <summary>
    /// Horizontal twin of the vertical pixel-offset layout: position is a pixel offset inside the
    /// track after the left button, and the return value is the value it stands for. Example with
    /// an arrow width of 17, a 200-pixel bar, range 0 to 100 and largeChange 20: the track is 166
    /// and the thumb round(166 * 20 / 120) = 28. An offset of 69 returns 100 * 69 / 138 = 50.
    /// </summary>
    public int CalculateHorizontalScrollBarRectanglesFromThumbPosition(
      Rectangle rectangle,
      ScrollBarState state,
      int minimum,
      int maximum,
      int position,
      int largeChange,
      out Rectangle leftButtonRectangle,
      out Rectangle leftShaftRectangle,
      out Rectangle thumbRectangle,
      out Rectangle rightShaftRectangle,
      out Rectangle rightButtonRectangle
      )
    {
      if( maximum < minimum )
        throw new InvalidOperationException( " Attempt to describe a scroll bar failed. Reason: Max must be higher than Min. " );

      leftButtonRectangle = Rectangle.Empty;
      leftShaftRectangle = Rectangle.Empty;
      thumbRectangle = Rectangle.Empty;
      rightShaftRectangle = Rectangle.Empty;
      rightButtonRectangle = Rectangle.Empty;

      int range = maximum - minimum + largeChange;

      int availableAreaSize = rectangle.Width - ( 2 * SystemInformation.HorizontalScrollBarArrowWidth );
      int runningX = rectangle.X;

      int thumbWidth = Math.Max( 8, (int)Math.Round( (double)availableAreaSize * (double)largeChange / range ) );
      int thumbPosition = position;
      int thumbSpaceLeft = availableAreaSize - thumbWidth - thumbPosition;

      if( position < 0 )
        position = 0;

      // leftButton
      leftButtonRectangle.X = runningX;
      leftButtonRectangle.Y = rectangle.Y;
      leftButtonRectangle.Height = rectangle.Height;
      leftButtonRectangle.Width = SystemInformation.HorizontalScrollBarArrowWidth;

      runningX += leftButtonRectangle.Width;

      // When disabled, the left shaft width is position + thumbWidth + thumbSpaceLeft. With a
      // non-negative position this adds up to the whole track width, and no thumb or right shaft
      // is produced.
      if( (int)state == (int)ScrollBarState.Disabled )
      {
        // leftShaft
        leftShaftRectangle.X = runningX;
        leftShaftRectangle.Y = rectangle.Y;
        leftShaftRectangle.Height = rectangle.Height;
        leftShaftRectangle.Width = position + thumbWidth + thumbSpaceLeft;
        runningX += position + thumbWidth + thumbSpaceLeft;
      }
      else
      {
        // leftShaft
        if( position > 0 )
        {
          leftShaftRectangle.X = runningX;
          leftShaftRectangle.Y = rectangle.Y;
          leftShaftRectangle.Height = rectangle.Height;
          leftShaftRectangle.Width = position;
          runningX += position;
        }

        // thumb
        if( (int)state != (int)Xceed.UI.ScrollBarState.Disabled && rectangle.Width - ( 2 * leftButtonRectangle.Width ) > 8 )
        {
          thumbRectangle.X = runningX;
          thumbRectangle.Y = rectangle.Y;
          thumbRectangle.Height = rectangle.Height;
          thumbRectangle.Width = thumbWidth;
          runningX += thumbWidth;
        }
        else
          thumbSpaceLeft += thumbWidth;

        // rightShaft
        if( thumbSpaceLeft > 0 )
        {
          rightShaftRectangle.X = runningX;
          rightShaftRectangle.Y = rectangle.Y;
          rightShaftRectangle.Height = rectangle.Height;
          rightShaftRectangle.Width = thumbSpaceLeft;
          runningX += thumbSpaceLeft;
        }
      }

      // The right button is pinned to the right edge, independent of runningX.
      rightButtonRectangle.X = rectangle.X + rectangle.Width - SystemInformation.HorizontalScrollBarArrowWidth;
      rightButtonRectangle.Y = rectangle.Y;
      rightButtonRectangle.Height = rectangle.Height;
      rightButtonRectangle.Width = SystemInformation.HorizontalScrollBarArrowWidth;

      int thumbRange = availableAreaSize - thumbWidth;
      if( thumbRange <= 0 )
        return 0;

      return ( ( maximum - minimum ) * position ) / ( thumbRange );
    }

    /// <summary>
    /// Horizontal twin of CalculateVerticalScrollBarRectangles, laid out left to right through
    /// runningX. rightToLeft does not mirror the layout. Example with an arrow width of 17, a
    /// 200-pixel bar, range 0 to 100, largeChange 20 and position 50: the thumb is 28, its offset
    /// 138 * 50 / 100 = 69 and the space after it 69. The pieces run X 0 to 17, 17 to 86, 86 to
    /// 114, 114 to 183 and 183 to 200.
    /// </summary>
    public virtual void CalculateHorizontalScrollBarRectangles(
      Rectangle rectangle,
      ScrollBarState state,
      RightToLeft rightToLeft,
      int minimum,
      int maximum,
      int position,
      int largeChange,
      out Rectangle leftButtonRectangle,
      out Rectangle leftShaftRectangle,
      out Rectangle thumbRectangle,
      out Rectangle rightShaftRectangle,
      out Rectangle rightButtonRectangle
      )
    {
      if( maximum < minimum )
        throw new InvalidOperationException( " Attempt to describe a scroll bar failed. Reason: Max must be higher than Min. " );

      // Below minimum throws and above maximum is clamped, matching the vertical method.
      if( position < minimum )
        throw new InvalidOperationException( " Attempt to describe a scroll bar failed. Reason: position must be between the minimum and maximum - largeChange." );

      if( position > maximum )
        position = maximum;

      leftButtonRectangle = Rectangle.Empty;
      leftShaftRectangle = Rectangle.Empty;
      thumbRectangle = Rectangle.Empty;
      rightShaftRectangle = Rectangle.Empty;
      rightButtonRectangle = Rectangle.Empty;

      int range = maximum - minimum;

      int availableAreaSize = rectangle.Width - ( 2 * SystemInformation.HorizontalScrollBarArrowWidth );
      int thumbWidth = Math.Max( 8, (int)Math.Round( (double)availableAreaSize * (double)largeChange / ( range + largeChange ) ) );
      int thumbPosition = (int)( (double)( availableAreaSize - thumbWidth ) * (double)( position - minimum ) / range );
      int thumbSpaceLeft = availableAreaSize - thumbWidth - thumbPosition;
      int runningX = rectangle.X;

      // leftButton
      leftButtonRectangle.X = runningX;
      leftButtonRectangle.Y = rectangle.Y;
      leftButtonRectangle.Height = rectangle.Height;
      leftButtonRectangle.Width = SystemInformation.HorizontalScrollBarArrowWidth;

      runningX += leftButtonRectangle.Width;

      // Disabled makes the left shaft span the whole track between the arrows. The thumb and right
      // shaft stay empty.
      if( (int)state == (int)ScrollBarState.Disabled )
      {
        // leftShaft
        leftShaftRectangle.X = runningX;
        leftShaftRectangle.Y = rectangle.Y;
        leftShaftRectangle.Height = rectangle.Height;
        leftShaftRectangle.Width = rectangle.Width - SystemInformation.HorizontalScrollBarArrowWidth * 2;
        runningX += position + thumbWidth + thumbSpaceLeft;
      }
      else
      {
        // leftShaft
        if( position > minimum )
        {
          leftShaftRectangle.Y = rectangle.Y;
          leftShaftRectangle.X = runningX;
          leftShaftRectangle.Height = rectangle.Height;
          leftShaftRectangle.Width = thumbPosition;
          runningX += thumbPosition;
        }

        // thumb
        if( (int)state != (int)Xceed.UI.ScrollBarState.Disabled && rectangle.Width - ( 2 * leftButtonRectangle.Width ) > 8 )
        {
          thumbRectangle.X = runningX;
          thumbRectangle.Y = rectangle.Y;
          thumbRectangle.Height = rectangle.Height;
          thumbRectangle.Width = thumbWidth;
          runningX += thumbWidth;
        }
        else
          thumbSpaceLeft += thumbWidth;

        // rightShaft
        if( position < maximum )
        {
          rightShaftRectangle.X = runningX;
          rightShaftRectangle.Y = rectangle.Y;
          rightShaftRectangle.Height = rectangle.Height;
          rightShaftRectangle.Width = thumbSpaceLeft;
        }
      }

      rightButtonRectangle.X = rectangle.X + rectangle.Width - SystemInformation.HorizontalScrollBarArrowWidth;
      rightButtonRectangle.Y = rectangle.Y;
      rightButtonRectangle.Height = rectangle.Height;
      rightButtonRectangle.Width = SystemInformation.HorizontalScrollBarArrowWidth;
    }

    /// <summary>
    /// Paints left to right and skips empty rectangles. The selector fills every piece's paintable
    /// before any drawing starts.
    /// </summary>
    public virtual void PaintHorizontalScrollBar(
      Graphics graphics,
      Rectangle rectangle,
      ScrollBarState state,
      double opacity,
      Rectangle leftButtonRectangle,
      Rectangle leftShaftRectangle,
      Rectangle thumbRectangle,
      Rectangle rightShaftRectangle,
      Rectangle rightButtonRectangle
      )
    {
      IPaintable leftButtonPaintable = this.ScrollLeftButton.Idle;
      IPaintable leftShaftPaintable = this.ScrollShaft.Idle;
      IPaintable thumbPaintable = this.ScrollThumb.Idle;
      IPaintable gripperPaintable = this.ScrollGripper.Idle;
      IPaintable rightShaftPaintable = this.ScrollShaft.Idle;
      IPaintable rightButtonPaintable = this.ScrollRightButton.Idle;

      this.SelectHorizontalScrollBarPaintables( state, out leftButtonPaintable, out leftShaftPaintable, out thumbPaintable, out gripperPaintable, out rightShaftPaintable, out rightButtonPaintable );

      if( !leftButtonRectangle.IsEmpty )
        leftButtonPaintable.Paint( graphics, leftButtonRectangle, opacity );

      if( !leftShaftRectangle.IsEmpty )
        leftShaftPaintable.Paint( graphics, leftShaftRectangle, opacity );

      if( !thumbRectangle.IsEmpty )
      {
        thumbPaintable.Paint( graphics, thumbRectangle, opacity );
        // As in the vertical painter, the gripper is drawn only on a thumb wider than 20 pixels.
        if( thumbRectangle.Width > 20 )
          gripperPaintable.Paint( graphics, thumbRectangle, opacity );
      }

      if( !rightShaftRectangle.IsEmpty )
        rightShaftPaintable.Paint( graphics, rightShaftRectangle, opacity );

      if( !rightButtonRectangle.IsEmpty )
        rightButtonPaintable.Paint( graphics, rightButtonRectangle, opacity );
    }

    /// <summary>
    /// Colour variant. It paints the arrows and shafts without checking for empty rectangles, draws
    /// the thumb only when it is wider than 8 pixels and draws the gripper only when it is wider
    /// than 20.
    /// </summary>
    public virtual void PaintHorizontalScrollBar(
      Graphics graphics,
      Rectangle rectangle,
      ScrollBarState state,
      Color foreColor,
      Color backColor,
      double opacity,
      Rectangle leftButtonRectangle,
      Rectangle leftShaftRectangle,
      Rectangle thumbRectangle,
      Rectangle rightShaftRectangle,
      Rectangle rightButtonRectangle
      )
    {
      IPaintable leftButtonPaintable = this.ScrollLeftButton.Idle;
      IPaintable leftShaftPaintable = this.ScrollShaft.Idle;
      IPaintable thumbPaintable = this.ScrollThumb.Idle;
      IPaintable gripperPaintable = this.ScrollGripper.Idle;
      IPaintable rightShaftPaintable = this.ScrollShaft.Idle;
      IPaintable rightButtonPaintable = this.ScrollRightButton.Idle;

      this.SelectHorizontalScrollBarPaintables( state, out leftButtonPaintable, out leftShaftPaintable, out thumbPaintable, out gripperPaintable, out rightShaftPaintable, out rightButtonPaintable );

      leftButtonPaintable.Paint( graphics, leftButtonRectangle, foreColor, backColor, opacity );
      leftShaftPaintable.Paint( graphics, leftShaftRectangle, foreColor, backColor, opacity );
      if( thumbRectangle.Width > 8 )
        thumbPaintable.Paint( graphics, thumbRectangle, foreColor, backColor, opacity );
      if( thumbRectangle.Width > 20 )
        gripperPaintable.Paint( graphics, thumbRectangle, foreColor, backColor, opacity );
      rightShaftPaintable.Paint( graphics, rightShaftRectangle, foreColor, backColor, opacity );
      rightButtonPaintable.Paint( graphics, rightButtonRectangle, foreColor, backColor, opacity );
    }

    #endregion

    #region text box border painters

    /// <summary>
    /// Text boxes have a single border look, so no state is taken and Idle is always painted, with
    /// the caller's colours.
    /// </summary>
    public virtual void PaintTextBoxBorder(
      Graphics graphics,
      Rectangle rectangle,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable textBoxBorderPaintable = this.TextBoxBorder.Idle;
      textBoxBorderPaintable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    /// <summary>
    /// Same Idle border, drawn with opacity only.
    /// </summary>
    public virtual void PaintTextBoxBorder(
      Graphics graphics,
      Rectangle rectangle,
      double opacity
      )
    {
      IPaintable textBoxBorderPaintable = this.TextBoxBorder.Idle;
      textBoxBorderPaintable.Paint( graphics, rectangle, opacity );
    }
    #endregion

    #region normal group painters

    /// <summary>
    /// Collapsed states show the Expand glyph and expanded states show the Collapse glyph, with the
    /// Over looks for hover. Any state not listed, such as plain expanded, keeps CollapseIdle.
    /// </summary>
    internal virtual void SelectNormalGroupPaintables( NormalGroupState state, out IPaintable NormalGroupPaintable )
    {
      NormalGroupPaintable = this.NormalGroup.CollapseIdle;

      switch( state )
      {
        case NormalGroupState.Collapsed:
          NormalGroupPaintable = this.NormalGroup.ExpandIdle;
          break;

        case NormalGroupState.CollapsedOver:
          NormalGroupPaintable = this.NormalGroup.ExpandOver;
          break;

        case NormalGroupState.ExpandedOver:
          NormalGroupPaintable = this.NormalGroup.CollapseOver;
          break;
      }
    }

    /// <summary>
    /// Paints the glyph chosen from NormalGroup into rectangle with the caller's colours and
    /// opacity.
    /// </summary>
    public virtual void PaintNormalGroup(
      Graphics graphics,
      Rectangle rectangle,
      NormalGroupState state,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable normalGroupPainable = this.NormalGroup.CollapseIdle;
      this.SelectNormalGroupPaintables( state, out normalGroupPainable );
      normalGroupPainable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    /// <summary>
    /// Same selection, drawn with opacity only.
    /// </summary>
    public virtual void PaintNormalGroup(
      Graphics graphics,
      Rectangle rectangle,
      NormalGroupState state,
      double opacity
      )
    {
      IPaintable normalGroupPainable = this.NormalGroup.CollapseIdle;
      this.SelectNormalGroupPaintables( state, out normalGroupPainable );
      normalGroupPainable.Paint( graphics, rectangle, opacity );
    }

    #endregion

    #region group painters

    /// <summary>
    /// Only the Collapsed value is special-cased: it shows ExpandIdle, and every other GroupState
    /// shows CollapseIdle.
    /// </summary>
    internal virtual void SelectGroupPaintables( GroupState state, out IPaintable GroupPaintable )
    {
      GroupPaintable = this.Group.CollapseIdle;

      switch( state )
      {
        case GroupState.Collapsed:
          GroupPaintable = this.Group.ExpandIdle;
          break;
      }
    }

    /// <summary>
    /// Paints the group glyph with the caller's colours and opacity.
    /// </summary>
    public virtual void PaintGroup(
      Graphics graphics,
      Rectangle rectangle,
      GroupState state,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable GroupPainable = this.Group.CollapseIdle;
      this.SelectGroupPaintables( state, out GroupPainable );
      GroupPainable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    public virtual void PaintGroup(
      Graphics graphics,
      Rectangle rectangle,
      GroupState state,
      double opacity
      )
    {
      IPaintable GroupPainable = this.Group.CollapseIdle;
      this.SelectGroupPaintables( state, out GroupPainable );
      GroupPainable.Paint( graphics, rectangle, opacity );
    }

    #endregion

    #region tree painters

    /// <summary>
    /// Same rule as the group glyph: Collapsed shows ExpandIdle, and any other TreeState shows
    /// CollapseIdle.
    /// </summary>
    internal virtual void SelectTreePaintables( TreeState state, out IPaintable treePaintable )
    {
      treePaintable = this.Tree.CollapseIdle;

      switch( state )
      {
        case TreeState.Collapsed:
          treePaintable = this.Tree.ExpandIdle;
          break;
      }
    }

    /// <summary>
    /// Paints the tree expander with the caller's colours and opacity.
    /// </summary>
    public virtual void PaintTree(
      Graphics graphics,
      Rectangle rectangle,
      TreeState state,
      Color foreColor,
      Color backColor,
      double opacity
      )
    {
      IPaintable TreePainable = this.Tree.CollapseIdle;
      this.SelectTreePaintables( state, out TreePainable );
      TreePainable.Paint( graphics, rectangle, foreColor, backColor, opacity );
    }

    public virtual void PaintTree(
      Graphics graphics,
      Rectangle rectangle,
      TreeState state,
      double opacity
      )
    {
      IPaintable TreePainable = this.Tree.CollapseIdle;
      this.SelectTreePaintables( state, out TreePainable );
      TreePainable.Paint( graphics, rectangle, opacity );
    }

    #endregion

    #region abstract methods

    /// <summary>
    /// Each concrete theme fills one state set per overload by assigning its IPaintable fields. The
    /// lazy properties call these once per set, and again after Reset or after null is assigned
    /// through the setter. Most painters call Paint on the selected field without a null check, so
    /// an overload has to fill every field its selector can return.
    /// </summary>
    internal abstract void Init( Theme.ButtonStates states );
    internal abstract void Init( Theme.CheckBoxStates states );
    internal abstract void Init( Theme.CheckBoxFlatStates states );
    internal abstract void Init( Theme.CheckBoxPopupStates states );
    internal abstract void Init( Theme.ColumnHeaderBackgroundStates states );
    internal abstract void Init( Theme.ColumnHeaderBordersStates states );
    internal abstract void Init( Theme.ColumnHeaderSortingGlyphStates states );
    internal abstract void Init( Theme.ComboBoxBordersStates states );
    internal abstract void Init( Theme.ComboBoxButtonStates states );
    internal abstract void Init( Theme.ExplorerTaskPaneBackgroundStates states );
    internal abstract void Init( Theme.GroupBoxStates states );
    internal abstract void Init( Theme.GroupStates states );
    internal abstract void Init( Theme.NormalGroupStates states );
    internal abstract void Init( Theme.RadioButtonStates states );
    internal abstract void Init( Theme.RowHeaderBordersStates states );
    internal abstract void Init( Theme.RowHeaderSelectionGlyphStates states );
    internal abstract void Init( Theme.RowHeaderBackgroundStates states );
    internal abstract void Init( Theme.ScrollBarSizeBoxStates states );
    internal abstract void Init( Theme.ScrollDownButtonStates states );
    internal abstract void Init( Theme.ScrollGripperStates states );
    internal abstract void Init( Theme.ScrollGripperVerticalStates states );
    internal abstract void Init( Theme.ScrollLeftButtonStates states );
    internal abstract void Init( Theme.ScrollRightButtonStates states );
    internal abstract void Init( Theme.ScrollShaftStates states );
    internal abstract void Init( Theme.ScrollShaftVerticalStates states );
    internal abstract void Init( Theme.ScrollThumbStates states );
    internal abstract void Init( Theme.ScrollThumbVerticalStates states );
    internal abstract void Init( Theme.ScrollUpButtonStates states );
    internal abstract void Init( Theme.SpecialGroupStates states );
    internal abstract void Init( Theme.TextBoxBorderStates states );
    internal abstract void Init( Theme.TreeStates states );

    #endregion
  }
}
