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
/// The sound control of the remote control tab: the state its status monitor keeps (the aids' programs and the
/// selected one, the volume per side and merged, split or not, the toolbox entries), program changes and volume/mute
/// changes from the sliders, and the toolbox entries' taps (to the toolbox dispatcher).
/// </summary>
public sealed class SoundControlViewModel : OneAppViewModel
{
    private readonly IProgramManager _programManager;
    private readonly IVolumeChangeUIDispatcher _volumeChangeUiDispatcher;

    public SoundControlViewModel(ISoundControlStatusMonitor soundControlStatusMonitor, IProgramManager programManager,
        IVolumeChangeUIDispatcher volumeChangeUiDispatcher, BottomSheetFlow flow, IToolboxActionDispatcher toolboxActionDispatcher)
    {
        _programManager = programManager;
        _volumeChangeUiDispatcher = volumeChangeUiDispatcher;
        SoundControl = soundControlStatusMonitor.SoundControlBindable;
        soundControlStatusMonitor.DisposeWith(Subscriptions);

        ChangeProgramCommand = ReactiveCommand.CreateFromTask<HearingAidProgram>(ChangeProgramAsync);
        ChangeVolumeMergedCommand = ReactiveCommand.Create(() => SendVolume(SoundControl.Merged.Volume, SoundControl.Merged.Volume, SoundControl.Merged.IsMuted, SoundControl.Merged.IsMuted));
        ChangeVolumeCommand = ReactiveCommand.Create(() => SendVolume(SoundControl.Left.Volume, SoundControl.Right.Volume, SoundControl.Left.IsMuted, SoundControl.Right.IsMuted));
        ChangeMuteMergedCommand = ReactiveCommand.Create(() => SendMute(SoundControl.Merged.IsMuted, SoundControl.Merged.IsMuted));
        ChangeMuteCommand = ReactiveCommand.Create(() => SendMute(SoundControl.Left.IsMuted, SoundControl.Right.IsMuted));
        OpenStreamingDevicesCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<StreamingDevicesViewModel>);
        OpenToolboxMoreCommand = ReactiveCommand.CreateFromTask(() => flow.OpenAsync<ToolboxMoreViewModel, SoundControlBindable>(SoundControl));
        ExecuteFeatureCommand = ReactiveCommand.Create<ToolboxItem>(toolboxActionDispatcher.TriggerToolboxItemChange);
    }

    public SoundControlBindable SoundControl { get; }

    public ICommand ChangeProgramCommand { get; }

    public ICommand ChangeVolumeMergedCommand { get; }

    public ICommand ChangeVolumeCommand { get; }

    public ICommand ChangeMuteMergedCommand { get; }

    public ICommand ChangeMuteCommand { get; }

    public ICommand OpenStreamingDevicesCommand { get; }

    public ICommand OpenToolboxMoreCommand { get; }

    public ICommand ExecuteFeatureCommand { get; }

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
