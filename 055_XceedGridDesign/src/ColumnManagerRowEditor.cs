/*
 * Column manager row for the design surface that uses a DesignRowSelector and creates a
 * ColumnManagerCellEditor for each column. Copies made through CreateInstance keep this type.
 */
namespace Xceed.Grid.Design
{
  internal class ColumnManagerRowEditor : ColumnManagerRow
  {
    public ColumnManagerRowEditor()
      : base( new DesignRowSelector() )
    {
    }

    protected ColumnManagerRowEditor( ColumnManagerRow template )
      : base( template )
    {
    }

    protected override Cell CreateCell( Column parentColumn )
    {
      return new ColumnManagerCellEditor( parentColumn );
    }

    protected override Row CreateInstance()
    {
      return new ColumnManagerRowEditor( this );
    }

  }
}
