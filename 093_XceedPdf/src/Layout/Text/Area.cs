/*
 * A rectangular region that receives laid-out text lines and paints them. Flow.Measure sets the
 * flow and calls ResetScene to derive the inner scene. Flow's line composer then adds lines and
 * raises ActiveHeight while ResidualHeight still has room. Draw walks each line's units in order:
 * it draws words brick by brick, moves the text position past separators and places inline images.
 * A single Helper carries hyperlink, underline and strikeout state across units and lines.
 */
using System;
using Xceed.Drawing;
using Xceed.Pdf.Layout.Text.Atoms;
using Xceed.Pdf.Layout.Text.Blocks;
using Xceed.Pdf.Layout.Text.Utils;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Text;


namespace Xceed.Pdf.Layout.Text
{
	internal class Area
	{
		private Flow _flow;
		private LineCollection _lines;
		private float _left;
		private float _top;
		private float _width;
		private float _height;
		private Scene _scene;
		private Borders _borders;
		private Paddings _paddings;
		private Color _backColor;
		/// <summary>
		/// The height taken so far by committed lines and the intervals between them; Flow's line
		/// composer adds to it.
		/// </summary>
		private float _activeHeight;


		internal Area()
		{
			_flow = null;
			_lines = new LineCollection();
			_left = 0.0F;
			_top = 0.0F;
			_width = 0.0F;
			_height = 0.0F;
			_scene = new Scene();
			_borders = new Borders();
			_paddings = new Paddings();
			_backColor = Xceed.Drawing.Color.Transparent;
			_activeHeight = 0.0F;
		}


		internal Flow Flow
		{
			get
			{
				return _flow;
			}

			set
			{
				_flow = value;
			}
		}

		internal LineCollection Lines
		{
			get
			{
				return _lines;
			}
		}

		internal float Left
		{
			get
			{
				return _left;
			}

			set
			{
				_left = value;
			}
		}

		internal float Top
		{
			get
			{
				return _top;
			}

			set
			{
				_top = value;
			}
		}

		internal float Width
		{
			get
			{
				return _width;
			}

			set
			{
				_width = value;
			}
		}

		internal float Height
		{
			get
			{
				return _height;
			}

			set
			{
				_height = value;
			}
		}

		internal Scene Scene
		{
			get
			{
				return _scene;
			}
		}

		internal float ActiveHeight
		{
			get
			{
				return _activeHeight;
			}

			set
			{
				_activeHeight = value;
			}
		}

		internal float ResidualHeight
		{
			get
			{
				// For example, a scene 100 high with 62 used leaves 38, so a line of height 40 no
				// longer fits.
				return _scene.Height - _activeHeight;
			}
		}

		internal Borders Borders
		{
			get
			{
				return _borders;
			}
		}

		internal Paddings Paddings
		{
			get
			{
				return _paddings;
			}
		}

		internal Color BackColor
		{
			get
			{
				return _backColor;
			}

			set
			{
				_backColor = value;
			}
		}

		internal bool Empty
		{
			get
			{
				// An area counts as empty only when it has no lines; Flow.Measure aligns only
				// areas that are not empty.
				if (_lines.Size == 0)
					return true;

				return false;
			}
		}


		internal void ResetScene()
		{
			// The scene is the box inside half of each border width and the paddings, relative to
			// the area origin. Width and Height must be set before this is called.
			_scene.Left = _borders.Left.Width / 2.0F + _paddings.Left;
			_scene.Top = _borders.Top.Width / 2.0F + _paddings.Top;
			_scene.Width = _width - _borders.Left.Width / 2.0F - _borders.Right.Width / 2.0F - _paddings.Left - _paddings.Right;
			_scene.Height = _height - _borders.Top.Width / 2.0F - _borders.Bottom.Width / 2.0F - _paddings.Top - _paddings.Bottom;
		}


		internal void Draw(Graphics graphics)
		{
			GraphicsState graphicsState = graphics.State;

			graphics.SaveClip(_left, _top, _width, _height);

			Block.DrawBackground(graphics, _left, _top, _width, _height, _backColor);

			//Area's lines.
			if (_lines != null)
			{
				// One helper spans all lines, so its open underline, strikeout or hyperlink state
				// carries from unit to unit and line to line; the calls after the loop end
				// whatever is still open.
				Helper helper = new Helper();
				float xl = _left + _scene.Left;
				float yt = _top + _scene.Top;

				for (int index = 0, count = _lines.Size; index < count; index++)
				{
					Line line = _lines[index];
					UnitCollection units = line.Units;
					float preAscent = line.Ascent;

					xl += line.Indent;

					for (int index2 = 0, count2 = units.Size; index2 < count2; index2++)
					{
						Unit unit = units[index2];
						UnitType unitType = unit.Type;

						switch (unitType)
						{
							case UnitType.Word:
								Word word = (Xceed.Pdf.Layout.Text.Blocks.Word) unit;
								BrickCollection bricksW = word.Bricks;
								Brick brick = null;

								float tempX = xl;
								// tempY is the line's shared baseline; each brick is drawn with
								// its own ascent subtracted, so bricks of different sizes sit on
								// that baseline.
								float tempY = yt + preAscent;

								for (int index3 = 0, count3 = bricksW.Size; index3 < count3; index3++)
								{
									brick = bricksW[index3];

									helper.Update(graphics, brick.Style, brick.Hyperlink);

									graphics.DrawSolidString(tempX, tempY - brick.Ascent, brick.Text.Buffer, brick.Text.Size);

									tempX += brick.Width;
								}

								// A word with no bricks skips the extra-width step. This break
								// only leaves the switch, so xl still advances below.
								if (brick == null)
									break;

								float extraWidth = word.ExtraWidth;

								// Extra width becomes a shift of the text position after the word.
								// The hyperlink box covers it only for units before the line's
								// ActiveCount.
								if (extraWidth > 0.0F)
								{
									tempY -= brick.Ascent;

									graphics.TextPosition(tempX, tempY);
									graphics.ShiftTextPosition(extraWidth, 0.0F);

									if ((helper.HyperlinkStarted == true) && (index2 < line.ActiveCount))
										graphics.HyperlinkArea(tempX, tempY, extraWidth, brick.Height);
								}

								break;
							case UnitType.Separator:
								Separator separator = (Separator) unit;

								// Units at or past ActiveCount are the trailing separators after
								// the line's last word; underline and strikeout are closed before
								// them.
								if (index2 < line.ActiveCount)
								{
									helper.Update(graphics, separator.Style, separator.Hyperlink);
								}
								else
								{
									helper.Update(graphics, separator.Style, separator.Hyperlink);
									helper.EndUnderline(graphics);
									helper.EndStrikeout(graphics);
								}

								float x = xl;
								float y = yt + preAscent - separator.Ascent;
								float width = separator.Width;
								float height = separator.Height;
								float blankSpaceAtEnd = separator.ExtraWidth;

								graphics.TextPosition(x, y);
								graphics.ShiftTextPosition(width + blankSpaceAtEnd, 0.0F);

								if ((helper.HyperlinkStarted == true) && (index2 < line.ActiveCount))
									graphics.HyperlinkArea(x, y, width + blankSpaceAtEnd, height);

								break;
							case UnitType.Image:
								Xceed.Pdf.Layout.Text.Blocks.Image imageI = (Xceed.Pdf.Layout.Text.Blocks.Image) unit;

								helper.Update(graphics, null, imageI.Hyperlink);

								float xImage = xl;
								float yImage = yt + imageI.Ascent;
								float widthImage = imageI.Width;
								float heightImage = imageI.Height;

								if (imageI.Compressor == null)
									graphics.DrawImage(imageI.InternalImage, xImage, yImage, widthImage, heightImage);
								else
									graphics.DrawImage(imageI.InternalImage, imageI.Compressor, xImage, yImage, widthImage, heightImage);

								if (helper.HyperlinkStarted == true)
									graphics.HyperlinkArea(xImage, yImage, widthImage, heightImage);

								break;
						}

						// Every unit, whatever its type, advances the pen by its width plus its
						// extra width.
						xl += (unit.Width + unit.ExtraWidth);
					}

					xl = _left + _scene.Left;
					yt += line.Height;

					if (index < (count - 1))
						yt += _flow.Interval;
				}

				if (helper.HyperlinkStarted == true)
					graphics.EndHyperlink();

				if (helper.UnderlineStarted == true)
					graphics.EndUnderline(false);

				if (helper.StrikeoutStarted == true)
					graphics.EndStrikeout();
			}

			// Borders are drawn after the content so they lie over it, and then the clip opened at
			// the start is removed.
			Block.DrawBorders(graphics, _left, _top, _width, _height, _borders);

			graphics.RestoreClip();
		}
	}
}
