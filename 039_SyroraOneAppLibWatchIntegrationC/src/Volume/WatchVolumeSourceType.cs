/*
 * Volume source kinds, with implicit integer values from zero in declared order.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;

public enum WatchVolumeSourceType
{
	Surroundings,
	Tinnitus,
	Streaming
}
