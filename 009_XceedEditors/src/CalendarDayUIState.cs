namespace Xceed.Editors
{
  using System.Collections.Specialized;
  using Xceed.UI;

  /// <summary>
  /// Defines state for an individual day in an WinCalendar control.
  /// </summary>
  public sealed class CalendarDayUIState : Xceed.UI.UIState
  {
    internal static readonly int Disabled;
    internal static readonly int InVisible;
    internal static readonly int Hot;
    internal static readonly int PreviewDay;
    internal static readonly int Down;

    /// <summary>
    /// Each mask takes the next bit after the previous one, in this order: Disabled, Down,
    /// InVisible, Hot, PreviewDay. Reordering these lines changes the bit values, and any saved
    /// flag integers would then mean different states.
    /// </summary>
    static CalendarDayUIState()
    {
      Disabled = BitVector32.CreateMask();
      Down = BitVector32.CreateMask( Disabled );
      InVisible = BitVector32.CreateMask( Down );
      Hot = BitVector32.CreateMask( InVisible );
      PreviewDay = BitVector32.CreateMask( Hot );
    }

    internal CalendarDayUIState( int uiStateFlags )
      : base( uiStateFlags )
    {
    }

    /// <summary>
    /// Gets a value indicating whether the element is in the Idle state.
    /// </summary>
    /// <returns>True if the element is in the Idle state.</returns>
    public bool IsIdle
    {
      get
      {
        // Idle means no flag is set at all. It is not the same as enabled and visible, because a
        // hot or preview day is not idle.
        return ( m_state.Data == 0 );
      }
    }

    /// <summary>
    /// Gets a value indicating whether the element is currently disabled.
    /// </summary>
    /// <returns>True if the element is disabled.</returns>
    public bool IsDisabled
    {
      get
      {
        return m_state[ Disabled ];
      }
    }

    /// <summary>
    /// Gets a value indicating whether the element is currently pushed.
    /// </summary>
    /// <returns>True if the element is pushed.</returns>
    public bool IsDown
    {
      get
      {
        return m_state[ Down ];
      }
    }

    /// <summary>
    /// Gets a value indicating whether the element is currently visible.
    /// </summary>
    /// <returns>True if the element is visible.</returns>
    public bool IsVisible
    {
      get
      {
        // The stored bit marks invisibility, so 0 flags means visible.
        return !( m_state[ InVisible ] );
      }
    }

    /// <summary>
    /// Gets a value indicating whether the cursor is currently over the element.
    /// </summary>
    /// <returns>True if the cursor is over the element.</returns>
    public bool IsHot
    {
      get
      {
        return m_state[ Hot ];
      }
    }

    /// <summary>
    /// Gets a value indicating whether the element is currently enabled.
    /// </summary>
    /// <returns>True if the element is enabled.</returns>
    public bool IsEnabled
    {
      get
      {
        return !this.IsDisabled;
      }
    }

    /// <summary>
    /// Gets a value representing whether the day is a preview day.
    /// </summary>
    public bool IsPreviewDay
    {
      get
      {
        return m_state[ PreviewDay ];
      }
    }
  }
}
