namespace Xceed.Editors
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  /// <summary>
  /// Provides data for the <see cref="WinCalendar.PaintDay"/> event.
  /// </summary>
  public class PaintDayEventArgs : PaintEventArgs
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="PaintDayEventArgs"/> class.
    /// </summary>
    /// <param name="graphics">
    /// A <see cref="Graphics"/> used to draw the control.
    /// </param>
    /// <param name="clipRectangle">
    /// A <see cref="Rectangle"/> that represents the rectangle in which to paint.
    /// </param>
    public PaintDayEventArgs( Graphics graphics , Rectangle clipRectangle )
      : base( graphics, clipRectangle )
    {
    }

    #endregion Constructor

    #region Public Members

    /// <summary>
    /// Indicates the value of the day that needs to be rendered.
    /// </summary>
    public DateTime Value = DateTime.MinValue;

    /// <summary>
    /// Defines the <see cref="DayRenderStyle"/> that specifies the different attributes that will be used to render the day.
    /// </summary>
    public DayRenderStyle RenderStyle = new DayRenderStyle();

    #endregion Public Members
  }

  /// <summary>
  /// Provides data for the <see cref="WinCalendar.PaintWeekDayName"/> event.
  /// </summary>
  public class PaintWeekDayNameEventArgs : PaintEventArgs
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="PaintWeekDayNameEventArgs"/> class.
    /// </summary>
    /// <param name="graphics">
    /// A <see cref="Graphics"/> used to draw the control.
    /// </param>
    /// <param name="clipRectangle">
    /// A <see cref="Rectangle"/> that represents the rectangle in which to paint.
    /// </param>
    public PaintWeekDayNameEventArgs ( Graphics graphics , Rectangle clipRectangle )
      : base( graphics , clipRectangle )
    {
    }

    #endregion Constructor

    #region Public Members

    /// <summary>
    /// Defines the <see cref="String"/> that specifies the weekday name that will be used to render the week day.
    /// </summary>
    public string Name = string.Empty;

    /// <summary>
    /// Defines the <see cref="WeekDayNameRenderStyle"/> that specifies the different attributes 
    /// that will be used to render the week day name.
    /// </summary>
    public WeekDayNameRenderStyle RenderStyle = new WeekDayNameRenderStyle();

    #endregion Public Members
  }
}
