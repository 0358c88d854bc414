/*
 * Delegate signature for handlers that take a sender and DayMouseEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void DayMouseEventHandler( object sender, DayMouseEventArgs e );
}
