/*
 * Exposes the grid control's public events, properties and commands, mostly by forwarding them to
 * the root grid (m_rootGrid) and to the paint, scroll and print managers. Settings that are rarely
 * set, such as the grip location, are kept in the control's property store, and their default
 * value is never stored. Events are kept in the inherited Events list under per-event keys, and
 * each is raised through RaiseEvent by a matching protected On... method. Feature flags return
 * true when m_fullyUnlock is set and otherwise defer to Licenser. Overrides for resize, paint,
 * focus, binding-context change and dispose keep the root grid, the layout caches and the scroll
 * bars in step, and a message hook turns mouse messages into click arguments.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xceed.Grid.Collections;
using Xceed.Grid.Reporting;
using Xceed.UI;
using Xceed.Utils;
using Xceed.Utils.Collections;
using Xceed.Utils.Data;
using ReadOnlyDataRowList=Xceed.Grid.Collections.ReadOnlyDataRowList;
using System.Drawing.Imaging;
using Xceed.Editors;
namespace Xceed.Grid
{
  public partial class GridControl : ThemedControl, ISupportInitialize, ICellEditor, ICloneable
  {
    /// <summary>
    /// Handlers are kept in the inherited Events list under SelectedValueChangedEventKey rather
    /// than in a field, so a control with no subscribers stores nothing for this event.
    /// OnSelectedValueChanged raises it.
    /// </summary>
    [Description( "Raised when the value of the SelectedValue property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler SelectedValueChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.SelectedValueChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.SelectedValueChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises SelectedValueChanged with the same key that the add and remove accessors use. An
    /// override that skips the base call stops subscribers from being notified.
    /// </summary>
    protected internal virtual void OnSelectedValueChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.SelectedValueChangedEventKey, e );
    }

    /// <summary>
    /// Near is the default: the getter returns it when nothing is stored, and assigning it removes
    /// the stored value instead of storing it.
    /// </summary>
    [Description( "The location of the resizing grip when the grid is dock-filled on a form." )]
    [Category( "Appearance" )]
    [ApplyToDesigner( true )]
    public GripLocation GripLocation
    {
      get
      {
        // A null result from the property store means the value was never set or has been reset.
        object location = this.GetPropertyValue( GripLocationPropertyKey );

        if( location != null )
          return (  GripLocation )location;
        else
          return GripLocation.Near;
      }
      set
      {
        // Sending Near through ResetGripLocation keeps the default out of the store, so
        // ShouldSerializeGripLocation returns false and the designer writes nothing. Example:
        // setting Far stores Far and raises GripLocationChanged. Setting Near next removes the
        // value, recomputes the region and raises the event again. Setting Near a second time does
        // nothing, because the key is no longer defined.
        if( value == GripLocation.Near )
          this.ResetGripLocation();
        else
        {
          // Any value other than Near is stored, then the region is updated, the row-height cache
          // is cleared, a repaint is requested and the change event is raised. This happens even
          // when the new value equals the one already stored.
          this.Properties[ GripLocationPropertyKey ] = ( object )value;
          this.UpdateRegion( value );
          this.UpdateRectangles();
          this.OnGripLocationChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Returns Rectangle.Empty while nothing is stored under GripRectanglePropertyKey. No code here
    /// writes that key.
    /// </summary>
    internal Rectangle GripRectangle
    {
      get
      {
        object rectangle = this.GetPropertyValue( GripRectanglePropertyKey );

        if( rectangle != null )
          return ( Rectangle )rectangle;
        else
          return Rectangle.Empty;
      }
    }

    public void ResetGripLocation()
    {
      // Acts only when a value is stored, so resetting a grip that is already at the default
      // raises no event and does no layout work.
      if( this.IsPropertyDefined( GripLocationPropertyKey ) )
      {
        this.RemovePropertyValue( GripLocationPropertyKey );
        this.UpdateRegion( GripLocation.Near );
        this.UpdateRectangles();
        this.OnGripLocationChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The designer uses this to decide whether GripLocation is written. It returns true only while
    /// a value other than Near is stored.
    /// </summary>
    internal bool ShouldSerializeGripLocation()
    {
      return this.IsPropertyDefined( GripLocationPropertyKey );
    }

    [Description( "Raised when the value of the GripLocation property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler GripLocationChanged
    {
      add
      {
        this.Events.AddHandler( GripLocationChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GripLocationChangedEventKey, value );
      }
    }

    protected virtual void OnGripLocationChanged( EventArgs e )
    {
      this.RaiseEvent( GripLocationChangedEventKey, e );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override Rectangle DisplayRectangle
    {
      get
      {
        // While the control is being disposed, or before the paint manager exists, the plain
        // client area is returned, so layout queries made at those times never reach the paint
        // manager.
        if( this.IsDisposed || this.Disposing || m_paintManager == null )
          return this.ClientRectangle;

        return m_paintManager.GetGridClientRectangle();
      }
    }

    /// <summary>
    /// Behaves exactly like the base property. The attributes only hide it from the property grid,
    /// from code-completion lists and from designer serialization.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override RightToLeft RightToLeft
    {
      get
      {
        return base.RightToLeft;
      }
      set
      {
        base.RightToLeft = value;
      }
    }

    [Description( "The report style of the grid." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [TypeConverter( "Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    public GridControlReportStyle ReportStyle
    {
      // Returns the root grid's report style. IsReportStyleDefined and ResetReportStyle below
      // forward to the root grid in the same way.
      get { return m_rootGrid.ReportStyle; }
    }

    [Browsable( false )]
    public bool IsReportStyleDefined
    {
      get { return m_rootGrid.IsReportStyleDefined; }
    }

    public void ResetReportStyle()
    {
      m_rootGrid.ResetReportStyle();
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public GridElementReportStyle GetReportStyleCore()
    {
      return m_rootGrid.GetReportStyleCore();
    }

    /// <summary>
    /// Creates a new GridControlReportStyle on each call. The object is the control-level style,
    /// although the declared return type is the general element style.
    /// </summary>
    internal GridElementReportStyle CreateReportStyle()
    {
      return new GridControlReportStyle();
    }

    [Browsable( false )]
    public ReportSettings ReportSettings
    {
      get { return m_reportSettings; }
    }

    [Browsable( false )]
    public CellEditorManagerDictionary CellEditorManagerMapping
    {
      get { return m_rootGrid.CellEditorManagerMapping; }
    }

    [Browsable( false )]
    public CellViewerManagerDictionary CellViewerManagerMapping
    {
      get { return m_rootGrid.CellViewerManagerMapping; }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public override void AdjustToSystemColors()
    {
      // The layout caches are cleared and a repaint is requested first; the base class then
      // applies its own system-colour handling.
      this.UpdateRectangles();
      base.AdjustToSystemColors();
    }

    /// <summary>
    /// Redeclared only to attach the appearance attributes. The getter, the setter and ResetUIStyle
    /// all go straight to the themed base control.
    /// </summary>
    [Description( "Indicates the appearance of the grid." )]
    [Category( "Appearance" )]
    [ApplyToDesigner( true )]
    public UIStyle UIStyle
    {
      get { return base.UIStyle; }
      set { base.UIStyle = value; }
    }

    public void ResetUIStyle()
    {
      base.ResetUIStyle();
    }

    /// <summary>
    /// The designer finds ShouldSerializeUIStyle by name. The base class's version is not
    /// accessible from here, so it is looked up by reflection as a non-public instance method of
    /// ThemedControl and invoked on this control. If the lookup finds nothing, the style is always
    /// serialized.
    /// </summary>
    private Boolean ShouldSerializeUIStyle()
    {
      System.Reflection.MethodInfo method =
              typeof( ThemedControl ).GetMethod( "ShouldSerializeUIStyle",
              System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );

      if( method == null )
        return true;

      return ( bool )method.Invoke( this, null ); // use the virtual version in case the user has overriden it
    }

    /// <summary>
    /// When AllowAccessibility is false, the standard control accessible object is returned instead
    /// of the grid-specific GridControlAccessibleObject.
    /// </summary>
    protected override AccessibleObject CreateAccessibilityInstance()
    {
      if( !this.AllowAccessibility )
        return base.CreateAccessibilityInstance();

      return new GridControlAccessibleObject( this );
    }

    public virtual object Clone()
    {
      // The copy constructor decides which state the clone receives.
      return new GridControl( this );
    }

    /// <summary>
    /// When m_fullyUnlock is set, the check is skipped entirely; otherwise Licenser decides the
    /// outcome.
    /// </summary>
    internal void VerifyLicense()
    {
      if( !m_fullyUnlock )
        Licenser.VerifyLicense();
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public void VerifyLicense( FeatureID featureID )
    {
      if( !m_fullyUnlock )
        Licenser.VerifyLicense( featureID );
    }

    /// <summary>
    /// Uses the same short-circuit on m_fullyUnlock. Each Allow... property below follows this
    /// pattern and returns the matching Licenser flag unchanged when the control is not fully
    /// unlocked.
    /// </summary>
    internal bool IsLicenseValid()
    {
      if( m_fullyUnlock )
        return true;

      return Licenser.IsLicenseValid();
    }

    internal bool AllowErrorDescription
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowErrorDescription;
      }
    }

    internal bool AllowShowUnlikedColumns
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowShowUnlikedColumns;
      }
    }

    internal bool AllowSingleClickEdit
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowSingleClickEdit;
      }
    }

    /// <summary>
    /// CreateAccessibilityInstance reads this flag to choose which accessible object to return.
    /// </summary>
    private bool AllowAccessibility
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowAccessibility;
      }
    }

    private bool AllowMasterDetail
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowMasterDetail;
      }
    }

    private bool AllowUIStyle
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowUIStyle;
      }
    }

    internal bool AllowCellEditorManager
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowCellEditorManager;
      }
    }

    internal bool AllowCellViewerManager
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowCellViewerManager;
      }
    }

    internal bool AllowCellEditorDisplayConditions
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowCellEditorDisplayConditions;
      }
    }

    internal bool AllowFixedColumn
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowFixedColumn;
      }
    }

    internal bool AllowCellsVirtualization
    {
      get
      {
        if( m_fullyUnlock )
          return true;

        return Licenser.AllowCellsVirtualization;
      }
    }

    /// <summary>
    /// Binding, regrouping, refreshing detail grids and clearing all act on the root grid. The
    /// control adds no checks of its own.
    /// </summary>
    public void SetDataBinding( System.Object dataSource, string dataMember )
    {
      m_rootGrid.SetDataBinding( dataSource, dataMember );
    }

    public void UpdateGrouping()
    {
      m_rootGrid.UpdateGrouping();
    }

    public void UpdateDetailGrids()
    {
      m_rootGrid.UpdateDetailGrids();
    }

    public void Clear()
    {
      m_rootGrid.Clear();
    }

    /// <summary>
    /// Scrolling goes to the scroll manager, not to the root grid.
    /// </summary>
    public void Scroll( ScrollDirection direction )
    {
      m_scrollManager.Scroll( direction );
    }

    /// <summary>
    /// Each direction maps to one move helper. A value outside the six handled cases falls through
    /// the switch and does nothing.
    /// </summary>
    public void MoveCurrentColumn( HorizontalDirection horizontalDirection )
    {
      switch( horizontalDirection )
      {
        case HorizontalDirection.Leftmost:
          this.MoveToFirstColumn();
          break;
        case HorizontalDirection.Rightmost:
          this.MoveToLastColumn();
          break;
        case HorizontalDirection.PageLeft:
          this.MoveToPreviousColumnSidePage();
          break;
        case HorizontalDirection.PageRight:
          this.MoveToNextColumnSidePage();
          break;
        case HorizontalDirection.Left:
          this.MoveToPreviousColumn();
          break;
        case HorizontalDirection.Right:
          this.MoveToNextColumn();
          break;
      }
    }

    /// <summary>
    /// Uses the same direction mapping as MoveCurrentColumn, but calls the cell helpers, so the
    /// current cell moves rather than the current column.
    /// </summary>
    public void MoveCurrentCell( HorizontalDirection horizontalDirection )
    {
      switch( horizontalDirection )
      {
        case HorizontalDirection.Leftmost:
          this.MoveToFirstCell();
          break;
        case HorizontalDirection.Rightmost:
          this.MoveToLastCell();
          break;
        case HorizontalDirection.PageLeft:
          this.MoveToPreviousCellSidePage();
          break;
        case HorizontalDirection.PageRight:
          this.MoveToNextCellSidePage();
          break;
        case HorizontalDirection.Left:
          this.MoveToPreviousCell();
          break;
        case HorizontalDirection.Right:
          this.MoveToNextCell();
          break;
      }
    }

    /// <summary>
    /// Passes GridSection.Current, so every vertical direction is accepted by this overload.
    /// </summary>
    public void MoveCurrentRow( VerticalDirection verticalDirection )
    {
      this.MoveCurrentRow( verticalDirection, GridSection.Current );
    }

    /// <summary>
    /// Only Top and Bottom use gridSection. Page and single-row moves throw
    /// InvalidOperationException unless gridSection is Current. Example: (Top, another section)
    /// moves to the first row of that section, while (Down, another section) throws before any row
    /// moves. Values outside the handled cases do nothing.
    /// </summary>
    public void MoveCurrentRow( VerticalDirection verticalDirection, GridSection gridSection )
    {
      switch( verticalDirection )
      {
        case VerticalDirection.Top:
          this.MoveToFirstRow( gridSection );
          break;
        case VerticalDirection.Bottom:
          this.MoveToLastRow( gridSection );
          break;
        case VerticalDirection.PageUp:
          if( gridSection != GridSection.Current )
            throw new InvalidOperationException( "An attempt was made to move the current row into an invalid grid section. The current row can only be moved a page up within the current section." );

          this.MoveToPreviousPage();
          break;
        case VerticalDirection.PageDown:
          if( gridSection != GridSection.Current )
            throw new InvalidOperationException( "An attempt was made to move the current row into an invalid grid section. The current row can only be moved a page down within the current section." );

          this.MoveToNextPage();
          break;
        case VerticalDirection.Up:
          if( gridSection != GridSection.Current )
            throw new InvalidOperationException( "An attempt was made to move the current row into an invalid grid section. The current row can only be moved one row up within the current section." );

          this.MoveToPreviousRow();
          break;
        case VerticalDirection.Down:
          if( gridSection != GridSection.Current )
            throw new InvalidOperationException( "An attempt was made to move the current row into an invalid grid section. The current row can only be moved one row down within the current section." );

          this.MoveToNextRow();
          break;
      }
    }

    /// <summary>
    /// Returns null while the control is being disposed or when no paint manager exists, so callers
    /// must handle a null result.
    /// </summary>
    public VisualGridElement GetVisualGridElementAtPoint( Point point )
    {
      if( this.IsDisposed || this.Disposing || m_paintManager == null )
        return null;

      return m_paintManager.GetVisualGridElementAtPoint( point );
    }

    /// <summary>
    /// Takes the point as separate coordinates and returns null when no paint manager exists.
    /// </summary>
    public VisualGridElement GetVisualGridElementAtPoint( int x, int y )
    {
      if( m_paintManager == null )
        return null;

      return m_paintManager.GetVisualGridElementAtPoint( x, y );
    }

    /// <summary>
    /// Resets the root grid's styles first, then the control's border style. An override should
    /// call the base method so both resets still happen.
    /// </summary>
    public virtual void ResetStyle()
    {
      m_rootGrid.ResetStyle();
      this.ResetBorderStyle();
    }

    /// <summary>
    /// A null style sheet is rejected before anything is applied. The control-level part is applied
    /// first, then the row selector pane part (only when a pane exists), then the root grid's own
    /// styles.
    /// </summary>
    public void ApplyStyleSheet( StyleSheet styleSheet )
    {
      if( styleSheet == null )
        throw new ArgumentNullException( "styleSheet" );

      styleSheet.Grid.Apply( this );

      if( this.RowSelectorPane != null )
        styleSheet.RowSelectorPane.Apply( this.RowSelectorPane );

      m_rootGrid.ApplyStyleSheet( styleSheet );
    }

    public void UpdateRectangles()
    {
      // Resize, font, grip-location and colour changes all call this method; it does nothing
      // before the paint manager exists. Clearing the cached row heights before invalidating makes
      // the next paint measure the rows again, for example after a font change alters the text
      // height.
      if( m_paintManager == null )
        return;

      m_paintManager.ClearCachedRowHeight();
      m_paintManager.Invalidate();
    }

    /// <summary>
    /// Print and PrintPreview share one print path; the flag passed to PrintGrid selects preview.
    /// </summary>
    public void Print()
    {
      m_printManager.PrintGrid( false );
    }

    public void PrintPreview()
    {
      m_printManager.PrintGrid( true );
    }

    /// <summary>
    /// The recursive flag is passed unchanged to the root grid.
    /// </summary>
    public ReadOnlyDataRowList GetSortedDataRows( bool recursive )
    {
      return m_rootGrid.GetSortedDataRows( recursive );
    }

    /// <summary>
    /// Each event below follows the same scheme as SelectedValueChanged: its handlers are stored
    /// under a static key and raised by the matching protected internal On... method with that key.
    /// </summary>
    [Description( "Raised when a new data row is about to be added to the grid." )]
    [Category( "Data" )]
    public event AddingDataRowEventHandler AddingDataRow
    {
      add
      {
        this.Events.AddHandler( GridControl.AddingDataRowEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.AddingDataRowEventKey, value );
      }
    }

    [Description( "Raised when a column is added to the grid." )]
    [Category( "Data" )]
    public event ColumnAddedEventHandler ColumnAdded
    {
      add
      {
        this.Events.AddHandler( GridControl.ColumnAddedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ColumnAddedEventKey, value );
      }
    }

    [Description( "Raised when a column is removed from the grid." )]
    [Category( "Data" )]
    public event ColumnRemovedEventHandler ColumnRemoved
    {
      add
      {
        this.Events.AddHandler( GridControl.ColumnRemovedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ColumnRemovedEventKey, value );
      }
    }

    [Description( "Raised after a data row has been built in order to group it." )]
    [Category( "Data" )]
    public event QueryGroupKeysEventHandler QueryGroupKeys
    {
      add
      {
        this.Events.AddHandler( GridControl.QueryGroupKeysEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.QueryGroupKeysEventKey, value );
      }
    }

    [Description( "Raised when the grid has been sorted." )]
    [Category( "Data" )]
    public event EventHandler Sorted
    {
      add
      {
        this.Events.AddHandler( GridControl.SortedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.SortedEventKey, value );
      }
    }

    [Description( "Raised when modifications are made to the content of a cell in a data row and when a data row is added or removed from the grid." )]
    [Category( "Data" )]
    public event EventHandler DataRowsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.DataRowsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.DataRowsChangedEventKey, value );
      }
    }

    [Description( "Raised when the data rows in the grid have been grouped." )]
    [Category( "Data" )]
    public event EventHandler GroupingUpdated
    {
      add
      {
        this.Events.AddHandler( GridControl.GroupingUpdatedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.GroupingUpdatedEventKey, value );
      }
    }

    [Description( "Raised only by the DataRowList.AddNew method to initialize the default values of cells in the data row." )]
    [Category( "Data" )]
    public event InitializingNewDataRowEventHandler InitializingNewDataRow
    {
      add
      {
        this.Events.AddHandler( GridControl.InitializingNewDataRowEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.InitializingNewDataRowEventKey, value );
      }
    }

    [Description( "Raised when the values of the DataSource or DataMember properties are changed, or when the SetDataBinding method is called." )]
    [Category( "Data" )]
    public event EventHandler DataBindingChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.DataBindingChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.DataBindingChangedEventKey, value );
      }
    }

    [Description( "Raised for each DataRow about to be added to the grid to initialize its detail grid(s)." )]
    [Category( "Data" )]
    public event InitializingDetailGridEventHandler InitializingDetailGrid
    {
      add
      {
        this.Events.AddHandler( GridControl.InitializingDetailGridEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.InitializingDetailGridEventKey, value );
      }
    }

    [Description( "Raised when a new group is added to the grid." )]
    [Category( "Data" )]
    public event GroupAddedEventHandler GroupAdded
    {
      add
      {
        this.Events.AddHandler( GridControl.GroupAddedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.GroupAddedEventKey, value );
      }
    }

    /// <summary>
    /// Returns true while m_rootGrid is null, for example after Dispose has cleared it, so a grid
    /// without a root reports that it is still initializing.
    /// </summary>
    [Browsable( false )]
    public bool InBatchInitialization
    {
      get
      {
        if( m_rootGrid == null )
          return true;

        return m_rootGrid.InBatchInitialization;
      }
    }

    /// <summary>
    /// BeginInit and EndInit are the ISupportInitialize pair that wraps batches of property
    /// assignments. Both are ignored when there is no root grid.
    /// </summary>
    public virtual void BeginInit()
    {
      if( m_rootGrid != null )
        m_rootGrid.BeginInit();
    }

    public virtual void EndInit()
    {
      if( m_rootGrid != null )
        m_rootGrid.EndInit();
    }

    /// <summary>
    /// A new instance gets this size, 296 by 250 pixels, when no other size is set.
    /// </summary>
    protected override Size DefaultSize
    {
      get
      {
        return new Size( 296, 250 );
      }
    }

    /// <summary>
    /// The default draws the standard system focus rectangle with the given colours. An override
    /// can draw a different focus cue.
    /// </summary>
    protected internal virtual void PaintFocusRectangle( VisualGridElement gridElement, Graphics graphics, Rectangle displayRectangle, Color backColor, Color foreColor, bool printing )
    {
      ControlPaint.DrawFocusRectangle( graphics, displayRectangle, foreColor, backColor );
    }

    /// <summary>
    /// The m_disposing flag stops a nested Dispose(true) call from repeating the teardown while one
    /// is already running. The finally block clears the flag whether the teardown succeeds or
    /// throws.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      try
      {
        if( disposing )
        {
          if( m_disposing )
            return;

          m_disposing = true;

          // Auto-scrolling is ended before any manager or the root grid is released.
          this.EndAutoScroll();

          // Subscriptions to the parent controls' events are released before the list is dropped,
          // so those parents stop holding delegates that point back to this control.
          if( m_parents != null )
          {
            this.ReleaseParentEventSubscription();
            m_parents = null;
          }

          if( m_rootGrid != null )
          {
            // RemoveUsage is called only when a root grid exists, just before that grid is
            // disposed.
            EditorMessageFilter.RemoveUsage();
            m_rootGrid.Dispose();
            m_rootGrid = null;
          }

          // Only the first entry of m_blinkingElement is cast to Timer and disposed; the field is
          // then set to null.
          if( m_blinkingElement != null )
          {
            if( m_blinkingElement.Count > 0 )
              ( ( Timer )m_blinkingElement[ 0 ] ).Dispose();

            m_blinkingElement = null;
          }

          if( m_scrollManager != null )
          {
            m_scrollManager.Dispose();
            m_scrollManager = null;
          }
          
        }

        // The base teardown runs for both disposing and non-disposing calls. The cleanup above
        // runs only when disposing is true.
        base.Dispose( disposing );

      }
      finally
      {
        m_disposing = false;
      }
    }

    /// <summary>
    /// ParentsChanged runs before the base class raises the ParentChanged event.
    /// </summary>
    protected override void OnParentChanged( EventArgs e )
    {
      this.ParentsChanged();

      base.OnParentChanged( e );
    }

    /// <summary>
    /// The base class raises FontChanged first; the layout caches are cleared afterwards because
    /// cached row heights can change with the font.
    /// </summary>
    protected override void OnFontChanged( EventArgs e )
    {
      base.OnFontChanged( e );

      this.UpdateRectangles();
    }

    protected internal virtual void OnSorted( EventArgs e )
    {
      this.RaiseEvent( GridControl.SortedEventKey, e );
    }

    protected internal virtual void OnDataRowsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.DataRowsChangedEventKey, e );
    }

    protected internal virtual void OnGroupingUpdated( EventArgs e )
    {
      this.RaiseEvent( GridControl.GroupingUpdatedEventKey, e );
    }

    protected internal virtual void OnInitializingNewDataRow( InitializingNewDataRowEventArgs e )
    {
      this.RaiseEvent( GridControl.InitializingNewDataRowEventKey, e );
    }

    protected internal virtual void OnDataBindingChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.DataBindingChangedEventKey, e );
    }

    protected internal virtual void OnInitializingDetailGrid( InitializingDetailGridEventArgs e )
    {
      this.RaiseEvent( GridControl.InitializingDetailGridEventKey, e );
    }

    protected internal virtual void OnGroupAdded( GroupAddedEventArgs e )
    {
      this.RaiseEvent( GridControl.GroupAddedEventKey, e );
    }

    /// <summary>
    /// The window region is updated for the current grip on every resize, even when there is no
    /// root grid. The rectangle caches and scroll bar positions are refreshed only while a root
    /// grid exists.
    /// </summary>
    protected override void OnResize( EventArgs e )
    {
      this.UpdateRegion( this.GripLocation );

      if( m_rootGrid != null )
      {
        this.UpdateRectangles();
        m_scrollManager.SetScrollBarsPosition();
      }

      base.OnResize( e );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      // The theme is captured once for this paint pass. The finally block clears it even if
      // painting throws, so no theme is held between paints.
      m_cachedTheme = this.Theme;

      try
      {
        // Grid content is painted first, and the cell editors are refreshed afterwards with the
        // same Graphics object.
        m_paintManager.PaintGrid( e );

        if( m_rootGrid != null )
        {
          CellEditorManagerCore cellEditorManagerCore = m_rootGrid.CellEditorManagerCore;

          if( cellEditorManagerCore != null )
            cellEditorManagerCore.RefreshEditors( e.Graphics );
        }
      }
      finally
      {
        m_cachedTheme = null;
      }

      base.OnPaint( e );
    }

    protected internal virtual void OnAddingDataRow( AddingDataRowEventArgs e )
    {
      this.RaiseEvent( GridControl.AddingDataRowEventKey, e );
    }

    protected internal virtual void OnColumnAdded( ColumnAddedEventArgs e )
    {
      this.RaiseEvent( GridControl.ColumnAddedEventKey, e );
    }

    protected internal virtual void OnColumnRemoved( ColumnRemovedEventArgs e )
    {
      this.RaiseEvent( GridControl.ColumnRemovedEventKey, e );
    }

    protected internal virtual void OnQueryGroupKeys( QueryGroupKeysEventArgs e )
    {
      this.RaiseEvent( GridControl.QueryGroupKeysEventKey, e );
    }

    /// <summary>
    /// There are three cases. While m_readingBindingContext is non-zero, the change is only passed
    /// to the base class. If a change arrives while another is being processed, it sets
    /// m_redoBindingContextChanged so the running loop makes another pass instead of nesting.
    /// Otherwise this call runs the loop itself. Example: the first call enters the loop;
    /// ReadDataRows triggers a second call, which sets the flag and returns; the first call sees
    /// the flag and makes another pass, stopping after a pass that records no new request.
    /// </summary>
    protected override void OnBindingContextChanged( EventArgs e )
    {
      if( m_readingBindingContext != 0 )
      {
        base.OnBindingContextChanged( e );
        return;
      }

      if( m_inBindingContextChanged == true )
      {
        m_redoBindingContextChanged = true;
        base.OnBindingContextChanged( e );
        return;
      }

      m_inBindingContextChanged = true;

      try
      {
        do
        {
          m_redoBindingContextChanged = false;

          // Data rows are re-read only when ChangingBindingContext returns true.
          if( m_rootGrid.DataManager.ChangingBindingContext() == true )
            m_rootGrid.DataManager.ReadDataRows();
        }
        while( m_redoBindingContextChanged == true );
      }
      finally
      {
        m_inBindingContextChanged = false;
      }

      base.OnBindingContextChanged( e );
    }

    /// <summary>
    /// Tracks which mouse button was pressed and, for messages that carry a single or double click,
    /// stores MouseEventArgs through SetMouseClickEventArgs. Any other message leaves clicks at
    /// zero and stores nothing.
    /// </summary>
    protected override void OnNotifyMessage( Message m )
    {
      const long MK_XBUTTON1 = 0x0020;

      int clicks = 0; 
      MouseButtons mouseButton = 0;

      switch( m.Msg )
      {
        // The first nine cases form three groups of three for the left, right and middle buttons.
        // The first message in each group only records the pressed button, the second reports one
        // click and the third reports two.
        case 0x0201:
          m_lastMouseButtonDown = MouseButtons.Left;
          break;

        case 0x0202:
          clicks = 1;
          mouseButton = MouseButtons.Left;
          break;

        case 0x0203:
          clicks = 2;
          mouseButton = MouseButtons.Left;
          break;

        case 0x0204:
          m_lastMouseButtonDown = MouseButtons.Right;
          break;

        case 0x0205:
          clicks = 1;
          mouseButton = MouseButtons.Right;
          break;

        case 0x0206:
          clicks = 2;
          mouseButton = MouseButtons.Right;
          break;

        case 0x0207:
          m_lastMouseButtonDown = MouseButtons.Middle;
          break;

        case 0x0208:
          clicks = 1;
          mouseButton = MouseButtons.Middle;
          break;

        case 0x0209:
          clicks = 2;
          mouseButton = MouseButtons.Middle;
          break;

        // This message is matched but ignored, so it never produces click arguments.
        case 0x20A:
          break;

        // For the extra buttons, the MK_XBUTTON1 bit of WParam separates XButton1 from XButton2.
        // The button is recorded for the single-click message below.
        case 0x20B:
          if( ( ( long )m.WParam & MK_XBUTTON1 ) != 0 )
            m_lastMouseButtonDown = MouseButtons.XButton1;
          else
            m_lastMouseButtonDown = MouseButtons.XButton2;

          break;

        // The single-click message takes its button from m_lastMouseButtonDown rather than from
        // WParam, so it reports the button last recorded as pressed. The double-click case reads
        // WParam again instead.
        case 0x20C:
          clicks = 1;
          mouseButton = m_lastMouseButtonDown;
          break;

        case 0x20D:
          clicks = 2;

          if( ( ( long )m.WParam & MK_XBUTTON1 ) != 0 )
            mouseButton = MouseButtons.XButton1;
          else
            mouseButton = MouseButtons.XButton2;

          break;
      }

      if( clicks != 0 ) // an actual click triggers an event
      {
        // LParam packs the position: the low 16 bits give x and the bits above them give y.
        // Example: 0x00320064 gives x = 100 and y = 50.
        int xy = ( int )m.LParam;

        this.SetMouseClickEventArgs( new MouseEventArgs( mouseButton, clicks, xy & 0xFFFF, xy >> 16, 0 ) );
      }

    }

    /// <summary>
    /// Does nothing extra during disposal. Otherwise, when the removed child is the form's active
    /// control or one of that control's ancestors, focus is moved to this grid so it does not stay
    /// with a control that has left the form.
    /// </summary>
    protected override void OnControlRemoved( ControlEventArgs e )
    {
      if( this.Disposing || this.IsDisposed )
      {
        base.OnControlRemoved( e );
        return;
      }

      Form form = this.FindForm();

      if( form != null )
      {
        Control activeControl = form.ActiveControl;

        if( this.CanSelect && this.CanFocus )
        {
          // Walks up from the active control through its parents and stops at the first match or
          // at the top of the chain.
          while( activeControl != null )
          {
            if( activeControl == e.Control ) // it means that this.Focused == true
            {
              // since we lost the focused child control, we must rely on the active control of the form
              // (any valid control as this point) to redirect the focus.  We save the CausesValidation value
              // and set it to false for both the Select and Focus otherwise the form active control might lose
              // focus instead of the focus jumping to this Control.
              bool causesValidation = this.CausesValidation;
              this.CausesValidation = false;
              this.Select();
              this.Focus();
              this.CausesValidation = causesValidation;

              break;
            }

            activeControl = activeControl.Parent;
          }
        }
      }

      base.OnControlRemoved( e );
    }

    /// <summary>
    /// When an editor has focus, IdleResetFocusOnEditor is queued to run when the application next
    /// goes idle. Removing the handler before adding it keeps at most one subscription, however
    /// many times focus arrives before that idle moment.
    /// </summary>
    protected override void OnGotFocus( EventArgs e )
    {
      if( m_rootGrid != null && m_rootGrid.CellEditorManagerCore.FocusedEditor != null )
      {
        Application.Idle -= new EventHandler( this.IdleResetFocusOnEditor );
        Application.Idle += new EventHandler( this.IdleResetFocusOnEditor );
      }

      base.OnGotFocus( e );
    }
  }
}
