/*
 * Turns a small HTML-like markup string into styled character atoms on an IText target. Read walks
 * the markup elements in order and keeps the current font name, size, color and
 * bold/italic/underline flags in locals. It rebuilds the current Style whenever a tag changes
 * them, and font tags save and restore name, size and color on a stack. Fonts, brushes and styles
 * are cached per reader, so identical settings reuse the same objects.
 */
using System;
using System.Collections;
using System.IO;

using Xceed.Drawing;

using Xceed.Pdf.Utils.Collections;
using Xceed.Pdf.Utils.Markup;
using Xceed.Pdf.Utils.Resources;

namespace Xceed.Pdf.Layout.Text
{
	using Font = Xceed.Drawing.Font;

	internal class HTMLReader
	{
		internal HTMLReader()
		{
			_style = null;
			_styles = new Xceed.Pdf.Utils.Collections.Array();
			_brushLinks = new BrushLinkCollection();
			_fontLinks = new FontLinkCollection();
			_fontStates = new Xceed.Pdf.Utils.Collections.Stack();
			_fontState = null;
		}

		/// <summary>
		/// Maps each recognized tag name, matched in lowercase, to the integer code that the
		/// switches in Read dispatch on. Any other tag is skipped.
		/// </summary>
		static HTMLReader()
		{
			_symbols = new Hashtable();
			_symbols.Add("b", 7);
			_symbols.Add("i", 44);
			_symbols.Add("u", 89);
			_symbols.Add("font", 31);
			_symbols.Add("a", 1);
			_symbols.Add("br", 14);
			_symbols.Add("p", 64);
		}

		/// <summary>
		/// Every call starts from Arial 12, black, regular and no hyperlink, whatever earlier calls
		/// left set.
		/// </summary>
		internal void Read(IText text, string content)
		{
			string fontName = "Arial";
			float fontSize = 12;
			Color fontColor = Color.Black;
			FontStyle fontStyle = FontStyle.Regular;
			_style = GetStyle(GetFont(fontName, fontSize, fontStyle), GetBrush(fontColor), null);
			Hyperlink hyperlink = null;
			StringReader reader = new StringReader(content);
			Xceed.Pdf.Utils.Markup.Reader markupReader = new Xceed.Pdf.Utils.Markup.Reader(reader);

			// True at the start and right after br, p or a space, so whitespace in those places is
			// dropped.
			bool white = true;
			while (true)
			{
				Xceed.Pdf.Utils.Markup.Element element = markupReader.Next();
				if (element == null)
				{
					reader.Close();
					break;
				}

				switch (element.Type)
				{
				case Xceed.Pdf.Utils.Markup.ElementType.StartTag:
					{
						Xceed.Pdf.Utils.Markup.StartTag startTag = (Xceed.Pdf.Utils.Markup.StartTag)element;
						string tagName = startTag.Name.ToLower();
						// Unknown tags are ignored, and their content is still added as text.
						if (_symbols.Contains(tagName) == false)
						{
							continue;
						}

						int tagValue = (int)_symbols[tagName];
						switch (tagValue)
						{
						// The bold, italic and underline states are flags, not counts: in
						// "<b><b>x</b>y", y is regular.
						case 7:
							// b
							fontStyle |= FontStyle.Bold;
							_style = GetStyle(GetFont(fontName, fontSize, fontStyle), _style.Brush, null);
							break;
						case 44:
							// i
							fontStyle |= FontStyle.Italic;
							_style = GetStyle(GetFont(fontName, fontSize, fontStyle), _style.Brush, null);
							break;
						case 89:
							// u
							fontStyle |= FontStyle.Underline;
							_style = GetStyle(GetFont(fontName, fontSize, fontStyle), _style.Brush, null);
							break;
						case 31:
							// font
							{
								// Only name, size and color are saved. Bold, italic and underline
								// flags pass through </font> unchanged.
								_fontState = new FontState(fontName, fontSize, fontColor);
								_fontStates.Push(_fontState);

								fontName = Xceed.Pdf.Utils.Markup.Utils.GetAttribute(startTag, "name", fontName);
								if (fontName.Equals("Symbol"))
								{
									fontName = "Arial";
								}
								if (fontName.Equals("System"))
								{
									fontName = "Arial";
								}
								// A size of zero or less falls back to 12.
								fontSize = Xceed.Pdf.Utils.Markup.Utils.GetAttribute(startTag, "size", fontSize);
								if (fontSize <= 0)
								{
									fontSize = 12;
								}
								fontColor = Xceed.Pdf.Utils.Markup.Utils.GetAttribute(startTag, "color", fontColor);
								_style = GetStyle(GetFont(fontName, fontSize, fontStyle), GetBrush(fontColor), null);
							}
							break;
						// Content up to </a> carries this hyperlink. A missing href leaves HRef
						// null.
						case 1:
							// a
							hyperlink = new Hyperlink();
							hyperlink.HRef = Xceed.Pdf.Utils.Markup.Utils.GetAttribute(startTag, "href", (string)null);
							break;
						case 14:
							// br
							text.AddContent("\r", _style, hyperlink);
							white = true;
							break;
						// Two '\r' atoms, which leave a blank line between paragraphs.
						case 64:
							// p
							text.AddContent("\r\r", _style, hyperlink);
							white = true;
							break;
						}
					}
					break;
				case Xceed.Pdf.Utils.Markup.ElementType.EndTag:
					{
						string tagName = ((Xceed.Pdf.Utils.Markup.EndTag)element).Name.ToLower();
						if (_symbols.Contains(tagName) == false)
						{
							continue;
						}

						int tagValue = (int)_symbols[tagName];
						switch (tagValue)
						{
						case 7:
							// b
							fontStyle &= ~FontStyle.Bold;
							_style = GetStyle(GetFont(fontName, fontSize, fontStyle), _style.Brush, null);
							break;
						case 44:
							// i
							fontStyle &= ~FontStyle.Italic;
							_style = GetStyle(GetFont(fontName, fontSize, fontStyle), _style.Brush, null);
							break;
						case 89:
							// u
							fontStyle &= ~FontStyle.Underline;
							_style = GetStyle(GetFont(fontName, fontSize, fontStyle), _style.Brush, null);
							break;
						case 31:
							// font
							if (_fontStates.Size > 0)
							{
								_fontState = (FontState)_fontStates.Pop();
								fontName = _fontState.Name;
								fontSize = _fontState.Size;
								fontColor = _fontState.Color;
								_style = GetStyle(GetFont(fontName, fontSize, fontStyle), GetBrush(fontColor), null);
							}
							break;
						case 1:
							// a
							hyperlink = null;
							break;
						}
					}
					break;
				case Xceed.Pdf.Utils.Markup.ElementType.Content:
					{
						string data = ((Xceed.Pdf.Utils.Markup.Content)element).Text;
						if (data == null)
						{
							continue;
						}

						// Empty content adds nothing and keeps the whitespace state.
						if (data.Length > 0)
						{
							text.AddContent(data, _style, hyperlink);
							white = false;
						}
					}
					break;
				case Xceed.Pdf.Utils.Markup.ElementType.Comment:
					break;
				case Xceed.Pdf.Utils.Markup.ElementType.Declaration:
					break;
				case Xceed.Pdf.Utils.Markup.ElementType.Instruction:
					break;
				case Xceed.Pdf.Utils.Markup.ElementType.WhiteSpace:
					// A run of whitespace after text becomes one space, so "a  \n  b" yields "a
					// b".
					if (white)
					{
						continue;
					}
					text.AddContent(' ', _style, hyperlink);
					white = true;
					break;
				}
			}
		}

		/// <summary>
		/// Matches by reference, which works because GetFont and GetBrush return cached instances.
		/// Pen is null in every call here.
		/// </summary>
		private Style GetStyle(Font font, Xceed.Drawing.Brush brush, Xceed.Drawing.Pen pen)
		{
			Style style = null;

			int i, n;
			n = _styles.Size;
			for (i = 0; i < n; i++)
			{
				style = (Style)_styles[i];
				if ((style.Font == font) && (style.Brush == brush) && (style.Pen == pen))
				{
					return style;
				}
			}

			style = new Style(font, brush, pen);
			_styles.Add(style);
			return style;
		}

		/// <summary>
		/// Returns one brush per color, creating it the first time that color is seen.
		/// </summary>
		private Xceed.Drawing.Brush GetBrush(Color color)
		{
			int i, n;
			n = _brushLinks.Size;
			for (i = 0; i < n; i++)
			{
				BrushLink link = _brushLinks[i];
				if (link.Equals(color) == true)
				{
					return link.Brush;
				}
			}

			Xceed.Drawing.SolidBrush brush = new Xceed.Drawing.SolidBrush(color);
			_brushLinks.Add(new BrushLink(color, brush));
			return brush;
		}

		/// <summary>
		/// Symbol and System are replaced by Arial before the lookup. The cache key is the name,
		/// size and style.
		/// </summary>
		private Font GetFont(string fontName, float fontSize, FontStyle fontStyle)
		{
			if (fontName.Equals("Symbol"))
			{
				fontName = "Arial";
			}
			if (fontName.Equals("System"))
			{
				fontName = "Arial";
			}

			int i, n;
			n = _fontLinks.Size;
			for (i = 0; i < n; i++)
			{
				FontLink link = _fontLinks[i];
				if (link.Equals(fontName, fontSize, fontStyle))
				{
					return link.Font;
				}
			}

			Font font = new Font(fontName, fontSize, fontStyle);
			_fontLinks.Add(new FontLink(fontName, fontSize, fontStyle, font));
			return font;
		}

		private static Hashtable _symbols;
		private Style _style;
		private Xceed.Pdf.Utils.Collections.Array _styles;

		private BrushLinkCollection _brushLinks;
		private FontLinkCollection _fontLinks;
		private Xceed.Pdf.Utils.Collections.Stack _fontStates;
		private FontState _fontState;
	}
}
