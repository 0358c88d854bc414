namespace Xceed.Editors
{
  using System;

  /// <summary>
  /// Provides data for the <see cref="WinCalendar.FormatTitleButtonText"/> event.
  /// </summary>
  public class FormatTitleButtonTextEventArgs : EventArgs
  {
    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="FormatTitleButtonTextEventArgs"/> class.
    /// </summary>
    /// <param name="date">
    /// A <see cref="DateTime"/> representing the day that is being rendered.
    /// </param>
    /// <param name="text">
    /// The <see cref="String"/> representation of the date with the default wording.
    /// </param>
    public FormatTitleButtonTextEventArgs( DateTime date , string text )
      : base()
    {
      // Text starts as the default wording; handlers replace it through the Text setter.
      m_date = date;
      m_text = text;
    }

    #endregion Constructor

    #region Public Members

    /// <summary>
    /// Gets the date that is being rendered.
    /// </summary>
    public DateTime Date
    {
      get
      {
        return m_date;
      }
    }

    /// <summary>
    /// Gets or sets the <see cref="String"/> that will be displayed by the title button. Setting this property cause the title to display this text instead
    /// of the default one.
    /// </summary>
    public string Text
    {
      get
      {
        return m_text;
      }

      // Any value is accepted, including null; this class does no check.
      set
      {
        m_text = value;
      }
    }

    #endregion Public Members

    #region Private Members

    private DateTime m_date;
    private string m_text;

    #endregion Private Members
  }
}
