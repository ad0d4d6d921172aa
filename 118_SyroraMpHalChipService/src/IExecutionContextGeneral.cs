using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.HardwareAbstractionInterfaces.DataTypes;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Base context shared by all access levels, wrapping a chip channel and its current session.
/// </summary>
internal interface IExecutionContextGeneral
{
    SessionType CurrentSessionType { get; }

    /// <summary>
    ///     This property is intended for AuroraChipControllerState, which is responsible
    ///     for updating the corresponding property in AuroraCHipController.
    /// </summary>
    /// <remarks>The naming is a bit confusing (<see cref="CurrentSessionType"/>).</remarks>
    /// The lock is ensured using the semaphore SemaphoreSlimExclusive
    ChipControllerState CurrentState { get; }

    /// <summary>
    /// Mutable chip mode string set during connection handling.
    /// </summary>
    string ChipMode { get; set; }
    string Port { get; }
    /// <summary>
    /// Marks whether the current session was opened with DFI, which affects how flushes persist
    /// data.
    /// </summary>
    bool IsSessionOpenedWithDfi { get; set; }
    IChipChannel ChipChannel { get; }

    Task UpdateBondingAsync(BondingOption option = default);
    Task<DetectInformation> ReadDetectInformationAsync(int detectInfo);
    Task InitializeMinimalAsync(HiidData? hiid = null);
    Task InitializeAsync(HiidData hiid);
    /// <summary>
    /// Waits for the instrument to be ready after reset unless told not to.
    /// </summary>
    Task ResetInstrumentAsync(ResetType resetType = ResetType.SoftReset, bool waitForInstrumentReady = true);

    /// <summary>
    /// By default this verifies the application with a timeout and throws if the instrument is not
    /// ready.
    /// </summary>
    Task<VerifyInstrumentResults> WaitForInstrumentReadyAsync(
        VerifyInstrumentOptions verifyInstrumentOptions = VerifyInstrumentOptions.HiAppVerify | VerifyInstrumentOptions.Timeout,
        bool throwsIfNotReady = true, int? applicationTimeout = null);

    Task ReadRawAsync(PhysicalMemoryCollection physicalMemory);

    Task WriteRawAsync(PhysicalMemoryCollection physicalMemory);

    Task ReadAsync(params IVariable[] variables);
    Task ReadAsync(IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables);
    Task WriteAsync(params IVariable[] variables);
    Task<Dictionary<string, int>> IdentifyAsync();
    /// <summary>
    /// Opening a session should be preceded by a check with IsNewSessionRequired.
    /// </summary>
    Task OpenHiSessionAsync(SessionType sessionType);
    Task VerifyInstrumentAsync(HiidData hiid);
    Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod);
    Task PrepareConnectedHiAsync(InstrumentDetails instrumentDetails, bool skipControlledState = false);
    Task PrepareIosSession();
    /// <summary>
    /// The update token identifies the update session for this serial number.
    /// </summary>
    Task OpenUpdateSession(string serialNumber, Guid updateToken);

    Task CloseUpdateSession(ConnectionOptions connectionOptions);

    /// <summary>
    /// The flags choose whether streaming is stopped and other connections dropped while in fast
    /// programming mode.
    /// </summary>
    Task EnterHighSpeedProgrammingModeAsync(bool disableStreaming, bool disconnectOthers = false);
    Task ExitHighSpeedProgrammingModeAsync();
    /// <summary>
    /// Uninitialize is synchronous, unlike the other state transitions.
    /// </summary>
    void Uninitialize();
    Task ReconnectAndInitializeChipAccessorAsync();
    Task CloseHiSessionAsync();
    /// <summary>
    /// The boot scope is passed through to the controlled state command.
    /// </summary>
    Task EnterControlledStateAsync(string bootScope);
    Task ExitControlledStateAsync();

    /// <summary>
    /// Reconnects to the medium, queries the state of the Hi and only does what is necessary to be in a fully operational state.
    /// </summary>
    /// <remarks>
    /// Reconnect assume that the connection to the Hi already is established, and that Ninjago commands/events can be used.
    /// In the case where the Hi has been in any kind of shelf mode, where <see cref="ConstUtl.VerifyInstrumentState"/>
    /// returns 'Shelf', then it will return to userland.
    /// After this call, the connection will be in a state where all values in Ram are updated with values stored in Nvram.
    /// </remarks>
    /// <param name="verificationOptions">A set of verification options to use during state verification.</param>
    /// <param name="delayBeforeConnectingToMedium">Time in milliseconds to wait before attempting to reconnect to the medium.</param>
    /// <param name="connectingToMediumTimeout">
    /// Time in milliseconds to wait for a medium connection to be established.
    /// 0 indicates timeout from medium.
    /// </param>
    /// <param name="applicationTimeout">Time in milliseconds between the HCP sending the Application Busy event and the verification process continues.</param>
    Task ReconnectAsync(VerifyInstrumentOptions verificationOptions = VerifyInstrumentOptions.HiAppVerify | VerifyInstrumentOptions.Timeout,
        int delayBeforeConnectingToMedium = 0, int connectingToMediumTimeout = 0, int? applicationTimeout = null);

    /// <summary>
    /// Named command execution; the hint paths are used when resolving the command.
    /// </summary>
    Task<IDictionary<string, object>> ExecuteHiCommandAsync(
        string commandName,
        IDictionary<string, object> input = null,
        params string[] hintPaths);

    Task<IEnumerable<HIChipCommand>> ExecuteHiCommandsAsync(
        IEnumerable<HIChipCommand> hiChipCommands,
        bool useOutputEnumerations = false);

    /// <summary>
    /// Non throwing form; success is false and the output may be null when the command cannot run.
    /// </summary>
    Task<(bool success, IDictionary<string, object>? commandOutput)> TryExecuteHiCommandAsync(
        string commandName,
        IDictionary<string, object>? input = null);

    /// <summary>
    /// Check this before using a command that older instruments may lack.
    /// </summary>
    bool IsHiCommandSupported(string commandName);

    /// <summary>
    /// Private token of the current session, taken from the token provider.
    /// </summary>
    int SessionPrivateToken { get; }

    /// <summary>
    /// Provides access to the cache currently used by the accessor.
    /// The cache is return in its 'innermost' form, i.e. it is a IMemoryMapService.
    /// </summary>
    /// <returns>The cache - a IMemoryMapService.</returns>
    IMemoryMapContainer GetCache();

    /// <summary>
    /// Decides whether a technical configuration must be kept across the operation.
    /// </summary>
    Task<bool> ShouldTechnicalConfigurationBePreservedAsync();
    Task EnsureUserModeAsync();
    Task WriteNvramAsync(params IVariable[] variables);
    /// <summary>
    /// The token can cancel a long NVRAM write partway through.
    /// </summary>
    Task WriteNvramAsync(CancellationToken cancellationToken, params IVariable[] variables);

    /// <summary>
    ///     Writes Nvram variables first followed by deleting Eus cache.
    /// </summary>
    /// <param name="cancellationToken">Cancellation token for operation.</param>
    /// <param name="endUserSettings">Every passed not null Eu will be reseted. </param>
    /// <param name="variables">Variables with values to write into Nvram.</param>
    /// <returns>Task that represents the asynchronous operation.</returns>
    Task WriteNvramAsync(CancellationToken cancellationToken, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables);

    /// <summary>
    /// Writes the variables to both Ram and Nvram.
    /// For persistency, any existing End User Settings stored in EUS storages will be erased.
    /// </summary>
    /// <param name="completeNvRamSetting"></param>
    /// <returns></returns>
    Task EstablishChipCacheAsync(IVariable[] completeNvRamSetting);
    /// <summary>
    /// True when switching to the target session type needs the session reopened.
    /// </summary>
    bool IsNewSessionRequired(SessionType targetSessionType);
    void ClearEusCache(IEnumerable<string> eusNames);
    /// <summary>
    /// The overload without names clears the whole EUS cache.
    /// </summary>
    void ClearEusCache();

    /// <summary>
    /// Get the Programming protocol version as received during establishing a connection
    /// </summary>
    /// <remarks>
    /// The properties <see cref="ProgrammingProtocolVersions"/> can be null independently of each other,
    /// A call to this method is only expected to succeed in a connected state
    /// </remarks>
    /// <returns></returns>
    ProgrammingProtocolVersions GetProgrammingProtocolVersion();
}
