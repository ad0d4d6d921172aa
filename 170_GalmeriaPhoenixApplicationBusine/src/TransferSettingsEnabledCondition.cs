/*
 * Holds when VariabilityModel.HasTransferSettingsFsvm returns true; the rest of the condition's
 * behaviour comes from VariabilityBasedCondition.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class TransferSettingsEnabledCondition : VariabilityBasedCondition
    {
        [ImportingConstructor]
        public TransferSettingsEnabledCondition(ConditionSupport conditionSupport)
            : base(conditionSupport)
        {
        }

        public override string Id => "IsTransferSettingsEnabled";

        protected override bool IsVariantValid()
        {
            return VariabilityModel.HasTransferSettingsFsvm();
        }
    }
}
