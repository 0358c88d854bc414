// Stand-in (plain) for the SmartUI item framework that no folder holds: the enums, small interfaces and namespaces
// that 020's controls name. Not the product's framework.
using System;
using System.Windows.Forms;

namespace Xceed.SmartUI
{
  /// <summary>Which part of an item a point falls on.</summary>
  public enum SmartItemSection { None, Item, Client, Section1, Section2 }

  /// <summary>States an item must have to be returned by the collection's First/Last/Next/Previous searches.</summary>
  [Flags]
  public enum SmartItemState { None = 0, Visible = 1, Enabled = 2 }

  /// <summary>What made an item click.</summary>
  public enum ClickSource { Mouse, Keyboard, Shortcut, Code }

  /// <summary>Side of an item's image its text goes.</summary>
  public enum TextPosition { Left, Right }

  public enum ScrollBarVisibility { Auto, Never, WhenNeeded }

  public enum ScrollBarStyle { Standard, Flat }

  /// <summary>An item that fires on a keyboard shortcut.</summary>
  public interface IShortcut
  {
    Shortcut Shortcut { get; }
  }

  /// <summary>An item whose sub-items show only while it is expanded.</summary>
  public interface IExpandable
  {
    bool Expanded { get; set; }
  }
}

namespace Xceed.SmartUI.UIStyle
{
  /// <summary>The looks a SmartControl paints in (names as 020's controls write them).</summary>
  public enum UIStyle
  {
    Default, Standard, Normal, Classic, WindowsClassic, Windows9x, WindowsXP, XP, Xp, XPThemed, XPCustom, OfficeXP,
    Office2003, OfficeLunaBlue, Office2007, Office2007Blue, Office2007Black, Office2007Silver, Office2007Custom,
    VistaCommandBar, Whidbey, VS2005, VisualStudio2003, VisualStudio2005, VisualStudio2005Unmanaged, Professional,
    Plastic, Explorer, ExplorerStyle, FifteenColumns, Integra, Theme, ThemeBlue, ThemeSilver, VisualStyle, Custom
  }

  /// <summary>Named colours of the current look (SmartPaint.GetColorFromTheme).</summary>
  public enum ThemeColor
  {
    // 020's tools also name the first twelve by number: 2-4 fills (hot, pressed, checked), 5-7 their borders,
    // 8-10 their texts, 11 the image shadow.
    Background, Border, BackColorHotTracking, BackColorYellowDark, OfficeXP_BackColorYellowLight, BorderHotTracking,
    BorderSelected, BorderOffice2003, OfficeXP_ForeColorTextSelected, TextPressed, MenuSelect, TextShadow,
    Borders, DisabledBorders, TextBorderColorBack, TextBoxToolBorderOvered, DropDownButton, DropDownButtonDown,
    DropDownButtonOver, GrayTextSelect, LinkText, MenuBack, MenuBorder, MenuImageShadow, MenuText,
    SeparatorColor, ShortcutBarItemBackColorDown, ShortcutBarItemBackColorHover, ShortcutBarItemHoverBorder,
    ShortcutBarItemPushedBorder, ShortcutBarSubMenuBackColor, StatusBarBorder, TaskPaneBackground, ToolBarBackColor
  }

  /// <summary>Named surfaces of the current look (SmartPaint.DrawThemePart).</summary>
  public enum ThemePart
  {
    Border, Pane, Category, CategoryMouseDown, CategoryMouseOver, GroupImage, ComboBoxBase, ComboBoxBaseDisabled,
    ComboBoxArrowDF, ComboBoxArrowDisabled, ComboBoxArrowPR, ComboBoxArrowSH, ComboOfficeArrowHover,
    ComboOfficeArrowPress, ControlBackgroundNavigation, GripperNormal, MenuSelectDown, MenuSelectUp,
    MenuToolBackground, MenuToolBackgroundPressed, MenuToolBackgroundPressedAndPopped, MixedToolLeftBackground,
    MixedToolLeftBackgroundPressed, MixedToolLeftBackgroundPushed, MixedToolRightBackground,
    MixedToolRightBackgroundPressed, SeparatorToolHorizontal, SeparatorToolVertical, ShortcutBarItemClicked,
    ShortcutBarItemHover, StatusBarPanelHot, StatusBarPanelNormal, ToolBarFilling, ToolbarDropDownButtonBackground,
    ZoneClientArea2007, BackgroundOpenedDropDownOffice2003, BackgroundPressedDropDownOffice2003,
    BackgroundPressedOffice2003
  }

  /// <summary>Space kept around a collection's items.</summary>
  public struct Margins
  {
    private int m_left, m_right, m_top, m_bottom;

    public Margins( int left, int right, int top, int bottom )
    {
      m_left = left;
      m_right = right;
      m_top = top;
      m_bottom = bottom;
    }

    public int Left { get { return m_left; } set { m_left = value; } }
    public int Right { get { return m_right; } set { m_right = value; } }
    public int Top { get { return m_top; } set { m_top = value; } }
    public int Bottom { get { return m_bottom; } set { m_bottom = value; } }
  }
}

// Namespaces 020's files name in a using only.
namespace Xceed.SmartUI.Util { }
namespace Xceed.SmartUI.Utils.Drawing { }
namespace Xceed.SmartUI.Resources { }
namespace Xceed.Utils.Accessibility { }
namespace Xceed.Drawing { }
