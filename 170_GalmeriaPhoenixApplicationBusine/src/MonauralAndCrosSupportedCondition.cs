using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager.Cros;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Condition that is true when a monaural fitting is done and the used instrument supports CROS
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class MonauralAndCrosSupportedCondition : ConditionBase
    {
        private readonly ICROSManager crosManager;
        private readonly IInstrumentSelectionManager instrumentSelectionManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="MonauralAndCrosSupportedCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="crosManager">The CROS manager.</param>
        /// <param name="instrumentSelectionManager">The instrument selection manager.</param>
        [ImportingConstructor]
        public MonauralAndCrosSupportedCondition(
            ConditionSupport conditionSupport,
            ICROSManager crosManager,
            IInstrumentSelectionManager instrumentSelectionManager)
            : base(conditionSupport)
        {
            this.crosManager = crosManager;
            this.instrumentSelectionManager = instrumentSelectionManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsMonauralAndIsCrosSupported";

        /// <summary>
        /// Determines if the condition is true; defined in derived classes.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsTrue(object payload)
        {
            var sessionId = Context().FittingSessionId;
            var currentInstrumentSelectionSnapshot = instrumentSelectionManager.GetInstrumentSelectionSnapshot(sessionId);

            // A null snapshot means no selection is available for the session, so CROS cannot
            // apply.
            if (currentInstrumentSelectionSnapshot == null)
            {
                return false;
            }

            // The enumerable is counted and then enumerated again for First, so it is walked
            // twice.
            var selectedInstrumentKeys = currentInstrumentSelectionSnapshot.AsEnumerable();
            // Monaural means exactly one selected instrument; a binaural selection with two
            // instruments, and an empty selection with none, both give false.
            var isMonaural = selectedInstrumentKeys.Count() == 1;

            if (!isMonaural)
            {
                return false;
            }

            // Safe to take the first key here, because the count was checked to be exactly one.
            var firstSelectedInstrumentKey = selectedInstrumentKeys.First();
            return crosManager.InstrumentSupportsCROS(firstSelectedInstrumentKey.InstrumentId);
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Only requery events for the current session invalidate; instrument data changes are
            // handled by the base helper.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }
    }
}
