/*
 * A column manager row whose cells are CustomColumnManagerCell instances built with the row's
 * CustomUI. The grid clones the row through CreateInstance, and the copy constructor carries that
 * CustomUI over.
 */
using System.Drawing.Drawing2D;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  public class CustomColumnManagerRow : ColumnManagerRow
  {
    private CustomUI m_customUI = null;

    public CustomColumnManagerRow( CustomUI customUI )
    {
      m_customUI = customUI;
    }

    /// <summary>
    /// This constructor leaves m_customUI null, so the cells it creates get a null CustomUI.
    /// </summary>
    public CustomColumnManagerRow( RowSelector rowSelector )
      : base ( rowSelector )
    {
    }

    protected CustomColumnManagerRow( CustomColumnManagerRow template )
      : base ( template )
    {
      m_customUI = template.m_customUI;
    }

    protected override Row CreateInstance()
    {
      return new CustomColumnManagerRow( this );
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new CustomColumnManagerCell( parentColumn, m_customUI );
    }
  }
}
