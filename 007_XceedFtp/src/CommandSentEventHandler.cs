/*
 * Delegate signature for handlers taking a sender and CommandSentEventArgs.
 */
namespace Xceed.Ftp
{
  public delegate void CommandSentEventHandler( object sender, CommandSentEventArgs e );
}
