/*
 * Holds the appearance settings for one part of a report header or footer: font, text color,
 * format provider, image, image style, text template and vertical alignment. Each property setter
 * returns early when the new value equals the current one, comparing by reference for objects and
 * by equality for colors, enums and strings. Otherwise the setter stores the value and raises the
 * matching Changed event through a protected virtual On method. Font, ForeColor and Image are kept
 * out of XmlSerializer and round-tripped through the XmlFont, XmlColor and XmlImage wrapper
 * properties, whose ShouldSerialize methods defer to the real ones. The ICustomTypeDescriptor
 * implementation forwards to TypeDescriptor's defaults, except that each property descriptor is
 * wrapped in an EndUserPropertyDescriptor.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;

using Xceed.Grid;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid.Reporting
{
  public class HeaderFooterElement : ICustomTypeDescriptor
  {
    public HeaderFooterElement()
    {
    }

    #region Font Property and related members

    [Description( "The font of this part of the header or footer." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [XmlIgnore]
    [DefaultValue( null )]
    public Font Font
    {
      get
      {
        return m_font;
      }

      set
      {
        if( object.ReferenceEquals( m_font, value ) )
          return;

        m_font = value;
        this.OnFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Clears the field directly rather than through the setter, so FontChanged is not raised;
    /// ResetForeColor and ResetImage behave the same way.
    /// </summary>
    public void ResetFont()
    {
      m_font = null;
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeFont()
    {
      // A null font stands for "not set", so only an explicitly assigned font is written out.
      return ( m_font != null );
    }

    [Description( "Raised when the value of the Font property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler FontChanged;

    protected virtual void OnFontChanged( EventArgs e )
    {
      if( this.FontChanged != null )
        this.FontChanged( this, e );
    }

    // XmlSerializer-related

    [XmlElement( "Font", IsNullable = true )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlFont XmlFont
    {
      get
      {
        // A null font yields a null wrapper, and the setter below maps null back to null, so an
        // unset font survives a save and load unchanged.
        if( this.Font == null )
          return null;

        return new XmlFont( this.Font );
      }

      set
      {
        // Assigns through Font rather than m_font so that loading a different font raises
        // FontChanged.
        this.Font = ( value == null ) ? null : value.ToFont();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlFont()
    {
      return this.ShouldSerializeFont();
    }

    #endregion Font Property and related members

    #region ForeColor Property and related members

    [Description( "The foreground color of this part of the header or footer." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [XmlIgnore]
    [EndUserDisplayName( "Font Color" )]
    public Color ForeColor
    {
      get
      {
        return m_foreColor;
      }

      set
      {
        // System.Drawing.Color equality also compares how a color was created, so a named color
        // and a color with the same ARGB value count as different and still raise
        // ForeColorChanged.
        if( m_foreColor == value )
          return;

        m_foreColor = value;
        this.OnForeColorChanged( EventArgs.Empty );
      }
    }

    public void ResetForeColor()
    {
      // Color.Empty is the "not set" marker that ShouldSerializeForeColor tests for.
      m_foreColor = Color.Empty;
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeForeColor()
    {
      return ( m_foreColor.IsEmpty == false );
    }

    [Description( "Raised when the value of the ForeColor property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ForeColorChanged;

    protected virtual void OnForeColorChanged( EventArgs e )
    {
      if( this.ForeColorChanged != null )
        this.ForeColorChanged( this, e );
    }

    // XmlSerializer-related

    [XmlElement( "ForeColor" )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlColor XmlForeColor
    {
      get
      {
        // A wrapper is built even for Color.Empty; ShouldSerializeXmlForeColor is what keeps an
        // unset color out of the XML.
        return new XmlColor( this.ForeColor );
      }

      set
      {
        this.ForeColor = value.ToColor();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlForeColor()
    {
      return this.ShouldSerializeForeColor();
    }

    #endregion ForeColor Property and related members

    #region FormatProvider Property and related members

    /// <summary>
    /// Has no Reset or ShouldSerialize pair and is hidden from designers and XML, so it can only be
    /// set in code.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [DefaultValue( null )]
    [XmlIgnore]
    public IFormatProvider FormatProvider
    {
      get
      {
        return m_formatProvider;
      }

      set
      {
        if( object.ReferenceEquals( m_formatProvider, value ) )
          return;

        m_formatProvider = value;
        this.OnFormatProviderChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the FormatProvider property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler FormatProviderChanged;

    protected virtual void OnFormatProviderChanged( EventArgs e )
    {
      if( this.FormatProviderChanged != null )
        this.FormatProviderChanged( this, e );
    }

    #endregion FormatProvider Property and related members

    #region Image Property and related members

    [Description( "The image displayed in this part of the header or footer." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [XmlIgnore]
    [DefaultValue( null )]
    public Image Image
    {
      get
      {
        return m_image;
      }

      set
      {
        if( object.ReferenceEquals( m_image, value ) )
          return;

        m_image = value;
        this.OnImageChanged( EventArgs.Empty );
      }
    }

    public void ResetImage()
    {
      m_image = null;
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeImage()
    {
      return ( m_image != null );
    }

    [Description( "Raised when the value of the Image property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ImageChanged;

    protected virtual void OnImageChanged( EventArgs e )
    {
      if( this.ImageChanged != null )
        this.ImageChanged( this, e );
    }

    // XmlSerializer-related

    [XmlElement( "Image", IsNullable = true )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlImage XmlImage
    {
      get
      {
        if( this.Image == null )
          return null;

        return new XmlImage( this.Image );
      }

      set
      {
        // Goes through Image so that a deserialized image raises ImageChanged, and null restores
        // the unset state.
        this.Image = ( value == null ) ? null : value.ToImage();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlImage()
    {
      return this.ShouldSerializeImage();
    }

    #endregion Image Property and related members

    #region ImageStyle Property and related members

    [Description( "Indicates the style with which the image is displayed." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [DefaultValue( ImageStyle.Stretch )]
    [EndUserDisplayName( "Image Style" )]
    public ImageStyle ImageStyle
    {
      get
      {
        return m_imageStyle;
      }

      set
      {
        if( m_imageStyle == value )
          return;

        m_imageStyle = value;
        this.OnImageStyleChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the ImageStyle property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ImageStyleChanged;

    protected virtual void OnImageStyleChanged( EventArgs e )
    {
      if( this.ImageStyleChanged != null )
        this.ImageStyleChanged( this, e );
    }

    #endregion ImageStyle Property and related members

    #region TextFormat Property and related members

    [Description( "A string used to dynamically create the header or footer element's text. Use %DATETIME% to print current date, %PAGE% to print page number and %TOTALPAGES% to print the total number of pages." )]
    [Category( "Appearance" ), Localizable( true )]
    [DefaultValue( "" )]
    [EndUserDisplayName("Text")]
    public string TextFormat
    {
      get
      {
        return m_textFormat;
      }

      set
      {
        // Null is rejected, while an empty string is allowed and is the default.
        if( value == null )
          throw new ArgumentNullException( "TextFormat" );

        // Equal strings return before the percent check, so re-assigning the current value never
        // throws.
        if( m_textFormat == value )
          return;

        // Percent signs must come in pairs: "Page %PAGE% of %TOTALPAGES%" has four and is
        // accepted, while "50% done" has one and throws, leaving the previous value in place.
        int percentCount = 0;

        foreach( char c in value.ToCharArray() )
        {
          if( c == '%' )
            percentCount++;
        }

        if( ( percentCount % 2 ) != 0 )
          throw new ArgumentException( "The TextFormat property must contain an even number of percent (%) characters.", "TextFormat" );

        m_textFormat = value;
        this.OnTextFormatChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the TextFormat property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler TextFormatChanged;

    protected virtual void OnTextFormatChanged( EventArgs e )
    {
      if( this.TextFormatChanged != null )
        this.TextFormatChanged( this, e );
    }

    #endregion TextFormat Property and related members

    #region VerticalAlignment Property and related members

    [Description( "The vertical alignment of the content of this part of the header or footer." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [DefaultValue( VerticalAlignment.Default )]
    [EndUserDisplayName( "Vertical Alignment" )]
    public VerticalAlignment VerticalAlignment
    {
      get
      {
        return m_verticalAlignment;
      }

      set
      {
        if( m_verticalAlignment == value )
          return;

        m_verticalAlignment = value;
        this.OnVerticalAlignmentChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the VerticalAlignment property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler VerticalAlignmentChanged;

    protected virtual void OnVerticalAlignmentChanged( EventArgs e )
    {
      if( this.VerticalAlignmentChanged != null )
        this.VerticalAlignmentChanged( this, e );
    }

    #endregion VerticalAlignment Property and related members

    #region ICustomTypeDescriptor Members

    /// <summary>
    /// Every member passes true for noCustomTypeDesc, so TypeDescriptor reads the class's own
    /// metadata instead of calling back into this implementation and recursing.
    /// </summary>
    TypeConverter ICustomTypeDescriptor.GetConverter()
    {
      return TypeDescriptor.GetConverter( this, true );
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents( Attribute[] attributes )
    {
      return TypeDescriptor.GetEvents( this, attributes, true );
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
      return TypeDescriptor.GetEvents( this, true );
    }

    string ICustomTypeDescriptor.GetComponentName()
    {
      return TypeDescriptor.GetComponentName( this, true );
    }

    object ICustomTypeDescriptor.GetPropertyOwner( PropertyDescriptor pd )
    {
      // Property descriptors act directly on this instance.
      return this;
    }

    AttributeCollection ICustomTypeDescriptor.GetAttributes()
    {
      return TypeDescriptor.GetAttributes( this, true );
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties( Attribute[] attributes )
    {
      // Collects the default descriptors that match the filter and returns a new collection
      // holding a wrapper around each one; the parameterless overload below does the same without
      // a filter.
      PropertyDescriptorCollection theirDescriptors = TypeDescriptor.GetProperties( this, attributes, true );
      PropertyDescriptorCollection ourDescriptors = new PropertyDescriptorCollection( null );

      foreach( PropertyDescriptor d in theirDescriptors )
      {
        ourDescriptors.Add( new EndUserPropertyDescriptor( d ) );
      }

      return ourDescriptors;
    }

    PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
    {
      PropertyDescriptorCollection theirDescriptors = TypeDescriptor.GetProperties( this, true );
      PropertyDescriptorCollection ourDescriptors = new PropertyDescriptorCollection( null );

      foreach( PropertyDescriptor d in theirDescriptors )
      {
        ourDescriptors.Add( new EndUserPropertyDescriptor( d ) );
      }

      return ourDescriptors;
    }

    object ICustomTypeDescriptor.GetEditor( Type editorBaseType )
    {
      return TypeDescriptor.GetEditor( this, editorBaseType, true );
    }

    PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
    {
      return TypeDescriptor.GetDefaultProperty( this, true );
    }

    EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
    {
      return TypeDescriptor.GetDefaultEvent( this, true );
    }

    string ICustomTypeDescriptor.GetClassName()
    {
      return TypeDescriptor.GetClassName( this, true );
    }
    #endregion

    private Font m_font;
    private IFormatProvider m_formatProvider;
    /// <summary>
    /// Color.Empty means no color has been chosen.
    /// </summary>
    private Color m_foreColor = Color.Empty;
    private Image m_image;
    private ImageStyle m_imageStyle;
    /// <summary>
    /// Starts empty rather than null, matching the setter's rule that TextFormat is never null.
    /// </summary>
    private string m_textFormat = string.Empty;
    private VerticalAlignment m_verticalAlignment = VerticalAlignment.Default;
  }
}
