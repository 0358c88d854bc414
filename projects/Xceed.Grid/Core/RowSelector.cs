using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid
{
  /// <summary>
  /// The box left of a row, in the row selector pane: it shows whether the row is current, being
  /// edited or in error, and takes its appearance from the pane of the row's group.
  /// </summary>
  public class RowSelector : VisualGridElement
  {
    internal static readonly Type RowSelectorType = typeof( RowSelector );

    public RowSelector()
    {
    }

    protected RowSelector( RowSelector template, Row parentRow )
      : base( template )
    {
      m_row = parentRow;
    }

    internal RowSelector( RowSelector template, Row parentRow, bool unused )
      : this( template, parentRow )
    {
    }

    protected internal virtual RowSelector CreateInstance( Row parentRow )
    {
      return new RowSelector( this, parentRow );
    }

    [Browsable( false )]
    public Row Row
    {
      get { return m_row; }
    }

    internal void SetRow( Row row )
    {
      m_row = row;
    }

    internal int ErrorBlinkingRemaining
    {
      get { return m_errorBlinkingRemaining; }
      set { m_errorBlinkingRemaining = value; }
    }

    public override DetailGrid ParentGrid
    {
      get { return ( m_row == null ) ? null : m_row.ParentGrid; }
    }

    /// <summary>
    /// The row selector pane of the row's group (the grid's pane for its rows).
    /// </summary>
    public override GridElement AmbientParent
    {
      get
      {
        if( m_row == null )
          return null;

        GroupBase group = m_row.ParentGroup;
        DetailGrid grid = ( group as DetailGrid ) ?? ( ( group == null ) ? null : group.ParentGrid );

        if( grid != null )
          return grid.RowSelectorPane;

        return m_row;
      }
    }

    public override void BringIntoView()
    {
      if( m_row != null )
        m_row.BringIntoView();
    }

    internal override bool GetPaintableAssumingParentIsPaintable()
    {
      return ( m_row != null ) && m_row.Paintable && base.GetPaintableAssumingParentIsPaintable();
    }

    internal override bool GetPaintable()
    {
      return this.GetPaintableAssumingParentIsPaintable();
    }

    #region HotTracking

    [Category( "Behavior" )]
    [Description( "Indicates if hot tracking is enabled for the row selector." )]
    public bool HotTracking
    {
      get
      {
        object value = this.GetPropertyValue( RowSelector.HotTrackingPropertyKey );

        if( value != GridElementBase.PropertyNotSetObject )
          return ( bool )value;

        if( this.IsHotTrackingAmbient )
        {
          DetailGrid grid = this.ParentGrid;

          if( ( grid != null ) && ( grid.RowSelectorPane != null ) )
            return grid.RowSelectorPane.HotTracking;
        }

        return this.DefaultHotTracking;
      }
      set
      {
        this.SetPropertyValue( RowSelector.HotTrackingPropertyKey, value );
        this.Invalidate();
      }
    }

    protected virtual bool DefaultHotTracking
    {
      get { return true; }
    }

    public virtual bool IsHotTrackingAmbient
    {
      get { return !this.IsPropertyDefined( RowSelector.HotTrackingPropertyKey ); }
    }

    #endregion

    /// <summary>
    /// Draws the state of the row: a triangle for the current row, a pencil-like bar while it is
    /// edited, the error icon when the row has an error.
    /// </summary>
    protected internal override void PaintForeground( GridPaintEventArgs e )
    {
      base.PaintForeground( e );

      if( m_row == null )
        return;

      Rectangle rect = e.DisplayRectangle;

      if( ( rect.Width < 6 ) || ( rect.Height < 6 ) )
        return;

      CellRow cellRow = m_row as CellRow;
      Color color = e.DisplayVisualStyle.ForeColor;
      MasterGrid rootGrid = m_row.GetRootGrid();

      // A row in error shows the grid's error icon.
      if( ( cellRow != null ) && cellRow.HasError && ( rootGrid != null ) && ( ( rootGrid.ErrorBehaviors & ErrorBehaviors.RowSelectorIcon ) != 0 )
        && !GridControl.IsErrorBlinkHidden( m_errorBlinkingRemaining ) )
      {
        Icon icon = rootGrid.ErrorIcon;

        if( icon != null )
        {
          int size = Math.Min( Math.Min( rect.Width, rect.Height ), 16 );
          e.Graphics.DrawIcon( icon, new Rectangle( rect.Left + ( rect.Width - size ) / 2, rect.Top + ( rect.Height - size ) / 2, size, size ) );
          return;
        }
      }

      if( ( cellRow != null ) && ( cellRow.IsBeingEdited ) )
      {
        int x = rect.Left + ( rect.Width / 2 ) - 2;
        using( Pen pen = new Pen( color, 2 ) )
          e.Graphics.DrawLine( pen, x, rect.Top + 3, x, rect.Bottom - 4 );
      }
      else if( m_row.IsCurrent )
      {
        int size = Math.Min( 8, Math.Min( rect.Width, rect.Height ) - 2 );
        int x = rect.Left + ( ( rect.Width - size / 2 ) / 2 );
        int y = rect.Top + ( rect.Height / 2 );

        using( Brush brush = new SolidBrush( color ) )
        {
          e.Graphics.FillPolygon( brush, new Point[]
          {
            new Point( x, y - size / 2 ),
            new Point( x + size / 2, y ),
            new Point( x, y + size / 2 )
          } );
        }
      }
    }

    protected internal override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      if( m_row != null )
        m_row.OnMouseDown( e );
    }

    /// <summary>
    /// What a press on the selector does: the grid's selectors have no resizing or positioning
    /// mode, so it is always Default.
    /// </summary>
    protected RowSelectorMouseState MouseState
    {
      get { return RowSelectorMouseState.Default; }
    }

    private static readonly object HotTrackingPropertyKey = new object();

    private Row m_row; // = null
    private int m_errorBlinkingRemaining; // = 0
  }
}
