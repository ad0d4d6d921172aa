/*
 * Keeps one state object per (session, port) pair for a legacy remote-control connection, sends
 * each get and set call to that state, and re-raises the device-side change events to its own
 * subscribers. Activation and deactivation run under a per-pair SemaphoreSlim. Activation builds a
 * callback handler, stores it, attaches the manager's forwarding handlers to its thirteen events,
 * and asks the current state to activate, storing the state it returns. Deactivation asks the
 * state to deactivate and then detaches the handlers. Other calls check the ids and arguments and
 * go to the current state without the lock, creating an UninitializedState on first use.
 */
namespace Syrora.MpHal.LegacyRemoteControlManager;

using System.Collections.Concurrent;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.HearingInstrumentCore.ExternalCallbacksWrapper;
using Syrora.MpHal.LegacyRemoteControlManager.LegacyRemoteControlState;
using Syrora.MpHal.LoggingInterface;

public class LegacyRemoteControlManager : ILegacyRemoteControlManager, IDisposable
{
    /// <summary>
    /// Raised from OnProgramChangedEvent with this manager as sender and a new args object copying
    /// session, port and program id; the other twelve events follow the same pattern, and a
    /// subscriber's exception is logged rather than passed back.
    /// </summary>
    public event EventHandler<ProgramChangedEventArgs>? ProgramChangedEvent;

    public event EventHandler<VolumeChangedEventArgs>? VolumeChangedEvent;

    public event EventHandler<VolumeRangesChangedEventArgs>? VolumeRangesChangedEvent;

    public event EventHandler<BatteryInfoChangedEventArgs>? BatteryInfoChangedEvent;

    public event EventHandler<TinnitusModulationChangedEventArgs>? TinnitusModulationChangedEvent;

    public event EventHandler<ProgramInfoVersionChangedEventArgs>? ProgramInfoVersionChangedEvent;

    public event EventHandler<TinnitusBandAttenuationChangedEventArgs>? TinnitusBandAttenuationChangedEvent;

    public event EventHandler<StreamingBandGainsChangedEventArgs>? StreamingBandGainsChangedEvent;

    public event EventHandler<StreamingStateChangedEventArgs>? StreamingStateChangedEvent;

    public event EventHandler<NoiseSuppressionBoostChangedEventArgs>? NoiseSuppressionBoostChangedEvent;

    /// <summary>
    /// The three hearing environment events differ only in the environment type they carry, and
    /// each is forwarded by its own handler.
    /// </summary>
    public event EventHandler<HearingEnvironmentVersion6ChangedEventArgs>? HearingEnvironmentVersion6ChangedEvent;

    public event EventHandler<HearingEnvironmentVersion7ChangedEventArgs>? HearingEnvironmentVersion7ChangedEvent;

    public event EventHandler<HearingEnvironmentVersion8ChangedEventArgs>? HearingEnvironmentVersion8ChangedEvent;

    /// <summary>
    /// Nullable, and every use goes through ?. so the manager still works when the provider returns
    /// no logger.
    /// </summary>
    private readonly ILogger? logger;

    /// <summary>
    /// Kept so that each UninitializedState created by GetState gets the same provider.
    /// </summary>
    private readonly ILoggerProvider loggerProvider;

    private readonly IChipService chipService;

    /// <summary>
    /// Handed to every new UninitializedState, and also queried directly by IsFeatureSupportedAsync
    /// without going through any state.
    /// </summary>
    private readonly IGalmeriaHiServiceClient galmeriaHiServiceClient;

    private readonly IBatteryServiceClient batteryServiceClient;

    /// <summary>
    /// Current state per pair. GetState fills it lazily, and only UpdateState replaces an entry,
    /// after activation or deactivation. Entries are never removed.
    /// </summary>
    private readonly ConcurrentDictionary<(string SessionId, string Port), LegacyRemoteControlState.LegacyRemoteControlState> remoteControlState = new();

    /// <summary>
    /// One semaphore per pair, added by the first ActivateAsync and never removed; DeactivateAsync
    /// refuses to run for a pair that has none.
    /// </summary>
    private readonly ConcurrentDictionary<(string SessionId, string Port), SemaphoreSlim> stateChangeLocks = new();

    /// <summary>
    /// Handler from the latest ActivateAsync for each pair; DeactivateAsync reads it to detach the
    /// forwarding handlers.
    /// </summary>
    private readonly ConcurrentDictionary<(string SessionId, string Port), ILegacyRemoteControlEventCallbackHandler> callbacks = new();

    private bool disposed;

    /// <summary>
    /// The logger is resolved once here; the provider itself is kept for the states created later.
    /// </summary>
    internal LegacyRemoteControlManager(ILoggerProvider loggerProvider, IChipService chipService, IGalmeriaHiServiceClient galmeriaHiServiceClient, IBatteryServiceClient batteryServiceClient)
    {
        this.loggerProvider = loggerProvider;
        logger = loggerProvider.GetLogger<LegacyRemoteControlManager>();
        this.chipService = chipService;
        this.galmeriaHiServiceClient = galmeriaHiServiceClient;
        this.batteryServiceClient = batteryServiceClient;
    }

    /// <summary>
    /// Takes no lock and checks no ids. It returns true only when the stored state's exact runtime
    /// type is ActivatedState, so a derived type reads as false. It uses TryGetValue, so an unknown
    /// pair yields false without creating a state.
    /// </summary>
    public Task<bool> IsActivatedAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.IsActivatedAsync)}", (sessionId, port)));
        if (remoteControlState.TryGetValue((sessionId, port), out var state))
        {
            return Task.FromResult(state.GetType() == typeof(ActivatedState));
        }
        return Task.FromResult(false);
    }

    public async Task ActivateAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.ActivateAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // GetOrAdd makes every caller for the pair share one semaphore; the SemaphoreSlim argument
        // is built on each call, but only the first one stored is kept.
        var stateChangeLock = stateChangeLocks.GetOrAdd((sessionId, port), new SemaphoreSlim(1));
        ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler = new LegacyRemoteControlEventCallbackHandler(new ExternalCallbackWrapper(logger), logger);
        // The freshly created handler is stored below once activation is permitted, replacing any
        // handler from an earlier activation, so DeactivateAsync unsubscribes the active one.
        try
        {
            // Serializes this method with DeactivateAsync for the same pair, so two activations
            // cannot both pass the check below.
            await stateChangeLock.WaitAsync().ConfigureAwait(false);
            // Throws InvalidOperationException when the stored state is an ActivatedState or
            // derives from it; the finally block still releases the lock.
            ValidateStateNotActivated(sessionId, port);
            callbacks[(sessionId, port)] = legacyRemoteControlEventCallbackHandler;
            // Attached before the state's ActivateAsync runs, so events the handler raises during
            // activation already reach this manager's subscribers.
            SubscribeEvents(legacyRemoteControlEventCallbackHandler);
            // GetState creates an UninitializedState if none is stored; the state's ActivateAsync
            // returns the state to move to, and that object replaces the stored one.
            var state = await GetState(sessionId, port).ActivateAsync(legacyRemoteControlEventCallbackHandler).ConfigureAwait(false);
            UpdateState(sessionId, port, state);
        }
        finally
        {
            // Runs on every path, including a failed check or a failing state call, so the next
            // caller for the pair is not blocked.
            stateChangeLock.Release();
        }
    }

    /// <summary>
    /// Attaches one forwarding method per handler event. Keep it in step with UnsubscribeEvents: an
    /// event added here but not removed there keeps forwarding after deactivation.
    /// </summary>
    private void SubscribeEvents(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
    {
        legacyRemoteControlEventCallbackHandler.ProgramChangedEvent += OnProgramChangedEvent;
        legacyRemoteControlEventCallbackHandler.VolumeChangedEvent += OnVolumeChangedEvent;
        legacyRemoteControlEventCallbackHandler.VolumeRangesChangedEvent += OnVolumeRangesChangedEvent;
        legacyRemoteControlEventCallbackHandler.BatteryInfoChangedEvent += OnBatteryInfoChangedEvent;
        legacyRemoteControlEventCallbackHandler.TinnitusModulationChangedEvent += OnTinnitusModulationChangedEvent;
        legacyRemoteControlEventCallbackHandler.ProgramInfoVersionChangedEvent += OnProgramInfoVersionChangedEvent;
        legacyRemoteControlEventCallbackHandler.TinnitusBandAttenuationChangedEvent += OnTinnitusBandAttenuationChangedEvent;
        legacyRemoteControlEventCallbackHandler.StreamingBandGainsChangedEvent += OnStreamingBandGainsChangedEvent;
        legacyRemoteControlEventCallbackHandler.StreamingStateChangedEvent += OnStreamingStateChangedEvent;
        legacyRemoteControlEventCallbackHandler.NoiseSuppressionBoostChangedEvent += OnNoiseSuppressionBoostChangedEvent;
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentVersion6ChangedEvent += OnHearingEnvironmentVersion6ChangedEvent;
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentVersion7ChangedEvent += OnHearingEnvironmentVersion7ChangedEvent;
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentVersion8ChangedEvent += OnHearingEnvironmentVersion8ChangedEvent;
    }

    public async Task DeactivateAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.DeactivateAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // The lock exists only after at least one ActivateAsync for the pair; without it the call
        // is logged and rejected with InvalidOperationException.
        if (!stateChangeLocks.TryGetValue((sessionId, port), out var stateChangeLock))
        {
            logger?.Debug(() => "Lock could not be taken for session " + sessionId + " and port " + port);
            throw new InvalidOperationException("Lock could not be taken for session " + sessionId + " and port " + port);
        }
        try
        {
            await stateChangeLock.WaitAsync().ConfigureAwait(false);
            // An exactly-typed UninitializedState needs no transition, so the method returns at
            // once; the finally block still detaches the handlers.
            if (remoteControlState.ContainsKey((sessionId, port)) && remoteControlState[(sessionId, port)].GetType() == typeof(UninitializedState))
            {
                return;
            }
            // The returned state is stored even when it carries an EnterStateException, so the
            // pair moves on before that exception reaches the caller.
            var state = await GetState(sessionId, port).DeactivateAsync().ConfigureAwait(false);
            UpdateState(sessionId, port, state);
            if (state.EnterStateException != null)
            {
                throw state.EnterStateException;
            }
        }
        finally
        {
            // Runs on every exit, including the early return and failures, detaching the handlers
            // from the stored callback handler. The handler itself stays in callbacks.
            UnsubscribeEvents(GetCallbacks(sessionId, port));
            stateChangeLock.Release();
        }
    }

    /// <summary>
    /// Mirror of SubscribeEvents, removing the same thirteen forwarding methods.
    /// </summary>
    private void UnsubscribeEvents(ILegacyRemoteControlEventCallbackHandler legacyRemoteControlEventCallbackHandler)
    {
        legacyRemoteControlEventCallbackHandler.ProgramChangedEvent -= OnProgramChangedEvent;
        legacyRemoteControlEventCallbackHandler.VolumeChangedEvent -= OnVolumeChangedEvent;
        legacyRemoteControlEventCallbackHandler.VolumeRangesChangedEvent -= OnVolumeRangesChangedEvent;
        legacyRemoteControlEventCallbackHandler.BatteryInfoChangedEvent -= OnBatteryInfoChangedEvent;
        legacyRemoteControlEventCallbackHandler.TinnitusModulationChangedEvent -= OnTinnitusModulationChangedEvent;
        legacyRemoteControlEventCallbackHandler.ProgramInfoVersionChangedEvent -= OnProgramInfoVersionChangedEvent;
        legacyRemoteControlEventCallbackHandler.TinnitusBandAttenuationChangedEvent -= OnTinnitusBandAttenuationChangedEvent;
        legacyRemoteControlEventCallbackHandler.StreamingBandGainsChangedEvent -= OnStreamingBandGainsChangedEvent;
        legacyRemoteControlEventCallbackHandler.StreamingStateChangedEvent -= OnStreamingStateChangedEvent;
        legacyRemoteControlEventCallbackHandler.NoiseSuppressionBoostChangedEvent -= OnNoiseSuppressionBoostChangedEvent;
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentVersion6ChangedEvent -= OnHearingEnvironmentVersion6ChangedEvent;
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentVersion7ChangedEvent -= OnHearingEnvironmentVersion7ChangedEvent;
        legacyRemoteControlEventCallbackHandler.HearingEnvironmentVersion8ChangedEvent -= OnHearingEnvironmentVersion8ChangedEvent;
    }

    /// <summary>
    /// No lock is taken. If the pair was never activated, GetState creates an UninitializedState
    /// and the result is whatever that state returns. The logging scope ends when the task is
    /// returned, which may be before it completes.
    /// </summary>
    public Task<BatteryInfo> GetBatteryInfoAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetBatteryInfoAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetBatteryInfoAsync();
    }

    public Task<int> GetProgramAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetProgramAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetProgramAsync();
    }

    public Task<ProgramInfo[]> GetProgramInfoAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetProgramInfoAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetProgramInfoAsync();
    }

    /// <summary>
    /// Like the other plain getters here: check ids, then delegate to the current state, whatever
    /// its type.
    /// </summary>
    public Task<int> GetProgramInfoVersionAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetProgramInfoVersionAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetProgramInfoVersionAsync();
    }

    public Task<UsageInfo> GetUsageInfoAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetUsageInfoAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetUsageInfoAsync();
    }

    /// <summary>
    /// volumeSource is passed through unchecked; the state decides how each source is handled.
    /// </summary>
    public Task<VolumeInfo> GetVolumeAsync(string sessionId, string port, VolumeSource volumeSource)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetVolumeAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetVolumeAsync(volumeSource);
    }

    public Task<VolumeRanges> GetVolumeRangesAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetVolumeRangesAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetVolumeRangesAsync();
    }

    public Task SetProgramAsync(string sessionId, string port, int programId)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetProgramAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // Zero is a valid program id and is forwarded; -1 or lower throws ArgumentException before
        // any state is touched or created.
        if (programId < 0)
        {
            throw new ArgumentException($"{nameof(programId)} cannot be a negative value");
        }
        return GetState(sessionId, port).SetProgramAsync(programId);
    }

    /// <summary>
    /// volume is not range-checked here, and muted and volumeSource pass straight through to the
    /// state.
    /// </summary>
    public Task SetVolumeAsync(string sessionId, string port, int volume, bool muted, VolumeSource volumeSource)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetVolumeAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).SetVolumeAsync(volume, muted, volumeSource);
    }

    public Task<TinnitusModulationInfo> GetTinnitusModulationAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetTinnitusModulationAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetTinnitusModulationAsync();
    }

    public Task SetTinnitusModulationAsync(string sessionId, string port, bool enabled, TinnitusModulationType modulationtype)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetTinnitusModulationAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).SetTinnitusModulationAsync(enabled, modulationtype);
    }

    public Task<int[]> GetTinnitusBandAttenuationAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetTinnitusBandAttenuationAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetTinnitusBandAttenuationAsync();
    }

    public Task SetTinnitusBandAttenuationAsync(string sessionId, string port, int[] bandAttenuation)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetTinnitusBandAttenuationAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // Null is rejected first, then empty: new int[0] throws ArgumentException and a
        // one-element array is forwarded. The band values themselves are not checked here.
        ArgumentNullException.ThrowIfNull(bandAttenuation, nameof(bandAttenuation));
        if (bandAttenuation.Length == 0)
        {
            throw new ArgumentException($"{nameof(bandAttenuation)} cannot be the length of 0");
        }
        return GetState(sessionId, port).SetTinnitusBandAttenuationAsync(bandAttenuation);
    }

    public Task SetStreamingBandGainsAsync(string sessionId, string port, int[] bandGainsDb)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetStreamingBandGainsAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // Same checks as for band attenuation: null, then zero length. The gain values go to the
        // state unchanged.
        ArgumentNullException.ThrowIfNull(bandGainsDb, nameof(bandGainsDb));
        if (bandGainsDb.Length == 0)
        {
            throw new ArgumentException($"{nameof(bandGainsDb)} cannot be the length of 0");
        }
        return GetState(sessionId, port).SetStreamingBandGainsAsync(bandGainsDb);
    }

    public Task SelectStreamingDeviceAsync(string sessionId, string port, int deviceHandle, byte[] macAddress)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SelectStreamingDeviceAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // macAddress must be non-null, but its length is not checked here. A device handle of 0 is
        // accepted and only negative handles are rejected.
        ArgumentNullException.ThrowIfNull(macAddress, nameof(macAddress));
        if (deviceHandle < 0)
        {
            throw new ArgumentException($"{nameof(deviceHandle)} cannot be a negative value");
        }
        return GetState(sessionId, port).SelectStreamingDeviceAsync(deviceHandle, macAddress);
    }

    public Task<bool> GetNoiseSuppressionBoostAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetNoiseSuppressionBoostAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetNoiseSuppressionBoostAsync();
    }

    public Task SetNoiseSuppressionBoostAsync(string sessionId, string port, bool enabled)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetNoiseSuppressionBoostAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).SetNoiseSuppressionBoostAsync(enabled);
    }

    public Task<int[]> GetStreamingBandGainsAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetStreamingBandGainsAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        return GetState(sessionId, port).GetStreamingBandGainsAsync();
    }

    public Task SetUpdateFrequencyAsync(string sessionId, string port, int updateFrequency)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.SetUpdateFrequencyAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        // Zero passes the check and is forwarded; only negative frequencies are rejected.
        if (updateFrequency < 0)
        {
            throw new ArgumentException($"{nameof(updateFrequency)} cannot be a negative value");
        }
        return GetState(sessionId, port).SetUpdateFrequencyAsync(updateFrequency);
    }

    /// <summary>
    /// Null, empty or whitespace-only ids, such as " ", all throw ArgumentNullException, sessionId
    /// being checked first. In the non-async callers these exceptions are thrown from the call
    /// itself, not stored in the returned task.
    /// </summary>
    private void ValidateSessionPort(string sessionId, string port)
    {
        if (string.IsNullOrWhiteSpace(sessionId))
        {
            throw new ArgumentNullException(nameof(sessionId));
        }
        if (string.IsNullOrWhiteSpace(port))
        {
            throw new ArgumentNullException(nameof(port));
        }
    }

    /// <summary>
    /// Unlike the other getters this one is async, so validation errors arrive through the task and
    /// the logging scope lasts until the state call completes.
    /// </summary>
    public async Task<StreamingStateInfo> GetStreamingStateAsync(string sessionId, string port)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.GetStreamingStateAsync)}", (sessionId, port)));
        ValidateSessionPort(sessionId, port);
        var streamingState = await GetState(sessionId, port).GetStreamingStateAsync().ConfigureAwait(false);
        return streamingState;
    }

    /// <summary>
    /// The same state object is used whether the key is new or replaced, so the last writer wins;
    /// only ActivateAsync and DeactivateAsync call this, while holding the pair's lock.
    /// </summary>
    private void UpdateState(string sessionId, string port, Syrora.MpHal.LegacyRemoteControlManager.LegacyRemoteControlState.LegacyRemoteControlState state)
    {
        remoteControlState.AddOrUpdate((sessionId, port), _ => state, (_, _) => state);
    }

    /// <summary>
    /// The type is fully qualified because the bare name resolves to the LegacyRemoteControlState
    /// namespace. When first calls race, GetOrAdd may run the factory more than once, but only one
    /// state is stored and returned to all callers.
    /// </summary>
    private Syrora.MpHal.LegacyRemoteControlManager.LegacyRemoteControlState.LegacyRemoteControlState GetState(string sessionId, string port)
    {
        return remoteControlState.GetOrAdd((sessionId, port), _ => new UninitializedState(chipService, galmeriaHiServiceClient, batteryServiceClient, sessionId, port, loggerProvider));
    }

    /// <summary>
    /// Uses the indexer, so a pair with no stored handler throws KeyNotFoundException.
    /// </summary>
    private ILegacyRemoteControlEventCallbackHandler GetCallbacks(string sessionId, string port)
    {
        return callbacks[(sessionId, port)];
    }

    /// <summary>
    /// Uses an is check, so subclasses of ActivatedState also count as activated, unlike the exact
    /// type comparison in IsActivatedAsync. Callers hold the pair's lock.
    /// </summary>
    private void ValidateStateNotActivated(string sessionId, string port)
    {
        if (remoteControlState.ContainsKey((sessionId, port)) && remoteControlState[(sessionId, port)] is ActivatedState)
        {
            throw new InvalidOperationException($"session {sessionId}, port {port} has already been activated");
        }
    }

    /// <summary>
    /// The standard dispose pattern. The class has no finalizer of its own, and SuppressFinalize
    /// covers any derived finalizer.
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Semaphores are disposed only on the first call with disposing true. Exceptions are
        // swallowed so that one failing semaphore does not stop the rest.
        if (disposed == false & disposing)
        {
            foreach (var lck in this.stateChangeLocks.Values)
            {
                try
                {
                    lck.Dispose();
                }
                catch
                {
                }
            }
        }
        // Set on every call, including disposing false. Only semaphores are released here; states,
        // stored handlers and subscriptions are left as they are.
        this.disposed = true;
    }

    /// <summary>
    /// Skips id validation and the per-pair state and asks the service client directly; feature
    /// values not listed give a completed false.
    /// </summary>
    public Task<bool> IsFeatureSupportedAsync(string sessionId, string port, LegacyRemoteControlFeatureType feature)
    {
        using var _ = logger?.SetScopedContext(new LoggingScope($"{nameof(ILegacyRemoteControlManager)}.{nameof(ILegacyRemoteControlManager.IsFeatureSupportedAsync)}", (sessionId, port)));
        return feature switch
        {
            LegacyRemoteControlFeatureType.NoiseSuppressionBoost => galmeriaHiServiceClient.IsNoiseSuppressionBoostSupportedAsync(sessionId, port),
            LegacyRemoteControlFeatureType.StreamingEqualizer => galmeriaHiServiceClient.IsStreamingEqualizerSettingsSupportedAsync(sessionId, port),
            LegacyRemoteControlFeatureType.TinnitusEqualizer => galmeriaHiServiceClient.IsTinnitusEqualizerSettingsSupportedAsync(sessionId, port),
            _ => Task.FromResult(false),
        };
    }

    /// <summary>
    /// Each On* handler ignores the original sender and builds new args from the incoming fields,
    /// so subscribers always see this manager as sender.
    /// </summary>
    private void OnProgramChangedEvent(object? sender, ProgramChangedEventArgs e)
    {
        // FormattableString.Invariant formats the numbers in the message with the invariant
        // culture, whatever the current culture is.
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(ProgramChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, ProgramId: {e.ProgramId}"));
        // The ?. reads the event's delegate once; with no subscribers nothing is invoked and
        // nothing is logged beyond the debug line.
        RaiseEventToClient(() => ProgramChangedEvent?.Invoke(this, new ProgramChangedEventArgs(e.SessionId, e.Port, e.ProgramId)), nameof(ProgramChangedEvent));
    }

    private void OnHearingEnvironmentVersion8ChangedEvent(object? sender, HearingEnvironmentVersion8ChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(HearingEnvironmentVersion8ChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}"));
        RaiseEventToClient(() => HearingEnvironmentVersion8ChangedEvent?.Invoke(this, new HearingEnvironmentVersion8ChangedEventArgs(e.SessionId, e.Port, e.Environment)), nameof(HearingEnvironmentVersion8ChangedEvent));
    }

    private void OnHearingEnvironmentVersion7ChangedEvent(object? sender, HearingEnvironmentVersion7ChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(HearingEnvironmentVersion7ChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}"));
        RaiseEventToClient(() => HearingEnvironmentVersion7ChangedEvent?.Invoke(this, new HearingEnvironmentVersion7ChangedEventArgs(e.SessionId, e.Port, e.Environment)), nameof(HearingEnvironmentVersion7ChangedEvent));
    }

    private void OnHearingEnvironmentVersion6ChangedEvent(object? sender, HearingEnvironmentVersion6ChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(HearingEnvironmentVersion6ChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}"));
        RaiseEventToClient(() => HearingEnvironmentVersion6ChangedEvent?.Invoke(this, new HearingEnvironmentVersion6ChangedEventArgs(e.SessionId, e.Port, e.Environment)), nameof(HearingEnvironmentVersion6ChangedEvent));
    }

    private void OnNoiseSuppressionBoostChangedEvent(object? sender, NoiseSuppressionBoostChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(NoiseSuppressionBoostChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, IsEnabled: {e.Enabled}"));
        RaiseEventToClient(() => NoiseSuppressionBoostChangedEvent?.Invoke(this, new NoiseSuppressionBoostChangedEventArgs(e.SessionId, e.Port, e.Enabled)), nameof(NoiseSuppressionBoostChangedEvent));
    }

    private void OnStreamingStateChangedEvent(object? sender, StreamingStateChangedEventArgs e)
    {
        // StreamingState may be null, so the log reads it null-safely while the args pass it on
        // unchanged.
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(StreamingStateChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Streaming state: {e.StreamingState?.StreamingState}"));
        RaiseEventToClient(() => StreamingStateChangedEvent?.Invoke(this, new StreamingStateChangedEventArgs(e.SessionId, e.Port, e.StreamingState)), nameof(StreamingStateChangedEvent));
    }

    private void OnStreamingBandGainsChangedEvent(object? sender, StreamingBandGainsChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(StreamingBandGainsChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Band gains: {e.BandGainsDb}"));
        RaiseEventToClient(() => StreamingBandGainsChangedEvent?.Invoke(this, new StreamingBandGainsChangedEventArgs(e.SessionId, e.Port, e.BandGainsDb)), nameof(StreamingBandGainsChangedEvent));
    }

    private void OnTinnitusBandAttenuationChangedEvent(object? sender, TinnitusBandAttenuationChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(TinnitusBandAttenuationChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, BandAttenuation: {e.BandAttenuation}"));
        RaiseEventToClient(() => TinnitusBandAttenuationChangedEvent?.Invoke(this, new TinnitusBandAttenuationChangedEventArgs(e.SessionId, e.Port, e.BandAttenuation)), nameof(TinnitusBandAttenuationChangedEvent));
    }

    private void OnProgramInfoVersionChangedEvent(object? sender, ProgramInfoVersionChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(ProgramInfoVersionChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Version: {e.VersionNumber}"));
        RaiseEventToClient(() => ProgramInfoVersionChangedEvent?.Invoke(this, new ProgramInfoVersionChangedEventArgs(e.SessionId, e.Port, e.VersionNumber)), nameof(ProgramInfoVersionChangedEvent));
    }

    private void OnTinnitusModulationChangedEvent(object? sender, TinnitusModulationChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(TinnitusModulationChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Modulation info: {e.ModulationInfo}"));
        RaiseEventToClient(() => TinnitusModulationChangedEvent?.Invoke(this, new TinnitusModulationChangedEventArgs(e.SessionId, e.Port, e.ModulationInfo)), nameof(TinnitusModulationChangedEvent));
    }

    private void OnBatteryInfoChangedEvent(object? sender, BatteryInfoChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(BatteryInfoChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Battery info: {e.BatteryInfo}"));
        RaiseEventToClient(() => BatteryInfoChangedEvent?.Invoke(this, new BatteryInfoChangedEventArgs(e.SessionId, e.Port, e.BatteryInfo)), nameof(BatteryInfoChangedEvent));
    }

    private void OnVolumeRangesChangedEvent(object? sender, VolumeRangesChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(VolumeRangesChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Volume ranges: {e.Ranges}"));
        RaiseEventToClient(() => VolumeRangesChangedEvent?.Invoke(this, new VolumeRangesChangedEventArgs(e.SessionId, e.Port, e.Ranges)), nameof(VolumeRangesChangedEvent));
    }

    private void OnVolumeChangedEvent(object? sender, VolumeChangedEventArgs e)
    {
        logger?.Debug(FormattableString.Invariant($"Triggering {nameof(VolumeChangedEvent)} event for client at SessionId: {e.SessionId}, Port: {e.Port}, Volume: {e.Volume}"));
        RaiseEventToClient(() => VolumeChangedEvent?.Invoke(this, new VolumeChangedEventArgs(e.SessionId, e.Port, e.Volume)), nameof(VolumeChangedEvent));
    }

    /// <summary>
    /// Catches any exception from subscribers so it never returns into the callback handler that
    /// raised the event. In a multicast event, a throwing subscriber still stops later subscribers
    /// for that raise.
    /// </summary>
    private void RaiseEventToClient(Action action, string eventName)
    {
        try
        {
            action.Invoke();
        }
        catch (Exception e)
        {
            logger?.Error($"An error occurred on client's side when triggering '{eventName}'.", e);
        }
    }
}
