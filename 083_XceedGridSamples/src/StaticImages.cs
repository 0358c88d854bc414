using System.Drawing;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Place for all the static images used in this demo.
  /// </summary>
  public class StaticImages
  {
    // We can't define the two following images as constants,
    // because .NET constants must be integral, string or null.
    static public Image CenterButtonImage;
    /// <summary>
    /// Built from CenterButtonImage in the static constructor rather than loaded.
    /// </summary>
    static public Image FlippedCenterButtonImage;

    static public Image HeaderImage;
    static public Image WorldImage;
    static public Image FlippedSideButtonImage;
    static public Image StarImage;
    static public Image GridBackgroundImage;
    
    // Pictures used for the row expand/collapse button.
    static public Image ExpandImage;
    static public Image CollapseImage;

    /// <summary>
    /// Runs once, on first use of any field. A missing resource yields a null stream, the Bitmap
    /// constructor throws, and the type then fails to initialize.
    /// </summary>
    static StaticImages()
    {
      // Load the non-rotated center button image.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.CenterButton.png" ) )
      {
        // The outer copy does not depend on the stream, which is disposed when this block ends; a
        // bitmap read straight from a stream needs that stream kept open.
        CenterButtonImage = new Bitmap( new Bitmap( stream ) );
      }

      // Create the flipped center button image, by rotating the original.
      FlippedCenterButtonImage = new Bitmap( CenterButtonImage );
      // The copy is rotated so CenterButtonImage stays untouched; Rotate180FlipX amounts to a
      // vertical flip.
      FlippedCenterButtonImage.RotateFlip( RotateFlipType.Rotate180FlipX );

      // Load the star image.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.Star.gif" ) )
      {
        StarImage = new Bitmap( new Bitmap( stream ) );
      }

      // Load the non-rotated header image.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.Header.png" ) )
      {
        HeaderImage = new Bitmap( new Bitmap( stream ) );
      }

      // Load the world image.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.World.png" ) )
      {
        WorldImage = new Bitmap( new Bitmap( stream ) );
      }

      // Load the grid background image.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.GridBackground.jpg" ) )
      {
        GridBackgroundImage = new Bitmap( new Bitmap( stream ) );
      }

      // Load images used for the row expand/collapse button.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.Expand.png" ) )
      {
        ExpandImage = new Bitmap( new Bitmap( stream ) );
      }

      // Resource names must match the namespace-qualified manifest names exactly, including case.
      using( System.IO.Stream stream = typeof( StaticImages ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.Collapse.png" ) )
      {
        CollapseImage = new Bitmap( new Bitmap( stream ) );
      }
    }
  }
}
