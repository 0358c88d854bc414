/*
 * Stores optional overrides for four cell settings of a GroupByRow: back color, fore color, font
 * and layout. Each value lives in the inherited Properties store under its own private static key.
 * A getter returns the stored value if one exists, and otherwise a virtual default. Setting a new
 * value, or resetting a defined one, raises that property's changed event and then OnStyleChanged.
 * The ShouldSerialize methods and the Xml wrapper properties let the designer and XmlSerializer
 * persist only values that are defined. Apply copies only the defined values onto a GroupByRow,
 * after the base style has been applied.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Xceed.Grid
{
  public class GroupByRowStyle : VisualGridElementStyle
  {
    #region CellBackColor PROPERTY
    /// <summary>
    /// XML persistence goes through XmlCellBackColor instead. Whether the key is present decides
    /// the result, not the value stored under it.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color CellBackColor
    {
      get
      {
        if( this.Properties.Contains( CellBackColorPropertyKey ) )
          return (Color) this.Properties[ CellBackColorPropertyKey ];

        return this.DefaultCellBackColor;
      }
      // The early return applies only when a value is already stored. With no entry, even a value
      // equal to the default is stored and raises events. For example, setting Color.Empty on a
      // fresh style makes IsCellBackColorDefined true, and Apply will then push Color.Empty onto
      // the row.
      set
      {
        if( this.Properties.Contains( CellBackColorPropertyKey )
          && ( ( Color ) this.Properties[ CellBackColorPropertyKey ] ) == value )
          return;

        this.Properties[ CellBackColorPropertyKey ] = value;
        this.OnCellBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returned whenever no value is stored; subclasses can override it to give a different
    /// fallback.
    /// </summary>
    protected virtual System.Drawing.Color DefaultCellBackColor
    {
      get
      {
        return Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellBackColorDefined
    {
      get
      {
        return this.Properties.Contains( CellBackColorPropertyKey );
      }
    }

    /// <summary>
    /// Events fire only when an entry is actually removed, so calling this on an undefined property
    /// does nothing.
    /// </summary>
    public void ResetCellBackColor()
    {
      if( this.Properties.Contains( CellBackColorPropertyKey ) )
      {
        this.Properties.Remove( CellBackColorPropertyKey );
        this.OnCellBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Follows the ShouldSerialize&lt;Name&gt; pattern: the property is persisted only while a
    /// value is stored, even if that value equals the default.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeCellBackColor()
    {
      return this.IsCellBackColorDefined;
    }

    [Description( "Raised when the value of the CellBackColor property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler CellBackColorChanged;

    /// <summary>
    /// Raises the specific event first, then forwards the same args to OnStyleChanged. An override
    /// that skips the base call silences both.
    /// </summary>
    protected virtual void OnCellBackColorChanged( EventArgs e )
    {
      if( this.CellBackColorChanged != null )
        this.CellBackColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Each get builds a fresh XmlColor wrapper. The setter converts back and goes through
    /// CellBackColor, so loading from XML stores the value and raises the change events.
    /// </summary>
    [Browsable( false )]
    [XmlElement( "CellBackColor" )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Utils.XmlSerialization.XmlColor XmlCellBackColor
    {
      get
      {
        return new Xceed.Utils.XmlSerialization.XmlColor( this.CellBackColor );
      }
      set
      {
        this.CellBackColor = value.ToColor();
      }
    }

    /// <summary>
    /// Mirrors ShouldSerializeCellBackColor so the XML element is written under exactly the same
    /// condition as the designer property.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlCellBackColor()
    {
      return this.ShouldSerializeCellBackColor();
    }
    #endregion CellBackColor PROPERTY

    #region CellForeColor PROPERTY
    /// <summary>
    /// Same scheme as CellBackColor. Presence of the key, not its value, marks it defined, and
    /// equal values are skipped only once a value is stored.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color CellForeColor
    {
      get
      {
        if( this.Properties.Contains( CellForeColorPropertyKey ) )
          return (Color) this.Properties[ CellForeColorPropertyKey ];

        return this.DefaultCellForeColor;
      }
      set
      {
        if( this.Properties.Contains( CellForeColorPropertyKey )
          && ( ( Color ) this.Properties[ CellForeColorPropertyKey ] ) == value )
          return;

        this.Properties[ CellForeColorPropertyKey ] = value;
        this.OnCellForeColorChanged( EventArgs.Empty );
      }
    }

    protected virtual System.Drawing.Color DefaultCellForeColor
    {
      get
      {
        return Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellForeColorDefined
    {
      get
      {
        return this.Properties.Contains( CellForeColorPropertyKey );
      }
    }

    public void ResetCellForeColor()
    {
      if( this.Properties.Contains( CellForeColorPropertyKey ) )
      {
        this.Properties.Remove( CellForeColorPropertyKey );
        this.OnCellForeColorChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeCellForeColor()
    {
      return this.IsCellForeColorDefined;
    }

    [Description( "Raised when the value of the CellForeColor property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler CellForeColorChanged;

    protected virtual void OnCellForeColorChanged( EventArgs e )
    {
      if( this.CellForeColorChanged != null )
        this.CellForeColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    [Browsable( false )]
    [XmlElement( "CellForeColor" )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Utils.XmlSerialization.XmlColor XmlCellForeColor
    {
      get
      {
        return new Xceed.Utils.XmlSerialization.XmlColor( this.CellForeColor );
      }
      set
      {
        this.CellForeColor = value.ToColor();
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlCellForeColor()
    {
      return this.ShouldSerializeCellForeColor();
    }
    #endregion CellForeColor PROPERTY

    #region CellFont PROPERTY
    /// <summary>
    /// Unlike the colors, null is meaningful here: AmbientValue(null) matches the null default, and
    /// assigning null resets the property.
    /// </summary>
    [Description( "The font of the cells of the GroupByRow." )]
    [Category( "Appearance" )]
    [AmbientValue( null )]
    [Localizable( true )]
    [ApplyToDesigner( true )]
    [XmlIgnore]
    public System.Drawing.Font CellFont
    {
      get
      {
        if( this.Properties.Contains( CellFontPropertyKey ) )
          return ( System.Drawing.Font ) this.Properties[ CellFontPropertyKey ];

        return this.DefaultCellFont;
      }
      set
      {
        // A null font is never stored, so after this IsCellFontDefined is false and the getter
        // falls back to DefaultCellFont.
        if( value == null )
        {
          this.ResetCellFont();
          return;
        }

        // Font does not overload ==, so this compares references. An equal but distinct Font
        // instance is stored again and raises the events.
        if( this.Properties.Contains( CellFontPropertyKey )
          && ( System.Drawing.Font ) this.Properties[ CellFontPropertyKey ] == value )
          return;

        this.Properties[ CellFontPropertyKey ] = value;
        this.OnCellFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// A null default means CellFont returns null while undefined.
    /// </summary>
    protected virtual System.Drawing.Font DefaultCellFont
    {
      get
      {
        return null;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellFontDefined
    {
      get
      {
        return this.Properties.Contains( CellFontPropertyKey );
      }
    }

    public void ResetCellFont()
    {
      if( this.Properties.Contains( CellFontPropertyKey ) )
      {
        this.Properties.Remove( CellFontPropertyKey );
        this.OnCellFontChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeCellFont()
    {
      return this.IsCellFontDefined;
    }


    [Description( "Raised when the value of the CellFont property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler CellFontChanged;

    protected virtual void OnCellFontChanged( EventArgs e )
    {
      if( this.CellFontChanged != null )
        this.CellFontChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// IsNullable lets a missing font round-trip: the getter yields null, and setting null goes
    /// through CellFont, which resets the property.
    /// </summary>
    [Browsable( false )]
    [XmlElement( "CellFont", IsNullable=true )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Utils.XmlSerialization.XmlFont XmlCellFont
    {
      get
      {
        if( this.CellFont == null )
          return null;
        return new Xceed.Utils.XmlSerialization.XmlFont( this.CellFont );
      }
      set
      {
        this.CellFont = ( value == null ) ? null : value.ToFont();
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlCellFont()
    {
      return this.ShouldSerializeCellFont();
    }
    #endregion CellFont PROPERTY

    #region CellLayout PROPERTY
    /// <summary>
    /// Not marked XmlIgnore, so the enum value is serialized directly rather than through a
    /// wrapper.
    /// </summary>
    public GroupByCellLayout CellLayout
    {
      get
      {
        if( this.Properties.Contains( CellLayoutPropertyKey ) )
          return ( GroupByCellLayout ) this.Properties[ CellLayoutPropertyKey ];

        return this.DefaultCellLayout;
      }
      set
      {
        if( this.Properties.Contains( CellLayoutPropertyKey )
          && ( GroupByCellLayout ) this.Properties[ CellLayoutPropertyKey ] == value )
          return;

        this.Properties[ CellLayoutPropertyKey ] = value;
        this.OnCellLayoutChanged( EventArgs.Empty );
      }
    }

    protected virtual GroupByCellLayout DefaultCellLayout
    {
      get
      {
        return GroupByCellLayout.Hierarchical;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellLayoutDefined
    {
      get
      {
        return this.Properties.Contains( CellLayoutPropertyKey );
      }
    }

    /// <summary>
    /// Raises events only if a layout was stored; afterwards the getter returns DefaultCellLayout,
    /// Hierarchical unless overridden.
    /// </summary>
    public void ResetCellLayout()
    {
      if( this.Properties.Contains( CellLayoutPropertyKey ) )
      {
        this.Properties.Remove( CellLayoutPropertyKey );
        this.OnCellLayoutChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeCellLayout()
    {
      return this.IsCellLayoutDefined;
    }

    [Description( "Raised when the value of the CellLayout property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler CellLayoutChanged;

    protected virtual void OnCellLayoutChanged( EventArgs e )
    {
      if( this.CellLayoutChanged != null )
        this.CellLayoutChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion CellLayout PROPERTY

    /// <summary>
    /// A new style has none of the four values defined, so Apply changes none of them on a row.
    /// </summary>
    public GroupByRowStyle()
    {
    }

    /// <summary>
    /// The base style is applied even when the element is not a GroupByRow. Undefined values leave
    /// the row's own settings untouched rather than resetting them to defaults.
    /// </summary>
    public override void Apply( GridElement element )
    {
      base.Apply( element );

      GroupByRow groupByRow = element as GroupByRow;
      if( groupByRow == null )
        return;

      if( this.IsCellBackColorDefined )
        groupByRow.CellBackColor = this.CellBackColor;

      if( this.IsCellForeColorDefined )
        groupByRow.CellForeColor = this.CellForeColor;

      if( this.IsCellFontDefined )
        groupByRow.CellFont = this.CellFont;

      if( this.IsCellLayoutDefined )
        groupByRow.CellLayout = this.CellLayout;
    }

    /// <summary>
    /// The protected constructor passes the source to the base constructor and adds nothing of its
    /// own here.
    /// </summary>
    public override object Clone()
    {
      return new GroupByRowStyle( this );
    }

    protected GroupByRowStyle( GroupByRowStyle groupByRowStyle )
      : base( groupByRowStyle )
    {
    }

    /// <summary>
    /// Plain object instances used only for their identity as keys. Being static, each key is
    /// shared by every instance, and the four keys are distinct.
    /// </summary>
    private static readonly object CellBackColorPropertyKey = new object();
    private static readonly object CellForeColorPropertyKey = new object();
    private static readonly object CellFontPropertyKey = new object();
    private static readonly object CellLayoutPropertyKey = new object();
  }
}
