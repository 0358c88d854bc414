/*
 * Declares text-drawing imports from User32 and GDI together with a RECT layout that converts from
 * a System.Drawing Rectangle. Every member is private, so only code inside Misc can call them.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Xceed.Editors.Win32
{
    internal class Misc
    {
        /// <summary>
        /// Fields follow the Win32 RECT order of left, top, right and bottom. The constructor turns
        /// width and height into edges, e.g. (10,20,30,40) gives right 40 and bottom 60.
        /// </summary>
        private struct win32rect
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            internal win32rect( Rectangle rectangle )
            {
                left = rectangle.Left;
                top = rectangle.Top;
                right = rectangle.Right;
                bottom = rectangle.Bottom;
            }
        }

        /// <summary>
        /// The ANSI and Unicode DrawText entry points are imported under separate names so that
        /// callers can pick either one explicitly.
        /// </summary>
        [DllImport( "User32.dll", EntryPoint = "DrawTextA", CharSet = CharSet.Ansi )]
        private static extern int DrawText( IntPtr hdc, string lpString, int textLength,
            ref win32rect rect, uint format );

        [DllImport( "User32.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode )]
        private static extern int DrawTextUnicode( IntPtr hdc, string lpString, int textLength,
            ref win32rect rect, uint format );

        [DllImport( "gdi32.dll" )]
        private static extern IntPtr SelectObject( IntPtr hdc, IntPtr handle );

        [DllImport( "gdi32.dll" )]
        private static extern int SetTextColor( IntPtr hdc, int color );

        [DllImport( "gdi32.dll" )]
        private static extern int SetBkMode( IntPtr hdc, int mode );
    }
}
