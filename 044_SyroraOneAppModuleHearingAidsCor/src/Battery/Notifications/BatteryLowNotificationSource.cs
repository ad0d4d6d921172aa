/*
 * Produces the badge count for the hearing-aids tab, which is the number of sides (0, 1 or 2)
 * whose battery percentage is below 21. A manual dismissal pushes a zero into the same stream.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Module.Contracts.Startup.Tabs;
using Syrora.OneApp.Module.Contracts.Startup.Tabs.BadgeNotification;
 
namespace Syrora.OneApp.Module.HearingAids.Core.Battery.Notifications;

public sealed class BatteryLowNotificationSource : IBadgeNotificationSource
{
    public TabModule Module => TabModule.HearingAids;

    private readonly IBatteryLevelsTracker _batteryLevelsTracker;
    private readonly IObservable<int> _zeroValue = Observable.Return(0);
    /// <summary>
    /// One subject is shared by all subscribers, so DismissNotification zeroes the badge for every
    /// one of them.
    /// </summary>
    private readonly ISubject<int> _notificationCleaner = new Subject<int>();

    public BatteryLowNotificationSource(IBatteryLevelsTracker batteryLevelsTracker)
    {
        _batteryLevelsTracker = batteryLevelsTracker;
        _notificationCleaner.OnNext(0);
    }

    public IDisposable Subscribe(IObserver<int> observer)
    {
        var leftBatteryObservable =
            GetNotificationObservable(_batteryLevelsTracker.Left().WithValue());
        var rightBatteryObservable =
            GetNotificationObservable(_batteryLevelsTracker.Right().WithValue());

        // A dismissal zero only holds until either side's flag changes. For example, with left at
        // 15% and right at 50% the badge is 1; dismissing shows 0; right then dropping to 20%
        // makes the sum 2.
        return Observable.Merge(
            Observable.CombineLatest(leftBatteryObservable, rightBatteryObservable, 
                (l, r) => l + r),
            _notificationCleaner)
            .Subscribe(observer);
    }

    public void DismissNotification()
    {
        _notificationCleaner.OnNext(0);
    }

    private IObservable<int> GetNotificationObservable(IObservable<BatteryLevel> batteryObservable)
    {
        // Starting each side at 0 lets CombineLatest emit as soon as one side reports.
        // DistinctUntilChanged keeps a side that stays low from re-raising the count after a
        // dismissal. The cut-off means 20% counts as low and 21% does not.
        return _zeroValue.Concat(
            batteryObservable.Select(level => level.Percentage.Value < 21 ? 1 : 0)).DistinctUntilChanged();
    }
}
