using System;
using System.Threading;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Xceed.SSH.Core;

namespace Xceed.SSH.Protocols
{
	public class SSHTransportLayerProtocol : SSHProtocol, ISSHTransportLayerProtocol, ISSHProtocol, ISSHPacketSender, ISSHPacketReceiver, ISSHSequenceNumberGenerator
	{
		/// <summary>
		/// Number of bytes of a packet that are occupied by the <c>Packet Length</c> field.
		/// Packets have a <c>Packet Length</c> and a <c>Padding Length</c> field. These
		/// appear at the start of all packets.
		/// </summary>
		public const int PacketLengthSize = sizeof( uint );

		/// <summary>
		/// Number of bytes of a packet that are occupied by the <c>Padding Length</c> field.
		/// </summary>
		public const int PaddingLengthSize = sizeof( byte );

		/// <summary>
		/// Offset of the <c>Padding Length</c> field, equal to <see cref="PacketLengthSize"/>.
		/// </summary>
		public const int PaddingLengthOffset = PacketLengthSize;

		/// <summary>
		/// Offset of the <c>Payload</c> field.
		/// </summary>
		public const int PayloadOffset = PacketLengthSize + PaddingLengthSize;

		/// <summary>
		/// Minimum cipher block size, in bytes.
		/// </summary>
		public const int MinimumCipherBlockSize = 8;

		/// <summary>
		/// Minimum size of the <c>Random Padding</c> field.
		/// </summary>
		public const byte MinimumPaddingLength = 4;

		/// <summary>
		/// Maximum size of the <c>Random Padding</c> field.
		/// </summary>
		public const byte MaximumPaddingLength = byte.MaxValue;

		/// <summary>
		/// Minimum size of a packet, in bytes.
		/// </summary>
		public const int MinimumPacketSize = 16;

		public const int WritePacketBufferSize = 65536;

		protected SSHIOManager IOManagerInternal;
		protected SSHPacketIOManager PacketIOManagerInternal;
		protected ISSHTraceWriter TraceWriterInternal;
		protected byte[] EmptyBufferInternal;
		protected SSHIdentificationString ClientIDStringInternal;
		protected SSHIdentificationStringByteReader ServerIDStringInternal;
		protected int DisconnectReasonCodeInternal;
		protected string DisconnectDescriptionInternal;
		protected string DisconnectLanguageTagInternal;
		protected ISSHKeyExchangeAlgorithmFactory KeyExchangeAlgorithmFactoryInternal;
		protected ISSHPublicKeyAlgorithmFactory PublicKeyAlgorithmFactoryInternal;
		protected ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactoryInternal;
		protected ISSHDataIntegrityAlgorithmFactory DataIntegrityAlgorithmFactoryInternal;
		protected ISSHCompressionAlgorithmFactory CompressionAlgorithmFactoryInternal;
		protected ISSHKeyExchangeAlgorithm KeyExchangeAlgorithmInternal;
		protected ISSHPublicKeyAlgorithm PublicKeyAlgorithmInternal;
		protected ISSHEncryptionAlgorithm EncryptionAlgorithmClientToServerInternal;
		protected ISSHEncryptionAlgorithm EncryptionAlgorithmServerToClientInternal;
		protected ISSHDataIntegrityAlgorithm DataIntegrityAlgorithmClientToServerInternal;
		protected ISSHDataIntegrityAlgorithm DataIntegrityAlgorithmServerToClientInternal;
		protected ISSHCompressionAlgorithm CompressionAlgorithmClientToServerInternal;
		protected ISSHCompressionAlgorithm CompressionAlgorithmServerToClientInternal;
		protected bool PerformingKeyExchangeInternal;
		protected object StateLockInternal;
		protected object TransmitLockInternal;
		protected object KeyExchangeLockInternal;
		protected object NewKeysLockInternal;
		protected ManualResetEvent NewKeysReceivedEventInternal;
		protected ManualResetEvent NewKeysInstalledEventInternal;
		protected ISSHEncryptionAlgorithm NewEncryptionAlgorithmServerToClientInternal;
		protected ISSHDataIntegrityAlgorithm NewDataIntegrityAlgorithmServerToClientInternal;
		protected ISSHCompressionAlgorithm NewCompressionAlgorithmServerToClientInternal;
		protected byte[] NewEncryptionIVServerToClientInternal;
		protected byte[] NewEncryptionKeyServerToClientInternal;
		protected byte[] NewIntegrityKeyServerToClientInternal;
		protected int MessageAuthenticationCodeLength;
		protected byte[] SharedSecretInternal;
		protected byte[] ExchangeHashInternal;
		protected byte[] ExchangeHashSignatureInternal;
		protected SSHUInt32 SendPacketSequenceNumberInternal;
		protected SSHUInt32 ReceivePacketSequenceNumberInternal;
		protected PerformingKeyExchangeAlgorithmDelegate PerformingKeyExchangeAlgorithmInternal;

		public delegate void AlgorithmsNegotiatedEventHandler(
			ISSHTransportLayerProtocol transportLayer,
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
			ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer,
			ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer,
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
			ISSHCompressionAlgorithm compressionAlgorithmClientToServer,
			ISSHCompressionAlgorithm compressionAlgorithmServerToClient );
		public event AlgorithmsNegotiatedEventHandler AlgorithmsNegotiated;

		public delegate void HostKeyReceivedEventHandler(
			ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			byte[] hostKey,
			ref bool? accept ); // if it is not set, the default behavior will be applied
		public event HostKeyReceivedEventHandler HostKeyReceived;

		public delegate void DisconnectedEventHandler(
			bool remote,
			int reasonCode,
			string description,
			string languageTag );
		public event DisconnectedEventHandler Disconnected;

		public delegate void PerformingKeyExchangeAlgorithmDelegate(
			SSHTransportLayerProtocol transportLayer,
			KeyExchangeInitializationPayload serverKeyExchangeInitialization,
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
			ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer,
			ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer,
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
			ISSHCompressionAlgorithm compressionAlgorithmClientToServer,
			ISSHCompressionAlgorithm compressionAlgorithmServerToClient );

		public SSHTransportLayerProtocol()
		{
			StateLockInternal = new object();
			TransmitLockInternal = new object();
			KeyExchangeLockInternal = new object();
			NewKeysLockInternal = new object();
			this.EncryptionAlgorithmFactoryInternal = new DefaultSSHEncryptionAlgorithmFactory();
			this.CompressionAlgorithmFactoryInternal = new DefaultSSHCompressionAlgorithmFactory();
			this.DataIntegrityAlgorithmFactoryInternal = new DefaultSSHDataIntegrityAlgorithmFactory();
			this.KeyExchangeAlgorithmFactoryInternal = new DefaultSSHKeyExchangeAlgorithmFactory();
			this.PublicKeyAlgorithmFactoryInternal = new DefaultSSHPublicKeyExchangeFactory();
		}

		public ISSHKeyExchangeAlgorithmFactory KeyExchangeAlgorithmFactory => KeyExchangeAlgorithmFactoryInternal;

		public ISSHPublicKeyAlgorithmFactory PublicKeyAlgorithmFactory => PublicKeyAlgorithmFactoryInternal;

		public ISSHEncryptionAlgorithmFactory EncryptionAlgorithmFactory => EncryptionAlgorithmFactoryInternal;

		public ISSHDataIntegrityAlgorithmFactory DataIntegrityAlgorithmFactory => DataIntegrityAlgorithmFactoryInternal;

		public ISSHCompressionAlgorithmFactory CompressionAlgorithmFactory => CompressionAlgorithmFactoryInternal;


		public ISSHKeyExchangeAlgorithm KeyExchangeAlgorithm => KeyExchangeAlgorithmInternal;

		public ISSHPublicKeyAlgorithm PublicKeyAlgorithm => PublicKeyAlgorithmInternal;


		public ISSHEncryptionAlgorithm EncryptionAlgorithmClientToServer => EncryptionAlgorithmClientToServerInternal;

		public ISSHEncryptionAlgorithm EncryptionAlgorithmServerToClient => EncryptionAlgorithmServerToClientInternal;

		public ISSHDataIntegrityAlgorithm DataIntegrityAlgorithmClientToServer => DataIntegrityAlgorithmClientToServerInternal;

		public ISSHDataIntegrityAlgorithm DataIntegrityAlgorithmServerToClient => DataIntegrityAlgorithmServerToClientInternal;

		public ISSHCompressionAlgorithm CompressionAlgorithmClientToServer => CompressionAlgorithmClientToServerInternal;

		public ISSHCompressionAlgorithm CompressionAlgorithmServerToClient => CompressionAlgorithmServerToClientInternal;


		public ISSHEncryptionAlgorithm NewEncryptionAlgorithmServerToClient
		{
			set { NewEncryptionAlgorithmServerToClientInternal = value; }
			get { return NewEncryptionAlgorithmServerToClientInternal; }
		}

		public ISSHDataIntegrityAlgorithm NewDataIntegrityAlgorithmServerToClient
		{
			set { NewDataIntegrityAlgorithmServerToClientInternal = value; }
			get { return NewDataIntegrityAlgorithmServerToClientInternal; }
		}

		public ISSHCompressionAlgorithm NewCompressionAlgorithmServerToClient
		{
			set { NewCompressionAlgorithmServerToClientInternal = value; }
			get { return NewCompressionAlgorithmServerToClientInternal; }
		}


		public byte[] NewEncryptionIVServerToClient
		{
			set { NewEncryptionIVServerToClientInternal = value; }
			get { return NewEncryptionIVServerToClientInternal; }
		}

		public byte[] NewEncryptionKeyServerToClient
		{
			set { NewEncryptionKeyServerToClientInternal = value; }
			get { return NewEncryptionKeyServerToClientInternal; }
		}

		public byte[] NewIntegrityKeyServerToClient
		{
			set { NewIntegrityKeyServerToClientInternal = value; }
			get { return NewIntegrityKeyServerToClientInternal; }
		}


		public bool PerformingKeyExchange
		{
			get { return PerformingKeyExchangeInternal; }
			protected set { PerformingKeyExchangeInternal = value; }
		}

		public object NewKeysLock { get { return NewKeysLockInternal; } }

		public EventWaitHandle NewKeysReceivedEvent { get { return (NewKeysReceivedEventInternal); } }
		public EventWaitHandle NewKeysInstalledEvent { get { return (NewKeysInstalledEventInternal); } }


		public SSHIdentificationString ClientSSHIdentificationString => ClientIDStringInternal;

		public SSHIdentificationStringByteReader ServerSSHIdentificationString => ServerIDStringInternal;


		public int DisconnectReasonCode
		{
			set { DisconnectReasonCodeInternal = value; }
			get { return DisconnectReasonCodeInternal; }
		}

		public string DisconnectDescription
		{
			set { DisconnectDescriptionInternal = value; }
			get { return DisconnectDescriptionInternal; }
		}

		public string DisconnectLanguageTag
		{
			set { DisconnectLanguageTagInternal = value; }
			get { return DisconnectLanguageTagInternal; }
		}

		public byte[] ExchangeHash => ExchangeHashInternal;

		int ISSHSequenceNumberGenerator.PacketSequenceNumber => SendPacketSequenceNumberInternal.Value;
		public int SendPacketSequenceNumber => SendPacketSequenceNumberInternal.Value;

		public int ReceivePacketSequenceNumber => ReceivePacketSequenceNumberInternal.Value;

		public PerformingKeyExchangeAlgorithmDelegate PerformingKeyExchangeAlgorithm
		{
			set { PerformingKeyExchangeAlgorithmInternal = value; }
			get { return PerformingKeyExchangeAlgorithmInternal; }
		}

		protected override void DoConnect(SSHConnectionManager connectionManager)
		{
			ConnectionManagerInternal = connectionManager;
			TraceWriterInternal = connectionManager.TraceWriter;

			SSHIOManager ioManager = connectionManager.IOManager;
			EmptyBufferInternal = connectionManager.UtilityManager.EmptyBuffer;

			IOManagerInternal = ioManager;
			PacketIOManagerInternal = connectionManager.PacketIOManager;

			NewKeysReceivedEventInternal = new ManualResetEvent( false );
			NewKeysInstalledEventInternal = new ManualResetEvent( false );

			// Initialize the algorithms to "none" until new keys are negotiated.
			EncryptionAlgorithmClientToServerInternal = this.EncryptionAlgorithmFactoryInternal.Create( "none" );
			EncryptionAlgorithmServerToClientInternal = this.EncryptionAlgorithmFactoryInternal.Create( "none" );
			CompressionAlgorithmClientToServerInternal = this.CompressionAlgorithmFactoryInternal.Create( "none" );
			CompressionAlgorithmServerToClientInternal = this.CompressionAlgorithmFactoryInternal.Create( "none" );
			DataIntegrityAlgorithmClientToServerInternal = this.DataIntegrityAlgorithmFactoryInternal.Create( "none" );
			DataIntegrityAlgorithmServerToClientInternal = this.DataIntegrityAlgorithmFactoryInternal.Create( "none" );

			// Exchange protocol version information.
			// Logically, this is the first thing that has to be done.
			ProtocolVersionExchange( ioManager );

			// Register ourselves as a packet sender.
			// We will be sending this packet data stream.
			PacketIOManagerInternal.AddPacketSender( this );

			// Register ourselves as a packet receiver.
			// We will be receiving this packet data stream.
			PacketIOManagerInternal.AddPacketReceiver( this );

			// Disconnect
			PacketIOManagerInternal.AddPacketPayloadType<DisconnectPayload>(
				1, new PacketHandlerDelegate( OnDisconnectPacketReceived ), 5 );

			// Ignore
			PacketIOManagerInternal.AddPacketPayloadType<IgnorePayload>(
				2, new PacketHandlerDelegate( OnIgnorePacketReceived ), 5 );

			// Unimplemented
			PacketIOManagerInternal.AddPacketPayloadType<UnimplementedPayload>( 3 );

			// Debug
			PacketIOManagerInternal.AddPacketPayloadType<DebugPayload>(
				4, new PacketHandlerDelegate( OnDebugPacketReceived ), 5 );

			// Key exchange initialization
			PacketIOManagerInternal.AddPacketPayloadType<KeyExchangeInitializationPayload>( 20 );

			// Diffie-Hellman key exchange reply
			PacketIOManagerInternal.AddPacketPayloadType<DiffieHellmanKeyExchangeReplyPayload>( 31 );

			// New keys
			PacketIOManagerInternal.AddPacketPayloadType<NewKeysPayload>(
				21, new PacketHandlerDelegate( OnNewKeysPacketReceived ), 5 );

			// Service request
			PacketIOManagerInternal.AddPacketPayloadType<ServiceRequestPayload>( 5 );

			// Service accept
			PacketIOManagerInternal.AddPacketPayloadType<ServiceAcceptPayload>( 6 );

			// Any packet that has no other handler
			PacketIOManagerInternal.AddPacketHandler(
				0, new PacketHandlerDelegate( OnUnknownPacketReceived ), SSHPacketIOManager.PacketHandlerPriorityLow );

			// The packet IO manager field is replaced here after all the registrations above.
			PacketIOManagerInternal = connectionManager.ConnectPacketIOManager();

			// Another protocol may already have registered itself as the send sequence number
			// generator; this one only fills an empty slot.
			if( connectionManager.SendSequenceNumberGenerator == null )
			{
				connectionManager.SendSequenceNumberGenerator = (ISSHSequenceNumberGenerator)this;
			}
		}

		protected override void DoDisconnect()
		{
			// Handlers are dropped first so that a local disconnect does not raise Disconnected.
			this.Disconnected = null;

			// Any thread waiting for new keys is woken before the events are closed below.
			NewKeysReceivedEvent.Set();
			NewKeysInstalledEvent.Set();

			// A disconnect message is sent only when a reason code was set, and a failure while
			// sending it is ignored.
			if( DisconnectReasonCodeInternal != 0 )
			{
				try
				{
					DisconnectPayload disconnectPayload = new DisconnectPayload();
					disconnectPayload.ReasonCode = DisconnectReasonCodeInternal;
					disconnectPayload.Description = DisconnectDescriptionInternal;
					disconnectPayload.LanguageTag = DisconnectLanguageTagInternal;

					PacketIOManagerInternal.SendPayload( disconnectPayload );
				}
				catch
				{
				}
			}

			PacketIOManagerInternal.RemovePacketHandlers(
				new PacketHandlerDelegate( OnUnknownPacketReceived ),
				new PacketHandlerDelegate( OnIgnorePacketReceived ),
				new PacketHandlerDelegate( OnDisconnectPacketReceived ) );

			// Disconnect, Ignore, Unimplemented, Debug, key exchange initialization
			// and the key exchange method specific messages 30 and 31.
			PacketIOManagerInternal.RemovePacketPayloadTypes(
				new byte[] { 1, 2, 3, 4, 20, 30, 31 } );

			ConnectionManagerInternal.SendSequenceNumberGenerator = null;

			ConnectionManagerInternal.DisconnectPacketIOManager();

			NewKeysReceivedEvent.Close();
			NewKeysReceivedEventInternal = null;

			NewKeysInstalledEvent.Close();
			NewKeysInstalledEventInternal = null;

			ClientIDStringInternal = null;
			ServerIDStringInternal = null;

			PacketIOManagerInternal = null;
			IOManagerInternal = null;
			ConnectionManagerInternal = null;
			TraceWriterInternal = null;
		}

		/// <summary>
		/// Exchanges the protocol version information with the remote to agree on a common protocol version.
		///
		/// For SSH-compliant peers, the behavior should be as follows:
		///
		/// send   : SSH-protoversion-softwareversion SP comments CR LF
		/// receive: SSH-protoversion-softwareversion SP comments CR LF
		///
		/// Currently, the comments part is omitted. The client MAY ignore the software version attribute. The
		/// comments string is terminated by the carriage return and line feed characters (ASCII 13 and 10,
		/// respectivley), and thus MUST NOT contain these characters.
		///
		/// </summary>
		public void ProtocolVersionExchange( SSHIOManager ioManager )
		{
			Stream inputStream = ioManager.InputStream;
			Stream outputStream = ioManager.OutputStream;

			SSHIdentificationString clientIDString = new SSHIdentificationString();
			SSHIdentificationStringByteReader serverIDString = new SSHIdentificationStringByteReader();
			int? originalReadTimeout, originalWriteTimeout;
			int timeout = ConnectionManagerInternal.ReceivePayloadTimeout;

			// send our own client identification string
			try
			{
				// Some streams throw instead of supporting timeouts; in that case the timeout is
				// neither set nor restored.
				originalReadTimeout = inputStream.ReadTimeout;
				inputStream.ReadTimeout = timeout;
			}
			catch( InvalidOperationException )
			{
				originalReadTimeout = null; // can be valid on some platforms
			}

			try
			{
				originalWriteTimeout = outputStream.WriteTimeout;
				outputStream.WriteTimeout = timeout;
			}
			catch( InvalidOperationException )
			{
				originalWriteTimeout = null; // can be valid on some platforms
			}

			try
			{
				try
				{
					TraceWriterInternal.WriteLine( "ProtocolVersionExchange() sends: {0}", clientIDString.ToString() );
					clientIDString.WriteTo(outputStream);
					outputStream.Flush();
				}
				catch( SSHTimeoutException )
				{
					TraceWriterInternal.WriteLine( "ProtocolVersionExchange() times out after {0}ms while sending data", timeout );
					throw;
				}
				catch( Exception e )
				{
					throw new SSHIdentificationStringException( "An exception occurred while sending the SSH Identification string to the server. See the InnerException for details.", e );
				}

				// receive the server identification string
				try
				{
					serverIDString.ProcessStream(inputStream);
				}
				catch( SSHTimeoutException )
				{
					TraceWriterInternal.WriteLine( "ProtocolVersionExchange() times out after {0}ms waiting for data", timeout );
					throw;
				}
				catch( Exception e )
				{
					throw new SSHIdentificationStringException( "An exception occurred while receiving the SSH Identification string from the server. It might not be a SSH server. See the InnerException for details.", e );
				}
			}
			finally
			{
				if( originalReadTimeout != null )
					inputStream.ReadTimeout = originalReadTimeout.Value;

				if( originalWriteTimeout != null )
					outputStream.WriteTimeout = (int)originalWriteTimeout;
			}

			TraceWriterInternal.WriteLine( "ProtocolVersionExchange() received: {0}", serverIDString.ToString() );

			// The reader only reaches Ended once it has found a complete identification line.
			if( serverIDString.State != SSHIdentificationStringByteReader.ReaderState.Ended )
				throw new SSHIdentificationStringException( "An SSH Identification String was not found in the data received from the server." );

			// Ensure that we can support this protocol version
			string protocolVersion = serverIDString.ProtocolVersion;

			// 1.99 means a server that also speaks version 2.0, so it is accepted as well.
			if( !( protocolVersion.Equals( "2.0" ) || protocolVersion.Equals( "1.99" ) ) )
				throw new UnsupportedSSHProtocolException( protocolVersion, "2.0" );

			// Store the IDStrings received and sent for use later on.
			// Since later negotiation with the server may use the raw
			// string sent by the server, we need to hold onto it.
			ClientIDStringInternal = clientIDString;
			ServerIDStringInternal = serverIDString;
		}


		public void KeyExchange( out byte[] sharedSecret, out byte[] exchangeHash,
			out ISSHKeyExchangeAlgorithm keyExchangeAlgorithm, out ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			out ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer, out ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
			out ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer, out ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
			out ISSHCompressionAlgorithm compressionAlgorithmClientToServer, out ISSHCompressionAlgorithm compressionAlgorithmServerToClient )
		{
			KeyExchange( null, out sharedSecret, out exchangeHash,
						 out keyExchangeAlgorithm, out publicKeyAlgorithm,
						 out encryptionAlgorithmClientToServer, out encryptionAlgorithmServerToClient,
						 out dataIntegrityAlgorithmClientToServer, out dataIntegrityAlgorithmServerToClient,
						 out compressionAlgorithmClientToServer, out compressionAlgorithmServerToClient );
		}

		public void KeyExchange( KeyExchangeInitializationPayload serverKeyExchangeInitialization,
			out byte[] sharedSecret, out byte[] exchangeHash,
			out ISSHKeyExchangeAlgorithm keyExchangeAlgorithm, out ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			out ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer, out ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
			out ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer, out ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
			out ISSHCompressionAlgorithm compressionAlgorithmClientToServer, out ISSHCompressionAlgorithm compressionAlgorithmServerToClient )
		{
			SSHConnectionManager connectionManager = base.ConnectionManager;
			SSHPacketIOManager packetIOManager = connectionManager.PacketIOManager;
			// The original argument is kept, because the delegate below must see whether the
			// server's KEXINIT was supplied or read here.
			KeyExchangeInitializationPayload suppliedServerKeyExchangeInitialization = serverKeyExchangeInitialization;
			// The re-exchange handler is removed so that the server's KEXINIT goes to
			// ReceivePayload below rather than starting another exchange; UseNewKeysClientToServer
			// adds it back.
			packetIOManager.RemovePacketHandlers(
				new PacketHandlerDelegate( OnKeyReExchangeReceived ) );

			// Both events are reset before KEXINIT goes out, so waiters from an earlier exchange
			// cannot see a stale signal.
			NewKeysReceivedEvent.Reset();
			NewKeysInstalledEvent.Reset();

			KeyExchangeInitializationPayload clientKeyExchangeInitialization;

			// We have to perform the following steps in an atomic manner:
			// 1. Sending our KeyExchangeInitializationPayload
			// 2. Setting PerformingKeyExchangeInternal = true so that WritePacket will
			//    lock the key exchange lock before sending the following packet
			//
			// Otherwise: Client sends key exchange initialization. Server instantly
			// replies before client sets PerformingKeyExchange to true. Which means
			// client misses the reply, waits for servers KeyExchange, server waits
			// for client key exchange -> DEADLOCK
			clientKeyExchangeInitialization = FillKeyExchangeInitializationPayload();

			TraceWriterInternal.WriteLine( "SSHTransportLayerProtocol.KeyExchange() sends key exchange initialization packet:"
										  + "\r\n  - key exchange: {0}"
										  + "\r\n  - public key: {1}"
										  + "\r\n  - encryption client to server: {2}"
										  + "\r\n  - encryption server to client: {3}"
										  + "\r\n  - mac client to server: {4}"
										  + "\r\n  - mac server to client: {5}"
										  + "\r\n  - compression client to server: {6}"
										  + "\r\n  - compression server to client: {7}",
						   SSHNameList.ToString( clientKeyExchangeInitialization.KeyExchangeAlgorithms ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.ServerHostKeyAlgorithms ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.EncryptionAlgorithmsClientToServer ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.EncryptionAlgorithmsServerToClient ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.MacAlgorithmsClientToServer ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.MacAlgorithmsServerToClient ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.CompressionAlgorithmsClientToServer ),
						   SSHNameList.ToString( clientKeyExchangeInitialization.CompressionAlgorithmsServerToClient ) );

			// The state lock and then the transmit lock are taken in the same order that
			// WritePacket uses, so no other packet can get out between our KEXINIT and the flag
			// being set.
			lock( StateLockInternal )
			{
				lock( TransmitLockInternal )
				{
					packetIOManager.SendPayload( clientKeyExchangeInitialization );
					PerformingKeyExchangeInternal = true;

					// We have to take the AcquireKeyExchangeLock inside
					// the state lock because we are changing the
					// PerformingKeyExchangeInternal field and it is used inside
					// the AcquireKeyExchangeLock method
					AcquireKeyExchangeLock();
				}
			}

			// When the server started the re-exchange, its KEXINIT has already been read and is
			// passed in.
			if( serverKeyExchangeInitialization == null )
				serverKeyExchangeInitialization = packetIOManager.ReceivePayload<KeyExchangeInitializationPayload>();

			TraceWriterInternal.WriteLine( "SSHTransportLayerProtocol.KeyExchange() received key exchange initialization packet:"
										  + "\r\n  - key exchange: {0}"
										  + "\r\n  - public key: {1}"
										  + "\r\n  - encryption client to server: {2}"
										  + "\r\n  - encryption server to client: {3}"
										  + "\r\n  - mac client to server: {4}"
										  + "\r\n  - mac server to client: {5}"
										  + "\r\n  - compression client to server: {6}"
										  + "\r\n  - compression server to client: {7}"
										  + "\r\n  - first key exchange packet follows: {8}",
						   SSHNameList.ToString( serverKeyExchangeInitialization.KeyExchangeAlgorithms ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.ServerHostKeyAlgorithms ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.EncryptionAlgorithmsClientToServer ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.EncryptionAlgorithmsServerToClient ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.MacAlgorithmsClientToServer ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.MacAlgorithmsServerToClient ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.CompressionAlgorithmsClientToServer ),
						   SSHNameList.ToString( serverKeyExchangeInitialization.CompressionAlgorithmsServerToClient ),
						   serverKeyExchangeInitialization.FirstKeyExchangePacketFollows );

			// Select algorithms
			keyExchangeAlgorithm = ChooseKeyExchangeAlgorithm( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			publicKeyAlgorithm = ChoosePublicKeyAlgorithm( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			encryptionAlgorithmClientToServer = ChooseEncryptionAlgorithmClientToServer( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			encryptionAlgorithmServerToClient = ChooseEncryptionAlgorithmServerToClient( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			dataIntegrityAlgorithmClientToServer = ChooseDataIntegrityAlgorithmClientToServer( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			dataIntegrityAlgorithmServerToClient = ChooseDataIntegrityAlgorithmServerToClient( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			compressionAlgorithmClientToServer = ChooseCompressionAlgorithmClientToServer( clientKeyExchangeInitialization, serverKeyExchangeInitialization );
			compressionAlgorithmServerToClient = ChooseCompressionAlgorithmServerToClient( clientKeyExchangeInitialization, serverKeyExchangeInitialization );

			OnAlgorithmsNegotiated(
				keyExchangeAlgorithm,
				publicKeyAlgorithm,
				encryptionAlgorithmClientToServer,
				encryptionAlgorithmServerToClient,
				dataIntegrityAlgorithmClientToServer,
				dataIntegrityAlgorithmServerToClient,
				compressionAlgorithmClientToServer,
				compressionAlgorithmServerToClient );

			// Perform Key Exchange
			TraceWriterInternal.WriteLine( "SSHTransportLayerProtocol.KeyExchange() performs key exchange:"
										  + "\r\n  - key exchange: {0}"
										  + "\r\n  - public key: {1}",
										  keyExchangeAlgorithm, publicKeyAlgorithm );

			if( this.PerformingKeyExchangeAlgorithm != null )
			{
				this.PerformingKeyExchangeAlgorithm(
					this, suppliedServerKeyExchangeInitialization,
					keyExchangeAlgorithm, publicKeyAlgorithm,
					encryptionAlgorithmClientToServer, encryptionAlgorithmServerToClient,
					dataIntegrityAlgorithmClientToServer, dataIntegrityAlgorithmServerToClient,
					compressionAlgorithmClientToServer, compressionAlgorithmServerToClient );
			}

			// The third out value from PerformKeyExchange is discarded.
			keyExchangeAlgorithm.PerformKeyExchange(
				this, packetIOManager,
				clientKeyExchangeInitialization, serverKeyExchangeInitialization,
				publicKeyAlgorithm, out sharedSecret, out exchangeHash, out _ );
		}

		public void UseNewKeysClientToServer( SSHPacketIOManager packetIOManager, byte[] sharedSecret, byte[] exchangeHash,
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm, ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			ISSHEncryptionAlgorithm encryptionAlgorithm, ISSHDataIntegrityAlgorithm dataIntegrityAlgorithm, ISSHCompressionAlgorithm compressionAlgorithm,
			byte[] ivClientToServer, byte[] encryptionKeyClientToServer, byte[] integrityKeyClientToServer )
		{
			ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.UseNewKeysClientToServer()" );

			NewKeysPayload newKeys = new NewKeysPayload();
			// NewKeys is sent under the old keys, and every packet written after it uses the keys
			// installed below.
			packetIOManager.SendPayload( newKeys );

			if( KeyExchangeAlgorithmInternal != null )
				KeyExchangeAlgorithmInternal.Dispose();
			KeyExchangeAlgorithmInternal = keyExchangeAlgorithm;
			PublicKeyAlgorithmInternal = publicKeyAlgorithm;

			ExchangeHashInternal = exchangeHash;
			SharedSecretInternal = sharedSecret;

			// Get the symmetric algorithm for the algorithm name used (3des-cbc, blowfish-ctr, etc.).
			SymmetricAlgorithm encryptionAlgorithmSymmetric = encryptionAlgorithm.EncryptionAlgorithm;

			int expectedSize = encryptionAlgorithmSymmetric.KeySize;
			int ivSize = encryptionAlgorithm.IVSize;
			byte[] ivClientToServer2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, ivClientToServer, ivSize );

			byte[] encryptionKeyClientToServer2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, encryptionKeyClientToServer, expectedSize );

			// Setup the cipher for encryption
			encryptionAlgorithm.CurrentTransform = encryptionAlgorithmSymmetric.CreateEncryptor( encryptionKeyClientToServer2, ivClientToServer2 );

			// Get the message authentication code algorithm (hmac-md5, hmac-md5-96, etc.).
			KeyedHashAlgorithm dataIntegrityAlgorithmKeyedHash = dataIntegrityAlgorithm.DataIntegrityAlgorithm;

			// KeyLength is in bytes, and FitKey expects bits.
			expectedSize = dataIntegrityAlgorithm.KeyLength * 8;
			byte[] integrityKeyClientToServer2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, integrityKeyClientToServer, expectedSize );
			dataIntegrityAlgorithmKeyedHash.Key = integrityKeyClientToServer2;

			if( EncryptionAlgorithmClientToServerInternal != null )
				EncryptionAlgorithmClientToServerInternal.Dispose();

			EncryptionAlgorithmClientToServerInternal = encryptionAlgorithm;

			if( DataIntegrityAlgorithmClientToServerInternal != null )
				DataIntegrityAlgorithmClientToServerInternal.Dispose();

			DataIntegrityAlgorithmClientToServerInternal = dataIntegrityAlgorithm;

			if( CompressionAlgorithmClientToServerInternal != null )
				CompressionAlgorithmClientToServerInternal.Dispose();

			CompressionAlgorithmClientToServerInternal = compressionAlgorithm;

			// We are no longer performing key exchange, release the key exchange lock so any threads waiting on it can proceed
			// with their message transmission. This must be done to ensure the order of the messages sent, which MUST
			// follow the NewKeys packet.
			lock( StateLockInternal )
			{
				// Restore the packet handler for receiving key exchange initializations so we can
				// perform key re-exchange.
				PacketIOManagerInternal.AddPacketHandler(
					20, new PacketHandlerDelegate( OnKeyReExchangeReceived ), SSHPacketIOManager.PacketHandlerPriorityLow );

				PerformingKeyExchangeInternal = false;

				// We have to release the KeyExchangeLock inside the state lock
				// because we are modifying the PerformingKeyExchangeInternal field and
				// it is used inside the AcquireKeyExchangeLock
				ReleaseKeyExchangeLock();
			}
		}

		public void UseNewKeysServerToClient( byte[] sharedSecret, byte[] exchangeHash,
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
			ISSHEncryptionAlgorithm encryptionAlgorithm, ISSHDataIntegrityAlgorithm dataIntegrityAlgorithm, ISSHCompressionAlgorithm compressionAlgorithm,
			byte[] iv, byte[] encryptionKey, byte[] integrityKey )
		{
			ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.UseNewKeysServerToClient()" );

			// Get the symmetric algorithm for the algorithm name used (3des-cbc, blowfish-ctr, etc.).
			SymmetricAlgorithm encryptionAlgorithmSymmetric = encryptionAlgorithm.EncryptionAlgorithm;

			int expectedSize = encryptionAlgorithmSymmetric.KeySize;
			int ivSize = encryptionAlgorithm.IVSize;
			byte[] ivServerToClient2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, iv, ivSize );

			byte[] encryptionKeyServerToClient2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, encryptionKey, expectedSize );

			// Setup the cipher for decryption
			encryptionAlgorithm.CurrentTransform = encryptionAlgorithmSymmetric.CreateDecryptor( encryptionKeyServerToClient2, ivServerToClient2 );

			// Get the message authentication code algorithm (hmac-md5, hmac-md5-96, etc.).
			KeyedHashAlgorithm dataIntegrityAlgorithmKeyedHash = dataIntegrityAlgorithm.DataIntegrityAlgorithm;

			expectedSize = dataIntegrityAlgorithm.KeyLength * 8;
			byte[] integrityKeyServerToClient2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, integrityKey, expectedSize );
			dataIntegrityAlgorithmKeyedHash.Key = integrityKeyServerToClient2;

			if( EncryptionAlgorithmServerToClientInternal != null )
				EncryptionAlgorithmServerToClientInternal.Dispose();

			EncryptionAlgorithmServerToClientInternal = encryptionAlgorithm;

			if( DataIntegrityAlgorithmServerToClientInternal != null )
				DataIntegrityAlgorithmServerToClientInternal.Dispose();

			DataIntegrityAlgorithmServerToClientInternal = dataIntegrityAlgorithm;

			if( CompressionAlgorithmServerToClientInternal != null )
				CompressionAlgorithmServerToClientInternal.Dispose();

			CompressionAlgorithmServerToClientInternal = compressionAlgorithm;
		}

		public void UseNewKeys( byte[] sharedSecret, byte[] exchangeHash,
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
			ISSHEncryptionAlgorithm encryptionAlgorithm, ISSHDataIntegrityAlgorithm dataIntegrityAlgorithm, ISSHCompressionAlgorithm compressionAlgorithm,
			byte[] iv, byte[] encryptionKey, byte[] integrityKey )
		{
			// Get the symmetric algorithm for the algorithm name used (3des-cbc, blowfish-ctr, etc.).
			SymmetricAlgorithm encryptionAlgorithmSymmetric = encryptionAlgorithm.EncryptionAlgorithm;

			int expectedSize = encryptionAlgorithmSymmetric.KeySize;
			int ivSize = encryptionAlgorithm.IVSize;
			byte[] iv2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, iv, ivSize );

			byte[] encryptionKey2 = FitKey( keyExchangeAlgorithm, sharedSecret, exchangeHash, encryptionKey, expectedSize );

			// Setup the cipher for encryption
			encryptionAlgorithm.CurrentTransform = encryptionAlgorithmSymmetric.CreateEncryptor( encryptionKey2, iv2 );
		}

		/// <summary>
		/// Derives the six keys of RFC 4253 section 7.2: HASH(K || H || X || session_id) with X from
		/// "A" to "F"; FitKey extends each one to the size its algorithm needs.
		/// </summary>
		public void DeriveKeys( byte[] sharedSecret, byte[] exchangeHash, byte[] sessionIdentifier, ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
			out byte[] ivClientToServer, out byte[] ivServerToClient,
			out byte[] encryptionKeyClientToServer, out byte[] encryptionKeyServerToClient,
			out byte[] integrityKeyClientToServer, out byte[] integrityKeyServerToClient )
		{
			byte[][] keys = new byte[ 6 ][];

			using( HashAlgorithm hashAlgorithm = keyExchangeAlgorithm.CreateHashAlgorithm() )
			{
				for( int i = 0; i < keys.Length; i++ )
				{
					MemoryStream stream = new MemoryStream();
					SSHMPInt.Write( sharedSecret, stream );
					stream.Write( exchangeHash, 0, exchangeHash.Length );
					stream.WriteByte( (byte)( 'A' + i ) );
					stream.Write( sessionIdentifier, 0, sessionIdentifier.Length );
					keys[ i ] = hashAlgorithm.ComputeHash( stream.ToArray() );
				}
			}

			ivClientToServer = keys[ 0 ];
			ivServerToClient = keys[ 1 ];
			encryptionKeyClientToServer = keys[ 2 ];
			encryptionKeyServerToClient = keys[ 3 ];
			integrityKeyClientToServer = keys[ 4 ];
			integrityKeyServerToClient = keys[ 5 ];
		}

		/// <summary>
		/// Derives a key of targetSize bits from the given bytes: it truncates them when they are
		/// longer and extends them with repeated hashes when they are shorter. Returns null for a
		/// size under 8 bits, and returns the same array when the lengths already match.
		/// </summary>
		public byte[] FitKey( ISSHKeyExchangeAlgorithm keyExchangeAlgorithm, byte[] sharedSecret, byte[] exchangeHash, byte[] key, int targetSize )
		{
			byte[] result;
			int bufferPosition;
			int keyLength = key.Length;

			// we'll deal with them as bytes, so divide the bits by 8
			targetSize >>= 3;

			if( targetSize == 0 )
				return null;
			else if( keyLength > targetSize )
			{
				// The key is larger, take the left most bytes
				result = new byte[ targetSize ];

				System.Buffer.BlockCopy( key, 0, result, 0, targetSize );
			}
			else if( keyLength < targetSize )
			{
				byte[] soFar = key;

				int remaining = targetSize;

				bufferPosition = 0;
				// Key is smaller, expand it using the appropriate method specified in the
				// key exchange spec.
				result = new byte[ targetSize ];

				System.Buffer.BlockCopy( key, 0, result, bufferPosition, keyLength );

				bufferPosition += keyLength;
				remaining -= keyLength;

				// Hash the SharedSecret mpint, the exchange hash and the key so far
				using( HashAlgorithm hashAlgorithm = keyExchangeAlgorithm.CreateHashAlgorithm() )
				{
					// Each round hashes the shared secret as an mpint, the exchange hash and the
					// key so far. Example: a 16-byte key and 20-byte hash blocks with a
					// 32-byte target give 16 + 16 bytes, with the last block truncated.
					while( remaining > 0 )
					{
						hashAlgorithm.Initialize();

						using( CryptoStream teeStream = new CryptoStream( Stream.Null, hashAlgorithm, CryptoStreamMode.Write ) )
						{
							SSHMPInt.Write( sharedSecret, teeStream );
							teeStream.Write( exchangeHash, 0, exchangeHash.Length );
							teeStream.Write( result, 0, bufferPosition );
						}

						// Each round hashes the whole key produced so far (RFC 4253 section 7.2).
						key = soFar = hashAlgorithm.Hash;

						int toCopy = Math.Min( remaining, key.Length );
						System.Buffer.BlockCopy( soFar, 0, result, bufferPosition, toCopy );

						bufferPosition += toCopy;
						remaining -= toCopy;
					}
				}
			}
			else
				result = key;

			return result;
		}

		public void RequestService( string serviceName )
		{
			ServiceRequestPayload serviceRequestPayload = new ServiceRequestPayload();
			serviceRequestPayload.ServiceName = serviceName;

			TraceWriterInternal.WriteLine( "SSHTransportLayerProtocol.RequestService(): '{0}'", serviceName );

			PacketIOManagerInternal.SendPayload( serviceRequestPayload );

			ServiceAcceptPayload serviceAcceptPayload = PacketIOManagerInternal.ReceivePayload<ServiceAcceptPayload>();

			TraceWriterInternal.WriteLine( "SSHTransportLayerProtocol.RequestService(): service '{0}' accepted",
				serviceAcceptPayload.ServiceName );
		}

		protected virtual KeyExchangeInitializationPayload FillKeyExchangeInitializationPayload()
		{
			return DefaultFillKeyExchangeInitializationPayload( this );
		}

		protected static KeyExchangeInitializationPayload DefaultFillKeyExchangeInitializationPayload(
			ISSHTransportLayerProtocol transportLayerProtocol )
		{
			SSHConnectionManager connectionManager = transportLayerProtocol.ConnectionManager;

			RandomNumberGenerator randomNumberGenerator = connectionManager.UtilityManager.RandomNumberGenerator;

			IEnumerable<string> keyExchangeAlgorithms = connectionManager.KeyExchangeAlgorithmList;
			IEnumerable<string> publicKeyAlgorithms = connectionManager.PublicKeyAlgorithmList;
			IEnumerable<string> encryptionAlgorithmsClientToServer = connectionManager.EncryptionAlgorithmListClientToServer;
			IEnumerable<string> encryptionAlgorithmsServerToClient = connectionManager.EncryptionAlgorithmListServerToClient;
			IEnumerable<string> dataIntegrityAlgorithmsClientToServer = connectionManager.DataIntegrityAlgorithmListClientToServer;
			IEnumerable<string> dataIntegrityAlgorithmsServerToClient = connectionManager.DataIntegrityAlgorithmListServerToClient;
			IEnumerable<string> compressionAlgorithmsClientToServer = connectionManager.CompressionAlgorithmListClientToServer;
			IEnumerable<string> compressionAlgorithmsServerToClient = connectionManager.CompressionAlgorithmListServerToClient;
			IEnumerable<string> languagesClientToServer = connectionManager.LanguagesListClientToServer;
			IEnumerable<string> languagesServerToClient = connectionManager.LanguagesListServerToClient;

			KeyExchangeInitializationPayload payload =
				new KeyExchangeInitializationPayload(
					randomNumberGenerator,
					keyExchangeAlgorithms,
					publicKeyAlgorithms,
					encryptionAlgorithmsClientToServer,
					encryptionAlgorithmsServerToClient,
					dataIntegrityAlgorithmsClientToServer,
					dataIntegrityAlgorithmsServerToClient,
					compressionAlgorithmsClientToServer,
					compressionAlgorithmsServerToClient,
					languagesClientToServer,
					languagesServerToClient );

			return (payload);
		}

		protected virtual ISSHKeyExchangeAlgorithm ChooseKeyExchangeAlgorithm(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm = DefaultChooseKeyExchangeAlgorithm( this, client, server );

			if( keyExchangeAlgorithm == null )
			{
				throw new SSHKeyExchangeException(
					"ChooseKeyExchangeAlgorithm()",
					client.KeyExchangeAlgorithms, server.KeyExchangeAlgorithms );
			}

			return (keyExchangeAlgorithm);
		}

		protected static ISSHKeyExchangeAlgorithm DefaultChooseKeyExchangeAlgorithm(
			ISSHTransportLayerProtocol protocol,
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			foreach( string clientKeyExchangeAlgorithm in client.KeyExchangeAlgorithms )
			{
				foreach( string serverKeyExchangeAlgorithm in server.KeyExchangeAlgorithms )
				{
					if( string.Compare(clientKeyExchangeAlgorithm, serverKeyExchangeAlgorithm, StringComparison.Ordinal) == 0 )
					{
						ISSHKeyExchangeAlgorithmFactory factory = protocol.KeyExchangeAlgorithmFactory;
						return factory.Create( clientKeyExchangeAlgorithm );
					}
				}
			}

			return (null);
		}

		protected virtual ISSHPublicKeyAlgorithm ChoosePublicKeyAlgorithm(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHPublicKeyAlgorithmFactory publicKeyAlgorithmFactory =
				transportLayerProtocol.PublicKeyAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.ServerHostKeyAlgorithms;
			IEnumerable<string> serverAlgorithms = server.ServerHostKeyAlgorithms;

			ISSHPublicKeyAlgorithm publicKeyAlgorithm = DefaultChooseAlgorithm<ISSHPublicKeyAlgorithm>(
				publicKeyAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( publicKeyAlgorithm == null )
				throw new SSHKeyExchangeException( "ChoosePublicKeyAlgorithm()", clientAlgorithms, serverAlgorithms );

			return (publicKeyAlgorithm);
		}

		protected virtual ISSHEncryptionAlgorithm ChooseEncryptionAlgorithmClientToServer(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHEncryptionAlgorithmFactory encryptionAlgorithmFactory =
				transportLayerProtocol.EncryptionAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.EncryptionAlgorithmsClientToServer;
			IEnumerable<string> serverAlgorithms = server.EncryptionAlgorithmsClientToServer;

			ISSHEncryptionAlgorithm algorithm = DefaultChooseAlgorithm<ISSHEncryptionAlgorithm>(
				encryptionAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( algorithm == null )
				throw new SSHKeyExchangeException( "ChooseEncryptionAlgorithmClientToServer()", clientAlgorithms, serverAlgorithms );

			return (algorithm);
		}

		protected virtual ISSHEncryptionAlgorithm ChooseEncryptionAlgorithmServerToClient(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHEncryptionAlgorithmFactory encryptionAlgorithmFactory =
				transportLayerProtocol.EncryptionAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.EncryptionAlgorithmsServerToClient;
			IEnumerable<string> serverAlgorithms = server.EncryptionAlgorithmsServerToClient;

			ISSHEncryptionAlgorithm algorithm = DefaultChooseAlgorithm<ISSHEncryptionAlgorithm>(
				encryptionAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( algorithm == null )
				throw new SSHKeyExchangeException( "ChooseEncryptionAlgorithmServerToClient()", clientAlgorithms, serverAlgorithms );

			return (algorithm);
		}

		protected virtual ISSHDataIntegrityAlgorithm ChooseDataIntegrityAlgorithmClientToServer(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHDataIntegrityAlgorithmFactory dataIntegrityAlgorithmFactory =
				transportLayerProtocol.DataIntegrityAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.MacAlgorithmsClientToServer;
			IEnumerable<string> serverAlgorithms = server.MacAlgorithmsClientToServer;

			ISSHDataIntegrityAlgorithm algorithm = DefaultChooseAlgorithm<ISSHDataIntegrityAlgorithm>(
				dataIntegrityAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( algorithm == null )
				throw new SSHKeyExchangeException( "ChooseDataIntegrityAlgorithmClientToServer()", clientAlgorithms, serverAlgorithms );

			return (algorithm);
		}

		protected virtual ISSHDataIntegrityAlgorithm ChooseDataIntegrityAlgorithmServerToClient(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHDataIntegrityAlgorithmFactory dataIntegrityAlgorithmFactory =
				transportLayerProtocol.DataIntegrityAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.MacAlgorithmsServerToClient;
			IEnumerable<string> serverAlgorithms = server.MacAlgorithmsServerToClient;

			ISSHDataIntegrityAlgorithm algorithm = DefaultChooseAlgorithm<ISSHDataIntegrityAlgorithm>(
				dataIntegrityAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( algorithm == null )
				throw new SSHKeyExchangeException( "ChooseDataIntegrityAlgorithmServerToClient()", clientAlgorithms, serverAlgorithms );

			return (algorithm);
		}

		protected virtual ISSHCompressionAlgorithm ChooseCompressionAlgorithmClientToServer(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHCompressionAlgorithmFactory compressionAlgorithmFactory =
				transportLayerProtocol.CompressionAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.CompressionAlgorithmsClientToServer;
			IEnumerable<string> serverAlgorithms = server.CompressionAlgorithmsClientToServer;

			ISSHCompressionAlgorithm algorithm = DefaultChooseAlgorithm<ISSHCompressionAlgorithm>(
				compressionAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( algorithm == null )
				throw new SSHKeyExchangeException( "ChooseCompressionAlgorithmClientToServer()", clientAlgorithms, serverAlgorithms );

			return (algorithm);
		}

		protected virtual ISSHCompressionAlgorithm ChooseCompressionAlgorithmServerToClient(
			KeyExchangeInitializationPayload client, KeyExchangeInitializationPayload server )
		{
			ISSHTransportLayerProtocol transportLayerProtocol = (ISSHTransportLayerProtocol)this;

			ISSHCompressionAlgorithmFactory compressionAlgorithmFactory =
				transportLayerProtocol.CompressionAlgorithmFactory;

			IEnumerable<string> clientAlgorithms = client.CompressionAlgorithmsServerToClient;
			IEnumerable<string> serverAlgorithms = server.CompressionAlgorithmsServerToClient;

			ISSHCompressionAlgorithm algorithm = DefaultChooseAlgorithm<ISSHCompressionAlgorithm>(
				compressionAlgorithmFactory, clientAlgorithms, serverAlgorithms );

			if( algorithm == null )
				throw new SSHKeyExchangeException( "ChooseCompressionAlgorithmServerToClient()", clientAlgorithms, serverAlgorithms );

			return (algorithm);
		}

		/// <summary>
		/// Returns default(T) when the lists have no name in common; a name that is shared but that
		/// the factory cannot create throws instead of falling through to the next one.
		/// </summary>
		protected static T DefaultChooseAlgorithm<T>(
			ISSHAlgorithmFactory<T> factory,
			IEnumerable<string> clientAlgorithms,
			IEnumerable<string> serverAlgorithms )
		{
			foreach( string clientAlg in clientAlgorithms )
			{
				foreach( string serverAlg in serverAlgorithms )
				{
					if( string.Compare(clientAlg, serverAlg, StringComparison.Ordinal) == 0 )
					{
						T algorithm = factory.Create( clientAlg );

						if( algorithm == null )
						{
							throw new SSHAlgorithmFactoryException( factory.GetType(), clientAlg );
						}

						return (algorithm);
					}
				}
			}

			return default( T );
		}

		/// <summary>
		/// Acquires the key exchange lock to prevent sending packets during a key exchange.
		/// </summary>
		/// <returns>true if the key exchange lock was taken; false otherwise.</returns>
		/// <remarks>Transport layer messages (IDs 1 to 49) are never held back.</remarks>
		protected bool AcquireKeyExchangeLock( SSHPacket packet )
		{
			bool performingKeyExchange;

			lock( StateLockInternal )
			{
				performingKeyExchange = PerformingKeyExchangeInternal;
			}

			if( performingKeyExchange )
			{
				byte packetId = packet.OpaquePayload.ID;

				if( packetId >= 1 && packetId <= 49 )
				{
					// Transport layer messages may be sent while performing key exchange
					return (false);
				}

				AcquireKeyExchangeLock();
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// The monitor is held by the KeyExchange thread from its own KEXINIT until
		/// UseNewKeysClientToServer, so the release has to happen on that same thread.
		/// </summary>
		protected void AcquireKeyExchangeLock()
		{
			System.Threading.Monitor.Enter( KeyExchangeLockInternal );
		}

		protected void ReleaseKeyExchangeLock( bool locked )
		{
			if( locked )
			{
				ReleaseKeyExchangeLock();
			}
		}

		protected void ReleaseKeyExchangeLock()
		{
			System.Threading.Monitor.Exit( KeyExchangeLockInternal );
		}

		public virtual void WritePacket( IEnumerator<ISSHPacketSender> enumerator, Stream stream, SSHPacket packet, ref int count )
		{
			// Do we need to hold back any outgoing packets depending on the
			// current key exchange state? If we are in key exchange
			// we need to hold back non transport packets until key
			// exchange is complete.
			bool keyExchangeLocked = AcquireKeyExchangeLock( packet );

			try
			{
				lock( TransmitLockInternal )
				{
					// This method performs message encapsulation while conforming to RFC 4253,
					// 'The Secure Shell (SSH) Transport Layer Protocol', Section 6.
					packet.SequenceNumber = SendPacketSequenceNumberInternal.Value;

					MemoryStream payloadStream = new MemoryStream();

					// offset by 5 to start off making room for the length and padding.
					payloadStream.SetLength( PayloadOffset );
					payloadStream.Seek( PayloadOffset, SeekOrigin.Begin );

					// Compression write
					Stream compressionStream = CompressionAlgorithmClientToServerInternal.GetCompressionStream( payloadStream );

					// Write the actual data
					ISSHPacketSender nextSender = SSHPacketIOManager.GetNextPacketSender( enumerator );
					int memberSize = 0;
					nextSender.WritePacket( enumerator, compressionStream, packet, ref memberSize );

					int cipherBlockSize = EncryptionAlgorithmClientToServerInternal.CipherBlockSize;

					// Calculate the amount of random padding we need to ensure the output message is a multiple of cipherBlockSize.
					// packetLength is defined in RFC 4253 Section 6.1 as PayloadLength + PaddingLength + 1
					int paddingLength = MinimumPaddingLength;

					try
					{
						// The packet length is computed over the header, payload and minimum
						// padding, then raised to at least 16 bytes and rounded up to a multiple
						// of the cipher block size; the padding is whatever that rounding adds on
						// top of the payload. Example: a 10-byte payload with an 8-byte block
						// gives 5+10+4 = 19, rounded to 24, so the padding is 24 - 15 = 9 bytes.
						uint packetLength = checked( (uint)PayloadOffset + (uint)memberSize + MinimumPaddingLength );

						if( packetLength < MinimumPacketSize )
						{
							// Expand to the minimum packet size.
							byte temp = checked( (byte)(MinimumPacketSize - packetLength) );
							packetLength = checked( packetLength + temp );
						}

						// The whole packet length MUST be a multiple of cipherBlockSize.
						int remainder = (int)(packetLength % cipherBlockSize);

						if( remainder > 0 )
							packetLength = checked( packetLength + (uint)(cipherBlockSize - remainder) );

						// packetLength at this point represents the final length of the packet
						// so that we may now calc the paddingLength by doing this
						paddingLength = (int)(packetLength - (PayloadOffset + (uint)memberSize));

						ConnectionManagerInternal.TraceWriter.Assert( paddingLength <= MaximumPaddingLength, "paddingLength <= MaximumPaddingLength" );
						ConnectionManagerInternal.TraceWriter.Assert( paddingLength >= MinimumPaddingLength, "paddingLength >= MinimumPaddingLength" );
					}
					catch( OverflowException )
					{
					}

					byte[] randomPadding = new byte[ checked( (int)paddingLength ) ];
					RandomNumberGenerator randomNumberGenerator = base.ConnectionManager.UtilityManager.RandomNumberGenerator;
					randomNumberGenerator.GetBytes( randomPadding );
					payloadStream.Write( randomPadding, 0, paddingLength );

					// The packet length field counts the padding length byte, the payload and the padding.
					uint packetStreamLength = (uint)(1 + memberSize + paddingLength);

					// Go to the start of the stream to write packetStreamLength and paddingLength
					payloadStream.Seek( 0, SeekOrigin.Begin );

					// The header is written last because the payload and padding lengths are only
					// known once the compressed payload has been produced; the first five bytes
					// were reserved for it at the start.
					SSHUInt32.Write( (int)packetStreamLength, payloadStream );
					SSHByte.Write( (byte)paddingLength, payloadStream );

					// Move to beginning of stream again for writing
					payloadStream.Seek( 0, SeekOrigin.Begin );

					// Encryption write
					int bytesToReadPerIteration = cipherBlockSize * MinimumPacketSize;
					int bufferSize = Math.Max( bytesToReadPerIteration, WritePacketBufferSize );
					byte[] buffer = new byte[ bufferSize ];

					byte[] hashValue = null;

					byte[] sequenceNumberBuffer = new byte[ sizeof( uint ) ];

					HashAlgorithm dataIntegrityAlgorithmHash = DataIntegrityAlgorithmClientToServerInternal.DataIntegrityAlgorithm;
					dataIntegrityAlgorithmHash.Initialize();
					// The MAC covers the send sequence number followed by the unencrypted packet,
					// so the sequence number is hashed first and the packet bytes are hashed
					// before they are encrypted.
					SSHUInt32.Write( SendPacketSequenceNumberInternal.Value, sequenceNumberBuffer, 0 );
					int bytesRead = dataIntegrityAlgorithmHash.TransformBlock( sequenceNumberBuffer, 0, sizeof( uint ), sequenceNumberBuffer, 0 );

					ICryptoTransform crypt = EncryptionAlgorithmClientToServerInternal.CurrentTransform;

					while( ( bytesRead = payloadStream.Read( buffer, 0, bytesToReadPerIteration ) ) > 0 )
					{
						// The MAC is fed the plaintext block, and the cipher then runs in place on
						// the same buffer; reversing these two steps would make the MAC cover
						// ciphertext.
						bytesRead = dataIntegrityAlgorithmHash.TransformBlock( buffer, 0, bytesRead, buffer, 0 );

						bytesRead = crypt.TransformBlock( buffer, 0, bytesRead, buffer, 0 );

						// Each encrypted chunk overwrites the plaintext it came from in the same
						// stream, so the read position has to step back by the transformed length
						// first.
						payloadStream.Seek( -bytesRead, SeekOrigin.Current );
						payloadStream.Write( buffer, 0, bytesRead );
					}

					dataIntegrityAlgorithmHash.TransformFinalBlock( EmptyBufferInternal, 0, 0 );
					hashValue = dataIntegrityAlgorithmHash.Hash;

					// By now, the entire stream has been read and encrypted and hashed. The
					// stream position is at the end, so tack on the hash.
					int hashLength = DataIntegrityAlgorithmClientToServerInternal.DigestLength;
					// Only DigestLength bytes of the hash are appended, so truncated MAC variants
					// send fewer bytes than the full hash produces.
					SSHByte.Write( hashValue, 0, hashLength, payloadStream );

					payloadStream.Seek( 0, SeekOrigin.Begin );

					while( ( bytesRead = payloadStream.Read( buffer, 0, buffer.Length ) ) > 0 )
					{
						stream.Write( buffer, 0, bytesRead );
					}

					// Increments the packet sequence number for sending.
					SendPacketSequenceNumberInternal.Increment();

					// The count excludes the four length bytes and the MAC.
					count += (int)packetStreamLength;
				}
			}
			finally
			{
				ReleaseKeyExchangeLock( keyExchangeLocked );
			}

		}

		public virtual void ReadPacket( IEnumerator<ISSHPacketReceiver> enumerator,
			Stream stream, ref int packetLength, ref SSHPacket packet, ref int count )
		{
			ISSHTraceWriter traceWriter = ConnectionManagerInternal.TraceWriter;
			ICryptoTransform encryptionCrypt = EncryptionAlgorithmServerToClientInternal.CurrentTransform;
			int cipherBlockSize = EncryptionAlgorithmServerToClientInternal.CipherBlockSize;

			#region Packet Reception

			// The first cipher block is read and decrypted to learn the packet length.
			// The remainder of the packet is then read and decrypted, the MAC computed
			// over the sequence number and the decrypted packet is compared to the MAC
			// received, and the payload is passed (decompressed if needed) to the next
			// receiver on the stream.
			//
			//	+packetLength+ +paddingLength+ +Payload+ +Random Padding+ +MAC+
			//
			//	packetLength   - SSHUInt32 specifying the length of the packet, not counting itself nor the MAC.
			//	paddingLength  - SSHByte specifying the length of the padding.
			//	Payload        - packetLength - paddingLength - 1 bytes.
			//	Random Padding - paddingLength bytes.
			//	MAC            - message authentication code.

			// DATA INTEGRITY
			HashAlgorithm dataIntegrityAlgorithmHash = DataIntegrityAlgorithmServerToClientInternal.DataIntegrityAlgorithm;
			dataIntegrityAlgorithmHash.Initialize();
			int hashLength = DataIntegrityAlgorithmServerToClientInternal.DigestLength;

			// The ongoing sequence number is used to secure against 'man-in-the-middle' attacks. The
			// 'man in the middle' could remove a packet from the stream and the integrity check would
			// fail without the sequence number.
			// See: RFC 4253 Section 6.4
			byte[] sequenceNumberBuffer = new byte[ sizeof( uint ) ];
			int packetSequenceNumber = ReceivePacketSequenceNumberInternal.Value;
			SSHUInt32.Write( packetSequenceNumber, sequenceNumberBuffer, 0 );
			dataIntegrityAlgorithmHash.TransformBlock( sequenceNumberBuffer, 0, sequenceNumberBuffer.Length,
				sequenceNumberBuffer, 0 );

			byte[] firstBlock = new byte[ cipherBlockSize ];
			// A short first read returns quietly with no packet, rather than throwing as the later
			// reads do.
			int bytesRead = ReadFull( stream, firstBlock, 0, cipherBlockSize, false );

			if( bytesRead < cipherBlockSize )
			{
				traceWriter.WriteLine( "SSHTransportLayerProtocol.ReadPacket() incomplete read at {0} bytes.", bytesRead );
				return;
			}

			encryptionCrypt.TransformBlock( firstBlock, 0, cipherBlockSize, firstBlock, 0 );
			uint processedPacketLength = (uint)SSHUInt32.Read( firstBlock, 0 );

			traceWriter.WriteLine( "SSHTransportLayerProtocol.ReadPacket() {0} bytes (0x{2:X2}{3:X2}{4:X2}{5:X2}). Seq#{1}",
				processedPacketLength, (uint)packetSequenceNumber, firstBlock[0], firstBlock[1], firstBlock[2], firstBlock[3] );

			// The length must cover at least the rest of the first block and must leave room for
			// the four length bytes and the MAC below int.MaxValue, so the sums that follow cannot
			// overflow.
			if( processedPacketLength < (uint)Math.Max( 0, cipherBlockSize - PacketLengthSize )
				|| processedPacketLength > (uint)( int.MaxValue - PacketLengthSize - hashLength ) )
			{
				throw new SSHException( "Invalid packet length on packet #{0}", (uint)packetSequenceNumber );
			}

			packetLength = (int)processedPacketLength;

			// Packet length does not include itself (uint length given) so account for it in
			// computing the total length of the packet and the data we must read to
			// completely read the entire packet.
			int packetStreamLength = 4 + packetLength;
			int remainingDataToRead = packetStreamLength + hashLength;

			// The buffer starts at 64 KiB at most and doubles only while data keeps arriving, so
			// an announced length does not allocate memory by itself.
			byte[] readPacket = new byte[ Math.Min( remainingDataToRead, Math.Max( cipherBlockSize, WritePacketBufferSize ) ) ];

			Buffer.BlockCopy( firstBlock, 0, readPacket, 0, cipherBlockSize );

			int offset = cipherBlockSize;
			int blockSize = packetStreamLength - offset;
			int totalRead = offset;

			// the first block was already read, which is why the read adds to the total.
			// The buffer grows with the data actually received rather than with the announced length.
			while( totalRead < packetStreamLength )
			{
				if( totalRead == readPacket.Length )
					Array.Resize( ref readPacket, (int)Math.Min( (long)remainingDataToRead, (long)readPacket.Length * 2 ) );

				totalRead += ReadFull( stream, readPacket, totalRead, Math.Min( readPacket.Length, packetStreamLength ) - totalRead );
			}

			// The buffer is grown here so the MAC can be read into the bytes that follow the
			// packet.
			if( readPacket.Length < remainingDataToRead )
				Array.Resize( ref readPacket, remainingDataToRead );

			// Perform the cryptographic operation on the bytes.
			if( blockSize > 0 )
			{
				// The first block was decrypted on its own, so decryption resumes at the second
				// block and the cipher state carries on across the two calls.
				encryptionCrypt.TransformBlock( readPacket, offset, blockSize, readPacket, offset );
			}

			// By now the header is checked, now check the integrity of the data.
			dataIntegrityAlgorithmHash.TransformFinalBlock( readPacket, 0, packetStreamLength );
			byte[] computedHash = dataIntegrityAlgorithmHash.Hash;
			ReadFull( stream, readPacket, packetStreamLength, hashLength );

			// Compare the two hashes.
			for( int i = 0; i < hashLength; i++ )
			{
				if( readPacket[ packetStreamLength + i ] != computedHash[ i ] )
					throw new SSHException( "Data integrity failed on packet #{0}", (uint)packetSequenceNumber );
			}

			#endregion

			// Undo the padding
			byte paddingLength = SSHByte.Read( readPacket, PaddingLengthOffset );

			// The payload is what remains after the padding and its length byte; a padding length
			// larger than the packet makes this negative and is rejected.
			int payloadLength = packetLength - paddingLength - PaddingLengthSize;

			if( payloadLength < 0 )
				throw new SSHException( "Invalid padding length on packet #{0}", (uint)packetSequenceNumber );

			MemoryStream decryptedStream = new MemoryStream( readPacket, PayloadOffset, payloadLength, false );
			Stream compressionStream = CompressionAlgorithmServerToClientInternal.GetCompressionStream( decryptedStream );

			ISSHPacketReceiver nextReceiver = SSHPacketIOManager.GetNextPacketReceiver( enumerator );

			int memberSize = 0;
			int readPacketLength = payloadLength;
			nextReceiver.ReadPacket( enumerator, compressionStream, ref readPacketLength, ref packet, ref memberSize );

			// Increment the receive sequence/packet number.
			if( packet != null )
			{
				packet.SequenceNumber = ReceivePacketSequenceNumberInternal.Value;
				ReceivePacketSequenceNumberInternal.Increment();
			}
		}

		protected int ReadFull( Stream stream, byte[] buffer, int offset, int toRead )
		{
			return( ReadFull( stream, buffer, offset, toRead, true ) );
		}

		/// <summary>
		/// Loops because Stream.Read may return fewer bytes than asked. On end of stream it throws,
		/// or returns the partial count when throwException is false.
		/// </summary>
		protected int ReadFull( Stream stream, byte[] buffer, int offset, int toRead, bool throwException )
		{
			int count;
			int readTotal = 0;

			while( toRead > 0 )
			{
				count = stream.Read( buffer, offset, toRead );

				if( count <= 0 )
				{
					if( throwException )
						throw( new EndOfStreamException() );

					return readTotal;
				}

				offset += count;
				readTotal += count;
				toRead -= count;
			}

			return readTotal;
		}

		protected bool OnDisconnectPacketReceived( SSHPacket _packet )
		{
			SSHPacket<DisconnectPayload> packet = (SSHPacket<DisconnectPayload>)_packet;
			DisconnectPayload payload = packet.Payload;

			if( this.Disconnected != null )
			{
				this.Disconnected( true, payload.ReasonCode, payload.Description, payload.LanguageTag );
			}

			return (true);
		}

		protected void InitiateDisconnect( int reasonCode, string description, string languageTag )
		{
			if( this.Disconnected != null )
			{
				this.Disconnected( false, reasonCode, description, languageTag );
			}
		}

		protected bool OnIgnorePacketReceived( SSHPacket _packet )
		{
			SSHPacket<IgnorePayload> packet = (SSHPacket<IgnorePayload>)_packet;
			return (true);
		}

		protected bool OnDebugPacketReceived( SSHPacket _packet )
		{
			SSHPacket<DebugPayload> packet = (SSHPacket<DebugPayload>)_packet;
			DebugPayload payload = packet.Payload;

			ConnectionManagerInternal.TraceWriter.WriteLine( "Debug msg: {0}", payload.Message );

			return (true);
		}

		protected bool OnNewKeysPacketReceived( SSHPacket _packet )
		{
			SSHPacket<NewKeysPayload> packet = (SSHPacket<NewKeysPayload>)_packet;

			// The server's NewKeys can arrive before the exchange thread has published the new
			// server-to-client keys, so this waits up to the receive timeout.
			if( !NewKeysReceivedEvent.WaitOne( 0 ) )
			{
				ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.OnNewKeysPacketReceived() is waiting for new server keys" );

				int timeout = ConnectionManagerInternal.ReceivePayloadTimeout;

				if( !NewKeysReceivedEvent.WaitOne( timeout ) )
				{
					ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.OnNewKeysPacketReceived() timed out waiting for server keys" );

					// On a timeout the packet is consumed and the old keys stay installed.
					return (true);
				}
			}

			ISSHEncryptionAlgorithm encryptionAlgorithm;
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithm;
			ISSHCompressionAlgorithm compressionAlgorithm;
			byte[] encryptionIV, encryptionKey, integrityKey;

			// The keys are copied under NewKeysLock so that a writer on the exchange thread cannot
			// change them partway through.
			lock( NewKeysLock )
			{
				encryptionAlgorithm = NewEncryptionAlgorithmServerToClient;
				dataIntegrityAlgorithm = NewDataIntegrityAlgorithmServerToClient;
				compressionAlgorithm = NewCompressionAlgorithmServerToClient;

				encryptionIV = NewEncryptionIVServerToClient;
				encryptionKey = NewEncryptionKeyServerToClient;
				integrityKey = NewIntegrityKeyServerToClient;
			}

			if( encryptionAlgorithm == null )
			{
				// This can happen if we generated an exception while we were waiting for the server keys
				// and the local method has removed the new keys. We only want to apply keys that have actually
				// been negociated.
				ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.OnNewKeysPacketReceived() thinks key exchange has been canceled" );
				return (true);
			}

			ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.OnNewKeysPacketReceived() installs new server keys" );

			UseNewKeysServerToClient(
				SharedSecretInternal,
				ExchangeHashInternal,
				KeyExchangeAlgorithmInternal,
				encryptionAlgorithm,
				dataIntegrityAlgorithm,
				compressionAlgorithm,
				encryptionIV,
				encryptionKey,
				integrityKey );

			// Clean up the new keys now that they are installed
			lock( NewKeysLock )
			{
				NewEncryptionAlgorithmServerToClient = null;
				NewDataIntegrityAlgorithmServerToClient = null;
				NewCompressionAlgorithmServerToClient = null;
				NewEncryptionIVServerToClient = null;
				NewEncryptionKeyServerToClient = null;
				NewIntegrityKeyServerToClient = null;
			}

			NewKeysInstalledEvent.Set();

			return (true);
		}

		protected bool OnKeyReExchangeReceived( SSHPacket _packet )
		{
			SSHPacket<KeyExchangeInitializationPayload> packet = (SSHPacket<KeyExchangeInitializationPayload>)_packet;

			ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.OnKeyReExchangeReceived() triggers key re-exchange" );

			// Get the key exchange provider
			ISSHKeyExchangeProvider keyExchangeProvider = ConnectionManagerInternal.KeyExchangeProvider;

			if( keyExchangeProvider == null )
			{
				ConnectionManagerInternal.TraceWriter.WriteLine( "SSHTransportLayerProtocol.OnKeyReExchangeReceived(): no key exchange provider is defined" );
				throw new SSHException( "SSHTransportLayerProtocol.OnKeyReExchangeReceived(): no key exchange provider is defined" );
			}

			// Key exchange must be done on a separate thread - if not, the next server's NewKeys packet will not be able
			// to be decrypted if the client send bytes to the server between the KeyExchangeInitialization and the NewKeys
			// packet.
			System.Threading.ThreadPool.QueueUserWorkItem( delegate( Object state )
			{
				keyExchangeProvider.KeyExchange( packet.OpaquePayload );
			} );

			return (true);
		}

		protected bool OnUnknownPacketReceived( SSHPacket _packet )
		{
			SSHPacket<UnknownPayload> packet = (SSHPacket<UnknownPayload>)_packet;
			SSHPacket<UnimplementedPayload> response;

			response = new SSHPacket<UnimplementedPayload>();
			response.Payload.PacketSequenceNumber = packet.SequenceNumber;
			ConnectionManagerInternal.TraceWriter.WriteLine( "   actual ID " + packet.Payload.ActualID.ToString() + ". #" + packet.SequenceNumber.ToString() );

			// Every packet type with no other handler is answered with Unimplemented, carrying its
			// receive sequence number.
			PacketIOManagerInternal.SendPacket( response );
			return (true);
		}

		bool? ISSHTransportLayerProtocol.HostKeyReceived( ISSHPublicKeyAlgorithm publicKeyAlgorithm, byte[] hostKey )
		{
			bool? accept = null;

			if( this.HostKeyReceived != null )
			{
				this.HostKeyReceived( publicKeyAlgorithm, hostKey, ref accept );
			}

			// Only an explicit false rejects the key; null means no handler decided, and it is
			// returned so the caller can apply its default.
			if( accept.HasValue == true && accept.Value == false )
			{
				throw new RejectedSSHHostKeyException( publicKeyAlgorithm, hostKey );
			}

			return (accept);
		}

		public void SimulateRemoteDisconnect()
		{
			var payload = new DisconnectPayload
			{
				ReasonCode = 10, // Connection lost
				Description = "SimulateRemoteDisconnect()"
			};

			SimulateRemoteDisconnect( payload );
		}

		public void SimulateRemoteDisconnect( DisconnectPayload disconnectPayload )
		{
			if( disconnectPayload != null )
			{
				SSHPacket<DisconnectPayload> packet = new SSHPacket<DisconnectPayload>( disconnectPayload );

				// The disconnect is raised on a pool thread, which matches how a real disconnect
				// arrives outside the caller's thread.
				ThreadPool.QueueUserWorkItem( delegate(Object dummy)
				{
					OnDisconnectPacketReceived( packet );
				} );
			}
		}

		protected virtual void OnAlgorithmsNegotiated(
			ISSHKeyExchangeAlgorithm keyExchangeAlgorithm,
			ISSHPublicKeyAlgorithm publicKeyAlgorithm,
			ISSHEncryptionAlgorithm encryptionAlgorithmClientToServer,
			ISSHEncryptionAlgorithm encryptionAlgorithmServerToClient,
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmClientToServer,
			ISSHDataIntegrityAlgorithm dataIntegrityAlgorithmServerToClient,
			ISSHCompressionAlgorithm compressionAlgorithmClientToServer,
			ISSHCompressionAlgorithm compressionAlgorithmServerToClient )
		{
			if( this.AlgorithmsNegotiated != null )
			{
				this.AlgorithmsNegotiated(
					this,
					keyExchangeAlgorithm,
					publicKeyAlgorithm,
					encryptionAlgorithmClientToServer,
					encryptionAlgorithmServerToClient,
					dataIntegrityAlgorithmClientToServer,
					dataIntegrityAlgorithmServerToClient,
					compressionAlgorithmClientToServer,
					compressionAlgorithmServerToClient );
			}
		}
	}
}
