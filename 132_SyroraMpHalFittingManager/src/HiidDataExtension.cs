using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.ChipService;

namespace Syrora.MpHal.FittingManager
{
    /// <summary>
    /// Extension methods to <see cref="FittingManager"/>.
    /// </summary>
    public static class HiidDataExtension
    {
        /// <summary>
        /// Application id for Cathi.
        /// </summary>
        private const int CathiApplicationId = 4;

        /// <summary>
        /// <summary>Method to collect and update the hiid as per the new architecture.</summary>
        /// </summary>
        /// <param name="sessionData">Contains the application version used for fitting.</param>
        /// <param name="detectedInstrument">Contains application id of the Instrument detected.</param>
        /// <param name="fittingId">Fitting id.</param>
        /// <returns>Returns a dictionary with all the hiid keys and its values.</returns>
        public static Dictionary<string, object> CollectFittingSessionData(
            SessionData sessionData,
            InstrumentDetails detectedInstrument,
            Guid fittingId)
        {
            // Taken once so every last-update key written in this call carries the same UTC time.
            var date = DateTime.Now.ToUniversalTime();
            var instrumentValuesToUpdate = new Dictionary<string, object>()
            {
                {
                    "HIID.ApplicationStagingInfo.FittingID",
                    fittingId.ToByteArray().Select(Convert.ToInt32).ToArray()
                },
                {
                    "HIID.ApplicationStagingInfo.FittedHIState",
                    "Normal"
                },
            };

            // Only applications with an id below 4 get the fitting-application keys; others keep
            // whatever fitting details they already had.
            if (sessionData.ApplicationId < CathiApplicationId)
            {
                instrumentValuesToUpdate["HIID.ApplicationStagingInfo.FittingApplicationId"] =
                    detectedInstrument.ExecutingApplicationId;
                instrumentValuesToUpdate["HIID.ApplicationStagingInfo.FittingApplicationVersion"] =
                    sessionData.ApplicationVersion.Clone();
                instrumentValuesToUpdate["HIID.ApplicationStagingInfo.FittingApplicationReleaseType"] =
                    sessionData.ApplicationReleaseType;
                instrumentValuesToUpdate["HIID.ApplicationStagingInfo.FittingApplicationLastUpdate"] = date;
            }

            // Set for every application, unlike the fitting-specific keys above.
            instrumentValuesToUpdate["HIID.ApplicationStagingInfo.ApplicationId"] =
                detectedInstrument.ExecutingApplicationId;
            instrumentValuesToUpdate["HIID.ApplicationStagingInfo.ApplicationVersion"] =
                sessionData.ApplicationVersion.Clone();
            instrumentValuesToUpdate["HIID.ApplicationStagingInfo.ApplicationLastUpdate"] = date;
            instrumentValuesToUpdate["HIID.ProductionStagingInfo.CustomizationState"] = "Complete";

            return instrumentValuesToUpdate;
        }

        /// <summary>
        /// <summary>Method to get the hiid for current session.</summary>
        /// </summary>
        /// <param name="sessionData">Contains the application version used for fitting.</param>
        /// <param name="detectedInstrument">Contains application id of the Instrument detected.</param>
        /// <returns>Returns a dictionary with all the hiid keys and its values.</returns>
        public static Dictionary<string, object> CollectSessionData(
            SessionData sessionData,
            InstrumentDetails detectedInstrument)
        {
            // Refreshes only the current application keys; fitting id and fitting-application keys
            // are left untouched.
            var date = DateTime.Now.ToUniversalTime();
            return new Dictionary<string, object>
            {
                { "HIID.ApplicationStagingInfo.ApplicationId", detectedInstrument.ExecutingApplicationId },
                { "HIID.ApplicationStagingInfo.ApplicationVersion", sessionData.ApplicationVersion.Clone() },
                { "HIID.ApplicationStagingInfo.ApplicationLastUpdate", date }
            };
        }
    }
}
