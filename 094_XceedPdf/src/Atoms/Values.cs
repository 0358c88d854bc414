using System;

using Xceed.Pdf.Utils;
using Xceed.Pdf.Utils.Encryption;

namespace Xceed.Pdf.Atoms
{
  /// <summary>
  /// Line feed written between dictionary and array entries.
  /// </summary>
  internal static class StreamHelper
  {
    internal const char LF = '\n';
  }

  /// <summary>
  /// Name object written as a slash and the name; characters outside the regular set are written
  /// as #xx.
  /// </summary>
  internal class Name : Atom
  {
    internal Name() : this( "" )
    {
    }

    internal Name( string value ) : base()
    {
      _value = value;
    }

    internal string Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      stream.Write( "/" );

      // A null name writes a bare "/", which is the empty name.
      if( _value == null )
        return;

      for( int i = 0; i < _value.Length; i++ )
      {
        char ch = _value[ i ];

        // Escaped: space and controls, anything past '~', '#' itself so that it stays unambiguous,
        // and the delimiter characters.
        if( ch <= ' ' || ch > '~' || ch == '#' || "()<>[]{}/%".IndexOf( ch ) >= 0 )
        {
          stream.Write( "#" );
          // Only the low byte is written: a space gives "#20" and U+00E9 gives "#E9".
          stream.Write( ( ch & 0xFF ).ToString( "X2" ) );
        }
        else
          stream.Write( ch );
      }
    }

    private string _value;
  }

  internal class Integer : Atom
  {
    internal Integer() : this( 0 )
    {
    }

    internal Integer( int value ) : base()
    {
      _value = value;
    }

    internal int Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      stream.Write( _value );
    }

    private int _value;
  }

  internal class Real : Atom
  {
    internal Real() : this( 0.0f )
    {
    }

    internal Real( float value ) : base()
    {
      _value = value;
    }

    internal float Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      stream.Write( _value );
    }

    private float _value;
  }

  /// <summary>
  /// Flag set written as an unsigned number.
  /// </summary>
  internal class Flags : Atom
  {
    internal Flags() : this( 0uL )
    {
    }

    internal Flags( ulong value ) : base()
    {
      _value = value;
    }

    internal ulong Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      stream.Write( _value );
    }

    private ulong _value;
  }

  /// <summary>
  /// Indirect reference to an object: id, generation and R.
  /// </summary>
  internal class Reference : Atom
  {
    internal Reference() : this( null )
    {
    }

    internal Reference( Xceed.Pdf.Object value ) : base()
    {
      _value = value;
    }

    internal Xceed.Pdf.Object Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      if( _value == null )
      {
        // A reference with no object is written as the null object.
        stream.Write( "null" );
        return;
      }
      // For example, object 12 of generation 0 is written "12 0 R".
      stream.Write( _value.Id );
      stream.Write( " " );
      stream.Write( _value.GenerationId );
      stream.Write( " R" );
    }

    private Xceed.Pdf.Object _value;
  }

  /// <summary>
  /// Text string. Written as an escaped literal, or as UTF-16 with a byte order mark when it holds
  /// characters above 255; with an encryptor on the stream, as a hex string of the encrypted bytes.
  /// </summary>
  internal class String : Atom
  {
    internal String() : this( null )
    {
    }

    internal String( string value ) : base()
    {
      _value = value;
    }

    internal string Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      string text = ( _value != null ) ? _value : "";
      bool unicode = false;

      for( int i = 0; i < text.Length; i++ )
      {
        // One character above 255 switches the whole string to UTF-16.
        if( text[ i ] > 255 )
          unicode = true;
      }

      OutputStream raw = new OutputStream();

      if( unicode )
      {
        // The FE FF byte order mark is written before Unicode is set, as two single bytes.
        raw.Write( ( byte )0xFE );
        raw.Write( ( byte )0xFF );
        raw.Unicode = true;
      }
      raw.Write( text );

      Encryptor encryptor = stream.Encryptor;

      if( encryptor != null )
      {
        // The whole byte image, including any byte order mark, is encrypted.
        byte[] encrypted = encryptor.RC4Encryptor.Encrypt( raw.Buffer, raw.Size, encryptor.Key, Encryptor.KeyLength );

        stream.Write( "<" );
        // Encrypted bytes can take any value, so they are written as hex instead of as an escaped
        // literal.
        stream.Format = StreamFormat.Hex;
        stream.Write( encrypted );
        // The format is restored so that the writes that follow are not hex-encoded.
        stream.Format = StreamFormat.Default;
        stream.Write( ">" );
      }
      else
      {
        stream.Write( "(" );
        // Escaped so that the bytes cannot end the literal early.
        stream.Format = StreamFormat.Escape;
        stream.Write( raw.Buffer, raw.Size );
        stream.Format = StreamFormat.Default;
        stream.Write( ")" );
      }
    }

    private string _value;
  }

  /// <summary>
  /// Binary string written as hex, never encrypted (the keys of the encryption dictionary).
  /// </summary>
  internal class Literal : Atom
  {
    internal Literal() : this( null )
    {
    }

    internal Literal( byte[] value ) : base()
    {
      _value = value;
    }

    internal byte[] Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      stream.Write( "<" );
      // A null value writes the empty hex string "<>".
      if( _value != null )
      {
        stream.Format = StreamFormat.Hex;
        stream.Write( _value );
        stream.Format = StreamFormat.Default;
      }
      stream.Write( ">" );
    }

    private byte[] _value;
  }

  /// <summary>
  /// Rectangle written as [ left bottom right top ] from a position and a size.
  /// </summary>
  internal class Rectangle : Atom
  {
    internal Rectangle() : this( new Xceed.Drawing.RectangleF( 0.0f, 0.0f, 0.0f, 0.0f ) )
    {
    }

    internal Rectangle( Xceed.Drawing.RectangleF value ) : base()
    {
      _value = value;
    }

    internal Xceed.Drawing.RectangleF Value
    {
      get
      {
        return _value;
      }
      set
      {
        _value = value;
      }
    }

    internal override void Write( IOutputStream stream )
    {
      stream.Write( "[ " );
      stream.Write( _value.X );
      stream.Write( " " );
      stream.Write( _value.Y );
      stream.Write( " " );
      // The size is turned into the opposite corner: X 10, Y 20, width 100, height 50 give [ 10 20
      // 110 70 ].
      stream.Write( _value.X + _value.Width );
      stream.Write( " " );
      stream.Write( _value.Y + _value.Height );
      stream.Write( " ]" );
    }

    private Xceed.Drawing.RectangleF _value;
  }
}
