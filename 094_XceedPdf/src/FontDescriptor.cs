/*
 * Holds font metrics and optional font file streams and writes them as a FontDescriptor
 * dictionary. Any metric a caller never sets keeps its constructor default. WriteBody always
 * writes every metric, while the name and each font file appear only when present.
 */
using System;
using Xceed.Drawing;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	internal class FontDescriptor : Object
	{
		internal FontDescriptor()
		{
			_fontName = null;
			// Default metrics hold until overridden: ascent 800, descent -200 and cap height 700,
			// with zero stems and a zero italic angle.
			_fontAscent = 800;
			_fontDescent = -200;
			_fontCapHeight = 700;
			_fontFlags = 40uL;
			// RectangleF takes x, y, width and height, so this default box spans x from -50 to
			// 1000 and y from -200 to 1000.
			_fontBBox = new RectangleF(-50f, -200f, 1050f, 1200f);
			_fontItalicAngle = 0f;
			_fontStemVertical = 0;
			_fontStemHorizontal = 0;
			// With no font file set, WriteBody emits no FontFile, FontFile2 or FontFile3 entry.
			_fontFile1 = null;
			_fontFile2 = null;
			_fontFile3 = null;
		}

		// Properties:
		// Font Name (required).
		internal string FontName
		{
			get
			{
				return _fontName;
			}
			set
			{
				_fontName = value;
			}
		}

		// Font ascent (required).
		internal int FontAscent
		{
			get
			{
				return _fontAscent;
			}
			set
			{
				_fontAscent = value;
			}
		}

		// Font descent (required).
		internal int FontDescent
		{
			get
			{
				return _fontDescent;
			}
			set
			{
				_fontDescent = value;
			}
		}

		// Font cap height (required).
		internal int FontCapHeight
		{
			get
			{
				return _fontCapHeight;
			}
			set
			{
				_fontCapHeight = value;
			}
		}

		// Font flags (required).
		internal ulong FontFlags
		{
			get
			{
				return _fontFlags;
			}
			set
			{
				_fontFlags = value;
			}
		}

		// Font bounding box (required) - (use of RectangleF not defined in PDF specification).
		internal RectangleF FontBBox
		{
			get
			{
				return _fontBBox;
			}
			set
			{
				_fontBBox = value;
			}
		}

		// Font italic angle (usually value is 0 - optional).
		internal float FontItalicAngle
		{
			get
			{
				return _fontItalicAngle;
			}
			set
			{
				_fontItalicAngle = value;
			}
		}

		// Font vertical stem width.
		internal int FontStemVertical
		{
			get
			{
				return _fontStemVertical;
			}
			set
			{
				_fontStemVertical = value;
			}
		}

		// Font horizontal stem width.
		internal int FontStemHorizontal
		{
			get
			{
				return _fontStemHorizontal;
			}
			set
			{
				_fontStemHorizontal = value;
			}
		}

		// Font file1.
		internal Stream FontFile1
		{
			get
			{
				return _fontFile1;
			}
			set
			{
				_fontFile1 = value;
			}
		}

		// Font file2.
		internal Stream FontFile2
		{
			get
			{
				return _fontFile2;
			}
			set
			{
				_fontFile2 = value;
			}
		}

		// Font file3.
		internal Stream FontFile3
		{
			get
			{
				return _fontFile3;
			}
			set
			{
				_fontFile3 = value;
			}
		}

		// Overrides Object.
		protected override void WriteBody(IOutputStream stream)
		{
			Dictionary dictionary = new Dictionary();
			dictionary.WrapBound = 1;
			Dictionary.EntryCollection entries = dictionary.Content;
			entries.Add(new Name("Type"), new Name("FontDescriptor"));
			// A null or empty name leaves out the FontName entry rather than writing an empty
			// name.
			if (this._fontName != null && this._fontName.Length > 0)
			{
				entries.Add(new Name("FontName"), new Name(this._fontName));
			}
			entries.Add(new Name("Ascent"), new Integer(this._fontAscent));
			entries.Add(new Name("Descent"), new Integer(this._fontDescent));
			entries.Add(new Name("CapHeight"), new Integer(this._fontCapHeight));
			// The unsigned flags value goes through the Flags atom rather than Integer.
			entries.Add(new Name("Flags"), new Flags(this._fontFlags));
			entries.Add(new Name("ItalicAngle"), new Real(this._fontItalicAngle));
			entries.Add(new Name("StemV"), new Integer(this._fontStemVertical));
			entries.Add(new Name("StemH"), new Integer(this._fontStemHorizontal));
			entries.Add(new Name("FontBBox"), new Atoms.Rectangle(this._fontBBox));
			// Each stream that is set is written as a reference under its own key. Nothing here
			// limits this to one, so setting several writes several entries.
			if (this._fontFile1 != null)
			{
				entries.Add(new Name("FontFile"), new Atoms.Reference(this._fontFile1));
			}
			if (this._fontFile2 != null)
			{
				entries.Add(new Name("FontFile2"), new Atoms.Reference(this._fontFile2));
			}
			if (this._fontFile3 != null)
			{
				entries.Add(new Name("FontFile3"), new Atoms.Reference(this._fontFile3));
			}
			dictionary.Write(stream);
		}

		// Members.
		private string _fontName;

		private int _fontAscent;

		private int _fontDescent;

		private int _fontCapHeight;

		private ulong _fontFlags;

		private RectangleF _fontBBox;

		private float _fontItalicAngle;

		private int _fontStemVertical;

		private int _fontStemHorizontal;

		private Stream _fontFile1;

		private Stream _fontFile2;

		private Stream _fontFile3;
	}
}
