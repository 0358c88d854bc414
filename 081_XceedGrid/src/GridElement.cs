/*
 * Defines the abstract base for grid elements. Each appearance or behavior setting (font, colors,
 * clipping, wrapping, alignment, trimming, read-only, visibility, UI-style override, tag, report
 * style) is kept in a keyed property bag provided by GridElementBase. A getter resolves a setting
 * in order: the element's own stored value, then the value taken from AmbientParent, then a
 * per-class default. Setters store the value, then request either a layout update through
 * SmartInvalidate or a plain repaint through InvalidateSelfOrGrid, and then raise a change event
 * kept in the same keyed handler store. Subclasses supply ParentGrid and AmbientParent, which
 * drive inheritance, visibility, paintability and the walk up to the root MasterGrid and its
 * GridControl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Globalization;
using Xceed.Grid.Reporting;
using Xceed.Utils;
using Xceed.UI;

namespace Xceed.Grid
{
  [
     DefaultProperty( "BackColor" ),
     DefaultEvent( "BackColorChanged" ),
     ToolboxItem( false ),
     DesignTimeVisible( false ),
     Designer( "Xceed.Grid.Design.GridElementDesigner, Xceed.Grid.Design, Version=3.8.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6" )
  ]
  public abstract class GridElement : GridElementBase, IComponent
  {
    #region Protected enum

    /// <summary>
    /// Three-state flag consumed by SetVisibleCore: True and False store an explicit own value,
    /// while Ambient removes the stored value so visibility is taken from the parent and the
    /// default again.
    /// </summary>
    protected enum AmbientBool
    {
      True = 1,
      False = 0,
      Ambient = -1,
    }

    #endregion

    /// <summary>
    /// Runs once, before the type is first used. It calls Licenser.Unlock only when the component
    /// model reports design-time usage; at run time it does nothing.
    /// </summary>
    static GridElement()
    {
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
      {
        Licenser.Unlock();
      }
    }

    protected GridElement()
    {
    }

    /// <summary>
    /// Hands the template to the base class. The ReportStyle getter later asks
    /// IsTemplatePropertyDefined and clones the template's report style, so this is the constructor
    /// through which a template's settings can reach the element.
    /// </summary>
    protected GridElement( GridElement template )
      : base( template )
    {
    }

    /// <summary>
    /// Ignores its argument and does no setup of its own. Unlike the template constructor it passes
    /// nothing to the base class.
    /// </summary>
    internal GridElement( bool minimumContentForMasterGridClonning )
    {
    }

    #region Font

#region Font Property

    [
    Localizable( true ),
    AmbientValue( null ),
    Category( "Appearance" ),
    Description( "The font of the grid element." ),
    ApplyToDesigner( true )
    ]
    public Font Font
    {
      get
      {
        // Resolution order: own stored value, then AmbientFont, then DefaultFont. GetPropertyValue
        // returns the PropertyNotSetObject sentinel rather than null when nothing is stored, which
        // is why the check is against that object.
        object font = this.GetPropertyValue( GridElement.FontPropertyKey );

        if( font != PropertyNotSetObject )
          return ( Font ) font;
        // The base IsFontAmbient reports true whenever no own value is defined, so DefaultFont is
        // reached here only through an override that reports false.
        if( this.IsFontAmbient == true )
          return this.AmbientFont;
        return this.DefaultFont;
      }
      set
      {
        // This setter never stores null. Null removes the own value, so the getter shows the
        // parent's font, or Control.DefaultFont when there is no ambient parent.
        if( value == null )
        {
          // Reset the property to its default value.
          this.ResetFont();
          return;
        }

        // Skip when same value.
        if( this.IsPropertyDefined( GridElement.FontPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.FontPropertyKey ) ) == true )
        {
          return;
        }

        // The value is stored before SmartInvalidate so that any size recalculation measures with
        // the new font. Passing true for both flags means rows in Minimum or AllContent
        // auto-height mode, and elements that are neither a row nor a cell with a row, get a full
        // rectangle update.
        this.SetPropertyValue( GridElement.FontPropertyKey, value );
        this.SmartInvalidate( true, true );
        // The event is raised last, so handlers read the new Font and see the grid already
        // invalidated.
        this.OnFontChanged( EventArgs.Empty );
      }
    }

    protected virtual Font DefaultFont
    {
      get
      {
        // The Windows Forms system default font, used when there is no ambient parent or when an
        // override stops inheritance.
        return Control.DefaultFont;
      }
    }

    protected virtual Font AmbientFont
    {
      get
      {
        // The parent's Font getter resolves through its own parent in the same way. An element
        // with no own font therefore climbs until it meets an ancestor with a stored font, or an
        // element with no ambient parent, which yields DefaultFont.
        GridElement parent = this.AmbientParent;

        if( parent != null )
          return parent.Font;
        return this.DefaultFont;
      }
    }

    [Browsable( false )]
    public virtual bool IsFontAmbient
    {
      get
      {
        // Virtual, so a subclass can return false to stop taking the parent's font and fall back
        // to DefaultFont instead.
        return this.IsPropertyDefined( GridElement.FontPropertyKey ) == false;
      }
    }
#endregion Font Property

#region Font Methods

    public void ResetFont()
    {
			// Does nothing, and raises no event, when no own value is stored. Two calls in a row
			// therefore raise FontChanged only once.
			if (this.IsPropertyDefined (GridElement.FontPropertyKey) == true)
			{
				this.RemovePropertyValue( GridElement.FontPropertyKey );
				this.SmartInvalidate( true, true );
				this.OnFontChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeFont()
    {
      // Designer serialization hook: only a font stored on this element is written out. A font
      // that only comes from the parent or the default is not serialized.
      return this.IsPropertyDefined( GridElement.FontPropertyKey );
    }

#endregion Font Methods

#region FontChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the Font property is changed" )
    ]
    public new event EventHandler FontChanged
    {
      add
      {
        // Handlers go into the inherited keyed handler store under FontChangedEventKey. The new
        // modifier hides an inherited member of the same name, so code that reaches the element
        // through the base type does not subscribe here.
        this.AddHandler( GridElement.FontChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.FontChangedEventKey, value );
      }
    }

    protected virtual void OnFontChanged( EventArgs e )
    {
      // Overrides that skip this call keep FontChanged handlers from running.
      this.RaiseEvent( GridElement.FontChangedEventKey, e );
    }

#endregion FontChanged Event

    //Fields
    private static readonly object FontPropertyKey = new object();
    /// <summary>
    /// Each setting has its own pair of private key objects, one for the stored value and one for
    /// its changed event. They are compared by reference, so every new object() is a distinct key
    /// that no other class can reproduce.
    /// </summary>
    private static readonly object FontChangedEventKey = new object();
#endregion Font

#region ForeColor

#region ForeColor Property

    [
    Category( "Appearance" ),
    Description( "The foreground color of the grid element." ),
    ApplyToDesigner( true )
    ]
    public Color ForeColor
    {
      get
      {
        // Same lookup as Font: own value, then AmbientForeColor, then DefaultForeColor.
        object foreColor = this.GetPropertyValue( GridElement.ForeColorPropertyKey );

        if( foreColor != PropertyNotSetObject )
          return ( Color ) foreColor;
        if( this.IsForeColorAmbient == true )
          return this.AmbientForeColor;
        return this.DefaultForeColor;
      }
      set
      {
        // An empty value is used for the null case.
        if( value.IsEmpty )
        {
          // Reset the property to its default value.
          this.ResetForeColor();
          // Color.Empty works as "no value": it removes the own color instead of being stored, so
          // an explicit Empty fore color cannot be set.
          return;
        }

        // Skip when same value.
        if( this.IsPropertyDefined( GridElement.ForeColorPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.ForeColorPropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.ForeColorPropertyKey, value );
        // A color does not change sizes, so only a repaint is requested and no rectangle update
        // through SmartInvalidate.
        this.InvalidateSelfOrGrid();
        this.OnForeColorChanged( EventArgs.Empty );
      }
    }

    protected virtual Color DefaultForeColor
    {
      get
      {
        // The Windows Forms system default text color, used at the top of the ambient chain.
        return Control.DefaultForeColor;
      }
    }

    protected virtual Color AmbientForeColor
    {
      get
      {
        // Like AmbientFont, this climbs the ambient chain until an ancestor has a stored color.
        GridElement parent = this.AmbientParent;

        if( parent != null )
          return parent.ForeColor;
        return this.DefaultForeColor;
      }
    }

    [Browsable( false )]
    public virtual bool IsForeColorAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.ForeColorPropertyKey ) == false;
      }
    }

#endregion ForeColor Property

#region ForeColor Methods

    public void ResetForeColor()
    {
			// Returns without repainting or raising an event when nothing is stored.
			if (this.IsPropertyDefined (GridElement.ForeColorPropertyKey) == true)
			{
				this.RemovePropertyValue( GridElement.ForeColorPropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnForeColorChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeForeColor()
    {
      return this.IsPropertyDefined( GridElement.ForeColorPropertyKey );
    }

#endregion ForeColor Methods

#region ForeColorChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the ForeColor property is changed" )
    ]
    public new event EventHandler ForeColorChanged
    {
      add
      {
        this.AddHandler( GridElement.ForeColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.ForeColorChangedEventKey, value );
      }
    }

    protected virtual void OnForeColorChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.ForeColorChangedEventKey, e );
    }

#endregion ForeColorChanged Event

    //Fields
    private static readonly object ForeColorPropertyKey = new object();
    private static readonly object ForeColorChangedEventKey = new object();
#endregion ForeColor

#region BackColor

#region BackColor Property

    [
    Category( "Appearance" ),
    Description( "The background color of the grid element." ),
    ApplyToDesigner( true )
    ]
    public Color BackColor
    {
      get
      {
        // Resolved the same way as ForeColor: own value, then AmbientBackColor, then
        // DefaultBackColor.
        object backColor = this.GetPropertyValue( GridElement.BackColorPropertyKey );

        if( backColor != PropertyNotSetObject )
          return ( Color ) backColor;
        if( this.IsBackColorAmbient == true )
          return this.AmbientBackColor;
        return this.DefaultBackColor;
      }
      set
      {
        // An empty value is used for the null case.
        if( value.IsEmpty )
        {
          // Reset the property to its default value.
          this.ResetBackColor();
          return;
        }

        // Color.Equals compares the stored color's name state as well as its ARGB value. Setting
        // Color.FromArgb(255, 255, 0, 0) over a stored Color.Red is therefore not skipped: the new
        // value is stored and BackColorChanged is raised.
        if( this.IsPropertyDefined( GridElement.BackColorPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.BackColorPropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.BackColorPropertyKey, value );
        // Repaint only, as with ForeColor; background color does not affect layout.
        this.InvalidateSelfOrGrid();
        this.OnBackColorChanged( EventArgs.Empty );
      }
    }

    protected virtual Color DefaultBackColor
    {
      get
      {
        // Control.DefaultBackColor, the system control color.
        return Control.DefaultBackColor;
      }
    }

    protected virtual Color AmbientBackColor
    {
      get
      {
        GridElement parent = this.AmbientParent;

        if( parent != null )
          return parent.BackColor;
        return this.DefaultBackColor;
      }
    }

    [Browsable( false )]
    public virtual bool IsBackColorAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.BackColorPropertyKey ) == false;
      }
    }

#endregion BackColor Property

#region BackColor Methods

    public void ResetBackColor()
    {
			// Removing the value makes BackColor follow the ambient parent again. The repaint and
			// the event happen only when something was actually removed.
			if (this.IsPropertyDefined (GridElement.BackColorPropertyKey) == true)
			{
				this.RemovePropertyValue( GridElement.BackColorPropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnBackColorChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeBackColor()
    {
      return this.IsPropertyDefined( GridElement.BackColorPropertyKey );
    }

#endregion BackColor Methods

#region BackColorChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the BackColor property is changed" )
    ]
    public new event EventHandler BackColorChanged
    {
      add
      {
        this.AddHandler( GridElement.BackColorChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.BackColorChangedEventKey, value );
      }
    }

    protected virtual void OnBackColorChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.BackColorChangedEventKey, e );

    }

#endregion BackColorChanged event

    //Fields
    private static readonly object BackColorPropertyKey = new object();
    private static readonly object BackColorChangedEventKey = new object();
#endregion BackColor

#region ClipPartialLine

#region ClipPartialLine Property

    [
    Category( "Appearance" ),
    Description( "Indicates if partial lines should be clipped." ),
    ApplyToDesigner( true )
    ]
    public bool ClipPartialLine
    {
      get
      {
        // Being a bool, this setting has no "unset" input value. The only way back to the
        // inherited value is ResetClipPartialLine.
        object clipPartialLine = this.GetPropertyValue( GridElement.ClipPartialLinePropertyKey );

        if( clipPartialLine != PropertyNotSetObject )
          return ( bool ) clipPartialLine;
        if( this.IsClipPartialLineAmbient == true )
          return this.AmbientClipPartialLine;
        return this.DefaultClipPartialLine;
      }
      set
      {
        // Any bool passed in, even one equal to the inherited value, is stored unless an equal own
        // value already exists. For example, setting true on an element that inherits true still
        // defines the property, so ShouldSerializeClipPartialLine becomes true.
        if( this.IsPropertyDefined( GridElement.ClipPartialLinePropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.ClipPartialLinePropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.ClipPartialLinePropertyKey, value );
        this.InvalidateSelfOrGrid();
        this.OnClipPartialLineChanged( EventArgs.Empty );
      }
    }

    protected virtual bool DefaultClipPartialLine
    {
      get
      {
        // Partial lines are clipped by default at the top of the ambient chain.
        return true;
      }
    }

    protected virtual bool AmbientClipPartialLine
    {
      get
      {
        GridElement parent = this.AmbientParent;

        if( parent != null )
          return parent.ClipPartialLine;
        return this.DefaultClipPartialLine;
      }
    }

    [Browsable( false )]
    public virtual bool IsClipPartialLineAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.ClipPartialLinePropertyKey ) == false;
      }
    }
#endregion ClipPartialLine Property

#region ClipPartialLine Methods

    public void ResetClipPartialLine()
    {
			if (this.IsPropertyDefined (GridElement.ClipPartialLinePropertyKey) == true)
			{
				// Repaint only; clipping changes what is drawn, not the computed sizes.
				this.RemovePropertyValue( GridElement.ClipPartialLinePropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnClipPartialLineChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeClipPartialLine()
    {
      return this.IsPropertyDefined( GridElement.ClipPartialLinePropertyKey );
    }

#endregion ClipPartialLine Methods

#region ClipPartialLineChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the ClipPartialLine property is changed." )
    ]
    public event EventHandler ClipPartialLineChanged
    {
      add
      {
        this.AddHandler( GridElement.ClipPartialLineChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.ClipPartialLineChangedEventKey, value );
      }
    }

    protected virtual void OnClipPartialLineChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.ClipPartialLineChangedEventKey, e );
    }

#endregion ClipPartialLineChanged Event

    //Fields
    private static readonly object ClipPartialLinePropertyKey = new object();
    private static readonly object ClipPartialLineChangedEventKey = new object();
#endregion ClipPartialLine

#region WordWrap

#region WordWrap Property

    [
    Category( "Appearance" ),
    Description( "Indicates if the text of the grid element should be wrapped." ),
    ApplyToDesigner( true )
    ]
    public bool WordWrap
    {
      get
      {
        // Own value, then AmbientWordWrap, then DefaultWordWrap.
        object wordWrap = this.GetPropertyValue( GridElement.WordWrapPropertyKey );

        if( wordWrap != PropertyNotSetObject )
          return ( bool ) wordWrap;
        if( this.IsWordWrapAmbient == true )
          return this.AmbientWordWrap;
        return this.DefaultWordWrap;
      }
      set
      {
        // Skip when same value.
        if( this.IsPropertyDefined( GridElement.WordWrapPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.WordWrapPropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.WordWrapPropertyKey, value );
        // (false, true) requests a rectangle update only for rows in AllContent auto-height mode,
        // or for elements with no row at all. Example: a cell whose row uses
        // AutoHeightMode.Minimum evaluates (Minimum && false) || (false) to false and is just
        // repainted.
        this.SmartInvalidate( false, true );
        this.OnWordWrapChanged( EventArgs.Empty );
      }
    }

    protected virtual bool DefaultWordWrap
    {
      get
      {
        // Text wraps by default when no ancestor sets a value.
        return true;
      }
    }

    protected virtual bool AmbientWordWrap
    {
      get
      {
        GridElement parent = this.AmbientParent;

        if( parent != null )
          return parent.WordWrap;
        return this.DefaultWordWrap;
      }
    }

    [Browsable( false )]
    public virtual bool IsWordWrapAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.WordWrapPropertyKey ) == false;
      }
    }

#endregion WordWrap Property

#region WordWrap Methods

    public void ResetWordWrap()
    {
			if (this.IsPropertyDefined (GridElement.WordWrapPropertyKey) == true)
			{
				this.RemovePropertyValue( GridElement.WordWrapPropertyKey );
				// Uses the same invalidation flags as the setter, so a reset relays out exactly
				// the rows a change would.
				this.SmartInvalidate( false, true );
				this.OnWordWrapChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeWordWrap()
    {
      return this.IsPropertyDefined( GridElement.WordWrapPropertyKey );
    }

#endregion WordWrap Methods

#region WordWrapChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the WordWrap property is changed." )
    ]
    public event EventHandler WordWrapChanged
    {
      add
      {
        this.AddHandler( GridElement.WordWrapChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.WordWrapChangedEventKey, value );
      }
    }

    protected virtual void OnWordWrapChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.WordWrapChangedEventKey, e );
    }

#endregion WordWrapChanged Event

    //Fields
    private static readonly object WordWrapPropertyKey = new object();
    private static readonly object WordWrapChangedEventKey = new object();
#endregion WordWrap

#region HorizontalAlignment

#region HorizontalAlignment Property

    [
    Localizable( true ),
    AmbientValue( HorizontalAlignment.Default ),
    Category( "Appearance" ),
    Description( "The horizontal alignment of the grid element's content." ),
    ApplyToDesigner( true )
    ]
    public HorizontalAlignment HorizontalAlignment
    {
      get
      {
        // A stored value is never Default, because the setter turns Default into a reset. Default
        // can still come out of this getter through the ambient chain or
        // DefaultHorizontalAlignment.
        object horizontalAlignment = this.GetPropertyValue( GridElement.HorizontalAlignmentPropertyKey );

        if( horizontalAlignment != PropertyNotSetObject )
          return ( HorizontalAlignment ) horizontalAlignment;
        if( this.IsHorizontalAlignmentAmbient == true )
          return this.AmbientHorizontalAlignment;
        return this.DefaultHorizontalAlignment;
      }
      set
      {
        // Default is the "unset" value for this property: it removes the own alignment instead of
        // being stored.
        if( value == HorizontalAlignment.Default )
        {
          // Reset the property to its default value.
          this.ResetHorizontalAlignment();
          return;
        }

        // Skip when same value.
        if( this.IsPropertyDefined( GridElement.HorizontalAlignmentPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.HorizontalAlignmentPropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.HorizontalAlignmentPropertyKey, value );
        // Alignment changes position content within existing bounds, so only a repaint is
        // requested.
        this.InvalidateSelfOrGrid();
        this.OnHorizontalAlignmentChanged( EventArgs.Empty );
      }
    }

    protected virtual HorizontalAlignment DefaultHorizontalAlignment
    {
      get
      {
        // Returns Default rather than a concrete side. The concrete value is picked later from the
        // column's data type by GetDefaultHorizontalAlignment, through the Alignment property.
        return HorizontalAlignment.Default;
      }
    }

    protected virtual HorizontalAlignment AmbientHorizontalAlignment
    {
      get
      {
        // With no ambient parent this yields Default, which Alignment resolves per data type.
        GridElement parent = this.AmbientParent;

        // The value of AmbientHorizontalAlignment only applies to GridElements that support
        // the HorizontalAlignment property.
        if( parent != null )
          return parent.HorizontalAlignment;
        return this.DefaultHorizontalAlignment;
      }
    }

    [Browsable( false )]
    public virtual bool IsHorizontalAlignmentAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.HorizontalAlignmentPropertyKey ) == false;
      }
    }

#endregion HorizontalAlignment Property

#region HorizontalAlignment Methods

    public void ResetHorizontalAlignment()
    {
			if (this.IsPropertyDefined (GridElement.HorizontalAlignmentPropertyKey) == true)
			{
				// After removal the getter again follows the ambient chain, usually ending in
				// Default.
				this.RemovePropertyValue( GridElement.HorizontalAlignmentPropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnHorizontalAlignmentChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeHorizontalAlignment()
    {
      return this.IsPropertyDefined( GridElement.HorizontalAlignmentPropertyKey );
    }

#endregion HorizontalAlignment Methods

#region HorizontalAlignmentChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the HorizontalAlignment property is changed." )
    ]
    public event EventHandler HorizontalAlignmentChanged
    {
      add
      {
        this.AddHandler( GridElement.HorizontalAlignmentChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.HorizontalAlignmentChangedEventKey, value );
      }
    }

    protected virtual void OnHorizontalAlignmentChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.HorizontalAlignmentChangedEventKey, e );
    }
#endregion HorizontalAlignmentChanged Event

    //Fields
    private static readonly object HorizontalAlignmentPropertyKey = new object();
    private static readonly object HorizontalAlignmentChangedEventKey = new object();
#endregion HorizontalAlignment

#region VerticalAlignment

#region VerticalAlignment Property

    [
    Localizable( true ),
    AmbientValue( VerticalAlignment.Default ),
    Category( "Appearance" ),
    Description( "The vertical alignment of the grid element's content." ),
    ApplyToDesigner( true )
    ]
    public VerticalAlignment VerticalAlignment
    {
      get
      {
        // Own value, then AmbientVerticalAlignment, then DefaultVerticalAlignment. As with the
        // horizontal property, Default can come out of the chain but is never stored.
        object verticalAlignment = this.GetPropertyValue( GridElement.VerticalAlignmentPropertyKey );

        if( verticalAlignment != PropertyNotSetObject )
          return ( VerticalAlignment ) verticalAlignment;
        if( this.IsVerticalAlignmentAmbient == true )
          return this.AmbientVerticalAlignment;
        return this.DefaultVerticalAlignment;
      }
      set
      {
        // Default removes the own value instead of storing it.
        if( value == VerticalAlignment.Default )
        {
          // Reset the property to its default value.
          this.ResetVerticalAlignment();
          return;
        }

        // Skip when same value.
        if( this.IsPropertyDefined( GridElement.VerticalAlignmentPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.VerticalAlignmentPropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.VerticalAlignmentPropertyKey, value );
        this.InvalidateSelfOrGrid();
        this.OnVerticalAlignmentChanged( EventArgs.Empty );
      }
    }

    protected virtual VerticalAlignment DefaultVerticalAlignment
    {
      get
      {
        // Like the horizontal default, Default here is resolved later by
        // GetDefaultVerticalAlignment.
        return VerticalAlignment.Default;
      }
    }

    protected virtual VerticalAlignment AmbientVerticalAlignment
    {
      get
      {
        GridElement parent = this.AmbientParent;

        // The value of AmbientVerticalAlignment only applies to GridElements that support
        // the VerticalAlignment property.
        if( parent != null )
          return parent.VerticalAlignment;
        return this.DefaultVerticalAlignment;
      }
    }

    [Browsable( false )]
    public virtual bool IsVerticalAlignmentAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.VerticalAlignmentPropertyKey ) == false;
      }
    }
#endregion VerticalAlignment Property

#region VerticalAlignment Methods
    public void ResetVerticalAlignment()
    {
			if (this.IsPropertyDefined (GridElement.VerticalAlignmentPropertyKey) == true)
			{
				// Reset goes through the same repaint and event path as a change.
				this.RemovePropertyValue( GridElement.VerticalAlignmentPropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnVerticalAlignmentChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeVerticalAlignment()
    {
      return this.IsPropertyDefined( GridElement.VerticalAlignmentPropertyKey );
    }
#endregion VerticalAlignment Methods

#region VerticalAlignmentChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the VerticalAlignement property is changed." )
    ]
    public event EventHandler VerticalAlignmentChanged
    {
      add
      {
        this.AddHandler( GridElement.VerticalAlignmentChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.VerticalAlignmentChangedEventKey, value );
      }
    }

    protected virtual void OnVerticalAlignmentChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.VerticalAlignmentChangedEventKey, e );
    }

#endregion VerticalAlignmentChanged Event

#region Alignment Property

    [Browsable( false )]
    public ContentAlignment Alignment
    {
      // Combines both alignments into one ContentAlignment and resolves Default per data type.
      // Example: a Cell in an Int32 column with no alignment set anywhere reads Default for both,
      // which resolve to Right and Top, giving TopRight. A Boolean column gives Center and Center,
      // giving MiddleCenter.
      get
      {
        VerticalAlignment verticalAlignment = this.VerticalAlignment;
        HorizontalAlignment horizontalAlignment = this.HorizontalAlignment;

        if( horizontalAlignment == HorizontalAlignment.Default )
          horizontalAlignment = this.GetDefaultHorizontalAlignment();

        if( verticalAlignment == VerticalAlignment.Default )
          verticalAlignment = this.GetDefaultVerticalAlignment();

        // Maps each vertical row of the 3x3 grid of ContentAlignment values. A horizontal value
        // other than Left, Center or Right breaks out of its case.
        switch( verticalAlignment )
        {
          case VerticalAlignment.Top:
            {
              if( horizontalAlignment == HorizontalAlignment.Left )
                return ContentAlignment.TopLeft;
              if( horizontalAlignment == HorizontalAlignment.Center )
                return ContentAlignment.TopCenter;
              if( horizontalAlignment == HorizontalAlignment.Right )
                return ContentAlignment.TopRight;
              break;
            }

          case VerticalAlignment.Center:
            {
              if( horizontalAlignment == HorizontalAlignment.Left )
                return ContentAlignment.MiddleLeft;
              if( horizontalAlignment == HorizontalAlignment.Center )
                return ContentAlignment.MiddleCenter;
              if( horizontalAlignment == HorizontalAlignment.Right )
                return ContentAlignment.MiddleRight;
              break;
            }

          case VerticalAlignment.Bottom:
            {
              if( horizontalAlignment == HorizontalAlignment.Left )
                return ContentAlignment.BottomLeft;
              if( horizontalAlignment == HorizontalAlignment.Center )
                return ContentAlignment.BottomCenter;
              if( horizontalAlignment == HorizontalAlignment.Right )
                return ContentAlignment.BottomRight;
              break;
            }
        }

        // Reached for any combination the switch does not map, including an unmatched vertical
        // value.
        throw new GridInternalException( "The values of the HorizontalAlignment or VerticalAlignment properties are set to unexcepted values." );
      }
    }
#endregion Alignment Property

    //Fields
    private static readonly object VerticalAlignmentPropertyKey = new object();
    private static readonly object VerticalAlignmentChangedEventKey = new object();

    /// <summary>
    /// Only a Cell with a ParentColumn gets a data-type-based choice: numeric column types (the
    /// system and SQL integer, decimal and floating types listed below) align right, Boolean
    /// centers, and everything else, including every non-cell element, aligns left.
    /// </summary>
    internal HorizontalAlignment GetDefaultHorizontalAlignment()
    {
      Cell cell = this as Cell;
      if( cell != null )
      {
        Column column = cell.ParentColumn;
        if( column != null )
        {
          Type dataType = column.DataType;
          // Type identity comparison against the cached Type objects. A column whose DataType is a
          // nullable or derived wrapper of these types does not match and falls through to Left.
          if( ( dataType == SystemTypes.Int16Type )
            || ( dataType == SystemTypes.Int32Type )
            || ( dataType == SystemTypes.Int64Type )
            || ( dataType == SystemTypes.ByteType )
            || ( dataType == SystemTypes.DecimalType )
            || ( dataType == SystemTypes.DoubleType )
            || ( dataType == SystemTypes.SByteType )
            || ( dataType == SystemTypes.SingleType )
            || ( dataType == SystemTypes.UInt16Type )
            || ( dataType == SystemTypes.UInt32Type )
            || ( dataType == SystemTypes.UInt64Type )
            || ( dataType == SqlTypes.Int16Type )
            || ( dataType == SqlTypes.Int32Type )
            || ( dataType == SqlTypes.Int64Type )
            || ( dataType == SqlTypes.ByteType )
            || ( dataType == SqlTypes.DecimalType )
            || ( dataType == SqlTypes.DoubleType )
            || ( dataType == SqlTypes.SingleType ) )
          {
            return HorizontalAlignment.Right;
          }
          else if( dataType == SystemTypes.BooleanType )
            return HorizontalAlignment.Center;
        }
      }

      return HorizontalAlignment.Left;
    }

    /// <summary>
    /// Boolean cells center vertically. Any other element or data type gets Top.
    /// </summary>
    internal VerticalAlignment GetDefaultVerticalAlignment()
    {
      Cell cell = this as Cell;
      if( cell != null )
      {
        Column column = cell.ParentColumn;
        if( column != null )
        {
          Type dataType = column.DataType;
          if( dataType == SystemTypes.BooleanType )
            return VerticalAlignment.Center;
        }
      }

      return VerticalAlignment.Top;
    }

#endregion VerticalAlignment

#region Trimming

#region Trimming property
    [
    Category( "Appearance" ),
    Description( "Indicates how text displayed in the cell will be trimmed when it exceeds the edges of the layout rectangle." ),
    ApplyToDesigner( true )
    ]
    public StringTrimming Trimming
    {
      get
      {
        // Own value, then AmbientTrimming, then DefaultTrimming.
        object trimming = this.GetPropertyValue( GridElement.TrimmingPropertyKey );

        if( trimming != PropertyNotSetObject )
          return ( StringTrimming ) trimming;
        if( this.IsTrimmingAmbient == true )
          return this.AmbientTrimming;
        return this.DefaultTrimming;
      }
      set
      {
        // Skip when same value.
        if( this.IsPropertyDefined( GridElement.TrimmingPropertyKey ) == true
          && value.Equals( this.GetPropertyValue( GridElement.TrimmingPropertyKey ) ) == true )
        {
          return;
        }

        this.SetPropertyValue( GridElement.TrimmingPropertyKey, value );
        // Trimming can change the measured text, so like WordWrap it asks for a rectangle update
        // only for AllContent auto-height rows, or for elements with no row.
        this.SmartInvalidate( false, true );
        this.OnTrimmingChanged( EventArgs.Empty );
      }
    }

    protected virtual StringTrimming DefaultTrimming
    {
      get
      {
        // Text that overflows is cut at a word boundary with an ellipsis unless an ancestor sets
        // otherwise.
        return StringTrimming.EllipsisWord;
      }
    }

    protected virtual StringTrimming AmbientTrimming
    {
      get
      {
        GridElement parent = this.AmbientParent;

        if( parent != null )
          return parent.Trimming;
        return this.DefaultTrimming;
      }
    }

    [Browsable( false )]
    public virtual bool IsTrimmingAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.TrimmingPropertyKey ) == false;
      }
    }
#endregion Trimming property

#region Trimming Methods

    public void ResetTrimming()
    {
			if (this.IsPropertyDefined (GridElement.TrimmingPropertyKey) == true)
			{
				this.RemovePropertyValue( GridElement.TrimmingPropertyKey );
				this.SmartInvalidate( false, true );
				this.OnTrimmingChanged( EventArgs.Empty );
			}
    }
    internal bool ShouldSerializeTrimming()
    {
      return this.IsPropertyDefined( GridElement.TrimmingPropertyKey );
    }
#endregion Trimming Methods

#region TrimmingChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the Trimming property is changed." )
    ]
    public event EventHandler TrimmingChanged
    {
      add
      {
        this.AddHandler( GridElement.TrimmingChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.TrimmingChangedEventKey, value );
      }
    }

    protected virtual void OnTrimmingChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.TrimmingChangedEventKey, e );
    }

#endregion TrimmingChanged Event

    //Fields
    private static readonly object TrimmingPropertyKey = new object();
    private static readonly object TrimmingChangedEventKey = new object();
#endregion Trimming

#region ReadOnly

#region ReadOnly Property

    [
    Category( "Behavior" ),
    Description( "Indicates if the content of cells(s) can be edited." )
    ]
    public bool ReadOnly
    {
      get
      {
        // ReadOnly is inherited: setting it on a parent makes every descendant without an own
        // value read-only too. For example, parent true and child unset gives child.ReadOnly true.
        object readOnly = this.GetPropertyValue( GridElement.ReadOnlyPropertyKey );

        if( readOnly != PropertyNotSetObject )
          return ( bool ) readOnly;
        if( this.IsReadOnlyAmbient == true )
          return this.AmbientReadOnly;
        return this.DefaultReadOnly;
      }
      set
      {
        // The stored object is cast to bool for the comparison, so this relies on the own value
        // always being a bool, which this setter guarantees.
        if( this.IsPropertyDefined( GridElement.ReadOnlyPropertyKey ) == true
          &&
          ( ( bool ) this.GetPropertyValue( GridElement.ReadOnlyPropertyKey ) ) == value )
          return;
        this.SetPropertyValue( GridElement.ReadOnlyPropertyKey, value );

        // Only a repaint is requested; the read-only state changes no sizes.
        this.InvalidateSelfOrGrid();
        this.OnReadOnlyChanged( EventArgs.Empty );
      }
    }

    protected virtual bool DefaultReadOnly
    {
      get
      {
        // Editable by default when nothing in the ambient chain sets a value.
        return false;
      }
    }

    protected virtual bool AmbientReadOnly
    {
      get
      {
        GridElement parent = this.AmbientParent;
        if( parent != null )
          return parent.ReadOnly;
        return this.DefaultReadOnly;
      }
    }

    [Browsable( false )]
    public virtual bool IsReadOnlyAmbient
    {
      get
      {
        return this.IsPropertyDefined( GridElement.ReadOnlyPropertyKey ) == false;
      }
    }
#endregion ReadOnly Property

#region ReadOnly Methods
    public void ResetReadOnly()
    {
			if (this.IsPropertyDefined (GridElement.ReadOnlyPropertyKey) == true)
			{
				// The element again follows its ambient parent's ReadOnly after removal.
				this.RemovePropertyValue( GridElement.ReadOnlyPropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnReadOnlyChanged( EventArgs.Empty );
			}
    }
    internal bool ShouldSerializeReadOnly()
    {
      return this.IsPropertyDefined( GridElement.ReadOnlyPropertyKey );
    }
#endregion ReadOnly Methods

#region ReadOnlyChanged Event
    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the ReadOnly property is changed" )
    ]
    public event EventHandler ReadOnlyChanged
    {
      add
      {
        this.AddHandler( GridElement.ReadOnlyChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.ReadOnlyChangedEventKey, value );
      }
    }

    protected virtual void OnReadOnlyChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.ReadOnlyChangedEventKey, e );
    }

#endregion ReadOnlyChanged Event

    //Fields
    private static readonly object ReadOnlyPropertyKey = new object();
    private static readonly object ReadOnlyChangedEventKey = new object();

#endregion ReadOnly
#region ReportStyle

#region ReportStyle Property

    [
    Category( "Appearance" ),
    Description( "The report style of the grid element." ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
    TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter, Xceed.Grid.Design, Version=3.8.13328.11100, Culture=neutral, PublicKeyToken=ba83ff368b7563c6" )
    ]
    public GridElementReportStyle ReportStyle
    {
      get
      {
        // Lazily created on first access. GetEntryValue yields null, not the PropertyNotSetObject
        // sentinel, when nothing is stored here.
        object reportStyle = GetEntryValue( GridElement.ReportStylePropertyKey );

        if( reportStyle != null )
          return ( GridElementReportStyle ) reportStyle;

        // Use our template's report style if it is defined.
        if( this.IsTemplatePropertyDefined( GridElement.ReportStylePropertyKey ) == true )
        {
          // A clone is stored, so later edits to this element's report style do not reach the
          // template's instance.
          reportStyle = ( ( GridElement ) this.Template ).GetReportStyleCore().Clone() as GridElementReportStyle;
        }
        else
        {
          // Virtual factory; subclasses can return a more specific report style type.
          reportStyle = this.CreateReportStyle();
        }

        // Reading the property stores a value, so IsReportStyleDefined becomes true after the
        // first get even if nothing was changed.
        this.SetPropertyValue( GridElement.ReportStylePropertyKey, reportStyle );

        return ( GridElementReportStyle ) reportStyle;
      }
    }

    [
    StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public GridElementReportStyle GetReportStyleCore()
    {
      // Unlike the ReportStyle getter, this neither creates nor stores a style: it returns null
      // when none is stored.
      object reportStyle = this.GetPropertyValue( GridElement.ReportStylePropertyKey );

      if( reportStyle != PropertyNotSetObject )
        return ( GridElementReportStyle ) reportStyle;
      return null;
    }

    [Browsable( false )]
    public bool IsReportStyleDefined
    {
      get
      {
        // True once ReportStyle has been read or a style was otherwise stored, as the getter
        // stores what it creates.
        return this.IsPropertyDefined( GridElement.ReportStylePropertyKey );
      }
    }
#endregion ReportStyle Property

#region ReportStyle Method

    public void ResetReportStyle()
    {
			// Removes the style with no repaint and no event. The next ReportStyle read creates a
			// fresh style or clones the template's.
			if (this.IsPropertyDefined (GridElement.ReportStylePropertyKey) ==true)
			this.RemovePropertyValue( GridElement.ReportStylePropertyKey );
		}

    internal virtual GridElementReportStyle CreateReportStyle()
    {
      // Base factory used when no template style exists. Overrides decide the concrete report
      // style type.
      return new GridElementReportStyle();
    }
#endregion ReportStyle Method

    //Fields
    private static readonly object ReportStylePropertyKey = new object();
    private static readonly object ReportStyleChangedEventKey = new object();
#endregion ReportStyle
#region Visible

#region Visible Property

    [
    ApplyToDesigner( false ),
    Category( "Appearance" ),
    Description( "Indicated if the GridElement is visible." )
    ]
    public bool Visible
    {
      get
      {
        // Truth table: own true gives ParentVisible; own false gives false; no own value gives
        // false when the parent is hidden, otherwise DefaultVisible. So a child with own true
        // under a hidden parent still reports false.
        object visible = this.GetPropertyValue( GridElement.VisiblePropertyKey );

        if( visible != PropertyNotSetObject )
        {
          // If its visible getter is true, then it's returned parent's visible, else it's false.
          if( ( bool ) visible )
            return this.ParentVisible;
          else
            return false;
        }
        else
        {
          // We're here when our getter is PropertyNotSetObject, which lets us either return ParentVisible if
          // it's true, otherwise returning the default visibility.
          if( this.ParentVisible == false )
            return false;
          // Reached only when ParentVisible is true and nothing is stored.
          return this.DefaultVisible;
        }
      }
      set
      {
        // Compared with the element's own flag: a value it only takes from its template does not
        // stop it from storing its own (and laying the grid out again).
        object own = this.GetEntryValue( GridElement.VisiblePropertyKey );

        // Returns early only when an equal own value exists. With no own value, setting true on an
        // element that already reports visible still stores true, repaints and raises
        // VisibleChanged.
        if( ( own != null ) && ( ( bool ) own ) == value )
          return;

        // The bool is converted to the three-state flag so that SetVisibleCore, which subclasses
        // can override, is the single place where the stored visibility changes.
        AmbientBool visibleTo = value ? AmbientBool.True : AmbientBool.False;
 
        // Both the setter and ResetVisible go through this virtual method, so an override sees
        // every visibility change, resets included.
        this.SetVisibleCore( visibleTo );
        this.InvalidateSelfOrGrid();
        this.OnVisibleChanged( EventArgs.Empty );
      }
    }

    protected virtual bool DefaultVisible
    {
      get
      {
        // Elements are visible by default; subclasses can override this to start hidden.
        return true;
      }
    }

    // Sets the visible property to the specified ambient value ( either ambient , true or false )
    protected virtual void SetVisibleCore( AmbientBool visible )
    {
			// Ambient, the only remaining value, removes the stored flag, which is how
			// ResetVisible returns the element to the inherited state.
			if (visible == AmbientBool.True)
			{
				this.SetPropertyValue( GridElement.VisiblePropertyKey, true );
				return;
			}
			if (visible == AmbientBool.False)
			{
				this.SetPropertyValue( GridElement.VisiblePropertyKey, false );
				return;
			}
			this.RemovePropertyValue( GridElement.VisiblePropertyKey );
			return;
		}

    // Is the parentVisible true?
    protected bool ParentVisible
    {
      get
      {
        // Delegates to the virtual GetParentVisible, so subclasses can change how parent
        // visibility is decided.
        return this.GetParentVisible();
      }
    }

    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual bool GetParentVisible()
    {
			// The parent's Visible getter checks its own parent in turn, so one hidden ancestor
			// anywhere up the ambient chain makes this false. The top of the chain, with no
			// parent, counts as visible.
			GridElement parent = this.AmbientParent;

			if (parent == null)
				return true;

			return parent.Visible;
		}

    internal bool MySelfVisible
    {
      get
      {
        // If the Visible property has a value, get it, else get the default value.
        object visible = this.GetPropertyValue( GridElement.VisiblePropertyKey );

        if( visible != PropertyNotSetObject )
          return ( bool ) visible;

        return this.DefaultVisible;
      }
    }
#endregion Visible Property

#region Visible Methods

    public void ResetVisible()
    {
			if (this.IsPropertyDefined (GridElement.VisiblePropertyKey) == true)
			{
				// Goes through SetVisibleCore with Ambient rather than removing the value
				// directly, so overrides of SetVisibleCore also observe resets.
				this.SetVisibleCore( AmbientBool.Ambient );
				this.InvalidateSelfOrGrid();
				this.OnVisibleChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeVisible()
    {
      return this.IsPropertyDefined( GridElement.VisiblePropertyKey );
    }

    /// <summary>
    /// Tries to make the element visible without storing an own value when possible. Example: own
    /// false, parent visible, default true: the reset removes the flag, Visible reads true, and no
    /// value is stored. With DefaultVisible false, or a hidden parent, own true is stored; under a
    /// hidden parent Visible still reads false until the parent shows.
    /// </summary>
    internal void MakeVisible()
    {
			if ((this.ParentVisible == true) && (this.DefaultVisible == true))
			{
				this.ResetVisible();
				// Covers a subclass whose GetParentVisible or Visible rules still yield false
				// after the reset; then an explicit true is stored.
				if (!(this.Visible))
				{
					this.Visible = true;
				}
			}
			else
			{
				this.Visible = true;
			}
		}
#endregion Visible Methods

#region VisiblesChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the Visible property is changed" )
    ]
    public new event EventHandler VisibleChanged
    {
      add
      {
        this.AddHandler( GridElement.VisibleChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.VisibleChangedEventKey, value );
      }
    }

    protected virtual void OnVisibleChanged( EventArgs e )
    {
      // Raised after the visibility change is stored and the repaint is requested.
      this.RaiseEvent( GridElement.VisibleChangedEventKey, e );
    }

#endregion VisiblesChanged Event

    //Fields
    private static readonly object VisiblePropertyKey = new object();
    private static readonly object VisibleChangedEventKey = new object();
#endregion Visible

    protected internal Theme Theme
    {
      get
      {
        // Null until the element is connected to a root grid that has a GridControl, so callers
        // must handle a null theme.
        GridControl gridControl = this.GridControl;

        if( gridControl == null )
          return null;
        return gridControl.Theme;
      }
    }

#region Tag
	[
	Category("Data"),
	Description("The object that contains data about the grid element"),
	ApplyToDesigner(true),
	TypeConverter(typeof(StringConverter))
	]
	public object Tag
	{
		get
		{
			// Tag has no ambient step: an unset tag comes straight from DefaultTag, never from the
			// parent.
			object tag = this.GetPropertyValue( GridElement.TagPropertyKey );
			if (tag == PropertyNotSetObject)
				return this.DefaultTag;

			return tag;
		}
		set
		{
			// Null removes the stored tag, so ShouldSerializeTag then reports false.
			if( value == null )
			{
				this.ResetTag(); //Set to null
				return;
			}

			// Skip when same value.
			if( this.IsPropertyDefined( GridElement.TagPropertyKey ) == true
				&& value.Equals( this.GetPropertyValue( GridElement.TagPropertyKey ) ) == true )
				return;

			// Unlike the other settings, a tag change neither repaints nor raises an event.
			this.SetPropertyValue( GridElement.TagPropertyKey, value );
		}
	}

	protected virtual object DefaultTag
	{
		get 
		{
			// Base default is null; subclasses can supply another default object.
			return null;
		}
	}

	public void ResetTag()
	{
		if( this.IsPropertyDefined( GridElement.TagPropertyKey ) == true )
			this.RemovePropertyValue( GridElement.TagPropertyKey );
	}

	internal bool ShouldSerializeTag()
	{
		return this.IsPropertyDefined( GridElement.TagPropertyKey );
	}

	//Fields
	private static readonly object TagPropertyKey = new object();

#endregion

#region OverrideUIStyle Property

    [
    Category( "Behavior" ),
    Description( "Indicates whether the content of cells can be edited." )
    ]
    public bool OverrideUIStyle
    {
      get
      {
        // Own value, then AmbientOverrideUIStyle, then DefaultOverrideUIStyle.
        object overrideUIStyle = this.GetPropertyValue( GridElement.OverrideUIStylePropertyKey );

        if( overrideUIStyle != PropertyNotSetObject )
          return ( bool ) overrideUIStyle;

        if( this.IsOverrideUIStyleAmbient == true )
          return this.AmbientOverrideUIStyle;

        return this.DefaultOverrideUIStyle;
      }
      set
      {
        // Skip when same value.
        if( IsPropertyDefined( GridElement.OverrideUIStylePropertyKey ) == true
          && ( bool ) this.GetPropertyValue( GridElement.OverrideUIStylePropertyKey ) == value )
        {
          // Returns only when an equal own bool exists; otherwise the value is stored even if it
          // matches the inherited one, and the only way back to inheritance is
          // ResetOverrideUIStyle.
          return;
        }

        this.SetPropertyValue( GridElement.OverrideUIStylePropertyKey, value );
        // Repaint only, followed by OverrideUIStyleChanged.
        this.InvalidateSelfOrGrid();
        this.OnOverrideUIStyleChanged( EventArgs.Empty );
      }
    }

    protected virtual bool AmbientOverrideUIStyle
    {
      get
      {
        GridElement parent = this.AmbientParent;
        if( parent != null )
          return parent.OverrideUIStyle;

        return this.DefaultOverrideUIStyle;
      }
    }

    [Browsable( false )]
    public virtual bool IsOverrideUIStyleAmbient
    {
      get
      {
        return IsPropertyDefined( GridElement.OverrideUIStylePropertyKey ) == false;
      }
    }

    protected virtual bool DefaultOverrideUIStyle
    {
      get
      {
        // Off by default when no ancestor sets a value.
        return false;
      }
    }

    [
    XmlIgnoreAttribute(),
    Browsable(false)
    ]
    public bool IsOverrideUIStyleDefined
    {
      // Reports the same thing as the negation of the base IsOverrideUIStyleAmbient. It is not
      // virtual, so it keeps this meaning even when a subclass overrides the ambient check.
      get
      {
        return this.IsPropertyDefined( GridElement.OverrideUIStylePropertyKey );
      }
    }
#endregion OverrideUIStyle Property

#region OverrideUIStyle Methods

    public void ResetOverrideUIStyle()
    {
			if (this.IsPropertyDefined (GridElement.OverrideUIStylePropertyKey) == true)
			{
				this.RemovePropertyValue( GridElement.OverrideUIStylePropertyKey );
				this.InvalidateSelfOrGrid();
				this.OnOverrideUIStyleChanged( EventArgs.Empty );
			}
    }

    internal bool ShouldSerializeOverrideUIStyle()
    {
      return this.IsPropertyDefined( GridElement.OverrideUIStylePropertyKey );
    }

#endregion OverrideUIStyle Methods

#region OverrideUIStyleChanged Event

    [
    Category( "Property Changed" ),
    Description( "Raised when the value of the OverrideUIStyle property is changed" )
    ]
    public event EventHandler OverrideUIStyleChanged
    {
      add
      {
        this.AddHandler( GridElement.OverrideUIStyleChangedEventKey, value );
      }
      remove
      {
        this.RemoveHandler( GridElement.OverrideUIStyleChangedEventKey, value );
      }
    }

    protected virtual void OnOverrideUIStyleChanged( EventArgs e )
    {
      this.RaiseEvent( GridElement.OverrideUIStyleChangedEventKey, e );
    }

#endregion OverrideUIStyleChanged Event

    //Fields
    private static readonly object OverrideUIStylePropertyKey = new object();
    private static readonly object OverrideUIStyleChangedEventKey = new object();

#region Public Methods
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public GridControl GridControl
    {
      get
      {
        // Resolved on each read by walking up to the root MasterGrid. Null while the element is
        // detached or its chain does not end in a MasterGrid.
        MasterGrid mgrid = this.GetRootGrid();
        if (mgrid != null)
        {
          return mgrid.InternalGridControl;
        }

        return null;
      }

    }


#region ResetStyle

    // Reset Style
    public virtual void ResetStyle()
    {
			// Clears only the nine appearance settings. ReadOnly, Visible, Tag and ReportStyle
			// stay as they are. Each reset raises its own changed event and invalidation, but only
			// for values that were actually stored.
			this.ResetFont();
			this.ResetForeColor();
			this.ResetBackColor();
			this.ResetClipPartialLine();
			this.ResetWordWrap();
			this.ResetHorizontalAlignment();
			this.ResetVerticalAlignment();
			this.ResetTrimming();
			this.ResetOverrideUIStyle();
		}
#endregion ResetStyle

#region BringIntoView

		// To be overridden in children to specify how each should be scrolled into view

    public abstract void BringIntoView();

#endregion BringIntoView


#region IsPaintable

    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual bool GetCanBePaintable()
    {
			// The element's own test runs first. Then each ambient ancestor is asked in turn, so
			// every level must pass.
			if( this.GetCanBePaintableAssumingParentIsPaintable() == false )
				return false;

			GridElement gridElementParent = this.AmbientParent;

			if (gridElementParent == null)
			{
				// This should not happen, the topmost element of the IsPaintable
				// hierarchy is the Header, Footer, Row or GroupRow.
				return false;
			}

			// The recursion ends at an element whose override does not call down to this base
			// version, or at a missing parent, which yields false.
			return gridElementParent.GetCanBePaintable();
		}

    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual bool GetCanBePaintableAssumingParentIsPaintable()
    {
      // Base elements impose no paintability condition of their own; subclasses override this to
      // add one.
      return true;
    }

    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual bool GetPaintable()
    {
			// Same walk as GetCanBePaintable, but every level tests its own visibility flag. An
			// element is paintable only if it and every ambient ancestor have MySelfVisible true,
			// unless an override stops the walk.
			if( this.GetPaintableAssumingParentIsPaintable() == false )
				return false;

			GridElement gridElementParent = this.AmbientParent;

			if (gridElementParent == null)
			{
				// This should not happen, the topmost element of the IsPaintable
				// hierarchy is the Header, Footer, Row or GroupRow.
				return false;
			}

			return gridElementParent.GetPaintable();
		}

    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual bool GetPaintableAssumingParentIsPaintable()
    {
      // Uses MySelfVisible rather than Visible because the recursion in GetPaintable already
      // visits each ancestor; Visible would recheck the parents at every level.
      return this.MySelfVisible;
    }
#endregion IsPaintable

#region GetRootGrid


    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual MasterGrid GetRootGrid()
    {
      // Starts from the element itself only when it is a DetailGrid. Example: a cell under detail
      // grid D under master M yields D, then M, and returns M. If the topmost grid is not a
      // MasterGrid, the result is null.
      DetailGrid parentGrid = this.ParentGrid;
      DetailGrid rootDetailGrid = this as DetailGrid;

      while( parentGrid != null )
      {
        rootDetailGrid = parentGrid;
        parentGrid = parentGrid.ParentGrid;
      }

      return rootDetailGrid as MasterGrid;
    }
#endregion


    internal void SmartInvalidate( bool affectsMinimum, bool affectsAllContents )
    {
			// Elements that are neither a Row nor a Cell with a ParentRow keep this flag: any
			// change flagged as size-affecting updates the grid's rectangles.
			bool gridShouldInvalidate = ( affectsMinimum || affectsAllContents );

			Row rowParent = this as Row;
			if (rowParent == null)
			{
				Cell cellParent = this as Cell;
				if (cellParent != null)
				{
					// A cell takes its row's auto-height mode, since the cell's size change
					// matters only through the row's height.
					rowParent = cellParent.ParentRow;
				}
			}

			if (rowParent != null)
			{
				AutoHeightMode mode = rowParent.AutoHeightMode;
				// Example: a Font change (true, true) on a row in AllContent mode gives true and
				// updates rectangles. A WordWrap change (false, true) on a row in Minimum mode
				// gives false and only repaints. Any other mode always gives false.
				gridShouldInvalidate = (((mode == AutoHeightMode.Minimum) && (affectsMinimum == true)) || ((mode == AutoHeightMode.AllContent) && (affectsAllContents == true)));
			}
			

			if( gridShouldInvalidate == true )
      {
        // Without a parent grid there is nothing to lay out, and the change shows only at the next
        // layout.
        DetailGrid grid = this.ParentGrid;
        if( grid != null )
          grid.UpdateRectangles();
      }
      else
      {
        // This will also trigger the calculation of the row's  autoheight.
        this.InvalidateSelfOrGrid();
      }
    }

    // Nothing will be invalidated if the grid hasn't been created yet!!!
    private void InvalidateSelfOrGrid()
    {
      // Visual elements repaint just their own area. Anything else repaints the whole GridControl.
      VisualGridElement element = this as VisualGridElement;

      if( element != null )
      {
        element.Invalidate();
      }
      else
      {
        GridControl grid = this.GridControl;
        if( grid != null )
          ( ( Control ) grid ).Invalidate();
      }
    }

    //Accessibility
    [
    StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    internal virtual GridElementAccessibleObject CreateAccessibilityInstance()
    {
      // Base elements have no accessible object; subclasses that support accessibility override
      // this.
      return null;
    }

    internal GridElementAccessibleObject AccessibilityObject
    {
      get
      {
        // Created on first access through the virtual factory and then stored in the property bag,
        // so later reads reuse the stored result instead of calling the factory again.
        object accessibilityObject = this.GetPropertyValue( GridElement.AccessibilityObjectPropertyKey );

        if( accessibilityObject == PropertyNotSetObject )
        {
          accessibilityObject = this.CreateAccessibilityInstance();
          this.SetPropertyValue( GridElement.AccessibilityObjectPropertyKey, accessibilityObject );
        }

        return accessibilityObject as GridElementAccessibleObject;
      }
    }

    internal static string GenerateAccessibleName( string unformatedText )
    {
      // 64 is only the initial capacity; the builder grows for longer text.
      StringBuilder generatedName = new StringBuilder( 64 );
      bool firstChar = true;
      bool lastCharSpace = false;

      for( int i = 0; i < unformatedText.Length; i++ )
      {
        char c = unformatedText[ i ];

        // Only the ASCII ranges are tested, so non-ASCII uppercase letters are copied unchanged
        // with no space inserted.
        if( ( c >= 'A' ) && ( c <= 'Z' ) && ( firstChar == false ) )
        {
          if( lastCharSpace == false )
            generatedName.Append( ' ' );
          // Invariant culture keeps the lowercasing the same under every UI culture.
          generatedName.Append( c.ToString().ToLower( CultureInfo.InvariantCulture ) );
        }
        else if( ( c >= '0' ) && ( c <= '9' ) && ( firstChar == false ) )
        {
          if( lastCharSpace == false )
            generatedName.Append( ' ' );

          generatedName.Append( c );
        }
        else
        {
          generatedName.Append( c );
        }

        // Tracks only a literal space character, so two capitals after a space, as in "A B", get
        // no extra space before B.
        lastCharSpace = ( c == ' ' );
        firstChar = false;
      }

      return generatedName.ToString();
    }
#region IComponent Implementation

		/// <summary>
		/// Handlers passed to this explicit IComponent event are neither stored nor ever raised.
		/// </summary>
		event EventHandler IComponent.Disposed { add { } remove { } }

		ISite IComponent.Site 
		{
			get
			{
				// The site is kept in the property bag. When none was set, the sentinel fails the
				// ISite cast and the getter returns null.
				return this.GetPropertyValue(SiteFieldKey) as ISite;
			}
			set
			{
				this.SetPropertyValue(SiteFieldKey, value);
			}
		}

		void IDisposable.Dispose()
		{
			// Don't do anything here !!!
		}
#endregion
#endregion
		
		/// <summary>
		/// Supplied by each subclass. GetRootGrid, GridControl and SmartInvalidate all start from
		/// this grid.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		abstract public DetailGrid ParentGrid{ get;}

		/// <summary>
		/// Supplied by each subclass. It is the parent every ambient setting, ParentVisible and the
		/// paintability checks walk up through; null marks the top of that chain.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		abstract public GridElement AmbientParent{ get;}

		// Fields
		private static readonly object AccessibilityObjectPropertyKey = new object();
		/// <summary>
		/// Key for the IComponent site, kept in the same property bag as the element's settings.
		/// </summary>
		private static readonly object SiteFieldKey = new object();
	}
}
