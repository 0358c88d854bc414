using System.ComponentModel;
using System;
using Xceed.Utils.XmlSerialization;
using System.Xml.Serialization;

namespace Xceed.Grid
{
  /// <summary>
  /// The style of a <see cref="GroupByRow"/>.
  /// </summary>
  public class GroupByRowStyle : VisualGridElementStyle
  {
    #region Public Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="GroupByRowStyle"/> class.
    /// </summary>
    public GroupByRowStyle()
    {
    }
    #endregion

    #region CellBackColor Public Property

    /// <summary>
    /// Gets or sets the color used for a cell's background.
    /// </summary>
    /// <value>
    /// A <see cref="System.Drawing.Color"/> that represents the color to use for a cell's background color.
    /// </value>
    /// <seealso cref="ResetCellBackColor"/>
    /// <seealso cref="IsCellBackColorDefined"/>
    /// <seealso cref="DefaultCellBackColor"/>
    [XmlIgnore]
    public System.Drawing.Color CellBackColor
    {
      get
      {
        // An unset color falls back to the default without storing it, so reading never makes the
        // property defined.
        if( this.Properties.Contains( GroupByRowStyle.CellBackColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GroupByRowStyle.CellBackColorPropertyKey ];

        return this.DefaultCellBackColor;
      }
      set
      {
        // Unlike HotVisualStyle, any assignment marks the color defined, even one equal to
        // DefaultCellBackColor. Setting Color.Empty therefore still counts as set, is applied by
        // Apply and is written to XML. Only a repeat of the stored value is ignored.
        if( this.Properties.Contains( GroupByRowStyle.CellBackColorPropertyKey ) )
        {
          // Color's == compares the name and known-color state as well as ARGB, so after
          // Color.Red, assigning Color.FromArgb(255, 0, 0) counts as a change and raises the
          // event.
          if( ( System.Drawing.Color )this.Properties[ GroupByRowStyle.CellBackColorPropertyKey ] == value )
            return;
        }

        this.Properties[ GroupByRowStyle.CellBackColorPropertyKey ] = value;

        this.OnCellBackColorChanged( EventArgs.Empty );
      }
    }
    
    /// <summary>
    /// Gets the value used when the <see cref="GroupByRowStyle.CellBackColor"/> is set to
    /// <see cref="Color.Empty"/> when the owner Grid control is in Design mode.
    /// </summary>
    /// <value>
    /// A <see cref="System.Drawing.Color"/> that represents the color to use when
    /// the value of the <see cref="GroupByRowStyle.CellBackColor"/> property is set to
    /// <see cref="Color.Empty"/> when the owner Grid control is in Design mode. The 
    /// default is equal to <see cref="System.Drawing.Color.Empty"/>.
    /// </value>
    protected virtual System.Drawing.Color DefaultCellBackColor
    {
      get { return System.Drawing.Color.Empty; }
    }
    #endregion
    #region CellForeColor Public Property

    /// <summary>
    /// Gets or sets the color used for a cell's foreground.
    /// </summary>
    /// <value>
    /// A <see cref="System.Drawing.Color"/> that represents the color to use for a cell's foreground color.
    /// </value>
    /// <seealso cref="ResetCellForeColor"/>
    /// <seealso cref="IsCellForeColorDefined"/>
    /// <seealso cref="DefaultCellForeColor"/>
    [XmlIgnore]
    public System.Drawing.Color CellForeColor
    {
      get
      {
        if( this.Properties.Contains( GroupByRowStyle.CellForeColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GroupByRowStyle.CellForeColorPropertyKey ];

        return this.DefaultCellForeColor;
      }
      set
      {
        if( this.Properties.Contains( GroupByRowStyle.CellForeColorPropertyKey ) )
        {
          // As with CellBackColor, a repeated value is ignored, and any other value, Color.Empty
          // included, is stored and marks the property defined.
          if( ( System.Drawing.Color )this.Properties[ GroupByRowStyle.CellForeColorPropertyKey ] == value )
            return;
        }

        this.Properties[ GroupByRowStyle.CellForeColorPropertyKey ] = value;

        this.OnCellForeColorChanged( EventArgs.Empty );
      }
    }
    
    /// <summary>
    /// Gets the value used when the <see cref="GroupByRowStyle.CellForeColor"/> is set to
    /// <see cref="Color.Empty"/> when the owner Grid control is in Design mode.
    /// </summary>
    /// <value>
    /// A <see cref="System.Drawing.Color"/> that represents the color to use when
    /// the value of the <see cref="GroupByRowStyle.CellForeColor"/> property is set to
    /// <see cref="Color.Empty"/> when the owner Grid control is in Design mode. The 
    /// default is equal to <see cref="System.Drawing.Color.Empty"/>.
    /// </value>
    protected virtual System.Drawing.Color DefaultCellForeColor
    {
      get { return System.Drawing.Color.Empty; }
    }
    #endregion
    #region CellFont Public Property

    /// <summary>
    /// Gets or sets the font of the cells of the GroupByRow.
    /// </summary>
    /// <value>
    /// The font to apply to the cells of a GroupByRow. 
    /// The default is <see langword="null"/>.
    /// </value>
    /// <seealso cref="ResetCellFont"/>
    /// <seealso cref="IsCellFontDefined"/>
    /// <seealso cref="DefaultCellFont"/>
    [ApplyToDesigner( true )]
    [Description( "The font of the cells of the GroupByRow." )]
    [Category( "Appearance" )]
    [AmbientValue( ( string )null )]
    [Localizable( true )]
    [XmlIgnore]
    public System.Drawing.Font CellFont
    {
      get
      {
        if( this.Properties.Contains( GroupByRowStyle.CellFontPropertyKey ) )
          return ( System.Drawing.Font )this.Properties[ GroupByRowStyle.CellFontPropertyKey ];

        return this.DefaultCellFont;
      }
      set
      {
        // Null resets instead of being stored, so a defined CellFont is never null. Reading null
        // back means the default is in effect.
        if( value == null )
        {
          this.ResetCellFont();
          return;
        }

        if( this.Properties.Contains( GroupByRowStyle.CellFontPropertyKey ) )
        {
          // Font has no == overload, so this compares references. An equal but separate Font
          // object is stored and raises CellFontChanged.
          if( ( System.Drawing.Font )this.Properties[ GroupByRowStyle.CellFontPropertyKey ] == value )
            return;
        }

        // The Font reference itself is stored, and Apply hands this same instance to the row.
        this.Properties[ GroupByRowStyle.CellFontPropertyKey ] = value;

        this.OnCellFontChanged( EventArgs.Empty );
      }
    }
    
    /// <summary>
    /// Gets the value used when the <see cref="GroupByRowStyle.CellFont"/> is set to
    /// <see langword="null"/> when the owner Grid control is in Design mode.
    /// </summary>
    /// <value>
    /// A <see cref="System.Drawing.Font"/> that represents the font to use when
    /// the value of the <see cref="GroupByRowStyle.CellFont"/> property is set to
    /// <see langword="null"/> when the owner Grid control is in Design mode. The 
    /// default is <see langword="null"/>.
    /// </value>
    protected virtual System.Drawing.Font DefaultCellFont
    {
      get { return null; }
    }
    #endregion
    #region CellLayout Public Property

    /// <summary>
    /// Gets or sets the cell layout used when grouping by column layout.
    /// </summary>
    /// <value>
    /// A <see cref="GroupByCellLayout"/> that represents the layout 
    /// used by the <see cref="GroupByRow"/> cells. The default is 
    /// <see cref="GroupByCellLayout.Hierarchical"/>.
    /// </value>
    /// <seealso cref="ResetCellLayout"/>
    /// <seealso cref="IsCellLayoutDefined"/>
    /// <seealso cref="DefaultCellLayout"/>
    public GroupByCellLayout CellLayout
    {
      get
      {
        if( this.Properties.Contains( GroupByRowStyle.CellLayoutPropertyKey ) )
          return ( GroupByCellLayout )this.Properties[ GroupByRowStyle.CellLayoutPropertyKey ];

        return this.DefaultCellLayout;
      }
      set
      {
        // Once stored, any value marks the layout defined, including the one DefaultCellLayout
        // returns.
        if( this.Properties.Contains( GroupByRowStyle.CellLayoutPropertyKey ) )
        {
          if( ( GroupByCellLayout )this.Properties[ GroupByRowStyle.CellLayoutPropertyKey ] == value )
            return;
        }

        this.Properties[ GroupByRowStyle.CellLayoutPropertyKey ] = value;

        this.OnCellLayoutChanged( EventArgs.Empty );
      }
    }
    
    /// <summary>
    /// Gets the value used when the <see cref="GroupByRowStyle.CellLayout"/> is set to
    /// <see cref="GroupByCellLayout.Default"/> when the owner Grid control is in Design mode.
    /// </summary>
    /// <value>
    /// A <see cref="GroupByCellLayout"/> that represents the value to use when
    /// the value of the <see cref="GroupByRowStyle.CellLayout"/> property is set to
    /// <see cref="GroupByCellLayout.Default"/> when the owner Grid control is in Design mode. The 
    /// default is equal to <see cref="GroupByCellLayout.Hierarchical"/>.
    /// </value>
    protected virtual GroupByCellLayout DefaultCellLayout
    {
      get { return GroupByCellLayout.Hierarchical; }
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// Applies the style's defined property values to a GridElement derived instance.
    /// </summary>
    /// <param name="element">
    /// The GridElement derived instance to which this style will be applied to.
    /// </param>
    /// <remarks>
    /// This method applies only the values that are defined for the style. For example, if only the <see cref="StyleBase.BorderColor"/>
    /// is defined, it is the only property that will be applied. When applying, the properties are cloned.
    /// </remarks>
    public override void Apply( Xceed.Grid.GridElement element )
    {
      // Base properties, including the hot style, are applied first and reach elements that are
      // not a GroupByRow as well.
      base.Apply( element );

      Xceed.Grid.GroupByRow groupByRow = element as Xceed.Grid.GroupByRow;

      // Elements other than GroupByRow take only the base properties.
      if( groupByRow == null )
        return;

      // Only explicitly set values are copied, so a row keeps its own settings for anything left
      // unset here. Colors and the layout are values; the font is passed as the same instance.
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
    /// Clones this object instance.
    /// </summary>
    /// <returns>
    /// The cloned instance.
    /// </returns>
    public override object Clone()
    {
      // Overridden so a copy stays a GroupByRowStyle, because the base Clone builds a
      // VisualGridElementStyle. A further derived style needs its own override for the same
      // reason.
      return new GroupByRowStyle( this );
    }
        #endregion

    #region Protected Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="GroupByRowStyle"/> class based on an instance.
    /// </summary>
    /// <param name="groupByRowStyle">
    /// The <see cref="GroupByRowStyle"/> to base the new instance on.
    /// </param>
    protected GroupByRowStyle( GroupByRowStyle groupByRowStyle ) : base( ( VisualGridElementStyle )groupByRowStyle )
    {
    }
    #endregion

    #region Public events

    /// <overloads>
    /// Occurs when the <see cref="GroupByRowStyle.CellBackColor"/>
    /// properties values changes.
    /// </overloads>
    /// <summary>
    /// Raised when the value of the <see cref="GroupByRowStyle.CellBackColor"/> property is changed
    /// </summary>
    [Description( "Raised when the value of the CellBackColor property is changed" )]
    [Category( "Property Changed" )]
    public event System.EventHandler CellBackColorChanged;
    /// <overloads>
    /// Occurs when the <see cref="GroupByRowStyle.CellForeColor"/>
    /// properties values changes.
    /// </overloads>
    /// <summary>
    /// Raised when the value of the <see cref="GroupByRowStyle.CellForeColor"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the CellForeColor property is changed" )]
    public event System.EventHandler CellForeColorChanged;
    /// <overloads>
    /// Occurs when the <see cref="GroupByRowStyle.CellFont"/>
    /// properties values changes.
    /// </overloads>
    /// <summary>
    /// Raised when the value of the <see cref="GroupByRowStyle.CellFont"/> property is changed.
    /// </summary>
    [Description( "Raised when the value of the CellFont property is changed." )]
    [Category( "Property Changed" )]
    public event System.EventHandler CellFontChanged;
    /// <overloads>
    /// Occurs when the <see cref="GroupByRowStyle.CellLayout"/>
    /// properties values changes.
    /// </overloads>
    /// <summary>
    /// Raised when the value of the <see cref="GroupByRowStyle.CellLayout"/> property is changed
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the CellLayout property is changed" )]
    public event System.EventHandler CellLayoutChanged;
    #endregion

    #region Protected methods

    /// <summary>Raises the <see cref="GroupByRowStyle.CellBackColorChanged"/> event.</summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void OnCellBackColorChanged( EventArgs e )
    {
      if( this.CellBackColorChanged != null )
        this.CellBackColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>Raises the <see cref="GroupByRowStyle.CellForeColorChanged"/> event.</summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void OnCellForeColorChanged( EventArgs e )
    {
      if( this.CellForeColorChanged != null )
        this.CellForeColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>Raises the <see cref="GroupByRowStyle.CellFontChanged"/> event.</summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void OnCellFontChanged( EventArgs e )
    {
      if( this.CellFontChanged != null )
        this.CellFontChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>Raises the <see cref="GroupByRowStyle.CellLayoutChanged"/> event.</summary>
    /// <param name="e">
    /// An EventArgs that contains the event data.
    /// </param>
    protected virtual void OnCellLayoutChanged( EventArgs e )
    {
      if( this.CellLayoutChanged != null )
        this.CellLayoutChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion

    #region serialization-related Public properties

    /// <summary>
    /// Gets or sets the <see cref="System.Drawing.Color"/> used when saving or loading XML.
    /// </summary>
    /// <value>
    /// The <see cref="System.Drawing.Color"/> that was deserialized when loading XML. 
    /// </value>
    /// <remarks>
    /// You should not generally use this property.
    /// It is used by the Component Designer and the 
    /// serialization mechanism when saving and loading this object in XML.
    /// </remarks>
    [XmlElement( "CellBackColor" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public XmlColor XmlCellBackColor
    {
      get
      {
        // CellBackColor itself is XmlIgnore, so this XmlColor wrapper is what reaches the XML.
        // When unset it still yields the default color, but ShouldSerializeXmlCellBackColor keeps
        // it out of the output.
        return new XmlColor( this.CellBackColor );
      }
      set
      {
        // Loading goes through the public setter, so a color read from XML marks the property
        // defined and raises CellBackColorChanged.
        this.CellBackColor = value.ToColor();
      }
    }

    /// <summary>
    /// Returns true when the CellBackColor
    /// property must be serialized by the XmlSerializer; otherwise false.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellBackColor"/>
    /// property should be serialized by the XmlSerializer; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlCellBackColor()
    {
      // Mirrors the defined flag, so only an explicitly set color is written.
      return this.ShouldSerializeCellBackColor();
    }
    #endregion

    #region serialization-related Public properties

    /// <summary>
    /// Gets or sets the <see cref="System.Drawing.Color"/> used when saving or loading XML.
    /// </summary>
    /// <value>
    /// The <see cref="System.Drawing.Color"/> that was deserialized when loading XML. 
    /// </value>
    /// <remarks>
    /// You should not generally use this property.
    /// It is used by the Component Designer and the 
    /// serialization mechanism when saving and loading this object in XML.
    /// </remarks>
    [XmlElement( "CellForeColor" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public XmlColor XmlCellForeColor
    {
      get
      {
        // Same wrapper as XmlCellBackColor, for CellForeColor.
        return new XmlColor( this.CellForeColor );
      }
      set
      {
        // As with the back color, a loaded value marks CellForeColor defined and raises its event.
        this.CellForeColor = value.ToColor();
      }
    }

    /// <summary>
    /// Returns true when the CellForeColor
    /// property must be serialized by the XmlSerializer; otherwise false.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellForeColor"/>
    /// property should be serialized by the XmlSerializer; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlCellForeColor()
    {
      return this.ShouldSerializeCellForeColor();
    }
    #endregion

    #region serialization-related Public properties

    /// <summary>
    /// Gets or sets the <see cref="XmlFont"/> used when saving or loading XML.
    /// </summary>
    /// <value>
    /// The <see cref="XmlFont"/> that was deserialized when loading XML. 
    /// </value>
    /// <remarks>
    /// You should not generally use this property.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [XmlElement( "CellFont", IsNullable = true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public Xceed.Utils.XmlSerialization.XmlFont XmlCellFont
    {
      get
      {
        // Null when no font is in effect. IsNullable on the element lets that null be carried.
        if( this.CellFont != null )
          return new XmlFont( this.CellFont );
        else
          return null;
      }
      set
      {
        // A null element resets CellFont through its setter instead of storing null.
        this.CellFont = ( value == null ? null : value.ToFont() );
      }
    }

    /// <summary>
    /// Returns true when the CellFont
    /// property must be serialized by the XmlSerializer; otherwise false.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellFont"/>
    /// property should be serialized by the XmlSerializer; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlCellFont()
    {
      // Written only when a font was explicitly set.
      return this.ShouldSerializeCellFont();
    }
    #endregion

    #region Reset and ShouldSerialize Members

    /// <summary>
    /// Resets the value of the <see cref="GroupByRowStyle.CellBackColor"/> property
    /// to the value returned by <see cref="GroupByRowStyle.DefaultCellBackColor"/>.
    /// </summary>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    public void ResetCellBackColor()
    {
      // The event fires only when an entry was actually removed, so resetting an unset color is
      // silent.
      if( this.Properties.Contains( GroupByRowStyle.CellBackColorPropertyKey ) )
      {
        this.Properties.Remove( GroupByRowStyle.CellBackColorPropertyKey );

        this.OnCellBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returns true when the <see cref="GroupByRowStyle.CellBackColor"/>
    /// property must be serialized.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellBackColor"/>
    /// property should be serialized; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeCellBackColor()
    {
      // Defined means present in the bag, not different from the default. HotVisualStyle, by
      // contrast, uses equality with its default.
      return this.IsCellBackColorDefined;
    }

    /// <summary>
    /// Gets a value indicating whether the value of 
    /// the <see cref="GroupByRowStyle.CellBackColor"/> property
    /// has been defined.
    /// </summary>
    /// <value>
    /// true if the value of the <see cref="GroupByRowStyle.CellBackColor"/> property has been set; or
    /// false if the property has not been set and is currently returning
    /// the value from <see cref="GroupByRowStyle.DefaultCellBackColor"/>.
    /// </value>
    /// <seealso cref="GroupByRowStyle.CellBackColor"/>
    /// <seealso cref="GroupByRowStyle.ResetCellBackColor"/>
    /// <seealso cref="GroupByRowStyle.DefaultCellBackColor"/>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellBackColorDefined
    {
      get
      {
        // Tests only the key's presence; the stored value may equal DefaultCellBackColor.
        return this.Properties.Contains( GroupByRowStyle.CellBackColorPropertyKey );
      }
    }

    /// <summary>
    /// Resets the value of the <see cref="GroupByRowStyle.CellForeColor"/> property
    /// to the value returned by <see cref="GroupByRowStyle.DefaultCellForeColor"/>.
    /// </summary>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    public void ResetCellForeColor()
    {
      if( this.Properties.Contains( GroupByRowStyle.CellForeColorPropertyKey ) )
      {
        this.Properties.Remove( GroupByRowStyle.CellForeColorPropertyKey );

        this.OnCellForeColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returns true when the <see cref="GroupByRowStyle.CellForeColor"/>
    /// property must be serialized.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellForeColor"/>
    /// property should be serialized; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeCellForeColor()
    {
      return this.IsCellForeColorDefined;
    }

    /// <summary>
    /// Gets a value indicating whether the value of 
    /// the <see cref="GroupByRowStyle.CellForeColor"/> property
    /// has been defined.
    /// </summary>
    /// <value>
    /// true if the value of the <see cref="GroupByRowStyle.CellForeColor"/> property has been set; or
    /// false if the property has not been set and is currently returning
    /// the value from <see cref="GroupByRowStyle.DefaultCellForeColor"/>.
    /// </value>
    /// <seealso cref="GroupByRowStyle.CellForeColor"/>
    /// <seealso cref="GroupByRowStyle.ResetCellForeColor"/>
    /// <seealso cref="GroupByRowStyle.DefaultCellForeColor"/>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellForeColorDefined
    {
      get
      {
        return this.Properties.Contains( GroupByRowStyle.CellForeColorPropertyKey );
      }
    }

    /// <summary>
    /// Resets the value of the <see cref="GroupByRowStyle.CellFont"/> property
    /// to the value returned by <see cref="GroupByRowStyle.DefaultCellFont"/>.
    /// </summary>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    public void ResetCellFont()
    {
      // As with the colors, the event is raised only if a font had been stored.
      if( this.Properties.Contains( GroupByRowStyle.CellFontPropertyKey ) )
      {
        this.Properties.Remove( GroupByRowStyle.CellFontPropertyKey );

        this.OnCellFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returns true when the <see cref="GroupByRowStyle.CellFont"/>
    /// property must be serialized.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellFont"/>
    /// property should be serialized; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeCellFont()
    {
      return this.IsCellFontDefined;
    }

    /// <summary>
    /// Gets a value indicating whether the value of 
    /// the <see cref="GroupByRowStyle.CellFont"/> property
    /// has been defined.
    /// </summary>
    /// <value>
    /// true if the value of the <see cref="GroupByRowStyle.CellFont"/> property has been set; or
    /// false if the property has not been set and is currently returning
    /// the value from <see cref="GroupByRowStyle.DefaultCellFont"/>.
    /// </value>
    /// <seealso cref="GroupByRowStyle.CellFont"/>
    /// <seealso cref="GroupByRowStyle.ResetCellFont"/>
    /// <seealso cref="GroupByRowStyle.DefaultCellFont"/>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellFontDefined
    {
      get
      {
        return this.Properties.Contains( GroupByRowStyle.CellFontPropertyKey );
      }
    }

    /// <summary>
    /// Resets the value of the <see cref="GroupByRowStyle.CellLayout"/> property
    /// to the value returned by <see cref="GroupByRowStyle.DefaultCellLayout"/>.
    /// </summary>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    public void ResetCellLayout()
    {
      if( this.Properties.Contains( GroupByRowStyle.CellLayoutPropertyKey ) )
      {
        this.Properties.Remove( GroupByRowStyle.CellLayoutPropertyKey );

        this.OnCellLayoutChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returns true when the <see cref="GroupByRowStyle.CellLayout"/>
    /// property must be serialized.
    /// </summary>
    /// <value>
    /// true when the <see cref="GroupByRowStyle.CellLayout"/>
    /// property should be serialized; otherwise false.
    /// </value>
    /// <remarks>
    /// You should not generally call this method.
    /// It is used by the Component Designer and the 
    /// persistence mechanism when saving and loading this object in XML.
    /// </remarks>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeCellLayout()
    {
      // Unlike the colors and the font, CellLayout is not XmlIgnore and has no Xml wrapper; this
      // flag alone covers it.
      return this.IsCellLayoutDefined;
    }

    /// <summary>
    /// Gets a value indicating whether the value of 
    /// the <see cref="GroupByRowStyle.CellLayout"/> property
    /// has been defined.
    /// </summary>
    /// <value>
    /// true if the value of the <see cref="GroupByRowStyle.CellLayout"/> property has been set; or
    /// false if the property has not been set and is currently returning
    /// the value from <see cref="GroupByRowStyle.DefaultCellLayout"/>.
    /// </value>
    /// <seealso cref="GroupByRowStyle.CellLayout"/>
    /// <seealso cref="GroupByRowStyle.ResetCellLayout"/>
    /// <seealso cref="GroupByRowStyle.DefaultCellLayout"/>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsCellLayoutDefined
    {
      get
      {
        return this.Properties.Contains( GroupByRowStyle.CellLayoutPropertyKey );
      }
    }
    #endregion

    #region Private fields

    /// <summary>
    /// One private key object per property. Entries in the Properties bag are told apart by
    /// identity, not value.
    /// </summary>
    private static readonly object CellBackColorPropertyKey = new object();
    private static readonly object CellForeColorPropertyKey = new object();
    private static readonly object CellFontPropertyKey = new object();
    private static readonly object CellLayoutPropertyKey = new object();
    #endregion
  }
}
