/*
 * Keeps a single process-wide PrivateFontCollection for fonts that are not installed on the
 * system, and builds Font objects from it. Fonts are added from a file path or from an assembly's
 * embedded manifest resource, which is copied to unmanaged memory. Every read or write of the
 * collection takes a lock on the collection object, so adding and creating fonts from several
 * threads is serialized. A family name is only resolved after its font has been added.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Xceed.Utils.Drawing
{
    internal sealed class PrivateFontManager
    {
        /// <summary>
        /// A private constructor means the class is never instantiated; everything goes through its
        /// static members.
        /// </summary>
        private PrivateFontManager()
        {
        }

        public static FontFamily[] Families
        {
          get
          {
              lock( _fontCollection )
              {
                  return _fontCollection.Families;
              }
          }
        }

        public static void AddFontFile( string fileName )
        {
            if( fileName == null )
                throw new ArgumentNullException( "fileName" );

            if( fileName.Length == 0 )
                throw new ArgumentException( "The name of the file cannot be an empty string.", "fileName" );

            // Checked here so a missing file throws ArgumentException with this message before the
            // collection is touched.
            if( ! File.Exists( fileName ) )
                throw new ArgumentException( "The font file must exist.", "fileName" );

            lock( _fontCollection )
            {
                _fontCollection.AddFontFile( fileName );
            }
        }

        public static void AddFontResource( string fontResourceName )
        {
            // This overload searches the assembly that contains PrivateFontManager itself.
            AddFontResource( typeof( PrivateFontManager ).Assembly, fontResourceName );
        }

        public static void AddFontResource( Assembly assembly, string fontResourceName )
        {
            if( assembly == null )
                throw new ArgumentNullException( "assembly" );

            if( fontResourceName == null )
                throw new ArgumentNullException( "fontResourceName" );

            if( fontResourceName.Length == 0 )
                throw new ArgumentException( "The name of the resource cannot be an empty string.", "fontResourceName" );

            // GetManifestResourceStream returns null for an unknown name, and that case becomes an
            // ArgumentException here.
            using( Stream resourceStream = assembly.GetManifestResourceStream( fontResourceName ) )
            {
                if( resourceStream == null )
                    throw new ArgumentException( "The specified resource name was not found in the specified assembly.", "fontResourceName" );

                // The whole stream is read into one managed buffer whose size is the stream length
                // cast to int.
                int fontDataSize = ( int )resourceStream.Length;
                byte[] fontData = new byte[ fontDataSize ];
                resourceStream.Read( fontData, 0, fontDataSize );

                IntPtr unmanagedPtr = Marshal.AllocHGlobal( fontDataSize );

                // The unmanaged block stays allocated for the life of the collection, which reads
                // the font from it; it is freed only when AddMemoryFont throws.
                try
                {
                    Marshal.Copy( fontData, 0, unmanagedPtr, fontDataSize );

                    lock( _fontCollection )
                    {
                        _fontCollection.AddMemoryFont( unmanagedPtr, fontDataSize );
                    }
                }
                catch
                {
                    Marshal.FreeHGlobal( unmanagedPtr );
                    throw;
                }
            }
        }

        public static Font CreateFont( string familyName, float emSize )
        {
            lock( _fontCollection )
            {
                // The FontFamily constructor throws ArgumentException if no font with that name
                // was added to the collection. The family is a temporary that is disposed as the
                // using block ends, after the Font is built from it.
                using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
                {
                    return new Font( fontFamily, emSize );
                }
            }
        }

        public static Font CreateFont( string familyName, float emSize, FontStyle style )
        {
            // Same lookup as the first overload, with the added font style passed to the Font
            // constructor.
            lock( _fontCollection )
            {
                using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
                {
                    return new Font( fontFamily, emSize, style );
                }
            }
        }

        public static Font CreateFont( string familyName, float emSize, GraphicsUnit unit )
        {
            lock( _fontCollection )
            {
                using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
                {
                    return new Font( fontFamily, emSize, unit );
                }
            }
        }

        public static Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit )
        {
            lock( _fontCollection )
            {
                using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
                {
                    return new Font( fontFamily, emSize, style, unit );
                }
            }
        }

        public static Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet )
        {
            lock( _fontCollection )
            {
                using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
                {
                    return new Font( fontFamily, emSize, style, unit, gdiCharSet );
                }
            }
        }

        public static Font CreateFont( string familyName, float emSize, FontStyle style, GraphicsUnit unit, byte gdiCharSet, bool gdiVerticalFont )
        {
            lock( _fontCollection )
            {
                using( FontFamily fontFamily = new FontFamily( familyName, _fontCollection ) )
                {
                    return new Font( fontFamily, emSize, style, unit, gdiCharSet, gdiVerticalFont );
                }
            }
        }

        /// <summary>
        /// Shared by every member and also used as the lock object, so every access to it is
        /// serialized.
        /// </summary>
        private static PrivateFontCollection _fontCollection = new PrivateFontCollection();
    }
}
