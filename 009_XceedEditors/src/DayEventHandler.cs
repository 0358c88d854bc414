/*
 * Delegate signature for handlers that take a sender and DayEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void DayEventHandler( object sender, DayEventArgs e );
}
