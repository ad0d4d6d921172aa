/*
 * Lets the user adjust three microphone equaliser bands and sends each change to the microphone
 * equalizer manager. The gains read at construction are kept as a baseline. When the page is left,
 * that baseline is logged next to the current values, together with whether restore was used and
 * the current program's id. SelectedValueCommand and RestoreCommand both end in the same
 * SetBandsAsync call, which is built from the three option values.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Microphone;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone;

public sealed class MicEqualizerViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    /// <summary>
    /// Baseline gains from construction, compared with the final values when logging.
    /// </summary>
    private readonly BandGains _entryBandGains;
    /// <summary>
    /// Set when restore runs and never cleared, so it stays true for this view model's lifetime
    /// even if the bands are changed afterwards.
    /// </summary>
    private bool _restoreButtonUsed;
    private readonly IMicrophoneEqualizerManager _microphoneEqualizerManager;
    private readonly IRemoteControlEventLogger _godzillaLogger;
    private readonly IProgramManager _programManager;

    public List<EqualizerOptionViewModel> Frequencies { get; }

    /// <summary>
    /// Frequencies is built in low, mid, high order, and these three properties depend on that
    /// order by index.
    /// </summary>
    public EqualizerOptionViewModel LowFrequency => Frequencies[0];

    public EqualizerOptionViewModel MidFrequency => Frequencies[1];

    public EqualizerOptionViewModel HighFrequency => Frequencies[2];

    public ICommand GoBackCommand { get; }

    public ICommand LearnMoreCommand { get; }

    public ICommand SelectedValueCommand { get; }

    public ICommand RestoreCommand { get; }

    public MicEqualizerViewModel(IMicEqualizerFlow equalizerFlow, IMicrophoneEqualizerManager microphoneEqualizerManager,
        IRemoteControlEventLogger godzillaLogger, IProgramManager programManager)
    {
        _microphoneEqualizerManager = microphoneEqualizerManager;
        _godzillaLogger = godzillaLogger;
        _programManager = programManager;

        LearnMoreCommand = ReactiveCommand.CreateFromTask(equalizerFlow.ShowLearnMoreAsync).WithExecutionBlocker(this);
        SelectedValueCommand = ReactiveCommand.CreateFromTask(UpdateHearingInstrumentsWithNewValuesAsync);
        RestoreCommand = ReactiveCommand.CreateFromTask(RestoreValuesAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(equalizerFlow.GoBackAsync).WithExecutionBlocker(this);

        var entryBandGains = microphoneEqualizerManager.CurrentBands;
        _entryBandGains = new BandGains(entryBandGains.Low, entryBandGains.Mid, entryBandGains.High);
        // Each band slider spans -6 to 6 and starts at the gain read from the manager.
        Frequencies = new List<EqualizerOptionViewModel>
        {
            new(new Range<int>(-6, 6), entryBandGains.Low),
            new(new Range<int>(-6, 6), entryBandGains.Mid),
            new(new Range<int>(-6, 6), entryBandGains.High)
        };
    }

    public void BeforeNavigatedFrom()
    {
        LogStreamingEqualiserValues();
    }

    private Task RestoreValuesAsync()
    {
        // All three bands go to 0 before the send. For entry gains (2, -1, 0), the later log shows
        // entry (2, -1, 0), current (0, 0, 0) and restore true.
        Frequencies.ForEach(f => f.Value = 0);
        _restoreButtonUsed = true;

        return UpdateHearingInstrumentsWithNewValuesAsync();
    }

    private Task UpdateHearingInstrumentsWithNewValuesAsync()
    {
        var bandGains = new BandGains((int)LowFrequency.Value, (int)MidFrequency.Value, (int)HighFrequency.Value);

        return _microphoneEqualizerManager.SetBandsAsync(bandGains);
    }

    private void LogStreamingEqualiserValues()
    {
        var entryBandLevels = new BandsLevels(_entryBandGains.Low, _entryBandGains.Mid, _entryBandGains.High);
        var currentBandLevels = new BandsLevels((int)LowFrequency.Value, (int)MidFrequency.Value, (int)HighFrequency.Value);
        _godzillaLogger.LogMicrophoneEqualiserValuesChangedEvent(_restoreButtonUsed, entryBandLevels, currentBandLevels,
            _programManager.CurrentProgram.IdFromAnyHi());
    }
}
