/*
 * Identifies an instrument on a port from the HIID data returned by a detect command. A non-empty
 * HIID map is transformed into HiidData, stripped of its correlation id, and used to build both
 * the detected instrument and an InstrumentDetails that also carries the executing application id
 * taken from session data. The details are stored with the chip service and InstrumentDetected is
 * set; the callback fires only when the instrument's brand passes InstrumentFilter. Failures while
 * storing are logged and reported through DetectError. Only an empty HIID map hands the port to
 * NextFlow.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager.Identification
{
    internal class PhoenixInstrumentIdentificationFlow : IInstrumentIdentificationFlow
    {
        private readonly string sessionId;
        private readonly CancellationToken cancellationToken;
        private readonly IDetectionEventCallbackHandler detectionEventCallbackHandler;
        private readonly IChipService chipService;
        private readonly ILogger logger;
        private readonly IInstrumentFilterProvider instrumentFilterProvider;
        private readonly IDetectedInstrumentBuilder detectedInstrumentBuilder;
        private readonly IHiidTransformationEngine hiidTransformationEngine;

        public bool InstrumentDetected { get; set; }

        public PhoenixInstrumentIdentificationFlow(
            string sessionId,
            CancellationToken cancellationToken,
            IDetectionEventCallbackHandler detectionEventCallbackHandler,
            IChipService chipService,
            ILoggerProvider loggerProvider,
            IInstrumentFilterProvider instrumentFilterProvider,
            IDetectedInstrumentBuilder detectedInstrumentBuilder,
            IHiidTransformationEngine hiidTransformationEngine)
        {
            this.sessionId = sessionId;
            this.cancellationToken = cancellationToken;
            this.detectionEventCallbackHandler = detectionEventCallbackHandler;
            this.chipService = chipService;
            this.logger = loggerProvider?.GetLogger(GetType().ToString());
            this.instrumentFilterProvider = instrumentFilterProvider;
            this.detectedInstrumentBuilder = detectedInstrumentBuilder;
            this.hiidTransformationEngine = hiidTransformationEngine;
        }

        public IInstrumentIdentificationFlow NextFlow { get; set; }

        public async Task ExecuteAsync(string port)
        {
            this.cancellationToken.ThrowIfCancellationRequested();
            // The performance sensor spans the whole detection, and its Step calls mark the chip
            // command and the details building.
            using (var perf = this.logger?.CreatePerformanceSensor("HardwareAbstractionDetection", $"{nameof(PhoenixInstrumentIdentificationFlow)}.{nameof(ExecuteAsync)} [Port:{port}] "))
            {
                perf?.Step("ExecuteChipCommandAsync started");
                var response = await this.chipService.ExecuteChipCommandAsync(sessionId, port, new DetectInfoChipCommand()).ConfigureAwait(false);
                var identificationResult = (DetectInfoChipCommand)response;
                perf?.Step("ExecuteChipCommandAsync ended");


                // Cancellation is checked again after the chip command, before any of its result
                // is used.
                cancellationToken.ThrowIfCancellationRequested();
                // An empty HIID map means this flow does not identify the port, and control passes
                // to NextFlow at the end.
                if (identificationResult.Hiid.Count > 0)
                {
                    var hiid = identificationResult.HiidInterfaceVersion;
                    // The raw HIID map is converted using the interface version and platform
                    // target uid that came with the same detect result.
                    HiidData hiidIdentificationData = this.hiidTransformationEngine.TransformToHiidData(hiid, identificationResult.Hiid, identificationResult.EsPlatformTargetUid);

                    var supportedInstrumentBrandIds = instrumentFilterProvider?.SupportedInternalInstrumentBrandIds;
                    // The brand check uses the data before the correlation id is removed; it only
                    // decides whether the callback fires, not whether session data is updated.
                    var validInstrumentBrand = InstrumentFilter.ValidInstrumentBrand(hiidIdentificationData, supportedInstrumentBrandIds, logger);

                    // The correlation id property is dropped before the data is used for the
                    // instrument, the stored details and the session.
                    hiidIdentificationData = HiidData.RemoveHiidProperties(hiidIdentificationData, "HIID.ApplicationStagingInfo.HiCorrelationId");


                    var detectedInstrument = detectedInstrumentBuilder.CreatePhoenixInstrument(port, hiidIdentificationData, identificationResult.AdditionalDetectInfo);
                    // The debug text is built inside a lambda handed to the logger; it expects the
                    // fitting id as an int array and logs an error text otherwise.
                    logger?.Debug(() =>
                    {
                        var fittingID = detectedInstrument.DetectInformation["HIID.ApplicationStagingInfo.FittingID"] as int[];
                        return (fittingID != null)
                            ? FormattableString.Invariant($"FittingID_tracking: detectedInstrument = {string.Join(",", fittingID)}")
                            : "Error parsing HIID.ApplicationStagingInfo.FittingID - not a valid int array";
                    });

                    perf?.Step("InstrumentDetails started");
                    // Additional detect info comes first and HIID properties follow in one new
                    // dictionary; a key present in both makes ToDictionary throw, since keys must
                    // be unique.
                    var detectInformation = identificationResult.AdditionalDetectInfo != null
                        ? identificationResult.AdditionalDetectInfo.Concat(hiidIdentificationData.Properties).ToDictionary(k => k.Key, v => v.Value)
                        : hiidIdentificationData.Properties.ToDictionary(k => k.Key, v => v.Value);
                    var instrumentDetails = new InstrumentDetails
                    {
                        HiidData = hiidIdentificationData,
                        EsPlatformTargetUid = identificationResult.EsPlatformTargetUid,
                        IsWfuInstrument = identificationResult.IsWfuInstrument,
                        DetectInformation = detectInformation
                    };
                    // Sets ExecutingApplicationId on the details before they are used for the
                    // stored-settings check and the session update.
                    this.UpdateInstrumentApplicationId(port, instrumentDetails);
                    perf?.Step("InstrumentDetails ended");

                    // The stored-settings result is attached to the instrument before the
                    // callback, so the receiver sees it.
                    detectedInstrument.RecoverableSettingsFound = this.chipService.HasStoredSettingsForInstrument(sessionId, instrumentDetails, false);

                    try
                    {
                        // The session update runs inside this try, so any failure in it is
                        // reported through DetectError below.
                        await UpdateSessionDataWithHiidAsync(port, instrumentDetails).ConfigureAwait(false);
                        // The flag is set only after the session update succeeds, and whether or
                        // not the brand is valid.
                        this.InstrumentDetected = true;

                        // For a brand outside the filter the instrument stays recorded in the
                        // session but no callback fires, and NextFlow does not run either.
                        if (validInstrumentBrand)
                        {
                            try
                            {
                                using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", $"{nameof(PhoenixInstrumentIdentificationFlow)}.{nameof(ExecuteAsync)} InstrumentDetected [Port:{port}]"))
                                {
                                    this.detectionEventCallbackHandler.InstrumentDetected(sessionId, detectedInstrument);
                                    // Returning inside the using block still disposes the
                                    // callback's performance sensor.
                                    return;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Callback errors are caught here, so they never reach the outer
                                // handler and never produce a DetectError.
                                logger?.Error(string.Format(CultureInfo.InvariantCulture, "The callback.InstrumentDetected failed on port: '{0}'", port), ex, nameof(this.ExecuteAsync));
                            }
                        }
                        // Reached after an invalid brand or a failed callback; both end detection
                        // for this port.
                        return;
                    }
                    catch (Exception ex)
                    {
                        logger?.Error("The identification of the hearing instrument failed on port " + port, ex, nameof(this.ExecuteAsync));
                        // The undefined error id is mapped to its business error id before it is
                        // reported.
                        this.detectionEventCallbackHandler.DetectError(this.sessionId, ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.Undefined), "The identification of the hearing instrument failed on port " + port);
                        return;
                    }
                }
            }

            // Reached only when the detect result held no HIID entries.
            if (this.NextFlow != null)
            {
                await this.NextFlow.ExecuteAsync(port).ConfigureAwait(false);
            }
        }
        private Task UpdateSessionDataWithHiidAsync(string port, InstrumentDetails instrumentDetails)
        {
            var portAddress = port;

            // The chip service task is returned unawaited, so its exceptions surface where the
            // caller awaits it inside its try block.
            var detectTask = this.chipService.AddOrUpdateDetectedInstrumentAsync(sessionId, portAddress, instrumentDetails);
            detectTask.ConfigureAwait(false);
            return detectTask;
        }

        /// <summary>
        /// Used for FIT-185392.
        /// If ESDetect has detected the instrument in an unstable application, then we need to replace the hiid ApplicationId
        /// with the appplicationId for the actual running application.
        /// </summary>
        private void UpdateInstrumentApplicationId(string port, InstrumentDetails detectedInstrument)
        {
            // Without session data the executing application id is left unset and detection
            // carries on.
            var sessionData = this.chipService.GetSessionData(this.sessionId);
            if (sessionData == null)
            {
                return;
            }

            var hiidVersion = detectedInstrument.GetHiidInterfaceVersion();

            // Exactly one chip parameter name for this HIID version and target uid must end in
            // ".ApplicationId"; Single throws if there are none or several.
            var hiidAppIdKey = this.hiidTransformationEngine.GetHiidChipParameters(hiidVersion, detectedInstrument.EsPlatformTargetUid)
                .Single(p => p.EndsWith(".ApplicationId", StringComparison.InvariantCulture));
            // A one-entry raw map holds the session's running application id under that chip
            // parameter name, so the engine can turn it into HIID form.
            var hiidDataWithRunningAppId = new Dictionary<string, object>
            {
                { hiidAppIdKey, sessionData.ApplicationId }
            };
            // The same interface version and target uid as the detected data are used, so the id
            // comes out in matching HIID form.
            var runningAppHiid = this.hiidTransformationEngine.TransformToHiidData(hiidVersion, hiidDataWithRunningAppId, detectedInstrument.EsPlatformTargetUid);

            // The transformed data must contain exactly one property whose value is a string, or
            // Single or the cast throws.
            detectedInstrument.ExecutingApplicationId = (string)runningAppHiid.Properties.Single().Value;
        }
    }
    /// <summary>
    /// Decides whether an instrument's internal brand is in the supported brand list.
    /// </summary>
    internal static class InstrumentFilter
    {

        internal static bool ValidInstrumentBrand(
            HiidData hiidIdentificationData,
            IEnumerable<string> instrumentBrandFilter,
            ILogger logger = null)
        {
            // A null filter rejects every instrument, so no detection callback fires.
            if (instrumentBrandFilter == null)
            {
                logger?.Debug("InstrumentFilter: null");
                return false;
            }
            logger?.Debug(() => "InstrumentFilter: [" + string.Join(",", instrumentBrandFilter) + "]");

            // A "*" entry accepts any instrument without looking at its brand.
            bool validInstrument = instrumentBrandFilter.Contains("*");

            if (validInstrument == false)
            {
                // An instrument without the brand property is rejected when the filter has no "*".
                if (hiidIdentificationData.Properties.TryGetValue("HIID.EIMProductModelKey.InternalInstrumentBrand", out var internalInstrumentBrand))
                {
                    // The brand value is compared as text, so a filter of "3" and "7" accepts a
                    // brand of 7.
                    validInstrument = instrumentBrandFilter.Contains(internalInstrumentBrand?.ToString());
                    logger?.Debug(() => $"InternalInstrumentBrand: {internalInstrumentBrand}, Valid Instrument: {validInstrument}");
                }
                else
                    logger?.Debug(() => "Key 'HIID.EIMProductModelKey.InternalInstrumentBrand' was not found in HiidData, ignoring instrument");
            }

            return validInstrument;
        }
    }
}
