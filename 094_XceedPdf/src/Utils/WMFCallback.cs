/*
 * Receives drawing calls through the ICallback interface and passes each one to the Graphics
 * object assigned through the Graphics property. Pen, brush, font, fill-rule and spacing choices
 * become Graphics property assignments. State saves and restores and the draw and fill calls are
 * forwarded to the matching Graphics methods, and FillPath groups its polygons into one shape.
 * Graphics must be set before the first call, since every method uses it without a null check.
 */
using Xceed.Pdf.Utils.WMF;
using Xceed.Pdf.Utils.Collections;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils
{

    internal class WMFCallback : ICallback
    {
        private Graphics _graphics;

        internal WMFCallback()
        {
            _graphics = null;
        }

        internal Graphics Graphics {
            get {
                return _graphics;
            }
            set {
                _graphics = value;
            }
        }

        /// <summary>
        /// Selections replace the pen, brush and font on Graphics outright; this class keeps no
        /// copy of them.
        /// </summary>
        public void SelectPen(Xceed.Drawing.Pen pen)
        {
            _graphics.Pen = pen;
        }

        public void SelectBrush(Xceed.Drawing.Brush brush)
        {
            _graphics.Brush = brush;
        }

        public void SelectFont(Xceed.Drawing.Font font)
        {
            _graphics.Font = font;
        }

        /// <summary>
        /// SaveState and RestoreState go straight to Graphics, so pairing them is left to the
        /// caller.
        /// </summary>
        public void SaveState()
        {
            _graphics.SaveState();
        }

        public void RestoreState()
        {
            _graphics.RestoreState();
        }

        /// <summary>
        /// Passes the fill-rule choice through to Graphics.AlternateFill, which later fills read.
        /// </summary>
        public void AlternateFill(bool value)
        {
            _graphics.AlternateFill = value;
        }

        public void CharSpacing(float value)
        {
            _graphics.CharSpacing = value;
        }

        public float StringWidth(char[] text, int count)
        {
            return _graphics.StringWidth(text, count);
        }

        /// <summary>
        /// Reads Graphics.FontMetrics once and copies its height, ascent and descent into the out
        /// parameters.
        /// </summary>
        public void FontMetrics(out float height, out float ascent, out float descent)
        {
            FontMetrics metrics = _graphics.FontMetrics;
            height = metrics.Height;
            ascent = metrics.Ascent;
            descent = metrics.Descent;
        }

        public void RotateAxes(float x, float y, float angle)
        {
            _graphics.RotateAxes(x, y, angle);
        }

        /// <summary>
        /// Both underline calls pass false to Graphics.
        /// </summary>
        public void StartUnderline()
        {
            _graphics.StartUnderline(false);
        }

        public void EndUnderline()
        {
            _graphics.EndUnderline(false);
        }

        public void DrawString(float x, float y, char[] text, int count)
        {
            _graphics.DrawString(x, y, text, count);
        }

        public void DrawArc(float x, float y, float w, float h, float startAngle, float endAngle)
        {
            _graphics.DrawArc(x, y, w, h, startAngle, endAngle);
        }

        public void DrawLine(float x1, float y1, float x2, float y2)
        {
            _graphics.DrawLine(x1, y1, x2, y2);
        }

        public void DrawLines(PointF[] points)
        {
            _graphics.DrawLines(points);
        }

        public void DrawImage(Xceed.Drawing.Image image, float x, float y, float width, float height)
        {
            _graphics.DrawImage(image, x, y, width, height);
        }

        public void FillArc(float x, float y, float w, float h, float startAngle, float endAngle)
        {
            _graphics.FillArc(x, y, w, h, startAngle, endAngle);
        }

        public void FillChord(float x, float y, float w, float h, float startAngle, float endAngle)
        {
            _graphics.FillChord(x, y, w, h, startAngle, endAngle);
        }

        public void FillEllipse(float x, float y, float w, float h)
        {
            _graphics.FillEllipse(x, y, w, h);
        }

        /// <summary>
        /// Every polygon in data is drawn inside one StartShape/EndShape pair in Fill mode, so the
        /// polygons are filled together as one shape under the current fill rule rather than one by
        /// one. Each element of data must be a PointF array, and the x and y arguments are not
        /// passed on.
        /// </summary>
        public void FillPath(float x, float y, Array data)
        {
            _graphics.StartShape(PaintMode.Fill);
            for (int count = 0, max = data.Size; count < max; count++) {
                PointF[] points = (PointF[])data[count];
                _graphics.DrawPolygon(points);
            }
            _graphics.EndShape();
        }

        public void FillPolygon(PointF[] points)
        {
            _graphics.FillPolygon(points);
        }

        public void FillRectangle(float x, float y, float w, float h)
        {
            _graphics.FillRectangle(x, y, w, h);
        }

        public void FillRoundRect(float x, float y, float w, float h, float ew, float eh)
        {
            _graphics.FillRoundRect(x, y, w, h, ew, eh);
        }
    } //Class
}     //Namespace
