/*
 * Lays out, draws and exports a text element that may wrap across several lines. Each text and
 * style setting is stored as an override in PropertyTable and falls back to the wrapped
 * MultiLineLabel. GetMinMax chooses its wrap width first from a fixed width in the area's size
 * overrides, then from fixed-width constraints. Otherwise it derives a size range from the
 * unwrapped text and from its longest word, found by ObtainLargestWord. CreateArea sets the area's
 * aspect axis to horizontal, Render draws into the bounds layout assigned, and Export always
 * passes true to ExportText.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Reporting.Paper.Render
{
   internal class MultiLineLabelRenderer
      : ElementRenderer
   {
      #region Constructors

      public MultiLineLabelRenderer( MultiLineLabel multiLineLabel )
         : base( multiLineLabel )
      {
      }

      #endregion

      #region ElementRenderer

      public override Area CreateArea( Environment e )
      {
         Area area = base.CreateArea( e );

         area.AspectAxis = Axis.Horizontal;

         return area;
      }

      /// <summary>
      /// Tries three cases in order: a fixed width on the area's own SizeLimitOverrides, a fixed
      /// width in the incoming constraints, and free width. In the two fixed cases the text is
      /// measured wrapped to that width with unbounded height. Height is then pinned to the wrapped
      /// height, while width may grow without limit.
      /// </summary>
      public override void GetMinMax( 
         MinMax minmax, 
         MinMax constraints, 
         LayoutableCollection parentList,
         object context )
      {
         Environment environment = ( Environment )context;

         base.GetMinMax( minmax, constraints, parentList, context );

         SizeD size;

         // Measurement uses MeasurementGraphics from the Environment context, which must be an
         // Environment or the cast throws.
         Graphics graphics = environment.MeasurementGraphics;

         // This format is not in a using block; it is disposed explicitly at the end of the
         // method.
         StringFormat format = new StringFormat();

         string text = this.Text;
         System.Drawing.Font font = this.Font;

         // Trimming is off so that every measured size covers the whole text.
         format.Trimming = StringTrimming.None;

         // When WordWrap is false, NoWrap stops the text from breaking even under the width limits
         // below, which matches how Render draws it.
         if( this.WordWrap == false )
         {
            format.FormatFlags |= StringFormatFlags.NoWrap;
         }

         // The area's own size override takes precedence over the constraints passed in by the
         // parent.
         if( this.AreaInternal.SizeLimitOverrides.IsWidthFixed() )
         {
            // The box is the fixed width by unbounded height, so the measured height is however
            // many wrapped lines the text needs at that width.
            size = Engine.MeasureString( text, font,
               new SizeD( this.AreaInternal.SizeLimitOverrides.MaxSize.Width,
               double.PositiveInfinity ),
               format, graphics );

            minmax.MinSize.Width += size.Width;
            minmax.MaxSize.Width += double.PositiveInfinity;

            minmax.MinSize.Height += size.Height;
            minmax.MaxSize.Height += size.Height;

            minmax.DefaultSize.Width += minmax.MinSize.Width;
            minmax.DefaultSize.Height += minmax.MinSize.Height;
         }
         else if( constraints.IsWidthFixed() )
         {
            // Same measurement as the branch above, but wrapping at the maximum width from the
            // parent's constraints.
            size = Engine.MeasureString( text, font,
               new SizeD( constraints.MaxSize.Width,
               double.PositiveInfinity ),
               format, graphics );

            minmax.MinSize.Width += size.Width;
            minmax.MaxSize.Width += double.PositiveInfinity;

            minmax.MinSize.Height += size.Height;
            minmax.MaxSize.Height += size.Height;

            minmax.DefaultSize.Width += minmax.MinSize.Width;
            minmax.DefaultSize.Height += minmax.MinSize.Height;
         }
         else
         {
            // Without a fixed width, the default size is the text on unbroken lines, the min width
            // is the widest single word, and the max height is the text wrapped at that min width.
            // For example, suppose "alpha beta gamma" measures 100x12 unwrapped and "alpha" is 30
            // wide. The label then asks for min width 30, default 100x12 and min height 12, with
            // max height equal to the height of the wrapped lines, such as 36.
            string largeWord = this.ObtainLargestWord( text );

            // Measuring against InfiniteSize puts no width limit on the text, so it is not
            // wrapped.
            size = Engine.MeasureString( text, font, Limits.InfiniteSize, format, graphics );

            minmax.DefaultSize.Width += size.Width;
            minmax.DefaultSize.Height += size.Height;

            minmax.MinSize.Height += size.Height;
            minmax.MaxSize.Width += double.PositiveInfinity;

            size = Engine.MeasureString( largeWord, font, Limits.InfiniteSize, format, graphics );
            minmax.MinSize.Width += size.Width;

            // The accumulated min width, base contribution included, is reused as the wrap width,
            // giving the tallest height this element can need.
            size = new SizeD( minmax.MinSize.Width, double.PositiveInfinity );

            size = Engine.MeasureString( text, font, size, format, graphics );
            minmax.MaxSize.Height += size.Height;
         }

         format.Dispose();
      }

      /// <summary>
      /// Draws exactly like LabelRenderer. The flags are combined in a different order, but the
      /// resulting bitwise OR is the same.
      /// </summary>
      public override bool Render( Environment environment )
      {
         base.Render( environment );

         // The layout rectangle is converted to RectangleF for GDI+ drawing.
         RectangleF bounds = ( RectangleF )this.ResultsInternal.Bounds;
         StringFormatFlags formatFlags = 0;

         // With LineLimit, only whole lines are laid out inside bounds, so a partly visible last
         // line is left out.
         if( this.ClipPartialLine == true )
         {
            formatFlags |= StringFormatFlags.LineLimit;
         }

         if( this.WordWrap == false )
         {
            formatFlags |= StringFormatFlags.NoWrap;
         }

         using( StringFormat format = new StringFormat( formatFlags ) )
         {
            format.Alignment = this.HorizontalAlignment;
            format.LineAlignment = this.VerticalAlignment;
            format.Trimming = this.Trimming;

            environment.Graphics.DrawString( this.Text, this.Font,
               this.Brush, bounds, format );
         }

         return false;
      }

      public override bool Export( Exporter exporter, Environment environment )
      {
         // Every exporter setting, and the text, is assigned before ExportText is called.
         base.Export( exporter, environment );

         exporter.Brush = this.Brush;
         exporter.Font = this.Font;

         exporter.HorizontalAlignment = this.HorizontalAlignment;
         exporter.VerticalAlignment = this.VerticalAlignment;
         exporter.Trimming = this.Trimming;
         exporter.WordWrap = this.WordWrap;
         exporter.ClipPartialLine = this.ClipPartialLine;

         exporter.Text = this.Text;
         // This always passes true, where LabelRenderer passes the area's FavorPhysicalHeight.
         exporter.ExportText( true );

         return false;
      }

      #endregion

      #region Private methods

      /// <summary>
      /// Scans text once, treating any character for which char.IsWhiteSpace is true as a
      /// delimiter. It returns the first longest run of other characters, or an empty string when
      /// there is none. For example, "ab  cde fgh" returns "cde": "ab" sets length 2, "cde" beats
      /// it with 3, and "fgh" only ties, so it does not replace the match. text must not be null,
      /// because its Length is read.
      /// </summary>
      protected string ObtainLargestWord( string text )
      {
         string retVal;
         // Start of current word.
         int wordIdx = -1;

         // Index of largest word found so far.
         int matchIdx = -1;

         // Length of largets word....
         int matchLength = 0;

         // wordIdx starts at 0, so a word at the very start is tracked from index 0. If text
         // begins with whitespace, that zero-length word is closed immediately and never recorded.
         wordIdx = 0;

         var strLength = text.Length;
         // The loop runs one step past the last character, so a word that reaches the end of text
         // is closed by the strIdx >= strLength delimiter.
         for( int strIdx = 0; strIdx <= strLength; ++strIdx )
         {
            bool isWordDelim = ( ( strIdx >= strLength )
               || Char.IsWhiteSpace( text, strIdx ) );

            if( wordIdx >= 0 )
            {
               // We are currently processing a word.

               if( isWordDelim )
               {
                  // We reached the end of the current work.

                  int wordLength = strIdx - wordIdx;
                  // Only a strictly longer word replaces the current match, so among equal lengths
                  // the earliest one is kept.
                  if( wordLength > matchLength )
                  {
                     matchLength = wordLength;
                     matchIdx = wordIdx;
                  }

                  // We are not processing a word anymore.
                  wordIdx = -1;
               }
            }
            else
            {
               // We are not currently  processing a word.

               if( !isWordDelim )
               {
                  // We found the start of a new word.

                  wordIdx = strIdx;
               }
            }
         }

         // matchIdx stays -1 for empty or all-whitespace text, which yields an empty string whose
         // measured width adds nothing useful.
         if( matchIdx >= 0 )
         {
            retVal = text.Substring( matchIdx, matchLength );
         }
         else
         {
            retVal = string.Empty;
         }

         return retVal;

      }

      #endregion

      #region Public properties

      /// <summary>
      /// Runs the base evaluation first, then evaluates each expression the MultiLineLabel defines,
      /// but only when its effective schedule equals currentTime. A schedule of Inherit defers to
      /// the label's matching per-property schedule. Results go into PropertyTable, and the
      /// MultiLineLabel itself is not changed.
      /// </summary>
      public override void EvaluateExpressions( ExpressionSchedule currentTime, Environment environment )
      {
         ExpressionSchedule schedule;
         MultiLineLabel multiLineLabel = this.MultiLineLabel;

         base.EvaluateExpressions( currentTime, environment );

         StringExpression textExpression = multiLineLabel.TextExpression;
         if( textExpression != null )
         {
            schedule = textExpression.EvaluationSchedule;

            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.TextExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               string text = textExpression.EvaluateString( this, environment );
               // Stored through the setter as an override, and read back by GetMinMax, Render and
               // Export.
               this.Text = text;
            }
         }

         StringAlignmentExpression horizontalAlignmentExpression
            = multiLineLabel.HorizontalAlignmentExpression;
         if( horizontalAlignmentExpression != null )
         {
            schedule = horizontalAlignmentExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.HorizontalAlignmentExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               StringAlignment horizontalAlignment
                  = horizontalAlignmentExpression.EvaluateStringAlignment( this, environment );
               this.HorizontalAlignment = horizontalAlignment;
            }
         }

         StringAlignmentExpression verticalAlignmentExpression
            = multiLineLabel.VerticalAlignmentExpression;
         if( verticalAlignmentExpression != null )
         {
            schedule = verticalAlignmentExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.VerticalAlignmentExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               StringAlignment verticalAlignment
                  = verticalAlignmentExpression.EvaluateStringAlignment( this, environment );
               this.VerticalAlignment = verticalAlignment;
            }
         }

         StringTrimmingExpression trimmingExpression = multiLineLabel.TrimmingExpression;
         if( trimmingExpression != null )
         {
            schedule = trimmingExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.TrimmingExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               StringTrimming trimming = trimmingExpression.EvaluateStringTrimming( this, environment );
               this.Trimming = trimming;
            }
         }

         BooleanExpression clipPartialLineExpression
            = multiLineLabel.ClipPartialLineExpression;
         if( clipPartialLineExpression != null )
         {
            schedule = clipPartialLineExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.ClipPartialLineExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               bool clipPartialLine = clipPartialLineExpression.EvaluateBoolean( this, environment );
               this.ClipPartialLine = clipPartialLine;
            }
         }

         BooleanExpression wordWrapExpression = multiLineLabel.WordWrapExpression;
         if( wordWrapExpression != null )
         {
            schedule = wordWrapExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.WordWrapExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               bool wordWrap = wordWrapExpression.EvaluateBoolean( this, environment );
               this.WordWrap = wordWrap;
            }
         }

         ColorExpression colorExpression = multiLineLabel.ColorExpression;
         if( colorExpression != null )
         {
            schedule = colorExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.ColorExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               Color color = colorExpression.EvaluateColor( this, environment );
               this.Color = color;
            }
         }

         BrushExpression brushExpression = multiLineLabel.BrushExpression;
         if( brushExpression != null )
         {
            schedule = brushExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.BrushExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               Brush brush = brushExpression.EvaluateBrush( this, environment );
               this.Brush = brush;
            }
         }

         // FontSize and FontStyle rebuild a Font from the current one before Font is evaluated.
         // For example, Arial 10 regular with size 12 and then style Bold gives Arial 12 Bold,
         // while a Font expression firing in the same pass replaces that result.
         SingleExpression fontSizeExpression = multiLineLabel.FontSizeExpression;
         if( fontSizeExpression != null )
         {
            schedule = fontSizeExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.FontSizeExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               float fontSize = fontSizeExpression.EvaluateSingle( this, environment );
               this.FontSize = fontSize;
            }
         }

         FontStyleExpression fontStyleExpression = multiLineLabel.FontStyleExpression;
         if( fontStyleExpression != null )
         {
            schedule = fontStyleExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.FontStyleExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               FontStyle fontStyle = fontStyleExpression.EvaluateFontStyle( this, environment );
               this.FontStyle = fontStyle;
            }
         }

         FontExpression fontExpression = multiLineLabel.FontExpression;
         if( fontExpression != null )
         {
            schedule = fontExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = multiLineLabel.FontExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               System.Drawing.Font font = fontExpression.EvaluateFont( this, environment );
               this.Font = font;
            }
         }
      }

      /// <summary>
      /// Returns the stored override if the key is present, otherwise the MultiLineLabel's Text. A
      /// stored null still counts as an override.
      /// </summary>
      [BindToElementExpression( "TextExpression", "TextExpressionSchedule" )]
      public string Text
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.TextPropertyKey ) )
               return ( string )this.PropertyTable[ MultiLineLabelRenderer.TextPropertyKey ];

            return this.MultiLineLabel.Text;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.TextPropertyKey ] = value;
         }
      }


      /// <summary>
      /// The attribute names the element's expression and schedule properties that feed this value,
      /// and the getter uses the same override-then-element fallback.
      /// </summary>
      [BindToElementExpression( "HorizontalAlignmentExpression",
           "HorizontalAlignmentExpressionSchedule" )]
      public StringAlignment HorizontalAlignment
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.HorizontalAlignmentPropertyKey ) )
               return ( StringAlignment )this.PropertyTable[ MultiLineLabelRenderer.HorizontalAlignmentPropertyKey ];

            return this.MultiLineLabel.HorizontalAlignment;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.HorizontalAlignmentPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "VerticalAlignmentExpression",
           "VerticalAlignmentExpressionSchedule" )]
      public StringAlignment VerticalAlignment
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.VerticalAlignmentPropertyKey ) )
               return ( StringAlignment )this.PropertyTable[ MultiLineLabelRenderer.VerticalAlignmentPropertyKey ];

            return this.MultiLineLabel.VerticalAlignment;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.VerticalAlignmentPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "TrimmingExpression",
           "TrimmingExpressionSchedule" )]
      public StringTrimming Trimming
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.TrimmingPropertyKey ) )
               return ( StringTrimming )this.PropertyTable[ MultiLineLabelRenderer.TrimmingPropertyKey ];

            return this.MultiLineLabel.Trimming;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.TrimmingPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "ClipPartialLineExpression",
           "ClipPartialLineExpressionSchedule" )]
      public bool ClipPartialLine
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.ClipPartialLinePropertyKey ) )
               return ( bool )this.PropertyTable[ MultiLineLabelRenderer.ClipPartialLinePropertyKey ];

            return this.MultiLineLabel.ClipPartialLine;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.ClipPartialLinePropertyKey ] = value;
         }
      }


      [BindToElementExpression( "WordWrapExpression",
           "WordWrapExpressionSchedule" )]
      public bool WordWrap
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.WordWrapPropertyKey ) )
               return ( bool )this.PropertyTable[ MultiLineLabelRenderer.WordWrapPropertyKey ];

            return this.MultiLineLabel.WordWrap;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.WordWrapPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "ColorExpression",
           "ColorExpressionSchedule" )]
      public Color Color
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.ColorPropertyKey ) )
               return ( Color )this.PropertyTable[ MultiLineLabelRenderer.ColorPropertyKey ];

            return this.MultiLineLabel.Color;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.ColorPropertyKey ] = value;
         }
      }


      /// <summary>
      /// Brush is what Render paints the text with and what Export passes to the exporter.
      /// </summary>
      [BindToElementExpression( "BrushExpression",
           "BrushExpressionSchedule" )]
      public Brush Brush
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.BrushPropertyKey ) )
               return ( Brush )this.PropertyTable[ MultiLineLabelRenderer.BrushPropertyKey ];

            return this.MultiLineLabel.Brush;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.BrushPropertyKey ] = value;
         }
      }


      /// <summary>
      /// This property is write-only. It builds a new Font from the current family and style with
      /// the given size and stores it as the Font override.
      /// </summary>
      [BindToElementExpression( "FontSizeExpression",
           "FontSizeExpressionSchedule" )]
      public float FontSize
      {
         set
         {
            System.Drawing.Font font = this.Font;

            font = new System.Drawing.Font( font.FontFamily,
               value, font.Style );

            this.Font = font;
         }
      }


      /// <summary>
      /// This property is write-only. It derives a new Font with exactly the given style, replacing
      /// the existing style flags rather than adding to them, and stores it as the Font override.
      /// </summary>
      [BindToElementExpression( "FontStyleExpression",
           "FontStyleExpressionSchedule" )]
      public System.Drawing.FontStyle FontStyle
      {
         set
         {
            System.Drawing.Font font = this.Font;

            font = new System.Drawing.Font( font, value );

            this.Font = font;
         }
      }


      /// <summary>
      /// Font is the base that FontSize and FontStyle use to build their replacements, and the font
      /// GetMinMax measures with.
      /// </summary>
      [BindToElementExpression( "FontExpression",
           "FontExpressionSchedule" )]
      public System.Drawing.Font Font
      {
         get
         {
            if( this.PropertyTable.Contains( MultiLineLabelRenderer.FontPropertyKey ) )
               return ( System.Drawing.Font )this.PropertyTable[ MultiLineLabelRenderer.FontPropertyKey ];

            return this.MultiLineLabel.Font;
         }
         set
         {
            this.PropertyTable[ MultiLineLabelRenderer.FontPropertyKey ] = value;
         }
      }

      #endregion

      #region Private properties

      /// <summary>
      /// Casts ElementInternal to MultiLineLabel, which supplies every fallback value and
      /// expression.
      /// </summary>
      public MultiLineLabel MultiLineLabel
      {
         get
         {
            return ( MultiLineLabel )this.ElementInternal;
         }
      }

      #endregion

      #region Private fields

      /// <summary>
      /// Identity-only keys, separate objects from LabelRenderer's keys of the same names, so each
      /// property has its own override slot in PropertyTable.
      /// </summary>
      private static readonly object TextPropertyKey = new object();

      private static readonly object HorizontalAlignmentPropertyKey = new object();
      private static readonly object VerticalAlignmentPropertyKey = new object();

      private static readonly object TrimmingPropertyKey = new object();
      private static readonly object ClipPartialLinePropertyKey = new object();
      private static readonly object WordWrapPropertyKey = new object();

      private static readonly object ColorPropertyKey = new object();
      private static readonly object BrushPropertyKey = new object();
      private static readonly object FontPropertyKey = new object();

      #endregion fields

   }
}
