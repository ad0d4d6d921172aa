/*
 * Measures how long the app stays in the background and reports it through the mobile device event
 * logger. Start subscribes to the app messaging center. When the background message appears, a
 * 10-second interval adds to a running counter and writes the counter, battery and device readings
 * to a repository record under a fixed id. When the message goes away, the interval stops, a
 * non-zero counter is logged and the stored lifetime is set back to 0. At start the class also
 * reads any non-zero lifetime left in storage, logs it flagged as killed and deletes the record.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.AppMessaging.Contracts;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.MobileDevice;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Battery;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using DynamicData;

namespace Syrora.OneApp.Lib.MobileDevice.Shared.Background;

public sealed class BackgroundLifeTimeLogger : IAppStartService, IDisposable
{
    private readonly IMobileDeviceEventLogger _mobileDeviceEventLogger;
    private readonly IBatteryInfo _batteryInfo;
    private readonly IDeviceInfo _deviceInfo;
    private readonly IAppMessagingCenter _appMessagingCenter;
    private readonly IRepository<BackgroundLifeTimeStoreable> _repository;
    /// <summary>
    /// Fixed record key; BackgroundLifeTimeMigrationWorker writes under the same literal, so
    /// migrated data is found here.
    /// </summary>
    private Guid BackgroundLifeTimeId { get; }
    private const int BackgroundIntervalInSeconds = 10;
    private IDisposable? _backgroundTimeDisposable;
    private IDisposable? _appMessageDisposable;
    /// <summary>
    /// Scheduler for the background interval; it defaults to the task pool and can be passed in,
    /// for example a virtual-time scheduler, to drive ticks by hand.
    /// </summary>
    private readonly IScheduler _intervalScheduler;
    
    /// <summary>
    /// Seconds counted during the current background stay, grown in steps of 10; reset to 0 only
    /// after it is logged on return to the foreground.
    /// </summary>
    private int _timeInBackground = 0;
    /// <summary>
    /// Lifetime read from storage at start, used only for the killed-run event.
    /// </summary>
    private int _previousTimeInBackground = 0;

    public BackgroundLifeTimeLogger(IMobileDeviceEventLogger mobileDeviceEventLogger,
        IBatteryInfo batteryInfo,
        IDeviceInfo deviceInfo,
        IAppMessagingCenter appMessagingCenter,
        IRepository<BackgroundLifeTimeStoreable> repository,
        IScheduler? intervalScheduler = null)
    {
        _mobileDeviceEventLogger = mobileDeviceEventLogger;
        _batteryInfo = batteryInfo;
        _deviceInfo = deviceInfo;
        _appMessagingCenter = appMessagingCenter;
        _repository = repository;
        BackgroundLifeTimeId = Guid.Parse("2215ca24-22eb-4828-8fc6-59c801894574");
        _intervalScheduler = intervalScheduler ?? TaskPoolScheduler.Default;
    }

    public void Start()
    {
        // Filter keeps only changes to the background message, then Select asks the center whether
        // that message is still present, so an add becomes true and a remove becomes false.
        _appMessageDisposable = _appMessagingCenter
            .AllMessages
            .Connect()
            .Filter(message => message.Id == MobileDevice.AppStates.IsInBackground)
            .Select(_ => _appMessagingCenter.HasMessageWithId(MobileDevice.AppStates.IsInBackground))
            .Do(isInBackground =>
            {
                if (isInBackground)
                {
                    StartBackgroundTimeLogging();
                }
                else
                {
                    // Stops the ticking before logging, so no further tick adds to the counter
                    // being reported.
                    _backgroundTimeDisposable?.Dispose();
                    
                    // A stay shorter than one tick (under 10 seconds) leaves the counter at 0 and
                    // is not logged.
                    if (_timeInBackground <= 0)
                    {
                        return;
                    }

                    LogBackgroundLifeTimeEvent();
                }
            })
            .Subscribe();

        // Runs once, alongside the message subscription set up above.
        Observable.FromAsync(CheckPreviousTimeInBackground)
            .Subscribe();
    }

    private async Task CheckPreviousTimeInBackground()
    {
        var backgroundLifeTimeStoreable = await GetBackgroundLifeTimeStoreable();
        
        _previousTimeInBackground = backgroundLifeTimeStoreable.LifeTime;
        // Non-zero only if a background stay was saved by a tick and never set back to 0 by a
        // foreground log.
        if (_previousTimeInBackground > 0)
        {
            _ = LogBackgroundLifeTimeEvent(true);
        }
    }

    private void StartBackgroundTimeLogging()
    {
        // Each tick puts a record under the same fixed id with the new total, so after three ticks
        // the record holds 30 seconds.
        _backgroundTimeDisposable = Observable.Interval(TimeSpan.FromSeconds(BackgroundIntervalInSeconds), _intervalScheduler)
            .DoAsync(async _ =>
            {
                _timeInBackground = _timeInBackground + BackgroundIntervalInSeconds;
                // Local copy, so the saved value matches this tick even if the counter changes
                // during the awaits below.
                var timeInBackground = _timeInBackground;
                
                var chargeLevel = _batteryInfo.CurrentChargeState.ChargeLevel!.Value;
                var isLowPowerMode = _batteryInfo.EnergySaverStatus;
                var bucket = _deviceInfo.Bucket;
                var isBackgroundRefreshEnabled =  await _deviceInfo.CheckIfBackgroundRefreshIsEnabled();

                await SaveData(timeInBackground, chargeLevel, isLowPowerMode, bucket, isBackgroundRefreshEnabled);
            })
            .Subscribe();
    }
    
    /// <summary>
    /// With isKilled false it reports the live counter and current readings, sets a stored lifetime
    /// back to 0 while keeping the record, and clears the counter. With isKilled true it reports
    /// the lifetime and readings saved by the earlier run, then deletes the record.
    /// </summary>
    private async Task LogBackgroundLifeTimeEvent(bool isKilled = false)
    {
        if (!isKilled)
        {
            _mobileDeviceEventLogger.LogBackgroundLifeTimeEvent(_timeInBackground,
                _batteryInfo.CurrentChargeState.ChargeLevel!.Value,
                _batteryInfo.EnergySaverStatus,
                _deviceInfo.Bucket,
                await _deviceInfo.CheckIfBackgroundRefreshIsEnabled(),
                false);

            var backgroundLifeTimeStoreable = await GetBackgroundLifeTimeStoreable();
            // The stored zero is what stops CheckPreviousTimeInBackground from reporting this stay
            // again at the next start; no put is made when no tick was stored.
            if(backgroundLifeTimeStoreable.LifeTime > 0)
            {
                await _repository.PutAsync(backgroundLifeTimeStoreable with { LifeTime = 0 });    
            }

            _timeInBackground = 0;
        }
        else
        {
            var backgroundLifeTimeStoreable = await GetBackgroundLifeTimeStoreable();
            _mobileDeviceEventLogger.LogBackgroundLifeTimeEvent(_previousTimeInBackground,
                backgroundLifeTimeStoreable.BatteryLevel,
                backgroundLifeTimeStoreable.IsLowPowerModeEnabled,
                backgroundLifeTimeStoreable.Bucket,
                backgroundLifeTimeStoreable.IsBackgroundRefreshEnabled,
                true);

            await _repository.DeleteAsync(BackgroundLifeTimeId);
        }
    }
    
    /// <summary>
    /// A null energy saver status is stored as false and a null bucket as an empty string.
    /// </summary>
    private async Task SaveData(int timeInBackground,
        int chargeLevel,
        bool? isLowPowerModeEnabledKey,
        string? bucket,
        bool isBackgroundRefreshEnabled)
    {
        var backgroundLifeTime = new BackgroundLifeTimeStoreable(BackgroundLifeTimeId,
            timeInBackground,
            chargeLevel,
            isLowPowerModeEnabledKey == true,
            isBackgroundRefreshEnabled,
            bucket ?? string.Empty);
        
        await _repository.PutAsync(backgroundLifeTime);
    }

    public void Dispose()
    {
        _appMessageDisposable?.Dispose();
        _backgroundTimeDisposable?.Dispose();
    }

    #region storage

    /// <summary>
    /// A missing record comes back as a zero-filled one with the fixed id, so callers need no null
    /// handling.
    /// </summary>
    private async Task<BackgroundLifeTimeStoreable> GetBackgroundLifeTimeStoreable()
    {
        var backgroundLifeTimeStoreable = await _repository.GetAsync(BackgroundLifeTimeId);
        return backgroundLifeTimeStoreable ?? new BackgroundLifeTimeStoreable(BackgroundLifeTimeId,
                0,
                0,
                false,
                false,
                string.Empty);
    }
    #endregion
}
