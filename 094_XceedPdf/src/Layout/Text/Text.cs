/*
 * Lays out and draws a block of flowing text. Content is appended as atoms: characters, images,
 * shapes, or rich text parsed by a shared HTML reader. Measure turns the atoms into units through
 * Utils.ComposeUnits and then into lines through ComposeLines, cuts the lines to a fixed height,
 * computes a vertical offset, trims the last line with an optional ellipsis and aligns the lines
 * horizontally. Draw then walks the measured lines and units, painting shading, highlight, brick
 * borders, text, tab leaders, images and shapes, while a helper tracks the open style, hyperlink,
 * underline and strikeout. Blocked regions given at construction make ComposeLines insert
 * wrapped-object separators so that text flows around them. Measure must run before Draw because
 * Draw reads _lines, and DropLayout discards those lines again.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using Xceed.Drawing;
using Xceed.Pdf.Layout.Shape;
using Xceed.Pdf.Layout.Text.Atoms;
using Xceed.Pdf.Layout.Text.Blocks;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf.Layout.Text
{
    using Image = Xceed.Drawing.Image;
    using Font = Xceed.Drawing.Font;
    using Line = Xceed.Pdf.Layout.Text.Blocks.Line;
    using ImageCollection = Xceed.Pdf.Layout.Text.Blocks.ImageCollection;

    public class Text : Block, IText
    {
        /// <summary>
        /// Static, so one instance is shared by every Text; it is created on first read of
        /// DefaultStyle.
        /// </summary>
        private static Style _defaultStyle;
        /// <summary>
        /// Single reader shared by all instances, used by AddRichContent.
        /// </summary>
        private static HTMLReader _htmlReader;
        private TextAlignment _alignment;
        /// <summary>
        /// Vertical gap added after each line, both when Measure sums heights and when Draw
        /// advances y.
        /// </summary>
        private float _interval;
        private Indents _indents;
        private AtomCollection _atoms;
        private LineCollection _lines;
        private VerticalAlignment _verticalAlignment;
        private StringTrimming _trimming;
        private bool _clipPartialLines;
        private bool _multiLine;
        /// <summary>
        /// Border of a run of bricks whose left side has been drawn but whose right side has not;
        /// Draw sets it and DrawSideBorder clears it when it draws the right side.
        /// </summary>
        private Border _activeBorder;
        /// <summary>
        /// Style of the most recent string passed to AddContent (the char overloads do not set it);
        /// Trim uses it to build the ellipsis.
        /// </summary>
        private Style _lastStyle;
        /// <summary>
        /// Starts true; ComposeLines and Measure set it to false on overflow, and Trim does nothing
        /// while it stays true.
        /// </summary>
        private bool _allTextFit = true;
        /// <summary>
        /// Offset computed by AlignVertical and added to the starting y of the first line in Draw.
        /// </summary>
        private float _yPosAlignDelta;
        private bool _keepWithNext;
        /// <summary>
        /// Item2 is the rectangle text must avoid; Item1 decides whether the wrapped separator's
        /// height reaches down to the bottom of that rectangle (see AddWrappedObjectSeparator).
        /// </summary>
        private List<Tuple<bool, RectangleF>> _blockedRegions;

        public Text()
        {
            // The other constructor chains to this one, so every construction path runs this check
            // before any field is set.
            Licenser.VerifyLicense();

            _alignment  = TextAlignment.Left;
            _interval   = 0f;
            _indents    = new Indents();
            _atoms      = new AtomCollection();
            // Stays null until Measure builds the lines.
            _lines      = null;
            _verticalAlignment   = VerticalAlignment.Top;
            _trimming            = StringTrimming.Word;
            _clipPartialLines    = false;
            _multiLine           = true;
            _lastStyle           = null;
        }

        /// <summary>
        /// The list reference is kept as is, so ClearBlockedRegions empties the caller's own list.
        /// </summary>
        public Text(List<Tuple<bool, RectangleF>> blockedRegions) : this()
        {
            _blockedRegions = blockedRegions;
        }

        /// <summary>
        /// Used in place of any null style passed to AddContent: a 10-point font with a black solid
        /// brush and a black pen of width 1.
        /// </summary>
        public static Style DefaultStyle
        {
            get
            {
                if(_defaultStyle == null)
                {
                    _defaultStyle = new Style(new Font("Calibri", 10), new SolidBrush(Color.Black),
                        new Pen(Color.Black, 1));
                }

                return _defaultStyle;
            }
        }

        internal static HTMLReader HTMLReader
        {
            get
            {
                if(_htmlReader == null)
                {
                    _htmlReader = new HTMLReader();
                }

                return _htmlReader;
            }
        }

        public TextAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }

        public float Interval
        {
            get { return _interval; }
            set { _interval = value; }
        }

        public Indents Indents
        {
            get { return _indents; }
        }

        public bool KeepWithNext
        {
            get { return _keepWithNext; }
            set { _keepWithNext = value; }
        }

        /// <summary>
        /// A negative value means unset; ComposeLines applies it only to the final line, raising
        /// that line's height to at least this value.
        /// </summary>
        private float _lineSpacing = -1;
        public float LineSpacing
        {
            get { return _lineSpacing; }
            set { _lineSpacing = value; }
        }

        public AtomCollection Atoms
        {
            get { return _atoms; }
        }

        public LineCollection Lines
        {
            get { return _lines; }
        }

        internal VerticalAlignment VerticalAlignment
        {
            get { return _verticalAlignment; }
            set { _verticalAlignment = value; }
        }

        /// <summary>
        /// EllipsisPath is stored as EllipsisCharacter, so Trim never has to handle EllipsisPath.
        /// </summary>
        internal StringTrimming Trimming
        {
            get { return _trimming; }
            set
            {
                if(value == StringTrimming.EllipsisPath)
                {
                    value = StringTrimming.EllipsisCharacter;
                }

                _trimming = value;
            }
        }

        internal bool ClipPartialLines
        {
            get { return _clipPartialLines; }
            set { _clipPartialLines = value; }
        }

        internal bool MultiLine
        {
            get { return _multiLine; }
            set { _multiLine = value; }
        }

        /// <summary>
        /// The char, char[] and string overloads without a style fall back to the block's _style,
        /// and the overloads with a style but no hyperlink pass null for the hyperlink.
        /// </summary>
        public void AddContent(char ch)
        {
            AddContent(ch, _style, null);
        }

        public void AddContent(char ch, Style style)
        {
            AddContent(ch, style, null);
        }

        public void AddContent(char ch, Hyperlink hyperlink)
        {
            AddContent(ch, _style, hyperlink);
        }

        /// <summary>
        /// Rewrites '\n' to '\r' for a single character, so among the AddContent overloads only
        /// AddEOP stores a '\n' atom.
        /// </summary>
        public void AddContent(char ch, Style style, Hyperlink hyperlink)
        {
            if(style == null)
            {
                style = DefaultStyle;
            }

            if(ch == '\n')
            {
                ch = '\r';
            }

            var atom = new CharAtom(ch, style, hyperlink);
            _atoms.Add(atom);
        }

        public void AddContent(char[] text)
        {
            AddContent(new string(text), _style, null);
        }

        public void AddContent(char[] text, Style style)
        {
            AddContent(new string(text), style, null);
        }

        public void AddContent(char[] text, Hyperlink hyperlink)
        {
            AddContent(new string(text), _style, hyperlink);
        }

        public void AddContent(char[] text, Style style, Hyperlink hyperlink)
        {
            AddContent(new string(text), style, hyperlink);
        }

        public void AddContent(string text)
        {
            AddContent(text, _style, null);
        }

        public void AddContent(string text, Style style)
        {
            AddContent(text, style, null);
        }

        public void AddContent(string text, Hyperlink hyperlink)
        {
            AddContent(text, _style, hyperlink);
        }

        /// <summary>
        /// Null text adds nothing and leaves _lastStyle unchanged; every character becomes its own
        /// CharAtom sharing one style and hyperlink.
        /// </summary>
        public void AddContent(string text, Style style, Hyperlink hyperlink)
        {
            if(text == null)
            {
                return;
            }

            if(style == null)
            {
                style = DefaultStyle;
            }

            _lastStyle = style;

            // "\r\n" is collapsed before lone '\n' is replaced; with the opposite order, "a\r\nb"
            // would become "a\r\rb", two breaks instead of one.
            text = text.Replace("\r\n", "\r");
            text = text.Replace("\n", "\r");

            for(int i = 0, c = text.Length; i < c; i++)
            {
                var atom = new CharAtom(text[i], style, hyperlink);
                _atoms.Add(atom);
            }
        }

        /// <summary>
        /// The image overloads default to Bottom alignment, no compressor and no hyperlink; width
        /// and height 0 are passed on to ImageAtom unchanged.
        /// </summary>
        public void AddContent(Image image)
        {
            AddContent(image, 0, 0, ImageAlignment.Bottom, null);
        }

        public void AddContent(Image image, float width, float height)
        {
            AddContent(image, width, height, ImageAlignment.Bottom, null);
        }

        public void AddContent(Image image, ImageAlignment alignment)
        {
            AddContent(image, 0, 0, alignment, null);
        }

        public void AddContent(Image image, float width, float height, ImageAlignment alignment)
        {
            AddContent(image, width, height, alignment, null);
        }

        public void AddContent(Image image, float width, float height, ImageAlignment alignment, Hyperlink hyperlink)
        {
            var atom = new ImageAtom(image, width, height, alignment, null, hyperlink);
            _atoms.Add(atom);
        }

        /// <summary>
        /// This overload has no alignment parameter and always uses Bottom.
        /// </summary>
        public void AddContent(Image image, float width, float height, ImageCompressor compressor)
        {
            var atom = new ImageAtom(image, width, height, ImageAlignment.Bottom, compressor, null);
            _atoms.Add(atom);
        }

        public void AddContent(Image image, float width, float height, ImageAlignment alignment,
            ImageCompressor compressor,
            Hyperlink hyperlink)
        {
            var atom = new ImageAtom(image, width, height, alignment, compressor, hyperlink);
            _atoms.Add(atom);
        }

        /// <summary>
        /// Shapes get their own atom type with the same Bottom default alignment as images.
        /// </summary>
        public void AddContent(Shape.Shape shape, float width, float height)
        {
            AddContent(shape, width, height, ImageAlignment.Bottom, null);
        }

        public void AddContent(Shape.Shape shape, float width, float height, ImageAlignment alignment,
            Hyperlink hyperlink)
        {
            var atom = new ShapeAtom(shape, width, height, alignment, hyperlink);
            _atoms.Add(atom);
        }

        public void AddRichContent(char[] text)
        {
            AddRichContent(new string(text));
        }

        /// <summary>
        /// Parsing is handed to the shared reader together with this instance.
        /// </summary>
        public void AddRichContent(string text)
        {
            HTMLReader.Read(this, text);
        }

        /// <summary>
        /// Appends a '\n' atom with the block style; since AddContent turns '\n' into '\r', this
        /// atom stays distinct from line breaks inside the text.
        /// </summary>
        public void AddEOP()
        {
            var atom = new CharAtom('\n', _style);
            _atoms.Add(atom);
        }

        public override void Draw(Graphics graphics)
        {
            var state = graphics.State;

            // Null slots in the line buffer are skipped; the content offset moves left only for
            // negative indents, e.g. indents 5, -8 and 0 give min(0, -8) = -8.
            var lines = _lines.Buffer.Where(buffer => buffer != null);
            PointF contentOffset = ClientToView(lines.Count() > 0 ? Math.Min(0, lines.Min(buffer => buffer.Indent)) : 0, 0);

            // The line with the lowest indent must not be clipped because of the border.
            var contentOffestX = contentOffset.X;
            var contentOffsetY = contentOffset.Y;
            // The clip rectangle extends past the content by each border's Distance on every side,
            // so borders drawn outside the content box stay visible.
            graphics.SaveClip(contentOffestX - _borders.Left.Distance, contentOffsetY - _borders.Top.Distance,
                _width + _borders.Left.Distance + _borders.Right.Distance, _height + _borders.Top.Distance + _borders.Bottom.Distance);

            // The background uses the same offset and the block size, so it covers a negatively
            // indented line too.
            DrawBackground(graphics, contentOffestX, contentOffsetY, _width, _height, _backColor);

            if(_lines != null)
            {
                // The helper carries the current style, hyperlink, underline and strikeout from
                // unit to unit and line to line; anything still open is closed after the last
                // line.
                var helper = new Utils.Helper();

                // Drawing starts half a border width in, because the border stroke is centered on
                // the edge, plus padding; y also adds the top border distance and the vertical
                // alignment offset.
                var x = _borders.Left.Width / 2f + _paddings.Left;
                var y = _borders.Top.Width / 2f + _borders.Top.Distance + _paddings.Top + _yPosAlignDelta;

                var pos = ClientToView(x, y);
                x = pos.X;
                y = pos.Y;

                // x goes back to pos.X after each line, and y advances by the line height plus the
                // interval, the same sum Measure uses.
                int i = 0, c = _lines.Size;

                for(; i < c; i++)
                {
                    Line line = _lines[i];
                    UnitCollection units = line.Units;

                    var ascent = line.Ascent;

                    // Indent is per line, so the first-line indent and the left indent that
                    // Utils.Align sets are applied here.
                    x += line.Indent;

                    int j = 0, l = units.Size;

                    for(; j < l; j++)
                    {
                        Unit unit = units[j];

                        switch(unit.Type)
                        {
                            case UnitType.Word:
                                var word = (Word) unit;

                                BrickCollection bricks = word.Bricks;
                                Brick brick = null;

                                // drawY is the line baseline; each brick is then raised by its own
                                // ascent so that mixed font sizes share the baseline.
                                var drawX = x;
                                var drawY = y + ascent;

                                // The word's extra width is added to the shading, highlight and
                                // border widths of every brick, and is emitted once after the last
                                // brick as a shift of the text position.
                                float extraWidth = word.ExtraWidth;

                                for(int h = 0, m = bricks.Size; h < m; h++)
                                {
                                    // helper.Update is called per brick because the bricks of one
                                    // word can carry different styles or hyperlinks.
                                    brick = bricks[h];

                                    // Update here is required because of the bricks.
                                    helper.Update(graphics, brick.Style, brick.Hyperlink);

                                    // Do not use the real line ascent to get the text height, as it would break
                                    // the background shading & border of text bricks.
                                    float brickPosY = Height >= brick.Ascent ? drawY - brick.Ascent : drawY - brick.Ascent - (brick.Ascent - Height);

                                    // Shading is painted before highlight over the same rectangle,
                                    // so highlight ends up on top; brush and pen are saved and
                                    // restored so the following text keeps what helper.Update set.
                                    if(brick.Style.Shading != Color.Transparent)
                                    {
                                        Brush previousBrush = graphics.Brush;
                                        Pen previousPen = graphics.Pen;

                                        DrawBackground(graphics, drawX, brickPosY,
                                                graphics.StringWidth(brick.Text.Buffer) + extraWidth,
                                                brick.Height, brick.Style.Shading);

                                        graphics.Brush = previousBrush;
                                        graphics.Pen = previousPen;
                                    }

                                    if(brick.Style.Highlight != Color.Transparent)
                                    {
                                        Brush previousBrush = graphics.Brush;
                                        Pen previousPen = graphics.Pen;

                                        DrawBackground(graphics, drawX, brickPosY,
                                            graphics.StringWidth(brick.Text.Buffer) + extraWidth, brick.Height,
                                            brick.Style.Highlight);

                                        graphics.Brush = previousBrush;
                                        graphics.Pen = previousPen;
                                    }

                                    // A run's left side is drawn only when no run is active, so
                                    // consecutive bordered bricks share one left edge; drawX then
                                    // moves by half the border width.
                                    if(brick.Style.Border != null)
                                    {
                                        if(_activeBorder == null)
                                        {
                                            // Draw left border.
                                            _activeBorder = brick.Style.Border;
                                            DrawSideBorder(true, graphics, drawX, brickPosY, brick.Style.Border.Width + extraWidth,
                                                brick.Height + brick.Style.Border.Width + extraWidth);

                                            drawX += brick.Style.Border.Width/2f;
                                        }

                                        // Draw top and bottom border.
                                        var borders = new Borders();
                                        // Top and bottom edges are drawn for every brick of the
                                        // run, so together they form one continuous box.
                                        borders.Top = brick.Style.Border;
                                        borders.Bottom = brick.Style.Border;
                                        DrawBorders(graphics, drawX, brickPosY, brick.Width + extraWidth, brick.Height,
                                            borders);
                                    }

                                    // Text is drawn at the same brick top used for shading and
                                    // borders, so all three line up.
                                    graphics.DrawSolidString(drawX, brickPosY, brick.Text.Buffer, brick.Text.Size);

                                    drawX += brick.Width;

                                    // Check if it is the end of the border.
                                    if(brick.Style.Border != null)
                                    {
                                        // The run's right side is drawn when the next brick of
                                        // this word has no border; otherwise the decision moves to
                                        // the next unit on the line: none at all, a word whose
                                        // first brick has no border, or a separator whose style
                                        // has no border. Each right side also clears _activeBorder
                                        // through DrawSideBorder.
                                        if(h + 1 < m && bricks[h + 1].Style.Border == null)
                                        {
                                            // Draw right border.
                                            DrawSideBorder(false, graphics, drawX, brickPosY, 1,
                                                brick.Height + brick.Style.Border.Width);

                                            drawX += brick.Style.Border.Width/2f;
                                        }
                                        else
                                        {
                                            Unit next = (j + 1 < l) ? units[j + 1] : null;

                                            if(next == null)
                                            {
                                                DrawSideBorder(false, graphics, drawX, brickPosY, 1,
                                                    brick.Height + brick.Style.Border.Width);

                                                drawX += brick.Style.Border.Width/2f;
                                            }
                                            else
                                            {
                                                // Check the type of the following unit.
                                                if((next as Word) != null && ((Word) next).Bricks.Size > 0 &&
                                                    ((Word) next).Bricks[0].Style.Border == null)
                                                {
                                                    // Draw right border.
                                                    DrawSideBorder(false, graphics, drawX, brickPosY, 1,
                                                        brick.Height + brick.Style.Border.Width);

                                                    drawX += brick.Style.Border.Width/2f;
                                                }

                                                if((next as Separator) != null && ((Separator) next).Style.Border == null)
                                                {
                                                    // Draw right border.
                                                    DrawSideBorder(false, graphics, drawX, brickPosY, 1,
                                                        brick.Height + brick.Style.Border.Width);

                                                    drawX += brick.Style.Border.Width/2f;
                                                }
                                            }
                                        }
                                    }
                                }

                                // After the bricks, the text position moves across the word's
                                // extra width from the top of the last brick, and that gap becomes
                                // hyperlink area only while the word lies within the line's active
                                // units.
                                if(brick != null && extraWidth > 0)
                                {
                                    drawY -= brick.Ascent;

                                    graphics.TextPosition(drawX, drawY);
                                    graphics.ShiftTextPosition(extraWidth, 0);

                                    if(helper.HyperlinkStarted)
                                    {
                                        if(j < line.ActiveCount)
                                        {
                                            graphics.HyperlinkArea(drawX, drawY, extraWidth, brick.Height);
                                        }
                                    }
                                }

                                break;

                            // The separator is placed so that its own ascent sits on the line
                            // baseline, the same rule used for bricks.
                            case UnitType.Separator:
                                var separator = (Separator) unit;

                                helper.Update(graphics, separator.Style, separator.Hyperlink);

                                var separatorX = x;
                                var separatorY = y + ascent - separator.Ascent;

                                // Tab leaders use the Id that UpdateTabStopPositionWidth left on
                                // the separator during measuring.
                                if(separator is TabSeparator)
                                {
                                    DrawTabStopPosition((TabSeparator) separator, separatorX, separatorY, graphics);
                                }

                                // A NaN separator width counts as 0, here and when x advances at
                                // the end of the unit.
                                var separatorWidth = double.IsNaN(separator.Width) ? 0 : separator.Width;
                                var separatorHeight = separator.Height;
                                var separatorExtraWidth = separator.ExtraWidth;

                                if(separator.Style != null)
                                {
                                    if(separator.Style.Shading != Color.Transparent)
                                    {
                                        Brush previousBrush = graphics.Brush;
                                        Pen previousPen = graphics.Pen;

                                        DrawBackground(graphics, separatorX, separatorY,
                                            separatorWidth + separatorExtraWidth, separatorHeight,
                                            separator.Style.Shading);

                                        graphics.Brush = previousBrush;
                                        graphics.Pen = previousPen;
                                    }

                                    if(separator.Style.Highlight != Color.Transparent)
                                    {
                                        Brush previousBrush = graphics.Brush;
                                        Pen previousPen = graphics.Pen;

                                        DrawBackground(graphics, separatorX, separatorY,
                                            separatorWidth + separatorExtraWidth, separatorHeight,
                                            separator.Style.Highlight);

                                        graphics.Brush = previousBrush;
                                        graphics.Pen = previousPen;
                                    }

                                    if(separator.Style.Border != null)
                                    {
                                        var borders = new Borders();
                                        borders.Top = separator.Style.Border;
                                        borders.Bottom = separator.Style.Border;
                                        DrawBorders(graphics, separatorX, separatorY,
                                            separatorWidth + separatorExtraWidth, separatorHeight, borders);
                                    }
                                }

                                // A separator draws no glyph; moving the text position past its
                                // width keeps the next drawn text after the gap.
                                graphics.TextPosition(separatorX, separatorY);
                                graphics.ShiftTextPosition(separatorWidth + separatorExtraWidth, 0);

                                if(helper.HyperlinkStarted)
                                {
                                    if(j < line.ActiveCount)
                                    {
                                        graphics.HyperlinkArea(separatorX, separatorY,
                                            separatorWidth + separatorExtraWidth, separatorHeight);
                                    }
                                }

                                // Units at or after ActiveCount are the trailing separators of a
                                // line, e.g. a final space; closing underline and strikeout there
                                // keeps them from reaching past the last word.
                                if(j >= line.ActiveCount)
                                {
                                    helper.EndUnderline(graphics);
                                    helper.EndStrikeout(graphics);
                                }

                                break;

                            // An image's top is the line top plus its own Ascent value, not the
                            // baseline minus ascent as for text.
                            case UnitType.Image:
                                var image = (Blocks.Image)unit;

                                helper.Update(graphics, null, image.Hyperlink);

                                var imageX = x;
                                var imageY = y + image.Ascent;

                                var imageWidth = image.Width;
                                var imageHeight = image.Height;

                                if(image.Compressor == null)
                                {
                                    graphics.DrawImage(image.InternalImage, imageX, imageY, imageWidth, imageHeight);
                                }
                                else
                                {
                                    graphics.DrawImage(image.InternalImage, image.Compressor, imageX, imageY, imageWidth, imageHeight);
                                }

                                // Images and shapes get hyperlink area with no ActiveCount check,
                                // unlike separators and word gaps.
                                if (helper.HyperlinkStarted)
                                {
                                    graphics.HyperlinkArea(imageX, imageY, imageWidth, imageHeight);
                                }

                                break;

                            case UnitType.Shape:
                                var shape = (Blocks.Shape)unit;

                                helper.Update(graphics, null, shape.Hyperlink);

                                var shapeX = x;
                                var shapeY = y + shape.Ascent;

                                var shapeWidth = shape.Width;
                                var shapeHeight = shape.Height;

                                graphics.DrawShape(shapeX, shapeY, shapeWidth, shapeHeight, shape.InternalShape);

                                if(helper.HyperlinkStarted)
                                {
                                    graphics.HyperlinkArea(shapeX, shapeY, shapeWidth, shapeHeight);
                                }

                                break;
                        }
                        
                        // Wrapped-object separators advance x by ActualWidth plus the indent after
                        // the object, not by Width, so the text resumes past the blocked region;
                        // see AddWrappedObjectSeparator for how ActualWidth is chosen.
                        var wrappedObjectSeparator = unit as WrappedObjectSeparator;

                        if(wrappedObjectSeparator != null)
                        {
                            x += wrappedObjectSeparator.ActualWidth;
                            x += wrappedObjectSeparator.IndentAfterWrappedObject;
                        }
                        else
                        {
                            x += double.IsNaN(unit.Width) ? 0 : unit.Width;
                            x += double.IsNaN(unit.ExtraWidth) ? 0 : unit.ExtraWidth;
                        }
                    }

                    x = pos.X;
                    y += line.Height + GetLineInterval(_interval, i >= c - 1);
                }

                // Closing whatever is still open after the last line keeps a hyperlink, underline
                // or strikeout from spilling past this block.
                if(helper.HyperlinkStarted)
                {
                    graphics.EndHyperlink();
                }

                if(helper.UnderlineStarted)
                {
                    graphics.EndUnderline(false);
                }

                if(helper.StrikeoutStarted)
                {
                    graphics.EndStrikeout();
                }
            }

            // The block borders are drawn last, over the content, and RestoreClip pairs with the
            // SaveClip above.
            DrawBorders(graphics, contentOffestX, contentOffsetY, _width, _height, _borders);

            graphics.RestoreClip();
        }

        public override void Measure(Graphics graphics)
        {
            // Width available for text: half of each side border width and the paddings are
            // removed, and indents are handled in ComposeLines; e.g. width 200, borders 2 and
            // paddings 5 give 200 - 1 - 1 - 5 - 5 = 188.
            float compWidth = _width - _borders.Left.Width/2f - _borders.Right.Width/2f - _paddings.Left - _paddings.Right;
            float blockHeight = 0;

            UnitCollection units = Utils.ComposeUnits(_atoms, compWidth, graphics);

            // Left and Top are passed so that unit rectangles can be tested against blocked
            // regions in the same coordinates; _allTextFit is set here first.
            _lines = ComposeLines(units, Left, Top, compWidth, _indents.First, _indents.Left, _indents.Right, _interval, 
                _multiLine, _alignment, _blockedRegions, _lineSpacing, out _allTextFit);

            if(_lines != null)
            {
                // appendIndex ends as the index of the last line to keep; line heights are summed
                // with the interval after each line.
                int i = 0, c = _lines.Size, appendIndex = 0;

                for(; i < c; i++)
                {
                    Line line = _lines[i];

                    appendIndex = i;

                    if(line != null)
                    {
                        blockHeight += line.Height;

                        // Worked example, fixed height 30 with lines of 12 and interval 2: after
                        // two lines the sum is 28, the third line makes 40 > 30; with clipping the
                        // third line is dropped and the sum falls back to 40 - 12 - 2 = 26,
                        // without clipping it is kept as a partly visible line.
                        if(_heightIsFixed && blockHeight > _height)
                        {
                            if(_clipPartialLines)
                            {
                                appendIndex--;
                                blockHeight -= line.Height;

                                if(i > 0)
                                {
                                    blockHeight -= _interval;
                                }
                            }
                            _allTextFit = false;
                            break;
                        }
                    }

                    // A loop that runs to the end also adds the interval after the last line,
                    // since GetLineInterval returns the interval for every line.
                    blockHeight += GetLineInterval(_interval, i >= c - 1);
                }

                // Only reached when clipping drops the very first line; all lines are cleared and
                // the content height becomes 0.
                if(appendIndex < 0)
                {
                    _lines.Clear();
                    blockHeight = 0f;
                }
                else if(appendIndex < c - 1)
                {
                    LineCollection appendedLines = new LineCollection();

                    for(i = 0; i <= appendIndex; i++)
                    {
                        appendedLines.Add(_lines[i]);
                    }

                    _lines = appendedLines;
                }
            }
            
            // An auto-sized block takes its height from the lines plus the same border and padding
            // parts that Draw adds before the first line.
            if(!_heightIsFixed)
            {
                _height = blockHeight + _borders.Top.Width / 2f + _borders.Top.Distance + _borders.Bottom.Width / 2f +
                          _borders.Bottom.Distance + _paddings.Top + _paddings.Bottom;
            }

            // Order matters: vertical alignment needs the final content height, Trim works on the
            // last kept line, and Align comes last so that it sees the trimmed widths and the
            // ellipsis.
            AlignVertical(blockHeight);

            Trim(graphics);

            Align();
        }

        /// <summary>
        /// Throws for ids at or past the line count; other ids are passed straight to the
        /// collection indexer.
        /// </summary>
        public float GetLineHeightWithInterval(int lineId)
        {
            if(lineId >= _lines.Size)
            {
                throw new IndexOutOfRangeException("lineId");
            }

            return _lines[lineId].Height +
                   GetLineInterval(_interval, lineId >= _lines.Size - 1);
        }

        /// <summary>
        /// Returns the same interval for the last line as for any other line.
        /// </summary>
        private static float GetLineInterval(float textInterval, bool isLastLine)
        {
            return textInterval;
        }

        /// <summary>
        /// Breaks lines greedily. Units are added until a word, image, shape, EOL or tab separator
        /// pushes the width past the content width, and the overflowing unit is not consumed, so it
        /// opens the next line. An EOL separator ends its line after being added. In single-line
        /// mode the first break returns at once, and the leftover line is appended after the loop.
        /// </summary>
        private static LineCollection ComposeLines(UnitCollection units, float left, float top, float width, float firstIndent,
            float leftIndent, float rightIndent, float interval, bool multiline, TextAlignment alignment, 
            List<Tuple<bool, RectangleF>> blockedRegions, float lineSpacing, out bool allTextFit)
        {
            allTextFit = true;

            float posY = 0;

            var lines = new LineCollection();
            // The right indent narrows the width; the left indent is counted by starting each
            // line's Width at leftIndent.
            var contentWidth = width - rightIndent;
            // The first line starts at leftIndent + firstIndent (e.g. 10 + 15 = 25) for left and
            // justified text, but at 0 for centered and right-aligned text.
            var line = new Line() { Width = (alignment == TextAlignment.Center || alignment == TextAlignment.Right) ? 0 : leftIndent + firstIndent };

            line.ActiveWidth = line.Width;

            // lineHeightSum counts the units on the current line; activeCount holds the index of
            // the last word, image, shape, EOL or tab, so ActiveCount = activeCount + 1 excludes
            // trailing plain separators.
            int activeCount = 0, lineHeightSum = 0;
            Unit unit = null;
            // Images and shapes pile up here across all lines, and the same collection goes to
            // every Utils.AdjustLine call.
            var contentImages = new ImageCollection();

            for(int j = 0, c = units.Size; j < c;)
            {
                unit = units[j];

                // A tab's width depends on where it starts, so it is computed from line.Width
                // before that width is added.
                if(unit is TabSeparator)
                {
                    UpdateTabStopPositionWidth((TabSeparator) unit, units, j, line.Width, contentWidth);
                }

                // Each blocked-region hit appends a separator and sets line.Width to the region's
                // right edge; the unit's width is then added again, and the while loop repeats as
                // long as the rectangle at the new position still hits a region.
                ManageWrappedObjectSeparatorAddition(blockedRegions, unit, line, left, top + posY, alignment, ref lineHeightSum, ref activeCount);

                line.Width += unit.Width;

                while(ManageWrappedObjectSeparatorAddition(blockedRegions, unit, line, left, top + posY, alignment, ref lineHeightSum, ref activeCount))
                {
                    line.Width += unit.Width;
                }

                // Plain separators such as spaces never cause a break, so trailing spaces may run
                // past the width without moving to the next line.
                if(unit.Type != UnitType.Separator ||
                    (unit as EOLSeparator) != null || (unit as TabSeparator) != null)
                {
                    // In single-line mode any overflow marks the text as not fitting, even when it
                    // is the first unit.
                    if(line.Width > contentWidth && !multiline)
                    {
                        // Too much for a single line.
                        allTextFit = false;
                    }

                    // Requiring a unit already on the line puts a unit wider than the whole width
                    // on an empty line instead of breaking before it on every pass.
                    if(line.Width > contentWidth && lineHeightSum > 0)
                    {
                        if(multiline)
                        {
                            // In multi-line mode the overflowing unit moves to the next line, so
                            // its width is removed; in single-line mode it stays because it is
                            // appended below.
                            line.Width -= unit.Width;
                        }
                        
                        line.ActiveCount = activeCount + 1;
                        Utils.AdjustLine(line, contentImages);
                    
                        lines.Add(line);
                        
                        // posY tracks the top of the next line so that blocked regions can be
                        // tested at the right height.
                        posY += line.Height + GetLineInterval(interval, j >= c - 1);
                        
                        if(!multiline)
                        {
                            // Only wanted one line.
                            line.ActiveWidth = line.Width;

                            // AdjustLine has already run, so the height and ascent are raised here
                            // by hand for the appended unit; all later units are dropped by the
                            // return.
                            if(unit.Type != UnitType.Image && unit.Type != UnitType.Shape)
                            {
                                // Recompute line size if the last unit was added to the line.
                                if(line.Height < unit.Height)
                                {
                                    line.Height = unit.Height;
                                }

                                if(line.Ascent < unit.Ascent)
                                {
                                    line.Ascent = unit.Ascent;
                                }
                            }
                            
                            line.Units.Add(unit);

                            return lines;
                        }

                        // Later lines start at leftIndent whatever the alignment, unlike the first
                        // line; j == 0 can only be reached here after a wrapped-object separator.
                        line = new Line();
                        if(j == 0)
                        {
                            line.Width = leftIndent + firstIndent;
                            line.ActiveWidth = line.Width;
                        }
                        else
                        {
                            line.Width = leftIndent;
                        }

                        lineHeightSum = 0;
                        activeCount = 0;

                        // Skipping j++ processes the same unit again on the new line, so its tab
                        // width and blocked-region tests are redone at the new position.
                        continue;
                    }

                    // The unit fits, so the active width now reaches through it and activeCount
                    // points at its index, taken before the unit is appended.
                    line.ActiveWidth = line.Width;

                    activeCount = lineHeightSum;
                }

                // Images and shapes do not raise the line's height or ascent here; they are
                // collected and passed to Utils.AdjustLine.
                if(unit.Type == UnitType.Image || unit.Type == UnitType.Shape)
                {
                    contentImages.Add(unit as UnitData);
                }
                else
                {
                    // Recompute line size if the last unit was added to the line.
                    if(line.Height < unit.Height)
                    {
                        line.Height = unit.Height;
                    }

                    if(line.Ascent < unit.Ascent)
                    {
                        line.Ascent = unit.Ascent;
                    }
                }

                line.Units.Add(unit);

                lineHeightSum++;

                // An EOL ends its line after being appended and marks it Wrapped; posY moves by
                // the line height only, without the interval added on the overflow path.
                if(unit as EOLSeparator != null)
                {
                    line.ActiveCount = activeCount + 1;
                    line.Wrapped = true;
                    Utils.AdjustLine(line, contentImages);

                    lines.Add(line);

                    posY += line.Height;

                    line = new Line();
                    // j == 0 means the text began with an EOL, so the next line still gets the
                    // first indent.
                    if(j == 0)
                    {
                        line.Width = leftIndent + firstIndent;
                        line.ActiveWidth = line.Width;
                    }
                    else
                    {
                        line.Width = leftIndent;
                    }

                    lineHeightSum = 0;
                    activeCount = 0;
                }

                j++;
            }

            // No units means no lines at all, so Measure gets an empty collection.
            if(units.Size > 0)
            {
                // For right and centered text, a probe word as wide as the content with the line's
                // height checks for a blocked region to the right of the last text, so a separator
                // can be added before it.
                if(alignment == TextAlignment.Right || alignment == TextAlignment.Center)
                {
                    var dummyUnit = new Word {Width = contentWidth, Height = line.Height};
                    ManageWrappedObjectSeparatorAddition(blockedRegions, dummyUnit, line, left, top + posY, alignment, ref lineHeightSum, ref activeCount);
                }

                line.ActiveCount = activeCount + 1;

                // Example: LineSpacing 14 with units at most 12 high gives a final line height of
                // 14; a spacing below the tallest unit changes nothing.
                if(lineSpacing >= 0 && line.Units.Size > 0)
                {
                    line.Height = Math.Max(lineSpacing,
                        line.Units
                            .Buffer.Where(x => x != null)
                            .Max(x => x.Height));
                }

                Utils.AdjustLine(line, contentImages);

                lines.Add(line);

                posY += line.Height;
            }

            return lines;
        }

        /// <summary>
        /// Uses the same content width as Measure; the alignment itself is left to Utils.Align.
        /// </summary>
        internal void Align()
        {
            float contentWidth = _width - _borders.Left.Width/2f - _borders.Right.Width/2f - _paddings.Left - _paddings.Right;

            Utils.Align(_lines, contentWidth, _indents, _alignment, true, true);
        }

        /// <summary>
        /// Clears the list shared with the caller and then drops the reference, so later Measure
        /// calls ignore blocked regions.
        /// </summary>
        public void ClearBlockedRegions()
        {
            if(_blockedRegions != null)
            {
                _blockedRegions.Clear();
            }

            _blockedRegions = null;
        }

        /// <summary>
        /// Returns true when a separator was added, which drives the while loop in ComposeLines.
        /// Plain separators other than EOL, and a null region list, never wrap. The tested
        /// rectangle is the unit's size placed at the line's current end.
        /// </summary>
        private static bool ManageWrappedObjectSeparatorAddition(List<Tuple<bool, RectangleF>> blockedRegions, Unit unit, Line line,
            float left, float posY, TextAlignment alignment, ref int lineHeightSum, ref int activeCount)
        {
            if (unit.Type == UnitType.Separator && (unit as EOLSeparator) == null)
            {
                return false;
            }

            if (blockedRegions == null)
            {
                return false;
            }

            RectangleF unitRegion = new RectangleF(left + line.Width, posY, unit.Width, unit.Height);

            Tuple<bool, RectangleF> blockedRegion = BlockedRegionIntersect(blockedRegions, unitRegion);

            if (blockedRegion != null)
            {
                AddWrappedObjectSeparator(blockedRegion, left, posY, line, unit, lineHeightSum, alignment);
                lineHeightSum++;
                // The wrapped separator counts as an active unit, so it stays within ActiveCount.
                activeCount = lineHeightSum;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Regions are checked in list order and the first one that intersects wins, even when
        /// several do.
        /// </summary>
        private static Tuple<bool, RectangleF> BlockedRegionIntersect(List<Tuple<bool, RectangleF>> blockedRegions, RectangleF unitRegion)
        {
            if(blockedRegions == null)
            {
                return null;
            }

            foreach (Tuple<bool, RectangleF> blockedRegion in blockedRegions)
            {
                if(unitRegion.IntersectsWith(blockedRegion.Item2))
                {
                    return blockedRegion;
                }
            }

            return null;
        }

        /// <summary>
        /// x is the region's left edge relative to the margin, clamped to 0; if the region starts
        /// left of the margin, only its part right of the margin counts, e.g. margin 50, region X
        /// 40 and width 30 give x 0 and width 20.
        /// </summary>
        private static void AddWrappedObjectSeparator(Tuple<bool, RectangleF> blockedRegion, float leftMargin, float posY, Line line, Unit unit,
            int index, TextAlignment alignment)
        {
            bool isBefore = blockedRegion.Item1;
            RectangleF region = blockedRegion.Item2;
            var x = Math.Max(0, region.X - leftMargin);
            var width = region.X - leftMargin >= 0 ? region.Width : region.X + region.Width  - leftMargin;
            var actualWidth = width;
            
            switch (alignment)
            {
                // Right-aligned text drops the width of a preceding space from the advance; on an
                // empty line the advance is the region's right edge measured from the margin.
                case TextAlignment.Right:
                    //If we add a space, we remove it, to wrap the object
                    if (index > 0 && line.Units[index - 1] is SpaceSeparator)
                    {
                        actualWidth -= line.Units[index - 1].Width;
                    }
                    else if (line.Units.Size == 0)
                    {
                        actualWidth = region.X + region.Width - leftMargin;
                    }
                    break;
                // Left alignment adds the gap from the line's end to the region: line.Width 100, x
                // 150 and width 60 give ActualWidth 110, so Draw lands at 210, the line.Width set
                // below.
                case TextAlignment.Left:
                    actualWidth += Math.Max(0, x - line.Width);
                    break;
                // Centered text adds only half of that gap.
                case TextAlignment.Center:
                    actualWidth += Math.Max(0, (x - line.Width) / 2);
                    break;
                case TextAlignment.Justify:
                    // In justified text after a space, a line holding one word adds the gap as for
                    // left alignment; otherwise the space width is removed. On an empty line it
                    // behaves as for right alignment.
                    if (index > 0 && line.Units[index - 1] is SpaceSeparator)
                    {
                        if (IsLineContainingOnlyOneWord(line))
                        {
                            actualWidth += Math.Max(0, x - line.Width);
                        }
                        else
                        {
                            actualWidth -= line.Units[index - 1].Width;
                        }
                    }
                    else if (line.Units.Size == 0)
                    {
                        actualWidth = region.X + region.Width - leftMargin;
                    }
                    break;
                default:
                    throw new InvalidOperationException("Unknown alignment for text.");
            }
            
            // When Item1 is set, the height reaches from the line top to the region bottom, e.g.
            // region Y 100 and height 40 with posY 120 give 20; otherwise it is the unit's height.
            var wrappedObjectSeparator = new WrappedObjectSeparator
            {
                X = x,
                Width = width,
                ActualWidth = actualWidth,
                Height = isBefore ? (region.Height + (region.Y - posY)) : unit.Height
            };

            line.Units.Add(wrappedObjectSeparator);
            // The line grows to the separator's height, and its width jumps to the region's right
            // edge, replacing the earlier width.
            line.Height = Math.Max(line.Height, wrappedObjectSeparator.Height);
            line.Width = x + width;
        }

        /// <summary>
        /// Counts Word units only, returns false at the second one, and returns true only for
        /// exactly one word.
        /// </summary>
        private static bool IsLineContainingOnlyOneWord(Line line)
        {
            int totalNbOfWord = 0;
            for (int i = 0; i < line.Units.Size; i++)
            {
                if (line.Units[i] is Word)
                {
                    totalNbOfWord++;
                    if (totalNbOfWord > 1)
                    {
                        return false;
                    }
                }
            }
            return totalNbOfWord == 1;
        }

        /// <summary>
        /// Sets the width of a tab from its start x. Without explicit positions it reaches
        /// PositionAfterTab, or else the next multiple of TabSpacing: spacing 36 at x 50 gives 36 -
        /// 14 = 22, landing at 72. With explicit positions, separator Id selects the position, and
        /// the loop advances Id, which DrawTabStopPosition reads later, until a positive width is
        /// found.
        /// </summary>
        private static void UpdateTabStopPositionWidth(TabSeparator tabSeparator, UnitCollection units,
            int currentUnitIndex, float x, float width)
        {
            if(tabSeparator == null || tabSeparator.Style == null)
            {
                return;
            }

            float tabSpacing = tabSeparator.Style.TabSpacing;
            float positionAfterTab = tabSeparator.Style.PositionAfterTab;

            tabSeparator.Width = (x < positionAfterTab) ? positionAfterTab - x : tabSpacing - (x % tabSpacing);

            if(tabSeparator.Style.TabPositions != null && tabSeparator.Id < tabSeparator.Style.TabPositions.Count)
            {
                List<TabPosition> tabPositions = tabSeparator.Style.TabPositions;
                TabPosition tabPosition = tabPositions[tabSeparator.Id];

                // A negative position value keeps the default width computed above.
                if(tabPosition.Value < 0)
                {
                    return;
                }

                // A cleared position skips the width calculation in the loop below, so the loop
                // moves on to the next position.
                if(tabPosition.IsClear)
                {
                    // An empty tab position just clears the previous tab position.
                    tabSeparator.Width = 0;

                    // If all the tab positions are empty, the default behavior is used.
                    if(tabPositions.All(t => t.IsClear))
                    {
                        return;
                    }
                }

                float tabWidth = 0;

                while(tabWidth <= 0)
                {
                    if(!tabPosition.IsClear)
                    {
                        float estimatedTextWidth = 0;

                        // The following text is measured up to the next tab, so right and centered
                        // tabs can place it against the stop.
                        for(int i = currentUnitIndex + 1; i < units.Size; i++)
                        {
                            if(units[i] is TabSeparator)
                            {
                                break;
                            }

                            estimatedTextWidth += units[i].Width;
                            estimatedTextWidth += units[i].ExtraWidth;
                        }

                        // The position is clamped to the available width, so a stop beyond the
                        // line acts as one at its right edge.
                        float tabPositionValue = Math.Min(tabPosition.Value, width);
                        
                        switch(tabPosition.Alignment)
                        {
                            // Right tab: the following text ends at the stop, e.g. stop 300, x 100
                            // and text 80 give 120; an absolute tab uses the full width as the
                            // stop.
                            case HorizontalAlignment.Right:
                                tabWidth = tabSeparator.IsAbsoluteTab ? Math.Max(0, width - x - estimatedTextWidth) : Math.Max(0, tabPositionValue - x - estimatedTextWidth);
                                break;

                            // Center tab: the text is centered on the stop, e.g. stop 200, x 50
                            // and text 60 give 120, capped so that the text does not pass the
                            // width.
                            case HorizontalAlignment.Center:
                                if(tabSeparator.IsAbsoluteTab)
                                {
                                    tabWidth = Math.Max(0, width / 2 - x - estimatedTextWidth / 2);
                                }
                                else
                                {
                                    tabWidth = tabPositionValue - x - estimatedTextWidth / 2;
                                    tabWidth = Math.Max(0, Math.Min(tabWidth, width - estimatedTextWidth - x));
                                }
                                break;

                            // Left tab: the width reaches the stop from x; an absolute tab takes a
                            // width equal to x.
                            case HorizontalAlignment.Left:
                                tabWidth = (tabSeparator.IsAbsoluteTab) ? x : Math.Max(0, tabPositionValue - x);
                                break;
                        }

                        // An absolute tab with zero width ends the search here.
                        if(tabSeparator.IsAbsoluteTab && tabWidth == 0)
                        {
                            break;
                        }
                    }

                    // Moving to the next position changes Id on the separator itself; after the
                    // last one, Id wraps to 0 and x is reset to 0 for the next pass.
                    if(tabWidth <= 0)
                    {
                        // See if there are any other tab positions.
                        if(++tabSeparator.Id >= tabPositions.Count)
                        {
                            // No more tab position, go to back to the first tab position until there is a match.
                            tabSeparator.Id = 0;
                            x = 0;

                            if(tabWidth == 0)
                            {
                                // No change in tabWidth mean that there is only one tab position with a 0 value. Stop.
                                break;
                            }
                        }

                        tabPosition = tabPositions[tabSeparator.Id];
                    }
                }

                // The chosen width replaces the default computed at the start.
                tabSeparator.Width = tabWidth;
            }
        }

        /// <summary>
        /// Builds a Borders with only the requested side set; drawing a right side also clears
        /// _activeBorder, which lets the next bordered brick start a new left edge.
        /// </summary>
        private void DrawSideBorder(bool isLeft, Graphics g, float x, float y, float w, float h)
        {
            Borders borders = new Borders();

            if(isLeft)
            {
                borders.Left = _activeBorder;
            }
            else
            {
                borders.Right = _activeBorder;
            }

            DrawBorders(g, x, y, w, h, borders);

            if(!isLeft)
            {
                _activeBorder = null;
            }
        }

        private void AlignVertical(float linesHeight)
        {
            // Reset on every call, so auto-height blocks and top alignment always draw with no
            // offset.
            _yPosAlignDelta = 0f;

            if(_heightIsFixed)
            {
                // The inner height: _height less the borders and paddings, which the draw offset
                // already adds above the lines.
                var height = _height - _borders.Top.Width / 2f - _borders.Top.Distance - _borders.Bottom.Width / 2f -
                             _borders.Bottom.Distance - _paddings.Top - _paddings.Bottom;

                // Example: inner height 100 with 60 of lines gives 20 for Middle and 40 for
                // Bottom; taller lines give a negative offset that moves the text up.
                switch(_verticalAlignment)
                {
                    case VerticalAlignment.Middle:
                        _yPosAlignDelta = (height - linesHeight)/2f;
                        break;

                    case VerticalAlignment.Bottom:
                        _yPosAlignDelta = (height - linesHeight);
                        break;
                }
            }
        }

        /// <summary>
        /// Only the last line is trimmed, and only when some text did not fit and trimming is
        /// enabled.
        /// </summary>
        private void Trim(Graphics graphics)
        {
            if(_allTextFit || _trimming == StringTrimming.None || _lines == null || _lines.Size == 0)
            {
                return;
            }

            int lastLine = _lines.Size - 1;
            Line line = _lines[lastLine];
            // The width here also excludes the side indents, and for a single-line block the first
            // indent too.
            float compWidth = _width - _borders.Left.Width/2f - _borders.Right.Width/2f - _paddings.Left - _paddings.Right - _indents.Left - _indents.Right;

            if(lastLine == 0)
            {
                compWidth -= _indents.First;
            }

            // Remove ending separators.
            TrimLineEndingSeparators(line);

            // The ellipsis is built only for the Ellipsis modes, with the last string style; its
            // width is reserved while trimming.
            Word ellipsisUnit = null;
            float ellipsisWidth = 0;

            if(_trimming == StringTrimming.EllipsisCharacter || _trimming == StringTrimming.EllipsisWord)
            {
                ellipsisUnit = GetEllipsisWord(Width, graphics, _lastStyle);
                ellipsisWidth = ellipsisUnit.Width;
            }

            // Removes characters in Character modes, or when one unit is left, and whole words
            // otherwise, until the line plus the ellipsis fits or nothing more can be removed.
            while(line.Width + ellipsisWidth > compWidth)
            {
                if(_trimming == StringTrimming.EllipsisCharacter || _trimming == StringTrimming.Character ||
                    line.Units.Size == 1)
                {
                    if(!TrimLineLastChar(graphics, line))
                    {
                        break;
                    }
                }
                else
                {
                    if(!TrimLineLastWord(line))
                    {
                        break;
                    }
                }
            }

            // Removing a word can leave a space at the end, so trailing separators are removed
            // again before the ellipsis.
            TrimLineEndingSeparators(line);

            // Add ellipsis.
            if(ellipsisUnit != null)
            {
                // The ellipsis counts toward both widths so that Align positions it with the rest
                // of the line.
                line.Units.Add(ellipsisUnit);

                line.Width += ellipsisUnit.Width;
                line.ActiveWidth += ellipsisUnit.Width;
            }
        }

        /// <summary>
        /// Collects the Blocks.Image units among the first ActiveCount - 1 units of the line.
        /// </summary>
        private List<Blocks.Image> GetImageUnitsFromLine(Line line)
        {
            int i = 0;
            UnitCollection units = line.Units;
            int c = line.ActiveCount - 1;
            List<Blocks.Image> images = new List<Blocks.Image>();

            for(; i < c; i++)
            {
                Unit unit = units[i];

                if(unit is Blocks.Image)
                {
                    images.Add((Blocks.Image) unit);
                }
            }

            return images;
        }

        /// <summary>
        /// Fills the tab's width with leader characters in the current font; an unknown leader
        /// falls back to a space.
        /// </summary>
        private void DrawTabStopPosition(TabSeparator tabSeparator, float x, float y, Graphics graphics)
        {
            if(tabSeparator == null || tabSeparator.Style == null)
            {
                return;
            }

            if(tabSeparator.Style.TabPositions != null && tabSeparator.Id < tabSeparator.Style.TabPositions.Count)
            {
                TabPosition tabPosition = tabSeparator.Style.TabPositions[tabSeparator.Id];

                if(tabPosition.Leader != LeaderCharacter.None)
                {
                    char leaderChar = ' ';

                    switch (tabPosition.Leader)
                    {
                        case LeaderCharacter.Dot:
                            leaderChar = '.';
                            break;
                        case LeaderCharacter.Underscore:
                            leaderChar = '_';
                            break;
                        case LeaderCharacter.Hyphen:
                            leaderChar = '-';
                            break;
                    }

                    float charWidth = graphics.CharWidth(leaderChar);
                    // Convert.ToInt32 rounds to the nearest integer, with halves going to the even
                    // one, e.g. width 50 and char width 4 give 12.5, which becomes 12.
                    int charCount = Convert.ToInt32(tabSeparator.Width/charWidth);
                    
                    graphics.DrawSolidString(x, y, Enumerable.Repeat(leaderChar, charCount).ToArray(), charCount);
                }
            }
        }

        /// <summary>
        /// Three '.' atoms in the given style are composed, and the first unit is taken as the
        /// ellipsis word.
        /// </summary>
        private static Word GetEllipsisWord(float width, Graphics graphics, Style style)
        {
            var atoms = new AtomCollection(3);
            atoms.Add(new CharAtom('.', style));
            atoms.Add(new CharAtom('.', style));
            atoms.Add(new CharAtom('.', style));

            return (Word) Utils.ComposeUnits(atoms, width, graphics)[0];
        }

        /// <summary>
        /// From the end, trailing separators are removed whole, image and shape units are passed
        /// over, and then one character is taken off the last non-empty brick of the last word. Its
        /// width, measured with the current graphics font, is subtracted from the brick, word and
        /// line; returns true after one character.
        /// </summary>
        private static bool TrimLineLastChar(Graphics graphics, Line line)
        {
            if(line == null || line.Units.Size == 0)
            {
                return false;
            }

            for(int i = line.Units.Size - 1; i >= 0; i--)
            {
                Unit unit = line.Units[i];

                if(unit.Type == UnitType.Separator)
                {
                    line.Width -= unit.Width;
                    line.ActiveWidth -= unit.Width;
                    line.Units.Remove(i);
                }
                else if(unit.Type == UnitType.Word)
                {
                    Word tmp = (Word) unit;

                    for(int j = tmp.Bricks.Size - 1; j >= 0; j--)
                    {
                        Brick brick = tmp.Bricks[j];

                        if(brick.Text.Size > 0)
                        {
                            var length = graphics.CharWidth(brick.Text[brick.Text.Size - 1]);
                            brick.Text.Remove(brick.Text.Size - 1);
                            brick.Width -= length;
                            tmp.Width -= length;
                            line.Width -= length;
                            line.ActiveWidth -= length;

                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Trailing separators are removed and then the last word, but a word that is the only unit
        /// left stays, and the method returns false so that Trim stops.
        /// </summary>
        private static bool TrimLineLastWord(Line line)
        {
            if(line == null || line.Units.Size == 0)
            {
                return false;
            }

            for(int i = line.Units.Size - 1; i >= 0; i--)
            {
                Unit unit = line.Units[i];

                if(unit.Type == UnitType.Separator)
                {
                    line.Width -= unit.Width;
                    line.ActiveWidth -= unit.Width;
                    line.Units.Remove(i);
                }
                else if(unit.Type == UnitType.Word)
                {
                    //If the last word is the only word in the line, we don't remove it and return false.
                    if (line.Units.Size == 1)
                    {
                        return false;
                    }

                    line.Width -= unit.Width;
                    line.ActiveWidth -= unit.Width;

                    line.Units.Remove(i);

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Stops at the first non-separator from the end; ActiveWidth shrinks only once Width falls
        /// below it, because trailing separators past the last word were never counted in
        /// ActiveWidth.
        /// </summary>
        private static void TrimLineEndingSeparators(Line line)
        {
            if(line == null || line.Units.Size == 0)
            {
                return;
            }

            for(int i = line.Units.Size - 1; i >= 0; i--)
            {
                Unit unit = line.Units[i];

                if(unit.Type != UnitType.Separator)
                {
                    break;
                }

                line.Width -= unit.Width;

                if(line.Width < line.ActiveWidth)
                {
                    line.ActiveWidth -= unit.Width;
                }

                line.Units.Remove(i);
            }
        }

        /// <summary>
        /// Without lines, Measure has to run again before the next Draw.
        /// </summary>
        public override void DropLayout()
        {
            _lines = null;

            base.DropLayout();
        }
    }
}
