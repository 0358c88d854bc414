using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// A row that draws nothing itself and creates BlockCells carrying the same mode, paddle
  /// callbacks and menu.
  /// </summary>
  public class BlockRow : DataRow
  {
    //
    // Member variable declarations
    //
    bool                  m_editorMode;
    GrabPaddleMethod      m_grabPaddleMethod;
    ReleasePaddleMethod   m_releasePaddleMethod;
    ContextMenu           m_blockCellMenu;

    public BlockRow( BlockRow template,
                     bool editorMode,
                     GrabPaddleMethod gradPaddleMethod,
                     ReleasePaddleMethod releasePaddleMethod,
                     ContextMenu blockCellMenu )
        : base( template )
    {
      m_editorMode          = editorMode;
      m_grabPaddleMethod    = gradPaddleMethod;
      m_releasePaddleMethod = releasePaddleMethod;
      m_blockCellMenu       = blockCellMenu;
    }

    public BlockRow( bool editorMode,
                     GrabPaddleMethod gradPaddleMethod,
                     ReleasePaddleMethod releasePaddleMethod,
                     ContextMenu blockCellMenu )
    {
      m_editorMode          = editorMode;
      m_grabPaddleMethod    = gradPaddleMethod;
      m_releasePaddleMethod = releasePaddleMethod;
      m_blockCellMenu       = blockCellMenu;
    }

    //
    // BlockonCell specific methods
    //
    public override Borders Borders
    {
      get
      {
        // Zero-width borders so rows of blocks touch with no gap.
        return new Borders( 0 );
      }
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new BlockCell( parentColumn, m_editorMode, m_grabPaddleMethod, m_releasePaddleMethod, m_blockCellMenu );
    }

    // You must return an instance of the class of the object on which you call this interface.
    // We use this both for cell templates and to to copy cells.
    // You then copy all properties that need to be copied to the clone that is returned.
    protected override Row CreateInstance()
    {
      // The clone keeps the mode and callbacks so rows made from this template create working
      // cells.
      return new BlockRow( this, m_editorMode, m_grabPaddleMethod, m_releasePaddleMethod, m_blockCellMenu );
    }

    protected override void PaintForeground( GridPaintEventArgs e )
    {
      // We paint the rows, so no foreground is necessary
    }

    protected override void PaintBackground( GridPaintEventArgs e )
    {
      // We paint the rows, so no background is necessary
    }

    protected override void PaintBorders( GridPaintEventArgs e )
    {
      // We paint the rows, so no borders are necessary
    }

  }
}
