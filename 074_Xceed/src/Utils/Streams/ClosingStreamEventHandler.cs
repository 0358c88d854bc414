/*
 * Delegate for a notification raised while a stream is closing.
 */
namespace Xceed.Utils.Streams
{
  internal delegate void ClosingStreamEventHandler( object sender, NotifyStreamArgs args );
}
