/*
 * Opens an SSH session channel on an authenticated client, lets a subclass start its service on
 * that channel, and exposes the channel's output, error and input as streams. Packet handlers put
 * incoming channel data and stderr extended data on concurrent queues and signal auto-reset
 * events, and the read streams take from those queues, blocking until data arrives or the channel
 * leaves the Open state, while widening the local window as data is consumed. The call order is
 * ConnectChannel, then optionally PassEnvironmentVariable, then ConnectSession; DisconnectSession
 * closes the streams, the service and the channel. When the channel closes, a null entry is queued
 * as an end marker, waiting readers are woken, the handlers are removed and the completion wait
 * handle is set. ExecuteCommandSession uses this to run one command and report its exit status by
 * blocking, through a task, or through an event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

namespace Xceed.SSH.Client
{
	/// <summary>
	/// Subclasses supply ConnectService, DisconnectService and IsServiceConnected; the base class
	/// owns channel setup, packet routing, buffering and teardown.
	/// </summary>
	public abstract class InteractiveSession : IDisposable
	{
        #region constants

        //////////////////////////////////////////////////////////////////////
        // Global Constants
        //////////////////////////////////////////////////////////////////////
        public const int DefaultMaximumReceivePacketSize = 1048576;
        /// <summary>
        /// Used as both the initial and the target local window size unless the properties are
        /// changed before ConnectChannel.
        /// </summary>
        public const int DefaultTargetWindowSize = 16384;
        /// <summary>
        /// Passed to OpenInteractiveSessionChannel as the window adjustment threshold.
        /// </summary>
        public const int DefaultWindowSizeAdjustThreshold = 8192;

        #endregion

		/// <summary>
		/// ConnectChannel overwrites this with the connection manager's writer.
		/// PassEnvironmentVariable and WriteData call it without a null test, so they need
		/// ConnectChannel or the setter to have run first.
		/// </summary>
		protected ISSHTraceWriter TraceWriterInternal;

		// disposed data members
		private bool m_disposed;

		/// <summary>
		/// Set by ConnectChannel or by a subclass constructor, and cleared by DisconnectSession.
		/// </summary>
		protected SSHClient SSHClientInternal;
		protected SSHConnectionProtocolChannel ChannelInternal;

		/// <summary>
		/// Set in OnChannelClosed and reset by each ConnectChannel. Because it is a manual-reset
		/// event, it stays signalled and releases every waiter until the next channel is opened.
		/// </summary>
		protected ManualResetEvent ChannelClosedEvent;

		/// <summary>
		/// Both ignore flags start true, so data and stderr packets arriving before GetOutputStream
		/// or GetErrorStream is called are not queued.
		/// </summary>
		public InteractiveSession()
		{
			LocalWindowInitialSizeInternal = DefaultTargetWindowSize;
			LocalWindowAdjustmentThresholdInternal = DefaultWindowSizeAdjustThreshold;
			LocalWindowTargetSizeInternal = DefaultTargetWindowSize;
			MaximumReceivePacketSizeInternal = DefaultMaximumReceivePacketSize;

			IgnoreOutputDataInternal = true;
			IgnoreErrorDataInternal = true;

			OutputReceivedDataInternal = new ConcurrentQueue<byte[]>();
			ErrorReceivedDataInternal = new ConcurrentQueue<byte[]>();

			this.ChannelClosedEvent = new ManualResetEvent( false );
		}

		public void Dispose()
		{
			// Dispose of unmanaged resources.
			Dispose( true );

			// Suppress finalization.
			GC.SuppressFinalize( this );
		}

		~InteractiveSession()
		{
			Dispose( false );
		}

		/// <summary>
		/// The disposing path disconnects first, because DisconnectSession calls CheckIfDisposed
		/// and would throw once m_disposed is set. The finalizer path only sets the flag and
		/// touches no other managed objects.
		/// </summary>
		protected virtual void Dispose( bool disposing )
		{
			// don't do anything if already disposed
			if( m_disposed == false )
			{
				// dispose of our managed resources if Dispose() was explicitly called
				if( disposing )
				{
					this.DisconnectSession();

					this.ChannelClosedEvent.Dispose();
					this.ChannelClosedEvent = null;
				}

				// flag that this instance has been disposed
				m_disposed = true;
			}
		}

		protected void CheckIfDisposed()
		{
			// throw an exception if user attempts to use a disposed object
			if( m_disposed == true )
				throw new ObjectDisposedException( this.GetType().Name );
		}

		public SSHClient SSHClient
		{
			get
			{
				return this.SSHClientInternal;
			}
		}

		public SSHConnectionProtocolChannel Channel
		{
			get{ return this.ChannelInternal; }
		}

		public ISSHTraceWriter TraceWriter
		{
			get{ return this.TraceWriterInternal; }
			set
			{
				this.CheckIfDisposed();
				this.TraceWriterInternal = value;
			}
		}

		/// <summary>
		/// Delegates to the subclass, which decides when its service counts as connected.
		/// </summary>
		public bool Connected
		{
			get{ return this.IsServiceConnected(); }
		}

		protected abstract void ConnectService( SSHConnectionProtocolChannel channel, SSHConnectionProtocol connectionProtocol, SSHPacketIOManager packetIOManager, SSHClient sshClient );
		protected abstract void DisconnectService( SSHConnectionProtocolChannel channel, SSHConnectionProtocol connectionProtocol );
		protected abstract bool IsServiceConnected();

		/// <summary>
		/// This and the two other window fields are cast to int in ConnectChannel, so values above
		/// int.MaxValue are truncated by the unchecked cast.
		/// </summary>
		protected long LocalWindowInitialSizeInternal;
		public long LocalWindowAdjustmentThreshold
		{
			get{ return this.LocalWindowAdjustmentThresholdInternal; }
			set
			{
				this.LocalWindowAdjustmentThresholdInternal = value;
			}
		}

		protected long LocalWindowAdjustmentThresholdInternal;
		public long LocalWindowInitialSize
		{
			get{ return this.LocalWindowInitialSizeInternal; }
			set
			{
				this.LocalWindowInitialSizeInternal = value;
			}
		}

		protected long LocalWindowTargetSizeInternal;
		public long LocalWindowTargetSize
		{
			get{ return this.LocalWindowTargetSizeInternal; }
			set
			{
				this.LocalWindowTargetSizeInternal = value;
			}
		}

		/// <summary>
		/// OverrideChannelParameters may lower this per server before the channel is opened; the
		/// property keeps the value the caller set.
		/// </summary>
		protected int MaximumReceivePacketSizeInternal;
		public int MaximumReceivePacketSize
		{
			get { return this.MaximumReceivePacketSizeInternal; }
			set { this.MaximumReceivePacketSizeInternal = value; }
		}

		/// <summary>
		/// Marked volatile because it is read by the packet handlers and written by GetOutputStream
		/// and by the stream's Close, which can run on different threads.
		/// </summary>
		private volatile bool IgnoreOutputDataInternal;
		public bool IgnoreOutputData
		{
			get { return this.IgnoreOutputDataInternal; }
			set
			{
				this.IgnoreOutputDataInternal = value;
			}
		}

		private volatile bool IgnoreErrorDataInternal;
		public bool IgnoreErrorData
		{
			get { return this.IgnoreErrorDataInternal; }
			set
			{
				this.IgnoreErrorDataInternal = value;
			}
		}

		/// <summary>
		/// Each entry is one received data payload; a null entry queued by OnChannelClosed marks
		/// the end of the stream.
		/// </summary>
		protected IProducerConsumerCollection<byte[]> OutputReceivedDataInternal;
		/// <summary>
		/// A fresh event is created for each channel in ConnectChannel, set after each queued
		/// payload, and closed and nulled in OnChannelClosed.
		/// </summary>
		protected System.Threading.AutoResetEvent OutputDataReceivedEventInternal;

		protected IProducerConsumerCollection<byte[]> ErrorReceivedDataInternal;
		protected System.Threading.AutoResetEvent ErrorDataReceivedEventInternal;

		protected SSHPacketIOManager PacketIOManagerInternal;
		protected SSHConnectionProtocol ConnectionProtocolInternal;

		public System.Threading.WaitHandle SessionCompletedWaitHandle
		{
			get { return this.ChannelClosedEvent; }
		}

		/// <summary>
		/// Null when there is no channel or the channel has not recorded an exit status.
		/// </summary>
		public int? ExitStatus
		{
			get
			{
				if( this.ChannelInternal?.ChannelExitStatus != null )
				{
					return this.ChannelInternal.ChannelExitStatus.ExitStatus;
				}

				return null;
			}
		}

		public SSHChannelExitSignal ExitSignal
		{
			get
			{
				if( this.ChannelInternal?.ChannelExitSignal != null )
				{
					return this.ChannelInternal.ChannelExitSignal;
				}

				return null;
			}
		}

		protected Stream OutputStreamInternal;
		/// <summary>
		/// Creates one stream lazily and returns the same instance afterwards. Clearing the ignore
		/// flag starts queuing data packets from this point on; data that arrived earlier was never
		/// queued.
		/// </summary>
		public Stream GetOutputStream()
		{
			if( this.OutputStreamInternal == null )
			{
				this.OutputStreamInternal = this.CreateOutputStream();
			}

			this.IgnoreOutputDataInternal = false;
			return this.OutputStreamInternal;
		}

		protected Stream InputStreamInternal;
		public Stream GetInputStream()
		{
			if( this.InputStreamInternal == null )
			{
				this.InputStreamInternal = this.CreateInputStream();
			}

			return this.InputStreamInternal;
		}

		protected Stream ErrorStreamInternal;
		/// <summary>
		/// Same lazy pattern as GetOutputStream, applied to stderr extended data.
		/// </summary>
		public Stream GetErrorStream()
		{
			if( this.ErrorStreamInternal == null )
			{
				this.ErrorStreamInternal = this.CreateErrorStream();
			}

			this.IgnoreErrorDataInternal = false;
			return this.ErrorStreamInternal;
		}

		/// <summary>
		/// Arguments are validated before the disposed and channel checks. An empty string is an
		/// accepted value; only null is rejected.
		/// </summary>
		public void PassEnvironmentVariable( string name, string value )
		{
			if( string.IsNullOrWhiteSpace( name ) )
			{
				throw new ArgumentException( "'name' cannot be null or whitespace" );
			}

			if( value == null )
			{
				throw new ArgumentNullException( "value" );
			}

			this.CheckIfDisposed();
			if( this.ChannelInternal == null )
			{
				throw new InvalidOperationException( "Environment variables cannot be passed to the server before a channel has been connected to the SSH client." );
			}

			var channelRequestPayload = new ChannelRequestEnvironmentVariablePayload();
			channelRequestPayload.RecipientChannel = this.ChannelInternal.RecipientChannel;
			channelRequestPayload.VariableName = name;
			channelRequestPayload.VariableValue = value;
			// With WantReply false the server sends no reply, so a variable the server refuses
			// causes no error here.
			channelRequestPayload.WantReply = false;

			this.TraceWriterInternal.WriteLine( "InteractiveSession.PassEnvironmentVariable( {0} '{1}'/'{2}' )", this.ChannelInternal.RecipientChannel, channelRequestPayload.VariableName, channelRequestPayload.VariableValue );

			this.ChannelInternal.SendPayload( this.PacketIOManagerInternal, channelRequestPayload, true );
		}

		/// <summary>
		/// A null array does nothing. Pairs are sent one by one, so an invalid pair throws after
		/// the earlier pairs have already been sent.
		/// </summary>
		public void PassEnvironmentVariable( params KeyValuePair<string,string>[] environmentVariables )
		{
			if( environmentVariables == null )
				return;

			foreach( var var in environmentVariables )
			{
				this.PassEnvironmentVariable( var.Key, var.Value );
			}
		}

		/// <summary>
		/// The client must be connected and authenticated. On success this stores the client, its
		/// protocol, packet manager and trace writer, and opens a channel with packet handlers
		/// attached.
		/// </summary>
		public void ConnectChannel( SSHClient sshClient )
		{
			this.CheckIfDisposed();

			if( sshClient == null )
				throw new ArgumentNullException( "sshClient" );

			if( sshClient.Connected == false )
				throw new SSHDisconnectedException( "The supplied SSHClient object isn't connected. SSHClient.Connect() must be called before connecting a "
					+ this.GetType().Name );

			if( sshClient.Authenticated == false )
				throw new InvalidOperationException( "The supplied SSHClient object isn't authenticated. SSHClient.Authenticate() must be called before creating a "
					+ this.GetType().Name );

			this.SSHClientInternal = sshClient;
			this.ConnectionProtocolInternal = sshClient.ConnectionProtocol;
			this.PacketIOManagerInternal = sshClient.ConnectionProtocol.ConnectionManager.PacketIOManager;
			// Replaces any writer assigned through the TraceWriter property.
			this.TraceWriterInternal = this.PacketIOManagerInternal.ConnectionManager.TraceWriter;

			var sshConnectionProtocol = sshClient.ConnectionProtocol;
			if( sshConnectionProtocol == null )
				throw new SSHException( "Cannot connect interactive session. SSHConnectionProtocol is null." );

			// With the defaults this gives an initial window of 16384, a max packet size of
			// 1048576, a threshold of 8192 and a target of 16384 before server overrides are
			// applied.
			int windowTargetSize = (int)this.LocalWindowInitialSizeInternal;
			int maxPacketSize = this.MaximumReceivePacketSizeInternal;
			int windowAdjustThreshold = (int)this.LocalWindowAdjustmentThresholdInternal;
			int maxWindowTargetSize = (int)this.LocalWindowTargetSizeInternal;

			// This allows to detect incompatibilities with certain servers and to adapt those parametters (channel open and window adjustment).
			var serverSSHVersionString = sshClient.TransportLayerProtocol.ServerSSHIdentificationString;
			// Only the initial window and the max packet size are passed by ref, so only they can
			// change; the threshold and the target window keep the caller's values.
			SSHConnectionProtocol.OverrideChannelParameters( ref windowTargetSize, ref maxPacketSize, serverSSHVersionString, this.TraceWriterInternal );

			try
			{
				this.ChannelInternal = sshConnectionProtocol.OpenInteractiveSessionChannel( windowTargetSize, windowAdjustThreshold, maxWindowTargetSize, maxPacketSize );

				// Subscribed right after the channel opens so that a close during the rest of
				// setup still reaches OnChannelClosed.
				this.ChannelInternal.ChannelClosed += this.OnChannelClosed;

				// New events are needed on each connect because OnChannelClosed closes and nulls
				// the ones from the previous channel.
				this.OutputDataReceivedEventInternal = new System.Threading.AutoResetEvent( false );
				this.ErrorDataReceivedEventInternal = new System.Threading.AutoResetEvent( false );
				// Drops leftovers from an earlier channel, including its null end marker, which
				// would otherwise make the first Read return 0 at once.
				this.ClearReceivedData();
				// A channel closed by an earlier run no longer counts as the session's end.
				this.ChannelClosedEvent.Reset();

				// Handlers are registered last, once the queues and events they use are ready.
				this.PacketIOManagerInternal.AddPacketHandler( (byte)MessageCode.SSH_MSG_CHANNEL_DATA, this.OnChannelDataPacketReceived, SSHPacketIOManager.PacketHandlerPriorityNormal );
				this.PacketIOManagerInternal.AddPacketHandler( (byte)MessageCode.SSH_MSG_CHANNEL_EXTENDED_DATA, this.OnChannelExtendedDataPacketReceived, SSHPacketIOManager.PacketHandlerPriorityNormal );
			}
			catch( Exception )
			{
				// The channel is closed only while the transport is still up, and the rethrow
				// keeps the original exception and stack trace.
				if( sshClient.Connected == true )
				{
					// Close the channel only if the SSH Client is still connected.
					// Otherwise, it will throw an SSHDisconnectedException.
					sshConnectionProtocol.CloseChannel( this.ChannelInternal );
				}

				// Rethrow the exception to let the user know what happened.
				throw;
			}
		}

		/// <summary>
		/// Requires ConnectChannel first. If the subclass's ConnectService throws, the channel is
		/// closed (when the client is still connected) and the exception is rethrown.
		/// </summary>
		protected void ConnectSession()
		{
			this.CheckIfDisposed();

			if( this.ChannelInternal == null )
				throw new InvalidOperationException( "The session cannot be connected until a channel has been created for the session." );

			try
			{
				this.ConnectService( this.ChannelInternal, this.ConnectionProtocolInternal, this.PacketIOManagerInternal, this.SSHClientInternal );
			}
			catch( Exception )
			{
				// Make sure the SSHClient is still connected before trying to close the channel.
				// Otherwise, it will throw an SSHDisconnectedException.
				if( this.SSHClientInternal.Connected == true )
				{
					this.ConnectionProtocolInternal.CloseChannel( this.ChannelInternal );
				}

				// Rethrow the original exception so the user know what happened.
				throw;
			}
		}

		/// <summary>
		/// Does nothing unless the subclass reports Connected. Otherwise it closes the streams,
		/// then the service, then the channel, swallowing channel errors into the trace, and
		/// finally drops the channel and client references.
		/// </summary>
		protected void DisconnectSession()
		{
			this.CheckIfDisposed();

			if( this.Connected == true )
			{
				// Taken from the packet manager rather than TraceWriterInternal, so the manager's
				// writer is used here even when the property was reassigned.
				var traceWriter = this.PacketIOManagerInternal.ConnectionManager.TraceWriter;
				traceWriter.WriteLine( "{0}.Disconnect(). Channel: {1}", this.GetType().Name, this.ChannelInternal != null ? this.ChannelInternal.ToString() : "(null)" );

				if( this.OutputStreamInternal != null )
				{
					// Closing the output stream also sets IgnoreOutputData, so packets arriving
					// during the rest of the teardown are not queued.
					this.OutputStreamInternal.Close();
					this.OutputStreamInternal = null;
				}

				if( this.ErrorStreamInternal != null )
				{
					this.ErrorStreamInternal.Close();
					this.ErrorStreamInternal = null;
				}

				if( this.InputStreamInternal != null )
				{
					this.InputStreamInternal.Close();
					this.InputStreamInternal = null;
				}

				// the ChannelClosed event could have been raised before because the user has closed a session
				// in this case, ignore any exceptions since basically we're already disconnected
				var sshConnectionProtocol = this.SSHClientInternal.ConnectionProtocol;
				// Created only when the first exception occurs.
				List<Exception> capturedExceptions = null;

				// if the SSHClient got disconnected then ignore further exceptions and just disposed of the SFtpClient
				if( this.SSHClientInternal.Connected == false )
				{
					// A null protocol tells the rest of this method, and DisconnectService, not to
					// talk to the server.
					sshConnectionProtocol = null;
				}

				// Called whether or not the client is still connected, so the subclass can update
				// its own state in both cases.
				this.DisconnectService( this.ChannelInternal, sshConnectionProtocol );

				// make sure the SSHConnectionProtocol object isn't null because of a disconnect of the SSHClient
				if( sshConnectionProtocol != null )
				{
					try
					{
						// EOF is sent before close, and each step has its own try block, so a
						// failed EOF still lets CloseChannel run.
						sshConnectionProtocol.SignalChannelEof( this.ChannelInternal );
					}
					catch( Exception ex )
					{
						if( capturedExceptions == null )
							capturedExceptions = new List<Exception>();

						capturedExceptions.Add( ex );
					}

					try
					{
						sshConnectionProtocol.CloseChannel( this.ChannelInternal );
					}
					catch( Exception ex )
					{
						if( capturedExceptions == null )
							capturedExceptions = new List<Exception>();

						capturedExceptions.Add( ex );
					}
				}

				// After this, Channel and SSHClient return null, and a new ConnectChannel is
				// needed to use the session again.
				this.ChannelInternal = null;
				this.SSHClientInternal = null;

				// Collected exceptions are only written to the trace, numbered from 1 with their
				// inner-exception chains; none are rethrown.
				if( capturedExceptions != null )
				{
					int index = 1;
					traceWriter.WriteLine( "{0}.Disconnect(): threw one or more exceptions but it can be safely ignored. SFtpClient will still disconnect. Exception log is below.", this.GetType().Name );

					foreach( Exception ex in capturedExceptions )
					{
						traceWriter.WriteLine( "{0}. {1}: {2}\n{3}", index, ex.GetType().FullName, ex.Message, ex.StackTrace );

						var innerEx = ex.InnerException;
						while( innerEx != null )
						{
							traceWriter.WriteLine( "{0}. Inner exception: {1}: {2}\n{3}", index, innerEx.GetType().FullName, innerEx.Message, innerEx.StackTrace );
							innerEx = innerEx.InnerException;
						}

						index++;
					}
				}
			}
		}

		/// <summary>
		/// The null markers make a reader's next take return count 0, which Read turns into end of
		/// stream. The events are set before being closed so blocked readers wake up. Nulling them
		/// makes later blocking reads pass a null handle, so they no longer wait.
		/// ChannelClosedEvent is set last, after the queues and handlers are settled.
		/// </summary>
		protected virtual void OnChannelClosed( object sender, EventArgs e )
		{
			this.OutputReceivedDataInternal.TryAdd( null );
			this.ErrorReceivedDataInternal.TryAdd( null );

			if( this.OutputDataReceivedEventInternal != null )
			{
				this.OutputDataReceivedEventInternal.Set();
				this.OutputDataReceivedEventInternal.Close();
				this.OutputDataReceivedEventInternal = null;
			}

			if( this.ErrorDataReceivedEventInternal != null )
			{
				this.ErrorDataReceivedEventInternal.Set();
				this.ErrorDataReceivedEventInternal.Close();
				this.ErrorDataReceivedEventInternal = null;
			}

			this.PacketIOManagerInternal.RemovePacketHandlers( this.OnChannelDataPacketReceived );
			this.PacketIOManagerInternal.RemovePacketHandlers( this.OnChannelExtendedDataPacketReceived );

			this.ChannelClosedEvent.Set();
		}

		/// <summary>
		/// Throws ObjectDisposedException when disposed, or InvalidOperationException when the
		/// subclass reports not connected.
		/// </summary>
		public void ValidateConnection()
		{
			this.CheckIfDisposed();
			if( !this.Connected )
			{
				throw new InvalidOperationException( "The operation cannot be performed because the SFtpClient is not connected to the server." );
			}
		}

		/// <summary>
		/// Drains both queues until TryTake fails.
		/// </summary>
		protected void ClearReceivedData()
		{
			byte[] data;
            while (this.OutputReceivedDataInternal.TryTake(out data))
            {
            }
            while (this.ErrorReceivedDataInternal.TryTake(out data))
            {
            }
        }

		protected Stream CreateOutputStream()
		{
			return new InteractiveSessionOutputStream( this );
		}

		protected Stream CreateErrorStream()
		{
			return new InteractiveSessionErrorStream( this );
		}

		protected Stream CreateInputStream()
		{
			return new InteractiveSessionWriteStream( this );
		}

		/// <summary>
		/// With wait false the handle is null, which makes ObtainData return false instead of
		/// blocking when nothing is queued.
		/// </summary>
		protected bool ObtainOutputData( bool wait, out byte[] data, out int offset, out int count )
		{
			var waitHandle = wait ? this.OutputDataReceivedEventInternal : null;
			return this.ObtainData( this.OutputReceivedDataInternal, waitHandle, out data, out offset, out count );
		}

		protected bool ObtainErrorData( bool wait, out byte[] data, out int offset, out int count )
		{
			var waitHandle = wait ? this.ErrorDataReceivedEventInternal : null;
			return this.ObtainData( this.ErrorReceivedDataInternal, waitHandle, out data, out offset, out count );
		}

		/// <summary>
		/// Returns true with a buffer (offset 0, count = its length), or true with count 0 for end
		/// of stream, which is either the null marker or an empty queue on a channel that is no
		/// longer Open. It returns false only when no handle was given and nothing is queued. The
		/// queue is checked before the channel state, so data queued before the close is still
		/// delivered.
		/// </summary>
		protected bool ObtainData( IProducerConsumerCollection<byte[]> source, WaitHandle dataReceived, out byte[] data, out int offset, out int count )
		{
			bool result;

			while( true )
			{
				if( source.TryTake(out data) )
				{
					offset = 0;
					if( data != null )
					{
						count = data.Length;
						// After each consumed buffer the channel computes how far to widen the
						// local window; the adjustment is sent only when positive and while the
						// channel is still Open.
						long bytesToAdjust = this.ChannelInternal.ComputeLocalWindowAdjustmentBytes();
						if( ( bytesToAdjust > 0 ) && ( this.ChannelInternal.State == SSHConnectionProtocolChannelState.Open ) )
						{
							this.ChannelInternal.AdjustLocalWindow( bytesToAdjust );
						}
					}
					else
					{
						count = 0;
					}

					result = true;
					break;
				}

				if( this.ChannelInternal.State != SSHConnectionProtocolChannelState.Open )
				{
					data = null;
					offset = 0;
					count = 0;
					result = true;
					break;
				}

				if( dataReceived == null )
				{
					data = null;
					offset = 0;
					count = 0;
					result = false;
					break;
				}

				// The event is auto-reset, so a Set that happened between the TryTake and this
				// wait leaves it signalled and the wait returns at once, after which the loop
				// takes again.
				dataReceived.WaitOne();
			}

			return result;
		}

		/// <summary>
		/// Each call becomes one channel data payload with no disposed or connection check, so
		/// ConnectChannel must have supplied a channel.
		/// </summary>
		public void WriteData( byte[] buffer, int offset, int count )
		{
			var dataPacket = new ChannelDataPayload();
			dataPacket.RecipientChannel = this.ChannelInternal.RecipientChannel;
			dataPacket.SetData( buffer, offset, count );

			// Each call becomes one channel data payload, which SendPayload sends in pieces of the
			// remote packet size.
			this.TraceWriterInternal.WriteLine( "InteractiveSession.WriteData( {1} bytes #{0} )", this.ChannelInternal.RecipientChannel, count );
			this.ChannelInternal.SendPayload( this.PacketIOManagerInternal, dataPacket, true );
		}

		/// <summary>
		/// The cast holds because this handler is registered only for SSH_MSG_CHANNEL_DATA. The
		/// channel's own handler decides whether the packet is for this channel and is told whether
		/// data is being ignored; the result is returned to the packet manager.
		/// </summary>
		protected virtual bool OnChannelDataPacketReceived( SSHPacket _packet )
		{
		    SSHPacket<ChannelDataPayload> packet = (SSHPacket<ChannelDataPayload>)_packet;
			var payload = packet.Payload;

			// let the parent class perform it's verifications
			bool passThrough = this.ChannelInternal.PacketIOManagerPacketHandler( payload, this.IgnoreOutputDataInternal );

			// if it still makes sense for us to handle the packet than handle it
			if( ( passThrough == true ) && ( this.IgnoreOutputDataInternal == false ) )
			{
				this.TraceWriterInternal.WriteLine( "InteractiveSession.OnChannelDataPacketReceived( #{0} {1} bytes)", this.ChannelInternal.RecipientChannel, payload.Data.Length );

				this.OutputReceivedDataInternal.TryAdd( payload.Data );
				// Each payload is queued whole, and the set wakes one reader blocked in
				// ObtainData.
				this.OutputDataReceivedEventInternal.Set();
			}

			return passThrough;
		}

		protected virtual bool OnChannelExtendedDataPacketReceived( SSHPacket _packet )
		{
		    SSHPacket<ChannelExtendedDataPayload> packet = (SSHPacket<ChannelExtendedDataPayload>) _packet;
            var payload = packet.Payload;

			// let the parent class perform it's verifications
			bool passThrough = this.ChannelInternal.PacketIOManagerPacketHandler( payload, this.IgnoreErrorDataInternal ) &&
				( payload.DataTypeCode == ChannelExtendedDataPayload.DataType.SSH_EXTENDED_DATA_STDERR );

			// if it still makes sense for us to be handling the packet than handle it
			if( ( passThrough == true ) && ( this.IgnoreErrorDataInternal == false ) )
			{
				this.ErrorReceivedDataInternal.TryAdd( payload.Data );
				this.ErrorDataReceivedEventInternal.Set();
			}

			return passThrough;
		}

		/// <summary>
		/// Keeps the current chunk across Read calls: m_data is the buffer, m_dataIndex the next
		/// byte to copy and m_dataLength the chunk size.
		/// </summary>
		protected abstract class InteractiveSessionReadStream : Stream
		{
			protected InteractiveSession InteractiveSessionInternal;
			private ulong m_position;

			private byte[] m_data;
			private int m_dataIndex;
			private int m_dataLength;

			public InteractiveSessionReadStream( InteractiveSession interactiveSession )
			{
				if( interactiveSession == null )
					throw new ArgumentNullException( "interactiveSession" );

				this.InteractiveSessionInternal = interactiveSession;
			}

			public InteractiveSession InteractiveSession
			{
				get { return this.InteractiveSessionInternal; }
			}

			public override void Close()
			{
				base.Close();
				// Nulling the session makes later Read calls throw ObjectDisposedException.
				this.InteractiveSessionInternal = null;
			}

			protected abstract bool ObtainData( bool wait, out byte[] data, out int offset, out int count );

			#region Stream Subclass

			public override bool CanRead
			{
				get { return true; }
			}

			public override bool CanWrite
			{
				get { return false; }
			}

			public override bool CanSeek
			{
				get { return false; }
			}

			public override long Length
			{
				get { throw new NotSupportedException(); }
			}

			public override long Position
			{
				get { return (long)m_position; }
				set { throw new NotSupportedException(); }
			}

			public override long Seek( long offset, SeekOrigin origin )
			{
				throw new NotSupportedException();
			}

			public override void SetLength( long value )
			{
				throw new NotSupportedException();
			}

			public override void Flush()
			{
			}

			/// <summary>
			/// Blocks only while nothing has been copied yet; once some bytes are copied it returns
			/// them rather than waiting. For example, with a 10-byte chunk, Read(…, 4) returns 4
			/// and leaves the index at 4. Then Read(…, 100) copies the remaining 6, drops the
			/// chunk, sees outBytesRead is 6, and returns 6 without waiting.
			/// </summary>
			public override int Read( byte[] buffer, int offset, int count )
			{
				if( this.InteractiveSessionInternal == null )
					throw new ObjectDisposedException( "InteractiveSession" );

				int outBytesRead = 0;

				while( count > outBytesRead )
				{
					if( this.m_data == null )
					{
						if( outBytesRead != 0 )
						{
							// If we've already read something then handle
							// the read as non blocking. SSH allows for
							// passing a request to read a block with the
							// request passing the number of bytes to read
							// but we don't see much of a point to that.
							break;
						}

						// With wait true, a count of 0 means end of stream; the return value is
						// not needed to tell it apart.
						bool dataObtained = this.ObtainData( true, out this.m_data, out this.m_dataIndex, out this.m_dataLength );
					}

					// A zero length here comes from the end marker or a closed channel, so Read
					// reports end of stream by returning 0.
					if( this.m_dataLength == 0 )
					{
						if( outBytesRead != 0 )
						{
							// If we've already read something then handle
							// the read as non blocking.
							break;
						}

						// we're at the end of the buffer, nothing to do but
						// return 0 indicating that no bytes were read (and
						// because this is a blocking call, we *can't* return
						// 0 even if we've already read something, whether
						// because we just started or because we need to
						// wait for more data to come in)
						return 0;
					}

					// determine the number of bytes to read...  either the
					// number requested, or the number remaining in the
					// current buffer whichever is less
					int readLength = Math.Min( count - outBytesRead, this.m_dataLength - this.m_dataIndex );

					Buffer.BlockCopy( this.m_data, this.m_dataIndex, buffer, offset + outBytesRead, readLength );

					outBytesRead += readLength;

					this.m_dataIndex += readLength;
					this.m_position += (ulong)readLength;

					// at the end of the buffer...  zero out the variables so
					// they're clean for the next run-through
					if( this.m_dataIndex >= this.m_dataLength )
					{
						this.m_data = null;
						this.m_dataIndex = 0;
					}
				}

				return outBytesRead;
			}

			public override void Write( byte[] buffer, int offset, int count )
			{
				throw new NotSupportedException();
			}

			#endregion
		}

		protected class InteractiveSessionOutputStream : InteractiveSessionReadStream
		{
			public InteractiveSessionOutputStream( InteractiveSession interactiveSession )
				: base( interactiveSession )
			{
			}

			/// <summary>
			/// Unregisters this stream and sets IgnoreOutputData, so later packets are not queued.
			/// Chunks already queued stay in the queue and are read by the next stream
			/// GetOutputStream creates.
			/// </summary>
			public override void Close()
			{
				if( this.InteractiveSessionInternal != null )
				{
					this.InteractiveSessionInternal.OutputStreamInternal = null;

					this.InteractiveSessionInternal.IgnoreOutputDataInternal = true;
				}

				base.Close();
			}

			protected override bool ObtainData( bool wait, out byte[] data, out int offset, out int count )
			{
				return this.InteractiveSessionInternal.ObtainOutputData( wait, out data, out offset, out count );
			}
		}

		protected class InteractiveSessionErrorStream : InteractiveSessionReadStream
		{
			public InteractiveSessionErrorStream( InteractiveSession interactiveSession )
				: base( interactiveSession )
			{
			}

			public override void Close()
			{
				if( this.InteractiveSessionInternal != null )
				{
					this.InteractiveSessionInternal.ErrorStreamInternal = null;
					this.InteractiveSessionInternal.IgnoreErrorDataInternal = true;
				}

				base.Close();
			}

			protected override bool ObtainData( bool wait, out byte[] data, out int offset, out int count )
			{
				return this.InteractiveSessionInternal.ObtainErrorData( wait, out data, out offset, out count );
			}
		}

		/// <summary>
		/// Each Write becomes one WriteData call, so Flush has nothing to do. A null buffer or a
		/// count of zero or less is ignored, and Position counts the bytes handed on.
		/// </summary>
		protected class InteractiveSessionWriteStream : Stream
		{
			protected InteractiveSession InteractiveSessionInternal;
			private ulong m_position;

			public InteractiveSessionWriteStream( InteractiveSession interactiveSession )
			{
				if( interactiveSession == null )
					throw new ArgumentNullException( "interactiveSession" );

				this.InteractiveSessionInternal = interactiveSession;
			}

			public InteractiveSession InteractiveSession
			{
				get { return this.InteractiveSessionInternal; }
			}

			public override void Close()
			{
				if( InteractiveSessionInternal != null )
					InteractiveSessionInternal.InputStreamInternal = null;

				base.Close();
				this.InteractiveSessionInternal = null;
			}

			#region Stream Subclass

			public override bool CanRead
			{
				get { return false; }
			}

			public override bool CanWrite
			{
				get { return true; }
			}

			public override bool CanSeek
			{
				get { return false; }
			}

			public override long Length
			{
				get { throw new NotSupportedException(); }
			}

			public override long Position
			{
				get { return (long)m_position; }
				set { throw new NotSupportedException(); }
			}

			public override long Seek( long offset, SeekOrigin origin )
			{
				throw new NotSupportedException();
			}

			public override void SetLength( long value )
			{
				throw new NotSupportedException();
			}

			public override void Flush()
			{
			}

			public override int Read( byte[] buffer, int offset, int count )
			{
				throw new NotSupportedException();
			}

			public override void Write( byte[] buffer, int offset, int count )
			{
				if( ( buffer == null ) || ( count <= 0 ) )
					return;

				this.InteractiveSessionInternal.WriteData( buffer, offset, count );
				this.m_position += (ulong)count;
			}

			#endregion
		}
	}

	/// <summary>
	/// Runs one command through StartCommand on the channel and reports completion when the channel
	/// closes, by blocking, through a task, or through the CommandCompleted event.
	/// </summary>
	public class ExecuteCommandSession : InteractiveSession
	{
        #region constants

        //////////////////////////////////////////////////////////////////////
        // Global Constants
        //////////////////////////////////////////////////////////////////////
        public const int MinimumStreamBufferSize = 8192;
        /// <summary>
        /// Bounds to which ComputeStreamBufferSize clamps its result.
        /// </summary>
        public const int MaximumStreamBufferSize = 262144;

        //////////////////////////////////////////////////////////////////////
        // ExecuteCommandSession constants
        //////////////////////////////////////////////////////////////////////
        public const int DefaultTimeout             = 30000;

        #endregion

		protected string CommandInternal;
		/// <summary>
		/// The subclass's connected state: set only after StartCommand returns, and cleared by
		/// DisconnectService.
		/// </summary>
		private bool m_connected;
		private int m_timeout;
		/// <summary>
		/// Kept because DisconnectSession nulls SSHClientInternal, which lets a later Connect
		/// reopen a channel on the same client.
		/// </summary>
		private SSHClient m_sshClient;
		public event EventHandler CommandCompleted;

		public ExecuteCommandSession( SSHClient sshClient )
			: this( sshClient, null )
		{
		}

		/// <summary>
		/// A non-empty command connects immediately, so this constructor can throw any exception
		/// that Connect throws.
		/// </summary>
		public ExecuteCommandSession( SSHClient sshClient, string command )
		{
			if( sshClient == null )
				throw new ArgumentNullException( "sshClient" );

			this.m_timeout = DefaultTimeout;

			SSHClientInternal = sshClient;
			m_sshClient = sshClient;

			if( !string.IsNullOrEmpty( command ) )
			{
				Connect( command );
			}
		}

		/// <summary>
		/// Connect assigns this, so calling Connect again while the session is connected throws
		/// here.
		/// </summary>
		public string Command
		{
			get{ return this.CommandInternal; }
			set
			{
				if( this.Connected == false )
				{
					this.CommandInternal = value;
				}
				else
				{
					throw new InvalidOperationException( "The command cannot be changed once the session has been connected to the SSH client." );
				}
			}
		}

		public int Timeout
		{
			get { return this.m_timeout; }
			set { this.m_timeout = value; }
		}

		/// <summary>
		/// Math.Round rounds midpoints to even: 1500 ms reads as 2 and 2500 ms also reads as 2. The
		/// setter's multiplication wraps for values above 2147483 in an unchecked context.
		/// </summary>
		public int TimeoutSeconds
		{
			get
			{
				return (int)Math.Round( m_timeout / 1000.0, 0 );
			}
			set
			{
				m_timeout = ( value * 1000 );
			}
		}

		public void Connect()
		{
			this.Connect( this.CommandInternal, null );
		}

		/// <summary>
		/// The order is: licence check, command assignment (throws if connected), empty-command
		/// check, then a channel open only when none exists, environment variables, and
		/// ConnectSession. A null or empty command throws ArgumentNullException.
		/// </summary>
		public void Connect( string command, params KeyValuePair<string,string>[] environmentVariables )
		{
			Licenser.VerifyLicense();
			this.Command = command;
			if( string.IsNullOrEmpty( this.CommandInternal ) )
				throw new ArgumentNullException( "command" );

			if( this.ChannelInternal == null )
			{
				this.ConnectChannel( this.SSHClientInternal ?? this.m_sshClient );
			}

			this.PassEnvironmentVariable( environmentVariables );
			this.ConnectSession();
		}

		public void Disconnect()
		{
			this.DisconnectSession();
		}

		public int? ExecuteCommand()
		{
			return this.ExecuteCommand( this.CommandInternal, null );
		}

		/// <summary>
		/// Waits with no timeout until the channel closes, then returns the exit status, which can
		/// be null. This method does not disconnect the session.
		/// </summary>
		public int? ExecuteCommand( string command, params KeyValuePair<string, string>[] environmentVariables )
		{
			this.Connect( command, environmentVariables );
			this.SessionCompletedWaitHandle.WaitOne();
			return this.ExitStatus;
		}

		public System.Threading.Tasks.Task<int?> ExecuteCommandAsync()
		{
			return this.ExecuteCommandAsync( this.CommandInternal, null );
		}

		/// <summary>
		/// The handler is attached before Connect so that a channel closing quickly is not missed.
		/// It reads ExitStatus before Disconnect, because DisconnectSession nulls the channel and
		/// ExitStatus would then return null. If Connect throws, the exception surfaces here rather
		/// than in the task.
		/// </summary>
		public System.Threading.Tasks.Task<int?> ExecuteCommandAsync( string command, params KeyValuePair<string, string>[] environmentVariables )
		{
			var taskCompletionSource = new System.Threading.Tasks.TaskCompletionSource<int?>( this );
			this.CommandCompleted += ( sender, e ) =>
				{
					var executeCommandSession = (ExecuteCommandSession)sender;

					var result = executeCommandSession.ExitStatus;
					executeCommandSession.Disconnect();

					taskCompletionSource.SetResult( result );
				};

			this.Connect( command, environmentVariables );
			return taskCompletionSource.Task;
		}

		protected override void ConnectService( SSHConnectionProtocolChannel channel, SSHConnectionProtocol connectionProtocol, SSHPacketIOManager packetIOManager, SSHClient sshClient )
		{
			connectionProtocol.StartCommand( channel, this.CommandInternal, this.m_timeout );

			this.m_connected = true;
		}

		protected override void DisconnectService( SSHConnectionProtocolChannel channel, SSHConnectionProtocol connectionProtocol )
		{
			this.m_connected = false;
		}

		protected override bool IsServiceConnected()
		{
			return this.m_connected;
		}

		/// <summary>
		/// Looks for an SFtpStream in the stream's pass-through chain; when none is found, null
		/// selects the fallback overhead.
		/// </summary>
		public int ComputeStreamBufferSize( Stream stream )
		{
			var channel = this.ChannelInternal;
			var sftpStream = Xceed.Utils.Streams.PassThroughStream.Find<SFtpStream>( stream );

			return ExecuteCommandSession.ComputeStreamBufferSize( channel, sftpStream );
		}

		/// <summary>
		/// Overhead is 9 bytes (1 message type, 4 recipient channel, 4 string length) plus the
		/// handle's SSHString size, or 20 without a stream. The remaining room is capped to int and
		/// clamped to [8192, 262144]. For example, a remote maximum of 32768 with no stream gives
		/// 32768 − 29 = 32739; 1048576 clamps to 262144 and 4096 raises to 8192.
		/// </summary>
		public static int ComputeStreamBufferSize( SSHConnectionProtocolChannel channel, SFtpStream sftpStream )
		{
			// SSH_FXP_WRITE payload is:
			// [SSHByte PacketTypeCode][uint32 requestId][SSHString handle][uint64 offset][SSHString data]
			// The payload above is inside a channel data message. The channel data message
			// format is:
			// [SSHByte PacketTypeCode][uint32 recipientChannel][SSHString data]
			// To which we'll add the packet structure:
			// [uint32 packetByteLength][byte paddingLength][0-255 byte padding][<N> payload][<N> random padding]
			// Since SSH_FXP_WRITE is nothing but a big chunk of data in that scenario, the opaque part is the data
			// the stream buffer will be when writing to the output stream.

			// we can't write more data than what the server can receive, thus we start with
			// the maximum packet length the server can receive, then reduce it until we've
			// accounted for the required overhead.
			int size = 0;
			// Chanel Data message overhead
			size += 9;

			// sftpStream can be null when creating an SFtpProcessStream
			if( sftpStream != null )
			{
				size += SSHString.GetSize( sftpStream.Handle );
			}
			else
			{
				// we can't test for instance of SFtpProcessStream because then the Xceed.SSH.SFtp
				// assembly would have to reference the Xceed.SSH.Core assembly. In the case of an
				// SFtpProcessStream, simply add 20 bytes for the chroot.
				size += ( 16 + 4 );
			}

			// Done in long so that the limit check below can cap results that do not fit in an
			// int.
			long maxSize = channel.MaximumRemotePacketLength - size;

			int result;
			if( maxSize <= int.MaxValue )
				result = (int)maxSize;
			else
				result = int.MaxValue;

			if( result < ExecuteCommandSession.MinimumStreamBufferSize )
				result = ExecuteCommandSession.MinimumStreamBufferSize;

			if( result > ExecuteCommandSession.MaximumStreamBufferSize )
				result = ExecuteCommandSession.MaximumStreamBufferSize;

			return result;
		}

		/// <summary>
		/// The base handler runs first, so the queues, events and completion handle are settled
		/// before subscribers hear of it. The event is raised on the thread pool with the session
		/// as sender, so subscribers can run after this method has returned.
		/// </summary>
		protected override void OnChannelClosed( object sender, EventArgs e )
		{
			base.OnChannelClosed( sender, e );

			// raise the CommandCompleted event if there are any
			// subscribers to this event
			if( this.CommandCompleted != null )
			{
                System.Threading.ThreadPool.QueueUserWorkItem( state => this.CommandCompleted( state, e ), this );
            }
		}
	}
}
