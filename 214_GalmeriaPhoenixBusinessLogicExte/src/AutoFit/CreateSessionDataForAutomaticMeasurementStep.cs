/*
 * Marks the fitting session as being in an automatic aided measurement before measuring starts.
 * Perform runs SetData inside a session write transaction that is committed through the action
 * queue. SetData records a measuring state whose in-progress sides come from the configuration,
 * and it sets the aided-measurement flag. It then lets subclasses add their own fields. When the
 * AutoFitManager sensor is enabled, it logs each side's real-ear correction spectrum.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal class CreateSessionDataForAutomaticMeasurementStep : ILoggable, IMeasurementStep
    {
        private readonly Lazy<IMeasurementDataAccessor> measurementDataAccessor;
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IActionQueue> actionQueue;
        private readonly string fittingSessionId;
        private readonly RemMeasurementConfiguration config;

        public ILogging Logging { get; private set; }

        public CreateSessionDataForAutomaticMeasurementStep(Lazy<IMeasurementDataAccessor> measurementDataAccessor, Lazy<ISessionStorage> sessionStorage, Lazy<IActionQueue> actionQueue, ILogging logging, string fittingSessionId, RemMeasurementConfiguration config)
        {
            this.measurementDataAccessor = measurementDataAccessor;
            this.sessionStorage = sessionStorage;
            this.actionQueue = actionQueue;
            this.Logging = logging;
            this.fittingSessionId = fittingSessionId;
            this.config = config;
        }

        public void Perform()
        {
            // The lambda runs as a queued action, and Perform blocks until it has run and the
            // transaction has been committed.
            SessionHelpers.CommitTransaction(this.sessionStorage, this.actionQueue, fittingSessionId, (tx) =>
                SetData(tx.Session, this.config.Side)
            );
        }

        /// <summary>
        /// Hook for procedure-specific data, empty here. It is called inside the same transaction
        /// after the common fields, so overrides extend the same session data.
        /// </summary>
        protected virtual void SetProcedureSpecificFields(BusinessLogic.SessionData sessionData, IEnumerable<StrictSide> sides) { }

        private void SetData(BusinessLogic.SessionData sessionData, IEnumerable<StrictSide> sides)
        {
            measurementDataAccessor.Value.SetMeasuringState(sessionData,
                new AutoFitMeasuringState
                {
                    SidesInProgress = sides.HasSides()
                });
            measurementDataAccessor.Value.SetIsAidedAutomaticMeasurementInProgress(sessionData, true);
            SetProcedureSpecificFields(sessionData, sides);

            if (this.Log().IsSensorEnabled("AutoFitManager"))
            {
                var reac = sessionData.ClientData.ClinicalPatient.RealEarData;
                foreach (var side in sides)
                {
                    // A missing correction is logged as a new empty Spectrum, so the sensor
                    // receives a value for each side.
                    this.Log().Sensor(reac.Value(side).Correction ?? new Spectrum(), "AutoFitManager", $"AutoFitManager - {nameof(CreateSessionDataForAutomaticMeasurementStep)}: REAC before first represcribtion activitySide: {side}");
                }
            }
        }
    }
}
