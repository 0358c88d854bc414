/*
 * Reports a packet ID that could not be processed and keeps it in ActualPacketID; a custom message
 * is joined with a space to the default format and the whole text is formatted, so braces in the
 * message act as placeholders.
 */
namespace Xceed.SSH.Core
{
  public class UnknownPacketIDException : SSHException
  {
    protected const string DefaultMessageFormat = "Unknown packet ID. An attempt to process the ID '{0}' was made.";
    public UnknownPacketIDException( byte actualPacketID )
      : base( DefaultMessageFormat, actualPacketID )
    {
      this.Initialize( actualPacketID );
    }
    public UnknownPacketIDException( string message, byte actualPacketID )
      : base( message + " " + DefaultMessageFormat, actualPacketID )
    {
      this.Initialize( actualPacketID );
    }

    private void Initialize( byte actualPacketID )
    {
      this.m_actualPacketID = actualPacketID;
    }

    public byte ActualPacketID
    {
      get
      {
        return this.m_actualPacketID;
      }
    }

    private byte m_actualPacketID;
  }
}
