/*
 * Chooses which concrete theme draws for this adaptive theme and forwards work to it. Name and
 * combo-box layout are delegated to ActiveTheme, so they follow whatever AdjustToSystemColors last
 * installed. That method installs a UserPreferenceXPTheme only when the OS major version is below
 * 6 and visual themes are available, and a ClassicTheme otherwise. The swap happens under a lock
 * on this instance and disposes the replaced theme when it is disposable.
 */
using Xceed.UI;

using Xceed.UI.Classic;

namespace Xceed.UI.Adaptive
{
  public class UserPreferenceTheme : AdaptiveTheme
  {
    public override string Name
    {
      get
      {
        // For example, an active theme named Classic gives System.Classic.
        return "System." + this.ActiveTheme.Name;
      }
    }

    public UserPreferenceTheme.UserPreferenceUIStyle UIStyle
    {
      get
      {
        if (SystemInfo.HasThemes() && SystemTheme.IsAvailable)
          return UserPreferenceTheme.UserPreferenceUIStyle.WindowsXP;
        return UserPreferenceTheme.UserPreferenceUIStyle.WindowsClassic;
      }
    }

    public override void CalculateComboBoxRectangles(System.Drawing.Rectangle rectangle, bool rightToLeft, out System.Drawing.Rectangle textRectangle, out System.Drawing.Rectangle buttonRectangle)
    {
      this.ActiveTheme.CalculateComboBoxRectangles(rectangle, rightToLeft, out textRectangle, out buttonRectangle);
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override void AdjustToSystemColors()
    {
      UserPreferenceTheme userPreferenceTheme;
      bool lockTaken;
      if (System.Environment.OSVersion.Version.Major < 6 && SystemInfo.HasThemes() && SystemTheme.IsAvailable)
      {
        userPreferenceTheme = this;
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(userPreferenceTheme, ref lockTaken);
          // The theme is replaced only when the active one is not already of the wanted type, so
          // repeated calls keep the same instance and never dispose it.
          if (!(this.ActiveTheme is UserPreferenceXPTheme))
          {
            System.IDisposable disposable = this.ActiveTheme as System.IDisposable;
            if (disposable != null)
              disposable.Dispose();
            this.ActiveTheme = new UserPreferenceXPTheme();
          }
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(userPreferenceTheme);
        }
      }
      else
      {
        userPreferenceTheme = this;
        lockTaken = false;
        try
        {
          System.Threading.Monitor.Enter(userPreferenceTheme, ref lockTaken);
          if (!(this.ActiveTheme is ClassicTheme))
          {
            System.IDisposable disposable = this.ActiveTheme as System.IDisposable;
            if (disposable != null)
              disposable.Dispose();
            this.ActiveTheme = new ClassicTheme();
          }
        }
        finally
        {
          if (lockTaken)
            System.Threading.Monitor.Exit(userPreferenceTheme);
        }
      }
      // This runs once, after whichever branch ran has released the lock.
      base.AdjustToSystemColors();
    }

    public enum UserPreferenceUIStyle
    {
      WindowsClassic = 1,
      WindowsXP = 2,
    }
  }
}
