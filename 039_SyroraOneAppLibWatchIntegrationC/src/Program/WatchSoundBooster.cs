/*
 * Immutable sound booster state: an optional program id plus enabled and available flags. Value
 * equality covers all three, so instances compare and hash by content rather than by reference.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

public sealed class WatchSoundBooster
{
	public WatchSoundBooster(int? programId, bool isEnabled, bool isAvailable)
	{
		ProgramId = programId;
		IsEnabled = isEnabled;
		IsAvailable = isAvailable;
	}

	public int? ProgramId { get; }

	public bool IsEnabled { get; }

	public bool IsAvailable { get; }

	public override string ToString()
	{
		// Appending the hash gives equal instances the same suffix, and a null ProgramId prints as
		// empty text.
		return $"program: {ProgramId} enabled: {IsEnabled} available: {IsAvailable} #{GetHashCode()}";
	}

	public override int GetHashCode()
	{
		return HashCode.Combine(ProgramId, IsEnabled, IsAvailable);
	}

	public override bool Equals(object obj)
	{
		if (obj is WatchSoundBooster other)
		{
			// A null ProgramId equals only another null, so ids 3 and null compare unequal even
			// when both flags match.
			return ProgramId.Equals(other.ProgramId) &&
			       IsEnabled.Equals(other.IsEnabled) &&
			       IsAvailable.Equals(other.IsAvailable);
		}

		return false;
	}
}
