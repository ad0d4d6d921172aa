/*
 * Keeps the streaming equalizer band gains as a replayed observable and writes or re-reads them
 * through the executor. Device events and Refresh feed the stream the same way as in the
 * microphone manager, with repeats dropped and the latest value cached in CurrentBands. Unlike
 * that manager, a successful SetBandsAsync pushes the requested value at once, so the stream
 * updates without waiting for a device event. Support is decided per protocol: GATT instruments
 * must report version 2.0 or later, while others need the UTL "equalizer" service at any version.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Streaming;

internal sealed class StreamingEqualizerManager : IStreamingEqualizerManager
{
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IUtlSupportController _utlSupportController;

    private readonly Subject<BandGains> _bandsChangedTrigger = new();

    private static readonly Version MinimumHiVersion = new(2, 0);

    public BandGains CurrentBands { get; private set; } = BandGains.None;

    public StreamingEqualizerManager(IHiCommandExecutor commandExecutor, IHiEventNotifier eventNotifier, ISessionStateTracker sessionStateTracker, IUtlSupportController utlSupportController, IAppLogger<StreamingEqualizerManager> logger)
    {
        _commandExecutor = commandExecutor;
        _sessionStateTracker = sessionStateTracker;
        _utlSupportController = utlSupportController;

        var inbound = eventNotifier
            .OfType<StreamingBandGainsEvent>()
            .Select(data => EqualizerConverter.AdjustBands(data.BandGains));

        // Connects on the first subscription only. The Do side effects run once per value ahead of
        // Replay(1), and late subscribers get the latest bands.
        BandsStream = inbound
            .Merge(_bandsChangedTrigger)
            .DistinctUntilChanged()
            .Do(bands => CurrentBands = bands)
            .Do(bands => logger.Debug("Streaming Equaliser bands changed to: {@bands}", bands))
            .Replay(1)
            .AutoConnect();
    }

    public IObservable<BandGains> BandsStream { get; }

    public async Task<bool> SetBandsAsync(BandGains bandGains)
    {
        var halFormat = EqualizerConverter.ConvertBandGainsToHalFormat(bandGains);

        var result = await _commandExecutor.ExecuteAsync<ISetStreamingBandGainsCommand, int[]>(halFormat);
        if (result.ResultType == ResultType.Success)
        {
            // Pushes the caller's BandGains as given, whereas values read from the device pass
            // through AdjustBands first. Both kinds then meet in the same DistinctUntilChanged.
            _bandsChangedTrigger.OnNext(bandGains);
            return true;
        }
        return false;
    }

    public async Task Refresh()
    {
        var result = await _commandExecutor.ExecuteAsync<IGetStreamingBandGainsCommand, Unit, int[]>(Unit.Default);
        // A null result leaves the stream unchanged.
        if (result.Result != null)
        {
            var bands = EqualizerConverter.AdjustBands(result.Result);
            _bandsChangedTrigger.OnNext(bands);
        }
    }

    /// <summary>
    /// Looks at the protocol of the currently selected instruments on every call. GATT takes the
    /// version check, and every other protocol falls to the UTL service check.
    /// </summary>
    public bool IsSupported()
    {
        var currentProtocol = _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetHearingAidProtocol();
        return currentProtocol switch
        {
            HearingAidProtocol.GATT => GattInstrumentIsNewEnough(),
            _                       => UtlInstrumentSupportsEqualizer()
        };
    }

    /// <summary>
    /// Compares only the single selected instrument's version, so 1.9 gives false and 2.0 gives
    /// true.
    /// </summary>
    private bool GattInstrumentIsNewEnough()
    {
        var leftInstrument = _sessionStateTracker.CurrentState.GetSingleSelectedInstrument();
        return leftInstrument?.Version >= MinimumHiVersion;
    }

    private bool UtlInstrumentSupportsEqualizer()
    {
        // Passes no minimum version here, unlike the microphone manager's check for 1.1.
        return _utlSupportController.ServiceSupported("equalizer");
    }
}
