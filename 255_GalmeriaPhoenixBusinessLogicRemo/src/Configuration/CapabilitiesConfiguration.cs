/*
 * Holds the remote assistance, identity and consent capability data as three settable sections of
 * one configuration object.
 */
using Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration
{
    public class CapabilitiesConfiguration
    {
        public RemoteAssistanceCapabilityData RemoteAssistance { get; set; }
        public IdentityCapabilityData Identity { get; set; }
        public ConsentCapabilityData Consent { get; set; }
    }
}
