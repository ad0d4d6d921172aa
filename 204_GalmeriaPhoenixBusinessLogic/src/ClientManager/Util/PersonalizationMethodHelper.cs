using System;
// using Galmeria.Phoenix.BusinessLogic.ClinicalPatient;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Syrora.AudiologyService;
using System.Linq;
// using Galmeria.Phoenix.BusinessLogic.FittingDbCommon;
// using Galmeria.Phoenix.BusinessLogic.Util;
// using Galmeria.Phoenix.HearingCare.Logic.ClientEngine.Infrastructure;

namespace Galmeria.Phoenix.BusinessLogic.ClientManager.Util
{
    /// <summary>
    /// Helper for represcribing when an acoustic sensitive personalization prediction
    /// has changed.
    /// </summary>
    public static class PersonalizationMethodHelper
    {
        /// <summary>
        /// Represcribes and commits the session.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="sessionDataTransaction">The session transaction.</param>
        /// <param name="prescriptionEngine">The prescription engine.</param>
        /// <param name="represcriptionCause">The represcription cause.</param>
        /// <param name="callback">The fitting engine event broker.</param>
        public static void ReprescribeAndCommit(string fittingSessionId, ISessionDataTransaction sessionDataTransaction, IPrescriptionEngine prescriptionEngine, ReprescriptionCause represcriptionCause, IFittingEngineEventBroker callback)
        {
            // The callback is not checked here. It is only used after the transaction has already
            // been committed.
            if (null == sessionDataTransaction)
            {
                throw new ArgumentNullException(nameof(sessionDataTransaction));
            }

            if (null == prescriptionEngine)
            {
                throw new ArgumentNullException(nameof(prescriptionEngine));
            }

            var clientData = sessionDataTransaction.Session.ClientData;
            var instrumentData = sessionDataTransaction.Session.InstrumentSelection;

            //if FittingMode == Personalization, use the old method for represcription
            if (sessionDataTransaction.Session.FittingControlState.FittingMode == FittingMode.Personalized)
            {
                sessionDataTransaction.Commit();
                OnReprescriptionSuggested(fittingSessionId, represcriptionCause, instrumentData.StrictSides().ToArray(), callback);
            }
            else
            {
                // With no strict sides fitted, the session is committed with no prescription and
                // no event.
                if (instrumentData != null && instrumentData.StrictSides().Any())
                {
                    // Acoustics are prescribed once for all sides, then the result is written back
                    // per side. The result is expected to hold a value for every strict side.
                    var acousticsResult = prescriptionEngine.PrescribeAcoustics(clientData?.ClinicalPatient.ToClinicalPatientData(), instrumentData, sessionDataTransaction.Session.HcpPreferences);

                    foreach (var side in instrumentData.StrictSides())
                    {
                        instrumentData.Value(side).InstrumentKey.SetAcousticOptions(acousticsResult.Value(side).AcousticOptions);
                        instrumentData.Value(side).AcousticsVerified = acousticsResult.Value(side).AcousticsVerified;
                    }

                    // The commit comes before the event, so listeners see the new acoustic
                    // options.
                    sessionDataTransaction.Commit();
                    // This path always reports HcpPreferencesVariationModified, whatever cause was
                    // passed in.
                    OnReprescriptionSuggested(fittingSessionId, ReprescriptionCause.HcpPreferencesVariationModified, instrumentData.StrictSides().ToArray(), callback);
                }
                else
                {
                    sessionDataTransaction.Commit();
                }
            }
        }

        /// <summary>
        /// Calls callback.ReprescriptionSuggested whit the proper xml
        /// </summary>
        /// <param name="fittingSessionId">Fitting Session Id</param>
        /// <param name="represcriptionCause">Cause</param>
        /// <param name="sides">Array of sides </param>
        /// <param name="callback">Callback</param>
        private static void OnReprescriptionSuggested(string fittingSessionId, ReprescriptionCause represcriptionCause, StrictSide[] sides, IFittingEngineEventBroker callback)
        {
            // Each listed side gets the Custom program slot only. Sides not listed get no programs
            // in the suggestion.
            var Case = new ReprescriptionCase(represcriptionCause, new Sideable<ProgramSlot[]>());

            foreach (var side in sides)
            {
                Case.Programs.Assign(side, new[] { ProgramSlot.Custom });
            }

            var represcriptionCases = new ReprescriptionCases { Represcriptions = new[] { Case } };
            // Listeners receive the cases as an XML string, not as objects.
            var str = represcriptionCases.ToXmlString();

            callback.ReprescriptionSuggested(fittingSessionId, str);
        }
    }
}
