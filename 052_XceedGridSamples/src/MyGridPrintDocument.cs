using System;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// The print document of the custom preview: the grid's own document, whose QueryPrintPage
  /// event lets the sample decide on each page.
  /// </summary>
  public class MyGridPrintDocument : GridPrintDocument
  {
    public MyGridPrintDocument( GridControl grid )
      : base( grid )
    {
    }
  }
}
