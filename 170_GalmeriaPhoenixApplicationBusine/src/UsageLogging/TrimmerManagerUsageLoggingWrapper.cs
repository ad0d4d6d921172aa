/*
 * Decorates ITrimmerManager for usage logging. Every query is passed straight to the inner
 * instance imported under "ServiceWrapperForUsageLogging". The two modify methods also serialize
 * their change array to JSON and record it as a TrimmersChangedEvent when usage logging is
 * enabled. Tracking happens after the inner call, so a modification that throws is not logged, and
 * null arrays are forwarded but not tracked.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.DataDictionary;

namespace Galmeria.Phoenix.Application.BusinessTierFacade.UsageLogging
{
    [Export(typeof(ITrimmerManager), IsSingleton = true)]
    public class TrimmerManagerUsageLoggingWrapper: ITrimmerManager, ILoggable
    {
        private readonly Lazy<IApplicationUsageLogging> usageLogging;
        private readonly Lazy<ITrimmerManager> service;
        private readonly Lazy<ILogging<TrimmerManagerUsageLoggingWrapper>> logging;
        public ILogging Logging
        {
            get
            {
                // The logging import is optional and may be null, and then this property returns
                // null.
                return logging?.Value;
            }
        }

        private readonly JsonSerializerSettings jsonSerializerSettings;

        [ImportingConstructor]
        public TrimmerManagerUsageLoggingWrapper(
            [Instance("ServiceWrapperForUsageLogging")] Lazy<ITrimmerManager> service,
            Lazy<IApplicationUsageLogging> applicationUsageLogging,
            [Instance(IsOptional = true)] Lazy<ILogging<TrimmerManagerUsageLoggingWrapper>> logging = null)
        {
            this.service = service;
            this.usageLogging = applicationUsageLogging;
            this.logging = logging;
            // TypeNameHandling.Auto writes a type marker only where an element's runtime type
            // differs from its declared type, so derived trimmer types stay identifiable in the
            // payload. Null properties are left out of the payload.
            this.jsonSerializerSettings = new JsonSerializerSettings()
                {TypeNameHandling = TypeNameHandling.Auto, NullValueHandling = NullValueHandling.Ignore};
        }

        public Sideable<MatrixTrimmer[]> GetIncompatibleMatrixTrimmers(string sessionId) =>
            this.service.Value.GetIncompatibleMatrixTrimmers(sessionId);

        public Sideable<Trimmer[]> GetIncompatibleTrimmers(string sessionId) =>
            this.service.Value.GetIncompatibleTrimmers(sessionId);

        public MatrixTrimmer[] GetMatrixTrimmers(string sessionId, string[] queries) =>
            this.service.Value.GetMatrixTrimmers(sessionId, queries);

        public MatrixTrimmer<T>[] GetMatrixTrimmers<T>(string sessionId, string[] queries)
            where T : TrimmerPropertiesBase
        {
            return this.service.Value.GetMatrixTrimmers<T>(sessionId, queries);
        }

        public MatrixTrimmer[] GetPrescribedMatrixTrimmers(string sessionId, string[] queries) =>
            this.service.Value.GetPrescribedMatrixTrimmers(sessionId, queries);

        public Trimmer[] GetPrescribedTrimmers(string sessionId, string[] queries) =>
            this.service.Value.GetPrescribedTrimmers(sessionId, queries);

        public TrimmerMetaData[] GetTrimmerMetaData(string sessionId, string[] queries) =>
            this.service.Value.GetTrimmerMetaData(sessionId, queries);

        public Trimmer[] GetTrimmers(string sessionId, string[] queries) =>
            this.service.Value.GetTrimmers(sessionId, queries);

        public void ModifyMatrixTrimmer(string sessionId, MatrixTrimmerDelta[] deltas)
        {
            // The change is applied first and tracked afterwards, so an exception from the inner
            // service skips tracking.
            service.Value.ModifyMatrixTrimmer(sessionId, deltas);
            if (deltas != null)
            {
                this.TrackTrimmerChanges(deltas);
            }
        }

        public void ModifyTrimmer(string sessionId, Trimmer[] trimmers)
        {
            this.service.Value.ModifyTrimmer(sessionId, trimmers);
            if (trimmers != null)
            {
                this.TrackTrimmerChanges(trimmers);
            }
        }

        public string[] QueryTrimmerPaths(string sessionId, string query) =>
            this.service.Value.QueryTrimmerPaths(sessionId, query);

        private void TrackTrimmerChanges<T>(T change)
        {
            // The performance sensor also covers the enabled check, so a timing is recorded even
            // when logging is disabled.
            using (this.Log().CreatePerformanceSensor("UsageLogging:TrimmersChangedEvent"))
            {
                if (!this.usageLogging.Value.IsLoggingEnabled)
                {
                    return;
                }

                // The tracked values are arrays, so the serialized text is a JSON array, which the
                // event's JArray.Parse requires.
                TrimmersChangedEvent trimmersChangedEvent = new TrimmersChangedEvent(JsonConvert.SerializeObject(change, this.jsonSerializerSettings));
                this.usageLogging.Value.TrackEvent(trimmersChangedEvent);
            }
        }
    }

    [DataDictionary(Service = "Godzilla", Type = "Event", DataSensitivity = Sensitivity.NoPersonalInformation)]
    [AutoListedUsageLoggingEvent]
    public class TrimmersChangedEvent : UsageLoggingEventBase
    {
        [DataDictionary(ValidFrom = "20.2")]
        public JArray TrimmerChanges { get; set; }

        /// <summary>
        /// A null string leaves TrimmerChanges null. Text that is not a JSON array makes
        /// JArray.Parse throw.
        /// </summary>
        public TrimmersChangedEvent(string trimmerChange)
        {
            if (trimmerChange != null)
            {
                this.TrimmerChanges = JArray.Parse(trimmerChange);
            }
        }

        [DataDictionary(ValidFrom = "20.2")]
        public override Version EventVersion => new Version(1, 0);
    }
}
