/*
 * Drives GATT client requests over one connection by pairing each outgoing gattClientProtocol call
 * with a handler delegate held in a per-event queue. A request method takes
 * bleMaster.gattRequestSempahore, enqueues its handler under that queue's lock and sends the
 * request. It also starts a cleanup continuation that removes the handler once the result arrives
 * or Timeout elapses, and the semaphore is released only after that cleanup has run. Incoming On*
 * callbacks peek the head of the matching queue and hand the event to it, so multi-part responses
 * keep reaching the same handler until it completes. A disconnect or a Service Changed indication
 * passes a failure status to queued request handlers and clears the cached services and
 * value-handle map.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;


// ReSharper disable DelegateSubtraction

namespace Galmeria.Cosmos
{
	internal partial class CsrGattClient
	{
		/// <summary>
		/// Connection id taken from the connected event. Null means not connected, which
		/// CheckConnected turns into InvalidOperationException. Requests read cid.Value when they
		/// send.
		/// </summary>
		private ushort? cid;
		/// <summary>
		/// ATT MTU in bytes. It is 0 until a successful connect event or ExchangeMtuAsync sets it,
		/// and it is reset to 0 on disconnect. Write and WriteWithoutResponse compare value lengths
		/// against mtu - 3.
		/// </summary>
		private ushort mtu;
		private CsrBleMaster bleMaster;
		private CsrBleConnection connection;
		/// <summary>
		/// Set only when a full primary-service discovery succeeds. It lets GetPrimaryServicesAsync
		/// answer from the cache, and InvalidateCache clears it.
		/// </summary>
		private bool allServicesDiscovered;
		/// <summary>
		/// True from a connection-pending status until the final connected or failed status. The
		/// disconnect handler also clears it.
		/// </summary>
		internal bool isPendingConnect;

		internal CsrGattClient(CsrBleMaster bleMaster, CsrBleConnection connection)
		{
			this.bleMaster = bleMaster;
			this.connection = connection;
		}

		/// <summary>
		/// Used when a connection id is already known, so CheckConnected passes without a Connect
		/// call.
		/// </summary>
		internal CsrGattClient(CsrBleMaster bleMaster, CsrBleConnection connection, ushort cid)
		{
			this.cid = cid;
			this.bleMaster = bleMaster;
			this.connection = connection;
		}

		~CsrGattClient()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			// Nulling the semaphore after disposal makes a second call a no-op, for example the
			// finalizer running after an explicit Dispose.
			if (serviceDiscoveryLock != null)
			{
				this.serviceDiscoveryLock.Dispose();
				this.serviceDiscoveryLock = null;
			}
		}

		/*
		* Incoming GATT events.
		* Note: Can't use events because Nautilus doesn't see public event
		* */

		private Queue<ExchangeMtuRspEvent> exchangeMtuRsp = new Queue<ExchangeMtuRspEvent>();
		/// <summary>
		/// One queue per response type. A request enqueues its handler, the matching On* callback
		/// invokes the head without removing it, and the request's cleanup continuation dequeues
		/// it. Each queue object also serves as the lock for its own access.
		/// </summary>
		private Queue<ServiceDiscoveredEvent> serviceDiscovered = new Queue<ServiceDiscoveredEvent>();
		private Queue<CharacteristicDiscoveredEvent> characteristicDiscovered = new Queue<CharacteristicDiscoveredEvent>();
		private Queue<DescriptorDiscoveredEvent> descriptorDiscovered = new Queue<DescriptorDiscoveredEvent>();
		private Queue<CharacteristicValueReadEvent> characteristicValueRead = new Queue<CharacteristicValueReadEvent>();
		private Queue<CharacteristicValueReadLongEvent> characteristicValueReadLong = new Queue<CharacteristicValueReadLongEvent>();
		private Queue<MultipleCharacteristicValueReadEvent> multipleCharacteristicValueRead = new Queue<MultipleCharacteristicValueReadEvent>();
		private Queue<CharacteristicWrittenEvent> characteristicWritten = new Queue<CharacteristicWrittenEvent>();
		private Queue<ConnectedEvent> connected = new Queue<ConnectedEvent>();
		private Queue<DisconnectedEvent> disconnected = new Queue<DisconnectedEvent>();

		/// <summary>
		/// Raised with a null sender on connect success, connect failure or timeout, disconnect,
		/// and disconnect timeout.
		/// </summary>
		internal event EventHandler<LinkChangedEventArgs> LinkChanged;

		/// <summary>
		/// Because of Conditional("TRACE"), calls to these trace helpers, including the evaluation
		/// of their arguments, are removed from builds that do not define TRACE.
		/// </summary>
		[Conditional("TRACE")]
		private void TraceState()
		{
			TraceInfo("{{ cid={0} mtu={1} allServicesDiscovered={2} isPendingConnect={3} }}",
				cid, mtu, allServicesDiscovered, isPendingConnect);
		}

		[Conditional("TRACE")]
		private static void TraceInfo(string format, params object[] args)
		{
			TraceService.Get("Galmeria.Cosmos.CsrGattClient").Information(0, format, args);
		}

		[Conditional("TRACE")]
		private static void TraceWarn(string message)
		{
			TraceService.Get("Galmeria.Cosmos.CsrGattClient").Warning(0, message);
		}

		/// <summary>
		/// Unlike the Conditional helpers, TraceActivity and TraceWaiter are always called. Their
		/// results are used in using blocks that wrap an operation.
		/// </summary>
		private static TraceActivity TraceActivity(string message)
		{
			return new TraceActivity("Galmeria.Cosmos.CsrGattClient", message);
		}

		private static TraceWaiter TraceWaiter(string message)
		{
			return new TraceWaiter("Galmeria.Cosmos.CsrGattClient", message);
		}

		internal void OnConnected(ushort Cid, ushort Status, byte BdAddrType,
			byte[] BdAddr, ushort Flags, ushort Mtu)
		{
			using (TraceActivity("(Delegate) OnConnected"))
			{
				TraceState();
				TraceInfo("Cid={0} Status={1} BdAddrType={2} BdAddr={3} Flags={4} Mtu={5}",
					Cid, Status, BdAddrType, TraceService.Convert(BdAddr, "X2", "-"), Flags, Mtu);

				// Peek rather than Dequeue keeps the handler at the head until the Connect cleanup
				// removes it. That way a pending status followed by a success status reaches the
				// same handler. With no queued handler the event is dropped.
				lock (connected)
				{
					if (connected.Count > 0)
						connected.Peek()(Cid, Status, Flags, Mtu);
				}
			}
		}

		internal void OnDisconnected(ushort Status)
		{
			using (TraceActivity("(Delegate) OnDisconnected"))
			{
				TraceState();
				TraceInfo("Status={0}", Status);

				string message = StatusDescription(Status);
				InvalidateCache();
				// Pending requests are failed before LinkChanged subscribers are told. A zero
				// status is forwarded to them as TIMEOUT, and the LinkChanged message is left null
				// in that case.
				CleanupGattTasks(Status == 0 ? (ushort)CsrGattStatus.TIMEOUT : Status);
				if (LinkChanged != null)
					LinkChanged(null, new LinkChangedEventArgs
					{
						connected = false,
						message = Status == 0 ? null : message
					});

				lock (disconnected)
				{
					// The disconnect handler, if one is queued, runs before cid and mtu are
					// cleared.
					if (disconnected.Count > 0)
						disconnected.Peek()(message);
				}

				// After this reset CheckConnected rejects new requests until the next Connect.
				mtu = 0;
				cid = null;
			}
		}

		/// <summary>
		/// Passes the given status to every handler in each request queue except connect and
		/// disconnect. Handlers that see a non-success status fault their tasks, but they stay
		/// queued until their own cleanup continuations dequeue them.
		/// </summary>
		private void CleanupGattTasks(ushort Status)
		{
			using (TraceActivity("CleanupGattTasks"))
			{
				TraceState();
				TraceInfo("Status={0}", Status);

				lock (exchangeMtuRsp)
					foreach (var rr in exchangeMtuRsp)
						rr(Status, 0);

				lock (serviceDiscovered)
					foreach (var rr in serviceDiscovered)
						rr(Status, 0, 0, default(Guid), 0);

				lock (characteristicDiscovered)
					foreach (var rr in characteristicDiscovered)
						rr(Status, 0, 0, 0, default(Guid), 0);

				lock (descriptorDiscovered)
					foreach (var rr in descriptorDiscovered)
						rr(Status, 0, default(Guid), 0);

				lock (characteristicValueRead)
					foreach (var rr in characteristicValueRead)
						rr(Status, 0, null, 0);

				lock (characteristicValueReadLong)
					foreach (var rr in characteristicValueReadLong)
						rr(Status, 0, 0, null, 0);

				lock (multipleCharacteristicValueRead)
					foreach (var rr in multipleCharacteristicValueRead)
						rr(Status, null);

				lock (characteristicWritten)
					foreach (var rr in characteristicWritten)
						rr(Status, 0);
			}
		}

		internal void OnExchangeMtuRsp(ushort Status, ushort Mtu)
		{
			using (TraceActivity("(Delegate) OnExchangeMtuRsp"))
			{
				TraceState();
				TraceInfo("Status={0} Mtu={1}", Status, Mtu);
			
				lock (exchangeMtuRsp)
				{
					if (exchangeMtuRsp.Count > 0)
						exchangeMtuRsp.Peek()(Status, Mtu);
				}
			}
		}

		/// <summary>
		/// The raw UUID bytes go through CreateUuid before the handler sees them, so a UUID length
		/// other than 0, 2 or 16 throws here, inside the lock.
		/// </summary>
		internal void OnServiceDiscovered(ushort Status, ushort Handle, ushort EndHandle, byte[] Uuid, byte More)
		{
			using (TraceActivity("(Delegate) OnServiceDiscovered"))
			{
				TraceState();
				TraceInfo("Status={0} Handle={1} EndHandle={2} Uuid={3} More={4}",
					Status, Handle, EndHandle, TraceService.Convert(Uuid, "X2", "-"), More);

				lock (serviceDiscovered)
				{
					if (serviceDiscovered.Count > 0)
						serviceDiscovered.Peek()(Status, Handle, EndHandle, CreateUuid(Uuid), More);
				}
			}
		}

		internal void OnCharacteristicDiscovered(ushort Status, ushort Handle, ushort ValueHandle, byte Properties, byte[] Uuid, byte More)
		{
			using (TraceActivity("(Delegate) OnCharacteristicDiscovered"))
			{
				TraceState();
				TraceInfo("Status={0} Handle={1} ValueHandle={2} Properties={3} Uuid={4} More={5}",
					Status, Handle, ValueHandle, Properties, TraceService.Convert(Uuid, "X2", "-"), More);
			
				lock (characteristicDiscovered)
				{
					if (characteristicDiscovered.Count > 0)
						characteristicDiscovered.Peek()(Status, Handle, ValueHandle, Properties, CreateUuid(Uuid), More);
				}
			}
		}

		internal void OnDescriptorDiscovered(ushort Status, ushort Handle, byte[] Uuid, byte More)
		{
			using (TraceActivity("(Delegate) OnDescriptorDiscovered"))
			{
				TraceState();
				TraceInfo("Status={0} Handle={1} Uuid={2} More={3}",
					Status, Handle, TraceService.Convert(Uuid, "X2", "-"), More);
			
				lock (descriptorDiscovered)
				{
					if (descriptorDiscovered.Count > 0)
						descriptorDiscovered.Peek()(Status, Handle, CreateUuid(Uuid), More);
				}
			}
		}

		internal void OnCharacteristicValueRead(ushort Status, ushort Handle, byte[] Value, byte More)
		{
			using (TraceActivity("(Delegate) OnCharacteristicValueRead"))
			{
				TraceState();
				TraceInfo("Status={0} Handle={1} Value={2} More={3}",
					Status, Handle, TraceService.Convert(Value, "X2", "-"), More);
			
				lock (characteristicValueRead)
				{
					if (characteristicValueRead.Count > 0)
						characteristicValueRead.Peek()(Status, Handle, Value, More);
				}
			}
		}

		/// <summary>
		/// The offset is forwarded unchanged; ReadLongAsync uses it to place each part in its
		/// buffer.
		/// </summary>
		internal void OnCharacteristicValueReadLong(ushort Status, ushort Handle, ushort Offset, byte[] Value, byte More)
		{
			using (TraceActivity("(Delegate) OnCharacteristicValueReadLong"))
			{
				TraceState();
				TraceInfo("Status={0} Handle={1} Offset={2} Value={3} More={4}",
					Status, Handle, Offset, TraceService.Convert(Value, "X2", "-"), More);
			
				lock (characteristicValueReadLong)
				{
					if (characteristicValueReadLong.Count > 0)
						characteristicValueReadLong.Peek()(Status, Handle, Offset, Value, More);
				}
			}
		}

		internal void OnMultipleCharacteristicValueRead(ushort Status, byte[] Value)
		{
			using (TraceActivity("(Delegate) OnMultipleCharacteristicValueRead"))
			{
				TraceState();
				TraceInfo("Status={0} Value={1}",
					Status, TraceService.Convert(Value, "X2", "-"));
			
				lock (multipleCharacteristicValueRead)
				{
					if (multipleCharacteristicValueRead.Count > 0)
						multipleCharacteristicValueRead.Peek()(Status, Value);
				}
			}
		}

		internal void OnCharacteristicWritten(ushort Status, ushort Handle)
		{
			using (TraceActivity("(Delegate) OnCharacteristicWritten"))
			{
				TraceState();
				TraceInfo("Status={0} Handle={1}",
					Status, Handle);
			
				lock (characteristicWritten)
				{
					if (characteristicWritten.Count > 0)
						characteristicWritten.Peek()(Status, Handle);
				}
			}
		}

		internal void OnNotification(ushort Handle, byte[] Value)
		{
			using (TraceActivity("(Delegate) OnNotification"))
			{
				TraceState();
				TraceInfo("Handle={0} Value={1}",
					Handle, TraceService.Convert(Value, "X2", "-"));
			
				// Each Notification subscriber is called separately with its exceptions swallowed.
				// One failing subscriber therefore stops neither the others nor the
				// per-characteristic dispatch that follows.
				if (Notification != null)
					foreach (EventHandler<GattCharacteristicValueChangedEventArgs> event1 in Notification.GetInvocationList())
					{
						try
						{
							event1.Invoke(this, new GattCharacteristicValueChangedEventArgs
							{
							handle = Handle,
							value = Value
							});
						}
						catch (Exception) { }
					}

				// Characteristics are looked up by value handle. A handle not in valueHandleMap
				// reaches only the event subscribers.
				CsrGattCharacteristic chr;
				if (valueHandleMap.TryGetValue(Handle, out chr))
					chr.OnNotification(Value);
			}
		}

		/// <summary>
		/// Being async void, this cannot be awaited by OnIndication, so exceptions are caught here
		/// and traced instead of escaping.
		/// </summary>
		private async void RediscoverServices()
		{
			// Rediscover services after Service Changed indication
			// Called once the Service Changed indication has been acknowledged

			try
			{
				await this.GetPrimaryServicesAsync();
			}
			catch (Exception ex)
			{
				TraceWarn(ex.Message);
			}
		}

		/// <summary>
		/// Dispatches an indication to its characteristic and to Indication subscribers, then
		/// returns the current connection id through CidOut.
		/// </summary>
		internal void OnIndication(ushort Handle, byte[] Value, out ushort CidOut)
		{
			using (TraceActivity("(Delegate) OnIndication"))
			{
				TraceState();
				TraceInfo("Handle={0} Value={1}",
					Handle, Value);

				CsrGattCharacteristic chr;
				if (valueHandleMap.TryGetValue(Handle, out chr))
				{
					// Assume indication on service changed characteristic is always enabled
					// Rediscover all primary GATT services and update service handle ranges
					var SERVICE_CHANGED_UUID = UuidUtils.ConvertShortIdToUuid((ushort)0x2A05);
				
					// For Service Changed, the cached services and value-handle map are dropped
					// and pending requests are failed with TIMEOUT before rediscovery starts. chr
					// was fetched beforehand, so it still receives the indication below even
					// though valueHandleMap is now empty.
					if (chr.Uuid.Equals(SERVICE_CHANGED_UUID))
					{
						InvalidateCache();
						CleanupGattTasks((ushort)CsrGattStatus.TIMEOUT);

						// Launch long running task to mimic how CSR stack behaves where the indication
						// is not confirmed until after the service discovery has completed
						 AutoResetEvent taskStartedEvent = new AutoResetEvent(false);
						 // The task sets taskStartedEvent before calling RediscoverServices. This
						 // method waits at most 1000 ms for that signal, not for discovery itself,
						 // and then continues with dispatch.
						 Task.Run(() =>
						 {
							 taskStartedEvent.Set();
							 RediscoverServices();
						 });

						// Wait a bit to ensure that task is always started in the same order
						// i.e. indication always before rediscovery
						taskStartedEvent.WaitOne(1000);
					}

					chr.OnIndication(Value);
				}


				if (Indication != null)
					foreach (EventHandler<GattCharacteristicValueChangedEventArgs> event1 in Indication.GetInvocationList())
					{
						try
						{
							event1.Invoke(this, new GattCharacteristicValueChangedEventArgs
							{
								handle = Handle,
								value = Value
							});
						}
						catch (Exception) { }
					}
			
				// cid is read after any rediscovery has been started and after all subscribers
				// have run.
				CidOut = cid.Value;
				TraceInfo("CidOut={0}", CidOut);
			}
		}

		internal void CheckConnected()
		{
			if (cid == null)
			{
				TraceWarn("Not connected");
				throw new InvalidOperationException("Not connected");
			}
		}

		/// <summary>
		/// Produces NAME (code N) for statuses defined in CsrGattStatus and (unknown) (code N)
		/// otherwise. Exception and link-change messages use it.
		/// </summary>
		private string StatusDescription(ushort status)
		{
			if (Enum.IsDefined(typeof (CsrGattStatus), status))
			{
				string name = Enum.GetName(typeof (CsrGattStatus), status);
				return name + " (code " + status + ")";
			}
			else
			{
				return "(unknown) (code " + status + ")";
			}
		}

		/// <summary>
		/// GATT status failures surface as IOException, the same type used for response timeouts.
		/// </summary>
		Exception ExceptionFromGattStatus(string message, ushort Status)
		{
			return new IOException(message + " returned GATT status: " + StatusDescription(Status));
		}

		/// <summary>
		/// A 2-byte UUID is read high byte first, so {0x2A, 0x05} becomes short id 0x2A05, which
		/// UuidUtils expands. A 16-byte UUID is copied, leaving the caller's array unchanged. Its
		/// 4-, 2- and 2-byte leading groups are reversed because Guid's byte-array constructor
		/// reads those groups little-endian, and the last 8 bytes are kept. An empty array yields
		/// Guid.Empty, and any other length throws ArgumentException.
		/// </summary>
		private Guid CreateUuid(byte[] Uuid)
		{
			// Nautilus switches byte order of GUIDs
			if (Uuid.Length == 2)
				return UuidUtils.ConvertShortIdToUuid((ushort)(Uuid[0] << 8 | Uuid[1]));

			if (Uuid.Length == 16)
			{
				byte[] localUuid = (byte[])Uuid.Clone();
				Array.Reverse(localUuid, 0, 4);
				Array.Reverse(localUuid, 4, 2);
				Array.Reverse(localUuid, 6, 2);
				return new Guid(localUuid);
			}

			if (Uuid.Length == 0)
				return default(Guid);

			throw new ArgumentException("Invalid UUID length: " + Uuid.Length + " bytes");
		}

		/// <summary>
		/// Inverse of CreateUuid. For a short UUID the BitConverter bytes are reversed, which on a
		/// little-endian machine puts the high byte first, as CreateUuid reads it. A full UUID gets
		/// the same three group reversals applied to ToByteArray.
		/// </summary>
		private byte[] UuidToBytes(Guid uuid)
		{
			// Nautilus switches byte order of GUIDs
			if (UuidUtils.IsShortUuid(uuid))
			{
				var result = BitConverter.GetBytes(UuidUtils.GetShortUuid(uuid));
				Array.Reverse(result);
				return result;
			}

			var bytes = uuid.ToByteArray();
			Array.Reverse(bytes, 0, 4);
			Array.Reverse(bytes, 4, 2);
			Array.Reverse(bytes, 6, 2);
			return bytes;
		}

		/// <summary>
		/// Enqueues its handler without locking, so callers call it while holding the
		/// serviceDiscovered lock and send the request inside that lock. UNKNOWN_REQUEST completes
		/// with the services collected so far, which is an empty list when it arrives first. Any
		/// other non-success status faults the task, and More == 0 completes it after the last
		/// service is added.
		/// </summary>
		private TaskCompletionSource<IList<IGattService>> ServiceDiscoveryTask(out Task cleanup)
		{
			// Service results may be split into multiple service discovery response events
			// Service collection MUST NOT be synchronized by outer lock
			// cleanup MUST be awaited after task is complete
			var tcs = new TaskCompletionSource<IList<IGattService>>();
			IList<IGattService> services = new List<IGattService>();

			ServiceDiscoveredEvent handler = (Status, Handle, EndHandle, Uuid, More) =>
			{
				if (Status == (ushort) CsrGattStatus.UNKNOWN_REQUEST)
				{
					// There are no services
					tcs.SetResult(services);
					return;
				}

				if (Status != (ushort) CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("ServiceDiscovered", Status));
					return;
				}

				IGattService service = new CsrGattService(this, Handle, EndHandle, Uuid);
				services.Add(service);

				if (More == 0)
					tcs.SetResult(services);
			};

			// Queue handler first
			serviceDiscovered.Enqueue(handler);

			// Timeout
			var cts = new CancellationTokenSource();
			// In both outcomes the continuation dequeues the head handler, which is this one
			// because every caller holds gattRequestSempahore. If the result wins, the delay is
			// cancelled; otherwise the task is faulted with IOException.
			var delayTask = Task.Delay(Timeout, cts.Token);
			cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent =>
			{
				lock (serviceDiscovered)
					serviceDiscovered.Dequeue();

				if (antecedent.Result == tcs.Task)
				{
					cts.Cancel();
					return;
				}

				tcs.TrySetException(new IOException(
					"No ServiceDiscovered event received from BLE device"));
			});

			return tcs;
		}

		/// <summary>
		/// Reuses the service discovery handler, so included services within
		/// service.Handle..service.LastHandle come back as CsrGattService objects. They are not
		/// added to the services cache.
		/// </summary>
		internal async Task<IList<IGattService>> FindIncludedServices(IGattService service)
		{
			CheckConnected();

			await bleMaster.gattRequestSempahore.WaitAsync();
			TaskCompletionSource<IList<IGattService>> tcs;
			try
			{
				Task cleanup;

				lock (serviceDiscovered)
				{
					bleMaster.WaitDeviceReady();
					tcs = ServiceDiscoveryTask(out cleanup);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientFindIncludedServices(cid.Value, service.Handle, service.LastHandle),
						tcs, "CsrGattClientFindIncludedServices");
				}

				// Awaiting cleanup before the finally block releases the semaphore guarantees this
				// handler is dequeued before another request can enqueue one. The result or
				// exception is then taken from tcs.
				await cleanup;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
			}

			return await tcs.Task;
		}

		/// <summary>
		/// Same handler pattern as ServiceDiscoveryTask, with the extra job of deriving each
		/// characteristic's LastHandle.
		/// </summary>
		private TaskCompletionSource<IList<IGattCharacteristic>>
			CharacteristicDiscoveryTask(ushort startHandle, ushort endHandle, out Task cleanup)
		{
			// Characteristic results may be split into multiple characteristic discovery response events
			// Characteristic collection MUST NOT be synchronized by outer lock
			// cleanup MUST be awaited after task is complete
			var tcs = new TaskCompletionSource<IList<IGattCharacteristic>>();
			IList<IGattCharacteristic> characteristics = new List<IGattCharacteristic>();
			CsrGattCharacteristic previousCharacteristic = null;

			CharacteristicDiscoveredEvent handler = (Status, Handle, ValueHandle, Properties, Uuid, More) =>
			{
				if (Status == (ushort) CsrGattStatus.UNKNOWN_REQUEST)
				{
					// There are no characteristics
					tcs.SetResult(characteristics);
					return;
				}

				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("CharacteristicDiscovered", Status));
					return;
				}

				var cacheChar = new CsrGattCharacteristic(this, Handle, ValueHandle,
					0, (GattCharacteristicProperties)Properties, Uuid);

				// Each new characteristic closes the previous one's range at its own declaration
				// handle minus 1.
				if (previousCharacteristic != null)
					previousCharacteristic.LastHandle = (ushort)(Handle - 1);

				previousCharacteristic = cacheChar;

				characteristics.Add(cacheChar);

				if (More == 0)
				{
					// The last characteristic runs to the service's end handle. For example, a
					// service spanning 0x0010-0x0020 with characteristics declared at 0x0011,
					// 0x0014 and 0x0018 gives last handles 0x0013, 0x0017 and 0x0020.
					cacheChar.LastHandle = endHandle;
					tcs.SetResult(characteristics);
				}
			};

			// Queue handler first
			characteristicDiscovered.Enqueue(handler);

			// Timeout
			var cts = new CancellationTokenSource();
			var delayTask = Task.Delay(Timeout, cts.Token);
			cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent =>
			{
				lock (characteristicDiscovered)
					characteristicDiscovered.Dequeue();

				if (antecedent.Result == tcs.Task)
				{
					cts.Cancel();
					return;
				}

				tcs.TrySetException(new IOException(
					"No CharacteristicDiscovered event received from BLE device"));
			});

			return tcs;
		}

		/// <summary>
		/// Discovers all characteristics in service.Handle..service.LastHandle under the request
		/// semaphore. The list goes to the caller and is not stored in this client.
		/// </summary>
		internal async Task<IList<IGattCharacteristic>>
			GetCharacteristics(CsrGattService service)
		{
			if (service == null)
				throw new ArgumentNullException("service");

			CheckConnected();

			await bleMaster.gattRequestSempahore.WaitAsync();
			TaskCompletionSource<IList<IGattCharacteristic>> tcs;
			try
			{
				Task cleanup;

				lock (characteristicDiscovered)
				{
					bleMaster.WaitDeviceReady();
					tcs = CharacteristicDiscoveryTask(service.Handle, service.LastHandle, out cleanup);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientDiscoverAllCharacteristics(cid.Value, service.Handle, service.LastHandle),
						tcs, "CsrGattClientDiscoverAllCharacteristics");
				}

				await cleanup;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
			}

			return await tcs.Task;
		}

		internal async Task<IList<IGattDescriptor>> GetDescriptors(CsrGattCharacteristic characteristic)
		{
			CheckConnected();

			// Note: No permitted to check if service handle is set because service is created by CsrService.Discover

			// Do not discover any descriptors if there is no chance of finding any
			if (characteristic.ValueHandle + 1 > characteristic.LastHandle)
				return new List<IGattDescriptor>();

			// Descriptors are searched from ValueHandle + 1 through LastHandle. ValueHandle 0x0012
			// with LastHandle 0x0013 searches only 0x0013, while LastHandle 0x0012 has already
			// returned an empty list above without sending a request. UNKNOWN_REQUEST completes
			// with whatever was found.
			var tcs = new TaskCompletionSource<IList<IGattDescriptor>>();
			IList<IGattDescriptor> descriptors = new List<IGattDescriptor>();
			DescriptorDiscoveredEvent handler = (Status, Handle, Uuid, More) =>
			{
				if (Status == (ushort) CsrGattStatus.UNKNOWN_REQUEST)
				{
					tcs.SetResult(descriptors);
					return;
				}

				if (Status != (ushort) CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("DescriptorDiscovered", Status));
					return;
				}

				var cacheDesc = new CsrGattDescriptor(this, Handle, Uuid);
				descriptors.Add(cacheDesc);

				if (More == 0)
					tcs.TrySetResult(descriptors);
			};

			// Here the cleanup continuation is created before the handler is enqueued; both happen
			// after the semaphore is taken.
			await bleMaster.gattRequestSempahore.WaitAsync();
			try
			{
				var cts = new CancellationTokenSource();
				var delayTask = Task.Delay(Timeout, cts.Token);
				var cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent =>
				{
					lock (descriptorDiscovered)
						descriptorDiscovered.Dequeue();

					if (antecedent.Result == tcs.Task)
					{
						cts.Cancel();
						return;
					}

					tcs.TrySetException(new IOException(
						"No DescriptorDiscovered event received from BLE device"));
				});

				lock (descriptorDiscovered)
				{
					bleMaster.WaitDeviceReady();
					descriptorDiscovered.Enqueue(handler);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientDiscoverAllCharacteristicDescriptors(cid.Value, (ushort)(characteristic.ValueHandle + 1),
						characteristic.LastHandle), tcs, "CsrGattClientDiscoverAllCharacteristicDescriptor");
				}

				await cleanup;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
			}

			return await tcs.Task;
		}

		/// <summary>
		/// Shared by Write and WriteWithoutResponse. A success status completes the task with true,
		/// and any other status faults it with the status description.
		/// </summary>
		private TaskCompletionSource<bool> CharacteristicWriteTask(ushort handle, out Task cleanup)
		{
			var tcs = new TaskCompletionSource<bool>();
			CharacteristicWrittenEvent handler = (Status, Handle) =>
			{
				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("CharacteristicWritten", Status));
					return;
				}

				tcs.TrySetResult(true);
			};

			// Queue handler first
			lock (characteristicWritten)
				characteristicWritten.Enqueue(handler);

			var cts = new CancellationTokenSource();
			var delayTask = Task.Delay(Timeout, cts.Token);
			cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent =>
			{
				lock (characteristicWritten)
					characteristicWritten.Dequeue();

				if (antecedent.Result == tcs.Task)
				{
					cts.Cancel();
					return;
				}

				tcs.TrySetException(new IOException(
					"No CharacteristicWritten event received from BLE device"));
			});

			return tcs;
		}

		/// <summary>
		/// Rejects null and values over 255 bytes before checking the connection.
		/// </summary>
		internal async Task Write(ushort handle, byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (value.Length > 255)
				throw new ArgumentOutOfRangeException("Value must not exceed 255 bytes in length");

			CheckConnected();

			await bleMaster.gattRequestSempahore.WaitAsync();
			TaskCompletionSource<bool> retval;
			try
			{
				Task cleanup;
				lock (characteristicWritten)
				{
					bleMaster.WaitDeviceReady();
					
					// The handler is queued before either write is sent. With mtu 23, values up to
					// 20 bytes use a single write and 21 to 255 bytes use the long write. While
					// mtu is still 0, mtu - 3 is -3, so every value takes the long write.
					retval = CharacteristicWriteTask(handle, out cleanup);
					
					// CSR example suggests doing this
					if (value.Length <= mtu - 3)
						CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
							CsrGattClientWriteCharacteristic(cid.Value, handle, value),
							retval, "CsrGattClientWriteCharacteristic");
					else
						CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
							CsrGattClientWriteLongCharacteristic(cid.Value, handle, value),
							retval, "CsrGattClientWriteLongCharacteristic");
				}

				await cleanup;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
			}

			await retval.Task;
		}

		/// <summary>
		/// Rejects values over 255 bytes or over mtu - 3, so it needs a known MTU. It still waits
		/// for a CharacteristicWritten event through the same queue as Write;
		/// CharacteristicWriteTask takes the queue lock for the enqueue.
		/// </summary>
		internal async Task WriteWithoutResponse(ushort handle, byte[] value)
		{
			if (value == null)
				throw new ArgumentNullException("value");

			if (value.Length > 255)
				throw new ArgumentOutOfRangeException("Value must not exceed 255 bytes in length");

			if (value.Length > mtu - 3)
				throw new ArgumentOutOfRangeException("value", "Length must be less than or equal to ATT_MTU-3");

			await bleMaster.gattRequestSempahore.WaitAsync();
			TaskCompletionSource<bool> retval;
			try
			{
				Task cleanup;

				if (value.Length > mtu - 3)
				{
					// Make a copy for truncation
					byte[] copy = new byte[mtu - 3]; 
					Array.Copy(value, copy, copy.Length);
					value = copy;
				}

				bleMaster.WaitDeviceReady();
				retval = CharacteristicWriteTask(handle, out cleanup);
				CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol
					.CsrGattClientWriteWithoutResponse(cid.Value, handle, value), retval,
					"CsrGattClientWriteWithoutResponse");
				
				await cleanup;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
			}

			await retval.Task;
		}

		/// <summary>
		/// The first success event completes the task with its value regardless of More, and a
		/// non-success status faults it.
		/// </summary>
		internal async Task<byte[]> Read(ushort handle)
		{
			CheckConnected();
			
			var tcs = new TaskCompletionSource<byte[]>();
			CharacteristicValueReadEvent handler = (Status, Handle, Value, More) =>
			{
				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("CharacteristicValueRead", Status));
					return;
				}

				tcs.TrySetResult(Value);
			};

			await bleMaster.gattRequestSempahore.WaitAsync();
			try
			{
				var cts = new CancellationTokenSource();
				var delayTask = Task.Delay(Timeout, cts.Token);
				var cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent => {
					lock (characteristicValueRead)
						characteristicValueRead.Dequeue();

					if (antecedent.Result == tcs.Task) {
						cts.Cancel();
						return;
					}

					tcs.TrySetException(new IOException(
						"No CharacteristicValueRead event received from BLE device"));
				});

				lock (characteristicValueRead)
				{
					bleMaster.WaitDeviceReady();
					characteristicValueRead.Enqueue(handler);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientReadCharacteristic(cid.Value, handle), tcs,
						"CsrGattClientReadCharacteristic");
				}

				await cleanup;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
			}

			return await tcs.Task;
		}

		/// <summary>
		/// timeout counts units of 100 ms, so timeout 50 gives 50*100 + 1000 = 6000 ms before the
		/// cleanup fails the connect. The handler only records cid and isPendingConnect on a
		/// pending status. On SUCCESS it stores cid and mtu, raises LinkChanged and completes, and
		/// any other status faults the task.
		/// </summary>
		internal async Task Connect(ushort timeout, int? taskId)
		{
			using (TraceActivity(string.Format("(Task) Connect @{0}", taskId)))
			{
				TraceState();
				TraceInfo("timeout={0}", timeout);

				var tcs = new TaskCompletionSource<bool>();
				ConnectedEvent handler = (Cid, Status, Flags, Mtu) =>
				{
					using (TraceActivity("(Delegate) Connect:handler"))
					{
						if (Status == (ushort) CsrGattStatus.LL_CONNECTION_PENDING)
						{
							// Connection started, but not complete
							TraceInfo("initialising cid={0} status={1} flags={2} mtu={3}",
								Cid, Status, Flags, Mtu);
							this.cid = Cid;
							this.isPendingConnect = true;

							// Don't resolve connection task on connection pending
							// Don't check if Mtu set yet, won't be for CSR v1.4
						}
						else if (Status == (ushort) CsrGattStatus.SUCCESS)
						{
							TraceInfo("success cid={0} status={1} flags={2} mtu={3}",
								Cid, Status, Flags, Mtu);
							this.cid = Cid;
							this.mtu = Mtu; // CSR 1.4 doesn't set in GattConnectCfm
							this.isPendingConnect = false;

							if (LinkChanged != null)
								LinkChanged(null, new LinkChangedEventArgs {connected = true});

							TraceInfo("TrySetResult(true) tcs @" + tcs.Task.Id);
							tcs.TrySetResult(true);
						}
						else
						{
							isPendingConnect = false;
							if (LinkChanged != null)
								LinkChanged(null, new LinkChangedEventArgs {
									connected = false, message = StatusDescription(Status) });

							var ex = ExceptionFromGattStatus("Connect, ", Status);
							TraceWarn(ex.Message);
							tcs.TrySetException(ex);
						}
					}
				};

				var delayMillis = timeout*100 + 1000; // 1 second after 1-255 timeout has expired
				var cts = new CancellationTokenSource();
				var delay = Task.Delay(delayMillis, cts.Token);
				// Dequeues only if a handler remains. On timeout it raises LinkChanged with
				// connected false and then faults tcs.
				var cleanup = Task.WhenAny(tcs.Task, delay).ContinueWith(antecedent =>
				{
					using (TraceActivity(string.Format("(Task) Connect:cleanup @{0}", Task.CurrentId)))
					{
						lock (connected)
						{
							if (connected.Count > 0)
							{
								TraceInfo("connect handler dequeue");
								connected.Dequeue();
							}
						}

						if (antecedent.Result == tcs.Task)
						{
							cts.Cancel();
							return;
						}

						if (LinkChanged != null)
							LinkChanged(null, new LinkChangedEventArgs {
								connected = false,
								message = "No Connected event received from BLE device"});

						TraceWarn("No Connected event received from BLE device");
						tcs.TrySetException(new IOException("No Connected event received from BLE device"));
					}
				});

				// Must queue handler BEFORE calling CsrGattClientConnect to ensure connect indication always received

				lock (connected)
				{
					TraceInfo("connect handler enqueue");
					connected.Enqueue(handler);

					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.CsrGattClientConnect(
						(byte)connection.SlaveAddress.type,
						connection.SlaveAddress.bdAddr, (byte)1,
						(byte)(timeout > 0 ? 1 : 0)),
						tcs, "CsrGattClientConnect");
				}

				// With timeout 0 the cleanup is not awaited, but it still runs after the 1000 ms
				// delay, so an unanswered connect faults tcs at that point.
				if (timeout > 0)
				{
					using (TraceWaiter("Waiting for cleanup @" + cleanup.Id))
						await cleanup;
				}

				using (TraceWaiter("Waiting for tcs @" + tcs.Task.Id))
					await tcs.Task;
			}
		}

		/// <summary>
		/// Lets each cached service drop its own cache, then replaces the service list and empties
		/// valueHandleMap. The next primary-service request therefore queries the device.
		/// </summary>
		internal void InvalidateCache()
		{
			allServicesDiscovered = false;

			foreach (var svc in services.Values)
				((CsrGattService)svc).InvalidateCache();

			services = new SortedList<ushort, IGattService>();
			valueHandleMap.Clear();
		}

		/// <summary>
		/// Returns at once when cid is null. Otherwise it drops the caches, queues the handler,
		/// requests the disconnect and waits up to Timeout. OnDisconnected runs the handler before
		/// clearing cid and mtu.
		/// </summary>
		internal async Task Disconnect()
		{
			using (TraceActivity(string.Format("(Task) Disconnect @{0}", Task.CurrentId)))
			{
				TraceState();

				if (cid == null)
					return;

				var tcs = new TaskCompletionSource<bool>();
				DisconnectedEvent handler = (Description) =>
				{
					using (TraceActivity("(Delegate) Disconnect:handler"))
					{
						isPendingConnect = false;
						TraceInfo("TrySetResult(true) for tcs @" + tcs.Task.Id);
						tcs.TrySetResult(true);
					}
				};

				var cts = new CancellationTokenSource();
				var delay = Task.Delay(Timeout, cts.Token);
				var cleanup = Task.WhenAny(tcs.Task, delay).ContinueWith(antecedent =>
				{
					using (TraceActivity(string.Format("(Task) Disconnect:cleanup @{0}", Task.CurrentId)))
					{
						lock (disconnected)
						{
							TraceInfo("disconnect handler dequeue");
							disconnected.Dequeue();
						}

						if (antecedent.Result == tcs.Task)
						{
							cts.Cancel();
							return;
						}

						if (LinkChanged != null)
							LinkChanged(null, new LinkChangedEventArgs
							{
								connected = false,
								message = "No Disconnected event received from BLE device"
							});

						TraceWarn("No Disconnected event received from BLE device");
						tcs.TrySetException(new IOException("No Disconnected event received from BLE device"));
					}
				});

				// Don't disconnect until the GATT connection is invalidated. The CSR 1.4 stack returns
				// connected == true in the event of a spontaneous disconnection until the caches are refreshed.

				InvalidateCache();

				bleMaster.WaitDeviceReady();

				// Must queue handler first
				TraceInfo("disconnect handler enqueue");
				disconnected.Enqueue(handler);

				CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
					CsrGattClientDisconnect(cid.Value),
					tcs, "CsrGattClientDisconnect");

				await cleanup;
				await tcs.Task;
			}
		}

		/// <summary>
		/// Handler signatures for the queues, taking UUIDs already converted to Guid. The
		/// disconnected handler receives a status description instead of the raw status.
		/// </summary>
		private delegate void CharacteristicDiscoveredEvent(ushort Status, ushort Handle, ushort ValueHandle, byte Properties, Guid Uuid, byte More);
		private delegate void CharacteristicValueReadEvent(ushort Status, ushort Handle, byte[] Value, byte More);
		private delegate void CharacteristicValueReadLongEvent(ushort Status, ushort Handle, ushort Offset, byte[] Value, byte More);
		private delegate void CharacteristicWrittenEvent(ushort Status, ushort Handle);
		private delegate void ConnectedEvent(ushort Cid, ushort Status, ushort Flags, ushort Mtu);
		private delegate void DescriptorDiscoveredEvent(ushort Status, ushort Handle, Guid Uuid, byte More);
		private delegate void DisconnectedEvent(string message);
		private delegate void ExchangeMtuRspEvent(ushort Status, ushort Mtu);
		private delegate void MultipleCharacteristicValueReadEvent(ushort Status, byte[] Value);
		private delegate void ServiceDiscoveredEvent(ushort Status, ushort Handle, ushort EndHandle, Guid Uuid, byte More);
	}
}
