/*
 * Hosts a data grid as a Windows Forms control. Every public constructor validates a
 * RowSelectorPane and FixedColumnSplitter and builds the paint, scroll and print managers and
 * report settings. It then runs the shared Initialize() for control styles and creates the root
 * MasterGrid last. The protected copy constructor builds a clone from a template instead: it
 * strips editors, cancels any edit, clones the pane, then copies the MasterGrid tree layer by
 * layer. Nearly every appearance and behavior property forwards to the root grid, and its Changed
 * events are stored in the Events list under static keys.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xceed.Grid.Reporting;
using Xceed.UI;

namespace Xceed.Grid
{
  [Designer( "Xceed.Grid.Design.GridControlDesigner,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
  [Description( "Represents the Xceed grid control. It allows you to display and edit data using a flexible and extensible grid." )]
  [DefaultEvent( "AddingDataRow" )]
  [DefaultProperty( "DataSource" )]
  [DesignerCategory( "Control" )]
  [ToolboxItem( true )]
  [ToolboxBitmap( typeof( GridControl ) )]
  public partial class GridControl : Xceed.UI.ThemedControl, ISupportInitialize, ICellEditor, ICloneable
  {
    /// <summary>
    /// Created before Initialize() runs on either construction path, because Initialize() calls its
    /// Initialize method.
    /// </summary>
    private ScrollManager m_scrollManager;
    /// <summary>
    /// Created before Initialize() runs. Initialize() hooks its
    /// ScrollingColumnPaintableStateChanged event and leaves its layout suspended. The copy
    /// constructor also uses it to set the first visible body row.
    /// </summary>
    private PaintManager m_paintManager;
    /// <summary>
    /// Receives the same RowSelectorPane as the paint manager on both construction paths.
    /// </summary>
    private PrintManager m_printManager;
    private ReportSettings m_reportSettings;
    private System.Windows.Forms.ContainerControl m_viewerContainer;
    private ArrayList m_blinkingElement = null;

    internal const int ErrorToolTipInitialDelay = 80;
    internal const int ErrorToolTipAutoPopDelay = 0;

    internal const int AutomaticScrollZone = 16;
    // sort marker constants
    internal const int SortGlyphWidth = 8;
    internal const int SortGlyphMargins = 5;
    internal const int CellTextMargin = 1;

    internal const Keys RangeSelectionKey = Keys.Shift;
    internal const Keys KeepSelectionKey = Keys.Control;

    /// <summary>
    /// Null until Initialize(pane, splitter) or the copy constructor creates it. The color, font
    /// and image setters test it because Initialize assigns BackColor and ForeColor before the root
    /// grid exists.
    /// </summary>
    private MasterGrid m_rootGrid = null;
    /// <summary>
    /// The Theme getter returns this first whenever it is non-null, ahead of the AllowUIStyle
    /// check.
    /// </summary>
    private Theme m_cachedTheme = null;
    private VisualGridElement m_lastMouseMoveTarget = null;

    private VisualGridElement m_currentCapture = null;
    private VisualGridElement m_lastDragOverTarget = null;
    private VisualGridElement m_dragDropGridElement = null;

    private WeakReference m_weakGridElementOnMouseDown = null;

    //Booleans for unregistering the BindingContextChanged event
    private bool m_redoBindingContextChanged = false;
    private bool m_inBindingContextChanged = false;

    /// <summary>
    /// Read by the public Disposing property.
    /// </summary>
    private bool m_disposing = false;

    private int m_readingBindingContext = 0;

    // Keeps the parents of the grid. This is used when detaching from Parents,
    // when the Parent is no longer accessible.
    private Control[] m_parents = new Control[ 0 ];

    private MouseEventArgs m_lastMouseClickEventArgs = null;
    private MouseButtons m_lastMouseButtonDown = MouseButtons.None;
    private bool m_mouseDownFocusSucceeded = false;

    private System.Windows.Forms.Timer m_autoScrollTimer = null;
    private ScrollDirection m_autoScrollDirection = ScrollDirection.Undetermined;

    /// <summary>
    /// Chains to the two-argument constructor with a fresh pane and splitter, so the design-time
    /// check or VerifyLicense still runs.
    /// </summary>
    public GridControl()
       : this( new RowSelectorPane(), new FixedColumnSplitter() )
    {
    }

    /// <summary>
    /// Hidden from the property grid and IntelliSense. The link demand requires the immediate
    /// caller, and the inheritance demand any subclass, to carry the strong-name identity given by
    /// this public key. The callerType argument is not read.
    /// </summary>
    [
       EditorBrowsable( EditorBrowsableState.Never ),
       Browsable( false ),
       StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" ),
       StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )
    ]
    public GridControl( Type callerType, RowSelectorPane rowSelectorPane, FixedColumnSplitter fixedColumnSplitter )
    {
      // Sets the unlocked state directly and never calls VerifyLicense, unlike the public
      // two-argument constructor.
      m_fullyUnlock = true;
      this.Initialize( rowSelectorPane, fixedColumnSplitter );
    }

    /// <summary>
    /// Same as the default constructor, but keeps the caller's row selector pane.
    /// </summary>
    public GridControl( RowSelectorPane rowSelectorPane )
       : this( rowSelectorPane, new FixedColumnSplitter() )
    {
    }

    public GridControl( RowSelectorPane rowSelectorPane, FixedColumnSplitter fixedColumnSplitter )
    {
      // At design time the control is unlocked outright. At run time VerifyLicense is called
      // instead, before any manager or the root grid exists.
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
      {
        m_fullyUnlock = true;
      }
      else
      {
        VerifyLicense();
      }

      // Throws ArgumentNullException for a null pane or splitter, but only after the license step
      // has already run.
      this.Initialize( rowSelectorPane, fixedColumnSplitter );
    }

    /// <summary>
    /// Set to true by the design-time branch and the callerType constructor, and copied from the
    /// template by the copy constructor.
    /// </summary>
    private bool m_fullyUnlock;

    //Protected constructor for the Clone mechanism.
    protected GridControl( GridControl template )
       : base( template )
    {
      // The clone takes the template's unlock state instead of verifying a license again.
      m_fullyUnlock = template.m_fullyUnlock;


      // Usefull if a collection or array needs to know that Detach has been called.
      // (ObjectWithTemplateCore.DetachFromTemplate)
      Hashtable detachedObjects = new Hashtable( 64 );

      //horizontal scroll bar
      Xceed.Grid.Controls.WinHorizontalScrollBar horizontalvisibleScrollBar = null;

      //vertical scroll bar
      Xceed.Grid.Controls.WinVerticalScrollBar verticalVisibleScrollBar = null;

      // Both lists are indexed with the same i below. This relies on base(template) having given
      // the clone the same controls in the same order as the template.
      Control.ControlCollection templateControls = template.Controls;
      Control.ControlCollection cloneControls = this.Controls;



      // Walks backward so that RemoveAt(i) never shifts an index still to be visited. If several
      // scroll bars of one kind exist, the one with the lowest index is kept, because it is seen
      // last.
      for( int i = cloneControls.Count - 1; i >= 0; i-- )
      {
        Control control = cloneControls[ i ];
        Xceed.Grid.Controls.WinHorizontalScrollBar horizontalScrollBar =
           control as Xceed.Grid.Controls.WinHorizontalScrollBar;
        if( horizontalScrollBar != null )
        {
          horizontalvisibleScrollBar = horizontalScrollBar;
        }

        Xceed.Grid.Controls.WinVerticalScrollBar verticalScrollBar =
           control as Xceed.Grid.Controls.WinVerticalScrollBar;
        if( verticalScrollBar != null )
        {
          verticalVisibleScrollBar = verticalScrollBar;
        }

        // Remove all of the editors from the GridControl, before the copy
        // constructor is called for the RowSelectorPane.
        if( template.RootGrid.CellEditorManagerCore.GetEditorFromControl( templateControls[ i ] ) != null )
        {
          // The clone's control at i is removed when the template's control at the same index is
          // one of the template's cell editors.
          cloneControls.RemoveAt( i );
        }
      }

      // This acts on the template itself. A CellRow that is being edited has its edit cancelled,
      // so pending values are discarded rather than copied.
      CellRow currentRow = template.CurrentRow as CellRow;

      if( ( currentRow != null ) && ( currentRow.IsBeingEdited ) )
      {
        currentRow.CancelEdit();
      }
      //the editors should all be removed now.
      CellEditorManagerCore editorManager = template.RootGrid.CellEditorManagerCore;

      // RemoveAllEditors runs on the template's editor manager. The same manager is refreshed at
      // the end of this constructor.
      if( editorManager != null )
      {
        editorManager.RemoveAllEditors();
      }

      // Create the clone of the top level row selector pane first, so that it
      // can be used when cloning the rest of the grid.
      RowSelectorPane rowSelectorPane =
         template.RowSelectorPane.CreateInstance( null ) as RowSelectorPane;

      // The pane is detached before the managers and the MasterGrid copy use it. It shares
      // detachedObjects with the root grid's detach below.
      rowSelectorPane.DetachFromTemplate( template.RowSelectorPane, false, detachedObjects, false );

      //gridcontrol stuff

      m_paintManager = new PaintManager( this, rowSelectorPane );
      // Unlike the normal path, the ScrollManager is given the scroll bars found among the cloned
      // controls. Either one is null if none of that kind was found.
      m_scrollManager = new ScrollManager(
         this,
         horizontalvisibleScrollBar,
         verticalVisibleScrollBar );

      m_printManager = new PrintManager( this, rowSelectorPane );
      m_reportSettings = new ReportSettings( this );

      //initialize everything
      Initialize();

      // Create the clone for the rest of the tree.
      m_rootGrid = new MasterGrid( false, this );

      // The template's root grid is the source for every copy step that follows.
      MasterGrid mg = template.m_rootGrid;

      // The root grid is filled in layers: entries, then GroupBase state, then MasterGrid state
      // with the new pane, then DetailGrid state with a null argument. Only after that is it
      // detached and its data copied.
      m_rootGrid.CopyEntriesFrom( mg, false );

      m_rootGrid.CopyGroupBaseFrom( mg );

      m_rootGrid.CopyMasterGridFrom( mg, rowSelectorPane );
      m_rootGrid.CopyDetailGridFrom( mg, null );

      // This will detach all of the Cloned objects from
      // their templates. Before the templates are reset.
      m_rootGrid.DetachFromTemplate( mg, false, detachedObjects, false );

      // Runs after the detach and before CopyDataFrom.
      m_rootGrid.InitEvents();

      // Passed empty to CopyDataFrom and not read again in this constructor.
      Hashtable clonedColumns = new Hashtable();

      //perform the core cloning.
      m_rootGrid.CopyDataFrom( mg, clonedColumns, false, false, true, detachedObjects );

      //correct first visible body row
      int indexFirstVisibleRow = 0;
      // indexFirstVisibleRow starts at 0 and comes back holding the index of the first Paintable
      // row. If no row qualifies, null is returned and SetFirstVisibleBodyRow is skipped.
      Row firstVisibleRow = m_rootGrid.GetFirstRow( RowState.Paintable, ref indexFirstVisibleRow );

      if( firstVisibleRow != null )
        m_paintManager.SetFirstVisibleBodyRow( firstVisibleRow, indexFirstVisibleRow );


      // Runs only when the template had both an editor manager and a paint manager. The template's
      // Graphics is borrowed for RefreshEditors and released in finally, so it is returned even if
      // the refresh throws.
      if( ( editorManager != null )
         && ( template.m_paintManager != null ) )
      {
        //recreate all edit controls in new grid
        Graphics graphics = template.m_paintManager.GetGraphics();

        try
        {
          editorManager.RefreshEditors( graphics );
        }
        finally
        {
          template.m_paintManager.ReleaseGraphics();
        }
      }

    }

    /// <summary>
    /// Common construction step. It validates the arguments, sets default colors, creates the
    /// managers, runs Initialize(), and creates the root MasterGrid last. Because the root grid
    /// comes last, the BackColor and ForeColor assignments here take the null-root branch of their
    /// setters and go straight to the base control.
    /// </summary>
    private void Initialize( RowSelectorPane rowSelectorPane, FixedColumnSplitter fixedColumnSplitter )
    {
      if( rowSelectorPane == null )
        throw new ArgumentNullException( "rowSelectorPane" );

      if( fixedColumnSplitter == null )
        throw new ArgumentNullException( "fixedColumnSplitter" );

      //defaults for BackColor and ForeColor
      this.BackColor = MasterGrid.DefaultBackColorConst;
      this.ForeColor = MasterGrid.DefaultForeColorConst;
      // Column headers are dragged onto other headers and the group-by row.
      this.AllowDrop = true;

      // One pane instance is shared by the paint manager, the print manager and the root grid.
      m_paintManager = new PaintManager( this, rowSelectorPane );
      // Built without scroll bar arguments, unlike the copy constructor, which passes the scroll
      // bars it found.
      m_scrollManager = new ScrollManager( this );

      m_printManager = new PrintManager( this, rowSelectorPane );
      m_reportSettings = new ReportSettings( this );

      this.Initialize();

      //attach the root grid
      m_rootGrid = new MasterGrid(
         this,
         rowSelectorPane,
         new DetailGridMargin(),
         new SpacerRow(),
         new SpacerRow(),
         fixedColumnSplitter );
    }

    /// <summary>
    /// Shared by both construction paths. It must run after m_paintManager and m_scrollManager
    /// exist, because it calls into both. The paint manager's layout is still suspended when it
    /// returns.
    /// </summary>
    private void Initialize()
    {
      m_paintManager.Initialize();
      m_paintManager.SuspendLayout();

      m_paintManager.ScrollingColumnPaintableStateChanged +=
         new ColumnPaintableStateChangedEventHandler( this.PaintManager_ScrollingColumnPaintableStateChanged );      

      // Passes the current BorderStyle to the paint manager, so borders are set before any paint.
      this.SetPaintManagerBorders( this.BorderStyle );

      //ScrollManager Constructor
      m_scrollManager.Initialize();

      // Opaque together with UserPaint and AllPaintingInWmPaint makes the control paint its whole
      // surface in WM_PAINT and skip the background erase. DoubleBuffer cuts flicker,
      // EnableNotifyMessage routes messages to OnNotifyMessage, and the two Standard styles raise
      // Click and DoubleClick.
      this.SetStyle( ControlStyles.Opaque, true );
      this.SetStyle( ControlStyles.ResizeRedraw, true );

      this.SetStyle( ControlStyles.DoubleBuffer, true );
      this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
      this.SetStyle( ControlStyles.EnableNotifyMessage, true );
      this.SetStyle( ControlStyles.UserPaint, true );
      this.SetStyle( ControlStyles.StandardClick, true );
      this.SetStyle( ControlStyles.StandardDoubleClick, true );

      // Every construction path adds one usage to the shared editor message filter.
      EditorMessageFilter.AddUsage();
    }


    /// <summary>
    /// Read-only view of m_disposing. It is hidden from the property grid and never written by
    /// designer serialization.
    /// </summary>
    [
       Browsable( false ),
       DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
       EditorBrowsable( EditorBrowsableState.Advanced )
    ]
    public bool Disposing
    {
      get
      {
        return m_disposing;
      }
    }

    #region Property BackColor

    [
       ApplyToDesigner( true )
    ]
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }

      // Before the root grid exists, the value goes straight to the base control. Afterwards the
      // base setter is bracketed by Begin/EndGridControlSet with the back color key. The finally
      // block runs End even if base.BackColor or a BackColorChanged handler throws.
      set
      {
        if( m_rootGrid == null )
        {
          base.BackColor = value;
          return;
        }

        // If the grid control is currently being set by some internal 
        // mechanisms we allow value to be set ( from the UIStyle or cascading property
        // mechanism )
        m_rootGrid.BeginGridControlSet( MasterGrid.InGridControlBackColorSetKey );

        try
        {
          base.BackColor = value;
        }
        finally
        {
          m_rootGrid.EndGridControlSet( MasterGrid.InGridControlBackColorSetKey );
        }
      }
    }

    // Reset the value of the BackColor property 
    // to its default value and reverts to Cascading mode for this property.
    public override void ResetBackColor()
    {
      // Delegates entirely to the root grid, including the return to cascading mode.
      m_rootGrid.ResetBackColor();
    }

    // Indicates whether the BackColor property should be 
    // persisted and restored when initializing the grid.        
    private bool ShouldSerializeBackColor()
    {
      // Found by name through the ShouldSerialize naming convention, so it works while private.
      return m_rootGrid.ShouldSerializeBackColor();
    }

    #endregion


    #region Property ForeColor

    public override Color ForeColor
    {
      get
      {
        return base.ForeColor;
      }

      // Same bracketing as BackColor, with the fore color key. Before the root grid exists, the
      // value goes directly to the base control.
      set
      {
        if( m_rootGrid == null )
        {
          base.ForeColor = value;
          return;
        }

        // If the grid control is currently being set by some internal 
        // mechanisms we allow value to be set ( from the UIStyle or cascading property
        // mechanism )
        m_rootGrid.BeginGridControlSet( MasterGrid.InGridControlForeColorSetKey );

        try
        {
          base.ForeColor = value;
        }
        finally
        {
          m_rootGrid.EndGridControlSet( MasterGrid.InGridControlForeColorSetKey );
        }
      }
    }

    // Reset the value of the ForeColor property to its default value and reverts
    // to Cascading mode for this property.
    public override void ResetForeColor()
    {
      m_rootGrid.ResetForeColor();
    }

    /// <summary>
    /// Hidden from IntelliSense. It forwards every argument unchanged to the root grid and returns
    /// its result.
    /// </summary>
    [
       EditorBrowsable( EditorBrowsableState.Never )]
    public bool InputValidatorValidateAndSetErrorParameters( System.Delegate validationDelegate, bool validateChildren,
       bool validateInvisibleElements, object[] ignoredElements, System.Drawing.Icon errorIcon, int blinkRate,
       ErrorBlinkStyle blinkStyle )
    {
      return m_rootGrid.InputValidatorValidateAndSetErrorParameters( validationDelegate, validateChildren,
         validateInvisibleElements, ignoredElements, errorIcon, blinkRate, blinkStyle );
    }

    // Indicates whether the ForeColor property should be 
    // persisted and restored when initializing the grid.        
    private bool ShouldSerializeForeColor()
    {
      return m_rootGrid.ShouldSerializeForeColor();
    }

    #endregion

    #region Property Font

    [
       ApplyToDesigner( true )
    ]
    public override Font Font
    {
      get
      {
        return base.Font;
      }

      // Same null-root shortcut as BackColor. A null font additionally resets the root grid's font
      // first.
      set
      {
        if( m_rootGrid == null )
        {
          base.Font = value;
          return;
        }

        // If the grid control is currently being set by some internal 
        // mechanisms we allow value to be set ( from the UIStyle or cascading property
        // mechanism )
        m_rootGrid.BeginGridControlSet( MasterGrid.InGridControlFontSetKey );

        try
        {
          // On null, the key is ended early so that base.Font = null runs outside the bracket,
          // then begun again in the inner finally. Trace for null: Begin, ResetFont, End,
          // base.Font = null, Begin, End, which is two balanced pairs. A non-null font gives a
          // single Begin/End pair.
          if( value == null )
          {
            m_rootGrid.ResetFont();

            // Release
            m_rootGrid.EndGridControlSet( MasterGrid.InGridControlFontSetKey );
          }

          try
          {
            base.Font = value;
          }
          finally
          {
            // Re-entering here keeps the outer finally's End balanced, even if base.Font throws.
            if( value == null )
            {
              // Restore
              m_rootGrid.BeginGridControlSet( MasterGrid.InGridControlFontSetKey );
            }
          }

        }
        finally
        {
          m_rootGrid.EndGridControlSet( MasterGrid.InGridControlFontSetKey );
        }
      }
    }

    #endregion


    #region Property BackgroundImage

    [
       Description( "The grid's background image." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public override Image BackgroundImage
    {
      get
      {
        return base.BackgroundImage;
      }

      // Follows the same pattern as Font. A null image resets the root grid's background image and
      // is assigned outside the bracket, then the key is re-entered so the outer End stays
      // balanced.
      set
      {
        if( m_rootGrid == null )
        {
          base.BackgroundImage = value;
          return;
        }

        // If the grid control is currently being set by some internal 
        // mechanisms we allow value to be set ( from the UIStyle or cascading property
        // mechanism )
        m_rootGrid.BeginGridControlSet( MasterGrid.InGridControlBackgroundImageSetKey );

        try
        {
          if( value == null )
          {
            m_rootGrid.ResetBackgroundImage();
            m_rootGrid.EndGridControlSet( MasterGrid.InGridControlBackgroundImageSetKey );
          }

          try
          {
            base.BackgroundImage = value;
          }
          finally
          {
            if( value == null )
            {
              m_rootGrid.BeginGridControlSet( MasterGrid.InGridControlBackgroundImageSetKey );
            }
          }
        }
        finally
        {
          m_rootGrid.EndGridControlSet( MasterGrid.InGridControlBackgroundImageSetKey );
        }
      }
    }

    #endregion Property BackgroundImage

    #region public GradientMap GradientMap Property

    /// <summary>
    /// XmlIgnore keeps XmlSerializer off this property; XmlGradientMap carries it in XML instead.
    /// Designer serialization writes the map's contents rather than a new instance.
    /// </summary>
    [
       XmlIgnore,
       DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
       TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
       Description( "Represents the GradientMap of the grid control." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public GradientMap GradientMap
    {
      get
      {
        return m_rootGrid.GradientMap;
      }
      set
      {
        m_rootGrid.GradientMap = value;
      }
    }
    #endregion

    #region internal GradientMap GetGradientMapCore() Method
    internal GradientMap GetGradientMapCore()
    {
      return m_rootGrid.GetGradientMapCore();
    }
    #endregion

    #region internal void SetGradientMapCore (GradientMap value) Method
    internal void SetGradientMapCore( GradientMap value )
    {
      m_rootGrid.SetGradientMapCore( value );
    }
    #endregion

    #region protected internal virtual GradientMap DefaultGradientMap Property

    /// <summary>
    /// Returns a new GradientMap on each read, so two reads never give the same object.
    /// </summary>
    protected internal virtual GradientMap DefaultGradientMap
    {
      get
      {
        return new GradientMap();
      }
    }
    #endregion

    #region public void ResetGradientMap() Method

    /// <summary>
    /// Delegates the reset entirely to the root grid.
    /// </summary>
    public void ResetGradientMap()
    {
      m_rootGrid.ResetGradientMap();
    }
    #endregion

    #region public bool ShouldSerializeGradientMap() Method

    [
       Browsable( false ),
       EditorBrowsable( EditorBrowsableState.Never )
    ]
    public bool ShouldSerializeGradientMap()
    {
      return m_rootGrid.ShouldSerializeGradientMap();
    }
    #endregion

    #region public XmlGradientMap XmlGradientMap Property

    /// <summary>
    /// Serialized by XmlSerializer under the element name GradientMap. The getter wraps the current
    /// map in a new XmlGradientMap. The setter converts back with ToGradientMap and assigns through
    /// GradientMap, so a null value raises NullReferenceException.
    /// </summary>
    [
    XmlElement( "GradientMap" ),
    Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    public XmlGradientMap XmlGradientMap
    {
      get
      {
        return new XmlGradientMap( this.GradientMap );
      }
      set
      {
        this.GradientMap = value.ToGradientMap();
      }
    }
    #endregion

    #region public bool ShouldSerializeXmlGradientMap() Method

    /// <summary>
    /// XmlSerializer also honors ShouldSerialize methods, so XML output follows the same rule as
    /// designer serialization.
    /// </summary>
    [
       Browsable( false ),
       EditorBrowsable( EditorBrowsableState.Never )
    ]
    public bool ShouldSerializeXmlGradientMap()
    {
      return this.ShouldSerializeGradientMap();
    }
    #endregion

    // Indicates whether the UIStyle for this grid is overridden or not.
    // 
    // - If True, NO UIStyle will be ever applied to this grid.
    // 
    // - If False, a UIStyle may be applied to the grid depending on the properties
    //   AllowUIStyle and AllowUIStyleOverride
    // 
    // Default Value : False
    #region bool OverrideUIStyle Property

    [
       Description( "Indicates whether the UIStyle of the GridControl will be overridden." ),
       Category( "Behavior" )
    ]
    public bool OverrideUIStyle
    {
      // Stored only on the root grid. The control keeps no copy of its own.
      get
      {
        return m_rootGrid.OverrideUIStyle;
      }
      set
      {
        m_rootGrid.OverrideUIStyle = value;
      }
    }

    #endregion

    // Gets a value indicating using classic style as default setting for
    // the "OverrideUIStyle" property.
    #region protected virtual bool DefaultOverrideUIStyle Property

    protected virtual bool DefaultOverrideUIStyle
    {
      get
      {
        return false;
      }
    }

    #endregion

    // Resets the property OverrideUIStyle to it's default value defined in
    // the DefaultOverrideUIStyle property.
    #region public void ResetOverrideUIStyle() Method

    public void ResetOverrideUIStyle()
    {
      m_rootGrid.ResetOverrideUIStyle();
    }

    #endregion

    // Indicates if the OverrideUIStyle value needs to be serialized.
    #region internal bool ShouldSerializeOverrideUIStyle() Method

    internal bool ShouldSerializeOverrideUIStyle()
    {
      return m_rootGrid.ShouldSerializeOverrideUIStyle();
    }

    #endregion

    /// <summary>
    /// Handlers live in the Events list under a static key rather than a delegate field. The same
    /// key must be used by add, remove and the On method.
    /// </summary>
    [
       Description( "Raised when the value of the OverrideUIStyle property is changed" ),
       Category( "Property Changed" )
    ]
    public event EventHandler OverrideUIStyleChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.OverrideUIStyleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.OverrideUIStyleChangedEventKey, value );
      }
    }

    /// <summary>
    /// An override that skips the base call stops the event from reaching its handlers.
    /// </summary>
    protected internal virtual void OnOverrideUIStyleChanged( EventArgs e )
    {
      this.RaiseEvent( OverrideUIStyleChangedEventKey, e );
    }

    /// <summary>
    /// Unlike most forwarding properties here, this style and the two after it tolerate a missing
    /// root grid. The getter returns null, and the setter drops the value.
    /// </summary>
    [
       DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
       TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
       Description( "Represents the visual style of a selected row in the GridControl" ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public StatelessVisualGridElementStyle SelectionVisualStyle
    {
      get
      {
        if( m_rootGrid == null )
          return null;

        return m_rootGrid.SelectionVisualStyle;
      }
      set
      {
        if( m_rootGrid == null )
          return;

        m_rootGrid.SelectionVisualStyle = value;
      }
    }

    /// <summary>
    /// Same null-root handling as SelectionVisualStyle.
    /// </summary>
    [
       DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
       TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
       Description( "Represents the visual style of an inactive selected row in the GridControl." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public StatelessVisualGridElementStyle InactiveSelectionVisualStyle
    {
      get
      {
        if( m_rootGrid == null )
          return null;

        return m_rootGrid.InactiveSelectionVisualStyle;
      }
      set
      {
        if( m_rootGrid == null )
          return;

        m_rootGrid.InactiveSelectionVisualStyle = value;
      }
    }

    /// <summary>
    /// Same null-root handling as SelectionVisualStyle. It is applied to rows that hold a cell in
    /// error.
    /// </summary>
    [
       DesignerSerializationVisibility( DesignerSerializationVisibility.Content ),
       TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" ),
       Description( "Represents the visual style of a row that contains a cell that contains an error in the GridControl." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public StatelessVisualGridElementStyle ErrorVisualStyle
    {
      get
      {
        if( m_rootGrid == null )
          return null;

        return m_rootGrid.ErrorVisualStyle;
      }
      set
      {
        if( m_rootGrid == null )
          return;

        m_rootGrid.ErrorVisualStyle = value;
      }
    }

    #region public bool ClipPartialLine Property

    /// <summary>
    /// Forwards to the root grid. The Default, Reset, ShouldSerialize, Changed and On members that
    /// follow use the same pattern as the other forwarded properties.
    /// </summary>
    [
       Description( "Indicates if partial lines should be clipped." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public bool ClipPartialLine
    {
      get
      {
        return m_rootGrid.ClipPartialLine;
      }
      set
      {
        m_rootGrid.ClipPartialLine = value;
      }
    }

    #endregion

    #region protected internal virtual bool DefaultClipPartialLine Property

    /// <summary>
    /// Read as the baseline for this property. A subclass can override it to change the default.
    /// </summary>
    protected internal virtual bool DefaultClipPartialLine
    {
      get
      {
        return true;
      }
    }

    #endregion


    #region public void ResetClipPartialLine() Method

    public void ResetClipPartialLine()
    {
      m_rootGrid.ResetClipPartialLine();
    }

    #endregion

    #region private bool ShouldSerializeClipPartialLine() Method

    private bool ShouldSerializeClipPartialLine()
    {
      return m_rootGrid.ShouldSerializeClipPartialLine();
    }

    #endregion


    #region public event EventHandler ClipPartialLineChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the ClipPartialLine property is changed." )
    ]
    public event EventHandler ClipPartialLineChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.ClipPartialLineChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ClipPartialLineChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnClipPartialLineChanged (EventArgs e)

    /// <summary>
    /// Raises through the key registered by the ClipPartialLineChanged accessors.
    /// </summary>
    protected internal virtual void OnClipPartialLineChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.ClipPartialLineChangedEventKey, e );
    }

    #endregion

    #region public CellEditorDisplayConditions CellEditorDisplayConditions Property

    /// <summary>
    /// Forwards to the root grid. Its default of None comes from DefaultCellEditorDisplayConditions
    /// below.
    /// </summary>
    [
       Description( "Represents under what conditions cell editors are displayed." ),
       Category( "Behavior" ),
       ApplyToDesigner( true )
    ]
    public CellEditorDisplayConditions CellEditorDisplayConditions
    {
      get
      {
        return m_rootGrid.CellEditorDisplayConditions;
      }
      set
      {
        m_rootGrid.CellEditorDisplayConditions = value;
      }
    }

    #endregion

    #region protected internal virtual CellEditorDisplayConditions DefaultCellEditorDisplayConditions Property

    /// <summary>
    /// Virtual, so a subclass can choose different editor display conditions as its default.
    /// </summary>
    protected internal virtual CellEditorDisplayConditions DefaultCellEditorDisplayConditions
    {
      get
      {
        return Xceed.Grid.CellEditorDisplayConditions.None;
      }
    }

    #endregion


    #region public void ResetCellEditorDisplayConditions() Method

    public void ResetCellEditorDisplayConditions()
    {
      m_rootGrid.ResetCellEditorDisplayConditions();
    }

    #endregion

    #region private bool ShouldSerializeCellEditorDisplayConditions() Method

    private bool ShouldSerializeCellEditorDisplayConditions()
    {
      return m_rootGrid.ShouldSerializeCellEditorDisplayConditions();
    }

    #endregion

    #region public event EventHandler CellEditorDisplayConditionsChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the CellEditorDisplayConditions property is changed." )
    ]
    public event EventHandler CellEditorDisplayConditionsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.CellEditorDisplayConditionsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.CellEditorDisplayConditionsChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnCellEditorDisplayConditionsChanged (EventArgs e)

    /// <summary>
    /// Raises through the key registered by the CellEditorDisplayConditionsChanged accessors.
    /// </summary>
    protected internal virtual void OnCellEditorDisplayConditionsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.CellEditorDisplayConditionsChangedEventKey, e );
    }

    #endregion

    #region public bool WordWrap Property

    /// <summary>
    /// Forwards to the root grid. The default is true, set by DefaultWordWrap below.
    /// </summary>
    [
       Description( "Indicates if the text of the grid element should be wrapped." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public bool WordWrap
    {
      get
      {
        return m_rootGrid.WordWrap;
      }
      set
      {
        m_rootGrid.WordWrap = value;
      }
    }

    #endregion

    #region protected internal virtual bool DefaultWordWrap Property

    protected internal virtual bool DefaultWordWrap
    {
      get
      {
        return true;
      }
    }

    #endregion


    #region public void ResetWordWrap() Method

    public void ResetWordWrap()
    {
      m_rootGrid.ResetWordWrap();
    }

    #endregion

    #region private bool ShouldSerializeWordWrap() Method

    private bool ShouldSerializeWordWrap()
    {
      return m_rootGrid.ShouldSerializeWordWrap();
    }

    #endregion


    #region public event EventHandler WordWrapChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the WordWrap property is changed." )
    ]
    public event EventHandler WordWrapChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.WordWrapChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.WordWrapChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnWordWrapChanged (EventArgs e)

    /// <summary>
    /// Raises through the key registered by the WordWrapChanged accessors.
    /// </summary>
    protected internal virtual void OnWordWrapChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.WordWrapChangedEventKey, e );
    }

    #endregion

    #region public sealed override Theme Theme { get; }

    /// <summary>
    /// Hides the base Theme rather than overriding it. A cached theme is returned first. If
    /// AllowUIStyle is false, a single ClassicTheme is kept in the static NoUIStyleTheme, created
    /// on first need and shared by every grid instance. Otherwise the base theme is returned.
    /// </summary>
    public new Theme Theme
    {
      get
      {
        if( m_cachedTheme != null )
          return m_cachedTheme;

        if( !this.AllowUIStyle )
        {
          if( GridControl.NoUIStyleTheme == null )
            GridControl.NoUIStyleTheme = new Xceed.UI.Classic.ClassicTheme();

          return GridControl.NoUIStyleTheme;
        }

        return base.Theme;
      }
    }
    #endregion

    #region private void SynchronizeTheme()

    /// <summary>
    /// Only invalidates the control, so the next paint uses the current theme.
    /// </summary>
    private void SynchronizeTheme()
    {
      this.Invalidate();
    }

    #endregion

    #region public HorizontalAlignment HorizontalAlignment Property

    /// <summary>
    /// AmbientValue(Default) lets the designer treat Default as "take the value from elsewhere".
    /// Localizable stores the value in resources when the form is localized.
    /// </summary>
    [
       Description( "The horizontal alignment of the grid's content." ),
       Category( "Appearance" ),
       AmbientValue( HorizontalAlignment.Default ),
       Localizable( true ),
       ApplyToDesigner( true )
    ]
    public HorizontalAlignment HorizontalAlignment
    {
      get
      {
        return m_rootGrid.HorizontalAlignment;
      }
      set
      {
        m_rootGrid.HorizontalAlignment = value;
      }
    }

    #endregion

    #region protected internal virtual HorizontalAlignment DefaultHorizontalAlignment Property

    /// <summary>
    /// Default matches the AmbientValue above, so an unchanged alignment reads as ambient.
    /// </summary>
    protected internal virtual HorizontalAlignment DefaultHorizontalAlignment
    {
      get
      {
        return HorizontalAlignment.Default;
      }
    }

    #endregion


    #region public void ResetHorizontalAlignment() Method

    public void ResetHorizontalAlignment()
    {
      m_rootGrid.ResetHorizontalAlignment();
    }

    #endregion

    #region private bool ShouldSerializeHorizontalAlignment() Method

    private bool ShouldSerializeHorizontalAlignment()
    {
      return m_rootGrid.ShouldSerializeHorizontalAlignment();
    }

    #endregion


    #region public event EventHandler HorizontalAlignmentChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the HorizontalAlignment property is changed." )
    ]
    public event EventHandler HorizontalAlignmentChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.HorizontalAlignmentChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.HorizontalAlignmentChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnHorizontalAlignmentChanged (EventArgs e)

    /// <summary>
    /// Raises through the key registered by the HorizontalAlignmentChanged accessors.
    /// </summary>
    protected internal virtual void OnHorizontalAlignmentChanged( EventArgs e )
    {
      base.RaiseEvent( GridControl.HorizontalAlignmentChangedEventKey, e );
    }

    #endregion

    #region public VerticalAlignment VerticalAlignment Property

    /// <summary>
    /// Same ambient and localizable handling as HorizontalAlignment, forwarded to the root grid.
    /// </summary>
    [
       Description( "The vertical alignment of the grid's content." ),
       Category( "Appearance" ),
       AmbientValue( VerticalAlignment.Default ),
       Localizable( true ),
       ApplyToDesigner( true )
    ]
    public VerticalAlignment VerticalAlignment
    {
      get
      {
        return m_rootGrid.VerticalAlignment;
      }
      set
      {
        m_rootGrid.VerticalAlignment = value;
      }
    }

    #endregion

    #region protected internal virtual VerticalAlignment DefaultVerticalAlignment Property

    /// <summary>
    /// Default matches the AmbientValue above.
    /// </summary>
    protected internal virtual VerticalAlignment DefaultVerticalAlignment
    {
      get
      {
        return VerticalAlignment.Default;
      }
    }

    #endregion


    #region public void ResetVerticalAlignment() Method

    public void ResetVerticalAlignment()
    {
      m_rootGrid.ResetVerticalAlignment();
    }

    #endregion

    #region private bool ShouldSerializeVerticalAlignment() Method

    private bool ShouldSerializeVerticalAlignment()
    {
      return m_rootGrid.ShouldSerializeVerticalAlignment();
    }

    #endregion


    #region public event EventHandler VerticalAlignmentChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the VerticalAlignment property is changed." )
    ]
    public event EventHandler VerticalAlignmentChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.VerticalAlignmentChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.VerticalAlignmentChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnVerticalAlignmentChanged (EventArgs e)

    protected internal virtual void OnVerticalAlignmentChanged( EventArgs e )
    {
      base.RaiseEvent( GridControl.VerticalAlignmentChangedEventKey, e );
    }

    #endregion

    #region public StringTrimming Trimming Property

    /// <summary>
    /// Forwards to the root grid. The default, EllipsisWord, cuts text at a word boundary and
    /// appends an ellipsis.
    /// </summary>
    [
       Description( "Indicates how text displayed in the cell will be trimmed when it exceeds the edges of the layout rectangle." ),
       Category( "Appearance" ),
       ApplyToDesigner( true )
    ]
    public StringTrimming Trimming
    {
      get
      {
        return m_rootGrid.Trimming;
      }
      set
      {
        m_rootGrid.Trimming = value;
      }
    }

    #endregion

    #region protected internal virtual StringTrimming DefaultTrimming Property

    protected internal virtual StringTrimming DefaultTrimming
    {
      get
      {
        return StringTrimming.EllipsisWord;
      }
    }

    #endregion


    #region public void ResetTrimming() Method

    public void ResetTrimming()
    {
      m_rootGrid.ResetTrimming();
    }

    #endregion

    #region private bool ShouldSerializeTrimming() Method

    private bool ShouldSerializeTrimming()
    {
      return m_rootGrid.ShouldSerializeTrimming();
    }

    #endregion


    #region public event EventHandler TrimmingChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the Trimming property is changed." )
    ]
    public event EventHandler TrimmingChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.TrimmingChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.TrimmingChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnTrimmingChanged (EventArgs e)

    protected internal virtual void OnTrimmingChanged( EventArgs e )
    {
      base.RaiseEvent( GridControl.TrimmingChangedEventKey, e );
    }

    #endregion

    #region public bool ReadOnly Property

    /// <summary>
    /// Forwards to the root grid. It carries ApplyToDesigner(false), unlike the appearance
    /// properties around it.
    /// </summary>
    [
       Description( "Indicates if the grid can be edited." ),
       Category( "Behavior" ),
       ApplyToDesigner( false )
    ]
    public bool ReadOnly
    {
      get
      {
        return m_rootGrid.ReadOnly;
      }
      set
      {
        m_rootGrid.ReadOnly = value;
      }
    }

    #endregion

    #region protected internal virtual bool DefaultReadOnly Property

    /// <summary>
    /// False by default, so the grid accepts edits unless a subclass or the caller changes it.
    /// </summary>
    protected internal virtual bool DefaultReadOnly
    {
      get
      {
        return false;
      }
    }

    #endregion


    #region public void ResetReadOnly() Method

    public void ResetReadOnly()
    {
      m_rootGrid.ResetReadOnly();
    }

    #endregion

    #region private bool ShouldSerializeReadOnly() Method

    private bool ShouldSerializeReadOnly()
    {
      return m_rootGrid.ShouldSerializeReadOnly();
    }

    #endregion


    #region public event EventHandler ReadOnlyChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the ReadOnly property is changed." )
    ]
    public event EventHandler ReadOnlyChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.ReadOnlyChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ReadOnlyChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnReadOnlyChanged (EventArgs e)

    protected internal virtual void OnReadOnlyChanged( EventArgs e )
    {
      base.RaiseEvent( GridControl.ReadOnlyChangedEventKey, e );
    }

    #endregion

    #region public ContentAlignment BackgroundImageAlignment Property

    /// <summary>
    /// The ambient marker is the cast value -1, which is not a defined ContentAlignment member and
    /// cannot match a real alignment.
    /// </summary>
    [
       Description( "The alignment of the grid's background image." ),
       Category( "Appearance" ),
       AmbientValue( (ContentAlignment)( -1 ) ),
       Localizable( true ),
       ApplyToDesigner( true )
    ]
    public ContentAlignment BackgroundImageAlignment
    {
      get
      {
        return m_rootGrid.BackgroundImageAlignment;
      }
      set
      {
        m_rootGrid.BackgroundImageAlignment = value;
      }
    }

    #endregion

    #region protected internal virtual ContentAlignment DefaultBackgroundImageAlignment Property

    /// <summary>
    /// MiddleCenter is used when no alignment has been set on the root grid.
    /// </summary>
    protected internal virtual ContentAlignment DefaultBackgroundImageAlignment
    {
      get
      {
        return ContentAlignment.MiddleCenter;
      }
    }

    #endregion


    #region public void ResetBackgroundImageAlignment() Method

    /// <summary>
    /// Delegates the reset entirely to the root grid.
    /// </summary>
    public void ResetBackgroundImageAlignment()
    {
      m_rootGrid.ResetBackgroundImageAlignment();
    }

    #endregion

    #region private bool ShouldSerializeBackgroundImageAlignment() Method

    private bool ShouldSerializeBackgroundImageAlignment()
    {
      return m_rootGrid.ShouldSerializeBackgroundImageAlignment();
    }

    #endregion


    #region public event EventHandler BackgroundImageAlignmentChanged

    [
       Category( "Property Changed" ),
       Description( "Raised when the value of the BackgroundImageAlignment property is changed." )
    ]
    public event EventHandler BackgroundImageAlignmentChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.BackgroundImageAlignmentChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.BackgroundImageAlignmentChangedEventKey, value );
      }
    }

    #endregion

    #region protected internal virtual void OnBackgroundImageAlignmentChanged (EventArgs e)

    /// <summary>
    /// Raises through the key registered by the BackgroundImageAlignmentChanged accessors.
    /// </summary>
    protected internal virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
    {
      base.RaiseEvent( GridControl.BackgroundImageAlignmentChangedEventKey, e );
    }

    #endregion
  }
}
