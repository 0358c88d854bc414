/*
 * Gives a hosted grid a framed, rounded-corner look. A static constructor builds one shared style
 * sheet, which the static SetGridStyle and SetWinComboBoxStyle helpers apply to grids, detail
 * grids and combo box drop-downs. Whenever a GridControl is added as a child or the panel is
 * resized, SetGridRegion trims the grid's corner pixels so the square grid does not cover the
 * rounded border that OnPaint draws around the client area. Only a grid docked with Fill gets
 * trimmed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  public class XceedGridContainer : WinPanel
  {
    public XceedGridContainer()
      : base()
    {
      // Reduce the flickering.
      this.SetStyle( ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );

      // The 2-pixel padding keeps a docked child inside the outer pixels, so the border painted at
      // the client edge stays visible around the grid.
      this.DockPadding.All = 2;
    }

    /// <summary>
    /// Hidden from the property grid and never serialized, so designer code cannot save a back
    /// color for the container.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }

      set
      {
        base.BackColor = value;
      }
    }

    /// <summary>
    /// Redeclared with 'new' only to hide padding from the designer; callers still reach the base
    /// edges object through the getter.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new DockPaddingEdges DockPadding
    {
      get
      {
        return base.DockPadding;
      }
    }

    /// <summary>
    /// Built once by the static constructor and shared by every grid the helpers style.
    /// </summary>
    public static readonly StyleSheet GridStyleSheet;

    /// <summary>
    /// Order matters here: several elements copy a color or font from an element set earlier, so
    /// reordering would copy an unset value.
    /// </summary>
    static XceedGridContainer()
    {
      StyleSheet gridStyles = new StyleSheet();

      gridStyles.Grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
      gridStyles.Grid.BackColor = Color.White;
      gridStyles.Grid.ForeColor = Color.Black;
      gridStyles.Grid.Font = new Font( "Verdana", 8.25f );
      gridStyles.Grid.SelectionBackColor = Color.FromArgb( 87, 104, 169 );
      gridStyles.Grid.SelectionForeColor = Color.White;
      gridStyles.Grid.InactiveSelectionBackColor = Color.FromArgb( 176, 183, 214 );
      gridStyles.Grid.InactiveSelectionForeColor = Color.Black;
      gridStyles.Grid.GridLineColor = Color.LightGray;

      gridStyles.FixedFooter.ForeColor = Color.FromArgb( 23, 40, 111 );
      gridStyles.FixedFooter.BackColor = Color.FromArgb( 246, 246, 251 );
      // Derived from the grid font so header and footer text keeps the same face and size, only
      // bolded.
      gridStyles.FixedFooter.Font = new Font( gridStyles.Grid.Font, FontStyle.Bold );

      gridStyles.FixedHeader.ForeColor = gridStyles.FixedFooter.ForeColor;
      gridStyles.FixedHeader.BackColor = gridStyles.FixedFooter.BackColor;
      gridStyles.FixedHeader.Font = gridStyles.FixedFooter.Font;

      gridStyles.GridFooter.BackColor = Color.FromArgb( 246, 246, 251 );

      gridStyles.GridHeader.BackColor = gridStyles.GridFooter.BackColor;

      gridStyles.ColumnManagerRow.BackColor = Color.FromArgb( 232, 233, 239 );
      gridStyles.ColumnManagerRow.ForeColor = Color.FromArgb( 136, 53, 1 );
      gridStyles.ColumnManagerRow.Font = new Font( gridStyles.Grid.Font, FontStyle.Bold );

      gridStyles.RowSelectorPane.BackColor = gridStyles.ColumnManagerRow.BackColor;

      gridStyles.GroupByRow.BackColor = Color.FromArgb( 197, 197, 201 );
      gridStyles.GroupByRow.CellBackColor = gridStyles.ColumnManagerRow.BackColor;
      gridStyles.GroupByRow.CellForeColor = gridStyles.ColumnManagerRow.ForeColor;
      gridStyles.GroupByRow.CellFont = gridStyles.ColumnManagerRow.Font;

      gridStyles.GroupMargin.BackColor = Color.FromArgb( 236, 236, 241 );

      gridStyles.GroupManagerRow.BackColor = gridStyles.GroupMargin.BackColor;

      // Adds two data row styles: the first sets both fore and back color, the second only a fore
      // color.
      gridStyles.DataRows.Add( new VisualGridElementStyle() );
      gridStyles.DataRows[0].ForeColor = Color.FromArgb( 23, 40, 111 );
      gridStyles.DataRows[0].BackColor = Color.FromArgb( 254, 235, 200 );

      gridStyles.DataRows.Add( new VisualGridElementStyle() );
      gridStyles.DataRows[1].ForeColor = Color.FromArgb( 29, 50, 139 );

      XceedGridContainer.GridStyleSheet = gridStyles;
    }

    /// <summary>
    /// Throws ArgumentNullException on null; otherwise applies the shared sheet as is.
    /// </summary>
    public static void SetGridStyle( GridControl gridControl )
    {
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      gridControl.ApplyStyleSheet( XceedGridContainer.GridStyleSheet );
    }

    public static void SetGridStyle( DetailGrid detailGrid )
    {
      if( detailGrid == null )
        throw new ArgumentNullException( "detailGrid" );

      detailGrid.ApplyStyleSheet( XceedGridContainer.GridStyleSheet );
    }

    /// <summary>
    /// The combo box's DropDownControl gets the shared look while keeping its own border.
    /// </summary>
    public static void SetWinComboBoxStyle( WinComboBox winComboBox )
    {
      if( winComboBox == null )
        throw new ArgumentNullException( "winComboBox" );

      GridControl gridControl = winComboBox.DropDownControl;
      // Saved because the shared sheet sets the grid border to None, which would strip the
      // drop-down's frame.
      BorderStyle borderStyle = gridControl.BorderStyle;

      XceedGridContainer.SetGridStyle( gridControl );

      // Makes the selection look the same whether or not the drop-down has focus.
      gridControl.InactiveSelectionBackColor = gridControl.SelectionBackColor;
      gridControl.InactiveSelectionForeColor = gridControl.SelectionForeColor;

      gridControl.BorderStyle = borderStyle;
    }

    /// <summary>
    /// Trims the grid's corners as soon as it becomes a child, before any resize occurs.
    /// </summary>
    protected override void OnControlAdded( ControlEventArgs e )
    {
      GridControl gridControl = e.Control as GridControl;
      if( gridControl != null )
        this.SetGridRegion( gridControl );

      base.OnControlAdded( e );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle rect = this.ClientRectangle;

      // A Transparent back color skips the fill, which leaves the area to whatever was drawn there
      // before.
      if( this.BackColor != Color.Transparent )
      {
        using( SolidBrush backgroundBrush = new SolidBrush( this.BackColor ) )
        {
          e.Graphics.FillRectangle( backgroundBrush, rect );
        }
      }

      // The 9x9 box gives each arc a radius of about 4.5 pixels.
      Size cornerSize = new Size( 9, 9 );

      // Shrinks by one so the right and bottom edges of a 1-pixel pen fall on the last visible
      // pixel instead of just outside the client area.
      rect.Width -= 1;
      rect.Height -= 1;

      GraphicsPath graphicsPath = new GraphicsPath();
      graphicsPath.AddArc( rect.X, rect.Y, cornerSize.Width, cornerSize.Height, 180.0f, 90.0f );
      graphicsPath.AddArc( rect.Right - cornerSize.Width, rect.Y, cornerSize.Width, cornerSize.Height, 270.0f, 90.0f );
      graphicsPath.AddArc( rect.Right - cornerSize.Width, rect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 0.0f, 90.0f );
      graphicsPath.AddArc( rect.X, rect.Bottom - cornerSize.Height, cornerSize.Width, cornerSize.Height, 90.0f, 90.0f );
      graphicsPath.CloseFigure();

      rect.Width += 1;
      rect.Height += 1;

      using( Pen pen = new Pen( Color.FromArgb( 188, 188, 198 ) ) )
      {
        // The previous mode is restored in the finally block so base.OnPaint does not inherit
        // anti-aliasing.
        SmoothingMode old = e.Graphics.SmoothingMode;

        try
        {
          // Draw with anti-aliasing
          e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
          e.Graphics.DrawPath( pen, graphicsPath );
        }
        finally
        {
          e.Graphics.SmoothingMode = old;
        }
      }

      base.OnPaint( e );
    }

    protected override void OnResize( EventArgs e )
    {
      // Lays out docked children first so the grid already has its new size when SetGridRegion
      // reads its ClientRectangle.
      base.PerformLayout();

      // Passing null makes SetGridRegion look up the grid among the children itself.
      this.SetGridRegion( null );

      base.OnResize( e );
    }

    /// <summary>
    /// With a null argument, picks the first GridControl found in Controls; returns without change
    /// if there is none or if it is not docked with Fill.
    /// </summary>
    private void SetGridRegion( GridControl gridControl )
    {
      if( gridControl == null )
      {
        foreach( Control control in this.Controls )
        {
          gridControl = control as GridControl;
          if( gridControl != null )
            break;
        }
      }

      if( gridControl == null )
        return;

      if( gridControl.Dock != DockStyle.Fill )
        return;

      Rectangle rect = gridControl.ClientRectangle;

      Region oldRegion = gridControl.Region;

      // Each corner loses three pixels, an L-shape. For a 100x50 grid, the top-left loses (0,0),
      // (1,0) and (0,1), and the bottom-left loses (0,49), (1,49) and (0,48).
      Region region = new Region( rect );
      region.Exclude( new Rectangle( rect.X, rect.Y, 2, 1 ) );
      region.Exclude( new Rectangle( rect.X, rect.Y + 1, 1, 1 ) );
      region.Exclude( new Rectangle( rect.X, rect.Bottom - 1, 2, 1 ) );
      region.Exclude( new Rectangle( rect.X, rect.Bottom - 2, 1, 1 ) );
      region.Exclude( new Rectangle( rect.Right - 2, rect.Y, 2, 1 ) );
      region.Exclude( new Rectangle( rect.Right - 1, rect.Y + 1, 1, 1 ) );
      region.Exclude( new Rectangle( rect.Right - 2, rect.Bottom - 1, 2, 1 ) );
      region.Exclude( new Rectangle( rect.Right - 1, rect.Bottom - 2, 1, 1 ) );

      gridControl.Region = region;

      // The replaced region is disposed only after the new one is assigned, so the grid never
      // holds a disposed region.
      if( oldRegion != null )
        oldRegion.Dispose();
    }
  }
}
