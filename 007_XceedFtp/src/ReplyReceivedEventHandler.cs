/*
 * Delegate signature for handlers taking a sender and ReplyReceivedEventArgs.
 */
namespace Xceed.Ftp
{
  public delegate void ReplyReceivedEventHandler( object sender, ReplyReceivedEventArgs e );
}
