/*
 * Column manager cell for the design surface that shows a small floating selection tab above
 * itself when the mouse enters. The tab lets the user select either the column component or the
 * cell component through the grid editor. The tab is a SelectionTab window owned by the grid's
 * form. A static field records which tab is the current one across all these cells, so entering
 * one cell hides the tab of the previous one. The cell's mouse handlers place, show and hide the
 * tab. The tab's own events select components and set the editor's highlight, and a right-button
 * press opens the editor's context menu on release.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Xceed.Grid.Design
{
  internal class ColumnManagerCellEditor : ColumnManagerCell
  {
    public ColumnManagerCellEditor()
      : base()
    {
    }

    public ColumnManagerCellEditor( string name )
      : base( name )
    {
    }

    protected internal ColumnManagerCellEditor( Column parentColumn )
      : base( parentColumn )
    {
    }

    protected ColumnManagerCellEditor( ColumnManagerCellEditor template )
      : base( ( ColumnManagerCell )template )
    {
    }

    /// <summary>
    /// Copies made through CreateInstance stay ColumnManagerCellEditor instances and keep the tab
    /// behaviour.
    /// </summary>
    protected override Cell CreateInstance()
    {
      return new ColumnManagerCellEditor( this );
    }

    /// <summary>
    /// Tab window for this cell, created on first hover and rebuilt by SetSelectionTab.
    /// </summary>
    private SelectionTab m_selectionTab;
    /// <summary>
    /// Set on tab mouse-down when a right-button press selected something; read on mouse-up to
    /// decide whether to open the context menu.
    /// </summary>
    private bool m_popContextMenu;
    /// <summary>
    /// Shared by all instances: the tab that was last positioned for display, used to hide another
    /// cell's tab when the mouse reaches this cell.
    /// </summary>
    private static SelectionTab s_currentSelectionTab;

    /// <summary>
    /// Pixels by which the tab overlaps the top of the cell: with a tab 20 pixels tall and a cell
    /// top at screen y 100, the tab's Top is 100 - 20 + 4 = 84.
    /// </summary>
    private const int VerticalOverlapping = 4;
    private const int DistanceBetweenTabs = 2;

    /// <summary>
    /// One image gives a column-only tab and two images give column then cell, matching tab indices
    /// 0 and 1 in the tab event handlers. If the old tab was current, the new one takes over as
    /// current.
    /// </summary>
    public void SetSelectionTab( bool columnOnly )
    {
      bool tabIsActive = false;
      if( m_selectionTab != null )
      {
        if( s_currentSelectionTab == m_selectionTab )
        {
          tabIsActive = true;
        }

        // Handlers are detached from the old instance before it is disposed and the field is
        // replaced.
        this.SubscribeToEvents( false );
        m_selectionTab.Dispose();
        m_selectionTab = null;
      }

      if( this.GridControl != null )
      {
        m_selectionTab = new SelectionTab( this.GridControl.FindForm() );
        m_selectionTab.ToolTips = new string[] { "Select the column", "Select the column manager cell" };
        // Using the same color for BackColor and TransparencyKey makes the tab's background
        // transparent, so only the images show.
        m_selectionTab.BackColor = Color.Red;
        m_selectionTab.TransparencyKey = Color.Red;
        m_selectionTab.DistanceBetweenTabs = DistanceBetweenTabs;

        if( columnOnly )
        {
          // Bitmaps are loaded from resources embedded under this type's namespace.
          m_selectionTab.Images = new Image[]
          {
            new Bitmap( this.GetType(), "Bitmaps.SelectColumn.bmp" )
          };
        }
        else
        {
          m_selectionTab.Images = new Image[]
          {
            new Bitmap( this.GetType(), "Bitmaps.SelectColumn.bmp" ),
            new Bitmap( this.GetType(), "Bitmaps.SelectCell.bmp" )
          };
        }

        this.SubscribeToEvents( true );

        if( tabIsActive )
        {
          s_currentSelectionTab = m_selectionTab;
        }
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( m_selectionTab != null )
        m_selectionTab.HideWindow( false );

      base.OnMouseDown( e );
    }

    protected override void OnMouseEnter( System.EventArgs e )
    {
      // The tab is shown only if the grid has at least one column. That is the detail grid mapped
      // from this editor grid, or the persisted GridControl when no detail grid is mapped.
      DetailGrid detailGrid = ( DetailGrid )this.ParentGridEditor.GetComponentOfEditor( this.ParentGrid );

      if( ( ( ( detailGrid != null ) && ( detailGrid.Columns.Count > 0 ) ) ) || ( ( detailGrid == null ) && ( ParentGridEditor.PersistedGridControl.Columns.Count > 0 ) ) )
      {
        // The tab is placed again when it does not exist yet, is hidden, or is not the current
        // tab; a visible current tab is left where it is.
        if( ( ( m_selectionTab == null ) || !( m_selectionTab.Visible ) ) || ( m_selectionTab != s_currentSelectionTab ) )
        {
          if( ( s_currentSelectionTab != null ) && ( s_currentSelectionTab != m_selectionTab ) )
            s_currentSelectionTab.HideWindow( false );

          // A cell with no matching component gets the column-only tab, because there is no cell
          // component to select.
          if( m_selectionTab == null )
            this.SetSelectionTab( this.ParentGridEditor.GetComponentOfEditor( this ) == null );

          Rectangle rectToScreen = this.RectangleToScreen( this.ClientRectangle );

          m_selectionTab.Top = ( rectToScreen.Top - m_selectionTab.Height ) + VerticalOverlapping;
          m_selectionTab.Left = rectToScreen.Left;

          s_currentSelectionTab = m_selectionTab;
        }

        // The tab appears only when no mouse button is held, so it stays hidden during drags.
        if( Control.MouseButtons == MouseButtons.None )
          m_selectionTab.ShowWindow();
      }

      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( System.EventArgs e )
    {
      base.OnMouseLeave( e );

      if( m_selectionTab != null )
        m_selectionTab.HideWindow( true );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      //Update Tab position in case the form has moved.
      if( ( m_selectionTab != null ) && ( !m_selectionTab.IsVisible ) && ( e.Button == MouseButtons.None ) )
      {
        Rectangle rectToScreen = this.RectangleToScreen( this.ClientRectangle );

        m_selectionTab.Top = ( rectToScreen.Top - m_selectionTab.Height ) + VerticalOverlapping;
        m_selectionTab.Left = rectToScreen.Left;

        if( e.Button == MouseButtons.None )
          m_selectionTab.ShowWindow();
      }
    }

    /// <summary>
    /// Walks up the parent controls from the grid until it finds a GridControlEditor; returns null
    /// when there is none or the cell has no grid.
    /// </summary>
    private GridControlEditor ParentGridEditor
    {
      get
      {
        Control ctl = this.GridControl;
        while( ( ctl != null ) && ( !( ctl is GridControlEditor ) ) )
        {
          ctl = ctl.Parent;
        }

        return ctl as GridControlEditor;
      }
    }

    /// <summary>
    /// Unsubscribing must target the same tab instance that was subscribed, which is why
    /// SetSelectionTab calls this before it replaces m_selectionTab.
    /// </summary>
    private void SubscribeToEvents( bool subscribe )
    {
      if( subscribe )
      {
        m_selectionTab.TabMouseDown += new TabEventHandler( this.m_selectionTab_TabMouseDown );
        m_selectionTab.TabMouseUp += new TabEventHandler( this.m_selectionTab_TabMouseUp );
        m_selectionTab.TabMouseEnter += new TabEventHandler( this.m_selectionTab_TabMouseEnter );
        m_selectionTab.TabMouseLeave += new TabEventHandler( this.m_selectionTab_TabMouseLeave );
      }
      else
      {
        m_selectionTab.TabMouseDown -= new TabEventHandler( this.m_selectionTab_TabMouseDown );
        m_selectionTab.TabMouseUp -= new TabEventHandler( this.m_selectionTab_TabMouseUp );
        m_selectionTab.TabMouseEnter -= new TabEventHandler( this.m_selectionTab_TabMouseEnter );
        m_selectionTab.TabMouseLeave -= new TabEventHandler( this.m_selectionTab_TabMouseLeave );
      }
    }

    private void m_selectionTab_TabMouseDown( object sender, TabEventArgs e )
    {
      // Reset on each press, so the context menu follows only the press that just happened.
      m_popContextMenu = false;

      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor == null )
        return;

      switch( e.TabIndex )
      {
        case 0:
          { //Select Column
            Column column = null;
            if( !gridEditor.IsMasterGrid( this.ParentGrid ) )
            { //This is part of a global cell, we must select the grid wide column, not the local one.
              DetailGrid detailGridTemplate = gridEditor.GetGlobalIDEDetailGridTemplate( this.ParentGrid );
              // The grid-wide column is found in the persisted template by the FieldName of this
              // cell's column.
              column = ( ( DetailGrid )gridEditor.GetComponentOfEditor( detailGridTemplate ) ).Columns[ this.ParentColumn.FieldName ];
            }
            else
            {
              column = ( Column )gridEditor.GetComponentOfEditor( this.ParentColumn );
            }

            if( column != null )
            {
              // The context-menu flag is set only when a component was actually selected.
              m_popContextMenu = e.MouseButton == MouseButtons.Right;
              gridEditor.SelectComponent( column, false );
            }
          }
          break;
        case 1:
          { //Select Cell
            Cell cell = gridEditor.GetComponentOfEditor( this ) as Cell;
            if( cell != null )
            {
              m_popContextMenu = e.MouseButton == MouseButtons.Right;
              gridEditor.SelectComponent( cell, false );
            }
          }
          break;
      }
    }

    private void m_selectionTab_TabMouseUp( object sender, TabEventArgs e )
    {
      // The tab hides on release, before any context menu opens.
      m_selectionTab.HideWindow( false );

      if( m_popContextMenu )
      {
        GridControlEditor gridEditor = this.ParentGridEditor;
        if( gridEditor != null )
          gridEditor.ShowContextMenu();
      }
    }

    private void m_selectionTab_TabMouseEnter( object sender, TabEventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor == null )
        return;

      // The highlight follows the tab under the mouse: the column for tab 0, this cell for tab 1;
      // leaving any tab clears it.
      switch( e.TabIndex )
      {
        case 0:
          gridEditor.HighlightedElement = this.ParentColumn;
          break;
        case 1:
          gridEditor.HighlightedElement = this;
          break;
      }
    }

    private void m_selectionTab_TabMouseLeave( object sender, TabEventArgs e )
    {
      GridControlEditor gridEditor = this.ParentGridEditor;
      if( gridEditor == null )
        return;

      gridEditor.HighlightedElement = null;
    }
  }
}
