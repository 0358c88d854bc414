/*
 * Delegate signature for handlers that take a sender and ValidatingTextEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void ValidatingTextEventHandler( object sender, ValidatingTextEventArgs e );
}
