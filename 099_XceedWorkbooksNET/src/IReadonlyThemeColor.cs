/*
 * Exposes only the theme color type, as a read-only property with no setter.
 */
using System;

namespace Xceed.Workbooks.NET
{
  public interface IReadonlyThemeColor 
  {
    ThemeColorType Type { get; }
  }
}
