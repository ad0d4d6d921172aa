/*
 * Drives one session and port through a chain of state objects, delegating each operation to the
 * current state and replacing that state after a successful transition. It starts uninitialized,
 * becomes activated, switches to talk-over and back, and ends deactivated. Each new state copies
 * the cached values of the old one. Reading the background noise level bypasses the state and
 * sends a chip read directly.
 */
namespace Syrora.MpHal.InSituAudiometryManager;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.WorkflowProcessor;
using Syrora.MpHal.LoggingInterface;

public sealed class InSituController : IInSituController
{
    private readonly IChipService _chipService;
    private readonly IInSituEventCallbackHandler _eventCallbackHandler;
    private readonly ILogger<InSituController> _logger;
    private readonly string _port;
    private readonly string _sessionId;
    private readonly IWorkflowProcessor _workFlowProcessor;
    /// <summary>
    /// Replaced only after the current state's call succeeds, so a throwing call leaves the
    /// controller in its previous state.
    /// </summary>
    private InSituStateBase _state;

    public InSituController(string sessionId, string port, IWorkflowProcessor workFlowProcessor, IChipService chipService, IInSituEventCallbackHandler eventCallbackHandler, ILogger<InSituController> logger)
    {
        _sessionId = sessionId;
        _port = port;
        _workFlowProcessor = workFlowProcessor;
        _chipService = chipService;
        _eventCallbackHandler = eventCallbackHandler;
        _logger = logger;
        // Building the initial state looks up the session's detected instruments and throws
        // ArgumentException for an unknown port, so construction itself can fail.
        _state = new UnitializedInSituState(sessionId, port, workFlowProcessor, chipService);
        _logger.LogTrace($"{nameof(InSituController)} constructed.");
    }

    public async Task ActivateAsync()
    {
        _logger.LogTrace($"{nameof(ActivateAsync)} called.");
        await _state.ActivateAsync().ConfigureAwait(false);
        // Built from the state after its ActivateAsync has filled OriginalMutedState and
        // OriginalProgram, so those values carry forward.
        var activatedState = new ActivatedInSituState(_state);
        // The event is raised before _state is swapped, so a handler that calls back into this
        // controller still sees the previous state.
        _eventCallbackHandler.RaiseStatusChange(MeasurementStatus.Activated, _sessionId, _port);

        _state = activatedState;
        _logger.LogTrace($"{nameof(ActivateAsync)} done.");
    }

    public async Task DeactivateAsync()
    {
        _logger.LogTrace($"{nameof(DeactivateAsync)} called.");
        await _state.DeactivateAsync().ConfigureAwait(false);
        _state = new DeactivatedInSituState(_state);
        _logger.LogTrace($"{nameof(DeactivateAsync)} done.");
    }

    public async Task<double> GetBackgroundNoiseLevelAsync()
    {
        _logger.LogTrace($"{nameof(GetBackgroundNoiseLevelAsync)} called.");
        // The arguments are passed to ChipReadCommand as given, and this read runs whatever the
        // current state is.
        var command = new ChipReadCommand(27, 1); // BNL detection
        const string method = "ExecuteCommandGetResult";
        var activityResult = await ExecuteActivitiesAsync(command, method).ConfigureAwait(false);
        const string BNLResourceName = "BNL";
        // First throws InvalidOperationException when no result is named BNL; a null value becomes
        // "0".
        string data = activityResult.First(a => a.Name == BNLResourceName).Data[BNLResourceName] ?? "0";
        // The parse result is ignored: on failure TryParse leaves 0, so unparsable data also
        // yields 0. NumberStyles.Any with the invariant culture accepts forms such as " -12.5 ".
        TryParseStringToDouble(data, out var backgroundNoiseLevel);

        _logger.LogTrace($"{nameof(GetBackgroundNoiseLevelAsync)} returned value: {backgroundNoiseLevel}.");
        return backgroundNoiseLevel;
    }

    public Task StartPureToneAsync(double signalLevel, double frequency)
    {
        _logger.LogTrace($"{nameof(StartPureToneAsync)}, ({signalLevel}, {frequency}) called.");
        return _state.StartPureToneAsync(signalLevel, frequency);
    }

    public Task StartPulsedTonesAsync(double signalLevel, double frequency)
    {
        _logger.LogTrace($"{nameof(StartPulsedTonesAsync)}, ({signalLevel}, {frequency}) called.");
        return _state.StartPulsedTonesAsync(signalLevel, frequency);
    }

    public Task StartSinglePulsedToneAsync(double signalLevel, double frequency)
    {
        _logger.LogTrace($"{nameof(StartSinglePulsedToneAsync)}, ({signalLevel}, {frequency}) called.");
        return _state.StartSinglePulsedToneAsync(signalLevel, frequency);
    }

    public Task StopTonesAsync()
    {
        _logger.LogTrace($"{nameof(StopTonesAsync)} called.");
        return _state.StopTonesAsync();
    }

    public async Task StartTalkOverAsync()
    {
        _logger.LogTrace($"{nameof(StartTalkOverAsync)} called.");
        await _state.StartTalkOverAsync().ConfigureAwait(false);
        // Only ActivatedInSituState overrides StartTalkOverAsync, so this transition succeeds only
        // from the activated state.
        _state = new TalkOverInSituState(_state);
        _logger.LogTrace($"{nameof(StartTalkOverAsync)} done.");
    }

    public async Task StopTalkOverAsync()
    {
        _logger.LogTrace($"{nameof(StopTalkOverAsync)} called.");
        await _state.StopTalkOverAsync().ConfigureAwait(false);
        // Only TalkOverInSituState overrides StopTalkOverAsync, so this returns to activated only
        // from talk-over.
        _state = new ActivatedInSituState(_state);
        _logger.LogTrace($"{nameof(StopTalkOverAsync)} done.");
    }

    private static bool TryParseStringToDouble(string data, out double dataResult)
    {
        bool res = double.TryParse(data, NumberStyles.Any, CultureInfo.InvariantCulture, out var d);
        dataResult = d;
        return res;
    }

    /// <summary>
    /// Both accepted method names pass the command through unchanged, and any other name throws
    /// ArgumentException before anything is sent. The activity is named BNL, the name
    /// GetBackgroundNoiseLevelAsync searches for in the results.
    /// </summary>
    private async Task<IReadOnlyCollection<ActivityResult>> ExecuteActivitiesAsync(ChipCommand command, string method)
    {
        var controlMethod = method switch
        {
            "ExecuteCommandGetResult" => command,
            "ExecuteCommandSetResult" => command,
            _ => throw new ArgumentException($"Invalid method ({method}) called in InSituAudiometryManager", nameof(method)),
        };
        const string resourceName = "BNL";
        var activity = new ChipActivity { Name = resourceName, Command = controlMethod };
        IEnumerable<Activity> activities = new Activity[] { activity };
        return await _workFlowProcessor.ExecuteActivitiesAsync(_sessionId, _port, activities).ConfigureAwait(false);
    }
}
