/*
 * Lays out and draws one entry of a bulleted or numbered list. List.Measure gives each Item its
 * width and position. Item.Measure then stacks its content blocks top to bottom, to the right of
 * the list's bullet indent. Item.Draw clips to the item, paints the background, and draws the
 * bullet beside the first block before drawing the blocks and borders. The bullet number comes
 * from Index, which List.Draw sets just before each item is drawn, plus the list's StartNumber.
 * Measure and Draw both read the owning list, so List must be set first; List.AddItem does this.
 */
using System;
using Xceed.Pdf.Layout;
using Xceed.Pdf.Layout.Text;
using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Misc;

namespace Xceed.Pdf.Layout.List
{
	internal class Item : Group
	{
		/// <summary>
		/// Owning list; it supplies the bullet settings, the indent and the start number.
		/// </summary>
		private List _list;
		/// <summary>
		/// Zero-based position in the list, rewritten by List.Draw on every draw.
		/// </summary>
		private int _index;

		internal Item ()
		{
			_list = null;
			_index = 0;
		}

		internal List List
		{
			get
			{
				return _list;
			}
			set
			{
				_list = value;
			}
		}

		internal int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
			}
		}

		public override void Draw (Graphics graphics)
		{
			// Saved so that the font, brush and line settings chosen for the bullet do not carry
			// over to later drawing.
			GraphicsState savedState = graphics.State;
			Xceed.Drawing.PointF viewPosition = ClientToView (0, 0);
			float viewX = viewPosition.X;
			float viewY = viewPosition.Y;

			// Clips to the item's box, so content reaching past its width or height is cut off.
			graphics.SaveClip (viewX, viewY, _width, _height);
			DrawBackground (graphics, viewX, viewY, _width, _height, _backColor);
			// Content
			for (int idx = 0, size = _content.Size; idx < size; ++idx)
			{
				Block block = _content[idx];
				// The bullet is drawn once, at the item's left edge and level with the top of the
				// first block; the indent added in Measure leaves room for it.
				if (idx == 0)
				{
					float posX =  viewX;
					float posY = viewY + block.Top;
					// Example: StartNumber 1 and the third item (Index 2) give number 3.
					int number = _index + _list.StartNumber;
					DrawBullet (graphics, _list.Bullets, posX, posY, number);
				}
				block.Draw (graphics);
			}
			DrawBorders (graphics, viewX, viewY, _width, _height, _borders);
			graphics.RestoreClip ();

			graphics.State = savedState;
		}

		public override void Measure (Graphics graphics)
		{
			float contentPosX = 0F;
			// Starts below half the top border width plus the top padding, because a border is
			// counted as half inside the box.
			float contentPosY = _borders.Top.Width / 2F + _paddings.Top;
			for (int idx = 0, size = _content.Size; idx < size; ++idx)
			{
				Block block = _content[idx];
				// Every block gets the same x. Example: indent 20, left border 2, padding 4 and
				// spacing 0 give 20 + 1 + 4 + 0 = 25.
				contentPosX = _list.Bullets.Indent + _borders.Left.Width / 2F + _paddings.Left + block.Spacings.Left;
				contentPosY += block.Spacings.Top;
				block.Left = contentPosX;
				block.Top = contentPosY;
				if (!block.WidthIsFixed)
				{
					// Example: item width 200, indent 20, borders 2 and 2, paddings 4 and 4,
					// spacings 0 give 200 - 20 - 1 - 1 - 4 - 4 = 170; a block at 50% becomes 85
					// wide.
					float maxWidth = _width - _list.Bullets.Indent - _borders.Left.Width / 2F - _borders.Right.Width / 2F - _paddings.Left - _paddings.Right - block.Spacings.Left - block.Spacings.Right;
					block.Width = maxWidth * block.WidthPercentage / 100F;
				}
				block.Measure (graphics);
				contentPosY += block.Height + block.Spacings.Bottom;
			}
			contentPosY += _borders.Bottom.Width / 2F + _paddings.Bottom;
			// With a fixed height the set height is kept, even if the content runs taller.
			if (!_heightIsFixed)
			{
				_height = contentPosY;
			}
		}

		/// <summary>
		/// Uses the bullet style, or the default text style when it is null. It prefers its local
		/// font and starts underline or strikeout when the font style asks for them. It moves the
		/// point by the bullet offsets, then draws a single symbol character or a formatted number.
		/// </summary>
		private static void DrawBullet (Graphics graphics, Bullets bullets, float x, float y, int number)
		{
			Style bulletStyle = bullets.Style;
			if (bulletStyle == null)
			{
				bulletStyle = Xceed.Pdf.Layout.Text.Text.DefaultStyle;
			}

			LocalFont localFont = bulletStyle.LocalFont;
			Xceed.Drawing.Font font = bulletStyle.Font;
			Xceed.Drawing.FontStyle fontStyle = Xceed.Drawing.FontStyle.Regular;

			if (localFont != null)
			{
				graphics.LocalFont = localFont;
				fontStyle = localFont.Style;
			}
			else
			{
				graphics.Font = font;
				fontStyle = font.Style;
			}
			if ((fontStyle & Xceed.Drawing.FontStyle.Underline) == Xceed.Drawing.FontStyle.Underline)
			{
				graphics.StartUnderline (false);
			}
			if ((fontStyle & Xceed.Drawing.FontStyle.Strikeout) == Xceed.Drawing.FontStyle.Strikeout)
			{
				graphics.StartStrikeout ();
			}
			graphics.Brush = bulletStyle.Brush;

			x += bullets.OffsetX;
			y += bullets.OffsetY;

			char[] symbol = new char[1];
			bool drawSymbol = false;
			switch (bullets.Type)
			{
				case BulletType.BlackCircle:
					symbol[0] = '\u25cf';
					drawSymbol = true;
					break;
				case BulletType.WhiteCircle:
					symbol[0] = '\u25cb';
					drawSymbol = true;
					break;
				case BulletType.BlackSquare:
					symbol[0] = '\u25a0';
					drawSymbol = true;
					break;
				case BulletType.WhiteSquare:
					symbol[0] = '\u25a1';
					drawSymbol = true;
					break;
				case BulletType.Asterisk:
					symbol[0] = '\u002a';
					drawSymbol = true;
					break;
				case BulletType.Custom:
					// The int Glyph is cast to char, so only its low 16 bits are used.
					symbol[0] = (char)bullets.Glyph;
					drawSymbol = true;
					break;
			}
			if (drawSymbol)
			{
				graphics.DrawSolidString (x, y, symbol);
			}
			else
			{
				// Number types end with "." for Decimal (3 becomes "3.") or ")" for the letter and
				// roman forms; the big forms upper-case the converted text. A type matched by
				// neither switch draws an empty string.
				string str = "";
				switch (bullets.Type)
				{
					case BulletType.Decimal:
						str = number.ToString () + ".";
						break;
					case BulletType.SmallLetters:
						str = Converter.ToLetterNumber (number) + ")";
						break;
					case BulletType.BigLetters:
						str = Converter.ToLetterNumber (number).ToUpper () + ")";
						break;
					case BulletType.SmallRoman:
						str = Converter.ToRomanNumber (number) + ")";
						break;
					case BulletType.BigRoman:
						str = Converter.ToRomanNumber (number).ToUpper () + ")";
						break;
				}
				graphics.DrawSolidString (x, y, str);
			}
			graphics.EndUnderline (false);
			graphics.EndStrikeout ();
		}
	}
}
