/*
 * Builds a Skin from a ResourceSet entry. The string stored under the key names the skin kind, and
 * sibling entries supply its bitmaps and settings; their names are the key plus suffixes such as
 * ".Image", ".Glyph", ".Margins" or ".Alignment". The glyphHandling argument lets callers of a
 * combined background-and-glyph kind get only the background layer or only the glyph layer, by
 * jumping to the matching single-layer case. A kind name that no case matches yields null, while
 * "None" yields an EmptySkin, so callers can tell an unknown entry from an intentionally blank
 * one.
 */
using System;
using System.Drawing;
using System.Resources;
using Xceed.Utils.Drawing;
using System.Globalization;

namespace Xceed.UI.Skins
{
  /// <summary>
  /// Only static members are declared here, and being abstract keeps the class from being
  /// instantiated.
  /// </summary>
  internal abstract class ImageSkinBuilder
  {
    public static Skin BuildFromResource( ResourceSet resourceSet, string resourceKey, LayerRenderMethod glyphHandling )
    {
      // A null resource set returns null before any lookup is attempted.
      if (( resourceSet == null ) || ( resourceKey == string.Empty ) )
      {
        return null;
      }

      Skin tempSkin = null;
      Bitmap backgroundBitmap = null;
      Bitmap glyphBitmap = null;
      string[] margins = null;
      Margins skinMargins = Margins.Empty;
      bool noClone = false;

      // The background image is read once up front, whatever the kind, and a missing entry leaves
      // it null. Clone gives the skin its own bitmap, so a skin that disposes its bitmaps releases
      // the copy rather than the object returned by the resource set.
      object temp = resourceSet.GetObject( resourceKey + ".Image" );
      if( temp != null )
        backgroundBitmap = (Bitmap)( ( (Bitmap)temp ).Clone() );

      // A null or unrecognized kind string matches no case below, which leaves tempSkin null.
      string type = resourceSet.GetString( resourceKey );
      switch( type )
      {
        case "StretchGlyphSkin":
          // Margins are four comma-separated integers parsed with the invariant culture, so
          // "3,4,3,4" becomes new Margins(3, 4, 3, 4) in that argument order. Fewer than four
          // parts throws IndexOutOfRangeException, a non-numeric part throws FormatException, and
          // a missing entry fails when Split is called on null.
          margins = resourceSet.GetString( resourceKey + ".Margins" ).Split( new char[] { ',' } );
          skinMargins = new Margins( Convert.ToInt32( margins[0], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[1], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[2], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[3], CultureInfo.InvariantCulture ) );
          if( resourceSet.GetObject( resourceKey + ".Glyph" ) != null )
          {
            glyphBitmap = (Bitmap)( ( (Bitmap)resourceSet.GetObject( resourceKey + ".Glyph" ) ).Clone() );
          }
          if( noClone )
          {
            glyphBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
          }
          // For this kind the glyph bitmap, not the background read earlier, is the image
          // stretched with the margins.
          tempSkin = new StretchImageSkin( glyphBitmap, skinMargins );
          break;
        case "GlyphSkin":
          if( resourceSet.GetObject( resourceKey + ".Glyph" ) != null )
          {
            glyphBitmap = (Bitmap)( ( (Bitmap)resourceSet.GetObject( resourceKey + ".Glyph" ) ).Clone() );
          }
          if( noClone )
          {
            glyphBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
          }
          // A glyph-only skin reuses TrueImageSkin with MiddleCenter alignment, so no margins are
          // read for it.
          tempSkin = new TrueImageSkin( glyphBitmap, ContentAlignment.MiddleCenter );
          break;
        case "StretchImageGlyphSkin":
          // Background keeps only the stretched background by reusing the StretchImageSkin case,
          // and Glyph keeps only the centered glyph. Any other value, such as GlyphAndBackground,
          // goes on to build both layers.
          if( glyphHandling == LayerRenderMethod.Background )
            goto case "StretchImageSkin";
          if( glyphHandling == LayerRenderMethod.Glyph )
            goto case "GlyphSkin";
          if( resourceSet.GetObject( resourceKey + ".Glyph" ) != null )
          {
            glyphBitmap = (Bitmap)( ( (Bitmap)resourceSet.GetObject( resourceKey + ".Glyph" ) ).Clone() );
          }
          margins = resourceSet.GetString( resourceKey + ".Margins" ).Split( new char[] { ',' } );
          skinMargins = new Margins( Convert.ToInt32( margins[0], CultureInfo.InvariantCulture ),
                                     Convert.ToInt32( margins[1], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[2], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[3], CultureInfo.InvariantCulture ) );
          if( noClone )
          {
            backgroundBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
            skinMargins.Mirror();
          }
          tempSkin = new StretchImageGlyphSkin( backgroundBitmap, skinMargins, glyphBitmap );
          break;
        case "StretchImageStretchGlyphSkin":
          // This uses the same layer selection as above, except that the glyph-only route goes to
          // StretchGlyphSkin, so the glyph is still stretched with the margins.
          if( glyphHandling == LayerRenderMethod.Background )
            goto case "StretchImageSkin";
          if( glyphHandling == LayerRenderMethod.Glyph )
            goto case "StretchGlyphSkin";
          if( resourceSet.GetObject( resourceKey + ".Glyph" ) != null )
          {
            glyphBitmap = (Bitmap)( ( (Bitmap)resourceSet.GetObject( resourceKey + ".Glyph" ) ).Clone() );
          }
          margins = resourceSet.GetString( resourceKey + ".Margins" ).Split( new char[] { ',' } );
          skinMargins = new Margins( Convert.ToInt32( margins[0], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[1], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[2], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[3], CultureInfo.InvariantCulture ) );
          if( noClone )
          {
            backgroundBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
            skinMargins.Mirror();
          }
          // Only one Margins value is read and passed for this kind.
          tempSkin = new StretchImageStretchGlyphSkin( backgroundBitmap, skinMargins, glyphBitmap );
          break;
        case "StretchImageSkin":
          margins = resourceSet.GetString( resourceKey + ".Margins" ).Split( new char[] { ',' } );
          skinMargins = new Margins( Convert.ToInt32( margins[0], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[1], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[2], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[3], CultureInfo.InvariantCulture ) );
          if( noClone )
          {
            backgroundBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
            skinMargins.Mirror();
          }
          tempSkin = new StretchImageSkin( backgroundBitmap, skinMargins );
          break;
        case "TileImageGlyphSkin":
          // Background-only reuses the TileImageSkin case, and glyph-only shares the centered
          // GlyphSkin case.
          if( glyphHandling == LayerRenderMethod.Background )
            goto case "TileImageSkin";
          if( glyphHandling == LayerRenderMethod.Glyph )
            goto case "GlyphSkin";
          if( resourceSet.GetObject( resourceKey + ".Glyph" ) != null )
          {
            glyphBitmap = (Bitmap)( ( (Bitmap)resourceSet.GetObject( resourceKey + ".Glyph" ) ).Clone() );
          }
          margins = resourceSet.GetString( resourceKey + ".Margins" ).Split( new char[] { ',' } );
          skinMargins = new Margins( Convert.ToInt32( margins[0], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[1], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[2], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[3], CultureInfo.InvariantCulture ) );
          if( noClone )
          {
            backgroundBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
            skinMargins.Mirror();
          }
          // Both bitmaps come before the margins in this constructor, unlike the stretch
          // constructors.
          tempSkin = new TileImageGlyphSkin( backgroundBitmap, glyphBitmap, skinMargins );
          break;
        case "TileImageSkin":
          margins = resourceSet.GetString( resourceKey + ".Margins" ).Split( new char[] { ',' } );
          skinMargins = new Margins( Convert.ToInt32( margins[0], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[1], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[2], CultureInfo.InvariantCulture ),
                                      Convert.ToInt32( margins[3], CultureInfo.InvariantCulture ) );
          if( noClone )
          {
            backgroundBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
            skinMargins.Mirror();
          }
          tempSkin = new TileImageSkin( backgroundBitmap, skinMargins );
          break;
        case "TrueSizeImageSkin":
          // The alignment is stored as a boxed ContentAlignment object rather than a string, and a
          // missing entry makes this unboxing cast throw.
          ContentAlignment alignment = (ContentAlignment)resourceSet.GetObject( resourceKey + ".Alignment" );
          if( noClone )
          {
            backgroundBitmap.RotateFlip( RotateFlipType.RotateNoneFlipX );
            switch( alignment )
            {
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
              case ContentAlignment.TopLeft:
                alignment = ContentAlignment.TopRight;
                break;
              case ContentAlignment.TopRight:
                alignment = ContentAlignment.TopLeft;
                break;
              default:
                break;
            }
          }
          tempSkin = new TrueImageSkin( backgroundBitmap, alignment );
          break;
        case "GradientSkin":
          // Vertical is the fallback when the style entry is missing or names none of the four
          // listed styles.
          GradientStyle style = GradientStyle.Vertical;
          // The type variable is reused for the style name; the outer switch has already
          // dispatched, so overwriting it does not change which case runs.
          type = resourceSet.GetString( resourceKey + ".GradientStyle" );
          switch( type )
          {
            case "DiagonalDown":
              style = GradientStyle.DiagonalDown;
              break;
            case "DiagonalUp":
              style = GradientStyle.DiagonalUp;
              break;
            case "Horizontal":
              style = GradientStyle.Horizontal;
              break;
            case "Vertical":
              style = GradientStyle.Vertical;
              break;
          }
          // Both colors are stored as Color objects and passed in Color1, Color2 order.
          tempSkin = new GradientSkin( (Color)resourceSet.GetObject( resourceKey + ".Color1" ), (Color)resourceSet.GetObject( resourceKey + ".Color2" ), style );
          break;
        case "SolidSkin":
          Color borderColor = (Color)resourceSet.GetObject( resourceKey + ".BorderColor" );
          Color fillColor = (Color)resourceSet.GetObject( resourceKey + ".FillColor" );
          string borders = resourceSet.GetString( resourceKey + ".Borders" );
          // Enum.Parse is case-sensitive here. It accepts comma-separated names such as "Top,
          // Left" and combines them into one flags value, and an unknown name throws
          // ArgumentException.
          tempSkin = new SolidSkin( borderColor, fillColor, (Borders)Enum.Parse( typeof( Borders ), borders ) );
          break;
        case "None":
          // "None" gives a skin that paints nothing, as opposed to the null returned for an
          // unknown kind.
          tempSkin = new EmptySkin();
          break;
      }

      return tempSkin;
    }

    public static Skin BuildFromResource( ResourceSet resourceSet, string resourceKey )
    {
      // Defaults to GlyphAndBackground, so combined kinds are built with both layers.
      return ImageSkinBuilder.BuildFromResource( resourceSet, resourceKey, LayerRenderMethod.GlyphAndBackground );
    }

  }
}
