/*
 * Backs the remote microphone sheet, whose toggle mirrors the manager's IsActive. The toggle is
 * seeded from IsActive and read again on every manager state change, so changes made outside the
 * sheet reach it. ChangeStateAsync ignores a toggle that already matches IsActive, starts or stops
 * the microphone, then shows IsActive again. IsProcessingRequest is true for the duration of the
 * call.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

/// <summary>
/// The remote microphone sheet: the toggle starts or stops the phone's microphone streaming to the hearing aids.
/// </summary>
public sealed class RemoteMicrophoneViewModel : OneAppViewModel
{
    private readonly IRemoteMicrophoneManager _remoteMicrophoneManager;

    public RemoteMicrophoneViewModel(IRemoteMicrophoneManager remoteMicrophoneManager, BottomSheetFlow flow)
    {
        _remoteMicrophoneManager = remoteMicrophoneManager;
        IsTurnOnRequested = remoteMicrophoneManager.IsActive;

        ChangeStateCommand = ReactiveCommand.CreateFromTask<bool>(ChangeStateAsync);
        LearnMoreCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<RemoteMicrophoneInstructionViewModel>);

        // The emitted value is ignored and IsActive is read instead, so the toggle always shows
        // the manager's own flag.
        remoteMicrophoneManager.StateChangedObservable
            .Subscribe(_ => IsTurnOnRequested = remoteMicrophoneManager.IsActive)
            .DisposeWith(Subscriptions);
    }

    [Reactive]
    public bool IsTurnOnRequested { get; set; }

    [Reactive]
    public bool IsProcessingRequest { get; private set; }

    public ICommand ChangeStateCommand { get; }

    public ICommand LearnMoreCommand { get; }

    private async Task ChangeStateAsync(bool turnOn)
    {
        // A toggle that only mirrors the state the manager reports changes nothing.
        if (turnOn == _remoteMicrophoneManager.IsActive)
        {
            return;
        }

        IsProcessingRequest = true;
        try
        {
            if (turnOn)
            {
                await _remoteMicrophoneManager.Start();
            }
            else
            {
                _remoteMicrophoneManager.Stop();
            }

            // Reading IsActive back, rather than trusting turnOn, flips the toggle back to off
            // when IsActive is still false after Start.
            IsTurnOnRequested = _remoteMicrophoneManager.IsActive;
        }
        finally
        {
            // In finally so the busy flag also clears when Start throws.
            IsProcessingRequest = false;
        }
    }
}
