/*
 * HRESULT-style status codes used as return values across these helpers: 0 and 1 mean success, and
 * codes with the high bit set mean failure; E_ABORT is what a worker's stream receives when it is
 * stopped.
 */
using System;

namespace Xceed.Utils.Threading
{
  internal class MyWindows
  {
    //
    // Success codes
    //
    public const UInt32 S_OK = 0;           // Operation successful
    public const UInt32 S_FALSE = 1;

    //
    // Error codes
    //
    public const UInt32 E_NOTIMPL = 0x80004001;
    public const UInt32 E_NOINTERFACE = 0x80004002;
    public const UInt32 E_ABORT = 0x80004004;
    public const UInt32 E_FAIL = 0x80004005;
    public const UInt32 STG_E_INVALIDFUNCTION = 0x80030001;
    public const UInt32 E_OUTOFMEMORY = 0x8007000E;
    public const UInt32 E_INVALIDARG = 0x80070057;
    public const UInt32 HRESULT_WIN32_ERROR_NEGATIVE_SEEK = 0x80070083;

    public MyWindows() { }

  }
}
