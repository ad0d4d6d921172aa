/*
 * Drives the Auracast broadcast control screen by mirroring the active broadcast source and the
 * streaming volume into reactive properties. It exposes commands that send the slider volume back
 * out and disconnect from the source. Incoming volume models are reduced by VolumeCalculator to a
 * range and a value, and both subscriptions are tied to the base view model's Subscriptions.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastControlsViewModel : OneAppViewModel
{
    private readonly IAuracastStateFlow _auracastStateFlow;
    private readonly IAuracastManager _auracastManager;
    private readonly IVolumeDispatcher _volumeDispatcher;
    private readonly IVolumeOperationsExecutingCounter _volumeOperationsExecutingCounter;

    public ICommand ChangeVolumeCommand { get; }

    public ICommand DisconnectCommand { get; }

    [Reactive]
    public AuracastSource BroadcastSource { get; private set; }

    [Reactive]
    public int MinVolume { get; set; }

    [Reactive]
    public int MaxVolume { get; set; }

    [Reactive]
    public int CurrentVolume { get; set; }

    public AuracastControlsViewModel(IAuracastStateFlow auracastStateFlow, IAuracastManager auracastManager,
        IVolumeManager volumeManager,
        IVolumeDispatcher volumeDispatcher, IVolumeOperationsExecutingCounter volumeOperationsExecutingCounter)
    {
        _auracastStateFlow = auracastStateFlow;
        _auracastManager = auracastManager;
        _volumeDispatcher = volumeDispatcher;
        _volumeOperationsExecutingCounter = volumeOperationsExecutingCounter;

        ChangeVolumeCommand = ReactiveCommand.CreateFromTask(ChangeVolumeAsync);
        DisconnectCommand = ReactiveCommand.CreateFromTask(DisconnectAsync);

        _auracastManager.AuracastSourceStream
            .Subscribe(stream => BroadcastSource = stream)
            .DisposeWith(Subscriptions);

        // DistinctUntilChanged drops consecutive models that compare equal, so a repeated volume
        // report does not reassign the three volume properties.
        volumeManager.StreamingVolumeStream
            .DistinctUntilChanged()
            .Subscribe(SetVolumeData)
            .DisposeWith(Subscriptions);
    }

    private async Task ChangeVolumeAsync()
    {
        // The counter is raised before the send and lowered only after it completes, marking the
        // span in which a volume write is in flight.
        _volumeOperationsExecutingCounter.SetExecution(true);
        // The single slider value is sent as both members of the pair.
        await _volumeDispatcher.SendValues((CurrentVolume, CurrentVolume));
        _volumeOperationsExecutingCounter.SetExecution(false);
    }

    private async Task DisconnectAsync()
    {
        // Navigation back is awaited first, so the disconnect starts only after the flow has left
        // this screen.
        await _auracastStateFlow.GoBackAsync();
        await _auracastManager.DisconnectFromAuracastSourceAsync();
    }

    private void SetVolumeData(VolumeMergedModel volume)
    {
        var data = VolumeCalculator.GetMergedData(volume);

        // A null result leaves the previous range and volume untouched.
        if (data == null)
        {
            return;
        }
        
        MaxVolume = data.Maximum;
        MinVolume = data.Minimum;
        CurrentVolume = data.Value;
    }
}
