/*
 * Drives the Auracast join screens. StartAsync pushes the main Auracast page and then watches two
 * streams, and the other methods push the scanner, invalid-code and join pages on request. Every
 * page is pushed under one navigation tag, so CleanupAsync can drop them together and dispose the
 * watches. The flow ends itself when the Auracast state first shows a connection being made or
 * made, and hands over to the state flow.
 */
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Auracast;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.State;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.MobileDevice.Contracts.AudioVideo;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast;

internal sealed class AuracastJoinFlow : IAuracastJoinFlow, ICleanableFlow
{
    private readonly INavigationService _navigationService;
    private readonly ICameraInfo _cameraInfo;
    private readonly IStreamingStateManager _streamingStateManager;
    private readonly IAuracastManager _auracastManager;
    private readonly IAuracastStateFlow _auracastStateFlow;
    private readonly IKeyboardTracker _keyboardTracker;
    /// <summary>
    /// Every navigation call passes this tag, which lets GoBackAsync and RemovePagesAsync act on
    /// this flow's pages.
    /// </summary>
    private readonly NavigationTag _tag = new("AuracastJoinFlow");
    /// <summary>
    /// Holds both StartAsync subscriptions. Clear disposes them but keeps the container usable, so
    /// StartAsync can subscribe again.
    /// </summary>
    private readonly CompositeDisposable _subscriptions = new();

    public AuracastJoinFlow(
        INavigationService navigationService,
        ICameraInfo cameraInfo,
        IStreamingStateManager streamingStateManager,
        IAuracastManager auracastManager,
        IAuracastStateFlow auracastStateFlow,
        IKeyboardTracker keyboardTracker)
    {
        _navigationService = navigationService;
        _cameraInfo = cameraInfo;
        _streamingStateManager = streamingStateManager;
        _auracastManager = auracastManager;
        _auracastStateFlow = auracastStateFlow;
        _keyboardTracker = keyboardTracker;
    }

    public async Task StartAsync()
    {
        await _navigationService.NavigateToAsync<AuracastViewModel, Unit>(_tag, Unit.Default);

        // Keyboard visibility is seeded with its current value so CombineLatest can emit before
        // the first change. Values are dropped while the keyboard is shown. The throttle passes a
        // scanning-allowed value only after it has held for 3 s: a drop to false at 0 s that
        // recovers at 2 s is discarded, while one still false at 3 s opens the turn-off-sounds
        // page.
        _streamingStateManager.StreamingStateStream
            .CombineLatest(_keyboardTracker.KeyboardVisibilityChanges.StartWith(_keyboardTracker.IsKeyboardVisible).DistinctUntilChanged(), (streamingState, isKeyboardVisible) => (streamingState, isKeyboardVisible))
            .Where(t => !t.isKeyboardVisible)
            .Select(t => t.streamingState.IsScanningAllowed()).DistinctUntilChanged()
            .Throttle(TimeSpan.FromSeconds(3), RxApp.TaskpoolScheduler)
            .Where(allowed => !allowed)
            .DoAsync(async _ => await _navigationService.NavigateToAsync<AuracastTurnOffSoundsViewModel>(_tag, true))
            .Subscribe()
            .DisposeWith(_subscriptions);

        // Take(1) reacts to the first connected, connecting or reconnecting state on either side.
        // The state flow starts first, and then CleanupAsync disposes both subscriptions, this one
        // included, and removes this flow's pages.
        _auracastManager.AuracastStateStream
            .Where(state => state.IsAuracastConnectedOnAnySide() || state.IsAuracastConnectingOnAnySide() || state.IsAuracastReconnectingOnAnySide())
            .Take(1)
            .DoAsync(async _ => await _auracastStateFlow.StartAsync())
            .DoAsync(async _ => await CleanupAsync())
            .Subscribe()
            .DisposeWith(_subscriptions);
    }

    public Task GoBackAsync()
    {
        return _navigationService.GoBackAsync(_tag);
    }

    public async Task OpenQrCodeScannerAsync()
    {
        // If permission is refused, nothing is pushed and the current page stays.
        var isCameraPermissionGranted = await _cameraInfo.RequestPermission();
        if (isCameraPermissionGranted)
        {
            await _navigationService.NavigateToAsync<AuracastQrScanViewModel>(_tag, true);
        }
    }

    public Task OpenInvalidCodePageAsync()
    {
        return _navigationService.NavigateToAsync<AuracastInvalidCodeViewModel>(_tag, true);
    }

    public Task OpenJoinPageAsync(AuracastSource auracastSource)
    {
        return _navigationService.NavigateToAsync<AuracastJoinViewModel, AuracastSource>(_tag, auracastSource);
    }

    public Task CleanupAsync()
    {
        _subscriptions.Clear();
        return _navigationService.RemovePagesAsync(_tag);
    }
}
