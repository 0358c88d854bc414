/*
 * Declares, inside the WindowsXPTheme class, holder types that group one IPaintable per visual
 * state for each themed element. The elements are combo boxes, help buttons, group and tree
 * expanders, row headers, radio buttons, scroll bars, spin buttons, text boxes, toolbar buttons
 * and task-pane backgrounds. Each holder is a plain class of public fields with no constructor or
 * logic, so every field is null until some code assigns it, and code that paints from a holder has
 * to handle unset states. Many holders share the Idle, Disabled, Down and Hot set, and the rest
 * differ as noted on each.
 */
using System.Windows.Forms;
using Microsoft.Win32;

using Xceed.UI.Skins;
using Xceed.Utils.Drawing;


namespace Xceed.UI.WindowsXP
{
  public partial class WindowsXPTheme : Theme
  {

    #region Internal Classes

    /// <summary>
    /// Only idle and disabled borders are held, with no pressed or hot field for the border, unlike
    /// the button parts below.
    /// </summary>
    internal class ComboBoxBordersStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
    }

    /// <summary>
    /// The combo-box button is described by three holders with the same four states: background,
    /// button and glyph.
    /// </summary>
    internal class ComboBoxButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ComboBoxButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ComboBoxGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    /// <summary>
    /// Single-state holders such as this one carry only Idle.
    /// </summary>
    internal class ExplorerTaskPaneBackgroundStates
    {
      public IPaintable Idle;
    }

    internal class GroupBoxStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// Collapse and expand are separate fields, one paintable each, with no hot variants here.
    /// </summary>
    internal class GroupStates
    {
      public IPaintable CollapseIdle;
      public IPaintable ExpandIdle;
    }

    /// <summary>
    /// Besides the four shared states, the help button adds Focused; its glyph and background
    /// holders do not.
    /// </summary>
    internal class HelpButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
      public IPaintable Focused;
    }

    internal class HelpGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class HelpButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    /// <summary>
    /// Normal groups add hot variants of both collapse and expand, for four fields in all.
    /// </summary>
    internal class NormalGroupStates
    {
      public IPaintable CollapseIdle;
      public IPaintable CollapseHot;
      public IPaintable ExpandIdle;
      public IPaintable ExpandHot;
    }

    /// <summary>
    /// Position states (First, Last, Alone) are mixed with interaction states here; only the
    /// LastAlone position has its own Hot and Down variants.
    /// </summary>
    internal class RowHeaderBordersStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable First;
      public IPaintable Last;
      public IPaintable Alone;
      public IPaintable Hot;
      public IPaintable LastAlone;
      public IPaintable LastAloneHot;
      public IPaintable LastAloneDown;
    }

    internal class RowHeaderPaneStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// These states describe the row's role (editing, inserting, current) rather than mouse
    /// interaction.
    /// </summary>
    internal class RowHeaderSelectionGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Edit;
      public IPaintable Insert;
      public IPaintable Current;
    }

    /// <summary>
    /// Disabled, Down and Hot each exist in an unchecked and a checked form, which with plain Idle
    /// and Checked makes eight fields in all.
    /// </summary>
    internal class RadioButtonStates
    {
      public IPaintable Idle;
      public IPaintable Checked;
      public IPaintable CheckedDisabled;
      public IPaintable CheckedDown;
      public IPaintable CheckedHot;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollBarSizeBoxStates
    {
      public IPaintable Idle;
    }

    /// <summary>
    /// Each scroll-bar part comes as an unsuffixed holder and a Vertical holder with identical
    /// fields.
    /// </summary>
    internal class ScrollGripperStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollGripperVerticalStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollShaftStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollShaftVerticalStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    /// <summary>
    /// Thumb holders follow the same unsuffixed and Vertical pairing as the gripper and shaft
    /// holders.
    /// </summary>
    internal class ScrollThumbStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollThumbVerticalStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    /// <summary>
    /// There is one holder per arrow direction, each with the same four states. The same direction
    /// split repeats for glyphs and button backgrounds, and again for spin buttons.
    /// </summary>
    internal class ScrollDownButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollRightButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollLeftButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollUpButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollDownGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollRightGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollLeftGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollUpGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollDownButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollRightButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollLeftButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class ScrollUpButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    /// <summary>
    /// Spin holders mirror the scroll-button set: buttons, glyphs and button backgrounds for Down,
    /// Right, Left and Up.
    /// </summary>
    internal class SpinDownButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinRightButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinLeftButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinUpButtonStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinDownGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinRightGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinLeftGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinUpGlyphStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinDownButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinRightButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinLeftButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    internal class SpinUpButtonBackgroundStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
      public IPaintable Down;
      public IPaintable Hot;
    }

    /// <summary>
    /// Has the same four fields as NormalGroupStates, kept as a distinct type.
    /// </summary>
    internal class SpecialGroupStates
    {
      public IPaintable CollapseIdle;
      public IPaintable CollapseHot;
      public IPaintable ExpandIdle;
      public IPaintable ExpandHot;
    }

    /// <summary>
    /// Text box borders, like combo box borders, have only idle and disabled states.
    /// </summary>
    internal class TextBoxBorderStates
    {
      public IPaintable Idle;
      public IPaintable Disabled;
    }

    /// <summary>
    /// Toolbar buttons have no Disabled field. The checked and mixed states each have an Over form,
    /// and the mixed drop-down adds both Over and Down forms.
    /// </summary>
    internal class ToolBarButtonStates
    {
      public IPaintable Idle;
      public IPaintable Down;
      public IPaintable Hot;
      public IPaintable Checked;
      public IPaintable CheckedOver;
      public IPaintable Mixed;
      public IPaintable MixedOver;
      public IPaintable MixedDropDown;
      public IPaintable MixedDropDownOver;
      public IPaintable MixedDropDownDown;
    }

    /// <summary>
    /// Unlike ToolBarButtonStates, this holder has Disabled and Focused but no checked or mixed
    /// states.
    /// </summary>
    internal class ExplorerToolBarButtonStates
    {
      public IPaintable Idle;
      public IPaintable Down;
      public IPaintable Hot;
      public IPaintable Focused;
      public IPaintable Disabled;
    }

    /// <summary>
    /// Like GroupStates, this holds only the idle collapse and expand paintables.
    /// </summary>
    internal class TreeStates
    {
      public IPaintable CollapseIdle;
      public IPaintable ExpandIdle;
    }
    #endregion
  }
}
