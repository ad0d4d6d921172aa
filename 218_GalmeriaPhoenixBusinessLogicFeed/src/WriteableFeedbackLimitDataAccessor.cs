/*
 * Wraps a session write transaction, obtained through TryCreate, and lets callers change feedback
 * limit data in the session: the system prod regs, the predicted limit per side, and cleared
 * measurements. Each change sets modifiedSessionData. Commit uses that flag to either commit and
 * notify the event broker or roll back. Rollback discards changes explicitly. Dispose releases the
 * transaction but throws if changes were neither committed nor rolled back, so every use must end
 * with Commit or Rollback before Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;

namespace Galmeria.Phoenix.BusinessLogic.FeedbackLimitManager
{
    internal sealed class WriteableFeedbackLimitDataAccessor : FeedbackLimitDataAccessor, IDisposable
    {
        private readonly IPrescriptionEngine prescriptionEngine;
        private readonly IFeedbackLimitManagerConfiguration feedbackLimitManagerConfiguration;
        private readonly IQueryConstantsModel queryConstantsModel;

        private bool disposed;
        /// <summary>
        /// Set by each mutating method and by a successful EnsureGenericData, cleared by Commit and
        /// Rollback, and checked by Dispose.
        /// </summary>
        private bool modifiedSessionData;

        /// <summary>
        /// Records the sides passed to SetSystemProdRegs; as a set, repeated calls for one side
        /// keep a single entry.
        /// </summary>
        private readonly HashSet<StrictSide> modifiedDeviceData = [];

        /// <summary>
        /// Per-side cache of the predicted limit; once a side holds a non-null spectrum,
        /// SetPredictedLimit returns without recalculating it.
        /// </summary>
        private readonly Sideable<Spectrum> predictedLimit = new();

        private readonly IFittingEngineEventBroker callback;

        private readonly ISessionDataTransaction tx;

        /// <summary>
        /// Private, so instances come only from TryCreate, which first secures the write
        /// transaction; the base class receives the transaction's session.
        /// </summary>
        private WriteableFeedbackLimitDataAccessor(
            ISessionDataTransaction tx,
            IFittingEngineEventBroker callback,
            IPrescriptionEngine prescriptionEngine,
            IFeedbackLimitManagerConfiguration feedbackLimitManagerConfiguration,
            IQueryConstantsModel queryConstantsModel,
            ILogging? logging)
            : base(tx.Session, logging)
        {
            this.tx = tx;
            this.prescriptionEngine = prescriptionEngine;
            this.feedbackLimitManagerConfiguration = feedbackLimitManagerConfiguration;
            this.queryConstantsModel = queryConstantsModel;
            this.callback = callback;
        }

        public static bool TryCreate(
            string sessionId,
            IFittingEngineEventBroker callback,
            ISessionStorage sessionStorage,
            IPrescriptionEngine prescriptionEngine,
            IFeedbackLimitManagerConfiguration feedbackLimitManagerConfiguration,
            IQueryConstantsModel queryConstantsModel,
            ILoggerFactory? loggerFactory,
            out WriteableFeedbackLimitDataAccessor? feedbackLimitDataAccessor)
        {
            // When the session cannot be opened for write, no accessor is built and the out value
            // is null.
            if (!sessionStorage.TryGetSessionForWrite(sessionId, out ISessionDataTransaction tx))
            {
                feedbackLimitDataAccessor = null;
                return false;
            }

            feedbackLimitDataAccessor = new WriteableFeedbackLimitDataAccessor(
                tx, callback, prescriptionEngine, feedbackLimitManagerConfiguration, queryConstantsModel, loggerFactory?.CreateLogging<WriteableFeedbackLimitDataAccessor>());
            return true;
        }

        /// <summary>
        /// Reads through the transaction, so callers see the session being edited rather than a
        /// separate copy.
        /// </summary>
        public override SessionData Session { get { return tx.Session; } }

        /// <summary>
        /// Assign the (feedback) produced sys prod regs to be set in the system configuration
        /// </summary>
        /// <param name="sysProdRegs"></param>
        /// <param name="affectedSide"></param>
        public void SetSystemProdRegs(SystemProdRegs sysProdRegs, StrictSide affectedSide)
        {
            modifiedSessionData = true;
            // Replaces the whole system configuration, not only the affected side.
            tx.Session.HISystemConfiguration = sysProdRegs;
            modifiedDeviceData.Add(affectedSide);
        }

        /// <summary>
        /// Calculate the predicted limit for the whole audiology session
        /// </summary>
        public void SetPredictedLimit(StrictSide side)
        {
            // A null cached value, including a failed earlier prediction, falls through and is
            // recalculated.
            if (predictedLimit.Value(side) != null)
            {
                return;
            }

            predictedLimit.Assign(side, GetPredictedLimit(side));
            // Also stores the result in the session's HI data, which is what Commit actually
            // persists.
            HiData.Value(side).PredictedLimit = predictedLimit.Value(side);

            modifiedSessionData = true;
        }

        /// <summary>
        /// Clear measurement data by setting the measured sysprodregs limit values empty and
        /// setting FeedbackMeasurementHIData MeasurementAccepted flag and measurement quality false in session
        /// </summary>
        /// <param name="side"></param>
        public void ClearMeasurement(StrictSide side)
        {
            FeedbackMeasurementHIData? measurementHiData = MeasurementHiData.Value(side);

            if (measurementHiData != null)
            {
                measurementHiData.MeasurementAccepted = false;
                // An empty spectrum is stored instead of null, so the measured limit stays present
                // but holds no points.
                measurementHiData.MeasuredLimit = new Spectrum { Frequencies = [], Values = [] };
                measurementHiData.MeasurementQuality = null;

                // Only flagged when measurement data exists for the side; otherwise the call
                // changes nothing and Commit will roll back.
                modifiedSessionData = true;
            }
        }

        /// <summary>
        /// CallerMemberName passes the calling method's name to the event broker, which also
        /// receives the selected sides or an empty array when there is no instrument selection.
        /// </summary>
        public void Commit([CallerMemberName] string? callerMemberName = null)
        {
            if (modifiedSessionData)
            {
                // Cleared before tx.Commit, so an exception from the commit does not also make
                // Dispose throw.
                modifiedSessionData = false;
                tx.Commit();
                callback?.FeedbackMeasurementOperationCompleted(SessionId, callerMemberName, tx.Session.InstrumentSelection?.StrictSides().ToArray() ?? Array.Empty<StrictSide>());
            }
            else
            {
                tx.Rollback();
            }
        }

        /// <summary>
        /// Clears modifiedSessionData, so Dispose does not throw after a rollback of changed
        /// data.
        /// </summary>
        public void Rollback()
        {
            modifiedSessionData = false;
            tx.Rollback();
        }

        /// <summary>
        /// Make sure that generic data is available
        /// </summary>
        /// <returns>True if calculation went ok or data already exists</returns>
        protected override bool EnsureGenericData()
        {
            // Any true result from the base marks the session as modified, so a later Commit
            // writes it.
            bool ok = base.EnsureGenericData();

            if (ok)
            {
                modifiedSessionData = true;
            }

            return ok;
        }

        private Spectrum? GetPredictedLimit(StrictSide side)
        {
            // Prescribes prod regs for the GeneralSettings adaptation step from the session's
            // patient, instrument selection and HCP preferences.
            SystemProdRegs sysProdRegs = prescriptionEngine.PrescribeProdRegs(tx.Session.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                                                                              tx.Session.InstrumentSelection,
                                                                              tx.Session.HcpPreferences,
                                                                              adaptationStep: AdaptationStep.GeneralSettings,
                                                                              externalInfo: null);

            // The configured locator is a format string, and the side is substituted as argument
            // {0} before parsing.
            string unitLocatorStr = string.Format(feedbackLimitManagerConfiguration.GainLimitProdRegLocator, side);
            TrimmerEngine.TrimmerLocator unitLocator = Locator<ProgramSlot, TrimmerEngine.TrimmerLocator>.Parse(unitLocatorStr);

            // Single throws if the unit named by the locator is missing or appears more than once;
            // a missing vector property instead yields null, and then the method returns null.
            VectorDoubleProdRegs? gainLimitPredicted =
                sysProdRegs.HIProdRegs.Value(side).
                            GeneralUnits.Single(unit => unit.Name == unitLocator.Unit).
                            VectorDouble.SingleOrDefault(property => property.Name == unitLocator.Name);

            if (gainLimitPredicted != null)
            {
                HipcConfiguration hipcKey = tx.Session.InstrumentSelection.Value(side).InstrumentKey;
                // The frequencies come from a constant keyed by the side's instrument
                // configuration, while the values come from the prescription; their lengths are
                // not compared.
                double[] fittingFrequencies = queryConstantsModel.GetConstant<double[]>(
                    "ASTHI.IGMaxInterfaceCenterFrequencies", hipcKey.ToHearingDeviceConfiguration());

                return new Spectrum
                {
                    Frequencies = fittingFrequencies,
                    Values = gainLimitPredicted.Value
                };
            }

            return null;
        }

        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            disposed = true;

            // The transaction is disposed before throwing, so it is released even when unsaved
            // changes remain.
            if (modifiedSessionData)
            {
                // Thrown when changes were made but neither committed nor cleared; the transaction
                // is disposed first.
                tx.Dispose();
                throw new Exception("There are modifications, after commiting transaction OR transaction was not commited.");
            }

            tx.Dispose();
        }
    }
}
