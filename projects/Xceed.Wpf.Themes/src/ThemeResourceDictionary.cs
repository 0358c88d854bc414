using System.Windows;

namespace Xceed.Wpf.Themes
{
  /// <summary>
  /// Whether a theme's styles apply to every control of their type (Implicit) or only where a
  /// style is asked for by its key (Explicit).
  /// </summary>
  public enum StyleUsageMode
  {
    Implicit = 0,
    Explicit = 1
  }

  /// <summary>
  /// Base of every theme dictionary: a ResourceDictionary that a theme fills (or points at its
  /// XAML) in UpdateResources, again each time the StyleUsageMode changes. The licence key is the
  /// theme assembly's own (each theme overrides LicenseKey and checks it there).
  /// </summary>
  public abstract class ThemeResourceDictionary : ResourceDictionary
  {
    private StyleUsageMode m_styleUsageMode = StyleUsageMode.Implicit;

    protected ThemeResourceDictionary()
    {
    }

    public virtual string LicenseKey
    {
      get;
      set;
    }

    public StyleUsageMode StyleUsageMode
    {
      get
      {
        return m_styleUsageMode;
      }
      set
      {
        if( m_styleUsageMode == value )
          return;

        m_styleUsageMode = value;
        this.UpdateResources();
      }
    }

    protected abstract void UpdateResources();
  }
}
