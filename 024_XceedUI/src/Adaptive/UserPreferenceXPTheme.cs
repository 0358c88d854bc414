/*
 * Keeps ActiveTheme in step with the system's visual style. When themes are available, it rebuilds
 * a WindowsXPTheme from the system resources whenever the active theme is not a WindowsXPTheme or
 * was loaded from a different resources file. Otherwise it wants a WindowsXPTheme whose name
 * matches the Blue color scheme. A new theme is built first and then swapped in under a lock on
 * this instance, and the old theme is disposed.
 */
using System;
using System.Resources;
using System.ComponentModel;
using Xceed.UI;
using Xceed.UI.WindowsXP;

namespace Xceed.UI.Adaptive
{
  public class UserPreferenceXPTheme : AdaptiveTheme
  {
    public UserPreferenceXPTheme.UserPreferenceXPUIStyle UIStyle
    {
      get
      {
        if (SystemInfo.HasThemes() && SystemTheme.IsAvailable)
          return UserPreferenceXPTheme.UserPreferenceXPUIStyle.WindowsXP;
        return UserPreferenceXPTheme.UserPreferenceXPUIStyle.WindowsXPBlue;
      }
    }

    public override string Name
    {
      get
      {
        return "System." + this.ActiveTheme.Name;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public override void AdjustToSystemColors()
    {
      bool needsNewTheme = false;
      Theme theme = null;
      if (SystemInfo.HasThemes() && SystemTheme.IsAvailable)
      {
        try
        {
          string resourcesFileName = SystemTheme.GetResourcesFileName();
          WindowsXPTheme activeTheme = this.ActiveTheme as WindowsXPTheme;
          if (activeTheme != null)
          {
            // The same resources file means the current theme still matches the system, so nothing
            // is rebuilt.
            if (activeTheme.ResourcesFileName != resourcesFileName)
              needsNewTheme = true;
          }
          else
            needsNewTheme = true;
          if (needsNewTheme)
          {
            ResourceSet resources = WindowsXPTheme.GetResourceSetFromSystem();
            theme = new WindowsXPTheme(((object) SystemTheme.GetCurrentColorScheme()).ToString(), resources, resourcesFileName);
          }
        }
        catch
        {
        }
        // The empty catch leaves theme null if building from system resources threw, so a default
        // WindowsXPTheme is used instead.
        if (theme == null & needsNewTheme)
          theme = new WindowsXPTheme();
      }
      else
      {
        WindowsXPTheme activeTheme = this.ActiveTheme as WindowsXPTheme;
        if (activeTheme != null)
        {
          // A WindowsXPTheme already named after the Blue scheme is kept as is.
          if (activeTheme.Name != ((object) SystemTheme.ColorSchemes.Blue).ToString())
            needsNewTheme = true;
        }
        else
          needsNewTheme = true;
        if (needsNewTheme)
          theme = new WindowsXPTheme();
      }
      // A null theme here means the active theme already fits, so the lock is skipped.
      if (theme != null)
      {
        lock (this)
        {
          IDisposable disposable = this.ActiveTheme as IDisposable;
          if (disposable != null)
            disposable.Dispose();
          this.ActiveTheme = theme;
        }
      }
      base.AdjustToSystemColors();
    }

    public enum UserPreferenceXPUIStyle
    {
      WindowsXP = 2,
      WindowsXPBlue = 3,
    }
  }
}
