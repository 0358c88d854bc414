/*
 * Lays out and draws one report image element. Layout runs in two phases: PrepareRender picks
 * which axis, if any, drives the aspect ratio, and GetMinMax turns the image's natural size and
 * that axis into size limits. GetMinMax also stores the fitted size in ImageSizeAfterAspectRatio
 * for the drawing step. Render and Export both call PrepareImageCoordinates to get a three-point
 * destination and a source rectangle from the laid-out bounds, alignment and wrap mode.
 * EvaluateExpressions writes per-instance overrides into the inherited PropertyTable, and each
 * overridable property reads them back before falling back to the Image element's own value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Xceed.Reporting.Paper.Render
{
  /// <summary>
  /// Renderer for an Image element. Every setter stores its value in this renderer's PropertyTable,
  /// so overrides apply to this renderer instance and leave the element itself unchanged.
  /// </summary>
  internal class ImageRenderer : ElementRenderer
  {
    #region Private Static Readonly Fields

    /// <summary>
    /// Each key is a distinct object compared only by reference, so a key can never collide with
    /// another renderer's entries in the shared PropertyTable mechanism. Each key's presence in the
    /// table marks that its property has been overridden.
    /// </summary>
    private static readonly object ImageObjectPropertyKey = new object();
    private static readonly object ImageWidthSizingPropertyKey = new object();
    private static readonly object ImageHeightSizingPropertyKey = new object();
    private static readonly object ImageWidthPropertyKey = new object();
    private static readonly object ImageHeightPropertyKey = new object();
    private static readonly object AlignmentPropertyKey = new object();
    private static readonly object PreserveAspectRatioPropertyKey = new object();
    private static readonly object PreserveAspectRatioOnHorizontalAxisPropertyKey = new object();
    private static readonly object PreserveAspectRatioOnVerticalAxisPropertyKey = new object();
    private static readonly object FilenamePropertyKey = new object();

    #endregion

    #region Protected data members

    /// <summary>
    /// Image size stored by the last GetMinMax call. It is either the size derived from a fixed
    /// aspect axis or the effective image size. PrepareImageCoordinates reads it when only an
    /// axis-specific aspect flag is set. Because SizeD is a struct, it reads as zero width and
    /// height until GetMinMax has run.
    /// </summary>
    protected SizeD ImageSizeAfterAspectRatio;

    #endregion Protected data members

    #region Constructors

    public ImageRenderer( Image image )
      : base( image )
    {
    }

    #endregion

    #region Lifecycle Methods

    /// <summary>
    /// Runs the base preparation first and only sets AspectAxis when that succeeds. A false result
    /// is passed through unchanged.
    /// </summary>
    public override bool PrepareRender( Environment environment )
    {
      bool retval = base.PrepareRender( environment );

      if( retval )
      {
        Axis aspectAxis;

        // When both axis flags are true, Horizontal wins. When only the general
        // PreserveAspectRatio flag is set, the axis stays None, so GetMinMax does not lock either
        // dimension.
        if( this.DoesPreserveAspectRatio() )
        {
          if( this.PreserveAspectRatioOnHorizontalAxis )
          {
            aspectAxis = Axis.Horizontal;
          }
          else if( this.PreserveAspectRatioOnVerticalAxis )
          {
            aspectAxis = Axis.Vertical;
          }
          else
          {
            aspectAxis = Axis.None;
          }
        }
        else
        {
          aspectAxis = Axis.None;
        }

        this.AreaInternal.AspectAxis = aspectAxis;
      }

      return retval;
    }

    /// <summary>
    /// Adds this image's contribution onto the min, default and max sizes the base computed. With
    /// an aspect axis and a fixed size on that axis, the other dimension is derived from the image
    /// ratio. Otherwise each dimension comes from the min, max and default area sizing settings
    /// applied to the effective image size.
    /// </summary>
    public override void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, object context )
    {
      base.GetMinMax( minmax, constraints, parentList, context );

      // The effective size is the explicit ImageWidth or ImageHeight if valid, else the pixel size
      // converted by DPI. A missing image gives 0 on both axes.
      System.Drawing.Image systemImage = this.SystemImage;
      SizeD effectiveImageSize;
      effectiveImageSize.Width = this.ComputeEffectiveImageWidth( systemImage );
      effectiveImageSize.Height = this.ComputeEffectiveImageHeight( systemImage );

      double aspectAxisRestrictedSize;
      ImageAreaSizing minWidth = this.MinImageAreaWidth;
      ImageAreaSizing maxWidth = this.MaxImageAreaWidth;
      ImageAreaSizing defWidth = this.DefaultImageAreaWidth;
      ImageAreaSizing minHeight = this.MinImageAreaHeight;
      ImageAreaSizing maxHeight = this.MaxImageAreaHeight;
      ImageAreaSizing defHeight = this.DefaultImageAreaHeight;

      ImageSizing widthSizing = this.ImageWidthSizing;
      ImageSizing heightSizing = this.ImageHeightSizing;

      // Override limits on the area take precedence over the parent constraints when deciding
      // whether the width is fixed.
      if( this.AreaInternal.AspectAxis == Axis.Horizontal )
      {
        if( this.AreaInternal.SizeLimitOverrides.IsWidthFixed() )
        {
          aspectAxisRestrictedSize = this.AreaInternal.SizeLimitOverrides.MaxSize.Width;
        }
        else if( constraints.IsWidthFixed() )
        {
          aspectAxisRestrictedSize = constraints.MaxSize.Width;
        }
        else
        {
          // -1 is the sentinel for "no fixed size on the aspect axis". It sends the code to the
          // unrestricted branch below.
          aspectAxisRestrictedSize = -1.0;
        }

        if( aspectAxisRestrictedSize >= 0 )
        {
          this.ImageSizeAfterAspectRatio.Width = aspectAxisRestrictedSize;
          // Worked example: an effective image of 400 x 200 with a fixed width of 100 gives 100 *
          // 200 / 400 = 50. That adds 50 to each of the min, default and max heights, and
          // ImageSizeAfterAspectRatio becomes 100 x 50.
          aspectAxisRestrictedSize = ( aspectAxisRestrictedSize * effectiveImageSize.Height ) / effectiveImageSize.Width;
          this.ImageSizeAfterAspectRatio.Height = aspectAxisRestrictedSize;

          minmax.MinSize.Height += aspectAxisRestrictedSize;
          minmax.DefaultSize.Height += aspectAxisRestrictedSize;
          minmax.MaxSize.Height += aspectAxisRestrictedSize;

          // The fixed axis still takes its own contribution from the area sizing rules. Only the
          // derived axis gets the same value for min, default and max.
          minmax.MinSize.Width += this.ConvertImageAreaSizingToNumericValue( minWidth, effectiveImageSize.Width );
          minmax.DefaultSize.Width += this.ConvertImageAreaSizingToNumericValue( defWidth, effectiveImageSize.Width );
          minmax.MaxSize.Width += this.ConvertImageAreaSizingToNumericValue( maxWidth, effectiveImageSize.Width );
        }
      }
      else if( this.AreaInternal.AspectAxis == Axis.Vertical )
      {
        if( this.AreaInternal.SizeLimitOverrides.IsHeightFixed() )
        {
          aspectAxisRestrictedSize = this.AreaInternal.SizeLimitOverrides.MaxSize.Height;
        }
        else if( constraints.IsHeightFixed() )
        {
          aspectAxisRestrictedSize = constraints.MaxSize.Height;
        }
        else
        {
          aspectAxisRestrictedSize = -1.0;
        }

        if( aspectAxisRestrictedSize >= 0 )
        {
          this.ImageSizeAfterAspectRatio.Height = aspectAxisRestrictedSize;
          // Mirror of the horizontal case. For example, a fixed height of 50 on a 400 x 200 image
          // gives a width of 50 * 400 / 200 = 100.
          aspectAxisRestrictedSize = ( aspectAxisRestrictedSize * effectiveImageSize.Width ) / effectiveImageSize.Height;
          this.ImageSizeAfterAspectRatio.Width = aspectAxisRestrictedSize;

          minmax.MinSize.Width += aspectAxisRestrictedSize;
          minmax.DefaultSize.Width += aspectAxisRestrictedSize;
          minmax.MaxSize.Width += aspectAxisRestrictedSize;

          minmax.MinSize.Height += this.ConvertImageAreaSizingToNumericValue( minHeight, effectiveImageSize.Height );
          minmax.DefaultSize.Height += this.ConvertImageAreaSizingToNumericValue( defHeight, effectiveImageSize.Height );
          minmax.MaxSize.Height += this.ConvertImageAreaSizingToNumericValue( maxHeight, effectiveImageSize.Height );
        }
      }
      else
      {
        aspectAxisRestrictedSize = -1.0;
      }

      // Reached when there is no aspect axis or the aspect axis is not fixed. Both dimensions then
      // use the area sizing rules. Ignore adds 0, Infinite adds positive infinity, and any other
      // value adds the effective size.
      if( aspectAxisRestrictedSize < 0 )
      {
        minmax.MinSize.Width += this.ConvertImageAreaSizingToNumericValue( minWidth, effectiveImageSize.Width );
        minmax.MinSize.Height += this.ConvertImageAreaSizingToNumericValue( minHeight, effectiveImageSize.Height );
        minmax.DefaultSize.Width += this.ConvertImageAreaSizingToNumericValue( defWidth, effectiveImageSize.Width );
        minmax.DefaultSize.Height += this.ConvertImageAreaSizingToNumericValue( defHeight, effectiveImageSize.Height );
        minmax.MaxSize.Width += this.ConvertImageAreaSizingToNumericValue( maxWidth, effectiveImageSize.Width );
        minmax.MaxSize.Height += this.ConvertImageAreaSizingToNumericValue( maxHeight, effectiveImageSize.Height );

        // Without a fixed aspect axis, the fitted size is just the natural effective size.
        this.ImageSizeAfterAspectRatio = effectiveImageSize;
      }
    }

    /// <summary>
    /// Draws the image into the laid-out bounds. The result is false in every path, including when
    /// there is no image to draw.
    /// </summary>
    public override bool Render( Environment environment )
    {
      base.Render( environment );

      System.Drawing.Image systemImage = this.SystemImage;
      if( systemImage == null )
        return false;
      // Bounds come from the layout results and are cast to single precision for the GDI+ calls.
      RectangleF bounds = (RectangleF)this.ResultsInternal.Bounds;
      Graphics graphics = environment.Graphics;
      ImageAttributes attributes = this.Attributes;

      // The WrapMode must be set on the ImageAttributes.
      WrapMode wrapMode = this.WrapMode;
      PointF[] destPoints = new PointF[ 3 ];
      RectangleF srcRect;
      this.PrepareImageCoordinates( destPoints, out srcRect, bounds, wrapMode, systemImage );

      // This mutates the ImageAttributes instance held by the Image element itself, so the wrap
      // mode remains set on that object after this call.
      attributes.SetWrapMode( wrapMode );

      // Interpolation and smoothing are forced to their defaults only for this draw. The saved
      // state is restored afterwards so the caller's Graphics settings are unchanged.
      System.Drawing.Drawing2D.GraphicsState savedGraphicsState = graphics.Save();
      graphics.InterpolationMode = InterpolationMode.Default;
      graphics.SmoothingMode = SmoothingMode.Default;
      // In this GDI+ overload, the three points receive the source's upper-left, upper-right and
      // lower-left corners. srcRect is read in pixel units.
      graphics.DrawImage( systemImage, destPoints, srcRect, GraphicsUnit.Pixel, attributes );

      //restore original settings
      graphics.Restore( savedGraphicsState );

      return false;
    }

    /// <summary>
    /// Computes the same placement as Render, but against the exporter's bounds, and hands the
    /// result to the exporter instead of drawing it. The exporter's Text is set to the element's
    /// name first.
    /// </summary>
    public override bool Export( Exporter exporter, Environment environment )
    {
      base.Export( exporter, environment );

      exporter.Text = this.Image.Name;

      string filename = this.Filename;

      System.Drawing.Image systemImage = this.SystemImage;
      ImageAttributes attributes = this.Attributes;

      // The WrapMode must be set on the ImageAttributes.
      WrapMode wrapMode = this.WrapMode;
      PointF[] destPoints = new PointF[ 3 ];
      RectangleF srcRect;
      this.PrepareImageCoordinates( destPoints, out srcRect, (RectangleF)exporter.Bounds, wrapMode, systemImage );

      attributes.SetWrapMode( wrapMode );

      // The destination rectangle is built from the first point and from the X of the second point
      // combined with the Y of the third point, taken from the three-point placement.
      RectangleD destRect = new RectangleD( destPoints[ 0 ], new PointF( destPoints[ 1 ].X, destPoints[ 2 ].Y ) );
      RectangleD imageRect;
      imageRect = new RectangleD( srcRect );
      // The exporter gets the filename (an override or the element's value), the image, the
      // mutated attributes, the wrap mode and both rectangles.
      exporter.ExportImage( filename, systemImage, attributes, wrapMode, destRect, imageRect );

      return false;
    }

    /// <summary>
    /// Returns the width the layout uses for the image. An explicit ImageWidth is used when valid.
    /// Otherwise the pixel width is scaled by DPI, or used raw when IgnoreWidthPPI is set.
    /// </summary>
    protected double ComputeEffectiveImageWidth( System.Drawing.Image systemImage )
    {
      double effectiveImageWidth;

      if( Limits.IsSizeInvalid( this.ImageWidth ) )
      {
        if( systemImage == null )
          effectiveImageWidth = 0;
        else if( !this.IgnoreWidthPPI )
        {
          double horizontalResolution = systemImage.HorizontalResolution;
          // Pixels divided by dots per inch, times 100, gives hundredths of an inch. For example,
          // 300 px at 150 DPI gives 200. The result is rounded to 5 decimals to drop
          // floating-point noise.
          effectiveImageWidth = systemImage.Size.Width * 100.0 / horizontalResolution;
          effectiveImageWidth = Math.Round( effectiveImageWidth, 5 );
        }
        else
        {
          // With PPI ignored, one pixel counts as one layout unit.
          effectiveImageWidth = systemImage.Size.Width;
        }
      }
      else
      {
        effectiveImageWidth = this.ImageWidth;
      }

      return effectiveImageWidth;
    }

    /// <summary>
    /// Height counterpart of ComputeEffectiveImageWidth. It uses ImageHeight, VerticalResolution
    /// and IgnoreHeightPPI in the same way. For example, 240 px at 96 DPI gives 250.
    /// </summary>
    protected double ComputeEffectiveImageHeight( System.Drawing.Image systemImage )
    {
      double effectiveImageHeight;

      if( Limits.IsSizeInvalid( this.ImageHeight ) )
      {
        if( systemImage == null )
          effectiveImageHeight = 0;
        else if( !this.IgnoreHeightPPI )
        {
          double verticalResolution = systemImage.VerticalResolution;
          effectiveImageHeight = systemImage.Size.Height * 100.0 / verticalResolution;
          effectiveImageHeight = Math.Round( effectiveImageHeight, 5 );
        }
        else
        {
          effectiveImageHeight = systemImage.Size.Height;
        }
      }
      else
      {
        effectiveImageHeight = this.ImageHeight;
      }

      return effectiveImageHeight;
    }

    /// <summary>
    /// Fills destPoints with the three GDI+ corner points and srcRect with the source region for a
    /// draw into bounds. It first settles the drawn image size (from aspect-ratio fitting or the
    /// effective size). It then applies the offset, which under Clamp moves the bounds and under a
    /// tiling wrap mode shifts the source rectangle. Finally it shrinks the bounds to the image and
    /// places the corners by Alignment. srcRect stays Empty unless one of the wrap-mode branches
    /// sets it.
    /// </summary>
    protected void PrepareImageCoordinates( PointF[] destPoints, out RectangleF srcRect, RectangleF bounds, WrapMode wrapMode, System.Drawing.Image image )
    {
      srcRect = RectangleF.Empty;
      PointF offset;

      ContentAlignment contentAlignment = this.Alignment;
      float widthToPosition, centerX, heightToPosition, centerY;
      ImageSizing imageWidthSizing = this.ImageWidthSizing;
      ImageSizing imageHeightSizing = this.ImageHeightSizing;
      float imageWidth;
      float imageHeight;
      double imageWidthTemp = this.ComputeEffectiveImageWidth( image );
      double imageHeightTemp = this.ComputeEffectiveImageHeight( image );
      bool doesPreserveAspectRatio = this.DoesPreserveAspectRatio();
      ContentAlignment autoOffset;
      bool preserveAspectRatio;

      // Aspect handling applies when any of the three aspect flags is set. Without one, the
      // effective size is used as is.
      if( doesPreserveAspectRatio )
      {
        preserveAspectRatio = this.PreserveAspectRatio;
        imageWidth = 0;
        imageHeight = 0;

        // With only an axis flag set, each axis with a sizing that compares at or below Flexible
        // takes its size from GetMinMax. Any other axis fills the bounds. The exception is when
        // the locked axis's fitted size exceeds the bounds on the other dimension; then full
        // aspect fitting below is forced.
        if( !preserveAspectRatio )
        {
          if( imageWidthSizing <= ImageSizing.Flexible )
            imageWidth = (float)this.ImageSizeAfterAspectRatio.Width;
          else if( this.PreserveAspectRatioOnVerticalAxis )
          {
            // Example: a vertical aspect lock gave a width of 120, but the bounds are only 100
            // wide. The stored size cannot fit, so full fitting takes over.
            if( bounds.Width < ImageSizeAfterAspectRatio.Width )
              preserveAspectRatio = true;
            else
              imageWidth = (float)this.ImageSizeAfterAspectRatio.Width;
          }
          else
            imageWidth = bounds.Width;

          if( imageHeightSizing <= ImageSizing.Flexible )
            imageHeight = (float)this.ImageSizeAfterAspectRatio.Height;
          else if( this.PreserveAspectRatioOnHorizontalAxis )
          {
            if( bounds.Height < this.ImageSizeAfterAspectRatio.Height )
              preserveAspectRatio = true;
            else
              imageHeight = (float)this.ImageSizeAfterAspectRatio.Height;
          }
          else
            imageHeight = bounds.Height;
        }

        // Full fitting scales the image to lie within a limiting box. On axes sized above Flexible
        // the box is the bounds; on other axes it is the effective image size.
        if( preserveAspectRatio )
        {
          double imageProportion, limitedImageWidth, scaledSize, imageWidthSlack, imageHeightSlack;

          if( imageWidthSizing > ImageSizing.Flexible )
          {
            limitedImageWidth = bounds.Width;
          }
          else
          {
            limitedImageWidth = imageWidthTemp;
          }

          double limitedImageHeight;

          if( imageHeightSizing > ImageSizing.Flexible )
          {
            limitedImageHeight = bounds.Height;
          }
          else
          {
            limitedImageHeight = imageHeightTemp;
          }

          // Each dimension is computed from the other through the image ratio, and the slack
          // records how much room is left on that axis. A negative slack means an overflow.
          imageProportion = imageWidthTemp / imageHeightTemp;
          scaledSize = limitedImageHeight * imageProportion;
          imageWidth = (float)scaledSize;
          imageWidthSlack = limitedImageWidth - scaledSize;
          imageProportion = imageHeightTemp / imageWidthTemp;
          scaledSize = limitedImageWidth * imageProportion;
          imageHeight = (float)scaledSize;
          imageHeightSlack = limitedImageHeight - scaledSize;

          // The branch picks the scaling that fits. Example: a 200 x 100 image in a 300 x 120 box
          // gives a width slack of 300 - 240 = 60 and a height slack of 120 - 150 = -30. Neither
          // fits-first test passes, and 60 > -30, so the height is 120 and the width is 240. With
          // a 300 x 200 box, the height slack is 50, so the width is 300 and the height is 150.
          if( ( imageWidthSlack < imageHeightSlack ) && ( imageWidthSlack >= 0d ) )
          {
            imageHeight = (float)limitedImageHeight;
          }
          else if( imageHeightSlack >= 0d )
          {
            imageWidth = (float)limitedImageWidth;
          }
          else if( imageWidthSlack > imageHeightSlack )
          {
            imageHeight = (float)limitedImageHeight;
          }
          else
          {
            imageWidth = (float)limitedImageWidth;
          }
        }
      }
      else
      {
        imageWidth = (float)imageWidthTemp;
        imageHeight = (float)imageHeightTemp;
      }

      // AutoOffset places the image inside its bounds when no explicit Offset is set. Without
      // aspect handling, two flexible axes always start at the top-left corner.
      autoOffset = this.AutoOffset;
      if( !doesPreserveAspectRatio )
      {
        if( ( imageWidthSizing == ImageSizing.Flexible ) && ( imageHeightSizing == ImageSizing.Flexible ) )
        {
          autoOffset = ContentAlignment.TopLeft;
        }
        else
        {
          // With one axis Flexible, the case rule is this: a Flexible width swaps the horizontal
          // part for Left, and a Flexible height swaps the vertical part for Top. For example,
          // BottomRight becomes BottomLeft when only the width is Flexible, and TopRight when only
          // the height is Flexible. With aspect handling, the AutoOffset value is left as it is.
          switch( autoOffset )
          {
            case ContentAlignment.BottomCenter:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.BottomLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopCenter;
                else
                  break;

                break;
              }
            case ContentAlignment.BottomLeft:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.BottomLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopLeft;
                else
                  break;

                break;
              }
            case ContentAlignment.BottomRight:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.BottomLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopRight;
                else
                  break;

                break;
              }
            case ContentAlignment.MiddleCenter:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.MiddleLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopCenter;
                else
                  break;

                break;
              }
            case ContentAlignment.MiddleLeft:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.MiddleLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopLeft;
                else
                  break;

                break;
              }
            case ContentAlignment.MiddleRight:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.MiddleLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopRight;
                else
                  break;

                break;
              }
            case ContentAlignment.TopCenter:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopCenter;
                else
                  break;

                break;
              }
            case ContentAlignment.TopLeft:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopLeft;
                else
                  break;

                break;
              }
            case ContentAlignment.TopRight:
              {
                if( imageWidthSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopLeft;

                if( imageHeightSizing == ImageSizing.Flexible )
                  autoOffset = ContentAlignment.TopRight;

                break;
              }
          }
        }
      }

      // Under Clamp, the image is drawn once. A non-empty Offset moves the bounds by that exact
      // amount; otherwise the offset is derived from autoOffset. TopLeft leaves the offset at
      // zero.
      if( wrapMode == WrapMode.Clamp )
      {
        offset = this.Offset;

        if( offset.Equals( PointF.Empty ) )
        {
          switch( autoOffset )
          {
            case ContentAlignment.TopLeft:
              break;

            case ContentAlignment.TopCenter:
              centerX = bounds.Width / 2.0f;
              widthToPosition = imageWidth / 2.0f;
              offset = new PointF( centerX - widthToPosition, 0 );
              break;

            case ContentAlignment.TopRight:
              offset = new PointF( bounds.Width - imageWidth, 0 );
              break;

            case ContentAlignment.MiddleLeft:
              centerY = bounds.Height / 2.0f;
              heightToPosition = imageHeight / 2.0f;
              offset = new PointF( 0, centerY - heightToPosition );
              break;

            // Centering example: bounds of 200 x 100 and an image of 80 x 40 give an offset of
            // (100 - 40, 50 - 20) = (60, 30).
            case ContentAlignment.MiddleCenter:
              centerX = bounds.Width / 2.0f;
              widthToPosition = imageWidth / 2.0f;
              centerY = bounds.Height / 2.0f;
              heightToPosition = imageHeight / 2.0f;
              offset = new PointF( centerX - widthToPosition, centerY - heightToPosition );
              break;

            case ContentAlignment.MiddleRight:
              centerY = bounds.Height / 2.0f;
              heightToPosition = imageHeight / 2.0f;
              offset = new PointF( bounds.Width - imageWidth, centerY - heightToPosition );
              break;


            case ContentAlignment.BottomCenter:
              centerX = bounds.Width / 2.0f;
              widthToPosition = imageWidth / 2.0f;
              offset = new PointF( centerX - widthToPosition, bounds.Height - imageHeight );
              break;

            case ContentAlignment.BottomLeft:
              offset = new PointF( 0, bounds.Height - imageHeight );
              break;

            case ContentAlignment.BottomRight:
              offset = new PointF( bounds.Width - imageWidth, bounds.Height - imageHeight );
              break;
          }
        }

        // The offset is measured from the original bounds size, before the bounds are shrunk to
        // the image below.
        bounds.Location = new PointF( bounds.X + offset.X, bounds.Y + offset.Y );
        // Clamp always samples the whole image, in pixels.
        srcRect = new RectangleF( PointF.Empty, new SizeF( image.Width, image.Height ) );
      }

      // With aspect handling, both axes shrink to the fitted size. Otherwise only Flexible axes
      // shrink, and the other axes keep the full bounds, so the image stretches to fill them.
      if( doesPreserveAspectRatio )
      {
        bounds.Width = imageWidth;
        bounds.Height = imageHeight;
      }
      else
      {
        if( imageWidthSizing == ImageSizing.Flexible )
        {
          bounds.Width = imageWidth;
        }
        if( imageHeightSizing == ImageSizing.Flexible )
        {
          bounds.Height = imageHeight;
        }
      }

      // Alignment picks the corner mapping. Center and Middle values center the image's extent
      // within the bounds on that axis. Left, Right, Top and Bottom values use the bounds edges.
      // Alignment values that are not listed leave destPoints unset.
      switch( contentAlignment )
      {
        case ContentAlignment.BottomCenter:
          centerX = bounds.Width / 2.0f;
          widthToPosition = imageWidth / 2.0f;
          destPoints[ 0 ] = new PointF( bounds.Left + ( centerX - widthToPosition ), bounds.Bottom );
          destPoints[ 1 ] = new PointF( bounds.Left + ( centerX + widthToPosition ), bounds.Bottom );
          destPoints[ 2 ] = new PointF( bounds.Left + ( centerX - widthToPosition ), bounds.Top );
          break;

        case ContentAlignment.BottomLeft:
          // The source's upper-left corner goes to the bottom-left of the bounds and its
          // lower-left corner to the top, so the source's top row is drawn along the bounds'
          // bottom edge.
          destPoints[ 0 ] = new PointF( bounds.Left, bounds.Bottom );
          destPoints[ 1 ] = new PointF( bounds.Right, bounds.Bottom );
          destPoints[ 2 ] = new PointF( bounds.Left, bounds.Top );
          break;

        case ContentAlignment.BottomRight:
          // Here the upper-left corner maps to the bottom-right and the upper-right corner to the
          // left edge. The source is therefore mirrored on both axes compared with TopLeft.
          destPoints[ 0 ] = new PointF( bounds.Right, bounds.Bottom );
          destPoints[ 1 ] = new PointF( bounds.Left, bounds.Bottom );
          destPoints[ 2 ] = new PointF( bounds.Right, bounds.Top );
          break;

        // Example: bounds at (10, 20) sized 200 x 100 with an 80 x 40 image. The corners become
        // (80, 50), (160, 50) and (80, 90).
        case ContentAlignment.MiddleCenter:
          centerX = bounds.Width / 2.0f;
          widthToPosition = imageWidth / 2.0f;
          centerY = bounds.Height / 2.0f;
          heightToPosition = imageHeight / 2.0f;
          destPoints[ 0 ] = new PointF( bounds.Left + ( centerX - widthToPosition ), bounds.Top + ( centerY - heightToPosition ) );
          destPoints[ 1 ] = new PointF( bounds.Left + ( centerX + widthToPosition ), bounds.Top + ( centerY - heightToPosition ) );
          destPoints[ 2 ] = new PointF( bounds.Left + ( centerX - widthToPosition ), bounds.Top + ( centerY + heightToPosition ) );
          break;

        case ContentAlignment.MiddleLeft:
          centerY = bounds.Height / 2.0f;
          heightToPosition = imageHeight / 2.0f;
          destPoints[ 0 ] = new PointF( bounds.Left, bounds.Top + ( centerY - heightToPosition ) );
          destPoints[ 1 ] = new PointF( bounds.Right, bounds.Top + ( centerY - heightToPosition ) );
          destPoints[ 2 ] = new PointF( bounds.Left, bounds.Top + ( centerY + heightToPosition ) );
          break;

        case ContentAlignment.MiddleRight:
          centerY = bounds.Height / 2.0f;
          heightToPosition = imageHeight / 2.0f;
          destPoints[ 0 ] = new PointF( bounds.Right, bounds.Top + ( centerY - heightToPosition ) );
          destPoints[ 1 ] = new PointF( bounds.Left, bounds.Top + ( centerY - heightToPosition ) );
          destPoints[ 2 ] = new PointF( bounds.Right, bounds.Top + ( centerY + heightToPosition ) );
          break;

        case ContentAlignment.TopCenter:
          centerX = bounds.Width / 2.0f;
          widthToPosition = imageWidth / 2.0f;
          destPoints[ 0 ] = new PointF( bounds.Left + ( centerX - widthToPosition ), bounds.Top );
          destPoints[ 1 ] = new PointF( bounds.Left + ( centerX + widthToPosition ), bounds.Top );
          destPoints[ 2 ] = new PointF( bounds.Left + ( centerX - widthToPosition ), bounds.Bottom );
          break;

        case ContentAlignment.TopLeft:
          destPoints[ 0 ] = new PointF( bounds.Left, bounds.Top );
          destPoints[ 1 ] = new PointF( bounds.Right, bounds.Top );
          destPoints[ 2 ] = new PointF( bounds.Left, bounds.Bottom );
          break;

        case ContentAlignment.TopRight:
          destPoints[ 0 ] = new PointF( bounds.Right, bounds.Top );
          destPoints[ 1 ] = new PointF( bounds.Left, bounds.Top );
          destPoints[ 2 ] = new PointF( bounds.Right, bounds.Bottom );
          break;
      }

      // Offset is re-read because the Clamp branch may have replaced the local copy with a
      // computed value.
      offset = this.Offset;

      // Under a tiling wrap mode, the offset shifts where sampling starts in the repeated image,
      // and the source rectangle takes the bounds size.
      if( wrapMode != WrapMode.Clamp )
      {
        if( offset.Equals( PointF.Empty ) )
        {
          switch( autoOffset )
          {
            case ContentAlignment.TopLeft:
              break;

            case ContentAlignment.TopCenter:
              // Centering a tile row: with a bounds width of 250 and an image width of 100, 250 %
              // 100 = 50, so the start is 25 - 100 = -75. Partial tiles of 25 then appear at each
              // side.
              offset.X = ( bounds.Width % imageWidth ) / 2.0f - imageWidth;
              break;

            case ContentAlignment.TopRight:
              // Right alignment: with a bounds width of 250 and an image width of 100, the start
              // is 100 - 50 = 50. The tiles therefore end exactly at the right edge.
              offset.X = imageWidth - bounds.Width % imageWidth;
              break;

            case ContentAlignment.MiddleLeft:
              offset.Y = ( bounds.Height % imageHeight ) / 2.0f - imageHeight;
              break;

            case ContentAlignment.MiddleCenter:
              offset.X = ( bounds.Width % imageWidth ) / 2.0f - imageWidth;
              offset.Y = ( bounds.Height % imageHeight ) / 2.0f - imageHeight;
              break;

            case ContentAlignment.MiddleRight:
              offset.X = imageWidth - bounds.Width % imageWidth;
              offset.Y = ( bounds.Height % imageHeight ) / 2.0f - imageHeight;
              break;

            case ContentAlignment.BottomCenter:
              offset.X = ( bounds.Width % imageWidth ) / 2.0f - imageWidth;
              offset.Y = imageHeight - bounds.Height % imageHeight;
              break;

            case ContentAlignment.BottomLeft:
              offset.Y = imageHeight - bounds.Height % imageHeight;
              break;

            case ContentAlignment.BottomRight:
              offset.X = imageWidth - bounds.Width % imageWidth;
              offset.Y = imageHeight - bounds.Height % imageHeight;
              break;
          }
        }

        srcRect = new RectangleF( offset, bounds.Size );
      }
    }

    /// <summary>
    /// True if any of the three aspect flags is set. Each flag reads its override first, then the
    /// element's value.
    /// </summary>
    public bool DoesPreserveAspectRatio()
    {
      return ( this.PreserveAspectRatio || this.PreserveAspectRatioOnHorizontalAxis || this.PreserveAspectRatioOnVerticalAxis );
    }

    /// <summary>
    /// Converts an area sizing rule into a size for GetMinMax. Ignore gives 0, Infinite gives
    /// positive infinity, and every other value gives the given image size.
    /// </summary>
    protected double ConvertImageAreaSizingToNumericValue( ImageAreaSizing imageAreaSizing, double imageSize )
    {
      double areaSizingSizeValue;

      if( imageAreaSizing == ImageAreaSizing.Ignore )
      {
        areaSizingSizeValue = 0;
      }
      else if( imageAreaSizing == ImageAreaSizing.Infinite )
      {
        areaSizingSizeValue = double.PositiveInfinity;
      }
      else
      {
        areaSizingSizeValue = imageSize;
      }

      return areaSizingSizeValue;
    }

    /// <summary>
    /// Evaluates each bound expression scheduled for currentTime and stores the result as an
    /// override. An expression scheduled as Inherit uses the element's matching schedule.
    /// Expressions are evaluated in order, so Sizing overwrites both axis sizings set just before
    /// it, and ImageSize overwrites ImageWidth and ImageHeight.
    /// </summary>
    public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
    {
      // The element is read before base evaluation. The Image getter casts ElementInternal, so it
      // throws if the element is not an Image.
      Image image = this.Image;

      base.EvaluateExpressions( currentTime, environment );

      ExpressionSchedule expressionSchedule;

      ImageExpression imageExpression = image.ImageExpression;
      if( imageExpression != null )
      {
        expressionSchedule = imageExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          // The evaluated image replaces the SystemImage used by layout and drawing for this
          // renderer only.
          System.Drawing.Image value = imageExpression.EvaluateImage( this, environment );
          this.SystemImage = value;
        }
      }

      ImageSizingExpression imageSizingExpression = image.ImageWidthSizingExpression;
      if( imageSizingExpression != null )
      {
        expressionSchedule = imageSizingExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageWidthSizingExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          ImageSizing val = imageSizingExpression.EvaluateImageSizing( this, environment );
          this.ImageWidthSizing = val;
        }
      }

      imageSizingExpression = image.ImageHeightSizingExpression;
      if( imageSizingExpression != null )
      {
        expressionSchedule = imageSizingExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageHeightSizingExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          ImageSizing val = imageSizingExpression.EvaluateImageSizing( this, environment );
          this.ImageHeightSizing = val;
        }
      }

      // This runs after both axis sizings, so when it is due it replaces their values.
      imageSizingExpression = image.ImageSizingExpression;
      if( imageSizingExpression != null )
      {
        expressionSchedule = imageSizingExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageSizingExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          ImageSizing val = imageSizingExpression.EvaluateImageSizing( this, environment );
          this.Sizing = val;
        }
      }

      DoubleExpression doubleExpression = image.ImageWidthExpression;
      if( doubleExpression != null )
      {
        expressionSchedule = doubleExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageWidthExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          double val = doubleExpression.EvaluateDouble( this, environment );
          this.ImageWidth = val;
        }
      }

      doubleExpression = image.ImageHeightExpression;
      if( doubleExpression != null )
      {
        expressionSchedule = doubleExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageHeightExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          double val = doubleExpression.EvaluateDouble( this, environment );
          this.ImageHeight = val;
        }
      }

      // This runs after the width and height expressions, and its setter writes both of those
      // properties.
      SizeDExpression sizeDExpression = image.ImageSizeExpression;
      if( sizeDExpression != null )
      {
        expressionSchedule = sizeDExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.ImageSizeExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          SizeD val = sizeDExpression.EvaluateSizeD( this, environment );
          this.ImageSize = val;
        }
      }

      ContentAlignmentExpression contentAlignmentExpression = image.AlignmentExpression;
      if( contentAlignmentExpression != null )
      {
        expressionSchedule = contentAlignmentExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.AlignmentExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          ContentAlignment val = contentAlignmentExpression.EvaluateContentAlignment( this, environment );
          this.Alignment = val;
        }
      }

      BooleanExpression booleanExpression = image.PreserveAspectRatioExpression;
      if( booleanExpression != null )
      {
        expressionSchedule = booleanExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.PreserveAspectRatioExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          bool val = booleanExpression.EvaluateBoolean( this, environment );
          this.PreserveAspectRatio = val;
        }
      }

      booleanExpression = image.PreserveAspectRatioOnHorizontalAxisExpression;
      if( booleanExpression != null )
      {
        expressionSchedule = booleanExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.PreserveAspectRatioOnHorizontalAxisExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          bool val = booleanExpression.EvaluateBoolean( this, environment );
          this.PreserveAspectRatioOnHorizontalAxis = val;
        }
      }

      booleanExpression = image.PreserveAspectRatioOnVerticalAxisExpression;
      if( booleanExpression != null )
      {
        expressionSchedule = booleanExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.PreserveAspectRatioOnVerticalAxisExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          bool val = booleanExpression.EvaluateBoolean( this, environment );
          this.PreserveAspectRatioOnVerticalAxis = val;
        }
      }

      // The filename override is what Export passes to the exporter.
      StringExpression stringExpression = image.FilenameExpression;
      if( stringExpression != null )
      {
        expressionSchedule = stringExpression.EvaluationSchedule;
        if( expressionSchedule == ExpressionSchedule.Inherit )
          expressionSchedule = image.FilenameExpressionSchedule;

        if( expressionSchedule == currentTime )
        {
          string val = stringExpression.EvaluateString( this, environment );
          this.Filename = val;
        }
      }
    }
    #endregion

    #region Public Properties

    /// <summary>
    /// The getter returns the override if one was stored, even a null one, and only otherwise the
    /// element's image. The attribute links the property to its expression and schedule names.
    /// </summary>
    [BindToElementExpression( "ImageExpression", "ImageExpressionSchedule" )]
    public System.Drawing.Image SystemImage
    {
      get
      {
        if( this.PropertyTable.Contains( ImageObjectPropertyKey ) )
          return ( System.Drawing.Image )this.PropertyTable[ ImageObjectPropertyKey ];
        else
          return this.Image.SystemImage;
      }
      set
      {
        this.PropertyTable[ ImageObjectPropertyKey ] = value;
      }
    }

    /// <summary>
    /// The area sizing limits below are pass-throughs with no per-renderer override.
    /// EvaluateExpressions cannot change them.
    /// </summary>
    public ImageAreaSizing MinImageAreaWidth
    {
      get
      {
        return this.Image.MinImageAreaWidth;
      }
    }

    public ImageAreaSizing MaxImageAreaWidth
    {
      get
      {
        return this.Image.MaxImageAreaWidth;
      }
    }

    public ImageAreaSizing DefaultImageAreaWidth
    {
      get
      {
        return this.Image.DefaultImageAreaWidth;
      }
    }

    public ImageAreaSizing MinImageAreaHeight
    {
      get
      {
        return this.Image.MinImageAreaHeight;
      }
    }

    public ImageAreaSizing MaxImageAreaHeight
    {
      get
      {
        return this.Image.MaxImageAreaHeight;
      }
    }

    public ImageAreaSizing DefaultImageAreaHeight
    {
      get
      {
        return this.Image.DefaultImageAreaHeight;
      }
    }

    /// <summary>
    /// The override pattern: a stored value wins over the element's value. The value is boxed in
    /// the table and unboxed on read.
    /// </summary>
    [BindToElementExpression( "ImageWidthSizingExpression", "ImageWidthSizingExpressionSchedule" )]
    public ImageSizing ImageWidthSizing
    {
      get
      {
        if( this.PropertyTable.Contains( ImageWidthSizingPropertyKey ) )
          return ( ImageSizing )this.PropertyTable[ ImageWidthSizingPropertyKey ];
        else
          return this.Image.ImageWidthSizing;
      }
      set
      {
        this.PropertyTable[ ImageWidthSizingPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "ImageHeightSizingExpression", "ImageHeightSizingExpressionSchedule" )]
    public ImageSizing ImageHeightSizing
    {
      get
      {
        if( this.PropertyTable.Contains( ImageHeightSizingPropertyKey ) )
          return ( ImageSizing )this.PropertyTable[ ImageHeightSizingPropertyKey ];
        else
          return this.Image.ImageHeightSizing;
      }
      set
      {
        this.PropertyTable[ ImageHeightSizingPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "ImageWidthExpression", "ImageWidthExpressionSchedule" )]
    public double ImageWidth
    {
      get
      {
        if( this.PropertyTable.Contains( ImageWidthPropertyKey ) )
          return ( double )this.PropertyTable[ ImageWidthPropertyKey ];
        else
          return this.Image.ImageWidth;
      }
      set
      {
        this.PropertyTable[ ImageWidthPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "ImageHeightExpression", "ImageHeightExpressionSchedule" )]
    public double ImageHeight
    {
      get
      {
        if( this.PropertyTable.Contains( ImageHeightPropertyKey ) )
          return ( double )this.PropertyTable[ ImageHeightPropertyKey ];
        else
          return this.Image.ImageHeight;
      }
      set
      {
        this.PropertyTable[ ImageHeightPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Write-only property that splits a size into the ImageWidth and ImageHeight overrides.
    /// </summary>
    [BindToElementExpression( "ImageSizeExpression", "ImageSizeExpressionSchedule" )]
    public SizeD ImageSize
    {
      set
      {
        this.ImageWidth = value.Width;
        this.ImageHeight = value.Height;
      }
    }

    /// <summary>
    /// Write-only property that sets both axis sizings to the same value.
    /// </summary>
    [BindToElementExpression( "ImageSizingExpression", "ImageSizingExpressionSchedule" )]
    public ImageSizing Sizing
    {
      set
      {
        this.ImageWidthSizing = value;
        this.ImageHeightSizing = value;
      }
    }

    /// <summary>
    /// Returns the element's own ImageAttributes object. Render and Export change its wrap mode in
    /// place.
    /// </summary>
    public ImageAttributes Attributes
    {
      get
      {
        return this.Image.Attributes;
      }
    }

    public WrapMode WrapMode
    {
      get
      {
        return this.Image.WrapMode;
      }
    }

    /// <summary>
    /// Default placement used by PrepareImageCoordinates when Offset is (0, 0). Non-empty offsets
    /// bypass it.
    /// </summary>
    public ContentAlignment AutoOffset
    {
      get
      {
        return this.Image.AutoOffset;
      }
    }

    public PointF Offset
    {
      get
      {
        return this.Image.Offset;
      }
    }

    [BindToElementExpression( "AlignmentExpression", "AlignmentExpressionSchedule" )]
    public ContentAlignment Alignment
    {
      get
      {
        if( this.PropertyTable.Contains( AlignmentPropertyKey ) )
          return ( ContentAlignment )this.PropertyTable[ AlignmentPropertyKey ];
        else
          return this.Image.Alignment;
      }
      set
      {
        this.PropertyTable[ AlignmentPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "PreserveAspectRatioExpression", "PreserveAspectRatioExpressionSchedule" )]
    public bool PreserveAspectRatio
    {
      get
      {
        if( this.PropertyTable.Contains( PreserveAspectRatioPropertyKey ) )
          return ( bool )this.PropertyTable[ PreserveAspectRatioPropertyKey ];
        else
          return this.Image.PreserveAspectRatio;
      }
      set
      {
        this.PropertyTable[ PreserveAspectRatioPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "PreserveAspectRatioOnHorizontalAxisExpression", "PreserveAspectRatioOnHorizontalAxisExpressionSchedule" )]
    public bool PreserveAspectRatioOnHorizontalAxis
    {
      get
      {
        if( this.PropertyTable.Contains( PreserveAspectRatioOnHorizontalAxisPropertyKey ) )
          return ( bool )this.PropertyTable[ PreserveAspectRatioOnHorizontalAxisPropertyKey ];
        else
          return this.Image.PreserveAspectRatioOnHorizontalAxis;
      }
      set
      {
        this.PropertyTable[ PreserveAspectRatioOnHorizontalAxisPropertyKey ] = value;
      }
    }

    [BindToElementExpression( "PreserveAspectRatioOnVerticalAxisExpression", "PreserveAspectRatioOnVerticalAxisExpressionSchedule" )]
    public bool PreserveAspectRatioOnVerticalAxis
    {
      get
      {
        if( this.PropertyTable.Contains( PreserveAspectRatioOnVerticalAxisPropertyKey ) )
          return ( bool )this.PropertyTable[ PreserveAspectRatioOnVerticalAxisPropertyKey ];
        else
          return this.Image.PreserveAspectRatioOnVerticalAxis;
      }
      set
      {
        this.PropertyTable[ PreserveAspectRatioOnVerticalAxisPropertyKey ] = value;
      }
    }

    /// <summary>
    /// When true, ComputeEffectiveImageWidth uses raw pixel counts instead of DPI-scaled sizes.
    /// </summary>
    public bool IgnoreWidthPPI
    {
      get
      {
        return this.Image.IgnoreWidthPPI;
      }
    }

    public bool IgnoreHeightPPI
    {
      get
      {
        return this.Image.IgnoreHeightPPI;
      }
    }

    /// <summary>
    /// Overridable like the properties above.
    /// </summary>
    [BindToElementExpression( "FilenameExpression", "FilenameExpressionSchedule" )]
    public string Filename
    {
      get
      {
        if( this.PropertyTable.Contains( FilenamePropertyKey ) )
          return ( string )this.PropertyTable[ FilenamePropertyKey ];
        else
          return this.Image.Filename;
      }
      set
      {
        this.PropertyTable[ FilenamePropertyKey ] = value;
      }
    }

    #endregion

    #region Public Properties

    /// <summary>
    /// The element passed to the constructor, cast back to Image on each read.
    /// </summary>
    public Image Image
    {
      get
      {
        return ( Image )this.ElementInternal;
      }
    }

    #endregion
  }
}
