/*
 * Implements the chip service as a thin facade over one medium session container, made by the
 * injected factory at construction. Session creation, medium assignment and closing go to the
 * container directly. Every other call resolves the IMediumSession for the session id through
 * GetSession and forwards its arguments unchanged, returning the session's result or Task. Apart
 * from the container, the only state touched is the static logger provider set in the constructor.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago;

namespace Syrora.MpHal.ChipService;
internal class ChipServiceImplementation : IChipService
{
    /// <summary>
    /// Created once per instance; every session this service creates or resolves lives in it.
    /// </summary>
    private readonly IMediumSessionContainer mediumSessionContainer;
    public ChipServiceImplementation(IMediumSessionContainerFactory mediumSessionContainerFactory, ILoggerProvider loggerProvider)
    {
        // Only the factory is checked; loggerProvider is stored as given.
        ArgumentNullException.ThrowIfNull(mediumSessionContainerFactory);
        this.mediumSessionContainer = mediumSessionContainerFactory.Create();
        // A process-wide static assignment, so constructing another ChipServiceImplementation
        // replaces the logger provider for all code that reads LoggerProvider.Instance.
        LoggerProvider.Instance = loggerProvider;
    }

    /// <inheritdoc />
    public void CreateSession(string sessionId, SessionData sessionData)
    {
        // Only this member, AssignMediumAsync and CloseSessionAsync bypass GetSession; the rest
        // need a session that already exists.
        this.mediumSessionContainer.CreateSession(sessionId, sessionData);
    }

    /// <inheritdoc />
    public Task AssignMediumAsync(string sessionId, string mediumConnectionString, CancellationToken cancellationToken)
    {
        return this.mediumSessionContainer.AssignMediumAsync(sessionId, mediumConnectionString, cancellationToken);
    }

    /// <inheritdoc />
    public Task CloseSessionAsync(string sessionId)
    {
        return this.mediumSessionContainer.CloseSessionAsync(sessionId);
    }

    /// <inheritdoc />
    public SessionData GetSessionData(string sessionId)
    {
        // Dereferences the session directly, so a null from GetSession raises
        // NullReferenceException here, as in most forwarding members below.
        return this.GetSession(sessionId).SessionData;
    }

    /// <inheritdoc />
    public Task RemoveDetectedInstrumentAsync(string sessionId, string port)
    {
        // Unlike most members, this uses a null-conditional call, so a null session returns a null
        // Task instead of throwing here.
        return this.GetSession(sessionId)?.RemoveDetectedInstrumentAsync(port);
    }

    /// <inheritdoc />
    public Task AddOrUpdateDetectedInstrumentAsync(string sessionId, string port, InstrumentDetails instrument)
    {
        // Same null-conditional forwarding as removal: the returned Task is null when GetSession
        // yields null.
        return this.GetSession(sessionId)?.AddOrUpdateDetectedInstrumentAsync(port, instrument);
    }

    /// <inheritdoc />
    public void Subscribe(string sessionId, IChipCallbacks callbacks)
    {
        this.GetSession(sessionId).Subscribe(callbacks);
    }

    /// <inheritdoc />
    public void Unsubscribe(string sessionId, IChipCallbacks callbacks)
    {
        this.GetSession(sessionId).Unsubscribe(callbacks);
    }

    /// <inheritdoc />
    public Task<ChipCommand[]> ExecuteChipCommandsAsync(string sessionId, string port, params ChipCommand[] chipCommands)
    {
        // The params array is forwarded as is, and the per-command results come back as the
        // session returns them.
        return this.GetSession(sessionId).ExecuteChipCommandsAsync(port, chipCommands);
    }

    /// <inheritdoc />
    public Task<ChipCommand> ExecuteChipCommandAsync(string sessionId, string port, ChipCommand chipCommand)
    {
        return this.GetSession(sessionId).ExecuteChipCommandAsync(port, chipCommand);
    }

    /// <inheritdoc />
    public Task FlushDeviceDataAsync(string sessionId, string port, HIConfigurationPersistanceOption persistenceOption)
    {
        return this.GetSession(sessionId).FlushDeviceDataAsync(port, persistenceOption);
    }

    /// <inheritdoc />
    public Task ConnectAsync(string sessionId, string port, string serialNumber, SessionType sessionType, ConnectionOptions connectOptions)
    {
        return this.GetSession(sessionId).ConnectAsync(port, serialNumber, sessionType, connectOptions);
    }

    /// <inheritdoc />
    public Task DisconnectAsync(string sessionId, string port, DisconnectOptions disconnectOptions)
    {
        return this.GetSession(sessionId).DisconnectAsync(port, disconnectOptions);
    }

    /// <inheritdoc />
    public Task CloseAsync(string sessionId, string port)
    {
        return this.GetSession(sessionId).CloseAsync(port);
    }

    /// <inheritdoc />
    public Task StartPortScanningAsync(string sessionId, IPortScanningCallback callback, PortScanMode scanMode, ScanningType scanningType, CancellationToken cancellationToken, string[] knownBlePorts = null)
    {
        // knownBlePorts defaults to null and is passed through unchanged along with the
        // cancellation token.
        return this.GetSession(sessionId).StartPortScanningAsync(callback, scanMode, scanningType, cancellationToken, knownBlePorts);
    }

    /// <inheritdoc />
    public Task StopPortScanningAsync(string connectionId)
    {
        // The connectionId argument is used as the session id.
        return this.GetSession(connectionId).StopPortScanningAsync();
    }

    /// <inheritdoc />
    public Task<MediumParameters> RetrieveMediumParameterAsync(string sessionId)
    {
        return this.GetSession(sessionId).RetrieveMediumParameterAsync();
    }

    /// <inheritdoc />
    public bool HasStoredSettingsForInstrument(string sessionId, InstrumentDetails instrumentDetails, bool discardRuntimeMemoryMapVersionCheck = false)
    {
        // discardRuntimeMemoryMapVersionCheck defaults to false and is passed through unchanged.
        return this.GetSession(sessionId).HasStoredSettingsForInstrument(instrumentDetails, discardRuntimeMemoryMapVersionCheck);
    }

    /// <inheritdoc />
    public Task RestoreSettingsAsync(string sessionId, string port)
    {
        return this.GetSession(sessionId).RestoreSettingsAsync(port);
    }

    /// <inheritdoc />
    public Task<MediumBondedDeviceInfo[]> GetMediumBondedDevicesAsync(string sessionId)
    {
        return this.GetSession(sessionId).GetMediumBondedDevicesAsync();
    }

    /// <inheritdoc />
    public BleReconnectionStrategy GetSupportedBleReconnectionStrategy(string sessionId)
    {
        return this.GetSession(sessionId).GetSupportedBleReconnectionStrategy();
    }

    /// <inheritdoc />
    public void StartBleReconnection(string sessionId, string[] ports, BleReconnectionStrategy bleReconnectionStrategy)
    {
        this.GetSession(sessionId).StartBleReconnection(ports, bleReconnectionStrategy);
    }

    /// <inheritdoc />
    public void StopBleReconnection(string sessionId, string[] ports)
    {
        this.GetSession(sessionId).StopBleReconnection(ports);
    }

    /// <inheritdoc />
    public ConnectionState GetConnectionState(string sessionId, string port)
    {
        return this.GetSession(sessionId).GetConnectionState(port);
    }

    /// <summary>
    /// The single lookup point for every session-bound member; it adds no null or existence check
    /// of its own.
    /// </summary>
    private IMediumSession GetSession(string sessionId)
    {
        return this.mediumSessionContainer.GetSession(sessionId);
    }
}
