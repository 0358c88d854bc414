using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// The row of column headers: one ColumnManagerCell per column; a click sorts by the column,
  /// dragging the cell's edge resizes it, dragging the cell moves the column (or groups by it
  /// when dropped on the group-by row).
  /// </summary>
  public class ColumnManagerRow : CellRow
  {
    public ColumnManagerRow()
    {
    }

    public ColumnManagerRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected ColumnManagerRow( ColumnManagerRow template )
      : base( template )
    {
    }

    protected internal override Row CreateInstance()
    {
      return new ColumnManagerRow( this );
    }

    protected internal override Type CellType
    {
      get { return typeof( ColumnManagerCell ); }
    }

    protected internal override Cell CreateCell( Column parentColumn )
    {
      return new ColumnManagerCell( parentColumn );
    }

    protected override bool DefaultCanBeCurrent
    {
      get { return false; }
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }

    protected override bool DefaultIndented
    {
      get { return false; }
    }

    protected override Color DefaultBackColor
    {
      get { return SystemColors.Control; }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the column headers show the mouse over them." )]
    public bool HotTracking
    {
      // All four header behaviours default to on.
      get { return this.GetFlag( ColumnManagerRow.HotTrackingPropertyKey, true ); }
      set { this.SetFlag( ColumnManagerRow.HotTrackingPropertyKey, value ); }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if clicking a column header sorts the data rows by the column." )]
    public bool AllowSort
    {
      get { return this.GetFlag( ColumnManagerRow.AllowSortPropertyKey, true ); }
      set { this.SetFlag( ColumnManagerRow.AllowSortPropertyKey, value ); }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the columns can be resized by dragging the edge of their header." )]
    public bool AllowColumnResize
    {
      get { return this.GetFlag( ColumnManagerRow.AllowColumnResizePropertyKey, true ); }
      set { this.SetFlag( ColumnManagerRow.AllowColumnResizePropertyKey, value ); }
    }

    [Category( "Behavior" )]
    [Description( "Indicates if the columns can be moved by dragging their header." )]
    public bool AllowColumnReorder
    {
      get { return this.GetFlag( ColumnManagerRow.AllowColumnReorderPropertyKey, true ); }
      set { this.SetFlag( ColumnManagerRow.AllowColumnReorderPropertyKey, value ); }
    }

    private bool GetFlag( object key, bool defaultValue )
    {
      object value = this.GetPropertyValue( key );
      return ( value != GridElementBase.PropertyNotSetObject ) ? ( bool )value : defaultValue;
    }

    private void SetFlag( object key, bool value )
    {
      // Always stored and repainted, even if unchanged; these flags do not change the layout.
      this.SetPropertyValue( key, value );
      this.Invalidate();
    }

    /// <summary>
    /// Starts dragging a column header: a drop on another header moves the column there, a drop
    /// on the group-by row groups by it.
    /// </summary>
    internal void BeginDrag( ColumnManagerCell cell, Point screenPoint )
    {
      // Nothing starts when reordering is off or the cell has no column.
      if( ( cell == null ) || ( cell.ParentColumn == null ) || !this.AllowColumnReorder )
        return;

      // DragCell is set only while DoDragDrop runs; the finally clears it even if the drag throws.
      m_dragCell = cell;

      try
      {
        // The column itself is the drag data; Move serves a drop on a header, Link a drop on the
        // group-by row.
        cell.DoDragDrop( cell.ParentColumn, DragDropEffects.Move | DragDropEffects.Link );
      }
      finally
      {
        m_dragCell = null;
      }
    }

    internal ColumnManagerCell DragCell
    {
      get { return m_dragCell; }
    }

    internal void ResetDropTarget()
    {
      m_dropTarget = null;
      this.Invalidate();
    }

    internal ColumnManagerCell DropTarget
    {
      get { return m_dropTarget; }
      set
      {
        m_dropTarget = value;
        this.Invalidate();
      }
    }

    /// <summary>
    /// A column of the same grid dragged over a header can be dropped there.
    /// </summary>
    internal void OnHeaderDragOver( ColumnManagerCell target, DragEventArgs e )
    {
      Column column = ColumnManagerRow.GetDraggedColumn( e );

      // Only a column of the same grid is accepted; otherwise Effect is left as it was.
      if( ( column != null ) && ( target.ParentColumn != null ) && ( column.ParentGrid == target.ParentColumn.ParentGrid ) && this.AllowColumnReorder )
      {
        e.Effect = DragDropEffects.Move;
        this.DropTarget = target;
      }
    }

    /// <summary>
    /// A column dropped on a header takes that header's place; the columns between move by one.
    /// </summary>
    internal void OnHeaderDragDrop( ColumnManagerCell target, DragEventArgs e )
    {
      Column column = ColumnManagerRow.GetDraggedColumn( e );
      Column targetColumn = target.ParentColumn;
      // The highlight is cleared before the checks, so a refused drop still removes it.
      this.ResetDropTarget();

      if( ( column == null ) || ( targetColumn == null ) || ( column == targetColumn ) || !this.AllowColumnReorder )
        return;

      if( column.ParentGrid != targetColumn.ParentGrid )
        return;

      // The dragged column takes the target's visible index; MoveColumn shifts the ones in
      // between.
      ColumnManagerRow.MoveColumn( column, targetColumn.VisibleIndex );
    }

    /// <summary>
    /// Gives a column a new visible position, shifting the columns in between.
    /// </summary>
    internal static void MoveColumn( Column column, int newVisibleIndex )
    {
      DetailGrid grid = column.ParentGrid;
      int oldVisibleIndex = column.VisibleIndex;

      // Nothing happens for a column outside a grid or a move to its own place.
      if( ( grid == null ) || ( oldVisibleIndex == newVisibleIndex ) )
        return;

      // Indexes 0–4, moving 3 to 1: columns at 1 and 2 become 2 and 3. Moving 1 to 3: columns at 2
      // and 3 become 1 and 2.
      foreach( Column other in grid.Columns )
      {
        if( other == column )
          continue;

        int index = other.VisibleIndex;

        if( ( newVisibleIndex < oldVisibleIndex ) && ( index >= newVisibleIndex ) && ( index < oldVisibleIndex ) )
          other.VisibleIndex = index + 1;
        else if( ( newVisibleIndex > oldVisibleIndex ) && ( index <= newVisibleIndex ) && ( index > oldVisibleIndex ) )
          other.VisibleIndex = index - 1;
      }

      // Set last, so the loop sees only the other columns' old indexes.
      column.VisibleIndex = newVisibleIndex;
    }

    private static Column GetDraggedColumn( DragEventArgs e )
    {
      // Every format is tried, so a Column is found under whatever type name it was stored as.
      foreach( string format in e.Data.GetFormats() )
      {
        Column column = e.Data.GetData( format ) as Column;

        if( column != null )
          return column;
      }

      return null;
    }

    private static readonly object HotTrackingPropertyKey = new object();
    private static readonly object AllowSortPropertyKey = new object();
    private static readonly object AllowColumnResizePropertyKey = new object();
    private static readonly object AllowColumnReorderPropertyKey = new object();

    private ColumnManagerCell m_dragCell; // = null
    private ColumnManagerCell m_dropTarget; // = null
  }

  /// <summary>
  /// The row where a new data row is typed: its cells show the idle values; once a value is
  /// entered the row is being edited, and EndEdit adds a data row with its values to the grid.
  /// </summary>
  public class InsertionRow : CellRow
  {
    public InsertionRow()
    {
    }

    protected InsertionRow( InsertionRow template )
      : base( template )
    {
    }

    protected internal override Row CreateInstance()
    {
      return new InsertionRow( this );
    }

    protected internal override Type CellType
    {
      get { return typeof( InsertionCell ); }
    }

    protected internal override Cell CreateCell( Column parentColumn )
    {
      return new InsertionCell( parentColumn );
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }

    /// <summary>
    /// Adds a data row with the values of the row's cells to the grid, then clears the cells.
    /// </summary>
    public override void EndEdit( bool validateOnly )
    {
      // Nothing was typed, so there is nothing to add.
      if( !this.IsBeingEdited )
        return;

      DetailGrid grid = this.ParentGrid;

      base.EndEdit( validateOnly );

      // Still in edit: EndingEdit or ValidationError kept the row in edit.
      if( validateOnly || ( grid == null ) || this.IsBeingEdited )
        return;

      // Only cells with their own value are copied; the others keep the new row's defaults. Cells
      // are matched by column index.
      DataRow row = grid.DataRows.AddNew();

      foreach( Cell cell in this.Cells )
      {
        if( cell.HasOwnValue && ( cell.ParentColumn != null ) )
          row.Cells[ cell.ParentColumn.Index ].Value = cell.Value;
      }

      // The new row is committed before the insertion cells are cleared, and RowInserted comes
      // last.
      row.EndEdit();
      this.ClearValues();
      this.OnRowInserted( new RowInsertedEventArgs( row ) );
    }

    /// <summary>
    /// Raised once EndEdit has added the new data row to the grid.
    /// </summary>
    public event RowInsertedEventHandler RowInserted
    {
      add { this.AddHandler( InsertionRow.RowInsertedEventKey, value ); }
      remove { this.RemoveHandler( InsertionRow.RowInsertedEventKey, value ); }
    }

    protected virtual void OnRowInserted( RowInsertedEventArgs e )
    {
      this.RaiseEvent( InsertionRow.RowInsertedEventKey, e );
    }

    private static readonly object RowInsertedEventKey = new object();

    public override void CancelEdit()
    {
      base.CancelEdit();
      // Cancelling also discards the typed values.
      this.ClearValues();
    }

    internal override void CommitCellValue( Cell cell )
    {
      // A value typed in the insertion row starts its edit; the row is added by EndEdit.
    }

    internal override void OnCellValueChanged( Cell cell )
    {
      // m_clearing stops ClearValues from starting a new edit as it empties the cells.
      if( !this.IsBeingEdited && !m_clearing )
        this.BeginEdit();

      base.OnCellValueChanged( cell );
    }

    private void ClearValues()
    {
      // The finally resets the flag even if clearing a cell throws.
      m_clearing = true;

      try
      {
        foreach( Cell cell in this.Cells )
          ( ( InsertionCell )cell ).ClearValue();
      }
      finally
      {
        m_clearing = false;
      }

      this.Invalidate();
    }

    private bool m_clearing; // = false
  }

  /// <summary>
  /// A row of summary cells: each computes a statistic over the data rows of the row's group
  /// (or grid) and shows it with its title format.
  /// </summary>
  public class SummaryRow : CellRow
  {
    #region Report style

    [Browsable( false )]
    public new Xceed.Grid.Reporting.SummaryRowReportStyle ReportStyle
    {
      get { return ( Xceed.Grid.Reporting.SummaryRowReportStyle )( ( GridElement )this ).ReportStyle; }
    }

    internal override Xceed.Grid.Reporting.GridElementReportStyle CreateReportStyle()
    {
      return new Xceed.Grid.Reporting.SummaryRowReportStyle();
    }

    #endregion

    public SummaryRow()
    {
    }

    protected SummaryRow( SummaryRow template )
      : base( template )
    {
    }

    protected internal override Row CreateInstance()
    {
      return new SummaryRow( this );
    }

    protected internal override Type CellType
    {
      get { return typeof( SummaryCell ); }
    }

    protected internal override Cell CreateCell( Column parentColumn )
    {
      return new SummaryCell( parentColumn );
    }

    protected override bool DefaultCanBeCurrent
    {
      get { return false; }
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }

    [Category( "Data" )]
    [Description( "The group level the running statistics restart at (-1: never)." )]
    public int RunningStatGroupLevel
    {
      get
      {
        object value = this.GetPropertyValue( SummaryRow.RunningStatGroupLevelPropertyKey );
        // -1 when unset: running statistics never restart.
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( int )value : -1;
      }
      set
      {
        this.SetPropertyValue( SummaryRow.RunningStatGroupLevelPropertyKey, value );
        this.Invalidate();
      }
    }

    [Category( "Data" )]
    [Description( "The format provider the statistics are formatted with." )]
    public IFormatProvider FormatProvider
    {
      get
      {
        object value = this.GetPropertyValue( SummaryRow.FormatProviderPropertyKey );
        // The current culture is used when no provider is set.
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( IFormatProvider )value : CultureInfo.CurrentCulture;
      }
      set
      {
        this.SetPropertyValue( SummaryRow.FormatProviderPropertyKey, value );
        this.Invalidate();
      }
    }

    [Category( "Appearance" )]
    [Description( "The text of the row; %FUNCTION:Field:format% placeholders are replaced by statistics." )]
    public string TextFormat
    {
      get
      {
        object value = this.GetPropertyValue( SummaryRow.TextFormatPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : string.Empty;
      }
      set
      {
        // Null is stored as an empty string, so TextFormat never returns null.
        this.SetPropertyValue( SummaryRow.TextFormatPropertyKey, ( value == null ) ? string.Empty : value );
        this.Invalidate();
      }
    }

    /// <summary>
    /// The text format with its placeholders replaced.
    /// </summary>
    [Browsable( false )]
    public string Text
    {
      get
      {
        string format = this.TextFormat;
        StringBuilder builder = new StringBuilder();
        int start = 0;

        while( true )
        {
          // "Total: %SUM:Price:c%" becomes "Total: " plus the sum of Price formatted with "c".
          int open = format.IndexOf( '%', start );

          if( open < 0 )
            break;

          int close = format.IndexOf( '%', open + 1 );

          // A '%' without a closing one ends the scan; the rest is copied as is.
          if( close < 0 )
            break;

          builder.Append( format, start, open - start );

          // "%%" gives a literal '%'.
          if( close == open + 1 )
          {
            builder.Append( '%' );
          }
          else
          {
            string functionName, parameters, textFormat;
            // Each placeholder starts from the row's level; a fourth part in the placeholder
            // overrides it for that one.
            int level = this.RunningStatGroupLevel;
            SummaryRow.ExtractParameters( format.Substring( open + 1, close - open - 1 ), out functionName, out parameters, out textFormat, ref level );
            builder.Append( this.GetVariableTextCore( functionName, parameters, textFormat, level, this.FormatProvider ) );
          }

          start = close + 1;
        }

        builder.Append( format.Substring( start ) );
        return builder.ToString();
      }
    }

    protected internal override void OnSiblingDataRowsChanged( EventArgs e )
    {
      base.OnSiblingDataRowsChanged( e );
      // The statistics depend on the sibling data rows, so their change forces a repaint.
      this.Invalidate();
    }

    /// <summary>
    /// Splits a placeholder "FUNCTION:Field:format:level" (or "FUNCTION(Field):format", or
    /// "FUNCTION:Field format=f") into its
    /// parts; the function name is upper-cased, missing parts are empty and the level stays as
    /// given when absent.
    /// </summary>
    internal static void ExtractParameters( string variableName, out string functionName, out string parameters, out string format, ref int groupLevel )
    {
      if( variableName == null )
        throw new ArgumentNullException( "variableName" );

      parameters = string.Empty;
      format = string.Empty;

      string name = variableName;
      int parenthesis = name.IndexOf( '(' );

      // A '(' at position 0 is not taken as the parenthesised form.
      if( parenthesis > 0 )
      {
        int closing = name.IndexOf( ')', parenthesis );

        // Without a closing ')' the whole text stays the name and is not a known function.
        if( closing > parenthesis )
        {
          parameters = name.Substring( parenthesis + 1, closing - parenthesis - 1 ).Trim();
          string rest = name.Substring( closing + 1 );
          name = name.Substring( 0, parenthesis );

          if( rest.StartsWith( ":" ) )
            format = rest.Substring( 1 );
        }
      }
      else
      {
        // The colon form. Only here can a fourth part set the group level.
        string[] parts = name.Split( ':' );
        name = parts[ 0 ];

        if( parts.Length > 1 )
          parameters = parts[ 1 ].Trim();

        // Only the third part is the format, so a format with a colon is cut: "SUM:Price:hh:mm"
        // gives format "hh", and "mm" is no level.
        if( parts.Length > 2 )
          format = parts[ 2 ];

        // The format may also be named after the field: "MIN:UnitPrice format=c".
        int named = parameters.IndexOf( " format=", StringComparison.OrdinalIgnoreCase );

        if( named > 0 )
        {
          // 8 is the length of " format="; surrounding quotes are trimmed. "MIN:UnitPrice
          // format=c" gives field "UnitPrice", format "c".
          format = parameters.Substring( named + 8 ).Trim().Trim( '"' );
          parameters = parameters.Substring( 0, named ).Trim();
        }

        int level;

        // The level is parsed culture-invariantly; a part that is no integer leaves groupLevel
        // unchanged.
        if( ( parts.Length > 3 ) && int.TryParse( parts[ 3 ], NumberStyles.Integer, CultureInfo.InvariantCulture, out level ) )
          groupLevel = level;
      }

      functionName = name.Trim().ToUpperInvariant();
    }

    /// <summary>
    /// The statistic a function name stands for; None for any other name.
    /// </summary>
    internal static StatFunction GetStatFunctionFromName( string name )
    {
      // Case-insensitive; null counts as an empty name and gives None.
      switch( ( name == null ) ? string.Empty : name.ToUpperInvariant() )
      {
        case "SUM": return StatFunction.Sum;
        case "COUNT": return StatFunction.Count;
        case "AVG":
        case "AVERAGE": return StatFunction.Average;
        case "MIN":
        case "MINIMUM": return StatFunction.Minimum;
        case "MAX":
        case "MAXIMUM": return StatFunction.Maximum;
        case "STDEV":
        case "STANDARDDEVIATION": return StatFunction.StandardDeviation;
        case "STDEVP":
        case "STANDARDDEVIATIONPOPULATION": return StatFunction.StandardDeviationPopulation;
        case "VAR":
        case "VARIANCE": return StatFunction.Variance;
        case "VARP":
        case "VARIANCEPOPULATION": return StatFunction.VariancePopulation;
        case "GEOMEAN":
        case "GEOMETRICMEAN": return StatFunction.GeometricMean;
        case "HARMEAN":
        case "HARMONICMEAN": return StatFunction.HarmonicMean;
        case "MEDIAN": return StatFunction.Median;
        case "MODE": return StatFunction.Mode;
        case "RUNNINGSUM": return StatFunction.RunningSum;
        case "RUNNINGCOUNT": return StatFunction.RunningCount;
      }

      return StatFunction.None;
    }

    /// <summary>
    /// The text of a statistic placeholder over the row's group: empty for a name that is no
    /// statistic or a field the grid does not have.
    /// </summary>
    internal string GetVariableTextCore( string functionName, string parameters, string format, int groupLevel, IFormatProvider provider )
    {
      StatFunction function = SummaryRow.GetStatFunctionFromName( functionName );
      GroupBase group = this.ParentGroup;
      DetailGrid grid = this.ParentGrid;

      // An unknown function, a row outside a group or grid, or no field name gives empty text.
      if( ( function == StatFunction.None ) || ( group == null ) || ( grid == null ) || string.IsNullOrEmpty( parameters ) )
        return string.Empty;

      // The field name is looked up as given; an unknown column gives empty text.
      Column column = grid.Columns[ parameters ];

      if( column == null )
        return string.Empty;

      object result = group.GetStatFunctionPreciseResult( function, column.DataType, parameters, groupLevel );

      if( result == null )
        return string.Empty;

      if( provider == null )
        provider = CultureInfo.CurrentCulture;

      // The format goes into a composite item: "c" becomes "{0:c}".
      if( !string.IsNullOrEmpty( format ) )
        return string.Format( provider, "{0:" + format + "}", result );

      return string.Format( provider, "{0}", result );
    }

    private static readonly object RunningStatGroupLevelPropertyKey = new object();
    private static readonly object FormatProviderPropertyKey = new object();
    private static readonly object TextFormatPropertyKey = new object();
  }

  /// <summary>
  /// A row that shows a text across its width.
  /// </summary>
  public class TextRow : Row
  {
    public TextRow()
    {
    }

    public TextRow( string text )
    {
      // Goes through the Text setter, so the text is stored, repainted and TextChanged raised.
      this.Text = text;
    }

    public TextRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected TextRow( TextRow template )
      : base( template )
    {
    }

    protected internal override Row CreateInstance()
    {
      return new TextRow( this );
    }

    protected override bool DefaultCanBeCurrent
    {
      get { return false; }
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }

    [Category( "Appearance" )]
    [Description( "The text of the row." )]
    public virtual string Text
    {
      get
      {
        object value = this.GetPropertyValue( TextRow.TextPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : string.Empty;
      }
      set
      {
        // Null is stored as empty; TextChanged follows the repaint request.
        this.SetPropertyValue( TextRow.TextPropertyKey, ( value == null ) ? string.Empty : value );
        this.Invalidate();
        this.OnTextChanged( EventArgs.Empty );
      }
    }

    public event EventHandler TextChanged
    {
      add { this.AddHandler( TextRow.TextChangedEventKey, value ); }
      remove { this.RemoveHandler( TextRow.TextChangedEventKey, value ); }
    }

    protected virtual void OnTextChanged( EventArgs e )
    {
      this.RaiseEvent( TextRow.TextChangedEventKey, e );
    }

    private static readonly object TextChangedEventKey = new object();

    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
      string text = this.Text;

      // An empty text paints nothing.
      if( text.Length == 0 )
        return;

      StatelessVisualGridElementStyle style = e.DisplayVisualStyle;

      using( Brush brush = new SolidBrush( style.ForeColor ) )
      using( StringFormat format = new StringFormat() )
      {
        format.LineAlignment = StringAlignment.Center;
        // One line, cut with an ellipsis, inset by CellTextMargin on each side.
        format.FormatFlags = StringFormatFlags.NoWrap;
        format.Trimming = StringTrimming.EllipsisCharacter;

        Rectangle rect = e.DisplayRectangle;
        rect.Inflate( -GridControl.CellTextMargin, 0 );
        e.Graphics.DrawString( text, style.Font, brush, rect, format );
      }
    }

    private static readonly object TextPropertyKey = new object();
  }

  /// <summary>
  /// A row of value cells: values typed in code, kept by the row.
  /// </summary>
  public class ValueRow : CellRow
  {
    public ValueRow()
    {
    }

    protected ValueRow( ValueRow template )
      : base( template )
    {
    }

    protected internal override Row CreateInstance()
    {
      return new ValueRow( this );
    }

    protected internal override Type CellType
    {
      get { return typeof( ValueCell ); }
    }

    protected internal override Cell CreateCell( Column parentColumn )
    {
      return new ValueCell( parentColumn );
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }
  }

  /// <summary>
  /// The row that shows how the grid is grouped (one box per group template) and where a column
  /// header can be dropped to group by it.
  /// </summary>
  public class GroupByRow : Row
  {
    /// <summary>
    /// A group-by row gets a GroupByRowSelector unless a selector is supplied.
    /// </summary>
    public GroupByRow()
      : base( new GroupByRowSelector() )
    {
    }

    protected GroupByRow( RowSelector rowSelector )
      : base( rowSelector )
    {
    }

    protected GroupByRow( GroupByRow template )
      : base( template )
    {
      // The copy shares the template's group template object.
      m_groupTemplate = template.m_groupTemplate;
    }

    /// <summary>
    /// The box of one group template in the row.
    /// </summary>
    public class GroupByCell
    {
      internal GroupByCell( Group group, Rectangle displayRectangle )
      {
        m_group = group;
        m_displayRectangle = displayRectangle;
      }

      public Group Group
      {
        get { return m_group; }
      }

      public Rectangle DisplayRectangle
      {
        get { return m_displayRectangle; }
      }

      private Group m_group;
      private Rectangle m_displayRectangle;
    }

    /// <summary>
    /// The boxes of the group templates where the row is displayed (grid coordinates).
    /// </summary>
    protected GroupByCell[] GetCells()
    {
      GridControl gridControl = this.GridControl;
      DetailGrid grid = this.ParentGrid;

      // Empty when the row is not displayed in a grid control.
      if( ( gridControl == null ) || ( grid == null ) )
        return new GroupByCell[ 0 ];

      using( Graphics graphics = gridControl.CreateGraphics() )
      {
        Rectangle[] rects = this.GetCellRectangles( graphics, this.DisplayRectangle );
        GroupByCell[] cells = new GroupByCell[ rects.Length ];

        // One box per group template, in the same order, so index i is template i.
        for( int i = 0; i < rects.Length; i++ )
          cells[ i ] = new GroupByCell( grid.GroupTemplates[ i ], rects[ i ] );

        return cells;
      }
    }

    protected internal override Row CreateInstance()
    {
      return new GroupByRow( this );
    }

    protected override bool DefaultCanBeCurrent
    {
      get { return false; }
    }

    protected override bool DefaultCanBeSelected
    {
      get { return false; }
    }

    protected override bool DefaultIndented
    {
      get { return false; }
    }

    protected override Color DefaultBackColor
    {
      get { return SystemColors.ControlDark; }
    }

    public Color CellBackColor
    {
      get
      {
        object value = this.GetPropertyValue( GroupByRow.CellBackColorPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( Color )value : SystemColors.Control;
      }
      set { this.SetPropertyValue( GroupByRow.CellBackColorPropertyKey, value ); this.Invalidate(); }
    }

    public Color CellForeColor
    {
      get
      {
        object value = this.GetPropertyValue( GroupByRow.CellForeColorPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( Color )value : SystemColors.ControlText;
      }
      set { this.SetPropertyValue( GroupByRow.CellForeColorPropertyKey, value ); this.Invalidate(); }
    }

    public Font CellFont
    {
      get
      {
        object value = this.GetPropertyValue( GroupByRow.CellFontPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( Font )value : this.Font;
      }
      set { this.SetPropertyValue( GroupByRow.CellFontPropertyKey, value ); this.Invalidate(); }
    }

    /// <summary>
    /// The template of the groups the row creates when a column header is dropped on it: by
    /// default a group with a group manager row above its rows.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "The template of the groups created by dropping a column header on the row." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public Group GroupTemplate
    {
      get
      {
        // Created on first read, so the getter never returns null.
        if( m_groupTemplate == null )
        {
          m_groupTemplate = new Group();
          m_groupTemplate.HeaderRows.Add( new GroupManagerRow() );
        }

        return m_groupTemplate;
      }
    }

    public GroupByCellLayout CellLayout
    {
      get
      {
        object value = this.GetPropertyValue( GroupByRow.CellLayoutPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( GroupByCellLayout )value : GroupByCellLayout.Hierarchical;
      }
      set { this.SetPropertyValue( GroupByRow.CellLayoutPropertyKey, value ); this.Invalidate(); }
    }

    protected internal override int GetFittedDisplayHeight( AutoHeightMode mode, Graphics graphics, bool printing )
    {
      int cellHeight = base.GetFittedDisplayHeight( mode, graphics, printing );
      DetailGrid grid = this.ParentGrid;
      int levels = ( grid == null ) ? 0 : grid.GroupTemplates.Count;

      // cellHeight 17 and 3 levels: 8 + 17 + 2 × 8 + 4 = 45; otherwise 17 + 16 = 33.
      if( ( this.CellLayout == GroupByCellLayout.Hierarchical ) && ( levels > 1 ) )
        return 8 + cellHeight + ( levels - 1 ) * ( cellHeight / 2 ) + 4;

      return cellHeight + 16;
    }

    /// <summary>
    /// The boxes of the group templates, in level order (stepped down in the hierarchical
    /// layout).
    /// </summary>
    internal Rectangle[] GetCellRectangles( Graphics graphics, Rectangle area )
    {
      DetailGrid grid = this.ParentGrid;

      if( grid == null )
        return new Rectangle[ 0 ];

      Rectangle[] rects = new Rectangle[ grid.GroupTemplates.Count ];
      // Boxes start 8 pixels in and are 8 pixels apart; each is the title width plus 12.
      int x = area.Left + 8;
      int height = this.CellFont.Height + 4;

      for( int i = 0; i < rects.Length; i++ )
      {
        string title = grid.GroupTemplates[ i ].GroupByRowTitle;
        int width = ( int )Math.Ceiling( graphics.MeasureString( title, this.CellFont ).Width ) + 12;
        // In the hierarchical layout each level is half a box height lower: height 17 puts box i
        // at top + 4 + 8i.
        int y = area.Top + 4 + ( ( this.CellLayout == GroupByCellLayout.Hierarchical ) ? i * ( height / 2 ) : 0 );
        rects[ i ] = new Rectangle( x, y, width, height );
        x += width + 8;
      }

      return rects;
    }

    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
      DetailGrid grid = this.ParentGrid;

      if( grid == null )
        return;

      Rectangle[] rects = this.GetCellRectangles( e.Graphics, e.DisplayRectangle );

      // With no grouping the row shows a prompt instead of boxes.
      if( rects.Length == 0 )
      {
        using( Brush brush = new SolidBrush( e.DisplayVisualStyle.ForeColor ) )
        using( StringFormat format = new StringFormat() )
        {
          format.LineAlignment = StringAlignment.Center;
          Rectangle rect = e.DisplayRectangle;
          rect.Inflate( -8, 0 );
          e.Graphics.DrawString( "Drag a column header here to group by that column.", e.DisplayVisualStyle.Font, brush, rect, format );
        }

        return;
      }

      using( Brush back = new SolidBrush( this.CellBackColor ) )
      using( Brush fore = new SolidBrush( this.CellForeColor ) )
      using( Pen pen = new Pen( this.CellForeColor ) )
      using( StringFormat format = new StringFormat() )
      {
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;

        for( int i = 0; i < rects.Length; i++ )
        {
          e.Graphics.FillRectangle( back, rects[ i ] );
          e.Graphics.DrawRectangle( pen, rects[ i ] );
          e.Graphics.DrawString( grid.GroupTemplates[ i ].GroupByRowTitle, this.CellFont, fore, rects[ i ], format );
        }
      }
    }

    /// <summary>
    /// A column header dropped on the row: the grid groups by the column (a new last level).
    /// </summary>
    protected internal override void OnDragOver( DragEventArgs e )
    {
      base.OnDragOver( e );

      // Column or DataBoundColumn data is accepted with Link, matching the Link effect a header
      // drag offers.
      if( e.Data.GetDataPresent( typeof( Column ) ) || e.Data.GetDataPresent( typeof( DataBoundColumn ) ) )
        e.Effect = DragDropEffects.Link;
    }

    protected internal override void OnDragDrop( DragEventArgs e )
    {
      base.OnDragDrop( e );

      // Null when the data holds neither type; GroupBy then does nothing.
      Column column = ( e.Data.GetData( typeof( Column ) ) ?? e.Data.GetData( typeof( DataBoundColumn ) ) ) as Column;
      this.GroupBy( column );
    }

    internal void GroupBy( Column column )
    {
      DetailGrid grid = this.ParentGrid;
      MasterGrid rootGrid = this.GetRootGrid();

      if( ( column == null ) || ( grid == null ) || ( rootGrid == null ) )
        return;

      foreach( Group template in grid.GroupTemplates )
      {
        // A field already grouped by is not added again.
        if( template.GroupBy == column.FieldName )
          return;
      }

      this.InsertGroupCore( grid, -1, column.FieldName );
    }

    /// <summary>
    /// Groups the grid by one more field, at index among its group templates (-1: last).
    /// </summary>
    protected virtual void InsertGroupCore( DetailGrid detailGrid, int index, string fieldName )
    {
      Group group = this.GroupTemplate.CreateGroupTemplate( fieldName );

      // An index out of range, including -1, appends the group as the last level.
      if( ( index < 0 ) || ( index > detailGrid.GroupTemplates.Count ) )
        detailGrid.GroupTemplates.Add( group );
      else
        detailGrid.GroupTemplates.Insert( index, group );

      this.UpdateGrouping( detailGrid );
    }

    /// <summary>
    /// Moves the group template at index to insertAt.
    /// </summary>
    protected virtual void MoveGroupCore( DetailGrid detailGrid, int index, int insertAt )
    {
      Group group = detailGrid.GroupTemplates[ index ];
      detailGrid.GroupTemplates.Remove( group );

      // Removing the group shifts later indexes down by one: moving 0 to 3 in [A,B,C] gives
      // [B,C,A].
      if( insertAt > index )
        insertAt--;

      // Clamped so an insertAt past the end appends.
      detailGrid.GroupTemplates.Insert( Math.Min( insertAt, detailGrid.GroupTemplates.Count ), group );
      this.UpdateGrouping( detailGrid );
    }

    /// <summary>
    /// Ungroups the grid by the group template at index.
    /// </summary>
    protected virtual void RemoveGroupCore( DetailGrid detailGrid, int index )
    {
      detailGrid.GroupTemplates.Remove( detailGrid.GroupTemplates[ index ] );
      this.UpdateGrouping( detailGrid );
    }

    private void UpdateGrouping( DetailGrid detailGrid )
    {
      MasterGrid rootGrid = detailGrid.GetRootGrid();

      // Regrouping is done by the root grid; a grid outside one is left as is.
      if( rootGrid != null )
        rootGrid.UpdateGrouping();
    }

    private static readonly object CellBackColorPropertyKey = new object();
    private static readonly object CellForeColorPropertyKey = new object();
    private static readonly object CellFontPropertyKey = new object();
    private static readonly object CellLayoutPropertyKey = new object();

    private Group m_groupTemplate; // = null
  }
}
