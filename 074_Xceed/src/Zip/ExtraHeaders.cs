/*
 * Flags for extra zip headers; each has its own bit, so values can be combined.
 */
using System;

namespace Xceed.Zip
{
  [Flags]
  public enum ExtraHeaders :int
  {
    None      = 0x00,
    Unicode   = 0x01,
    FileTimes = 0x02,
    ExtendedTimeStamp = 0x04,
    UTF8Filename      = 0x08,
    UTF8Comment       = 0x10
  }
}
