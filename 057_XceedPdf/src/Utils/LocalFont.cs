/*
 * Describes a font by an optional file location, a family name, a style and a size. Every
 * constructor chains to the five-argument one, defaulting the style to Regular, the size to 0 and
 * missing parts to null. Equals looks a font up by name and style only.
 */
using System;

namespace Xceed.Pdf.Utils
{

  // ############################################################################
  // ############################################################################

  internal class LocalFont
  {
    private string _filePath = null;
    private string _fileName = null;
    private string _name = null;
    private System.Drawing.FontStyle _style = System.Drawing.FontStyle.Regular;
    /// <summary>
    /// The size stays 0 when a constructor supplies none.
    /// </summary>
    private float _size = 0;

    internal LocalFont( ) : this( null, null, null, System.Drawing.FontStyle.Regular, 0 )
    {
    }

    internal LocalFont( string filePath, string fileName, string name ) : this( filePath, fileName, name, System.Drawing.FontStyle.Regular, 0 )
    {
    }

    internal LocalFont( string filePath, string fileName, string name, System.Drawing.FontStyle style ) : this( filePath, fileName, name, style, 0 )
    {
    }

    internal LocalFont( string name, float size ) : this( null, null, name, System.Drawing.FontStyle.Regular, size )
    {
    }

    internal LocalFont( string name, System.Drawing.FontStyle style, float size ) : this( null, null, name, style, size )
    {
    }

    internal LocalFont( string filePath, string fileName, string name, System.Drawing.FontStyle style, float size ) : base( )
    {
      _filePath = filePath;
      _fileName = fileName;
      _name = name;
      _style = style;
      _size = size;
    }

    internal string FilePath
    {
      get
      {
        return _filePath;
      }
      set
      {
        _filePath = value;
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
        _fileName = value;
      }
    }

    /// <summary>
    /// Joins path and file name with the platform separator, so path fonts and file f.ttf give
    /// fonts/f.ttf where the separator is /. If either part is null, it returns "." followed by the
    /// separator.
    /// </summary>
    internal string FullName
    {
      get
      {
        if( ( _filePath != null ) && ( _fileName != null ) )
        {
          return _filePath + System.IO.Path.DirectorySeparatorChar.ToString( ) + _fileName;
        }

        return "." + System.IO.Path.DirectorySeparatorChar.ToString( );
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
        _name = value;
      }
    }

    internal System.Drawing.FontStyle Style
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

    /// <summary>
    /// Needs a non-null stored name. The comparison is ordinal and case-sensitive, and file and
    /// size are ignored, so Sans with Bold matches any Bold entry named Sans at any size, but not
    /// one named sans.
    /// </summary>
    internal bool Equals( string name, System.Drawing.FontStyle style )
    {
      if( ( _name != null ) && ( _name.Equals( name ) ) && ( _style == style ) )
      {
        return true;
      }

      return false;
    }
  }

  // ############################################################################
  // ############################################################################

}
