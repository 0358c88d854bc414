/*
 * Holds the formatting of a workbook cell (number format, alignment, font, fill, borders,
 * protection and builtin style type) and fills it from the parsed spreadsheet styles XML. Each
 * public setter refuses changes on a readonly instance, moves change handlers from the old part
 * object to the new one, and raises a change event carrying the old and new values. Events raised
 * by the parts themselves are forwarded unchanged. Update resolves one cell format against its
 * parent format. Merge and MergeStyles combine two styles, and the receiver wins wherever it is
 * non-default. Static helpers classify number format ids and infer a cell's data type from its
 * format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Instances are created blank through the internal constructor or copied from another style
  /// through the private one, which the base class fills through SetProperties.
  /// </summary>
  public class Style : StyleBase<IReadonlyStyle>, IReadonlyStyle
  {
    /// <summary>
    /// The CustomFormat setter resets the id to this value, and Merge treats it as meaning that no
    /// number format is set.
    /// </summary>
    internal static readonly int DefaultGeneralPredefinedFormat = 0;
    /// <summary>
    /// Ids 14 and 22 are the two entries of DefaultPredefinedNumberFormat built from the culture's
    /// short date pattern.
    /// </summary>
    internal static readonly int DefaultDatePredefinedFormat = 14;
    internal static readonly int DefaultDateTimePredefinedFormat = 22;
    /// <summary>
    /// GetDataTypeFromFormat reports TimeSpan for a style whose custom format equals this string
    /// exactly.
    /// </summary>
    internal static string DefaultTimeSpanCustomFormat = @"hh\:mm\:ss";
    internal static readonly Alignment DefaultAlignment = new Alignment( HorizontalAlignment.General, VerticalAlignment.Bottom );
    /// <summary>
    /// Day zero of OLE Automation dates, from which serial date numbers count.
    /// </summary>
    internal static readonly DateTime DefaultOLEDate = new DateTime(1899, 12, 30);
    internal static readonly Protection DefaultProtection = new Protection();
    /// <summary>
    /// Both start null. While they are null, InitProperties falls back to new Font and Fill
    /// objects, and Reset assigns null parts.
    /// </summary>
    internal static IReadonlyFont DefaultFont = null;
    internal static IReadonlyFill DefaultFill = null;
    /// <summary>
    /// Maps each predefined number format id to its format string; the keys are exactly the ids
    /// accepted by IsPredefinedFormatNumberId. Entries 14 and 22 are read from the culture that is
    /// current when the type is initialized, so they follow that culture rather than a fixed
    /// pattern.
    /// </summary>
    internal static readonly Dictionary<int, string> DefaultPredefinedNumberFormat = new Dictionary<int, string>
    {
      { 0, "General" },
      { 1, "0" },
      { 2, "0.00" },
      { 3, "#,##0" },
      { 4, "#,##0.00" },
      { 9, "0%" },
      { 10, "0.00%" },
      { 11, "0.00E+00" },
      { 12, "# ?/?" },
      { 13, "# ??/??" },
      { 14, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern },
      { 15, "d-mmm-yy" }, 
      { 16, "d-mmm" }, 
      { 17, "mmm-yy" },
      { 18, "h:mm AM/PM" }, 
      { 19, "h:mm:ss AM/ PM" }, 
      { 20, "h:mm" }, 
      { 21, "h:mm:ss" }, 
      { 22, CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " h:mm" }, 
      { 37, "#,##0 ;(#,##0)" },
      { 38, "#,##0 ;[Red](#,##0)" }, 
      { 39, "#,##0.00;(#,##0.00)" }, 
      { 40, "#,##0.00;[Red](#,##0.00)" },
      { 45, "mm:ss" },
      { 46, "[h]:mm:ss" }, 
      { 47, "mmss.0" }, 
      { 48, "##0.0E+0" }, 
      { 49, "@" }
    };

    /// <summary>
    /// Property names carried by change events and accepted by SetProperty.
    /// </summary>
    internal const string CustomFormatProperty = "CustomFormat";
    internal const string PredefinedNumberFormatIdProperty = "PredefinedNumberFormatId";
    internal const string AlignmentProperty = "Alignment";
    internal const string FontProperty = "Font";
    internal const string FillProperty = "Fill";
    internal const string BordersProperty = "Borders";
    internal const string ProtectionProperty = "Protection";
    internal const string BuiltinTypeProperty = "BuiltinType";

    /// <summary>
    /// CustomFormat and PredefinedNumberFormatId exclude each other through their setters: setting
    /// one resets the other to empty or to id 0.
    /// </summary>
    private string m_customFormat;
    private int m_predefinedNumberFormatId;
    private Alignment m_alignment;
    private Font m_font;
    private Fill m_fill;
    private BorderCollection m_borders;
    private Protection m_protection;
    private BuiltinStyleType m_builtinType;
    /// <summary>
    /// Cleared only while InitProperties builds the initial state, so construction raises no change
    /// events.
    /// </summary>
    private bool m_raiseEvents = true;

    internal Style()
    {
      // Sets every part to a fresh default without raising events.
      InitProperties();
    }

    /// <summary>
    /// The base constructor copies baseStyle through SetProperties and only then marks the copy
    /// readonly.
    /// </summary>
    private Style( Style baseStyle, bool isReadonly = false ) : base( baseStyle, isReadonly ) { }

    /// <summary>
    /// Replacing the alignment moves the change handler from the old object to the new one, so
    /// later edits made directly on the Alignment object still reach this style's listeners.
    /// </summary>
    public Alignment Alignment
    {
      get
      {
        return m_alignment;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_alignment != value )
        {
          Alignment oldValue = m_alignment;

          if( m_alignment != null )
            m_alignment.PropertyChanged -= AlignmentChanged;

          m_alignment = value;

          if( m_alignment != null )
            m_alignment.PropertyChanged += AlignmentChanged;

          if( m_raiseEvents )
            this.OnPropertyChanged( AlignmentProperty, oldValue, m_alignment );
        }
      }
    }

    public BuiltinStyleType BuiltinType
    {
      get
      {
        return m_builtinType;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        // When the type changes, the preset's parts are written before BuiltinType's own event.
        // Alignment, fill, font and borders raise their own events; the number format fields do
        // not.
        if( m_builtinType != value )
        {
          BuiltinStyleType oldValue = m_builtinType;
          m_builtinType = value;
          // Applies copies of the preset's parts through their setters, so no preset object is
          // shared between styles.
          this.ApplyBuiltinStyle( m_builtinType );

          if( m_raiseEvents )
            this.OnPropertyChanged( BuiltinTypeProperty, oldValue, m_builtinType );
        }
      }
    }

    public BorderCollection Borders
    {
      get
      {
        return m_borders;
      }
      // Callers outside the class cannot replace the collection, only edit its contents.
      private set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_borders != value )
        {
          BorderCollection oldValue = m_borders;

          if( m_borders != null )
          {
            m_borders.PropertyChanged -= BordersChanged;
            // RemoveAll runs only after this style's handler is detached, so clearing the outgoing
            // collection raises nothing on this style.
            m_borders.RemoveAll();
          }

          m_borders = value;

          if( m_borders != null )
            m_borders.PropertyChanged += BordersChanged;


          if( m_raiseEvents )
            this.OnPropertyChanged( BordersProperty, oldValue, m_borders );
        }
      }
    }

    public string CustomFormat
    {
      get
      {
        return m_customFormat;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_customFormat != value )
        {
          string oldValue = m_customFormat;
          m_customFormat = value;
          // No separate event is raised for the id. For example, setting "0.000" on a style with
          // id 10 leaves id 0 and CustomFormat "0.000".
          m_predefinedNumberFormatId = DefaultGeneralPredefinedFormat;

          if( m_raiseEvents )
            this.OnPropertyChanged( CustomFormatProperty, oldValue, m_customFormat );
        }
      }
    }

    public Fill Fill
    {
      get
      {
        return m_fill;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_fill != value )
        {
          Fill oldValue = m_fill;

          if( m_fill != null )
            m_fill.PropertyChanged -= FillChanged;

          m_fill = value;

          if( m_fill != null )
            m_fill.PropertyChanged += FillChanged;

          if( m_raiseEvents )
            this.OnPropertyChanged( FillProperty, oldValue, m_fill );
        }
      }
    }

    public Font Font
    {
      get
      {
        return m_font;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_font != value )
        {
          Font oldValue = m_font;

          if( m_font != null )
            m_font.PropertyChanged -= FontChanged;

          m_font = value;

          if( m_font != null )
            m_font.PropertyChanged += FontChanged;

          if( m_raiseEvents )
            this.OnPropertyChanged( FontProperty, oldValue, m_font );
        }
      }
    }

    public int PredefinedNumberFormatId
    {
      get
      {
        return m_predefinedNumberFormatId;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_predefinedNumberFormatId != value )
        {
          int oldValue = m_predefinedNumberFormatId;
          m_predefinedNumberFormatId = value;
          // The custom format is emptied without its own event, so after either setter the two
          // fields never both hold a value.
          m_customFormat = string.Empty;

          if( m_raiseEvents )
            this.OnPropertyChanged( PredefinedNumberFormatIdProperty, oldValue, m_predefinedNumberFormatId );
        }
      }
    }

    public Protection Protection
    {
      get
      {
        return m_protection;
      }
      set
      {
        if( this.IsReadonly() )
          throw new InvalidDataException( "You are trying to modify a readonly Style!" );

        if( m_protection != value )
        {
          Protection oldValue = m_protection;

          if( m_protection != null )
            m_protection.PropertyChanged -= ProtectionChanged;

          m_protection = value;
          if( m_protection != null )
            m_protection.PropertyChanged += ProtectionChanged;


          if( m_raiseEvents )
            this.OnPropertyChanged( ProtectionProperty, oldValue, m_protection );
        }
      }
    }

    /// <summary>
    /// Two styles match when their number format id and builtin type are equal and each other part
    /// is equal. A part that is null on either side, or a custom format null on either side, counts
    /// as a match. For example, a style with a null Font equals one with a bold Font if everything
    /// else agrees.
    /// </summary>
    public override bool Equals( object obj )
    {
      Style styleToCompare = obj as Style;

      if( styleToCompare == null )
        return false;

      return ( m_customFormat != null && styleToCompare.m_customFormat != null ? m_customFormat.Equals( styleToCompare.m_customFormat ) : true ) &&
             ( m_predefinedNumberFormatId.Equals( styleToCompare.m_predefinedNumberFormatId ) ) &&
             ( m_builtinType.Equals( styleToCompare.m_builtinType ) ) &&
             ( m_alignment != null && styleToCompare.m_alignment != null ? m_alignment.Equals( styleToCompare.m_alignment ) : true ) && // default
             ( m_borders != null && styleToCompare.m_borders != null ? m_borders.Equals( styleToCompare.m_borders ) : true ) && // default
             ( m_font != null && styleToCompare.m_font != null ? m_font.Equals( styleToCompare.m_font ) : true ) && // default
             ( m_fill != null && styleToCompare.m_fill != null ? m_fill.Equals( styleToCompare.m_fill ) : true ) &&// default
             ( m_protection != null && styleToCompare.m_protection != null ? m_protection.Equals( styleToCompare.m_protection ) : true );// default

    }

    /// <summary>
    /// XORs the hashes of all parts, with null parts contributing 0.
    /// </summary>
    public override int GetHashCode()
    {
        return
            ( m_alignment != null ? m_alignment.GetHashCode() : 0 ) ^
            ( m_fill != null ? m_fill.GetHashCode() : 0 ) ^
            ( m_font != null ? m_font.GetHashCode() : 0 ) ^
            ( m_borders != null ? m_borders.GetHashCode() : 0 ) ^
            ( m_customFormat != null ? m_customFormat.GetHashCode() : 0 ) ^
            ( m_predefinedNumberFormatId.GetHashCode() ) ^
            ( m_builtinType.GetHashCode() ) ^
            ( m_protection != null ? m_protection.GetHashCode() : 0 );
    }

    /// <summary>
    /// Unlike construction, this rebuild raises a change event for each property whose value
    /// actually changes.
    /// </summary>
    public void RevertToDefault()
    {
      this.InitProperties( true );
    }

    /// <summary>
    /// Ids 0-4, 9-22, 37-40 and 45-49 are the keys of DefaultPredefinedNumberFormat. Any other id,
    /// such as 5 or 164, must be resolved through the workbook's own number format list.
    /// </summary>
    internal static bool IsPredefinedFormatNumberId( int numberToTest )
    {
      if( ( numberToTest >= 0 && numberToTest <= 4 ) ||
          ( numberToTest >= 9 && numberToTest <= 22 ) ||
          ( numberToTest >= 37 && numberToTest <= 40 ) ||
          ( numberToTest >= 45 && numberToTest <= 49 ) )
        return true;
      else
        return false;
    }

    /// <summary>
    /// Date ids are 14-22 and 45-47; this is the same test as the private
    /// IsPredefinedDateFormatNumberId.
    /// </summary>
    internal static bool IsPredefinedFormatDateId( int numberToTest )
    {
      return ( numberToTest >= 14 && numberToTest <= 22 ) ||
          ( numberToTest >= 45 && numberToTest <= 47 );
    }

    /// <summary>
    /// Checks run in order. The TimeSpan test comes first because id 21 also lies in the date range
    /// 14-22 and would otherwise be classed as DateTime. Examples: custom "[h]:mm" keeps "h:mm"
    /// after literal removal and yields DateTime; "0.00 \"days\"" reduces to "0.00 " and yields
    /// Number; "[Red]0.00" drops the colour section and yields Number.
    /// </summary>
    internal static DataType GetDataTypeFromFormat( IReadonlyStyle style )
    {
      if( style.CustomFormat == DefaultTimeSpanCustomFormat || style.PredefinedNumberFormatId == 21 )
        return DataType.TimeSpan;

      if( IsPredefinedDateFormatNumberId( style.PredefinedNumberFormatId ) )
        return DataType.DateTime;

      if( !string.IsNullOrEmpty( style.CustomFormat ) )
      {
        // Any of these letters in a custom format means a date. Quoted literals, escaped
        // characters and bracketed sections other than elapsed time are ignored.
        char[] dateTimeValues = new char[] { 'y', 'm', 'd', 'h', 's' };

        if( RemoveLiteralText( style.CustomFormat ).ToLower().Any( c => dateTimeValues.Contains( c ) ) )
          return DataType.DateTime;
      }

      return DataType.Number;

    }

    /// <summary>
    /// A single non-null input is cloned. With two inputs, style1's clone absorbs style2 through
    /// Merge, so style1 wins wherever its part is non-default. Two nulls give null.
    /// </summary>
    internal static Style MergeStyles( IReadonlyStyle style1, IReadonlyStyle style2 )
    {
      if( style1 == null && style2 == null )
        return null;

      if( style1 == null )
        return style2.Clone();

      if( style2 == null )
        return style1.Clone();

      Style result = style1.Clone();
      result.Merge( style2 );
      return result;
    }

    /// <summary>
    /// Builds a cellStyle element in the workbook's main namespace that links xfId to a style name.
    /// Without an xfId null is returned, and an empty name writes xfId alone, without name or
    /// builtinId.
    /// </summary>
    internal static XElement CreateCellStyleFromXfIdAndName( string xfId, string name )
    {
      if( xfId == null )
        return null;

      XElement cellStyle = new XElement( XName.Get( "cellStyle", Workbook.s_mainNamespace.NamespaceName ) );
      cellStyle.SetAttributeValue( "xfId", xfId );
      if( !string.IsNullOrEmpty( name ) )
      {
        cellStyle.SetAttributeValue( "name", name );
        cellStyle.SetAttributeValue( "builtinId", BuiltinStyles.GetBuiltinIdFromString( name ) );
      }

      return cellStyle;
    }

    /// <summary>
    /// Runs from the base constructor before the readonly flag is stored, so these part setters do
    /// not throw even for a readonly copy. Parts are cloned with the same readonly flag, and the
    /// setters attach change handlers to the clones. The number format and builtin type go straight
    /// to their fields, so neither clears the other and no preset is reapplied.
    /// </summary>
    internal override void SetProperties( IReadonlyStyle baseStyle, bool isReadonly = false )
    {
      m_builtinType = baseStyle.BuiltinType;
      this.Alignment = baseStyle.Alignment != null ? baseStyle.Alignment.Clone( isReadonly ) : null;
      m_customFormat = baseStyle.CustomFormat ;
      m_predefinedNumberFormatId = baseStyle.PredefinedNumberFormatId;
      this.Font = baseStyle.Font != null ? baseStyle.Font.Clone( isReadonly ) : null;
      this.Fill = baseStyle.Fill != null ? baseStyle.Fill.Clone( isReadonly ) : null;
      this.Protection = baseStyle.Protection != null ? baseStyle.Protection.Clone( isReadonly ) : null;
      this.Borders = baseStyle.Borders != null ? baseStyle.Borders.Clone( isReadonly ) : null;
    }

    /// <summary>
    /// Top-level names go through the matching setter, and names of Alignment, Font, Fill and
    /// Protection members go to that part. Anything else is tried as a border property.
    /// </summary>
    internal override void SetProperty( string propertyName, object newPropertyValue )
    {
      switch( propertyName )
      {
        case CustomFormatProperty:
          this.CustomFormat = (string)newPropertyValue;
          return;
        case PredefinedNumberFormatIdProperty:
          this.PredefinedNumberFormatId = (int)newPropertyValue;
          return;
        case AlignmentProperty:
          this.Alignment = (Alignment)newPropertyValue;
          return;
        case FillProperty:
          this.Fill = (Fill)newPropertyValue;
          return;
        case FontProperty:
          this.Font = (Font)newPropertyValue;
          return;
        case ProtectionProperty:
          this.Protection = (Protection)newPropertyValue;
          return;
        case BordersProperty:
          this.Borders = (BorderCollection)newPropertyValue;
          return;
        // These names are routed to the current part object, which must not be null.
        case nameof( Alignment.Horizontal ):
        case nameof( Alignment.Vertical ):
        case nameof( Alignment.TextDirection ):
        case nameof( Alignment.IsTextWrapped ):
        case nameof( Alignment.RotationAngle ):
        case nameof( Alignment.IsShrinkToFit ):
        case nameof( Alignment.IndentLevel ):
          this.m_alignment.SetProperty( propertyName, newPropertyValue );
          return;
        case nameof( Font.Subscript ):
        case nameof( Font.Underline ):
        case nameof( Font.Bold ):
        case nameof( Font.Name ):
        case nameof( Font.Size ):
        case nameof( Font.Strikethrough ):
        case nameof( Font.UnderlineType ):
        case nameof( Font.Superscript ):
        case nameof( Font.Color ):
        case nameof( Font.Italic ):
        case Font.ThemeColorProperty:
          this.m_font.SetProperty( propertyName, newPropertyValue );
          return;
        case nameof( Fill.PatternStyle ):
        case nameof( Fill.PatternColor ):
        case nameof( Fill.BackgroundColor ):
        case nameof( Fill.BackgroundThemeColor ):
        case nameof( Fill.PatternThemeColor ):
          this.m_fill.SetProperty( propertyName, newPropertyValue );
          return;
        case nameof( Protection.HiddenFormula ):
        case nameof( Protection.Locked ):
          this.m_protection.SetProperty( propertyName, newPropertyValue );
          return;
        case BuiltinTypeProperty:
          this.BuiltinType = (BuiltinStyleType)newPropertyValue;
          return;
        default:
          // GetBorderProperty splits the name into a border key (Item1) and a member name (Item2).
          // The member "Border" replaces the whole border; any other member is set on the existing
          // border.
          var borderProp = BorderCollection.GetBorderProperty( propertyName );
          if( borderProp != null )
          {
            if( borderProp.Item2 == "Border" )
              Borders[borderProp.Item1] = newPropertyValue as Border;
            else
              Borders[borderProp.Item1].SetProperty( borderProp.Item2, newPropertyValue );
            return;
          }
          // Reached for a name that matches no case and is not recognized as a border property.
          throw new System.IO.InvalidDataException( "PropertyName is unknown." );
      }
    }

    /// <summary>
    /// Folds style into this one without overriding anything this style already sets. Each group is
    /// copied only while this side still holds its default; otherwise Alignment, Fill, Font,
    /// Protection and Borders are merged part by part.
    /// </summary>
    internal override void Merge( IReadonlyStyle style )
    {
      // The number format moves as a pair, and only when this style has none (empty custom format
      // and id 0). For example, this with id 0 and style with id 10 gives id 10, while this with
      // id 2 keeps 2.
      if( !string.IsNullOrEmpty( style.CustomFormat ) ||
        style.PredefinedNumberFormatId != Style.DefaultGeneralPredefinedFormat )
      {

        if( string.IsNullOrEmpty( this.CustomFormat ) &&
            this.PredefinedNumberFormatId == Style.DefaultGeneralPredefinedFormat )
        {
          this.m_customFormat = style.CustomFormat;
          this.m_predefinedNumberFormatId = style.PredefinedNumberFormatId;
        }
      }

      // Normal counts as no builtin type, so a non-Normal type from style is taken only while this
      // one is still Normal.
      if( style.BuiltinType != BuiltinStyleType.Normal && this.BuiltinType == BuiltinStyleType.Normal )
        this.m_builtinType = style.BuiltinType;

      // A border collection with no entries counts as unset on either side.
      if( style.Borders != null && style.Borders.Count > 0 )
      {
        if( this.Borders == null || this.Borders.Count == 0 )
          this.Borders = style.Borders.Clone( false );
        else
          this.Borders.Merge( style.Borders );
      }

      // Alignment, Fill, Font and Protection are read without null checks on both styles, so both
      // must have them set. A default part on this side is replaced by a clone of style's part;
      // otherwise the part-level Merge combines them.
      if( !style.Alignment.Equals( Style.DefaultAlignment ) )
      {
        if( this.Alignment.Equals( Style.DefaultAlignment ) )
          this.m_alignment = style.Alignment.Clone( false );
        else
          this.Alignment.Merge( style.Alignment );
      }

      if( !style.Fill.Equals( Style.DefaultFill ) )
      {
        if( this.Fill.Equals( Style.DefaultFill ) )
          this.m_fill = style.Fill.Clone( false );
        else
          this.Fill.Merge( style.Fill );
      }

      if( !style.Font.Equals( Style.DefaultFont ) )
      {
        if( this.Font.Equals( Style.DefaultFont ) )
          this.m_font = style.Font.Clone( false );
        else
          this.Font.Merge( style.Font );
      }

      if( !style.Protection.Equals( Style.DefaultProtection ) )
      {
        if( this.Protection.Equals( Style.DefaultProtection ) )
          this.m_protection = style.Protection.Clone( false );
        else
          this.Protection.Merge( style.Protection );
      }
    }
    
    /// <summary>
    /// Loads cell format number styleId from the parsed styles part; an id outside the cell format
    /// list changes nothing. The format's XfId names its parent in the cell style list, and each
    /// Set method below prefers the cell format's value and falls back to the parent's.
    /// </summary>
    internal void Update( XmlStyles xmlStyles, int styleId )
    {
      if( xmlStyles == null || styleId < 0 )
        return;

      var cellXfs = xmlStyles.CellXfsLoaded;

      if( styleId < cellXfs.Count )
      {
        var cellXFormat = cellXfs[styleId];

        XFormat cellStyleXFormat = null;

        var cellStyleXfs = xmlStyles.CellStyleXfsLoaded;

        // XfId is parsed without a guard, so every loaded cell format must carry a numeric XfId;
        // an index past the parent list leaves no parent.
        int cellStyleXfIndex = int.Parse( cellXFormat.XfId );

        if( cellStyleXfIndex < cellStyleXfs.Count )
          cellStyleXFormat = cellStyleXfs[cellStyleXfIndex];

        this.SetNumberFormatProperties( cellXFormat, cellStyleXFormat, xmlStyles.NumFmtsLoaded );
        this.SetAlignmentProperties( cellXFormat, cellStyleXFormat );
        this.SetFontProperties( cellXFormat, cellStyleXFormat, xmlStyles.FontsLoaded );
        this.SetFillProperties( cellXFormat, cellStyleXFormat, xmlStyles.FillsLoaded );
        this.SetProtectionProperties( cellXFormat, cellStyleXFormat );
        this.SetBorderProperties( cellXFormat, cellStyleXFormat, xmlStyles.BordersLoaded );
        // Runs last. When the type changes, its setter applies the preset's non-null parts over
        // those read above.
        this.SetBuiltinType( cellXFormat, xmlStyles.CellStylesLoaded );
      }
    }

    /// <summary>
    /// Parts are cloned for the copy; a readonly copy throws on every public setter.
    /// </summary>
    internal Style Clone( bool isReadOnly )
    {
        return new Style( this, isReadOnly );
    }

    internal IReadonlyStyle AsReadOnly()
    {
      return ( IReadonlyStyle )this.Clone( true );
    }

    /// <summary>
    /// Restores default formatting through the setters, so events are raised for changed values.
    /// Unlike InitProperties, it keeps the builtin type, and Font and Fill become null while
    /// DefaultFont and DefaultFill are null.
    /// </summary>
    internal void Reset()
    {
      this.CustomFormat = string.Empty;
      this.PredefinedNumberFormatId = Style.DefaultGeneralPredefinedFormat;
      this.Alignment = Style.DefaultAlignment.Clone( false );
      this.Font = Style.DefaultFont?.Clone();
      this.Fill = Style.DefaultFill?.Clone();
      this.Protection = Style.DefaultProtection.Clone( false );
      this.Borders = new BorderCollection();
    }

    private static bool IsPredefinedDateFormatNumberId( int numberToTest )
    {
      return ( ( numberToTest >= 14 && numberToTest <= 22 ) ||
          ( numberToTest >= 45 && numberToTest <= 47 ) );
    }

    /// <summary>
    /// Strips the parts of a format code that cannot signal a date: text in double quotes (to the
    /// end if unclosed), the character after a backslash, underscore or asterisk, and bracketed
    /// sections such as colours. A bracketed section made only of h, m and s, such as [hh], is kept
    /// without brackets as elapsed time. Example: "[Red]d \"day\"" becomes "d ". A '[' with no
    /// later ']' stays as an ordinary character.
    /// </summary>
    private static string RemoveLiteralText( string format )
    {
      var result = new StringBuilder();
      for( int i = 0; i < format.Length; i++ )
      {
        char c = format[ i ];
        if( c == '"' )
        {
          int end = format.IndexOf( '"', i + 1 );
          i = ( end < 0 ) ? format.Length : end;
        }
        else if( c == '\\' || c == '_' || c == '*' )
        {
          // Skips the escaped or padding character; the loop's own increment then moves past it.
          i++;
        }
        else if( c == '[' && format.IndexOf( ']', i + 1 ) >= 0 )
        {
          int end = format.IndexOf( ']', i + 1 );
          string section = format.Substring( i + 1, end - i - 1 );
          if( section.Length > 0 && section.ToLower().All( ch => ch == 'h' || ch == 'm' || ch == 's' ) )
            result.Append( section );
          i = end;
        }
        else
        {
          result.Append( c );
        }
      }
      return result.ToString();
    }

    /// <summary>
    /// m_raiseEvents takes the argument for the duration and is restored to true afterwards.
    /// PredefinedNumberFormatId is set before CustomFormat, whose setter resets the id to 0 anyway,
    /// leaving an empty custom format and id 0.
    /// </summary>
    private void InitProperties( bool raiseEvents = false )
    {
      m_raiseEvents = raiseEvents;
      this.Alignment = new Alignment();

      this.Fill = Style.DefaultFill != null ?
              Style.DefaultFill.Clone() :
              new Fill();

      this.Font = Style.DefaultFont != null ?
              Style.DefaultFont.Clone() :
              new Font();

      this.Protection = new Protection();
      this.Borders = new BorderCollection();
      this.PredefinedNumberFormatId = Style.DefaultGeneralPredefinedFormat;
      this.CustomFormat = string.Empty;
      this.BuiltinType = Workbooks.NET.BuiltinStyleType.Normal;

      m_raiseEvents = true;
    }

    /// <summary>
    /// The id is the cell format's NumFmtId unless it is missing or ApplyNumberFormat is "0";
    /// otherwise the parent's under the same test; otherwise 0. A predefined id is stored as is.
    /// Example: cell NumFmtId "164" with ApplyNumberFormat "1" is not predefined, so the entry
    /// under "164" supplies CustomFormat.
    /// </summary>
    private void SetNumberFormatProperties( XFormat cellXFormat, XFormat cellStyleXFormat, Dictionary<string, NumFormat> numberFormats )
    {
      int numberFormatID = !string.IsNullOrEmpty( cellXFormat.NumFmtId ) && ( cellXFormat.ApplyNumberFormat != "0" ) ?
                                        int.Parse( cellXFormat.NumFmtId ) : cellStyleXFormat != null &&
                                        !string.IsNullOrEmpty( cellStyleXFormat.NumFmtId ) && ( cellStyleXFormat.ApplyNumberFormat != "0" ) ?
                                        int.Parse( cellStyleXFormat.NumFmtId ) : 0;

      if( !Style.IsPredefinedFormatNumberId( numberFormatID ) )
      {
        NumFormat numberFormat;
        // The lookup uses the chosen id, whether it came from the cell or the parent format; an
        // unknown id leaves the format untouched.
        if( numberFormats.TryGetValue( numberFormatID.ToString( CultureInfo.InvariantCulture ), out numberFormat ) )
          this.CustomFormat = numberFormat.FormatCode;
      }
      else
      {
        this.PredefinedNumberFormatId = numberFormatID;
      }
    }

    /// <summary>
    /// Takes the cell format's alignment when it is non-default and applied, otherwise the parent's
    /// under the same test, otherwise the default. A default result leaves the current alignment as
    /// it is rather than resetting it.
    /// </summary>
    private void SetAlignmentProperties( XFormat cellXFormat, XFormat cellStyleXFormat )
    {
      Alignment alignment = !cellXFormat.Alignment.Equals( Style.DefaultAlignment ) && ( cellXFormat.ApplyAlignment != "0" ) ?
                                  cellXFormat.Alignment : cellStyleXFormat != null &&
                                  !cellStyleXFormat.Alignment.Equals( Style.DefaultAlignment ) && ( cellStyleXFormat.ApplyAlignment != "0" ) ?
                                  cellStyleXFormat.Alignment : Style.DefaultAlignment;

      // The chosen value is assigned when it differs from the default.
      if( !alignment.Equals( Style.DefaultAlignment ) )
        this.Alignment = alignment;
    }

    /// <summary>
    /// The same cell-then-parent choice as for number formats, falling back to font 0. An id beyond
    /// the loaded list leaves the font untouched. A found font goes to UpdateFromFont on the
    /// current Font object instead of replacing it.
    /// </summary>
    private void SetFontProperties( XFormat cellXFormat, XFormat cellStyleXFormat, IList<IReadonlyFont> fonts )
    {
      int fontID = !string.IsNullOrEmpty( cellXFormat.FontId ) && ( cellXFormat.ApplyFont != "0" ) ? int.Parse( cellXFormat.FontId ) :
                        cellStyleXFormat != null && !string.IsNullOrEmpty( cellStyleXFormat.FontId ) && ( cellStyleXFormat.ApplyFont != "0" ) ?
                        int.Parse( cellStyleXFormat.FontId ) : 0;

      if( fontID < fonts.Count )
      {
        IReadonlyFont font = fonts[fontID];

        this.Font.UpdateFromFont( font );
      }
    }

    /// <summary>
    /// The same selection for fills, falling back to fill 0; the entry goes to UpdateFromFill on
    /// the current Fill object.
    /// </summary>
    private void SetFillProperties( XFormat cellXFormat, XFormat cellStyleXFormat, IList<IReadonlyFill> fills )
    {
      int fillID = !string.IsNullOrEmpty( cellXFormat.FillId ) && ( cellXFormat.ApplyFill != "0" ) ? int.Parse( cellXFormat.FillId ) :
                      cellStyleXFormat != null && !string.IsNullOrEmpty( cellStyleXFormat.FillId ) && ( cellStyleXFormat.ApplyFill != "0" ) ?
                      int.Parse( cellStyleXFormat.FillId ) : 0;

      if( fillID < fills.Count )
      {
        IReadonlyFill fill = fills[fillID];
        this.Fill.UpdateFromFill( fill );
      }
    }

    /// <summary>
    /// The selection mirrors SetAlignmentProperties, applied to protection.
    /// </summary>
    private void SetProtectionProperties( XFormat cellXFormat, XFormat cellStyleXFormat )
    {
      Protection protection = !cellXFormat.Protection.Equals( Style.DefaultProtection ) && ( cellXFormat.ApplyProtection != "0" ) ?
                                  cellXFormat.Protection : cellStyleXFormat != null &&
                                  !cellStyleXFormat.Protection.Equals( Style.DefaultProtection ) && ( cellStyleXFormat.ApplyProtection != "0" ) ?
                                  cellStyleXFormat.Protection : Style.DefaultProtection;

      // As with alignment, the chosen value is assigned when it differs from the default.
      if( !protection.Equals( Style.DefaultProtection ) )
        this.Protection = protection;
    }

    /// <summary>
    /// The same selection for borders, falling back to entry 0; the entry goes to UpdateFromBorders
    /// on the current collection.
    /// </summary>
    private void SetBorderProperties( XFormat cellXFormat, XFormat cellStyleXFormat, IList<BorderCollection> borders )
    {
      int borderID = !string.IsNullOrEmpty( cellXFormat.BorderId ) && ( cellXFormat.ApplyBorder != "0" ) ? int.Parse( cellXFormat.BorderId ) :
                      cellStyleXFormat != null && !string.IsNullOrEmpty( cellStyleXFormat.BorderId ) && ( cellStyleXFormat.ApplyBorder != "0" ) ?
                      int.Parse( cellStyleXFormat.BorderId ) : 0;

      if( borderID < borders.Count )
      {
        BorderCollection border = borders[borderID];
        this.Borders.UpdateFromBorders( border );
      }
    }

    /// <summary>
    /// The map is keyed by the parent xf id; a cell format whose parent has no named cell style
    /// keeps its builtin type.
    /// </summary>
    private void SetBuiltinType( XFormat cellXFormat, Dictionary<string, string> cellStyles )
    {
      string name;
      if( cellStyles.TryGetValue( cellXFormat.XfId, out name ) )
        this.BuiltinType = BuiltinStyles.GetBuiltinTypeFromString( name );
    }

    /// <summary>
    /// A null preset entry changes nothing. The id is written only when non-zero and the custom
    /// format only when non-null, straight to the fields, so neither clears the other and neither
    /// raises an event.
    /// </summary>
    private void ApplyBuiltinStyle( BuiltinStyleType builtinType )
    {
      BuiltinStyles.BuiltinStyleInfos styleInfos = BuiltinStyles.DefaultBuiltinStyles[builtinType];

      if( styleInfos == null )
        return;

      if( styleInfos.Alignment != null )
        this.Alignment = styleInfos.Alignment.Clone( false );

      if( styleInfos.Fill != null )
        this.Fill = styleInfos.Fill.Clone( false );

      if( styleInfos.Font != null )
        this.Font = styleInfos.Font.Clone( false );

      if( styleInfos.Borders != null )
        this.Borders = styleInfos.Borders.Clone( false );

      if( styleInfos.PredefinedNumberFormatId != DefaultGeneralPredefinedFormat )
        this.m_predefinedNumberFormatId = styleInfos.PredefinedNumberFormatId;

      if( styleInfos.CustomFormat != null )
        this.m_customFormat = styleInfos.CustomFormat;
    }

    #region Events

    /// <summary>
    /// These handlers forward the part's event object unchanged, so listeners see the part's own
    /// property name, such as a Font member, rather than FontProperty.
    /// </summary>
    private void AlignmentChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      this.OnPropertyChanged( e );
    }

    private void FontChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      this.OnPropertyChanged( e );
    }

    private void ProtectionChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      this.OnPropertyChanged( e );
    }

    private void FillChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      this.OnPropertyChanged( e );
    }

    void BordersChanged( object sender, OldNewValuesPropertyChangedEventArgs e )
    {
      this.OnPropertyChanged( e );
    }

    #endregion

    #region IReadonlyStyle Members

    /// <summary>
    /// Callers that hold an IReadonlyStyle get a writable copy through this member.
    /// </summary>
    Style IReadonlyStyle.Clone()
    {
      return this.Clone( false );
    }

    #endregion
  }
}
