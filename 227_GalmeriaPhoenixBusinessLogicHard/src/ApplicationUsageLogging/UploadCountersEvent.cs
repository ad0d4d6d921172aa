/*
 * Builds a usage-logging event that carries counter data together with an info dictionary, a
 * service contract version and the device side. The constructor first runs each counter dictionary
 * through SubstituteSamplingType, which uses ToSamplingTypeString to replace the integer under
 * "sampling_type" with a text label. Because that step runs before any property is set, an
 * unsupported sampling type throws ArgumentException out of the constructor and no event is
 * created. The input dictionaries are not changed, because each result is a new dictionary built
 * with ToDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.DataDictionary;
using Side = Galmeria.DataDriven.Analytics.Base.Side;
using Sensitivity = Galmeria.Phoenix.DataDictionary.Sensitivity;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.ApplicationUsageLogging
{
    [DataDictionary(
        Description = "Upload usage counter data to Godzilla",
        Type = "Sending counter data to cloud.",
        Service = "Godzilla",
        DataSensitivity = Sensitivity.NON_SENSITIVE,
        DocumentationKey = "SD156",
        Stakeholder = "Vikings",
        ValidFrom = "23.1"
    )]
    [AutoListedUsageLoggingEvent]
    public class UploadCountersEvent : UsageLoggingEventBase
    {
        [DataDictionary(Description = "Service version", Comment = "Version of the service contract")]
        public string ServiceVersion { get; }
        
        [DataDictionary(Description = "Info property", Comment = "Info about counters" )]
        public IDictionary<string, object> Info { get; }
        
        [DataDictionary(Description = "Counters property", Comment = "Counter data")]
        public IDictionary<string, object>[] Counters { get; }
        
        [DataDictionary(Description = "Event version")]
        public override Version EventVersion => new Version(1, 0, 0, 0);

        public UploadCountersEvent(IDictionary<string, object> info, IDictionary<string, object>[] counters, StrictSide side, string hilogsContractVersion)
        {
            // A null counters array throws NullReferenceException at counters.Length inside
            // SubstituteSamplingType.
            var substitutedCounters = SubstituteSamplingType(counters);
            Info = info;
            Counters = substitutedCounters;
            ServiceVersion = hilogsContractVersion;
            Device = new Device()
            {
                Type = "HI",
                Side = side == StrictSide.Left ? Side.Left : Side.Right // This is always Left or Right
            };
        }

        /// <summary>
        /// Example: {"count": 5, "sampling_type": 1} becomes a new dictionary {"count": 5,
        /// "sampling_type": "monthly_session_sampling"}. The result array has the same length as
        /// the input array.
        /// </summary>
        private static IDictionary<string, object>[] SubstituteSamplingType(IDictionary<string, object>[] counters)
        {
            var substituted = new IDictionary<string, object>[counters.Length];
            for (int i = 0; i < counters.Length; i++)
            {
                if (!counters[i].ContainsKey("sampling_type")) continue;
                // The value must be a boxed int, because unboxing any other type throws
                // InvalidCastException.
                var samplingTypeStr = ToSamplingTypeString((int)counters[i]["sampling_type"]);
                // The old key is filtered out before Add so that Dictionary.Add does not throw on
                // a duplicate "sampling_type" key.
                substituted[i] = counters[i]
                    .Where(counterItem => counterItem.Key != "sampling_type")
                    .ToDictionary(key => key.Key, value => value.Value);
                substituted[i].Add("sampling_type", samplingTypeStr);
            }

            return substituted;
        }

        /// <summary>
        /// Only 0, 1 and 2 map to labels. Any other value, for example 3, throws ArgumentException
        /// with the number in the message.
        /// </summary>
        private static string ToSamplingTypeString(int samplingType)
        {
            return samplingType switch
            {
                0 => "daily_session_sampling",
                1 => "monthly_session_sampling",
                2 => "last_fitting_session",
                _ => throw new ArgumentException($"Sampling type not supported {samplingType}")
            };
        }
    }
}
