/*
 * Reads the active visual style through uxtheme and maps its color variant to a scheme. It also
 * builds a cache file path in the temp folder that varies with the assembly version, theme file
 * name, color, size and screen DPI. Private helpers parse theme text: one pulls a key's value from
 * a named [section] of INI-style text, and others turn rect(...), argb(...), rgb(...) or named
 * colors into Margins and Color values. The nested SystemSkin holds one part's parsed properties
 * and writes them to an IResourceWriter under a base name plus dotted suffixes, choosing the
 * frame, DPI variant, transparency and skin kind as it goes. IsAvailable guards the theme queries,
 * so a failed or inactive theme gives None or an empty path instead of an exception.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Windows.Forms.VisualStyles;

namespace Xceed.UI.Adaptive
{
  /// <summary>
  /// Has no static fields, so every query below asks the system again and caches nothing.
  /// </summary>
  internal class SystemTheme
  {
    /// <summary>
    /// Serves as the 1024-character capacity of the theme file name buffer in both theme-name
    /// queries.
    /// </summary>
    private const int FORMAT_MESSAGE_FROM_STRING = 1024;

    private const int DONT_RESOLVE_DLL_REFERENCES = 1;
    private const int LOAD_LIBRARY_AS_DATAFILE = 2;
    private const int LOAD_IGNORE_CODE_AUTHZ_LEVEL = 16;

    /// <summary>
    /// None means no active theme; Other means a theme is active but its color name is not one of
    /// the three recognized names.
    /// </summary>
    public enum ColorSchemes
    {
      None,
      Blue,
      OliveGreen,
      Silver,
      Other
    }

    /// <summary>
    /// Selects the branch taken in ConvertToResources: None writes a bare marker, ImageFile an
    /// image skin, and BorderFill a solid or gradient skin.
    /// </summary>
    internal enum BackgroundType
    {
      None,
      ImageFile,
      BorderFill
    }

    /// <summary>
    /// Direction in which ImageCount frames are stacked in one strip; frame cropping treats every
    /// value other than Vertical as horizontal.
    /// </summary>
    internal enum ImageLayout
    {
      None,
      Vertical,
      Horizontal
    }

    /// <summary>
    /// Read from SizingType to choose the skin kind written for an image background, and whether
    /// margins or an alignment go with it.
    /// </summary>
    internal enum ImageStyle
    {
      Stretch,
      Tile,
      TrueSize
    }

    /// <summary>
    /// Only Dpi changes ConvertToResources, where it chooses among Image1 to Image3 by screen DPI;
    /// None and Size both use Image1.
    /// </summary>
    internal enum TrueSizeScalingStyle
    {
      None,
      Dpi,
      Size
    }

    /// <summary>
    /// For BorderFill backgrounds, None is promoted to Solid before anything is written.
    /// </summary>
    internal enum FillStyle
    {
      None,
      Solid,
      VertGradient
    }

    /// <summary>
    /// ImageGlyph makes stretch and tile skins also write a .Glyph image next to the frame.
    /// </summary>
    internal enum GlyphStyle
    {
      None,
      ImageGlyph
    }

    /// <summary>
    /// Reports whether visual styles are on; it is called only through IsAvailable, which absorbs a
    /// failed load of the library.
    /// </summary>
    [DllImport( "uxtheme.dll", EntryPoint = "IsThemeActive" )]
    private static extern bool IsThemeActive();

    /// <summary>
    /// Fills three caller-sized buffers with the theme file path, the color variant name and the
    /// size name; callers here ignore the returned code.
    /// </summary>
    [DllImport( "uxtheme.dll", EntryPoint = "GetCurrentThemeName", CharSet = CharSet.Unicode )]
    private static extern int GetCurrentThemeName( StringBuilder themeFileName, int maxNameChars, StringBuilder colorBuff, int maxColorChars, StringBuilder sizeBuff, int maxSizeChars );

    [DllImport( "kernel32.dll", EntryPoint = "RtlMoveMemory" )]
    private static extern void CopyMemory( byte[] destination, Int32 source, Int32 length );

    [DllImport( "kernel32.dll", EntryPoint = "RtlMoveMemory" )]
    private static extern void CopyMemory( IntPtr destination, IntPtr source, Int32 size );

    [DllImport( "kernel32.dll", EntryPoint = "LoadLibraryExA" )]
    private static extern IntPtr LoadLibraryEx( StringBuilder fileName, IntPtr handle, Int32 flags );

    [DllImport( "kernel32.dll" )]
    private static extern Int32 SizeofResource( IntPtr instance, IntPtr resourceID );

    [DllImport( "kernel32.dll" )]
    private static extern IntPtr FindResource( IntPtr instance, string name, string typeName );

    [DllImport( "kernel32.dll" )]
    private static extern IntPtr FindResource( IntPtr hModule, string lpName, IntPtr lpType );

    [DllImport( "kernel32.dll" )]
    private static extern IntPtr LoadResource( IntPtr instance, IntPtr resourceID );

    [DllImport( "kernel32.dll" )]
    private static extern IntPtr LockResource( IntPtr resourceID );

    [DllImport( "kernel32.dll", CharSet = CharSet.Unicode )]
    private static extern Int32 FormatMessage( Int32 flags, IntPtr source, Int32 messageID, Int32 languageID, StringBuilder buffer, Int32 bufferSize, IntPtr arguments );

    [DllImport( "kernel32.dll" )]
    private static extern Int32 FreeLibrary( IntPtr library );

    [DllImport( "user32.dll" )]
    private static extern IntPtr LoadBitmap( IntPtr instance, StringBuilder fileName );

    [DllImport( "user32.dll" )]
    private static extern IntPtr LoadBitmap( IntPtr instance, Int32 resourceID );

    [DllImport( "gdi32.dll" )]
    private static extern Int32 GdiFlush();

    [DllImport( "Kernel32.dll" )]
    private static extern Int32 FreeResource( IntPtr hglbResource );

    internal enum ThemePart
    {
      None,
      Button,
      ButtonOver,
      ButtonDown,
      ButtonDisabled,
      ButtonFocused,
      CheckBox,
      CheckBoxOver,
      CheckBoxDown,
      CheckBoxDisabled,
      CheckBoxChecked,
      CheckBoxCheckedOver,
      CheckBoxCheckedDown,
      CheckBoxCheckedDisabled,
      CheckBoxMixed,
      CheckBoxMixedOver,
      CheckBoxMixedDown,
      CheckBoxMixedDisabled,
      ExplorerBarToolBarButton,
      ExplorerBarToolBarButtonOver,
      ExplorerBarToolBarButtonDown,
      ExplorerBarToolBarButtonDisabled,
      ExplorerBarToolBarButtonFocused,
      RadioButton,
      RadioButtonOver,
      RadioButtonDown,
      RadioButtonDisabled,
      RadioButtonChecked,
      RadioButtonCheckedOver,
      RadioButtonCheckedDown,
      RadioButtonCheckedDisabled,
      GroupBox,
      NormalGroupHeaderBackground,
      NormalGroupPanelBackground,
      NormalGroupCollapse,
      NormalGroupCollapseOver,
      NormalGroupExpand,
      NormalGroupExpandOver,
      SpecialGroupHeaderBackground,
      SpecialGroupPanelBackground,
      SpecialGroupCollapse,
      SpecialGroupCollapseOver,
      SpecialGroupExpand,
      SpecialGroupExpandOver,
      RebarBackground,
      StatusBarBackground,
      ExplorerTaskPaneBackground,
      ListBoxBorder,
      TextBoxBorder,
      ComboBoxBorder,
      ComboBoxBorderDisabled,
      ComboBoxButton,
      ComboBoxButtonOver,
      ComboBoxButtonDown,
      ComboBoxButtonDisabled,
      Panel,
      StatusBarGripperPanel,
      StatusBarGripper,
      ProgressBar,
      ProgressChunk,
      ShortcutBarHeaderBackground,
      ShortcutBarHeaderItem,
      ShortcutBarHeaderItemOver,
      ShortcutBarHeaderItemDown,
      TreeExpand,
      TreeCollapse,
      TabEdge,
      TabBackground,
      Tool,
      ToolOver,
      ToolDown,
      ToolChecked,
      ToolCheckedOver,
      ToolMixed,
      ToolMixedOver,
      ToolMixedDown,
      ToolMixedDropDown,
      ToolMixedDropDownOver,
      ToolMixedDropDownDown,
      ToolSeparator,
      ToolSeparatorVertical,
      ToolBarHorizontalChevron,
      ToolBarHorizontalChevronDown,
      ToolBarHorizontalChevronOver,
      ToolBarHorizontalChevronDisabled,
      ToolBarVerticalChevron,
      ToolBarVerticalChevronDown,
      ToolBarVerticalChevronOver,
      ToolBarVerticalChevronDisabled,
      ScrollUpButton,
      ScrollUpButtonOver,
      ScrollUpButtonDown,
      ScrollUpButtonDisabled,
      ScrollDownButton,
      ScrollDownButtonOver,
      ScrollDownButtonDown,
      ScrollDownButtonDisabled,
      ScrollLeftButton,
      ScrollLeftButtonOver,
      ScrollLeftButtonDown,
      ScrollLeftButtonDisabled,
      ScrollRightButton,
      ScrollRightButtonOver,
      ScrollRightButtonDown,
      ScrollRightButtonDisabled,
      ScrollShaft,
      ScrollShaftOver,
      ScrollShaftDown,
      ScrollShaftDisabled,
      ScrollShaftVertical,
      ScrollShaftVerticalOver,
      ScrollShaftVerticalDown,
      ScrollShaftVerticalDisabled,
      ScrollThumb,
      ScrollThumbOver,
      ScrollThumbDown,
      ScrollThumbDisabled,
      ScrollThumbVertical,
      ScrollThumbVerticalOver,
      ScrollThumbVerticalDown,
      ScrollThumbVerticalDisabled,
      ScrollGripper,
      ScrollGripperOver,
      ScrollGripperDown,
      ScrollGripperDisabled,
      ScrollGripperVertical,
      ScrollGripperVerticalOver,
      ScrollGripperVerticalDown,
      ScrollGripperVerticalDisabled,
      SpinDownButton,
      SpinDownButtonOver,
      SpinDownButtonDown,
      SpinDownButtonDisabled,
      SpinUpButton,
      SpinUpButtonOver,
      SpinUpButtonDown,
      SpinUpButtonDisabled,
      SpinLeftButton,
      SpinLeftButtonOver,
      SpinLeftButtonDown,
      SpinLeftButtonDisabled,
      SpinRightButton,
      SpinRightButtonOver,
      SpinRightButtonDown,
      SpinRightButtonDisabled,
      ScrollBarSizeBox,
      MenuStrip,
      MenuStripExtend,
      ToolBarBeam,
      WindowCloseButton,
      WindowCloseButtonOver,
      WindowCloseButtonDown,
      WindowCloseButtonDisabled,
      WindowCloseButtonFocused,
      WindowHelpButton,
      WindowHelpButtonOver,
      WindowHelpButtonDown,
      WindowHelpButtonDisabled,
      WindowHelpButtonFocused,
      WindowCaptionButton,
      WindowCaptionButtonOver,
      WindowCaptionButtonDown,
      WindowCaptionButtonDisabled,
      WindowCaptionButtonFocused
    }

    /// <summary>
    /// A separate numbering from ThemePart even where names repeat, so ExplorerTaskPaneBackground
    /// is 1 here but has another value in ThemePart; never cast one enum to the other.
    /// </summary>
    internal enum ThemePartEx
    {
      ToolDownForeColor,
      ExplorerTaskPaneBackground,
      ExplorerTaskPaneBorderColor,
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
      EditReadOnlyBackColor
    }

    /// <summary>
    /// Returns a DPI value, not a color depth: the horizontal resolution GDI+ gives a new 1x1
    /// bitmap, taken as the screen DPI. At 120 DPI it returns 120, which ends up in the cache name
    /// as "120dpi".
    /// </summary>
    internal static int GetScreenDepth()
    {
      // The 96 is replaced by the bitmap's value whenever the method returns normally.
      int dpi = 96;
      using( Bitmap bitmap = new Bitmap( 1, 1 ) )
      {
        dpi = ( int )bitmap.HorizontalResolution;
      }

      return dpi;
    }

    /// <summary>
    /// Any exception from the native call, such as uxtheme.dll failing to load, becomes false, so
    /// callers need no handler of their own.
    /// </summary>
    internal static bool IsAvailable
    {
      get
      {
        try
        {
          return IsThemeActive();
        }
        catch
        {
          return false;
        }
      }
    }

    internal static ColorSchemes GetCurrentColorScheme()
    {
      if( !IsAvailable )
        return ColorSchemes.None;

      int stringLength = FORMAT_MESSAGE_FROM_STRING;
      StringBuilder themeName = new StringBuilder( stringLength );
      int colorStringLength = 256;
      StringBuilder colorName = new StringBuilder( colorStringLength );
      int sizeStringLength = 256;
      StringBuilder sizeName = new StringBuilder( sizeStringLength );
      // The return code is not checked; if the call fills nothing, colorName stays empty and the
      // result is Other.
      GetCurrentThemeName( themeName, stringLength,
        colorName, colorStringLength, sizeName, sizeStringLength );

      // The match is exact and case-sensitive, so "normalcolor" or any unknown variant gives
      // Other.
      switch( colorName.ToString() )
      {
        case "NormalColor":
          return ColorSchemes.Blue;
        case "HomeStead":
          return ColorSchemes.OliveGreen;
        case "Metallic":
          return ColorSchemes.Silver;
      }

      return ColorSchemes.Other;
    }

    /// <summary>
    /// Returns the empty string when no theme is active, so callers must test for it before using
    /// it as a path.
    /// </summary>
    internal static string GetResourcesFileName()
    {
      if( !IsAvailable )
        return String.Empty;

      int stringLength = FORMAT_MESSAGE_FROM_STRING;
      StringBuilder themeName = new StringBuilder( stringLength );
      int colorStringLength = 256;
      StringBuilder colorName = new StringBuilder( colorStringLength );
      int sizeStringLength = 256;
      StringBuilder sizeName = new StringBuilder( sizeStringLength );
      GetCurrentThemeName( themeName, stringLength,
        colorName, colorStringLength, sizeName, sizeStringLength );

      // Example: theme file Example.msstyles, color NormalColor, size NormalSize at 96 dpi gives
      // temp\<folder>\v<version>\v1.4.Example.NormalColor.NormalSize.96dpi.resources. Only the
      // file name without extension is kept, and a new assembly version gets a new folder.
      return Path.Combine( Path.Combine( Path.GetTempPath(), "Xceed.UI.WindowsXP" + Path.DirectorySeparatorChar + "v" + Xceed.Utils.SystemTypes.ObjectType.Assembly.GetName().Version.ToString() ), "v1.4." + Path.GetFileNameWithoutExtension( themeName.ToString() ) + "." + colorName.ToString() + "." + sizeName.ToString() + "." + GetScreenDepth().ToString() + "dpi.resources" );
    }

    /// <summary>
    /// Splits on top-level commas only, so commas inside parentheses stay with their parameter, and
    /// each piece is trimmed. Example: "rgb(1,2,3), 5" gives "rgb(1,2,3)" and "5". Unbalanced
    /// parentheses leave nested non-zero, so later commas no longer split.
    /// </summary>
    private static string[] GetParamsFromString( string parameters )
    {
      ArrayList paramList = new ArrayList();
      int nested = 0;
      int p = 0;
      for( int i = 0; i < parameters.Length; i++ )
      {
        char c = parameters[ i ];
        // Parentheses are only counted; they are never removed from the pieces.
        if( c == '(' )
          nested++;
        else if( c == ')' )
          nested--;
        else if( c == ',' && nested == 0 )
        {
          paramList.Add( parameters.Substring( p, i - p ).Trim() );
          p = i + 1;
        }
      }
      // The text after the last top-level comma is always added, so the result has at least one
      // entry: an empty input gives one empty string, and a trailing comma gives an empty last
      // entry.
      paramList.Add( parameters.Substring( p ).Trim() );
      return ( string[] )paramList.ToArray( typeof( string ) );
    }

    /// <summary>
    /// Accepts only the form rect(a,b,c,d); any other text gives Margins.Empty.
    /// </summary>
    private static Margins GetDrawMarginsFromString( string margins )
    {
      Margins drawMargins = Margins.Empty;
      if( margins.StartsWith( "rect(" ) )
      {
        // Drops the five-character "rect(" prefix and the last character, expected to be ")";
        // fewer than four numbers makes the indexing below throw.
        string[] marginParams = margins.Substring( 5, margins.Length - 6 ).Split( ',' );
        // The values go to the Margins constructor in the order 0, 2, 1, 3, each clamped to at
        // least 0. Example: rect(1,2,3,-4) gives Margins(1, 3, 2, 0).
        drawMargins = new Margins( Math.Max( Convert.ToInt32( marginParams[ 0 ], CultureInfo.InvariantCulture ), 0 ),
          Math.Max( Convert.ToInt32( marginParams[ 2 ], CultureInfo.InvariantCulture ), 0 ),
          Math.Max( Convert.ToInt32( marginParams[ 1 ], CultureInfo.InvariantCulture ), 0 ),
          Math.Max( Convert.ToInt32( marginParams[ 3 ], CultureInfo.InvariantCulture ), 0 ) );
      }
      return drawMargins;
    }

    /// <summary>
    /// Accepts argb(a,r,g,b), rgb(r,g,b) or any string the ColorConverter parses, all read with
    /// invariant culture.
    /// </summary>
    private static Color GetColorFromString( string colorName )
    {
      Color color = Color.Empty;
      if( colorName.StartsWith( "argb(" ) )
      {
        // Strips "argb(" and the closing character; each number must fit the 0 to 255 range, or
        // FromArgb throws.
        string[] argb = colorName.Substring( 5, colorName.Length - 6 ).Split( ',' );
        color = Color.FromArgb( Convert.ToInt32( argb[ 0 ], CultureInfo.InvariantCulture ), Convert.ToInt32( argb[ 1 ], CultureInfo.InvariantCulture ), Convert.ToInt32( argb[ 2 ], CultureInfo.InvariantCulture ), Convert.ToInt32( argb[ 3 ], CultureInfo.InvariantCulture ) );

        // A zero alpha is not kept as clear: argb(0,0,0,0) becomes Color.Transparent, while
        // argb(0,255,0,0) becomes opaque red through the three-argument FromArgb.
        if( color.A == 0 )
        {
          if( color.R == 0 && color.G == 0 && color.B == 0 )
            color = Color.Transparent;
          else
            color = Color.FromArgb( ( int )color.R, ( int )color.G, ( int )color.B );
        }
      }
      else if( colorName.StartsWith( "rgb(" ) )
      {
        string[] rgb = colorName.Substring( 4, colorName.Length - 5 ).Split( ',' );
        color = Color.FromArgb( Convert.ToInt32( rgb[ 0 ], CultureInfo.InvariantCulture ), Convert.ToInt32( rgb[ 1 ], CultureInfo.InvariantCulture ), Convert.ToInt32( rgb[ 2 ], CultureInfo.InvariantCulture ) );
      }
      else
      {
        // Handles names and other converter formats such as "Red" or "#FF0000"; a string it cannot
        // parse makes the converter throw out of this method.
        ColorConverter convert = new ColorConverter();
        color = ( Color )convert.ConvertFromString( null, System.Globalization.CultureInfo.InvariantCulture, colorName );
      }
      return color;
    }

    /// <summary>
    /// Returns the trimmed value of paramName inside [section] of INI-style text, or the empty
    /// string when the section or key is missing. Only the first occurrence of the section header
    /// is searched.
    /// </summary>
    private static string ReadBufferValue( string stringBuffer, string section, string paramName )
    {
      int sectionStart = stringBuffer.IndexOf( "[" + section + "]" );
      // A section header at the very start of the buffer is found as well.
      if( sectionStart >= 0 )
      {
        // Skips the header: two brackets plus the name. Example: "[Button]" found at index 10
        // gives a body start of 10 + 2 + 6 = 18.
        sectionStart += 2 + section.Length;
        // The body ends at the next "[" anywhere after the header, so a "[" inside a value also
        // ends the section there.
        int sectionEnd = stringBuffer.IndexOf( "[", sectionStart );
        if( sectionEnd < 0 )
          sectionEnd = stringBuffer.Length;

        foreach( string line in stringBuffer.Substring( sectionStart, sectionEnd - sectionStart ).Split( new char[] { '\n', '\r' } ) )
        {
          string content = String.Empty;
          // Cuts a trailing ";" comment only when the ";" is not the first character; a line
          // starting with ";" stays whole, and its key then starts with ";" so it cannot match a
          // plain name.
          if( line.IndexOf( ";" ) > 0 )
            content = line.Substring( 0, line.IndexOf( ";" ) );
          else
            content = line;

          int separator = content.IndexOf( "=" );
          // Lines without "=" or starting with "=" are skipped.
          if( separator > 0 )
          {
            string key = content.Substring( 0, separator ).Trim();
            string value = content.Substring( separator + 1 ).Trim();
            // Key matching is exact and case-sensitive, and the first matching line in the section
            // wins.
            if( paramName == key )
              return value;
          }
        }
      }
      return String.Empty;
    }

    /// <summary>
    /// Mutable holder for one part's parsed properties, filled by the caller before
    /// ConvertToResources. That method itself overwrites Bitmap, GlyphImage, FillType and
    /// ContentMargins, so a second call reuses those choices instead of making them again.
    /// </summary>
    internal class SystemSkin
    {
      public int MinDpi1;
      /// <summary>
      /// MinDpi2 and MinDpi3 are DPI thresholds for Image2 and Image3; a value of zero or less
      /// turns that threshold off.
      /// </summary>
      public int MinDpi2;
      public int MinDpi3;
      /// <summary>
      /// When set, an image skin also writes .ContentMargins, falling back to SizingMargins if all
      /// four content margins are zero.
      /// </summary>
      public bool SaveContentMargins;
      /// <summary>
      /// Zero-based index of the frame taken from a strip of ImageCount frames; it must be below
      /// ImageCount for the crop to stay inside the image.
      /// </summary>
      public int ImageID;
      public BackgroundType BackgroundType;
      public Color BorderColorHint;
      public Margins ContentMargins;
      /// <summary>
      /// If null at conversion, it is chosen from Image1 to Image3 and kept in this field.
      /// </summary>
      public Bitmap Bitmap;
      public Color FillColorHint;
      public Font Font;
      public int ImageCount;
      public ImageLayout ImageLayout;
      public Margins SizingMargins;
      public ImageStyle SizingType;
      public Color TextColor;
      public Color FillColor;
      public Color BorderColor;
      /// <summary>
      /// With Transparent set and TransparentColor empty, Fuchsia is used as the color to make
      /// clear.
      /// </summary>
      public bool Transparent;
      public Color TransparentColor;
      public FillStyle FillType;
      public int GradientRatio1;
      public Color GradientColor1;
      public int GradientRatio2;
      public Color GradientColor2;
      public int BorderSize;
      /// <summary>
      /// Applies the same key color as the frame, TransparentColor or else Fuchsia, to the glyph.
      /// </summary>
      public bool GlyphTransparent;
      public Size ImageSelectType;
      public TrueSizeScalingStyle TrueSizeScalingType;
      public Size MinSize1;
      public Size MinSize2;
      public Size NormalSize;
      public bool SourceShrink;
      public bool UniformSizing;
      public Bitmap Image1;
      public Bitmap Image2;
      public Bitmap Image3;
      public Bitmap GlyphImage;
      public Int32 TrueSizeStretchMark;
      public GlyphStyle GlyphType;
      /// <summary>
      /// Only false is written, as .MirrorImage; true, the default, writes nothing.
      /// </summary>
      public bool MirrorImage = true;
      /// <summary>
      /// Written as its ToString text, and only for solid skins.
      /// </summary>
      public Xceed.UI.Skins.Borders Borders = Xceed.UI.Skins.Borders.All;
      public System.Drawing.ContentAlignment ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
      /// <summary>
      /// Writes a kind string under name plus the dotted sub-keys that kind needs, so a reader must
      /// use the same suffixes. Margin strings are always Left,Right,Top,Bottom. For ImageFile with
      /// no bitmap after selection, nothing at all is written for name.
      /// </summary>
      internal void ConvertToResources( string name, IResourceWriter writer )
      {
        switch( BackgroundType )
        {
          case BackgroundType.None:
            // Writes only the marker, with no sub-keys.
            writer.AddResource( name, "None" );
            break;
          case BackgroundType.ImageFile:
            if( Bitmap == null )
            {
              // With DPI scaling, the highest image whose threshold the current DPI reaches
              // wins. Image3 is checked before Image2, and Image1 is the default. Example:
              // MinDpi2 120 at 120 dpi uses Image2.
              if( this.TrueSizeScalingType == TrueSizeScalingStyle.Dpi )
              {
                Bitmap = this.Image1;
                int currentDpi = SystemTheme.GetScreenDepth();
                if( this.MinDpi3 > 0 && currentDpi >= this.MinDpi3 && this.Image3 != null )
                  Bitmap = this.Image3;
                else if( this.MinDpi2 > 0 && currentDpi >= this.MinDpi2 && this.Image2 != null )
                  Bitmap = this.Image2;
              }
              else
              {
                Bitmap = this.Image1;
              }
            }
            // Image1 can itself be null, in which case the ImageFile case writes nothing.
            if( Bitmap != null )
            {
              // conversion receives the crop size and offset of the chosen frame, and
              // ConvertToArgb is later given the full Bitmap together with those settings.
              BitmapConversion conversion = new BitmapConversion();
              Bitmap frameBitmap = null;
              Bitmap glyphBitmap = null;

              // Image2 doubles as the glyph source when no glyph image is set.
              if( GlyphImage == null )
                GlyphImage = this.Image2;

              // Only multi-frame strips are cropped; otherwise the image and glyph are used whole.
              if( ImageCount > 1 )
              {
                int horzImageCount = 1;
                int vertImageCount = 1;
                int horzImageOffset = 0;
                int vertImageOffset = 0;

                if( ImageLayout == ImageLayout.Vertical )
                {
                  vertImageCount = ImageCount;
                  // Example: a 20x60 strip with ImageCount 3, ImageID 1 and Vertical layout gives
                  // an offset of 1 * 60 / 3 = 20 and a 20x20 frame.
                  vertImageOffset = ImageID * Bitmap.Height / vertImageCount;
                }
                else
                {
                  horzImageCount = ImageCount;
                  horzImageOffset = ImageID * Bitmap.Width / horzImageCount;
                }

                // Vertically ImageOffsetY counts ImageCount - ImageID - 1 frames, unlike the
                // offset used for the crop; horizontally both count ImageID frames. Example: three
                // 20-high frames and ImageID 0 give ImageOffsetY 40 while the crop reads from y 0.
                if( ImageLayout == ImageLayout.Vertical )
                {
                  vertImageCount = ImageCount;
                  vertImageOffset = ImageID * Bitmap.Height / vertImageCount;
                  conversion.NewHeight = Bitmap.Height / vertImageCount;
                  conversion.ImageOffsetY = ( ImageCount - ImageID - 1 ) * Bitmap.Height / vertImageCount;
                }
                else
                {
                  horzImageCount = ImageCount;
                  horzImageOffset = ImageID * Bitmap.Width / horzImageCount;
                  conversion.NewWidth = Bitmap.Width / horzImageCount;
                  conversion.ImageOffsetX = ImageID * Bitmap.Width / horzImageCount;
                }

                // Creates a frame-sized scaled copy of the strip, then draws the unscaled source
                // rectangle at the frame offset over it.
                using( Bitmap newBitmap = new Bitmap( Bitmap, Bitmap.Width / horzImageCount,
                              Bitmap.Height / vertImageCount ) )
                {
                  using( Graphics graphics = Graphics.FromImage( newBitmap ) )
                  {
                    graphics.DrawImage( Bitmap,
                      new Rectangle( Point.Empty, newBitmap.Size ),
                      horzImageOffset,
                      vertImageOffset,
                      newBitmap.Width,
                      newBitmap.Height,
                      GraphicsUnit.Pixel );
                    // Cloned because newBitmap is disposed when the using block ends.
                    frameBitmap = ( Bitmap )newBitmap.Clone();
                  }
                }

                // The glyph is cut with the same ImageCount, layout and ImageID, so a glyph strip
                // needs the same frame count as the image strip.
                if( GlyphImage != null )
                {
                  if( ImageLayout == ImageLayout.Vertical )
                  {
                    vertImageCount = ImageCount;
                    vertImageOffset = ImageID * GlyphImage.Height / vertImageCount;
                  }
                  else
                  {
                    horzImageCount = ImageCount;
                    horzImageOffset = ImageID * GlyphImage.Width / horzImageCount;
                  }

                  using( Bitmap newBitmap = new Bitmap( GlyphImage, GlyphImage.Width / horzImageCount,
                    GlyphImage.Height / vertImageCount ) )
                  {
                    using( Graphics graphics = Graphics.FromImage( newBitmap ) )
                    {
                      graphics.DrawImage( GlyphImage,
                        new Rectangle( Point.Empty, newBitmap.Size ),
                        horzImageOffset,
                        vertImageOffset,
                        newBitmap.Width,
                        newBitmap.Height,
                        GraphicsUnit.Pixel );
                      glyphBitmap = ( Bitmap )newBitmap.Clone();
                    }
                  }
                }
              }
              else
              {
                frameBitmap = Bitmap;
                glyphBitmap = GlyphImage;
              }

              Bitmap outBitmap = null;

              // Any failure in the ARGB conversion is swallowed and leads to the fallback below.
              try
              {
                outBitmap = conversion.ConvertToArgb( Bitmap );
              }
              catch
              {
              }

              // The fallback cuts the frame again from the original Bitmap and replaces the
              // earlier frameBitmap.
              if( outBitmap == null )
              {
                if( ImageCount > 1 )
                {
                  int horzImageCount = 1;
                  int vertImageCount = 1;
                  int horzImageOffset = 0;
                  int vertImageOffset = 0;

                  if( ImageLayout == ImageLayout.Vertical )
                  {
                    vertImageCount = ImageCount;
                    vertImageOffset = ImageID * Bitmap.Height / vertImageCount;
                  }
                  else
                  {
                    horzImageCount = ImageCount;
                    horzImageOffset = ImageID * Bitmap.Width / horzImageCount;
                  }

                  using( Bitmap newBitmap = new Bitmap( Bitmap, Bitmap.Width / horzImageCount,
                                Bitmap.Height / vertImageCount ) )
                  {
                    using( Graphics graphics = Graphics.FromImage( newBitmap ) )
                    {
                      graphics.DrawImage( Bitmap,
                        new Rectangle( Point.Empty, newBitmap.Size ),
                        horzImageOffset,
                        vertImageOffset,
                        newBitmap.Width,
                        newBitmap.Height,
                        GraphicsUnit.Pixel );
                      frameBitmap = ( Bitmap )newBitmap.Clone();
                    }
                  }
                }
                else
                  frameBitmap = Bitmap;

                // Keying is done only on this fallback path; an ARGB result is used as returned.
                if( Transparent )
                {
                  Color transparentColor = this.TransparentColor;
                  if( transparentColor == Color.Empty )
                    transparentColor = Color.Fuchsia;
                  // For a single-frame image frameBitmap is the Bitmap field's own object, so that
                  // bitmap is changed as well.
                  frameBitmap.MakeTransparent( transparentColor );
                }
              }
              else
                frameBitmap = outBitmap;

              // The glyph is only ever cropped when ImageCount > 1. With a single-frame image
              // glyphBitmap is the glyph image itself, and it stays null only without a glyph image.
              if( glyphBitmap != null && this.GlyphTransparent )
              {
                // A single-frame glyph is the GlyphImage object itself, so this changes the shared
                // bitmap too.
                if( TransparentColor != Color.Empty )
                  glyphBitmap.MakeTransparent( TransparentColor );
                else
                  glyphBitmap.MakeTransparent( Color.Fuchsia );
              }

              // Stretch and Tile write the same keys and differ only in the kind string. Example:
              // Left 3, Right 3, Top 2, Bottom 2 is written as "3,3,2,2".
              switch( this.SizingType )
              {
                case ImageStyle.Stretch:
                  if( this.GlyphType == GlyphStyle.None )
                    writer.AddResource( name, "StretchImageSkin" );
                  else
                  {
                    writer.AddResource( name, "StretchImageGlyphSkin" );
                    writer.AddResource( name + ".Glyph", glyphBitmap );
                  }
                  writer.AddResource( name + ".Margins", SizingMargins.Left.ToString() + "," +
                    SizingMargins.Right.ToString() + "," + SizingMargins.Top.ToString() + "," +
                    SizingMargins.Bottom.ToString() );
                  writer.AddResource( name + ".Image", frameBitmap );
                  break;
                case ImageStyle.Tile:
                  if( this.GlyphType == GlyphStyle.None )
                    writer.AddResource( name, "TileImageSkin" );
                  else
                  {
                    writer.AddResource( name, "TileImageGlyphSkin" );
                    writer.AddResource( name + ".Glyph", glyphBitmap );
                  }
                  writer.AddResource( name + ".Margins", SizingMargins.Left.ToString() + "," +
                    SizingMargins.Right.ToString() + "," + SizingMargins.Top.ToString() + "," +
                    SizingMargins.Bottom.ToString() );
                  writer.AddResource( name + ".Image", frameBitmap );
                  break;
                case ImageStyle.TrueSize:
                  // TrueSize writes the alignment, MiddleCenter by default, instead of margins,
                  // and never a glyph.
                  writer.AddResource( name, "TrueSizeImageSkin" );
                  writer.AddResource( name + ".Alignment", this.ContentAlignment );
                  writer.AddResource( name + ".Image", frameBitmap );
                  break;
              }

              // Written for every image skin kind, after its main keys.
              if( !MirrorImage )
                writer.AddResource( name + ".MirrorImage", false );

              if( SaveContentMargins )
              {
                // The SizingMargins fallback is also stored in the field, not just written.
                if( ContentMargins.Left == 0 && ContentMargins.Top == 0 && ContentMargins.Bottom == 0 && ContentMargins.Right == 0 )
                  ContentMargins = SizingMargins;
                writer.AddResource( name + ".ContentMargins", ContentMargins.Left.ToString() + "," +
                  ContentMargins.Right.ToString() + "," + ContentMargins.Top.ToString() + "," +
                  ContentMargins.Bottom.ToString() );
              }
            }
            break;
          case BackgroundType.BorderFill:
            // The promotion to Solid is kept in the field after the call.
            if( FillType == FillStyle.None )
              FillType = FillStyle.Solid;

            switch( this.FillType )
            {
              case FillStyle.Solid:
                writer.AddResource( name, "SolidSkin" );
                writer.AddResource( name + ".Borders", Borders.ToString() );
                writer.AddResource( name + ".BorderColor", BorderColor );
                // An empty FillColor falls back to FillColorHint, which may itself be empty.
                if( this.FillColor != Color.Empty )
                  writer.AddResource( name + ".FillColor", FillColor );
                else
                  writer.AddResource( name + ".FillColor", FillColorHint );
                break;
              case FillStyle.VertGradient:
                // Gradient skins write no .Borders and no border color, and their .Margins come
                // from ContentMargins rather than SizingMargins.
                writer.AddResource( name, "GradientSkin" );
                writer.AddResource( name + ".GradientStyle", "VerticalGradient" );
                writer.AddResource( name + ".Color1", GradientColor1 );
                writer.AddResource( name + ".Color2", GradientColor2 );
                writer.AddResource( name + ".Margins", ContentMargins.Left.ToString() + "," +
                  ContentMargins.Right.ToString() + "," + ContentMargins.Top.ToString() + "," +
                  ContentMargins.Bottom.ToString() );
                break;
            }
            break;
        }
      }
    }
  }
}
