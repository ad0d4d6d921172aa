/*
 * Gives PreferenceData a member-by-member equality and a matching hash code, through two public
 * entry points over private recursive helpers. Equality walks from the preferences into the age
 * group array, each age group and its OSN and DNN preference objects. The hash walks the same
 * members in the same order, so objects that compare equal also hash equal. At every level two
 * nulls are equal, one null is unequal, and a null hashes to 0.
 */
using System.Collections.Generic;

namespace Syrora.AudiologyService
{
	public static class PreferenceDataComparison
    {
		/// <summary>
		/// Either argument may be null.
		/// </summary>
		public static bool ArePreferenceDatasDataEqual(PreferenceData x, PreferenceData y)
		{
			return AreEqualCore(x, y);
		}
	
		public static int GetPreferenceDatatDataHashCode(PreferenceData x)
		{
			return GetHashCodeCore(x);
		}
        #region AreEqual
		/// <summary>
		/// Compares Id, inherited from the base type, along with every preference member; strings
		/// compare by ordinal value through ==.
		/// </summary>
		private static bool AreEqualCore(PreferenceData x, PreferenceData y)
		{
			if (x == null || y == null)
			{
				return (x == y);
			}
			else
			{
				return  x.Id == y.Id 
					&& AreEqualCore(x.PediatricAgeGroup, y.PediatricAgeGroup)
					&& x.DataLoggingEnabled == y.DataLoggingEnabled
					&& x.DefaultTinnitusNoiseType == y.DefaultTinnitusNoiseType
					&& x.ShowClassicFeedbackLimits == y.ShowClassicFeedbackLimits
					&& x.AdultDefaultRationale == y.AdultDefaultRationale
					&& x.AdultDefaultSPUPRationale == y.AdultDefaultSPUPRationale
					&& x.ChildDefaultRationale == y.ChildDefaultRationale
					&& x.AssignTelecoilProgramAsP2 == y.AssignTelecoilProgramAsP2
					&& x.DefaultTubing == y.DefaultTubing;
			}
		}

		private static bool AreEqualCore(PediatricAgeGroup x, PediatricAgeGroup y)
		{
			if (x == null || y == null)
			{
				return (x == y);
			}
			else
			{
				return x.LowerAgeBoundaryInMonths == y.LowerAgeBoundaryInMonths
					&& x.UpperAgeBoundaryInMonths == y.UpperAgeBoundaryInMonths
					&& AreEqualCore(x.OsnPreferences, y.OsnPreferences)
					&& AreEqualCore(x.DnnPreferences, y.DnnPreferences)
					&& x.VolumeControl == y.VolumeControl
					&& x.SpatialNoiseReduction == y.SpatialNoiseReduction;
			}
		}

		private static bool AreEqualCore(Galmeria.Phoenix.BusinessLogic.PediatricGenerationDependentPreferences x, Galmeria.Phoenix.BusinessLogic.PediatricGenerationDependentPreferences y)
		{
			if (x == null || y == null)
			{
				return (x == y);
			}
			else
			{
				return x.Directionality == y.Directionality
					&& x.DirectionalityLevel == y.DirectionalityLevel
					&& x.DirectionalityOpenSoundNavigator == y.DirectionalityOpenSoundNavigator
					&& x.NoiseReduction == y.NoiseReduction
					&& x.NoiseReductionAtLowExternalSoundLevel == y.NoiseReductionAtLowExternalSoundLevel
					&& x.NoiseReductionAtHighExternalSoundLevel == y.NoiseReductionAtHighExternalSoundLevel;

			}
		}

		/// <summary>
		/// Arrays are equal only with the same length and pairwise equal elements in the same
		/// order, so reordered groups differ; two empty arrays are equal.
		/// </summary>
		private static bool AreEqualCore(PediatricAgeGroup[] x, PediatricAgeGroup[] y)
		{
			if (x == null || y == null)
			{
				return (x == y);
			}

			if (x.Length != y.Length) return false;

			for (int i = 0; i < x.Length; ++i)
			{
				if (!AreEqualCore(x[i], y[i])) return false;
			}

			return true;
		}
		#endregion AreEqual

		#region GetHashCode
		private static int GetHashCodeCore(this PreferenceData x)
		{
			if (x == null)
			{
				return 0;
			}
			else
			{
				int hash = 17;
				// Since + binds tighter than ??, a null member makes the whole sum null and ??
				// keeps the previous hash, so that member adds nothing. Example: with a null Id,
				// hash stays 17, and a null age group array then gives 17 * 23 + 0 = 391.
				hash = hash * 23 + x.Id?.GetHashCode() ?? hash;
				hash = hash * 23 + x.PediatricAgeGroup.GetHashCodeCore();
				hash = hash * 23 + (x.DataLoggingEnabled.GetHashCode());
				hash = hash * 23 + x.DefaultTinnitusNoiseType?.GetHashCode() ?? hash;
				hash = hash * 23 + (x.ShowClassicFeedbackLimits.GetHashCode());
				hash = hash * 23 + x.AdultDefaultRationale?.GetHashCode() ?? hash;
				hash = hash * 23 + x.AdultDefaultSPUPRationale?.GetHashCode() ?? hash;
				hash = hash * 23 + x.ChildDefaultRationale?.GetHashCode() ?? hash;
				hash = hash * 23 + (x.AssignTelecoilProgramAsP2.GetHashCode());
				hash = hash * 23 + x.DefaultTubing?.GetHashCode() ?? hash;

				return hash;
			}
		}

		private static int GetHashCodeCore(this PediatricAgeGroup x)
		{
			if (x == null)
			{
				return 0;
			}
			else
			{

				int hash = 17;
				hash = hash * 23 + x.LowerAgeBoundaryInMonths.GetHashCode();
				hash = hash * 23 + x.UpperAgeBoundaryInMonths.GetHashCode();
				hash = hash * 23 + x.OsnPreferences.GetHashCodeCore();
				hash = hash * 23 + x.DnnPreferences.GetHashCodeCore();
				hash = hash * 23 + x.VolumeControl.GetHashCode();
				hash = hash * 23 + x.SpatialNoiseReduction.GetHashCode();

				return hash;
			}
		}

		private static int GetHashCodeCore(this Galmeria.Phoenix.BusinessLogic.PediatricGenerationDependentPreferences x)
		{
			if (x == null)
			{
				return 0;
			}
			else
			{

				int hash = 17;
				hash = hash * 23 + x.Directionality.GetHashCode();
				hash = hash * 23 + x.DirectionalityLevel.GetHashCode();
				hash = hash * 23 + x.DirectionalityOpenSoundNavigator.GetHashCode();
				hash = hash * 23 + x.NoiseReduction.GetHashCode();
				hash = hash * 23 + x.NoiseReductionAtLowExternalSoundLevel.GetHashCode();
				hash = hash * 23 + x.NoiseReductionAtHighExternalSoundLevel.GetHashCode();

				return hash;

			}
		}

		/// <summary>
		/// Mixes element hashes in order, matching the ordered comparison. A null element adds 0,
		/// and an empty sequence hashes to 17 rather than the 0 of a null one.
		/// </summary>
		private static int GetHashCodeCore(this IEnumerable<PediatricAgeGroup> x)
		{
			if (x == null)
			{
				return 0;
			}
			else
			{
				int hash = 17;
				foreach (var elem in x)
				{
					hash = hash * 23 + elem.GetHashCodeCore();
				}
				return hash;
			}
		}
		#endregion GetHashCode
	}
}
