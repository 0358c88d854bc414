/*
 * Date picker edit formats: Short (0) or Custom (1).
 */
namespace Xceed.Editors
{
  public enum WinDatePickerEditFormat
  {
    Short,
    Custom
  }
}
