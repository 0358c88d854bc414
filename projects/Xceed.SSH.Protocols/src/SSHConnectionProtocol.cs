using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
  /// <summary>
  /// The connection protocol of RFC 4254: session channels, their windows, requests and close.
  /// </summary>
  public class SSHConnectionProtocol : SSHProtocol
  {
    /// <summary>
    /// A 2 MiB window, and a 32 KiB packet, which is the payload size every SSH implementation has
    /// to accept.
    /// </summary>
    public const int DefaultWindowSize = 2 * 1024 * 1024;
    public const int DefaultMaximumPacketSize = 32 * 1024;

    private readonly Dictionary<int, SSHConnectionProtocolChannel> m_channels = new Dictionary<int, SSHConnectionProtocolChannel>();
    /// <summary>
    /// Local channel numbers start at 0 and go up; a number is never handed out twice on one
    /// connection.
    /// </summary>
    private int m_nextChannel;
    protected SSHPacketIOManager PacketIOManagerInternal;

    /// <summary>
    /// Whether CloseChannel waits for the server's close message; null waits too.
    /// </summary>
    public bool? WaitForChannelCloseMessage { get; set; }

    protected override void DoConnect( SSHConnectionManager connectionManager )
    {
      SSHPacketIOManager manager = connectionManager.PacketIOManager;
      byte priority = SSHPacketIOManager.PacketHandlerPriorityNormal;

      this.PacketIOManagerInternal = manager;
      // Global requests, window adjustments, EOF, close and channel requests are handled as they
      // arrive; the other types wait for a ReceivePayload call.
      manager.AddPacketPayloadType<GlobalRequestPayload>( 80, this.OnGlobalRequestReceived, priority );
      manager.AddPacketPayloadType<ChannelOpenConfirmationPayload>( 91 );
      manager.AddPacketPayloadType<ChannelOpenFailurePayload>( 92 );
      manager.AddPacketPayloadType<ChannelWindowAdjustPayload>( 93, this.OnWindowAdjustReceived, priority );
      manager.AddPacketPayloadType<ChannelDataPayload>( 94 );
      manager.AddPacketPayloadType<ChannelExtendedDataPayload>( 95 );
      manager.AddPacketPayloadType<ChannelEofPayload>( 96, this.OnEofReceived, priority );
      manager.AddPacketPayloadType<ChannelClosePayload>( 97, this.OnCloseReceived, priority );
      manager.AddPacketPayloadType<ChannelRequestPayload>( 98, this.OnChannelRequestReceived, priority );
      manager.AddPacketPayloadType<ChannelSuccessPayload>( 99 );
      manager.AddPacketPayloadType<ChannelFailurePayload>( 100 );
    }

    protected override void DoDisconnect()
    {
      SSHConnectionProtocolChannel[] channels;

      lock( m_channels )
      {
        // The table is copied and emptied under the lock, and OnClosed runs after the lock is
        // released, so ChannelClosed handlers never run while it is held.
        channels = new List<SSHConnectionProtocolChannel>( m_channels.Values ).ToArray();
        m_channels.Clear();
      }

      foreach( SSHConnectionProtocolChannel channel in channels )
        channel.OnClosed();

      this.PacketIOManagerInternal.RemovePacketHandlers( this.OnGlobalRequestReceived, this.OnWindowAdjustReceived, this.OnEofReceived, this.OnCloseReceived, this.OnChannelRequestReceived );
      this.PacketIOManagerInternal.RemovePacketPayloadTypes( 80, 91, 92, 93, 94, 95, 96, 97, 98, 99, 100 );
    }

    /// <summary>
    /// Keeps the window and packet size in the range servers accept.
    /// </summary>
    public static void OverrideChannelParameters( ref int windowSize, ref int maximumPacketSize, SSHIdentificationStringByteReader serverIdentification, ISSHTraceWriter traceWriter )
    {
      // For example, a window of 0 becomes 2097152; a maximum packet of 0 with a window of 16000
      // becomes 16000, and with the default window it becomes 32768.
      if( windowSize <= 0 )
        windowSize = DefaultWindowSize;

      if( ( maximumPacketSize <= 0 ) || ( maximumPacketSize > windowSize ) )
        maximumPacketSize = Math.Min( DefaultMaximumPacketSize, windowSize );

      if( traceWriter != null )
        traceWriter.WriteLine( "SSHConnectionProtocol.OverrideChannelParameters(): window {0}, maximum packet {1} for {2}", windowSize, maximumPacketSize, serverIdentification );
    }

    /// <summary>
    /// Opens a "session" channel (RFC 4254 section 6.1).
    /// </summary>
    public SSHConnectionProtocolChannel OpenInteractiveSessionChannel( int windowSize, int windowAdjustThreshold, long maximumWindowSize, int maximumPacketSize )
    {
      SSHConnectionProtocolChannel channel;

      lock( m_channels )
      {
        // maximumWindowSize is clamped to int.MaxValue before the channel stores it.
        channel = new SSHConnectionProtocolChannel( this, m_nextChannel++, windowSize, windowAdjustThreshold, ( int )Math.Min( maximumWindowSize, int.MaxValue ) );
        // The channel is in the table before the open request goes out, so a window adjustment or
        // close that arrives early still finds it.
        m_channels.Add( channel.SenderChannel, channel );
      }

      ChannelOpenPayload open = new ChannelOpenPayload();
      open.ChannelType = "session";
      open.SenderChannel = channel.SenderChannel;
      open.InitialWindowSize = windowSize;
      open.MaximumPacketSize = maximumPacketSize;

      SSHPacketIOManager manager = this.PacketIOManagerInternal;
      manager.SendPayload( open );

      // Only a reply whose recipient equals this channel's local number ends the wait.
      SSHPacketPayload reply = manager.ReceivePayload( channel.IsForThisChannel, typeof( ChannelOpenConfirmationPayload ), typeof( ChannelOpenFailurePayload ) );
      ChannelOpenFailurePayload failure = reply as ChannelOpenFailurePayload;

      if( failure != null )
      {
        // A refused channel is dropped from the table and never reaches the Open state.
        this.Forget( channel );
        throw new SSHOpenChannelFailedException( open.ChannelType, failure );
      }

      channel.OnOpened( (ChannelOpenConfirmationPayload)reply );
      return channel;
    }

    public void StartCommand( SSHConnectionProtocolChannel channel, string command )
    {
      this.StartCommand( channel, command, this.ConnectionManager.ReceivePayloadTimeout );
    }

    /// <summary>
    /// Sends an "exec" request and waits for the server's answer.
    /// </summary>
    public void StartCommand( SSHConnectionProtocolChannel channel, string command, int timeout )
    {
      // The command goes out as one UTF-8 string; null sends an empty command.
      this.SendRequest( channel, "exec", Encoding.UTF8.GetBytes( command ?? string.Empty ), timeout );
    }

    public void StartSubsystem( SSHConnectionProtocolChannel channel, string subsystemName )
    {
      this.SendRequest( channel, "subsystem", Encoding.UTF8.GetBytes( subsystemName ), this.ConnectionManager.ReceivePayloadTimeout );
    }

    public void SignalChannelEof( SSHConnectionProtocolChannel channel )
    {
      // EOF is sent at most once, and only on an Open channel.
      if( ( channel == null ) || ( channel.State != SSHConnectionProtocolChannelState.Open ) || channel.EofSent )
        return;

      ChannelEofPayload eof = new ChannelEofPayload();
      eof.RecipientChannel = channel.RecipientChannel;
      channel.EofSent = true;
      this.PacketIOManagerInternal.SendPayload( eof );
    }

    /// <summary>
    /// Sends the close message and, unless WaitForChannelCloseMessage is false, waits for the
    /// server's (RFC 4254 section 5.3).
    /// </summary>
    public void CloseChannel( SSHConnectionProtocolChannel channel )
    {
      if( ( channel == null ) || ( channel.State == SSHConnectionProtocolChannelState.Closed ) )
        return;

      // SendClose returns true when the close was sent by this call or is already pending;
      // WaitForChannelCloseMessage only skips the wait when it is false, so null waits.
      if( channel.SendClose() && ( this.WaitForChannelCloseMessage != false ) )
      {
        // A timeout is only traced; the channel is forgotten and marked closed either way.
        if( !channel.ClosedEvent.WaitOne( this.ConnectionManager.ReceivePayloadTimeout ) )
          this.ConnectionManager.TraceWriter.WriteLine( "SSHConnectionProtocol.CloseChannel(): no close message from the server for {0}", channel );
      }

      this.Forget( channel );
      channel.OnClosed();
    }

    private void SendRequest( SSHConnectionProtocolChannel channel, string requestType, byte[] argument, int timeout )
    {
      ChannelRequestPayload request = new ChannelRequestPayload();
      request.RecipientChannel = channel.RecipientChannel;
      request.RequestType = requestType;
      request.WantReply = true;

      MemoryStream fields = new MemoryStream();
      SSHString.Write( argument, fields );
      request.RequestFields = fields.ToArray();

      SSHPacketIOManager manager = this.PacketIOManagerInternal;
      manager.SendPayload( request );

      // Waits for success or failure on this channel within the given timeout.
      SSHPacketPayload reply = manager.ReceivePayload( channel.IsForThisChannel, timeout, true, typeof( ChannelSuccessPayload ), typeof( ChannelFailurePayload ) );

      if( reply is ChannelFailurePayload )
        throw new SSHConnectionProtocolException( "The server refused the '{0}' request on channel {1}.", requestType, channel );
    }

    internal SSHPacketIOManager PacketIOManager
    {
      get { return this.PacketIOManagerInternal; }
    }

    private void Forget( SSHConnectionProtocolChannel channel )
    {
      lock( m_channels )
      {
        m_channels.Remove( channel.SenderChannel );
      }
    }

    private SSHConnectionProtocolChannel Find( int localChannel )
    {
      SSHConnectionProtocolChannel channel;

      lock( m_channels )
      {
        m_channels.TryGetValue( localChannel, out channel );
      }

      return channel;
    }

    protected bool OnGlobalRequestReceived( SSHPacket packet )
    {
      GlobalRequestPayload request = ( (SSHPacket<GlobalRequestPayload>)packet ).Payload;

      // Every global request is refused, and a reply is sent only when the server asked for one.
      if( request.WantReply )
        this.PacketIOManagerInternal.SendPayload( new RequestFailurePayload() );

      return true;
    }

    protected bool OnWindowAdjustReceived( SSHPacket packet )
    {
      ChannelWindowAdjustPayload adjust = ( (SSHPacket<ChannelWindowAdjustPayload>)packet ).Payload;
      SSHConnectionProtocolChannel channel = this.Find( adjust.RecipientChannel );

      // The cast back to uint lets an adjustment above int.MaxValue add as a positive amount; an
      // adjustment for an unknown channel is ignored.
      if( channel != null )
        channel.AddRemoteWindow( (uint)adjust.BytesToAdd );

      return true;
    }

    protected bool OnEofReceived( SSHPacket packet )
    {
      SSHConnectionProtocolChannel channel = this.Find( ( (SSHPacket<ChannelEofPayload>)packet ).Payload.RecipientChannel );

      if( channel != null )
        channel.EofReceived = true;

      return true;
    }

    protected bool OnCloseReceived( SSHPacket packet )
    {
      SSHConnectionProtocolChannel channel = this.Find( ( (SSHPacket<ChannelClosePayload>)packet ).Payload.RecipientChannel );

      if( channel != null )
      {
        // The close is answered with ours when we have not sent it yet.
        channel.SendClose();
        // The channel is removed before OnClosed, so its handlers no longer find it through Find.
        this.Forget( channel );
        channel.OnClosed();
      }

      return true;
    }

    protected bool OnChannelRequestReceived( SSHPacket packet )
    {
      ChannelRequestPayload request = ( (SSHPacket<ChannelRequestPayload>)packet ).Payload;
      SSHConnectionProtocolChannel channel = this.Find( request.RecipientChannel );
      MemoryStream fields = new MemoryStream( request.RequestFields, false );
      int count = 0;

      if( channel != null )
      {
        // Only exit-status and exit-signal are recorded; any other request type is ignored.
        if( request.RequestType == "exit-status" )
        {
          channel.ChannelExitStatus = new SSHChannelExitStatus( SSHUInt32.Read( fields, ref count ) );
        }
        else if( request.RequestType == "exit-signal" )
        {
          SSHChannelExitSignal signal = new SSHChannelExitSignal();
          signal.SignalName = SSHString.Read( fields, Encoding.ASCII, ref count );
          signal.CoreDumped = SSHBool.Read( fields, ref count );
          signal.ErrorMessage = SSHString.Read( fields, Encoding.UTF8, ref count );
          signal.LanguageTag = SSHString.Read( fields, Encoding.ASCII, ref count );
          channel.ChannelExitSignal = signal;
        }
      }

      // Every request that wants a reply is refused, including the ones recorded above; a request
      // for an unknown channel gets no reply.
      if( request.WantReply && ( channel != null ) )
      {
        ChannelFailurePayload failure = new ChannelFailurePayload();
        failure.RecipientChannel = channel.RecipientChannel;
        this.PacketIOManagerInternal.SendPayload( failure );
      }

      return true;
    }
  }

  public enum SSHConnectionProtocolChannelState
  {
    Closed = 0,
    Opening = 1,
    Open = 2,
    Closing = 3
  }

  public class SSHChannelExitStatus
  {
    public SSHChannelExitStatus( int exitStatus )
    {
      this.ExitStatus = exitStatus;
    }

    public int ExitStatus { get; private set; }
  }

  public class SSHChannelExitSignal
  {
    public string SignalName { get; set; }
    public bool CoreDumped { get; set; }
    public string ErrorMessage { get; set; }
    public string LanguageTag { get; set; }

    public override string ToString()
    {
      return this.SignalName;
    }
  }

  /// <summary>
  /// One channel: SenderChannel is the local number, RecipientChannel the server's. The local
  /// window is what the server may still send; the remote window what this side may send.
  /// </summary>
  public class SSHConnectionProtocolChannel
  {
    public static class ChannelState
    {
      public const SSHConnectionProtocolChannelState DataSent = SSHConnectionProtocolChannelState.Open;
    }

    private readonly SSHConnectionProtocol m_protocol;
    private readonly object m_windowLock = new object();
    private readonly long m_windowAdjustThreshold;
    private readonly long m_windowTargetSize;
    private long m_localWindow;
    private long m_remoteWindow;
    private int m_closeSent;
    private int m_closed;

    internal SSHConnectionProtocolChannel( SSHConnectionProtocol protocol, int senderChannel, int windowSize, int windowAdjustThreshold, int maximumWindowSize )
    {
      m_protocol = protocol;
      this.SenderChannel = senderChannel;
      m_localWindow = windowSize;
      // The target is never below the initial window. With a 2 MiB window and a maximum of 0, the
      // target is 2 MiB and the default threshold is 1 MiB.
      m_windowTargetSize = Math.Max( windowSize, maximumWindowSize );
      // A threshold of 0 or less falls back to half the initial window.
      m_windowAdjustThreshold = ( windowAdjustThreshold > 0 ) ? windowAdjustThreshold : windowSize / 2;
      this.State = SSHConnectionProtocolChannelState.Opening;
      this.ClosedEvent = new ManualResetEvent( false );
    }

    public event EventHandler ChannelClosed;

    public int SenderChannel { get; private set; }
    public int RecipientChannel { get; private set; }
    public long MaximumRemotePacketLength { get; private set; }
    public SSHConnectionProtocolChannelState State { get; private set; }
    public SSHChannelExitStatus ChannelExitStatus { get; internal set; }
    public SSHChannelExitSignal ChannelExitSignal { get; internal set; }
    public bool EofReceived { get; internal set; }
    public bool EofSent { get; internal set; }
    public ManualResetEvent ClosedEvent { get; private set; }

    public long RemoteWindow
    {
      get { lock( m_windowLock ) { return m_remoteWindow; } }
    }

    internal bool IsForThisChannel( SSHPacketPayload payload )
    {
      int recipient;
      return SSHConnectionProtocolChannel.TryGetRecipient( payload, out recipient ) && ( recipient == this.SenderChannel );
    }

    internal void OnOpened( ChannelOpenConfirmationPayload confirmation )
    {
      this.RecipientChannel = confirmation.SenderChannel;
      // The uint casts make server values above int.MaxValue large positive numbers instead of
      // negative ones.
      this.MaximumRemotePacketLength = (uint)confirmation.MaximumPacketSize;
      m_remoteWindow = (uint)confirmation.InitialWindowSize;
      this.State = SSHConnectionProtocolChannelState.Open;
    }

    internal bool SendClose()
    {
      // Only the first call on an Open channel sends the close. Later calls return true while the
      // channel is Closing and false once it is Closed or still Opening.
      if( ( this.State != SSHConnectionProtocolChannelState.Open ) || ( Interlocked.Exchange( ref m_closeSent, 1 ) != 0 ) )
        return this.State == SSHConnectionProtocolChannelState.Closing;

      this.State = SSHConnectionProtocolChannelState.Closing;
      ChannelClosePayload close = new ChannelClosePayload();
      close.RecipientChannel = this.RecipientChannel;
      m_protocol.PacketIOManager.SendPayload( close );
      return true;
    }

    internal void OnClosed()
    {
      // OnClosed can be reached from the server's close, from CloseChannel and from disconnection;
      // only the first call has any effect.
      if( Interlocked.Exchange( ref m_closed, 1 ) != 0 )
        return;

      this.State = SSHConnectionProtocolChannelState.Closed;

      lock( m_windowLock )
      {
        // Wakes senders that are waiting for window, so they see Closed and throw instead of
        // waiting until the timeout.
        Monitor.PulseAll( m_windowLock );
      }

      // The handlers run before the waiters of ClosedEvent go on.
      try
      {
        if( this.ChannelClosed != null )
          this.ChannelClosed( this, EventArgs.Empty );
      }
      finally
      {
        this.ClosedEvent.Set();
      }
    }

    internal void AddRemoteWindow( uint bytes )
    {
      lock( m_windowLock )
      {
        m_remoteWindow += bytes;
        Monitor.PulseAll( m_windowLock );
      }
    }

    /// <summary>
    /// Sends a payload on this channel; a data payload goes in pieces of at most the server's
    /// maximum packet size, each first waiting until the server's window holds it (RFC 4254
    /// section 5.2).
    /// </summary>
    public int SendPayload( SSHPacketIOManager packetIOManager, SSHPacketPayload payload, bool trace )
    {
      ISSHConnectionProtocolChannelWindowDataConsumer consumer = payload as ISSHConnectionProtocolChannelWindowDataConsumer;

      if( consumer == null )
        return packetIOManager.SendPayload( payload, trace );

      int consumption = consumer.ComputeWindowDataConsumption();
      // Each piece is no larger than the server's maximum packet minus the overhead, and never
      // below 1 byte. With a maximum of 32768 and an overhead of 768, 100000 bytes go as 32000,
      // 32000, 32000 and 4000.
      int pieceSize = (int)Math.Max( 1, Math.Min( consumption, this.MaximumRemotePacketLength - consumer.GetPacketOverhead() ) );
      int timeout = packetIOManager.ConnectionManager.ReceivePayloadTimeout;
      int sent = 0;
      int offset = 0;

      do
      {
        // The data window is set only when the payload is split, so a payload that fits is sent
        // untouched.
        int count = Math.Min( pieceSize, consumption - offset );

        if( count < consumption )
          consumer.SetDataWindow( offset, count );

        lock( m_windowLock )
        {
          // The whole piece must fit in the server's window before it is sent. Each wait releases
          // the lock until AddRemoteWindow or OnClosed pulses it, and each wait can last up to the
          // full timeout.
          while( m_remoteWindow < count )
          {
            if( this.State == SSHConnectionProtocolChannelState.Closed )
              throw new SSHConnectionProtocolException( "Channel {0} is closed.", this );

            if( !Monitor.Wait( m_windowLock, timeout ) )
              throw new SSHTimeoutException( timeout, "SSHConnectionProtocolChannel.SendPayload()", "window adjustment" );
          }

          // The window is taken under the lock before sending, so concurrent senders never spend
          // the same bytes twice.
          m_remoteWindow -= count;
        }

        // The same payload object goes out once per piece, with its data window moved forward each
        // time.
        sent += packetIOManager.SendPayload( payload, trace );
        offset += count;
      }
      while( offset < consumption );

      return sent;
    }

    /// <summary>
    /// Takes the next payload of type T for this channel, giving back window for its data.
    /// </summary>
    public T ReceivePayload<T>( SSHPacketIOManager packetIOManager, int timeout, bool trace, WaitHandle cancelReceive ) where T : SSHPacketPayload
    {
      T payload = packetIOManager.ReceivePayload( this.IsForThisChannel, timeout, true, cancelReceive, trace, typeof( T ) ) as T;

      if( payload != null )
      {
        // Charges the local window without giving it back; window is returned below only while the
        // channel is still Open.
        this.PacketIOManagerPacketHandler( payload, false );

        long bytesToAdjust = this.ComputeLocalWindowAdjustmentBytes();

        if( ( bytesToAdjust > 0 ) && ( this.State == SSHConnectionProtocolChannelState.Open ) )
          this.AdjustLocalWindow( bytesToAdjust );
      }

      return payload;
    }

    /// <summary>
    /// For a packet handler: true when the payload belongs to this channel, whose local window
    /// its data then uses. Data ignored gives its window back at once.
    /// </summary>
    public bool PacketIOManagerPacketHandler( SSHPacketPayload payload, bool ignoreData )
    {
      if( !this.IsForThisChannel( payload ) )
        return false;

      ISSHConnectionProtocolChannelWindowDataConsumer consumer = payload as ISSHConnectionProtocolChannelWindowDataConsumer;

      if( consumer != null )
      {
        lock( m_windowLock )
        {
          m_localWindow -= consumer.ComputeWindowDataConsumption();
        }

        // Data that nobody reads would otherwise use up the window for good and stall the server.
        if( ignoreData && ( this.State == SSHConnectionProtocolChannelState.Open ) )
        {
          long bytesToAdjust = this.ComputeLocalWindowAdjustmentBytes();

          if( bytesToAdjust > 0 )
            this.AdjustLocalWindow( bytesToAdjust );
        }
      }

      return true;
    }

    /// <summary>
    /// The bytes that bring the local window back to its target once it fell under the
    /// threshold; else 0.
    /// </summary>
    public long ComputeLocalWindowAdjustmentBytes()
    {
      lock( m_windowLock )
      {
        // For example, with a target of 2097152 and a threshold of 1048576, a window of 1000000
        // gives 1097152, while a window of exactly 1048576 gives 0.
        return ( m_localWindow < m_windowAdjustThreshold ) ? m_windowTargetSize - m_localWindow : 0;
      }
    }

    public void AdjustLocalWindow( long bytes )
    {
      ChannelWindowAdjustPayload adjust = new ChannelWindowAdjustPayload();
      adjust.RecipientChannel = this.RecipientChannel;
      // The wire field is a uint32; amounts stay below int.MaxValue because the target was clamped
      // to that value.
      adjust.BytesToAdd = (int)bytes;

      lock( m_windowLock )
      {
        // The window is raised before the message is sent, so data the server sends in reply is
        // always covered.
        m_localWindow += bytes;
      }

      m_protocol.PacketIOManager.SendPayload( adjust );
    }

    public override string ToString()
    {
      return string.Format( "#{0}/{1} {2}", this.SenderChannel, this.RecipientChannel, this.State );
    }

    private static bool TryGetRecipient( SSHPacketPayload payload, out int recipient )
    {
      ChannelPayload channelPayload = payload as ChannelPayload;
      ChannelExtendedDataPayload extended = payload as ChannelExtendedDataPayload;

      // Extended data is checked separately from ChannelPayload; any other payload gives -1 and
      // false, and so belongs to no channel.
      recipient = ( channelPayload != null ) ? channelPayload.RecipientChannel : ( extended != null ) ? extended.RecipientChannel : -1;
      return ( channelPayload != null ) || ( extended != null );
    }
  }
}
