/*
 * Reports visual indicators as supported when at least one instrument in the current session's
 * selection snapshot resolves the FVM.VisualIndicator variant to FVM.VisualIndicator.Available in
 * the variability model. The base class VariabilityBasedCondition calls IsVariantValid.
 */
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class VisualIndicatorSupportedCondition : VariabilityBasedCondition
    {
        private readonly IInstrumentSelectionManager instrumentSelectionManager;

        [ImportingConstructor]
        public VisualIndicatorSupportedCondition(ConditionSupport conditionSupport, IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        public override string Id => "IsVisualIndicatorsSupported";

        protected override bool IsVariantValid()
        {
            var sessionId = Context().FittingSessionId;
            if (!string.IsNullOrEmpty(sessionId))
            {
                var instrumentSelection = instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId);
                // An empty session id or an empty selection gives false. Example: with two
                // selected instruments, only one of them resolving to Available, the result is
                // true.
                if (instrumentSelection.Any())
                {
                    return instrumentSelection.Any(
                        instrument => VariabilityModel.GetVariant(instrument.InstrumentId.ToHearingDeviceConfiguration(), "FVM.VisualIndicator") == "FVM.VisualIndicator.Available");
                }
            }

            return false;
        }
    }
}
