using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.PediatricFittingModeEngine
{
    [Export(typeof(IPediatricFittingModeEngine), IsSingleton = true)]
    public class PediatricFittingModeEngineImplementation : IPediatricFittingModeEngine
    {
        // This is the variability key to check if Paeds Fitting mode is enabled or not
        private const string VariantPediatricFittingModeKey = "FSVM.PediatricFittingMode";

        // Value of the variability key expected when Paeds fitting mode is enabled
        private const string VariantPediatricFittingModeAvailable =
            "FSVM.PediatricFittingMode.Available";

        private const int FDAPediatricAgeInMonths = 36;
        private readonly IFittingEngineEventBroker callback;
        private readonly Lazy<IQueryVariabilityModel> queryVariabilityModel;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly IPediatricInstruments pediatricInstruments;

        [ImportingConstructor]
        public PediatricFittingModeEngineImplementation(
            IFittingEngineEventBroker callback,
            Lazy<IQueryVariabilityModel> queryVariabilityModel,
            Lazy<IOfficeClientManager> officeClientManager,
            IPediatricInstruments pediatricInstruments
        )
        {
            this.callback = callback;
            this.queryVariabilityModel = queryVariabilityModel;
            this.officeClientManager = officeClientManager;
            this.pediatricInstruments = pediatricInstruments;
        }

        /// <summary>
        /// Try to enter pediatric mode engine for a FS session. Passing the correct age group based on the patient's age in months.
        /// If the client is not applicable for pediatric mode, the pediatric fitting mode left event is sent
        /// to the FittingEngineEventBroker, this guarantees this method to be idempotent.
        /// </summary>
        /// <param name="sessionData">Session data</param>
        public void TryToEnterPediatricFittingMode(SessionData sessionData)
        {
            var pediatricClient = GetPediatricClient(sessionData);

            if (pediatricClient != null)
            {
                // Client is in the pediatric age group
                EnterPediatricFittingMode(sessionData.SessionId, pediatricClient.PediatricAgeGroupIndex);
            }
            else
            {
                ExitPediatricFittingMode(sessionData.SessionId);
            }
        }

        /// <summary>
        /// Try to exit pediatric mode from a FS session. Will only exit pediatric mode if none of the selected
        /// instruments require pediatric fitting.
        /// </summary>
        /// <param name="sessionData">Session data</param>
        public void ExitPediatricFittingMode(SessionData sessionData)
        {
            // Keeps the mode active while either side carries a pediatric instrument, regardless
            // of age.
            if (HasPediatricInstrument(sessionData.InstrumentSelection))
            {
                return;
            }

            ExitPediatricFittingMode(sessionData.SessionId);
        }

        /// <summary>
        /// Unconditionally Exiting pediatric mode and exit happens irrespective of pediatric criteria.
        /// </summary>
        /// <param name="sessionData">Session Data</param>
        public void UnconditionallyExitPediatricFittingMode(SessionData sessionData)
        {
            ExitPediatricFittingMode(sessionData.SessionId);
        }

        public PediatricClient GetPediatricClient(SessionData sessionData)
        {
            // Returns null whenever the variability key is missing or has any value other than the
            // available value, so no later criterion can turn the mode on.
            if (queryVariabilityModel.Value.GetVariant(VariantPediatricFittingModeKey) !=
                VariantPediatricFittingModeAvailable)
            {
                return null;
            }

            var patientAgeInMonths = sessionData.ClientData.ClinicalPatient.AgeInMonths;
            var hcpPreferences = sessionData.HcpPreferences;
            var hasPediatricInstrument = HasPediatricInstrument(sessionData.InstrumentSelection);

            // allowing also instrument based criteria to continue, since we may get here when instruments are changed
            if ((hcpPreferences?.IsPediatricFittingModeAllowed ?? true) == false && !hasPediatricInstrument)
            {
                return null;
            }

            // Boundaries are inclusive on both ends, and the first matching group wins if
            // configured groups overlap.
            var patientPediatricAgeGroup = hcpPreferences?.PediatricAgeGroup?.FirstOrDefault(pediatricGroup =>
                pediatricGroup.LowerAgeBoundaryInMonths <= patientAgeInMonths &&
                pediatricGroup.UpperAgeBoundaryInMonths >= patientAgeInMonths);
            // Without an office client id no summary is loaded, so the age-group transition flag
            // comes out false.
            var oclientId = sessionData?.OfficeSession?.OfficeClientId;
            var clientSummary = oclientId != null
                ? officeClientManager.Value.LoadClientSummary(OfficeClientId.Parse(oclientId))
                : null;

            if (patientPediatricAgeGroup != null)
            {
                return new PediatricClient
                {
                    PediatricAgeGroupIndex = patientPediatricAgeGroup.AgeGroupIndex,
                    LowerAgeBoundaryInMonths = patientPediatricAgeGroup.LowerAgeBoundaryInMonths,
                    UpperAgeBoundaryInMonths = patientPediatricAgeGroup.UpperAgeBoundaryInMonths,
                    TransitionedToDifferentAgeGroup = GetTransitionedToDifferentAgeGroup(clientSummary,
                        patientPediatricAgeGroup, hcpPreferences)
                };
            }

            // Reached when the age matches no configured group but a pediatric instrument is
            // selected; a fixed group index 3 spanning 216 to 1200 months is reported, and no
            // transition is flagged.
            if (hasPediatricInstrument)
            {
                return new PediatricClient
                {
                    PediatricAgeGroupIndex = 3,
                    LowerAgeBoundaryInMonths = 216,
                    UpperAgeBoundaryInMonths = 1200,
                    TransitionedToDifferentAgeGroup = false
                };
            }

            return null;
        }

        public bool IsChildSafetyApplicable(ClientData clientData)
        {
            // An age of -1 is treated as unknown and never triggers child safety; the check is
            // skipped rather than matching the age threshold.
            return clientData.ClinicalPatient.AgeInMonths != -1 &&
                IsChildSafetyApplicable(clientData.ClinicalPatient.AgeInMonths);
        }

        public bool IsChildSafetyApplicable(int ageInMonths)
        {
            // The threshold is inclusive, so a patient of exactly 36 months still qualifies.
            return ageInMonths <= FDAPediatricAgeInMonths;
        }

        /// <summary>
        /// Checks if any of the selected instruments is a pediatric one.
        /// </summary>
        /// <param name="instrumentSelection">The instrument selection side.</param>
        /// <returns>True if any of the selected instrument is a pediatric one, false otherwise</returns>
        private bool HasPediatricInstrument(Sideable<InstrumentSelectionData> instrumentSelection)
        {
            if (instrumentSelection == null)
            {
                return false;
            }

            // A missing side yields a null model, which the instrument list is asked about like
            // any other value.
            string leftInstrument = instrumentSelection.Left?.InstrumentKey?.ProductModel();
            string rightInstrument = instrumentSelection.Right?.InstrumentKey?.ProductModel();

            return pediatricInstruments.Contains(leftInstrument) || pediatricInstruments.Contains(rightInstrument);
        }

        /// <summary>
        /// Try to enter pediatric mode for a given age group for a FS session.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier</param>
        /// <param name="ageGroupIndex">Index of the age group.</param>
        private void EnterPediatricFittingMode(string fittingSessionId, int ageGroupIndex)
        {
            callback?.PediatricFittingModeEntered(fittingSessionId, ageGroupIndex);
        }


        /// <summary>
        /// Exits the pediatric fitting mode.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session identifier</param>
        private void ExitPediatricFittingMode(string fittingSessionId)
        {
            callback?.PediatricFittingModeLeft(fittingSessionId);
        }

        private static bool GetTransitionedToDifferentAgeGroup(OfficeClientSummary clientSummary,
            PediatricAgeGroup ageGroup, HcpPreferenceData hcpPreferences)
        {
            // With no previous session there is nothing to compare against, so no transition is
            // reported.
            if (clientSummary?.LatestSessionSummary == null)
            {
                return false;
            }

            var ageInMonthAtLatestSession =
                CalculateAgeInMonthAtCertainDate(clientSummary.BirthDate,
                    clientSummary.LatestSessionSummary.CreationDate);
            var pediatricAgeGroupAtLastSession =
                hcpPreferences?.PediatricAgeGroup?.FirstOrDefault(pediatricGroup =>
                    pediatricGroup.LowerAgeBoundaryInMonths <= ageInMonthAtLatestSession &&
                    pediatricGroup.UpperAgeBoundaryInMonths >= ageInMonthAtLatestSession);

            // If the age at the last session fell in no group, the indexes differ and a transition
            // is reported.
            return ageGroup.AgeGroupIndex != pediatricAgeGroupAtLastSession?.AgeGroupIndex;
        }

        private static int CalculateAgeInMonthAtCertainDate(DateTime birthDate, DateTime date)
        {
            //In case of birth date not known yet, then -1 is returned
            var noAvailableDateOfBirth = new DateTime(1899, 12, 30);

            if (birthDate.Equals(noAvailableDateOfBirth))
            {
                return -1;
            }

            // Whole months from calendar fields: born 15 March 2020, session 10 May 2021 gives 2 +
            // 12 = 14 months, then 13 because the 15th has not come yet.
            var ageInMonths = date.Month - birthDate.Month + (12 * (date.Year - birthDate.Year));
            ageInMonths = (birthDate.Day > date.Day)
                ? ageInMonths - 1
                : ageInMonths;
            // A session dated before the birth date is mapped to 1 month rather than a negative
            // age.
            if (ageInMonths < 0) //last session could be before birth date in case of some clients
            {
                ageInMonths = 1;
            }

            // Ages are capped at 1200 months, the same upper bound used for the instrument-based
            // group.
            return Math.Min(ageInMonths, 1200);
        }
    }
}
