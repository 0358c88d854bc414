using System;
using Xceed.Drawing;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	// The Font class (named resource).
	internal class Font : Object
	{
		// Default constructor. Creates new default font.
		internal Font()
			: this(0)
		{
		}

		internal Font(int index)
		{
			_type = FontType.TrueType;
			_internalFont = null;
			_localFont = null;
			_name = null;
			_internalName = null;
			_localName = null;
			_size = 0f;
			_ascent = 0f;
			_descent = 0f;
			_height = 0f;
			_style = FontStyle.Regular;
			_internalStyle = FontStyle.Regular;
			_localStyle = FontStyle.Regular;
			_index = index;
			_embeded = false;
			// Each font owns its reference list, and ReferenceIndex -1 means no reference is
			// selected.
			_references = new FontReferenceCollection();
			_referenceIndex = -1;
			_symbolic = false;
			_corrupted = false;
		}

		internal virtual void Init()
		{
		}

		// Font type.
		internal FontType Type
		{
			get
			{
				return _type;
			}
		}

		// Internal font object - buffered directly, not referred via index.
		internal Xceed.Drawing.Font InternalFont
		{
			get
			{
				return _internalFont;
			}
			set
			{
				_internalFont = value;
			}
		}

		// Local font object - buffered directly, not referred via index.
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

		// Font name. Name of appropriate local font equals PS name of TT file.
		internal string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}

		// Internal font name.
		internal string InternalName
		{
			get
			{
				return _internalName;
			}
			set
			{
				_internalName = value;
			}
		}

		// Local font name.
		internal string LocalName
		{
			get
			{
				return _localName;
			}
			set
			{
				_localName = value;
			}
		}

		// Font size.
		internal float Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size = value;
			}
		}

		// Font ascent.
		internal float Ascent
		{
			get
			{
				return _ascent;
			}
			set
			{
				_ascent = value;
			}
		}

		// Font descent.
		internal float Descent
		{
			get
			{
				return _descent;
			}
			set
			{
				_descent = value;
			}
		}

		// Font height.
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

		// The Font style..
		internal FontStyle Style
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

		// Internal font style.
		internal FontStyle InternalStyle
		{
			get
			{
				return _internalStyle;
			}
			set
			{
				_internalStyle = value;
			}
		}

		// Local font style.
		internal FontStyle LocalStyle
		{
			get
			{
				return _localStyle;
			}
			set
			{
				_localStyle = value;
			}
		}

		// Index in font collection.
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

		// Reference collection.
		internal FontReferenceCollection References
		{
			get
			{
				return _references;
			}
		}

		// Reference index in the reference colecction.
		internal int ReferenceIndex
		{
			get
			{
				return _referenceIndex;
			}
			set
			{
				_referenceIndex = value;
			}
		}

		// Embeded font data.
		internal bool Embeded
		{
			get
			{
				return _embeded;
			}
			set
			{
				_embeded = value;
			}
		}

		internal virtual void Embed()
		{
		}

		// Font symbolic flag.
		internal bool Symbolic
		{
			get
			{
				return _symbolic;
			}
		}

		// Font corrupted flag. Internal font is strange - it can't be embeded.
		// This flag disables whole embeding process.
		internal bool Corrupted
		{
			get
			{
				return _corrupted;
			}
		}

		internal virtual int GlyphWidth(char ch)
		{
			return 0;
		}

		internal virtual int GlyphId(char ch)
		{
			return 0;
		}

		internal virtual int CharCode(char ch)
		{
			return 0;
		}

		// External.
		internal string ResourceName()
		{
			return ResourceName(_referenceIndex);
		}

		// Internal
		internal string ResourceName(int index)
		{
			// Index 0 and negative values give the plain "F" + Index. Only a positive index
			// appends that reference's suffix, such as font 2 with reference 1 giving "F2" plus
			// its name.
			if (index > 0)
			{
				return "F" + _index.ToString() + _references[index].ResourceName();
			}
			return "F" + _index.ToString();
		}

		// Members.
		protected FontType _type;

		protected Xceed.Drawing.Font _internalFont;

		protected LocalFont _localFont;

		protected string _name;

		protected string _internalName;

		protected string _localName;

		protected float _size;

		protected float _ascent;

		protected float _descent;

		protected float _height;

		protected FontStyle _style;

		protected FontStyle _internalStyle;

		protected FontStyle _localStyle;

		protected int _index;

		protected bool _embeded;

		protected FontReferenceCollection _references;

		protected int _referenceIndex;

		protected bool _symbolic;

		protected bool _corrupted;
	}
}
