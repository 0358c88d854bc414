/*
 * Layers SFTP packet handling over an SSH connection channel. Outgoing payloads are wrapped in
 * channel-data payloads that carry a 4-byte SFTP length prefix and are sent through the channel
 * using the outer packet manager. Incoming data is read from a packet input stream built on that
 * same outer manager and channel. DoConnect must run first: it captures the channel identifiers,
 * registers a receiver that strips the SFTP length, and connects the base class to a read-only IO
 * manager. Payloads that need the SFtp instance get it both before sending and when received
 * packets are created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
using Xceed.SSH.SFtp;
using Xceed.SSH.SFtp.Client;
using Xceed.Utils.Streams;

namespace Xceed.SSH.Client
{
  public class SFtpPacketIOManager : SSHPacketIOManager, ISSHPacketReceiver
  {
    protected SSHConnectionProtocolChannel ChannelInternal;
    protected int RecipientChannelInternal;
    protected int SenderChannelInternal;
    protected SSHPacketIOManager OuterPacketIOManagerInternal;
    protected SFtp SFtpInternal;

    private SFtpIOManager m_sftpIOManagerInternal;
    private SFtpPacketProcessor m_sftpPacketProcessor;

    public SFtpPacketIOManager()
    {
      m_sftpPacketProcessor = new SFtpPacketProcessor();
    }

    /// <summary>
    /// Fills every field that SendPayload and OnSSHPacketCreated read, so it must be called before
    /// either of them.
    /// </summary>
    public void DoConnect( SSHConnectionProtocolChannel channel, SSHPacketIOManager packetIOManager, SFtp sftp )
    {
      SSHConnectionManager manager = packetIOManager.ConnectionManager;

      ConnectionManagerInternal = manager;
      ChannelInternal = channel;
      RecipientChannelInternal = channel.RecipientChannel;
      SenderChannelInternal = channel.SenderChannel;
      OuterPacketIOManagerInternal = packetIOManager;
      SFtpInternal = sftp;

      AddPacketReceiver( m_sftpPacketProcessor );

      SFtpPacketInputStream sftpPacketInputStream = new SFtpPacketInputStream( OuterPacketIOManagerInternal, channel );
      m_sftpIOManagerInternal = new SFtpIOManager( sftpPacketInputStream );

      SSHProtocolManager protocolManager = manager.ProtocolManager;

      base.DoConnect( manager, m_sftpIOManagerInternal, protocolManager );
    }

    /// <summary>
    /// Resets every field that DoConnect set. After this, SendPayload fails when it dereferences
    /// ChannelInternal until DoConnect runs again.
    /// </summary>
    public override void DoDisconnect()
    {
      base.DoDisconnect();

      if( m_sftpIOManagerInternal != null )
        m_sftpIOManagerInternal.DoDisconnect();

      ConnectionManagerInternal = null;
      ChannelInternal = null;
      RecipientChannelInternal = 0;
      SenderChannelInternal = 0;
      OuterPacketIOManagerInternal = null;
      SFtpInternal = null;
      m_sftpIOManagerInternal = null;
    }

    public override int SendPayload( SSHPacketPayload payload, bool trace )
    {
      // Sending is refused while the channel is below LocalOpen. This relies on the declared
      // ordering of the StreamState values.
      if( ChannelInternal.State < StreamState.LocalOpen )
        throw new SFtpIOException( "Cannot send SFtp packet because the SSH channel '{0}/{1}' is in state {2}",
          SenderChannelInternal, RecipientChannelInternal, ChannelInternal.State );

      IRequiresSFtp requiresSFtp = payload as IRequiresSFtp;

      if( requiresSFtp != null )
        requiresSFtp.SFtp = SFtpInternal;

      // The wrapper records the payload's size once, at SetPayload time, so the payload should be
      // complete before it is wrapped.
      SFtpChannelDataPayload sftpPayload = new SFtpChannelDataPayload();

      sftpPayload.RecipientChannel = RecipientChannelInternal;
      sftpPayload.SetPayload( payload );

      if( trace )
      {
        var sftpPacketPayload = payload as SFtpPayload;
        // The payload ID is shown as an SFTP packet type, and the request number is -1 for
        // payloads that are not SFtpPayload.
        TraceWriterInternal.WriteLine( "SFtpPacketIOManager sends {0}. Req#{1}",
          (SFtpConstants.PacketType)payload.ID,
          (sftpPacketPayload != null) ? sftpPacketPayload.RequestID : -1 );
      }

      return ChannelInternal.SendPayload( OuterPacketIOManagerInternal, sftpPayload, false );
    }

    protected override byte ReadActualID( Stream stream, ref int count )
    {
      return base.ReadActualID( stream, ref count );
    }

    protected override SSHPacket OnSSHPacketCreated( SSHPacket packet )
    {
      IRequiresSFtp requiresSFtp = packet.OpaquePayload as IRequiresSFtp;

      if( requiresSFtp != null )
        requiresSFtp.SFtp = SFtpInternal;

      return packet;
    }

    /// <summary>
    /// Builds the trace text from the type name, the payload class and the request ID; for example,
    /// a non-SFTP payload ends in "Req#n/a".
    /// </summary>
    protected override string TracePacketReceived( SSHPacket packet, byte id )
    {
      SFtpConstants.PacketType packetType = (SFtpConstants.PacketType)id;
      SSHPayload packetPayload = packet.OpaquePayload;
      SFtpPayload sftpPacketPayload = packetPayload as SFtpPayload;

      return string.Format( "{0}/{1} Req#{2}", packetType.ToString(),
        packetPayload != null ? packetPayload.GetType().Name : "<NULL PAYLOAD>",
        sftpPacketPayload != null ? sftpPacketPayload.RequestID.ToString() : "n/a" );
    }

    /// <summary>
    /// Exposes only an input stream. OutputStream throws, so outgoing data must go through
    /// ChannelInternal.SendPayload rather than this manager.
    /// </summary>
    private class SFtpIOManager : ISSHIOManager
    {
      private Stream m_sftpPacketInputStream;

      public SFtpIOManager( Stream packetInputStream )
      {
        if( packetInputStream == null )
          throw new ArgumentNullException( "packetInputStream" );

        m_sftpPacketInputStream = packetInputStream;
      }

      #region ISSHIOManager Members

      public void DoConnect()
      {
      }

      /// <summary>
      /// The stream is nulled after closing, so a second call does nothing.
      /// </summary>
      public void DoDisconnect()
      {
        if( m_sftpPacketInputStream != null )
        {
          m_sftpPacketInputStream.Close();
          m_sftpPacketInputStream = null;
        }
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
          throw new NotSupportedException();
        }
      }

      #endregion
    }

    /// <summary>
    /// Reads the 4-byte SFTP length, which advances count by 4, and hands the rest of the stream to
    /// the next receiver in the chain. If no receiver follows, only the length is consumed and
    /// packet is left untouched.
    /// </summary>
    private class SFtpPacketProcessor : ISSHPacketReceiver
    {
      #region ISSHPacketReceiver Members

      void ISSHPacketReceiver.ReadPacket( IEnumerator<ISSHPacketReceiver> enumerator, Stream stream, ref int packetLength, ref SSHPacket packet, ref int count )
      {
        int sftpPacketLength = (int)SSHUInt32.Read( stream, ref count );

        if( enumerator.MoveNext() )
        {
          // The window limits the next receiver to sftpPacketLength bytes of the underlying
          // stream.
          WindowStream sftpPacketStream = new WindowStream( stream, sftpPacketLength );
          sftpPacketStream.Transient = true;

          ISSHPacketReceiver nextReceiver = enumerator.Current;

          nextReceiver.ReadPacket( enumerator, sftpPacketStream, ref packetLength, ref packet, ref count );
        }
      }

      #endregion
    }

    /// <summary>
    /// Write-only wrapper that has two modes. By default it writes the SFTP length followed by the
    /// whole payload. After SetDataWindow with a non-negative count, it writes a slice of the
    /// cached serialized payload as an SSH string instead.
    /// </summary>
    private class SFtpChannelDataPayload : ChannelDataPayloadBase
    {
      private SSHPacketPayload m_payload;
      private int m_payloadSize;

      private byte[] m_data;
      private int m_offset;
      private int m_count;

      public SSHPacketPayload Payload
      {
        get
        {
          return m_payload;
        }
        set
        {
          m_payload = value;
          // Caching the size here means later changes to the payload are not reflected. A null
          // value fails on GetCurrentSize.
          m_payloadSize = value.GetCurrentSize();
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
      /// Takes the caller's size as given, without calling GetCurrentSize.
      /// </summary>
      public void SetPayload( SSHPacketPayload payload, int payloadSize )
      {
        m_payload = payload;
        m_payloadSize = payloadSize;
        m_data = null;
      }

      protected override int DoGetCurrentSize()
      {
        int currentSize;

        // For a 100-byte payload this is 4 + 100 + the base size. With a 30-byte window it is 4 +
        // 30 + the base size, because the SSH string's own length prefix takes the place of the
        // SFTP length field.
        currentSize = ( 4 // sftpPacketSize field length
          + this.ComputeWindowDataConsumption() );

        currentSize += base.DoGetCurrentSize();

        return currentSize;
      }

      protected override void DoRead( Stream stream, ref int count )
      {
        throw new NotSupportedException();
      }

      protected override int DoWrite( Stream stream )
      {
        int count = base.DoWrite( stream );

        if( m_data == null )
        {
          SSHUInt32.Write( m_payloadSize, stream, ref count );
          m_payload.Write( stream, ref count );
        }
        else
        {
          SSHString.Write( m_data, m_offset, m_count, stream, ref count );
        }

        return count;
      }

      public override int ComputeWindowDataConsumption()
      {
        if( m_data == null )
          return m_payloadSize;

        return m_count;
      }

      /// <summary>
      /// The payload is serialized only once. Later windows, for example offset 0 count 30 and then
      /// offset 30 count 30, slice the same cached bytes. A negative count drops the cache and
      /// returns to whole-payload mode.
      /// </summary>
      public override void SetDataWindow( int offset, int count )
      {
        if( count >= 0 )
        {
          if( m_data == null )
          {
            // The stream's initial capacity is the recorded payload size, so the buffer is sized
            // to that value from the start.
            using( MemoryStream memoryStream = new MemoryStream( m_payloadSize ) )
            {
              int streamCount = 0;
              m_payload.Write( memoryStream, ref streamCount );

              m_data = memoryStream.ToArray();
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
    }
  }
}
