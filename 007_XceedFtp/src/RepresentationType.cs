/*
 * Data representation types: Ascii is 0 and Binary is 1.
 */
namespace Xceed.Ftp
{
  public enum RepresentationType
  {
    Ascii,
    Binary
  }
}
