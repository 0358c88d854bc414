/*
 * Draws a string into a rectangle of a Graphics: with GDI+ DrawString on the Win32Windows platform
 * below version 4.90, and with GDI DrawText through the Graphics' device context elsewhere. On the
 * GDI path the font, text colour and background mode are selected into the device context and the
 * text is drawn. Each setting is then restored, the temporary font handle deleted and the device
 * context released.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;
namespace Xceed.Editors.Win32
{
	internal class Misc
	{
		/// <summary>
		/// Lays out the Win32 RECT as left, top, right and bottom edges for the DrawText calls.
		/// </summary>
		private struct win32rect
		{
			internal win32rect( System.Drawing.Rectangle rectangle )
			{
				left = rectangle.Left;
				top = rectangle.Top;
				right = rectangle.Right;
				bottom = rectangle.Bottom;
			}

			public int left;
			public int top;
			public int right;
			public int bottom;
		}

		[DllImport("User32.dll", EntryPoint="DrawTextA", CharSet=CharSet.Ansi)]
		static extern int DrawText( IntPtr hdc, string lpString, int textLength, ref win32rect rect, uint format );
		
		[DllImport("User32.dll", EntryPoint="DrawTextW", CharSet=CharSet.Unicode)]
		static extern int DrawTextUnicode( IntPtr hdc, string lpString, int textLength, ref win32rect rect, uint format );
		
		[DllImport( "gdi32.dll" )]
		static extern IntPtr SelectObject( IntPtr hdc, IntPtr handle );

		[DllImport( "gdi32.dll" )]
		static extern bool DeleteObject( IntPtr handle );

		[DllImport( "gdi32.dll" )]
		static extern int SetTextColor( IntPtr hdc, int color );

		[DllImport( "gdi32.dll" )]
		static extern int SetBkMode( IntPtr hdc, int mode );
	
		public static void DrawTextBox( Graphics graphics, Rectangle bounds, Font font, Color foreColor, string text )
		{	
			OperatingSystem os = Environment.OSVersion;
			if ( os.Platform == PlatformID.Win32Windows && os.Version.Major == 4 && os.Version.Minor < 90 )
			{
				// kind of call does not work on win9x because the graphics is already used by triple buffering
				using ( SolidBrush brush = new SolidBrush( foreColor ) )
				{
					using ( StringFormat format = new StringFormat( StringFormatFlags.NoWrap ) )
					{
						format.Trimming = StringTrimming.None;

						graphics.DrawString( text, font, brush, bounds, format );
					}
				}
			}
			else
			{
				// The device context does not carry the Graphics translation, so that offset is
				// added to bounds by hand, truncated to whole pixels; rotation or scaling is not
				// applied.
				bounds.Offset( ( int )graphics.Transform.OffsetX, ( int )graphics.Transform.OffsetY );
                
				IntPtr hdc = graphics.GetHdc();
				if (hdc != System.IntPtr.Zero )
				{
					win32rect lpRect = new win32rect( bounds );

					try
					{
						IntPtr hNewFont = font.ToHfont();
						IntPtr hFont = SelectObject( hdc, hNewFont );
						// The text colour is packed with blue in the high byte and red in the low
						// byte, so Color.Red (255,0,0) becomes 0x0000FF.
						int oldtextc = SetTextColor( hdc, ( foreColor.B & 0xFF ) << 16 | ( foreColor.G & 0xFF ) << 8 | foreColor.R );
						int old = SetBkMode( hdc, 1 /* TRANSPARENT */ );
						
						try
						{
							// If the Unicode call throws, the ANSI call draws the same text
							// instead.
							DrawTextUnicode( hdc, text, text.Length, ref lpRect, (uint)0x2000 /* DT_EDITCONTROL */ );
						}
						catch
						{
							DrawText( hdc, text, text.Length, ref lpRect, (uint)0x2000 /* DT_EDITCONTROL */ );
						}

						SetBkMode( hdc, old );
						SetTextColor( hdc, oldtextc );
						// The previous font goes back into the device context before the created
						// font is deleted, so the handle is not deleted while still selected.
						SelectObject( hdc, hFont );	
						DeleteObject( hNewFont );
					}
					finally
					{
						graphics.ReleaseHdc( hdc );
					}
				}
			}
		}
	}
}
