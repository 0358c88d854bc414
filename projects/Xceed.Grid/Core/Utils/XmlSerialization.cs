using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;
using Xceed.Grid;

namespace Xceed.Utils.XmlSerialization
{
  /// <summary>
  /// A Color as XML: a known color by name, any other as "#AARRGGBB".
  /// </summary>
  public class XmlColor
  {
    public XmlColor()
    {
    }

    public XmlColor( Color color )
    {
      m_color = color;
    }

    [XmlText]
    public string Value
    {
      get
      {
        // Color.Empty is written as an empty string, and Parse reads it back as Color.Empty.
        if( m_color.IsEmpty )
          return string.Empty;

        if( m_color.IsNamedColor )
          return m_color.Name;

        // Color.FromArgb( 21, 66, 139 ) is not a named color, so it is written as "#FF15428B".
        return "#" + m_color.ToArgb().ToString( "X8", CultureInfo.InvariantCulture );
      }
      set
      {
        m_color = XmlColor.Parse( value );
      }
    }

    public Color ToColor()
    {
      return m_color;
    }

    internal static Color Parse( string value )
    {
      if( string.IsNullOrEmpty( value ) )
        return Color.Empty;

      // The 8 hex digits are read as the 32-bit ARGB pattern, so an alpha of FF round-trips even
      // though the int is negative.
      if( value.StartsWith( "#" ) )
        return Color.FromArgb( int.Parse( value.Substring( 1 ), NumberStyles.HexNumber, CultureInfo.InvariantCulture ) );

      // An unknown name does not throw here.
      return Color.FromName( value );
    }

    private Color m_color = Color.Empty;
  }

  /// <summary>
  /// A Font as XML: family, size in points and style.
  /// </summary>
  public class XmlFont
  {
    public XmlFont()
    {
    }

    public XmlFont( Font font )
    {
      if( font == null )
        throw new ArgumentNullException( "font" );

      this.FontFamily = font.FontFamily.Name;
      // Sizes are stored in points, and ToFont always rebuilds in points, so a font made in pixels
      // round-trips by its point size.
      this.Size = font.SizeInPoints;
      this.Style = font.Style;
    }

    [XmlAttribute]
    public string FontFamily = FontFamilyDefault;

    /// <summary>
    /// These field values are used when the attribute is absent.
    /// </summary>
    [XmlAttribute]
    public float Size = 8.25f;

    [XmlAttribute]
    public FontStyle Style = FontStyle.Regular;

    public Font ToFont()
    {
      return new Font( this.FontFamily, this.Size, this.Style, GraphicsUnit.Point );
    }

    private const string FontFamilyDefault = "Microsoft Sans Serif";
  }

  /// <summary>
  /// An Image as XML: its PNG bytes in base 64.
  /// </summary>
  public class XmlImage
  {
    public XmlImage()
    {
    }

    public XmlImage( Image image )
    {
      // A null image leaves Data null, and ToImage then returns null.
      if( image == null )
        return;

      using( MemoryStream stream = new MemoryStream() )
      {
        // Every image is saved as PNG, whatever its original format.
        image.Save( stream, System.Drawing.Imaging.ImageFormat.Png );
        this.Data = stream.ToArray();
      }
    }

    [XmlText( DataType = "base64Binary" )]
    public byte[] Data;

    public Image ToImage()
    {
      if( ( this.Data == null ) || ( this.Data.Length == 0 ) )
        return null;

      using( MemoryStream stream = new MemoryStream( this.Data ) )
      {
        // The image is copied into a new Bitmap because Image.FromStream needs its stream for the
        // image's life, and this stream is disposed on return.
        return new Bitmap( Image.FromStream( stream ) );
      }
    }
  }

  public class XmlGradientStop
  {
    public XmlGradientStop()
    {
    }

    public XmlGradientStop( double offset, Color color )
    {
      this.Offset = offset;
      // The color is kept as the XmlColor string so it can be an attribute.
      this.Color = new XmlColor( color ).Value;
    }

    [XmlAttribute]
    public double Offset;

    [XmlAttribute]
    public string Color;
  }
}

namespace Xceed.Grid
{
  using Xceed.Utils.XmlSerialization;

  /// <summary>
  /// A GradientMap as XML: its mode and its stops.
  /// </summary>
  public class XmlGradientMap
  {
    public XmlGradientMap()
    {
    }

    public XmlGradientMap( GradientMap gradientMap )
    {
      if( gradientMap == null )
        return;

      this.GradientMode = gradientMap.GradientMode;
      this.Stops = new XmlGradientStop[ gradientMap.GradientStops.Count ];

      for( int i = 0; i < this.Stops.Length; i++ )
      {
        GradientStop stop = gradientMap.GradientStops[ i ];
        this.Stops[ i ] = new XmlGradientStop( stop.Offset, stop.Color );
      }
    }

    [XmlAttribute]
    public Xceed.UI.GradientMode GradientMode = Xceed.UI.GradientMode.Vertical;

    [XmlElement( "Stop" )]
    public XmlGradientStop[] Stops;

    public GradientMap ToGradientMap()
    {
      GradientMap map = new GradientMap();
      map.GradientMode = this.GradientMode;

      // Without Stop elements the map has no stops. The stops keep their XML order.
      if( this.Stops != null )
      {
        foreach( XmlGradientStop stop in this.Stops )
          map.GradientStops.Add( new GradientStop( stop.Offset, XmlColor.Parse( stop.Color ) ) );
      }

      return map;
    }
  }

}
