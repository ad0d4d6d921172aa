/*
 * Publishes, as one shared boolean stream, whether a firmware update is available for either
 * paired hearing instrument. A check runs once on first subscription, then on every configured
 * interval tick and on each Refresh. Each check waits for an internet connection, is skipped when
 * the WFU feature toggle is off, then queries the firmware service per side and saves each result
 * in the data holder. A new pairing or fitting clears the stored data and reports false, and
 * ResetLeft and ResetRight force a side to false. The whole stream is gated by a
 * device-manufacturer check through SwitchStream.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Configuration.Contracts.Configuration;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts;
using Syrora.OneApp.Lib.InternalFramework;
// using Syrora.OneApp.Lib.InternalFramework.Extensions; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Module.WFU.Core.Networking;
using Syrora.OneApp.Module.WFU.Core.Networking.Request;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability;

public class UpdateAvailabilityTracker : IUpdateAvailabilityTracker
{
    /// <summary>
    /// ResetLeft and ResetRight push into these subjects, which are merged into that side's result.
    /// A reset makes the side read false without a new network call, but only for check streams
    /// subscribed at that moment.
    /// </summary>
    private readonly ISubject<bool> _leftHiUpdateAvailabilitySubject = new Subject<bool>();
    private readonly ISubject<bool> _rightHiUpdateAvailabilitySubject = new Subject<bool>();

    private readonly IObservable<bool> _updateAvailability;
    private readonly INetworkRequestBuilder _networkRequestBuilder;
    private readonly IFirmwareUpdateService _firmwareUpdateService;
    private readonly ISessionStateTracker _sessionStateTracker;
    private readonly IAppLogger<UpdateAvailabilityTracker> _logger;
    /// <summary>
    /// Refresh feeds this subject. The value is ignored and only triggers another check.
    /// </summary>
    private readonly ISubject<long> _refreshSubject = new Subject<long>();

    public UpdateAvailabilityTracker(INetworkRequestBuilder networkRequestBuilder,
        IFirmwareUpdateService firmwareUpdateService, ISessionStateTracker sessionStateTracker,
        IHiChangeDetector hiChangeDetector, IUpdateAvailabilityDataHolder updateAvailabilityDataHolder,
        INetworkStateProvider networkStateProvider, IAppConfiguration appConfiguration,
        IFeatureToggleService featureToggleService, IDeviceInfo deviceInfo, IAppLogger<UpdateAvailabilityTracker> logger)
    {
        _networkRequestBuilder = networkRequestBuilder;
        _firmwareUpdateService = firmwareUpdateService;
        _sessionStateTracker = sessionStateTracker;
        _logger = logger;

        // Yields the first true connection value and completes. SelectMany subscribes to it anew
        // for every check trigger.
        var firstSignal = networkStateProvider.InternetConnectionChanged.FirstAsync(connection => connection);

        // The interval comes from configuration, so a value of 60 gives a tick every hour on the
        // task-pool scheduler.
        var checkInterval = Observable.Interval(TimeSpan.FromMinutes(appConfiguration.WfuUpdateCheckIntervalInMinutes),
            RxApp.TaskpoolScheduler);

        // A new pairing or fitting drops stored package data for both sides and emits false. It is
        // merged after Switch, so this false overrides the combined result until the combined
        // stream emits again.
        var connectionAvailabilityChanged = hiChangeDetector
            .Where(data =>
                data is HiChangeType.NewPairing or HiChangeType.NewFitting)
            .Do(_ => updateAvailabilityDataHolder.ClearData())
            .Do(_ => _logger.Debug("Update data have been cleared due to new pairing/fitting detection"))
            .Select(_ => false);

        var leftHiUpdateAvailable = GetHiAvailabilityState(Side.Left,
            updateAvailabilityDataHolder.SaveLeftData, _leftHiUpdateAvailabilitySubject);
        var rightHiUpdateAvailable = GetHiAvailabilityState(Side.Right,
            updateAvailabilityDataHolder.SaveRightData, _rightHiUpdateAvailabilitySubject);

        // Return(0L) runs a check immediately on subscription, because Interval waits a full
        // period before its first tick.
        var check = Observable.Merge(Observable.Concat(Observable.Return(0L), checkInterval), _refreshSubject)
            .Do(_ => _logger.Debug("Update availability check started"))
            .SelectMany(_ => firstSignal)
            .WhereAsync(x => featureToggleService.IsWfuEnabled())
            .Select(_ => Observable.CombineLatest(leftHiUpdateAvailable, rightHiUpdateAvailable,
                (left, right) => left || right))
            .Switch()
            .Merge(connectionAvailabilityChanged)
            .DistinctUntilChanged();

        // The leading false gives subscribers a value before any check completes.
        // Replay(1).AutoConnect shares one pipeline among all subscribers, connects on the first
        // one, and replays the latest value to later ones.
        var updateAvailability = Observable.Concat(Observable.Return(false), check)
            .Do(state =>  _logger.Debug($"Update availability check ended with result: {state}"))
            .Replay(1)
            .AutoConnect();

        _updateAvailability = Observable
            .Return(deviceInfo.DeviceManufacturer)
            .SwitchStream(manufacturer => !IsBlacklisted(manufacturer), updateAvailability);
    }

    public IDisposable Subscribe(IObserver<bool> observer)
    {
        return _updateAvailability.Subscribe(observer);
    }

    public void ResetLeft()
    {
        _leftHiUpdateAvailabilitySubject.OnNext(false);
    }

    public void ResetRight()
    {
        _rightHiUpdateAvailabilitySubject.OnNext(false);
    }

    public void Refresh()
    {
        _logger.Debug("Refreshing update availability for WFU");
        _refreshSubject.OnNext(0);
    }

    private bool IsBlacklisted(string manufacturer)
    {
        // An exact, case-sensitive string comparison.
        return manufacturer == "Google";
    }

    private IObservable<bool> GetHiAvailabilityState(Side side,
        Action<UpdateAvailableNetworkData?> saveData, IObservable<bool> reset)
    {
        // Waits for the first session state with a paired instrument. If no instrument exists on
        // this side, the side yields false and no request is made.
        return _sessionStateTracker.FirstAsync(SessionStateExtensions.HasPairedHi)
            .Select(state => state!.GetHiBySide(side))
            .Select(hi => hi == null
                ? Observable.Return(false)
                : CheckUpdateAvailability(hi, saveData))
            .Switch()
            .Merge(reset)
            .Do(updateAvailable => _logger.Debug(
                $"Update availability status changed for {side} to: {updateAvailable}"));
    }

    private IObservable<bool> CheckUpdateAvailability(IHearingInstrument instrument,
        Action<UpdateAvailableNetworkData?> saveData)
    {
         //Gets Hi Update AvailabilityData 
         var executeUpdateCheck = Observable.FromAsync(() => GetUpdatePackage(instrument))
            .Do(saveData)
            .Select(data => data != null);

        // Instruments that are not updateable report false without any network request.
        return Observable.Return(instrument)
            .Select(hi =>
                hi.IsHiUpdateable()
                    ? executeUpdateCheck
                    : Observable.Return(false))
            .Switch();
    }

    private async Task<UpdateAvailableNetworkData?> GetUpdatePackage(IHearingInstrument hearingInstrument)
    {
        _logger.LogOperationStarted(
            $"Requesting update availability check for {hearingInstrument.Side} side");
        var request = _networkRequestBuilder.CreateUpdateRequest(
            hearingInstrument.IdentificationData, hearingInstrument.FirmwareData);

        UpdateAvailableNetworkData? result = await _firmwareUpdateService
            .GetAvailableUpdatePackageAsync(request);

        _logger.LogOperationEnded(
            $"Requested updated availability check for {hearingInstrument.Side} side: found: {result != null}");

        return result;
    }
}
