/*
 * Runs a hearing-instrument fitting service over a BLE connection, using a Stateless state machine
 * to track link, bonding and authentication. Public calls each drive the machine to the state they
 * need through SetFittingStateAsync, which dispatches to ConnectTask, BondTask, AuthenticateTask
 * or DisconnectTask. Identify, then ExchangeCapabilities, must succeed before fitting messages or
 * transport frames are used. Fitting messages travel through one characteristic pair and are
 * fanned out through the FittingMsgReceived event, which temporary handlers use to match replies.
 * Transport payloads travel through a second pair, split into MTU-sized writes and reassembled
 * from notifications into receiveOp. Link loss and protocol failures move the machine to
 * Disconnected, which fails every pending request.
 */
#region Using Directives

using Stateless;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Cosmos;

#endregion Using Directives

namespace Galmeria.Nebula.Programmer
{
	class BLEFittingService : IBLEFittingService
	{
		/// <summary>
		/// Unbonded, Bonded, Unauthenticated and Authenticated are nested under Connected, so
		/// IsInState(Connected) is true in any of them and a Disconnected or Failed trigger from
		/// any of them leaves through Connected.
		/// </summary>
		private enum States
		{
			Disconnected,
			Connected,
			Unbonded,
			Bonded,
			Unauthenticated,
			Authenticated
		}

		private enum Triggers
		{
			Disconnected,
			Connected,
			Bonded,
			Authenticated,
			Failed
		}

		/// <summary>
		/// Written to the bonding service's device-type characteristic in BondTask before pairing.
		/// </summary>
		private const byte deviceTypeDongle = 6;
		/// <summary>
		/// Requested in ExchangeMtuAsync once the connection parameters have been updated.
		/// </summary>
		private const ushort maxMTU = 239;

		private BLEFittingDevice bleFittingDevice;
		private IBLEConnection connection;
		private IGattClient gatt;

		/// <summary>
		/// Held in units of 100 ms, rounded up from the millisecond value given to ConnectAsync.
		/// </summary>
		private ushort connectionAttemptTimeout;
		/// <summary>
		/// Held in units of 10 ms, rounded up from ConnectAsync's linkTimeout, so it ranges from 10
		/// to 3200.
		/// </summary>
		private ushort supervisionTimeout;

		static Guid fittingServiceUUID = new Guid("14293049-77d7-4244-ae6a-d3873e4a3184");
		static Guid xBLEHIIdUUID = new Guid("f44a04d5-e0c6-4ad7-85d5-87d5aa33c9c6");
		private static Guid fittingMsgInUUID = new Guid("e129f344-fc51-4a4a-8c97-08d4326030c6");
		private static Guid fittingMsgOutUUID = new Guid("8b789f9b-2963-4307-88ce-26d042933800");
		private static Guid fittingTransportInUUID = new Guid("4048127c-9de7-4b8c-968e-8c6995c23800");
		private static Guid fittingTransportOutUUID = new Guid("6001a31e-ef5e-4f27-a07c-31b9ee328286");
		private static Guid bondingServiceUUID = new Guid("0a23ae62-c4c2-43d1-87b1-e8c83839a063");
		private static Guid bondingDeviceTypeInputUUID = new Guid("62dcc92f-59c2-4228-9a11-c85f18773530");
		static Guid bondingDeviceInfoAccessUUID = new Guid("6efab52e-3002-4764-9430-016cef4dfc87");

		/// <summary>
		/// The transport exchange currently waiting for reassembled notification data; read and
		/// replaced under fittingTransportLock.
		/// </summary>
		private TaskCompletionSource<byte[]> receiveOp;
		/// <summary>
		/// Tail of the chain of SendReceiveInternal calls, so each transport exchange starts only
		/// after the previous one finishes.
		/// </summary>
		private Task<byte[]> lastSendReceive;

		/// <summary>
		/// The subscribed and identified flags are reset by ConnectedExit; capabilitiesExchanged is
		/// never reset here.
		/// </summary>
		private bool fittingMessageSubscribed;
		private bool fittingTransportSubscribed;
		private bool identifyIssued;
		private bool capabilitiesExchanged;
		private ushort defaultConnInterval = 6;
		private FittingServiceCapability capabilities;
		private byte protocolVersion;
		private byte messageVersion;
		private byte transportVersion;
		private object fittingTransportLock = new object();
		/// <summary>
		/// Request/response waits that DisconnectedExceptionEntry must fail when the link drops.
		/// </summary>
		private Queue<TaskCompletionSource<byte[]>> pendingReqRsp = new Queue<TaskCompletionSource<byte[]>>();

		/// <summary>
		/// Notification chunks of the transport message being reassembled, indexed by
		/// transportInputIndex; null when no message is in progress.
		/// </summary>
		private byte[][] transportInput;
		private int transportInputIndex;

		/// <summary>
		/// Key slot used in both authentication challenges; set by SetAuthenticatedAsync.
		/// </summary>
		private byte keyIndex = 0;

		private StateMachine<States, Triggers> fsm;
		private StateMachine<States, Triggers>.TriggerWithParameters<Exception> exceptionTrigger;

		private IGattCharacteristic xBLEHIId;
		private IGattCharacteristic fittingMsgIn;
		private IGattCharacteristic fittingMsgOut;
		private IGattCharacteristic fittingTransportIn;
		private IGattCharacteristic fittingTransportOut;

		[Conditional("TRACE")]
		static void TraceInfo(string format, params object[] args)
		{
			TraceService.Get("Galmeria.Nebula.Programmer.BLEFittingService").Information(0, format, args);
		}

		[Conditional("TRACE")]
		static void TraceWarn(string message)
		{
			TraceService.Get("Galmeria.Nebula.Programmer.BLEFittingService").Warning(0, message);
		}

		static TraceActivity TraceActivity(string message)
		{
			return new TraceActivity("Galmeria.Nebula.Programmer.BLEFittingService", message);
		}

		static TraceWaiter TraceWaiter(string message)
		{
			return new TraceWaiter("Galmeria.Nebula.Programmer.BLEFittingService", message);
		}

		public BLEFittingService(BLEFittingDevice bleFittingDevice, IBLEConnection connection)
		{
			this.bleFittingDevice = bleFittingDevice;
			this.connection = connection;
			gatt = connection.Gatt;

			connection.LinkChanged += connection_LinkChanged;
			connection.IoCapabilityReq += connection_IoCapabilityReq;
			// Starts in Unbonded, not Connected, when the link is already up, because Connected is
			// only a superstate and no trigger leads into it directly.
			fsm = new StateMachine<States, Triggers>(connection.IsConnected ? States.Unbonded : States.Disconnected);

			ConfigureFsm();
		}

		void ConfigureFsm()
		{
			// The Failed trigger carries the causing exception so that DisconnectedExceptionEntry
			// can pass it on to waiting tasks.
			exceptionTrigger = fsm.SetTriggerParameters<Exception>(Triggers.Failed);

			fsm.Configure(States.Disconnected)
			.Permit(Triggers.Connected, States.Unbonded)
			.OnEntryFrom<Exception>(exceptionTrigger, DisconnectedExceptionEntry) // This one must come first!
			.OnEntry(DisconnectedEntry); // This one must always be last!

			fsm.Configure(States.Connected)
			.Permit(Triggers.Disconnected, States.Disconnected)
			.Permit(Triggers.Failed, States.Disconnected)
			.OnExit(ConnectedExit);

			fsm.Configure(States.Unbonded)
			.SubstateOf(States.Connected)
			.Permit(Triggers.Bonded, States.Unauthenticated);

			fsm.Configure(States.Bonded)
			.SubstateOf(States.Connected);

			fsm.Configure(States.Unauthenticated)
			.SubstateOf(States.Bonded)
			.Permit(Triggers.Authenticated, States.Authenticated);

			fsm.Configure(States.Authenticated)
			.SubstateOf(States.Bonded)
			.OnExit(AuthenticatedExit);

			// Without this handler Stateless throws on a trigger that the current state does not
			// permit, such as Disconnected while already Disconnected.
			fsm.OnUnhandledTrigger((state, trigger) => { /* All error cases are out of the ordinary and should be ignored */ });
		}

		/// <summary>
		/// Runs whenever the machine leaves Connected or its substates, dropping the cached
		/// characteristics and notification handlers so the next Identify rediscovers and
		/// resubscribes from scratch.
		/// </summary>
		void ConnectedExit()
		{
			xBLEHIId = null;
			fittingMsgIn = null;
			if (fittingMsgOut != null)
			{
				fittingMsgOut.Notification -= fittingMsgOut_Notification;
				fittingMsgOut = null;
			}
			fittingTransportIn = null;
			if (fittingTransportOut != null)
			{
				fittingTransportOut.Notification -= fittingTransportOut_Notification;
				fittingTransportOut = null;
			}
			fittingTransportSubscribed = false;
			fittingMessageSubscribed = false;
			identifyIssued = false;
		}

		void AuthenticatedExit()
		{
			fittingTransportOut.Notification -= fittingTransportOut_Notification;
		}

		void DisconnectedEntry()
		{
			// When Disconnected is entered through Failed, DisconnectedExceptionEntry has already
			// run with the real cause, so this second pass finds an empty queue and an
			// already-failed receiveOp, and the generic error has no effect.
			DisconnectedExceptionEntry(new IOException("Link was disconnected"));
		}

		/// <summary>
		/// Fails every waiter with the given exception; TrySetException leaves tasks that have
		/// already completed untouched.
		/// </summary>
		void DisconnectedExceptionEntry(Exception failure)
		{
			while (pendingReqRsp.Count > 0)
			{
				pendingReqRsp.Dequeue().TrySetException(failure);
			}
			// Drops a partly received transport message so the next notification is taken as the
			// start of a new one.
			transportInput = null;
			lock (fittingTransportLock)
			{
				if (receiveOp != null)
				{
					receiveOp.TrySetException(failure);
				}
			}
		}

		/// <summary>
		/// Subscribed in SubscribeMessage; a notification with group 31 and opcode 0 is treated as
		/// a device-reported error. For args {5, 0x12, 0x34} the text ends "Error code 5, message
		/// header: 12-34", and firing Failed drops the machine to Disconnected.
		/// </summary>
		void BLEFittingService_FittingMsg(FittingMsgType type, byte group, byte opcode, byte[] args)
		{
			if (type == FittingMsgType.NTF && group == 31 && opcode == 0)
			{
				StringBuilder message = new StringBuilder("Fitting message error notification.");
				if (args.Length >= 1)
				{
					message.Append(" Error code ");
					message.Append(args[0]);
				}
				if (args.Length >= 2)
				{
					message.Append(", message header: ");
					message.Append(BitConverter.ToString(args, 1));
				}

				fsm.Fire(exceptionTrigger, new IOException(message.ToString()));
			}
		}

		/// <summary>
		/// The first byte holds the message type in its top three bits and the group in its low
		/// five. For example, 0x41 gives type 2 and group 1, and the second byte is the opcode.
		/// Frames shorter than two bytes are dropped.
		/// </summary>
		void fittingMsgOut_Notification(object sender, GattValueChangedEventArgs e)
		{
			if (e.value.Length >= 2 && FittingMsgReceived != null)
			{
				byte group = (byte)(e.value[0] & 31);
				FittingMsgType type = (FittingMsgType)(e.value[0] >> 5);
				byte opcode = e.value[1];
				byte[] args = new byte[e.value.Length - 2];
				Array.Copy(e.value, 2, args, 0, args.Length);
				FittingMsgReceived(type, group, opcode, args);
			}
		}

		void connection_IoCapabilityReq(object sender, IoCapabilityResponseEventArgs e)
		{
			IBLEConnection connection = sender as IBLEConnection;
			bool teamMate = false;
			if (connection != null)
			{
				// Marks the peer as a teammate when its address is of random type and the top two
				// bits of bdAddr[0] are 01.
				teamMate =
					connection.SlaveAddress.type == BdAddrType.RANDOM &&
					(connection.SlaveAddress.bdAddr[0] & 0xC0) == 0x40;
			}

			e.capability = IoCapability.IO_NONE;
			e.mitm = MitmSetting.PREFER_NO; // Temporary to fix LinkLoss problem
			e.bonding = true;
			e.keyDistribution = KeyDistribution.DEFAULT | KeyDistribution.SIGNING;

			if (teamMate)
			{
				e.keyDistribution |= KeyDistribution.TEAMMATE;
			}

			e.oobData = OobDataSetting.DISABLE;
			e.oobHashC = new byte[0];
			e.oobRandR = new byte[0];
		}

		/// <summary>
		/// The first chunk of a message starts with a count of the chunks that follow. For example,
		/// a first chunk {2, a, b} followed by {c, d} and {e} yields data {a, b, c, d, e}. The
		/// whole message is delivered to receiveOp only after all count + 1 chunks have arrived.
		/// </summary>
		void fittingTransportOut_Notification(object sender, GattValueChangedEventArgs e)
		{
			if (transportInput == null)
			{
				if (e.value == null || e.value.Length == 0)
				{
					return;
				}
				byte count = e.value[0];
				// An empty chunk that would start a message is ignored, so no array is allocated
				// until a count byte is available.
				transportInput = new byte[count + 1][];
				transportInputIndex = 0;
			}
			transportInput[transportInputIndex++] = e.value;

			if (transportInputIndex == transportInput.Length)
			{
				int length = transportInput[0].Length - 1;
				for (int i = 1; i < transportInput.Length; i++)
				{
					length += transportInput[i].Length;
				}

				byte[] data = new byte[length];
				Array.Copy(transportInput[0], 1, data, 0, transportInput[0].Length - 1);
				int offset = transportInput[0].Length - 1;
				for (int i = 1; i < transportInput.Length; i++)
				{
					Array.Copy(transportInput[i], 0, data, offset, transportInput[i].Length);
					offset += transportInput[i].Length;
				}

				// Cleared before completing receiveOp so that a notification arriving from the
				// completion continuation starts a fresh message.
				transportInput = null;

				lock (fittingTransportLock)
				{
					if (receiveOp != null)
					{
						receiveOp.TrySetResult(data);
					}
				}
			}
		}

		/// <summary>
		/// Runs once per connection: makes sure the link is bonded, subscribes to fitting messages,
		/// sends the identify request and stores the three version bytes from the group 1, opcode 0
		/// notification. Fails with IOException on a short reply or when no reply arrives within
		/// twice connection.SupervisionTimeout milliseconds.
		/// </summary>
		private async Task Identify()
		{
			if (!identifyIssued)
			{
				await SetFittingStateAsync(FittingServiceState.Bonded);
				// To avoid race conditions between Exchange of capabilities and identification we start discovery in main flow
				// Note that we do not need to run this in case of authentication as it impossible to get there
				// without first doing Identify and Capability negotiation.
				await SubscribeMessage();

				TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();
				FittingMsgDelegate handler = (type, group, opcode, args) =>
				{
					if (type == FittingMsgType.NTF && group == 1 && opcode == 0)
					{
						if (args.Length >= 3)
						{
							protocolVersion = args[0];
							messageVersion = args[1];
							transportVersion = args[2];
							tcs.TrySetResult(true);
						}
						else
						{
							tcs.TrySetException(new IOException("Device not supported"));
						}
					}
				};

				CancellationTokenSource cts = new CancellationTokenSource();
				Task timeout = Task.Delay(2 * connection.SupervisionTimeout, cts.Token);

				// The continuation always removes the handler; on timeout it faults tcs, and on
				// success it cancels the delay so the timer does not keep running.
				Task cleanup = Task.WhenAny(tcs.Task, timeout).ContinueWith((antecedent) =>
				{
					FittingMsgReceived -= handler;
					if (antecedent.Result == tcs.Task)
					{
						cts.Cancel();
					}
					else
					{
						tcs.TrySetException(new IOException("No Identify response from HI"));
					}
				});

				// Registered before the write so a fast reply cannot arrive before anyone is
				// listening.
				FittingMsgReceived += handler;
				// Header 0x41 is type 2 and group 1, opcode 0, with no arguments.
				await fittingMsgIn.WriteWithoutResponseAsync(new byte[] { 0x41, 0x00 });
				await cleanup;
				await tcs.Task;
				identifyIssued = true;
			}
		}

		public async Task ReDiscoverFittingService()
		{
			bleFittingDevice.CheckConnected();
			ValidateState(States.Connected);
			// Clearing the cached characteristics and the identify and subscribed flags makes
			// Identify rediscover the service and resubscribe.
			ConnectedExit();
			await Identify();
		}

		/// <summary>
		/// Requires identification and message version 1 or higher, then authentication, before
		/// sending the group 3, opcode 0 request. The 3-byte reply is a big-endian MTU followed by
		/// a compression byte; for example {0x01, 0x00, 0x02} gives mtu 256 and compression 2.
		/// </summary>
		private async Task ExchangeCapabilities()
		{
			if (!capabilitiesExchanged)
			{
				await Identify();
				CheckFittingMessageVersion();

				await SetFittingStateAsync(FittingServiceState.Authenticated);
				var rsp = await FittingMsgReqRspInternal(3, 0, new byte[] { 0xFF, 0xFF, 0x00 });
				if (rsp.Length == 3)
				{
					capabilities =
						new FittingServiceCapability() { mtu = (ushort)((rsp[0] << 8) | rsp[1]), compression = rsp[2] };
					capabilitiesExchanged = true;
				}
				else
				{
					throw new IOException("Invalid Exchange Capabilities RSP");
				}
			}
		}

		private async Task SubscribeMessage()
		{
			if (!fittingMessageSubscribed)
			{
				await DiscoverFittingService();
				// The handler is attached before subscribing so notifications sent right after the
				// subscription are not lost.
				fittingMsgOut.Notification += fittingMsgOut_Notification;
				await fittingMsgOut.SubscribeAsync(GattClientConfiguration.NOTIFICATION);
				FittingMsgReceived += BLEFittingService_FittingMsg;
				fittingMessageSubscribed = true;
			}
		}

		private async Task SubscribeTransport()
		{
			if (!fittingTransportSubscribed)
			{
				await DiscoverFittingService();
				await fittingTransportOut.SubscribeAsync(GattClientConfiguration.NOTIFICATION);
				fittingTransportOut.Notification += fittingTransportOut_Notification;
				fittingTransportSubscribed = true;
			}
		}

		/// <summary>
		/// Because the states are nested, asking for Connected passes in any bonded or
		/// authenticated substate, while asking for Authenticated passes only in that one state.
		/// </summary>
		private void ValidateState(States state)
		{
			if (!fsm.IsInState(state))
			{
				throw new InvalidOperationException("Fitting service is not in required state " +
					Enum.GetName(typeof(States), state));
			}
		}

		void connection_LinkChanged(object sender, LinkChangedEventArgs e)
		{
			if (!e.connected)
			{
				fsm.Fire(Triggers.Disconnected);
			}
		}

		/// <summary>
		/// Returns null when the link is down; otherwise returns the first primary service with the
		/// fitting UUID, or throws IOException if the device has none.
		/// </summary>
		private async Task<IGattService> GetFittingService()
		{
			if (!connection.IsConnected)
			{
				return null;
			}

			// Error handled by caller
			IList<IGattService> services =
				await gatt.GetPrimaryServicesAsync(fittingServiceUUID);
			if (services.Count > 0)
			{
				return services[0];
			}
			else
			{
				throw new IOException("Device not supported");
			}
		}

		private void CheckFittingMessageVersion()
		{
			if (messageVersion < 1)
			{
				throw new NotSupportedException("Fitting message protocol version " + messageVersion + " not supported");
			}
		}

		private void CheckFittingTransportVersion()
		{
			if (transportVersion < 1)
			{
				throw new NotSupportedException("Fitting transport version " + transportVersion + " not supported");
			}
		}

		/// <summary>
		/// Discovers again only if any of the five characteristics is missing, and throws unless
		/// all five are found on the fitting service.
		/// </summary>
		private async Task DiscoverFittingService()
		{
			if (xBLEHIId == null || fittingMsgIn == null || fittingMsgOut == null || fittingTransportIn == null ||
				fittingTransportOut == null)
			{
				IGattService service = await GetFittingService();
				var chars = await service.GetCharacteristicsAsync();
				foreach (IGattCharacteristic c in chars)
				{
					if (xBLEHIIdUUID.Equals(c.Uuid))
					{
						xBLEHIId = c;
					}
					else if (fittingMsgInUUID.Equals(c.Uuid))
					{
						fittingMsgIn = c;
					}
					else if (fittingMsgOutUUID.Equals(c.Uuid))
					{
						fittingMsgOut = c;
					}
					else if (fittingTransportInUUID.Equals(c.Uuid))
					{
						fittingTransportIn = c;
					}
					else if (fittingTransportOutUUID.Equals(c.Uuid))
					{
						fittingTransportOut = c;
					}
				}

				if (xBLEHIId == null || fittingMsgIn == null || fittingMsgOut == null || fittingTransportIn == null ||
					fittingTransportOut == null)
				{
					throw new IOException("Device not compatible");
				}
			}
		}

		/// <summary>
		/// Values outside the four known states map to Disconnected.
		/// </summary>
		private States FsmStateFromFittingServiceState(FittingServiceState state)
		{
			switch (state)
			{
				case FittingServiceState.Disconnected:
					return States.Disconnected;
				case FittingServiceState.Connected:
					return States.Connected;
				case FittingServiceState.Bonded:
					return States.Bonded;
				case FittingServiceState.Authenticated:
					return States.Authenticated;
				default:
					return States.Disconnected;
			}
		}

		ManualResetEvent ConnectResponse;

		/// <summary>
		/// Each disconnect adds a running stopwatch to oldC. Before connecting, aged entries are
		/// pruned, and while more than 15 remain, the method polls every 100 ms until the oldest
		/// passes 15000 ms, which limits how fast reconnects can follow disconnects.
		/// </summary>
		async Task ConnectTask()
		{
			lock (oldC)
			{
				for (int i = oldC.Count - 1; i > 0; i--)
				{
					if (oldC[i].ElapsedMilliseconds > 15000)
					{
						oldC.RemoveAt(i);
					}
				}
			}
			while (oldC.Count > 15)
			{
				lock (oldC)
				{
					if (oldC.First().ElapsedMilliseconds > 15000)
					{
						oldC.RemoveAt(0);
					}
				}
				await Task.Delay(100);
			}

			// With supervisionTimeout 400 (4000 ms), SupervisionTimeout is 401 and the minimum is
			// 400; at the top value 3200 it becomes 3199, so the requested value stays within the
			// range 100 to 3200.
			ConnectionParams cp = new ConnectionParams()
			{
				ScanInterval = 16, // Scan interval in 0.625 ms decimal
				ScanWindow = 16, // Scan length in 0.625 ms decimal
				ConnIntervalMax = defaultConnInterval, // Max connection (1.25 ms decimal)
				ConnIntervalMin = defaultConnInterval, // Min connection 1 (1.25 ms decimal)
				ConnLatency = 0, // 0 - no slave latency
				ConnLatencyMax = 0, // No slave latency
				OwnAddress = BdAddrType.PUBLIC, // PUBLIC type
				ConnectionAttemptTimeout = connectionAttemptTimeout,
				SupervisionTimeout = (ushort)((supervisionTimeout < 3200) ? (supervisionTimeout + 1) // Timeout between 100ms and 32300ms
											: (supervisionTimeout - 1)),
				SupervisionTimeoutMax = 3200,
				SupervisionTimeoutMin = supervisionTimeout
			};
			ConnectionParamsUpdate cpu = new ConnectionParamsUpdate()
			{
				ConnIntervalMax = defaultConnInterval,
				ConnIntervalMin = defaultConnInterval,
				ConnLatency = 0,
				SupervisionTimeout = supervisionTimeout,
				ConnEventMin = 0,
				ConnEventMax = 6
			};

			// The GATT timeout is raised for the connect procedure and restored in finally. For
			// example, supervisionTimeout 400 gives 4500 ms.
			int timeout = gatt.Timeout;
			ConnectResponse = new System.Threading.ManualResetEvent(false);
			connection.LinkChanged += ConnectDetect;
			try
			{
				gatt.Timeout = supervisionTimeout * 10 + 500;
				// The whole connect, parameter-update and MTU sequence shares one budget. For
				// example, connectTimeout 5000 ms is stored as 50 and gives 6000 ms here.
				int millisecondsLeft = connectionAttemptTimeout * 100 + 1000;
				bool connectionUpdated = false;
				while (millisecondsLeft > 0)
				{
					DateTime t0 = DateTime.Now;
					if (!connection.IsConnected)
					{
						// Each retry asks the stack only for the time still left, rounded up to
						// 100 ms units. For example, 2350 ms left gives 24.
						cp.ConnectionAttemptTimeout = (ushort)(((millisecondsLeft + 99)) / 100);
						ConnectResponse.Reset();
						await connection.ConnectAsync(cp, false);
						// ConnectDetect sets this event on any link change, so the wait ends as
						// soon as the stack reports the link, or after the remaining budget.
						ConnectResponse.WaitOne(millisecondsLeft);
						// We need to wait 50 ms before we modify connection parameter due to spec problem
						await Task.Delay(75);
					}
					if (connection.IsConnected && !connectionUpdated)
					{
						bool wait = false;
						try
						{
							// A failed update is answered by disconnecting, so the next pass of
							// the loop connects again from scratch.
							await connection.ConnectionParametersUpdateAsync(cpu);
							connectionUpdated = true;
						}
						catch (IOException)
						{
							wait = true;
						}
						catch (InvalidOperationException)
						{
							// Connection most likely dropped, restart connection attempt
						}
						if (wait)
						{
							// Restart connection attempt if failed
							await Task.Delay(25);
							await connection.DisconnectAsync();
						}
					}
					// The machine reaches Unbonded only after both the parameter update and the
					// MTU exchange succeed; any failure loops until the budget runs out.
					if (connection.IsConnected & connectionUpdated)
					{
						bool wait = false;
						try
						{
							await gatt.ExchangeMtuAsync(maxMTU);
							fsm.Fire(Triggers.Connected);
							return;
						}
						catch (IOException)
						{
							wait = true;
						}
						catch (InvalidOperationException)
						{
							// Connection most likely dropped, restart connection attempt
						}
						if (wait)
						{
							// Restart connection attempt if failed
							await Task.Delay(25);
							await connection.DisconnectAsync();
						}
					}
					// The budget falls by the wall-clock time each pass takes, including connect
					// waits and delays.
					millisecondsLeft -= (int)(DateTime.Now - t0).TotalMilliseconds;
				}
				// A link left half set up when the budget runs out is torn down before the failure
				// is reported.
				if (connection.IsConnected)
				{
					await connection.DisconnectAsync();
				}
				throw new IOException("Could not establish connection");
			}
			finally
			{
				connection.LinkChanged -= ConnectDetect;
				gatt.Timeout = timeout;
			}
		}

		void ConnectDetect(object sender, LinkChangedEventArgs e)
		{
			if (ConnectResponse != null)
			{
				ConnectResponse.Set();
			}
		}

		List<Stopwatch> oldC = new List<Stopwatch>();

		/// <summary>
		/// Unsubscribes from notifications as far as the link allows, then records the time of this
		/// disconnect in oldC for ConnectTask's rate check.
		/// </summary>
		private async Task DisconnectTask()
		{
			if (fittingTransportSubscribed)
			{
				try
				{
					await fittingTransportOut.SubscribeAsync(GattClientConfiguration.NONE);
				}
				catch (IOException)
				{
					// One may encounter issues if link disconnects before subscription can be completed.
					// This is not an error (we anyway disconnect).
				}
			}
			if (fittingMessageSubscribed)
			{
				try
				{
					await fittingMsgOut.SubscribeAsync(GattClientConfiguration.NONE);
				}
				catch (IOException)
				{
					// One may encounter issues if link disconnects before subscription can be completed.
					// This is not an error (we anyway disconnect).
				}
			}

			lock (oldC)
			{
				oldC.Add(new Stopwatch());
				oldC.Last().Start();
			}
			await connection.DisconnectAsync();
		}

		/// <summary>
		/// Announces the device type to the bonding service when that service and characteristic
		/// exist, then pairs. If MITM bonding is refused as unsupported, the stored bond is deleted
		/// and plain bonding is tried. Other SecurityExceptions propagate without changing state,
		/// while IOException fires Failed.
		/// </summary>
		private async Task BondTask()
		{
			ValidateState(States.Connected);

			IList<IGattService> services = await gatt.GetPrimaryServicesAsync(bondingServiceUUID);
			if (services.Count > 0)
			{
				var chars = await services[0].GetCharacteristicsAsync();
				IGattCharacteristic deviceTypeInput = chars.FirstOrDefault((c) => { return c.Uuid == bondingDeviceTypeInputUUID; });

				if (deviceTypeInput != null)
				{
					await deviceTypeInput.WriteWithoutResponseAsync(new byte[] { deviceTypeDongle });
				}
			}
			try
			{
				try
				{
					await connection.SecureAsync(SecurityType.MITM_BONDING);
					fsm.Fire(Triggers.Bonded);
					return;
				}
				catch (SecurityException exception)
				{
					if (exception.Cause != SecurityException.SecurityCause.PAIRING_NOT_SUPPORTED)
					{
						throw;
					}
					connection.DeleteBonding();
				}
				await connection.SecureAsync(SecurityType.BONDING);
				fsm.Fire(Triggers.Bonded);
			}
			catch (IOException e)
			{
				fsm.Fire(exceptionTrigger, e);
				throw;
			}
		}

		/// <summary>
		/// Runs a two-way challenge. The client sends 16 random bytes, and the device answers with
		/// its own challenge as a group 2, opcode 1 indication, which the handler signs with
		/// CryptoGenerate. The device's reply to the client challenge is then checked with
		/// CryptoCompare. Scanning is paused for the whole exchange and resumed in finally.
		/// </summary>
		private async Task AuthenticateTask()
		{
			ValidateState(States.Connected);
			try
			{
				await Identify();
				CheckFittingMessageVersion();

				byte[] clientChallenge = new byte[16];
				using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
				{
					rng.GetBytes(clientChallenge);
				}
				byte[] serverChallenge = new byte[16];

				await bleFittingDevice.PauseScanning();

				TaskCompletionSource<bool> serverTcs = new TaskCompletionSource<bool>();
				FittingMsgDelegate handler = async (type, group, opcode, args) =>
				{
					if (type == FittingMsgType.IND && group == 2 && opcode == 1)
					{
						// The indication must carry the same key index followed by a 16-byte
						// server challenge; anything else fails the exchange with
						// CRYPTOGRAPHIC_MISMATCH.
						if (args.Length >= 17 && args[0] == keyIndex)
						{
							try
							{
								Array.Copy(args, 1, serverChallenge, 0, 16);
								byte[] encrypted = bleFittingDevice.CryptoGenerate(keyIndex, clientChallenge, serverChallenge);
								// Reply layout: header with type bits 100 and the same group, the
								// opcode, the key index, then 16 generated bytes.
								byte[] response = new byte[19];
								response[0] = (byte)(0x80 | group);
								response[1] = opcode;
								response[2] = keyIndex;
								Array.Copy(encrypted, 0, response, 3, 16);
								await fittingMsgIn.WriteWithoutResponseAsync(response);
								serverTcs.TrySetResult(true);
							}
							catch (Exception e)
							{
								serverTcs.TrySetException(e);
							}
						}
						else
						{
							serverTcs.TrySetException(new SecurityException("Invalid server challenge IND",
								SecurityException.SecurityCause.CRYPTOGRAPHIC_MISMATCH));
						}
					}
				};

				// The handler is attached before the client challenge is sent, since the device
				// may send its indication while the request is still outstanding.
				FittingMsgReceived += handler;

				CancellationTokenSource cts = new CancellationTokenSource();
				Task timeout = Task.Delay(2 * connection.SupervisionTimeout, cts.Token);

				Task cleanup = Task.WhenAny(serverTcs.Task, timeout).ContinueWith((antecedent) =>
				{
					FittingMsgReceived -= handler;
					if (antecedent.Result == serverTcs.Task)
					{
						cts.Cancel();
					}
					else
					{
						serverTcs.TrySetException(new IOException("No authentication challenge from HI"));
					}
				});

				byte[] clientChallengeReq = new byte[17];
				clientChallengeReq[0] = keyIndex;
				Array.Copy(clientChallenge, 0, clientChallengeReq, 1, 16);

				byte[] clientChallengeRsp = await FittingMsgReqRspInternal(2, 0, clientChallengeReq);

				if (clientChallengeRsp.Length < 17)
				{
					throw new SecurityException("Invalid client challenge RSP length",
						SecurityException.SecurityCause.CRYPTOGRAPHIC_MISMATCH);
				}

				// Both waits must finish before the check below, because CryptoCompare needs
				// serverChallenge, which the handler fills in.
				await cleanup;
				await serverTcs.Task;

				byte[] clientEncrypted = new byte[16];
				Array.Copy(clientChallengeRsp, 1, clientEncrypted, 0, 16);
				if ((clientChallengeRsp[0] != keyIndex) || 
					!bleFittingDevice.CryptoCompare(keyIndex, clientChallenge, serverChallenge, clientEncrypted))
				{
					throw new SecurityException("Invalid client challenge RSP",
						SecurityException.SecurityCause.CRYPTOGRAPHIC_MISMATCH);
				}
				fsm.Fire(Triggers.Authenticated);
			}
			catch (Exception e)
			{
				// Only security and I/O failures drop the link state; other exceptions, such as
				// InvalidOperationException from ValidateState, leave the state unchanged.
				if (e is SecurityException || e is IOException)
				{
					fsm.Fire(exceptionTrigger, e);
				}
				throw;
			}
			finally
			{
				await bleFittingDevice.ResumeScanning();
			}
		}

		/// <summary>
		/// Runs the task for the target state only when the machine is not already in that state.
		/// Afterwards the machine must be in the target state or InvalidOperationException is
		/// thrown. Asking for Bonded while unconnected fails inside BondTask's own check, because
		/// no step connects first.
		/// </summary>
		private async Task SetFittingStateAsync(FittingServiceState newState)
		{
			States fsmState = FsmStateFromFittingServiceState(newState);
			if (!fsm.IsInState(fsmState))
			{
				switch (newState)
				{
					case FittingServiceState.Disconnected:
						await DisconnectTask();
						break;
					case FittingServiceState.Connected:
						await ConnectTask();
						break;
					case FittingServiceState.Bonded:
						await BondTask();
						break;
					case FittingServiceState.Authenticated:
						await AuthenticateTask();
						break;
					default:
						break;
				}
			}
			ValidateState(fsmState);
		}

		/// <summary>
		/// Sends a request with zero type bits and waits for a RSP with the same group and opcode,
		/// returning its arguments. The wait is failed after twice connection.SupervisionTimeout
		/// milliseconds, or earlier by a disconnect through pendingReqRsp.
		/// </summary>
		private async Task<byte[]> FittingMsgReqRspInternal(byte group, byte opcode, byte[] request)
		{
			TaskCompletionSource<byte[]> tcs = new TaskCompletionSource<byte[]>();

			await Identify();
			CheckFittingMessageVersion();

			FittingMsgDelegate handler = (rspType, rspGroup, rspOpcode, args) =>
			{
				if (rspType == FittingMsgType.RSP && rspGroup == group && rspOpcode == opcode)
				{
					tcs.TrySetResult(args);
				}
			};

			CancellationTokenSource cts = new CancellationTokenSource();
			Task timeout = Task.Delay(2 * connection.SupervisionTimeout, cts.Token);

			Task cleanup = Task.WhenAny(tcs.Task, timeout).ContinueWith((antecedent) =>
			{
				FittingMsgReceived -= handler;
				if (antecedent.Result == tcs.Task)
				{
					cts.Cancel();
				}
				else
				{
					tcs.TrySetException(new IOException("No response from HI"));
				}
			});

			// Queued before the write so a link drop during the write or the wait fails this
			// request.
			pendingReqRsp.Enqueue(tcs);
			try
			{
				FittingMsgReceived += handler;

				byte[] request2 = new byte[request.Length + 2];
				request2[0] = (byte)(0x00 | group);
				request2[1] = opcode;
				Array.Copy(request, 0, request2, 2, request.Length);
				await fittingMsgIn.WriteWithoutResponseAsync(request2);

				await cleanup;
			}
			finally
			{
				// Empties the whole queue, not only this entry, once the wait is over.
				while (pendingReqRsp.Count > 0)
				{
					pendingReqRsp.Dequeue();
				}
			}
			return await tcs.Task;
		}

		///////////////////////////////////////// IBLEFittingService //////////////////////////////////////////

		public FittingServiceState State
		{
			// Checked from the innermost state outward, because an authenticated machine is also
			// in Bonded and Connected.
			get
			{
				if (fsm.IsInState(States.Authenticated))
				{
					return FittingServiceState.Authenticated;
				}
				else if (fsm.IsInState(States.Bonded))
				{
					return FittingServiceState.Bonded;
				}
				else if (fsm.IsInState(States.Connected))
				{
					return FittingServiceState.Connected;
				}
				else
				{
					return FittingServiceState.Disconnected;
				}
			}
		}

		void OnLinkChanged(object sender, LinkChangedEventArgs e)
		{
			if (!e.connected && waitResponse != null)
			{
				waitResponse.Set();
			}
		}

		ManualResetEvent waitResponse;

		/// <summary>
		/// Requires an authenticated link and asks the device, through the bonding service, to
		/// release it, then waits up to 2 s for the link to drop. Returns true only if it dropped,
		/// and false if it stayed up or the service or characteristic is absent. Whenever the write
		/// was attempted, the local bond is deleted.
		/// </summary>
		public async Task<bool> ReleaseAsync()
		{
			bool status = false;

			// Error handled by caller
			bleFittingDevice.CheckConnected();
			// Error handled by caller
			ValidateState(States.Authenticated); // Release only required in this state

			IList<IGattService> services = await gatt.GetPrimaryServicesAsync(bondingServiceUUID);
			if (services.Count > 0)
			{
				var chars = await services[0].GetCharacteristicsAsync();
				IGattCharacteristic deviceInfoAccess =
					chars.FirstOrDefault((c) => { return c.Uuid == bondingDeviceInfoAccessUUID; });

				if (deviceInfoAccess != null)
				{
					waitResponse = new ManualResetEvent(false);
					connection.LinkChanged += OnLinkChanged; // Monitor link to ensure release is effective
					try
					{

						await deviceInfoAccess.WriteWithoutResponseAsync(new byte[] { 2, 0xFF });
					}
					catch (Exception)
					{
						// We need to delete bonding if something has failed
						connection.LinkChanged -= OnLinkChanged; // Remove handler as we no longer need to monitor connection
						connection.DeleteBonding();
						throw;
					}
					waitResponse.WaitOne(2000); // wait for max 2 seconds for disconnect
					connection.LinkChanged -= OnLinkChanged; // Remove handler as we no longer need to monitor connection

					// Release is only considered successful if the current connection is terminated
					// If not we delete bonding to ensure that l2cap connection will fail
					// Close/destroy connection shall be done by retry/failed release handling by UI
					if (connection.IsConnected)
					{
						connection.DeleteBonding();
					}
					else
					{
						status = true;
					}
					connection.DeleteBonding();
				}
			}
			return status;
		}

		public async Task ConnectAsync(int connectTimeout, int linkTimeout, ushort connInterval)
		{
			using (TraceActivity("ConnectAsync"))
			{
				// Accepts 0 to 60000 ms to connect and 100 to 32000 ms of link supervision.
				if (connectTimeout < 0 || connectTimeout > 60000)
				{
					throw new ArgumentOutOfRangeException("connectTimeout");
				}

				if (linkTimeout < 100 || linkTimeout > 32000)
				{
					throw new ArgumentOutOfRangeException("linkTimeout");
				}

				IPersistentStore ps;
				if ((ps = bleFittingDevice.CosmosDevice.QueryInterface<IPersistentStore>()) != null)
				{
					ushort psCount;
					ps.GetPsFreeCount(out psCount);
					TraceInfo("PS free amount = {0}", psCount);
				}

				// Converts to controller units, rounding up. For example, 5000 ms gives 50 units
				// of 100 ms and 4000 ms gives 400 units of 10 ms.
				connectionAttemptTimeout = (ushort)((connectTimeout + 99) / 100);
				supervisionTimeout = (ushort)((linkTimeout + 9) / 10);
				defaultConnInterval = connInterval;

				// Error handled by caller
				bleFittingDevice.CheckConnected();
				await SetFittingStateAsync(FittingServiceState.Connected);

				if ((ps = bleFittingDevice.CosmosDevice.QueryInterface<IPersistentStore>()) != null)
				{
					ushort psCount;
					ps.GetPsFreeCount(out psCount);
					TraceInfo("Connected: PS free amount = {0}", psCount);
				}
			}
		}

		public async Task DisconnectAsync()
		{
			using (TraceActivity("ConnectAsync"))
			{
				// Error handled by caller
				bleFittingDevice.CheckConnected();
				await SetFittingStateAsync(FittingServiceState.Disconnected);

				IPersistentStore ps;
				if ((ps = bleFittingDevice.CosmosDevice.QueryInterface<IPersistentStore>()) != null)
				{
					ushort psCount;
					ps.GetPsFreeCount(out psCount);
					TraceInfo("PS free amount = {0}", psCount);
				}
			}
		}

		/// <summary>
		/// Reads the identifier through the cached characteristic when one has been discovered;
		/// otherwise reads it by UUID across the handle range 1 to 0xFFFF.
		/// </summary>
		public async Task<byte[]> GetHiIDAsync()
		{
			// Error handled by caller
			bleFittingDevice.CheckConnected();
			// Error handled by caller
			ValidateState(States.Connected); // Requirement for requesting HI ID (not 100% sure this is removable)

			// Error handled by caller

			if (xBLEHIId != null)
			{
				return await xBLEHIId.ReadLongAsync(false);
			}
			else
			{
				IList<Tuple<ushort, byte[]>> ids = await gatt.ReadByUuidAsync(1, 0xFFFF, xBLEHIIdUUID);
				if (ids.Count == 1)
				{
					// A value of exactly MTU - 4 bytes fills a Read By Type response and may be
					// cut short. For example, with MTU 239, a 235-byte value is continued with a
					// long read starting at offset 235 and the two parts are joined.
					if (ids[0].Item2.Length == (gatt.MTU - 4))
					{
						// Max amount of data in Read By Type Response, need to read more
						byte[] data = await gatt.ReadLongAsync(ids[0].Item1, (ushort)ids[0].Item2.Length, false);
						byte[] result = new byte[ids[0].Item2.Length + data.Length];
						Array.Copy(ids[0].Item2, result, ids[0].Item2.Length);
						Array.Copy(data, 0, result, ids[0].Item2.Length, data.Length);
						return result;
					}
					else
					{
						return ids[0].Item2;
					}
				}
				else
				{
					throw new IOException("Device not supported");
				}
			}
		}

		/// <summary>
		/// Only the call order is fixed under the lock. Each call's internal task is chained after
		/// the previous one with ContinueWith, so it also runs when the earlier exchange failed.
		/// </summary>
		public async Task<byte[]> SendReceiveAsync(byte[] data)
		{
			if (data.Length == 0)
			{
				throw new ArgumentException("Empty array is not valid");
			}
			bleFittingDevice.CheckConnected();
			ValidateState(States.Connected);
			Task<byte[]> t;
			lock (fittingTransportLock)
			{
				if (lastSendReceive == null)
				{
					lastSendReceive = SendReceiveInternal(data);
				}
				else
				{
					lastSendReceive = lastSendReceive.ContinueWith(async (task) => { return await SendReceiveInternal(data); }).Unwrap();
				}
				t = lastSendReceive;
			}
			return await t;
		}

		/// <summary>
		/// Requires identification with transport version 1 or higher, exchanged capabilities and
		/// authentication. It then sends the payload and waits for the reassembled reply in
		/// receiveOp, for up to 500 ms plus twice connection.SupervisionTimeout.
		/// </summary>
		private async Task<byte[]> SendReceiveInternal(byte[] data)
		{
			TaskCompletionSource<byte[]> tcs = new TaskCompletionSource<byte[]>();
			try
			{
				await Identify();
				CheckFittingTransportVersion();
				await ExchangeCapabilities();

				// The device's announced capability MTU, not the GATT MTU, limits the payload
				// size.
				if (data.Length > capabilities.mtu)
				{
					throw new ArgumentException("Length of fitting transport data exceeds MTU size");
				}

				await SetFittingStateAsync(FittingServiceState.Authenticated);
				await SubscribeTransport();

				// Any partial message left over from an earlier exchange is discarded before the
				// new request goes out.
				transportInput = null;

				receiveOp = tcs;

				int writeSize = gatt.MTU - 3; // Max write length without need of Prepare Write Requests
				// This equals data.Length / writeSize, the number of writes after the first. For
				// example, with MTU 239, writeSize is 236 and a 500-byte payload needs 2 more. The
				// first write carries the count and 235 bytes, followed by writes of 236 and 29
				// bytes.
				int remainingWrites = (data.Length - (writeSize - 1) + (writeSize - 1)) / writeSize; // Ceiling division

				// The count must fit in the single leading byte.
				if (remainingWrites > 255)
				{
					throw new ArgumentException("Array is too long");
				}

				byte[] request = new byte[Math.Min(writeSize, data.Length + 1)]; // Request is first write
				request[0] = (byte)remainingWrites;
				Array.Copy(data, 0, request, 1, request.Length - 1);
				await fittingTransportIn.WriteWithoutResponseAsync(request);

				for (int i = 0; i < remainingWrites; i++)
				{
					int offset = writeSize * (i + 1) - 1;
					request = new byte[Math.Min(writeSize, data.Length - offset)];
					Array.Copy(data, offset, request, 0, request.Length);
					await fittingTransportIn.WriteWithoutResponseAsync(request);
				}
			}
			catch (Exception e)
			{
				lock (fittingTransportLock)
				{
					// If this call still owns receiveOp, the error is handed to its task, which
					// the wait below then returns; otherwise the exception is rethrown directly.
					if (receiveOp == tcs)
					{
						receiveOp.TrySetException(e);
					}
					else
					{
						throw;
					}
				}
			}
			CancellationTokenSource cts = new CancellationTokenSource();
			Task timeout = Task.Delay(500 + 2 * connection.SupervisionTimeout, cts.Token);

			await Task.WhenAny(tcs.Task, timeout).ContinueWith((antecedent) =>
			{
				if (antecedent.Result == tcs.Task)
				{
					cts.Cancel();
				}
				else
				{
					lock (fittingTransportLock)
					{
						tcs.TrySetException(new IOException("No fitting transport notification received from HI"));
						// On timeout receiveOp is cleared so late notifications do not complete
						// this task.
						receiveOp = null;
					}
				}
			});
			return await tcs.Task;
		}

		public async Task<byte> GetProtocolVersionAsync()
		{
			bleFittingDevice.CheckConnected();
			ValidateState(States.Connected);
			await Identify();
			return protocolVersion;
		}

		public async Task SetBondedAsync()
		{
			bleFittingDevice.CheckConnected();
			await SetFittingStateAsync(FittingServiceState.Bonded);
		}

		/// <summary>
		/// The key index is stored before authenticating, so it is used by both challenges in
		/// AuthenticateTask.
		/// </summary>
		public async Task SetAuthenticatedAsync(byte keyIndex = 0)
		{
			bleFittingDevice.CheckConnected();
			this.keyIndex = keyIndex;
			await SetFittingStateAsync(FittingServiceState.Authenticated);
		}

		public async Task SendFittingMsgAsync(FittingMsgType type, byte group, byte opcode, byte[] args)
		{
			bleFittingDevice.CheckConnected();
			ValidateState(States.Connected);
			await Identify();
			CheckFittingMessageVersion();

			byte[] msg = new byte[args.Length + 2];
			// Packs the type into the top three bits and the group into the low five, mirroring
			// the decoding in fittingMsgOut_Notification; a group above 31 would overwrite type
			// bits.
			msg[0] = (byte)(((byte)type << 5) | group);
			msg[1] = opcode;
			Array.Copy(args, 0, msg, 2, args.Length);
			await fittingMsgIn.WriteWithoutResponseAsync(msg);
		}

		/// <summary>
		/// Raised from fittingMsgOut_Notification; the temporary reply handlers and the
		/// error-notification handler all listen here.
		/// </summary>
		public event FittingMsgDelegate FittingMsgReceived;

		public async Task<FittingServiceCapability> GetCapabilitiesAsync()
		{
			bleFittingDevice.CheckConnected();
			ValidateState(States.Connected);
			await ExchangeCapabilities();
			return capabilities;
		}
	}
}
