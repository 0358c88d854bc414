/*
 * Describes a font by an optional file location, a family name, a style and a size. The shorter
 * constructors chain to the full one, passing null for missing strings and 0 for missing style and
 * size. A style of 0 is FontStyle.Regular. Equals matches on name and style only, ignoring size
 * and file.
 */
using System;
using System.Drawing;
using System.IO;

namespace Xceed.Pdf.Utils
{
  public class LocalFont
  {
    private String _filePath;
    private String _fileName;
    private String _name;
    private FontStyle _style;
    private float _size;

    public LocalFont() : this( null, null, null, 0, 0 )
    {}

    public LocalFont( String filePath, String fileName, String name ) : this( filePath, fileName, name, 0, 0 )
    {}

    public LocalFont( String filePath, String fileName, String name, FontStyle style ) : this( filePath, fileName, name, style, 0 )
    {}

    public LocalFont( String name, float size ) : this( null, null, name, 0, size )
    {}

    public LocalFont( String name, FontStyle style, float size ) : this( null, null, name, style, size )
    {}

    public LocalFont( String filePath, String fileName, String name, FontStyle style, float size ) 
    {
      _filePath = filePath;
      _fileName = fileName;
      _name = name;
      _style = style;
      _size = size;
    }

    public String FilePath
    {
      get
      {
        return( _filePath );
      }
      set
      {
        _filePath = value;
      }
    }

	public String FileName
    {
      get
      {
        return( _fileName );
      }
      set
      {
        _fileName = value;
      }
    }

    public String FullName
    {
      get
      {
        // Joins the directory and the file name with the platform separator. If either is null,
        // only "." plus the separator is returned.
        if( ( _filePath != null ) && ( _fileName != null ) )
          return( _filePath + Path.DirectorySeparatorChar + _fileName );
        else
          return( "." + Path.DirectorySeparatorChar );
      }
    }

    public String Name
    {
      get
      {
        return( _name );
      }
      set
      {
        _name = value;
      }
    }

    public FontStyle Style
    {
      get
      {
        return( _style );
      }
      set
      {
        _style = value;
      }
    }

    public float Size
    {
      get
      {
        return( _size );
      }
      set
      {
        _size = value;
      }
    }

		public bool Equals( String name, FontStyle style )
    {
		  // The name comparison is case-sensitive, and the style flags must match exactly, so Bold
		  // does not match Bold plus Italic.
		  if( ( _name != null ) && ( _name.Equals( name ) ) && ( _style == style ) )
			  return true;

      return false;
    }
  }
}
