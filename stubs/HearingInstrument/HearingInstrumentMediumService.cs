// Stand-in for a hearing instrument reached through a wired programming medium (no device here).
using Syrora.MpHal.MediumService;

namespace HearingInstrument.StandIn
{
    /// <summary>
    /// A programming medium with one hearing instrument on it. Transfers sent with
    /// <see cref="SendReceiveAsync"/> go to the instrument, which answers them from its own state;
    /// the wireless (GATT, bonding) operations are not offered by this wired medium, whose GATT and
    /// remote-medium faces raise no events.
    /// </summary>
    public sealed class HearingInstrumentMediumService : IMediumService
    {
        public const int MaximumPacketSize = 1024;

        private readonly HashSet<string> openConnections = new();
        private readonly HashSet<string> connectedPorts = new();
        private readonly HashSet<string> bondedPorts = new();
        private readonly Dictionary<string, BleReconnectionStrategy> reconnectingPorts = new();
        private readonly object sync = new();

        /// <param name="bondsFile">Where the phone keeps its bonds while the app is closed (none: they end with the medium).</param>
        public HearingInstrumentMediumService(HearingInstrumentDevice instrument, string port = "Left", string bondsFile = null)
        {
            Instrument = instrument ?? throw new ArgumentNullException(nameof(instrument));
            Port = port;
            Gatt = new WiredGattMedium(this);
            this.bondsFile = bondsFile;
            if (File.Exists(bondsFile))
            {
                bondedPorts.UnionWith(File.ReadAllLines(bondsFile));
            }
        }

        private readonly string bondsFile;

        public HearingInstrumentDevice Instrument { get; }

        /// <summary>
        /// The port the instrument is plugged into (a wired programmer names its two sockets "0" (left) and "1" (right)); set
        /// before the instrument is detected.
        /// </summary>
        public string Port { get; set; }

        /// <summary>Number of transfers the instrument has answered.</summary>
        public int TransferCount { get; private set; }

        /// <summary>The time a transfer takes on the wire (none unless set).</summary>
        public TimeSpan TransferTime { get; set; }

        /// <summary>
        /// The time a port scan goes on after it has reported the instrument's port, probing the programmer's other socket,
        /// where nothing is plugged in (none unless set); cancelling the scan ends it.
        /// </summary>
        public TimeSpan ScanTime { get; set; }

        public IGattMedium Gatt { get; }

        /// <summary>
        /// The detection timeout the medium gives in its properties, as the phone's BLE medium does (none unless set; the
        /// HAL then detects with its wired strategy).
        /// </summary>
        public int? DetectionTimeout { get; set; }

        /// <summary>
        /// A fault on the wire (none unless set): every transfer has one bit flipped on the way.
        /// </summary>
        public WireFault Fault { get; set; }

        public IRemoteMedium RemoteMedium { get; } = new WiredRemoteMedium();

        public IGattServiceUtility GattServiceUtility => null;

        public Task DetectMediumsAsync(string connectionId, IMediumDetectionCallbackHandler mediumDetectionCallbackHandler, ScanMethod scanMethod, params string[] mediums)
        {
            mediumDetectionCallbackHandler?.DetectStatusChanged(MediumDetectStatus.Completed);
            return Task.CompletedTask;
        }

        public Task AbortDetectionAsync(string connectionId) => Task.CompletedTask;

        public async Task StartPortScanningAsync(string connectionId, IPortEnumerationCallback callback, InstrumentScanMode scanMode = InstrumentScanMode.DiscoverInstruments, CancellationToken token = default, string[] knownBlePorts = null)
        {
            if (callback != null)
            {
                await callback.PortDetected(Port).ConfigureAwait(false);
            }

            if (ScanTime > TimeSpan.Zero)
            {
                await Task.Delay(ScanTime, token).ConfigureAwait(false);
            }
        }

        public Task StopPortScanningAsync(string connectionId) => Task.CompletedTask;

        public Task<MediumConnectionResponse> OpenAsync(string connectionId, string mediumConnectionString, int applicationId = -1, CancellationToken cancellationToken = default)
        {
            lock (sync)
            {
                openConnections.Add(connectionId);
            }

            return Task.FromResult(new MediumConnectionResponse(MediumConnectionResponseStatus.ConnectionOk, "Opened", connectionId));
        }

        public Task ReinitializeAsync(string connectionId, string mediumConnectionString) => Task.CompletedTask;

        public Task CloseAsync(string connectionId)
        {
            lock (sync)
            {
                openConnections.Remove(connectionId);
                connectedPorts.RemoveWhere(p => p.StartsWith(connectionId + "/", StringComparison.Ordinal));
            }

            return Task.CompletedTask;
        }

        public Task<bool> IsOpenAsync(string connectionId)
        {
            lock (sync)
            {
                return Task.FromResult(openConnections.Contains(connectionId));
            }
        }

        public Task<bool> ConnectAsync(string connectionId, string port, ConnectOptions connectOptions = null)
        {
            bool known = port == Port;
            if (known)
            {
                lock (sync)
                {
                    connectedPorts.Add(connectionId + "/" + port);
                }
            }

            return Task.FromResult(known);
        }

        public Task<bool> DisconnectAsync(string connectionId, string port)
        {
            lock (sync)
            {
                return Task.FromResult(connectedPorts.Remove(connectionId + "/" + port));
            }
        }

        public Task<bool> IsConnectedAsync(string connectionId, string port)
        {
            lock (sync)
            {
                return Task.FromResult(connectedPorts.Contains(connectionId + "/" + port));
            }
        }

        /// <summary>
        /// The phone's bond with the instrument: created or removed at once (the link is already there); the other
        /// options leave it as it is.
        /// </summary>
        public Task UpdateBondingAsync(string connectionId, string port, BondingOption bondingOption)
        {
            lock (sync)
            {
                if (bondingOption == BondingOption.Create && port == Port)
                {
                    bondedPorts.Add(port);
                }
                else if (bondingOption == BondingOption.Remove)
                {
                    bondedPorts.Remove(port);
                }

                if (bondsFile != null)
                {
                    File.WriteAllLines(bondsFile, bondedPorts);
                }
            }

            return Task.CompletedTask;
        }

        /// <summary>Ports whose reconnection the phone watches, with the strategy it was started with.</summary>
        public IReadOnlyDictionary<string, BleReconnectionStrategy> ReconnectingPorts
        {
            get
            {
                lock (sync)
                {
                    return new Dictionary<string, BleReconnectionStrategy>(reconnectingPorts);
                }
            }
        }

        public Task<MediumResponse> ReadIdentificationAsync(string connectionId, string port, int readSize) => throw WirelessOnly(nameof(ReadIdentificationAsync));

        public Task<MediumResponse> ReadHiidAsync(string connectionId, string port, byte[] payload = null) => throw WirelessOnly(nameof(ReadHiidAsync));

        public Task<IReadOnlyDictionary<string, MediumProperty>> GetMediumPropertiesAsync(string connectionId, params string[] propertyNames)
        {
            var all = new Dictionary<string, MediumProperty>
            {
                ["MaximumTxPacketSize"] = new MediumProperty("MaximumTxPacketSize", typeof(int), MaximumPacketSize, true),
                ["MaximumRxPacketSize"] = new MediumProperty("MaximumRxPacketSize", typeof(int), MaximumPacketSize, true),
                ["Protocol"] = new MediumProperty("Protocol", typeof(string), "PIF2", true),
            };
            if (DetectionTimeout is int timeout)
                all["DetectionTimeout"] = new MediumProperty("DetectionTimeout", typeof(int), timeout, false);
            IReadOnlyDictionary<string, MediumProperty> result = propertyNames == null || propertyNames.Length == 0
                ? all
                : all.Where(p => propertyNames.Contains(p.Key)).ToDictionary(p => p.Key, p => p.Value);
            return Task.FromResult(result);
        }

        public Task<T> WithDetectPropertiesAsync<T>(string connectionId, Func<Task<T>> asyncAction) => asyncAction();

        public Task<MediumResponse> SendReceiveAsync(string connectionId, string port, byte[] writeData, int readSize)
        {
            bool connected;
            lock (sync)
            {
                connected = port == Port && (connectedPorts.Contains(connectionId + "/" + port) || openConnections.Contains(connectionId));
            }

            if (!connected)
            {
                return Task.FromResult(new MediumResponse { Status = MediumResponseStatus.MediumError, StatusDescription = $"Port {port} is not connected on {connectionId}." });
            }

            if (Fault == WireFault.RequestHeaderCrc)
            {
                writeData = (byte[])writeData.Clone();
                writeData[4] ^= 0x01;
            }

            byte[] reply = Instrument.Transfer(writeData, readSize);
            if (Fault == WireFault.Reply)
            {
                reply[0] ^= 0x01;
            }

            TransferCount++;
            var response = new MediumResponse { Status = MediumResponseStatus.Success, StatusDescription = "OK", Data = reply };
            return TransferTime > TimeSpan.Zero ? Task.Delay(TransferTime).ContinueWith(_ => response, TaskScheduler.Default) : Task.FromResult(response);
        }

        public Task UpgradeMediumAsync(IMediumUpgradeCallbackHandler mediumUpgradeCallbackHandler, string mediumConnectionString) => Task.CompletedTask;

        public void StartMonitoringAvailableMediums(string connectionId, IMediumAvailabilityCallbackHandler mediumAvailabilityCallbackHandler)
        {
        }

        public void StopMonitoringAvailableMediums(string connectionId)
        {
        }

        public void BindSideToPort(string connectionId, string port, InstrumentSide side)
        {
        }

        public Task<bool> IsInstrumentBondedAsync(string connectionId, string port)
        {
            lock (sync)
            {
                return Task.FromResult(bondedPorts.Contains(port));
            }
        }

        public Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string connectionId)
        {
            lock (sync)
            {
                return Task.FromResult(bondedPorts.Select(port => new MediumBondedDeviceInfo { Port = port }).ToArray());
            }
        }

        public BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string connectionId) => default;

        /// <summary>
        /// Watches the bonded ports for reconnection; the instrument stays in reach, so the watch only records them.
        /// </summary>
        public void StartBleReconnection(string connectionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
        {
            lock (sync)
            {
                foreach (var port in ports ?? Array.Empty<string>())
                {
                    if (!bondedPorts.Contains(port))
                    {
                        throw new InvalidOperationException($"Port {port} is not bonded; it can not be reconnected.");
                    }

                    reconnectingPorts[port] = bleReconnectionStrategy;
                }
            }
        }

        public void StopBleReconnection(string connectionId, string[] ports)
        {
            lock (sync)
            {
                foreach (var port in ports ?? Array.Empty<string>())
                {
                    reconnectingPorts.Remove(port);
                }
            }
        }

        public void Dispose()
        {
        }

        private static NotSupportedException WirelessOnly(string member) => new($"{member} needs a wireless medium; this stand-in is a wired programming medium.");
    }

    /// <summary>Where a faulty wire flips a bit of a transfer.</summary>
    public enum WireFault
    {
        None,

        /// <summary>In the request's first packet header CRC (the instrument finds it and answers with a link error status).</summary>
        RequestHeaderCrc,

        /// <summary>In the reply's first byte (the receiver's CRC check finds it).</summary>
        Reply,
    }
}
