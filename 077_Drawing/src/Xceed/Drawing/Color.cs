using System;

namespace Xceed.Drawing
{
  /// <summary>
  /// An ARGB color value (alpha in the high byte, as in an xlsx rgb="AARRGGBB" value).
  /// </summary>
  public struct Color
  {
    public static Color Black { get { return new Color( unchecked( ( int )0xFF000000 ) ); } }
    public static Color White { get { return new Color( unchecked( ( int )0xFFFFFFFF ) ); } }
    public static Color Blue { get { return new Color( unchecked( ( int )0xFF0000FF ) ); } }
    public static Color DarkOrange { get { return new Color( unchecked( ( int )0xFFFF8C00 ) ); } }
    /// <summary>
    /// Alpha 0 with white RGB, so Transparent != Empty under ==.
    /// </summary>
    public static Color Transparent { get { return new Color( 0x00FFFFFF ); } }
    public static Color Empty { get { return new Color( 0 ); } }

    private Color( int argb )
    {
      m_argb = argb;
    }

    /// <summary>
    /// The shift of a negative int keeps the sign bits, so the 0xFF mask is what isolates the byte.
    /// </summary>
    public byte A { get { return ( byte )( ( m_argb >> 24 ) & 0xFF ); } }
    public byte R { get { return ( byte )( ( m_argb >> 16 ) & 0xFF ); } }
    public byte G { get { return ( byte )( ( m_argb >> 8 ) & 0xFF ); } }
    public byte B { get { return ( byte )( m_argb & 0xFF ); } }

    public static Color Parse( int argb )
    {
      return new Color( argb );
    }

    /// <summary>Hex digits RRGGBB (opaque) or AARRGGBB, as colours are written in XML.</summary>
    public static Color Parse( string hex )
    {
      if( hex == null )
        throw new ArgumentNullException( "hex" );
      // Every leading '#' is removed, so "#FF8000" and "FF8000" parse alike.
      var digits = hex.TrimStart( '#' );
      if( digits.Length != 6 && digits.Length != 8 )
        throw new FormatException( "A colour is RRGGBB or AARRGGBB: " + hex );
      // Six digits get "FF" in front and are opaque: "FF8000" becomes 0xFFFF8000. unchecked keeps
      // that bit pattern as a negative int. Non-hex digits throw FormatException.
      return new Color( unchecked( ( int )uint.Parse( digits.Length == 6 ? "FF" + digits : digits, System.Globalization.NumberStyles.HexNumber ) ) );
    }

    public static Color Parse( int r, int g, int b )
    {
      return Color.Parse( 255, r, g, b );
    }

    public static Color Parse( int a, int r, int g, int b )
    {
      // Each component keeps only its low byte: 256 becomes 0, -1 becomes 255.
      return new Color( unchecked( ( int )( ( ( uint )( a & 0xFF ) << 24 ) | ( ( uint )( r & 0xFF ) << 16 ) | ( ( uint )( g & 0xFF ) << 8 ) | ( uint )( b & 0xFF ) ) ) );
    }

    public int ToArgb()
    {
      return m_argb;
    }

    internal System.Drawing.Color ToSystemColor()
    {
      return System.Drawing.Color.FromArgb( m_argb );
    }

    internal static Color FromSystemColor( System.Drawing.Color color )
    {
      return new Color( color.ToArgb() );
    }

    public override bool Equals( object obj )
    {
      // The whole ARGB is compared, so equal RGB with different alpha are not equal.
      return ( obj is Color ) && ( ( Color )obj ).m_argb == m_argb;
    }

    public override int GetHashCode()
    {
      return m_argb;
    }

    public override string ToString()
    {
      return string.Format( "Color [A={0}, R={1}, G={2}, B={3}]", this.A, this.R, this.G, this.B );
    }

    public static bool operator ==( Color left, Color right )
    {
      return left.m_argb == right.m_argb;
    }

    public static bool operator !=( Color left, Color right )
    {
      return left.m_argb != right.m_argb;
    }

    private int m_argb;
  }
}
