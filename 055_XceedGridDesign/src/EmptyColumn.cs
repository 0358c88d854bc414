/*
 * A Column subclass with no behavior of its own. Its constructors forward to Column, and
 * CreateInstance makes copies that are also EmptyColumn.
 */
namespace Xceed.Grid.Design
{
  public class EmptyColumn : Column
  {
    protected EmptyColumn( Column emptyColumn )
      : base( emptyColumn )
    {
    }

    public EmptyColumn( string fieldName )
      : base( fieldName )
    {
    }

    public EmptyColumn( string fieldName, System.Type dataType )
      : base( fieldName, dataType )
    {
    }

    protected override Column CreateInstance()
    {
      return new EmptyColumn( this );
    }
  }
}
