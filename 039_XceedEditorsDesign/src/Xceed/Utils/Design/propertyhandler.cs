/*
 * Declares the event handler delegate type for property spec events.
 */
namespace Xceed.Utils.Design
{
    internal delegate void PropertySpecEventHandler( object sender, PropertySpecEventArgs e );
}
