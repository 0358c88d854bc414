/*
 * Sends PASV and parses the six comma-separated numbers at the end of the reply into an IPv4
 * address and port. If the reply gives a private address while the server's own cached address is
 * not private, the server's address is used instead. SendCommand first clears any old data
 * channel. A successful reply then creates a PassiveFtpDataChannel from LocalAddress and the
 * parsed endpoint, exposed through DataChannel. Any parse failure becomes an FtpReplyException.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;

namespace Xceed.Ftp.Engine
{
  internal class PassiveFtpCommand : DataFtpCommand
  {
    public PassiveFtpCommand( IPEndPoint localAddress )
      : base( localAddress )
    {
    }

    protected PassiveFtpCommand( PassiveFtpCommand template )
      : base( template )
    {
    }

    public IPEndPoint RemoteAddress
    {
      get
      {
        return m_remoteAddress;
      }
    }

    public override FtpDataChannel DataChannel
    {
      get
      {
        return m_dataChannel;
      }
    }

    private IPEndPoint m_remoteAddress;
    private PassiveFtpDataChannel m_dataChannel;

    public override BaseFtpCommand GetCopy()
    {
      return new PassiveFtpCommand( this );
    }

    public override string ToString()
    {
      return "PASV";
    }

    public static bool IsPrivateAddress( IPAddress address )
    {
      if( address.AddressFamily == AddressFamily.InterNetwork )
      {
        byte[] octets = address.GetAddressBytes();
        if( octets[ 0 ] == 10 || ( octets[ 0 ] == 172 && octets[ 1 ] >= 16 && octets[ 1 ] < 32 ) || ( octets[ 0 ] == 192 && octets[ 1 ] == 168 ) )
        {
          return true;
        }
      }
      else if( address.AddressFamily == AddressFamily.InterNetworkV6 )
      {
        byte[] octets = address.GetAddressBytes();
        if( octets[ 0 ] == 0xFD )
        {
          return true;
        }
      }

      return false;
    }

    protected override void SendCommand( FtpCommandChannel commandChannel )
    {
      m_dataChannel = null;

      base.SendCommand( commandChannel );
    }

    protected override void ProcessSuccessReply( FtpCommandChannel commandChannel, FtpReply reply )
    {
      base.ProcessSuccessReply( commandChannel, reply );

      string message = reply.Message;

      int offset = 0;
      int index = message.Length;
      // This steps back over trailing non-digits. For "(192,168,1,2,19,137).", index stops just
      // after the final 7 and is saved as the end of the number list.
      while( index > 0 && !Char.IsDigit( message[ index - 1 ] ) )
        index--;
      int removed = index;

      // Finding five commas backwards leaves index on the comma after the first number. If index
      // drops to 0, LastIndexOf throws and the catch turns that into a reply error.
      while( offset < 5 )
      {
        try
        {
          int comma = message.LastIndexOf( ',', index - 1 );
          if( comma == -1 )
            throw new FtpReplyException( reply, "Invalid reply format to PASV command." );

          index = comma;
          offset++;
        }
        catch
        {
          throw new FtpReplyException( reply, "Invalid reply format to PASV command." );
        }
      }

      // This steps back over the first number's digits to reach the start of the list.
      while( index > 0 && Char.IsDigit( message[ index - 1 ] ) )
        index--;

      string[] numbers = message.Substring( index, removed - index ).Split( ',' );

      long address = 0;
      int port = 0;

      for( int i = 0; i < 4; )
      {
        try
        {
          long number = long.Parse( numbers[ i ], NumberStyles.None, CultureInfo.InvariantCulture );
          if( number < 0 || number > 255 )
            throw new FtpReplyException( reply, "Invalid reply format to PASV command." );
          // Each octet goes into the next-higher byte, the order IPAddress(long) reads. For
          // example, 192,168,1,2 gives the address 192.168.1.2.
          address += number << ( i * 8 );
        }
        catch
        {
          throw new FtpReplyException( reply, "Invalid reply format to PASV command." );
        }
        i++;
      }

      for( int i = 4; i < 6; )
      {
        try
        {
          int number = int.Parse( numbers[ i ], NumberStyles.None, CultureInfo.InvariantCulture );
          if( number < 0 || number > 255 )
            throw new FtpReplyException( reply, "Invalid reply format to PASV command." );
          // The port is high byte then low byte. For example, 19,137 gives 19*256+137 = 5001.
          port = ( port << 8 ) + number;
        }
        catch
        {
          throw new FtpReplyException( reply, "Invalid reply format to PASV command." );
        }
        i++;
      }

      m_remoteAddress = new IPEndPoint( address, port );

      // Automatically convert unroutable IP in PASV responses to server's address to work around servers bugs.
      if( PassiveFtpCommand.IsPrivateAddress( m_remoteAddress.Address ) && !PassiveFtpCommand.IsPrivateAddress( commandChannel.CachedServerAddress.Address ) )
      {
        commandChannel.Engine.Tracing.WriteLine( "Warning: Server sent passive reply with unroutable address. Using server address instead." );
        m_remoteAddress.Address = commandChannel.CachedServerAddress.Address;
      }

      // The data channel is created only after a successful parse, so a rejected reply leaves
      // DataChannel null.
      m_dataChannel = new PassiveFtpDataChannel( commandChannel, this.LocalAddress, m_remoteAddress );
    }
  }
}
