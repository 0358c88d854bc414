namespace Xceed.Editors
{
  using System;

  /// <summary>
  /// Defines the event arguments that are used to identify the source of a SelectedDateChanged event.
  /// </summary>
  public class SelectedDateChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectedDateChangedEventArgs"/> class.
    /// </summary>
    /// <param name="changeSource">
    /// The <see cref="SelectedDateChangedSource"/> the event was raised because of.
    /// </param>
    public SelectedDateChangedEventArgs( SelectedDateChangedSource changeSource )
      : base()
    {
      // The source is fixed at construction and cannot change afterwards.
      m_selectedDateChangedSource = changeSource;
    }

    /// <summary>
    /// Gets the source of the event. This property can tell you if the <see cref="WinCalendar.SelectedDate"/> property has been chaned because you clicked on a day or because of some some
    /// navigation.
    /// </summary>
    public SelectedDateChangedSource ChangeSource
    {
      get
      {
        return m_selectedDateChangedSource;
      }
    }

    /// <summary>
    /// Read-only after construction.
    /// </summary>
    private SelectedDateChangedSource m_selectedDateChangedSource;
  }
}
