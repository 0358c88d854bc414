using System;
using System.ComponentModel;
using System.Drawing;

namespace Xceed.Grid
{
  /// <summary>
  /// The band on the left of a group or grid: the row selector pane of a grid, the indentation of
  /// a group, the expand area of a detail grid. Its width is set or default.
  /// </summary>
  public abstract class GroupMargin : VisualGridElement
  {
    /// <summary>
    /// Parameterless constructor: no parent group until SetParentGroup is called, so ParentGrid
    /// stays null.
    /// </summary>
    protected GroupMargin()
    {
    }

    protected GroupMargin( GroupMargin template, GroupBase parentGroup )
      : base( template )
    {
      // The width and other styled values come from the template; the parent group is only the one
      // passed in.
      m_parentGroup = parentGroup;
    }

    protected internal abstract GroupMargin CreateInstance( GroupBase parentGroup );

    [Browsable( false )]
    public GroupBase ParentGroup
    {
      get { return m_parentGroup; }
    }

    internal void SetParentGroup( GroupBase parentGroup )
    {
      m_parentGroup = parentGroup;
    }

    public override DetailGrid ParentGrid
    {
      get
      {
        if( m_parentGroup == null )
          return null;

        // The margin of a detail grid belongs to that grid itself; the margin of a group belongs
        // to the grid holding the group.
        return ( m_parentGroup as DetailGrid ) ?? m_parentGroup.ParentGrid;
      }
    }

    public override GridElement AmbientParent
    {
      get { return m_parentGroup; }
    }

    public override void BringIntoView()
    {
      if( m_parentGroup != null )
        m_parentGroup.BringIntoView();
    }

    [Category( "Layout" )]
    [Description( "The width of the margin." )]
    public int Width
    {
      get
      {
        object value = this.GetPropertyValue( GroupMargin.WidthPropertyKey );
        // An unset width reads as DefaultWidth (18 here, 14 for a group side margin) and is not
        // stored.
        return ( value != GridElementBase.PropertyNotSetObject ) ? ( int )value : this.DefaultWidth;
      }
      set
      {
        // A negative width is rejected before anything is stored or raised.
        if( value < 0 )
          throw new ArgumentOutOfRangeException( "value", value, "The width cannot be negative." );

        // Store, then raise WidthChanged, then re-lay out the parent grid; without a parent grid
        // only the first two happen.
        this.SetPropertyValue( GroupMargin.WidthPropertyKey, value );
        this.RaiseEvent( GroupMargin.WidthChangedEventKey, EventArgs.Empty );

        DetailGrid grid = this.ParentGrid;

        if( grid != null )
          grid.UpdateRectangles();
      }
    }

    protected internal virtual int DefaultWidth
    {
      get { return 18; }
    }

    [Browsable( false )]
    public bool IsWidthDefined
    {
      get { return this.IsPropertyDefined( GroupMargin.WidthPropertyKey ); }
    }

    public void ResetWidth()
    {
      this.RemovePropertyValue( GroupMargin.WidthPropertyKey );
      // WidthChanged is raised even when no width was defined.
      this.RaiseEvent( GroupMargin.WidthChangedEventKey, EventArgs.Empty );
    }

    public event EventHandler WidthChanged
    {
      add { this.AddHandler( GroupMargin.WidthChangedEventKey, value ); }
      remove { this.RemoveHandler( GroupMargin.WidthChangedEventKey, value ); }
    }

    private static readonly object WidthChangedEventKey = new object();

    /// <summary>
    /// Showing or hiding a margin (the row selector pane) changes the layout.
    /// </summary>
    protected override void OnVisibleChanged( EventArgs e )
    {
      base.OnVisibleChanged( e );

      DetailGrid grid = this.ParentGrid;

      if( grid != null )
        grid.UpdateRectangles();
    }

    private static readonly object WidthPropertyKey = new object();

    private GroupBase m_parentGroup; // = null
  }

  /// <summary>
  /// The side margin of a group: the indentation of its rows.
  /// </summary>
  internal class GroupSideMargin : GroupMargin
  {
    public GroupSideMargin()
    {
    }

    protected GroupSideMargin( GroupSideMargin template, GroupBase parentGroup )
      : base( template, parentGroup )
    {
    }

    protected internal override GroupMargin CreateInstance( GroupBase parentGroup )
    {
      return new GroupSideMargin( this, parentGroup );
    }

    protected internal override int DefaultWidth
    {
      // Group indentation is narrower than the default margin: 14 instead of 18.
      get { return 14; }
    }
  }
}
