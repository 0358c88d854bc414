/*
 * Internal structure types: File, Record and Page, numbered from zero.
 */
namespace Xceed.Ftp
{
  internal enum StructureType
  {
    File,
    Record,
    Page
  }
}
