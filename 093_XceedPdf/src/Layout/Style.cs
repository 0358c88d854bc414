/*
 * Bundles how a run of text is drawn: font, fill brush, outline pen, character, word and tab
 * spacing, tab stops, highlight and shading colors, border, and the double underline and
 * strike-through flags. Flow substitutes Text.DefaultStyle when it is given no style. Area hands
 * each brick's or separator's Style to its drawing helper. Clone builds a new Style and copies
 * every property across.
 */
using System.Collections.Generic;
using Xceed.Drawing;
using Xceed.Pdf.Utils;


namespace Xceed.Pdf.Layout
{
	using Font = Xceed.Drawing.Font;

	public class Style
	{
		private Font _font;
		private LocalFont _localFont;
		private FontVariant _fontVariant;
		private Brush _brush;
		private Pen _pen;
		private float _charSpacing;
		private float _wordSpacing;
		private float _tabSpacing;
		private Color _highlight;
		private Color _shading;
		private Border _border;
		private bool _isDoubleUnderline;
		private bool _isDoubleStrikeThrough;


		public Style()
			:
			this(null, null, null)
		{
		}


		/// <summary>
		/// Only font, brush and pen come from the arguments. Border stays null, and Position,
		/// PositionAfterTab, Hidden and both double-line flags keep their defaults. Each style
		/// starts with its own empty tab-stop list.
		/// </summary>
		public Style(Font font, Brush brush, Pen pen)
		{
			_font = font;
			_localFont = null;
			_fontVariant = FontVariant.Normal;
			_brush = brush;
			_pen = pen;
			_charSpacing = 0.0F;
			_wordSpacing = 0.0F;
			_tabSpacing = 0.0F;
			_highlight = Xceed.Drawing.Color.Transparent;
			_shading = Xceed.Drawing.Color.Transparent;

			TabPositions = new List<TabPosition>();
		}


		public Font Font
		{
			get
			{
				return _font;
			}

			set
			{
				_font = value;
			}
		}

		/// <summary>
		/// Neither constructor sets this, but Clone carries it across.
		/// </summary>
		internal LocalFont LocalFont
		{
			get
			{
				return _localFont;
			}

			set
			{
				_localFont = value;
			}
		}

		public FontVariant FontVariant
		{
			get
			{
				return _fontVariant;
			}

			set
			{
				_fontVariant = value;
			}
		}

		public float Position
		{
			get;
			set;
		}

		public bool Hidden
		{
			get;
			set;
		}

		public Brush Brush
		{
			get
			{
				return _brush;
			}

			set
			{
				_brush = value;
			}
		}

		public Pen Pen
		{
			get
			{
				return _pen;
			}

			set
			{
				_pen = value;
			}
		}

		public float CharSpacing
		{
			get
			{
				return _charSpacing;
			}

			set
			{
				_charSpacing = value;
			}
		}

		internal float WordSpacing
		{
			get
			{
				return _wordSpacing;
			}

			set
			{
				_wordSpacing = value;
			}
		}

		public float TabSpacing
		{
			get
			{
				return _tabSpacing;
			}

			set
			{
				_tabSpacing = value;
			}
		}

		public float PositionAfterTab
		{
			get;
			set;
		}

		public List<TabPosition> TabPositions
		{
			get;
			set;
		}

		public Color Highlight
		{
			get
			{
				return _highlight;
			}

			set
			{
				_highlight = value;
			}
		}

		public Color Shading
		{
			get
			{
				return _shading;
			}

			set
			{
				_shading = value;
			}
		}

		public Border Border
		{
			get
			{
				return _border;
			}

			set
			{
				_border = value;
			}
		}

		public bool IsDoubleUnderline
		{
			get
			{
				return _isDoubleUnderline;
			}

			set
			{
				_isDoubleUnderline = value;
			}
		}

		public bool IsDoubleStrikeThrough
		{
			get
			{
				return _isDoubleStrikeThrough;
			}

			set
			{
				_isDoubleStrikeThrough = value;
			}
		}


		public Style Clone()
		{
			// The copy is shallow: the clone receives the same TabPositions list instance, so
			// adding a tab stop through one style changes the other as well. The remaining members
			// are assigned as they stand.
			Style clone = new Style()
			{
				Font = this.Font,
				LocalFont = this.LocalFont,
				FontVariant = this.FontVariant,
				Position = this.Position,
				Hidden = this.Hidden,
				Brush = this.Brush,
				Pen = this.Pen,
				CharSpacing = this.CharSpacing,
				WordSpacing = this.WordSpacing,
				TabSpacing = this.TabSpacing,
				PositionAfterTab = this.PositionAfterTab,
				TabPositions = this.TabPositions,
				Highlight = this.Highlight,
				Shading = this.Shading,
				Border = this.Border,
				IsDoubleUnderline = this.IsDoubleUnderline,
				IsDoubleStrikeThrough = this.IsDoubleStrikeThrough
			};

			return clone;
		}
	}
}
