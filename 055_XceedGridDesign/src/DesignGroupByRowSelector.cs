/*
 * Row selector for design-time rows that selects the row's component on a press. Once the pointer
 * moves more than 3 pixels while pressed, it starts a drag through the grid editor. While the
 * mouse hovers it shows the grid selection glyph, a tooltip and a highlight. It finds the
 * GridControlEditor by walking up the parent controls from the grid, and in interactive mode it
 * leaves presses to the base selector.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace Xceed.Grid.Design
{
  internal class DesignGroupByRowSelector : RowSelector
  {
    /// <summary>
    /// Press position for a possible drag; Point.Empty means no press is pending.
    /// </summary>
    Point m_beginDragPosition = Point.Empty;

    public DesignGroupByRowSelector()
    {
    }

    protected override RowSelector CreateInstance( Row parentRow )
    {
      return new DesignGroupByRowSelector( this, parentRow );
    }

    protected DesignGroupByRowSelector( DesignGroupByRowSelector template, Row parentRow )
      : base( template, parentRow )
    {
    }

    protected GridControlEditor ParentGridEditor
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

    protected override void OnMouseDown( MouseEventArgs mouseArgs )
    {
      // In interactive mode the base selector handles the press, and no drag or selection starts
      // here.
      if( this.MouseState == RowSelectorMouseState.Interactive )
      {
        base.OnMouseDown( mouseArgs );
        return;
      }

      m_beginDragPosition = new Point( mouseArgs.X, mouseArgs.Y );
      // Capturing the mouse keeps moves and the release coming to this selector outside its
      // bounds, so the drag threshold and the reset still apply.
      base.Capture = true;

      //Select the row
      if( this.ParentGridEditor != null )
      {
        System.ComponentModel.IComponent row = this.ParentGridEditor.GetComponentOfEditor( this.Row );

        // Only components still in the designer container are selected.
        if( row != null && ParentGridEditor.GridElementComponentExist( row ) )
          this.ParentGridEditor.SelectComponent( row, false );
      }

    }

    protected override void OnMouseUp( MouseEventArgs mouseArgs )
    {
      m_beginDragPosition = Point.Empty;
      // Clearing the position makes later moves count as hover again.
      base.Capture = false;

      base.OnMouseUp( mouseArgs );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( m_beginDragPosition == Point.Empty )
      {
        // For data rows the base hover behaviour runs only while the persisted DataRowTemplate
        // component exists; other rows always get it.
        if( this.Row is DataRow )
        {
          if( ParentGridEditor.GridElementComponentExist( ParentGridEditor.PersistedGridControl.DataRowTemplate ) )
          {
            base.OnMouseMove( e );
          }
        }
        else
        {
          base.OnMouseMove( e );
        }
      }
      else if( Math.Abs( e.X - m_beginDragPosition.X ) > 3 || Math.Abs( e.Y - m_beginDragPosition.Y ) > 3 )
      {
        // The threshold is strictly more than 3 pixels on either axis: after a press at (10,10), a
        // move to (14,10) starts a drag but (13,13) does not. The position is cleared first, so
        // the drag starts once per press.
        m_beginDragPosition = Point.Empty;

        ParentGridEditor.BeginDrag( this.Row );
      }
    }

    protected override void OnMouseEnter( System.EventArgs e )
    {
      this.ParentGridEditor.ShowGridSelectionGlyph();

      this.ParentGridEditor.SetTooltip( this.Row, true );


      System.ComponentModel.IComponent column = this.ParentGridEditor.GetComponentOfEditor( this.Row );
      // The row is highlighted only if it maps to a component still in the container.
      if( column != null && ParentGridEditor.GridElementComponentExist( column ) )
        ParentGridEditor.HighlightedElement = this.Row;

      base.OnMouseEnter( e );
    }

    protected override void OnMouseLeave( System.EventArgs e )
    {
      if( this.ParentGridEditor != null )
      {
        this.ParentGridEditor.HideGridSelectionGlyph();
        this.ParentGridEditor.SetTooltip( string.Empty );
        this.ParentGridEditor.HighlightedElement = null;
      }

      base.OnMouseLeave( e );
    }
  }
}
