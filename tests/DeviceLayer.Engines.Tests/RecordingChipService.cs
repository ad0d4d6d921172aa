using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;

namespace DeviceLayer.Engines.Tests;

/// <summary>
/// Test double of the chip service: one detected instrument, and the chip commands it was given.
/// </summary>
internal sealed class RecordingChipService(string port, HiidData hiid) : IChipService
{
    public List<ChipCommand> Executed { get; } = [];

    public SessionData GetSessionData(string sessionId) => new()
    {
        DetectedInstruments = new Dictionary<string, InstrumentDetails> { [port] = new InstrumentDetails { HiidData = hiid } },
    };

    public Task<ChipCommand> ExecuteChipCommandAsync(string sessionId, string port, ChipCommand chipCommand)
    {
        Executed.Add(chipCommand);
        return Task.FromResult(chipCommand);
    }

    public void CreateSession(string sessionId, SessionData sessionData) => throw new NotSupportedException();
    public Task AssignMediumAsync(string sessionId, string mediumConnectionString, CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task CloseSessionAsync(string sessionId) => throw new NotSupportedException();
    public Task RemoveDetectedInstrumentAsync(string sessionId, string port) => throw new NotSupportedException();
    public Task AddOrUpdateDetectedInstrumentAsync(string sessionId, string port, InstrumentDetails instrument) => throw new NotSupportedException();
    public void Subscribe(string sessionId, IChipCallbacks callbacks) => throw new NotSupportedException();
    public void Unsubscribe(string sessionId, IChipCallbacks callbacks) => throw new NotSupportedException();
    public Task<ChipCommand[]> ExecuteChipCommandsAsync(string sessionId, string port, params ChipCommand[] chipCommands) => throw new NotSupportedException();
    public Task FlushDeviceDataAsync(string sessionId, string port, HIConfigurationPersistanceOption persistenceOption) => throw new NotSupportedException();
    public Task ConnectAsync(string sessionId, string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions) => throw new NotSupportedException();
    public Task DisconnectAsync(string sessionId, string port, DisconnectOptions disconnectOptions) => throw new NotSupportedException();
    public Task CloseAsync(string sessionId, string port) => throw new NotSupportedException();
    public Task StartPortScanningAsync(string sessionId, IPortScanningCallback callback, PortScanMode scanMode, ScanningType scanningType, CancellationToken token, string[] knownBlePorts = null) => throw new NotSupportedException();
    public Task StopPortScanningAsync(string connectionId) => throw new NotSupportedException();
    public Task<MediumParameters> RetrieveMediumParameterAsync(string connectionId) => throw new NotSupportedException();
    public bool HasStoredSettingsForInstrument(string connectionId, InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck = false) => throw new NotSupportedException();
    public Task RestoreSettingsAsync(string connectionId, string port) => throw new NotSupportedException();
    public Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string sessionId) => throw new NotSupportedException();
    public BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string sessionId) => throw new NotSupportedException();
    public void StartBleReconnection(string sessionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy) => throw new NotSupportedException();
    public void StopBleReconnection(string sessionId, string[] ports) => throw new NotSupportedException();
    public Syrora.MpHal.ChipService.ConnectionState GetConnectionState(string sessionId, string port) => throw new NotSupportedException();
}
