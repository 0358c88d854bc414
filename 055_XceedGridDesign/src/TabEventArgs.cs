/*
 * Declares the handler signature for events that carry TabEventArgs data.
 */
namespace Xceed.Grid.Design
{
  internal delegate void TabEventHandler( object sender, TabEventArgs e );
}
