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
	/// shipped, so authentication is refused and the operations that need it (all but reading
	/// the instrument id) fail with <see cref="ErrorId.MediumConnectionKeyError"/>.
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
			this.device.NotificationReceived += OnStatusNotification;
		}

		public event EventHandler<StatusInformationEventArgs> StatusChanged;

		/// <summary>
		/// True once the instrument accepted the answer to its challenge on this link.
		/// </summary>
		public bool Authenticated { get; private set; }

		/// <summary>
		/// Asks for the firmware status (and for a notification on each later change, raised as
		/// <see cref="StatusChanged"/>): two status words, high byte first.
		/// </summary>
		public async Task<StatusInformation> GetStatusInformationAsync()
		{
			var response = await ExchangeMessageAsync(FittingMessageFactory.CreateGetStatusCommand(true), MessageType.Notification).ConfigureAwait(false);
			return ToStatusInformation(response);
		}

		/// <summary>
		/// The versions as the instrument sends them: fitting protocol, fitting message protocol,
		/// fitting transport, NVRAM file number, firmware version.
		/// </summary>
		public async Task<VersionInformation> GetVersionInformationAsync()
		{
			var data = (await ExchangeMessageAsync(FittingMessageFactory.CreateGetVersionCommand(), MessageType.Notification).ConfigureAwait(false)).Data;
			if (data.Length < 5)
			{
				throw new MediumException(ErrorId.MessagingFailure, false, "Malformed version information from port " + device.Port);
			}

			return new VersionInformation
			{
				FittingProtocolVersion = data[0],
				FittingMessageProtocolVersion = data[1],
				FittingTransportVersion = data[2],
				NvramFileNumber = data[3],
				FwVersion = data[4],
			};
		}

		/// <summary>
		/// The newest core dump id (high byte first, as the data command names it) and the number
		/// of core dumps stored.
		/// </summary>
		public async Task<CoreDumpInfo> GetCoreDumpInfoAsync()
		{
			var data = (await ExchangeMessageAsync(FittingMessageFactory.CreateCoreDumpInfoCommand(), MessageType.Response).ConfigureAwait(false)).Data;
			return new CoreDumpInfo
			{
				LatestCoreDumpId = data.Take(4).Aggregate(0, (value, b) => (value << 8) | b),
				AvailableCoreDumps = data.Skip(4).Aggregate(0, (value, b) => (value << 8) | b),
			};
		}

		/// <summary>
		/// Each core dump is asked for whole, one after the other.
		/// </summary>
		public async Task<CoreDump[]> GetCoreDumpDataAsync(params int[] coreDumpIds)
		{
			var coreDumps = new List<CoreDump>();
			foreach (var coreDumpId in coreDumpIds ?? Array.Empty<int>())
			{
				var response = await ExchangeMessageAsync(FittingMessageFactory.CreateCoreDumpDataCommand(coreDumpId), MessageType.Notification).ConfigureAwait(false);
				coreDumps.Add(new CoreDump { Id = coreDumpId, Data = response.Data });
			}

			return coreDumps.ToArray();
		}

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
				device.NotificationReceived -= OnStatusNotification;
				StatusChanged = null;
			}
		}

		/// <summary>
		/// Sends a fitting message on the message-in characteristic of the authenticated link and
		/// waits, within the supervision timeout, for the instrument's answer of the expected type
		/// in the same group and opcode on message-out; an error notification about the message
		/// fails the exchange.
		/// </summary>
		private async Task<FittingMessage> ExchangeMessageAsync(FittingMessage message, MessageType answerType)
		{
			await AuthenticateAsync().ConfigureAwait(false);

			var completion = new TaskCompletionSource<FittingMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
			void OnNotification(object sender, NotificationReceivedEventArgs e)
			{
				if (!string.Equals(e.CharacteristicUuid, GalmeriaFittingServiceCharacteristic.FittingMessageOut, StringComparison.OrdinalIgnoreCase) || e.Data == null || e.Data.Length < 2)
				{
					return;
				}

				var answer = FittingMessage.FromRaw(e.Data);
				if (answer.MessageType == answerType && answer.Group == message.Group && answer.OpCode == message.OpCode)
				{
					completion.TrySetResult(answer);
				}
				else if (answer.Group == Group.ErrorsAndWarnings && answer.OpCode == 0 && answer.Data.Length > 0)
				{
					completion.TrySetException(new MediumException(ErrorId.MessagingFailure, false,
						FormattableString.Invariant($"The fitting service of port {device.Port} refused {message}: {(FittingServiceError)answer.Data[0]}")));
				}
			}

			device.NotificationReceived += OnNotification;
			try
			{
				await device.EnsureNotificationsEnabledAsync(GattServices.GalmeriaFitting, new[] { GalmeriaFittingServiceCharacteristic.FittingMessageOut }).ConfigureAwait(false);
				var response = await device.WriteWithResponseAsync(GattServices.GalmeriaFitting, GalmeriaFittingServiceCharacteristic.FittingMessageIn, message.ToRaw()).ConfigureAwait(false);
				if (!response.IsSuccess)
				{
					throw new MediumException(ErrorId.GattOperationTimeout, true, "Fitting message was not accepted by the instrument on port " + device.Port);
				}

				using var timeout = new CancellationTokenSource(supervisionTimeout);
				using (timeout.Token.Register(() => completion.TrySetException(new MediumException(ErrorId.GattOperationTimeout, true, "No answer to " + message + " from port " + device.Port))))
				{
					return await completion.Task.ConfigureAwait(false);
				}
			}
			finally
			{
				device.NotificationReceived -= OnNotification;
			}
		}

		private static StatusInformation ToStatusInformation(FittingMessage status)
		{
			var data = status.Data;
			return new StatusInformation
			{
				FwState0 = data.Length > 1 ? (data[0] << 8) | data[1] : 0,
				FwState1 = data.Length > 3 ? (data[2] << 8) | data[3] : 0,
			};
		}

		/// <summary>
		/// A status notification the instrument sends on its own after a change.
		/// </summary>
		private void OnStatusNotification(object sender, NotificationReceivedEventArgs e)
		{
			if (!Authenticated || !string.Equals(e.CharacteristicUuid, GalmeriaFittingServiceCharacteristic.FittingMessageOut, StringComparison.OrdinalIgnoreCase)
				|| e.Data == null || e.Data.Length < 2)
			{
				return;
			}

			var message = FittingMessage.FromRaw(e.Data);
			if (message.MessageType == MessageType.Notification && message.Group == Group.VersionAndStatusInformation && message.OpCode == 1)
			{
				StatusChanged?.Invoke(this, new StatusInformationEventArgs(ToStatusInformation(message)));
			}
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
