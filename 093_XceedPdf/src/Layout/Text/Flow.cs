/*
 * Collects text and images as a list of atoms and lays them out across one or more areas. The
 * AddContent overloads append CharAtom or ImageAtom entries and store line breaks as '\r'. Measure
 * turns the atoms into units once and caches them. Each call then fills one Area from the position
 * kept in _marker, so the next call continues where the previous area stopped. ComposeLines breaks
 * lines and checks height. DropLayout discards the cached units and rewinds the marker.
 */
using System;
using Xceed.Drawing.Text;
using Xceed.Pdf.Layout.Text;
using Xceed.Pdf.Layout.Text.Atoms;
using Xceed.Pdf.Layout.Text.Blocks;
using Xceed.Pdf.Layout.Text.Utils;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Text;


namespace Xceed.Pdf.Layout.Text
{
	using Image = Xceed.Drawing.Image;

	internal class Flow : IText
	{
		/// <summary>
		/// UnitIndex is the first unit not yet placed in an area, and LineIndex counts the lines
		/// placed so far.
		/// </summary>
		private class Marker
		{
			private int _unitIndex;
			private int _lineIndex;


			internal Marker()
				:
				this(0, 0)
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
		}


		private Style _style;
		private TextAlignment _alignment;
		private float _interval;
		private Indents _indents;
		private AtomCollection _atoms;
		private UnitCollection _units;
		private Marker _marker;


		internal Flow()
		{
			_style = null;
			_alignment = TextAlignment.Left;
			_interval = 0.0F;
			_indents = new Indents();
			_atoms = new AtomCollection();
			_units = null;
			_marker = new Marker();
		}


		internal Style Style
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

		public TextAlignment Alignment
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

		public Indents Indents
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
			this.AddContent(ch, _style, null);
		}

		public void AddContent(char ch, Style style)
		{
			this.AddContent(ch, style, null);
		}

		public void AddContent(char ch, Hyperlink hyperlink)
		{
			this.AddContent(ch, _style, hyperlink);
		}

		public void AddContent(char ch, Style style, Hyperlink hyperlink)
		{
			// A null style falls back to Text.DefaultStyle, and '\n' is stored as '\r'; in this
			// file, '\n' atoms come only from AddEOP.
			if (style == null)
				style = Text.DefaultStyle;

			if (ch == '\n')
				ch = '\r';

			CharAtom atom = new CharAtom(ch, style, hyperlink);

			_atoms.Add(atom);
		}


		public void AddContent(char[] text)
		{
			this.AddContent(new string(text), _style, null);
		}

		public void AddContent(char[] text, Style style)
		{
			this.AddContent(new string(text), style, null);
		}

		public void AddContent(char[] text, Hyperlink hyperlink)
		{
			this.AddContent(new string(text), _style, hyperlink);
		}

		public void AddContent(char[] text, Style style, Hyperlink hyperlink)
		{
			this.AddContent(new string(text), style, hyperlink);
		}

		public void AddContent(string text)
		{
			this.AddContent(text, _style, null);
		}

		public void AddContent(string text, Style style)
		{
			this.AddContent(text, style, null);
		}

		public void AddContent(string text, Hyperlink hyperlink)
		{
			this.AddContent(text, _style, hyperlink);
		}

		public void AddContent(string text, Style style, Hyperlink hyperlink)
		{
			if (text == null)
				return;

			if (style == null)
				style = Text.DefaultStyle;

			// Order matters: collapsing "\r\n" first keeps a Windows line break as one '\r', while
			// replacing '\n' first would produce two.
			text = text.Replace("\r\n", "\r");
			text = text.Replace("\n", "\r");

			for (int index = 0, count = text.Length; index < count; index++)
			{
				CharAtom atom = new CharAtom(text[index], style, hyperlink);

				_atoms.Add(atom);
			}
		}


		public void AddContent(Image image)
		{
			this.AddContent(image, 0.0F, 0.0F, ImageAlignment.Bottom, null);
		}

		public void AddContent(Image image, float width, float height)
		{
			this.AddContent(image, width, height, ImageAlignment.Bottom, null);
		}

		public void AddContent(Image image, ImageAlignment alignment)
		{
			this.AddContent(image, 0.0F, 0.0F, alignment, null);
		}

		public void AddContent(Image image, float width, float height, ImageAlignment alignment)
		{
			this.AddContent(image, width, height, alignment, null);
		}

		public void AddContent(Image image, float width, float height, ImageAlignment alignment, Hyperlink hyperlink)
		{
			ImageAtom atom = new ImageAtom(image, width, height, alignment, null, hyperlink);

			_atoms.Add(atom);
		}

		public void AddContent(Image image, float width, float height, ImageAlignment alignment, ImageCompressor compressor, Hyperlink hyperlink)
		{
			ImageAtom atom = new ImageAtom(image, width, height, alignment, compressor, hyperlink);

			_atoms.Add(atom);
		}


		public void AddRichContent(char[] text)
		{
			this.AddRichContent(new string(text));
		}

		public void AddRichContent(string text)
		{
			Text.HTMLReader.Read(this, text);
		}


		public void AddEOP()
		{
			// Unlike AddContent, this keeps the '\n' character and uses _style as it is, even when
			// it is null.
			CharAtom atom = new CharAtom('\n', _style);

			_atoms.Add(atom);
		}


		//Responsible of cutting the flow's content if the height limit of the body is reached.
		internal bool Measure(Area body, Graphics graphics)
		{
			// Units are built from the atoms once and reused by later calls. Atoms added
			// afterwards are not seen until DropLayout clears the cache.
			if (_units == null)
				_units = Xceed.Pdf.Layout.Text.Utils.Utils.ComposeUnits(_atoms, -1.0F, graphics);

			//No more content to measure.
			if (_marker.UnitIndex == _units.Size)
				return true;

			// The area needs the flow for its interval when drawing, and its scene must be
			// recomputed before lines are measured against it.
			body.Flow = this;
			body.ResetScene();

			Marker temp = new Marker(_marker.UnitIndex, _marker.LineIndex);
			bool bodyIsFull = ComposeLines(body, _units, _indents, _interval, temp);

			if (body.Empty == false)
			{
				temp.LineIndex += body.Lines.Size;

				// first is true when this area starts at the flow's first unit, and last when
				// composing used up every unit; Align receives both.
				bool first = (_marker.UnitIndex == 0);
				bool last = (temp.UnitIndex == _units.Size);

				Xceed.Pdf.Layout.Text.Utils.Utils.Align(body.Lines, body.Scene.Width, _indents, _alignment, first, last);
			}

			_marker = temp;

			// false means a line did not fit and units remain for another area; true means every
			// remaining unit was placed.
			return bodyIsFull;
		}


		private static bool ComposeLines(Area body, UnitCollection units, Indents indents, float interval, Marker marker)
		{
			LineCollection lines = body.Lines;
			// The available width excludes the left and right indents. The first-line indent is
			// counted into the first line's width instead, so that line reaches the edge sooner.
			float width = body.Scene.Width - indents.Left - indents.Right;
			Line line = new Line();

			if (marker.UnitIndex == 0)
				line.Width += indents.First;

			line.ActiveWidth = line.Width;

			int lineUnitIndex = 0;
			int lineActiveUnitIndex = 0;
			Unit unit = null;
			ImageCollection lineImages = new ImageCollection();
			int index = marker.UnitIndex;
			int count = units.Size;

			for (; index < count; index++)
			{
				unit = units[index];

				line.Width += unit.Width;

				// Separators never trigger a break, so spaces may run past the edge. Only a word
				// or image that overflows a line already holding a unit starts a new line; a unit
				// wider than an empty line is kept anyway.
				if (unit.Type != UnitType.Separator)
				{
					if ((line.Width > width) && (lineUnitIndex > 0))
					{
						line.Width -= unit.Width;

						// ActiveCount covers the units up to the last non-separator. With width
						// 60, "Hello"(30), " "(5) and "world"(35), the word "world" raises the
						// width to 70 and is removed. The line keeps Hello and the space with
						// ActiveCount 1, and "world" opens the next line.
						line.ActiveCount = lineActiveUnitIndex + 1;

						Xceed.Pdf.Layout.Text.Utils.Utils.AdjustLine(line, lineImages);

						// A line taller than the room left is not added and false is returned. The
						// marker still points at that line's first unit, so the next area restarts
						// the whole line.
						if (body.ResidualHeight < line.Height)
							return false;

						body.ActiveHeight += line.Height;

						// The unit that overflowed opens the next line, so the interval always
						// follows this one.
						body.ActiveHeight += interval;

						lines.Add(line);

						line = new Line();
						line.Width = unit.Width;
						line.ActiveWidth = unit.Width;

						marker.UnitIndex = index;

						lineUnitIndex = 0;
						lineActiveUnitIndex = 0;
					}
					else
					{
						line.ActiveWidth = line.Width;

						lineActiveUnitIndex = lineUnitIndex;
					}
				}

				// Images do not raise the line's height or ascent here; they are gathered for
				// AdjustLine.
				if (unit.Type == UnitType.Image)
				{
					lineImages.Add((UnitData) ((Xceed.Pdf.Layout.Text.Blocks.Image) unit));
				}
				else
				{
					if (line.Height < unit.Height)
						line.Height = unit.Height;

					if (line.Ascent < unit.Ascent)
						line.Ascent = unit.Ascent;
				}

				line.Units.Add(unit);
				lineUnitIndex++;

				// An end-of-line separator closes the line at once and marks it Wrapped, and the
				// marker moves past it.
				if (unit is EOLSeparator)
				{
					line.ActiveCount = lineActiveUnitIndex + 1;
					line.Wrapped = true;

					Xceed.Pdf.Layout.Text.Utils.Utils.AdjustLine(line, lineImages);

					if (body.ResidualHeight < line.Height)
						return false;

					body.ActiveHeight += line.Height;

					if (index < (count - 1))
						body.ActiveHeight += interval;

					lines.Add(line);

					line = new Line();

					marker.UnitIndex = (index + 1);

					lineUnitIndex = 0;
					lineActiveUnitIndex = 0;
				}
			}

			// Commits whatever remains in the current line. index equals count here, so no
			// interval is added after it.
			if (count > 0)
			{
				line.ActiveCount = lineActiveUnitIndex + 1 ;

				Xceed.Pdf.Layout.Text.Utils.Utils.AdjustLine(line, lineImages);

				if (body.ResidualHeight < line.Height)
					return false;

				body.ActiveHeight += line.Height;

				if (index < (count - 1))
					body.ActiveHeight += interval;

				lines.Add(line);
			}
			
			// All units have been placed, so the next Measure returns true at once.
			marker.UnitIndex = index;

			return true;
		}


		internal void DropLayout()
		{
			// The next Measure recomposes the units from the atoms and lays them out from the
			// first unit again.
			_units = null;

			_marker.Reset();
		}
	}
}
