/*
 * Keeps the microphone equalizer band gains of the connected hearing instruments as a replayed
 * observable and lets callers write or re-read them. Values enter the stream from two places:
 * device events carrying MicrophoneBandGainsEvent, and Refresh pushing into the private subject.
 * Both are merged, repeats are dropped, and the latest value is cached in CurrentBands.
 * SetBandsAsync only sends the command and never pushes into the stream, so a written value shows
 * up only through a later event or Refresh. IsSupported requires the UTL "equalizer" service at
 * version 1.1 or later.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices;
using Syrora.OneApp.Lib.Hal.Wrapper.Command;
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Infrastructure;
using Syrora.OneApp.Lib.Diagnostics.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Equalizer.Microphone;

public sealed class MicrophoneEqualizerManager : IMicrophoneEqualizerManager, IRefreshMicrophoneEqualizerManager
{
    private readonly IHiCommandExecutor _commandExecutor;
    private readonly IUtlSupportController _utlSupportController;

    /// <summary>
    /// Feeds values read by Refresh into the same pipeline as device events, so subscribers see
    /// both sources as one stream.
    /// </summary>
    private readonly Subject<BandGains> _bandsChangedTrigger = new();

    private static readonly Version MinimumUtlServiceVersion = new(1, 1);

    public BandGains CurrentBands { get; private set; } = BandGains.None;

    public MicrophoneEqualizerManager(IHiCommandExecutor commandExecutor, IHiEventNotifier eventNotifier, IUtlSupportController utlSupportController, IAppLogger<MicrophoneEqualizerManager> logger)
    {
        _commandExecutor = commandExecutor;
        _utlSupportController = utlSupportController;

        var inbound = eventNotifier
            .OfType<MicrophoneBandGainsEvent>()
            .Select(data => EqualizerConverter.AdjustBands(data.BandGains));

        // The Do steps sit before Replay(1), so they run once per value no matter how many
        // subscribers there are. AutoConnect subscribes upstream only when the first subscriber
        // arrives, and until then CurrentBands stays None. Late subscribers get the most recent
        // value at once. DistinctUntilChanged depends on how BandGains defines equality.
        BandsStream = inbound
                      .Merge(_bandsChangedTrigger)
                      .DistinctUntilChanged()
                      .Do(bands => CurrentBands = bands)
                      .Do(bands => logger.Debug("Microphone Equaliser bands changed to: {@bands}", bands))
                      .Replay(1)
                      .AutoConnect();
    }

    public IObservable<BandGains> BandsStream { get; }

    public async Task<bool> SetBandsAsync(BandGains bandGains)
    {
        var halFormat = EqualizerConverter.ConvertBandGainsToHalFormat(bandGains);

        var result = await _commandExecutor.ExecuteAsync<ISetMicrophoneBandGainsCommand, int[]>(halFormat);
        // Only reports whether the command succeeded; CurrentBands and BandsStream keep their old
        // value until an event or Refresh delivers one.
        return result.ResultType == ResultType.Success;
    }

    public bool IsSupported() => _utlSupportController.ServiceSupported("equalizer", MinimumUtlServiceVersion);

    public async Task Refresh()
    {
        var result = await _commandExecutor.ExecuteAsync<IGetMicrophoneBandGainsCommand, Unit, int[]>(Unit.Default);
        // A null result leaves the stream and CurrentBands unchanged.
        if (result.Result != null)
        {
            var bands = EqualizerConverter.AdjustBands(result.Result);
            _bandsChangedTrigger.OnNext(bands);
        }
    }
}
