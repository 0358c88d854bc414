/*
 * Writes bytes, characters, numbers and booleans to a wrapped System.IO.Stream, and converts each
 * byte on the way according to Format: two hex digits per byte, backslash escaping inside a
 * literal string, or raw. Every Write overload ends in Write(byte), so the format applies to all
 * of them. The WriteUnchecked overloads call the wrapped stream's WriteByte directly and skip the
 * conversion. The Unicode flag decides whether a char becomes two bytes or one, and a stream must
 * be assigned, through the constructor or the Stream property, before any write.
 */
using Xceed.Pdf.Utils.Misc;
using System;
using System.IO;

namespace Xceed.Pdf.Utils
{

    internal class OutputStream2 : IOutputStream
    {
        private System.IO.Stream _stream;
        private Encryptor _encryptor;
        private StreamFormat _format;
        private bool _unicode;

        public OutputStream2()
            : this(null)
        {
        }

        public OutputStream2(System.IO.Stream stream)
        {
            _stream = stream;
            _encryptor = null;
            _format = StreamFormat.Default;
            _unicode = false;
        }

        public System.IO.Stream Stream {
            get {
                return _stream;
            }
            set {
                _stream = value;
            }
        }

        /// <summary>
        /// Sizes a new array to the stream's Length and fills it with one Read from the current
        /// position; if Length or Read throws, as Length does on a stream that cannot seek, null is
        /// returned instead.
        /// </summary>
        public byte[] Buffer {
            get {
                try {
                    int size = (int)_stream.Length;
                    byte[] buffer = new byte[size];
                    _stream.Read(buffer, 0, size);
                    return buffer;
                } catch {
                    return null;
                }
            }
        }

        /// <summary>
        /// Reports the stream Length cut to an int, or 0 when the stream throws on Length.
        /// </summary>
        public int Size {
            get {
                try {
                    return (int)_stream.Length;
                } catch {
                    return 0;
                }
            }
        }

        public Encryptor Encryptor {
            get {
                return _encryptor;
            }
            set {
                _encryptor = value;
            }
        }

        public StreamFormat Format {
            get {
                return _format;
            }
            set {
                _format = value;
            }
        }

        public bool Unicode {
            get {
                return _unicode;
            }
            set {
                _unicode = value;
            }
        }

        public void Write(byte b)
        {
            switch (_format) {
                case StreamFormat.Hex:
                    // The high nibble picks the first digit and the low nibble the second, so byte
                    // 0x3C writes HexDigits[3] and then HexDigits[12], and the output is twice as
                    // long as the input.
                    byte hex1 = (byte)Misc.Defs.HexDigits[b >> 4];
                    byte hex2 = (byte)Misc.Defs.HexDigits[b & 0x0f];
                    _stream.WriteByte(hex1);
                    _stream.WriteByte(hex2);
                    break;
                case StreamFormat.Escape:
                    // '(', ')', '\' and CR are the bytes escaped, which keeps a literal string
                    // balanced and unterminated early; other bytes pass through unchanged.
                    if (b == (byte)'(') {
                        _stream.WriteByte((byte)'\\');
                    }
                    if (b == (byte)')') {
                        _stream.WriteByte((byte)'\\');
                    }
                    if (b == (byte)'\\') {
                        _stream.WriteByte((byte)'\\');
                    }
                    // A carriage return is written as the two-byte escape \r.
                    if (b == (byte)'\r') {
                        _stream.WriteByte((byte)'\\');
                        b = (byte)'r';
                    }
                    _stream.WriteByte(b);
                    break;
                default:
                    _stream.WriteByte(b);
                    break;
            }
        }

        public void Write(byte[] buffer)
        {
            Write(buffer, 0, buffer.Length);
        }

        public void Write(byte[] buffer, int size)
        {
            Write(buffer, 0, size);
        }

        /// <summary>
        /// The end index is clamped to the array length, so a length-10 array with offset 8 and
        /// size 5 writes only indices 8 and 9; each byte passes through Write(byte) and so is
        /// formatted.
        /// </summary>
        public void Write(byte[] buffer, int offset, int size)
        {
            int count = offset;
            int max = buffer.Length;
            if (max > offset + size) {
                max = offset + size;
            }
            while (count < max) {
                Write(buffer[count]);
                count++;
            }
        }

        /// <summary>
        /// Copies another stream's content through this stream's formatting, taking as many bytes
        /// as that stream's Size reports.
        /// </summary>
        public void Write(IOutputStream stream)
        {
            Write(stream.Buffer, stream.Size);
        }

        /// <summary>
        /// With Unicode on, the char is written high byte first, so U+00E9 becomes 0x00 then 0xE9;
        /// with it off, only the low byte is kept, so U+20AC becomes 0xAC.
        /// </summary>
        public void Write(char ch)
        {
            if (_unicode) {
                byte char1 = (byte)(ch >> 8);
                byte char2 = (byte)(ch);
                Write(char1);
                Write(char2);
            } else {
                Write((byte)(ch));
            }
        }

        public void Write(char[] text)
        {
            Write(text, 0, text.Length);
        }

        public void Write(char[] text, int size)
        {
            Write(text, 0, size);
        }

        /// <summary>
        /// Clamps the end index as the byte-array overload does, then applies the two-byte or
        /// one-byte rule of Write(char) to each char in the range.
        /// </summary>
        public void Write(char[] text, int offset, int size)
        {
            int count = offset;
            int max = text.Length;
            if (max > offset + size) {
                max = offset + size;
            }
            if (_unicode) {
                while (count < max) {
                    char ch = text[count];
                    byte char1 = (byte)(ch >> 8);
                    byte char2 = (byte)(ch);
                    Write(char1);
                    Write(char2);
                    count++;
                }
            } else {
                while (count < max) {
                    Write((byte)(text[count]));
                    count++;
                }
            }
        }

        public void Write(string text)
        {
            int count = 0;
            int max = text.Length;
            if (_unicode) {
                while (count < max) {
                    char ch = text[count];
                    byte char1 = (byte)(ch >> 8);
                    byte char2 = (byte)(ch);
                    Write(char1);
                    Write(char2);
                    count++;
                }
            } else {
                while (count < max) {
                    Write((byte)(text[count]));
                    count++;
                }
            }
        }

        public void Write(int value)
        {
            Write(value.ToString());
        }

        public void Write(long value)
        {
            Write(value.ToString());
        }

        public void Write(ulong value)
        {
            Write(value.ToString());
        }

        /// <summary>
        /// The text comes from Converter.ToString with the argument 3 and then goes through
        /// Write(string), so Unicode and Format both apply to it.
        /// </summary>
        public void Write(float value)
        {
            Write(Converter.ToString(value,3));
        }

        public void Write(bool value)
        {
            if (value) {
                Write("true");
            } else {
                Write("false");
            }
        }

        public void WriteUnchecked(byte[] buffer)
        {
            WriteUnchecked(buffer, 0, buffer.Length);
        }

        public void WriteUnchecked(byte[] buffer, int size)
        {
            WriteUnchecked(buffer, 0, size);
        }

        /// <summary>
        /// Writes the clamped range straight to the wrapped stream, so Hex and Escape are not
        /// applied to these bytes.
        /// </summary>
        public void WriteUnchecked(byte[] buffer, int offset, int size)
        {
            int count = offset;
            int max = buffer.Length;
            if (max > offset + size) {
                max = offset + size;
            }
            while (count < max) {
                _stream.WriteByte(buffer[count]);
                count++;
            }
        }

        /// <summary>
        /// Copies Size bytes of the other stream's Buffer without any formatting, unlike
        /// Write(IOutputStream).
        /// </summary>
        public void WriteUnchecked(IOutputStream stream)
        {
            byte[] buffer = stream.Buffer;
            int count = 0;
            int max = stream.Size;
            while (count < max) {
                _stream.WriteByte(buffer[count]);
                count++;
            }
        }

        public void Clear()
        {
            try {
                // Truncating to zero length discards everything written so far; a stream that does
                // not support SetLength throws, the exception is swallowed, and the content stays
                // in place.
                _stream.SetLength(0);
            } catch {
                // Unsupported 
            }
        }
    }
}
