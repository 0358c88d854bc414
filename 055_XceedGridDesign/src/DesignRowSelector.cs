/*
 * Design-time row selector that passes its mouse events to the GridControlEditor found above the
 * grid in the control tree. Pressing the mouse records the point, captures the mouse and selects
 * the row's component. Moving more than 3 pixels while pressed starts a drag through the editor.
 * Releasing clears that state and, in the default state, opens the context menu on a right click.
 * For data rows in a grid that has data row styles, a floating SelectionTab is shown beside the
 * selector, and clicking it selects the grid's DataRowTemplate. A static field records which
 * selector's tab is showing, so that showing another one hides it first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;


namespace Xceed.Grid.Design
{
  internal class DesignRowSelector : RowSelector
  {
    public DesignRowSelector()
    {
    }

    /// <summary>
    /// The factory is overridden so that selectors made from this template for other rows are still
    /// DesignRowSelector and keep the design-time mouse handling.
    /// </summary>
    protected override RowSelector CreateInstance( Row parentRow )
    {
      return new DesignRowSelector( this, parentRow );
    }

    protected DesignRowSelector( DesignRowSelector template, Row parentRow )
      : base( template, parentRow )
    {
    }

    /// <summary>
    /// Walks the Parent chain up from the GridControl and stops at the first GridControlEditor. It
    /// returns null when no ancestor is one.
    /// </summary>
    protected GridControlEditor ParentGridEditor
    {
      get
      {
        Control parent = this.GridControl;
        while( ( parent != null ) && ( !( parent is GridControlEditor ) ) )
          parent = parent.Parent;

        return parent as GridControlEditor;
      }
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      // Any visible selection tab is hidden before the press is handled.
      if( m_selectionTab != null )
        m_selectionTab.HideWindow( false );

      // Only the PositioningPosition state goes to the base handler. Any other press arms a
      // possible drag instead.
      if( this.MouseState == RowSelectorMouseState.PositioningPosition )
      {
        base.OnMouseDown( e );
      }
      else
      {
        // The recorded point arms drag detection in OnMouseMove. Capturing the mouse keeps move
        // and up events coming here even after the pointer leaves the selector.
        m_beginDragPosition = new Point( e.X, e.Y );
        this.Capture = true;

        if( this.ParentGridEditor != null )
        {
          // The row's component is selected only when the editor maps the row to one and that
          // component still exists among the grid element components.
          IComponent selectedComponent = this.ParentGridEditor.GetComponentOfEditor( this.Row );

          if( selectedComponent != null )
          {
            if( this.ParentGridEditor.GridElementComponentExist( selectedComponent ) )
              this.ParentGridEditor.SelectComponent( selectedComponent, false );
          }
        }
      }
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      // Resetting to Point.Empty disarms drag detection, because OnMouseMove treats Point.Empty as
      // "no press pending".
      m_beginDragPosition = Point.Empty;
      this.Capture = false;

      // In the default state a right click opens the editor's context menu and the base handler is
      // skipped. Every other state goes to the base handler.
      if( this.MouseState == RowSelectorMouseState.Default )
      {
        if( ( e.Button == MouseButtons.Right ) && ( this.ParentGridEditor != null ) )
        {
          this.ParentGridEditor.ShowContextMenu();
        }
      }
      else
      {
        base.OnMouseUp( e );
      }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      // When no button is held, each move refreshes the selection tab's position and visibility.
      if( e.Button == MouseButtons.None )
        this.ShowSelectionTab();

      // With no press pending, the base handler gets the move. For a data row this happens only
      // while the DataRowTemplate component still exists in the grid.
      if( m_beginDragPosition == Point.Empty )
      {
        // The Datarow object cannot be moved into the grid through drag and drop in the
        // design host, so forget about this.
        if( this.Row is DataRow )
        {
          if( this.ParentGridEditor.GridElementComponentExist( this.ParentGridEditor.PersistedGridControl.DataRowTemplate ) )
            base.OnMouseMove( e );
        }
        else
        {
          base.OnMouseMove( e );
        }
      }
      else if( ( Math.Abs( e.X - m_beginDragPosition.X ) > 3 ) || ( Math.Abs( e.Y - m_beginDragPosition.Y ) > 3 ) )
      {
        // The armed point is cleared before BeginDrag, so later moves during the same press don't
        // start a second drag.
        m_beginDragPosition = Point.Empty;
        this.ParentGridEditor.BeginDrag( this.Row );
      }
    }

    protected override void OnMouseEnter( EventArgs e )
    {
      // Entering shows the glyph and the tab, sets a tooltip that depends on whether the row is a
      // data row, and then highlights the row.
      this.ParentGridEditor.ShowGridSelectionGlyph();
      this.ShowSelectionTab();

      // The Datarow object cannot be moved into the grid through drag and drop in the
      // design host, so forget about this.
      if( this.Row is DataRow )
      {
        // This text says data rows cannot be moved, which matches the DataRow check in
        // OnMouseMove.
        this.ParentGridEditor.SetTooltip( "The RowSelectors are used to manage the rows in the grid." + Environment.NewLine
                                        + "You can : " + Environment.NewLine
                                        + "  • Select and resize each row using its corresponding RowSelector (the data rows cannot be moved)" + Environment.NewLine
                                        + "  • Show/Hide the RowSelectors by setting the Visible property of the " + Environment.NewLine
                                        + "         RowSelectorPane to false" + Environment.NewLine + Environment.NewLine
                                        + "Note that if you use data row styles and you resize one data row, all the data rows " + Environment.NewLine
                                        + "(data row styles) will be resized accordingly." );
      }
      else
      {
        this.ParentGridEditor.SetTooltip( "The RowSelectors are used to manage the rows in the grid." + Environment.NewLine
                                        + "You can : " + Environment.NewLine
                                        + "  • Select, move and resize each row using its corresponding RowSelector" + Environment.NewLine
                                        + "  • Hide the RowSelectors by setting the Visible property of the " + Environment.NewLine
                                        + "         RowSelectorPane to false" );
      }

      // The row is highlighted only when its component still exists in the grid.
      IComponent selectedComponent = this.ParentGridEditor.GetComponentOfEditor( this.Row );

      if( selectedComponent != null )
      {
        if( this.ParentGridEditor.GridElementComponentExist( selectedComponent ) )
          this.ParentGridEditor.HighlightedElement = this.Row;
      }

      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( EventArgs e )
    {
      // Undoes what OnMouseEnter set: the glyph, the tooltip and the highlighted element.
      if( this.ParentGridEditor != null )
      {
        this.ParentGridEditor.HideGridSelectionGlyph();
        this.ParentGridEditor.SetTooltip( string.Empty );
        this.ParentGridEditor.HighlightedElement = null;
      }

      if( m_selectionTab != null )
        m_selectionTab.HideWindow( true );

      base.OnMouseLeave( e );
    }

    /// <summary>
    /// Returns at once unless the row is a DataRow whose parent grid has at least one data row
    /// template style. Otherwise it creates the tab on first use, makes it the shared current tab,
    /// and places it beside the selector.
    /// </summary>
    private void ShowSelectionTab()
    {
      // Only for DataRow, since they are the only ones supporting style.
      if( !( this.Row is DataRow ) || ( ( ( GridElement )this.Row ).ParentGrid.DataRowTemplateStyles.Count <= 0 ) )
        return;

      // The shared tab is switched when this selector has no tab yet, its tab is hidden, or
      // another selector's tab is the current one.
      if( ( m_selectionTab == null ) || ( !m_selectionTab.Visible ) || ( m_selectionTab != s_currentSelectionTab ) )
      {
        if( s_currentSelectionTab != m_selectionTab )
        {
          s_currentSelectionTab.HideWindow( false );
        }

        if( m_selectionTab == null )
        {
          // The tab is built only once per selector and belongs to the grid's form. Its three
          // handlers are therefore attached only once.
          m_selectionTab = new SelectionTab( this.GridControl.FindForm() );
          m_selectionTab.ToolTips = new string[] { "Select the datarow template" };
          m_selectionTab.Images = new Image[] { new Bitmap( this.GetType(), "Bitmaps.SelectDataRow.bmp" ) };

          m_selectionTab.TabMouseDown += new TabEventHandler( this.m_selectionTab_TabMouseDown );
          m_selectionTab.TabMouseEnter += new TabEventHandler( this.m_selectionTab_TabMouseEnter );
          m_selectionTab.TabMouseLeave += new TabEventHandler( this.m_selectionTab_TabMouseLeave );
        }

        s_currentSelectionTab = m_selectionTab;
      }

      // The tab's top lines up with the selector in screen coordinates, and its right edge
      // overlaps the selector by OLE_OVERLAPPING pixels. For example, with the selector's left
      // edge at 100 and a tab 20 wide, Left = 100 - 20 + 4 = 84.
      Rectangle screenRectangle = this.RectangleToScreen( this.ClientRectangle );

      m_selectionTab.Top = screenRectangle.Top;
      m_selectionTab.Left = screenRectangle.Left - m_selectionTab.Width + OLE_OVERLAPPING;

      // NOTE: We only want to show the SelectionTab when the mouse buttons are 
      //       released and not when we are in the middle of a drag-and-drop!
      if( Control.MouseButtons == MouseButtons.None )
        m_selectionTab.ShowWindow();
    }

    /// <summary>
    /// A click on the tab selects the DataRowTemplate. For the master grid it comes from
    /// PersistedGridControl. For a detail grid it comes from the DetailGrid component that the
    /// editor maps the row's parent grid to.
    /// </summary>
    private void m_selectionTab_TabMouseDown( object sender, TabEventArgs e )
    {
      m_selectionTab.HideWindow( false );

      if( this.ParentGridEditor.IsMasterGrid( ( ( GridElement )this.Row ).ParentGrid ) )
      {
        this.ParentGridEditor.SelectComponent( this.ParentGridEditor.PersistedGridControl.DataRowTemplate, false );
      }
      else
      {
        DetailGrid parentDetailGrid = null;

        parentDetailGrid = this.ParentGridEditor.GetComponentOfEditor( ( ( GridElement )this.Row ).ParentGrid ) as DetailGrid;
        this.ParentGridEditor.SelectComponent( parentDetailGrid.DataRowTemplate, false );
      }
    }

    private void m_selectionTab_TabMouseEnter( object sender, TabEventArgs e )
    {
      // While the pointer is over the tab, the DataRowTemplate of the row's own parent grid is
      // highlighted.
      this.ParentGridEditor.HighlightedElement = ( ( GridElement )this.Row ).ParentGrid.DataRowTemplate;
    }

    private void m_selectionTab_TabMouseLeave( object sender, TabEventArgs e )
    {
      this.ParentGridEditor.HighlightedElement = null;
    }

    /// <summary>
    /// Point.Empty means no press is pending a drag.
    /// </summary>
    private Point m_beginDragPosition = Point.Empty;
    private SelectionTab m_selectionTab = null;

    /// <summary>
    /// This field is shared by every DesignRowSelector and holds the tab that was shown last.
    /// </summary>
    private static SelectionTab s_currentSelectionTab = null;

    private const int OLE_OVERLAPPING = 4;
  }
}
