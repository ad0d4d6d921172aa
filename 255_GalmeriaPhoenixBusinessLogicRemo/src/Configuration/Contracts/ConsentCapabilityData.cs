/*
 * Data contract for the consent capability. Its only member, the required consentServiceUrl,
 * carries an explicit lowercase wire name.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts
{
    [DataContract(Namespace = "")]
    public class ConsentCapabilityData
    {
        [DataMember(IsRequired = true, Name = "consentServiceUrl", Order = 10)]
        public string ConsentServiceUrl { get; set; }
    }
}
