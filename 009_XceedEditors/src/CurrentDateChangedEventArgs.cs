namespace Xceed.Editors
{
  using System;

  /// <summary>
  /// Defines the event arguments that are used to identify the source of a CurrentDateChanged event.
  /// </summary>
  public class CurrentDateChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="CurrentDateChangedEventArgs"/> class.
    /// </summary>
    /// <param name="changeSource">
    /// The <see cref="CurrentDateChangedSource"/> the event was raised because of.
    /// </param>
    public CurrentDateChangedEventArgs( CurrentDateChangedSource changeSource )
      : base()
    {
      // The source is fixed at construction; there is no setter.
      m_currentDateChangedSource = changeSource;
    }

    /// <summary>
    /// Gets the source of the event. This property can tell you if the <see cref="CurrentDate"/> property has been chaned because you clicked on a day or because of some some
    /// navigation.
    /// </summary>
    public CurrentDateChangedSource ChangeSource
    {
      get
      {
        return m_currentDateChangedSource;
      }
    }

    /// <summary>
    /// Read-only after construction.
    /// </summary>
    private CurrentDateChangedSource m_currentDateChangedSource;
  }
}
