/*
 * Delegate signature for handlers that take a sender and CalculatorErrorEventArgs.
 */
using Xceed.Utils.UI;

namespace Xceed.Editors
{
  public delegate void CalculatorErrorEventHandler( object sender, CalculatorErrorEventArgs e );
}
