/*
 * Reads and writes the streaming equaliser band gains through the command executor, and reports
 * whether the selected instruments support them. Band-change events come from two sources merged
 * into one stream: events raised by the instruments through the event notifier, and events this
 * class pushes itself after a successful write on the HearSupport protocol. Support is judged per
 * protocol: HearSupport instruments need firmware 2.0 or later, and other instruments need the
 * "equalizer" service.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equaliser.Streaming;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equaliser.Streaming;

internal sealed class StreamingBandGainsManager : IStreamingBandGainsManager
{
    /// <summary>
    /// Lowest firmware version accepted for HearSupport instruments. For example, 1.9 is rejected
    /// and 2.0 or 2.1 is accepted.
    /// </summary>
    private static readonly Version MinimumHiVersion = new(2, 0);
    
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly IHiEventNotifier _eventNotifier;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUtlSupportController _utlSupportController;

    /// <summary>
    /// Local source of band-change events, fed only by TriggerBandsRefreshed.
    /// </summary>
    private readonly Subject<StreamingBandGainsEvent> _bandsChangedTrigger;

    public StreamingBandGainsManager(
        IHiCommandExecutor commandExecutor,
        IHiEventNotifier eventNotifier,
        ISessionStateTracker sessionStateTracker,
        IUtlSupportController utlSupportController)
    {
        _commandExecutor = commandExecutor;
        _eventNotifier = eventNotifier;
        _sessionStateTracker = sessionStateTracker;
        _utlSupportController = utlSupportController;

        _bandsChangedTrigger = new Subject<StreamingBandGainsEvent>();
    }

    /// <summary>
    /// Each read builds a new merged observable. A subscriber gets both instrument-raised events
    /// and locally triggered events, in arrival order.
    /// </summary>
    public IObservable<StreamingBandGainsEvent> StreamingBandsChangedObservable =>
        _eventNotifier.OfType<StreamingBandGainsEvent>().Merge(_bandsChangedTrigger);

    public async Task<bool> SetBandGainsAsync(int[] bandGains)
    {
        var result = await _commandExecutor
            .ExecuteAsync<ISetStreamingBandGainsCommand, int[]>(bandGains);
        var success = result.ResultType == ResultType.Success;
        
        // Only a successful write on HearSupport pushes local events. For other protocols,
        // subscribers see changes only through the event notifier.
        if (success && _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol()
            == HearingAidProtocol.HearSupport)
        {
            TriggerBandsRefreshed(bandGains);
        }
        
        return success;
    }

    public async Task<int[]> GetBandGainsAsync()
    {
        var result = await _commandExecutor
            .ExecuteAsync<IGetStreamingBandGainsCommand, Unit, int[]>(Unit.Default);

        // A failed read yields an empty array instead of throwing.
        return result.GetResultOrDefault([]);
    }

    public bool IsSupported()
    {
        var protocol = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol();
        
        return protocol == HearingAidProtocol.HearSupport
            ? GattInstrumentIsNewEnough()
            : UtlInstrumentSupportsEqualizer();
    }

    private bool GattInstrumentIsNewEnough()
    {
        var firmwareVersion = _sessionStateTracker.CurrentState.GetSingleSelectedInstrument()?.Version;

        // If no single selected instrument is returned, the null version compares as lower, so the
        // feature is reported as unsupported.
        return firmwareVersion >= MinimumHiVersion;
    }

    private bool UtlInstrumentSupportsEqualizer()
    {
        return _utlSupportController.ServiceSupported("equalizer");
    }

    /// <summary>
    /// Emits one event per side whose connection status is activated, and each event carries the
    /// same gains array. If neither side is activated, nothing is emitted.
    /// </summary>
    private void TriggerBandsRefreshed(int[] bandGains)
    {
        var state = _sessionStateTracker.CurrentState;
        if (state.LeftConnectionStatus.Is<ActivatedStatus>())
        {
            _bandsChangedTrigger.OnNext(new StreamingBandGainsEvent(Side.Left, bandGains));
        }

        if (state.RightConnectionStatus.Is<ActivatedStatus>())
        {
            _bandsChangedTrigger.OnNext(new StreamingBandGainsEvent(Side.Right, bandGains));
        }
    }
}
