namespace Xceed.Wpf.Controls
{
  // The standard patterns DateTimeTextBox builds its mask from (CreateStandardFormatSpecifier), or Custom for
  // CustomFormatSpecifier.
  public enum DateTimeMaskMode
  {
    ShortDate,
    ShortTime,
    LongTime,
    ShortDateAndShortTime,
    ShortDateAndLongTime,
    Custom
  }

  // The part a DateLayoutPanel child holds. Its values line up with InternalDateComponent: the panel reads the
  // attached DateComponent as InternalDateComponent (DateLayoutPanel.GetNextElement).
  public enum DateComponent
  {
    Unknown = 0,
    Day = 2,
    Month = 3,
    Year = 4
  }

  internal enum InternalDateComponent
  {
    Unknown = 0,
    Separator = 1,
    Day = 2,
    Month = 3,
    Year = 4
  }
}
