namespace Xceed.Editors
{
  using System;
  using System.Windows.Forms;

  /// <summary>
  /// Provides data for the <see cref="WinCalendar.DayMouseEnter"/> and <see cref="WinCalendar.DayMouseLeave"/> events.
  /// </summary>
  /// <seealso cref="MouseEventArgs"/>
  public class DayMouseEventArgs : MouseEventArgs
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="DayMouseEventArgs"/> class.
    /// </summary>
    /// <param name="date">
    /// The <see cref="DateTime"/> representing the day that the mouse was over.
    /// </param>
    /// <param name="mouseEventArgs">
    /// The <see cref="MouseEventArgs"/> that was provided when this was created.
    /// </param>
    public DayMouseEventArgs( DateTime date , MouseEventArgs mouseEventArgs )
      : base( mouseEventArgs.Button, mouseEventArgs.Clicks, mouseEventArgs.X, mouseEventArgs.Y, mouseEventArgs.Delta )
    {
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
