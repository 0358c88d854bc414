/*
 * Event data carrying a ProgressInfo, with the inherited Cancel flag a handler can set.
 */
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid.Print
{
  public class ProgressEventArgs : CancelEventArgs
  {
    public ProgressEventArgs( ProgressInfo progressInfo )
    {
      this.ProgressInfo = progressInfo;
    }

    public ProgressInfo ProgressInfo
    {
      get;
    }
  }
}
