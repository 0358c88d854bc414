/*
 * One scheme color of a workbook theme: its ThemeColorType is fixed, while its color can be
 * changed in place.
 */
using System;

using Xceed.Drawing;

namespace Xceed.Workbooks.NET
{
  public class WorkbookThemeColor : IReadonlyThemeColor
  {
    internal WorkbookThemeColor( ThemeColorType type, Color color )
    {
      this.Type = type;
      this.Color = color;
    }

    public Color Color
    {
      get;
      set;
    }

    public ThemeColorType Type
    {
      get;
      private set;
    }
  }
}
