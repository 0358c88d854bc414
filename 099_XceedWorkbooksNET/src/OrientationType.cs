/*
 * Page orientation choices; Portrait is 0 and thus the default value.
 */
namespace Xceed.Workbooks.NET
{
  public enum OrientationType
  {
    Portrait,
    Landscape
  }
}
