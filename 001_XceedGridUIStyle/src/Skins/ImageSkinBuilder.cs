/*
 * Turns a named entry in a ResourceManager into a ready skin object. The string stored under the
 * key itself names the skin kind, and suffixed keys such as .Image, .Margins, .Glyph, .Alignment,
 * .GradientStyle, .Color1, .Color2, .BorderColor, .FillColor and .Borders supply its parts, all
 * read with the invariant culture. Image-based kinds get cloned bitmaps, so each skin owns pixels
 * it may later rotate or dispose. A null manager, an empty key, a missing kind string or an
 * unrecognised kind yields null. A missing margins, alignment, color or borders entry for a
 * recognised kind throws instead.
 */
using System;
using System.Drawing;
using System.Resources;
using System.Globalization;

using Xceed.Utils.Drawing;


namespace Xceed.Grid.UIStyle.Skins
{
  // Builds and returns a skin using xceed resource skin management
  internal abstract class ImageSkinBuilder
  {
    #region Public Methods

    public static Skin BuildFromResource( ResourceManager resourceManager, string resourceKey )
    {
      // Only these two inputs are tested here. A null key gets past this check and reaches
      // GetString(null) below, which throws ArgumentNullException.
      if( ( resourceManager == null ) || ( resourceKey == string.Empty ) )
        return null;

      Skin skin = null;
      Bitmap skinBitmap = null;
      Bitmap glyphBitmap = null;
      string[] margins = null;
      Margins skinMargins = Margins.Empty;

      // Load the skin bitmap
      object imageObject = resourceManager.GetObject( resourceKey + ".Image", CultureInfo.InvariantCulture );
      // The image is optional at this point: without it skinBitmap stays null and is passed to the
      // skin as is. Clone gives the skin its own Bitmap, separate from the object the resource
      // manager returned.
      if( imageObject != null )
        skinBitmap = ( Bitmap )( ( Bitmap )imageObject ).Clone();

      // When true, each image kind mirrors its bitmap left to right and adjusts its margins or
      // alignment to match; it starts out false.
      bool rotated = false;



      string bitmapSkin;
      // Build the Skin according the skinType
      if( ( bitmapSkin = resourceManager.GetString( resourceKey, CultureInfo.InvariantCulture ) ) != null )
      {
        // string.IsInterned returns the pooled instance when an equal string is already interned,
        // and null otherwise. The case labels are literals and therefore interned, so a matching
        // kind name reaches its case. A null result falls through to default and leaves skin null.
        switch( string.IsInterned( bitmapSkin ) )
        {
          case "StretchImageSkin":
            {
              string rawMargins = resourceManager.GetString( resourceKey + ".Margins", CultureInfo.InvariantCulture );
              // The .Margins entry holds four comma-separated integers, which are passed to
              // Margins in the order written. Because Convert.ToInt32 allows surrounding spaces,
              // "4, 4, 4, 4" works. A missing entry makes Split throw NullReferenceException, and
              // fewer than four parts throws IndexOutOfRangeException.
              margins = rawMargins.Split( new char[] { ',' } );
              skinMargins = new Margins( Convert.ToInt32( margins[ 0 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 1 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 2 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 3 ], CultureInfo.InvariantCulture ) );

              if( rotated )
              {
                skinBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
                skinMargins.Mirror();
              }

              skin = new StretchImageSkin( skinBitmap, skinMargins );
            }
            break;

          case "StretchImageGlyphSkin":
            {
              // The glyph is optional: without it glyphBitmap stays null, and the glyph skin
              // paints only the stretched image.
              if( resourceManager.GetObject( resourceKey + ".Glyph", CultureInfo.InvariantCulture ) != null )
                glyphBitmap = ( Bitmap )( ( Bitmap )resourceManager.GetObject( resourceKey + ".Glyph", CultureInfo.InvariantCulture ) ).Clone();

              string rawMargins = resourceManager.GetString( resourceKey + ".Margins", CultureInfo.InvariantCulture );
              margins = rawMargins.Split( new char[] { ',' } );
              skinMargins = new Margins( Convert.ToInt32( margins[ 0 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 1 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 2 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 3 ], CultureInfo.InvariantCulture ) );

              if( rotated )
              {
                skinBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
                skinMargins.Mirror();
              }

              skin = new StretchImageGlyphSkin( skinBitmap, skinMargins, glyphBitmap );
            }
            break;

          case "StretchImageStretchGlyphSkin":
            {
              // This is the same optional glyph lookup as above, but this kind later clips the
              // glyph to the painted rectangle and scales it to fit.
              if( resourceManager.GetObject( resourceKey + ".Glyph", CultureInfo.InvariantCulture ) != null )
                glyphBitmap = ( Bitmap )( ( Bitmap )resourceManager.GetObject( resourceKey + ".Glyph", CultureInfo.InvariantCulture ) ).Clone();

              string rawMargins = resourceManager.GetString( resourceKey + ".Margins", CultureInfo.InvariantCulture );
              margins = rawMargins.Split( new char[] { ',' } );
              skinMargins = new Margins( Convert.ToInt32( margins[ 0 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 1 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 2 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 3 ], CultureInfo.InvariantCulture ) );

              if( rotated )
              {
                skinBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
                skinMargins.Mirror();
              }

              skin = new StretchImageStretchGlyphSkin( skinBitmap, skinMargins, glyphBitmap );
            }
            break;

          // The tiled kind reads its margins in the same four-integer format as the stretched
          // kinds.
          case "TileImageSkin":
            {
              string rawMargins = resourceManager.GetString( resourceKey + ".Margins", CultureInfo.InvariantCulture );
              margins = rawMargins.Split( new char[] { ',' } );
              skinMargins = new Margins( Convert.ToInt32( margins[ 0 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 1 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 2 ], CultureInfo.InvariantCulture ),
                                         Convert.ToInt32( margins[ 3 ], CultureInfo.InvariantCulture ) );

              if( rotated )
              {
                skinBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
                skinMargins.Mirror();
              }

              skin = new TileImageSkin( skinBitmap, skinMargins );
            }
            break;

          case "TrueSizeImageSkin":
            {
              // The alignment is stored as a boxed ContentAlignment, so a missing entry makes the
              // unboxing cast throw.
              ContentAlignment alignment = ( ContentAlignment )resourceManager.GetObject( resourceKey + ".Alignment", CultureInfo.InvariantCulture );

              if( rotated )
              {
                skinBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
                // Mirroring swaps Left and Right within each row. The Center values have no
                // horizontal counterpart and stay unchanged.
                switch( alignment )
                {
                  case ContentAlignment.TopLeft:
                    alignment = ContentAlignment.TopRight;
                    break;
                  case ContentAlignment.TopRight:
                    alignment = ContentAlignment.TopLeft;
                    break;
                  case ContentAlignment.BottomLeft:
                    alignment = ContentAlignment.BottomRight;
                    break;
                  case ContentAlignment.BottomRight:
                    alignment = ContentAlignment.BottomLeft;
                    break;
                  case ContentAlignment.MiddleLeft:
                    alignment = ContentAlignment.MiddleRight;
                    break;
                  case ContentAlignment.MiddleRight:
                    alignment = ContentAlignment.MiddleLeft;
                    break;
                }
              }

              skin = new TrueImageSkin( skinBitmap, alignment );
            }
            break;

          case "GradientSkin":
            string fillStyle = resourceManager.GetString( resourceKey + ".GradientStyle", CultureInfo.InvariantCulture );
            // A missing or unknown .GradientStyle keeps this default of Vertical. Matching is
            // exact and case-sensitive, so "Horizontal" selects GradientStyle.Horizontal but
            // "horizontal" does not.
            GradientStyle fillGradientStyle = GradientStyle.Vertical;
            if( fillStyle != null )
            {
              switch ( string.IsInterned( fillStyle ) )
              {
                case "DiagonalDown":
                  fillGradientStyle = GradientStyle.DiagonalDown;
                  break;
                case "DiagonalUp":
                  fillGradientStyle = GradientStyle.DiagonalUp;
                  break;
                case "Horizontal":
                  fillGradientStyle = GradientStyle.Horizontal;
                  break;
                case "Vertical":
                  fillGradientStyle = GradientStyle.Vertical;
                  break;
              }
            }

            // Both colors are stored as boxed Color values, and a missing one throws when unboxed.
            skin = new GradientSkin(
                  ( Color )resourceManager.GetObject( resourceKey + ".Color1", CultureInfo.InvariantCulture ),
                  ( Color )resourceManager.GetObject( resourceKey + ".Color2", CultureInfo.InvariantCulture ),
                  fillGradientStyle );
            break;

          case "SolidSkin":
            Color borderColor = ( Color )resourceManager.GetObject( resourceKey + ".BorderColor", CultureInfo.InvariantCulture );
            Color fillColor = ( Color )resourceManager.GetObject( resourceKey + ".FillColor", CultureInfo.InvariantCulture );
            string bordersProperty = resourceManager.GetString( resourceKey + ".Borders", CultureInfo.InvariantCulture );

            // Enum.Parse here is case-sensitive and accepts a comma list of names. For example,
            // "Top, Left" combines both flags, which SolidSkin then tests bit by bit.
            skin = new SolidSkin(
                  borderColor,
                  fillColor,
                  ( Borders )Enum.Parse( typeof( Borders ), bordersProperty ) );
            break;

          // "None" still returns a skin object, whereas an unknown kind returns null.
          case "None":
            skin = new EmptySkin();
            break;

          default:
            break;
        }
      }

      return skin;
    }
    #endregion
  }
}
