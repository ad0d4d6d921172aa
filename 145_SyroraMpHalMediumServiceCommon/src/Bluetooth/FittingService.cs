using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.MediumService.Common.Bluetooth
{
	/// <summary>
	/// The fitting service of a Bluetooth LE instrument. Every fitting operation runs on an
	/// authenticated link: the instrument's challenge is answered with a hash over the challenge
	/// and the fitting-service key (<see cref="ICrypto.CreateHash"/>). No fitting-service key is
	/// shipped, so authentication is refused and the operations that need it fail with
	/// <see cref="ErrorId.MediumConnectionKeyError"/>.
	/// </summary>
	public class FittingService : IFittingService
	{
		private readonly ILogger logger;
		private readonly IBluetoothLeDevice device;
		private readonly ICrypto cryptoProvider;
		private readonly int supervisionTimeout;
		private readonly byte[] fittingServiceKey;
		private bool disposed;

		public FittingService(ILoggerProvider loggerProvider, IBluetoothLeDevice device, ICrypto cryptoProvider, int supervisionTimeout)
		{
			this.logger = loggerProvider?.GetLogger<FittingService>();
			this.device = device ?? throw new ArgumentNullException(nameof(device));
			this.cryptoProvider = cryptoProvider ?? throw new ArgumentNullException(nameof(cryptoProvider));
			this.supervisionTimeout = supervisionTimeout;
			// The key is not shipped.
			this.fittingServiceKey = null;
		}

		public event EventHandler<StatusInformationEventArgs> StatusChanged;

		/// <summary>
		/// True once the instrument accepted the answer to its challenge on this link.
		/// </summary>
		public bool Authenticated { get; private set; }

		public Task<StatusInformation> GetStatusInformationAsync()
			=> RunAuthenticatedAsync<StatusInformation>(nameof(GetStatusInformationAsync));

		public Task<VersionInformation> GetVersionInformationAsync()
			=> RunAuthenticatedAsync<VersionInformation>(nameof(GetVersionInformationAsync));

		public Task<CoreDumpInfo> GetCoreDumpInfoAsync()
			=> RunAuthenticatedAsync<CoreDumpInfo>(nameof(GetCoreDumpInfoAsync));

		public Task<CoreDump[]> GetCoreDumpDataAsync(params int[] coreDumpIds)
			=> RunAuthenticatedAsync<CoreDump[]>(nameof(GetCoreDumpDataAsync));

		/// <summary>
		/// The instrument id is a plain GATT characteristic of the fitting service.
		/// </summary>
		public Task<byte[]> ReadHiidAsync()
			=> device.ReadCharacteristicValueAsync(GattServices.GalmeriaFitting, GalmeriaFittingServiceCharacteristic.XBleHearingInstrumentId);

		/// <summary>
		/// Writes the data to the transport-in characteristic and collects readLength bytes from the
		/// transport-out notifications, within the supervision timeout.
		/// </summary>
		public async Task<byte[]> SendReceiveAsync(byte[] data, int readLength)
		{
			await AuthenticateAsync().ConfigureAwait(false);

			var received = new List<byte>();
			var completion = new TaskCompletionSource<byte[]>(TaskCreationOptions.RunContinuationsAsynchronously);
			void OnNotification(object sender, NotificationReceivedEventArgs e)
			{
				if (!string.Equals(e.CharacteristicUuid, GalmeriaFittingServiceCharacteristic.FittingTransportOut, StringComparison.OrdinalIgnoreCase))
				{
					return;
				}

				lock (received)
				{
					received.AddRange(e.Data);
					if (received.Count >= readLength)
					{
						completion.TrySetResult(received.Take(readLength).ToArray());
					}
				}
			}

			device.NotificationReceived += OnNotification;
			try
			{
				await device.EnsureNotificationsEnabledAsync(GattServices.GalmeriaFitting, new[] { GalmeriaFittingServiceCharacteristic.FittingTransportOut }).ConfigureAwait(false);
				var response = await device.WriteWithResponseAsync(GattServices.GalmeriaFitting, GalmeriaFittingServiceCharacteristic.FittingTransportIn, data).ConfigureAwait(false);
				if (!response.IsSuccess)
				{
					throw new MediumException(ErrorId.GattOperationTimeout, true, "Fitting data was not accepted by the instrument on port " + device.Port);
				}

				if (readLength <= 0)
				{
					return Array.Empty<byte>();
				}

				using var timeout = new CancellationTokenSource(supervisionTimeout);
				using (timeout.Token.Register(() => completion.TrySetException(new MediumException(ErrorId.GattOperationTimeout, true, "No fitting data received from port " + device.Port))))
				{
					return await completion.Task.ConfigureAwait(false);
				}
			}
			finally
			{
				device.NotificationReceived -= OnNotification;
			}
		}

		public void ResetAuthentication()
		{
			Authenticated = false;
		}

		public void Dispose()
		{
			if (!disposed)
			{
				disposed = true;
				Authenticated = false;
				StatusChanged = null;
			}
		}

		private async Task<T> RunAuthenticatedAsync<T>(string operation)
		{
			await AuthenticateAsync().ConfigureAwait(false);
			// The messages of these operations are not known here.
			throw new NotSupportedException(operation + " is not available on this fitting service.");
		}

		/// <summary>
		/// Answers the instrument's challenge once per link; refused while no key is present.
		/// </summary>
		private Task AuthenticateAsync()
		{
			if (disposed)
			{
				throw new ObjectDisposedException(nameof(FittingService));
			}

			if (Authenticated)
			{
				return Task.CompletedTask;
			}

			if (fittingServiceKey == null)
			{
				logger?.Warn("Fitting service authentication refused: no fitting-service key for port " + device.Port);
				throw new MediumException(ErrorId.MediumConnectionKeyError, false, "Fitting service authentication refused: no fitting-service key.");
			}

			// Not reached while the key is absent: the challenge/response exchange needs the key.
			throw new MediumException(ErrorId.MediumConnectionKeyError, false, "Fitting service authentication refused.");
		}
	}
}
