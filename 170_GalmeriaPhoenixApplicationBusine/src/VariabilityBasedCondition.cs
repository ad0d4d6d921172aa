/*
 * Base for conditions decided only by the variability model. IsTrue ignores its payload, computes
 * IsVariantValid once and keeps the answer until the cache is cleared; invalidation follows
 * instrument-data events for the current session.
 */
using System;

using Syrora.MpConfig;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
	internal abstract class VariabilityBasedCondition : ConditionBase
	{
		/// <summary>
		/// A second cache beside the per-payload one; null means not yet computed.
		/// </summary>
		private bool? variabilityCondition;

		protected VariabilityBasedCondition(ConditionSupport conditionSupport) : base(conditionSupport)
		{
			VariabilityModel = conditionSupport.VariabilityModel;
		}

		protected IQueryVariabilityModel VariabilityModel
		{
			get;
			private set;
		}

		protected override bool IsTrue(object payload)
		{
			if (!variabilityCondition.HasValue)
				variabilityCondition = IsVariantValid();

			return variabilityCondition.Value;
		}

		protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
		{
			IsInvalidatedWhenInstrumentDataChanges(fittingContext);
		}

		protected abstract bool IsVariantValid();

		protected override void ClearCache()
		{
			base.ClearCache();
			// Resetting it here makes the next evaluation call IsVariantValid again instead of
			// returning the old answer.
			variabilityCondition = null;
		}
	}
}
