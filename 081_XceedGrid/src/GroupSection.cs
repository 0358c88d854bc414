/*
 * Names a group's header, body and footer sections for paintable-row lookups.
 */
namespace Xceed.Grid
{
  internal enum GroupSection
  {
    Header,
    Body,
    Footer
  }
}
