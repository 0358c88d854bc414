using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  /// <summary>
  /// The grid-wide settings a GridControl forwards to its root grid. A detail grid without its own
  /// value takes its root grid's; the root grid falls back on the GridControl's Default* value.
  /// Changes are announced through the GridControl's On*Changed methods.
  /// </summary>
  public partial class DetailGrid
  {

    #region AllowCellNavigation

    /// <summary>
    /// Only the reference identity of this key matters to the property store, so each property
    /// needs its own instance.
    /// </summary>
    private static readonly object AllowCellNavigationPropertyKey = new object();

    [Browsable( false )]
    public bool AllowCellNavigation
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.AllowCellNavigationPropertyKey );

        // PropertyNotSetObject means there is no local value. Any stored value, even false, wins
        // over the root grid and the GridControl.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        // Nested detail grids read the root grid, not their parent. A detail grid's own value
        // therefore affects only that grid.
        MasterGrid rootGrid = this.GetRootGrid();

        // The root grid resolves through the GridControl default. Excluding the root from this
        // branch keeps it from asking itself forever.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.AllowCellNavigation;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultAllowCellNavigation;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return true;
      }
      set
      {
        // Skip only when a local value already equals the new one. Assigning the inherited value
        // to an unset property still stores it, which detaches the grid from later root changes
        // and makes it serialize.
        if( this.IsPropertyDefined( DetailGrid.AllowCellNavigationPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.AllowCellNavigationPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.AllowCellNavigationPropertyKey, value );
        this.OnAllowCellNavigationChangedCore();
      }
    }

    public void ResetAllowCellNavigation()
    {
      // With nothing stored the resolved value cannot change, so no notification is sent.
      if( !this.IsPropertyDefined( DetailGrid.AllowCellNavigationPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.AllowCellNavigationPropertyKey );
      this.OnAllowCellNavigationChangedCore();
    }

    /// <summary>
    /// Only locally set values are persisted, so inherited ones keep following the root grid or the
    /// GridControl.
    /// </summary>
    public bool ShouldSerializeAllowCellNavigation()
    {
      return this.IsPropertyDefined( DetailGrid.AllowCellNavigationPropertyKey );
    }

    private void OnAllowCellNavigationChangedCore()
    {
      GridControl gridControl = this.GridControl;

      // A grid outside a GridControl has nothing to notify or repaint; its value is still stored.
      if( gridControl == null )
        return;

      // The GridControl's setting is the root grid's, so only the root raises the GridControl
      // event. A detail grid change raises none.
      if( this.GetRootGrid() == this )
        gridControl.OnAllowCellNavigationChanged( EventArgs.Empty );

      // The whole control is repainted for any grid, because detail grids inheriting from the root
      // show the change too.
      gridControl.Invalidate();
    }

    #endregion

    #region AutoCreateColumns

    private static readonly object AutoCreateColumnsPropertyKey = new object();

    [Browsable( false )]
    public bool AutoCreateColumns
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.AutoCreateColumnsPropertyKey );

        // A stored value is used even when it equals the inherited one.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids defer to the root; the root goes on to the GridControl.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.AutoCreateColumns;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultAutoCreateColumns;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return true;
      }
      set
      {
        // A repeated identical assignment neither notifies nor repaints.
        if( this.IsPropertyDefined( DetailGrid.AutoCreateColumnsPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.AutoCreateColumnsPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.AutoCreateColumnsPropertyKey, value );
        this.OnAutoCreateColumnsChangedCore();
      }
    }

    public void ResetAutoCreateColumns()
    {
      // Removing the local value makes the getter inherit again, so listeners are told.
      if( !this.IsPropertyDefined( DetailGrid.AutoCreateColumnsPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.AutoCreateColumnsPropertyKey );
      this.OnAutoCreateColumnsChangedCore();
    }

    public bool ShouldSerializeAutoCreateColumns()
    {
      return this.IsPropertyDefined( DetailGrid.AutoCreateColumnsPropertyKey );
    }

    private void OnAutoCreateColumnsChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only a change on the root grid is reported to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnAutoCreateColumnsChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region CellEditorDisplayConditions

    private static readonly object CellEditorDisplayConditionsPropertyKey = new object();

    [Browsable( false )]
    public CellEditorDisplayConditions CellEditorDisplayConditions
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.CellEditorDisplayConditionsPropertyKey );

        // The stored object is always the boxed enum from the setter, so the unboxing cast holds.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( CellEditorDisplayConditions )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // The root is never asked about itself here.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.CellEditorDisplayConditions;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultCellEditorDisplayConditions;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( CellEditorDisplayConditions );
      }
      set
      {
        // Setting the value the grid already inherits still stores it locally.
        if( this.IsPropertyDefined( DetailGrid.CellEditorDisplayConditionsPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.CellEditorDisplayConditionsPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.CellEditorDisplayConditionsPropertyKey, value );
        this.OnCellEditorDisplayConditionsChangedCore();
      }
    }

    public void ResetCellEditorDisplayConditions()
    {
      // Nothing is raised when no local value exists.
      if( !this.IsPropertyDefined( DetailGrid.CellEditorDisplayConditionsPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.CellEditorDisplayConditionsPropertyKey );
      this.OnCellEditorDisplayConditionsChangedCore();
    }

    /// <summary>
    /// An inherited value is not written out.
    /// </summary>
    public bool ShouldSerializeCellEditorDisplayConditions()
    {
      return this.IsPropertyDefined( DetailGrid.CellEditorDisplayConditionsPropertyKey );
    }

    private void OnCellEditorDisplayConditionsChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grids only repaint; the GridControl event belongs to the root.
      if( this.GetRootGrid() == this )
        gridControl.OnCellEditorDisplayConditionsChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ClipCurrentCellSelection

    private static readonly object ClipCurrentCellSelectionPropertyKey = new object();

    [Browsable( false )]
    public bool ClipCurrentCellSelection
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ClipCurrentCellSelectionPropertyKey );

        // A stored false still counts as set and is not inherited.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids take the root's value, whether local or inherited.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ClipCurrentCellSelection;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultClipCurrentCellSelection;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( bool );
      }
      set
      {
        // No notification when the same local value is assigned again.
        if( this.IsPropertyDefined( DetailGrid.ClipCurrentCellSelectionPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ClipCurrentCellSelectionPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ClipCurrentCellSelectionPropertyKey, value );
        this.OnClipCurrentCellSelectionChangedCore();
      }
    }

    public void ResetClipCurrentCellSelection()
    {
      // Reset on an unset property is a no-op.
      if( !this.IsPropertyDefined( DetailGrid.ClipCurrentCellSelectionPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ClipCurrentCellSelectionPropertyKey );
      this.OnClipCurrentCellSelectionChangedCore();
    }

    public bool ShouldSerializeClipCurrentCellSelection()
    {
      return this.IsPropertyDefined( DetailGrid.ClipCurrentCellSelectionPropertyKey );
    }

    private void OnClipCurrentCellSelectionChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The GridControl event is raised for the root grid only.
      if( this.GetRootGrid() == this )
        gridControl.OnClipCurrentCellSelectionChanged( EventArgs.Empty );

      // Repaint regardless of which grid changed.
      gridControl.Invalidate();
    }

    #endregion

    #region ErrorBackColor

    private static readonly object ErrorBackColorPropertyKey = new object();

    [Browsable( false )]
    public Color ErrorBackColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ErrorBackColorPropertyKey );

        // The stored Color is returned as is; inheritance applies only when unset.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // A detail grid without its own color follows the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ErrorBackColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultErrorBackColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return Color.Red;
      }
      set
      {
        // Assigning the color the grid already shows by inheritance still pins it locally.
        if( this.IsPropertyDefined( DetailGrid.ErrorBackColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ErrorBackColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ErrorBackColorPropertyKey, value );
        this.OnErrorBackColorChangedCore();
      }
    }

    public void ResetErrorBackColor()
    {
      // Only a local value can be removed, so only then is a change announced.
      if( !this.IsPropertyDefined( DetailGrid.ErrorBackColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ErrorBackColorPropertyKey );
      this.OnErrorBackColorChangedCore();
    }

    public bool ShouldSerializeErrorBackColor()
    {
      return this.IsPropertyDefined( DetailGrid.ErrorBackColorPropertyKey );
    }

    private void OnErrorBackColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnErrorBackColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ErrorBehaviors

    private static readonly object ErrorBehaviorsPropertyKey = new object();

    [Browsable( false )]
    public ErrorBehaviors ErrorBehaviors
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ErrorBehaviorsPropertyKey );

        // A stored value of the enum's default member still counts as set.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( ErrorBehaviors )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Nested grids fall back to the root, not their parent.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ErrorBehaviors;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultErrorBehaviors;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( ErrorBehaviors );
      }
      set
      {
        // Repeating the current local value is ignored.
        if( this.IsPropertyDefined( DetailGrid.ErrorBehaviorsPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ErrorBehaviorsPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ErrorBehaviorsPropertyKey, value );
        this.OnErrorBehaviorsChangedCore();
      }
    }

    public void ResetErrorBehaviors()
    {
      // Returning to inheritance is only announced when something was stored.
      if( !this.IsPropertyDefined( DetailGrid.ErrorBehaviorsPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ErrorBehaviorsPropertyKey );
      this.OnErrorBehaviorsChangedCore();
    }

    public bool ShouldSerializeErrorBehaviors()
    {
      return this.IsPropertyDefined( DetailGrid.ErrorBehaviorsPropertyKey );
    }

    private void OnErrorBehaviorsChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grid changes are not reported to the GridControl; they only repaint.
      if( this.GetRootGrid() == this )
        gridControl.OnErrorBehaviorsChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ErrorBlinkRate

    private static readonly object ErrorBlinkRatePropertyKey = new object();

    [Browsable( false )]
    public int ErrorBlinkRate
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ErrorBlinkRatePropertyKey );

        // A stored 0 is still a local value, not "unset".
        if( value != GridElementBase.PropertyNotSetObject )
          return ( int )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids use the root's rate unless set locally.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ErrorBlinkRate;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultErrorBlinkRate;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( int );
      }
      set
      {
        // Any int is stored as given; a repeat of the local value is ignored.
        if( this.IsPropertyDefined( DetailGrid.ErrorBlinkRatePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ErrorBlinkRatePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ErrorBlinkRatePropertyKey, value );
        this.OnErrorBlinkRateChangedCore();
      }
    }

    public void ResetErrorBlinkRate()
    {
      // Reset only notifies when a local value existed.
      if( !this.IsPropertyDefined( DetailGrid.ErrorBlinkRatePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ErrorBlinkRatePropertyKey );
      this.OnErrorBlinkRateChangedCore();
    }

    public bool ShouldSerializeErrorBlinkRate()
    {
      return this.IsPropertyDefined( DetailGrid.ErrorBlinkRatePropertyKey );
    }

    private void OnErrorBlinkRateChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The root grid alone raises the GridControl event.
      if( this.GetRootGrid() == this )
        gridControl.OnErrorBlinkRateChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ErrorBlinkStyle

    private static readonly object ErrorBlinkStylePropertyKey = new object();

    [Browsable( false )]
    public ErrorBlinkStyle ErrorBlinkStyle
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ErrorBlinkStylePropertyKey );

        // A local style wins over the root and the GridControl.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( ErrorBlinkStyle )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids fall back to the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ErrorBlinkStyle;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultErrorBlinkStyle;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return ErrorBlinkStyle.BlinkIfDifferentError;
      }
      set
      {
        // The same local style assigned twice notifies once.
        if( this.IsPropertyDefined( DetailGrid.ErrorBlinkStylePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ErrorBlinkStylePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ErrorBlinkStylePropertyKey, value );
        this.OnErrorBlinkStyleChangedCore();
      }
    }

    public void ResetErrorBlinkStyle()
    {
      // Nothing to remove means nothing to announce.
      if( !this.IsPropertyDefined( DetailGrid.ErrorBlinkStylePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ErrorBlinkStylePropertyKey );
      this.OnErrorBlinkStyleChangedCore();
    }

    public bool ShouldSerializeErrorBlinkStyle()
    {
      return this.IsPropertyDefined( DetailGrid.ErrorBlinkStylePropertyKey );
    }

    private void OnErrorBlinkStyleChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports this change to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnErrorBlinkStyleChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ErrorForeColor

    private static readonly object ErrorForeColorPropertyKey = new object();

    [Browsable( false )]
    public Color ErrorForeColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ErrorForeColorPropertyKey );

        // A stored color overrides inheritance until reset.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids without a local color use the root's.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ErrorForeColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultErrorForeColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return Color.White;
      }
      set
      {
        // Re-assigning the stored color does nothing.
        if( this.IsPropertyDefined( DetailGrid.ErrorForeColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ErrorForeColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ErrorForeColorPropertyKey, value );
        this.OnErrorForeColorChangedCore();
      }
    }

    public void ResetErrorForeColor()
    {
      // Reset is silent when no local color is stored.
      if( !this.IsPropertyDefined( DetailGrid.ErrorForeColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ErrorForeColorPropertyKey );
      this.OnErrorForeColorChangedCore();
    }

    public bool ShouldSerializeErrorForeColor()
    {
      return this.IsPropertyDefined( DetailGrid.ErrorForeColorPropertyKey );
    }

    private void OnErrorForeColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The GridControl event is raised for the root grid only.
      if( this.GetRootGrid() == this )
        gridControl.OnErrorForeColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ErrorIcon

    private static readonly object ErrorIconPropertyKey = new object();

    [Browsable( false )]
    public Icon ErrorIcon
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ErrorIconPropertyKey );

        // A stored null is a local value: the getter returns null here instead of inheriting.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Icon )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids without a local icon use the root's.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ErrorIcon;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultErrorIcon;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( Icon );
      }
      set
      {
        // Assigning null stores null rather than restoring inheritance; only ResetErrorIcon does
        // that.
        if( this.IsPropertyDefined( DetailGrid.ErrorIconPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ErrorIconPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ErrorIconPropertyKey, value );
        this.OnErrorIconChangedCore();
      }
    }

    public void ResetErrorIcon()
    {
      // Reset is the only way back to the inherited icon.
      if( !this.IsPropertyDefined( DetailGrid.ErrorIconPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ErrorIconPropertyKey );
      this.OnErrorIconChangedCore();
    }

    public bool ShouldSerializeErrorIcon()
    {
      return this.IsPropertyDefined( DetailGrid.ErrorIconPropertyKey );
    }

    private void OnErrorIconChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnErrorIconChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region GridLineBackColor

    private static readonly object GridLineBackColorPropertyKey = new object();

    [Browsable( false )]
    public Color GridLineBackColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.GridLineBackColorPropertyKey );

        // A local color wins over inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid's color.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.GridLineBackColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultGridLineBackColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return Color.LightGray;
      }
      set
      {
        // A repeated local value causes no repaint.
        if( this.IsPropertyDefined( DetailGrid.GridLineBackColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.GridLineBackColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.GridLineBackColorPropertyKey, value );
        this.OnGridLineBackColorChangedCore();
      }
    }

    public void ResetGridLineBackColor()
    {
      // No notification when nothing was stored.
      if( !this.IsPropertyDefined( DetailGrid.GridLineBackColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.GridLineBackColorPropertyKey );
      this.OnGridLineBackColorChangedCore();
    }

    public bool ShouldSerializeGridLineBackColor()
    {
      return this.IsPropertyDefined( DetailGrid.GridLineBackColorPropertyKey );
    }

    private void OnGridLineBackColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The root grid alone raises the GridControl event.
      if( this.GetRootGrid() == this )
        gridControl.OnGridLineBackColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region GridLineColor

    private static readonly object GridLineColorPropertyKey = new object();

    [Browsable( false )]
    public Color GridLineColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.GridLineColorPropertyKey );

        // A local color wins over inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.GridLineColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultGridLineColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return Color.Gray;
      }
      set
      {
        // Assigning the inherited color still stores it locally.
        if( this.IsPropertyDefined( DetailGrid.GridLineColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.GridLineColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.GridLineColorPropertyKey, value );
        this.OnGridLineColorChangedCore();
      }
    }

    public void ResetGridLineColor()
    {
      // Reset is silent when unset.
      if( !this.IsPropertyDefined( DetailGrid.GridLineColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.GridLineColorPropertyKey );
      this.OnGridLineColorChangedCore();
    }

    public bool ShouldSerializeGridLineColor()
    {
      return this.IsPropertyDefined( DetailGrid.GridLineColorPropertyKey );
    }

    private void OnGridLineColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grid changes only repaint.
      if( this.GetRootGrid() == this )
        gridControl.OnGridLineColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region GridLineStyle

    private static readonly object GridLineStylePropertyKey = new object();

    [Browsable( false )]
    public System.Drawing.Drawing2D.DashStyle GridLineStyle
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.GridLineStylePropertyKey );

        // A stored default dash style still counts as set.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( System.Drawing.Drawing2D.DashStyle )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids fall back to the root's style.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.GridLineStyle;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultGridLineStyle;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( System.Drawing.Drawing2D.DashStyle );
      }
      set
      {
        // Repeating the current local style is ignored.
        if( this.IsPropertyDefined( DetailGrid.GridLineStylePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.GridLineStylePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.GridLineStylePropertyKey, value );
        this.OnGridLineStyleChangedCore();
      }
    }

    public void ResetGridLineStyle()
    {
      // Reset notifies only when a local style existed.
      if( !this.IsPropertyDefined( DetailGrid.GridLineStylePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.GridLineStylePropertyKey );
      this.OnGridLineStyleChangedCore();
    }

    public bool ShouldSerializeGridLineStyle()
    {
      return this.IsPropertyDefined( DetailGrid.GridLineStylePropertyKey );
    }

    private void OnGridLineStyleChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnGridLineStyleChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region HideSelection

    private static readonly object HideSelectionPropertyKey = new object();

    [Browsable( false )]
    public bool HideSelection
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.HideSelectionPropertyKey );

        // A stored false is kept as local and not inherited.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids take the root's setting.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.HideSelection;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultHideSelection;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( bool );
      }
      set
      {
        // The same local value twice notifies once.
        if( this.IsPropertyDefined( DetailGrid.HideSelectionPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.HideSelectionPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.HideSelectionPropertyKey, value );
        this.OnHideSelectionChangedCore();
      }
    }

    public void ResetHideSelection()
    {
      // Reset is a no-op when unset.
      if( !this.IsPropertyDefined( DetailGrid.HideSelectionPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.HideSelectionPropertyKey );
      this.OnHideSelectionChangedCore();
    }

    public bool ShouldSerializeHideSelection()
    {
      return this.IsPropertyDefined( DetailGrid.HideSelectionPropertyKey );
    }

    private void OnHideSelectionChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The GridControl event is raised for the root grid only.
      if( this.GetRootGrid() == this )
        gridControl.OnHideSelectionChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region InactiveSelectionBackColor

    private static readonly object InactiveSelectionBackColorPropertyKey = new object();

    [Browsable( false )]
    public Color InactiveSelectionBackColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.InactiveSelectionBackColorPropertyKey );

        // A local color overrides the root and the GridControl.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids inherit from the root, not their parent.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.InactiveSelectionBackColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultInactiveSelectionBackColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return SystemColors.InactiveCaption;
      }
      set
      {
        // Assigning the color already inherited still pins it locally.
        if( this.IsPropertyDefined( DetailGrid.InactiveSelectionBackColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.InactiveSelectionBackColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.InactiveSelectionBackColorPropertyKey, value );
        this.OnInactiveSelectionBackColorChangedCore();
      }
    }

    public void ResetInactiveSelectionBackColor()
    {
      // Nothing stored, nothing announced.
      if( !this.IsPropertyDefined( DetailGrid.InactiveSelectionBackColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.InactiveSelectionBackColorPropertyKey );
      this.OnInactiveSelectionBackColorChangedCore();
    }

    public bool ShouldSerializeInactiveSelectionBackColor()
    {
      return this.IsPropertyDefined( DetailGrid.InactiveSelectionBackColorPropertyKey );
    }

    private void OnInactiveSelectionBackColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports this change.
      if( this.GetRootGrid() == this )
        gridControl.OnInactiveSelectionBackColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region InactiveSelectionForeColor

    private static readonly object InactiveSelectionForeColorPropertyKey = new object();

    [Browsable( false )]
    public Color InactiveSelectionForeColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.InactiveSelectionForeColorPropertyKey );

        // A local color overrides inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.InactiveSelectionForeColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultInactiveSelectionForeColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return SystemColors.InactiveCaptionText;
      }
      set
      {
        // A repeated local value is ignored.
        if( this.IsPropertyDefined( DetailGrid.InactiveSelectionForeColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.InactiveSelectionForeColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.InactiveSelectionForeColorPropertyKey, value );
        this.OnInactiveSelectionForeColorChangedCore();
      }
    }

    public void ResetInactiveSelectionForeColor()
    {
      // Reset is silent when unset.
      if( !this.IsPropertyDefined( DetailGrid.InactiveSelectionForeColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.InactiveSelectionForeColorPropertyKey );
      this.OnInactiveSelectionForeColorChangedCore();
    }

    public bool ShouldSerializeInactiveSelectionForeColor()
    {
      return this.IsPropertyDefined( DetailGrid.InactiveSelectionForeColorPropertyKey );
    }

    private void OnInactiveSelectionForeColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grid changes only repaint.
      if( this.GetRootGrid() == this )
        gridControl.OnInactiveSelectionForeColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region SelectionBackColor

    private static readonly object SelectionBackColorPropertyKey = new object();

    [Browsable( false )]
    public Color SelectionBackColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.SelectionBackColorPropertyKey );

        // A local color wins over inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids use the root's selection color unless set locally.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.SelectionBackColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultSelectionBackColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return SystemColors.Highlight;
      }
      set
      {
        // Re-assigning the stored color does nothing.
        if( this.IsPropertyDefined( DetailGrid.SelectionBackColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.SelectionBackColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.SelectionBackColorPropertyKey, value );
        this.OnSelectionBackColorChangedCore();
      }
    }

    public void ResetSelectionBackColor()
    {
      // Reset only notifies when a local color existed.
      if( !this.IsPropertyDefined( DetailGrid.SelectionBackColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.SelectionBackColorPropertyKey );
      this.OnSelectionBackColorChangedCore();
    }

    public bool ShouldSerializeSelectionBackColor()
    {
      return this.IsPropertyDefined( DetailGrid.SelectionBackColorPropertyKey );
    }

    private void OnSelectionBackColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The root grid alone raises the GridControl event.
      if( this.GetRootGrid() == this )
        gridControl.OnSelectionBackColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region SelectionForeColor

    private static readonly object SelectionForeColorPropertyKey = new object();

    [Browsable( false )]
    public Color SelectionForeColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.SelectionForeColorPropertyKey );

        // A local color wins over inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.SelectionForeColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultSelectionForeColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return Color.Black;
      }
      set
      {
        // Assigning the inherited color still stores it locally.
        if( this.IsPropertyDefined( DetailGrid.SelectionForeColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.SelectionForeColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.SelectionForeColorPropertyKey, value );
        this.OnSelectionForeColorChangedCore();
      }
    }

    public void ResetSelectionForeColor()
    {
      // Nothing stored, nothing announced.
      if( !this.IsPropertyDefined( DetailGrid.SelectionForeColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.SelectionForeColorPropertyKey );
      this.OnSelectionForeColorChangedCore();
    }

    public bool ShouldSerializeSelectionForeColor()
    {
      return this.IsPropertyDefined( DetailGrid.SelectionForeColorPropertyKey );
    }

    private void OnSelectionForeColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnSelectionForeColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region SelectionMode

    private static readonly object SelectionModePropertyKey = new object();

    [Browsable( false )]
    public SelectionMode SelectionMode
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.SelectionModePropertyKey );

        // A stored mode wins over the root and the GridControl.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( SelectionMode )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Each detail grid follows the root unless it has its own mode.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.SelectionMode;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultSelectionMode;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return SelectionMode.MultiExtended;
      }
      set
      {
        // Repeating the current local mode is ignored.
        if( this.IsPropertyDefined( DetailGrid.SelectionModePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.SelectionModePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.SelectionModePropertyKey, value );
        this.OnSelectionModeChangedCore();
      }
    }

    public void ResetSelectionMode()
    {
      // Reset notifies only when a local mode existed.
      if( !this.IsPropertyDefined( DetailGrid.SelectionModePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.SelectionModePropertyKey );
      this.OnSelectionModeChangedCore();
    }

    public bool ShouldSerializeSelectionMode()
    {
      return this.IsPropertyDefined( DetailGrid.SelectionModePropertyKey );
    }

    private void OnSelectionModeChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grid changes only repaint.
      if( this.GetRootGrid() == this )
        gridControl.OnSelectionModeChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ShowFocusRectangle

    private static readonly object ShowFocusRectanglePropertyKey = new object();

    [Browsable( false )]
    public bool ShowFocusRectangle
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ShowFocusRectanglePropertyKey );

        // A stored false still counts as set.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids take the root's setting.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ShowFocusRectangle;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultShowFocusRectangle;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return true;
      }
      set
      {
        // The same local value twice notifies once.
        if( this.IsPropertyDefined( DetailGrid.ShowFocusRectanglePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ShowFocusRectanglePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ShowFocusRectanglePropertyKey, value );
        this.OnShowFocusRectangleChangedCore();
      }
    }

    public void ResetShowFocusRectangle()
    {
      // Reset is a no-op when unset.
      if( !this.IsPropertyDefined( DetailGrid.ShowFocusRectanglePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ShowFocusRectanglePropertyKey );
      this.OnShowFocusRectangleChangedCore();
    }

    public bool ShouldSerializeShowFocusRectangle()
    {
      return this.IsPropertyDefined( DetailGrid.ShowFocusRectanglePropertyKey );
    }

    private void OnShowFocusRectangleChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The GridControl event is raised for the root grid only.
      if( this.GetRootGrid() == this )
        gridControl.OnShowFocusRectangleChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ShowTreeLines

    private static readonly object ShowTreeLinesPropertyKey = new object();

    [Browsable( false )]
    public bool ShowTreeLines
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ShowTreeLinesPropertyKey );

        // A stored false is local and blocks inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ShowTreeLines;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultShowTreeLines;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return true;
      }
      set
      {
        // A repeat of the local value causes no repaint.
        if( this.IsPropertyDefined( DetailGrid.ShowTreeLinesPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ShowTreeLinesPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ShowTreeLinesPropertyKey, value );
        this.OnShowTreeLinesChangedCore();
      }
    }

    public void ResetShowTreeLines()
    {
      // Reset is silent when unset.
      if( !this.IsPropertyDefined( DetailGrid.ShowTreeLinesPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ShowTreeLinesPropertyKey );
      this.OnShowTreeLinesChangedCore();
    }

    public bool ShouldSerializeShowTreeLines()
    {
      return this.IsPropertyDefined( DetailGrid.ShowTreeLinesPropertyKey );
    }

    private void OnShowTreeLinesChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnShowTreeLinesChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ShowUnlinkedColumns

    private static readonly object ShowUnlinkedColumnsPropertyKey = new object();

    [Browsable( false )]
    public bool ShowUnlinkedColumns
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ShowUnlinkedColumnsPropertyKey );

        // A stored false still counts as set.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids take the root's setting.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ShowUnlinkedColumns;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultShowUnlinkedColumns;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( bool );
      }
      set
      {
        // Assigning the inherited value still stores it locally.
        if( this.IsPropertyDefined( DetailGrid.ShowUnlinkedColumnsPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ShowUnlinkedColumnsPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ShowUnlinkedColumnsPropertyKey, value );
        this.OnShowUnlinkedColumnsChangedCore();
      }
    }

    public void ResetShowUnlinkedColumns()
    {
      // Nothing stored, nothing announced.
      if( !this.IsPropertyDefined( DetailGrid.ShowUnlinkedColumnsPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ShowUnlinkedColumnsPropertyKey );
      this.OnShowUnlinkedColumnsChangedCore();
    }

    public bool ShouldSerializeShowUnlinkedColumns()
    {
      return this.IsPropertyDefined( DetailGrid.ShowUnlinkedColumnsPropertyKey );
    }

    private void OnShowUnlinkedColumnsChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grid changes only repaint.
      if( this.GetRootGrid() == this )
        gridControl.OnShowUnlinkedColumnsChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region SingleClickEdit

    private static readonly object SingleClickEditPropertyKey = new object();

    [Browsable( false )]
    public bool SingleClickEdit
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.SingleClickEditPropertyKey );

        // A stored false is local and blocks inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.SingleClickEdit;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultSingleClickEdit;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( bool );
      }
      set
      {
        // Repeating the current local value is ignored.
        if( this.IsPropertyDefined( DetailGrid.SingleClickEditPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.SingleClickEditPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.SingleClickEditPropertyKey, value );
        this.OnSingleClickEditChangedCore();
      }
    }

    public void ResetSingleClickEdit()
    {
      // Reset is silent when unset.
      if( !this.IsPropertyDefined( DetailGrid.SingleClickEditPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.SingleClickEditPropertyKey );
      this.OnSingleClickEditChangedCore();
    }

    public bool ShouldSerializeSingleClickEdit()
    {
      return this.IsPropertyDefined( DetailGrid.SingleClickEditPropertyKey );
    }

    private void OnSingleClickEditChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The root grid alone raises the GridControl event.
      if( this.GetRootGrid() == this )
        gridControl.OnSingleClickEditChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region SynchronizeDetailGrids

    private static readonly object SynchronizeDetailGridsPropertyKey = new object();

    [Browsable( false )]
    public bool SynchronizeDetailGrids
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.SynchronizeDetailGridsPropertyKey );

        // A stored false still counts as set.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids take the root's setting, not their parent's.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.SynchronizeDetailGrids;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultSynchronizeDetailGrids;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return true;
      }
      set
      {
        // The same local value twice notifies once.
        if( this.IsPropertyDefined( DetailGrid.SynchronizeDetailGridsPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.SynchronizeDetailGridsPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.SynchronizeDetailGridsPropertyKey, value );
        this.OnSynchronizeDetailGridsChangedCore();
      }
    }

    public void ResetSynchronizeDetailGrids()
    {
      // Reset notifies only when a local value existed.
      if( !this.IsPropertyDefined( DetailGrid.SynchronizeDetailGridsPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.SynchronizeDetailGridsPropertyKey );
      this.OnSynchronizeDetailGridsChangedCore();
    }

    public bool ShouldSerializeSynchronizeDetailGrids()
    {
      return this.IsPropertyDefined( DetailGrid.SynchronizeDetailGridsPropertyKey );
    }

    private void OnSynchronizeDetailGridsChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnSynchronizeDetailGridsChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region Title

    private static readonly object TitlePropertyKey = new object();

    [Browsable( false )]
    public string Title
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.TitlePropertyKey );

        // A stored null or empty title is local: it is returned as is, not inherited.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( string )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids without a local title show the root's.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.Title;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultTitle;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return string.Empty;
      }
      set
      {
        // Assigning null stores null rather than restoring inheritance; only ResetTitle does that.
        // A second null is skipped as equal.
        if( this.IsPropertyDefined( DetailGrid.TitlePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.TitlePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.TitlePropertyKey, value );
        this.OnTitleChangedCore();
      }
    }

    public void ResetTitle()
    {
      // Reset is the only way back to the inherited title.
      if( !this.IsPropertyDefined( DetailGrid.TitlePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.TitlePropertyKey );
      this.OnTitleChangedCore();
    }

    public bool ShouldSerializeTitle()
    {
      return this.IsPropertyDefined( DetailGrid.TitlePropertyKey );
    }

    private void OnTitleChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports this change.
      if( this.GetRootGrid() == this )
        gridControl.OnTitleChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region TreeLineColor

    private static readonly object TreeLineColorPropertyKey = new object();

    [Browsable( false )]
    public Color TreeLineColor
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.TreeLineColorPropertyKey );

        // A local color overrides inheritance.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( Color )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids follow the root grid.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.TreeLineColor;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultTreeLineColor;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return Color.Gray;
      }
      set
      {
        // Re-assigning the stored color does nothing.
        if( this.IsPropertyDefined( DetailGrid.TreeLineColorPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.TreeLineColorPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.TreeLineColorPropertyKey, value );
        this.OnTreeLineColorChangedCore();
      }
    }

    public void ResetTreeLineColor()
    {
      // Reset is silent when unset.
      if( !this.IsPropertyDefined( DetailGrid.TreeLineColorPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.TreeLineColorPropertyKey );
      this.OnTreeLineColorChangedCore();
    }

    public bool ShouldSerializeTreeLineColor()
    {
      return this.IsPropertyDefined( DetailGrid.TreeLineColorPropertyKey );
    }

    private void OnTreeLineColorChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Detail grid changes only repaint.
      if( this.GetRootGrid() == this )
        gridControl.OnTreeLineColorChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region UIVirtualizationMode

    private static readonly object UIVirtualizationModePropertyKey = new object();

    [Browsable( false )]
    public UIVirtualizationMode UIVirtualizationMode
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.UIVirtualizationModePropertyKey );

        // A stored default mode still counts as set.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( UIVirtualizationMode )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids use the root's mode unless set locally.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.UIVirtualizationMode;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultUIVirtualizationMode;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return default( UIVirtualizationMode );
      }
      set
      {
        // Repeating the current local mode is ignored.
        if( this.IsPropertyDefined( DetailGrid.UIVirtualizationModePropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.UIVirtualizationModePropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.UIVirtualizationModePropertyKey, value );
        this.OnUIVirtualizationModeChangedCore();
      }
    }

    public void ResetUIVirtualizationMode()
    {
      // Nothing stored, nothing announced.
      if( !this.IsPropertyDefined( DetailGrid.UIVirtualizationModePropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.UIVirtualizationModePropertyKey );
      this.OnUIVirtualizationModeChangedCore();
    }

    public bool ShouldSerializeUIVirtualizationMode()
    {
      return this.IsPropertyDefined( DetailGrid.UIVirtualizationModePropertyKey );
    }

    private void OnUIVirtualizationModeChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // The GridControl event is raised for the root grid only.
      if( this.GetRootGrid() == this )
        gridControl.OnUIVirtualizationModeChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion

    #region ValueMember

    private static readonly object ValueMemberPropertyKey = new object();

    [Browsable( false )]
    public string ValueMember
    {
      get
      {
        object value = this.GetPropertyValue( DetailGrid.ValueMemberPropertyKey );

        // A stored null or empty member is local and is returned instead of inheriting.
        if( value != GridElementBase.PropertyNotSetObject )
          return ( string )value;

        MasterGrid rootGrid = this.GetRootGrid();

        // Detail grids without a local member use the root's.
        if( ( rootGrid != null ) && ( rootGrid != this ) )
          return rootGrid.ValueMember;

        GridControl gridControl = this.GridControl;

        if( gridControl != null )
          return gridControl.DefaultValueMember;

        // A grid not yet in a GridControl (a template) takes the GridControl's usual default.
        return string.Empty;
      }
      set
      {
        // Assigning null stores null; only ResetValueMember restores inheritance.
        if( this.IsPropertyDefined( DetailGrid.ValueMemberPropertyKey ) && object.Equals( this.GetPropertyValue( DetailGrid.ValueMemberPropertyKey ), value ) )
          return;

        this.SetPropertyValue( DetailGrid.ValueMemberPropertyKey, value );
        this.OnValueMemberChangedCore();
      }
    }

    public void ResetValueMember()
    {
      // Reset notifies only when a local value existed.
      if( !this.IsPropertyDefined( DetailGrid.ValueMemberPropertyKey ) )
        return;

      this.RemovePropertyValue( DetailGrid.ValueMemberPropertyKey );
      this.OnValueMemberChangedCore();
    }

    public bool ShouldSerializeValueMember()
    {
      return this.IsPropertyDefined( DetailGrid.ValueMemberPropertyKey );
    }

    private void OnValueMemberChangedCore()
    {
      GridControl gridControl = this.GridControl;

      if( gridControl == null )
        return;

      // Only the root grid reports to the GridControl.
      if( this.GetRootGrid() == this )
        gridControl.OnValueMemberChanged( EventArgs.Empty );

      gridControl.Invalidate();
    }

    #endregion
  }
}
