/*
 * Delegate for a notification that carries data read from a stream.
 */
namespace Xceed.Utils.Streams
{
  internal delegate void ReadingFromStreamEventHandler( object sender, DataNotifyStreamArgs args );
}
