namespace Xceed.Wpf.DataGrid
{
  /// <summary>
  /// Represents a command that groups rows based on the value of a given column.
  /// </summary>
  internal abstract class ColumnGroupCommand : ColumnCommand
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="ColumnGroupCommand"/> class.
    /// </summary>
    protected ColumnGroupCommand()
    {
    }
  }
}
