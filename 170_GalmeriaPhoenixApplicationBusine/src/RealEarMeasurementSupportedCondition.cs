using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// True when the selected instrument's configuration does not mark real-ear measurement as not
    /// available.
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class RealEarMeasurementSupportedCondition : VariabilityBasedCondition
    {
        private readonly IInstrumentSelectionManager instrumentSelectionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="RealEarMeasurementSupportedCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="instrumentSelectionManager">The instrument selection manager.</param>
        [ImportingConstructor]
        public RealEarMeasurementSupportedCondition(
            ConditionSupport conditionSupport,
            IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport)
        {
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsRealEarMeasurementSupported";

        /// <summary>
        /// Determines whether the condition is valid regarding brand variability.
        /// </summary>
        /// <returns><c>true</c> if the condition is valid; otherwise, <c>false</c>.</returns>
        protected override bool IsVariantValid()
        {
            var sessionId = Context().FittingSessionId;
            var instrumentSelectionSnapshot = instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId);

            if (instrumentSelectionSnapshot != null)
            {
                // Left is preferred; Right is used only when no left instrument is selected, so
                // with both sides selected only the left instrument's configuration decides.
                var instrumentCode = instrumentSelectionSnapshot.Left ?? instrumentSelectionSnapshot.Right;

                if (instrumentCode != null)
                {
                    var configuration = instrumentCode.InstrumentId.ToHearingDeviceConfiguration();
                    var variant = VariabilityModel.GetVariant(configuration, "FVM.RealEarMeasurement");
                    // Any variant other than NotAvailable counts as supported, including one not
                    // otherwise recognized.
                    return variant != "FVM.RealEarMeasurement.NotAvailable";
                }
            }

            // False when there is no snapshot or neither side has an instrument.
            return false;
        }
    }
}
