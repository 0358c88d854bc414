/*
 * Supplies the listing method and builds type and data command objects.
 */
using Xceed.Ftp;

namespace Xceed.Ftp.Engine
{
  internal interface IProvideFtpCommands
  {
    ListingMethod ListingMethod { get; }

    TypeFtpCommand GetTypeCommand( bool forceAscii );

    DataFtpCommand GetDataCommand();
  }
}
