/*
 * Data contract for the remote assistance capability: video provider name, cloud URL and
 * geodistribution service URI, all required, plus an optional flag.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts
{
    [DataContract(Namespace = "")]
    public class RemoteAssistanceCapabilityData
    {
        [DataMember(IsRequired = true, Order = 10)]
        public string VideoProviderName { get; set; }
        [DataMember(IsRequired = true, Order = 20)]
        public string CloudUrl { get; set; }
        [DataMember(IsRequired = true, Order = 30)]
        public string GeodistributionServiceUri { get; set; }
        /// <summary>
        /// Optional member. A newly constructed instance starts with the value true.
        /// </summary>
        [DataMember(IsRequired = false, Order = 40)]
        public bool DataLocationEnabled { get; set; } = true;
    }
}
