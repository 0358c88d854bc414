using System;
using System.ComponentModel;

namespace Xceed.Grid
{
  /// <summary>
  /// What a press on a row selector does (RowSelector.MouseState).
  /// </summary>
  public enum RowSelectorMouseState
  {
    Default = 0,
    Interactive = 1,
    PositioningPosition = 2,
  }

  public abstract partial class Row
  {
    [Description( "Raised when the Height of the row is set or reset." )]
    public event EventHandler HeightChanged
    {
      add { this.AddHandler( Row.HeightChangedEventKey, value ); }
      remove { this.RemoveHandler( Row.HeightChangedEventKey, value ); }
    }

    /// <summary>
    /// The site of the row when a designer hosts it as a component.
    /// </summary>
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public ISite Site
    {
      get { return ( ( IComponent )this ).Site; }
    }

    private static readonly object HeightChangedEventKey = new object();
  }

  public partial class DetailGrid
  {
    [Description( "Raised when the grid groups its data rows again (UpdateGrouping)." )]
    public event EventHandler GroupingUpdated
    {
      add { this.AddHandler( DetailGrid.GroupingUpdatedEventKey, value ); }
      remove { this.RemoveHandler( DetailGrid.GroupingUpdatedEventKey, value ); }
    }

    [Description( "Raised when the sorted columns of the grid change." )]
    public event EventHandler SortedColumnsChanged
    {
      add { this.AddHandler( DetailGrid.SortedColumnsChangedEventKey, value ); }
      remove { this.RemoveHandler( DetailGrid.SortedColumnsChangedEventKey, value ); }
    }

    /// <summary>
    /// Groups the data rows of this grid again by its group templates (after they changed).
    /// </summary>
    public void UpdateGrouping()
    {
      this.UpdateSortAndGrouping();
      this.RaiseEvent( DetailGrid.GroupingUpdatedEventKey, EventArgs.Empty );
    }

    private static readonly object GroupingUpdatedEventKey = new object();
    private static readonly object SortedColumnsChangedEventKey = new object();
  }
}
