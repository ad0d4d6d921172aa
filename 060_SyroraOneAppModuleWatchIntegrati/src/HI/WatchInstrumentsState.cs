/*
 * Immutable value describing whether each side is paired and whether any hearing instrument
 * exists. Equality and hashing compare all three flags, which lets trackers drop repeated states.
 */
using System;
namespace Syrora.OneApp.Module.WatchIntegration.Core.HI
{
		public class WatchInstrumentsState
		{
				/// <summary>
				/// Leaves all three flags false.
				/// </summary>
				public WatchInstrumentsState() { }
				public WatchInstrumentsState(bool leftPaired, bool rightPaired, bool hasAnyHi)
				{
						LeftPaired = leftPaired;
						RightPaired = rightPaired;
						HasAnyHi = hasAnyHi;
				}

				public bool LeftPaired { get; }
				public bool RightPaired { get; }
				public bool HasAnyHi { get; }
				public override string ToString() => $"Left paired: {LeftPaired} Right paired: {RightPaired} HasAnyHi: {HasAnyHi} #{GetHashCode()}";
				/// <summary>
				/// Uses the same three flags as Equals, so equal states share a hash, and the hash
				/// shown by ToString matches for them.
				/// </summary>
				public override int GetHashCode() => HashCode.Combine(LeftPaired, RightPaired, HasAnyHi);

				public override bool Equals(object? obj)
				{
						return obj is WatchInstrumentsState status &&
									 LeftPaired.Equals(status.LeftPaired) &&
									 RightPaired.Equals(status.RightPaired) &&
									 HasAnyHi.Equals(status.HasAnyHi);
				}
		}
}
