/*
 * Delegate for a notification that carries data written to a stream.
 */
namespace Xceed.Utils.Streams
{
  internal delegate void WritingToStreamEventHandler( object sender, DataNotifyStreamArgs args );
}
