/*
 * Declares a single parameterless Refresh call that returns nothing.
 */
namespace Syrora.OneApp.Module.WatchIntegration.Core.StateTracking.Trackers;

public interface ITriggerWatchRefresh
{
	void Refresh();
}
