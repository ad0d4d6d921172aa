/*
 * Equality comparer that lets InstrumentFilter act as a dictionary key. Two filters match when the
 * family key, the version and every array-valued criterion are equal. Arrays ignore element order,
 * and a null array counts the same as an empty one. GetHashCode mixes only some of the fields,
 * which is still consistent because filters that compare equal agree on those fields.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using System.Linq;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.ApplicationCache
{
	internal class FilterComparer : IEqualityComparer<InstrumentFilter>
	{
		public bool Equals(InstrumentFilter x, InstrumentFilter y)
		{
			// Two null filters are equal; a null filter never equals a non-null one.
			if (x == null && y != null)
			{
				return false;
			}
			if (x != null && y == null)
			{
				return false;
			}
			if (x == null)
			{
				return true;
			}
			return AreEqual(x.FamilyKey, y.FamilyKey) && 
				AreEqual(x.BatterySizes, y.BatterySizes) && 
				AreEqual(x.FittingLevels, y.FittingLevels) && 
				AreEqual(x.HardwareCapabilities, y.HardwareCapabilities) && 
				AreEqual(x.Sides, y.Sides) && 
				AreEqual(x.Styles, y.Styles) && 
				AreEqual(x.Version, y.Version);
		}

		private readonly FamilyComparer familyComparer = new FamilyComparer();
		
		public int GetHashCode(InstrumentFilter obj)
		{
			// Each step multiplies by 397 and XORs in the next field's hash; BatterySizes and
			// Sides are left out, so filters differing only there share a hash but still compare
			// unequal.
			return 			(((((((Hash(obj.FamilyKey) * 397)
			                   ^ Hash(obj.Styles))
			                  * 397)
			                 ^ Hash(obj.FittingLevels))
			                * 397)
			                ^ Hash(obj.HardwareCapabilities))
			                * 397)
			                ^ Hash(obj.Version);
		}

		private bool AreEqual<T>(T x, T y)
		{
			if (x == null && y == null)
			{
				return true;
			}
			if (x == null || y == null)
			{
				return false;
			}

			return GetComparer<T>().Equals(x, y);
		}

		private bool AreEqual<T>(T[] x, T[] y)
		{
			// Null and empty arrays count as equal.
			if (IsEmpty(x) && !IsEmpty(y))
			{
				return false;
			}
			if (IsEmpty(y) && !IsEmpty(x))
			{
				return false;
			}
			if (IsEmpty(x))
			{
				return true;
			}

			// Lengths must match and each element of x must occur in y. For example, [1,2] against
			// [2,1] is equal, while [1] against [1,2] fails on length.
			if (x.Length != y.Length)
			{
				return false;
			}

			for (int i = 0; i < x.Length; i++)
			{
				var value = x[i];
				if (!y.Contains(value, GetComparer<T>()))
				{
					return false;
				}
			}
			return true;
		}

		private int Hash<T>(T input) where T : class
		{
			if (input == null)
			{
				return 0;
			}
			// Evaluates to 397 XOR the object's hash; null maps to 0.
			return unchecked(1 * 397) ^ input.GetHashCode();
		}

		/// <summary>
		/// The hash does not depend on element order, so [a,b] and [b,a] hash alike, matching
		/// AreEqual, which treats them as equal.
		/// </summary>
		private int Hash<T>(T[] input) where T : class
		{
			if (input.IsNullOrEmpty())
			{
				return 0;
			}
			// Sums the element hashes onto 1; for example, hashes 3 and 5 give 1+3+5 = 9 in either
			// order.
			var hash = 1;
			for (int i = 0; i < input.Length; i++)
			{
				hash = unchecked(hash + input[i].GetHashCode());
			}
			return hash;
		}

		private bool IsEmpty<T>(T[] input)
		{
			return input.IsNullOrEmpty();
		}
		
		/// <summary>
		/// FamilyKey elements use the nested comparer; the cast is valid because T is FamilyKey in
		/// that branch. Every other type uses the default comparer.
		/// </summary>
		private IEqualityComparer<T> GetComparer<T>()
		{
			if (typeof(T) == typeof(FamilyKey))
			{
				return (IEqualityComparer<T>)familyComparer;
			}
			return EqualityComparer<T>.Default;
		}

		/// <summary>
		/// Null-safe wrapper around FamilyKey's own Equals and GetHashCode; two nulls are equal and
		/// null hashes to 0.
		/// </summary>
		private class FamilyComparer : IEqualityComparer<FamilyKey>
		{
			public bool Equals(FamilyKey x, FamilyKey y)
			{
				if (x == null && y != null)
				{
					return false;
				}
				if (x != null && y == null)
				{
					return false;
				}
				if (x == null)
				{
					return true;
				}

				return x.Equals(y);
			}

			public int GetHashCode(FamilyKey obj)
			{
				if (obj == null)
				{
					return 0;
				}
				return obj.GetHashCode();
			}
		}
	}
}
