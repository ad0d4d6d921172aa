/*
 * Uploads core dump records from a hearing instrument to a cloud logging service over HTTP, and
 * reports the outcome to both a local log and usage tracking. UploadCoreDumpsToCloud drives the
 * flow. When asked to optimize, it first calls GetLastStoredCoreDump to learn the highest id the
 * cloud holds and keeps only newer dumps. It then parses the serialized HIID properties, builds
 * instrument information and posts the dumps through LogCoreDumpData. Both HTTP calls use the same
 * capability wrapper for endpoint and subscription key, one factory-supplied HttpClient and one
 * shared version converter. Each outcome the flow handles ends in one event passed to
 * LogToTheLocalLogAndToTheUsageLogging, while thrown exceptions propagate to the caller.
 */
using System.Text;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.CloudServices;
using Galmeria.Phoenix.BusinessLogic.CoreDump;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Common;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngineInterface.UsageLoggingEvents;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Requests;
using Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Responses;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using SuspiciousApplicationBehaviourUseCase = ApplicationService.UsageLoggingService.SuspiciousApplicationBehaviourUseCase;

    /// <summary>
    /// Contains the services for logging core dump data to the CoreDumpLogging cloud service.
    /// </summary>
    [Export(typeof(ICoreDumpLoggingService), IsSingleton = true)]
    public sealed class CoreDumpLoggingService : ICoreDumpLoggingService, ILoggable
    {
        private readonly ICoreDumpLoggingCapabilityWrapper coreDumpLoggingCapability;
        private readonly IHttpClientFactory httpClientFactory;
        private readonly IApplicationUsageLogging applicationUsageLogging;
        private readonly VersionConverterAsJsonObject versionConverterAsJsonObject;

        /// <summary>
        /// Gets the local logging instance.
        /// </summary>
        public ApplicationService.LoggingService.ILogging Logging { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreDumpLoggingService"/> class.
        /// </summary>
        /// <param name="coreDumpLoggingCapability">The ICoreDumpLoggingCapabilityWrapper instance.</param>
        /// <param name="httpClientFactory">The http client factory to use.</param>
        /// <param name="applicationUsageLogging">The application usage logging.</param>
        /// <param name="loggingService">The logging service to use for local logging.</param>
        [ImportingConstructor]
        public CoreDumpLoggingService(
            ICoreDumpLoggingCapabilityWrapper coreDumpLoggingCapability, 
            IHttpClientFactory httpClientFactory, 
            IApplicationUsageLogging applicationUsageLogging,
            [Instance(IsOptional = true)] ApplicationService.LoggingService.ILogging<CoreDumpLoggingService> loggingService = null)
        {
            // The three collaborators are required and fail construction with
            // ArgumentNullException; only the local logger is optional and may stay null.
            this.coreDumpLoggingCapability = coreDumpLoggingCapability ?? throw new ArgumentNullException(nameof(coreDumpLoggingCapability));
            this.httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            this.applicationUsageLogging = applicationUsageLogging ?? throw new ArgumentNullException(nameof(applicationUsageLogging));
            this.Logging = loggingService;
            // A single converter instance is reused for serializing both request bodies.
            this.versionConverterAsJsonObject = new VersionConverterAsJsonObject(true);
        }

        /// <summary>
        /// Called from the remote client. 
        /// This single method accesses the CoreDumpLogging.GetLastStoredCoreDump cloud capability and returns the result.
        /// </summary>
        /// <param name="serialNumber">The serial number of the hearing instrument.</param>
        /// <param name="hiidInterfaceVersion"> The version of the HIID instance.</param>
        /// <param name="releasePackageVersion"> The release package version.</param>
        /// <returns>Returns a CoreDumpId, that is the ID for the CoreDump with the highest ID.</returns>
        public async Task<CloudApiCallResult<CoreDumpId>> GetLastStoredCoreDump(string serialNumber, Version hiidInterfaceVersion, Version releasePackageVersion)
        {
            if (serialNumber == null)
            {
                throw new ArgumentNullException(nameof(serialNumber));
            }

            if (hiidInterfaceVersion == null)
            {
                throw new ArgumentNullException(nameof(hiidInterfaceVersion));
            }

            if (releasePackageVersion == null)
            {
                throw new ArgumentNullException(nameof(releasePackageVersion));
            }

            // Callers must check CapabilityAvailable before calling; the endpoint and subscription
            // key are read from the same wrapper right after this check.
            if (!this.coreDumpLoggingCapability.CapabilityAvailable)
            {
                throw new InvalidOperationException("CoreDumpLogging call was invoked without checking its availability");
            }

            var endpointUri = new Uri($"{this.coreDumpLoggingCapability.ServiceEndpoint}/GetLastStoredCoreDump");
            // The interface version is sent as a string, while the release package version stays a
            // Version and is written by the converter passed below.
            var requestValue = new GetLastStoredCoreDumpRequest(hiidInterfaceVersion.ToString(), serialNumber, releasePackageVersion);
            var content = new StringContent(JsonConvert.SerializeObject(requestValue, this.versionConverterAsJsonObject), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            // The key is added per request rather than to the client's default headers, so the
            // shared HttpClient is not altered.
            request.Headers.Add("Ocp-Apim-Subscription-Key", this.coreDumpLoggingCapability.SubscriptionKey);
            request.Content = content;

            // Transport failures surface as exceptions from SendAsync; a non-success status code
            // does not throw and is handled below.
            var httpResponseMessage = await this.httpClientFactory.HttpClient.SendAsync(request);
            // The body is read before the status check so that it is available to both the success
            // and the error result.
            var serializedResponse = httpResponseMessage.Content == null
                ? null
                : await httpResponseMessage.Content.ReadAsStringAsync();
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                // The body is read as a nullable long, so a JSON null or a missing body gives a
                // CoreDumpId without a value, and a body of 42 gives id 42.
                var successResponse = serializedResponse == null
                    ? null
                    : JsonConvert.DeserializeObject<long?>(serializedResponse);
                return CloudApiCallResult<CoreDumpId>.CreateSuccessResult(new CoreDumpId(successResponse));
            }

            // The error keeps the status code and the raw response text for the caller.
            return CloudApiCallResult<CoreDumpId>.CreateErrorResult(new HttpApiCallError(httpResponseMessage.StatusCode, serializedResponse));
        }

        /// <summary>
        /// This single method accesses the CoreDumpLogging.LogCoreDumpData cloud capability and returns the result.
        /// </summary>
        /// <param name="hearingInstrumentInformation">The hearing instrument information.</param>
        /// <param name="coreDumps">The core dumps to log on the remote cloud service.</param>
        /// <returns>Returns an answer if the request succeeds, otherwise a <see cref="HttpApiCallError"/> if the request fails.</returns>
        private async Task<CloudApiCallResult> LogCoreDumpData(HearingInstrumentInformation hearingInstrumentInformation, IReadOnlyCollection<RawCoreDump> coreDumps)
        {
            if (hearingInstrumentInformation == null)
            {
                throw new ArgumentNullException(nameof(hearingInstrumentInformation));
            }

            if (coreDumps == null)
            {
                throw new ArgumentNullException(nameof(coreDumps));
            }

            // An empty collection is rejected, so a call always carries at least one dump.
            if (coreDumps.Count == 0)
            {
                throw new ArgumentException("Request must contain at least one core dump", nameof(coreDumps));
            }

            if (!this.coreDumpLoggingCapability.CapabilityAvailable)
            {
                throw new InvalidOperationException("CoreDumpLogging call was invoked without checking its availability");
            }

            // Every entry is checked before any request is built, so one null dump fails the whole
            // call without any HTTP traffic.
            foreach (var coreDump in coreDumps)
            {
                if (coreDump == null)
                {
                    throw new ArgumentNullException(nameof(coreDump), "Core dump cannot be null");
                }
            }

            // The upload time is written in UTC using the round-trip "O" format with the invariant
            // culture, so the text does not depend on the machine's locale.
            var utcNow = DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture);
            // DumpDataItem throws InvalidDataException if a dump has a null id or null data.
            var dumpDataItems = coreDumps.Select(cd => new DumpDataItem(cd.CoreDumpId, cd.CoreDumpData)).ToList();
            var endpointUri = new Uri($"{this.coreDumpLoggingCapability.ServiceEndpoint}/LogCoreDumpData");
            var hearingInstrumentIdentificationData = new HearingInstrumentIdentificationData(hearingInstrumentInformation.SerialNumber, hearingInstrumentInformation.ReleasePackageVersion, hearingInstrumentInformation.HIIDProperties);
            // The first two request fields are left null and the product category is fixed to
            // PlusC.
            var requestValue = new LogCoreDumpDataRequest(null, null, hearingInstrumentIdentificationData, ProductCategoryEnum.PlusC, utcNow, hearingInstrumentInformation.HiidInterfaceVersion.ToString(), hearingInstrumentInformation.EsPlatformTargetUid.ToString(), dumpDataItems);
            var content = new StringContent(JsonConvert.SerializeObject(requestValue, this.versionConverterAsJsonObject), Encoding.UTF8, "application/json");

            var request = new HttpRequestMessage(HttpMethod.Post, endpointUri);
            request.Headers.Add("Ocp-Apim-Subscription-Key", this.coreDumpLoggingCapability.SubscriptionKey);
            request.Content = content;

            var httpResponseMessage = await this.httpClientFactory.HttpClient.SendAsync(request);

            // Unlike GetLastStoredCoreDump, this method reads the response body only on failure,
            // because success returns no answer.
            if (httpResponseMessage.IsSuccessStatusCode)
            {
                return CloudApiCallResult.CreateSuccessResult();
            }

            var serializedResponse = httpResponseMessage.Content == null
                ? null
                : await httpResponseMessage.Content.ReadAsStringAsync();
            return CloudApiCallResult.CreateErrorResult(new HttpApiCallError(httpResponseMessage.StatusCode, serializedResponse));
        }

        /// <summary>
        /// Logs to the local log and to the usage logging.
        /// </summary>
        /// <param name="eventData">The event data.</param>
        /// <param name="e"> If an exception was encountered when trying to connect to the service. </param>
        public void LogToTheLocalLogAndToTheUsageLogging(CoreDumpFlowEventBase eventData, Exception e = null)
        {
            // The usage event is tracked in every case, before any local logging.
            this.applicationUsageLogging.TrackEvent(eventData);

            var message = eventData.ToString();
            if (e == null)
            {
                this.Log().Info(message);
            }
            else
            {
                // When an exception is given, the event is logged as an error, and the exception
                // is additionally tracked as suspicious behaviour under the core dump flow use
                // case.
                this.Log().Error(message, e);
                this.applicationUsageLogging.TrackSuspiciousException(
                    SuspiciousApplicationBehaviourCategory.UnintendedUseOfSystem,
                    SuspiciousApplicationBehaviourUseCase.CoreDumpFlowFailed,
                    e);
            }
        }

        /// <summary>
        /// Uploads the core dumps to cloud.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="side">The side.</param>
        /// <param name="coreDumpInstrumentInfo">The <see cref="CoreDumpInstrumentInfo"/>.</param>
        /// <param name="coreDumps">The core dumps.</param>
        /// <param name="optimizeCoreDumpsBeforeSending">If true, we will evaluate which new data there are on the hearing instrument and which the cloud already knows about.</param>
        /// <returns>An awaitable task that represents this asynchronous operation.</returns>
        public async Task UploadCoreDumpsToCloud(string sessionId, StrictSide side, CoreDumpInstrumentInfo coreDumpInstrumentInfo, CoreDumpData coreDumps, bool optimizeCoreDumpsBeforeSending)
        {
            // Optimizing costs one extra round trip but avoids resending dumps the cloud already
            // stores.
            if (optimizeCoreDumpsBeforeSending)
            {
                var cloudsLastKnownCoreDump = await this.GetLastStoredCoreDump(coreDumpInstrumentInfo.SerialNumber, coreDumpInstrumentInfo.HIIDInterfaceVersion, coreDumpInstrumentInfo.ReleasePackageVersion);
                // If the cloud query fails, nothing is uploaded, and only the failing status code
                // is reported.
                if (cloudsLastKnownCoreDump.HasError)
                {
                    var error = new CoreDumpFlowEndedWithExceptionOnTheCloudSideEvent(sessionId, side, cloudsLastKnownCoreDump.Error.StatusCode);
                    this.LogToTheLocalLogAndToTheUsageLogging(error);
                    return;
                }

                // A missing id becomes 0, so every dump with a positive id is kept. For example,
                // if the cloud reports 5 and the local ids are 3, 5, 7 and 9, the filter below
                // keeps 7 and 9.
                var lastIdKnownToTheCloud = cloudsLastKnownCoreDump.Answer.Id.GetValueOrDefault();
                coreDumps = new CoreDumpData(
                    coreDumps.CoreDumps.Where(cd => cd.CoreDumpId > lastIdKnownToTheCloud).ToArray(),
                    coreDumps.EsPlatformTargetUid,
                    coreDumps.HiidPropertiesSerialized);

                // Returning here when nothing is newer also keeps LogCoreDumpData from throwing on
                // an empty collection.
                if (coreDumps.CoreDumps.Length == 0)
                {
                    var success = new CoreDumpFlowEndedWithoutExceptionEvent(sessionId, side, CoreDumpFlowEndCause.NoNewCoreDumpsFoundOnHIForThisHearingInstrument, 0, null);
                    this.LogToTheLocalLogAndToTheUsageLogging(success);
                    return;
                }
            }

            JObject hiidProperties;
            try
            {
                // Malformed HIID property JSON ends the flow with a reported cause instead of an
                // exception, and no upload is attempted.
                hiidProperties = JObject.Parse(coreDumps.HiidPropertiesSerialized);
            }
            catch (JsonReaderException)
            {
                var error = new CoreDumpFlowEndedWithoutExceptionEvent(sessionId, side, CoreDumpFlowEndCause.ParseHiidPropertiesFailed, 0, null);
                this.LogToTheLocalLogAndToTheUsageLogging(error);
                return;
            }

            var hearingInstrumentInformation = new HearingInstrumentInformation(
                coreDumpInstrumentInfo.HIIDInterfaceVersion,
                coreDumpInstrumentInfo.SerialNumber,
                coreDumpInstrumentInfo.ReleasePackageVersion,
                coreDumps.EsPlatformTargetUid,
                hiidProperties);

            // Without optimization, an empty CoreDumps array reaches this call and throws
            // ArgumentException. Exceptions from the HTTP call likewise propagate without an event
            // being logged.
            var logCoreDumpDataResult = await this.LogCoreDumpData(hearingInstrumentInformation, coreDumps.CoreDumps);

            if (logCoreDumpDataResult.HasError)
            {
                var error = new CoreDumpFlowEndedWithExceptionOnTheCloudSideEvent(sessionId, side, logCoreDumpDataResult.Error.StatusCode);
                this.LogToTheLocalLogAndToTheUsageLogging(error);
            }
            else
            {
                // The reported count is the number of dumps actually sent, which is the filtered
                // count when optimization ran.
                var success = new CoreDumpFlowEndedWithoutExceptionEvent(sessionId, side, CoreDumpFlowEndCause.CoreDumpDataLoggedOnCloud, coreDumps.CoreDumps.Length, null);
                this.LogToTheLocalLogAndToTheUsageLogging(success);
            }
        }
    }
}
