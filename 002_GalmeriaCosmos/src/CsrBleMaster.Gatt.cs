/*
 * Implements the IGattClient operations on top of the per-event handler queues declared for this
 * class. Primary services are cached in services, keyed by start handle. serviceDiscoveryLock
 * guards that cache, so the check and fill happen for one caller at a time. The read and MTU
 * methods follow the same request pattern: take gattRequestSempahore, enqueue a handler, send the
 * request, and await a cleanup continuation that dequeues the handler or fails after Timeout
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable DelegateSubtraction

namespace Galmeria.Cosmos
{
	/// <summary>
	/// GATT client objects exposed to libraries.
	/// </summary>
	internal partial class CsrGattClient : IGattClient, IDisposable
	{
		/*
		 * Supported functionality from 3.3
		 */

		private int timeout = 30000;

		/// <summary>
		/// Milliseconds each request waits for its response event before failing with IOException;
		/// the default is 30000. It is read when a request starts, so a change affects only later
		/// requests.
		/// </summary>
		public int Timeout
		{
			get { return timeout; }
			set { timeout = value; }
		}

		/*
		 * Interface IGattClient
		 */

		private SortedList<ushort, IGattService> services = new SortedList<ushort, IGattService>();
		/// <summary>
		/// Maps characteristic value handles to characteristics so OnNotification and OnIndication
		/// can forward values. InvalidateCache clears it.
		/// </summary>
		internal Dictionary<ushort, CsrGattCharacteristic> valueHandleMap = new Dictionary<ushort, CsrGattCharacteristic>();
		/// <summary>
		/// Held across the cache check and discovery in both GetPrimaryServicesAsync overloads, and
		/// always taken before gattRequestSempahore. Dispose disposes and nulls it.
		/// </summary>
		internal SemaphoreSlim serviceDiscoveryLock = new SemaphoreSlim(1); // Semaphore for discovery of services

		/// <summary>
		/// Notification subscribers run before the matching characteristic is told, and Indication
		/// subscribers run after it. Exceptions from subscribers are swallowed.
		/// </summary>
		public event EventHandler<GattCharacteristicValueChangedEventArgs> Notification;
		public event EventHandler<GattCharacteristicValueChangedEventArgs> Indication;

		public BdAddr ServerAddress { get { return connection.SlaveAddress; } }

		/// <summary>
		/// Returns the cached list once a full discovery has succeeded. Otherwise it discovers all
		/// primary services, merges them into the cache and returns the whole cache.
		/// </summary>
		public async Task<IList<IGattService>> GetPrimaryServicesAsync()
		{
			CheckConnected();

			await serviceDiscoveryLock.WaitAsync();

			if (allServicesDiscovered)
			{
				serviceDiscoveryLock.Release();
				return await Task.FromResult(services.Values);
			}

			await bleMaster.gattRequestSempahore.WaitAsync();
			TaskCompletionSource<IList<IGattService>> tcs;
			try
			{
				bleMaster.WaitDeviceReady();
				Task cleanup;

				lock (serviceDiscovered)
				{
					tcs = ServiceDiscoveryTask(out cleanup);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientDiscoverAllPrimaryServices(cid.Value), tcs, "CsrGattClientDiscoverAllPrimaryServices");
				}

				// Result is read only when the task did not fault. Services whose start handle is
				// already cached are skipped, and only then is the cache marked complete.
				Task add = tcs.Task.ContinueWith(antecedent =>
				{
					if (!antecedent.IsFaulted)
					{
						foreach (var s in antecedent.Result)
						{
							if (!services.ContainsKey(s.Handle))
								services.Add(s.Handle, s);
						}

						allServicesDiscovered = true;
					}
				});

				// Awaiting add before the locks are released means the cache is filled before the
				// next caller checks it. Awaiting tcs afterwards rethrows a discovery failure.
				await cleanup;
				await add;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
				serviceDiscoveryLock.Release();
			}
			
			await tcs.Task;
			return services.Values;
		}

		/// <summary>
		/// Answers from the cache when all services are known or a service with this UUID is
		/// already cached. Otherwise it discovers by UUID and merges the results into the cache
		/// without setting allServicesDiscovered. It then returns only the services from this
		/// response.
		/// </summary>
		public async Task<IList<IGattService>> GetPrimaryServicesAsync(Guid uuid)
		{
			byte[] uuidAsBytes = UuidToBytes(uuid);
			CheckConnected();

			await serviceDiscoveryLock.WaitAsync();

			if (allServicesDiscovered || services.Count(s => s.Value.Uuid.Equals(uuid)) > 0)
			{
				serviceDiscoveryLock.Release();
				return await Task.FromResult(
					services.Values.Where(s => s.Uuid.Equals(uuid)).ToList());
			}

			await bleMaster.gattRequestSempahore.WaitAsync();
			TaskCompletionSource<IList<IGattService>> tcs;
			try
			{
				Task cleanup;
				bleMaster.WaitDeviceReady();

				lock (serviceDiscovered)
				{
					tcs = ServiceDiscoveryTask(out cleanup);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientDiscoverPrimaryServicesByUuid(cid.Value, uuidAsBytes), tcs,
						"CsrGattClientDiscoverPrimaryServicesByUuid");
				}
				
				Task add = tcs.Task.ContinueWith(antecedent =>
				{
					if (!antecedent.IsFaulted)
					{
						foreach (var s in antecedent.Result)
						{
							if (!services.ContainsKey(s.Handle))
								services.Add(s.Handle, s);
						}
					}
				});

				await cleanup;
				await add;
			}
			finally
			{
				bleMaster.gattRequestSempahore.Release();
				serviceDiscoveryLock.Release();
			}
							
			return await tcs.Task;
		}

		/// <summary>
		/// Every characteristic is checked before sending: at most 128 of them, each a
		/// CsrGattCharacteristic of this client that passes CheckValid. Handles are sent in the
		/// given order, and the single response value is returned as delivered.
		/// </summary>
		public async Task<byte[]> ReadAsync(IEnumerable<IGattCharacteristic> characteristics)
		{
			// Note: Client is responsible for batching large requests

			if (characteristics == null)
				throw new ArgumentNullException("characteristics");

			var handleArray = characteristics.Select(c => c.ValueHandle).ToArray();

			if (handleArray.Length > 128)
				throw new ArgumentOutOfRangeException("No more than 128 characteristics can be specified");

			foreach (var chr in characteristics)
			{
				if (!(chr is CsrGattCharacteristic) || ((CsrGattCharacteristic)chr).client != this)
					throw new ArgumentException("Characteristic does not belong to this client");

				((CsrGattCharacteristic)chr).CheckValid();
			}

			CheckConnected();

			var tcs = new TaskCompletionSource<byte[]>();
			MultipleCharacteristicValueReadEvent handler = (Status, Value) =>
			{
				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("MultipleCharacteristicValueRead",
						Status));
					return;
				}

				tcs.TrySetResult(Value);
			};

			await bleMaster.gattRequestSempahore.WaitAsync();
			try
			{
				var cts = new CancellationTokenSource();
				var delayTask = Task.Delay(Timeout, cts.Token);
				var cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent =>
				{
					lock (multipleCharacteristicValueRead)
						multipleCharacteristicValueRead.Dequeue();

					if (antecedent.Result == tcs.Task)
					{
						cts.Cancel();
						return;
					}

					tcs.TrySetException(new IOException(
						"No MultipleCharacteristicValueRead event received from BLE device"));
				});

				lock (multipleCharacteristicValueRead)
				{
					bleMaster.WaitDeviceReady();

					multipleCharacteristicValueRead.Enqueue(handler);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.CsrGattClientReadMultipleCharacteristic(cid.Value,
						handleArray), tcs, "CsrGattClientReadMultipleCharacteristic");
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
		/// Collects (handle, value) pairs from successive read events until one has More == 0. It
		/// shares the characteristicValueRead queue with Read, and gattRequestSempahore keeps the
		/// two from overlapping.
		/// </summary>
		public async Task<List<Tuple<ushort, byte[]>>> ReadByUuidAsync(ushort startHandle,
			ushort endHandle, Guid uuid)
		{
			byte[] uuidAsBytes = UuidToBytes(uuid);
			CheckConnected();

			var tcs = new TaskCompletionSource<List<Tuple<ushort, byte[]>>>();
			var result = new List<Tuple<ushort, byte[]>>();
			CharacteristicValueReadEvent handler = (Status, Handle, Value, More) =>
			{
				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("CharacteristicValueRead", Status));
					return;
				}

				result.Add(new Tuple<ushort, byte[]>(Handle, Value));	

				if (More == 0)
					tcs.TrySetResult(result);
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
						CsrGattClientReadCharacteristicByUuid(cid.Value, startHandle, endHandle, uuidAsBytes),
						tcs, "CsrGattClientReadCharacteristicByUuid");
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
		/// Parts are copied into a 512-byte buffer at Offset - startOffset, and the last part fixes
		/// the result length. With startOffset 0, parts at offsets 0 and 22 of 22 bytes and a final
		/// part at 44 of 10 bytes give a 54-byte result.
		/// </summary>
		public async Task<byte[]> ReadLongAsync(ushort handle, ushort startOffset = 0,
			bool pauseScanning = false)
		{
			byte[] result = new byte[512];
			
			CheckConnected();

			var tcs = new TaskCompletionSource<byte[]>();
			CharacteristicValueReadLongEvent handler = (Status, Handle, Offset, Value, More) =>
			{
				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("CharacteristicValueReadLong", Status));
					return;
				}

				// Parts that start before startOffset or are longer than the buffer are ignored.
				if (Offset >= startOffset && Value.Length <= result.Length)
				{
					Array.Copy(Value, 0, result, Offset - startOffset, Value.Length);

					if (More == 0)
					{
						var readLongBytes = new byte[Offset - startOffset + Value.Length];
						Array.Copy(result, readLongBytes, Offset - startOffset + Value.Length);

						tcs.TrySetResult(readLongBytes);
					}
				}
			};

			await bleMaster.gattRequestSempahore.WaitAsync();
			try
			{
				var cts = new CancellationTokenSource();
				var delayTask = Task.Delay(Timeout, cts.Token);
				var cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent => {
					lock (characteristicValueReadLong)
						characteristicValueReadLong.Dequeue();

					if (antecedent.Result == tcs.Task) {
						cts.Cancel();
						return;
					}

					tcs.TrySetException(new IOException(
						"No CharacteristicValueReadLong event received from BLE device"));
				});

				lock (characteristicValueReadLong)
				{
					bleMaster.WaitDeviceReady();
					// When asked to and scanning is active, scanning is paused for the request and
					// resumed in the finally block, even if the read fails or times out.
					if (pauseScanning && bleMaster.activeScanningParams.HasValue)
						bleMaster.EnableScanning(false, 1000);

					characteristicValueReadLong.Enqueue(handler);
						
					if (startOffset == 0)
					{
						CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
							CsrGattClientReadLongCharacteristic(cid.Value, handle), tcs,
							"CsrGattClientReadLongCharacteristic");
					}
					else
					{
						CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
							CsrGattClientReadLongCharacteristicOffset(cid.Value, handle, startOffset), tcs,
							"CsrGattClientReadLongCharacteristicOffse");
					}
				}

				await cleanup;

			}
			finally
			{
				if (pauseScanning && bleMaster.activeScanningParams.HasValue)
					bleMaster.EnableScanning(true, 1000);
				bleMaster.gattRequestSempahore.Release();
			}

			return await tcs.Task;
		}

		/// <summary>
		/// Requests are clamped to 256, so 517 is sent as 256. The MTU from the response is stored,
		/// so later Write calls and WriteWithoutResponse size checks use it.
		/// </summary>
		public async Task<ushort> ExchangeMtuAsync(ushort newMtu)
		{
			CheckConnected();

			// BLE method fails if newMTU is > 256
			newMtu = (ushort)Math.Min(newMtu, (ushort)256);

			var tcs = new TaskCompletionSource<ushort>();
			ExchangeMtuRspEvent handler = (Status, Mtu) =>
			{
				if (Status != (ushort)CsrGattStatus.SUCCESS)
				{
					tcs.TrySetException(ExceptionFromGattStatus("ExchangeMtuRsp", Status));
					return;
				}

				mtu = Mtu; // CSR 1.4 does not include supported MTU in GattConnectCfm, update here

				tcs.TrySetResult(Mtu);
			};

			await bleMaster.gattRequestSempahore.WaitAsync();
			try
			{
				var cts = new CancellationTokenSource();
				var delayTask = Task.Delay(Timeout, cts.Token);
				var cleanup = Task.WhenAny(tcs.Task, delayTask).ContinueWith(antecedent => {
					lock (exchangeMtuRsp)
						exchangeMtuRsp.Dequeue();

					if (antecedent.Result == tcs.Task) {
						cts.Cancel();
						return;
					}

					tcs.TrySetException(new IOException(
						"No ExchangeMtuRsp event received from BLE device"));
				});

				lock (exchangeMtuRsp)
				{
					bleMaster.WaitDeviceReady();
					exchangeMtuRsp.Enqueue(handler);
					CsrBleMaster.CheckNautilusAsync(bleMaster.gattClientProtocol.
						CsrGattClientExchangeMtuReq(cid.Value, newMtu), tcs, "CsrGattClientExchangeMtuReq");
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
		/// Current ATT MTU; 0 until a connect or MTU exchange sets it and again after a disconnect.
		/// </summary>
		public ushort MTU { get { return mtu; } }
	}
}
