/*
 * Turns the Auracast manager's state into one UI state for the container page and keeps the last
 * source so it can be synced again. State changes are de-duplicated and paired with the previous
 * state, so ProcessStateChange can tell a failed join from a lost connection. The source stream
 * sets BroadcastName and LastKnownSource, which Reconnect and RetryJoin pass to SyncToSource with
 * different rules for asking for a password.
 */
using System;
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class ContainerViewModel : OneAppViewModel, INavigationAware, IContainBackButton
{
    private readonly IAuracastManager _auracastManager;

    private readonly IAuracastPasswordProvider _auracastPasswordProvider;

    [Reactive]
    public AuracastUiState? UiState { get; private set; }

    [Reactive]
    public string BroadcastName { get; private set; }

    public ICommand GoBackCommand { get; }

    public ICommand ReconnectCommand { get; }

    public ICommand RetryJoinCommand { get; }

    /// <summary>
    /// Null until the source stream delivers a source; while it is null, Reconnect and RetryJoin do
    /// nothing.
    /// </summary>
    public AuracastSource? LastKnownSource { get; private set; }

    public ContainerViewModel(IAuracastStateFlow auracastStateFlow, IAuracastManager auracastManager, IAuracastPasswordProvider auracastPasswordProvider)
    {
        BroadcastName = string.Empty;

        _auracastManager = auracastManager;
        _auracastPasswordProvider = auracastPasswordProvider;
        GoBackCommand = ReactiveCommand.CreateFromTask(auracastStateFlow.GoBackAsync);
        ReconnectCommand = ReactiveCommand.CreateFromTask(Reconnect);
        RetryJoinCommand = ReactiveCommand.CreateFromTask(RetryJoin);
        
        // DistinctUntilChanged keeps a repeated state from becoming its own previous. A repeated
        // Disconnected would otherwise pair with itself and replace FailedToJoin with
        // FailedToReconnect.
        _auracastManager.AuracastStateStream
            .DistinctUntilChanged()
            .PairWithPrevious()
            .Subscribe(ProcessStateChange)
            .DisposeWith(base.Subscriptions);

        _auracastManager.AuracastSourceStream.WithValue().Do(delegate (AuracastSource s)
        {
            BroadcastName = s.Name;
        }).Subscribe(delegate (AuracastSource s)
        {
            LastKnownSource = s;
        }).DisposeWith(base.Subscriptions);
    }

    private void ProcessStateChange((GeneralAuracastState? previous, GeneralAuracastState? current) state)
    {
        // Arms are tried in order and the first match wins, so Connected on one side beats
        // Connecting on the other. The FailedToJoin arm must stay above FailedToReconnect, because
        // both match Disconnected on both sides. FailedToJoin also needs a non-null previous state
        // with a side Connecting. A null current state or any other mix yields null.
        UiState = state switch
        {
            (_, { } x) when x.IsAuracastStatusOnAnySide(AuracastState.Connected) => AuracastUiState.Connected,
            (_, { } x2) when x2.IsAuracastStatusOnAnySide(AuracastState.Connecting) => AuracastUiState.Connecting,
            (_, { } x3) when x3.IsAuracastStatusOnAnySide(AuracastState.Reconnecting) => AuracastUiState.Reconnecting,
            ({ } x4, { } x5) when x4.IsAuracastStatusOnAnySide(AuracastState.Connecting) && x5.IsAuracastStatusOnBothSides(AuracastState.Disconnected) => AuracastUiState.FailedToJoin,
            (_, { } x6) when x6.IsAuracastStatusOnAnySide(AuracastState.Paused) => AuracastUiState.Paused,
            (_, { } x7) when x7.IsAuracastStatusOnBothSides(AuracastState.Disconnected) => AuracastUiState.FailedToReconnect,
            _ => null,
        };
    }

    private Task Reconnect()
    {
        // Asks for a password only when the stored source has no broadcast code.
        return SyncToSource(LastKnownSource?.BroadcastCode == null);
    }

    private Task RetryJoin()
    {
        // Asks again for every encrypted source except a UriAuracastSource, even when a code is
        // already stored.
        return SyncToSource(LastKnownSource is not UriAuracastSource);
    }

    private async Task SyncToSource(bool requirePassword)
    {
        if (LastKnownSource == null) return;

        if ((LastKnownSource.Encrypted && requirePassword))
        {
            var text = await _auracastPasswordProvider.GetPasswordAsync(LastKnownSource.Name);
            // On null or empty input, the sync is skipped.
            if (!text.IsNullOrEmpty())
            {
                var sourceWithPassword = LastKnownSource with { BroadcastCode = text };
                await _auracastManager.SyncToAuracastSourceAsync(sourceWithPassword);
            }
        }
        else
        {
            await _auracastManager.SyncToAuracastSourceAsync(LastKnownSource);
        }
    }
}
