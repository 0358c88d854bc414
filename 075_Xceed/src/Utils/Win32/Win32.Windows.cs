using System;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Win32
{
  /// <summary>
  /// Window placement and window DC entry points of user32.dll (the editors' floating windows and
  /// non-client painting). They exist only on Windows.
  /// </summary>
  internal sealed partial class User32
  {
    public const int GA_ROOT = 2;
    public const int SW_SHOWNA = 8;
    public const int HWND_TOPMOST = -1;
    public const int SWP_NOSIZE = 0x0001;
    public const int SWP_NOMOVE = 0x0002;
    public const int SWP_NOACTIVATE = 0x0010;
    public const int HTTOPLEFT = 13;
    public const int HTTOPRIGHT = 14;
    public const int HTBOTTOMLEFT = 16;
    public const int HTBOTTOMRIGHT = 17;

    [StructLayout( LayoutKind.Sequential )]
    public struct RECT
    {
      public int left;
      public int top;
      public int right;
      public int bottom;
    }

    [StructLayout( LayoutKind.Sequential )]
    public struct POINT
    {
      public int x;
      public int y;

      public POINT( int x, int y )
      {
        this.x = x;
        this.y = y;
      }
    }

    [DllImport( "user32.dll" )]
    public static extern IntPtr GetAncestor( IntPtr hWnd, int flags );

    [DllImport( "user32.dll" )]
    public static extern IntPtr GetWindowDC( IntPtr hWnd );

    [DllImport( "user32.dll" )]
    public static extern bool GetWindowRect( IntPtr hWnd, out RECT rect );

    [DllImport( "user32.dll" )]
    public static extern bool ShowWindow( IntPtr hWnd, int cmdShow );

    [DllImport( "user32.dll" )]
    public static extern bool SetWindowPos( IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags );
  }
}
