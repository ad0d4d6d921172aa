/*
 * Plain property bag describing the subject, application and user context of a capability request,
 * marked with JsonObject so that Newtonsoft.Json serializes its public properties.
 */
using System.Globalization;
// using Galmeria.Phoenix.Configuration.ActivationCodes;
using Newtonsoft.Json;
using System;

namespace Galmeria.Phoenix.Configuration.ComponentConfiguration
{
    [JsonObject]
    public class CapabilityRequestParams
    {
        public string SubjectId { get; set; }
        public string ApplicationId { get; set; }
        public string BrandId { get; set; }
        public string ApplicationVersion { get; set; }
        public Systems System { get; set; }
        public Platforms Module { get; set; }
        /// <summary>
        /// Holds a full CultureInfo object rather than a culture name string.
        /// </summary>
        public CultureInfo Localization { get; set; }
        public string UserCountry { get; set; }
        public string UserRegion { get; set; }
    }
}
