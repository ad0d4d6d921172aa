/*
 * Presents volume persistence as a consent toggle. Reads, changes and support checks go through
 * the status controller. A failed change shows the generic error popup. IsToggleEnabled is true
 * only while Bluetooth is on and every instrument in the session is activated. When it turns
 * false, any change in flight is cancelled through the shared cancellation source that
 * ChangeConsent creates and clears.
 */
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using Syrora.OneApp.Lib.UI.Translations.Contracts;
using Syrora.OneApp.Lib.User.Contracts.Consent.Toggle;
using Syrora.OneApp.Module.Contracts.ReusableBlocks.Popups;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.HearingAids.Core.HIVolumePersistency;

public sealed class HIVolumePersistencyToggleConsent : IToggleConsent
{
    /// <summary>
    /// Cold observable. The cancel side effect in Do runs only while something is subscribed, and
    /// once per subscriber.
    /// </summary>
    public IObservable<bool> IsToggleEnabled { get; }
    private readonly IHIVolumePersistencyStatusController _hiVolumePersistencyStatusController;
    private readonly ILocalizer _localizer;
    private readonly ISomethingWentWrongPopupFacade _somethingWentWrongPopupFacade;
    private readonly IAppLogger _logger;
    /// <summary>
    /// Non-null only while ChangeConsent is awaiting the controller. CancelOperation reads it from
    /// the toggle stream.
    /// </summary>
    private CancellationTokenSource? _toggleChangeCancellation;

    public HIVolumePersistencyToggleConsent(ILocalizer localizer,
        IHIVolumePersistencyStatusController hiVolumePersistencyStatusController,
        ISessionStateTracker sessionStateTracker,
        ISomethingWentWrongPopupFacade somethingWentWrongPopupFacade,
        IBluetoothStateTracker bluetoothStateTracker,
        IAppLogger<HIVolumePersistencyToggleConsent> logger)
    {
        _hiVolumePersistencyStatusController = hiVolumePersistencyStatusController;
        _localizer = localizer;
        _somethingWentWrongPopupFacade = somethingWentWrongPopupFacade;
        _logger = logger;
        
        var hiIsActive = sessionStateTracker.Select(state => state.AllInstrumentsActivated());

        // CombineLatest emits only after both sources have produced a value. DistinctUntilChanged
        // stops repeats, so Bluetooth on with instruments active gives true once. A later
        // Bluetooth-off gives false, which reaches CancelOperation.
        IsToggleEnabled = bluetoothStateTracker.BluetoothStateObservable
            .CombineLatest(hiIsActive, (bluetoothOn, state) => bluetoothOn && state)
            .DistinctUntilChanged()
            .Do(CancelOperation);
    }

    public string Title => _localizer.GetString("RemoteControl_HearingAidsSettings_HIVolumePersistencyTitle");
    
    public string Description =>  _localizer.GetString("RemoteControl_HearingAidsSettings_HIVolumePersistencyDescription");
    
    public ToggleViabilities Viabilities => ToggleViabilities.IdentifiedInstrument;
    
    public Guid OrderingKey => ToggleConsentsOrderingIds.HIVolumePersistencyConsentOrderId;
    
    public Task<bool> IsFeatureSupported() =>
        Task.FromResult(_hiVolumePersistencyStatusController.IsAvailable());

    /// <summary>
    /// The controller's bool is widened to bool?, so this path never yields null.
    /// </summary>
    public async Task<bool?> IsGrantedAsync()
    {
        var isEnabled = await _hiVolumePersistencyStatusController.IsEnabled();
        
        return isEnabled;
    }

    public Task StartGrantFlowAsync() => ChangeConsent(true);
    public Task StartWithdrawFlowAsync() => ChangeConsent(false);
    
    /// <summary>
    /// The source is stored before awaiting so CancelOperation can cancel it mid-flight. It is
    /// disposed and cleared only after the popup, if any, has finished.
    /// </summary>
    private async Task ChangeConsent(bool toGranted)
    {
        _toggleChangeCancellation = new CancellationTokenSource();

        var succeeded = await _hiVolumePersistencyStatusController.SetEnabled(toGranted, _toggleChangeCancellation.Token);
        
        _logger.Debug("PVC toggle change succeeded: {Succeeded}", succeeded);
        
        // Covers both a rejected change and any result of false, including one reported after
        // cancellation.
        if (succeeded is false)
            await _somethingWentWrongPopupFacade.Start();
        
        _toggleChangeCancellation?.Dispose();
        _toggleChangeCancellation = null;
    }
    
    private void CancelOperation(bool isEnabled)
    {
        // Only the false transition cancels. True only logs nothing, and with no change in flight
        // the Cancel call is skipped by the null check.
        if (!isEnabled)
        {
            _toggleChangeCancellation?.Cancel();
            _logger.Debug("Changing PVC toggle state cancelled.");
        }
    }
}
