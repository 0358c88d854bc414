namespace Xceed.Editors
{
  /// <summary>
  /// Contains information that is common when rendering a day, such as the foreground and background color, and the location of the text within the drawing area.
  /// </summary>
  public class DayRenderStyle : StringRenderStyle
  {
    /// <summary>
    /// Gets or sets a <see cref="CalendarDayUIState"/> object representing the current visual state of the day.
    /// </summary>
    public CalendarDayUIState UIState = new CalendarDayUIState( 0 );
  }
}
