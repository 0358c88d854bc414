/*
 * Maps each ThemeColorType to at most one WorkbookThemeColor. Add throws on a duplicate type, and
 * the indexer throws InvalidDataException for a type never added.
 */
using System.Collections.Generic;
using System.IO;

using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class WorkbookThemeColors
  {
    Dictionary<ThemeColorType, WorkbookThemeColor> m_themeColors;

    internal WorkbookThemeColors()
    {
      m_themeColors = new Dictionary<ThemeColorType, WorkbookThemeColor>();
    }

    public WorkbookThemeColor this[ ThemeColorType themeColorType ]
    {
      get
      {
        WorkbookThemeColor themeColor;
        if( m_themeColors.TryGetValue( themeColorType, out themeColor ) )
          return themeColor;
        else
          throw new InvalidDataException( "Can't find themeColorType in current Workbook.Theme." );
      }
    }

    /// <summary>
    /// Theme.Read calls this once per color it finds; nothing here removes or replaces an entry.
    /// </summary>
    internal void Add( ThemeColorType themeColorType, Color color )
    {
      m_themeColors.Add( themeColorType, new WorkbookThemeColor( themeColorType, color ) );
    }
  }
}
