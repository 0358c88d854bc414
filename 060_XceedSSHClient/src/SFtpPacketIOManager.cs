/*
 * Carries SFTP packets over one SSH channel by stacking a second packet IO manager on top of an
 * outer one. DoConnect builds an input stream that pulls channel data from the outer manager and
 * wraps it in a private IO manager. It registers a receiver that reads each SFTP packet's 4-byte
 * length and passes a stream limited to that many bytes to the next receiver. Outgoing payloads
 * are wrapped in a channel data payload and sent through the channel with the outer manager.
 * DoConnect must run before SendPayload, and DoDisconnect closes the end-read event it created.
 */
#region Using directives

using System;
using System.IO;
using System.Threading;

using Xceed.Utils.Streams;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xceed.SSH.SFtp;
#endregion

namespace Xceed.SSH.Client
{
  public class SFtpPacketIOManager : SSHPacketIOManager, ISSHPacketReceiver
  {
    /// <summary>
    /// Exposes the SFtpPacketInputStream to the base manager as its input; it has no output side,
    /// since sends go through the channel in SendPayload.
    /// </summary>
    private class SFtpIOManager : ISSHIOManager
    {
      private Stream m_sftpPacketInputStream;
      /// <summary>
      /// Same handle the input stream passes to ReceivePayload; the outer SFtpPacketIOManager
      /// creates and closes it.
      /// </summary>
      private EventWaitHandle m_endRead;

      public SFtpIOManager( Stream packetInputStream, EventWaitHandle endRead )
      {
        if( packetInputStream == null )
          throw new ArgumentNullException( "packetInputStream" );

        m_sftpPacketInputStream = packetInputStream;
        m_endRead = endRead;

      }

      public void DoConnect( )
      {
        // Do nothing
      }

      public void DoDisconnect( )
      {
        // The null check lets DoDisconnect run more than once without closing the stream twice.
        if( m_sftpPacketInputStream != null )
        {
          m_sftpPacketInputStream.Close( );
          m_sftpPacketInputStream = null;
        }
        // Do not dispose the end-read handle here, the outer IOManager owns it.
      }

      public void ShutdownRead( )
      {
        // Signals the handle the input stream waits on in ReceivePayload, so a reader waiting for
        // channel data can be released.
        m_endRead.Set( );
      }

      public Stream InputStream
      {
        get
        {
          return m_sftpPacketInputStream;
        }
      }

      public Stream OutputStream
      {
        get
        {
          throw new NotSupportedException( );
        }
      }
    }

    /// <summary>
    /// Registered as the first packet receiver in DoConnect; it consumes the SFTP length field
    /// before any later receiver sees the packet.
    /// </summary>
    private class SFtpPacketProcessor : ISSHPacketReceiver
    {
      void ISSHPacketReceiver.ReadPacket( System.Collections.Generic.IEnumerator<ISSHPacketReceiver> enumerator, Stream stream, ref int packetLength, ref SSHPacket packet, ref int count )
      {
        int dataLength = 0;
        // If the length can't be read or no receiver follows, nothing more is read and packet
        // keeps the value it came in with.
        if( SSHUInt32.TryRead( stream, ref dataLength, ref count ) && enumerator.MoveNext( ) )
        {
          // The next receiver must not read beyond the data of this packet.
          WindowStream windowStream = new WindowStream( stream, dataLength );
          windowStream.Transient = true;

          ISSHPacketReceiver packetReceiver = enumerator.Current;
          packetReceiver.ReadPacket( enumerator, windowStream, ref packetLength, ref packet, ref count );
        }
      }
    }


    /// <summary>
    /// Wraps an SFTP payload as SSH_MSG_CHANNEL_DATA with two write modes: the whole payload behind
    /// its own length, or, after SetDataWindow with a non-negative count, a slice of the serialized
    /// payload written as an SSH string.
    /// </summary>
    private class SFtpChannelDataPayload : ChannelDataPayloadBase
    {
      public SSHPacketPayload Payload
      {
        get
        {
          return m_payload;
        }
        set
        {
          m_payload = value;
          // The size is read once here and later changes to the payload are not picked up;
          // clearing m_data returns to whole-payload mode.
          m_payloadSize = value.GetCurrentSize( );
          m_data = null;
        }
      }

      public int PayloadSize
      {
        get
        {
          return m_payloadSize;
        }
      }

      public void SetPayload( SSHPacketPayload payload )
      {
        this.Payload = payload;
      }

      /// <summary>
      /// The given size becomes the written length prefix, so it has to equal what the payload's
      /// Write emits or the SFTP framing breaks.
      /// </summary>
      public void SetPayload( SSHPacketPayload payload, int payloadSize )
      {
        m_payload = payload;
        m_payloadSize = payloadSize;
        m_data = null;
      }

      public override byte ID
      {
        get
        {
          return ChannelPayload.Constants.SSH_MSG_CHANNEL_DATA;
        }
      }

      public override int GetPacketOverhead( )
      {
        return ( 9 );
      }

      protected override int DoGetCurrentSize( )
      {
        int size;

        // Payload length
        uint consumption = ( 4 + ( uint )this.ComputeWindowDataConsumption( ) );

        size = base.DoGetCurrentSize( );
        size = ( int )consumption + size;

        return size;
      }

      protected override void DoRead( Stream stream, ref int count )
      {
        // this payload is write only - reading is not implemented
        throw new NotSupportedException( );
      }

      protected override int DoWrite( Stream stream )
      {
        int count = base.DoWrite( stream );

        // Whole-payload mode writes the cached size and then the payload body.
        if( m_data == null )
        {
          // no offset & limit, write normally
          SSHUInt32.Write( m_payloadSize, stream, ref count );
          m_payload.Write( stream, ref count );
        }
        else
        {
          //use offset & count
          SSHString.Write( m_data, m_offset, m_count, stream, ref count );
        }

        return count;
      }

      /// <summary>
      /// This is the byte count charged against the channel window: the full payload, or only the
      /// current slice.
      /// </summary>
      public override int ComputeWindowDataConsumption( )
      {
        if( m_data == null )
        {
          return m_payloadSize;
        }
        else
        {
          return m_count;
        }
      }

      /// <summary>
      /// A negative count returns to whole-payload mode. Otherwise the payload is serialized once
      /// into m_data, and later calls only move the window, e.g. SetDataWindow(0, 32768) then
      /// SetDataWindow(32768, 17232) send a 50000-byte payload in two slices from one buffer.
      /// </summary>
      public override void SetDataWindow( int offset, int count )
      {
        if( count >= 0 )
        {
          // Make sure the buffer is initialized
          if( m_data == null )
          {
            // m_payloadSize is only a capacity hint; ToArray returns just the bytes written.
            using( MemoryStream stream = new MemoryStream( m_payloadSize ) )
            {
              int LocalCount = 0;
              m_payload.Write( stream, ref LocalCount );
              m_data = stream.ToArray( );
            }
          }

          m_offset = offset;
          m_count = count;
        }
        else
        {
          m_data = null;
        }
      }

      private SSHPacketPayload m_payload;
      private int m_payloadSize;
      private byte[] m_data;
      private int m_offset;
      private int m_count;
    }

    #region Fields

    /// <summary>
    /// The channel fields are set in DoConnect and reset in DoDisconnect; SendPayload reads them,
    /// so it needs DoConnect first.
    /// </summary>
    protected SSHConnectionProtocolChannel ChannelInternal;

    protected int RecipientChannelInternal;
    protected int SenderChannelInternal;
    protected SSHPacketIOManager OuterPacketIOManagerInternal;
    protected SFtp.SFtp SFtpInternal;

    private SFtpIOManager m_sftpIOManagerInternal;
    private SFtpPacketProcessor m_sftpPacketProcessor;

    /// <summary>
    /// Shared by the input stream and the inner IO manager; only this class closes it, in
    /// DoDisconnect.
    /// </summary>
    private EventWaitHandle m_endRead;

    #endregion

    public SFtpPacketIOManager( )
    {
      m_sftpPacketProcessor = new SFtpPacketProcessor( );
    }

    public void DoConnect( SSHConnectionProtocolChannel channel, SSHPacketIOManager packetIOManager, SFtp.SFtp sftp )
    {
      SSHConnectionManager connectionManager = packetIOManager.ConnectionManager;

      // Initialize IOManager stuff
      this.ConnectionManagerInternal = connectionManager;

      // Initialize channel related stuff
      this.ChannelInternal = channel;
      this.RecipientChannelInternal = channel.RecipientChannel;
      this.SenderChannelInternal = channel.SenderChannel;
      this.OuterPacketIOManagerInternal = packetIOManager;

      // Initialize SFtp related stuff
      this.SFtpInternal = sftp;

      this.AddPacketReceiver( m_sftpPacketProcessor );

      // Starts unsignaled; as a manual-reset event it stays set once ShutdownRead sets it, so
      // every later wait on it sees the signal.
      m_endRead = new ManualResetEvent( false );

      // Create SftpIOManager & init
      SFtpPacketInputStream sftpPacketInputStream = new SFtpPacketInputStream( this.OuterPacketIOManagerInternal, channel, m_endRead );
      m_sftpIOManagerInternal = new SFtpIOManager( sftpPacketInputStream, m_endRead );

      // Initialize with SSH protocol manager in charge of protocol.
      SSHProtocolManager protocolManager = connectionManager.ProtocolManager;

      // Initialize the underlying SSHPacketIOManager.
      this.DoConnect( connectionManager, m_sftpIOManagerInternal, protocolManager );
    }

    public override void DoDisconnect( )
    {
      // The event is closed after the inner manager, which holds the same handle, has been
      // disconnected.
      base.DoDisconnect( );

      if( m_sftpIOManagerInternal != null )
        m_sftpIOManagerInternal.DoDisconnect( );

      if( m_endRead != null )
      {
        m_endRead.Close( );
        m_endRead = null;
      }

      this.ConnectionManagerInternal = null;

      // Reset channel related stuff
      this.ChannelInternal = null;
      this.RecipientChannelInternal = 0;
      this.SenderChannelInternal = 0;
      this.OuterPacketIOManagerInternal = null;

      // Reset SFtp related stuff
      this.SFtpInternal = null;

      m_sftpIOManagerInternal = null;
    }

    public override int SendPayload( SSHPacketPayload payload, bool trace )
    {
      // Depends on the ordering of ChannelState: any state ordered before DataSent is refused with
      // an SFtpIOException.
      if( ChannelInternal.State < SSHConnectionProtocolChannel.ChannelState.DataSent )
        throw new SFtpIOException( "Cannot send SFtp packet because the SSH channel '{0}/{1}' is in state {2}", SenderChannelInternal, RecipientChannelInternal, ChannelInternal.State );

      // Payloads that need the SFTP session get it before they are wrapped and serialized.
      IRequiresSFtp requireSFtpPayload = payload as IRequiresSFtp;
      if( requireSFtpPayload != null )
        requireSFtpPayload.SFtp = this.SFtpInternal;

      SFtpChannelDataPayload channelDataPayload = new SFtpChannelDataPayload( );
      channelDataPayload.RecipientChannel = RecipientChannelInternal;
      channelDataPayload.SetPayload( payload );

      if( trace )
      {
        SFtpPayload sftpPayload = payload as SFtpPayload;
        // When the payload is not an SFtpPayload, the trace shows request number -1.
        TraceWriterInternal.WriteLine( "SFtpPacketIOManager sends {0}. Req#{1}", ( SFtpConstants.PacketType )payload.ID, ( ( sftpPayload != null ) ? sftpPayload.RequestID : -1 ) );
      }

      // Sent on the channel with the outer manager, because this manager's own IO manager has no
      // output stream.
      return ChannelInternal.SendPayload( OuterPacketIOManagerInternal, channelDataPayload, false );
    }

    protected override byte ReadActualID( Stream stream, ref int count )
    {
      return base.ReadActualID( stream, ref count );
    }

    protected override SSHPacket OnSSHPacketCreated( SSHPacket packet )
    {
      // Incoming payloads get the same SFTP session link as outgoing ones in SendPayload.
      IRequiresSFtp sftpPacket = packet.OpaquePayload as IRequiresSFtp;
      if( sftpPacket != null )
        sftpPacket.SFtp = this.SFtpInternal;

      return packet;
    }

    protected override string TracePacketReceived( SSHPacket packet, byte id )
    {
      SFtpConstants.PacketType packetType = ( SFtpConstants.PacketType )id;
      SSHPayload opaquePayload = packet.OpaquePayload;
      SFtpPayload sftpPayload = opaquePayload as SFtpPayload;

      return string.Format( "{0}/{1} Req#{2}", packetType.ToString( ), ( ( opaquePayload != null ) ? opaquePayload.GetType( ).Name : "<NULL PAYLOAD>" ), ( ( sftpPayload != null ) ? sftpPayload.RequestID.ToString( ) : "n/a" ) );
    }
  }
}
