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

      public int X
      {
        get { return x; }
      }

      public int Y
      {
        get { return y; }
      }

      public static POINT FromPoint( System.Drawing.Point point )
      {
        return new POINT( point.X, point.Y );
      }
    }

    /// <summary>
    /// True where user32.dll does not exist (Mono on Linux/macOS): the wrappers below then do the
    /// same work with System.Windows.Forms.
    /// </summary>
    internal static bool IsUnix
    {
      get
      {
        return ( System.Environment.OSVersion.Platform == PlatformID.Unix ) || ( System.Environment.OSVersion.Platform == PlatformID.MacOSX );
      }
    }

    public static IntPtr GetAncestor( IntPtr hWnd, int flags )
    {
      if( IsUnix )
      {
        System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle( hWnd );

        if( ( control == null ) || ( control.TopLevelControl == null ) )
          return hWnd;

        return control.TopLevelControl.Handle;
      }

      return GetAncestorNative( hWnd, flags );
    }

    /// <summary>
    /// No window DC under Mono: IntPtr.Zero, which the callers take as "nothing to draw on".
    /// </summary>
    public static IntPtr GetWindowDC( IntPtr hWnd )
    {
      if( IsUnix )
        return IntPtr.Zero;

      return GetWindowDCNative( hWnd );
    }

    public static bool GetWindowRect( IntPtr hWnd, out RECT rect )
    {
      if( IsUnix )
      {
        rect = new RECT();
        System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle( hWnd );

        if( control == null )
          return false;

        System.Drawing.Rectangle bounds = ( control.Parent == null ) ? control.Bounds : control.Parent.RectangleToScreen( control.Bounds );
        rect.left = bounds.Left;
        rect.top = bounds.Top;
        rect.right = bounds.Right;
        rect.bottom = bounds.Bottom;
        return true;
      }

      return GetWindowRectNative( hWnd, out rect );
    }

    /// <summary>
    /// Under Mono the callers show their window through WinForms; this does nothing there.
    /// </summary>
    public static bool ShowWindow( IntPtr hWnd, int cmdShow )
    {
      if( IsUnix )
        return false;

      return ShowWindowNative( hWnd, cmdShow );
    }

    /// <summary>
    /// Under Mono only the z-order is kept: HWND_TOPMOST makes the form TopMost.
    /// </summary>
    public static bool SetWindowPos( IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags )
    {
      if( IsUnix )
      {
        System.Windows.Forms.Form form = System.Windows.Forms.Control.FromHandle( hWnd ) as System.Windows.Forms.Form;

        if( ( form != null ) && ( hWndInsertAfter == ( IntPtr )HWND_TOPMOST ) )
          form.TopMost = true;

        return true;
      }

      return SetWindowPosNative( hWnd, hWndInsertAfter, x, y, cx, cy, flags );
    }

    /// <summary>
    /// Under Mono: the deepest visible control of the topmost open form under the screen point
    /// (topmost forms, such as drop-downs, first, then the last opened first).
    /// </summary>
    public static IntPtr WindowFromPoint( POINT point )
    {
      if( !IsUnix )
        return WindowFromPointNative( point );

      System.Drawing.Point screenPoint = new System.Drawing.Point( point.x, point.y );
      System.Collections.Generic.List<System.Windows.Forms.Form> forms = new System.Collections.Generic.List<System.Windows.Forms.Form>();

      foreach( System.Windows.Forms.Form form in System.Windows.Forms.Application.OpenForms )
        forms.Insert( form.TopMost ? 0 : forms.FindLastIndex( f => f.TopMost ) + 1, form );

      foreach( System.Windows.Forms.Form form in forms )
      {
        if( !form.Visible || !form.Bounds.Contains( screenPoint ) )
          continue;

        System.Windows.Forms.Control control = form;
        System.Windows.Forms.Control child = control.GetChildAtPoint( control.PointToClient( screenPoint ) );

        while( ( child != null ) && child.Visible )
        {
          control = child;
          child = control.GetChildAtPoint( control.PointToClient( screenPoint ) );
        }

        return control.Handle;
      }

      return IntPtr.Zero;
    }

    /// <summary>
    /// Under Mono only a client point of a control mapped to the screen (a null target window).
    /// </summary>
    public static int MapWindowPoints( IntPtr hWndFrom, IntPtr hWndTo, ref POINT point, int cPoints )
    {
      if( !IsUnix )
        return MapWindowPointsNative( hWndFrom, hWndTo, ref point, cPoints );

      System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle( hWndFrom );

      if( ( control == null ) || ( hWndTo != IntPtr.Zero ) )
        return 0;

      System.Drawing.Point screenPoint = control.PointToScreen( new System.Drawing.Point( point.x, point.y ) );
      point.x = screenPoint.X;
      point.y = screenPoint.Y;
      return 1;
    }

    [DllImport( "user32.dll", EntryPoint = "GetAncestor" )]
    private static extern IntPtr GetAncestorNative( IntPtr hWnd, int flags );

    [DllImport( "user32.dll", EntryPoint = "GetWindowDC" )]
    private static extern IntPtr GetWindowDCNative( IntPtr hWnd );

    [DllImport( "user32.dll", EntryPoint = "GetWindowRect" )]
    private static extern bool GetWindowRectNative( IntPtr hWnd, out RECT rect );

    [DllImport( "user32.dll", EntryPoint = "ShowWindow" )]
    private static extern bool ShowWindowNative( IntPtr hWnd, int cmdShow );

    [DllImport( "user32.dll", EntryPoint = "SetWindowPos" )]
    private static extern bool SetWindowPosNative( IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, int flags );
  }
}

namespace Xceed.Utils.Win32
{
  /// <summary>
  /// Window message numbers and SendMessage.
  /// </summary>
  internal sealed partial class Messages
  {
    private Messages()
    {
    }

    public const int WM_NCCALCSIZE = 0x0083;
    public const int WM_NCHITTEST = 0x0084;
    public const int WM_NCPAINT = 0x0085;
    public const int WM_NCACTIVATE = 0x0086;
    public const int WM_NCLBUTTONDOWN = 0x00A1;
    public const int WM_NCRBUTTONDOWN = 0x00A4;
    public const int WM_NCMBUTTONDOWN = 0x00A7;
    public const int WM_LBUTTONDOWN = 0x0201;
    public const int WM_RBUTTONDOWN = 0x0204;
    public const int WM_MBUTTONDOWN = 0x0207;
    public const int WM_PRINT = 0x0317;

    /// <summary>
    /// Under Mono the message goes straight to the window procedure of the control owning the
    /// handle, as SendMessage does for a window of the calling thread.
    /// </summary>
    public static IntPtr SendMessage( IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam )
    {
      if( User32.IsUnix )
      {
        System.Windows.Forms.Control control = System.Windows.Forms.Control.FromHandle( hWnd );

        if( control == null )
          return IntPtr.Zero;

        object[] arguments = new object[] { System.Windows.Forms.Message.Create( hWnd, ( int )msg, wParam, lParam ) };
        typeof( System.Windows.Forms.Control ).GetMethod( "WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).Invoke( control, arguments );
        return ( ( System.Windows.Forms.Message )arguments[ 0 ] ).Result;
      }

      return SendMessageNative( hWnd, msg, wParam, lParam );
    }

    public static int SendMessage( IntPtr hWnd, int msg, int wParam, int lParam )
    {
      return SendMessage( hWnd, ( uint )msg, ( IntPtr )wParam, ( IntPtr )lParam ).ToInt32();
    }

    [DllImport( "user32.dll", EntryPoint = "SendMessage" )]
    private static extern IntPtr SendMessageNative( IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam );
  }

  internal enum WindowMessages : int
  {
    WM_NCACTIVATE = 0x0086,
    WM_SIZING = 0x0214
  }

  [Flags]
  internal enum RedrawFlags : uint
  {
    RDW_INVALIDATE = 0x0001,
    RDW_UPDATENOW = 0x0100,
    RDW_FRAME = 0x0400
  }

  [Flags]
  internal enum RedrawWindowFlags : uint
  {
    Invalidate = 0x0001,
    Frame = 0x0400
  }

  [Flags]
  internal enum PrintWindowFlags : int
  {
    PRF_NONCLIENT = 0x00000002
  }
}
