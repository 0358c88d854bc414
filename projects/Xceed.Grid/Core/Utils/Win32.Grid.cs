using System;

namespace Xceed.Utils.Win32
{
  /// <summary>
  /// The window messages the grid's message filter handles.
  /// </summary>
  internal static class WM
  {
    /// <summary>
    /// The values must match the Win32 message identifiers. Each non-client mouse message is the
    /// client one minus 0x160, for example 0x0201 - 0x160 = 0x00A1.
    /// </summary>
    public const int NCHITTEST = 0x0084;
    public const int NCMOUSEMOVE = 0x00A0;
    public const int NCLBUTTONDOWN = 0x00A1;
    public const int NCLBUTTONUP = 0x00A2;
    public const int NCLBUTTONDBLCLK = 0x00A3;
    public const int NCRBUTTONDOWN = 0x00A4;
    public const int NCRBUTTONUP = 0x00A5;
    public const int NCRBUTTONDBLCLK = 0x00A6;
    public const int NCMBUTTONDOWN = 0x00A7;
    public const int NCMBUTTONUP = 0x00A8;
    public const int NCMBUTTONDBLCLK = 0x00A9;
    public const int NCXBUTTONDOWN = 0x00AB;
    public const int NCXBUTTONUP = 0x00AC;
    public const int NCXBUTTONDBLCLK = 0x00AD;
    public const int KEYDOWN = 0x0100;
    public const int MOUSEMOVE = 0x0200;
    public const int LBUTTONDOWN = 0x0201;
    public const int LBUTTONUP = 0x0202;
    public const int LBUTTONDBLCLK = 0x0203;
    public const int RBUTTONDOWN = 0x0204;
    public const int RBUTTONUP = 0x0205;
    public const int RBUTTONDBLCLK = 0x0206;
    public const int MBUTTONDOWN = 0x0207;
    public const int MBUTTONUP = 0x0208;
    public const int MBUTTONDBLCLK = 0x0209;
    public const int XBUTTONDOWN = 0x020B;
    public const int XBUTTONUP = 0x020C;
    public const int XBUTTONDBLCLK = 0x020D;
    /// <summary>
    /// The two leave messages are only sent after mouse tracking was requested.
    /// </summary>
    public const int NCMOUSELEAVE = 0x02A2;
    public const int MOUSELEAVE = 0x02A3;
  }
}
