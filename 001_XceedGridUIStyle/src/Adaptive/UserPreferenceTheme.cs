/*
 * Follows the system's visual style setting by wrapping either a UserPreferenceXPTheme, when
 * themes are on and available, or a ClassicTheme otherwise. It also picks the column header border
 * and sort glyph from a header's hover, press, position and sort state, and passes combo box
 * layout to the wrapped theme.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xceed.Grid.UIStyle.Classic;

namespace Xceed.Grid.UIStyle.Adaptive
{
	public class UserPreferenceTheme : AdaptiveTheme
  {
    #region Properties
		
    /// <summary>
    /// When the wrapped theme is a UserPreferenceXPTheme whose own active theme is named N, the
    /// result is "System.System.N".
    /// </summary>
    public override string Name
    {
      get
      {
        return "System." + this.ActiveTheme.Name;
      }
    }

    #region Enums

    public enum UserPreferenceUIStyle
		{
			WindowsClassic = 1,
			WindowsXP		   = 2
		}
		#endregion

		public UserPreferenceTheme.UserPreferenceUIStyle UIStyle
		{
			// Recomputed on each read with the same test AdjustToUserPreferences uses, so it
			// matches the wrapped theme's type unless the system state changed after the last
			// adjustment.
			get
			{
				if( SystemInfo.HasThemes() && SystemTheme.IsAvailable )
				{
					return UserPreferenceTheme.UserPreferenceUIStyle.WindowsXP;
				}

				return UserPreferenceTheme.UserPreferenceUIStyle.WindowsClassic;
			}
		}
		#endregion

		/// <summary>
		/// Starts from an Idle border and no glyph. When hovered, a wrapped ClassicTheme (or a
		/// UserPreferenceTheme while UIStyle is WindowsClassic) gets the Over border; otherwise
		/// position selects First, Last or Alone, and any other position keeps Idle. Down uses the
		/// Down border. Only Ascending or Descending sets a glyph.
		/// </summary>
		internal override void SelectColumnHeaderPaintables( SortedColumnHeaderState state, out IPaintable columnHeaderSortingGlyphPaintable, out IPaintable columnHeaderBorderPaintable )
		{
			columnHeaderSortingGlyphPaintable=null;
			columnHeaderBorderPaintable=this.ColumnHeaderBorder.Idle;

			switch(state.UI)
			{
				case SortedColumnHeaderState.SubStateUI.Over:
				{
					if(this.ActiveTheme is ClassicTheme)
					{
						columnHeaderBorderPaintable=this.ColumnHeaderBorder.Over;
					}
					else if((this.ActiveTheme is UserPreferenceTheme) && ( this.UIStyle == UserPreferenceTheme.UserPreferenceUIStyle.WindowsClassic ))
					{
						columnHeaderBorderPaintable=this.ColumnHeaderBorder.Over;
					}
					else
					{
						switch(state.Position)
						{
							case SortedColumnHeaderState.SubStatePosition.First:
								columnHeaderBorderPaintable=this.ColumnHeaderBorder.First;
								break;
							case SortedColumnHeaderState.SubStatePosition.Last:
								columnHeaderBorderPaintable=this.ColumnHeaderBorder.Last;
								break;
							case SortedColumnHeaderState.SubStatePosition.Alone:
								columnHeaderBorderPaintable=this.ColumnHeaderBorder.Alone;
								break;
						}
					}
          break;
				}
				case SortedColumnHeaderState.SubStateUI.Down:
					columnHeaderBorderPaintable=this.ColumnHeaderBorder.Down;
					break;
			}

			switch(state.Sorting)
			{
				case SortedColumnHeaderState.SubStateSorting.Ascending:
					columnHeaderSortingGlyphPaintable=this.ColumnHeaderSortingGlyph.Ascending;
					return;
				case SortedColumnHeaderState.SubStateSorting.Descending:
					columnHeaderSortingGlyphPaintable=this.ColumnHeaderSortingGlyph.Descending;
					return;
			}
		}

		public override void CalculateComboBoxRectangles( Rectangle rectangle, RightToLeft rightToLeft, out Rectangle textClientRectangle, out Rectangle buttonRectangle )
		{
			this.ActiveTheme.CalculateComboBoxRectangles( rectangle, rightToLeft, out textClientRectangle, out buttonRectangle );
		}

    #region Methods

    internal override void AdjustToUserPreferences( UserPreferenceChangedEventArgs e )
    {
      if( e == null || e.Category == UserPreferenceCategory.VisualStyle )
      {      
        if( SystemInfo.HasThemes() && SystemTheme.IsAvailable )
        {
          // Each VisualStyle change builds a new wrapped theme; a new UserPreferenceXPTheme
          // subscribes to preference changes itself and chooses its own theme while it is
          // constructed.
          this.ActiveTheme = new UserPreferenceXPTheme();
        }
        else
        {
          this.ActiveTheme = new ClassicTheme();
        } 
      }
      
      // The base call comes after the assignment, so it works with the newly chosen theme.
      base.AdjustToUserPreferences( e );
    }
    #endregion
  }
}
