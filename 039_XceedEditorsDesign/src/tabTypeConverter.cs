/*
 * Declares the event handler delegate type used for tab events.
 */
namespace Xceed.Editors.Design
{
  internal delegate void TabEventHandler( object sender, TabEventArgs e );
}
