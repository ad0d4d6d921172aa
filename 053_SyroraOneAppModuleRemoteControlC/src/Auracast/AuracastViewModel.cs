/*
 * Lists Auracast broadcast sources for the user to pick, and joins the chosen one. The constructor
 * subscribes to the manager's scan state, the streaming state and newly found sources before the
 * commands exist. So IsScanning, AuracastInteractionEnabled and AuracastSources already hold
 * current values when navigation calls HandleInputParameter to start a scan on one hearing side.
 * Leaving the page stops the scan, and connecting stops it too before syncing, first asking for a
 * password when an encrypted source has no broadcast code.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DryIoc;
using DynamicData;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

public sealed class AuracastViewModel : OneAppViewModel, INavigationAware<Unit>, IContainBackButton
{
    private readonly IAuracastManager _auracastManager;

    private readonly IAuracastJoinFlow _auracastJoinFlow;

    private readonly IStreamingStateManager _streamingStateManager;

    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IBatteryLevelsTracker _batteryLevelsTracker;
    private readonly IAuracastPasswordProvider _auracastPasswordProvider;

    [Reactive]
    public bool IsScanning { get; set; }

    [Reactive]
    public bool AuracastInteractionEnabled { get; set; }

    [Reactive]
    public ObservableCollection<AuracastSource> AuracastSources { get; init; }

    public ICommand GoBackCommand { get; }

    public ICommand ScanQrCodeCommand { get; }

    public ICommand ConnectCommand { get; }

    public AuracastViewModel(IAuracastManager auracastManager, IAuracastJoinFlow auracastJoinFlow, IStreamingStateManager streamingStateManager, ISessionStateTracker sessionStateTracker, IBatteryLevelsTracker batteryLevelsTracker, IAuracastPasswordProvider auracastPasswordProvider)
    {
        AuracastInteractionEnabled = true;
        AuracastSources = new ObservableCollection<AuracastSource>();

        _auracastManager = auracastManager;
        _auracastJoinFlow = auracastJoinFlow;
        _streamingStateManager = streamingStateManager;
        _sessionStateTracker = sessionStateTracker;
        _batteryLevelsTracker = batteryLevelsTracker;
        _auracastPasswordProvider = auracastPasswordProvider;

        SetupSubscriptions();

        ScanQrCodeCommand = ReactiveCommand.CreateFromTask(ScanQrCodeAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(GoBack);
        ConnectCommand = ReactiveCommand.CreateFromTask<AuracastSource>(ConnectToAuracastAsync);
    }

    public void HandleInputParameter(Unit param)
    {
        // Skips starting a second scan while one is running or while the streaming state does not
        // allow scanning. Both flags are kept up to date by the subscriptions set up in the
        // constructor.
        if (IsScanning || !AuracastInteractionEnabled)
        {
            return;
        }

        Side sideForScanning = GetSideForScanning();
        // The scan task is not awaited here; it is handed to FireAndForget together with the view
        // model's Subscriptions.
        _auracastManager.StartScanningAsync(sideForScanning).FireAndForget(Subscriptions);
    }

    public void BeforeNavigatedFrom()
    {
        _auracastManager.StopScanningAsync().FireAndForget(Subscriptions);
    }

    private void SetupSubscriptions()
    {
        // StartWith pushes the current state first, so IsScanning is right at once instead of
        // waiting for the next change.
        _auracastManager.AuracastStateStream.StartWith(_auracastManager.CurrentAuracastState)
            .Do(state =>
            {
                IsScanning = state.IsAuracastScanningOnAnySide();
            }).Subscribe().DisposeWith(base.Subscriptions);

        _streamingStateManager.StreamingStateStream.StartWith(_streamingStateManager.CurrentState)
            .Do(state =>
            {
                AuracastInteractionEnabled = state.IsScanningAllowed();
            }).Subscribe().DisposeWith(base.Subscriptions);

        // Each source that arrives on the stream is merged into the list by
        // HandleAuracastSourceAvailableEvent.
        _auracastManager.SourceAvailableStream.WithValue()
            .Do(HandleAuracastSourceAvailableEvent)
            .Subscribe().DisposeWith(base.Subscriptions);
    }

    private Task ScanQrCodeAsync()
    {
        return _auracastJoinFlow.OpenQrCodeScannerAsync();
    }

    private async Task ConnectToAuracastAsync(AuracastSource source)
    {
        // Scanning is stopped before syncing in both branches below.
        await _auracastManager.StopScanningAsync();

        // A password is asked for only when the source is encrypted and has no usable code; a code
        // of only whitespace counts as missing. If the user returns null or empty text, nothing is
        // synced and scanning stays stopped.
        if (source.Encrypted && string.IsNullOrWhiteSpace(source.BroadcastCode))
        {
            string text = await _auracastPasswordProvider.GetPasswordAsync(source.Name);
            if (!text.IsNullOrEmpty())
            {
                // The with expression copies the record, so the entry shown in the list keeps its
                // original code.
                var sourceWithPassword = source with { BroadcastCode = text };
                await _auracastManager.SyncToAuracastSourceAsync(sourceWithPassword);
            }
        }
        else
        {
            await _auracastManager.SyncToAuracastSourceAsync(source);
        }
    }

    /// <summary>
    /// Replaces earlier entries for the same broadcast. Every listed entry whose name equals
    /// the new name is removed first, so one update never leaves duplicates behind.
    /// </summary>
    private void HandleAuracastSourceAvailableEvent(AuracastSource source)
    {
        // An exact name match: a name "Gate" does not remove an entry named "Gate 2".
        List<AuracastSource> sameNameSources = AuracastSources.Where((AuracastSource x) => x.Name == source.Name).ToList();
        if (sameNameSources.Count != 0)
        {
            AuracastSources.RemoveMany(sameNameSources);
        }

        List<AuracastSource> subgroupSources;
        // A source with no subgroups is listed once, and a source with subgroups is listed once
        // per subgroup, each copy having SelectedSubgroup set. For example, three subgroups give
        // three entries with the same name, and the next update for that name removes all three.
        switch (source.Subgroups.Count)
        {
            case 0:
                AuracastSources.Add(source);
                break;
            default:
                subgroupSources = (from grp in source.Subgroups
                    select source with
                    {
                        SelectedSubgroup = grp
                    }).ToList();
                AuracastSources.AddRange(subgroupSources);
                break;
        }
    }

    private Task GoBack()
    {
        return _auracastJoinFlow.CleanupAsync();
    }

    private Side GetSideForScanning()
    {
        // Only a connection whose status is exactly ActivatedStatus counts. When neither side is
        // activated, Side.Unknown is passed to the scan.
        bool isLeftActivated = _sessionStateTracker.CurrentState.LeftConnectionStatus.IsStatusExactly<ActivatedStatus>();
        bool isRightActivated = _sessionStateTracker.CurrentState.RightConnectionStatus.IsStatusExactly<ActivatedStatus>();
        // With both sides activated, the side with more battery does the scanning.
        if (isLeftActivated && isRightActivated)
        {
            BatteryLevel left = _batteryLevelsTracker.CurrentLevels.Left;
            BatteryLevel right = _batteryLevelsTracker.CurrentLevels.Right;
            return GetStrongestBatterySide(left, right);
        }

        if (isLeftActivated)
        {
            return Side.Left;
        }

        if (isRightActivated)
        {
            return Side.Right;
        }

        return Side.Unknown;
    }

    private static Side GetStrongestBatterySide(BatteryLevel leftBattery, BatteryLevel rightBattery)
    {
        // A missing battery level becomes null, and a lifted comparison with null is false, so the
        // result is Right. Equal levels also give Right: 60 against 60 picks Right, and only
        // something like 70 against 60 picks Left.
        int? leftPercentage = ((leftBattery != null) ? new int?(leftBattery.Percentage.Value) : ((int?)null));
        int? rightPercentage = ((rightBattery != null) ? new int?(rightBattery.Percentage.Value) : ((int?)null));
        if (leftPercentage > rightPercentage)
        {
            return Side.Left;
        }

        return Side.Right;
    }
}
