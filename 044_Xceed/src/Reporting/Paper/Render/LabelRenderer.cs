/*
 * Lays out, draws and exports a single-line text element whose text and style settings can each be
 * overridden by expressions. Every setting is read through a property that first looks for a value
 * stored in PropertyTable under a private static key and otherwise falls back to the wrapped
 * Label. EvaluateExpressions writes those overrides for the expressions whose schedule matches the
 * current evaluation time, so GetMinMax, Render and Export see evaluated values only after that
 * pass has run. GetMinMax measures the text as one line on the measurement graphics. Render draws
 * it into the bounds that layout produced, and Export hands the same settings to an Exporter.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Reporting.Paper.Render
{
   /// <summary>
   /// Setters on this renderer only write PropertyTable and never the Label, so evaluated values
   /// stay local to the renderer while the Label keeps its own defaults.
   /// </summary>
   internal class LabelRenderer
      : ElementRenderer
   {
      #region Constructors

      public LabelRenderer( Label label )
         : base( label )
      {
      }

      #endregion

      #region ElementRenderer

      /// <summary>
      /// Adds the text's measured extent onto whatever base.GetMinMax already put in minmax. Width
      /// may range from the measured width up to unbounded. Height is pinned to the measured height
      /// in min, default and max, so the label can only grow horizontally.
      /// </summary>
      public override void GetMinMax( 
         MinMax minmax, 
         MinMax constraints, 
         LayoutableCollection parentList, 
         object context )
      {
         string text = this.Text;
         System.Drawing.Font font = this.Font;

         // The layout context must be an Environment, or the cast throws InvalidCastException. Its
         // MeasurementGraphics is used here rather than the drawing Graphics that Render uses.
         Graphics g = ( ( Environment )context ).MeasurementGraphics;

         base.GetMinMax( minmax, constraints, parentList, context );

         SizeD size;

         using( StringFormat format = new StringFormat() )
         {
            // Trimming is turned off so the measurement reports the full text extent rather than a
            // shortened one.
            format.Trimming = StringTrimming.None;

            // NoWrap is added only when WordWrap is off, which matches the flags Render builds for
            // drawing.
            if( this.WordWrap == false )
            {
               format.FormatFlags |= StringFormatFlags.NoWrap;
            }

            // The layout box has unbounded width and a height of one line rounded up; for example,
            // a line height of 13.6 gives 14. This confines the measured text to a single line's
            // height.
            SizeD constraintsSize
               = new SizeD( double.PositiveInfinity,
                  Math.Ceiling( font.GetHeight( g ) ) );

            size = Engine.MeasureString( text, font,
               constraintsSize, format, g );
         }

         // Min and default width both grow by the measured width. Adding infinity to MaxSize.Width
         // makes the maximum unbounded, whatever base added.
         minmax.MinSize.Width += size.Width;
         minmax.DefaultSize.Width += size.Width;
         minmax.MaxSize.Width += double.PositiveInfinity;

         // All three heights receive the same measured height, which fixes the label at one
         // measured line tall on top of the base contribution.
         minmax.MinSize.Height += size.Height;
         minmax.DefaultSize.Height += size.Height;
         minmax.MaxSize.Height += size.Height;
      }

      /// <summary>
      /// Draws the text into the layout rectangle, using flags rebuilt from the current, possibly
      /// overridden, WordWrap and ClipPartialLine values, then returns false.
      /// </summary>
      public override bool Render( Environment environment )
      {
         base.Render( environment );

         // ResultsInternal.Bounds holds the rectangle assigned by layout. It is converted to
         // RectangleF because GDI+ DrawString takes single-precision coordinates.
         RectangleF bounds = ( RectangleF )this.ResultsInternal.Bounds;
         StringFormatFlags formatFlags = 0;

         if( this.WordWrap == false )
         {
            formatFlags |= StringFormatFlags.NoWrap;
         }

         // With LineLimit, GDI+ lays out only whole lines inside the rectangle, so a last line
         // that would be cut at the bottom edge is left out.
         if( this.ClipPartialLine == true )
         {
            formatFlags |= StringFormatFlags.LineLimit;
         }

         using( StringFormat format = new StringFormat( formatFlags ) )
         {
            // Alignment and LineAlignment place the text horizontally and vertically inside
            // bounds. The label's own size is already fixed by GetMinMax, so these only position
            // the text within the space layout gave it.
            format.Alignment = this.HorizontalAlignment;
            format.LineAlignment = this.VerticalAlignment;
            format.Trimming = this.Trimming;

            environment.Graphics.DrawString( this.Text, this.Font,
               this.Brush, bounds, format );
         }

         return false;
      }

      /// <summary>
      /// Copies the brush, font, alignments, trimming and flags, then the text, onto the exporter.
      /// Only after all of that does it call ExportText, so every exporter setting is assigned
      /// before the export call. The FavorPhysicalHeight argument comes from the area built for
      /// this element.
      /// </summary>
      public override bool Export( Exporter exporter, Environment environment )
      {
         base.Export( exporter, environment );

         exporter.Brush = this.Brush;
         exporter.Font = this.Font;

         exporter.HorizontalAlignment = this.HorizontalAlignment;
         exporter.VerticalAlignment = this.VerticalAlignment;
         exporter.Trimming = this.Trimming;
         exporter.WordWrap = this.WordWrap;
         exporter.ClipPartialLine = this.ClipPartialLine;

         exporter.Text = this.Text;
         bool favorPhysicalHeight = this.AreaInternal.FavorPhysicalHeight;
         exporter.ExportText( favorPhysicalHeight );

         return false;
      }

      /// <summary>
      /// Runs the base evaluation first, then visits each expression the Label defines in a fixed
      /// order. Each one is evaluated only when its effective schedule equals currentTime. A null
      /// expression, or one scheduled for another time, leaves its property reading whatever
      /// override is already stored or the Label's value.
      /// </summary>
      public override void EvaluateExpressions( ExpressionSchedule currentTime,
         Environment environment )
      {
         ExpressionSchedule schedule;
         Label label = this.Label;

         base.EvaluateExpressions( currentTime, environment );

         StringExpression textExpression = label.TextExpression;
         if( textExpression != null )
         {
            schedule = textExpression.EvaluationSchedule;
            // An expression whose own schedule is Inherit defers to the matching per-property
            // schedule on the Label. For example, an Inherit text expression is evaluated in this
            // pass when TextExpressionSchedule equals currentTime.
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.TextExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               string text = textExpression.EvaluateString( this, environment );
               // The result goes into PropertyTable through the setter, and the Label's own Text
               // is left unchanged.
               this.Text = text;
            }
         }

         StringAlignmentExpression horizontalAlignmentExpression
            = label.HorizontalAlignmentExpression;
         if( horizontalAlignmentExpression != null )
         {
            schedule = horizontalAlignmentExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.HorizontalAlignmentExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               StringAlignment horizontalAlignment
                  = horizontalAlignmentExpression.EvaluateStringAlignment( this, environment );
               this.HorizontalAlignment = horizontalAlignment;
            }
         }

         StringAlignmentExpression verticalAlignmentExpression
            = label.VerticalAlignmentExpression;
         if( verticalAlignmentExpression != null )
         {
            schedule = verticalAlignmentExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.VerticalAlignmentExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               StringAlignment verticalAlignment
                  = verticalAlignmentExpression.EvaluateStringAlignment( this, environment );
               this.VerticalAlignment = verticalAlignment;
            }
         }

         StringTrimmingExpression trimmingExpression = label.TrimmingExpression;
         if( trimmingExpression != null )
         {
            schedule = trimmingExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.TrimmingExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               StringTrimming trimming = trimmingExpression.EvaluateStringTrimming( this, environment );
               this.Trimming = trimming;
            }
         }

         BooleanExpression clipPartialLineExpression
            = label.ClipPartialLineExpression;
         if( clipPartialLineExpression != null )
         {
            schedule = clipPartialLineExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.ClipPartialLineExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               bool clipPartialLine = clipPartialLineExpression.EvaluateBoolean( this, environment );
               this.ClipPartialLine = clipPartialLine;
            }
         }

         BooleanExpression wordWrapExpression = label.WordWrapExpression;
         if( wordWrapExpression != null )
         {
            schedule = wordWrapExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.WordWrapExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               bool wordWrap = wordWrapExpression.EvaluateBoolean( this, environment );
               this.WordWrap = wordWrap;
            }
         }

         ColorExpression colorExpression = label.ColorExpression;
         if( colorExpression != null )
         {
            schedule = colorExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.ColorExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               Color color = colorExpression.EvaluateColor( this, environment );
               this.Color = color;
            }
         }

         BrushExpression brushExpression = label.BrushExpression;
         if( brushExpression != null )
         {
            schedule = brushExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.BrushExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               Brush brush = brushExpression.EvaluateBrush( this, environment );
               this.Brush = brush;
            }
         }

         // FontSize, FontStyle and Font are evaluated in that order because the first two rebuild
         // a Font from the current one. For example, Arial 10 regular with size 12 and then style
         // Bold becomes Arial 12 Bold, while a Font expression firing in the same pass replaces
         // that result entirely.
         SingleExpression fontSizeExpression = label.FontSizeExpression;
         if( fontSizeExpression != null )
         {
            schedule = fontSizeExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.FontSizeExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               float fontSize = fontSizeExpression.EvaluateSingle( this, environment );
               this.FontSize = fontSize;
            }
         }

         FontStyleExpression fontStyleExpression = label.FontStyleExpression;
         if( fontStyleExpression != null )
         {
            schedule = fontStyleExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.FontStyleExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               FontStyle fontStyle = fontStyleExpression.EvaluateFontStyle( this, environment );
               this.FontStyle = fontStyle;
            }
         }

         FontExpression fontExpression = label.FontExpression;
         if( fontExpression != null )
         {
            schedule = fontExpression.EvaluationSchedule;
            if( schedule == ExpressionSchedule.Inherit )
            {
               schedule = label.FontExpressionSchedule;
            }

            if( schedule == currentTime )
            {
               System.Drawing.Font font = fontExpression.EvaluateFont( this, environment );
               this.Font = font;
            }
         }
      }

      #endregion

      #region Public properties

      /// <summary>
      /// Returns the stored override if there is one, otherwise the Label's Text. A stored null
      /// still counts as an override, because the check is on the presence of the key, not on the
      /// value.
      /// </summary>
      [BindToElementExpression( "TextExpression", "TextExpressionSchedule" )]
      public string Text
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.TextPropertyKey ) )
               return ( string )this.PropertyTable[ LabelRenderer.TextPropertyKey ];

            return this.Label.Text;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.TextPropertyKey ] = value;
         }
      }


      /// <summary>
      /// The attribute names the Label's expression and schedule properties that feed this value.
      /// The getter follows the same override-then-Label fallback as Text.
      /// </summary>
      [BindToElementExpression( "HorizontalAlignmentExpression",
           "HorizontalAlignmentExpressionSchedule" )]
      public StringAlignment HorizontalAlignment
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.HorizontalAlignmentPropertyKey ) )
               return ( StringAlignment )this.PropertyTable[ LabelRenderer.HorizontalAlignmentPropertyKey ];

            return this.Label.HorizontalAlignment;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.HorizontalAlignmentPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "VerticalAlignmentExpression",
           "VerticalAlignmentExpressionSchedule" )]
      public StringAlignment VerticalAlignment
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.VerticalAlignmentPropertyKey ) )
               return ( StringAlignment )this.PropertyTable[ LabelRenderer.VerticalAlignmentPropertyKey ];

            return this.Label.VerticalAlignment;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.VerticalAlignmentPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "TrimmingExpression",
           "TrimmingExpressionSchedule" )]
      public StringTrimming Trimming
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.TrimmingPropertyKey ) )
               return ( StringTrimming )this.PropertyTable[ LabelRenderer.TrimmingPropertyKey ];

            return this.Label.Trimming;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.TrimmingPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "ClipPartialLineExpression",
           "ClipPartialLineExpressionSchedule" )]
      public bool ClipPartialLine
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.ClipPartialLinePropertyKey ) )
               return ( bool )this.PropertyTable[ LabelRenderer.ClipPartialLinePropertyKey ];

            return this.Label.ClipPartialLine;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.ClipPartialLinePropertyKey ] = value;
         }
      }


      [BindToElementExpression( "WordWrapExpression",
           "WordWrapExpressionSchedule" )]
      public bool WordWrap
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.WordWrapPropertyKey ) )
               return ( bool )this.PropertyTable[ LabelRenderer.WordWrapPropertyKey ];

            return this.Label.WordWrap;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.WordWrapPropertyKey ] = value;
         }
      }


      [BindToElementExpression( "ColorExpression",
           "ColorExpressionSchedule" )]
      public Color Color
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.ColorPropertyKey ) )
               return ( Color )this.PropertyTable[ LabelRenderer.ColorPropertyKey ];

            return this.Label.Color;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.ColorPropertyKey ] = value;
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
            if( this.PropertyTable.Contains( LabelRenderer.BrushPropertyKey ) )
               return ( Brush )this.PropertyTable[ LabelRenderer.BrushPropertyKey ];

            return this.Label.Brush;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.BrushPropertyKey ] = value;
         }
      }


      /// <summary>
      /// This property is write-only. It builds a new Font from the current family and style with
      /// the given size and stores it as the Font override, so it works from whichever Font is
      /// current at that moment.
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
      /// This property is write-only. It derives a new Font from the current one with exactly the
      /// given style, replacing rather than adding to the existing style flags, and stores it as
      /// the Font override.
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
      /// Font is also the starting point that FontSize and FontStyle use to build their replacement
      /// fonts.
      /// </summary>
      [BindToElementExpression( "FontExpression",
           "FontExpressionSchedule" )]
      public System.Drawing.Font Font
      {
         get
         {
            if( this.PropertyTable.Contains( LabelRenderer.FontPropertyKey ) )
               return ( System.Drawing.Font )this.PropertyTable[ LabelRenderer.FontPropertyKey ];

            return this.Label.Font;
         }
         set
         {
            this.PropertyTable[ LabelRenderer.FontPropertyKey ] = value;
         }
      }

      #endregion

      #region Private properties

      /// <summary>
      /// Casts ElementInternal to Label. Every fallback value for the properties above comes from
      /// this object.
      /// </summary>
      public Label Label
      {
         get
         {
            return ( Label )this.ElementInternal;
         }
      }

      #endregion

      #region Private fields

      /// <summary>
      /// Each key is a distinct object compared by identity, giving each property its own slot in
      /// PropertyTable. These are separate objects from the same-named keys in
      /// MultiLineLabelRenderer.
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

      #endregion
   }
}
