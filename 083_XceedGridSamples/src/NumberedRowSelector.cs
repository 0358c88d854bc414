using System;
using System.Drawing;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Custom RowSelector that displays the row's number on the
  /// selection pane.
  /// </summary>
  public class NumberedRowSelector : RowSelector
  {
    public NumberedRowSelector()
    {
    }
    public NumberedRowSelector ( CustomUI customUI,
      IndexTypeEnum indexType )
    {
      m_customUI = customUI;
      m_indexType = indexType;
    }

    protected NumberedRowSelector( NumberedRowSelector template, 
      Xceed.Grid.Row parentRow )
      : base( template, parentRow )
    {
      m_indexType = template.m_indexType;
      m_customUI = template.m_customUI;
    }

    /// <summary>
    /// Each copy made here takes the index type and demo reference from this template; without them
    /// it would paint with defaults.
    /// </summary>
    protected override RowSelector CreateInstance( Xceed.Grid.Row parentRow )
    {
      return new NumberedRowSelector( this, parentRow );
    }


    /// <summary>
    /// Paint the content of the selection pane if the user's intention
    /// is to paint the foreground.
    /// </summary>
    /// <param name="e">A <see cref="GridPaintEventArgs" /> that contains the event data.
    /// </param>
    protected override void PaintForeground( GridPaintEventArgs e )
    {
      // If the user wants to show the row numbers, draw the number in the row selector
      // otherwise, render the row selector normally.
      if ( m_customUI.CheckRowSelectionPane.Checked )
      {
        // if the row selector belongs to a data row...
        DataRow dataRow = this.Row as DataRow;
        // Other row types get no foreground at all while numbering is on.
        if ( dataRow != null )
        {
          // Determine the number before displaying it.
          int rowNumber = 0;
          
          // A value neither case handles leaves the number at 0.
          switch( this.IndexType )
          {
            case IndexTypeEnum.DataSourceIndex:
              // Zero-based, so the first row shows 0.
              rowNumber = dataRow.Index;
              break;
            
            case IndexTypeEnum.GroupIndex:
              // Zero-based position among the group's sorted data rows; IndexOf gives -1 if the
              // row is absent.
              rowNumber = dataRow.ParentGroup.GetSortedDataRows( false ).IndexOf( dataRow );
              break;
          }

          // Display the number.
          using( SolidBrush brush = new SolidBrush( this.GetDisplayForeColor() ) )
          {
            Rectangle clientRectangle = this.ClientRectangle;
            // Shifts the text down one pixel within the selector.
            clientRectangle.Offset( 0, 1 );
            e.Graphics.DrawString( rowNumber.ToString(), this.Font, brush, clientRectangle );
          }
        }
      }
      else
      {
        base.PaintForeground( e );
      }
    }

    [ApplyToDesigner( true )]
    public IndexTypeEnum IndexType
    {
      get { return m_indexType; }
      set { m_indexType = value; }
    }

    private CustomUI m_customUI;
    /// <summary>
    /// Rows are numbered within their group unless IndexType is changed.
    /// </summary>
    private IndexTypeEnum m_indexType = IndexTypeEnum.GroupIndex;
  }
}
