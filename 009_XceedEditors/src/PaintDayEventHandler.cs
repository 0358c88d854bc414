/*
 * Delegate signature for handlers that take a sender and PaintDayEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void PaintDayEventHandler( object sender, PaintDayEventArgs e );
}
