using System;
using System.Globalization;
using System.Xml;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The page margins of a worksheet, in inches (the pageMargins element); the defaults are the
  /// Normal preset.
  /// </summary>
  public class Margins : WorksheetElement
  {
    private double m_left = 0.7d;
    private double m_right = 0.7d;
    private double m_top = 0.75d;
    private double m_bottom = 0.75d;
    private double m_header = 0.3d;
    private double m_footer = 0.3d;

    internal Margins( Worksheet worksheet )
      : base( worksheet )
    {
    }

    public double Left
    {
      get { return m_left; }
      set { m_left = this.ValidateMargin( value ); }
    }

    public double Right
    {
      get { return m_right; }
      set { m_right = this.ValidateMargin( value ); }
    }

    public double Top
    {
      get { return m_top; }
      set { m_top = this.ValidateMargin( value ); }
    }

    public double Bottom
    {
      get { return m_bottom; }
      set { m_bottom = this.ValidateMargin( value ); }
    }

    public double Header
    {
      get { return m_header; }
      set { m_header = this.ValidateMargin( value ); }
    }

    public double Footer
    {
      get { return m_footer; }
      set { m_footer = this.ValidateMargin( value ); }
    }

    /// <summary>
    /// Fields are copied directly; the values were already validated when they were set.
    /// </summary>
    internal Margins Clone( Worksheet worksheet )
    {
      return new Margins( worksheet )
      {
        m_left = m_left,
        m_right = m_right,
        m_top = m_top,
        m_bottom = m_bottom,
        m_header = m_header,
        m_footer = m_footer
      };
    }

    /// <summary>
    /// A missing or empty attribute keeps the current value. Text that isn't a number makes
    /// double.Parse throw FormatException.
    /// </summary>
    internal void Read( XmlReader xmlReader )
    {
      m_left = Margins.ReadMargin( xmlReader, "left", m_left );
      m_right = Margins.ReadMargin( xmlReader, "right", m_right );
      m_top = Margins.ReadMargin( xmlReader, "top", m_top );
      m_bottom = Margins.ReadMargin( xmlReader, "bottom", m_bottom );
      m_header = Margins.ReadMargin( xmlReader, "header", m_header );
      m_footer = Margins.ReadMargin( xmlReader, "footer", m_footer );
    }

    internal void Write( XmlWriter xmlWriter )
    {
      if( xmlWriter == null )
        return;

      xmlWriter.WriteStartElement( "pageMargins" );
      // The invariant culture always writes '.' as the decimal separator, for example 0.75 and
      // never "0,75".
      xmlWriter.WriteAttributeString( "left", m_left.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteAttributeString( "right", m_right.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteAttributeString( "top", m_top.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteAttributeString( "bottom", m_bottom.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteAttributeString( "header", m_header.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteAttributeString( "footer", m_footer.ToString( CultureInfo.InvariantCulture ) );
      xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Only the six values are compared, using exact double equality; the worksheet is not
    /// compared.
    /// </summary>
    public override bool Equals( object obj )
    {
      var other = obj as Margins;
      return ( other != null )
          && ( other.m_left == m_left ) && ( other.m_right == m_right )
          && ( other.m_top == m_top ) && ( other.m_bottom == m_bottom )
          && ( other.m_header == m_header ) && ( other.m_footer == m_footer );
    }

    public override int GetHashCode()
    {
      // The hash combines the same six fields that Equals compares, so equal margins always hash
      // alike.
      var hash = 17;
      hash = ( hash * 31 ) + m_left.GetHashCode();
      hash = ( hash * 31 ) + m_right.GetHashCode();
      hash = ( hash * 31 ) + m_top.GetHashCode();
      hash = ( hash * 31 ) + m_bottom.GetHashCode();
      hash = ( hash * 31 ) + m_header.GetHashCode();
      hash = ( hash * 31 ) + m_footer.GetHashCode();
      return hash;
    }

    /// <summary>
    /// Like the other page layout settings, margins may change on a protected worksheet.
    /// </summary>
    private double ValidateMargin( double value )
    {
      // Zero is accepted; only values below zero are rejected.
      if( value < 0 )
        throw new ArgumentOutOfRangeException( "value", "A margin can't be negative." );

      return value;
    }

    private static double ReadMargin( XmlReader xmlReader, string name, double defaultValue )
    {
      var value = xmlReader.GetAttribute( name );
      return string.IsNullOrEmpty( value ) ? defaultValue : double.Parse( value, CultureInfo.InvariantCulture );
    }
  }
}
