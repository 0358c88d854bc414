/*
 * Supplies engine code with a listing method, a type command and a data command.
 */
namespace Xceed.Ftp.Engine
{
  internal interface IProvideFtpCommands
  {
    ListingMethod ListingMethod
    { get; }

    TypeFtpCommand GetTypeCommand( bool forceAscii );
    DataFtpCommand GetDataCommand();
  }
}
