/*
 * Wraps a WindowsXPTheme built from the current system color scheme and a theme resource file, and
 * has SystemTheme save that file when it is missing; without themes, it wraps a default
 * WindowsXPTheme.
 */
using System.IO;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Microsoft.Win32;
using Xceed.Grid.UIStyle.Classic;
using Xceed.Grid.UIStyle.WindowsXP;

namespace Xceed.Grid.UIStyle.Adaptive
{
	public class UserPreferenceXPTheme : AdaptiveTheme
  {
    #region Properties
    #region Enums

    public enum UserPreferenceXPUIStyle
		{
			WindowsXP		= 2,
			WindowsXPBlue   = 3
		}
		#endregion

	  public UserPreferenceXPTheme.UserPreferenceXPUIStyle UIStyle
	  {
      // WindowsXP when themes are on and available, otherwise WindowsXPBlue; recomputed on each
      // read.
      get
      {
        if( SystemInfo.HasThemes() && SystemTheme.IsAvailable )
        {
          return UserPreferenceXPTheme.UserPreferenceXPUIStyle.WindowsXP;            
        }
        
        return UserPreferenceXPTheme.UserPreferenceXPUIStyle.WindowsXPBlue;
      }
    }

#region Properties
public override string Name
    {
      get
      {
        return "System." + this.ActiveTheme.Name;
      }
    }
#endregion
#endregion

		#region Methods

    internal override void AdjustToUserPreferences( UserPreferenceChangedEventArgs e )
    {
      if( e == null || e.Category == UserPreferenceCategory.VisualStyle )
      {      
        if( SystemInfo.HasThemes() && SystemTheme.IsAvailable )
        {
          string themeResource = SystemTheme.GetResourcesFileName ();
          if( !System.IO.File.Exists( themeResource ) )
          {
            SystemTheme.SaveSystemTheme();
          }

          // Checked again because saving may not produce the file; if it is still missing,
          // ActiveTheme keeps its previous value, which is null on the first adjustment.
          if( File.Exists( themeResource ) )
          {
           this.ActiveTheme = new WindowsXPTheme( SystemTheme.GetCurrentColorScheme().ToString(), themeResource );
          }
        }
        else
        {
          this.ActiveTheme = new WindowsXPTheme();
        } 
      }
      
      base.AdjustToUserPreferences( e );
    }
    #endregion
  }
}
