/*
 * Keeps one process-wide PrivateFontCollection, loads fonts into it from files or from manifest
 * resources, and builds Font objects by family name against it. Every read or change of the
 * collection happens inside a lock on that collection. A family has to be added before CreateFont
 * can find it by name.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;

namespace Xceed.Utils.Drawing
{
  internal sealed class PrivateFontManager
  {
    /// <summary>
    /// Private so the class is used only through its static members.
    /// </summary>
    private PrivateFontManager()
    {
    }

    public static FontFamily[] Families
    {
      get
      {
        FontFamily[] families;
        lock( _fontCollection )
        {
          families = _fontCollection.Families;
        }
        return families;
      }
    }

    /// <summary>
    /// Checks the path up front, so a null, empty or missing file fails with an argument exception
    /// naming fileName before the collection is touched.
    /// </summary>
    public static void AddFontFile( string fileName )
    {
      if( fileName == null )
        throw new ArgumentNullException( "fileName" );
      if( fileName.Length == 0 )
        throw new ArgumentException( "The name of the file cannot be an empty string.", "fileName" );
      if( !System.IO.File.Exists( fileName ) )
        throw new System.ArgumentException( "The font file must exist.", "fileName" );

      lock( _fontCollection )
      {
        _fontCollection.AddFontFile( fileName );
      }
    }
    /// <summary>
    /// Looks the resource up in the assembly that contains this class.
    /// </summary>
    public static void AddFontResource( string fontResourceName )
    {
      PrivateFontManager.AddFontResource( typeof( PrivateFontManager ).Assembly, fontResourceName );
    }
    public static void AddFontResource( System.Reflection.Assembly assembly, string fontResourceName )
    {

      if( assembly == null )
        throw new ArgumentNullException( "assembly" );
      if( fontResourceName == null )
        throw new ArgumentNullException( "fontResourceName" );
      if( fontResourceName.Length == 0 )
        throw new ArgumentException( "The name of the resource cannot be an empty string.", "fontResourceName" );
      
      // The name must match the manifest resource name exactly. GetManifestResourceStream returns
      // null when it doesn't, and that null is turned into an ApplicationException.
      using( Stream stream = assembly.GetManifestResourceStream( fontResourceName ) )
      {
        if( stream == null )
          throw new System.ApplicationException( "The specified resource name was not found in the specified assembly." );
        // Stream.Length is a long, and this guard keeps the cast to int below from overflowing;
        // the byte array, the copy and the add all take an int size.
        if( stream.Length > int.MaxValue )
          throw new System.ApplicationException( "The specified resource's size is greater than int.MaxValue" );

        int bufferLength = ( int )stream.Length;
        byte[] fontData = new byte[ bufferLength ];
        // The whole resource is read into managed memory first, then copied into the unmanaged
        // block below.
        stream.Read( fontData, 0, bufferLength );

        // AddMemoryFont needs an unmanaged pointer. The block stays allocated for the life of the
        // collection and is freed only if the add throws.
        IntPtr unmanagedPointer = System.Runtime.InteropServices.Marshal.AllocHGlobal( bufferLength );

        try
        {
          System.Runtime.InteropServices.Marshal.Copy( fontData, 0, unmanagedPointer, bufferLength );

          lock( _fontCollection )
          {
            _fontCollection.AddMemoryFont( unmanagedPointer, bufferLength );
          }
        }
        catch
        {
          System.Runtime.InteropServices.Marshal.FreeHGlobal( unmanagedPointer );
          throw;
        }
      }
    }

    // Font Methods
    public static Font CreateFont( string familyName, float emSize )
    {
      // Each CreateFont overload looks the family up by name in the private collection, not among
      // installed fonts, and an unknown name makes the FontFamily constructor throw
      // ArgumentException. The temporary FontFamily is disposed once the Font is built, and the
      // returned Font belongs to the caller.
      Font font = null;
      lock( _fontCollection )
      {
        using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
        {
          font = new Font( fontFamily, emSize );
        }
      }
      return font;
    }

    public static Font CreateFont( string familyName, float emSize, FontStyle style )
    {
      Font font = null;
      lock( _fontCollection )
      {
        // Same lookup as above; the style is passed to the Font constructor unchanged.
        using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
        {
          font = new Font( fontFamily, emSize, style );
        }
      }
      return font;
    }

    public static Font CreateFont( string familyName, float emSize, GraphicsUnit unit )
    {
      Font font = null;
      lock( _fontCollection )
      {
        using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
        {
          font = new Font( fontFamily, emSize, unit );
        }
      }
      return font;
    }

    public static Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit )
    {
      Font font = null;
      lock( _fontCollection )
      {
        using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
        {
          font = new Font( fontFamily, emSize, style, unit );
        }
      }
      return font;
    }

    public static Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet )
    {
      Font font = null;
      lock( _fontCollection )
      {
        // gdiCharSet, and in the last overload gdiVerticalFont, are handed to the Font constructor
        // as given.
        using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
        {
          font = new Font( fontFamily, emSize, style, unit, gdiCharSet );
        }
      }
      return font;
    }

    public static Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont )
    {
      Font font = null;
      lock( _fontCollection )
      {
        using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
        {
          font = new Font( fontFamily, emSize, style, unit, gdiCharSet, gdiVerticalFont );
        }
      }
      return font;
    }

    // Private_Fields
    private static PrivateFontCollection _fontCollection = new PrivateFontCollection();
  }
}
