/*
 * Shows the source being rejoined and lets the user give up. BroadcastSource follows every value
 * of the manager's source stream, null included. DisconnectCommand first goes back through the
 * state flow and only then disconnects from the source.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class ReconnectingViewModel : OneAppViewModel
{
    private readonly IAuracastStateFlow _auracastStateFlow;

    private readonly IAuracastManager _auracastManager;

    [Reactive]
    public AuracastSource? BroadcastSource { get; private set; }

    public ICommand DisconnectCommand { get; }

    public ReconnectingViewModel(IAuracastStateFlow auracastStateFlow, IAuracastManager auracastManager)
    {
        _auracastStateFlow = auracastStateFlow;
        _auracastManager = auracastManager;
        // Unlike the other view models, this subscribes without WithValue, so a null from the
        // stream clears BroadcastSource.
        auracastManager.AuracastSourceStream.Subscribe(stream =>
            {
                BroadcastSource = stream;
            }).DisposeWith(base.Subscriptions);
        DisconnectCommand = ReactiveCommand.CreateFromTask(DisconnectAsync);
    }

    private async Task DisconnectAsync()
    {
        // The disconnect is awaited only after GoBackAsync has finished.
        await _auracastStateFlow.GoBackAsync();
        await _auracastManager.DisconnectFromAuracastSourceAsync();
    }
}
