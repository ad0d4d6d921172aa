using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	/// <summary>
	/// Base of the Bluetooth LE medium controllers. It keeps the devices the last scan found, by
	/// port, and the medium properties it was initialized with; a platform controller turns a found
	/// device into the generic device its port controller talks to.
	/// </summary>
	/// <typeparam name="TDevice">The platform's device type.</typeparam>
	public abstract class BluetoothLEControllerBase<TDevice> : MediumControllerBase
	{
		private bool isInitialized;

		protected BluetoothLEControllerBase(ILoggerProvider loggerProvider)
			: base(loggerProvider)
		{
		}

		/// <summary>
		/// Devices found by scanning, keyed by port.
		/// </summary>
		protected ConcurrentDictionary<string, TDevice> Devices { get; } = new ConcurrentDictionary<string, TDevice>();

		/// <summary>
		/// Bluetooth LE has no slow and high-speed variants of the link, so no detection
		/// properties are applied on top.
		/// </summary>
		public override bool SupportsHighSpeed => true;

		/// <summary>
		/// Where the running scan reports the ports it finds; null when no scan runs.
		/// </summary>
		protected IPortEnumerationCallback DetectionCallback { get; set; }

		/// <summary>
		/// Registers this controller for the USB attach/detach events of its medium type.
		/// </summary>
		protected void SubscribeUsbDetectEvent()
		{
			if (this is IExtendedMediumController mediumController)
			{
				MediumDetectionBase.SubscribeUsbDetectEvent(mediumController);
			}
		}

		protected void UnsubscribeUsbDetectEvent()
		{
			if (this is IExtendedMediumController mediumController)
			{
				MediumDetectionBase.UnsubscribeUsbDetectEvent(mediumController);
			}
		}

		/// <summary>
		/// Stores the medium's properties; subclasses then set up their platform.
		/// </summary>
		public override Task InitializeAsync(MediumConnection mediumConnection, IEnumerable<MediumProperty> properties, CancellationToken cancellationToken = default)
		{
			this.mediumProperties.Clear();
			if (properties != null)
			{
				this.UpdateMediumProperties(properties.ToArray());
			}

			this.isInitialized = true;
			return Task.CompletedTask;
		}

		/// <summary>
		/// The Bluetooth medium reports no version to check against.
		/// </summary>
		public override void CheckMediumVersion()
		{
		}

		/// <summary>
		/// Open once initialized.
		/// </summary>
		public override Task<bool> GetIsOpenAsync()
		{
			return Task.FromResult(this.isInitialized);
		}

		/// <summary>
		/// Wraps a found device in the generic device its port controller uses.
		/// </summary>
		protected abstract Task<IBluetoothLeDevice> CreateGenericDeviceAsync(TDevice device);

		/// <summary>
		/// Looks up a device that is bonded but was not found by the last scan and adds it to
		/// <see cref="Devices"/>; platforms that can do so override it.
		/// </summary>
		protected virtual void AddBondedDevice(string port)
		{
		}

		/// <summary>
		/// The port controller of a found (or bonded) device; its notifications, connection changes
		/// and GATT errors are passed on to the medium.
		/// </summary>
		protected override async Task<IMediumPortController> CreatePortControllerAsync(string port)
		{
			if (!this.Devices.ContainsKey(port))
			{
				this.AddBondedDevice(port);
			}

			if (!this.Devices.TryGetValue(port, out var found))
			{
				throw new MediumException(ErrorId.PortNotConnected, false, $"No device found for port {port}.");
			}

			var device = await this.CreateGenericDeviceAsync(found).ConfigureAwait(false);
			device.Port = port;
			var portController = new BluetoothLePortController(this.LoggerProvider, device, this);
			portController.CharacteristicValueChanged += this.PortControllerOnCharacteristicValueChanged;
			portController.ConnectionStateChanged += this.PortControllerOnConnectionStateChanged;
			portController.GattErrorOccurred += this.PortControllerOnGattErrorOccurred;
			return portController;
		}

		protected void PortControllerOnCharacteristicValueChanged(object sender, CharacteristicValueOnPortChangedEventArgs e)
		{
			this.GattNotify?.NotifyCharacteristicValueChanged(this.ConnectionId, e.Port, e.ServiceUid, e.CharacteristicUid, e.Value);
		}

		protected void PortControllerOnConnectionStateChanged(object sender, ConnectionStateOnPortChangedEventArgs e)
		{
			this.GattNotify?.NotifyConnectionStateChanged(this.ConnectionId, e.Port, e.ConnectionState);
		}

		protected void PortControllerOnGattErrorOccurred(object sender, GattErrorOnPortEventArgs e)
		{
			this.GattNotify?.NotifyGattErrorOccurred(this.ConnectionId, e.Port, e.GattStatusCode, e.GattErrorDescription, e.ErrorId, e.Context);
		}
	}
}
