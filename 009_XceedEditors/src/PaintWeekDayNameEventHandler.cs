/*
 * Delegate signature for handlers that take a sender and PaintWeekDayNameEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void PaintWeekDayNameEventHandler( object sender, PaintWeekDayNameEventArgs e );
}
