/*
 * Wraps UxTheme, kernel32, user32 and gdi32 calls to query the active visual style and to read
 * bitmaps and text resources out of theme library files, and turns parsed theme parts into named
 * skin resources. Parsing helpers split ini-like section text, parameter lists, rect margins and
 * color expressions. SystemSkin holds one part's parsed attributes and, through
 * ConvertToResources, writes them to an IResourceWriter under a base name plus suffixed keys.
 * GetResourcesFileName derives a cache path in the temp folder that is specific to the theme,
 * color, size and DPI, while GetScreenDepth supplies the DPI used both there and when choosing
 * among DPI-specific images. Theme queries return None or an empty string when no visual style is
 * active.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections;
using System.Globalization;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.IO;
using Xceed.Grid.UIStyle.Skins;

namespace Xceed.Grid.UIStyle.Adaptive
{
	/// <summary>
	/// Wrapper for the UxTheme library, which is the Windows XP theme internal library.
	/// </summary>
	internal class SystemTheme
	{
		/// <summary>
		/// Win32 flag for FormatMessage that treats the source as a format string; its value also
		/// serves as the capacity of the theme filename buffers below.
		/// </summary>
		const int FORMAT_MESSAGE_FROM_STRING = 1024;
		/// <summary>
		/// LoadLibraryEx flags, combined in LoadBitmapFromDLL so the theme file is mapped for
		/// resource reading only, without running its entry point or resolving its imports.
		/// </summary>
		const int DONT_RESOLVE_DLL_REFERENCES = 1;
		const int LOAD_LIBRARY_AS_DATAFILE = 2;
		const int LOAD_IGNORE_CODE_AUTHZ_LEVEL = 16;

		/// <summary>
		/// Bound through P/Invoke; where UxTheme.dll is not present the call throws, which
		/// IsAvailable turns into false.
		/// </summary>
		[DllImport( "UxTheme.dll", EntryPoint = "IsThemeActive" )]
		static extern bool IsThemeActive();
		/// <summary>
		/// Fills three caller-sized Unicode buffers with the theme file path, the color scheme name
		/// and the size name; the callers here do not read the int result.
		/// </summary>
		[DllImport( "UxTheme.dll", CharSet = CharSet.Unicode, EntryPoint = "GetCurrentThemeName" )]
		private static extern int GetCurrentThemeName( StringBuilder themeFileName, int maxNameChars, StringBuilder colorBuff, int maxColorChars, StringBuilder sizeBuff, int maxSizeChars );
		[DllImport( "kernel32.dll", EntryPoint = "RtlMoveMemory" )]
		static extern void CopyMemory( Byte[] Destination, int Source, int Length );
		[DllImport( "kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "LoadLibraryExA" )]
		static extern IntPtr LoadLibraryEx( StringBuilder fileName, int handle, int flags );
		[DllImport( "kernel32.dll", EntryPoint = "SizeofResource" )]
		static extern int SizeofResource( IntPtr instance, IntPtr resourceID );
		[DllImport( "kernel32.dll", CharSet = CharSet.Ansi, EntryPoint = "FindResourceA" )]
		static extern IntPtr FindResource( IntPtr instance, StringBuilder name, StringBuilder typeName );
		[DllImport( "kernel32.dll", EntryPoint = "LoadResource" )]
		static extern IntPtr LoadResource( IntPtr instance, IntPtr resourceID );
		[DllImport( "kernel32.dll", EntryPoint = "LockResource" )]
		static extern IntPtr LockResource( IntPtr resourceID );
		[DllImport( "kernel32.dll", CharSet = CharSet.Unicode, EntryPoint = "FormatMessageW" )]
		static extern int FormatMessage( int flags, IntPtr source, int messageID, int languageID, StringBuilder buffer, int bufferSize, int arguments );
		[DllImport( "kernel32.dll", EntryPoint = "FreeLibrary" )]
		static extern int FreeLibrary( IntPtr library );
		/// <summary>
		/// Two LoadBitmap overloads, one taking the resource by name and one by integer ID;
		/// LoadBitmapFromDLL uses the integer one.
		/// </summary>
		[DllImport( "user32.dll", CharSet = CharSet.Ansi, EntryPoint = "LoadBitmapA" )]
		static extern IntPtr LoadBitmap( IntPtr instance, StringBuilder fileName );
		[DllImport( "user32.dll", EntryPoint = "LoadBitmapA" )]
		static extern IntPtr LoadBitmap( IntPtr instance, int resourceID );
		[DllImport( "gdi32.dll", EntryPoint = "DeleteObject" )]
		static extern int DeleteObject( IntPtr handle );

		/// <summary>
		/// Returns the horizontal resolution, in dots per inch, reported by a freshly created 1x1
		/// bitmap; the initial 96 is always overwritten, since a failing constructor throws rather
		/// than falling through.
		/// </summary>
		internal static int GetScreenDepth()
		{
			int squareSize = 96;
			using( Bitmap img = new Bitmap( 1, 1 ) )
			{
				squareSize = ( int )img.HorizontalResolution;
			}
			return squareSize;
		}

		/// <summary>
		/// Selects the branch of ConvertToResources: None writes only the skin name "None",
		/// ImageFile writes an image skin and BorderFill a solid or gradient skin.
		/// </summary>
		internal enum BackgroundType
		{
			None,
			ImageFile,
			BorderFill,
		}

		/// <summary>
		/// Maps to the skin type written for image backgrounds: Stretch to StretchImageSkin (or
		/// StretchImageGlyphSkin with a glyph), Tile to TileImageSkin, TrueSize to
		/// TrueSizeImageSkin.
		/// </summary>
		internal enum ImageStyle
		{
			Stretch,
			Tile,
			TrueSize,
		}

		/// <summary>
		/// None is promoted to Solid when a BorderFill skin is written.
		/// </summary>
		internal enum FillStyle
		{
			None,
			Solid,
			VertGradient,
		}

		/// <summary>
		/// In ConvertToResources only Dpi changes behavior, enabling the choice of Image2 or Image3
		/// by the MinDpi thresholds; None and Size both use Image1.
		/// </summary>
		internal enum TrueSizeScalingStyle
		{
			None,
			Dpi,
			Size,
		}

		/// <summary>
		/// Direction in which ImageCount frames are stacked in a strip; Vertical slices by height,
		/// and any other value slices by width.
		/// </summary>
		internal enum ImageLayout
		{
			None,
			Vertical,
			Horizontal,
		}

		internal enum GlyphStyle
		{
			None,
			ImageGlyph,
		}

		/// <summary>
		/// Mutable bag of attributes for one theme part, filled by field assignment and consumed by
		/// ConvertToResources, which may itself change Bitmap, GlyphImage, ContentMargins and
		/// FillType while writing.
		/// </summary>
		internal class SystemSkin
		{
			/// <summary>
			/// DPI thresholds for the three images; 0 disables a threshold, and only MinDpi2 and
			/// MinDpi3 are consulted.
			/// </summary>
			public int MinDpi1 = 0;
			public int MinDpi2 = 0;
			public int MinDpi3 = 0;
			/// <summary>
			/// Defaults to true; only a false value is written out, as the .MirrorImage key.
			/// </summary>
			public bool MirrorImage = true;
			public bool SaveContentMargins = false;
			public bool SaveTextColor = false;
			public Xceed.Grid.UIStyle.Skins.Borders Borders = Xceed.Grid.UIStyle.Skins.Borders.All;

			/// <summary>
			/// Zero-based index of the frame to cut out of a strip of ImageCount frames.
			/// </summary>
			public int ImageID = 0;
			public BackgroundType BackgroundType = BackgroundType.None;
			public Color BorderColorHint = Color.Empty;
			public Margins ContentMargins = Margins.Empty;
			public Bitmap Bitmap = null;
			public Color FillColorHint = Color.Empty;
			public Font Font = null;
			public int ImageCount = 0;
			public ImageLayout ImageLayout = ImageLayout.None;
			public Margins SizingMargins = Margins.Empty;
			public ImageStyle SizingType = ImageStyle.Stretch;
			public Color TextColor = Color.Empty;

			// Fill specific
			public Color FillColor = Color.Empty;

			// Border specific
			public Color BorderColor = Color.Empty;

			// Bitmap specific
			public bool Transparent = false;
			public Color TransparentColor = Color.Empty;

			// Color specific
			public FillStyle FillType = FillStyle.None;

			// Gradient specific
			public int GradientRatio1 = 0;
			public Color GradientColor1 = Color.Empty;
			public int GradientRatio2 = 0;
			public Color GradientColor2 = Color.Empty;

			// Border specific
			public int BorderSize = 0;

			// Glyph
			public bool GlyphTransparent = false;

			// Image Size types for vista
			public Size ImageSelectType = Size.Empty;

			// Dual Image specific
			public TrueSizeScalingStyle TrueSizeScalingType = TrueSizeScalingStyle.None;
			public Size MinSize1 = Size.Empty;
			public Size MinSize2 = Size.Empty;
			public Size NormalSize = Size.Empty;
			public bool SourceShrink = false;
			public bool UniformSizing = false;
			public Bitmap Image1 = null;
			public Bitmap Image2 = null;
			public Bitmap Image3 = null;
			public Bitmap GlyphImage = null;

			// Image True Size specific
			public int TrueSizeStretchMark = 0;
			public GlyphStyle GlyphType = GlyphStyle.None;
			public ContentAlignment ContentAlignment = ContentAlignment.MiddleCenter;

			/// <summary>
			/// Writes the part as resources: the base name maps to a skin type string, and suffixed
			/// keys such as .Image, .Margins, .Glyph, .Alignment, .BorderColor, .FillColor and
			/// .Color1 carry its data. Margins are always written as "Left,Right,Top,Bottom".
			/// </summary>
			internal void ConvertToResources( string name, System.Resources.IResourceWriter writer )
			{
				switch( BackgroundType )
				{
					case BackgroundType.None:
						writer.AddResource( name, "None" );
						break;
					case BackgroundType.ImageFile:
						if( Bitmap == null )
						{
							// With DPI scaling, the highest image whose threshold the current DPI
							// reaches is chosen: Image3 first, then Image2, with Image1 as the
							// fallback. The comparison is inclusive, so a DPI of exactly 120 with
							// MinDpi2 = 120 selects Image2.
							if( this.TrueSizeScalingType == TrueSizeScalingStyle.Dpi )
							{
								Bitmap = Image1;

								int dpiLevel = SystemTheme.GetScreenDepth();

								if( ( MinDpi3 > 0 ) && ( dpiLevel >= MinDpi3 ) && ( Image3 != null ) )
								{
									Bitmap = Image3;
								}
								else if( ( MinDpi2 > 0 ) && ( dpiLevel >= MinDpi2 ) && ( Image2 != null ) )
								{
									Bitmap = Image2;
								}
							}
							else
							{
								Bitmap = Image1;
							}
						}

						// When no image could be resolved, the method returns before anything at
						// all is written for this name.
						if( Bitmap == null )
							return;

						// Carries the frame size and offset computed below into ConvertToArgb; it
						// keeps its defaults when there is a single frame.
						BitmapConversion conversion = new BitmapConversion();

						Bitmap newNormalBitmap = null;
						Bitmap newGlyphBitmap = null;

						// With no explicit glyph, Image2 becomes the glyph source, and this
						// assignment persists on the object.
						if( GlyphImage == null )
						{
							GlyphImage = Image2;
						}

						// Cuts frame ImageID out of the strip. Example: ImageCount 4, horizontal,
						// Bitmap 80 px wide and ImageID 2 give wCount 4, newX = 2*80/4 = 40 and a
						// frame 20 px wide.
						if( this.ImageCount > 1 )
						{
							int wCount = 1;
							int hCount = 1;
							int newX = 0;
							int newY = 0;

							if( this.ImageLayout == ImageLayout.Vertical )
							{
								hCount = this.ImageCount;
								newY = ( this.ImageID * Bitmap.Height ) / hCount;
							}
							else
							{
								wCount = this.ImageCount;
								newX = ( this.ImageID * Bitmap.Width ) / wCount;
							}

							if( this.ImageLayout == ImageLayout.Vertical )
							{
								hCount = this.ImageCount;
								newY = ( this.ImageID * Bitmap.Height ) / hCount;

								conversion.NewHeight = Bitmap.Height / hCount;
								// The vertical offset counts frames from the bottom of the strip:
								// ImageCount 3, ImageID 0 and a 60 px height give (3-0-1)*60/3 =
								// 40, while the horizontal offset below counts from the left.
								conversion.ImageOffsetY = ( this.ImageCount - this.ImageID - 1 ) * Bitmap.Height / hCount;
							}
							else
							{
								wCount = this.ImageCount;
								newX = ( this.ImageID * Bitmap.Width ) / wCount;

								conversion.NewWidth = Bitmap.Width / wCount;
								conversion.ImageOffsetX = this.ImageID * Bitmap.Width / wCount;
							}

							// The Bitmap(Bitmap, w, h) constructor scales the whole strip into the
							// frame size, so DrawImage repaints it with the unscaled source region
							// at newX, newY; the result is cloned because the using block disposes
							// the original.
							using( Bitmap oneElement = new Bitmap( Bitmap, Bitmap.Width / wCount, Bitmap.Height / hCount ) )
							using( Graphics gfx = Graphics.FromImage( oneElement ) )
							{
								gfx.DrawImage( Bitmap, new Rectangle( System.Drawing.Point.Empty, oneElement.Size ), newX, newY, oneElement.Width, oneElement.Height, GraphicsUnit.Pixel );
								newNormalBitmap = ( Bitmap )oneElement.Clone();
							}


							// The glyph is cut with the same frame count and index, proportional
							// to its own dimensions.
							if( GlyphImage != null )
							{
								if( this.ImageLayout == ImageLayout.Vertical )
								{
									hCount = this.ImageCount;
									newY = ( this.ImageID * GlyphImage.Height ) / hCount;
								}
								else
								{
									wCount = this.ImageCount;
									newX = ( this.ImageID * GlyphImage.Width ) / wCount;
								}

								using( Bitmap glyphOneElement = new Bitmap( GlyphImage, GlyphImage.Width / wCount, GlyphImage.Height / hCount ) )
								using( Graphics gfx = Graphics.FromImage( glyphOneElement ) )
								{
									gfx.DrawImage( GlyphImage, new Rectangle( System.Drawing.Point.Empty, glyphOneElement.Size ), newX, newY, glyphOneElement.Width, glyphOneElement.Height, GraphicsUnit.Pixel );
									newGlyphBitmap = ( Bitmap )glyphOneElement.Clone();
								}
							}
						}
						else
						{
							// Single frame: the source bitmaps are used directly, so later
							// MakeTransparent calls alter Bitmap and GlyphImage themselves.
							newNormalBitmap = Bitmap;
							newGlyphBitmap = GlyphImage;
						}

						Bitmap convertedBitmap = null;

						// Any failure of the ARGB conversion is swallowed and handled by the
						// fallback below, which re-cuts the frame from Bitmap.
						try
						{
							convertedBitmap = conversion.ConvertToArgb( Bitmap );
						}
						catch
						{
						}

						if( convertedBitmap == null )
						{
							if( this.ImageCount > 1 )
							{
								int wCount = 1;
								int hCount = 1;
								int newX = 0;
								int newY = 0;

								if( this.ImageLayout == ImageLayout.Vertical )
								{
									hCount = this.ImageCount;
									newY = ( this.ImageID * Bitmap.Height ) / hCount;
								}
								else
								{
									wCount = this.ImageCount;
									newX = ( this.ImageID * Bitmap.Width ) / wCount;
								}

								using( Bitmap myBitmap = new Bitmap( Bitmap, Bitmap.Width / wCount, Bitmap.Height / hCount ) )
								using( Graphics gfx = Graphics.FromImage( myBitmap ) )
								{
									gfx.DrawImage( Bitmap, new Rectangle( System.Drawing.Point.Empty, myBitmap.Size ), newX, newY, myBitmap.Width, myBitmap.Height, GraphicsUnit.Pixel );
									newNormalBitmap = ( Bitmap )myBitmap.Clone();
								}
							}
							else
							{
								newNormalBitmap = Bitmap;
							}

							// Transparency is applied only on this fallback path; with no
							// TransparentColor set, the frame's top-left pixel is taken as the
							// transparent color.
							if( this.Transparent == true )
							{
								Color transparentColor = this.TransparentColor;

								if( transparentColor == Color.Empty )
								{
									transparentColor = newNormalBitmap.GetPixel( 0, 0 );
								}

								newNormalBitmap.MakeTransparent( transparentColor );
							}
						}
						else
						{
							newNormalBitmap = convertedBitmap;
						}

						// Glyph transparency applies on both paths with the same rule: the
						// explicit TransparentColor, else the glyph's top-left pixel.
						if( ( newGlyphBitmap != null ) && ( this.GlyphTransparent == true ) )
						{
							if( this.TransparentColor != Color.Empty )
							{
								newGlyphBitmap.MakeTransparent( this.TransparentColor );
							}
							else
							{
								newGlyphBitmap.MakeTransparent( newGlyphBitmap.GetPixel( 0, 0 ) );
							}
						}

						// Stretch and Tile write the sizing margins, while TrueSize writes the
						// content alignment instead; a glyph bitmap is written only for Stretch.
						switch( this.SizingType )
						{
							case ImageStyle.Stretch:
								if( this.GlyphType == GlyphStyle.None )
								{
									writer.AddResource( name, "StretchImageSkin" );
								}
								else
								{
									writer.AddResource( name, "StretchImageGlyphSkin" );
									writer.AddResource( name + ".Glyph", newGlyphBitmap );
								}
								writer.AddResource( name + ".Margins", this.SizingMargins.Left + "," + this.SizingMargins.Right + "," + this.SizingMargins.Top + "," + this.SizingMargins.Bottom );
								writer.AddResource( name + ".Image", newNormalBitmap );
								break;
							case ImageStyle.Tile:
								writer.AddResource( name, "TileImageSkin" );
								writer.AddResource( name + ".Margins", this.SizingMargins.Left + "," + this.SizingMargins.Right + "," + this.SizingMargins.Top + "," + this.SizingMargins.Bottom );
								writer.AddResource( name + ".Image", newNormalBitmap );
								break;
							case ImageStyle.TrueSize:
								writer.AddResource( name, "TrueSizeImageSkin" );
								writer.AddResource( name + ".Alignment", this.ContentAlignment );
								writer.AddResource( name + ".Image", newNormalBitmap );
								break;
						}

						if( MirrorImage == false )
						{
							writer.AddResource( name + ".MirrorImage", false );
						}

						if( SaveContentMargins == true )
						{
							// All-zero content margins fall back to the sizing margins, and the
							// field keeps that value afterwards.
							if( ( ContentMargins.Left == 0 ) && ( ContentMargins.Top == 0 ) && ( ContentMargins.Bottom == 0 ) && ( ContentMargins.Right == 0 ) )
							{
								ContentMargins = SizingMargins;
							}
							writer.AddResource( name + ".ContentMargins", ContentMargins.Left + "," + ContentMargins.Right + "," + ContentMargins.Top + "," + ContentMargins.Bottom );
						}
						break;
					case BackgroundType.BorderFill:
						// A BorderFill part without a fill style is written as solid, and FillType
						// stays Solid on the object.
						if( this.FillType == FillStyle.None )
						{
							this.FillType = FillStyle.Solid;
						}

						switch( this.FillType )
						{
							case FillStyle.Solid:
								writer.AddResource( name, "SolidSkin" );
								writer.AddResource( name + ".Borders", this.Borders.ToString( CultureInfo.InvariantCulture ) );
								writer.AddResource( name + ".BorderColor", this.BorderColor );
								// An unset fill color falls back to the hint, which may itself be
								// Color.Empty.
								if( this.FillColor != Color.Empty )
								{
									writer.AddResource( name + ".FillColor", this.FillColor );
								}
								else
								{
									writer.AddResource( name + ".FillColor", this.FillColorHint );
								}
								break;
							case FillStyle.VertGradient:
								writer.AddResource( name, "GradientSkin" );
								writer.AddResource( name + ".GradientStyle", "VerticalGradient" );
								writer.AddResource( name + ".Color1", this.GradientColor1 );
								writer.AddResource( name + ".Color2", this.GradientColor2 );
								// The gradient skin's margins come from ContentMargins, not
								// SizingMargins.
								writer.AddResource( name + ".Margins", this.ContentMargins.Left + "," + this.ContentMargins.Right + "," + this.ContentMargins.Top + "," + this.ContentMargins.Bottom );
								break;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Lists the component parts of a Visual Style as defined by the Microsoft Platform SDK.
		/// </summary>
		internal enum ThemePart
		{
			None = 0,
			Button = 1,
			ButtonOver = 2,
			ButtonDown = 3,
			ButtonDisabled = 4,
			CheckBox = 5,
			CheckBoxOver = 6,
			CheckBoxDown = 7,
			CheckBoxDisabled = 8,
			CheckBoxChecked = 9,
			CheckBoxCheckedOver = 10,
			CheckBoxCheckedDown = 11,
			CheckBoxCheckedDisabled = 12,
			CheckBoxMixed = 13,
			CheckBoxMixedOver = 14,
			CheckBoxMixedDown = 15,
			CheckBoxMixedDisabled = 16,
			RadioButton = 17,
			RadioButtonOver = 18,
			RadioButtonDown = 19,
			RadioButtonDisabled = 20,
			RadioButtonChecked = 21,
			RadioButtonCheckedOver = 22,
			RadioButtonCheckedDown = 23,
			RadioButtonCheckedDisabled = 24,
			GroupBox = 25,
			NormalGroupHeaderBackground = 26,
			NormalGroupPanelBackground = 27,
			NormalGroupCollapse = 28,
			NormalGroupCollapseOver = 29,
			NormalGroupExpand = 30,
			NormalGroupExpandOver = 31,
			SpecialGroupHeaderBackground = 32,
			SpecialGroupPanelBackground = 33,
			SpecialGroupCollapse = 34,
			SpecialGroupCollapseOver = 35,
			SpecialGroupExpand = 36,
			SpecialGroupExpandOver = 37,
			RebarBackground = 38,
			StatusBarBackground = 39,
			ExplorerTaskPaneBackground = 40,
			ListBoxBorder = 41,
			TextBoxBorder = 42,
			ComboBoxBorder = 43,
			ComboBoxBorderDisabled = 44,
			ComboBoxButton = 45,
			ComboBoxButtonOver = 46,
			ComboBoxButtonDown = 47,
			ComboBoxButtonDisabled = 48,
			Panel = 49,
			StatusBarGripperPanel = 50,
			StatusBarGripper = 51,
			ProgressBar = 52,
			ProgressChunk = 53,
			ShortcutBarHeaderBackground = 54,
			ShortcutBarHeaderItem = 55,
			ShortcutBarHeaderItemOver = 56,
			ShortcutBarHeaderItemDown = 57,
			TreeExpand = 58,
			TreeCollapse = 59,
			TabEdge = 60,
			TabBackground = 61,
			Tool = 62,
			ToolOver = 63,
			ToolDown = 64,
			ToolChecked = 65,
			ToolCheckedOver = 66,
			ToolMixed = 67,
			ToolMixedOver = 68,
			ToolMixedDown = 69,
			ToolMixedDropDown = 70,
			ToolMixedDropDownOver = 71,
			ToolMixedDropDownDown = 72,
			ToolSeparator = 73,
			ToolSeparatorVertical = 74,
			ScrollUpButton = 75,
			ScrollUpButtonOver = 76,
			ScrollUpButtonDown = 77,
			ScrollUpButtonDisabled = 78,
			ScrollDownButton = 79,
			ScrollDownButtonOver = 80,
			ScrollDownButtonDown = 81,
			ScrollDownButtonDisabled = 82,
			ScrollLeftButton = 83,
			ScrollLeftButtonOver = 84,
			ScrollLeftButtonDown = 85,
			ScrollLeftButtonDisabled = 86,
			ScrollRightButton = 87,
			ScrollRightButtonOver = 88,
			ScrollRightButtonDown = 89,
			ScrollRightButtonDisabled = 90,
			ScrollShaft = 91,
			ScrollShaftOver = 92,
			ScrollShaftDown = 93,
			ScrollShaftDisabled = 94,
			ScrollShaftVertical = 95,
			ScrollShaftVerticalOver = 96,
			ScrollShaftVerticalDown = 97,
			ScrollShaftVerticalDisabled = 98,
			ScrollThumb = 99,
			ScrollThumbOver = 100,
			ScrollThumbDown = 101,
			ScrollThumbDisabled = 102,
			ScrollThumbVertical = 103,
			ScrollThumbVerticalOver = 104,
			ScrollThumbVerticalDown = 105,
			ScrollThumbVerticalDisabled = 106,
			ScrollGripper = 107,
			ScrollGripperOver = 108,
			ScrollGripperDown = 109,
			ScrollGripperDisabled = 110,
			ScrollGripperVertical = 111,
			ScrollGripperVerticalOver = 112,
			ScrollGripperVerticalDown = 113,
			ScrollGripperVerticalDisabled = 114,
			ScrollBarSizeBox = 115,
			MenuStrip = 116,
			MenuStripExtend = 117,
			Chevron = 118,
			ToolBarBeam = 119,
		}

		/// <summary>
		/// Lists the System theme color schemes.
		/// </summary>
		public enum ColorSchemes
		{
			/// <summary>
			/// None stands for no active theme or an unrecognized color scheme name.
			/// </summary>
			None,
			Blue,
			OliveGreen,
			Silver
		}

		/// <summary>
		/// Lists extended parts of a Visual Style.
		/// </summary>
		internal enum ThemePartEx
		{
			// Tool
			ToolDownForeColor = 0,

			// TaskpanePanel
			ExplorerTaskPaneBackground,
			ExplorerTaskPaneBorderColor,

			// GroupBoxEx
			SpecialGroupHeaderBackground,
			NormalGroupHeaderBackground,
			SpecialGroupPanelWatermarkMisc,
			SpecialGroupPanelBackground,
			NormalGroupPanelBackground,
			SpecialGroupHeaderForeColor,
			SpecialGroupHeaderHoverForeColor,
			SpecialGroupPanelForeColor,
			SpecialGroupPanelHoverForeColor,
			NormalGroupHeaderForeColor,
			NormalGroupHeaderHoverForeColor,
			NormalGroupPanelForeColor,
			NormalGroupPanelHoverForeColor,

			EditDisabledForeColor,
			EditReadOnlyForeColor,
			EditDisabledBackColor,
			EditReadOnlyBackColor,
		}

		/// <summary>
		/// Indicates whether the Xp Style is active or not
		/// </summary>
		internal static bool IsAvailable
		{
			// Any exception from the native call, such as a missing UxTheme.dll, reports no theme.
			get
			{
				try
				{
					return SystemTheme.IsThemeActive();
				}
				catch
				{
					return false;
				}
			}
		}

		/// <summary>
		/// Maps the active theme's color scheme name to ColorSchemes; a name other than the three
		/// listed, or no active theme, gives None. The match is case-sensitive.
		/// </summary>
		internal static ColorSchemes GetCurrentColorScheme()
		{
			if( SystemTheme.IsAvailable == false )
			{
				return ColorSchemes.None;
			}

			int maxFilenameChars = FORMAT_MESSAGE_FROM_STRING;
			StringBuilder themeFileName = new StringBuilder( maxFilenameChars );

			int maxColorChars = 256;
			StringBuilder color = new StringBuilder( maxColorChars );

			int maxSizeChars = 256;
			StringBuilder size = new StringBuilder( maxSizeChars );

			SystemTheme.GetCurrentThemeName( themeFileName, maxFilenameChars, color, maxColorChars, size, maxSizeChars );

			switch( color.ToString() )
			{
				case "NormalColor":
					return ColorSchemes.Blue;
				case "HomeStead":
					return ColorSchemes.OliveGreen;
				case "Metallic":
					return ColorSchemes.Silver;
			}

			return ColorSchemes.None;
		}

		/// <summary>
		/// Builds the path of a cached resources file and makes sure its folder exists, without
		/// creating the file. The folder sits under the temp path and is named after the core
		/// library's assembly version; the file name joins a fixed prefix, the theme file name
		/// without extension, color, size and DPI. Example: Sample.msstyles, NormalColor,
		/// NormalSize at 96 DPI give v2.3.Sample.NormalColor.NormalSize.96dpi.resources. Returns an
		/// empty string when no theme is active.
		/// </summary>
		internal static string GetResourcesFileName()
		{
			if( SystemTheme.IsAvailable == false )
			{
				return string.Empty;
			}

			int maxFilenameChars = FORMAT_MESSAGE_FROM_STRING;
			StringBuilder themeFileName = new StringBuilder( maxFilenameChars );

			int maxColorChars = 256;
			StringBuilder color = new StringBuilder(maxColorChars);

			int maxSizeChars = 256;
			StringBuilder size = new StringBuilder(maxSizeChars);

			SystemTheme.GetCurrentThemeName( themeFileName, maxFilenameChars, color, maxColorChars, size, maxSizeChars );

			string tempPath = System.IO.Path.GetTempPath();

			string resourcesDirectory = System.IO.Path.Combine( tempPath, "Xceed.Grid.UIStyle.WindowsXP" + System.IO.Path.DirectorySeparatorChar + "v" + typeof( System.Object ).Assembly.GetName().Version.ToString() );

			if (System.IO.Directory.Exists(resourcesDirectory) == false)
			{
				// Creation failures are rethrown as a general Exception naming the folder, with
				// the original as inner exception; I/O and permission errors get their own
				// messages before the catch-all.
				try
				{
					System.IO.Directory.CreateDirectory(resourcesDirectory);
				}
				catch (System.IO.IOException ex)
				{
					throw new System.Exception("Cannot resource file cannot be created "+resourcesDirectory, ex);
				}
				catch (System.Security.SecurityException ex)
				{	
					throw new System.Exception("Insufficient permissions to create the resource file " + resourcesDirectory, ex);
				}
				catch (System.Exception ex)
				{	
					throw new System.Exception("Unexpected error while creating the resource file "+resourcesDirectory, ex);
				}
			}

			return System.IO.Path.Combine( resourcesDirectory, "v2.3." + System.IO.Path.GetFileNameWithoutExtension( themeFileName.ToString() ) + "." + color.ToString() + "." + size.ToString() + "." + SystemTheme.GetScreenDepth().ToString( CultureInfo.InvariantCulture ) + "dpi.resources" );
		}

		/// <summary>
		/// Maps the library as a data file, loads the bitmap resource with the given integer ID and
		/// returns a managed copy, or null if the library or the bitmap cannot be loaded.
		/// FromHbitmap copies the pixels, which is why the GDI handle can be deleted and the
		/// library freed before returning.
		/// </summary>
		static private Bitmap LoadBitmapFromDLL( string dllFileName, int resourceID )
		{
			IntPtr dllLibHandle = IntPtr.Zero;
			IntPtr bitmapHandle = IntPtr.Zero;
			Bitmap image = null;

			StringBuilder dllName = new StringBuilder( dllFileName );

			dllLibHandle = SystemTheme.LoadLibraryEx( dllName, 0, LOAD_IGNORE_CODE_AUTHZ_LEVEL | DONT_RESOLVE_DLL_REFERENCES | LOAD_LIBRARY_AS_DATAFILE );

			if( dllLibHandle != IntPtr.Zero )
			{
				bitmapHandle = SystemTheme.LoadBitmap( dllLibHandle, resourceID );

				if( bitmapHandle != IntPtr.Zero )
				{
					image = Bitmap.FromHbitmap( bitmapHandle );
				}
			}

			if( bitmapHandle != IntPtr.Zero )
			{
				SystemTheme.DeleteObject( bitmapHandle );
				bitmapHandle = IntPtr.Zero;
			}

			if( dllLibHandle != IntPtr.Zero )
			{
				SystemTheme.FreeLibrary( dllLibHandle );
				dllLibHandle = IntPtr.Zero;
			}

			return image;
		}

		//returns the parameters of a method when called with
		//string operator(xxx,yyy,zzz)
		static private string[] GetParamsFromString( string parameters )
		{
			// Splits on commas at parenthesis depth 0 and trims each piece: "a, rgb(1,2,3), b"
			// yields a, rgb(1,2,3) and b. An empty input yields one empty string, and a stray ')'
			// drives the depth negative so later commas no longer split.
			ArrayList params_list = new ArrayList();

			int parenthesisDepth = 0;
			int lastStart = 0;
			for( int i = 0; i < parameters.Length; i++ )
			{
				//some parameters are separated by commas inside parenthesis
				if( parameters[ i ] == '(' )
				{
					parenthesisDepth++;
				}
				else if( parameters[ i ] == ')' )
				{
					parenthesisDepth--;
				}
				else if( ( parameters[ i ] == ',' ) && ( parenthesisDepth == 0 ) )
				{
					params_list.Add( parameters.Substring( lastStart, i - lastStart ).Trim() );
					lastStart = i + 1;
				}
			}

			// The text after the last top-level comma is always added, so n top-level commas give
			// n+1 entries.
			params_list.Add( parameters.Substring( lastStart ).Trim() );
			return ( string[] )params_list.ToArray( typeof( string ) );
		}

		/// <summary>
		/// Parses "rect(a,b,c,d)" by stripping the five-character prefix and the final character,
		/// then passes the values to Margins in the order first, third, second, fourth:
		/// "rect(1,2,3,4)" becomes Margins(1,3,2,4). Other text returns Margins.Empty; non-numeric
		/// entries or fewer than four make Convert or the indexer throw.
		/// </summary>
		static private Margins GetDrawMarginsFromString( string margins )
		{
			Margins marginsF = Margins.Empty;

			if( margins.StartsWith( "rect(" ) )
			{
				string[] marginsStr = margins.Substring( 5, margins.Length - 6 ).Split( new char[] { ',' } );
				marginsF = new Margins( Convert.ToInt32( marginsStr[ 0 ], CultureInfo.InvariantCulture ), Convert.ToInt32( marginsStr[ 2 ], CultureInfo.InvariantCulture ), Convert.ToInt32( marginsStr[ 1 ], CultureInfo.InvariantCulture ), Convert.ToInt32( marginsStr[ 3 ], CultureInfo.InvariantCulture ) );
			}

			return marginsF;
		}

		/// <summary>
		/// Accepts argb(a,r,g,b), rgb(r,g,b) or any name ColorConverter understands, such as Red;
		/// unknown names make the converter throw.
		/// </summary>
		static private Color GetColorFromString( string colorName )
		{
			Color color = Color.Empty;

			if( colorName.StartsWith( "argb(" ) )
			{
				string[] argbString = colorName.Substring( 5, colorName.Length - 6 ).Split( new char[] { ',' } );
				color = Color.FromArgb( Convert.ToInt32( argbString[ 0 ], CultureInfo.InvariantCulture ), Convert.ToInt32( argbString[ 1 ], CultureInfo.InvariantCulture ), Convert.ToInt32( argbString[ 2 ], CultureInfo.InvariantCulture ), Convert.ToInt32( argbString[ 3 ], CultureInfo.InvariantCulture ) );

				// A zero alpha is read specially: argb(0,0,0,0) becomes Color.Transparent, while
				// argb(0,255,0,0) becomes opaque red, so alpha 0 with a nonzero color means fully
				// opaque.
				if( color.A == 0 )
				{
					if( ( color.R == 0 ) && ( color.G == 0 ) && ( color.B == 0 ) )
					{
						color = Color.Transparent;
					}
					else
					{
						color = Color.FromArgb( ( int )color.R, ( int )color.G, ( int )color.B );
					}
				}
			}
			else if( colorName.StartsWith( "rgb(" ) )
			{
				string[] rgbString = colorName.Substring( 4, colorName.Length - 5 ).Split( new char[] { ',' } );
				color = Color.FromArgb( Convert.ToInt32( rgbString[ 0 ], CultureInfo.InvariantCulture ), Convert.ToInt32( rgbString[ 1 ], CultureInfo.InvariantCulture ), Convert.ToInt32( rgbString[ 2 ], CultureInfo.InvariantCulture ) );
			}
			else
			{
				ColorConverter converter = new ColorConverter();
				color = ( Color )converter.ConvertFromString( null, CultureInfo.InvariantCulture, colorName );
			}

			return color;
		}

		/// <summary>
		/// Looks up paramName in the ini-style [section] of stringBuffer and returns the first
		/// matching value, or an empty string when the section or key is missing.
		/// </summary>
		static private string ReadBufferValue( string stringBuffer, string section, string paramName )
		{
			int sectionIndex = stringBuffer.IndexOf( "[" + section + "]" );

			// A section header at the very start of the buffer is found as well.
			if( sectionIndex >= 0 )
			{
				// Skips past the "[section]" header, whose length is the name plus two brackets;
				// the section then runs to the next '[' or the end of the buffer.
				sectionIndex += 2 + section.Length;
				int endIndex = stringBuffer.IndexOf( "[", sectionIndex );

				if( endIndex < 0 )
				{
					endIndex = stringBuffer.Length;
				}

				string sectionText = stringBuffer.Substring( sectionIndex, endIndex - sectionIndex );

				string[] lines = sectionText.Split( new char[] { '\n', '\r' } );

				foreach( string line in lines )
				{
					string realLine = string.Empty;

					// Text after a ';' is dropped as a comment, but only when the ';' is not the
					// first character; a line starting with ';' keeps it, so its key carries the
					// semicolon and cannot equal a plain name.
					if( line.IndexOf( ";" ) > 0 )
					{
						realLine = line.Substring( 0, line.IndexOf( ";" ) );
					}
					else
					{
						realLine = line;
					}

					int eqIndex = realLine.IndexOf( "=" );

					// A line needs a key before '='; key and value are trimmed, and the key
					// comparison is exact and case-sensitive.
					if( eqIndex > 0 )
					{
						string lineParam = realLine.Substring( 0, eqIndex ).Trim();
						string lineValues = realLine.Substring( eqIndex + 1 ).Trim();

						if( paramName == lineParam )
						{
							return lineValues;
						}
					}
				}
			}

			return string.Empty;
		}

		/// <summary>
		/// Reads the resource with type name category and name id from a loaded module as text,
		/// returning an empty string when it is not found, cannot be locked or is empty.
		/// </summary>
		static private string LoadResourcesData( IntPtr instance, string category, string id )
		{
			IntPtr secTextResHandle = SystemTheme.FindResource( instance, new StringBuilder( id ), new StringBuilder( category ) );

			if( secTextResHandle != IntPtr.Zero )
			{
				int secTextResSize = SizeofResource( instance, secTextResHandle );

				StringBuilder secTextResStringBuilder = new StringBuilder( secTextResSize );

				IntPtr secTextResIntPtr = SystemTheme.LoadResource( instance, secTextResHandle );

				if( SystemTheme.LockResource( secTextResIntPtr ) != IntPtr.Zero )
				{
					if( secTextResSize > 0 )
					{

						// First tries FormatMessage on the resource as a format string; that
						// result is accepted only if its length equals the resource size in bytes.
						int rsesize = FormatMessage( FORMAT_MESSAGE_FROM_STRING, secTextResIntPtr, 0, 0, secTextResStringBuilder, secTextResSize, 0 );

						if( rsesize == secTextResSize )
						{
							return secTextResStringBuilder.ToString();
						}
						else
						{
							// Otherwise the raw bytes are decoded by hand, after guessing the
							// encoding from the odd-indexed bytes among the first 50 (indices 1,
							// 3, up to 49): more zeros than non-zeros means UTF-16 little-endian
							// text.
							Byte[] resData = new Byte[ secTextResSize ];
							Marshal.Copy( secTextResIntPtr, resData, 0, secTextResSize );

							StringBuilder encodeTest = null;

							int nullChars = 0;
							int otherChars = 0;
							for( int i = 1; i < Math.Min( secTextResSize, 50 ); i += 2 )
							{
								if( resData[ i ] == 0 )
								{
									nullChars++;
								}
								else
								{
									otherChars++;
								}
							}

							if( nullChars > otherChars )
							{
								// Keeps only the low byte of each two-byte unit and writes a null
								// unit as ',', so null-separated entries come out comma-separated;
								// bytes A,0,0,0,0,0 become "A,," and the trailing pair is then
								// removed, leaving "A".
								encodeTest = new StringBuilder( secTextResSize / 2 );

								for( int i = 0; i < secTextResSize; i += 2 )
								{
									if( resData[ i ] == 0 )
									{
										encodeTest.Append( ',' );
									}
									else
									{
										encodeTest.Append( System.Convert.ToChar( resData[ i ], CultureInfo.InvariantCulture ) );
									}
								}

								if( encodeTest[ encodeTest.Length - 1 ] == ',' && encodeTest[ encodeTest.Length - 2 ] == ',' )
								{
									encodeTest.Remove( encodeTest.Length - 2, 2 );
								}
							}
							else
							{
								// Single-byte path: each byte becomes one character with the same
								// code value.
								encodeTest = new StringBuilder( secTextResSize );

								for( int i = 0; i < secTextResSize; i++ )
								{
									encodeTest.Append( System.Convert.ToChar( resData[ i ], CultureInfo.InvariantCulture ) );
								}
							}

							return encodeTest.ToString();
						}
					}
				}
			}

			return string.Empty;
		}
	}
}
