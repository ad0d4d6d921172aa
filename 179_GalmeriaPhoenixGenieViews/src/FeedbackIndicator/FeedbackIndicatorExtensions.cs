/*
 * Checks a risk key against the fixed values "Risk", "Uncertain" and "NoRisk", using an ordinal,
 * case-sensitive comparison.
 */
using System;

namespace Galmeria.Phoenix.GenieViews.FeedbackIndicator
{
	public static class FeedbackIndicatorExtensions
	{
		public static bool HasRisk(this string riskKey)
		{
			// A null or empty key returns false instead of throwing.
			return !(string.IsNullOrEmpty(riskKey)) && riskKey.Equals("Risk");
		}

		public static bool HasUncertain(this string riskKey)
		{
			return !(string.IsNullOrEmpty(riskKey)) && riskKey.Equals("Uncertain");
		}

		public static bool HasNoRisk(this string riskKey)
		{
			return !(string.IsNullOrEmpty(riskKey)) && riskKey.Equals("NoRisk");
		}
	}
}
