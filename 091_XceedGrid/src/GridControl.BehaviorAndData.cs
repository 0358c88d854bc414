/*
 * Exposes the grid's behavior and data settings as public properties of the control, and most of
 * them forward to the root grid held in m_rootGrid, which keeps the stored value, its reset logic
 * and its serialization test. The designer-facing properties pair with a virtual Default property,
 * a public Reset method and a private ShouldSerialize method. Each change event keeps its handlers
 * in the control's Events list under a static key on GridControl, and the matching On method fires
 * it through RaiseEvent. ScrollBars is different: it stores its value in the control's own
 * property bag, recomputes layout through UpdateRectangles and raises its own change event.
 * FirstVisibleColumn and FirstVisibleRow go through m_paintManager instead, and check ownership
 * and paintability before they move the scroll position.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Resources;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Runtime.Serialization;
using System.Windows.Forms;

using Xceed.Editors;
using Xceed.UI;
using Xceed.Validation;

namespace Xceed.Grid
{
  public partial class GridControl : Xceed.UI.ThemedControl, ISupportInitialize, ICellEditor, ICloneable
  {
    #region Control's style properties

    /// <summary>
    /// Raised when the value of the UIVirtualizationMode property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the UIVirtualizationMode property is changed." )]
    public event EventHandler UIVirtualizationModeChanged
    {
      // Handlers live in the Component's EventHandlerList under
      // UIVirtualizationModeChangedEventKey, so several subscribers combine into one delegate for
      // that key and no event field is needed. Removing a handler that was never added leaves the
      // list unchanged.
      add
      {
        this.Events.AddHandler( GridControl.UIVirtualizationModeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.UIVirtualizationModeChangedEventKey, value );
      }
    }

    /// <summary>
    /// Fires UIVirtualizationModeChanged by passing its key and the arguments to RaiseEvent. An
    /// override that does not call this base method keeps subscribers from being notified.
    /// </summary>
    protected internal virtual void OnUIVirtualizationModeChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.UIVirtualizationModeChangedEventKey, e );
    }

    /// <summary>
    /// Both accessors pass straight through to m_rootGrid, which holds the value. This control
    /// keeps no copy, so a read after a write returns whatever the root grid retained.
    /// </summary>
    [Description( "Indicates whether the selection state of a row will be applied to the current cell." )]
    [Category( "Behavior" )]
    public bool ClipCurrentCellSelection
    {
      get
      {
        return m_rootGrid.ClipCurrentCellSelection;
      }
      set
      {
        m_rootGrid.ClipCurrentCellSelection = value;
      }
    }

    /// <summary>
    /// The default depends on the theme. With no theme it is true; otherwise it is the negation of
    /// the theme's GetIsThemeVisualRenderOnVista result, so a theme that answers true there gives a
    /// default of false.
    /// </summary>
    protected internal virtual bool DefaultClipCurrentCellSelection
    {
      get
      {
        Xceed.UI.Theme theme = this.Theme;

        // A null theme is tested first because the call on the next line would need a theme
        // instance.
        if( theme == null )
          return true;
        
        return !this.Theme.GetIsThemeVisualRenderOnVista();
      }
    }

    /// <summary>
    /// The Reset and ShouldSerialize pair follows the designer naming pattern, which the property
    /// descriptor finds by reflection even though ShouldSerialize is private. Both methods hand the
    /// decision to the root grid rather than comparing against DefaultClipCurrentCellSelection
    /// here.
    /// </summary>
    public void ResetClipCurrentCellSelection()
    {
      m_rootGrid.ResetClipCurrentCellSelection();
    }

    private bool ShouldSerializeClipCurrentCellSelection()
    {
      return m_rootGrid.ShouldSerializeClipCurrentCellSelection();
    }

    /// <summary>
    /// Raised when the value of the ClipCurrentCellSelection property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ClipCurrentCellSelection property is changed." )]
    public event EventHandler ClipCurrentCellSelectionChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.ClipCurrentCellSelectionChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ClipCurrentCellSelectionChangedEventKey, value );
      }
    }

    /// <summary>
    /// Same pattern as the other On methods: the static key selects the handler list, and
    /// RaiseEvent invokes it with the given arguments.
    /// </summary>
    protected internal virtual void OnClipCurrentCellSelectionChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.ClipCurrentCellSelectionChangedEventKey, e );
    }

    /// <summary>
    /// Forwarded to m_rootGrid like the other behavior flags. The control stores nothing for it, so
    /// the designer reset and serialization pair below also defer to the root grid.
    /// </summary>
    [Description( "Indicates whether the selected item in the grid remains highlighted when the grid loses focus." )]
    [Category( "Behavior" )]
    public bool HideSelection
    {
      get
      {
        return m_rootGrid.HideSelection;
      }
      set
      {
        m_rootGrid.HideSelection = value;
      }
    }

    /// <summary>
    /// A fixed default of false that does not depend on the theme. Being virtual, a derived control
    /// can report a different default.
    /// </summary>
    protected internal virtual bool DefaultHideSelection
    {
      get
      {
        return false;
      }
    }

    public void ResetHideSelection()
    {
      m_rootGrid.ResetHideSelection();
    }

    private bool ShouldSerializeHideSelection()
    {
      return m_rootGrid.ShouldSerializeHideSelection();
    }

    /// <summary>
    /// Raised when the value of the HideSelection property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the HideSelection property is changed." )]
    public event EventHandler HideSelectionChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.HideSelectionChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.HideSelectionChangedEventKey, value );
      }
    }

    protected internal virtual void OnHideSelectionChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.HideSelectionChangedEventKey, e );
    }

    /// <summary>
    /// Forwarded to the root grid. The Description attribute only feeds the property window's help
    /// text and has no effect at run time.
    /// </summary>
    [Description( "Indicates if it is possible to navigate to each cell in the grid." )]
    [Category( "Behavior" )]
    public bool AllowCellNavigation
    {
      get
      {
        return m_rootGrid.AllowCellNavigation;
      }
      set
      {
        m_rootGrid.AllowCellNavigation = value;
      }
    }

    /// <summary>
    /// The default is true, so cell navigation is on unless it is turned off explicitly.
    /// </summary>
    protected internal virtual bool DefaultAllowCellNavigation
    {
      get
      {
        return true;
      }
    }

    public void ResetAllowCellNavigation()
    {
      m_rootGrid.ResetAllowCellNavigation();
    }

    private bool ShouldSerializeAllowCellNavigation()
    {
      return m_rootGrid.ShouldSerializeAllowCellNavigation();
    }

    /// <summary>
    /// Raised when the value of the AllowCellNavigation property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the AllowCellNavigation property is changed." )]
    public event EventHandler AllowCellNavigationChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.AllowCellNavigationChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.AllowCellNavigationChangedEventKey, value );
      }
    }

    protected internal virtual void OnAllowCellNavigationChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.AllowCellNavigationChangedEventKey, e );
    }

    /// <summary>
    /// Browsable(false) keeps this out of the property window, and Hidden keeps the designer from
    /// writing it into generated code, so it is changed only from code at run time.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool AutoCreateColumns
    {
      get
      {
        return m_rootGrid.AutoCreateColumns;
      }
      set
      {
        m_rootGrid.AutoCreateColumns = value;
      }
    }

    /// <summary>
    /// The default is true. Like the other Default members it is virtual, so a subclass can report
    /// another value.
    /// </summary>
    protected internal virtual bool DefaultAutoCreateColumns
    {
      get
      {
        return true;
      }
    }

    public void ResetAutoCreateColumns()
    {
      m_rootGrid.ResetAutoCreateColumns();
    }

    private bool ShouldSerializeAutoCreateColumns()
    {
      return m_rootGrid.ShouldSerializeAutoCreateColumns();
    }

    /// <summary>
    /// Raised when the value of the AutoCreateColumns property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the AutoCreateColumns property is changed." )]
    public event EventHandler AutoCreateColumnsChanged
    {
      // The unqualified AutoCreateColumnsChangedEventKey resolves to the same static field that
      // the remove accessor names through GridControl, so add and remove target the same handler
      // entry.
      add
      {
        this.Events.AddHandler( AutoCreateColumnsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.AutoCreateColumnsChangedEventKey, value );
      }
    }

    protected internal virtual void OnAutoCreateColumnsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.AutoCreateColumnsChangedEventKey, e );
    }


	/// <summary>
	/// The title value is kept by the root grid. This property only forwards reads and writes, and
	/// its reset and serialization test also defer to m_rootGrid.
	/// </summary>
	[Description("The title of the grid in the GroupByRow.")]
    [Category("Appearance")]
    [ApplyToDesigner( true )]
	public string Title
	{
		get
		{
		  return m_rootGrid.Title;
		}
		set
		{
      m_rootGrid.Title = value;
		}
	}

    /// <summary>
    /// The default title follows the root grid's DataMember, with null mapped to an empty string so
    /// the default is never null. For example, a DataMember of "Orders" gives a default title of
    /// "Orders", and a null DataMember gives an empty title.
    /// </summary>
    protected internal virtual string DefaultTitle
    {
      get
      {
        string dataMember = m_rootGrid.DataMember;
        return dataMember == null ? string.Empty : dataMember;
      }
    }

    public void ResetTitle()
    {
      m_rootGrid.ResetTitle();
    }

    private bool ShouldSerializeTitle()
    {
      return m_rootGrid.ShouldSerializeTitle();
    }

    /// <summary>
    /// Raised when the value of the Title property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Title property is changed." )]
    public event EventHandler TitleChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.TitleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.TitleChangedEventKey, value );
      }
    }

    protected internal virtual void OnTitleChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.TitleChangedEventKey, e );
    }

    /// <summary>
    /// Unlike its neighbors, ScrollBars is stored in the control's own Properties bag under
    /// ScrollBarsPropertyKey, not in the root grid.
    /// </summary>
    [Description( "Indicates which scrollbars will be diplayed." )]
    [Category("Appearance")]
    [ApplyToDesigner( true )]
    public GridScrollBars ScrollBars
    {
      get
      {
        // A null result means no value is stored under the key, and the getter then falls back on
        // DefaultScrollBars. A stored value is unboxed to GridScrollBars.
        object propertyValue = this.GetPropertyValue( GridControl.ScrollBarsPropertyKey );

        if( propertyValue != null )
          return ( GridScrollBars )propertyValue;

        return this.DefaultScrollBars;
      }
      set
      {
        // The new value is compared with the stored boxed value, not with the effective one. On a
        // grid with nothing stored, assigning Both, the default, still differs from null, so Both
        // is stored explicitly, layout is recomputed and ScrollBarsChanged fires. Assigning the
        // value already stored returns at once with no event.
        if( value.Equals( this.GetPropertyValue( GridControl.ScrollBarsPropertyKey ) ) )
          return;

        // The value is written under the same key the getter reads, so the next get returns it
        // instead of the default.
        this.Properties[ GridControl.ScrollBarsPropertyKey ] = value;

        // UpdateRectangles runs before the event is raised, so ScrollBarsChanged handlers run
        // after layout has been recomputed for the new setting.
        this.UpdateRectangles();
        this.OnScrollBarsChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Both scrollbars are the default whenever no value is stored in the property bag.
    /// </summary>
    protected internal virtual GridScrollBars DefaultScrollBars
    {
      get
      {
        return GridScrollBars.Both;
      }
    }

    /// <summary>
    /// Reset acts only when a value is stored: it removes that value, recomputes layout and raises
    /// ScrollBarsChanged. When nothing is stored it does nothing and raises no event.
    /// </summary>
    public void ResetScrollBars()
    {
      if( this.IsPropertyDefined( GridControl.ScrollBarsPropertyKey ) )
      {
        this.RemovePropertyValue( GridControl.ScrollBarsPropertyKey );

        this.UpdateRectangles();
        this.OnScrollBarsChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The value is serialized exactly when one is stored, even if the stored value equals
    /// DefaultScrollBars, because the test is presence and not difference from the default.
    /// </summary>
    private bool ShouldSerializeScrollBars()
    {
      return this.IsPropertyDefined( GridControl.ScrollBarsPropertyKey );
    }

    /// <summary>
    /// Raised when the value of the ScrollBars property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ScrollBars property is changed." )]
    public event EventHandler ScrollBarsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.ScrollBarsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ScrollBarsChangedEventKey, value );
      }
    }

    /// <summary>
    /// Unlike the other On methods in this file, this one is protected rather than protected
    /// internal, so outside this class only derived classes can call it.
    /// </summary>
    protected virtual void OnScrollBarsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.ScrollBarsChangedEventKey, e );
    }

    /// <summary>
    /// DataSource and DataMember use DefaultValue attributes instead of Reset and ShouldSerialize
    /// methods, so the designer decides serialization by comparing the current value with null or
    /// an empty string.
    /// </summary>
    [DefaultValue(null)]
    [Description("The data source used to populate the grid.")]
    [Category("Data")]
    public object DataSource
    {
      get
      {
        // The getter tolerates a null m_rootGrid and then reports no data source instead of
        // throwing.
        if (m_rootGrid == null)
          return null;
        return m_rootGrid.DataSource;
      }
      set
      {
        m_rootGrid.DataSource = value;
      }
    }

    /// <summary>
    /// Raised when the value of the DataSource property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DataSource property is changed." )]
    public event EventHandler DataSourceChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.DataSourceChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.DataSourceChangedEventKey, value );
      }
    }

    protected internal virtual void OnDataSourceChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.DataSourceChangedEventKey, e );
    }    

    /// <summary>
    /// The editor is named by an assembly-qualified type string, so the design-time assembly is
    /// resolved by name only when the property is edited in a designer.
    /// </summary>
    [Editor( "System.Windows.Forms.Design.DataMemberListEditor, System.Design, Version=1.0.5000.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof( UITypeEditor ) )]
    [DefaultValue("")]
    [Description("The specific table in the data source.")]
    [Category("Data")]
    public string DataMember
    {
      get
      {
        return m_rootGrid.DataMember;
      }
      set
      {
        m_rootGrid.DataMember = value;
      }
    }

    /// <summary>
    /// Raised when the value of the DataMember property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the DataMember property is changed." )]
    public event EventHandler DataMemberChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.DataMemberChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.DataMemberChangedEventKey, value );
      }
    }

    protected internal virtual void OnDataMemberChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.DataMemberChangedEventKey, e );
    }

    /// <summary>
    /// Forwarded to m_rootGrid. Reset and ShouldSerialize below also defer to the root grid, and
    /// DefaultSingleClickEdit reports false.
    /// </summary>
    [Description( "Indicates if the cell editor should be activated when the cell receives focus." )]
    [ApplyToDesigner( true )]
    [Category( "Behavior" )]
    public bool SingleClickEdit
    {
      get
      {
        return m_rootGrid.SingleClickEdit;
      }
      set
      {
        m_rootGrid.SingleClickEdit = value;
      }
    }

    protected internal virtual bool DefaultSingleClickEdit
    {
      get
      {
        return false;
      }
    }

    public void ResetSingleClickEdit()
    {
      m_rootGrid.ResetSingleClickEdit();
    }

    private bool ShouldSerializeSingleClickEdit()
    {
      return m_rootGrid.ShouldSerializeSingleClickEdit();
    }

    /// <summary>
    /// Raised when the value of the SingleClickEdit property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SingleClickEdit property is changed." )]
    public event EventHandler SingleClickEditChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.SingleClickEditChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.SingleClickEditChangedEventKey, value );
      }
    }

    protected internal virtual void OnSingleClickEditChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.SingleClickEditChangedEventKey, e );
    }

    /// <summary>
    /// Runtime-only: hidden from the property window and from designer code generation. Get and set
    /// both go to the root grid, which owns the current row.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Row CurrentRow
    {
      get
      {
        return m_rootGrid.CurrentRow;
      }
      set
      {
        m_rootGrid.CurrentRow = value;
      }
    }

    /// <summary>
    /// Raised when the value of the CurrentRow property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the CurrentRow property is changed." )]
    public event EventHandler CurrentRowChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.CurrentRowChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.CurrentRowChangedEventKey, value );
      }
    }

    protected internal virtual void OnCurrentRowChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.CurrentRowChangedEventKey, e );
    }

    /// <summary>
    /// Runtime-only like CurrentRow. The current cell is read from and assigned to the root grid,
    /// and this control keeps no copy.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public Cell CurrentCell
    {
      get
      {
        return m_rootGrid.CurrentCell;
      }
      set
      {
        m_rootGrid.CurrentCell = value;
      }
    }

    /// <summary>
    /// Raised when the value of the CurrentCell property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the CurrentCell property is changed." )]
    public event EventHandler CurrentCellChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.CurrentCellChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.CurrentCellChangedEventKey, value );
      }
    }

    protected internal virtual void OnCurrentCellChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.CurrentCellChangedEventKey, e );
    }

    /// <summary>
    /// Runtime-only. It forwards to the root grid's CurrentColumn, and changes are reported through
    /// CurrentColumnChanged below.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Column CurrentColumn
    {
      get
      {
        return m_rootGrid.CurrentColumn;
      }
      set
      {
        m_rootGrid.CurrentColumn = value;
      }
    }

    /// <summary>
    /// Raised when the value of the CurrentColumn property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the CurrentColumn property is changed." )]
    public event EventHandler CurrentColumnChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.CurrentColumnChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.CurrentColumnChangedEventKey, value );
      }
    }

    protected internal virtual void OnCurrentColumnChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.CurrentColumnChangedEventKey, e );
    }

    /// <summary>
    /// Read-only. It exposes which DetailGrid the root grid reports as current, and it has no
    /// setter or change event here.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public DetailGrid CurrentGrid
    {
      get
      {
        return m_rootGrid.CurrentGrid;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public Column FirstVisibleColumn
    {
      get
      {
        // With no paint manager there is nothing to report, so the getter returns null instead of
        // throwing.
        if( m_paintManager == null )
          return null;

        return m_paintManager.RootGridFirstVisibleRow;
      }
      set
      {
        // The checks run in order. Null is rejected with ArgumentNullException, then any column
        // whose ParentGrid is not the root grid, which refuses columns owned by any other grid,
        // and then a column whose GetPaintable result is false.
        if( value == null )
          throw new ArgumentNullException( "FirstVisibleColumn" );

        if( value.ParentGrid != m_rootGrid )
          throw new ArgumentException( "The specified column cannot be used because it does not belong to the grid.", "FirstVisibleColumn" );

        if( value.GetPaintable() == false )
          throw new ArgumentException( "The specified column cannot be used because it is not visible.", "FirstVisibleColumn" );

        // The paint manager is told the column's PaintIndex rather than the Column object, so the
        // scroll position is set by the column's place in paint order.
        m_paintManager.SetFirstVisibleColumn( value.PaintIndex );
      }
    }

    /// <summary>
    /// Raised when the value of the FirstVisibleColumn property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the FirstVisibleColumn property is changed." )]
    public event EventHandler FirstVisibleColumnChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.FirstVisibleColumnChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.FirstVisibleColumnChangedEventKey, value );
      }
    }

    protected internal virtual void OnFirstVisibleColumnChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.FirstVisibleColumnChangedEventKey, e );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Row FirstVisibleRow
    {
      // Runtime-only. The row is read from and moved through the paint manager, not the root grid.
      get
      {
        // Returns null when no paint manager exists, matching FirstVisibleColumn.
        if( m_paintManager == null )
          return null;

        return m_paintManager.FirstVisibleBodyRow;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "FirstVisibleRow" );

        // The containing list is read once and used in all three ownership tests below. A row held
        // in no list fails at once.
        Xceed.Grid.Collections.IStructuredList containingList = value.ContainingList;

        // A row is accepted only if its GridControl is this control and its containing list lies
        // in the grid body or in the fixed header or footer. For example, a row of this grid whose
        // list is in neither place is rejected with ArgumentException.
        if( ( value.GridControl != this ) 
          || ( containingList == null )
          || ( ( containingList.IsInGridBody() == false )
              && ( containingList.IsInFixedHeaderFooter() == false ) ) )
        {
          throw new ArgumentException( "The specified row cannot be used because it does not belong to the grid.", "FirstVisibleRow" );
        }

        // Visibility is checked only after ownership, so a foreign row is reported as not
        // belonging to the grid even when it is also hidden.
        if( value.GetPaintable() == false )
          throw new ArgumentException( "The specified row cannot be used because it is not visible.", "FirstVisibleRow" );

        // Both the Row and its paint index, taken from GetRowPaintIndex, are passed, so the paint
        // manager receives the object and its position together.
        m_paintManager.SetFirstVisibleBodyRow( value, m_paintManager.GetRowPaintIndex( value, true ) );
      }
    }

    /// <summary>
    /// Raised when the value of the FirstVisibleRow property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the FirstVisibleRow property is changed." )]
    public event EventHandler FirstVisibleRowChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.FirstVisibleRowChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.FirstVisibleRowChangedEventKey, value );
      }
    }

    protected internal virtual void OnFirstVisibleRowChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.FirstVisibleRowChangedEventKey, e );
    }

    /// <summary>
    /// Content visibility makes the designer write the entries of the existing list rather than
    /// assign a new list. There is no setter, so the list instance stays owned by the root grid.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Xceed.Grid.Collections.SortedColumnList SortedColumns
    {
      get
      {
        return m_rootGrid.SortedColumns;
      }
    }

    /// <summary>
    /// Raised when the value of the SortedColumns property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SortedColumns property is changed." )]
    public event EventHandler SortedColumnsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.SortedColumnsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.SortedColumnsChangedEventKey, value );
      }
    }

    protected internal virtual void OnSortedColumnsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.SortedColumnsChangedEventKey, e );
    }

    /// <summary>
    /// Read-only and hidden from the designer. It exposes the root grid's selected-row list, and
    /// changes are announced through SelectedRowsChanged.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Grid.Collections.SelectedRowList SelectedRows
    {
      get
      {
        return m_rootGrid.SelectedRows;
      }
    }    

    /// <summary>
    /// Raised when the value of the SelectedRows property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectedRows property is changed." )]
    public event EventHandler SelectedRowsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.SelectedRowsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.SelectedRowsChangedEventKey, value );
      }
    }

    protected internal virtual void OnSelectedRowsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.SelectedRowsChangedEventKey, e );
    }

    /// <summary>
    /// The four header and footer row lists share this shape: read-only, hidden from the property
    /// window, and serialized by content, so designer code adds rows to the root grid's own lists.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Browsable( false )]
    public Xceed.Grid.Collections.RowList FixedHeaderRows
    {
      get
      {
        return m_rootGrid.FixedHeaderRows;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Browsable( false )]
    public Xceed.Grid.Collections.RowList FixedFooterRows
    {
      get
      {
        return m_rootGrid.FixedFooterRows;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Browsable( false )]
    public Xceed.Grid.Collections.RowList HeaderRows
    {
      get
      {
        return m_rootGrid.HeaderRows;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Browsable( false )]
    public Xceed.Grid.Collections.RowList FooterRows
    {
      get
      {
        return m_rootGrid.FooterRows;
      }
    }

    /// <summary>
    /// MergableProperty(false) keeps SideMargin out of the property window when several controls
    /// are selected together. The converter is named by string so it loads from the design assembly
    /// only at design time.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Category("Appearance")]
    [Description("The side margin of the grid.")]
    [MergableProperty(false)]
    [TypeConverter("Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6")]
    public GroupMargin SideMargin
    {
      get
      {
        return m_rootGrid.SideMargin;
      }
    }

    /// <summary>
    /// Exposes the Pen the root grid reports for grid lines. It is hidden from the designer, so it
    /// is not written into generated code.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Pen GridLinePen
    {
      get
      {
        return m_rootGrid.GridLinePen;
      }
    }

    /// <summary>
    /// Read-only run-time view of the root grid's data rows, hidden from both the property window
    /// and designer serialization.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Grid.Collections.DataRowList DataRows
    {
      get
      {
        return m_rootGrid.DataRows;
      }
    }

    /// <summary>
    /// Read-only run-time view of the root grid's groups. The list type is a read-only group list,
    /// so groups are not added through this property.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public Xceed.Grid.Collections.ReadOnlyGroupList Groups
    {
      get
      {
        return m_rootGrid.Groups;
      }
    }

    /// <summary>
    /// Serialized by content, so designer code fills the root grid's existing column list instead
    /// of replacing it.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Xceed.Grid.Collections.ColumnList Columns
    {
      get
      {
        return m_rootGrid.Columns;
      }
    }

    /// <summary>
    /// Unlike the template lists, this template can be set, and its Visible serialization makes the
    /// designer write an assignment of the template object itself.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public DataRow DataRowTemplate
    {
      get
      {
        return m_rootGrid.DataRowTemplate;
      }
      set
      {
        m_rootGrid.DataRowTemplate = value;
      }
    }

    /// <summary>
    /// Detail grid templates are serialized by content into the root grid's list. There is no
    /// setter, so the list instance is never swapped out.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Xceed.Grid.Collections.DetailGridList DetailGridTemplates
    {
      get
      {
        return m_rootGrid.DetailGridTemplates;
      }
    }

    /// <summary>
    /// Forwarded to m_rootGrid like the other behavior flags. The matching Default, Reset and
    /// ShouldSerialize members follow below.
    /// </summary>
    [Description( "Indicates if the detail grids should be synchronized." )]
    [ApplyToDesigner( false )]
    [Category( "Behavior" )]
    public bool SynchronizeDetailGrids
    {
      get
      {
        return m_rootGrid.SynchronizeDetailGrids;
      }
      set
      {
        m_rootGrid.SynchronizeDetailGrids = value;
      }
    }

    /// <summary>
    /// The default is true, so detail grids are synchronized unless a caller turns it off.
    /// </summary>
    protected internal virtual bool DefaultSynchronizeDetailGrids
    {
      get
      {
        return true;
      }
    }

    public void ResetSynchronizeDetailGrids()
    {
      m_rootGrid.ResetSynchronizeDetailGrids();
    }

    private bool ShouldSerializeSynchronizeDetailGrids()
    {
      return m_rootGrid.ShouldSerializeSynchronizeDetailGrids();
    }

    /// <summary>
    /// Raised when the value of the SynchronizeDetailGrids property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SynchronizeDetailGrids property is changed." )]
    public event EventHandler SynchronizeDetailGridsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.SynchronizeDetailGridsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.SynchronizeDetailGridsChangedEventKey, value );
      }
    }

    protected internal virtual void OnSynchronizeDetailGridsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.SynchronizeDetailGridsChangedEventKey, e );
    }


    /// <summary>
    /// Group templates are serialized by content into the root grid's list, in the same way as
    /// DetailGridTemplates.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Xceed.Grid.Collections.GroupList GroupTemplates
    {
      get
      {
        return m_rootGrid.GroupTemplates;
      }
    }

    /// <summary>
    /// Read-only and serialized by content: the designer writes the pane's settings into the root
    /// grid's existing pane, and the converter string is resolved at design time.
    /// </summary>
    [MergableProperty( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Description( "The grid's RowSelectorPane." )]
    [Category("Appearance")]
    [TypeConverter("Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6")]
    public RowSelectorPane RowSelectorPane
    {
      get
      {
        return m_rootGrid.RowSelectorPane;
      }
    }

    /// <summary>
    /// Same shape as RowSelectorPane: the splitter object belongs to the root grid, and only its
    /// contents are serialized.
    /// </summary>
    [MergableProperty( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Description( "The grid's fixed column splitter." )]
    [Category("Appearance")]
    [TypeConverter("Xceed.Grid.Design.BlankExpandableObjectConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6")]
    public Xceed.Grid.FixedColumnSplitter FixedColumnSplitter
    {
      get
      {
        return m_rootGrid.FixedColumnSplitter;
      }
    }


    /// <summary>
    /// Forwarded to the root grid. With the default of false from DefaultShowUnlinkedColumns,
    /// data-bound columns without a matching source field are not shown.
    /// </summary>
    [Description( "Indicates if the DataBoundColumns should be visible even if they are not linked to a field in the data source." )]
    [Category( "Behavior" )]
    public bool ShowUnlinkedColumns
    {
      get
      {
        return m_rootGrid.ShowUnlinkedColumns;
      }
      set
      {
        m_rootGrid.ShowUnlinkedColumns = value;
      }
    }

    /// <summary>
    /// A fixed default of false, overridable in derived controls.
    /// </summary>
    protected internal virtual bool DefaultShowUnlinkedColumns
    {
      get
      {
        return false;
      }
    }

    public void ResetShowUnlinkedColumns()
    {
      m_rootGrid.ResetShowUnlinkedColumns();
    }

    private bool ShouldSerializeShowUnlinkedColumns()
    {
      return m_rootGrid.ShouldSerializeShowUnlinkedColumns();
    }

    /// <summary>
    /// Raised when the value of the ShowUnlinkedColumns property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ShowUnlinkedColumns property is changed." )]
    public event EventHandler ShowUnlinkedColumnsChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.ShowUnlinkedColumnsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ShowUnlinkedColumnsChangedEventKey, value );
      }
    }

    protected internal virtual void OnShowUnlinkedColumnsChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.ShowUnlinkedColumnsChangedEventKey, e );
    }

    /// <summary>
    /// Overridden to attach attributes only. EditorBrowsable Never hides Text from code completion,
    /// Browsable(false) hides it from the property window and Hidden keeps it out of generated
    /// code, while reads and writes still reach the base Text unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override string Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        base.Text = value;
      }
    }

    /// <summary>
    /// Serialized by content into the root grid's style list, so designer code adds styles to that
    /// list rather than assigning a new one.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Xceed.Grid.Collections.VisualGridElementStyleList DataRowTemplateStyles
    {
      get
      {
        return m_rootGrid.DataRowTemplateStyles;
      }
    }

    /// <summary>
    /// Repaints the whole control whenever it is invoked and ignores the sender and arguments, so
    /// any style change marks every part of the grid for repainting.
    /// </summary>
    private void m_dataRowTemplateStyles_StyleChanged( object sender, EventArgs e )
    {
      this.Invalidate();
    }
    
    /// <summary>
    /// The converter is named by type string, so the design assembly supplies the list of candidate
    /// members only at design time.
    /// </summary>
    [Description( "Specifies the property of the data source from which to draw the value." )]
    [Category( "Data" )]
    [TypeConverter( "Xceed.Grid.Design.ValueMemberConverter,Xceed.Grid.v3.9.Design,Version=3.9.16328.17370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    [MergableProperty( false )]
    public string ValueMember
    {
      get
      {
        return m_rootGrid.ValueMember;
      }
      set
      {
        m_rootGrid.ValueMember = value;
      }
    }

    /// <summary>
    /// The default value member is an empty string, which keeps the default non-null.
    /// </summary>
    protected internal virtual string DefaultValueMember
    {
      get
      {
        return string.Empty;
      }
    }


    public void ResetValueMember()
    {
      m_rootGrid.ResetValueMember();
    }

    private bool ShouldSerializeValueMember()
    {
      return m_rootGrid.ShouldSerializeValueMember();
    }

    /// <summary>
    /// Raised when the value of the ValueMember property is changed.
    /// </summary>
    [Category( "Property Changed" )]
    [Description( "Raised when the value of the ValueMember property is changed." )]
    public event EventHandler ValueMemberChanged
    {
      add
      {
        this.Events.AddHandler( GridControl.ValueMemberChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( GridControl.ValueMemberChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raised through the same static-key mechanism as the other change events in this file.
    /// </summary>
    protected internal virtual void OnValueMemberChanged( EventArgs e )
    {
      this.RaiseEvent( GridControl.ValueMemberChangedEventKey, e );
    }

    #endregion
  }
}
