using System;
using System.Diagnostics;
using System.IO;

namespace Xceed.Drawing
{
  /// <summary>
  /// A font by name, size (points) and style, with GDI+ text measuring (pixels at 96 dpi) and access
  /// to the bytes of the font file.
  /// </summary>
  public class Font : IDisposable
  {
    public Font( string name, float size )
      : this( name, size, FontStyle.Regular )
    {
    }

    public Font( string name, float size, FontStyle style )
    {
      if( name == null )
        throw new ArgumentNullException( "name" );

      m_name = name;
      m_size = size;
      m_style = style;
    }

    public string Name
    {
      get { return m_name; }
    }

    public float Size
    {
      get { return m_size; }
    }

    public FontStyle Style
    {
      get { return m_style; }
    }

    public bool Bold { get { return ( m_style & FontStyle.Bold ) != 0; } }
    public bool Italic { get { return ( m_style & FontStyle.Italic ) != 0; } }

    public void Dispose()
    {
      if( m_internalFont != null )
      {
        m_internalFont.Dispose();
        m_internalFont = null;
      }
    }

    internal System.Drawing.Font InternalFont
    {
      get
      {
        if( m_internalFont == null )
        {
          // Created lazily. After Dispose a later access builds a new one, so Dispose does not end
          // use of the Font. The enum cast keeps the numeric flag value.
          m_internalFont = new System.Drawing.Font( m_name, m_size, ( System.Drawing.FontStyle )m_style, System.Drawing.GraphicsUnit.Point );
        }
        return m_internalFont;
      }
    }

    /// <summary>
    /// Width in pixels (96 dpi) of a single line of text.
    /// </summary>
    public static float GetTextWidth( string text, string fontName, float size, FontStyle style = FontStyle.Regular )
    {
      if( string.IsNullOrEmpty( text ) )
        return 0f;

      // Every measurement shares one static Graphics, including its lazy creation. The lock
      // serializes all of them.
      lock( s_measureLock )
      {
        using( var font = new System.Drawing.Font( fontName, size, ( System.Drawing.FontStyle )style, System.Drawing.GraphicsUnit.Point ) )
        {
          // A width of int.MaxValue keeps the line from wrapping. GenericTypographic leaves out
          // the extra padding MeasureString adds by default.
          return Font.MeasureGraphics.MeasureString( text, font, int.MaxValue, System.Drawing.StringFormat.GenericTypographic ).Width;
        }
      }
    }

    /// <summary>
    /// Height in pixels (96 dpi) of text wrapped at width pixels.
    /// </summary>
    public static float GetTextHeight( string text, string fontName, float size, int width )
    {
      lock( s_measureLock )
      {
        using( var font = new System.Drawing.Font( fontName, size, System.Drawing.GraphicsUnit.Point ) )
        {
          // Empty or null text measures as one line height, not zero.
          if( string.IsNullOrEmpty( text ) )
            return font.GetHeight( Font.MeasureGraphics );

          return Font.MeasureGraphics.MeasureString( text, font, width ).Height;
        }
      }
    }

    /// <summary>
    /// Reads the TrueType file of the font. corrupted is true when no file could be found or read.
    /// </summary>
    public static void GetFontImage( Font font, out byte[] image, out int size, out bool corrupted )
    {
      image = null;
      size = 0;
      // Starts as corrupted so every early exit reports it: null font, no file found, or a read
      // error.
      corrupted = true;

      if( font == null )
        return;

      // Only IO and access errors are swallowed; image then stays null. Other exceptions reach the
      // caller.
      try
      {
        var path = Font.FindFontFile( font.Name, font.Style );
        if( path != null )
        {
          image = File.ReadAllBytes( path );
          size = image.Length;
          // A zero-length file still counts as corrupted.
          corrupted = ( size == 0 );
        }
      }
      catch( IOException )
      {
      }
      catch( UnauthorizedAccessException )
      {
      }
    }

    private static System.Drawing.Graphics MeasureGraphics
    {
      get
      {
        if( s_measureGraphics == null )
        {
          // A 1x1 bitmap set to 96 dpi makes pixel results independent of the screen's resolution.
          s_measureBitmap = new System.Drawing.Bitmap( 1, 1 );
          s_measureBitmap.SetResolution( 96f, 96f );
          s_measureGraphics = System.Drawing.Graphics.FromImage( s_measureBitmap );
          s_measureGraphics.PageUnit = System.Drawing.GraphicsUnit.Pixel;
          s_measureGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        }
        return s_measureGraphics;
      }
    }

    private static string FindFontFile( string name, FontStyle style )
    {
      var bold = ( style & FontStyle.Bold ) != 0;
      var italic = ( style & FontStyle.Italic ) != 0;

      // Unix and macOS ask fontconfig; all other platforms read the registry.
      if( Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX )
      {
        // fontconfig resolves the family (or its substitute) to a file.
        var pattern = name + ":weight=" + ( bold ? "bold" : "regular" ) + ":slant=" + ( italic ? "italic" : "roman" );
        try
        {
          // Quotes are stripped so a font name cannot end the quoted argument. -f "%{file}" prints
          // only the path.
          var info = new ProcessStartInfo( "fc-match", "-f \"%{file}\" \"" + pattern.Replace( "\"", "" ) + "\"" );
          info.UseShellExecute = false;
          info.RedirectStandardOutput = true;
          info.CreateNoWindow = true;
          using( var process = Process.Start( info ) )
          {
            // The output is read fully before WaitForExit. Waiting first could block once the
            // output pipe fills.
            var file = process.StandardOutput.ReadToEnd().Trim();
            process.WaitForExit();
            if( file.Length > 0 && File.Exists( file ) )
              return file;
          }
        }
        catch( System.ComponentModel.Win32Exception )
        {
        }
        return null;
      }

      // Windows: the font registry key maps "Name Style (TrueType)" to a file of the Fonts folder.
      var fontsFolder = Environment.GetFolderPath( Environment.SpecialFolder.Fonts );
      using( var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Fonts" ) )
      {
        if( key == null )
          return null;

        var styleName = ( bold && italic ) ? " Bold Italic" : bold ? " Bold" : italic ? " Italic" : "";
        // The styled TrueType name is tried first, then the plain TrueType one, then the styled
        // OpenType one. A bold request can therefore return the regular file.
        foreach( var candidate in new string[] { name + styleName + " (TrueType)", name + " (TrueType)", name + styleName + " (OpenType)" } )
        {
          var file = key.GetValue( candidate ) as string;
          if( file != null )
            return Path.IsPathRooted( file ) ? file : Path.Combine( fontsFolder, file );
        }
      }
      return null;
    }

    private string m_name;
    private float m_size;
    private FontStyle m_style;
    private System.Drawing.Font m_internalFont;

    private static readonly object s_measureLock = new object();
    private static System.Drawing.Bitmap s_measureBitmap;
    private static System.Drawing.Graphics s_measureGraphics;
  }
}
