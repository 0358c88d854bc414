using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing;
using System.Xml;
using System.Xml.Serialization;
using Xceed.Grid;
using Xceed.Grid.Reporting.Design;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid.Reporting
{
 public class HeaderFooter : System.ComponentModel.ICustomTypeDescriptor
 {
  #region Private Members

  /// <summary>
  /// The three elements stay null until their getter or an Xml setter assigns them, and null is
  /// what IsXxxDefined and the Xml getters treat as "not defined".
  /// </summary>
  private HeaderFooterElement m_left;
  private HeaderFooterElement m_center;
  private HeaderFooterElement m_right;
  /// <summary>
  /// Null means no background image, and ShouldSerializeBackgroundImage keys off that.
  /// </summary>
  private System.Drawing.Image m_backgroundImage;
  /// <summary>
  /// Starts at MiddleCenter to match the property's DefaultValue attribute, so designers see an
  /// untouched instance as default.
  /// </summary>
  private ContentAlignment m_backgroundImageAlignment = ContentAlignment.MiddleCenter;
  private ImageStyle m_backgroundImageStyle;
  /// <summary>
  /// Color.Empty is the "unset" marker checked by ShouldSerializeBackColor and restored by
  /// ResetBackColor.
  /// </summary>
  private Color m_backColor = Color.Empty;
  /// <summary>
  /// Both border lines are created lazily like the elements; null means no border settings have
  /// been touched.
  /// </summary>
  private ReportLine m_topBorder;
  private ReportLine m_bottomBorder;
  private System.Drawing.Font m_font;
  private Color m_foreColor = Color.Empty;
  /// <summary>
  /// Kept only so that callers can read it back; nothing here consults it beyond the change
  /// notification.
  /// </summary>
  private System.IFormatProvider m_formatProvider;
  private bool m_preserveImageAspectRatio = true;
  /// <summary>
  /// Margins and the minimum height share one rule: their setters reject negatives, so these fields
  /// stay at zero or above.
  /// </summary>
  private int m_topMargin;
  private int m_bottomMargin;
  private int m_minHeight;
  /// <summary>
  /// -1 is the "no maximum" value; the setter accepts -1 or any non-negative number, and the
  /// min/max coupling ignores it.
  /// </summary>
  private int m_maxHeight = -1;
  private VerticalAlignment m_verticalAlignment = VerticalAlignment.Default;

  #endregion Private Members

  #region Constructors

  /// <summary>
  /// XmlSerializer can only build instances through a public parameterless constructor like this
  /// one; every field keeps its initializer, and the elements appear on first access.
  /// </summary>
  public HeaderFooter()
  {
  }

  /// <summary>
  /// The arguments are stored as given. A null argument leaves that slot undefined, so the matching
  /// getter later creates a fresh empty element.
  /// </summary>
  public HeaderFooter( HeaderFooterElement leftElement, HeaderFooterElement centerElement, HeaderFooterElement rightElement )
  {
   m_left = leftElement;
   m_center = centerElement;
   m_right = rightElement;
  }

  #endregion

  #region LeftElement Property

  /// <summary>
  /// Content visibility makes designer code serialization write the element's inner properties, and
  /// XmlIgnore leaves XML output to XmlLeftElement.
  /// </summary>
  [
  Description( "The left element of the header or footer section." ),
  Category( "Appearance" ),
  EndUserBrowsable( false ),
  TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
  // Do not serialize with the XmlSerializer.
  XmlIgnore
  ]
  public HeaderFooterElement LeftElement
  {
   // The getter never returns null. Any read, including one from a property grid, creates the
   // element, so IsLeftElementDefined turns true after the first access.
   get
   {
    if( m_left == null )
     m_left = new HeaderFooterElement();

    return m_left;
   }
  }

  /// <summary>
  /// Tests the field directly, so callers can check for an element without the lazy getter creating
  /// one.
  /// </summary>
  [Browsable( false )]
  public bool IsLeftElementDefined
  {
   get
   {
    return ( m_left != null );
   }
  }

  /// <summary>
  /// Dropping the reference makes the element undefined again; the next LeftElement read builds a
  /// new default one.
  /// </summary>
  public void ResetLeftElement()
  {
   m_left = null;
  }

  // Explicitly serialize with the Xml Serializer .
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  [XmlElement( "LeftElement" )]
  public HeaderFooterElement XmlLeftElement
  {
   // Returns null when no element was ever created, and XmlSerializer writes nothing for a null
   // member that is not marked IsNullable, so unused sides leave no trace in the XML.
   get
   {
    if( !this.IsLeftElementDefined )
     return null;

    return this.LeftElement;
   }

   // Deserialization assigns the read element directly, and a null value makes the side undefined
   // again.
   set
   {
    m_left = value;
   }
  }

  #endregion

  #region CenterElement Property

  /// <summary>
  /// Same designer and XML arrangement as LeftElement, applied to the center slot.
  /// </summary>
  [
  Description( "The center element of the header or footer section." ),
  Category( "Appearance" ),
  EndUserBrowsable( false ),
  TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
  // Do not serialize with the XmlSerializer.
  XmlIgnore
  ]
  public HeaderFooterElement CenterElement
  {
   // Lazy creation here as well, so reading CenterElement always marks it as defined.
   get
   {
    if( m_center == null )
     m_center = new HeaderFooterElement();

    return m_center;
   }
  }

  [Browsable( false )]
  public bool IsCenterElementDefined
  {
   get
   {
    return ( m_center != null );
   }
  }

  /// <summary>
  /// Clears the slot; the next read of CenterElement creates a fresh element.
  /// </summary>
  public void ResetCenterElement()
  {
   m_center = null;
  }

  // Explicitly serialize with the Xml Serializer .
  [
  Browsable( false ), EditorBrowsable( EditorBrowsableState.Never ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
  XmlElement( "CenterElement" )
  ]
  public HeaderFooterElement XmlCenterElement
  {
   // Yields null for an undefined center element so that no CenterElement node is written.
   get
   {
    if( !this.IsCenterElementDefined )
     return null;

    return this.CenterElement;
   }

   set
   {
    m_center = value;
   }
  }

  #endregion

  #region RightElement Property

  /// <summary>
  /// Same pattern for the right slot; XML goes through XmlRightElement.
  /// </summary>
  [
  Description( "The right element of the header or footer section." ),
  Category( "Appearance" ),
  EndUserBrowsable( false ),
  TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
  // Do not serialize with the XmlSerializer.
  XmlIgnore
  ]
  public HeaderFooterElement RightElement
  {
   // Creates the right element on first read and keeps it from then on.
   get
   {
    if( m_right == null )
     m_right = new HeaderFooterElement();

    return m_right;
   }
  }

  [Browsable( false )]
  public bool IsRightElementDefined
  {
   get
   {
    return ( m_right != null );
   }
  }

  public void ResetRightElement()
  {
   m_right = null;
  }

  // Explicitly serialize with the Xml Serializer .
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  [XmlElement( "RightElement" )]
  public HeaderFooterElement XmlRightElement
  {
   // Returns null while the right element is undefined, which suppresses the RightElement node.
   get
   {
    if( !this.IsRightElementDefined )
     return null;

    return this.RightElement;
   }

   set
   {
    m_right = value;
   }
  }

  #endregion

  #region BackColor Property

  /// <summary>
  /// Excluded from XmlSerializer; XmlBackColor carries the value to and from XML.
  /// </summary>
  [
  Description( "The background color of the header or footer section." ),
  Category( "Appearance" ),
  Localizable( true ),
  XmlIgnore,
  EndUserDisplayName( "Background Color" )
  ]
  public Color BackColor
  {
   get
   {
    return m_backColor;
   }

   // The equality check keeps listeners from seeing events for no-op assignments. Color's == also
   // compares name and state, so a named colour and an ARGB colour with the same channels count as
   // different here and raise the event.
   set
   {
    if( m_backColor == value )
     return;

    m_backColor = value;
    this.OnBackColorChanged( System.EventArgs.Empty );
   }
  }

  /// <summary>
  /// Writes the field directly, so a reset raises no BackColorChanged event.
  /// </summary>
  public void ResetBackColor()
  {
   m_backColor = Color.Empty;
  }

  /// <summary>
  /// Designers persist BackColor only once it differs from Color.Empty.
  /// </summary>
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeBackColor()
  {
   return !m_backColor.IsEmpty;
  }

  [Description( "Raised when the value of the BackColor property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler BackColorChanged;

  /// <summary>
  /// Subclasses can override this to react to the change; the null check skips raising when no
  /// handler is attached.
  /// </summary>
  protected virtual void OnBackColorChanged( System.EventArgs e )
  {
   if( this.BackColorChanged != null )
    this.BackColorChanged( this, e );
  }

  // Explicitly serialize with the Xml Serializer .
  [XmlElement( "BackColor" )]
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  public XmlColor XmlBackColor
  {
   // Always wraps the current colour, even Color.Empty. ShouldSerializeXmlBackColor, which
   // XmlSerializer honours for public ShouldSerialize methods, is what keeps an unset colour out
   // of the XML.
   get
   {
    return new XmlColor( this.BackColor );
   }

   // Goes through the BackColor setter, so deserializing a different colour raises
   // BackColorChanged.
   set
   {
    this.BackColor = value.ToColor();
   }
  }

  /// <summary>
  /// Pairs with XmlBackColor so XML output follows the same unset rule as designer output.
  /// </summary>
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeXmlBackColor()
  {
   return this.ShouldSerializeBackColor();
  }

  #endregion

  #region BackgroundImage Property

  /// <summary>
  /// DefaultValue(null) and ShouldSerializeBackgroundImage both treat a missing image as the
  /// default.
  /// </summary>
  [
  Description( "The background image of the header or footer section." ),
  Category( "Appearance" ),
  Localizable( true ),
  XmlIgnore,
  DefaultValue( null ),
  EndUserDisplayName( "Background Image" )
  ]
  public System.Drawing.Image BackgroundImage
  {
   get
   {
    return m_backgroundImage;
   }

   // Image does not overload ==, so this compares references; a different Image object with
   // identical pixels still raises the event.
   set
   {
    if( m_backgroundImage == value )
     return;

    m_backgroundImage = value;
    this.OnBackgroundImageChanged( System.EventArgs.Empty );
   }
  }

  /// <summary>
  /// Clears the image without raising BackgroundImageChanged.
  /// </summary>
  public void ResetBackgroundImage()
  {
   m_backgroundImage = null;
  }

  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeBackgroundImage()
  {
   return ( m_backgroundImage != null );
  }

  [Description( "Raised when the value of the BackgroundImage property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler BackgroundImageChanged;

  protected virtual void OnBackgroundImageChanged( System.EventArgs e )
  {
   if( this.BackgroundImageChanged != null )
    this.BackgroundImageChanged( this, e );
  }

  // Explicitly serialize with the Xml Serializer .
  [
  Browsable( false ),
  XmlElement( "BackgroundImage", IsNullable = true ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
  EditorBrowsable( EditorBrowsableState.Never )
  ]
  public XmlImage XmlBackgroundImage
  {
   // A missing image maps to null. Since ShouldSerializeXmlBackgroundImage is false then, the
   // element is usually omitted rather than written as nil.
   get
   {
    if( this.BackgroundImage != null )
     return new XmlImage( this.BackgroundImage );

    return null;
   }

   // A null value, such as an element marked nil, clears the image. Otherwise the wrapper's
   // decoded image goes through the setter and raises the event if it changed.
   set
   {
    this.BackgroundImage = ( value == null ? null : value.ToImage() );
   }
  }

  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeXmlBackgroundImage()
  {
   return this.ShouldSerializeBackgroundImage();
  }

  #endregion

  #region BackgroundImageAlignment Property

  /// <summary>
  /// Has no XmlIgnore, so XmlSerializer writes the enum value directly, and designers rely on the
  /// DefaultValue attribute instead of Reset/ShouldSerialize methods.
  /// </summary>
  [
  Description( "The alignment of the header or footer section's background image." ),
  Category( "Appearance" ),
  Localizable( true ),
  DefaultValue( typeof( ContentAlignment ), "MiddleCenter" ),
  EndUserDisplayName( "Background Image Alignment" )
  ]
  public ContentAlignment BackgroundImageAlignment
  {
   get
   {
    return m_backgroundImageAlignment;
   }

   // Raises BackgroundImageAlignmentChanged only when the alignment actually changes.
   set
   {
    if( m_backgroundImageAlignment == value )
     return;

    m_backgroundImageAlignment = value;
    this.OnBackgroundImageAlignmentChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the BackgroundImageAlignment property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler BackgroundImageAlignmentChanged;

  protected virtual void OnBackgroundImageAlignmentChanged( System.EventArgs e )
  {
   if( this.BackgroundImageAlignmentChanged != null )
    this.BackgroundImageAlignmentChanged( this, e );
  }

  #endregion

  #region BackgroundImageStyle Property

  /// <summary>
  /// Also serialized directly by XmlSerializer. The field has no initializer, so it starts at the
  /// enum member whose value is zero.
  /// </summary>
  [
  Description( "The style of the header or footer section's background image." ),
  Category( "Appearance" ),
  Localizable( true ),
  DefaultValue( typeof( ImageStyle ), "Stretch" ),
  EndUserDisplayName( "Background Image Style" )
  ]
  public ImageStyle BackgroundImageStyle
  {
   get
   {
    return m_backgroundImageStyle;
   }

   // Only a different style raises BackgroundImageStyleChanged.
   set
   {
    if( m_backgroundImageStyle == value )
     return;

    m_backgroundImageStyle = value;
    this.OnBackgroundImageStyleChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the BackgroundImageStyle property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler BackgroundImageStyleChanged;

  protected virtual void OnBackgroundImageStyleChanged( System.EventArgs e )
  {
   if( this.BackgroundImageStyleChanged != null )
    this.BackgroundImageStyleChanged( this, e );
  }

  #endregion

  #region TopBorder Property

  /// <summary>
  /// Read-only and serialized as Content, so designers write the line's own settings;
  /// ReportLineConverter controls how it shows in a property grid.
  /// </summary>
  [
  Description( "The report style of the header or footer's top border." ),
  Category( "Appearance" ),
  TypeConverter( typeof( Design.ReportLineConverter ) ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
  EndUserDisplayName( "Line Above" ),
  // Do not serialize with the XmlSerializer.
  XmlIgnore
  ]
  public ReportLine TopBorder
  {
   // Creates an empty ReportLine on first read so callers can set its parts without a null check.
   get
   {
    if( m_topBorder == null )
    {
     m_topBorder = new ReportLine();
    }

    return m_topBorder;
   }
  }

  /// <summary>
  /// Checks the field without creating a border.
  /// </summary>
  [Browsable( false )]
  public bool IsTopBorderDefined
  {
   get
   {
    return ( m_topBorder != null );
   }
  }

  /// <summary>
  /// Forgets the border; the next TopBorder read starts from a new ReportLine.
  /// </summary>
  public void ResetTopBorder()
  {
   m_topBorder = null;
  }

  /// <summary>
  /// A border that exists but has no dash style, colour or thickness set counts as absent. For
  /// example, merely showing TopBorder in a grid creates an empty line, and this still returns
  /// false.
  /// </summary>
  private bool ShouldSerializeTopBorder()
  {
   if( !this.IsTopBorderDefined )
    return false;

   ReportLine border = this.TopBorder;

   // We serialize only if at least one of its properties is defined.
   return ( border.IsDashStyleDefined || border.IsForeColorDefined || border.IsThicknessDefined );
  }

  // Explicitly serialize with the Xml Serializer .
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  [XmlElement( "TopBorder" )]
  public ReportLine XmlTopBorder
  {
   // Returns null unless the border has at least one defined part, so XmlSerializer omits
   // TopBorder for empty or missing lines.
   get
   {
    if( !this.ShouldSerializeTopBorder() )
     return null;

    return this.TopBorder;
   }

   // Null resets the border. Otherwise the deserialized instance is adopted as the field itself
   // rather than copied into an existing line.
   set
   {
    if( value == null )
    {
     this.ResetTopBorder();
    }
    else
    {
     m_topBorder = value;
    }
   }
  }

  #endregion

  #region BottomBorder Property

  /// <summary>
  /// Mirrors TopBorder for the line under the section; XML goes through XmlBottomBorder.
  /// </summary>
  [
  Description( "The report style of the header or footer's bottom border." ),
  Category( "Appearance" ),
  TypeConverter( typeof( Design.ReportLineConverter ) ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
  EndUserDisplayName( "Line Below" ),
  // Do not serialize with the XmlSerializer.
  XmlIgnore
  ]
  public ReportLine BottomBorder
  {
   // Lazily creates the bottom line so the getter never returns null.
   get
   {
    if( m_bottomBorder == null )
    {
     m_bottomBorder = new ReportLine();
    }

    return m_bottomBorder;
   }
  }

  [Browsable( false )]
  public bool IsBottomBorderDefined
  {
   get
   {
    return ( m_bottomBorder != null );
   }
  }

  /// <summary>
  /// Drops the bottom line; a later read recreates it empty.
  /// </summary>
  public void ResetBottomBorder()
  {
   m_bottomBorder = null;
  }

  /// <summary>
  /// Same rule as the top border: written only when dash style, colour or thickness is defined.
  /// </summary>
  private bool ShouldSerializeBottomBorder()
  {
   if( !this.IsBottomBorderDefined )
    return false;

   ReportLine border = this.BottomBorder;

   // We serialize only if at least one of its properties is defined.
   return ( border.IsDashStyleDefined || border.IsForeColorDefined || border.IsThicknessDefined );
  }

  // Explicitly serialize with the Xml Serializer .
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  [XmlElement( "BottomBorder" )]
  public ReportLine XmlBottomBorder
  {
   // Null here means "nothing to write", which makes XmlSerializer skip the BottomBorder node.
   get
   {
    if( !this.ShouldSerializeBottomBorder() )
     return null;

    return this.BottomBorder;
   }

   // A null value clears the border through ResetBottomBorder; any other value becomes the stored
   // line.
   set
   {
    if( value == null )
    {
     this.ResetBottomBorder();
    }
    else
    {
     m_bottomBorder = value;
    }
   }
  }

  #endregion

  #region Font Property

  /// <summary>
  /// Null means no font of its own; DefaultValue(null) and ShouldSerializeFont agree on that.
  /// </summary>
  [
  Description( "The header or footer section's font." ),
  Category( "Appearance" ),
  Localizable( true ),
  XmlIgnore,
  DefaultValue( null ),
  EndUserBrowsable( false )
  ]
  public System.Drawing.Font Font
  {
   get
   {
    return m_font;
   }

   // Only an unequal font is stored and announced through FontChanged.
   set
   {
    if( m_font == value )
     return;

    m_font = value;
    this.OnFontChanged( System.EventArgs.Empty );
   }
  }

  /// <summary>
  /// Clears the font without raising FontChanged.
  /// </summary>
  public void ResetFont()
  {
   m_font = null;
  }

  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeFont()
  {
   return ( m_font != null );
  }

  [Description( "Raised when the value of the Font property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler FontChanged;

  protected virtual void OnFontChanged( System.EventArgs e )
  {
   if( this.FontChanged != null )
    this.FontChanged( this, e );
  }

  // Explicitly serialize with the Xml Serializer .
  [XmlElement( "Font", IsNullable = true )]
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  public XmlFont XmlFont
  {
   // Wraps the font for XML, or returns null when none is set.
   get
   {
    if( this.Font != null )
     return new XmlFont( this.Font );

    return null;
   }

   // A null value clears the font; otherwise the rebuilt font goes through the Font setter.
   set
   {
    this.Font = ( value == null ? null : value.ToFont() );
   }
  }

  /// <summary>
  /// Keeps the XML output in step with the designer rule: no font, no element.
  /// </summary>
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeXmlFont()
  {
   return this.ShouldSerializeFont();
  }

  #endregion

  #region ForeColor Property

  /// <summary>
  /// Uses Color.Empty as "unset", like BackColor, and XmlForeColor handles XML.
  /// </summary>
  [
  Description( "The foreground color of the header or footer section." ),
  Category( "Appearance" ),
  Localizable( true ),
  XmlIgnore,
  EndUserBrowsable( false )
  ]
  public Color ForeColor
  {
   get
   {
    return m_foreColor;
   }

   set
   {
    // Same comparison as BackColor; named and ARGB colours with equal channels are not treated as
    // equal.
    if( m_foreColor == value )
     return;

    m_foreColor = value;
    this.OnForeColorChanged( System.EventArgs.Empty );
   }
  }

  /// <summary>
  /// Returns to Color.Empty without raising ForeColorChanged.
  /// </summary>
  public void ResetForeColor()
  {
   m_foreColor = Color.Empty;
  }

  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeForeColor()
  {
   return !m_foreColor.IsEmpty;
  }

  [Description( "Raised when the value of the ForeColor property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler ForeColorChanged;

  protected virtual void OnForeColorChanged( System.EventArgs e )
  {
   if( this.ForeColorChanged != null )
    this.ForeColorChanged( this, e );
  }

  // Explicitly serialize with the Xml Serializer .
  [XmlElement( "ForeColor" )]
  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
  public XmlColor XmlForeColor
  {
   // Always returns a wrapper; ShouldSerializeXmlForeColor decides whether it is written.
   get
   {
    return new XmlColor( this.ForeColor );
   }

   set
   {
    // Routes through the setter so a changed colour raises ForeColorChanged while reading XML.
    this.ForeColor = value.ToColor();
   }
  }

  [Browsable( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public bool ShouldSerializeXmlForeColor()
  {
   return this.ShouldSerializeForeColor();
  }

  #endregion

  #region FormatProvider Property

  /// <summary>
  /// Hidden from property grids, designer serialization and XML, so it exists only at run time and
  /// must be set again after loading.
  /// </summary>
  [
  Browsable( false ),
  DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
  DefaultValue( null ),
  XmlIgnore
  ]
  public System.IFormatProvider FormatProvider
  {
   get
   {
    return m_formatProvider;
   }

   // Compares references; a new provider object raises FormatProviderChanged even if it formats
   // the same way.
   set
   {
    if( m_formatProvider == value )
     return;

    m_formatProvider = value;
    this.OnFormatProviderChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the FormatProvider property is changed." )]
  [Category( "Property Changed" )]
  public event System.EventHandler FormatProviderChanged;

  protected virtual void OnFormatProviderChanged( System.EventArgs e )
  {
   if( this.FormatProviderChanged != null )
    this.FormatProviderChanged( this, e );
  }

  #endregion

  #region PreserveImageAspectRatio Property

  /// <summary>
  /// Defaults to true, matching the field initializer; serialized directly by XmlSerializer.
  /// </summary>
  [
  Description( "Indicates if the aspect ratio of the background image should be preserved." ),
  Category( "Appearance" ),
  DefaultValue( true ),
  Localizable( true ),
  Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v4.3,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) ),
  EndUserDisplayName( "Preserve Image Aspect Ratio" )
  ]
  public bool PreserveImageAspectRatio
  {
   get
   {
    return m_preserveImageAspectRatio;
   }

   // Raises PreserveImageAspectRatioChanged only on a real change.
   set
   {
    if( m_preserveImageAspectRatio == value )
     return;

    m_preserveImageAspectRatio = value;
    this.OnPreserveImageAspectRatioChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the PreserveImageAspectRatio property is changed." )]
  [Category( "Property Changed" )]
  public event System.EventHandler PreserveImageAspectRatioChanged;

  protected virtual void OnPreserveImageAspectRatioChanged( System.EventArgs e )
  {
   if( this.PreserveImageAspectRatioChanged != null )
    this.PreserveImageAspectRatioChanged( this, e );
  }

  #endregion

  #region TopMargin Property

  [
  Description( "The height of the header or footer section's top margin, in hundredths of an inch." ),
  Category( "Appearance" ),
  DefaultValue( 0 ),
  Localizable( true ),
  Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v4.3,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) ),
  EndUserDisplayName( "Margin Above" )
  ]
  public int TopMargin
  {
   get
   {
    return m_topMargin;
   }

   // The early return comes before validation. Setting -5 throws ArgumentOutOfRangeException, and
   // the field stays unchanged with no event raised.
   set
   {
    if( m_topMargin == value )
     return;

    // Validate value
    if( value < 0 )
     throw new System.ArgumentOutOfRangeException( "TopMargin", value, "TopMargin must be greater than or equal to zero." );

    m_topMargin = value;
    this.OnTopMarginChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the TopMargin property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler TopMarginChanged;

  protected virtual void OnTopMarginChanged( System.EventArgs e )
  {
   if( this.TopMarginChanged != null )
    this.TopMarginChanged( this, e );
  }

  #endregion

  #region BottomMargin Property

  /// <summary>
  /// Same range rule as TopMargin, applied below the section.
  /// </summary>
  [
  Description( "The height of the header or footer section's bottom margin, in hundredths of an inch." ),
  Category( "Appearance" ),
  DefaultValue( 0 ),
  Localizable( true ),
  Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v4.3,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) ),
  EndUserDisplayName( "Margin Below" )
  ]
  public int BottomMargin
  {
   get
   {
    return m_bottomMargin;
   }

   // A negative value throws before anything is stored, so BottomMarginChanged fires only for
   // accepted values.
   set
   {
    if( m_bottomMargin == value )
     return;

    // Validate value
    if( value < 0 )
     throw new System.ArgumentOutOfRangeException( "BottomMargin", value, "BottomMargin must be greater than or equal to zero." );

    m_bottomMargin = value;
    this.OnBottomMarginChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the BottomMargin property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler BottomMarginChanged;

  protected virtual void OnBottomMarginChanged( System.EventArgs e )
  {
   if( this.BottomMarginChanged != null )
    this.BottomMarginChanged( this, e );
  }

  #endregion

  #region MinHeight Property

  [
  Description( "The minimum height of the header or footer section, in hundredths of an inch." ),
  Category( "Appearance" ),
  DefaultValue( 0 ),
  Localizable( true ),
  Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v4.3,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) ),
  EndUserDisplayName( "Minimum Allowed Height" )
  ]
  public int MinHeight
  {
   get
   {
    return m_minHeight;
   }

   // Rejects negatives and then keeps MaxHeight from falling below MinHeight, unless MaxHeight is
   // -1.
   set
   {
    if( m_minHeight == value )
     return;

    // Validate value
    if( value < 0 )
     throw new System.ArgumentOutOfRangeException( "MinHeight", value, "MinHeight must be greater than or equal to zero." );

    m_minHeight = value;
    // With MaxHeight 50, setting MinHeight to 80 calls the MaxHeight setter with 80. That raises
    // MaxHeightChanged first; its own check, 80 < 80, is false, so there is no recursion, and
    // MinHeightChanged follows. With MaxHeight -1 nothing is capped.
    if( ( m_maxHeight >= 0 ) && ( m_minHeight > m_maxHeight ) )
     this.MaxHeight = m_minHeight;

    this.OnMinHeightChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the MinHeight property is changed." )]
  [Category( "Property Changed" )]
  public event System.EventHandler MinHeightChanged;

  protected virtual void OnMinHeightChanged( System.EventArgs e )
  {
   if( this.MinHeightChanged != null )
    this.MinHeightChanged( this, e );
  }

  #endregion

  #region MaxHeight Property

  [
  Description( "The maximum height of the header or footer section, in hundredths of an inch. A value of -1 indicates there is no maximum height." ),
  Category( "Appearance" ),
  DefaultValue( -1 ),
  Localizable( true ),
  Editor( "Xceed.Grid.Reporting.Design.UnitValueEditor, Xceed.Grid.v4.3,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6", typeof( System.Drawing.Design.UITypeEditor ) ),
  EndUserDisplayName( "Maximum Allowed Height" )
  ]
  public int MaxHeight
  {
   get
   {
    return m_maxHeight;
   }

   // Accepts -1 (no maximum) or any non-negative value; anything below -1 throws before storing.
   set
   {
    if( m_maxHeight == value )
     return;

    // Validate value
    if( value < -1 )
     throw new System.ArgumentOutOfRangeException( "MaxHeight", value, "MaxHeight must be greater than or equal to -1." );

    m_maxHeight = value;
    // With MinHeight 40, setting MaxHeight to 25 lowers MinHeight to 25 through its setter,
    // raising MinHeightChanged before MaxHeightChanged. Setting -1 leaves MinHeight alone.
    if( ( m_maxHeight >= 0 ) && ( m_maxHeight < m_minHeight ) )
     this.MinHeight = m_maxHeight;

    this.OnMaxHeightChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the MaxHeight property is changed." )]
  [Category( "Property Changed" )]
  public event System.EventHandler MaxHeightChanged;

  protected virtual void OnMaxHeightChanged( System.EventArgs e )
  {
   if( this.MaxHeightChanged != null )
    this.MaxHeightChanged( this, e );
  }

  #endregion

  #region VerticalAlignment Property

  /// <summary>
  /// Starts at VerticalAlignment.Default, matching the DefaultValue attribute, and is serialized
  /// directly by XmlSerializer.
  /// </summary>
  [
  Description( "The vertical alignment of the header or footer section's content." ),
  Category( "Appearance" ),
  Localizable( true ),
  DefaultValue( typeof( VerticalAlignment ), "Default" ),
  EndUserDisplayName( "Vertical Alignment" )
  ]
  public VerticalAlignment VerticalAlignment
  {
   get
   {
    return m_verticalAlignment;
   }

   // Raises VerticalAlignmentChanged only when the alignment differs.
   set
   {
    if( m_verticalAlignment == value )
     return;

    m_verticalAlignment = value;
    this.OnVerticalAlignmentChanged( System.EventArgs.Empty );
   }
  }

  [Description( "Raised when the value of the VerticalAlignment property is changed" )]
  [Category( "Property Changed" )]
  public event System.EventHandler VerticalAlignmentChanged;

  protected virtual void OnVerticalAlignmentChanged( System.EventArgs e )
  {
   if( this.VerticalAlignmentChanged != null )
    this.VerticalAlignmentChanged( this, e );
  }

  #endregion

  #region ICustomTypeDescriptor Implementation

  /// <summary>
  /// Passing true tells TypeDescriptor to ignore this ICustomTypeDescriptor. Without it, the call
  /// would come back into this method and recurse without end; the other members pass true for the
  /// same reason.
  /// </summary>
  System.ComponentModel.TypeConverter System.ComponentModel.ICustomTypeDescriptor.GetConverter()
  {
   return TypeDescriptor.GetConverter( this, true );
  }

  System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents( System.Attribute[] attributes )
  {
   return TypeDescriptor.GetEvents( this, attributes, true );
  }

  System.ComponentModel.EventDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetEvents()
  {
   return TypeDescriptor.GetEvents( this, true );
  }

  string System.ComponentModel.ICustomTypeDescriptor.GetComponentName()
  {
   return TypeDescriptor.GetComponentName( this, true );
  }

  /// <summary>
  /// Every property descriptor, wrapped or not, acts on this instance itself.
  /// </summary>
  object System.ComponentModel.ICustomTypeDescriptor.GetPropertyOwner( System.ComponentModel.PropertyDescriptor pd )
  {
   return this;
  }

  System.ComponentModel.AttributeCollection System.ComponentModel.ICustomTypeDescriptor.GetAttributes()
  {
   return TypeDescriptor.GetAttributes( this, true );
  }

  /// <summary>
  /// Keeps the attribute filtering and order of the standard descriptors and wraps each in
  /// EndUserPropertyDescriptor, so the returned collection has the same count under end-user names
  /// and browsability.
  /// </summary>
  System.ComponentModel.PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties( System.Attribute[] attributes )
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( this, attributes, true );
   PropertyDescriptorCollection userFriendlyProperties = new PropertyDescriptorCollection( null );

   foreach( PropertyDescriptor property in properties )
   {
    userFriendlyProperties.Add( new Xceed.Grid.Reporting.Design.EndUserPropertyDescriptor( property ) );
   }

   return userFriendlyProperties;
  }

  /// <summary>
  /// The unfiltered overload does the same wrapping, so both paths show the same property set.
  /// </summary>
  System.ComponentModel.PropertyDescriptorCollection System.ComponentModel.ICustomTypeDescriptor.GetProperties()
  {
   PropertyDescriptorCollection properties = TypeDescriptor.GetProperties( this, true );
   PropertyDescriptorCollection userFriendlyProperties = new PropertyDescriptorCollection( null );

   foreach( PropertyDescriptor property in properties )
   {
    userFriendlyProperties.Add( new Xceed.Grid.Reporting.Design.EndUserPropertyDescriptor( property ) );
   }

   return userFriendlyProperties;
  }

  /// <summary>
  /// The remaining members defer to the standard reflection-based TypeDescriptor results for this
  /// instance.
  /// </summary>
  object System.ComponentModel.ICustomTypeDescriptor.GetEditor( System.Type editorBaseType )
  {
   return TypeDescriptor.GetEditor( this, editorBaseType, true );
  }

  System.ComponentModel.PropertyDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultProperty()
  {
   return TypeDescriptor.GetDefaultProperty( this, true );
  }

  System.ComponentModel.EventDescriptor System.ComponentModel.ICustomTypeDescriptor.GetDefaultEvent()
  {
   return TypeDescriptor.GetDefaultEvent( this, true );
  }

  string System.ComponentModel.ICustomTypeDescriptor.GetClassName()
  {
   return TypeDescriptor.GetClassName( this, true );
  }

  #endregion
 }
}
