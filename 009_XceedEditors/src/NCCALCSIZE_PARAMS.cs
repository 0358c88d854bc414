/*
 * Sequential-layout mirror of the Win32 NCCALCSIZE_PARAMS: three RECTs, then a pointer to window
 * position data.
 */
using System;
using System.Runtime.InteropServices;
using Xceed.Utils.Win32;

namespace Xceed.Editors
{
  [ StructLayout( LayoutKind.Sequential ) ]

  internal struct NCCALCSIZE_PARAMS
  {
    public User32.RECT rgrc0;
    public User32.RECT rgrc1;
    public User32.RECT rgrc2;
    public IntPtr lppos;
  }
}
