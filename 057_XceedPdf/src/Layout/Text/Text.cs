/*
 * Collects characters, images and shapes as atoms, lays them out into lines, and draws those lines
 * with per-run styling, borders, tab leaders and hyperlink areas. AddContent and AddRichContent
 * only append atoms. Measure turns the atoms into units with Utils.ComposeUnits and breaks them
 * into lines with ComposeLines, which also inserts separators around blocked regions and resolves
 * tab widths. Measure then drops lines that overflow a fixed height, sizes the block when its
 * height is free, computes the vertical offset, trims the last line and aligns the lines
 * horizontally. Draw reads the stored lines, so Measure must run before Draw; DropLayout discards
 * them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xceed.Pdf.Layout.Shape;
using Xceed.Pdf.Layout.Text.Atoms;
using Xceed.Pdf.Layout.Text.Blocks;
using Xceed.Pdf.Utils;
using Image = System.Drawing.Image;

namespace Xceed.Pdf.Layout.Text
{
    public class Text : Block, IText
    {
        #region static members
        /// <summary>
        /// Backing field for DefaultStyle; it stays null until the getter first runs.
        /// </summary>
        private static Style _defaultStyle;
        #endregion
        #region public static members
        /// <summary>
        /// Fallback style used whenever AddContent receives a null style: Calibri 10 with a black
        /// brush and a 1-unit black pen, created on first access and then shared by every instance.
        /// </summary>
        public static Style DefaultStyle
        {
            get
            {
                if( _defaultStyle == null )
                {
                    _defaultStyle = new Style( new Font( "Calibri", 10 ), new SolidBrush( Color.Black ), new Pen( Color.Black, 1 ) );
                }
                return _defaultStyle;
            }
        }
        #endregion
        #region internal static members
        #region internal static properties
        /// <summary>
        /// A single HTMLReader is created on first use and reused by every Text instance that calls
        /// AddRichContent.
        /// </summary>
        internal static HTMLReader HTMLReader
        {
            get
            {
                if( _htmlReader == null )
                {
                    _htmlReader = new HTMLReader();
                }
                return _htmlReader;
            }
        }
        #endregion
        #endregion
        private static HTMLReader _htmlReader;
        #region members
        /// <summary>
        /// Horizontal alignment passed to ComposeLines and Utils.Align; it also decides where the
        /// first line's indent is applied and how wrapped-object separators are sized.
        /// </summary>
        private TextAlignment _alignment;
        /// <summary>
        /// Extra vertical space placed after every line except the last, as GetLineInterval shows.
        /// </summary>
        private float _interval;
        private Indents _indents;
        /// <summary>
        /// Raw content in insertion order; Measure recomposes it from scratch each time, so the
        /// atoms are never consumed.
        /// </summary>
        private AtomCollection _atoms;
        /// <summary>
        /// Result of the last Measure; null before the first Measure and after DropLayout.
        /// </summary>
        private LineCollection _lines;
        private VerticalAlignment _verticalAlignment;
        private StringTrimming _trimming;
        /// <summary>
        /// When true, Measure discards the line that crosses a fixed height instead of keeping it
        /// partly visible.
        /// </summary>
        private bool _clipPartialLines;
        private bool _multiLine;
        /// <summary>
        /// Border of the bordered run being drawn, set when its left side is drawn and reset to
        /// null once DrawSideBorder draws its right side.
        /// </summary>
        private Border _activeBorder;
        /// <summary>
        /// Style of the latest string AddContent call; Trim uses it to style the ellipsis. The char
        /// overload does not update it.
        /// </summary>
        private Style _lastStyle;
        /// <summary>
        /// Cleared by ComposeLines when single-line text overflows and by Measure when lines exceed
        /// a fixed height; while it stays true Trim does nothing.
        /// </summary>
        private bool _allTextFit = true;
        /// <summary>
        /// Vertical offset from AlignVertical, added to the starting y of the first line in Draw.
        /// </summary>
        private float _yPosAlignDelta = 0.0F;
        private bool _keepWithNext;
        /// <summary>
        /// Rectangles that text must flow around, in the same coordinates as Left and Top; each
        /// tuple's bool selects how AddWrappedObjectSeparator computes the separator height.
        /// </summary>
        private List<Tuple<bool, RectangleF>> _blockedRegions;
        #endregion
        #region constructors
        /// <summary>
        /// Defaults: left and top alignment, no line interval, word trimming, multi-line layout, no
        /// clipping of partial lines, and no lines until Measure runs.
        /// </summary>
        public Text()
        {
            Licenser.VerifyLicense();

            _alignment = TextAlignment.Left;
            _interval = 0;
            _indents = new Indents();
            _atoms = new AtomCollection();
            _lines = null;
            _verticalAlignment = VerticalAlignment.Top;
            _trimming = StringTrimming.Word;
            _clipPartialLines = false;
            _multiLine = true;
            _lastStyle = null;
        }

        /// <summary>
        /// The list is kept by reference, so later changes by the caller affect layout, and
        /// ClearBlockedRegions empties the caller's list as well.
        /// </summary>
        public Text( List<Tuple<bool, RectangleF>> blockedRegions )
            : this()
        {
            _blockedRegions = blockedRegions;
        }
        #endregion
        #region public properties
        public TextAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                _alignment = value;
            }
        }

        public float Interval
        {
            get
            {
                return _interval;
            }
            set
            {
                _interval = value;
            }
        }

        /// <summary>
        /// First, Left and Right indents, read by ComposeLines, Trim and Align; the instance is
        /// fixed, so only its values change.
        /// </summary>
        public Indents Indents
        {
            get
            {
                return _indents;
            }
        }

        public bool KeepWithNext
        {
            get
            {
                return _keepWithNext;
            }
            set
            {
                _keepWithNext = value;
            }
        }

        public AtomCollection Atoms
        {
            get
            {
                return _atoms;
            }
        }

        /// <summary>
        /// Null until Measure has run and again after DropLayout.
        /// </summary>
        public LineCollection Lines
        {
            get
            {
                return _lines;
            }
        }
        #endregion
        #region internal properties
        internal VerticalAlignment VerticalAlignment
        {
            get
            {
                return _verticalAlignment;
            }
            set
            {
                _verticalAlignment = value;
            }
        }
        #endregion

        internal StringTrimming Trimming
        {
            get
            {
                return _trimming;
            }
            set
            {
                // Trim has no branch for path ellipsis, so EllipsisPath is stored as
                // EllipsisCharacter and trims the last line character by character.
                if( value == StringTrimming.EllipsisPath )
                {
                    value = StringTrimming.EllipsisCharacter;
                }
                _trimming = value;
            }
        }

        /// <summary>
        /// Only takes effect when the height is fixed and the lines do not all fit.
        /// </summary>
        internal bool ClipPartialLines
        {
            get
            {
                return _clipPartialLines;
            }
            set
            {
                _clipPartialLines = value;
            }
        }

        /// <summary>
        /// When false, ComposeLines stops at the first unit that overflows the width and the rest
        /// of the content is dropped.
        /// </summary>
        internal bool MultiLine
        {
            get
            {
                return _multiLine;
            }
            set
            {
                _multiLine = value;
            }
        }
        #region public members
        #region AddContent
        /// <summary>
        /// Uses the block's current _style; AddContent replaces a null style with DefaultStyle.
        /// </summary>
        public void AddContent( char ch )
        {
            AddContent( ch, _style, null );
        }

        public void AddContent( char ch, Style style )
        {
            AddContent( ch, style, null );
        }

        public void AddContent( char ch, Hyperlink hyperlink )
        {
            AddContent( ch, _style, hyperlink );
        }

        /// <summary>
        /// A null style falls back to DefaultStyle, and the atom is appended after all earlier
        /// content.
        /// </summary>
        public void AddContent( char ch, Style style, Hyperlink hyperlink )
        {
            if( style == null )
            {
                style = DefaultStyle;
            }
            // Content newlines are stored as '\r', which keeps '\n' atoms for the end-of-paragraph
            // marks made by AddEOP.
            if( ch == '\n' )
            {
                ch = '\r';
            }
            CharAtom atom = new CharAtom( ch, style, hyperlink );
            _atoms.Add( atom );
        }

        /// <summary>
        /// The char array overloads copy the array into a string and go through the string path, so
        /// they share its newline handling.
        /// </summary>
        public void AddContent( char[] text )
        {
            AddContent( new string( text ), _style, null );
        }

        public void AddContent( char[] text, Style style )
        {
            AddContent( new string( text ), style, null );
        }

        public void AddContent( char[] text, Hyperlink hyperlink )
        {
            AddContent( new string( text ), _style, hyperlink );
        }

        public void AddContent( char[] text, Style style, Hyperlink hyperlink )
        {
            AddContent( new string( text ), style, hyperlink );
        }

        public void AddContent( string text )
        {
            AddContent( text, _style, null );
        }

        public void AddContent( string text, Style style )
        {
            AddContent( text, style, null );
        }

        public void AddContent( string text, Hyperlink hyperlink )
        {
            AddContent( text, _style, hyperlink );
        }

        /// <summary>
        /// Adds one CharAtom per character after the newline conversion; null text returns before
        /// anything changes, while an empty string adds no atoms but still updates _lastStyle.
        /// </summary>
        public void AddContent( string text, Style style, Hyperlink hyperlink )
        {
            if( text == null )
            {
                return;
            }

            if( style == null )
            {
                style = DefaultStyle;
            }
            _lastStyle = style;

            // "\r\n" is replaced before lone "\n" so each Windows pair becomes a single '\r';
            // reversing the order would turn it into two breaks. For example "a\r\nb" yields the
            // three atoms 'a', '\r', 'b'.
            text = text.Replace( "\r\n", "\r" );
            text = text.Replace( "\n", "\r" );

            for( int i = 0, j = text.Length; i < j; i++ )
            {
                CharAtom atom = new CharAtom( text[ i ], style, hyperlink );
                _atoms.Add( atom );
            }
        }

        /// <summary>
        /// Passes 0 for width and height, bottom alignment, no compressor and no hyperlink to the
        /// full overload.
        /// </summary>
        public void AddContent( Image image )
        {
            AddContent( image, 0, 0, ImageAlignment.Bottom, null );
        }

        public void AddContent( Image image, float width, float height )
        {
            AddContent( image, width, height, ImageAlignment.Bottom, null );
        }

        public void AddContent( Image image, ImageAlignment alignment )
        {
            AddContent( image, 0, 0, alignment, null );
        }

        public void AddContent( Image image, float width, float height, ImageAlignment alignment )
        {
            AddContent( image, width, height, alignment, null );
        }

        /// <summary>
        /// Images are stored as ImageAtom; ComposeUnits later turns them into Image units that
        /// ComposeLines treats separately from text when setting line height.
        /// </summary>
        public void AddContent( Image image, float width, float height, ImageAlignment alignment, Hyperlink hyperlink )
        {
            ImageAtom atom = new ImageAtom( image, width, height, alignment, null, hyperlink );
            _atoms.Add( atom );
        }

        /// <summary>
        /// This overload sets a compressor but always uses bottom alignment and no hyperlink.
        /// </summary>
        public void AddContent( Image image, float width, float height, ImageCompressor compressor )
        {
            ImageAtom atom = new ImageAtom( image, width, height, ImageAlignment.Bottom, compressor, null );
            _atoms.Add( atom );
        }

        public void AddContent( Image image, float width, float height, ImageAlignment alignment, ImageCompressor compressor, Hyperlink hyperlink )
        {
            ImageAtom atom = new ImageAtom( image, width, height, alignment, compressor, hyperlink );
            _atoms.Add( atom );
        }

        /// <summary>
        /// Shapes become ShapeAtom and follow the same layout path as images.
        /// </summary>
        public void AddContent( Shape.Shape shape, float width, float height )
        {
            AddContent( shape, width, height, ImageAlignment.Bottom, null );
        }

        public void AddContent( Shape.Shape shape, float width, float height, ImageAlignment alignment, Hyperlink hyperlink )
        {
            ShapeAtom atom = new ShapeAtom( shape, width, height, alignment, hyperlink );
            _atoms.Add( atom );
        }
        #endregion
        #region AddRichContent
        public void AddRichContent( char[] text )
        {
            AddRichContent( new string( text ) );
        }

        /// <summary>
        /// The shared HTMLReader receives this instance and adds the parsed content to it, so rich
        /// and plain content can be mixed in one block.
        /// </summary>
        public void AddRichContent( string text )
        {
            HTMLReader.Read( this, text );
        }
        #endregion
        /// <summary>
        /// Appends a '\n' atom with the block's _style as it is; unlike AddContent there is no
        /// DefaultStyle fallback here.
        /// </summary>
        public void AddEOP()
        {
            CharAtom atom = new CharAtom( '\n', _style );
            _atoms.Add( atom );
        }

        /// <summary>
        /// Renders the measured lines inside a clip around the block: background first, then every
        /// unit of every line at its computed position, then the block borders. Styling state is
        /// carried across units through a Helper, and bordered runs are tracked in _activeBorder so
        /// left and right side strokes pair up.
        /// </summary>
        public override void Draw( Graphics graphics )
        {
            GraphicsState state = graphics.State;

            IEnumerable<Line> drawnLines = _lines.Buffer.Where( buffer => buffer != null );
            // Shifts the origin left by the most negative line indent so the clip and background
            // also cover lines that start before the client edge. For indents of -5 and 10 the
            // shift is Math.Min(0, -5) = -5; with no lines it is 0.
            PointF location = this.ClientToView( drawnLines.Count() > 0 ? Math.Min( 0, drawnLines.Min( buffer => buffer.Indent ) ) : 0, 0 );
            float x = location.X;
            float y = location.Y;
            // The clip grows by the border distances on each side; RestoreClip at the end of the
            // method removes it.
            graphics.SaveClip( x - _borders.Left.Distance, y - _borders.Top.Distance, _width + _borders.Left.Distance + _borders.Right.Distance, _height + _borders.Top.Distance + _borders.Bottom.Distance );

            Block.DrawBackground( graphics, x, y, _width, _height, _backColor );

            if( _lines != null )
            {
                // One helper serves the whole text, so underline, strikeout and hyperlink spans
                // can run across units and lines; any still open are closed after the last line.
                Utils.Helper helper = new Utils.Helper();

                // Pen start inside the block: half the left border width plus left padding, and
                // for y also the top border distance and the vertical alignment offset.
                float xPos = ( _borders.Left.Width / 2 ) + _paddings.Left;
                float yPos = _borders.Top.Width / 2 + _borders.Top.Distance + _paddings.Top + _yPosAlignDelta;
                PointF position = this.ClientToView( xPos, yPos );
                xPos = position.X;
                yPos = position.Y;

                for( int lineIndex = 0, lineCount = _lines.Size; lineIndex < lineCount; lineIndex++ )
                {
                    Line line = _lines[ lineIndex ];

                    UnitCollection units = line.Units;
                    float ascent = line.Ascent;
                    // The line indent moves the pen for this line only, because xPos is reset to
                    // position.X once the line is done.
                    xPos += line.Indent;

                    for( int unitIndex = 0, unitCount = units.Size; unitIndex < unitCount; unitIndex++ )
                    {
                        Unit unit = units[ unitIndex ];

                        switch( unit.Type )
                        {
                            case UnitType.Word:
                                {
                                    // A word is drawn brick by brick; each brick is a run of the
                                    // word with its own style and hyperlink.
                                    Word word = ( Word )unit;
                                    BrickCollection bricks = word.Bricks;
                                    Brick brick = null;

                                    float xBrickPos = xPos;
                                    // yBrickPos is the line's baseline; subtracting each brick's
                                    // ascent gives its top, so bricks of different sizes share one
                                    // baseline. With line ascent 10 and brick ascent 7 the brick
                                    // top is 3 below the line top.
                                    float yBrickPos = yPos + ascent;
                                    // The word's extra width is added to the width of each brick's
                                    // background, highlight and top/bottom border, and is skipped
                                    // after the last brick.
                                    float extraWith = word.ExtraWidth;

                                    for( int brickIndex = 0, brickCount = bricks.Size; brickIndex < brickCount; brickIndex++ )
                                    {
                                        brick = bricks[ brickIndex ];

                                        // Sets font, brush and decoration state for this brick
                                        // before anything of it is drawn.
                                        helper.Update( graphics, brick.Style, brick.Hyperlink );

                                        if( brick.Style.Shading != Color.Transparent )
                                        {
                                            // Brush and pen are saved and restored around the fill
                                            // so the ones helper.Update set for this brick are in
                                            // place again for DrawSolidString.
                                            Brush saveBrush = graphics.Brush;
                                            Pen savePen = graphics.Pen;
                                            Block.DrawBackground( graphics, xBrickPos, yBrickPos - brick.Ascent, graphics.StringWidth( brick.Text.Buffer ) + extraWith, brick.Height, brick.Style.Shading );
                                            graphics.Brush = saveBrush;
                                            graphics.Pen = savePen;
                                        }

                                        // Highlight is filled after shading, so where both are set
                                        // the highlight covers the shading.
                                        if( brick.Style.Highlight != Color.Transparent )
                                        {
                                            Brush saveBrush = graphics.Brush;
                                            Pen savePen = graphics.Pen;
                                            Block.DrawBackground( graphics, xBrickPos, yBrickPos - brick.Ascent, graphics.StringWidth( brick.Text.Buffer ) + extraWith, brick.Height, brick.Style.Highlight );
                                            graphics.Brush = saveBrush;
                                            graphics.Pen = savePen;
                                        }

                                        if( brick.Style.Border != null )
                                        {
                                            // The first bordered brick of a run draws the left
                                            // side and records the border; later bricks of the
                                            // same run skip this, and the pen moves half a border
                                            // width so text clears the stroke.
                                            if( _activeBorder == null )
                                            {
                                                _activeBorder = brick.Style.Border;
                                                DrawSideBorder( true, graphics, xBrickPos, yBrickPos - brick.Ascent, brick.Style.Border.Width + extraWith, brick.Height + brick.Style.Border.Width + extraWith );
                                                xBrickPos += brick.Style.Border.Width / 2;
                                            }

                                            // Each bordered brick draws only its top and bottom
                                            // edges; side strokes come from DrawSideBorder when a
                                            // run starts or ends.
                                            Borders border = new Borders();
                                            border.Top = brick.Style.Border;
                                            border.Bottom = brick.Style.Border;
                                            Block.DrawBorders( graphics, xBrickPos, yBrickPos - brick.Ascent, brick.Width + extraWith, brick.Height, border );
                                        }

                                        graphics.DrawSolidString( xBrickPos, yBrickPos - brick.Ascent, brick.Text.Buffer, brick.Text.Size );
                                        // Brick width alone moves the pen; the extra width is
                                        // handled after the last brick.
                                        xBrickPos += brick.Width;

                                        if( brick.Style.Border != null )
                                        {
                                            // The run ends here if the next brick in the same word
                                            // has no border.
                                            if( brickIndex + 1 < brickCount && bricks[ brickIndex + 1 ].Style.Border == null )
                                            {
                                                DrawSideBorder( false, graphics, xBrickPos, yBrickPos - brick.Ascent, 1, brick.Height + brick.Style.Border.Width );
                                                xBrickPos += brick.Style.Border.Width / 2;
                                            }
                                            else
                                            {
                                                // Otherwise the next unit on the line decides
                                                // whether the right side is drawn.
                                                Unit nextUnit = ( unitIndex + 1 < unitCount ) ? units[ unitIndex + 1 ] : null;

                                                // The last unit on a line always closes the run so
                                                // its right side is drawn on this line.
                                                if( nextUnit == null )
                                                {
                                                    DrawSideBorder( false, graphics, xBrickPos, yBrickPos - brick.Ascent, 1, brick.Height + brick.Style.Border.Width );
                                                    xBrickPos += brick.Style.Border.Width / 2;
                                                }
                                                else
                                                {
                                                    Word nextWord = nextUnit as Word;
                                                    if( nextWord != null && nextWord.Bricks.Size > 0 && nextWord.Bricks[ 0 ].Style.Border == null )
                                                    {
                                                        DrawSideBorder( false, graphics, xBrickPos, yBrickPos - brick.Ascent, 1, brick.Height + brick.Style.Border.Width );
                                                        xBrickPos += brick.Style.Border.Width / 2;
                                                    }

                                                    // A following separator without a border also ends
                                                    // the run; a bordered separator keeps it open.
                                                    Separator nextSeparator = nextUnit as Separator;
                                                    if( nextSeparator != null && nextSeparator.Style.Border == null )
                                                    {
                                                        DrawSideBorder( false, graphics, xBrickPos, yBrickPos - brick.Ascent, 1, brick.Height + brick.Style.Border.Width );
                                                        xBrickPos += brick.Style.Border.Width / 2;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    // The gap left by the extra width is skipped by moving the
                                    // text position, and while a hyperlink is open it also becomes
                                    // clickable, but only for active units, not trailing ones past
                                    // ActiveCount.
                                    if( brick != null && extraWith > 0 )
                                    {
                                        yBrickPos -= brick.Ascent;
                                        graphics.TextPosition( xBrickPos, yBrickPos );
                                        graphics.ShiftTextPosition( extraWith, 0 );

                                        if( helper.HyperlinkStarted && unitIndex < line.ActiveCount )
                                        {
                                            graphics.HyperlinkArea( xBrickPos, yBrickPos, extraWith, brick.Height );
                                        }
                                    }

                                    break;
                                }
                            case UnitType.Separator:
                                {
                                    // Separators draw no glyphs themselves; they place their top
                                    // at the line baseline minus their own ascent and then only
                                    // move the text position.
                                    Separator separator = ( Separator )unit;

                                    helper.Update( graphics, separator.Style, separator.Hyperlink );

                                    float xSeparatorPos = xPos;
                                    float ySeparatorPos = yPos + ascent - separator.Ascent;

                                    // if separator is a TabSeparator, draw position if there is
                                    if( separator is TabSeparator )
                                    {
                                        DrawTabStopPosition( ( TabSeparator )separator, xSeparatorPos, ySeparatorPos, graphics );
                                    }

                                    // A NaN width counts as zero for backgrounds, borders and the
                                    // position advance.
                                    float w = double.IsNaN( separator.Width ) ? 0 : separator.Width;
                                    float h = separator.Height;
                                    float extraWith = separator.ExtraWidth;

                                    if( separator.Style != null )
                                    {
                                        if( separator.Style.Shading != Color.Transparent )
                                        {
                                            Brush saveBrush = graphics.Brush;
                                            Pen savePen = graphics.Pen;
                                            Block.DrawBackground( graphics, xSeparatorPos, ySeparatorPos, w + extraWith, h, separator.Style.Shading );
                                            graphics.Brush = saveBrush;
                                            graphics.Pen = savePen;
                                        }

                                        if( separator.Style.Highlight != Color.Transparent )
                                        {
                                            Brush saveBrush = graphics.Brush;
                                            Pen savePen = graphics.Pen;
                                            Block.DrawBackground( graphics, xSeparatorPos, ySeparatorPos, w + extraWith, h, separator.Style.Highlight );
                                            graphics.Brush = saveBrush;
                                            graphics.Pen = savePen;
                                        }

                                        if( separator.Style.Border != null )
                                        {
                                            Borders border = new Borders();
                                            border.Top = separator.Style.Border;
                                            border.Bottom = separator.Style.Border;
                                            Block.DrawBorders( graphics, xSeparatorPos, ySeparatorPos, w + extraWith, h, border );
                                        }
                                    }

                                    // The text position advances across the separator so following
                                    // text starts after it.
                                    graphics.TextPosition( xSeparatorPos, ySeparatorPos );
                                    graphics.ShiftTextPosition( w + extraWith, 0 );

                                    if( helper.HyperlinkStarted && unitIndex < line.ActiveCount )
                                    {
                                        graphics.HyperlinkArea( xSeparatorPos, ySeparatorPos, w + extraWith, h );
                                    }

                                    // Units from ActiveCount onward are trailing units of the
                                    // line, so underline and strikeout end there instead of
                                    // running under trailing spaces.
                                    if( unitIndex >= line.ActiveCount )
                                    {
                                        helper.EndUnderline( graphics );
                                        helper.EndStrikeout( graphics );
                                    }
                                    break;
                                }
                            case UnitType.Image:
                                {
                                    Blocks.Image image = ( Blocks.Image )unit;

                                    // Images pass no style, only their hyperlink, so the helper
                                    // can start or close a link around them.
                                    helper.Update( graphics, null, image.Hyperlink );

                                    float xImagePos = xPos;
                                    // The image's y is the line top plus the image's Ascent value.
                                    float yImagePos = yPos + image.Ascent;
                                    float w = image.Width;
                                    float h = image.Height;

                                    // A compressor, when present, is passed to the image draw
                                    // call; otherwise the plain overload is used.
                                    if( image.Compressor == null )
                                    {
                                        graphics.DrawImage( image.InternalImage, xImagePos, yImagePos, w, h );
                                    }
                                    else
                                    {
                                        graphics.DrawImage( image.InternalImage, image.Compressor, xImagePos, yImagePos, w, h );
                                    }

                                    // Unlike words and separators, images and shapes get a
                                    // hyperlink area whenever a link is open, whatever their
                                    // index.
                                    if( helper.HyperlinkStarted )
                                    {
                                        graphics.HyperlinkArea( xImagePos, yImagePos, w, h );
                                    }
                                    break;
                                }
                            case UnitType.Shape:
                                {
                                    Blocks.Shape shape = ( Blocks.Shape )unit;

                                    helper.Update( graphics, null, shape.Hyperlink );

                                    float xImagePos = xPos;
                                    float yImagePos = yPos + shape.Ascent;
                                    float w = shape.Width;
                                    float h = shape.Height;

                                    // Shapes use the same placement rule as images: line top plus
                                    // the shape's Ascent.
                                    graphics.DrawShape( xImagePos, yImagePos, w, h, shape.InternalShape );

                                    if( helper.HyperlinkStarted )
                                    {
                                        graphics.HyperlinkArea( xImagePos, yImagePos, w, h );
                                    }
                                    break;
                                }
                        }

                        // A wrapped-object separator advances by its ActualWidth plus its
                        // IndentAfterWrappedObject rather than its Width; other units advance by
                        // Width plus ExtraWidth, with NaN counted as zero.
                        if( unit is WrappedObjectSeparator wrappedObjSep )
                        {
                            xPos += wrappedObjSep.ActualWidth;
                            xPos += wrappedObjSep.IndentAfterWrappedObject;
                        }
                        else
                        {
                            xPos += double.IsNaN( unit.Width ) ? 0 : unit.Width;
                            xPos += double.IsNaN( unit.ExtraWidth ) ? 0 : unit.ExtraWidth;
                        }
                    }

                    xPos = position.X;
                    // The next line starts one line height plus the interval lower; no interval
                    // follows the last line.
                    yPos += line.Height + GetLineInterval( _interval, line, ( lineIndex >= lineCount - 1 ) );
                }

                // Spans still open after the last unit are closed here so they do not leak into
                // later drawing.
                if( helper.HyperlinkStarted )
                {
                    graphics.EndHyperlink();
                }
                if( helper.UnderlineStarted )
                {
                    graphics.EndUnderline( false );
                }
                if( helper.StrikeoutStarted )
                {
                    graphics.EndStrikeout();
                }
            }

            // Block borders are drawn after the content, so they lie on top of it.
            Block.DrawBorders( graphics, x, y, _width, _height, _borders );

            graphics.RestoreClip();
        }

        /// <summary>
        /// Lays out the text for the current width: composes units and lines, cuts lines that
        /// overflow a fixed height, computes the height when it is not fixed, then computes the
        /// vertical offset, trims and aligns. Each call rebuilds _lines from the atoms.
        /// </summary>
        public override void Measure( Graphics graphics )
        {
            // Usable width: the block width minus half of each side border width and the left and
            // right paddings.
            float width = _width - ( _borders.Left.Width / 2 ) - ( _borders.Right.Width / 2 ) - _paddings.Left - _paddings.Right;
            float height = 0;

            // Atoms become units such as words, separators, images and shapes; the width is passed
            // so composition can take it into account.
            UnitCollection units = Utils.ComposeUnits( _atoms, width, graphics );

            // Calculating lines
            _lines = ComposeLines( units, Left, Top, width, _indents.First, _indents.Left, _indents.Right, _interval, _multiLine, _alignment, _blockedRegions, out _allTextFit );

            if( _lines != null )
            {
                // Evaluate number of lines within component height
                int count = 0;
                int linesCount = _lines.Size;
                int lineId = 0;

                // Sums line heights and intervals until a fixed height is exceeded; lineId ends as
                // the index of the last line kept.
                for( ; count < linesCount; count++ )
                {
                    Line line = _lines[ count ];
                    lineId = count;

                    if( line != null )
                    {
                        height += line.Height;

                        if( _heightIsFixed && height > _height )
                        {
                            if( _clipPartialLines )
                            {
                                lineId--;
                                height -= line.Height;
                                if( count > 0 )
                                {
                                    height -= _interval;
                                }
                            }
                            _allTextFit = false;
                            break;
                        }
                    }

                    height += GetLineInterval( _interval, line, ( count >= linesCount - 1 ) );
                }

                // lineId is negative only when the first line was clipped, so no line is drawn at
                // all.
                if( lineId < 0 )
                {
                    _lines.Clear();
                    height = 0;
                }
                else if( lineId < linesCount - 1 )
                {
                    LineCollection lines = new LineCollection();

                    count = 0;
                    for( ; count <= lineId; count++ )
                    {
                        lines.Add( _lines[ count ] );
                    }

                    _lines = lines;
                }
            }

            // With a free height, the block grows to the content plus half of each border width,
            // the border distances and the paddings.
            if( !_heightIsFixed )
            {
                _height = height + ( _borders.Top.Width / 2 ) + _borders.Top.Distance + ( _borders.Bottom.Width / 2 ) + _borders.Bottom.Distance + _paddings.Top + _paddings.Bottom;
            }

            // AlignVertical needs the final content height, Trim edits the last line, and Align
            // runs last so it sees the widths after trimming, ellipsis included.
            AlignVertical( height );
            Trim( graphics );
            Align();
        }

        /// <summary>
        /// Returns the line height plus the interval, with no interval for the last line; an index
        /// at or past the line count throws before any line is read.
        /// </summary>
        public float GetLineHeightWithInterval( int lineId )
        {
            if( lineId >= _lines.Size )
            {
                throw new IndexOutOfRangeException( "lineId" );
            }

            return _lines[ lineId ].Height + GetLineInterval( _interval, _lines[ lineId ], ( lineId >= _lines.Size - 1 ) );
        }
        #endregion

        #region private static methods
        /// <summary>
        /// The interval applies between lines only: the last line gets 0 and every other line gets
        /// textInterval. A null line throws.
        /// </summary>
        private static float GetLineInterval( float textInterval, Line line, bool isLastLine )
        {
            if( line == null )
            {
                throw new NullReferenceException( "line" );
            }

            if( isLastLine )
            {
                return 0;
            }
            return textInterval;
        }
        #endregion

        /// <summary>
        /// Greedy line breaking: units are appended while they fit, and the first unit that does
        /// not fit starts a new line and is processed again there. Separators other than EOL and
        /// tab never cause a break, so trailing spaces may hang past the width. Returns an empty
        /// collection for no units; single-line mode returns at the first overflow.
        /// </summary>
        private static LineCollection ComposeLines( UnitCollection units, float left, float top, float width, float firstIndent, float leftIndent, float rightIndent, float interval, bool multiline, TextAlignment alignment, List<Tuple<bool, RectangleF>> blockedRegions, out bool allTextFit )
        {
            allTextFit = true;
            float linesHeight = 0;
            LineCollection lines = new LineCollection();

            // The right indent is removed from the available width once, so every line respects
            // it.
            width -= rightIndent;

            // Only left and justified text count the left and first indents in the first line's
            // width; right and centered text start at 0.
            Line line = new Line { Width = ( alignment == TextAlignment.Left || alignment == TextAlignment.Justify ) ? leftIndent + firstIndent : 0 };
            line.ActiveWidth = line.Width;

            int index = 0;
            int activeIndex = 0;
            Unit unit = null;

            // Image and shape units collected here are handed to Utils.AdjustLine each time a line
            // is closed.
            ImageCollection images = new ImageCollection();

            int i = 0;
            int j = units.Size;
            while( i < j )
            {
                unit = units[ i ];

                // Tab width depends on where the line currently ends, so it is resolved before its
                // width is added.
                if( unit is TabSeparator tabStopSeparator )
                {
                    UpdateTabStopPositionWidth( tabStopSeparator, units, i, line.Width, width );
                }

                // May insert a wrapped-object separator before this unit when the unit would
                // overlap a blocked region, moving line.Width past the region.
                ManageWrappedObjectSeparatorAddition( blockedRegions, unit, line, left, top + linesHeight, alignment, ref index, ref activeIndex );

                line.Width += unit.Width;

                // Only non-separators, EOL separators and tabs are checked for overflow and become
                // active; spaces are added without a check.
                if( unit.Type != UnitType.Separator || unit is EOLSeparator || unit is TabSeparator )
                {
                    // In single-line mode, any overflow means some content is lost.
                    if( line.Width > width && !multiline )
                    {
                        allTextFit = false;
                    }

                    // A break needs at least one unit on the line (index > 0), so a single unit
                    // wider than the line stays on its own line.
                    if( line.Width > width && index > 0 )
                    {
                        if( multiline )
                        {
                            line.Width -= unit.Width;
                        }

                        // ActiveCount covers units up to the last active one, which leaves out
                        // trailing spaces. Example: width 100 with words of 40 and spaces of 5:
                        // the third word reaches 130, so the line closes with width 90, active
                        // width 85 and ActiveCount 3.
                        line.ActiveCount = activeIndex + 1;
                        Utils.AdjustLine( line, images );
                        lines.Add( line );
                        // linesHeight tracks the top of the next line for blocked-region tests; no
                        // interval is added when this is the last unit.
                        linesHeight += line.Height + GetLineInterval( interval, line, ( i >= j - 1 ) );

                        // Single-line mode keeps the overflowing unit on this line, updates height
                        // and ascent for text units, and returns at once.
                        if( !multiline )
                        {
                            line.ActiveWidth = line.Width;

                            if( unit.Type != UnitType.Image && unit.Type != UnitType.Shape )
                            {
                                if( line.Height < unit.Height )
                                {
                                    line.Height = unit.Height;
                                }
                                if( line.Ascent < unit.Ascent )
                                {
                                    line.Ascent = unit.Ascent;
                                }
                            }

                            line.Units.Add( unit );
                            return lines;
                        }

                        line = new Line();
                        // A line started by a break on the very first unit still gets the first
                        // indent; every other new line gets only the left indent.
                        if( i == 0 )
                        {
                            line.Width = leftIndent + firstIndent;
                            line.ActiveWidth = line.Width;
                        }
                        else
                        {
                            line.Width = leftIndent;
                        }

                        index = 0;
                        activeIndex = 0;
                        // The loop continues without advancing i, so the unit that did not fit is
                        // measured again on the new line.
                        continue;
                    }

                    // Width and index up to the last active unit, used as the line's active width
                    // and for ActiveCount when the line closes.
                    line.ActiveWidth = line.Width;
                    activeIndex = index;
                }

                // Images and shapes do not raise height or ascent here; they are collected for
                // AdjustLine instead.
                if( unit.Type == UnitType.Image || unit.Type == UnitType.Shape )
                {
                    images.Add( unit as UnitData );
                }
                else
                {
                    if( line.Height < unit.Height )
                    {
                        line.Height = unit.Height;
                    }
                    if( line.Ascent < unit.Ascent )
                    {
                        line.Ascent = unit.Ascent;
                    }
                }

                line.Units.Add( unit );

                index++;

                // An EOL separator ends the line after being added and marks it as wrapped; no
                // interval is added to linesHeight here.
                if( unit is EOLSeparator )
                {
                    line.ActiveCount = activeIndex + 1;
                    line.Wrapped = true;
                    Utils.AdjustLine( line, images );

                    lines.Add( line );
                    linesHeight += line.Height;

                    line = new Line();
                    if( i == 0 )
                    {
                        line.Width = leftIndent + firstIndent;
                        line.ActiveWidth = line.Width;
                    }
                    else
                    {
                        line.Width = leftIndent;
                    }

                    index = 0;
                    activeIndex = 0;
                }

                i++;
            }

            // The last, still open line is closed whenever there was at least one unit.
            if( j > 0 )
            {
                // Add an empty Word so that wrapped regions at the end of the line are considered
                if( alignment == TextAlignment.Right || alignment == TextAlignment.Center )
                {
                    // A full-width empty word lets a blocked region at the right end of the last
                    // line still produce a separator for right and centered text.
                    Word word = new Word();
                    word.Width = width;
                    word.Height = line.Height;
                    ManageWrappedObjectSeparatorAddition( blockedRegions, word, line, left, top + linesHeight, alignment, ref index, ref activeIndex );
                }

                line.ActiveCount = activeIndex + 1;
                Utils.AdjustLine( line, images );

                lines.Add( line );
                linesHeight += line.Height;
            }

            return lines;
        }

        /// <summary>
        /// Uses the same inner width as Measure so the lines are aligned in the space they were
        /// broken for.
        /// </summary>
        internal void Align()
        {
            float width = _width - ( _borders.Left.Width / 2 ) - ( _borders.Right.Width / 2 ) - _paddings.Left - _paddings.Right;
            Utils.Align( _lines, width, _indents, _alignment, true, true );
        }

        /// <summary>
        /// Empties the caller's list, because it is shared by reference, and drops it so the next
        /// Measure lays out without wrapping.
        /// </summary>
        public void ClearBlockedRegions()
        {
            if( _blockedRegions != null )
            {
                _blockedRegions.Clear();
            }

            _blockedRegions = null;
        }

        /// <summary>
        /// Tests the unit's rectangle, at the current end of the line and at the line's top,
        /// against the blocked regions. On a hit a separator is inserted before the unit, and index
        /// and activeIndex move past it so it counts as an active unit. Separators other than EOL
        /// are never tested.
        /// </summary>
        private static void ManageWrappedObjectSeparatorAddition( List<Tuple<bool, RectangleF>> blockedRegions, Unit unit, Line line, float left, float posY, TextAlignment alignment, ref int index, ref int activeIndex )
        {
            if( unit.Type == UnitType.Separator && !( unit is EOLSeparator ) ) // only wrapping object and eol separator
            {
                return;
            }

            if( blockedRegions == null )
            {
                return;
            }

            RectangleF unitRegion = new RectangleF( left + line.Width, posY, unit.Width, unit.Height );
            Tuple<bool, RectangleF> blockedRegion = BlockedRegionIntersect( blockedRegions, unitRegion );
            if( blockedRegion != null )
            {
                AddWrappedObjectSeparator( blockedRegion, left, posY, line, unit, index, alignment );
                index++;
                activeIndex = index;
            }
        }

        /// <summary>
        /// Returns the first region in list order that overlaps the rectangle, or null; later
        /// overlapping regions are ignored.
        /// </summary>
        private static Tuple<bool, RectangleF> BlockedRegionIntersect( List<Tuple<bool, RectangleF>> blockedRegions, RectangleF unitRegion )
        {
            if( blockedRegions == null )
            {
                return null;
            }

            foreach( Tuple<bool, RectangleF> blockedRegion in blockedRegions )
            {
                if( unitRegion.IntersectsWith( blockedRegion.Item2 ) )
                {
                    return blockedRegion;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the separator that makes the line skip a blocked region. Its X and Width are the
        /// region's span relative to the left margin, clamped at the margin; its ActualWidth, which
        /// Draw advances by, adds or removes space according to alignment. The line's height grows
        /// to the separator's, and its width jumps to the region's right edge.
        /// </summary>
        private static void AddWrappedObjectSeparator( Tuple<bool, RectangleF> blockedRegion, float leftMargin, float posY, Line line, Unit unit, int index, TextAlignment alignment )
        {
            bool isCurrentLine = blockedRegion.Item1;
            RectangleF region = blockedRegion.Item2;

            // Example: margin 50, region X 30, width 40: the region starts before the margin, so
            // startPosX is 0 and the width is cut to 30 + 40 - 50 = 20.
            float startPosX = Math.Max( 0, region.X - leftMargin );
            float wrappedObjWidth = ( region.X - leftMargin ) >= 0 ? region.Width : ( region.X + region.Width - leftMargin );
            float actualWidth = wrappedObjWidth;
            switch( alignment )
            {
                case TextAlignment.Justify:
                    // For justified text after a space, a line with one word takes the gap up to
                    // the region; otherwise the space width is removed so the space does not widen
                    // the skip.
                    if( index > 0 && line.Units[ index - 1 ] is SpaceSeparator )
                    {
                        if( IsLineContainingOnlyOneWord( line ) )
                        {
                            actualWidth += Math.Max( 0, startPosX - line.Width );
                        }
                        else
                        {
                            actualWidth -= line.Units[ index - 1 ].Width; // remove space width
                        }
                    }
                    else if( line.Units.Size == 0 ) // when this is the first WOS to be added for a given line
                    {
                        actualWidth = region.X + region.Width - leftMargin;
                    }
                    break;
                case TextAlignment.Right:
                    if( index > 0 && line.Units[ index - 1 ] is SpaceSeparator )
                    {
                        actualWidth -= line.Units[ index - 1 ].Width; // remove space width
                    }
                    else if( line.Units.Size == 0 ) // when this is the first WOS to be added for a given line
                    {
                        actualWidth = region.X + region.Width - leftMargin;
                    }
                    break;
                case TextAlignment.Left:
                    // Example: line width 10, startPosX 60, region width 30: ActualWidth is 30 +
                    // 50 = 80, filling the gap and the region.
                    actualWidth += Math.Max( 0, startPosX - line.Width ); // Add to occupy empty space between end of line and beginning of WOS
                    break;
                case TextAlignment.Center:
                    actualWidth += Math.Max( 0, ( startPosX - line.Width ) / 2 ); // Add to occupy empty space between end of line and beginning of WOS by half
                    break;
                default:// should not happen
                    throw new InvalidOperationException( "Unknown alignment for text." );
            }

            WrappedObjectSeparator wrappedObjSeparator = new WrappedObjectSeparator
            {
                X = startPosX,
                Width = wrappedObjWidth,
                ActualWidth = actualWidth,
                Height = isCurrentLine ? ( region.Height + ( region.Y - posY ) ) : unit.Height
            };

            line.Units.Add( wrappedObjSeparator );
            line.Height = Math.Max( line.Height, wrappedObjSeparator.Height );
            line.Width = startPosX + wrappedObjWidth;
        }

        /// <summary>
        /// Counts only Word units, stops at the second, and returns true only for exactly one.
        /// </summary>
        private static bool IsLineContainingOnlyOneWord( Line line )
        {
            int nbWord = 0;
            for( int i = 0; i < line.Units.Size; i++ )
            {
                if( line.Units[ i ] is Word )
                {
                    nbWord++;

                    if( nbWord > 1 )
                    {
                        return false;
                    }
                }
            }
            return ( nbWord == 1 );
        }

        /// <summary>
        /// Sets the tab separator's width so the text after it lands on the chosen stop. It starts
        /// from a default width, then, when the style defines a stop for this separator's Id, moves
        /// through stops until one gives a positive width. The chosen stop stays in
        /// tabSeparator.Id, and DrawTabStopPosition later reads its leader.
        /// </summary>
        private static void UpdateTabStopPositionWidth( TabSeparator tabSeparator, UnitCollection units, int currentUnitIndex, float x, float width )
        {
            if( tabSeparator == null || tabSeparator.Style == null )
            {
                return;
            }

            float tabSpacing = tabSeparator.Style.TabSpacing;
            float positionAfterTab = tabSeparator.Style.PositionAfterTab;

            // if positionAfterTab is on the right of x, override tabSeparator position/width
            tabSeparator.Width = x < positionAfterTab ? ( positionAfterTab - x ) : ( tabSpacing - ( x % tabSpacing ) );

            // If there is no TabStop set, just do default TabSpacing
            if( tabSeparator.Style.TabPositions == null || tabSeparator.Id >= tabSeparator.Style.TabPositions.Count )
            {
                return;
            }

            List<TabPosition> tabPositions = tabSeparator.Style.TabPositions;
            TabPosition tabPosition = tabPositions[ tabSeparator.Id ];

            // if all tabs are cleared, keep a zero width
            if( tabPosition.IsClear )
            {
                tabSeparator.Width = 0;
                if( tabPositions.All( t => t.IsClear ) )
                {
                    return;
                }
            }

            float tabWidth = 0;

            while( tabWidth <= 0 )
            {

                if( !tabPosition.IsClear )
                {
                    float unitWidth = 0;
                    // unitWidth is the width of the content between this tab and the next one, the
                    // text the stop aligns.
                    for( int i = currentUnitIndex + 1; i < units.Size; i++ )
                    {
                        if( units[ i ] is TabSeparator )
                        {
                            break;
                        }

                        unitWidth += units[ i ].Width;
                        unitWidth += units[ i ].ExtraWidth;
                    }

                    // The stop position is clamped to the available width.
                    float absoluteCurrentPosition = Math.Min( tabPosition.Value, width );
                    switch( tabPosition.Alignment )
                    {
                        // Right stops end the following content at the stop; absolute tabs use the
                        // box's right edge instead.
                        case HorizontalAlignment.Right:
                            {
                                tabWidth = tabSeparator.IsAbsoluteTab ? Math.Max( 0, width - x - unitWidth ) : Math.Max( 0, absoluteCurrentPosition - x - unitWidth );
                                break;
                            }
                        case HorizontalAlignment.Center:
                            {
                                if( tabSeparator.IsAbsoluteTab )
                                {
                                    tabWidth = Math.Max( 0, ( width / 2 ) - x - ( unitWidth / 2 ) );
                                }
                                else
                                {
                                    // Centered content is placed around the stop, then clamped so
                                    // it neither starts before x nor runs past the width.
                                    tabWidth = absoluteCurrentPosition - x - ( unitWidth / 2 );
                                    tabWidth = Math.Max( 0, Math.Min( tabWidth, width - unitWidth - x ) );
                                }
                                break;
                            }
                        case HorizontalAlignment.Left:
                            {
                                tabWidth = tabSeparator.IsAbsoluteTab ? x : Math.Max( 0, absoluteCurrentPosition - x );
                                break;
                            }
                    }

                    if( tabSeparator.IsAbsoluteTab && tabWidth == 0 )
                    {
                        break; // If absolute position is at the left bound of the box, exit to prevent infinite loop and increment
                    }
                }

                // A stop that yields no positive width is already behind x, so the next one is
                // tried. Example: left stops at 72 and 144 with x 100: the first gives 0, the
                // second 44.
                if( tabWidth <= 0 )
                {
                    // Past the last stop the search wraps to stop 0 with x reset to 0, and ends
                    // when the width is exactly 0 so cleared stops cannot loop forever.
                    if( ++tabSeparator.Id >= tabPositions.Count )
                    {
                        tabSeparator.Id = 0;
                        x = 0;

                        // With cleared TabStopPosition, we can have width at 0 without this to end loop
                        if( tabWidth == 0 )
                        {
                            break;
                        }
                    }
                    tabPosition = tabPositions[ tabSeparator.Id ];
                }
            }

            tabSeparator.Width = tabWidth;
        }

        /// <summary>
        /// Draws one side of the active bordered run; drawing the right side ends the run, so the
        /// next bordered brick starts a new one.
        /// </summary>
        private void DrawSideBorder( bool isLeft, Graphics g, float x, float y, float w, float h )
        {
            Borders borders = new Borders();

            if( isLeft )
            {
                borders.Left = _activeBorder;
            }
            else
            {
                borders.Right = _activeBorder;
            }

            Block.DrawBorders( g, x, y, w, h, borders );

            if( !isLeft )
            {
                _activeBorder = null;
            }
        }

        private void AlignVertical( float linesHeight )
        {
            _yPosAlignDelta = 0;

            if( _heightIsFixed )
            {
                float height = _height - ( _borders.Top.Width / 2 ) - _borders.Top.Distance - ( _borders.Bottom.Width / 2 ) - _borders.Bottom.Distance - _paddings.Top - _paddings.Bottom;

                switch( _verticalAlignment )
                {
                    case VerticalAlignment.Middle:
                        _yPosAlignDelta = ( height - linesHeight ) / 2;
                        break;
                    case VerticalAlignment.Bottom:
                        _yPosAlignDelta = height - linesHeight;
                        break;
                }
            }
        }

        /// <summary>
        /// When text did not fit and trimming is enabled, shortens the last line until it plus any
        /// ellipsis fits the inner width minus indents, then appends the ellipsis. Character modes
        /// remove one character at a time, word modes whole words; a line left with one unit
        /// switches to characters.
        /// </summary>
        private void Trim( Graphics graphics )
        {
            if( _allTextFit || _trimming == StringTrimming.None || _lines == null || _lines.Size == 0 )
            {
                return;
            }

            int lineId = _lines.Size - 1;
            Line line = _lines[ lineId ];
            float width = _width - ( _borders.Left.Width / 2 ) - ( _borders.Right.Width / 2 ) - _paddings.Left - _paddings.Right - _indents.Left - _indents.Right;

            // A single remaining line is also the first line, so the first indent is removed from
            // the available width as well.
            if( lineId == 0 )
            {
                width -= _indents.First;
            }

            // Trailing separators are stripped first so they do not count against the width.
            TrimLineEndingSeparators( line );

            // Removing unit until width is enough to fit ellipsis
            Word ellipsis = null;
            float ellipsisWidth = 0;
            if( _trimming == StringTrimming.EllipsisCharacter || _trimming == StringTrimming.EllipsisWord )
            {
                ellipsis = GetEllipsisWord( Width, graphics, _lastStyle );
                ellipsisWidth = ellipsis.Width;
            }

            while( line.Width + ellipsisWidth > width )
            {
                // TrimLineLastChar or TrimLineLastWord returns false when nothing more can be
                // removed, which ends the loop even if the line is still too wide.
                if( _trimming == StringTrimming.EllipsisCharacter || _trimming == StringTrimming.Character || line.Units.Size == 1 )
                {
                    if( TrimLineLastChar( graphics, line ) == false )
                    {
                        break;
                    }
                }
                else
                {
                    if( TrimLineLastWord( line ) == false )
                    {
                        break;
                    }
                }
            }

            // Removing words can leave a separator at the end, so it is stripped again before the
            // ellipsis is added.
            TrimLineEndingSeparators( line );

            if( ellipsis != null )
            {
                // If ellipsis, always add it even if it slightly exceeds width
                line.Units.Add( ellipsis );
                line.Width += ellipsis.Width;
                line.ActiveWidth += ellipsis.Width;
            }
        }

        /// <summary>
        /// Collects Image units among the line's active units, stopping before the last one.
        /// </summary>
        private List<Blocks.Image> GetImageUnitsFromLine( Line line )
        {
            int i = 0;
            UnitCollection units = line.Units;
            int end = line.ActiveCount - 1; // The last word cannot be a Image
            List<Blocks.Image> imageList = new List<Blocks.Image>();
            for( ; i < end; i++ )
            {
                Unit unit = units[ i ];
                if( unit is Blocks.Image )
                {
                    imageList.Add( (Blocks.Image)unit );
                }
            }
            return imageList;
        }

        /// <summary>
        /// Fills the tab's width with the leader of the stop chosen during layout; only when Id
        /// points at a defined stop whose leader is not None.
        /// </summary>
        private void DrawTabStopPosition( TabSeparator tabSeparator, float x, float y, Graphics graphics )
        {
            if( tabSeparator == null || tabSeparator.Style == null )
            {
                return;
            }

            if( tabSeparator.Style.TabPositions != null && tabSeparator.Id < tabSeparator.Style.TabPositions.Count )
            {
                TabPosition tabPosition = tabSeparator.Style.TabPositions[ tabSeparator.Id ];
                if( tabPosition.Leader != LeaderCharacter.None )
                {
                    char ch = ' ';
                    switch( tabPosition.Leader )
                    {
                        case LeaderCharacter.Dot:
                            ch = '.';
                            break;
                        case LeaderCharacter.Underscore:
                            ch = '_';
                            break;
                        case LeaderCharacter.Hyphen:
                            ch = '-';
                            break;
                    }

                    float charWidth = graphics.CharWidth( ch );
                    // The count is rounded to the nearest integer: width 22 with a dot width of 3
                    // gives 7.33, so 7 dots.
                    int countCh = Convert.ToInt32( tabSeparator.Width / charWidth );

                    graphics.DrawSolidString( x, y, Enumerable.Repeat( ch, countCh ).ToArray(), countCh );
                }
            }
        }

        /// <summary>
        /// Composes three '.' atoms in the given style and returns the first unit, expected to be a
        /// single word.
        /// </summary>
        private static Word GetEllipsisWord( float width, Graphics graphics, Style style )
        {
            AtomCollection ellipsis = new AtomCollection( 3 );
            ellipsis.Add( new CharAtom( '.', style ) );
            ellipsis.Add( new CharAtom( '.', style ) );
            ellipsis.Add( new CharAtom( '.', style ) );

            return ( ( Word )Utils.ComposeUnits( ellipsis, width, graphics )[ 0 ] );
        }

        /// <summary>
        /// Removes the last character of the last word on the line, removing any trailing
        /// separators found on the way; images and shapes are passed over. Widths of the brick,
        /// word, line and active width drop by the character's measured width. Returns true only
        /// when a character was removed.
        /// </summary>
        private static bool TrimLineLastChar( Graphics graphics, Line line )
        {
            if( line == null || line.Units.Size == 0 )
            {
                return false;
            }

            for( int i = line.Units.Size - 1; i >= 0; i-- )
            {
                Unit unit = line.Units[ i ];

                if( unit.Type == UnitType.Separator )
                {
                    line.Width -= unit.Width;
                    line.ActiveWidth -= unit.Width;
                    line.Units.Remove( i );
                }
                else if( unit.Type == UnitType.Word )
                {
                    Word word = ( Word )unit;

                    // Bricks already emptied are passed over, so trimming continues into earlier
                    // bricks of the same word.
                    for( int j = word.Bricks.Size - 1; j >= 0; j-- )
                    {
                        Brick brick = word.Bricks[ j ];

                        if( brick.Text.Size > 0 )
                        {
                            float width = graphics.CharWidth( brick.Text[ brick.Text.Size - 1 ] );
                            brick.Text.Remove( brick.Text.Size - 1 );
                            brick.Width -= width;
                            word.Width -= width;
                            line.Width -= width;
                            line.ActiveWidth -= width;

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Removes trailing separators and then the last word, unless that word is the only unit
        /// left; images and shapes are passed over. Returns true only when a word was removed.
        /// </summary>
        private static bool TrimLineLastWord( Line line )
        {
            if( line == null || line.Units.Size == 0 )
            {
                return false;
            }

            for( int i = line.Units.Size - 1; i >= 0; i-- )
            {
                Unit unit = line.Units[ i ];

                if( unit.Type == UnitType.Separator )
                {
                    line.Width -= unit.Width;
                    line.ActiveWidth -= unit.Width;
                    line.Units.Remove( i );
                }
                else if( unit.Type == UnitType.Word )
                {
                    if( line.Units.Size == 1 )
                    {
                        return false;
                    }

                    line.Width -= unit.Width;
                    line.ActiveWidth -= unit.Width;
                    line.Units.Remove( i );

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Removes separators from the end of the line until a non-separator is reached; active
        /// width is reduced only once the line width drops below it, so spaces outside the active
        /// part leave it unchanged.
        /// </summary>
        private static void TrimLineEndingSeparators( Line line )
        {
            if( line == null || line.Units.Size == 0 )
            {
                return;
            }

            for( int i = line.Units.Size - 1; i >= 0; i-- )
            {
                Unit unit = line.Units[ i ];

                if( unit.Type != UnitType.Separator )
                {
                    break;
                }

                line.Width -= unit.Width;
                if( line.Width < line.ActiveWidth )
                {
                    line.ActiveWidth -= unit.Width;
                }
                line.Units.Remove( i );
            }
        }

        /// <summary>
        /// Clears the lines so a new Measure is needed before Draw, then lets the base class drop
        /// its own layout.
        /// </summary>
        public override void DropLayout()
        {
            _lines = null;
            base.DropLayout();
        }
    }
}
