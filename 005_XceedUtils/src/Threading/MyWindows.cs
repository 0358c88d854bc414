/*
 * HRESULT-style status codes used by the threading helpers: S_OK (0) means success, S_FALSE marks
 * a short read, and the E_ codes are failures, such as E_ABORT when writing is stopped.
 */
namespace Xceed.Utils.Threading
{
    // copied constants from winerror.h
    internal class MyWindows
  {
    public const uint S_OK = 0x00000000;
    public const uint S_FALSE = 0x00000001;

    public const uint E_NOTIMPL = 0x80004001;
    public const uint E_NOINTERFACE = 0x80004002;
    public const uint E_ABORT = 0x80004004;
    public const uint E_FAIL = 0x80004005;

    public const uint STG_E_INVALIDFUNCTION = 0x80030001;
    public const uint E_OUTOFMEMORY = 0x8007000E;
    public const uint E_INVALIDARG = 0x80070057;

    public const uint HRESULT_WIN32_ERROR_NEGATIVE_SEEK = 0x80070083;
  }
}
