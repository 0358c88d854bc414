/*
 * Holds an optional set of visual settings (font, colors, clipping, wrapping, alignment, trimming
 * and a UI-style override) that can be copied onto a grid element or a whole grid. A setting is
 * stored in a lazily created key table only once it is assigned; reading an unassigned one falls
 * back to a virtual default that subclasses can change. Setters, per-setting resets and the global
 * Reset raise change events, and each per-setting event fires before StyleChanged. The Is*Defined
 * flags drive design-time and XML serialization and decide which values Apply pushes to its
 * target, while Clone gives the copy a clone of the key table.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Xceed.Utils.Collections;
using System.Collections.Generic;
using System.Collections;
using Xceed.Utils.XmlSerialization;
using Xceed.Utils.Data;
using System.Xml.Serialization;

namespace Xceed.Grid
{
  /// <summary>
  /// Implements IComponent by keeping whatever site it is given, while the designer attributes keep
  /// it out of the toolbox and the component tray.
  /// </summary>
  [DesignTimeVisible( false )]
  [DefaultProperty( "BackColor" )]
  [DefaultEvent( "BackColorChanged" )]
  [ToolboxItem( false )]
  public class GridElementStyle : ICloneable, IComponent, IDisposable
  {
    private ISite m_site;
    /// <summary>
    /// Sparse store holding only settings that were explicitly assigned, keyed by the static
    /// per-setting key objects; it is null until first reached through Properties, and Reset sets
    /// it back to null.
    /// </summary>
    private LightHashtable m_properties;

    public GridElementStyle()
    {
    }

    /// <summary>
    /// Copy constructor used by Clone; a source with no table yields a copy with no table, so the
    /// copy also reports every setting as undefined.
    /// </summary>
    protected GridElementStyle( GridElementStyle gridElementStyle )
    {
      m_properties = ( gridElementStyle.m_properties != null ) ? (LightHashtable)gridElementStyle.m_properties.Clone() : null;
    }

    #region [ Font property/method/event ]

    /// <summary>
    /// Each setting uses a private object instance as its key, so keys are told apart by identity
    /// alone and cannot collide with one another.
    /// </summary>
    private static readonly object FontPropertyKey = new object();

    [Description( "The grid element's font." )]
    [Category( "Appearance" )]
    [AmbientValue( null )]
    [Localizable( true )]
    [XmlIgnore()]
    [ApplyToDesigner( true )]
    public Font Font
    {
      // Returns the stored font when one was assigned, otherwise DefaultFont, which is null here,
      // so an untouched style reports no font at all.
      get
      {
        if( Properties.Contains( FontPropertyKey ) )
          return (Font)Properties[FontPropertyKey];

        return this.DefaultFont;
      }
      set
      {
        // Null means no font: the entry is removed instead of storing null, which keeps
        // IsFontDefined false and raises FontChanged only if an entry actually existed.
        if( value == null )
        {
          this.ResetFont();
          return;
        }

        // Assigning the value already stored is a no-op that raises no events; assigning a value
        // on a style where nothing is stored always stores it and marks the setting defined.
        if( ( Properties.Contains( FontPropertyKey ) ) && ( (Font)Properties[FontPropertyKey] == value ) )
          return;

        Properties[FontPropertyKey] = value;

        this.OnFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Fallback that subclasses can override; it is never stored, so IsFontDefined stays false
    /// while this value is in use.
    /// </summary>
    protected virtual Font DefaultFont
    {
      get
      {
        return null;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsFontDefined
    {
      get
      {
        return Properties.Contains( FontPropertyKey );
      }
    }

    /// <summary>
    /// Also reached from the Font setter when null is assigned, and follows the Reset naming
    /// pattern that the property grid uses for its reset command; FontChanged is raised only when
    /// an entry was removed.
    /// </summary>
    public void ResetFont()
    {
      if( Properties.Contains( FontPropertyKey ) )
      {
        Properties.Remove( FontPropertyKey );
        this.OnFontChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Follows the ShouldSerialize naming pattern used by designer code generation, so only an
    /// explicitly assigned font is written out, never the default.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeFont()
    {
      return this.IsFontDefined;
    }

    [Description( "Raised when the value of the Font property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler FontChanged;
    /// <summary>
    /// Raises the specific event first and then StyleChanged, so one assignment notifies listeners
    /// twice, in that order.
    /// </summary>
    protected virtual void OnFontChanged( EventArgs e )
    {
      if( FontChanged != null )
        FontChanged( this, e );

      this.OnStyleChanged( e );
    }
    /// <summary>
    /// XML form of Font: the getter converts the effective font or yields null when there is none,
    /// hence IsNullable, and the setter converts back, with null reaching the Font setter and
    /// resetting it.
    /// </summary>
    [XmlElement( "Font", IsNullable = true )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlFont XmlFont
    {
      get
      {
        if( this.Font != null )
          return new XmlFont( this.Font );

        return null;
      }
      set
      {
        this.Font = ( value == null ) ? null : value.ToFont();
      }
    }

    /// <summary>
    /// The XmlSerializer honours the ShouldSerialize pattern, so the Font element is left out of
    /// the XML when no font was assigned.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlFont()
    {
      return this.ShouldSerializeFont();
    }
    #endregion

    #region [ ForeColor property/method/event ]

    private static readonly object ForeColorPropertyKey = new object();

    [Description( "The foreground color of the grid element." )]
    [Category( "Appearance" )]
    [XmlIgnore()]
    [ApplyToDesigner( true )]
    public Color ForeColor
    {
      get
      {
        if( Properties.Contains( ForeColorPropertyKey ) )
          return (Color)Properties[ForeColorPropertyKey];

        return this.DefaultForeColor;
      }
      set
      {
        // Color.Empty equals DefaultForeColor and is treated as unset: it removes the entry rather
        // than storing it. On an untouched style, writing back the Empty value just read finds no
        // entry, so nothing changes and no event fires.
        if( value.IsEmpty )
        {
          this.ResetForeColor();
          return;
        }

        if( ( Properties.Contains( ForeColorPropertyKey ) ) && ( (Color)Properties[ForeColorPropertyKey] == value ) )
          return;

        Properties[ForeColorPropertyKey] = value;

        this.OnForeColorChanged( EventArgs.Empty );
      }
    }

    protected virtual Color DefaultForeColor
    {
      get
      {
        return Color.Empty;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsForeColorDefined
    {
      get
      {
        return Properties.Contains( ForeColorPropertyKey );
      }
    }

    public void ResetForeColor()
    {
      if( Properties.Contains( ForeColorPropertyKey ) )
      {
        Properties.Remove( ForeColorPropertyKey );
        this.OnForeColorChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeForeColor()
    {
      return this.IsForeColorDefined;
    }
    [Description( "Raised when the value of the ForeColor property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ForeColorChanged;
    protected virtual void OnForeColorChanged( EventArgs e )
    {
      if( ForeColorChanged != null )
        ForeColorChanged( this, e );

      this.OnStyleChanged( e );
    }
    /// <summary>
    /// Unlike XmlFont, the getter always builds a value, even for Color.Empty, so
    /// ShouldSerializeXmlForeColor is what keeps an undefined color out of the XML; an empty color
    /// read back resets the property through the ForeColor setter.
    /// </summary>
    [XmlElement( "ForeColor" )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlColor XmlForeColor
    {
      get
      {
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
    #endregion

    #region [ BackColor property/method/event ]

    private static readonly object BackColorPropertyKey = new object();

    [Description( "The background color of the grid element." )]
    [Category( "Appearance" )]
    [XmlIgnore()]
    [ApplyToDesigner( true )]
    public Color BackColor
    {
      get
      {
        if( Properties.Contains( BackColorPropertyKey ) )
          return (Color)Properties[BackColorPropertyKey];

        return this.DefaultBackColor;
      }
      set
      {
        // Same unset rule as ForeColor: Color.Empty resets the setting, and any other color is
        // stored.
        if( value.IsEmpty )
        {
          this.ResetBackColor();
          return;
        }

        if( ( Properties.Contains( BackColorPropertyKey ) ) && ( (Color)Properties[BackColorPropertyKey] == value ) )
          return;

        Properties[BackColorPropertyKey] = value;

        this.OnBackColorChanged( EventArgs.Empty );
      }
    }

    protected virtual Color DefaultBackColor
    {
      get
      {
        return Color.Empty;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsBackColorDefined
    {
      get
      {
        return Properties.Contains( BackColorPropertyKey );
      }
    }

    public void ResetBackColor()
    {
      if( Properties.Contains( BackColorPropertyKey ) )
      {
        Properties.Remove( BackColorPropertyKey );
        this.OnBackColorChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeBackColor()
    {
      return this.IsBackColorDefined;
    }

    [Description( "Raised when the value of the BackColor property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackColorChanged;
    protected virtual void OnBackColorChanged( EventArgs e )
    {
      if( BackColorChanged != null )
        BackColorChanged( this, e );

      this.OnStyleChanged( EventArgs.Empty );
    }
    [XmlElement( "BackColor" )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public XmlColor XmlBackColor
    {
      get
      {
        return new XmlColor( this.BackColor );
      }
      set
      {
        this.BackColor = value.ToColor();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlBackColor()
    {
      return this.ShouldSerializeBackColor();
    }
    #endregion

    #region [ ClipPartialLine property/method/event ]

    private static readonly object ClipPartialLinePropertyKey = new object();

    [Description( "Indicates if partial lines should be clipped." )]
    [Category( "Appearance" )]
    [ApplyToDesigner( true )]
    public bool ClipPartialLine
    {
      get
      {
        if( Properties.Contains( ClipPartialLinePropertyKey ) )
          return (bool)Properties[ClipPartialLinePropertyKey];

        return this.DefaultClipPartialLine;
      }
      set
      {
        // A bool has no unset value, so only ResetClipPartialLine or Reset removes the entry.
        // Example: on a fresh style, assigning true matches the default yet still stores true,
        // raises ClipPartialLineChanged and then StyleChanged, and makes IsClipPartialLineDefined
        // true.
        if( ( Properties.Contains( ClipPartialLinePropertyKey ) ) && ( (bool)Properties[ClipPartialLinePropertyKey] == value ) )
          return;

        Properties[ClipPartialLinePropertyKey] = value;

        this.OnClipPartialLineChanged( EventArgs.Empty );
      }
    }
    /// <summary>
    /// True is what ClipPartialLine reads when nothing is stored.
    /// </summary>
    protected virtual bool DefaultClipPartialLine
    {
      get
      {
        return true;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsClipPartialLineDefined
    {
      get
      {
        return Properties.Contains( ClipPartialLinePropertyKey );
      }
    }

    public void ResetClipPartialLine()
    {
      if( Properties.Contains( ClipPartialLinePropertyKey ) )
      {
        Properties.Remove( ClipPartialLinePropertyKey );
        this.OnClipPartialLineChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeClipPartialLine()
    {
      return this.IsClipPartialLineDefined;
    }
    [Description( "Raised when the value of the ClipPartialLine property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ClipPartialLineChanged;
    protected virtual void OnClipPartialLineChanged( EventArgs e )
    {
      if( ClipPartialLineChanged != null )
        ClipPartialLineChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion

    #region [ WordWrap property/method/event ]

    private static readonly object WordWrapPropertyKey = new object();

    [Description( "Indicates if the text of the grid element should be wrapped." )]
    [Category( "Appearance" )]
    [ApplyToDesigner( true )]
    public bool WordWrap
    {
      get
      {
        if( Properties.Contains( WordWrapPropertyKey ) )
          return (bool)Properties[WordWrapPropertyKey];

        return this.DefaultWordWrap;
      }
      set
      {
        // Same stored-even-if-default rule as ClipPartialLine: assigning true on a fresh style
        // marks WordWrap defined, so ShouldSerializeWordWrap returns true and Apply copies it.
        if( ( Properties.Contains( WordWrapPropertyKey ) ) && ( (bool)Properties[WordWrapPropertyKey] == value ) )
          return;

        Properties[WordWrapPropertyKey] = value;

        this.OnWordWrapChanged( EventArgs.Empty );
      }
    }
    protected virtual bool DefaultWordWrap
    {
      get
      {
        return true;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsWordWrapDefined
    {
      get
      {
        return Properties.Contains( WordWrapPropertyKey );
      }
    }

    public void ResetWordWrap()
    {
      if( Properties.Contains( WordWrapPropertyKey ) )
      {
        Properties.Remove( WordWrapPropertyKey );
        this.OnWordWrapChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeWordWrap()
    {
      return this.IsWordWrapDefined;
    }

    [Description( "Raised when the value of the WordWrap property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler WordWrapChanged;
    protected virtual void OnWordWrapChanged( EventArgs e )
    {
      if( WordWrapChanged != null )
        WordWrapChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion


    #region [ HorizontalAlignment property/method/event ]

    private static readonly object HorizontalAlignmentPropertyKey = new object();

    [Description( "The horizontal alignment of the grid element's content." )]
    [Category( "Appearance" )]
    [AmbientValue(HorizontalAlignment.Default)]
    [Localizable( true )]
    [ApplyToDesigner( true )]
    public HorizontalAlignment HorizontalAlignment
    {
      get
      {
        if( Properties.Contains( HorizontalAlignmentPropertyKey ) )
          return (HorizontalAlignment)Properties[HorizontalAlignmentPropertyKey];

        return this.DefaultHorizontalAlignment;
      }
      set
      {
        // HorizontalAlignment.Default plays the role null plays for Font: it clears the entry and
        // is never stored. Because DefaultHorizontalAlignment also returns Default, an untouched
        // style reads Default.
        if( value == HorizontalAlignment.Default )
        {
          this.ResetHorizontalAlignment();
          return;
        }

        if( ( Properties.Contains( HorizontalAlignmentPropertyKey ) ) && ( (HorizontalAlignment)Properties[HorizontalAlignmentPropertyKey] == value ) )
          return;

        Properties[HorizontalAlignmentPropertyKey] = value;

        this.OnHorizontalAlignmentChanged( EventArgs.Empty );
      }
    }

    protected virtual HorizontalAlignment DefaultHorizontalAlignment
    {
      get
      {
        return HorizontalAlignment.Default;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsHorizontalAlignmentDefined
    {
      get
      {
        return Properties.Contains( HorizontalAlignmentPropertyKey );
      }
    }

    public void ResetHorizontalAlignment()
    {
      if( Properties.Contains( HorizontalAlignmentPropertyKey ) )
      {
        Properties.Remove( HorizontalAlignmentPropertyKey );
        this.OnHorizontalAlignmentChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeHorizontalAlignment()
    {
      return this.IsHorizontalAlignmentDefined;
    }

    [Description( "Raised when the value of the HorizontalAlignment property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler HorizontalAlignmentChanged;
    protected virtual void OnHorizontalAlignmentChanged( EventArgs e )
    {
      if( HorizontalAlignmentChanged != null )
        HorizontalAlignmentChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion

    #region [ VerticalAlignment property/method/event ]

    private static readonly object VerticalAlignmentPropertyKey = new object();

    [Description( "The vertical alignment of the grid element's content when it is printed in a report." )]
    [Category( "Appearance" )]
    [AmbientValue( VerticalAlignment.Default )]
    [Localizable( true )]
    [ApplyToDesigner( true )]
    public VerticalAlignment VerticalAlignment
    {
      get
      {
        if( Properties.Contains( VerticalAlignmentPropertyKey ) )
          return (VerticalAlignment)Properties[VerticalAlignmentPropertyKey];

        return this.DefaultVerticalAlignment;
      }
      set
      {
        // Same rule as HorizontalAlignment: VerticalAlignment.Default clears the entry instead of
        // being stored.
        if( value == VerticalAlignment.Default )
        {
          this.ResetVerticalAlignment();
          return;
        }

        if( ( Properties.Contains( VerticalAlignmentPropertyKey ) ) && ( (VerticalAlignment)Properties[VerticalAlignmentPropertyKey] == value ) )
          return;

        Properties[VerticalAlignmentPropertyKey] = value;

        this.OnVerticalAlignmentChanged( EventArgs.Empty );
      }
    }

    protected virtual VerticalAlignment DefaultVerticalAlignment
    {
      get
      {
        return VerticalAlignment.Default;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsVerticalAlignmentDefined
    {
      get
      {
        return Properties.Contains( VerticalAlignmentPropertyKey );
      }
    }

    public void ResetVerticalAlignment()
    {
      if( Properties.Contains( VerticalAlignmentPropertyKey ) )
      {
        Properties.Remove( VerticalAlignmentPropertyKey );
        this.OnVerticalAlignmentChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeVerticalAlignment()
    {
      return this.IsVerticalAlignmentDefined;
    }

    [Description( "Raised when the value of the VerticalAlignment property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler VerticalAlignmentChanged;
    protected virtual void OnVerticalAlignmentChanged( EventArgs e )
    {
      if( VerticalAlignmentChanged != null )
        VerticalAlignmentChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion


    #region [ Trimming property/method/event ]

    private static readonly object TrimmingPropertyKey = new object();

    [Description( "Indicates how text displayed in cells will be trimmed when it exceeds the edges of the layout rectangle. " )]
    [Category( "Appearance" )]
    [ApplyToDesigner( true )]
    public StringTrimming Trimming
    {
      get
      {
        if( Properties.Contains( TrimmingPropertyKey ) )
          return (StringTrimming)Properties[TrimmingPropertyKey];

        return this.DefaultTrimming;
      }
      set
      {
        // No StringTrimming value resets this setting, so even StringTrimming.None is stored as an
        // explicit choice.
        if( ( Properties.Contains( TrimmingPropertyKey ) ) && ( (StringTrimming)Properties[TrimmingPropertyKey] == value ) )
          return;

        Properties[TrimmingPropertyKey] = value;

        this.OnTrimmingChanged( EventArgs.Empty );
      }
    }
    /// <summary>
    /// EllipsisWord is what Trimming reads when nothing is stored, but Apply does not copy it to
    /// the target unless it was assigned.
    /// </summary>
    protected virtual StringTrimming DefaultTrimming
    {
      get
      {
        return StringTrimming.EllipsisWord;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsTrimmingDefined
    {
      get
      {
        return Properties.Contains( TrimmingPropertyKey );
      }
    }

    public void ResetTrimming()
    {
      if( Properties.Contains( TrimmingPropertyKey ) )
      {
        Properties.Remove( TrimmingPropertyKey );
        this.OnTrimmingChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeTrimming()
    {
      return this.IsTrimmingDefined;
    }
    [Description( "Raised when the value of the Trimming property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler TrimmingChanged;
    protected virtual void OnTrimmingChanged( EventArgs e )
    {
      if( TrimmingChanged != null )
        TrimmingChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion

    #region [ OverrideUIStyle property/method/event ]

    private static readonly object OverrideUIStylePropertyKey = new object();

    [Description( "Indicates whether the UIStyle of the GridControl will be overridden." )]
    [Category( "Behavior" )]
    public bool OverrideUIStyle
    {
      get
      {
        if( Properties.Contains( OverrideUIStylePropertyKey ) )
          return (bool)Properties[OverrideUIStylePropertyKey];

        return this.DefaultOverrideUIStyle;
      }
      set
      {
        if( ( Properties.Contains( OverrideUIStylePropertyKey ) ) && ( (bool)Properties[OverrideUIStylePropertyKey] == value ) )
          return;

        Properties[OverrideUIStylePropertyKey] = value;

        this.OnOverrideUIStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// False is what OverrideUIStyle reads when nothing is stored.
    /// </summary>
    protected virtual bool DefaultOverrideUIStyle
    {
      get
      {
        return false;
      }
    }

    [XmlIgnore()]
    [Browsable( false )]
    public bool IsOverrideUIStyleDefined
    {
      get
      {
        return Properties.Contains( OverrideUIStylePropertyKey );
      }
    }

    public void ResetOverrideUIStyle()
    {
      if( Properties.Contains( OverrideUIStylePropertyKey ) )
      {
        Properties.Remove( OverrideUIStylePropertyKey );
        this.OnOverrideUIStyleChanged( EventArgs.Empty );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeOverrideUIStyle()
    {
      return Properties.Contains( OverrideUIStylePropertyKey );
    }

    [Description( "Raised when the value of the OverrideUIStyle property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler OverrideUIStyleChanged;
    protected virtual void OnOverrideUIStyleChanged( EventArgs e )
    {
      if( OverrideUIStyleChanged != null )
        OverrideUIStyleChanged( this, e );

      this.OnStyleChanged( e );
    }
    #endregion

    [Description( "Raised when the value of any visual property has been changed." )]
    [Category( "Property Changed" )]
    public event EventHandler StyleChanged;
    /// <summary>
    /// Every per-setting On*Changed method and Reset end up here, so an override sees each style
    /// change in one place; an override that skips this base call stops StyleChanged from being
    /// raised.
    /// </summary>
    protected virtual void OnStyleChanged( EventArgs e )
    {
      if( StyleChanged != null )
        StyleChanged( this, e );
    }

    #region IComponent and IDisposable members

    event EventHandler IComponent.Disposed
    {
      add { }
      remove { }
    }

    /// <summary>
    /// Only stores the site it is given; nothing in this class reads it.
    /// </summary>
    ISite IComponent.Site
    {
      get
      {
        return m_site;
      }
      set
      {
        m_site = value;
      }
    }

    void IDisposable.Dispose()
    {
    }
    #endregion

    /// <summary>
    /// Drops every stored setting at once by discarding the table, which Properties recreates on
    /// demand; only StyleChanged is raised, none of the per-setting events.
    /// </summary>
    public void Reset()
    {
      m_properties = null;
      this.OnStyleChanged( EventArgs.Empty );
    }

    /// <summary>
    /// Makes the element match this style. It first clears the element's own style, and for a
    /// CellRow each cell's style too, so values from earlier styling do not survive, then copies
    /// only the settings defined here. Throws ArgumentNullException for a null element.
    /// </summary>
    public virtual void Apply( GridElement element )
    {
      if( element == null )
        throw new ArgumentNullException( "element" );

      element.ResetStyle();

      CellRow row = element as CellRow;
      if( row != null )
      {
        // The cells are only reset; none of the settings below is copied to them, only to the row
        // itself.
        foreach( Cell cell in row.Cells )
        {
          cell.ResetStyle();
        }
      }

      // The Is*Defined checks keep this class's defaults from being copied, so the target keeps
      // its own defaults; for example, an undefined Trimming does not force EllipsisWord onto the
      // element.
      if( this.IsFontDefined )
        element.Font = this.Font;
      if( this.IsForeColorDefined )
        element.ForeColor = this.ForeColor;
      if( this.IsBackColorDefined )
        element.BackColor = this.BackColor;
      if( this.IsClipPartialLineDefined )
        element.ClipPartialLine = this.ClipPartialLine;
      if( this.IsWordWrapDefined )
        element.WordWrap = this.WordWrap;
      if( this.IsHorizontalAlignmentDefined )
        element.HorizontalAlignment = this.HorizontalAlignment;
      if( this.IsVerticalAlignmentDefined )
        element.VerticalAlignment = this.VerticalAlignment;
      if( this.IsTrimmingDefined )
        element.Trimming = this.Trimming;
      if( this.IsOverrideUIStyleDefined )
        element.OverrideUIStyle = this.OverrideUIStyle;
    }

    /// <summary>
    /// Same reset-then-copy-defined-settings pattern for the whole grid; unlike the element
    /// overload, no rows or cells are reset here.
    /// </summary>
    public virtual void Apply( GridControl grid )
    {
      if( grid is null )
        throw new ArgumentNullException( "grid" );

      grid.ResetStyle();

      if( this.IsFontDefined )
        grid.Font = this.Font;
      if( this.IsForeColorDefined )
        grid.ForeColor = this.ForeColor;
      if( this.IsBackColorDefined )
        grid.BackColor = this.BackColor;
      if( this.IsClipPartialLineDefined )
        grid.ClipPartialLine = this.ClipPartialLine;
      if( this.IsWordWrapDefined )
        grid.WordWrap = this.WordWrap;
      if( this.IsHorizontalAlignmentDefined )
        grid.HorizontalAlignment = this.HorizontalAlignment;
      if( this.IsVerticalAlignmentDefined )
        grid.VerticalAlignment = this.VerticalAlignment;
      if( this.IsTrimmingDefined )
        grid.Trimming = this.Trimming;
      if( this.IsOverrideUIStyleDefined )
        grid.OverrideUIStyle = this.OverrideUIStyle;
    }

    #region ICloneable Members

    /// <summary>
    /// Always returns a GridElementStyle built by the copy constructor, so a subclass that does not
    /// override this gets a base-class copy.
    /// </summary>
    public virtual object Clone()
    {
      return new GridElementStyle( this );
    }

    #endregion

    /// <summary>
    /// Creates the table on first access, so even read-only queries such as IsFontDefined allocate
    /// it; being protected, it gives derived classes the same table.
    /// </summary>
    protected IDictionary Properties
    {
      get
      {
        if( m_properties == null )
          m_properties = new LightHashtable();

        return m_properties;
      }
    }


    /// <summary>
    /// Compares effective values, defaults included, so a setting that is defined but equals the
    /// default counts the same as an undefined one; any difference returns false before the final
    /// base comparison.
    /// </summary>
    public override bool Equals( object obj )
    {
      GridElementStyle elementStyle = obj as GridElementStyle;

      if( elementStyle == null )
        return false;

      if(
        ( elementStyle.BackColor != this.BackColor )
        || ( elementStyle.ForeColor != this.ForeColor )
        || ( elementStyle.Font != this.Font )
        || ( elementStyle.HorizontalAlignment != this.HorizontalAlignment )
        || ( elementStyle.VerticalAlignment != this.VerticalAlignment )
        || ( elementStyle.ClipPartialLine != this.ClipPartialLine )
        || ( elementStyle.Trimming != this.Trimming )
        || ( elementStyle.WordWrap != this.WordWrap )
        || ( elementStyle.OverrideUIStyle != this.OverrideUIStyle )
        )
        return false;

      return base.Equals(  obj );
    }

    /// <summary>
    /// XORs the hashes of the same effective values that Equals compares, and a null Font adds
    /// nothing, so styles with equal effective values get equal hashes.
    /// </summary>
    public override int GetHashCode()
    {
      int hashCode = this.BackColor.GetHashCode();
      hashCode ^= this.ForeColor.GetHashCode();

      if( this.Font != null )
        hashCode ^= this.Font.GetHashCode();

      hashCode ^= this.HorizontalAlignment.GetHashCode();
      hashCode ^= this.VerticalAlignment.GetHashCode();
      hashCode ^= this.Trimming.GetHashCode();

      hashCode ^= this.WordWrap.GetHashCode();
      hashCode ^= this.ClipPartialLine.GetHashCode();

      hashCode ^= this.OverrideUIStyle.GetHashCode();

      return hashCode;
    }
  }
}
