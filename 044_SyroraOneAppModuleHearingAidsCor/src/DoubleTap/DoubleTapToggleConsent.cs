/*
 * Presents double-tap call control as a user consent toggle: it reads the current state from the
 * tap call control manager, writes changes back through SetTapCallEnabled, and shows a "something
 * went wrong" popup when a write fails. IsToggleEnabled is true only while Bluetooth is on and all
 * instruments are activated. When that turns false, any change still in flight is cancelled
 * through the shared _toggleChangeCancellation source, which only ChangeConsent creates.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.HearingAids.Models;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;

namespace Syrora.OneApp.Module.HearingAids.Core.DoubleTap;

public sealed class DoubleTapToggleConsent : IToggleConsent
{
    private readonly ITapCallControlManager _tapCallControlManager;
    private readonly ILocalizer _localizer;
    private readonly ISomethingWentWrongPopupFacade _somethingWentWrongPopupFacade;
    private readonly IAppLogger _logger;
    /// <summary>
    /// Holds the cancellation source of the change in progress and is null when none is running;
    /// ChangeConsent sets and clears it, and CancelOperation reads it from the observable pipeline.
    /// </summary>
    private CancellationTokenSource _toggleChangeCancellation;

    public IObservable<bool> IsToggleEnabled { get; }

    public DoubleTapToggleConsent(ILocalizer localizer, ITapCallControlManager tapCallControlManager, ISessionStateTracker sessionStateTracker, ISomethingWentWrongPopupFacade somethingWentWrongPopupFacade, IBluetoothStateTracker bluetoothStateTracker, IAppLogger<DoubleTapToggleConsent> logger)
    {
        _tapCallControlManager = tapCallControlManager;
        _localizer = localizer;
        _somethingWentWrongPopupFacade = somethingWentWrongPopupFacade;
        _logger = logger;
        
        var instrumentPoweredOnObservable = sessionStateTracker
                                            .Select(state => state.AllInstrumentsActivated());

        // For example, Bluetooth on with instruments not all activated yields false.
        // DistinctUntilChanged drops repeated values, so CancelOperation runs only on actual
        // transitions, and only while something is subscribed.
        IsToggleEnabled = bluetoothStateTracker.BluetoothStateObservable
                                               .CombineLatest(instrumentPoweredOnObservable, (bluetoothOn, state) => bluetoothOn && state)
                                               .DistinctUntilChanged()
                                               .Do(CancelOperation);
    }

    public string Title => _localizer.GetString("HearingAids_TapControl_DoubleTapToggleTitle");
    public string Description => _localizer.GetString("HearingAids_TapControl_DoubleTapToggleDescription");

    public ToggleViabilities Viabilities { get; } = ToggleViabilities.ChangeOutsideApp;
    public Guid OrderingKey { get; } = ToggleConsentsOrderingIds.DoubleTapConsentOrderId;

    public Task<bool> IsFeatureSupported() => _tapCallControlManager.GetIsSupportedAsync();

    public Task<bool?> IsGrantedAsync()
    {
        // Yields null rather than false when the manager returns no state, so callers can tell
        // "unknown" apart from "off".
        bool? isEnabled = _tapCallControlManager.GetTapCallEnabled()?.ToDoubleTapState().ToBool();
        return Task.FromResult(isEnabled);
    }

    public Task StartGrantFlowAsync() => ChangeConsent(toGranted: true);

    public Task StartWithdrawFlowAsync() => ChangeConsent(toGranted: false);

    private async Task ChangeConsent(bool toGranted)
    {
        // Each call replaces the field, so a later toggle change becomes the one that
        // CancelOperation targets.
        _toggleChangeCancellation = new CancellationTokenSource();
        var cancellationToken = _toggleChangeCancellation.Token;

        var succeeded = await _tapCallControlManager.SetTapCallEnabled(toGranted, cancellationToken);
        _logger.Debug("Double tap toggle consent change succeeded: {succeeded}", succeeded);
        if (!succeeded)
        {
            // The popup is awaited before the source is disposed, so a cancellation arriving
            // during the popup still finds the source in place.
            await _somethingWentWrongPopupFacade.Start();
        }

        // Clearing the field tells CancelOperation that no change is pending.
        _toggleChangeCancellation?.Dispose();
        _toggleChangeCancellation = null;
    }

    private void CancelOperation(bool isEnabled)
    {
        if (!isEnabled)
        {
            // Cancels only when a change is pending; the debug message is logged on every false
            // value regardless.
            _toggleChangeCancellation?.Cancel();
            _logger.Debug("Changing of double tap toggle consent change state cancelled.");
        }
    }
}
