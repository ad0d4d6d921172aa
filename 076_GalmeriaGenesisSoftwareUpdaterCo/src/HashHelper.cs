#pragma warning disable 1591

namespace Galmeria.Genesis.SoftwareUpdater.Common
{
	/// <summary>
	/// Order-sensitive combination: the same values in another order usually give another result.
	/// </summary>
	public static class HashHelper
	{
		// Uses the tactic of multiplying by a "prime-ish" number and then adding the hash
		// Also instituted a magic number
		/// <summary>
		/// Combines the hash codes of the arguments passed in.
		/// </summary>
		/// <param name="values">The values.</param>
		public static int CombineHashCodes(params object[] values)
		{
			int hashCode = 0;
			for (int i = 0; i < values.Length; i++)
			{
				// Stands in for null entries, so a null still changes the combined value.
				int otherCode = 1642088727; // Magic number - chosen arbitrarily but randomly

				object o = values[i];
				if (o != null)
				{
					// Nested object arrays are combined element by element instead of using the
					// array's reference hash.
					if (o is object[])
					{
						otherCode = CombineHashCodes((object[])o);
					}
					else
					{
						otherCode = o.GetHashCode();
					}
				}

				// Multiply by a "prime-ish" number rather than doing a shift
				// Shifting a hash code just throws away bits. Multiplying helps to disperse the numbers
				hashCode *= 37;
				// Runs unchecked by default, so overflow wraps instead of throwing. Example:
				// values (a, b) give a*37 + b.
				hashCode += otherCode;
			}
			return hashCode;
		}
	}
}
