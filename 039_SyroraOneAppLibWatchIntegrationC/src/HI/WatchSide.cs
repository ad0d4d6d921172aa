/*
 * Selects the left side, the right side, or both sides at once.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

public enum WatchSide
{
	Left,
	Right,
	Both
}
