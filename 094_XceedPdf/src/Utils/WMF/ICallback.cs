/*
 * Declares the drawing target that a WMF player drives: it selects pens, brushes and fonts, saves
 * and restores graphics state, measures text, and draws or fills lines, arcs, chords, ellipses,
 * paths, polygons, rectangles, rounded rectangles, strings and images in float coordinates.
 */
using Xceed.Drawing;
using Xceed.Pdf.Utils.Collections;

namespace Xceed.Pdf.Utils.WMF
{
	internal interface ICallback
	{
		void SelectPen( Xceed.Drawing.Pen pen );
		void SelectBrush( Xceed.Drawing.Brush brush );
		void SelectFont( Xceed.Drawing.Font font );
		
		void SaveState();
		void RestoreState();

		void AlternateFill( bool value );
		void CharSpacing( float value );
		
		float StringWidth( char[] text, int count );

		/// <summary>
		/// Reports the height, ascent and descent of the selected font through out parameters.
		/// </summary>
		void FontMetrics( out float height, out float ascent, out float descent );
		
		void RotateAxes( float x, float y, float angle );

		void StartUnderline();
		void EndUnderline();

		/// <summary>
		/// Text arrives as a char array together with a count, as in StringWidth.
		/// </summary>
		void DrawString( float x, float y, char[] text, int count );

		void DrawArc( float x, float y, float w, float h, float startAngle, float endAngle );
		void DrawLine( float x1, float y1, float x2, float y2 );
		void DrawLines( PointF[] points );

		void DrawImage( Xceed.Drawing.Image image, float x, float y, float width, float height );
			
		void FillArc( float x, float y, float w, float h, float startAngle, float endAngle );
		void FillChord( float x, float y, float w, float h, float startAngle, float endAngle );
		void FillEllipse( float x, float y, float w, float h );
		void FillPath( float x, float y, Collections.Array data );		
		void FillPolygon( PointF[] points );
		void FillRectangle( float x, float y, float w, float h );
		void FillRoundRect( float x, float y, float w, float h, float ew, float eh );
	}
}
