using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Condition that verifies that the instrument supports visual indicators.
    /// </summary>
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class IsVisualIndicatorsAvailableCondition : ConditionBase
    {
        /// <summary>
        /// Lazy defers creating the trimmer manager until the condition is first evaluated.
        /// </summary>
        private readonly Lazy<ITrimmerManager> trimmerManager;

        // List of trimmer paths based on qualification unit for visual indicators
        private readonly List<string> visualIndicatorsTrimmerPaths = new List<string>()
        {
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "ContinuousBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "ProgramBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "MuteBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "FlightModeBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "PreferredVolumeControlBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "VolumeControlLimitBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "VolumeControlStepBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "BatteryPreWarningBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "ErrorModeBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "StartupBlinkingOnOff"),
            TrimmerPath.Create(systemPart: SystemPart.Common, unit: "IndicatorVisual", name: "ShutdownBlinkingOnOff")
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="IsVisualIndicatorsAvailableCondition"/> class.
        /// </summary>
        /// <param name="conditionSupport">The condition support.</param>
        /// <param name="trimmerManager">Provider for trimmer manager to do required calls.</param>
        [ImportingConstructor]
        public IsVisualIndicatorsAvailableCondition(
            ConditionSupport conditionSupport,
            Lazy<ITrimmerManager> trimmerManager)
            : base(conditionSupport)
        {
            this.trimmerManager = trimmerManager;
        }

        /// <summary>
        /// Gets the ID of this condition.
        /// </summary>
        public override string Id => "IsVisualIndicatorsAvailable";

        /// <summary>
        /// Determines if the condition is true; defined in derived classes.
        /// </summary>
        /// <param name="payload">The payload.</param>
        /// <returns>
        ///   <c>true</c> if the condition is true; otherwise, <c>false</c>.
        /// </returns>
        protected override bool IsTrue(object payload)
        {
            // Each of the eleven paths is queried for the current session and all matches are
            // gathered. ToArray forces every query to run before Any looks at the result, so no
            // query is skipped even once a match is found. The condition is true if at least one
            // indicator trimmer exists.
            return visualIndicatorsTrimmerPaths
                .SelectMany(trimmerPath => trimmerManager.Value.QueryTrimmerPaths(Context().FittingSessionId, trimmerPath))
                .ToArray()
                .Any();
        }

        /// <summary>
        /// Sets up the invalidation scheme for this condition.
        /// </summary>
        /// <param name="fittingContext">The fitting context.</param>
        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // Null filters invalidate on every settings requery and session load regardless of
            // session, since the set of existing trimmers can change with either.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(null);
            IsInvalidatedBy<SessionDataLoadedEvent>(null);
        }
    }
}
