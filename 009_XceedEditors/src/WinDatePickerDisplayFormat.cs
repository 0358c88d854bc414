/*
 * Date picker display formats: Short, Long or Custom, numbered from zero.
 */
namespace Xceed.Editors
{
  internal enum WinDatePickerDisplayFormat
  {
    Short,
    Long,
    Custom
  };
}
