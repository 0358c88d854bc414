using System.Windows.Forms;
using System.ComponentModel;

namespace Xceed.Grid.Design
{
  /// <summary>
  /// Live detail grid shown inside the editor; it mirrors a persisted DetailGrid, and changes made
  /// here are copied onto that persisted template.
  /// </summary>
  internal class DetailGridEditor : DetailGrid
  {
    private DetailGrid m_persistedDetailGridTemplate;
    private DetailGrid m_originalIDEDetailGridTemplate;

    public DetailGridEditor( DetailGrid persistedDetailGridTemplate )
    {
      m_persistedDetailGridTemplate = persistedDetailGridTemplate;
    }

    /// <summary>
    /// Clones take the persisted template from the grid they copy, so every clone reports the same
    /// persisted component.
    /// </summary>
    protected DetailGridEditor( DetailGridEditor originalDetailGridTemplate, DetailGrid synchronizationRoot )
      : base( originalDetailGridTemplate, synchronizationRoot )
    {
      if( m_originalIDEDetailGridTemplate == null )
      {
        m_originalIDEDetailGridTemplate = originalDetailGridTemplate;
      }

      m_persistedDetailGridTemplate = originalDetailGridTemplate.PersistedDetailGridTemplate;

      // Replace the "mouse down/up/enter/leave" event handlers created for the "SideMargin" of the
      // DetailGrid object through the base class 
      // ( Xceed.Grid.DetailGrid( originalDetailGridTemplate, synchronizationRoot ) )
      // by event handlers that will do specific things for the forms designer.
      base.GroupingUpdated += IDEDetailGridEditor_GroupingUpdated;
      // The base constructor hooked the original template's margin handlers; they are removed
      // before the designer handlers are added so each event runs only the designer version.
      base.SideMargin.MouseDown -= originalDetailGridTemplate.Margin_MouseDown;
      base.SideMargin.MouseUp -= originalDetailGridTemplate.Margin_MouseUp;
      base.SideMargin.MouseEnter -= originalDetailGridTemplate.Margin_MouseEnter;
      base.SideMargin.MouseLeave -= originalDetailGridTemplate.Margin_MouseLeave;
      base.SideMargin.DoubleClick -= originalDetailGridTemplate.Margin_DoubleClick;

      base.SideMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      base.SideMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      base.SideMargin.MouseEnter += new System.EventHandler( this.Margin_MouseEnter );
      base.SideMargin.MouseLeave += new System.EventHandler( this.Margin_MouseLeave );
      base.SideMargin.DoubleClick += new System.EventHandler( Margin_DoubleClick );

      base.TopMargin.MouseDown -= originalDetailGridTemplate.Margin_MouseDown;
      base.TopMargin.MouseUp -= originalDetailGridTemplate.Margin_MouseUp;
      base.TopMargin.MouseEnter -= originalDetailGridTemplate.Margin_MouseEnter;
      base.TopMargin.MouseLeave -= originalDetailGridTemplate.Margin_MouseLeave;
      base.TopMargin.DoubleClick -= originalDetailGridTemplate.Margin_DoubleClick;

      base.TopMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      base.TopMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      base.TopMargin.MouseEnter += new System.EventHandler( this.Margin_MouseEnter );
      base.TopMargin.MouseLeave += new System.EventHandler( this.Margin_MouseLeave );
      base.TopMargin.DoubleClick += new System.EventHandler( Margin_DoubleClick );

      base.BottomMargin.MouseDown -= originalDetailGridTemplate.Margin_MouseDown;
      base.BottomMargin.MouseUp -= originalDetailGridTemplate.Margin_MouseUp;
      base.BottomMargin.MouseEnter -= originalDetailGridTemplate.Margin_MouseEnter;
      base.BottomMargin.MouseLeave -= originalDetailGridTemplate.Margin_MouseLeave;
      base.BottomMargin.DoubleClick -= originalDetailGridTemplate.Margin_DoubleClick;

      base.BottomMargin.MouseDown += new MouseEventHandler( this.Margin_MouseDown );
      base.BottomMargin.MouseUp += new MouseEventHandler( this.Margin_MouseUp );
      base.BottomMargin.MouseEnter += new System.EventHandler( this.Margin_MouseEnter );
      base.BottomMargin.MouseLeave += new System.EventHandler( this.Margin_MouseLeave );
      base.BottomMargin.DoubleClick += new System.EventHandler( Margin_DoubleClick );

      // Add an event for the SortedColumns property.
      base.SortedColumnsChanged -= DetailGrid_SortedColumnsChanged;
      // Removed first so the handler is never attached twice.
      base.SortedColumnsChanged += DetailGrid_SortedColumnsChanged;
    }

    protected override DetailGrid CreateInstance( DetailGrid synchronizationRoot )
    {
      return new DetailGridEditor( this, synchronizationRoot );
    }

    public DetailGrid PersistedDetailGridTemplate
    {
      get
      {
        return m_persistedDetailGridTemplate;
      }
    }

    public System.ComponentModel.Design.IDesignerHost DesignerHost
    {
      get
      {
        return this.ParentGridEditor.DesignerHost;
      }
    }

    protected void DetailGrid_SortedColumnsChanged( object sender, System.EventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      // Skipped while the editor is raising its own change notifications or still loading, so
      // loading or echoed changes are not copied back and logged again.
      if( ( gridEditor.InComponentChanged ) || ( !gridEditor.LoadCompleted ) )
        return;

      // This event is raise when the SortedColumnsChanged event is raised. At the same time, a
      // OnComponentChanging is called on the component. Since this one is called only when a PropertyChangedNotify is called,
      // the editor never knows that property has changed. Since the deserialization/serialization of sorted columns
      // depends on this property's value, we must force a notify of this property.
      System.ComponentModel.MemberDescriptor pd = TypeDescriptor.GetProperties( this.PersistedDetailGridTemplate )["SortedColumns"];
      if( pd != null )
      {
        // Changing and Changed wrap the copy so the designer sees the SortedColumns change and
        // serializes it and records undo.
        gridEditor.ComponentChangeService.OnComponentChanging( this.PersistedDetailGridTemplate, pd );

        // BeginInit/EndInit batch the clear-and-refill so the persisted grid does not re-sort on
        // each added column; finally keeps EndInit running even if the copy throws.
        this.PersistedDetailGridTemplate.BeginInit();
        try
        {
          this.PersistedDetailGridTemplate.SortedColumns.Clear();

          System.Collections.IEnumerator enumerator = this.SortedColumns.GetEnumerator();
          while( enumerator.MoveNext() )
          {
            Column col = ( Column )(enumerator.Current);
            // Columns are matched by FieldName; a sorted column with no persisted match is left
            // out of the persisted sort.
            Column persistedCol = this.PersistedDetailGridTemplate.Columns[ col.FieldName ];
            if( persistedCol != null )
            {
              this.PersistedDetailGridTemplate.SortedColumns.Add( persistedCol, ( col.SortDirection == SortDirection.Ascending ) );
            }
          }
        }
        finally
        {
          this.PersistedDetailGridTemplate.EndInit();
        }

        gridEditor.ComponentChangeService.OnComponentChanged( this.PersistedDetailGridTemplate, pd, null, null );
      }
    }

    /// <summary>
    /// Called when the mouse button is double-clicked on the side.
    /// </summary>
    private void Margin_DoubleClick( object sender, System.EventArgs e )
    {
      GridControlEditor editor = this.ParentGridEditor;
      if( editor != null )
      {
        // Double-clicking a margin runs the default action of the persisted template's designer.
        System.ComponentModel.Design.IDesigner gridDesigner = editor.DesignerHost.GetDesigner( this.PersistedDetailGridTemplate );
        if( gridDesigner != null )
        {
          gridDesigner.DoDefaultAction();
        }
      }
    }

    /// <summary>
    /// Manages the MouseDown event on each margin (including the side) of the
    /// DetailGrid.
    /// </summary>
    private void Margin_MouseDown( object sender, MouseEventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
      {
        gridEditor.SelectComponent( m_persistedDetailGridTemplate, false );
      }
    }

    /// <summary>
    /// Manages the MouseUp event on each margin (including the side) of the
    /// DetailGrid.
    /// </summary>
    private void Margin_MouseUp( object sender, MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Right )
      {
        GridControlEditor gridEditor = this.ParentGridEditor;
        if( gridEditor != null )
        {
          gridEditor.ShowContextMenu();
        }
      }
    }

    /// <summary>
    /// Manage the MouseEnter event on each margin (including the side) of the
    /// DetailGrid.
    /// </summary>
    private void Margin_MouseEnter( object sender, System.EventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
      {
        gridEditor.ShowGridSelectionGlyph();
        gridEditor.SetTooltip( m_persistedDetailGridTemplate, false );
        gridEditor.HighlightedElement = this.PersistedDetailGridTemplate;
      }
    }

    /// <summary>
    /// Manage the MouseLeave event on each margin (including the side) of the
    /// DetailGrid.
    /// </summary>
    private void Margin_MouseLeave( object sender, System.EventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor != null )
      {
        gridEditor.HideGridSelectionGlyph();
        gridEditor.SetTooltip( string.Empty );
        gridEditor.HighlightedElement = null;
      }
    }

    private GridControlEditor ParentGridEditor
    {
      get
      {
        Control parent = this.GridControl;
        while( ( parent != null ) && ( !( parent is GridControlEditor ) ) )
          parent = parent.Parent;

        return parent as GridControlEditor;
      }
    }

    /// <summary>
    /// Walks only the first group at each level and sets its title from the data type of its
    /// grouping column; groups with no matching column keep their title.
    /// </summary>
    private void IDEDetailGridEditor_GroupingUpdated( object sender, System.EventArgs e )
    {
      Group group = null;

      if( this.Groups.Count > 0 )
      {
        group = this.Groups[ 0 ];
      }

      while( group != null )
      {
        Column column = this.Columns[ group.GroupBy ];

        if( column != null )
        {
          group.Title = new DataTypeConverter().ConvertTo( column.DataType, typeof( string ) ) as string;
        }

        if( group.Groups.Count > 0 )
        {
          group = group.Groups[ 0 ];
        }
        else
        {
          group = null;
        }
      }
    }
  }
}
