/*
 * Specialises the automatic-measurement session setup for the insertion gain procedure. Its only
 * procedure-specific work is to remove automatically stored REAG data from the real ear data of
 * the requested sides.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    class CreateSessionDataForAutomaticMeasurementStepInsertionGainStep : CreateSessionDataForAutomaticMeasurementStep
    {
        readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;

        public CreateSessionDataForAutomaticMeasurementStepInsertionGainStep(
        Lazy<IMeasurementDataAccessor> measurementDataAccessor,
        Lazy<ISessionStorage> sessionStorage,
        Lazy<IActionQueue> actionQueue,
        ILogging logging,
        string fittingSessionId,
        RemMeasurementConfiguration config)
        : base(measurementDataAccessor, sessionStorage, actionQueue, logging, fittingSessionId, config)
        {
            // A separate copy of the accessor is kept for the override, even though the base
            // constructor also receives it.
            this.measurementDataAccessor = measurementDataAccessor;
        }

        protected override void SetProcedureSpecificFields(SessionData sessionData, IEnumerable<StrictSide> sides)
        {
            // The sides sequence is copied into a new list because the accessor takes a List.
            measurementDataAccessor.Value.RemoveAutomaticReagFromRealEarData(sessionData, new List<StrictSide>(sides));
        }
    }
}
