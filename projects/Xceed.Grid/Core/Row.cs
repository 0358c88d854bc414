using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// A horizontal band of the grid: it belongs to a list of a group or grid (its ContainingList)
  /// and has a row selector drawn in the row selector pane on its left. Its height follows its
  /// content (AutoHeightMode) unless set.
  /// </summary>
  public abstract partial class Row : VisualGridElement
  {
    #region Report style

    [Browsable( false )]
    public new Xceed.Grid.Reporting.RowReportStyle ReportStyle
    {
      // The cast holds because CreateReportStyle gives every row a RowReportStyle.
      get { return ( Xceed.Grid.Reporting.RowReportStyle )( ( GridElement )this ).ReportStyle; }
    }

    internal override Xceed.Grid.Reporting.GridElementReportStyle CreateReportStyle()
    {
      return new Xceed.Grid.Reporting.RowReportStyle();
    }

    #endregion

    protected Row()
      : this( new RowSelector() )
    {
    }

    protected Row( RowSelector rowSelector )
    {
      if( rowSelector == null )
        throw new ArgumentNullException( "rowSelector" );

      m_rowSelector = rowSelector;
      // The selector links back to its row; a selector handed in by a caller is taken over by this
      // row.
      m_rowSelector.SetRow( this );
    }

    protected Row( Row template )
      : base( template )
    {
      // The template's selector may decline to copy itself (null); a direct copy of it is used
      // instead.
      m_rowSelector = template.m_rowSelector.CreateInstance( this );

      if( m_rowSelector == null )
        m_rowSelector = new RowSelector( template.m_rowSelector, this, true );

      // Called on both paths so the selector always refers to the new row.
      m_rowSelector.SetRow( this );
    }

    protected internal abstract Row CreateInstance();

    #region Structure

    [Browsable( false )]
    public RowSelector RowSelector
    {
      get { return m_rowSelector; }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public IStructuredList ContainingList
    {
      get { return m_containingList; }
    }

    internal virtual void SetContainingList( IStructuredList list )
    {
      m_containingList = list;
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public int ContainingListIndex
    {
      // -1 when the row is in no list; otherwise an IndexOf search on each read.
      get { return ( m_containingList == null ) ? -1 : m_containingList.IndexOf( this ); }
    }

    /// <summary>
    /// The group (or grid) whose list holds the row.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public virtual GroupBase ParentGroup
    {
      get
      {
        if( m_containingList == null )
          return null;

        // Null when the list's parent is not a group or grid.
        return m_containingList.Parent as GroupBase;
      }
    }

    public override DetailGrid ParentGrid
    {
      get
      {
        GroupBase group = this.ParentGroup;

        if( group == null )
          return null;

        return ( group as DetailGrid ) ?? group.ParentGrid;
      }
    }

    public override GridElement AmbientParent
    {
      get { return this.ParentGroup; }
    }

    public override void BringIntoView()
    {
      GridControl grid = this.GridControl;

      if( grid != null )
        grid.PaintManager.BringRowIntoView( this );
    }

    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      if( !base.GetPaintableAssumingParentIsPaintable() )
        return false;

      // A row outside every list is never paintable.
      if( m_containingList == null )
        return false;

      GroupBase group = this.ParentGroup;

      // A collapsed group shows only its rows that stay visible when collapsed.
      if( ( group != null ) && ( group.Collapsed ) && ( m_containingList.IsInGridBody() || !this.VisibleWhenCollapsed ) )
        return this.VisibleWhenCollapsed && !( this is DataRow );

      // Reached when the group is expanded or absent, or by a row outside the group body that
      // stays visible when collapsed.
      return true;
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool Paintable
    {
      get { return this.GetPaintable(); }
    }

    internal Row GetNextPaintableRow()
    {
      return this.GetSiblingPaintableRow( 1 );
    }

    internal Row GetPreviousPaintableRow()
    {
      return this.GetSiblingPaintableRow( -1 );
    }

    /// <summary>
    /// step is +1 or -1; returns null when the row is in no list or no paintable row lies in that
    /// direction.
    /// </summary>
    private Row GetSiblingPaintableRow( int step )
    {
      IList list = m_containingList as IList;
      RowList rowList = m_containingList as RowList;
      int index = this.ContainingListIndex;

      if( index < 0 )
        return null;

      // The count is read once before scanning.
      int count = m_containingList.Count;

      for( int i = index + step; ( i >= 0 ) && ( i < count ); i += step )
      {
        Row row = null;

        // Only these three list types are indexed; in any other list no row is found and the scan
        // returns null.
        if( rowList != null )
          row = rowList[ i ];
        else if( m_containingList is DataRowList )
          row = ( ( DataRowList )m_containingList )[ i ];
        else if( m_containingList is ReadOnlyDataRowList )
          row = ( ( ReadOnlyDataRowList )m_containingList )[ i ];

        if( ( row != null ) && ( row.Paintable ) )
          return row;
      }

      return null;
    }

    #endregion

    #region State

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool IsCurrent
    {
      get
      {
        MasterGrid rootGrid = this.GetRootGrid();
        // A row outside a grid is never current.
        return ( rootGrid != null ) && ( rootGrid.CurrentRow == this );
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool IsSelected
    {
      get
      {
        MasterGrid rootGrid = this.GetRootGrid();
        return ( rootGrid != null ) && ( rootGrid.SelectedRows.Contains( this ) );
      }
      set
      {
        MasterGrid rootGrid = this.GetRootGrid();

        // Selecting needs the root grid's selection; deselecting a detached row throws too.
        if( rootGrid == null )
          throw new InvalidOperationException( "An attempt was made to select a row that does not belong to a grid." );

        if( value )
          rootGrid.SelectedRows.Add( this );
        else
          rootGrid.SelectedRows.Remove( this );
      }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the row can be the current row." )]
    public bool CanBeCurrent
    {
      get { return this.GetBool( Row.CanBeCurrentPropertyKey, this.DefaultCanBeCurrent ); }
      set { this.SetBool( Row.CanBeCurrentPropertyKey, value ); }
    }

    protected virtual bool DefaultCanBeCurrent
    {
      get { return true; }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the row can be selected." )]
    public bool CanBeSelected
    {
      get { return this.GetBool( Row.CanBeSelectedPropertyKey, this.DefaultCanBeSelected ); }
      set { this.SetBool( Row.CanBeSelectedPropertyKey, value ); }
    }

    protected virtual bool DefaultCanBeSelected
    {
      get { return true; }
    }

    [Category( "Appearance" )]
    [Description( "Indicates if the row is indented." )]
    public bool Indented
    {
      get { return this.GetBool( Row.IndentedPropertyKey, this.DefaultIndented ); }
      set { this.SetBool( Row.IndentedPropertyKey, value ); }
    }

    protected virtual bool DefaultIndented
    {
      get { return true; }
    }

    [Category( "Appearance" )]
    [Description( "Indicates if the Row's horizontal treeline will be displayed." )]
    public bool ShowTreeLine
    {
      get { return this.GetBool( Row.ShowTreeLinePropertyKey, this.DefaultShowTreeLine ); }
      set { this.SetBool( Row.ShowTreeLinePropertyKey, value ); }
    }

    protected virtual bool DefaultShowTreeLine
    {
      get { return true; }
    }

    [Category( "Appearance" )]
    [Description( "Indicates if the row stays visible when its group is collapsed." )]
    public bool VisibleWhenCollapsed
    {
      get { return this.GetBool( Row.VisibleWhenCollapsedPropertyKey, this.DefaultVisibleWhenCollapsed ); }
      set { this.SetBool( Row.VisibleWhenCollapsedPropertyKey, value ); }
    }

    protected virtual bool DefaultVisibleWhenCollapsed
    {
      get { return false; }
    }

    private bool GetBool( object key, bool defaultValue )
    {
      object value = this.GetPropertyValue( key );
      // An unset flag reads as the virtual default, so subclasses change defaults without storing
      // a value.
      return ( value != GridElementBase.PropertyNotSetObject ) ? ( bool )value : defaultValue;
    }

    private void SetBool( object key, bool value )
    {
      // An unchanged value skips the repaint; setting a value equal to the default still stores
      // it.
      if( this.IsPropertyDefined( key ) && ( ( bool )this.GetPropertyValue( key ) == value ) )
        return;

      this.SetPropertyValue( key, value );
      this.SmartInvalidate( true, true );
    }

    #endregion

    #region Height

    [Category( "Layout" )]
    [Description( "How the row computes its height from its content." )]
    public AutoHeightMode AutoHeightMode
    {
      get
      {
        object value = this.GetPropertyValue( Row.AutoHeightModePropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( AutoHeightMode )value : AutoHeightMode.Minimum;
      }
      set
      {
        this.SetPropertyValue( Row.AutoHeightModePropertyKey, value );
        this.SmartInvalidate( true, true );
      }
    }

    /// <summary>
    /// The height set in code, else the fitted height of the content (AutoHeightMode), within
    /// MinHeight and MaxHeight.
    /// </summary>
    [Category( "Layout" )]
    [Description( "The height of the row." )]
    public int Height
    {
      get
      {
        int height;
        object value = this.GetPropertyValue( Row.HeightPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
        {
          height = ( int )value;
        }
        else if( this.AutoHeightMode == AutoHeightMode.None )
        {
          // With AutoHeightMode None the height is DefaultHeight: a 13-pixel font gives 17.
          height = this.DefaultHeight;
        }
        else
        {
          height = this.GetFittedHeight();
        }

        // MinHeight is applied last, so it wins when it exceeds MaxHeight: Min 30, Max 20, height
        // 25 gives 30.
        return Math.Max( this.MinHeight, Math.Min( this.MaxHeight, height ) );
      }
      set
      {
        this.SetHeightCore( value );
      }
    }

    protected virtual void SetHeightCore( int newHeight )
    {
      // int.MinValue marks a reset, so assigning it through Height removes the height like
      // ResetHeight.
      if( newHeight == int.MinValue )
        this.RemovePropertyValue( Row.HeightPropertyKey );
      else
        this.SetPropertyValue( Row.HeightPropertyKey, newHeight );

      // The layout is updated before HeightChanged is raised.
      this.OnLayoutChanged();
      this.RaiseEvent( Row.HeightChangedEventKey, EventArgs.Empty );
    }

    public void ResetHeight()
    {
      this.SetHeightCore( int.MinValue );
    }

    /// <summary>
    /// Takes the row out of the list that holds it (a data row leaves its grid and source).
    /// </summary>
    public virtual void Remove()
    {
      RowList list = this.ContainingList as RowList;

      // Only rows held by a RowList can be removed this way.
      if( list == null )
        throw new InvalidOperationException( "The row does not belong to a list it can be removed from." );

      list.Remove( this );
    }

    protected virtual int DefaultHeight
    {
      get { return this.Font.Height + 4; }
    }

    /// <summary>
    /// Where the row stands: in a fixed header or footer, a header or footer of a group or grid,
    /// among the data rows, or the data row template.
    /// </summary>
    [Browsable( false )]
    public RowLocation Location
    {
      get
      {
        DetailGridMarginRow margin = this as DetailGridMarginRow;

        // A margin row reports its own location instead of its list's.
        if( margin != null )
          return margin.MarginLocation;

        IStructuredList list = this.ContainingList;

        if( list == null )
          return RowLocation.None;

        switch( list.ListType )
        {
          case StructuredListType.FixedHeader:
            return RowLocation.FixedHeader;
          case StructuredListType.FixedFooter:
            return RowLocation.FixedFooter;
          case StructuredListType.Header:
            return RowLocation.Header;
          case StructuredListType.Footer:
            return RowLocation.Footer;
          case StructuredListType.Template:
            return RowLocation.DataRowTemplate;
          // Any other list type counts as the data rows.
          default:
            return RowLocation.Data;
        }
      }
    }

    public int MinHeight
    {
      get
      {
        object value = this.GetPropertyValue( Row.MinHeightPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( int )value : this.DefaultMinHeight;
      }
      set
      {
        this.SetPropertyValue( Row.MinHeightPropertyKey, value );
        this.OnLayoutChanged();
      }
    }

    protected virtual int DefaultMinHeight
    {
      get { return 0; }
    }

    public int MaxHeight
    {
      get
      {
        object value = this.GetPropertyValue( Row.MaxHeightPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( int )value : this.DefaultMaxHeight;
      }
      set
      {
        this.SetPropertyValue( Row.MaxHeightPropertyKey, value );
        this.OnLayoutChanged();
      }
    }

    protected virtual int DefaultMaxHeight
    {
      get { return int.MaxValue; }
    }

    public int GetFittedHeight()
    {
      return this.GetFittedHeight( this.AutoHeightMode );
    }

    public int GetFittedHeight( AutoHeightMode mode )
    {
      // None still needs a measurement here, so it is measured as Minimum.
      if( mode == AutoHeightMode.None )
        mode = AutoHeightMode.Minimum;

      // A 1×1 bitmap gives a Graphics for measuring without a control; both are disposed
      // afterwards.
      using( Bitmap bitmap = new Bitmap( 1, 1 ) )
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        return this.GetFittedDisplayHeight( mode, graphics, false );
      }
    }

    /// <summary>
    /// The height the content needs: one line of the row's font plus margins.
    /// </summary>
    protected internal virtual int GetFittedDisplayHeight( AutoHeightMode mode, Graphics graphics, bool printing )
    {
      // Without a Graphics the content cannot be measured, so the default height is used.
      if( graphics == null )
        return this.DefaultHeight;

      // The font height is rounded up before the 4-pixel margin: 13.6 gives 14 + 4 = 18.
      return ( int )Math.Ceiling( this.Font.GetHeight( graphics ) ) + 4;
    }

    internal void OnLayoutChanged()
    {
      DetailGrid grid = this.ParentGrid;

      if( grid != null )
        grid.UpdateRectangles();
    }

    #endregion

    #region Events

    protected internal virtual void OnSiblingDataRowsChanged( EventArgs e )
    {
    }

    protected internal override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      MasterGrid rootGrid = this.GetRootGrid();

      // Only a left click on a row that can be current moves the current row.
      if( ( rootGrid != null ) && ( e.Button == MouseButtons.Left ) && ( this.CanBeCurrent ) )
      {
        // The old current row is kept so the selection update knows where the move started from;
        // held modifier keys give Shift or Ctrl selection.
        Row oldCurrentRow = rootGrid.CurrentRow;
        rootGrid.SetCurrentRowCore( this );
        rootGrid.RefreshSelectionAfterMove( Control.ModifierKeys, Keys.None, oldCurrentRow );
      }
    }

    #endregion

    /// <summary>
    /// Showing or hiding a row changes the layout.
    /// </summary>
    protected override void OnVisibleChanged( EventArgs e )
    {
      base.OnVisibleChanged( e );
      this.OnLayoutChanged();
    }

    #region Accessibility

    internal override GridElementAccessibleObject CreateAccessibilityInstance()
    {
      return new RowAccessibleObject( this );
    }

    [Browsable( false )]
    public string AccessibleName
    {
      get
      {
        object value = this.GetPropertyValue( Row.AccessibleNamePropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : this.DefaultAccessibleName;
      }
      set { this.SetPropertyValue( Row.AccessibleNamePropertyKey, value ); }
    }

    protected virtual string DefaultAccessibleName
    {
      // By default the accessible name is built from the row's runtime type name.
      get { return GridElement.GenerateAccessibleName( this.GetType().Name ); }
    }

    [Browsable( false )]
    public string AccessibleDescription
    {
      get
      {
        object value = this.GetPropertyValue( Row.AccessibleDescriptionPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : string.Empty;
      }
      set { this.SetPropertyValue( Row.AccessibleDescriptionPropertyKey, value ); }
    }

    [Browsable( false )]
    public string AccessibleDefaultActionDescription
    {
      get
      {
        object value = this.GetPropertyValue( Row.AccessibleDefaultActionDescriptionPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : string.Empty;
      }
      set { this.SetPropertyValue( Row.AccessibleDefaultActionDescriptionPropertyKey, value ); }
    }

    public event QueryAccessibilityHelpEventHandler QueryAccessibilityHelp
    {
      add { this.AddHandler( Row.QueryAccessibilityHelpEventKey, value ); }
      remove { this.RemoveHandler( Row.QueryAccessibilityHelpEventKey, value ); }
    }

    protected internal virtual void OnQueryAccessibilityHelp( QueryAccessibilityHelpEventArgs e )
    {
      this.RaiseEvent( Row.QueryAccessibilityHelpEventKey, e );
    }

    #endregion

    private static readonly object CanBeCurrentPropertyKey = new object();
    private static readonly object CanBeSelectedPropertyKey = new object();
    private static readonly object IndentedPropertyKey = new object();
    private static readonly object ShowTreeLinePropertyKey = new object();
    private static readonly object VisibleWhenCollapsedPropertyKey = new object();
    private static readonly object AutoHeightModePropertyKey = new object();
    private static readonly object HeightPropertyKey = new object();
    private static readonly object MinHeightPropertyKey = new object();
    private static readonly object MaxHeightPropertyKey = new object();
    private static readonly object AccessibleNamePropertyKey = new object();
    private static readonly object AccessibleDescriptionPropertyKey = new object();
    private static readonly object AccessibleDefaultActionDescriptionPropertyKey = new object();
    private static readonly object QueryAccessibilityHelpEventKey = new object();

    private RowSelector m_rowSelector;
    private IStructuredList m_containingList; // = null
  }
}
