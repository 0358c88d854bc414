/*
 * Writes the path part of a PDF content stream: color and line settings, the steps that build a
 * path (move, line, curve, close), and finally the operator that paints or clips the path. Each
 * writing method does nothing unless the inherited _active flag is set, and after writing it sets
 * _empty to false. The caller sets Fill, Stroke, Clip and Alternate after building a path and
 * before OutPath. OutPath chooses the painting operator from those flags and then resets all four.
 */
namespace Xceed.Pdf.Utils
{

    internal class PathOperator : Operator
    {
        private bool _fill;
        private bool _stroke;
        private bool _clip;
        private bool _alternate;

        public PathOperator()
        {
            _fill = false;
            _stroke = false;
            _clip = false;
            _alternate = false;
        }

        public bool Alternate {
            get {
                return _alternate;
            }
            set {
                _alternate = value;
            }
        }

        public bool Fill {
            get {
                return _fill;
            }
            set {
                _fill = value;
            }
        }

        public bool Stroke {
            get {
                return _stroke;
            }
            set {
                _stroke = value;
            }
        }

        public bool Clip {
            get {
                return _clip;
            }
            set {
                _clip = value;
            }
        }

        /// <summary>
        /// Selects the Pattern color space and then the named pattern resource as the fill color; a
        /// null pattern writes nothing.
        /// </summary>
        internal void FillPattern(Pattern pattern)
        {
            if (pattern != null) {
                if (_active) {
                    _stream.Write("/Pattern cs ");
                    _stream.Write("/");
                    _stream.Write(pattern.ResourceName());
                    _stream.Write(" scn ");
                    _stream.Write((byte)'\n');
                    _empty = false;
                }
            }
        }

        /// <summary>
        /// Writes the rg operator, which sets the fill (nonstroking) color in DeviceRGB, where PDF
        /// takes each component from 0 to 1, so 1 0 0 is red.
        /// </summary>
        public void FillColor(float red, float green, float blue)
        {
            if (_active) {
                _stream.Write(red);
                _stream.Write(" ");
                _stream.Write(green);
                _stream.Write(" ");
                _stream.Write(blue);
                _stream.Write(" rg ");
                _empty = false;
            }
        }

        /// <summary>
        /// Same as FillColor but with RG, which sets the stroking color used for outlines.
        /// </summary>
        public void StrokeColor(float red, float green, float blue)
        {
            if (_active) {
                _stream.Write(red);
                _stream.Write(" ");
                _stream.Write(green);
                _stream.Write(" ");
                _stream.Write(blue);
                _stream.Write(" RG ");
                _empty = false;
            }
        }

        public void LineWidth(float value)
        {
            if (_active) {
                _stream.Write(value);
                _stream.Write(" w ");
                _empty = false;
            }
        }

        /// <summary>
        /// Writes the J operator, for which PDF defines 0 as butt, 1 as round and 2 as projecting
        /// square caps.
        /// </summary>
        public void LineCap(int value)
        {
            if (_active) {
                _stream.Write(value);
                _stream.Write(" J ");
                _empty = false;
            }
        }

        public void LineMiterLimit(float value)
        {
            if (_active) {
                _stream.Write(value);
                _stream.Write(" M ");
                _empty = false;
            }
        }

        /// <summary>
        /// Writes the j operator, for which PDF defines 0 as miter, 1 as round and 2 as bevel
        /// joins.
        /// </summary>
        public void LineJoin(int value)
        {
            if (_active) {
                _stream.Write(value);
                _stream.Write(" j ");
                _empty = false;
            }
        }

        /// <summary>
        /// Writes a dash array, a phase and the d operator: a pen style with pattern 3 2 and phase
        /// 0 gives [3 2] 0 d, and a null style gives [] 0 d, which PDF draws as a solid line.
        /// </summary>
        internal void LinePattern(Defs.PenStyle style)
        {
            if (_active) {
                _stream.Write("[");
                if (style != null) {
                    int count = 0;
                    int max = style.Pattern.Length;
                    while (count < max) {
                        _stream.Write(style.Pattern[count]);
                        if (count < max - 1) {
                            _stream.Write(" ");
                        }
                        count++;
                    }
                }
                _stream.Write("] ");
                if (style != null) {
                    _stream.Write(style.Phase);
                } else {
                    _stream.Write(0);
                }
                _stream.Write(" d ");
                _empty = false;
            }
        }

        public void MoveTo(float x, float y)
        {
            if (_active) {
                _stream.Write(x);
                _stream.Write(" ");
                _stream.Write(y);
                _stream.Write(" m ");
                _empty = false;
            }
        }

        public void LineTo(float x, float y)
        {
            if (_active) {
                _stream.Write(x);
                _stream.Write(" ");
                _stream.Write(y);
                _stream.Write(" l ");
                _empty = false;
            }
        }

        public void CurveTo(float x1, float y1, float x2, float y2, float x3, float y3)
        {
            if (_active) {
                _stream.Write(x1);
                _stream.Write(" ");
                _stream.Write(y1);
                _stream.Write(" ");
                _stream.Write(x2);
                _stream.Write(" ");
                _stream.Write(y2);
                _stream.Write(" ");
                _stream.Write(x3);
                _stream.Write(" ");
                _stream.Write(y3);
                _stream.Write(" c ");
                _empty = false;
            }
        }

        public void ClosePath()
        {
            if (_active) {
                _stream.Write("h ");
                _empty = false;
            }
        }

        /// <summary>
        /// PDF requires the clipping operator W or W* directly before the painting operator, so it
        /// is written first. Alternate selects the even-odd rule (W*, B*, f*) in place of nonzero
        /// winding. The four Fill/Stroke combinations exclude each other, so exactly one painting
        /// operator follows. Stroke alone writes S in both branches because stroking has no fill
        /// rule. With neither fill nor stroke, n ends the path without painting, leaving only the
        /// clip if Clip was set.
        /// </summary>
        public void OutPath()
        {
            if (_active) {
                if (_alternate) {
                    if (_clip) {
                        _stream.Write("W* ");
                    }
                    if (_fill && _stroke) {
                        _stream.Write("B* ");
                    }
                    if (!_fill && !_stroke) {
                        _stream.Write("n ");
                    }
                    if (_fill && !_stroke) {
                        _stream.Write("f* ");
                    }
                    if (!_fill && _stroke) {
                        _stream.Write("S ");
                    }
                } else {
                    if (_clip) {
                        _stream.Write("W ");
                    }
                    if (_fill && _stroke) {
                        _stream.Write("B ");
                    }
                    if (!_fill && !_stroke) {
                        _stream.Write("n ");
                    }
                    if (_fill && !_stroke) {
                        _stream.Write("f ");
                    }
                    if (!_fill && _stroke) {
                        _stream.Write("S ");
                    }
                }
                _stream.Write((byte)'\n');
                // Because the flags are reset here, the next path is neither filled, stroked nor
                // clipped unless the caller sets them again.
                _fill = false;
                _stroke = false;
                _clip = false;
                _alternate = false;
                _empty = false;
            }
        }
    } //Class
}     //Namespace
