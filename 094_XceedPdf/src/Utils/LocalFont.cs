/*
 * Records where a font file lives and the font's name, style and size. Fonts are matched by name
 * and style only.
 */
using System.IO;
using Xceed.Pdf.Utils.Misc.Assert;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils
{
	internal class LocalFont
	{
		// Constructors
		internal LocalFont(): this( null, null, null, 0, 0 )
		{
		}

		internal LocalFont( string filePath, string fileName, string name ): this( filePath, fileName, name, 0, 0 )
		{
		}

		internal LocalFont( string filePath, string fileName, string name, FontStyle style ): this( filePath, fileName, name, style, 0 )
		{
		}

		internal LocalFont( string name, float size ): this( null, null, name, 0, size )
		{
		}

		internal LocalFont( string name, FontStyle style, float size ): this( null, null, name, style, size )
		{
		}

		/// <summary>
		/// The other constructors route here, passing null for missing strings and zero for missing
		/// style and size.
		/// </summary>
		internal LocalFont( string filePath, string fileName, string name, FontStyle style, float size )
		{
			_filePath = filePath;
			_fileName = fileName;
			_name = name;
			_style = style;
			_size = size;
		}

		// Properties
		internal string FilePath
		{
			get
			{
				return _filePath;
			}
			set
			{
				_filePath= value;
			}
		}

		internal string FileName
		{
			get
			{
				return _fileName;
			}
			set
			{
				_fileName= value;
			}
		}

		internal string FullName
		{
			get
			{
				// Both parts are needed to build a path, for example "fonts" and "a.ttf" give
				// fonts/a.ttf on Unix; if either is null the result is just "." plus the
				// separator, the current directory.
				if ( ( _filePath != null ) && ( _fileName != null ) )
					return( _filePath + Path.DirectorySeparatorChar + _fileName );
				else
					return "." + Path.DirectorySeparatorChar;
			}
		}

		internal string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name= value;
			}
		}

		internal FontStyle Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style= value;
			}
		}

		internal float Size
		{
			get
			{
				return _size;
			}
			set
			{
				_size= value;
			}
		}

		// Methods
		internal bool Equals( string name, FontStyle style )
		{			
			// Name comparison is ordinal and case-sensitive, size and file location are ignored,
			// and a font with no name never matches.
			if ( ( _name != null ) && ( _name.Equals( name ) ) &&
				 ( _style == style ) )
				return true;

			return false;
		}

		// Member data
		private string _filePath;
		private string _fileName;
		private string _name;
		private FontStyle _style;
		private float _size;
	};
}
