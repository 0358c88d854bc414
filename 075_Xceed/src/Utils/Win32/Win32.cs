using System;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Win32
{
  /// <summary>
  /// Options of GetDCEx.
  /// </summary>
  [Flags]
  internal enum DeviceContextOption : int
  {
    DCX_WINDOW = 0x00000001,
    DCX_CACHE = 0x00000002,
    DCX_NORESETATTRS = 0x00000004,
    DCX_CLIPCHILDREN = 0x00000008,
    DCX_CLIPSIBLINGS = 0x00000010,
    DCX_PARENTCLIP = 0x00000020,
    DCX_EXCLUDERGN = 0x00000040,
    DCX_INTERSECTRGN = 0x00000080,
    DCX_LOCKWINDOWUPDATE = 0x00000400,
  }

  /// <summary>
  /// Raster operations of PatBlt.
  /// </summary>
  internal enum PatBltOption : int
  {
    PATCOPY = 0x00F00021,
    PATINVERT = 0x005A0049,
    DSTINVERT = 0x00550009,
    BLACKNESS = 0x00000042,
    WHITENESS = 0x00FF0062,
  }

  /// <summary>
  /// Sequential layout keeps x then y in memory, so the struct marshals as the native two-int
  /// POINT.
  /// </summary>
  [StructLayout( LayoutKind.Sequential )]
  internal struct POINT
  {
    public int x;
    public int y;

    public POINT( int x, int y )
    {
      this.x = x;
      this.y = y;
    }
  }

  /// <summary>
  /// user32.dll entry points. They exist only on Windows: elsewhere a call throws
  /// DllNotFoundException or EntryPointNotFoundException.
  /// </summary>
  internal sealed partial class User32
  {
    private User32()
    {
    }

    [DllImport( "user32.dll" )]
    public static extern IntPtr GetDesktopWindow();

    [DllImport( "user32.dll" )]
    public static extern IntPtr GetDCEx( IntPtr hWnd, IntPtr hrgnClip, DeviceContextOption flags );

    /// <summary>
    /// Every device context obtained from GetDCEx is given back here.
    /// </summary>
    [DllImport( "user32.dll" )]
    public static extern int ReleaseDC( IntPtr hWnd, IntPtr hDC );

    [DllImport( "user32.dll", EntryPoint = "WindowFromPoint" )]
    private static extern IntPtr WindowFromPointNative( POINT point );

    [DllImport( "user32.dll", EntryPoint = "MapWindowPoints" )]
    private static extern int MapWindowPointsNative( IntPtr hWndFrom, IntPtr hWndTo, ref POINT point, int cPoints );
  }

  /// <summary>
  /// gdi32.dll entry points (Windows only, as User32).
  /// </summary>
  internal sealed partial class Gdi32
  {
    private Gdi32()
    {
    }

    [DllImport( "gdi32.dll" )]
    public static extern IntPtr SelectObject( IntPtr hdc, IntPtr hgdiobj );

    [DllImport( "gdi32.dll" )]
    public static extern bool PatBlt( IntPtr hdc, int nXLeft, int nYLeft, int nWidth, int nHeight, PatBltOption dwRop );

    /// <summary>
    /// Scan lines of the bit array are padded to 16 bits, hence short elements.
    /// </summary>
    [DllImport( "gdi32.dll" )]
    public static extern IntPtr CreateBitmap( int nWidth, int nHeight, int cPlanes, int cBitsPerPel, short[] lpvBits );

    [DllImport( "gdi32.dll" )]
    public static extern IntPtr CreatePatternBrush( IntPtr hbmp );

    /// <summary>
    /// Releases the bitmaps and brushes made by CreateBitmap and CreatePatternBrush.
    /// </summary>
    [DllImport( "gdi32.dll" )]
    public static extern bool DeleteObject( IntPtr hObject );
  }
}
