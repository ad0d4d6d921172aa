/*
 * Turns Refresh calls into a push stream of timestamps. Each Refresh sends the date-time
 * provider's current time to every observer that subscribed through Subscribe.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework.DateTime;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using System.Reactive.Subjects;

namespace Syrora.OneApp.Module.WatchIntegration.Core.AppState
{
    public class WatchRefreshTriggersTracker: IWatchTracker<DateTime>, ITriggerWatchRefresh
    {
        #region Fields

        private readonly IDateTimeProvider _dateTimeProvider;
        /// <summary>
        /// A plain Subject keeps no history, so observers see only Refresh calls made after they
        /// subscribe.
        /// </summary>
        private readonly Subject<DateTime> _refresherSubject;
        #endregion

        #region Constructor
        public WatchRefreshTriggersTracker(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
            _refresherSubject = new Subject<DateTime>();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs observers synchronously on the caller's thread before returning.
        /// </summary>
        public void Refresh()
        {
            _refresherSubject.OnNext(_dateTimeProvider.GetCurrent());
        }

        /// <summary>
        /// Disposing the returned handle detaches that observer from later refreshes.
        /// </summary>
        public IDisposable Subscribe(IObserver<DateTime> observer)
        {
            return _refresherSubject.Subscribe(observer);
        }

        #endregion
    }
}
