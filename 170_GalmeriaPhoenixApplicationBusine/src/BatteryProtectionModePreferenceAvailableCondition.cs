/*
 * Reports whether the battery protection mode preference is available, based only on the
 * FSVM.ShelfModePreference variant.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
	[Export(typeof(ICondition), IsSingleton = true)]
	internal sealed class BatteryProtectionModePreferenceAvailableCondition : VariabilityBasedCondition
	{
		[ImportingConstructor]
		public BatteryProtectionModePreferenceAvailableCondition(ConditionSupport conditionSupport)
			: base(conditionSupport)
		{
		}

		public override string Id
		{
			get { return "IsBatteryProtectionModePreferenceAvailable"; }
		}

		protected override bool IsVariantValid()
		{
			// Any variant other than the NotAvailable value counts as available.
			// VariabilityBasedCondition computes this once and keeps it until the cache is
			// cleared.
			return this.VariabilityModel.GetVariant("FSVM.ShelfModePreference") != "FSVM.ShelfModePreference.NotAvailable";
		}
	}
}
