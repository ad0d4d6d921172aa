using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;
using Syrora.OneApp.Module.RemoteControl.Core.Toolbox;
using Syrora.OneApp.Module.RemoteControl.Core.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Volume.Dispatchers;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

/// <summary>
/// The sound control of the remote control tab: the aids' programs and the selected one, the main volume (per
/// side and merged), program changes and volume/mute changes from the sliders, and the toolbox entries (a tapped entry
/// goes to the toolbox dispatcher).
/// </summary>
public sealed class SoundControlViewModel : OneAppViewModel
{
    private readonly IProgramManager _programManager;
    private readonly IVolumeChangeUIDispatcher _volumeChangeUiDispatcher;

    public SoundControlViewModel(IProgramTracker programTracker, IProgramManager programManager, IVolumeTracker volumeTracker,
        IVolumeChangeUIDispatcher volumeChangeUiDispatcher, BottomSheetFlow flow, IToolboxTracker toolboxTracker,
        IToolboxActionDispatcher toolboxActionDispatcher)
    {
        _programManager = programManager;
        _volumeChangeUiDispatcher = volumeChangeUiDispatcher;

        ChangeProgramCommand = ReactiveCommand.CreateFromTask<HearingAidProgram>(ChangeProgramAsync);
        ChangeVolumeMergedCommand = ReactiveCommand.Create(() => SendVolume(SoundControl.Merged.Volume, SoundControl.Merged.Volume, SoundControl.Merged.IsMuted, SoundControl.Merged.IsMuted));
        ChangeVolumeCommand = ReactiveCommand.Create(() => SendVolume(SoundControl.Left.Volume, SoundControl.Right.Volume, SoundControl.Left.IsMuted, SoundControl.Right.IsMuted));
        ChangeMuteMergedCommand = ReactiveCommand.Create(() => SendMute(SoundControl.Merged.IsMuted, SoundControl.Merged.IsMuted));
        ChangeMuteCommand = ReactiveCommand.Create(() => SendMute(SoundControl.Left.IsMuted, SoundControl.Right.IsMuted));
        OpenStreamingDevicesCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<StreamingDevicesViewModel>);
        OpenToolboxMoreCommand = ReactiveCommand.CreateFromTask(() => flow.OpenAsync<ToolboxMoreViewModel, SoundControlBindable>(SoundControl));
        ExecuteFeatureCommand = ReactiveCommand.Create<ToolboxItem>(toolboxActionDispatcher.TriggerToolboxItemChange);

        programTracker.ProgramsChangedObservable
            .Subscribe(programs => SoundControl.Programs = programs.Select(p => new HearingAidProgramUiModel(p)).ToList())
            .DisposeWith(Subscriptions);
        programTracker.ProgramChangedObservable
            .Subscribe(OnProgramChanged)
            .DisposeWith(Subscriptions);
        volumeTracker.MainVolumeObservable
            .Subscribe(OnMainVolumeChanged)
            .DisposeWith(Subscriptions);
        toolboxTracker
            .Subscribe(items => SoundControl.ToolboxItems = items.ToList())
            .DisposeWith(Subscriptions);
    }

    public SoundControlBindable SoundControl { get; } = new() { VolumeSource = VolumeSource.Main };

    public ICommand ChangeProgramCommand { get; }

    public ICommand ChangeVolumeMergedCommand { get; }

    public ICommand ChangeVolumeCommand { get; }

    public ICommand ChangeMuteMergedCommand { get; }

    public ICommand ChangeMuteCommand { get; }

    public ICommand OpenStreamingDevicesCommand { get; }

    public ICommand OpenToolboxMoreCommand { get; }

    public ICommand ExecuteFeatureCommand { get; }

    private void OnProgramChanged(ActivePrograms programs)
    {
        var selected = programs?.Selected;
        foreach (var program in SoundControl.Programs)
        {
            program.IsSelected = selected != null && program.Id == selected.Id;
        }

        SoundControl.SelectedProgram = SoundControl.Programs.FirstOrDefault(p => p.IsSelected)
                                       ?? (selected == null ? null : new HearingAidProgramUiModel(selected) { IsSelected = true });
        SoundControl.Initialized = selected != null;
    }

    private void OnMainVolumeChanged(VolumeMergedModel volume)
    {
        if (volume == null)
        {
            return;
        }

        SoundControl.Left.Update(volume.Left);
        SoundControl.Right.Update(volume.Right);
        SoundControl.Merged.Update(VolumeCalculator.GetMergedVolume(volume.Left, volume.Right));
    }

    private async Task ChangeProgramAsync(HearingAidProgram program)
    {
        if (program == null || program.Id == SoundControl.SelectedProgram?.Id)
        {
            return;
        }

        // The picker shows the program as changing until the aids report it.
        SoundControl.SelectedProgram = null;
        await _programManager.SetProgramAsync(program);
    }

    /// <summary>
    /// The slider's volume goes with its sides' mute state: a GATT instrument takes volume and mute in one write, and the
    /// wrapper's GATT volume command skips a request that lacks either.
    /// </summary>
    private void SendVolume(int left, int right, bool leftMuted, bool rightMuted)
    {
        _volumeChangeUiDispatcher.SendVolume(left, right, SoundControl.VolumeSource);
        SendMute(leftMuted, rightMuted);
    }

    private void SendMute(bool left, bool right) => _volumeChangeUiDispatcher.SendMute(left, right, SoundControl.VolumeSource);
}
