/*
 * Two distinct bit values, 1 and 2, that can be combined into one client state integer.
 */
namespace Xceed.Ftp
{
  internal class FtpClientStateFlags
  {
    // Private Constructors

    private FtpClientStateFlags()
    {
    }

    // Public Constants

    public const int ConnectedFlag = 1;
    public const int BusyFlag = 2;
  }
}
