/*
 * Data channel protection levels; Integrity and Confidential fail compilation, leaving Clear and
 * Private.
 */
using System;

namespace Xceed.Ftp
{
  public enum DataChannelProtection
  {
    Clear = 0x00,
    [Obsolete( "This value is obsolete.", true )]
    Integrity = 0x01,
    [Obsolete( "This value is obsolete.", true )]
    Confidential = 0x02,
    Private = 0x03
  }
}
