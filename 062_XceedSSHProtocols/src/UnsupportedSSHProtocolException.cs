/*
 * Transport-layer exception for a server that announces an unsupported SSH protocol version. It
 * keeps both version strings for the ActualVersion and DesiredVersion properties. The actual
 * version fills {0} of DefaultMessageFormat and the desired one fills {1}, and the second
 * constructor puts the caller's message and a space before that format.
 */
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  public class UnsupportedSSHProtocolException : SSHTransportLayerException
  {
    protected const string DefaultMessageFormat = "The SSH server indicated it implements SSH protocol version {0}. This component implements version {1}.";
    private string m_actualVersion;
    private string m_desiredVersion;

    public UnsupportedSSHProtocolException( string actualVersion, string desiredVersion )
      : base( DefaultMessageFormat, actualVersion, desiredVersion )
    {
      Initialize( actualVersion, desiredVersion );
    }

    public UnsupportedSSHProtocolException( string message, string actualVersion, string desiredVersion )
      : base( message + " " + DefaultMessageFormat, actualVersion, desiredVersion )
    {
      Initialize( actualVersion, desiredVersion );
    }

    private void Initialize( string actualVersion, string desiredVersion )
    {
      m_actualVersion = actualVersion;
      m_desiredVersion = desiredVersion;
    }

    public string ActualVersion
    {
      get { return m_actualVersion; }
    }

    public string DesiredVersion
    {
      get { return m_desiredVersion; }
    }
  }
}
