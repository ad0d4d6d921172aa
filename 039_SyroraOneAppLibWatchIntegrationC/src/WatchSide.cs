/*
 * Offers three side values, numbered 0 to 2 in declaration order.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts
{
	public enum WatchSide
	{
		Left,
		Right,
		Both
	}
}
