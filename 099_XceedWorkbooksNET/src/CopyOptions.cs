/*
 * Two transfer choices, Copy and Cut; Copy is 0 and so the default.
 */
namespace Xceed.Workbooks.NET
{
  public enum CopyOptions
  {
    Copy,
    Cut
  }
}
