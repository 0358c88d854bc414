/*
 * Delegate signature for handlers that take a sender and CurrentDateChangedEventArgs.
 */
using Xceed.Utils.Collections;
using Xceed.Utils.UI;


namespace Xceed.Editors
{
  public delegate void CurrentDateChangedEventHandler( object sender, CurrentDateChangedEventArgs e );
}
