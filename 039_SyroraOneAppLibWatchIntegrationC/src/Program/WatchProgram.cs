/*
 * Holds the program active on each side plus the list of available programs, with value equality
 * over all three. A side that is null equals only a null side. The list is compared element by
 * element in order through WatchHearingAidProgram.Equals, and the hash mixes the list items in
 * order, then the left and right programs.
 */
namespace Syrora.OneApp.Lib.WatchIntegration.Contracts.Program;

public sealed class WatchProgram
{
	public WatchProgram(WatchHearingAidProgram leftProgram, WatchHearingAidProgram rightProgram, IEnumerable<WatchHearingAidProgram> availablePrograms)
	{
		LeftProgram = leftProgram;
		RightProgram = rightProgram;
		AvailablePrograms = availablePrograms;
	}

	public WatchHearingAidProgram LeftProgram { get; }

	public WatchHearingAidProgram RightProgram { get; }

	public IEnumerable<WatchHearingAidProgram> AvailablePrograms { get; }

	public override string ToString()
	{
		// The null-conditional lets an empty side print as nothing, while each available program
		// prints through its own ToString.
		return $"L: {LeftProgram?.Name} R: {RightProgram?.Name} A:[{string.Join(", ", AvailablePrograms)}] #{GetHashCode()}";
	}

	public override int GetHashCode()
	{
		HashCode code = default(HashCode);
		// AvailablePrograms is enumerated on every hash and equality call, so a lazy sequence is
		// re-evaluated each time, and a null list throws here.
		foreach (WatchHearingAidProgram availableProgram in AvailablePrograms)
		{
			code.Add(availableProgram);
		}

		code.Add(LeftProgram);
		code.Add(RightProgram);
		return code.ToHashCode();
	}

	public override bool Equals(object obj)
	{
		if (obj is WatchProgram other)
		{
			// A null left side gives a null sideEquals, so the check falls back to whether the
			// other left side is non-null: null against null continues, while null against a
			// program, or A against B, returns false.
			bool? sideEquals = LeftProgram?.Equals(other.LeftProgram);
			bool? leftDiffers = ((sideEquals.HasValue) ? new bool?(!sideEquals.GetValueOrDefault()) : ((bool?)null));
			if ((leftDiffers ?? (other.LeftProgram != null)) == true)
			{
				return false;
			}

			sideEquals = RightProgram?.Equals(other.RightProgram);
			bool? rightDiffers = ((sideEquals.HasValue) ? new bool?(!sideEquals.GetValueOrDefault()) : ((bool?)null));
			if ((rightDiffers ?? (other.RightProgram != null)) == true)
			{
				return false;
			}

			// SequenceEqual requires the same order, so [A, B] and [B, A] differ although they
			// hold the same programs.
			return AvailablePrograms.SequenceEqual(other.AvailablePrograms);
		}

		return false;
	}
}
