/*
 * Text direction with explicit values 0 to 2; Context is the default.
 */
namespace Xceed.Workbooks.NET
{
  public enum TextDirectionAlignment
  {
    Context = 0,
    LeftToRight = 1,
    RightToLeft = 2
  }
}
