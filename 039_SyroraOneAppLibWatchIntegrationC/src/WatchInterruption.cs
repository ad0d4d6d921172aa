/*
 * Holds one interruption type immutably, with equality and hashing based solely on that type.
 */
using System;

namespace Syrora.OneApp.Lib.WatchIntegration.Contracts
{
	public sealed class WatchInterruption
	{
		public WatchInterruptionType Type { get; }

		public WatchInterruption(WatchInterruptionType type)
		{
			Type = type;
		}

		public override int GetHashCode()
			=> HashCode.Combine(Type);

		public override bool Equals(object? obj)
		{
			// Null or other-typed arguments fall through to false.
			if (obj is WatchInterruption other)
			{
				return Type.Equals(other.Type);
			}
			return false;
		}
	}
}
