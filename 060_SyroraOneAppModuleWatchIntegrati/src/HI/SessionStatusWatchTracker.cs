/*
 * Publishes the left and right connection status from session-state updates to watch observers.
 * Both sides go through ToWatchConnectionStatus, so a missing status becomes null for that side.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using System;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
		public class SessionStatusWatchTracker : IWatchTracker<WatchSessionStatus>
		{
				private readonly IObservable<WatchSessionStatus> _tracker;

				public SessionStatusWatchTracker(ISessionStateTracker sessionStateTracker)
				{
						// Only a change on either side reaches observers, because equal
						// consecutive values are dropped.
						_tracker = sessionStateTracker
								.Select(model => new WatchSessionStatus(model.LeftConnectionStatus.ToWatchConnectionStatus(), model.RightConnectionStatus.ToWatchConnectionStatus()))
								.DistinctUntilChanged();
				}

				public IDisposable Subscribe(IObserver<WatchSessionStatus> observer)
				{
						return _tracker.Subscribe(observer);
				}
		}
}
