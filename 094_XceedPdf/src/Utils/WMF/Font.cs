/*
 * Parses a logical-font record into height, angle, style flags, charset and a name of up to 32
 * bytes. InternalFont turns that into an Xceed.Drawing.Font scaled to the output, with optional
 * name mapping and fallbacks for a blank name or a non-positive size.
 */
using System;
using Xceed.Drawing;
using Xceed.Pdf.Utils.Text;

namespace Xceed.Pdf.Utils.WMF
{
  internal class Font : Object
  {
    StringBuffer _name;
    int _height;
    FontStyle _style;
    byte _charset;
    float _angle;

    internal Font()
    {
      _type = ObjectType.Font;
      _name = new Xceed.Pdf.Utils.Text.StringBuffer( 35 );
      _height = 0;
      _style = FontStyle.Regular;
      _charset = 0;
      _angle = 0f;
    }

    internal string Name
    {
      get
      {
        return _name.ToString();
      }

      set
      {
        _name.Clear();

        _name.Add( value );
      }
    }

    internal int Height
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

    internal byte Charset
    {
      get
      {
        return _charset;
      }
      set
      {
        _charset = value;
      }
    }

    internal float Angle
    {
      get
      {
        return _angle;
      }
      set
      {
        _angle = value;
      }
    }

    internal override void Load( InputStream stream )
    {
      // The sign of the stored height is dropped, so 240 and -240 give the same font height.
      _height = Math.Abs( stream.ReadShort() );

      stream.Position += 2; // width

      // The angle is stored in tenths of a degree, so 900 becomes 90.
      _angle = stream.ReadShort() / 10f;

      stream.Position += 2; // orientation

      _style = FontStyle.Regular;

      if( stream.ReadShort() >= 600 )
        _style |= FontStyle.Bold;

      if( stream.ReadByte() > 0 )
        _style |= FontStyle.Italic;

      if( stream.ReadByte() > 0 )
        _style |= FontStyle.Underline;

      if( stream.ReadByte() > 0 )
        _style |= FontStyle.Strikeout;

      _charset = stream.ReadByte();

      stream.Position += 4; // outprecision + clipprecision + quality + pitch and family

      _name.Clear();

      // up to 32 characters must be read

      bool stop = false;

      // Reading stops at the first zero byte and leaves the stream just after it. Each byte is
      // cast straight to char, so only single-byte names map one to one.
      for( int i = 0; !stop && i < 32; i++ )
      {
        byte c = stream.ReadByte();

        if( c != 0 )
          _name.Add( (char)c );
        else
          stop = true;
      }
    }

    internal Xceed.Drawing.Font InternalFont( State state )
    {
      string name = _name.ToString();

      if( state.Metafile.FontMapper != null )
        name = state.Metafile.FontMapper.Map( name );

      if( name.Trim().Equals( "" ) )
        name = "Arial";

      // Example: height 240, ScaleX 100, ExtentX 2000 gives 12. A height of 0 also ends up as 12
      // through the fallback.
      float height = Math.Abs( _height * state.ScaleX / state.ExtentX );

      if( height <= 0f )
        height = 12f;

      return new Xceed.Drawing.Font( name, height, _style );
    }
  }
}
