using System;

using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// Draws on a page or template. Coordinates are in points from the top left corner of the arena,
  /// angles in degrees clockwise. The Draw methods stroke with the Pen, the Fill methods fill with
  /// the Brush and also stroke the outline when the Pen is visible; a fully transparent pen or
  /// brush paints nothing. Text is drawn with the Brush, its top at the given y.
  /// Between StartShape and EndShape the drawing calls only add to one path painted by EndShape.
  /// </summary>
  public class Graphics
  {
    /// <summary>
    /// The control-point distance, as a fraction of the radius, for a quarter ellipse made of one
    /// cubic Bezier. For a radius of 100 the control points lie 55.23 from the ends.
    /// </summary>
    private const float Kappa = 0.5522848f;

    internal Graphics( Arena arena )
    {
      _arena = arena;
      _semaphore = new Semaphore();
      _semaphore.Stream = arena.Stream;
      _pathOperator = new PathOperator();
      _textOperator = new TextOperator();
      _stateOperator = new StateOperator();
      _imageOperator = new ImageOperator();
      _templateOperator = new TemplateOperator();

      _pen = new Pen( Color.Black, 1.0f );
      _brush = new SolidBrush( Color.Black );
      _font = null;
      _localFont = null;
      _pdfFont = null;
      _charSpacing = 0.0f;
      _wordSpacing = 0.0f;
      _strokeOpacity = 1.0f;
      _nonstrokeOpacity = 1.0f;
      // The applied opacities start at 1, the content stream's default, so drawing at full opacity
      // writes no extended state.
      _appliedStrokeOpacity = 1.0f;
      _appliedNonstrokeOpacity = 1.0f;
      // NaN is unequal to every value, so the first text always writes its character spacing.
      _appliedCharSpacing = float.NaN;
      _opacities = new System.Collections.Generic.Stack<float[]>();
      _alternateFill = false;
      _offsetY = 0.0f;
      _shapeMode = false;
      _underline = false;
      _strikeout = false;
      _linkUri = null;
      _linkDestination = null;
      _linkActive = false;
    }

    #region Properties

    public float Width
    {
      get
      {
        return _arena.Width;
      }
    }

    public float Height
    {
      get
      {
        return _arena.Height;
      }
    }

    public Pen Pen
    {
      get
      {
        return _pen;
      }
      set
      {
        _pen = value;
      }
    }

    public Brush Brush
    {
      get
      {
        return _brush;
      }
      set
      {
        _brush = value;
      }
    }

    /// <summary>
    /// The font of the text. Fonts not in the document's basic font list are embedded; basic fonts
    /// only with DocumentOption.EmbedBasicFonts.
    /// </summary>
    public Xceed.Drawing.Font Font
    {
      get
      {
        return _font;
      }
      set
      {
        _font = value;
        _localFont = null;
        // Font and LocalFont exclude each other; setting one clears the other. The PDF font is
        // resolved at once, including the choice to embed it.
        _pdfFont = ( value != null ) ? _arena.Font( value, Embed( value.Name ) ) : null;
      }
    }

    internal LocalFont LocalFont
    {
      get
      {
        return _localFont;
      }
      set
      {
        _localFont = value;
        _font = null;
        _pdfFont = ( value != null ) ? _arena.Font( value, Embed( value.Name ) ) : null;
      }
    }

    public GraphicsState State
    {
      get
      {
        GraphicsState state = new GraphicsState();

        state.Font = _font;
        state.Brush = _brush;
        state.Pen = _pen;
        state.CharSpacing = _charSpacing;
        state.WordSpacing = _wordSpacing;
        state.StrokeOpacity = _strokeOpacity;
        state.NonstrokeOpacity = _nonstrokeOpacity;
        state.AlternateFill = _alternateFill;
        return state;
      }
      set
      {
        if( value == null )
          return;
        // A state without a font keeps the current one, and the same font is not resolved again.
        if( value.Font != null && value.Font != _font )
          this.Font = value.Font;
        _brush = value.Brush;
        _pen = value.Pen;
        _charSpacing = value.CharSpacing;
        _wordSpacing = value.WordSpacing;
        _alternateFill = value.AlternateFill;
        Opacity( value.StrokeOpacity, value.NonstrokeOpacity );
      }
    }

    public float StrokeOpacity
    {
      get
      {
        return _strokeOpacity;
      }
    }

    public float NonstrokeOpacity
    {
      get
      {
        return _nonstrokeOpacity;
      }
    }

    public float CharSpacing
    {
      get
      {
        return _charSpacing;
      }
      set
      {
        _charSpacing = value;
      }
    }

    /// <summary>
    /// Fills with the even-odd rule instead of the nonzero winding rule.
    /// </summary>
    public bool AlternateFill
    {
      get
      {
        return _alternateFill;
      }
      set
      {
        _alternateFill = value;
      }
    }

    /// <summary>
    /// Moves text down by this many points (subscript).
    /// </summary>
    internal float OffsetY
    {
      get
      {
        return _offsetY;
      }
      set
      {
        _offsetY = value;
      }
    }

    internal bool IsDoubleUnderline
    {
      get;
      set;
    }

    internal bool IsDoubleStrikeThrough
    {
      get;
      set;
    }

    /// <summary>
    /// Metrics of the current font at its size, in points.
    /// </summary>
    public FontMetrics FontMetrics
    {
      get
      {
        FontMetrics metrics = new FontMetrics();

        if( _pdfFont != null )
        {
          float size = FontSize;

          metrics.Ascent = _pdfFont.Ascent * size;
          metrics.Descent = _pdfFont.Descent * size;
          metrics.Height = _pdfFont.Height * size;
        }
        return metrics;
      }
    }

    internal PointF TextPosition()
    {
      return new PointF( _textX, _textY );
    }

    #endregion

    #region State

    public void Opacity( float opacity )
    {
      Opacity( opacity, opacity );
    }

    public void Opacity( float strokeOpacity, float nonstrokeOpacity )
    {
      // Clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0. Nothing is written until the next
      // painting call applies it.
      _strokeOpacity = Math.Max( 0.0f, Math.Min( 1.0f, strokeOpacity ) );
      _nonstrokeOpacity = Math.Max( 0.0f, Math.Min( 1.0f, nonstrokeOpacity ) );
    }

    /// <summary>
    /// Saves the transformation, clip and opacity; RestoreState brings them back.
    /// </summary>
    public void SaveState()
    {
      _semaphore.Select( _stateOperator );
      _stateOperator.Save();
      // The applied values are pushed, not the requested ones. After the restore, the content
      // stream's state holds what was applied at save time.
      _opacities.Push( new float[] { _appliedStrokeOpacity, _appliedNonstrokeOpacity } );
      _arena.SaveState( this.State );
    }

    public void RestoreState()
    {
      // A restore with no matching save is ignored, so the stream never gets an unmatched restore.
      if( _opacities.Count == 0 )
        return;

      _semaphore.Select( _stateOperator );
      _stateOperator.Restore();

      float[] applied = _opacities.Pop();

      _appliedStrokeOpacity = applied[ 0 ];
      _appliedNonstrokeOpacity = applied[ 1 ];
      // After the restore, the character spacing, font and text matrix in the stream are unknown,
      // so all of them are written again before the next text.
      _appliedCharSpacing = float.NaN;
      _textReset = true;
      _arena.RestoreState();
    }

    /// <summary>
    /// Saves the state and limits drawing to the rectangle until RestoreClip.
    /// </summary>
    public void SaveClip( float x, float y, float width, float height )
    {
      // The state is saved first so that RestoreClip's restore removes the clip.
      SaveState();
      _semaphore.Select( _pathOperator );
      RectanglePath( x, y, width, height );
      _pathOperator.Clip = true;
      // The clip always uses the nonzero rule, whatever AlternateFill is.
      _pathOperator.Alternate = false;
      _pathOperator.OutPath();
    }

    public void RestoreClip()
    {
      RestoreState();
    }

    /// <summary>
    /// Rotates what is drawn next around the point (x, y) by angle degrees clockwise.
    /// </summary>
    public void RotateAxes( float x, float y, float angle )
    {
      // Negated because PDF space has y up: clockwise on the page is a negative angle there.
      double radians = -angle * Math.PI / 180.0;
      float cos = ( float )Math.Cos( radians );
      float sin = ( float )Math.Sin( radians );
      float px = x;
      float py = Y( y );

      // Rotation about (px, py): the translation is p minus R·p, so the centre stays fixed.
      Transform( new Matrix( cos, sin, -sin, cos, px - px * cos + py * sin, py - px * sin - py * cos ) );
    }

    private void Transform( Matrix matrix )
    {
      _semaphore.Select( _stateOperator );
      _stateOperator.Transform( matrix );
      // The text matrix and state must be written again after a transformation.
      _textReset = true;
    }

    #endregion

    #region Lines and shapes

    public void DrawLine( float x1, float y1, float x2, float y2 )
    {
      if( !Begin( false, true ) )
        return;
      _pathOperator.MoveTo( x1, Y( y1 ) );
      _pathOperator.LineTo( x2, Y( y2 ) );
      End( false, true );
    }

    public void DrawLines( PointF[] points )
    {
      // Fewer than two points draw nothing.
      if( points == null || points.Length < 2 || !Begin( false, true ) )
        return;
      PolygonPath( points, false );
      End( false, true );
    }

    public void DrawPolygon( PointF[] points )
    {
      if( points == null || points.Length < 2 || !Begin( false, true ) )
        return;
      PolygonPath( points, true );
      End( false, true );
    }

    public void FillPolygon( PointF[] points )
    {
      if( points == null || points.Length < 2 || !Begin( true, PenVisible ) )
        return;
      PolygonPath( points, true );
      End( true, PenVisible );
    }

    public void DrawRectangle( float x, float y, float width, float height )
    {
      if( !Begin( false, true ) )
        return;
      RectanglePath( x, y, width, height );
      End( false, true );
    }

    public void FillRectangle( float x, float y, float width, float height )
    {
      if( !Begin( true, PenVisible ) )
        return;
      RectanglePath( x, y, width, height );
      End( true, PenVisible );
    }

    /// <summary>
    /// A rectangle whose corners are quarters of an ellipse ellipseWidth by ellipseHeight.
    /// </summary>
    public void FillRoundRect( float x, float y, float width, float height, float ellipseWidth, float ellipseHeight )
    {
      if( !Begin( true, PenVisible ) )
        return;

      // The corner radii are capped at half the size: a width of 40 with an ellipseWidth of 60
      // gives rx 20.
      float rx = Math.Min( ellipseWidth / 2.0f, width / 2.0f );
      float ry = Math.Min( ellipseHeight / 2.0f, height / 2.0f );

      _pathOperator.MoveTo( x + rx, Y( y ) );
      _pathOperator.LineTo( x + width - rx, Y( y ) );
      // Angles are taken in arena coordinates, with y down: 270 is the top, and +90 runs clockwise
      // to the right edge.
      ArcPath( x + width - 2 * rx, y, 2 * rx, 2 * ry, 270.0f, 90.0f, false );
      _pathOperator.LineTo( x + width, Y( y + height - ry ) );
      ArcPath( x + width - 2 * rx, y + height - 2 * ry, 2 * rx, 2 * ry, 0.0f, 90.0f, false );
      _pathOperator.LineTo( x + rx, Y( y + height ) );
      ArcPath( x, y + height - 2 * ry, 2 * rx, 2 * ry, 90.0f, 90.0f, false );
      _pathOperator.LineTo( x, Y( y + ry ) );
      ArcPath( x, y, 2 * rx, 2 * ry, 180.0f, 90.0f, false );
      _pathOperator.ClosePath();
      End( true, PenVisible );
    }

    public void DrawEllipse( float x, float y, float width, float height )
    {
      if( !Begin( false, true ) )
        return;
      EllipsePath( x, y, width, height );
      End( false, true );
    }

    public void FillEllipse( float x, float y, float width, float height )
    {
      if( !Begin( true, PenVisible ) )
        return;
      EllipsePath( x, y, width, height );
      End( true, PenVisible );
    }

    /// <summary>
    /// The arc of the ellipse in the rectangle from startAngle to endAngle.
    /// </summary>
    public void DrawArc( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      if( !Begin( false, true ) )
        return;
      // The arguments are angles, not a sweep: a start of 30 and an end of 120 give a 90 degree
      // sweep.
      ArcPath( x, y, width, height, startAngle, endAngle - startAngle, true );
      End( false, true );
    }

    /// <summary>
    /// Fills the arc closed by its chord and strokes the arc itself.
    /// </summary>
    public void FillArc( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      // Inside a shape, the arc only adds to the path.
      if( _shapeMode )
      {
        ArcPath( x, y, width, height, startAngle, endAngle - startAngle, true );
        return;
      }
      // Filled without a stroke, so the chord is not outlined; the arc alone is stroked below.
      if( Begin( true, false ) )
      {
        ArcPath( x, y, width, height, startAngle, endAngle - startAngle, true );
        End( true, false );
      }
      if( PenVisible )
        DrawArc( x, y, width, height, startAngle, endAngle );
    }

    public void DrawChord( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      if( !Begin( false, true ) )
        return;
      ArcPath( x, y, width, height, startAngle, endAngle - startAngle, true );
      _pathOperator.ClosePath();
      End( false, true );
    }

    public void FillChord( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      if( !Begin( true, PenVisible ) )
        return;
      ArcPath( x, y, width, height, startAngle, endAngle - startAngle, true );
      _pathOperator.ClosePath();
      End( true, PenVisible );
    }

    public void DrawPie( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      if( !Begin( false, true ) )
        return;
      PiePath( x, y, width, height, startAngle, endAngle );
      End( false, true );
    }

    public void FillPie( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      if( !Begin( true, PenVisible ) )
        return;
      PiePath( x, y, width, height, startAngle, endAngle );
      End( true, PenVisible );
    }

    /// <summary>
    /// Starts a path built by MoveTo, LineTo, CurveTo, ClosePath and the drawing calls, painted
    /// by EndShape: filled (and stroked with a visible pen), stroked, or used as clip.
    /// </summary>
    internal void StartShape( PaintMode mode )
    {
      _shapeMode = false;
      _shapeFill = ( mode == PaintMode.Fill ) && BrushVisible;
      // Fill mode also strokes the outline when the pen is visible.
      _shapeStroke = ( mode == PaintMode.Stroke || mode == PaintMode.Fill ) && PenVisible;
      _shapeClip = ( mode == PaintMode.Clip );
      // Clip mode saves the state, so the clip holds until a RestoreState.
      if( _shapeClip )
        SaveState();
      Prepare( _shapeFill, _shapeStroke );
      _semaphore.Select( _pathOperator );
      _shapeMode = true;
    }

    internal void MoveTo( float x, float y )
    {
      _pathOperator.MoveTo( x, Y( y ) );
    }

    internal void LineTo( float x, float y )
    {
      _pathOperator.LineTo( x, Y( y ) );
    }

    internal void CurveTo( float x1, float y1, float x2, float y2, float x3, float y3 )
    {
      _pathOperator.CurveTo( x1, Y( y1 ), x2, Y( y2 ), x3, Y( y3 ) );
    }

    internal void ClosePath()
    {
      _pathOperator.ClosePath();
    }

    internal void EndShape()
    {
      // EndShape without StartShape does nothing.
      if( !_shapeMode )
        return;
      _shapeMode = false;
      _pathOperator.Fill = _shapeFill;
      _pathOperator.Stroke = _shapeStroke;
      _pathOperator.Clip = _shapeClip;
      _pathOperator.Alternate = _alternateFill;
      _pathOperator.OutPath();
    }

    #endregion

    #region Text

    public float CharWidth( char ch )
    {
      // NUL has no width; DrawText also drops trailing NULs.
      if( _pdfFont == null || ch == '\0' )
        return 0.0f;
      // Glyph widths are in thousandths of the font size: 500 at 12 pt gives 6 pt, or 6.9 with
      // simulated bold, plus the character spacing.
      return _pdfFont.GlyphWidth( ch ) * FontSize / 1000.0f * BoldScale + _charSpacing;
    }

    public float StringWidth( string text )
    {
      return ( text == null ) ? 0.0f : StringWidth( text.ToCharArray(), text.Length );
    }

    public float StringWidth( char[] text )
    {
      return ( text == null ) ? 0.0f : StringWidth( text, text.Length );
    }

    public float StringWidth( char[] text, int count )
    {
      float width = 0.0f;

      if( text == null )
        return width;
      for( int i = 0, n = Math.Min( count, text.Length ); i < n; i++ )
        width += CharWidth( text[ i ] );
      return width;
    }

    public void DrawString( float x, float y, string text )
    {
      if( text != null )
        DrawString( x, y, text.ToCharArray(), text.Length );
    }

    public void DrawString( float x, float y, char[] text, int count )
    {
      DrawText( x, y, text, count );
    }

    internal void DrawSolidString( float x, float y, string text )
    {
      if( text != null )
        DrawText( x, y, text.ToCharArray(), text.Length );
    }

    internal void DrawSolidString( float x, float y, char[] text )
    {
      if( text != null )
        DrawText( x, y, text, text.Length );
    }

    internal void DrawSolidString( float x, float y, char[] text, int count )
    {
      DrawText( x, y, text, count );
    }

    internal void TextPosition( float x, float y )
    {
      _textX = x;
      _textY = y;
    }

    internal void ShiftTextPosition( float x, float y )
    {
      _textX += x;
      _textY += y;
    }

    internal void StartUnderline( bool isDouble )
    {
      _underline = true;
      if( isDouble )
        this.IsDoubleUnderline = true;
    }

    internal void EndUnderline( bool isDouble )
    {
      _underline = false;
    }

    internal void StartStrikeout()
    {
      _strikeout = true;
    }

    internal void EndStrikeout()
    {
      _strikeout = false;
    }

    /// <summary>
    /// Text and areas drawn until EndHyperlink open the address when clicked.
    /// </summary>
    internal void StartHyperlink( string uri )
    {
      _linkUri = uri;
      _linkDestination = null;
      _linkActive = !string.IsNullOrEmpty( uri );
    }

    internal void StartHyperlink( Xceed.Pdf.Atoms.Destination destination )
    {
      _linkUri = null;
      _linkDestination = destination;
      _linkActive = ( destination != null );
    }

    internal void EndHyperlink()
    {
      _linkActive = false;
      _linkUri = null;
      _linkDestination = null;
    }

    internal void HyperlinkArea( float x, float y, float width, float height )
    {
      Page page = _arena as Page;

      // Only pages take link annotations, and an empty area adds none.
      if( !_linkActive || page == null || width <= 0.0f || height <= 0.0f )
        return;
      // The annotation rectangle is in PDF coordinates, so its bottom is Y(y + height). With a
      // height of 800, y 100 and height 20 give 680.
      page.Annots.Add( new LinkAnnot( new RectangleF( x, Y( y + height ), width, height ), _linkUri, _linkDestination ) );
    }

    private void DrawText( float x, float y, char[] text, int count )
    {
      if( _pdfFont == null || text == null )
        return;

      count = Math.Min( count, text.Length );
      // Trailing NULs are neither drawn nor measured.
      while( count > 0 && text[ count - 1 ] == '\0' )
        count--;
      if( count <= 0 )
        return;

      float size = FontSize;
      float ascent = _pdfFont.Ascent * size;
      float top = y + _offsetY;
      // y is the top of the text. With a 12 pt font of ascent 0.9, the baseline is 10.8 below it.
      float baseline = top + ascent;
      float width = StringWidth( text, count );

      if( BrushVisible )
      {
        // Applied before the text operator is selected, since applying it selects the state
        // operator.
        ApplyOpacity();

        // A text block that is not open, or a state change since the last text, forces the font,
        // matrix and spacing to be written again.
        bool reset = !_textOperator.Active || _textReset;

        _semaphore.Select( _textOperator );
        if( reset )
        {
          _textOperator.ForceApplyFont();
          _textOperator.ForseApplyMatrix();
          _appliedCharSpacing = float.NaN;
          _textReset = false;
        }
        _pdfFont.Size = size;
        _pdfFont.Style = FontStyle;
        _textOperator.Font( _pdfFont, _pdfFont.InternalStyle );

        Color color = _brush.Color;

        _textOperator.FillColor( color.R / 255.0f, color.G / 255.0f, color.B / 255.0f );
        if( _charSpacing != _appliedCharSpacing )
        {
          _textOperator.CharSpacing( _charSpacing );
          _appliedCharSpacing = _charSpacing;
        }
        _textOperator.Position( x, Y( baseline ) );
        _textOperator.OutText( text, count );

        // Lines under and through the text, in the text colour.
        float thickness = Math.Max( size / 18.0f, 0.5f );

        if( _underline )
        {
          // Arena y grows downward: the underline sits 0.1 size below the baseline, and the
          // strikeout 0.3 size above it. A double line adds a second one two thicknesses further
          // out.
          Rule( x, baseline + size * 0.1f, width, thickness );
          if( this.IsDoubleUnderline )
            Rule( x, baseline + size * 0.1f + 2 * thickness, width, thickness );
        }
        if( _strikeout )
        {
          Rule( x, baseline - size * 0.3f, width, thickness );
          if( this.IsDoubleStrikeThrough )
            Rule( x, baseline - size * 0.3f - 2 * thickness, width, thickness );
        }
      }

      // The link area covers the text even when the brush is transparent.
      HyperlinkArea( x, top, width, _pdfFont.Height * size );
      // The position moves to the end of the text, at its top, not its baseline.
      _textX = x + width;
      _textY = top;
    }

    private void Rule( float x, float y, float width, float thickness )
    {
      // Rules take the brush colour, the colour of the text.
      Color color = _brush.Color;

      _semaphore.Select( _pathOperator );
      _pathOperator.FillColor( color.R / 255.0f, color.G / 255.0f, color.B / 255.0f );
      RectanglePath( x, y - thickness / 2.0f, width, thickness );
      _pathOperator.Fill = true;
      _pathOperator.Stroke = false;
      _pathOperator.OutPath();
    }

    #endregion

    #region Images and templates

    public void DrawImage( Xceed.Drawing.Image image, float x, float y, float width, float height )
    {
      DrawImage( image, new JPEGImageCompressor(), x, y, width, height, Color.Transparent );
    }

    public void DrawImage( Xceed.Drawing.Image image, ImageCompressor compressor, float x, float y, float width, float height )
    {
      DrawImage( image, compressor, x, y, width, height, Color.Transparent );
    }

    /// <summary>
    /// Draws the image stretched over the rectangle; pixels of transparentColor (unless it is
    /// Transparent itself) are not painted.
    /// </summary>
    public void DrawImage( Xceed.Drawing.Image image, ImageCompressor compressor, float x, float y, float width, float height, Color transparentColor )
    {
      if( image == null || compressor == null )
        return;

      // A masked image is not shared with the unmasked uses of the same picture.
      Image pdfImage = _arena.Image( image, compressor, transparentColor.A == 0 );

      if( pdfImage == null )
        return;
      if( transparentColor.A != 0 )
        pdfImage.MaskColor = transparentColor;

      ApplyOpacity();
      _semaphore.Select( _stateOperator );
      // Position and Size change the transformation; the save and restore keep that from reaching
      // later drawing.
      _stateOperator.Save();
      _semaphore.Select( _imageOperator );
      // An image is placed by its lower left corner in PDF space.
      _imageOperator.Position( x, Y( y + height ) );
      _imageOperator.Size( width, height );
      _imageOperator.OutImage( pdfImage );
      _semaphore.Select( _stateOperator );
      _stateOperator.Restore();
      _textReset = true;
      HyperlinkArea( x, y, width, height );
    }

    /// <summary>
    /// Draws a template with its top left corner at (x, y).
    /// </summary>
    public void DrawTemplate( Template template, float x, float y )
    {
      // A template is never drawn into itself.
      if( template == null || object.ReferenceEquals( template, _arena ) )
        return;

      _arena.RegisterTemplate( template );
      _semaphore.Select( _stateOperator );
      _stateOperator.Save();
      _semaphore.Select( _templateOperator );
      _templateOperator.Position( x, Y( y + template.Height ) );
      _templateOperator.OutTemplate( template );
      _semaphore.Select( _stateOperator );
      _stateOperator.Restore();
      _textReset = true;
    }

    /// <summary>
    /// Draws a layout shape moved (and scaled) into the rectangle.
    /// </summary>
    internal void DrawShape( float x, float y, float width, float height, Xceed.Pdf.Layout.Shape.Shape shape )
    {
      if( shape == null )
        return;

      PointF view = shape.ClientToView( 0.0f, 0.0f );
      // A side is scaled only when both sizes are positive; otherwise its scale is 1.
      float sx = ( shape.Width > 0.0f && width > 0.0f ) ? width / shape.Width : 1.0f;
      float sy = ( shape.Height > 0.0f && height > 0.0f ) ? height / shape.Height : 1.0f;
      float h = _arena.Height;

      SaveState();
      // Maps the shape's client origin to (x, y). With sx 2, a point 5 units right of the origin
      // lands at x + 10. The y term undoes the Y flip on both sides.
      Transform( new Matrix( sx, 0.0f, 0.0f, sy, x - view.X * sx, h - y - ( h - view.Y ) * sy ) );
      shape.Draw( this );
      RestoreState();
    }

    #endregion

    /// <summary>
    /// Writes the operator still open into the content stream.
    /// </summary>
    internal void Flush()
    {
      // Selecting nothing closes the open operator.
      _semaphore.Select( null );
    }

    #region Private

    private float Y( float y )
    {
      // Arena y grows downward and PDF y upward: with a height of 792, y 100 becomes 692.
      return _arena.Height - y;
    }

    private float FontSize
    {
      get
      {
        if( _font != null )
          return _font.Size;
        if( _localFont != null )
          return _localFont.Size;
        return 0.0f;
      }
    }

    private FontStyle FontStyle
    {
      get
      {
        if( _font != null )
          return _font.Style;
        if( _localFont != null )
          return _localFont.Style;
        return FontStyle.Regular;
      }
    }

    /// <summary>
    /// Bold asked of a face that is not bold is drawn 15% wider.
    /// </summary>
    private float BoldScale
    {
      get
      {
        if( _pdfFont != null && ( FontStyle & FontStyle.Bold ) != 0 && ( _pdfFont.InternalStyle & FontStyle.Bold ) == 0 )
          return 1.15f;
        return 1.0f;
      }
    }

    private bool PenVisible
    {
      get
      {
        // Only an alpha of 0 counts. Other alphas are not applied; only Opacity makes drawing
        // translucent.
        return ( _pen != null ) && ( _pen.Color.A != 0 );
      }
    }

    private bool BrushVisible
    {
      get
      {
        return ( _brush != null ) && ( _brush.Color.A != 0 );
      }
    }

    private bool Embed( string fontName )
    {
      Document document = _arena.Document;

      // Without a document, nothing is embedded.
      if( document == null || fontName == null )
        return false;
      if( ( document.Options & DocumentOption.EmbedBasicFonts ) == DocumentOption.EmbedBasicFonts )
        return true;
      // The basic font list is checked in lower case.
      return !document.CheckBasicFont( fontName.ToLowerInvariant() );
    }

    /// <summary>
    /// Sets up a painting call; false when it would paint nothing. Inside a shape it only selects
    /// the path operator.
    /// </summary>
    private bool Begin( bool fill, bool stroke )
    {
      // Inside a shape, colours and opacity were already set by StartShape.
      if( _shapeMode )
        return true;

      fill = fill && BrushVisible;
      stroke = stroke && PenVisible;
      if( !fill && !stroke )
        return false;
      Prepare( fill, stroke );
      return true;
    }

    private void End( bool fill, bool stroke )
    {
      if( _shapeMode )
        return;
      _pathOperator.Fill = fill && BrushVisible;
      _pathOperator.Stroke = stroke && PenVisible;
      _pathOperator.Alternate = _alternateFill;
      _pathOperator.OutPath();
    }

    private void Prepare( bool fill, bool stroke )
    {
      ApplyOpacity();
      _semaphore.Select( _pathOperator );

      if( stroke )
      {
        Color color = _pen.Color;
        float width = _pen.Width;

        _pathOperator.StrokeColor( color.R / 255.0f, color.G / 255.0f, color.B / 255.0f );
        _pathOperator.LineWidth( width );
        _pathOperator.LinePattern( DashPattern( _pen ) );
      }
      if( fill )
      {
        // A brush that is not solid paints with a pattern. If none is returned, its colour is
        // used.
        Pattern pattern = ( _brush is SolidBrush ) ? null : _arena.Pattern( _brush );

        if( pattern != null )
          _pathOperator.FillPattern( pattern );
        else
        {
          Color color = _brush.Color;

          _pathOperator.FillColor( color.R / 255.0f, color.G / 255.0f, color.B / 255.0f );
        }
      }
    }

    private static Defs.PenStyle DashPattern( Pen pen )
    {
      // Dash lengths scale with the pen width, with a floor of 1: width 2 with Dash gives [6 2],
      // and width 0.5 gives [3 1].
      float w = Math.Max( pen.Width, 1.0f );

      switch( pen.DashStyle )
      {
        case DashStyle.Dash:
          return new Defs.PenStyle( new float[] { 3 * w, w }, 0.0f );
        case DashStyle.Dot:
          return new Defs.PenStyle( new float[] { w, w }, 0.0f );
        case DashStyle.DashDot:
          return new Defs.PenStyle( new float[] { 3 * w, w, w, w }, 0.0f );
        case DashStyle.DashDotDot:
          return new Defs.PenStyle( new float[] { 3 * w, w, w, w, w, w }, 0.0f );
        case DashStyle.Custom:
          if( pen.DashPattern != null && pen.DashPattern.Length > 0 )
          {
            float[] pattern = new float[ pen.DashPattern.Length ];

            for( int i = 0; i < pattern.Length; i++ )
              pattern[ i ] = pen.DashPattern[ i ] * w;
            return new Defs.PenStyle( pattern, 0.0f );
          }
          return null;
        default:
          return null;
      }
    }

    private void ApplyOpacity()
    {
      // An extended state is written only when the requested opacity differs from the applied one.
      if( _strokeOpacity == _appliedStrokeOpacity && _nonstrokeOpacity == _appliedNonstrokeOpacity )
        return;

      GraphicsState state = new GraphicsState();

      state.StrokeOpacity = _strokeOpacity;
      state.NonstrokeOpacity = _nonstrokeOpacity;

      ExtGState extGState = _arena.ExtGState( state );

      _semaphore.Select( _stateOperator );
      _stateOperator.Apply( extGState );
      _appliedStrokeOpacity = _strokeOpacity;
      _appliedNonstrokeOpacity = _nonstrokeOpacity;
    }

    private void RectanglePath( float x, float y, float width, float height )
    {
      _pathOperator.MoveTo( x, Y( y ) );
      _pathOperator.LineTo( x + width, Y( y ) );
      _pathOperator.LineTo( x + width, Y( y + height ) );
      _pathOperator.LineTo( x, Y( y + height ) );
      _pathOperator.ClosePath();
    }

    private void PolygonPath( PointF[] points, bool close )
    {
      _pathOperator.MoveTo( points[ 0 ].X, Y( points[ 0 ].Y ) );
      for( int i = 1; i < points.Length; i++ )
        _pathOperator.LineTo( points[ i ].X, Y( points[ i ].Y ) );
      if( close )
        _pathOperator.ClosePath();
    }

    private void EllipsePath( float x, float y, float width, float height )
    {
      float rx = width / 2.0f;
      float ry = height / 2.0f;
      float cx = x + rx;
      float cy = y + ry;
      float kx = rx * Kappa;
      float ky = ry * Kappa;

      _pathOperator.MoveTo( cx + rx, Y( cy ) );
      _pathOperator.CurveTo( cx + rx, Y( cy + ky ), cx + kx, Y( cy + ry ), cx, Y( cy + ry ) );
      _pathOperator.CurveTo( cx - kx, Y( cy + ry ), cx - rx, Y( cy + ky ), cx - rx, Y( cy ) );
      _pathOperator.CurveTo( cx - rx, Y( cy - ky ), cx - kx, Y( cy - ry ), cx, Y( cy - ry ) );
      _pathOperator.CurveTo( cx + kx, Y( cy - ry ), cx + rx, Y( cy - ky ), cx + rx, Y( cy ) );
      _pathOperator.ClosePath();
    }

    private void PiePath( float x, float y, float width, float height, float startAngle, float endAngle )
    {
      // The pie starts at the centre, and the arc joins it with a line.
      _pathOperator.MoveTo( x + width / 2.0f, Y( y + height / 2.0f ) );
      ArcPath( x, y, width, height, startAngle, endAngle - startAngle, false );
      _pathOperator.ClosePath();
    }

    /// <summary>
    /// Bezier segments of at most 90 degrees along the ellipse; the first point is moved to
    /// (move) or joined with a line.
    /// </summary>
    private void ArcPath( float x, float y, float width, float height, float startAngle, float sweepAngle, bool move )
    {
      double rx = width / 2.0;
      double ry = height / 2.0;
      double cx = x + rx;
      double cy = y + ry;
      // One segment per 90 degrees or less: 90 gives 1, 91 gives 2 and 360 gives 4. The 1e-6 keeps
      // float noise just above 90 from adding a segment, and a zero sweep still gives 1 segment.
      int segments = Math.Max( 1, ( int )Math.Ceiling( Math.Abs( sweepAngle ) / 90.0 - 1e-6 ) );
      double step = sweepAngle / segments * Math.PI / 180.0;
      double t = startAngle * Math.PI / 180.0;
      // For a 90 degree step, k is about 0.5523, the same as Kappa.
      double k = 4.0 / 3.0 * Math.Tan( step / 4.0 );

      float x0 = ( float )( cx + rx * Math.Cos( t ) );
      float y0 = ( float )( cy + ry * Math.Sin( t ) );

      if( move )
        _pathOperator.MoveTo( x0, Y( y0 ) );
      else
        _pathOperator.LineTo( x0, Y( y0 ) );

      for( int i = 0; i < segments; i++ )
      {
        double t2 = t + step;
        // The control points lie along the tangents at both ends, scaled by k and the radii.
        double c1x = cx + rx * Math.Cos( t ) - k * rx * Math.Sin( t );
        double c1y = cy + ry * Math.Sin( t ) + k * ry * Math.Cos( t );
        double c2x = cx + rx * Math.Cos( t2 ) + k * rx * Math.Sin( t2 );
        double c2y = cy + ry * Math.Sin( t2 ) - k * ry * Math.Cos( t2 );
        double ex = cx + rx * Math.Cos( t2 );
        double ey = cy + ry * Math.Sin( t2 );

        _pathOperator.CurveTo( ( float )c1x, Y( ( float )c1y ), ( float )c2x, Y( ( float )c2y ), ( float )ex, Y( ( float )ey ) );
        t = t2;
      }
    }

    private Arena _arena;
    private Semaphore _semaphore;
    private PathOperator _pathOperator;
    private TextOperator _textOperator;
    private StateOperator _stateOperator;
    private ImageOperator _imageOperator;
    private TemplateOperator _templateOperator;

    private Pen _pen;
    private Brush _brush;
    private Xceed.Drawing.Font _font;
    private LocalFont _localFont;
    private Xceed.Pdf.Font _pdfFont;
    private float _charSpacing;
    private float _wordSpacing;
    private float _strokeOpacity;
    private float _nonstrokeOpacity;
    private float _appliedStrokeOpacity;
    private float _appliedNonstrokeOpacity;
    private float _appliedCharSpacing;
    private System.Collections.Generic.Stack<float[]> _opacities;
    private bool _alternateFill;
    private float _offsetY;
    private bool _textReset;
    private float _textX;
    private float _textY;

    private bool _shapeMode;
    private bool _shapeFill;
    private bool _shapeStroke;
    private bool _shapeClip;

    private bool _underline;
    private bool _strikeout;
    private string _linkUri;
    private Xceed.Pdf.Atoms.Destination _linkDestination;
    private bool _linkActive;

    #endregion
  }
}
