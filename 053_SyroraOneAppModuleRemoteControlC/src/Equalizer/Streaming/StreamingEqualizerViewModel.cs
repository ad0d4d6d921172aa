/*
 * Lets the user adjust three streaming equalizer bands through sliders that start from the
 * manager's current bands. Each slider selection or restore sends the bands to the instruments and
 * stores them through the repository. The storage key comes from the streaming state and program
 * category passed in through HandleInputParameter. On navigating away, the view model logs the
 * values it started with, the final values, and whether restore was used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Equalizer.Streaming;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.RemoteControl.Models;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Logpoints.Helpers;
using JetBrains.Annotations;
using ReactiveUI;
using ProgramCategory = Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program.ProgramCategory;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Streaming;

/// <summary>
/// The ViewModel for the Streaming Equalizer.
/// The <see cref="HandleInputParameter"/> is used to define what should be adjusted for the given feature,
/// i.e. LPN or Auracast
/// </summary>
[UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
public sealed class StreamingEqualizerViewModel
    : OneAppViewModel, INavigationAware<StreamingEqualizerViewModelInput>
{
    /// <summary>
    /// Always holds three options in low, mid, high order; the three properties below read them by
    /// index.
    /// </summary>
    public List<EqualizerOptionViewModel> Frequencies { get; }

    public EqualizerOptionViewModel LowFrequency => Frequencies[0];

    public EqualizerOptionViewModel MidFrequency => Frequencies[1];

    public EqualizerOptionViewModel HighFrequency => Frequencies[2];

    /// <summary>
    /// Which type of streaming is used
    /// </summary>
    public EqualizerType Type { get; private set; }

    /// <summary>
    /// Program category to save the streaming levels in
    /// </summary>
    public ProgramCategory ProgramCategory { get; private set; }

    /// <summary>
    /// Which kind of streaming the applicaiton is currently in
    /// </summary>
    public StreamingState? StreamingState { get; private set; }

    /// <summary>
    /// Command to return to last page
    /// </summary>
    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Command to get the latest data based on the slider values
    /// </summary>
    public ICommand SelectedValueCommand { get; }

    /// <summary>
    /// Command to reset the sliders to zero and return the latest data to accept it
    /// </summary>
    public ICommand RestoreCommand { get; }

    /// <summary>
    /// Command to go to the Learn More page
    /// </summary>
    public ICommand LearnMoreCommand { get; }
    
    /// <summary>
    /// A copy of the bands taken at construction, used only as the starting values in the log
    /// written on leaving.
    /// </summary>
    private readonly BandGains _entryBandGains;
    /// <summary>
    /// Set by restore and never cleared, so the log reports whether restore was used at any point
    /// during this visit.
    /// </summary>
    private bool _restoreButtonUsed;
    private readonly IStreamingEqualizerDataRepository _streamingEqualizerDataRepository;
    private readonly IStreamingEqualizerManager _streamingEqualizerManager;
    private readonly IRemoteControlEventLogger _godzillaLogger;
    private readonly IProgramManager _programManager;

    public StreamingEqualizerViewModel(IStreamingEqualizerDataRepository streamingEqualizerDataRepository,
        IStreamingEqualizerManager streamingEqualizerManager, IStreamingEqualizerFlow equalizerFlow,
        IRemoteControlEventLogger godzillaLogger, IProgramManager programManager)
    {
        _streamingEqualizerDataRepository = streamingEqualizerDataRepository;
        _streamingEqualizerManager = streamingEqualizerManager;
        _godzillaLogger = godzillaLogger;
        _programManager = programManager;
        LearnMoreCommand = ReactiveCommand.CreateFromTask(equalizerFlow.ShowLearnMoreAsync).WithExecutionBlocker(this);
        SelectedValueCommand = ReactiveCommand.CreateFromTask(UpdateHearingInstrumentsWithNewValuesAsync);
        RestoreCommand = ReactiveCommand.CreateFromTask(RestoreValuesAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(equalizerFlow.GoBackAsync).WithExecutionBlocker(this);
        var bandGains = streamingEqualizerManager.CurrentBands;
        _entryBandGains = new BandGains(bandGains.Low, bandGains.Mid, bandGains.High);
        // Each slider is bounded by Range<int>(-12, 6) and starts at the current band value from
        // the manager.
        Frequencies =
        [
            new EqualizerOptionViewModel(new Range<int>(-12, 6), bandGains.Low),
            new EqualizerOptionViewModel(new Range<int>(-12, 6), bandGains.Mid),
            new EqualizerOptionViewModel(new Range<int>(-12, 6), bandGains.High)
        ];
    }

    /// <summary>
    /// Must run before any command does, because every save builds its storage key from
    /// StreamingState and ProgramCategory. Until this runs, StreamingState is null, which maps to
    /// the phone streamer key.
    /// </summary>
    public void HandleInputParameter(StreamingEqualizerViewModelInput param)
    {
        Type = param.EqualizerType;
        ProgramCategory = param.ProgramCategory;
        StreamingState = param.StreamingState;
    }

    public void BeforeNavigatedFrom()
    {
        LogStreamingEqualiserValues();
    }

    private Task RestoreValuesAsync()
    {
        _restoreButtonUsed = true;
        // All three sliders are set to 0 before the push, so the instruments and storage both
        // receive 0, 0, 0.
        Frequencies.ForEach(f => f.Value = 0);
        return UpdateHearingInstrumentsWithNewValuesAsync();
    }

    private Task UpdateHearingInstrumentsWithNewValuesAsync()
    {
        // Slider values are cast to int to build the gains sent to the instruments and to storage.
        var newBands = new BandGains((int)LowFrequency.Value, (int)MidFrequency.Value, (int)HighFrequency.Value);
        // The device update and the save run concurrently and do not depend on each other; the
        // returned task faults if either one fails.
        return Task.WhenAll(_streamingEqualizerManager.SetBandsAsync(newBands),
            _streamingEqualizerDataRepository.StoreEqualizerDataAsync(newBands, StreamingState, ProgramCategory));
    }

    private void LogStreamingEqualiserValues()
    {
        // The entry snapshot is compared with the current slider values, so the log shows the
        // before and after state of this visit.
        var streamingPhoneEqualiserValue =
            new BandsLevels(_entryBandGains.Low, _entryBandGains.Mid, _entryBandGains.High);
        var streamingPhoneCurrentEqualiserValue = new BandsLevels((int)LowFrequency.Value,
            (int)MidFrequency.Value, (int)HighFrequency.Value);

        // Also reports the current program's id and the program category, converted for the event
        // logger.
        _godzillaLogger.LogStreamingEqualiserValuesChangedEvent(_restoreButtonUsed,
            streamingPhoneEqualiserValue, streamingPhoneCurrentEqualiserValue,
            _programManager.CurrentProgram.IdFromAnyHi(),
            LogPointsConverters.ToGodzillaProgramCategory(ProgramCategory));
    }
}
