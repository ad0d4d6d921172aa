/*
 * A singleton condition that is true only when the current fitting session has data logging
 * switched on in at least one instrument and memory data holds at least one session on some side.
 * It first queries the trimmer paths for the logging switch across all sides, then reads their
 * values, and reads memory data only if some value is "Enable". It is invalidated by
 * instrument-settings requery events for the same session and by instrument data changes.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.CoreContracts;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.Conditions
{
    [Export(typeof(ICondition), IsSingleton = true)]
    internal sealed class DataLoggingAvailableCondition : ConditionBase
    {
        private readonly IMemoryDataManager memoryDataManager;

        private readonly ITrimmerManager trimmerManager;

        [ImportingConstructor]
        public DataLoggingAvailableCondition(ConditionSupport conditionSupport, IMemoryDataManager memoryDataManager, ITrimmerManager trimmerManager)
            : base(conditionSupport)
        {
            this.memoryDataManager = memoryDataManager;
            this.trimmerManager = trimmerManager;
        }

        /// <summary>
        /// Identifier under which this condition is looked up.
        /// </summary>
        public override string Id => "DataLoggingAvailable";

        protected override bool IsTrue(object payload)
        {
            string fittingSessionId = Context().FittingSessionId;
            // With no fitting session there is nothing to query, so the condition is false.
            if (string.IsNullOrEmpty(fittingSessionId))
            {
                return false;
            }

            bool memoryDataAvailable = false;
            var logEnablingIsEnabled = false;
            // Side=* matches every side's path. An empty result means logging is unsupported, so
            // both flags stay false and the result is false.
            var logEnablingIsSupported = trimmerManager.QueryTrimmerPaths(fittingSessionId, "SystemPart=HearingInstrument\\Side=*\\Unit=DataLoggingAndLearning\\Name=DataLoggingOnOff");
            if (logEnablingIsSupported.Length > 0)
            {
                // A single side set to "Enable" is enough; for example Left "Enable" and Right
                // "Disable" gives true.
                logEnablingIsEnabled = trimmerManager.GetTrimmers(fittingSessionId, logEnablingIsSupported).Any(t => t.Value == "Enable");
            }

            if (logEnablingIsEnabled)
            {
                Sideable<MemorySession[]> memoryDataSet = memoryDataManager.GetMemoryData(fittingSessionId, false);
                foreach (StrictSide side in memoryDataSet.StrictSides())
                {
                    MemorySession[] memorySessions = memoryDataSet.Value(side);
                    // ORs across sides: one side with sessions and another with none still makes
                    // the result true.
                    memoryDataAvailable |= memorySessions.Any();
                }
            }

            return memoryDataAvailable;
        }

        protected override void WhenToInvalidateThisCondition(Func<FittingContext> fittingContext)
        {
            // The context is read through the delegate when the event arrives, so the filter
            // compares against the session current at that moment.
            IsInvalidatedBy<InstrumentSettingsRequerySuggestedEvent>(e => e.FittingSessionId == fittingContext().FittingSessionId);
            IsInvalidatedWhenInstrumentDataChanges(fittingContext);
        }        
    }
}
