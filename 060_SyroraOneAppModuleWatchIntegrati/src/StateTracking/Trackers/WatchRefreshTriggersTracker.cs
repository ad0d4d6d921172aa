/*
 * Lets code request a watch refresh: Refresh pushes the provider's current time into a subject
 * that subscribers receive. A plain Subject does not replay, so only observers subscribed when
 * Refresh runs see that value.
 */
using System;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;

namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public sealed class WatchRefreshTriggersTracker : IWatchTracker<DateTime>, ITriggerWatchRefresh
{
    private readonly IDateTimeProvider _dateTimeProvider;
    private readonly Subject<DateTime> _refresherSubject;

    public WatchRefreshTriggersTracker(IDateTimeProvider dateTimeProvider)
    {
        _dateTimeProvider = dateTimeProvider;
        _refresherSubject = new Subject<DateTime>();
    }

    public void Refresh()
    {
        _refresherSubject.OnNext(_dateTimeProvider.GetCurrent());
    }
    
    public IDisposable Subscribe(IObserver<DateTime> observer)
    {
        return _refresherSubject.Subscribe(observer);
    }
}
