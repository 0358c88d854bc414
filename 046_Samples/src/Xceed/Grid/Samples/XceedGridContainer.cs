/*
 * Paints a rounded gray frame on a panel and clips the corners of a fill-docked GridControl inside
 * it so the grid fits the frame. The container finds its grid when the grid is added and on each
 * resize, after layout has resized it, and cuts three pixels from each grid corner through a
 * Region. Static helpers apply one shared StyleSheet, built once in the static constructor, to
 * grids, detail grids and the grid of a WinComboBox drop-down.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Layout;

using Xceed.Grid;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Provides a container that looks good around any <see cref="GridControl"/> control.
  /// </summary>
  public class XceedGridContainer : WinPanel
  {
    /// <summary>
    /// Creates a <see cref="XceedGridContainer"/> object
    /// </summary>
    public XceedGridContainer()
    {
      // With Opaque and AllPaintingInWmPaint set, OnPaint must fill the whole background itself.
      // Double buffering keeps that fill and the frame from flickering.
      this.SetStyle( ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.Opaque | ControlStyles.UserPaint, true );

      // The two-pixel padding keeps a docked grid inside the one-pixel frame line drawn in
      // OnPaint.
      this.DockPadding.All = 2;
    }

    /// <summary>
    /// Gets or sets the background color for the control.
    /// </summary>
    /// <value>A <see cref="Color"/> that represents the background color. The default is the value of the <see cref="Control.DefaultBackColor"/> property.</value>
    [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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
    /// Gets the padding so that controls can be properly docked within the grid container.
    /// </summary>
    /// <value>The padding as a <see cref="ScrollableControl.DockPaddingEdges"/> object.</value>
    [Browsable( false ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new DockPaddingEdges DockPadding
    {
      get
      {
        return base.DockPadding; 
      }
    }

    /// <summary>
    /// The corners are clipped as soon as a grid is added, so they are right before the first
    /// resize.
    /// </summary>
    protected override void OnControlAdded( ControlEventArgs e )
    {
      GridControl gridControl = e.Control as GridControl;

      if( gridControl != null )
      {
        this.SetGridRegion( gridControl );
      }

      base.OnControlAdded( e );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Rectangle clientRectangle = this.ClientRectangle;

      // A transparent back color skips the fill, and only the frame is drawn.
      if (this.BackColor != Color.Transparent)
      {
        using (SolidBrush brush = new SolidBrush(this.BackColor))
        {
          e.Graphics.FillRectangle(brush, clientRectangle);
        }
      }

      // A 9x9 arc box gives each corner a radius of 4.5 pixels.
      Size cornerSize = new Size(9, 9);
      // Right and Bottom are one past the last pixel, so shrinking by one keeps the right and
      // bottom edges of the path inside the client area. For example, a width of 200 puts the
      // right edge at x 199.
      clientRectangle.Width--;
      clientRectangle.Height--;

      GraphicsPath pathBounds = new GraphicsPath();
      pathBounds.AddArc( clientRectangle.X, clientRectangle.Y, cornerSize.Width, cornerSize.Height, 180, 90 );
      pathBounds.AddArc( (clientRectangle.Right - cornerSize.Width), clientRectangle.Y, cornerSize.Width, cornerSize.Height, 270, 90 );
      pathBounds.AddArc( (clientRectangle.Right - cornerSize.Width), (clientRectangle.Bottom - cornerSize.Height), cornerSize.Width, cornerSize.Height, 0, 90 );
      pathBounds.AddArc( clientRectangle.X, (clientRectangle.Bottom - cornerSize.Height), cornerSize.Width, cornerSize.Height, 90, 90 );
      pathBounds.CloseFigure();

      clientRectangle.Width++;
      clientRectangle.Height++;

      using (Pen pen = new Pen(Color.FromArgb(188, 188, 198)))
      {
        // The smoothing mode is restored in finally, so base.OnPaint gets the caller's setting
        // even if DrawPath throws.
        SmoothingMode oldSmoothingMode = e.Graphics.SmoothingMode;

        try
        {
          e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
          e.Graphics.DrawPath(pen, pathBounds);
        }
        finally
        {
          e.Graphics.SmoothingMode = oldSmoothingMode;
        }
      }

      base.OnPaint( e );
    }

    /// <summary>
    /// PerformLayout runs first so a docked grid already has its new size when SetGridRegion reads
    /// its ClientRectangle.
    /// </summary>
    protected override void OnResize( EventArgs e )
    {
      this.PerformLayout();
      this.SetGridRegion( null );

      base.OnResize( e );
    }

    /// <summary>
    /// Given null, it uses the first GridControl among the child controls. It returns without
    /// change when there is no grid or the grid is not docked with Fill.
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

      // Set up the rounded corners of the grid control. Not required, but looks neat.
      if( gridControl.Dock != DockStyle.Fill )
        return;

      // The old region is kept so it can be disposed after the new one is assigned.
      Rectangle gridClientRectangle = gridControl.ClientRectangle;
      Region rectangleRegion = gridControl.Region;

      Region gridRegion = new Region( gridClientRectangle );

      // Each corner loses a 2x1 strip on its outer row and one pixel on the next row. Top-left,
      // for example, removes (X,Y), (X+1,Y) and (X,Y+1), which matches the curve of the frame.
      gridRegion.Exclude( new Rectangle( gridClientRectangle.X, gridClientRectangle.Y, 2, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.X, gridClientRectangle.Y + 1, 1, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.X, gridClientRectangle.Bottom - 1, 2, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.X, gridClientRectangle.Bottom - 2, 1, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.Right - 2, gridClientRectangle.Y, 2, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.Right - 1, gridClientRectangle.Y + 1, 1, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.Right - 2, gridClientRectangle.Bottom - 1, 2, 1 ) );
      gridRegion.Exclude( new Rectangle( gridClientRectangle.Right - 1, gridClientRectangle.Bottom - 2, 1, 1 ) );

      gridControl.Region = gridRegion;

      // The old region is disposed only after the grid holds the new one.
      if( rectangleRegion != null )
      {
        rectangleRegion.Dispose();
      }
    }

    public static void SetGridStyle( GridControl gridControl )
    {
      if( gridControl == null )
        throw new ArgumentNullException( "gridControl" );

      gridControl.ApplyStyleSheet( GridStyleSheet );
    }

    public static void SetGridStyle( DetailGrid detailGrid )
    {
      if( detailGrid == null )
        throw new ArgumentNullException( "detailGrid" );

      detailGrid.ApplyStyleSheet( GridStyleSheet );
    }

    /// <summary>
    /// The style sheet sets BorderStyle to None, so the drop-down's own border is saved first and
    /// restored afterwards. The inactive selection colors copy the active ones, so a selection
    /// looks the same when the drop-down loses focus.
    /// </summary>
    public static void SetWinComboBoxStyle( WinComboBox winComboBox )
    {
      if (winComboBox == null)
        throw new ArgumentNullException( "winComboBox" );

      GridControl gridControl = winComboBox.DropDownControl;
      BorderStyle oldBorderStyle = gridControl.BorderStyle;

      XceedGridContainer.SetGridStyle( gridControl );

      gridControl.InactiveSelectionBackColor = gridControl.SelectionBackColor;
      gridControl.InactiveSelectionForeColor = gridControl.SelectionForeColor;
      gridControl.BorderStyle = oldBorderStyle;
    }

    /// <summary>
    /// StyleSheet used to emulate the look of a basic Grid css page.
    /// </summary>
    public static readonly StyleSheet GridStyleSheet;

    /// <summary>
    /// The style sheet is built once for the type, and every SetGridStyle call applies this same
    /// instance.
    /// </summary>
    static XceedGridContainer()
    {
      StyleSheet styleSheet = new StyleSheet();

      styleSheet.Grid.BorderStyle = System.Windows.Forms.BorderStyle.None;
      styleSheet.Grid.BackColor = Color.White;
      styleSheet.Grid.ForeColor = Color.Black;
      // 8.25 points at 96 DPI is 8.25 * 96 / 72 = 11 pixels.
      styleSheet.Grid.Font = new Font( "Verdana", 8.25f); // 11 pixels
      styleSheet.Grid.SelectionBackColor = Color.FromArgb( 87, 104, 169 );
      styleSheet.Grid.SelectionForeColor = Color.White;
      styleSheet.Grid.InactiveSelectionBackColor = Color.FromArgb( 176, 183, 214 );
      styleSheet.Grid.InactiveSelectionForeColor = Color.Black;
      styleSheet.Grid.GridLineColor = Color.LightGray;
      
      styleSheet.FixedFooter.ForeColor = Color.FromArgb( 23, 40, 111 );
      styleSheet.FixedFooter.BackColor = Color.FromArgb( 246, 246, 251 );
      styleSheet.FixedFooter.Font = new Font( styleSheet.Grid.Font, FontStyle.Bold );
      
      // The fixed header reuses the footer's colors and font object, so changing the footer values
      // above changes both.
      styleSheet.FixedHeader.ForeColor = styleSheet.FixedFooter.ForeColor;
      styleSheet.FixedHeader.BackColor = styleSheet.FixedFooter.BackColor;
      styleSheet.FixedHeader.Font = styleSheet.FixedFooter.Font;

      styleSheet.GridFooter.BackColor = Color.FromArgb( 246, 246, 251 );
      
      styleSheet.GridHeader.BackColor = styleSheet.GridFooter.BackColor;
      
      styleSheet.ColumnManagerRow.BackColor = Color.FromArgb( 232, 233, 239 );
      styleSheet.ColumnManagerRow.ForeColor = Color.FromArgb( 136, 53, 1 );
      styleSheet.ColumnManagerRow.Font = new Font( styleSheet.Grid.Font, FontStyle.Bold );
      
      styleSheet.RowSelectorPane.BackColor = styleSheet.ColumnManagerRow.BackColor;
      
      styleSheet.GroupByRow.BackColor = Color.FromArgb( 197, 197, 201 );
      styleSheet.GroupByRow.CellBackColor = styleSheet.ColumnManagerRow.BackColor;
      styleSheet.GroupByRow.CellForeColor = styleSheet.ColumnManagerRow.ForeColor;
      styleSheet.GroupByRow.CellFont = styleSheet.ColumnManagerRow.Font;
      
      styleSheet.GroupMargin.BackColor = Color.FromArgb( 236, 236, 241 );
      
      styleSheet.GroupManagerRow.BackColor = styleSheet.GroupMargin.BackColor;

      // Setup alternating colors for the rows

      styleSheet.DataRows.Add(new VisualGridElementStyle());
      // Row style 0 sets both a fore color and a colored background, while row style 1 sets only a
      // fore color.
      styleSheet.DataRows[0].ForeColor = Color.FromArgb( 23, 40, 111 );
      styleSheet.DataRows[0].BackColor = Color.FromArgb( 254, 235, 200 );
      
      styleSheet.DataRows.Add(new VisualGridElementStyle());
      styleSheet.DataRows[1].ForeColor = Color.FromArgb( 29, 50, 139 );

      XceedGridContainer.GridStyleSheet = styleSheet;
    }
  }
}
