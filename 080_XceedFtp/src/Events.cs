/*
 * Declares the eight public delegate types used as event handlers. Each follows the .NET pattern
 * of a sender object plus a dedicated event-args object, so a handler can tell which object raised
 * the event and read its data.
 */
namespace Xceed.Ftp
{
  public delegate void CertificateReceivedEventHandler( object sender, CertificateReceivedEventArgs e );
  public delegate void CertificateRequiredEventHandler( object sender, CertificateRequiredEventArgs e );
  public delegate void CommandSentEventHandler( object sender, CommandSentEventArgs e );
  public delegate void FileTransferStatusEventHandler( object sender, FileTransferStatusEventArgs e );
  public delegate void MultipleFileTransferErrorEventHandler( object sender, MultipleFileTransferErrorEventArgs e );
  public delegate void ParsingListingLineEventHandler( object sender, ParsingListingLineEventArgs e );
  public delegate void ReplyReceivedEventHandler( object sender, ReplyReceivedEventArgs e );
  public delegate void TransferringFileEventHandler( object sender, TransferringFileEventArgs e );
}
