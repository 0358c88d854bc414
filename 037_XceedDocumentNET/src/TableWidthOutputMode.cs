/*
 * Width output modes; All is 0, so it is the default.
 */
namespace Xceed.Document.NET
{
  public enum TableWidthOutputMode
  {
    All,
    RelativeOnly,
    None
  }
}
