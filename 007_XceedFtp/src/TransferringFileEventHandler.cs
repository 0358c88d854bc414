/*
 * Delegate signature for handlers taking a sender and TransferringFileEventArgs.
 */
namespace Xceed.Ftp
{
  public delegate void TransferringFileEventHandler( object sender, TransferringFileEventArgs e );
}
