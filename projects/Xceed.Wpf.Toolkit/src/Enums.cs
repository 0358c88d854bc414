namespace Xceed.Wpf.Toolkit
{
  /// <summary>The Material palette an accent is taken from (see DefaultMaterialBrushes).</summary>
  public enum MaterialAccentEnum
  {
    /// <summary>
    /// Members are numbered from 0 in this order, so inserting one renumbers those after it for any
    /// code that casts or stores the number.
    /// </summary>
    Red,
    Pink,
    Purple,
    DeepPurple,
    Indigo,
    Blue,
    LightBlue,
    Cyan,
    Teal,
    Green,
    LightGreen,
    Lime,
    Yellow,
    Amber,
    Orange,
    DeepOrange,
    Brown,
    Grey,
    BlueGrey
  }

  public enum MaterialToastLocationEnum
  {
    Top,
    Bottom,
    Left,
    Right,
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
  }

  public enum HamburgerLocation
  {
    Left,
    Right,
    Top,
    Bottom
  }

  public enum Location
  {
    Left,
    Right
  }

  public enum MaterialTextFieldModeEnum
  {
    Disabled,
    OnFocus,
    OnTyping
  }

  public enum MaterialSliderModeEnum
  {
    WithBubble,
    ThumbResize
  }

  public enum MaterialSliderBubbleLocationEnum
  {
    Over
  }

  public enum MaterialButtonModeEnum
  {
    Rectangle
  }

  public enum TransitionMode
  {
    Sliding,
    Fading
  }

  public enum PreviousNextButtonsPosition
  {
    AfterTabItems
  }

  public enum ChatMessageRole
  {
    User,
    Assistant,
    System
  }

  public enum ChatMessageStatus
  {
    Sent
  }
}

namespace Xceed.Wpf.Toolkit.Chart
{
  public enum TitleOrientation
  {
    Horizontal,
    Vertical
  }

  public enum LayoutMode
  {
    /// <summary>
    /// Default is 0, so an unset LayoutMode reads as Default.
    /// </summary>
    Default,
    SideBySide
  }

  public enum PredefinedLayoutTypes
  {
    Column,
    Line,
    Doughnut
  }

  /// <summary>What a ListBase change did: the ListChanged event carries it.</summary>
  public enum ListActionType
  {
    Insert,
    Remove,
    Set,
    Clear
  }
}
