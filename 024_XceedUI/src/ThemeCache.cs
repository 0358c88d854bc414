using Xceed.UI.Adaptive;
using Xceed.UI.Classic;
using Xceed.UI.WindowsXP;

namespace Xceed.UI
{
  /// <summary>
  /// Themes shared by every control: one per look, built on first use.
  /// </summary>
  public sealed class ThemeCache
  {
    private ThemeCache()
    {
    }

    /// <summary>
    /// The theme that follows the system: visual styles where the system has them, the classic
    /// look otherwise.
    /// </summary>
    public static Theme System
    {
      get
      {
        lock( typeof( ThemeCache ) )
        {
          if( m_system == null )
            m_system = new UserPreferenceTheme();

          return m_system;
        }
      }
    }

    public static Theme WindowsClassic
    {
      get
      {
        lock( typeof( ThemeCache ) )
        {
          if( m_windowsClassic == null )
            m_windowsClassic = new ClassicTheme();

          return m_windowsClassic;
        }
      }
    }

    /// <summary>
    /// The Windows XP look, from the skin resource set built into this assembly.
    /// </summary>
    public static Theme WindowsXP
    {
      get
      {
        lock( typeof( ThemeCache ) )
        {
          if( m_windowsXP == null )
            m_windowsXP = new WindowsXPTheme();

          return m_windowsXP;
        }
      }
    }

    private static Theme m_system;
    private static Theme m_windowsXP;
    private static Theme m_windowsClassic;
  }
}
