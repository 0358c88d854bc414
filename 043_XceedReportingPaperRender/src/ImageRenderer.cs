/*
 * Computes the size and placement of a report image element and draws or exports it. Each bindable
 * setting reads a per-renderer override from PropertyTable and falls back to the element's own
 * value; EvaluateExpressions writes those overrides when an expression's schedule matches the
 * current time. PrepareRender records which axis, if any, drives the aspect ratio. GetMinMax then
 * adds the image's min, default and max size to the layout totals and caches the aspect-corrected
 * size in ImageSizeAfterAspectRatio. Render and Export both call PrepareImageCoordinates, which
 * reads that cached size and the laid-out bounds to build the three destination points and the
 * source rectangle.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using Xceed.Reporting.Paper.LayoutManager;

namespace Xceed.Reporting.Paper.Render
{
  /// <summary>
  /// Layout and drawing logic for one image element; the element itself is exposed through the
  /// Image property, and most settings can be overridden per renderer.
  /// </summary>
  internal class ImageRenderer : ElementRenderer
  {
    public ImageRenderer( Image image )
      : base( image )
    {
    }

    /// <summary>
    /// Private object used only as this setting's key in PropertyTable; each overridable property
    /// below declares its own key in the same way.
    /// </summary>
    private static readonly object ImageObjectPropertyKey = new object();
    [BindToElementExpression( "ImageExpression", "ImageExpressionSchedule" )]
    public System.Drawing.Image SystemImage
    {
      get
      {
        // An override stored by the setter, typically from EvaluateExpressions, wins over the
        // image held by the element.
        if( this.PropertyTable.Contains( ImageRenderer.ImageObjectPropertyKey ) )
          return ( System.Drawing.Image )this.PropertyTable[ ImageRenderer.ImageObjectPropertyKey ];

        return this.Image.SystemImage;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.ImageObjectPropertyKey ] = value;
      }
    }

    /// <summary>
    /// These area-sizing values come straight from the element and have no per-renderer override;
    /// GetMinMax turns each one into a number through ConvertImageAreaSizingToNumericValue.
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
    /// Width sizing is compared against ImageSizing.FixedPreserveRatio and ImageSizing.Flexible in
    /// PrepareImageCoordinates to decide whether the width follows the image or the bounds.
    /// </summary>
    private static readonly object ImageWidthSizingPropertyKey = new object();
    [BindToElementExpression( "ImageWidthSizingExpression", "ImageWidthSizingExpressionSchedule" )]
    public ImageSizing ImageWidthSizing
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.ImageWidthSizingPropertyKey ) )
          return ( ImageSizing )this.PropertyTable[ ImageRenderer.ImageWidthSizingPropertyKey ];

        return this.Image.ImageWidthSizing;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.ImageWidthSizingPropertyKey ] = value;
      }
    }

    private static readonly object ImageHeightSizingPropertyKey = new object();
    [BindToElementExpression( "ImageHeightSizingExpression", "ImageHeightSizingExpressionSchedule" )]
    public ImageSizing ImageHeightSizing
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.ImageHeightSizingPropertyKey ) )
          return ( ImageSizing )this.PropertyTable[ ImageRenderer.ImageHeightSizingPropertyKey ];

        return this.Image.ImageHeightSizing;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.ImageHeightSizingPropertyKey ] = value;
      }
    }

    /// <summary>
    /// An explicit width override; when Limits.IsSizeInvalid rejects it, ComputeEffectiveImageWidth
    /// falls back to the image's pixel size.
    /// </summary>
    private static readonly object ImageWidthPropertyKey = new object();
    [BindToElementExpression( "ImageWidthExpression", "ImageWidthExpressionSchedule" )]
    public double ImageWidth
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.ImageWidthPropertyKey ) )
          return ( double )this.PropertyTable[ ImageRenderer.ImageWidthPropertyKey ];

        return this.Image.ImageWidth;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.ImageWidthPropertyKey ] = value;
      }
    }

    private static readonly object ImageHeightPropertyKey = new object();
    [BindToElementExpression( "ImageHeightExpression", "ImageHeightExpressionSchedule" )]
    public double ImageHeight
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.ImageHeightPropertyKey ) )
          return ( double )this.PropertyTable[ ImageRenderer.ImageHeightPropertyKey ];

        return this.Image.ImageHeight;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.ImageHeightPropertyKey ] = value;
      }
    }

    /// <summary>
    /// Write-only convenience setter that stores both the width and the height override in one
    /// step.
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
    /// Write-only setter that applies one sizing mode to both axes by storing both per-axis
    /// overrides.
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

    /// <summary>
    /// Alignment picks which of the nine layouts PrepareImageCoordinates uses to place the
    /// destination points inside the bounds.
    /// </summary>
    private static readonly object AlignmentPropertyKey = new object();
    [BindToElementExpression( "AlignmentExpression", "AlignmentExpressionSchedule" )]
    public ContentAlignment Alignment
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.AlignmentPropertyKey ) )
          return ( ContentAlignment )this.PropertyTable[ ImageRenderer.AlignmentPropertyKey ];

        return this.Image.Alignment;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.AlignmentPropertyKey ] = value;
      }
    }

    /// <summary>
    /// The general flag makes PrepareImageCoordinates fit the image inside the expected box,
    /// whereas the two axis flags below let one fixed dimension drive the other during layout.
    /// </summary>
    private static readonly object PreserveAspectRatioPropertyKey = new object();
    [BindToElementExpression( "PreserveAspectRatioExpression", "PreserveAspectRatioExpressionSchedule" )]
    public bool PreserveAspectRatio
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.PreserveAspectRatioPropertyKey ) )
          return ( bool )this.PropertyTable[ ImageRenderer.PreserveAspectRatioPropertyKey ];

        return this.Image.PreserveAspectRatio;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.PreserveAspectRatioPropertyKey ] = value;
      }
    }

    private static readonly object PreserveAspectRatioOnHorizontalAxisPropertyKey = new object();
    [BindToElementExpression( "PreserveAspectRatioOnHorizontalAxisExpression", "PreserveAspectRatioOnHorizontalAxisExpressionSchedule" )]
    public bool PreserveAspectRatioOnHorizontalAxis
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.PreserveAspectRatioOnHorizontalAxisPropertyKey ) )
          return ( bool )this.PropertyTable[ ImageRenderer.PreserveAspectRatioOnHorizontalAxisPropertyKey ];

        return this.Image.PreserveAspectRatioOnHorizontalAxis;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.PreserveAspectRatioOnHorizontalAxisPropertyKey ] = value;
      }
    }

    private static readonly object PreserveAspectRatioOnVerticalAxisPropertyKey = new object();
    [BindToElementExpression( "PreserveAspectRatioOnVerticalAxisExpression", "PreserveAspectRatioOnVerticalAxisExpressionSchedule" )]
    public bool PreserveAspectRatioOnVerticalAxis
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.PreserveAspectRatioOnVerticalAxisPropertyKey ) )
          return ( bool )this.PropertyTable[ ImageRenderer.PreserveAspectRatioOnVerticalAxisPropertyKey ];

        return this.Image.PreserveAspectRatioOnVerticalAxis;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.PreserveAspectRatioOnVerticalAxisPropertyKey ] = value;
      }
    }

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
    /// Export passes the filename to the exporter along with the image.
    /// </summary>
    private static readonly object FilenamePropertyKey = new object();
    [BindToElementExpression( "FilenameExpression", "FilenameExpressionSchedule" )]
    public string Filename
    {
      get
      {
        if( this.PropertyTable.Contains( ImageRenderer.FilenamePropertyKey ) )
          return ( string )this.PropertyTable[ ImageRenderer.FilenamePropertyKey ];

        return this.Image.Filename;
      }
      set
      {
        this.PropertyTable[ ImageRenderer.FilenamePropertyKey ] = value;
      }
    }

    /// <summary>
    /// Aspect-corrected size written by GetMinMax and read by PrepareImageCoordinates, so layout
    /// has to run before Render or Export for the cached value to be current.
    /// </summary>
    protected SizeD ImageSizeAfterAspectRatio;

    /// <summary>
    /// Chooses the aspect axis only when the base reports that layout is needed, and returns the
    /// base result unchanged.
    /// </summary>
    public override bool PrepareRender( Xceed.Reporting.Paper.Environment environment )
    {
      bool childrenMustBeLayouted = base.PrepareRender( environment );

      if( childrenMustBeLayouted )
      {
        Axis axis;
        // The horizontal flag takes precedence when both axis flags are set, and the general
        // PreserveAspectRatio flag on its own gives Axis.None, which leaves the box-fitting to
        // PrepareImageCoordinates.
        if( this.DoesPreserveAspectRatio() )
        {
          if( this.PreserveAspectRatioOnHorizontalAxis )
            axis = Axis.Horizontal;
          else if( this.PreserveAspectRatioOnVerticalAxis )
            axis = Axis.Vertical;
          else
            axis = Axis.None;
        }
        else
          axis = Axis.None;

        // GetMinMax reads AspectAxis to decide which dimension is derived from the other.
        this.AreaInternal.AspectAxis = axis;
      }

      return childrenMustBeLayouted;
    }

    /// <summary>
    /// Adds this image's contribution to the min, default and max sizes that the base has already
    /// filled in, so the base call has to come first.
    /// </summary>
    public override void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, object context )
    {
      base.GetMinMax( minmax, constraints, parentList, context );

      System.Drawing.Image systemImage = this.SystemImage;
      ImageAreaSizing minAreaWidth = this.MinImageAreaWidth;
      ImageAreaSizing maxAreaWidth = this.MaxImageAreaWidth;
      ImageAreaSizing defAreaWidth = this.DefaultImageAreaWidth;
      ImageAreaSizing minAreaHeight = this.MinImageAreaHeight;
      ImageAreaSizing maxAreaHeight = this.MaxImageAreaHeight;
      ImageAreaSizing defAreaHeight = this.DefaultImageAreaHeight;
      ImageSizing widthSizing = this.ImageWidthSizing;
      ImageSizing heightSizing = this.ImageHeightSizing;

      // The natural size, either the explicit override or the pixel size scaled by resolution, is
      // the basis for every value added below.
      SizeD imageSize;
      imageSize.Width = this.ComputeEffectiveImageWidth( systemImage );
      imageSize.Height = this.ComputeEffectiveImageHeight( systemImage );

      double numericValue;
      // With a horizontal aspect axis, a width fixed by the element's own size overrides, or
      // failing that by the incoming constraints, sets the height; -1 marks that no width is
      // fixed.
      if( this.AreaInternal.AspectAxis == Axis.Horizontal )
      {
        if( this.AreaInternal.SizeLimitOverrides.IsWidthFixed() )
          numericValue = this.AreaInternal.SizeLimitOverrides.MaxSize.Width;
        else if( constraints.IsWidthFixed() )
          numericValue = constraints.MaxSize.Width;
        else
          numericValue = -1;

        // Example: a fixed width of 200 with a natural size of 400 x 300 gives a height of 200 *
        // 300 / 400 = 150, which is added to all three heights, while the widths still come from
        // the area-sizing settings.
        if( numericValue >= 0 )
        {
          this.ImageSizeAfterAspectRatio.Width = numericValue;
          // No guard against a zero natural width here, because the fallback path below handles
          // only the case where no dimension is fixed.
          numericValue = ( numericValue * imageSize.Height ) / imageSize.Width;
          this.ImageSizeAfterAspectRatio.Height = numericValue;

          minmax.MinSize.Height += numericValue;
          minmax.DefaultSize.Height += numericValue;
          minmax.MaxSize.Height += numericValue;

          minmax.MinSize.Width += this.ConvertImageAreaSizingToNumericValue( minAreaWidth, imageSize.Width );
          minmax.DefaultSize.Width += this.ConvertImageAreaSizingToNumericValue( defAreaWidth, imageSize.Width );
          minmax.MaxSize.Width += this.ConvertImageAreaSizingToNumericValue( maxAreaWidth, imageSize.Width );
        }
      }
      else if( this.AreaInternal.AspectAxis == Axis.Vertical )
      {
        // Mirror of the horizontal case: a fixed height sets the width, as in 150 high for a 400 x
        // 300 image, which gives 150 * 400 / 300 = 200 wide.
        if( this.AreaInternal.SizeLimitOverrides.IsHeightFixed() )
          numericValue = this.AreaInternal.SizeLimitOverrides.MaxSize.Height;
        else if( constraints.IsHeightFixed() )
          numericValue = constraints.MaxSize.Height;
        else
          numericValue = -1;

        if( numericValue >= 0 )
        {
          this.ImageSizeAfterAspectRatio.Height = numericValue;
          numericValue = ( numericValue * imageSize.Width ) / imageSize.Height;
          this.ImageSizeAfterAspectRatio.Width = numericValue;

          minmax.MinSize.Width += numericValue;
          minmax.DefaultSize.Width += numericValue;
          minmax.MaxSize.Width += numericValue;

          minmax.MinSize.Height += this.ConvertImageAreaSizingToNumericValue( minAreaHeight, imageSize.Height );
          minmax.DefaultSize.Height += this.ConvertImageAreaSizingToNumericValue( defAreaHeight, imageSize.Height );
          minmax.MaxSize.Height += this.ConvertImageAreaSizingToNumericValue( maxAreaHeight, imageSize.Height );
        }
      }
      else
        numericValue = -1;

      // Reached when no aspect axis is set or no dimension is fixed; each axis then uses its own
      // area sizing, and the cached size becomes the natural size.
      if( numericValue < 0 )
      {
        minmax.MinSize.Width += this.ConvertImageAreaSizingToNumericValue( minAreaWidth, imageSize.Width );
        minmax.MinSize.Height += this.ConvertImageAreaSizingToNumericValue( minAreaHeight, imageSize.Height );

        minmax.DefaultSize.Width += this.ConvertImageAreaSizingToNumericValue( defAreaWidth, imageSize.Width );
        minmax.DefaultSize.Height += this.ConvertImageAreaSizingToNumericValue( defAreaHeight, imageSize.Height );

        minmax.MaxSize.Width += this.ConvertImageAreaSizingToNumericValue( maxAreaWidth, imageSize.Width );
        minmax.MaxSize.Height += this.ConvertImageAreaSizingToNumericValue( maxAreaHeight, imageSize.Height );

        this.ImageSizeAfterAspectRatio = imageSize;
      }
    }

    /// <summary>
    /// Draws the image into the laid-out bounds; it returns early when no image is set, and returns
    /// false in every case.
    /// </summary>
    public override bool Render( Xceed.Reporting.Paper.Environment environment )
    {
      base.Render( environment );
      System.Drawing.Image srcImage = this.SystemImage;
      if( srcImage == null )
        return false;
      RectangleF destRect = ( RectangleF )this.ResultsInternal.Bounds;
      PointF[] destPoints = new PointF[ 3 ];
      Graphics graphics = environment.Graphics;
      ImageAttributes attributes = this.Attributes;
      WrapMode wrapMode = this.WrapMode;
      RectangleF srcRect;

      // Fills destPoints and srcRect from the bounds, then applies the element's wrap mode to the
      // attributes used for drawing.
      this.PrepareImageCoordinates( destPoints, out srcRect, destRect, wrapMode, srcImage );
      attributes.SetWrapMode( wrapMode );

      // Saving and restoring the graphics state keeps the interpolation and smoothing changes
      // below from reaching whatever draws next on the same Graphics.
      GraphicsState graphicsState = graphics.Save();
      graphics.InterpolationMode = InterpolationMode.Default;
      graphics.SmoothingMode = SmoothingMode.Default;

      // With three destination points, GDI+ maps the source rectangle's upper-left, upper-right
      // and lower-left corners onto them, so the order in which PrepareImageCoordinates writes the
      // points decides the orientation of the image.
      graphics.DrawImage( srcImage, destPoints, srcRect, GraphicsUnit.Pixel, attributes );

      graphics.Restore( graphicsState );

      return false;
    }


    /// <summary>
    /// Runs the same coordinate preparation as Render, but against the exporter's bounds, and hands
    /// the result to the exporter instead of drawing it.
    /// </summary>
    public override bool Export( Xceed.Reporting.Paper.Exporter exporter, Xceed.Reporting.Paper.Environment environment )
    {
      base.Export( exporter, environment );
      // The exporter receives the element's name as its text.
      exporter.Text = this.Image.Name;
      string name = this.Filename;
      System.Drawing.Image srcImage = this.SystemImage;
      ImageAttributes attributes = this.Attributes;
      WrapMode wrapMode = this.WrapMode;

      PointF[] destPoints = new PointF[ 3 ];
      RectangleF srcRect;

      //destRect equals to exporter.Bounds
      this.PrepareImageCoordinates( destPoints, out srcRect, ( RectangleF )exporter.Bounds, wrapMode, srcImage );
      attributes.SetWrapMode( wrapMode );

      // The exported rectangle spans from the first destination point to a corner made of the
      // second point's X and the third point's Y.
      RectangleD destRectangleD = new RectangleD( destPoints[ 0 ], new PointF( destPoints[ 1 ].X, destPoints[ 2 ].Y ) );
      RectangleD srcRectD = new RectangleD( srcRect );
      exporter.ExportImage( name, srcImage, attributes, wrapMode, destRectangleD, srcRectD );

      //No need to RestoreGraphicsState here! (Since Save() is not called, there is no Restore() of a SmoothingMode)

      return false;
    }

    /// <summary>
    /// Returns the width override when it is valid; otherwise it returns the pixel width converted
    /// by resolution, which is the pixel width itself when IgnoreWidthPPI is set, or 0 when there
    /// is no image.
    /// </summary>
    protected double ComputeEffectiveImageWidth( System.Drawing.Image systemImage )
    {
      double result;

      if( Limits.IsSizeInvalid( this.ImageWidth ) )
      {
        if( systemImage == null )
          result = 0;
        else if( !this.IgnoreWidthPPI )
        {
          double horizontalResolution = systemImage.HorizontalResolution;
          // Pixels divided by dots per inch, times 100, gives hundredths of an inch; for example,
          // 300 px at 96 dpi gives 312.5.
          result = ( systemImage.Size.Width * 100.0 / horizontalResolution );
          // Rounding to five decimals strips floating-point noise, so the same image always yields
          // the same size.
          result = Math.Round( result, 5 );
        }
        else
          result = systemImage.Size.Width;
      }
      else
        result = this.ImageWidth;

      return result;
    }

    /// <summary>
    /// Vertical counterpart of ComputeEffectiveImageWidth, using VerticalResolution and
    /// IgnoreHeightPPI.
    /// </summary>
    protected double ComputeEffectiveImageHeight( System.Drawing.Image systemImage )
    {
      double result;

      if( Limits.IsSizeInvalid( this.ImageHeight ) )
      {
        if( systemImage == null )
          result = 0;
        else if( !this.IgnoreHeightPPI )
        {
          double verticalResolution = systemImage.VerticalResolution;
          result = ( systemImage.Size.Height * 100.0 / verticalResolution );
          result = Math.Round( result, 5 );
        }
        else
          result = systemImage.Size.Height;
      }
      else
        result = this.ImageHeight;

      return result;
    }

    /// <summary>
    /// Works out the drawn size (effectiveWidth/Height), an offset that anchors the image or its
    /// tiles, the resized bounds, and finally the three destination points and the source
    /// rectangle; with Clamp the source is the whole image, otherwise it is a window the size of
    /// the bounds shifted by the offset.
    /// </summary>
    protected void PrepareImageCoordinates( PointF[] destPoints, out RectangleF srcRect, RectangleF bounds, WrapMode wrapMode, System.Drawing.Image image )
    {
      srcRect = RectangleF.Empty;

      PointF offset;

      ContentAlignment alignment = this.Alignment;

      float x, y, width, height;

      ImageSizing widthSizing = this.ImageWidthSizing;
      ImageSizing heightSizing = this.ImageHeightSizing;

      float effectiveWidth, effectiveHeight;

      // Natural sizes are recomputed here rather than read from the layout cache, because the
      // box-fitting branch needs the image's true proportions.
      double systemWidth = this.ComputeEffectiveImageWidth( image );
      double systemHeight = this.ComputeEffectiveImageHeight( image );

      bool preservesAspectRatio, cancelPreserveAspectRatio;
      // The assignment inside the condition also records the result, which is used again below
      // when choosing the offset and resizing the bounds.
      if( preservesAspectRatio = this.DoesPreserveAspectRatio() )
      {
        // Starting with the general flag means the box-fitting branch runs directly when
        // PreserveAspectRatio is set; otherwise it runs only if an axis check below finds that the
        // cached size does not fit.
        cancelPreserveAspectRatio = this.PreserveAspectRatio;
        effectiveWidth = 0;
        effectiveHeight = 0;

        if( !cancelPreserveAspectRatio )
        {
          // Sizing values ordered at or below FixedPreserveRatio keep the width computed during
          // layout; for larger values the width either follows the bounds or, under a vertical
          // aspect axis, stays at the cached width, falling back to box-fitting when the bounds
          // are narrower than that width.
          if( widthSizing <= ImageSizing.FixedPreserveRatio )
            effectiveWidth = ( float )this.ImageSizeAfterAspectRatio.Width;
          else
          {
            if( this.PreserveAspectRatioOnVerticalAxis )
            {
              if( bounds.Width < this.ImageSizeAfterAspectRatio.Width )
                cancelPreserveAspectRatio = true;
              else
                effectiveWidth = ( float )this.ImageSizeAfterAspectRatio.Width;
            }
            else
              effectiveWidth = ( float )bounds.Width;
          }

          // Same rule for the height, guarded by the horizontal aspect flag.
          if( heightSizing <= ImageSizing.FixedPreserveRatio )
            effectiveHeight = ( float )this.ImageSizeAfterAspectRatio.Height;
          else
          {
            if( this.PreserveAspectRatioOnHorizontalAxis )
            {
              if( bounds.Height < this.ImageSizeAfterAspectRatio.Height )
                cancelPreserveAspectRatio = true;
              else
                effectiveHeight = ( float )this.ImageSizeAfterAspectRatio.Height;
            }
            else
              effectiveHeight = ( float )bounds.Height;
          }
        }

        // Fits the image's proportions into an expected box, which uses the natural size on axes
        // sized at or below FixedPreserveRatio and the bounds on the other axes.
        if( cancelPreserveAspectRatio )
        {
          double aspectRatio;

          double expectedWidth;
          double expectedHeight;

          if( widthSizing <= ImageSizing.FixedPreserveRatio )
            expectedWidth = systemWidth;
          else
            expectedWidth = bounds.Width;

          if( heightSizing <= ImageSizing.FixedPreserveRatio )
            expectedHeight = systemHeight;
          else
            expectedHeight = bounds.Height;

          // Each dimension is derived from the other one's expected size, and the slack on each
          // axis is the expected size minus the derived size; a negative slack means the derived
          // size would overflow.
          aspectRatio = ( systemWidth / systemHeight );
          double cachedExpectedWidth = expectedHeight * aspectRatio;
          effectiveWidth = ( float )cachedExpectedWidth;
          double cachedExpectedOffsetXWidth = expectedWidth - cachedExpectedWidth;
          aspectRatio = ( systemHeight / systemWidth );
          double cachedExpectedHeight = expectedWidth * aspectRatio;
          effectiveHeight = ( float )cachedExpectedHeight;
          double cachedExpectedOffsetYHeight = expectedHeight - cachedExpectedHeight;

          // Example: a 400 x 300 image in a 200 x 200 box gives a derived width of 266.67 (slack
          // -66.67) and a derived height of 150 (slack 50), so the second branch applies and the
          // drawn size is 200 x 150; when both slacks are negative, the axis that overflows less
          // keeps its derived size.
          if( ( cachedExpectedOffsetXWidth < cachedExpectedOffsetYHeight ) && ( cachedExpectedOffsetXWidth >= 0 ) )
            effectiveHeight = ( float )expectedHeight;
          else if( ( cachedExpectedOffsetYHeight >= 0 ) )
            effectiveWidth = ( float )expectedWidth;
          else if( cachedExpectedOffsetXWidth > cachedExpectedOffsetYHeight )
            effectiveHeight = ( float )expectedHeight;
          else
            effectiveWidth = ( float )expectedWidth;
        }
      }
      else
      {
        // Without aspect preservation the image is drawn at its natural size, and the bounds are
        // shrunk to that size only on axes sized FixedPreserveRatio.
        effectiveWidth = ( float )systemWidth;
        effectiveHeight = ( float )systemHeight;
      }

      // The anchor used for offsets starts as the element's AutoOffset, and the rules below can
      // change it.
      ContentAlignment useOffset = this.AutoOffset;

      if( !preservesAspectRatio )
      {
        // When both axes are flexible the anchor is always top-left; otherwise a flexible width
        // moves the anchor to the left column and a flexible height moves it to the top row,
        // keeping the other component, so MiddleRight becomes MiddleLeft or TopRight.
        if( ( widthSizing == ImageSizing.Flexible ) && ( heightSizing == ImageSizing.Flexible ) )
          useOffset = ContentAlignment.TopLeft;
        else
        {
          switch( useOffset )
          {

            case ContentAlignment.BottomCenter:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.BottomLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopCenter;
              break;
            case ContentAlignment.BottomLeft:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.BottomLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopLeft;
              break;
            case ContentAlignment.BottomRight:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.BottomLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopRight;
              break;
            case ContentAlignment.MiddleCenter:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.MiddleLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopCenter;
              break;
            case ContentAlignment.MiddleLeft:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.MiddleLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopLeft;
              break;
            case ContentAlignment.MiddleRight:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.MiddleLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopRight;
              break;
            case ContentAlignment.TopCenter:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopCenter;
              break;
            case ContentAlignment.TopLeft:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopLeft;
              break;
            case ContentAlignment.TopRight:
              if( widthSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopLeft;
              if( heightSizing == ImageSizing.Flexible )
                useOffset = ContentAlignment.TopRight;
              break;
          }
        }
      }
      // In Clamp mode the image is drawn once, so an unset Offset is replaced by the shift that
      // places the drawn size at the anchor within the bounds; for example, TopCenter with a width
      // of 100 and a drawn width of 40 shifts by 30, while TopLeft needs no case because its shift
      // is zero.
      if( wrapMode == WrapMode.Clamp )
      {
        offset = this.Offset;
        if( offset.Equals( PointF.Empty ) )
        {
          switch( useOffset )
          {

            case ContentAlignment.TopCenter:
              x = bounds.Width / 2;
              width = effectiveWidth / 2;
              offset = new PointF( ( x - width ), 0 );
              break;
            case ContentAlignment.TopRight:
              offset = new PointF( ( bounds.Width - effectiveWidth ), 0 );
              break;
            case ContentAlignment.MiddleLeft:
              y = bounds.Height / 2;
              height = effectiveHeight / 2;
              offset = new PointF( 0, ( y - height ) );
              break;
            case ContentAlignment.MiddleCenter:
              x = bounds.Width / 2;
              width = effectiveWidth / 2;
              y = bounds.Height / 2;
              height = effectiveHeight / 2;
              offset = new PointF( ( x - width ), ( y - height ) );
              break;
            case ContentAlignment.MiddleRight:
              y = bounds.Height / 2;
              height = effectiveHeight / 2;
              offset = new PointF( ( bounds.Width - effectiveWidth ), ( y - height ) );
              break;
            case ContentAlignment.BottomLeft:
              offset = new PointF( 0, ( bounds.Height - effectiveHeight ) );
              break;
            case ContentAlignment.BottomCenter:
              x = bounds.Width / 2;
              width = effectiveWidth / 2;
              offset = new PointF( ( x - width ), ( bounds.Height - effectiveHeight ) );
              break;
            case ContentAlignment.BottomRight:
              offset = new PointF( ( bounds.Width - effectiveWidth ), ( bounds.Height - effectiveHeight ) );
              break;

          }
        }
        // Only the location moves here, and the bounds are resized just below.
        bounds.Location = new PointF( bounds.X + offset.X, bounds.Y + offset.Y );
        // With Clamp the source is always the full image in pixels, matching the
        // GraphicsUnit.Pixel passed to DrawImage.
        srcRect = new RectangleF( PointF.Empty, new SizeF( ( float )image.Width, ( float )image.Height ) );
      }

      // The bounds shrink to the drawn size on every axis when the aspect ratio is preserved, but
      // only on FixedPreserveRatio axes otherwise, so flexible axes keep the laid-out extent.
      if( preservesAspectRatio )
      {
        bounds.Width = effectiveWidth;
        bounds.Height = effectiveHeight;
      }
      else
      {
        if( widthSizing == ImageSizing.FixedPreserveRatio )
          bounds.Width = effectiveWidth;
        if( heightSizing == ImageSizing.FixedPreserveRatio )
          bounds.Height = effectiveHeight;
      }

      // Each case sets three points, where the source's upper-left, upper-right and lower-left
      // corners should land. Centered cases place the drawn size around the middle of the bounds,
      // while edge cases use the bounds' own edges.
      switch( alignment )
      {
        case ContentAlignment.BottomCenter:
          x = bounds.Width / 2;
          width = effectiveWidth / 2;
          destPoints[ 0 ] = new PointF( ( bounds.Left + ( x - width ) ), bounds.Bottom );
          destPoints[ 1 ] = new PointF( ( bounds.Left + ( x + width ) ), bounds.Bottom );
          destPoints[ 2 ] = new PointF( ( bounds.Left + ( x - width ) ), bounds.Top );
          break;
        case ContentAlignment.BottomLeft:
          destPoints[ 0 ] = new PointF( bounds.Left, bounds.Bottom );
          destPoints[ 1 ] = new PointF( bounds.Right, bounds.Bottom );
          destPoints[ 2 ] = new PointF( bounds.Left, bounds.Top );
          break;
        case ContentAlignment.BottomRight:
          destPoints[ 0 ] = new PointF( bounds.Right, bounds.Bottom );
          destPoints[ 1 ] = new PointF( bounds.Left, bounds.Bottom );
          destPoints[ 2 ] = new PointF( bounds.Right, bounds.Top );
          break;
        // Example: bounds at (10, 20) sized 100 x 50 with a drawn size of 40 x 30 give the points
        // (40, 30), (80, 30) and (40, 60).
        case ContentAlignment.MiddleCenter:
          x = bounds.Width / 2;
          width = effectiveWidth / 2;
          y = bounds.Height / 2;
          height = effectiveHeight / 2;
          destPoints[ 0 ] = new PointF( ( bounds.Left + ( x - width ) ), ( bounds.Top + ( y - height ) ) );
          destPoints[ 1 ] = new PointF( ( bounds.Left + ( x + width ) ), ( bounds.Top + ( y - height ) ) );
          destPoints[ 2 ] = new PointF( ( bounds.Left + ( x - width ) ), ( bounds.Top + ( y + height ) ) );
          break;
        case ContentAlignment.MiddleLeft:
          y = bounds.Height / 2;
          height = effectiveHeight / 2;
          destPoints[ 0 ] = new PointF( bounds.Left, ( bounds.Top + ( y - height ) ) );
          destPoints[ 1 ] = new PointF( bounds.Right, ( bounds.Top + ( y - height ) ) );
          destPoints[ 2 ] = new PointF( bounds.Left, ( bounds.Top + ( y + height ) ) );
          break;
        case ContentAlignment.MiddleRight:
          y = bounds.Height / 2;
          height = effectiveHeight / 2;
          destPoints[ 0 ] = new PointF( bounds.Right, ( bounds.Top + ( y - height ) ) );
          destPoints[ 1 ] = new PointF( bounds.Left, ( bounds.Top + ( y - height ) ) );
          destPoints[ 2 ] = new PointF( bounds.Right, ( bounds.Top + ( y + height ) ) );
          break;
        case ContentAlignment.TopCenter:
          x = bounds.Width / 2;
          width = effectiveWidth / 2;
          destPoints[ 0 ] = new PointF( ( bounds.Left + ( x - width ) ), bounds.Top );
          destPoints[ 1 ] = new PointF( ( bounds.Left + ( x + width ) ), bounds.Top );
          destPoints[ 2 ] = new PointF( ( bounds.Left + ( x - width ) ), bounds.Bottom );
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

      // The offset is read again because the Clamp branch may have replaced the local copy with
      // its computed shift.
      offset = this.Offset;
      // For the other wrap modes the image repeats, and an unset Offset is replaced by a shift
      // into the first tile so that the tiles line up with the anchor edge; TopLeft and the
      // default leave the shift at zero.
      if( wrapMode != WrapMode.Clamp )
      {
        if( offset.Equals( PointF.Empty ) )
        {
          switch( useOffset )
          {

            case ContentAlignment.BottomCenter:
              offset.X = bounds.Width % effectiveWidth / 2 - effectiveWidth;
              offset.Y = effectiveHeight - ( bounds.Height % effectiveHeight );
              break;
            case ContentAlignment.BottomLeft:
              offset.Y = effectiveHeight - ( bounds.Height % effectiveHeight );
              break;
            case ContentAlignment.BottomRight:
              // Example: a bounds width of 100 with a tile width of 40 leaves 100 % 40 = 20, so X
              // becomes 20; the source window 20..120 then ends exactly at 3 * 40, and the last
              // tile meets the right edge.
              offset.X = effectiveWidth - ( bounds.Width % effectiveWidth );
              offset.Y = effectiveHeight - ( bounds.Height % effectiveHeight );
              break;
            case ContentAlignment.TopCenter:
              offset.X = bounds.Width % effectiveWidth / 2 - effectiveWidth;
              break;
            case ContentAlignment.TopRight:
              offset.X = effectiveWidth - ( bounds.Width % effectiveWidth );
              break;
            case ContentAlignment.MiddleLeft:
              offset.Y = bounds.Height % effectiveHeight / 2 - effectiveHeight;
              break;
            case ContentAlignment.MiddleRight:
              offset.X = effectiveWidth - ( bounds.Width % effectiveWidth );
              offset.Y = bounds.Height % effectiveHeight / 2 - effectiveHeight;
              break;
            case ContentAlignment.MiddleCenter:
              offset.X = bounds.Width % effectiveWidth / 2 - effectiveWidth;
              offset.Y = bounds.Height % effectiveHeight / 2 - effectiveHeight;
              break;
            default:
              break;
          }
        }
        // The source window has the same size as the destination, so the wrap mode set on the
        // attributes fills it by repeating the image from the offset onward.
        srcRect = new RectangleF( offset, bounds.Size );
      }
    }

    /// <summary>
    /// True when any of the three aspect flags is set; PrepareRender and PrepareImageCoordinates
    /// both branch on it.
    /// </summary>
    public bool DoesPreserveAspectRatio()
    {
      return ( this.PreserveAspectRatio || this.PreserveAspectRatioOnHorizontalAxis || this.PreserveAspectRatioOnVerticalAxis );
    }

    /// <summary>
    /// Auto adds nothing, Infinite makes the sum unbounded, and any other value adds the natural
    /// size; because callers use +=, an Infinite value leaves that total at positive infinity.
    /// </summary>
    protected double ConvertImageAreaSizingToNumericValue( ImageAreaSizing imageAreaSizing, double imageSize )
    {
      double result;

      if( imageAreaSizing == ImageAreaSizing.Auto )
        result = 0;
      else if( imageAreaSizing == ImageAreaSizing.Infinite )
        result = double.PositiveInfinity;
      else
        result = imageSize;

      return result;
    }

    /// <summary>
    /// Each bound expression is evaluated only in the pass whose schedule matches currentTime. The
    /// result is stored as a per-renderer override through the matching setter, and the element's
    /// own settings are never changed.
    /// </summary>
    public override void EvaluateExpressions( ExpressionSchedule currentTime, Xceed.Reporting.Paper.Environment environment )
    {
      Xceed.Reporting.Paper.Image image = this.Image;
      ExpressionSchedule itemSchedule;
      // The base evaluates its own expressions first.
      base.EvaluateExpressions( currentTime, environment );


      // Evaluate timely expressions of the property group: Image

      ImageExpression imageExpression = image.ImageExpression;

      if( imageExpression != null )
      {
        itemSchedule = imageExpression.EvaluationSchedule;
        // An expression without its own schedule uses the element's schedule for that property.
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          System.Drawing.Image image_value = imageExpression.EvaluateImage( this, environment );
          this.SystemImage = image_value;
        }
      }

      ImageSizingExpression imageWidthSizingExpression = image.ImageWidthSizingExpression;

      if( imageWidthSizingExpression != null )
      {
        itemSchedule = imageWidthSizingExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageWidthSizingExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          Xceed.Reporting.Paper.ImageSizing imagewidthsizing_value = imageWidthSizingExpression.EvaluateImageSizing( this, environment );
          this.ImageWidthSizing = imagewidthsizing_value;
        }
      }

      ImageSizingExpression imageHeightSizingExpression = image.ImageHeightSizingExpression;

      if( imageHeightSizingExpression != null )
      {
        itemSchedule = imageHeightSizingExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageHeightSizingExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          Xceed.Reporting.Paper.ImageSizing imageheightsizing_value = imageHeightSizingExpression.EvaluateImageSizing( this, environment );
          this.ImageHeightSizing = imageheightsizing_value;
        }
      }

      // Evaluated after the per-axis sizing expressions, so when all of them fire in the same
      // pass, the combined value overwrites both axes.
      ImageSizingExpression imageSizingExpression = image.ImageSizingExpression;

      if( imageSizingExpression != null )
      {
        itemSchedule = imageSizingExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageSizingExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          Xceed.Reporting.Paper.ImageSizing imagesizing_value = imageSizingExpression.EvaluateImageSizing( this, environment );
          this.Sizing = imagesizing_value;
        }
      }

      DoubleExpression imageWidthExpression = image.ImageWidthExpression;

      if( imageWidthExpression != null )
      {
        itemSchedule = imageWidthExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageWidthExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          double imagewidth_value = imageWidthExpression.EvaluateDouble( this, environment );
          this.ImageWidth = imagewidth_value;
        }
      }

      DoubleExpression imageHeightExpression = image.ImageHeightExpression;

      if( imageHeightExpression != null )
      {
        itemSchedule = imageHeightExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageHeightExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          double imageheight_value = imageHeightExpression.EvaluateDouble( this, environment );
          this.ImageHeight = imageheight_value;
        }
      }

      // Evaluated after the separate width and height expressions, so when they fire in the same
      // pass, the combined size wins.
      SizeDExpression imageSizeExpression = image.ImageSizeExpression;

      if( imageSizeExpression != null )
      {
        itemSchedule = imageSizeExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.ImageSizeExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          SizeD imagesize_value = imageSizeExpression.EvaluateSizeD( this, environment );
          this.ImageSize = imagesize_value;
        }
      }

      ContentAlignmentExpression alignmentExpression = image.AlignmentExpression;

      if( alignmentExpression != null )
      {
        itemSchedule = alignmentExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.AlignmentExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          System.Drawing.ContentAlignment alignment_value = alignmentExpression.EvaluateContentAlignment( this, environment );
          this.Alignment = alignment_value;
        }
      }

      BooleanExpression preserveAspectRatioExpression = image.PreserveAspectRatioExpression;

      if( preserveAspectRatioExpression != null )
      {
        itemSchedule = preserveAspectRatioExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.PreserveAspectRatioExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          bool preserveaspectratio_value = preserveAspectRatioExpression.EvaluateBoolean( this, environment );
          this.PreserveAspectRatio = preserveaspectratio_value;
        }
      }

      BooleanExpression preserveAspectRatioOnHorizontalAxisExpression = image.PreserveAspectRatioOnHorizontalAxisExpression;

      if( preserveAspectRatioOnHorizontalAxisExpression != null )
      {
        itemSchedule = preserveAspectRatioOnHorizontalAxisExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.PreserveAspectRatioOnHorizontalAxisExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          bool preserveaspectratioonhorizontalaxis_value = preserveAspectRatioOnHorizontalAxisExpression.EvaluateBoolean( this, environment );
          this.PreserveAspectRatioOnHorizontalAxis = preserveaspectratioonhorizontalaxis_value;
        }
      }

      BooleanExpression preserveAspectRatioOnVerticalAxisExpression = image.PreserveAspectRatioOnVerticalAxisExpression;

      if( preserveAspectRatioOnVerticalAxisExpression != null )
      {
        itemSchedule = preserveAspectRatioOnVerticalAxisExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.PreserveAspectRatioOnVerticalAxisExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          bool preserveaspectratioonverticalaxis_value = preserveAspectRatioOnVerticalAxisExpression.EvaluateBoolean( this, environment );
          this.PreserveAspectRatioOnVerticalAxis = preserveaspectratioonverticalaxis_value;
        }
      }

      StringExpression filenameExpression = image.FilenameExpression;

      if( filenameExpression != null )
      {
        itemSchedule = filenameExpression.EvaluationSchedule;
        if( itemSchedule == ExpressionSchedule.Undefined )
        {
          itemSchedule = image.FilenameExpressionSchedule;
        }

        if( itemSchedule == currentTime )
        {
          string filename_value = filenameExpression.EvaluateString( this, environment );
          this.Filename = filename_value;
        }
      }
    }


    /// <summary>
    /// The element this renderer was built from, obtained by casting the base's element; every
    /// fallback value above is read from it.
    /// </summary>
    public Image Image
    {
      get
      {
        return ( ( Image )this.ElementInternal );
      }
    }
  }
}
