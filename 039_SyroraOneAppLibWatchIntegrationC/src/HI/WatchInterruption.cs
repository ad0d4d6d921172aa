/*
 * Immutable wrapper around one WatchInterruptionType. Equality and hash depend only on that type,
 * so two interruptions of the same type are interchangeable as keys or in comparisons.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.HI;

public sealed class WatchInterruption
{
	public WatchInterruptionType Type { get; }

	public WatchInterruption(WatchInterruptionType type)
	{
		Type = type;
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(Type);
	}

	public override bool Equals(object obj)
	{
		if (obj is WatchInterruption other)
		{
			return Type.Equals(other.Type);
		}

		return false;
	}
}
