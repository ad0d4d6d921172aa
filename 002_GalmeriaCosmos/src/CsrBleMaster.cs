/*
 * Connects a BLE master interface to two Nautilus protocol objects, one for the BLE connection
 * layer and one for the GATT client, by sending their requests and routing their callbacks. Each
 * request that needs a confirmation works the same way: it subscribes a one-shot handler to a
 * private event and races a TaskCompletionSource against a timeout. If no confirmation arrives in
 * time, the task faults with IOException. Scanning, filter and local-address operations are
 * serialised through bleSemaphore. Callbacks go either to CsrBleConnection objects in connections,
 * keyed by permanent address when one is known and by current address otherwise, or to
 * CsrGattClient objects in gattClients, keyed by cid. Readiness lives in deviceStatus and
 * devRdySemaphore, and CheckExistingConnections must run before connection lookups so existing
 * links and capability limits are loaded first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Cosmos
{
	using Nautilus;

	[Export("BLEMaster", typeof(IBLEMaster2))]
	[Export("BLEMaster", typeof(ITransportChanged))]
	partial class CsrBleMaster : IBLEMaster2, ITransportChanged, IDisposable
	{
		/// <summary>
		/// Signatures of the private confirmation events that the awaiting request methods attach
		/// their one-shot handlers to.
		/// </summary>
		private delegate void SetScanParamsCfmEvent(byte Status);
		private delegate void ConfigureLocalAddressCfmEvent(byte Status, BLELocalAddress localAddress);
		private delegate void SetConnectionParametersCfmEvent(byte Status);

		/// <summary>
		/// Used as the trace source name for every trace call and trace scope in this class.
		/// </summary>
		const string ComponentName = "Galmeria.Cosmos.CsrBleMaster";

		/// <summary>
		/// Default current timeout period for protocols.
		/// </summary>
		internal static int Timeout { get { return (int)NautilusProtocol.TimeoutPeriod; } }

		//Static Methods
		[Conditional("TRACE")]
		void TraceState()
		{
		}

		/// <summary>
		/// Because of Conditional("TRACE"), calls to this method and the evaluation of their
		/// arguments are dropped when TRACE is not defined where they are called.
		/// </summary>
		[Conditional("TRACE")]
		static void TraceInfo(string format, params object[] args)
		{
			TraceService.Get(ComponentName).Information(0, format, args);
		}

		/// <summary>
		/// Also conditional on TRACE, so the warning is only written in builds that define it; the
		/// exceptions thrown next to these calls are raised either way.
		/// </summary>
		[Conditional("TRACE")]
		static void TraceWarn(string message)
		{
			TraceService.Get(ComponentName).Warning(0, message);
		}

		/// <summary>
		/// Not conditional, so a TraceActivity is created on every call; callers wrap it in using
		/// so the scope closes when the block exits.
		/// </summary>
		static TraceActivity TraceActivity(string message)
		{
			return new TraceActivity(ComponentName, message);
		}

		/// <summary>
		/// Also not conditional; wraps an await or blocking wait in a trace scope that ends when
		/// the using block exits.
		/// </summary>
		static TraceWaiter TraceWaiter(string message)
		{
			return new TraceWaiter(ComponentName, message);
		}

		//Construction and Destruction
		[ImportingConstructor]
		public CsrBleMaster(
			[Import] ICsrBleConnection connection,
			[Import] ICsrGattClient gatt,
			[Import("CsrBleConnection.Version")] Version bleConnectionVersion,
			[Import("CsrGattClient.Version")] Version gattClientVersion
			)
		{
			// The protocol objects are kept so requests can be sent later; every handler below is
			// attached for the life of this object and is never detached.
			bleConnectionProtocol = connection;
			gattClientProtocol = gatt;
			gatt.CsrGattClientReady += OnGattClientReady;

			// Configure our event handlers
			connection.CsrBleConnectionAdvertiseReport += OnAdvertiseReport;
			// The three confirmation handlers below only forward to private events, which the
			// matching request method subscribes to while it waits.
			connection.CsrBleConnectionSetScanParametersCfm += OnSetScanParamsCfm;
			connection.CsrBleConnectionConfigureLocalAddrCfm += OnConfigureLocalAddressCfm;
			connection.CsrBleConnectionBleSecurityCfm += OnBLEConnectionBleSecurityCfm;
			connection.CsrBleConnectionConnectionParametersUpdateInd += OnBLEConnectionConnectionParametersUpdateInd;
			connection.CsrBleConnectionIoCapabilityInd += OnBLEConnectionIoCapabilityInd;
			connection.CsrBleConnectionIoCapabilityReq += OnBLEConnectionIoCapabilityReq;
			connection.CsrBleConnectionSetConnectionParametersCfm += OnBLEConnectionSetConnectionParametersCfm;
			connection.CsrBleConnectionSimplePairingComplete += OnBLEConnectionSimplePairingComplete;
			connection.CsrBleConnectionConnectionParametersUpdateCfm += OnBLEConnectionUpdateConnectionParamsCfm;
			connection.CsrBleConnectionConnectionReadRssiCfm += OnBLECConnectionReadRssiCfm;
			connection.CsrBleConnectionAclOpenedInd += OnBLEConnectionAclOpenedInd;
			connection.CsrBleConnectionAclClosedInd += OnBLEConnectionAclClosedInd;
		
			// The scan-enable confirmation only sets CsrBleScanEnableCfm, which EnableScanning
			// waits on.
			connection.CsrBleConnectionScanEnableCfm += OnBLEConnectionSetCsrBleScanEnableCfm;
		
			// Each GATT client callback carries a cid and is passed on to the CsrGattClient
			// registered under that cid in gattClients.
			gatt.CsrGattClientCharacteristicDiscovered += OnGattClientCharacteristicDiscovered;
			gatt.CsrGattClientCharacteristicValueRead += OnGattClientCharacteristicValueRead;
			gatt.CsrGattClientCharacteristicValueReadLong += OnGattClientCharacteristicValueReadLong;
			gatt.CsrGattClientCharacteristicWritten += OnGattClientCharacteristicWritten;
			gatt.CsrGattClientConnected += OnGattClientClientConnected;
			gatt.CsrGattClientDescriptorDiscovered += OnGattClientDescriptorDiscovered;
			gatt.CsrGattClientDisconnected += OnGattClientDisconnected;
			gatt.CsrGattClientExchangeMtuRsp += OnGattClientExchangeMtuRsp;
			gatt.CsrGattClientIndication += OnGattClientIndication;
			gatt.CsrGattClientMultipleCharacteristicValueRead += OnGattClientMultipleCharacteristicValueRead;
			gatt.CsrGattClientNotification += OnGattClientNotification;
			gatt.CsrGattClientServiceDiscovered += OnGattClientServiceDiscovered;

			// Both versions are kept for later checks: gattClientVersion decides whether
			// capabilities can be queried.
			this.bleConnectionVersion = bleConnectionVersion;
			this.gattClientVersion = gattClientVersion;

			// For example, a module reporting 1.1.2 is rejected here, while 1.1.3 or later is
			// accepted; the event handlers are already attached when this throws.
			if (bleConnectionVersion < new Version(1, 1, 3))
			{
				throw new NotSupportedException("CsrBleConnection Nautilus module not compatible");
			}

			// Starts unsignalled; EnableScanning resets it before each request and waits for the
			// confirmation handler to set it.
			CsrBleScanEnableCfm = new ManualResetEvent(false);
			enableDevStatExp = true;
		}

		/// <summary>
		/// The finalizer runs the same cleanup as Dispose.
		/// </summary>
		~CsrBleMaster()
		{
			Dispose();
		}

		/// <summary>
		/// Each semaphore is disposed and set to null, so a second call, such as the finalizer
		/// after an explicit Dispose, skips the ones already released.
		/// </summary>
		public void Dispose()
		{
			if(bleSemaphore != null)
			{
				bleSemaphore.Dispose();
				bleSemaphore = null;
			}

			if(devRdySemaphore != null)
			{
				devRdySemaphore.Dispose();
				devRdySemaphore = null;
			}

			if(gattRequestSempahore != null)
			{
				gattRequestSempahore.Dispose();
				gattRequestSempahore = null;
			}

			if(connectionsSemaphore != null)
			{
				connectionsSemaphore.Dispose();
				connectionsSemaphore = null;
			}
		}


		//Properties
		private event SetScanParamsCfmEvent SetScanParamsCfm;
		/// <summary>
		/// Raised by OnConfigureLocalAddressCfm only when a subscriber exists and the address type
		/// is a defined BLELocalAddressType.
		/// </summary>
		private event ConfigureLocalAddressCfmEvent ConfigureLocalAddressCfm;
		private event SetConnectionParametersCfmEvent SetConnectionParametersCfm;

		internal enum SecureStatus : byte
		{
			Success = 0, /*!< Bonding successful or link key already stored*/
			PairingInProgress = 1, /*!< Pairing already in progress*/
			LinkKeyMissing = 2, /*!< Valid link key not available*/
			Failed = 3, /*!< Bonding failed*/

			// High secure status code is used when there is a spontaneous disconnect.
			Disconnect = 255 /*!< Connection disconnect without authentication*/
		}
		internal enum ConnectionStatus : byte
		{
			Success = 0,
			Failed = 1
		}

		/// <summary>
		/// Milliseconds that EnableScanning waits for a scan-enable confirmation when called from
		/// the scanning methods and Refresh.
		/// </summary>
		ushort scanCfmTimeOut = 3000;
		/// <summary>
		/// Held by EnableScanning so that resetting the confirmation event, sending the request and
		/// waiting are not interleaved with another call.
		/// </summary>
		Object padlockScanning = new object();
		internal enum DEVSTAT { DEV_READY, DEV_NOT_READY, DEV_STAT_UNKNOWN }
		/// <summary>
		/// Starts unknown; OnGattClientReady, IsGattClientReady and TransportChanged move it
		/// between the three states.
		/// </summary>
		internal DEVSTAT deviceStatus = DEVSTAT.DEV_STAT_UNKNOWN;
		/// <summary>
		/// Starts with no permits; a permit is released each time the status becomes DEV_READY, and
		/// WaitDeviceReady consumes it.
		/// </summary>
		SemaphoreSlim devRdySemaphore = new SemaphoreSlim(0);
		bool enableDevStatExp;
		/// <summary>
		/// One entry per remote device, keyed by its permanent address when one has been resolved
		/// and by its current address otherwise; guarded by lock(connections).
		/// </summary>
		Dictionary<BdAddr, CsrBleConnection> connections = new Dictionary<BdAddr, CsrBleConnection>();
		/// <summary>
		/// Maps a live GATT channel id to its client so the GATT callbacks can be routed to it;
		/// entries are added on connect and removed on disconnect or on a failed connect.
		/// </summary>
		Dictionary<ushort, CsrGattClient> gattClients = new Dictionary<ushort, CsrGattClient>();

		/// <summary>
		/// A count of one makes the holder the only caller issuing scanning, filter, local-address
		/// or capability commands at a time.
		/// </summary>
		internal SemaphoreSlim bleSemaphore = new SemaphoreSlim(1);

		ManualResetEvent CsrBleScanEnableCfm;
		/// <summary>
		/// Set while PauseScanning has stopped scanning, so that ResumeScanning knows to restart it
		/// with pausedScanningParams.
		/// </summary>
		bool scanningPaused = false;
		ScanningParams? pausedScanningParams = null;
		internal ICsrBleConnection bleConnectionProtocol = null;
		internal ICsrGattClient gattClientProtocol = null;

		/// <summary>
		/// Every filter accepted by the device since the last clear, kept so Refresh can re-add
		/// them after it has cleared the device's filters.
		/// </summary>
		List<Tuple<byte, UInt16, byte[]>> activeAdvReportFilters = new List<Tuple<byte, UInt16, byte[]>>();
		/// <summary>
		/// Parameters of the scan started by StartScanningAsync, or null when scanning is stopped;
		/// Refresh reapplies them when it finishes.
		/// </summary>
		internal ScanningParams? activeScanningParams = null;

		/// <summary>
		/// These defaults stay in use until a capability query replaces them; the query only runs
		/// when the GATT client version is 1.0.1 or later.
		/// </summary>
		internal byte maxPendingGattRequests = 1;
		internal byte maxConnectionCount = 2;
		/// <summary>
		/// Once true, CheckExistingConnections returns immediately, so the device's connection list
		/// is read only once.
		/// </summary>
		bool connectionsPopulated;
		/// <summary>
		/// Both semaphores stay null until CheckExistingConnections creates them;
		/// connectionsSemaphore counts free connection slots.
		/// </summary>
		internal SemaphoreSlim gattRequestSempahore = null;
		internal SemaphoreSlim connectionsSemaphore = null;
		/// <summary>
		/// Set after the first successful capability query, so MaxConnections and
		/// CheckExistingConnections do not query again.
		/// </summary>
		bool capabilitiesRequested = false;

		internal Version bleConnectionVersion = null;
		internal Version gattClientVersion = null;

		#region ITransportChanged Interface Implementation
		/// <summary>
		/// Called with state false when the transport goes away and with true when it returns.
		/// </summary>
		public void TransportChanged(object sender, bool state)
		{
			using (TraceActivity("TransportChanged"))
			{
				TraceState();
				TraceInfo("sender={0} state={1}", sender, state);
				// On loss, every GATT client is told its operation ended with status 0x14, and all
				// scanning and filter state is dropped; the connections dictionary itself is kept.
				if (!state)
				{
					deviceStatus = DEVSTAT.DEV_STAT_UNKNOWN;
					TraceInfo("Device removed or something like that.");
					// Iterates over a copy of the keys, so the loop stays valid even if the
					// callbacks below change gattClients.
					foreach (ushort cid in gattClients.Keys.ToArray())
					{
						CsrGattClient gattClient;
						if (gattClients.TryGetValue(cid, out gattClient))
						{
							if (gattClient.isPendingConnect)
							{
								TraceInfo("Generate connection failed event to catch the situation where the device is removed during a pending connection attempt.");
								// A pending connect is completed as failed, with a zeroed six-byte
								// address, so that its waiter is released.
								gattClient.OnConnected(cid, 0x14, 0, new byte[6], 0, 0);
							}
							else
							{
								TraceInfo("Generate a disconnected event to catch all pending GATT and connection-related operations on established connections.");
								// Established channels get a disconnect, which ends any operation
								// still waiting on them.
								gattClient.OnDisconnected(0x14);
							}
						}
					}
					// The activeScanningParams and activeAdvReportFilters cleared below match
					// state that is gone from the device, so Refresh and later pauses will not try
					// to restore it.
					gattClients.Clear();
					activeScanningParams = null;
					activeAdvReportFilters.Clear();
					return;
				}

				// On return of the transport, an unready device is marked DEV_NOT_READY and
				// queried at once, so a ready answer releases devRdySemaphore through
				// OnGattClientReady.
				if (deviceStatus != DEVSTAT.DEV_READY)
				{
					deviceStatus = DEVSTAT.DEV_NOT_READY;
					IsGattClientReady();
				}
			}
		}
		#endregion

		// Methods
		internal static void CheckNautilus(bool retval, string command)
		{
			// A false return from a protocol call means no response was received; it becomes an
			// IOException, so the caller fails at once.
			if (!retval)
			{
				TraceWarn("No Nautilus response to command " + command);
				throw new IOException("No Nautilus response to command " + command);
			}
		}

		/// <summary>
		/// Faults tcs instead of throwing, so the caller still reaches its await; the cleanup
		/// continuation then finishes early, because WhenAny sees the faulted task.
		/// </summary>
		internal static void CheckNautilusAsync<T>(bool retval, TaskCompletionSource<T> tcs, string command)
		{
			if (!retval)
			{
				TraceWarn("No Nautilus response to command " + command);
				tcs.TrySetException(new IOException("No Nautilus response to command " + command));
			}
		}

		/// <summary>
		/// Only the Public and Random type codes produce an address; any other code yields null,
		/// and every caller then skips the event.
		/// </summary>
		internal static BdAddr ToBdAddr(byte bdAddrType, byte[] bdAddr)
		{
			if (bdAddrType == (byte)BdAddrType.Public || bdAddrType == (byte)BdAddrType.Random)
			{
				return new BdAddr((bdAddrType == (byte)BdAddrType.Public) ? BdAddrType.Public : BdAddrType.Random, bdAddr);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Bounds are inclusive; for example, ScanWindow 0x0004 and 0x4000 pass, 0x0003 throws, and
		/// the message shows the bounds as four-digit hex.
		/// </summary>
		internal static void ValidateRange<T>(T arg, T min, T max, string paramName) where T : IComparable
		{
			if (arg.CompareTo(min) < 0 || arg.CompareTo(max) > 0)
			{
				//@f:off
				throw new ArgumentOutOfRangeException(
					string.Format(
						"{0} must be in the range 0x{1:X4} to 0x{2:X4}",
						paramName,
						min,
						max
					)
				);
				//@f:on
			}
		}

		/// <summary>
		/// Returns null for addresses that cannot be resolved, so callers fall back to the current
		/// address.
		/// </summary>
		internal BdAddr ResolveToPublic(BdAddr resolvableAddr)
		{
			// Only Random addresses whose first byte has its top two bits equal to 01 are sent for
			// resolution; for example, 0x5A & 0xC0 is 0x40 and is resolved, while 0xC3 gives 0xC0
			// and returns null.
			if (resolvableAddr.type != BdAddrType.Random || (resolvableAddr.bdAddr[0] & 0xC0) != 0x40)
			{
				return null;
			}
			byte status;
			byte[] publicAddress;
			CheckNautilus(bleConnectionProtocol.CsrBleConnectionGetPublicAddress(resolvableAddr.bdAddr, out status, out publicAddress), "CsrBleConnectionGetPublicAddress");

			// Here a status of 0 means no public address was returned; any other status accepts
			// publicAddress.
			if (status == 0)
			{
				return null;
			}

			return new BdAddr(BdAddrType.Public, publicAddress);
		}

		/// <summary>
		/// Moves the entry for this connection from its permanent-address key back to its current
		/// address, replacing any other entry already stored under that address.
		/// </summary>
		internal void UnResolve(CsrBleConnection connection)
		{
			lock (connections)
			{
				// If the connection is not stored under its permanent address, nothing is changed.
				if (connections.ContainsKey(connection.SlavePermanentAddress))
				{
					connections.Remove(connection.SlavePermanentAddress);
					if (connections.ContainsKey(connection.SlaveAddress))
					{
						connections.Remove(connection.SlaveAddress);
					}
					connections.Add(connection.SlaveAddress, connection);
				}
			}
		}

		#region "Low Level Setup"
		/// <summary>
		/// Validates the parameters, sends the request, and completes when the device confirms it;
		/// it faults if the device reports a non-zero status or does not answer within Timeout.
		/// </summary>
		internal async Task SetScanningParams(ScanningParams scanningParams, Int32? taskId)
		{
			using (TraceActivity(string.Format("(Task) SetScanningParams @{0}", taskId)))
			{
				TraceState();
				// Both values must be in the range 0x0004 to 0x4000, and the window may not exceed
				// the interval; for example, window 0x0010 with interval 0x0008 throws
				// ArgumentException.
				ValidateRange<int>(scanningParams.ScanWindow, 0x0004, 0x4000, "ScanWindow");
				ValidateRange<int>(scanningParams.ScanInterval, 0x0004, 0x4000, "ScanInterval");

				if (scanningParams.ScanWindow > scanningParams.ScanInterval)
				{
					throw new ArgumentException("Scanning parameter ScanWindow must be less than or equal to ScanInterval");
				}

				TaskCompletionSource<Boolean> tcs = new TaskCompletionSource<bool>();
				// Any non-zero confirmation status faults the task; TrySet calls are used because
				// the timeout path may complete it first.
				SetScanParamsCfmEvent handler = (byte Status) =>
				{
					using (TraceActivity("(Delegate) SetScanningParams:handler"))
					{
						if (Status != 0)
						{
							TraceWarn("SetScanParametersCfm status indicated fail, value = " + Status);
							tcs.TrySetException(new IOException("SetScanParametersCfm status indicated fail, value = " + Status));
						}
						else
						{
							TraceInfo("TrySetResult(true) tcs @" + tcs.Task.Id);
							tcs.TrySetResult(true);
						}
					}
				};
				// Subscribed before the request is sent, so a confirmation that arrives quickly is
				// not missed.
				this.SetScanParamsCfm += handler;

				// Cancel the Cfm response wait if a timeout occurs.
				CancellationTokenSource cts = new CancellationTokenSource();
				// Timeout converts NautilusProtocol.TimeoutPeriod to an int and is used here as
				// milliseconds.
				Task someTimeoutTask = Task.Delay(Timeout, cts.Token);

				/* Cancel the timeout wait as soon as we receive an event from the router
				 * (which could be success or failure) */
				//@f:off
				Task cleanup = Task.WhenAny(tcs.Task, someTimeoutTask).ContinueWith((antecedent) =>
				{
					using (TraceActivity(string.Format("(Task) SetScanningParams:cleanup @{0}", Task.CurrentId)))
					{
						// Runs once, whichever finishes first: the handler is always detached, and
						// when the delay won, the task is faulted with IOException.
						this.SetScanParamsCfm -= handler;
						// When the confirmation won, the delay is cancelled so its timer does not
						// keep running.
						if (antecedent.Result == tcs.Task)
						{
							cts.Cancel();
						}
						else
						{
							TraceWarn("No SetScanParametersCfm event received from BLE device");
							tcs.TrySetException(new IOException("No SetScanParametersCfm event received from BLE device"));
						}
					}
				});
				//@f:on

				CheckNautilusAsync(
					bleConnectionProtocol.CsrBleConnectionSetScanParametersReq(
						(byte)(scanningParams.EnableActiveScanning ? 1 : 0),
						(byte)scanningParams.OwnAddress,
						0, // Filter policy always accept all, for now.
						scanningParams.ScanInterval,
						scanningParams.ScanWindow
					), tcs, "CsrBleConnectionSetScanParametersReq"
				);

				// Waiting for cleanup first makes sure the handler is detached before the result
				// or the exception reaches the caller.
				using (TraceWaiter("Waiting for cleanup @" + cleanup.Id))
				{
					await cleanup;
				}

				// This rethrows any failure set by the handler, the timeout path or
				// CheckNautilusAsync.
				using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
				{
					await tcs.Task;
				}
			}
		}

		/// <summary>
		/// Works like SetScanningParams, with the connection request and its confirmation event.
		/// </summary>
		internal async Task SetConnectionParams(ConnectionParams connectionParams, Int32? taskId)
		{
			using (TraceActivity(string.Format("(Task) SetConnectionParams @{0}", taskId)))
			{
				TraceState();
				//@f:off
				ValidateRange<int>(connectionParams.ScanWindow, 0x0004, 0x4000, "ScanWindow");
				// Ranges checked here: scan window and interval 0x0004 to 0x4000, connection
				// intervals 0x0006 to 0x0C80, latency up to 0x01F3, supervision timeout 0x000A to
				// 0x0C80.
				ValidateRange<int>(connectionParams.ScanInterval, 0x0004, 0x4000, "ScanInterval");
				if (connectionParams.ScanWindow > connectionParams.ScanInterval)
				{
					throw new ArgumentException("Connection parameter ScanWindow must be less than or equal to ScanInterval");
				}

				// ConnectionAttemptTimeout, ConnLatencyMax and the supervision timeout minimum and
				// maximum are not range-checked here; the last two are only compared with each
				// other below.
				ValidateRange<int>(connectionParams.ConnIntervalMin, 0x0006, 0x0C80, "ConnIntervalMin");
				ValidateRange<int>(connectionParams.ConnIntervalMax, 0x0006, 0x0C80, "ConnIntervalMax");
				ValidateRange<int>(connectionParams.ConnLatency, 0x0000, 0x01F3, "ConnLatency");
				ValidateRange<int>(connectionParams.SupervisionTimeout, 0x000a, 0x0c80, "SupervisionTimeout");
				if (connectionParams.ConnIntervalMin > connectionParams.ConnIntervalMax)
				{
					throw new ArgumentException("Connection parameter ConnIntervalMin must be less than or equal to ConnIntervalMax");
				}
				if (connectionParams.SupervisionTimeoutMin > connectionParams.SupervisionTimeoutMax)
				{
					throw new ArgumentException("SupervisionTimeoutMin must be less than or equal to SupervisionTimeoutMax");
				}
				//@f:on

				TaskCompletionSource<Boolean> tcs = new TaskCompletionSource<bool>();

				SetConnectionParametersCfmEvent handler = (byte Status) =>
				{
					using (TraceActivity("(Delegate) SetConnectionParams:handler"))
					{
						if (Status != 0)
						{
							TraceWarn("SetConnectionParametersCfm status indicated fail, value = " + Status);
							tcs.TrySetException(new IOException("SetConnectionParametersCfm status indicated fail, value = " + Status));
						}
						else
						{
							TraceInfo("TrySetResult(true) tcs @" + tcs.Task.Id);
							tcs.TrySetResult(true);
						}
					}
				};

				// Cancel the Cfm response wait if a timeout occurs.
				CancellationTokenSource cts = new CancellationTokenSource();
				Task someTimeoutTask = Task.Delay(Timeout, cts.Token);
				// The handler is subscribed before the request is sent, so a confirmation cannot
				// arrive unobserved.
				this.SetConnectionParametersCfm += handler;

				/* Cancel the timeout wait as soon as we receive an event from the router
				 * (which could be success or failure) */

				//@f:off
				Task cleanup = Task.WhenAny(tcs.Task, someTimeoutTask).ContinueWith((antecedent) =>
				{
					using (TraceActivity(string.Format("(Task) SetConnectionParams:cleanup @{0}", Task.CurrentId)))
					{
						// Detaches the handler whichever task finished first; when the delay won,
						// the task is faulted with IOException.
						SetConnectionParametersCfm -= handler;
						if (antecedent.Result == tcs.Task)
						{
							TraceInfo("OK");
							cts.Cancel();
						}
						else
						{
							TraceWarn("No SetConnectionParametersCfm event received from BLE device");
							tcs.TrySetException(new IOException("No SetConnectionParametersCfm event received from BLE device"));
						}
					}
				});
				//@f:on

				CheckNautilusAsync(bleConnectionProtocol.CsrBleConnectionSetConnectionParametersReq(
				connectionParams.ScanInterval,
				connectionParams.ScanWindow,
				connectionParams.ConnIntervalMin,
				connectionParams.ConnIntervalMax,
				connectionParams.ConnLatency,
				connectionParams.SupervisionTimeout,
				connectionParams.ConnectionAttemptTimeout,
				connectionParams.ConnLatencyMax,
				connectionParams.SupervisionTimeoutMin,
				connectionParams.SupervisionTimeoutMax,
				(byte)connectionParams.OwnAddress), tcs, "CsrBleConnectionSetConnectionParametersReq");

				// Detaching finishes before the final result is observed, as in SetScanningParams.
				using (TraceWaiter("Waiting for cleanup @" + cleanup.Id))
				{
					await cleanup;
				}

				using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
				{
					await tcs.Task;
				}
			}
		}

		#endregion

		#region "Various events"
		/// <summary>
		/// RaiseEvent for LinkChanged.
		/// </summary>
		protected void OnLinkChanged(object sender, LinkChangedEventArgs e)
		{
			// Calls each subscriber on its own and drops its exception, so one failing subscriber
			// neither stops the others nor reaches the connection that raised the event.
			using(TraceActivity("(Delegate) OnLinkChanged"))
			{
				TraceState();
				if (this.LinkChanged != null)
				{
					foreach (var del in this.LinkChanged.GetInvocationList())
					{
						var specific = (EventHandler<LinkChangedEventArgs>)del;
						try
						{
							specific(sender, e);
						}
						catch (Exception)
						{
							//swallow
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates a CsrBleConnection for a device that is not yet connected and relays its
		/// LinkChanged through OnLinkChanged.
		/// </summary>
		private CsrBleConnection CreateConnection(BdAddr currentAddr, BdAddr permanentAddr)
		{
			CsrBleConnection connection = new CsrBleConnection(currentAddr, permanentAddr, this);
			connection.LinkChanged += OnLinkChanged;
			return connection;
		}

		/// <summary>
		/// Creates a connection object for a link that already exists on the device, passing its
		/// channel id.
		/// </summary>
		private CsrBleConnection CreateExistingConnection(BdAddr slaveAddr, BdAddr permanentAddr, ushort cid)
		{
			CsrBleConnection connection = new CsrBleConnection(slaveAddr, permanentAddr, this, cid);
			// Removing before adding leaves exactly one OnLinkChanged subscription from this
			// class, even if one was already attached.
			connection.LinkChanged -= OnLinkChanged;
			connection.LinkChanged += OnLinkChanged;
			return connection;
		}

		/// <summary>
		/// Loads, once, the links the device already holds and the capability limits, then creates
		/// the request and connection-slot semaphores.
		/// </summary>
		private void CheckExistingConnections()
		{
			// Runs before the lock, so the wait of up to five seconds does not hold the
			// connections lock.
			WaitDeviceReady();

			lock (connections)
			{
				// After the first run, later calls return here, so the semaphores are not created
				// again.
				if (connectionsPopulated)
				{
					return;
				}

				// The connections lock is taken before bleSemaphore; any other path taking both
				// must use the same order.
				bleSemaphore.Wait();
				try
				{
					byte[] currentConnections;
					// The reply holds nine bytes per link: two bytes of channel id (low byte
					// first), six address bytes and one address-type byte.
					CheckNautilus(gattClientProtocol.CsrGattClientGetConnections(out currentConnections), "CsrGattClientGetConnections");

					// Only GATT client versions 1.0.1 or later support the capability query; older
					// ones keep the defaults of 2 connections and 1 pending request.
					if (gattClientVersion >= new Version(1, 0, 1) && !capabilitiesRequested)
					{
						CheckNautilus(gattClientProtocol.CsrGattClientGetCapabilities(out maxConnectionCount, out maxPendingGattRequests), "CsrGattClientGetCapabilities");
						capabilitiesRequested = true;
						// The pending-request limit reported by the query is replaced with 1 here,
						// so gattRequestSempahore admits one request at a time.
						maxPendingGattRequests = 1;
					}

					gattRequestSempahore = new SemaphoreSlim(maxPendingGattRequests);
					// Starts with no free slots; the number of free slots is released after the
					// existing links are counted.
					connectionsSemaphore = new SemaphoreSlim(0, maxConnectionCount);

					// Reads only whole nine-byte records and stops when maxConnectionCount
					// connections are known; for example, a 20-byte reply yields records at 0 and
					// 9, and the last two bytes are ignored.
					for (int i = 0; i <= (currentConnections.Length - 9) && connections.Count < maxConnectionCount; i += 9)
					{
						// The channel id is read low byte first; bytes 0x41 and 0x00 give cid
						// 0x0041.
						ushort cid = (ushort)(currentConnections[i] | (currentConnections[i + 1] << 8));
						byte[] addr = new byte[6];
						Array.Copy(currentConnections, i + 2, addr, 0, 6);
						// A type byte of 0 means Public; any other value is treated as Random.
						BdAddr currentAddress = new BdAddr((currentConnections[i + 8] == 0) ? BdAddrType.Public : BdAddrType.Random, addr);
						// The entry is keyed by the resolved public address when there is one,
						// matching the key used by GetConnection.
						BdAddr permanentAddress = ResolveToPublic(currentAddress);
						BdAddr index = permanentAddress ?? currentAddress;

						CsrBleConnection connection = null;
						if (!connections.TryGetValue(index, out connection))
						{
							connection = CreateExistingConnection(currentAddress, permanentAddress, cid);
							connections.Add(index, connection);
						}

						// The GATT client of the connection is registered under the link's cid, so
						// GATT callbacks for that link reach it.
						if (!gattClients.ContainsKey(cid))
						{
							gattClients.Add(cid, connection.Gatt as CsrGattClient);
						}

					}

					connectionsPopulated = true;
					// Releases the free slots; for example, with a maximum of 2 and 1 existing
					// link, one permit is released and CurrentConnections reports 1.
					if (maxConnectionCount > connections.Count)
					{
						connectionsSemaphore.Release(maxConnectionCount - connections.Count);
					}

				}
				finally
				{
					bleSemaphore.Release();
				}
			}
		}

		/// <summary>
		/// Scans briefly for a device with a matching permanent or current address and returns the
		/// current address from the first matching report, or null on timeout; it then restores the
		/// subscribers, filters and scan parameters.
		/// </summary>
		internal async Task<BdAddr> Refresh(BdAddr permanentAddr, BdAddr currentAddress, int timeout, ushort scanWindow, ushort scanInterval)
		{
			using(TraceActivity(string.Format("(Task) Refresh @{0}", Task.CurrentId)))
			{
				Delegate[] handlers = null;
				Exception exception = null;
				try
				{
					TraceState();
					// The current AdvertiseInd subscribers are saved and removed, so they do not
					// see reports during the refresh scan; the finally block adds them back.
					handlers = (this.AdvertiseInd == null) ? null : this.AdvertiseInd.GetInvocationList();
					this.AdvertiseInd = null;
					
					TaskCompletionSource<BdAddr> tcs = new TaskCompletionSource<BdAddr>();
					CancellationTokenSource cts = new CancellationTokenSource();
			
					EventHandler<AdvertiseEventArgs> handler = (object sender, AdvertiseEventArgs args) => {
						using(TraceActivity("(Delegate) Refresh:handler")) {
					// A report matches on either address; with both inputs null it never matches,
					// and the method returns null once the timeout ends.
					if((permanentAddr != null && args.permanentAddress == permanentAddr) || (currentAddress != null && args.currentAddress == currentAddress))
					{
						TraceInfo("TrySetResult(" + args.currentAddress + ") tcs @" + tcs.Task.Id);
						tcs.TrySetResult(args.currentAddress);
					}
				}};
				// This handler is then the only AdvertiseInd subscriber.
				this.AdvertiseInd += handler;
				// Unlike the confirmation waits, this timeout comes from the caller, in
				// milliseconds.
				Task someTimeoutTask = Task.Delay(timeout, cts.Token);
				//@f:off
				Task cleanup = Task.WhenAny(tcs.Task, someTimeoutTask).ContinueWith((antecedent) => {
					using(TraceActivity(string.Format("(Task) Refresh:cleanup @{0}", Task.CurrentId))) {
						// Clears AdvertiseInd completely, which removes the refresh handler and
						// anything subscribed during the scan.
						this.AdvertiseInd = null;
						if (antecedent.Result == tcs.Task)
						{
					cts.Cancel();
				}
				//@f:on
				else
				{
					TraceInfo("TrySetResult(null) tcs @" + tcs.Task.Id);
					// A timeout is not an error here: the task completes with null.
					tcs.TrySetResult(null);
							}
						}
					});

					// The device's filters are cleared so that reports from any device reach the
					// handler; activeAdvReportFilters is kept so the filters can be re-added
					// afterwards.
					CheckNautilus(bleConnectionProtocol.CsrBleConnectionClearAdvertisingReportFilter(), "CsrBleConnectionClearAdvertisingReportFilter");

					// Restore the functionality of our advertising filter
					await SetScanningParams(
						new ScanningParams()
						{
							EnableActiveScanning = false,
							OwnAddress = BdAddrType.Public,
							ScanInterval = scanInterval,
							ScanWindow = scanWindow
						}, Task.CurrentId
					);
					// Scanning is turned on only after the passive scan parameters are set; the
					// call blocks until the device confirms it or scanCfmTimeOut passes.
					EnableScanning(true, this.scanCfmTimeOut);

					using(TraceWaiter("Waiting for cleanup @" + cleanup.Id)) {
						await cleanup;
					}

					//@f:off
					this.EnableScanning(false, scanCfmTimeOut);
					using(TraceWaiter("Waiting for tcs @" + tcs.Task.Id)) {
						// Scanning is already turned off at this point; when both addresses are
						// null, the method returns null without reading the task.
						BdAddr retVal = (permanentAddr != null || currentAddress != null) ? await tcs.Task : null;

						return retVal;
					}
					//@f:on
				}
				catch(Exception tmpException)
				{
					exception = tmpException;
					throw;
				}
				finally
				{
					// This runs on success and on failure, so the saved subscribers are always put
					// back.
					if(handlers != null)
					{
						foreach(var del in handlers)
						{
							this.AdvertiseInd += (EventHandler<AdvertiseEventArgs>)del;
						}
					}

					try
					{
						// Re-adds every recorded filter; a non-zero status stops the restore with
						// InvalidOperationException.
						foreach (var tuple in this.activeAdvReportFilters)
						{
							byte status;
							CheckNautilus(bleConnectionProtocol.CsrBleConnectionAddAdvertisingReportFilter(tuple.Item1, tuple.Item2, tuple.Item3, out status), "CsrBleConnectionAddAdvertisingReportFilter");
							if (status != 0)
							{
								throw new InvalidOperationException("Could not add advertising filter");
							}
						}

						// Reapplies only the recorded scan parameters; whether scanning is enabled
						// is left as the refresh scan set it.
						if (this.activeScanningParams != null)
						{
							await SetScanningParams(this.activeScanningParams.Value, Task.CurrentId);
						}

					}
					// We will not allow additional exceptions to swallow the root cause exception.
					catch
					{
						// If restoring fails after the main part already failed, the first
						// exception is rethrown, so the restore failure does not hide it.
						if(exception != null)
						{
							throw exception;
						}

						throw;
					}
				}
			}
		}
		#endregion

		#region IBLEMaster Interface Implementation
		/// <summary>
		/// Turns scanning on or off and blocks until the device confirms; throws IOException when
		/// no confirmation arrives within timeout milliseconds.
		/// </summary>
		public void EnableScanning(bool on, Int32 timeout)
		{
			lock (padlockScanning)
			{
				// The event is reset before the request, so a confirmation left over from an
				// earlier call cannot satisfy this wait.
				CsrBleScanEnableCfm.Reset();
				if (on)
				{
					// A failed send is retried once after 100 ms; if the retry also fails, its
					// exception leaves the method while the lock is released.
					try
					{
						CheckNautilus(bleConnectionProtocol.CsrBleConnectionScanEnable(1), "CsrBleConnectionScanEnable on");
					}
					catch (Exception){
						Thread.Sleep(100);
						CheckNautilus(bleConnectionProtocol.CsrBleConnectionScanEnable(1), "CsrBleConnectionScanEnable on");
					}
				}
				else
				{
					try{
						CheckNautilus(bleConnectionProtocol.CsrBleConnectionScanEnable(0), "CsrBleConnectionScanEnable off");
					}
					catch (Exception){
						Thread.Sleep(100);
						CheckNautilus(bleConnectionProtocol.CsrBleConnectionScanEnable(0), "CsrBleConnectionScanEnable off");
					}
				}
				// Any confirmation sets the event whatever its status, so only a missing
				// confirmation counts as a failure.
				if (CsrBleScanEnableCfm.WaitOne(timeout))
				{
					return;
				}
			}
			// Thrown after the lock is released, once the wait has timed out.
			throw new IOException("No scan enable cfm received");
		}

		/// <summary>
		/// Pausing only happens when scanning is active and not already paused; the current
		/// parameters are kept for ResumeScanning.
		/// </summary>
		public async Task PauseScanning()
		{
			if (activeScanningParams != null && scanningPaused == false)
			{
				scanningPaused = true;
				pausedScanningParams = activeScanningParams;
				await StopScanningAsync();
				// StopScanningAsync clears scanningPaused as it finishes, so it is set again here
				// to keep the paused state.
				scanningPaused = true;
			}
		}

		/// <summary>
		/// Does nothing unless a pause is in effect; pausedScanningParams is not cleared, and
		/// StartScanningAsync clears scanningPaused.
		/// </summary>
		public async Task ResumeScanning()
		{
			if (pausedScanningParams != null && scanningPaused == true)
			{
				scanningPaused = false;
				await StartScanningAsync(pausedScanningParams.Value);
			}
		}

		/// <summary>
		/// Holds bleSemaphore while setting the parameters and enabling scanning; the semaphore is
		/// released even when either step throws.
		/// </summary>
		async public Task StartScanningAsync(ScanningParams scanningParams)
		{
			using (TraceActivity(string.Format("(Task) StartScanningAsync @{0}", Task.CurrentId)))
			{
				TraceState();

				using (TraceWaiter("bleSemaphore.WaitAsync()"))
				{
					await bleSemaphore.WaitAsync();
				}

				// Always succeed blocking
				try
				{
					await SetScanningParams(scanningParams, Task.CurrentId);
					EnableScanning(true, scanCfmTimeOut);
					// Recorded only after both steps succeed, so a failed start leaves the
					// previous value in place.
					this.activeScanningParams = scanningParams;
				}
				finally
				{
					TraceInfo("bleSemaphore.Release()");
					bleSemaphore.Release();
				}
			}

			// Any direct start cancels a pending pause, so a later ResumeScanning does nothing.
			scanningPaused = false;
		}

		/// <summary>
		/// Disables scanning under bleSemaphore and clears activeScanningParams, so Refresh will
		/// not reapply them.
		/// </summary>
		public async Task StopScanningAsync()
		{
			using (TraceActivity(string.Format("(Task) StopScanningAsync @{0}", Task.CurrentId)))
			{
				TraceState();

				using (TraceWaiter("bleSemaphore.WaitAsync()"))
				{
					await bleSemaphore.WaitAsync();
				}

				// Always succeed blocking
				try
				{
					EnableScanning(false, scanCfmTimeOut);
					this.activeScanningParams = null;
				}
				finally
				{
					TraceInfo("bleSemaphore.Release();");
					bleSemaphore.Release();
				}
			}

			scanningPaused = false;
		}

		/// <summary>
		/// Sends a local address configuration under bleSemaphore and returns the address the
		/// device reports in its confirmation, which is not necessarily the one that was requested.
		/// </summary>
		public async Task<BLELocalAddress> SetLocalAddressAsync(BLELocalAddress address)
		{
			using(TraceActivity(string.Format("(Task) SetLocalAddressAsync @{0}", Task.CurrentId)))
			{
				TraceState();
				using (TraceWaiter("bleSemaphore.WaitAsync()"))
				{
					await bleSemaphore.WaitAsync();
				}

				try
				{
					//@f:off
					if (address.bdAddr == null)
					{
						// A Static address needs explicit bytes; other types without an address
						// get a six-byte zeroed public address, so the request always has one to
						// send.
						if (address.type == BLELocalAddressType.Static)
						{
							throw new ArgumentException("Static address must be specified");
						}
						address.bdAddr = new BdAddr(BdAddrType.Public, new byte[6]);
					}

					TaskCompletionSource<BLELocalAddress> tcs = new TaskCompletionSource<BLELocalAddress>();
					// A non-zero status faults the task; otherwise the task completes with the
					// address built by OnConfigureLocalAddressCfm.
					ConfigureLocalAddressCfmEvent handler = (byte Status, BLELocalAddress localAddress) => {
						using (TraceActivity("(Delegate) SetLocalAddressAsync:handler"))
						{
						if (Status != 0)
						{
							TraceWarn("ConfigureLocalAddrCfm status indicated fail, value = " + Status);
							tcs.TrySetException(new IOException("ConfigureLocalAddrCfm status indicated fail, value = " + Status));
							}
						else {
							TraceInfo("TrySetResult(" + localAddress + ") tcs @" + tcs.Task.Id);
							tcs.TrySetResult(localAddress);
					}
				}};

				// Cancel the Cfm response wait if a timeout occurs.
				CancellationTokenSource cts = new CancellationTokenSource();
				Task someTimeoutTask = Task.Delay(Timeout, cts.Token);


				// Subscribed before the request is sent; the cleanup below detaches it and faults
				// the task on timeout.
				this.ConfigureLocalAddressCfm += handler;

				// Cancel the timeout wait as soon as we receive an event from the router (which could be success or failure)
				Task cleanup = Task.WhenAny(tcs.Task, someTimeoutTask).ContinueWith((antecedent) =>
				{
					using(TraceActivity(string.Format("(Task) SetLocalAddressAsync:cleanup @{0}", Task.CurrentId))) {
						ConfigureLocalAddressCfm -= handler;
						if(antecedent.Result == tcs.Task)
						{
					cts.Cancel();
				}
				else
				{
					TraceWarn("No ConfigureLocalAddrCfm event received from BLE device");
					tcs.TrySetException(new IOException("No ConfigureLocalAddrCfm event received from BLE device"));
						}
					}
				});
				//@f:on

				CheckNautilusAsync(bleConnectionProtocol.CsrBleConnectionConfigureLocalAddrReq((byte)address.type, (byte)address.bdAddr.type, address.bdAddr.bdAddr), tcs, "CsrBleConnectionConfigureLocalAddrReq");

				using(TraceWaiter("Waiting for cleanup @" + cleanup.Id)) {
					await cleanup;
				}

				using(TraceWaiter("Waiting for tcs @" + tcs.Task.Id)) {
					// Awaited inside the try, so bleSemaphore is held until the device has
					// answered or the wait has timed out.
					return await tcs.Task;
				}
			}
				finally
				{
					TraceInfo("bleSemaphore.Release()");
					bleSemaphore.Release();
				}
			}
		}

		public event EventHandler<AdvertiseEventArgs> AdvertiseInd;

		/// <summary>
		/// Adds one filter on the device and records it for Refresh; the pattern may be at most 31
		/// bytes, and a 32-byte pattern throws before the semaphore is taken.
		/// </summary>
		public async Task AddAdvReportFilterAsync(byte adType, UInt16 interval, byte[] pattern)
		{
			using(TraceActivity(string.Format("(Task) AddAdvReportFilterAsync @{0}", Task.CurrentId)))
			{
				TraceState();
				if (pattern.Length > 31)
				{
					throw new ArgumentOutOfRangeException("pattern must be an array no longer than 31 bytes");
				}

				using(TraceWaiter("bleSemaphore.WaitAsync()")) {
					await bleSemaphore.WaitAsync();
				}
				try
				{
					// Starts as a failure value, so the filter counts as added only when the
					// device reports 0.
					byte Status = 1;// fail by default

					CheckNautilus(bleConnectionProtocol.CsrBleConnectionAddAdvertisingReportFilter(adType, interval, pattern, out Status), "CsrBleConnectionAddAdvertisingReportFilter");

					if (Status != 0)
					{
						throw new InvalidOperationException("Could not add advertising filter");
					}

					// Recorded only when the device has accepted it.
					activeAdvReportFilters.Add(new Tuple<byte, UInt16, byte[]>(adType, interval, pattern));
				}
				finally
				{
					TraceInfo("bleSemaphore.Release()");
					bleSemaphore.Release();
				}
			}
		}

		/// <summary>
		/// Clears the filters on the device and then the local record, so Refresh stops restoring
		/// them.
		/// </summary>
		public async Task ClearAdvReportFilterAsync()
		{
			using (TraceActivity(string.Format("(Task) ClearAdvReportFilterAsync @{0}", Task.CurrentId)))
			{
				TraceState();
				using (TraceWaiter("bleSemaphore.WaitAsync()"))
				{
					await bleSemaphore.WaitAsync();
				}
				try
				{
					CheckNautilus(
						bleConnectionProtocol.CsrBleConnectionClearAdvertisingReportFilter(),
						"CsrBleConnectionClearAdvertisingReportFilter"
					);
					// Reached only when the device answered, so the record and the device stay in
					// step.
					activeAdvReportFilters.Clear();
				}
				finally
				{
					TraceInfo("bleSemaphore.Release()");
					bleSemaphore.Release();
				}
			}
		}

		public event EventHandler<LinkChangedEventArgs> LinkChanged;

		/// <summary>
		/// Returns the one connection object for a device, creating and storing it on first use;
		/// lookups try the given address, then its resolved public address.
		/// </summary>
		public IBLEConnection GetConnection(BdAddr bdAddr)
		{
			if (bdAddr == null)
			{
				throw new ArgumentNullException("bdAddr is null");
			}

			CsrBleConnection connection = null;

			CheckExistingConnections();

			lock (connections)
			{
				// A hit on the address as given wins even when the device also has a permanent
				// address.
				if (!connections.TryGetValue(bdAddr, out connection))
				{
					// This resolution request is sent while the connections lock is held.
					BdAddr permanentAddress = ResolveToPublic(bdAddr);
					if (permanentAddress == null || !connections.TryGetValue(permanentAddress, out connection))
					{
						connection = CreateConnection(bdAddr, permanentAddress);
						// The new entry is keyed by the permanent address when it resolved, so
						// later lookups by the random or the public address find the same object.
						BdAddr index = connection.SlavePermanentAddress ?? connection.SlaveAddress;
						connections.Add(index, connection);
					}
				}

			}

			return connection;
		}

		/// <summary>
		/// Returns a copy taken under the lock, so callers can iterate it while connections change.
		/// </summary>
		public IEnumerable<IBLEConnection> GetConnections()
		{
			CheckExistingConnections();
			CsrBleConnection[] connectionCopy;

			lock (connections)
			{
				connectionCopy = new CsrBleConnection[connections.Count];
				connections.Values.CopyTo(connectionCopy, 0);
			}

			return connectionCopy;
		}

		/// <summary>
		/// Queries the capabilities once, under bleSemaphore, when the GATT client version is 1.0.1
		/// or later; otherwise returns the stored value, which is 2 by default.
		/// </summary>
		public int MaxConnections
		{
			get
			{
				//@f:off
				if (gattClientVersion >= new Version(1, 0, 1) && !capabilitiesRequested)
				{
					bleSemaphore.Wait();
					try
					{
						WaitDeviceReady();

						// Unlike CheckExistingConnections, this path keeps the pending-request
						// limit the device reported.
						CheckNautilus(gattClientProtocol.CsrGattClientGetCapabilities(out maxConnectionCount, out maxPendingGattRequests), "CsrGattClientGetCapabilities");
						capabilitiesRequested = true;
					}
					finally
					{
						bleSemaphore.Release();
					}
				}
				return maxConnectionCount;
				//@f:on
			}
		}

		/// <summary>
		/// Taken as the maximum minus the free slots in connectionsSemaphore.
		/// </summary>
		public int CurrentConnections
		{
			get
			{
				// Before CheckExistingConnections has created the semaphore, count equals the
				// maximum, so the result is 0.
				int count = maxConnectionCount;
				if (connectionsSemaphore != null)
				{
					count = connectionsSemaphore.CurrentCount;
				}
				// For example, a maximum of 2 with one free slot gives 1.
				return maxConnectionCount - count;
			}
		}

		/// <summary>
		/// Tries each reset step, collects failures instead of stopping, and returns false if any
		/// step failed; the exceptions themselves are not rethrown.
		/// </summary>
		public async Task<Boolean> ResetAsync()
		{
			using(TraceActivity(string.Format("(Task) ResetAsync @{0}", Task.CurrentId)))
			{
				ConcurrentQueue<Exception> exceptions = new ConcurrentQueue<Exception>();
				TraceState();

				// If stopping scanning throws, clearing the filters is skipped, because both steps
				// share this try.
				try
				{
					await StopScanningAsync();
					await Task.Delay(30);
					await ClearAdvReportFilterAsync();
					await Task.Delay(30);
				}
				catch (Exception e)
				{
					exceptions.Enqueue(e);
				}

				// GetConnections runs CheckExistingConnections first, so links already on the
				// device are included and disconnected.
				var allConnections = this.GetConnections();
				foreach (IBLEConnection connection in allConnections)
				{
					try
					{
						await connection.DisconnectAsync();
					}
					catch (Exception e)
					{
						exceptions.Enqueue(e);
					}
				}

				// The dictionary is cleared and the slot semaphore is rebuilt with all slots free;
				// connectionsPopulated stays true, so existing links are not read again.
				lock (connections)
				{
					connections.Clear();
					connectionsSemaphore = new SemaphoreSlim(0, maxConnectionCount);
					connectionsSemaphore.Release(maxConnectionCount);
				}

				if (exceptions.Count > 0)
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region "Bluetooth events"
		/// <summary>
		/// Forwards the confirmation to whichever SetScanningParams call is waiting; with none
		/// waiting, it is dropped.
		/// </summary>
		void OnSetScanParamsCfm(byte Status)
		{
			using (TraceActivity("(Delegate) OnSetScanParamsCfm"))
			{
				TraceState();
				TraceInfo("Status={0}", Status);
				if (this.SetScanParamsCfm != null)
				{
					this.SetScanParamsCfm(Status);
				}
			}
		}


		/// <summary>
		/// Turns a raw advertising report into AdvertiseEventArgs and raises AdvertiseInd; the Data
		/// bytes are passed on unchanged.
		/// </summary>
		void OnAdvertiseReport(byte NumReports, byte EventType, byte CurrentAddressType, byte[] CurrentAddress, byte PermanentAddressType, byte[] PermanentAddress, sbyte Rssi, byte[] Data)
		{
			using (TraceActivity("(Delegate) OnAdvertiseReport"))
			{
				TraceState();
				TraceInfo("NumReports={0}, EventType={1} CurrentAddressType={2} CurrentAddress={3} PermanentAddressType={4} PermanentAddress={5} Rssi={6} Data={7}",
					NumReports,
					EventType,
					CurrentAddressType,
					CurrentAddress.Convert("X2", "-"),
					PermanentAddressType,
					PermanentAddress.Convert("X2", "-"),
					Rssi,
					Data.Convert("X2", "-")
				);
				// Reports whose event type is not a defined BLEAdvertisingEventType are dropped.
				if (Enum.IsDefined(typeof(BLEAdvertisingEventType), EventType))
				{
					try
					{
						// Without subscribers, no arguments are built.
						if (this.AdvertiseInd != null)
						{
							BdAddr currentAddr = null;
							// Address types other than Public or Random leave the matching address
							// null.
							if (CurrentAddressType == (byte)BdAddrType.Public || CurrentAddressType == (byte)BdAddrType.Random)
								currentAddr = new BdAddr((CurrentAddressType == (byte)BdAddrType.Public) ? BdAddrType.Public : BdAddrType.Random, CurrentAddress);

							BdAddr permanentAddr = null;
							if (PermanentAddressType == (byte)BdAddrType.Public || PermanentAddressType == (byte)BdAddrType.Random)
								permanentAddr = new BdAddr((PermanentAddressType == (byte)BdAddrType.Public) ? BdAddrType.Public : BdAddrType.Random, PermanentAddress);

							byte[] NullBytes = new byte[1];
							bool isBonded = false;
							if (currentAddr != null && permanentAddr != null)
							{
								// isBonded is true only when both addresses parsed, their bytes
								// differ, and neither equals the one-byte array NullBytes.
								isBonded = !(currentAddr.bdAddr.SequenceEqual(permanentAddr.bdAddr)
									|| currentAddr.bdAddr.SequenceEqual(NullBytes)
									|| permanentAddr.bdAddr.SequenceEqual(NullBytes));
							}

							this.AdvertiseInd(this, new AdvertiseEventArgs()
							{
								type = (BLEAdvertisingEventType)Enum.ToObject(typeof(BLEAdvertisingEventType), EventType),
								currentAddress = currentAddr,
								permanentAddress = permanentAddr,
								rssi = Rssi,
								data = Data,
								isBonded = isBonded
							});
						}
					}
					catch (Exception)
					{
						/*
                         * Ensure an exception thrown by the client doesn't get propagated to the PAL thread
                         */
					}
				}
			}
		}

		/// <summary>
		/// Builds a BLELocalAddress from the confirmation; any BdAddr type other than Public is
		/// treated as Random.
		/// </summary>
		void OnConfigureLocalAddressCfm(byte Status, byte AddrType, byte bdAddrType, byte[] BdAddr)
		{
			using (TraceActivity("(Delegate) OnConfigureLocalAddressCfm"))
			{
				TraceState();
				TraceInfo("Status={0} AddrType={1} BdAddrType={2} BdAddr={3}", Status, AddrType, bdAddrType, BdAddr.Convert("X2", "-"));
				// With no waiting request, or with an undefined address type, the confirmation is
				// dropped, so a waiting request will time out instead.
				if (this.ConfigureLocalAddressCfm != null && Enum.IsDefined(typeof(BLELocalAddressType), AddrType))
				{
					BdAddr bdAddr = new BdAddr((bdAddrType == (byte)BdAddrType.Public) ? BdAddrType.Public : BdAddrType.Random, BdAddr);
					BLELocalAddress localAddress = new BLELocalAddress()
					{
						bdAddr = bdAddr,
						type = (BLELocalAddressType)Enum.ToObject(typeof(BLELocalAddressType), AddrType)
					};
					this.ConfigureLocalAddressCfm(Status, localAddress);
				}
			}
		}

		/// <summary>
		/// This and the GATT handlers below pass the callback to the client registered under Cid;
		/// callbacks for unknown channel ids are dropped.
		/// </summary>
		void OnGattClientServiceDiscovered(ushort Cid, ushort Status, ushort Handle, ushort EndHandle, byte[] Uuid, byte More)
		{
			using (TraceActivity("(Delegate) OnGattClientServiceDiscovered"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Handle={2} EndHandle={3} Uuid={4} More={5}", Cid, Status, Handle, EndHandle, Uuid.Convert("X2", "-"), More);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnServiceDiscovered(Status, Handle, EndHandle, Uuid, More);
				}
			}
		}

		void OnGattClientNotification(ushort Cid, ushort Handle, byte[] Value)
		{
			using (TraceActivity("(Delegate) OnGattClientNotification"))
			{
				TraceState();
				TraceInfo("Cid={0} Handle={1} Value={2}", Cid, Handle, Value.Convert("X2", "-"));
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnNotification(Handle, Value);
				}
			}
		}

		/// <summary>
		/// Waits without blocking for up to five seconds for the ready permit; throws if the wait
		/// times out while the status is known.
		/// </summary>
		async void WaitDeviceReadyAsync()
		{
			using (TraceActivity("WaitDeviceReadyAsync"))
			{

				TraceInfo("deviceStatus = " + deviceStatus);
				bool enterBool = await devRdySemaphore.WaitAsync(5000);

				if (!enterBool && deviceStatus != DEVSTAT.DEV_STAT_UNKNOWN)
				{
					throw new LeyLineProxyDeviceException("Device not ready.");
				}
			}
		}

		/// <summary>
		/// Blocks for up to five seconds when the device is not ready and a fresh query does not
		/// report it ready.
		/// </summary>
		internal void WaitDeviceReady()
		{
			// IsGattClientReady is only called when the cached status is not DEV_READY, and it may
			// change the status itself.
			if (deviceStatus != DEVSTAT.DEV_READY && !IsGattClientReady())
			{
				// A timeout throws only when the status is not DEV_STAT_UNKNOWN; with an unknown
				// status the method returns after the wait without error.
				if (!devRdySemaphore.Wait(5000) && deviceStatus != DEVSTAT.DEV_STAT_UNKNOWN)
				{
					throw new LeyLineProxyDeviceException("Device not ready.");
				}
			}
		}

		/// <summary>
		/// Updates deviceStatus from a readiness status, where 0 means ready, and releases one
		/// devRdySemaphore permit on each change to DEV_READY.
		/// </summary>
		void OnGattClientReady(ushort status)
		{
			using (TraceActivity("OnGattClientReady, status = " + status + ", deviceStatus = " + deviceStatus))
			{
				switch (deviceStatus)
				{
					// A ready device reporting a non-zero status becomes not ready; a status of 0
					// changes nothing.
					case DEVSTAT.DEV_READY:
						{
							if (status != 0)
							{
								deviceStatus = DEVSTAT.DEV_NOT_READY;
								// The semaphore is replaced with a new one with no permits, so a
								// permit left from the earlier ready state cannot let a waiter
								// through.
								devRdySemaphore.Dispose();
								devRdySemaphore = new SemaphoreSlim(0);
							}
						}
						break;
					// A not-ready device becomes ready on status 0; any other status leaves it not
					// ready.
					case DEVSTAT.DEV_NOT_READY:
						{
							if (status == 0)
							{
								deviceStatus = DEVSTAT.DEV_READY;
								devRdySemaphore.Release();
							}
						}
						break;

					// From DEV_STAT_UNKNOWN, status 0 makes the device ready and any other status
					// makes it not ready.
					default:
						{
							if (status == 0)
							{
								deviceStatus = DEVSTAT.DEV_READY;
								devRdySemaphore.Release();
							}
							else
							{
								deviceStatus = DEVSTAT.DEV_NOT_READY;
							}
							break;
						}
				}
			}
		}

		/// <summary>
		/// Queries the device only when it is not cached as ready, and returns whether it is ready
		/// afterwards.
		/// </summary>
		bool IsGattClientReady()
		{
			if (deviceStatus != DEVSTAT.DEV_READY)
			{
				ushort status;
				// A failed query leaves the status unknown, which makes WaitDeviceReady return
				// after its wait without throwing.
				if (!gattClientProtocol.CsrGattClientIsReady(out status))
				{
					deviceStatus = DEVSTAT.DEV_STAT_UNKNOWN;
				}
				else
				{
					OnGattClientReady(status);
				}
			}
			return (deviceStatus == DEVSTAT.DEV_READY);
		}

		void OnGattClientMultipleCharacteristicValueRead(ushort Cid, ushort Status, byte[] Value)
		{

			using (TraceActivity("(Delegate) OnGattClientMultipleCharacteristicValueRead"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Value={2}", Cid, Status, Value.Convert("X2", "-"));
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnMultipleCharacteristicValueRead(Status, Value);
				}
			}
		}

		/// <summary>
		/// CidOut is returned to the protocol layer: the registered client sets it, and unknown
		/// channels echo the incoming Cid.
		/// </summary>
		void OnGattClientIndication(ushort Cid, ushort Handle, byte[] Value, out ushort CidOut)
		{
			using(TraceActivity("(Delegate) OnGattClientIndication"))
			{
				TraceState();
				TraceInfo("Cid={0} Handle={1} Value={2}", Cid, Handle, Value.Convert("X2", "-"));
				CsrGattClient gattClient;
				if(gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnIndication(Handle, Value, out CidOut);
				}
				else
				{
					CidOut = Cid;
				}
				// This line traces through the "." source rather than ComponentName and is not
				// conditional on TRACE.
				TraceService.Get(".").Information(0, "CidOut={0}", CidOut);
			}
		}

		void OnGattClientExchangeMtuRsp(ushort Cid, ushort Status, ushort Mtu)
		{
			using (TraceActivity("(Delegate) OnGattClientExchangeMtuRsp"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Mtu={2}", Cid, Status, Mtu);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnExchangeMtuRsp(Status, Mtu);
				}
			}
		}
		
		/// <summary>
		/// The entry is removed before the client is notified, so callbacks from the disconnect
		/// handling no longer reach it through this map.
		/// </summary>
		void OnGattClientDisconnected(ushort Cid, ushort Status)
		{
			using (TraceActivity("(Delegate) OnGattClientDisconnected"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1}", Cid, Status);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					// A disconnect for an unknown Cid is ignored.
					gattClients.Remove(Cid);
					gattClient.OnDisconnected(Status);
				}
			}
		}
		
		void OnGattClientDescriptorDiscovered(ushort Cid, ushort Status, ushort Handle, byte[] Uuid, byte More)
		{
			using(TraceActivity("(Delegate) OnGattClientDescriptorDiscovered"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Handle={2} Uuid={3} More={4}", Cid, Status, Handle, Uuid.Convert("X2", "-"), More);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnDescriptorDiscovered(Status, Handle, Uuid, More);
				}
			}
		}

		/// <summary>
		/// Looks up by key first, then falls back to the first connection whose current address
		/// equals addr.
		/// </summary>
		private CsrBleConnection ResolveConnection(BdAddr addr)
		{
			CsrBleConnection connection;
			lock (connections)
			{
				if (!connections.TryGetValue(addr, out connection))
				{
					// This should be safe, as we should only get a connection for a BdAddr where we set it to Public.
					connection = connections.FirstOrDefault((item) => (item.Value.SlaveAddress == addr)).Value;
				}
			}
			return connection;
		}

		/// <summary>
		/// Registers a new channel for a known device when the connect status is 0 or 0x13, then
		/// passes the result to its GATT client.
		/// </summary>
		void OnGattClientClientConnected(ushort Cid, ushort Status, byte bdAddrType, byte[] BdAddr, ushort Flags, ushort Mtu)
		{
			using(TraceActivity("(Delegate) OnGattClientClientConnected"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} BdAddrType={2} BdAddr={3} Flags={4} Mtu={5}", Cid, Status, bdAddrType, BdAddr.Convert("X2", "-"), Flags, Mtu);
				CsrGattClient gattClient = null;
				// Only unknown channels are looked up by address; a channel that is already
				// registered keeps its client.
				if (!gattClients.TryGetValue(Cid, out gattClient))
				{
					// Only statuses 0 and 0x13 register a channel; for an unknown channel, any
					// other status is dropped without notifying anyone.
					if (Status == 0x13 || Status == 0x0)
					{
						BdAddr addr = new BdAddr((bdAddrType == (byte)BdAddrType.Public) ? BdAddrType.Public : BdAddrType.Random, BdAddr);
						CsrBleConnection connection = ResolveConnection(addr);
						if (connection != null)
						{
							gattClient = connection.Gatt as CsrGattClient;
							gattClients.Add(Cid, gattClient);
						}
					}
				}

				// Any other status removes the registration before the client is notified, so
				// later callbacks on this cid are dropped.
				if (gattClient != null && Status != 0x13 && Status != 0x0)
				{
					gattClients.Remove(Cid);
				}

				// The client also receives the failed statuses, so a pending connect can complete.
				if (gattClient != null)
				{
					gattClient.OnConnected(Cid, Status, bdAddrType, BdAddr, Flags, Mtu);
				}

			}
		}

		void OnGattClientCharacteristicWritten(ushort Cid, ushort Status, ushort Handle)
		{
			using(TraceActivity("(Delegate) OnGattClientCharacteristicWritten"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Handle={2}", Cid, Status, Handle);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnCharacteristicWritten(Status, Handle);
				}
			}
		}

		void OnGattClientCharacteristicValueReadLong(ushort Cid, ushort Status, ushort Handle, ushort Offset, byte[] Value, byte More)
		{
			using (TraceActivity("(Delegate) OnGattClientCharacteristicValueReadLong"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Handle={2} Offset={3} Value={4} More={5}", Cid, Status, Handle, Offset, Value.Convert("X2", "-"), More);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnCharacteristicValueReadLong(Status, Handle, Offset, Value, More);
				}
			}
		}

		void OnGattClientCharacteristicValueRead(ushort Cid, ushort Status, ushort Handle, byte[] Value, byte More)
		{
			using (TraceActivity("(Delegate) OnGattClientCharacteristicValueRead"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Handle={2} Value={3} More={4}", Cid, Status, Handle, Value.Convert("X2", "-"), More);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnCharacteristicValueRead(Status, Handle, Value, More);
				}
			}
		}

		void OnGattClientCharacteristicDiscovered(ushort Cid, ushort Status, ushort Handle, ushort ValueHandle, byte Properties, byte[] Uuid, byte More)
		{
			using (TraceActivity("(Delegate) OnGattClientCharacteristicDiscovered"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} Handle={2} ValueHandle={3} Properties={4} Uuid={5} More={6}", Cid, Status, Handle, ValueHandle, Properties, Uuid.Convert("X2", "-"), More);
				CsrGattClient gattClient;
				if (gattClients.TryGetValue(Cid, out gattClient))
				{
					gattClient.OnCharacteristicDiscovered(Status, Handle, ValueHandle, Properties, Uuid, More);
				}
			}
		}

		/// <summary>
		/// Finds the connection by current address, then by permanent address, and passes the
		/// pairing result and the permanent address to it.
		/// </summary>
		void OnBLEConnectionSimplePairingComplete(byte Status, byte BdAddrType, byte[] BdAddr, ushort Flags, byte PermanentBdAddrType, byte[] PermanentBdAddr)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionSimplePairingComplete"))
			{
				TraceState();
				TraceInfo("Status={0} BdAddrType={1} BdAddr={2} Flags={3} PermanentBdAddrType={4} PermanentBdAddr={5}", Status, BdAddrType, BdAddr.Convert("X2", "-"), Flags, PermanentBdAddrType, PermanentBdAddr.Convert("X2", "-"));
				var addr = ToBdAddr(BdAddrType, BdAddr);
				var permanentAddr = ToBdAddr(PermanentBdAddrType, PermanentBdAddr);

				if (addr != null)
				{
					CsrBleConnection connection;
					lock (connections)
					{
						// When a permanent address is present, only a direct key lookup is tried;
						// the SlaveAddress scan is used only when no permanent address came with
						// the event.
						if (!connections.TryGetValue(addr, out connection))
						{
							if (permanentAddr != null)
							{
								connections.TryGetValue(permanentAddr, out connection);
							}
							else
							{
								// Shouldn't happen, but just in case.
								connection = connections.FirstOrDefault((item) => (item.Value.SlaveAddress == addr)).Value;
							}
						}

					}

					if (connection != null)
					{
						connection.OnPairingComplete(Status, Flags, permanentAddr);
					}
				}
			}
		}

		void OnBLEConnectionSetConnectionParametersCfm(byte Status)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionSetConnectionParametersCfm"))
			{

				TraceState();
				TraceInfo("Status={0}", Status);
				if (this.SetConnectionParametersCfm != null)
				{
					this.SetConnectionParametersCfm(Status);
				}
			}
		}

		/// <summary>
		/// Any status sets the event, so EnableScanning treats every confirmation as success.
		/// </summary>
		void OnBLEConnectionSetCsrBleScanEnableCfm(byte Status)
		{
			if (this.CsrBleScanEnableCfm != null)
			{
				this.CsrBleScanEnableCfm.Set();
			}
		}

		/// <summary>
		/// Passes the request to the connection when one is known; otherwise the device is answered
		/// here with fixed values.
		/// </summary>
		void OnBLEConnectionIoCapabilityReq(byte BdAddrTypeIn, byte[] BdAddrIn)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionIoCapabilityReq"))
			{

				TraceState();
				TraceInfo("BdAddrTypeIn={0}, BdAddrIn={1}", BdAddrTypeIn, BdAddrIn.Convert("X2", "-"));
				var addr = ToBdAddr(BdAddrTypeIn, BdAddrIn);

				if (addr != null)
				{
					// ResolveConnection also matches connections stored under a permanent address
					// by their current SlaveAddress.
					CsrBleConnection connection = ResolveConnection(addr);

					if (connection != null)
					{
						connection.OnIoCapabilityReq();
					}
					else
					{


						// The answer goes back with the address and type exactly as they arrived,
						// with empty out-of-band data.
						CheckNautilus(
							bleConnectionProtocol.CsrBleConnectionIoCapabilityRsp(
								BdAddrTypeIn,
								BdAddrIn,
								(byte)0x03, //No input, no output
								0, /*No Oob authentication data available*/
								0, /* MITM not required */
								0, /* Ignore bonding */
								0, /* Ignore configuration of OOB authentication data 
			                  (Oob Present and Authentication Data are not used) */
								new byte[0],
								new byte[0]
							), "CsrBleConnectionIoCapabilityRsp"
						);
					}
				}

			}
		}


		/// <summary>
		/// Passes the remote device's IO capability, authentication requirements and out-of-band
		/// flag to the matching connection; events for unknown devices are dropped.
		/// </summary>
		void OnBLEConnectionIoCapabilityInd(byte AuthRequirements, byte IoCapability, byte OobPresent, byte BdAddrType, byte[] BdAddr)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionIoCapabilityInd"))
			{
				TraceState();
				TraceInfo("AuthRequirements={0} IoCapability={1} OobPresent={2} BdAddrType={3} BdAddr={4}", AuthRequirements, IoCapability, OobPresent, BdAddrType, BdAddr.Convert("X2", "-"));
				var addr = ToBdAddr(BdAddrType, BdAddr);

				if (addr != null)
				{
					CsrBleConnection connection = ResolveConnection(addr);

					if (connection != null)
					{
						connection.OnIoCapabilityInd(AuthRequirements, IoCapability, OobPresent);
					}

				}
			}
		}

		/// <summary>
		/// Passes a parameter update request to a connection found by direct key lookup only, so a
		/// connection stored under its permanent address is not matched by its current address
		/// here.
		/// </summary>
		void OnBLEConnectionConnectionParametersUpdateInd(byte BdAddrType, byte[] BdAddr, ushort Id, ushort ConnIntervalMin, ushort ConnIntervalMax, ushort ConnLatency, ushort SupervisionTimeout)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionConnectionParametersUpdateInd"))
			{
				TraceState();
				TraceInfo("BdAddrType={0} BdAddr={1} Id={2} ConnIntervalMin={3} ConnIntervalMax={4} ConnLatency={5} SupervisionTimeout={6}", BdAddrType, BdAddr.Convert("X2", "-"), Id, ConnIntervalMin, ConnIntervalMax, ConnLatency, SupervisionTimeout);
				var addr = ToBdAddr(BdAddrType, BdAddr);

				if (addr != null)
				{
					CsrBleConnection connection;
					bool isConnection;
					lock (connections)
					{
						isConnection = connections.TryGetValue(addr, out connection);
					}
					if (isConnection)
					{
						connection.OnConnectionParametersUpdateInd(Id, ConnIntervalMin, ConnIntervalMax, ConnLatency, SupervisionTimeout);
					}
				}
			}

		}

		/// <summary>
		/// Finds the connection, moves its dictionary entry to the key it should have after
		/// security completes, and then forwards the status.
		/// </summary>
		void OnBLEConnectionBleSecurityCfm(byte BdAddrType, byte[] BdAddr, byte Status)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionBleSecurityCfm"))
			{
				TraceState();
				TraceInfo("BdAddrType={0} BdAddr={1}, Status={2}", BdAddrType, BdAddr.Convert("X2", "-"), Status);
				var addr = ToBdAddr(BdAddrType, BdAddr);
				// prevAddr holds the key the entry is currently stored under, which differs from
				// addr only when the SlaveAddress fallback found it.
				BdAddr prevAddr = addr;
				if (addr != null)
				{
					CsrBleConnection connection;
					lock (connections)
					{
						// Falls back to the first connection whose current address matches; its
						// key is recorded in prevAddr.
						if (!connections.TryGetValue(addr, out connection))
						{
							// This should be safe, as we should only get an unknown BdAddr for a BdAddr where we set it to Public.
							var item = connections.FirstOrDefault((tuple) => (tuple.Value.SlaveAddress == addr));
							connection = item.Value;
							prevAddr = item.Key;
						}
					}

					if (connection != null)
					{

						lock (connections)
						{
							// When a permanent address is known, differs from addr and is not yet
							// a key, the entry moves from prevAddr to the permanent address; for
							// example, an entry under random address R moves to public address P.
							if (connection.SlavePermanentAddress != null
								&& connection.SlavePermanentAddress != addr
								&& !connections.ContainsKey(connection.SlavePermanentAddress))
							{
								connections.Remove(prevAddr);
								connections.Add(connection.SlavePermanentAddress, connection);
							}
							else if (prevAddr != connection.SlaveAddress)
							{
								// Otherwise an entry stored under a key other than its current
								// address moves back to that address.
								connections.Remove(prevAddr);
								connections.Add(connection.SlaveAddress, connection);
							}
						}

						// Forwarded after the re-keying, so lookups made while the connection
						// handles the result already use the new key.
						connection.OnBleSecurityCfm(Status);

					}
				}
			}
		}

		/// <summary>
		/// This handler and the three below resolve the address through ResolveConnection and
		/// forward to the connection; unknown types or devices are dropped.
		/// </summary>
		void OnBLEConnectionUpdateConnectionParamsCfm(byte BdAddrType, byte[] BdAddr, byte Status)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionUpdateConnectionParamsCfm"))
			{
				TraceState();
				TraceInfo("BdAddrType={0} BdAddr={1} Status={2}", BdAddrType, BdAddr.Convert("X2", "-"), Status);
				var addr = ToBdAddr(BdAddrType, BdAddr);

				if (addr != null)
				{
					CsrBleConnection connection = ResolveConnection(addr);

					if (connection != null)
					{
						connection.OnConnectionParametersUpdateCfm(Status);
					}
				}
			}
		}

		/// <summary>
		/// Forwards the RSSI reading and its status to the matching connection.
		/// </summary>
		void OnBLECConnectionReadRssiCfm(byte Status, sbyte Rssi, byte BdAddrType, byte[] BdAddr)
		{
			using (TraceActivity("(Delegate) OnBLECConnectionReadRssiCfm"))
			{
				TraceState();
				TraceInfo("Status={0} Rssi={1} BdAddrType={2} BdAddr={3}", Status, Rssi, BdAddrType, BdAddr.Convert("X2", "-"));
				var addr = ToBdAddr(BdAddrType, BdAddr);
				if (addr != null)
				{
					CsrBleConnection connection = ResolveConnection(addr);

					if (connection != null)
					{
						connection.OnReadRssiCfm(Status, Rssi);
					}
				}
			}
		}

		/// <summary>
		/// Only the status is forwarded; the direction, class and flags are used just for tracing.
		/// </summary>
		void OnBLEConnectionAclOpenedInd(byte Status, byte Incoming, byte DevClass, byte Flags, byte BdAddrType, byte[] BdAddr)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionAclOpenedInd"))
			{
				TraceState();
				TraceInfo("Status={0} Incoming={1} DevClass={2} Flags={3} BdAddrType={4} BdAddr={5}", Status, Incoming, DevClass, Flags, BdAddrType, BdAddr.Convert("X2", "-"));
				var addr = ToBdAddr(BdAddrType, BdAddr);
				if (addr != null)
				{
					CsrBleConnection connection = ResolveConnection(addr);
					if (connection != null)
					{
						connection.OnAclOpenedInd(Status);
					}
				}
			}
		}

		/// <summary>
		/// Forwards the close status to the matching connection; the dictionary entry and any
		/// gattClients entry are left unchanged here.
		/// </summary>
		void OnBLEConnectionAclClosedInd(byte Status, byte BdAddrType, byte[] BdAddr)
		{
			using (TraceActivity("(Delegate) OnBLEConnectionAclClosedInd"))
			{
				TraceState();
				TraceInfo("Status={0} BdAddrType={1} BdAddr={2}", Status, BdAddrType, BdAddr.Convert("X2", "-"));
				var addr = ToBdAddr(BdAddrType, BdAddr);
				if (addr != null)
				{
					CsrBleConnection connection = ResolveConnection(addr);

					if (connection != null)
					{
						connection.OnAclClosedInd(Status);
					}
				}
			}

		}


		#endregion
	}
}
