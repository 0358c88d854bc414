/*
 * Runs a modal dialog that edits a gradient stop list as grid rows, one row per stop with Offset,
 * Color and Alpha columns, and draws a live preview of the gradient in the Preview group box. The
 * constructor keeps the caller's list, and Load fills the grid from it. Each edit, add, remove or
 * color pick invalidates the preview, whose Paint handler rebuilds a temporary list from the rows.
 * The caller's list stays untouched until UpdateGradientStopList clears and refills it from the
 * sorted rows. Each stop's color is split between the Color cell's BackColor, which holds the
 * opaque RGB, and the Alpha cell's integer value.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid;
using Xceed.Grid.Collections;
using System.ComponentModel.Design;
using Xceed.Grid.Editors;
using Xceed.Utils.Drawing;
using Xceed.Editors;

namespace Xceed.Grid.Design
{
  internal partial class GradientStopsSelector : Form
  {
    System.ComponentModel.Design.ComponentDesigner m_designer;
    GradientStopList m_originalGradientStopList;
    /// <summary>
    /// One color dialog is created per form and reused by every Color cell click.
    /// </summary>
    ColorDialog m_colorDialog;

    public GradientStopsSelector( System.ComponentModel.Design.ComponentDesigner designer, GradientStopList gradientStopList )
    {
      m_designer = designer;
      m_originalGradientStopList = gradientStopList;

      m_colorDialog = new ColorDialog();
      m_colorDialog.AnyColor = true;
      m_colorDialog.FullOpen = true;

      InitializeComponent();
    }

    #region GradientStopSelector_Load

    /// <summary>
    /// Inits the gridControl.
    /// </summary>
    private void GradientStopsSelector_Load( System.Object sender, System.EventArgs e )
    {
      this.InitGrid();

      // Attached after InitGrid has loaded the rows, then invalidated so the initial preview is
      // drawn.
      this.groupBoxPreview.Paint += new PaintEventHandler( this.groupBoxPreview_Paint );
      this.groupBoxPreview.Invalidate();
    }


    private void groupBoxPreview_Paint( object sender, PaintEventArgs e )
    {
      // Rows come sorted by Offset ascending, as set in InitGrid, so stops are added in offset
      // order.
      ReadOnlyDataRowList rows = this.gridControl1.GetSortedDataRows( true );

      int rowsCount = rows.Count;
      if( rowsCount == 0 )
        return;

      GradientStopList gradientStopList = new GradientStopList();

      for( int i = 0; i < rowsCount; i++ )
      {
        DataRow row = rows[ i ];

        // Color.FromArgb(alpha, color) keeps the RGB of the cell background and replaces its
        // alpha, so BackColor (255,0,0) with Alpha 128 gives half-transparent red.
        gradientStopList.Add(
            new GradientStop(
            ( double )row.Cells[ "Offset" ].Value,
            Color.FromArgb(
                 ( int )row.Cells[ "Alpha" ].Value,
                 row.Cells[ "Color" ].BackColor ) ) );
      }

      double[] offsets = null;
      Color[] colors = null;
      gradientStopList.GetOffsetColorPairs( ref offsets, ref colors );

      try
      {
        // The rectangle is inset 5 px left and right, 15 px from the top to clear the caption, and
        // 5 px from the bottom. With the designer width of 364 the bar is 354 px wide.
        Rectangle rect = new Rectangle( 5, 15, this.groupBoxPreview.Width - 10, this.groupBoxPreview.Height - 20 );
        // Any exception while drawing is swallowed, leaving the preview unpainted for that pass.
        DrawTool.DrawGradientMap( e.Graphics, rect, GradientStyle.Horizontal, offsets, colors );
      }
      catch
      {
      }
    }

    private void InitGrid()
    {
      this.gridControl1.SingleClickEdit = true;
      this.gridControl1.DataRowTemplate.HotVisualStyle.OverrideUIStyle = true;
      this.gridControl1.SelectionVisualStyle.OverrideUIStyle = true;
      this.gridControl1.InactiveSelectionVisualStyle.OverrideUIStyle = true;

      this.gridControl1.Columns.Add( new Column( "Offset", typeof( double ) ) );
      this.gridControl1.Columns.Add( new Column( "Color", typeof( string ) ) );
      this.gridControl1.Columns.Add( new Column( "Alpha", typeof( int ) ) );

      this.gridControl1.Columns[ "Offset" ].SortDirection = SortDirection.Ascending;

      // Color is changed only through the dialog, so its cell is read-only and the color lives in
      // BackColor rather than in the cell value.
      this.gridControl1.DataRowTemplate.Cells[ "Color" ].ReadOnly = true;
      this.gridControl1.DataRowTemplate.Cells[ "Color" ].Click += ColorCell_Click;
      this.gridControl1.DataRowTemplate.Cells[ "Offset" ].ValueChanged += GradientStopsSelector_ValueChanged;
      this.gridControl1.DataRowTemplate.Cells[ "Alpha" ].ValueChanged += GradientStopsSelector_ValueChanged;

      NumericEditor doubleEditor = new NumericEditor( false );
      WinNumericTextBox doubleTextBox = doubleEditor.TemplateControl;
      doubleTextBox.DataType = typeof( double );
      // The editors bound input to offsets from 0 to 1 and alpha from 0 to 255, the range
      // Color.FromArgb accepts.
      doubleTextBox.MinValue = 0;
      doubleTextBox.MaxValue = 1;
      this.gridControl1.Columns[ "Offset" ].CellEditorManager = doubleEditor;

      NumericEditor intEditor = new NumericEditor( false );
      WinNumericTextBox intTextBox = intEditor.TemplateControl;
      intTextBox.DataType = typeof( int );
      intTextBox.MinValue = 0;
      intTextBox.MaxValue = 255;
      this.gridControl1.Columns[ "Alpha" ].CellEditorManager = intEditor;


      int gradientStopListCount = m_originalGradientStopList.Count;
      for( int i = 0; i < gradientStopListCount; i++ )
      {
        GradientStop gradientStop = m_originalGradientStopList[ i ];

        DataRow row = this.gridControl1.DataRows.AddNew();
        row.Cells[ "Offset" ].Value = gradientStop.Offset;

        Color color = gradientStop.Color;
        // The background is forced opaque so the cell shows the plain RGB, and the stop's own
        // alpha goes to the Alpha column instead.
        row.Cells[ "Color" ].BackColor = Color.FromArgb( 255, color.R, color.G, color.B );
        row.Cells[ "Alpha" ].Value = Convert.ToInt32( color.A );
        row.EndEdit();
      }
    }


    private void GradientStopsSelector_ValueChanged( object sender, EventArgs e )
    {
      this.groupBoxPreview.Invalidate();
    }

    private void ColorCell_Click( object sender, EventArgs e )
    {
      Cell cell = ( Cell )sender;

      // A cell still using the ambient background opens the dialog at Transparent rather than at
      // the inherited color.
      if( cell.IsBackColorAmbient )
        m_colorDialog.Color = Color.Transparent;
      else
        m_colorDialog.Color = cell.BackColor;

      if( m_colorDialog.ShowDialog() == DialogResult.OK )
      {
        cell.BackColor = m_colorDialog.Color;
        this.groupBoxPreview.Invalidate();
      }
    }
    #endregion

    public void UpdateGradientStopList()
    {
      // The caller's list is changed in place, so whatever holds it sees the new stops; with no
      // rows it ends up empty.
      m_originalGradientStopList.Clear();

      ReadOnlyDataRowList rows = this.gridControl1.GetSortedDataRows( true );

      int rowsCount = rows.Count;
      for( int i = 0; i < rowsCount; i++ )
      {
        DataRow row = rows[ i ];

        m_originalGradientStopList.Add(
            new GradientStop(
            ( double )row.Cells[ "Offset" ].Value,
            Color.FromArgb(
                 ( int )row.Cells[ "Alpha" ].Value,
                 row.Cells[ "Color" ].BackColor ) ) );
      }
    }


    private void buttonAdd_Click( object sender, EventArgs e )
    {
      ReadOnlyDataRowList rows = this.gridControl1.GetSortedDataRows( true );
      int rowsCount = rows.Count;

      DataRow newRow = this.gridControl1.DataRows.AddNew();
      // Rows are sorted ascending, so the last row has the highest offset, and the new stop starts
      // on top of it until its offset is edited.
      if( rowsCount > 0 )
      {
        // Use the same offset value as the lastest row.
        newRow.Cells[ "Offset" ].Value = rows[ rowsCount - 1 ].Cells[ "Offset" ].Value;
      }
      else
      {
        newRow.Cells[ "Offset" ].Value = 0.0;
      }
      // Color.Transparent is white with zero alpha; combined with Alpha 255 the new stop shows as
      // opaque white.
      newRow.Cells[ "Color" ].BackColor = Color.Transparent;
      newRow.Cells[ "Alpha" ].Value = 255;
      newRow.EndEdit();

      this.groupBoxPreview.Invalidate();
    }



    private void buttonRemove_Click( object sender, EventArgs e )
    {
      DataRow currentRow = this.gridControl1.CurrentRow as DataRow;
      if( currentRow != null )
      {
        // Only the current data row is removed; when none is current the click just repaints.
        currentRow.Remove();
      }

      this.groupBoxPreview.Invalidate();
    }

    #region OK, Cancel, Apply

    private void winButtonOK_Click( object sender, System.EventArgs e )
    {
      // Setting DialogResult on a modal form closes it, and the UI editor reads this value to
      // decide whether to write the stops back.
      this.DialogResult = DialogResult.OK;
    }


    private void winButtonCancel_Click( object sender, System.EventArgs e )
    {
      // Closing a modal form without setting a result leaves DialogResult as Cancel, so the editor
      // skips the update.
      this.Close();
    }
    #endregion
  }
}
