/*
 * Holds an optional set of grid-wide appearance values and pushes only the ones that were
 * explicitly set onto a grid control and its detail and master grids. Each value is kept in the
 * inherited Properties store under its own static key. A getter returns the stored value or falls
 * back to a virtual Default property. A setter stores the value and raises a per-property changed
 * event that also calls OnStyleChanged, and a Reset method removes the entry. Colors reach XML
 * through XmlColor wrapper properties, and the three nested visual styles are created and cached
 * on first read but count as defined only when they differ from a fresh default.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Windows.Forms;
using System.Globalization;

using Xceed.Utils.XmlSerialization;



namespace Xceed.Grid
{
  /// <summary>
  /// A re-usable collection of visual attributes
  /// for a grid and its elements (GroupByBox, Columns, etc.).
  /// </summary>
  public class GridStyle : StatelessVisualGridElementStyle
  {
    /// <summary>
    /// Treats the static byte table as consecutive groups of four and turns group colorIndex into a
    /// Color, passing the bytes in order as alpha, red, green and blue to Color.FromArgb. For
    /// colorIndex 2 it reads entries 8, 9, 10 and 11. Valid indexes run from 0 to Length / 4 minus
    /// 1, and integer division means any trailing bytes that do not fill a whole group are never
    /// read.
    /// </summary>
    internal System.Drawing.Color GetColorPattern( int colorIndex )
    {
      // Rejects negative indexes and any index past the last full group before the array is
      // touched, so the caller gets ArgumentOutOfRangeException naming colorIndex rather than an
      // IndexOutOfRangeException.
      if( ( colorIndex < 0 ) || ( colorIndex >= m_styleColorPatterns.Length / 4 ) )
        throw new ArgumentOutOfRangeException( "colorIndex", colorIndex, "The color index must be between 0 and "
          + ( m_styleColorPatterns.Length / 4 ).ToString( System.Globalization.CultureInfo.InvariantCulture ) );

      // colorIndex * 4 is the offset of the group's first byte, and the other three bytes follow
      // it directly.
      return System.Drawing.Color.FromArgb( m_styleColorPatterns[ colorIndex * 4 ],
        m_styleColorPatterns[ colorIndex * 4 + 1 ],
        m_styleColorPatterns[ colorIndex * 4 + 2 ],
        m_styleColorPatterns[ colorIndex * 4 + 3 ] );
    }

    /// <summary>
    /// Each key is a distinct object instance, so lookups in Properties match by identity and no
    /// two properties can collide. Because the keys are static, the same key serves every GridStyle
    /// instance. For the simple values, whether a key is present is exactly what the matching
    /// Is...Defined property reports.
    /// </summary>
    private static readonly object BorderStylePropertyKey = new object();
    private static readonly object ClipCurrentCellSelectionPropertyKey = new object();
    private static readonly object ShowFocusRectanglePropertyKey = new object();
    private static readonly object GridLineColorPropertyKey = new object();
    private static readonly object GridLineStylePropertyKey = new object();
    private static readonly object ErrorBackColorPropertyKey = new object();
    private static readonly object ErrorForeColorPropertyKey = new object();
    private static readonly object SelectionBackColorPropertyKey = new object();
    private static readonly object SelectionForeColorPropertyKey = new object();
    private static readonly object InactiveSelectionBackColorPropertyKey = new object();
    private static readonly object InactiveSelectionForeColorPropertyKey = new object();
    private static readonly object SelectionVisualStylePropertyKey = new object();
    private static readonly object InactiveSelectionVisualStylePropertyKey = new object();
    private static readonly object ErrorVisualStylePropertyKey = new object();

    /// <summary>
    /// Starts with no entries of its own in Properties, so every getter returns its Default value
    /// and every Is...Defined check in this class is false until a property is set.
    /// </summary>
    public GridStyle()
    {
    }

    /// <summary>
    /// Unlike the color properties, this enum has no XmlIgnore and no wrapper, so XmlSerializer
    /// writes it directly.
    /// </summary>
    public System.Windows.Forms.BorderStyle BorderStyle
    {
      get
      {
        // A stored entry wins even when it equals the default; only ResetBorderStyle makes the
        // getter fall back again.
        if( Properties.Contains( GridStyle.BorderStylePropertyKey ) )
          return ( System.Windows.Forms.BorderStyle )this.Properties[ GridStyle.BorderStylePropertyKey ];

        return this.DefaultBorderStyle;
      }
      set
      {
        // Returns early only when a value is already stored and equal. Setting Fixed3D on a fresh
        // style therefore still stores it, raises BorderStyleChanged and makes
        // IsBorderStyleDefined true, so Apply will push it to the grid control.
        if( ( this.Properties.Contains( GridStyle.BorderStylePropertyKey ) ) && ( ( System.Windows.Forms.BorderStyle )this.Properties[ GridStyle.BorderStylePropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.BorderStylePropertyKey ] = value;
        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Overridable fallback used whenever no BorderStyle entry is stored; a subclass can change
    /// what an unset style reports without storing anything, and Apply still skips it.
    /// </summary>
    protected virtual System.Windows.Forms.BorderStyle DefaultBorderStyle
    {
      get
      {
        return System.Windows.Forms.BorderStyle.Fixed3D;
      }
    }

    /// <summary>
    /// Reports whether a value was set, not whether it differs from the default; Apply and
    /// ShouldSerializeBorderStyle both rely on this meaning.
    /// </summary>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsBorderStyleDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.BorderStylePropertyKey );
      }
    }

    /// <summary>
    /// Does nothing and raises no event when no value is stored, so calling it twice raises
    /// BorderStyleChanged at most once.
    /// </summary>
    public void ResetBorderStyle()
    {
      if( this.Properties.Contains( GridStyle.BorderStylePropertyKey ) )
      {
        this.Properties.Remove( GridStyle.BorderStylePropertyKey );
        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Follows the WinForms ShouldSerialize naming pattern, so the designer writes BorderStyle to
    /// code only when it was explicitly set.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeBorderStyle()
    {
      return this.IsBorderStyleDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the BorderStyle property is changed")]
    public event EventHandler BorderStyleChanged;
    /// <summary>
    /// Raises the specific event first and then the general OnStyleChanged from the base class, so
    /// listeners of either see every change; an override should call this base method to keep both
    /// notifications.
    /// </summary>
    protected virtual void OnBorderStyleChanged( EventArgs e )
    {
      if( this.BorderStyleChanged != null )
        this.BorderStyleChanged( this, e );

      this.OnStyleChanged( e );
    }


    /// <summary>
    /// Same stored-or-default pattern as BorderStyle; the setter compares with value.Equals on the
    /// boxed entry, which for bool compares the values.
    /// </summary>
    public bool ClipCurrentCellSelection
    {
      get
      {
        if( Properties.Contains( GridStyle.ClipCurrentCellSelectionPropertyKey ) )
          return ( bool )this.Properties[ GridStyle.ClipCurrentCellSelectionPropertyKey ];

        return this.DefaultClipCurrentCellSelection;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.ClipCurrentCellSelectionPropertyKey ) ) && ( value.Equals( this.Properties[ GridStyle.ClipCurrentCellSelectionPropertyKey ] ) ) )
          return;

        this.Properties[ GridStyle.ClipCurrentCellSelectionPropertyKey ] = value;
        this.OnClipCurrentCellSelectionChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Protected internal, so other code in the assembly can read the fallback; it is true when
    /// nothing is stored.
    /// </summary>
    protected internal virtual bool DefaultClipCurrentCellSelection
    {
      get
      {
        return true;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsClipCurrentCellSelectionDefined
    {
      get
      {
        return Properties.Contains( GridStyle.ClipCurrentCellSelectionPropertyKey );
      }
    }

    /// <summary>
    /// Raises the changed event only when an entry existed; after removal the getter reports
    /// DefaultClipCurrentCellSelection again.
    /// </summary>
    public void ResetClipCurrentCellSelection()
    {
      if( this.Properties.Contains( GridStyle.ClipCurrentCellSelectionPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.ClipCurrentCellSelectionPropertyKey );
        this.OnClipCurrentCellSelectionChanged( EventArgs.Empty );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeClipCurrentCellSelection()
    {
      // Checks Properties directly instead of going through IsClipCurrentCellSelectionDefined;
      // both give the same answer.
      return this.Properties.Contains( GridStyle.ClipCurrentCellSelectionPropertyKey );
    }

    public event EventHandler ClipCurrentCellSelectionChanged;
    /// <summary>
    /// Raises ClipCurrentCellSelectionChanged and then the general style change notification, for
    /// set and reset alike.
    /// </summary>
    protected virtual void OnClipCurrentCellSelectionChanged( EventArgs e )
    {
      if( this.ClipCurrentCellSelectionChanged != null )
        this.ClipCurrentCellSelectionChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Example: on a fresh style a read gives true from DefaultShowFocusRectangle; setting false
    /// stores it and raises ShowFocusRectangleChanged; setting false again returns early with no
    /// event.
    /// </summary>
    public bool ShowFocusRectangle
    {
      get
      {
        if( Properties.Contains( GridStyle.ShowFocusRectanglePropertyKey ) )
          return ( bool )this.Properties[ GridStyle.ShowFocusRectanglePropertyKey ];

        return this.DefaultShowFocusRectangle;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.ShowFocusRectanglePropertyKey ) ) && ( value.Equals( Properties[ GridStyle.ShowFocusRectanglePropertyKey ] ) ) )
          return;

        this.Properties[ GridStyle.ShowFocusRectanglePropertyKey ] = value;
        this.OnShowFocusRectangleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Protected internal fallback, true when no entry is stored. An override changes what the
    /// getter reports, but Apply copies stored values only, so it does not change what reaches a
    /// master grid.
    /// </summary>
    protected internal virtual bool DefaultShowFocusRectangle
    {
      get
      {
        return true;
      }
    }

    [Browsable( false )]
    [XmlIgnore]
    public bool IsShowFocusRectangleDefined
    {
      get
      {
        return Properties.Contains( GridStyle.ShowFocusRectanglePropertyKey );
      }
    }

    /// <summary>
    /// Removes the stored value and raises the event only if one existed, leaving the getter on
    /// DefaultShowFocusRectangle.
    /// </summary>
    public void ResetShowFocusRectangle()
    {
      if( this.Properties.Contains( GridStyle.ShowFocusRectanglePropertyKey ) )
      {
        this.Properties.Remove( GridStyle.ShowFocusRectanglePropertyKey );
        this.OnShowFocusRectangleChanged( EventArgs.Empty );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeShowFocusRectangle()
    {
      return this.Properties.Contains( GridStyle.ShowFocusRectanglePropertyKey );
    }

    public event EventHandler ShowFocusRectangleChanged;
    /// <summary>
    /// Raises ShowFocusRectangleChanged and then the general style change notification.
    /// </summary>
    protected virtual void OnShowFocusRectangleChanged( EventArgs e )
    {
      if( this.ShowFocusRectangleChanged != null )
        this.ShowFocusRectangleChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Marked XmlIgnore because the color reaches XML through XmlGridLineColor under the same
    /// element name.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color GridLineColor
    {
      get
      {
        if( Properties.Contains( GridStyle.GridLineColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.GridLineColorPropertyKey ];

        return this.DefaultGridLineColor;
      }
      set
      {
        // Color's == compares more than the ARGB value, so a named color and an unnamed color with
        // the same ARGB count as different, and the setter stores again and raises the event.
        if( ( this.Properties.Contains( GridStyle.GridLineColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.GridLineColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.GridLineColorPropertyKey ] = value;
        this.OnGridLineColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset, so a consumer reading GridLineColor on a fresh style gets Empty
    /// rather than a drawable color.
    /// </summary>
    protected virtual System.Drawing.Color DefaultGridLineColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsGridLineColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.GridLineColorPropertyKey );
      }
    }

    /// <summary>
    /// Removes the entry and raises the event; the debug-only assertion then checks that the getter
    /// has fallen back to DefaultGridLineColor.
    /// </summary>
    public void ResetGridLineColor()
    {
      if( this.Properties.Contains( GridStyle.GridLineColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.GridLineColorPropertyKey );
        this.OnGridLineColorChanged( EventArgs.Empty );

        Debug.Assert( this.GridLineColor.Equals( this.DefaultGridLineColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeGridLineColor()
    {
      return this.IsGridLineColorDefined;
    }

    /// <summary>
    /// XML-only mirror of GridLineColor, hidden from the designer and the property grid. On write
    /// it wraps the current color in an XmlColor, including the default when unset. On read it
    /// converts back through ToColor and goes through the GridLineColor setter, so the usual change
    /// event fires and the value becomes defined.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "GridLineColor" )]
    [Browsable( false )]
    public XmlColor XmlGridLineColor
    {
      get
      {
        return new XmlColor( this.GridLineColor );
      }
      set
      {
        this.GridLineColor = value.ToColor();
      }
    }

    /// <summary>
    /// Ties the wrapper's serialization to whether GridLineColor itself was set, so an unset color
    /// is not written through the wrapper either.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlGridLineColor()
    {
      return this.ShouldSerializeGridLineColor();
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the GridLineColor property is changed")]
    public event EventHandler GridLineColorChanged;
    /// <summary>
    /// Raises GridLineColorChanged and then OnStyleChanged; the XML setter reaches this through the
    /// GridLineColor setter.
    /// </summary>
    protected virtual void OnGridLineColorChanged( EventArgs e )
    {
      if( this.GridLineColorChanged != null )
        this.GridLineColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// DashStyle has no XML wrapper here and no XmlIgnore, so it serializes directly as an enum.
    /// </summary>
    public System.Drawing.Drawing2D.DashStyle GridLineStyle
    {
      get
      {
        if( Properties.Contains( GridStyle.GridLineStylePropertyKey ) )
          return ( System.Drawing.Drawing2D.DashStyle )this.Properties[ GridStyle.GridLineStylePropertyKey ];

        return this.DefaultGridLineStyle;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.GridLineStylePropertyKey ) ) && ( ( System.Drawing.Drawing2D.DashStyle )this.Properties[ GridStyle.GridLineStylePropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.GridLineStylePropertyKey ] = value;
        this.OnGridLineStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Solid when unset; as with the other defaults, Apply never copies this fallback to a master
    /// grid.
    /// </summary>
    protected virtual System.Drawing.Drawing2D.DashStyle DefaultGridLineStyle
    {
      get
      {
        return System.Drawing.Drawing2D.DashStyle.Solid;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsGridLineStyleDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.GridLineStylePropertyKey );
      }
    }

    /// <summary>
    /// Removes the entry and raises GridLineStyleChanged only if a value was stored.
    /// </summary>
    public void ResetGridLineStyle()
    {
      if( this.Properties.Contains( GridStyle.GridLineStylePropertyKey ) )
      {
        this.Properties.Remove( GridStyle.GridLineStylePropertyKey );
        this.OnGridLineStyleChanged( EventArgs.Empty );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeGridLineStyle()
    {
      return this.IsGridLineStyleDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the GridLineStyle property is changed")]
    public event EventHandler GridLineStyleChanged;
    protected virtual void OnGridLineStyleChanged( EventArgs e )
    {
      if( this.GridLineStyleChanged != null )
        this.GridLineStyleChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Same stored-or-default pattern as GridLineColor; Apply copies it only to elements that are
    /// detail grids.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color ErrorBackColor
    {
      get
      {
        if( Properties.Contains( GridStyle.ErrorBackColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.ErrorBackColorPropertyKey ];

        return this.DefaultErrorBackColor;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.ErrorBackColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.ErrorBackColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.ErrorBackColorPropertyKey ] = value;
        this.OnErrorBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset, like the other color defaults in this class.
    /// </summary>
    protected virtual System.Drawing.Color DefaultErrorBackColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsErrorBackColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.ErrorBackColorPropertyKey );
      }
    }

    /// <summary>
    /// Removes the entry and raises the event; the assertion confirms the getter now reports
    /// DefaultErrorBackColor.
    /// </summary>
    public void ResetErrorBackColor()
    {
      if( this.Properties.Contains( GridStyle.ErrorBackColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.ErrorBackColorPropertyKey );
        this.OnErrorBackColorChanged( EventArgs.Empty );

        Debug.Assert( this.ErrorBackColor.Equals( this.DefaultErrorBackColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeErrorBackColor()
    {
      return this.IsErrorBackColorDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the ErrorBackColor property is changed")]
    public event EventHandler ErrorBackColorChanged;
    protected virtual void OnErrorBackColorChanged( EventArgs e )
    {
      if( this.ErrorBackColorChanged != null )
        this.ErrorBackColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// XML mirror of ErrorBackColor, writing the current or default color through XmlColor and
    /// reading back through the ErrorBackColor setter.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "ErrorBackColor" )]
    [Browsable( false )]
    public XmlColor XmlErrorBackColor
    {
      get
      {
        return new XmlColor( this.ErrorBackColor );
      }
      set
      {
        this.ErrorBackColor = value.ToColor();
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlErrorBackColor()
    {
      return this.ShouldSerializeErrorBackColor();
    }

    /// <summary>
    /// Stored-or-default foreground color for the error state, copied by Apply only when it was
    /// set.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color ErrorForeColor
    {
      get
      {
        if( Properties.Contains( GridStyle.ErrorForeColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.ErrorForeColorPropertyKey ];

        return this.DefaultErrorForeColor;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.ErrorForeColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.ErrorForeColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.ErrorForeColorPropertyKey ] = value;
        this.OnErrorForeColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset.
    /// </summary>
    protected virtual System.Drawing.Color DefaultErrorForeColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsErrorForeColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.ErrorForeColorPropertyKey );
      }
    }

    /// <summary>
    /// Reset raises ErrorForeColorChanged only when a value was actually removed.
    /// </summary>
    public void ResetErrorForeColor()
    {
      if( this.Properties.Contains( GridStyle.ErrorForeColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.ErrorForeColorPropertyKey );
        this.OnErrorForeColorChanged( EventArgs.Empty );

        Debug.Assert( this.ErrorForeColor.Equals( this.DefaultErrorForeColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeErrorForeColor()
    {
      return this.IsErrorForeColorDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the ErrorForeColor property is changed")]
    public event EventHandler ErrorForeColorChanged;
    protected virtual void OnErrorForeColorChanged( EventArgs e )
    {
      if( this.ErrorForeColorChanged != null )
        this.ErrorForeColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// XML mirror of ErrorForeColor; reading it back goes through the ErrorForeColor setter, so the
    /// value becomes defined even if it equals the default.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "ErrorForeColor" )]
    [Browsable( false )]
    public XmlColor XmlErrorForeColor
    {
      get
      {
        return new XmlColor( this.ErrorForeColor );
      }
      set
      {
        this.ErrorForeColor = value.ToColor();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlErrorForeColor()
    {
      return this.ShouldSerializeErrorForeColor();
    }

    /// <summary>
    /// Selected-row background color, stored or defaulted; an explicit Color.Empty still counts as
    /// set and is copied by Apply.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color SelectionBackColor
    {
      get
      {
        if( Properties.Contains( GridStyle.SelectionBackColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.SelectionBackColorPropertyKey ];

        return this.DefaultSelectionBackColor;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.SelectionBackColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.SelectionBackColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.SelectionBackColorPropertyKey ] = value;
        this.OnSelectionBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset.
    /// </summary>
    protected virtual System.Drawing.Color DefaultSelectionBackColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsSelectionBackColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.SelectionBackColorPropertyKey );
      }
    }

    /// <summary>
    /// Removes the entry and raises the event, then asserts in debug builds that the getter matches
    /// DefaultSelectionBackColor.
    /// </summary>
    public void ResetSelectionBackColor()
    {
      if( this.Properties.Contains( GridStyle.SelectionBackColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.SelectionBackColorPropertyKey );
        this.OnSelectionBackColorChanged( EventArgs.Empty );

        Debug.Assert( this.SelectionBackColor.Equals( this.DefaultSelectionBackColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeSelectionBackColor()
    {
      return this.IsSelectionBackColorDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the SelectionBackColor property is changed")]
    public event EventHandler SelectionBackColorChanged;
    protected virtual void OnSelectionBackColorChanged( EventArgs e )
    {
      if( this.SelectionBackColorChanged != null )
        this.SelectionBackColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// XML mirror of SelectionBackColor, written only when ShouldSerializeXmlSelectionBackColor
    /// reports the color was set.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "SelectionBackColor" )]
    [Browsable( false )]
    public XmlColor XmlSelectionBackColor
    {
      get
      {
        return new XmlColor( this.SelectionBackColor );
      }
      set
      {
        this.SelectionBackColor = value.ToColor();
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlSelectionBackColor()
    {
      return this.ShouldSerializeSelectionBackColor();
    }

    /// <summary>
    /// Selected-row foreground color with the same stored-or-default behavior as
    /// SelectionBackColor.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color SelectionForeColor
    {
      get
      {
        if( Properties.Contains( GridStyle.SelectionForeColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.SelectionForeColorPropertyKey ];

        return this.DefaultSelectionForeColor;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.SelectionForeColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.SelectionForeColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.SelectionForeColorPropertyKey ] = value;
        this.OnSelectionForeColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset.
    /// </summary>
    protected virtual System.Drawing.Color DefaultSelectionForeColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsSelectionForeColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.SelectionForeColorPropertyKey );
      }
    }

    /// <summary>
    /// Raises SelectionForeColorChanged only when an entry existed.
    /// </summary>
    public void ResetSelectionForeColor()
    {
      if( this.Properties.Contains( GridStyle.SelectionForeColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.SelectionForeColorPropertyKey );
        this.OnSelectionForeColorChanged( EventArgs.Empty );

        Debug.Assert( this.SelectionForeColor.Equals( this.DefaultSelectionForeColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeSelectionForeColor()
    {
      return this.IsSelectionForeColorDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the SelectionForeColor property is changed")]
    public event EventHandler SelectionForeColorChanged;
    protected virtual void OnSelectionForeColorChanged( EventArgs e )
    {
      if( this.SelectionForeColorChanged != null )
        this.SelectionForeColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// XML mirror of SelectionForeColor through XmlColor.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "SelectionForeColor" )]
    [Browsable( false )]
    public XmlColor XmlSelectionForeColor
    {
      get
      {
        return new XmlColor( this.SelectionForeColor );
      }
      set
      {
        this.SelectionForeColor = value.ToColor();
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlSelectionForeColor()
    {
      return this.ShouldSerializeSelectionForeColor();
    }

    /// <summary>
    /// Background color for the inactive selection, following the same pattern as
    /// SelectionBackColor.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color InactiveSelectionBackColor
    {
      get
      {
        if( Properties.Contains( GridStyle.InactiveSelectionBackColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.InactiveSelectionBackColorPropertyKey ];

        return this.DefaultInactiveSelectionBackColor;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.InactiveSelectionBackColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.InactiveSelectionBackColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.InactiveSelectionBackColorPropertyKey ] = value;
        this.OnInactiveSelectionBackColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset.
    /// </summary>
    protected virtual System.Drawing.Color DefaultInactiveSelectionBackColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsInactiveSelectionBackColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.InactiveSelectionBackColorPropertyKey );
      }
    }

    /// <summary>
    /// Removes the entry, raises the event and asserts the fallback in debug builds.
    /// </summary>
    public void ResetInactiveSelectionBackColor()
    {
      if( this.Properties.Contains( GridStyle.InactiveSelectionBackColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.InactiveSelectionBackColorPropertyKey );
        this.OnInactiveSelectionBackColorChanged( EventArgs.Empty );

        Debug.Assert( this.InactiveSelectionBackColor.Equals( this.DefaultInactiveSelectionBackColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeInactiveSelectionBackColor()
    {
      return this.IsInactiveSelectionBackColorDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the InactiveSelectionBackColor property is changed")]
    public event EventHandler InactiveSelectionBackColorChanged;
    protected virtual void OnInactiveSelectionBackColorChanged( EventArgs e )
    {
      if( this.InactiveSelectionBackColorChanged != null )
        this.InactiveSelectionBackColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// XML mirror of InactiveSelectionBackColor through XmlColor.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "InactiveSelectionBackColor" )]
    [Browsable( false )]
    public XmlColor XmlInactiveSelectionBackColor
    {
      get
      {
        return new XmlColor( this.InactiveSelectionBackColor );
      }
      set
      {
        this.InactiveSelectionBackColor = value.ToColor();
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeXmlInactiveSelectionBackColor()
    {
      return this.ShouldSerializeInactiveSelectionBackColor();
    }

    /// <summary>
    /// Foreground color for the inactive selection, following the same pattern as
    /// SelectionForeColor.
    /// </summary>
    [XmlIgnore]
    public System.Drawing.Color InactiveSelectionForeColor
    {
      get
      {
        if( Properties.Contains( GridStyle.InactiveSelectionForeColorPropertyKey ) )
          return ( System.Drawing.Color )this.Properties[ GridStyle.InactiveSelectionForeColorPropertyKey ];

        return this.DefaultInactiveSelectionForeColor;
      }
      set
      {
        if( ( this.Properties.Contains( GridStyle.InactiveSelectionForeColorPropertyKey ) ) && ( ( System.Drawing.Color )this.Properties[ GridStyle.InactiveSelectionForeColorPropertyKey ] == value ) )
          return;

        this.Properties[ GridStyle.InactiveSelectionForeColorPropertyKey ] = value;
        this.OnInactiveSelectionForeColorChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Color.Empty when unset.
    /// </summary>
    protected virtual System.Drawing.Color DefaultInactiveSelectionForeColor
    {
      get
      {
        return System.Drawing.Color.Empty;
      }
    }

    [XmlIgnore]
    [Browsable( false )]
    public bool IsInactiveSelectionForeColorDefined
    {
      get
      {
        return this.Properties.Contains( GridStyle.InactiveSelectionForeColorPropertyKey );
      }
    }

    /// <summary>
    /// Raises InactiveSelectionForeColorChanged only when an entry existed.
    /// </summary>
    public void ResetInactiveSelectionForeColor()
    {
      if( this.Properties.Contains( GridStyle.InactiveSelectionForeColorPropertyKey ) )
      {
        this.Properties.Remove( GridStyle.InactiveSelectionForeColorPropertyKey );
        this.OnInactiveSelectionForeColorChanged( EventArgs.Empty );

        Debug.Assert( this.InactiveSelectionForeColor.Equals( this.DefaultInactiveSelectionForeColor ) );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public bool ShouldSerializeInactiveSelectionForeColor()
    {
      return this.IsInactiveSelectionForeColorDefined;
    }

    [Category("Property Changed")]
    [Description("Raised when the value of the InactiveSelectionForeColor property is changed")]
    public event EventHandler InactiveSelectionForeColorChanged;
    protected virtual void OnInactiveSelectionForeColorChanged( EventArgs e )
    {
      if( this.InactiveSelectionForeColorChanged != null )
        this.InactiveSelectionForeColorChanged( this, e );

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// XML mirror of InactiveSelectionForeColor through XmlColor.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [XmlElement( "InactiveSelectionForeColor" )]
    public XmlColor XmlInactiveSelectionForeColor
    {
      get
      {
        return new XmlColor( this.InactiveSelectionForeColor );
      }
      set
      {
        this.InactiveSelectionForeColor = value.ToColor();
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool ShouldSerializeXmlInactiveSelectionForeColor()
    {
      return this.ShouldSerializeInactiveSelectionForeColor();
    }

    /// <summary>
    /// Nested style for selected rows. Unlike the simple values, a read never returns a throwaway
    /// default: the first read with nothing stored builds DefaultSelectionVisualStyle, stores it
    /// and returns that same instance, so changes made to the returned object stay in this
    /// GridStyle.
    /// </summary>
    [Description( "The visual style of a selected row in the grid." )]
    [Category( "Appearance" )]
    [ApplyToDesigner( true )]
    public StatelessVisualGridElementStyle SelectionVisualStyle
    {
      get
      {
        if( Properties.Contains( GridStyle.SelectionVisualStylePropertyKey ) )
        {
          return ( StatelessVisualGridElementStyle )this.Properties[ GridStyle.SelectionVisualStylePropertyKey ];
        }

        // Because of this caching, Properties.Contains alone cannot tell whether the style was
        // set, which is why IsSelectionVisualStyleDefined also compares against a fresh default.
        StatelessVisualGridElementStyle selectionVisualStyle = this.DefaultSelectionVisualStyle;

        this.Properties[ GridStyle.SelectionVisualStylePropertyKey ] = selectionVisualStyle;

        return selectionVisualStyle;
      }
      set
      {
        // Null is rejected rather than treated as a reset; callers use ResetSelectionVisualStyle
        // for that.
        if( value == null )
          throw new ArgumentNullException( "value", "SelectionVisualStyle cannot be null." );

        // A value that Equals a freshly built default is not stored. The setter resets instead,
        // which removes the stored entry and raises the event only if that entry was counted as
        // defined.
        if( value.Equals( this.DefaultSelectionVisualStyle ) )
        {
          this.ResetSelectionVisualStyle();
          return;
        }

        // When the value equals the one already stored, nothing is stored and no event is raised.
        if( ( this.Properties.Contains( GridStyle.SelectionVisualStylePropertyKey ) ) && ( value.Equals( this.Properties[ GridStyle.SelectionVisualStylePropertyKey ] ) ) )
          return;

        this.Properties[ GridStyle.SelectionVisualStylePropertyKey ] = value;
        this.OnSelectionVisualStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Each read builds a new instance, so comparisons against it never share state with the stored
    /// style; an override supplies a different baseline for both the lazy getter and the defined
    /// check.
    /// </summary>
    protected virtual StatelessVisualGridElementStyle DefaultSelectionVisualStyle
    {
      get
      {
        return new StatelessVisualGridElementStyle();
      }
    }

    /// <summary>
    /// True only when an entry is stored and it does not Equal a fresh default. A style that was
    /// only read, or was edited back to default values, counts as undefined, and Apply skips it.
    /// </summary>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsSelectionVisualStyleDefined
    {
      get
      {
        return this.ShouldSerializeSelectionVisualStyle();
      }
    }

    /// <summary>
    /// When the stored style is not counted as defined, nothing is removed, so a cached default
    /// instance stays in Properties and keeps serving reads.
    /// </summary>
    public void ResetSelectionVisualStyle()
    {
      if( this.ShouldSerializeSelectionVisualStyle() )
      {
        this.Properties.Remove( GridStyle.SelectionVisualStylePropertyKey );
        this.OnSelectionVisualStyleChanged( EventArgs.Empty );

        // Debug-only check that removal made the style undefined; the next read builds and caches
        // a new default.
        Debug.Assert( !this.ShouldSerializeSelectionVisualStyle() );
      }
    }

    /// <summary>
    /// The &amp;&amp; tests Contains first, so the getter it then calls only returns the stored
    /// entry and never inserts one.
    /// </summary>
    private bool ShouldSerializeSelectionVisualStyle()
    {
      return ( this.Properties.Contains( GridStyle.SelectionVisualStylePropertyKey ) && !( this.SelectionVisualStyle.Equals( this.DefaultSelectionVisualStyle ) ) );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectionVisualStyle property is changed." )]
    public event EventHandler SelectionVisualStyleChanged;
    /// <summary>
    /// Raises SelectionVisualStyleChanged and then OnStyleChanged; it is reached from the setter
    /// and from a reset that removed a defined style.
    /// </summary>
    protected virtual void OnSelectionVisualStyleChanged( EventArgs e )
    {
      if( this.SelectionVisualStyleChanged != null )
      {
        this.SelectionVisualStyleChanged( this, e );
      }

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Style for inactive selected rows, using the same lazy, compare-to-default scheme as
    /// SelectionVisualStyle.
    /// </summary>
    [ApplyToDesigner( true )]
    [Description("The visual style of an inactive selected row in the grid.")]
    [Category("Appearance")]
    public StatelessVisualGridElementStyle InactiveSelectionVisualStyle
    {
      get
      {
        if( Properties.Contains( GridStyle.InactiveSelectionVisualStylePropertyKey ) )
        {
          return ( StatelessVisualGridElementStyle )this.Properties[ GridStyle.InactiveSelectionVisualStylePropertyKey ];
        }

        // The first read caches the default instance, so later reads and edits work on the same
        // object.
        StatelessVisualGridElementStyle inactiveSelectionVisualStyle = this.DefaultInactiveSelectionVisualStyle;

        this.Properties[ GridStyle.InactiveSelectionVisualStylePropertyKey ] = inactiveSelectionVisualStyle;

        return inactiveSelectionVisualStyle;
      }
      set
      {
        // Null throws instead of resetting.
        if( value == null )
          throw new ArgumentNullException( "value", "InactiveSelectionVisualStyle cannot be null." );

        // A value equal to a fresh default turns into a reset rather than being stored.
        if( value.Equals( this.DefaultInactiveSelectionVisualStyle ) )
        {
          this.ResetInactiveSelectionVisualStyle();
          return;
        }

        if( ( this.Properties.Contains( GridStyle.InactiveSelectionVisualStylePropertyKey ) ) && ( value.Equals( this.Properties[ GridStyle.InactiveSelectionVisualStylePropertyKey ] ) ) )
          return;

        this.Properties[ GridStyle.InactiveSelectionVisualStylePropertyKey ] = value;
        this.OnInactiveSelectionVisualStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// A new instance on every read serves as both the lazy initial value and the comparison
    /// baseline.
    /// </summary>
    protected virtual StatelessVisualGridElementStyle DefaultInactiveSelectionVisualStyle
    {
      get
      {
        return new StatelessVisualGridElementStyle();
      }
    }

    /// <summary>
    /// Set only when the stored style differs from a fresh default; a merely read style stays
    /// undefined.
    /// </summary>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsInactiveSelectionVisualStyleDefined
    {
      get
      {
        return this.ShouldSerializeInactiveSelectionVisualStyle();
      }
    }

    /// <summary>
    /// Removes the entry and raises the event only when the stored style was counted as defined.
    /// </summary>
    public void ResetInactiveSelectionVisualStyle()
    {
      if( this.ShouldSerializeInactiveSelectionVisualStyle() )
      {
        this.Properties.Remove( GridStyle.InactiveSelectionVisualStylePropertyKey );
        this.OnInactiveSelectionVisualStyleChanged( EventArgs.Empty );

        Debug.Assert( !this.ShouldSerializeInactiveSelectionVisualStyle() );
      }
    }

    /// <summary>
    /// Checks Contains before calling the getter, so the check never caches a default itself.
    /// </summary>
    private bool ShouldSerializeInactiveSelectionVisualStyle()
    {
      return ( this.Properties.Contains( GridStyle.InactiveSelectionVisualStylePropertyKey ) && !( this.InactiveSelectionVisualStyle.Equals( this.DefaultInactiveSelectionVisualStyle ) ) );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the InactiveSelectionVisualStyle property is changed." )]
    public event EventHandler InactiveSelectionVisualStyleChanged;
    /// <summary>
    /// Raises InactiveSelectionVisualStyleChanged and then the general style change notification.
    /// </summary>
    protected virtual void OnInactiveSelectionVisualStyleChanged( EventArgs e )
    {
      if( this.InactiveSelectionVisualStyleChanged != null )
      {
        this.InactiveSelectionVisualStyleChanged( this, e );
      }

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Style for rows with a cell in error, with the same lazy, compare-to-default behavior as the
    /// two selection styles.
    /// </summary>
    [ApplyToDesigner( true )]
    [Description("The visual style of a row that contains a cell that contains an error in the grid.")]
    [Category("Appearance")]
    public StatelessVisualGridElementStyle ErrorVisualStyle
    {
      get
      {
        if( Properties.Contains( GridStyle.ErrorVisualStylePropertyKey ) )
        {
          return ( StatelessVisualGridElementStyle )this.Properties[ GridStyle.ErrorVisualStylePropertyKey ];
        }

        // Caches the default on first read so edits to the returned instance persist in this
        // GridStyle.
        StatelessVisualGridElementStyle errorVisualStyle = this.DefaultErrorVisualStyle;

        this.Properties[ GridStyle.ErrorVisualStylePropertyKey ] = errorVisualStyle;

        return errorVisualStyle;
      }
      set
      {
        // Null throws instead of resetting.
        if( value == null )
          throw new ArgumentNullException( "value", "ErrorVisualStyle cannot be null." );

        // A value equal to a fresh default resets rather than stores, keeping
        // IsErrorVisualStyleDefined false.
        if( value.Equals( this.DefaultErrorVisualStyle ) )
        {
          this.ResetErrorVisualStyle();
          return;
        }

        if( ( this.Properties.Contains( GridStyle.ErrorVisualStylePropertyKey ) ) && ( value.Equals( this.Properties[ GridStyle.ErrorVisualStylePropertyKey ] ) ) )
          return;

        this.Properties[ GridStyle.ErrorVisualStylePropertyKey ] = value;
        this.OnErrorVisualStyleChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Built anew on each read and used as both the initial value and the baseline for the defined
    /// check.
    /// </summary>
    protected virtual StatelessVisualGridElementStyle DefaultErrorVisualStyle
    {
      get
      {
        return new StatelessVisualGridElementStyle();
      }
    }

    /// <summary>
    /// True only when a stored style exists and differs from a fresh default.
    /// </summary>
    [XmlIgnore]
    [Browsable( false )]
    public bool IsErrorVisualStyleDefined
    {
      get
      {
        return this.ShouldSerializeErrorVisualStyle();
      }
    }

    /// <summary>
    /// A cached default is left in place; only a style counted as defined is removed and reported.
    /// </summary>
    public void ResetErrorVisualStyle()
    {
      if( this.ShouldSerializeErrorVisualStyle() )
      {
        this.Properties.Remove( GridStyle.ErrorVisualStylePropertyKey );
        this.OnErrorVisualStyleChanged( EventArgs.Empty );

        Debug.Assert( !this.ShouldSerializeErrorVisualStyle() );
      }
    }

    /// <summary>
    /// Contains is tested first, so the getter call only reads the existing entry.
    /// </summary>
    private bool ShouldSerializeErrorVisualStyle()
    {
      return ( this.Properties.Contains( GridStyle.ErrorVisualStylePropertyKey ) && !( this.ErrorVisualStyle.Equals( this.DefaultErrorVisualStyle ) ) );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ErrorVisualStyle property is changed." )]
    public event EventHandler ErrorVisualStyleChanged;
    /// <summary>
    /// Raises ErrorVisualStyleChanged and then OnStyleChanged.
    /// </summary>
    protected virtual void OnErrorVisualStyleChanged( EventArgs e )
    {
      if( this.ErrorVisualStyleChanged != null )
      {
        this.ErrorVisualStyleChanged( this, e );
      }

      this.OnStyleChanged( e );
    }

    /// <summary>
    /// Applies the inherited settings to the control, then BorderStyle only if it was set, then
    /// passes grid.RootGrid on to Apply so the element-level settings reach the root grid. An unset
    /// BorderStyle leaves the control's own value untouched.
    /// </summary>
    public override void Apply( GridControl grid )
    {
      base.Apply( grid );

      if( this.IsBorderStyleDefined )
        grid.BorderStyle = this.BorderStyle;

      this.Apply( grid.RootGrid );
    }

    /// <summary>
    /// Copies only defined values, in tiers: an element that is not a DetailGrid gets just the base
    /// settings; a DetailGrid also gets the selection, inactive selection and error colors and
    /// styles; the grid line, clip and focus rectangle values are copied only when the element is
    /// also a MasterGrid.
    /// </summary>
    public override void Apply( GridElement element )
    {
      base.Apply( element );

      DetailGrid detailGrid = element as DetailGrid;
      // Returning here also skips the MasterGrid block below, so those four settings reach an
      // element only if it passes both casts.
      if( detailGrid == null )
        return;

      // Each check uses Is...Defined, so a color explicitly set to Color.Empty is still copied,
      // while an unset one leaves the grid's value alone.
      if( this.IsSelectionForeColorDefined )
        detailGrid.SelectionForeColor = this.SelectionForeColor;

      if( this.IsSelectionBackColorDefined )
        detailGrid.SelectionBackColor = this.SelectionBackColor;

      if( this.IsErrorBackColorDefined )
        detailGrid.ErrorBackColor = this.ErrorBackColor;

      if( this.IsErrorForeColorDefined )
        detailGrid.ErrorForeColor = this.ErrorForeColor;

      if( this.IsInactiveSelectionForeColorDefined )
        detailGrid.InactiveSelectionForeColor = this.InactiveSelectionForeColor;

      if( this.IsInactiveSelectionBackColorDefined )
        detailGrid.InactiveSelectionBackColor = this.InactiveSelectionBackColor;

      // The grid receives the result of Clone rather than this style's own stored instance. Only a
      // style that differs from a fresh default is sent.
      if( this.IsSelectionVisualStyleDefined )
        detailGrid.SelectionVisualStyle = (StatelessVisualGridElementStyle)this.SelectionVisualStyle.Clone();

      if( this.IsInactiveSelectionVisualStyleDefined )
        detailGrid.InactiveSelectionVisualStyle = (StatelessVisualGridElementStyle)this.InactiveSelectionVisualStyle.Clone();

      if( this.IsErrorVisualStyleDefined )
        detailGrid.ErrorVisualStyle = (StatelessVisualGridElementStyle)this.ErrorVisualStyle.Clone();

      // The second cast happens only after all detail-grid values are copied.
      MasterGrid masterGrid = element as MasterGrid;
      if( masterGrid == null )
        return;

      if( this.IsGridLineColorDefined )
        masterGrid.GridLineColor = this.GridLineColor;

      if( this.IsGridLineStyleDefined )
        masterGrid.GridLineStyle = this.GridLineStyle;

      if( this.IsClipCurrentCellSelectionDefined )
        masterGrid.ClipCurrentCellSelection = this.ClipCurrentCellSelection;

      if( this.IsShowFocusRectangleDefined )
        masterGrid.ShowFocusRectangle = this.ShowFocusRectangle;
    }

    /// <summary>
    /// Builds a new GridStyle through the protected copy constructor. GridStyle has no instance
    /// fields of its own, so the copy carries this style's values only as far as the base copy
    /// constructor copies Properties.
    /// </summary>
    public override object Clone()
    {
      return new GridStyle( this );
    }

    /// <summary>
    /// Used by Clone; it adds nothing beyond the base copy constructor because every value of this
    /// class sits in the inherited Properties.
    /// </summary>
    protected GridStyle( GridStyle gridStyle )
      : base( gridStyle )
    {
    }

    /// <summary>
    /// Static table shared by all instances and read only by GetColorPattern, four bytes per entry
    /// in alpha, red, green, blue order as passed to Color.FromArgb.
    /// </summary>
    private static byte[] m_styleColorPatterns = new byte[] {219,135,59,141,
      91,254,123,169,36,204,141,59,141,107,254,121,154,77,250,
      136,14,255,95,248,67,153,54,241,134,124,249,86,244,72,221,
      36,204,139,59,255,81,204,79,160,77,244,138,124,253,109,253,
      73,221,60,201,255,8,245,105,143,117,152,10,200,187,124,212,
      92,244,121,221,51,204,128,59,248,94,204,120,154,115,143,164,
      8,141,85,250,61,248,60,255,148,14,246,87,247,73,221,117,
      202,196,124,191,30,191,15,221,114,143,183,57,202,105,203,61,
      136,60,201,139,21,206,92,200,61,134,51,202,193};
  }
}
