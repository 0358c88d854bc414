/*
 * Collects characters and images as atoms, then lays them out as lines in one Area after another.
 * The AddContent overloads, and AddRichContent through the HTML reader, append atoms. Measure
 * composes those atoms into units once, then fills the given area line by line from where the
 * previous call stopped, keeping that position in a marker. A call returns true once every unit
 * has been placed and false when the area runs out of height, so the caller keeps passing areas
 * until it gets true. DropLayout discards the units and the position so the next Measure starts
 * over.
 */
using System;

using Xceed.Pdf.Layout.Text.Atoms;
using Xceed.Pdf.Layout.Text.Blocks;

namespace Xceed.Pdf.Layout.Text
{
	internal class Flow : IText
	{
		internal Flow()
		{
			_style = null;
			_alignment = TextAlignment.Left;
			_interval = 0;
			_indents = new Indents();
			_atoms = new AtomCollection();
			_units = null;
			_marker = new Marker();
		}

		internal Xceed.Pdf.Layout.Text.Style Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;
			}
		}

		public Xceed.Pdf.Layout.Text.TextAlignment Alignment
		{
			get
			{
				return _alignment;
			}
			set
			{
				_alignment = value;
			}
		}

		public float Interval
		{
			get
			{
				return _interval;
			}
			set
			{
				_interval = value;
			}
		}

		public Xceed.Pdf.Layout.Text.Indents Indents
		{
			get
			{
				return _indents;
			}
		}

		public AtomCollection Atoms
		{
			get
			{
				return _atoms;
			}
		}

		public void AddContent(char ch)
		{
			AddContent(ch, _style, null);
		}

		public void AddContent(char ch, Xceed.Pdf.Layout.Text.Style style)
		{
			AddContent(ch, style, null);
		}

		public void AddContent(char ch, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			AddContent(ch, _style, hyperlink);
		}

		/// <summary>
		/// A null style falls back to Text.DefaultStyle. A lone '\n' is stored as '\r', so newlines
		/// given as content become '\r' atoms.
		/// </summary>
		public void AddContent(char ch, Xceed.Pdf.Layout.Text.Style style, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			if (style == null)
			{
				style = Text.DefaultStyle;
			}

			if (ch == '\n')
			{
				ch = '\r';
			}

			CharAtom atom = new CharAtom(ch, style, hyperlink);
			_atoms.Add(atom);
		}

		public void AddContent(char[] text)
		{
			AddContent(new String(text), _style, null);
		}

		public void AddContent(char[] text, Xceed.Pdf.Layout.Text.Style style)
		{
			AddContent(new String(text), style, null);
		}

		public void AddContent(char[] text, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			AddContent(new String(text), _style, hyperlink);
		}

		public void AddContent(char[] text, Xceed.Pdf.Layout.Text.Style style, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			AddContent(new String(text), style, hyperlink);
		}

		public void AddContent(string text)
		{
			AddContent(text, _style, null);
		}

		public void AddContent(string text, Xceed.Pdf.Layout.Text.Style style)
		{
			AddContent(text, style, null);
		}

		public void AddContent(string text, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			AddContent(text, _style, hyperlink);
		}

		/// <summary>
		/// Null text adds nothing. "\r\n" is collapsed before "\n" is replaced, so a CRLF ending
		/// yields one '\r' and not two: "a\r\nb\nc" becomes "a\rb\rc", five atoms that share one
		/// style and hyperlink.
		/// </summary>
		public void AddContent(string text, Xceed.Pdf.Layout.Text.Style style, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			if (text == null)
			{
				return;
			}

			if (style == null)
			{
				style = Text.DefaultStyle;
			}

			text = text.Replace("\r\n", "\r");
			text = text.Replace("\n", "\r");

			int length = text.Length;
			for (int i = 0; i < length; i++)
			{
				CharAtom atom = new CharAtom(text[i], style, hyperlink);
				_atoms.Add(atom);
			}
		}

		/// <summary>
		/// The shorter overloads pass a width and height of 0, Bottom alignment, no hyperlink and
		/// no compressor through to ImageAtom.
		/// </summary>
		public void AddContent(Xceed.Drawing.Image image)
		{
			AddContent(image, 0, 0, ImageAlignment.Bottom, null);
		}

		public void AddContent(Xceed.Drawing.Image image, float width, float height)
		{
			AddContent(image, width, height, ImageAlignment.Bottom, null);
		}

		public void AddContent(Xceed.Drawing.Image image, Xceed.Pdf.Layout.Text.ImageAlignment alignment)
		{
			AddContent(image, 0, 0, alignment, null);
		}

		public void AddContent(Xceed.Drawing.Image image, float width, float height, Xceed.Pdf.Layout.Text.ImageAlignment alignment)
		{
			AddContent(image, width, height, alignment, null);
		}

		public void AddContent(Xceed.Drawing.Image image, float width, float height, Xceed.Pdf.Layout.Text.ImageAlignment alignment, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			Xceed.Pdf.Utils.ImageCompressor compressor = null;
			AddContent(image, width, height, alignment, compressor, hyperlink);
		}

		public void AddContent(Xceed.Drawing.Image image, float width, float height, Xceed.Pdf.Layout.Text.ImageAlignment alignment,
			Xceed.Pdf.Utils.ImageCompressor compressor, Xceed.Pdf.Layout.Text.Hyperlink hyperlink)
		{
			ImageAtom atom = new ImageAtom(image, width, height, alignment, compressor, hyperlink);
			_atoms.Add(atom);
		}

		public void AddRichContent(char[] text)
		{
			AddRichContent(new String(text));
		}

		/// <summary>
		/// Styles come from the reader's own markup handling, not from this flow's Style property.
		/// </summary>
		public void AddRichContent(string text)
		{
			Text.HTMLReader.Read(this, text);
		}

		/// <summary>
		/// Stores '\n' in the flow's own style. Every AddContent path turns '\n' into '\r', so in
		/// this class only AddEOP stores a '\n' atom.
		/// </summary>
		public void AddEOP()
		{
			CharAtom atom = new CharAtom('\n', _style);
			_atoms.Add(atom);
		}

		/// <summary>
		/// Fills one area and returns whether the whole flow is now placed. Lines that fit stay in
		/// body.Lines even when the result is false.
		/// </summary>
		internal bool Measure(Xceed.Pdf.Layout.Text.Area body, Xceed.Drawing.Graphics graphics)
		{
			// Units are composed once and reused on later calls until DropLayout clears them.
			if (_units == null)
			{
				_units = Layout.Text.Utils.ComposeUnits(_atoms, -1, graphics);
			}

			// Earlier calls already placed everything, so this area is left untouched.
			if (_marker.UnitIndex == _units.Size)
			{
				return true;
			}

			body.Flow = this;
			body.ResetScene();

			// Composes with a copy, and the saved marker is replaced only at the end. LineIndex
			// then advances by the number of lines this area received.
			Marker marker = new Marker(_marker.UnitIndex, _marker.LineIndex);
			bool result = ComposeLines(body, _units, _indents, _interval, marker);
			if (body.Empty == false)
			{
				marker.LineIndex += body.Lines.Size;
				// start is true only if this area begins at the flow's first unit, and end only if
				// it took the last unit. Align receives both.
				bool start = (_marker.UnitIndex == 0);
				bool end = (marker.UnitIndex == _units.Size);
				Layout.Text.Utils.Align(body.Lines, body.Scene.Width, _indents, _alignment, start, end);
			}

			_marker = marker;
			return result;
		}

		/// <summary>
		/// Appends lines to body until the units run out or a line does not fit in ResidualHeight.
		/// marker.UnitIndex is moved to the first unit of each new line, so a false return leaves
		/// it on the line that did not fit.
		/// </summary>
		private static bool ComposeLines(Area body, UnitCollection units, Indents indents, float interval, Marker marker)
		{
			LineCollection lines = body.Lines;
			// With a scene width of 500 and Left and Right indents of 20 and 10, lines break past
			// 470. A First indent of 30 then leaves 440 for the units of the first line.
			float width = (body.Scene.Width - indents.Left - indents.Right);
			Line line = new Line();
			if (marker.UnitIndex == 0)
			{
				line.Width += indents.First;
			}
			line.ActiveWidth = line.Width;

			// index1 counts the units on the current line. index2 is the position of the last
			// non-separator unit that fit.
			int index1 = 0;
			int index2 = 0;
			int size = units.Size;
			Unit unit = null;
			ImageCollection images = new ImageCollection();
			int i;
			for (i = marker.UnitIndex; i < size; i++)
			{
				unit = units[i];
				line.Width += unit.Width;

				// Separators add width but are never tested against the limit, so trailing
				// separators can run past it.
				if (unit.Type != UnitType.Separator)
				{
					// The index1 > 0 guard places a unit wider than the whole line alone on its
					// own line instead of breaking before it forever.
					if ((line.Width > width) && (index1 > 0))
					{
						line.Width -= unit.Width;
						// ActiveCount stops at the last fitting non-separator, so separators at
						// the end of the line are left out of it.
						line.ActiveCount = index2 + 1;
						Layout.Text.Utils.AdjustLine(line, images);
						if (body.ResidualHeight < line.Height)
						{
							return false;
						}
						body.ActiveHeight += line.Height;
						// Line spacing goes only between lines; the unit that overflowed opens the
						// next line, so one always follows here.
						body.ActiveHeight += interval;
						lines.Add(line);
						line = new Line();
						line.Width = unit.Width;
						line.ActiveWidth = unit.Width;
						// The overflowing unit opens the new line, so that is where a later
						// Measure resumes.
						marker.UnitIndex = i;
						index1 = 0;
						index2 = 0;
					}
					else
					{
						line.ActiveWidth = line.Width;
						index2 = index1;
					}
				}

				// Image units add nothing to height or ascent here. AdjustLine receives them in
				// images.
				if (unit.Type == UnitType.Image)
				{
					images.Add((Image)unit);
				}
				else
				{
					if (line.Height < unit.Height)
					{
						line.Height = unit.Height;
					}
					if (line.Ascent < unit.Ascent)
					{
						line.Ascent = unit.Ascent;
					}
				}

				line.Units.Add(unit);
				index1++;

				// A hard break ends the line and marks it Wrapped, even when it is short.
				if (unit is EOLSeparator)
				{
					line.ActiveCount = index2 + 1;
					line.Wrapped = true;
					Layout.Text.Utils.AdjustLine(line, images);
					if (body.ResidualHeight < line.Height)
					{
						return false;
					}
					body.ActiveHeight += line.Height;
					// Line spacing is added only if more units follow.
					if (i < (size - 1))
					{
						body.ActiveHeight += interval;
					}
					lines.Add(line);
					line = new Line();
					marker.UnitIndex = i + 1;
					index1 = 0;
					index2 = 0;
				}
			}

			// Adds the last open line, which may be empty after a final hard break. Here i equals
			// size, so no spacing is added after it.
			if (size > 0)
			{
				line.ActiveCount = index2 + 1;
				Layout.Text.Utils.AdjustLine(line, images);
				if (body.ResidualHeight < line.Height)
				{
					return false;
				}
				body.ActiveHeight += line.Height;
				if (i < (size - 1))
				{
					body.ActiveHeight += interval;
				}
				lines.Add(line);
			}

			marker.UnitIndex = i;
			return true;
		}

		/// <summary>
		/// Call this after anything that invalidates the composed units, so the next Measure
		/// recomposes and starts from the first unit.
		/// </summary>
		internal void DropLayout()
		{
			_units = null;
			_marker.Reset();
		}

		private Xceed.Pdf.Layout.Text.Style _style;
		private Xceed.Pdf.Layout.Text.TextAlignment _alignment;
		private float _interval;
		private Xceed.Pdf.Layout.Text.Indents _indents;
		private AtomCollection _atoms;

		/// <summary>
		/// Built lazily by Measure. _marker holds the unit where the next area starts and the count
		/// of lines placed so far.
		/// </summary>
		private UnitCollection _units;
		private Marker _marker;

		/// <summary>
		/// Holds the layout position between Measure calls: the unit index to resume from and the
		/// running line count.
		/// </summary>
		private class Marker
		{
			internal Marker()
				: this(0, 0)
			{
			}

			internal Marker(int unitIndex, int lineIndex)
			{
				_unitIndex = unitIndex;
				_lineIndex = lineIndex;
			}

			internal int UnitIndex
			{
				get
				{
					return _unitIndex;
				}
				set
				{
					_unitIndex = value;
				}
			}

			internal int LineIndex
			{
				get
				{
					return _lineIndex;
				}
				set
				{
					_lineIndex = value;
				}
			}

			internal void Reset()
			{
				_unitIndex = 0;
				_lineIndex = 0;
			}

			private int _unitIndex;
			private int _lineIndex;
		}
	}
}
