/*
 * Maps the running platform and its major and minor version numbers to an OSIdentifier value,
 * gives that value's name as text, and reports whether visual themes are available; the class
 * holds no state and cannot be instantiated.
 */
using System;
using System.Windows.Forms;

namespace Xceed.UI.Adaptive
{
	public sealed class SystemInfo
	{
		// Hide the constructor
		private SystemInfo()
		{
		}

		public static OSIdentifier GetOS()
		{
			// Windows95 is also the result for any platform not handled below and for Win32Windows
			// minor versions other than 0, 10 or 90.
			OSIdentifier OS = SystemInfo.OSIdentifier.Windows95;
			
			// Major & minor is the version OS.
			int minorVersion = Environment.OSVersion.Version.Minor;
			int majorVersion = Environment.OSVersion.Version.Major;
			
			// Platform ID
			// Win32s 0
			// Win32Windows 1
			// Win32NT 2
			// WinCE 3
			PlatformID platformId = Environment.OSVersion.Platform;
			switch( platformId )
			{
				case PlatformID.Win32NT:
				{
					// Majors above 5 are reported as WindowsXP, the newest known identifier.
					switch( majorVersion )
					{
						case 3:
							OS = SystemInfo.OSIdentifier.Windows3_51;
							break;
						case 4:
							OS = SystemInfo.OSIdentifier.Windows4_0;
							break;
						case 5:
							if( minorVersion == 0 )
							{
								OS = SystemInfo.OSIdentifier.Windows2000;
							}
							else
							{
								OS = SystemInfo.OSIdentifier.WindowsXP;
							}
							break;
						// An NT major version below 3 matches no case and keeps the Windows95
						// default.
						default:
							if( majorVersion > 5 )
							{
								OS = SystemInfo.OSIdentifier.WindowsXP;
							}
							break;
					}
					break;
				}
				case PlatformID.Win32Windows:
				{
					// On this platform only the minor number is checked, so for example version
					// 4.10 gives Windows98.
					switch( minorVersion )
					{
						case 0:
							OS = SystemInfo.OSIdentifier.Windows95;
							break;
						case 10:
							OS = SystemInfo.OSIdentifier.Windows98;
							break;
						case 90:
							OS = SystemInfo.OSIdentifier.WindowsMe;
							break;
					}
					break;
				}
			}
			return OS;
		}

		public static String GetOSName()
		{
			// The name is the enum member's identifier, for example "Windows2000".
			return ( GetOS().ToString() );
		}

		public static Boolean HasThemes()
		{
			// This query goes straight to OSFeature and does not depend on the result of GetOS.
			return ( OSFeature.Feature.IsPresent( OSFeature.Themes ) );
		}

		public enum OSIdentifier
		{
			Windows95,
			Windows98,
			WindowsMe,
			Windows3_51,
			Windows4_0,
			Windows2000,
			WindowsXP
		}
	}

}
