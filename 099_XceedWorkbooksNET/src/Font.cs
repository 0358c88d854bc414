/*
 * Holds one set of font attributes for a cell style and keeps them in line with a workbook-wide
 * default. A new Font starts from Style.DefaultFont when one exists, otherwise from built-in
 * constants. Every public setter refuses changes on a readonly instance and reports the old and
 * new value through OnPropertyChanged. SetProperty routes a change, named by one of the
 * property-name constants, to the matching setter, while SetProperties, Merge and UpdateFromFont
 * write fields directly. Clone and AsReadOnly produce copies, and the underline-type helpers
 * convert between the enum and its lower-camel string form.
 */
using System;
using System.IO;
using Xceed.Drawing;
using Xceed.Workbooks.NET;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Represents all font attributes (font name, font size, color, and so on) for a data range.
  /// </summary>
  public class Font : StyleBase<IReadonlyFont>, IReadonlyFont
  {
    /// <summary>
    /// Only the name, size, theme color and underline type get defaults here. The boolean flags
    /// start false and Color starts null, so a fresh font uses a theme color rather than an
    /// explicit one.
    /// </summary>
    public Font()
    {
      if( Style.DefaultFont != null )
      {
        // Copying from Style.DefaultFont also copies its ThemeColor reference, which Merge later
        // relies on when it tests for reference equality.
        this.m_name = Style.DefaultFont.Name;
        this.m_size = Style.DefaultFont.Size;
        this.m_themeColor = Style.DefaultFont.ThemeColor;
        this.m_underlineType = Style.DefaultFont.UnderlineType;
      }
      else
      {
        // Default Excel values.
        this.m_name = DefaultFontName;
        this.m_size = DefaultFontSize;
        this.m_themeColor = DefaultThemeColor;
        this.m_underlineType = UnderlineType.Single;
      }
    }

    /// <summary>
    /// Used by Clone; the base constructor receives the source font and the requested readonly
    /// flag.
    /// </summary>
    private Font( Font baseFont, bool isReadonly = false )
      : base( baseFont, isReadonly )
    { }

    /// <summary>
    /// Gets or sets a value indicating whether the font is bold.
    /// </summary>
    public bool Bold
    {
      get
      {
        return m_bold;
      }
      set
      {
        // Every setter checks IsReadonly first, so a font marked readonly throws
        // InvalidDataException before any field changes.
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        bool oldValue = m_bold;
        m_bold = value;
        // The notification fires even when the new value equals the old one, because no comparison
        // is made.
        this.OnPropertyChanged( BoldProperty, oldValue, m_bold );
      }
    }

    /// <summary>
    /// Gets or sets a value representing the color of the font. This should be null when the color is determined by a theme, in order to return ThemeColor.
    /// Setting this property will likely cause ThemeColor to be set to null.
    /// </summary>
    public System.Nullable<Color> Color
    {
      get
      {
        return m_color;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Font!" );

        var oldColor = m_color;
        m_color = value;
        // Clearing m_themeColor stops an explicit color and a theme color from both being set
        // through the setters. Assigning null to Color therefore leaves both null.
        m_themeColor = null;
        this.OnPropertyChanged( ColorProperty, oldColor, m_color );
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the font is italic.
    /// </summary>
    public bool Italic
    {
      get
      {
        return m_italic;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        bool oldValue = m_italic;
        m_italic = value;
        this.OnPropertyChanged( ItalicProperty, oldValue, m_italic );
      }
    }

    /// <summary>
    /// Gets or sets the name of the font.
    /// </summary>
    public string Name
    {
      get
      {
        return m_name;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        string oldValue = m_name;
        m_name = value;
        this.OnPropertyChanged( NameProperty, oldValue, m_name );
      }
    }

    /// <summary>
    /// Gets or sets the size of the font (in points).
    /// </summary>
    public double Size
    {
      get
      {
        return m_size;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        // The range check runs on the raw value before rounding, so 0.9 throws while 409 is kept.
        if( value < 1 || value > 409 )
          throw new InvalidDataException( "Font size must be between 1 and 409 points." );

        double oldValue = m_size;
        // Rounds to the nearest half point. For example, 10.3 doubles to 20.6, rounds to 21 and is
        // stored as 10.5; 10.25 doubles to 20.5, which rounds away from zero to 21, also giving
        // 10.5.
        m_size = Math.Round( value * 2, MidpointRounding.AwayFromZero ) / 2;
        this.OnPropertyChanged( SizeProperty, oldValue, m_size );
      }
    }

    /// <summary>
    /// Gets or sets the Strikethrough.
    /// </summary>
    public bool Strikethrough
    {
      get
      {
        return m_strikethrough;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        bool oldValue = m_strikethrough;
        m_strikethrough = value;
        this.OnPropertyChanged( StrikethroughProperty, oldValue, m_strikethrough );
      }
    }

    /// <summary>
    /// Gets or sets the Subscript.
    /// </summary>
    public bool Subscript
    {
      get
      {
        return m_subscript;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        bool oldValue = m_subscript;
        m_subscript = value;
        this.OnPropertyChanged( SubscriptProperty, oldValue, m_subscript );
      }
    }

    /// <summary>
    /// Gets or sets the Superscript.
    /// </summary>
    public bool Superscript
    {
      get
      {
        return m_superscript;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        bool oldValue = m_superscript;
        m_superscript = value;
        this.OnPropertyChanged( SuperscriptProperty, oldValue, m_superscript );
      }
    }

    /// <summary>
    /// Gets or sets a value representing the color based on a theme and an optional tint or shade. This value is null when the Color of the font is set to an explicit value.
    /// Setting this property will likely cause Color to be set to null.
    /// </summary>
    public ThemeColor ThemeColor
    {
      get
      {
        return m_themeColor;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Font!" );

        var oldValue = m_themeColor;
        m_themeColor = value;
        // Mirrors the Color setter: choosing a theme color drops any explicit color, and assigning
        // null leaves both null.
        m_color = null;
        this.OnPropertyChanged( ThemeColorProperty, oldValue, m_themeColor );
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the font is underlined.
    /// </summary>
    public bool Underline
    {
      get
      {
        return m_underline;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        bool oldValue = m_underline;
        m_underline = value;
        this.OnPropertyChanged( UnderlineProperty, oldValue, m_underline );
      }
    }

    /// <summary>
    /// Gets or sets how the font is underlined.
    /// </summary>
    public UnderlineType UnderlineType
    {
      get
      {
        return m_underlineType;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify an readonly Font!" );

        var oldValue = m_underlineType;
        m_underlineType = value;
        this.OnPropertyChanged( UnderlineTypeProperty, oldValue, m_underlineType );
      }
    }

    public override bool Equals( object obj )
    {
      var font = obj as Font;
      if( font == null )
        return false;

      // This double condition check is there because both Color and ThemeColor cannot evaluate to null - they cannot have the same value.
      // (one has to be non-null at any given time).

      if( m_color != null && font.m_color == null ||
          m_color == null && font.m_color != null )
        return false;

      // Same null-ness test for the theme color; after these two checks, each pair is either both
      // null or both set.
      if( m_themeColor == null && font.m_themeColor != null ||
        m_themeColor != null && font.m_themeColor == null )
        return false;

      // Because null-ness now matches, the null guards pass only when both sides are null.
      // Otherwise colors compare by ARGB value, so two Color values with the same ARGB count as
      // equal, and theme colors compare with their own Equals.
      return m_bold.Equals( font.m_bold ) &&
        ( m_color == null || font.m_color == null || m_color.Value.ToArgb().Equals( font.m_color.Value.ToArgb() ) ) &&
        ( m_themeColor == null || font.m_themeColor == null || m_themeColor.Equals( font.m_themeColor ) ) &&
        m_italic.Equals( font.m_italic ) &&
        m_name == font.m_name &&
        m_size.Equals( font.m_size ) &&
        m_strikethrough.Equals( font.m_strikethrough ) &&
        m_subscript.Equals( font.m_subscript ) &&
        m_superscript.Equals( font.m_superscript ) &&
        m_underline.Equals( font.m_underline ) &&
        m_underlineType.Equals( font.m_underlineType );
    }

    public override int GetHashCode()
    {
      // Combines every field with XOR; a null color or a null theme color contributes zero.
      return m_bold.GetHashCode()
        ^ ( m_color != null ? m_color.GetHashCode() : 0 )
        ^ ( m_themeColor != null ? m_themeColor.GetHashCode() : 0 )
        ^ m_italic.GetHashCode()
        ^ m_name.GetHashCode()
        ^ m_size.GetHashCode()
        ^ m_strikethrough.GetHashCode()
        ^ m_subscript.GetHashCode()
        ^ m_superscript.GetHashCode()
        ^ m_underline.GetHashCode()
        ^ m_underlineType.GetHashCode();
    }

    /// <summary>
    /// Produces the attribute spelling for each of the four underline types;
    /// GetUnderlineTypeFromString is its exact inverse, and any other enum value throws.
    /// </summary>
    internal static string GetUnderlineTypeAsString( UnderlineType underlineType )
    {
      switch( underlineType )
      {
      case UnderlineType.Single:
        return "single";
      case UnderlineType.Double:
        return "double";
      case UnderlineType.SingleAccounting:
        return "singleAccounting";
      case UnderlineType.DoubleAccounting:
        return "doubleAccounting";
      default:
        throw new InvalidDataException( "Unknown Font underlineType" );
      }
    }

    /// <summary>
    /// Matching is case-sensitive, so "Single" throws; a null string also falls to the default
    /// branch and throws.
    /// </summary>
    internal static UnderlineType GetUnderlineTypeFromString( string underlineType )
    {
      switch( underlineType )
      {
      case "single":
        return UnderlineType.Single;
      case "double":
        return UnderlineType.Double;
      case "singleAccounting":
        return UnderlineType.SingleAccounting;
      case "doubleAccounting":
        return UnderlineType.DoubleAccounting;
      default:
        throw new InvalidDataException( "Unknown Font underlineType" );
      }
    }

    /// <summary>
    /// Copies all eleven fields straight from the source, skipping the readonly check, the size
    /// rounding and the change notifications. A null source leaves this font unchanged.
    /// </summary>
    internal override void SetProperties( IReadonlyFont baseFont, bool isReadonly = false )
    {
      if( baseFont == null )
        return;

      m_bold = baseFont.Bold;
      m_color = baseFont.Color;
      m_themeColor = baseFont.ThemeColor;
      m_italic = baseFont.Italic;
      m_name = baseFont.Name;
      m_size = baseFont.Size;
      m_strikethrough = baseFont.Strikethrough;
      m_subscript = baseFont.Subscript;
      m_superscript = baseFont.Superscript;
      m_underline = baseFont.Underline;
      m_underlineType = baseFont.UnderlineType;
    }

    /// <summary>
    /// Dispatches on the property-name constants through the public setters, so readonly checks,
    /// size validation and notifications all apply. A value of the wrong type fails on the cast,
    /// and an unknown name throws.
    /// </summary>
    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      switch( propertyName )
      {
      case Font.BoldProperty:
        this.Bold = ( bool )newPropertyValue;
        break;

      case Font.ColorProperty:
        this.Color = ( Color? )newPropertyValue;
        break;

      case Font.ItalicProperty:
        this.Italic = ( bool )newPropertyValue;
        break;

      case Font.NameProperty:
        this.Name = ( string )newPropertyValue;
        break;

      case Font.SizeProperty:
        this.Size = ( double )newPropertyValue;
        break;

      case Font.StrikethroughProperty:
        this.Strikethrough = ( bool )newPropertyValue;
        break;

      case Font.SubscriptProperty:
        this.Subscript = ( bool )newPropertyValue;
        break;

      case Font.SuperscriptProperty:
        this.Superscript = ( bool )newPropertyValue;
        break;

      case Font.UnderlineProperty:
        this.Underline = ( bool )newPropertyValue;
        break;

      case Font.UnderlineTypeProperty:
        this.UnderlineType = ( UnderlineType )newPropertyValue;
        break;

      // The key for this case is "FontThemeColor", not the property's own name.
      case Font.ThemeColorProperty:
        this.ThemeColor = ( ThemeColor )newPropertyValue;
        break;

      default:
        throw new InvalidDataException( "PropertyName is unknown." );
      };
    }

    /// <summary>
    /// Fills in attributes from another font only where this one still looks unset: false flags, a
    /// null color, or a name, size or underline type equal to Style.DefaultFont's. For example,
    /// bold false here and true in the argument ends up true, while bold true here stays true.
    /// Fields are written directly, bypassing readonly checks and notifications.
    /// </summary>
    internal override void Merge( IReadonlyFont font )
    {
      if( !this.Bold )
        m_bold = font.Bold;

      if( this.Color == null )
        m_color = font.Color;

      if( !this.Italic )
        m_italic = font.Italic;

      if( this.Name == Style.DefaultFont.Name )
        m_name = font.Name;

      if( this.Size == Style.DefaultFont.Size )
        m_size = font.Size;

      if( !this.Strikethrough )
        m_strikethrough = font.Strikethrough;

      if( !this.Subscript )
        m_subscript = font.Subscript;

      if( !this.Superscript )
        m_superscript = font.Superscript;

      // This uses reference equality, not Equals: a theme color counts as unset only when it is
      // the very instance taken from Style.DefaultFont, as the default constructor copies it.
      if( object.ReferenceEquals( this.ThemeColor, Style.DefaultFont.ThemeColor ) )
        m_themeColor = font.ThemeColor;

      if( !this.Underline )
        m_underline = font.Underline;

      if( this.UnderlineType == Style.DefaultFont.UnderlineType )
        m_underlineType = font.UnderlineType;
    }

    /// <summary>
    /// Builds a separate Font through the private constructor, passing the requested readonly state
    /// to the base.
    /// </summary>
    internal Font Clone( bool isReadonly )
    {
      return new Font( this, isReadonly );
    }

    /// <summary>
    /// Returns a copy requested as readonly, so the caller never receives this writable instance.
    /// </summary>
    internal IReadonlyFont AsReadOnly()
    {
      return this.Clone( true );
    }

    internal void UpdateFromFont( IReadonlyFont baseFont )
    {
      this.SetProperties( baseFont, false );
    }

    /// <summary>
    /// Explicit interface implementation; cloning through IReadonlyFont always asks for a writable
    /// copy.
    /// </summary>
    Font IReadonlyFont.Clone()
    {
      return this.Clone( isReadonly : false );
    }

    /// <summary>
    /// Used by the default constructor only when Style.DefaultFont is null.
    /// </summary>
    internal const string DefaultFontName = "Calibri";

    /// <summary>
    /// These are the property-name keys passed to OnPropertyChanged and accepted by SetProperty.
    /// The theme color key carries a "Font" prefix.
    /// </summary>
    internal const string BoldProperty = "Bold";
    internal const string ColorProperty = "Color";
    internal const string ItalicProperty = "Italic";
    internal const string NameProperty = "Name";
    internal const string SizeProperty = "Size";
    internal const string StrikethroughProperty = "Strikethrough";
    internal const string SubscriptProperty = "Subscript";
    internal const string SuperscriptProperty = "Superscript";
    internal const string UnderlineProperty = "Underline";
    internal const string UnderlineTypeProperty = "UnderlineType";
    internal const string ThemeColorProperty = "FontThemeColor";

    const double DefaultFontSize = 11D;
    const UnderlineType DefaultFontUnderlineType = UnderlineType.Single;
    /// <summary>
    /// A single shared instance, so every font built without Style.DefaultFont starts with the same
    /// ThemeColor reference.
    /// </summary>
    static ThemeColor DefaultThemeColor = new ThemeColor( ThemeColorType.Text1, 0 );

    double m_size;
    string m_name;
    bool m_bold;
    bool m_italic;
    bool m_strikethrough;
    bool m_subscript;
    bool m_superscript;
    bool m_underline;
    /// <summary>
    /// The setters clear one of m_color and m_themeColor when the other is assigned, but
    /// SetProperties and Merge copy both as given.
    /// </summary>
    Color? m_color;
    ThemeColor m_themeColor;
    UnderlineType m_underlineType;

  }
}
