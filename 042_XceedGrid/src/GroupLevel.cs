/*
 * Holds one grouping level's settings for a DetailGrid: its sort direction, and a side-margin
 * width and GroupByRow title. The width and title can be overridden per level and otherwise fall
 * back to the Group template's defaults. Changing the sort direction asks the parent grid to
 * resort from the template's level. A Hashtable records which DetailGrids are not yet sorted at
 * this level; a grid missing from it counts as sorted, and the table is dropped once it empties.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Xml.Serialization;
using Xceed.Utils.Collections;
using Xceed.Utils.XmlSerialization;

namespace Xceed.Grid
{
  internal class GroupLevel
  {
    /// <summary>
    /// Arguments are checked before any field is set. A level with SortDirection.None marks the
    /// parent grid sorted; any other direction registers it as unsorted.
    /// </summary>
    public GroupLevel( DetailGrid parentGrid, Group groupTemplate, int groupLevel, SortDirection sortDirection )
    {
      if( groupLevel < 0 )
        throw new ArgumentOutOfRangeException( "groupLevel", groupLevel, "The group level must be greater than or equal to 0." );

      if( parentGrid == null )
        throw new ArgumentNullException( "parentGrid" );

      if( groupTemplate == null )
        throw new ArgumentNullException( "groupTemplate" );

      m_groupTemplate = groupTemplate;
      m_sortDirection = sortDirection;
      m_parentGrid = parentGrid;
      this.SetIsSorted( parentGrid, sortDirection == SortDirection.None );

      // To check if SideMargin width and Title changed since their value
      // are not persisted in the object model.
      if( m_groupTemplate.IsGroupByRowTitleDefined )
        this.GroupByRowTitle = m_groupTemplate.GroupByRowTitle;

      if( m_groupTemplate.SideMargin.IsWidthDefined )
        this.GroupSideMarginWidth = m_groupTemplate.SideMargin.Width;
    }

    /// <summary>
    /// Copies overrides and sort direction from another level without validation. The unsorted-grid
    /// table is not copied, so the new level reports every grid as sorted.
    /// </summary>
    public GroupLevel( GroupLevel template, DetailGrid parentGrid, Group groupTemplate )
    {
      m_parentGrid = parentGrid;
      m_groupTemplate = groupTemplate;
      m_sortDirection = template.m_sortDirection;
      m_groupSideMarginWidth = template.m_groupSideMarginWidth;
      m_groupSideMarginWidthIsDefined = template.m_groupSideMarginWidthIsDefined;
      m_groupByRowTitle = template.m_groupByRowTitle;
      m_groupByRowTitleIsDefined = template.m_groupByRowTitleIsDefined;
    }

    public SortDirection SortDirection
    {
      get
      {
        return m_sortDirection;
      }
      // Assigning the current value is a no-op; a real change stores it first so the resort sees
      // the new direction.
      set
      {
        if( m_sortDirection == value )
          return;

        m_sortDirection = value;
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

    /// <summary>
    /// The setter always marks the width defined, even when it equals the template's default. Only
    /// ResetGroupMarginWidth brings back the fallback to DefaultWidth.
    /// </summary>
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

    public void ResetGroupMarginWidth()
    {
      m_groupSideMarginWidthIsDefined = false;
    }

    /// <summary>
    /// Defined-flag scheme like the margin width, falling back to the template's
    /// DefaultGroupByRowTitle. A defined null title is returned as null.
    /// </summary>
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

    /// <summary>
    /// Only presence in the table matters, since stored values are always false. An absent table
    /// means every grid is sorted.
    /// </summary>
    internal bool GetIsSorted( DetailGrid detailGrid )
    {
      if( m_sorted == null )
        return true;

      return ( m_sorted[ detailGrid ] == null );
    }

    /// <summary>
    /// Marking sorted removes the grid and frees the table when it empties; marking unsorted
    /// creates the table on demand. For example, with grids A and B both unsorted, SetIsSorted(A,
    /// true) leaves one entry, and SetIsSorted(B, true) sets the table back to null.
    /// </summary>
    internal void SetIsSorted( DetailGrid detailGrid, bool value )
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

    private SortDirection m_sortDirection;
    private Group m_groupTemplate;
    private DetailGrid m_parentGrid;

    private string m_groupByRowTitle;
    private int m_groupSideMarginWidth;

    /// <summary>
    /// Keys are DetailGrid instances that still need sorting at this level; null when there are
    /// none.
    /// </summary>
    private Hashtable m_sorted;

    private bool m_groupSideMarginWidthIsDefined;
    private bool m_groupByRowTitleIsDefined;
  }
}
