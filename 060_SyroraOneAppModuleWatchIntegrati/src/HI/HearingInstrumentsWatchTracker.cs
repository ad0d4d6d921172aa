/*
 * Publishes which hearing instruments are selected, derived from each session-state update, to
 * watch observers. Repeated identical states are filtered out before reaching subscribers.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using System;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
		public class HearingInstrumentsWatchTracker : IWatchTracker<WatchInstrumentsState>
		{
				private readonly IObservable<WatchInstrumentsState> _tracker;

				public HearingInstrumentsWatchTracker(ISessionStateTracker sessionStateTracker)
				{
						// DistinctUntilChanged relies on the value-based Equals of
						// WatchInstrumentsState to drop repeats.
						_tracker = sessionStateTracker.Select(model => model.ToWatchInstrumentsState())
																					 .DistinctUntilChanged();
				}

				public IDisposable Subscribe(IObserver<WatchInstrumentsState> observer)
				{
						return _tracker.Subscribe(observer);
				}
		}
}
