/*
 * Lists four kinds of interruption that a WatchInterruption can carry.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts
{
	public enum WatchInterruptionType
	{
		SearchingForExternalDevice,
		Occupied,
		Tinnitus,
		Streaming
	}
}
