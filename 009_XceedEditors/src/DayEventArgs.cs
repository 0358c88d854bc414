namespace Xceed.Editors
{
  using System;

  /// <summary>
  /// Provides data for the <see cref="WinCalendar.DayClick"/> and <see cref="WinCalendar.DayDoubleClick"/> events.
  /// </summary>
  public class DayEventArgs : EventArgs
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DayEventArgs"/> class.
    /// </summary>
    /// <param name="date">
    /// The <see cref="DateTime"/> representing the day that the mouse was over.
    /// </param>
    public DayEventArgs( DateTime date )
    {
      // The date is stored exactly as given; no range check is done here.
      m_date = date;
    }

    #endregion Constructor

    #region Public Members

    /// <summary>
    /// Gets the date that the mouse was over when the event was raised.
    /// </summary>
    public DateTime Date
    {
      get
      {
        return m_date;
      }
    }

    #endregion Public Members

    #region Private Members

    /// <summary>
    /// The MinValue initializer is always overwritten by the constructor.
    /// </summary>
    private DateTime m_date = DateTime.MinValue;

    #endregion Private Members
  }
}
