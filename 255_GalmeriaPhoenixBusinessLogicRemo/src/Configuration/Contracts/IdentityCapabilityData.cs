/*
 * Data contracts for the identity capability, which CapabilityGetter downloads as
 * IdentityCapabilityData. Without an explicit Name, a member's wire name is its property name.
 * Members with IsRequired true must be present, or data contract deserialization fails. The only
 * optional members are PasswordReset, EndpointTemplates.ResetPassword and the whole
 * CreateAccountFlow.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager.Configuration.Contracts
{
    [DataContract(Namespace = "")]
    public class Policies
    {
        /// <summary>
        /// SignIn and EditProfile are required, while PasswordReset may be absent and then stays
        /// null.
        /// </summary>
        [DataMember(IsRequired = true, Order = 10)]
        public string SignIn { get; set; }
        [DataMember(IsRequired = false, Order = 20)]
        public string PasswordReset { get; set; }
        [DataMember(IsRequired = true, Order = 30)]
        public string EditProfile { get; set; }
    }

    [DataContract(Namespace = "")]
    public class ScopeTemplates
    {
        [DataMember(IsRequired = true, Order = 10)]
        public string JoinVisit { get; set; }
    }

    [DataContract(Namespace = "")]
    public class CreateAccountEndpointTemplates
    {
        /// <summary>
        /// This is the only member of the type and it is optional, so an instance can arrive with
        /// ResetPassword null.
        /// </summary>
        [DataMember(IsRequired = false, Order = 20)]
        public string ResetPassword { get; set; }
    }

    [DataContract(Namespace = "")]
    public class CreateAccountFlow
    {
        /// <summary>
        /// The wire name differs from the property name, so renaming the property does not change
        /// the expected key.
        /// </summary>
        [DataMember(IsRequired = true, Name = "onecustomer_api_endpoint_base", Order = 10)]
        public string OneCustomerApiEndpointBase { get; set; }

        [DataMember(IsRequired = true, Order = 20)]
        public CreateAccountEndpointTemplates EndpointTemplates { get; set; }

        [DataMember(IsRequired = true, Order = 30)]
        public RedirectUrls ExternalRedirects { get; set; }
    }

    [DataContract(Namespace = "")]
    public class RedirectUrls
    {
        /// <summary>
        /// Unlike the endpoint template of the same name, this redirect ResetPassword is required.
        /// </summary>
        [DataMember(IsRequired = true, Order = 20)]
        public string ResetPassword { get; set; }
    }
    [DataContract(Namespace = "")]
    public class IdentityCapabilityData
    {
        [DataMember(IsRequired = true, Order = 10)]
        public string ClientId { get; set; }
        [DataMember(IsRequired = true, Order = 20)]
        public string TenantName { get; set; }
        [DataMember(IsRequired = true, Order = 30)]
        public string AadInstance { get; set; }
        [DataMember(IsRequired = true, Order = 40)]
        public Policies Policies { get; set; }

        /// <summary>
        /// Optional, so callers must expect null when the capability has no account creation data.
        /// </summary>
        [DataMember(IsRequired = false, Order = 41)]
        public CreateAccountFlow CreateAccountFlow { get; set; }

        [DataMember(IsRequired = true, Order = 50)]
        public string DefaultProxyApplicationName { get; set; }
        /// <summary>
        /// The serialized key is ApplicationScopeTemplates, the property name, and not the type
        /// name ScopeTemplates.
        /// </summary>
        [DataMember(IsRequired = true, Order = 60)]
        public ScopeTemplates ApplicationScopeTemplates { get; set; }
    }
}
