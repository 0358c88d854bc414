namespace Xceed.UI
{
  // The part states the Theme's Select methods map to paintables (the older, enum-based way of
  // describing a state; the UIState classes are mapped onto them). Idle/Expanded is the default 0.

  public enum ButtonsState
  {
    Idle = 0,
    Over,
    Down,
    Disabled,
  }

  public enum CheckBoxState
  {
    Idle = 0,
    Over,
    Down,
    Disabled,
    Checked,
    CheckedOver,
    CheckedDown,
    CheckedDisabled,
    Mixed,
    MixedOver,
    MixedDown,
    MixedDisabled,
  }

  public enum ComboBoxState
  {
    Idle = 0,
    Over,
    Down,
    Disabled,
  }

  public enum ComboBoxButtonState
  {
    Idle = 0,
    Over,
    Down,
    Disabled,
  }

  public enum ScrollBarState
  {
    Idle = 0,
    Disabled,
    PreviousButtonDown,
    PreviousButtonOver,
    PreviousShaftDown,
    PreviousShaftOver,
    ThumbDown,
    ThumbOver,
    NextShaftDown,
    NextShaftOver,
    NextButtonDown,
    NextButtonOver,
  }

  public enum NormalGroupState
  {
    Expanded = 0,
    ExpandedOver,
    Collapsed,
    CollapsedOver,
  }

  public enum GroupState
  {
    Expanded = 0,
    Collapsed,
  }

  public enum TreeState
  {
    Expanded = 0,
    Collapsed,
  }
}
