/*
 * Lists three margin presets; Count follows them, so it holds the value 3.
 */
namespace Xceed.Workbooks.NET
{
  public enum MarginPreset
  {
    Narrow,
    Normal,
    Wide,
    Count
  }
}
