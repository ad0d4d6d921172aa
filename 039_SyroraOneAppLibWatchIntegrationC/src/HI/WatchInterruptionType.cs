/*
 * Kinds of interruption that a WatchInterruption carries as its single value.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

public enum WatchInterruptionType
{
	SearchingForExternalDevice,
	Occupied
}
