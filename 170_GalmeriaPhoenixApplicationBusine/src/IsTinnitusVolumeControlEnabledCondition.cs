using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Validates if the tinnitus on/off switch has "On" value.
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class IsTinnitusVolumeControlEnabledCondition : ConditionBase
    {
        private readonly Lazy<ITinnitusManager> tinnitusManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="IsTinnitusVolumeControlEnabledCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="tinnitusManager">The tinnitus manager.</param>
        [ImportingConstructor]
        public IsTinnitusVolumeControlEnabledCondition(
            ConditionSupport conditionSupport,
            Lazy<ITinnitusManager> tinnitusManager)
            : base(conditionSupport)
        {
            this.tinnitusManager = tinnitusManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsTinnitusVolumeControlEnabled";

        /// <summary>
        /// Determines if the condition is true; defined in derived classes.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsTrue(object payload)
        {
            // Check if tinnitus is ON
            return tinnitusManager.Value.IsTinnitusOn(Context().FittingSessionId);
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Trimmer changes are matched by path only and not by session, so a TinnitusOnOff
            // change in any session invalidates this condition.
            IsInvalidatedBy<TrimmerChangedEvent>(e => TinnitusMicTrimmerChanged(e.TrimmerPath));
            // Program state, instrument selection and applied transfer settings can all change
            // whether tinnitus is on, so each of these invalidates when it belongs to the current
            // session.
            IsInvalidatedBy<ProgramManagerStateChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedBy<SelectionChangedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedBy<TransferSettingsAppliedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
        }

        private static bool TinnitusMicTrimmerChanged(IEnumerable<string> trimmerPaths)
        {
            // True if any changed path is the Tinnitus unit's TinnitusOnOff trimmer. A change to
            // any other trimmer, including other Tinnitus trimmers, does not invalidate this
            // condition.
            return trimmerPaths.Any(path =>
                TrimmerPathHelper.GetPart(path, "Unit") == "Tinnitus" &&
                TrimmerPathHelper.GetPart(path, "Name") == "TinnitusOnOff");
        }
    }
}
