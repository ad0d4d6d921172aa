/*
 * Immutable pair of optional left and right battery levels with value equality, so two instances
 * holding the same two levels compare equal and hash alike. A null level on either side is a valid
 * value and matches only another null.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Battery;

public sealed class WatchBatteryLevel
{
	public WatchBatteryLevel(int? leftBatteryLevel, int? rightBatteryLevel)
	{
		LeftBatteryLevel = leftBatteryLevel;
		RightBatteryLevel = rightBatteryLevel;
	}

	public int? LeftBatteryLevel { get; }

	public int? RightBatteryLevel { get; }

	public override string ToString()
	{
		// Appending the hash gives equal instances the same suffix, and a null level prints as
		// empty text, for example "L: 80 R: #...".
		return $"L: {LeftBatteryLevel} R:{RightBatteryLevel} #{GetHashCode()}";
	}

	public override int GetHashCode()
	{
		// HashCode.Combine is seeded per process, so this value differs between runs and must not
		// be stored.
		return HashCode.Combine(LeftBatteryLevel, RightBatteryLevel);
	}

	public override bool Equals(object obj)
	{
		if (obj is WatchBatteryLevel other)
		{
			// LeftBatteryLevel and RightBatteryLevel are Nullable primitive types, no need for null check
			return LeftBatteryLevel.Equals(other.LeftBatteryLevel) &&
			       RightBatteryLevel.Equals(other.RightBatteryLevel);
		}

		return false;
	}
}
