using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
  /// <summary>
  /// A group of data rows sharing the value of a column (GroupBy). The groups a grid shows are
  /// created by UpdateGrouping from the grid's group templates (GroupTemplates): one template per
  /// level, each group a copy of its level's template with its own key.
  /// </summary>
  public class Group : GroupBase
  {
    public Group()
    {
      m_sideMargin = new GroupSideMargin();
      m_sideMargin.SetParentGroup( this );
    }

    public Group( string groupBy )
      : this()
    {
      this.GroupBy = groupBy;
    }

    protected Group( Group template )
      : base( template )
    {
      m_groupBy = template.m_groupBy;
      m_sideMargin = template.m_sideMargin.CreateInstance( this );
      m_groupTemplate = template;
    }

    /// <summary>
    /// A group of the grid made from this template.
    /// </summary>
    protected internal virtual Group CreateInstance()
    {
      return new Group( this );
    }

    #region Grouping

    [Category( "Data" )]
    [Description( "The field name of the column whose values group the data rows." )]
    public string GroupBy
    {
      get { return m_groupBy; }
      set { m_groupBy = ( value == null ) ? string.Empty : value; }
    }

    public void ResetGroupBy()
    {
      this.GroupBy = string.Empty;
    }

    /// <summary>
    /// The value the data rows of the group share.
    /// </summary>
    [Browsable( false )]
    public object Key
    {
      get { return m_key; }
    }

    /// <summary>
    /// The grouping level of the group (0 for the first level).
    /// </summary>
    [Browsable( false )]
    public int Level
    {
      get
      {
        if( m_groupTemplate != null )
          return m_groupTemplate.Level;

        if( m_templateParentGrid != null )
          return m_templateParentGrid.GroupTemplates.IndexOf( this );

        return m_level;
      }
    }

    [Category( "Appearance" )]
    [Description( "The title of the group, shown by its group manager row." )]
    public string Title
    {
      get
      {
        object value = this.GetPropertyValue( Group.TitlePropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( string )value;

        // The key as text: the group manager row's title format adds the column title
        // ("%ColumnTitle% : %GroupTitle% - %DataRowCount% item(s)").
        return ( m_key == null ) ? string.Empty : m_key.ToString();
      }
      set
      {
        this.SetPropertyValue( Group.TitlePropertyKey, value );
        this.Invalidate();
      }
    }

    private string GetColumnTitle()
    {
      DetailGrid grid = this.ParentGrid;

      if( ( grid == null ) || ( m_groupBy.Length == 0 ) )
        return m_groupBy;

      Column column = grid.Columns[ m_groupBy ];
      return ( column == null ) ? m_groupBy : column.Title;
    }

    [Category( "Appearance" )]
    [Description( "The text that stands for the group in the group-by row." )]
    public string GroupByRowTitle
    {
      get
      {
        object value = this.GetPropertyValue( Group.GroupByRowTitlePropertyKey );
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( string )value : this.DefaultGroupByRowTitle;
      }
      set { this.SetPropertyValue( Group.GroupByRowTitlePropertyKey, value ); }
    }

    internal string DefaultGroupByRowTitle
    {
      get { return this.GetColumnTitle(); }
    }

    [Browsable( false )]
    public bool IsGroupByRowTitleDefined
    {
      get { return this.IsPropertyDefined( Group.GroupByRowTitlePropertyKey ); }
    }

    public void ResetGroupByRowTitle()
    {
      this.RemovePropertyValue( Group.GroupByRowTitlePropertyKey );
    }

    #endregion

    #region Structure

    internal void SetTemplateParentGrid( DetailGrid grid )
    {
      m_templateParentGrid = grid;
    }

    internal Group GroupTemplate
    {
      get { return m_groupTemplate; }
    }

    /// <summary>
    /// A new group template for a grid, grouping by groupBy, made from this one (a GroupByRow's
    /// GroupTemplate): its settings, rows and side margin follow this template's.
    /// </summary>
    internal Group CreateGroupTemplate( string groupBy )
    {
      Group group = new Group( groupBy );
      group.SetTemplate( this );
      group.m_sideMargin = m_sideMargin.CreateInstance( group );

      foreach( Row row in this.HeaderRows )
        group.HeaderRows.Add( row.CreateInstance() );

      foreach( Row row in this.FooterRows )
        group.FooterRows.Add( row.CreateInstance() );

      return group;
    }

    internal void Initialize( DetailGrid parentGrid, GroupBase parentGroup, ReadOnlyGroupList containingList, object key, int level )
    {
      m_parentGrid = parentGrid;
      m_parentGroup = parentGroup;
      m_containingList = containingList;
      m_key = key;
      m_level = level;
    }

    public override DetailGrid ParentGrid
    {
      get { return m_parentGrid ?? m_templateParentGrid; }
    }

    public override GroupBase ParentGroup
    {
      get { return m_parentGroup; }
    }

    public override IStructuredList ContainingList
    {
      get { return m_containingList; }
    }

    public override GroupMargin SideMargin
    {
      get { return m_sideMargin; }
    }

    public override void BringIntoView()
    {
      if( this.HeaderRows.Count > 0 )
        this.HeaderRows[ 0 ].BringIntoView();
    }

    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      return ( m_containingList != null ) && base.GetPaintableAssumingParentIsPaintable() && ( ( m_parentGroup == null ) || !m_parentGroup.Collapsed );
    }

    /// <summary>
    /// Called when the data rows of the group change: its header and footer rows recompute what
    /// they show.
    /// </summary>
    protected virtual void OnDataRowsChanged( EventArgs e )
    {
      foreach( Row row in this.HeaderRows )
        row.OnSiblingDataRowsChanged( e );

      foreach( Row row in this.FooterRows )
        row.OnSiblingDataRowsChanged( e );
    }

    internal void InvokeOnDataRowsChanged()
    {
      this.OnDataRowsChanged( EventArgs.Empty );

      foreach( Group group in this.GroupsCore )
        group.InvokeOnDataRowsChanged();
    }

    internal override GridElementAccessibleObject CreateAccessibilityInstance()
    {
      return new GroupAccessibleObject( this );
    }

    #endregion

    private static readonly object TitlePropertyKey = new object();
    private static readonly object GroupByRowTitlePropertyKey = new object();

    private string m_groupBy = string.Empty;
    private object m_key; // = null
    private int m_level; // = 0
    private GroupMargin m_sideMargin;
    private Group m_groupTemplate; // = null
    private DetailGrid m_templateParentGrid; // = null
    private DetailGrid m_parentGrid; // = null
    private GroupBase m_parentGroup; // = null
    private ReadOnlyGroupList m_containingList; // = null
  }
}
