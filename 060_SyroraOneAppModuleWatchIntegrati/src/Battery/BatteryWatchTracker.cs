/*
 * Converts battery-level updates into left and right watch battery values and republishes them to
 * watch observers. The constructor builds a single pipeline over the battery tracker, and
 * Subscribe attaches each observer to it.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Battery;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Trackers;
using System;
using System.Reactive.Linq;

namespace Syrora.OneApp.Module.WatchIntegration.Core.Battery
{
		public class BatteryWatchTracker : IWatchTracker<WatchBatteryLevel>
		{
				private readonly IObservable<WatchBatteryLevel> _tracker;

				public BatteryWatchTracker(IBatteryLevelsTracker batteryLevelsTracker)
				{
						// A side whose battery entry is null becomes a null percentage.
						// DistinctUntilChanged suppresses a value equal to the one just emitted,
						// so the watch sees only changes.
						_tracker = batteryLevelsTracker.Select(
								model => new WatchBatteryLevel(model.Left?.Percentage.Value,
								model.Right?.Percentage.Value))
								.DistinctUntilChanged();
				}

				public IDisposable Subscribe(IObserver<WatchBatteryLevel> observer)
				{
						return _tracker.Subscribe(observer);
				}
		}
}
