/*
 * Routes SSH packets between a byte stream and the code that consumes them. Outgoing packets pass
 * through a chain of registered senders ending with this manager, which writes the payload. A
 * background read thread pulls packets through a chain of receivers ending with this manager,
 * which maps the first byte to a registered payload type. It then offers each packet first to the
 * PacketReceived event, then to prioritized handlers, then to threads blocked in ReceivePayload.
 * If none claims it, the packet is queued for a later ReceivePayload. DoConnect must run before
 * sending or receiving, and DoDisconnect stops the read thread, clears every registration and
 * wakes all waiters.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Xceed.Utils.Threading;

namespace Xceed.SSH.Core
{
	/// <summary>
	/// Acts as its own payload factory and as the last receiver and sender in the processing
	/// chains, so an empty chain still reads and writes packets.
	/// </summary>
	public class SSHPacketIOManager : ISSHPacketPayloadFactory, ISSHPacketReceiver, ISSHPacketSender
	{
		/// <summary>
		/// Gets first look at each received packet; returning true stops the packet from reaching
		/// handlers, waiters or the queue.
		/// </summary>
		public event PacketReceivedDelegate PacketReceived;
		/// <summary>
		/// Raised by WaitForPackets just before each blocking wait, in the waiting thread.
		/// </summary>
		public event WaitingForPacketsDelegate WaitingForPackets;
		/// <summary>
		/// Raised by the read thread when ReceivePacket returns null, meaning the input yielded no
		/// further packet.
		/// </summary>
		public event PacketStreamEndedDelegate PacketStreamEnded;

		/// <summary>
		/// Pairs a message ID, or an ID mask, with a delegate and a priority that decides its place
		/// in the handler list.
		/// </summary>
		public struct PacketHandler
		{
			/// <summary>
			/// Compared for equality with the packet ID, or used as a bit mask when IsMask is true.
			/// </summary>
			public byte IDMask;
			/// <summary>
			/// The constructor sets this false; only code that assigns the field directly enables
			/// mask matching.
			/// </summary>
			public bool IsMask;
			/// <summary>
			/// Lower values run first, because the comparer sorts ascending: priority 1 runs before
			/// 5, and 5 before 10.
			/// </summary>
			public byte Priority;
			/// <summary>
			/// Returns true when it has consumed the packet, which stops later handlers and waiters
			/// from seeing it.
			/// </summary>
			public PacketHandlerDelegate HandlerMethod;

			public PacketHandler(byte idMask, byte priority, PacketHandlerDelegate handlerMethod)
			{
				this.IDMask = idMask;
				this.IsMask = false;
				this.Priority = priority;
				this.HandlerMethod = handlerMethod;
			}

			public override string ToString()
			{
				if (this.HandlerMethod == null)
					return "{null}";

				return this.HandlerMethod.Method.ToString();
			}
		} // struct PacketHandler

		/// <summary>
		/// Orders handlers by ascending priority. Subtracting bytes cannot overflow an int, so the
		/// sign of the difference is always correct.
		/// </summary>
		public class PacketHandlerPriorityComparer : IComparer<PacketHandler>
		{
			public int Compare(PacketHandler x, PacketHandler y)
			{
				return x.Priority - y.Priority;
			}
		} // class PacketHandlerPriorityComparer


		/// <summary>
		/// The three lock objects guard separate state: m_lock for the connection flag and
		/// read-thread error, m_packetReceiveLock for everything on the receive side, and
		/// m_packetSendLock for the sender list.
		/// </summary>
		public SSHPacketIOManager()
		{
			this.m_lock = new Object();
			this.m_packetReceiveLock = new Object();
			this.m_packetSendLock = new Object();

			this.PacketReceiversInternal = new List<ISSHPacketReceiver>();
			this.PacketSendersInternal = new List<ISSHPacketSender>();
			this.PacketPayloadMapInternal = new Dictionary<byte, Type>();
			this.ReceivedPacketsInternal = new List<SSHPacket>();
			this.ReceivedPacketSelectorsInternal = new LinkedList<PacketSelector>();

			this.PacketSelectorCacheInternal = new PacketSelectorCache();
			this.PacketIOAsyncOperationCacheInternal = new PacketIOAsyncOperationCache();

			this.PacketHandlersInternal = new List<PacketHandler>();
			this.PacketHandlerPriorityComparerInternal = new PacketHandlerPriorityComparer();
		}

		public SSHConnectionManager ConnectionManager
		{
			get
			{
				return this.ConnectionManagerInternal;
			}
		}

		/// <summary>
		/// Senders run in the order they were added, ahead of this manager, which writes the
		/// payload last.
		/// </summary>
		public void AddPacketSender(ISSHPacketSender sender)
		{
			lock (this.m_packetSendLock)
			{
				this.PacketSendersInternal.Add(sender);
			}
		}

		/// <summary>
		/// Receivers run in the order they were added, ahead of this manager's own ReadPacket at
		/// the end of the chain.
		/// </summary>
		public void AddPacketReceiver(ISSHPacketReceiver receiver)
		{
			lock (this.m_packetReceiveLock)
			{
				this.PacketReceiversInternal.Add(receiver);
			}
		}

		/// <summary>
		/// Registers a payload type with no handler, so matching packets can only be taken by
		/// PacketReceived, waiters or a later ReceivePayload.
		/// </summary>
		public void AddPacketPayloadType<T>(byte id) where T : SSHPacketPayload
		{
			this.AddPacketPayloadType<T>(id, null, SSHPacketIOManager.PacketHandlerPriorityNormal);
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if the id is already mapped, so each id can be
		/// registered once until it is removed. A null packetHandler registers only the type,
		/// because AddPacketHandler ignores null. A non-null one is registered for this exact id,
		/// since IsMask stays false.
		/// </summary>
		public void AddPacketPayloadType<T>(byte id, PacketHandlerDelegate packetHandler, byte priority)
			where T : SSHPacketPayload
		{
			Type payloadType = typeof(T);

			lock (this.m_packetReceiveLock)
			{
				this.PacketPayloadMapInternal.Add(id, payloadType);
			}

			this.AddPacketHandler(id, packetHandler, priority);
		}

		/// <summary>
		/// Ids that are not mapped are skipped. Handlers for those ids stay registered, and later
		/// packets with them are read as UnknownPayload.
		/// </summary>
		public void RemovePacketPayloadTypes(params byte[] ids)
		{
			lock (this.m_packetReceiveLock)
			{
				foreach (byte id in ids)
				{
					this.PacketPayloadMapInternal.Remove(id);
				}
			}
		}

		/// <summary>
		/// Silently ignores a null delegate, so callers may pass one unconditionally.
		/// </summary>
		public void AddPacketHandler(byte idMask, PacketHandlerDelegate packetHandler, byte priority)
		{
			if (packetHandler == null)
				return;

			lock (this.m_packetReceiveLock)
			{
				PacketHandler handler = new PacketHandler(idMask, priority, packetHandler);
				this.AddPacketHandler(handler);
			}
		}

		/// <summary>
		/// Keeps PacketHandlersInternal sorted by priority, so OnPacketReceived can walk the array
		/// in order without sorting on every packet.
		/// </summary>
		public void AddPacketHandler(PacketHandler handler)
		{
			lock (this.m_packetReceiveLock)
			{
				// BinarySearch returns the bitwise complement of the insertion point when no
				// element has an equal priority, for example ~2 = -3 for a slot before index 2.
				// The complement is undone below; a non-negative result means an equal priority
				// exists and the new handler is placed at that index.
				int index = this.PacketHandlersInternal.BinarySearch(handler, this.PacketHandlerPriorityComparerInternal);

				if (index < 0)
					index = ~index;

				this.PacketHandlersInternal.Insert(index, handler);
			}
		}

		/// <summary>
		/// Holds the receive lock across the whole loop, so no packet dispatch sees only part of
		/// the batch. Re-entering the same lock in AddPacketHandler is allowed because Monitor
		/// locks are reentrant.
		/// </summary>
		public void AddPacketHandlers(IEnumerable<PacketHandler> handlers)
		{
			if (handlers == null)
				return;

			lock (this.m_packetReceiveLock)
			{
				foreach (PacketHandler handler in handlers)
				{
					this.AddPacketHandler(handler);
				}
			}
		}

		/// <summary>
		/// Removes at most one entry per listed delegate: the first with an equal delegate. A
		/// delegate registered twice must be listed twice to remove both entries.
		/// </summary>
		public void RemovePacketHandlers(params PacketHandlerDelegate[] packetHandlers)
		{
			lock (this.m_packetReceiveLock)
			{
				foreach (PacketHandlerDelegate packetHandler in packetHandlers)
				{
					// Delegate equality compares target and method, so a fresh delegate created
					// over the same instance method still matches.
					int handlerIndex = this.PacketHandlersInternal.FindIndex(
						delegate (PacketHandler _handler)
						{
							return _handler.HandlerMethod.Equals(packetHandler);
						}
					);

					if (handlerIndex >= 0)
						this.PacketHandlersInternal.RemoveAt(handlerIndex);
				}
			}
		}

		/// <summary>
		/// Runs its body only when not already connected. It stores the managers, starts the read
		/// thread if needed, and only then raises the connected flag. A second call while connected
		/// does nothing.
		/// </summary>
		public virtual void DoConnect(SSHConnectionManager connectionManager, ISSHIOManager ioManager, SSHProtocolManager protocolManager)
		{
			bool wasConnected;

			lock (this.m_lock)
			{
				wasConnected = !this.ConnectedInternal;
			}

			if (wasConnected)
			{
				this.ConnectionManagerInternal = connectionManager;
				this.IOManagerInternal = ioManager;
				this.ProtocolManagerInternal = protocolManager;

				this.TraceWriterInternal = connectionManager.TraceWriter;

				// instantiates and starts the read thread if needed
				if ((this.m_readThread == null) && this.WantsReadThread())
				{
					// The thread name includes the runtime type, so subclasses produce distinct
					// names in traces and debuggers.
					this.m_readThread = new Thread(this.ReadThread);
					this.m_readThread.Name = string.Format("{0}.Read", this.GetType().Name);
					// As a background thread, it does not keep the process alive if DoDisconnect
					// is never called.
					this.m_readThread.IsBackground = true;

					// Clearing the previous error lets VerifyConnection succeed again after a
					// reconnect.
					this.m_readThreadException = null;

					this.m_readThread.Start();
				}

				lock (this.m_lock)
				{
					this.ConnectedInternal = true;
				}
			}
		}

		/// <summary>
		/// Checking and clearing the flag under m_lock means only one concurrent caller performs
		/// the teardown.
		/// </summary>
		public virtual void DoDisconnect()
		{
			bool wasConnected;

			lock (this.m_lock)
			{
				wasConnected = this.ConnectedInternal;

				if (wasConnected)
					this.ConnectedInternal = false;
			}

			if (wasConnected)
			{
				if (this.m_readThread != null)
				{
					// Shutting down the read side makes the blocked read return, so the read
					// thread can exit and Join below can return.
					this.IOManagerInternal.ShutdownRead();

					if (this.TraceWriterInternal != null)
						this.TraceWriterInternal.WriteLine("{0}.DoDisconnect() read shut down. Waiting for thread to join", GetType().Name);

					this.m_readThread.Join();
					this.m_readThread = null;
				}

				// no need to lock on the member variable here. the only other
				// threads that do anything to this list would be the read thread,
				// which is now dead, and threads owned by users doing Receive stuff
				this.ReceivedPacketsInternal.Clear();
				// All registrations are cleared, so a later DoConnect needs senders, receivers,
				// payload types and handlers added again.
				this.PacketReceiversInternal.Clear();
				this.PacketSendersInternal.Clear();
				this.PacketHandlersInternal.Clear();
				this.PacketPayloadMapInternal.Clear();

				// Later sends or receives fail in VerifyConnection before they reach these null
				// references, because the connected flag is already false.
				this.IOManagerInternal = null;
				this.ProtocolManagerInternal = null;

				// We need to signal the packet receivers in case they are waiting,
				// because there is an infinite wait attached.
				this.SignalPacketReception();
			}
		}

		/// <summary>
		/// Creates an empty payload object for a registered ID, or returns null when the ID has no
		/// mapping.
		/// </summary>
		SSHPacketPayload ISSHPacketPayloadFactory.Create(byte payloadID)
		{
			return SSHPacketIOManager.DefaultSSHPacketPayloadFactoryCreate(payloadID,
				this.PacketPayloadMapInternal, this.m_packetReceiveLock);
		}

		/// <summary>
		/// Used by this manager's ReadPacket to choose the payload type before the packet is
		/// created.
		/// </summary>
		Type ISSHPacketPayloadFactory.Map(byte payloadID)
		{
			return SSHPacketIOManager.DefaultSSHPacketPayloadFactoryMap(payloadID,
				this.PacketPayloadMapInternal, this.m_packetReceiveLock);
		}

		/// <summary>
		/// Only the map lookup runs under the lock; the instance is built outside it, so a slow
		/// constructor does not block other receive work. Activator.CreateInstance needs a public
		/// parameterless constructor on the mapped type.
		/// </summary>
		public static SSHPacketPayload DefaultSSHPacketPayloadFactoryCreate(
			byte payloadID, IDictionary<byte, Type> map, object synchronizingObject)
		{
			SSHPacketPayload payload;
			Type payloadType;

			bool foundType;

			lock (synchronizingObject)
			{
				foundType = map.TryGetValue(payloadID, out payloadType);
			}

			if (foundType)
			{
				payload = (SSHPacketPayload)Activator.CreateInstance(payloadType);
			}
			else
			{
				payload = null;
			}

			return payload;
		}

		/// <summary>
		/// TryGetValue sets payloadType to null on a miss, so unmapped IDs return null.
		/// </summary>
		public static Type DefaultSSHPacketPayloadFactoryMap(
			byte payloadID, IDictionary<byte, Type> map, object synchronizingObject)
		{
			Type payloadType = null;

			lock (synchronizingObject)
			{
				map.TryGetValue(payloadID, out payloadType);
			}

			return payloadType;
		}

		/// <summary>
		/// Subclasses return false to skip the read thread and feed packets by calling
		/// OnPacketReceived themselves.
		/// </summary>
		protected virtual bool WantsReadThread()
		{
			return true;
		}

		/// <summary>
		/// Reads and dispatches packets in a loop until the stream yields none or an exception
		/// escapes.
		/// </summary>
		private void ReadThread()
		{
			try
			{
				while (true)
				{
					SSHPacket packet = this.ReceivePacket();

					if (packet == null)
						break;

					this.OnPacketReceived(packet, true);
				}

				// the read thread ends when the stream returns no packet
				this.TraceWriterInternal.WriteLine("{0}.ReadThread() ending", GetType().Name);

				// Subscribers are notified only on a normal end; the exception path below records
				// the error instead.
				if (this.PacketStreamEnded != null)
					this.PacketStreamEnded();
			}
			catch (Exception ex)
			{
				// The recorded error makes the next VerifyConnection throw
				// SSHDisconnectedException with it as the inner exception.
				lock (this.m_lock)
				{
					this.m_readThreadException = ex;
				}

				string message;

				message = string.Format("-->{0}: {1}\r\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace);
				this.TraceWriterInternal.WriteLine(message);

				// Walks the inner-exception chain so each nested cause gets its own trace line
				// with its stack.
				ex = ex.InnerException;

				while (ex != null)
				{
					message = string.Format("-->Inner exception: {0}: {1}\r\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace);
					this.TraceWriterInternal.WriteLine(message);

					ex = ex.InnerException;
				}

				// We need to signal the packet receivers in case they are waiting,
				// because there is an infinite wait attached.
				this.SignalPacketReception();
			}
		}

		/// <summary>
		/// Builds a chain that visits the registered receivers in order and ends with this manager.
		/// The first receiver is started, and each receiver advances the shared enumerator to call
		/// the next. The packet comes back through the ref parameter; both counters start at zero.
		/// </summary>
		protected SSHPacket ReceivePacket()
		{
			int length = 0;
			PacketProcessorEnumerator<ISSHPacketReceiver> enumerator 
				= new PacketProcessorEnumerator<ISSHPacketReceiver>(this.PacketReceiversInternal.GetEnumerator(), this);

			// This first MoveNext always returns true, because the enumerator yields this manager
			// after an empty list, so Current is never left unset.
			enumerator.MoveNext();

			ISSHPacketReceiver firstReceiver = enumerator.Current;

			Stream stream = this.IOManagerInternal.InputStream;
			SSHPacket packet = null;
			int count = 0;

			firstReceiver.ReadPacket(enumerator, stream, ref count, ref packet, ref length);

			return packet;
		}

		/// <summary>
		/// Dispatches with tracing on; the tracer may still turn it off for channel data.
		/// </summary>
		protected bool OnPacketReceived(SSHPacket packet)
		{
			return this.OnPacketReceived(packet, true);
		}

		/// <summary>
		/// Returns true if the event, a handler or a waiting selector took the packet. Returns
		/// false when the packet was queued for a later ReceivePayload.
		/// </summary>
		protected bool OnPacketReceived(SSHPacket packet, bool trace)
		{
			bool result = false;

			byte id = packet.OpaquePayload.ID;
			string idString;
			string logEntry = string.Empty;
			// A null ID string marks packets too frequent to trace, so tracing is switched off for
			// the rest of the dispatch.
			idString = this.TracePacketReceived(packet, id);
			if (idString == null)
				trace = false;
			packet.IDString = idString;

			if (trace)
			{
				SSHPayload payload = packet.OpaquePayload;
				logEntry = string.Format("{0}.OnPacketReceived(): Received {1}", this.GetType().Name, idString);
			}

			if (this.PacketReceived != null)
			{
				result = this.PacketReceived(packet);

				if (result && trace)
				{
					this.TraceWriterInternal.WriteLine("{0}. Handled by PacketReceived event.", logEntry);
				}
			}

			// Handlers run on a snapshot taken under the lock. A handler may then add or remove
			// handlers without changing the loop, and the lock is not held while user code runs.
			if (!result)
			{
				PacketHandler[] handlers;

				lock (this.m_packetReceiveLock)
				{
					handlers = this.PacketHandlersInternal.ToArray();
				}

				foreach (PacketHandler handler in handlers)
				{
					bool handle;

					if (handler.IsMask)
					{
						// Mask matching requires every bit of the ID to be set in the mask. For
						// example, with mask 0x5F and id 0x50, 0x5F & 0x50 = 0x50, which matches;
						// id 0x60 gives 0x40, which does not.
						handle = ((handler.IDMask & id) == id);
					}
					else
					{
						handle = (handler.IDMask == id);
					}

					if (handle)
					{
						if (trace)
						{
							this.TraceWriterInternal.WriteLine("{0}. Given to handler {1}...", logEntry, handler.HandlerMethod.Method);
						}

						try
						{
							// A handler returning false lets the next matching handler in priority
							// order try the same packet.
							result = handler.HandlerMethod(packet);

							if (result)
								break;
						}
						catch (Exception ex)
						{
							this.TraceWriterInternal.WriteLine("-->{0}: {1}\r\n{2}", ex.GetType().Name, ex.Message, ex.StackTrace);
							Exception innerEx = ex.InnerException;

							while (innerEx != null)
							{
								this.TraceWriterInternal.WriteLine("-->Inner exception: {0}: {1}\r\n{2}", innerEx.GetType().Name, innerEx.Message, innerEx.StackTrace);
								innerEx = innerEx.InnerException;
							}

							this.TraceWriterInternal.WriteLine("Packet is considered handled");

							// A throwing handler counts as handled, so later handlers, waiters and
							// the queue never see that packet.
							result = true;
						}
					}
				}
			}

			if (!result)
			{
				PacketSelector packetSelector = null;

				lock (this.m_packetReceiveLock)
				{
					// checks to see if the packet matches one of the packet receivers currently waiting
					for (LinkedListNode<PacketSelector> node = this.ReceivedPacketSelectorsInternal.First;
						!result && node != null; node = node.Next)
					{
						// Selectors are tried in registration order, so the earliest waiting
						// thread whose types and predicate match gets the packet.
						packetSelector = node.Value;
						result = this.SelectPacket(packet, packetSelector);

						if (result)
						{
							if (trace)
							{
								this.TraceWriterInternal.WriteLine("{0}. Selected by {1:X}. Signaling event.", logEntry, packetSelector.Topic);
							}

							// give him his segment...
							packetSelector.Packet = packet;

							// removes the selector from the list of waiters,
							// but does NOT release it to the cache, because
							// this is a receiving thread
							this.ReceivedPacketSelectorsInternal.Remove(node);

							if (packetSelector.EventWaitHandle != null)
								packetSelector.EventWaitHandle.Set();

							break;
						}
					}

					// if the packet was not claimed by a waiter thread,
					// then stash it away for a ReceivePacket() later
					if (!result)
					{
						if (trace)
						{
							this.TraceWriterInternal.WriteLine("{0}. Added to packet list.", logEntry);
						}

						// Queued packets stay until a ReceivePayload call with a matching type and
						// predicate removes them, or DoDisconnect clears the list.
						this.ReceivedPacketsInternal.Add(packet);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Matches on the packet's payload type and the selector's optional predicate.
		/// </summary>
		protected bool SelectPacket(SSHPacket packet, PacketSelector packetSelector)
		{
			Type[] targetPayloadTypes = packetSelector.PayloadTypes;
			Predicate<SSHPacketPayload> matchMethod = packetSelector.MatchPayload;

			SSHPacketPayload payload = packet.OpaquePayload;
			Type payloadType = payload.GetType();

			return this.SelectPacket(payload, payloadType, targetPayloadTypes, matchMethod);
		}

		/// <summary>
		/// Types are compared exactly with Equals, so a derived payload type does not match its
		/// base. The predicate runs only for types that match; a null predicate accepts any payload
		/// of a listed type. An empty type array never matches.
		/// </summary>
		protected bool SelectPacket(
			SSHPacketPayload payload, Type payloadType,
			Type[] targetPayloadTypes, Predicate<SSHPacketPayload> matchMethod)
		{
			int count = targetPayloadTypes.Length;
			bool isMatching;

			for (int i = 0; i < count; i++)
			{
				if (targetPayloadTypes[i].Equals(payloadType))
				{
					isMatching = true;

					if (matchMethod != null)
					{
						isMatching = matchMethod(payload);
					}

					if (isMatching)
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Waits up to the connection's ReceivePayloadTimeout and throws SSHTimeoutException if no
		/// packet arrives in time.
		/// </summary>
		public PayloadType ReceivePayload<PayloadType>() where PayloadType : SSHPacketPayload, new()
		{
			return this.ReceivePayload(null, true, true, typeof(PayloadType)) as PayloadType;
		}

		public PayloadType ReceivePayload<PayloadType>(bool wait) where PayloadType : SSHPacketPayload, new()
		{
			return this.ReceivePayload<PayloadType>(wait, true);
		}

		public PayloadType ReceivePayload<PayloadType>(bool wait, bool trace) where PayloadType : SSHPacketPayload, new()
		{
			return this.ReceivePayload(null, wait, trace, typeof(PayloadType)) as PayloadType;
		}

		public SSHPacketPayload ReceivePayload(params Type[] payloadTypes)
		{
			return this.ReceivePayload(null, true, true, payloadTypes);
		}

		public SSHPacketPayload ReceivePayload(Predicate<SSHPacketPayload> match, params Type[] payloadTypes)
		{
			return this.ReceivePayload(match, true, true, payloadTypes);
		}

		public SSHPacketPayload ReceivePayload(Predicate<SSHPacketPayload> match, bool wait, params Type[] payloadTypes)
		{
			return this.ReceivePayload(match, wait, true, payloadTypes);
		}

		/// <summary>
		/// wait=false becomes a timeout of zero, which in the main overload means one scan of the
		/// queue and no blocking.
		/// </summary>
		public SSHPacketPayload ReceivePayload(Predicate<SSHPacketPayload> match, bool wait, bool trace, params Type[] payloadTypes)
		{
			int timeout;

			if (wait)
				timeout = this.ConnectionManagerInternal.ReceivePayloadTimeout;
			else
				timeout = 0;

			// Timeouts from this overload always throw; the caller's trace flag is passed on.
			return this.ReceivePayload(match, timeout, true, null, trace, payloadTypes);
		}

		public SSHPacketPayload ReceivePayload(Predicate<SSHPacketPayload> match, int timeout, bool trace, params Type[] payloadTypes)
		{
			// Also always throws on timeout and accepts no cancel handle.
			return this.ReceivePayload(match, timeout, true, null, trace, payloadTypes);
		}

		/// <summary>
		/// Scans the queue first. On a miss it registers a selector and blocks until the read
		/// thread hands over a match, the timeout expires or cancelReceive is signaled. Returns
		/// null if nothing matched without waiting, or on cancel, or on timeout when
		/// throwTimeoutException is false. Throws SSHTimeoutException on timeout otherwise.
		/// </summary>
		public virtual SSHPacketPayload ReceivePayload(Predicate<SSHPacketPayload> match, int timeout,
			bool throwTimeoutException, WaitHandle cancelReceive, bool trace, params Type[] payloadTypes)
		{
			SSHPacket packet = null;
			SSHPacketPayload received = null;
			LinkedListNode<PacketSelector> packetSelectorNode = null;
			int count = payloadTypes.Length;
			// A zero timeout means a single scan; any other value, including -1 for an infinite
			// wait, enables the loop.
			bool wait = (timeout != 0);
			string payloadTypesString = SSHPacketIOManager.PayloadTypesToString(payloadTypes);
			string traceIdentifier = string.Empty;

			if (trace)
			{
				traceIdentifier = this.GetType().Name;
			}

			do
			{
				if (trace)
				{
					this.TraceWriterInternal.WriteLine("{2}.ReceivePayload() scans list for {0} packet type(s): {1}...",
						count, payloadTypesString, traceIdentifier);
				}

				// NOTE: if there's no packet currently in the list, the method
				// returns with packetSelectorNode non-null, ready to be fed to
				// packetSelectorNode.Value.EventWaitHandle.WaitOne(timeout)
				packet = this.ReceivePayloadCore(match, wait, trace, payloadTypes, ref packetSelectorNode);

				// A packet found in the queue is returned at once, and no selector was created for
				// it.
				if (packet != null)
				{
					received = packet.OpaquePayload;

					if (trace && packet.IDString != null)
					{
						this.TraceWriterInternal.WriteLine("...{0}.ReceivePayload() takes packet {1} from list", traceIdentifier, packet.IDString);
					}

					break;
				}
				else
				{
					if (wait)
					{
						PacketSelector selector = packetSelectorNode.Value;

						if (trace)
						{
							this.TraceWriterInternal.WriteLine("...{0}.ReceivePayload() waits for packet using selector {1:X}", traceIdentifier, selector.Topic);
						}

						// WaitForPackets returns false on timeout or on cancel; both cases share
						// the cleanup below.
						if (!this.WaitForPackets(timeout, cancelReceive, trace, selector))
						{
							// Once the selector is unlinked, the read thread can no longer hand it a packet;
							// one handed over while the cancel or the timeout won the wait is taken.
							lock (this.m_packetReceiveLock)
							{
								if (packetSelectorNode.List != null)
									packetSelectorNode.List.Remove(packetSelectorNode);
							}

							if (selector.Packet != null)
							{
								received = selector.Packet.OpaquePayload;
								this.ReleasePacketSelectorNode(packetSelectorNode);
								packetSelectorNode = null;
								break;
							}

							// The cancel handle is checked again with a zero timeout, because
							// WaitForPackets does not say whether it returned for cancel or for
							// timeout.
							bool isCanceled = false;

							if (cancelReceive != null)
							{
								isCanceled = cancelReceive.WaitOne(0);
							}

							if (isCanceled && trace)
							{
								this.TraceWriterInternal.WriteLine("...{0}.ReceivePayload() selector {1:X} canceled", traceIdentifier, selector.Topic);
							}

							// waited, but no packet came within the timeout...
							// most likely, a byte count mismatch or a packet
							// loss has occurred.
							this.ReleasePacketSelectorNode(packetSelectorNode);
							packetSelectorNode = null;

							// In this case, the ProtocolManager asked to abort the connection,
							// so no SSHTimeout exception should be thrown,
							// instead the loop will terminate.
							if (isCanceled)
								break;

							this.TraceWriterInternal.WriteLine("{0} has timed out after {1}ms waiting for {2}",
								string.Format("   ...{0}.ReceivePayload()", traceIdentifier),
								timeout, payloadTypesString);

							// The queued packets are listed so a trace shows what did arrive when
							// the expected type did not.
							lock (this.m_packetReceiveLock)
							{
								this.TraceWriterInternal.WriteLine("{0} packets still in receive list:", this.ReceivedPacketsInternal.Count);

								foreach (SSHPacket p in this.ReceivedPacketsInternal)
								{
									this.TraceWriterInternal.WriteLine("- {0}", p.IDString);
								}
							}

							if (throwTimeoutException)
							{
								if (string.IsNullOrEmpty(traceIdentifier))
									traceIdentifier = this.GetType().Name;

								throw new SSHTimeoutException(timeout, traceIdentifier + ".ReceivePayload()", payloadTypesString);
							}

							break;
						}
						else
						{
							// A wake-up with no packet comes from SignalPacketReception at
							// disconnect or after a read-thread error. The loop then repeats, and
							// ReceivePayloadCore's VerifyConnection throws if the manager is no
							// longer connected.
							packet = selector.Packet;

							if (packet != null)
							{
								if (trace)
								{
									this.TraceWriterInternal.WriteLine("...{0}.ReceivePayload() takes packet {1} from selector {2:X}",
										traceIdentifier, packet.IDString, selector.Topic);
								}

								received = packet.OpaquePayload;
								this.ReleasePacketSelectorNode(packetSelectorNode);
								packetSelectorNode = null;

								break;
							}
						}
					}
				}
			}
			while (wait);

			return received;
		}

		/// <summary>
		/// Unlinks the node if it is still waiting, clears the request so no reference to old
		/// payloads or predicates stays alive, and returns it to the cache for reuse.
		/// </summary>
		protected void ReleasePacketSelectorNode(LinkedListNode<PacketSelector> packetSelectorNode)
		{
			lock (this.m_packetReceiveLock)
			{
				// The list may already be null when the read thread or SignalPacketReception
				// removed the node; the check makes release safe to call in either state.
				LinkedList<PacketSelector> list = packetSelectorNode.List;

				if (list != null)
				{
					list.Remove(packetSelectorNode);
				}
			}

			PacketSelector packetSelector = packetSelectorNode.Value;

			packetSelector.PayloadTypes = null;
			packetSelector.MatchPayload = null;
			packetSelector.Packet = null;
			packetSelector.Topic = 0;

			this.PacketSelectorCacheInternal.ReleaseObject(packetSelectorNode);
		}

		/// <summary>
		/// Uses the connection's default ReceivePayloadTimeout.
		/// </summary>
		public IAsyncResult BeginReceivePayload(AsyncCallback callback, object state,
			Predicate<SSHPacketPayload> match, bool trace, params Type[] payloadTypes)
		{
			int timeout = this.ConnectionManagerInternal.ReceivePayloadTimeout;

			return this.BeginReceivePayload(callback, state, match, timeout, trace, payloadTypes);
		}

		public IAsyncResult BeginReceivePayload(AsyncCallback callback, object state,
			Predicate<SSHPacketPayload> match, int timeout, bool trace, params Type[] payloadTypes)
		{
			return this.BeginReceivePayload(callback, state, match, timeout, null, trace, payloadTypes);
		}

		/// <summary>
		/// Tries the queue immediately. On a hit the returned result is already complete and
		/// carries the payload. Otherwise a thread-pool work item waits on the selector and fills
		/// in the payload or an exception, then completes the operation. EndReceivePayload collects
		/// the outcome.
		/// </summary>
		public IAsyncResult BeginReceivePayload(AsyncCallback callback, object state,
			Predicate<SSHPacketPayload> match, int timeout, WaitHandle cancelReceive, bool trace, params Type[] payloadTypes)
		{
			LinkedListNode<PacketSelector> packetSelectorNode = null;
			int count = payloadTypes.Length;
			string payloadTypesString = SSHPacketIOManager.PayloadTypesToString(payloadTypes);

			if (trace)
			{
				this.TraceWriterInternal.WriteLine("{2}.BeginReceivePayload() looks for {0} packet type(s): {1}...",
					count, payloadTypesString, this.GetType().Name);
			}

			// NOTE: this method will return with a non-null packetSelectorNode if
			// it wasn't able to take a packet from the list
			SSHPacketPayload payload = null;
			// With needPacketSelector true, a miss leaves packetSelectorNode registered. The
			// thread-pool lambda captures that node and waits on its selector.
			SSHPacket packet = this.ReceivePayloadCore(match, true, trace, payloadTypes, ref packetSelectorNode);

			if (packet != null)
			{
				payload = packet.OpaquePayload;

				if (trace && packet.IDString != null)
				{
					this.TraceWriterInternal.WriteLine("...{0}.BeginReceivePayload() takes packet {1}", this.GetType().Name, packet.IDString);
				}
			}

			// CompletedSynchronously is set only when the packet came from the queue during this
			// call, so callers can tell no thread-pool work was queued.
			bool completedSynchronously = payload != null;

			// Operations come from a cache and go back to it in EndReceivePayload, so each
			// IAsyncResult must be ended exactly once and not used afterwards.
			PacketIOAsyncOperation asyncOperation = this.PacketIOAsyncOperationCacheInternal.AcquireObject();
			asyncOperation.Callback = callback;
			asyncOperation.State = state;
			asyncOperation.Payload = payload;

			if (completedSynchronously)
			{
				asyncOperation.CompletedSynchronously = true;
			}
			else
			{
				// No packet was found so far, queue a callback on the threadpool.
				// This callback will wait for new packets, and will try to find
				// a match as soon as some are received.
				// If none is found before the timeout set by the user expires,
				// then an exception will be set on the IAsyncResult.

				ThreadPool.QueueUserWorkItem((callbackState) =>
				{
					try
					{
						// The selector stays the same across iterations, because
						// ReceivePayloadCore does not replace a non-null node.
						PacketSelector packetSelector = packetSelectorNode.Value;

						for (; ; )
						{
							if (trace)
							{
								this.TraceWriterInternal.WriteLine("{0} on ThreadPool waits for new packets...", this.GetType().Name);
							}

							// A timeout ends the loop through the exception, which the catch block
							// stores for EndReceivePayload; a signaled cancel handle also returns
							// false and ends up the same way.
							if (!this.WaitForPackets(timeout, cancelReceive, trace, packetSelector))
							{
								if (trace)
								{
									this.TraceWriterInternal.WriteLine("{0} has timed out after {1}ms waiting for {2}",
										"   ...SSHPacketIOManager's receivePayloadThread()",
										timeout, payloadTypesString);
								}

								// Target timeout exception is set on this IAsyncResult.
								throw new SSHTimeoutException(timeout, "ReceivePayload()", payloadTypesString);
							}

							if (trace)
							{
								this.TraceWriterInternal.WriteLine("{2} on ThreadPool looks for {0} packet type(s): {1}...",
								count, payloadTypesString, this.GetType().Name);
							}

							// A handed-over packet is used first; a wake-up without one, such as
							// at disconnect, rescans the queue, and VerifyConnection there throws
							// if disconnected.
							packet = packetSelector.Packet;

							if (packet == null)
								packet = this.ReceivePayloadCore(match, true, trace, payloadTypes, ref packetSelectorNode);

							if (packet != null)
							{
								asyncOperation.Payload = packet.OpaquePayload;

								if (trace && packet.IDString != null)
								{
									this.TraceWriterInternal.WriteLine("{0} on ThreadPool takes packet {1}", this.GetType().Name, packet.IDString);
								}
							}

							// keeps waiting until a matching packet has been taken
							if (asyncOperation.Payload != null)
								break;
						}
					}
					catch (Exception ex)
					{
						// Any failure, including the timeout and SSHDisconnectedException, is kept
						// on the operation instead of being lost on the pool thread.
						asyncOperation.Exception = ex;
					}
					finally
					{
						// The selector is released before completion is signaled, so a caller
						// woken by OperationCompleted never sees the node still registered.
						if (packetSelectorNode != null)
						{
							this.ReleasePacketSelectorNode(packetSelectorNode);
							packetSelectorNode = null;
						}

						asyncOperation.OperationCompleted();
					}
				});
			}

			return asyncOperation;
		}

		/// <summary>
		/// Blocks until the operation finishes, returns its payload, and puts the operation object
		/// back in the cache.
		/// </summary>
		public SSHPacketPayload EndReceivePayload(IAsyncResult asyncResult)
		{
			if (asyncResult == null)
				throw new ArgumentNullException("asyncResult");

			PacketIOAsyncOperation asyncOperation = asyncResult as PacketIOAsyncOperation;
			if (asyncOperation == null)
				throw new ArgumentException("Invalid IAsyncResult instance", "asyncResult");

			if (!asyncOperation.IsCompleted)
			{
				asyncOperation.AsyncWaitHandle.WaitOne();
			}

			// Both values are read before release, because returning the operation to the cache
			// resets Payload and Exception to null.
			SSHPacketPayload payload = asyncOperation.Payload;
			Exception exception = asyncOperation.Exception;

			this.PacketIOAsyncOperationCacheInternal.ReleaseObject(asyncOperation);

			if (exception != null)
			{
				// A timeout must be transmitted as it is.
				if (exception is SSHTimeoutException)
					throw exception;
				else
					throw new SSHException("An exception was thrown in an asynchronous ReceivePayload operation. See InnerException for details", exception);
			}

			return payload;
		}

		/// <summary>
		/// Joins the type names with ", "; for example, two types named A and B give "A, B", and an
		/// empty array gives an empty string.
		/// </summary>
		public static string PayloadTypesToString(params Type[] payloadTypes)
		{
			StringBuilder payloadTypesStr = new StringBuilder();

			foreach (Type payloadType in payloadTypes)
			{
				if (payloadTypesStr.Length > 0)
					payloadTypesStr.Append(", ");

				payloadTypesStr.Append(payloadType.Name);
			}

			return payloadTypesStr.ToString();
		}

		/// <summary>
		/// Takes the first queued packet in arrival order that matches. On a miss it registers a
		/// selector when asked and none exists yet. Scanning and registering under the same lock as
		/// OnPacketReceived means a packet arriving in between either sits in the queue or finds
		/// the selector, never neither.
		/// </summary>
		protected virtual SSHPacket ReceivePayloadCore(Predicate<SSHPacketPayload> match,
			bool needPacketSelector, bool trace, Type[] payloadTypes, ref LinkedListNode<PacketSelector> packetSelectorNode)
		{
			SSHPacket packet = null;

			// Throws SSHDisconnectedException when disconnected or after a read-thread error, so a
			// receive never blocks on a dead connection.
			this.VerifyConnection();

			lock (this.m_packetReceiveLock)
			{
				// optimization: scans the packet list for an appropriate packet.
				// if there's no packet of the desired type, or no packet period,
				// we end up with an optimized packet selector and go to sleep on
				// the sleeping list.
				// otherwise, we snatch the packet and don't bother with sleeping

				int foundPacket = this.ReceivedPacketsInternal.FindIndex(new Predicate<SSHPacket>(
					delegate (SSHPacket _packet)
					{
						SSHPacketPayload payload = _packet.OpaquePayload;
						Type payloadType = payload.GetType();

						return this.SelectPacket(payload, payloadType, payloadTypes, match);
					}));

				if (foundPacket >= 0)
				{
					packet = this.ReceivedPacketsInternal[foundPacket];
					this.ReceivedPacketsInternal.RemoveAt(foundPacket);
				}
				else
				{
					if (needPacketSelector)
					{
						// An existing node is kept, so repeated calls from the same waiting loop
						// do not register a second selector.
						if (packetSelectorNode == null)
						{
							packetSelectorNode = this.PacketSelectorCacheInternal.AcquireObject();

							PacketSelector packetSelector = packetSelectorNode.Value;

							packetSelector.PayloadTypes = payloadTypes;
							packetSelector.MatchPayload = match;
							// The tick count serves only as a label printed in hex in trace lines;
							// two selectors made in the same tick share it.
							packetSelector.Topic = Environment.TickCount;
							packetSelector.Packet = null;

							// Appended at the end, so older waiters are offered packets first.
							this.ReceivedPacketSelectorsInternal.AddLast(packetSelectorNode);
						}
					}
				}
			}

			return packet;
		}

		/// <summary>
		/// Returns true only when the selector's event was signaled. With a cancel handle, WaitAny
		/// returns 0 for cancel, 1 for the event and WaitHandle.WaitTimeout on timeout, so only
		/// index 1 counts as a packet. The return value of OnWaitingForPackets is not used.
		/// </summary>
		protected virtual bool WaitForPackets(int timeout, WaitHandle cancelWait, bool trace, PacketSelector packetSelector)
		{
			this.OnWaitingForPackets();

			bool receivePacket;

			if (cancelWait != null)
			{
				// Slot 0 is reserved for the cancel handle; slot 1 always holds the selector's own
				// event, set up in the PacketSelector constructor.
				packetSelector.WaitHandles[0] = cancelWait;
				receivePacket = (WaitHandle.WaitAny(packetSelector.WaitHandles, timeout) == 1);
			}
			else
			{
				receivePacket = packetSelector.EventWaitHandle.WaitOne(timeout);
			}

			return receivePacket;
		}

		public int SendPayload(SSHPacketPayload payload)
		{
			return this.SendPayload(payload, true);
		}

		/// <summary>
		/// Wraps the payload in a new packet and sends it through the sender chain; returns the
		/// byte count the chain reports.
		/// </summary>
		public virtual int SendPayload(SSHPacketPayload payload, bool trace)
		{
			SSHPacket packet = SSHPacket.Create(payload);

			return this.SendPacket(packet, trace);
		}

		public int SendPacket(SSHPacketPayload payload)
		{
			return this.SendPayload(payload);
		}

		public int SendPacket(SSHPacket packet)
		{
			return this.SendPacket(packet, true);
		}

		/// <summary>
		/// Builds the sender chain like ReceivePacket does: registered senders in order, then this
		/// manager, which writes the payload. Each sender calls MoveNext to continue. totalCount is
		/// passed by reference down the chain and comes back as the number of bytes written.
		/// </summary>
		public virtual int SendPacket(SSHPacket packet, bool trace)
		{
			this.VerifyConnection();

			int totalCount = 0;
			PacketProcessorEnumerator<ISSHPacketSender> enumerator
				= new PacketProcessorEnumerator<ISSHPacketSender>(this.PacketSendersInternal.GetEnumerator(), this);

			enumerator.MoveNext();

			ISSHPacketSender firstSender = enumerator.Current;

			Stream stream = this.IOManagerInternal.OutputStream;

			if (trace)
			{
				// The payload ID byte is cast to the protocol's message-ID enum only to name the
				// message in the trace.
				SSHConstants.PacketID id = (SSHConstants.PacketID)packet.OpaquePayload.ID;

				// channel data packets are sent very, very often
				if (id != SSHConstants.PacketID.SSH_MSG_CHANNEL_DATA)
					this.TraceWriterInternal.WriteLine("{0}.SendPacket(): {1}", GetType().Name, id);
			}

			firstSender.WritePacket(enumerator, stream, packet, ref totalCount);

			return totalCount;
		}

		/// <summary>
		/// Lets a sender hand the packet to the next one; returns null once the chain, including
		/// this manager at its end, has been used up.
		/// </summary>
		public static ISSHPacketSender GetNextPacketSender(IEnumerator<ISSHPacketSender> enumerator)
		{
			return SSHPacketIOManager.GetNextPacketProcessor<ISSHPacketSender>(enumerator);
		}

		public static ISSHPacketReceiver GetNextPacketReceiver(IEnumerator<ISSHPacketReceiver> enumerator)
		{
			return SSHPacketIOManager.GetNextPacketProcessor<ISSHPacketReceiver>(enumerator);
		}

		/// <summary>
		/// Returns default(T), null for these interface types, when the enumerator is exhausted.
		/// </summary>
		public static T GetNextPacketProcessor<T>(IEnumerator<T> enumerator)
		{
			T returnValue = default(T);

			if (enumerator.MoveNext())
				returnValue = enumerator.Current;

			return returnValue;
		}

		/// <summary>
		/// This manager's own step in the receive chain. It reads the message ID, creates a packet
		/// for the mapped payload type, falling back to UnknownPayload, and lets the payload read
		/// the rest of the body from the stream. The result is written back through the packet
		/// parameter.
		/// </summary>
		void ISSHPacketReceiver.ReadPacket(IEnumerator<ISSHPacketReceiver> enumerator,
			Stream stream, ref int packetLength, ref SSHPacket packet, ref int count)
		{
			byte id = this.ReadActualID(stream, ref count);
			Type payloadType = ((ISSHPacketPayloadFactory)this).Map(id);

			if (payloadType == null)
				payloadType = typeof(UnknownPayload);

			packet = SSHPacket.Create(payloadType);
			// Subclasses can replace or decorate the new packet before its payload is read.
			packet = this.OnSSHPacketCreated(packet);

			SSHPacketPayload payload = packet.OpaquePayload;

			// The payload receives the length before Read, so it can use it while parsing the
			// body.
			payload.SetPacketLength(packetLength);
			payload.Read(stream, id, ref count);

			// When this manager is the default entry at the end of the chain, MoveNext returns
			// false here and reading stops.
			if (enumerator.MoveNext())
			{
				enumerator.Current.ReadPacket(enumerator, stream, ref packetLength, ref packet, ref count);
			}
		}

		/// <summary>
		/// Subclasses can change how the ID byte is obtained, for example when a prior receiver
		/// already consumed it.
		/// </summary>
		protected virtual byte ReadActualID(Stream stream, ref int count)
		{
			return SSHByte.Read(stream, ref count);
		}

		/// <summary>
		/// Wakes every waiting selector without giving it a packet, and empties the waiter list.
		/// Woken threads see Packet null and go back to ReceivePayloadCore, where VerifyConnection
		/// reports the disconnect or error.
		/// </summary>
		protected void SignalPacketReception()
		{
			lock (this.m_packetReceiveLock)
			{
				for (LinkedListNode<PacketSelector> node = this.ReceivedPacketSelectorsInternal.First;
					node != null; node = node.Next)
				{
					node.Value.EventWaitHandle.Set();
				}

				// Clearing the list unlinks every node, which is why release paths must accept a
				// node whose List is already null.
				this.ReceivedPacketSelectorsInternal.Clear();
			}
		}

		protected virtual SSHPacket OnSSHPacketCreated(SSHPacket packet)
		{
			return packet;
		}

		/// <summary>
		/// Always returns true; subclasses may override it to run work while a thread is about to
		/// block.
		/// </summary>
		protected virtual bool OnWaitingForPackets()
		{
			bool returnValue = true;

			if (this.WaitingForPackets != null)
				this.WaitingForPackets();

			return returnValue;
		}

		/// <summary>
		/// Returns the text stored in packet.IDString, in the form "ID/PayloadType seq#N". It
		/// returns null for channel data, which both turns off tracing of that packet and leaves
		/// its IDString null.
		/// </summary>
		protected virtual string TracePacketReceived(SSHPacket packet, byte id)
		{
			SSHConstants.PacketID packetId = (SSHConstants.PacketID)id;

			// streaming the channel data packets would just be way too much
			// information to bother with, in the trace.
			if (packetId != SSHConstants.PacketID.SSH_MSG_CHANNEL_DATA)
			{
				SSHPayload payload = packet.OpaquePayload;

				return string.Format("{0}/{1} seq#{2}", packetId.ToString(),
					payload != null ? payload.GetType().Name : "<NULL PAYLOAD>",
					packet.SequenceNumber);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// The last step in the send chain writes the payload; a null packet or payload writes
		/// nothing, but the chain still continues.
		/// </summary>
		void ISSHPacketSender.WritePacket(IEnumerator<ISSHPacketSender> enumerator, Stream stream, SSHPacket packet, ref int count)
		{
			if ((packet != null) && (packet.OpaquePayload != null))
			{
				packet.OpaquePayload.Write(stream, ref count);
			}

			if (enumerator.MoveNext())
			{
				enumerator.Current.WritePacket(enumerator, stream, packet, ref count);
			}
		}

		/// <summary>
		/// Throws when disconnected. It also throws while still flagged connected if the read
		/// thread recorded an exception, so callers stop using a connection whose reader has died.
		/// </summary>
		protected void VerifyConnection()
		{
			Exception innerEx;

			if (!this.VerifyConnection(out innerEx))
			{
				throw new SSHDisconnectedException(innerEx, "{0} is in the disconnected state.", GetType().Name);
			}

			if (innerEx != null)
			{
				throw new SSHDisconnectedException(innerEx,
					"{0} has been disconnected from an exception in the read thread. See the inner exception for details.", GetType().Name);
			}
		}

		/// <summary>
		/// Both values are read under the same lock, so a caller never sees the flag and the error
		/// from different moments.
		/// </summary>
		protected virtual bool VerifyConnection(out Exception exception)
		{
			bool returnValue;

			lock (this.m_lock)
			{
				returnValue = this.ConnectedInternal;
				exception = this.m_readThreadException;
			}

			return returnValue;
		}

		/// <summary>
		/// One waiting receive request: the accepted payload types, an optional predicate, the
		/// event the read thread sets, and the packet handed over.
		/// </summary>
		public class PacketSelector : IDisposable
		{
			public PacketSelector()
			{
				this.EventWaitHandle = new AutoResetEvent(false);
				// The cancel slot starts empty and is filled by WaitForPackets only when a cancel
				// handle is supplied.
				this.WaitHandles = new WaitHandle[]{ null, this.EventWaitHandle };
			}

			~PacketSelector()
			{
				this.Dispose(false);
			}

			public Type[] PayloadTypes;
			public Predicate<SSHPacketPayload> MatchPayload;
			public EventWaitHandle EventWaitHandle;
			public WaitHandle[] WaitHandles;
			public int Topic;

			/// <summary>
			/// Volatile because the read thread writes it under the receive lock, while the waiting
			/// thread reads it after waking, without that lock.
			/// </summary>
			private volatile SSHPacket m_packet;
			public SSHPacket Packet
			{
				get
				{
					return this.m_packet;
				}
				set
				{
					this.m_packet = value;
				}
			}

			public void Dispose()
			{
				this.Dispose(true);

				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// The event handle is closed only on explicit Dispose; the finalizer just drops the
			/// reference, since the handle object has its own finalization.
			/// </summary>
			protected virtual void Dispose(bool explicitDispose)
			{
				if (explicitDispose)
				{
					if (this.EventWaitHandle != null)
						this.EventWaitHandle.Close();
				}

				this.EventWaitHandle = null;
			}
		}

		/// <summary>
		/// Caches linked-list nodes rather than bare selectors, so a node can be added to and
		/// removed from the waiter list repeatedly without allocating.
		/// </summary>
		private class PacketSelectorCache : ObjectCache<LinkedListNode<PacketSelector>>
		{
			protected override LinkedListNode<PacketSelector> CreateObject()
			{
				return new LinkedListNode<PacketSelector>(new PacketSelector());
			}

			/// <summary>
			/// Clears the cancel slot and unsignals the event, so a reused selector does not wake
			/// at once from a stale signal.
			/// </summary>
			protected override void ResetObject(LinkedListNode<PacketSelector> node)
			{
				PacketSelector packetSelector = node.Value;

				packetSelector.WaitHandles[0] = null;
				packetSelector.EventWaitHandle.Reset();
			}

			protected override IDisposable ToIDisposable(LinkedListNode<PacketSelector> node)
			{
				return node.Value;
			}
		}

		/// <summary>
		/// Enumerates an inner sequence and then yields one extra default element. This makes a
		/// processor chain always end with the manager itself. For example, with inner [A],
		/// MoveNext gives A, then true with Current = default, then false.
		/// </summary>
		public class PacketProcessorEnumerator<T> : IEnumerator<T>
		{
			private IEnumerator<T> m_enumerator;
			private T m_defaultReceiver;
			/// <summary>
			/// Becomes true once the inner enumerator is exhausted; from then on Current returns
			/// the default element.
			/// </summary>
			private bool m_useDefault;

			public PacketProcessorEnumerator(IEnumerator<T> enumerator, T defaultReceiver)
			{
				this.m_enumerator = enumerator;
				this.m_defaultReceiver = defaultReceiver;
			}

			public T Current
			{
				get
				{
					if (!this.m_useDefault)
					{
						return this.m_enumerator.Current;
					}
					else
					{
						return this.m_defaultReceiver;
					}
				}
			}

			public void Dispose()
			{
				this.m_enumerator.Dispose();
			}

			object IEnumerator.Current
			{
				get 
				{
					return this.Current; 
				}
			}

			/// <summary>
			/// On the first exhaustion it returns true and switches to the default element; on the
			/// next call it returns false. A null inner enumerator yields only the default element.
			/// </summary>
			public bool MoveNext()
			{
				bool keepGoing = (this.m_enumerator != null && this.m_enumerator.MoveNext());

				if (!keepGoing)
				{
					keepGoing = !this.m_useDefault;
					this.m_useDefault = true;
				}

				return keepGoing;
			}

			/// <summary>
			/// Rewinds the inner enumerator and re-enables the inner elements, so the default
			/// element comes last again.
			/// </summary>
			public void Reset()
			{
				if (this.m_enumerator != null)
					this.m_enumerator.Reset();

				this.m_useDefault = false;
			}
		}

		/// <summary>
		/// Volatile, and also written under m_lock, so unlocked reads see the latest value.
		/// </summary>
		private volatile bool ConnectedInternal = false;
		protected SSHConnectionManager ConnectionManagerInternal = null;
		protected ISSHIOManager IOManagerInternal = null;
		protected SSHProtocolManager ProtocolManagerInternal = null;
		protected ISSHTraceWriter TraceWriterInternal = null;

		protected Stream PacketSenderStreamInternal = null;
		protected Stream PacketReceiverStreamInternal = null;

		/// <summary>
		/// Filled by AddPacketSender and AddPacketReceiver and emptied by DoDisconnect; enumerated
		/// by SendPacket and ReceivePacket.
		/// </summary>
		protected List<ISSHPacketSender> PacketSendersInternal = null;
		protected List<ISSHPacketReceiver> PacketReceiversInternal = null;

		protected int BufferSizeInternal = 0;

		/// <summary>
		/// Payload ID to payload type, guarded by m_packetReceiveLock; unmapped IDs are read as
		/// UnknownPayload.
		/// </summary>
		protected Dictionary<byte, Type> PacketPayloadMapInternal = null;
		/// <summary>
		/// Kept sorted by ascending priority by AddPacketHandler.
		/// </summary>
		protected List<PacketHandler> PacketHandlersInternal = null;
		protected PacketHandlerPriorityComparer PacketHandlerPriorityComparerInternal = null;
		/// <summary>
		/// Packets no one claimed, in arrival order, waiting for a matching ReceivePayload.
		/// </summary>
		protected List<SSHPacket> ReceivedPacketsInternal = null;
		/// <summary>
		/// Selectors of threads currently waiting, oldest first; the read thread removes a node
		/// when it hands over a packet.
		/// </summary>
		protected LinkedList<PacketSelector> ReceivedPacketSelectorsInternal = null;
		private PacketSelectorCache PacketSelectorCacheInternal = null;

		/// <summary>
		/// The IAsyncResult returned by BeginReceivePayload, carrying the payload or the failure
		/// from the thread-pool wait.
		/// </summary>
		private class PacketIOAsyncOperation : EventAsyncOperation
		{
			public SSHPacketPayload Payload;
			public Exception Exception;

			public PacketIOAsyncOperation(bool completed, bool createAsyncWaitHandle)
				: base(completed, createAsyncWaitHandle)
			{
			}
		}

		private class PacketIOAsyncOperationCache : ObjectCache<PacketIOAsyncOperation>
		{
			protected override PacketIOAsyncOperation CreateObject()
			{
				// Built not completed and with a wait handle, so EndReceivePayload can block on
				// AsyncWaitHandle.
				return new PacketIOAsyncOperation(false, true);
			}

			/// <summary>
			/// Clears every per-call field and resets completion, so a reused operation starts
			/// empty.
			/// </summary>
			protected override void ResetObject(PacketIOAsyncOperation packetIOAsyncOperation)
			{
				packetIOAsyncOperation.Callback = null;
				packetIOAsyncOperation.State = null;
				packetIOAsyncOperation.Exception = null;
				packetIOAsyncOperation.Payload = null;
				packetIOAsyncOperation.Reset();
			}
		}

		private PacketIOAsyncOperationCache PacketIOAsyncOperationCacheInternal = null;

		/// <summary>
		/// Priorities sort ascending, so Low (10) handlers run after Normal (5), and High (1)
		/// handlers run first.
		/// </summary>
		public const byte PacketHandlerPriorityLow = 10;
		public const byte PacketHandlerPriorityNormal = 5;
		public const byte PacketHandlerPriorityHigh = 1;

		/// <summary>
		/// Pre-filters get the highest priority and see packets before ordinary handlers;
		/// post-filters run last and only get packets no earlier handler claimed.
		/// </summary>
		public const byte PacketHandlerTypePreFilter  = PacketHandlerPriorityHigh;
		public const byte PacketHandlerTypeHandler    = PacketHandlerPriorityNormal;
		public const byte PacketHandlerTypePostFilter = PacketHandlerPriorityLow;

		public const byte UnknownPacketID = 0x00;

		/// <summary>
		/// Created by DoConnect and joined and cleared by DoDisconnect; null while no read thread
		/// is running.
		/// </summary>
		private Thread m_readThread = null;
		/// <summary>
		/// Set by the read thread when it fails and cleared when a new read thread is started;
		/// guarded by m_lock.
		/// </summary>
		private Exception m_readThreadException = null;

		/// <summary>
		/// Guards the connected flag and the read-thread exception.
		/// </summary>
		private object m_lock = null;
		/// <summary>
		/// Guards the payload map, handlers, queued packets, waiting selectors and the receiver
		/// list, and makes handing a packet to a waiter atomic with the queue scan.
		/// </summary>
		private object m_packetReceiveLock = null;
		/// <summary>
		/// Taken only when adding senders; SendPacket enumerates the sender list without it.
		/// </summary>
		private object m_packetSendLock = null;
	}
}
