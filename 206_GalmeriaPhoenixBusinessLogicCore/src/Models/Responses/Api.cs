using Newtonsoft.Json;

namespace Galmeria.Phoenix.BusinessLogic.CoreDumpLoggingEngine.Models.Responses
{
    /// <summary>
    /// Represents an API. Used only for deserialization.
    /// </summary>
    internal class Api
    {
        /// <summary>
        /// Gets or sets the endpoint.
        /// </summary>
        /// <value>
        /// The endpoint.
        /// </value>
        [JsonProperty("endpoint")]
        internal string Endpoint { get; set; }

        /// <summary>
        /// Gets or sets the ocp apim subscription key.
        /// </summary>
        /// <value>
        /// The ocp apim subscription key.
        /// </value>
        [JsonProperty("Ocp-Apim-Subscription-Key")]
        internal string OcpApimSubscriptionKey { get; set; }
    }
}
