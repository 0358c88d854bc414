/*
 * Reports a packet ID that differs from the one expected and keeps both IDs; the constructors
 * build the text through the SSHException format constructor, then store the two bytes.
 */
namespace Xceed.SSH.Core
{
  public class InvalidPacketIDException : SSHException
  {
    protected const string DefaultMessageFormat = "Invalid packet ID. An attempt to process the ID '{0}' when ID '{1}' was expected.";
    public InvalidPacketIDException( byte actualPacketID, byte expectedPacketID )
      : base( DefaultMessageFormat, actualPacketID, expectedPacketID )
    {
      this.Initialize( actualPacketID, expectedPacketID );
    }
    /// <summary>
    /// The caller's message is joined to the default format with a space and the whole text is
    /// formatted, so with IDs 5 and 6 it ends "process the ID '5' when ID '6' was expected." and
    /// braces in the message count as placeholders.
    /// </summary>
    public InvalidPacketIDException( string message, byte actualPacketID, byte expectedPacketID )
      : base( message + " " + DefaultMessageFormat, actualPacketID, expectedPacketID )
    {
      this.Initialize( actualPacketID, expectedPacketID );
    }

    private void Initialize( byte actualPacketID, byte expectedPacketID )
    {
      this.m_actualPacketID = actualPacketID;
      this.m_expectedPacketID = expectedPacketID;
    }

    public byte ActualPacketID
    {
      get
      {
        return this.m_actualPacketID;
      }
    }

    public byte ExpectedPacketID
    {
      get
      {
        return this.m_expectedPacketID;
      }
    }

    private byte m_actualPacketID;
    private byte m_expectedPacketID;
  }
}
