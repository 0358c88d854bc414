/*
 * Sends OPTS MLST to choose which facts the server includes in machine listings. The fact names
 * are the constants defined by FtpMachineListingParser.
 */
using System;

namespace Xceed.Ftp.Engine
{
  internal class SetMachineListingFactsCommand : FtpCommand
  {
    public SetMachineListingFactsCommand()
    {
    }

    protected SetMachineListingFactsCommand( SetMachineListingFactsCommand template )
      : base( template )
    {
    }

    #region Public Methods

    public override BaseFtpCommand GetCopy()
    {
      return new SetMachineListingFactsCommand( this );
    }

    public override string ToString()
    {
      // The facts are joined with semicolons in the order type, size, modify, create, as the MLST
      // options syntax expects.
      return
        string.Format(
          "OPTS MLST {0};{1};{2};{3}"
         , FtpMachineListingParser.Type
         , FtpMachineListingParser.Size
         , FtpMachineListingParser.Modify
         , FtpMachineListingParser.Create );
    }

    #endregion
  }
}
