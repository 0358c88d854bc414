/*
 * Delegate signature for handlers that take a sender and FormatTitleButtonTextEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void FormatTitleButtonTextEventHandler( object sender, FormatTitleButtonTextEventArgs e );
}
