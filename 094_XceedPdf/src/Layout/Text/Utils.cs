/*
 * Turns styled atoms into layout units and positions finished lines. ComposeUnits measures
 * characters through a Graphics object and groups them into words made of same-style bricks, plus
 * separators, images and shapes. It breaks words that would exceed the given width. AdjustLine
 * enlarges a line's ascent and height for its images and sets each image's Ascent. Align sets line
 * indents and per-unit extra width for left, center, right or justified text. Helper keeps
 * underline, strikeout and hyperlink state across successive Update calls, so each is started and
 * ended only when it changes.
 */
using System.Linq ;
using Xceed.Drawing ;
using Xceed.Pdf.Layout.Shape ;
using Xceed.Pdf.Layout.Text.Atoms ;
using Xceed.Pdf.Layout.Text.Blocks ;
using Xceed.Pdf.Utils ;

namespace Xceed.Pdf.Layout.Text
{
  using Font = Xceed.Drawing.Font;
  using Line = Xceed.Pdf.Layout.Text.Blocks.Line;
  using ImageCollection = Xceed.Pdf.Layout.Text.Blocks.ImageCollection;

  internal class Utils
  {
    /// <summary>
    /// Remembers which decorations and which hyperlink are open on the Graphics object between
    /// calls. Start and end calls are therefore issued only on changes.
    /// </summary>
    internal class Helper
    {
      internal Helper()
      {
        m_hyperlinkStarted = false;
        m_underlineStarted = false;
        m_strikeoutStarted = false;
        m_hyperlink        = null;
      }

      internal bool HyperlinkStarted
      {
        get { return m_hyperlinkStarted; }
        set { m_hyperlinkStarted = value; }
      }

      internal bool UnderlineStarted
      {
        get { return m_underlineStarted; }
        set { m_underlineStarted = value; }
      }

      internal bool StrikeoutStarted
      {
        get { return m_strikeoutStarted; }
        set { m_strikeoutStarted = value; }
      }

      internal Hyperlink Hyperlink
      {
        get { return m_hyperlink; }
        set { m_hyperlink = value; }
      }

      /// <summary>
      /// Applies a style and a hyperlink to graphics. A null style falls back to Text.DefaultStyle,
      /// a local font takes precedence over the regular font, and any non-normal font variant draws
      /// with a font scaled by GetFontVariantSize. Underline and strikeout are opened when the font
      /// style has them and closed when it does not.
      /// </summary>
      internal void Update(
        Graphics graphics,
        Style    style,
        Hyperlink hyperlink)
      {
        if (style == null)
          style = Text.DefaultStyle;

        LocalFont localFont = style.LocalFont;
        Font      font      = style.Font;
        FontStyle fontStyle = 0;

        graphics.Pen = style.Pen;

        if (style.FontVariant == FontVariant.Normal)
        {
          if (localFont != null)
          {
            graphics.LocalFont = localFont;
            fontStyle          = localFont.Style;
          }
          else
          {
            graphics.Font = font;
            fontStyle     = font.Style;
          }
        }
        else
        {
          if (localFont != null)
          {
            // For example, a 10 point local font in a variant is drawn at 7 points.
            float size = GetFontVariantSize(localFont.Size);
            graphics.LocalFont = new LocalFont(localFont.Name, localFont.Style, size);
            fontStyle          = localFont.Style;
          }
          else
          {
            float size = GetFontVariantSize(font.Size);
            graphics.Font = new Font(font.Name, size, font.Style);
            fontStyle     = font.Style;
          }
        }

        // Begin/End Underline.
        if ((fontStyle & FontStyle.Underline) == FontStyle.Underline)
        {
          // The double flag is refreshed on every call, even while an underline is already open.
          graphics.IsDoubleUnderline = style.IsDoubleUnderline;
          if (!m_underlineStarted)
          {
            graphics.StartUnderline(false);
            m_underlineStarted = true;
          }
        }
        else // != FontStyle.Underline
        {
          if (m_underlineStarted)
          {
            graphics.EndUnderline(false);
            m_underlineStarted = false;
          }
        }

        // Begin/End Strikeout
        if ((fontStyle & FontStyle.Strikeout) == FontStyle.Strikeout)
        {
          graphics.IsDoubleStrikeThrough = style.IsDoubleStrikeThrough;
          if (!m_strikeoutStarted)
          {
            graphics.StartStrikeout();
            m_strikeoutStarted = true;
          }
        }
        else // !=FontStyle.Strikeout
        {
          if (m_strikeoutStarted)
          {
            graphics.EndStrikeout();
            m_strikeoutStarted = false;
          }
        }

        // Begin/End Hyperlink
        if (m_hyperlink != hyperlink)
        {
          // Any change of hyperlink, including to or from null, closes the open link before a new
          // one may start.
          m_hyperlink = hyperlink;
          if (m_hyperlinkStarted)
          {
            graphics.EndHyperlink();
            m_hyperlinkStarted = false;
          }

          if (m_hyperlink != null)
          {
            // Donot Take hdest if Href is available
            if (!string.IsNullOrEmpty(m_hyperlink.HRef))
              graphics.StartHyperlink(m_hyperlink.HRef);
            else
              graphics.StartHyperlink(m_hyperlink.HDest);
            m_hyperlinkStarted = true;
          }
        }

        graphics.Brush       = style.Brush;
        graphics.CharSpacing = style.CharSpacing;
        // Only a negative Position produces an offset: Position -3 gives OffsetY 3, and Position 4
        // gives 0.
        graphics.OffsetY     = style.Position < 0 ? -style.Position : 0;
      }

      /// <summary>
      /// Closes an open underline and leaves strikeout and hyperlink state alone. Does nothing when
      /// no underline is open.
      /// </summary>
      internal void EndUnderline(Graphics graphics)
      {
        if (m_underlineStarted)
        {
          graphics.EndUnderline(false);
          m_underlineStarted = false;
        }
      }

      /// <summary>
      /// Closes an open strikeout. Does nothing when none is open.
      /// </summary>
      internal void EndStrikeout(Graphics graphics)
      {
        if (m_strikeoutStarted)
        {
          graphics.EndStrikeout();
          m_strikeoutStarted = false;
        }
      }

      bool m_hyperlinkStarted;
      bool m_underlineStarted;
      bool m_strikeoutStarted;

      Hyperlink m_hyperlink;
    } // class Helper

    /// <summary>
    /// Walks the atoms once and returns units in atom order. word is the open word and brick the
    /// brick being filled; setting them to null makes the next character start a new word. ascent
    /// and height come from the font metrics of the current style and are recomputed only when the
    /// style changes. A width of zero or less turns off width-based word breaking.
    /// </summary>
    internal static UnitCollection ComposeUnits(AtomCollection atoms, float width, Graphics graphics)
    {
      UnitCollection units   = new UnitCollection();
      Word           word    = null;
      Brick          brick   = null;
      float          ascent  = 0;
      float          height  = 0;
      Style          style   = null;
      Hyperlink      hyperlink = null;
      // The id of the tab stop.
      int sequentialId = 0;

      // Process atoms.
      int index = 0, size = atoms.Size;
      for (; index < size; index++)
      {
        Atom atom = atoms[index];
        AtomType atomType = atom.Type;
        switch (atomType)
        {
          case AtomType.Char:
            {
              CharAtom charAtom = (CharAtom) atom;
              // Hidden characters produce no unit and leave the open word and brick as they were.
              if ((charAtom != null) && charAtom.Style.Hidden)
                continue;

              bool styleChanged = false;

              // A change is detected by comparing with the style of the previous character atom.
              if (style != charAtom.Style)
              {
                style = charAtom.Style;
                if (style == null)
                  style = Text.DefaultStyle;

                LocalFont localFont = style.LocalFont;
                Font      font      = style.Font;

                // The full-size font is set first, so ascent and height are taken from it.
                if (localFont != null)
                  graphics.LocalFont = localFont;
                else
                  graphics.Font = font;

                graphics.CharSpacing = style.CharSpacing;

                FontMetrics fontMetrics = graphics.FontMetrics;
                ascent = fontMetrics.Ascent;
                // The absolute Position adds to the height so raised or lowered text still fits.
                // For example, a metrics height of 12 with Position -3 gives 15.
                height = fontMetrics.Height + System.Math.Abs(style.Position);

                if (style.FontVariant != FontVariant.Normal)
                {
                  if (localFont != null)
                  {
                    float variantSize = GetFontVariantSize(localFont.Size);
                    graphics.LocalFont = new LocalFont(localFont.Name, localFont.Style, variantSize);
                  }
                  else
                  {
                    float variantSize = GetFontVariantSize(font.Size);
                    graphics.Font = new Font(font.Name, variantSize, font.Style);
                  }

                  // Only subscript takes its metrics from the reduced font, with ascent at 90
                  // percent. Other variants keep the full-size metrics while character widths are
                  // measured with the reduced font.
                  if (style.FontVariant == FontVariant.Subscript)
                  {
                    fontMetrics = graphics.FontMetrics;
                    ascent = 0.9f * fontMetrics.Ascent;
                    height = fontMetrics.Height + System.Math.Abs(style.Position);
                  }
                }

                styleChanged = true;
              }

              // The width is measured with the font currently on graphics, which for a variant is
              // the reduced one.
              float charWidth = graphics.CharWidth(charAtom.Char);

              // Separators
              #region Separators
              Separator separator = null;
              switch (charAtom.Char)
              {
                case ' ':
                  separator = new SpaceSeparator();
                  break;

                // Tabs and vertical tabs are numbered in order within a line, and \r and \n reset
                // the count. For example, a\tb\tc\rd\t numbers the tabs 0, 1 and then 0.
                case '\t':
                  separator = new TabSeparator();
                  ((TabSeparator) separator).Id = sequentialId;
                  sequentialId += 1;
                  break;

                // A vertical tab becomes a tab separator flagged as absolute and shares the same
                // numbering.
                case '\v':
                  //echappement alignment.
                  separator = new TabSeparator();
                  ((TabSeparator)separator).Id = sequentialId;
                  sequentialId += 1;
                  ((TabSeparator)separator).IsAbsoluteTab = true;
                  break;                  

                case '\r':
                  separator = new EOLSeparator();
                  sequentialId = 0;
                  break;

                case '\n':
                  separator = new EOPSeparator();
                    sequentialId = 0;
                  break;
              }

              if (separator != null)
              {
                hyperlink = charAtom.Hyperlink;

                // Separators take the current style's metrics. Their width may then be replaced by
                // the style's spacing below.
                separator.Width = charWidth;
                separator.Height = height;
                separator.Ascent = ascent;
                separator.Style = style;
                separator.Hyperlink = hyperlink;

                switch (separator.Subtype)
                {
                  case SeparatorType.Space:
                    // A non-zero WordSpacing replaces the measured space width rather than adding
                    // to it.
                    if (style.WordSpacing != 0)
                      separator.Width = style.WordSpacing;
                    break;

                  case SeparatorType.Tab:
                    if (style.TabSpacing != 0)
                      separator.Width = style.TabSpacing;
                    break;

                  case SeparatorType.EOL:
                    // Line and paragraph ends get a fixed width of 10, whatever the font.
                    separator.Width = 10;
                    break;

                  case SeparatorType.EOP:
                    separator.Width = 10;
                    break;
                }

                units.Add(separator);
                // A separator always ends the open word, so the next character begins a new one.
                word = null;
                brick = null;
                continue;
              }
              #endregion

              // Break words at the right side, unless width is 0
              if (word != null && width > 0)
              {
                // Starts a new word when the next character would make the word reach width + 1.
                // With width 100, a 95-wide word accepts a 5-wide character (total 100) but not a
                // 6-wide one (total 101).
                if (word.Width + charWidth >= width + 1)
                {
                  word = null;
                  brick = null;
                }
              }

              // A new brick is needed for a new word, a new style or a different hyperlink. A new
              // word is created only when none is open, so one word can hold bricks of several
              // styles.
              if ((word == null) || styleChanged || (hyperlink != charAtom.Hyperlink))
              {
                hyperlink = charAtom.Hyperlink;

                if (word == null)
                {
                  word = new Word();
                  units.Add(word);
                }

                brick = new Brick();
                brick.Ascent = ascent;
                brick.Height = height;
                brick.Style = style;
                brick.Hyperlink = hyperlink;

                // A word's ascent and height are the largest of its bricks' values.
                if (word.Ascent < ascent)
                  word.Ascent = ascent;

                if (word.Height < brick.Height)
                  word.Height = brick.Height;

                word.Bricks.Add(brick);
              }

              word.Width += charWidth;
              brick.Width += charWidth;
              brick.Text.Add(charAtom.Char);

              // A hyphen stays in its word and then closes it, so well-known yields the words
              // well- and known with no separator between them.
              if (charAtom.Char == '-')
              {
                word = null;
                brick = null;
              }
            }
            break;

          case AtomType.Image:
            {
              ImageAtom imageAtom = (ImageAtom) atom;

              Blocks.Image image = new Blocks.Image();
              hyperlink = imageAtom.Hyperlink;

              image.X = imageAtom.X;
              image.Y = imageAtom.Y;
              // A zero or negative atom size falls back to the image's own size.
              image.Width = (imageAtom.Width  > 0) ? imageAtom.Width  : imageAtom.InternalImage.Width;
              image.Height = (imageAtom.Height > 0) ? imageAtom.Height : imageAtom.InternalImage.Height;
              // Ascent starts at 0 here; AdjustLine is where an image's Ascent gets its aligned
              // value.
              image.Ascent = 0;
              image.Hyperlink = hyperlink;
              image.InternalImage = imageAtom.InternalImage;
              image.Alignment = imageAtom.Alignment;
              image.Compressor = imageAtom.Compressor;

              units.Add(image);

              // Images, like separators, end the open word.
              word = null;
              brick = null;
            }
            break;

          case AtomType.Shape:
            {
              ShapeAtom shapeAtom = (ShapeAtom) atom;

              Blocks.Shape shape = new Blocks.Shape();
              hyperlink = shapeAtom.Hyperlink;

              shape.X = shapeAtom.X;
              shape.Y = shapeAtom.Y;
              // Shapes follow the same sizing and word-ending rules as images, but have no
              // compressor.
              shape.Width = (shapeAtom.Width  > 0) ? shapeAtom.Width  : shapeAtom.InternalShape.Width;
              shape.Height = (shapeAtom.Height > 0) ? shapeAtom.Height : shapeAtom.InternalShape.Height;
              shape.Ascent = 0;
              shape.Hyperlink = hyperlink;
              shape.InternalShape = shapeAtom.InternalShape;
              shape.Alignment = shapeAtom.Alignment;

              units.Add(shape);

              word = null;
              brick = null;
            }
            break;
        } // switch
      }

      return units;
    }

    /// <summary>
    /// Fits a line around its images. ascent is the tallest image height. alignedAscent is the
    /// largest ascent the images need by alignment: 0 for Top, the midpoint of tallest image and
    /// line ascent for Middle, and the full tallest height for Bottom. The line's ascent and height
    /// only grow and keep the original descent. An empty collection leaves the line untouched.
    /// </summary>
    internal static void AdjustLine(Line line, ImageCollection images)
    {
      if (images.Size == 0)
        return;

      float ascent = 0;
      float alignedAscent = 0;

      // Compute ascent
      int index = 0, size = images.Size;
      for (; index < size; index++)
      {
        UnitData image = images[index];
        if (ascent < image.Height)
          ascent = image.Height;
      }

      // Compute aligned ascent
      if (ascent < line.Ascent)
      {
        // When the line is already taller than every image, the images are placed against the
        // line's own ascent, and the line keeps that ascent.
        ascent        = line.Ascent;
        alignedAscent = line.Ascent;
      }
      else
      {
        index = 0; size = images.Size;
        for (; index < size; index++)
        {
          UnitData image    = images[index];
          float    imageAsc = 0;

          switch (image.Alignment)
          {
            case ImageAlignment.Middle:
            {
              imageAsc = (ascent + line.Ascent) / 2;
              break;
            }
            case ImageAlignment.Bottom:
            {
              imageAsc = ascent;
              break;
            }
          }

          if (alignedAscent < imageAsc)
            alignedAscent = imageAsc;
        }
      }

      // Descent is read before line.Ascent changes, so it stays the text's original descent.
      // Example: line ascent 10, height 14 and one 30-high Bottom image give ascent 30 and height
      // 34.
      float descent = line.Height - line.Ascent;

      if (line.Ascent < alignedAscent)
        line.Ascent = alignedAscent;
      if (line.Height < ascent)
        line.Height = ascent + descent;
      // Covers the case where the height was not below ascent but the raised ascent plus the
      // descent still exceeds it.
      if ((line.Ascent + descent) > line.Height)
        line.Height = line.Ascent + descent;

      // Each image's Ascent is derived from the tallest height by alignment and clamped at 0. With
      // a tallest image of 30, a 20-high Middle image gets (30 - 20) / 2 = 5.
      index = 0; size = images.Size;
      for (; index < size; index++)
      {
        UnitData image = images[index];
        switch (image.Alignment)
        {
          case ImageAlignment.Top:
          {
            image.Ascent = 0;
            break;
          }
          case ImageAlignment.Middle:
          {
            image.Ascent = (ascent - image.Height) / 2;
            break;
          }
          case ImageAlignment.Bottom:
          {
            image.Ascent = ascent - image.Height;
            break;
          }
        }

        if (image.Ascent < 0)
          image.Ascent = 0;
      }

      // Clearing empties the caller's collection, so images must be gathered again for each line.
      images.Clear();
    }

    // lines should only contain Units (not Blocks - compose detail in Blocks.LineCollection)
    internal static void Align(
        LineCollection lines,
        float          width,
        Indents        indents,
        TextAlignment  alignment,
        bool           first,
        bool           last)
    {
      // Sets each line's Indent and each unit's ExtraWidth for the alignment. first adds
      // indents.First to the first line that contains a word. last keeps the final line from being
      // justified unless it holds a wrapped object separator. A null or empty collection is
      // ignored.
      if (lines == null)
        return;
      if (lines.Size == 0)
        return;

      // Reset units extra width
      int i = 0;
      // Extra width is cleared on every line first, so realigning does not add to earlier results,
      // and non-justified alignments end with none.
      int count = lines.Size;
      for (; i < count; i++)
      {
        UnitCollection units = lines[i].Units;

        for (int iUnit = 0, nUnit = units.Size; iUnit < nUnit; iUnit++)
          units[iUnit].ExtraWidth = 0f;
      }

      float lineWidth = width;
      bool  firstDone = false;

      switch (alignment)
      {
        case TextAlignment.Left:
          i = 0;
          for (; i < count; i++)
          {
            Line line = lines[i];
            line.Indent = indents.Left;
            // firstDone lets the first-line indent apply only once, to the first line that
            // contains a word. Lines holding only separators or images are passed over.
            if (((first) && (!firstDone) && (IsLineContainingWord(line))))
            {
              line.Indent += indents.First;
              firstDone    = true;
            }
          }
          break;

        case TextAlignment.Center:
          i = 0;
          for (; i < count; i++)
          {
            Line line = lines[i];
            // A line with wrapped object separators is split into runs between them, and each run
            // is centred in its own gap. containingWidth is the width of the run since the last
            // separator.
            if (IsLineContainingWrappedObjectSeparator(line))
            {
              float containingWidth = 0f;
              WrappedObjectSeparator previous = null;

              for (int j = 0; j < line.Units.Size; j++)
              {
                Unit u = line.Units[j];

                if (u is WrappedObjectSeparator separator)
                {
                  // Check if last unit was a space, since we want to ignore the space's width.
                  if (j > 0 && line.Units[j-1].Type == UnitType.Separator)
                    containingWidth -= line.Units[j-1].Width;
                  
                  // Calculate the unit's indent only if this is the first WrappedObjectSeparator in the line.
                  if (previous == null)
                  {
                    float firstIndent = 0f;
                    if (((first) && (!firstDone) && (IsLineContainingWord(line))))
                    {
                        firstIndent = indents.First;
                        firstDone    = true;
                    }

                    // The first run is centred between the left indent (plus any first-line
                    // indent) and the separator's X. For example, X 200, run 100 and left 20 give
                    // (200 - 100 - 20) / 2 + 20 = 60.
                    line.Indent = ((separator.X - containingWidth) - (indents.Left + firstIndent)) / 2 + indents.Left + firstIndent;
                  }

                  // Configure the spacing after the previous wrap unit.
                  if (previous != null)
                  {
                    // Later runs are centred in the gap between the previous separator's right
                    // edge and this separator's X. The result is stored on the previous separator.
                    previous.IndentAfterWrappedObject = (separator.X - (previous.X + previous.Width) - containingWidth) / 2;
                  }

                  containingWidth = 0f;
                  previous = separator;
                }
                else
                {
                  containingWidth += u.Width;
                  if (j == line.Units.Size - 1 && previous != null)
                  {
                    // A run after the last separator is centred in the space up to the full line
                    // width.
                    previous.IndentAfterWrappedObject = (lineWidth - (previous.X + previous.Width) - containingWidth) / 2;
                  }
                }
              }
            }
            else
            {
              // Otherwise the line is centred but never starts left of indents.Left. For example,
              // width 300, active width 200 and left 20 give 50.
              line.Indent = System.Math.Max((lineWidth - line.ActiveWidth) / 2, indents.Left);
            }
            
            // For lines with wrapped separators, firstDone was already set above when it applied.
            // So this adds the first-line indent only to plainly centred lines.
            if (((first) && (!firstDone) && (IsLineContainingWord(line))))
            {
              line.Indent += indents.First;
              firstDone    = true;
            }
          }
          break;

        case TextAlignment.Right:
          i = 0;
          for (; i < count; i++)
          {
            Line line = lines[i];
            if (IsLineContainingWrappedObjectSeparator(line))
            {
              float containingWidth = 0f;
              WrappedObjectSeparator previous = null;

              for (int j = 0; j < line.Units.Size; j++)
              {
                Unit u = line.Units[j];

                if (u is WrappedObjectSeparator separator)
                {
                  // Check if last unit was a space, since we want to ignore the space's width.
                  if (j > 0 && line.Units[j-1].Type == UnitType.Separator)
                    containingWidth -= line.Units[j-1].Width;

                  // Calculate the unit's indent only if this is the first WrappedObjectSeparator in the line.
                  if (previous == null)
                  {
                    if (((first) && (!firstDone) && (IsLineContainingWord(line))))
                    {
                      firstDone = true;
                    }

                    // The first run is pushed right until it ends at the separator's X. The first
                    // line is marked done here without adding indents.First.
                    line.Indent = separator.X - containingWidth;
                  }

                  // Configure the spacing after the previous wrap unit.
                  if (previous != null)
                  {
                    // Later runs likewise end at the next separator's X.
                    previous.IndentAfterWrappedObject = separator.X - (previous.X + previous.Width) - containingWidth;
                  }

                  previous = separator;
                  containingWidth = 0f;
                }
                else
                {
                  containingWidth += u.Width;
                  if (j == line.Units.Size - 1 && previous != null)
                  {
                    // A trailing separator unit is left out, so the last visible unit ends at the
                    // line width.
                    if (u.Type == UnitType.Separator)
                      containingWidth -= u.Width;
                    previous.IndentAfterWrappedObject = lineWidth - (previous.X + previous.Width) - containingWidth;
                  }
                }
              }
            }
            else
            {
              // For example, width 300, active width 200 and right indent 10 give an indent of 90.
              line.Indent = lineWidth - line.ActiveWidth - indents.Right;
              if (((first) && (!firstDone) && (IsLineContainingWord(line))))
              {
                line.Indent += indents.First;
                firstDone    = true;
              }
            }
          }
          break;

        case TextAlignment.Justify:
          i = 0;
          // i is advanced before the line is handled, so i == count identifies the last line.
          while (i < count)
          {
            Line line = lines[i];
            i++;

            // do not justify the last line
            if (!line.Wrapped)
            {
              // With last set, the final line stays ragged unless it holds a wrapped object
              // separator.
              if (((!last) || (i != count)) || IsLineContainingWrappedObjectSeparator(line))
              {
                UnitCollection units = line.Units;
                // Extra width goes to every active unit but the last, so nunit is the number of
                // gaps. A line with one active unit is not stretched.
                int            nunit = line.ActiveCount - 1;
                if (nunit > 0)
                {
                  if (IsLineContainingWrappedObjectSeparator(line))
                  {
                    // buffer collects the run of units since the last wrapped separator. Each run
                    // is stretched to fill the space before the next separator.
                    System.Collections.Generic.List<Unit> buffer = new System.Collections.Generic.List<Unit>();
                    WrappedObjectSeparator previous = null;

                    for (int j = 0; j < line.Units.Size; j++)
                    {
                      Unit u = line.Units[j];
                      if (u is WrappedObjectSeparator separator)
                      {
                        // Calculate the unit's indent only if this is the first
                        // WrappedObjectSeparator in the line.
                        float totalWidth = buffer.Sum(x => x.Width);
                        int unitCount = buffer.Count;
                        // A trailing separator in the run is left out of the width and out of the
                        // units that receive extra width.
                        if (buffer.Count > 0 && buffer[buffer.Count - 1].Type == UnitType.Separator)
                        {
                          totalWidth -= buffer[buffer.Count - 1].Width;
                          unitCount--;
                        }

                        float extraWidth = 0;
                        if (previous == null)
                        {
                          // Extra first.
                          float firstWidth = ((first) && (!firstDone) && ((i >= 1) && (IsLineContainingWord(line)))) ? indents.First : 0;
                          // Example: a separator at X 200, no indents and three units totalling
                          // 170 give (200 - 170) / 2 = 15 to each of the first two units.
                          extraWidth = (separator.X - totalWidth - firstWidth - indents.Left) / System.Math.Max(1, (unitCount - 1));
                        }
                        else
                        {
                          // Assign the extra width to the previous block of units.
                          extraWidth = (separator.X - (previous.X + previous.Width) - totalWidth) / System.Math.Max(1, (unitCount - 1));
                        }
                        
                        // Negative extra width is clamped to 0, so an overfull run is not
                        // squeezed.
                        extraWidth = System.Math.Max(0, extraWidth);
                        for (int k = 0; k < unitCount - 1; k++)
                        {
                          buffer[k].ExtraWidth = extraWidth;
                        }

                        previous = separator;
                        buffer.Clear();
                      }
                      else
                      {
                        buffer.Add(u);
                        if (j == line.Units.Size - 1 && previous != null)
                        {
                          float totalWidth = buffer.Sum(x => x.Width);
                          int unitCount = buffer.Count;

                          // Remove the last space from the total width if there is one at the end.
                          if (u.Type == UnitType.Separator)
                          {
                            totalWidth -= u.Width;
                            unitCount--;
                          }

                          // The run after the last separator is stretched to the full line width.
                          float extraWidth = (lineWidth - (previous.X + previous.Width) - totalWidth) / (unitCount - 1);
                          for (int k = 0; k < unitCount - 1; k++)
                          {
                            buffer[k].ExtraWidth = extraWidth;
                          }
                        }
                      }
                    }
                  }
                  else
                  {
                    // reprendre le dernier tabulator pour la largeur des derniers blocks
                    float extraWidth = 0;
                    // Finds the last tab among the non-null entries of the unit buffer. Units up
                    // to and including it keep their positions, and only the units after it are
                    // stretched.
                    int tabID = units.Buffer.Where(unit => unit != null).ToList().FindLastIndex(unit => unit is TabSeparator);

                    // Example: width 300, active width 240 and nunit 4 give 15 to each of units 0
                    // to 3 when there is no tab. With the last tab at 1, the 60 is shared by units
                    // 2 and 3 at 30 each.
                    extraWidth = (tabID < 0) ? (lineWidth - line.ActiveWidth) / nunit : (lineWidth - line.ActiveWidth) / (nunit - (tabID + 1));
                    for (int j = (tabID < 0) ? 0 : tabID + 1; j < nunit; j++)
                    {
                      units[j].ExtraWidth = extraWidth;
                    }
                  }
                }
              }
            }

            // Every justified line, stretched or not, starts at the left indent, plus the
            // first-line indent where it applies.
            line.Indent = indents.Left;
            if (((first) && (!firstDone) && ((i >= 1) && (IsLineContainingWord(line)))))
            {
              line.Indent += indents.First;
              firstDone    = true;
            }
          }
          break;
      }
    }

    /// <summary>
    /// Only units before the last active one are checked, so a wrapped object separator that is the
    /// final active unit does not count.
    /// </summary>
    static bool IsLineContainingWrappedObjectSeparator(Line line)
    {
      for (int i = 0, n = line.ActiveCount - 1; i < n; i++)
      {
        if (line.Units[i] is WrappedObjectSeparator)
          return true;
      }

      return false;
    }

    /// <summary>
    /// Unlike the check above, this scans every unit, not only the active ones.
    /// </summary>
    static bool IsLineContainingWord(Line line)
    {
      for (int i = 0, n = line.Units.Size; i < n; i++)
      {
        if (line.Units[i] is Word)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Variant text uses 70 percent of the size, so 12 points becomes 8.4.
    /// </summary>
    static float GetFontVariantSize(float size)
    {
      return size * 0.7f;
    }
  } // class Utils
} // namespace Xceed.Pdf.Layout.Text
