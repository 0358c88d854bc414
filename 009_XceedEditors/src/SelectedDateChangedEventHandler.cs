/*
 * Delegate signature for handlers that take a sender and SelectedDateChangedEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void SelectedDateChangedEventHandler( object sender, SelectedDateChangedEventArgs e );
}
