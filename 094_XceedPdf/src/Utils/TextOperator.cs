/*
 * Writes text to a PDF content stream between the BT and ET that Open and Close write. The font,
 * fill and spacing setters only record values and raise apply flags. OutText then writes the state
 * whose flag is set, followed by either a full Tm text matrix or a Td move from the previous
 * position, and then the characters as literal strings shown with Tj. Bold and italic that xStyle
 * does not supply are imitated by widening and shearing the text matrix, and a font change in the
 * middle of a string closes the string and selects the font again.
 */
using Xceed.Pdf.Utils.Misc;
using Xceed.Drawing;
using System;

namespace Xceed.Pdf.Utils
{

    internal class TextOperator : Operator
    {
        private Font _font;
        private string _fontName;
        private float _fontSize;
        private bool _bold;
        private bool _italic;
        private bool _underline;
        private int _referenceIndex;
        private Matrix _matrix;
        /// <summary>
        /// Position of the previous output, from which OutText derives the Td offset when the
        /// matrix is not rewritten.
        /// </summary>
        private float _oldXPos;
        private float _oldYPos;
        private float _fillRed;
        private float _fillGreen;
        private float _fillBlue;
        private Pattern _fillPattern;
        private float _charSpacing;
        /// <summary>
        /// Each apply flag is raised when its value changes and cleared once OutText has written
        /// the matching operator.
        /// </summary>
        private bool _applyFont;
        private bool _applyMatrix;
        private bool _applyFillColor;
        private bool _applyFillPattern;
        private bool _applyCharSpacing;

        internal TextOperator()
        {
            _font = null;
            _fontName = null;
            _fontSize = 0f;
            _bold = false;
            _italic = false;
            _underline = false;
            _referenceIndex = -1;
            // Starts as the identity; Font changes XScale and Skew, and Position changes XPos and
            // YPos.
            _matrix = new Matrix(1f, 0f, 0f, 1f, 0f, 0f);
            _oldXPos = 0f;
            _oldYPos = 0f;
            _fillRed = 0f;
            _fillGreen = 0f;
            _fillBlue = 0f;
            _fillPattern = null;
            _charSpacing = 0f;
            _applyFont = false;
            _applyMatrix = false;
            _applyFillColor = false;
            _applyFillPattern = false;
            _applyCharSpacing = false;
        }

        /// <summary>
        /// Returns the live matrix; changing it directly raises no flag, so ForseApplyMatrix is
        /// needed to get the change written.
        /// </summary>
        internal Matrix Matrix {
            get {
                return _matrix;
            }
        }

        /// <summary>
        /// Compares each attribute of the new font with the cached one and raises _applyFont only
        /// on a real change, so repeating the same font writes no extra Tf. font.Style gives the
        /// requested bold and italic. xStyle decides whether each is left alone (flag set) or
        /// imitated through the matrix (flag clear). A null font clears the cache, so the next
        /// non-null font always differs by name and is treated as new.
        /// </summary>
        internal void Font(Font font, FontStyle xStyle)
        {
            if (font != null) {
                //Font Name
                if (_fontName == null || !_fontName.Equals(font.Name)) {
                    _fontName = font.Name;
                    _applyFont = true;
                }
                //Font Size
                if (_fontSize != font.Size) {
                    _fontSize = font.Size;
                    _applyFont = true;
                }
                //Reference Index
                if (_referenceIndex != font.ReferenceIndex) {
                    _referenceIndex = font.ReferenceIndex;
                    _applyFont = true;
                }
                //BIU
                FontStyle xFont = font.Style;
                bool bBold = (xFont & FontStyle.Bold) == FontStyle.Bold;
                bool bItalic = (xFont & FontStyle.Italic) == FontStyle.Italic;
                bool bUnderline = (xFont & FontStyle.Underline) == FontStyle.Underline;
                //BI
                bool bFontBold = (xStyle & FontStyle.Bold) == FontStyle.Bold;
                bool bFontItalic = (xStyle & FontStyle.Italic) == FontStyle.Italic;
                //Bold
                if (_bold != bBold) {
                    _bold = bBold;
                    _applyFont = true; 
                }
                // Bold requested but missing from xStyle: XScale 1.15 widens the glyphs by 15%,
                // and the XScale == 1 test avoids rewriting a matrix that is already widened.
                if (_bold == true && (bFontBold == false && _matrix.XScale == 1f)) {
                    //Bold option.
                    _matrix.XScale = 1.15f;
                    _applyMatrix = true;
                }
                if (_bold == true && (bFontBold == true && _matrix.XScale != 1f)) {
                    //Bold option.
                    _matrix.XScale = 1f;
                    _applyMatrix = true;
                }
                // Without bold, any widening left over from an earlier font is removed.
                if (_bold == false && (_matrix.XScale != 1f)) {
                    //Bold option.
                    _matrix.XScale = 1f;
                    _applyMatrix = true;
                }
                //Italic
                if (_italic != bItalic) {
                    _italic = bItalic;
                    _applyFont = true;
                }
                // Skew 0.35 slants the glyphs by about 19 degrees, because the c entry of the
                // matrix shifts x by 0.35 times y.
                if (_italic == true && (bFontItalic == false && _matrix.Skew == 0f)) {
                    //Italic option.
                    _matrix.Skew = 0.35f;
                    _applyMatrix = true;
                }
                if (_italic == true && (bFontItalic == true && _matrix.Skew != 0f)) {
                    //Italic option.
                    _matrix.Skew = 0f;
                    _applyMatrix = true;
                }
                if (_italic == false && (_matrix.Skew != 0f)) {
                    //Italic option.
                    _matrix.Skew = 0f;
                    _applyMatrix = true;
                }
                //Underline
                if (_underline != bUnderline) {
                    _underline = bUnderline;
                    _applyFont = true;
                }
            } else {
                _fontName = null;
                _fontSize = 0f;
                _bold = false;
                _italic = false;
                _underline = false;
                _referenceIndex = -1;
            }
            _font = font;
        }

        internal void FillPattern(Pattern value)
        {
            if (value != null) {
                _fillPattern = value;
                _applyFillPattern = true;
                _applyFillColor = false;
            }
        }

        internal void FillColor(float red, float green, float blue)
        {
            _fillRed = red;
            _fillGreen = green;
            _fillBlue = blue;
            _applyFillColor = true;
            _applyFillPattern = false;
        }

        internal void CharSpacing(float value)
        {
            _charSpacing = value;
            _applyCharSpacing = true;
        }

        internal void Position(float x, float y)
        {
            // Rounds to three decimals through integer thousandths, so 12.3456 becomes 12346 and
            // then 12.346; Convert.ToInt32 rounds halves to even.
            int zx = Convert.ToInt32(x * 1000f);
            int zy = Convert.ToInt32(y * 1000f);
            _matrix.XPos = zx / 1000f;
            _matrix.YPos = zy / 1000f;
        }

        internal void OutText(char[] text)
        {
            OutText(text, text.Length);
        }

        internal void OutText(char[] text, int count)
        {
            // Writes nothing unless the operator is open and a font is set. At most count
            // characters are drawn, clamped to the array length, and a single character at or
            // below space is skipped along with any pending state.
            if (_active && _font != null) {
                //Empty
                int size = text.Length;
                if (size > count) {
                    size = count;
                }
                if (size > 0) {
                    //Spaces
                    if (size == 1 && text[0] <= ' ') {
                        return;
                    }
                    //Fill pattern color
                    if (_applyFillPattern) {
                        _stream.Write("/Pattern cs ");
                        _stream.Write("/");
                        _stream.Write(_fillPattern.ResourceName());
                        _stream.Write(" scn ");
                        _applyFillPattern = false;
                    }
                    //Fill color
                    if (_applyFillColor) {
                        _stream.Write(_fillRed);
                        _stream.Write(" ");
                        _stream.Write(_fillGreen);
                        _stream.Write(" ");
                        _stream.Write(_fillBlue);
                        _stream.Write(" rg ");
                        _applyFillColor = false;
                    }
                    //Char spacing
                    if (_applyCharSpacing) {
                        _stream.Write(_charSpacing);
                        _stream.Write(" Tc ");
                        _applyCharSpacing = false;
                    }
                    //Begin text
                    if (_applyMatrix) {
                        _stream.Write(_matrix.XScale);
                        _stream.Write(" ");
                        _stream.Write(_matrix.Rotate);
                        _stream.Write(" ");
                        _stream.Write(_matrix.Skew);
                        _stream.Write(" ");
                        _stream.Write(_matrix.YScale);
                        _stream.Write(" ");
                        _stream.Write(_matrix.XPos);
                        _stream.Write(" ");
                        _stream.Write(_matrix.YPos);
                        _stream.Write(" Tm ");
                        _applyMatrix = false;
                    } else {
                        // Td offsets are in text space, so the user-space move is divided back
                        // through the matrix: the y offset by YScale, then the x offset, less the
                        // skew's share of y, by XScale. With XScale 1.15, Skew 0 and YScale 1, a
                        // move from (100, 700) to (150, 688) gives offsets 43.478 and -12. A zero
                        // scale leaves its offset undivided.
                        float offsetx = _matrix.XPos - _oldXPos;
                        float offsety = _matrix.YPos - _oldYPos;
                        if (_matrix.YScale != 0f) {
                            offsety /= _matrix.YScale;
                        }

                        offsetx -= offsety * _matrix.Skew;
                        if (_matrix.XScale != 0f) {
                            offsetx /= _matrix.XScale;
                        }
                        int zx = Convert.ToInt32(offsetx * 1000f);
                        int zy = Convert.ToInt32(offsety * 1000f);
                        offsetx = zx / 1000f;
                        offsety = zy / 1000f;
                        _stream.Write(offsetx);
                        _stream.Write(" ");
                        _stream.Write(offsety);
                        _stream.Write(" Td ");
                    }
                    // Recorded after either branch, so the next Td is measured from this output's
                    // position.
                    _oldXPos = _matrix.XPos;
                    _oldYPos = _matrix.YPos;
                    //Write text
                    bool lastWrite = false;
                    for (int i = 0; i < size; i++) {
                        char ch = text[i];
                        if (ch > 255) {
                            _font.Embeded = true;
                        }
                        int code = _font.CharCode(ch);
                        // Checked after CharCode on each character. If the font's ReferenceIndex
                        // changes partway through, the open string is closed with Tj and a new Tf
                        // is written before continuing. The first character also writes Tf
                        // whenever _applyFont is raised.
                        if (_applyFont || _referenceIndex != _font.ReferenceIndex) {
                            _applyFont = false;
                            _referenceIndex = _font.ReferenceIndex;
                            if (lastWrite) {
                                _stream.Write(") Tj ");
                                lastWrite = false;
                            }
                            _stream.Write("/");
                            _stream.Write(_font.ResourceName());
                            _stream.Write(" ");
                            _stream.Write(_fontSize);
                            _stream.Write(" Tf ");
                        }
                        // The literal string is opened lazily, once per run of characters under
                        // the same font selection.
                        if (!lastWrite) {
                            _stream.Write("(");
                            lastWrite = true;
                        }
                        // Symbolic fonts get each code as a backslash octal escape. A code above
                        // 255 is first cut to its last two hex digits and mapped again, so 0xF041
                        // becomes 0x41 before the second CharCode call.
                        if (_font.Symbolic) {
                            if (code > 255) {
                                // To write real Symbol chars in copy/paste
                                char tmp;
                                string hex = code.ToString("X");
                                tmp = (char)Int16.Parse(hex.Substring(hex.Length - 2, 2), System.Globalization.NumberStyles.AllowHexSpecifier);
                                code = _font.CharCode(tmp);
                            }
                            _stream.Write("\\" + Converter.ToOctal(code));
                        } else {
                            // Parentheses and backslash are escaped so that they cannot end or
                            // break the literal string.
                            if (code == '(' || code == ')' || code == '\\') {
                                _stream.Write('\\');
                            }
                            _stream.Write((char)(code));
                        }
                    }
                    //Last write
                    if (lastWrite) {
                        _stream.Write(") Tj ");
                        lastWrite = false;
                    }
                    _empty = false;
                }
            }
        }

        /// <summary>
        /// BT starts a text object; the _active checks in Open and Close mean repeated calls write
        /// nothing extra.
        /// </summary>
        internal override void Open()
        {
            if (!_active) {
                _stream.Write((byte)'\n');
                _stream.Write("BT");
                _stream.Write((byte)'\n');
                _active = true;
            }
        }

        internal override void Close()
        {
            if (_active) {
                _stream.Write((byte)'\n');
                _stream.Write("ET");
                _stream.Write((byte)'\n');
                _active = false;
            }
        }

        /// <summary>
        /// Makes the next OutText write Tf even when the font has not changed.
        /// </summary>
        internal void ForceApplyFont()
        {
            _applyFont = true;
        }

        /// <summary>
        /// Makes the next OutText write a full Tm in place of a Td move.
        /// </summary>
        internal void ForseApplyMatrix()
        {
            _applyMatrix = true;
        }
    } //Class
}     //Namespace
