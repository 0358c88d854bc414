/*
 * Holds one grouping level's settings for a detail grid: a sort direction, plus a group-by-row
 * title and side margin width that fall back to the group template's defaults until set. Changing
 * the sort direction asks the parent grid to resort groups at the template's level. Unsorted
 * detail grids are tracked in a table that holds only unsorted grids, so a missing table or entry
 * means sorted.
 */
using System;
using System.Collections;
using Xceed.Utils.Converters;

namespace Xceed.Grid
{
  /// <exclude/>
  internal class GroupLevel
  {
    #region Public Constructors

    public GroupLevel( Xceed.Grid.DetailGrid parentGrid, Group groupTemplate, int groupLevel, Xceed.Grid.SortDirection sortDirection )
    {
      if( groupLevel < 0 )
        throw new System.ArgumentOutOfRangeException( "groupLevel", groupLevel, "The group level must be greater than or equal to 0." );
      if( parentGrid == null )
        throw new System.ArgumentNullException( "parentGrid" );
      if( groupTemplate == null )
        throw new System.ArgumentNullException( "groupTemplate" );

      m_groupTemplate      = groupTemplate;      
      m_sortDirection      = sortDirection;
      m_parentGrid         = parentGrid;
      // A direction of None marks the parent grid sorted. Any other direction records it as
      // unsorted.
      this.SetIsSorted( parentGrid, ( sortDirection == Xceed.Grid.SortDirection.None ) );

      // Only values the template explicitly defines are copied. Undefined ones keep following the
      // template defaults through the getters.
      if( m_groupTemplate.IsGroupByRowTitleDefined )
        this.GroupByRowTitle = m_groupTemplate.GroupByRowTitle;

      if( m_groupTemplate.SideMargin.IsWidthDefined )
        this.GroupSideMarginWidth = m_groupTemplate.SideMargin.Width;
    }

    /// <summary>
    /// Copies the direction, values and defined flags from another level but attaches them to a new
    /// grid and template. The sorted table is not copied, so GetIsSorted reports true for every
    /// grid.
    /// </summary>
    public GroupLevel( GroupLevel template, Xceed.Grid.DetailGrid parentGrid, Group groupTemplate )
    {
      m_parentGrid = parentGrid;
      m_groupTemplate = groupTemplate;

      m_sortDirection = template.m_sortDirection;
      m_groupSideMarginWidth = template.m_groupSideMarginWidth;
      m_groupSideMarginWidthIsDefined = template.m_groupSideMarginWidthIsDefined;
      m_groupByRowTitle = template.m_groupByRowTitle;
      m_groupByRowTitleIsDefined = template.m_groupByRowTitleIsDefined;
    }

    #endregion

    #region public properties

    public Xceed.Grid.SortDirection SortDirection
    {
      get
      {
        return m_sortDirection;
      }
      set
      {
        if( m_sortDirection == value )
          return;

        m_sortDirection = value;

        // Reached only on an actual change, because the equality check above returns first.
        m_parentGrid.ResortGroups( m_groupTemplate.Level, true );
      }
    }
    public string GroupBy
    {
      get
      { 
        return m_groupTemplate.GroupBy;
      }
    }
    public int GroupSideMarginWidth
    {
      get
      {
        if( m_groupSideMarginWidthIsDefined )
          return m_groupSideMarginWidth;
        
        return m_groupTemplate.SideMargin.DefaultWidth;
      }
      set
      {
        m_groupSideMarginWidthIsDefined = true;
        m_groupSideMarginWidth = value;
      }
    }
    public bool IsGroupMarginWidthDefined
    {
      get
      {
        return m_groupSideMarginWidthIsDefined;
      }
    }
    /// <summary>
    /// Clears only the flag. The stored width remains but is ignored, so the getter returns the
    /// template's DefaultWidth again.
    /// </summary>
    public void ResetGroupMarginWidth()
    {
      m_groupSideMarginWidthIsDefined = false;
    }
    public string GroupByRowTitle
    {
      get
      {
        if( m_groupByRowTitleIsDefined )
          return m_groupByRowTitle;

        return m_groupTemplate.DefaultGroupByRowTitle;
      }
      set
      {
        m_groupByRowTitleIsDefined = true;
        m_groupByRowTitle = value;
      }
    }
    public bool IsGroupByRowTitleDefined
    {
      get
      {
        return m_groupByRowTitleIsDefined;
      }
    }
    public void ResetGroupByRowTitle()
    {
      m_groupByRowTitleIsDefined = false;
    }
    #endregion

    #region internal methods

    internal bool GetIsSorted( Xceed.Grid.DetailGrid detailGrid )
    {
      if( m_sorted == null )
        return true;
      // Example: after SetIsSorted(g, false), this returns false for g. After SetIsSorted(g,
      // true), g's entry is removed, and if it was the last entry, the table is removed too.
      return ( m_sorted[ detailGrid ] == null ) ;
    }
    internal void SetIsSorted( Xceed.Grid.DetailGrid detailGrid, bool value )
    {
      if( value )
      {
        if( m_sorted != null )
        {
          m_sorted.Remove( detailGrid );
          if( m_sorted.Count == 0 )
            m_sorted = null;
        }
      }
      else
      {
        if( m_sorted == null )
          m_sorted = new Hashtable();
        m_sorted[ detailGrid ] = false;
      }
    }
    #endregion

    #region fields

    private Xceed.Grid.SortDirection m_sortDirection;

    private Group m_groupTemplate;
    private DetailGrid m_parentGrid;

    private string  m_groupByRowTitle;
    private int m_groupSideMarginWidth;

    /// <summary>
    /// Keyed by DetailGrid. Holds false for each grid marked unsorted and is null whenever empty.
    /// </summary>
    private Hashtable m_sorted;

    private bool m_groupSideMarginWidthIsDefined;
    private bool m_groupByRowTitleIsDefined;
    #endregion
  }
}
