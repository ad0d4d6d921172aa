/*
 * Immutable pair of optional left and right connection states with value equality, so equal pairs
 * hash alike. A null side means that side has no state and matches only another null side.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

public sealed class WatchSessionStatus
{
	public WatchSessionStatus(WatchConnectionState? leftConnectionState, WatchConnectionState? rightConnectionState)
	{
		LeftConnectionState = leftConnectionState;
		RightConnectionState = rightConnectionState;
	}

	public WatchConnectionState? LeftConnectionState { get; }

	public WatchConnectionState? RightConnectionState { get; }

	public override string ToString()
	{
		// A null side prints as empty text, and the hash suffix is the same for equal instances.
		return $"L: {LeftConnectionState} R: {RightConnectionState} #{GetHashCode()}";
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(LeftConnectionState, RightConnectionState);
	}

	public override bool Equals(object obj)
	{
		if (obj is WatchSessionStatus other)
		{
			// Nullable enum Equals treats two nulls as equal and null against a value as
			// different, so no null check is needed; for example (Connected, null) equals only
			// (Connected, null).
			return LeftConnectionState.Equals(other.LeftConnectionState) &&
			       RightConnectionState.Equals(other.RightConnectionState);
		}

		return false;
	}
}
