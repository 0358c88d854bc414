using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// What groups and grids share: header rows, a body (sub-groups, or the sorted data rows), footer
  /// rows, a side margin, the collapsed state and the statistics over their data rows.
  /// </summary>
  public abstract class GroupBase : VisualGridElement
  {
    #region Report style

    [Browsable( false )]
    public new Xceed.Grid.Reporting.GroupReportStyle ReportStyle
    {
      get { return ( Xceed.Grid.Reporting.GroupReportStyle )( ( GridElement )this ).ReportStyle; }
    }

    internal override Xceed.Grid.Reporting.GridElementReportStyle CreateReportStyle()
    {
      return new Xceed.Grid.Reporting.GroupReportStyle();
    }

    #endregion

    protected GroupBase()
    {
      // Each list is created with this group as its owner, so the lists can report changes back to
      // it.
      m_headerRows = new RowList( this, StructuredListType.Header );
      m_footerRows = new RowList( this, StructuredListType.Footer );
      m_groups = new ReadOnlyGroupList( this );
      m_sortedDataRows = new ReadOnlyDataRowList( this );
    }

    /// <summary>
    /// Header and footer rows are recreated through CreateInstance, so the copy never shares rows
    /// with the template; sub-groups and data rows are not copied and start empty.
    /// </summary>
    protected GroupBase( GroupBase template )
      : base( template )
    {
      m_headerRows = new RowList( this, StructuredListType.Header );
      m_footerRows = new RowList( this, StructuredListType.Footer );
      m_groups = new ReadOnlyGroupList( this );
      m_sortedDataRows = new ReadOnlyDataRowList( this );

      foreach( Row row in template.m_headerRows )
        m_headerRows.Add( row.CreateInstance() );

      foreach( Row row in template.m_footerRows )
        m_footerRows.Add( row.CreateInstance() );

      m_collapsed = template.m_collapsed;
    }

    #region Rows

    [Category( "Layout" )]
    [Description( "The rows shown above the body of the group." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList HeaderRows
    {
      get { return m_headerRows; }
    }

    [Category( "Layout" )]
    [Description( "The rows shown below the body of the group." )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public RowList FooterRows
    {
      get { return m_footerRows; }
    }

    /// <summary>
    /// The sub-groups of the group (empty when the body holds data rows).
    /// </summary>
    [Browsable( false )]
    public ReadOnlyGroupList Groups
    {
      get { return m_groups; }
    }

    internal ReadOnlyGroupList GroupsCore
    {
      get { return m_groups; }
    }

    internal ReadOnlyDataRowList SortedDataRowsCore
    {
      get { return m_sortedDataRows; }
    }

    /// <summary>
    /// The data rows of the group in display order; with recursive, those of the sub-groups too.
    /// </summary>
    public ReadOnlyDataRowList GetSortedDataRows( bool recursive )
    {
      // A group without sub-groups already holds all its data rows, so the recursive walk is
      // skipped.
      if( !recursive || ( m_groups.Count == 0 ) )
        return new ReadOnlyDataRowList( this, m_sortedDataRows.Items );

      ArrayList rows = new ArrayList();
      this.CollectSortedDataRows( rows );
      return new ReadOnlyDataRowList( this, rows );
    }

    /// <summary>
    /// Depth-first: only groups without sub-groups add rows, in sub-group order, so the result
    /// matches display order.
    /// </summary>
    internal void CollectSortedDataRows( ArrayList rows )
    {
      if( m_groups.Count == 0 )
      {
        rows.AddRange( m_sortedDataRows.Items );
        return;
      }

      foreach( Group group in m_groups )
        group.CollectSortedDataRows( rows );
    }

    public int GetSortedDataRowCount( bool recursive )
    {
      if( !recursive || ( m_groups.Count == 0 ) )
        return m_sortedDataRows.Count;

      int count = 0;

      foreach( Group group in m_groups )
        count += group.GetSortedDataRowCount( true );

      return count;
    }

    /// <summary>
    /// Called when a row list of the group changes: the grid lays out again.
    /// </summary>
    internal virtual void OnStructureChanged()
    {
      // A detail grid lays itself out; a group asks its parent grid, and nothing happens while
      // there is none.
      DetailGrid grid = ( this as DetailGrid ) ?? this.ParentGrid;

      if( grid != null )
        grid.UpdateRectangles();
    }

    #endregion

    #region Structure

    /// <summary>
    /// The group or grid above this one.
    /// </summary>
    [Browsable( false )]
    public abstract GroupBase ParentGroup { get; }

    /// <summary>
    /// The list that holds the group (its parent's groups, its parent row's detail grids).
    /// </summary>
    [Browsable( false )]
    public abstract IStructuredList ContainingList { get; }

    [Browsable( false )]
    public abstract GroupMargin SideMargin { get; }

    public override GridElement AmbientParent
    {
      get { return this.ParentGroup; }
    }

    /// <summary>
    /// The lists of the group in display order: header rows, body, footer rows.
    /// </summary>
    internal virtual ArrayList GetLists()
    {
      // Always three lists; the body is either the sub-groups or the data rows, never both.
      ArrayList lists = new ArrayList( 3 );
      lists.Add( m_headerRows );

      if( m_groups.Count > 0 )
        lists.Add( m_groups );
      else
        lists.Add( m_sortedDataRows );

      lists.Add( m_footerRows );
      return lists;
    }

    internal IStructuredList GetFirstList( bool includeEmpty, bool paintableOnly )
    {
      return this.GetNextList( null, includeEmpty, paintableOnly );
    }

    internal IStructuredList GetNextList( IStructuredList list, bool includeEmpty, bool paintableOnly )
    {
      ArrayList lists = this.GetLists();
      // A null list starts at the first one, and so does a list not found, since IndexOf gives -1.
      int index = ( list == null ) ? -1 : lists.IndexOf( list );

      for( int i = index + 1; i < lists.Count; i++ )
      {
        IStructuredList next = ( IStructuredList )lists[ i ];

        // Unless includeEmpty is set, empty lists are skipped; null means no list follows.
        if( includeEmpty || ( next.Count > 0 ) )
          return next;
      }

      return null;
    }

    internal IStructuredList GetPreviousList( IStructuredList list, bool includeEmpty, bool paintableOnly )
    {
      ArrayList lists = this.GetLists();
      // A null list starts at the last one; a list not found gives -1, the loop never runs and
      // null is returned.
      int index = ( list == null ) ? lists.Count : lists.IndexOf( list );

      for( int i = index - 1; i >= 0; i-- )
      {
        IStructuredList previous = ( IStructuredList )lists[ i ];

        if( includeEmpty || ( previous.Count > 0 ) )
          return previous;
      }

      return null;
    }

    internal IStructuredList GetLastList( bool includeEmpty, bool paintableOnly )
    {
      return this.GetPreviousList( null, includeEmpty, paintableOnly );
    }

    /// <summary>
    /// The rows the group shows, in display order, with those of its sub-groups and detail grids.
    /// </summary>
    internal virtual void CollectDisplayRows( ArrayList rows, bool paintableOnly )
    {
      // Collapsing hides only the body; header and footer rows are still collected.
      bool collapsed = this.Collapsed;

      foreach( Row row in m_headerRows )
      {
        if( !paintableOnly || row.Paintable )
          rows.Add( row );
      }

      if( !collapsed )
      {
        if( m_groups.Count > 0 )
        {
          foreach( Group group in m_groups )
            group.CollectDisplayRows( rows, paintableOnly );
        }
        else
        {
          foreach( DataRow row in m_sortedDataRows )
          {
            if( !paintableOnly || row.Paintable )
              rows.Add( row );

            // Each data row's detail grids come right after it, so details show directly below
            // their master row.
            if( row.HasDetailGridsCreated || ( ( row.ParentGrid != null ) && row.ParentGrid.HaveDetailGrids ) )
            {
              foreach( DetailGrid detailGrid in row.GetDetailGridsCore() )
                detailGrid.CollectDisplayRows( rows, paintableOnly );
            }
          }
        }
      }

      foreach( Row row in m_footerRows )
      {
        if( !paintableOnly || row.Paintable )
          rows.Add( row );
      }
    }

    internal Row GetLastRow( RowState rowState, ref int groupLevel )
    {
      ArrayList rows = new ArrayList();
      this.CollectDisplayRows( rows, ( rowState & RowState.Paintable ) != 0 );
      return ( rows.Count == 0 ) ? null : ( Row )rows[ rows.Count - 1 ];
    }

    internal Row GetFirstRow( RowState rowState, ref int index )
    {
      ArrayList rows = new ArrayList();
      this.CollectDisplayRows( rows, ( rowState & RowState.Paintable ) != 0 );
      index = 0;
      return ( rows.Count == 0 ) ? null : ( Row )rows[ 0 ];
    }

    /// <summary>
    /// The group's level among its grid's group levels (0 for a first-level group, -1 for a grid).
    /// </summary>
    public int Level
    {
      // A grid has depth 0, so Level -1; a first-level group has depth 1, so Level 0.
      get { return this.GetDepth() - 1; }
    }

    /// <summary>
    /// How deep the group is under its grid (0 for a grid, 1 for a first-level group...).
    /// </summary>
    internal int GetDepth()
    {
      int depth = 0;

      // Counts Group links up to the first non-group; a group under a group under a grid gives 2.
      for( GroupBase group = this; group is Group; group = group.ParentGroup )
        depth++;

      return depth;
    }

    #endregion

    #region Collapsed

    [Category( "Appearance" )]
    [Description( "Indicates if the group is collapsed: only its rows that stay visible when collapsed show." )]
    public bool Collapsed
    {
      get { return m_collapsed; }
      set
      {
        // Assigning the current value neither lays out again nor raises CollapsedChanged.
        if( m_collapsed == value )
          return;

        m_collapsed = value;
        // Layout is updated before the event, so handlers already see the new rectangles.
        this.OnStructureChanged();
        this.OnCollapsedChanged( EventArgs.Empty );
      }
    }

    internal bool InternalCollapsed
    {
      get { return m_collapsed; }
    }

    public event EventHandler CollapsedChanged
    {
      add { this.AddHandler( GroupBase.CollapsedChangedEventKey, value ); }
      remove { this.RemoveHandler( GroupBase.CollapsedChangedEventKey, value ); }
    }

    protected virtual void OnCollapsedChanged( EventArgs e )
    {
      this.RaiseEvent( GroupBase.CollapsedChangedEventKey, e );
    }

    public void Expand()
    {
      this.Collapsed = false;
    }

    public void Collapse()
    {
      this.Collapsed = true;
    }

    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      return base.GetPaintableAssumingParentIsPaintable();
    }

    #endregion

    #region Statistics

    /// <summary>
    /// A statistic over the values of a column in the data rows of the group (or of its ancestor
    /// at groupLevel when given): Sum, Count, Average, Minimum, Maximum, variance, deviation and
    /// means. Null values are skipped; Count counts the non-null values.
    /// </summary>
    internal object GetStatFunctionPreciseResult( StatFunction function, Type dataType, string columnName, int groupLevel )
    {
      GroupBase group = this;

      if( groupLevel >= 0 )
      {
        // Walks up until the depth is at most groupLevel: 0 reaches the grid, 1 the first-level
        // group.
        while( ( group != null ) && ( group.GetDepth() > groupLevel ) )
          group = group.ParentGroup;

        // Without such an ancestor the group itself is used.
        if( group == null )
          group = this;
      }

      ArrayList values = new ArrayList();

      foreach( DataRow row in group.GetSortedDataRows( true ) )
      {
        // Rows lacking the column are skipped, as are null and DBNull values.
        Cell cell = row.Cells[ columnName ];

        if( cell == null )
          continue;

        object value = cell.Value;

        if( ( value != null ) && ( value != DBNull.Value ) )
          values.Add( value );
      }

      return GroupBase.ComputeStat( function, values );
    }

    /// <summary>
    /// The statistic converted to the result type (an overflow throws OverflowException).
    /// </summary>
    internal object GetStatFunctionResult( StatFunction function, Type resultDataType, string fieldName, int runningStatGroupLevel )
    {
      object result = this.GetStatFunctionPreciseResult( function, resultDataType, fieldName, runningStatGroupLevel );

      if( ( result == null ) || ( resultDataType == null ) || resultDataType.IsInstanceOfType( result ) )
        return result;

      // A nullable result type converts to its underlying type, with the invariant culture.
      Type targetType = Nullable.GetUnderlyingType( resultDataType ) ?? resultDataType;

      // Object targets and non-IConvertible results are returned unchanged.
      if( ( targetType == typeof( object ) ) || !( result is IConvertible ) )
        return result;

      return Convert.ChangeType( result, targetType, CultureInfo.InvariantCulture );
    }

    internal static object ComputeStat( StatFunction function, ArrayList values )
    {
      switch( function )
      {
        case StatFunction.Count:
        case StatFunction.RunningCount:
          // On an empty set Count gives 0 and Sum 0; every other function gives null.
          return values.Count;

        case StatFunction.Minimum:
        case StatFunction.Maximum:
        {
          object result = null;

          foreach( object value in values )
          {
            if( result == null )
            {
              result = value;
              continue;
            }

            // The first value wins ties, since only a strictly smaller or greater one replaces it.
            int comparison = Column.CompareData( null, value, result );

            if( ( function == StatFunction.Minimum ) ? ( comparison < 0 ) : ( comparison > 0 ) )
              result = value;
          }

          return result;
        }

        case StatFunction.Sum:
        case StatFunction.RunningSum:
        {
          // The sum stays exact in decimal unless a double or float is present: {1.1m, 2} gives
          // 3.1m, {1.1m, 2.5d} gives a double. An empty set gives 0m.
          if( GroupBase.AllDecimal( values ) )
          {
            decimal sum = 0m;

            foreach( object value in values )
              sum += Convert.ToDecimal( value, CultureInfo.InvariantCulture );

            return sum;
          }

          double total = 0d;

          foreach( object value in values )
            total += Convert.ToDouble( value, CultureInfo.InvariantCulture );

          return total;
        }

        case StatFunction.Average:
        {
          if( values.Count == 0 )
            return null;

          if( GroupBase.AllDecimal( values ) )
          {
            decimal sum = 0m;

            foreach( object value in values )
              sum += Convert.ToDecimal( value, CultureInfo.InvariantCulture );

            // Decimal division: {1m, 2m} gives 1.5m.
            return sum / values.Count;
          }

          double total = 0d;

          foreach( object value in values )
            total += Convert.ToDouble( value, CultureInfo.InvariantCulture );

          return total / values.Count;
        }

        case StatFunction.Variance:
        case StatFunction.VariancePopulation:
        case StatFunction.StandardDeviation:
        case StatFunction.StandardDeviationPopulation:
        {
          bool population = ( function == StatFunction.VariancePopulation ) || ( function == StatFunction.StandardDeviationPopulation );
          int n = values.Count;

          // A sample needs at least two values, a population at least one. For {2, 4, 6}: mean 4,
          // squares 8, sample variance 4 (deviation 2), population variance about 2.667.
          if( ( n == 0 ) || ( ( n == 1 ) && !population ) )
            return null;

          double mean = 0d;

          foreach( object value in values )
            mean += Convert.ToDouble( value, CultureInfo.InvariantCulture );

          mean /= n;

          double squares = 0d;

          foreach( object value in values )
          {
            double delta = Convert.ToDouble( value, CultureInfo.InvariantCulture ) - mean;
            squares += delta * delta;
          }

          double variance = squares / ( population ? n : n - 1 );

          if( ( function == StatFunction.StandardDeviation ) || ( function == StatFunction.StandardDeviationPopulation ) )
            return Math.Sqrt( variance );

          return variance;
        }

        case StatFunction.GeometricMean:
        {
          if( values.Count == 0 )
            return null;

          double logSum = 0d;

          // Averaging logarithms: {2, 8} gives exp((ln 2 + ln 8) / 2) = 4.
          foreach( object value in values )
            logSum += Math.Log( Convert.ToDouble( value, CultureInfo.InvariantCulture ) );

          return Math.Exp( logSum / values.Count );
        }

        case StatFunction.HarmonicMean:
        {
          if( values.Count == 0 )
            return null;

          double inverseSum = 0d;

          foreach( object value in values )
            inverseSum += 1d / Convert.ToDouble( value, CultureInfo.InvariantCulture );

          // {1, 4} gives 2 / (1 + 0.25) = 1.6.
          return values.Count / inverseSum;
        }

        case StatFunction.Median:
        {
          if( values.Count == 0 )
            return null;

          ArrayList sorted = new ArrayList( values );
          // Sorted with the same comparison as Minimum and Maximum.
          sorted.Sort( new DataComparer() );
          int middle = sorted.Count / 2;

          // An odd count returns the middle value as stored; an even count averages the two middle
          // values as a double: {1, 3, 5, 7} gives 4.0.
          if( ( sorted.Count % 2 ) == 1 )
            return sorted[ middle ];

          return ( Convert.ToDouble( sorted[ middle - 1 ], CultureInfo.InvariantCulture ) + Convert.ToDouble( sorted[ middle ], CultureInfo.InvariantCulture ) ) / 2d;
        }

        case StatFunction.Mode:
        {
          Hashtable counts = new Hashtable();
          object mode = null;
          int best = 0;

          foreach( object value in values )
          {
            int count = ( counts.Contains( value ) ? ( int )counts[ value ] : 0 ) + 1;
            counts[ value ] = count;

            // Strictly greater, so on ties the value that reached the count first wins: {a, b, b,
            // a} gives b.
            if( count > best )
            {
              best = count;
              mode = value;
            }
          }

          return mode;
        }
      }

      // Functions not handled above give null.
      return null;
    }

    private static bool AllDecimal( ArrayList values )
    {
      foreach( object value in values )
      {
        // Only double and float force the double path; all other types go through
        // Convert.ToDecimal.
        if( ( value is double ) || ( value is float ) )
          return false;
      }

      return true;
    }

    private class DataComparer : IComparer
    {
      public int Compare( object x, object y )
      {
        return Column.CompareData( null, x, y );
      }
    }

    /// <summary>
    /// The statistics are computed on demand: nothing is cached, so there is nothing to reset
    /// beyond repainting the rows that show them.
    /// </summary>
    internal void ResetStatFunctionsFromThisGroupOn()
    {
      // Header and footer rows of every ancestor up to the grid are repainted, since their
      // statistics include this group's rows.
      for( GroupBase group = this; group != null; group = group.ParentGroup )
      {
        foreach( Row row in group.m_headerRows )
          row.Invalidate();

        foreach( Row row in group.m_footerRows )
          row.Invalidate();
      }
    }

    #endregion

    #region Accessibility

    [Browsable( false )]
    public string AccessibleName
    {
      get
      {
        object value = this.GetPropertyValue( GroupBase.AccessibleNamePropertyKey );
        // Unset, the name is generated from the type name; a stored null is returned as null.
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : GridElement.GenerateAccessibleName( this.GetType().Name );
      }
      set { this.SetPropertyValue( GroupBase.AccessibleNamePropertyKey, value ); }
    }

    [Browsable( false )]
    public string AccessibleDescription
    {
      get
      {
        object value = this.GetPropertyValue( GroupBase.AccessibleDescriptionPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : string.Empty;
      }
      set { this.SetPropertyValue( GroupBase.AccessibleDescriptionPropertyKey, value ); }
    }

    [Browsable( false )]
    public string AccessibleDefaultActionDescription
    {
      get
      {
        object value = this.GetPropertyValue( GroupBase.AccessibleDefaultActionDescriptionPropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : string.Empty;
      }
      set { this.SetPropertyValue( GroupBase.AccessibleDefaultActionDescriptionPropertyKey, value ); }
    }

    public event QueryAccessibilityHelpEventHandler QueryAccessibilityHelp
    {
      add { this.AddHandler( GroupBase.QueryAccessibilityHelpEventKey, value ); }
      remove { this.RemoveHandler( GroupBase.QueryAccessibilityHelpEventKey, value ); }
    }

    protected internal virtual void OnQueryAccessibilityHelp( QueryAccessibilityHelpEventArgs e )
    {
      this.RaiseEvent( GroupBase.QueryAccessibilityHelpEventKey, e );
    }

    #endregion

    /// <summary>
    /// Identity-only keys for the event and property stores; only the reference matters.
    /// </summary>
    private static readonly object CollapsedChangedEventKey = new object();
    private static readonly object AccessibleNamePropertyKey = new object();
    private static readonly object AccessibleDescriptionPropertyKey = new object();
    private static readonly object AccessibleDefaultActionDescriptionPropertyKey = new object();
    private static readonly object QueryAccessibilityHelpEventKey = new object();

    private RowList m_headerRows;
    private RowList m_footerRows;
    private ReadOnlyGroupList m_groups;
    private ReadOnlyDataRowList m_sortedDataRows;
    private bool m_collapsed; // = false
  }
}
