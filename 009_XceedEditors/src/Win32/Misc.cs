/*
 * Draws a string into a rectangle of a Graphics in the given font and colour. On Windows 95 and 98
 * (Win32Windows, version 4, minor below 90) it uses GDI+ DrawString with no wrapping. Elsewhere it
 * shifts the bounds by the Graphics translation, takes the device context and draws through GDI
 * DrawText, setting font, colour and a transparent background first and restoring them afterward.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Xceed.Editors.Win32
{
	internal class Misc
	{
		/// <summary>
		/// Mirrors the Win32 RECT layout of edges, not sizes: Rectangle(10, 20, 30, 40) becomes
		/// left 10, top 20, right 40, bottom 60.
		/// </summary>
		private struct win32rect
		{
			internal win32rect( Rectangle rectangle )
			{
				this.left	= rectangle.Left;
				this.top	= rectangle.Top;
				this.right	= rectangle.Right;
				this.bottom	= rectangle.Bottom;
			}
  
			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[DllImport( "User32.dll", EntryPoint = "DrawTextA", CharSet = CharSet.Ansi )]
		static extern int DrawText( IntPtr hdc, string lpString, int textLength, ref win32rect rect, uint format );
		/// <summary>
		/// Wide-character entry point, tried first when drawing; the ANSI one above is the
		/// fallback.
		/// </summary>
		[DllImport( "User32.dll", EntryPoint = "DrawTextW", CharSet = CharSet.Unicode )]
		static extern int DrawTextUnicode( IntPtr hdc, string lpString, int textLength, ref win32rect rect, uint format );

		[DllImport( "gdi32.dll")]
		static extern IntPtr SelectObject( IntPtr hdc, IntPtr handle );

		[DllImport( "gdi32.dll")]
		static extern bool DeleteObject( IntPtr handle );

		[DllImport( "gdi32.dll")]
		static extern int SetTextColor( IntPtr hdc, int color );

		[DllImport( "gdi32.dll")]
		static extern int SetBkMode( IntPtr hdc, int mode );

		public static void DrawTextBox( System.Drawing.Graphics graphics, System.Drawing.Rectangle bounds, System.Drawing.Font font, System.Drawing.Color foreColor, string text )
		{
			OperatingSystem OS    = Environment.OSVersion;

			if(OS.Platform == PlatformID.Win32Windows && OS.Version.Major == 4 && OS.Version.Minor < 90)
			{
				using(System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(foreColor))
				{
					using(StringFormat stringFormat     = new StringFormat(StringFormatFlags.NoWrap))
					{
						stringFormat.Trimming         = StringTrimming.None;
						graphics.DrawString(text, font, brush, bounds, stringFormat);
					} 
				}

				return;
			}

			// translate bounds to the graphics position on the stack
			bounds.Offset((int)graphics.Transform.OffsetX, (int)graphics.Transform.OffsetY);

			// GDI+ drawing on this Graphics is blocked until ReleaseHdc runs in the finally block.
			IntPtr hdc = graphics.GetHdc();

			if(hdc != IntPtr.Zero)
			{
				win32rect rect = new win32rect(bounds);

				try
				{
					IntPtr hFont       = font.ToHfont();
					IntPtr hFontOld    = SelectObject(hdc, hFont);
					// COLORREF packs 0x00BBGGRR: R 255, G 128, B 0 gives 0x000080FF.
					int    oldTextColor= SetTextColor(hdc, (foreColor.B << 16) & 0x00FF0000 | (foreColor.G << 8) & 0x0000FF00 | (foreColor.R) & 0x000000FF);
					int    oldBkMode   = SetBkMode(hdc, 1);

					//default to unicode in case the OS fails us...
					try
					{
						DrawTextUnicode(hdc, text, text.Length, ref rect, 
							/*DT_EDITCONTROL*/ 0x00002000 );
					}
					catch
					{
						DrawText(hdc, text, text.Length, ref rect, 
							/*DT_EDITCONTROL*/ 0x00002000 );
					}

					// Restored in reverse order; the font handle from ToHfont is deleted only
					// after being deselected.
					SetBkMode(hdc, oldBkMode);
					SetTextColor(hdc, oldTextColor);
					SelectObject(hdc, hFontOld);
					DeleteObject(hFont);
				}
				finally
				{
					graphics.ReleaseHdc(hdc);
				}
			}
		}
	}
}
