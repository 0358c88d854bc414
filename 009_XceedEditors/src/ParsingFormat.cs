/*
 * Parsing format choices: DisplayFormat (0) or EditFormat (1).
 */
namespace Xceed.Editors
{
  public enum ParsingFormat
  {
    DisplayFormat,
    EditFormat
  };
}
