/*
 * Holds the row-selector pane's appearance and behavior settings in the inherited keyed property
 * store and exposes them as designer-friendly properties. Most settable properties follow one
 * path: the getter returns the stored value if there is one, otherwise a virtual default; the
 * setter skips a write equal to the stored value, stores the new value, repaints and raises a
 * matching change event; Reset removes the stored value; and a private ShouldSerialize method lets
 * the designer persist only stored values. Six image-index properties pick images from ImageList,
 * which GetDefaultImageList can fill with three embedded icons. Painting defers to the theme
 * unless the visual style overrides it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Editors;

namespace Xceed.Grid
{
  /// <summary>
  /// Represents the pane where the Row header controls are displayed.
  /// </summary>
  public class RowSelectorPane : GroupMargin
  {
    /// <summary>
    /// Parameterless constructor, so the designer and code can create a pane; every setting starts
    /// unset and reads its virtual default.
    /// </summary>
    public RowSelectorPane()
    {
    }
    
    /// <summary>
    /// Used by CreateInstance to build a copy tied to another parent group; the base constructor
    /// receives the template and the group, and this class adds no extra copying.
    /// </summary>
    protected RowSelectorPane( RowSelectorPane template, GroupBase parentGroup )
      : base( template, parentGroup )
    {
    }
    
    /// <summary>
    /// Private identity key for the stored CurrentImageIndex value; a fresh object per property
    /// keeps entries in the shared store from colliding.
    /// </summary>
    private static readonly object CurrentImageIndexPropertyKey = new object();
    
    /// <summary>
    /// The designer's ambient value of int.MinValue matches the setter, which treats int.MinValue
    /// as a request to reset.
    /// </summary>
    [Description( "The index of the image to use to represent the current row." )]
    [Category( "Appearance" )]
    [AmbientValue( int.MinValue )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    
    public int CurrentImageIndex
    {
      // Lookup order is the stored value first, then DefaultCurrentImageIndex, so a subclass can
      // change the fallback without touching the store.
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey );

        // The store hands back a sentinel when the key has no entry; comparing to it by reference
        // tells "unset" apart from any real stored int.
        if( prop != PropertyNotSetObject )
          return ( int )prop;

        // With nothing stored this yields -2 unless a subclass overrides the default.
        return this.DefaultCurrentImageIndex;
      }

      // Setting a value equal to the default still stores it, so the property then counts as
      // defined and is serialized.
      set
      {
        // int.MinValue is never stored: it routes to ResetCurrentImageIndex, which only raises the
        // change event if a value was actually stored.
        if( value == int.MinValue )
        {
          this.ResetCurrentImageIndex();
          return;
        }

        // int.Equals(object) compares the boxed stored int by value, so assigning the same index
        // twice causes no repaint and no second event.
        if( this.IsPropertyDefined( RowSelectorPane.CurrentImageIndexPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey, value );
        // Repaint comes before the event, so handlers run after the pane has already been marked
        // for redraw with the new index.
        this.Invalidate();
        this.OnCurrentImageIndexChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Virtual fallback used whenever no value is stored; subclasses may override it to give a
    /// different starting image.
    /// </summary>
    protected virtual int DefaultCurrentImageIndex
    {
      get
      {
        return -2;
      }
    }
    
    /// <summary>
    /// Does nothing when no value is stored, so calling it twice raises CurrentImageIndexChanged at
    /// most once.
    /// </summary>
    public void ResetCurrentImageIndex()
    {
      if( this.IsPropertyDefined( RowSelectorPane.CurrentImageIndexPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.CurrentImageIndexPropertyKey );
        this.Invalidate();
        this.OnCurrentImageIndexChanged( EventArgs.Empty );
      }
    }
    
    /// <summary>
    /// Found by the designer through the ShouldSerialize naming convention; only an explicitly
    /// stored index is written to designer code.
    /// </summary>
    private bool ShouldSerializeCurrentImageIndex()
    {
      return this.IsPropertyDefined( RowSelectorPane.CurrentImageIndexPropertyKey );
    }
    
    /// <summary>
    /// Key for the handler list of CurrentImageIndexChanged, kept in the inherited handler store
    /// instead of a delegate field.
    /// </summary>
    private static readonly object CurrentImageIndexChangedEventKey = new object();
    
    [Description( "Raised when the value of the CurrentImageIndex property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler CurrentImageIndexChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.CurrentImageIndexChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.CurrentImageIndexChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raised by both the setter and ResetCurrentImageIndex; overrides should call this base method
    /// or subscribers are not notified.
    /// </summary>
    protected virtual void OnCurrentImageIndexChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.CurrentImageIndexChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored DefaultImageIndex value.
    /// </summary>
    private static readonly object DefaultImageIndexPropertyKey = new object();
    
    /// <summary>
    /// Works exactly like CurrentImageIndex: int.MinValue resets, equal writes are skipped, and -2
    /// is returned when nothing is stored.
    /// </summary>
    [Description( "The index of the image to use by default." )]
    [Category( "Appearance" )]
    [AmbientValue( int.MinValue )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    
    public int DefaultImageIndex
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( int )prop;

        return this.DefaultDefaultImageIndex;
      }

      set
      {
        if( value == int.MinValue )
        {
          this.ResetDefaultImageIndex();
          return;
        }

        if( this.IsPropertyDefined( RowSelectorPane.DefaultImageIndexPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey, value );
        this.Invalidate();
        this.OnDefaultImageIndexChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Fallback read when no DefaultImageIndex is stored.
    /// </summary>
    protected virtual int DefaultDefaultImageIndex
    {
      get
      {
        return -2;
      }
    }
    
    /// <summary>
    /// Removes the stored value, then repaints and notifies only if one existed.
    /// </summary>
    public void ResetDefaultImageIndex()
    {
      if( this.IsPropertyDefined( RowSelectorPane.DefaultImageIndexPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.DefaultImageIndexPropertyKey );
        this.Invalidate();
        this.OnDefaultImageIndexChanged( EventArgs.Empty );
      }
    }
    
    private bool ShouldSerializeDefaultImageIndex()
    {
      return this.IsPropertyDefined( RowSelectorPane.DefaultImageIndexPropertyKey );
    }
    
    private static readonly object DefaultImageIndexChangedEventKey = new object();
    
    [Description( "Raised when the value of the DefaultImageIndex property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler DefaultImageIndexChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.DefaultImageIndexChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.DefaultImageIndexChangedEventKey, value );
      }
    }

    protected virtual void OnDefaultImageIndexChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.DefaultImageIndexChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored EditImageIndex value.
    /// </summary>
    private static readonly object EditImageIndexPropertyKey = new object();
    
    /// <summary>
    /// Same store, reset and notify pattern as the other image indexes, with DefaultEditImageIndex
    /// as the fallback.
    /// </summary>
    [Description( "The index of the image to use to represent the row being edited." )]
    [Category( "Appearance" )]
    [AmbientValue( int.MinValue )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    
    public int EditImageIndex
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.EditImageIndexPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( int )prop;

        return this.DefaultEditImageIndex;
      }

      set
      {
        if( value == int.MinValue )
        {
          this.ResetEditImageIndex();
          return;
        }

        if( this.IsPropertyDefined( RowSelectorPane.EditImageIndexPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.EditImageIndexPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.EditImageIndexPropertyKey, value );
        this.Invalidate();
        this.OnEditImageIndexChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Fallback read when no EditImageIndex is stored.
    /// </summary>
    protected virtual int DefaultEditImageIndex
    {
      get
      {
        return -2;
      }
    }
    
    /// <summary>
    /// No-op when nothing is stored, so no event fires.
    /// </summary>
    public void ResetEditImageIndex()
    {
      if( this.IsPropertyDefined( RowSelectorPane.EditImageIndexPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.EditImageIndexPropertyKey );
        this.Invalidate();
        this.OnEditImageIndexChanged( EventArgs.Empty );
      }
    }
    
    private bool ShouldSerializeEditImageIndex()
    {
      return this.IsPropertyDefined( RowSelectorPane.EditImageIndexPropertyKey );
    }
    
    private static readonly object EditImageIndexChangedEventKey = new object();
    
    [Description( "Raised when the value of the EditImageIndex property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler EditImageIndexChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.EditImageIndexChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.EditImageIndexChangedEventKey, value );
      }
    }

    protected virtual void OnEditImageIndexChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.EditImageIndexChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored SelectedImageIndex value.
    /// </summary>
    private static readonly object SelectedImageIndexPropertyKey = new object();
    
    /// <summary>
    /// Same pattern as the other image indexes; int.MinValue resets it and equal writes are
    /// ignored.
    /// </summary>
    [Description( "Gets or sets the index of the image displayed when a Row is selected." )]
    [Category( "Appearance" )]
    [AmbientValue( int.MinValue )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    
    public int SelectedImageIndex
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( int )prop;

        return this.DefaultSelectedImageIndex;
      }

      set
      {
        if( value == int.MinValue )
        {
          this.ResetSelectedImageIndex();
          return;
        }

        if( this.IsPropertyDefined( RowSelectorPane.SelectedImageIndexPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey, value );
        this.Invalidate();
        this.OnSelectedImageIndexChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Fallback read when no SelectedImageIndex is stored.
    /// </summary>
    protected virtual int DefaultSelectedImageIndex
    {
      get
      {
        return -2;
      }
    }
    
    /// <summary>
    /// Removes the stored value, then repaints and raises SelectedImageIndexChanged only if one
    /// existed.
    /// </summary>
    public void ResetSelectedImageIndex()
    {
      if( this.IsPropertyDefined( RowSelectorPane.SelectedImageIndexPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.SelectedImageIndexPropertyKey );
        this.Invalidate();
        this.OnSelectedImageIndexChanged( EventArgs.Empty );
      }
    }
    
    private bool ShouldSerializeSelectedImageIndex()
    {
      return this.IsPropertyDefined( RowSelectorPane.SelectedImageIndexPropertyKey );
    }
    
    private static readonly object SelectedImageIndexChangedEventKey = new object();
    
    [Description( "Raised when the value of the SelectedImageIndex property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler SelectedImageIndexChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.SelectedImageIndexChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.SelectedImageIndexChangedEventKey, value );
      }
    }

    protected virtual void OnSelectedImageIndexChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.SelectedImageIndexChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored ErrorImageIndex value.
    /// </summary>
    private static readonly object ErrorImageIndexPropertyKey = new object();
    
    /// <summary>
    /// Same pattern as the other image indexes, falling back to DefaultErrorImageIndex.
    /// </summary>
    [Description( "Gets or sets the index of the image displayed when a row contains an error." )]
    [Category( "Appearance" )]
    [AmbientValue( int.MinValue )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    
    public int ErrorImageIndex
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( int )prop;

        return this.DefaultErrorImageIndex;
      }

      set
      {
        if( value == int.MinValue )
        {
          this.ResetErrorImageIndex();
          return;
        }

        if( this.IsPropertyDefined( RowSelectorPane.ErrorImageIndexPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey, value );
        this.Invalidate();
        this.OnErrorImageIndexChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Fallback read when no ErrorImageIndex is stored.
    /// </summary>
    protected virtual int DefaultErrorImageIndex
    {
      get
      {
        return -2;
      }
    }
    
    /// <summary>
    /// No-op when nothing is stored.
    /// </summary>
    public void ResetErrorImageIndex()
    {
      if( this.IsPropertyDefined( RowSelectorPane.ErrorImageIndexPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.ErrorImageIndexPropertyKey );
        this.Invalidate();
        this.OnErrorImageIndexChanged( EventArgs.Empty );
      }
    }
    
    private bool ShouldSerializeErrorImageIndex()
    {
      return this.IsPropertyDefined( RowSelectorPane.ErrorImageIndexPropertyKey );
    }
    
    private static readonly object ErrorImageIndexChangedEventKey = new object();
    
    [Description( "Raised when the value of the ErrorImageIndex property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler ErrorImageIndexChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.ErrorImageIndexChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.ErrorImageIndexChangedEventKey, value );
      }
    }

    protected virtual void OnErrorImageIndexChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.ErrorImageIndexChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored InsertImageIndex value.
    /// </summary>
    private static readonly object InsertImageIndexPropertyKey = new object();
    
    /// <summary>
    /// Same pattern as the other image indexes, falling back to DefaultInsertImageIndex.
    /// </summary>
    [Description( "The index of the image to use to represent the insertion row." )]
    [Category( "Appearance" )]
    [AmbientValue( int.MinValue )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.RowSelectorPaneImageIndexConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( System.Drawing.Design.UITypeEditor ) )]
    
    public int InsertImageIndex
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.InsertImageIndexPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( int )prop;

        return this.DefaultInsertImageIndex;
      }

      set
      {
        if( value == int.MinValue )
        {
          this.ResetInsertImageIndex();
          return;
        }

        if( this.IsPropertyDefined( RowSelectorPane.InsertImageIndexPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.InsertImageIndexPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.InsertImageIndexPropertyKey, value );
        this.Invalidate();
        this.OnInsertImageIndexChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Fallback read when no InsertImageIndex is stored.
    /// </summary>
    protected virtual int DefaultInsertImageIndex
    {
      get
      {
        return -2;
      }
    }
    
    /// <summary>
    /// Removes the stored value, then repaints and notifies only if one existed.
    /// </summary>
    public void ResetInsertImageIndex()
    {
      if( this.IsPropertyDefined( RowSelectorPane.InsertImageIndexPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.InsertImageIndexPropertyKey );
        this.Invalidate();
        this.OnInsertImageIndexChanged( EventArgs.Empty );
      }
    }
    
    private bool ShouldSerializeInsertImageIndex()
    {
      return this.IsPropertyDefined( RowSelectorPane.InsertImageIndexPropertyKey );
    }
    
    private static readonly object InsertImageIndexChangedEventKey = new object();
    
    [Description( "Raised when the value of the InsertImageIndex property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler InsertImageIndexChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.InsertImageIndexChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.InsertImageIndexChangedEventKey, value );
      }
    }

    protected virtual void OnInsertImageIndexChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.InsertImageIndexChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored AllowRowResize flag.
    /// </summary>
    private static readonly object AllowRowResizePropertyKey = new object();
    
    /// <summary>
    /// Unlike the image indexes, there is no sentinel value for resetting and no repaint on change;
    /// only the change event is raised.
    /// </summary>
    [Description( "Indicates if the rows can be resized using the row selectors." )]
    [Category( "Behavior" )]

    public bool AllowRowResize
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.AllowRowResizePropertyKey );

        if( prop != PropertyNotSetObject )
          return ( bool )prop;

        return this.DefaultAllowRowResize;
      }

      set
      {
        // Boxed bool equality skips a write of the flag it already holds, so handlers see only
        // real changes.
        if( this.IsPropertyDefined( RowSelectorPane.AllowRowResizePropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.AllowRowResizePropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.AllowRowResizePropertyKey, value );
        this.OnAllowRowResizeChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// With nothing stored, rows may be resized, because the fallback is true.
    /// </summary>
    protected virtual bool DefaultAllowRowResize
    {
      get
      {
        return true;
      }
    }
    
    /// <summary>
    /// Raises AllowRowResizeChanged only when a stored flag was removed.
    /// </summary>
    public void ResetAllowRowResize()
    {
      if( this.IsPropertyDefined( RowSelectorPane.AllowRowResizePropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.AllowRowResizePropertyKey );
        this.OnAllowRowResizeChanged( EventArgs.Empty );
      }
    }
    
    private bool ShouldSerializeAllowRowResize()
    {
      return this.IsPropertyDefined( RowSelectorPane.AllowRowResizePropertyKey );
    }
    
    private static readonly object AllowRowResizeChangedEventKey = new object();
    
    [Description( "Raised when the value of the AllowRowResize property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler AllowRowResizeChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.AllowRowResizeChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.AllowRowResizeChangedEventKey, value );
      }
    }

    protected virtual void OnAllowRowResizeChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.AllowRowResizeChangedEventKey, e );
    }
    
    /// <summary>
    /// Key for the stored HotTracking flag.
    /// </summary>
    private static readonly object HotTrackingPropertyKey = new object();
    
    /// <summary>
    /// This property raises no change event; setting or resetting it only repaints.
    /// </summary>
    [Description( "Indicates if hot tracking is enabled for the grid element." )]
    [Category( "Behavior" )]

    public bool HotTracking
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.HotTrackingPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( bool )prop;

        // IsHotTrackingAmbient is true whenever nothing is stored, so in this class the ambient
        // branch always wins over the default branch; the final return is reached only if a
        // subclass makes IsHotTrackingAmbient report false with no stored value.
        if( this.IsHotTrackingAmbient )
          return this.AmbientHotTracking;

        return this.DefaultHotTracking;
      }

      // An equal stored flag returns early without repainting; any other write stores the flag and
      // invalidates.
      set
      {
        if( this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey )
          && value.Equals( this.GetPropertyValue( RowSelectorPane.HotTrackingPropertyKey ) ) )
          return;

        this.SetPropertyValue( RowSelectorPane.HotTrackingPropertyKey, value );
        this.Invalidate();
      }
    }

    /// <summary>
    /// Here the ambient value is just DefaultHotTracking, so an unset pane reads true; subclasses
    /// can override it to inherit a setting from elsewhere.
    /// </summary>
    protected virtual bool AmbientHotTracking
    {
      get
      {
        return this.DefaultHotTracking;
      }
    }
    
    /// <summary>
    /// Hidden from the property grid and from designer serialization because it is derived from
    /// whether a value is stored.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    
    public virtual bool IsHotTrackingAmbient
    {
      get
      {
        return ( ! this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey ) );
      }
    }

    /// <summary>
    /// Last-resort fallback, true in this class.
    /// </summary>
    protected virtual bool DefaultHotTracking
    {
      get
      {
        return true;
      }
    }
    
    /// <summary>
    /// Removes the stored flag and repaints; no event, matching the setter.
    /// </summary>
    public void ResetHotTracking()
    {
      if( this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.HotTrackingPropertyKey );
        this.Invalidate();
      }
    }

    private bool ShouldSerializeHotTracking()
    {
      return this.IsPropertyDefined( RowSelectorPane.HotTrackingPropertyKey );
    }

    /// <summary>
    /// Key for the stored ImageList reference.
    /// </summary>
    private static readonly object ImageListPropertyKey = new object();
    
    /// <summary>
    /// RefreshProperties.All makes the property grid re-read every property after a change, so the
    /// image-index editors show the new list.
    /// </summary>
    [Description( "The list of images that will be used by each RowSelector when needed." )]
    [Category( "Appearance" )]
    [RefreshProperties( RefreshProperties.All )]
    
    public System.Windows.Forms.ImageList ImageList
    {
      get
      {
        object prop;
        prop = this.GetPropertyValue( RowSelectorPane.ImageListPropertyKey );

        if( prop != PropertyNotSetObject )
          return ( System.Windows.Forms.ImageList )prop;

        return this.DefaultImageList;
      }

      set
      {
        // Reference comparison: assigning the same ImageList instance is ignored, while a
        // different instance with identical images is still stored and notified.
        if( this.IsPropertyDefined( RowSelectorPane.ImageListPropertyKey )
          && this.GetPropertyValue( RowSelectorPane.ImageListPropertyKey ) == value )
          return;

        this.SetPropertyValue( RowSelectorPane.ImageListPropertyKey, value );
        this.Invalidate();
        this.OnImageListChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// With nothing stored the getter returns null; GetDefaultImageList is not called
    /// automatically.
    /// </summary>
    protected virtual System.Windows.Forms.ImageList DefaultImageList
    {
      get
      {
        return null;
      }
    }
    
    /// <summary>
    /// Removes the stored list, then repaints and raises ImageListChanged only if one was stored.
    /// </summary>
    public void ResetImageList()
    {
      if( this.IsPropertyDefined( RowSelectorPane.ImageListPropertyKey ) )
      {
        this.RemovePropertyValue( RowSelectorPane.ImageListPropertyKey );
        this.Invalidate();
        this.OnImageListChanged( EventArgs.Empty );
      }
    }
    
    /// <summary>
    /// Designer persists the list only when one has been assigned.
    /// </summary>
    private bool ShouldSerializeImageList()
    {
      return this.IsPropertyDefined( RowSelectorPane.ImageListPropertyKey );
    }
    
    private static readonly object ImageListChangedEventKey = new object();
    
    [Description( "Raised when the value of the ImageList property is changed." )]
    [Category( "Property Changed" )]
    
    public event EventHandler ImageListChanged
    {
      add
      {
        this.AddHandler( RowSelectorPane.ImageListChangedEventKey, value );
      }

      remove
      {
        this.RemoveHandler( RowSelectorPane.ImageListChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raised by both the ImageList setter and ResetImageList.
    /// </summary>
    protected virtual void OnImageListChanged( System.EventArgs e )
    {
      this.RaiseEvent( RowSelectorPane.ImageListChangedEventKey, e );
    }
    
    /// <summary>
    /// Builds a new ImageList on each call, so the caller owns the result and must assign it to
    /// ImageList to use it; nothing is stored on any pane.
    /// </summary>
    public static ImageList GetDefaultImageList()
    {
      // Images are added in a fixed order: insertion, then edition, then current, giving indexes
      // 0, 1 and 2 when all three resources are found.
      System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();
      System.IO.Stream imageStream;
      string resourceName = string.Empty;
    
      // Resources are looked up in the assembly that contains the row-selector type, by full
      // manifest name.
      resourceName = "Xceed.Grid.Bitmaps.Insertion.ico";
      using( imageStream = RowSelector.RowSelectorType.Assembly
                              .GetManifestResourceStream(resourceName) )
      {
        // A missing resource is skipped rather than failing, which shifts later indexes down; if
        // the insertion icon were missing, the edition image would sit at index 0 and the current
        // image at index 1.
        if( imageStream != null )
          imageList.Images.Add((Image)new Bitmap(Image.FromStream(imageStream)));
      }
    
      // Second image, index 1 when the first was found.
      resourceName = "Xceed.Grid.Bitmaps.Edition.ico";
      using( imageStream = RowSelector.RowSelectorType.Assembly
                              .GetManifestResourceStream(resourceName))
      {
        if( imageStream != null )
          imageList.Images.Add((Image)new Bitmap(Image.FromStream(imageStream)));
      }
    
      // Third image, index 2 when both earlier ones were found.
      resourceName = "Xceed.Grid.Bitmaps.Current.ico";
      using( imageStream = RowSelector.RowSelectorType.Assembly
                              .GetManifestResourceStream(resourceName))
      {
        if( imageStream != null )
          imageList.Images.Add((Image)new Bitmap(Image.FromStream(imageStream)));
      }
    
      // May hold zero to three images depending on which resources exist.
      return imageList;
    }

    /// <summary>
    /// Always reports no borders, whatever the base class would return.
    /// </summary>
    public override Borders Borders
    {
      get
      {
        return Borders.Empty;
      }
    }
    
    /// <summary>
    /// Fallback back color is the system control color.
    /// </summary>
    protected override System.Drawing.Color DefaultBackColor
    {
      get
      {
        return System.Drawing.SystemColors.Control;
      }
    }
    
    #region ICloneable Members
    
    /// <summary>
    /// Clone hook: produces a pane copied from this one through the protected template constructor,
    /// attached to the given parent group.
    /// </summary>
    protected internal override GroupMargin CreateInstance( GroupBase parentGroup )
    {
      return new RowSelectorPane( this, parentGroup );
    }
    
    #endregion ICloneable Members

    /// <summary>
    /// Always false, so this pane never reports its back color as coming from an ambient source.
    /// </summary>
    public override bool IsBackColorAmbient
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Chooses between the base painting and the theme's row-header painting.
    /// </summary>
    protected internal override void PaintBackground( GridPaintEventArgs e )
    {
      // When the pane's own style overrides the UI style, the base background painting is used;
      // otherwise the theme draws the pane using the display style's fore and back colors.
      if( this.OverrideUIStyle )
      {
        base.PaintBackground( e );
      }
      else
      {
        // Get the colors from the theme.
        Xceed.UI.Theme.PaintRowHeaderPane( e.Graphics, e.DisplayRectangle, 
          e.DisplayVisualStyle.ForeColor, 
          e.DisplayVisualStyle.BackColor, 1d );
      }
    }

    /// <summary>
    /// Hot-state drawing is delegated to the base only when the display style overrides the UI
    /// style; otherwise this method draws nothing.
    /// </summary>
    protected internal override void PaintHotState( GridPaintEventArgs e )
    {
      if( e.DisplayVisualStyle.OverrideUIStyle )
        base.PaintHotState( e );
    }

    /// <summary>
    /// Key for the internal RowToResize reference.
    /// </summary>
    private static readonly object RowToResizePropertyKey = new object();

    /// <summary>
    /// Internal row reference kept in the property store; setting or clearing it neither repaints
    /// nor raises an event.
    /// </summary>
    internal Row RowToResize
    {
      get
      {
        // Uses IsPropertyDefined instead of the sentinel comparison, and returns null when nothing
        // is stored.
        if( this.IsPropertyDefined( RowToResizePropertyKey ) )
          return ( Row )this.GetPropertyValue( RowToResizePropertyKey );

        return null;
      }

      set
      {
        // Null is never stored: it removes the entry, so a later read returns null through the
        // not-defined path.
        if( value == null )
        {
          this.RemovePropertyValue( RowToResizePropertyKey );
          return;
        }

        this.SetPropertyValue( RowToResizePropertyKey, value );
      }
    }
  }
}
