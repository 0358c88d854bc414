/*
 * Flags for which preview days show: previous, next, both or none.
 */
using System;

namespace Xceed.Editors
{
  [Flags()]
  internal enum PreviewDaysVisibility
  {
    None     = 0x00000000,
    Previous = 0x00000001,
    Next     = 0x00000002,
    Both     = 0x00000003,
  }
}
