/*
 * Drives firmware upgrades of attached devices within a device upgrade session. StartDetecting
 * creates the stored session and subscribes to the facade's attach, detach, progress and
 * upload-result events. StopDetecting unsubscribes, stops the facade and deletes the session, so
 * the two calls pair per session id. Attach, detach and upload-result events are pushed through
 * the action queue keyed by session id, and each one opens a write transaction on the stored
 * session and changes it through DeviceUpgradeSessionDecorator. The session holds the attached
 * devices and at most one UpdatingDevice. UploadCosmosDeviceFirmware sets that slot before
 * uploading, the upload-result handlers clear it, and every outcome is reported through the
 * callbacks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
	/// <summary>
	/// Exported as a singleton, so one instance and one set of facade subscriptions serve every
	/// caller. A second StartDetecting for a session id that is still stored throws before any
	/// handler is added.
	/// </summary>
	[Export("Implementation", typeof(IDeviceFirmwareUpgradeManager), IsSingleton = true)]
	internal sealed class DeviceFirmwareUpgradeManager : IDeviceFirmwareUpgradeManager, ILoggable
	{
		private readonly ICosmosDeviceManagerFacade cosmosDeviceManagerFacade;
		private readonly IDeviceUpgradeSessionStorage sessionStorage;
		private readonly IUpgraderConfiguration configuration;
		private readonly ICosmosDeviceServerApi serverCommunication;
		private readonly IDeviceFirmwareUpgradeCallbacks callbacks;
		private readonly IStreamingDeviceFactory streamingDeviceFactory;
		/// <summary>
		/// Optional import; when none is supplied it stays null and Logging returns null.
		/// </summary>
		private readonly Lazy<ILogging<DeviceFirmwareUpgradeManager>> logging;
		private readonly IActionQueue actionQueue;

		[ImportingConstructor]
		public DeviceFirmwareUpgradeManager(ICosmosDeviceManagerFacade cosmosDeviceManagerFacade,
			IDeviceUpgradeSessionStorage sessionStorage,
			IUpgraderConfiguration configuration,
			ICosmosDeviceServerApi serverCommunication,
			IDeviceFirmwareUpgradeCallbacks callbacks,
			IStreamingDeviceFactory streamingDeviceFactory,
			IActionQueue actionQueue,
			[Instance(IsOptional = true)] Lazy<ILogging<DeviceFirmwareUpgradeManager>> logging = null)
		{
			this.cosmosDeviceManagerFacade = cosmosDeviceManagerFacade;
			this.sessionStorage = sessionStorage;
			this.configuration = configuration;
			this.serverCommunication = serverCommunication;
			this.callbacks = callbacks;
			this.streamingDeviceFactory = streamingDeviceFactory;
			this.logging = logging;
			this.actionQueue = actionQueue;
		}

		public ILogging Logging
		{
			get
			{
				return this.logging?.Value;
			}
		}

		public void StartDetecting(string deviceUpgradeSessionId)
		{
			this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}.{nameof(this.StartDetecting)} called with {nameof(deviceUpgradeSessionId)} of '{deviceUpgradeSessionId}'.");

			// Throws before any handler is attached, so a rejected start leaves no subscriptions
			// behind.
			this.EnsureDeviceUpgradeSessionCreated(deviceUpgradeSessionId);

			this.cosmosDeviceManagerFacade.DeviceAttached += this.CosmosDeviceManagerFacadeOnDeviceAttached;
			this.cosmosDeviceManagerFacade.DeviceDetached += this.CosmosDeviceManagerFacadeOnDeviceDetached;
			this.cosmosDeviceManagerFacade.ProgressChanged += this.CosmosDeviceManagerFacadeOnProgressChanged;
			this.cosmosDeviceManagerFacade.UploadFailed += this.CosmosDeviceManagerFacadeOnUploadFailed;
			this.cosmosDeviceManagerFacade.UploadSucceeded += this.CosmosDeviceManagerFacadeOnUploadSucceeded;
			// The handlers do not use this argument directly; they read the session id from each
			// event's arguments.
			this.cosmosDeviceManagerFacade.StartDetecting(this.configuration.Manufacturer, deviceUpgradeSessionId);
		}

		public void StopDetecting(string deviceUpgradeSessionId)
		{
			this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}.{nameof(this.StopDetecting)} called with {nameof(deviceUpgradeSessionId)} of '{deviceUpgradeSessionId}'.");

			this.cosmosDeviceManagerFacade.DeviceAttached -= this.CosmosDeviceManagerFacadeOnDeviceAttached;
			this.cosmosDeviceManagerFacade.DeviceDetached -= this.CosmosDeviceManagerFacadeOnDeviceDetached;
			this.cosmosDeviceManagerFacade.ProgressChanged -= this.CosmosDeviceManagerFacadeOnProgressChanged;
			this.cosmosDeviceManagerFacade.UploadFailed -= this.CosmosDeviceManagerFacadeOnUploadFailed;
			this.cosmosDeviceManagerFacade.UploadSucceeded -= this.CosmosDeviceManagerFacadeOnUploadSucceeded;

			// Queued actions that run after this point see IsDetectionStopped and return without
			// opening the session deleted below.
			this.cosmosDeviceManagerFacade.StopDetecting();
			this.sessionStorage.DeleteDeviceUpgradeSession(deviceUpgradeSessionId);
		}

		/// <summary>
		/// Reserves the session's single update slot for the device and registers the start with
		/// the server. It then starts the upload outside the transaction; the result arrives later
		/// through UploadSucceeded or UploadFailed.
		/// </summary>
		public void UploadCosmosDeviceFirmware(string deviceUpgradeSessionId, int serialNumber)
		{
			this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}.{nameof(this.UploadCosmosDeviceFirmware)} called with {nameof(deviceUpgradeSessionId)} of '{deviceUpgradeSessionId}' and {nameof(serialNumber)} of {serialNumber}.");
			string packagePath;
			// The in-progress check, the server call and StartUpdate run under one write
			// transaction. The early returns dispose it without Commit, having changed nothing.
			using (var tx = this.sessionStorage.GetDeviceUpgradeSessionForWrite(deviceUpgradeSessionId))
			{
				var session = new DeviceUpgradeSessionDecorator(tx.Session);

				if (session.UpgradeInProgress)
				{
					throw new InvalidOperationException("Upgrade already in progress.");
				}

				// SingleOrDefault throws if two attached devices share this serial number.
				StreamingDevice device = session.GetDeviceBySerialNumber(serialNumber);
				if (device == null)
				{
					this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}.{nameof(this.UploadCosmosDeviceFirmware)} Device with SerialNumber: {serialNumber} was already removed for DeviceUpgradeSessionId: {deviceUpgradeSessionId}");
					// The device detached before the upload was requested; this is reported as a
					// finished upload rather than thrown.
					this.callbacks.RaiseDeviceUploadFinished(deviceUpgradeSessionId, serialNumber, DeviceUpgradeStatus.DeviceAlreadyRemoved);
					return;
				}

				// .Result blocks the calling thread until the server answers, and a failed task
				// surfaces as an AggregateException.
				var callStart = this.serverCommunication.UpgradeStartedAsync(deviceUpgradeSessionId, device.PackageId, device.DeviceInformation, device.SerialNumber.ToString(CultureInfo.InvariantCulture)).Result;

				if (callStart.Status != ErrorCode.Ok)
				{
					this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}.{nameof(this.UploadCosmosDeviceFirmware)} Device with SerialNumber: {serialNumber} will not be updated due to server communication error: {callStart.Status} for DeviceUpgradeSessionId: {deviceUpgradeSessionId}");
					this.callbacks.RaiseDeviceUploadFinished(deviceUpgradeSessionId, serialNumber, DeviceUpgradeStatus.StartServerCommunicationError);
					return;
				}

				// The PackageId from the start response is stored as the update's Token, which the
				// upload-result handlers send back to the server.
				session.StartUpdate(serialNumber, callStart.PackageId);
				packagePath = device.PackagePath;

				tx.Commit();
			}

			// Called only after Commit, so the stored UpdatingDevice exists before the facade can
			// raise an upload-result event.
			this.cosmosDeviceManagerFacade.UploadFirmware(serialNumber, packagePath);
		}

		#region Event Handlers
		/// <summary>
		/// Queued per session. It reports the end to the server with the stored update info, clears
		/// the slot and raises Ok. If the server call throws, StopUpdate and Commit are skipped and
		/// the slot stays taken.
		/// </summary>
		private void CosmosDeviceManagerFacadeOnUploadSucceeded(object sender, CosmosDeviceUploadSucceededEventArgs e)
		{
			var serialNumber = e.SerialNumber;
			var deviceUpgradeSessionId = e.DeviceUpgradeSessionId;

			this.ExecuteInActionQueueAsync(deviceUpgradeSessionId, async session =>
			{
				// Throws when no update is stored for this serial number, for example when the
				// session is updating another device.
				var info = session.GetUpdateInfoBySerialNumber(serialNumber);
				this.Log().Debug($"UploadSucceeded for: {info}");
				await this.serverCommunication.UpgradeEndedAsync(deviceUpgradeSessionId, info.Token, info.PackageId, info.AvailableFirmwareVersion.ToString(), info.DeviceInformation, info.SerialNumber.ToString());
				session.StopUpdate(serialNumber);

				this.callbacks.RaiseDeviceUploadFinished(deviceUpgradeSessionId, serialNumber, DeviceUpgradeStatus.Ok);
			});
		}

		/// <summary>
		/// Mirrors the success handler but reports UpgradeFailed to the server and raises
		/// UploadToDeviceFailed.
		/// </summary>
		private void CosmosDeviceManagerFacadeOnUploadFailed(object sender, CosmosDeviceUploadFailedEventArgs e)
		{
			var serialNumber = e.SerialNumber;
			var deviceUpgradeSessionId = e.DeviceUpgradeSessionId;

			this.ExecuteInActionQueueAsync(deviceUpgradeSessionId, async session =>
			{
				var info = session.GetUpdateInfoBySerialNumber(serialNumber);
				this.Log().Debug($"UploadFailed for: {info}");
				await this.serverCommunication.UpgradeFailedAsync(deviceUpgradeSessionId, info.Token, info.PackageId, info.DeviceInformation, info.SerialNumber.ToString());
				session.StopUpdate(serialNumber);

				this.callbacks.RaiseDeviceUploadFinished(deviceUpgradeSessionId, serialNumber, DeviceUpgradeStatus.UploadToDeviceFailed);
			});
		}

		/// <summary>
		/// Not queued: progress is forwarded straight away on whichever thread raises the event,
		/// without touching the session.
		/// </summary>
		private void CosmosDeviceManagerFacadeOnProgressChanged(object sender, CosmosDeviceUploadProgressEventArgs e)
		{
			this.callbacks.RaiseDeviceUpgradeProgress(e.DeviceUpgradeSessionId, e.SerialNumber, e.PercentDone, e.Remaining);
		}

		private void CosmosDeviceManagerFacadeOnDeviceDetached(object sender, CosmosDeviceDetachedEventArgs e)
		{
			var deviceUpgradeSessionId = e.DeviceUpgradeSessionId;

			this.ExecuteInActionQueue(deviceUpgradeSessionId, (session) =>
			{
				// A detach for a device id not in the session returns null and raises nothing.
				var removedDevice = session.RemoveDevice(e.DeviceId);

				if (removedDevice != null)
				{
					this.callbacks.RaiseDeviceRemoved(deviceUpgradeSessionId, removedDevice.SerialNumber);
				}
			});
		}

		private void CosmosDeviceManagerFacadeOnDeviceAttached(object sender, CosmosDeviceAttachedEventArgs e)
		{
			var deviceUpgradeSessionId = e.DeviceUpgradeSessionId;

			// Read outside the queue. With no stored session or no UpdatingDevice this is null,
			// which never equals an int, so the device goes on to the queued step.
			var updatingDeviceSerialNumber = this.sessionStorage.GetDeviceUpgradeSessionForRead(deviceUpgradeSessionId)?.UpdatingDevice?.SerialNumber;
			var deviceSerialNumber = e.Device.SerialNumber;
			if (updatingDeviceSerialNumber == deviceSerialNumber)
			{
				this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}: {e.Device} has been detected but it's currently being updated. Something went wrong, not reporting this device.");
				return;
			}

			this.ExecuteInActionQueueAsync(deviceUpgradeSessionId, async (session) =>
			{
				// Checked again inside the queue by serial number, so a repeated attach event for
				// a device already added is dropped.
				if (session.GetDeviceBySerialNumber(e.Device.SerialNumber) != null)
				{
					this.Log().Debug($"{nameof(DeviceFirmwareUpgradeManager)}: {e.Device} has been detected but it's already in session.");
					return;
				}

				// The factory may query the server and download a package; this happens while the
				// write transaction is open.
				var device = await this.streamingDeviceFactory.CreateAsync(deviceUpgradeSessionId, e.Device);
				session.AddDevice(device);
				this.callbacks.RaiseDeviceDetected(deviceUpgradeSessionId, device);
			});
		}
		#endregion

		/// <summary>
		/// Rejects a null or empty id and an id whose session already exists, then creates and
		/// commits an empty session so later reads and writes find it.
		/// </summary>
		private void EnsureDeviceUpgradeSessionCreated(string deviceUpgradeSessionId)
		{
			if (String.IsNullOrEmpty(deviceUpgradeSessionId))
			{
				// ArgumentNullException is thrown for an empty string as well as for null.
				throw new ArgumentNullException($"{nameof(deviceUpgradeSessionId)}", $"DeviceUpgradeSessionId is null or empty.");
			}

			var session = this.sessionStorage.GetDeviceUpgradeSessionForRead(deviceUpgradeSessionId);

			if (session != null)
			{
				throw new InvalidOperationException("Detecting (device upgrade session) is already in progress. Id: " + session.DeviceUpgradeSessionId);
			}

			if (!this.sessionStorage.TryGetOrCreateDeviceUpgradeSessionForWrite(deviceUpgradeSessionId, out var tx))
			{
				throw new InvalidOperationException($"Unable to {nameof(IDeviceUpgradeSessionStorage.TryGetOrCreateDeviceUpgradeSessionForWrite)} for '{deviceUpgradeSessionId}'");
			}

			using (tx)
			{
				// Nothing is changed before Commit; committing is what persists the newly created
				// session.
				tx.Commit();
			}
		}

		/// <summary>
		/// Runs the action later on the queue for this session id inside a write transaction. It
		/// does nothing once detection has stopped, and it commits only if the action returns
		/// without throwing.
		/// </summary>
		private void ExecuteInActionQueue(string deviceUpgradeSessionId, Action<DeviceUpgradeSessionDecorator> toExecute)
		{
			this.actionQueue.QueueAction(
				deviceUpgradeSessionId, 
				() =>
				{

					if (this.cosmosDeviceManagerFacade.IsDetectionStopped())
					{
						return;
					}
					using (var tx = this.sessionStorage.GetDeviceUpgradeSessionForWrite(deviceUpgradeSessionId))
					{
						toExecute(new DeviceUpgradeSessionDecorator(tx.Session));
						tx.Commit();
					}
				},
				nameof(this.ExecuteInActionQueue));
		}

		/// <summary>
		/// Async form of ExecuteInActionQueue: Commit runs only after the awaited action completes
		/// without throwing.
		/// </summary>
		private void ExecuteInActionQueueAsync(string deviceUpgradeSessionId, Func<DeviceUpgradeSessionDecorator, Task> toExecute)
		{
			this.actionQueue.QueueAsyncAction(
				deviceUpgradeSessionId,
				async () =>
				{
					if (this.cosmosDeviceManagerFacade.IsDetectionStopped())
					{
						return;
					}
					using (var tx = this.sessionStorage.GetDeviceUpgradeSessionForWrite(deviceUpgradeSessionId))
					{
						await toExecute(new DeviceUpgradeSessionDecorator(tx.Session));
						tx.Commit();
					}
				},
				nameof(this.ExecuteInActionQueueAsync));
		}
	}

	/// <summary>
	/// Adds rules on top of a stored session: unique device ids, at most one updating device, and
	/// update lookups that must match a serial number. Changes go to the wrapped session object and
	/// persist only when the caller's transaction commits.
	/// </summary>
	internal sealed class DeviceUpgradeSessionDecorator
	{
		/// <summary>
		/// Static, so one lock is shared by every decorator across all sessions. It guards only
		/// AddDevice and RemoveDevice.
		/// </summary>
		private static readonly object Semaphore = new object();

		private readonly DeviceUpgradeSession session;

		public DeviceUpgradeSessionDecorator(DeviceUpgradeSession session)
		{
			this.session = session;
		}

		public bool UpgradeInProgress
		{
			get { return this.session.UpdatingDevice != null; }
		}

		public void AddDevice(StreamingDevice device)
		{
			lock (Semaphore)
			{
				if (this.GetDeviceById(device.Id) != null)
				{
					throw new InvalidOperationException("Device already in session with Id: " + device.Id);
				}

				// A null or empty list is replaced by a one-element array.
				if (this.session.AttachedDevices == null || this.session.AttachedDevices.Length == 0)
				{
					this.session.AttachedDevices = new[] { device };
				}
				else
				{
					// Builds a new array rather than changing the old one; duplicate serial
					// numbers are not rejected here, only duplicate ids.
					this.session.AttachedDevices = this.session.AttachedDevices.Concat(new List<StreamingDevice> { device }).ToArray();
				}
			}
		}

		public StreamingDevice RemoveDevice(string deviceId)
		{
			lock (Semaphore)
			{
				var device = this.GetDeviceById(deviceId);

				if (device != null)
				{
					// Filters by Id, so the returned device is the one that was removed, or null
					// when none matched.
					this.session.AttachedDevices = this.session.AttachedDevices.Where(x => x.Id != device.Id).ToArray();
				}

				return device;
			}
		}

		/// <summary>
		/// Records a snapshot of the device's version, package and information plus the token. For
		/// example, StartUpdate(1234, "t") when serial 1234 is attached and no update is stored
		/// fills the slot; a second call throws.
		/// </summary>
		public void StartUpdate(int serialNumber, string token)
		{
			var device = this.GetDeviceBySerialNumber(serialNumber);

			if (device == null)
			{
				throw new ArgumentException($"No device for SerialNumber: {serialNumber}");
			}

			if (this.session.UpdatingDevice != null)
			{
				throw new InvalidOperationException($"Can't start update for {device}. Update already in progress for {this.session.UpdatingDevice}");
			}

			this.session.UpdatingDevice = new UpdateInfo()
			{
				SerialNumber = serialNumber,
				AvailableFirmwareVersion = device.AvailableFirmwareVersion,
				PackageId = device.PackageId,
				Token = token,
				DeviceInformation = device.DeviceInformation,
			};
		}

		/// <summary>
		/// Clears whatever update is stored; serialNumber is used only in the error message.
		/// </summary>
		public void StopUpdate(int serialNumber)
		{
			if (this.session.UpdatingDevice == null)
			{
				throw new InvalidOperationException($"Can't stop update for Device with SerialNumber: {serialNumber}. Update already stopped.");
			}

			this.session.UpdatingDevice = null;
		}

		public StreamingDevice GetDeviceBySerialNumber(int serialNumber)
		{
			// Returns null when AttachedDevices is null.
			return this.session.AttachedDevices?.SingleOrDefault(x => x.SerialNumber == serialNumber);
		}

		private StreamingDevice GetDeviceById(string deviceId)
		{
			return this.session.AttachedDevices?.SingleOrDefault(x => x.Id == deviceId);
		}

		/// <summary>
		/// Throws unless the stored update belongs to exactly this serial number.
		/// </summary>
		public UpdateInfo GetUpdateInfoBySerialNumber(int serialNumber)
		{
			if (this.session.UpdatingDevice == null || this.session.UpdatingDevice.SerialNumber != serialNumber)
			{
				throw new InvalidOperationException($"No update for Device with SerialNumber: {serialNumber}. Update already stopped.");
			}

			return this.session.UpdatingDevice;
		}
	}
}
