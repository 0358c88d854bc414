using System;
using System.Runtime.InteropServices;

// Namespaces 076 names in usings only
namespace Xceed.DockingWindows.Layout { }
namespace Xceed.Utils.KeyboardMouse { }

namespace Xceed.Utils.Environment
{
  /// <summary>
  /// Facts about the running system that change how the windows behave.
  /// </summary>
  internal static class XceedSystemInformation
  {
    /// <summary>
    /// Windows Vista or later (NT 6.0+); false off Windows.
    /// </summary>
    public static bool IsVista
    {
      get
      {
        OperatingSystem os = System.Environment.OSVersion;
        return ( os.Platform == PlatformID.Win32NT ) && ( os.Version.Major >= 6 );
      }
    }
  }
}

namespace Xceed.Utils.Win32
{
  /// <summary>
  /// The window-style entry points the tabbed MDI manager uses. Under Mono (no user32.dll) the
  /// styles are not Win32 styles: GetWindowLong reads 0, SetWindowLong does nothing, and GetParent
  /// walks the WinForms parents.
  /// </summary>
  internal sealed partial class User32
  {
    public const int GWL_EXSTYLE = -20;

    public static uint GetWindowLong( IntPtr hWnd, int index )
    {
      if( IsUnix )
        return 0;

      return GetWindowLongNative( hWnd, index );
    }

    public static int SetWindowLong( IntPtr hWnd, int index, uint value )
    {
      if( IsUnix )
        return 1;

      return SetWindowLongNative( hWnd, index, value );
    }

    public static IntPtr GetParent( IntPtr hWnd )
    {
      if( IsUnix )
      {
        System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle( hWnd );
        return ( ( control == null ) || ( control.Parent == null ) ) ? IntPtr.Zero : control.Parent.Handle;
      }

      return GetParentNative( hWnd );
    }

    [DllImport( "user32.dll", EntryPoint = "GetWindowLong", SetLastError = true )]
    private static extern uint GetWindowLongNative( IntPtr hWnd, int index );

    [DllImport( "user32.dll", EntryPoint = "SetWindowLong", SetLastError = true )]
    private static extern int SetWindowLongNative( IntPtr hWnd, int index, uint value );

    [DllImport( "user32.dll", EntryPoint = "GetParent" )]
    private static extern IntPtr GetParentNative( IntPtr hWnd );
  }

  internal sealed partial class Messages
  {
    public const int WM_SETREDRAW = 0x000B;
    public const uint WS_EX_CLIENTEDGE = 0x00000200;
    public const int SWP_NOSIZE = 0x0001;
    public const int SWP_NOMOVE = 0x0002;
    public const int SWP_NOZORDER = 0x0004;
    public const int SWP_FRAMECHANGED = 0x0020;
  }
}
